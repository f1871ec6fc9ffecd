using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CmHelpers;
using GcUtils;
using ConfigurationHelper = GcUtils.ConfigurationHelper;
using TRACE1110Utils;

namespace TRACE1110ConfigUI
{
  public class ControlBase : UserControl
  {
    private IContainer components;

    private readonly Dictionary<Control, ErrorProvider> m_Errors = new Dictionary<Control, ErrorProvider>();

    public delegate string KeyToValue<T>(T obj);

    protected ControlBase()
    {
      InitializeComponent();

      VisibleChanged += OnVisibleChanged;
    }


    /// <summary>
    /// Initializes controls when the UserControl
    /// is made visible.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnVisibleChanged(object sender, EventArgs e)
    {
      //http://msdn.microsoft.com/en-us/library/80isf148(v=vs.80).aspx
      //When called on controls, the VisibleChanged event is raised after the 
      //Visible is set to true.

      if (Visible && !DesignMode)
      {
        // Limits are set before enabling and validation, so both work on the current ranges.
        SetControlLimits();
        EnableDisableControls();
        RefreshAvailableEPCNumbers();
        RefreshAvailableChannelNumbers();
        ValidateControls();
      }
    }

    protected void OnNumericUpDownLeavePreventEmpty(object sender, EventArgs e)
    {
      var numericUpDown = sender as NumericUpDown;

      if (numericUpDown != null)
      {
        // An emptied field gets the current Value back in the current culture when focus leaves.
        if (numericUpDown.Text == string.Empty)
        {
          numericUpDown.Text = numericUpDown.Value.ToString(CultureInfo.CurrentCulture);
        }
      }
    }

    protected virtual void SetControlLimits()
    {

    }

    protected virtual void EnableDisableControls()
    {

    }

    internal virtual void UpdateTabPageEnabledState()
    {
      if (TabPage != null)
      {
        TabPage.Enabled = Enabled;
      }
    }

    internal virtual void RefreshAvailableEPCNumbers()
    {
    }

    internal virtual void RefreshAvailableChannelNumbers()
    {
    }

    /// <summary>
    /// If a valid TraceConfiguration file, that was created in demo mode
    /// exists, determines the correct PP/DET index for the
    /// flow property control.
    /// </summary>
    protected EPCNumber GetValidEPCNumberForDemoMode(EPCNumber epc, HashSet<EPCNumber> hashSet, 
      ConfigurationHelper.PropertyConfig flowConfig, bool firstPass)
    {
      // With no flow config the number is returned unchanged and the set is left alone.
      if (flowConfig != null)
      {
        // The first pass keeps a number only if it is still free and claims it, so no two controls
        // that share the set keep the same number. Numbers no longer free fall back to EpcNone.
        if (firstPass)
        {
          if (!hashSet.Contains(epc))
          {
            epc = EPCNumber.EpcNone;
          }
          else
          {
            hashSet.Remove(epc);
          }
        }
        else
        {
          // The second pass gives controls left at EpcNone the first free number whose value is
          // not zero. If none remains, FirstOrDefault returns the default value.
          if (epc == EPCNumber.EpcNone)
          {
            epc = hashSet.FirstOrDefault(e => (uint)e != 0u);

            if (epc != EPCNumber.EpcNone)
            {
              // Removing the number claims it, so a later call with the same set cannot hand it
              // out again.
              hashSet.Remove(epc);
            }
          }
        }
      }

      return epc;
    }

    /// <summary>
    /// Adds bindings (BindComboBox) for simple types. Simple types meaning Strings, enums, and other simple structs.
    /// </summary>
    /// <param name="combo">Binds simple types to the combobox</param>
    /// <param name="bindingSource">The binding source.</param>
    /// <param name="dataMember">The data member.</param>
    /// <param name="dataSource">The data source.</param>
    /// <param name="keyToValue">method used to convert type T to a string</param>
    [Localizable(false)]
    public static void BindComboBox<T>(ComboBox combo, BindingSource bindingSource,
      string dataMember, IEnumerable<T> dataSource, KeyToValue<T> keyToValue)
    {
      BindComboBox(combo, "SelectedValue", bindingSource, dataMember, dataSource, keyToValue);
    }

    [Localizable(false)]
    public static void BindComboBox<T>(ComboBox combo, BindingSource bindingSource,
      string dataMember, HashSet<T> dataSource, KeyToValue<T> keyToValue, T currentValue)
    {
      // The current value is added so the combo can still show the bound value when it is not
      // among the free ones. The HashSet drops it if it is already there.
      var hashSet = new HashSet<T>(dataSource) { currentValue };
      var list = hashSet.ToList();
      // List.Sort throws at run time if T has no default comparer.
      list.Sort();
      BindComboBox(combo, "SelectedValue", bindingSource, dataMember, list, keyToValue);
    }

