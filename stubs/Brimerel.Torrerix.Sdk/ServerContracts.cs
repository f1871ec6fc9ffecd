// Stands in for the instrument server's WCF contracts (Mivotor.Torrerix.Instruments.Server/.Client) and the
// data they carry, as far as the SII calls them. The simulated server in SimulatedServer.cs implements them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Torrerix.Common.Symbols.Interfaces;

namespace Mivotor.Torrerix.Common.Symbols.Interfaces
{
    /// <summary>The server's audit levels; the numbers match the SDK's AuditLevel.</summary>
    public enum AuditLevel
    {
        Normal = 0,
        Warning = 1,
        Error = 2,
        Fatal = 3,
    }
}

namespace Mivotor.Torrerix.Instruments.Server
{
    [Serializable]
    public class InstrumentServerFault
    {
        public InstrumentServerFault(string message) { Message = message; }
        public string Message { get; }
        public override string ToString() => Message;
    }

    [Serializable]
    public class ControlMissingFault
    {
        public ControlMissingFault(string userWithControl) { UserWithControl = userWithControl; }
        public string UserWithControl { get; }
        public override string ToString() => "Control is held by " + UserWithControl;
    }

    public enum InstrumentBindingVersions
    {
        InitialRelease = 0,
        Compressed = 1,
        Current = Compressed,
    }

    public enum CertificateVersions
    {
        Jul2008Certificates = 0,
        Oct2010Certificates = 1,
    }

    public enum QueueState
    {
        Idle,
        Running,
        IdleWithAlarm,
    }

    public enum SequenceQueueItemState
    {
        Queued,
        Running,
        Held,
        Finished,
        Aborted,
    }

    public enum QueueCompletionOperation
    {
        None,
        UnloadColumns,
        Standby,
        Shutdown,
    }

    public enum InstrumentMethodKind
    {
        Standard,
        Emergency,
        StartupDiagnostics,
    }

    public enum SmartXOperation
    {
        StartUp,
        StandBy,
        ShutDown,
    }

    /// <summary>State of a recorded signal; the numbers match the SII's signal state.</summary>
    public enum SignalState
    {
        UnknownEnumValue,
        NotPresent,
        InAcquisition,
        Finished,
        Error,
    }

    [Serializable]
    public class SequenceQueueItem
    {
        public SequenceQueueItem(string name, Uri sequenceUrl, SequenceQueueItemState state)
        {
            Name = name;
            SequenceUrl = sequenceUrl;
            State = state;
        }

        public string Name { get; }
        public Uri SequenceUrl { get; }
        public SequenceQueueItemState State { get; }
        public override string ToString() => $"{Name} ({State})";
    }

    [Serializable]
    public class SequenceQueue
    {
        public SequenceQueue(QueueState state, IList<SequenceQueueItem> items, string eTag)
        {
            State = state;
            Items = items;
            ETag = eTag;
        }

        public QueueState State { get; }
        public IList<SequenceQueueItem> Items { get; }
        /// <summary>Changes with every change of the queue; removals must name the ETag they saw.</summary>
        public string ETag { get; }
        public override string ToString() => $"Queue {State}: {string.Join(", ", Items)}";
    }

    [Serializable]
    public class SerializedSequence
    {
        public SerializedSequence(byte[] data) { Data = data; }
        public byte[] Data { get; }
    }

    /// <summary>Injections to insert at Index, or, without payload, RemoveCount injections to remove there.</summary>
    [Serializable]
    public class SerializedInjections
    {
        public SerializedInjections(int index, IList<byte[]> injections)
        {
            Index = index;
            Injections = injections;
        }

        public SerializedInjections(int index, int removeCount)
        {
            Index = index;
            RemoveCount = removeCount;
        }

        public int Index { get; }
        public IList<byte[]> Injections { get; }
        public int RemoveCount { get; }
    }

