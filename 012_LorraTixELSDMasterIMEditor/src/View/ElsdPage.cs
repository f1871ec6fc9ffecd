/*
 * Builds an instrument-method editor page for one detector symbol and keeps the edited method in
 * step with what the page shows. Initialize stores the page, method and symbol, subscribes to the
 * page lifecycle events, registers the detector and its channels with data acquisition, and then
 * adjusts the visible controls to the ModelNo property. While in a wizard, leaving the page adds
 * or removes an Autozero command step to match the first channel editor. Finishing the wizard
 * moves the temperature steps into the Detection stage. Every handler reads fields that only
 * Initialize sets, so Initialize must run before any event is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace LorraTix.ELSD.Master.IMEditor.View
{
    public class ElsdPage : UserControl, IInitPage
    {
        #region- Private Member Variables  -

        /// <summary>
        /// The page's editor component, set in Initialize; it supplies the detector symbol and the
        /// system component used for registration.
        /// </summary>
        private IEditorComponent _editorComponent;
        private IEditMethod _editMethod;
        private IPage _page;
        /// <summary>
        /// Detector symbol whose children are searched by name for channels, commands and
        /// temperature properties.
        /// </summary>
        private ISymbol _symbol;

        /// <summary>
        /// Set once in the constructor; only CreateChannelDescriptions uses it.
        /// </summary>
        private readonly IEditorPlugIn _mEditorPlugIn;
        /// <summary>
        /// Set by GetChannels; its Selected flag drives whether the page is enabled and whether
        /// wizard finish changes the method.
        /// </summary>
        private IDetector _detector;

        /// <summary>
        /// Set by CheckDetectorType: true only when a ModelNo property exists and its value is not
        /// "2300" ignoring case. If ModelNo is missing it stays false, so the exhaust tube step is
        /// still handled.
        /// </summary>
        private bool isOneThousandThreeHundred = false;
        #endregion

        #region- CTor  ---
        
        #region- ElsdPage -
        /// <summary>
        /// This is the Page's Constructor.
        /// </summary>
        /// <remarks></remarks>
        public ElsdPage(IEditorPlugIn plugIn)
        {
            InitializeComponent();
            // Kept for CreateChannelDescriptions, which runs later during Initialize.
            _mEditorPlugIn = plugIn;
        }
        #endregion
        #endregion
        /// <summary>
        /// Lazy iterator: a description is created for each symbol only when the sequence is
        /// enumerated, which here happens inside AddRange in GetChannels.
        /// </summary>
        private IEnumerable<IChannelDescription> CreateChannelDescriptions(IEnumerable<ISymbol> channels)
        {
            foreach (ISymbol symbol in channels)
                yield return _mEditorPlugIn.System.DataAcquisition.CreateChannelDescription(symbol);
        }

        /// <summary>
        /// Returns the Unit children that have a StringProperty named SignalChannel.
        /// FindDiagnosticChannels applies the opposite test, so each Unit child falls into exactly
        /// one of the two lists.
        /// </summary>
        public static List<ISymbol> FindSignalChannels(ISymbol elsdSymbol)
        {
            IEnumerable<ISymbol> xx = elsdSymbol.ChildrenOfType(SymbolType.Unit);
            List<ISymbol> signalChannels = new List<ISymbol>();
            foreach (ISymbol item in xx)
            {
                if (IsSignalChannel(item))
                    signalChannels.Add(item);
            }

            return signalChannels;
        }

        /// <summary>
        /// Besides building the descriptions, this adds the detector symbol to the data acquisition
        /// detectors and subscribes to its selection changes, so Initialize calls it only once.
        /// </summary>
        private List<IChannelDescription> GetChannels()
        {
            List<IChannelDescription> channelDescriptions = new List<IChannelDescription>();
            var detector = FindSignalChannels(_symbol);
            // The returned detector object is kept so the handler and OnWizardFinish can read its
            // Selected flag.
            _detector = _editorComponent.SystemComponent.DataAcquisition.Detectors.Add(_symbol);
            _detector.SelectedChanged += OnDetectorSelectedChanged;
            channelDescriptions.AddRange(CreateChannelDescriptions(detector));
            return channelDescriptions;
        }
        /// <summary>
        /// Mirrors the detector selection onto both the page and its component, so deselecting the
        /// detector greys out the page.
        /// </summary>
        private void OnDetectorSelectedChanged(object sender, EventArgs e)
        {
            _page.Enabled = _detector.Selected;
            _page.Component.SetEnabled(_detector.Selected, true);
        }

        #region- IInitPage Members -

        #region- Initialize -

        /// <summary>
        /// This method is overridden from IInitPage to initializes the Instance of the Page
        /// with the Page to be displayed in a Device View and an IEditMethod Instance,
        /// the data to be set or read.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="editMethod"></param>
        /// <remarks></remarks>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            
            _editorComponent = page.Component;
            _symbol = _editorComponent.Symbol;
            _editMethod = editMethod;
            _page = page;
            // These subscriptions are what connect the page to the method: page leave syncs
            // Autozero, validation checks temperatures, and wizard finish rearranges steps.
            _page.Component.DeviceViewSessionEnterEvent += OnDeviceViewSessionEnter;
            _page.Component.PageEnterEvent += OnPageEnter;
            _page.Component.PageLeaveEvent += OnPageLeave;
            _page.Component.PageValidationEvent += OnPageValidation;
            _page.Component.WizardFinishEvent += OnWizardFinish;
            // Must run before signalChannelControl.Init, which needs the channel descriptions and
            // the registered detector.
            List<IChannelDescription> channelDescriptions = GetChannels();
            ((IPageHelpSupport)page).TopicId = (HelpTopicId)35300100;
            signalChannelControl.AcquisitionOnEnabled = true;
            signalChannelControl.AcquisitionTimesVisible = true;
            // An empty column list is passed, so the grid gets no extra columns beyond its
            // defaults.
            signalChannelControl.Init(_editorComponent, channelDescriptions,
                                      new List<ChannelGridColumnInfo>() { });
            // Unit children without a SignalChannel property are added as channels on their own,
            // outside the grid.
            this.RegisterDiagnosticChannels();
            // Ties the enabled state of the pressure lower limit text box to the PressureControl
            // check box's controller.
            new EnableController(_editorComponent, cbPressureLowerLimit.Controller).ControlledItems.Add(
                                this.tbPressureLowerLimit);
            // Runs last so the visibility changes apply after the grid and controllers are set up.
            CheckDetectorType();
            
        }

        private void OnDeviceViewSessionEnter(object sender, SessionEventArgs e)
        {

        }

        /// <summary>
        /// In wizard context the page is forced enabled, whatever the detector's current selection
        /// is.
        /// </summary>
        private void OnPageEnter(object sender, PageEnterArgs e)
        {
            if (e.Context == PageEventContext.Wizard)
            {
                _page.Enabled = true;
                _page.Component.SetEnabled(true, true);
            }
        }

        /// <summary>
        /// Does nothing when the detector is not selected; in that case the selection handler stays
        /// subscribed.
        /// </summary>
        private void OnWizardFinish(object sender, EventArgs e)
        {
            if (_detector.Selected)
            {
                // ChannelsEditors[0] is the first signal channel editor in the grid. Its
                // activation decides whether an Autozero step is ensured.
                if (signalChannelControl.ChannelsEditors[0].Activated)
                {
                    InsertAutozeroCommand();
                }
                InsertDtOcEtTemp();
                _editorComponent.SystemComponent.InjectorSubsystem.ReadyForInjectDevices.Add(_symbol);
                // Unsubscribing after finish stops later selection changes from toggling the page.
                _detector.SelectedChanged -= OnDetectorSelectedChanged;
            }
        }

        /// <summary>
        /// Fails the page with the first message that ValidateTemperatureLimits reports; a passing
        /// check leaves the args untouched.
        /// </summary>
        private void OnPageValidation(object sender, PageValidationArgs e)
        {
            string errorMessage = string.Empty;
            if (!ValidateTemperatureLimits(ref errorMessage))
            {
                e.Fail(errorMessage);// The message to be displayed
            }
        }

        /// <summary>
        /// Compares each filled-in temperature to the maximum limit in the order spray chamber,
        /// drift tube, optical chamber, exhaust tube, and stops at the first one that is above it.
        /// Example: max 60, drift tube 70 returns false with the drift tube message; a value equal
        /// to 60 passes because the test is strictly greater. An empty maximum skips every check,
        /// and empty fields are ignored.
        /// </summary>
        private bool ValidateTemperatureLimits(ref string errorMessage)
        {
            if (!string.IsNullOrEmpty(MaxTempTextBox.Text))
            {
                // Values are read as decimals in the current culture, so "45.5" is compared as is.
                double maximumLimit = Convert.ToDouble(MaxTempTextBox.Text);
                if (!(string.IsNullOrEmpty(ScTempTextBox.Text)))
                {
                    if (Convert.ToDouble(ScTempTextBox.Text) > maximumLimit)
                    {
                        errorMessage = "Spray chamber temperature is set above the limit";
                        return false;
                    }
                }

                if (!(string.IsNullOrEmpty(DtTempTextBox.Text)))
                {
                    if (Convert.ToDouble(DtTempTextBox.Text) > maximumLimit)
                    {
                        errorMessage = "Drift tube temperature is set above the limit";
                        return false;
                    }
                }

                if (!(string.IsNullOrEmpty(OcTempTextBox.Text)))
                {
                    if (Convert.ToDouble(OcTempTextBox.Text) > maximumLimit)
                    {
                        errorMessage = "Optical Chamber temperature is set above the limit";
                        return false;
                    }
                }

                // The exhaust tube is only checked while its text box is visible, which
                // CheckDetectorType decides.
                if (EtTempTextBox.Visible && !(string.IsNullOrEmpty(EtTempTextBox.Text)))
                {
                    if (Convert.ToDouble(EtTempTextBox.Text) > maximumLimit)
                    {
                        errorMessage = "Exhaust tube temperature is set above the limit";
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Resets the flag first, then hides one group of controls depending on ModelNo. With
        /// "2300" the scale combo and label are hidden. With any other value the exhaust tube
        /// label, range and text box are hidden. With no ModelNo nothing is hidden.
        /// </summary>
        private void CheckDetectorType()
        {
            isOneThousandThreeHundred = false;
            var modelItem = _symbol.ChildrenOfType(SymbolType.StringProperty).
                                                  FirstOrDefault(i => i.Name == "ModelNo");
            if (modelItem != null)
            {
                var modelNumber = (IStringProperty)modelItem;
                if (!string.Equals(modelNumber.Value, "2300",
                     StringComparison.InvariantCultureIgnoreCase))
                {
                    EtLabel.Visible = false;
                    EtTempRangeLabel.Visible = false;
                    EtTempTextBox.Visible = false;
                    isOneThousandThreeHundred = true;
                }
                else
                {
                    ScaleCmbBox.Visible = false;
                    ScaleLabel.Visible = false;
                }
            }
        }


        /// <summary>
        /// Only in wizard context: keeps exactly one Autozero step when the first channel editor is
        /// activated and removes one otherwise, so moving back and forth through the wizard does
        /// not pile up steps.
        /// </summary>
        private void OnPageLeave(object sender, PageLeaveArgs e)
        {
            if (e.Context == PageEventContext.Wizard)
            {
                if (signalChannelControl.ChannelsEditors[0].Activated)
                {
                    InsertAutozeroCommand();
                }
                else
                {
                    RemoveAutozeroCommand();
                }
            }
        }

        /// <summary>
        /// Adds an Autozero step only when the method has none yet, so calls from both page leave
        /// and wizard finish leave a single step.
        /// </summary>
        private void InsertAutozeroCommand()
        {
            try
            {
                ISymbol autoZero = _symbol.ChildrenOfType(SymbolType.CommandProperty).FirstOrDefault(i =>
                                                          i.Name == "Autozero");

                List<ISymbolStep> autoZeroCommandSteps = RetrievestepsFromMethod(autoZero);
                ISymbolStep autoZeroSymbolStep;
                if (autoZeroCommandSteps.FirstOrDefault() == null)
                {
                    // Gets or creates the Initial stage time step at 0 seconds
                    // (TimeSpan.Zero.TotalSeconds is 0).
                    ITimeStep timeStep =
                        _editMethod.Stages.GetStage(SeparationMethodStage.Initial, true).TimeSteps.
                            GetOrCreateTimeStep(MethodTime.FromSeconds(TimeSpan.Zero.TotalSeconds));
                    autoZeroSymbolStep = _editMethod.CreateStep(autoZero, _page.Component) as ICommandStep;
                    // Inserting at index 0 makes Autozero the first step executed at that time.
                    timeStep.SymbolSteps.Insert(0, autoZeroSymbolStep);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Removes only the first Autozero step that RetrievestepsFromMethod finds; when none
        /// exists nothing changes.
        /// </summary>
        private void RemoveAutozeroCommand()
        {
            try
            {
                ISymbol autoZero = _symbol.ChildrenOfType(SymbolType.CommandProperty).
                                           FirstOrDefault(i => i.Name == "Autozero");
                ISymbolStep autoZeroCommandSteps = RetrievestepsFromMethod(autoZero).FirstOrDefault();

                if (autoZeroCommandSteps != null)
                {
                    autoZeroCommandSteps.Remove();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// For each temperature-related symbol, takes its first existing step, removes it from
        /// wherever it sits and appends it to the Detection stage time step at MethodTime.Initial.
        /// The order is maximum limit, spray chamber, drift tube, optical chamber, then exhaust
        /// tube. Symbols with no step in the method are skipped, not created.
        /// </summary>
        private void InsertDtOcEtTemp()
        {
            try
            {
                ISymbol maxLimit = _symbol.ChildrenOfType(SymbolType.NumericProperty).
                                           FirstOrDefault(i => i.Name == "TemperaturesMaximumLimit");
                ISymbolStep maxDomain = RetrievestepsFromMethod(maxLimit).FirstOrDefault();
                ITimeStep maxTimeStep = _editMethod.Stages.GetStage(SeparationMethodStage.Detection, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial);
                if (maxDomain != null)
                {
                    // Removing before adding keeps the step from belonging to two time steps at
                    // once.
                    maxDomain.Remove();
                    maxTimeStep.SymbolSteps.Add(maxDomain);
                }

                //SC Temperature
                
                ISymbol spraychamber = _symbol.ChildrenOfType(SymbolType.Struct).FirstOrDefault(i => i.Name == "ScTemperature").Child("Nominal");

                // The step is matched on the Nominal child of the ScTemperature struct, the same
                // path the ScTempTextBox is bound to.
                ISymbolStep spraycDomain = RetrievestepsFromMethod(spraychamber).FirstOrDefault();
                ITimeStep spraycTimeStep = _editMethod.Stages.GetStage(SeparationMethodStage.Detection, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial);
                if (spraycDomain != null)
                {
                    spraycDomain.Remove();
                    spraycTimeStep.SymbolSteps.Add(spraycDomain);
                }
                //Drift Tube 
                ISymbol drifttube = _symbol.ChildrenOfType(SymbolType.Struct).FirstOrDefault(i => i.Name == "DtTemperature").Child("Nominal"); ;
                ISymbolStep driftDomain = RetrievestepsFromMethod(drifttube).FirstOrDefault();
                ITimeStep driftTimeStep = _editMethod.Stages.GetStage(SeparationMethodStage.Detection, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial);
                if (driftDomain != null)
                {
                    driftDomain.Remove();
                    driftTimeStep.SymbolSteps.Add(driftDomain);
                }
                //Optical Chamber
                ISymbol optical = _symbol.ChildrenOfType(SymbolType.Struct).
                                               FirstOrDefault(i => i.Name == "OcTemperature").Child("Nominal");
                ISymbolStep opticalDomain = RetrievestepsFromMethod(optical).FirstOrDefault();
                ITimeStep optiTimeStep = _editMethod.Stages.GetStage(SeparationMethodStage.Detection, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial);
                if (opticalDomain != null)
                {
                    opticalDomain.Remove();
                    optiTimeStep.SymbolSteps.Add(opticalDomain);
                }
                //Exhaust tube temp if it is 2300 model
                if (!isOneThousandThreeHundred)
                {
                    ISymbol exhaust = _symbol.ChildrenOfType(SymbolType.Struct).
                                              FirstOrDefault(i => i.Name == "EtTemperature").Child("Nominal");
                    ISymbolStep exhaustDomain = RetrievestepsFromMethod(exhaust).FirstOrDefault();
                    ITimeStep exhaustTimeStep = _editMethod.Stages.GetStage(SeparationMethodStage.Detection, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial);

                    if (exhaustDomain != null)
                    {
                        exhaustDomain.Remove();
                        exhaustTimeStep.SymbolSteps.Add(exhaustDomain);
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
        /// <summary>
        /// Scans every time step of every stage and collects the steps whose Symbol is the given
        /// symbol. == on interface types compares references, so only that exact symbol instance
        /// matches. Returns an empty list, never null, when nothing matches.
        /// </summary>
        private List<ISymbolStep> RetrievestepsFromMethod(ISymbol symbolItem)
        {
            List<ISymbolStep> allSteps = new List<ISymbolStep>();
            _editMethod.Stages.GetAllTimeSteps().ToList().ForEach(ts =>
            {
                allSteps.AddRange(ts.SymbolSteps.Where(ss => ss.Symbol == symbolItem));
            });
            return allSteps;
        }
        public static bool IsSignalChannel(ISymbol candidateChannel)
        {
            // A symbol counts as a signal channel only through a child StringProperty named
            // SignalChannel; the property's value is not read.
            return candidateChannel.ChildrenOfType(SymbolType.StringProperty).
                       Any(stringProperty => stringProperty.Name == "SignalChannel");
        }

        /// <summary>
        /// Registers the Diagnostic Channels.
        /// </summary>
        private void RegisterDiagnosticChannels()
        {
            foreach (ISymbol diagnosticchannels in FindDiagnosticChannels(_symbol))
            {
                // Each diagnostic Unit is added directly to the acquisition channel list, outside
                // the grid.
                this._editorComponent.SystemComponent.DataAcquisition.Channels.Add(diagnosticchannels);
            }
        }

        /// <summary>
        /// Gets the Diagnostic Channels.
        /// </summary>
        /// <param name="elsdSymbol">Represents the detector symbol</param>
        /// <returns>List containing the Symbols in Diagnostic Block</returns>
        public static List<ISymbol> FindDiagnosticChannels(ISymbol elsdSymbol)
        {
            IEnumerable<ISymbol> xx = elsdSymbol.ChildrenOfType(SymbolType.Unit);
            // Despite its name, this list collects the non-signal (diagnostic) Units.
            List<ISymbol> signalChannels = new List<ISymbol>();
            foreach (ISymbol item in xx)
            {
                if (!IsSignalChannel(item))
                    signalChannels.Add(item);
            }

            return signalChannels;
        }
        #region- IDisposable Members -

        #region- Dispose (16,5) -
        /// <summary>
        /// This method is overridden from IDisposable  in order to dispose the child components
        /// (components inside the Page).
        /// </summary>
        /// <param name="disposing"></param>
        /// <remarks></remarks>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when not null; the child controls are released through
            // base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion

        #region- Component Designer generated code -

        #region- InitializeComponent -
        /// <summary>
        /// The method InitializeComponent initializes(instantiates) all child components.
        /// </summary>
        /// <remarks></remarks>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElsdPage));
            this.signalChannelControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.label1 = new System.Windows.Forms.Label();
            this.ScTempRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.ScTempTextBox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.DtTempTextBox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.DtTempRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.OcTempTextBox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.OcTempRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.EtTempTextBox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.EtTempRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.EtLabel = new System.Windows.Forms.Label();
            this.MaxTempTextBox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.MaxTempRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.label5 = new System.Windows.Forms.Label();
            this.separatorLine2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.tbPressureLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.propertyRangeLabel1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.label4 = new System.Windows.Forms.Label();
            this.cbPressureLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.separatorLine3 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.propertyStepCheckBox1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.separatorLine4 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.propertyStepCheckBox2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.propertyStepTextBox1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.propertyRangeLabel2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.ScaleLabel = new System.Windows.Forms.Label();
            this.propertyStepTextBox4 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.propertyRangeLabel5 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.propertyStepComboBox1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.propertyStepComboBox2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.ScaleCmbBox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.SuspendLayout();
            // 
            // signalChannelControl
            // 
            resources.ApplyResources(this.signalChannelControl, "signalChannelControl");
            this.signalChannelControl.Name = "signalChannelControl";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ScTempRangeLabel
            // 
            resources.ApplyResources(this.ScTempRangeLabel, "ScTempRangeLabel");
            this.ScTempRangeLabel.Name = "ScTempRangeLabel";
            this.ScTempRangeLabel.SymbolPath = "ScTemperature.Nominal";
            // 
            // ScTempTextBox
            // 
            resources.ApplyResources(this.ScTempTextBox, "ScTempTextBox");
            this.ScTempTextBox.Name = "ScTempTextBox";
            this.ScTempTextBox.SymbolPath = "ScTemperature.Nominal";
            // 
            // DtTempTextBox
            // 
            resources.ApplyResources(this.DtTempTextBox, "DtTempTextBox");
            this.DtTempTextBox.Name = "DtTempTextBox";
            this.DtTempTextBox.SymbolPath = "DtTemperature.Nominal";
            // 
            // DtTempRangeLabel
            // 
            resources.ApplyResources(this.DtTempRangeLabel, "DtTempRangeLabel");
            this.DtTempRangeLabel.Name = "DtTempRangeLabel";
            this.DtTempRangeLabel.SymbolPath = "DtTemperature.Nominal";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // OcTempTextBox
            // 
            resources.ApplyResources(this.OcTempTextBox, "OcTempTextBox");
            this.OcTempTextBox.Name = "OcTempTextBox";
            this.OcTempTextBox.SymbolPath = "OcTemperature.Nominal";
            // 
            // OcTempRangeLabel
            // 
            resources.ApplyResources(this.OcTempRangeLabel, "OcTempRangeLabel");
            this.OcTempRangeLabel.Name = "OcTempRangeLabel";
            this.OcTempRangeLabel.SymbolPath = "OcTemperature.Nominal";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // EtTempTextBox
            // 
            resources.ApplyResources(this.EtTempTextBox, "EtTempTextBox");
            this.EtTempTextBox.Name = "EtTempTextBox";
            this.EtTempTextBox.SymbolPath = "EtTemperature.Nominal";
            // 
            // EtTempRangeLabel
            // 
            resources.ApplyResources(this.EtTempRangeLabel, "EtTempRangeLabel");
            this.EtTempRangeLabel.Name = "EtTempRangeLabel";
            this.EtTempRangeLabel.SymbolPath = "EtTemperature.Nominal";
            // 
            // EtLabel
            // 
            resources.ApplyResources(this.EtLabel, "EtLabel");
            this.EtLabel.Name = "EtLabel";
            // 
            // MaxTempTextBox
            // 
            resources.ApplyResources(this.MaxTempTextBox, "MaxTempTextBox");
            this.MaxTempTextBox.Name = "MaxTempTextBox";
            this.MaxTempTextBox.SymbolPath = "TemperaturesMaximumLimit";
            // 
            // MaxTempRangeLabel
            // 
            resources.ApplyResources(this.MaxTempRangeLabel, "MaxTempRangeLabel");
            this.MaxTempRangeLabel.Name = "MaxTempRangeLabel";
            this.MaxTempRangeLabel.SymbolPath = "TemperaturesMaximumLimit";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // tbPressureLowerLimit
            // 
            resources.ApplyResources(this.tbPressureLowerLimit, "tbPressureLowerLimit");
            this.tbPressureLowerLimit.Name = "tbPressureLowerLimit";
            this.tbPressureLowerLimit.SymbolPath = "PressureLowerLimit";
            // 
            // propertyRangeLabel1
            // 
            resources.ApplyResources(this.propertyRangeLabel1, "propertyRangeLabel1");
            this.propertyRangeLabel1.Name = "propertyRangeLabel1";
            this.propertyRangeLabel1.SymbolPath = "PressureLowerLimit";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cbPressureLowerLimit
            // 
            resources.ApplyResources(this.cbPressureLowerLimit, "cbPressureLowerLimit");
            this.cbPressureLowerLimit.Name = "cbPressureLowerLimit";
            this.cbPressureLowerLimit.SymbolPath = "PressureControl";
            this.cbPressureLowerLimit.UseVisualStyleBackColor = true;
            // 
            // separatorLine3
            // 
            this.separatorLine3.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine3.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine3, "separatorLine3");
            this.separatorLine3.Name = "separatorLine3";
            this.separatorLine3.TabStop = false;
            // 
            // propertyStepCheckBox1
            // 
            resources.ApplyResources(this.propertyStepCheckBox1, "propertyStepCheckBox1");
            this.propertyStepCheckBox1.Name = "propertyStepCheckBox1";
            this.propertyStepCheckBox1.SymbolPath = "Laser";
            this.propertyStepCheckBox1.UseVisualStyleBackColor = true;
            // 
            // separatorLine4
            // 
            this.separatorLine4.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine4.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine4, "separatorLine4");
            this.separatorLine4.Name = "separatorLine4";
            this.separatorLine4.TabStop = false;
            // 
            // propertyStepCheckBox2
            // 
            resources.ApplyResources(this.propertyStepCheckBox2, "propertyStepCheckBox2");
            this.propertyStepCheckBox2.Name = "propertyStepCheckBox2";
            this.propertyStepCheckBox2.SymbolPath = "Gasvalve";
            this.propertyStepCheckBox2.UseVisualStyleBackColor = true;
            // 
            // propertyStepTextBox1
            // 
            resources.ApplyResources(this.propertyStepTextBox1, "propertyStepTextBox1");
            this.propertyStepTextBox1.Name = "propertyStepTextBox1";
            this.propertyStepTextBox1.SymbolPath = "Filter";
            // 
            // propertyRangeLabel2
            // 
            resources.ApplyResources(this.propertyRangeLabel2, "propertyRangeLabel2");
            this.propertyRangeLabel2.Name = "propertyRangeLabel2";
            this.propertyRangeLabel2.SymbolPath = "Filter";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // ScaleLabel
            // 
            resources.ApplyResources(this.ScaleLabel, "ScaleLabel");
            this.ScaleLabel.Name = "ScaleLabel";
            // 
            // propertyStepTextBox4
            // 
            resources.ApplyResources(this.propertyStepTextBox4, "propertyStepTextBox4");
            this.propertyStepTextBox4.Name = "propertyStepTextBox4";
            this.propertyStepTextBox4.SymbolPath = "AnalogOutput";
            // 
            // propertyRangeLabel5
            // 
            resources.ApplyResources(this.propertyRangeLabel5, "propertyRangeLabel5");
            this.propertyRangeLabel5.Name = "propertyRangeLabel5";
            this.propertyRangeLabel5.SymbolPath = "AnalogOutput";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // propertyStepComboBox1
            // 
            this.propertyStepComboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.propertyStepComboBox1, "propertyStepComboBox1");
            this.propertyStepComboBox1.Name = "propertyStepComboBox1";
            this.propertyStepComboBox1.SymbolPath = "FilterType";
            // 
            // propertyStepComboBox2
            // 
            this.propertyStepComboBox2.FormattingEnabled = true;
            resources.ApplyResources(this.propertyStepComboBox2, "propertyStepComboBox2");
            this.propertyStepComboBox2.Name = "propertyStepComboBox2";
            this.propertyStepComboBox2.SymbolPath = "Gain";
            // 
            // ScaleCmbBox
            // 
            this.ScaleCmbBox.FormattingEnabled = true;
            resources.ApplyResources(this.ScaleCmbBox, "ScaleCmbBox");
            this.ScaleCmbBox.Name = "ScaleCmbBox";
            this.ScaleCmbBox.SymbolPath = "Scale";
            // 
            // ElsdPage
            // 
            this.Controls.Add(this.ScaleCmbBox);
            this.Controls.Add(this.propertyStepComboBox2);
            this.Controls.Add(this.propertyStepComboBox1);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.propertyStepTextBox4);
            this.Controls.Add(this.propertyRangeLabel5);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.ScaleLabel);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.propertyStepTextBox1);
            this.Controls.Add(this.propertyRangeLabel2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.propertyStepCheckBox2);
            this.Controls.Add(this.separatorLine4);
            this.Controls.Add(this.propertyStepCheckBox1);
            this.Controls.Add(this.separatorLine3);
            this.Controls.Add(this.cbPressureLowerLimit);
            this.Controls.Add(this.tbPressureLowerLimit);
            this.Controls.Add(this.propertyRangeLabel1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.separatorLine2);
            this.Controls.Add(this.MaxTempTextBox);
            this.Controls.Add(this.MaxTempRangeLabel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.EtTempTextBox);
            this.Controls.Add(this.EtTempRangeLabel);
            this.Controls.Add(this.EtLabel);
            this.Controls.Add(this.OcTempTextBox);
            this.Controls.Add(this.OcTempRangeLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.DtTempTextBox);
            this.Controls.Add(this.DtTempRangeLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ScTempTextBox);
            this.Controls.Add(this.ScTempRangeLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.signalChannelControl);
            this.Name = "ElsdPage";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region- form Controls Members -

        /// <summary>
        /// Grid of signal channels filled by Initialize; OnWizardFinish and OnPageLeave read its
        /// first channel editor.
        /// </summary>
        private ChannelGridControl signalChannelControl;
        private SeparatorLine separatorLine1;
        private Label label1;
        private PropertyRangeLabel ScTempRangeLabel;
        private PropertyStepTextBox ScTempTextBox;
        private PropertyStepTextBox DtTempTextBox;
        private PropertyRangeLabel DtTempRangeLabel;
        private Label label2;
        private PropertyStepTextBox OcTempTextBox;
        private PropertyRangeLabel OcTempRangeLabel;
        private Label label3;
        /// <summary>
        /// Hidden together with EtLabel and EtTempRangeLabel unless ModelNo is "2300";
        /// ValidateTemperatureLimits skips it while it is hidden.
        /// </summary>
        private PropertyStepTextBox EtTempTextBox;
        private PropertyRangeLabel EtTempRangeLabel;
        private Label EtLabel;
        /// <summary>
        /// Bound to TemperaturesMaximumLimit, the same symbol whose step InsertDtOcEtTemp moves,
        /// and used as the upper bound in validation.
        /// </summary>
        private PropertyStepTextBox MaxTempTextBox;
        private PropertyRangeLabel MaxTempRangeLabel;
        private Label label5;
        private SeparatorLine separatorLine2;
        /// <summary>
        /// Its enabled state follows cbPressureLowerLimit through the EnableController created in
        /// Initialize.
        /// </summary>
        private PropertyStepTextBox tbPressureLowerLimit;
        private PropertyRangeLabel propertyRangeLabel1;
        private Label label4;
        /// <summary>
        /// Bound to PressureControl and used as the controller for tbPressureLowerLimit.
        /// </summary>
        private PropertyStepCheckBox cbPressureLowerLimit;
        private IContainer components;
        private SeparatorLine separatorLine3;
        private PropertyStepCheckBox propertyStepCheckBox1;
        private SeparatorLine separatorLine4;
        private PropertyStepCheckBox propertyStepCheckBox2;
        private PropertyStepTextBox propertyStepTextBox1;
        private PropertyRangeLabel propertyRangeLabel2;
        private Label label6;
        private Label label7;
        private Label ScaleLabel;
        private PropertyStepTextBox propertyStepTextBox4;
        private PropertyRangeLabel propertyRangeLabel5;
        private Label label9;
        private Label label10;
        private PropertyStepComboBox propertyStepComboBox1;
        private PropertyStepComboBox propertyStepComboBox2;
        /// <summary>
        /// Hidden together with ScaleLabel when ModelNo is "2300".
        /// </summary>
        private PropertyStepComboBox ScaleCmbBox;
        #endregion
        #endregion
        #endregion
    }
}
