namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    /// <summary>
    /// Define Tracked props class
    /// </summary>
    internal class TrackedProperties
    {
        /// <summary>
        /// Gets or sets the width of the peak.
        /// </summary>
        internal double? PeakWidth { get; set; }

        /// <summary>
        /// Gets or sets the response time.
        /// </summary>
        internal double? ResponseTime { get; set; }

        /// <summary>
        /// Gets or sets the DCR.
        /// </summary>
        internal double? Dcr { get; set; }
    }
}
