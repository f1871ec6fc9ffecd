// Stands in for the Torrerix SDK's implementation: the SDK entry points and scope, the logon, units, the data
// vault's items (sequences, injections, instrument methods) and the SDK instrument that connects to the
// (simulated) instrument server.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Implementation;
using Brimerel.Torrerix.Sdk.Instruments;
using Brimerel.Torrerix.Sdk.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces;
using Brimerel.Torrerix.Sdk.Interfaces.Common;
using Brimerel.Torrerix.Sdk.Interfaces.Data;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.InstrumentTypes;
using Brimerel.Torrerix.Sdk.Interfaces.Types;
using Brimerel.Torrerix.Sdk.Interfaces.UserManagement;
using Mivotor.Common.Exceptions;
using Mivotor.Common.Serialization;
using Mivotor.Torrerix.Instruments.Client;
using Mivotor.Torrerix.Instruments.Editor.Implementation;
using Mivotor.Torrerix.Instruments.Server;
using Mivotor.Torrerix.Instruments.Server.Simulation;
using ServerReadyCheckResultItem = Mivotor.Torrerix.Instruments.Server.ReadyCheckResultItem;

namespace Brimerel.Torrerix.Sdk.Common
{
    /// <summary>What an SDK scope is opened with: the client's settings towards the instrument servers.</summary>
    public class TorrerixServiceSetup
    {
        public bool UseDiscoveryService { get; set; } = true;
        public string SiiApplicationToken { get; set; }
        public bool DenyManualInject { get; set; }
        public bool DenyManualActionsWhenSequenceRunning { get; set; }
    }

    /// <summary>The SDK's lifetime scope. One scope is current at a time; disposing it closes it.</summary>
    public class CmSdkScope : IDisposable
    {
        public const string BinPathVariable = "TORRERIX_BIN_PATH";

        private static readonly object s_Lock = new object();

        public CmSdkScope(bool interactive, TorrerixServiceSetup setup)
        {
            Interactive = interactive;
            Setup = setup ?? new TorrerixServiceSetup();
            lock (s_Lock)
            {
                Current = this;
            }
        }

        public static CmSdkScope Current { get; private set; }

        public bool Interactive { get; }
        public TorrerixServiceSetup Setup { get; }
        public bool IsDisposed { get; private set; }

        /// <summary>The Torrerix bin folder: the TORRERIX_BIN_PATH setting, else the folder of the SDK assembly.</summary>
        public static string GetTorrerixBinPath()
        {
            string path = Environment.GetEnvironmentVariable(BinPathVariable);
            return string.IsNullOrEmpty(path) ? Path.GetDirectoryName(new Uri(typeof(CmSdkScope).Assembly.CodeBase).LocalPath) : path;
        }

        public void Dispose()
        {
            IsDisposed = true;
            lock (s_Lock)
            {
                if (Current == this)
                {
                    Current = null;
                }
            }
        }
    }

    /// <summary>The SDK's static entry points.</summary>
    public static class CmSdk
    {
        private static readonly ItemFactory s_ItemFactory = new ItemFactory();
        private static readonly TypeFactory s_TypeFactory = new TypeFactory();
        private static readonly UnitConverter s_UnitConverter = new UnitConverter();
        private static readonly InstrumentAccess s_InstrumentAccess = new InstrumentAccess();

        public static IInstrumentAccess GetInstrumentAccess() => s_InstrumentAccess;
        public static IItemFactory GetItemFactory() => s_ItemFactory;
        public static ITypeFactory GetTypeFactory() => s_TypeFactory;
        public static IUnitConverter GetUnitConverter() => s_UnitConverter;
        public static ILogon Logon { get; } = new SdkLogon();
    }

