using System.Collections.Generic;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Contains all info from the ready check.  The client should always use these properties instead of the actual result after calling StartInjection.
    /// </summary>
    /// <remarks>
    /// The actual result of the Validate, etc. calls in SimpleInstrumentInterface can be null of course.  Thats why one would want to use only this class after the call.
    /// </remarks>  
    public interface ISiiValidationResult
    {
        /// <summary> Gets the errors, warnings and infos in the readycheck results.</summary>
        IEnumerable<IReadyCheckResultItem> Items { get; }

        /// <summary> Gets a value indicating whether this result is valid. </summary>
        bool IsValid { get; }
    }
}
