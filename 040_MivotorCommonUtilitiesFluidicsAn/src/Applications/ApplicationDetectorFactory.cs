namespace Mivotor.Common.Utilities.FluidicsAnalyzer.Applications
{
  /// <summary>
  /// This static class provides a factory method to create instances of an application detector.
  /// </summary>
  public static class ApplicationDetectorFactory
  {
    /// <summary>
    /// Gets an instance of an application detector.
    /// </summary>
    /// <returns>An instance of an application detector.</returns>
    public static IApplicationDetector GetApplicationDetector()
    {
      // Every call creates a new, separate instance.
      return new ApplicationDetector();
    }
  }
}
