/*
 * Reads one input port of an owning fluidics object from XML. Its identifier is prefixed with the
 * owner's identifier and a dot. It may name a device property, and it carries either a
 * remaining-part flag or a percent ratio.
 */
using System;
using System.Xml;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  internal class CompositionPort : FluidicItemBase, ICompositionPort
  {
    public IFluidicsObject Owner { get; private set; }
    public PortDirection Direction { get; private set; }
    public string DevicePath { get; private set; }
    public string PropertyName { get; private set; }
    public bool IsRemainingPart { get; private set; }
    public double? ConstantRatio { get; private set; }
    
    internal CompositionPort(IFluidicsObject owner, XmlNode portNode)
      : base(owner.Origin,
             owner.Identifier + ".",
             portNode)
    {
      Owner = owner;
      Direction = PortDirection.In;

      var symbolNode = portNode.SelectSingleNode("Symbol");
      // Without a Symbol child that has a "device" attribute, both DevicePath and PropertyName
      // stay null.
      if (symbolNode != null && symbolNode.Attributes["device"] != null)
      {
        DevicePath = symbolNode.Attributes["device"].InnerText;
        PropertyName = (symbolNode.Attributes["property"] != null) ? PropertyName = symbolNode.Attributes["property"].InnerText : String.Empty;
      }

      var ratioAttr = portNode.Attributes["ratio"];
      if (ratioAttr != null)
      {
        // Any text starting with "remain" marks the leftover share. Other text is parsed as
        // percent, giving null if unparseable.
        if (ratioAttr.InnerText.StartsWith("remain"))
        {
          IsRemainingPart = true;
          ConstantRatio = null;
        }
        else
        {
          ConstantRatio = FluidicDescription.ParseValue(ratioAttr, PhysicalUnits.Unit.Percent);
        }
      }
    }
  }
}
