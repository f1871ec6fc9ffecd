using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  /// <summary>
  /// This class controls the access to the topologie of the flow passages of a fluidics description.
  /// It collects content of the <c>Xml</c> field of the <c>FluidicDescription</c> processing
  /// command and makes the available fluidics constituents accessible.
  /// </summary>
  public class FluidicDescription
  {
    /// <summary>
    /// Holds every object searched by FindPort, InPorts and OutPorts. Capillaries go only into
    /// m_Capillaries, so their ports are never found here.
    /// </summary>
    List<IFluidicsObject> m_AllObjects;
    List<ISource> m_Sources;
    List<IDrain> m_Drains;
    List<ITee> m_Tees;
    List<ISplitter> m_Splitters;
    List<IConnector> m_Connectors;
    List<IFlowUnit> m_FlowUnits;
    List<IValve> m_Valves;
    List<IColumn> m_Columns;
    List<IOven> m_Ovens;
    List<IPlunger> m_Plungers;
    List<IDetector> m_Detectors;
    List<ICapillary> m_Capillaries;
    List<IConnection> m_Connections;

    /// <summary>
    /// Returns the <c>Fluidic Description</c> schema.
    /// </summary>
    public static Stream FluidicDescriptionSchema
    {
      get
      {
        // Each call opens a new manifest resource stream that the caller must dispose. It returns
        // null when the resource name is not embedded.
        Assembly A = Assembly.GetAssembly(typeof(FluidicDescription));
        if (A != null)
        {
          return A.GetManifestResourceStream("Mivotor.Common.Utilities.FluidicsAnalyzer.FluidicDescription.xsd");
        }
        return null;
      }
    }

    /// <summary>
    /// Returns the <c>Fluidic User Items</c> schema.
    /// </summary>
    public static Stream FluidicUserItemsSchema
    {
      get
      {
        Assembly A = Assembly.GetAssembly(typeof(FluidicDescription));
        if (A != null)
        {
          return A.GetManifestResourceStream("Mivotor.Common.Utilities.FluidicsAnalyzer.FluidicUserItems.xsd");
        }
        return null;
      }
    }

    /// <summary>
    /// Constructs a <c>FluidicDescription</c> based on the <c>Xml</c> content read from
    /// the provided sequence of strings.
    /// </summary>
    /// <param name="values">Sequence of text holding <c>Xml</c> descriptions
    /// of the fluidic topology. May be empty. Null input is not allowed.</param>
    public FluidicDescription(IEnumerable<string> values)
    {
      // An empty sequence yields a bare Fluidics root and empty lists. A null sequence throws
      // ArgumentNullException from the LINQ filter, which is not wrapped.
      var xmlDoc = CollectInformation(values);

      BaseInit(xmlDoc);
    }

    /// <summary>
    /// Constructs a <c>FluidicDescription</c> based on the <c>Fluidics</c> property content
    /// of all devices of the provided symbol table model. The given argument usually
    /// is an <see cref="System.Xml.XmlDocument">XmlDocument</see> or an 
    /// <see cref="System.Xml.XPath.XPathNavigator">XPathNavigator</see>.
    /// </summary>
    /// <param name="symbolTableRoot">An object implementing <see cref="System.Xml.XPath.IXPathNavigable">
    /// IXPathNavigable</see> allowing access to the symbol table description document. 
    /// Mostly this will be an <see cref="System.Xml.XmlDocument">XmlDocument</see>.</param>
    public FluidicDescription(IXPathNavigable symbolTableRoot)
    {
      // Only string-typed Fluidics properties of Device elements are read, at any depth of the
      // symbol table.
      var xmlDoc = CollectInformation(symbolTableRoot);

      BaseInit(xmlDoc);
    }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IFluidicsObject">IFluidicsObject</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IFluidicsObject> AllFluidicsObjects { get { return m_AllObjects; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IFlowUnit">IFlowUnit</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IFlowUnit> FlowUnits { get { return m_FlowUnits; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IValve">IValve</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IValve> Valves { get { return m_Valves; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IPlunger">IPlunger</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IPlunger> Plungers { get { return m_Plungers; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IColumn">IColumn</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IColumn> Columns { get { return m_Columns; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IOven">IOven</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IOven> Ovens { get { return m_Ovens; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IDetector">IDetector</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IDetector> Detectors { get { return m_Detectors; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IConnector">IConnector</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IConnector> Connectors { get { return m_Connectors; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.ITee">ITee</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<ITee> Tees { get { return m_Tees; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.ISplitter">ISplitter</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<ISplitter> Splitters { get { return m_Splitters; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.ISource">ISource</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<ISource> Sources { get { return m_Sources; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IDrain">IDrain</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IDrain> Drains { get { return m_Drains; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.ICapillary">ICapillary</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<ICapillary> Capillaries { get { return m_Capillaries; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IConnection">IConnection</see>
    /// used in the fluidic topology.
    /// </summary>
    public IEnumerable<IConnection> Connections { get { return m_Connections; } }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IPort">IPort</see>
    /// defined to allow outgoing connections. The input ports of a <see cref="IValve">IValve</see>
    /// are included.
    /// </summary>
    public IEnumerable<IPort> OutPorts
    {
      get
      {
        // This is lazy and re-walks all objects on each enumeration. Ports of direction Both
        // appear in both OutPorts and InPorts.
        foreach (var obj in AllFluidicsObjects)
        {
          foreach (var prt in obj.Ports)
          {
            if (prt.Direction == PortDirection.Out || prt.Direction == PortDirection.Both)
            {
              yield return prt;
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IPort">IPort</see>
    /// defined to allow incoming connections. The output ports of a <see cref="IValve">IValve</see>
    /// are included.
    /// </summary>
    public IEnumerable<IPort> InPorts
    {
      get
      {
        foreach (var obj in AllFluidicsObjects)
        {
          foreach (var prt in obj.Ports)
          {
            if (prt.Direction == PortDirection.In || prt.Direction == PortDirection.Both)
            {
              yield return prt;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns a sequence of all possible permutations between lists of valve states.
    /// Every item of the outer sequence holds a complete set of all valves of the
    /// given fluidic topology.
    /// </summary>
    public IEnumerable<IList<ValveState>> GetValveStateTuples()
    {
      return GetValveStateTuples(Valves);
    }

    /// <summary>
    /// Returns a sequence of all possible permutations between lists of valve states.
    /// Every item of the outer sequence holds a complete set of the given valves.
    /// </summary>
    public static IEnumerable<IList<ValveState>> GetValveStateTuples(IEnumerable<IValve> valves)
    {
      // Builds one candidate list per valve, in valve order. Each resulting tuple holds one
      // ValveState per valve in that same order. Valves with 2 and 3 states give 2 x 3 = 6 tuples.
      // No valves give a single empty tuple, and a valve with no states gives no tuples at all.
      var states = new List<IEnumerable<ValveState>>();
      foreach (var valve in valves)
      {
        // The Select runs only when tuples are enumerated. This per-iteration local fixes the
        // valve each deferred projection refers to. New ValveState objects are created on every
        // enumeration.
        IValve currentValve = valve;
        states.Add(currentValve.States.Select(s => new ValveState() { Valve = currentValve, Position = s }));
      }

      // Each tuple is materialized as a list, while the outer sequence stays deferred.
      return CartesianProduct(states).Select(tuple => tuple.ToList());
    }

    private XmlDocument CollectInformation(IEnumerable<string> values)
    {
      XmlDocument combinedResult = new XmlDocument();
      
      // A dummy node name is expected by the FluidicDescription c'tor. We need
      // to combine multiple topology descriptions (e.g. device defaults and user
      // defaults).
      combinedResult.LoadXml("<Fluidics/>");
      // Children of all accepted topologies are appended under this root in input order.
      var combinedResultNode = combinedResult.SelectSingleNode("Fluidics");

      // Null and empty strings are skipped without error.
      var relevantTopologies = from val in values
                               where !String.IsNullOrEmpty(val)
                               select val;

      foreach (var topology in relevantTopologies)
      {
        try
        {
          XmlDocument singleTopology = new XmlDocument();
          singleTopology.LoadXml(topology);

          // A well-formed string without a Fluidics root makes this throw NullReferenceException.
          // That is wrapped below and ends the whole collection instead of being skipped.
          foreach (XmlNode descript in singleTopology.SelectSingleNode("/Fluidics").ChildNodes)
          {
            // Import and add XmlNodes from one topology into the documents root.
            var importedDescript = combinedResult.ImportNode(descript, true);
            combinedResultNode.AppendChild(importedDescript);
          }
        }
        catch (XmlException)
        {
          // Topology description can not be parsed. Ignore it.
          continue;
        }
        catch (XPathException)
        {
          // Topology description can not be parsed. Ignore it.
          continue;
        }
        catch (Exception e)
        {
          // Any other exception is passed as well.
          throw new FluidicsAnalyzerException("Error reading the Xml description:", e);
        }
      }
      return combinedResult;
    }

    private XmlDocument CollectInformation(IXPathNavigable symbolTableRoot)
    {
      List<string> topologies = new List<string>();
      XPathNavigator nav = symbolTableRoot.CreateNavigator();

      // The attribute value itself is the topology XML text.
      String xPath = "//Device/Property[@Name='Fluidics' and @Type='string']/@Value";
      foreach (XPathItem item in nav.Select(xPath))
      {
        topologies.Add(item.Value);
      }
      return CollectInformation(topologies);
    }

    void BaseInit(XmlDocument xmlDoc)
    {
      // All lists are created fresh here before any object constructor runs.
      m_AllObjects = new List<IFluidicsObject>();
      m_Sources = new List<ISource>();
      m_Drains = new List<IDrain>();
      m_Tees = new List<ITee>();
      m_Splitters = new List<ISplitter>();
      m_Connectors = new List<IConnector>();
      m_FlowUnits = new List<IFlowUnit>();
      m_Valves = new List<IValve>();
      m_Columns = new List<IColumn>();
      m_Ovens = new List<IOven>();
      m_Plungers = new List<IPlunger>();
      m_Detectors = new List<IDetector>();
      m_Capillaries = new List<ICapillary>();
      m_Connections = new List<IConnection>();

      try
      {
        // CollectInformation always creates a Fluidics root, so this node is present.
        XmlNode fluidicsNode = xmlDoc.SelectSingleNode("/Fluidics");

        // Process description of physical and "built-in" flow passages.
        // Note: The constructors of the used FluidicsAnalyzer classes need
        // the current (incomplete) topology to reference already known constituents.
        // Thus, we first pass all nodes describing these core elements here before
        // analyzing the elements and connections created by the user.
        foreach (XmlNode driverNode in fluidicsNode.SelectNodes("Driver"))
        {
          ProcessDriverNode(driverNode);
        }

        // Now the user elements and connection which may reference the
        // core elements and connections we already did in the previous step.
        XmlNode userItemsNode = fluidicsNode.SelectSingleNode("UserItems");
        if (userItemsNode != null)
        {
          ProcessUserItemsNode(userItemsNode);
        }
      }
      catch (Exception e)
      {
        // Any other exception is passed as well.
        throw new FluidicsAnalyzerException("Error reading the Xml description:", e);
      }
    }

    void ProcessDriverNode(XmlNode driverNode)
    {
      if (driverNode == null)
      {
        return;
      }

      var driverNameAttr = driverNode.Attributes["name"];
      // The driver name becomes the identifier prefix for its objects and connections.
      var driverName = driverNameAttr != null ? driverNameAttr.InnerText : String.Empty;

      var driverVersionAttr = driverNode.Attributes["version"];
      // Version parsing needs at least major.minor. A value such as "1" throws, and this aborts
      // the whole description via BaseInit.
      var driverVersion = (driverVersionAttr != null) ? new Version(driverVersionAttr.InnerText) : new Version(1, 0);

      // We currently understand topology descriptions of version 1.x.
      if (driverVersion.Major != 1)
      {
        return;
      }

      foreach (XmlNode objectsNode in driverNode.SelectNodes("Objects"))
      {
        ProcessObjectsNode(OriginClass.Driver, objectsNode, driverVersion, driverName);
      }

      foreach (XmlNode connectionsNode in driverNode.SelectNodes("Connections"))
      {
        AddConnectionsOf(OriginClass.Driver, connectionsNode, driverVersion, driverName);
      }
    }

    void ProcessUserItemsNode(XmlNode userItems)
    {
      var userItemsVersionAttr = userItems.Attributes["version"];
      var userItemsVersion = (userItemsVersionAttr != null) ? new Version(userItemsVersionAttr.InnerText) : new Version(1,0);

      // We currently understand user topology descriptions of version 1.x
      if (userItemsVersion.Major != 1)
      {
        return;
      }

      foreach (XmlNode objectsNode in userItems.SelectNodes("Objects"))
      {
        ProcessObjectsNode(OriginClass.User, objectsNode, userItemsVersion, String.Empty);
      }

      foreach (XmlNode connectionsNode in userItems.SelectNodes("Connections"))
      {
        AddConnectionsOf(OriginClass.User, connectionsNode, userItemsVersion, String.Empty);
      }
    }

    void ProcessObjectsNode(OriginClass origin, XmlNode objectsNode, Version nodeVersion, string objectsPrefix)
    {
      // Builds the identifier prefix. Driver "Pump" with Objects name "Left" gives "Pump.Left.".
      // User items start empty, so name "X" gives "X.".
      if (objectsPrefix.Length > 0 && !objectsPrefix.EndsWith("."))
      {
        objectsPrefix += ".";
      }

      var nameAttr = objectsNode.Attributes["name"];
      if(nameAttr != null && nameAttr.InnerText.Length > 0)
      {
        objectsPrefix += nameAttr.InnerText;
        objectsPrefix += ".";
      }

      // Only element children count; text and comment nodes are ignored. Unknown element names are
      // skipped by the switch.
      foreach (XmlElement objecElement in objectsNode.ChildNodes.OfType<XmlElement>())
      {
        IFluidicsObject newObject = null;

        switch (objecElement.Name)
        {
          // Capillaries are not added to m_AllObjects. They are reached only through the using
          // attribute of connections.
          case "Capillary":
            var capillary = new Capillary(origin, objectsPrefix, objecElement);
            m_Capillaries.Add(capillary);
            break;
          case "Column":
            var column = new Column(origin, objectsPrefix, objecElement);
            m_Columns.Add(column);
            newObject = column;
            break;
          case "Connector":
            var connector = new Connector(origin, objectsPrefix, objecElement);
            m_Connectors.Add(connector);
            newObject = connector;
            break;
          // Drain and Splitter add themselves to m_AllObjects and leave newObject null, so each is
          // added exactly once.
          case "Drain":
            var drain = new Drain(origin, objectsPrefix, objecElement);
            m_Drains.Add(drain);
            m_AllObjects.Add(drain);
            break;
          case "Detector":
            var detector = new Detector(origin, objectsPrefix, objecElement);
            m_Detectors.Add(detector);
            newObject = detector;
            break;
          case "FlowUnit":
            var flowUnit = new FlowUnit(origin, objectsPrefix, objecElement);
            m_FlowUnits.Add(flowUnit);
            newObject = flowUnit;
            break;
          case "Oven":
            var oven = new Oven(origin, objectsPrefix, objecElement);
            m_Ovens.Add(oven);
            newObject = oven;
            break;
          case "Plunger":
            var plunger = new Plunger(origin, objectsPrefix, objecElement);
            m_Plungers.Add(plunger);
            newObject = plunger;
            break;
          case "Source":
            var source = new Source(origin, objectsPrefix, objecElement);
            m_Sources.Add(source);
            newObject = source;
            break;
          case "Splitter":
            var splitter = new Splitter(origin, objectsPrefix, objecElement);
            m_Splitters.Add(splitter);
            m_AllObjects.Add(splitter);
            break;
          case "Tee":
            var tee = new Tee(origin, objectsPrefix, objecElement);
            m_Tees.Add(tee);
            newObject = tee;
            break;
          case "Valve":
            var valve = new Valve(origin, objectsPrefix, objecElement);
            m_Valves.Add(valve);
            newObject = valve;
            break;
        }

        if(newObject != null)
        {
          m_AllObjects.Add(newObject);
        }
      }
    }

    void AddConnectionsOf(OriginClass origin, XmlNode connectionsNode, Version nodeVersion, string objectsPrefix)
    {
      if (objectsPrefix.Length > 0 && !objectsPrefix.EndsWith("."))
      {
        objectsPrefix += ".";
      }

      // The prefix must match the one used for the objects. A connection "A.out" in Connections
      // "Left" of driver "Pump" looks up "Pump.Left.A.out".
      var nameAttr = connectionsNode.Attributes["name"];
      if (nameAttr != null)
      {
        objectsPrefix += nameAttr.InnerText;
        if(nameAttr.InnerText.Length > 0)
        {
          objectsPrefix += ".";
        }
      }

      foreach (XmlNode connectionNode in connectionsNode.SelectNodes("Connection"))
      {
        var fromAttr = connectionNode.Attributes["from"];
        var toAttr = connectionNode.Attributes["to"];
        var usingAttribute = connectionNode.Attributes["using"];

        if (fromAttr != null && toAttr != null && usingAttribute != null)
        {
          // FindPort returns the first match in object insertion order, so a duplicate identifier
          // resolves to the earlier object.
          IPort fromPort = FindPort(objectsPrefix + fromAttr.InnerText);
          IPort toPort = FindPort(objectsPrefix + toAttr.InnerText);
          // The capillary is matched by its full prefixed identifier. One capillary may serve
          // several connections; MaxUsageCount is not checked here.
          ICapillary usedCapillary = m_Capillaries.FirstOrDefault(c => c.Identifier == (objectsPrefix + usingAttribute.InnerText));

          // A connection is dropped without error when any of its three references cannot be
          // resolved.
          if (fromPort != null && toPort != null && usedCapillary != null)
          {
            Connection newConnection = new Connection(origin, fromPort, toPort, usedCapillary);
            m_Connections.Add(newConnection);
          }
        }
      }
    }

    /// <summary>
    /// Computes the cartesian product of the given sequences.
    /// </summary>
    /// <typeparam name="T">Type of items held by the sequences</typeparam>
    /// <param name="objects">Set of sequences to compute the product over.</param>
    /// <returns>Every possible permutation of the objects over the given sets.</returns>
    private static IEnumerable<IEnumerable<T>> CartesianProduct<T>(IEnumerable<IEnumerable<T>> objects)
    {
      // The seed is one empty tuple, so no input sequences yield exactly one empty tuple. With
      // inputs {a,b} and {x,y,z}, the result is ax, ay, az, bx, by, bz.
      IEnumerable<IEnumerable<T>> result = new[] { Enumerable.Empty<T>() };
      foreach (var sequence in objects)
      {
        // A local copy for the deferred SelectMany, which runs only when the result is enumerated.
        var currentStateList = sequence;
        result = result.SelectMany(
          prevProductItem => currentStateList,
          (prevProductItem, pos) => prevProductItem.Concat(new[] { pos }));
      }
      return result;
    }

    /// <summary>
    /// Gets every <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IPort">IPort</see>
    /// used in the fluidic topology that holds the provided identifier.
    /// </summary>
    internal IPort FindPort(string identifier)
    {
      // A linear scan over all ports of all objects on every call.
      foreach (IFluidicsObject obj in AllFluidicsObjects)
      {
        IPort result = obj.Ports.FirstOrDefault(p => p.Identifier == identifier);
        if(result != null)
        {
          return result;
        }
      }
      return null;
    }

    internal static Nullable<double> ParseValue(XmlAttribute valueAttribute, PhysicalUnits.Unit resultUnit)
    {
      // The value attribute is expected to contain at least a numerical part, an (optional) unit name 
      // (either localized or not localized) and somewhere a localized symbol of the unit. The localized
      // symbol will currently be ignored. If it's not present everywhere we still assume that the 
      // unit localized name will be the second attribute part. 
      string[] attributeParts = valueAttribute.InnerText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

      // No parse expression = no results
      if (attributeParts.Length == 0)
      {
        return null;
      }

      // Numeric part of the expression has to be a double, other formats are not supported =
      // no result generated if the numerical part is an integer or malformed
      double result;
      // AllowDecimalPoint with the invariant culture accepts "12" and "12.5". It rejects "-1",
      // "1e3" and "1,5", which all give null (spaces are already split off).
      if (!Double.TryParse(attributeParts[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result))
      {
        return null;
      }

      // If the attribute value contains more than the numerical part we have to process it
      // to get possibly required unit translations. If we are not able to translate or do not
      // have to we just return the numeric part
      if (attributeParts.Length > 1)
      {
        string unitStandin = attributeParts[1];
        // "[mL]" becomes "mL". Without a closing bracket only the leading '[' is removed.
        if (unitStandin[0] == '[')
        {
          int closingBracket = unitStandin.IndexOf(']');
          unitStandin = closingBracket > 1 ? unitStandin.Substring(1, closingBracket - 1) : unitStandin.Substring(1);
        }

        // Non-localized unit names are tried before localized ones.
        PhysicalUnits.Unit valueUnit = PhysicalUnits.FindForNonLocalizedName(unitStandin);
        if (valueUnit == PhysicalUnits.Unit.Undefined)
        {
          valueUnit = PhysicalUnits.FindForLocalizedName(unitStandin);
        }

        // An unknown or non-convertible unit leaves the number unchanged, as if it were already in
        // resultUnit.
        if (valueUnit != PhysicalUnits.Unit.Undefined && valueUnit != resultUnit && PhysicalUnits.IsConvertible(valueUnit, resultUnit))
        {
          result = PhysicalUnits.Convert(valueUnit, resultUnit, result);
        }
      }

      return new Nullable<double>(result);
    }
  }

  /// <summary>
  /// A collection of extension methods over the <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.FluidicDescription">FluidicDescription</see>.
  /// </summary>
  public static class FluidicDescriptionExtensions
  {
    /// <summary>
    /// Returns the first <see cref="Mivotor.Common.Utilities.FluidicsAnalyzer.IValve">IValve</see>
    /// holding "<c>Inject</c>" among its states.
    /// </summary>
    public static IValve GetInjectValve(this FluidicDescription description)
    {
      // Returns the first match in description order, or null when no valve qualifies.
      return description.Valves.FirstOrDefault(v => IsInjectValve(v));
    }

    /// <summary>
    /// Returns <c>true</c> if the provided valve holds at least the states
    /// "<c>Inject</c>" and ("<c>Load</c>" or "<c>Bypass</c>") - otherwise <c>false</c>.
    /// </summary>
    public static bool IsInjectValve(this IValve valve)
    {
      // State names must match exactly, since string equality is ordinal and case-sensitive.
      return valve.States.Contains("Inject") && (valve.States.Contains("Load") || valve.States.Contains("Bypass"));
    }
  }
}
