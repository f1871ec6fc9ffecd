using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Communication
{
    /// <summary>Which firmware of the module answers on the link.</summary>
    public enum ConnectedWith
    {
        None = 0,
        FirmwareBase = 1,
        Bootloader = 2,
        PumpView = 3,
        CommmunicationDownNoFwMessages = 4,
    }

    public enum EFirmwareDownloadStatus
    {
        None = 0,
        ProgressRunning = 1,
        Successful = 2,
        Failed = 3,
    }

    /// <summary>
    /// The link to a module: the real one (USB) or a virtual one.
    /// </summary>
    public interface IVanquish_Communication
    {
        void Attach(IVanquish_DriverCallbacks drv);
        void Detach();
        /// <summary>Opens the link; the module then sends its status, ending with "~Firmware=OK" or "~StatusEnd".</summary>
        void Connect();
        void Disconnect();
        /// <summary>Sends the package; the answer goes to the driver's OnSendResponse.</summary>
        void Send(VanquishCommPackage cmd);
        ConnectedWith ConnectedWithInstance { get; }
        EFirmwareDownloadStatus EFirmwareDownloadStatus { get; }
        string FirmwareVersionHexFile(string filename);
        void PerformDownload(string filename);
    }
}
