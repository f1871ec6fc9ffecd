using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mivotor.Torrerix.Symbols;

namespace CmHelpers
{
    /// <summary>The flow a ramp handler worked out: nominal and actual flow, composition in %.</summary>
    public class FlowUpdatedEventArgs : EventArgs
    {
        public FlowUpdatedEventArgs(int flowIndex, double nominalFlow, double actualFlow, double[] composition, bool motorOn, double[] selectorFlows)
        {
            FlowIndex = flowIndex;
            NominalFlow = nominalFlow;
            ActualFlow = actualFlow;
            Composition = composition;
            MotorOn = motorOn;
            SelectorFlows = selectorFlows;
        }

        /// <summary>0-based flow unit.</summary>
        public int FlowIndex { get; }
        public double NominalFlow { get; }
        public double ActualFlow { get; }
        public double[] Composition { get; }
        public bool MotorOn { get; }
        /// <summary>The flow each solvent selector (pump block) delivers.</summary>
        public double[] SelectorFlows { get; }
    }

    public delegate void FlowUpdatedEventHandler(object sender, FlowUpdatedEventArgs args);

    /// <summary>
    /// Follows what is written to a flow handler: flow and composition values and ramps, the curve
    /// and the motor. While connected it works out the flow and composition at each moment (ramps
    /// run in real time) and reports them (FlowValuesUpdated); where asked it also writes them to
    /// the flow handler's properties (as in demo mode, where no pump reports them). In preflight
    /// it records the method's flow and composition ramps in the run context, and at the end of a
    /// batch preflight it works out the eluent the batch needs.
    /// </summary>
    public interface IFlowRampHandler
    {
        IIntProperty MotorOnProperty { get; set; }
        IIntProperty CurveProperty { get; set; }
        /// <summary>Which solvent selector (pump block) each component is delivered by.</summary>
        int[] SolventSelectorMask { get; set; }
        bool UpdateFlowNominal { get; set; }
        bool UpdateFlowActual { get; set; }
        bool UpdateSolventCompositions { get; set; }
        event FlowUpdatedEventHandler FlowValuesUpdated;
        event BatchPreflightEluentConsumptionUpdate OnBatchPreflightEluentConsumptionUpdate;
        void Connect();
        void Disconnect();
    }

    public class FlowRampHandler : IFlowRampHandler
    {
        const int UpdateIntervalMs = 250;

        readonly object m_lock = new object();
        readonly IFlowHandler m_flowHandler;
        readonly int m_numberOfSolvents;
        readonly int m_flowIndex;
        readonly Segment[] m_components;
        Segment m_flow;
        IIntProperty m_motorOn;
        Timer m_timer;

        /// <summary>A segment running in real time (start = when it was written).</summary>
        class Segment
        {
            internal double Start, End, Minutes;
            internal DateTime StartedAt;
            internal double ValueNow(DateTime now)
            {
                if (Minutes <= 0.0)
                {
                    return End;
                }
                double elapsed = (now - StartedAt).TotalMinutes;
                return elapsed >= Minutes ? End : Start + (End - Start) * elapsed / Minutes;
            }
        }

        FlowRampHandler(IFlowHandler flowHandler, int numberOfSolvents, int flowIndex)
        {
            m_flowHandler = flowHandler;
            m_numberOfSolvents = Math.Min(numberOfSolvents, flowHandler.ComponentProperties.Length);
            m_flowIndex = flowIndex;
            m_components = new Segment[m_numberOfSolvents];
            SolventSelectorMask = Enumerable.Range(0, m_numberOfSolvents).ToArray();

            flowHandler.FlowNominalProperty.OnSetProperty += OnSetFlow;
            flowHandler.FlowNominalProperty.OnSetRamp += OnSetFlowRamp;
            flowHandler.FlowNominalProperty.OnPreflightSetProperty += OnPreflightSet;
            flowHandler.FlowNominalProperty.OnPreflightSetRamp += OnPreflightSet;
            for (int i = 1; i < m_numberOfSolvents; i++)
            {
                int component = i;
                flowHandler.ComponentProperties[i].OnSetProperty += args => OnSetComponent(component, args);
                flowHandler.ComponentProperties[i].OnSetRamp += args => OnSetComponent(component, args);
                flowHandler.ComponentProperties[i].OnPreflightSetProperty += OnPreflightSet;
                flowHandler.ComponentProperties[i].OnPreflightSetRamp += OnPreflightSet;
            }
            IDevice device = flowHandler.FlowNominalProperty.Device;
            if (device != null)
            {
                device.OnPreflightSync += OnPreflightSync;
                device.OnBatchPreflightEnd += OnBatchPreflightEnd;
            }
        }

