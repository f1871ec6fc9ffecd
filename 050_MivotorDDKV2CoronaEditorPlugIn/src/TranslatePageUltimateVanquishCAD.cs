/*
 * Builds a method-transfer wizard page. It reads the source device's initial-conditions settings
 * from the method being edited and turns them into stored transfer actions for the target device.
 * Initialize reads the source values through Initial, fills the evaporator temperature combo and
 * sets the panel's visibility. It hides the whole page when no choice is needed and records a
 * first set of actions. OnPageValidationEvent blocks Next while the visible combo still holds the
 * blank entry. OnPageLeaveEvent clears the stored actions and rebuilds them, taking the evaporator
 * value from the combo, and the model-number predicates decide which actions apply to each source
 * and target pairing.
 */
namespace Mivotor.DDK.V2.Corona.EditorPlugIn {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Globalization;
  using System.Linq;
  using System.Text;
  using System.Windows.Forms;

  using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
  using Mivotor.Torrerix.DDK.V2.Symbols.Client;
  using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
  using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
  using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
  using Mivotor.DDK.V2.Corona.EditorPlugIn.Properties;
  using PageValidationArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.PageValidationArgs;
  using PageLeaveArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.PageLeaveArgs;
  
  /// <summary>
  /// Initialize must run before the page is used, because m_Page, m_EditMethod, the event hooks and
  /// the combo entries are only set there, and both event handlers dereference m_Page.
  /// </summary>
  public class TranslatePageUltimateVanquishCAD : UserControl, IInitTransferDevicePage {
    /// <summary>
    /// Combo entry pairing display text with a value; ToString returns Text so the ComboBox shows
    /// it, and a null Value marks the blank entry that validation rejects.
    /// </summary>
    public class ComboboxItem {
      public string Text { get; set; }
      public object Value { get; set; }
      public override string ToString() {
        return Text;
      }
    }

    private IMethodTransferPage m_Page;
    private IDevice m_SourceMainDevice;
    private IDevice m_TargetMainDevice;
    private IEditMethod m_EditMethod;
    /// <summary>
    /// Source values read by Initial; each stays null when the method has no initial-conditions
    /// step, the property is absent, or no step sets it, and the code below treats null as nothing
    /// to carry over.
    /// </summary>
    private double? m_Evaporator_TemperatureNominal = null;
    private double? m_GasRegMode = null;
    private double? m_GasRegPressureNominal = null;
    private double? m_Data_Collection_Rate = null;
    private double? m_GainRange = null;

    private IContainer components;
    private Panel m_PanelEvaporatorTemperatureNominal;
    private SeparatorLine m_SeparatorEvaporatorTemperatureNominal;
    private Label m_LabelEvaporatorTemperatureNominal;
    private ComboBox m_ComboEvaporatorTemperatureNominal;
    private Label m_LabelTransferredMethod;
    private Label m_LabelOriginalMehod;
    private TextBox m_textBoxHint;

    public TranslatePageUltimateVanquishCAD() {
      InitializeComponent();
    }