    [Serializable]
    public class SerializedInstrumentMethod
    {
        public SerializedInstrumentMethod(InstrumentMethodKind kind, byte[] data)
        {
            Kind = kind;
            Data = data;
        }

        public InstrumentMethodKind Kind { get; }
        public byte[] Data { get; }
    }

    [Serializable]
    public class ReadyCheckResultItem
    {
        public ReadyCheckResultItem(AuditLevel level, string deviceName, string message)
        {
            Level = level;
            DeviceName = deviceName;
            Message = message;
        }

        public AuditLevel Level { get; }
        public string DeviceName { get; }
        public string Message { get; }
        public override string ToString() => $"{Level}: {DeviceName}: {Message}";
    }

    [Serializable]
    public class ReadyCheckResults
    {
        public ReadyCheckResults(IList<ReadyCheckResultItem> items) { Items = items; }
        public IList<ReadyCheckResultItem> Items { get; }
    }

    [Serializable]
    public class SetTransientInstrumentMethodResult
    {
        public SetTransientInstrumentMethodResult(IList<ReadyCheckResultItem> checkResults) { CheckResults = checkResults; }
        public IList<ReadyCheckResultItem> CheckResults { get; }
    }

    [Serializable]
    public class StartSmartXParameters
    {
        public StartSmartXParameters(SmartXOperation operation) { Operation = operation; }
        public SmartXOperation Operation { get; }
    }

    [Serializable]
    public class SubscriptionParameters
    {
        public SubscriptionParameters(string instrumentName) { InstrumentName = instrumentName; }
        public string InstrumentName { get; }
    }

    [Serializable]
    public class UnsubscriptionParameters
    {
    }

    [Serializable]
    public class PropertyValuesRequestParameters
    {
        public PropertyValuesRequestParameters(bool getOnlyChangedValues) { GetOnlyChangedValues = getOnlyChangedValues; }
        public bool GetOnlyChangedValues { get; }
    }

    /// <summary>Asks for the audit trail since a time, or from a message id on (that message included).</summary>
    [Serializable]
    public class OnlineAuditTrailRequest
    {
        public OnlineAuditTrailRequest(DateTime since) { Since = since; }
        public OnlineAuditTrailRequest(string fromMessageId) { FromMessageId = fromMessageId; }
        public DateTime Since { get; }
        public string FromMessageId { get; }
    }

    [Serializable]
    public class OnlineAuditTrailMessage
    {
        public OnlineAuditTrailMessage(string id, DateTime time, AuditLevel level, string device, string text)
        {
            Id = id;
            Time = time;
            Level = level;
            Device = device;
            Text = text;
        }

        public string Id { get; }
        public DateTime Time { get; }
        public AuditLevel Level { get; }
        public string Device { get; }
        public string Text { get; }
        public override string ToString() => $"{Time:HH:mm:ss} {Level} {Device}: {Text}";
    }

    [Serializable]
    public class OnlineAuditTrailData
    {
        public OnlineAuditTrailData(IList<OnlineAuditTrailMessage> messages) { Messages = messages; }
        public IList<OnlineAuditTrailMessage> Messages { get; }
    }

    [Serializable]
    public class SingleSignalRequest
    {
        public SingleSignalRequest(string channelName, Uri injectionUri, double? startTime, double? endTime)
        {
            ChannelName = channelName;
            InjectionUri = injectionUri;
            StartTime = startTime;
            EndTime = endTime;
        }

        public string ChannelName { get; }
        public Uri InjectionUri { get; }
        /// <summary>Only points later than this time [min] are returned; null means from the start.</summary>
        public double? StartTime { get; }
        public double? EndTime { get; }
    }

    [Serializable]
    public class SignalRequests
    {
        public SignalRequests(IList<SingleSignalRequest> requests) { Requests = requests; }
        public IList<SingleSignalRequest> Requests { get; }
    }

