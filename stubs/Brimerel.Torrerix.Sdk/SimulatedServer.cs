// Stands in for the Torrerix instrument server: a simulated server on this machine holding instruments with a
// symbol tree and 2D/3D channels. It runs queued injections with their methods, records signals while they run,
// keeps an audit trail, runs diagnostics and the Smart Startup/Standby/Shutdown, and raises the events its
// subscribers asked for. Method time runs TimeScale times faster than real time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using AuditLevel = Mivotor.Torrerix.Common.Symbols.Interfaces.AuditLevel;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Implementation;
using Brimerel.Torrerix.Sdk.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Mivotor.Common.Serialization;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.InstrumentServerInterfaces.Addressing;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.Instruments.Client;
using Mivotor.Torrerix.Instruments.Common.Interface;
using Mivotor.Torrerix.Instruments.Editor.Implementation;
using Mivotor.Torrerix.RawData;

namespace Mivotor.Torrerix.Instruments.Common.Interface
{
    /// <summary>The event names and stages the instrument server broadcasts.</summary>
    public static class DriverEvents
    {
        public const string BroadcastStageChanged = "BroadcastStageChanged";
        public const string BroadcastInjectResponse = "BroadcastInjectResponse";
        public const string InjectionStart = "InjectionStart";
        public const string InjectionFinished = "InjectionFinished";
        public const string InjectionInterrupted = "InjectionInterrupted";
        public const string InjectionPreparationStarted = "InjectionPreparationStarted";
        public const string StartedSignalRecording = "StartedSignalRecording";
        public const string Started3DFieldRecording = "Started3DFieldRecording";
        public const string NewQueueStateIdle = "NewQueueStateIdle";
        public const string DiagnosticStarted = "DiagnosticStarted";
        public const string DiagnosticFinished = "DiagnosticFinished";
        public const string StageInject = "Inject";
        public const string StageRun = "Run";
        public const string StageInstrumentSetup = "InstrumentSetup";
    }
}

namespace Mivotor.Torrerix.Instruments.Server.Simulation
{
    /// <summary>An instrument server on this machine. Start it before connecting; Stop makes every connection fail.</summary>
    public sealed class SimulatedInstrumentServer : IInstrumentServer
    {
        public const string DefinitionFileName = "SimulatedInstruments.xml";

        private static readonly List<SimulatedInstrumentServer> s_Running = new List<SimulatedInstrumentServer>();
        private readonly List<SimulatedInstrument> m_Instruments;

        private SimulatedInstrumentServer(string hostName, XElement definition)
        {
            HostName = hostName;
            IsRunning = true;
            m_Instruments = definition.Elements("Instrument").Select(element => new SimulatedInstrument(this, element)).ToList();
        }

        /// <summary>Starts a server for the host (this machine by default) with the instruments of the definition file.</summary>
        public static SimulatedInstrumentServer Start(string definitionFile = null, string hostName = null)
        {
            string host = HostNames.Normalize(hostName);
            string file = definitionFile ?? Path.Combine(Path.GetDirectoryName(new Uri(typeof(SimulatedInstrumentServer).Assembly.CodeBase).LocalPath), DefinitionFileName);
            var server = new SimulatedInstrumentServer(host, XElement.Load(file));
            lock (s_Running)
            {
                if (s_Running.Any(running => HostNames.Match(running.HostName, host)))
                {
                    throw new InvalidOperationException($"An instrument server already runs on {host}.");
                }
                s_Running.Add(server);
            }
            return server;
        }

        public static IEnumerable<SimulatedInstrumentServer> Running
        {
            get
            {
                lock (s_Running)
                {
                    return s_Running.ToList();
                }
            }
        }

        public static SimulatedInstrumentServer Find(string host)
        {
            return Running.FirstOrDefault(server => HostNames.Match(server.HostName, host));
        }

        public string HostName { get; }
        public bool IsRunning { get; private set; }

        /// <summary>Method seconds that pass per real second.</summary>
        public double TimeScale { get; set; } = 60.0;

        public IList<SimulatedInstrument> Instruments => m_Instruments;
        public IEnumerable<string> InstrumentNames => m_Instruments.Select(instrument => instrument.Name);

