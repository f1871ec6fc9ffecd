using System.Collections.Generic;
using Brimerel.Torrerix.Sdk.Interfaces.RawData;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// A Signal Data class for signal import.
    /// </summary>
    /// <remarks>Signal data is encapsulated in an instance of this class and published to data vault by the <see cref="InjectionService"/>.</remarks>
    public interface ISiiSignal2DDataPackage
    {
        /// <summary> Gets the data points of the signal.</summary>
        IEnumerable<IDataPoint> DataPoints { get; }

        /// <summary> Gets the signal unit associated with this signal</summary>
        string SignalUnit { get; }

        /// <summary> Gets the time unit associated with this signal</summary>
        string TimeUnit { get; }

        /// <summary>Flag whether signal is still in acquisition</summary>
        SiiSignalState State { get; }

        /// <summary>
        /// A message that describes the error state.
        /// Only contains meaningful information if State == SiiSignalState.Error
        /// </summary>
        string ErrorMessage { get; }
    }
}
