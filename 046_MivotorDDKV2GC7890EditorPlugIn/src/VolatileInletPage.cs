/*
 * Builds the inlet page of an instrument method editor from a device. The device constructor
 * creates a Mode combo box whose dependent text boxes are chosen by per-mode conditions, adds it
 * to the flow panel and aligns the controls by their labels. Initialize must run afterwards. It
 * sets the help topic, keeps the page component, disables it and subscribes to page validation.
 * Validation then repositions the Mode step only when the method was modified.
 */
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.Symbols;
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class VolatileInletPage : UserControl, IInitPage
    {
        /// <summary>
        /// Only the device constructor assigns this, so it stays null for the parameterless
        /// constructor.
        /// </summary>
        private readonly IDevice m_Inlet;
        private const int SpaceMarginBottom = 25;
        private IEditorComponent m_Component;

        /// <summary>
        /// Legal-value names of the Mode property, turned into numeric values in CreateControls.
        /// </summary>
        internal static class PossibleModes
        {
            public const string Split = "Split";
            public const string Splitless = "Splitless";
            public const string Direct = "Direct";
        }

        /// <summary>
        /// Child property names on the inlet device that the generated controls bind to.
        /// </summary>
        internal static class Properties
        {
            public const string Mode = "Mode";
            public const string SplitRatio = "SplitRatio";
            public const string PurgeTime = "PurgeTime";
            public const string PurgeFlow = "PurgeFlow";
            public const string SamplingEnd = "SamplingEnd";
        }

        /// <summary>
        /// Lays out the designer panel only: no controls are created and m_Inlet stays null.
        /// </summary>
        public VolatileInletPage()
        {
            InitializeComponent();
        }

        public VolatileInletPage(IDevice inlet)
        {
            InitializeComponent();
            m_Inlet = inlet;
            CreateControls();
        }

        private void CreateControls()
        {
            // The conditions compare the combo box's numeric value, so each mode name is first
            // mapped to the number the device uses for it.
            double splitMode = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Split, m_Inlet, Properties.Mode);
            double splitlessMode = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Splitless, m_Inlet, Properties.Mode);
            double directMode = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Direct, m_Inlet, Properties.Mode);
            // Conditions may overlap: Split shows SplitRatio, Splitless matches two conditions and
            // shows PurgeTime, PurgeFlow and SamplingEnd, and Direct shows only SamplingEnd.
            var control = AdvancedControlFactory.TryCreate(new AdvancedPropertyConditionalControlDefinition(Properties.Mode, InletLabels.Mode, ControlType.ComboBox, new List<Condition>
                {
                    new Condition(item => item == splitMode, new List<AdvancedPropertyControlDefinition>()
                    {
                        new AdvancedPropertyControlDefinition(Properties.SplitRatio, InletLabels.SplitRatio, ControlType.TextBox)
                    }),
                    new Condition(item => item == splitlessMode, new List<AdvancedPropertyControlDefinition>()
                    {
                        new AdvancedPropertyControlDefinition(Properties.PurgeTime, InletLabels.PurgeTime, ControlType.TextBox),
                        new AdvancedPropertyControlDefinition(Properties.PurgeFlow, InletLabels.PurgeFlow, ControlType.TextBox)
                    }),
                    new Condition(item => item == splitlessMode || item == directMode, new List<AdvancedPropertyControlDefinition>()
                    {
                        new AdvancedPropertyControlDefinition(Properties.SamplingEnd , InletLabels.SamplingEnd, ControlType.TextBox)
                    })
                }), m_Inlet);
            // TryCreate can return null, in which case nothing is added but the panel is still
            // aligned.
            if(control != null)
            {
                // Margin is a Padding struct, so it is copied, changed and reassigned to give a
                // 25-pixel bottom gap.
                var padding = control.Margin;
                padding.Bottom = SpaceMarginBottom;
                control.Margin = padding;
                m_FlowLayoutPanel.Controls.Add(control);
            }            
            // Runs after the control is added so the alignment includes it.
            new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowLayoutPanel);
        }
        
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            if (page is IPageHelpSupport)
            {
                (page as IPageHelpSupport).TopicId = HelpTopicId.InstrumentMethodEditor_pageInlet;
            }

            m_Component = page.Component;
            m_Component.Enabled = false;
            m_Component.PageValidationEvent += PageValidationEvent;
        }

        private void PageValidationEvent(object sender, PageValidationArgs e)
        {
            // Skips the step move before Initialize, for a page without a device, or when the
            // method is unchanged.
            if (m_Inlet != null && m_Component != null && m_Component.EditMethod.Modified)
            {
                AdvancedControlsHelper.MoveStepInStage(m_Inlet.Child("Mode"), 0, m_Component.EditMethod);
            }
        }
    }
}
