using System.Collections.Generic;
using System.Resources;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>
    /// The outcome of a request. The drivers name one outcome in several ways; the names of one
    /// outcome share its value: 0 done, 1 busy or acknowledged (a final answer follows), 2 refused with an error,
    /// 3 no (complete) answer in time; the others have a value of their own.
    /// </summary>
    public enum ECommunicationResults
    {
        OK = 0, ok = 0, Success = 0, Successful = 0, eSuccess = 0, ComSuccessful = 0, CmdResult_Ok = 0, COMMUNICATION_OK = 0,
        VERIFIED = 0, WriteSuccess = 0,
        Busy = 1, parameter = 1, StatusPackage = 1, Ack = 1, WriteQueued = 1, Waiting = 1, ComStarted = 1, COMMAND_WATCH_IDLE = 1, received_response_string = 1,
        Error = 2, error = 2, ERROR = 2, ERRORED = 2, eError = 2, Fail = 2, ComFailed = 2, ErrorMessage = 2, ErrorPackage = 2,
        FirmwareError = 2, error_message_response = 2, COMMUNICATION_ERROR = 2, COMMAND_WATCH_ERROR = 2, WriteError = 2,
        ConnectionTimeout = 3, timeout = 3, TIMEOUT = 3, COMMAND_WATCH_TIMEOUT = 3, NOT_ACKNOWLETGDED = 3,
        Corrupt = 4, INVALID_RESPONSE = 4,
        WARNING = 5,
        /// <summary>A query was sent; its value comes as a status message.</summary>
        SendString = 7,
    }

    /// <summary>
    /// What the driver offers a communication link: answers and events go back through it.
    /// </summary>
    public interface IVanquish_DriverCallbacks
    {
        string USBAddress { get; }
        string DeviceID { get; }
        bool ActivatePumpView { get; }
        void OnSendResponse(VanquishCommPackage cmd);
        void TriggerForceDisconnect();
        void TriggerNoMoreData();
        void TriggerProcessSendQueue();
        void PumpViewCommand(string cmd);
        void DumpWithTime(string line, params object[] args);
        void AuditMessage(AuditLevel level, string message);
        void OpenHexFile(string filename, MScanSRecHexFile srec, out string product, out string version);
    }

    /// <summary>
    /// What a module or property of the driver needs of the main device: sending and the
    /// firmware's error texts.
    /// </summary>
    public interface IVanquish_CommunicationLink
    {
        void TaskSend(string id);
        void TaskSend(string id, int value);
        void TaskSend(string id, string value);
        void TaskSend(VanquishCommPackage cmd);
        ResourceManager FirmwareErrorList { get; }
        IDevice GetDeviceFromSource(string source);
        string GetPrefixFromSource(string source);
    }

    /// <summary>
    /// What a module and property of the driver need to know of the driver.
    /// </summary>
    public interface IDriverInfo
    {
        IDDK DDK { get; }
        IDevice DDKMainDevice { get; }
        string DriverID { get; }
        void DumpWithTime(string line, params object[] args);
    }

    /// <summary>
    /// A part of the driver (module, channel) that gets the module's status messages.
    /// </summary>
    public interface IVanquish_Module
    {
        void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner);
        bool Connect();
        bool Disconnect();
        bool ReadyForInject();
        string ModuleName();
        IDevice DDKDevice { get; }
        void OnStatusChange(VanquishCommPackage package);
        void OnRevoked(IPort_User port);
        IEnumerable<IVanquish_Module> ChildModules { get; }
    }

    /// <summary>
    /// A property bound to a firmware parameter.
    /// </summary>
    public interface IVanquish_Property
    {
        string InternalSymbolName { get; }
        bool UpdateParameter(VanquishCommPackage package);
    }
}
