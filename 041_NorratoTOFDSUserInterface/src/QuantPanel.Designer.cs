using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
    partial class QuantPanel
    {
        enum MsgIds
        {
            ChartRTWindowStart = 0,
            ChartRTWindowEnd,
            Normalised,
            QuantIon,
            Absolute,
            Cancel,
            HideLegend_Text,
            ShowLegend_Text,

            CompoundChartCaption,
            CompoundParentChartCaption,
            CompoundEICChartCaption,
            CompoundSpectrumChartCaption,

            ISTDChartCaption,
            ISTDParentChartCaption,
            ISTDEICChartCaption,
            ISTDSpectrumChartCaption,

            SemiQuantChartCaption,
            AnalyteTitle,
            ISTDTitle,
            SemiQuantTitle,
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuantPanel));
            this.radioButtonCompoundSetup = new System.Windows.Forms.RadioButton();
            this.radioButtonCalibration = new System.Windows.Forms.RadioButton();
            this.panelCompoundSetup = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelCalibration = new System.Windows.Forms.Panel();
            this.panelCalibrationHolder = new System.Windows.Forms.Panel();
            this.radioButtonSuitability = new System.Windows.Forms.RadioButton();
            this.panelSuitability = new System.Windows.Forms.Panel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelCalibration.SuspendLayout();
            this.panelCalibrationHolder.SuspendLayout();
            this.panelSuitability.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonCompoundSetup
            // 
            this.radioButtonCompoundSetup.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonCompoundSetup.Checked = true;
            this.radioButtonCompoundSetup.Location = new System.Drawing.Point(3, 3);
            this.radioButtonCompoundSetup.Name = "radioButtonCompoundSetup";
            this.radioButtonCompoundSetup.Size = new System.Drawing.Size(104, 24);
            this.radioButtonCompoundSetup.TabIndex = 1;
            this.radioButtonCompoundSetup.TabStop = true;
            this.radioButtonCompoundSetup.Text = "Compound Setup";
            this.radioButtonCompoundSetup.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonCompoundSetup.UseVisualStyleBackColor = true;
            this.radioButtonCompoundSetup.CheckedChanged += new System.EventHandler(this.OnQuantPageSelected);
            // 
            // radioButtonCalibration
            // 
            this.radioButtonCalibration.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonCalibration.Location = new System.Drawing.Point(113, 4);
            this.radioButtonCalibration.Name = "radioButtonCalibration";
            this.radioButtonCalibration.Size = new System.Drawing.Size(104, 23);
            this.radioButtonCalibration.TabIndex = 1;
            this.radioButtonCalibration.Text = "Calibration";
            this.radioButtonCalibration.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonCalibration.UseVisualStyleBackColor = true;
            this.radioButtonCalibration.CheckedChanged += new System.EventHandler(this.OnQuantPageSelected);
            // 
            // panelCompoundSetup
            // 
            this.panelCompoundSetup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCompoundSetup.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelCompoundSetup.Location = new System.Drawing.Point(0, 30);
            this.panelCompoundSetup.Name = "panelCompoundSetup";
            this.panelCompoundSetup.Size = new System.Drawing.Size(809, 328);
            this.panelCompoundSetup.TabIndex = 2;
            // 
            // panelSuitability
            // 
            this.panelSuitability.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSuitability.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelSuitability.Location = new System.Drawing.Point(3, 3);
            this.panelSuitability.Name = "panelCompoundSetup";
            this.panelSuitability.Size = new System.Drawing.Size(809, 328);
            this.panelSuitability.TabIndex = 2;
            this.panelSuitability.Visible = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Location = new System.Drawing.Point(3, 33);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panelSuitability);
            this.splitContainer1.Panel1.Controls.Add(this.panelCalibration);
            this.splitContainer1.Panel1.Controls.Add(this.panelCompoundSetup);
            this.splitContainer1.Size = new System.Drawing.Size(813, 598);
            this.splitContainer1.SplitterDistance = 500;
            this.splitContainer1.TabIndex = 4;
            // 
            // panelCalibration
            // 
            this.panelCalibration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCalibration.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.panelCalibration.Controls.Add(this.panelCalibrationHolder);
            this.panelCalibration.Location = new System.Drawing.Point(0, 0);
            this.panelCalibration.Name = "panelCalibration";
            this.panelCalibration.Size = new System.Drawing.Size(813, 380);
            this.panelCalibration.TabIndex = 4;
            this.panelCalibration.Visible = false;
            // 
            // panelCalibrationHolder
            // 
            this.panelCalibrationHolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCalibrationHolder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelCalibrationHolder.Location = new System.Drawing.Point(0, 0);
            this.panelCalibrationHolder.Name = "panelCalibrationHolder";
            this.panelCalibrationHolder.Size = new System.Drawing.Size(813, 380);
            this.panelCalibrationHolder.TabIndex = 4;
            // 
            // radioButtonSuitability
            // 
            this.radioButtonSuitability.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonSuitability.Location = new System.Drawing.Point(223, 4);
            this.radioButtonSuitability.Name = "radioButtonSuitability";
            this.radioButtonSuitability.Size = new System.Drawing.Size(104, 23);
            this.radioButtonSuitability.TabIndex = 1;
            this.radioButtonSuitability.Text = "Suitability";
            this.radioButtonSuitability.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonSuitability.UseVisualStyleBackColor = true;
            this.radioButtonSuitability.CheckedChanged += new System.EventHandler(this.OnQuantPageSelected);
            // 
            // QuantPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.radioButtonSuitability);
            this.Controls.Add(this.radioButtonCalibration);
            this.Controls.Add(this.radioButtonCompoundSetup);
            this.Name = "QuantPanel";
            this.Size = new System.Drawing.Size(819, 634);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panelCalibrationHolder.ResumeLayout(false);
            this.panelCalibration.ResumeLayout(false);
            this.panelSuitability.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private Panel panelCompoundSetup = null;
        private RadioButton radioButtonCompoundSetup;
        private RadioButton radioButtonCalibration;
        private SplitContainer splitContainer1;
        private Panel panelCalibration;
        private Panel panelCalibrationHolder;
        private RadioButton radioButtonSuitability;
        private Panel panelSuitability;
    }
}
