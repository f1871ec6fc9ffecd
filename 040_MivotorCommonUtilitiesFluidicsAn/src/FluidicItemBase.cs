namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Xml;

  /// <summary>
  /// Base class for ports and flow object in a fluidic description.
  /// </summary>
  internal class FluidicItemBase
  {
    /// <summary>
    /// Gets the origin of the (fluidic) description file.
    /// </summary>
    public OriginClass Origin { get; private set; }

    /// <summary>
    /// Gets the identifier of the flow path object. The identifier is unique within a fluidic description. It can be used to address any element in the fluidic description. An identifier of a port begins with the identifier of its flow path object.
    /// </summary>
    /// <example><c>Valve.A.Waste.In1</c></example>
    public string Identifier { get; private set; }

    /// <summary>
    /// Gets the (not unique) name of the flow path object. This name is a part of the identifier.
    /// </summary>
    /// <example><c>Waste</c></example>
    public string Name { get; private set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="FluidicItemBase"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">Carried forward identifiers from the parent flow path object. In case of a port the identifier of the flow path object the port belongs to.</param>
    /// <param name="objectNode">XML node in the description file that contains the description of the port.</param>
    internal FluidicItemBase(OriginClass origin, string objectPrefix, XmlNode objectNode)
    {
      Origin = origin;
      // The name attribute is required. Without it the indexer returns null and reading InnerText
      // throws.
      Name = objectNode.Attributes["name"].InnerText;
      // No separator is inserted here; the caller supplies it. Port passes owner.Identifier + ".",
      // so owner "Valve.A" and port "In1" give "Valve.A.In1".
      Identifier = objectPrefix + Name;
    }

    /// <summary>
    /// Return the identifier of the port as string.
    /// </summary>
    /// <remarks>
    /// This overrides <code>object.ToString()</code>
    /// </remarks>
    /// <returns>The identifier.</returns>
    public override string ToString()
    {
      // Returns the full prefixed identifier, not the bare name.
      return Identifier;
    }
  }
}
