// Stand-in for the editor's pump descriptions as far as a pump plug-in registers its pump by device
// alone (CreatePumpDescription(device)): the pump's device, its flow (the device's "Flow" property or
// its Nominal, no controlling curve) and its solvents %A-%D; other plug-ins list the pumps of the instrument.
using System.Linq;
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

    /// <summary>A solvent channel of a pump (%A-%D): its gradient value and the pump head it runs on.</summary>
    public class HostSolventProperty : HostGradientProperty, ISolventProperty
    {
        private readonly string m_Name;

        public HostSolventProperty(IStruct solvent, int pumpHeadId) : base(solvent.Child("Value") as INumericProperty, null)
        {
            m_Name = solvent.Name;
            PumpHeadId = pumpHeadId;
        }

        public new string DisplayName { get { return m_Name; } }
        string IGradientProperty.DisplayName { get { return m_Name; } }
        public int PumpHeadId { get; set; }
    }

    public class HostSolventPropertyCollection : SynchronizableCollection<ISolventProperty>, ISolventPropertyCollection
    {
    }

    public class HostPumpDescription : IPumpDescription
    {
        public HostPumpDescription(IDevice device)
        {
            DeviceSymbol = device;
            // The flow is a numeric "Flow", or the set point (Nominal) of a "Flow" struct; the solvents are
            // the "%X" structs with a Value, all on head 0 until the plug-in assigns heads.
            ISymbol flow = device.Child("Flow");
            FlowProperty = new HostGradientProperty(flow as INumericProperty ?? (flow == null ? null : flow.Child("Nominal") as INumericProperty), null);
            var solvents = new HostSolventPropertyCollection();
            foreach (IStruct solvent in device.Children.OfType<IStruct>().Where(s => s.Name.Length == 2 && s.Name[0] == '%' && s.Child("Value") is INumericProperty))
                solvents.Add(new HostSolventProperty(solvent, 0));
            SolventProperties = solvents;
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
