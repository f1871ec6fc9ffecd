namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Linq;
  using System.Xml;
  
  /// <summary>
  /// A splitter in a fluidic description.
  /// </summary>
  internal class Splitter : FluidicObjectBase, ISplitter
  {
    /// <summary>
    /// Gets the volume of the splitter in microliters.
    /// </summary>
    /// <value>The volume or <c>null</c>, if this value is not set in the description.</value>
    public double? Volume { get; private set; }

    /// <summary>
    /// In port of the splitter
    /// </summary>
    public IPort InPort { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Splitter"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the splitter.</param>
    /// <param name="splitterNode">XML node in the description file that contains the description of the splitter.</param>
    public Splitter(OriginClass origin, string objectPrefix, XmlNode splitterNode)
      : base(origin, objectPrefix, splitterNode)
    {
      // InPort stays null when the splitter has no "in" port. It is resolved before split ports
      // are appended, and those are outlets in any case.
      InPort = Ports.FirstOrDefault(p => p.Direction == PortDirection.In);
      foreach (XmlNode nSplitPort in splitterNode.SelectNodes("SplitPort"))
      {
        // Appending to m_Ports lets the Contains check in HasPath accept these split ports.
        m_Ports.Add(new SplitPort(this, nSplitPort));
      }

      // The volume attribute is optional. Without it, every in-to-split-port section has no known
      // volume.
      if (splitterNode.Attributes["volume"] != null)
      {
        Volume = FluidicDescription.ParseValue(splitterNode.Attributes["volume"], PhysicalUnits.Unit.MICROLITER);
      }
    }

    /// <summary>
    /// Return if the connection from the one port to the other port belongs to this splitter. If true the volume from one port to another is delivered by <see cref="VolumeBetween"/>.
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
      // The flow must go from the inlet to a split port of this splitter. A plain "out" Port of
      // the splitter is not reachable through it.
      if (from == InPort && (m_Ports.Contains(to) && (to is ISplitPort)))
      {
        return true;
      }

      return false;
    }
    /// <summary>
    /// Returns the volume of the splitter if the given ports are the inlet and the outlet port the splitter. Otherwise <c>null</c> is returned.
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
