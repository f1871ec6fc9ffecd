/*
 * Ties the inject-mode selector to the numeric "InjectMode" symbol and, whenever the mode is
 * re-read, enables or disables the vial-transport, flush-volume and loop-overfill fields that fit
 * it. It caches whether the mode is the user-defined program and raises
 * InjectModeUserDefinedProgramChanged only when that cached value flips. Initialize stores the
 * page and method, builds the mode control and pump selector, and subscribes the page-enter,
 * page-leave and session-enter handlers, so those handlers run only after it. On page leave it
 * writes 2 into the LoopWashFactor step link when one exists.
 */
using System.Collections.Generic;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.PulledLoop
{
#pragma warning disable IDE0032
    using System;
    using System.Windows.Forms;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
    using Mivotor.Torrerix.DDK.V2.Symbols;
    using Mivotor.Torrerix.DDK.V2.Symbols.Client;
    using Mivotor.Torrerix.Help;

    /// <summary>
    /// Class representing the PulledLoopFillerModule inject page
    /// </summary>
    public partial class InjectPage : UserControl, IInitPage, IInjectModeProvider
    {
        /// <summary>
        /// Members are offset by one from the raw symbol values: GetInjectMode maps raw 0 to
        /// UserProg (1), 1 to Partial (2), 2 to FullLoop (3) and 3 to ulPickup (4).
        /// </summary>
        private enum InjectMode : int
        {
            Unknown = 0,
            UserProg = 1,
            Partial = 2,
            FullLoop = 3,
            ulPickup = 4,
        }

        #region private fields

        /// <summary>
        /// Last known user-program state, starting false; it is compared against the freshly read
        /// mode so the change event fires only on a real transition.
        /// </summary>
        private bool m_InjectModeUserDefinedProgram;
        private IPage m_Page = null;
        private IEditMethod m_EditMethod = null;
        private PumpSelectorController m_PumpSelectionController = null;
        /// <summary>
        /// Created only when the method is opened in Edit mode; otherwise it stays null and the
        /// page-leave handler does nothing.
        /// </summary>
        private IStepLink m_StepLinkLoopWashFactor = null;
        /// <summary>
        /// Stays null when the component has no numeric "InjectMode" child, in which case no mode
        /// control is added to the page.
        /// </summary>
        private RestrictedLegalValuesPropertyControl m_InjectModeControl;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public InjectPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes the page.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId = HelpTopicId.PulledLooperFillerModule;
            // Must be assigned before InitInjectModeController, which reads the symbol through
            // m_Page.Component rather than its own parameter.
            m_Page = page;
            m_EditMethod = editMethod;

            // Inject Mode
            this.InitInjectModeController(page.Component, editMethod);
            // On every page enter the fields are re-enabled for the current mode, with the editor
            // components also switched only in Edit mode.
            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.PageLeaveEvent += this.Component_PageLeaveEvent;
            m_Page.Component.DeviceViewSessionEnterEvent += Component_SessionEnterEvent;
            if (editMethod.Mode == EditMode.Edit)
            {
                // Links the "LoopWashFactor" child symbol to the EaInject step; the page-leave
                // handler writes through this link.
                m_StepLinkLoopWashFactor = m_EditMethod.CreateStepLink(
                          m_Page.Component.Symbol.Child("LoopWashFactor"),
                          m_Page.Component,
                          InstrumentMethodSteps.EaInject);
            }

            // Relies on InitializeComponent having created m_ComboBoxPumpDevice and
            // m_CheckBoxSyncWithPump in the constructor.
            this.InitPumpSelectionController();
            new SharedDeviceComponent(m_Page.Component, m_Page.Component.Symbol).ReleaseEaStage =
                InstrumentMethodSteps.EaRelease;
        }

        private void InitInjectModeController(IEditorComponent editorComponent, IEditMethod editMethod)
        {
            var injectModeSymbol = m_Page.Component.Symbol.Child("InjectMode") as INumericProperty;
            if (injectModeSymbol != null)
            {
                m_InjectModeControl =
                    new RestrictedLegalValuesPropertyControl(injectModeSymbol, Properties.Resources.LabelTextInjectMode, editorComponent);
                // Each selection change runs the two-argument overload, which updates field
                // enablement with removeSteps true and then refreshes the cached user-program
                // flag.
                m_InjectModeControl.AttachToSelectedValueChanged(UpdateInjectModeUserDefinedProgram);
                // Places the mode control near the top of the page.
                m_InjectModeControl.Location = new System.Drawing.Point(0,13);
                var comboBox = m_InjectModeControl.GetComboBox();

                if (comboBox != null)
                {
                    // After placement, the control's inner combo box is moved 10 pixels right
                    // while keeping its vertical position.
                    comboBox.Location = new System.Drawing.Point(comboBox.Location.X + 10, comboBox.Location.Y);
                }
                this.Controls.Add(m_InjectModeControl);
            }
        }
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // removeSteps is true only in Edit mode; in other modes just the visible controls are
            // enabled or disabled.
            UpdateEnableFieldsInjectMode(m_Page.Component.EditMethod.Mode == EditMode.Edit);
        }

        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            // Both checks are needed: the link is null outside Edit mode and its value may be
            // absent; when present, the wash factor is set to 2 on each page leave.
            if ((m_StepLinkLoopWashFactor != null) && (m_StepLinkLoopWashFactor.PropertySymbolValue != null))
            {
                (m_StepLinkLoopWashFactor.PropertySymbolValue as INumericSymbolValue).Value = 2;
            }
        }
        private void Component_SessionEnterEvent(object sender, SessionEventArgs e)
        {
            // Re-reads the mode on session enter so subscribers learn of a user-program change
            // without touching field enablement.
            this.UpdateInjectModeUserDefinedProgram();
        }

        private void InitPumpSelectionController()
        {
            // The 'as' casts give null when a child is missing or of another property type, and
            // those nulls are passed to the controller unchanged.
            var pumpSymbol = m_Page.Component.Symbol.Child("PumpDevice") as IStringProperty;
            var syncWithPumpSymbol = m_Page.Component.Symbol.Child("SyncWithPump") as INumericProperty;
            m_PumpSelectionController = new PumpSelectorController(
                m_Page.Component, pumpSymbol, m_ComboBoxPumpDevice, syncWithPumpSymbol, m_CheckBoxSyncWithPump);
        }

        #region IInjectModeProvider implementation

        /// <summary>
        /// Gets a value indicating whether 'UserDefinedProgram' is selected as inject mode
        /// </summary>
        /// <value>
        /// 	<c>true</c> if 'UserDefinedProgram' is selected, otherwise <c>false</c>.
        /// </value>
        public bool IsInjectModeUserDefinedProgram
        {
            // Returns the cached value, which is refreshed only by
            // UpdateInjectModeUserDefinedProgram.
            get { return m_InjectModeUserDefinedProgram; }
        }

        /// <summary>
        /// Occurs, when <see cref="IsInjectModeUserDefinedProgram"/> has changed.
        /// </summary>
        public event EventHandler<EventArgs> InjectModeUserDefinedProgramChanged;

        #endregion

        #region event handling

        private void UpdateInjectModeUserDefinedProgram(object sender, EventArgs e)
        {
            this.UpdateEnableFieldsInjectMode(true);
            this.UpdateInjectModeUserDefinedProgram();
        }

        private void UpdateInjectModeUserDefinedProgram()
        {
            // Example: raw value 0 maps to UserProg, giving true; if the cached flag was false,
            // the change is stored and the event raised.
            bool isUserDefinedProgram = GetInjectMode() == InjectMode.UserProg;
            bool injectModeIsChanged = (m_InjectModeUserDefinedProgram != isUserDefinedProgram);
            if (!injectModeIsChanged)
            {
                return;
            }

            m_InjectModeUserDefinedProgram = isUserDefinedProgram;

            // Raised only when at least one handler is subscribed.
            if (InjectModeUserDefinedProgramChanged != null)
            {
                InjectModeUserDefinedProgramChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the inject mode currently selected in the inject mode control.
        /// </summary>
        private InjectMode GetInjectMode()
        {
            // A null value, or any value outside 0 to 3, yields Unknown.
            INumericSymbolValue lSymbolValue = m_InjectModeControl.GetSymbolValue();
            if (lSymbolValue.Value != null)
            {
                if (lSymbolValue.Value == 0)
                {
                    return InjectMode.UserProg;
                }

                if (lSymbolValue.Value == 1)
                {
                    return InjectMode.Partial;
                }

                if (lSymbolValue.Value == 2)
                {
                    return InjectMode.FullLoop;
                }

                if (lSymbolValue.Value == 3)
                {
                    return InjectMode.ulPickup;
                }
            }
            return InjectMode.Unknown;
        }

        /// <summary>
        /// The inject mode is changed, this function updated the controlls in order to
        /// enable or disable property fields, if required for the inject mode.
        /// </summary>
        private void UpdateEnableFieldsInjectMode(bool removeSteps)
        {
            // Resulting enablement: ulPickup enables the five transport fields and the first flush
            // volume; Partial enables both flush volumes; FullLoop enables both flush volumes and
            // loop overfill; UserProg and Unknown disable all of these fields.
            var injectMode = GetInjectMode();
            this.EnableFields(UlPickupControllers(), injectMode == InjectMode.ulPickup, removeSteps);

            bool flushEnabled = (injectMode == InjectMode.ulPickup) || (injectMode == InjectMode.Partial) || (injectMode == InjectMode.FullLoop);
            this.EnableField(m_PropertyStepTextBoxFlushVolume.Controller, flushEnabled, removeSteps);

            bool flush2Enabled = (injectMode == InjectMode.Partial) || (injectMode == InjectMode.FullLoop);
            this.EnableField(m_PropertyStepTextBoxFlushVolume2.Controller, flush2Enabled, removeSteps);


            bool fullLoopEnabled = injectMode == InjectMode.FullLoop;
            this.EnableField(m_PropertyStepTextBoxLoopOverfill.Controller, fullLoopEnabled, removeSteps);

        }

        private void EnableFields(IEnumerable<PropertyStepController> controllers, bool enabled, bool removeSteps)
        {
            foreach (var controller in controllers)
            {
                EnableField(controller, enabled, removeSteps);
            }
        }

        private void EnableField(PropertyStepController controller, bool enabled, bool removeSteps)
        {
            // The controller's control is optional; the editor component is switched regardless of
            // it.
            if (controller.Control != null)
            {
                controller.Control.Enabled = enabled;
            }
            // When removeSteps is set, the editor component's Enabled state follows the control's
            // as well.
            if (removeSteps)
            {
                controller.EditorComponent.Enabled = enabled;
            }
        }

        /// <summary>
        /// Yields the controllers of the five vial-transport fields, which are enabled only in
        /// ulPickup mode; the sequence is rebuilt on each call.
        /// </summary>
        private IEnumerable<PropertyStepController> UlPickupControllers()
        {
            yield return m_PropertyStepComboBoxTransportVialFrom.Controller;
            yield return m_PropertyStepComboBoxTransportVialTo.Controller;
            yield return m_PropertyStepTextBoxVialCapacity.Controller;
            yield return m_PropertyStepTextBoxLiquidHeight.Controller;
            yield return m_PropertyStepTextBoxVialPunctureDepth.Controller;
        }

        #endregion
    }
#pragma warning restore IDE0032 
}
