namespace Norrato.TOFDS.UserInterface
{
    using System;

    /// <summary>
    /// Defines a result file in a SnapShot. Each file is the saved
    /// state of an open document including all post processing filters.
    /// </summary>
    public class SnapShotResultFile
    {
        /// <summary>
        /// The name of the actual document used to access it from the MRU list.
        /// </summary>
        public string Name;

        /// <summary>
        /// The Id used to define where on disk the actual results document will be saved.
        /// </summary>
        public Guid Id;
    }
}
