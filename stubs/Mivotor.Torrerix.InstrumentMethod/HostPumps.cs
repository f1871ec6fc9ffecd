// Stand-in for the editor's pump descriptions as far as a pump plug-in registers its pump by device
// alone (CreatePumpDescription(device)): the pump's device, its flow (the device's "Flow" property, no
// controlling curve) and an empty solvent list; other plug-ins list the pumps of the instrument.
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostGradientProperty : IGradientProperty
    {
        public HostGradientProperty(INumericProperty property, ICurveProperty controllingCurveProperty)
        {
            Property = property;
            ControllingCurveProperty = controllingCurveProperty;
        }

        public ICurveProperty ControllingCurveProperty { get; private set; }
        public ISymbol DisplaySymbol { get { return Property; } }
        public string DisplayName { get { return Property == null ? string.Empty : Property.Name; } }
        public INumericProperty Property { get; private set; }
        public bool IsWriteable { get { return Property != null && Property.Writeable; } }
    }

    public class HostSolventPropertyCollection : SynchronizableCollection<ISolventProperty>, ISolventPropertyCollection
    {
    }

    public class HostPumpDescription : IPumpDescription
    {
        public HostPumpDescription(IDevice device)
        {
            DeviceSymbol = device;
            FlowProperty = new HostGradientProperty(device.Child("Flow") as INumericProperty, null);
            SolventProperties = new HostSolventPropertyCollection();
        }

        public IDevice DeviceSymbol { get; private set; }
        public ICurveProperty CurveProperty { get { return null; } }
        public IGradientProperty FlowProperty { get; private set; }
        public ISolventPropertyCollection SolventProperties { get; private set; }
        public bool IsSynchronizable { get; set; }
        public IRuleVerifier RuleVerifier { get; private set; }

        public void CreateRuleVerifier(IRuleVerifier parent) { RuleVerifier = parent; }

        public override string ToString() { return DeviceSymbol.Path; }
    }
}
