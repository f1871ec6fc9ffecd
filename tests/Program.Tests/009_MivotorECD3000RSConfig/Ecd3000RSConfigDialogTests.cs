using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Mivotor.ECD3000RS.Config;
using Mivotor.ECD3000RS.Driver;
using Mivotor.ECD3000RS.Shared;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Program.Tests.F009
{
    public class Ecd3000RSConfigDialogTests
    {
        private static readonly string[] Programmed = { "12345/678", "6070.2400", "1", "6011RS", "ultra.coulometric", "14FEB2012", "2", "3600", "0",
            "0", "0", "0", "0", "0", "0", "0", "0", "1", "4", "2" };

        // A detector on USB port 1 with potentiostats in slots 1 to 3: a programmed chip cell, a
        // blank chip cell and a cell without chip; and a second detector on port 2.
        private static Ecd3000RSConfigLink Link()
        {
            SimulatedEcd first = new SimulatedEcd(1, "ECD3RS-5120", false) { PstatBits = 0x15 };
            first.InsertCell(1, SimulatedEcd.SlotContent.ChipCell);
            first.WriteChip(1, Programmed);
            first.InsertCell(2, SimulatedEcd.SlotContent.ChipCell);
            first.InsertCell(3, SimulatedEcd.SlotContent.CellWithoutChip);
            return new Ecd3000RSConfigLink(new[] { first, new SimulatedEcd(2, "ECD3RS-5133", true) { PstatBits = 0x55 } }, "LabServer");
        }

        private static ECD3000RS_IdChip[] Chips(IConfigSendReceive link)
        {
            return Enumerable.Range(1, 4).Select(slot =>
            {
                string reply;
                link.SendReceiveEx("EcdCmd$1$SYSTEM:CHIPID," + slot + "\n", out reply);
                return new ECD3000RS_IdChip(reply);
            }).ToArray();
        }

        private static string Record(IConfigSendReceive link, int slot)
        {
            string reply;
            link.SendReceiveEx("EcdCmd$1$SYSTEM:CHIPID," + slot + "\n", out reply);
            return reply;
        }

        private static T C<T>(Form dlg, string name) where T : Control
        {
            return (T)dlg.Controls.Find(name, true).First();
        }

        private static void Call(object target, Type type, string method, params object[] args)
        {
            type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        // Shows the dialog modally, as the main configuration dialog does, and runs each stage once
        // its condition holds. Message boxes are answered with answer and their texts collected.
        private static DialogResult Show(Form dialog, List<string> messages, DialogResult answer, params Tuple<Func<bool>, Action>[] stages)
        {
            Exception failure = null;
            int stage = 0;
            Timer timer = new Timer { Interval = 50 }, boxes = new Timer { Interval = 50 };
            boxes.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box == null) return;
                messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.DialogResult = answer;
            };
            timer.Tick += (s, e) =>
            {
                if (!dialog.Visible || stage >= stages.Length || !stages[stage].Item1()) return;
                timer.Stop();
                try { stages[stage++].Item2(); timer.Start(); }
                catch (Exception ex) { failure = ex; dialog.Close(); }
            };
            timer.Start();
            boxes.Start();
            DialogResult result;
            // Mono's WindowsFormsSynchronizationContext posts to the thread that made the process's
            // first control, which in a test run need not be this one (the dialog's workers then never
            // report back): they report to the dialog's own thread, as in the program.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new DialogContext(dialog));
            try { result = dialog.ShowDialog(); } finally { timer.Dispose(); boxes.Dispose(); SynchronizationContext.SetSynchronizationContext(context); }
            if (failure != null) throw new Exception("Failed while the dialog was shown", failure);
            return result;
        }

        private sealed class DialogContext : SynchronizationContext
        {
            private readonly Control m_Dialog;
            public DialogContext(Control dialog) { m_Dialog = dialog; }
            public override void Post(SendOrPostCallback d, object state) { m_Dialog.BeginInvoke(d, new[] { state }); }
        }

        private static Tuple<Func<bool>, Action> When(Func<bool> condition, Action action)
        {
            return Tuple.Create(condition, action);
        }

        [Fact]
        public void BrowseKeepsOneRowPerAddressRestartsOnF5AndReturnsTheDoubleClickedHardware()
        {
            Ecd3000RSConfigLink link = Link();
            BrowseForHardware browse = new BrowseForHardware(link, new HelpManager());
            DataGridView grid = C<DataGridView>(browse, "daGrVi_ConnectedHardware");
            DialogResult result = Show(browse, new List<string>(), DialogResult.OK,
                When(() => grid.Rows.Count == 2, () =>
                {
                    Assert.Equal(new[] { "browse begin", "browse poll" }, link.Requests.Take(2));
                    Call(browse, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.F5));
                    Assert.Equal(0, grid.Rows.Count);
                }),
                When(() => grid.Rows.Count == 2, () =>
                {
                    Assert.Equal(new[] { "USB1", "USB2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                    Call(grid, typeof(DataGridView), "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 1));
                }));
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("USB2", browse.SelectedAddress);
            Assert.Equal("ECD3RS-5133", browse.SelectedSerialNumber);
            for (int i = 0; i < 100 && link.Requests.Last() != "browse end"; i++) Thread.Sleep(20);
            string[] requests = link.Requests;
            // begin, polls, end on F5, begin again, polls, end on close.
            Assert.Equal(new[] { "browse begin", "browse end", "browse begin", "browse end" }, requests.Where(r => r != "browse poll"));
            Assert.Equal("browse poll", requests[Array.LastIndexOf(requests, "browse begin") + 1]);
        }

        [Fact]
        public void BrowseClosedWithoutAChoiceGivesCancelAndAsksForItsHelpTopic()
        {
            BrowseForHardware browse = new BrowseForHardware(Link(), new HelpManager());
            int count = HelpManager.Requests.Length;
            DialogResult result = Show(browse, new List<string>(), DialogResult.OK, When(() => true, () =>
            {
                Call(browse, typeof(Control), "OnHelpRequested", new HelpEventArgs(Control.MousePosition));
                browse.Close();
            }));
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("", browse.SelectedAddress);
            Assert.Equal("", browse.SelectedSerialNumber);
            Assert.Equal(new[] { TopicId.HID_BROWSE_FOR_HARDWARE }, HelpManager.Requests.Skip(count).ToArray());
        }

        [Fact]
        public void CellPropertiesEditsOnlyChipCellsAndChangesTheMaterialAfterConfirmation()
        {
            Ecd3000RSConfigLink link = Link();
            List<string> messages = new List<string>();
            CellProperties cells = new CellProperties(Chips(link), new[] { "WE_1", "", "", "" }, 0x15, link, 1, new HelpManager(), false);
            int count = HelpManager.Requests.Length;
            Show(cells, messages, DialogResult.Yes, When(() => true, () =>
            {
                Assert.Equal("10101", C<TextBox>(cells, "txtPstats").Text);
                Assert.Contains("Serial number: 12345/678", C<TextBox>(cells, "teBoChipData").Text);
                Assert.Equal(2, C<ComboBox>(cells, "cboWEMatl").SelectedIndex);
                Assert.True(C<Button>(cells, "bu_UpdateWEM").Enabled);
                C<RadioButton>(cells, "radioBayC").Checked = true;
                Assert.False(C<Button>(cells, "bu_UpdateWEM").Enabled);
                Assert.True(C<TextBox>(cells, "txtWESerialNum").ReadOnly);
                C<RadioButton>(cells, "radioBayA").Checked = true;

                C<ComboBox>(cells, "cboWEMatl").SelectedIndex = 4;
                foreach (string refused in new[] { "WE-7", new string('7', 17) })
                {
                    C<TextBox>(cells, "txtWESerialNum").Text = refused;
                    C<Button>(cells, "bu_UpdateWEM").PerformClick();
                }
                Assert.False(cells.DataModified);
                C<TextBox>(cells, "txtWESerialNum").Text = "WE_7";
                C<Button>(cells, "bu_UpdateWEM").PerformClick();
                C<Button>(cells, "bu_Help").PerformClick();
                C<Button>(cells, "bu_OK").PerformClick();
            }));
            ResourceManager texts = new ResourceManager("Mivotor.ECD3000RS.Config.Properties.Resources", typeof(CellProperties).Assembly);
            string invalid = texts.GetString("WESerialNumberInvalid");
            Assert.Equal(new[] { invalid, invalid, texts.GetString("WarnWEMaterialChange") }, messages);
            Assert.True(cells.DataModified);
            Assert.Equal("WE_7", cells.BayAWeSerialNum);
            // The limited write changed the material (2.2 mm is code 6) and kept the mode.
            Assert.EndsWith(",1,6,2\n", Record(link, 1));
            Assert.Equal(new[] { TopicId.HID_CELL_PROPERTIES }, HelpManager.Requests.Skip(count).ToArray());

            foreach (CellProperties locked in new[] { new CellProperties(Chips(link), new string[4], 0x15, link, 1, null, true),
                new CellProperties(Chips(link), new string[4], 0x15, link, 10, null, false) })
            {
                Assert.False(C<Button>(locked, "bu_UpdateWEM").Enabled);
            }
        }

        [Fact]
        public void SetCellPropertiesChecksTheInputWritesTheChipAndConfirmsItsReadBack()
        {
            Ecd3000RSConfigLink link = Link();
            List<string> messages = new List<string>();
            SetCellProperties program = new SetCellProperties(Chips(link), 0x15, link, 1, new HelpManager());
            int count = HelpManager.Requests.Length;
            Show(program, messages, DialogResult.OK, When(() => true, () =>
            {
                Assert.Equal(new[] { true, true, true, false }, new[] { 1, 2, 3, 4 }.Select(n => C<RadioButton>(program, "radioCell" + n).Enabled));
                Assert.Equal("12345/678", C<TextBox>(program, "txtCellSerialNum").Text);
                Assert.Equal("ultra.coulometric", C<ComboBox>(program, "cboCellDescription").Text);
                Assert.False(C<Button>(program, "btnSetThisCell").Visible);
                C<CheckBox>(program, "chkManufMode").Checked = true;
                Assert.True(C<Button>(program, "btnSetThisCell").Visible && !C<TextBox>(program, "txtCellModelNum").ReadOnly);

                C<RadioButton>(program, "radioCell2").Checked = true;
                Assert.Equal("", C<TextBox>(program, "txtCellSerialNum").Text);
                // The preset fills the fields but the blank chip's empty serial number is refused.
                C<Button>(program, "btn6310RS").PerformClick();
                foreach (var edit in new[] {
                    Tuple.Create("txtNumElectrodes", "3", "4"), Tuple.Create("cboCellOperatingMode", "unknown", "four electrode array"),
                    Tuple.Create("txtCellSerialNum", "12/34/5678", "2024/0117") })
                {
                    C<TextBox>(program, "txtCellSerialNum").Text = "2024/0117";
                    C<Control>(program, edit.Item1).Text = edit.Item2;
                    C<Button>(program, "btnSetThisCell").PerformClick();
                    C<Control>(program, edit.Item1).Text = edit.Item3;
                }
                C<TextBox>(program, "txtCellSerialNum").Text = "2024/0117";
                C<Button>(program, "btnSetThisCell").PerformClick();
                C<RadioButton>(program, "radioCell1").Checked = true;
                C<TextBox>(program, "txtCellSerialNum").Text = "88880001";
                C<Button>(program, "btnTestRS").PerformClick();
                C<Button>(program, "bu_Help").PerformClick();
                C<Button>(program, "bu_OK").PerformClick();
            }));
            Assert.Equal("Invalid serial number: Must be 8-10 numeric characters with one optional slash (/)", messages[0]);
            Assert.Equal(new[] { "Invalid number of electrodes: Must be 1, 2 or 4.", "Cell operating mode must not be \"unknown\".",
                "Invalid serial number: Must be 8-10 numeric characters with one optional slash (/)" }, messages.Skip(1).Take(3));
            Assert.StartsWith("Chip successfully programmed.  Chip data reread and confirmed.\r\nBay B:\r\nSerial number: 2024/0117", messages[4]);
            Assert.StartsWith("Chip successfully programmed.", messages[5]);
            Assert.Equal(6, messages.Count);
            ECD3000RS_IdChip slot2 = new ECD3000RS_IdChip(Record(link, 2)), slot1 = new ECD3000RS_IdChip(Record(link, 1));
            Assert.Equal(new object[] { "2024/0117", "6070.2500", 2u, "6310RS", "ultra.array", 4u, 3u },
                new object[] { slot2.SerialNumber, slot2.ProductNumber, slot2.CellTypeCode, slot2.CellModel, slot2.CellDescription, slot2.NumElectrodes, slot2.OperatingMode });
            Assert.Equal(new object[] { "88880001", "SimulatorRS", 4u, "simulator", 8 },
                new object[] { slot1.SerialNumber, slot1.CellModel, slot1.CellTypeCode, slot1.CellDescription, (int)slot1.WorkingElectrodeMatl });
            Assert.Equal(new[] { TopicId.GENERAL_EditChipDataForECD }, HelpManager.Requests.Skip(count).ToArray());
        }

        [Fact]
        public void SetCellPropertiesWritesADecimalCommaAsOneField()
        {
            Ecd3000RSConfigLink link = Link();
            List<string> messages = new List<string>();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                SetCellProperties program = new SetCellProperties(Chips(link), 0x15, link, 1, new HelpManager());
                Show(program, messages, DialogResult.OK, When(() => true, () =>
                {
                    C<CheckBox>(program, "chkManufMode").Checked = true;
                    C<RadioButton>(program, "radioCell2").Checked = true;
                    C<Button>(program, "btn6310RS").PerformClick();
                    C<TextBox>(program, "txtCellSerialNum").Text = "2024/0117";
                    C<TextBox>(program, "txtChan1Integration").Text = "1,5";
                    C<Button>(program, "btnSetThisCell").PerformClick();
                    C<Button>(program, "bu_OK").PerformClick();
                }));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // The preset's own write refuses the blank chip's empty serial number.
            Assert.Equal(2, messages.Count);
            Assert.StartsWith("Chip successfully programmed.", messages[1]);
            Assert.Equal(1.5, new ECD3000RS_IdChip(Record(link, 2)).ChanIntegration[0]);
        }

        [Fact]
        public void IdChipComparesTheWrittenValues()
        {
            ECD3000RS_IdChip chip = new ECD3000RS_IdChip("SYSTEM:CHIPID,1,1,1," + string.Join(",", Programmed) + "\n");
            Assert.Equal(ECD3000RS_IdChip.enumCellTypes.E_ECD3RS_CELLTYPE_CHIP, chip.CellType);
            Func<string, uint, bool> compare = (serial, mode) => chip.Compare(serial, "6070.2400", 1, "6011RS", "ultra.coulometric",
                new DateTime(2012, 2, 14), 2, 3600, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 4, mode);
            Assert.True(compare("12345/678", 2));
            Assert.False(compare("12345/679", 2));
            Assert.False(compare("12345/678", 1));
            Assert.Equal(ECD3000RS_IdChip.enumCellTypes.E_ECD3RS_CELLTYPE_NOCHIP, new ECD3000RS_IdChip("SYSTEM:CHIPID,3,1,2\n").CellType);
        }
    }
}