    public void Initialize(
      IMethodTransferPage page,
      ISymbol plugInSymbol,
      IEditMethod editMethod,
      ISymbol sourceDeviceSymbol) {

      m_Page = page;
      m_TargetMainDevice = plugInSymbol as IDevice;
      string targetModelNo = GetModelNo(m_TargetMainDevice);

      // Must be assigned before the Initial calls below, which read this method's stages.
      m_EditMethod = editMethod;

      m_SourceMainDevice = sourceDeviceSymbol as IDevice;
      string sourceModelNo = GetModelNo(m_SourceMainDevice);

      //the title will be shown
      page.Title = Resources.MethodTransferUltiMateTitle;
      page.Description = string.Format(Resources.MethodTransferUltiMateDescription,
                                        m_SourceMainDevice == null ? string.Empty : m_SourceMainDevice.Name,
                                        sourceModelNo,
                                        m_TargetMainDevice == null ? string.Empty : m_TargetMainDevice.Name,
                                        targetModelNo);

      // Both handlers act only on the Next button context and rewrite the page's stored actions.
      page.PageValidationEvent += OnPageValidationEvent;
      page.PageLeaveEvent += OnPageLeaveEvent;
      {
        IPageHelpSupport iHelp = page as IPageHelpSupport;
        if (iHelp != null) {
          iHelp.TopicId = (Mivotor.Torrerix.Help.HelpTopicId)34300100;
        }
      }
      m_Evaporator_TemperatureNominal = Initial(m_SourceMainDevice, "Evaporator_TemperatureNominal");
      m_GasRegMode = Initial(m_SourceMainDevice, "GasRegMode");
      m_GasRegPressureNominal = Initial(m_SourceMainDevice, "GasRegPressureNominal");
      m_Data_Collection_Rate = Initial(m_SourceMainDevice, "Data_Collection_Rate");
      // GainRange is read from a child of the source device: the first child that itself has a
      // GainRange child; with no source device or no such child, m_GainRange stays null.
      var child = m_SourceMainDevice == null ? null : ((ISymbol)m_SourceMainDevice).Children.FirstOrDefault(s => s.Child("GainRange") != null);
      if (child != null)
        m_GainRange = Initial(child, "GainRange");

      InitializeEvaporator_TemperatureNominalControls();
      // The page is shown only when the evaporator panel needs user input; otherwise it stays
      // hidden and the actions recorded below stand.
      this.Visible = m_PanelEvaporatorTemperatureNominal.Visible;

      // With the panel hidden, an existing source evaporator value is passed through unchanged,
      // except when SourceIsVeoRS and TargetIsVcadH both hold, where no evaporator action is
      // recorded.
      if (m_PanelEvaporatorTemperatureNominal.Visible == false &&
          m_Evaporator_TemperatureNominal != null) {
        if (!(SourceIsVeoRS() && TargetIsVcadH())) {
          m_Page.StoredActions.AddAction(
            new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingEvaporatorTemperatureNominal, m_Evaporator_TemperatureNominal.Value.ToString(CultureInfo.InvariantCulture)));
        }
      }

