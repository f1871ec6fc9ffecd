using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace CmHelpers.ConstraintController
{
    /// <summary>Tells which check of which symbol failed and why.</summary>
    public class ConstraintFailedEventArgs : EventArgs
    {
        public ConstraintFailedEventArgs(ISymbol symbol, IRunContext runContext, string message)
        {
            Symbol = symbol;
            RunContext = runContext;
            Message = message;
        }

        public ISymbol Symbol { get; }
        public IRunContext RunContext { get; }
        public string Message { get; }
    }

    /// <summary>A method check on symbols, run at the end of each preflight once activated.</summary>
    public interface IConstraintController
    {
        /// <summary>Hooks the check into the preflight of the symbol's device.</summary>
        void Activate();
        void Deactivate();
        /// <summary>Runs the check on a method; false when it failed (and was reported).</summary>
        bool Check(IRunContext runContext);
        event EventHandler<ConstraintFailedEventArgs> ConstraintCheckFailed;
    }

    /// <summary>
    /// The common part of the controllers: in which kinds of run a failure counts, where it is
    /// reported (the ErrorReportingDevice or the symbol's device, at AuditLevel) or, when someone
    /// listens to ConstraintCheckFailed, handed to the listener instead.
    /// </summary>
    public abstract class ConstraintControllerBase : IConstraintController
    {
        readonly ISymbol m_Symbol;
        IDevice m_HookedDevice;

        protected ConstraintControllerBase(ISymbol symbol)
        {
            m_Symbol = symbol;
            AuditLevel = AuditLevel.Error;
            FailOnManualExecution = true;
            FailOnSampleExecution = true;
            FailOnSemanticCheck = true;
            FailOnEmergency = true;
            FailOnPowerFailure = true;
        }

        public ISymbol Symbol { get { return m_Symbol; } }
        public AuditLevel AuditLevel { get; set; }
        public IDevice ErrorReportingDevice { get; set; }
        public bool FailOnManualExecution { get; set; }
        public bool FailOnSampleExecution { get; set; }
        public bool FailOnSemanticCheck { get; set; }
        public bool FailOnReadyCheck { get; set; }
        public bool FailOnPreExecutionCheck { get; set; }
        public bool FailOnEmergency { get; set; }
        public bool FailOnPowerFailure { get; set; }

        public event EventHandler<ConstraintFailedEventArgs> ConstraintCheckFailed;

        public void Activate()
        {
            IDevice device = ErrorReportingDevice ?? PreflightHelper.OwnerOf(m_Symbol);
            if (device == null || m_HookedDevice != null)
            {
                return;
            }
            m_HookedDevice = device;
            device.OnPreflightEnd += OnPreflightEnd;
        }

        public void Deactivate()
        {
            if (m_HookedDevice != null)
            {
                m_HookedDevice.OnPreflightEnd -= OnPreflightEnd;
                m_HookedDevice = null;
            }
        }

        void OnPreflightEnd(PreflightEventArgs args)
        {
            if (args != null)
            {
                Check(args.RunContext);
            }
        }

        /// <summary>True when a failure counts in this kind of run.</summary>
        protected bool Applies(IRunContext runContext)
        {
            if (runContext == null)
            {
                return false;
            }
            if (runContext.IsEmergency)
            {
                return FailOnEmergency;
            }
            bool kindKnown = false, applies = false;
            Mark(runContext.IsManual, FailOnManualExecution, ref kindKnown, ref applies);
            Mark(runContext.IsSample, FailOnSampleExecution, ref kindKnown, ref applies);
            Mark(runContext.IsSemanticCheck, FailOnSemanticCheck, ref kindKnown, ref applies);
            Mark(runContext.IsReadyCheck, FailOnReadyCheck, ref kindKnown, ref applies);
            Mark(runContext.IsPreExecCheck, FailOnPreExecutionCheck, ref kindKnown, ref applies);
            return !kindKnown || applies;
        }

        static void Mark(bool isKind, bool failOn, ref bool kindKnown, ref bool applies)
        {
            if (isKind)
            {
                kindKnown = true;
                applies |= failOn;
            }
        }

        public bool Check(IRunContext runContext)
        {
            if (!Applies(runContext))
            {
                return true;
            }
            string message = Evaluate(runContext);
            if (message == null)
            {
                return true;
            }
            EventHandler<ConstraintFailedEventArgs> handler = ConstraintCheckFailed;
            if (handler != null)
            {
                handler(this, new ConstraintFailedEventArgs(m_Symbol, runContext, message));
            }
            else
            {
                IDevice device = ErrorReportingDevice ?? PreflightHelper.OwnerOf(m_Symbol);
                if (device != null)
                {
                    device.AuditMessage(AuditLevel, message);
                }
            }
            return false;
        }

        /// <summary>Null when the method passes, else the message telling why not.</summary>
        protected abstract string Evaluate(IRunContext runContext);

        protected static string NameOf(ISymbol symbol)
        {
            return PreflightHelper.BuildQualifiedSymbolName(symbol, null);
        }

        protected static IEnumerable<IProgramStep> Steps(IRunContext runContext)
        {
            return runContext != null && runContext.ProgramSteps != null ? runContext.ProgramSteps : Enumerable.Empty<IProgramStep>();
        }

        /// <summary>The times (minutes) at which the symbol is used by a step.</summary>
        protected static List<double> TimesOf(IRunContext runContext, ISymbol symbol)
        {
            var times = new List<double>();
            foreach (IProgramStep step in Steps(runContext))
            {
                var assignment = step as IPropertyAssignmentStep;
                var command = step as ICommandStep;
                var ramp = step as IRampStep;
                if ((assignment != null && assignment.Property == symbol) || (command != null && command.Command == symbol)
                    || (ramp != null && ramp.Property == symbol))
                {
                    times.Add(step.RetentionTime.Minutes);
                }
            }
            return times;
        }

        /// <summary>The time of the first step that sends one of the broadcasts (null when none does).</summary>
        protected static double? TimeOfBroadcast(IRunContext runContext, IEnumerable<Broadcast> broadcasts)
        {
            double? time = null;
            foreach (IBroadcastStep step in Steps(runContext).OfType<IBroadcastStep>())
            {
                if (broadcasts.Contains(step.Broadcast) && (time == null || step.RetentionTime.Minutes < time))
                {
                    time = step.RetentionTime.Minutes;
                }
            }
            return time;
        }

        /// <summary>True when value matches one of the allowed values (no allowed values: any value).</summary>
        protected static bool Matches(double? value, object[] allowed)
        {
            if (allowed == null || allowed.Length == 0)
            {
                return true;
            }
            return value.HasValue && allowed.Any(a => a != null && Math.Abs(Convert.ToDouble(a, CultureInfo.InvariantCulture) - value.Value) < 1e-9);
        }

        /// <summary>True when the method assigns the property a value matching one of the allowed values.</summary>
        protected static bool AssignedWith(IRunContext runContext, IProperty property, object[] allowed)
        {
            return PreflightHelper.GetPropertyAssignmentSteps(runContext, property)
                .Any(step => Matches(PreflightHelper.GetDoubleValueFromPropertyStep(step), allowed));
        }

        protected static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }

    /// <summary>
    /// When the method uses the symbol, it must also use each dependent symbol (a property with
    /// one of its listed values). With ExecuteCheckOnEachTimeStep the dependent must be set in
    /// each time step that uses the symbol.
    /// </summary>
    public class DependentSymbolController : ConstraintControllerBase
    {
        readonly Dictionary<ISymbol, object[]> m_Dependents = new Dictionary<ISymbol, object[]>();

        public DependentSymbolController(ISymbol symbol, params ISymbol[] dependents)
            : base(symbol)
        {
            foreach (ISymbol dependent in dependents.Where(d => d != null))
            {
                m_Dependents[dependent] = null;
            }
            ExecuteCheckOnEachTimeStep = true;
        }

        public DependentSymbolController(ISymbol symbol, Dictionary<IProperty, object[]> dependents)
            : base(symbol)
        {
            foreach (KeyValuePair<IProperty, object[]> dependent in dependents.Where(d => d.Key != null))
            {
                m_Dependents[dependent.Key] = dependent.Value;
            }
            ExecuteCheckOnEachTimeStep = true;
        }

        public bool ExecuteCheckOnEachTimeStep { get; set; }

        protected override string Evaluate(IRunContext runContext)
        {
            List<double> times = TimesOf(runContext, Symbol);
            if (times.Count == 0)
            {
                return null;
            }
            foreach (KeyValuePair<ISymbol, object[]> dependent in m_Dependents)
            {
                var property = dependent.Key as IProperty;
                bool found;
                if (property != null)
                {
                    var steps = PreflightHelper.GetPropertyAssignmentSteps(runContext, property)
                        .Where(step => Matches(PreflightHelper.GetDoubleValueFromPropertyStep(step), dependent.Value)).ToList();
                    found = ExecuteCheckOnEachTimeStep
                        ? times.All(t => steps.Any(step => Math.Abs(step.RetentionTime.Minutes - t) < 1e-9))
                        : steps.Count > 0;
                }
                else
                {
                    List<double> dependentTimes = TimesOf(runContext, dependent.Key);
                    found = ExecuteCheckOnEachTimeStep ? times.All(t => dependentTimes.Any(d => Math.Abs(d - t) < 1e-9)) : dependentTimes.Count > 0;
                }
                if (!found)
                {
                    return Format("{0} is used without {1}{2}.", NameOf(Symbol), NameOf(dependent.Key),
                        dependent.Value != null && dependent.Value.Length > 0 ? " = " + string.Join(" or ", dependent.Value) : string.Empty);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A set point may only be written while its controller (on/off or wait-for-ready property)
    /// is on: the controller's value in the method, else (UseCurrentPropertyValueDuringCheck) its
    /// current value. A controller the method does not set fails when
    /// FailOnControllerPropertyNotAssigned is set.
    /// </summary>
    public class ControllerSetPointConstraintController : ConstraintControllerBase
    {
        readonly IProperty m_Controller;

        public ControllerSetPointConstraintController(IProperty controller, IProperty setPoint)
            : base(setPoint)
        {
            m_Controller = controller;
            FailOnControllerPropertyNotAssigned = true;
            UseCurrentPropertyValueDuringCheck = true;
        }

        public bool FailOnControllerPropertyNotAssigned { get; set; }
        public bool UseCurrentPropertyValueDuringCheck { get; set; }

        protected override string Evaluate(IRunContext runContext)
        {
            if (m_Controller == null || !PreflightHelper.IsUsed(runContext, Symbol))
            {
                return null;
            }
            var steps = PreflightHelper.GetPropertyAssignmentSteps(runContext, m_Controller).ToList();
            double? value = steps.Count > 0 ? PreflightHelper.GetDoubleValueFromPropertyStep(steps.Last())
                : UseCurrentPropertyValueDuringCheck ? PreflightHelper.CurrentValueOf(m_Controller) : null;
            if (!value.HasValue)
            {
                return FailOnControllerPropertyNotAssigned ? Format("{0} is set, but {1} is not.", NameOf(Symbol), NameOf(m_Controller)) : null;
            }
            return value.Value == 0 ? Format("{0} is set while {1} is off.", NameOf(Symbol), NameOf(m_Controller)) : null;
        }
    }

    /// <summary>Every value the method gives the property must lie within the limit properties' current values.</summary>
    public class MinMaxConstraintController : ConstraintControllerBase
    {
        readonly IProperty m_Maximum;
        readonly IProperty m_Minimum;

        public MinMaxConstraintController(IProperty property, IProperty maximum)
            : this(property, null, maximum)
        {
        }

        public MinMaxConstraintController(IProperty property, IProperty minimum, IProperty maximum)
            : base(property)
        {
            m_Minimum = minimum;
            m_Maximum = maximum;
        }

        protected override string Evaluate(IRunContext runContext)
        {
            double? max = m_Maximum != null ? PreflightHelper.CurrentValueOf(m_Maximum) : null;
            double? min = m_Minimum != null ? PreflightHelper.CurrentValueOf(m_Minimum) : null;
            foreach (IPropertyAssignmentStep step in PreflightHelper.GetPropertyAssignmentSteps(runContext, (IProperty)Symbol))
            {
                double? value = PreflightHelper.GetDoubleValueFromPropertyStep(step);
                if (value.HasValue && ((max.HasValue && value > max) || (min.HasValue && value < min)))
                {
                    return Format("{0} = {1} is outside the limits {2} to {3}.", NameOf(Symbol), value,
                        min.HasValue ? min.Value.ToString(CultureInfo.InvariantCulture) : "-", max.HasValue ? max.Value.ToString(CultureInfo.InvariantCulture) : "-");
                }
            }
            return null;
        }
    }

    /// <summary>The properties may hold only one value from the method start until the broadcast (time 0 when the method sends none).</summary>
    public class ValueConstantBeforeBroadCastController : ConstraintControllerBase
    {
        readonly Broadcast m_Broadcast;
        readonly IProperty[] m_Properties;

        public ValueConstantBeforeBroadCastController(Broadcast broadcast, params IProperty[] properties)
            : base(properties.FirstOrDefault())
        {
            m_Broadcast = broadcast;
            m_Properties = properties.Where(p => p != null).ToArray();
        }

        protected override string Evaluate(IRunContext runContext)
        {
            double limit = TimeOfBroadcast(runContext, new[] { m_Broadcast }) ?? 0.0;
            foreach (IProperty property in m_Properties)
            {
                var values = PreflightHelper.GetPropertyAssignmentSteps(runContext, property)
                    .Where(step => step.RetentionTime.Minutes < limit)
                    .Select(PreflightHelper.GetDoubleValueFromPropertyStep).Distinct().ToList();
                bool ramped = Steps(runContext).OfType<IRampStep>().Any(r => r.Property == property && r.RetentionTime.Minutes < limit);
                if (values.Count > 1 || ramped)
                {
                    return Format("{0} must stay constant before {1}.", NameOf(property), m_Broadcast);
                }
            }
            return null;
        }
    }

    /// <summary>The properties may not be set at negative times (before the injection).</summary>
    public class NoPropertyAssignmentsWithNegativeTimeController : ConstraintControllerBase
    {
        readonly IProperty[] m_Properties;

        public NoPropertyAssignmentsWithNegativeTimeController(params IProperty[] properties)
            : base(properties.FirstOrDefault())
        {
            m_Properties = properties.Where(p => p != null).ToArray();
        }

        protected override string Evaluate(IRunContext runContext)
        {
            foreach (IProperty property in m_Properties)
            {
                if (TimesOf(runContext, property).Any(t => t < 0))
                {
                    return Format("{0} cannot be set at a negative time.", NameOf(property));
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The properties are downloaded to the instrument with the method: they may not change
    /// after the first of the broadcasts (after time 0 when the method sends none of them).
    /// </summary>
    public class PropertyStepsReadyForDownloadController : ConstraintControllerBase
    {
        readonly Broadcast[] m_Broadcasts;
        readonly IProperty[] m_Properties;

        public PropertyStepsReadyForDownloadController(IEnumerable<Broadcast> broadcasts, params IProperty[] properties)
            : base(properties.FirstOrDefault(p => p != null))
        {
            m_Broadcasts = broadcasts != null ? broadcasts.ToArray() : new Broadcast[0];
            m_Properties = properties.Where(p => p != null).ToArray();
        }

        protected override string Evaluate(IRunContext runContext)
        {
            double limit = TimeOfBroadcast(runContext, m_Broadcasts) ?? 0.0;
            foreach (IProperty property in m_Properties)
            {
                if (TimesOf(runContext, property).Any(t => t > limit))
                {
                    return Format("{0} cannot be changed after the method is downloaded (at {1} min).", NameOf(property),
                        limit.ToString(CultureInfo.InvariantCulture));
                }
            }
            return null;
        }
    }

    /// <summary>The method may give the property only the allowed values.</summary>
    public class ValidEnumValueController<T> : ConstraintControllerBase
    {
        public ValidEnumValueController(IProperty property)
            : base(property)
        {
        }

        public IEnumerable<T> AllowedEnumValues { get; set; }

        protected override string Evaluate(IRunContext runContext)
        {
            if (AllowedEnumValues == null)
            {
                return null;
            }
            object[] allowed = AllowedEnumValues.Cast<object>().ToArray();
            foreach (IPropertyAssignmentStep step in PreflightHelper.GetPropertyAssignmentSteps(runContext, (IProperty)Symbol))
            {
                double? value = PreflightHelper.GetDoubleValueFromPropertyStep(step);
                if (value.HasValue && !Matches(value, allowed.Length > 0 ? allowed : new object[] { double.NaN }))
                {
                    return Format("{0} = {1} is not an allowed value.", NameOf(Symbol), value);
                }
            }
            return null;
        }
    }

    /// <summary>While the property has the value (any value when null), none of the other properties may be set (to the given value).</summary>
    public class IncompatiblePropertiesController : ConstraintControllerBase
    {
        readonly object m_Value;
        readonly KeyValuePair<IProperty, object>[] m_Incompatible;

        public IncompatiblePropertiesController(IProperty property, object value, params KeyValuePair<IProperty, object>[] incompatible)
            : base(property)
        {
            m_Value = value;
            m_Incompatible = incompatible.Where(i => i.Key != null).ToArray();
        }

        /// <summary>While the method uses the symbol (e.g. a command), none of the properties may be set (to the given value).</summary>
        public IncompatiblePropertiesController(ISymbol symbol, params KeyValuePair<IProperty, object>[] incompatible)
            : base(symbol)
        {
            m_Symbol = symbol;
            m_Incompatible = incompatible.Where(i => i.Key != null).ToArray();
        }

        readonly ISymbol m_Symbol;

        /// <summary>
        /// The message of a failure: {0} the symbol, {1} the incompatible property, {2} its value.
        /// </summary>
        public string MessageSpecificGeneral { get; set; }

        protected override string Evaluate(IRunContext runContext)
        {
            bool active;
            if (m_Symbol != null && !(m_Symbol is IProperty))
            {
                active = PreflightHelper.IsUsed(runContext, m_Symbol);
            }
            else
            {
                active = Symbol != null && (AssignedWith(runContext, (IProperty)Symbol, m_Value != null ? new[] { m_Value } : null)
                    || (m_Value != null && !PreflightHelper.IsUsed(runContext, Symbol)
                        && Matches(PreflightHelper.CurrentValueOf((IProperty)Symbol), new[] { m_Value })));
            }
            if (!active)
            {
                return null;
            }
            foreach (KeyValuePair<IProperty, object> other in m_Incompatible)
            {
                if (AssignedWith(runContext, other.Key, other.Value != null ? new[] { other.Value } : null))
                {
                    ISymbol symbol = m_Symbol ?? Symbol;
                    if (!string.IsNullOrEmpty(MessageSpecificGeneral))
                    {
                        return Format(MessageSpecificGeneral, NameOf(symbol), NameOf(other.Key), other.Value);
                    }
                    return Format("{0} cannot be set together with {1}{2}.", NameOf(other.Key), NameOf(symbol),
                        m_Value != null ? " = " + m_Value : string.Empty);
                }
            }
            return null;
        }
    }

    /// <summary>When the method sets the property (to the value, any value when null), it must also set each dependent property (to one of its values).</summary>
    public class DependentPropertiesController : ConstraintControllerBase
    {
        readonly object m_Value;
        readonly Dictionary<IProperty, object[]> m_Dependents = new Dictionary<IProperty, object[]>();

        public DependentPropertiesController(IProperty property, object value, Dictionary<IProperty, object[]> dependents)
            : base(property)
        {
            m_Value = value;
            foreach (KeyValuePair<IProperty, object[]> dependent in dependents.Where(d => d.Key != null))
            {
                m_Dependents[dependent.Key] = dependent.Value;
            }
        }

        public DependentPropertiesController(IProperty property, object value, params IProperty[] dependents)
            : base(property)
        {
            m_Value = value;
            foreach (IProperty dependent in dependents.Where(d => d != null))
            {
                m_Dependents[dependent] = null;
            }
        }

        protected override string Evaluate(IRunContext runContext)
        {
            if (Symbol == null || !AssignedWith(runContext, (IProperty)Symbol, m_Value != null ? new[] { m_Value } : null))
            {
                return null;
            }
            foreach (KeyValuePair<IProperty, object[]> dependent in m_Dependents)
            {
                if (!AssignedWith(runContext, dependent.Key, dependent.Value))
                {
                    return Format("{0} is set, so {1} must be set too.", NameOf(Symbol), NameOf(dependent.Key));
                }
            }
            return null;
        }
    }

    /// <summary>The channel's acquisition may only be switched on within the allowed time range.</summary>
    public class AcqOnTimeController : ConstraintControllerBase
    {
        RetentionTime m_From;
        RetentionTime m_To;

        public AcqOnTimeController(IChannel channel)
            : base(channel != null ? channel.AcquisitionOnCommand : null)
        {
        }

        public void SetAllowedRange(RetentionTime from, RetentionTime to)
        {
            m_From = from;
            m_To = to;
        }

        protected override string Evaluate(IRunContext runContext)
        {
            foreach (double time in TimesOf(runContext, Symbol))
            {
                if ((m_From != null && time < m_From.Minutes) || (m_To != null && time > m_To.Minutes))
                {
                    return Format("{0} at {1} min is outside the allowed time range.", NameOf(Symbol), time);
                }
            }
            return null;
        }
    }

    /// <summary>AcqOn and AcqOff in pairs (AcqOff after AcqOn); once per channel when AcqOnAcqOffOnlyOncePerChannel.</summary>
    public class AcqOnAcqOffCountController : ConstraintControllerBase
    {
        readonly IChannel m_Channel;

        public AcqOnAcqOffCountController(IChannel channel)
            : base(channel != null ? channel.AcquisitionOnCommand : null)
        {
            m_Channel = channel;
        }

        public bool AcqOnAcqOffOnlyOncePerChannel { get; set; }

        protected override string Evaluate(IRunContext runContext)
        {
            if (m_Channel == null)
            {
                return null;
            }
            List<double> on = TimesOf(runContext, m_Channel.AcquisitionOnCommand);
            List<double> off = TimesOf(runContext, m_Channel.AcquisitionOffCommand);
            if (AcqOnAcqOffOnlyOncePerChannel && (on.Count > 1 || off.Count > 1))
            {
                return Format("{0}: AcqOn and AcqOff may be used only once.", m_Channel.Name);
            }
            // an AcqOff alone stops an acquisition started before (e.g. manually)
            if (off.Count > 0 && on.Count > 0 && off.Min() < on.Min())
            {
                return Format("{0}: AcqOff comes before AcqOn.", m_Channel.Name);
            }
            return null;
        }
    }

    /// <summary>The property may not change while the channel acquires (between AcqOn and AcqOff).</summary>
    public class ConstantPropertyDuringAcquisitionController : ConstraintControllerBase
    {
        readonly IChannel m_Channel;

        public ConstantPropertyDuringAcquisitionController(IChannel channel, IProperty property)
            : base(property)
        {
            m_Channel = channel;
        }

        protected override string Evaluate(IRunContext runContext)
        {
            if (m_Channel == null || Symbol == null)
            {
                return null;
            }
            List<double> on = TimesOf(runContext, m_Channel.AcquisitionOnCommand);
            if (on.Count == 0)
            {
                return null;
            }
            List<double> off = TimesOf(runContext, m_Channel.AcquisitionOffCommand);
            double start = on.Min();
            double end = off.Count > 0 ? off.Max() : double.MaxValue;
            if (TimesOf(runContext, Symbol).Any(t => t > start && t <= end))
            {
                return Format("{0} cannot be changed while {1} acquires.", NameOf(Symbol), m_Channel.Name);
            }
            return null;
        }
    }

    /// <summary>The properties may only be set directly on the device (manual execution), not in a method.</summary>
    public class ManualExecutionController : ConstraintControllerBase
    {
        readonly IProperty[] m_Properties;

        public ManualExecutionController(IDevice device, params IProperty[] properties)
            : base(device)
        {
            ErrorReportingDevice = device;
            m_Properties = properties.Where(p => p != null).ToArray();
        }

        protected override string Evaluate(IRunContext runContext)
        {
            foreach (IProperty property in m_Properties)
            {
                if (PreflightHelper.IsUsed(runContext, property))
                {
                    return Format("{0} can only be set directly, not in a method.", NameOf(property));
                }
            }
            return null;
        }
    }
}
