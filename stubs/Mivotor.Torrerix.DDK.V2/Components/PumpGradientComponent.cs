// Stand-in for the DDK V2 pump gradient component: the gradient table of a pump (flow and solvents over
// time), the same table as the Flow/Gradient page (InternalComponents.PumpGradientGridControl), written
// as the pump's steps in the Separation stage.
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class PumpGradientComponent : UserControl
    {
        public PumpGradientComponent()
        {
            Grid = new PumpGradientGridControl { Dock = DockStyle.Fill, Name = "m_GradientGrid" };
            Controls.Add(Grid);
        }

        public bool CanAddRemoveEquilibrationStage { get; set; }
        /// <summary>A method without a gradient gets one line (the current flow and solvents at 0 min).</summary>
        public bool CreateDefaultGradient { get { return Grid.CreateDefaultGradient; } set { Grid.CreateDefaultGradient = value; } }
        public bool AllowEmptyGradientCells { get { return Grid.AllowEmptyGradientCells; } set { Grid.AllowEmptyGradientCells = value; } }
        public PumpGradientGridControl Grid { get; private set; }
        public IPumpDescription PumpDescription { get; private set; }
        public IEditorComponent Component { get; private set; }

        public void Initialize(IPumpDescription pumpDescription, IEditorComponent component)
        {
            PumpDescription = pumpDescription;
            Component = component;
            Grid.Init(component, pumpDescription);
            component.PageEnterEvent += (s, e) => Grid.UpdateGrid();
            component.PageValidationEvent += (s, e) => { if (!e.Failed && Grid.Error != null) e.Fail(Grid.Error, Grid); };
        }
    }
}
