using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class FileJobTests
    {
        [Fact]
        public void SnapshotOfResultFilesIsSavedListedAndOpened()
        {
            Ui.NewAppData();
            SnapShotData data = new SnapShotData() { Name = "Run 42", Comments = "three peaks" };
            SnapShotManager.SaveSnapshot(new List<IChartDataSource> { new SyntheticSource() }, data);

            SnapShotData[] all = SnapShotManager.AllSnapShots();
            SnapShotData loaded = Assert.Single(all);
            Assert.Equal("Run 42", loaded.Name);
            Assert.Equal("synthetic.d", Assert.Single(loaded.Files).Name);

            using (OpenSnapshotDialog dialog = new OpenSnapshotDialog())
            {
                TreeView tree = Ui.Find<TreeView>(dialog, "treeViewDataExplorer");
                Assert.Equal(2, tree.Nodes.Count);
            }
        }

        [Fact]
        public void SnapshotDetailsShowBracesAndADeletedSnapshotLeavesBothLists()
        {
            Ui.NewAppData();
            SnapShotData data = new SnapShotData() { Name = "Run 43", Author = "Lab {2}", Comments = @"C:\runs" };
            SnapShotManager.SaveSnapshot(new List<IChartDataSource> { new SyntheticSource() }, data);

            using (OpenSnapshotDialog dialog = new OpenSnapshotDialog())
            {
                TreeView tree = Ui.Find<TreeView>(dialog, "treeViewDataExplorer");
                Control panel = tree.Parent.Parent;
                Ui.Call(panel, "OnTreeViewNodeMouseClick", tree, new TreeNodeMouseClickEventArgs(tree.Nodes[1], MouseButtons.Left, 1, 0, 0));
                TreeNode byDate = tree.Nodes[0].Nodes[0];
                Ui.Call(panel, "OnTreeViewNodeMouseClick", tree, new TreeNodeMouseClickEventArgs(byDate, MouseButtons.Left, 1, 0, 0));
                string details = ((RichTextBox)Ui.Field(panel, "snapshotDetails")).Text;
                Assert.Contains("Lab {2}", details);
                Assert.Contains(@"C:\runs", details);

                Ui.Call(panel, "OnDeleteSnapShot", byDate.ContextMenuStrip.Items[0], EventArgs.Empty);
                Assert.Empty(tree.Nodes[0].Nodes);
                Assert.Empty(tree.Nodes[1].Nodes);
            }
        }

        [Fact]
        public void LogFoldersOfTheChosenDaysAreZipped()
        {
            string appData = Ui.NewAppData();
            Directory.CreateDirectory(Path.Combine(appData, "log"));
            File.WriteAllText(Path.Combine(appData, "log", "today.log"), "started");
            string old = Path.Combine(appData, "log", "old.log");
            File.WriteAllText(old, "long ago");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-30));
            string zip = Path.Combine(appData, "logs.zip");

            using (LogExtractor extractor = new LogExtractor())
            {
                Ui.Find<DateTimePicker>(extractor, "dateTimePickerFrom").Value = DateTime.Today.AddDays(-2);
                Ui.Find<DateTimePicker>(extractor, "dateTimePickerTo").Value = DateTime.Today;
                typeof(LogExtractor).GetField("m_ZipFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(extractor, zip);
                Ui.Messages(() => Ui.Call(extractor, "CreateZIPFile"));
            }
            using (Package package = Package.Open(zip, FileMode.Open, FileAccess.Read))
            {
                string[] parts = package.GetParts().Select(p => p.Uri.ToString()).ToArray();
                Assert.Contains(parts, p => p.Contains("today.log"));
                Assert.DoesNotContain(parts, p => p.Contains("old.log"));
            }
        }
    }
}
