/*
 * Builds the page for a split/splitless inlet: one Mode combo box whose definition lists four
 * conditions, each naming the inlet properties tied to a set of mode values. Mode labels are
 * turned into the inlet's numeric values once, when the device-taking constructor runs, and the
 * condition predicates compare the selected value against them. Initialize disables the editor
 * component and subscribes a validation handler; when validation fires on a modified method, the
 * handler passes the Mode property and 0 to MoveStepInStage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class SplitSplitlessPage : UserControl, IInitPage
    {
        /// <summary>
        /// Mode labels as named in the inlet's legal values for Mode.
        /// </summary>
        internal static class PossibleModes
        {
            public const String Split = "Split";
            public const String Splitless = "Splitless";
            public const String PulsedSplit = "PulsedSplit";
            public const String PulsedSplitless = "PulsedSplitless";
        }

        /// <summary>
        /// Inside this class the name Properties resolves to this nested class, not to the
        /// plug-in's Properties namespace.
        /// </summary>
        internal static class Properties
        {
            public const String Mode = "Mode";
            public const String PulseTime = "PulseTime";
            public const String PulsePressure = "PulsePressure";
            public const String SplitRatio = "SplitRatio";
            public const String PurgeTime = "PurgeTime";
            public const String PurgeFlow = "PurgeFlow";
            public const String FlowEquilibrationTime = "FlowEquilibrationTime";
            public const String PressureEquilibrationTime = "PressureEquilibrationTime";
        }

        /// <summary>
        /// Set only by the device-taking constructor; the validation handler checks it for null.
        /// </summary>
        private readonly IDevice m_Inlet;
        /// <summary>
        /// Set in Initialize; the validation handler reads its edit method.
        /// </summary>
        private IEditorComponent m_Component;
        /// <summary>
        /// Pixels set as the Mode control's bottom margin.
        /// </summary>
        private const Int32 SpaceMarginBottom = 25;

        /// <summary>
        /// Designer-only constructor: no inlet, no controls, and the validation handler will skip
        /// its work.
        /// </summary>
        public SplitSplitlessPage()
        {
            InitializeComponent();
        }

        public SplitSplitlessPage(IDevice inlet)
        {
            InitializeComponent();
            m_Inlet = inlet;

            CreateControls();
        }

        private void CreateControls()
        {
            // The pulsed modes are looked up with the Try variant, while Split and Splitless use
            // the plain lookup.
            var modePulsedSplit = AdvancedControlsHelper.TryGetNumericValueFormLegalValue(PossibleModes.PulsedSplit, m_Inlet, Properties.Mode);
            var modePulsedSplitless = AdvancedControlsHelper.TryGetNumericValueFormLegalValue(PossibleModes.PulsedSplitless, m_Inlet, Properties.Mode);
            var modeSplit = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Split, m_Inlet, Properties.Mode);
            var modeSplitless = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Splitless, m_Inlet, Properties.Mode);

            // Conditions are not exclusive: for PulsedSplit the first, second and fourth match
            // (pulse time and pressure, split ratio, both equilibration times); for Splitless the
            // third and fourth match (purge time and flow, equilibration times). The last
            // predicate is always true, so the equilibration times are listed for every mode.
            var modeControl = AdvancedControlFactory.TryCreate(new AdvancedPropertyConditionalControlDefinition(Properties.Mode,
                                                                        InletLabels.Mode,
                                                                        ControlType.ComboBox,
                                                                        new List<Condition> {new Condition(item => item == modePulsedSplit || item == modePulsedSplitless, 
                                                                                                new List<AdvancedPropertyControlDefinition> { 
                                                                                                    new AdvancedPropertyControlDefinition(Properties.PulseTime, InletLabels.PulseTime, ControlType.Default),
                                                                                                    new AdvancedPropertyControlDefinition(Properties.PulsePressure, InletLabels.PulsePressure, ControlType.Default)
                                                                                                }), 
                                                                                            new Condition(item => item == modeSplit || item == modePulsedSplit, 
                                                                                                new List<AdvancedPropertyControlDefinition> { 
                                                                                                    new AdvancedPropertyControlDefinition(Properties.SplitRatio, InletLabels.SplitRatio, ControlType.Default)
                                                                                                }),
                                                                                            new Condition(item => item == modeSplitless || item == modePulsedSplitless,
                                                                                                new List<AdvancedPropertyControlDefinition> { 
                                                                                                    new AdvancedPropertyControlDefinition(Properties.PurgeTime, InletLabels.PurgeTime, ControlType.Default),
                                                                                                    new AdvancedPropertyControlDefinition(Properties.PurgeFlow, InletLabels.PurgeFlow, ControlType.Default)
                                                                                                }), 
                                                                                            new Condition(item => true,
                                                                                                new List<AdvancedPropertyControlDefinition> { 
                                                                                                     new AdvancedPropertyControlDefinition(Properties.FlowEquilibrationTime, InletLabels.FlowEquilibrationTime, ControlType.Default),
                                                                                                     new AdvancedPropertyControlDefinition(Properties.PressureEquilibrationTime, InletLabels.PressureEquilibrationTime, ControlType.Default)
                                                                                                })
                                                                        }), m_Inlet);
            // TryCreate may give null, in which case the panel stays empty.
            if (modeControl != null)
            {
                // Padding is a struct, so it is copied, edited and written back.
                var padding = modeControl.Margin;
                padding.Bottom = SpaceMarginBottom;
                modeControl.Margin = padding;

                m_FlowLayoutPanel.Controls.Add(modeControl);
            }
            // Runs even when no Mode control was added.
            new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowLayoutPanel);
        }
        #region implementation of IInitPage

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // The help topic is set only when the page supports help; other page types are
            // accepted.
            if (page is IPageHelpSupport)
            {
                (page as IPageHelpSupport).TopicId = HelpTopicId.SplitSplitlessInlet;
            }
            m_Component = page.Component;
            // The component starts disabled whenever this page is initialized.
            m_Component.Enabled = false;
            // Each call to Initialize adds one more subscription to the same handler.
            m_Component.PageValidationEvent += PageValidationEvent;
        }
        private void PageValidationEvent(object sender, PageValidationArgs e)
        {
            // Does nothing until the edited method is marked modified, and also when built without
            // an inlet or before Initialize.
            if (m_Inlet != null && m_Component != null && m_Component.EditMethod.Modified)
            {
                // Passes the inlet's Mode child and 0 to the helper along with the edit method.
                AdvancedControlsHelper.MoveStepInStage(m_Inlet.Child(Properties.Mode), 0, m_Component.EditMethod);
            }
        }

        #endregion
    }
}