      // The gas regulation mode is carried over only when TargetIsVcadH holds and SourceIsVeoRS
      // does not; when the source has no mode, a SourceIsVeoSD source with a TargetIsVcadH target
      // gets mode "0" instead.
      if (m_GasRegMode != null) {
        if (!(SourceIsVeoRS() && TargetIsVcadH())) {
          if (TargetIsVcadH()) {
            m_Page.StoredActions.AddAction(
              new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegMode, m_GasRegMode.Value.ToString(CultureInfo.InvariantCulture)));
          }
        }
      }
      else if (SourceIsVeoSD() && TargetIsVcadH()) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegMode, "0"));
      }

      // A source pressure is always carried over; without one, a SourceIsVeoSD source gets "60.0".
      if (m_GasRegPressureNominal != null) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegPressureNominal, m_GasRegPressureNominal.Value.ToString(CultureInfo.InvariantCulture)));
      }
      else if (SourceIsVeoSD()) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegPressureNominal, "60.0"));
      }

      // Rates above the target's limit, 200 for TargetIsVcadH and 100 otherwise, get an action
      // setting 100; e.g. a rate of 150 adds nothing for that target but adds "100" for any other.
      if (m_Data_Collection_Rate != null) {
        if (m_Data_Collection_Rate.Value > (TargetIsVcadH() ? 200 : 100))
          m_Page.StoredActions.AddAction(
            new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingDataCollectionRate, "100"));
      }

      // Maps source gain codes 9 to 17 onto 1, 2, 5, 10, 20, 50, 100, 200, 500. The int cast
      // truncates, so 12.7 maps like 12 to 10. A null gain becomes -9999 and, like any code
      // outside 9 to 17, adds no action.
      int? new_Gain_Range = null;
      switch ((int)(m_GainRange ?? -9999)) {
        case 9:
          new_Gain_Range = 1;
          break;
        case 10:
          new_Gain_Range = 2;
          break;
        case 11:
          new_Gain_Range = 5;
          break;
        case 12:
          new_Gain_Range = 10;
          break;
        case 13:
          new_Gain_Range = 20;
          break;
        case 14:
          new_Gain_Range = 50;
          break;
        case 15:
          new_Gain_Range = 100;
          break;
        case 16:
          new_Gain_Range = 200;
          break;
        case 17:
          new_Gain_Range = 500;
          break;
      }
      if (new_Gain_Range != null) {
        // The gain value is passed as a one-element string array rather than a single string.
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGainRange, new string[] { ((int)new_Gain_Range).ToString(CultureInfo.InvariantCulture) }));
      }
    }

    /// <summary>
    /// Fills the combo with a blank entry and the 35, 50 and 70 options, then decides panel
    /// visibility from the source value; the blank stays selected unless a branch below picks
    /// another entry.
    /// </summary>
    private void InitializeEvaporator_TemperatureNominalControls() {
      m_ComboEvaporatorTemperatureNominal.Items.Clear();
      var blank = new ComboboxItem() { Text = string.Empty, Value = null };
      var low = new ComboboxItem() { Text = Resources.MethodTransferEvaporatorTemperatureNominalOptionLow, Value = 35 };
      var mid = new ComboboxItem() { Text = Resources.MethodTransferEvaporatorTemperatureNominalOptionMid, Value = 50 };
      var high = new ComboboxItem() { Text = Resources.MethodTransferEvaporatorTemperatureNominalOptionHigh, Value = 70 };
      m_ComboEvaporatorTemperatureNominal.Items.Add(blank);
      m_ComboEvaporatorTemperatureNominal.Items.Add(low);
      m_ComboEvaporatorTemperatureNominal.Items.Add(mid);
      m_ComboEvaporatorTemperatureNominal.Items.Add(high);
      m_ComboEvaporatorTemperatureNominal.SelectedItem = blank;

      // For a TargetIsVcadH target, or when the source has no value, no choice is offered and the
      // blank stays selected.
      if (TargetIsVcadH()) {
        m_PanelEvaporatorTemperatureNominal.Visible = false;
        return;
      }

      if (m_Evaporator_TemperatureNominal == null) {
        m_PanelEvaporatorTemperatureNominal.Visible = false;
        return;
      }

      // Shows the source setting as text, with unit if any, from InitialBindingValue.
      m_LabelEvaporatorTemperatureNominal.Text = InitialBindingValue(m_SourceMainDevice, "Evaporator_TemperatureNominal");

      // Values within 0.1 of an option select it with the panel hidden. Values in 30–40, 45–55 or
      // 65–75 preselect the nearest option but show the panel for confirmation; e.g. 35.05 selects
      // low silently, while 38 preselects low visibly.
      if (Math.Abs((double)m_Evaporator_TemperatureNominal - 35) < 0.1) {
        m_ComboEvaporatorTemperatureNominal.SelectedItem = low;
        m_PanelEvaporatorTemperatureNominal.Visible = false;
      }
      else if (Math.Abs((double)m_Evaporator_TemperatureNominal - 50) < 0.1) {
        m_ComboEvaporatorTemperatureNominal.SelectedItem = mid;
        m_PanelEvaporatorTemperatureNominal.Visible = false;
      }
      else if (Math.Abs((double)m_Evaporator_TemperatureNominal - 70) < 0.1) {
        m_ComboEvaporatorTemperatureNominal.SelectedItem = high;
        m_PanelEvaporatorTemperatureNominal.Visible = false;
      }
      else if (m_Evaporator_TemperatureNominal >= 30 && m_Evaporator_TemperatureNominal <= 40) {
        m_ComboEvaporatorTemperatureNominal.SelectedItem = low;
        m_PanelEvaporatorTemperatureNominal.Visible = true;
      }
      else if (m_Evaporator_TemperatureNominal >= 45 && m_Evaporator_TemperatureNominal <= 55) {
        m_ComboEvaporatorTemperatureNominal.SelectedItem = mid;
        m_PanelEvaporatorTemperatureNominal.Visible = true;
      }
      else if (m_Evaporator_TemperatureNominal >= 65 && m_Evaporator_TemperatureNominal <= 75) {
        m_ComboEvaporatorTemperatureNominal.SelectedItem = high;
        m_PanelEvaporatorTemperatureNominal.Visible = true;
      }
      else {
        // Any other value, such as 42 or 80, shows the hint and leaves the blank selected, so
        // validation fails until the user picks an option.
        m_textBoxHint.Visible = true;
        m_PanelEvaporatorTemperatureNominal.Visible = true;
      }
    }

    /// <summary>
    /// Runs only for the Next button; it fails while the panel is visible and the selected entry is
    /// the blank one, whose Value is null.
    /// </summary>
    private void OnPageValidationEvent(object sender, PageValidationArgs args) {
      if (args.Context != PageEventContext.ButtonNext)
        return;

      if (m_PanelEvaporatorTemperatureNominal.Visible &&
          (m_ComboEvaporatorTemperatureNominal.SelectedItem as ComboboxItem).Value == null) {
        args.Fail(Resources.EvaporatorTemperatureNominal_needed);
      }
    }

    private void OnPageLeaveEvent(object sender, PageLeaveArgs args) {
      if (args.Context != PageEventContext.ButtonNext)
        return;

      string sourceModelNo = GetModelNo(m_SourceMainDevice);
      // Clears every stored action, including those Initialize added, so each Next press rebuilds
      // the list instead of appending duplicates.
      m_Page.StoredActions.RemoveAll();
      // A non-blank combo entry wins, whether it was selected as an exact match while the panel
      // was hidden or chosen by the user; its boxed int Value is written with ToString, e.g. "50".
      if (m_ComboEvaporatorTemperatureNominal.SelectedItem != null &&
          (m_ComboEvaporatorTemperatureNominal.SelectedItem as ComboboxItem).Value != null) {
        if (!(SourceIsVeoRS() && TargetIsVcadH())) {
          m_Page.StoredActions.AddAction(
            new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingEvaporatorTemperatureNominal, (m_ComboEvaporatorTemperatureNominal.SelectedItem as ComboboxItem).Value.ToString()));
        }
      }
      else if (TargetIsVcadF() && m_Evaporator_TemperatureNominal != null) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingEvaporatorTemperatureNominal, m_Evaporator_TemperatureNominal.Value.ToString(CultureInfo.InvariantCulture)));
      }
      
      // The remaining actions follow the same rules as in Initialize, using the values read there.
      if (m_GasRegMode != null) {
        if (!(SourceIsVeoRS() && TargetIsVcadH())) {
          if (TargetIsVcadH()) {
            m_Page.StoredActions.AddAction(
              new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegMode, m_GasRegMode.Value.ToString(CultureInfo.InvariantCulture)));
          }
        }
      }
      else if (SourceIsVeoSD() && TargetIsVcadH()) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegMode, "0"));
      }

      if (m_GasRegPressureNominal != null) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegPressureNominal, m_GasRegPressureNominal.Value.ToString(CultureInfo.InvariantCulture)));
      }
      else if (SourceIsVeoSD()) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegPressureNominal, "60.0"));
      }

      if (m_Data_Collection_Rate != null) {
        if (m_Data_Collection_Rate.Value > (TargetIsVcadH() ? 200 : 100))
          m_Page.StoredActions.AddAction(
            new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingDataCollectionRate, "100"));
      }

      int? new_Gain_Range = null;
      switch ((int)(m_GainRange ?? -9999)) {
        case 9:
          new_Gain_Range = 1;
          break;
        case 10:
          new_Gain_Range = 2;
          break;
        case 11:
          new_Gain_Range = 5;
          break;
        case 12:
          new_Gain_Range = 10;
          break;
        case 13:
          new_Gain_Range = 20;
          break;
        case 14:
          new_Gain_Range = 50;
          break;
        case 15:
          new_Gain_Range = 100;
          break;
        case 16:
          new_Gain_Range = 200;
          break;
        case 17:
          new_Gain_Range = 500;
          break;
      }
      if (new_Gain_Range != null) {
        m_Page.StoredActions.AddAction(
          new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGainRange, new string[] { ((int)new_Gain_Range).ToString(CultureInfo.InvariantCulture) }));
      }
    }

    /// <summary>
    /// The model predicates compare exact ModelNo strings; a missing device or ModelNo property
    /// yields an empty string, which makes every predicate false.
    /// </summary>
    private bool SourceIsVeoSD() {
      return GetModelNo(m_SourceMainDevice) == "Corona Veo SD";
    }

    private bool SourceIsVeoRS() {
      return GetModelNo(m_SourceMainDevice) == "Corona Veo RS";
    }

    private bool TargetIsVcadF() {
      return GetModelNo(m_TargetMainDevice) == "VF-D20-A";
    }

    private bool TargetIsVcadH() {
      return GetModelNo(m_TargetMainDevice) == "VH-D20-A";
    }

    /// <summary>
    /// Finds the first time step of the initial-conditions stage and, among its symbol steps, takes
    /// the last one whose symbol path matches the property, so a later assignment overrides an
    /// earlier one. It returns that step's constant double, or null at any missing link.
    /// </summary>
    private double? Initial(ISymbol device,  string propertyName) {
      ITimeStep stageInitialConditions = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InitialConditions, false);
      if (stageInitialConditions == null)
        return null;

      // device may be the main device or, for GainRange, a child symbol; only numeric properties
      // qualify.
      INumericProperty initialProperty = device == null ? null : device.Child(propertyName) as INumericProperty;
      if (initialProperty == null)
        return null;


      IPropertyStep lastValueConditions = stageInitialConditions.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(initialProperty.Path, StringComparison.InvariantCulture)) as IPropertyStep;
      if (lastValueConditions == null)
        return null;

      return lastValueConditions.ValueExpression.ValueAsConstantDouble;
    }

    /// <summary>
    /// Performs the same lookup as Initial but returns the step's binding text, followed by a space
    /// and the data type's default unit when one exists; e.g. binding text 45 with unit U gives "45
    /// U".
    /// </summary>
    private string InitialBindingValue(ISymbol device, string propertyName) {
      ITimeStep stageInitialConditions = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InitialConditions, false);
      if (stageInitialConditions == null)
        return null;

      INumericProperty initialProperty = device == null ? null : device.Child(propertyName) as INumericProperty;
      if (initialProperty == null)
        return null; 

      IPropertyStep lastValueConditions = stageInitialConditions.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(initialProperty.Path, StringComparison.InvariantCulture)) as IPropertyStep;
      if (lastValueConditions == null)
        return null;

      var bindingvalue = new StringBuilder();
      bindingvalue.Append(lastValueConditions.SymbolValue.BindingValue);
      if (string.IsNullOrEmpty(initialProperty.DataType.DefaultUnit) == false) {
        bindingvalue.Append(" ");
        bindingvalue.Append(initialProperty.DataType.DefaultUnit);
      }
      return bindingvalue.ToString();
    }

    /// <summary>
    /// Returns String.Empty rather than null, so callers can compare and format the result without
    /// null checks.
    /// </summary>
    private string GetModelNo(ISymbol mainDevice) {
      if (mainDevice != null) {
        IStringProperty modelNoProperty = mainDevice.Child("ModelNo") as IStringProperty;
        if (modelNoProperty != null) {
          return modelNoProperty.Value;
        }
      }
      return String.Empty;
    }

    /// <summary>
    /// Disposes the component container when disposing explicitly; the base UserControl then
    /// releases its child controls.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout: the panel holds the hint box, both method labels, the combo, the
    /// source-value label and the separator, with sizes and texts applied from resources by control
    /// name. The combo uses DropDownList, so only listed entries can be selected.
    /// </summary>
    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(TranslatePageUltimateVanquishCAD));
      m_PanelEvaporatorTemperatureNominal = new Panel();
      m_textBoxHint = new TextBox();
      m_LabelTransferredMethod = new Label();
      m_LabelOriginalMehod = new Label();
      m_ComboEvaporatorTemperatureNominal = new ComboBox();
      m_LabelEvaporatorTemperatureNominal = new Label();
      m_SeparatorEvaporatorTemperatureNominal = new SeparatorLine();
      m_PanelEvaporatorTemperatureNominal.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_PanelEvaporatorTemperatureNominal
      // 
      m_PanelEvaporatorTemperatureNominal.Controls.Add(m_textBoxHint);
      m_PanelEvaporatorTemperatureNominal.Controls.Add(m_LabelTransferredMethod);
      m_PanelEvaporatorTemperatureNominal.Controls.Add(m_LabelOriginalMehod);
      m_PanelEvaporatorTemperatureNominal.Controls.Add(m_ComboEvaporatorTemperatureNominal);
      m_PanelEvaporatorTemperatureNominal.Controls.Add(m_LabelEvaporatorTemperatureNominal);
      m_PanelEvaporatorTemperatureNominal.Controls.Add(m_SeparatorEvaporatorTemperatureNominal);
      resources.ApplyResources(m_PanelEvaporatorTemperatureNominal, "m_PanelEvaporatorTemperatureNominal");
      m_PanelEvaporatorTemperatureNominal.Name = "m_PanelEvaporatorTemperatureNominal";
      // 
      // m_textBoxHint
      // 
      resources.ApplyResources(m_textBoxHint, "m_textBoxHint");
      m_textBoxHint.Name = "m_textBoxHint";
      // 
      // m_LabelTransferredMethod
      // 
      resources.ApplyResources(m_LabelTransferredMethod, "m_LabelTransferredMethod");
      m_LabelTransferredMethod.Name = "m_LabelTransferredMethod";
      // 
      // m_LabelOriginalMehod
      // 
      resources.ApplyResources(m_LabelOriginalMehod, "m_LabelOriginalMehod");
      m_LabelOriginalMehod.Name = "m_LabelOriginalMehod";
      // 
      // m_ComboEvaporatorTemperatureNominal
      // 
      m_ComboEvaporatorTemperatureNominal.DropDownStyle = ComboBoxStyle.DropDownList;
      m_ComboEvaporatorTemperatureNominal.FormattingEnabled = true;
      resources.ApplyResources(m_ComboEvaporatorTemperatureNominal, "m_ComboEvaporatorTemperatureNominal");
      m_ComboEvaporatorTemperatureNominal.Name = "m_ComboEvaporatorTemperatureNominal";
      // 
      // m_LabelEvaporatorTemperatureNominal
      // 
      resources.ApplyResources(m_LabelEvaporatorTemperatureNominal, "m_LabelEvaporatorTemperatureNominal");
      m_LabelEvaporatorTemperatureNominal.Name = "m_LabelEvaporatorTemperatureNominal";
      // 
      // m_SeparatorEvaporatorTemperatureNominal
      // 
      m_SeparatorEvaporatorTemperatureNominal.BackColor = Color.Transparent;
      m_SeparatorEvaporatorTemperatureNominal.LineColor = Color.LightGray;
      resources.ApplyResources(m_SeparatorEvaporatorTemperatureNominal, "m_SeparatorEvaporatorTemperatureNominal");
      m_SeparatorEvaporatorTemperatureNominal.Name = "m_SeparatorEvaporatorTemperatureNominal";
      m_SeparatorEvaporatorTemperatureNominal.TabStop = false;
      // 
      // TranslatePageUltimateVanquishCAD
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(m_PanelEvaporatorTemperatureNominal);
      this.Name = "TranslatePageUltimateVanquishCAD";
      m_PanelEvaporatorTemperatureNominal.ResumeLayout(false);
      m_PanelEvaporatorTemperatureNominal.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
