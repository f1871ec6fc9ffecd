namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  /// <summary>
  /// Represents a valve position at a given state.
  /// </summary>
  public struct ValveState
  {
    /// <summary>
    /// The valve.
    /// </summary>
    public IValve Valve { get; set; }

    /// <summary>
    /// The position.
    /// </summary>
    public string Position { get; set; }
  }
}
