namespace Mivotor.Common.Utilities.FluidicsAnalyzer.Applications
{
  using System.Collections.Generic;

  /// <summary>
  /// This static class contains string constants for all supported application names.
  /// </summary>
  public static class ApplicationName
  {
    #region Application Name Constants
    /// <summary>
    /// The application name for the Tandem application.
    /// </summary>
    public const string Tandem = "Tandem";

    /// <summary>
    /// The application name for the InverseGradient application.
    /// </summary>
    public const string InverseGradient = "InverseGradient";
    #endregion  // Application Name Constants

    #region Methods
    /// <summary>
    /// Gets all application names.
    /// </summary>
    /// <returns>A collection of all application names.</returns>
    /// <remarks>
    /// This method is intended for testing purposes only.
    /// Please keep the sample firmware in "Core\FLCNEO\SampleFirmwareProject" consistent with the supported applications.
    /// </remarks>
    public static IEnumerable<string> GetAllApplicationNames()
    {
      // The names are yielded lazily in declaration order. A new constant is listed only once it
      // is also yielded here.
      yield return Tandem;
      yield return InverseGradient;
    }
    #endregion  // Methods
  }
}
