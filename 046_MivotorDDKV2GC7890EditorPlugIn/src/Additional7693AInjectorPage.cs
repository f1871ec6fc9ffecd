/*
 * Builds the editor page for an injector device, made of one conditional control driven by the
 * injector's mode property. The constructor stores the device and the flag that picks the mode
 * property name, then calls CreateControls. CreateControls resolves the numeric values of the
 * named modes, pairs predicates on the selected mode value with lists of property controls, and
 * adds the result to the flow layout. Initialize runs later and stores the page and its component,
 * which SetEnabled needs. PageEnabled and ShowPageInWizard both route to SetEnabled, and Device,
 * DeviceName and GcSide expose the device through IGcPage.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class Additional7693AInjectorPage : UserControl, IInitPage, IGcPage
    {
        /// <summary>
        /// Device whose properties every control binds to. The designer constructor leaves it null,
        /// so DeviceName would throw on a page built that way.
        /// </summary>
        readonly IDevice m_Injector;
        IEditorComponent m_Component;
        IPage m_Page;
        /// <summary>
        /// Picks which mode property name is read: Mode6890 when true, Mode7890 otherwise.
        /// </summary>
        readonly bool m_Is6890;

        /// <summary>
        /// Extra bottom margin in pixels under the conditional control. It separates that control
        /// from whatever the flow layout places after it.
        /// </summary>
        private const int SpaceMarginBottom = 25;

        #region Embedded Classes

        /// <summary>
        /// Property names on the injector device. Only the mode property's name depends on
        /// m_Is6890.
        /// </summary>
        internal static class Injector7693AProperties
        {
            public const string Mode7890 = "Mode";
            public const string Mode6890 = "InjectMode";
            public const string AirGap = "AirGap";
            public const string L2Volume = "L2Volume";
            public const string L2AirGap = "L2AirGap";
            public const string L3Volume = "L3Volume";
            public const string L3AirGap = "L3AirGap";
            public const string InjectCount = "InjectCount";
            public const string InjectDelay = "InjectDelay";
        }

        /// <summary>
        /// Legal-value names of the mode property. CreateControls turns them into the numeric
        /// values that the condition predicates compare against.
        /// </summary>
        internal static class PossibleModes
        {
            public const string Normal = "Normal";
            public const string Layer2 = "Layer_2";
            public const string Layer3 = "Layer_3";
            public const string Lvi = "LVI";
        }

        #endregion Embedded Classes

        /// <summary>
        /// Only lays out designer components. It adds no controls and leaves m_Injector null.
        /// </summary>
        public Additional7693AInjectorPage()
        {
            InitializeComponent();
        }

        public Additional7693AInjectorPage(IDevice injector,bool is6890)
        {
            InitializeComponent();
            m_Injector = injector;
            m_Is6890 = is6890;
            // Must run after both fields are assigned, because it reads m_Injector and m_Is6890.
            CreateControls();
        }

        /// <summary>
        /// Initializes the ui.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="editMethod"></param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            var pageHelpSupport = page as IPageHelpSupport;
            if (pageHelpSupport != null)
            {
                pageHelpSupport.TopicId = GcHelpIds.Injector7693A;
            }

            m_Page = page;
            m_Component = page.Component;
        }

        /// <summary>
        /// Does nothing until Initialize has stored the page and component, so earlier PageEnabled
        /// or ShowPageInWizard calls are lost. The page's Enabled always follows the value, but the
        /// component's Enabled follows it only while the edit method is modified.
        /// </summary>
        private void SetEnabled(bool enabled)
        {
            if (m_Page != null && m_Component != null)
            {
                m_Page.Enabled = enabled;
                if (m_Component.EditMethod.Modified)
                {
                    m_Component.Enabled = enabled;
                }
            }
        }

        private void CreateControls()
        {
            string injectModeProperty = m_Is6890 ? Injector7693AProperties.Mode6890 : Injector7693AProperties.Mode7890;
            // Numeric values of Layer_2 and Layer_3 among the mode property's legal values,
            // captured by the condition predicates below.
            double valLayer2 = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Layer2, m_Injector, injectModeProperty);
            double valLayer3 = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Layer3, m_Injector, injectModeProperty);

            /* airgap */
            var airgapDefinition = new AdvancedPropertyConditionalControlDefinition(injectModeProperty, InjectorLabels.Mode, ControlType.LegalValues, new List<Condition>()
            {
                new Condition(elem => true,new List<AdvancedPropertyControlDefinition>()
                {
                new AdvancedPropertyControlDefinition(Injector7693AProperties.AirGap,InjectorLabels.AirGap)
                })
                ,new Condition(elem => elem == valLayer2 || elem == valLayer3 ,new List<AdvancedPropertyControlDefinition>()
                  {
                new AdvancedPropertyControlDefinition(Injector7693AProperties.L2AirGap,InjectorLabels.L2AirGap),
                new AdvancedPropertyControlDefinition(Injector7693AProperties.L2Volume,InjectorLabels.L2Volume)
                  })
                ,new Condition(elem => elem == valLayer3,new List<AdvancedPropertyControlDefinition>()
                {
                new AdvancedPropertyControlDefinition(Injector7693AProperties.L3AirGap,InjectorLabels.L3AirGap),
                new AdvancedPropertyControlDefinition(Injector7693AProperties.L3Volume,InjectorLabels.L3Volume)
                 })
 });
            // The first condition is always true, so AirGap is listed for every mode. Layer_2 or
            // Layer_3 adds the L2 fields, and Layer_3 adds the L3 fields. For example, selecting
            // Layer_3 matches all three conditions and yields AirGap, L2AirGap, L2Volume, L3AirGap
            // and L3Volume.
            var airgapControl = AdvancedControlFactory.Create(airgapDefinition, m_Injector);

            // Margin is a struct, so it is copied, changed and assigned back; setting Bottom on
            // the property directly would not compile.
            var airgapMargin = airgapControl.Margin;
            airgapMargin.Bottom = SpaceMarginBottom;
            airgapControl.Margin = airgapMargin;
            m_FlowLayout.Controls.Add(airgapControl);

            // The Try variant returns a nullable value, because LVI need not be a legal mode. When
            // it is absent, the predicate below always returns false.
            var valLvi = AdvancedControlsHelper.TryGetNumericValueFormLegalValue(PossibleModes.Lvi, m_Injector, injectModeProperty);

            // Looks up the mode's legal-values control inside the built control by property name.
            // If it is not found, InjectCount and InjectDelay are never added.
            var legalValuesControl = AdvancedControlsHelper.FindControlWithName<LegalValuesPropertyControl>(injectModeProperty, airgapControl);
            if (legalValuesControl != null)
            {
                legalValuesControl.AddEnableCondition(new Condition(elem => valLvi != null && elem == valLvi.Value, new List<AdvancedPropertyControlDefinition>()
                {
                    new AdvancedPropertyControlDefinition(Injector7693AProperties.InjectCount, InjectorLabels.InjectCount),
                    new AdvancedPropertyControlDefinition(Injector7693AProperties.InjectDelay, InjectorLabels.InjectDelay)
                }),airgapControl);
            }

            // Runs after every control is added, so all of them take part in label alignment.
            new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowLayout);
        }

        public IDevice Device
        {
            get { return m_Injector; }
        }

        public string DeviceName
        {
            get
            {
                return m_Injector.Name;
            }
        }

        public int? GcSide
        {
            // This page is not tied to a GC side.
            get { return null; }
        }

        public bool PageEnabled
        {
            set
            {
                SetEnabled(value);
            }
        }

        public bool ShowPageInWizard
        {
            set
            {
                SetEnabled(value);
            }
        }
    }
}
