namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Collections.Generic;
  using System.Xml;

  /// <summary>
  /// Base class for flow path objects in a fluidic description.
  /// </summary>
  internal class FluidicObjectBase : FluidicItemBase
  {
    /// <summary>
    /// Collection containing all ports of the flow path object. (<c>protected</c> so that it can be accessed from swich-power-valves)
    /// </summary>
    protected readonly List<IPort> m_Ports;

    /// <summary>
    /// Gets the device path to the object. This path ist used in the firmware to access properties in a symbol table or so.
    /// </summary>
    public string DevicePath { get; protected set; }

    /// <summary>
    /// Gets the name of the property in a symbol table of the firmware.
    /// </summary>
    public string PropertyName { get; protected set; }

    /// <summary>
    /// Gets the serial number of the device.
    /// </summary>
    public string SerialNumber { get; protected set; }

    /// <summary>
    /// Gets the firmware token for this flow path object.
    /// </summary>
    public Token FirmwareToken { get; protected set; }

    /// <summary>
    /// List of ports within tis flow path object
    /// </summary>
    /// <remarks>
    /// This implements a part of <see cref="IFluidicsObject"/>.
    /// </remarks>
    public IEnumerable<IPort> Ports
    {
      get 
      {
        return m_Ports; 
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FluidicObjectBase"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">Carried forward identifiers from the parent flow path object.</param>
    /// <param name="objectNode">XML node in the description file that contains the description of the flow path object.</param>
    internal FluidicObjectBase(OriginClass origin, string objectPrefix, XmlNode objectNode)
      : base(origin, objectPrefix, objectNode)
    {
      XmlNode nSymbol = objectNode.SelectSingleNode("Symbol");

      // Without a Symbol element that has a device attribute, DevicePath and PropertyName stay
      // null.
      if (nSymbol != null && nSymbol.Attributes["device"] != null)
      {
        // assigned a value in a symbol table
        DevicePath = nSymbol.Attributes["device"].InnerText;
        // A missing property attribute gives an empty string. Valve replaces that with "Position".
        PropertyName = nSymbol.Attributes["property"] != null ? PropertyName = nSymbol.Attributes["property"].InnerText : string.Empty;
      }

      XmlNode nToken = objectNode.SelectSingleNode("Token");
      // A Token element without a prefix attribute passes null, and the Token constructor throws
      // ArgumentNullException for it.
      if (nToken != null && nToken.Attributes != null)
      {
        var tokenPrefix = nToken.Attributes["prefix"];
        var tokenName = nToken.Attributes["name"];
        FirmwareToken = new Token(tokenPrefix != null ? tokenPrefix.InnerText : null,
                                  tokenName != null ? tokenName.InnerText : null);
      }

      // The list is created in the base constructor, before derived constructors run. Derived
      // classes can therefore query Ports and append extra ports to it.
      m_Ports = new List<IPort>();
      foreach (XmlNode nPort in objectNode.SelectNodes("Port"))
      {
        // The cast succeeds only for derived types that implement IFluidicsObject. Port reads
        // owner.Origin and owner.Identifier, which the base constructor has already set by this
        // point.
        m_Ports.Add(new Port(this as IFluidicsObject, nPort));
      }

      // Only for this origin is the serial number read from the grandparent element. Both
      // ancestors are checked first, so an element near the document root does not throw.
      if (origin == OriginClass.ConnectFluidicsDevice && objectNode.ParentNode != null && objectNode.ParentNode.ParentNode != null)
      {
        XmlAttribute xmlFluidicsDeviceSerial = objectNode.ParentNode.ParentNode.Attributes["serial"];
        if (xmlFluidicsDeviceSerial != null)
        {
          SerialNumber = xmlFluidicsDeviceSerial.InnerText;
        }
      }
    }
  }
}
