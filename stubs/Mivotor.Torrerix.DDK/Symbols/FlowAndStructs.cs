// Stand-in for the Torrerix DDK (V1) symbols a pump driver uses beyond the basic ones: the flow
// handler (flow and solvent composition), structures, boolean properties, ramps, typed command
// parameters, attributes, user information and the further preflight and runtime events.
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Symbols
{
    public delegate void SetRampEventHandler(SetRampEventArgs args);
    public delegate void SequencePreflightEventHandler(SequencePreflightEventArgs args);

    /// <summary>Any data type of a property or a channel signal.</summary>
    public interface IType : IDataType
    {
    }

    public partial interface ITypeInt : IType
    {
        /// <summary>Only the named values may be written.</summary>
        bool NamedValuesOnly { get; set; }
    }

    /// <summary>The integer type CreateInt gives.</summary>
    public interface IIntType : ITypeInt
    {
    }

    public partial interface ISymbol
    {
        AuditLevel AuditLevel { get; set; }
    }

    /// <summary>Audit levels the drivers combine with the standard ones.</summary>
    public static class AuditLevelExtension
    {
        /// <summary>Something the user did.</summary>
        public const int UserAction = (int)AuditLevel.Normal;
        /// <summary>An eluent setting (level, warning limit) changed.</summary>
        public const int SettingEluent = (int)AuditLevel.Maintenance;
    }

    public partial interface ITypeDouble : IType
    {
        /// <summary>Decimals shown (starts as the precision).</summary>
        int Digits { get; set; }
        IList<KeyValuePair<string, double>> NamedValues { get; }
    }

    public partial interface IProperty
    {
        /// <summary>The device or structure the property belongs to.</summary>
        ISymbol Owner { get; }
        new string HelpText { get; set; }
        IDataType ValueType { get; }
        /// <summary>The property may be ramped in a method ("Property.Ramp").</summary>
        bool RampSyntax { get; set; }
    }

    public partial interface IDoubleProperty
    {
        /// <summary>A ramp was written: the value changes linearly over the ramp's duration.</summary>
        event SetRampEventHandler OnSetRamp;
        event SetRampEventHandler OnPreflightSetRamp;
    }

    public interface IIntParameter : IParameter
    {
    }

    public interface IDoubleParameter : IParameter
    {
    }

    public interface IStringParameter : IParameter
    {
    }

    public partial interface IIntProperty
    {
        event SetRampEventHandler OnSetRamp;
        event SetRampEventHandler OnPreflightSetRamp;
    }

    public partial interface ICommand
    {
        IIntParameter AddParameter(string name, string helpText, ITypeInt dataType);
        IDoubleParameter AddParameter(string name, string helpText, ITypeDouble dataType);
        IStringParameter AddParameter(string name, string helpText, ITypeString dataType);
    }

    /// <summary>
    /// The flow of a pump: nominal flow (written), actual flow (read), the composition in percent
    /// per component (A is what the others leave) and the name of the solvent of each component.
    /// </summary>
    public interface IFlowHandler
    {
        IDoubleProperty FlowNominalProperty { get; }
        IDoubleProperty FlowValueProperty { get; }
        IDoubleProperty[] ComponentProperties { get; }
        IStringProperty[] EquateProperties { get; }
    }

    /// <summary>A named group of properties below a device ("Device.Struct.Property").</summary>
    public partial interface IStruct : IDevice
    {
        /// <summary>The property that stands for the structure when it is read ("Device.Struct").</summary>
        IProperty DefaultGetProperty { get; set; }
        /// <summary>The property that is written when the structure is written.</summary>
        IProperty DefaultSetProperty { get; set; }
    }

    /// <summary>Extra attributes a device carries for the server's views.</summary>
    public interface IAttributeDefinition
    {
        void AddSmall(short id, char value);
    }

    public partial interface IDevice
    {
        /// <summary>The instruments the device belongs to (bit mask).</summary>
        long InstrumentMap { get; }
        IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName);
        IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble dataType);
        IStruct CreateStruct(string name, string helpText);
        /// <summary>Creates the flow symbols: Flow, Flow.Nominal/Value, %A…, solvent names.</summary>
        IFlowHandler CreateFlowHandler(ITypeDouble flowType, int numberOfComponents, int numberOfFlows);

        event PreflightEventHandler OnPreflightBegin;
        event PreflightEventHandler OnPreflightLatch;
        event BatchPreflightEventHandler OnBatchPreflightBegin;
        event SequencePreflightEventHandler OnSequenceStart;
        event SequencePreflightEventHandler OnSequenceEnd;
        /// <summary>Raised before the settings of a method step are handed to the driver.</summary>
        event RuntimeEventHandler OnLatch;
    }

    public partial interface IChannel
    {
        IDoubleProperty MaxAutoStepProperty { get; }
        /// <summary>The device will send no more data for the current acquisition.</summary>
        void NoMoreData();
        void CreatePumpRippleCalculator(double maxMinDifference, double rippleLimit, double warningLimit, double windowMinutes, int mode);
        void CreatePressureChannelLinearityCalculator(double start, double end, int segments, double minimum, double maximum, int order, double factor, int mode);
    }

    public interface IUserInfo
    {
        string Name { get; }
        bool MayOverrideQualification { get; }
        bool MayApproveQualification { get; }
        bool MayChangePerformanceLimit { get; }
        bool MayChangeQualificationInterval { get; }
        bool MayOverrideFailedDiagnostics { get; }
    }

    public enum InstrumentMethodTypeID
    {
        eStandardMethod = 0,
        eHardwareConfigMethod = 1,
        eSystemSetupMethod = 2,
        // the kinds of method the Vanquish VWD driver tells apart
        SingleProgram = 3,
        BatchProgram = 4,
        VialProtocol = 5,
    }

    public partial interface IRunContext
    {
        /// <summary>What the drivers store for the run while preflight goes on.</summary>
        object CustomData { get; set; }
        IUserInfo UserInfo { get; }
        /// <summary>Set by the user directly (not by a sample of a sequence).</summary>
        bool IsManual { get; }
        bool IsSample { get; }
        bool IsPreExecCheck { get; }
        bool IsSemanticCheck { get; }
        bool IsEmergency { get; }
        InstrumentMethodTypeID InstrumentMethodType { get; }
    }

    public partial class SetPropertyEventArgs
    {
        RetentionTime m_retentionTime;

        /// <summary>The time of the method step (0 when set directly).</summary>
        public RetentionTime RetentionTime
        {
            get { return m_retentionTime ?? (m_retentionTime = new RetentionTime(0)); }
            set { m_retentionTime = value; }
        }
    }

    /// <summary>A ramp written to a property: from StartValue to EndValue over Duration minutes.</summary>
    public class SetRampEventArgs : SetPropertyEventArgs
    {
        public SetRampEventArgs(IProperty property, IRunContext runContext, RetentionTime duration)
            : base(property, runContext)
        {
            Duration = duration;
        }

        /// <summary>How long the ramp runs.</summary>
        public RetentionTime Duration { get; }
    }

    public class SetDoubleRampEventArgs : SetRampEventArgs
    {
        public SetDoubleRampEventArgs(IProperty property, IRunContext runContext, double? startValue, double? endValue, RetentionTime duration)
            : base(property, runContext, duration)
        {
            StartValue = startValue;
            EndValue = endValue;
        }

        public double? StartValue { get; }
        public double? EndValue { get; }
    }

    public partial class SequencePreflightEventArgs : EventArgs
    {
        public SequencePreflightEventArgs(IList<IRunContext> runContexts)
        {
            RunContexts = runContexts;
        }

        public IList<IRunContext> RunContexts { get; }
    }

    /// <summary>One sample of a batch.</summary>
    public interface IBatchEntryPreflight
    {
        IRunContext RunContext { get; }
    }

    public interface IBatchPreflight
    {
        IList<IBatchEntryPreflight> Entries { get; }
        /// <summary>The emergency and power-failure programs of the batch (null when there is none).</summary>
        IBatchEntryPreflight EmergencyProgramPreflight { get; }
        IBatchEntryPreflight PowerFailureProgramPreflight { get; }
        /// <summary>The driver asks to be told of changes to the batch while it runs.</summary>
        bool UpdatesWanted { get; set; }
    }

    public partial class BatchPreflightEventArgs
    {
        class Entry : IBatchEntryPreflight
        {
            public IRunContext RunContext { get; set; }
        }

        class Batch : IBatchPreflight
        {
            public IList<IBatchEntryPreflight> Entries { get; set; }
            public IBatchEntryPreflight EmergencyProgramPreflight { get; set; }
            public IBatchEntryPreflight PowerFailureProgramPreflight { get; set; }
            public bool UpdatesWanted { get; set; }
        }

        /// <summary>The batch: one entry per sample, in order.</summary>
        public IBatchPreflight BatchPreflight
        {
            get
            {
                List<IBatchEntryPreflight> entries = new List<IBatchEntryPreflight>();
                foreach (IRunContext runContext in RunContexts ?? new List<IRunContext>())
                {
                    entries.Add(new Entry { RunContext = runContext });
                }
                return new Batch { Entries = entries };
            }
        }
    }

    public partial interface IProgramStep
    {
        /// <summary>The step's time (Int32.MinValue hundredths for a step without one).</summary>
        RetentionTime Retention { get; }
    }

    /// <summary>The end of a time step of the method: its settings take effect together.</summary>
    public interface ILatchStep : IProgramStep
    {
    }

    /// <summary>A ramp step: a property goes from one value to another over the duration.</summary>
    public interface IRampStep : IProgramStep
    {
        IProperty Property { get; }
        IPropertyValue StartValue { get; }
        IPropertyValue EndValue { get; }
        RetentionTime Duration { get; }
    }

    public partial class SetDoublePropertyEventArgs
    {
        public SetDoublePropertyEventArgs(IProperty property, double? newValue, IRunContext runContext, RetentionTime retentionTime)
            : this(property, runContext, newValue)
        {
            RetentionTime = retentionTime;
        }
    }

    public partial class RetentionTime
    {
        public RetentionTime()
            : this(0)
        {
        }

        public RetentionTime(double minutes)
            : this((int)Math.Round(minutes * 6000.0))
        {
        }

        /// <summary>True for the time before the method starts (the precondition).</summary>
        public bool Initial
        {
            get { return HundredthSeconds <= 0; }
        }
    }
}
