using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.ASI100.EditorPlugIn
{
  partial class OptionsPage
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPage));
      this.m_LabelSyringeDelay = new System.Windows.Forms.Label();
      this.m_LabelSampleHeight = new System.Windows.Forms.Label();
      this.m_LabelUpperLimit = new System.Windows.Forms.Label();
      this.m_LabelDispSpeed = new System.Windows.Forms.Label();
      this.m_LabelLowerLimit = new System.Windows.Forms.Label();
      this.m_LabelDrawSpeed = new System.Windows.Forms.Label();
      this.m_RangeLabelSyringeDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_RangeLabelSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_LabelTemperature = new System.Windows.Forms.Label();
      this.m_RangeLabelDispSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_RangeLabelUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_RangeLabelDrawSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_RangeLabelLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_TextBoxSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.m_RangeLabelTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_TextBoxDispSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.m_TextBoxUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.m_TextBoxDrawSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.m_TextBoxLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.m_TextBoxTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.m_CheckBoxTemperatureControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
      this.m_SeparatorLineSyringeOptions = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_SeparatorLineTemperatureControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_TextBoxSyringeDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
      this.SuspendLayout();
      // 
      // m_LabelSyringeDelay
      // 
      resources.ApplyResources(this.m_LabelSyringeDelay, "m_LabelSyringeDelay");
      this.m_LabelSyringeDelay.Name = "m_LabelSyringeDelay";
      // 
      // m_LabelSampleHeight
      // 
      resources.ApplyResources(this.m_LabelSampleHeight, "m_LabelSampleHeight");
      this.m_LabelSampleHeight.Name = "m_LabelSampleHeight";
      // 
      // m_LabelUpperLimit
      // 
      resources.ApplyResources(this.m_LabelUpperLimit, "m_LabelUpperLimit");
      this.m_LabelUpperLimit.Name = "m_LabelUpperLimit";
      // 
      // m_LabelDispSpeed
      // 
      resources.ApplyResources(this.m_LabelDispSpeed, "m_LabelDispSpeed");
      this.m_LabelDispSpeed.Name = "m_LabelDispSpeed";
      // 
      // m_LabelLowerLimit
      // 
      resources.ApplyResources(this.m_LabelLowerLimit, "m_LabelLowerLimit");
      this.m_LabelLowerLimit.Name = "m_LabelLowerLimit";
      // 
      // m_LabelDrawSpeed
      // 
      resources.ApplyResources(this.m_LabelDrawSpeed, "m_LabelDrawSpeed");
      this.m_LabelDrawSpeed.Name = "m_LabelDrawSpeed";
      // 
      // m_RangeLabelSyringeDelay
      // 
      resources.ApplyResources(this.m_RangeLabelSyringeDelay, "m_RangeLabelSyringeDelay");
      this.m_RangeLabelSyringeDelay.Name = "m_RangeLabelSyringeDelay";
      this.m_RangeLabelSyringeDelay.SymbolPath = "SyringeDelay";
      // 
      // m_RangeLabelSampleHeight
      // 
      resources.ApplyResources(this.m_RangeLabelSampleHeight, "m_RangeLabelSampleHeight");
      this.m_RangeLabelSampleHeight.Name = "m_RangeLabelSampleHeight";
      this.m_RangeLabelSampleHeight.SymbolPath = "SampleHeight";
      // 
      // m_LabelTemperature
      // 
      resources.ApplyResources(this.m_LabelTemperature, "m_LabelTemperature");
      this.m_LabelTemperature.Name = "m_LabelTemperature";
      // 
      // m_RangeLabelDispSpeed
      // 
      resources.ApplyResources(this.m_RangeLabelDispSpeed, "m_RangeLabelDispSpeed");
      this.m_RangeLabelDispSpeed.Name = "m_RangeLabelDispSpeed";
      this.m_RangeLabelDispSpeed.SymbolPath = "DispSpeed";
      // 
      // m_RangeLabelUpperLimit
      // 
      resources.ApplyResources(this.m_RangeLabelUpperLimit, "m_RangeLabelUpperLimit");
      this.m_RangeLabelUpperLimit.Name = "m_RangeLabelUpperLimit";
      this.m_RangeLabelUpperLimit.SymbolPath = "Temperature.UpperLimit";
      // 
      // m_RangeLabelDrawSpeed
      // 
      resources.ApplyResources(this.m_RangeLabelDrawSpeed, "m_RangeLabelDrawSpeed");
      this.m_RangeLabelDrawSpeed.Name = "m_RangeLabelDrawSpeed";
      this.m_RangeLabelDrawSpeed.SymbolPath = "DrawSpeed";
      // 
      // m_RangeLabelLowerLimit
      // 
      resources.ApplyResources(this.m_RangeLabelLowerLimit, "m_RangeLabelLowerLimit");
      this.m_RangeLabelLowerLimit.Name = "m_RangeLabelLowerLimit";
      this.m_RangeLabelLowerLimit.SymbolPath = "Temperature.LowerLimit";
      // 
      // m_TextBoxSampleHeight
      // 
      this.m_TextBoxSampleHeight.HasInfoProvider = true;
      resources.ApplyResources(this.m_TextBoxSampleHeight, "m_TextBoxSampleHeight");
      this.m_TextBoxSampleHeight.Name = "m_TextBoxSampleHeight";
      this.m_TextBoxSampleHeight.SymbolInfoToolTip = null;
      this.m_TextBoxSampleHeight.SymbolPath = "SampleHeight";
      // 
      // m_RangeLabelTemperature
      // 
      resources.ApplyResources(this.m_RangeLabelTemperature, "m_RangeLabelTemperature");
      this.m_RangeLabelTemperature.Name = "m_RangeLabelTemperature";
      this.m_RangeLabelTemperature.SymbolPath = "Temperature.Nominal";
      // 
      // m_TextBoxDispSpeed
      // 
      this.m_TextBoxDispSpeed.HasInfoProvider = true;
      resources.ApplyResources(this.m_TextBoxDispSpeed, "m_TextBoxDispSpeed");
      this.m_TextBoxDispSpeed.Name = "m_TextBoxDispSpeed";
      this.m_TextBoxDispSpeed.SymbolInfoToolTip = null;
      this.m_TextBoxDispSpeed.SymbolPath = "DispSpeed";
      // 
      // m_TextBoxUpperLimit
      // 
      this.m_TextBoxUpperLimit.HasInfoProvider = true;
      resources.ApplyResources(this.m_TextBoxUpperLimit, "m_TextBoxUpperLimit");
      this.m_TextBoxUpperLimit.Name = "m_TextBoxUpperLimit";
      this.m_TextBoxUpperLimit.SymbolInfoToolTip = null;
      this.m_TextBoxUpperLimit.SymbolPath = "Temperature.UpperLimit";
      // 
      // m_TextBoxDrawSpeed
      // 
      this.m_TextBoxDrawSpeed.HasInfoProvider = true;
      resources.ApplyResources(this.m_TextBoxDrawSpeed, "m_TextBoxDrawSpeed");
      this.m_TextBoxDrawSpeed.Name = "m_TextBoxDrawSpeed";
      this.m_TextBoxDrawSpeed.SymbolInfoToolTip = null;
      this.m_TextBoxDrawSpeed.SymbolPath = "DrawSpeed";
      // 
      // m_TextBoxLowerLimit
      // 
      this.m_TextBoxLowerLimit.HasInfoProvider = true;
      resources.ApplyResources(this.m_TextBoxLowerLimit, "m_TextBoxLowerLimit");
      this.m_TextBoxLowerLimit.Name = "m_TextBoxLowerLimit";
      this.m_TextBoxLowerLimit.SymbolInfoToolTip = null;
      this.m_TextBoxLowerLimit.SymbolPath = "Temperature.LowerLimit";
      // 
      // m_TextBoxTemperature
      // 
      this.m_TextBoxTemperature.HasInfoProvider = true;
      resources.ApplyResources(this.m_TextBoxTemperature, "m_TextBoxTemperature");
      this.m_TextBoxTemperature.Name = "m_TextBoxTemperature";
      this.m_TextBoxTemperature.SymbolInfoToolTip = null;
      this.m_TextBoxTemperature.SymbolPath = "Temperature.Nominal";
      // 
      // m_CheckBoxTemperatureControl
      // 
      resources.ApplyResources(this.m_CheckBoxTemperatureControl, "m_CheckBoxTemperatureControl");
      this.m_CheckBoxTemperatureControl.Name = "m_CheckBoxTemperatureControl";
      this.m_CheckBoxTemperatureControl.SymbolPath = "TempCtrl";
      this.m_CheckBoxTemperatureControl.UseVisualStyleBackColor = true;
      // 
      // m_SeparatorLineSyringeOptions
      // 
      this.m_SeparatorLineSyringeOptions.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorLineSyringeOptions.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.m_SeparatorLineSyringeOptions, "m_SeparatorLineSyringeOptions");
      this.m_SeparatorLineSyringeOptions.Name = "m_SeparatorLineSyringeOptions";
      this.m_SeparatorLineSyringeOptions.TabStop = false;
      // 
      // m_SeparatorLineTemperatureControl
      // 
      this.m_SeparatorLineTemperatureControl.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorLineTemperatureControl.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.m_SeparatorLineTemperatureControl, "m_SeparatorLineTemperatureControl");
      this.m_SeparatorLineTemperatureControl.Name = "m_SeparatorLineTemperatureControl";
      this.m_SeparatorLineTemperatureControl.TabStop = false;
      // 
      // m_TextBoxSyringeDelay
      // 
      this.m_TextBoxSyringeDelay.HasInfoProvider = true;
      resources.ApplyResources(this.m_TextBoxSyringeDelay, "m_TextBoxSyringeDelay");
      this.m_TextBoxSyringeDelay.Name = "m_TextBoxSyringeDelay";
      this.m_TextBoxSyringeDelay.SymbolInfoToolTip = null;
      this.m_TextBoxSyringeDelay.SymbolPath = "SyringeDelay";
      // 
      // OptionsPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_TextBoxSyringeDelay);
      this.Controls.Add(this.m_SeparatorLineTemperatureControl);
      this.Controls.Add(this.m_SeparatorLineSyringeOptions);
      this.Controls.Add(this.m_LabelSyringeDelay);
      this.Controls.Add(this.m_LabelSampleHeight);
      this.Controls.Add(this.m_LabelUpperLimit);
      this.Controls.Add(this.m_LabelDispSpeed);
      this.Controls.Add(this.m_LabelLowerLimit);
      this.Controls.Add(this.m_LabelDrawSpeed);
      this.Controls.Add(this.m_RangeLabelSyringeDelay);
      this.Controls.Add(this.m_RangeLabelSampleHeight);
      this.Controls.Add(this.m_LabelTemperature);
      this.Controls.Add(this.m_RangeLabelDispSpeed);
      this.Controls.Add(this.m_RangeLabelUpperLimit);
      this.Controls.Add(this.m_RangeLabelDrawSpeed);
      this.Controls.Add(this.m_RangeLabelLowerLimit);
      this.Controls.Add(this.m_TextBoxSampleHeight);
      this.Controls.Add(this.m_RangeLabelTemperature);
      this.Controls.Add(this.m_TextBoxDispSpeed);
      this.Controls.Add(this.m_TextBoxUpperLimit);
      this.Controls.Add(this.m_TextBoxDrawSpeed);
      this.Controls.Add(this.m_TextBoxLowerLimit);
      this.Controls.Add(this.m_TextBoxTemperature);
      this.Controls.Add(this.m_CheckBoxTemperatureControl);
      this.Name = "OptionsPage";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label m_LabelSyringeDelay;
    private System.Windows.Forms.Label m_LabelSampleHeight;
    private System.Windows.Forms.Label m_LabelUpperLimit;
    private System.Windows.Forms.Label m_LabelDispSpeed;
    private System.Windows.Forms.Label m_LabelLowerLimit;
    private System.Windows.Forms.Label m_LabelDrawSpeed;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelSyringeDelay;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelSampleHeight;
    private System.Windows.Forms.Label m_LabelTemperature;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDispSpeed;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelUpperLimit;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDrawSpeed;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelLowerLimit;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxSampleHeight;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelTemperature;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDispSpeed;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxUpperLimit;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDrawSpeed;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxLowerLimit;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxTemperature;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_CheckBoxTemperatureControl;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineSyringeOptions;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineTemperatureControl;
    private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxSyringeDelay;
  }
}
