using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
	partial class InteropDialog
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


		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxDLLName = new TextBox();
			this.label1 = new Label();
			this.buttonOpenDLL = new Button();
			this.label2 = new Label();
			this.label3 = new Label();
			this.textBoxSourceChromatogram = new TextBox();
			this.buttonOpenSource = new Button();
			this.radioButtonSampleIsRaw = new RadioButton();
			this.radioButtonSampleIsMass = new RadioButton();
			this.radioButtonSampleIsTime = new RadioButton();
			this.label4 = new Label();
			this.dataGridViewParameters = new DataGridView();
			this.ColumnType = new DataGridViewComboBoxColumn();
			this.ColumnValue = new DataGridViewTextBoxColumn();
			this.label5 = new Label();
			this.buttonExecute = new Button();
			this.buttonCancel = new Button();
			this.comboBoxFnNames = new ComboBox();
			this.labelPrototypeLabel = new Label();
			this.labelPrototype = new Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).BeginInit();
			this.SuspendLayout();


			// 
			// textBoxDLLName
			// 
			this.textBoxDLLName.Location = new System.Drawing.Point(78, 12);
			this.textBoxDLLName.Name = "textBoxDLLName";
			this.textBoxDLLName.Size = new System.Drawing.Size(487, 20);
			this.textBoxDLLName.TabIndex = 0;
			this.textBoxDLLName.TextChanged += new System.EventHandler(this.OnDLLNameChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.AutoSize = true;
			this.label1.Size = new System.Drawing.Size(27, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "DLL";
			// 
			// buttonOpenDLL
			// 
			this.buttonOpenDLL.Location = new System.Drawing.Point(571, 12);
			this.buttonOpenDLL.Name = "buttonOpenDLL";
			this.buttonOpenDLL.Size = new System.Drawing.Size(25, 20);
			this.buttonOpenDLL.TabIndex = 2;
			this.buttonOpenDLL.Text = "...";
			this.buttonOpenDLL.UseVisualStyleBackColor = true;
			this.buttonOpenDLL.Click += new System.EventHandler(this.OnOpenDLLClick);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 41);
			this.label2.Name = "label2";
			this.label2.AutoSize = true;
			this.label2.Size = new System.Drawing.Size(48, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Function";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 67);
			this.label3.Name = "label3";
			this.label3.AutoSize = true;
			this.label3.Size = new System.Drawing.Size(41, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Source";
			// 
			// textBoxSourceChromatogram
			// 
			this.textBoxSourceChromatogram.Location = new System.Drawing.Point(78, 64);
			this.textBoxSourceChromatogram.Name = "textBoxSourceChromatogram";
			this.textBoxSourceChromatogram.Size = new System.Drawing.Size(487, 20);
			this.textBoxSourceChromatogram.TabIndex = 5;
			// 
			// buttonOpenSource
			// 
			this.buttonOpenSource.Location = new System.Drawing.Point(571, 64);
			this.buttonOpenSource.Name = "buttonOpenSource";
			this.buttonOpenSource.Size = new System.Drawing.Size(25, 20);
			this.buttonOpenSource.TabIndex = 7;
			this.buttonOpenSource.Text = "...";
			this.buttonOpenSource.UseVisualStyleBackColor = true;
			this.buttonOpenSource.Click += new System.EventHandler(this.OnOpenSourceClick);
			// 
			// radioButtonSampleIsRaw
			// 
			this.radioButtonSampleIsRaw.AutoSize = true;
			this.radioButtonSampleIsRaw.Enabled = false;
			this.radioButtonSampleIsRaw.Location = new System.Drawing.Point(78, 90);
			this.radioButtonSampleIsRaw.Name = "radioButtonSampleIsRaw";
			this.radioButtonSampleIsRaw.Size = new System.Drawing.Size(47, 17);
			this.radioButtonSampleIsRaw.TabIndex = 8;
			this.radioButtonSampleIsRaw.TabStop = true;
			this.radioButtonSampleIsRaw.Text = "Raw";
			this.radioButtonSampleIsRaw.UseVisualStyleBackColor = true;
			this.radioButtonSampleIsRaw.Visible = false;
			// 
			// radioButtonSampleIsMass
			// 
			this.radioButtonSampleIsMass.AutoSize = true;
			this.radioButtonSampleIsMass.Checked = true;
			this.radioButtonSampleIsMass.Enabled = false;
			this.radioButtonSampleIsMass.Location = new System.Drawing.Point(183, 90);
			this.radioButtonSampleIsMass.Name = "radioButtonSampleIsMass";
			this.radioButtonSampleIsMass.Size = new System.Drawing.Size(50, 17);
			this.radioButtonSampleIsMass.TabIndex = 8;
			this.radioButtonSampleIsMass.TabStop = true;
			this.radioButtonSampleIsMass.Text = "Mass";
			this.radioButtonSampleIsMass.UseVisualStyleBackColor = true;
			this.radioButtonSampleIsMass.Visible = false;
			// 
			// radioButtonSampleIsTime
			// 
			this.radioButtonSampleIsTime.AutoSize = true;
			this.radioButtonSampleIsTime.Enabled = false;
			this.radioButtonSampleIsTime.Location = new System.Drawing.Point(285, 90);
			this.radioButtonSampleIsTime.Name = "radioButtonSampleIsTime";
			this.radioButtonSampleIsTime.Size = new System.Drawing.Size(48, 17);
			this.radioButtonSampleIsTime.TabIndex = 8;
			this.radioButtonSampleIsTime.TabStop = true;
			this.radioButtonSampleIsTime.Text = "Time";
			this.radioButtonSampleIsTime.UseVisualStyleBackColor = true;
			this.radioButtonSampleIsTime.Visible = false;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 92);
			this.label4.Name = "label4";
			this.label4.AutoSize = true;
			this.label4.Size = new System.Drawing.Size(53, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Sample Is";
			this.label4.Visible = false;
			// 
			// dataGridViewParameters
			// 
			this.dataGridViewParameters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewParameters.Columns.AddRange(new DataGridViewColumn[] 
			{
				this.ColumnType,
				this.ColumnValue
			});
			this.dataGridViewParameters.Location = new System.Drawing.Point(78, 113);
			this.dataGridViewParameters.Name = "dataGridViewParameters";
			this.dataGridViewParameters.Size = new System.Drawing.Size(487, 85);
			this.dataGridViewParameters.TabIndex = 9;
			this.dataGridViewParameters.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.OnParametersRowsAdded);
			this.dataGridViewParameters.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.OnParametersRowsRemoved);
			// 
			// ColumnType
			// 
			this.ColumnType.HeaderText = "Type";
			this.ColumnType.Items.AddRange(new object[]
			{
				"Boolean",
				"Byte",
				"Double",
				"Int16",
				"Int32",
				"Int64",
				"String"
			});
			this.ColumnType.Name = "ColumnType";
			// 
			// ColumnValue
			// 
			this.ColumnValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnValue.HeaderText = "Value";
			this.ColumnValue.Name = "ColumnValue";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(12, 119);
			this.label5.Name = "label5";
			this.label5.AutoSize = true;
			this.label5.Size = new System.Drawing.Size(60, 13);
			this.label5.TabIndex = 6;
			this.label5.Text = "Parameters";
			// 
			// buttonExecute
			// 
			this.buttonExecute.Location = new System.Drawing.Point(78, 233);
			this.buttonExecute.Name = "buttonExecute";
			this.buttonExecute.Size = new System.Drawing.Size(75, 23);
			this.buttonExecute.TabIndex = 10;
			this.buttonExecute.Text = "Execute";
			this.buttonExecute.UseVisualStyleBackColor = true;
			this.buttonExecute.Click += new System.EventHandler(this.OnExecuteClick);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(490, 233);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 11;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// comboBoxFnNames
			// 
			this.comboBoxFnNames.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxFnNames.Enabled = false;
			this.comboBoxFnNames.FormattingEnabled = true;
			this.comboBoxFnNames.Location = new System.Drawing.Point(78, 38);
			this.comboBoxFnNames.Name = "comboBoxFnNames";
			this.comboBoxFnNames.Size = new System.Drawing.Size(487, 21);
			this.comboBoxFnNames.TabIndex = 12;
			this.comboBoxFnNames.TextChanged += new System.EventHandler(this.OnFnNamesTextChanged);
			// 
			// labelPrototypeLabel
			// 
			this.labelPrototypeLabel.Location = new System.Drawing.Point(12, 210);
			this.labelPrototypeLabel.Name = "labelPrototypeLabel";
			this.labelPrototypeLabel.AutoSize = true;
			this.labelPrototypeLabel.Size = new System.Drawing.Size(52, 13);
			this.labelPrototypeLabel.TabIndex = 6;
			this.labelPrototypeLabel.Text = "Prototype";
			// 
			// labelPrototype
			// 
			this.labelPrototype.Location = new System.Drawing.Point(75, 210);
			this.labelPrototype.Name = "labelPrototype";
			this.labelPrototype.AutoSize = true;
			this.labelPrototype.Size = new System.Drawing.Size(0, 13);
			this.labelPrototype.TabIndex = 6;
			// 
			// InteropDialog
			// 
			this.AcceptButton = this.buttonExecute;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(602, 268);
			this.Controls.Add(this.comboBoxFnNames);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonExecute);
			this.Controls.Add(this.dataGridViewParameters);
			this.Controls.Add(this.radioButtonSampleIsTime);
			this.Controls.Add(this.radioButtonSampleIsMass);
			this.Controls.Add(this.radioButtonSampleIsRaw);
			this.Controls.Add(this.buttonOpenSource);
			this.Controls.Add(this.labelPrototype);
			this.Controls.Add(this.labelPrototypeLabel);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxSourceChromatogram);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonOpenDLL);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxDLLName);
			this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InteropDialog";
			this.Text = "DLL Function Harness";
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private TextBox textBoxDLLName;
		private Label label1;
		private Button buttonOpenDLL;
		private Label label2;
		private Label label3;
		private TextBox textBoxSourceChromatogram;
		private Button buttonOpenSource;
		private RadioButton radioButtonSampleIsRaw;
		private RadioButton radioButtonSampleIsMass;
		private RadioButton radioButtonSampleIsTime;
		private Label label4;
		private DataGridView dataGridViewParameters;
		private Label label5;
		private Button buttonExecute;
		private Button buttonCancel;
		private ComboBox comboBoxFnNames;
		private DataGridViewComboBoxColumn ColumnType;
		private DataGridViewTextBoxColumn ColumnValue;
		private Label labelPrototypeLabel;
		private Label labelPrototype;

		#endregion
	}
}