        public SimulatedInstrument FindInstrument(string name)
        {
            return m_Instruments.FirstOrDefault(instrument => string.Equals(instrument.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Stop()
        {
            lock (s_Running)
            {
                s_Running.Remove(this);
            }
            IsRunning = false;
            foreach (SimulatedInstrument instrument in m_Instruments)
            {
                instrument.Shutdown();
            }
        }
    }

    /// <summary>One instrument of the simulated server.</summary>
    public sealed class SimulatedInstrument
    {
        private const string SequenceWork = "ExecutingSequence";

        private readonly object m_Lock = new object();
        private readonly SymbolTable m_Symbols;
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();
        private readonly List<OnlineAuditTrailMessage> m_Audit = new List<OnlineAuditTrailMessage>();
        private readonly List<DxControlChannel> m_Subscribers = new List<DxControlChannel>();
        private readonly List<QueueEntry> m_Queue = new List<QueueEntry>();
        private readonly List<PendingInjection> m_Injections = new List<PendingInjection>();
        private readonly Dictionary<string, MethodEntry> m_Methods = new Dictionary<string, MethodEntry>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Uri, Recording> m_Recordings = new Dictionary<Uri, Recording>();
        private readonly AutoResetEvent m_ContinueStage = new AutoResetEvent(false);
        private readonly AutoResetEvent m_ContinueInjection = new AutoResetEvent(false);
        private int m_NextAuditId = 1;
        private Guid m_Controller;
        private QueueState m_QueueState = QueueState.Idle;
        private int m_ETag = 1;
        private SequenceData m_Transient;
        private MethodEntry m_EmergencyMethod;
        private MethodEntry m_StartupMethod;
        private bool m_HoldAtInject;
        private bool m_PauseAfterEachInjection;
        private QueueCompletionOperation m_CompletionOperation;
        private Thread m_Worker;
        private volatile bool m_StopRequested;
        private bool m_SmartRunning;

        internal SimulatedInstrument(SimulatedInstrumentServer server, XElement definition)
        {
            Server = server;
            Definition = definition;
            Name = (string)definition.Attribute("Name");
            m_Symbols = SymbolTableBuilder.Build(definition);
            foreach (XElement property in definition.Descendants("Property"))
            {
                m_Values[PathOf(property)] = (string)property.Attribute("Value") ?? string.Empty;
            }
            Audit(AuditLevel.Normal, "System", $"Instrument {Name} is ready.");
        }

        public SimulatedInstrumentServer Server { get; }
        public XElement Definition { get; }
        public string Name { get; }
        public Uri ApplicationUri => InstrumentUri.ApplicationUriFromNames(Server.HostName, Name);
        public string UserWithControl { get; private set; }
        internal Guid Controller => m_Controller;

        private static string PathOf(XElement element)
        {
            return string.Join(".", element.AncestorsAndSelf().TakeWhile(item => item.Name != "Instrument").Reverse().Select(item => (string)item.Attribute("Name")));
        }

        #region Values, audit trail, events

        public bool TryGetPropertyValue(string path, out string value)
        {
            lock (m_Lock)
            {
                return m_Values.TryGetValue(path, out value);
            }
        }

        public IDictionary<string, string> GetPropertyValues()
        {
            lock (m_Lock)
            {
                return new Dictionary<string, string>(m_Values);
            }
        }

        /// <summary>Sets a property as the instrument's own panel would, with an audit trail entry.</summary>
        public void SetPropertyValue(string path, string value)
        {
            lock (m_Lock)
            {
                if (!m_Values.ContainsKey(path))
                {
                    throw new ArgumentException($"{Name} has no property {path}.", nameof(path));
                }
                m_Values[path] = value;
            }
            Audit(AuditLevel.Normal, path.Split('.')[0], $"{path} = {value}");
        }

        public void Audit(AuditLevel level, string device, string text)
        {
            lock (m_Lock)
            {
                m_Audit.Add(new OnlineAuditTrailMessage((m_NextAuditId++).ToString(CultureInfo.InvariantCulture), DateTime.Now, level, device, text));
            }
        }

        public IList<OnlineAuditTrailMessage> AuditTrail
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Audit.ToList();
                }
            }
        }

        internal OnlineAuditTrailData GetOnlineAuditTrail(OnlineAuditTrailRequest request)
        {
            lock (m_Lock)
            {
                int start = request.FromMessageId != null ? Math.Max(0, m_Audit.FindIndex(message => message.Id == request.FromMessageId)) : m_Audit.FindIndex(message => message.Time >= request.Since);
                return new OnlineAuditTrailData(start < 0 ? new List<OnlineAuditTrailMessage>() : m_Audit.Skip(start).ToList());
            }
        }

        internal void AddSubscriber(DxControlChannel channel)
        {
            lock (m_Lock)
            {
                m_Subscribers.Add(channel);
            }
            Audit(AuditLevel.Normal, "System", $"{channel.User} subscribed to the events of {Name}.");
        }

        internal void RemoveSubscriber(DxControlChannel channel)
        {
            lock (m_Lock)
            {
                m_Subscribers.Remove(channel);
            }
        }

        private void Raise(string name, string stage = null, PendingInjection injection = null, string additionalData = null, DiagnosticProperties diagnostic = null)
        {
            var properties = new EventProperties
            {
                Name = name,
                Instrument = Name,
                Stage = stage,
                Injection = injection?.Uri?.ToString(),
                ReplicateId = injection?.Data.ReplicateId,
                AdditionalData = additionalData,
                DiagnosticInfo = diagnostic,
            };
            List<DxControlChannel> subscribers;
            lock (m_Lock)
            {
                subscribers = m_Subscribers.ToList();
            }
            foreach (DxControlChannel subscriber in subscribers)
            {
                subscriber.Post(properties);
            }
        }

        #endregion

        #region Control

        internal void TakeOverControl(Guid client, string user)
        {
            lock (m_Lock)
            {
                if (m_Controller == client)
                {
                    return;
                }
                m_Controller = client;
                UserWithControl = user;
            }
            Audit(AuditLevel.Normal, "System", $"{user} took control of {Name}.");
        }

        /// <summary>Takes control for a user at the instrument itself, away from any client.</summary>
        public void TakeControlAs(string user)
        {
            TakeOverControl(Guid.NewGuid(), user);
        }

        internal void RequireControl(Guid client)
        {
            lock (m_Lock)
            {
                if (m_Controller != client)
                {
                    throw new FaultException<ControlMissingFault>(new ControlMissingFault(UserWithControl ?? string.Empty),
                        new FaultReason($"The client has no control of {Name}; {UserWithControl ?? "nobody"} has it."));
                }
            }
        }

