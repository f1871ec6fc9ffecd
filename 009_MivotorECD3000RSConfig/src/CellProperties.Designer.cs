namespace Mivotor.ECD3000RS.Config
{
	partial class CellProperties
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellProperties));
			this.bu_Help = new System.Windows.Forms.Button();
			this.bu_OK = new System.Windows.Forms.Button();
			this.teBoChipData = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtPstats = new System.Windows.Forms.TextBox();
			this.cboWEMatl = new System.Windows.Forms.ComboBox();
			this.lblWEMatl = new System.Windows.Forms.Label();
			this.bu_UpdateWEM = new System.Windows.Forms.Button();
			this.radioBayA = new System.Windows.Forms.RadioButton();
			this.radioBayB = new System.Windows.Forms.RadioButton();
			this.radioBayC = new System.Windows.Forms.RadioButton();
			this.radioBayD = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtWESerialNum = new System.Windows.Forms.TextBox();
			this.lblSerialNum = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// bu_Help
			// 
			resources.ApplyResources(this.bu_Help, "bu_Help");
			this.bu_Help.Name = "bu_Help";
			this.bu_Help.Click += new System.EventHandler(this.bu_Help_Click);
			// 
			// bu_OK
			// 
			resources.ApplyResources(this.bu_OK, "bu_OK");
			this.bu_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bu_OK.Name = "bu_OK";
			// 
			// teBoChipData
			// 
			resources.ApplyResources(this.teBoChipData, "teBoChipData");
			this.teBoChipData.BackColor = System.Drawing.SystemColors.Window;
			this.teBoChipData.Name = "teBoChipData";
			this.teBoChipData.ReadOnly = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// txtPstats
			// 
			resources.ApplyResources(this.txtPstats, "txtPstats");
			this.txtPstats.Name = "txtPstats";
			// 
			// cboWEMatl
			// 
			this.cboWEMatl.FormattingEnabled = true;
			resources.ApplyResources(this.cboWEMatl, "cboWEMatl");
			this.cboWEMatl.Name = "cboWEMatl";
			// 
			// lblWEMatl
			// 
			resources.ApplyResources(this.lblWEMatl, "lblWEMatl");
			this.lblWEMatl.Name = "lblWEMatl";
			// 
			// bu_UpdateWEM
			// 
			resources.ApplyResources(this.bu_UpdateWEM, "bu_UpdateWEM");
			this.bu_UpdateWEM.Name = "bu_UpdateWEM";
			this.bu_UpdateWEM.Click += new System.EventHandler(this.bu_UpdateWEM_Click);
			// 
			// radioBayA
			// 
			resources.ApplyResources(this.radioBayA, "radioBayA");
			this.radioBayA.Name = "radioBayA";
			this.radioBayA.TabStop = true;
			this.radioBayA.UseVisualStyleBackColor = true;
			this.radioBayA.CheckedChanged += new System.EventHandler(this.radioBayA_CheckedChanged);
			// 
			// radioBayB
			// 
			resources.ApplyResources(this.radioBayB, "radioBayB");
			this.radioBayB.Name = "radioBayB";
			this.radioBayB.TabStop = true;
			this.radioBayB.UseVisualStyleBackColor = true;
			this.radioBayB.CheckedChanged += new System.EventHandler(this.radioBayB_CheckedChanged);
			// 
			// radioBayC
			// 
			resources.ApplyResources(this.radioBayC, "radioBayC");
			this.radioBayC.Name = "radioBayC";
			this.radioBayC.TabStop = true;
			this.radioBayC.UseVisualStyleBackColor = true;
			this.radioBayC.CheckedChanged += new System.EventHandler(this.radioBayC_CheckedChanged);
			// 
			// radioBayD
			// 
			resources.ApplyResources(this.radioBayD, "radioBayD");
			this.radioBayD.Name = "radioBayD";
			this.radioBayD.TabStop = true;
			this.radioBayD.UseVisualStyleBackColor = true;
			this.radioBayD.CheckedChanged += new System.EventHandler(this.radioBayD_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioBayC);
			this.groupBox1.Controls.Add(this.radioBayD);
			this.groupBox1.Controls.Add(this.radioBayA);
			this.groupBox1.Controls.Add(this.radioBayB);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.txtWESerialNum);
			this.groupBox2.Controls.Add(this.lblSerialNum);
			this.groupBox2.Controls.Add(this.lblWEMatl);
			this.groupBox2.Controls.Add(this.cboWEMatl);
			this.groupBox2.Controls.Add(this.bu_UpdateWEM);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// txtWESerialNum
			// 
			resources.ApplyResources(this.txtWESerialNum, "txtWESerialNum");
			this.txtWESerialNum.Name = "txtWESerialNum";
			// 
			// lblSerialNum
			// 
			resources.ApplyResources(this.lblSerialNum, "lblSerialNum");
			this.lblSerialNum.Name = "lblSerialNum";
			// 
			// CellProperties
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.txtPstats);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.teBoChipData);
			this.Controls.Add(this.bu_Help);
			this.Controls.Add(this.bu_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CellProperties";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CellProperties_HelpRequested);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
