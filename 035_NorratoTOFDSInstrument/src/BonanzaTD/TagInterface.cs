using System;
using System.Windows.Forms;


namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Base class for tag modifiers to present a "standard" interface to
    /// the rest of the application
    /// </summary>
    public abstract class TagInterface : UserControl
    {
        /// <summary>
        /// Clear the dialog field
        /// </summary>
        public abstract void ClearFields();
        /// <summary>
        /// Convert tube data to data tag
        /// </summary>
        public abstract void DisplayData(TagUtils tagData);
        /// <summary>
        /// Transfer settings from the dialog box to the main screen
        /// </summary>
        public abstract void TransferFields(TagUtils tagData, TagUtils existingData);
       
        /// <summary>
        /// These three declare no shared behaviour. Every tag modifier must override them, as with
        /// the members above.
        /// </summary>
        public abstract TagUtils GetTagData();
        public abstract void LoadListBoxes();
        public abstract void ClearDisplay();
    }

}
