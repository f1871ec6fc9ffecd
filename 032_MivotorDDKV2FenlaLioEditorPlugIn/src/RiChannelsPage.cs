/*
 * Lets the user edit a detector's per-channel settings in a grid, along with response time, cell
 * temperature, polarity and recycle valve controls, and keeps related steps in the method's time
 * tables in line with the channels that are active. The two-argument constructor supplies the
 * detector, and Initialize must run after it: Initialize hooks the detector and page events and
 * fills the controls. Each page enter records which channels are active. Validation compares the
 * current channels against that record and strips time table steps from channels that were
 * switched off. Channel toggles and wizard finish add or remove an Autozero step and set a Mode
 * step to "Dual" or "Single", and the response time rule is re-checked on every channel toggle and
 * Response validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.FenlaLio.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    internal partial class RiChannelsPage : UserControl, IInitPage
    {
        /// <summary>
        /// Preset response times offered in the Response combo. InitResponseComboBox skips any
        /// value outside the Response property's range; for a range of 0.1 to 5, the presets 0.1
        /// through 3.0 are listed.
        /// </summary>
        private static readonly double[] ResponseTimeValues = new double[] {0.05, 0.1, 0.5, 1.0, 1.5, 2.0, 3.0, 6.0, 8.0, 10.0};

        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private IDetector m_Detector;
        private IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        private PropertyStepTextController m_ResponseStepController;
        /// <summary>
        /// Activation state of each channel, recorded on every page enter. It is sized in
        /// InitChannelsGrid, so it stays null until Initialize has run.
        /// </summary>
        private bool[] m_channelActivatedInitially;

        /// <summary>
        /// Counted fresh from the grid editors on every read, so it always reflects the current
        /// check state rather than the one recorded at page enter.
        /// </summary>
        public int NumberOfActivatedChannels
        {
            get
            {
                int activeChannels = 0;
                for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
                {
                    if (m_ChannelsGrid.ChannelsEditors[i].Activated)
                    {
                        activeChannels++;
                    }
                }
                return activeChannels;
            }
        }

        /// <summary>
        /// Builds only the designer layout; the detector and the column list stay unset.
        /// </summary>
        public RiChannelsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detector is required. propertiesToEdit is stored as given and later drives the grid
        /// columns, the empty-cell check and the time table step removal.
        /// </summary>
        public RiChannelsPage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit)
        {
            if (detector == null)
                throw new ArgumentNullException("detector");

            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;

            InitializeComponent();
        }

        /// <summary>
        /// True only when a channel is inactive now but was active at the last page enter. For
        /// example, recorded true and now false gives true, while recorded false and now false
        /// gives false. An index at or past the editor count gives false.
        /// </summary>
        public bool IsChannelDeactivatedByUser(int channelIndex)
        {
            if (channelIndex >= m_ChannelsGrid.ChannelsEditors.Count)
            {
                return false;
            }

            if (m_ChannelsGrid.ChannelsEditors[channelIndex].Activated)
            {
                return false;
            }

            return m_channelActivatedInitially[channelIndex];
        }

        #region IInitPage Members

        /// <summary>
        /// m_EditMethod and m_Page are stored first because the three Init methods at the end all
        /// read m_Page.Component.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_EditMethod = editMethod;

            m_Page = page;
            (page as IPageHelpSupport).TopicId = Torrerix.Help.HelpTopicId.MiscDetector;
            (page as IPageHelpSupport).TopicId = Torrerix.Help.HelpTopicId.InstrumentPropertiesHPLC;

            m_Detector.SelectedChanged += new EventHandler<EventArgs>(m_Detector_SelectedChanged);

            // Page visibility and component enablement follow the detector's Selected flag, both
            // here and again in m_Detector_SelectedChanged.
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;

            m_Page.Component.PageEnterEvent += new EventHandler<PageEnterArgs>(Component_PageEnterEvent);
            m_Page.Component.PageValidationEvent += Component_PageValidationEvent;
            m_Page.Component.PageLeaveEvent += new EventHandler<PageLeaveArgs>(Component_PageLeaveEvent);
            m_Page.Component.WizardFinishEvent += new EventHandler<EventArgs>(Component_OnWizardFinished);

            InitChannelsGrid();
            InitResponseComboBox();
            InitOtherControls();
        }

        private void InitChannelsGrid()
        {
            // The grid is built from a copy of the detector's channel list. Acquisition time
            // columns start in line with the checkbox, which the designer sets to checked.
            IList<IChannelDescription> list = new List<IChannelDescription>(m_Detector.Channels);
            m_ChannelsGrid.AcquisitionTimesVisible = m_CheckBoxEditAcqTimes.Checked;
            m_ChannelsGrid.Init(m_Page.Component, list, m_PropertiesToEdit);

            // Sized to the editor count here, but filled only in Component_PageEnterEvent.
            m_channelActivatedInitially = new bool[m_ChannelsGrid.ChannelsEditors.Count];
            foreach (IChannelEditor editor in m_ChannelsGrid.ChannelsEditors)
            {
                editor.ActivatedChanged += new EventHandler<EventArgs>(Channel_ActivationChanged);
            }
        }

        private void InitResponseComboBox()
        {
            // The controller binds the combo to the "Response" child symbol. If that leaves at
            // most one item, the list is rebuilt as a blank entry followed by each in-range
            // preset, formatted by the property's data type.
            m_ResponseStepController = new PropertyStepTextController(m_Page.Component, m_ComboBoxResponse, "Response");
            if (m_ComboBoxResponse.Items.Count <= 1)
            {
                m_ComboBoxResponse.Items.Clear();
                m_ComboBoxResponse.Items.Add(string.Empty);
                var dataType = (m_Page.Component.Symbol.Child("Response") as INumericProperty).DataType;
                foreach (double value in ResponseTimeValues)
                {
                    if (value < dataType.Range.Minimum || value > dataType.Range.Maximum)
                        continue;
                    m_ComboBoxResponse.Items.Add(dataType.ToString(value, Torrerix.DDK.V2.Symbols.NumericFormatInfo.DefaultFormat));
                }
            }
        }
        
        private void InitOtherControls() 
        {
            // The component symbol may expose the temperature setting as either "CellTemp" or
            // "CellTemperature". The panel shows if either exists, and each variant's combo and
            // range label show only when their own symbol exists.
            bool tempFormatConform = m_Page.Component.Symbol.Child("CellTemp") != null;
            bool cellTemperatureFormatConform = m_Page.Component.Symbol.Child("CellTemperature") != null;
            
            m_PanelTemperature.Visible = tempFormatConform | cellTemperatureFormatConform;
            
            m_ComboBoxTempNominal.Visible = tempFormatConform;
            m_RangeTempNominal.Visible = tempFormatConform;

            m_ComboBoxCellTemperature.Visible = cellTemperatureFormatConform;
            m_RangeLabelCellTemperature.Visible = cellTemperatureFormatConform;

            bool recycleValveFormatConform = m_Page.Component.Symbol.Child("RecycleValve") != null;
            m_PanelRecycleValve.Visible = recycleValveFormatConform;

            if (recycleValveFormatConform) 
            {
                // Delay time controls are checked only when the valve panel is shown, and are
                // hidden inside it when the symbol has no ValveDelayTime child.
                bool delayTimeFormatConform = m_Page.Component.Symbol.Child("ValveDelayTime") != null;
                m_LabelDelayTime.Visible = delayTimeFormatConform;
                m_TextBoxDelayTime.Visible = delayTimeFormatConform;
                m_RangeDelayTime.Visible = delayTimeFormatConform;
            }

            // When no temperature panel is shown, the valve panel moves into its place so no empty
            // gap is left above it.
            if (!tempFormatConform && !cellTemperatureFormatConform && recycleValveFormatConform) 
            {
                m_PanelRecycleValve.Location = m_PanelTemperature.Location;
            }
        }

        #endregion

        /// <summary>
        /// Keeps the grid's acquisition time columns in step with the checkbox.
        /// </summary>
        private void m_CheckBoxEditAcqTimes_CheckedChanged(object sender, EventArgs e)
        {
            m_ChannelsGrid.AcquisitionTimesVisible = m_CheckBoxEditAcqTimes.Checked;
        }

        private void m_Detector_SelectedChanged(object sender, EventArgs e)
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        /// <summary>
        /// The record is retaken on every enter, so a channel counts as deactivated relative to the
        /// last entry into the page. The handlers attached here are detached again in
        /// Component_PageLeaveEvent, and CheckResponseTime runs once to show the current state.
        /// </summary>
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
            {
                m_channelActivatedInitially[i] = m_ChannelsGrid.ChannelsEditors[i].Activated;
            }

            if (m_ResponseStepController.SymbolValue != null)
            {
                m_ResponseStepController.SymbolValue.OnValidation += new EventHandler<ValidationEventArgs>(ResponseValue_OnValidation);
            }

            if (m_ComboBoxRecycleValve.Controller.SymbolValue != null)
            {
                m_ComboBoxRecycleValve.Controller.SymbolValue.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(RecycleValve_PropertyChanged);
            }

            CheckResponseTime();
        }

        /// <summary>
        /// The check that every active channel has all edited columns filled applies only in the
        /// FormPageCheck context. The first gap fails validation with that column's display name
        /// and returns, skipping the removal loop below. Step removal for deactivated channels runs
        /// in every other context.
        /// </summary>
        private void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            if (e.Context == PageEventContext.FormPageCheck)
            {
                //validate that all parameters are set if channel is active
                for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
                {
                    if (m_ChannelsGrid.ChannelsEditors[i].Activated)
                    {
                        string unadjustedStep = FirstEmptyGridCell(i);
                        if (unadjustedStep != null)
                        {
                            string errorMessage = string.Format(Resources.RecommendedValue, unadjustedStep);
                            e.Fail(errorMessage);
                            return;
                        }
                    }
                }
            }

            // Each channel that was active at the last page enter and is inactive now loses its
            // matching time table steps.
            for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
            {
                IChannelEditor channelEditor = m_ChannelsGrid.ChannelsEditors[i];
                if (m_channelActivatedInitially[i] && !channelEditor.Activated)
                {
                    int deletedSteps = RemoveTimeTableStepsForDeactivatedChannel(channelEditor);
                    if (deletedSteps > 0)
                    {
                        string tr1 = string.Format("Channel {1} deactivated, {0} associated time table steps removed from method!", deletedSteps, channelEditor.Name);
                    }
                }
            }
        }

        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            if (m_ResponseStepController.SymbolValue != null)
            {
                // Detaching with a new delegate instance still works because delegates compare
                // equal by target and method.
                m_ResponseStepController.SymbolValue.OnValidation -= new EventHandler<ValidationEventArgs>(ResponseValue_OnValidation);
            }

            if (m_ComboBoxRecycleValve.Controller.SymbolValue != null)
            {
                m_ComboBoxRecycleValve.Controller.SymbolValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(RecycleValve_PropertyChanged);
            }
        }

        /// <summary>
        /// At wizard finish, if the detector is selected and at least one channel is active, the
        /// Autozero step is ensured and Mode is updated.
        /// </summary>
        private void Component_OnWizardFinished(object sender, EventArgs e)
        {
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
            // Each toggle re-checks response time, adds Autozero when the detector is selected and
            // any channel is active, removes it otherwise, and then updates Mode.
            CheckResponseTime();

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
        }

        private void RecycleValve_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any change to the valve value re-evaluates whether the threshold controls are
            // enabled.
            CheckRecycleValve();        
        }

        /// <summary>
        /// Checks that the response time validation rule holds (for two or more active channels Response must be greater than 1s)
        /// </summary>
        /// <returns>true if valid, otherwise false.</returns>
        private bool CheckResponseTime()
        {
            // With no numeric value bound, or no value set, the check passes. The error is cleared
            // first so an earlier failure does not linger. It fails only with two or more active
            // channels and a response of at most 1.0: with two channels, 1.0 fails and 1.5 passes,
            // and with one channel, 0.5 passes.
            INumericSymbolValue symbolValue = m_ResponseStepController.SymbolValue as INumericSymbolValue;
            if (symbolValue == null)
            {
                return true;
            }
            symbolValue.ConstraintError.ResetError();
            if (!symbolValue.Value.HasValue)
            {
                return true;
            }
            if (NumberOfActivatedChannels < 2)
            {
                return true;
            }
            if (symbolValue.Value.Value > 1.0)
            {
                return true;
            }
            string msg = Resources.ErrorResponseTime;
            symbolValue.ConstraintError.SetError(msg);
            return false;
        }

        /// <summary>
        /// Walks the edited columns in order and returns the display name of the first one whose
        /// value is missing or has an empty binding value. Returns null when every column is
        /// filled.
        /// </summary>
        private string FirstEmptyGridCell(int channelIndex)
        {
            foreach (ChannelGridColumnInfo column in m_PropertiesToEdit)
            {
                ISymbolValue symbolValue = m_ChannelsGrid.GetSymbolValue(column.PropertyName, channelIndex);
                if (symbolValue == null)
                {
                    return column.DisplayName;
                }
                if (string.IsNullOrEmpty(symbolValue.BindingValue))
                {
                    return column.DisplayName;
                }
            }
            return null;
        }

        /// <summary>
        /// Remove Stage One steps (Time Table) for a deactivated channel.
        /// </summary>
        /// <returns>Number of deleted time table steps</returns>
        private int RemoveTimeTableStepsForDeactivatedChannel(IChannelEditor editor)
        {
            // Nothing is removed, and 0 is returned, when the channel has no description, there is
            // no edit method, or the device view session is closed.
            if (editor.ChannelDescription == null || m_EditMethod == null || !m_EditMethod.IsDeviceViewSessionOpen)
            {
                return 0;
            }
            List<ISymbolStep> wlStepsToRemove = new List<ISymbolStep>();
            // Only the time steps of the StartConditions stage are searched.
            ITimeStepCollection stepCollection = m_EditMethod.Stages.GetStage(SeparationMethodStage.StartConditions, false).TimeSteps;
            if (stepCollection == null || stepCollection.Count == 0)
            {
                return 0;
            }
            foreach (ITimeStep step in stepCollection)
            {
                if (step == null)
                {
                    continue;
                }
                // A step matches when its symbol is the same object as the child of the channel
                // symbol named by any edited column.
                foreach (ISymbolStep symbolStep in step.SymbolSteps)
                {
                    for (int i = 0; i < m_PropertiesToEdit.Count; i++)
                    {
                        if (editor.ChannelDescription.Symbol.Child(m_PropertiesToEdit[i].PropertyName) == symbolStep.Symbol)
                        {
                            wlStepsToRemove.Add(symbolStep);
                        }
                    }
                }
            }
            // Matches are collected first and removed only after the loops, so the step
            // collections are not changed while they are being enumerated.
            int deletedSteps = wlStepsToRemove.Count;
            foreach (ISymbolStep wvStep in wlStepsToRemove)
            {
                wvStep.Remove();
            }
            return deletedSteps;
        }

        private void CheckRecycleValve()
        {
            bool controlsEnabled = true;
            // Threshold controls are disabled only when the valve value is exactly 0 or 1. No
            // value, or any other value such as 2, leaves them enabled.
            INumericSymbolValue symbolValue = m_ComboBoxRecycleValve.Controller.SymbolValue as INumericSymbolValue;
            if (symbolValue != null)
            {
                if (symbolValue.Value.HasValue)
                {
                    if (symbolValue.Value.Value == 0 || symbolValue.Value.Value == 1)
                    {
                        controlsEnabled = false;
                    }
                }
            }

            m_LabelThreshold.Enabled = controlsEnabled;
            m_TextBoxThreshold.Enabled = controlsEnabled;
            m_RangeThreshold.Enabled = controlsEnabled;
        }

        private void CreateAutozeroCommand(ISymbol parentSymbol)
        {
            // Acts only with an open device view session and an Autozero child. The step is
            // inserted at index 0 of the first time step of the stage cast from -10000, and only
            // if no step with the same symbol path is already there, so repeated calls add it
            // once.
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                ISymbol autozero = parentSymbol.Child("Autozero");
                if (autozero != null)
                {
                    ISymbolStep wait = m_EditMethod.CreateStep(autozero, m_Page.Component);
                    ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage((SeparationMethodStage)(-10000), true);

                    if (FindStepInTimeStep(autozero.Path, stage) == null)
                    {
                        stage.SymbolSteps.Insert(0, wait);
                    }
                }
            }
        }

        private void RemoveAutozeroCommand(ISymbol parentSymbol)
        {
            // Mirrors CreateAutozeroCommand: it looks up the Autozero step by path in the same
            // stage and removes it. Nothing happens if the stage, the symbol or the step is
            // missing.
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                ISymbol autozero = parentSymbol.Child("Autozero");
                ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage((SeparationMethodStage)(-10000), false);
                if (stage != null && autozero != null)
                {
                    ISymbolStep symbolStep = FindStepInTimeStep(autozero.Path, stage);
                    if (symbolStep != null)
                    {
                        symbolStep.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first step in the time step whose symbol path equals path, or null for an
        /// empty path, a null time step, or no match.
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
            // The Mode step lives in the first time step of the stage cast from -40000, and the
            // branch depends on how many channels the grid has. With fewer than two, any Mode step
            // is removed. Otherwise a Mode step is ensured (appended if missing) and bound to
            // "Dual" when more than one channel is active, or "Single" when one or none is. For
            // example, two channels with one active gives "Single".
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                ISymbol modeSymbol = m_Page.Component.Symbol.Child("Mode");
                ITimeStep stage = m_EditMethod.Stages.GetFirstTimeStepOfStage((SeparationMethodStage)(-40000), false);

                if (stage != null && modeSymbol != null)
                {
                    if (m_ChannelsGrid.ChannelsEditors.Count < 2)
                    {
                        IPropertyStep step = FindStepInTimeStep(modeSymbol.Path, stage) as IPropertyStep;
                        if (step != null)
                        {
                            step.Remove();
                        }
                    }
                    else
                    {
                        IPropertyStep step = FindStepInTimeStep(modeSymbol.Path, stage) as IPropertyStep;

                        if (step == null)
                        {
                            step = m_Page.Component.EditMethod.CreateStep(modeSymbol, m_Page.Component) as IPropertyStep;
                            stage.SymbolSteps.Add(step);
                        }

                        if (NumberOfActivatedChannels > 1)
                        {
                            step.SymbolValue.BindingValue = "Dual";
                        }
                        else
                        {
                            step.SymbolValue.BindingValue = "Single";
                        }
                    }
                }
            }
        }
    }
}
