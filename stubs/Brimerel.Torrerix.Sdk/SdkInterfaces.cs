// Stands in for the Torrerix SDK's public interfaces (instruments, symbols, data items, method scripts,
// types and units, user management) as far as the SII calls them.
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.InstrumentTypes;
using Brimerel.Torrerix.Sdk.Interfaces.Types;

namespace Brimerel.Torrerix.Sdk.Interfaces
{
    /// <summary>The serializable state behind an SDK item, what the SDK sends to the instrument server.</summary>
    public interface IAdaptee
    {
        string Name { get; }
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.Types
{
    /// <summary>A unit of measure, compared by its symbol.</summary>
    [Serializable]
    public sealed class Unit : IEquatable<Unit>
    {
        public static readonly Unit dimensionless = new Unit(string.Empty);

        public Unit(string symbol)
        {
            Symbol = symbol ?? string.Empty;
        }

        public string Symbol { get; }

        public bool Equals(Unit other) => !ReferenceEquals(other, null) && string.Equals(Symbol, other.Symbol, StringComparison.Ordinal);
        public override bool Equals(object obj) => Equals(obj as Unit);
        public override int GetHashCode() => Symbol.GetHashCode();
        public static bool operator ==(Unit a, Unit b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(Unit a, Unit b) => !(a == b);
        public override string ToString() => Symbol;
    }

    public interface IRange
    {
        double Minimum { get; }
        double Maximum { get; }
    }

    /// <summary>The type of a numeric symbol: unit, digits and range.</summary>
    public interface INumericType
    {
        string Unit { get; }
        int Digits { get; }
        IRange Range { get; }
    }

    public interface ITypeFactory
    {
        INumericType CreateNumericType(string unit, int digits, double minimum, double maximum);
    }

    public interface IUnitConverter
    {
        Unit GetUnit(string symbol);
        bool TryConvert(Unit from, string to, double value, out double result);
        bool TryConvert(Unit from, Unit to, double value, out double result);
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.UserManagement
{
    public interface ILogon
    {
        void Logon(string userName, SecureString password);
        void Logoff();
        bool IsLoggedOn { get; }
        string UserName { get; }
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols
{
    public enum ChannelEvaluationType
    {
        None,
        Evaluation,
        Diagnostic,
    }

    public interface ISymbol
    {
        string Name { get; }
        /// <summary>Dotted path from the root symbol, e.g. "Sampler.Volume".</summary>
        string Path { get; }
        ISymbol Parent { get; }
        IEnumerable<ISymbol> Children { get; }
        /// <summary>Finds a symbol by its dotted path relative to this symbol; null if there is none.</summary>
        ISymbol FindChild(string path);
    }

    public interface IDevice : ISymbol
    {
    }

    /// <summary>The root symbol of an instrument.</summary>
    public interface ISymbolTable : IDevice
    {
        IEnumerable<IChannel> GetChannels();
    }

    public interface INumericProperty : ISymbol
    {
        INumericType CmType { get; }
    }

    public interface IStruct : ISymbol
    {
        ISymbol DefaultGetProperty { get; }
    }

    public interface ICommand : ISymbol
    {
    }

    public interface IChannel : ISymbol
    {
        bool Is3DChannel { get; }
        ChannelEvaluationType EvaluationType { get; }
        ISymbol SignalProperty { get; }
        ICommand AcquisitionOnCommand { get; }
        ICommand AcquisitionOffCommand { get; }
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.InstrumentTypes
{
    public interface ISamplerPositions
    {
        IEnumerable<string> Positions { get; }
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.Instruments
{
    /// <summary>Connection state of an SDK instrument. Done is the same state as Connected.</summary>
    public enum Progress
    {
        None = 0,
        Connecting = 1,
        Verifying = 2,
        Connected = 3,
        Done = Connected,
        Failed = 4,
        Disconnected = 5,
    }

    public enum AuditLevel
    {
        Normal = 0,
        Warning = 1,
        Error = 2,
        Fatal = 3,
    }

    public interface IInstrumentAccess
    {
        IEnumerable<IInstrument> Instruments { get; }
    }

    public interface IInstrument
    {
        string Name { get; }
        string ServerName { get; }
        Uri ApplicationUri { get; }
        Progress Connection { get; }
        string Error { get; }
        IAsyncResult BeginConnect(AsyncCallback callback, object state);
        void Disconnect();
        ISymbolTable RootSymbol { get; }
        IEnumerable<string> GetInjectDeviceNames();
        INumericType GetInjectVolumeType();
        INumericType GetInjectVolumeType(string injectDeviceName);
        ISamplerPositions GetSamplerPositions();
        bool TryGetPropertyValue(string path, PropertyValueFormatOption option, out string value);
    }

    /// <summary>Control of an instrument: only the client holding control may change it.</summary>
    public interface IControllable
    {
        void CheckControl();
        bool Controlled { get; }
        bool UserCanTakeControl { get; }
        string UserWithControl { get; }
    }

    public interface IAuditTrailMessage
    {
        string Id { get; }
        DateTime Time { get; }
        AuditLevel Level { get; }
        string Device { get; }
        string Text { get; }
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common
{
    public enum PropertyValueFormatOption
    {
        RawValue,
        FormattedValue,
    }

    public interface IReadyCheckResultItem
    {
        AuditLevel Level { get; }
        string DeviceName { get; }
        string Message { get; }
    }

    public interface IReadyCheckResults
    {
        IEnumerable<IReadyCheckResultItem> Items { get; }
    }

    /// <summary>The element types of an instrument method script as the script's element factory creates them.</summary>
    public static class InstrumentMethodScript
    {
        public enum ScriptType
        {
            Standard,
            ControlOnly,
        }

        /// <summary>The time of a time step, in seconds from the start of its stage, or the stage's initial time.</summary>
        [Serializable]
        public sealed class MethodTime
        {
            public static readonly MethodTime Initial = new MethodTime(true, 0.0);

            private MethodTime(bool isInitial, double seconds)
            {
                IsInitial = isInitial;
                Seconds = seconds;
            }

            public static MethodTime FromMinutes(double minutes) => new MethodTime(false, minutes * 60.0);

            public bool IsInitial { get; }
            public double Seconds { get; }
            public override string ToString() => IsInitial ? "Initial" : (Seconds / 60.0).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
        }

        public interface IStep : Sdk.Interfaces.Data.InstrumentMethodScript.IStep
        {
        }

        public interface ITimeStep : Sdk.Interfaces.Data.InstrumentMethodScript.ITimeStep
        {
        }

        public interface IElementFactory
        {
            IStep CreateStep(string symbolPath);
            ITimeStep CreateTimeStep(MethodTime time);
        }
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript
{
    public enum StepType
    {
        Property,
        Command,
        Command_With_Properties,
        Method_Call,
        Comment,
    }

    public interface IExpression
    {
        string ValueAsString { get; }
        bool ValueIsDouble { get; }
        double ValueAsDouble { get; }
        string ToString(int format);
    }

    public interface IParameter
    {
        string Name { get; }
        IExpression Expression { get; }
    }

    public interface IParameterList : IEnumerable<IParameter>
    {
        IParameter this[string name] { get; }
    }

    public interface IStep
    {
        StepType StepType { get; }
        ISymbol Symbol { get; }
        IParameterList Parameters { get; }
    }

    public interface ITimeStep
    {
        global::Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common.InstrumentMethodScript.MethodTime Time { get; }
        IList<IStep> Steps { get; }
    }

    public interface IStage
    {
        string Name { get; }
        IList<ITimeStep> TimeSteps { get; }
    }

    public interface IStageList : IEnumerable<IStage>
    {
        IStage GetOrInsertStage(string name);
    }

    public interface IScript
    {
        IStageList Stages { get; }
        ISymbol RootSymbol { get; }
        global::Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common.InstrumentMethodScript.IElementFactory ElementFactory { get; }
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.Data
{
    public interface ITimeRange
    {
        DateTimeOffset StartTime { get; }
    }

    public interface IDataItem
    {
        string Name { get; set; }
        Uri Url { get; }
        ITimeRange LastUpdate { get; }
        void Delete();
        void Reload();
    }

    public interface IFolder : IDataItem
    {
        IEnumerable<IDataItem> Children { get; }
    }

    public interface IAuditTrail : IDataItem
    {
    }

    public interface IField<T>
    {
        T Value { get; set; }
    }

    public interface INumericField : IField<double>
    {
        INumericType CmType { get; }
    }

    public interface IInjection : IDataItem, IDisposable
    {
        IField<string> ReplicateId { get; }
        IField<string> InstrumentMethodName { get; }
        INumericField InjectionVolume { get; }
        IField<string> Position { get; }
        Sdk.Interfaces.Common.InjectionType InjectionType { get; set; }
    }

    public interface ISequence : IDataItem, IDisposable
    {
        Uri InstrumentUri { get; set; }
    }

    public interface IInstrumentMethod : IDataItem, IDisposable
    {
        IScript Script { get; }
    }

    public interface IItemFactory
    {
        ISequence CreateSequence(string name);
        IInjection CreateInjection(string name);
        IInstrumentMethod CreateInstrumentMethod(string name, IInstrument instrument, global::Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common.InstrumentMethodScript.ScriptType scriptType);
        IInstrumentMethod ReadInstrumentMethodFrom(XmlReader reader);
        bool TryGetItem<T>(Uri url, out T item) where T : class, IDataItem;
        void Flush();
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.Common
{
    public enum InjectionType
    {
        StandardKind,
        BlankKind,
    }
}

namespace Brimerel.Torrerix.Sdk.Interfaces.RawData
{
    public interface IDataPoint
    {
        double X { get; }
        double Y { get; }
    }
}
