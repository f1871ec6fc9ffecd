// Stand-in for the Torrerix DDK (V1) symbols: devices, channels, properties, data types,
// commands and parameters as the drivers create and use them.
namespace Mivotor.Torrerix.Symbols
{
    public partial interface ISymbol
    {
        string Name { get; }
        string HelpText { get; }
    }

    public interface IDataType
    {
        string Unit { get; set; }
    }

    public partial interface ITypeInt : IDataType
    {
        int? Minimum { get; set; }
        int? Maximum { get; set; }
        void AddNamedValue(string name, int value);
    }

    public partial interface ITypeDouble : IDataType
    {
        double? Minimum { get; set; }
        double? Maximum { get; set; }
        int Precision { get; }
        /// <summary>When set, only these values may be written.</summary>
        double[] LegalValues { get; set; }
        void AddNamedValue(string name, double value);
    }

    public partial interface ITypeString : IDataType
    {
        int MaxLength { get; }
    }

    public partial interface IProperty : ISymbol
    {
        IDevice Device { get; }
        AuditLevel AuditLevel { get; set; }
        /// <summary>Hidden from the symbol table the server publishes.</summary>
        bool ExcludeFromSymbolTable { get; set; }
        /// <summary>Writing the property makes the device not ready at once.</summary>
        bool ImmediateNotReady { get; set; }
        bool Writeable { get; set; }
        /// <summary>Writes the current value to the audit trail.</summary>
        void LogValue();
        event SetPropertyEventHandler OnSetProperty;
        event SetPropertyEventHandler OnPreflightSetProperty;
    }

    public partial interface IIntProperty : IProperty
    {
        int? Value { get; }
        ITypeInt DataType { get; }
        void Update(int? value);
    }

    public partial interface IDoubleProperty : IProperty
    {
        double? Value { get; }
        ITypeDouble DataType { get; }
        void Update(double? value);
    }

    public partial interface IStringProperty : IProperty
    {
        string Value { get; }
        ITypeString DataType { get; }
        void Update(string value);
    }

    public partial interface IParameter : ISymbol
    {
        IDataType DataType { get; }
        bool Required { get; set; }
    }

    public partial interface ICommand : ISymbol
    {
        /// <summary>The device the command belongs to.</summary>
        IDevice Owner { get; }
        AuditLevel AuditLevel { get; set; }
        bool ImmediateNotReady { get; set; }
        IParameter AddParameter(string name, string helpText, IDataType dataType);
        IParameter FindParameter(string name);
        event CommandEventHandler OnCommand;
        event CommandEventHandler OnPreflightCommand;
    }

    public partial interface IDevice : ISymbol
    {
        IDevice Owner { get; }
        /// <summary>Makes the device a sub-device of owner (controlled from its procedures).</summary>
        void SetOwner(IDevice owner);

        IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType);
        IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType);
        IStringProperty CreateProperty(string name, string helpText, ITypeString dataType);
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType);
        IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString dataType);
        ICommand CreateCommand(string name, string helpText);

        void AuditMessage(AuditLevel level, string text);

        /// <summary>Keeps the run from terminating until cleared (or TerminationTimeout seconds).</summary>
        bool DelayTermination { get; set; }
        int TerminationTimeout { get; set; }

        event BroadcastEventHandler OnBroadcast;
        event PreflightEventHandler OnPreflightSync;
        event PreflightEventHandler OnPreflightEnd;
        event PreflightEventHandler OnTransferPreflightToRun;
        event BatchPreflightEventHandler OnBatchPreflightEnd;
        event RuntimeEventHandler OnSync;
    }

    /// <summary>
    /// A signal channel: a device with the standard acquisition symbols.
    /// </summary>
    public partial interface IChannel : IDevice
    {
        bool NeedsIntegration { get; set; }
        string PhysicalQuantity { get; set; }

        IDoubleProperty SignalFactorProperty { get; }
        IIntProperty TimeStepFactorProperty { get; }
        IIntProperty TimeStepDivisorProperty { get; }
        /// <summary>Seconds between two data points.</summary>
        IDoubleProperty StepProperty { get; }
        IIntProperty AverageProperty { get; }
        IIntProperty AcquisitionStateProperty { get; }
        ICommand AcquisitionOnCommand { get; }
        ICommand AcquisitionOffCommand { get; }

        void AddPropertyToChannelInfo(IProperty property);
        void CreateNoiseDriftCalculator(double noiseDistanceMinutes, double driftDistanceMinutes, double scalingFactor,
            double scalingMinPeakWidth, int numberOfBuckets, double lowPercentile, double maxPercentile, int percentileBucketInterval);

        /// <summary>
        /// Appends raw data points, one time step apart, after skipping gapSteps steps (recorded
        /// only while the channel acquires).
        /// </summary>
        void UpdateData(int gapSteps, int[] data);

        event DataFinishedEventHandler OnDataFinished;
    }
}