        /// <summary>A manual injection from the instrument's panel; refused while a subscribed SII client denies it.</summary>
        public void ManualInject(string position)
        {
            lock (m_Lock)
            {
                if (m_Subscribers.Any(subscriber => subscriber.DenyManualInject))
                {
                    throw new InvalidOperationException($"Manual injections on {Name} are denied by an SII client.");
                }
            }
            Audit(AuditLevel.Normal, "Sampler", $"Manual injection from {position}.");
        }

        private static FaultException<InstrumentServerFault> Fault(string message)
        {
            return new FaultException<InstrumentServerFault>(new InstrumentServerFault(message), new FaultReason(message));
        }

        #endregion

        #region Queue

        internal SequenceQueue GetSequenceQueue()
        {
            lock (m_Lock)
            {
                return new SequenceQueue(m_QueueState, m_Queue.Select(entry => new SequenceQueueItem(entry.Name, entry.Url, entry.State)).ToList(), m_ETag.ToString(CultureInfo.InvariantCulture));
            }
        }

        internal string SetTransientSequence(byte[] data)
        {
            lock (m_Lock)
            {
                if (data == null)
                {
                    if (m_Injections.Any(injection => injection.Running))
                    {
                        throw Fault("The running injection cannot be removed.");
                    }
                    m_Injections.Clear();
                }
                else
                {
                    if (m_Worker != null)
                    {
                        throw Fault("The queue is running.");
                    }
                    m_Transient = (SequenceData)CmDataWriter.DeserializeObjectFromCompressedData(data);
                    m_Injections.Clear();
                    QueueEntry entry = m_Queue.FirstOrDefault(item => item.Url == m_Transient.Url);
                    if (entry == null)
                    {
                        m_Queue.Add(new QueueEntry { Name = m_Transient.Name, Url = m_Transient.Url, State = SequenceQueueItemState.Queued });
                    }
                    else
                    {
                        entry.State = SequenceQueueItemState.Queued;
                    }
                }
                m_ETag++;
                return m_ETag.ToString(CultureInfo.InvariantCulture);
            }
        }

        internal string SetTransientInjections(SerializedInjections injections)
        {
            lock (m_Lock)
            {
                if (m_Transient == null)
                {
                    throw Fault($"{Name} has no transient sequence.");
                }
                if (injections.Injections != null)
                {
                    if (injections.Index < 0 || injections.Index > m_Injections.Count)
                    {
                        throw Fault($"Injection index {injections.Index} is out of range.");
                    }
                    m_Injections.InsertRange(injections.Index, injections.Injections.Select(data => new PendingInjection((InjectionData)CmDataWriter.DeserializeObjectFromCompressedData(data))));
                }
                else
                {
                    if (injections.Index < 0 || injections.RemoveCount < 0 || injections.Index + injections.RemoveCount > m_Injections.Count)
                    {
                        throw Fault($"Injections {injections.Index}..{injections.Index + injections.RemoveCount - 1} are out of range.");
                    }
                    if (m_Injections.Skip(injections.Index).Take(injections.RemoveCount).Any(injection => injection.Running))
                    {
                        throw Fault("The running injection cannot be removed.");
                    }
                    m_Injections.RemoveRange(injections.Index, injections.RemoveCount);
                }
                m_ETag++;
                return m_ETag.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The injections of the transient sequence in queue order.</summary>
        public IList<InjectionData> TransientInjections
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Injections.Select(injection => injection.Data).ToList();
                }
            }
        }

        internal SetTransientInstrumentMethodResult SetTransientInstrumentMethod(SerializedInstrumentMethod method)
        {
            MethodEntry entry = null;
            var results = new List<ReadyCheckResultItem>();
            if (method.Data != null)
            {
                var data = (InstrumentMethodData)CmDataWriter.DeserializeObjectFromCompressedData(method.Data);
                entry = new MethodEntry(data.Name, MethodScriptXml.Read(XElement.Parse(data.Method), m_Symbols));
                results.AddRange(CheckMethod(entry));
            }
            lock (m_Lock)
            {
                switch (method.Kind)
                {
                    case InstrumentMethodKind.Emergency:
                        m_EmergencyMethod = entry;
                        break;
                    case InstrumentMethodKind.StartupDiagnostics:
                        m_StartupMethod = entry;
                        break;
                    default:
                        if (entry != null)
                        {
                            m_Methods[entry.Name] = entry;
                        }
                        break;
                }
            }
            Audit(AuditLevel.Normal, "System", entry == null ? $"The {method.Kind} method was cleared." : $"The {method.Kind} method {entry.Name} was loaded.");
            return new SetTransientInstrumentMethodResult(results);
        }

