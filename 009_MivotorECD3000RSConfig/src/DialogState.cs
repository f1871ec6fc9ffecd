namespace Mivotor.ECD3000RS.Config
{
    /// <summary>
    /// Current state of the Configuration Dialog
    /// </summary>
    public enum DialogState
    {
        /// <summary>
        /// Zero, so an unset state field reads as DialogOk.
        /// </summary>
        DialogOk = 0,
        ThreadsRunning = 1,
        VirtualFileNoLongerAvailable = 2,
        SerialNumberEmpty = 3,
        FirmwareDownload = 4,
        VirtualFileListEmpty = 5,
        VirtualFileListError = 6,
    }
}
