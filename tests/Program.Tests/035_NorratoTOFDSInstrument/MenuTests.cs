using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F035
{
    public class MenuTests
    {
        public MenuTests() { Td.Init(); }

        [Fact]
        public void ToolsMenuOpensTheLogExtractor()
        {
            MenuStrip menu = BonanzaTDInstrument.DPAMenu;
            Assert.Contains("Diagnostics...", menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            bool opened = false;
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f is LogExtractor)
                    {
                        opened = true;
                        f.Close();
                    }
                }
            };
            timer.Start();
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Extract logs...").PerformClick();
            timer.Stop();
            Assert.True(opened);
        }

        [Fact]
        public void ModeEditorItemOpensTheModeEditor()
        {
            ModeTests.RememberStandardMode();
            BonanzaTDInstrument.DPAMenu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Mode editor...").PerformClick();
            Form editor = Application.OpenForms.Cast<Form>().Single(f => f is ModeEditorForm);
            // With the editor open, the menu checks its item.
            Assert.True(BonanzaTDInstrument.DPAMenu.Items.Cast<ToolStripItem>().OfType<ToolStripMenuItem>().Single(i => i.Text == "Mode editor...").Checked);
            // The State tab lists the mode's states inside the drop-down panel, below its title label.
            ModeEditor modeEditor = ModeTests.Field<ModeEditor>(editor, "modeEditor");
            Control states = ModeTests.Field<Control>(modeEditor, "ddpStates");
            ListBox list = ModeTests.Field<ListBox>(ModeTests.Field<object>(modeEditor, "treeViewDataExplorer"), "m_stateListBox");
            Rectangle shown = states.RectangleToClient(list.RectangleToScreen(list.ClientRectangle));
            Assert.True(states.ClientRectangle.Contains(shown) && shown.Top >= states.Controls["PanelLabel"].Bottom, shown.ToString());
            Assert.Equal(new[] { "Prepurge", "Desorb" }, list.Items.Cast<object>().Skip(1).Select(i => i.ToString()));
            editor.Dispose();
        }

        [Fact]
        public void DirectControlItemOpensDirectControl()
        {
            // The item is there because the sample configuration has a tool (a StateSelect tool);
            // the window opens while the application's TD is idle.
            BonanzaTDInstrument instrument = new BonanzaTDInstrument(Preferences.SharedObjectIP);
            instrument.InstrumentInitialize();
            Assert.True(Td.WaitUntil(() => BonanzaTDInstrument.StaticDriver.IsOpen && ((MethodEngineWrapper)BonanzaTDInstrument.StaticDriver).QueueStatus == "Idle"));
            BonanzaTDInstrument.DPAMenu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Direct control...").PerformClick();
            Form direct = Application.OpenForms.Cast<Form>().Single(f => f is DirectControl);
            direct.Close();
            direct.Dispose();
            instrument.InstrumentClose();
        }

        [Fact]
        public void StatusBarItemComesFirstAndOpensTheStatusBar()
        {
            ToolStripItem item = BonanzaTDInstrument.DPAMenu.Items[0];
            item.PerformClick();
            Form bar = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "StatusBarForm");
            // With the status bar open, the menu checks its item (iOffset, the first).
            Assert.True(((ToolStripMenuItem)BonanzaTDInstrument.DPAMenu.Items[0]).Checked);
            Assert.Equal(item.Text, BonanzaTDInstrument.DPAMenu.Items[0].Text);
            bar.Dispose();
        }
    }
}
