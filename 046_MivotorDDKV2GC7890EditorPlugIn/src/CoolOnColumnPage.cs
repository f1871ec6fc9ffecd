/*
 * Builds an editor page with numeric controls for two equilibration-time properties of an inlet
 * device. The constructor creates the controls from the device and aligns them. Initialize, called
 * later by the editor, sets the help topic and disables the page's editor component. The
 * parameterless constructor leaves the page empty.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class CoolOnColumnPage : UserControl, IInitPage
    {
        private readonly IDevice m_Inlet;
        IEditorComponent m_Component;

        #region Embedded Classes

        /// <summary>
        /// These names serve as device property names, control names and resource keys for label
        /// text in InletLabels.
        /// </summary>
        internal static class Properties
        {
            public const string FlowEquilibrationTime = "FlowEquilibrationTime";
            public const string PressureEquilibrationTime = "PressureEquilibrationTime";
        }

        #endregion Embedded Classes

        /// <summary>
        /// Just for the designer
        /// </summary>
        public CoolOnColumnPage()
        {
            InitializeComponent();
        }

        public CoolOnColumnPage(IDevice inlet)
        {
            InitializeComponent();
            m_Inlet = inlet;
            CreateControls();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            var pageHelpSupport = page as IPageHelpSupport;
            if (pageHelpSupport != null)
            {
                pageHelpSupport.TopicId = GcHelpIds.InletEquilibration;
            }
            m_Component = page.Component;
            // Disabled on every Initialize, whatever the device state.
            m_Component.Enabled = false;
        }

        private void CreateControls()
        {
            string[] properties = {Properties.FlowEquilibrationTime,Properties.PressureEquilibrationTime};
            foreach (string property in properties)
            {
                var control = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_Inlet, property,InletLabels.ResourceManager.GetString(property));
                // A null control is skipped, so the page may show fewer than two fields.
                if (control != null)
                {
                    control.Name = property;
                    m_FlowLayoutPanel.Controls.Add(control);
                }
            }
            // Runs after both controls are added, so they share one label alignment.
            new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowLayoutPanel);
        }
    }
}
