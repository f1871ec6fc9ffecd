namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
  partial class RestrictedLegalValuesPropertyControl
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panel;
    private System.Windows.Forms.Label laPropertyName;
    private System.Windows.Forms.ComboBox comboBoxPropertyValue;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestrictedLegalValuesPropertyControl));
      this.panel = new System.Windows.Forms.Panel();
      this.laPropertyName = new System.Windows.Forms.Label();
      this.comboBoxPropertyValue = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.panel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // panel
      // 
      this.panel.Controls.Add(this.laPropertyName);
      this.panel.Controls.Add(this.comboBoxPropertyValue);
      this.panel.Controls.Add(this.label1);
      resources.ApplyResources(this.panel, "panel");
      this.panel.Name = "panel";
      // 
      // laPropertyName
      // 
      resources.ApplyResources(this.laPropertyName, "laPropertyName");
      this.laPropertyName.Name = "laPropertyName";
      // 
      // comboBoxPropertyValue
      // 
      this.comboBoxPropertyValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxPropertyValue.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxPropertyValue, "comboBoxPropertyValue");
      this.comboBoxPropertyValue.Name = "comboBoxPropertyValue";
      this.comboBoxPropertyValue.SelectedIndexChanged += new System.EventHandler(this.propertyValue_SelectedIndexChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // RestrictedLegalValuesPropertyControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel);
      this.Name = "RestrictedLegalValuesPropertyControl";
      this.EnabledChanged += new System.EventHandler(this.EnabledChangedEvent);
      this.panel.ResumeLayout(false);
      this.panel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
