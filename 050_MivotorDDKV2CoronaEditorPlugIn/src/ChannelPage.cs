/*
 * Builds and drives a detector channel settings page inside an instrument method editor. The page
 * picks a layout from the detector's ModelNo string, binds combo and text boxes to method symbols
 * through step controllers, and hosts a channel grid whose first channel editor gates the
 * acquisition controls. Initialize must run once after construction, and SetTimetablePage must
 * come before it. Later, page-enter, channel-activation, detector-selection and assistant-input
 * events keep the enabled state, the Autozero step in the conditioning stage, and the
 * signal-parameter assistant in step. Models that set m_supportSPA also get a filter controller
 * and a lazily created SignalParameterBinding that proposes data collection rate and filter values
 * from a peak width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Corona.EditorPlugIn.Properties;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
    /// <summary>
    /// Only the two-argument constructor yields a working page. The parameterless one leaves
    /// m_Detector null, so a later Initialize throws InvalidOperationException.
    /// </summary>
    public class ChannelPage : UserControl, IInitPage
    {
        /// <summary>
        /// Matched exactly, case included, against the detector's ModelNo string property in
        /// Initialize. A value matching none of these leaves every model flag false and applies no
        /// model-specific layout.
        /// </summary>
        private const string CoronaPlus = "Corona plus";
        private const string CoronaUltra = "Corona ultra";
        private const string CoronaUltraRs = "Corona ultra RS";
        private const string CoronaVeoRs = "Corona Veo RS";
        private const string CoronaVeoSd = "Corona Veo SD";
        private const string VcadH = "VH-D20-A";
        private const string VcadF = "VF-D20-A";

        /// <summary>
        /// Passed unchanged to the channel grid in InitChannelGrid to select which per-channel
        /// columns are editable.
        /// </summary>
        readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        IPage m_Page;
        readonly IDetector m_Detector;
        /// <summary>
        /// Null until the first page enter on a model with m_supportSPA;
        /// UpdateProposedSignalParameters does nothing while it is null.
        /// </summary>
        private SignalParameterBinding m_DcrCalculator;

        private TimetablePage m_TimeTable;
        /// <summary>
        /// Each EnableController ties the enabled state of its ControlledItems to a checkbox's
        /// controller. They are created only by the layout methods, so they stay null for models
        /// that do not need them.
        /// </summary>
        private EnableController m_EnableTempNominalControlsNebuilzer;
        private EnableController m_EnableTempNominalControlsEvaporator;
        private EnableController m_EnableWaitReadyControlsEvaporator;

        private PropertyStepComboBoxController m_DcrController;
        private INumericProperty m_DcrProperty;
        private PropertyStepComboBoxController m_FilterController;
        private INumericProperty m_FilterProperty;
        private PropertyStepTextController m_PowerFunctionController;
        private INumericProperty m_PowerFunctionProperty;
        private IEditMethod m_EditMethod;
        private IChannelEditor m_ChannelEditor;

        /// <summary>
        /// Set in Initialize from the model number. The else-if chain sets at most one of these
        /// five flags, and they choose which extra controllers exist and which controls follow
        /// channel activation.
        /// </summary>
        private bool m_IsUltraRS;
        private bool m_IsVeoSD;
        private bool m_IsVeoRS;
        private bool m_IsVqH;
        private bool m_IsVqF;

        /// <summary>
        /// True only for the four models routed to ActivateLayoutCoronaVeo. It gates the
        /// signal-parameter assistant and the recommended-values default.
        /// </summary>
        private bool m_supportSPA;

        public ChannelPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Both arguments are required; each null one throws ArgumentNullException before any
        /// control is created.
        /// </summary>
        public ChannelPage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit)
        {
            if (detector == null)
                throw new ArgumentNullException("detector");
            if (propertiesToEdit == null)
                throw new ArgumentNullException("propertiesToEdit");

            InitializeComponent();
            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;
            m_IsUltraRS = false;
            m_IsVeoSD = false;
            m_IsVeoRS = false;
            m_IsVqH = false;
            m_IsVqF = false;
            m_supportSPA = false;
        }


        /// <summary>
        /// Order matters here. m_Page is stored before the layout methods run because they build
        /// EnableControllers over m_Page.Component. Model flags are set before
        /// ActivateLayoutCoronaVeo because that method reads them. InitDcr, InitFilter and
        /// InitPowerFunction run before InitChannelGrid because the zero-channel branch there
        /// disables their controllers.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            (page as IPageHelpSupport).TopicId = HelpTopicId.ChannelPage;
            if (m_Detector == null)
                throw new InvalidOperationException("page has no detector specified. Please use the constructor that takes a detector object");

            // A missing ModelNo child, or one that is not a string property, skips every layout
            // branch, so only the data collection rate and channel grid are set up.
            IStringProperty modelNumber = this.m_Detector.Symbol.Child("ModelNo") as IStringProperty;
            if (modelNumber != null)
            {
                if (modelNumber.Value == CoronaPlus)
                {
                    ActivateLayoutPlus();
                }
                else if (modelNumber.Value == CoronaUltra)
                {
                    ActivateLayoutUltra();
                }
                else if (modelNumber.Value == CoronaUltraRs)
                {
                    m_IsUltraRS = true;
                    ActivateLayoutUltraRS();
                }
                else if (modelNumber.Value == CoronaVeoRs)
                {
                    m_IsVeoRS = true;
                    m_supportSPA = true;
                    ActivateLayoutCoronaVeo();
                }
                else if (modelNumber.Value == CoronaVeoSd)
                {
                    m_IsVeoSD = true;
                    m_supportSPA = true;
                    ActivateLayoutCoronaVeo();
                }
                else if (modelNumber.Value == VcadH)
                {
                    m_IsVqH = true;
                    m_supportSPA = true;
                    ActivateLayoutCoronaVeo();
                }
                else if (modelNumber.Value == VcadF)
                {
                    m_IsVqF = true;
                    m_supportSPA = true;
                    ActivateLayoutCoronaVeo();
                }
            }
            // The page component's EditMethod is stored and used below, while the editMethod
            // parameter is read only for the recommended-values check at the end.
            m_EditMethod = m_Page.Component.EditMethod;
            InitDcr();

            // The power function controller exists only for CoronaUltraRs. Every model that sets
            // m_supportSPA gets a filter controller.
            if (m_IsUltraRS)
                InitPowerFunction();
            if (m_IsVeoRS)
                InitFilter();
            if (m_IsVeoSD)
                InitFilter();
            if (m_IsVqH)
                InitFilter();
            if (m_IsVqF)
                InitFilter();

            InitChannelGrid();

            // Selection changes matter only in MethodView, where UpdatePageVisible hides the page
            // for an unselected detector.
            if (m_EditMethod.Mode == EditMode.MethodView)
            {
                m_Detector.SelectedChanged += DetectorSelectedChanged;
            }
            m_Page.Component.PageEnterEvent += PageEnterEvent;

            // Checking the box raises its CheckedChanged handler, which returns at once unless a
            // device view session is open.
            if (m_supportSPA && editMethod.Mode == EditMode.MethodView)
            {
                m_CheckBoxUseRecommendedValues.Checked = true;
            }

        }


        /// <summary>
        /// The channels are copied into a new list before being handed to the grid. With at least
        /// one editor, the first one drives activation handling and is passed to the timetable
        /// page, so m_TimeTable must already be set. With none, the data collection rate, filter
        /// and, for UltraRS, power function controls are disabled.
        /// </summary>
        private void InitChannelGrid()
        {
            IList<IChannelDescription> channels = new List<IChannelDescription>(m_Detector.Channels);
            m_channelGridControl.Init(m_Page.Component, channels, this.m_PropertiesToEdit);
            m_channelGridControl.AcquisitionTimesVisible = m_CheckBoxEditAcquisitionTimes.Checked;

            if (m_channelGridControl.ChannelsEditors.Count > 0)
            {
                coboDcr.Enabled = true;
                m_ChannelEditor = this.m_channelGridControl.ChannelsEditors[0];
                m_ChannelEditor.ActivatedChanged += ChannelActivationChanged;
                m_TimeTable.SetChannelEditors(m_ChannelEditor);
            }
            else
            {
                m_DcrController.EditorComponent.Enabled = false;
                coboDcr.Enabled = false;
                if (m_FilterController != null)
                    m_FilterController.EditorComponent.Enabled = false;
                coboFilter.Enabled = false;
                if (m_IsUltraRS)
                {
                    m_PowerFunctionController.EditorComponent.Enabled = false;
                    this.teboPowerFunction.Enabled = false;
                }
            }
        }


        /// <summary>
        /// Base layout: it shows the nebulizer temperature-control checkbox and its separator. The
        /// other layouts call it first and then add to it; ActivateLayoutCoronaVeo hides these
        /// controls again.
        /// </summary>
        private void ActivateLayoutPlus()
        {
            this.separatorLineNebulizer.Enabled = true;
            this.separatorLineNebulizer.Visible = true;
            this.chboControlNebulizer.Enabled = true;
            this.chboControlNebulizer.Visible = true;
            
        }


        /// <summary>
        /// On top of the base layout, the nebulizer nominal temperature box and its labels are
        /// shown and linked to the nebulizer checkbox through m_EnableTempNominalControlsNebuilzer.
        /// </summary>
        private void ActivateLayoutUltra()
        {
            ActivateLayoutPlus();

            this.teboNebulizerTemperature.Visible = true;
            this.laNominalNebuilzer.Visible = true;
            this.laRangeNominalNebulizer.Visible = true;

            this.m_EnableTempNominalControlsNebuilzer = new EnableController(m_Page.Component, this.chboControlNebulizer.Controller);
            this.m_EnableTempNominalControlsNebuilzer.ControlledItems.AddRange(new Control[] { this.teboNebulizerTemperature, this.laNominalNebuilzer, this.laRangeNominalNebulizer });
        }


        /// <summary>
        /// Same as ActivateLayoutUltra, plus the power function box and its range label, shown and
        /// enabled.
        /// </summary>
        private void ActivateLayoutUltraRS()
        {
            ActivateLayoutPlus();

            this.teboNebulizerTemperature.Visible = true;
            this.laNominalNebuilzer.Visible = true;
            this.laRangeNominalNebulizer.Visible = true;

            this.teboPowerFunction.Visible = true;
            this.teboPowerFunction.Enabled = true;
            this.laPowerFunction.Visible = true;
            this.laRangePowerFunction.Visible = true;
            this.laRangePowerFunction.Enabled = true;

            this.m_EnableTempNominalControlsNebuilzer = new EnableController(m_Page.Component, this.chboControlNebulizer.Controller);
            this.m_EnableTempNominalControlsNebuilzer.ControlledItems.AddRange(new Control[] { this.teboNebulizerTemperature, this.laNominalNebuilzer, this.laRangeNominalNebulizer });
        }


        /// <summary>
        /// Hides the nebulizer controls and shows the evaporator, filter and signal-parameter
        /// assistant controls, switching per model flag. For example, m_IsVeoSD shows
        /// coboEvaporatorTemperature instead of the text box and hides gas regulation mode. m_IsVqH
        /// shows the text box and gas regulation mode but hides the evaporator control checkbox.
        /// </summary>
        private void ActivateLayoutCoronaVeo()
        {
            ActivateLayoutPlus();
            this.separatorLineNebulizer.Visible = false;
            this.chboControlNebulizer.Visible = false;
            this.teboNebulizerTemperature.Visible = false;
            this.laNominalNebuilzer.Visible = false;
            this.laRangeNominalNebulizer.Visible = false;

            this.separatorLineEvaporator.Visible = true;
            this.chboControlEvaporator.Visible = (m_IsVqH || m_IsVqF) ? false : true;
            this.chboControlEvaporator.Enabled = (m_IsVqH || m_IsVqF) ? false : true;

            this.teboEvaporatorTemperature.Visible = (m_IsVeoRS || m_IsVqH) ? true : false;
            this.coboEvaporatorTemperature.Visible = (m_IsVeoSD || m_IsVqF) ? true : false;
            this.laNominalEvaporator.Visible = true;
            this.laRangeNominalEvaporator.Visible = true;

            this.chboWaitReadyEvaporator.Visible = true;
            this.chboWaitReadyEvaporator.Enabled = true;
            this.laPlusMinus.Visible = true;
            this.teboEvaporatorTemperatureDelta.Visible = true;
            this.laKelvin.Visible = true;

            this.laFilter.Visible = true;
            this.coboFilter.Visible = true;
            this.coboFilter.Enabled = true;

            this.laGasRegulationMode.Visible = (m_IsVeoRS || m_IsVqH) ? true : false;
            this.coboGasRegulationMode.Visible = (m_IsVeoRS || m_IsVqH) ? true : false;
            this.coboGasRegulationMode.Enabled = (m_IsVeoRS || m_IsVqH) ? true : false;

            this.paSignalParameterAssistant.Visible = true;

            // Without a visible evaporator control checkbox there is nothing to link to, so the
            // nominal temperature controls are enabled directly. The other models tie them,
            // together with the wait-ready group, to chboControlEvaporator.
            if (m_IsVqH || m_IsVqF)
            {
                this.laNominalEvaporator.Enabled = true;
                this.teboEvaporatorTemperature.Enabled = true;
                this.laRangeNominalEvaporator.Enabled = true;
            }
            else
            {
                this.m_EnableTempNominalControlsEvaporator = new EnableController(m_Page.Component, this.chboControlEvaporator.Controller);
                this.m_EnableTempNominalControlsEvaporator.ControlledItems.AddRange(new Control[] { this.teboEvaporatorTemperature, this.coboEvaporatorTemperature, this.laNominalEvaporator, this.laRangeNominalEvaporator, this.chboWaitReadyEvaporator, this.laPlusMinus, this.teboEvaporatorTemperatureDelta, this.laKelvin });
            }

            // Built for every model in this layout. For non-Vq models the delta box and its labels
            // are therefore listed under both the temperature-control and the wait-ready
            // controllers.
            this.m_EnableWaitReadyControlsEvaporator = new EnableController(m_Page.Component, this.chboWaitReadyEvaporator.Controller);
            this.m_EnableWaitReadyControlsEvaporator.ControlledItems.AddRange(new Control[] { this.laPlusMinus, this.teboEvaporatorTemperatureDelta, this.laKelvin });
            
        }

        /// <summary>
        /// coboDcr is a property step combo box already bound to Data_Collection_Rate by its
        /// SymbolPath, so its own controller is reused. The filter and power function controls are
        /// plain WinForms controls and get controllers built for them instead.
        /// </summary>
        private void InitDcr()
        {
            m_DcrProperty = this.m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;
            m_DcrController = this.coboDcr.Controller;
        }

        /// <summary>
        /// Reads the FilterConstant symbol of the detector's first channel, so the detector must
        /// have at least one channel when this runs.
        /// </summary>
        private void InitFilter()
        {
            m_FilterProperty = this.m_Detector.Channels[0].Symbol.Child("FilterConstant") as INumericProperty;
            m_FilterController = new PropertyStepComboBoxController(m_Page.Component, coboFilter, m_FilterProperty);
        }

        private void InitPowerFunction()
        {
            m_PowerFunctionProperty = this.m_Page.Component.Symbol.Child("PowerFunction") as INumericProperty;
            m_PowerFunctionController = new PropertyStepTextController(m_Page.Component, this.teboPowerFunction, m_PowerFunctionProperty);
        }


        /// <summary>
        /// Mirrors the first channel editor's Activated state onto the data collection rate control
        /// and, per model flag, onto the power function or filter control. Activation inserts the
        /// Autozero step and deactivation removes it. The timetable consistency check then runs
        /// whenever the detector reports any channel.
        /// </summary>
        private void ChannelActivationChanged(object sender, EventArgs e)
        {
            if (m_ChannelEditor != null)
            {
                m_DcrController.EditorComponent.Enabled = m_ChannelEditor.Activated;
                this.coboDcr.Enabled = m_ChannelEditor.Activated;
                if (m_IsUltraRS)
                {
                    this.m_PowerFunctionController.EditorComponent.Enabled = m_ChannelEditor.Activated;
                    this.teboPowerFunction.Enabled = m_ChannelEditor.Activated;
                }
                if (m_IsVeoRS)
                {
                    this.m_FilterController.EditorComponent.Enabled = m_ChannelEditor.Activated;
                    this.coboFilter.Enabled = m_ChannelEditor.Activated;
                }
                if (m_IsVeoSD)
                {
                    this.m_FilterController.EditorComponent.Enabled = m_ChannelEditor.Activated;
                    this.coboFilter.Enabled = m_ChannelEditor.Activated;
                }
                if (m_IsVqH)
                {
                    this.m_FilterController.EditorComponent.Enabled = m_ChannelEditor.Activated;
                    this.coboFilter.Enabled = m_ChannelEditor.Activated;
                }
                if (m_IsVqF)
                {
                    this.m_FilterController.EditorComponent.Enabled = m_ChannelEditor.Activated;
                    this.coboFilter.Enabled = m_ChannelEditor.Activated;
                }

                if (m_ChannelEditor.Activated)
                {
                    CreateDeviceCommands();
                }
                else
                {
                    RemoveDeviceCommands();
                }
            }
            if (this.m_Detector.Channels.Count > 0)
                this.m_TimeTable.CheckTableConsistency(this.m_channelGridControl.ChannelsEditors[0]);
        }


        void DetectorSelectedChanged(object sender, EventArgs e)
        {
            UpdatePageVisible();
        }


        /// <summary>
        /// In MethodView each page enter re-creates the Autozero step. For SPA models the first
        /// enter builds the binding from the rate and filter properties and seeds the peak-width
        /// label and text box. Setting the text raises TextChanged, which pushes the text back into
        /// the binding.
        /// </summary>
        void PageEnterEvent(object sender, PageEnterArgs e)
        {
            if (m_Page.Component.EditMethod.Mode == EditMode.MethodView)
            {
                CreateDeviceCommands();
            }

            if (m_supportSPA)
            {
                if (m_DcrCalculator == null)
                {
                    m_DcrCalculator = new SignalParameterBinding(m_DcrProperty, m_FilterProperty);
                    m_DcrCalculator.PropertyChanged += DcrCalculator_PropertyChanged;
                    m_LabelPeakWidth.Text = m_DcrCalculator.PeakWidthRangeBindingValue;
                    m_TextBoxPeakwidth.Text = m_DcrCalculator.PeakWidthBindingValue;
                }
                UpdateProposedSignalParameters();
                EnableDisableAcquisitionParameterFields();
            }
        }

        private void DcrCalculator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProposedSignalParameters();
        }

        /// <summary>
        /// sets the reference to the Timetable page to be able to update the channel editors
        /// </summary>
        internal void SetTimetablePage(TimetablePage page)
        {
            m_TimeTable = page;
        }


        /// <summary>
        /// In MethodView the page is visible only while the detector is selected; in other modes it
        /// always stays visible. In every mode the component's enabled state follows the selection,
        /// and deselection removes the Autozero step.
        /// </summary>
        private void UpdatePageVisible()
        {
            if (m_EditMethod.Mode == EditMode.MethodView)
            {
                m_Page.Visible = m_Detector.Selected;
            }
            else
            {
                m_Page.Visible = true;
            }

            m_Page.Component.Enabled = m_Detector.Selected;

            if (!m_Detector.Selected)
            {
                RemoveDeviceCommands();
            }
        }


        /// <summary>
        /// Works only with an open device view session. Any existing Autozero step is removed
        /// first, so the later lookup normally finds nothing and a fresh step goes in at index 0 of
        /// the first conditioning time step. That stage is fetched with true and used without a
        /// null check, unlike in RemoveDeviceCommands.
        /// </summary>
        private void CreateDeviceCommands()
        {
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                RemoveDeviceCommands();
                ISymbol device = m_Page.Component.Symbol.Child("Autozero");

                if (device != null)
                {
                    ISymbolStep step = m_EditMethod.CreateStep(device, m_Page.Component);
                    ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Conditioning, true);

                    if (FindStepInStage(device.Path, stage) == null)
                    {
                        stage.SymbolSteps.Insert(0, step);
                    }
                }
            }
        }


        /// <summary>
        /// Removes the first conditioning-stage step whose symbol path equals the Autozero symbol's
        /// path. It does nothing when there is no session, stage or Autozero symbol.
        /// </summary>
        private void RemoveDeviceCommands()
        {
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                ISymbol device = m_Page.Component.Symbol.Child("Autozero");
                ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Conditioning, false);

                if (stage != null && device != null)
                {
                    ISymbolStep step = FindStepInStage(device.Path, stage);
                    if (step != null)
                    {
                        step.Remove();
                    }
                }
            }
        }


        /// <summary>
        /// Returns the first step whose symbol path equals path, or null for an empty path, a null
        /// stage, or no match.
        /// </summary>
        private static ISymbolStep FindStepInStage(string path, ITimeStep stage)
        {
            if (string.IsNullOrEmpty(path) || stage == null)
            {
                return null;
            }
            foreach (ISymbolStep step in stage.SymbolSteps)
            {
                if (step.Symbol.Path == path)
                {
                    return step;
                }
            }
            return null;
        }

        private void m_TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
        {
            UpdateProposedSignalParameters();
        }

        /// <summary>
        /// updates the changed relevant properties and the proposed preferred Dcr and Filter values
        /// </summary>
        private void UpdateProposedSignalParameters()
        {
            if (m_DcrCalculator == null)
                return;

            try
            {
                m_DcrCalculator.PeakWidthBindingValue = m_TextBoxPeakwidth.Text;
            }
            catch (FormatException ex)
            {
                m_ErrorProvider.SetError(m_TextBoxPeakwidth, ex.Message);
                return;
            }

            m_ErrorProvider.Clear();
            NumericFormatInfo format = new NumericFormatInfo();
            format.UseUnits = true;

            m_LabelProposedDcr.Text = String.Format(Resources.RecommendedValue, m_DcrCalculator.GetPreferredDcrBindingValue(format));
            m_LabelProposedFilter.Text = String.Format(Resources.RecommendedValue, m_DcrCalculator.GetFilterBindingValue(format));
            if (m_CheckBoxUseRecommendedValues.Checked)
            {
                (((PropertyStepController)m_DcrController).SymbolValue as INumericSymbolValue).Value = m_DcrCalculator.GetPreferredDcr();
                (((PropertyStepController)m_FilterController).SymbolValue as INumericSymbolValue).Value = m_DcrCalculator.GetPreferredFilter();
            }
        }

        /// <summary>
        /// Nothing happens without an open device view session. Checking the box recomputes and
        /// applies the recommended values; unchecking it only clears any peak-width error.
        /// </summary>
        private void m_CheckBoxUseRecommendedValues_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_Page.Component.EditMethod.IsDeviceViewSessionOpen)
                return;

            EnableDisableAcquisitionParameterFields();

            if (m_CheckBoxUseRecommendedValues.Checked)
            {
                UpdateProposedSignalParameters();
                return;
            }
            m_ErrorProvider.Clear();
        }

        /// <summary>
        /// enables or disables the method edit fields for the acquistion parameter
        /// </summary>
        private void EnableDisableAcquisitionParameterFields()
        {
            // disable if the column is locked
            bool useLocked = m_CheckBoxUseRecommendedValues.Checked;
            coboDcr.Enabled = !useLocked;
            coboFilter.Enabled = !useLocked;
            if (m_Page.Component.EditMethod.Mode == EditMode.MethodView)
            {
                m_DcrController.SymbolValue.AllowNullValue = useLocked;
                m_FilterController.SymbolValue.AllowNullValue = useLocked;
            }
        }

        private void m_PictureBoxHelp_Click(object sender, EventArgs e)
        {
            SignalParameterHelpForm form = new SignalParameterHelpForm();
            form.ShowDialog(this);
        }

        /// <summary>
        /// Only toggles the grid's acquisition-time columns; InitChannelGrid applies the same
        /// checkbox state once at setup.
        /// </summary>
        private void m_CheckBoxEditAcquisitionTimes_CheckedChanged(object sender, EventArgs e)
        {
            this.m_channelGridControl.AcquisitionTimesVisible = m_CheckBoxEditAcquisitionTimes.Checked;
        }

        /// <summary>
        /// Controls created in InitializeComponent. Those with a SymbolPath bind to the method
        /// symbol of that name. teboPowerFunction and coboFilter have none and are bound only by
        /// the controllers built in InitPowerFunction and InitFilter.
        /// </summary>
        private IContainer components;
        private PropertyRangeLabel laRangeDcr;
        private Label laDcr;
        private SeparatorLine separatorLineNebulizer;
        private PropertyStepCheckBox chboControlNebulizer;
        private PropertyStepTextBox teboNebulizerTemperature;
        private Label laNominalNebuilzer;
        private PropertyRangeLabel laRangeNominalNebulizer;
        private PropertyStepComboBox coboDcr;
        private ChannelGridControl m_channelGridControl;
        private Label laPowerFunction;
        private TextBox teboPowerFunction;
        private PropertyRangeLabel laRangeNominalEvaporator;
        private Label laNominalEvaporator;
        private PropertyStepTextBox teboEvaporatorTemperature;
        private PropertyStepCheckBox chboControlEvaporator;
        private SeparatorLine separatorLineEvaporator;
        private PropertyStepCheckBox chboWaitReadyEvaporator;
        private PropertyStepTextBox teboEvaporatorTemperatureDelta;
        private Label laPlusMinus;
        private Label laKelvin;
        private Label laGasRegulationMode;
        private ComboBox coboFilter;
        private Label laFilter;
        private Panel paSignalParameterAssistant;
        private PictureBox m_PictureBoxHelp;
        private Label m_LabelProposedFilter;
        private Label m_LabelProposedDcr;
        private TextBox textBox1;
        private Label m_LabelPeakWidth;
        private CheckBox m_CheckBoxUseRecommendedValues;
        private Label label5;
        private TextBox m_TextBoxPeakwidth;
        private SeparatorLine separatorLine1;
        private PropertyStepComboBox coboGasRegulationMode;
        private PropertyRangeLabel laRangePowerFunction;
        private PropertyStepComboBox coboEvaporatorTemperature;
        private ErrorProvider m_ErrorProvider;
        private CheckBox m_CheckBoxEditAcquisitionTimes;

        /// <summary>
        /// Disposes the designer container, which owns m_ErrorProvider, before the base control's
        /// own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies their localized layout from the class resources, sets
        /// symbol paths, wires the help, checkbox and peak-width handlers, and adds everything to
        /// the page. Visibility and enabled state set here are later overridden per model by the
        /// layout methods.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChannelPage));
            this.laRangeDcr = new PropertyRangeLabel();
            this.laDcr = new Label();
            this.separatorLineNebulizer = new SeparatorLine();
            this.chboControlNebulizer = new PropertyStepCheckBox();
            this.teboNebulizerTemperature = new PropertyStepTextBox();
            this.laNominalNebuilzer = new Label();
            this.laRangeNominalNebulizer = new PropertyRangeLabel();
            this.coboDcr = new PropertyStepComboBox();
            this.m_channelGridControl = new ChannelGridControl();
            this.laPowerFunction = new Label();
            this.teboPowerFunction = new TextBox();
            this.laRangeNominalEvaporator = new PropertyRangeLabel();
            this.laNominalEvaporator = new Label();
            this.teboEvaporatorTemperature = new PropertyStepTextBox();
            this.chboControlEvaporator = new PropertyStepCheckBox();
            this.separatorLineEvaporator = new SeparatorLine();
            this.chboWaitReadyEvaporator = new PropertyStepCheckBox();
            this.teboEvaporatorTemperatureDelta = new PropertyStepTextBox();
            this.laPlusMinus = new Label();
            this.laKelvin = new Label();
            this.laGasRegulationMode = new Label();
            this.coboFilter = new ComboBox();
            this.laFilter = new Label();
            this.paSignalParameterAssistant = new Panel();
            this.m_PictureBoxHelp = new PictureBox();
            this.m_LabelProposedFilter = new Label();
            this.m_LabelProposedDcr = new Label();
            this.textBox1 = new TextBox();
            this.m_LabelPeakWidth = new Label();
            this.m_CheckBoxUseRecommendedValues = new CheckBox();
            this.label5 = new Label();
            this.m_TextBoxPeakwidth = new TextBox();
            this.separatorLine1 = new SeparatorLine();
            this.coboGasRegulationMode = new PropertyStepComboBox();
            this.laRangePowerFunction = new PropertyRangeLabel();
            this.coboEvaporatorTemperature = new PropertyStepComboBox();
            this.m_ErrorProvider = new ErrorProvider(this.components);
            this.m_CheckBoxEditAcquisitionTimes = new CheckBox();
            Label labelStartSettings = new Label();
            this.paSignalParameterAssistant.SuspendLayout();
            ((ISupportInitialize)(this.m_PictureBoxHelp)).BeginInit();
            ((ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(labelStartSettings, "m_LabelStartSettings");
            labelStartSettings.Name = "m_LabelStartSettings";
            // 
            // laRangeDcr
            // 
            resources.ApplyResources(this.laRangeDcr, "laRangeDcr");
            this.laRangeDcr.Name = "laRangeDcr";
            this.laRangeDcr.SymbolPath = "Data_Collection_Rate";
            // 
            // laDcr
            // 
            resources.ApplyResources(this.laDcr, "laDcr");
            this.laDcr.Name = "laDcr";
            // 
            // separatorLineNebulizer
            // 
            this.separatorLineNebulizer.BackColor = Color.Transparent;
            resources.ApplyResources(this.separatorLineNebulizer, "separatorLineNebulizer");
            this.separatorLineNebulizer.ForeColor = SystemColors.Desktop;
            this.separatorLineNebulizer.LineColor = Color.LightGray;
            this.separatorLineNebulizer.Name = "separatorLineNebulizer";
            this.separatorLineNebulizer.TabStop = false;
            // 
            // chboControlNebulizer
            // 
            resources.ApplyResources(this.chboControlNebulizer, "chboControlNebulizer");
            this.chboControlNebulizer.Name = "chboControlNebulizer";
            this.chboControlNebulizer.SymbolPath = "Nebulizer_TempCtrl";
            this.chboControlNebulizer.UseVisualStyleBackColor = true;
            // 
            // teboNebulizerTemperature
            // 
            resources.ApplyResources(this.teboNebulizerTemperature, "teboNebulizerTemperature");
            this.teboNebulizerTemperature.Name = "teboNebulizerTemperature";
            this.teboNebulizerTemperature.SymbolPath = "Nebulizer_TemperatureNominal";
            // 
            // laNominalNebuilzer
            // 
            resources.ApplyResources(this.laNominalNebuilzer, "laNominalNebuilzer");
            this.laNominalNebuilzer.Name = "laNominalNebuilzer";
            // 
            // laRangeNominalNebulizer
            // 
            resources.ApplyResources(this.laRangeNominalNebulizer, "laRangeNominalNebulizer");
            this.laRangeNominalNebulizer.Name = "laRangeNominalNebulizer";
            this.laRangeNominalNebulizer.SymbolPath = "Nebulizer_TemperatureNominal";
            // 
            // coboDcr
            // 
            this.coboDcr.DropDownStyle = ComboBoxStyle.DropDownList;
            this.coboDcr.FormattingEnabled = true;
            resources.ApplyResources(this.coboDcr, "coboDcr");
            this.coboDcr.Name = "coboDcr";
            this.coboDcr.SymbolPath = "Data_Collection_Rate";
            // 
            // m_channelGridControl
            // 
            resources.ApplyResources(this.m_channelGridControl, "m_channelGridControl");
            this.m_channelGridControl.Name = "m_channelGridControl";
            // 
            // laPowerFunction
            // 
            resources.ApplyResources(this.laPowerFunction, "laPowerFunction");
            this.laPowerFunction.Name = "laPowerFunction";
            // 
            // teboPowerFunction
            // 
            resources.ApplyResources(this.teboPowerFunction, "teboPowerFunction");
            this.teboPowerFunction.Name = "teboPowerFunction";
            // 
            // laRangeNominalEvaporator
            // 
            resources.ApplyResources(this.laRangeNominalEvaporator, "laRangeNominalEvaporator");
            this.laRangeNominalEvaporator.Name = "laRangeNominalEvaporator";
            this.laRangeNominalEvaporator.SymbolPath = "Evaporator_TemperatureNominal";
            // 
            // laNominalEvaporator
            // 
            resources.ApplyResources(this.laNominalEvaporator, "laNominalEvaporator");
            this.laNominalEvaporator.Name = "laNominalEvaporator";
            // 
            // teboEvaporatorTemperature
            // 
            resources.ApplyResources(this.teboEvaporatorTemperature, "teboEvaporatorTemperature");
            this.teboEvaporatorTemperature.Name = "teboEvaporatorTemperature";
            this.teboEvaporatorTemperature.SymbolPath = "Evaporator_TemperatureNominal";
            // 
            // chboControlEvaporator
            // 
            resources.ApplyResources(this.chboControlEvaporator, "chboControlEvaporator");
            this.chboControlEvaporator.Name = "chboControlEvaporator";
            this.chboControlEvaporator.SymbolPath = "Evaporator_TempCtrl";
            this.chboControlEvaporator.UseVisualStyleBackColor = true;
            // 
            // separatorLineEvaporator
            // 
            this.separatorLineEvaporator.BackColor = Color.Transparent;
            resources.ApplyResources(this.separatorLineEvaporator, "separatorLineEvaporator");
            this.separatorLineEvaporator.ForeColor = SystemColors.Desktop;
            this.separatorLineEvaporator.LineColor = Color.LightGray;
            this.separatorLineEvaporator.Name = "separatorLineEvaporator";
            this.separatorLineEvaporator.TabStop = false;
            // 
            // chboWaitReadyEvaporator
            // 
            resources.ApplyResources(this.chboWaitReadyEvaporator, "chboWaitReadyEvaporator");
            this.chboWaitReadyEvaporator.Name = "chboWaitReadyEvaporator";
            this.chboWaitReadyEvaporator.SymbolPath = "Evaporator_WaitForTempReady";
            this.chboWaitReadyEvaporator.UseVisualStyleBackColor = true;
            // 
            // teboEvaporatorTemperatureDelta
            // 
            resources.ApplyResources(this.teboEvaporatorTemperatureDelta, "teboEvaporatorTemperatureDelta");
            this.teboEvaporatorTemperatureDelta.Name = "teboEvaporatorTemperatureDelta";
            this.teboEvaporatorTemperatureDelta.SymbolPath = "Evaporator_WaitForTempReadyDelta";
            // 
            // laPlusMinus
            // 
            resources.ApplyResources(this.laPlusMinus, "laPlusMinus");
            this.laPlusMinus.Name = "laPlusMinus";
            // 
            // laKelvin
            // 
            resources.ApplyResources(this.laKelvin, "laKelvin");
            this.laKelvin.Name = "laKelvin";
            // 
            // laGasRegulationMode
            // 
            resources.ApplyResources(this.laGasRegulationMode, "laGasRegulationMode");
            this.laGasRegulationMode.Name = "laGasRegulationMode";
            // 
            // coboFilter
            // 
            this.coboFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.coboFilter.FormattingEnabled = true;
            resources.ApplyResources(this.coboFilter, "coboFilter");
            this.coboFilter.Name = "coboFilter";
            // 
            // laFilter
            // 
            resources.ApplyResources(this.laFilter, "laFilter");
            this.laFilter.Name = "laFilter";
            // 
            // paSignalParameterAssistant
            // 
            this.paSignalParameterAssistant.Controls.Add(this.m_PictureBoxHelp);
            this.paSignalParameterAssistant.Controls.Add(this.m_LabelProposedFilter);
            this.paSignalParameterAssistant.Controls.Add(this.m_LabelProposedDcr);
            this.paSignalParameterAssistant.Controls.Add(this.textBox1);
            this.paSignalParameterAssistant.Controls.Add(this.m_LabelPeakWidth);
            this.paSignalParameterAssistant.Controls.Add(this.m_CheckBoxUseRecommendedValues);
            this.paSignalParameterAssistant.Controls.Add(this.label5);
            this.paSignalParameterAssistant.Controls.Add(this.m_TextBoxPeakwidth);
            this.paSignalParameterAssistant.Controls.Add(this.separatorLine1);
            resources.ApplyResources(this.paSignalParameterAssistant, "paSignalParameterAssistant");
            this.paSignalParameterAssistant.Name = "paSignalParameterAssistant";
            // 
            // m_PictureBoxHelp
            // 
            resources.ApplyResources(this.m_PictureBoxHelp, "m_PictureBoxHelp");
            this.m_PictureBoxHelp.BackColor = Color.Transparent;
            this.m_PictureBoxHelp.Image = Resources.Help;
            this.m_PictureBoxHelp.Name = "m_PictureBoxHelp";
            this.m_PictureBoxHelp.TabStop = false;
            this.m_PictureBoxHelp.Click += new EventHandler(this.m_PictureBoxHelp_Click);
            // 
            // m_LabelProposedFilter
            // 
            resources.ApplyResources(this.m_LabelProposedFilter, "m_LabelProposedFilter");
            this.m_LabelProposedFilter.Name = "m_LabelProposedFilter";
            // 
            // m_LabelProposedDcr
            // 
            resources.ApplyResources(this.m_LabelProposedDcr, "m_LabelProposedDcr");
            this.m_LabelProposedDcr.Name = "m_LabelProposedDcr";
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.TabStop = false;
            // 
            // m_LabelPeakWidth
            // 
            resources.ApplyResources(this.m_LabelPeakWidth, "m_LabelPeakWidth");
            this.m_LabelPeakWidth.Name = "m_LabelPeakWidth";
            // 
            // m_CheckBoxUseRecommendedValues
            // 
            resources.ApplyResources(this.m_CheckBoxUseRecommendedValues, "m_CheckBoxUseRecommendedValues");
            this.m_CheckBoxUseRecommendedValues.Name = "m_CheckBoxUseRecommendedValues";
            this.m_CheckBoxUseRecommendedValues.UseVisualStyleBackColor = true;
            this.m_CheckBoxUseRecommendedValues.CheckedChanged += new EventHandler(this.m_CheckBoxUseRecommendedValues_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_TextBoxPeakwidth
            // 
            resources.ApplyResources(this.m_TextBoxPeakwidth, "m_TextBoxPeakwidth");
            this.m_TextBoxPeakwidth.Name = "m_TextBoxPeakwidth";
            this.m_TextBoxPeakwidth.TextChanged += new EventHandler(this.m_TextBoxPeakwidth_TextChanged);
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = Color.Transparent;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.ForeColor = SystemColors.Desktop;
            this.separatorLine1.LineColor = Color.LightGray;
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // coboGasRegulationMode
            // 
            this.coboGasRegulationMode.FormattingEnabled = true;
            resources.ApplyResources(this.coboGasRegulationMode, "coboGasRegulationMode");
            this.coboGasRegulationMode.Name = "coboGasRegulationMode";
            this.coboGasRegulationMode.SymbolPath = "GasRegMode";
            // 
            // laRangePowerFunction
            // 
            resources.ApplyResources(this.laRangePowerFunction, "laRangePowerFunction");
            this.laRangePowerFunction.Name = "laRangePowerFunction";
            this.laRangePowerFunction.SymbolPath = "PowerFunction";
            // 
            // coboEvaporatorTemperature
            // 
            this.coboEvaporatorTemperature.FormattingEnabled = true;
            resources.ApplyResources(this.coboEvaporatorTemperature, "coboEvaporatorTemperature");
            this.coboEvaporatorTemperature.Name = "coboEvaporatorTemperature";
            this.coboEvaporatorTemperature.SymbolPath = "Evaporator_TemperatureNominal";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_CheckBoxEditAcquisitionTimes
            // 
            resources.ApplyResources(this.m_CheckBoxEditAcquisitionTimes, "m_CheckBoxEditAcquisitionTimes");
            this.m_CheckBoxEditAcquisitionTimes.Name = "m_CheckBoxEditAcquisitionTimes";
            this.m_CheckBoxEditAcquisitionTimes.UseVisualStyleBackColor = true;
            this.m_CheckBoxEditAcquisitionTimes.CheckedChanged += new EventHandler(this.m_CheckBoxEditAcquisitionTimes_CheckedChanged);
            // 
            // ChannelPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(labelStartSettings);
            this.Controls.Add(this.m_CheckBoxEditAcquisitionTimes);
            this.Controls.Add(this.coboEvaporatorTemperature);
            this.Controls.Add(this.coboGasRegulationMode);
            this.Controls.Add(this.paSignalParameterAssistant);
            this.Controls.Add(this.coboFilter);
            this.Controls.Add(this.laFilter);
            this.Controls.Add(this.laGasRegulationMode);
            this.Controls.Add(this.laKelvin);
            this.Controls.Add(this.laPlusMinus);
            this.Controls.Add(this.teboEvaporatorTemperatureDelta);
            this.Controls.Add(this.chboWaitReadyEvaporator);
            this.Controls.Add(this.laRangeNominalEvaporator);
            this.Controls.Add(this.laNominalEvaporator);
            this.Controls.Add(this.teboEvaporatorTemperature);
            this.Controls.Add(this.chboControlEvaporator);
            this.Controls.Add(this.separatorLineEvaporator);
            this.Controls.Add(this.teboPowerFunction);
            this.Controls.Add(this.laPowerFunction);
            this.Controls.Add(this.laRangePowerFunction);
            this.Controls.Add(this.m_channelGridControl);
            this.Controls.Add(this.coboDcr);
            this.Controls.Add(this.laRangeNominalNebulizer);
            this.Controls.Add(this.laNominalNebuilzer);
            this.Controls.Add(this.teboNebulizerTemperature);
            this.Controls.Add(this.chboControlNebulizer);
            this.Controls.Add(this.separatorLineNebulizer);
            this.Controls.Add(this.laDcr);
            this.Controls.Add(this.laRangeDcr);
            this.Name = "ChannelPage";
            this.paSignalParameterAssistant.ResumeLayout(false);
            this.paSignalParameterAssistant.PerformLayout();
            ((ISupportInitialize)(this.m_PictureBoxHelp)).EndInit();
            ((ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
