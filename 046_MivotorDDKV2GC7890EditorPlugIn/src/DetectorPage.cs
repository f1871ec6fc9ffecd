/*
 * Builds the detector settings page for one GC channel in the instrument method editor. The
 * constructor reads the legal gas-type values and creates the acquisition, property, flow and
 * temperature controls from the channel's symbols, skipping any the factory returns null for. It
 * then aligns them by their labels. Initialize must run before any activation path, because those
 * paths use m_Page and m_EditMethod; it also chooses the help topic and, in Edit mode, registers
 * the channel as a detector. Channel activation, detector selection, the wizard and page entry all
 * go through ActivateDeactivatePage, which enables every control in m_ListOfControls and adds or
 * removes the autozero step to match the checkbox.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

using DetectorLabels = Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties.DetectorLabels;


#endregion

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class DetectorPage : UserControl, IInitPage, IGcPage
    {
        #region Private Member

        /// <summary>
        /// Lower and upper bounds for the acquisition time, passed to DataAcquisitionControl
        /// (maximum first, then minimum).
        /// </summary>
        private const double MinAcqTime = 0;
        private const double MaxAcqTime = 999.99;
        /// <summary>
        /// Flow property names containing this text are the on/off switches; AddFlowProperties
        /// pairs each with the entry that follows it.
        /// </summary>
        private const string ConstStringCtrl = "Ctrl";
        /// <summary>
        /// Substrings searched for in the channel's Type value by DetermineDetectorType to choose
        /// the help topic.
        /// </summary>
        private const string Fid = "FID";
        private const string Fpd = "FPD";
        private const string Npd = "NPD";

        /// <summary>
        /// Extra pixels added to both dimensions of the table layout when setting
        /// AutoScrollMinSize.
        /// </summary>
        private const int ScrollOffset = 20;


        /// <summary>
        /// Maps each legal makeup gas code of the channel to its display text; used to build the
        /// makeup flow label.
        /// </summary>
        private readonly Dictionary<Int32, String> m_GasTypes;
        private readonly Dictionary<Int32, String> m_OxidizerGasTypes; 
        /// <summary>
        /// The autozero symbol step currently in the method, or null; UpdateAutozeroStep creates
        /// and removes it, and UpdateAutozeroCheckbox reloads it from the method.
        /// </summary>
        private ISymbolStep m_AutozeroStep;
        private DataAcquisitionControl m_DataAcquisitionControl;

        // internal members
        private IDetector m_Detector;
        /// <summary>
        /// Null when the channel has no Autozero child; the autozero checkbox is then never listed,
        /// shown or subscribed.
        /// </summary>
        private ISymbol m_AutoZeroCmd;

        // external members
        private readonly IChannel m_Channel;
        private readonly IEditorPlugIn m_PlugIn;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// Whether the method currently uses this channel; set both by page entry and by
        /// ActivateDeactivatePage.
        /// </summary>
        private bool m_DeviceIsUsed;

        /// <summary>
        /// Every created control that is enabled and disabled together; the acquisition control is
        /// not part of it.
        /// </summary>
        private List<Control> m_ListOfControls;
        /// <summary>
        /// Alternating switch and nominal-value property names; the order must stay switch first,
        /// value second.
        /// </summary>
        private readonly String[] m_FlowProperties;


        private CheckBox m_AutozeroCheckbox;
        /// <summary>
        /// Set in Create mode so the default autozero step is added once, on the first page entry
        /// where the device is used.
        /// </summary>
        private bool m_CreateDefaultAutozeroStep;

        private readonly bool m_Is6890;
        #endregion

        #region private struct

        /// <summary>
        /// Names of child symbols looked up on the channel.
        /// </summary>
        internal static class DetectorProperties
        {
            public const String Polarity = "Polarity";
            public const String Dcr = "Data_Collection_Rate";
            public const String LitOffset = "LitOffset";
            public const String Filament = "Filament";
            public const String Flame = "Flame";
            public const String TempCtrl = "TempCtrl";
            public const String TempNominal = "Temperature.Nominal";
            public const String Autozero = "Autozero";
            public const String Type = "Type"; 
            public const string MakeupMode = "MakeupMode";
            public const string MakeupGasType = "MakeupGasType";

            public const String MakeupFlowCtrl = "MakeupFlowCtrl";
            public const String MakeupFlowNominal = "MakeupFlow.Nominal";
            public const String CombinedFlowNominal = "CombinedFlow.Nominal";

            public const string EquilibrationTime = "OffsetEquilibrationTime";

            public const string Electrometer = "Electrometer";

            public const string Oxidizer = "OxidizerGasType";

            public const string AnodeFlowControl = "AnodeFlowCtrl";

            public const string BeadVoltage = "BeadVoltage";

        }
        #endregion


        /// <summary>
        /// InitializeComponent must run first, because CreateControls adds its controls to the
        /// designer's panels.
        /// </summary>
        public DetectorPage(IChannel channel, IEditorPlugIn plugIn, bool is6890)
        {
            InitializeComponent();
            // Pairs read by AddFlowProperties: (H2FlowCtrl, H2Flow.Nominal), (AirFlowCtrl,
            // AirFlow.Nominal), (RefFlowCtrl, RefFlow.Nominal).
            m_FlowProperties = new String[] { "H2FlowCtrl", "H2Flow.Nominal", "AirFlowCtrl", "AirFlow.Nominal", "RefFlowCtrl", "RefFlow.Nominal" };
            m_GasTypes = AdvancedControlsHelper.FillDictionaryWithLegalValues(channel, DetectorProperties.MakeupGasType);
            m_OxidizerGasTypes = AdvancedControlsHelper.FillDictionaryWithLegalValues(channel, DetectorProperties.Oxidizer);
            m_AutozeroStep = null;
            m_CreateDefaultAutozeroStep = false;
            this.m_Channel = channel;
            this.m_AutoZeroCmd = m_Channel.Child(DetectorProperties.Autozero);
            this.m_PlugIn = plugIn;
            this.m_Is6890 = is6890;
            CreateControls();
        }
    
        /// <summary>
        /// Order sets the layout: the acquisition control and the AddProperties controls fill the
        /// upper panel, then the flow controls and the temperature control fill the lower one.
        /// Alignment runs last so it sees every control.
        /// </summary>
        private void CreateControls()
        {
            m_ListOfControls = new List<Control>();
            CreateDataAcquisitionComponent();          
            AddProperties();
            AddFlowProperties();
            AddTemperatureControl();
            AdvancedControlsLayoutManager alm = new AdvancedControlsLayoutManager();
            alm.AlignControlsAccordingToLabels(m_TableLayoutPanel);
        }
 
        private void CreateDataAcquisitionComponent()
        {
            // Bounds come from MinAcqTime and MaxAcqTime; the page re-evaluates its state whenever
            // the control reports a change in channel activation.
            m_DataAcquisitionControl = new DataAcquisitionControl(m_Channel, MaxAcqTime, MinAcqTime);
            m_DataAcquisitionControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            m_UpperFlowPanel.Controls.Add(m_DataAcquisitionControl);
            this.m_DataAcquisitionControl.AttachToChannelActivationChanged(ChannelActivationChanged);

        }


        /// <summary>
        /// Any exception is swallowed, so the lower panel keeps whatever controls were added before
        /// it.
        /// </summary>
        private void AddFlowProperties()
        {
            try
            {
                List<Control> listOfControlsToAdd = new List<Control>();
                Control control;

                // The bound Length - 1 lets i + 1 stay in range; only the switch entries at i = 0,
                // 2, 4 pass the check below.
                for (int i = 0; i < m_FlowProperties.Length - 1; i++)
                {
                    if (m_FlowProperties[i].Contains(ConstStringCtrl))
                    {
                        // Resource keys drop the dot, e.g. "H2Flow.Nominal" is looked up as
                        // "H2FlowNominal".
                        control = AdvancedControlFactory.CreateControlledPropertyControl(m_Channel, m_FlowProperties[i], m_FlowProperties[i + 1], this.GetResourceString(m_FlowProperties[i].Replace(".", string.Empty)), this.GetResourceString(m_FlowProperties[i + 1].Replace(".", string.Empty)));

                        if (control != null)
                        {
                            if (control is ControlledPropertyControl)
                            {
                                (control as ControlledPropertyControl).MakeControlCompact(true);

                            }
                            listOfControlsToAdd.Add(control);
                        }
                        else
                        {
                            // Fallback when the paired control can't be built: a switch-only
                            // control labelled with the switch's resource text plus
                            // DetectorLabels.PostFixOn.
                            control = AdvancedControlFactory.CreateControlledPropertyControl(m_Channel, m_FlowProperties[i], this.GetResourceString(m_FlowProperties[i]) + DetectorLabels.PostFixOn);
                            if (control != null)
                            {
                                listOfControlsToAdd.Add(control);
                            }
                        }
                    }
                }

                control = AdvancedControlFactory.CreateControlledPropertyControl(m_Channel, DetectorProperties.AnodeFlowControl, DetectorLabels.AnodeFlowControl);
                if (control != null)
                {
                    listOfControlsToAdd.Add(control);
                }

                // The makeup flow control is appended after the anode flow control.
                listOfControlsToAdd = CreateMakeUpFlowCtrlPanel(listOfControlsToAdd);

                INumericProperty oxidizerGasTypeProperty = m_Channel.Child(DetectorProperties.Oxidizer) as INumericProperty;
                


                // The oxidizer gas is shown read-only; a code that is not among the legal values
                // displays Resources.LaUnknown.
                if (oxidizerGasTypeProperty != null && m_OxidizerGasTypes != null)
                {                   
                    if (m_OxidizerGasTypes.ContainsKey((Int32)oxidizerGasTypeProperty.Value.Value))
                    {
                        control = new PropertyDisplayControl(DetectorLabels.OxidizerGasType, m_OxidizerGasTypes[(Int32)oxidizerGasTypeProperty.Value.Value]);
                    }
                    else
                    {
                        control = new PropertyDisplayControl(DetectorLabels.OxidizerGasType, Resources.LaUnknown);
                    }
                    listOfControlsToAdd.Add(control);
                  
                }

                // With nothing to add, every child is removed from the lower panel, including the
                // designer's separator line; the temperature control added afterwards then stands
                // alone.
                if (listOfControlsToAdd.Count > 0)
                {
                    m_LowerPanel.Controls.AddRange(listOfControlsToAdd.ToArray());
                    m_ListOfControls.AddRange(listOfControlsToAdd);
                }
                else
                {
                    ClearPanel(m_LowerPanel, true);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Placed under a temperature headline; dropped when the factory returns null for the
        /// channel.
        /// </summary>
        private void AddTemperatureControl()
        {
            ControlledPropertyWithHeadlineControl tempControl = AdvancedControlFactory.CreateControlledPropertyWithHeadlineControl(m_Channel, "TempCtrl", "Temperature.Nominal", this.GetResourceString("TempCtrl"), this.GetResourceString("Temperature.Nominal".Replace(".", string.Empty)), DetectorLabels.Headline_Temperature);
            if (tempControl != null)
            {
                m_LowerPanel.Controls.Add(tempControl);
                m_ListOfControls.Add(tempControl);
            }

        }

        /// <summary>
        /// Add all properties which are configured
        /// </summary>
        private void AddProperties()
        {
            // An exception here skips the AddRange below, so none of the gathered upper controls
            // are shown.
            try
            {
                Control control;
                control = AdvancedControlFactory.CreateLegalValuesPropertyWithRangeLabelControl(m_Channel, "Data_Collection_Rate", this.GetResourceString("Data_Collection_Rate"));
                if (control != null)
                {
                    m_ListOfControls.Add(control);
                }

                // The checkbox is always created, because UpdateAutozeroStep and
                // UpdateAutozeroCheckbox read it; only its display and event depend on the channel
                // having an Autozero command.
                m_AutozeroCheckbox = new CheckBox() { Text = DetectorLabels.Autozero, AutoSize = true };
                if (m_AutozeroCheckbox != null && m_AutoZeroCmd != null)
                {
                    m_ListOfControls.Add(m_AutozeroCheckbox);
                    m_AutozeroCheckbox.CheckedChanged += new EventHandler(m_AutozeroCheckbox_CheckedChanged);
                }

                control = AdvancedControlFactory.CreateRadioButtonPropertyWithLabelControl(m_Channel, "Polarity", this.GetResourceString("Polarity"), DetectorLabels.LaPositive, DetectorLabels.LaNegative, false);
                if (control != null)
                {
                    m_ListOfControls.Add(control);
                }

                control = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_Channel, "LitOffset",this.GetResourceString("LitOffset"));
                if (control != null)
                {
                     m_ListOfControls.Add(control);
                }

                // Bead voltage is offered only when the page was not created for a 6890.
                if (!m_Is6890)
                {
                    
                    control = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_Channel, "BeadVoltage", this.GetResourceString("BeadVoltage"));
                    if (control != null)
                    {
                        m_ListOfControls.Add(control);
                    }
                }
                
               
                ControlledPropertyControl controlledPropertyControl = AdvancedControlFactory.CreateControlledPropertyControl(m_Channel, "Flame", DetectorLabels.Flame);
                if (controlledPropertyControl != null)
                {
                    m_ListOfControls.Add(controlledPropertyControl);
                }

                controlledPropertyControl = AdvancedControlFactory.CreateControlledPropertyControl(m_Channel, "Filament", DetectorLabels.Filament);
                if (controlledPropertyControl != null)
                {
                    m_ListOfControls.Add(controlledPropertyControl);
                }

                controlledPropertyControl = AdvancedControlFactory.CreateControlledPropertyControl(m_Channel, "Electrometer", DetectorLabels.Electrometer);
                if (controlledPropertyControl != null)
                {
                    m_ListOfControls.Add(controlledPropertyControl);
                }

                control = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_Channel, "OffsetEquilibrationTime", this.GetResourceString("OffsetEquilibrationTime"));
                if (control != null)
                {
                    m_ListOfControls.Add(control);
                }

                // Adds all controls gathered so far; the flow and temperature controls are added
                // to the list later and go to the lower panel instead.
                m_UpperFlowPanel.Controls.AddRange(m_ListOfControls.ToArray());

              

            }
            catch (Exception)
            {
            }
        }

       
        /// <summary>
        /// Treats the page as active, so checking the box adds the step and unchecking it removes
        /// the step.
        /// </summary>
        private void m_AutozeroCheckbox_CheckedChanged(object sender, EventArgs e)
        {           
            UpdateAutozeroStep(true);
        }

        #region IPageInit interface implementation

        /// <summary>
        /// Initialize the GC detector page
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // On any failure the error is traced and the page disabled instead of being thrown to
            // the editor.
            try
            {
                m_Page = page;
                // The method is taken from the page's component, not from the editMethod argument.
                m_EditMethod = page.Component.EditMethod;

                m_Page.Component.PageEnterEvent += PageEnterEvent;

                IPageHelpSupport helpPage = page as IPageHelpSupport;
                if (helpPage != null)
                {
                    // A Type containing FID, FPD or NPD picks the general detector topic; any
                    // other type, or none, picks the 7890 topic.
                    if (this.DetermineDetectorType())
                    {
                        helpPage.TopicId = HelpTopicId.PageDetector;
                    }
                    else
                    {
                        helpPage.TopicId = HelpTopicId.PageDetector7890;
                    }
                }


                if (m_EditMethod.Mode == EditMode.Edit)
                {
                    // Selected is cleared before subscribing, so that write does not reach
                    // DetectorSelectionChanged. The checkbox is then synced to any autozero step
                    // already in the method.
                    m_Detector = m_PlugIn.System.DataAcquisition.Detectors.Add(m_Channel, true);
                    m_Detector.Selected = false;
                    m_Detector.SelectedChanged += DetectorSelectionChanged;
                    UpdateAutozeroCheckbox();
                }

                // In Create mode the acquisition control is removed from view but kept, so
                // IsChannelActive still reads it; the autozero step is deferred to PageEnterEvent.
                if (m_EditMethod.Mode == EditMode.Create)
                {
                    m_UpperFlowPanel.Controls.Remove(m_DataAcquisitionControl);
                    m_CreateDefaultAutozeroStep = true;
                }

                // Adds ScrollOffset to the table's size, e.g. a 400 by 300 table gives a scroll
                // minimum of 420 by 320.
                AutoScrollMinSize = new Size(m_TableLayoutPanel.Width + ScrollOffset, m_TableLayoutPanel.Height + ScrollOffset);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message + Environment.NewLine + exception.StackTrace);
                if (m_Page != null)
                {
                    m_Page.Enabled = false;
                }
            }
        }

        /// <summary>
        /// False when no acquisition control exists; otherwise its activation flag.
        /// </summary>
        public bool IsChannelActive()
        {
            if (m_DataAcquisitionControl == null)
            {
                return false;
            }
            return m_DataAcquisitionControl.IsChannelActive;
        }

        /// <summary>
        /// State drives everything: the autozero step is created or removed first, then the
        /// Create-mode page, the acquisition flag, the listed controls and the page component are
        /// enabled or disabled to match.
        /// </summary>
        internal void ActivateDeactivatePage(bool state)
        {
            m_DeviceIsUsed = state;
            UpdateAutozeroStep(state);

            if (m_EditMethod.Mode == EditMode.Create)
            {
                m_Page.Enabled = state;
            }

            // Written only when it differs; ChannelActivationChanged calls back here with that
            // flag, so both sides stay equal.
            if (m_DataAcquisitionControl != null && state != m_DataAcquisitionControl.IsChannelActive)
            {
                m_DataAcquisitionControl.IsChannelActive = state;
            }

          
            if (m_ListOfControls != null && m_ListOfControls.Count > 0)
            {
                m_ListOfControls.ForEach(elem => { elem.Enabled = state; });
            }

            m_Page.Component.Enabled = state;
        }
        

        /// <summary>
        /// The device counts as used when the method holds symbol steps for this channel.
        /// </summary>
        private void PageEnterEvent(object sender, PageEnterArgs e)
        {
            m_DeviceIsUsed = AdvancedControlsHelper.CheckMethodForSymbolStepsOfDevice(m_Channel, m_Page.Component.EditMethod);
            // In Create mode a used device forces the channel active and shows the table,
            // bypassing ActivateDeactivatePage.
            if (m_Page.Component.EditMethod.Mode == EditMode.Create && m_DataAcquisitionControl != null && m_DeviceIsUsed)
            {
                m_DataAcquisitionControl.IsChannelActive = true;
                m_TableLayoutPanel.Enabled = m_TableLayoutPanel.Visible = true;                                                  
                

                // After the step is created, UpdateAutozeroCheckbox finds it and checks the box;
                // the resulting CheckedChanged call sees an existing step and adds no second one.
                if (m_CreateDefaultAutozeroStep)
                {
                    m_AutozeroStep = AdvancedControlsHelper.CreateStep(m_AutoZeroCmd, m_Page.Component, SeparationMethodStage.Miscellaneous);
                    this.UpdateAutozeroCheckbox();
                    m_CreateDefaultAutozeroStep = false;
                }
            }
            else
            {
                this.ActivateDeactivatePage(m_DeviceIsUsed);
            }
   

        }

        /// <summary>
        /// Adds the makeup flow control to the given list and returns that same list.
        /// </summary>
        private List<Control> CreateMakeUpFlowCtrlPanel(List<Control> controlsToAdd)
        {
            // Label example: the MakeupFlowCtrl resource text, a space, then
            // DetectorLabels.MakeUpGasType formatted with the gas name; unknown codes and a
            // missing property both use Resources.LaUnknown.
            StringBuilder label = new StringBuilder(this.GetResourceString(DetectorProperties.MakeupFlowCtrl));

            INumericProperty gasTypeProperty = m_Channel.Child(DetectorProperties.MakeupGasType) as INumericProperty;
            if (gasTypeProperty != null && m_GasTypes != null)
            {                
                if (m_GasTypes.ContainsKey((Int32)gasTypeProperty.Value.Value))
                {
                    label.Append(" " + String.Format(DetectorLabels.MakeUpGasType, m_GasTypes[(Int32)gasTypeProperty.Value.Value] ));                    
                }
                else
                {
                    label.Append(" " + String.Format(DetectorLabels.MakeUpGasType, Resources.LaUnknown));                    
                }

            }
            else
            {
                label.Append(" " + String.Format(DetectorLabels.MakeUpGasType, Resources.LaUnknown)); 
            }
            
            Control control;
            // Preferred form offers makeup-constant and combined-flow modes through MakeupMode; if
            // the factory returns null, a plain switch and nominal-value control is used.
            ControlledRadioButtonsControl controlledRadioButtonsControl = AdvancedControlFactory.CreateControlledRadioButtonsControl(m_Channel, DetectorProperties.MakeupFlowCtrl, DetectorProperties.MakeupFlowNominal, DetectorProperties.CombinedFlowNominal, DetectorProperties.MakeupMode, label.ToString(), DetectorLabels.MakeupModeConst, DetectorLabels.CombinedFlowConst, DetectorLabels.MakeupFlowNominal);
            if (controlledRadioButtonsControl != null)
            {
                controlsToAdd.Add(controlledRadioButtonsControl);

            }
            else
            {
                control = AdvancedControlFactory.CreateControlledPropertyControl(m_Channel, DetectorProperties.MakeupFlowCtrl, DetectorProperties.MakeupFlowNominal, label.ToString(), DetectorLabels.MakeupFlowNominal);
                if (control != null)
                {
                    controlsToAdd.Add(control);
                }
            }
            return controlsToAdd;
        }

        /// <summary>        
        /// evaluates whether a symbol with name "Type" exists and contains "FID", "FPD" or "NPD" as value. 
        /// </summary>
        private bool DetermineDetectorType()
        {
            if (m_Channel == null)
            {
                return false;
            }

            ISymbol type = m_Channel.Child(DetectorProperties.Type);
            if (type == null)
            {
                return false;
            }

            IStringProperty stringProperty = type as IStringProperty;
            if (stringProperty == null || string.IsNullOrEmpty(stringProperty.Value))
            {
                return false;
            }

            // Substring test, so any Type value containing one of the three names counts.
            if (stringProperty.Value.Contains(Fid) || stringProperty.Value.Contains(Fpd) || stringProperty.Value.Contains(Npd))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region private members

        /// <summary>
        /// returns the resource string of given resource name (itemName)
        /// </summary>
        /// <returns>resource value as string</returns>
        private string GetResourceString(string itemName)
        {
            // Returns null when the resource manager has no entry for the name.
            return DetectorLabels.ResourceManager.GetString(itemName);
        }

        /// <summary>
        /// Removes children from the end; deleteHeadlineToo true removes all, false keeps the first
        /// child.
        /// </summary>
        private void ClearPanel(Control c, bool deleteHeadlineToo)
        {
            int count = deleteHeadlineToo ? 0 : 1;
            while (c.Controls.Count > count)
            {
                c.Controls.RemoveAt(c.Controls.Count - 1);
            }

        }
        #endregion

        #region IGcPage members

        public string DeviceName
        {
            get
            {
                if (m_Channel == null)
                {
                    return string.Empty;
                }

                return m_Channel.Name; 

            }

        }
        
        /// <summary>
        /// Delegates to GcPageHelper using the channel.
        /// </summary>
        public int? GcSide { get { return GcPageHelper.GetGcSideAttributeValue(m_Channel); } }

        /// <summary>
        /// Besides activating, showing the page in the wizard also makes it visible.
        /// </summary>
        public bool ShowPageInWizard
        {
            set
            {
                ActivateDeactivatePage(value);
                if (m_Page != null)
                {
                    m_Page.Enabled = value;
                    m_Page.Visible = value;
                }
            }
        }

        /// <summary>
        /// Once a detector is registered (Edit mode) its symbol is used; otherwise the channel;
        /// either is null if it is not an IDevice.
        /// </summary>
        public IDevice Device
        {
            get
            {
                  return this.m_Detector != null ? this.m_Detector.Symbol as IDevice : this.m_Channel as IDevice;

            }
        }

        public bool PageEnabled
        {
            set
            {                
                ActivateDeactivatePage(value);
            }
        }
            
        #endregion

        #region Local Event Handler

        /// <summary>
        /// Uses the acquisition control's current flag as the new page state.
        /// </summary>
        void ChannelActivationChanged(object sender, EventArgs e)
        {
            this.ActivateDeactivatePage(this.IsChannelActive());
        }

        /// <summary>
        /// activates or deactivates the page when the detector selection changes
        /// </summary>
        void DetectorSelectionChanged(object sender, EventArgs e)
        {
            // Only in Edit mode, where m_Detector is registered, does the selection drive the
            // page.
            if (m_EditMethod != null && m_EditMethod.Mode == EditMode.Edit)
            {
                ActivateDeactivatePage(m_Detector.Selected);
            }
        }

        

        /// <summary>
        /// Example: with the box checked and state true, a missing step is created. With the box
        /// unchecked or state false, an existing step that is not already removed is removed and
        /// the reference cleared.
        /// </summary>
        private void UpdateAutozeroStep(bool state)
        {
            if (m_AutozeroCheckbox.CheckState == CheckState.Checked && state && m_AutozeroStep == null)
            {
                m_AutozeroStep = AdvancedControlsHelper.CreateStep(m_AutoZeroCmd, m_Page.Component, SeparationMethodStage.Miscellaneous);
            }

            if (m_AutozeroCheckbox.CheckState != CheckState.Checked || !state)
            {
                if (m_AutozeroStep != null && !m_AutozeroStep.Removed)
                {
                    m_AutozeroStep.Remove();
                    m_AutozeroStep = null;
                }
            }
        }

        private void UpdateAutozeroCheckbox()
        {
            // Overwrites m_AutozeroStep with the step found in the method, or null. Setting
            // Checked may raise CheckedChanged and so call UpdateAutozeroStep.
            AdvancedControlsHelper.TryToGetSymbolStep(m_AutoZeroCmd, m_Page.Component.EditMethod, out m_AutozeroStep);
            if (m_AutozeroStep != null)
            {
                m_AutozeroCheckbox.Checked = true;
            }
            else
            {
                m_AutozeroCheckbox.Checked = false;
            }
        }
        #endregion
    }
}
