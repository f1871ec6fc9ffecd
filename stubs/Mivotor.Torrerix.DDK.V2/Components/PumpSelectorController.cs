// Stand-in for the DDK V2 pump selector (namespace ...InstrumentMethodEditor.InternalComponents): a
// combo box listing the pumps of the instrument (the pump descriptions of the system's pump
// subsystem); the chosen pump's device name becomes the step of a string property (e.g. a sampler's
// PumpDevice), and a check box writes a numeric property (e.g. SyncWithPump) as 1 or 0.
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents
{
    public class PumpSelectorController
    {
        private readonly IEditorComponent m_Component;
        private readonly IStringProperty m_PumpDevice;
        private readonly ComboBox m_ComboBox;
        private bool m_Showing;

        public PumpSelectorController(IEditorComponent component, IStringProperty pumpDevice, ComboBox comboBox, INumericProperty syncWithPump, CheckBox syncCheckBox)
        {
            m_Component = component;
            m_PumpDevice = pumpDevice;
            m_ComboBox = comboBox;
            m_ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            if (syncWithPump != null && syncCheckBox != null)
                SyncController = new PropertyStepCheckBoxController(component, syncCheckBox, syncWithPump);
            m_ComboBox.SelectedIndexChanged += (s, e) =>
            {
                if (m_Showing)
                    return;
                IPumpDescription pump = GetSelectedPump();
                if (pump != null)
                    Write(pump.DeviceSymbol.Name);
                SelectedPumpChanged?.Invoke(this, EventArgs.Empty);
            };
            component.PageEnterEvent += (s, e) => Show();
            Show();
        }

        public PropertyStepCheckBoxController SyncController { get; private set; }
        public event EventHandler SelectedPumpChanged;

        /// <summary>The pump chosen in the combo box, or null.</summary>
        public IPumpDescription GetSelectedPump()
        {
            return Pumps.FirstOrDefault(p => p.DeviceSymbol.Name == (m_ComboBox.SelectedItem as string));
        }

        private IPumpDescription[] Pumps { get { return m_Component.SystemComponent.PumpSubsystem.Pumps.ToArray(); } }

        /// <summary>Lists the pumps and selects the one the method names.</summary>
        private void Show()
        {
            m_Showing = true;
            try
            {
                m_ComboBox.Items.Clear();
                foreach (IPumpDescription pump in Pumps)
                    m_ComboBox.Items.Add(pump.DeviceSymbol.Name);
                IPropertyStep step = FindStep();
                m_ComboBox.SelectedIndex = step == null ? -1 : m_ComboBox.Items.IndexOf(step.ValueExpression.ValueAsConstantString);
            }
            finally
            {
                m_Showing = false;
            }
        }

        private void Write(string deviceName)
        {
            if (m_PumpDevice == null)
                return;
            IEditMethod method = m_Component.EditMethod;
            IPropertyStep step = FindStep();
            if (step == null)
            {
                step = (IPropertyStep)method.CreateStep(m_PumpDevice, m_Component);
                method.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Initial, true).SymbolSteps.Add(step);
            }
            step.ValueExpression.ValueAsConstantString = deviceName;
            method.SetModified();
        }

        private IPropertyStep FindStep()
        {
            IStage stage = m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Initial, false);
            if (m_PumpDevice == null || stage == null || stage.TimeSteps.Count == 0)
                return null;
            return stage.TimeSteps[0].SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == m_PumpDevice && !s.Removed);
        }
    }
}
