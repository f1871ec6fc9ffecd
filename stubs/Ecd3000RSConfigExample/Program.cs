// Example start for the ECD-3000RS configuration sub-dialogs, in place of the driver's main
// configuration dialog (not here) that opens them: browse for hardware, show the cell properties of
// the chosen detector and program its cell ID chips, all against the stand-in driver. With --auto the
// dialogs are operated by timers (choose the first detector, change a working electrode material,
// program slot 2 with the 6014RS preset), so it runs unattended under Xvfb.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.ECD3000RS.Config;
using Mivotor.ECD3000RS.Driver;
using Mivotor.ECD3000RS.Shared;
using Mivotor.Torrerix.DDK;

namespace Mivotor.ECD3000RS.Example
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            bool auto = args.Contains("--auto");
            SimulatedEcd first = new SimulatedEcd(1, "ECD3RS-5120", false) { PstatBits = 0x15 };
            first.InsertCell(1, SimulatedEcd.SlotContent.ChipCell);
            first.WriteChip(1, new[] { "12345/678", "6070.2400", "1", "6011RS", "ultra.coulometric", "14FEB2012", "2", "3600", "0",
                "0", "0", "0", "0", "0", "0", "0", "0", "1", "4", "2" });
            first.InsertCell(2, SimulatedEcd.SlotContent.ChipCell);
            first.InsertCell(3, SimulatedEcd.SlotContent.CellWithoutChip);
            SimulatedEcd second = new SimulatedEcd(2, "ECD3RS-5133", true) { PstatBits = 0x55 };
            Ecd3000RSConfigLink link = new Ecd3000RSConfigLink(new[] { first, second }, Environment.MachineName);
            HelpManager help = new HelpManager();

            // 1. Browse for hardware.
            string address;
            using (BrowseForHardware browse = new BrowseForHardware(link, help))
            {
                if (auto)
                {
                    Operate(browse, () => ((DataGridView)browse.Controls.Find("daGrVi_ConnectedHardware", true)[0]).Rows.Count > 0, () =>
                        Invoke(browse.Controls.Find("daGrVi_ConnectedHardware", true)[0], "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 0)));
                }
                DialogResult result = browse.ShowDialog();
                Console.WriteLine("Browse for hardware: " + result + ", address '" + browse.SelectedAddress + "', serial number '" + browse.SelectedSerialNumber + "'");
                address = browse.SelectedAddress;
            }
            SimulatedEcd ecd = link.Instrument(address) ?? first;
            Console.WriteLine("Detector " + ecd.SerialNumber + " on USB port " + ecd.UsbPort + ", potentiostat bits " + Convert.ToString(ecd.PstatBits, 2));

            // 2. Cell properties: change the working electrode material of bay A.
            using (CellProperties cells = new CellProperties(ReadChips(link, ecd), new[] { "WE-0001", "", "", "" }, ecd.PstatBits, link, ecd.UsbPort, help, false))
            {
                if (auto)
                {
                    Operate(cells, () => true, () =>
                    {
                        ((ComboBox)cells.Controls.Find("cboWEMatl", true)[0]).SelectedIndex = 4;
                        ((TextBox)cells.Controls.Find("txtWESerialNum", true)[0]).Text = "WE_0002";
                        ((Button)cells.Controls.Find("bu_UpdateWEM", true)[0]).PerformClick();
                        ((Button)cells.Controls.Find("bu_OK", true)[0]).PerformClick();
                    });
                }
                cells.ShowDialog();
                Console.WriteLine("Cell properties: data modified " + cells.DataModified + ", bay A working electrode serial number '" + cells.BayAWeSerialNum + "'");
            }

            // 3. Program the cell ID chips: slot 2 with the 6014RS preset.
            using (SetCellProperties program = new SetCellProperties(ReadChips(link, ecd), ecd.PstatBits, link, ecd.UsbPort, help))
            {
                if (auto)
                {
                    Operate(program, () => true, () =>
                    {
                        ((CheckBox)program.Controls.Find("chkManufMode", true)[0]).Checked = true;
                        ((RadioButton)program.Controls.Find("radioCell2", true)[0]).Checked = true;
                        ((TextBox)program.Controls.Find("txtCellSerialNum", true)[0]).Text = "20240/117";
                        ((Button)program.Controls.Find("btn6014RS", true)[0]).PerformClick();
                        program.Close();
                    });
                }
                program.ShowDialog();
            }

            Console.WriteLine("Final chip records:");
            for (int slot = 1; slot <= 4; slot++)
            {
                string reply;
                link.SendReceiveEx("EcdCmd$" + ecd.UsbPort + "$SYSTEM:CHIPID," + slot + "\n", out reply);
                Console.WriteLine(new ECD3000RS_IdChip(reply).FormatChipData(slot, false));
            }
            return 0;
        }

        private static ECD3000RS_IdChip[] ReadChips(IConfigSendReceive link, SimulatedEcd ecd)
        {
            ECD3000RS_IdChip[] chips = new ECD3000RS_IdChip[4];
            for (int slot = 1; slot <= 4; slot++)
            {
                string reply;
                link.SendReceiveEx("EcdCmd$" + ecd.UsbPort + "$SYSTEM:CHIPID," + slot + "\n", out reply);
                chips[slot - 1] = new ECD3000RS_IdChip(reply);
            }
            return chips;
        }

        // Once the dialog is shown and ready, act runs; message boxes meanwhile are answered Yes/OK
        // and their texts printed.
        private static void Operate(Form dialog, Func<bool> ready, Action act)
        {
            Timer timer = new Timer { Interval = 200 }, boxes = new Timer { Interval = 200 };
            boxes.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box == null) return;
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                Console.WriteLine("Message: " + (text != null ? text.GetValue(box) : box.Text));
                box.DialogResult = DialogResult.Yes;
            };
            timer.Tick += (s, e) =>
            {
                if (!dialog.Visible || !ready()) return;
                timer.Stop();
                act();
            };
            dialog.FormClosed += (s, e) => { timer.Dispose(); boxes.Dispose(); };
            timer.Start();
            boxes.Start();
        }

        private static void Invoke(Control control, string method, object argument)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new[] { argument });
        }
    }
}
