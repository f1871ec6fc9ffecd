// Stand-in for the DDK V2 injector component (namespace …InstrumentMethodEditor.Components): registers a
// device as an injector of the system's injector subsystem (the editor's injector selection lists it) and,
// when asked to, enables the device model's component while the injector is the selected one.
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class BasicInjectorComponent
    {
        private bool m_AutoEnable = true;

        public BasicInjectorComponent(IDeviceModel deviceModel, ISymbol deviceSymbol)
            : this(deviceModel, deviceSymbol, null)
        {
        }

        /// <summary>settings: the injector's options, e.g. "Blank=Inject" (a blank run injects too).</summary>
        public BasicInjectorComponent(IDeviceModel deviceModel, ISymbol deviceSymbol, string settings)
        {
            DeviceModel = deviceModel;
            Settings = settings;
            InjectorDevice = deviceModel.Component.SystemComponent.InjectorSubsystem.InjectorDevices.Add(deviceSymbol);
            InjectorDevice.OnApplyDeviceSelection += (s, e) =>
            {
                if (m_AutoEnable)
                    DeviceModel.Component.SetEnabled(InjectorDevice.Selected, e.UpdateScript);
            };
        }

        public IDeviceModel DeviceModel { get; private set; }
        public IInjectorDevice InjectorDevice { get; private set; }
        public string Settings { get; private set; }

        /// <summary>True (the default): the device model's component follows the injector's selection.</summary>
        public bool AutoEnableDeviceComponentOnSelectionChange
        {
            get { return m_AutoEnable; }
            set { m_AutoEnable = value; }
        }
    }
}
