namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Xml;

  /// <summary>
  /// A groove in a fluidic description.
  /// </summary>
  internal class Groove : IGroove
  {
    /// <summary>
    /// Gets the identifier of the first port of the groove.
    /// </summary>
    public string First { get; private set; }

    /// <summary>
    /// Gets the identifier of the second port of the groove.
    /// </summary>
    public string Second { get; private set; }

    /// <summary>
    /// Gets the volume in microliters.
    /// </summary>
    public double? Volume { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Groove"/> class.
    /// </summary>
    /// <param name="grooveNode">XML node in the description file that contains the description of the groove.</param>
    internal Groove(XmlNode grooveNode)
    {
      // Both attributes are required. They hold bare port names, which Valve.PathBetween compares
      // with Port.Name, not full identifiers.
      First = grooveNode.Attributes["from"].InnerText;
      Second = grooveNode.Attributes["to"].InnerText;

      // Without a volume attribute the groove's volume is null. A path section through it then has
      // no known volume.
      if (grooveNode.Attributes["volume"] != null)
      {
        Volume = FluidicDescription.ParseValue(grooveNode.Attributes["volume"], PhysicalUnits.Unit.MICROLITER);
      }
    }
  }
}
