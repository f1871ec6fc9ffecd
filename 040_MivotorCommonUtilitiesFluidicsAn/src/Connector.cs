using System.Xml;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  internal class Connector : FluidicObjectBase, IConnector
  {
    internal Connector(OriginClass origin, string objectPrefix, XmlNode connectorNode)
      : base(origin, objectPrefix, connectorNode)
    {
    }

    /// <summary>
    /// Returns <c>true</c> if the provided ports are part of this connector and not
    /// the same port. Thus the only possible connection is always leading from one
    /// port to the other. Nevertheless, if the direction attributes of the ports are
    /// incompatible (e.g. both are of direction <c>In</c>) this will only be reported by the
    /// <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.FluidicSystemValidator">FluidicSystemValidator</see>.
    /// </summary>
    public bool HasPath(IPort from, IPort to)
    {
      // Any ordered pair of distinct ports of this connector forms a path. Three ports give 6
      // paths, regardless of direction.
      return from != to && m_Ports.Contains(from) && m_Ports.Contains(to);
    }

    public double? VolumeBetween(IPort from, IPort to)
    {
      if (HasPath(from, to))
      {
        // A connector adds no volume. Null means no path, not zero.
        return 0.0;
      }

      return null;
    }
  }
}