        private IEnumerable<ReadyCheckResultItem> CheckMethod(MethodEntry method)
        {
            foreach (IStep step in method.Script.Stages.SelectMany(stage => stage.TimeSteps).SelectMany(timeStep => timeStep.Steps))
            {
                string device = step.Symbol.Path.Split('.')[0];
                if (step.Symbol is UnresolvedSymbol)
                {
                    yield return new ReadyCheckResultItem(AuditLevel.Error, device, $"{method.Name}: {Name} has no symbol {step.Symbol.Path}.");
                }
                else if (step is Step plain && plain.Value != null && step.Symbol is INumericProperty numeric)
                {
                    double value;
                    if (!double.TryParse(plain.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value < numeric.CmType.Range.Minimum || value > numeric.CmType.Range.Maximum)
                    {
                        yield return new ReadyCheckResultItem(AuditLevel.Error, device, $"{method.Name}: {plain.Value} is not a valid value of {step.Symbol.Path}.");
                    }
                }
            }
        }

        private List<ReadyCheckResultItem> ReadyCheck()
        {
            var results = new List<ReadyCheckResultItem>();
            Device sampler = m_Symbols.Children.OfType<Device>().FirstOrDefault(device => device.IsInjectDevice);
            var volumeType = (sampler?.FindChild("Volume") as INumericProperty)?.CmType;
            List<PendingInjection> pending = m_Injections.Where(injection => !injection.Done).ToList();
            if (pending.Count == 0)
            {
                results.Add(new ReadyCheckResultItem(AuditLevel.Error, "System", "There is no injection left to run."));
            }
            foreach (PendingInjection injection in pending)
            {
                MethodEntry method;
                if (!m_Methods.TryGetValue(injection.Data.MethodName ?? string.Empty, out method))
                {
                    results.Add(new ReadyCheckResultItem(AuditLevel.Error, "System", $"The instrument method {injection.Data.MethodName} is not loaded."));
                }
                else
                {
                    results.AddRange(CheckMethod(method));
                }
                if (sampler != null && !sampler.SamplerPositions.Contains(injection.Data.Position))
                {
                    results.Add(new ReadyCheckResultItem(AuditLevel.Error, sampler.Name, $"Position {injection.Data.Position} does not exist."));
                }
                double volume;
                if (volumeType != null && (!CmSdk.GetUnitConverter().TryConvert(new Brimerel.Torrerix.Sdk.Interfaces.Types.Unit(injection.Data.VolumeUnit), volumeType.Unit, injection.Data.Volume, out volume)
                    || volume < volumeType.Range.Minimum || volume > volumeType.Range.Maximum))
                {
                    results.Add(new ReadyCheckResultItem(AuditLevel.Error, sampler.Name, $"The volume {injection.Data.Volume} {injection.Data.VolumeUnit} is out of the range {volumeType.Range.Minimum}..{volumeType.Range.Maximum} {volumeType.Unit}."));
                }
            }
            return results;
        }

        internal ReadyCheckResults CheckSequenceQueue()
        {
            lock (m_Lock)
            {
                return new ReadyCheckResults(ReadyCheck());
            }
        }

        internal ReadyCheckResults ForceSequenceQueueStart()
        {
            lock (m_Lock)
            {
                QueueEntry entry = m_Transient == null ? null : m_Queue.FirstOrDefault(item => item.Url == m_Transient.Url);
                if (m_Worker != null || m_SmartRunning || m_QueueState != QueueState.Idle || entry == null)
                {
                    return new ReadyCheckResults(new List<ReadyCheckResultItem> { new ReadyCheckResultItem(AuditLevel.Error, "System", $"The queue of {Name} is busy or holds no sequence.") });
                }
                List<ReadyCheckResultItem> results = ReadyCheck();
                if (results.Any(item => item.Level >= AuditLevel.Error))
                {
                    return new ReadyCheckResults(results);
                }
                entry.State = SequenceQueueItemState.Running;
                m_QueueState = QueueState.Running;
                m_ETag++;
                m_StopRequested = false;
                m_ContinueStage.Reset();
                m_ContinueInjection.Reset();
                m_Worker = new Thread(() => RunQueue(entry)) { IsBackground = true, Name = "Queue of " + Name };
                m_Worker.Start();
                Audit(AuditLevel.Normal, "System", $"The queue {entry.Name} was started.");
                return new ReadyCheckResults(results);
            }
        }

        internal void ContinueToNextInjection() => m_ContinueInjection.Set();

        internal void ContinueToNextStage() => m_ContinueStage.Set();

        internal void StopSequenceQueueImmediately()
        {
            lock (m_Lock)
            {
                if (m_Worker != null)
                {
                    m_StopRequested = true;
                    m_ContinueStage.Set();
                    m_ContinueInjection.Set();
                }
                else if (m_QueueState == QueueState.IdleWithAlarm)
                {
                    m_QueueState = QueueState.Idle;
                }
            }
        }

        internal void RemoveSequenceQueueItemAt(int index, string eTag)
        {
            lock (m_Lock)
            {
                if (eTag != m_ETag.ToString(CultureInfo.InvariantCulture))
                {
                    throw Fault("The queue has changed since it was read.");
                }
                if (index < 0 || index >= m_Queue.Count)
                {
                    throw Fault($"Queue index {index} is out of range.");
                }
                if (m_Worker != null && (m_Queue[index].State == SequenceQueueItemState.Running || m_Queue[index].State == SequenceQueueItemState.Held))
                {
                    throw Fault("The running sequence cannot be removed.");
                }
                if (m_Transient != null && m_Queue[index].Url == m_Transient.Url)
                {
                    m_Transient = null;
                    m_Injections.Clear();
                }
                m_Queue.RemoveAt(index);
                m_ETag++;
            }
        }

        internal void PauseQueueRunAfterEachInjection(bool doPause)
        {
            lock (m_Lock)
            {
                m_PauseAfterEachInjection = doPause;
            }
        }

        internal void SetDxControlOperationMode(bool holdAtInject)
        {
            lock (m_Lock)
            {
                m_HoldAtInject = holdAtInject;
            }
        }

        internal void SetQueueCompletionOperation(QueueCompletionOperation operation)
        {
            lock (m_Lock)
            {
                m_CompletionOperation = operation;
            }
        }

        /// <summary>Runs the steps of a method at once, whatever their times: property steps set values, System.Continue ends hold mode.</summary>
        internal void ForceStartMethod(string methodXml)
        {
            var document = new XmlDocument();
            document.LoadXml(methodXml);
            XmlNode method = document.SelectSingleNode("//InstrumentMethod");
            if (method == null)
            {
                throw Fault("The request holds no instrument method.");
            }
            Script script = MethodScriptXml.Read(XElement.Parse(method.OuterXml), m_Symbols);
            foreach (IStep step in script.Stages.SelectMany(stage => stage.TimeSteps).SelectMany(timeStep => timeStep.Steps))
            {
                Execute(step);
            }
        }

        private void Execute(IStep step)
        {
            if (step.Symbol.Path == "System.Continue")
            {
                SetPropertyValue("System.HoldMode", "0");
            }
            else if (step is Step plain && plain.Value != null)
            {
                if (TryGetPropertyValue(step.Symbol.Path, out _))
                {
                    SetPropertyValue(step.Symbol.Path, plain.Value);
                }
            }
            else
            {
                Audit(AuditLevel.Normal, step.Symbol.Path.Split('.')[0], $"{step.Symbol.Path} executed.");
            }
        }

        private void ApplyInitialSteps(Script script, string stageName)
        {
            foreach (IStage stage in script.Stages.Where(item => stageName == null || item.Name == stageName))
            {
                foreach (IStep step in stage.TimeSteps.Where(timeStep => timeStep.Time.IsInitial).SelectMany(timeStep => timeStep.Steps))
                {
                    if (step is Step plain && plain.Value != null)
                    {
                        Execute(step);
                    }
                }
            }
        }

        private void RunQueue(QueueEntry entry)
        {
            bool stopped = false;
            bool alarm = false;
            try
            {
                while (true)
                {
                    PendingInjection injection;
                    lock (m_Lock)
                    {
                        injection = m_Injections.FirstOrDefault(item => !item.Done);
                        if (injection != null)
                        {
                            injection.Running = true;
                        }
                    }
                    if (injection == null)
                    {
                        break;
                    }
                    bool finished = RunInjection(injection, out alarm);
                    bool pause;
                    lock (m_Lock)
                    {
                        injection.Running = false;
                        injection.Done = true;
                        pause = m_PauseAfterEachInjection;
                    }
                    if (!finished)
                    {
                        stopped = true;
                        break;
                    }
                    if (pause)
                    {
                        SetEntryState(entry, SequenceQueueItemState.Held);
                        Audit(AuditLevel.Normal, "System", "The queue holds after the injection.");
                        m_ContinueInjection.WaitOne();
                        if (m_StopRequested)
                        {
                            stopped = true;
                            break;
                        }
                        SetEntryState(entry, SequenceQueueItemState.Running);
                    }
                }
            }
            finally
            {
                MethodEntry emergency;
                QueueCompletionOperation completion;
                lock (m_Lock)
                {
                    entry.State = stopped ? SequenceQueueItemState.Aborted : SequenceQueueItemState.Finished;
                    m_QueueState = alarm ? QueueState.IdleWithAlarm : QueueState.Idle;
                    m_ETag++;
                    m_Worker = null;
                    m_StopRequested = false;
                    emergency = m_EmergencyMethod;
                    completion = m_CompletionOperation;
                }
                if (stopped && emergency != null)
                {
                    ApplyInitialSteps(emergency.Script, null);
                    Audit(AuditLevel.Warning, "System", $"The emergency method {emergency.Name} was run.");
                }
                Audit(AuditLevel.Normal, "System", stopped ? $"The queue {entry.Name} was stopped." : $"The queue {entry.Name} is done ({completion}).");
                Raise(DriverEvents.NewQueueStateIdle, additionalData: SequenceWork);
            }
        }

        private void SetEntryState(QueueEntry entry, SequenceQueueItemState state)
        {
            lock (m_Lock)
            {
                entry.State = state;
                m_ETag++;
            }
        }

        private bool Wait(WaitHandle handle)
        {
            handle.WaitOne();
            return !m_StopRequested;
        }

        /// <summary>Runs one injection; false when the queue was stopped or the injection could not run.</summary>
        private bool RunInjection(PendingInjection injection, out bool alarm)
        {
            alarm = false;
            MethodEntry method;
            lock (m_Lock)
            {
                injection.Uri = new Uri(m_Transient.Url.ToString().TrimEnd('/') + "/Injections/" + injection.Data.ReplicateId);
                m_Methods.TryGetValue(injection.Data.MethodName ?? string.Empty, out method);
            }
            if (method == null)
            {
                alarm = true;
                Audit(AuditLevel.Error, "System", $"The instrument method {injection.Data.MethodName} is not loaded.");
                Raise(DriverEvents.InjectionInterrupted, injection: injection);
                return false;
            }
            Raise(DriverEvents.InjectionStart, injection: injection);
            Audit(AuditLevel.Normal, "System", $"Injection {injection.Data.ReplicateId} started with {method.Name}.");
            ApplyInitialSteps(method.Script, DriverEvents.StageInstrumentSetup);
            Raise(DriverEvents.BroadcastStageChanged, DriverEvents.StageInject, injection);
            bool hold;
            lock (m_Lock)
            {
                hold = m_HoldAtInject;
            }
            if (hold)
            {
                Audit(AuditLevel.Normal, "Sampler", "The injection waits at the inject stage.");
                if (!Wait(m_ContinueStage))
                {
                    Raise(DriverEvents.InjectionInterrupted, injection: injection);
                    return false;
                }
            }
            Audit(AuditLevel.Normal, "Sampler", $"Inject {injection.Data.Volume} {injection.Data.VolumeUnit} from {injection.Data.Position}.");
            Raise(DriverEvents.BroadcastInjectResponse, injection: injection);
            var recording = new Recording(m_Symbols, Definition, method.Script, injection.Data, Server.TimeScale);
            lock (m_Lock)
            {
                m_Recordings[injection.Uri] = recording;
            }
            foreach (RecordedChannel channel in recording.Channels)
            {
                Raise(channel.Is3D ? DriverEvents.Started3DFieldRecording : DriverEvents.StartedSignalRecording, injection: injection, additionalData: channel.Name);
            }
            Raise(DriverEvents.BroadcastStageChanged, DriverEvents.StageRun, injection);
            bool prepared = false;
            while (!recording.IsComplete)
            {
                if (m_StopRequested)
                {
                    recording.Interrupt();
                    Audit(AuditLevel.Warning, "System", $"Injection {injection.Data.ReplicateId} was interrupted.");
                    Raise(DriverEvents.InjectionInterrupted, injection: injection);
                    return false;
                }
                if (!prepared && recording.Progress >= 0.5)
                {
                    prepared = true;
                    PendingInjection next;
                    lock (m_Lock)
                    {
                        next = m_Injections.FirstOrDefault(item => !item.Done && item != injection);
                    }
                    if (next != null)
                    {
                        Raise(DriverEvents.InjectionPreparationStarted, injection: next);
                    }
                }
                Thread.Sleep(20);
            }
            recording.Complete();
            Audit(AuditLevel.Normal, "System", $"Injection {injection.Data.ReplicateId} finished.");
            Raise(DriverEvents.InjectionFinished, injection: injection);
            return true;
        }

        #endregion

        #region Signals

        internal SignalsData GetSignalData(SignalRequests requests)
        {
            var signals = new List<SingleSignalData>();
            foreach (SingleSignalRequest request in requests.Requests)
            {
                Recording recording;
                lock (m_Lock)
                {
                    m_Recordings.TryGetValue(request.InjectionUri, out recording);
                }
                RecordedChannel channel = recording?.Channels.FirstOrDefault(item => item.Name == request.ChannelName && !item.Is3D);
                signals.Add(channel == null
                    ? new SingleSignalData { ChannelName = request.ChannelName, State = SignalState.Error, ErrorMessage = $"No signal {request.ChannelName} was recorded for {request.InjectionUri}." }
                    : recording.GetSignal(channel, request.StartTime));
            }
            return new SignalsData(signals);
        }

        internal NativeSpectralFieldData GetSpectralFieldData(NativeSpectraRequest request)
        {
            Recording recording;
            lock (m_Lock)
            {
                m_Recordings.TryGetValue(request.InjectionUri, out recording);
            }
            RecordedChannel channel = recording?.Channels.FirstOrDefault(item => item.Name == request.ChannelName && item.Is3D);
            if (channel == null)
            {
                return new NativeSpectralFieldData(null);
            }
            return new NativeSpectralFieldData(new List<SingleSpectralFieldData> { recording.GetSpectra(channel, request.StartIndex, request.MaxCount) });
        }

        #endregion

        #region Smart Startup/Standby/Shutdown and diagnostics

        internal ReadyCheckResults ForceSmartXMethodStart(StartSmartXParameters parameters)
        {
            var results = new List<ReadyCheckResultItem>();
            lock (m_Lock)
            {
                if (!((string)Definition.Attribute("Features") ?? string.Empty).Split(' ').Contains(InstrumentFeature.SmartXSupport.ToString()))
                {
                    results.Add(new ReadyCheckResultItem(AuditLevel.Error, "System", $"{Name} does not support Smart functions."));
                }
                else if (m_Worker != null || m_SmartRunning)
                {
                    results.Add(new ReadyCheckResultItem(AuditLevel.Error, "System", $"The queue of {Name} is busy."));
                }
                else if (parameters.Operation == SmartXOperation.StartUp && m_StartupMethod == null)
                {
                    results.Add(new ReadyCheckResultItem(AuditLevel.Error, "System", "No Smart Startup method is loaded."));
                }
                if (results.Count > 0)
                {
                    return new ReadyCheckResults(results);
                }
                m_SmartRunning = true;
            }
            MethodEntry startup = m_StartupMethod;
            new Thread(() => RunSmart(parameters.Operation, startup)) { IsBackground = true, Name = "Smart " + parameters.Operation + " of " + Name }.Start();
            results.Add(new ReadyCheckResultItem(AuditLevel.Normal, "System", $"Smart {parameters.Operation} started."));
            return new ReadyCheckResults(results);
        }

        private void RunSmart(SmartXOperation operation, MethodEntry startup)
        {
            string work = operation == SmartXOperation.StartUp ? "ExecutingSmartStartup" : operation == SmartXOperation.StandBy ? "ExecutingSmartStandby" : "ExecutingSmartShutdown";
            Raise("NewQueueState" + work);
            Audit(AuditLevel.Normal, "System", $"Smart {operation} started.");
            double seconds = 0.3;
            if (operation == SmartXOperation.StartUp)
            {
                ApplyInitialSteps(startup.Script, null);
                seconds = Math.Max(seconds, startup.Script.RunSeconds / Server.TimeScale);
            }
            else
            {
                string attribute = operation == SmartXOperation.StandBy ? "Standby" : "Shutdown";
                foreach (XElement property in Definition.Descendants("Property").Where(item => item.Attribute(attribute) != null))
                {
                    SetPropertyValue(PathOf(property), (string)property.Attribute(attribute));
                }
            }
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            lock (m_Lock)
            {
                m_SmartRunning = false;
            }
            Audit(AuditLevel.Normal, "System", $"Smart {operation} finished.");
            Raise(DriverEvents.NewQueueStateIdle, additionalData: work);
        }

        /// <summary>
        /// Runs a diagnostic test of the definition (Diagnostic element) as the instrument's panel would: the test
        /// passes when its property lies within its limits. Returns the result, OK or FAILED.
        /// </summary>
        public string RunDiagnostic(string testId)
        {
            XElement test = Definition.Elements("Diagnostic").FirstOrDefault(item => (string)item.Attribute("Id") == testId);
            if (test == null)
            {
                throw new ArgumentException($"{Name} has no diagnostic test {testId}.", nameof(testId));
            }
            var start = new DiagnosticProperties
            {
                TestId = testId,
                Command = (string)test.Attribute("Command"),
                LocalizedName = (string)test.Attribute("LocalizedName"),
                Location = (string)test.Attribute("Location"),
                SerialNo = (string)test.Attribute("SerialNo"),
                StartMessageId = "DiagnosticStart." + testId,
            };
            Raise(DriverEvents.DiagnosticStarted, diagnostic: start);
            Audit(AuditLevel.Normal, start.Command.Split('.')[0], $"Diagnostic test {start.LocalizedName} started.");
            Thread.Sleep(200);
            string text;
            double value;
            bool passed = TryGetPropertyValue((string)test.Attribute("Property"), out text)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                && value >= ((double?)test.Attribute("Min") ?? double.MinValue) && value <= ((double?)test.Attribute("Max") ?? double.MaxValue);
            string result = passed ? "OK" : "FAILED";
            Raise(DriverEvents.DiagnosticFinished, diagnostic: new DiagnosticProperties { TestId = testId, Result = result, StopMessageId = "DiagnosticStop." + testId });
            Audit(passed ? AuditLevel.Normal : AuditLevel.Error, start.Command.Split('.')[0], $"Diagnostic test {start.LocalizedName}: {result}.");
            return result;
        }

        #endregion

        internal void Shutdown()
        {
            StopSequenceQueueImmediately();
            List<DxControlChannel> subscribers;
            lock (m_Lock)
            {
                subscribers = m_Subscribers.ToList();
                m_Subscribers.Clear();
            }
            foreach (DxControlChannel subscriber in subscribers)
            {
                subscriber.Abort();
            }
        }

        private class QueueEntry
        {
            public string Name;
            public Uri Url;
            public SequenceQueueItemState State;
        }

        private class PendingInjection
        {
            public PendingInjection(InjectionData data)
            {
                Data = data;
            }

            public InjectionData Data { get; }
            public Uri Uri { get; set; }
            public bool Running { get; set; }
            public bool Done { get; set; }
        }

        private class MethodEntry
        {
            public MethodEntry(string name, Script script)
            {
                Name = name;
                Script = script;
            }

            public string Name { get; }
            public Script Script { get; }
        }
    }