        public static IFlowRampHandler CreateFlowRampHandler(IFlowHandler flowHandler, int numberOfSolvents, int flowIndex)
        {
            return new FlowRampHandler(flowHandler, numberOfSolvents, flowIndex);
        }

        public IIntProperty MotorOnProperty
        {
            get { return m_motorOn; }
            set { m_motorOn = value; }
        }

        public IIntProperty CurveProperty { get; set; }
        public int[] SolventSelectorMask { get; set; }
        public bool UpdateFlowNominal { get; set; }
        public bool UpdateFlowActual { get; set; }
        public bool UpdateSolventCompositions { get; set; }

        public event FlowUpdatedEventHandler FlowValuesUpdated;
        public event BatchPreflightEluentConsumptionUpdate OnBatchPreflightEluentConsumptionUpdate;

        public void Connect()
        {
            lock (m_lock)
            {
                DateTime now = DateTime.Now;
                m_flow = Hold(m_flowHandler.FlowNominalProperty.Value ?? 0.0, now);
                for (int i = 0; i < m_numberOfSolvents; i++)
                {
                    m_components[i] = Hold(m_flowHandler.ComponentProperties[i].Value ?? (i == 0 ? 100.0 : 0.0), now);
                }
                m_timer?.Dispose();
                m_timer = new Timer(state => Update(), null, 0, UpdateIntervalMs);
            }
        }

        public void Disconnect()
        {
            lock (m_lock)
            {
                m_timer?.Dispose();
                m_timer = null;
            }
        }

        /// <summary>The flow and composition now.</summary>
        public FlowUpdatedEventArgs Current()
        {
            lock (m_lock)
            {
                DateTime now = DateTime.Now;
                double nominal = m_flow != null ? m_flow.ValueNow(now) : m_flowHandler.FlowNominalProperty.Value ?? 0.0;
                double[] composition = new double[m_numberOfSolvents];
                double others = 0.0;
                for (int i = 1; i < m_numberOfSolvents; i++)
                {
                    composition[i] = m_components[i] != null ? m_components[i].ValueNow(now) : m_flowHandler.ComponentProperties[i].Value ?? 0.0;
                    others += composition[i];
                }
                if (m_numberOfSolvents > 0)
                {
                    composition[0] = Math.Max(0.0, 100.0 - others);
                }
                bool motorOn = m_motorOn == null || m_motorOn.Value == 1;
                double actual = motorOn ? nominal : 0.0;
                double[] selectorFlows = new double[SolventSelectorMask.Length == 0 ? 0 : SolventSelectorMask.Max() + 1];
                for (int i = 0; i < m_numberOfSolvents && i < SolventSelectorMask.Length; i++)
                {
                    selectorFlows[SolventSelectorMask[i]] += actual * composition[i] / 100.0;
                }
                return new FlowUpdatedEventArgs(m_flowIndex, nominal, actual, composition, motorOn, selectorFlows);
            }
        }

        void Update()
        {
            FlowUpdatedEventArgs now = Current();
            if (UpdateFlowNominal)
            {
                m_flowHandler.FlowNominalProperty.Update(Math.Round(now.NominalFlow, 6));
            }
            if (UpdateFlowActual)
            {
                m_flowHandler.FlowValueProperty.Update(Math.Round(now.ActualFlow, 6));
            }
            if (UpdateSolventCompositions)
            {
                for (int i = 0; i < now.Composition.Length; i++)
                {
                    m_flowHandler.ComponentProperties[i].Update(Math.Round(now.Composition[i], 3));
                }
            }
            FlowValuesUpdated?.Invoke(this, now);
        }

        static Segment Hold(double value, DateTime now)
        {
            return new Segment { Start = value, End = value, Minutes = 0.0, StartedAt = now };
        }

        Segment FromArgs(SetPropertyEventArgs args, Segment current)
        {
            DateTime now = DateTime.Now;
            double from = current != null ? current.ValueNow(now) : 0.0;
            SetDoubleRampEventArgs ramp = args as SetDoubleRampEventArgs;
            if (ramp != null)
            {
                return new Segment { Start = ramp.StartValue ?? from, End = ramp.EndValue ?? from, Minutes = ramp.Duration.Minutes, StartedAt = now };
            }
            SetDoublePropertyEventArgs value = args as SetDoublePropertyEventArgs;
            return value != null && value.NewValue.HasValue ? Hold(value.NewValue.Value, now) : current;
        }

