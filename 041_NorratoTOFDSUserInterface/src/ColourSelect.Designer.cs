using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
    partial class ColourSelect
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelLum = new System.Windows.Forms.Label();
            this.labelHueSat = new System.Windows.Forms.Label();
            this.labelAlpha = new System.Windows.Forms.Label();
            this.trackBarAlpha = new System.Windows.Forms.TrackBar();
            this.labelBlue = new System.Windows.Forms.Label();
            this.labelGreen = new System.Windows.Forms.Label();
            this.labelRed = new System.Windows.Forms.Label();
            this.labelLuminesence = new System.Windows.Forms.Label();
            this.labelSaturation = new System.Windows.Forms.Label();
            this.labelHue = new System.Windows.Forms.Label();
            this.numericUpDownBlue = new NumericUpDownPrecision();
            this.numericUpDownGreen = new NumericUpDownPrecision();
            this.numericUpDownRed = new NumericUpDownPrecision();
            this.numericUpDownLum = new NumericUpDownPrecision();
            this.numericUpDownSat = new NumericUpDownPrecision();
            this.numericUpDownHue = new NumericUpDownPrecision();
            this.trackBarLum = new System.Windows.Forms.TrackBar();
            this.panelLumGradient = new ImagePanel();
            this.panelAlphaGradient = new ImagePanel();
            this.panelTestColour = new ImagePanel();
            this.panelHueSat = new ImagePanel();
            this.label1 = new System.Windows.Forms.Label();
            this.panelPrevious = new System.Windows.Forms.Panel();
            this.labelPrev = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAlpha)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarLum)).BeginInit();
            this.panelPrevious.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelLum
            // 
            this.labelLum.AutoSize = true;
            this.labelLum.Location = new System.Drawing.Point(228, 1);
            this.labelLum.Name = "labelLum";
            this.labelLum.Size = new System.Drawing.Size(70, 13);
            this.labelLum.TabIndex = 41;
            this.labelLum.Text = Norrato.TOFDS.UserInterface.Properties.Resources.Luminesence;
            // 
            // labelHueSat
            // 
            this.labelHueSat.AutoSize = true;
            this.labelHueSat.Location = new System.Drawing.Point(76, 1);
            this.labelHueSat.Name = "labelHueSat";
            this.labelHueSat.Size = new System.Drawing.Size(80, 13);
            this.labelHueSat.TabIndex = 40;
            this.labelHueSat.Text = Norrato.TOFDS.UserInterface.Properties.Resources.Saturation;
            // 
            // labelAlpha
            // 
            this.labelAlpha.AutoSize = true;
            this.labelAlpha.Location = new System.Drawing.Point(76, 273);
            this.labelAlpha.Name = "labelAlpha";
            this.labelAlpha.Size = new System.Drawing.Size(37, 13);
            this.labelAlpha.TabIndex = 39;
            this.labelAlpha.Text = Norrato.TOFDS.UserInterface.Properties.Resources.AlphaColon;
            // 
            // trackBarAlpha
            // 
            this.trackBarAlpha.Location = new System.Drawing.Point(119, 273);
            this.trackBarAlpha.Maximum = 255;
            this.trackBarAlpha.Name = "trackBarAlpha";
            this.trackBarAlpha.Size = new System.Drawing.Size(179, 45);
            this.trackBarAlpha.TabIndex = 38;
            this.trackBarAlpha.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBarAlpha.Value = 255;
            // 
            // labelBlue
            // 
            this.labelBlue.AutoSize = true;
            this.labelBlue.Location = new System.Drawing.Point(211, 249);
            this.labelBlue.Name = "labelBlue";
            this.labelBlue.Size = new System.Drawing.Size(17, 13);
            this.labelBlue.TabIndex = 37;
            this.labelBlue.Text = Norrato.TOFDS.UserInterface.Properties.Resources.BColon;
            // 
            // labelGreen
            // 
            this.labelGreen.AutoSize = true;
            this.labelGreen.Location = new System.Drawing.Point(211, 223);
            this.labelGreen.Name = "labelGreen";
            this.labelGreen.Size = new System.Drawing.Size(18, 13);
            this.labelGreen.TabIndex = 36;
            this.labelGreen.Text = Norrato.TOFDS.UserInterface.Properties.Resources.GColon;
            // 
            // labelRed
            // 
            this.labelRed.AutoSize = true;
            this.labelRed.Location = new System.Drawing.Point(211, 197);
            this.labelRed.Name = "labelRed";
            this.labelRed.Size = new System.Drawing.Size(18, 13);
            this.labelRed.TabIndex = 35;
            this.labelRed.Text = Norrato.TOFDS.UserInterface.Properties.Resources.RColon;
            // 
            // labelLuminesence
            // 
            this.labelLuminesence.AutoSize = true;
            this.labelLuminesence.Location = new System.Drawing.Point(136, 249);
            this.labelLuminesence.Name = "labelLuminesence";
            this.labelLuminesence.Size = new System.Drawing.Size(16, 13);
            this.labelLuminesence.TabIndex = 34;
            this.labelLuminesence.Text = Norrato.TOFDS.UserInterface.Properties.Resources.LColon;
            // 
            // labelSaturation
            // 
            this.labelSaturation.AutoSize = true;
            this.labelSaturation.Location = new System.Drawing.Point(136, 223);
            this.labelSaturation.Name = "labelSaturation";
            this.labelSaturation.Size = new System.Drawing.Size(17, 13);
            this.labelSaturation.TabIndex = 33;
            this.labelSaturation.Text = Norrato.TOFDS.UserInterface.Properties.Resources.SColon;
            // 
            // labelHue
            // 
            this.labelHue.AutoSize = true;
            this.labelHue.Location = new System.Drawing.Point(136, 197);
            this.labelHue.Name = "labelHue";
            this.labelHue.Size = new System.Drawing.Size(18, 13);
            this.labelHue.TabIndex = 32;
            this.labelHue.Text = Norrato.TOFDS.UserInterface.Properties.Resources.HColon;
            // 
            // numericUpDownBlue
            // 
            this.numericUpDownBlue.Location = new System.Drawing.Point(235, 247);
            this.numericUpDownBlue.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownBlue.Name = "numericUpDownBlue";
            this.numericUpDownBlue.Size = new System.Drawing.Size(45, 20);
            this.numericUpDownBlue.TabIndex = 31;
            this.numericUpDownBlue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // numericUpDownGreen
            // 
            this.numericUpDownGreen.Location = new System.Drawing.Point(235, 221);
            this.numericUpDownGreen.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownGreen.Name = "numericUpDownGreen";
            this.numericUpDownGreen.Size = new System.Drawing.Size(45, 20);
            this.numericUpDownGreen.TabIndex = 30;
            this.numericUpDownGreen.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // numericUpDownRed
            // 
            this.numericUpDownRed.Location = new System.Drawing.Point(235, 195);
            this.numericUpDownRed.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownRed.Name = "numericUpDownRed";
            this.numericUpDownRed.Size = new System.Drawing.Size(45, 20);
            this.numericUpDownRed.TabIndex = 29;
            this.numericUpDownRed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // numericUpDownLum
            // 
            this.numericUpDownLum.Location = new System.Drawing.Point(160, 247);
            this.numericUpDownLum.Maximum = new decimal(new int[] {
            240,
            0,
            0,
            0});
            this.numericUpDownLum.Name = "numericUpDownLum";
            this.numericUpDownLum.Size = new System.Drawing.Size(45, 20);
            this.numericUpDownLum.TabIndex = 28;
            this.numericUpDownLum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // numericUpDownSat
            // 
            this.numericUpDownSat.Location = new System.Drawing.Point(160, 221);
            this.numericUpDownSat.Maximum = new decimal(new int[] {
            240,
            0,
            0,
            0});
            this.numericUpDownSat.Name = "numericUpDownSat";
            this.numericUpDownSat.Size = new System.Drawing.Size(45, 20);
            this.numericUpDownSat.TabIndex = 27;
            this.numericUpDownSat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // numericUpDownHue
            // 
            this.numericUpDownHue.Location = new System.Drawing.Point(160, 195);
            this.numericUpDownHue.Maximum = new decimal(new int[] {
            240,
            0,
            0,
            0});
            this.numericUpDownHue.Name = "numericUpDownHue";
            this.numericUpDownHue.Size = new System.Drawing.Size(45, 20);
            this.numericUpDownHue.TabIndex = 26;
            this.numericUpDownHue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // trackBarLum
            // 
            this.trackBarLum.Location = new System.Drawing.Point(246, 6);
            this.trackBarLum.Maximum = 360;
            this.trackBarLum.Name = "trackBarLum";
            this.trackBarLum.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBarLum.Size = new System.Drawing.Size(45, 184);
            this.trackBarLum.TabIndex = 24;
            this.trackBarLum.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // panelLumGradient
            // 
            this.panelLumGradient.Location = new System.Drawing.Point(271, 19);
            this.panelLumGradient.Name = "panelLumGradient";
            this.panelLumGradient.Size = new System.Drawing.Size(14, 159);
            this.panelLumGradient.TabIndex = 44;
            // 
            // panelAlphaGradient
            // 
            this.panelAlphaGradient.Location = new System.Drawing.Point(131, 298);
            this.panelAlphaGradient.Name = "panelAlphaGradient";
            this.panelAlphaGradient.Size = new System.Drawing.Size(154, 14);
            this.panelAlphaGradient.TabIndex = 43;
            // 
            // panelTestColour
            // 
            this.panelTestColour.Location = new System.Drawing.Point(79, 215);
            this.panelTestColour.Name = "panelTestColour";
            this.panelTestColour.Size = new System.Drawing.Size(41, 47);
            this.panelTestColour.TabIndex = 42;
            // 
            // panelHueSat
            // 
            this.panelHueSat.Location = new System.Drawing.Point(79, 17);
            this.panelHueSat.Name = "panelHueSat";
            this.panelHueSat.Size = new System.Drawing.Size(160, 160);
            this.panelHueSat.TabIndex = 25;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(76, 197);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 45;
            this.label1.Text = Norrato.TOFDS.UserInterface.Properties.Resources.Colour;
            // 
            // panelPrevious
            // 
            this.panelPrevious.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelPrevious.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPrevious.Location = new System.Drawing.Point(60, 298);
            this.panelPrevious.Name = "panelPrevious";
            this.panelPrevious.Size = new System.Drawing.Size(16, 16);
            this.panelPrevious.TabIndex = 86;
            this.panelPrevious.Click += new System.EventHandler(OnColourSelected);
            this.panelPrevious.Visible = false;
            // 
            // labelPrev
            // 
            this.labelPrev.AutoSize = true;
            this.labelPrev.Location = new System.Drawing.Point(3, 298);
            this.labelPrev.Name = "labelPrev";
            this.labelPrev.Size = new System.Drawing.Size(51, 13);
            this.labelPrev.TabIndex = 87;
            this.labelPrev.Text = Norrato.TOFDS.UserInterface.Properties.Resources.PreviousColon;
            this.labelPrev.Visible = false;
            // 
            // ColourSelect
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.labelPrev);
            this.Controls.Add(this.panelPrevious);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panelLumGradient);
            this.Controls.Add(this.panelAlphaGradient);
            this.Controls.Add(this.panelTestColour);
            this.Controls.Add(this.labelLum);
            this.Controls.Add(this.labelHueSat);
            this.Controls.Add(this.labelAlpha);
            this.Controls.Add(this.trackBarAlpha);
            this.Controls.Add(this.labelBlue);
            this.Controls.Add(this.labelGreen);
            this.Controls.Add(this.labelRed);
            this.Controls.Add(this.labelLuminesence);
            this.Controls.Add(this.labelSaturation);
            this.Controls.Add(this.labelHue);
            this.Controls.Add(this.numericUpDownBlue);
            this.Controls.Add(this.numericUpDownGreen);
            this.Controls.Add(this.numericUpDownRed);
            this.Controls.Add(this.numericUpDownLum);
            this.Controls.Add(this.numericUpDownSat);
            this.Controls.Add(this.numericUpDownHue);
            this.Controls.Add(this.trackBarLum);
            this.Controls.Add(this.panelHueSat);
            this.MaximumSize = new System.Drawing.Size(300, 320);
            this.MinimumSize = new System.Drawing.Size(300, 320);
            this.Name = "ColourSelect";
            this.Size = new System.Drawing.Size(300, 320);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAlpha)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarLum)).EndInit();
            this.panelPrevious.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ImagePanel panelTestColour;
        private System.Windows.Forms.Label labelLum;
        private System.Windows.Forms.Label labelHueSat;
        private System.Windows.Forms.Label labelAlpha;
        private System.Windows.Forms.TrackBar trackBarAlpha;
        private System.Windows.Forms.Label labelBlue;
        private System.Windows.Forms.Label labelGreen;
        private System.Windows.Forms.Label labelRed;
        private System.Windows.Forms.Label labelLuminesence;
        private System.Windows.Forms.Label labelSaturation;
        private System.Windows.Forms.Label labelHue;
        private System.Windows.Forms.NumericUpDown numericUpDownBlue;
        private System.Windows.Forms.NumericUpDown numericUpDownGreen;
        private System.Windows.Forms.NumericUpDown numericUpDownRed;
        private System.Windows.Forms.NumericUpDown numericUpDownLum;
        private System.Windows.Forms.NumericUpDown numericUpDownSat;
        private System.Windows.Forms.NumericUpDown numericUpDownHue;
        private System.Windows.Forms.TrackBar trackBarLum;
        private ImagePanel panelHueSat;
        private ImagePanel panelAlphaGradient;
        private ImagePanel panelLumGradient;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelPrevious;
        private System.Windows.Forms.Label labelPrev;

        /// <summary>
        /// Flag to indicate whether the mouse is currently been clicked on the Hue/Lum graph
        /// and if is being dragged around the image
        /// </summary>
        bool m_bAdjustHueSat = false;

        /// <summary>
        /// Flag to indicate whether the mouse is currently been clicked on the Lum trackbar
        /// </summary>
        bool m_bAdjustTrackBarLum = false;

        /// <summary>
        /// Flag to indicate whether the mouse is currently been clicked on the alpha trackbar
        /// </summary>
        bool m_bAdjustTrackBarAlpha = false;
    }
}