    /// <summary>The SDK logon: keeps who is logged on. It checks no password.</summary>
    public class SdkLogon : ILogon
    {
        public void Logon(string userName, SecureString password)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("A user name is required.", nameof(userName));
            }
            UserName = userName;
            IsLoggedOn = true;
        }

        public void Logoff()
        {
            UserName = null;
            IsLoggedOn = false;
        }

        public bool IsLoggedOn { get; private set; }
        public string UserName { get; private set; }
    }

    /// <summary>Converts between units of one kind (volume, flow, time), by their factor to the kind's base unit.</summary>
    public class UnitConverter : IUnitConverter
    {
        private static readonly Dictionary<string, Tuple<string, double>> s_Units = new Dictionary<string, Tuple<string, double>>
        {
            { "nL", Tuple.Create("volume", 1e-9) }, { "µL", Tuple.Create("volume", 1e-6) }, { "uL", Tuple.Create("volume", 1e-6) },
            { "mL", Tuple.Create("volume", 1e-3) }, { "L", Tuple.Create("volume", 1.0) },
            { "nL/min", Tuple.Create("flow", 1e-9) }, { "µL/min", Tuple.Create("flow", 1e-6) }, { "uL/min", Tuple.Create("flow", 1e-6) },
            { "mL/min", Tuple.Create("flow", 1e-3) },
            { "s", Tuple.Create("time", 1.0) }, { "min", Tuple.Create("time", 60.0) }, { "h", Tuple.Create("time", 3600.0) },
            { string.Empty, Tuple.Create("dimensionless", 1.0) },
        };

        public Unit GetUnit(string symbol) => new Unit(symbol);

        public bool TryConvert(Unit from, string to, double value, out double result)
        {
            result = value;
            if (ReferenceEquals(from, null) || to == null)
            {
                return false;
            }
            if (from.Symbol == to)
            {
                return true;
            }
            Tuple<string, double> source, target;
            if (!s_Units.TryGetValue(from.Symbol, out source) || !s_Units.TryGetValue(to, out target) || source.Item1 != target.Item1)
            {
                return false;
            }
            result = value * source.Item2 / target.Item2;
            return true;
        }

        public bool TryConvert(Unit from, Unit to, double value, out double result)
        {
            return TryConvert(from, to?.Symbol, value, out result);
        }
    }
}

namespace Brimerel.Torrerix.Sdk.Implementation
{
    [Serializable]
    public class SequenceData : IAdaptee
    {
        public string Name { get; set; }
        public Uri Url { get; set; }
        public Uri InstrumentUri { get; set; }
    }

    [Serializable]
    public class InjectionData : IAdaptee
    {
        public string Name { get; set; }
        public string ReplicateId { get; set; }
        public string MethodName { get; set; }
        public double Volume { get; set; }
        public string VolumeUnit { get; set; }
        public string Position { get; set; }
        public InjectionType Type { get; set; }
        public override string ToString() => $"{ReplicateId}: {Position}, {Volume} {VolumeUnit}, {MethodName}, {Type}";
    }

    [Serializable]
    public class InstrumentMethodData : IAdaptee
    {
        public string Name { get; set; }
        public string Instrument { get; set; }
        /// <summary>The method XML.</summary>
        public string Method { get; set; }
    }

    public class TimeRange : ITimeRange
    {
        public TimeRange(DateTimeOffset startTime)
        {
            StartTime = startTime;
        }

        public DateTimeOffset StartTime { get; }
    }

    public class Field<T> : IField<T>
    {
        public T Value { get; set; }
    }

    public class NumericField : Field<double>, INumericField
    {
        public NumericField(INumericType type)
        {
            CmType = type;
        }

        public INumericType CmType { get; }
    }

    /// <summary>An item of the in-memory data vault.</summary>
    public abstract class DataItem : IDataItem, IDisposable
    {
        private static readonly char[] s_InvalidNameCharacters = "\\/:*?\"<>|".ToCharArray();
        private string m_Name;

        protected DataItem(ItemFactory factory, string name, Uri url)
        {
            Factory = factory;
            m_Name = name;
            Url = url;
            LastUpdate = new TimeRange(DateTimeOffset.UtcNow);
        }

