// Stands in for the instrument server's WCF channels: the controller channel (IWcfInstrument), the event
// subscription channel with its callbacks, and the client's registry of controller connections. The channels
// reach the simulated server in this process; once the server stops they fault as WCF channels do.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Mivotor.Torrerix.Instruments.Server.Simulation;

namespace Mivotor.Torrerix.Instruments.Server
{
    /// <summary>A client's channel to one instrument's controller.</summary>
    public class WcfInstrumentChannel : IWcfInstrument
    {
        private volatile bool m_Closed;

        internal WcfInstrumentChannel(SimulatedInstrument instrument, string user)
        {
            Instrument = instrument;
            User = user;
            ClientId = Guid.NewGuid();
        }

        internal SimulatedInstrument Instrument { get; }
        public string User { get; }
        public Guid ClientId { get; }
        public bool IsOpen => !m_Closed && Instrument.Server.IsRunning;
        public bool HasControl => Instrument.Controller == ClientId;

        public void Close() => m_Closed = true;

        private SimulatedInstrument Open()
        {
            if (!IsOpen)
            {
                throw new CommunicationObjectFaultedException($"The channel to {Instrument.Name} on {Instrument.Server.HostName} is faulted.");
            }
            return Instrument;
        }

        private SimulatedInstrument Controlled()
        {
            Open().RequireControl(ClientId);
            return Instrument;
        }

        public void CheckControl()
        {
            if (Open().Controller != ClientId && Instrument.UserWithControl != null)
            {
                Instrument.RequireControl(ClientId);
            }
        }

        public int InterfaceVersion()
        {
            Open();
            return 3;
        }

        public void TakeOverControl() => Open().TakeOverControl(ClientId, User);
        public SequenceQueue GetSequenceQueue() => Open().GetSequenceQueue();
        public string SetTransientSequence(SerializedSequence sequence) => Controlled().SetTransientSequence(sequence.Data);
        public string SetTransientInjections(SerializedInjections injections) => Controlled().SetTransientInjections(injections);
        public SetTransientInstrumentMethodResult SetTransientInstrumentMethod(SerializedInstrumentMethod method) => Controlled().SetTransientInstrumentMethod(method);
        public ReadyCheckResults CheckSequenceQueue() => Open().CheckSequenceQueue();
        public ReadyCheckResults ForceSequenceQueueStart() => Controlled().ForceSequenceQueueStart();
        public ReadyCheckResults ForceSmartXMethodStart(StartSmartXParameters parameters) => Controlled().ForceSmartXMethodStart(parameters);
        public void ForceStartMethod(string methodXml) => Controlled().ForceStartMethod(methodXml);
        public void ContinueToNextInjection() => Controlled().ContinueToNextInjection();
        public void ContinueToNextStage() => Controlled().ContinueToNextStage();
        public void StopSequenceQueueImmediately() => Controlled().StopSequenceQueueImmediately();
        public void RemoveSequenceQueueItemAt(int index, string eTag) => Controlled().RemoveSequenceQueueItemAt(index, eTag);
        public void PauseQueueRunAfterEachInjection(bool doPause) => Controlled().PauseQueueRunAfterEachInjection(doPause);
        public void SetDxControlOperationMode(bool releaseHold) => Controlled().SetDxControlOperationMode(releaseHold);
        public void SetQueueCompletionOperation(QueueCompletionOperation operation) => Controlled().SetQueueCompletionOperation(operation);
        public OnlineAuditTrailData GetOnlineAuditTrail(OnlineAuditTrailRequest request) => Open().GetOnlineAuditTrail(request);
        public SignalsData GetSignalData(SignalRequests requests) => Open().GetSignalData(requests);
        public NativeSpectralFieldData GetSpectralFieldData(NativeSpectraRequest request) => Open().GetSpectralFieldData(request);

