namespace Norrato.TOFDS.UserInterface.UserControls
{
    partial class AnnotationProperties
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.annFormat = new AnnotationFormat();
            this.labelText = new System.Windows.Forms.Label();
            this.labelBorderStyle = new System.Windows.Forms.Label();
            this.comboBoxBorderStyle = new Norrato.TOFDS.UserInterface.General.ComboBoxLineStyle();
            this.numericUpDownLineWidth = new NumericUpDownPrecision();
            this.labelBorderWidth = new System.Windows.Forms.Label();
            this.panelColour = new System.Windows.Forms.Panel();
            this.labelBorderColour = new System.Windows.Forms.Label();
            this.buttonPalette = new System.Windows.Forms.Button();
            this.buttonProperties = new System.Windows.Forms.Button();
            this.buttonApplyMesh = new System.Windows.Forms.Button();
            this.buttonApplyAll = new System.Windows.Forms.Button();
            this.colourSelect = new ColourSelect();
            this.labelFillColour = new System.Windows.Forms.Label();
            this.panelFillColour = new System.Windows.Forms.Panel();
            this.checkBoxVertical = new System.Windows.Forms.CheckBox();
            this.labelOpenEnded = new System.Windows.Forms.Label();
            this.checkBoxOpenEnded = new System.Windows.Forms.CheckBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.checkBoxHasDatum = new System.Windows.Forms.CheckBox();
            this.labelHasDatum = new System.Windows.Forms.Label();
            this.checkBoxSolvent = new System.Windows.Forms.CheckBox();
            this.labelSolvent = new System.Windows.Forms.Label();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLineWidth)).BeginInit();
            this.SuspendLayout();
            // 
            // annFormat
            // 
            this.annFormat.Location = new System.Drawing.Point(0, 41);
            this.annFormat.Macros = new string[] {
        "PeakArea",
        "PeakWidth",
        "PeakHeight",
        "CompoundName",
        "RT"};
            this.annFormat.Name = "annFormat";
            this.annFormat.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2057{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
            this.annFormat.ShowMacros = false;
            this.annFormat.Size = new System.Drawing.Size(251, 106);
            this.annFormat.TabIndex = 0;
            this.annFormat.ValueChanged += new System.EventHandler(this.OnAnnotationPropertyTextChanged);
            this.annFormat.FormatChanged += new System.EventHandler(this.OnAnnotationFormatChanged);
            this.annFormat.AnnotationLostFocus += new System.EventHandler(this.OnAnnotationLostFocus);
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Location = new System.Drawing.Point(3, 25);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(58, 13);
            this.labelText.TabIndex = 0;
            this.labelText.Text = "Annotation";
            this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelBorderStyle
            // 
            this.labelBorderStyle.Location = new System.Drawing.Point(3, 152);
            this.labelBorderStyle.Name = "labelBorderStyle";
            this.labelBorderStyle.Size = new System.Drawing.Size(121, 21);
            this.labelBorderStyle.TabIndex = 1;
            this.labelBorderStyle.Text = "Border style:";
            this.labelBorderStyle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxBorderStyle
            // 
            this.comboBoxBorderStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBorderStyle.FormattingEnabled = true;
            this.comboBoxBorderStyle.Location = new System.Drawing.Point(130, 153);
            this.comboBoxBorderStyle.Name = "comboBoxBorderStyle";
            this.comboBoxBorderStyle.Size = new System.Drawing.Size(121, 21);
            this.comboBoxBorderStyle.TabIndex = 2;
            this.comboBoxBorderStyle.SelectedIndexChanged += new System.EventHandler(this.OnAnnotationPropertyBorderStyleChanged);
            // 
            // numericUpDownLineWidth
            // 
            this.numericUpDownLineWidth.Location = new System.Drawing.Point(130, 180);
            this.numericUpDownLineWidth.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownLineWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownLineWidth.Name = "numericUpDownLineWidth";
            this.numericUpDownLineWidth.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownLineWidth.TabIndex = 3;
            this.numericUpDownLineWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownLineWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownLineWidth.ValueChanged += new System.EventHandler(this.OnAnnotationPropertyLineWidthChanged);
            // 
            // labelBorderWidth
            // 
            this.labelBorderWidth.Location = new System.Drawing.Point(3, 178);
            this.labelBorderWidth.Name = "labelBorderWidth";
            this.labelBorderWidth.Size = new System.Drawing.Size(121, 21);
            this.labelBorderWidth.TabIndex = 4;
            this.labelBorderWidth.Text = "Border width:";
            this.labelBorderWidth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelColour
            // 
            this.panelColour.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelColour.Location = new System.Drawing.Point(130, 206);
            this.panelColour.Name = "panelColour";
            this.panelColour.Size = new System.Drawing.Size(21, 21);
            this.panelColour.TabIndex = 5;
            this.panelColour.Click += new System.EventHandler(this.OnAnnotationPropertySelectColourType);
            // 
            // labelBorderColour
            // 
            this.labelBorderColour.Location = new System.Drawing.Point(3, 206);
            this.labelBorderColour.Name = "labelBorderColour";
            this.labelBorderColour.Size = new System.Drawing.Size(121, 21);
            this.labelBorderColour.TabIndex = 6;
            this.labelBorderColour.Text = "Border colour:";
            this.labelBorderColour.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // buttonPalette
            // 
            this.buttonPalette.Location = new System.Drawing.Point(168, 231);
            this.buttonPalette.Name = "buttonPalette";
            this.buttonPalette.Size = new System.Drawing.Size(84, 23);
            this.buttonPalette.TabIndex = 7;
            this.buttonPalette.Text = "Palette...";
            this.buttonPalette.UseVisualStyleBackColor = true;
            this.buttonPalette.Click += new System.EventHandler(this.OnAnnotationPropertyOpenColourClick);
            // 
            // buttonProperties
            // 
            this.buttonProperties.Location = new System.Drawing.Point(168, 302);
            this.buttonProperties.Name = "buttonProperties";
            this.buttonProperties.Size = new System.Drawing.Size(84, 23);
            this.buttonProperties.TabIndex = 21;
            this.buttonProperties.Text = "Properties";
            this.buttonProperties.UseVisualStyleBackColor = true;
            this.buttonProperties.Click += new System.EventHandler(this.OnAnnotationPropertiesClick);
            // 
            // buttonApplyMesh
            // 
            this.buttonApplyMesh.Location = new System.Drawing.Point(77, 341);
            this.buttonApplyMesh.Name = "buttonApplyMesh";
            this.buttonApplyMesh.Size = new System.Drawing.Size(84, 23);
            this.buttonApplyMesh.TabIndex = 8;
            this.buttonApplyMesh.Text = "Apply to mesh";
            this.buttonApplyMesh.UseVisualStyleBackColor = true;
            this.buttonApplyMesh.Click += new System.EventHandler(this.OnAnnotationPropertyApplyMeshClick);
            // 
            // buttonApplyAll
            // 
            this.buttonApplyAll.Location = new System.Drawing.Point(167, 341);
            this.buttonApplyAll.Name = "buttonApplyAll";
            this.buttonApplyAll.Size = new System.Drawing.Size(84, 23);
            this.buttonApplyAll.TabIndex = 9;
            this.buttonApplyAll.Text = "Apply to all";
            this.buttonApplyAll.UseVisualStyleBackColor = true;
            this.buttonApplyAll.Click += new System.EventHandler(this.OnAnnotationPropertyApplyAllClick);
            // 
            // colourSelect
            // 
            this.colourSelect.Location = new System.Drawing.Point(257, 3);
            this.colourSelect.MaximumSize = new System.Drawing.Size(300, 320);
            this.colourSelect.MinimumSize = new System.Drawing.Size(300, 320);
            this.colourSelect.Name = "colourSelect";
            this.colourSelect.SelectedColour = System.Drawing.Color.Black;
            this.colourSelect.Size = new System.Drawing.Size(300, 320);
            this.colourSelect.TabIndex = 10;
            this.colourSelect.ColourChanged += new System.EventHandler(this.OnAnnotationPropertyColourChanged);
            // 
            // labelFillColour
            // 
            this.labelFillColour.Location = new System.Drawing.Point(3, 233);
            this.labelFillColour.Name = "labelFillColour";
            this.labelFillColour.Size = new System.Drawing.Size(121, 21);
            this.labelFillColour.TabIndex = 12;
            this.labelFillColour.Text = "Fill colour:";
            this.labelFillColour.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelFillColour
            // 
            this.panelFillColour.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelFillColour.Location = new System.Drawing.Point(130, 233);
            this.panelFillColour.Name = "panelFillColour";
            this.panelFillColour.Size = new System.Drawing.Size(21, 21);
            this.panelFillColour.TabIndex = 11;
            this.panelFillColour.Click += new System.EventHandler(this.OnAnnotationPropertySelectColourType);
            // 
            // checkBoxVertical
            // 
            this.checkBoxVertical.AutoSize = true;
            this.checkBoxVertical.Location = new System.Drawing.Point(130, 24);
            this.checkBoxVertical.Name = "checkBoxVertical";
            this.checkBoxVertical.Size = new System.Drawing.Size(61, 17);
            this.checkBoxVertical.TabIndex = 13;
            this.checkBoxVertical.Text = "Vertical";
            this.checkBoxVertical.UseVisualStyleBackColor = true;
            this.checkBoxVertical.CheckedChanged += new System.EventHandler(this.OnAnnotationPropertyVerticalChanged);
            // 
            // labelOpenEnded
            // 
            this.labelOpenEnded.Location = new System.Drawing.Point(3, 262);
            this.labelOpenEnded.Name = "labelOpenEnded";
            this.labelOpenEnded.Size = new System.Drawing.Size(97, 21);
            this.labelOpenEnded.TabIndex = 14;
            this.labelOpenEnded.Text = "Open ended:";
            this.labelOpenEnded.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelOpenEnded.Click += new System.EventHandler(this.OnOpenEndedLabelClick);
            // 
            // checkBoxOpenEnded
            // 
            this.checkBoxOpenEnded.AutoSize = true;
            this.checkBoxOpenEnded.Location = new System.Drawing.Point(106, 266);
            this.checkBoxOpenEnded.Name = "checkBoxOpenEnded";
            this.checkBoxOpenEnded.Size = new System.Drawing.Size(15, 14);
            this.checkBoxOpenEnded.TabIndex = 15;
            this.checkBoxOpenEnded.UseVisualStyleBackColor = true;
            this.checkBoxOpenEnded.Click += new System.EventHandler(this.OnOpenEndedClick);
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(0, 0);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(255, 20);
            this.textBoxName.TabIndex = 16;
            this.textBoxName.TextChanged += new System.EventHandler(this.OnAnnotationPropertyNameChanged);
            this.textBoxName.LostFocus += new System.EventHandler(this.OnAnnotationLostFocus);
            // 
            // checkBoxHasDatum
            // 
            this.checkBoxHasDatum.AutoSize = true;
            this.checkBoxHasDatum.Location = new System.Drawing.Point(227, 266);
            this.checkBoxHasDatum.Name = "checkBoxHasDatum";
            this.checkBoxHasDatum.Size = new System.Drawing.Size(15, 14);
            this.checkBoxHasDatum.TabIndex = 18;
            this.checkBoxHasDatum.UseVisualStyleBackColor = true;
            this.checkBoxHasDatum.CheckedChanged += new System.EventHandler(this.OnHasDatumChanged);
            // 
            // labelHasDatum
            // 
            this.labelHasDatum.Location = new System.Drawing.Point(124, 262);
            this.labelHasDatum.Name = "labelHasDatum";
            this.labelHasDatum.Size = new System.Drawing.Size(97, 21);
            this.labelHasDatum.TabIndex = 17;
            this.labelHasDatum.Text = "Has datum:";
            this.labelHasDatum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // checkBoxSolvent
            // 
            this.checkBoxSolvent.AutoSize = true;
            this.checkBoxSolvent.Location = new System.Drawing.Point(106, 286);
            this.checkBoxSolvent.Name = "checkBoxSolvent";
            this.checkBoxSolvent.Size = new System.Drawing.Size(15, 14);
            this.checkBoxSolvent.TabIndex = 20;
            this.checkBoxSolvent.UseVisualStyleBackColor = true;
            this.checkBoxSolvent.Click += new System.EventHandler(this.OnSolventClick);
            // 
            // labelSolvent
            // 
            this.labelSolvent.Location = new System.Drawing.Point(3, 282);
            this.labelSolvent.Name = "labelSolvent";
            this.labelSolvent.Size = new System.Drawing.Size(97, 21);
            this.labelSolvent.TabIndex = 19;
            this.labelSolvent.Text = "Solvent:";
            this.labelSolvent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelSolvent.Click += new System.EventHandler(this.OnSolventLabelClick);
            // 
            // AnnotationProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxSolvent);
            this.Controls.Add(this.labelSolvent);
            this.Controls.Add(this.checkBoxHasDatum);
            this.Controls.Add(this.labelHasDatum);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.checkBoxOpenEnded);
            this.Controls.Add(this.labelOpenEnded);
            this.Controls.Add(this.checkBoxVertical);
            this.Controls.Add(this.labelFillColour);
            this.Controls.Add(this.panelFillColour);
            this.Controls.Add(this.colourSelect);
            this.Controls.Add(this.buttonApplyAll);
            this.Controls.Add(this.buttonApplyMesh);
            this.Controls.Add(this.buttonPalette);
            this.Controls.Add(this.buttonProperties);
            this.Controls.Add(this.labelBorderColour);
            this.Controls.Add(this.panelColour);
            this.Controls.Add(this.labelBorderWidth);
            this.Controls.Add(this.numericUpDownLineWidth);
            this.Controls.Add(this.comboBoxBorderStyle);
            this.Controls.Add(this.labelBorderStyle);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.annFormat);
            this.Name = "AnnotationProperties";
            this.Size = new System.Drawing.Size(255, 370);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLineWidth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private AnnotationFormat annFormat;
        private System.Windows.Forms.Label labelText;
        private System.Windows.Forms.Label labelBorderStyle;
        private Norrato.TOFDS.UserInterface.General.ComboBoxLineStyle comboBoxBorderStyle;
        private System.Windows.Forms.NumericUpDown numericUpDownLineWidth;
        private System.Windows.Forms.Label labelBorderWidth;
        private System.Windows.Forms.Panel panelColour;
        private System.Windows.Forms.Label labelBorderColour;
        private System.Windows.Forms.Button buttonPalette;
        private System.Windows.Forms.Button buttonProperties;
        private System.Windows.Forms.Button buttonApplyMesh;
        private System.Windows.Forms.Button buttonApplyAll;
        private ColourSelect colourSelect;
        private System.Windows.Forms.Label labelFillColour;
        private System.Windows.Forms.Panel panelFillColour;
        private System.Windows.Forms.CheckBox checkBoxVertical;
        private System.Windows.Forms.Label labelOpenEnded;
        private System.Windows.Forms.CheckBox checkBoxOpenEnded;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.CheckBox checkBoxHasDatum;
        private System.Windows.Forms.Label labelHasDatum;
        private System.Windows.Forms.CheckBox checkBoxSolvent;
        private System.Windows.Forms.Label labelSolvent;
        private System.Windows.Forms.ToolTip toolTips;
    }
}
