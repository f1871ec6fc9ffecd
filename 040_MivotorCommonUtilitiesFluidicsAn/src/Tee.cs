namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Xml;

  /// <summary>
  /// A tee in a fluidic description.
  /// </summary>
  internal class Tee : FluidicObjectBase, ITee
  {
    /// <summary>
    /// Gets the first inlet port of the tee.
    /// </summary>
    public IPort InPort1 { get; private set; }

    /// <summary>
    /// Gets the second inlet port of the tee.
    /// </summary>
    public IPort InPort2 { get; private set; }
    
    /// <summary>
    /// Gets the outlet port of the tee.
    /// </summary>
    public IPort OutPort { get; private set; }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="Tee"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the tee.</param>
    /// <param name="teeNode">XML node in the description file that contains the description of the tee.</param>
    internal Tee(OriginClass origin, string objectPrefix, XmlNode teeNode)
      : base(origin, objectPrefix, teeNode)
    {
      // The first two "in" ports become InPort1 and InPort2, and any further "in" ports are
      // ignored. With several "out" ports the last one wins.
      foreach (IPort p in Ports)
      {
        if (p.Direction == PortDirection.In && InPort1 == null)
        {
          InPort1 = p;
        } 
        else if (p.Direction == PortDirection.In && InPort2 == null)
        {
          InPort2 = p;
        }

        if (p.Direction == PortDirection.Out)
        {
          OutPort = p;        
        }
      }
    }

    /// <summary>
    /// Return if the connection from the one port to the other port belongs to this tee. If true the volume from one port to another is delivered by <see cref="VolumeBetween"/>.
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
      // Either inlet leads to the outlet. There is no path from one inlet to the other, and none
      // back from the outlet.
      return ((from == InPort1 || from == InPort2) && to == OutPort);
    }

    /// <summary>
    /// Returns the volume of the tee. It is always '0'.
    /// </summary>
    /// <returns>0.0f</returns>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    public double? VolumeBetween(IPort from, IPort to)
    {
      if (HasPath(from, to))
      {
        // A tee adds zero volume. A path through it still gets a known volume, unlike objects that
        // return null.
        return 0.0;
      }

      return null;
    }
  }
}
