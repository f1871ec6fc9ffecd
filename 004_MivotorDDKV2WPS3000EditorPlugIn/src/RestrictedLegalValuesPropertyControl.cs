using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
  /// <summary>
  /// Generic validated property control.
  /// </summary>
  public partial class RestrictedLegalValuesPropertyControl : UserControl
  {
    private readonly object m_LockComboBoxSelection = new object();
    private INumericProperty m_Property;
    private IDiscreteValueCollection<double> m_AllowedValues;
    /// <summary>
    /// Filled by Update with the names of the restricted values that are also allowed.
    /// </summary>
    private readonly IList<string> m_RestrictedValues;

    private IStepLink m_PropertyStep;
    private IEditMethod m_EditMethod;
    private EventHandler m_EventHandler;
    
    /// <summary>
    /// False until the first page enter. Until then table-mode selections are ignored and the
    /// custom-steps warning is never shown.
    /// </summary>
    private bool m_PageIsActive;
    /// <summary>
    /// True while Update rebuilds the list. Selection changes then still validate and notify, but
    /// do not write BindingValue.
    /// </summary>
    private bool m_InternalTrigger;

    /// <summary>
    /// Index of UserProg widget in combobox items list.
    /// </summary>
    private const int UserProgIndex = 0;

    /// <summary>
    /// Default constructor
    /// </summary>
    public RestrictedLegalValuesPropertyControl()
    {
      InitializeComponent();
    }
    
    /// <summary>
    /// Constructor for the Property Control
    /// </summary>
    /// <param name="value">INumericProperty</param>
    /// <param name="labelText">string</param>
    /// <param name="comp">IEditorComponent</param>
    public RestrictedLegalValuesPropertyControl(
      INumericProperty value,
      string labelText,
      IEditorComponent comp)
    {
      InitializeComponent();

      // Initialize reads comp.EditMethod, so comp must be non-null here.
      Initialize(value, labelText, comp);

      m_InternalTrigger = false;

      if (comp != null)
      {
        comp.PageEnterEvent += PageEnterEvent;
      }

      m_RestrictedValues = new List<string>(3);
      m_PageIsActive = false;
    }
    
    /// <summary>
    /// Gets the ValueData of this PropertyType
    /// </summary>
    /// <returns>INumericSymbolValue</returns>
    internal INumericSymbolValue GetSymbolValue()
    {
      // Null unless the step link exists, is connected and carries a value.
      if (m_PropertyStep != null && m_PropertyStep.ConnectedStep != null && m_PropertyStep.PropertySymbolValue != null)
        return m_PropertyStep.PropertySymbolValue as INumericSymbolValue;
      return null;
    }

    /// <summary>
    /// Set the enabled state of the property step
    /// </summary>
    /// <param name="enabled">whether to enable the property step</param>
    /// <param name="updateScript">whether to update the script</param>
    internal void SetEnabled(bool enabled, bool updateScript)
    {
      // Requires a property passed at construction, otherwise m_PropertyStep is null.
      m_PropertyStep.Component.SetEnabled(enabled, updateScript);
    }

    /// <summary>
    /// Attach handler to selected value changed event
    /// </summary>
    /// <param name="handler">handler</param>
    internal void AttachToSelectedValueChanged(EventHandler handler)
    {
      // Only one handler is kept; a later call replaces the earlier one.
      m_EventHandler = handler;
    }

    /// <summary>
    /// Get the combo box for this property control
    /// </summary>
    /// <returns>the combo box for this property control</returns>
    internal ComboBox GetComboBox()
    {
      return comboBoxPropertyValue;
    }

    /// <summary>
    /// Handles the EnabledChanged event and forwards it to the property control
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event args</param>
    private void EnabledChangedEvent(object sender, EventArgs e)
    {
      // The enabled state is forwarded only once the method has been modified.
      if (m_EditMethod != null && m_EditMethod.Modified)
      {
        m_PropertyStep.Component.Enabled = Enabled;
      }
    }

    /// <summary>
    /// Value change event handling; a new value was selected in the combobox.
    /// </summary>
    /// <param name="sender">the event sender</param>
    /// <param name="e">the parameters</param>
    private void propertyValue_SelectedIndexChanged(object sender, EventArgs e)
    {
      // SelectedItem is null after Update resets DataSource or when the selection is cleared with
      // index -1.
      if (comboBoxPropertyValue.SelectedItem == null)
        return;

      if (m_PropertyStep == null || m_PropertyStep.ConnectedStep == null || m_PropertyStep.PropertySymbolValue == null)
        return;
      
      if (!m_EditMethod.IsDeviceViewSessionOpen)
        return;

      // In table mode, changes before the first page enter are restorations, not user edits.
      if (m_EditMethod.Mode == EditMode.Table && !m_PageIsActive)
        return;

      m_ErrorProvider.Clear();
      ParseResult result = m_PropertyStep.PropertySymbolValue.ValidateValue(comboBoxPropertyValue.SelectedItem.ToString());

      if (result.Success)
      {
        // On refusal, CheckIfUserReallyWantsToDelete sets the selection back to UserProgIndex.
        // That re-enters this handler and writes the user-program value, so this outer call must
        // not write. The error reset and the notification still run here.
        if (!m_InternalTrigger && CheckIfUserReallyWantsToDelete())
          m_PropertyStep.PropertySymbolValue.BindingValue = comboBoxPropertyValue.SelectedItem.ToString();

        (m_PropertyStep.PropertySymbolValue as ISupportConstraintError).ConstraintError.ResetError();

        if (m_EventHandler != null)
          m_EventHandler(sender, e);
      }
      else
        (m_PropertyStep.PropertySymbolValue as ISupportConstraintError).ConstraintError.SetError(result.ErrorMessage);
    }

    /// <summary>
    /// Check if the step is going to deleted, and then check with the user
    /// </summary>
    /// <returns>true if the user wants to delete change the selection</returns>
    private bool CheckIfUserReallyWantsToDelete()
    {
      // Monitor locks are reentrant on the same thread, so the re-entry caused by resetting
      // SelectedIndex does not block.
      lock (m_LockComboBoxSelection)
      {
        // Short-circuit order matters: the dialog is shown only for a non-UserProg selection, when
        // initial custom steps exist and the page is active.
        if (comboBoxPropertyValue.SelectedIndex != UserProgIndex
            && Utils.HasAnyInitialStep(m_EditMethod, Utils.GetUdpCommands(m_PropertyStep.Symbol.Parent))
            && m_PageIsActive && DialogResult.No == MessageBox.Show(Resources.Warning_InjectMode_Custom,
            Resources.Caption_Warning, MessageBoxButtons.YesNo))
        {
          comboBoxPropertyValue.SelectedIndex = UserProgIndex;
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// The event happens while the artist manager is displaying a new page to the user
    /// </summary>
    /// <param name="sender">The artist manager sending the event</param>
    /// <param name="e">Event attributes</param>
    private void PageEnterEvent(object sender, PageEnterArgs e)
    {
      if (m_PropertyStep != null && m_PropertyStep.ConnectedStep != null && m_PropertyStep.PropertySymbolValue != null)
      {
        try
        {
          // The stored value is shown only if the symbol already has initial or timed steps.
          // Otherwise, or if the query throws, the selection is cleared.
          if (m_EditMethod.Queries.HasInitialSteps(m_PropertyStep.Symbol) || m_EditMethod.Queries.HasTimedSteps(m_PropertyStep.Symbol))
          {
            comboBoxPropertyValue.Text = m_PropertyStep.PropertySymbolValue.BindingValue;
          }
          else
          {
            comboBoxPropertyValue.SelectedIndex = -1;
          }
        }
        catch (Exception)
        {
          comboBoxPropertyValue.SelectedIndex = -1;
        }
      }

      // Set after restoring the selection, so the restore on first entry raises no dialog and in
      // table mode writes nothing.
      m_PageIsActive = true;
    }
    

    /// <summary>
    /// Initializes the Property Control with the Data
    /// </summary>
    /// <param name="value">INumericProperty</param>
    /// <param name="labelText">string</param>
    /// <param name="comp">IEditorComponent</param>
    private void Initialize(
      INumericProperty value,
      string labelText,
      IEditorComponent comp)
    {
      m_EditMethod = comp.EditMethod;

      if (value != null)
      {
        m_Property = value;
        if (value.DataType != null && value.DataType.DiscreteValues != null)
        {
          m_AllowedValues = value.DataType.DiscreteValues;
          // Named-only values are listed by name; otherwise the discrete value objects themselves
          // are the items.
          if (value.DataType.DiscreteValues.HasNamedValuesOnly)
          {
            IList<string> list = new List<string>();
            foreach (IDiscreteValue<double> discreteValue in value.DataType.DiscreteValues)
              list.Add(discreteValue.Name);
            comboBoxPropertyValue.DataSource = list;
          }
          else
          {
            comboBoxPropertyValue.DataSource = value.DataType.DiscreteValues.ToArray();
          }
        }

        laPropertyName.Text = labelText;
        m_PropertyStep = comp.EditMethod.CreateStepLink(value, comp, SeparationMethodStage.OnCommitOrIdle);
      }
    }
    
    /// <summary>
    /// Update the contents of the control
    /// </summary>
    /// <param name="restrictedValueSet">restricted legal range subset</param>
    public void Update(IEnumerable<IDiscreteValue<double>> restrictedValueSet)
    {
      // No-op when there is no property or it has no discrete values. A null set also leaves the
      // list unchanged, while an empty set empties it.
      if (m_Property == null || m_AllowedValues == null)
        return;

      if (restrictedValueSet != null)
      {
        // The selection is kept by position, not by value. Index 2 stays index 2 in the new list
        // even if it now holds another value; if the new list has only 2 entries, the selection is
        // cleared.
        int selectedIndex = comboBoxPropertyValue.SelectedIndex;
        m_InternalTrigger = true;
        m_RestrictedValues.Clear();
        comboBoxPropertyValue.DataSource = null;

        //Cannot use adapter pattern here as the combobox.DataSource expects to cast it into string
        IList<string> list = new List<string>();
        foreach (IDiscreteValue<double> discreteValue in restrictedValueSet)
        {
          // Keeps only values present in both sets, in the order of restrictedValueSet.
          if (m_AllowedValues.Contains(discreteValue))
          {
            list.Add(discreteValue.Name);
            m_RestrictedValues.Add(discreteValue.Name);
          }
        }
        comboBoxPropertyValue.DataSource = list;

        if(comboBoxPropertyValue.Items != null && selectedIndex < comboBoxPropertyValue.Items.Count)
          comboBoxPropertyValue.SelectedIndex = selectedIndex;
        else
          comboBoxPropertyValue.SelectedIndex = -1;

        m_InternalTrigger = false;
      }
    }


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
  }
}
