namespace TRACE1110ConfigUI
{
	partial class ConfigurationDialog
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationDialog));
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonGet = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.generalControl1 = new TRACE1110ConfigUI.GeneralControl();
			this.tabPageOven = new System.Windows.Forms.TabPage();
			this.ovenControl1 = new TRACE1110ConfigUI.OvenControl();
			this.tabPageInlet1 = new System.Windows.Forms.TabPage();
			this.inletControl1 = new TRACE1110ConfigUI.InletControl();
			this.tabPageInlet2 = new System.Windows.Forms.TabPage();
			this.inletControl2 = new TRACE1110ConfigUI.InletControl();
			this.tabPageInlet3 = new System.Windows.Forms.TabPage();
			this.inletControl3 = new TRACE1110ConfigUI.InletControl();
			this.tabPageInlet4 = new System.Windows.Forms.TabPage();
			this.inletControl4 = new TRACE1110ConfigUI.InletControl();
			this.tabPageEvents = new System.Windows.Forms.TabPage();
			this.relaysControl1 = new TRACE1110ConfigUI.RelaysControl();
			this.tabPageHeaters = new System.Windows.Forms.TabPage();
			this.auxiliaryHeatersControl1 = new TRACE1110ConfigUI.AuxiliaryHeatersControl();
			this.tabPageDetector1 = new System.Windows.Forms.TabPage();
			this.detectorControl1 = new TRACE1110ConfigUI.DetectorControl();
			this.tabPageDetector2 = new System.Windows.Forms.TabPage();
			this.detectorControl2 = new TRACE1110ConfigUI.DetectorControl();
			this.tabPageDetector3 = new System.Windows.Forms.TabPage();
			this.detectorControl3 = new TRACE1110ConfigUI.DetectorControl();
			this.tabPageDetector4 = new System.Windows.Forms.TabPage();
			this.detectorControl4 = new TRACE1110ConfigUI.DetectorControl();
			this.tabControl.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.tabPageOven.SuspendLayout();
			this.tabPageInlet1.SuspendLayout();
			this.tabPageInlet2.SuspendLayout();
			this.tabPageInlet3.SuspendLayout();
			this.tabPageInlet4.SuspendLayout();
			this.tabPageEvents.SuspendLayout();
			this.tabPageHeaters.SuspendLayout();
			this.tabPageDetector1.SuspendLayout();
			this.tabPageDetector2.SuspendLayout();
			this.tabPageDetector3.SuspendLayout();
			this.tabPageDetector4.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.OnButtonHelpClick);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonGet
			// 
			resources.ApplyResources(this.buttonGet, "buttonGet");
			this.buttonGet.Name = "buttonGet";
			this.buttonGet.UseVisualStyleBackColor = true;
			this.buttonGet.Click += new System.EventHandler(this.OnButtonGetClick);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageGeneral);
			this.tabControl.Controls.Add(this.tabPageOven);
			this.tabControl.Controls.Add(this.tabPageInlet1);
			this.tabControl.Controls.Add(this.tabPageInlet2);
			this.tabControl.Controls.Add(this.tabPageInlet3);
			this.tabControl.Controls.Add(this.tabPageInlet4);
			this.tabControl.Controls.Add(this.tabPageEvents);
			this.tabControl.Controls.Add(this.tabPageHeaters);
			this.tabControl.Controls.Add(this.tabPageDetector1);
			this.tabControl.Controls.Add(this.tabPageDetector2);
			this.tabControl.Controls.Add(this.tabPageDetector3);
			this.tabControl.Controls.Add(this.tabPageDetector4);
			this.tabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Multiline = true;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl_Selecting);
			this.tabControl.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabControl_DrawItem);
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.Controls.Add(this.generalControl1);
			resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.UseVisualStyleBackColor = true;
			// 
			// generalControl1
			// 
			resources.ApplyResources(this.generalControl1, "generalControl1");
			this.generalControl1.Name = "generalControl1";
			// 
			// tabPageOven
			// 
			this.tabPageOven.Controls.Add(this.ovenControl1);
			resources.ApplyResources(this.tabPageOven, "tabPageOven");
			this.tabPageOven.Name = "tabPageOven";
			this.tabPageOven.UseVisualStyleBackColor = true;
			// 
			// ovenControl1
			// 
			resources.ApplyResources(this.ovenControl1, "ovenControl1");
			this.ovenControl1.Name = "ovenControl1";
			// 
			// tabPageInlet1
			// 
			this.tabPageInlet1.Controls.Add(this.inletControl1);
			resources.ApplyResources(this.tabPageInlet1, "tabPageInlet1");
			this.tabPageInlet1.Name = "tabPageInlet1";
			this.tabPageInlet1.UseVisualStyleBackColor = true;
			// 
			// inletControl1
			// 
			resources.ApplyResources(this.inletControl1, "inletControl1");
			this.inletControl1.Name = "inletControl1";
			// 
			// tabPageInlet2
			// 
			this.tabPageInlet2.Controls.Add(this.inletControl2);
			resources.ApplyResources(this.tabPageInlet2, "tabPageInlet2");
			this.tabPageInlet2.Name = "tabPageInlet2";
			this.tabPageInlet2.UseVisualStyleBackColor = true;
			// 
			// inletControl2
			// 
			resources.ApplyResources(this.inletControl2, "inletControl2");
			this.inletControl2.Name = "inletControl2";
			// 
			// tabPageInlet3
			// 
			this.tabPageInlet3.Controls.Add(this.inletControl3);
			resources.ApplyResources(this.tabPageInlet3, "tabPageInlet3");
			this.tabPageInlet3.Name = "tabPageInlet3";
			this.tabPageInlet3.UseVisualStyleBackColor = true;
			// 
			// inletControl3
			// 
			resources.ApplyResources(this.inletControl3, "inletControl3");
			this.inletControl3.Name = "inletControl3";
			// 
			// tabPageInlet4
			// 
			this.tabPageInlet4.Controls.Add(this.inletControl4);
			resources.ApplyResources(this.tabPageInlet4, "tabPageInlet4");
			this.tabPageInlet4.Name = "tabPageInlet4";
			this.tabPageInlet4.UseVisualStyleBackColor = true;
			// 
			// inletControl4
			// 
			resources.ApplyResources(this.inletControl4, "inletControl4");
			this.inletControl4.Name = "inletControl4";
			// 
			// tabPageEvents
			// 
			this.tabPageEvents.Controls.Add(this.relaysControl1);
			resources.ApplyResources(this.tabPageEvents, "tabPageEvents");
			this.tabPageEvents.Name = "tabPageEvents";
			this.tabPageEvents.UseVisualStyleBackColor = true;
			// 
			// relaysControl1
			// 
			resources.ApplyResources(this.relaysControl1, "relaysControl1");
			this.relaysControl1.Name = "relaysControl1";
			// 
			// tabPageHeaters
			// 
			this.tabPageHeaters.Controls.Add(this.auxiliaryHeatersControl1);
			resources.ApplyResources(this.tabPageHeaters, "tabPageHeaters");
			this.tabPageHeaters.Name = "tabPageHeaters";
			this.tabPageHeaters.UseVisualStyleBackColor = true;
			// 
			// auxiliaryHeatersControl1
			// 
			resources.ApplyResources(this.auxiliaryHeatersControl1, "auxiliaryHeatersControl1");
			this.auxiliaryHeatersControl1.Name = "auxiliaryHeatersControl1";
			// 
			// tabPageDetector1
			// 
			this.tabPageDetector1.Controls.Add(this.detectorControl1);
			resources.ApplyResources(this.tabPageDetector1, "tabPageDetector1");
			this.tabPageDetector1.Name = "tabPageDetector1";
			this.tabPageDetector1.UseVisualStyleBackColor = true;
			// 
			// detectorControl1
			// 
			resources.ApplyResources(this.detectorControl1, "detectorControl1");
			this.detectorControl1.Name = "detectorControl1";
			// 
			// tabPageDetector2
			// 
			this.tabPageDetector2.Controls.Add(this.detectorControl2);
			resources.ApplyResources(this.tabPageDetector2, "tabPageDetector2");
			this.tabPageDetector2.Name = "tabPageDetector2";
			this.tabPageDetector2.UseVisualStyleBackColor = true;
			// 
			// detectorControl2
			// 
			resources.ApplyResources(this.detectorControl2, "detectorControl2");
			this.detectorControl2.Name = "detectorControl2";
			// 
			// tabPageDetector3
			// 
			this.tabPageDetector3.Controls.Add(this.detectorControl3);
			resources.ApplyResources(this.tabPageDetector3, "tabPageDetector3");
			this.tabPageDetector3.Name = "tabPageDetector3";
			this.tabPageDetector3.UseVisualStyleBackColor = true;
			// 
			// detectorControl3
			// 
			resources.ApplyResources(this.detectorControl3, "detectorControl3");
			this.detectorControl3.Name = "detectorControl3";
			// 
			// tabPageDetector4
			// 
			this.tabPageDetector4.Controls.Add(this.detectorControl4);
			resources.ApplyResources(this.tabPageDetector4, "tabPageDetector4");
			this.tabPageDetector4.Name = "tabPageDetector4";
			this.tabPageDetector4.UseVisualStyleBackColor = true;
			// 
			// detectorControl4
			// 
			resources.ApplyResources(this.detectorControl4, "detectorControl4");
			this.detectorControl4.Name = "detectorControl4";
			// 
			// ConfigurationDialog
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonGet);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationDialog";
			this.ShowInTaskbar = false;
			this.tabControl.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageOven.ResumeLayout(false);
			this.tabPageInlet1.ResumeLayout(false);
			this.tabPageInlet2.ResumeLayout(false);
			this.tabPageInlet3.ResumeLayout(false);
			this.tabPageInlet4.ResumeLayout(false);
			this.tabPageEvents.ResumeLayout(false);
			this.tabPageHeaters.ResumeLayout(false);
			this.tabPageDetector1.ResumeLayout(false);
			this.tabPageDetector2.ResumeLayout(false);
			this.tabPageDetector3.ResumeLayout(false);
			this.tabPageDetector4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonGet;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageGeneral;
		private System.Windows.Forms.TabPage tabPageOven;
		private System.Windows.Forms.TabPage tabPageInlet1;
		private System.Windows.Forms.TabPage tabPageDetector1;
		private System.Windows.Forms.TabPage tabPageHeaters;
		private System.Windows.Forms.TabPage tabPageEvents;
		private GeneralControl generalControl1;
		private OvenControl ovenControl1;
		private System.Windows.Forms.TabPage tabPageInlet2;
		private System.Windows.Forms.TabPage tabPageInlet3;
		private System.Windows.Forms.TabPage tabPageInlet4;
		private System.Windows.Forms.TabPage tabPageDetector2;
		private System.Windows.Forms.TabPage tabPageDetector3;
		private System.Windows.Forms.TabPage tabPageDetector4;
		private InletControl inletControl1;
		private InletControl inletControl2;
		private InletControl inletControl3;
		private InletControl inletControl4;
		private DetectorControl detectorControl1;
		private DetectorControl detectorControl2;
		private DetectorControl detectorControl3;
		private DetectorControl detectorControl4;
		private AuxiliaryHeatersControl auxiliaryHeatersControl1;
		private RelaysControl relaysControl1;
	}
}
