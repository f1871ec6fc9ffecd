using System;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart
    {
        /// <summary>
        /// Anchor flags of a note (AnnotationData.align): how the note sits on its anchor point.
        /// Left and top are the defaults (no flag).
        /// </summary>
        internal static class eAnchorAlign
        {
            public const int Left = 0;
            public const int Top = 0;
            public const int Center = 1;
            public const int Right = 2;
            public const int Middle = 4;
            public const int Bottom = 8;
        }

        /// <summary>
        /// A highlighting tool working on the chart; while one is set the position indicator is
        /// not shown.
        /// </summary>
        public object Highlighter { get; set; }
    }
}
