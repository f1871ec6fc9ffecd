/*
 * Carries the snapshot for snapshot events; Data is settable, so a handler can replace it.
 */
namespace Norrato.TOFDS.UserInterface
{
    using System;

    /// <summary>
    /// Event arguments for Snapshot events.
    /// </summary>
    public class SnapShotEventArgs : EventArgs
    {
        public SnapShotData Data
        {
            get;
            set;
        }

        public SnapShotEventArgs(SnapShotData _data)
        {
            this.Data = _data;
        }
    }

}
