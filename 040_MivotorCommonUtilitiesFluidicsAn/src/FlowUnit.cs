namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// A flow unit in a fluidic description.
  /// </summary>
  internal class FlowUnit : FluidicObjectBase, IFlowUnit
  {
    /// <summary>
    /// Gets the volume of the flow unit in microliters.
    /// </summary>
    /// <value>The volume or <c>null</c>, if this value is not set in the description.</value>
    public double? Volume { get; private set; }

    /// <summary>
    /// Outlet port of the flow unit.
    /// </summary>
    public IPort OutPort { get; private set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="FlowUnit"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the flow unit.</param>
    /// <param name="flowUnitNode">XML node in the description file that contains the description of the flow unit.</param>
    internal FlowUnit(OriginClass origin, string objectPrefix, XmlNode flowUnitNode)
      : base(origin, objectPrefix, flowUnitNode)
    {
      // OutPort is resolved from the Port elements only, before the Composition ports are appended
      // below. The first "out" port is required, and First throws without one.
      OutPort = Ports.First(p => p.Direction == PortDirection.Out);

      foreach (XmlNode nComposition in flowUnitNode.SelectNodes("Composition"))
      {
        // Appending to m_Ports makes composition ports visible through Ports and lets the Contains
        // check in HasPath find them.
        m_Ports.Add(new CompositionPort(this, nComposition));
      }

      // A missing volume becomes null, like Detector. A path through a flow unit without a volume
      // therefore has an unknown volume for this section.
      Volume = flowUnitNode.Attributes["volume"] == null ? (double?)null : FluidicDescription.ParseValue(flowUnitNode.Attributes["volume"], PhysicalUnits.Unit.MICROLITER);
    }

    ///<summary>
    /// Return if the connection from the one port to the other port belongs to this flow unit. If true the volume from one port to another is delivered by <see cref="VolumeBetween"/>.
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
      // Only a composition port of this same unit leads to the outlet. Contains rejects
      // composition ports that belong to another flow unit.
      if (to == OutPort && m_Ports.Contains(from) && from is ICompositionPort)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the volume of the flow unit if the given ports are the composition and the out port of the flow unit. Otherwise <c>null</c> is returned.
    /// </summary>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns>Volume or <c>null</c></returns>
    public double? VolumeBetween(IPort from, IPort to)
    {
      // Volume is returned only for pairs that HasPath accepts; every other pair gives null.
      if (HasPath(from, to))
      {
        return Volume;
      }

      return null;
    }
  }
}
