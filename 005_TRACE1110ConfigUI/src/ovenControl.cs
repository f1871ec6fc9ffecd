using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GcUtils;
using GcUtils.ConfigurationHelper;

namespace TRACE1110ConfigUI
{
  /// <summary>
  /// This control allows the user to configure the oven.
  /// </summary>
  public class OvenControl : ControlBase
  {
    /// <summary>
    /// Construct the control and link the event handlers.
    /// </summary>
    public OvenControl ()
    {
      // Build the GUI
      InitializeComponent ();

      // Hook up the event handlers.
      numericUpDownMaximumTemperature.ValueChanged
        += OnTemperatureValueChanged;
      numericUpDownMinimumTemperature.ValueChanged
        += OnTemperatureValueChanged;
      numericUpDownMinimumTemperature.Leave
        += OnNumericUpDownLeavePreventEmpty;
      numericUpDownMaximumTemperature.Leave
        += OnNumericUpDownLeavePreventEmpty;
      checkBoxUseCryo.CheckedChanged
        += OnCheckBoxUseCryoCheckedChanged;
    }

    /// <summary>
    /// Bind the configuration data to the Windows Form.
    /// </summary>
    /// <param name="configUi">The configuration object (MVC model)</param>
    public void Bind (ConfigurationDialog configUi)
    {
      // Suppresses OnCheckBoxUseCryoCheckedChanged while bindings are added. Adding a binding
      // pushes the model value into the check box at once, which raises CheckedChanged before the
      // model is fully bound.
      m_Binding = true;

      // clean up old bindings
      m_BindingSource.Clear ();
      // Binding the same control property twice throws, so each rebind first removes the bindings
      // from the previous call.
      checkBoxUseCryo.DataBindings.Clear ();
      numericUpDownMaximumTemperature.DataBindings.Clear ();
      numericUpDownMinimumTemperature.DataBindings.Clear ();

      // save the reference of the config UI (MVC model)
      m_ConfigUi = configUi;

      // bind the Windows Forms to the configuration entries
      m_BindingSource.Add (m_ConfigUi.Config);

      // NOTE: If updating the for references, then they must be removed in the
      // bind () function
      checkBoxUseCryo.DataBindings.Add (
        "Checked",
        m_BindingSource,
        "OvenConfig.HasCryogenics",
        true,
        System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);

      // Each binding pushes its value as soon as it is added, and OnTemperatureValueChanged then
      // narrows the sister box. The maximum is bound first, so the minimum box is already capped
      // by the configured upper limit when its own value arrives.
      numericUpDownMaximumTemperature.DataBindings.Add (
        "Value",
        m_ConfigUi.Config.OvenConfig,
        "TemperatureConfig.UpperLimit",
        true,
        System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);

      numericUpDownMinimumTemperature.DataBindings.Add (
        "Value",
        m_ConfigUi.Config.OvenConfig,
        "TemperatureConfig.LowerLimit",
        true,
        System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);

      m_Binding = false;
    }

    /// <summary>
    /// Update the sister control in case the utility may need to change details
    /// relating to both.
    /// </summary>
    /// <param name="sender">The source number up down (minimum or maximum) </param>
    /// <param name="e">Unused event arguments</param>
    private void OnTemperatureValueChanged (object sender, EventArgs e)
    {
      if ( sender == numericUpDownMinimumTemperature )
      {
        // Keeps minimum <= maximum by moving the sister's limit. For example, a minimum of 40
        // makes 40 the lowest value the maximum box accepts. If the maximum box currently holds
        // less, NumericUpDown raises it to 40, which fires this handler again for that box.
        numericUpDownMaximumTemperature.Minimum =
          numericUpDownMinimumTemperature.Value;
      }
      else if ( sender == numericUpDownMaximumTemperature )
      {
        numericUpDownMinimumTemperature.Maximum =
          numericUpDownMaximumTemperature.Value;
      }
    }