    [Localizable(false)]
    public static void BindComboBox<T>(ComboBox combo, string propertyName, BindingSource bindingSource,
      string dataMember, IEnumerable<T> dataSource, KeyToValue<T> keyToValue)
    {
      // Old bindings are removed first, because adding a second binding for the same property
      // throws. Mono keeps a removed binding listening to the combo, so it is stopped first:
      // else the new list's first selection below is written through it into the source.
      foreach (Binding binding in combo.DataBindings)
      {
        binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
      }
      combo.DataBindings.Clear();

      var tmp = new List<KeyValuePair<T, string>>();
      // A null source gives an empty list.
      if (dataSource != null)
      {
        foreach (var kvp in dataSource)
        {
          tmp.Add(new KeyValuePair<T, string>(kvp, keyToValue(kvp)));
        }
      }

      combo.DataSource = new BindingSource(tmp, null);
      // "Value" and "Key" are the KeyValuePair property names, so the combo shows the text and
      // binds to the T value.
      combo.DisplayMember = "Value";
      combo.ValueMember = "Key";
      // OnPropertyChanged writes each selection to the source at once, not on validation.
      combo.DataBindings.Add(propertyName, bindingSource, dataMember, true, DataSourceUpdateMode.OnPropertyChanged);
    }

    protected void SetError(Control control, [Localizable(true)] string value)
    {
      var errorProvider = new ErrorProvider();
      errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

      //This works around an issue in the ErrorProvider where it still shows
      //the icon in certain situations even though the SetError function was
      //called to set the error.
      errorProvider.SetError(control, value);

      // Each control keeps only one entry, and a later call replaces the stored provider.
      if (m_Errors.ContainsKey(control))
      {
        if (m_Errors[control] != null)
        {
          m_Errors[control].Clear();
        }
        m_Errors[control] = errorProvider;
      }
      else
      {
        m_Errors.Add(control, errorProvider);
      }
    }

    protected void ClearError(Control control)
    {
      if (m_Errors.ContainsKey(control))
      {
        var errorProvider = m_Errors[control];
        if (errorProvider != null)
        {
          errorProvider.Clear();
        }
      }
    }

    protected void ClearErrors()
    {
      foreach (var kvp in m_Errors)
      {
        if (kvp.Value != null)
        {
          kvp.Value.Clear();
        }
      }

      // Clearing the map after clearing each provider leaves nothing for ClearError to find.
      m_Errors.Clear();
    }

    /// <summary>
    /// Handles update logic of ControlBase after it is selected
    /// </summary>
    public virtual void Selected()
    {
      // Unlike the visibility handler, this does not refresh the EPC or channel lists.
      if (!DesignMode)
      {
        SetControlLimits();
        EnableDisableControls();
        ValidateControls();
      }
    }

    /// <summary>
    /// Handles additional control validation that occurs after
    /// limits are set and controls are enabled/disabled
    /// </summary>
    protected virtual void ValidateControls()
    {
    }

    /// <summary>
    /// Gets the label that identifies the range of
    /// values for the specified property.
    /// </summary>
    public static string GetRangeLabel(ConfigurationHelper.PropertyConfig property)
    {
      return GetRangeLabel(property, property.LowerLimit);
    }

    /// <summary>
    /// Gets the label that identifies the range of
    /// values for the specified property.
    /// </summary>
    public static string GetRangeLabel(ConfigurationHelper.PropertyConfig property, double minVal)
    {
      return GetRangeLabel(property, minVal, property.UpperLimit);
    }

    /// <summary>
    /// Gets the label that identifies the range of
    /// values for the specified property.
    /// </summary>
    public static string GetRangeLabel(ConfigurationHelper.PropertyConfig property,
      double minVal, double maxVal)
    {
      var retVal = string.Empty;

      if(property != null)
      {
        // The inner Format builds the outer format string, and doubled braces become literal ones.
        // With Digits 2 it yields "[{0:f2}...{1:f2} {2}]", so limits 0.5 and 10 print as
        // "[0.50...10.00 " plus the unit name and "]".
        retVal = string.Format(string.Format("[{{0:f{0}}}...{{1:f{0}}} {{2}}]", property.Digits), 
          minVal, maxVal, UnitConversionEx.PhysUnitName(property.UserDefinedUnit));
      }

      return retVal;
    }

    internal TabPage TabPage { get; set; }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      var resources = new ComponentResourceManager(typeof(ControlBase));
      SuspendLayout();
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Name = "ControlBase";
      ResumeLayout(false);
    }
  }
}
