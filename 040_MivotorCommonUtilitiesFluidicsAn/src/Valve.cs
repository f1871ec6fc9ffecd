namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// A valve in a fluidic description.
  /// </summary>
  internal class Valve : FluidicObjectBase, IValve
  {
    /// <summary>
    /// Gets the grooves of the current position.
    /// </summary>
    /// <value>List of grooves.</value>
    public Dictionary<string, List<IGroove>> Grooves { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Valve"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the valve.</param>
    /// <param name="valveNode">XML node in the description file that contains the description of the valve.</param>
    internal Valve(OriginClass origin, string objectPrefix, XmlNode valveNode)
      : base(origin, objectPrefix, valveNode)
    {
      // "Position" is the default property name, used when reading this valve's position from the
      // symbol table.
      if (string.IsNullOrEmpty(PropertyName))
      {
        PropertyName = "Position";
      }

      XmlNodeList nStates = valveNode.SelectNodes("State");
      Grooves = new Dictionary<string, List<IGroove>>(nStates.Count);

      foreach (XmlNode nState in nStates)
      {
        // Each State element needs a value attribute. Its text becomes the key that valve
        // positions must match.
        string value = nState.Attributes["value"].InnerText;

        XmlNodeList nGrooves = nState.SelectNodes("Groove");
        var listGrooves = new List<IGroove>(nGrooves.Count);
        foreach (XmlNode nGroove in nGrooves)
        {
          listGrooves.Add(new Groove(nGroove));
        }

        // Dictionary.Add throws ArgumentException when two State elements share the same value.
        Grooves.Add(value, listGrooves);
      }
    }

    /// <summary>
    /// Gets the position names of this valve. 
    /// </summary>
    /// <value>The position names.</value>
    public IEnumerable<string> States
    {
      get
      {
        return Grooves.Keys;
      }
    }

    /// <summary>
    /// Return always if the connection from the one port to the other port belongs to this valve. If true the volume from one port to another is delivered by <see cref="VolumeBetween"/>.
    /// </summary>
    /// <param name="from">Port of the connection, on that the flow starts.</param>
    /// <param name="to">Port of the connection, at which the flow ends.</param>
    /// <returns>Because of missing position information it is always <c>false</c>.</returns>
    public bool HasPath(IPort from, IPort to)
    {
      // Without a position the valve has no path. FluidicsAnalyzer uses PathBetween with the
      // stored position instead, and reaches this method only when no position is stored, so an
      // unpositioned valve blocks every path.
      return false;
    }

    /// <summary>
    /// Returns the volume of the valve given ports are one of its ports. Otherwise <c>null</c> is returned.
    /// </summary>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns>Because of missing position information it is always <c>null</c>.</returns>
    public double? VolumeBetween(IPort from, IPort to)
    {
      // A valve section gets its volume from the groove of the current position, which
      // GetVolumeOfPathSection looks up through PathBetween.
      return null;
    }

    /// <summary>
    /// Return the Valves groove for the given state and ports.
    /// </summary>
    /// <param name="state">States.</param>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns>Groove as <see cref="IGroove"/>.</returns>
    internal IGroove PathBetween(string state, IPort from, IPort to)
    {
      // Both ports must be Port instances whose identifiers begin with this valve's identifier.
      var p1 = from as Port;
      if (p1 == null || !from.Identifier.StartsWith(Identifier))
      {
        return null;
      }

      var p2 = to as Port;
      if (p2 == null || !to.Identifier.StartsWith(Identifier))
      {
        return null;
      }

      // An unknown state returns null here, instead of the dictionary indexer throwing
      // KeyNotFoundException.
      if (!States.Contains(state))
      {
        return null;
      }

      // Grooves are undirected, so the names are matched in both orders. The first matching groove
      // in declaration order wins.
      foreach (IGroove g in Grooves[state])
      {
        if (p1.Name == g.First && p2.Name == g.Second)
        {
          return g;
        }

        if (p1.Name == g.Second && p2.Name == g.First)
        {
          return g;
        }
      }

      return null;
    }
  }
}
