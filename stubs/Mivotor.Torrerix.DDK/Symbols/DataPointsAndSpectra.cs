// Stand-in for the Torrerix DDK (V1) symbols a detector driver with 64-bit data and spectra
// uses (the Vanquish VWD): 64-bit data points with a time in nanoseconds.
namespace Mivotor.Torrerix.Symbols
{
    /// <summary>
    /// One raw signal value (64 bit) with its time in nanoseconds from the start of the
    /// acquisition.
    /// </summary>
    public struct DataPointInt64
    {
        public DataPointInt64(long timeNanoseconds, long data)
        {
            TimeNanoseconds = timeNanoseconds;
            Data = data;
        }

        public long TimeNanoseconds { get; }
        public long Data { get; }
    }

    public partial interface IChannel
    {
        /// <summary>Appends data points at the times they carry (recorded only while the channel acquires).</summary>
        void UpdateDataEx(DataPointInt64[] data);
    }
}

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>One entry of a spectrum's metadata (an id, its display name and the value).</summary>
    public interface ISpectrumMetaData
    {
        string Id { get; }
        string Name { get; }
        string Value { get; }
    }

    /// <summary>
    /// Writes spectra of a device into the run's data: the driver fills in the spectrum (name,
    /// retention, wavelength range in 0.1 nm, raw data points, signal factor and unit, comment,
    /// metadata) and saves it; the writer keeps its values for the next spectrum.
    /// </summary>
    public interface ISpectrumWriter
    {
        string Name { get; set; }
        RetentionTime Retention { get; set; }
        string Comment { get; set; }
        /// <summary>First and last wavelength of the data points, in 0.1 nm.</summary>
        int WavelengthMinimum { get; set; }
        int WavelengthMaximum { get; set; }
        int[] DataPoints { get; set; }
        double SignalFactor { get; set; }
        string Unit { get; set; }
        /// <summary>Takes the serial number of the device for the next spectra.</summary>
        void UpdateSerialNo();
        void CleanMetaDataList();
        void SetMetaDataEntry(ISpectrumMetaData entry);
        void Save();
        /// <summary>No more spectra come for the run.</summary>
        void NoMoreData();
        void Close();
    }

    public delegate void SetTimeTableEventHandler(SetTimeTableEventArgs args);

    /// <summary>The server hands a device the time table (the timed steps) of a method.</summary>
    public class SetTimeTableEventArgs : System.EventArgs
    {
        public SetTimeTableEventArgs(IRunContext runContext)
        {
            RunContext = runContext;
        }

        public IRunContext RunContext { get; }
    }

    public partial interface IDevice
    {
        ISpectrumWriter CreateSpectrumWriter();
        event SetTimeTableEventHandler OnSetTimeTable;
    }
}

namespace Mivotor.Torrerix.DDK
{
    public enum LogLevel
    {
        Debug = 0,
        Normal = 1,
        Warning = 2,
        Error = 3,
    }

    /// <summary>The server's log file.</summary>
    public interface ILogger
    {
        void LogMessage(LogLevel level, string source, string message);
    }

    public partial interface IDDK
    {
        ILogger Logger { get; }
        DiagnosticsV2.IDiagnostics Diagnostics { get; }
    }
}

namespace Mivotor.Torrerix.DDK.DiagnosticsV2
{
    /// <summary>The result of a diagnostics test (the numbers the server stores, as modules report them).</summary>
    public enum Result
    {
        Failed = -1,
        Aborted = 0,
        Passed = 1,
        FailureOverridden = 2,
        OperationNotAllowed = 4,
    }

    /// <summary>The server's record of the diagnostics test a command runs.</summary>
    public interface IDiagnostics
    {
        /// <summary>The test run by the command starts (on the device with this serial number).</summary>
        void AddStartInformation(string serialNumber, string comment, Mivotor.Torrerix.Symbols.ICommand command);
        /// <summary>The test run by the command ended with the result.</summary>
        void Stop(Result result, Mivotor.Torrerix.Symbols.ICommand command);
    }
}

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>Attributes a device may carry for the server (AddSmall ids).</summary>
    public enum Attributes : short
    {
        /// <summary>How often the server passes the device's changed values on to its clients.</summary>
        TransmissionInterval = 0x0110,
    }

    public partial interface ISymbol
    {
        /// <summary>Hidden from the symbol table the server publishes.</summary>
        bool ExcludeFromSymbolTable { get; set; }
    }

    public partial interface IIntProperty
    {
        /// <summary>Sets the property to no value.</summary>
        void Update();
    }

    public partial interface IStringProperty
    {
        /// <summary>Writes the value, a UTC date and time, to the device's audit trail in local time.</summary>
        void LogTimeInDateTimeLocalFormat(IDevice device);
    }

    public partial interface IStruct
    {
        new string HelpText { get; set; }
    }

    public partial interface IChannel
    {
        /// <summary>Text stored with the channel's data ("key=value;").</summary>
        void StoreAdditionalInformation(string information);
    }

    public partial class RetentionTime
    {
        /// <summary>The time of a step that has none.</summary>
        public const int InvalidValue = int.MinValue;
        /// <summary>Hundredths of a second per minute.</summary>
        public const double FactorMinutesToHundredthOfSeconds = 6000.0;
    }
}