    /// <summary>A channel recorded during an injection: acquisition window [s of method time], interval [s], baseline and peaks.</summary>
    internal class RecordedChannel
    {
        public string Name;
        public bool Is3D;
        public double Start;
        public double Stop;
        public double Interval;
        public string Unit;
        public double Baseline;
        public double ScanMin;
        public double ScanStep;
        public int ScanCount;
        public string ScanUnit;
        public List<Peak> Peaks = new List<Peak>();
    }

    /// <summary>A peak of a channel: retention time and width [min], height in the signal unit per 10 µL injected, and, for 3D, its absorbance maximum.</summary>
    internal class Peak
    {
        public double Time;
        public double Width;
        public double Height;
        public double Maximum;
    }

    /// <summary>The signals of one injection, computed from the peaks of its channels up to the method time reached.</summary>
    internal class Recording
    {
        private readonly DateTime m_Start = DateTime.UtcNow;
        private readonly double m_TimeScale;
        private readonly double m_RunSeconds;
        private readonly double m_VolumeFactor;
        private double? m_EndSeconds;

        public Recording(SymbolTable symbols, XElement definition, Script method, InjectionData injection, double timeScale)
        {
            m_TimeScale = timeScale;
            m_RunSeconds = method.RunSeconds;
            double microliters;
            m_VolumeFactor = CmSdk.GetUnitConverter().TryConvert(new Brimerel.Torrerix.Sdk.Interfaces.Types.Unit(injection.VolumeUnit), "µL", injection.Volume, out microliters) ? microliters / 10.0 : 1.0;
            List<ITimeStep> timeSteps = method.Stages.SelectMany(stage => stage.TimeSteps).ToList();
            foreach (IChannel channel in symbols.GetChannels())
            {
                double? on = FindTime(timeSteps, channel.AcquisitionOnCommand.Path, "System.AcqOn", true);
                if (on == null)
                {
                    continue;
                }
                XElement element = definition.Descendants("Channel").First(item => (string)item.Attribute("Name") == channel.Name);
                double scanMin = (double?)element.Attribute("ScanMin") ?? 0.0;
                double scanStep = (double?)element.Attribute("ScanStep") ?? 1.0;
                Channels.Add(new RecordedChannel
                {
                    Name = channel.Name,
                    Is3D = channel.Is3DChannel,
                    Start = on.Value,
                    Stop = FindTime(timeSteps, channel.AcquisitionOffCommand.Path, "System.AcqOff", false) ?? m_RunSeconds,
                    Interval = 1.0 / ((double?)element.Attribute("Rate") ?? 2.0),
                    Unit = (string)element.Attribute("Unit") ?? string.Empty,
                    Baseline = (double?)element.Attribute("Baseline") ?? 0.0,
                    ScanMin = scanMin,
                    ScanStep = scanStep,
                    ScanCount = (int)Math.Round((((double?)element.Attribute("ScanMax") ?? scanMin) - scanMin) / scanStep) + 1,
                    ScanUnit = (string)element.Attribute("ScanUnit") ?? "nm",
                    Peaks = element.Elements("Peak").Select(peak => new Peak
                    {
                        Time = (double)peak.Attribute("Time"),
                        Width = (double?)peak.Attribute("Width") ?? 0.05,
                        Height = (double)peak.Attribute("Height"),
                        Maximum = (double?)peak.Attribute("Maximum") ?? 254.0,
                    }).ToList(),
                });
            }
        }

