/*
 * A WinForms user control that edits one installed inlet configuration held by a
 * ConfigurationDialog. Bind picks the configuration by index, clears every data binding and binds
 * the controls to a fresh single-item BindingSource. The four generic lower-section rows are
 * relabelled and bound one way for valve ovens (four auxiliary EPCs and pressures) and another way
 * for other inlets (gas, EPC, split EPC, flow, pressure, split flow). Event handlers react to a
 * type change, the EPC checkbox and lower combo selections, then recompute visibility and
 * validation. The shared m_Binding flag makes handlers return early while controls are changed in
 * code, and the handlers that read m_Config expect Bind to have run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GcUtils;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using TRACE1110Utils;
using TRACE1110ConfigUI.Properties;

namespace TRACE1110ConfigUI
{
  public class InletControl : ControlBase
  {
    #region Attributes
    /// <summary>
    /// Holds only the configuration being edited. Bind replaces it with a new instance each time,
    /// so it never carries an old inlet's bindings.
    /// </summary>
    private BindingSource m_BindingSource = new BindingSource();
    /// <summary>
    /// Owning dialog that supplies the full configuration, the templates, the EPC lists and the
    /// mode flags. It stays null until Bind is called.
    /// </summary>
    private ConfigurationDialog m_ConfigUi;
    /// <summary>
    /// Position of the edited entry in InstalledInletConfigs. It is -1 until the first Bind, and
    /// SetControlLimits checks for that value before indexing.
    /// </summary>
    private int m_InletIndex = -1;
    /// <summary>
    /// The entry being edited. ApplyDefaultsFromTemplate puts a clone into the list and rebinds, so
    /// this field then refers to that new object.
    /// </summary>
    private TRACE1110Utils.TRACE1110InletConfig m_Config;
    /// <summary>
    /// Type recorded at the last bind or type change. The type handler compares against it so
    /// selection events that leave the type unchanged do nothing. (InletType)(-1) is used
    /// throughout as "no module installed".
    /// </summary>
    private InletType m_PreviousInletType = (InletType)(-1);

    /// <summary>Used to suppress events when this UI binding is changed programmatically.</summary>
    private bool m_Binding;
    #endregion
    

    /// <summary>
    /// Builds the designer controls and then wires the handlers. The handlers that touch m_Config
    /// rely on a later Bind call.
    /// </summary>
    public InletControl()
    {
      InitializeComponent();

      // Both temperature spinners share one handler, which keeps minimum and maximum from
      // crossing.
      numericUpDownMinimumTemperature.ValueChanged += OnTemperatureValueChanged;
      numericUpDownMaximumTemperature.ValueChanged += OnTemperatureValueChanged;
      comboBoxType.SelectedIndexChanged += OnComboBoxTypeSelectedIndexChanged;

      // The name is written back and validated when focus leaves, as well as through the text
      // binding set up in Bind.
      textBoxName.Leave += OnTextBoxNameLeave;
      numericUpDownMinimumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
      numericUpDownMaximumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
      numericUpDown2.Leave += OnNumericUpDownLeavePreventEmpty;
      numericUpDown1.Leave += OnNumericUpDownLeavePreventEmpty;
      numericUpDown3.Leave += OnNumericUpDownLeavePreventEmpty;

      // The handler can assign EPC numbers in demo mode and then refreshes the dependent rows.
      checkBoxEPC.CheckedChanged += OnCheckBoxEPCCheckedChanged;

      // All four lower combo boxes share one handler, because any selection changes which EPC
      // numbers the others may offer.
      comboBox1.SelectedIndexChanged += OnLowerSectionComboBoxSelectedIndexChanged;
      comboBox2.SelectedIndexChanged += OnLowerSectionComboBoxSelectedIndexChanged;
      comboBox3.SelectedIndexChanged += OnLowerSectionComboBoxSelectedIndexChanged;
      comboBox4.SelectedIndexChanged += OnLowerSectionComboBoxSelectedIndexChanged;
    }
    #region Binding
    /// <summary>Sets the binding information.</summary>  
    public void Bind(ConfigurationDialog configUi, int inletIndex)
    {
      // The try/finally resets m_Binding even if binding throws, so the handlers are not left
      // silenced.
      try
      {
        // Clearing and adding bindings raises SelectedIndexChanged and CheckedChanged; this flag
        // makes those handlers return at once.
        m_Binding = true;
        m_ConfigUi = configUi;

        // Clear all controls.
        m_InletIndex = inletIndex;
        // Bind runs again on every type change. WinForms rejects a second binding to the same
        // control property, so every control's bindings are removed first, including the ones this
        // inlet type will not rebind.
        textBoxName.DataBindings.Clear();
        comboBoxType.DataBindings.Clear();
        checkBoxEPC.DataBindings.Clear();
        numericUpDownMaximumTemperature.DataBindings.Clear();
        numericUpDownMinimumTemperature.DataBindings.Clear();
        numericUpDown1.DataBindings.Clear();
        numericUpDown2.DataBindings.Clear();
        numericUpDown3.DataBindings.Clear();
        numericUpDown4.DataBindings.Clear();
        comboBox1.DataBindings.Clear();
        comboBox2.DataBindings.Clear();
        comboBox3.DataBindings.Clear();
        comboBox4.DataBindings.Clear();

        // Create new binding source;
        // when binding is done directly with the configuration then the list order changes dynamically...
        m_BindingSource.Clear();
        // The old source is emptied before being replaced, which detaches it from the previous
        // configuration object.
        m_BindingSource = new BindingSource();

        // Note: In debug mode nothing is changed in the control-configuration.
        m_Config = m_ConfigUi.Config.InstalledInletConfigs[inletIndex];

        // Set the state of the TabPage.
        UpdateTabPageEnabledState();

        // Disable control selection.
        if (!m_ConfigUi.IsDebugModeActive && !m_ConfigUi.SupportedInletTypes.Contains(m_Config.Type))
        {
          // Outside debug mode an unsupported stored type is reset to the "none" marker and marked
          // unused. In debug mode the stored type is left as it is.
          m_Config.IsUsed = false;
          m_Config.Type = (InletType)(-1);
        }

        // No bindings if a template is not supported.
        if (m_ConfigUi.SupportedInletTypes.Contains(m_Config.Type))
        {
          // Ranges are set before any binding, so the values pushed in by the bindings meet the
          // new Minimum and Maximum.
          SetControlLimits();

          // The configuration is the only item, so every binding below reads and writes this one
          // object.
          m_BindingSource.Add(m_Config);

          // ComboBox Type (Especially to allow two non-PTV-inlets at the same time).
          BindComboBox(comboBoxType, m_BindingSource, "Type",
                       m_ConfigUi.SupportedInletTypes, type => type.ToString());

          // The name uses the default update mode, so it is written on validation. The numeric and
          // checkbox bindings below push on every change.
          textBoxName.DataBindings.Add("Text", m_BindingSource, "ModuleName");
          // Nested property paths bind straight to the range objects' limits. With formatting on
          // and OnPropertyChanged, each spinner change is written back at once.
          numericUpDownMaximumTemperature.DataBindings.Add("Value", m_BindingSource, "TemperatureConfig.UpperLimit", true,
                                                           DataSourceUpdateMode.OnPropertyChanged);
          numericUpDownMinimumTemperature.DataBindings.Add("Value", m_BindingSource, "TemperatureConfig.LowerLimit", true,
                                                           DataSourceUpdateMode.OnPropertyChanged);

          // The checkbox writes HasEpc directly. OnCheckBoxEPCCheckedChanged checks HasEpc before
          // the demo assignment, so it only acts on the first check of an inlet without an EPC.
          checkBoxEPC.DataBindings.Add("Checked", m_BindingSource, "HasEpc", true, DataSourceUpdateMode.OnPropertyChanged);
          
          // The combo rows are bound before the numeric rows. Both depend on whether m_Config is a
          // valve oven.
          BindComboBoxesInLowerSection();

          BindNumericUpDownsInLowerSection();

          // Determine changed inlet type.
          m_PreviousInletType = m_Config.Type;
        }
      }
      finally
      {
        // Handlers are live again only after the whole bind, including m_PreviousInletType, is
        // finished.
        m_Binding = false;
      }
    }

    /// <summary>
    /// Valve ovens bind all four combos to auxiliary EPC numbers. Other inlets bind gas, EPC and
    /// split EPC and leave comboBox4 unbound. Each EPC combo gets the available set plus the number
    /// currently assigned.
    /// </summary>
    private void BindComboBoxesInLowerSection()
    {
      // One available-EPC set is fetched and shared by every combo in this pass.
      HashSet<EPCNumber> availableEpcList = m_ConfigUi.GetAvailableEPCs();
      ValveOvenConfig valveOvenConfig = m_Config as ValveOvenConfig;
      // The template is looked up by the current type. It is used only for the supported gas list
      // of non-valve-oven inlets.
      TRACE1110InletConfig templateConfig = m_ConfigUi.GetDeviceTemplate(m_Config.Type);

      // The runtime type of the configuration, not the Type property, selects the layout.
      if (valveOvenConfig != null)
      {
        labelComboBox1.Text = Resources.LabelTextAuxAEPC;
        BindComboBox(comboBox1, m_BindingSource, "AuxAEPCNumber",
                     availableEpcList, epc => epc.ToString(),
                     valveOvenConfig.AuxAEPCNumber);
        
        labelComboBox2.Text = Resources.LabelTextAuxBEPC;
        BindComboBox(comboBox2, m_BindingSource, "AuxBEPCNumber",
                     availableEpcList, epc => epc.ToString(),
                     valveOvenConfig.AuxBEPCNumber);
        
        labelComboBox3.Text = Resources.LabelTextAuxCEPC;
        BindComboBox(comboBox3, m_BindingSource, "AuxCEPCNumber",
                     availableEpcList, epc => epc.ToString(),
                     valveOvenConfig.AuxCEPCNumber);
      
        labelComboBox4.Text = Resources.LabelTextAuxDEPC;
        BindComboBox(comboBox4, m_BindingSource, "AuxDEPCNumber",
                     availableEpcList, epc => epc.ToString(),
                     valveOvenConfig.AuxDEPCNumber);
      }
      else
      {
        // Carrier gas selection for usual inlets but not for valve ovens.
        labelComboBox1.Text = Resources.LabelTextCarrierGas;
        // Without a template, comboBox1 keeps its carrier-gas label but gets no binding.
        if (templateConfig != null)
        {
          BindComboBox(comboBox1, m_BindingSource, "UsedGasType",
                       templateConfig.SupportedGasTypes, gas => gas.ToString());
        }

        // Rows 2 and 3 reuse the generic combos for the main and split EPC numbers.
        labelComboBox2.Text = Resources.LabelTextEPCNumber;
        BindComboBox(comboBox2, m_BindingSource, "EPCNumber",
                     availableEpcList, epc => epc.ToString(),
                     m_Config.EPCNumber);
        
        labelComboBox3.Text = Resources.LabelTextSplitEPCNumber;
        BindComboBox(comboBox3, m_BindingSource, "SplitEPCNumber",
                     availableEpcList, epc => epc.ToString(),
                     m_Config.SplitEPCNumber);
      }
    }

    /// <summary>
    /// Mirrors the combo layout. Valve ovens bind four auxiliary pressure upper limits; other
    /// inlets bind flow, pressure and split flow, and numericUpDown4 stays unbound.
    /// </summary>
    private void BindNumericUpDownsInLowerSection()
    {
      if (m_Config as ValveOvenConfig != null)
      {
        labelNumericUpDown1.Text = Resources.LabelTextAuxAMaxPressure;
        // Each spinner edits only the UpperLimit of its range object; the LowerLimit comes from
        // the template in SetControlLimitsForLowerSection.
        numericUpDown1.DataBindings.Add("Value", m_BindingSource, "AuxAPressureConfig.UpperLimit", true,
                                        DataSourceUpdateMode.OnPropertyChanged);
        
        labelNumericUpDown2.Text = Resources.LabelTextAuxBMaxPressure;
        numericUpDown2.DataBindings.Add("Value", m_BindingSource, "AuxBPressureConfig.UpperLimit", true,
                                        DataSourceUpdateMode.OnPropertyChanged);
        
        labelNumericUpDown3.Text = Resources.LabelTextAuxCMaxPressure;
        numericUpDown3.DataBindings.Add("Value", m_BindingSource, "AuxCPressureConfig.UpperLimit", true,
                                        DataSourceUpdateMode.OnPropertyChanged);
      
        labelNumericUpDown4.Text = Resources.LabelTextAuxDMaxPressure;
        numericUpDown4.DataBindings.Add("Value", m_BindingSource, "AuxDPressureConfig.UpperLimit", true,
                                        DataSourceUpdateMode.OnPropertyChanged);
      }
      else
      {
        // Rows 1 to 3 pair with EPC combos 1 to 3: flow with EPC, pressure, and split flow with
        // split EPC.
        labelNumericUpDown1.Text = Resources.LabelTextMaximumFlow;
        numericUpDown1.DataBindings.Add("Value", m_BindingSource, "FlowConfig.UpperLimit", true,
                                        DataSourceUpdateMode.OnPropertyChanged);

        labelNumericUpDown2.Text = Resources.LabelTextMaximumPressure;
        numericUpDown2.DataBindings.Add("Value", m_BindingSource, "PressureConfig.UpperLimit", true,
                                        DataSourceUpdateMode.OnPropertyChanged);

        labelNumericUpDown3.Text = Resources.LabelTextMaximumSplitFlow;
        numericUpDown3.DataBindings.Add("Value", m_BindingSource, "SplitFlowConfig.UpperLimit", true,
                                        DataSourceUpdateMode.OnPropertyChanged);
      }
    }

    /// <summary>
    /// Rebinding the combos raises SelectedIndexChanged. OnLowerSectionComboBoxSelectedIndexChanged
    /// would call this method again, so the flag stops that recursion.
    /// </summary>
    internal override void RefreshAvailableEPCNumbers()
    {
      try
      {
        m_Binding = true;

        base.RefreshAvailableEPCNumbers();
        // The lower combos are rebound against the freshly fetched available set.
        BindComboBoxesInLowerSection();
      }
      finally
      {
        m_Binding = false;
      }
    }

    #endregion Binding
    #region EventHandler for control changes
    /// <summary>
    /// Handles a user change of the inlet type. It is ignored while binding, including the Bind
    /// call made from ApplyDefaultsFromTemplate.
    /// </summary>
    private void OnComboBoxTypeSelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_Binding)
      {
        return;
      }
      // Work is done only when the type really differs from the last recorded one.
      if (m_Config.Type != m_PreviousInletType)
      {
        // Choosing the "none" marker makes the inlet unused; any other type makes it used.
        m_Config.IsUsed = (m_Config.Type != (InletType)(-1));

        // Ranges for the new type are set before the template replaces the configuration.
        SetControlLimits();

        // Apply defaults from Template.
        ApplyDefaultsFromTemplate();

        // Enable/Disable controls.
        EnableDisableControls();

        // Validate controls.
        ValidateControls();
      }

      // Recorded even when nothing changed, so the next comparison starts from the current type.
      m_PreviousInletType = m_Config.Type;
    }

    /// <summary>
    /// Handles a change of the EPC checkbox. Any change that is not a first demo-mode check only
    /// refreshes the enabled states and validation.
    /// </summary>
    private void OnCheckBoxEPCCheckedChanged(object sender, EventArgs e)
    {
      if (m_Binding)
      {
        return;
      }

      // If checkbox EPC was checked then apply defaults for this module
      // but only in demo mode. In real mode the EPC numbers are still
      // unknown until communication was made. In demo mode available
      // EPC numbers exists and can be used in combo boxes for selection.

      if (checkBoxEPC.Checked && !m_Config.HasEpc && m_ConfigUi.Config.OperationMode == OperationMode.Demo)
      {
        // The available set is read once. Both passes of the loop below test candidates against
        // this same snapshot.
        HashSet<EPCNumber> availableEpcNumbers = m_ConfigUi.GetAvailableEPCs();

        // Two loops: First assign it with valid CreateSplitEpcNumber() and second try to correct some errors.
        foreach (bool validateSplitEpc in new[] { true, false })
        {
          // The cast is repeated in each pass; the branch pairs each EPC field with the range
          // object of its row.
          ValveOvenConfig valveOvenConfig = m_Config as ValveOvenConfig;
          if (valveOvenConfig != null)
          {
            // Check or create valid EPCs for valve oven.
            valveOvenConfig.AuxAEPCNumber = GetValidEPCNumberForDemoMode(valveOvenConfig.AuxAEPCNumber,
              availableEpcNumbers, valveOvenConfig.AuxAPressureConfig, validateSplitEpc);
            // Each auxiliary EPC is checked or replaced in turn, and the result is written back
            // before the next call.
            valveOvenConfig.AuxBEPCNumber = GetValidEPCNumberForDemoMode(valveOvenConfig.AuxBEPCNumber,
              availableEpcNumbers, valveOvenConfig.AuxBPressureConfig, validateSplitEpc);
            valveOvenConfig.AuxCEPCNumber = GetValidEPCNumberForDemoMode(valveOvenConfig.AuxCEPCNumber,
              availableEpcNumbers, valveOvenConfig.AuxCPressureConfig, validateSplitEpc);
            valveOvenConfig.AuxDEPCNumber = GetValidEPCNumberForDemoMode(valveOvenConfig.AuxDEPCNumber,
              availableEpcNumbers, valveOvenConfig.AuxDPressureConfig, validateSplitEpc);
          }
          else
          {
            // Check or create valid EPCs for standard inlets.
            m_Config.EPCNumber
              = GetValidEPCNumberForDemoMode(m_Config.EPCNumber, availableEpcNumbers, m_Config.FlowConfig, validateSplitEpc);
            // The standard inlet pairs its main EPC with FlowConfig and its split EPC with
            // SplitFlowConfig.
            m_Config.SplitEPCNumber = GetValidEPCNumberForDemoMode(m_Config.SplitEPCNumber, availableEpcNumbers,
                                                                   m_Config.SplitFlowConfig, validateSplitEpc);
          }
        }

        // Update selection from comboboxes.
        m_Config.HasEpc = true;
        // Rebinds the combos with the guard set, so they show the numbers just assigned without
        // re-entering the combo handler.
        RefreshAvailableEPCNumbers();
      }

      // Enable/Disable controls.
      EnableDisableControls();

      // Validate controls.
      ValidateControls();
    }

    /// <summary>
    /// Keeps minimum at or below maximum. If maximum is 200, raising minimum to 150 lifts the
    /// maximum spinner's Minimum to 150. Lowering maximum to 180 caps the minimum spinner at 180.
    /// There is no m_Binding check, so this also runs when the bindings load values.
    /// </summary>
    private void OnTemperatureValueChanged(object sender, EventArgs e)
    {
      // Set the minimum value of the upper limit to the lower limit temperature.
      if (sender == numericUpDownMinimumTemperature)
      {
        numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Value;
      }
      // Set the maximum value of the lower limit to the upper limit temperature.
      else if (sender == numericUpDownMaximumTemperature)
      {
        numericUpDownMinimumTemperature.Maximum = numericUpDownMaximumTemperature.Value;
      }
    }

    /// <summary>
    /// Writes the typed name directly and revalidates, with no m_Binding check.
    /// </summary>
    private void OnTextBoxNameLeave(object sender, EventArgs e)
    {
      m_Config.ModuleName = textBoxName.Text;
      ValidateControls();
    }

    /// <summary>
    /// Handles any lower combo selection by refreshing the EPC lists, then visibility, then errors.
    /// </summary>
    private void OnLowerSectionComboBoxSelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_Binding)
      {
        return;
      }
      // Refresh available combo box lists after changes.
      RefreshAvailableEPCNumbers();

      // Enable/Disable controls.
      EnableDisableControls();

      // Validate controls.
      ValidateControls();
    }
    #endregion EventHandler for control changes

    /// <summary>
    /// Exchanges the current configuration with the template
    /// of the selected inlet type.
    /// </summary>
    private void ApplyDefaultsFromTemplate()
    {
      // Set new module-configuration by using the device-template.
      TRACE1110Utils.TRACE1110InletConfig newModule = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
      // Without a template for the type, the current configuration is kept unchanged.
      if (newModule != null)
      {
        // Clone new module config to not set it as reference.
        TRACE1110InletConfig clonedNewModule = newModule.Clone() as TRACE1110InletConfig;
        // If the clone is not an inlet configuration, nothing is replaced.
        if (clonedNewModule != null)
        {
          // Restore the prior config values for module name, *is used*, *location* and *index*.
          clonedNewModule.ModuleName = m_Config.ModuleName;
          // Only name, use flag, location and index carry over; every other value comes from the
          // template.
          clonedNewModule.IsUsed = m_Config.IsUsed;
          clonedNewModule.Location = m_Config.Location;
          clonedNewModule.Index = m_Config.Index;

          // Exchange new and current module-config.
          m_ConfigUi.Config.InstalledInletConfigs[m_InletIndex] = clonedNewModule;
          // Rebinds so this control edits the clone. The m_Binding guard inside Bind keeps the
          // type handler from running again.
          Bind(m_ConfigUi, m_InletIndex);
        }
      }
    }
    
    #region Input-field validation methods
    /// <summary>Validate the control values and update the error display.</summary>
    protected override void ValidateControls()
    {
      // Errors are cleared first, so problems the user has fixed disappear.
      ClearErrors();
      string errorText;

      // Only validate used control-configurations.
      if (m_Config.IsUsed)
      {
        // Name validation
        if (!m_ConfigUi.CheckModuleNameIsValid(m_Config, out errorText) ||
            !m_ConfigUi.CheckModuleNameUnique(m_Config, out errorText))
        {
          // Both checks write errorText. Because of the short-circuit, the message shown is from
          // the first check that fails, and uniqueness is not checked for an invalid name.
          SetError(textBoxName, errorText);
        }

        // Max count of PTVs and valve ovens are both one per system.
        if (m_Config.Type == InletType.Ptv)
        {
          // The count is above 1 only when another PTV exists besides this one. The error is set
          // on the control being validated.
          if (m_ConfigUi.GetInletCount(InletType.Ptv) > 1)
          {
            SetError(comboBoxType, Resources.ERR_OnlyOnePtv);
          }
        }
        else if (m_Config.Type == InletType.ValveOven)
        {
          if (m_ConfigUi.GetInletCount(InletType.ValveOven) > 1)
          {
            SetError(comboBoxType, Resources.ERR_OnlyOneValveOven);
          }
        }
      }
    }

    /// <summary>
    /// Sets the specific control limits of the current property.
    /// This is part of the GUI refreshment. The device template limits
    /// are the basis for the range configuration objects but installed
    /// device values overwrite them for label appearance. This enables
    /// specific different labels for each device.
    /// </summary>
    protected override void SetControlLimits()
    {
      // Set generic settings first.
      base.SetControlLimits();

      // Set additional device specified settings for this inlet.
      TRACE1110InletConfig templateConfig = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
      // Temperature ranges are set only when the template defines a temperature range; otherwise
      // the previous settings stay.
      if ((templateConfig != null) && (templateConfig.TemperatureConfig != null))
      {
        // Get installed value for range on the label.
        double inletRangeLabelUpperLimit;
        // The installed entry's label limit is preferred over the template's for the upper bound.
        // The template is used when no entry or index exists.
        if ((m_ConfigUi.Config.InstalledInletConfigs != null) &&
            (m_InletIndex != -1) &&
            (m_ConfigUi.Config.InstalledInletConfigs[m_InletIndex].TemperatureConfig != null))
        {
          inletRangeLabelUpperLimit
            = m_ConfigUi.Config.InstalledInletConfigs[m_InletIndex].TemperatureConfig.RangeLabelUpperLimit;
        }
        else
        {
          inletRangeLabelUpperLimit = templateConfig.TemperatureConfig.RangeLabelUpperLimit;
        }

        // Temperature.
        numericUpDownMaximumTemperature.DecimalPlaces = numericUpDownMinimumTemperature.DecimalPlaces
          = templateConfig.TemperatureConfig.Digits;
        
        // Both spinners get the same range, e.g. template lower limit -50 and installed label
        // limit 450 give -50..450. OnTemperatureValueChanged narrows this again once values
        // change.
        numericUpDownMaximumTemperature.Maximum = numericUpDownMinimumTemperature.Maximum = (decimal)inletRangeLabelUpperLimit;
        
        numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Minimum = (decimal)templateConfig.TemperatureConfig.LowerLimit;
        
        // Both range labels show the same text, built from the template lower limit and the chosen
        // upper limit.
        labelRangeMaximumTemperature.Text = labelRangeMinimumTemperature.Text 
          = GetRangeLabel(templateConfig.TemperatureConfig, templateConfig.TemperatureConfig.LowerLimit, inletRangeLabelUpperLimit);
      }
      
      // Set the lower section of the GUI refreshment of the current property.
      SetControlLimitsForLowerSection();
    }

    /// <summary>
    /// Sets the lower-section ranges from the template of the current type. The template's runtime
    /// type, not m_Config's, picks valve-oven or standard rows.
    /// </summary>
    private void SetControlLimitsForLowerSection()
    {
      // Set additional device specified settings for this inlet.
      InletConfig templateConfig = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
      
      ValveOvenConfig valveOvenConfig = templateConfig as ValveOvenConfig;
      if (valveOvenConfig != null)
      {
        // Valve-oven templates set all four rows from their auxiliary pressure ranges.
        SetControlLimitsForNumericUpDown(numericUpDown1, labelRange1, valveOvenConfig.AuxAPressureConfig);
        SetControlLimitsForNumericUpDown(numericUpDown2, labelRange2, valveOvenConfig.AuxBPressureConfig);
        SetControlLimitsForNumericUpDown(numericUpDown3, labelRange3, valveOvenConfig.AuxCPressureConfig);
        SetControlLimitsForNumericUpDown(numericUpDown4, labelRange4, valveOvenConfig.AuxDPressureConfig);
      }
      else if (templateConfig != null)
      {
        SetControlLimitsForNumericUpDown(numericUpDown1, labelRange1, templateConfig.FlowConfig);
        SetControlLimitsForNumericUpDown(numericUpDown2, labelRange2, templateConfig.PressureConfig);
        // For InletType.None only flow and pressure ranges are set; row 3 keeps its previous
        // limits.
        if (templateConfig.Type != InletType.None)
        {
          SetControlLimitsForNumericUpDown(numericUpDown3, labelRange3, ((TRACE1110InletConfig)templateConfig).SplitFlowConfig);
        }
      }
    }

    /// <summary>
    /// A null control or range skips the row and leaves its previous limits.
    /// </summary>
    private void SetControlLimitsForNumericUpDown(NumericUpDown numericUpDown, Label rangeLabel, PropertyConfig property)
    {
      if ((numericUpDown == null) || (property == null))
      {
        return;
      }

      // Decimal places come from the range's Digits; the double limits are converted to decimal
      // for the spinner.
      numericUpDown.DecimalPlaces = property.Digits;
      numericUpDown.Maximum = (decimal)property.UpperLimit;
      numericUpDown.Minimum = (decimal)property.LowerLimit;
      rangeLabel.Text = GetRangeLabel(property);
    }
    #endregion
    #region Update enabled states of controls
    /// <summary>
    /// The tab is enabled only for a supported type, and then only in demo mode or when a module is
    /// installed.
    /// </summary>
    internal override void UpdateTabPageEnabledState()
    {
      if ((TabPage != null) && (m_ConfigUi != null))
      {
        TabPage.Enabled = m_ConfigUi.SupportedInletTypes.Contains(m_Config.Type) &&
                          (m_ConfigUi.IsDemoModeActive || (m_Config.Type != (InletType)(-1)));
      }
    }

    /// <summary>
    /// Recomputes visibility and enabled state for every row from the type, template, EPC checkbox
    /// and mode. For example, a demo-mode PTV with EPCNumber 3 and SplitEPCNumber 0 shows rows 1
    /// and 2 fully and combo 3, hides numeric row 3 and hides row 4.
    /// </summary>
    protected override void EnableDisableControls()
    {
      base.EnableDisableControls();

      TRACE1110InletConfig templateConfig = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
      
      // A PTV always has an EPC. Setting Checked raises CheckedChanged only on a real change, so
      // the handler, which calls back here, re-enters at most once.
      bool forcedEpc = (m_Config.Type == InletType.Ptv);
      if (forcedEpc)
      {
        checkBoxEPC.Checked = true;
      }
      
      // Name, name label and EPC checkbox appear only when a module is installed.
      bool moduleInstalled = (m_Config.Type != (InletType)(-1));

      labelName.Visible = textBoxName.Visible = checkBoxEPC.Visible
                          = labelName.Enabled = textBoxName.Enabled
                                                = moduleInstalled;

      // The type combo and the editable EPC controls all depend on demo mode.
      bool operationModeDemo = m_ConfigUi.Config.OperationMode == OperationMode.Demo;

      // Read after the PTV forcing above, so it includes that forced check.
      bool hasEpc = checkBoxEPC.Checked;
      bool debugMode = m_ConfigUi.IsDebugModeActive;

      comboBoxType.Enabled = operationModeDemo;
      
      // All six temperature controls need an installed module and a template for the type.
      labelMaximumTemperature.Enabled = labelMaximumTemperature.Visible = labelRangeMaximumTemperature.Visible
                                                                        = labelRangeMaximumTemperature.Enabled
                                                                          = numericUpDownMaximumTemperature.Visible
                                                                            = numericUpDownMaximumTemperature.Enabled
                                                                              = labelMinimumTemperature.Visible
                                                                                =
                                                                                labelMinimumTemperature.Enabled
                                                                                  = labelRangeMinimumTemperature.Visible
                                                                                    =
                                                                                    labelRangeMinimumTemperature.Enabled
                                                                                      =
                                                                                      numericUpDownMinimumTemperature
                                                                                        .Visible
                                                                                        =
                                                                                        numericUpDownMinimumTemperature
                                                                                          .Enabled = (moduleInstalled) &&
                                                                                                     (templateConfig != null);
      
      // The checkbox is editable only for an installed, non-PTV module with a template, in demo
      // mode.
      checkBoxEPC.Enabled = ((moduleInstalled) && (operationModeDemo) && (!forcedEpc) && (templateConfig != null));

      // Valve oven configuration holds additional EPC numbers.
      ValveOvenConfig valveOvenConfig = m_Config as ValveOvenConfig;

      // hasEpc1 to hasEpc3 come from the template, and the auxiliary flags below come from the
      // edited configuration.
      bool hasEpc1 = ((templateConfig != null) && (templateConfig.FlowConfig != null) &&
                      (templateConfig.Type != InletType.ValveOven));

      // Pressure and split-flow rows exist only for the PTV and Col types.
      bool hasEpc2 = ((templateConfig != null) && (templateConfig.PressureConfig != null) &&
                      ((templateConfig.Type == InletType.Ptv) || (templateConfig.Type == InletType.Col)));

      bool hasEpc3 = ((templateConfig != null) && (templateConfig.SplitFlowConfig != null) &&
                      ((templateConfig.Type == InletType.Ptv) || (templateConfig.Type == InletType.Col)));


      // Each auxiliary flag needs a valve-oven configuration with that row's pressure range.
      bool hasEpcAux1 = ((valveOvenConfig != null) && (valveOvenConfig.AuxAPressureConfig != null));
      bool hasEpcAux2 = ((valveOvenConfig != null) && (valveOvenConfig.AuxBPressureConfig != null));
      bool hasEpcAux3 = ((valveOvenConfig != null) && (valveOvenConfig.AuxCPressureConfig != null));
      bool hasEpcAux4 = ((valveOvenConfig != null) && (valveOvenConfig.AuxDPressureConfig != null));

      // Combo rows are visible in demo or debug mode but editable only in demo mode, so debug mode
      // shows them read-only.
      labelComboBox1.Visible = (hasEpc) && (((hasEpc1) && (m_Config.EPCNumber != 0)) || ((hasEpcAux1) && ((m_ConfigUi.IsDemoModeActive) || (debugMode))));
      comboBox1.Visible = labelComboBox1.Visible;

      labelComboBox1.Enabled = comboBox1.Enabled = (hasEpc) && (((hasEpc1) && (m_Config.EPCNumber != 0)) || ((hasEpcAux1) && (m_ConfigUi.IsDemoModeActive)));
      
      // A numeric row needs a nonzero EPC number in its own row; the auxiliary parts are evaluated
      // only when the matching flag shows a valve oven.
      labelNumericUpDown1.Visible = labelRange1.Visible = numericUpDown1.Visible
                                                          = labelNumericUpDown1.Enabled = labelRange1.Enabled
                                                                                            = numericUpDown1.Enabled = (hasEpc) && ((hasEpc1) && (m_Config.EPCNumber != 0) || (hasEpcAux1) && (valveOvenConfig.AuxAEPCNumber != 0));

      // The combo in row 2 is keyed on hasEpc1, while its numeric field below is keyed on hasEpc2.
      labelComboBox2.Visible = (hasEpc) && ((hasEpc1) || (hasEpcAux2)) && (m_ConfigUi.IsDemoModeActive || debugMode);
      comboBox2.Visible = labelComboBox2.Visible;
      
      labelComboBox2.Enabled = (hasEpc) && ((hasEpc1) || (hasEpcAux2)) && (m_ConfigUi.IsDemoModeActive);
      comboBox2.Enabled = labelComboBox2.Enabled;

      labelNumericUpDown2.Visible = labelRange2.Visible = numericUpDown2.Visible
                                                          = labelNumericUpDown2.Enabled = labelRange2.Enabled
                                                                                            = numericUpDown2.Enabled = (hasEpc) && ((hasEpc2) && (m_Config.EPCNumber != 0) || (hasEpcAux2) && (valveOvenConfig.AuxBEPCNumber != 0));

      labelComboBox3.Visible = (hasEpc) && ((hasEpc3) || (hasEpcAux3)) && (m_ConfigUi.IsDemoModeActive || debugMode);
      comboBox3.Visible = labelComboBox3.Visible;

      labelComboBox3.Enabled = (hasEpc) && ((hasEpc3) || (hasEpcAux3)) && (m_ConfigUi.IsDemoModeActive);
      comboBox3.Enabled = labelComboBox3.Enabled;

      // Row 3 uses the split EPC number for standard inlets and the third auxiliary EPC for valve
      // ovens.
      labelNumericUpDown3.Visible = labelRange3.Visible = numericUpDown3.Visible
                                                          = labelNumericUpDown3.Enabled = labelRange3.Enabled
                                                                                            = numericUpDown3.Enabled = (hasEpc) && ((hasEpc3) && (m_Config.SplitEPCNumber != 0) || (hasEpcAux3) && (valveOvenConfig.AuxCEPCNumber != 0));

      // Valve oven supports 4 external EPCs. This is a temporarily solution to expand
      // the TRACE controller compatibility of this TRACE Plus firmware.
      labelComboBox4.Visible = (hasEpc) && ((hasEpcAux4) && (debugMode || m_ConfigUi.IsDemoModeActive));
      // Row 4 exists only for valve ovens with a fourth auxiliary pressure range.
      comboBox4.Visible = labelComboBox4.Visible;

      labelComboBox4.Enabled = (hasEpc) && ((hasEpcAux4) && (m_ConfigUi.IsDemoModeActive));
      comboBox4.Enabled = labelComboBox4.Enabled;

      labelRange4.Visible = numericUpDown4.Visible
                                                          = labelNumericUpDown4.Enabled = labelRange4.Enabled
                                                                                            = numericUpDown4.Enabled = (hasEpc) && ((hasEpcAux4) && (valveOvenConfig.AuxDEPCNumber != 0));
      // The row-4 label copies the range label's visibility set just above.
      labelNumericUpDown4.Visible = labelRange4.Visible;
    }

    /// <summary>
    /// Refreshes enabled states after the installed configuration is updated, then keeps the stored
    /// upper temperature inside the spinner's range.
    /// </summary>
    public void EnableDisableControlsAfterGetConfig()
    {
      EnableDisableControls();

      // Adjust maximum values of the temperature NumericUpDown fields restrainded by the template limits
      // after installed-configuration-update
      if (m_Config.TemperatureConfig != null)
      {
        // If the stored upper limit is 480 and the spinner's Maximum is 450, the spinner shows
        // 450. Through the OnPropertyChanged binding this also writes 450 back to the
        // configuration.
        if ((decimal)m_Config.TemperatureConfig.UpperLimit <= this.numericUpDownMaximumTemperature.Maximum)
        {
          this.numericUpDownMaximumTemperature.Value = (decimal)m_Config.TemperatureConfig.UpperLimit;
        }
        else
        {
          this.numericUpDownMaximumTemperature.Value = this.numericUpDownMaximumTemperature.Maximum;
        }
      }
    }

    #endregion Update enabled states of controls
    #region Disabling all Controls

    /// <summary>Disable all controls.</summary>
    private void DisableAllControls()
    {
      // The real type is saved so it can be restored after the forced "none" pass.
      var inletType = m_Config.Type;

      // Disable all controls.
      m_Config.Type = (InletType)(-1);
      // With the "none" marker every row computes to hidden or disabled.
      EnableDisableControls();

      m_Config.Type = inletType;
    }

    #endregion  Disabling all Controls
    #region Component Designer generated code

    /// <summary>
    /// Disposes designer components when present, then the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. The decimal(int[]) constants give the temperature spinners an initial range
    /// of -100 to 500; SetControlLimits replaces this range once a template is known.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(InletControl));
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.labelName = new System.Windows.Forms.Label();
      this.comboBoxType = new System.Windows.Forms.ComboBox();
      this.labelType = new System.Windows.Forms.Label();
      this.labelMaximumTemperature = new System.Windows.Forms.Label();
      this.numericUpDownMaximumTemperature = new System.Windows.Forms.NumericUpDown();
      this.labelMinimumTemperature = new System.Windows.Forms.Label();
      this.numericUpDownMinimumTemperature = new System.Windows.Forms.NumericUpDown();
      this.labelNumericUpDown2 = new System.Windows.Forms.Label();
      this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
      this.labelNumericUpDown1 = new System.Windows.Forms.Label();
      this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
      this.labelRangeMaximumTemperature = new System.Windows.Forms.Label();
      this.labelRangeMinimumTemperature = new System.Windows.Forms.Label();
      this.labelRange2 = new System.Windows.Forms.Label();
      this.labelRange1 = new System.Windows.Forms.Label();
      this.comboBox1 = new System.Windows.Forms.ComboBox();
      this.labelComboBox1 = new System.Windows.Forms.Label();
      this.checkBoxEPC = new System.Windows.Forms.CheckBox();
      this.labelComboBox2 = new System.Windows.Forms.Label();
      this.comboBox2 = new System.Windows.Forms.ComboBox();
      this.labelComboBox3 = new System.Windows.Forms.Label();
      this.comboBox3 = new System.Windows.Forms.ComboBox();
      this.labelRange3 = new System.Windows.Forms.Label();
      this.labelNumericUpDown3 = new System.Windows.Forms.Label();
      this.numericUpDown3 = new System.Windows.Forms.NumericUpDown();
      this.labelComboBox4 = new System.Windows.Forms.Label();
      this.comboBox4 = new System.Windows.Forms.ComboBox();
      this.labelRange4 = new System.Windows.Forms.Label();
      this.labelNumericUpDown4 = new System.Windows.Forms.Label();
      this.numericUpDown4 = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).BeginInit();
      this.SuspendLayout();
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.textBoxName.Name = "textBoxName";
      // 
      // labelName
      // 
      resources.ApplyResources(this.labelName, "labelName");
      this.labelName.Name = "labelName";
      // 
      // comboBoxType
      // 
      this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxType.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxType, "comboBoxType");
      this.comboBoxType.Name = "comboBoxType";
      // 
      // labelType
      // 
      resources.ApplyResources(this.labelType, "labelType");
      this.labelType.Name = "labelType";
      // 
      // labelMaximumTemperature
      // 
      resources.ApplyResources(this.labelMaximumTemperature, "labelMaximumTemperature");
      this.labelMaximumTemperature.Name = "labelMaximumTemperature";
      // 
      // numericUpDownMaximumTemperature
      // 
      resources.ApplyResources(this.numericUpDownMaximumTemperature, "numericUpDownMaximumTemperature");
      this.numericUpDownMaximumTemperature.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numericUpDownMaximumTemperature.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
      this.numericUpDownMaximumTemperature.Name = "numericUpDownMaximumTemperature";
      // 
      // labelMinimumTemperature
      // 
      resources.ApplyResources(this.labelMinimumTemperature, "labelMinimumTemperature");
      this.labelMinimumTemperature.Name = "labelMinimumTemperature";
      // 
      // numericUpDownMinimumTemperature
      // 
      resources.ApplyResources(this.numericUpDownMinimumTemperature, "numericUpDownMinimumTemperature");
      this.numericUpDownMinimumTemperature.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numericUpDownMinimumTemperature.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
      this.numericUpDownMinimumTemperature.Name = "numericUpDownMinimumTemperature";
      // 
      // labelNumericUpDown2
      // 
      this.labelNumericUpDown2.AllowDrop = true;
      resources.ApplyResources(this.labelNumericUpDown2, "labelNumericUpDown2");
      this.labelNumericUpDown2.Name = "labelNumericUpDown2";
      // 
      // numericUpDown2
      // 
      resources.ApplyResources(this.numericUpDown2, "numericUpDown2");
      this.numericUpDown2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this.numericUpDown2.Name = "numericUpDown2";
      // 
      // labelNumericUpDown1
      // 
      resources.ApplyResources(this.labelNumericUpDown1, "labelNumericUpDown1");
      this.labelNumericUpDown1.Name = "labelNumericUpDown1";
      // 
      // numericUpDown1
      // 
      resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
      this.numericUpDown1.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numericUpDown1.Name = "numericUpDown1";
      // 
      // labelRangeMaximumTemperature
      // 
      resources.ApplyResources(this.labelRangeMaximumTemperature, "labelRangeMaximumTemperature");
      this.labelRangeMaximumTemperature.Name = "labelRangeMaximumTemperature";
      // 
      // labelRangeMinimumTemperature
      // 
      resources.ApplyResources(this.labelRangeMinimumTemperature, "labelRangeMinimumTemperature");
      this.labelRangeMinimumTemperature.Name = "labelRangeMinimumTemperature";
      // 
      // labelRange2
      // 
      resources.ApplyResources(this.labelRange2, "labelRange2");
      this.labelRange2.Name = "labelRange2";
      // 
      // labelRange1
      // 
      resources.ApplyResources(this.labelRange1, "labelRange1");
      this.labelRange1.Name = "labelRange1";
      // 
      // comboBox1
      // 
      this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox1.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox1, "comboBox1");
      this.comboBox1.Name = "comboBox1";
      // 
      // labelComboBox1
      // 
      resources.ApplyResources(this.labelComboBox1, "labelComboBox1");
      this.labelComboBox1.Name = "labelComboBox1";
      // 
      // checkBoxEPC
      // 
      resources.ApplyResources(this.checkBoxEPC, "checkBoxEPC");
      this.checkBoxEPC.Name = "checkBoxEPC";
      this.checkBoxEPC.UseVisualStyleBackColor = true;
      // 
      // labelComboBox2
      // 
      resources.ApplyResources(this.labelComboBox2, "labelComboBox2");
      this.labelComboBox2.Name = "labelComboBox2";
      // 
      // comboBox2
      // 
      this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox2.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox2, "comboBox2");
      this.comboBox2.Name = "comboBox2";
      // 
      // labelComboBox3
      // 
      resources.ApplyResources(this.labelComboBox3, "labelComboBox3");
      this.labelComboBox3.Name = "labelComboBox3";
      // 
      // comboBox3
      // 
      this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox3.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox3, "comboBox3");
      this.comboBox3.Name = "comboBox3";
      // 
      // labelRange3
      // 
      resources.ApplyResources(this.labelRange3, "labelRange3");
      this.labelRange3.Name = "labelRange3";
      // 
      // labelNumericUpDown3
      // 
      this.labelNumericUpDown3.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
      resources.ApplyResources(this.labelNumericUpDown3, "labelNumericUpDown3");
      this.labelNumericUpDown3.BackColor = System.Drawing.SystemColors.Control;
      this.labelNumericUpDown3.Name = "labelNumericUpDown3";
      // 
      // numericUpDown3
      // 
      this.numericUpDown3.AllowDrop = true;
      resources.ApplyResources(this.numericUpDown3, "numericUpDown3");
      this.numericUpDown3.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numericUpDown3.Name = "numericUpDown3";
      // 
      // labelComboBox4
      // 
      resources.ApplyResources(this.labelComboBox4, "labelComboBox4");
      this.labelComboBox4.Name = "labelComboBox4";
      // 
      // comboBox4
      // 
      this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox4.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox4, "comboBox4");
      this.comboBox4.Name = "comboBox4";
      // 
      // labelRange4
      // 
      resources.ApplyResources(this.labelRange4, "labelRange4");
      this.labelRange4.Name = "labelRange4";
      // 
      // labelNumericUpDown4
      // 
      resources.ApplyResources(this.labelNumericUpDown4, "labelNumericUpDown4");
      this.labelNumericUpDown4.BackColor = System.Drawing.SystemColors.Control;
      this.labelNumericUpDown4.Name = "labelNumericUpDown4";
      // 
      // numericUpDown4
      // 
      resources.ApplyResources(this.numericUpDown4, "numericUpDown4");
      this.numericUpDown4.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.numericUpDown4.Name = "numericUpDown4";
      // 
      // InletControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.comboBox4);
      this.Controls.Add(this.labelRange4);
      this.Controls.Add(this.labelNumericUpDown4);
      this.Controls.Add(this.numericUpDown4);
      this.Controls.Add(this.comboBox3);
      this.Controls.Add(this.labelRange3);
      this.Controls.Add(this.labelNumericUpDown3);
      this.Controls.Add(this.numericUpDown3);
      this.Controls.Add(this.comboBox2);
      this.Controls.Add(this.checkBoxEPC);
      this.Controls.Add(this.comboBox1);
      this.Controls.Add(this.labelRange1);
      this.Controls.Add(this.labelRange2);
      this.Controls.Add(this.labelRangeMinimumTemperature);
      this.Controls.Add(this.labelRangeMaximumTemperature);
      this.Controls.Add(this.labelNumericUpDown1);
      this.Controls.Add(this.numericUpDown1);
      this.Controls.Add(this.labelNumericUpDown2);
      this.Controls.Add(this.numericUpDown2);
      this.Controls.Add(this.labelMinimumTemperature);
      this.Controls.Add(this.numericUpDownMinimumTemperature);
      this.Controls.Add(this.labelMaximumTemperature);
      this.Controls.Add(this.numericUpDownMaximumTemperature);
      this.Controls.Add(this.labelType);
      this.Controls.Add(this.comboBoxType);
      this.Controls.Add(this.labelName);
      this.Controls.Add(this.textBoxName);
      this.Controls.Add(this.labelComboBox1);
      this.Controls.Add(this.labelComboBox2);
      this.Controls.Add(this.labelComboBox3);
      this.Controls.Add(this.labelComboBox4);
      this.Name = "InletControl";
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion Component Designer generated code
    /// <summary>
    /// Designer container, which may remain null; Dispose checks for that.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.ComboBox comboBoxType;
    private System.Windows.Forms.Label labelType;
    private System.Windows.Forms.Label labelMaximumTemperature;
    private System.Windows.Forms.NumericUpDown numericUpDownMaximumTemperature;
    private System.Windows.Forms.Label labelMinimumTemperature;
    private System.Windows.Forms.NumericUpDown numericUpDownMinimumTemperature;
    /// <summary>
    /// The numbered labels, spinners and combos are generic rows that the binding methods relabel
    /// per inlet type.
    /// </summary>
    private System.Windows.Forms.Label labelNumericUpDown2;
    private System.Windows.Forms.NumericUpDown numericUpDown2;
    private System.Windows.Forms.Label labelNumericUpDown1;
    private System.Windows.Forms.NumericUpDown numericUpDown1;
    private System.Windows.Forms.Label labelRangeMaximumTemperature;
    private System.Windows.Forms.Label labelRangeMinimumTemperature;
    private System.Windows.Forms.Label labelRange2;
    private System.Windows.Forms.Label labelRange1;
    private System.Windows.Forms.ComboBox comboBox1;
    private System.Windows.Forms.Label labelComboBox1;
    private System.Windows.Forms.CheckBox checkBoxEPC;
    private System.Windows.Forms.Label labelComboBox2;
    private System.Windows.Forms.ComboBox comboBox2;
    private System.Windows.Forms.Label labelComboBox3;
    private System.Windows.Forms.ComboBox comboBox3;
    private System.Windows.Forms.Label labelRange3;
    private System.Windows.Forms.Label labelNumericUpDown3;
    private System.Windows.Forms.NumericUpDown numericUpDown3;
    private System.Windows.Forms.Label labelComboBox4;
    private System.Windows.Forms.ComboBox comboBox4;
    private System.Windows.Forms.Label labelRange4;
    private System.Windows.Forms.Label labelNumericUpDown4;
    private System.Windows.Forms.NumericUpDown numericUpDown4;
  }
}
