/*
 * Provides a method-transfer wizard page that carries settings from a source detector's
 * instrument-initial stage to a target detector of another model, queuing each needed change as a
 * MethodTransferAction in the page's StoredActions. Initialize reads five values from the source
 * device: evaporator temperature, gas regulation mode, gas regulation pressure, data collection
 * rate and gain range. It then builds the evaporator temperature choice and queues a first set of
 * actions. The page and its temperature panel are shown only when the user must pick a standard
 * temperature, and validation then blocks an empty choice. Moving forward clears the stored
 * actions and rebuilds them from the fields and the current choice; both event handlers are hooked
 * up in Initialize, which fills every field they read.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.Corona.EditorPlugIn.Properties;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PageValidationArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.PageValidationArgs;
using PageLeaveArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.PageLeaveArgs;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
    /// <summary>
    /// Implements IInitTransferDevicePage; the host hands the wizard page, the plug-in symbol, the
    /// edited method and the source symbol to Initialize.
    /// </summary>
    public class TranslatePageVanquishVanquishCAD : UserControl, IInitTransferDevicePage
    {
        #region Nested Types

        /// <summary>
        /// Combo entry pairing display text with a value; ToString returns Text, so the ComboBox
        /// shows it. This page uses a null Value for the empty entry and the boxed ints 35, 50 and
        /// 70 for the others.
        /// </summary>
        public class ComboboxItem
        {
            public string Text { get; set; }

            public object Value { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Host wizard page: its StoredActions collects the queued transfer actions, and its events
        /// drive validation and leave handling.
        /// </summary>
        private IMethodTransferPage m_Page;
        private IDevice m_SourceMainDevice;
        private IDevice m_TargetMainDevice;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// Constant values of the source properties in the method's instrument-initial step, or
        /// null when the stage, property or step is missing; m_GainRange comes from a child of the
        /// source device instead.
        /// </summary>
        private double? m_Evaporator_TemperatureNominal;
        private double? m_GasRegMode;
        private double? m_GasRegPressureNominal;
        private double? m_Data_Collection_Rate;
        private double? m_GainRange;

        private System.ComponentModel.IContainer components;
        private Panel m_PanelEvaporatorTemperatureNominal;
        private SeparatorLine m_SeparatorEvaporatorTemperatureNominal;
        private Label m_LabelEvaporatorTemperatureNominal;
        private ComboBox m_ComboEvaporatorTemperatureNominal;
        private Label m_LabelTransferredMethod;
        private Label m_LabelOriginalMehod;
        private TextBox m_textBoxHint;

        #endregion

        #region Constructors

        public TranslatePageVanquishVanquishCAD()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public void Initialize(IMethodTransferPage page, ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceDeviceSymbol)
        {
            m_Page = page;
            // Both devices come from as-casts and may be null; a null device yields no model
            // number, so every model check below is false.
            m_TargetMainDevice = plugInSymbol as IDevice;
            var targetModelNo = GetModelNo(m_TargetMainDevice);
            m_EditMethod = editMethod;
            m_SourceMainDevice = sourceDeviceSymbol as IDevice;
            var sourceModelNo = GetModelNo(m_SourceMainDevice);

            page.Title = Resources.MethodTransferUltiMateTitle;
            // The description is filled with the source and target names and model numbers, using
            // empty names for missing devices.
            page.Description = String.Format(Resources.MethodTransferUltiMateDescription,
                m_SourceMainDevice == null ? String.Empty : m_SourceMainDevice.Name, sourceModelNo, m_TargetMainDevice == null ? String.Empty : m_TargetMainDevice.Name, targetModelNo);

            // Both handlers read the fields set later in this method, so subscribing here is
            // enough; they only fire after the host raises the events.
            page.PageValidationEvent += new EventHandler<PageValidationArgs>(OnPageValidationEvent);
            page.PageLeaveEvent += new EventHandler<PageLeaveArgs>(OnPageLeaveEvent);

            // The help topic is set only when the host page supports help.
            if (page is IPageHelpSupport)
            { ((IPageHelpSupport)page).TopicId = HelpTopicId.DDK_EditingMethodsTransferVanquishVanquish; }

            m_Evaporator_TemperatureNominal = Initial(m_SourceMainDevice, "Evaporator_TemperatureNominal");
            m_GasRegMode = Initial(m_SourceMainDevice, "GasRegMode");
            m_GasRegPressureNominal = Initial(m_SourceMainDevice, "GasRegPressureNominal");
            m_Data_Collection_Rate = Initial(m_SourceMainDevice, "Data_Collection_Rate");
            // GainRange sits on a child of the source device, so the first child exposing a
            // GainRange property is used; with no such child, the gain range stays null and no
            // gain action is queued.
            var detectorChannel = m_SourceMainDevice == null ? null : m_SourceMainDevice.Children.FirstOrDefault(s => s.Child("GainRange") != null);
            if (detectorChannel != null)
            {
                m_GainRange = Initial(detectorChannel, "GainRange");
            }

            // Must follow the reads above, because it uses m_Evaporator_TemperatureNominal to
            // choose the preselected entry and the panel visibility.
            InitializeEvaporator_TemperatureNominalControls();

            // The whole page is shown only when the user has to confirm the evaporator
            // temperature; otherwise it stays hidden and only the queued actions take effect.
            Visible = m_PanelEvaporatorTemperatureNominal.Visible;

            if (!m_PanelEvaporatorTemperatureNominal.Visible)
            {
                // Together these conditions queue the source temperature unchanged only when the
                // target is VF-D20-A and the source is not; when the panel is visible, the
                // temperature is settled on leaving instead.
                if (!SourceIsVcadF() || !TargetIsVcadF())
                {
                    if (TargetIsVcadF() && m_Evaporator_TemperatureNominal != null)
                    {
                        // Invariant culture keeps a period as the decimal separator whatever the
                        // user's locale, as in every numeric parameter below.
                        var parameters = new string[] { m_Evaporator_TemperatureNominal.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                        m_Page.StoredActions.AddAction(new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingEvaporatorTemperatureNominal, parameters));
                    }
                }
            }

            // A source gas regulation mode is copied only to a VH-D20-A target; when the source
            // has no value but is VF-D20-A, mode 0 is queued for such a target.
            if (m_GasRegMode != null)
            {
                if (TargetIsVcadH())
                {
                    var parameters = new string[] { m_GasRegMode.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                    m_Page.StoredActions.AddAction(new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegMode, parameters));
                }
            }
            else if( SourceIsVcadF() && TargetIsVcadH())
            {
                var parameters = new string[] { "0" };
                m_Page.StoredActions.AddAction(new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegMode, parameters));
            }

            // Pressure is carried over to any target whenever the source has a value.
            if (m_GasRegPressureNominal != null)
            {
                var parameters = new string[] { m_GasRegPressureNominal.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                m_Page.StoredActions.AddAction(new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGasRegPressureNominal, parameters));
            }

            if (m_Data_Collection_Rate != null)
            {
                // The limit is 200 for a VH-D20-A target and 100 otherwise, and a rate above it is
                // set to 100. For example, 150 queues nothing for a VH-D20-A target but queues
                // "100" for any other target; 250 queues "100" for both.
                if (m_Data_Collection_Rate.Value > (TargetIsVcadH() ? 200 : 100))
                {
                    var parameters = new string[] { "100" };
                    m_Page.StoredActions.AddAction(new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingDataCollectionRate, parameters));
                }
            }

            if (m_GainRange != null)
            {
                int? value = null;
                // Casts the stored double to int and maps each listed GainRangeOptions value to
                // the number queued for the target; for example, Max50 becomes 10. Any other value
                // leaves value null, and nothing is queued.
                switch (((int)m_GainRange.Value))
                {
                    case (int)GainRangeOptions.Max5:
                        value = 1;
                        break;
                    case (int)GainRangeOptions.Max10:
                        value = 2;
                        break;
                    case (int)GainRangeOptions.Max20:
                        value = 5;
                        break;
                    case (int)GainRangeOptions.Max50:
                        value = 10;
                        break;
                    case (int)GainRangeOptions.Max100:
                        value = 20;
                        break;
                    case (int)GainRangeOptions.Max200:
                        value = 50;
                        break;
                    case (int)GainRangeOptions.Max500:
                        value = 100;
                        break;
                    case (int)GainRangeOptions.Max1000:
                        value = 200;
                        break;
                    case (int)GainRangeOptions.Max2000:
                        value = 500;
                        break;
                }
                if( value != null ) 
                {
                    var parameters = new string[] { 
                        value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    };
                    m_Page.StoredActions.AddAction(new MethodTransferAction(sourceModelNo, MethodTransferActionTypes.SettingGainRange, parameters));
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Disposes the designer container's components together with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the combo with an empty entry and the three standard temperatures. It then decides
        /// which entry is preselected and whether the panel, and so the page, is shown.
        /// </summary>
        private void InitializeEvaporator_TemperatureNominalControls()
        {
            m_ComboEvaporatorTemperatureNominal.Items.Clear();

            var emptyItem = new ComboboxItem();
            emptyItem.Text = string.Empty;
            emptyItem.Value = null;

            var lowItem = new ComboboxItem();
            lowItem.Text = Resources.MethodTransferEvaporatorTemperatureNominalOptionLow;
            lowItem.Value = 35;

            var midItem = new ComboboxItem();
            midItem.Text = Resources.MethodTransferEvaporatorTemperatureNominalOptionMid;
            midItem.Value = 50;

            var highItem = new ComboboxItem();
            highItem.Text = Resources.MethodTransferEvaporatorTemperatureNominalOptionHigh;
            highItem.Value = 70;

            m_ComboEvaporatorTemperatureNominal.Items.Add(emptyItem);
            m_ComboEvaporatorTemperatureNominal.Items.Add(lowItem);
            m_ComboEvaporatorTemperatureNominal.Items.Add(midItem);
            m_ComboEvaporatorTemperatureNominal.Items.Add(highItem);
            // The empty entry is the default; it stays selected when no case below picks another
            // entry, which makes validation fail while the panel is visible.
            m_ComboEvaporatorTemperatureNominal.SelectedItem = emptyItem;

            // A VH-D20-A target never shows the panel; the early return also skips setting the
            // label.
            if (TargetIsVcadH())
            {
                m_PanelEvaporatorTemperatureNominal.Visible = false;
                return;
            }

            if (m_Evaporator_TemperatureNominal == null)
            {
                m_PanelEvaporatorTemperatureNominal.Visible = false;
            }
            else
            {
                // Shows the source setting as written in the method, followed by its unit.
                m_LabelEvaporatorTemperatureNominal.Text = InitialBindingValue(m_SourceMainDevice, "Evaporator_TemperatureNominal");

                // A source within 0.1 of a standard temperature maps to it silently: for example,
                // 35.05 selects the low entry and keeps the panel hidden.
                if (Math.Abs(m_Evaporator_TemperatureNominal.Value - 35.0) < 0.1)
                {
                    m_ComboEvaporatorTemperatureNominal.SelectedItem = lowItem;
                    m_PanelEvaporatorTemperatureNominal.Visible = false;
                }
                else
                {
                    if (Math.Abs(m_Evaporator_TemperatureNominal.Value - 50.0) < 0.1)
                    {
                        m_ComboEvaporatorTemperatureNominal.SelectedItem = midItem;
                        m_PanelEvaporatorTemperatureNominal.Visible = false;
                    }
                    else
                    {
                        if (Math.Abs(m_Evaporator_TemperatureNominal.Value - 70.0) < 0.1)
                        {
                            m_ComboEvaporatorTemperatureNominal.SelectedItem = highItem;
                            m_PanelEvaporatorTemperatureNominal.Visible = false;
                        }
                        else
                        {
                            // A source near, but not on, a standard value gets the nearest entry
                            // preselected, and the panel is shown for confirmation. The bands are
                            // inclusive and 5 wide on each side: 38 selects low, 52 selects mid
                            // and 72 selects high.
                            if (m_Evaporator_TemperatureNominal.Value >= 30.0 && m_Evaporator_TemperatureNominal.Value <= 40.0)
                            {
                                m_ComboEvaporatorTemperatureNominal.SelectedItem = lowItem;
                                m_PanelEvaporatorTemperatureNominal.Visible = true;
                                return;
                            }
                            if (m_Evaporator_TemperatureNominal.Value >= 45.0 && m_Evaporator_TemperatureNominal.Value <= 55.0)
                            {
                                m_ComboEvaporatorTemperatureNominal.SelectedItem = midItem;
                                m_PanelEvaporatorTemperatureNominal.Visible = true;
                                return;
                            }
                            if (m_Evaporator_TemperatureNominal.Value >= 65.0 && m_Evaporator_TemperatureNominal.Value <= 75.0)
                            {
                                m_ComboEvaporatorTemperatureNominal.SelectedItem = highItem;
                                m_PanelEvaporatorTemperatureNominal.Visible = true;
                                return;
                            }
                            // A source outside every band, such as 42 or 80, shows the hint and
                            // keeps the empty entry selected, so the user must pick an entry
                            // before validation passes.
                            m_textBoxHint.Visible = true;
                            m_PanelEvaporatorTemperatureNominal.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fails the page while the temperature panel is visible and the empty entry is selected;
        /// the Items check skips validation when the combo was never filled.
        /// </summary>
        private void OnPageValidationEvent(object sender, PageValidationArgs args)
        {
            if (m_ComboEvaporatorTemperatureNominal.Items.Count == 0)
                return;

            if (m_PanelEvaporatorTemperatureNominal.Visible && ((ComboboxItem)m_ComboEvaporatorTemperatureNominal.SelectedItem).Value == null)
            {
                args.Fail(Resources.EvaporatorTemperatureNominal_needed);
                return;
            }
        }

        private void OnPageLeaveEvent(object sender, PageLeaveArgs args)
        {
            // Only moving forward rebuilds the actions; other leave contexts keep what is already
            // stored.
            if (args.Context == PageEventContext.ForNext)
            {
                // The model number passed to each action is read from the source device, as in
                // Initialize.
                var targetModelNo = GetModelNo(m_SourceMainDevice);
                // Clears the actions queued by Initialize or by an earlier leave, so going back
                // and forward again does not queue duplicates.
                m_Page.StoredActions.RemoveAll();

                // A chosen standard entry is queued as its integer text (35, 50 or 70) unless both
                // devices are VF-D20-A. With the empty entry selected, a VF-D20-A target instead
                // receives the source value unchanged.
                if (m_ComboEvaporatorTemperatureNominal.SelectedItem != null && ((ComboboxItem)m_ComboEvaporatorTemperatureNominal.SelectedItem).Value != null)
                {
                    if (!SourceIsVcadF() || !TargetIsVcadF())
                    {
                        var value = ((ComboboxItem)m_ComboEvaporatorTemperatureNominal.SelectedItem).Value.ToString();
                        var parameters = new string[] { value };
                        m_Page.StoredActions.AddAction(new MethodTransferAction(targetModelNo, MethodTransferActionTypes.SettingEvaporatorTemperatureNominal, parameters));
                    }
                }
                else if (TargetIsVcadF() && m_Evaporator_TemperatureNominal != null)
                {
                    var parameters = new string[] { m_Evaporator_TemperatureNominal.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                    m_Page.StoredActions.AddAction(new MethodTransferAction(targetModelNo, MethodTransferActionTypes.SettingEvaporatorTemperatureNominal, parameters));
                }

                // The remaining actions follow the same rules as in Initialize, now built for the
                // forward step.
                if (m_GasRegMode != null)
                {
                    if (TargetIsVcadH())
                    {
                        var parameters = new string[] { m_GasRegMode.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                        m_Page.StoredActions.AddAction(new MethodTransferAction(targetModelNo, MethodTransferActionTypes.SettingGasRegMode, parameters));
                    }
                }
                else if (SourceIsVcadF() && TargetIsVcadH())
                {
                    var parameters = new string[] { "0" };
                    m_Page.StoredActions.AddAction(new MethodTransferAction(targetModelNo, MethodTransferActionTypes.SettingGasRegMode, parameters));
                }

                if (m_GasRegPressureNominal != null)
                {
                    var parameters = new string[] { m_GasRegPressureNominal.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                    m_Page.StoredActions.AddAction(new MethodTransferAction(targetModelNo, MethodTransferActionTypes.SettingGasRegPressureNominal, parameters));
                }

                if (m_Data_Collection_Rate != null)
                {
                    if (m_Data_Collection_Rate.Value > (TargetIsVcadH() ? 200 : 100 ))
                    {
                        var parameters = new string[] { "100" };
                        m_Page.StoredActions.AddAction(new MethodTransferAction(targetModelNo, MethodTransferActionTypes.SettingDataCollectionRate, parameters));
                    }
                }

                // Same gain range mapping as in Initialize; unlisted values queue nothing.
                if (m_GainRange != null)
                {
                    int? value = null;
                    switch (((int)m_GainRange.Value))
                    {
                        case (int)GainRangeOptions.Max5:
                            value = 1;
                            break;
                        case (int)GainRangeOptions.Max10:
                            value = 2;
                            break;
                        case (int)GainRangeOptions.Max20:
                            value = 5;
                            break;
                        case (int)GainRangeOptions.Max50:
                            value = 10;
                            break;
                        case (int)GainRangeOptions.Max100:
                            value = 20;
                            break;
                        case (int)GainRangeOptions.Max200:
                            value = 50;
                            break;
                        case (int)GainRangeOptions.Max500:
                            value = 100;
                            break;
                        case (int)GainRangeOptions.Max1000:
                            value = 200;
                            break;
                        case (int)GainRangeOptions.Max2000:
                            value = 500;
                            break;
                    }
                    if (value != null)
                    {
                        var parameters = new string[] {
                            value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        };
                        m_Page.StoredActions.AddAction(new MethodTransferAction(targetModelNo, MethodTransferActionTypes.SettingGainRange, parameters));
                    }
                }
            }
        }

        /// <summary>
        /// Each model check compares the ModelNo property text exactly; an absent device or
        /// property never matches.
        /// </summary>
        private bool SourceIsVcadF()
        {
            var sourceModelNo = GetModelNo(m_SourceMainDevice);
            return sourceModelNo == "VF-D20-A";
        }

        private bool TargetIsVcadF()
        {
            var targetModelNo = GetModelNo(m_TargetMainDevice);
            return targetModelNo == "VF-D20-A";
        }

        private bool TargetIsVcadH()
        {
            var targetModelNo = GetModelNo(m_TargetMainDevice);
            return targetModelNo == "VH-D20-A";
        }

        /// <summary>
        /// Returns the constant assigned to the device's numeric property in the first time step of
        /// the instrument-initial stage, or null when the stage step, the property or an assignment
        /// is missing. LastOrDefault makes the latest step for the same path win over earlier ones.
        /// </summary>
        private double? Initial(ISymbol device, string propertyName)
        {
            var stageStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InstrumentInitial, false);
            if (stageStep == null)
            {
                return null;
            }

            var initialProperty = device == null ? null : device.Child(propertyName) as INumericProperty;
            if (initialProperty == null)
            {
                return null;
            }
            var propertyStep = stageStep.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(initialProperty.Path, StringComparison.InvariantCulture)) as IPropertyStep;
            if (propertyStep == null)
            {
                return null;
            }
            return propertyStep.ValueExpression.ValueAsConstantDouble;
        }

        /// <summary>
        /// Same lookup as Initial, but returns the step's binding value as text, followed by a
        /// space and the property's default unit, or the binding value alone when no unit is set;
        /// returns null in the same missing cases.
        /// </summary>
        private string InitialBindingValue(ISymbol device, string propertyName)
        {
            var stageStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InstrumentInitial, false);
            if (stageStep == null)
            {
                return null;
            }

            var initialProperty = device == null ? null : device.Child(propertyName) as INumericProperty;
            if (initialProperty == null)
            {
                return null;
            }
            var propertyStep = stageStep.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(initialProperty.Path, StringComparison.InvariantCulture)) as IPropertyStep;
            if (propertyStep == null)
            {
                return null;
            }

            var str = new StringBuilder();
            str.Append(propertyStep.SymbolValue.BindingValue);
            if (!string.IsNullOrEmpty(initialProperty.DataType.DefaultUnit))
            {
                str.Append(" ");
                str.Append(initialProperty.DataType.DefaultUnit);
            }
            return str.ToString();
        }

        /// <summary>
        /// Reads the device's ModelNo string property, returning an empty string when the device is
        /// null or lacks that property.
        /// </summary>
        private string GetModelNo(ISymbol mainDevice)
        {
            if (mainDevice != null)
            {
                IStringProperty model = mainDevice.Child("ModelNo") as IStringProperty;
                if (model != null)
                {
                    return model.Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Designer layout: one panel holds the hint box, both labels, the combo and a separator,
        /// with sizes and texts applied from the control's resources. The DropDownList style limits
        /// the combo to the entries added in code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TranslatePageVanquishVanquishCAD));
            this.m_PanelEvaporatorTemperatureNominal = new System.Windows.Forms.Panel();
            this.m_textBoxHint = new System.Windows.Forms.TextBox();
            this.m_LabelTransferredMethod = new System.Windows.Forms.Label();
            this.m_LabelOriginalMehod = new System.Windows.Forms.Label();
            this.m_ComboEvaporatorTemperatureNominal = new System.Windows.Forms.ComboBox();
            this.m_LabelEvaporatorTemperatureNominal = new System.Windows.Forms.Label();
            this.m_SeparatorEvaporatorTemperatureNominal = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_PanelEvaporatorTemperatureNominal.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PanelEvaporatorTemperatureNominal
            // 
            this.m_PanelEvaporatorTemperatureNominal.Controls.Add(this.m_textBoxHint);
            this.m_PanelEvaporatorTemperatureNominal.Controls.Add(this.m_LabelTransferredMethod);
            this.m_PanelEvaporatorTemperatureNominal.Controls.Add(this.m_LabelOriginalMehod);
            this.m_PanelEvaporatorTemperatureNominal.Controls.Add(this.m_ComboEvaporatorTemperatureNominal);
            this.m_PanelEvaporatorTemperatureNominal.Controls.Add(this.m_LabelEvaporatorTemperatureNominal);
            this.m_PanelEvaporatorTemperatureNominal.Controls.Add(this.m_SeparatorEvaporatorTemperatureNominal);
            resources.ApplyResources(this.m_PanelEvaporatorTemperatureNominal, "m_PanelEvaporatorTemperatureNominal");
            this.m_PanelEvaporatorTemperatureNominal.Name = "m_PanelEvaporatorTemperatureNominal";
            // 
            // m_textBoxHint
            // 
            resources.ApplyResources(this.m_textBoxHint, "m_textBoxHint");
            this.m_textBoxHint.Name = "m_textBoxHint";
            // 
            // m_LabelTransferredMethod
            // 
            resources.ApplyResources(this.m_LabelTransferredMethod, "m_LabelTransferredMethod");
            this.m_LabelTransferredMethod.Name = "m_LabelTransferredMethod";
            // 
            // m_LabelOriginalMehod
            // 
            resources.ApplyResources(this.m_LabelOriginalMehod, "m_LabelOriginalMehod");
            this.m_LabelOriginalMehod.Name = "m_LabelOriginalMehod";
            // 
            // m_ComboEvaporatorTemperatureNominal
            // 
            this.m_ComboEvaporatorTemperatureNominal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboEvaporatorTemperatureNominal.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboEvaporatorTemperatureNominal, "m_ComboEvaporatorTemperatureNominal");
            this.m_ComboEvaporatorTemperatureNominal.Name = "m_ComboEvaporatorTemperatureNominal";
            // 
            // m_LabelEvaporatorTemperatureNominal
            // 
            resources.ApplyResources(this.m_LabelEvaporatorTemperatureNominal, "m_LabelEvaporatorTemperatureNominal");
            this.m_LabelEvaporatorTemperatureNominal.Name = "m_LabelEvaporatorTemperatureNominal";
            // 
            // m_SeparatorEvaporatorTemperatureNominal
            // 
            this.m_SeparatorEvaporatorTemperatureNominal.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorEvaporatorTemperatureNominal.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_SeparatorEvaporatorTemperatureNominal, "m_SeparatorEvaporatorTemperatureNominal");
            this.m_SeparatorEvaporatorTemperatureNominal.Name = "m_SeparatorEvaporatorTemperatureNominal";
            this.m_SeparatorEvaporatorTemperatureNominal.TabStop = false;
            // 
            // TranslatePageVanquishVanquishCAD
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_PanelEvaporatorTemperatureNominal);
            this.Name = "TranslatePageVanquishVanquishCAD";
            this.m_PanelEvaporatorTemperatureNominal.ResumeLayout(false);
            this.m_PanelEvaporatorTemperatureNominal.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
