namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// A source in a fluidic description.
  /// </summary>
  /// <remarks>
  /// Normally this is equivalent to a syringe.
  /// </remarks>
  internal class Source : FluidicObjectBase, ISource
  {
    /// <summary>
    /// Gets the outlet port of the valve.
    /// </summary>
    public IPort OutPort { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Source"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the source.</param>
    /// <param name="sourceNode">XML node in the description file that contains the description of the source.</param>
    internal Source(OriginClass origin, string objectPrefix, XmlNode sourceNode)
      : base(origin, objectPrefix, sourceNode)
    {
      // First throws when no port is declared "out", so a source needs an outlet.
      OutPort = Ports.First(p => p.Direction == PortDirection.Out);
    }

    /// <summary>
    /// The source can not be a part of this connection, so this always returns <c>false</c>.
    /// </summary>
    /// <param name="from">Port of the connection, on that the flow starts.</param>
    /// <param name="to">Port of the connection, at which the flow ends.</param>
    /// <returns>The source can not be a part of this connection, so this always returns <c>false</c>.</returns>
    public bool HasPath(IPort from, IPort to)
    {
      // A source is only a start point. Flow leaves it through connections from its outlet, never
      // from one of its ports to another.
      return false;
    }

    /// <summary>
    /// Returns the volume of the source if the given ports are the inlet and the outlet port the source. Otherwise <c>null</c> is returned.
    /// </summary>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns><c>null</c></returns>
    /// <remarks>
    /// The volume of a syringe is not fixed, so this always returns null
    /// </remarks>
    public double? VolumeBetween(IPort from, IPort to)
    {
      // Any section inside a source has no volume, so a volume calculation that crosses one yields
      // null.
      return null;
    }
  }
}
