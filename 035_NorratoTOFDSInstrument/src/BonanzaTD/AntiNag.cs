/*
 * Builds the list of warning messages that can be suppressed for this instrument. Each read of
 * Items creates a new two-item list: one for the maintenance warning and one for the trap
 * desorption warning, each with its localized anti-nag text and an OK button.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class AntiNag : IAntiNag
    {
        #region IAntiNag Members

        public virtual List<AntiNagItem> Items
        {
            get
            {
                List<AntiNagItem> Nags = new List<AntiNagItem>();
                Nags.Add(new AntiNagItem(MsgIds.MaintenanceWarningBody, MsgIds.MaintenanceWarningBody.ToString(), Localization.LocalizeString(MsgIds.MaintenanceCounterWarningAntiNag), MessageBoxButtons.OK));
                Nags.Add(new AntiNagItem(MsgIds.DesorptionWarningBody, MsgIds.DesorptionWarningBody.ToString(), Localization.LocalizeString(MsgIds.NumberOfTrapDesorptionWarningAntiNag), MessageBoxButtons.OK));
                return Nags;
            }
        }

        #endregion
    }
}
