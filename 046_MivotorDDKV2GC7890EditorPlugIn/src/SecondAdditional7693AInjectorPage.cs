/*
 * Builds an editor page for an injector device with two groups of controls: a Speed combo box that
 * carries five speed fields under a condition matching the device's numeric value for Variable,
 * and a solvent-saver control that pairs an enable property with a value property. The
 * device-taking constructor adds these to the top and bottom flow panels, aligns each panel by its
 * labels, then sizes the scroll area from the panels. Initialize stores the page and its
 * component, and until it runs the enable setters do nothing because SetEnabled needs both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class SecondAdditional7693AInjectorPage : UserControl, IInitPage, IGcPage
    {
        /// <summary>
        /// Property names looked up on the injector device by the factory and helper calls.
        /// </summary>
        private const String m_SpeedProperty = "Speed";
        private const String m_EnableSolventSaverProperty = "EnableSolventSaver";
        private const String m_SolventSaverProperty = "SolventSaver";

        /// <summary>
        /// Mode labels; only Variable is converted to a numeric value and compared against the
        /// combo selection.
        /// </summary>
        internal static class PossibleModes
        {
            public const String Slow = "Slow";
            public const String Fast = "Fast";
            public const String Variable = "Variable";
        }

        /// <summary>
        /// Child properties of Speed, listed as the controls under the Variable condition.
        /// </summary>
        internal static class SpeedProperties
        {
            public const String InjectSpeed = "InjectSpeed";
            public const String SampleDrawSpeed = "SampleDrawSpeed";
            public const String SampleDispSpeed = "SampleDispSpeed";
            public const String SolventDrawSpeed = "SolventDrawSpeed";
            public const String SolventDispSpeed = "SolventDispSpeed";
        }

        private readonly IDevice m_Injector;
        private IEditorComponent m_Component;
        private IPage m_Page;

        /// <summary>
        /// Pixels set as the speed control's bottom margin, separating it from whatever follows in
        /// the top panel.
        /// </summary>
        private const int SpaceMarginBottom = 25;
        /// <summary>
        /// Pixels added to both the width and the height of AutoScrollMinSize.
        /// </summary>
        private const int SpaceAutoScroll = 10;

        /// <summary>
        /// Builds only the designer layout; no device is stored and CreateControls is not called,
        /// so no property controls exist.
        /// </summary>
        public SecondAdditional7693AInjectorPage()
        {
            InitializeComponent();
        }

        public SecondAdditional7693AInjectorPage(IDevice injector)
        {
            // Must come before CreateControls, which adds controls to panels that
            // InitializeComponent creates.
            InitializeComponent();
            m_Injector = injector;

            CreateControls();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as IPageHelpSupport).TopicId = HelpTopicId.AdditionalInjector;
            // Kept for SetEnabled, which does nothing while either the page or the component is
            // unset.
            m_Page = page;
            m_Component = page.Component;
        }

        private void CreateControls()
        {
            // Looks up the number the device uses for the Variable label of Speed, so the
            // condition below can compare combo values against it.
            double variableMode = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Variable, m_Injector, m_SpeedProperty);

            var speedControl = AdvancedControlFactory.TryCreate(new AdvancedPropertyConditionalControlDefinition(m_SpeedProperty,
                InjectorLabels.Speed, ControlType.ComboBox,
                new List<Condition> { new Condition(item => item == variableMode,
                    new List<AdvancedPropertyControlDefinition> { new AdvancedPropertyControlDefinition(SpeedProperties.InjectSpeed, InjectorLabels.InjectSpeed, ControlType.Default),
                                                                  new AdvancedPropertyControlDefinition(SpeedProperties.SampleDispSpeed, InjectorLabels.SampleDispSpeed, ControlType.Default),
                                                                  new AdvancedPropertyControlDefinition(SpeedProperties.SampleDrawSpeed, InjectorLabels.SampleDrawSpeed, ControlType.Default),
                                                                  new AdvancedPropertyControlDefinition(SpeedProperties.SolventDispSpeed, InjectorLabels.SolventDispSpeed, ControlType.Default),
                                                                  new AdvancedPropertyControlDefinition(SpeedProperties.SolventDrawSpeed, InjectorLabels.SolventDrawSpeed, ControlType.Default) }) }), m_Injector);
            // The factory call is a Try variant, so a null result leaves the top panel with only
            // its separator.
            if (speedControl != null)
            {
                // Margin is a Padding struct, so it is copied, changed and assigned back; setting
                // Margin.Bottom directly on the property would not compile.
                var padding = speedControl.Margin;
                padding.Bottom = SpaceMarginBottom;
                speedControl.Margin = padding;

                m_TopFlowPanel.Controls.Add(speedControl);
            }
            // One layout manager aligns both panels, each on its own.
            var layoutManager = new AdvancedControlsLayoutManager();
            layoutManager.AlignControlsAccordingToLabels(m_TopFlowPanel);

            var solventSaverControl = AdvancedControlFactory.CreateControlledPropertyControl(m_Injector, m_EnableSolventSaverProperty, m_SolventSaverProperty, InjectorLabels.EnableSolventSaver, InjectorLabels.SolventSaver);
            if (solventSaverControl != null)
            {
                m_BottomFlowPanel.Controls.Add(solventSaverControl);
                layoutManager.AlignControlsAccordingToLabels(m_BottomFlowPanel);
            }

            // Width is the wider panel plus 10 and height is the table's top offset plus both
            // panel heights plus 10; e.g. panel widths 300 and 420, offset 0 and heights 200 and
            // 80 give 430 by 290.
            AutoScrollMinSize = new Size(Math.Max(m_TopFlowPanel.Size.Width, m_BottomFlowPanel.Size.Width) + SpaceAutoScroll,
                                         m_TableLayoutPanel.Location.Y + m_TopFlowPanel.Size.Height + m_BottomFlowPanel.Size.Height + SpaceAutoScroll);
        }

        private void SetEnabled(Boolean enabled)
        {
            if (m_Page != null && m_Component != null)
            {
                // The page is always switched, but the component follows only when the edited
                // method is already marked modified.
                m_Page.Enabled = enabled;
                if (m_Component.EditMethod.Modified)
                {
                    m_Component.Enabled = enabled;
                }
            }
        }

        #region implementation of IInitPage and IGcPage

        public IDevice Device
        {
            get { return m_Injector; }
        }

        public string DeviceName
        {
            get { return m_Injector.Name; }
        }

        public int? GcSide
        {
            // Always null for this page.
            get { return null; }
        }

        public bool PageEnabled
        {
            // Both setters share SetEnabled, so hiding from the wizard only disables and never
            // changes visibility.
            set { SetEnabled(value); }
        }

        public bool ShowPageInWizard
        {
            set { SetEnabled(value); }
        }

        #endregion
    }
}
