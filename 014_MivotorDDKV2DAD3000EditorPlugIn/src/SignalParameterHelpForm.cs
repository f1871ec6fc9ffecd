/*
 * Shows a fixed tool window, kept out of the taskbar, with the PeakWidth image and a borderless
 * read-only text box. Text, sizes and placement come from the form's resources.
 */
using System.Windows.Forms;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    public class SignalParameterHelpForm : Form
    {
        public SignalParameterHelpForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the components container when there is one, then disposes the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer support - do not modify
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalParameterHelpForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties.Resources.PeakWidth;
            this.pictureBox1.InitialImage = Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties.Resources.PeakWidth;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.TabStop = false;
            // 
            // SignalParameterHelpForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SignalParameterHelpForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TextBox textBox1;
        private System.ComponentModel.IContainer components;
    }
}
