namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	partial class ParameterDataEntry
	{
		private System.Windows.Forms.NumericUpDown numericUpDownIndent;
		private System.Windows.Forms.Label labelIndent;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonEnabledFormula;
		private System.Windows.Forms.Button buttonDependencyFormula;
		private System.Windows.Forms.TextBox textBoxEnabled;
		private System.Windows.Forms.TextBox textBoxDependency;
		private System.Windows.Forms.ComboBox comboBoxParamAlignWith;
		private System.Windows.Forms.ComboBox comboBoxParamAlignment;
		private System.Windows.Forms.Button buttonDeleteOption;
		private System.Windows.Forms.TextBox textBoxParamDefaultValue;
		private System.Windows.Forms.TextBox textBoxParamTooltip;
		private System.Windows.Forms.ComboBox comboBoxParamValueList;
		private System.Windows.Forms.TextBox textBoxParamValueRangeTo;
		private System.Windows.Forms.TextBox textBoxParamValueRangeFrom;
		private System.Windows.Forms.ComboBox comboBoxParamValueType;
		private System.Windows.Forms.ComboBox comboBoxParamType;
		private System.Windows.Forms.TextBox textBoxParamCaption;
		private System.Windows.Forms.TextBox textBoxParamName;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelEnabled;
		private System.Windows.Forms.Label labelDependency;
		private System.Windows.Forms.Label labelParamAlignment;
		private System.Windows.Forms.Label labelParamDefault;
		private System.Windows.Forms.Label labelParamToolTip;
		private System.Windows.Forms.Label labelParamRangeTo;
		private System.Windows.Forms.Label labelParamRangeFrom;
		private System.Windows.Forms.Label labelParamValues;
		private System.Windows.Forms.Label labelParamType;
		private System.Windows.Forms.Label labelParamCaption;
		private System.Windows.Forms.ToolTip toolTips;
		private System.Windows.Forms.Label labelParamName;
		private System.Windows.Forms.ComboBox comboBoxLockedUnlocked;
		private System.Windows.Forms.Label labelLockedUnlocked;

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
			this.buttonEnabledFormula = new System.Windows.Forms.Button();
			this.buttonDependencyFormula = new System.Windows.Forms.Button();
			this.textBoxEnabled = new System.Windows.Forms.TextBox();
			this.textBoxDependency = new System.Windows.Forms.TextBox();
			this.comboBoxParamAlignWith = new System.Windows.Forms.ComboBox();
			this.comboBoxParamAlignment = new System.Windows.Forms.ComboBox();
			this.buttonDeleteOption = new System.Windows.Forms.Button();
			this.textBoxParamDefaultValue = new System.Windows.Forms.TextBox();
			this.textBoxParamTooltip = new System.Windows.Forms.TextBox();
			this.comboBoxParamValueList = new System.Windows.Forms.ComboBox();
			this.textBoxParamValueRangeTo = new System.Windows.Forms.TextBox();
			this.textBoxParamValueRangeFrom = new System.Windows.Forms.TextBox();
			this.comboBoxParamValueType = new System.Windows.Forms.ComboBox();
			this.comboBoxParamType = new System.Windows.Forms.ComboBox();
			this.textBoxParamCaption = new System.Windows.Forms.TextBox();
			this.textBoxParamName = new System.Windows.Forms.TextBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelEnabled = new System.Windows.Forms.Label();
			this.labelDependency = new System.Windows.Forms.Label();
			this.labelParamAlignment = new System.Windows.Forms.Label();
			this.labelParamDefault = new System.Windows.Forms.Label();
			this.labelParamToolTip = new System.Windows.Forms.Label();
			this.labelParamRangeTo = new System.Windows.Forms.Label();
			this.labelParamRangeFrom = new System.Windows.Forms.Label();
			this.labelParamValues = new System.Windows.Forms.Label();
			this.labelParamType = new System.Windows.Forms.Label();
			this.labelParamCaption = new System.Windows.Forms.Label();
			this.labelParamName = new System.Windows.Forms.Label();
			this.toolTips = new System.Windows.Forms.ToolTip(this.components);
			this.comboBoxLockedUnlocked = new System.Windows.Forms.ComboBox();
			this.labelLockedUnlocked = new System.Windows.Forms.Label();
			this.numericUpDownIndent = new Norrato.TOFDS.UserInterface.NumericUpDownPrecision();
			this.labelIndent = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownIndent)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonEnabledFormula
			// 
			this.buttonEnabledFormula.Location = new System.Drawing.Point(395, 221);
			this.buttonEnabledFormula.Name = "buttonEnabledFormula";
			this.buttonEnabledFormula.Size = new System.Drawing.Size(32, 21);
			this.buttonEnabledFormula.TabIndex = 16;
			this.buttonEnabledFormula.Text = "f(x)";
			this.buttonEnabledFormula.Click += new System.EventHandler(this.OnEnabledFormulaClick);
			// 
			// buttonDependencyFormula
			// 
			this.buttonDependencyFormula.Location = new System.Drawing.Point(395, 193);
			this.buttonDependencyFormula.Name = "buttonDependencyFormula";
			this.buttonDependencyFormula.Size = new System.Drawing.Size(32, 21);
			this.buttonDependencyFormula.TabIndex = 14;
			this.buttonDependencyFormula.Text = "f(x)";
			this.buttonDependencyFormula.Click += new System.EventHandler(this.OnDependencyFormulaClick);
			// 
			// textBoxEnabled
			// 
			this.textBoxEnabled.Location = new System.Drawing.Point(104, 222);
			this.textBoxEnabled.Name = "textBoxEnabled";
			this.textBoxEnabled.Size = new System.Drawing.Size(285, 20);
			this.textBoxEnabled.TabIndex = 15;
			// 
			// textBoxDependency
			// 
			this.textBoxDependency.Location = new System.Drawing.Point(104, 194);
			this.textBoxDependency.Name = "textBoxDependency";
			this.textBoxDependency.Size = new System.Drawing.Size(285, 20);
			this.textBoxDependency.TabIndex = 13;
			// 
			// comboBoxParamAlignWith
			// 
			this.comboBoxParamAlignWith.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxParamAlignWith.Location = new System.Drawing.Point(264, 139);
			this.comboBoxParamAlignWith.Name = "comboBoxParamAlignWith";
			this.comboBoxParamAlignWith.Size = new System.Drawing.Size(163, 21);
			this.comboBoxParamAlignWith.TabIndex = 7;
			// 
			// comboBoxParamAlignment
			// 
			this.comboBoxParamAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxParamAlignment.Location = new System.Drawing.Point(104, 139);
			this.comboBoxParamAlignment.Name = "comboBoxParamAlignment";
			this.comboBoxParamAlignment.Size = new System.Drawing.Size(154, 21);
			this.comboBoxParamAlignment.TabIndex = 6;
			// 
			// buttonDeleteOption
			// 
			this.buttonDeleteOption.Location = new System.Drawing.Point(405, 166);
			this.buttonDeleteOption.Name = "buttonDeleteOption";
			this.buttonDeleteOption.Size = new System.Drawing.Size(22, 21);
			this.buttonDeleteOption.TabIndex = 12;
			this.buttonDeleteOption.Text = "X";
			this.buttonDeleteOption.Click += new System.EventHandler(this.OnDeleteOptionClick);
			// 
			// textBoxParamDefaultValue
			// 
			this.textBoxParamDefaultValue.Location = new System.Drawing.Point(104, 113);
			this.textBoxParamDefaultValue.Name = "textBoxParamDefaultValue";
			this.textBoxParamDefaultValue.Size = new System.Drawing.Size(323, 20);
			this.textBoxParamDefaultValue.TabIndex = 5;
			this.textBoxParamDefaultValue.TextChanged += new System.EventHandler(this.OnParamDefaultValueChanged);
			// 
			// textBoxParamTooltip
			// 
			this.textBoxParamTooltip.Location = new System.Drawing.Point(104, 60);
			this.textBoxParamTooltip.Name = "textBoxParamTooltip";
			this.textBoxParamTooltip.Size = new System.Drawing.Size(323, 20);
			this.textBoxParamTooltip.TabIndex = 3;
			// 
			// comboBoxParamValueList
			// 
			this.comboBoxParamValueList.Location = new System.Drawing.Point(207, 166);
			this.comboBoxParamValueList.Name = "comboBoxParamValueList";
			this.comboBoxParamValueList.Size = new System.Drawing.Size(193, 21);
			this.comboBoxParamValueList.TabIndex = 9;
			this.comboBoxParamValueList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnParamValueListKeyDown);
			// 
			// textBoxParamValueRangeTo
			// 
			this.textBoxParamValueRangeTo.Location = new System.Drawing.Point(349, 166);
			this.textBoxParamValueRangeTo.Name = "textBoxParamValueRangeTo";
			this.textBoxParamValueRangeTo.Size = new System.Drawing.Size(78, 20);
			this.textBoxParamValueRangeTo.TabIndex = 11;
			// 
			// textBoxParamValueRangeFrom
			// 
			this.textBoxParamValueRangeFrom.Location = new System.Drawing.Point(243, 166);
			this.textBoxParamValueRangeFrom.Name = "textBoxParamValueRangeFrom";
			this.textBoxParamValueRangeFrom.Size = new System.Drawing.Size(78, 20);
			this.textBoxParamValueRangeFrom.TabIndex = 10;
			// 
			// comboBoxParamValueType
			// 
			this.comboBoxParamValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxParamValueType.Location = new System.Drawing.Point(104, 166);
			this.comboBoxParamValueType.Name = "comboBoxParamValueType";
			this.comboBoxParamValueType.Size = new System.Drawing.Size(97, 21);
			this.comboBoxParamValueType.TabIndex = 8;
			this.comboBoxParamValueType.SelectedIndexChanged += new System.EventHandler(this.OnParamValueTypeSelected);
			// 
			// comboBoxParamType
			// 
			this.comboBoxParamType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxParamType.Location = new System.Drawing.Point(104, 86);
			this.comboBoxParamType.Name = "comboBoxParamType";
			this.comboBoxParamType.Size = new System.Drawing.Size(323, 21);
			this.comboBoxParamType.TabIndex = 4;
			this.comboBoxParamType.SelectedIndexChanged += new System.EventHandler(this.OnParamTypeSelected);
			// 
			// textBoxParamCaption
			// 
			this.textBoxParamCaption.Location = new System.Drawing.Point(104, 34);
			this.textBoxParamCaption.Name = "textBoxParamCaption";
			this.textBoxParamCaption.Size = new System.Drawing.Size(323, 20);
			this.textBoxParamCaption.TabIndex = 2;
			// 
			// textBoxParamName
			// 
			this.textBoxParamName.Location = new System.Drawing.Point(104, 8);
			this.textBoxParamName.Name = "textBoxParamName";
			this.textBoxParamName.Size = new System.Drawing.Size(323, 20);
			this.textBoxParamName.TabIndex = 1;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(346, 283);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(81, 23);
			this.buttonCancel.TabIndex = 18;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(259, 283);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(81, 23);
			this.buttonOK.TabIndex = 17;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.OnOKClick);
			// 
			// labelEnabled
			// 
			this.labelEnabled.Location = new System.Drawing.Point(1, 225);
			this.labelEnabled.Name = "labelEnabled";
			this.labelEnabled.Size = new System.Drawing.Size(97, 17);
			this.labelEnabled.TabIndex = 22;
			this.labelEnabled.Text = "Enabled";
			// 
			// labelDependency
			// 
			this.labelDependency.Location = new System.Drawing.Point(1, 197);
			this.labelDependency.Name = "labelDependency";
			this.labelDependency.Size = new System.Drawing.Size(97, 17);
			this.labelDependency.TabIndex = 22;
			this.labelDependency.Text = "Dependency";
			// 
			// labelParamAlignment
			// 
			this.labelParamAlignment.Location = new System.Drawing.Point(1, 142);
			this.labelParamAlignment.Name = "labelParamAlignment";
			this.labelParamAlignment.Size = new System.Drawing.Size(97, 17);
			this.labelParamAlignment.TabIndex = 20;
			this.labelParamAlignment.Text = "Alignment";
			// 
			// labelParamDefault
			// 
			this.labelParamDefault.Location = new System.Drawing.Point(1, 116);
			this.labelParamDefault.Name = "labelParamDefault";
			this.labelParamDefault.Size = new System.Drawing.Size(97, 17);
			this.labelParamDefault.TabIndex = 19;
			this.labelParamDefault.Text = "Default Value";
			// 
			// labelParamToolTip
			// 
			this.labelParamToolTip.Location = new System.Drawing.Point(1, 63);
			this.labelParamToolTip.Name = "labelParamToolTip";
			this.labelParamToolTip.Size = new System.Drawing.Size(97, 17);
			this.labelParamToolTip.TabIndex = 17;
			this.labelParamToolTip.Text = "Tooltip";
			// 
			// labelParamRangeTo
			// 
			this.labelParamRangeTo.Location = new System.Drawing.Point(327, 169);
			this.labelParamRangeTo.Name = "labelParamRangeTo";
			this.labelParamRangeTo.Size = new System.Drawing.Size(16, 17);
			this.labelParamRangeTo.TabIndex = 31;
			this.labelParamRangeTo.Text = "to";
			// 
			// labelParamRangeFrom
			// 
			this.labelParamRangeFrom.Location = new System.Drawing.Point(207, 169);
			this.labelParamRangeFrom.Name = "labelParamRangeFrom";
			this.labelParamRangeFrom.Size = new System.Drawing.Size(30, 17);
			this.labelParamRangeFrom.TabIndex = 32;
			this.labelParamRangeFrom.Text = "From";
			// 
			// labelParamValues
			// 
			this.labelParamValues.Location = new System.Drawing.Point(1, 169);
			this.labelParamValues.Name = "labelParamValues";
			this.labelParamValues.Size = new System.Drawing.Size(97, 17);
			this.labelParamValues.TabIndex = 21;
			this.labelParamValues.Text = "Values";
			// 
			// labelParamType
			// 
			this.labelParamType.Location = new System.Drawing.Point(1, 89);
			this.labelParamType.Name = "labelParamType";
			this.labelParamType.Size = new System.Drawing.Size(96, 17);
			this.labelParamType.TabIndex = 18;
			this.labelParamType.Text = "Type";
			// 
			// labelParamCaption
			// 
			this.labelParamCaption.Location = new System.Drawing.Point(1, 37);
			this.labelParamCaption.Name = "labelParamCaption";
			this.labelParamCaption.Size = new System.Drawing.Size(97, 17);
			this.labelParamCaption.TabIndex = 16;
			this.labelParamCaption.Text = "Caption";
			// 
			// labelParamName
			// 
			this.labelParamName.Location = new System.Drawing.Point(1, 11);
			this.labelParamName.Name = "labelParamName";
			this.labelParamName.Size = new System.Drawing.Size(97, 17);
			this.labelParamName.TabIndex = 15;
			this.labelParamName.Text = "Name";
			// 
			// comboBoxLockedUnlocked
			// 
			this.comboBoxLockedUnlocked.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLockedUnlocked.Location = new System.Drawing.Point(104, 249);
			this.comboBoxLockedUnlocked.Name = "comboBoxLockedUnlocked";
			this.comboBoxLockedUnlocked.Size = new System.Drawing.Size(154, 21);
			this.comboBoxLockedUnlocked.TabIndex = 33;
			// 
			// labelLockedUnlocked
			// 
			this.labelLockedUnlocked.Location = new System.Drawing.Point(1, 252);
			this.labelLockedUnlocked.Name = "labelLockedUnlocked";
			this.labelLockedUnlocked.Size = new System.Drawing.Size(97, 17);
			this.labelLockedUnlocked.TabIndex = 34;
			this.labelLockedUnlocked.Text = "Lock Status";
			// 
			// numericUpDownIndent
			// 
			this.numericUpDownIndent.Location = new System.Drawing.Point(395, 250);
			this.numericUpDownIndent.Maximum = new decimal(new int[] { 9, 0, 0, 0 });
			this.numericUpDownIndent.Name = "numericUpDownIndent";
			this.numericUpDownIndent.Size = new System.Drawing.Size(32, 20);
			this.numericUpDownIndent.TabIndex = 35;
			this.numericUpDownIndent.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelIndent
			// 
			this.labelIndent.Location = new System.Drawing.Point(292, 250);
			this.labelIndent.Name = "labelIndent";
			this.labelIndent.Size = new System.Drawing.Size(97, 17);
			this.labelIndent.TabIndex = 36;
			this.labelIndent.Text = "Indent";
			this.labelIndent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ParameterDataEntry
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(439, 315);
			this.ControlBox = false;
			this.Controls.Add(this.labelIndent);
			this.Controls.Add(this.numericUpDownIndent);
			this.Controls.Add(this.labelLockedUnlocked);
			this.Controls.Add(this.comboBoxLockedUnlocked);
			this.Controls.Add(this.buttonEnabledFormula);
			this.Controls.Add(this.textBoxEnabled);
			this.Controls.Add(this.buttonDependencyFormula);
			this.Controls.Add(this.textBoxDependency);
			this.Controls.Add(this.comboBoxParamAlignWith);
			this.Controls.Add(this.comboBoxParamAlignment);
			this.Controls.Add(this.buttonDeleteOption);
			this.Controls.Add(this.textBoxParamDefaultValue);
			this.Controls.Add(this.textBoxParamTooltip);
			this.Controls.Add(this.comboBoxParamValueList);
			this.Controls.Add(this.textBoxParamValueRangeTo);
			this.Controls.Add(this.textBoxParamValueRangeFrom);
			this.Controls.Add(this.comboBoxParamValueType);
			this.Controls.Add(this.comboBoxParamType);
			this.Controls.Add(this.textBoxParamCaption);
			this.Controls.Add(this.textBoxParamName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelEnabled);
			this.Controls.Add(this.labelDependency);
			this.Controls.Add(this.labelParamAlignment);
			this.Controls.Add(this.labelParamDefault);
			this.Controls.Add(this.labelParamToolTip);
			this.Controls.Add(this.labelParamRangeTo);
			this.Controls.Add(this.labelParamRangeFrom);
			this.Controls.Add(this.labelParamValues);
			this.Controls.Add(this.labelParamType);
			this.Controls.Add(this.labelParamCaption);
			this.Controls.Add(this.labelParamName);
			this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ParameterDataEntry";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Parameter Definition";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownIndent)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