    [Serializable]
    public class SingleSignalData
    {
        public string ChannelName { get; set; }
        public string SignalUnit { get; set; }
        public string TimeUnit { get; set; }
        public SignalState State { get; set; }
        public string ErrorMessage { get; set; }
        public IList<double> Times { get; set; }
        public IList<double> SignalValues { get; set; }
    }

    [Serializable]
    public class SignalsData
    {
        public SignalsData(IList<SingleSignalData> signals) { Signals = signals; }
        public IList<SingleSignalData> Signals { get; }
    }

    [Serializable]
    public class NativeSpectraRequest
    {
        public NativeSpectraRequest(string channelName, Uri injectionUri, int startIndex, int maxCount)
        {
            ChannelName = channelName;
            InjectionUri = injectionUri;
            StartIndex = startIndex;
            MaxCount = maxCount;
        }

        public string ChannelName { get; }
        public Uri InjectionUri { get; }
        public int StartIndex { get; }
        public int MaxCount { get; }
        public override string ToString() => $"{ChannelName}[{StartIndex}..+{MaxCount}]";
    }

    /// <summary>One recorded spectrum; the values are kept encoded as the server stores them.</summary>
    [Serializable]
    public class RawSpectrum
    {
        private readonly byte[] m_Encoded;

        public RawSpectrum(double retentionTime, byte[] encoded)
        {
            RetentionTime = retentionTime;
            m_Encoded = encoded;
        }

        public double RetentionTime { get; }
        public byte[] EncodedSpectrum() => m_Encoded;
    }

    [Serializable]
    public class SingleSpectralFieldData
    {
        public string ChannelName { get; set; }
        public string SignalUnit { get; set; }
        public string ScanUnit { get; set; }
        public string TimeUnit { get; set; }
        public SignalState State { get; set; }
        public string ErrorMessage { get; set; }
        public int FirstSpectrumIndex { get; set; }
        public int TotalSpectraCount { get; set; }
        public IList<RawSpectrum> RawSpectra { get; set; }
    }

    [Serializable]
    public class NativeSpectralFieldData
    {
        public NativeSpectralFieldData(IList<SingleSpectralFieldData> spectralFieldData) { SpectralFieldData = spectralFieldData; }
        public IList<SingleSpectralFieldData> SpectralFieldData { get; }
    }

    [Serializable]
    public class DiagnosticProperties
    {
        public string Command { get; set; }
        public string LocalizedName { get; set; }
        public string TestId { get; set; }
        public string Location { get; set; }
        public string SerialNo { get; set; }
        public string Result { get; set; }
        public string StartMessageId { get; set; }
        public string StopMessageId { get; set; }
    }

    /// <summary>An event of an instrument as the server broadcasts it to its subscribers.</summary>
    [Serializable]
    public class EventProperties
    {
        public string Name { get; set; }
        public string Instrument { get; set; }
        public string Stage { get; set; }
        public string Injection { get; set; }
        public string ReplicateId { get; set; }
        public string AdditionalData { get; set; }
        public DiagnosticProperties DiagnosticInfo { get; set; }
    }

    /// <summary>The controller operations of one instrument.</summary>
    public interface IWcfInstrument
    {
        int InterfaceVersion();
        void TakeOverControl();
        SequenceQueue GetSequenceQueue();
        string SetTransientSequence(SerializedSequence sequence);
        string SetTransientInjections(SerializedInjections injections);
        SetTransientInstrumentMethodResult SetTransientInstrumentMethod(SerializedInstrumentMethod method);
        ReadyCheckResults CheckSequenceQueue();
        ReadyCheckResults ForceSequenceQueueStart();
        ReadyCheckResults ForceSmartXMethodStart(StartSmartXParameters parameters);
        void ForceStartMethod(string methodXml);
        void ContinueToNextInjection();
        void ContinueToNextStage();
        void StopSequenceQueueImmediately();
        void RemoveSequenceQueueItemAt(int index, string eTag);
        void PauseQueueRunAfterEachInjection(bool doPause);
        /// <summary>True holds each injection at its inject stage until ContinueToNextStage.</summary>
        void SetDxControlOperationMode(bool releaseHold);
        void SetQueueCompletionOperation(QueueCompletionOperation operation);
        double? GetNumericPropertyValue(string path);
        OnlineAuditTrailData GetOnlineAuditTrail(OnlineAuditTrailRequest request);
        SignalsData GetSignalData(SignalRequests requests);
        NativeSpectralFieldData GetSpectralFieldData(NativeSpectraRequest request);
    }

