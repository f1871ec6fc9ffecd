// Stand-in for the Torrerix DDK (V1): what the server does for the pump drivers' symbols: boolean
// properties, structures (registered as "Device.Struct"), the flow handler's properties, ramps
// written to double properties, typed parameters, channel calculators, the further events and the
// run context's driver data and user.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Device : IAttributeDefinition
    {
        private readonly Dictionary<short, char> m_attributes = new Dictionary<short, char>();
        private long m_instrumentMap = 1;

        public AuditLevel AuditLevel { get; set; }

        public long InstrumentMap
        {
            get { return m_instrumentMap; }
            set { m_instrumentMap = value; }
        }

        public IDictionary<short, char> Attributes { get { return m_attributes; } }

        public event PreflightEventHandler OnPreflightBegin;
        public event PreflightEventHandler OnPreflightLatch;
        public event BatchPreflightEventHandler OnBatchPreflightBegin;
        public event SequencePreflightEventHandler OnSequenceStart;
        public event SequencePreflightEventHandler OnSequenceEnd;
        public event RuntimeEventHandler OnLatch;

        public void AddSmall(short id, char value)
        {
            m_attributes[id] = value;
        }

        public IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName)
        {
            TypeInt type = new TypeInt(0, 1);
            type.AddNamedValue(falseName, 0);
            type.AddNamedValue(trueName, 1);
            return Add(new IntProperty(this, name, helpText, type));
        }

        public IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble dataType)
        {
            DoubleProperty property = Add(new DoubleProperty(this, id.ToString(), id.ToString(), (TypeDouble)dataType));
            property.StandardID = id;
            return property;
        }

        public IStruct CreateStruct(string name, string helpText)
        {
            Struct s = new Struct(Ddk, Name + "." + name, helpText) { InstrumentMap = InstrumentMap };
            s.SetOwner(this);
            Ddk.Register(s);
            return s;
        }

        public IFlowHandler CreateFlowHandler(ITypeDouble flowType, int numberOfComponents, int numberOfFlows)
        {
            return new FlowHandler(this, (TypeDouble)flowType, numberOfComponents);
        }

        internal IntProperty AddIntProperty(string name, string helpText, TypeInt type) { return Add(new IntProperty(this, name, helpText, type)); }
        internal DoubleProperty AddDoubleProperty(string name, string helpText, TypeDouble type) { return Add(new DoubleProperty(this, name, helpText, type)); }
        internal StringProperty AddStringProperty(string name, string helpText, TypeString type) { return Add(new StringProperty(this, name, helpText, type)); }

        internal void RaisePreflightBegin(PreflightEventArgs args) { OnPreflightBegin?.Invoke(args); }
        internal void RaisePreflightLatch(PreflightEventArgs args) { OnPreflightLatch?.Invoke(args); }
        internal void RaiseBatchPreflightBegin(BatchPreflightEventArgs args) { OnBatchPreflightBegin?.Invoke(args); }
        internal void RaiseSequenceStart(SequencePreflightEventArgs args) { OnSequenceStart?.Invoke(args); }
        internal void RaiseSequenceEnd(SequencePreflightEventArgs args) { OnSequenceEnd?.Invoke(args); }
        internal void RaiseLatch(RuntimeEventArgs args) { OnLatch?.Invoke(args); }
    }

    /// <summary>A structure: a device of its own named "Owner.Struct".</summary>
    public partial class Struct : Device, IStruct
    {
        public Struct(Ddk ddk, string name, string helpText)
            : base(ddk, name, helpText)
        {
        }

        public IProperty DefaultGetProperty { get; set; }
        public IProperty DefaultSetProperty { get; set; }
    }

    /// <summary>
    /// The flow symbols on the pump device: Flow (nominal, written), FlowValue (actual), %A…%D
    /// (A is not written: it is what the others leave) and %A_Equate… (solvent names).
    /// </summary>
    public class FlowHandler : IFlowHandler
    {
        public FlowHandler(Device device, TypeDouble flowType, int numberOfComponents)
        {
            FlowNominalProperty = device.AddDoubleProperty("Flow", "Nominal flow", flowType);
            TypeDouble actualType = new TypeDouble(flowType.Minimum ?? 0.0, flowType.Maximum ?? 0.0, flowType.Precision) { Unit = flowType.Unit };
            DoubleProperty actual = device.AddDoubleProperty("FlowValue", "Actual flow", actualType);
            actual.Writeable = false;
            FlowValueProperty = actual;
            ComponentProperties = new IDoubleProperty[numberOfComponents];
            EquateProperties = new IStringProperty[numberOfComponents];
            for (int i = 0; i < numberOfComponents; i++)
            {
                string letter = ((char)('A' + i)).ToString();
                ComponentProperties[i] = device.AddDoubleProperty("%" + letter, "Part of solvent " + letter + " in the flow",
                    new TypeDouble(0.0, 100.0, 1) { Unit = "%" });
                EquateProperties[i] = device.AddStringProperty("%" + letter + "_Equate", "Name of solvent " + letter, new TypeString(64));
            }
        }

        public IDoubleProperty FlowNominalProperty { get; }
        public IDoubleProperty FlowValueProperty { get; }
        public IDoubleProperty[] ComponentProperties { get; }
        public IStringProperty[] EquateProperties { get; }
    }

    public abstract partial class PropertyBase
    {
        private string m_helpText;

        ISymbol IProperty.Owner { get { return Owner; } }

        string IProperty.HelpText
        {
            get { return m_helpText ?? HelpText; }
            set { m_helpText = value; }
        }

        public IDataType ValueType { get { return Type; } }
        public bool RampSyntax { get; set; }
    }

    public partial class DoubleProperty
    {
        public event SetRampEventHandler OnSetRamp;
        public event SetRampEventHandler OnPreflightSetRamp;

        /// <summary>True when the driver takes ramps of this property.</summary>
        internal bool AcceptsRamps { get { return OnSetRamp != null; } }

        internal void RaiseSetRamp(SetRampEventArgs args) { OnSetRamp?.Invoke(args); }
        internal void RaisePreflightSetRamp(SetRampEventArgs args) { OnPreflightSetRamp?.Invoke(args); }
    }

    public partial class IntProperty
    {
        public event SetRampEventHandler OnSetRamp;
        public event SetRampEventHandler OnPreflightSetRamp;

        internal void RaiseSetRamp(SetRampEventArgs args) { OnSetRamp?.Invoke(args); }
        internal void RaisePreflightSetRamp(SetRampEventArgs args) { OnPreflightSetRamp?.Invoke(args); }
    }

    public partial class TypeInt : IIntType
    {
        public bool NamedValuesOnly { get; set; }
    }

    public partial class TypeDouble
    {
        private int? m_digits;

        public IList<KeyValuePair<string, double>> NamedValues { get { return m_namedValues; } }

        public int Digits
        {
            get { return m_digits ?? Precision; }
            set { m_digits = value; }
        }
    }

    public partial class Parameter : IIntParameter, IDoubleParameter, IStringParameter
    {
        public AuditLevel AuditLevel { get; set; }
    }

    public partial class Command
    {
        public IIntParameter AddParameter(string name, string helpText, ITypeInt dataType)
        {
            return (Parameter)AddParameter(name, helpText, (IDataType)dataType);
        }

        public IDoubleParameter AddParameter(string name, string helpText, ITypeDouble dataType)
        {
            return (Parameter)AddParameter(name, helpText, (IDataType)dataType);
        }

        public IStringParameter AddParameter(string name, string helpText, ITypeString dataType)
        {
            return (Parameter)AddParameter(name, helpText, (IDataType)dataType);
        }
    }

    public partial class Channel
    {
        private DoubleProperty m_maxAutoStep;

        /// <summary>Set when the driver said no more data will come for this acquisition.</summary>
        public bool NoMoreDataReported { get; private set; }
        public double[] PumpRippleParameters { get; private set; }
        public double[] LinearityParameters { get; private set; }

        public IDoubleProperty MaxAutoStepProperty
        {
            get
            {
                if (m_maxAutoStep == null)
                {
                    m_maxAutoStep = Add(new DoubleProperty(this, "MaxAutoStep", "Longest step the automatic step may choose",
                        new TypeDouble(0.01, 100.0, 2) { Unit = "s" }) { ManagedByDdk = true });
                }
                return m_maxAutoStep;
            }
        }

        public void NoMoreData()
        {
            NoMoreDataReported = true;
        }

        public void CreatePumpRippleCalculator(double maxMinDifference, double rippleLimit, double warningLimit, double windowMinutes, int mode)
        {
            PumpRippleParameters = new[] { maxMinDifference, rippleLimit, warningLimit, windowMinutes, mode };
        }

        public void CreatePressureChannelLinearityCalculator(double start, double end, int segments, double minimum, double maximum, int order, double factor, int mode)
        {
            LinearityParameters = new[] { start, end, segments, minimum, maximum, order, factor, mode };
        }
    }

    /// <summary>The user the server runs as.</summary>
    public class UserInfo : IUserInfo
    {
        public UserInfo(string name, bool mayOverrideQualification, bool mayApproveQualification)
        {
            Name = name;
            MayOverrideQualification = mayOverrideQualification;
            MayApproveQualification = mayApproveQualification;
        }

        public string Name { get; }
        public bool MayOverrideQualification { get; }
        public bool MayApproveQualification { get; }
        public bool MayChangePerformanceLimit { get; set; } = true;
        public bool MayChangeQualificationInterval { get; set; } = true;
        public bool MayOverrideFailedDiagnostics { get; set; } = true;
    }

    public partial class RunContext
    {
        private IUserInfo m_userInfo;

        private bool? m_isManual;

        public object CustomData { get; set; }

        /// <summary>The user's own check (a ready check) rather than a method of a sequence.</summary>
        public bool IsManual
        {
            get { return m_isManual ?? IsReadyCheck; }
            set { m_isManual = value; }
        }

        public bool IsSample { get; set; }
        public bool IsPreExecCheck { get; set; }
        public bool IsSemanticCheck { get; set; }
        public bool IsEmergency { get; set; }
        public InstrumentMethodTypeID InstrumentMethodType { get; set; }

        public IUserInfo UserInfo
        {
            get { return m_userInfo ?? (m_userInfo = new UserInfo(Environment.UserName, false, true)); }
            set { m_userInfo = value; }
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Ddk
    {
        /// <summary>Takes a leading "@minutes" off a step; the time is 0 without one.</summary>
        private static string StepTime(string stepText, out RetentionTime time)
        {
            time = new RetentionTime(0);
            int space = stepText.IndexOfAny(new[] { ' ', '\t' });
            double minutes;
            if (stepText.StartsWith("@") && space > 1 && double.TryParse(stepText.Substring(1, space - 1),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out minutes))
            {
                time = new RetentionTime(minutes);
                return stepText.Substring(space).Trim();
            }
            return stepText;
        }
    }

    public partial class PropertyAssignmentStep
    {
        public RetentionTime Retention { get { return RetentionTime; } }
    }

    public partial class CommandStep
    {
        public RetentionTime Retention { get { return RetentionTime; } }
    }
}
