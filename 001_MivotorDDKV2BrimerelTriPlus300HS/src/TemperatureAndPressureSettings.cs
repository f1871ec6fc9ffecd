/*
 * Builds the temperature and pressure editing page from its designer layout. Once Initialize is
 * called with the page and method, it ties each field's enabled state to another control's value.
 * Each temperature textbox follows its own control checkbox, and the four auxiliary pressure
 * fields follow the pressurization mode combobox through separate conditions. Two of the
 * checkboxes are exposed to code outside the page.
 */
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;
namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
    /// <summary>
    /// This page shows the temperature and pressure settings.
    /// </summary>
    public partial class TemperatureAndPressureSettings : UserControl, IInitPage
    {
        /// <summary>
        /// Initializes a new instance of the TemperatureAndPressureSettings class.
        /// </summary>
        public TemperatureAndPressureSettings()
        {
            // Creates and lays out every child control; Initialize relies on these fields already
            // existing.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes properties panel for method editor.
        /// </summary>
        /// <param name="page">page value.</param>
        /// <param name="editMethod">editMethod value.</param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.BasicInjectorComponent")]
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // Each checkbox's controller drives only the matching temperature textbox, and no
            // EnableCondition is given, unlike the mode-based controllers below.
            new EnableController(page.Component, m_OvenControlCheckbox.Controller).ControlledItems.Add(m_OvenControlTextbox);
            new EnableController(page.Component, m_ManifoldControlCheckbox.Controller).ControlledItems.Add(m_ManifoldControlTextbox);
            new EnableController(page.Component, m_TransferLineControlCheckbox.Controller).ControlledItems.Add(m_TransferLineControlTextbox);
            // Four controllers watch the same mode value, one per auxiliary field, so each field's
            // state depends only on its own condition. Traced: mode 1 enables flow and pressure,
            // mode 2 enables time and pressure, and mode 3 enables volume and time.
            new EnableController(page.Component, m_PressurizationModeCombobox.Controller)
            {
                ControlledItems = { m_AuxVolumeTextbox },
                EnableCondition = x => (int)x == 3
            };
            new EnableController(page.Component, m_PressurizationModeCombobox.Controller)
            {
                ControlledItems = { m_AuxTimeTextbox },
                EnableCondition = x => (int)x > 1
            };
            new EnableController(page.Component, m_PressurizationModeCombobox.Controller)
            {
                ControlledItems = { m_AuxPressureTextbox },
                EnableCondition = x => !((int)x == 3)
            };
            new EnableController(page.Component, m_PressurizationModeCombobox.Controller)
            {
                ControlledItems = { m_AuxFlowTextbox },
                EnableCondition = x => (int)x == 1
            };
            (page as IPageHelpSupport).TopicId = (HelpTopicId)32500100;    
        }

       /// <summary>
       /// Gets TransferLineControlCheckBox.
       /// </summary>
        public PropertyStepCheckBox TransferLineControlCheckBox
        {
            get
            {
                // Returns the designer-created checkbox itself, so callers act on the live
                // control.
                return m_TransferLineControlCheckbox;
            }
        }

        /// <summary>
        /// Gets ManifoldControlCheckBox.
        /// </summary>
        public PropertyStepCheckBox ManifoldControlCheckBox
        {
            get
            {
                return m_ManifoldControlCheckbox;
            }
        }
    }
}
