/*
 * Builds an editor page for an inlet device with a Mode dropdown that shows either a Pressure or a
 * Flow numeric control, depending on which mode value matches. The device-taking constructor
 * creates the control and aligns it inside the flow layout panel. Initialize then runs with the
 * host page: it sets the help topic, disables the page's editor component and subscribes to its
 * validation event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.Help;

using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public class PcmInletPage : UserControl, IInitPage
    {
        #region Constructors

        /// <summary>
        /// Only builds the designer layout; m_Inlet stays null and CreateControls is not called, so
        /// the panel stays empty.
        /// </summary>
        public PcmInletPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent must run first, because CreateControls adds to m_FlowLayoutPanel,
        /// which it creates.
        /// </summary>
        public PcmInletPage(IDevice inlet)
        {
            InitializeComponent();

            m_Inlet = inlet;

            CreateControls();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// The help topic is set only when the host page also implements IPageHelpSupport;
        /// otherwise that step is skipped.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            var helpPage = page as IPageHelpSupport;
            if (helpPage != null)
            {
                helpPage.TopicId = HelpTopicId.EditorPlugIn_InjectorLegacy_PCM;
            }

            m_Component = page.Component;
            // Stores the page's editor component, disables it and routes its PageValidationEvent
            // to the handler below.
            m_Component.Enabled = false;
            m_Component.PageValidationEvent += PageValidationEvent;
        }

        #endregion Public Methods

        #region Private Methods

        private void PageValidationEvent(object sender, PageValidationArgs e)
        {
        }

        private void CreateControls()
        {
            // Resolves, for the device's Mode property, the values tied to the Pressure and Flow
            // mode names; the conditions below compare against these two results.
            var pressure = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Pressure, m_Inlet, Properties.Mode);
            var flow = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Flow, m_Inlet, Properties.Mode);

            // Each Condition pairs a test on the Mode value with the controls it lists, so a value
            // equal to pressure goes with Pressure.Nominal and one equal to flow with
            // Flow.Nominal.
            var control = AdvancedControlFactory.Create(
                new AdvancedPropertyConditionalControlDefinition(
                    Properties.Mode,
                    InjectorLabels.Mode,
                    ControlType.Dropdown,
                    new List<Condition>
                    {
                        new Condition(
                            (elem) => elem == pressure,
                            new List<AdvancedPropertyControlDefinition>
                            {
                                new AdvancedPropertyControlDefinition(Properties.Pressure, InletLabels.Pressure, ControlType.NumericUpDown)
                            }),
                        new Condition(
                            (elem) => elem == flow,
                            new List<AdvancedPropertyControlDefinition>
                            {
                                new AdvancedPropertyControlDefinition(Properties.Flow, InletLabels.Flow, ControlType.NumericUpDown)
                            })
                    }),
                m_Inlet);

            // Margin is a Padding struct, so it is copied, changed and assigned back; its Bottom
            // cannot be set in place.
            var padding = control.Margin;
            padding.Bottom = SpaceMarginBottom;
            control.Margin = padding;

            m_FlowLayoutPanel.Controls.Add(control);

            // Alignment runs after the control is added, so the new labels are included.
            var layoutManager = new AdvancedControlsLayoutManager();
            layoutManager.AlignControlsAccordingToLabels(m_FlowLayoutPanel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PcmInletPage));
            m_FlowLayoutPanel = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // m_FlowLayoutPanel
            // 
            resources.ApplyResources(m_FlowLayoutPanel, "m_FlowLayoutPanel");
            m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // PcmInletPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_FlowLayoutPanel);
            Name = "PcmInletPage";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Private Methods

        #region Fields

        private readonly IDevice m_Inlet;
        private IEditorComponent m_Component;

        /// <summary>
        /// Bottom margin in pixels below the created control.
        /// </summary>
        private const int SpaceMarginBottom = 25;

        private IContainer components;
        private FlowLayoutPanel m_FlowLayoutPanel;

        #endregion Fields

        // ReSharper disable InconsistentNaming
        internal static class PossibleModes
        // ReSharper restore InconsistentNaming
        {
            #region Constants

            /// <summary>
            /// Mode names passed to the legal-value lookup in CreateControls.
            /// </summary>
            public const string Pressure = "Pressure";
            public const string Flow = "Flow";

            #endregion Constants
        }

        // ReSharper disable InconsistentNaming
        internal static class Properties
        // ReSharper restore InconsistentNaming
        {
            #region Constants

            public const string Mode = "Mode";

            /// <summary>
            /// Property paths bound to the numeric controls, each naming the Nominal member of
            /// Pressure or Flow.
            /// </summary>
            public const string Pressure = "Pressure.Nominal";
            public const string Flow = "Flow.Nominal";

            #endregion Constants
        }
    }
}
