namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// A plunger in a fluidic description.
  /// </summary>
  internal class Plunger : FluidicObjectBase, IPlunger
  {
    /// <summary>
    /// Inlet port of the plunger.
    /// </summary>
    public IPort InPort { get; private set; }

    /// <summary>
    /// Outlet port of the plunger.
    /// </summary>
    public IPort OutPort { get; private set; }

    /// <summary>
    /// Gets the constant volume of the plunger in microliters.
    /// </summary>
    public double? ConstantVolume { get; private set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="Plunger"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the plunger.</param>
    /// <param name="plungerNode">XML node in the description file that contains the description of the plunger.</param>
    internal Plunger(OriginClass origin, string objectPrefix, XmlNode plungerNode)
      : base(origin, objectPrefix, plungerNode)
    {
      // The volume is parsed in microliters, and a missing value becomes 0. GetVolumeOfPathSection
      // adds the dynamic volume from the symbol table to this value.
      ConstantVolume = plungerNode.Attributes["volume"] == null ? 0 : FluidicDescription.ParseValue(plungerNode.Attributes["volume"], PhysicalUnits.Unit.MICROLITER);
      // Both an "in" and an "out" port are required; First throws if either is missing.
      InPort = Ports.First(p => p.Direction == PortDirection.In);
      OutPort = Ports.First(p => p.Direction == PortDirection.Out);
    }

    /// <summary>
    /// Return if the connection from the one port to the other port belongs to this plunger. If true the volume from one port to another is delivered by <see cref="VolumeBetween"/>.
    /// </summary>
    /// <param name="from">Port of the connection, on that the flow starts.</param>
    /// <param name="to">Port of the connection, at which the flow ends.</param>
    /// <returns><c>true</c>, if the connection is part of this object, otherwise <c>false</c>.</returns>
    /// <remarks>
    /// Both given ports belong to this object.
    /// ports. This is equivalent to <see cref="VolumeBetween"/> returning a valid volume.
    /// </remarks>
    public bool HasPath(IPort from, IPort to)
    {
      // Only the inlet-to-outlet direction is a path through the plunger.
      return from == InPort && to == OutPort;
    }

    /// <summary>
    /// Returns always <c>null</c>, since the volume of a plunger can change during runtime.
    /// </summary>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns><c>null</c></returns>
    public double? VolumeBetween(IPort from, IPort to)
    {
      // Returning null makes GetVolumeOfPathSection fall through to its plunger branch. There the
      // section volume is ConstantVolume plus the stored dynamic volume, for example 5 + 20 = 25.
      return null;
    }
  }
}
