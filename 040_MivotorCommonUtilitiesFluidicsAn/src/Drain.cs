namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// A drain in a fluidic description.
  /// </summary>
  internal class Drain : FluidicObjectBase, IDrain
  {
    /// <summary>
    /// In port of the drain.
    /// </summary>
    public IPort InPort { get; private set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="Drain"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the drain.</param>
    /// <param name="drainNode">XML node in the description file that contains the description of the drain.</param>
    internal Drain(OriginClass origin, string objectPrefix, XmlNode drainNode)
      : base(origin, objectPrefix, drainNode)
    {
      // First throws when no port is declared "in", so a drain needs an inlet.
      InPort = Ports.First(p => p.Direction == PortDirection.In);
    }

    /// <summary>
    /// Return if the connection from the one port to the other port belongs to this drain. If true the volume from one port to another is delivered by <see cref="VolumeBetween"/>.
    /// </summary>
    /// <param name="from">Port of the connection, on that the flow starts.</param>
    /// <param name="to">Port of the connection, at which the flow ends.</param>
    /// <returns>The drain can not be a part of this connection, so this always returns <c>false</c>.</returns>
    public bool HasPath(IPort from, IPort to)
    {
      // A drain is only an end point. GetPath can stop at its inlet as a target, but it never
      // continues through the drain to another port.
      return false;
    }

    /// <summary>
    /// Returns the volume of the drain if the given ports are the inlet and the outlet port the capillary. Otherwise <c>null</c> is returned.
    /// </summary>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns><c>null</c></returns>
    public double? VolumeBetween(IPort from, IPort to)
    {
      // Any section inside a drain has no volume, so a volume calculation that crosses one yields
      // null.
      return null;
    }
  }
}