        protected ItemFactory Factory { get; }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (string.IsNullOrEmpty(value) || value.Length > 128 || value.IndexOfAny(s_InvalidNameCharacters) >= 0)
                {
                    throw new InvalidItemNameException(value);
                }
                m_Name = value;
                LastUpdate = new TimeRange(DateTimeOffset.UtcNow);
            }
        }

        public Uri Url { get; }
        public ITimeRange LastUpdate { get; private set; }
        public bool IsDeleted { get; private set; }

        public void Delete()
        {
            IsDeleted = true;
            Factory.Remove(this);
        }

        public void Reload()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SequenceItem : DataItem, ISequence
    {
        public SequenceItem(ItemFactory factory, string name, Uri url) : base(factory, name, url)
        {
        }

        public Uri InstrumentUri { get; set; }
        public SequenceData GetAdaptee() => new SequenceData { Name = Name, Url = Url, InstrumentUri = InstrumentUri };
    }

    public class InjectionItem : DataItem, IInjection
    {
        public InjectionItem(ItemFactory factory, string name, Uri url) : base(factory, name, url)
        {
            InjectionVolume = new NumericField(new NumericType("µL", 3, 0.0, 10000.0));
        }

        public IField<string> ReplicateId { get; } = new Field<string>();
        public IField<string> InstrumentMethodName { get; } = new Field<string>();
        public INumericField InjectionVolume { get; }
        public IField<string> Position { get; } = new Field<string>();
        public InjectionType InjectionType { get; set; }

        public InjectionData GetAdaptee() => new InjectionData
        {
            Name = Name,
            ReplicateId = ReplicateId.Value,
            MethodName = InstrumentMethodName.Value,
            Volume = InjectionVolume.Value,
            VolumeUnit = InjectionVolume.CmType.Unit,
            Position = Position.Value,
            Type = InjectionType,
        };
    }

    public class InstrumentMethodItem : DataItem, IInstrumentMethod
    {
        public InstrumentMethodItem(ItemFactory factory, string name, Uri url, string instrument, Script script) : base(factory, name, url)
        {
            Instrument = instrument;
            Script = script;
        }

        public string Instrument { get; }
        public IScript Script { get; }
        public InstrumentMethodData GetAdaptee() => new InstrumentMethodData { Name = Name, Instrument = Instrument, Method = MethodScriptXml.Write(Name, Instrument, Script).ToString() };
    }

    /// <summary>The data vault of this process: items by URL until they are deleted.</summary>
    public class ItemFactory : IItemFactory
    {
        private readonly Dictionary<Uri, DataItem> m_Items = new Dictionary<Uri, DataItem>();
        private readonly string m_Root = $"cmdata://{Dns.GetHostName()}/XVault/";

        public ISequence CreateSequence(string name)
        {
            return Store(new SequenceItem(this, name, new Uri(m_Root + "Sequences/" + Uri.EscapeDataString(name))));
        }

        public IInjection CreateInjection(string name)
        {
            return Store(new InjectionItem(this, name, new Uri(m_Root + "Injections/" + Guid.NewGuid().ToString("N"))));
        }

        public IInstrumentMethod CreateInstrumentMethod(string name, IInstrument instrument, InstrumentMethodScript.ScriptType scriptType)
        {
            var item = new InstrumentMethodItem(this, "Method", NewMethodUrl(), instrument?.Name, new Script(instrument?.RootSymbol));
            item.Name = name;
            return Store(item);
        }

        /// <summary>Reads method XML; its symbols are resolved against the connected instrument the method names.</summary>
        public IInstrumentMethod ReadInstrumentMethodFrom(XmlReader reader)
        {
            XElement method = XElement.Load(reader);
            string instrumentName = (string)method.Attribute("Instrument");
            ISymbol root = CmSdk.GetInstrumentAccess().Instruments
                .FirstOrDefault(instrument => string.Equals(instrument.Name, instrumentName, StringComparison.OrdinalIgnoreCase) && instrument.RootSymbol != null)?.RootSymbol;
            string name = (string)method.Attribute("Name");
            var item = new InstrumentMethodItem(this, string.IsNullOrEmpty(name) ? "Method" : name, NewMethodUrl(), instrumentName, MethodScriptXml.Read(method, root));
            return Store(item);
        }

        public bool TryGetItem<T>(Uri url, out T item) where T : class, IDataItem
        {
            lock (m_Items)
            {
                DataItem found;
                m_Items.TryGetValue(url, out found);
                item = found as T;
                return item != null;
            }
        }

        public void Flush()
        {
        }

        internal void Remove(DataItem item)
        {
            lock (m_Items)
            {
                m_Items.Remove(item.Url);
            }
        }

        private Uri NewMethodUrl() => new Uri(m_Root + "Methods/" + Guid.NewGuid().ToString("N"));

        private T Store<T>(T item) where T : DataItem
        {
            lock (m_Items)
            {
                m_Items[item.Url] = item;
            }
            return item;
        }
    }
}

