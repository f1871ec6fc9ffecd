using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class NewInstrumentSetup
    {
        /// <summary>The mass-flow controller rows: each "cmbMFCmap" combo with its device and controller number.</summary>
        private IEnumerable<KeyValuePair<ComboBox, KeyValuePair<int, int>>> MFCRows()
        {
            foreach (Control control in groupBoxMFCs.Controls)
            {
                ComboBox combo = control as ComboBox;
                if (null == combo || !combo.Name.StartsWith("cmbMFCmap"))
                    continue;
                Control label = groupBoxMFCs.Controls["labelMFCDevice" + combo.Name.Substring("cmbMFCmap".Length)];
                if (null != label && label.Tag is KeyValuePair<int, int>)
                    yield return new KeyValuePair<ComboBox, KeyValuePair<int, int>>(combo, (KeyValuePair<int, int>)label.Tag);
            }
        }

        /// <summary>
        /// A controller's flow may be given to one controller of a device only: choosing a flow
        /// another controller of the same device already has puts the combo back to its
        /// previous choice. The accepted choice becomes the new previous one.
        /// </summary>
        private void OnSelectedMFCChanged(object sender, EventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (null == combo || null == combo.SelectedItem)
                return;
            string key = ((ListItemHolder)combo.SelectedItem).Value.ToString();
            int device = -1;
            foreach (KeyValuePair<ComboBox, KeyValuePair<int, int>> row in MFCRows())
            {
                if (row.Key == combo)
                    device = row.Value.Key;
            }
            if (key != "Unused" && key != "Permanent")
            {
                foreach (KeyValuePair<ComboBox, KeyValuePair<int, int>> row in MFCRows())
                {
                    if (row.Key != combo && row.Value.Key == device && null != row.Key.SelectedItem &&
                        string.Compare(((ListItemHolder)row.Key.SelectedItem).Value.ToString(), key, true) == 0)
                    {
                        combo.SelectedIndexChanged -= OnSelectedMFCChanged;
                        combo.SelectedIndex = combo.Tag is int ? (int)combo.Tag : 0;
                        combo.SelectedIndexChanged += OnSelectedMFCChanged;
                        return;
                    }
                }
            }
            combo.Tag = combo.SelectedIndex;
        }

        /// <summary>Stores the flow each controller was given ("Unused" when none).</summary>
        private void SaveMFCSettings()
        {
            foreach (KeyValuePair<ComboBox, KeyValuePair<int, int>> row in MFCRows())
            {
                if (null == row.Key.SelectedItem || !row.Key.Enabled)
                    continue;
                m_options.SetMFCMapping(m_colControlledDevices[row.Value.Key], "MFC" + row.Value.Value.ToString(), ((ListItemHolder)row.Key.SelectedItem).Value.ToString());
            }
        }

        /// <summary>True when an installed mass-flow controller lists hydrogen among its gases.</summary>
        private bool CheckMFCsForH2()
        {
            foreach (Control control in groupBoxMFCs.Controls)
            {
                if (control.Name.StartsWith("labelMFCGases"))
                {
                    foreach (string line in control.Text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (line.StartsWith("H2 "))
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