        public List<RecordedChannel> Channels { get; } = new List<RecordedChannel>();

        private static double? FindTime(IEnumerable<ITimeStep> timeSteps, string path, string systemPath, bool first)
        {
            IEnumerable<double> times = timeSteps.Where(timeStep => timeStep.Steps.Any(step => step.Symbol.Path == path || step.Symbol.Path == systemPath))
                .Select(timeStep => timeStep.Time.IsInitial ? 0.0 : timeStep.Time.Seconds).ToList();
            return times.Any() ? (first ? times.Min() : times.Max()) : (double?)null;
        }

        /// <summary>The method time reached [s].</summary>
        public double Seconds => m_EndSeconds ?? Math.Min(m_RunSeconds, (DateTime.UtcNow - m_Start).TotalSeconds * m_TimeScale);

        public double Progress => m_RunSeconds <= 0 ? 1.0 : Seconds / m_RunSeconds;
        public bool IsComplete => Seconds >= m_RunSeconds;
        public bool Interrupted { get; private set; }

        public void Interrupt()
        {
            m_EndSeconds = Seconds;
            Interrupted = true;
        }

        public void Complete()
        {
            m_EndSeconds = m_RunSeconds;
        }

        private bool IsFinished(RecordedChannel channel) => m_EndSeconds.HasValue || Seconds >= channel.Stop;

