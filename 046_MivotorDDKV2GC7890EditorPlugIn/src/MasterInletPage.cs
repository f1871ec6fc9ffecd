namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
    using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
    using Mivotor.Torrerix.DDK.V2.Symbols;
    using Mivotor.Torrerix.DDK.V2.Symbols.Client;
    using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

    /// <summary>
    /// Master Tabulated Page for all inlets
    /// </summary>
    public partial class MasterInletPage : UserControl, IInletPage, ISupportGcSubPages
    {
        #region Inlet-specific property names

        /// <summary>
        /// Constant for string id for the input type
        /// </summary>
        internal static class InletProperties
        {
            /// <summary>
            /// String id for Pulse time parameter ( Pulsed* Inlets)
            /// </summary>
            public const string PulseTime = "PulseTime";

            /// <summary>
            /// String id for Pulse Pressure parameter ( Pulsed* Inlets)
            /// </summary>
            public const string PulsePressure = "PulsePressure";

            /// <summary>
            /// String id for Split Ration "SplitRatio
            /// (Pulsed* Inlets, EDT, PM (split), Purged Packed, split/splitless)
            /// </summary>
            public const string SplitRatio = "SplitRatio";

            /// <summary>
            /// String id for Purge Time (EDT, PM (Split))
            /// "PurgeTime"
            /// </summary>
            public const string PurgeTime = "PurgeTime";

            /// <summary>
            /// String id for Purge Flow(EDT, PM (Split))
            /// "PurgeFlow"
            /// </summary>
            public const string PurgeFlow = "PurgeFlow";

            /// <summary>
            /// Equilibration Timo ( PM (Split))
            /// "FlowEquilibrationTime"
            /// </summary>
            public const string FlowEquilibrationTime = "FlowEquilibrationTime";

            /// <summary>
            /// String for Equilibration Time
            /// "PressureEquilibrationTime"
            /// </summary>
            public const string PressureEquilibrationTime = "PressureEquilibrationTime";

            /// <summary>
            /// String for Vent flow (cool on Column, EDT, Gerstel Cold injector
            /// "VentFlow"
            /// </summary>
            public const string VentFlow = "VentFlow";

            /// <summary>
            /// String for Vent Pressure (PTV)
            /// "VentPressure"
            /// </summary>
            public const string VentPressure = "VentPressure";

            /// <summary>
            /// String for Vent End Time (Cold Inlet, GC 7890) an optional parameter added
            /// in order to resetvent flow
            /// "VentEndTime"
            /// </summary>
            public const string VentEndTime = "VentEndTime";

            /// <summary>
            /// String for Editable Sampling end SplitSplitless, multimode
            /// "SamplingEnd"
            /// </summary>
            public const string SamplingEnd = "SamplingEnd";

            /// <summary>
            /// String for the Tracking ENUM
            /// "Mode" - the string will be completed by and element of the TrackingType Enum type
            /// </summary>
            public const string Mode = "Mode";

            /// <summary>
            /// String for the temperature control UI element
            /// "TempCtrl"
            /// </summary>
            public const string TempCtrl = "TempCtrl";

            /// <summary>
            /// String for the temperature UI element
            /// "Temperature.Nominal"
            /// </summary>
            public const string Temperature = "Temperature.Nominal";

            /// <summary>
            /// String for the purge control UI element
            /// "PurgeCtrl""
            /// </summary>
            public const string PurgeCtrl = "PurgeCtrl";

            /// <summary>
            /// String for Gas saver
            /// </summary>
            public const string GasSaverCtrl = "GasSaver";

            /// <summary>
            /// String for Gas saver time
            /// </summary>
            public const string GasSaverTime = "GasSaverTime";

            /// <summary>
            /// String for Gas saver flow
            /// </summary>
            public const string GasSaverFlow = "GasSaverFlow";

            /// <summary>
            /// String for specific GC7890 Parameter
            /// </summary>
            public const string SeptumPurgeCtrl = "SeptumPurgeCtrl";

            /// <summary>
            /// String for specific GC7890 Parameter
            /// </summary>
            public const string SeptumPurgeFlow = "SeptumPurgeFlow";

            /// <summary>
            /// Mode of the gasControl for the seputm purge
            /// </summary>
            public const string SeptumPurgeMode = "SeptumPurgeMode";

            /// <summary>
            /// Inlet Typ
            /// </summary>
            public const string Type = "Type";

            /// <summary>
            /// Gas Type
            /// </summary>
            public const string GasType = "GasType";

            /// <summary>
            /// EPC pressure ctrl is installed
            /// </summary>
            public const string EpcInstalled = "EPCInstalled";
        }

        #endregion

        #region Members

        /// <summary>
        /// A numeric property ( gass type)
        /// </summary>
        private INumericProperty m_NumProp;

        /// <summary>
        /// A dictionary with the possible Gas types
        /// </summary>
        private Dictionary<int, string> m_GasTypes;

        /// <summary>
        /// List of "connected" Columns ( Columns "behind the inlet"
        /// </summary>
        private IList<IGcPage> m_ConnectedColumns;

        /// <summary>
        /// The connected injector
        /// </summary>
        private InjectorPage m_ConnectedInjector;

        /// <summary>
        /// The String for the Gas type ( maybe localized)
        /// </summary>
        private string m_GasTypeDescription;

        /// <summary>
        /// The connected injector description
        /// </summary>
        private string m_ConnectedInjectorDescription;

        /// <summary>
        /// Inlet Type for the Page Layuot  (can be the  "real" type or generic Type
        /// due to 68 working around
        /// </summary>
        private InletType m_InletTypeForPageLayout;

        /// <summary>
        /// The inlet type which is used for supporting the GC readback.
        /// It keeps the real value ( in contrast to "m_InletTypeForPageLayout")
        /// </summary>
        private InletType m_InletTypeForSupportRampEvaluation;

        /// <summary>
        /// Plug-In
        /// </summary>
        private readonly PlugIn m_PlugIn;

        /// <summary>
        /// Inlet device (prototype)
        /// </summary>
        private readonly IDevice m_Inlet;

        /// <summary>
        /// Movable page Relevant for Settings only
        /// </summary>
        private IPage m_Page;

        /// <summary>
        /// Gradient Description ( structure, properties)
        /// </summary>
        private readonly GcRampDescription m_GradientDescription;

        /// <summary>
        /// Editor Component (when initialized in Settings)
        /// </summary>
        private IEditorComponent m_EditorComponent;

        /// <summary>
        /// The sub pages of the inlet -> a "GradientPage "
        /// </summary>
        private List<IGcPage> m_SubPages;

        /// <summary>
        /// The gradient sub page
        /// </summary>
        private readonly GradientPage m_GradientPage;

        /// <summary>
        /// The editmethod object
        /// </summary>
        private IEditMethod m_EditMethod;

        /// <summary>
        /// This page will be invisble when editing Methods and the
        /// Page contents are empty ( controls are hidden due to insufficient non-Edit mode capabilities)
        /// </summary>
        private bool m_MakePageInvisible;

        /// <summary>
        /// Track time Parameter for the "tracking control"
        /// </summary>
        private const int TrackOvenOn = 1;

        /// <summary>
        /// Track time Parameter for the "tracking control"
        /// </summary>
        private const int TrackOvenOff = 0;

        #endregion

        #region Constructor/Descructor

        /// <summary>
        /// Constructor
        /// </summary>
        internal MasterInletPage()
        {
            // Only the designer layout is built. No inlet controls are created, and the readonly
            // fields stay null.
            this.InitializeComponent();
        }

        /// <summary>
        /// Internal use
        /// </summary>
        /// <param name="inlet">device"prototype"</param>
        /// <param name="type">Inlet typ</param>
        /// <param name="plugIn">PlugIn</param>
        internal MasterInletPage(IDevice inlet, InletType type, PlugIn plugIn)
        {
            this.InitializeComponent();
            this.m_PlugIn = plugIn;
            this.m_Inlet = inlet;
            this.m_InletTypeForSupportRampEvaluation = type;
            this.m_InletTypeForPageLayout = type;
            // This must run before anything reads m_InletTypeForPageLayout, which includes the
            // CoolOnColumn test below and CreateControls. On a 6890 it can replace the type passed
            // in.
            this.Do6890WorkAround();
            this.CheckIsEpcInstalled();
            // The sub page list exists before the gradient page is added, so later AddSubPages
            // calls append after it.
            this.m_SubPages = new List<IGcPage>();
            if (this.m_Inlet != null)
            {
                IStruct gradientStruct = GcPageHelper.GetGradientStruct(this.m_Inlet);

                // Only a CoolOnColumn inlet with a Mode child gets the Reference (track oven)
                // mode, which writes TrackOvenOn or TrackOvenOff. Other inlets with a gradient
                // struct get the same list without tracking. Without a gradient struct no
                // description is built and no gradient page exists.
                if (this.m_InletTypeForPageLayout == InletType.CoolOnColumn &&
                    gradientStruct != null && this.m_Inlet.Child(InletProperties.Mode) != null)
                {
                    this.m_GradientDescription = new GcRampDescription(
                        inlet, "Temperature", InletProperties.TempCtrl, InletProperties.Temperature, InletProperties.Mode);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Constant,
                        Resources.Text_ConstantTemperature);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Segment,
                        Resources.Text_RampedTemperature);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Reference,
                        Resources.Text_TrackOven,
                        TrackOvenOn,
                        TrackOvenOff);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Disabled,
                        Resources.Text_Disabled);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Installed,
                        Resources.Text_UseCurrentSettings);
                }
                else if (gradientStruct != null)
                {
                    this.m_GradientDescription = new GcRampDescription(
                        inlet, "Temperature", InletProperties.TempCtrl, InletProperties.Temperature);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Constant,
                        Resources.Text_ConstantTemperature);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Segment,
                        Resources.Text_RampedTemperature);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Disabled,
                        Resources.Text_Disabled);
                    this.m_GradientDescription.AddSupportedRampMode(
                        RampTypes.Installed,
                        Resources.Text_UseCurrentSettings);
                }
            }

            // When a gradient page exists it is the first sub page. CreateCommonInletControls then
            // skips the plain temperature control, so temperature is edited only through this
            // page.
            if (this.m_GradientDescription != null)
            {
                this.m_GradientPage = new GradientPage(this.m_Inlet, this.m_GradientDescription, false);
                this.m_SubPages.Add(this.m_GradientPage);
            }

            this.CreateControls();
        }

        /// <summary>
        /// Dispose -- only implemented for the sake of code analysis
        /// </summary>
        /// <param name="disposing">True if we call from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Events

        /// <summary>
        /// Enable or Disable the Page
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Change event arguments</param>
        private void checkBoUseInlet_CheckedChanged(object sender, EventArgs e)
        {
            this.ActivateDeactivatePage(this.checkBoUseInlet.CheckState == CheckState.Checked);
        }

        /// <summary>
        /// Enter the page: hide the checkbox for decativation
        /// display the "right" information
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Always null</param>
        private void PageEnterEvent(object sender, PageEnterArgs e)
        {
            // In the settings wizard the use-inlet checkbox is removed from the info panel.
            // Elsewhere the page is switched on only when the method holds steps for this inlet
            // device.
            if (this.m_EditMethod.Mode == EditMode.SettingsWizard)
            {
                this.m_FlowLayoutPanelInletInfo.Controls.Remove(this.checkBoUseInlet);
            }
            else
            {
                this.ActivateDeactivatePage(AdvancedControlsHelper.CheckMethodForSymbolStepsOfDevice(this.m_Inlet, this.m_Page.Component.EditMethod));
            }

            // The injector lookup repeats on every page entry, so the label follows the selection
            // at that moment.
            this.DisplayConnectedInjectorName();
        }

        #endregion

        #region Control Creation

        /// <summary>
        /// Create all controls needed
        /// </summary>
        private void CreateControls()
        {
            // The flag is reset before the panels are filled and re-evaluated at the end.
            this.m_MakePageInvisible = false;
            this.CreateInletSpecificControls();
            this.CreateCommonInletControls();
            this.GenerateNewTabOrder();
            AdvancedControlsLayoutManager layoutManager = new AdvancedControlsLayoutManager();
            layoutManager.AlignControlsAccordingToLabels(this.m_UpperFlowLayoutPanel);
            layoutManager.AlignControlsAccordingToLabels(this.m_LowerFlowLayoutPanel);

            // if not control was added to the "lower" (right hand) flow layout panel and there is no 
            // control at all in the "upper" flow layout panel then we can make the page invisible
            if (this.m_LowerFlowLayoutPanel.Controls.Count == 0 && this.m_UpperFlowLayoutPanel.Controls.Count <= 1
                && (this.m_InletTypeForPageLayout != InletType.Multimode)
                && ((this.m_InletTypeForPageLayout != InletType.Pcm7890)))
            {
                // Initialize and ShowPageInWizard read this flag. In Settings mode Initialize
                // keeps the page enabled regardless.
                this.m_MakePageInvisible = true;
            }
        }

        /// <summary>
        /// Create Inlet Type (editor) specific controls
        /// </summary>
        private void CreateInletSpecificControls()
        {
            Control newControl;

            // On a 6890, Do6890WorkAround leaves only CoolOnColumn, SplitSplitless,
            // ProgrammableTemperatureVaporizer, VolatilesInterface or Generic as layout types
            // here.
            switch (this.m_InletTypeForPageLayout)
            {
                case InletType.CoolOnColumn:
                    newControl = new CoolOnColumnPage(this.m_Inlet);
                    break;
                case InletType.SplitSplitless:
                    newControl = new SplitSplitlessPage(this.m_Inlet);
                    break;
                case InletType.VolatilesInterface:
                // On a 6890 the volatiles interface reuses the cool-on-column page.
                if (this.m_PlugIn.Is6890)
                {
                    newControl = new CoolOnColumnPage(this.m_Inlet);
                }
                else
                {
                    newControl = new VolatileInletPage(this.m_Inlet);
                }

                break;                
            case InletType.ProgrammableTemperatureVaporizer:
                    newControl = new PtvInletPage(this.m_Inlet);
                    break;
                case InletType.Multimode:
                    newControl = new MultimodeInletPage(this.m_Inlet);
                    break;
                case InletType.Pcm7890:
                    newControl = new PcmInletPage(this.m_Inlet);
                    break;
                // These cases produce the same page as the default branch.
                case InletType.Generic:
                case InletType.PurgedPacked:
                case InletType.Aci:
                case InletType.Pcm:
                    newControl = new DefaultInletPage(this.m_Inlet);
                    break;
                default:
                    newControl = new DefaultInletPage(this.m_Inlet);
                    break;
            }

            this.m_UpperFlowLayoutPanel.Controls.Add(newControl);
        }

        /// <summary>
        /// Create common controls which are the same for all  inlets
        /// </summary>
        private void CreateCommonInletControls()
        {
            // Multimode gets none of the common controls, which leaves its lower panel empty.
            if (this.m_InletTypeForPageLayout != InletType.Multimode)
            {
                // Only SplitSplitless gets the septum purge control with the standard/switched
                // mode choice. All other types get the plain control.
                if (this.m_InletTypeForPageLayout == InletType.SplitSplitless)
                {
                    this.CreateSeptumPurgeCtrlWithModeOption();
                }
                else
                {
                    this.CreateSeptumPurgeCtrl();
                }

                if (this.m_GradientPage == null)
                {
                    this.CreateTemperatureCtrl();
                }

                this.CreateGasSaverCtrl();
            }
        }

        /// <summary>
        /// Creates an control for the Septum Purge control
        /// </summary>
        private void CreateSeptumPurgeCtrl()
        {
            ControlledPropertyControl control = AdvancedControlFactory.CreateControlledPropertyControl(
                            this.m_Inlet,
                            InletProperties.SeptumPurgeCtrl,
                            InletProperties.SeptumPurgeFlow,
                            this.GetResourceString(InletProperties.SeptumPurgeCtrl),
                            this.GetResourceString(InletProperties.SeptumPurgeFlow));
            // A null result from the factory adds nothing, so the lower panel holds only the
            // controls actually produced.
            if (control != null)
            {
                control.Name = InletProperties.SeptumPurgeCtrl;
                
                this.m_LowerFlowLayoutPanel.Controls.Add(control);
            }
        }

        /// <summary>
        /// Create controls for temperature
        /// </summary>
        private void CreateTemperatureCtrl()
        {
            ControlledPropertyControl control = AdvancedControlFactory.CreateControlledPropertyControl(
                                        this.m_Inlet,
                                        InletProperties.TempCtrl,
                                        InletProperties.Temperature,
                                        this.GetResourceString(InletProperties.TempCtrl),
                                        this.GetResourceString(InletProperties.Temperature.Replace(".", string.Empty)));

            if (control != null)
            {
                control.Name = InletProperties.TempCtrl;
                this.m_LowerFlowLayoutPanel.Controls.Add(control);
            }
        }

        /// <summary>
        /// Creates an control for the Septum Purge control
        /// </summary>
        private void CreateSeptumPurgeCtrlWithModeOption()
        {
            ControlledPropertyControl mainControl = AdvancedControlFactory.CreateControlledPropertyControl(
                this.m_Inlet,
                InletProperties.SeptumPurgeCtrl,
                InletProperties.SeptumPurgeFlow,
                this.GetResourceString(InletProperties.SeptumPurgeCtrl),
                this.GetResourceString(InletProperties.SeptumPurgeFlow));
            if (mainControl != null)
            {
                mainControl.Name = InletProperties.SeptumPurgeCtrl;
                var radioButtonControl =
                    AdvancedControlFactory.CreateRadioButtonPropertyWithLabelControl(
                        this.m_Inlet,
                        InletProperties.SeptumPurgeMode,
                        this.GetResourceString(InletProperties.SeptumPurgeMode),
                        InletLabels.PurgeModeStandard,
                        InletLabels.PurgeModeSwichted,
                        false);
                // Without the radio button control, the septum purge control is still added, only
                // without a mode choice.
                if (radioButtonControl != null)
                {
                    // The range for the controlled the first button gives the
                    // value 0 for the symbol; the second gives the value 1
                    radioButtonControl.DefineRelationBetweenRadioButtonsAndPropertyValues(new double[] { 0, 1 });
                    mainControl.InsertControl(radioButtonControl, 1);
                }

                this.m_LowerFlowLayoutPanel.Controls.Add(mainControl);
            }
        }

        /// <summary>
        /// Creates an control for the gas saver control
        /// </summary>
        private void CreateGasSaverCtrl()
        {
            ControlledPropertyControl control = AdvancedControlFactory.CreateControlledPropertyControl(
                                            this.m_Inlet,
                                            InletProperties.GasSaverCtrl,
                                            InletProperties.GasSaverTime,
                                            this.GetResourceString(InletProperties.GasSaverCtrl),
                                            this.GetResourceString(InletProperties.GasSaverTime));
            if (control != null)
            {
                control.Name = InletProperties.GasSaverCtrl;
                // The flow control is created only when the gas saver control exists. It is
                // attached to that control rather than to the panel.
                SimpleNumericPropertyControl flowControl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(
                                                        this.m_Inlet,
                                                        InletProperties.GasSaverFlow,
                                                        this.GetResourceString(InletProperties.GasSaverFlow));
                if (flowControl != null)
                {
                    flowControl.Name = InletProperties.GasSaverFlow;
                    control.AddControl(flowControl);
                }

                this.m_LowerFlowLayoutPanel.Controls.Add(control);
            }
        }

        /// <summary>
        /// Display the connected Injector Name
        /// </summary>
        private void DisplayConnectedInjectorName()
        {
            this.GetConncetedInjector();
            // The label starts as unknown. It is replaced first by a selected injector page on the
            // same side, and failing that by the plug-in's selected injector when its GC side
            // attribute equals this inlet's.
            this.m_ConnectedInjectorDescription = this.laActiveInjector.Text = Resources.LaUnknown;
            if (this.m_ConnectedInjector != null && this.m_ConnectedInjector.IsInjectorSelected)
            {
                this.m_ConnectedInjectorDescription = this.laActiveInjector.Text = this.m_ConnectedInjector.DeviceName;
            }
            else if (this.m_PlugIn != null)
            {
                IInjectorDevice activeInjector = this.m_PlugIn.GetSelectedInjector();
                if (activeInjector != null && activeInjector.Symbol != null)
                {
                    int? injectorGcSide = GcPageHelper.GetGcSideAttributeValue(activeInjector.Symbol);
                    // C# compares nullable ints so that null equals null. The explicit null check
                    // keeps an injector without a GC side attribute from matching an inlet that
                    // also has none.
                    if (injectorGcSide != null && injectorGcSide == GcPageHelper.GetGcSideAttributeValue(this.m_Inlet))
                    {
                        this.m_ConnectedInjectorDescription = this.laActiveInjector.Text = activeInjector.Symbol.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Due too '?!' weird W9X behavior (control.Controls.Add(newControl - will not work - control.Controls.Clear will not work)
        /// we create a new tab order manually
        /// </summary>
        private void GenerateNewTabOrder()
        {
            if (this.m_FlowLayoutPanel == null)
            {
                return;
            }

            // m_FlowLayoutPanel holds only the upper and lower panels, so they get tab indices 0
            // and 1 in insertion order.
            for (int index = 0; index < this.m_FlowLayoutPanel.Controls.Count; index++)
            {
                this.m_FlowLayoutPanel.Controls[index].TabIndex = index;
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Activate / Deactivate the Page
        /// </summary>
        /// <param name="state">true = activate</param>
        private void ActivateDeactivatePage(bool state)
        {
            // m_EditorComponent and m_EditMethod are set only in Initialize, so this must not run
            // before Initialize.
            this.m_FlowLayoutPanel.Enabled = state;
            this.m_EditorComponent.Enabled = state;
            // Setting Checked raises CheckedChanged only when the value changes, and the handler
            // calls back here with the same state. The second pass finds Checked already equal, so
            // the recursion stops after one level.
            this.checkBoUseInlet.Checked = state;
            if (!state)
            {
                // When the page is off, the labels are blanked. When it is on, they are restored
                // from the descriptions stored by Initialize and DisplayConnectedInjectorName, not
                // re-queried.
                this.laActiveInjector.Text = string.Empty;
                this.laGas.Text = string.Empty;
            }
            else
            {
                this.laGas.Text = this.m_GasTypeDescription;
                this.laActiveInjector.Text = this.m_ConnectedInjectorDescription;
            }

            if (this.m_SubPages != null)
            {
                // Sub pages, including the gradient page, follow the same enabled state.
                this.m_SubPages.ForEach(elem => elem.PageEnabled = state);
            }

            // The hosting page itself is toggled only in the settings wizard. In other modes only
            // its contents are enabled or disabled.
            if (this.m_EditMethod.Mode == EditMode.SettingsWizard)
            {
                this.m_Page.Enabled = state;
            }
        }

        /// <summary>
        /// Get the connected injector which controlls the same side of the device drawer
        /// </summary>
        private void GetConncetedInjector()
        {
            ICollection<IGcPage> pages = this.m_PlugIn.GetPages<InjectorPage>();
            if (pages == null)
            {
                return;
            }

            foreach (var page in pages)
            {
                // The null check stops a page without a side from matching a side-less inlet,
                // since null == null holds for int?. The first page on the same side wins and the
                // search ends.
                if (page.GcSide != null && page.GcSide == this.GcSide)
                {
                    this.m_ConnectedInjector = page as InjectorPage;
                    return;
                }
            }
        }

        /// <summary>
        /// Gradient Page
        /// </summary>
        internal GradientPage GradientPage
        {
            get { return this.m_GradientPage; }
        }

        /// <summary>
        /// Inlet Type
        /// </summary>
        internal InletType InletType
        {
            // This returns the ramp-evaluation type. On a 6890 it can differ from the layout type,
            // for example Aci while the layout uses Generic.
            get { return this.m_InletTypeForSupportRampEvaluation; }
        }

        #endregion

        #region IInletPage Members

        /// <summary>
        /// Initialize page
        /// </summary>
        /// <param name="page">Page</param>
        /// <param name="editMethod">EditMethod object</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            try
            {
                this.m_Page = page;
                this.m_Page.Component.PageEnterEvent += this.PageEnterEvent;
                this.m_EditorComponent = page.Component;
                this.m_EditMethod = editMethod;

                this.DisplayConnectedInjectorName();

                // The gas label is set only when a numeric GasType property exists. Otherwise
                // m_GasTypeDescription stays null, and activating the page later writes that null
                // into the gas label.
                this.m_NumProp = this.m_Inlet.Child(InletProperties.GasType) as INumericProperty;
                if (this.m_NumProp != null)
                {
                    this.m_GasTypes = AdvancedControlsHelper.FillDictionaryWithLegalValues(this.m_Inlet, InletProperties.GasType);
                    // An unset gas type value makes the (int) cast throw. The exception lands in
                    // the catch below, which disables the page. A fractional value is truncated,
                    // so 2.7 looks up key 2.
                    if (this.m_GasTypes.ContainsKey((int)this.m_NumProp.Value))
                    {
                        this.m_GasTypeDescription = this.m_GasTypes[(int)this.m_NumProp.Value];
                    }
                    else
                    {
                        this.m_GasTypeDescription = Resources.LaUnknown;
                    }

                    this.laGas.Text = this.m_GasTypeDescription;
                }

                // The page is hidden only when its contents are empty and the mode is not
                // Settings. Visible always follows Enabled.
                this.m_Page.Enabled = !this.m_MakePageInvisible || (this.m_EditMethod.Mode == EditMode.Settings);
                this.m_Page.Visible = this.m_Page.Enabled;
            }
            catch (Exception e1)
            {
                // Failures are only traced; they do not propagate. The page is then disabled
                // instead of shown half-initialized.
                System.Diagnostics.Trace.WriteLine(e1.Message + Environment.NewLine + e1.StackTrace);
                if (page != null)
                {
                    page.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Get the device
        /// </summary>
        public string DeviceName
        {
            get
            {
                // Without an inlet the name is empty rather than null.
                return this.m_Inlet == null ? string.Empty : this.m_Inlet.Name;
            }
        }

        /// <summary>
        /// Get Gc Side
        /// </summary>
        public int? GcSide
        {
            get
            {
                // Without a GC side attribute this is null, and the side comparisons in this page
                // then match nothing.
                return GcPageHelper.GetGcSideAttributeValue(this.m_Inlet);
            }
        }

        /// <summary>
        /// Set the value whether the page should be displayed in Wizards or not
        /// The check is checked before. Overridden when the checkbox for dis- / enable
        /// a page is un-checked
        /// </summary>
        public bool ShowPageInWizard
        {
            set
            {
                this.ActivateDeactivatePage(value);
                if (this.m_Page != null)
                {
                    // This runs after ActivateDeactivatePage and overrides its page state. A page
                    // flagged invisible stays hidden even when value is true.
                    this.m_Page.Enabled = value && !this.m_MakePageInvisible;
                    this.m_Page.Visible = this.m_Page.Enabled;
                }

                if (this.m_SubPages != null)
                {
                    // Sub pages receive the wizard visibility directly. They do not get this
                    // page's invisibility override.
                    this.m_SubPages.ForEach(elem => elem.ShowPageInWizard = value);
                }
            }
        }

        /// <summary>
        /// Return the inlet device prototype
        /// </summary>
        public IDevice Device
        {
            get { return this.m_Inlet; }
        }

        #endregion

        #region IGcPage

        /// <summary>
        /// Gets the connected columns
        /// </summary>
        public IList<IGcPage> ConnectedColumns
        {
            get { return this.m_ConnectedColumns; }
        }

        /// <summary>
        /// Add a connected column
        /// </summary>
        /// <param name="connectedColumn">Connected column</param>
        public void AddConnectedColumn(IGcPage connectedColumn)
        {
            if (connectedColumn == null)
            {
                return;
            }

            // The list is created on the first add, so ConnectedColumns returns null until a
            // column is added. Null and duplicate columns are ignored.
            if (this.m_ConnectedColumns == null)
            {
                this.m_ConnectedColumns = new List<IGcPage>();
            }

            if (this.m_ConnectedColumns.Contains(connectedColumn))
            {
                return;
            }

            this.m_ConnectedColumns.Add(connectedColumn);
        }

        /// <summary>
        /// Returns whether the EPC is installed
        /// </summary>
        public bool IsEpcInstalled
        {
            // This is re-evaluated on every read rather than cached.
            get { return this.CheckIsEpcInstalled(); }
        }

        /// <summary>
        /// Returns true if the page has a gradient description
        /// </summary>
        public bool HasGradientSupport
        {
            get
            {
                return this.m_GradientDescription != null;
            }
        }

        /// <summary>
        /// Enables / Disables the page (GcSettingsPage does not implement it)
        /// </summary>
        public bool PageEnabled
        {
            set { this.ActivateDeactivatePage(value); }
        }

        #endregion IGcPage

        #region ISupportGcSubPages Members

        /// <summary>
        /// Add a gc sub page to the list
        /// </summary>
        /// <param name="subPage">A gc column page</param>
        public void AddSubPages(IGcPage subPage)
        {
            if (this.m_SubPages == null)
            {
                this.m_SubPages = new List<IGcPage>();
            }

            // Duplicate sub pages are ignored, so the gradient page added by the constructor is
            // not listed twice.
            if (!this.m_SubPages.Contains(subPage))
            {
                this.m_SubPages.Add(subPage);
            }
        }

        /// <summary>
        /// Returns the GC sub pages
        /// </summary>
        public IList<IGcPage> SubPages
        {
            get { return this.m_SubPages; }
        }

        #endregion ISupportGcSubPages Members

        /// <summary>
        /// Check whether the EPC is installed
        /// </summary>
        /// <returns>True if present</returns>
        private bool CheckIsEpcInstalled()
        {
            if (this.m_Inlet == null)
            {
                return false;
            }

            bool retVal = false;
            try
            {
                var prop = this.m_Inlet.Child(InletProperties.EpcInstalled) as INumericProperty;
                if (prop == null)
                {
                    // Without an EPCInstalled property, a writeable FlowCtrl or, failing that, a
                    // writeable PressCtrl counts as installed. Read-only or absent controls give
                    // false.
                    prop = this.m_Inlet.Child("FlowCtrl") as INumericProperty;
                    if (prop != null && prop.Writeable)
                    {
                        retVal = true;
                    }
                    else
                    {
                        prop = this.m_Inlet.Child("PressCtrl") as INumericProperty;
                        if (prop != null && prop.Writeable)
                        {
                            retVal = true;
                        }
                    }
                }
                else
                {
                    // With an EPCInstalled property its value decides, taking anything above 0.5
                    // as installed. For example, 1 gives true, while 0 or an unset value gives
                    // false.
                    retVal = prop.Value.HasValue && prop.Value.Value > 0.5;
                }
            }
            catch (Exception)
            {
                // Any exception while reading the properties reports EPC as not installed.
                retVal = false;
            }

            return retVal;
        }

        #region Helper

        /// <summary>
        /// /Returns the DDK string for the given name
        /// </summary>
        /// <param name="itemName">The name</param>
        /// <returns>The resource string</returns>
        private string GetResourceString(string itemName)
        {
            // ResourceManager.GetString returns null for a missing key, so a label without a
            // resource entry comes out null.
            return InletLabels.ResourceManager.GetString(itemName);
        }

        #endregion

        #region 6890 Work Around

        /// <summary>
        /// Due to the fact that all inlets are devices of the same kind, the inlet type id respectively inlet
        /// is saved in the type id property as a legal value; here we evaluate the inlet type  and set m_InletTypeForSupportRampEvaluation according to
        /// the name fo the property
        /// </summary>
        private void Do6890WorkAround()
        {
            // Do this WA only for the 6890; for the 7890 work around is not necessary
            if (this.m_PlugIn == null || !this.m_PlugIn.Is6890)
            {
                return;
            }

            var prop = this.m_Inlet.Child("TypeId") as INumericProperty;
            if (prop == null || !prop.Value.HasValue)
            {
                return;
            }

            // Both types are reset to Generic before any name is matched. A TypeId without
            // discrete values therefore still ends up Generic for layout and ramp evaluation.
            this.m_InletTypeForPageLayout = InletType.Generic;
            this.m_InletTypeForSupportRampEvaluation = InletType.Generic;
            //// Due to the fact that other inlets are not in the wizard we do not need to support them 
            //// 1. pro mision (these are well known inlets and we should support them here
            IDiscreteValueCollection<double> values = prop.DataType.DiscreteValues;
            if (values != null)
            {
                // Only the name of the first discrete value of TypeId is compared, ignoring case,
                // with the InletType enum names. A name matching none of them leaves both types
                // Generic.
                string value = values.ElementAt(0).Name;
                if (string.Equals(InletType.CoolOnColumn.ToString(), value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_InletTypeForPageLayout = InletType.CoolOnColumn;
                    this.m_InletTypeForSupportRampEvaluation = InletType.CoolOnColumn;
                    return;
                }

                if (string.Equals(InletType.SplitSplitless.ToString(), value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_InletTypeForPageLayout = InletType.SplitSplitless;
                    this.m_InletTypeForSupportRampEvaluation = InletType.SplitSplitless;
                    return;
                }

                if (string.Equals(
                        InletType.ProgrammableTemperatureVaporizer.ToString(), value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_InletTypeForPageLayout = InletType.ProgrammableTemperatureVaporizer;
                    this.m_InletTypeForSupportRampEvaluation = InletType.ProgrammableTemperatureVaporizer;
                    return;
                }

                if (string.Equals(InletType.VolatilesInterface.ToString(), value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_InletTypeForPageLayout = InletType.VolatilesInterface;
                    this.m_InletTypeForSupportRampEvaluation = InletType.VolatilesInterface;
                    return;
                }
                
                //// 2. well they are installed so deal with them
                if (string.Equals(InletType.Aci.ToString(), value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_InletTypeForSupportRampEvaluation = InletType.Aci;
                    return;
                }

                if (string.Equals(InletType.PurgedPacked.ToString(), value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_InletTypeForSupportRampEvaluation = InletType.PurgedPacked;
                    return;
                }

                if (string.Equals(InletType.Pcm.ToString(), value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_InletTypeForSupportRampEvaluation = InletType.Pcm;
                    return;
                }
            }
        }

        #endregion 6890 Work Around
    }
}
