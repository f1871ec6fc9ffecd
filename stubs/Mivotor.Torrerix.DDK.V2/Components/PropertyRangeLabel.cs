// Stand-in for the DDK V2 range label: shows the allowed range and unit of the property named by
// SymbolPath, e.g. "[0.0 - 60.0 s]".
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyRangeLabel : Label, IInitPage
    {
        private readonly PropertyStepController m_Controller;

        public PropertyRangeLabel()
        {
            m_Controller = new PropertyStepController(this);
        }

        public string SymbolPath { get; set; }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Controller.Bind(page, editMethod, SymbolPath);
            Text = RangeText(m_Controller);
        }

        internal static string RangeText(PropertyStepController controller)
        {
            if (!controller.IsBound)
                return string.Empty;
            var type = controller.Property.DataType;
            string unit = string.IsNullOrEmpty(type.Unit) ? string.Empty : " " + type.Unit;
            return "[" + controller.Format(type.Minimum) + " - " + controller.Format(type.Maximum) + unit + "]";
        }
    }
}