namespace Brimerel.Torrerix.Sdk.Utilities
{
    public static class DataItemImplExtensions
    {
        public static SequenceData GetAdaptee(this ISequence sequence) => ((SequenceItem)sequence).GetAdaptee();
        public static InjectionData GetAdaptee(this IInjection injection) => ((InjectionItem)injection).GetAdaptee();
        public static InstrumentMethodData GetAdaptee(this IInstrumentMethod method) => ((InstrumentMethodItem)method).GetAdaptee();
    }
}

namespace Mivotor.Common.Serialization
{
    /// <summary>Writes SDK data: compressed binary for transfers to the server, or an XML document of named objects.</summary>
    public class CmDataWriter
    {
        public CmDataWriter()
        {
            XmlDocument = new XmlDocument();
            XmlDocument.AppendChild(XmlDocument.CreateElement("CmData"));
            Target = new CmDataTarget(XmlDocument);
        }

        public XmlDocument XmlDocument { get; }
        public CmDataTarget Target { get; }

        public static byte[] SerializeObjectToCompressedData(object value)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new GZipStream(stream, CompressionMode.Compress, true))
                {
                    new BinaryFormatter().Serialize(zip, value);
                }
                return stream.ToArray();
            }
        }

        public static object DeserializeObjectFromCompressedData(byte[] data)
        {
            using (var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                return new BinaryFormatter().Deserialize(zip);
            }
        }
    }

    public class CmDataTarget
    {
        private readonly XmlDocument m_Document;

        internal CmDataTarget(XmlDocument document)
        {
            m_Document = document;
        }

        /// <summary>Adds an element of that name; an XML string becomes its content, any other value its text.</summary>
        public void WriteObject(string name, object value)
        {
            XmlElement element = m_Document.CreateElement(name);
            string text = value?.ToString() ?? string.Empty;
            if (text.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                element.InnerXml = text;
            }
            else
            {
                element.InnerText = text;
            }
            m_Document.DocumentElement.AppendChild(element);
        }
    }
}

namespace Brimerel.Torrerix.Sdk.RawData
{
    public class DataPoint : Brimerel.Torrerix.Sdk.Interfaces.RawData.IDataPoint
    {
        public DataPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
        public override string ToString() => $"({X}, {Y})";
    }
}

namespace Brimerel.Torrerix.Sdk.Data
{
    public class AuditTrailMessage : IAuditTrailMessage
    {
        public AuditTrailMessage(OnlineAuditTrailMessage message)
        {
            Id = message.Id;
            Time = message.Time;
            Level = (AuditLevel)(int)message.Level;
            Device = message.Device;
            Text = message.Text;
        }

        public string Id { get; }
        public DateTime Time { get; }
        public AuditLevel Level { get; }
        public string Device { get; }
        public string Text { get; }
        public override string ToString() => $"{Time:HH:mm:ss} {Level} {Device}: {Text}";
    }
}

namespace Brimerel.Torrerix.Sdk.Instruments
{
    public class ReadyCheckResultItem : IReadyCheckResultItem
    {
        public ReadyCheckResultItem(ServerReadyCheckResultItem item)
        {
            Level = (AuditLevel)(int)item.Level;
            DeviceName = item.DeviceName;
            Message = item.Message;
        }

