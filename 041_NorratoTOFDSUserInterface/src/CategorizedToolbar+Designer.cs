/*
 * Builds the toolbar's fixed child controls: a template panel holding a label and tool strip, and
 * a narrow flat button whose click runs ShowRightClickMenu. The constructor then clears the
 * controls and re-adds only that button.
 */
using System;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
namespace Norrato.TOFDS.UserInterface
{
    public partial class CategorizedToolbar : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        /// <summary>
        /// Starts at x 0; SizeToolbar moves it right of the last visible category panel.
        /// </summary>
        private System.Windows.Forms.Button buttonShowRightClickOptions;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not from a finalizer.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.buttonShowRightClickOptions = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 54);
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(196, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Location = new System.Drawing.Point(0, 25);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(196, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // buttonShowRightClickOptions
            // 
            this.buttonShowRightClickOptions.Location = new System.Drawing.Point(0, 0);
            this.buttonShowRightClickOptions.Size = new System.Drawing.Size(15, 52);
            this.buttonShowRightClickOptions.Text = "";
            this.buttonShowRightClickOptions.Image = Properties.Resources.RightClickMenuOptions;
            this.buttonShowRightClickOptions.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonShowRightClickOptions.UseVisualStyleBackColor = false;
            this.buttonShowRightClickOptions.FlatAppearance.BorderSize = 0;
            this.buttonShowRightClickOptions.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            this.buttonShowRightClickOptions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonShowRightClickOptions.Click += new System.EventHandler(ShowRightClickMenu);
            // 
            // CategorizedToolbar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonShowRightClickOptions);
            this.Name = "CategorizedToolbar";
            this.Size = new System.Drawing.Size(202, 55);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
