/*
 * Builds a capillary from its XML element, reading a maximum usage count and a volume in
 * microliters. The count defaults to 1. The volume comes from the "volume" attribute if present.
 * Otherwise it is computed as a cylinder from the "id" and "length" attributes, and stays null if
 * either is missing or fails to parse.
 */
using System;
using System.Xml;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  internal class Capillary : FluidicItemBase, ICapillary
  {
    public int MaxUsageCount { get; private set; }
    public Nullable<Double> Volume { get; private set; }

    internal Capillary(OriginClass origin, string objectPrefix, XmlNode capillaryNode)
      : base(origin, objectPrefix, capillaryNode)
    {
      MaxUsageCount = 1;
      if (capillaryNode.Attributes["count"] != null)
      {
        int tmpnNr = 1;
        // Text such as "2.5" or "two" fails TryParse, so the default of 1 is kept.
        if (Int32.TryParse(capillaryNode.Attributes["count"].Value, out tmpnNr))
        {
          MaxUsageCount = tmpnNr;
        }
      }

      Volume = null;
      if (capillaryNode.Attributes["volume"] != null)
      {
        // If "volume" exists but does not parse, Volume stays null. There is no fallback to id and
        // length in that case.
        Volume = FluidicDescription.ParseValue(capillaryNode.Attributes["volume"], PhysicalUnits.Unit.MICROLITER);
      }
      else
      {
        Nullable<Double> id = null;
        if (capillaryNode.Attributes["id"] != null)
        {
          id = FluidicDescription.ParseValue(capillaryNode.Attributes["id"], PhysicalUnits.Unit.Micrometer);
        }
        Nullable<Double> length = null;
        if (capillaryNode.Attributes["length"] != null)
        {
          length = FluidicDescription.ParseValue(capillaryNode.Attributes["length"], PhysicalUnits.Unit.Micrometer);
        }

        if (id.HasValue && length.HasValue)
        {
          // This is a cylinder volume from two micrometre values, in microliters (1e9 cubic
          // micrometres). Id 100 and length 1000000 give pi * 50^2 * 1000000 / 1e9, about 7.85.
          Volume = Math.PI * Math.Pow((id.Value / 2.0), 2) * length.Value / 1e9;
        }
      }

    }
  }
}