        private double Height(Peak peak, double minutes)
        {
            double z = (minutes - peak.Time) / peak.Width;
            return peak.Height * m_VolumeFactor * Math.Exp(-0.5 * z * z);
        }

        private int Count(RecordedChannel channel)
        {
            double end = Math.Min(Seconds, channel.Stop);
            return end < channel.Start ? 0 : (int)Math.Floor((end - channel.Start) / channel.Interval + 1e-9) + 1;
        }

        public SingleSignalData GetSignal(RecordedChannel channel, double? after)
        {
            var times = new List<double>();
            var values = new List<double>();
            int count = Count(channel);
            for (int i = 0; i < count; i++)
            {
                double minutes = (channel.Start + i * channel.Interval) / 60.0;
                if (after.HasValue && minutes <= after.Value)
                {
                    continue;
                }
                times.Add(minutes);
                values.Add(channel.Baseline + channel.Peaks.Sum(peak => Height(peak, minutes)));
            }
            return new SingleSignalData
            {
                ChannelName = channel.Name,
                SignalUnit = channel.Unit,
                TimeUnit = "min",
                State = IsFinished(channel) ? SignalState.Finished : count == 0 ? SignalState.NotPresent : SignalState.InAcquisition,
                ErrorMessage = Interrupted ? "The injection was interrupted." : null,
                Times = times,
                SignalValues = values,
            };
        }

