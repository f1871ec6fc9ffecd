namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System.Xml;

  /// <summary>
  /// A oven in a fluidic description.
  /// </summary>
  internal class Oven : FluidicObjectBase, IOven
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="Oven"/> class.
    /// </summary>
    /// <param name="origin">Origin of the description file.</param>
    /// <param name="objectPrefix">String that is added to the identifier of all ports of the oven.</param>
    /// <param name="ovenNode">XML node in the description file that contains the description of the oven.</param>
    internal Oven(OriginClass origin, string objectPrefix, XmlNode ovenNode)
      : base(origin, objectPrefix, ovenNode)
    {
    }

    /// <summary>
    /// The oven can not be a part of this connection, so this always returns <c>false</c>.
    /// </summary>
    /// <param name="from">Port of the connection, on that the flow starts.</param>
    /// <param name="to">Port of the connection, at which the flow ends.</param>
    /// <returns>The oven is not a part of this connection, so this always returns false.</returns>
    public bool HasPath(IPort from, IPort to)
    {
      // Returning false means GetPath never passes through an oven from one of its ports to
      // another.
      return false;
    }

    /// <summary>
    /// Returns the volume of the oven if the given ports are the inlet and the outlet port  the oven. Otherwise <c>null</c> is returned.
    /// </summary>
    /// <param name="from">Port on which the flow starts in vertebrate ICS nomenclature.</param>
    /// <param name="to">Port on which the flow ends in vertebrate ICS nomenclature.</param>
    /// <returns><c>null</c></returns>
    public double? VolumeBetween(IPort from, IPort to)
    {
      // Any section inside an oven has no volume, so a volume calculation that crosses one yields
      // null.
      return null;
    }
  }
}
