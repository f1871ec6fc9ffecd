using Mivotor.DDK.V2.CommonPages.SuppressorPage;

namespace Mivotor.DDK.V2.ICS4000.EditorPlugIn
{
  partial class CRTCPage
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CRTCPage));
      this.m_GroupBoxEG = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.m_ControlConcentration = new ConstrainedValueControl();
      this.label5 = new System.Windows.Forms.Label();
      this.m_Mode = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.m_IonRemaining = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.m_Expiration = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.m_SerialNumber = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.m_CartridgeType = new System.Windows.Forms.ComboBox();
      this.crTcGroup = new System.Windows.Forms.Panel();
      this.m_Off = new System.Windows.Forms.RadioButton();
      this.m_On = new System.Windows.Forms.RadioButton();
      this.label6 = new System.Windows.Forms.Label();
      this.m_PumpLink = new System.Windows.Forms.Label();
      this.m_GroupBoxCRTC = new System.Windows.Forms.GroupBox();
      this.m_GroupBoxEG.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.crTcGroup.SuspendLayout();
      this.m_GroupBoxCRTC.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_GroupBoxEG
      // 
      resources.ApplyResources(this.m_GroupBoxEG, "m_GroupBoxEG");
      this.m_GroupBoxEG.Controls.Add(this.groupBox2);
      this.m_GroupBoxEG.Controls.Add(this.label4);
      this.m_GroupBoxEG.Controls.Add(this.m_IonRemaining);
      this.m_GroupBoxEG.Controls.Add(this.label3);
      this.m_GroupBoxEG.Controls.Add(this.m_Expiration);
      this.m_GroupBoxEG.Controls.Add(this.label2);
      this.m_GroupBoxEG.Controls.Add(this.m_SerialNumber);
      this.m_GroupBoxEG.Controls.Add(this.label1);
      this.m_GroupBoxEG.Controls.Add(this.m_CartridgeType);
      this.m_GroupBoxEG.Name = "m_GroupBoxEG";
      this.m_GroupBoxEG.TabStop = false;
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.m_ControlConcentration);
      this.groupBox2.Controls.Add(this.label5);
      this.groupBox2.Controls.Add(this.m_Mode);
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // m_ControlConcentration
      // 
      this.m_ControlConcentration.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
      this.m_ControlConcentration.DecimalPlaces = 2;
      this.m_ControlConcentration.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_ControlConcentration.KeepValueOnDisable = false;
      resources.ApplyResources(this.m_ControlConcentration, "m_ControlConcentration");
      this.m_ControlConcentration.Max = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.m_ControlConcentration.MaxUpScroll = new decimal(new int[] {
            100000,
            0,
            0,
            0});
      this.m_ControlConcentration.Min = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.m_ControlConcentration.MinDownScroll = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.m_ControlConcentration.Name = "m_ControlConcentration";
      this.m_ControlConcentration.Units = null;
      this.m_ControlConcentration.ValueName = "Concentration";
      this.m_ControlConcentration.WriteValueOnDisable = false;
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // m_Mode
      // 
      this.m_Mode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_Mode.FormattingEnabled = true;
      resources.ApplyResources(this.m_Mode, "m_Mode");
      this.m_Mode.Name = "m_Mode";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // m_IonRemaining
      // 
      resources.ApplyResources(this.m_IonRemaining, "m_IonRemaining");
      this.m_IonRemaining.Name = "m_IonRemaining";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // m_Expiration
      // 
      resources.ApplyResources(this.m_Expiration, "m_Expiration");
      this.m_Expiration.Name = "m_Expiration";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // m_SerialNumber
      // 
      resources.ApplyResources(this.m_SerialNumber, "m_SerialNumber");
      this.m_SerialNumber.Name = "m_SerialNumber";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_CartridgeType
      // 
      this.m_CartridgeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_CartridgeType.FormattingEnabled = true;
      resources.ApplyResources(this.m_CartridgeType, "m_CartridgeType");
      this.m_CartridgeType.Name = "m_CartridgeType";
      // 
      // crTcGroup
      // 
      this.crTcGroup.Controls.Add(this.m_Off);
      this.crTcGroup.Controls.Add(this.m_On);
      this.crTcGroup.Controls.Add(this.label6);
      resources.ApplyResources(this.crTcGroup, "crTcGroup");
      this.crTcGroup.Name = "crTcGroup";
      // 
      // m_Off
      // 
      resources.ApplyResources(this.m_Off, "m_Off");
      this.m_Off.Name = "m_Off";
      this.m_Off.TabStop = true;
      this.m_Off.UseVisualStyleBackColor = true;
      // 
      // m_On
      // 
      resources.ApplyResources(this.m_On, "m_On");
      this.m_On.Name = "m_On";
      this.m_On.TabStop = true;
      this.m_On.UseVisualStyleBackColor = true;
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // m_PumpLink
      // 
      resources.ApplyResources(this.m_PumpLink, "m_PumpLink");
      this.m_PumpLink.Name = "m_PumpLink";
      // 
      // m_GroupBoxCRTC
      // 
      this.m_GroupBoxCRTC.Controls.Add(this.crTcGroup);
      resources.ApplyResources(this.m_GroupBoxCRTC, "m_GroupBoxCRTC");
      this.m_GroupBoxCRTC.Name = "m_GroupBoxCRTC";
      this.m_GroupBoxCRTC.TabStop = false;
      // 
      // CRTCPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_GroupBoxCRTC);
      this.Controls.Add(this.m_PumpLink);
      this.Controls.Add(this.m_GroupBoxEG);
      this.Name = "CRTCPage";
      this.m_GroupBoxEG.ResumeLayout(false);
      this.m_GroupBoxEG.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.crTcGroup.ResumeLayout(false);
      this.crTcGroup.PerformLayout();
      this.m_GroupBoxCRTC.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.GroupBox m_GroupBoxEG;
    private System.Windows.Forms.Label m_PumpLink;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox m_CartridgeType;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox m_IonRemaining;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox m_Expiration;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox m_SerialNumber;
    private System.Windows.Forms.GroupBox groupBox2;
    private ConstrainedValueControl m_ControlConcentration;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ComboBox m_Mode;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.RadioButton m_Off;
    private System.Windows.Forms.RadioButton m_On;
    private System.Windows.Forms.Panel crTcGroup;
    private System.Windows.Forms.GroupBox m_GroupBoxCRTC;
  }
}