        public double? GetNumericPropertyValue(string path)
        {
            string text;
            double value;
            return Open().TryGetPropertyValue(path, out text) && double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)
                ? value
                : (double?)null;
        }
    }

    /// <summary>An event subscription channel: the server's events reach the callback one at a time, in order, on the channel's own thread.</summary>
    public class DxControlChannel : IWcfInstrumentDxControl
    {
        private readonly string m_ServerName;
        private readonly IWcfInstrumentDxControlCallback m_Callback;
        private readonly BlockingCollection<EventProperties> m_Events = new BlockingCollection<EventProperties>();
        private SimulatedInstrumentServer m_Server;
        private SimulatedInstrument m_Instrument;
        private volatile bool m_Faulted;

        internal DxControlChannel(string serverName, IWcfInstrumentDxControlCallback callback)
        {
            m_ServerName = serverName;
            m_Callback = callback;
            User = CmSdk.Logon.UserName ?? Environment.UserName;
            new Thread(Dispatch) { IsBackground = true, Name = "Events from " + serverName }.Start();
        }

        public string User { get; }
        internal bool DenyManualInject { get; private set; }

        private void Dispatch()
        {
            foreach (EventProperties properties in m_Events.GetConsumingEnumerable())
            {
                try
                {
                    m_Callback.OnEventOccurred(properties);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine($"The callback of {User} failed on {properties.Name}: {e.Message}");
                }
            }
        }

        internal void Post(EventProperties properties)
        {
            if (!m_Events.IsAddingCompleted)
            {
                m_Events.Add(properties);
            }
        }

        private SimulatedInstrumentServer Server()
        {
            if (m_Faulted || (m_Server != null && !m_Server.IsRunning))
            {
                Abort();
                throw new CommunicationObjectFaultedException($"The event channel to {m_ServerName} is faulted.");
            }
            SimulatedInstrumentServer server = m_Server ?? SimulatedInstrumentServer.Find(m_ServerName);
            if (server == null)
            {
                throw new EndpointNotFoundException($"No instrument server answers on {m_ServerName}.");
            }
            return m_Server = server;
        }

        public int InterfaceVersion()
        {
            Server();
            return 3;
        }

        public void Subscribe(SubscriptionParameters parameters)
        {
            SimulatedInstrument instrument = Server().FindInstrument(parameters.InstrumentName);
            if (instrument == null)
            {
                throw new FaultException<InstrumentServerFault>(new InstrumentServerFault($"{m_ServerName} has no instrument {parameters.InstrumentName}."),
                    new FaultReason($"{m_ServerName} has no instrument {parameters.InstrumentName}."));
            }
            DenyManualInject = CmSdkScope.Current?.Setup.DenyManualInject ?? false;
            m_Instrument?.RemoveSubscriber(this);
            m_Instrument = instrument;
            instrument.AddSubscriber(this);
        }

        public void Unsubscribe(UnsubscriptionParameters parameters)
        {
            Server();
            m_Instrument?.RemoveSubscriber(this);
            m_Instrument = null;
            m_Events.CompleteAdding();
        }

        internal void Abort()
        {
            m_Faulted = true;
            m_Instrument?.RemoveSubscriber(this);
            m_Events.CompleteAdding();
        }
    }

    public static class InstrumentServerChannelExtensions
    {
        /// <summary>Opens an event channel to the instrument server of that host, delivering to the callback.</summary>
        [Obsolete("Use the channel factory of the instrument client.")]
        public static IWcfInstrumentDxControl PreferredInstrumentDxControlChannel(string serverName, IWcfInstrumentDxControlCallback callback,
            InstrumentBindingVersions bindingVersion, CertificateVersions certificateVersion)
        {
            return new DxControlChannel(serverName, callback);
        }
    }

    /// <summary>
    /// The controller connections of the SDK instruments: an instrument added here gets its own controller
    /// channel, which Disconnect drops and Connect opens again.
    /// </summary>
    public static class InstrumentControllerConnection
    {
        private static readonly Dictionary<IInstrument, WcfInstrumentChannel> s_Connections = new Dictionary<IInstrument, WcfInstrumentChannel>();

        private static WcfInstrumentChannel Open(IInstrument instrument)
        {
            SimulatedInstrument target = SimulatedInstrumentServer.Find(instrument.ServerName)?.FindInstrument(instrument.Name);
            if (target == null)
            {
                throw new EndpointNotFoundException($"No instrument controller for {instrument.Name} answers on {instrument.ServerName}.");
            }
            return new WcfInstrumentChannel(target, CmSdk.Logon.UserName ?? Environment.UserName);
        }

        public static void Add(IInstrument instrument)
        {
            lock (s_Connections)
            {
                WcfInstrumentChannel channel;
                if (!s_Connections.TryGetValue(instrument, out channel) || channel == null || !channel.IsOpen)
                {
                    s_Connections[instrument] = Open(instrument);
                }
            }
        }

        public static void Connect(IInstrument instrument)
        {
            Add(instrument);
        }

        public static void Disconnect(IInstrument instrument)
        {
            lock (s_Connections)
            {
                WcfInstrumentChannel channel;
                if (instrument != null && s_Connections.TryGetValue(instrument, out channel))
                {
                    channel?.Close();
                    s_Connections[instrument] = null;
                }
            }
        }

        public static void Remove(IInstrument instrument)
        {
            lock (s_Connections)
            {
                WcfInstrumentChannel channel;
                if (instrument != null && s_Connections.TryGetValue(instrument, out channel))
                {
                    channel?.Close();
                    s_Connections.Remove(instrument);
                }
            }
        }

        public static bool IsConnected(IInstrument instrument)
        {
            lock (s_Connections)
            {
                WcfInstrumentChannel channel;
                return instrument != null && s_Connections.TryGetValue(instrument, out channel) && channel != null && channel.IsOpen;
            }
        }

        public static IWcfInstrument GetWcfInstrument(IInstrument instrument)
        {
            lock (s_Connections)
            {
                WcfInstrumentChannel channel;
                return instrument != null && s_Connections.TryGetValue(instrument, out channel) ? channel : null;
            }
        }
    }
}
