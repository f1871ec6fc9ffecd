/*
 * Provides a Windows Forms page that edits the scan settings of a device symbol and its parent
 * device in an instrument method editor: scan mode, excitation and emission wavelength ranges,
 * synchronous offset, PMT, sensitivity, speed, filter wheel, signal type and response time.
 * Prepare builds the controls from the device's symbols, Initialize binds the page and creates a
 * channel editor, and ActivatePage and DeactivatePage enable or disable the controls and switch
 * that channel on or off. Changing the scan mode shows only the wavelength fields that mode uses
 * and narrows the PMT choices. Each value change reruns that mode's chain of ConditionChecker
 * checks. When the checks pass, the page shows the scan duration, its reciprocal and the expected
 * number of scans in the channel's acquisition window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    /// <summary>
    /// The host must call Prepare before Initialize, because Initialize adds the PMT control to the
    /// flow panel that Prepare's InitializeComponent creates, and it reads the m_MainDevice that
    /// Prepare sets.
    /// </summary>
    public class FlFieldPage : UserControl, IInitPage
    {
        #region Fields

        /// <summary>
        /// Scan mode names are compared with the ScanMode combo's selected item text using ordinal
        /// string equality, so they must match the symbol's legal value strings exactly or no mode
        /// branch runs.
        /// </summary>
        private const string Excitation = "Excitation";
        private const string Emission = "Emission";
        private const string Synchronous = "Synchronous";
        /// <summary>
        /// Device symbol this page edits; when it is null, ActivatePage and DeactivatePage return
        /// at once and IsActive is false.
        /// </summary>
        private IDevice m_FlField;
        /// <summary>
        /// Parent symbol of m_FlField; the wavelengths, sensitivity, speed, filter wheel, PMT and
        /// response time are read from it, while ScanMode is read from m_FlField itself.
        /// </summary>
        private IDevice m_MainDevice;
        private IEditorComponent m_EditorComp;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// Set by the first ActivatePage so that handler hookup and the compound-mode defaults run
        /// only once per Initialize, which resets it.
        /// </summary>
        private bool m_ActivateHasCalledBefore;
        /// <summary>
        /// Discrete ResponseTime3D values sorted ascending by FillResponseTimeValues; null when the
        /// property or its discrete values are missing.
        /// </summary>
        private double[] m_ResponseTimeValues;
        /// <summary>
        /// Text of the selected scan mode; empty until the combo reports a selection, and no checks
        /// run while it matches none of the three mode names.
        /// </summary>
        private String m_CurrentAcqMode;
        /// <summary>
        /// Selected index in the scan speed combo, not a speed value; null when nothing is
        /// selected, which skips the duration calculation.
        /// </summary>
        private int? m_CurrentScanSpeed;
        /// <summary>
        /// Holds the filter wheel combo's selected index as a double; null skips the filter wheel
        /// checks.
        /// </summary>
        private double? m_ScanFilterWheelWavelength;
        private SimpleNumericPropertyControl m_StartExcitationWlControl;
        private SimpleNumericPropertyControl m_EndExcitationWlControl;
        private SimpleNumericPropertyControl m_StartEmissionWlControl;
        private SimpleNumericPropertyControl m_EndEmissionWlControl;
        private SimpleNumericPropertyControl m_ScanOffsetWlControl;
        private LegalValuesPropertyControl m_ScanSensitivity;
        private LegalValuesPropertyControl m_ScanSpeed;
        private LegalValuesPropertyControl m_ScanFilterWheel;
        private RestrictedLegalValuesPropertyControl m_ScanPmtControl;
        private LegalValuesPropertyControl m_AcqModeControl;
        /// <summary>
        /// PMT choices without the entry named Both, offered in Excitation and Synchronous modes;
        /// the full set used in Emission drops only unnamed entries. Both are LINQ queries
        /// evaluated each time the PMT control is updated.
        /// </summary>
        private IEnumerable<IDiscreteValue<Double>> m_RestrictedSetOfPmtModes;
        private IEnumerable<IDiscreteValue<Double>> m_FullSetOfPmtModes;
        /// <summary>
        /// Channel editor for m_FlField; its Activated flag drives IsActive and its on and off
        /// times give the acquisition time.
        /// </summary>
        private IChannelEditor m_3DChannelEditor;
        private PlugIn m_PlugIn;
        private AdvancedControlsLayoutManager m_LayoutManager;
        #endregion

        public FlFieldPage()
        {
        }

        /// <summary>
        /// With a null device nothing is built, so the designer controls and property controls stay
        /// null.
        /// </summary>
        public void Prepare(IDevice device, PlugIn plugIn)
        {
            m_FlField = device;
            if (device != null)
            {
                // The parent is cast with as, so m_MainDevice is null if the parent is not an
                // IDevice.
                m_MainDevice = ((ISymbol)m_FlField).Parent as IDevice;
                InitializeComponent();
                // The warning provider gets a 16x16 exclamation icon; the error provider keeps its
                // default icon.
                m_WarningProvider.Icon = new Icon(Resources.Exclamation, 16, 16);
                m_PlugIn = plugIn;
                m_WarningPictureBox.Image = Resources.Warning_16x16;
                m_WarningPictureBox.Visible = false;
                // Must follow InitializeComponent because every property control is added to
                // m_FlowPanelFlFieldProps.
                CreateControls();
            }
        }
        #region Properties

        public IDevice FlField
        {
            get { return m_FlField; }
        }

        #endregion

        #region Initialize and Activate
        /// <summary>
        /// Called after Prepare. It subscribes to page validation so that the checks rerun and
        /// commands are regenerated whenever the page validates.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_Page.Component.PageValidationEvent += PageValidationEvent;
            m_EditorComp = page.Component;
            m_EditMethod = editMethod;
            m_ActivateHasCalledBefore = false;
            m_LayoutManager = new AdvancedControlsLayoutManager();

            if (m_FlField != null)
            {
                // The PMT control is built here rather than in CreateControls, so it is appended
                // after the filter wheel in the flow panel; it is left out when the main device
                // has no numeric ScanPMT child.
                INumericProperty pmtSymbol = ((ISymbol) m_MainDevice).Child("ScanPMT") as INumericProperty;
                if (pmtSymbol != null)
                {
                    m_ScanPmtControl = new RestrictedLegalValuesPropertyControl(pmtSymbol, 
                        Resources.Label_ScanPmt, m_EditorComp);
                    m_ScanPmtControl.AttachToSelectedValueChanged(OnScanPmtChanged);
                    m_FlowPanelFlFieldProps.Controls.Add(m_ScanPmtControl);
                    // Example: with PMT values named A, B and Both, the restricted set offers A
                    // and B, and the full set offers all three.
                    m_RestrictedSetOfPmtModes = from range in pmtSymbol.DataType.DiscreteValues
                        where range.Name != "Both"
                        select range;
                    m_FullSetOfPmtModes = from range in pmtSymbol.DataType.DiscreteValues
                        where !String.IsNullOrEmpty(range.Name)
                        select range;
                }
                // The channel starts deactivated; ActivatePage turns it on when it updates the
                // script, and DeactivatePage turns it off.
                IChannelDescription channelDescription =
                    page.Component.SystemComponent.DataAcquisition.CreateChannelDescription(m_FlField);
                channelDescription.InitiallyActivated = false;
                m_3DChannelEditor = channelDescription.CreateChannelEditor(page.Component);
            }
            else
            {
                m_3DChannelEditor = null;

            }
            // Cleared so that no checks run until the ScanMode combo reports a selection.
            m_CurrentAcqMode = String.Empty;
        }

        /// <summary>
        /// Reruns the checks of the current mode. Only in direct editing mode, and only while the
        /// channel is active, it then asks the plug-in to create commands for the page.
        /// </summary>
        void PageValidationEvent(object sender, PageValidationArgs e)
        {
            DetermineAndExecuteChecks();
            if (m_PlugIn != null && m_Page.Component.EditMethod.Mode == EditMode.DirectMode && IsActive)
            {
                m_PlugIn.CreateCommands(m_Page);
            }
        }

        #endregion Initialize and Activate

        #region Change of Property

        /// <summary>
        /// Reconfigures the page for the selected scan mode. It chooses the PMT set, shows and
        /// enables the wavelength fields that mode uses, hides and disables the others, relabels
        /// the shared fields and runs that mode's checks.
        /// </summary>
        private void OnAcqModeChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // Ignores events that arrive before Initialize or without a selection;
            // m_CurrentAcqMode then keeps its last value.
            if (comboBox == null || comboBox.SelectedItem == null || m_Page == null)
            {
                return;
            }

            m_CurrentAcqMode = comboBox.SelectedItem.ToString();
            if (m_CurrentAcqMode == Excitation)
            {
                SetSignalTypeState(true);
                if(m_ScanPmtControl != null)
                {
                    m_ScanPmtControl.Update(m_RestrictedSetOfPmtModes);

                }
                // Layout is suspended while visibility changes so the flow panel reflows once, at
                // ResumeLayout.
                m_FlowPanelFlFieldProps.SuspendLayout();
                m_StartExcitationWlControl.Visible = m_EndExcitationWlControl.Visible = 
                m_StartEmissionWlControl.Visible = true;
                m_StartExcitationWlControl.EditorComponent.SetEnabled(true, true);
                m_EndExcitationWlControl.EditorComponent.SetEnabled(true, true);
                m_StartEmissionWlControl.EditorComponent.SetEnabled(true, true);
                // In Excitation mode the start emission field holds a single fixed emission
                // wavelength, so it gets the plain label instead of the start label.
                m_StartEmissionWlControl.PropertyNameLabel.Text = Resources.Label_ScanEmWavelength;
                laScanSignal.Visible = m_coboScanSignalType.Visible = true;

                m_StartExcitationWlControl.PropertyNameLabel.Text = Resources.Label_ScanStartExWavelength;
                // Fields this mode does not use are both hidden and disabled.
                m_EndEmissionWlControl.Visible = m_ScanOffsetWlControl.Visible = false;
                m_EndEmissionWlControl.EditorComponent.SetEnabled(false, true);
                m_ScanOffsetWlControl.EditorComponent.SetEnabled(false, true);
                m_FlowPanelFlFieldProps.ResumeLayout();
               DoExcitaionModeChecks();
            }
            if (m_CurrentAcqMode == Emission)
            {
                // Emission offers no signal type choice: SetSignalTypeState(false) resets it to
                // Standard before hiding it.
                SetSignalTypeState(false);
                if (m_ScanPmtControl != null)
                {
                    m_ScanPmtControl.Update(m_FullSetOfPmtModes);
                }
                m_FlowPanelFlFieldProps.SuspendLayout();
                m_StartExcitationWlControl.Visible = m_StartEmissionWlControl.Visible = 
                m_EndEmissionWlControl.Visible = true;
                m_StartExcitationWlControl.EditorComponent.SetEnabled(true, true);
                m_StartEmissionWlControl.EditorComponent.SetEnabled(true, true);
                m_EndEmissionWlControl.EditorComponent.SetEnabled(true, true);
                m_EndExcitationWlControl.Visible = m_ScanOffsetWlControl.Visible = false;
                m_EndExcitationWlControl.EditorComponent.SetEnabled(false, true);
                m_ScanOffsetWlControl.EditorComponent.SetEnabled(false, true);
                laScanSignal.Visible = m_coboScanSignalType.Visible = false;
                m_StartEmissionWlControl.PropertyNameLabel.Text = Resources.Label_ScanStartEmWavelength;
                // In Emission mode the start excitation field is a single fixed excitation
                // wavelength while the emission range is scanned.
                m_StartExcitationWlControl.PropertyNameLabel.Text = Resources.Label_ScanExWavelength;
                m_FlowPanelFlFieldProps.ResumeLayout();
                DoEmissionModeChecks();
            }
            // This is a separate if, so the else below pairs only with this test. Empty mode text
            // clears the computed values and shows the warning, while unknown non-empty text
            // reaches neither branch.
            if (m_CurrentAcqMode == Synchronous)
            {
                SetSignalTypeState(true);
                if(m_ScanPmtControl != null)
                    m_ScanPmtControl.Update(m_RestrictedSetOfPmtModes);
                m_FlowPanelFlFieldProps.SuspendLayout();

                m_StartExcitationWlControl.Visible = m_EndExcitationWlControl.Visible = 
                m_ScanOffsetWlControl.Visible = true;
                m_StartExcitationWlControl.EditorComponent.SetEnabled(true, true);
                m_EndExcitationWlControl.EditorComponent.SetEnabled(true, true);
                m_ScanOffsetWlControl.EditorComponent.SetEnabled(true, true);
                m_StartEmissionWlControl.Visible = m_EndEmissionWlControl.Visible = false;
                m_StartEmissionWlControl.EditorComponent.SetEnabled(false, true);
                m_EndEmissionWlControl.EditorComponent.SetEnabled(false, true);
                laScanSignal.Visible = m_coboScanSignalType.Visible = true;
                m_StartExcitationWlControl.PropertyNameLabel.Text = Resources.Label_ScanStartExWavelength;
                m_FlowPanelFlFieldProps.ResumeLayout();
                DoSynchronousModeChecks();
            }
            else if (String.IsNullOrEmpty(m_CurrentAcqMode))
            {
                ClearCalculatedValuesAndDisplayWarning();
            }
            // Runs after every mode change: it hooks the wavelength controls' value-changed events
            // to the check handlers, then realigns the controls because visibility and labels have
            // changed.
            ConnectToSymbolValueChangedEvent();
             m_LayoutManager.AlignControlsAccordingToLabels(m_TableLayoutPanel);

        }

        /// <summary>
        /// A PMT change only reruns the checks; the PMT value itself is read from the control
        /// inside them.
        /// </summary>
        private void OnScanPmtChanged(object sender, EventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        /// <summary>
        /// The stored speed is cleared first so that an empty selection leaves no stale index; with
        /// no selection the checks are not rerun.
        /// </summary>
        private void OnScanSpeedChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            m_CurrentScanSpeed = null;
            if (comboBox == null || comboBox.SelectedIndex < 0)
            {
                return;
            }

            m_CurrentScanSpeed = comboBox.SelectedIndex;
            DetermineAndExecuteChecks();
        }

        /// <summary>
        /// Stores the selected index, not the displayed value; the third entry, for example, gives
        /// 2.0. The filter wheel checks receive this index.
        /// </summary>
        private void OnFilterWheelWlChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            m_ScanFilterWheelWavelength = null;
            if (comboBox == null || comboBox.SelectedIndex < 0)
            {
                return;
            }

            m_ScanFilterWheelWavelength = comboBox.SelectedIndex;
            DetermineAndExecuteChecks();
        }

        /// <summary>
        /// Symbol value-changed handlers for the wavelength and offset fields; each one reruns the
        /// checks of the current mode.
        /// </summary>
        private void EmissionWlChanged(Object sender, PropertyChangedEventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        private void ExcitationWlChanged(Object sender, PropertyChangedEventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        private void ScanOffsetWlChanged(Object sender, PropertyChangedEventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        #endregion Change of Property

        #region Controls and conversion

        /// <summary>
        /// Builds the ScanMode combo from m_FlField first, then the wavelength fields and the
        /// common properties from the main device, so they appear in that order in the flow panel;
        /// response time values are read last.
        /// </summary>
        private void CreateControls()
        {
            m_AcqModeControl = new LegalValuesPropertyControl(m_FlField, "ScanMode", 
                Resources.Label_ScanMode);
            m_AcqModeControl.AttachToSelectedValueChanged(OnAcqModeChanged);
            m_AcqModeControl.Dock = DockStyle.Fill;
            m_AcqModeControl.PropertyValueComboBox.Width = 85;

            m_FlowPanelFlFieldProps.Controls.Add(m_AcqModeControl); 
            InitAcqModeProps();
            InitCommonPropsFlowPanel();
            FillResponseTimeValues();
        }

        /// <summary>
        /// Formats with the current culture and falls back to the invariant culture if that throws;
        /// a null or empty format uses the default numeric format. Example: 0.4 with F2 gives 0.40,
        /// or 0,40 under a comma-decimal culture.
        /// </summary>
        private string ConvertToString(String format, double value)
        {
            string result;
            if (String.IsNullOrEmpty(format))
            {
                try
                {
                    result = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    result = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else
            {
                try
                {
                    result = value.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    result = value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            return result;
        }

        /// <summary>
        /// Integer variant with the same fallback from the current culture to the invariant
        /// culture.
        /// </summary>
        string ConvertToString(Int32 value)
        {
            string result;
            try
            {
                result = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                result = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return result;
        }

        /// <summary>
        /// Each factory call may return null; a null control is neither added nor given a handler.
        /// Sensitivity gets no handler, so changing it does not rerun the checks.
        /// </summary>
        private void InitCommonPropsFlowPanel()
        {
            m_ScanSensitivity = AdvancedControlFactory.CreateLegalValuesPropertyControl(m_MainDevice, "ScanSensitivity",
                Resources.Label_ScanSensitivity);
            if(m_ScanSensitivity != null)
            {
                m_ScanSensitivity.PropertyValueComboBox.Width = 85;
                m_FlowPanelFlFieldProps.Controls.Add(m_ScanSensitivity);
            }
            m_ScanSpeed = AdvancedControlFactory.CreateLegalValuesPropertyControl(m_MainDevice, "ScanSpeed",
                Resources.Label_ScanSpeed);
            if (m_ScanSpeed != null)
            {
                m_ScanSpeed.PropertyValueComboBox.Width = 85;
                m_FlowPanelFlFieldProps.Controls.Add(m_ScanSpeed);
                m_ScanSpeed.AttachToSelectedValueChanged(OnScanSpeedChanged);
            }
            m_ScanFilterWheel = AdvancedControlFactory.CreateLegalValuesPropertyControl(m_MainDevice, "ScanFilterWheel",
                Resources.Label_ScanFilterWheel);
            if(m_ScanFilterWheel != null)
            {
                m_ScanFilterWheel.PropertyValueComboBox.Width = 85;
                m_FlowPanelFlFieldProps.Controls.Add(m_ScanFilterWheel);
                m_ScanFilterWheel.AttachToSelectedValueChanged(OnFilterWheelWlChanged);
           }
        }

        /// <summary>
        /// Creates the five wavelength and offset fields from the main device; all are added here,
        /// and OnAcqModeChanged later shows or hides each one per scan mode.
        /// </summary>
        private void InitAcqModeProps()
        {
            m_StartExcitationWlControl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice,
                "ScanStartExWavelength", Resources.Label_ScanStartExWavelength);
            if (m_StartExcitationWlControl != null)
            {
                m_StartExcitationWlControl.PropertyValueTextBox.Width = 85;
             
                // Adjust size to fit text with compound dot.
                m_StartExcitationWlControl.PropertyNameLabel.AutoSize = false;
                m_StartExcitationWlControl.PropertyNameLabel.Width = 170;

                m_FlowPanelFlFieldProps.Controls.Add(m_StartExcitationWlControl);
            }
   
            m_EndExcitationWlControl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice,
            "ScanEndExWavelength", Resources.Label_ScanEndExWavelength);
            if (m_EndExcitationWlControl != null)
            {
                m_EndExcitationWlControl.PropertyValueTextBox.Width = 85;
                m_FlowPanelFlFieldProps.Controls.Add(m_EndExcitationWlControl);
            }
            m_StartEmissionWlControl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice,
                "ScanStartEmWavelength", Resources.Label_ScanStartEmWavelength);
            if (m_StartEmissionWlControl != null)
            {
                m_StartEmissionWlControl.PropertyValueTextBox.Width = 85;
                m_FlowPanelFlFieldProps.Controls.Add(m_StartEmissionWlControl);
            }

            m_EndEmissionWlControl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice,
                "ScanEndEmWavelength", Resources.Label_ScanEndEmWavelength);
            if (m_EndEmissionWlControl != null)
            {
                m_EndEmissionWlControl.PropertyValueTextBox.Width = 85;
                m_FlowPanelFlFieldProps.Controls.Add(m_EndEmissionWlControl);
            }

          m_ScanOffsetWlControl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice,
                "ScanSyncOffset", Resources.Label_ScanSyncOffset);
            if (m_ScanOffsetWlControl != null)
            {
                m_ScanOffsetWlControl.PropertyValueTextBox.Width = 85;
                m_FlowPanelFlFieldProps.Controls.Add(m_ScanOffsetWlControl);
            }
        }

        /// <summary>
        /// Copies the discrete values of the main device's ResponseTime3D property into an array
        /// sized to their count and sorts it ascending; a missing property, data type or value list
        /// leaves the array unset.
        /// </summary>
        private void FillResponseTimeValues()
        {
            INumericProperty responseTimeStep = ((ISymbol) m_MainDevice).Child("ResponseTime3D") as INumericProperty;
            if (responseTimeStep != null && responseTimeStep.DataType != null && responseTimeStep.DataType.DiscreteValues != null)
            {
                m_ResponseTimeValues = new double[responseTimeStep.DataType.DiscreteValues.Count];
                int i = 0;
                foreach (var discreteValue in responseTimeStep.DataType.DiscreteValues)
                {
                    m_ResponseTimeValues[i++] = discreteValue.Value;
                }
                Array.Sort(m_ResponseTimeValues);
            }
        }


        /// <summary>
        /// Attaches EmissionWlChanged, ExcitationWlChanged or ScanOffsetWlChanged to the symbol
        /// value-changed event of each wavelength control that exists.
        /// </summary>
        private void ConnectToSymbolValueChangedEvent()
        {
            if (m_StartEmissionWlControl != null)
            {
                m_StartEmissionWlControl.AttachToSymbolValueChangedEvent(EmissionWlChanged);
            }
            if (m_EndEmissionWlControl != null)
            {
                m_EndEmissionWlControl.AttachToSymbolValueChangedEvent(EmissionWlChanged);
            }
            if (m_ScanOffsetWlControl != null)
            {
                m_ScanOffsetWlControl.AttachToSymbolValueChangedEvent(ScanOffsetWlChanged);
            }
            if (m_EndExcitationWlControl != null)
            {
                m_EndExcitationWlControl.AttachToSymbolValueChangedEvent(ExcitationWlChanged);
            }
            if (m_StartExcitationWlControl != null)
            {
                m_StartExcitationWlControl.AttachToSymbolValueChangedEvent(ExcitationWlChanged);
            }
        }

        /// <summary>
        /// Computes 1/duration rounded to two decimals and writes it to the DCR label. A duration
        /// that is not positive returns null and leaves the label unchanged. Example: 2.5 gives
        /// 0.40, shown as 0.40 followed by the Hz label.
        /// </summary>
        private Double? ComputeDcr(Double scanDuration)
        {
            if (scanDuration > 0.0)
            {
                var dcr = Math.Round(1 / scanDuration, 2);
                laCalculatedDcr.Text = ConvertToString("F2", dcr) + Resources.Label_Hz;
                return dcr;
            }
            return null;
        }

        /// <summary>
        /// Order: emission range, excitation against start and end emission, PMT limits at end
        /// emission, then filter wheel against start emission. The first failure returns before
        /// errors are reset and before the duration is recomputed; a check is skipped when a
        /// control it needs is null.
        /// </summary>
        private void DoEmissionModeChecks()
        {
            if (m_StartEmissionWlControl != null && m_EndEmissionWlControl != null && 
                !ConditionChecker.CheckScanRange(m_StartEmissionWlControl.GetSymbolValue(), m_EndEmissionWlControl.GetSymbolValue()))
            {
                return;
            }
            if (m_StartExcitationWlControl != null && m_StartEmissionWlControl != null && 
                !ConditionChecker.CheckDifferenceExEmWavelength(m_StartExcitationWlControl.GetSymbolValue(),
                m_StartEmissionWlControl.GetSymbolValue(), false))
            {
                return;
            }
            if (m_StartExcitationWlControl != null && m_EndEmissionWlControl != null && 
                !ConditionChecker.CheckDifferenceExEmWavelength(m_StartExcitationWlControl.GetSymbolValue(), 
                m_EndEmissionWlControl.GetSymbolValue(), false))
            {
                return;
            }
            if (m_EndEmissionWlControl != null && m_ScanPmtControl != null && !ConditionChecker.CheckScanPmtLimitations(
                m_EndEmissionWlControl.GetSymbolValue(), m_ScanPmtControl.GetSymbolValue()))
            {
                return;
            }
            if (m_ScanFilterWheelWavelength != null && m_StartEmissionWlControl != null && 
                !ConditionChecker.CheckScanFilterWheelLimitations(m_ScanFilterWheelWavelength,
                m_StartEmissionWlControl.GetSymbolValue()))
            {
                return;
            }
            ResetErrorsAndWarnings();
            // The duration needs both emission fields and a selected speed; Emission passes null
            // for the offset argument and 0 PMT input is replaced by null when there is no PMT
            // control.
            if (m_StartEmissionWlControl != null && m_EndEmissionWlControl != null && m_CurrentScanSpeed != null)
            {
                long scanDuration;
                string failureMessage;
                bool result = ConditionChecker.CheckScanDuration(m_StartEmissionWlControl.GetSymbolValue(), null,
                m_EndEmissionWlControl.GetSymbolValue(), m_ScanPmtControl != null ? m_ScanPmtControl.GetSymbolValue() : null,
                m_CurrentScanSpeed.Value, ScanTimeCalculator.ScanModes.Gmem, Get3DAcquisitionTime(),
                out scanDuration, out failureMessage);
                SetScanDurationErrorAndUpdateTextFields(result, scanDuration, failureMessage);
            }
        }
       
        /// <summary>
        /// Order: excitation range, end excitation against the fixed emission wavelength, then PMT
        /// and filter wheel limits at that emission wavelength; the duration is computed over the
        /// excitation range.
        /// </summary>
        private void DoExcitaionModeChecks()
        {
            if (m_StartExcitationWlControl != null &&  m_EndExcitationWlControl != null && 
                !ConditionChecker.CheckScanRange(m_StartExcitationWlControl.GetSymbolValue(), m_EndExcitationWlControl.GetSymbolValue()))
            {
                return;
            }
            if (m_EndExcitationWlControl != null && m_StartEmissionWlControl != null && 
                !ConditionChecker.CheckDifferenceExEmWavelength(m_EndExcitationWlControl.GetSymbolValue(),
                m_StartEmissionWlControl.GetSymbolValue(), false))
            {
                return;
            }
            if (m_StartEmissionWlControl != null && m_ScanPmtControl != null && 
                !ConditionChecker.CheckScanPmtLimitations(m_StartEmissionWlControl.GetSymbolValue(), 
                m_ScanPmtControl.GetSymbolValue()))
            {
                return;
            }
            if (m_ScanFilterWheelWavelength != null && m_StartEmissionWlControl != null && 
                !ConditionChecker.CheckScanFilterWheelLimitations(m_ScanFilterWheelWavelength, 
                m_StartEmissionWlControl.GetSymbolValue()))
            {
                return;
            }
            ResetErrorsAndWarnings();
            if (m_StartExcitationWlControl != null && m_EndExcitationWlControl != null && m_CurrentScanSpeed != null)
            {
                long scanDuration;
                string failureMessage;
                bool result = ConditionChecker.CheckScanDuration(m_StartExcitationWlControl.GetSymbolValue(), null, 
                m_EndExcitationWlControl.GetSymbolValue(), m_ScanPmtControl != null ? m_ScanPmtControl.GetSymbolValue() : null,
                m_CurrentScanSpeed.Value, ScanTimeCalculator.ScanModes.Gmem, Get3DAcquisitionTime(), out scanDuration,
                out failureMessage);
                SetScanDurationErrorAndUpdateTextFields(result, scanDuration, failureMessage);
            }
        }

        /// <summary>
        /// Order: excitation range, PMT limits at start excitation and at end excitation plus
        /// offset, offset validity, then filter wheel at start excitation with offset. The duration
        /// passes the offset, so it also needs the offset control.
        /// </summary>
        private void DoSynchronousModeChecks()
        {
            if (m_StartExcitationWlControl != null && m_EndExcitationWlControl != null && 
                !ConditionChecker.CheckScanRange(m_StartExcitationWlControl.GetSymbolValue(), m_EndExcitationWlControl.GetSymbolValue()))
            {
                return;
            }
            if (m_StartExcitationWlControl != null && m_ScanPmtControl != null && 
                !ConditionChecker.CheckScanPmtLimitations(m_StartExcitationWlControl.GetSymbolValue(), 
                m_ScanPmtControl.GetSymbolValue()))
            {
                return;
            }
            if (m_EndExcitationWlControl != null && m_ScanOffsetWlControl != null && 
                m_ScanPmtControl != null && !ConditionChecker.CheckScanPmtLimitations(m_EndExcitationWlControl.GetSymbolValue(),
                m_ScanOffsetWlControl.GetSymbolValue(), m_ScanPmtControl.GetSymbolValue()))
            {
                return;
            }
            if (m_ScanOffsetWlControl != null && !ConditionChecker.CheckScanOffset(m_ScanOffsetWlControl.GetSymbolValue()))
            {
                return;
            }
            if (m_ScanFilterWheelWavelength != null && m_StartExcitationWlControl != null 
                && m_ScanOffsetWlControl != null
                && !ConditionChecker.CheckScanFilterWheelLimitations(m_ScanFilterWheelWavelength,
                    m_StartExcitationWlControl.GetSymbolValue(), m_ScanOffsetWlControl.GetSymbolValue()))
            {
                return;
            }
            ResetErrorsAndWarnings();
            if (m_StartExcitationWlControl != null && m_EndExcitationWlControl != null && 
               m_CurrentScanSpeed != null && m_ScanOffsetWlControl != null)
            {
                long scanDuration;
                string failureMessage;
                bool result = ConditionChecker.CheckScanDuration(m_StartExcitationWlControl.GetSymbolValue(), 
                m_ScanOffsetWlControl.GetSymbolValue(), m_EndExcitationWlControl.GetSymbolValue(),
                m_ScanPmtControl != null ? m_ScanPmtControl.GetSymbolValue() : null, m_CurrentScanSpeed.Value, 
                ScanTimeCalculator.ScanModes.Gmem, Get3DAcquisitionTime(), out scanDuration, out failureMessage);
                SetScanDurationErrorAndUpdateTextFields(result, scanDuration, failureMessage);
            }
        }

        /// <summary>
        /// Clears both providers and hides the warning icon; reached only after every check of a
        /// mode has passed.
        /// </summary>
        private void ResetErrorsAndWarnings()
        {
            m_ErrorProvider.Clear();
            m_WarningPictureBox.Visible = false;
            m_WarningProvider.Clear();
        }

        /// <summary>
        /// A failed duration check sets an error on the scan-count label, and a passing one that
        /// carries a message sets a warning instead; the text fields are updated in both cases.
        /// </summary>
        private void SetScanDurationErrorAndUpdateTextFields(bool result, Int64 duration, String message)
        {
            if (!result)
            {
                m_ErrorProvider.SetError(laExpectedNumberOfScan, message);
            }
            else if (!String.IsNullOrEmpty(message))
            {
                m_WarningProvider.SetError(laExpectedNumberOfScan, message);
            }
            UpdateScanDurationAndNumberOfScansText(duration);
        }

        /// <summary>
        /// Acquisition window taken from the channel editor as (off time minus on time) times 60.
        /// Example: on 2 and off 10 give 480. Returns 0 without a channel editor or if reading the
        /// values throws, for instance when a nullable value is empty.
        /// </summary>
        Double Get3DAcquisitionTime()
        {
            if (m_3DChannelEditor != null)
            {
                try
                {
                    double acqTimeOff = m_3DChannelEditor.AcquisitionOffEditor.AcquisitionTimeValue.Value.Value;
                    double acqTimeOn = m_3DChannelEditor.AcquisitionOnEditor.AcquisitionTimeValue.Value.Value;
                    double acqTime = (acqTimeOff - acqTimeOn) * 60.0;
                    return acqTime;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Divides by 1000 to get the value shown with the seconds label, then derives DCR,
        /// duration and scan count. Example: 2500 gives 2.5, DCR 0.40 and duration 2.50; with
        /// acquisition time 480 the count is (int)(480 / 2.5 + 0.5) = 192.
        /// </summary>
        private void UpdateScanDurationAndNumberOfScansText(Int64 duration)
        {
            var scanDuration = duration / 1000.0;
            if (ComputeDcr(scanDuration) != null)
            {
                laCalculatedScanDuration.Text = ConvertToString("F2", Math.Round(scanDuration, 2)) +
                                                Resources.Label_Unit_Sec;
            }
            // A zero or negative duration clears the computed labels and shows the no-update
            // warning instead of a count.
            if (duration > 0)
            {
                laExpectedNumberOfScan.Text = (ConvertToString((int)(Get3DAcquisitionTime()/scanDuration + 0.5)));
            }
            else
            {
                ClearCalculatedValuesAndDisplayWarning();
            }
        }

        #endregion Controls and conversion

        #region Activation/Deactivation Member
        /// <summary>
        /// Disables every scan control, passing updateScript through, and when updating the script
        /// first deactivates the channel. Returns at once without a device, since no controls were
        /// built then.
        /// </summary>
        internal void DeactivatePage(bool updateScript)
        {
            if (m_FlField == null)
            {
                return;
            }

            // Order is important !!!
            if (updateScript && m_3DChannelEditor != null && m_3DChannelEditor.Activated)
            {
                m_3DChannelEditor.Activated = false;
            }

            m_ScanSpeed.EditorComponent.SetEnabled(false, updateScript);
            m_ScanSensitivity.EditorComponent.SetEnabled(false, updateScript);
            if(m_ScanFilterWheel != null)
                m_ScanFilterWheel.EditorComponent.SetEnabled(false, updateScript);
            m_AcqModeControl.EditorComponent.SetEnabled(false, updateScript);
            m_ScanOffsetWlControl.EditorComponent.SetEnabled(false, updateScript);
            m_StartEmissionWlControl.EditorComponent.SetEnabled(false, updateScript);
            m_StartExcitationWlControl.EditorComponent.SetEnabled(false, updateScript);
            m_EndEmissionWlControl.EditorComponent.SetEnabled(false, updateScript);
            m_EndExcitationWlControl.EditorComponent.SetEnabled(false, updateScript);
            if (m_ScanPmtControl != null)
            {
                m_ScanPmtControl.SetEnabled(false, updateScript);
            }
            m_coboScanSignalType.Controller.EditorComponent.SetEnabled(false, updateScript);
            propComboResponseTime.Controller.EditorComponent.SetEnabled(false, updateScript);
        }

        /// <summary>
        /// Enables every control; when updating the script it also defaults an empty scan mode and
        /// activates the channel. The first call hooks value handlers and, in compound mode, resets
        /// signal type and response time. It ends by realigning the controls and rerunning the
        /// checks.
        /// </summary>
        internal void ActivatePage(bool updateScript)
        {
            if (m_FlField == null)
            {
                return;
            }

           // Enable all controls first to avoid overwriting values during initialization.
            m_ScanSpeed.EditorComponent.SetEnabled(true, updateScript);
            m_ScanSensitivity.EditorComponent.SetEnabled(true, updateScript);
            if (m_ScanFilterWheel != null)
                m_ScanFilterWheel.EditorComponent.SetEnabled(true, updateScript);
            m_AcqModeControl.EditorComponent.SetEnabled(true, updateScript);
            m_ScanOffsetWlControl.EditorComponent.SetEnabled(true, updateScript);
            m_StartEmissionWlControl.EditorComponent.SetEnabled(true, updateScript);
            m_StartExcitationWlControl.EditorComponent.SetEnabled(true, updateScript);
            m_EndEmissionWlControl.EditorComponent.SetEnabled(true, updateScript);
            m_EndExcitationWlControl.EditorComponent.SetEnabled(true, updateScript);
            if (m_ScanPmtControl != null)
            {
                m_ScanPmtControl.SetEnabled(true, updateScript);
            }
            m_coboScanSignalType.Controller.EditorComponent.SetEnabled(true, updateScript);
            propComboResponseTime.Controller.EditorComponent.SetEnabled(true, updateScript);

           // Order is important !!!
            if (updateScript)
            {
                if (String.IsNullOrEmpty(m_AcqModeControl.GetSymbolValue().BindingValue))
                {
                    // Both the combo text and the bound value are set, so the display and the
                    // method agree on Excitation.
                    m_AcqModeControl.PropertyValueComboBox.Text = Excitation;
                    m_AcqModeControl.GetSymbolValue().BindingValue = Excitation;
                }
                if (m_3DChannelEditor != null)
                {
                    if (!m_3DChannelEditor.Activated)
                    {
                        m_3DChannelEditor.Activated = true;
                    }
                }
            }
          
            if (!m_ActivateHasCalledBefore)
            {
                ConnectToSymbolValueChangedEvent();
                m_ActivateHasCalledBefore = true;
                if (m_EditorComp.EditMethod.Mode == EditMode.CompoundMode)
                {
                    SetSignalTypeToStandard();
                    INumericSymbolValue responseTimeValue = propComboResponseTime.Controller.SymbolValue as INumericSymbolValue;
                    if (responseTimeValue != null)
                    {
                        // In compound mode the first activation resets the response time value to
                        // 0 as well as setting signal type to Standard.
                        responseTimeValue.Value = 0;
                    }
                }
            }
            m_LayoutManager.AlignControlsAccordingToLabels(m_TableLayoutPanel);
            DetermineAndExecuteChecks();
        }

        /// <summary>
        /// True only when a device and a channel editor exist and the channel is activated;
        /// PageValidationEvent uses it to decide whether to create commands.
        /// </summary>
        internal bool IsActive
        {
            get
            {
                if (m_FlField == null || m_3DChannelEditor == null)
                    return false;
                return m_3DChannelEditor.Activated;
            }
        }

        /// <summary>
        /// Hiding the signal type first resets it to Standard, so a hidden combo does not keep
        /// another value; showing it leaves the value as it was.
        /// </summary>
        private void SetSignalTypeState(bool enable)
        {
            if (m_coboScanSignalType != null && m_coboScanSignalType.Controller != null)
            {
                if(!enable)
                    SetSignalTypeToStandard();
            }
            if(m_coboScanSignalType != null)
                m_coboScanSignalType.Visible = enable;
            laScanSignal.Visible = enable;
        }

        /// <summary>
        /// Sets the bound value by its text Standard, and only when the combo's symbol value is
        /// numeric.
        /// </summary>
        private void SetSignalTypeToStandard()
        {
            if (m_coboScanSignalType.Controller != null &&
                m_coboScanSignalType.Controller.SymbolValue != null && 
                m_coboScanSignalType.Controller.SymbolValue is INumericSymbolValue)
            {
                (m_coboScanSignalType.Controller.SymbolValue as INumericSymbolValue).BindingValue = "Standard";

            }
        }

        #endregion Activation/Deactivation Member

        #region Helper Methods

        /// <summary>
        /// Dispatches to the check chain of the current mode; an empty or unrecognized mode runs no
        /// checks.
        /// </summary>
        private void DetermineAndExecuteChecks()
        {
            if (m_CurrentAcqMode == Emission)
            {
                DoEmissionModeChecks();
            }
            if (m_CurrentAcqMode == Synchronous)
            {
                DoSynchronousModeChecks();
            }
            if (m_CurrentAcqMode == Excitation)
            {
                DoExcitaionModeChecks();
            }
        }

        /// <summary>
        /// The first assignment blanks all three labels; the DCR label then carries the warning
        /// text, shown with the warning icon.
        /// </summary>
        private void ClearCalculatedValuesAndDisplayWarning()
        {
            laExpectedNumberOfScan.Text = laCalculatedScanDuration.Text = laCalculatedDcr.Text= String.Empty;
            laCalculatedDcr.Text = Resources.Warning_ComputedValuesNoUpdate;
            m_WarningPictureBox.Visible = true;
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container owns both ErrorProvider instances, so disposing it releases
            // them too.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlFieldPage));
            this.laComputedDcr = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_PanelComputedDcr = new System.Windows.Forms.Panel();
            this.m_coboScanSignalType = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.laScanSignal = new System.Windows.Forms.Label();
            this.m_WarningPictureBox = new System.Windows.Forms.PictureBox();
            this.laExpectedNumberOfScan = new System.Windows.Forms.Label();
            this.laNumberOfScans = new System.Windows.Forms.Label();
            this.laCalculatedScanDuration = new System.Windows.Forms.Label();
            this.laScanDuration = new System.Windows.Forms.Label();
            this.laCalculatedDcr = new System.Windows.Forms.Label();
            this.m_PanelResponseTime = new System.Windows.Forms.Panel();
            this.m_LableResponseTimeInfo = new System.Windows.Forms.Label();
            this.propRangeLaRt = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelRiseTime = new System.Windows.Forms.Label();
            this.propComboResponseTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_FlowPanelFlFieldProps = new System.Windows.Forms.FlowLayoutPanel();
            this.m_WarningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.m_PanelComputedDcr.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningPictureBox)).BeginInit();
            this.m_PanelResponseTime.SuspendLayout();
            this.m_TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // laComputedDcr
            // 
            resources.ApplyResources(this.laComputedDcr, "laComputedDcr");
            this.laComputedDcr.Name = "laComputedDcr";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_PanelComputedDcr
            // 
            this.m_PanelComputedDcr.Controls.Add(this.m_coboScanSignalType);
            this.m_PanelComputedDcr.Controls.Add(this.laScanSignal);
            this.m_PanelComputedDcr.Controls.Add(this.m_WarningPictureBox);
            this.m_PanelComputedDcr.Controls.Add(this.laExpectedNumberOfScan);
            this.m_PanelComputedDcr.Controls.Add(this.laNumberOfScans);
            this.m_PanelComputedDcr.Controls.Add(this.laCalculatedScanDuration);
            this.m_PanelComputedDcr.Controls.Add(this.laScanDuration);
            this.m_PanelComputedDcr.Controls.Add(this.laCalculatedDcr);
            this.m_PanelComputedDcr.Controls.Add(this.laComputedDcr);
            resources.ApplyResources(this.m_PanelComputedDcr, "m_PanelComputedDcr");
            this.m_PanelComputedDcr.Name = "m_PanelComputedDcr";
            // 
            // m_coboScanSignalType
            // 
            this.m_coboScanSignalType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_coboScanSignalType.FormattingEnabled = true;
            resources.ApplyResources(this.m_coboScanSignalType, "m_coboScanSignalType");
            this.m_coboScanSignalType.Name = "m_coboScanSignalType";
            this.m_coboScanSignalType.SymbolPath = "ScanSignalType";
            // 
            // laScanSignal
            // 
            resources.ApplyResources(this.laScanSignal, "laScanSignal");
            this.laScanSignal.Name = "laScanSignal";
            // 
            // m_WarningPictureBox
            // 
            resources.ApplyResources(this.m_WarningPictureBox, "m_WarningPictureBox");
            this.m_WarningPictureBox.Name = "m_WarningPictureBox";
            this.m_WarningPictureBox.TabStop = false;
            // 
            // laExpectedNumberOfScan
            // 
            resources.ApplyResources(this.laExpectedNumberOfScan, "laExpectedNumberOfScan");
            this.laExpectedNumberOfScan.Name = "laExpectedNumberOfScan";
            // 
            // laNumberOfScans
            // 
            resources.ApplyResources(this.laNumberOfScans, "laNumberOfScans");
            this.laNumberOfScans.Name = "laNumberOfScans";
            // 
            // laCalculatedScanDuration
            // 
            resources.ApplyResources(this.laCalculatedScanDuration, "laCalculatedScanDuration");
            this.laCalculatedScanDuration.Name = "laCalculatedScanDuration";
            // 
            // laScanDuration
            // 
            resources.ApplyResources(this.laScanDuration, "laScanDuration");
            this.laScanDuration.Name = "laScanDuration";
            // 
            // laCalculatedDcr
            // 
            resources.ApplyResources(this.laCalculatedDcr, "laCalculatedDcr");
            this.laCalculatedDcr.Name = "laCalculatedDcr";
            // 
            // m_PanelResponseTime
            // 
            this.m_PanelResponseTime.Controls.Add(this.m_LableResponseTimeInfo);
            this.m_PanelResponseTime.Controls.Add(this.propRangeLaRt);
            this.m_PanelResponseTime.Controls.Add(this.m_LabelRiseTime);
            this.m_PanelResponseTime.Controls.Add(this.propComboResponseTime);
            resources.ApplyResources(this.m_PanelResponseTime, "m_PanelResponseTime");
            this.m_PanelResponseTime.Name = "m_PanelResponseTime";
            // 
            // m_LableResponseTimeInfo
            // 
            resources.ApplyResources(this.m_LableResponseTimeInfo, "m_LableResponseTimeInfo");
            this.m_LableResponseTimeInfo.Name = "m_LableResponseTimeInfo";
            // 
            // propRangeLaRt
            // 
            resources.ApplyResources(this.propRangeLaRt, "propRangeLaRt");
            this.propRangeLaRt.Name = "propRangeLaRt";
            this.propRangeLaRt.SymbolPath = "ResponseTime3D";
            // 
            // m_LabelRiseTime
            // 
            resources.ApplyResources(this.m_LabelRiseTime, "m_LabelRiseTime");
            this.m_LabelRiseTime.Name = "m_LabelRiseTime";
            // 
            // propComboResponseTime
            // 
            this.propComboResponseTime.FormattingEnabled = true;
            resources.ApplyResources(this.propComboResponseTime, "propComboResponseTime");
            this.propComboResponseTime.Name = "propComboResponseTime";
            this.propComboResponseTime.SymbolPath = "ResponseTime3D";
            // 
            // m_TableLayoutPanel
            // 
            resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
            this.m_TableLayoutPanel.Controls.Add(this.m_PanelResponseTime, 0, 2);
            this.m_TableLayoutPanel.Controls.Add(this.m_FlowPanelFlFieldProps, 0, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_PanelComputedDcr, 0, 1);
            this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            // 
            // m_FlowPanelFlFieldProps
            // 
            resources.ApplyResources(this.m_FlowPanelFlFieldProps, "m_FlowPanelFlFieldProps");
            this.m_FlowPanelFlFieldProps.Name = "m_FlowPanelFlFieldProps";
            // 
            // m_WarningProvider
            // 
            this.m_WarningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_WarningProvider.ContainerControl = this;
            // 
            // FlFieldPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TableLayoutPanel);
            this.Name = "FlFieldPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.m_PanelComputedDcr.ResumeLayout(false);
            this.m_PanelComputedDcr.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningPictureBox)).EndInit();
            this.m_PanelResponseTime.ResumeLayout(false);
            this.m_PanelResponseTime.PerformLayout();
            this.m_TableLayoutPanel.ResumeLayout(false);
            this.m_TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Designer container that owns both error providers.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label laComputedDcr;
        /// <summary>
        /// Receives the failed-duration message on the scan-count label; m_WarningProvider receives
        /// messages from passing duration checks.
        /// </summary>
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Panel m_PanelResponseTime;
       
        private PropertyRangeLabel propRangeLaRt;
        private System.Windows.Forms.Label m_LabelRiseTime;
        /// <summary>
        /// Bound to the ResponseTime3D symbol; the first activation in compound mode sets its value
        /// to 0.
        /// </summary>
        private PropertyStepComboBox propComboResponseTime;

        private System.Windows.Forms.Panel m_PanelComputedDcr;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel m_FlowPanelFlFieldProps;

        private System.Windows.Forms.Label laScanSignal;
        private System.Windows.Forms.Label laCalculatedDcr;
        private System.Windows.Forms.Label laCalculatedScanDuration;
        private System.Windows.Forms.Label laScanDuration;
        private System.Windows.Forms.Label laExpectedNumberOfScan;
        private System.Windows.Forms.Label laNumberOfScans;
        /// <summary>
        /// Shown with the no-update warning text and hidden whenever errors and warnings are reset.
        /// </summary>
        private System.Windows.Forms.PictureBox m_WarningPictureBox;
        private System.Windows.Forms.ErrorProvider m_WarningProvider;
        /// <summary>
        /// Bound to the ScanSignalType symbol; visible only in Excitation and Synchronous modes.
        /// </summary>
        private PropertyStepComboBox m_coboScanSignalType;
        private Label m_LableResponseTimeInfo;

        #endregion
    }
}
