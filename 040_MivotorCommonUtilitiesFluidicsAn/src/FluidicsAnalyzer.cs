namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Xml.XPath;

  /// <summary>
  /// The FluidicsAnalyzer.
  /// </summary>
  public class FluidicsAnalyzer
  {
    /// <summary>
    /// Stores the valves positions
    /// </summary>
    private readonly Dictionary<IValve, string> m_ValvePositions;

    /// <summary>
    /// Stores the plungers volumes
    /// </summary>
    private readonly Dictionary<IPlunger, double> m_PlungerVolumes;

    /// <summary>
    /// Initializes a new instance of the <see cref="FluidicsAnalyzer"/> class.
    /// </summary>
    /// <param name="flDescription">The fluidic description object model to be analyzed</param>
    public FluidicsAnalyzer(FluidicDescription flDescription)
    {
      // The description is not modified. Valve positions and plunger volumes live only in this
      // instance, and path answers depend on them.
      Description = flDescription;
      m_ValvePositions = new Dictionary<IValve, string>();
      m_PlungerVolumes = new Dictionary<IPlunger, double>();
    }

    /// <summary>
    /// Sets the current state mapping the given symbol table to the fluidic objects.
    /// </summary>
    /// <param name="symbolTableRoot">The symbol table.</param>
    public void SetCurrentState(IXPathNavigable symbolTableRoot)
    {
      // Update valve states
      UpdateValveStates(symbolTableRoot);

      // Runs after the valve update. If UpdateValveStates throws, plunger volumes are not
      // refreshed. Entries missing from the table keep their earlier values, because nothing is
      // ever cleared.
      UpdatePlungerVolumes(symbolTableRoot);
    }

    /// <summary>
    /// Gets the fluidic description this analyzer has been initialized with.
    /// </summary>
    public FluidicDescription Description { get; private set; }

    /// <summary>
    /// Gets the current valve position in the mapping
    /// </summary>
    /// <param name="valve">The valve you like to get the actually state for</param>
    /// <returns>The current position of the given valve</returns>
    public string CurrentValvePosition(IValve valve)
    {
      // A valve with no stored position gives an empty string, not null.
      if (m_ValvePositions.ContainsKey(valve))
      {
        return m_ValvePositions[valve];
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns all current valve positions
    /// </summary>
    /// <returns>The positions</returns>
    public IEnumerable<ValveState> CurrentValveStates()
    {
      // The result is evaluated lazily. Changing a valve position while enumerating it throws
      // InvalidOperationException.
      return m_ValvePositions.Select(item => new ValveState() { Valve = item.Key, Position = item.Value });
    }

    /// <summary>
    /// Sets the position of a valve to a given state.
    /// </summary>
    /// <param name="valve">The valve.</param>
    /// <param name="position">The position.</param>
    public void SetValvePosition(IValve valve, string position)
    {
      // Adds the valve or replaces its position. The position is not checked against the valve's
      // States.
      if (m_ValvePositions.ContainsKey(valve))
      {
        m_ValvePositions[valve] = position;
      }
      else
      {
        m_ValvePositions.Add(valve, position);
      }
    }

    /// <summary>
    /// Sets the valve states.
    /// </summary>
    /// <param name="valveStates">The valve states mapping to set.</param>
    public void SetValveStates(IEnumerable<ValveState> valveStates)
    {
      // When the input lists the same valve twice, the later entry overwrites the earlier one.
      foreach (ValveState state in valveStates)
      {
        if (m_ValvePositions.ContainsKey(state.Valve))
        {
          m_ValvePositions[state.Valve] = state.Position;
        }
        else
        {
          m_ValvePositions.Add(state.Valve, state.Position);
        }
      }
    }

    /// <summary>
    /// Sets the volume of a plunger.
    /// </summary>
    /// <param name="plunger">The plunger.</param>
    /// <param name="volume">The new plungers volume</param>
    public void SetPlungerDynamicVolume(IPlunger plunger, double volume)
    {
      if (m_PlungerVolumes.ContainsKey(plunger))
      {
        m_PlungerVolumes[plunger] = volume;
      }
      else
      {
        m_PlungerVolumes.Add(plunger, volume);
      }
    }

    /// <summary>
    /// Gets the volume of a plunger.
    /// </summary>
    /// <param name="plunger">The plunger.</param>
    /// <returns>Its volume</returns>
    public double GetPlungerDynamicVolume(IPlunger plunger)
    {
      // Returns 0 when no volume is stored. GetVolumeOfPathSection checks ContainsKey itself, so
      // an unset plunger yields a null section there, not 0.
      if (m_PlungerVolumes.ContainsKey(plunger))
      {
        return m_PlungerVolumes[plunger];
      }

      return 0.0;
    }

    /// <summary>
    /// Determines whether there is a path between two ports using the valve positions as set in this instance.
    /// </summary>
    /// <param name="fromPort">From port.</param>
    /// <param name="toPort">To port.</param>
    /// <returns>
    /// <c>true</c> if a path exists, otherwise <c>false</c>
    /// </returns>
    public bool HasPathBetween(IPort fromPort, IPort toPort)
    {      
      // GetPath uses the list both as the visited set and as the resulting path.
      List<IPort> pathParts = new List<IPort>();
      return GetPath(pathParts, fromPort, toPort);
    }

    /// <summary>
    /// Determines whether there is a path between a fluidic object and a port using the valve positions as set in this instance.
    /// </summary>
    /// <param name="from">From fluidics object.</param>
    /// <param name="toPort">To port.</param>
    /// <returns>
    /// <c>true</c> if a path exists, otherwise <c>false</c>
    /// </returns>
    /// <remarks>
    /// Ports without outgoing connections are not taken into account.
    /// </remarks>
    public bool HasPathBetween(IFluidicsObject from, IPort toPort)
    {
      // Ports that can only receive flow are skipped as starting points. Each attempt gets a new
      // list, and the method returns at the first pair that connects.
      foreach (IPort fromPort in from.Ports.Where(p => p.Direction != PortDirection.In))
      {        
        List<IPort> pathParts = new List<IPort>();
        if (this.GetPath(pathParts, fromPort, toPort))
        {
          return true;
        }      
      }

      return false;
    }

    /// <summary>
    /// Determines whether there is a path between a port and a fluidics object using the valve positions as set in this instance.
    /// </summary>
    /// <param name="fromPort">From port.</param>
    /// <param name="to">To fluidic object.</param>
    /// <returns>
    /// <c>true</c> if a path exists, otherwise <c>false</c>
    /// </returns>
    /// <remarks>
    /// Ports without incoming connections are not taken into account.
    /// </remarks>
    public bool HasPathBetween(IPort fromPort, IFluidicsObject to)
    {    
      // Ports that can only emit flow are skipped as targets.
      foreach (IPort toPort in to.Ports.Where(p => p.Direction != PortDirection.Out))
      {
        List<IPort> pathParts = new List<IPort>();
        if (this.GetPath(pathParts, fromPort, toPort))
        {
          return true;
        }        
      }

      return false;
    }

    /// <summary>
    /// Determines whether there is a path between two fluidics objects using the valve positions as set in this instance.
    /// </summary>
    /// <param name="from">From fluidics object.</param>
    /// <param name="to">To fluidic object.</param>
    /// <returns>
    /// <c>true</c> if a path exists, otherwise <c>false</c>
    /// </returns>
    /// <remarks>
    /// Ports without outgoing connections / incoming connections are not taken into account.
    /// </remarks>
    public bool HasPathBetween(IFluidicsObject from, IFluidicsObject to)
    {      
      // Every start port is tried against every target port until one pair connects.
      foreach (IPort fromPort in from.Ports.Where(p => p.Direction != PortDirection.In))
      {
        foreach (IPort toPort in to.Ports.Where(p => p.Direction != PortDirection.Out))
        {
          List<IPort> pathParts = new List<IPort>();
          if (this.GetPath(pathParts, fromPort, toPort))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Calculates the volume of the path between two given ports.
    /// </summary>
    /// <param name="fromPort">Port to start.</param>
    /// <param name="toPort">Port to stop.</param>
    /// <returns>Dead volume in microliters or <c>null</c> if path could not be determined (might also be a fixed volume by absence of valve positions and plunger info)</returns>
    public double? CalculateVolume(IPort fromPort, IPort toPort)
    {
      // On success, pathParts holds the ports from fromPort to toPort in traversal order. This is
      // the first path the depth-first search finds, not necessarily the shortest.
      List<IPort> pathParts = new List<IPort>();
      if (!this.GetPath(pathParts, fromPort, toPort))
      {
        return null;
      }

      // Sums the volumes of consecutive port pairs. For ports A, B, C with sections of 2.5 and 4,
      // the total is 6.5. When fromPort equals toPort the result is 0.
      double volume = 0;
      IPort lastPort = null;
      foreach (IPort port in pathParts)
      {
        if (lastPort != null)
        {
          double? vp = this.GetVolumeOfPathSection(lastPort, port);
          // One unknown section makes the whole volume null; a partial sum is never returned.
          if (!vp.HasValue)
          {
            return null;
          }

          volume += vp.Value;
        }

        lastPort = port;
      }

      return volume;
    }

    /// <summary>
    /// Gets the nearest port within a list of other ports an input port is connected to.
    /// </summary>
    /// <param name="fromPort">The port to search from.</param>
    /// <param name="toPorts">The ports to search to.</param>
    /// <returns>The nearest connected port or null if none found.</returns>
    public IPort NearestConnectedPort(IPort fromPort, IEnumerable<IPort> toPorts)
    {
      IPort nearestPort = null;
      int? nearestPath = null;

      foreach (IPort toPort in toPorts)
      {
        List<IPort> pathParts = new List<IPort>();
        // "Nearest" means the fewest ports on the path found for each target, not the smallest
        // volume. Because the comparison is strict, a tie keeps the earlier target.
        if (this.GetPath(pathParts, fromPort, toPort) && (nearestPath == null || pathParts.Count < nearestPath.Value))
        {
          nearestPath = pathParts.Count;
          nearestPort = toPort;
        }
      }

      return nearestPort;
    }

    /// <summary>
    /// Updates the valve positions from a given symbol table.
    /// </summary>
    /// <param name="symbolTableRoot">The symbol table.</param>
    private void UpdateValveStates(IXPathNavigable symbolTableRoot)
    {
      XPathNavigator navigator = symbolTableRoot.CreateNavigator();

      // Update valve state
      foreach (IValve v in Description.Valves)
      {
        var valve = v as Valve;

        string basisPath = string.Empty;
        // A DevicePath of "A.B" becomes "Device[@Name='A']/Device[@Name='B']/".
        string[] parts = v.DevicePath.Split('.');
        foreach (string part in parts)
        {
          basisPath += string.Format("Device[@Name='{0}']/", part);
        }

        basisPath += string.Format("Property[@Name='{0}']/", v.PropertyName);
        string path = basisPath + "@Value";
        // Every matching Value node is applied in turn, so the last one decides the stored
        // position.
        foreach (XPathItem r in navigator.Select(path))
        {
          // A value equal to a state name is used directly. Otherwise it is looked up in the
          // property's Enum-Value entries and replaced by that entry's name.
          if (v.States.Contains(r.Value))
          {
            SetValvePosition(valve, r.Value);
          }
          else
          {
            path = basisPath + string.Format("Enum-Value[@Value='{0}']/@Name", r.Value);
            try
            {
              // SelectSingleNode returns null when no Enum-Value matches. Reading Value then
              // throws, and that exception is wrapped in FluidicsAnalyzerException.
              SetValvePosition(valve, navigator.SelectSingleNode(path).Value);
            }
            catch (Exception e)
            {
              throw new FluidicsAnalyzerException("Update of valve state failed.", e);
            }
          }
        }      
      }
    }

    /// <summary>
    /// Updates the plunger information
    /// </summary>
    /// <param name="symbolTableRoot">The symbol table root.</param>
    private void UpdatePlungerVolumes(IXPathNavigable symbolTableRoot)
    {
      XPathNavigator navigator = symbolTableRoot.CreateNavigator();

      // Update plunger volumes
      foreach (IPlunger p in Description.Plungers)
      {
        var plunger = p as Plunger;

        string basisPath = string.Empty;
        string[] parts = p.DevicePath.Split('.');
        foreach (string part in parts)
        {
          basisPath += string.Format("Device[@Name='{0}']/", part);
        }
        
        string path = basisPath + string.Format("Property[@Name='{0}']/@Value", p.PropertyName);
        XPathItem item = navigator.SelectSingleNode(path);
        double volume;
        bool volumeRead = false;
        // InvariantCulture makes "12.5" parse the same on every system locale. A missing or
        // unparsable value leaves any previously stored volume in place.
        if (item != null && double.TryParse(item.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out volume))
        {
          this.SetPlungerDynamicVolume(plunger, volume);
          volumeRead = true;
        }

        // The unit is read separately and applied only to a volume just read from the table. For example,
        // if the unit names milliliters, a stored 0.05 becomes 50.
        path = basisPath + string.Format("Property[@Name='{0}']/@Unit", p.PropertyName);
        item = navigator.SelectSingleNode(path);
        if (item != null && volumeRead)
        {
          double currentVolume = this.GetPlungerDynamicVolume(plunger);
          // The non-localized unit name is tried first, and the localized name only as a fallback.
          PhysicalUnits.Unit currentUnit = PhysicalUnits.FindForNonLocalizedName(item.Value);
          if (currentUnit == PhysicalUnits.Unit.NONE)
          {
            currentUnit = PhysicalUnits.FindForLocalizedName(item.Value);
          }

          // Unknown units, microliters themselves and units not convertible to microliters all
          // leave the stored value unchanged.
          if (currentUnit != PhysicalUnits.Unit.NONE && currentUnit != PhysicalUnits.Unit.MICROLITER && PhysicalUnits.IsConvertible(currentUnit, PhysicalUnits.Unit.MICROLITER))
          {
            this.SetPlungerDynamicVolume(plunger, PhysicalUnits.Convert(currentUnit, PhysicalUnits.Unit.MICROLITER, currentVolume));
          }
        }        
      }
    }

    /// <summary>
    /// Return if a connection is part of a path from one given port to another.
    /// </summary>
    /// <param name="pathList">List that contains ports to well known to be a part of the connection (Valve positions etc.). The half-way-calculated section will be added to the pathList successively.</param>
    /// <param name="fromPort">Port on which the flow may start in vertebrate ICS nomenclature.</param>
    /// <param name="toPort">Port on which the flow may end in vertebrate ICS nomenclature.</param>
    /// <returns><c>true</c>, if the connection is part of the path, otherwise <c>false</c>.</returns>
    private bool GetPath(List<IPort> pathList, IPort fromPort, IPort toPort)
    {
      // The visited check stops cycles. Connections on "both" ports and valve grooves can lead
      // back to a port already on the path.
      if (pathList.Contains(fromPort))
      {
        return false;
      }

      // The port is added before recursing. On success it stays, so the finished list is the path
      // itself.
      pathList.Add(fromPort);

      if (fromPort == toPort)
      {
        // reached the end
        return true;
      }

      // Is flow possible between the current and the next object:
      
      // check for valid connections
      if (fromPort.Direction == PortDirection.Out || fromPort.Direction == PortDirection.Both)
      {
        
        // From an outlet or a bidirectional port, follow connections in their declared direction.
        foreach (IConnection connection in Description.Connections.Where(c => c.From == fromPort))
        {
          if (GetPath(pathList, connection.To, toPort))
          {
            return true;
          }
        }
      }

      if (fromPort.Direction == PortDirection.Both)
      {
        
        // A bidirectional port can also be left against the direction of a connection.
        foreach (IConnection connection in Description.Connections.Where(c => c.To == fromPort))
        {
          if (GetPath(pathList, connection.From, toPort))
          {
            return true;
          }
        }
      }

      // check for valve grooves
      if (fromPort.Direction == PortDirection.In || fromPort.Direction == PortDirection.Both)
      {
        
        // From an inlet or a bidirectional port, cross the owning object to another of its ports.
        IFluidicsObject owner = fromPort.Owner;
        foreach (IPort port in owner.Ports)
        {
          bool hasPath = false;
          Valve valve = owner as Valve;
          // A valve with a stored position is crossed through the groove of that position. Any
          // other owner decides through its own HasPath.
          if (valve != null && m_ValvePositions.ContainsKey(valve))
          {
            hasPath = valve.PathBetween(m_ValvePositions[valve], fromPort, port) != null;
          }
          else
          {
            hasPath = owner.HasPath(fromPort, port);
          }

          if (hasPath && GetPath(pathList, port, toPort))
          {
            return true;
          }
        }
      }

      // On failure the port is removed again. It can then be reached by another route, and it
      // never remains in a returned path.
      pathList.Remove(fromPort);

      return false;
    }

    /// <summary>
    /// Returns the static volume of a section of the path between to ports.
    /// </summary>
    /// <param name="fromPort">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="toPort">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns>Static volume or <c>null</c>, if the given port are not starting or ending the same flow path objects.</returns>
    private double? GetVolumeOfPathSection(IPort fromPort, IPort toPort)
    {
      // The connection is matched in either direction. A capillary on it supplies the section's
      // volume.
      IConnection connection = Description.Connections.FirstOrDefault(c => (c.From == fromPort && c.To == toPort) || (c.To == fromPort && c.From == toPort));
      Capillary c = connection == null ? null : connection.UsedCapillary as Capillary;
      if (c != null)
      {
        // get volume from connected capillary
        return c.Volume;
      }

      // Two ports on different objects, with no capillary between them, give a null section.
      if (fromPort.Owner == toPort.Owner)
      {
        // same flow path object
        double? v = fromPort.Owner.VolumeBetween(fromPort, toPort);

        // Objects with a fixed inner volume, such as tees, detectors, flow units and splitters,
        // answer here.
        if (v != null)
        {
          // no inner volume like valves
          return v;
        }

        // Valves return null from VolumeBetween. The groove of the current position supplies the
        // volume instead, or null when no position is stored or no groove matches.
        Valve valve = fromPort.Owner as Valve;
        if (valve != null && m_ValvePositions.ContainsKey(valve))
        {
          // get volume from the current position of the valve
          IGroove groove = valve.PathBetween(m_ValvePositions[valve], fromPort, toPort);
          if (groove != null)
          {
            v = groove.Volume;
          }
        }

        if (v != null)
        {
          return v;
        }

        // A plunger section is ConstantVolume plus the stored dynamic volume, for example 5 + 20 =
        // 25. Without a stored dynamic volume it stays null.
        Plunger plunger = fromPort.Owner as Plunger;
        if (plunger != null && m_PlungerVolumes.ContainsKey(plunger))
        {
          // get volume from the current plunger volume
          double? constantVolume = plunger.ConstantVolume;
          double dynamicVolume = m_PlungerVolumes[plunger];
          v = constantVolume == null ? null : constantVolume + dynamicVolume;
        }

        return v;
      }

      return null;
    }
  }
}