        void OnSetFlow(SetPropertyEventArgs args)
        {
            lock (m_lock)
            {
                m_flow = FromArgs(args, m_flow);
            }
        }

        void OnSetFlowRamp(SetRampEventArgs args)
        {
            OnSetFlow(args);
        }

        void OnSetComponent(int component, SetPropertyEventArgs args)
        {
            lock (m_lock)
            {
                m_components[component] = FromArgs(args, m_components[component]);
            }
        }

        FlowHandlerPreflightData PreflightData(IRunContext runContext)
        {
            FlowHandlerRunContext context = runContext != null ? runContext.CustomData as FlowHandlerRunContext : null;
            return context != null ? context.FlowHandlerPreflightData(m_flowIndex) : null;
        }

        /// <summary>Records a flow or composition step of the method being checked.</summary>
        void OnPreflightSet(SetPropertyEventArgs args)
        {
            FlowHandlerPreflightData data = PreflightData(args.RunContext);
            if (data == null)
            {
                return;
            }
            data.retTimeThisTimestep = args.RetentionTime;
            if (args.Property == m_flowHandler.FlowNominalProperty)
            {
                data.m_flowRamp = new RampSegment(args);
                return;
            }
            for (int i = 1; i < m_numberOfSolvents && i < data.m_gradientRamps.Length; i++)
            {
                if (args.Property == m_flowHandler.ComponentProperties[i])
                {
                    data.m_gradientRamps[i] = new RampSegment(args);
                    data.bAtLeastOneSolventSetAtThisTimeStep = true;
                    data.AtLeastOneSolventSet = true;
                }
            }
        }

        /// <summary>A time step of the method ends: its marks start again for the next one.</summary>
        void OnPreflightSync(PreflightEventArgs args)
        {
            FlowHandlerPreflightData data = PreflightData(args.RunContext);
            if (data != null)
            {
                data.bAtLeastOneSolventSetAtThisTimeStep = false;
                data.bCurveSetInThisTimestamp = false;
                data.nCurveSetAtThisTimeStep = null;
            }
        }

        /// <summary>
        /// The eluent the batch's methods need: each method's flow and composition steps, held
        /// from their time to the next step and up to the method's last step.
        /// </summary>
        void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            double[] needed = new double[m_numberOfSolvents];
            FlowUpdatedEventArgs now = Current();
            double flow = now.NominalFlow;
            double[] composition = (double[])now.Composition.Clone();
            foreach (IRunContext runContext in args.RunContexts ?? new List<IRunContext>())
            {
                double lastMinutes = 0.0;
                foreach (IPropertyAssignmentStep step in runContext.ProgramSteps.OfType<IPropertyAssignmentStep>().OrderBy(s => s.RetentionTime.Minutes))
                {
                    double minutes = step.RetentionTime.Minutes;
                    Accumulate(needed, flow, composition, minutes - lastMinutes);
                    lastMinutes = Math.Max(lastMinutes, minutes);
                    IDoublePropertyValue value = step.Value as IDoublePropertyValue;
                    if (value == null || !value.Value.HasValue)
                    {
                        continue;
                    }
                    if (step.Property == m_flowHandler.FlowNominalProperty)
                    {
                        flow = value.Value.Value;
                    }
                    for (int i = 1; i < m_numberOfSolvents; i++)
                    {
                        if (step.Property == m_flowHandler.ComponentProperties[i])
                        {
                            composition[i] = value.Value.Value;
                            composition[0] = Math.Max(0.0, 100.0 - composition.Skip(1).Sum());
                        }
                    }
                }
            }
            double[] rate = composition.Select(c => flow * c / 100.0).ToArray();
            OnBatchPreflightEluentConsumptionUpdate?.Invoke(this, new ConsumptionCalculationArgs(needed, rate));
        }

        static void Accumulate(double[] needed, double flow, double[] composition, double minutes)
        {
            if (minutes <= 0.0)
            {
                return;
            }
            for (int i = 0; i < needed.Length; i++)
            {
                needed[i] += flow * composition[i] / 100.0 * minutes;
            }
        }
    }
}
