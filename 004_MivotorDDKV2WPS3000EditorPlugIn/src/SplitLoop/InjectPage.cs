/*
 * Builds the inject settings page of a method editor and computes a proposed bypass time: how long
 * after injection the selected pump's flow must stay constant and isocratic to flush the seat
 * capillary plus the injected volume. Initialize wires the page to the editor component. Page
 * enter then loads state, and edits to flush-out factor, inject volume, pump or the bypass check
 * box recompute the proposal through UpdateProposedBypassTimeFields. Page leave and validation
 * write or check method values. Calculation failures travel as exceptions whose messages become
 * the on-page warning, and that warning text later decides validation. Initialize needs the
 * constructor that takes the general page, which supplies dispense speed and delay.
 */
namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Torrerix;
    using Mivotor.Torrerix.Help;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
    using Mivotor.Torrerix.DDK.V2.Symbols;
    using Mivotor.Torrerix.DDK.V2.Symbols.Client;
    using Mivotor.Torrerix.DDK.V2.Symbols.DataBinding;
    using Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties;

    /// <summary>
    /// Page control for inject parameters.
    /// </summary>
    public partial class InjectPage : System.Windows.Forms.UserControl, IInitPage, IInjectModeProvider
    {
        #region constants ********************************************

        /// <summary>
        /// Converts the dispense delay from milliseconds to seconds in the virtual dispense time.
        /// </summary>
        private const double MSecsPerSec = 1000.0;

        /// <summary>
        /// Converts the virtual dispense time from seconds to minutes, the unit of the
        /// retention-time values.
        /// </summary>
        private const double SecsPerMin = 60.0;

        /// <summary>
        /// Loop wash factor required when bypass is on. It is written on page leave in
        /// simulation-run mode and expected by the real-time validation.
        /// </summary>
        private const double LoopWashFactorBypass = 1.0;

        /// <summary>
        /// Loop wash factor required when bypass is off, used in the same two places as the bypass
        /// value.
        /// </summary>
        private const double LoopWashFactorNoBypass = 2.0;

        /// <summary>
        /// Child symbol under the page component's symbol that holds the inject mode; without it no
        /// inject mode control is added.
        /// </summary>
        private const string InjectModeSymbolName = "InjectMode";

        /// <summary>
        /// Child symbol, read as a string property, that the pump selector binds to the pump combo
        /// box.
        /// </summary>
        private const string PumpDeviceSymbolName = "PumpDevice";

        /// <summary>
        /// Child symbol, read as a numeric property, that the pump selector binds to the sync check
        /// box.
        /// </summary>
        private const string SyncWithPumpSymbolName = "SyncWithPump";

        /// <summary>
        /// Child symbol whose value seeds m_SeatCapillaryVolume once, at initialization.
        /// </summary>
        private const string SeatCapillaryVolumeSymbolName = "SeatCapillaryVolume";

        /// <summary>
        /// Fallback seat capillary volume used when that symbol has no value; it enters the bypass
        /// formula as an added volume.
        /// </summary>
        private const double DefaultSeatCapillaryVolume = 13.0;

        /// <summary>
        /// Path of the retention-time property in the method symbol table; its type gives the three
        /// time values their unit, formatting and rounding digits.
        /// </summary>
        private const string RetentionTimePath = "System.Retention";

        /// <summary>
        /// Command step whose time position is the bypass time. It is read on real-time page enter,
        /// written on valid real-time edits and written on simulation-run page leave.
        /// </summary>
        private const string InjectValveToLoadSymbolName = "InjectValveToLoad";

        /// <summary>
        /// Child symbol linked as a flow-path step and holding the loop wash factor.
        /// </summary>
        private const string LoopWashFactorSymbolName = "LoopWashFactor";

        /// <summary>
        /// Help topic assigned to the page during Initialize.
        /// </summary>
        private const HelpTopicId HelpTopicInject = (HelpTopicId)13300200;

        #endregion

        #region fields ***********************************************

        /// <summary>
        /// Last known user-program state; compared on each update so the change event fires only
        /// when the state flips.
        /// </summary>
        private bool m_InjectModeUserDefinedProgram;

        /// <summary>
        /// Supplied by Initialize; most members dereference it, so they require Initialize to have
        /// run.
        /// </summary>
        private IPage m_Page;

        /// <summary>
        /// Its Mode selects real-time or simulation-run behavior throughout, and its queries answer
        /// flow and solvent questions over a time window.
        /// </summary>
        private IEditMethod m_EditMethod;

        /// <summary>
        /// Keeps the pump combo box and sync check box bound to their symbols and raises
        /// SelectedPumpChanged, which recomputes the proposal.
        /// </summary>
        private PumpSelectorController m_PumpSelectionController;

        /// <summary>
        /// Refreshed from the selector on page enter and on pump changes. It is null when no pump
        /// is selected, which makes the calculation fail with the no-pump message.
        /// </summary>
        private IPumpDescription m_SelectedPump;

        /// <summary>
        /// Receives the bypass time for exclusive access commands: the edited value in real-time
        /// mode, the proposal in simulation-run mode.
        /// </summary>
        private ExclusiveAccessController m_EaController;

        // control for inject mode
        private RestrictedLegalValuesPropertyControl m_InjectModeControl;

        /// Page "General"
        private GeneralPage m_GeneralPage;

        // Symbol Values
        private INumericSymbolValue m_BypassTimeSymbolValue;

        /// <summary>
        /// Computed proposal, cleared before every recalculation so a failed calculation leaves it
        /// empty. A valid value below the run time also raises the lower limit for the edited
        /// bypass time.
        /// </summary>
        private INumericSymbolValue m_ProposedBypassTimeSymbolValue;

        /// <summary>
        /// Set only when IsParallelOperation is true.
        /// </summary>
        private INumericSymbolValue m_ExclusiveAccessTimeSymbolValue;

        /// <summary>
        /// Flow at inject time for the selected pump, recreated on each pump change. The
        /// calculation stores the flow here before GetNormalizedFlow reads it back.
        /// </summary>
        private INumericSymbolValue m_FlowSymbolValue;

        /// <summary>
        /// Retention-time property of the method, and the factory for the three time symbol values.
        /// </summary>
        private INumericProperty m_RetentionTime;

        /// <summary>
        /// Shows constraint errors of the edited bypass time on its text box; bound on page enter
        /// and unbound on leave.
        /// </summary>
        private SymbolValueErrorProvider m_BypassTimeErrorProvider;

        // values read from method
        private double m_SeatCapillaryVolume;

        /// <summary>
        /// Positioner whose time in minutes is the bypass time stored in the method.
        /// </summary>
        private CommandStepPositioner m_InjectValveToLoadPositioner;

        /// <summary>
        /// Its symbol value is written on simulation-run leave and checked in real-time validation.
        /// </summary>
        private IStepLink m_StepLinkLoopWashFactor;

        /// <summary>
        /// True while page enter copies the step time into the bypass value, so the validation
        /// handler does not write that same value back to the step and the exclusive access
        /// commands.
        /// </summary>
        private bool m_UpdatingBypassTime;

        #endregion

        #region constructors *****************************************

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectPage"/> class.
        /// This constructor is internally used by the visual studio designer only.
        /// </summary>
        public InjectPage()
        {
            // m_GeneralPage stays null on this path, so calling Initialize on an instance built
            // here throws InvalidOperationException.
            this.InitializeComponent();
            this.InitIcons();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectPage" /> class.
        /// </summary>
        /// <param name="generalPage">The GeneralPage to access general parameters.</param>
        public InjectPage(GeneralPage generalPage)
        {
            // The general page supplies dispense speed and delay for the bypass calculation, so it
            // is required up front.
            if (generalPage == null)
            {
                throw new ArgumentNullException("generalPage");
            }

            this.m_GeneralPage = generalPage;

            this.InitializeComponent();
            this.InitIcons();
        }

        /// <summary>
        /// One 16 by 16 info bitmap is shared by the flow and bypass time picture boxes. The
        /// exclamation icon goes on the warning picture box, which ClearWarning hides and
        /// SetWarning shows.
        /// </summary>
        private void InitIcons()
        {
            Icon infoIcon = new Icon(Resources.InfoBubble, new Size(16, 16));
            Bitmap infoBitmap = Bitmap.FromHicon(infoIcon.Handle);
            this.m_PictureBoxFlow.Image = infoBitmap;
            this.m_PictureBoxBypassTime.Image = infoBitmap;
            this.m_PictureBoxBypassWarning.Image = Bitmap.FromHicon(SystemIcons.Exclamation.Handle);
        }

        #endregion

        #region IInjectModeProvider implementation *******************

        /// <summary>
        /// Gets a value indicating whether inject mode is set to User-defined program
        /// </summary>
        public bool IsInjectModeUserDefinedProgram
        {
            // Cached value kept by UpdateInjectModeUserDefinedProgram; false until the inject mode
            // first reads as user program.
            get { return this.m_InjectModeUserDefinedProgram; }
        }

        /// <summary>
        /// Event raised when the InjectModeUserDefinedProgram field changes.
        /// </summary>
        public event EventHandler<EventArgs> InjectModeUserDefinedProgramChanged;

        #endregion

        #region interface IInitPage **********************************
        /// <summary>
        /// Initializes this instance of <see cref="InjectPage"/> with the <see cref="IEditorComponent"/>.
        /// </summary>
        /// <param name="page">The <see cref="IPage"/> containing the application scenario to initialize.</param>
        /// <param name="editMethod">The <see cref="IEditMethod"/> containing all methodparameters.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // Guards against the parameterless constructor, which leaves the general page unset.
            if (this.m_GeneralPage == null)
            {
                throw new InvalidOperationException("GeneralPage not specified. Use specific constructor");
            }

            ((IPageHelpSupport)page).TopicId = HelpTopicInject;

            this.m_Page = page;
            this.m_EditMethod = editMethod;

            // These events are the only triggers for loading, saving and validating bypass state;
            // the handlers below forward to the Bypass methods.
            this.m_Page.Component.DeviceViewSessionEnterEvent += this.Component_SessionEnterEvent;
            this.m_Page.Component.PageEnterEvent += this.Component_PageEnterEvent;
            this.m_Page.Component.PageLeaveEvent += this.Component_PageLeaveEvent;
            this.m_Page.Component.PageValidationEvent += this.Component_PageValidationEvent;

            // InitializeBypassFields must run before EnableBypassParameterSteps, because it
            // creates the step positioner that method enables.
            this.InitInjectModeController(page.Component);
            this.InitPumpSelectionController();

            this.InitializeBypassFields();

            // In simulation-run mode the step editors follow the bypass check box from the start;
            // otherwise they change only when the check box changes.
            if (this.m_EditMethod.Mode == EditMode.SimulationRun)
            {
                this.EnableBypassParameterSteps();
            }

            // First used when a proposal is computed in simulation-run mode or a valid bypass time
            // is edited in real-time mode.
            this.m_EaController = new ExclusiveAccessController(page.Component);

            this.InitToolTips();
        }

        /// <summary>
        /// Adds a legal-values control for the inject mode at a fixed position, only when the
        /// symbol exists and is numeric. Its selection changes re-evaluate the user-program state.
        /// </summary>
        private void InitInjectModeController(IEditorComponent editorComponent)
        {
            var valueSymbol = this.m_Page.Component.Symbol.Child(InjectModeSymbolName) as INumericProperty;
            if (valueSymbol != null)
            {
                this.m_InjectModeControl = new RestrictedLegalValuesPropertyControl(
                    valueSymbol,
                    Resources.LabelTextInjectMode,
                    editorComponent);
                this.m_InjectModeControl.AttachToSelectedValueChanged(this.UpdateInjectModeUserDefinedProgram);
                this.Controls.Add(this.m_InjectModeControl);
                this.m_InjectModeControl.Location = new Point(0, 43);
            }
        }

        private void InitToolTips()
        {
            // The bypass time tip explains a minimum time in real-time mode and a proposed time in
            // simulation-run mode. Other modes leave this picture box without a tip, since the
            // designer sets none for it.
            switch (this.m_Page.Component.EditMethod.Mode)
            {
                case EditMode.RealTime:
                    this.m_InfoToolTip.SetToolTip(this.m_PictureBoxBypassTime, Resources.MinimumBypassTimeToolTip);
                    break;

                case EditMode.SimulationRun:
                    this.m_InfoToolTip.SetToolTip(this.m_PictureBoxBypassTime, Resources.ProposedBypassTimeToolTip);
                    break;
            }
        }

        private void InitPumpSelectionController()
        {
            // Both properties are fetched with "as", so a missing or differently typed symbol is
            // passed on as null.
            var pumpDeviceProperty = this.m_Page.Component.Symbol.Child(PumpDeviceSymbolName) as IStringProperty;
            var syncWithPumpProperty = this.m_Page.Component.Symbol.Child(SyncWithPumpSymbolName) as INumericProperty;

            this.m_PumpSelectionController = new PumpSelectorController(
                this.m_Page.Component,
                pumpDeviceProperty,
                this.m_ComboBoxPumpDevice,
                syncWithPumpProperty,
                this.m_CheckBoxSyncWithPump);
            this.m_PumpSelectionController.SelectedPumpChanged += this.m_PumpSelectorController_SelectedPumpChanged;
        }

        // BypassPageEnter() has additional code for Method Editor and Dynamic Verification, do not reference directly
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            this.BypassPageEnter();
        }

        // BypassPageLeave() has additional code for Method Editor and Dynamic Verification, do not reference directly
        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            this.BypassPageLeave();
        }

        // BypassPageValidaton() has additional code for Method Editor and Dynamic Verification, do not reference directly
        private void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            this.BypassPageValidaton(e);
        }

        // event handler for "SessionEnterEvent"
        private void Component_SessionEnterEvent(object sender, SessionEventArgs e)
        {
            // Re-reads the inject mode when a device view session starts, so the cached state and
            // its event follow the symbol.
            this.UpdateInjectModeUserDefinedProgram();
        }

        private void m_PumpSelectorController_SelectedPumpChanged(object sender, EventArgs e)
        {
            // A new pump rebinds the flow field and recomputes the proposal.
            this.UpdateBypassPumpConnection();
        }

        private void UpdateInjectModeUserDefinedProgram(object sender, EventArgs e)
        {
            this.UpdateInjectModeUserDefinedProgram();
        }

        /// <summary>
        /// The cache is updated before the event is raised, so handlers that read
        /// IsInjectModeUserDefinedProgram see the new state.
        /// </summary>
        private void UpdateInjectModeUserDefinedProgram()
        {
            bool isInjectModeUserDefinedProgram = this.GetInjectMode() == InjectMode.UserProg;
            if (this.m_InjectModeUserDefinedProgram == isInjectModeUserDefinedProgram)
            {
                return;
            }

            this.m_InjectModeUserDefinedProgram = isInjectModeUserDefinedProgram;

            if (this.InjectModeUserDefinedProgramChanged != null)
            {
                this.InjectModeUserDefinedProgramChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the current inject mode.
        /// </summary>
        /// <returns>The current inject mode.</returns>
        private InjectMode GetInjectMode()
        {
            // Symbol value 0.0 means user program and 1.0 means normal, so the enum's own numbers
            // (1 and 2) differ from the symbol values. A null or any other value gives Unknown.
            var selectedValueSymbol = this.m_InjectModeControl.GetSymbolValue();
            if (selectedValueSymbol.Value != null)
            {
                if (selectedValueSymbol.Value == 0.0)
                {
                    return InjectMode.UserProg;
                }

                if (selectedValueSymbol.Value == 1.0)
                {
                    return InjectMode.Normal;
                }
            }

            return InjectMode.Unknown;
        }

        private void InitializeBypassFields()
        {
            // Read once here; later changes to this symbol do not reach the calculation.
            var seatCapillaryVolume =
                m_Page.Component.Symbol.Child(SeatCapillaryVolumeSymbolName) as INumericProperty;
            if (seatCapillaryVolume.Value != null)
            {
                this.m_SeatCapillaryVolume = seatCapillaryVolume.Value.Value;
            }
            else
            {
                this.m_SeatCapillaryVolume = DefaultSeatCapillaryVolume;
            }

            // The three values created from this property share its type, so they format, validate
            // and round like retention times.
            this.m_RetentionTime = this.m_EditMethod.SymbolTable.Child(RetentionTimePath) as INumericProperty;

            this.m_InjectValveToLoadPositioner =
                new CommandStepPositioner(this.m_Page.Component, InjectValveToLoadSymbolName);

            // Init bypass time symbol value
            this.m_BypassTimeSymbolValue = this.m_RetentionTime.CreateSymbolValue(true) as INumericSymbolValue;
            this.m_ProposedBypassTimeSymbolValue = this.m_RetentionTime.CreateSymbolValue(true) as INumericSymbolValue;
            this.m_ExclusiveAccessTimeSymbolValue = this.m_RetentionTime.CreateSymbolValue(true) as INumericSymbolValue;

            // Only the edited bypass time reports errors on its binding and has an error provider;
            // the proposed and exclusive access boxes only display values.
            this.m_TextBoxBypassTime.DataBindings.Add(
                new SymbolValueTextBinding(this.m_BypassTimeSymbolValue, UserInformationType.Error));
            this.m_BypassTimeErrorProvider = new SymbolValueErrorProvider(this.m_TextBoxBypassTime);
            this.m_BypassTimeErrorProvider.HelpText = Resources.BypassTimeHelpText;

            this.m_TextBoxProposedTime.DataBindings.Add(
                new SymbolValueTextBinding(this.m_ProposedBypassTimeSymbolValue));

            this.m_TextBoxExclusiveAccessTime.DataBindings.Add(
                new SymbolValueTextBinding(this.m_ExclusiveAccessTimeSymbolValue));

            // The step link lets the page read and write the loop wash factor as a flow-path step
            // of the method.
            this.m_StepLinkLoopWashFactor = this.m_EditMethod.CreateStepLink(
                this.m_Page.Component.Symbol.Child(LoopWashFactorSymbolName),
                this.m_Page.Component,
                SeparationMethodStage.FlowPath);

            // Visibility depends only on edit mode, so it is set once here.
            this.UpdateShowControlsEditorMode();
        }

        private bool IsBypassEnabled
        {
            // Bypass state lives only in the check box; no separate field holds it.
            get { return this.m_CheckBoxBypass.Checked; }
        }

        private MethodTime InjectTime
        {
            // Start of every time window checked below. Being zero, each window runs from method
            // start to the time under test.
            get { return MethodTime.Zero; }
        }

        private string ByPassFieldName
        {
            get
            {
                // Real-time mode wins over parallel operation. With IsParallelOperation returning
                // false, the name is the minimum bypass time in real-time mode and the bypass time
                // otherwise.
                if (this.m_EditMethod.Mode == EditMode.RealTime)
                {
                    return Resources.MinimumBypassTime;
                }

                if (this.IsParallelOperation)
                {
                    return Resources.ExclusiveAccessTime;
                }

                return Resources.ByPassTime;
            }
        }

        private bool IsParallelOperation
        {
            // Returns false, so the exclusive access controls stay hidden and the exclusive access
            // time is not filled.
            get { return false; }
        }

        private void BypassPageEnter()
        {
            // Page enter first refreshes the pump and flow binding and syncs control enablement.
            // It then subscribes the validation handlers, loads the stored step time in real-time
            // mode, and finally recomputes so the limits and warning match the loaded state.
            this.UpdateBypassPumpConnection();

            this.m_SelectedPump = this.m_PumpSelectionController.GetSelectedPump();

            UpdateEnableBypassControls();
            this.m_BypassTimeSymbolValue.OnValidation += this.BypassTimeSymbolValue_OnValidation;
            this.m_BypassTimeErrorProvider.BindSymbolValue(this.m_BypassTimeSymbolValue);

            // Edits of flush-out factor or inject volume recompute the proposal through these
            // handlers.
            this.m_PropertyStepTextBoxFlushOutFactor.Controller.SymbolValue.OnValidation +=
                this.FlushOutFactorSymbolValue_OnValidation;
            this.m_PropertyStepTextBoxInjVolume.Controller.SymbolValue.OnValidation +=
                this.InjVolumeSymbolValue_OnValidation;

            // In real-time mode the method step is the source: its time fills the bypass field,
            // and the check box is ticked exactly when that time exists.
            if (this.m_EditMethod.Mode == EditMode.RealTime)
            {
                this.m_UpdatingBypassTime = true;
                try
                {
                    this.m_BypassTimeSymbolValue.Value = this.m_InjectValveToLoadPositioner.TimeInMinutes;
                }
                finally
                {
                    this.m_UpdatingBypassTime = false;
                }

                // Setting Checked runs m_CheckBoxBypass_CheckedChanged only if the state changes;
                // that handler recomputes control enablement and the proposal.
                this.m_CheckBoxBypass.Checked = this.m_BypassTimeSymbolValue.Value.HasValue;
            }

            this.UpdateProposedBypassTimeFields();
        }

        private void BypassPageLeave()
        {
            this.m_BypassTimeSymbolValue.OnValidation -= this.BypassTimeSymbolValue_OnValidation;
            this.m_BypassTimeErrorProvider.UnbindSymbolValue();

            // In simulation-run mode the proposal becomes the step time, which is null when bypass
            // is off because the proposal is then cleared. The loop wash factor is set to 1.0 with
            // bypass and 2.0 without.
            if (this.m_EditMethod.Mode == EditMode.SimulationRun)
            {
                this.m_InjectValveToLoadPositioner.TimeInMinutes = this.m_ProposedBypassTimeSymbolValue.Value;

                INumericSymbolValue loopWashFactor = this.m_StepLinkLoopWashFactor.PropertySymbolValue as INumericSymbolValue;
                if (this.m_CheckBoxBypass.Checked)
                {
                    loopWashFactor.Value = LoopWashFactorBypass;
                }
                else
                {
                    loopWashFactor.Value = LoopWashFactorNoBypass;
                }
            }
        }

        private void BypassPageValidaton(PageValidationArgs args)
        {
            // With bypass in simulation-run mode, the user confirms a hint naming the required
            // loop wash factor and the time field. Cancel fails with no message, and a pending
            // warning fails with that warning text.
            if (this.m_EditMethod.Mode == EditMode.SimulationRun && this.IsBypassEnabled)
            {
                string message = string.Format(
                    NumberFormatInfo.CurrentInfo,
                    Resources.BypassBufferLoopFactorHint,
                    LoopWashFactorBypass,
                    this.ByPassFieldName);

                if (MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk)
                    == DialogResult.Cancel)
                {
                    args.Fail(string.Empty);
                }

                if (this.HasBypassWarning())
                {
                    args.Fail(this.m_LabelBypassMessage.Text);
                }
            }

            // In real-time mode an edited bypass time below the proposal fails on the bypass text
            // box and stops. A pending warning stops further checks without failing; otherwise the
            // loop wash factor is checked.
            if (this.m_EditMethod.Mode == EditMode.RealTime)
            {
                if (this.IsBypassEnabled)
                {
                    // Example: a proposal of 0.36 and an edited 0.30 fail, while an edited 0.36 or
                    // more passes. A null on either side skips the comparison.
                    if (this.m_BypassTimeSymbolValue != null &&
                        this.m_BypassTimeSymbolValue.Value.HasValue &&
                        this.m_ProposedBypassTimeSymbolValue != null &&
                        this.m_ProposedBypassTimeSymbolValue.Value.HasValue &&
                        this.m_BypassTimeSymbolValue.Value.Value < this.m_ProposedBypassTimeSymbolValue.Value.Value)
                    {
                        args.Fail(Resources.BypassErrorTimeTooLow, this.m_TextBoxBypassTime);
                        return;
                    }

                    if (this.HasBypassWarning())
                    {
                        return;
                    }
                }

                this.CheckLoopWashFactorEditMode(args);
            }
        }

        private void CheckLoopWashFactorEditMode(PageValidationArgs args)
        {
            INumericSymbolValue loopWashFactor = this.m_StepLinkLoopWashFactor.PropertySymbolValue as INumericSymbolValue;

            // The expected factor is 1.0 with bypass and 2.0 without. A missing or different value
            // prompts the user: Yes writes the expected value, No keeps the current value and lets
            // validation pass, and Cancel fails with no message.
            double expected = this.IsBypassEnabled ? LoopWashFactorBypass : LoopWashFactorNoBypass;

            if (loopWashFactor.Value == null || loopWashFactor.Value.Value != expected)
            {
                string message = string.Format(
                    NumberFormatInfo.CurrentInfo,
                    Resources.ErrorEditModeWrongLoopWashFactor,
                    expected);

                DialogResult result = MessageBox.Show(
                    this,
                    message,
                    Application.ProductName,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning);

                if (result == DialogResult.Yes)
                {
                    loopWashFactor.Value = expected;
                }
                else if (result == DialogResult.Cancel)
                {
                    args.Fail(string.Empty);
                }
            }
        }

        private void InjVolumeSymbolValue_OnValidation(object sender, ValidationEventArgs e)
        {
            // Both parameter handlers recompute the proposal on each validation of their values.
            this.UpdateProposedBypassTimeFields();
        }

        private void FlushOutFactorSymbolValue_OnValidation(object sender, ValidationEventArgs e)
        {
            this.UpdateProposedBypassTimeFields();
        }

        /// <summary>
        /// Assumes that the user edited m_BypassTimeField, if the current value is valid, use it.
        /// </summary>
        private void BypassTimeSymbolValue_OnValidation(object sender, ValidationEventArgs e)
        {
            // Constraints are rechecked on every validation, including the one caused by page
            // enter's load, so loaded values show errors too. Only the write-back below is skipped
            // while loading.
            this.CheckByPassTimeConstraints();

            if (this.m_UpdatingBypassTime)
            {
                return;
            }

            // Set when symbolValue.Value is valid
            if (!this.m_BypassTimeSymbolValue.ConstraintError.HasError &&
                this.m_EditMethod.Mode == EditMode.RealTime)
            {
                // Only a real-time edit without a constraint error moves the step and updates
                // exclusive access commands; an edit with an error leaves the step where it was.
                this.m_InjectValveToLoadPositioner.TimeInMinutes = this.m_BypassTimeSymbolValue.Value;

                this.m_EaController.SetEaCommands(this.m_BypassTimeSymbolValue.Value);
            }
        }

        private void CheckByPassTimeConstraints()
        {
            if (this.m_BypassTimeSymbolValue == null)
            {
                return;
            }

            // The error is reset first so a value that became valid loses its old message.
            this.m_BypassTimeSymbolValue.ConstraintError.ResetError();

            // An empty bypass time is accepted with no error.
            if (this.m_BypassTimeSymbolValue.Value == null)
            {
                return;
            }

            double min, max;
            // Example: a 10 minute run time and a valid proposal of 0.36 give a range of 0.36 to
            // 10. Entering 0.2 sets the out-of-range message and skips the pump checks.
            this.GetBypassTimeLimits(out min, out max);

            // check limits
            if (min > this.m_BypassTimeSymbolValue.Value.Value || this.m_BypassTimeSymbolValue.Value.Value > max)
            {
                string message = string.Format(Resources.BypassTimeOutOfRange, min, max);
                this.m_BypassTimeSymbolValue.ConstraintError.SetError(message);
                return;
            }

            // check flow constancy and isocratic
            try
            {
                // The pump checks throw on zero time, varying flow or non-isocratic solvent; the
                // message becomes the constraint error instead of propagating.
                this.ValidatePumpCondition(this.m_BypassTimeSymbolValue.Value.Value, Resources.ByPassTime);
            }
            catch (Exception x)
            {
                this.m_BypassTimeSymbolValue.ConstraintError.SetError(x.Message);
            }
        }

        private void GetBypassTimeLimits(out double minTime, out double maxTime)
        {
            // The upper limit is the current run time. The lower limit is the inject time, zero,
            // raised to the proposal when that proposal is present, error-free and below the run
            // time.
            var extensions = this.m_EditMethod as IEditMethodExtensions;
            IMethodRuntimeEditor runtimeEditor = extensions.RuntimeEditor;
            maxTime = runtimeEditor.CurrentRunTime.Minutes;
            minTime = this.InjectTime.Minutes;

            if (this.m_ProposedBypassTimeSymbolValue != null &&
                this.m_ProposedBypassTimeSymbolValue.Value.HasValue &&
                !this.m_ProposedBypassTimeSymbolValue.ConstraintError.HasError &&
                this.m_ProposedBypassTimeSymbolValue.Value.Value < maxTime)
            {
                minTime = this.m_ProposedBypassTimeSymbolValue.Value.Value;
            }
        }

        private string FormatBypassTimeLimits()
        {
            double min;
            double max;
            this.GetBypassTimeLimits(out min, out max);

            // Both limits use the retention type's default format, and its default unit fills the
            // third slot of the limits text.
            string minFormatted =
                (this.m_RetentionTime.ValueType as ITypeNumeric).ToString(min, FormatInfo.DefaultFormat);
            string maxFormatted =
                (this.m_RetentionTime.ValueType as ITypeNumeric).ToString(max, FormatInfo.DefaultFormat);

            return string.Format(
                Resources.BypassTimeLimits,
                minFormatted,
                maxFormatted,
                (this.m_RetentionTime.ValueType as ITypeNumeric).DefaultUnit);
        }

        private void m_ButtonApplyBypassTime_Click(object sender, EventArgs e)
        {
            // Copies the proposal into the edited bypass time; a null proposal clears the field.
            this.m_BypassTimeSymbolValue.Value = this.m_ProposedBypassTimeSymbolValue.Value;
        }

        private void m_CheckBoxBypass_CheckedChanged(object sender, EventArgs e)
        {
            // Unticking discards the edited time, and the recomputation below then also clears the
            // proposal and exclusive access time.
            if (!this.m_CheckBoxBypass.Checked)
            {
                this.m_BypassTimeSymbolValue.Value = null;
            }

            this.EnableBypassParameterSteps();
            this.UpdateEnableBypassControls();
            this.UpdateProposedBypassTimeFields();
        }

        private void EnableBypassParameterSteps()
        {
            // Sets the method step editors for flush-out factor, inject volume and the
            // inject-valve step; the text boxes' own Enabled flags are set in
            // UpdateEnableBypassControls.
            this.m_PropertyStepTextBoxFlushOutFactor.Controller.EditorComponent.Enabled = this.m_CheckBoxBypass.Checked;
            this.m_PropertyStepTextBoxInjVolume.Controller.EditorComponent.Enabled = this.m_CheckBoxBypass.Checked;
            this.m_InjectValveToLoadPositioner.EditorComponent.Enabled = this.m_CheckBoxBypass.Checked;
        }

        private void UpdateShowControlsEditorMode()
        {
            // The edited bypass field, its label, range and apply button show only in real-time
            // mode, while simulation-run mode shows just the proposal.
            bool isRealMode = this.m_EditMethod.Mode == EditMode.RealTime;

            this.m_TextBoxBypassTime.Visible = isRealMode;
            this.m_LabelBypassTime.Visible = isRealMode;
            this.m_RangeBypassTime.Visible = isRealMode;
            this.m_ButtonApplyBypassTime.Visible = isRealMode;

            this.m_LabelExclusiveAccessTime.Visible = this.IsParallelOperation;
            this.m_RangeExclusiveAccessTime.Visible = this.IsParallelOperation;
            this.m_TextBoxExclusiveAccessTime.Visible = this.IsParallelOperation;

            // The proposal caption reads as a minimum in real-time mode, where the user may enter
            // a longer time.
            this.m_LabelProposedTime.Text = this.m_EditMethod.Mode == EditMode.RealTime
                ? Resources.MinimumBypassTime
                : Resources.ByPassTime;
        }

        private void UpdateEnableBypassControls()
        {
            // The edited time and apply button need both real-time mode and bypass, and the
            // exclusive access box is display-only.
            var isRealMode = this.m_EditMethod.Mode == EditMode.RealTime;

            this.m_TextBoxBypassTime.Enabled = isRealMode && this.IsBypassEnabled;
            this.m_ButtonApplyBypassTime.Enabled = isRealMode && this.IsBypassEnabled;

            this.m_PropertyStepTextBoxFlushOutFactor.Enabled = this.IsBypassEnabled;
            this.m_PropertyStepTextBoxInjVolume.Enabled = this.IsBypassEnabled;

            this.m_TextBoxExclusiveAccessTime.Enabled = false;
        }

        private void UpdateBypassPumpConnection()
        {
            // Without a pump the flow box stays empty and unbound. With one, a fresh flow value is
            // bound and the range label shows its unit in brackets before the proposal is
            // recomputed against the new pump.
            this.m_SelectedPump = this.m_PumpSelectionController.GetSelectedPump();
            this.m_TextBoxFlow.Clear();
            this.m_TextBoxFlow.DataBindings.Clear();

            if (this.m_SelectedPump != null)
            {
                this.m_FlowSymbolValue = this.m_SelectedPump.FlowProperty.Property.CreateSymbolValue(true) as INumericSymbolValue;

                this.m_TextBoxFlow.DataBindings.Add(new SymbolValueTextBinding(this.m_FlowSymbolValue));

                this.m_RangeLabelFlow.Text = string.Format(
                    "[{0}]",
                    this.m_SelectedPump.FlowProperty.Property.DataType.DefaultUnit);
            }

            this.UpdateProposedBypassTimeFields();
        }

        private void UpdateProposedBypassTimeFields()
        {
            // Cleared first so that only a failure in this pass shows a warning.
            this.ClearWarning();

            // With bypass off, no proposal is computed, the previous results are cleared and the
            // limits text is refreshed.
            if (!this.IsBypassEnabled)
            {
                this.m_ProposedBypassTimeSymbolValue.Value = null;
                this.m_ExclusiveAccessTimeSymbolValue.Value = null;
                this.m_RangeBypassTime.Text = this.FormatBypassTimeLimits();
                return;
            }

            try
            {
                // Cleared before calculating so a thrown exception leaves no stale values.
                this.m_ProposedBypassTimeSymbolValue.Value = null;
                this.m_ExclusiveAccessTimeSymbolValue.Value = null;

                double bypassTime;
                double exclusiveAccessTime;
                // A throw here leaves both values null and goes to the catch. On success the
                // proposal is stored before the limit and pump checks, so it still shows when
                // those checks then raise a warning.
                this.CalculateProposedBypassTime(out bypassTime, out exclusiveAccessTime, this.ByPassFieldName);

                // Calculation ok
                this.m_ProposedBypassTimeSymbolValue.Value = bypassTime;

                if (this.IsParallelOperation)
                {
                    this.m_ExclusiveAccessTimeSymbolValue.Value = exclusiveAccessTime;
                }

                // Parallel operation checks the exclusive access time window; otherwise the
                // proposed bypass time is checked.
                if (this.IsParallelOperation)
                {
                    this.CheckProposedTimeLimits(exclusiveAccessTime, this.ByPassFieldName);
                    this.ValidatePumpCondition(exclusiveAccessTime, this.ByPassFieldName);
                }
                else
                {
                    this.CheckProposedTimeLimits(bypassTime, this.ByPassFieldName);
                    this.ValidatePumpCondition(bypassTime, this.ByPassFieldName);
                }

                // Reached only when every check passed. Simulation-run mode sets the exclusive
                // access commands from the proposal, and real-time mode allows applying it.
                if (this.m_EditMethod.Mode == EditMode.SimulationRun)
                {
                    this.m_EaController.SetEaCommands(this.m_ProposedBypassTimeSymbolValue.Value);
                }

                if (this.m_EditMethod.Mode == EditMode.RealTime)
                {
                    this.m_ButtonApplyBypassTime.Enabled = true;
                }
            }
            catch (Exception x)
            {
                // Any exception disables applying the proposal and becomes the visible warning
                // that validation later reads.
                this.m_ButtonApplyBypassTime.Enabled = false;
                this.SetWarning(x.Message);
            }

            // Refreshed last because the lower limit depends on the proposal just computed.
            this.m_RangeBypassTime.Text = this.FormatBypassTimeLimits();
        }

        private void SetBypassTime(INumericSymbolValue symbolValue, double value, string byPassFieldname)
        {
            // A constraint error on the new value becomes a BypassCalculationException whose
            // message is the generic time error, a newline, then the constraint message.
            symbolValue.Value = value;

            if (symbolValue.ConstraintError.HasError)
            {
                string error = string.Format(Resources.BypassErrorTimeIsIncorrect, byPassFieldname);
                string cause = symbolValue.ConstraintError.ErrorMessage;
                throw new BypassCalculationException(string.Format("{0}\n{1}", error, cause));
            }
        }

        /// <summary>
        /// Validates the selected pump at proposed bypass time.
        /// </summary>
        /// <param name="time">The proposed bypass time to validate with.</param>
        /// <param name="byPassFieldname">The name of the field that causes an error, for messages.</param>
        private void ValidatePumpCondition(double time, string byPassFieldname)
        {
            // A zero time leaves no window to check and is rejected outright.
            if (time == 0.0)
            {
                throw new BypassCalculationException(string.Format(Resources.BypassErrorTimeIsZero, byPassFieldname));
            }

            var flowProperty = this.m_SelectedPump.FlowProperty.Property;
            // A null from GetConstantValue means the flow varies between inject time and the given
            // time. For example, a flow change at 0.2 minutes fails a time of 0.36 but passes a
            // time of 0.1.
            if (null == this.m_EditMethod.Queries.GetConstantValue(
                                flowProperty,
                                this.InjectTime,
                                MethodTime.FromMinutes(time)))
            {
                string error = string.Format(Resources.BypassErrorTimeIsIncorrect, byPassFieldname);
                string cause = string.Format(
                    Resources.BypassErrorFlowNotConstant,
                    this.m_SelectedPump.DeviceSymbol.Name,
                    byPassFieldname);
                throw new BypassCalculationException(string.Format("{0}\n{1}", error, cause));
            }

            // The solvent composition must also be isocratic over the same window; both failures
            // name the pump's device symbol and the field.
            if (!this.m_EditMethod.Queries.IsSolventCompositionIsocratic(
                                this.m_SelectedPump.SolventProperties,
                                this.InjectTime,
                                MethodTime.FromMinutes(time)))
            {
                string error = string.Format(Resources.BypassErrorTimeIsIncorrect, byPassFieldname);
                string cause = string.Format(
                    Resources.BypassErrorNotIsocratic,
                    this.m_SelectedPump.DeviceSymbol.Name,
                    byPassFieldname);
                throw new BypassCalculationException(string.Format("{0}\n{1}", error, cause));
            }
        }

        private void CalculateProposedBypassTime(out double bypassTime, out double exclusiveAccessTime, string bypassFieldName)
        {
            bypassTime = 0.0;
            exclusiveAccessTime = 0.0;

            // Requires a pump, reads the flow at inject time, then reads flush-out factor and
            // inject volume. It computes the bypass time, raises it to the virtual dispense time
            // and rounds it, and each missing or invalid input throws with a message naming the
            // field.
            if (this.m_SelectedPump == null)
            {
                throw new BypassCalculationException(Resources.BypassErrorNoValidPump, bypassFieldName);
            }

            // get flow
            double flow = this.GetFlowAtInject(bypassFieldName);
            // Must come before GetNormalizedFlow, which converts the value stored here rather than
            // its argument; it also shows the flow in the flow box.
            this.m_FlowSymbolValue.Value = flow;

            // Zero flow is rejected before it is used as a divisor.
            if (flow == 0.0)
            {
                throw new BypassCalculationException(
                    string.Format(Resources.BypassErrorZeroFlowAtInject, this.m_SelectedPump.DeviceSymbol.Name),
                    bypassFieldName);
            }

            double flushOutFactor = this.GetNumericValue(
                this.m_PropertyStepTextBoxFlushOutFactor.Controller.SymbolValue,
                Resources.BypassErrorNoFlushFactor, bypassFieldName);

            double injectVolume = this.GetNumericValue(
                this.m_PropertyStepTextBoxInjVolume.Controller.SymbolValue,
                Resources.BypassErrorNoInjectVolume,
                bypassFieldName);

            double flowNormalized = this.GetNormalizedFlow(flow);

            // Example: default seat volume 13, inject volume 5, normalized flow 100 and flush-out
            // factor 2 give (13 + 5) / 100 * 2 = 0.36 minutes.
            bypassTime = (this.m_SeatCapillaryVolume + injectVolume) / flowNormalized * flushOutFactor;

            // virtual dispense time must be at least as long as dispense time of settings tab
            double dispenseSpeed = this.GetNumericValue(
                this.m_GeneralPage.DispenseSpeedSymbolValue,
                Resources.BypassErrorNoDispenseSpeed,
                bypassFieldName);

            double delay = this.GetNumericValue(
                this.m_GeneralPage.DispenseDelaySymbolValue,
                Resources.BypassErrorNoDispenseDelay,
                bypassFieldName);

            // Zero dispense speed skips the floor and avoids division by zero. With delay 200,
            // inject volume 5 and speed 2, the floor is (0.5 + 0.2 + 2.5) / 60 ≈ 0.0533 minutes:
            // 0.36 stays, but 0.04 would be raised to 0.0533.
            if (dispenseSpeed != 0.0)
            {
                double timeDispenseVirt = (0.5 + delay / MSecsPerSec + injectVolume / dispenseSpeed) / SecsPerMin;
                if (bypassTime < timeDispenseVirt)
                {
                    bypassTime = timeDispenseVirt;
                }
            }

            // Both times are rounded away from zero to the retention type's digits; for example,
            // 0.125 with 2 digits becomes 0.13.
            if (this.IsParallelOperation)
            {
                // automatically round to multiple of retention time resolution.
                exclusiveAccessTime = Math.Round(
                    exclusiveAccessTime,
                    this.m_RetentionTime.DataType.Digits,
                    MidpointRounding.AwayFromZero);
            }

            // automatically round to multiple of retention time resolution.
            bypassTime = Math.Round(bypassTime,
                this.m_RetentionTime.DataType.Digits,
                MidpointRounding.AwayFromZero);
        }

        private void CheckProposedTimeLimits(double proposedTime, string bypassFieldName)
        {
            // The range is inject time (zero) to current run time, inclusive; for example, a
            // proposal of 12 against a 10 minute run throws with the out-of-range cause.
            var extension = this.m_EditMethod as IEditMethodExtensions;
            IMethodRuntimeEditor runtimeEditor = extension.RuntimeEditor;
            double maxTime = runtimeEditor.CurrentRunTime.Minutes;
            double minTime = this.InjectTime.Minutes;

            if (minTime > proposedTime || proposedTime > maxTime)
            {
                string error = string.Format(Resources.BypassErrorTimeIsIncorrect, bypassFieldName);
                string cause = string.Format(Resources.BypassTimeOutOfRange, minTime, maxTime);
                throw new BypassCalculationException(string.Format("{0}\n{1}", error, cause));
            }
        }

        private double GetFlowAtInject(string bypassFieldName)
        {
            // Linearly interpolated at inject time. With DiscontinuityHandling.Throw a
            // discontinuity arrives as an exception, which UpdateProposedBypassTimeFields catches
            // like any other error.
            double? flow = this.m_EditMethod.Queries.GetLinearInterpolatedValueAt(
                this.m_SelectedPump.FlowProperty.Property,
                this.InjectTime,
                DiscontinuityHandling.Throw);

            if (!flow.HasValue)
            {
                throw new BypassCalculationException(Resources.BypassErrorNoFlowValue, bypassFieldName);
            }

            // Uses Math.Round's default to-even rule at the flow type's digits, so 2.5 at 0 digits
            // gives 2, unlike the away-from-zero rounding of the times.
            return Math.Round(flow.Value, this.m_SelectedPump.FlowProperty.Property.DataType.Digits);
        }

        private double GetNumericValue(ISymbolValue symbolValue, string message, string bypassFieldName)
        {
            // An invalid entry in the flush-out or volume box therefore blocks the proposal with
            // the caller's message.
            INumericSymbolValue numericValue = symbolValue as INumericSymbolValue;
            if (numericValue == null || numericValue.ValidationState.Failed || numericValue.Value == null)
            {
                throw new BypassCalculationException(message, bypassFieldName);
            }

            return numericValue.Value.Value;
        }

        /// <summary>
        /// Returns a normalized flow value corresponding to the selected flow unit...
        /// </summary>
        /// <param name="denormalizedFlow">The flow value to normalize.</param>
        /// <returns>The normalized flow value.</returns>
        private double GetNormalizedFlow(double denormalizedFlow)
        {
            // The argument only seeds the result. The converted value is the one stored in
            // m_FlowSymbolValue, which equals the argument when called from
            // CalculateProposedBypassTime.
            double normalizedFlow = denormalizedFlow;
            // The conversion reads m_FlowSymbolValue and the unit of its property. TryConvert puts
            // the converted flow in normalizedFlow, or the flow unconverted when the units differ.
            Common.PhysicalUnits.TryConvert(
                Common.PhysicalUnits.FindForLocalizedName(
                    (this.m_FlowSymbolValue.Symbol as INumericProperty).DataType.DefaultUnit),
                Common.PhysicalUnits.Unit.MicroliterPerMinute,
                this.m_FlowSymbolValue.Value.Value,
                out normalizedFlow);

            return normalizedFlow;
        }

        private void InsertAcquireEA()
        {
            // Inserts an acquire-exclusive-access step at the front of the first time step of the
            // flow-path stage. It does nothing when that symbol is missing or such a step is
            // already there, so repeated calls add it at most once.
            IStage stage = this.m_EditMethod.Stages.GetStage(SeparationMethodStage.FlowPath, true);

            // Get symbol for AcquireEA
            var eaSymbol = this.m_Page.Component.Symbol.Child("AcquireExclusiveAccess");
            if (eaSymbol == null)
            {
                return;
            }

            // Search if step was already added manually
            var existingStep = stage.TimeSteps[0].SymbolSteps.FirstOrDefault(step => step.Symbol == eaSymbol);
            if (existingStep != null)
            {
                return;
            }

            // Create step for AcquireEA
            var acquireExclusiveAccessStep = this.m_EditMethod.CreateStep(eaSymbol, this.m_Page.Component);

            // insert it at the first postion and let all other steps run with a delay
            stage.TimeSteps[0].SymbolSteps.Insert(0, acquireExclusiveAccessStep);
        }

        private void ClearWarning()
        {
            // The warning state lives in the label text: this empties it, SetWarning fills it, and
            // HasBypassWarning tests it.
            this.m_PictureBoxBypassWarning.Visible = false;
            this.m_LabelBypassMessage.Text = string.Empty;
        }

        private void SetWarning(string warning)
        {
            this.m_PictureBoxBypassWarning.Visible = true;
            this.m_LabelBypassMessage.Text = warning;
        }

        private bool HasBypassWarning()
        {
            // Reflects the last run of UpdateProposedBypassTimeFields, which validation relies on.
            return !string.IsNullOrEmpty(this.m_LabelBypassMessage.Text);
        }

        private enum InjectMode
        {
            /// <summary>
            /// Result of GetInjectMode; its numbers are not the inject mode symbol values.
            /// </summary>
            Unknown = 0,
            UserProg = 1,
            Normal = 2
        }
    }
    #endregion
    }
