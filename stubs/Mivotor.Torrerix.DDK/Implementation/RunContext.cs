// Stand-in for the Torrerix DDK (V1): an instrument method as the server hands it to preflight:
// its program steps in order and the property values before the run (the precondition).
using System.Collections;
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class PropertyAssignmentStep : IPropertyAssignmentStep
    {
        public PropertyAssignmentStep(PropertyBase property, IPropertyValue value, SetPropertyEventArgs args)
        {
            Property = property;
            Value = value;
            Arguments = args;
            RetentionTime = new RetentionTime(0);
        }

        public IProperty Property { get; }
        public IPropertyValue Value { get; }
        public RetentionTime RetentionTime { get; internal set; }
        internal SetPropertyEventArgs Arguments { get; }
    }

    public partial class CommandStep : ICommandStep
    {
        private readonly IDictionary<IParameter, IParameterValue> m_values;

        public CommandStep(Command command, IDictionary<IParameter, IParameterValue> values)
        {
            Command = command;
            m_values = values;
            RetentionTime = new RetentionTime(0);
        }

        public ICommand Command { get; }
        public RetentionTime RetentionTime { get; internal set; }
        internal IDictionary<IParameter, IParameterValue> Values { get { return m_values; } }

        public IParameterValue ParameterValue(IParameter parameter)
        {
            IParameterValue value;
            return parameter != null && m_values.TryGetValue(parameter, out value) ? value : null;
        }
    }

    public class ProgramSteps : IProgramSteps
    {
        private readonly List<IProgramStep> m_steps = new List<IProgramStep>();

        public void Add(IProgramStep step) { m_steps.Add(step); }
        public int Count { get { return m_steps.Count; } }
        public IProgramStep this[int index] { get { return m_steps[index]; } }
        public IEnumerator<IProgramStep> GetEnumerator() { return m_steps.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// The values of all properties taken when the run context was made.
    /// </summary>
    public class PropertyState : IPropertyState
    {
        private readonly Dictionary<IProperty, IPropertyValue> m_values = new Dictionary<IProperty, IPropertyValue>();

        public PropertyState(Device device)
        {
            foreach (PropertyBase property in device.Properties)
            {
                m_values[property] = property.CurrentValue();
            }
        }

        public IPropertyValue PropertyValue(IProperty property)
        {
            IPropertyValue value;
            return m_values.TryGetValue(property, out value) ? value : ((PropertyBase)property).CurrentValue();
        }
    }

    public partial class RunContext : IRunContext
    {
        private readonly Dictionary<IDevice, PropertyState> m_precondition = new Dictionary<IDevice, PropertyState>();

        public RunContext(bool isReadyCheck, IEnumerable<Device> devices)
        {
            IsReadyCheck = isReadyCheck;
            ProgramSteps = new ProgramSteps();
            foreach (Device device in devices)
            {
                m_precondition[device] = new PropertyState(device);
            }
        }

        public bool IsReadyCheck { get; }
        public ProgramSteps ProgramSteps { get; }
        IProgramSteps IRunContext.ProgramSteps { get { return ProgramSteps; } }

        public IPropertyState Precondition(IDevice device)
        {
            return m_precondition[device];
        }
    }
}
