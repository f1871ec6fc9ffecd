using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.DataGridViewControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class MethodAndGridTests
    {
        [Fact]
        public void OpenMethodListsTheSequencersMethodsAndReturnsTheChosenOne()
        {
            TOFDSSequencer sequencer = new TOFDSSequencer();
            sequencer.AddMethod("Default splitless", true);
            Guid user = sequencer.AddMethod("Pesticides 30 m", false);
            using (clsOpenMethod dialog = new clsOpenMethod(sequencer, clsOpenMethod.OpenMethodList.UserOnly, false, "Methods:", "Open method"))
            {
                dialog.Show();
                ListBox list = Ui.Find<ListBox>(dialog, "lstMethods");
                Assert.Equal(new object[] { "Pesticides 30 m" }, list.Items.Cast<object>().ToArray());
                list.SelectedIndex = 0;
                Ui.Call(list, "OnClick", EventArgs.Empty);
                Ui.Find<Button>(dialog, "btnOk").PerformClick();
                Assert.Equal("Pesticides 30 m", dialog.Method);
                Assert.Equal(user, dialog.MethodGuid);
            }
        }

        /// <summary>A formula cell value holding its text.</summary>
        private class Formula : FunctionEditCellValue
        {
            private string m_value;
            public Formula(string v) { m_value = v; }
            public override string Value { get { return m_value; } set { m_value = value; } }
            public override string Text { get { return m_value; } }
            public override bool FunctionEditable { get { return true; } }
            public override bool ReadOnly { get { return false; } }
        }

        /// <summary>The smallest formula grid: one column of formula cells.</summary>
        private class Sheet : SpreadFormulaGrid
        {
            public DataGridViewSpreadsheet Grid { get { return dataGrid; } }
            public int Rebuilds;
            public override void PopulateGrid(object _dataSource, int _page)
            {
                dataGrid.Columns.Add(new FunctionEditColumn() { Name = "Formula" });
                foreach (string s in (string[])_dataSource)
                    dataGrid.Rows[dataGrid.Rows.Add()].Cells[0].Value = new Formula(s);
            }
            public override void OnEditFormulaClick(object _sender, EventArgs _e) { }
            protected override void HandleUndoCommand(object _sender, UnhandledUndoRedoCommandEventArgs _e) { }
            protected override void HandleRedoCommand(object _sender, UnhandledUndoRedoCommandEventArgs _e) { }
            protected override void RebuildRequired(object _sender, EventArgs _e) { Rebuilds++; }
            protected override void PasteSpecial(object _sender, DataGridViewSpreadsheet.PasteSpecialEventArgs _e) { }
        }

        [Fact]
        public void FormulaEditsAreUndoneRedoneAndPasted()
        {
            UndoRedo.Instance.Clear();
            Sheet sheet = new Sheet();
            using (Form form = Ui.Host(sheet, 400, 300))
            {
                sheet.PopulateGrid(new[] { "{Oven}+10", "abs({Flow})" }, 0);
                sheet.Grid.CurrentCell = sheet.Grid.Rows[0].Cells[0];
                sheet.UpdateFormulaValue("{Oven}+20");
                Assert.Equal("{Oven}+20", ((Formula)sheet.Grid.Rows[0].Cells[0].Value).Value);
                Assert.True(UndoRedo.Instance.CanUndo);

                sheet.OnUndoMenuClick(this, EventArgs.Empty);
                Assert.Equal("{Oven}+10", ((Formula)sheet.Grid.Rows[0].Cells[0].Value).Value);
                sheet.OnRedoMenuClick(this, EventArgs.Empty);
                Assert.Equal("{Oven}+20", ((Formula)sheet.Grid.Rows[0].Cells[0].Value).Value);

                // Copy the first cell and paste it over the second as one undoable step.
                sheet.Grid.ClearSelection();
                sheet.Grid.Rows[0].Cells[0].Selected = true;
                sheet.Grid.CopySelection(NorratoCutCopyMode.Copy);
                Assert.Equal(NorratoCutCopyMode.Copy, sheet.Grid.ClipboardContainsNorratoCutCopy());
                sheet.Grid.CurrentCell = sheet.Grid.Rows[1].Cells[0];
                sheet.Grid.PasteClipboard();
                Assert.Equal("{Oven}+20", ((Formula)sheet.Grid.Rows[1].Cells[0].Value).Value);
                sheet.OnUndoMenuClick(this, EventArgs.Empty);
                Assert.Equal("abs({Flow})", ((Formula)sheet.Grid.Rows[1].Cells[0].Value).Value);
                Assert.Equal(0, sheet.Rebuilds);
            }
        }

        [Fact]
        public void EmptyFormulaCellIsNotEdited()
        {
            Sheet sheet = new Sheet();
            using (Form form = Ui.Host(sheet, 400, 300))
            {
                sheet.PopulateGrid(new[] { "{Oven}+10" }, 0);
                sheet.Grid.Columns.Add(new FunctionEditColumn() { Name = "Next" });
                sheet.Grid.CurrentCell = sheet.Grid.Rows[0].Cells[1];
                Assert.False(sheet.Grid.BeginEdit(true));
                Assert.Null(sheet.Grid.Rows[0].Cells[1].Value);
            }
        }
    }
}

namespace Program.Tests.F041
{
    using System.Drawing;
    using Norrato.TOFDS.UserInterface;

    [Collection("F041 windows")]
    public class OverviewTests
    {
        [Fact]
        public void MethodOverviewLaysOutItsTreeByLevels()
        {
            MethodOverview overview = new MethodOverview();
            MethodOverview.Item gc = new MethodOverview.Item("GC", null, "gc");
            MethodOverview.Item oven = new MethodOverview.Item("Oven", null, "oven");
            MethodOverview.Item inlet = new MethodOverview.Item("Inlet", null, "inlet");
            overview.AddItem(gc);
            gc.Children.Add(oven);
            gc.Children.Add(inlet);
            Assert.Single(overview.Items);
            SizeF size = overview.MinSize();
            // One item on the first level, two on the second: 2 levels wide, 2 items high.
            Assert.Equal(5 * 3 + 32 * 2, size.Width);
            Assert.Equal(5 * 3 + 32 * 2, size.Height);
        }
    }
}