    /// <summary>
    /// Adjust the controls based on the Cryo value.
    /// </summary>
    /// <param name="sender">The cryogenics check box</param>
    /// <param name="e">Unused event arguments</param>
    private void OnCheckBoxUseCryoCheckedChanged (object sender, EventArgs e)
    {
      // Only user clicks go through here; changes made during Bind are ignored.
      if ( m_Binding == false )
      {
        // Written directly so the model already holds the new value when the limits and enabled
        // states are recomputed below, whatever order the binding's own update runs in.
        m_ConfigUi.Config.OvenConfig.HasCryogenics =
          checkBoxUseCryo.Checked;

        SetControlLimits ();
        EnableDisableControls ();
      }
    }

    /// <summary>
    /// Set the number up down limits based on the configuration.
    /// </summary>
    protected override void SetControlLimits ()
    {
      base.SetControlLimits ();

      // Update the control according to the current configuration values
      if ( m_ConfigUi.Config.OvenConfig.TemperatureConfig != null )
      {
        // also fix the number of decimal places to display and enter
        numericUpDownMaximumTemperature.DecimalPlaces =
          numericUpDownMinimumTemperature.DecimalPlaces =
          m_ConfigUi.Config.OvenConfig.TemperatureConfig.Digits;

        // Both boxes share one outer range. These assignments replace the cross limits set in
        // OnTemperatureValueChanged until the next value change.
        numericUpDownMaximumTemperature.Maximum =
          numericUpDownMinimumTemperature.Maximum =
            (decimal)m_ConfigUi.Config.OvenConfig.TemperatureConfig.RangeLabelUpperLimit;

        // The lower bound comes from the supported oven configuration, while the upper bound and
        // decimal places come from the current one.
        numericUpDownMaximumTemperature.Minimum =
          numericUpDownMinimumTemperature.Minimum =
            (decimal)m_ConfigUi.Config.SupportedOvenConfig.TemperatureConfig.LowerLimit;

        // Both range labels show the same text, built from the supported lower limit and the
        // configured upper limit.
        labelRangeMaximumTemperature.Text =
          labelRangeMinimumTemperature.Text =
            GetRangeLabel (
              m_ConfigUi.Config.SupportedOvenConfig.TemperatureConfig,
              m_ConfigUi.Config.SupportedOvenConfig.TemperatureConfig.LowerLimit,
              m_ConfigUi.Config.OvenConfig.TemperatureConfig.RangeLabelUpperLimit);
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">
    /// True if managed resources should be disposed; otherwise, false.
    /// </param>
    protected override void Dispose (bool disposing)
    {
      if ( disposing && (components != null) )
      {
        components.Dispose ();
      }
      base.Dispose (disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (OvenControl));
      this.labelMinimumTemperature = new System.Windows.Forms.Label ();
      this.numericUpDownMinimumTemperature = new System.Windows.Forms.NumericUpDown ();
      this.labelMaximumTemperature = new System.Windows.Forms.Label ();
      this.numericUpDownMaximumTemperature = new System.Windows.Forms.NumericUpDown ();
      this.labelRangeMaximumTemperature = new System.Windows.Forms.Label ();
      this.labelRangeMinimumTemperature = new System.Windows.Forms.Label ();
      this.checkBoxUseCryo = new System.Windows.Forms.CheckBox ();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).BeginInit ();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).BeginInit ();
      this.SuspendLayout ();
      resources.ApplyResources (this.labelMinimumTemperature, "labelMinimumTemperature");
      this.labelMinimumTemperature.Name = "labelMinimumTemperature";
      // 
      // numericUpDownMinimumTemperature
      // 
      resources.ApplyResources (this.numericUpDownMinimumTemperature, "numericUpDownMinimumTemperature");
      this.numericUpDownMinimumTemperature.Maximum = new decimal (new int[] {
            500,
            0,
            0,
            0});
      // The fourth element holds the decimal sign bit, so this minimum is -150 and the range is
      // -150 to 500.
      this.numericUpDownMinimumTemperature.Minimum = new decimal (new int[] {
            150,
            0,
            0,
            -2147483648});
      this.numericUpDownMinimumTemperature.Name = "numericUpDownMinimumTemperature";
      // Value is assigned after Minimum and Maximum, because NumericUpDown rejects a value outside
      // its current limits.
      this.numericUpDownMinimumTemperature.Value = new decimal (new int[] {
            150,
            0,
            0,
            -2147483648});
      // 
      // labelMaximumTemperature
      // 
      resources.ApplyResources (this.labelMaximumTemperature, "labelMaximumTemperature");
      this.labelMaximumTemperature.Name = "labelMaximumTemperature";
      // 
      // numericUpDownMaximumTemperature
      // 
      resources.ApplyResources (this.numericUpDownMaximumTemperature, "numericUpDownMaximumTemperature");
      this.numericUpDownMaximumTemperature.Maximum = new decimal (new int[] {
            500,
            0,
            0,
            0});
      this.numericUpDownMaximumTemperature.Minimum = new decimal (new int[] {
            150,
            0,
            0,
            -2147483648});
      this.numericUpDownMaximumTemperature.Name = "numericUpDownMaximumTemperature";
      this.numericUpDownMaximumTemperature.Value = new decimal (new int[] {
            500,
            0,
            0,
            0});
      // 
      // labelRangeMaximumTemperature
      // 
      resources.ApplyResources (this.labelRangeMaximumTemperature, "labelRangeMaximumTemperature");
      this.labelRangeMaximumTemperature.Name = "labelRangeMaximumTemperature";
      // 
      // labelRangeMinimumTemperature
      // 
      resources.ApplyResources (this.labelRangeMinimumTemperature, "labelRangeMinimumTemperature");
      this.labelRangeMinimumTemperature.Name = "labelRangeMinimumTemperature";
      // 
      // checkBoxUseCryo
      // 
      resources.ApplyResources (this.checkBoxUseCryo, "checkBoxUseCryo");
      this.checkBoxUseCryo.Name = "checkBoxUseCryo";
      this.checkBoxUseCryo.UseVisualStyleBackColor = true;
      // 
      // OvenControl
      // 
      resources.ApplyResources (this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add (this.checkBoxUseCryo);
      this.Controls.Add (this.labelRangeMinimumTemperature);
      this.Controls.Add (this.labelRangeMaximumTemperature);
      this.Controls.Add (this.labelMinimumTemperature);
      this.Controls.Add (this.numericUpDownMinimumTemperature);
      this.Controls.Add (this.labelMaximumTemperature);
      this.Controls.Add (this.numericUpDownMaximumTemperature);
      this.Name = "OvenControl";
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).EndInit ();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).EndInit ();
      this.ResumeLayout (false);
      this.PerformLayout ();
    }

    #endregion

    #region private fields

    private ConfigurationDialog m_ConfigUi;         // A reference to the main dialog (MVC)

    /// <summary>
    /// Stays true for the whole of Bind; checked by the cryogenics handler.
    /// </summary>
    private bool m_Binding;                         // True if binding the config to the Form

    /// <summary>
    /// One source reused across rebinds; cleared rather than replaced.
    /// </summary>
    private readonly BindingSource m_BindingSource = new BindingSource (); // A data binding source

    #endregion private fields

    #region Component Designer generated fields

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelMinimumTemperature;
    private System.Windows.Forms.NumericUpDown numericUpDownMinimumTemperature;
    private System.Windows.Forms.Label labelMaximumTemperature;
    private System.Windows.Forms.NumericUpDown numericUpDownMaximumTemperature;
    private System.Windows.Forms.Label labelRangeMaximumTemperature;
    private System.Windows.Forms.Label labelRangeMinimumTemperature;
    private System.Windows.Forms.CheckBox checkBoxUseCryo;

    #endregion Component Designer generated fields
  }
}
