// Stand-in for the DDK V2 pump gradient component: the gradient table of a pump. Plain until a pump
// plug-in's job reaches it: it remembers the pump and the component it was initialised with.
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class PumpGradientComponent : UserControl
    {
        public bool CanAddRemoveEquilibrationStage { get; set; }
        public bool CreateDefaultGradient { get; set; }
        public IPumpDescription PumpDescription { get; private set; }
        public IEditorComponent Component { get; private set; }

        public void Initialize(IPumpDescription pumpDescription, IEditorComponent component)
        {
            PumpDescription = pumpDescription;
            Component = component;
        }
    }
}
