namespace Norrato.TOFDS.UserInterface
{
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;

    partial class AnnotationFormat
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnnotationFormat));
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButtonAlignRight = new System.Windows.Forms.RadioButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.radioButtonAlignCentre = new System.Windows.Forms.RadioButton();
            this.radioButtonAlignLeft = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonMacroAlignRight = new System.Windows.Forms.RadioButton();
            this.radioButtonMacroAlignLeft = new System.Windows.Forms.RadioButton();
            this.comboBoxMacroFormat = new System.Windows.Forms.ComboBox();
            this.comboBoxValueType = new System.Windows.Forms.ComboBox();
            this.comboBoxMacro = new System.Windows.Forms.ComboBox();
            this.richTextBoxModel = new System.Windows.Forms.RichTextBox();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            panel2.Controls.Add(this.radioButtonAlignRight);
            panel2.Controls.Add(this.radioButtonAlignCentre);
            panel2.Controls.Add(this.radioButtonAlignLeft);
            panel2.Location = new System.Drawing.Point(145, 27);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(69, 23);
            panel2.TabIndex = 11;
            // 
            // radioButtonAlignRight
            // 
            this.radioButtonAlignRight.Appearance = System.Windows.Forms.Appearance.Button;
            // The buttons take their images by index: Mono paints a button's list image only from
            // ImageIndex (by ImageKey it finds none and throws).
            this.radioButtonAlignRight.ImageIndex = 4; // RightAlign.bmp
            this.radioButtonAlignRight.ImageList = this.imageList;
            this.radioButtonAlignRight.Location = new System.Drawing.Point(46, 0);
            this.radioButtonAlignRight.Name = "radioButtonAlignRight";
            this.radioButtonAlignRight.Size = new System.Drawing.Size(23, 23);
            this.radioButtonAlignRight.TabIndex = 5;
            this.radioButtonAlignRight.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonAlignRight.UseVisualStyleBackColor = true;
            this.radioButtonAlignRight.CheckedChanged += new System.EventHandler(this.OnAlignChanged);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList.Images.SetKeyName(0, "NumericAlignLeft.bmp");
            this.imageList.Images.SetKeyName(1, "NumericAlignRight.bmp");
            this.imageList.Images.SetKeyName(2, "LeftAlign.bmp");
            this.imageList.Images.SetKeyName(3, "CentreAlign.bmp");
            this.imageList.Images.SetKeyName(4, "RightAlign.bmp");
            // 
            // radioButtonAlignCentre
            // 
            this.radioButtonAlignCentre.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonAlignCentre.ImageIndex = 3; // CentreAlign.bmp
            this.radioButtonAlignCentre.ImageList = this.imageList;
            this.radioButtonAlignCentre.Location = new System.Drawing.Point(23, 0);
            this.radioButtonAlignCentre.Name = "radioButtonAlignCentre";
            this.radioButtonAlignCentre.Size = new System.Drawing.Size(23, 23);
            this.radioButtonAlignCentre.TabIndex = 5;
            this.radioButtonAlignCentre.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonAlignCentre.UseVisualStyleBackColor = true;
            this.radioButtonAlignCentre.CheckedChanged += new System.EventHandler(this.OnAlignChanged);
            // 
            // radioButtonAlignLeft
            // 
            this.radioButtonAlignLeft.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonAlignLeft.Checked = true;
            this.radioButtonAlignLeft.ImageIndex = 2; // LeftAlign.bmp
            this.radioButtonAlignLeft.ImageList = this.imageList;
            this.radioButtonAlignLeft.Location = new System.Drawing.Point(0, 0);
            this.radioButtonAlignLeft.Name = "radioButtonAlignLeft";
            this.radioButtonAlignLeft.Size = new System.Drawing.Size(23, 23);
            this.radioButtonAlignLeft.TabIndex = 5;
            this.radioButtonAlignLeft.TabStop = true;
            this.radioButtonAlignLeft.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonAlignLeft.UseVisualStyleBackColor = true;
            this.radioButtonAlignLeft.CheckedChanged += new System.EventHandler(this.OnAlignChanged);
            // 
            // panel1
            // 
            panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            panel1.Controls.Add(this.radioButtonMacroAlignRight);
            panel1.Controls.Add(this.radioButtonMacroAlignLeft);
            panel1.Location = new System.Drawing.Point(93, 27);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(46, 23);
            panel1.TabIndex = 12;
            // 
            // radioButtonMacroAlignRight
            // 
            this.radioButtonMacroAlignRight.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonMacroAlignRight.ImageIndex = 1; // NumericAlignRight.bmp
            this.radioButtonMacroAlignRight.ImageList = this.imageList;
            this.radioButtonMacroAlignRight.Location = new System.Drawing.Point(23, 0);
            this.radioButtonMacroAlignRight.Name = "radioButtonMacroAlignRight";
            this.radioButtonMacroAlignRight.Size = new System.Drawing.Size(23, 23);
            this.radioButtonMacroAlignRight.TabIndex = 5;
            this.radioButtonMacroAlignRight.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonMacroAlignRight.UseVisualStyleBackColor = true;
            this.radioButtonMacroAlignRight.CheckedChanged += new System.EventHandler(this.OnMacroAlignChanged);
            // 
            // radioButtonMacroAlignLeft
            // 
            this.radioButtonMacroAlignLeft.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonMacroAlignLeft.Checked = true;
            this.radioButtonMacroAlignLeft.ImageIndex = 0; // NumericAlignLeft.bmp
            this.radioButtonMacroAlignLeft.ImageList = this.imageList;
            this.radioButtonMacroAlignLeft.Location = new System.Drawing.Point(0, 0);
            this.radioButtonMacroAlignLeft.Name = "radioButtonMacroAlignLeft";
            this.radioButtonMacroAlignLeft.Size = new System.Drawing.Size(23, 23);
            this.radioButtonMacroAlignLeft.TabIndex = 5;
            this.radioButtonMacroAlignLeft.TabStop = true;
            this.radioButtonMacroAlignLeft.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonMacroAlignLeft.UseVisualStyleBackColor = true;
            this.radioButtonMacroAlignLeft.CheckedChanged += new System.EventHandler(this.OnMacroAlignChanged);
            // 
            // comboBoxMacroFormat
            // 
            this.comboBoxMacroFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxMacroFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMacroFormat.FormattingEnabled = true;
            this.comboBoxMacroFormat.Items.AddRange(new object[] {
            "0",
            "0.0",
            "0.00",
            "0.000",
            "0.0000",
            "0.00000",
            "0.000000"});
            this.comboBoxMacroFormat.Location = new System.Drawing.Point(1, 29);
            this.comboBoxMacroFormat.Name = "comboBoxMacroFormat";
            this.comboBoxMacroFormat.Size = new System.Drawing.Size(86, 21);
            this.comboBoxMacroFormat.TabIndex = 10;
            // 
            // comboBoxValueType
            // 
            this.comboBoxValueType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxValueType.FormattingEnabled = true;
            this.comboBoxValueType.Items.AddRange(new object[] {
            "Absolute",
            "Relative",
            "Percentage"});
            this.comboBoxValueType.Location = new System.Drawing.Point(135, 3);
            this.comboBoxValueType.Name = "comboBoxValueType";
            this.comboBoxValueType.Size = new System.Drawing.Size(79, 21);
            this.comboBoxValueType.TabIndex = 8;
            // 
            // comboBoxMacro
            // 
            this.comboBoxMacro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxMacro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMacro.FormattingEnabled = true;
            this.comboBoxMacro.Items.AddRange(new object[] {
            "{PeakArea}",
            "{PeakWidth}",
            "{PeakHeight}",
            "{CompoundName}",
            "{RT}"});
            this.comboBoxMacro.Location = new System.Drawing.Point(1, 3);
            this.comboBoxMacro.Name = "comboBoxMacro";
            this.comboBoxMacro.Size = new System.Drawing.Size(128, 21);
            this.comboBoxMacro.TabIndex = 9;
            // 
            // richTextBoxModel
            // 
            this.richTextBoxModel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxModel.Location = new System.Drawing.Point(1, 56);
            this.richTextBoxModel.Name = "richTextBoxModel";
            this.richTextBoxModel.Size = new System.Drawing.Size(213, 120);
            this.richTextBoxModel.TabIndex = 7;
            this.richTextBoxModel.Text = "";
            this.richTextBoxModel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            this.richTextBoxModel.SelectionChanged += new System.EventHandler(this.OnSelectionChanged);
            this.richTextBoxModel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.richTextBoxModel.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            this.richTextBoxModel.LostFocus += new System.EventHandler(this.OnAnnotationLostFocus);
            // 
            // AnnotationFormat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(panel2);
            this.Controls.Add(panel1);
            this.Controls.Add(this.comboBoxMacroFormat);
            this.Controls.Add(this.comboBoxValueType);
            this.Controls.Add(this.comboBoxMacro);
            this.Controls.Add(this.richTextBoxModel);
            this.Name = "AnnotationFormat";
            this.Size = new System.Drawing.Size(215, 178);
            panel2.ResumeLayout(false);
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Panel panel2;
        private RadioButton radioButtonAlignRight;
        private RadioButton radioButtonAlignCentre;
        private RadioButton radioButtonAlignLeft;
        private Panel panel1;
        private RadioButton radioButtonMacroAlignRight;
        private RadioButton radioButtonMacroAlignLeft;
        private ComboBox comboBoxMacroFormat;
        private ComboBox comboBoxValueType;
        private ComboBox comboBoxMacro;
        private RichTextBox richTextBoxModel;
        private ImageList imageList;
    }
}