        public AuditLevel Level { get; }
        public string DeviceName { get; }
        public string Message { get; }
        public override string ToString() => $"{Level}: {DeviceName}: {Message}";
    }

    public class ReadyCheckResults : IReadyCheckResults
    {
        public ReadyCheckResults(IEnumerable<ServerReadyCheckResultItem> items)
        {
            Items = items.Select(item => (IReadyCheckResultItem)new ReadyCheckResultItem(item)).ToList();
        }

        public IEnumerable<IReadyCheckResultItem> Items { get; }
    }

    public class SamplerPositions : ISamplerPositions
    {
        public SamplerPositions(IEnumerable<string> positions)
        {
            Positions = positions.ToList();
        }

        public IEnumerable<string> Positions { get; }
    }

    /// <summary>The SDK's instruments: one per instrument of every running instrument server, kept by application URI.</summary>
    public class InstrumentAccess : IInstrumentAccess
    {
        private readonly Dictionary<Uri, Instrument> m_Instruments = new Dictionary<Uri, Instrument>();

        public IEnumerable<IInstrument> Instruments
        {
            get
            {
                lock (m_Instruments)
                {
                    var list = new List<IInstrument>();
                    foreach (SimulatedInstrumentServer server in SimulatedInstrumentServer.Running)
                    {
                        foreach (string name in server.InstrumentNames)
                        {
                            Uri uri = InstrumentUri.ApplicationUriFromNames(server.HostName, name);
                            Instrument instrument;
                            if (!m_Instruments.TryGetValue(uri, out instrument))
                            {
                                instrument = new Instrument(server.HostName, name);
                                m_Instruments.Add(uri, instrument);
                            }
                            list.Add(instrument);
                        }
                    }
                    return list;
                }
            }
        }
    }

    /// <summary>The SDK's side of an instrument of the (simulated) instrument server.</summary>
    public class Instrument : IInstrument
    {
        private readonly object m_Lock = new object();
        private Progress m_Connection = Progress.None;
        private WcfInstrumentChannel m_Channel;
        private SymbolTable m_RootSymbol;
        private XElement m_Definition;

        public Instrument(string serverName, string name)
        {
            ServerName = serverName;
            Name = name;
            ApplicationUri = InstrumentUri.ApplicationUriFromNames(serverName, name);
            Adaptee = new InstrumentAdaptee(this);
        }

        public string Name { get; }
        public string ServerName { get; }
        public Uri ApplicationUri { get; }
        public string Error { get; private set; }
        public InstrumentAdaptee Adaptee { get; }

