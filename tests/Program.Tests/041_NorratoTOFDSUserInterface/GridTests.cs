using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class GridTests
    {
        private static object[] Peak(string name, int number, double rt, double area)
        {
            return new object[] { new object[] { name, number, new RetentionTimeData(rt), rt }, name, rt, area };
        }

        [Fact]
        public void PeakTableShowsItsRowsAndSelectsThePeakAtARetentionTime()
        {
            DropDownGrid grid = new DropDownGrid() { Text = "Peaks" };
            using (Form form = Ui.Host(grid, 500, 300))
            {
                grid.Columns = new List<KeyValuePair<string, ColumnFieldDef>> {
                    new KeyValuePair<string, ColumnFieldDef>("Name", new ColumnFieldDef()),
                    new KeyValuePair<string, ColumnFieldDef>("RT", new ColumnFieldDef() { bNumeric = true, iDecPlaces = 2 }),
                    new KeyValuePair<string, ColumnFieldDef>("Area", new ColumnFieldDef() { bNumeric = true, iDecPlaces = 0 }) };
                grid.Data = new List<object[]> { Peak("Decane", 1, 1.5, 37600), Peak("Dodecane", 2, 4.0, 112800), Peak("Tetradecane", 3, 6.5, 75200) };
                DataGridView view = (DataGridView)Ui.Field(grid, "DataGrid");
                for (int i = 0; i < 40 && view.Rows.Count < 3; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                Assert.Equal(3, view.Rows.Count);
                Assert.Equal("Dodecane", view.Rows[1].Cells[1].Value);

                grid.FindGridRow(new RetentionTimeData(4.0), -1);
                Assert.True(view.Rows[1].Selected);
                Assert.False(view.Rows[0].Selected);
            }
        }

        [Fact]
        public void DropDownPanelFoldsToItsTitleBarAndOpensAgain()
        {
            DropDownPanel panel = new DropDownPanel() { Text = "Analyte", Size = new System.Drawing.Size(200, 150) };
            using (Form form = new Form() { Size = new System.Drawing.Size(300, 300) })
            {
                form.Controls.Add(panel);
                form.Show();
                panel.Style = DropDownPanelStyle.Top;
                panel.Checked = true;
                Application.DoEvents();
                int open = panel.Height;
                panel.Checked = false;
                Application.DoEvents();
                Assert.True(panel.Height < open, "folded");
                panel.Checked = true;
                Application.DoEvents();
                Assert.Equal(open, panel.Height);
            }
        }

        [Fact]
        public void DropDownPanelFloatsInItsOwnWindowAndDocksAgain()
        {
            DropDownPanel panel = new DropDownPanel() { Text = "Analyte", Size = new System.Drawing.Size(200, 150), AllowUndock = true };
            using (Form form = new Form() { Size = new System.Drawing.Size(300, 300) })
            {
                form.Controls.Add(panel);
                form.Show();
                panel.IsUndocked = true;
                Assert.True(panel.IsUndocked);
                Assert.NotSame(panel, panel.Panel.Parent);
                panel.IsUndocked = false;
                Assert.False(panel.IsUndocked);
                Assert.Same(panel, panel.Panel.Parent);
            }
        }

        [Fact]
        public void EachComboColumnKeepsItsOwnChoices()
        {
            DataGridView view = new DataGridView() { AllowUserToAddRows = false };
            DataGridViewNewCombBoxColumn units = new DataGridViewNewCombBoxColumn(), gases = new DataGridViewNewCombBoxColumn();
            view.Columns.Add(units);
            view.Columns.Add(gases);
            using (Form form = Ui.Host(view, 300, 200))
            {
                view.Rows.Add(2);
                units.Items = new List<object> { "mL/min", "L/min" };
                gases.Items = new List<object> { "Helium", "Hydrogen" };
                gases.DropDownStyle = ComboBoxStyle.DropDownList;
                units.DropDownStyle = ComboBoxStyle.DropDown;
                NewComboBoxCell cell = (NewComboBoxCell)view.Rows[1].Cells[0];
                Assert.Equal(new object[] { "mL/min", "L/min" }, cell.Items);
                Assert.Equal(ComboBoxStyle.DropDownList, ((NewComboBoxCell)view.Rows[1].Cells[1]).DropDownStyle);
            }
        }
    }
}

namespace Program.Tests.F041
{
    using System.Drawing;
    using System.Linq;
    using Norrato.TOFDS.UserInterface.UserControls;

    /// <summary>A sequence and its samples, as the queue shows them.</summary>
    public class Sequence { public string Name; public override string ToString() { return Name; } }
    public class Sample { public string Name; }

    [Collection("F041 windows")]
    public class QueueTests
    {
        private class DropQueue : ContainerQueue
        {
            public DropQueue() : base(typeof(Sequence[]), typeof(Sample[])) { }
            public void Drop(object[] items, DragDropEffects effect, Point screen)
            {
                DataObject data = new DataObject();
                data.SetData(items.GetType().FullName, items);
                OnDragDrop(new DragEventArgs(data, 0, screen.X, screen.Y, effect, effect));
            }
        }

        [Fact]
        public void SamplesDroppedOnTheQueueAreCopiedOrMovedThere()
        {
            DropQueue queue = new DropQueue() { Caption = "Queue" };
            using (Form form = Ui.Host(queue, 300, 400))
            {
                Sequence first = new Sequence { Name = "Morning" }, second = new Sequence { Name = "Evening" };
                queue.Containers = new[] { new KeyValuePair<string, object>("Morning", first), new KeyValuePair<string, object>("Evening", second) };
                Application.DoEvents();
                ContainerEventArgs copied = null, moved = null;
                queue.CopyContainedObjects += (s, e) => copied = e;
                queue.MoveContainedObjects += (s, e) => moved = e;

                Sample[] samples = { new Sample { Name = "Blank" }, new Sample { Name = "Standard 1" } };
                queue.Drop(samples, DragDropEffects.Copy, queue.PointToScreen(new Point(10, 40)));
                Assert.Same(samples, copied.objItems);
                queue.Drop(samples, DragDropEffects.Move, queue.PointToScreen(new Point(10, 40)));
                Assert.Same(samples, moved.objItems);

                // A drop of another kind of data is ignored.
                copied = null;
                queue.Drop(new object[] { "text" }, DragDropEffects.Copy, queue.PointToScreen(new Point(10, 40)));
                Assert.Null(copied);
            }
        }

        [Fact]
        public void ButtonListScrolledToTheEndShowsTheShorterListItIsGivenNext()
        {
            ButtonList list = new ButtonList();
            using (Form form = Ui.Host(list, 200, 200))
            {
                list.Items = Enumerable.Range(0, 20).Select(i => new KeyValuePair<string, object>("Sequence " + i, i)).ToArray();
                VScrollBar bar = (VScrollBar)Ui.Field(list, "vScrollBar");
                bar.Value = bar.Maximum - bar.LargeChange + 1;
                Ui.Call(list, "OnScroll", bar, new ScrollEventArgs(ScrollEventType.EndScroll, bar.Value));

                list.Items = Enumerable.Range(0, 8).Select(i => new KeyValuePair<string, object>("Sequence " + i, i)).ToArray();
                Assert.Equal(Ui.Find<CheckBox>(list, "Button0").Tag, list.FirstVisibleItem);
                Assert.True(Ui.Find<CheckBox>(list, "Button0").Visible);
            }
        }
    }
}
