// Stand-in for the GC-MS virtual-instrument host's contract: the host (the data system's instrument
// layer) calls every virtual instrument through IVirtualInstrument. Only the operations the services
// implement are here.
using System;
using System.ServiceModel;

namespace Brimerel.GCMS.Services
{
    /// <summary>
    /// Contract the host calls on every virtual instrument (one per device) while it runs a sequence.
    /// </summary>
    [ServiceContract(Namespace = "Brimerel.GCMS.Services")]
    public interface IVirtualInstrument
    {
        [OperationContract]
        bool Connect();

        [OperationContract]
        bool Disconnect();

        [OperationContract]
        bool Initialize();

        [OperationContract]
        VirInstStatus GetStatus();

        [OperationContract]
        bool ChangeOperatingMode(OperatingMode newMode);

        [OperationContract]
        bool Lock();

        [OperationContract]
        bool Unlock();

        /// <summary>
        /// Checks the method of a sequence row; an empty string means the method is valid.
        /// </summary>
        [OperationContract]
        string ValidateMethod(string methodFileName, string sequenceFileName, int sequenceRow);

        [OperationContract]
        bool PrepareForRun(string rawFileName, string methodFileName, string sequenceFileName, int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags);

        [OperationContract]
        bool StartRun();

        [OperationContract]
        bool StopRun();

        [OperationContract]
        bool InstrumentHasStopped(InstrumentType instType);
    }

    /// <summary>
    /// Kind of instrument that reports to the host.
    /// </summary>
    public enum InstrumentType
    {
        Unknown = 0,
        GC = 1,
        MS = 2,
        Autosampler = 3
    }

    /// <summary>
    /// Operating modes the host switches its instruments into.
    /// </summary>
    public enum OperatingMode
    {
        Off = 0,
        Standby = 1,
        On = 2,
        Control = 3
    }

    /// <summary>
    /// Status of a virtual instrument in the host's run cycle.
    /// </summary>
    public enum VirInstStatus
    {
        NotConnected = 0,
        ReadyToDownload = 1,
        ReadyToAcquisition = 2,
        Acquiring = 3,
        Error = 4
    }

    /// <summary>
    /// How the host starts a run.
    /// </summary>
    public enum StartMode
    {
        Normal = 0,
        WaitForContactClosure = 1
    }

    /// <summary>
    /// Flags of the sequence row the host prepares.
    /// </summary>
    [Flags]
    public enum RunFlags
    {
        None = 0,
        FirstRow = 1,
        LastRow = 2,
        Blank = 4
    }

    /// <summary>
    /// Event raised by instruments with a named piece of data.
    /// </summary>
    public delegate void DataEventHandler(object sender, DataEventArgs args);

    public class DataEventArgs : EventArgs
    {
        public DataEventArgs(string name, object data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; private set; }

        public object Data { get; private set; }
    }
}

namespace Brimerel.GCMS.Xcalibur
{
    /// <summary>
    /// The host's data-system bridge namespace. The services only name it in a using; nothing of it is called.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
