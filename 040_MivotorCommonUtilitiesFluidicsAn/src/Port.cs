namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Diagnostics;
  using System.Xml;

  /// <summary>
  /// A port in <see cref="IFluidicsObject"/>.
  /// </summary>
  [DebuggerDisplay("{Identifier}")] 
  internal class Port : FluidicItemBase, IPort
  {
    /// <summary>
    /// Gets valve, plunger, detector or any other object of <see cref="IFluidicsObject"/>.
    /// </summary>
    /// <remarks>
    /// This implements a part of <see cref="IPort"/>.
    /// </remarks>
    public IFluidicsObject Owner { get; private set; }

    /// <summary>
    /// Gets the direction of the flow. <see cref="PortDirection.In"/> means, that the flow path leaves the valve at this port and <see cref="PortDirection.Out"/> means that the flow enters at this port.
    /// </summary>
    /// <remarks>
    /// This implements a part of <see cref="IPort"/>.
    /// </remarks>
    public PortDirection Direction { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Port"/> class.
    /// </summary>
    /// <param name="owner">Valve, plunger, detector, etc... the port belongs to.</param>
    /// <param name="portNode">XML node in the description file that contains the description of the port.</param>
    internal Port(IFluidicsObject owner, XmlNode portNode)
      : base(owner.Origin, owner.Identifier + ".", portNode)
    {
      // The owner's Identifier and Origin have already been used by the base constructor to build
      // this port's identifier.
      Owner = owner;
      
      // Direction
      string dir = portNode.Attributes["direction"].InnerText;

      // The direction attribute is required. Any value other than "in", "out" or "both" leaves
      // Direction at its default value.
      switch (dir)
      {
        case "in":
          Direction = PortDirection.In;
          break;

        case "out":
          Direction = PortDirection.Out;
          break;

        case "both":
          Direction = PortDirection.Both;
          break;
      }
    }
  }
}
