/*
 * Builds a method-editor page for a PTV inlet device: one mode combo box, plus numeric fields tied
 * to conditions on the selected mode. The constructor that takes the inlet maps each mode name to
 * the device's numeric legal value. It then declares a conditional control definition keyed on
 * those numbers and passes it to the shared control factory, which returns one composite control
 * for the flow panel. The editor host calls Initialize later, which sets the help topic, disables
 * the page component and subscribes to page validation. On validation the Mode step is moved to
 * the front of its stage whenever the edited method is flagged as modified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public class PtvInletPage : UserControl, IInitPage
    {
        #region Nested types
        
        /// <summary>
        /// Names of the inlet device's child properties, used as keys in the control definitions
        /// below.
        /// </summary>
        internal static class Properties
        {
            public const string Mode = "Mode";
            public const string PulseTime = "PulseTime";
            public const string PulsePressure = "PulsePressure";
            public const string SplitRatio = "SplitRatio";
            public const string PurgeTime = "PurgeTime";
            public const string PurgeFlow = "PurgeFlow";
            public const string FlowEquilibrationTime = "FlowEquilibrationTime";
            public const string PressureEquilibrationTime = "PressureEquilibrationTime";
            public const string VentFlow = "VentFlow";
            public const string VentEndTime = "VentEndTime";
            public const string VentPressure = "VentPressure";
        }
       
        /// <summary>
        /// Mode names as legal values of the Mode property; CreateControls converts each to its
        /// numeric value because the conditions compare numbers, not names.
        /// </summary>
        internal static class PossibleModes
        {
            public const string Split = "Split";
            public const string Splitless = "Splitless";
            public const string PulsedSplit = "PulsedSplit";
            public const string PulsedSplitless = "PulsedSplitless";
            public const string SolventVent = "SolventVent";
        }
        
        #endregion

        #region Public Interface

        /// <summary>
        /// Default Ctor for deployment - NOT RECOMMENDED
        /// </summary>
        public PtvInletPage()
        {
           // Only InitializeComponent runs here, so m_Inlet stays null, no controls are created
           // and PageValidationEvent never moves a step.
           InitializeComponent();
        }

        public PtvInletPage(IDevice inlet)
        {
            InitializeComponent();
            // The inlet must be set before CreateControls, which reads its Mode legal values and
            // passes it to the control factory.
            m_Inlet = inlet;
            CreateControls();
        }

        #endregion
        readonly IDevice m_Inlet;
        /// <summary>
        /// Set by Initialize and null until then, which PageValidationEvent checks for.
        /// </summary>
        IEditorComponent m_Component;

        #region IInitPage
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            if (page is IPageHelpSupport)
            {
                (page as IPageHelpSupport).TopicId = HelpTopicId.GCInletPTV;
            }
           
            m_Component = page.Component;
            // The page component starts disabled here, and nothing in this class enables it again.
            m_Component.Enabled = false;
            m_Component.PageValidationEvent += PageValidationEvent;
        }
        #endregion
        /// <summary>
        /// Bottom margin, in pixels, set on the mode control so that whatever follows it in the
        /// flow panel keeps a 25-pixel gap.
        /// </summary>
        const int SpaceMarginBottom = 25;

        /// <summary>
        /// Acts only when both the inlet and the component are known and the edited method is
        /// flagged Modified, so an unmodified method is left untouched.
        /// </summary>
        void PageValidationEvent(object sender, PageValidationArgs e)
        {
            // if Edit Method Modified -> move the step for "Mode" to the first position in its stage (workaround)
            if (m_Inlet != null && m_Component != null && m_Component.EditMethod.Modified)
            {
                // Index 0 puts the Mode step ahead of the other steps in the same stage, such as
                // the PulseTime or SplitRatio steps whose controls are conditioned on the mode.
                AdvancedControlsHelper.MoveStepInStage(m_Inlet.Child(@"Mode"), 0, m_Component.EditMethod);
            }
        }

        void CreateControls()
        {
            // Each call maps a mode name to the number the device lists for it on the Mode
            // property; the condition lambdas below capture these locals.
            double modePulsedSplit = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.PulsedSplit, m_Inlet, Properties.Mode);
            double modePulsedSplitless = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.PulsedSplitless, m_Inlet, Properties.Mode);
            double modeSplit = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Split, m_Inlet, Properties.Mode);
            double modeSplitless = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Splitless, m_Inlet, Properties.Mode);
            double modeSolventVent = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.SolventVent, m_Inlet, Properties.Mode); ;

            // Each Condition pairs a predicate on the numeric mode with the fields it governs, and
            // one mode can satisfy several. For example, PulsedSplit matches the pulse,
            // split-ratio and always-true conditions, which gives PulseTime, PulsePressure,
            // SplitRatio and both equilibration times.
            AdvancedPropertyConditionalControlDefinition modeDefinition = new AdvancedPropertyConditionalControlDefinition(
                Properties.Mode, 
                    InletLabels.Mode, 
                        ControlType.ComboBox, 
                            conditionalControls: new List<Condition>
                            {
                        
                        // MODE PulsedSplit, PulsedSplitless    should add these parameters
                        new Condition(item => item == modePulsedSplit || item == modePulsedSplitless, 
                            definitions: new List<AdvancedPropertyControlDefinition>
                            {
                                new AdvancedPropertyControlDefinition(Properties.PulseTime, InletLabels.PulseTime, ControlType.NumericInteger),
                                new AdvancedPropertyControlDefinition(Properties.PulsePressure, InletLabels.PulsePressure, ControlType.NumericInteger)
                            }),

                        // MODE Split, PulsedSplit
                        new Condition( item => item ==  modeSplit || item == modePulsedSplit, // MODE Split, PulsedSplit
                            definitions: new List<AdvancedPropertyControlDefinition>
                            {
                                new AdvancedPropertyControlDefinition(Properties.SplitRatio, InletLabels.SplitRatio, ControlType.NumericInteger),
                            }),
               
                        // Mode Splitless, PulsedSplitless, SolventVent - PurgeTime, PurgeFlow
                        new Condition( item => item == modeSplitless || item == modePulsedSplitless || item == modeSolventVent,
                            definitions: new List<AdvancedPropertyControlDefinition>
                            {
                                new AdvancedPropertyControlDefinition(Properties.PurgeTime, InletLabels.PurgeTime, ControlType.NumericInteger),
                                new AdvancedPropertyControlDefinition(Properties.PurgeFlow, InletLabels.PurgeFlow, ControlType.NumericInteger),
                             }),

                        new Condition( item => true,
                         definitions: new List<AdvancedPropertyControlDefinition>
                        {
                            // all modes - FlowEquilibrationTime, PressureEquilibrationTime
                            new AdvancedPropertyControlDefinition( Properties.FlowEquilibrationTime, InletLabels.FlowEquilibrationTime, ControlType.NumericInteger),
                            new AdvancedPropertyControlDefinition( Properties.PressureEquilibrationTime, InletLabels.PressureEquilibrationTime, ControlType.NumericInteger)
                         }),

                        // Mode SolventVent  - VentFlow, VentEndTime, VentPressure
                         new Condition( item => item == modeSolventVent, 
                         definitions: new List<AdvancedPropertyControlDefinition>
                            {
                                new AdvancedPropertyControlDefinition( Properties.VentPressure, InletLabels.VentPressure, ControlType.NumericInteger),
                                new AdvancedPropertyControlDefinition( Properties.VentFlow, InletLabels.VentFlow, ControlType.NumericInteger),
                                new AdvancedPropertyControlDefinition( Properties.VentEndTime, InletLabels.VentEndTime, ControlType.NumericInteger),
                            })
                    });

            // TryCreate can return null; the panel then gets no mode control and only the
            // alignment below runs.
            Control control = AdvancedControlFactory.TryCreate(modeDefinition, m_Inlet);
            if (control != null)
            {
                // Padding is a struct, so the margin is copied, changed and assigned back;
                // assigning control.Margin.Bottom directly would not compile.
                Padding padding = control.Margin;
                padding.Bottom = SpaceMarginBottom;
                control.Margin = padding;

                m_FlowLayoutPanel.Controls.Add(control);
            }

            // Alignment runs after the control is added so it covers everything now in the panel.
            new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowLayoutPanel);
        }

        #region Component Designer generated code

        IContainer components;
        FlowLayoutPanel m_FlowLayoutPanel;

        /// <summary>
        /// Designer dispose pattern: the components container is released only on explicit
        /// disposal, then the base UserControl disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the flow panel and applies its settings from the class's resources by name, with
        /// layout suspended until all settings are in place.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PtvInletPage));
            m_FlowLayoutPanel = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // m_FlowLayoutPanel
            // 
            resources.ApplyResources(m_FlowLayoutPanel, "m_FlowLayoutPanel");
            m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // PtvInletPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_FlowLayoutPanel);
            Name = "PtvInletPage";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
