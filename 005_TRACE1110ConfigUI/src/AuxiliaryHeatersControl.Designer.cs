namespace TRACE1110ConfigUI
{
	partial class AuxiliaryHeatersControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuxiliaryHeatersControl));
			this.labelName1 = new System.Windows.Forms.Label();
			this.labelType1 = new System.Windows.Forms.Label();
			this.textBoxName2 = new System.Windows.Forms.TextBox();
			this.labelHeater2 = new System.Windows.Forms.Label();
			this.comboBoxHeater2 = new System.Windows.Forms.ComboBox();
			this.labelHeater1 = new System.Windows.Forms.Label();
			this.comboBoxHeater1 = new System.Windows.Forms.ComboBox();
			this.labelMinimumTemperature = new System.Windows.Forms.Label();
			this.upDownMinTemp1 = new System.Windows.Forms.NumericUpDown();
			this.labelMaximumTemperature = new System.Windows.Forms.Label();
			this.upDownMaxTemp1 = new System.Windows.Forms.NumericUpDown();
			this.upDownMinTemp2 = new System.Windows.Forms.NumericUpDown();
			this.upDownMaxTemp2 = new System.Windows.Forms.NumericUpDown();
			this.textBoxName1 = new System.Windows.Forms.TextBox();
			this.labelRange1 = new System.Windows.Forms.Label();
			this.labelRange2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.upDownMinTemp1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownMaxTemp1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownMinTemp2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownMaxTemp2)).BeginInit();
			this.SuspendLayout();
			// 
			// labelName1
			// 
			resources.ApplyResources(this.labelName1, "labelName1");
			this.labelName1.Name = "labelName1";
			// 
			// labelType1
			// 
			resources.ApplyResources(this.labelType1, "labelType1");
			this.labelType1.Name = "labelType1";
			// 
			// textBoxName2
			// 
			resources.ApplyResources(this.textBoxName2, "textBoxName2");
			this.textBoxName2.Name = "textBoxName2";
			// 
			// labelHeater2
			// 
			resources.ApplyResources(this.labelHeater2, "labelHeater2");
			this.labelHeater2.Name = "labelHeater2";
			// 
			// comboBoxHeater2
			// 
			this.comboBoxHeater2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHeater2.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxHeater2, "comboBoxHeater2");
			this.comboBoxHeater2.Name = "comboBoxHeater2";
			// 
			// labelHeater1
			// 
			resources.ApplyResources(this.labelHeater1, "labelHeater1");
			this.labelHeater1.Name = "labelHeater1";
			// 
			// comboBoxHeater1
			// 
			this.comboBoxHeater1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHeater1.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxHeater1, "comboBoxHeater1");
			this.comboBoxHeater1.Name = "comboBoxHeater1";
			// 
			// labelMinimumTemperature
			// 
			resources.ApplyResources(this.labelMinimumTemperature, "labelMinimumTemperature");
			this.labelMinimumTemperature.Name = "labelMinimumTemperature";
			// 
			// upDownMinTemp1
			// 
			resources.ApplyResources(this.upDownMinTemp1, "upDownMinTemp1");
			this.upDownMinTemp1.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.upDownMinTemp1.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.upDownMinTemp1.Name = "upDownMinTemp1";
			// 
			// labelMaximumTemperature
			// 
			resources.ApplyResources(this.labelMaximumTemperature, "labelMaximumTemperature");
			this.labelMaximumTemperature.Name = "labelMaximumTemperature";
			// 
			// upDownMaxTemp1
			// 
			resources.ApplyResources(this.upDownMaxTemp1, "upDownMaxTemp1");
			this.upDownMaxTemp1.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.upDownMaxTemp1.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.upDownMaxTemp1.Name = "upDownMaxTemp1";
			// 
			// upDownMinTemp2
			// 
			resources.ApplyResources(this.upDownMinTemp2, "upDownMinTemp2");
			this.upDownMinTemp2.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.upDownMinTemp2.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.upDownMinTemp2.Name = "upDownMinTemp2";
			// 
			// upDownMaxTemp2
			// 
			resources.ApplyResources(this.upDownMaxTemp2, "upDownMaxTemp2");
			this.upDownMaxTemp2.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.upDownMaxTemp2.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.upDownMaxTemp2.Name = "upDownMaxTemp2";
			// 
			// textBoxName1
			// 
			resources.ApplyResources(this.textBoxName1, "textBoxName1");
			this.textBoxName1.Name = "textBoxName1";
			// 
			// labelRange1
			// 
			resources.ApplyResources(this.labelRange1, "labelRange1");
			this.labelRange1.Name = "labelRange1";
			// 
			// labelRange2
			// 
			resources.ApplyResources(this.labelRange2, "labelRange2");
			this.labelRange2.Name = "labelRange2";
			// 
			// AuxiliaryHeatersControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelRange2);
			this.Controls.Add(this.labelRange1);
			this.Controls.Add(this.upDownMinTemp2);
			this.Controls.Add(this.upDownMaxTemp2);
			this.Controls.Add(this.labelMinimumTemperature);
			this.Controls.Add(this.upDownMinTemp1);
			this.Controls.Add(this.labelMaximumTemperature);
			this.Controls.Add(this.upDownMaxTemp1);
			this.Controls.Add(this.textBoxName2);
			this.Controls.Add(this.labelName1);
			this.Controls.Add(this.textBoxName1);
			this.Controls.Add(this.labelType1);
			this.Controls.Add(this.comboBoxHeater1);
			this.Controls.Add(this.labelHeater1);
			this.Controls.Add(this.comboBoxHeater2);
			this.Controls.Add(this.labelHeater2);
			this.Name = "AuxiliaryHeatersControl";
			((System.ComponentModel.ISupportInitialize)(this.upDownMinTemp1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownMaxTemp1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownMinTemp2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownMaxTemp2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox textBoxName2;
		private System.Windows.Forms.Label labelName1;
		private System.Windows.Forms.TextBox textBoxName1;
		private System.Windows.Forms.Label labelType1;
		private System.Windows.Forms.ComboBox comboBoxHeater1;
		private System.Windows.Forms.Label labelHeater1;
		private System.Windows.Forms.ComboBox comboBoxHeater2;
		private System.Windows.Forms.Label labelHeater2;
		private System.Windows.Forms.Label labelMinimumTemperature;
		private System.Windows.Forms.NumericUpDown upDownMinTemp1;
		private System.Windows.Forms.Label labelMaximumTemperature;
		private System.Windows.Forms.NumericUpDown upDownMaxTemp1;
		private System.Windows.Forms.NumericUpDown upDownMinTemp2;
		private System.Windows.Forms.NumericUpDown upDownMaxTemp2;
		private System.Windows.Forms.Label labelRange1;
		private System.Windows.Forms.Label labelRange2;
	}
}
