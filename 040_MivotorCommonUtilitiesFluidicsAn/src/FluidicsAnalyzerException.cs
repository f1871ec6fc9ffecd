namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
  using System;

  /// <summary>
  /// May be thrown by <see cref="FluidicsAnalyzer"/>
  /// </summary>
  public class FluidicsAnalyzerException : System.Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FluidicsAnalyzerException"/> class.
    /// </summary>
    public FluidicsAnalyzerException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FluidicsAnalyzerException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public FluidicsAnalyzerException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FluidicsAnalyzerException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public FluidicsAnalyzerException(string message, Exception innerException)
      : base(message, innerException) 
    {
    }
  }
}
