/*
 * Hosts a SnapshotSelectPanel in a modal picker. When the panel raises its open event, the dialog
 * stores the chosen snapshot in SnapShot, sets the result to OK and closes. SnapShot stays null
 * unless that event fired.
 */
namespace Norrato.TOFDS.UserInterface
{
    using global::System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog to display open snapshots user interface.
    /// </summary>
    public class OpenSnapshotDialog : Form
    {
        private System.ComponentModel.IContainer components;

        private SnapshotSelectPanel snapshotSelectPanel;

        public OpenSnapshotDialog()
        {
            // InitializeComponent wires OnOpenSnapshot to the panel, so an OK result can come only
            // from that event.
            this.InitializeComponent();
        }

        public SnapShotData SnapShot
        {
            get;
            private set;
        }

        private void OnOpenSnapshot(object sender, SnapShotEventArgs args)
        {
            SnapShot = args.Data;
            // DialogResult is set before Close so that ShowDialog callers see OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.SuspendLayout();

            this.Text = "OpenSnapshotDialog";
            this.Name = "OpenSnapshotDialog";
            this.Size = new System.Drawing.Size(400, 400);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

            // Create the main interface panel.
            snapshotSelectPanel = new SnapshotSelectPanel();
            snapshotSelectPanel.OpenSnapshotEvent += new SnapShotEventHandler(this.OnOpenSnapshot);
            this.Controls.Add(snapshotSelectPanel);
            this.ResumeLayout(false);
        }
        #endregion
    }

}