    public interface IWcfInstrumentDxControlCallback
    {
        void OnEventOccurred(EventProperties properties);
    }

    public interface IWcfInstrumentDxControl
    {
        int InterfaceVersion();
        void Subscribe(SubscriptionParameters parameters);
        void Unsubscribe(UnsubscriptionParameters parameters);
    }
}

namespace Mivotor.Torrerix.Instruments.Client
{
    public enum InstrumentFeature
    {
        SmartXSupport,
        CompressorSupport,
        Certificates2010Support,
    }

    public class Names
    {
        public Names(string server, string instrument, string application)
        {
            Server = server;
            Instrument = instrument;
            Application = application;
        }

        public string Server { get; }
        public string Instrument { get; }
        public string Application { get; }
    }

    /// <summary>
    /// Instrument addresses: the application URI is instrument://server/instrument[/application], the transport
    /// URI is net.tcp://server/InstrumentServer/instrument.
    /// </summary>
    public static class InstrumentUri
    {
        public const string ApplicationScheme = "instrument";

        public static Uri ApplicationUriFromNames(string server, string instrument)
        {
            return new Uri($"{ApplicationScheme}://{server}/{Uri.EscapeDataString(instrument)}");
        }

        public static Uri ApplicationUriFromNames(string server, string instrument, string application)
        {
            return new Uri($"{ApplicationScheme}://{server}/{Uri.EscapeDataString(instrument)}/{Uri.EscapeDataString(application)}");
        }

        public static Uri TransportUriFromNames(string server, string instrument)
        {
            return new Uri($"net.tcp://{server}/InstrumentServer/{Uri.EscapeDataString(instrument)}");
        }

        public static Names NamesFromApplicationUri(Uri applicationUri)
        {
            string[] segments = Segments(applicationUri);
            return new Names(applicationUri.Host, segments.Length > 0 ? segments[0] : string.Empty, segments.Length > 1 ? segments[1] : string.Empty);
        }

        public static Names NamesFromTransportUri(Uri transportUri)
        {
            string[] segments = Segments(transportUri);
            return new Names(transportUri.Host, segments.Length > 1 ? segments[1] : string.Empty, string.Empty);
        }

        private static string[] Segments(Uri uri)
        {
            return uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
        }
    }
}

namespace Mivotor.Torrerix.RawData
{
    public struct SpectrumPoint
    {
        public SpectrumPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    /// <summary>
    /// Encodes a spectrum as the server stores it: start and step of the scan axis as doubles, the point count,
    /// then the values as singles.
    /// </summary>
    public static class NativeSpectralFieldReader
    {
        public static byte[] EncodeSpectrum(double scanStart, double scanStep, IList<double> values)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(scanStart);
                writer.Write(scanStep);
                writer.Write(values.Count);
                foreach (double value in values)
                {
                    writer.Write((float)value);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static IEnumerable<SpectrumPoint> DecodeSpectrum(byte[] encoded)
        {
            using (var reader = new BinaryReader(new MemoryStream(encoded)))
            {
                double start = reader.ReadDouble();
                double step = reader.ReadDouble();
                int count = reader.ReadInt32();
                var points = new List<SpectrumPoint>(count);
                for (int i = 0; i < count; i++)
                {
                    points.Add(new SpectrumPoint(start + i * step, reader.ReadSingle()));
                }
                return points;
            }
        }
    }
}
