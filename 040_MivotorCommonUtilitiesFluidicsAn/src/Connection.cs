/*
 * Holds a link from one port to another through a capillary, set once in the constructor and
 * tagged with its driver or user origin.
 */
namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  internal class Connection : IConnection
  {
    public IPort From { get; private set; }
    public IPort To { get; private set; }
    public ICapillary UsedCapillary { get; private set; }
    public OriginClass Origin { get; private set; }

    internal Connection(OriginClass origin, IPort from, IPort to, ICapillary usedCapillary)
    {
      From = from;
      To = to;
      UsedCapillary = usedCapillary;
      Origin = origin;
    }

    /// <summary>
    /// Ports X and Y give "X&gt;&gt;Y".
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0}>>{1}", From.Identifier, To.Identifier);
    }
  }
}
