namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// A detector in a fluidic description.
  /// </summary>
  internal class Detector : FluidicObjectBase, IDetector
  {
    /// <summary>
    /// Gets the volume of the detector in microliters.
    /// </summary>
    /// <value>The volume or <c>null</c>, if this value is not set in the description.</value>
    public double? Volume { get; private set; }

    /// <summary>
    /// In port of the (capillary)-detector.
    /// </summary>
    public IPort InPort { get; private set; }

    /// <summary>
    /// Out port of the (capillary)-detector.
    /// </summary>
    public IPort OutPort { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Detector"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the detector.</param>
    /// <param name="detectorNode">XML node in the description file that contains the description of the detector.</param>
    internal Detector(OriginClass origin, string objectPrefix, XmlNode detectorNode)
      : base(origin, objectPrefix, detectorNode)
    {
      // The volume attribute is optional. Without it Volume stays null, so the in-to-out section
      // has no known volume and CalculateVolume returns null for any path through this detector.
      if (detectorNode.Attributes["volume"] != null)
      {
        Volume = FluidicDescription.ParseValue(detectorNode.Attributes["volume"], PhysicalUnits.Unit.MICROLITER);
      }

      // First throws when no port is declared "in", so every detector needs an inlet. The outlet
      // is optional, and OutPort stays null when no port is declared "out".
      InPort = Ports.First(p => p.Direction == PortDirection.In);
      OutPort = Ports.FirstOrDefault(p => p.Direction == PortDirection.Out);
    }

    /// <summary>
    /// Return if the connection from the one port to the other port belongs to this detector. If true the volume from one port to another is delivered by <see cref="VolumeBetween"/>.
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
      // Only the inlet-to-outlet direction counts. The reverse direction is not a path through the
      // detector.
      return from == InPort && to == OutPort;
    }

    /// <summary>
    /// Returns the volume of the capillary if the given ports are the inlet and the outlet port the detector. Otherwise <c>null</c> is returned.
    /// </summary>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns>Volume or <c>null</c></returns>
    public double? VolumeBetween(IPort from, IPort to)
    {     
      // Guards the same port pair that HasPath accepts, so VolumeBetween only returns a value
      // where HasPath is true.
      if (from != InPort || to != OutPort)
      {
        return null;
      }

      return Volume;
    }
  }
}