        public SingleSpectralFieldData GetSpectra(RecordedChannel channel, int startIndex, int maxCount)
        {
            int total = Count(channel);
            var spectra = new List<RawSpectrum>();
            for (int i = Math.Max(0, startIndex); i < total && spectra.Count < maxCount; i++)
            {
                double minutes = (channel.Start + i * channel.Interval) / 60.0;
                var values = new List<double>(channel.ScanCount);
                for (int k = 0; k < channel.ScanCount; k++)
                {
                    double wavelength = channel.ScanMin + k * channel.ScanStep;
                    values.Add(channel.Peaks.Sum(peak => Height(peak, minutes) * Math.Exp(-0.5 * Math.Pow((wavelength - peak.Maximum) / 30.0, 2))));
                }
                spectra.Add(new RawSpectrum(minutes, NativeSpectralFieldReader.EncodeSpectrum(channel.ScanMin, channel.ScanStep, values)));
            }
            return new SingleSpectralFieldData
            {
                ChannelName = channel.Name,
                SignalUnit = channel.Unit,
                ScanUnit = channel.ScanUnit,
                TimeUnit = "min",
                State = IsFinished(channel) ? SignalState.Finished : total == 0 ? SignalState.NotPresent : SignalState.InAcquisition,
                ErrorMessage = Interrupted ? "The injection was interrupted." : null,
                FirstSpectrumIndex = startIndex,
                TotalSpectraCount = total,
                RawSpectra = spectra,
            };
        }
    }
}
