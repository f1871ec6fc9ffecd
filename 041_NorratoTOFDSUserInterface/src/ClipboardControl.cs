/*
 * Holds the page number, rectangle range and cut-or-copy mode of a clipboard operation as plain
 * get/set properties with no validation.
 */
namespace Norrato.TOFDS.UserInterface
{
    using System;
    using global::System.Drawing;

    /// <summary>
    /// Serializable puts all three backing fields into the serialized state, so renaming or adding
    /// fields changes that state.
    /// </summary>
    [Serializable]
    public class ClipboardControl
    {
        private int m_CutPage;

        private Rectangle m_CutRange;

        private NorratoCutCopyMode m_Mode;

        public int CutPage
        {
            get
            {
                return m_CutPage;
            }
            set
            {
                m_CutPage = value;
            }
        }

        public Rectangle CutRange
        {
            get
            {
                return m_CutRange;
            }
            set
            {
                m_CutRange = value;
            }
        }

        public NorratoCutCopyMode Mode
        {
            get
            {
                return m_Mode;
            }
            set
            {
                m_Mode = value;
            }
        }
    }
}
