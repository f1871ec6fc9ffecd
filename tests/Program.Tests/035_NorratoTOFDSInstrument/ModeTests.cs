using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Norrato.TOFDS;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    public class ModeTests
    {
        public ModeTests() { Td.Init(); }

        internal static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Makes a copy of Standard.xml the mode file last opened, which the editor opens.</summary>
        internal static void RememberStandardMode()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(Preferences.ApplicationFolder, "Modes", "Standard.xml"), file);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Norrato International\TOFDS\Settings"))
                key.SetValue("MRUBonanzaMode", file);
        }

        private static ModeEditorForm OpenMode()
        {
            RememberStandardMode();
            ModeEditorForm form = new ModeEditorForm(BonanzaTDInstrument.OPT_BASE);
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void FormulaEditorChangesAStatesTrigger()
        {
            using (ModeEditorForm form = OpenMode())
            {
                ModeEditor editor = Field<ModeEditor>(form, "modeEditor");
                object list = Field<object>(editor, "treeViewDataExplorer"); // internal StateListPanel
                ListBox lb = Field<ListBox>(list, "m_stateListBox");
                lb.ClearSelected();
                lb.SelectedIndex = 2; // Desorb, below the title row
                object desorb = list.GetType().GetProperty("SelectedItem").GetValue(list, null);
                System.Xml.XmlNode state = (System.Xml.XmlNode)desorb.GetType().GetField("Value").GetValue(desorb);
                using (FormulaEditor dlg = new FormulaEditor(Options.GetOptions(BonanzaTDInstrument.OPT_BASE)))
                {
                    dlg.FillTriggerTree(editor, state.SelectSingleNode("State") ?? state, "Conditions.Triggers", false);
                    dlg.Show();
                    TreeView tree = Field<TreeView>(dlg, "treeViewTriggers");
                    typeof(FormulaEditor).GetMethod("OnTriggerNodeClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { tree, new TreeNodeMouseClickEventArgs(tree.Nodes[0], MouseButtons.Left, 1, 0, 0) });
                    Assert.Equal("{StateClock} >= {DesorbTime}", Field<TextBox>(dlg, "textBoxFormula").Text);
                    Field<TextBox>(dlg, "textBoxFormula").Text = "{StateClock} >= 2";
                    Field<Button>(dlg, "buttonSave").PerformClick();
                }
                Assert.Contains("{StateClock} &gt;= 2", state.OuterXml);
                Assert.True(editor.IsDirty);
            }
        }

        [Fact]
        public void StateGridDeletesAStateWithUndoAndRedo()
        {
            using (ModeEditorForm form = OpenMode())
            {
                ModeEditor editor = Field<ModeEditor>(form, "modeEditor");
                object list = Field<object>(editor, "treeViewDataExplorer");
                Func<int> states = () => ((Array)list.GetType().GetProperty("Items").GetValue(list, null)).Length;
                Norrato.TOFDS.UserInterface.DataGridViewControls.SpreadFormulaGrid grid = Field<Norrato.TOFDS.UserInterface.DataGridViewControls.SpreadFormulaGrid>(editor, "dataGridViewValves"); // a StateGrid
                DataGridView rows = (DataGridView)typeof(Norrato.TOFDS.UserInterface.DataGridViewControls.SpreadFormulaGrid).GetField("dataGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
                Field<TabControl>(editor, "tabMethod").SelectedTab = Field<TabPage>(editor, "tabPageValveTable");
                Assert.Equal(2, rows.RowCount);
                rows.ClearSelection();
                rows.Rows[1].Selected = true;
                ((ToolStripMenuItem)grid.GetType().BaseType.GetField("menuItemDeleteState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid)).PerformClick();
                Assert.Equal(1, states());
                grid.OnUndoMenuClick(null, EventArgs.Empty);
                Assert.Equal(2, states());
                grid.OnRedoMenuClick(null, EventArgs.Empty);
                Assert.Equal(1, states());
            }
        }

        [Fact]
        public void UntitledModeCannotBeAddedToTheConfiguration()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Norrato International\TOFDS\Settings"))
                key.SetValue("MRUBonanzaMode", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml"));
            using (ModeEditorForm form = new ModeEditorForm(BonanzaTDInstrument.OPT_BASE))
                Assert.False(Field<ToolStripButton>(form, "toolStripButtonUpdateConfiguration").Enabled);
        }
    }
}