        /// <summary>The connection to the instrument's controller this SDK instrument uses; null while not connected.</summary>
        public IWcfInstrument WcfInstrument
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Channel;
                }
            }
        }

        internal WcfInstrumentChannel Channel => (WcfInstrumentChannel)WcfInstrument;

        public Progress Connection
        {
            get
            {
                lock (m_Lock)
                {
                    if (m_Connection == Progress.Connected && (m_Channel == null || !m_Channel.IsOpen))
                    {
                        m_Connection = Progress.Failed;
                        Error = $"The connection to the instrument server {ServerName} was lost.";
                    }
                    return m_Connection;
                }
            }
        }

        public IAsyncResult BeginConnect(AsyncCallback callback, object state)
        {
            lock (m_Lock)
            {
                m_Connection = Progress.Connecting;
            }
            Task task = Task.Factory.StartNew(_ => ConnectWorker(), state);
            if (callback != null)
            {
                task.ContinueWith(done => callback(done));
            }
            return task;
        }

        private void ConnectWorker()
        {
            SimulatedInstrument instrument = SimulatedInstrumentServer.Find(ServerName)?.FindInstrument(Name);
            lock (m_Lock)
            {
                if (instrument == null)
                {
                    m_Connection = Progress.Failed;
                    Error = $"The instrument {Name} is not available on the instrument server {ServerName}.";
                    Mivotor.Torrerix.ErrorReporting.Client.ErrorReporter.Report(Name, Error);
                    return;
                }
                m_Connection = Progress.Verifying;
                m_Channel?.Close();
                m_Channel = new WcfInstrumentChannel(instrument, CmSdk.Logon.UserName ?? Environment.UserName);
                m_Definition = instrument.Definition;
                m_RootSymbol = SymbolTableBuilder.Build(m_Definition);
                Error = null;
                m_Connection = Progress.Connected;
            }
        }

        public void Disconnect()
        {
            lock (m_Lock)
            {
                m_Channel?.Close();
                m_Channel = null;
                m_Connection = Progress.Disconnected;
            }
        }

        public ISymbolTable RootSymbol => m_RootSymbol;

        private IEnumerable<Device> InjectDevices => m_RootSymbol == null ? Enumerable.Empty<Device>() : m_RootSymbol.Children.OfType<Device>().Where(device => device.IsInjectDevice);

        public IEnumerable<string> GetInjectDeviceNames() => InjectDevices.Select(device => device.Name).ToList();

        public INumericType GetInjectVolumeType() => GetInjectVolumeType(GetInjectDeviceNames().FirstOrDefault());

        public INumericType GetInjectVolumeType(string injectDeviceName)
        {
            return (InjectDevices.FirstOrDefault(device => device.Name == injectDeviceName)?.FindChild("Volume") as INumericProperty)?.CmType;
        }

        public ISamplerPositions GetSamplerPositions() => new SamplerPositions(InjectDevices.SelectMany(device => device.SamplerPositions));

        public bool TryGetPropertyValue(string path, PropertyValueFormatOption option, out string value)
        {
            value = null;
            WcfInstrumentChannel channel = Channel;
            return channel != null && channel.IsOpen && channel.Instrument.TryGetPropertyValue(path, out value);
        }

        public bool SupportsFeature(InstrumentFeature feature)
        {
            XElement definition = m_Definition ?? SimulatedInstrumentServer.Find(ServerName)?.FindInstrument(Name)?.Definition;
            return definition != null && ((string)definition.Attribute("Features") ?? string.Empty).Split(' ').Contains(feature.ToString());
        }

        public override string ToString() => ApplicationUri.ToString();
    }

    /// <summary>The online symbol table of an instrument: the property values the server reports now.</summary>
    public class XmlSymbolTable
    {
        private readonly Instrument m_Instrument;

        internal XmlSymbolTable(Instrument instrument)
        {
            m_Instrument = instrument;
        }

        public IDictionary<string, string> OnlinePropertyValues
        {
            get
            {
                WcfInstrumentChannel channel = m_Instrument.Channel;
                return channel == null ? new Dictionary<string, string>() : channel.Instrument.GetPropertyValues();
            }
        }
    }

    public class OnlineSymbolTable
    {
        internal OnlineSymbolTable(Instrument instrument)
        {
            XmlSymbolTable = new XmlSymbolTable(instrument);
        }

        public XmlSymbolTable XmlSymbolTable { get; }
    }

    /// <summary>The SDK instrument's link to the server's instrument: features, online values and control.</summary>
    public class InstrumentAdaptee : IControllable
    {
        private readonly Instrument m_Instrument;

        internal InstrumentAdaptee(Instrument instrument)
        {
            m_Instrument = instrument;
            SymbolTable = new OnlineSymbolTable(instrument);
        }

        public OnlineSymbolTable SymbolTable { get; }

        public bool SupportsFeature(InstrumentFeature feature) => m_Instrument.SupportsFeature(feature);

        private WcfInstrumentChannel OpenChannel
        {
            get
            {
                WcfInstrumentChannel channel = m_Instrument.Channel;
                if (channel == null || !channel.IsOpen)
                {
                    throw new InvalidOperationException($"The instrument {m_Instrument.Name} is not connected.");
                }
                return channel;
            }
        }

        /// <summary>Throws the server's control-missing fault when another client holds control.</summary>
        public void CheckControl() => OpenChannel.CheckControl();
        public bool Controlled => OpenChannel.HasControl;
        public bool UserCanTakeControl => OpenChannel.IsOpen;
        public string UserWithControl => OpenChannel.Instrument.UserWithControl ?? string.Empty;
    }
}
