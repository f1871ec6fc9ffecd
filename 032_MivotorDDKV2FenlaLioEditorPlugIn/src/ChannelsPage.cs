/*
 * Binds one detector's channel settings to the instrument method being edited, through a channels
 * grid and controls tied to named symbols. The two-argument constructor stores the detector and
 * the grid columns. Initialize, which must run before any handler fires, hooks the page events and
 * builds the grid, the response list and the optional temperature and recycle valve panels. Page
 * enter records which channels are active and attaches value handlers, which page leave detaches
 * again. Page validation checks the grid and deletes time table steps of channels switched off
 * since entry. Channel toggles and wizard finish add or remove an autozero step and set a Mode
 * step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.FenlaLio.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;


namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    /// <summary>
    /// User interface for the channels page of the DDK driver for FenlaLio
    /// </summary>
    internal class ChannelsPage : UserControl, IInitPage
    {
        /// <summary>
        /// Page host passed to Initialize. Its Component supplies the symbol tree and the method
        /// that the steps are written to.
        /// </summary>
        private  IPage m_Page;
        private IEditMethod m_EditMethod;
        private IDetector m_Detector;
        /// <summary>
        /// Grid columns. The same list drives the empty-cell check and the matching of time table
        /// steps to a channel.
        /// </summary>
        private IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        /// <summary>
        /// Binds m_ComboBoxResponse to the "Response" symbol. It is created in InitResponseComboBox
        /// and is read by the page enter, page leave and response-time checks.
        /// </summary>
        private PropertyStepTextController m_ResponseStepController;
        private static readonly double[] ResponseTimeValues = new double[] {
            0.02, 0.05, 0.1, 0.5, 1.0, 1.5, 2.0, 3.0, 6.0, 8.0, 10.0}; //same as in FirmwareVariables.Xml
        /// <summary>
        /// Each channel's Activated state as it was at the last page enter, indexed like
        /// ChannelsEditors. It is sized in InitChannelsGrid and holds only false until the first
        /// page enter.
        /// </summary>
        private bool[] m_channelActivatedInitially;

        private IContainer components;
        private ChannelGridControl m_ChannelsGrid;
        private CheckBox m_CheckBoxEditAcqTimes;
        private Label m_LabelResponse;
        private SeparatorLine separatorLine1;
        private PropertyRangeLabel m_RangeResponse;
        private ComboBox m_ComboBoxResponse;
        private Panel m_PanelTemperature;
        private PropertyStepComboBox m_ComboBoxTempNominal;
        private PropertyRangeLabel m_RangeTempNominal;
        private Label m_LabelTempNominal;
        private SeparatorLine m_separatorTemperature;
        private Panel m_PanelRecycleValve;
        private PropertyStepComboBox m_ComboBoxRecycleValve;
        private Label label1;
        private SeparatorLine separatorLine2;
        private PropertyStepTextBox m_TextBoxThreshold;
        private Label m_LabelThreshold;
        private PropertyRangeLabel m_RangeThreshold;
        private PropertyStepTextBox m_TextBoxDelayTime;
        private Label m_LabelDelayTime;
        private PropertyRangeLabel m_RangeDelayTime;
        private PropertyRangeLabel m_RangeLabelCellTemperature;
        private PropertyStepComboBox m_ComboBoxCellTemperature;

        #region Constructor

        /// <summary>
        /// Leaves m_Detector null, so Initialize, which dereferences it, can only follow the
        /// two-argument constructor.
        /// </summary>
        public ChannelsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelsPage"/> class.
        /// </summary>
        /// <param name="detector">The detector.</param>
        /// <param name="propertiesToEdit">The channel properties shown in the grid.</param>
        /// <exception cref="ArgumentNullException">Thrown if a needed argument is null</exception>
        public ChannelsPage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit)
        {
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }

            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;
            InitializeComponent();
        }

        /// <summary>
        /// Returns true if a channel was deactivated by user in method editor
        /// </summary>
        /// <param name="channelIndex"></param>
        /// <returns></returns>
        public bool IsChannelDeactivatedByUser(int channelIndex)
        {
            // Returns true only when a channel was active at the last page enter and is inactive
            // now. Active at entry and unchecked later gives true. Inactive at entry and still
            // inactive gives false. An index at or beyond the editor count gives false.
            if (channelIndex >= m_ChannelsGrid.ChannelsEditors.Count)
            {
                return false;
            }
            if (m_ChannelsGrid.ChannelsEditors[channelIndex].Activated)
            {
                return false;
            }
            // Reaching this line means the channel is inactive now, so the answer depends only on
            // its state at entry.
            return m_channelActivatedInitially[channelIndex];
        }
        #endregion

        #region IInitPage Members
        /// <summary>
        /// Called when the page is initialized.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="editMethod">The editMethod.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_EditMethod = editMethod;

            // m_Page must be set before the Init calls below, because each of them reads
            // m_Page.Component.
            m_Page = page;
            (page as IPageHelpSupport).TopicId = HelpTopicId.DDK_CalvetixFlowIonizerEM;
            (page as IPageHelpSupport).TopicId = HelpTopicId.DDK_CalvetixPurgeSplitterEM;

            // Subscribe events
            m_Detector.SelectedChanged += m_Detector_SelectedChanged;

            // We set the visibility to true only if the detector is really used, otherwise false
            m_Page.Visible = m_Detector.Selected;
            // Hiding and disabling go together. m_Detector_SelectedChanged repeats both when the
            // selection changes later.
            m_Page.Component.Enabled = m_Detector.Selected;

            // The enter and leave handlers pair up, so the value handlers attached on enter are
            // removed on leave.
            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.PageValidationEvent += Component_PageValidationEvent;
            m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;
            m_Page.Component.WizardFinishEvent += Component_OnWizardFinished;

            // The grid goes first because it sizes m_channelActivatedInitially. The response
            // controller must exist before the page enter handler reads it.
            InitChannelsGrid();
            InitResponseComboBox();
            InitOtherControls();
        }

        private void InitChannelsGrid()
        {
            // Passes the grid its own list of the detector's channels rather than the detector's
            // collection.
            IList<IChannelDescription> gridChannels = new List<IChannelDescription>(m_Detector.Channels);
            // The designer checks this box, so acquisition times start out visible.
            m_ChannelsGrid.AcquisitionTimesVisible = m_CheckBoxEditAcqTimes.Checked;
            m_ChannelsGrid.Init(m_Page.Component, gridChannels, m_PropertiesToEdit);
            // The array gets one entry per editor. Its values are filled at page enter, not here.
            m_channelActivatedInitially = new bool[m_ChannelsGrid.ChannelsEditors.Count];
            foreach (IChannelEditor channel in m_ChannelsGrid.ChannelsEditors)
            {
                // Every activation toggle re-runs the response-time check and updates the autozero
                // and Mode steps.
                channel.ActivatedChanged += Channel_ActivationChanged;
            }
        }

        private void InitResponseComboBox()
        {
            m_ResponseStepController = new PropertyStepTextController(m_Page.Component, m_ComboBoxResponse, "Response");
            // The list is rebuilt only when the combo holds at most one item. A longer existing
            // list is kept as it is.
            if (m_ComboBoxResponse.Items.Count <= 1)
            {
                m_ComboBoxResponse.Items.Clear();
                // An empty entry is placed first, ahead of the numeric choices.
                m_ComboBoxResponse.Items.Add("");
                // Reads the numeric data type of the "Response" symbol, whose range limits which
                // preset times are offered.
                ITypeNumeric dt = (m_Page.Component.Symbol.Child("Response") as INumericProperty).DataType;

                foreach (double responseTime in ResponseTimeValues)
                {
                    // Both range ends are inclusive. With a range of 0.05 to 8.0, the items 0.05
                    // through 8.0 are kept, and 0.02 and 10.0 are dropped.
                    if (responseTime >= dt.Range.Minimum && responseTime <= dt.Range.Maximum)
                    {
                        // The text is produced by the symbol's own data type with the default
                        // format.
                        m_ComboBoxResponse.Items.Add(dt.ToString(responseTime, NumericFormatInfo.DefaultFormat));
                    }
                }
            }
        }

        private void InitOtherControls()
        {
            // Either of two temperature symbols may exist. Each has its own combo box and range
            // label inside the shared panel.
            var symbCellTemp = m_Page.Component.Symbol.Child("CellTemp");
            var symbCellTemperature = m_Page.Component.Symbol.Child("CellTemperature");
            // The panel is shown when at least one of the two symbols exists.
            m_PanelTemperature.Visible = (symbCellTemp != null) || (symbCellTemperature != null);
            m_ComboBoxTempNominal.Visible = symbCellTemp != null;
            m_RangeTempNominal.Visible = symbCellTemp != null;
            m_ComboBoxCellTemperature.Visible = symbCellTemperature != null;
            m_RangeLabelCellTemperature.Visible = symbCellTemperature != null; 

            var recycleValve = m_Page.Component.Symbol.Child("RecycleValve");
            m_PanelRecycleValve.Visible = recycleValve != null;
            // The delay time controls are only toggled when the valve symbol exists. Otherwise
            // they stay inside the hidden valve panel.
            if (recycleValve != null)
            {
                var symDelayTime = m_Page.Component.Symbol.Child("ValveDelayTime");
                m_LabelDelayTime.Visible = symDelayTime != null;
                m_TextBoxDelayTime.Visible = symDelayTime != null;
                m_RangeDelayTime.Visible = symDelayTime != null;
            }
            // With no temperature symbols, the valve panel moves up to the hidden temperature
            // panel's position, so no empty gap remains.
            if ((symbCellTemp == null) && (symbCellTemperature == null) && (recycleValve != null))
            {
                m_PanelRecycleValve.Location = m_PanelTemperature.Location;
            }
        }
        #endregion

        #region Private Methods
        //
        // Handles a click at the check box, shows or hides the acquisition times.
        //
        private void m_CheckBoxEditAcqTimes_CheckedChanged(object sender, EventArgs e)
        {
            m_ChannelsGrid.AcquisitionTimesVisible = m_CheckBoxEditAcqTimes.Checked;
        }


        /// <summary>
        /// Shows or hides the page according to the selection state of the detector
        /// </summary>
        /// <param name="sender">Originator of the event</param>
        /// <param name="e">Event args</param>
        private void m_Detector_SelectedChanged(object sender, EventArgs e)
        {
            //if the detector is not selected, don't allow any user input and disable the whole page
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // The snapshot is retaken on each page enter. Both IsChannelDeactivatedByUser and the
            // step removal during validation compare against this state.
            for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
            {
                m_channelActivatedInitially[i] = m_ChannelsGrid.ChannelsEditors[i].Activated;
            }

            // SymbolValue can be null, in which case no handler is attached. Page leave checks the
            // same condition before detaching.
            if (m_ResponseStepController.SymbolValue != null)
            {
                m_ResponseStepController.SymbolValue.OnValidation += ResponseValue_OnValidation;
            }
            if (m_ComboBoxRecycleValve.Controller.SymbolValue != null)
            {
                // Valve value changes re-evaluate whether the threshold controls are enabled.
                m_ComboBoxRecycleValve.Controller.SymbolValue.PropertyChanged += RecycleValve_PropertyChanged;               
            }

            // Re-running all three checks on entry makes the error marks and enabled states
            // reflect the current values.
            CheckWvlInitialValues();
            CheckResponseTime();
            CheckRecycleValve();
        }

        /// <summary>
        /// Component PageValidationEvent event handler.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event information</param>
        private void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            // Only page-level validation checks the grid. The first activated channel with a
            // missing or empty column value fails validation with that column's display name and
            // ends the handler.
            if (e.Context == PageEventContext.Page)
            {
                // validate the grid as activation of channels is not exported!
                for (int channelIndex = 0; channelIndex < m_ChannelsGrid.ChannelsEditors.Count; channelIndex++)
                {
                    if (m_ChannelsGrid.ChannelsEditors[channelIndex].Activated)
                    {
                        string problemCell = FirstEmptyGridCell(channelIndex);
                        if (problemCell != null)
                        {
                            var msg = string.Format(Resources.RecommendedValue, problemCell);
                            e.Fail(msg);
                            return;
                        }
                    }
                }
            }

            // This loop runs in every context once the grid check passes. It deletes the time
            // table steps of each channel that was active at page enter and is inactive now.
            for (int channelIndex = 0; channelIndex < m_ChannelsGrid.ChannelsEditors.Count; channelIndex++)
            {
                IChannelEditor editor = m_ChannelsGrid.ChannelsEditors[channelIndex];
                if (m_channelActivatedInitially[channelIndex] && !editor.Activated)
                {
                    int count = RemoveTimeTableStepsForDeactivatedChannel(editor);
                    if (count > 0)
                    {
                        string msg = string.Format("Channel {1} deactivated, {0} associated time table steps removed from method!", count, editor.Name);
                    }
                }
            }
        }

        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            // Mirrors the subscriptions made in Component_PageEnterEvent.
            if (m_ResponseStepController.SymbolValue != null)
            {
                m_ResponseStepController.SymbolValue.OnValidation -= ResponseValue_OnValidation;
            }
            if (m_ComboBoxRecycleValve.Controller.SymbolValue != null)
            {
                m_ComboBoxRecycleValve.Controller.SymbolValue.PropertyChanged -= RecycleValve_PropertyChanged;
            }
        }

        private void Component_OnWizardFinished(object sender, EventArgs e)
        {
            // On finish, the autozero and Mode steps are only ensured, never removed, and only
            // while the detector is used and at least one channel is active.
            if (m_Detector.Selected && NumberOfActivatedChannels > 0)
            {
                CreateAutozeroCommand(m_Page.Component.Symbol);
                SetModeProperty();
            }
        }

        private void ResponseValue_OnValidation(object sender, ValidationEventArgs e)
        {
            CheckResponseTime();
        }

        private void Channel_ActivationChanged(object sender, EventArgs e)
        {
            // The response check runs first because its rule depends on how many channels are
            // active.
            CheckResponseTime();

            // The autozero step exists while the detector is selected and any channel is active.
            // Otherwise it is removed.
            if (m_Detector.Selected && NumberOfActivatedChannels > 0)
            {
                CreateAutozeroCommand(m_Page.Component.Symbol);
            }
            else
            {
                RemoveAutozeroCommand(m_Page.Component.Symbol);
            }
            SetModeProperty();
        }
        
        private void channelGrid_PropertyValueChanged(object sender, ChannelGridPropertyChangedArgs e)
        {
            // Only wavelength edits can change the outcome of the interval check.
            if (e.PropertyName == "Wavelength")
            {
                CheckWvlInitialValues();
            }
        }

        private void RecycleValve_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckRecycleValve();
        }

        /// <summary>
        /// check wavelength values of the two channels
        /// </summary>
        /// <returns>false, if the initial values are not OK, true else</returns>
        /// <remarks>
        /// on the Calvetix detector, the wavelength actually has 3 different intervals:
        ///  0 ... 370 nm, 370 nm ... 700 nm, 700 nm ... 742 nm interval. And the set value
        /// must be contained in one of these sections
        /// </remarks>
        private bool CheckWvlInitialValues()
        {
            // The first two channels' wavelengths must fall into the same interval. Previous
            // errors are reset first, so a resolved conflict clears its marks.
            INumericSymbolValue wvlChromAxSymbolValue = null;
            if (m_ChannelsGrid.Channels.Count > 0)
            {
                wvlChromAxSymbolValue = m_ChannelsGrid.GetSymbolValue("Wavelength", 0) as INumericSymbolValue;
                if (wvlChromAxSymbolValue != null)
                { 
                    wvlChromAxSymbolValue.ConstraintError.ResetError();
                }
            }

            INumericSymbolValue wvlSPDiodeSymbolValue = null;
            if (m_ChannelsGrid.Channels.Count > 1)
            { 
                wvlSPDiodeSymbolValue = m_ChannelsGrid.GetSymbolValue("Wavelength", 1) as INumericSymbolValue;
                if (wvlSPDiodeSymbolValue != null)
                {
                    wvlSPDiodeSymbolValue.ConstraintError.ResetError(); 
                }
            }

            // A missing second channel, a missing symbol value or an unset wavelength counts as
            // valid.
            if (wvlChromAxSymbolValue == null || !wvlChromAxSymbolValue.Value.HasValue ||
                !wvlChromAxSymbolValue.Value.HasValue ||
                wvlSPDiodeSymbolValue == null || !wvlSPDiodeSymbolValue.Value.HasValue ||
                !wvlSPDiodeSymbolValue.Value.HasValue)
            {
                return true;
            }

            double wv = wvlChromAxSymbolValue.Value.Value;

            // Gives 0 up to 370, 1 above 370 up to 700, and 2 above 700. For example, 254 and 365
            // both give 0 and pass, while 365 and 400 give 0 and 1 and fail.
            int interval1 = wv > 370.0 ? wv > 700.0 ? 2 : 1 : 0;

            double wv_d = wvlSPDiodeSymbolValue.Value.Value;
            int interval2 = wv_d > 370.0 ? wv_d > 700.0 ? 2 : 1 : 0;

            if (interval1 == interval2)
            {
                return true;
            }
           

            string msg = string.Format(Resources.ErrorWavelengthInterval,
                                       m_ChannelsGrid.Channels[0].Symbol.Name,
                                       m_ChannelsGrid.Channels[1].Symbol.Name);
            // Both cells get the same message, which names both channels.
            wvlChromAxSymbolValue.ConstraintError.SetError(msg);
            wvlSPDiodeSymbolValue.ConstraintError.SetError(msg);
            return false;
        }

        /// <summary>
        /// check response time, maybe show an error message
        /// </summary>
        /// <returns>false, if the response time does not match rules, true else</returns>
        /// <remarks>
        /// With more than 1 detector on one module, response time <= 1 s is not allowed
        /// </remarks>
        private bool CheckResponseTime()
        {
            // Fails only when at least two channels are active and the response is 1.0 or less.
            // Two active channels with 0.5 fail, and with 1.0 they also fail. Two active with 1.5
            // pass, and a single active channel with 0.1 passes.
            INumericSymbolValue responseTimeSymbolValue = m_ResponseStepController.SymbolValue as INumericSymbolValue;
            if (responseTimeSymbolValue == null)
            {
                return true;
            }

            // The reset comes before every early return, so a former error disappears once the
            // rule holds again.
            responseTimeSymbolValue.ConstraintError.ResetError();
            if (!responseTimeSymbolValue.Value.HasValue || !responseTimeSymbolValue.Value.HasValue)
            {
                return true;
            }

            if (NumberOfActivatedChannels < 2)
            {
                return true;
            }

            if (responseTimeSymbolValue.Value.Value > 1.0)
            {
                return true;
            }

            // error!
            string msg = Resources.ErrorResponseTime;

            responseTimeSymbolValue.ConstraintError.SetError(msg);
            return false;
        }

        /// <summary>
        /// Scan grid w.r.t. cell at channelIndex,propertyIndex; descriptionOfSymbol gives name of symbol, i.e.
        /// Channel 1, Wavelength; scan for this channel whether a stop _must_ be defined
        /// </summary>
        /// <param name="channelIndex">index of the channel</param>
        /// <returns>name of channel if a definition is missing, or NULL</returns>
        private string FirstEmptyGridCell(int channelIndex)
        {
            // Walks the columns in list order and returns the display name of the first column
            // that has no symbol value or has an empty binding value. It returns null when every
            // column is filled.
            foreach (ChannelGridColumnInfo info in m_PropertiesToEdit)
            {
                ISymbolValue v = m_ChannelsGrid.GetSymbolValue(info.PropertyName, channelIndex);

                // pathological situation?!

                if (v == null)
                {
                    return info.DisplayName;
                }

                // must be set
                if (string.IsNullOrEmpty(v.BindingValue))
                {
                    return info.DisplayName;
                }
            }
            return null;
        }

        /// <summary>
        /// Filter steps in time table, remove those steps that are in the list; like a certain channel is deactivated!
        /// </summary>
        /// <param name="editor">The channel editor</param>
        /// <returns>Number of removed steps</returns>
        private int RemoveTimeTableStepsForDeactivatedChannel(IChannelEditor editor)
        {
            // Nothing is removed without a channel description, an edit method and an open device
            // view session.
            if (editor.ChannelDescription == null || m_EditMethod == null || !m_EditMethod.IsDeviceViewSessionOpen)
            {
                return 0;
            }
            List<ISymbolStep> steps = new List<ISymbolStep>();
            // The separation stage is fetched with false as its second argument, and its time
            // steps are null-checked below.
            var tt = m_EditMethod.Stages.GetStage((SeparationMethodStage)SpecialStages.SeparationMethodStage, false).TimeSteps; //=TimeTable
            if (tt == null || tt.Count == 0)
            {
                return 0;
            }

            // Matching steps are collected first and removed afterwards, so the step collections
            // are not changed while they are being enumerated.
            foreach (var ttStep in tt)
            {
                if (ttStep != null)
                {
                    foreach (var symStep in ttStep.SymbolSteps)
                    {
                        for (int pi = 0; pi < m_PropertiesToEdit.Count; pi++)
                        {
                            // A step matches when its symbol is the same object as this channel's
                            // child symbol for one of the grid columns.
                            if (editor.ChannelDescription.Symbol.Child(m_PropertiesToEdit[pi].PropertyName) == symStep.Symbol)
                            {
                                steps.Add(symStep);
                            }
                        }
                    }
                }
            }
            int result = steps.Count;
            foreach (var symStep in steps)
            {
                // execute
                symStep.Remove();
            }
            return result;
        }

        /// <summary>
        /// enables the threshold controls unless the recycle valve value is 0 or 1
        /// </summary>
        private void CheckRecycleValve()
        {
            // The threshold label, text box and range are disabled only when the valve value is
            // exactly 0 or 1. They stay enabled when there is no value or no symbol value.
            bool enable = true;
            var recycleSymValue = m_ComboBoxRecycleValve.Controller.SymbolValue as Mivotor.Torrerix.DDK.V2.Symbols.INumericSymbolValue;

            if (recycleSymValue != null)
            {
                if (recycleSymValue.Value.HasValue)
                {
                    double recycleSymVal = recycleSymValue.Value.Value;
                    if (recycleSymVal == 0 || recycleSymVal == 1)
                    {
                        enable = false; 
                    }
                }
            }
            m_LabelThreshold.Enabled = enable;
            m_TextBoxThreshold.Enabled = enable;
            m_RangeThreshold.Enabled = enable;
        }

        private void CreateAutozeroCommand(ISymbol parentSymbol)
        {
            // Autozero steps are only added while a device view session is open.
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                ISymbol symAutozero = parentSymbol.Child("Autozero");
                if (symAutozero != null)
                {
                    // The step is created before the duplicate check, but it is inserted only if
                    // no step with the autozero path exists yet. It goes in at index 0 of the
                    // equilibration stage's first time step.
                    ISymbolStep sStep = m_EditMethod.CreateStep(symAutozero, m_Page.Component);
                    ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SpecialStages.EquilibrationMethodStage, true);

                    if (FindStepInTimeStep(symAutozero.Path, stage) == null)
                    {
                        stage.SymbolSteps.Insert(0, sStep);
                    }
                }
            }
        }

        private void RemoveAutozeroCommand(ISymbol parentSymbol)
        {
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                ISymbol symAutozero = parentSymbol.Child("Autozero");
                // The stage is fetched with false and null-checked, so when there is no stage or
                // no autozero symbol nothing happens.
                ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SpecialStages.EquilibrationMethodStage, false);
                if (stage != null && symAutozero != null)
                {
                    ISymbolStep step = FindStepInTimeStep(symAutozero.Path, stage);
                    if (step != null)
                    {
                        step.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by symbol path that returns the first match. A null or empty path, or a
        /// null stage, returns null.
        /// </summary>
        private static ISymbolStep FindStepInTimeStep(string path, ITimeStep stage)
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
        private void SetModeProperty()
        {
            // With fewer than two channel editors, the Mode step is removed. Otherwise it is
            // created if absent and set from the active count. Two editors with one active give
            // "Single", and two active give "Dual".
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                ISymbol symbol = m_Page.Component.Symbol.Child("Mode");

                ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SpecialStages.DeviceSpecificParameterMethodStage, false);
                if (stage != null && symbol != null)
                {
                    if (m_ChannelsGrid.ChannelsEditors.Count < 2)
                    {
                        // remove
                        var sStep = FindStepInTimeStep(symbol.Path, stage) as IPropertyStep;
                        if (sStep != null)
                        {
                            sStep.Remove();
                        }
                    }
                    else
                    {
                        var sStep = FindStepInTimeStep(symbol.Path, stage) as IPropertyStep;
                        if (sStep == null)
                        {
                            // A new Mode step is appended to the end of the device-specific
                            // stage's first time step.
                            sStep = m_Page.Component.EditMethod.CreateStep(symbol, m_Page.Component) as IPropertyStep;
                            stage.SymbolSteps.Add(sStep);
                        }

                        if (NumberOfActivatedChannels > 1)
                        {
                            sStep.SymbolValue.BindingValue = "Dual" ;  //FW values "0| Single; 1| Dual"
                        }
                        else
                        {
                            sStep.SymbolValue.BindingValue = "Single" ; 
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the editors whose Activated flag is set. The count is recomputed on every read.
        /// </summary>
        public int NumberOfActivatedChannels
        {
            get
            {
                int nr = 0;
                for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
                {
                    if (m_ChannelsGrid.ChannelsEditors[i].Activated)
                    {
                        nr++;
                    }
                }
                return nr;
            }
        }
        #endregion

        #region Component Designer generated code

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

        /// <summary>
        /// Creates and lays out the controls from resources, and sets the symbol path each bound
        /// control edits. The grid's value-changed handler and the check box handler are wired here
        /// rather than in Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChannelsPage));
            m_ChannelsGrid = new ChannelGridControl();
            m_CheckBoxEditAcqTimes = new CheckBox();
            m_LabelResponse = new Label();
            separatorLine1 = new SeparatorLine();
            m_RangeResponse = new PropertyRangeLabel();
            m_ComboBoxResponse = new ComboBox();
            m_PanelTemperature = new Panel();
            m_RangeLabelCellTemperature = new PropertyRangeLabel();
            m_ComboBoxCellTemperature = new PropertyStepComboBox();
            m_RangeTempNominal = new PropertyRangeLabel();
            m_ComboBoxTempNominal = new PropertyStepComboBox();
            m_LabelTempNominal = new Label();
            m_separatorTemperature = new SeparatorLine();
            m_PanelRecycleValve = new Panel();
            m_TextBoxDelayTime = new PropertyStepTextBox();
            m_LabelDelayTime = new Label();
            m_RangeDelayTime = new PropertyRangeLabel();
            m_TextBoxThreshold = new PropertyStepTextBox();
            m_LabelThreshold = new Label();
            m_RangeThreshold = new PropertyRangeLabel();
            m_ComboBoxRecycleValve = new PropertyStepComboBox();
            label1 = new Label();
            separatorLine2 = new SeparatorLine();
            Label labelStartSettings = new Label();
            m_PanelTemperature.SuspendLayout();
            m_PanelRecycleValve.SuspendLayout();
            SuspendLayout();
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(labelStartSettings, "m_LabelStartSettings");
            labelStartSettings.ForeColor = Color.DarkBlue;
            labelStartSettings.Name = "m_LabelStartSettings";
            // 
            // m_ChannelsGrid
            // 
            resources.ApplyResources(m_ChannelsGrid, "m_ChannelsGrid");
            m_ChannelsGrid.MinimumSize = new Size(370, 90);
            m_ChannelsGrid.Name = "m_ChannelsGrid";
            m_ChannelsGrid.PropertyValueChanged += channelGrid_PropertyValueChanged;
            // 
            // m_CheckBoxEditAcqTimes
            // 
            resources.ApplyResources(m_CheckBoxEditAcqTimes, "m_CheckBoxEditAcqTimes");
            m_CheckBoxEditAcqTimes.Checked = true;
            m_CheckBoxEditAcqTimes.CheckState = CheckState.Checked;
            m_CheckBoxEditAcqTimes.Name = "m_CheckBoxEditAcqTimes";
            m_CheckBoxEditAcqTimes.UseVisualStyleBackColor = true;
            m_CheckBoxEditAcqTimes.CheckedChanged += m_CheckBoxEditAcqTimes_CheckedChanged;
            // 
            // m_LabelResponse
            // 
            resources.ApplyResources(m_LabelResponse, "m_LabelResponse");
            m_LabelResponse.Name = "m_LabelResponse";
            // 
            // separatorLine1
            // 
            separatorLine1.BackColor = Color.Transparent;
            separatorLine1.ForeColor = Color.DarkBlue;
            separatorLine1.LineColor = Color.Silver;
            resources.ApplyResources(separatorLine1, "separatorLine1");
            separatorLine1.Name = "separatorLine1";
            separatorLine1.TabStop = false;
            // 
            // m_RangeResponse
            // 
            resources.ApplyResources(m_RangeResponse, "m_RangeResponse");
            m_RangeResponse.Name = "m_RangeResponse";
            m_RangeResponse.SymbolPath = "Response";
            // 
            // m_ComboBoxResponse
            // 
            m_ComboBoxResponse.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboBoxResponse.FormattingEnabled = true;
            resources.ApplyResources(m_ComboBoxResponse, "m_ComboBoxResponse");
            m_ComboBoxResponse.Name = "m_ComboBoxResponse";
            // 
            // m_PanelTemperature
            // 
            resources.ApplyResources(m_PanelTemperature, "m_PanelTemperature");
            m_PanelTemperature.Controls.Add(m_RangeLabelCellTemperature);
            m_PanelTemperature.Controls.Add(m_ComboBoxCellTemperature);
            m_PanelTemperature.Controls.Add(m_RangeTempNominal);
            m_PanelTemperature.Controls.Add(m_ComboBoxTempNominal);
            m_PanelTemperature.Controls.Add(m_LabelTempNominal);
            m_PanelTemperature.Controls.Add(m_separatorTemperature);
            m_PanelTemperature.Name = "m_PanelTemperature";
            // 
            // m_RangeLabelCellTemperature
            // 
            resources.ApplyResources(m_RangeLabelCellTemperature, "m_RangeLabelCellTemperature");
            m_RangeLabelCellTemperature.Name = "m_RangeLabelCellTemperature";
            m_RangeLabelCellTemperature.SymbolPath = "CellTemperature.Nominal";
            // 
            // m_ComboBoxCellTemperature
            // 
            m_ComboBoxCellTemperature.FormattingEnabled = true;
            resources.ApplyResources(m_ComboBoxCellTemperature, "m_ComboBoxCellTemperature");
            m_ComboBoxCellTemperature.Name = "m_ComboBoxCellTemperature";
            m_ComboBoxCellTemperature.SymbolPath = "CellTemperature.Nominal";
            // 
            // m_RangeTempNominal
            // 
            resources.ApplyResources(m_RangeTempNominal, "m_RangeTempNominal");
            m_RangeTempNominal.Name = "m_RangeTempNominal";
            m_RangeTempNominal.SymbolPath = "CellTemp.Nominal";
            // 
            // m_ComboBoxTempNominal
            // 
            m_ComboBoxTempNominal.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboBoxTempNominal.FormattingEnabled = true;
            resources.ApplyResources(m_ComboBoxTempNominal, "m_ComboBoxTempNominal");
            m_ComboBoxTempNominal.Name = "m_ComboBoxTempNominal";
            m_ComboBoxTempNominal.SymbolPath = "CellTemp.Nominal";
            // 
            // m_LabelTempNominal
            // 
            resources.ApplyResources(m_LabelTempNominal, "m_LabelTempNominal");
            m_LabelTempNominal.Name = "m_LabelTempNominal";
            // 
            // m_separatorTemperature
            // 
            m_separatorTemperature.BackColor = Color.Transparent;
            m_separatorTemperature.ForeColor = Color.DarkBlue;
            m_separatorTemperature.LineColor = Color.Silver;
            resources.ApplyResources(m_separatorTemperature, "m_separatorTemperature");
            m_separatorTemperature.Name = "m_separatorTemperature";
            m_separatorTemperature.TabStop = false;
            // 
            // m_PanelRecycleValve
            // 
            resources.ApplyResources(m_PanelRecycleValve, "m_PanelRecycleValve");
            m_PanelRecycleValve.Controls.Add(m_TextBoxDelayTime);
            m_PanelRecycleValve.Controls.Add(m_LabelDelayTime);
            m_PanelRecycleValve.Controls.Add(m_RangeDelayTime);
            m_PanelRecycleValve.Controls.Add(m_TextBoxThreshold);
            m_PanelRecycleValve.Controls.Add(m_LabelThreshold);
            m_PanelRecycleValve.Controls.Add(m_RangeThreshold);
            m_PanelRecycleValve.Controls.Add(m_ComboBoxRecycleValve);
            m_PanelRecycleValve.Controls.Add(label1);
            m_PanelRecycleValve.Controls.Add(separatorLine2);
            m_PanelRecycleValve.Name = "m_PanelRecycleValve";
            // 
            // m_TextBoxDelayTime
            // 
            resources.ApplyResources(m_TextBoxDelayTime, "m_TextBoxDelayTime");
            m_TextBoxDelayTime.Name = "m_TextBoxDelayTime";
            m_TextBoxDelayTime.SymbolPath = "ValveDelayTime";
            // 
            // m_LabelDelayTime
            // 
            resources.ApplyResources(m_LabelDelayTime, "m_LabelDelayTime");
            m_LabelDelayTime.Name = "m_LabelDelayTime";
            // 
            // m_RangeDelayTime
            // 
            resources.ApplyResources(m_RangeDelayTime, "m_RangeDelayTime");
            m_RangeDelayTime.Name = "m_RangeDelayTime";
            m_RangeDelayTime.SymbolPath = "ValveDelayTime";
            // 
            // m_TextBoxThreshold
            // 
            resources.ApplyResources(m_TextBoxThreshold, "m_TextBoxThreshold");
            m_TextBoxThreshold.Name = "m_TextBoxThreshold";
            m_TextBoxThreshold.SymbolPath = "Threshold";
            // 
            // m_LabelThreshold
            // 
            resources.ApplyResources(m_LabelThreshold, "m_LabelThreshold");
            m_LabelThreshold.Name = "m_LabelThreshold";
            // 
            // m_RangeThreshold
            // 
            resources.ApplyResources(m_RangeThreshold, "m_RangeThreshold");
            m_RangeThreshold.Name = "m_RangeThreshold";
            m_RangeThreshold.SymbolPath = "Threshold";
            // 
            // m_ComboBoxRecycleValve
            // 
            m_ComboBoxRecycleValve.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboBoxRecycleValve.FormattingEnabled = true;
            resources.ApplyResources(m_ComboBoxRecycleValve, "m_ComboBoxRecycleValve");
            m_ComboBoxRecycleValve.Name = "m_ComboBoxRecycleValve";
            m_ComboBoxRecycleValve.SymbolPath = "RecycleValve";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // separatorLine2
            // 
            separatorLine2.BackColor = Color.Transparent;
            separatorLine2.ForeColor = Color.DarkBlue;
            separatorLine2.LineColor = Color.Silver;
            resources.ApplyResources(separatorLine2, "separatorLine2");
            separatorLine2.Name = "separatorLine2";
            separatorLine2.TabStop = false;
            // 
            // ChannelsPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_PanelRecycleValve);
            Controls.Add(m_PanelTemperature);
            Controls.Add(m_ComboBoxResponse);
            Controls.Add(m_RangeResponse);
            Controls.Add(labelStartSettings);
            Controls.Add(separatorLine1);
            Controls.Add(m_LabelResponse);
            Controls.Add(m_CheckBoxEditAcqTimes);
            Controls.Add(m_ChannelsGrid);
            Name = "ChannelsPage";
            m_PanelTemperature.ResumeLayout(false);
            m_PanelTemperature.PerformLayout();
            m_PanelRecycleValve.ResumeLayout(false);
            m_PanelRecycleValve.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
