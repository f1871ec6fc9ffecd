using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class StatusPanel
    {
        /// <summary>
        /// Runs on the panel's thread: each value label shows the newest value of its field from
        /// the batch of status updates, with the unit of its kind, and StateText follows the
        /// instrument status.
        /// </summary>
        private void InvokedUpdateStatus(List<StatusUpdateEventArgs> sData)
        {
            foreach (StatusUpdateEventArgs args in sData)
            {
                foreach (Control control in Controls)
                {
                    if (!(control.Tag is KeyValuePair<string, StatusFieldType>))
                        continue;
                    KeyValuePair<string, StatusFieldType> field = (KeyValuePair<string, StatusFieldType>)control.Tag;
                    object value;
                    if (args.StatusMap == null || !args.StatusMap.TryGetValue(field.Key, out value) || value == null)
                        continue;
                    control.Text = FormatValue(value, field.Value);
                }
                StateText = Localization.EnumString(args.Status);
            }
        }

        private static string FormatValue(object value, StatusFieldType type)
        {
            double d;
            bool number = double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            switch (type)
            {
                case StatusFieldType.Temperature:
                    return number ? d.ToString("0.0", CultureInfo.CurrentCulture) + " °C" : value.ToString();
                case StatusFieldType.Pressure:
                    return number ? d.ToString("0.0", CultureInfo.CurrentCulture) + " psi" : value.ToString();
                case StatusFieldType.Flow:
                    return number ? d.ToString("0.0", CultureInfo.CurrentCulture) + " ml/min" : value.ToString();
                case StatusFieldType.Time:
                    return number ? TimeSpan.FromMinutes(d).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture) : value.ToString();
                default:
                    return value.ToString();
            }
        }
    }
}
