namespace Mivotor.DDK.V2.VFLD.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// corresponds to Hardware BackendChannels
    /// </summary>
    internal class Channel
    {
        /// <summary>
        /// Name is fixed once constructed, while IsAcquired stays writable so acquisition can be
        /// toggled later.
        /// </summary>
        internal Channel(string name, bool isAcquired)
        {
            this.Name = name;
            this.IsAcquired = isAcquired;
        }

        /// <summary>
        /// same as acquisition channel's name
        /// </summary>
        internal string Name { get; private set; }

        /// <summary>
        /// indicates if channel is acquired
        /// </summary>
        internal bool IsAcquired { get; set; }
    }
}
