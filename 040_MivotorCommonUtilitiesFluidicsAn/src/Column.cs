using System;
using System.Linq;
using System.Xml;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  internal class Column : FluidicObjectBase, IColumn
  {
    public Nullable<Double> Volume { get; private set; }

    public IPort InPort { get; private set; }

    public IPort OutPort { get; private set; }

    internal Column(OriginClass origin, string objectPrefix, XmlNode columnNode)
      : base(origin, objectPrefix, columnNode)
    {
      Volume = null;
      if (columnNode.Attributes["volume"] != null)
      {
        Volume = FluidicDescription.ParseValue(columnNode.Attributes["volume"], PhysicalUnits.Unit.MICROLITER);
      }

      // First throws when no port has direction In or Out, and Both ports do not qualify. That
      // failure aborts BaseInit.
      InPort = Ports.First(p => p.Direction == PortDirection.In);
      OutPort = Ports.First(p => p.Direction == PortDirection.Out);
    }

    /// <summary>
    /// Returns <c>true</c> if the former port is the in port of the current column
    /// and the latter one its out port.
    /// </summary>
    public bool HasPath(IPort from, IPort to)
    {
      return from == InPort && to == OutPort;
    }

    public Nullable<double> VolumeBetween(IPort from, IPort to)
    {
      // Only the in-to-out direction has a volume. The reverse or any other pair gives null, and
      // so does an unknown Volume.
      if (from != InPort || to != OutPort)
      {
        return null;
      }
      return Volume;
    }
  }
}
