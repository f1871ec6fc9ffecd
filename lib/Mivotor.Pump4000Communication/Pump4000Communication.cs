using System;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Communication
{
    /// <summary>
    /// Called with a package once the pump answered it (or the answer failed).
    /// </summary>
    public delegate void Pump4000CommCallback(Pump4000ComPackage package);

    /// <summary>
    /// Which firmware instance of the pump answers.
    /// </summary>
    public enum ConnectedWith
    {
        Nothing = 0,
        BootManager = 1,
        RunManager = 2,
    }

    public enum EFirmwareDownloadStatus
    {
        Off = 0,
        Running = 1,
        Failed = 2,
    }

    /// <summary>
    /// The outcome of a request. The modules name the same outcome in several ways, so the names
    /// of one outcome share its value (the channels' acquisition commands treat CommError as the
    /// quiet outcome): 0 the pump accepted and finished the request, 1 it
    /// accepted and is still working (a final answer follows), 2 it refused with an error code.
    /// The other outcomes each have a value of their own.
    /// </summary>
    public enum ECommunicationResults
    {
        Ok = 0, Done = 0, ok = 0, OkResult = 0, Success = 0, Successful = 0, SuccessWithLineFeed = 0, ComOK = 0,
        CommuncationDone = 0, RESULT_OK = 0, Result_OK = 0, AswOk = 0, COMPLETED = 0, RES = 0, SucceedToRun = 0, finished = 0,
        CommError = 0,
        Pending = 1, Busy = 1, busy = 1, PENDING = 1, AswPending = 1, Init = 1, BC = 1, Result_Busy = 1, success = 1,
        Error = 2, error = 2, ERR = 2, ErrorMessage = 2, ErrorOccurred = 2, ActorError = 2, AswError = 2, DATA_ERROR = 2,
        ParseError = 2, PumpModuleError = 2, Result_Error = 2, ResponseError = 2, Failed = 2,
        Timeout = 3, RESULT_TIMEOUT = 3,
        PortError = 5,
        Corrupt = 6,
        DoneFromCorrupt = 7,
        Flushed = 8,
        Plain = 9,
        BusyRetry = 10,
        SucceedAlreadyRunning = 11,
        ParameterError = 12,
        FATAL_ERROR = 13,
        NotSent = 14,
    }

    /// <summary>
    /// What the driver offers the communication: answers and events go back through it.
    /// </summary>
    public interface IPump4000_DriverCallbacks
    {
        ConfigurationParser Configuration { get; }
        string USBAddress { get; }
        int NofSolvents(string flowUnitInternalName);
        void OnSendResponse(Pump4000ComPackage cmd);
        void TriggerForceDisconnect();
        void TriggerNoMoreData();
        void TriggerProcessSendQueue();
        void DumpWithTime(string line, params object[] args);
        void AuditMessage(AuditLevel level, string message);
    }

    /// <summary>
    /// The link to the pump: the real one (USB) or the emulator.
    /// </summary>
    public interface IPump4000_Communication
    {
        void Attach(IPump4000_DriverCallbacks driver);
        void Detach();
        /// <summary>Opens the link; the pump then sends its status, ending with "~StatusEnd".</summary>
        void Connect();
        void Disconnect();
        /// <summary>Sends the package; the answer goes to its callback or to the driver.</summary>
        void Send(Pump4000ComPackage package);
        ConnectedWith ConnectedWithInstance { get; }
        EFirmwareDownloadStatus EFirmwareDownloadStatus { get; }
        void PerformDownload(string firmwareFile);
    }
}
