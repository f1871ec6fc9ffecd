namespace Mivotor.DDK.V2.ELSD2100.EditorPlugIn
{
  partial class ChannelPage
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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelPage));
      this.teboAcqOn = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.teboAcqOff = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.RangeLabelAcqOn = new System.Windows.Forms.Label();
      this.RangeLabelAcqOff = new System.Windows.Forms.Label();
      this.laLightSourceIntensity = new System.Windows.Forms.Label();
      this.teboLightSourceIntensity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.RangeLabelLightSourceIntensity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.laPmtGain = new System.Windows.Forms.Label();
      this.teboPmtGain = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.RangeLabelPmtGain = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.laSmoothWidth = new System.Windows.Forms.Label();
      this.teboSmoothWidth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.RangeLabelSmoothWidth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.laEvaporatorTemperature = new System.Windows.Forms.Label();
      this.RangeLabelEvaporatorTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.laNebulizerTemperature = new System.Windows.Forms.Label();
      this.RangeLabelNebulizerTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.laCarrierFlow = new System.Windows.Forms.Label();
      this.RangeLabelCarrierFlow = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.separatorLine2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.teboEvaporatorTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.teboNebulizerTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.teboCarrierFlow = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.checkBoChannelActive = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // teboAcqOn
      // 
      resources.ApplyResources(this.teboAcqOn, "teboAcqOn");
      this.teboAcqOn.Name = "teboAcqOn";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // teboAcqOff
      // 
      resources.ApplyResources(this.teboAcqOff, "teboAcqOff");
      this.teboAcqOff.Name = "teboAcqOff";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // RangeLabelAcqOn
      // 
      resources.ApplyResources(this.RangeLabelAcqOn, "RangeLabelAcqOn");
      this.RangeLabelAcqOn.Name = "RangeLabelAcqOn";
      // 
      // RangeLabelAcqOff
      // 
      resources.ApplyResources(this.RangeLabelAcqOff, "RangeLabelAcqOff");
      this.RangeLabelAcqOff.Name = "RangeLabelAcqOff";
      // 
      // laLightSourceIntensity
      // 
      resources.ApplyResources(this.laLightSourceIntensity, "laLightSourceIntensity");
      this.laLightSourceIntensity.Name = "laLightSourceIntensity";
      // 
      // teboLightSourceIntensity
      // 
      resources.ApplyResources(this.teboLightSourceIntensity, "teboLightSourceIntensity");
      this.teboLightSourceIntensity.Name = "teboLightSourceIntensity";
      this.teboLightSourceIntensity.SymbolPath = "LightSourceIntensity";
      // 
      // RangeLabelLightSourceIntensity
      // 
      resources.ApplyResources(this.RangeLabelLightSourceIntensity, "RangeLabelLightSourceIntensity");
      this.RangeLabelLightSourceIntensity.Name = "RangeLabelLightSourceIntensity";
      this.RangeLabelLightSourceIntensity.SymbolPath = "LightSourceIntensity";
      // 
      // laPmtGain
      // 
      resources.ApplyResources(this.laPmtGain, "laPmtGain");
      this.laPmtGain.Name = "laPmtGain";
      // 
      // teboPmtGain
      // 
      resources.ApplyResources(this.teboPmtGain, "teboPmtGain");
      this.teboPmtGain.Name = "teboPmtGain";
      this.teboPmtGain.SymbolPath = "PMTGain";
      // 
      // RangeLabelPmtGain
      // 
      resources.ApplyResources(this.RangeLabelPmtGain, "RangeLabelPmtGain");
      this.RangeLabelPmtGain.Name = "RangeLabelPmtGain";
      this.RangeLabelPmtGain.SymbolPath = "PMTGain";
      // 
      // laSmoothWidth
      // 
      resources.ApplyResources(this.laSmoothWidth, "laSmoothWidth");
      this.laSmoothWidth.Name = "laSmoothWidth";
      // 
      // teboSmoothWidth
      // 
      resources.ApplyResources(this.teboSmoothWidth, "teboSmoothWidth");
      this.teboSmoothWidth.Name = "teboSmoothWidth";
      this.teboSmoothWidth.SymbolPath = "SmoothWidth";
      // 
      // RangeLabelSmoothWidth
      // 
      resources.ApplyResources(this.RangeLabelSmoothWidth, "RangeLabelSmoothWidth");
      this.RangeLabelSmoothWidth.Name = "RangeLabelSmoothWidth";
      this.RangeLabelSmoothWidth.SymbolPath = "SmoothWidth";
      // 
      // laEvaporatorTemperature
      // 
      resources.ApplyResources(this.laEvaporatorTemperature, "laEvaporatorTemperature");
      this.laEvaporatorTemperature.Name = "laEvaporatorTemperature";
      // 
      // RangeLabelEvaporatorTemperature
      // 
      resources.ApplyResources(this.RangeLabelEvaporatorTemperature, "RangeLabelEvaporatorTemperature");
      this.RangeLabelEvaporatorTemperature.Name = "RangeLabelEvaporatorTemperature";
      this.RangeLabelEvaporatorTemperature.SymbolPath = "EvaporatorTemperature.Nominal";
      // 
      // laNebulizerTemperature
      // 
      resources.ApplyResources(this.laNebulizerTemperature, "laNebulizerTemperature");
      this.laNebulizerTemperature.Name = "laNebulizerTemperature";
      // 
      // RangeLabelNebulizerTemperature
      // 
      resources.ApplyResources(this.RangeLabelNebulizerTemperature, "RangeLabelNebulizerTemperature");
      this.RangeLabelNebulizerTemperature.Name = "RangeLabelNebulizerTemperature";
      this.RangeLabelNebulizerTemperature.SymbolPath = "NebulizerTemperature.Nominal";
      // 
      // laCarrierFlow
      // 
      resources.ApplyResources(this.laCarrierFlow, "laCarrierFlow");
      this.laCarrierFlow.Name = "laCarrierFlow";
      // 
      // RangeLabelCarrierFlow
      // 
      resources.ApplyResources(this.RangeLabelCarrierFlow, "RangeLabelCarrierFlow");
      this.RangeLabelCarrierFlow.Name = "RangeLabelCarrierFlow";
      this.RangeLabelCarrierFlow.SymbolPath = "CarrierFlow.Nominal";
      // 
      // separatorLine1
      // 
      this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine1.ForeColor = System.Drawing.SystemColors.Desktop;
      this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine1, "separatorLine1");
      this.separatorLine1.Name = "separatorLine1";
      this.separatorLine1.TabStop = false;
      // 
      // separatorLine2
      // 
      this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine2.ForeColor = System.Drawing.SystemColors.Desktop;
      this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine2, "separatorLine2");
      this.separatorLine2.Name = "separatorLine2";
      this.separatorLine2.TabStop = false;
      // 
      // teboEvaporatorTemperature
      // 
      resources.ApplyResources(this.teboEvaporatorTemperature, "teboEvaporatorTemperature");
      this.teboEvaporatorTemperature.Name = "teboEvaporatorTemperature";
      this.teboEvaporatorTemperature.SymbolPath = "EvaporatorTemperature.Nominal";
      // 
      // teboNebulizerTemperature
      // 
      resources.ApplyResources(this.teboNebulizerTemperature, "teboNebulizerTemperature");
      this.teboNebulizerTemperature.Name = "teboNebulizerTemperature";
      this.teboNebulizerTemperature.SymbolPath = "NebulizerTemperature.Nominal";
      // 
      // teboCarrierFlow
      // 
      resources.ApplyResources(this.teboCarrierFlow, "teboCarrierFlow");
      this.teboCarrierFlow.Name = "teboCarrierFlow";
      this.teboCarrierFlow.SymbolPath = "CarrierFlow.Nominal";
      // 
      // checkBoChannelActive
      // 
      resources.ApplyResources(this.checkBoChannelActive, "checkBoChannelActive");
      this.checkBoChannelActive.Checked = true;
      this.checkBoChannelActive.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoChannelActive.Name = "checkBoChannelActive";
      this.checkBoChannelActive.UseVisualStyleBackColor = true;
      this.checkBoChannelActive.CheckedChanged += new System.EventHandler(this.ChannelActiveCheckedChanged);
      // 
      // ChannelPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.checkBoChannelActive);
      this.Controls.Add(this.teboAcqOff);
      this.Controls.Add(this.teboAcqOn);
      this.Controls.Add(this.separatorLine2);
      this.Controls.Add(this.separatorLine1);
      this.Controls.Add(this.RangeLabelCarrierFlow);
      this.Controls.Add(this.RangeLabelNebulizerTemperature);
      this.Controls.Add(this.RangeLabelEvaporatorTemperature);
      this.Controls.Add(this.RangeLabelSmoothWidth);
      this.Controls.Add(this.laCarrierFlow);
      this.Controls.Add(this.teboSmoothWidth);
      this.Controls.Add(this.laNebulizerTemperature);
      this.Controls.Add(this.RangeLabelPmtGain);
      this.Controls.Add(this.laEvaporatorTemperature);
      this.Controls.Add(this.teboPmtGain);
      this.Controls.Add(this.laSmoothWidth);
      this.Controls.Add(this.RangeLabelLightSourceIntensity);
      this.Controls.Add(this.laPmtGain);
      this.Controls.Add(this.teboLightSourceIntensity);
      this.Controls.Add(this.laLightSourceIntensity);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.RangeLabelAcqOff);
      this.Controls.Add(this.RangeLabelAcqOn);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.teboCarrierFlow);
      this.Controls.Add(this.teboNebulizerTemperature);
      this.Controls.Add(this.teboEvaporatorTemperature);
      this.Name = "ChannelPage";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TextBox teboAcqOn;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox teboAcqOff;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label RangeLabelAcqOn;
    private System.Windows.Forms.Label RangeLabelAcqOff;
    private System.Windows.Forms.Label laLightSourceIntensity;
    private System.Windows.Forms.Label laCarrierFlow;
    private System.Windows.Forms.Label laPmtGain;
    private System.Windows.Forms.Label laSmoothWidth;
    private System.Windows.Forms.Label laNebulizerTemperature;
    private System.Windows.Forms.Label laEvaporatorTemperature;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel RangeLabelSmoothWidth;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboSmoothWidth;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboPmtGain;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel RangeLabelPmtGain;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboLightSourceIntensity;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel RangeLabelLightSourceIntensity;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel RangeLabelEvaporatorTemperature;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel RangeLabelNebulizerTemperature;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel RangeLabelCarrierFlow;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine2;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboEvaporatorTemperature;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboNebulizerTemperature;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboCarrierFlow;
    private System.Windows.Forms.CheckBox checkBoChannelActive;
  }
}
