namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Xml;

  /// <summary>
  /// A split port in <see cref="IFluidicsObject"/>.
  /// </summary>
  internal class SplitPort : FluidicItemBase, ISplitPort
  {
    /// <summary>
    /// Gets splitter the split port belongs to.
    /// </summary>
    /// <remarks>
    /// This implements a part of <see cref="IPort"/>.
    /// </remarks>
    public IFluidicsObject Owner { get; private set; }

    /// <summary>
    /// Gets the direction of the flow. <see cref="PortDirection.Out"/>
    /// </summary>
    public PortDirection Direction { get; private set; }

    /// <summary>
    /// Gets the device path to the object. This path ist used in the firmware to access properties in a symbol table or so.
    /// </summary>
    public string DevicePath { get; private set; }

    /// <summary>
    /// Gets the property name to the object. This name is used in the firmware to access properties in a symbol table or so.
    /// </summary>
    public string PropertyName { get; private set; }


    /// <summary>
    /// Gets a value indicating whether this instance is remaining part.
    /// </summary>
    /// <value><c>true</c> if this instance is remaining part of the splitting ratio; otherwise, <c>false</c>.</value>
    public bool IsRemainingPart { get; private set; }

    /// <summary>
    /// Gets the constant ratio. 
    /// If this is set the concentration will always be calculated as a constant fraction of the incoming flow's concentration
    /// </summary>
    /// <value>The constant ratio.</value>
    public double? ConstantRatio { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SplitPort"/> class.
    /// </summary>
    /// <param name="owner">Splitter the port belongs to.</param>
    /// <param name="portNode">XML node in the description file that contains the description of the port.</param>
    internal SplitPort(IFluidicsObject owner, XmlNode portNode) : base(owner.Origin, owner.Identifier + ".", portNode)
    {
      Owner = owner;
      // A split port is always an outlet, whatever the XML says. GetPath therefore follows
      // connections leading away from it.
      Direction = PortDirection.Out;

      // Reads the symbol the same way as FluidicObjectBase. Without a device attribute, DevicePath
      // and PropertyName stay null.
      XmlNode nSymbol = portNode.SelectSingleNode("Symbol");

      if (nSymbol != null && nSymbol.Attributes["device"] != null)
      {
        // assigned a value in a symbol table
        DevicePath = nSymbol.Attributes["device"].InnerText;
        PropertyName = nSymbol.Attributes["property"] != null ? PropertyName = nSymbol.Attributes["property"].InnerText : string.Empty;
      }
      
      var xmlAttributeRatio = portNode.Attributes["ratio"];
      if (xmlAttributeRatio!=null)
      {
        // Any ratio text that starts with "remain" marks the port as taking the rest of the flow.
        // Without a ratio attribute, neither IsRemainingPart nor ConstantRatio is set.
        if ( xmlAttributeRatio.InnerText.StartsWith("remain"))
        {
          IsRemainingPart = true;
          ConstantRatio = null;
        }
        else
        {
          // Any other ratio text is parsed as a percentage.
          ConstantRatio = FluidicDescription.ParseValue(xmlAttributeRatio, PhysicalUnits.Unit.PERCENT);
        }
      }
    }
  }
}
