// Stand-in for the DDK V2 list controller (namespace …InstrumentMethodEditor): a plain combo box made by the
// plug-in listing the legal values of a numeric property; the chosen value becomes the property's step.
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    public class PropertyStepListController : PropertyStepComboBoxController
    {
        public PropertyStepListController(IEditorComponent component, ComboBox comboBox, INumericProperty property)
            : base(component, comboBox, property)
        {
            ShowErrorProvider = true;
            ShowHelpBubble = true;
        }

        /// <summary>Whether a refused value is marked on the box.</summary>
        public bool ShowErrorProvider { get; set; }
        /// <summary>Whether a refused value is explained in a bubble.</summary>
        public bool ShowHelpBubble { get; set; }
    }
}
