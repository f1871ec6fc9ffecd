// Stand-in for the editor component of one page control (PropertyStepController.EditorComponent): the
// page's component narrowed to the control's property. Disabling it takes the property's step out of
// the method (the value is kept), enabling it puts the kept value back; everything else is the page's.
using System;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    internal class ControlComponent : IEditorComponent
    {
        private readonly PropertyStepController m_Controller;
        private bool m_Enabled = true;
        private double? m_KeptValue;

        internal ControlComponent(PropertyStepController controller)
        {
            m_Controller = controller;
        }

        private IEditorComponent Page { get { return m_Controller.Component; } }

        public IComponentCollection Children { get { return Page.Children; } }
        public ISymbol Symbol { get { return m_Controller.Property; } }
        public IEditMethod EditMethod { get { return Page.EditMethod; } }
        public string Name { get { return Symbol == null ? Page.Name : Symbol.Name; } }
        public IEditorComponent Parent { get { return Page; } }
        public IChromatographySystem SystemComponent { get { return Page.SystemComponent; } }
        public IEditorComponent CreateComponent(ISymbol symbol, string name) { return Page.CreateComponent(symbol, name); }
        public IEditorComponent CreateComponent(ISymbol symbol) { return Page.CreateComponent(symbol); }
        public ISymbolStep CreateStep(ISymbol symbol) { return Page.CreateStep(symbol); }
        public bool? IsActive { get { return Page == null ? null : Page.IsActive; } }

        public bool? Enabled
        {
            get { return m_Enabled; }
            set { SetEnabled(value != false, true); }
        }

        public void SetEnabled(bool enabled, bool updateScript)
        {
            if (enabled == m_Enabled)
                return;
            m_Enabled = enabled;
            if (updateScript && m_Controller.IsBound)
            {
                if (!enabled)
                {
                    m_KeptValue = m_Controller.Value;
                    m_Controller.Write(null);
                }
                else if (m_KeptValue != null)
                {
                    m_Controller.Write(m_KeptValue);
                }
            }
            EnabledChanged?.Invoke(this, EnabledChangedEventArgs.EmptyEnabledChangedEventArgs);
        }

        public event EventHandler<EnabledChangedEventArgs> EnabledChanged;
        public event EventHandler<ActiveChangedEventArgs> IsActiveChanged { add { Page.IsActiveChanged += value; } remove { Page.IsActiveChanged -= value; } }
        public event EventHandler<PageEnterArgs> PageEnterEvent { add { Page.PageEnterEvent += value; } remove { Page.PageEnterEvent -= value; } }
        public event EventHandler<PageLeaveArgs> PageLeaveEvent { add { Page.PageLeaveEvent += value; } remove { Page.PageLeaveEvent -= value; } }
        public event EventHandler<PageValidationArgs> PageValidationEvent { add { Page.PageValidationEvent += value; } remove { Page.PageValidationEvent -= value; } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent { add { Page.DeviceViewSessionEnterEvent += value; } remove { Page.DeviceViewSessionEnterEvent -= value; } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent { add { Page.DeviceViewSessionLeaveEvent += value; } remove { Page.DeviceViewSessionLeaveEvent -= value; } }
        public event EventHandler<EventArgs> WizardFinishEvent { add { Page.WizardFinishEvent += value; } remove { Page.WizardFinishEvent -= value; } }
    }
}
