/*
 * Watches one instrument and turns its symbol value updates and instrument log changes into
 * signature items queued for publishing. Construction connects the instrument, subscribes to its
 * property and log events, registers this object as a symbol value watcher, and builds item
 * monitors from the device signatures that InstrumentSignatureGenerator produces. Each update is
 * offered to every item monitor while the monitor list is locked, and any items produced are
 * enqueued in SignatureItems for a consumer to drain. The list is emptied when the connection
 * drops or fails and rebuilt when demands are fulfilled while connected. Dispose reverses the
 * subscriptions and disconnects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Generators;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Adapt.Signature.Triggers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Arguments;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
    /// <summary>
    ///     This will watch one instrument and its associated root devices
    /// </summary>
    internal class InstrumentMonitor : IDisposable, ICmSymbolValueWatcher
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger("Adapt.Signature");


        // final signature items ready for publishing
        internal ConcurrentQueue<SignatureItemBaseWithId> SignatureItems { get; } =
            new ConcurrentQueue<SignatureItemBaseWithId>();

        /// <summary>
        /// One provider wraps the instrument and is reused for every symbol value update.
        /// </summary>
        private readonly SymbolValueProvider m_SymbolValueProvider;

        private bool m_Disposed;

        /// <summary>
        /// Guarded by locking the list itself; m_LockObject guards only the disposed flag.
        /// </summary>
        private readonly List<IItemMonitor> m_ItemMonitors = new List<IItemMonitor>();
        private readonly object m_LockObject = new object();

        /// <summary>InstrumentMonitor Constructor</summary>
        internal InstrumentMonitor(ICmInstrument instrument)
        {
            // Validated before Connect, because every later step in the constructor dereferences
            // the instrument.
            Instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));

            Instrument.Connect();
            Instrument.PropertyChanged += OnInstrumentPropertyChanged;
            Instrument.InstrumentLogChanged += OnInstrumentInstrumentLogChanged;
            // The watcher is registered before the item monitors exist; an update that arrives in
            // between iterates the still-empty list and yields nothing.
            Instrument.AddSymbolValueWatcher(this);
            m_SymbolValueProvider = new SymbolValueProvider(Instrument);

            // Must be assigned before CreateItemMonitors, which calls SignatureGenerator to get
            // the device signatures.
            SignatureGenerator = new InstrumentSignatureGenerator(Instrument);

            CreateItemMonitors(Instrument);
        }
        internal string InstrumentName => Instrument.Name;

        internal ICmInstrument Instrument { get; }

        internal InstrumentSignatureGenerator SignatureGenerator { get; }

        /// <summary>
        /// The supplied valueRetriever is not used; values are read through m_SymbolValueProvider
        /// instead.
        /// </summary>
        void ICmSymbolValueWatcher.UpdateValues(Func<string, string> valueRetriever)
        {
            if (!Instrument.Connected)
            {
                return;
            }

            // The lock keeps the property-changed handler from clearing or replacing the list
            // mid-iteration, which would make List enumeration throw.
            lock (m_ItemMonitors)
            {
                foreach (var itemMonitor in m_ItemMonitors)
                {
                    // A failure in one monitor is logged and the loop moves on, so the remaining
                    // monitors still get this update.
                    try
                    {
                        var signatureItems = itemMonitor.GenerateSignatureItems(m_SymbolValueProvider);
                        if (signatureItems is null)
                        {
                            continue;
                        }

                        foreach (var signatureItemWithId in signatureItems)
                        {
                            // Entries that are null or carry no SignatureItemBase are dropped
                            // here.
                            if (signatureItemWithId?.SignatureItemBase != null)
                            {
                                s_Log.Info($"New {signatureItemWithId.SignatureItemBase.Type} signature generated with Instrument: {signatureItemWithId.InstrumentName} RootModule: {signatureItemWithId.RootModuleName}");
                                // store signatures...
                                SignatureItems.Enqueue(signatureItemWithId);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        s_Log.Error(e);
                    }
                }
            }
        }
        /// <summary>
        /// Unlike UpdateValues there is no connection check; one InstrumentLogValueProvider is
        /// built per event and shared by all monitors.
        /// </summary>
        private void OnInstrumentInstrumentLogChanged(object sender, InstrumentLogChangedEventArgs e)
        {
            var instrumentLogItems = e.InstrumentLogItems;

            lock (m_ItemMonitors)
            {
                var instrumentLogValueProvider = new InstrumentLogValueProvider(instrumentLogItems);

                foreach (var itemMonitor in m_ItemMonitors)
                {
                    try
                    {
                        var signatureItems = itemMonitor.GenerateSignatureItems(instrumentLogValueProvider);
                        if (signatureItems is null)
                        {
                            continue;
                        }

                        foreach (var signatureItemWithId in signatureItems)
                        {
                            // Only a null wrapper is dropped on this path, and nothing is logged
                            // per item.
                            if (signatureItemWithId != null)
                            {
                                // store signatures...
                                SignatureItems.Enqueue(signatureItemWithId);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Only Connection and DemandsFulfilled changes are acted on; every other property name is
        /// logged at debug level and ignored.
        /// </summary>
        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            s_Log.Debug($"An PropertyChanged event for {e.PropertyName} was received.");
            switch (e.PropertyName)
            {
                case nameof(ICmInstrument.Connection):
                    {
                        // Clearing stops stale monitors from producing items while the instrument
                        // is unreachable; the list is rebuilt on a later DemandsFulfilled change.
                        if (Instrument.Disconnected || Instrument.ConnectionFailed)
                        {
                            lock (m_ItemMonitors)
                            {
                                m_ItemMonitors.Clear();
                            }
                        }
                    }
                    break;

                case nameof(ICmInstrument.DemandsFulfilled):
                    {
                        if (Instrument.Connected)
                        {
                            CreateItemMonitors(Instrument);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds the complete new monitor list locally and swaps it in under the lock at the end,
        /// so UpdateValues never iterates a partly built list.
        /// </summary>
        private void CreateItemMonitors(ICmInstrument instrument)
        {
            s_Log.Info("Creating Item Monitor for " + instrument.Name);

            var deviceSignatures = SignatureGenerator.GenerateDeviceSignatures();

            var itemMonitors = new List<IItemMonitor>();

            foreach (var deviceSignature in deviceSignatures)
                foreach (var packet in deviceSignature.Value)
                {
                    // Only the first Signature node in each packet's graph is used; a packet with
                    // no graph or no such node yields no monitors.
                    var graphPayload = packet.Graph?.OfType<Brimerel.Adapt.Signature.Contracts.Signature.Signature>().FirstOrDefault();
                    if (graphPayload is null)
                        continue;

                    // These defaults apply when AdditionalData is not a JObject. A null root
                    // module then makes the observation and setting constructors throw, which
                    // their factory methods catch and turn into null, and the event factory
                    // returns null. The net effect is that no monitors come from such a packet.
                    IDictionary<string, string> macroMatches = new Dictionary<string, string>();
                    ICmDevice rootModule = null;
                    if (graphPayload.AdditionalData is JObject additionalData)
                    {
                        try
                        {
                            // With no "match" property the device that owns the signature becomes
                            // the root module; otherwise the match is resolved from that device
                            // through Utils.GetTargetDevice.
                            var match = additionalData.Property("match")?.Value.Value<string>();

                            rootModule = match == null ? deviceSignature.Key : Utils.GetTargetDevice(match, deviceSignature.Key);
                            if (rootModule is null)
                            {
                                s_Log.Debug($"Generating signature monitor on Instrument {instrument?.Name} failed: device match: {match}");
                                // This continue skips the whole packet, not just one item.
                                continue;
                            }

                            var macros = additionalData.Property("macros")?.Value.ToObject<IDictionary<string, string>>();
                            macroMatches = GetTargetDeviceMacros(rootModule, macros ?? new Dictionary<string, string>());
                        }
                        catch (Exception e)
                        {
                            s_Log.Error(e);
                        }
                    }

                    foreach (var packetItem in packet.Graph.OfType<SignatureItemBase>())
                    {
                        IItemMonitor item;
                        switch (packetItem)
                        {
                            case ObservationSignatureItem observationItem:
                                item = CreateObservationMonitor(observationItem, rootModule, macroMatches);
                                if (item is null)
                                    continue;
                                break;

                            case SettingSignatureItem settingItem:
                                item = CreateSettingMonitor(settingItem, rootModule, macroMatches);
                                if (item is null)
                                    continue;
                                break;

                            // Evaluation and activity items never get monitors, and neither does
                            // any other unmatched type under default.
                            case EvaluationSignatureItem _:
                            case ActivityBase _:
                                continue;

                            case EventSignatureItem eventItem:
                                item = CreateEventMonitor(eventItem, rootModule, macroMatches);
                                if (item is null)
                                    continue;
                                break;

                            default:
                                continue;
                        }

                        itemMonitors.Add(item);
                    }
                }

            // Replaces the old monitors in one locked step, including when the new list is empty.
            lock (m_ItemMonitors)
            {
                m_ItemMonitors.Clear();
                m_ItemMonitors.AddRange(itemMonitors);
            }

            s_Log.Info("Created Item Monitor for " + instrument.Name);
        }

        /// <summary>
        /// Maps each macro name to the path of the device its expression resolves to from the root
        /// module, and drops any macro that does not resolve. For example, {a: x, b: y} where only
        /// x resolves gives {a: path of x}.
        /// </summary>
        private static IDictionary<string, string> GetTargetDeviceMacros(ICmDevice rootModule, IDictionary<string, string> macros)
        {
            var macroDevices = new Dictionary<string, string>(macros.Count);
            foreach (var macro in macros)
            {
                var macroDevice = Utils.GetTargetDevice(macro.Value, rootModule);
                if (macroDevice != null)
                {
                    macroDevices.Add(macro.Key, macroDevice.Path);
                }
            }

            return macroDevices;
        }

        private static bool HasAdditionalDataPayLoad(ObservationSignatureItem observationItem)
        {
            return observationItem.AdditionalData != null;
        }

        /// <summary>
        /// Returns null when the payload is not a JObject, when the property is absent, or when its
        /// value cannot be read as a string; the last case is logged.
        /// </summary>
        private static string GetJObjectPropertyValue(object payload, string propertyName)
        {
            if (!(payload is JObject parsedPayload))
            {
                return null;
            }

            try
            {
                var prop = parsedPayload.Property(propertyName);
                if (prop != null)
                    return prop.Value.Value<string>();
            }
            catch (Exception e)
            {
                s_Log.Error(e);
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string when there is no AdditionalData and null when "type" is absent;
        /// callers treat both as unset through IsNullOrWhiteSpace.
        /// </summary>
        private static string GetObservationAdditionalDataType(ObservationSignatureItem observationItem)
        {
            if (!HasAdditionalDataPayLoad(observationItem))
            {
                s_Log.Error("GetObservationAdditionalDataType: observationItem has no AdditionalData set");
                return string.Empty;
            }

            var type = GetJObjectPropertyValue(observationItem.AdditionalData, "type");
            if (string.IsNullOrWhiteSpace(type))
            {
                s_Log.Error("GetObservationAdditionalDataType: type is not set properly.");
            }

            return type;
        }

        private IItemMonitor CreateObservationMonitor(ObservationSignatureItem observationItem, ICmDevice device, IDictionary<string, string> deviceMacros)
        {
            // These validation throws sit outside the try, so they reach the caller instead of
            // producing a null result.
            if (observationItem == null)
            {
                throw new ArgumentNullException(nameof(observationItem));
            }

            if (observationItem.Payload == null)
            {
                throw new ArgumentException($"{nameof(observationItem)}.{nameof(observationItem.Payload)} must not be null");
            }

            if (!(observationItem.Payload is SignatureData_JsonValue payload))
            {
                throw new ArgumentException($"{nameof(observationItem)}.{nameof(observationItem.Payload)} is no SignatureData_JsonValue");
            }

            if (payload.Value == null)
            {
                throw new ArgumentException($"{nameof(observationItem)}.{nameof(observationItem.Payload)}.{nameof(payload.Value)} must not be null");
            }

            try
            {
                var dataType = GetObservationAdditionalDataType(observationItem);
                // A JsonValue payload accepts any non-blank type. An Aggregation payload needs the
                // exact, case-sensitive text "aggregation". Every other combination falls through
                // to the error log and returns null.
                if (!string.IsNullOrWhiteSpace(dataType))
                {
                    switch (observationItem.Payload.Type)
                    {
                        case SignatureEnum.DiscriminatorDataType.JsonValue:
                            s_Log.Info("Creating a scalar type observation monitor for " + device?.Name);
                            return new ScalarObservationMonitor(observationItem, Instrument, device, deviceMacros);
                        case SignatureEnum.DiscriminatorDataType.Aggregation when dataType == "aggregation":
                            s_Log.Info("Creating an aggregation type observation monitor for " + device?.Name);
                            return new AggregationObservationMonitor(observationItem, Instrument, device, deviceMacros);
                    }
                }
            }
            catch (Exception e)
            {
                s_Log.Error(e);
            }

            s_Log.Error("Failed to create an observation monitor for " + device?.Name);

            return null;
        }

        private IItemMonitor CreateSettingMonitor(SettingSignatureItem settingItem, ICmDevice device, IDictionary<string, string> deviceMacros)
        {
            // AdditionalData is the only precondition here; constructor failures such as a null
            // device are caught and turned into a null result.
            if (settingItem?.AdditionalData != null)
            {
                try
                {
                    s_Log.Info("Creating a setting monitor for " + device?.Name);
                    return new SettingMonitor(settingItem, Instrument, device, deviceMacros);
                }
                catch (Exception e)
                {
                    s_Log.Error(e);
                }
            }

            s_Log.Error("Failed to create a setting monitor for " + device?.Name);

            return null;
        }

        private IItemMonitor CreateEventMonitor(EventSignatureItem eventItem, ICmDevice device, IDictionary<string, string> deviceMacros)
        {
            // A null device is expected when the packet's root module did not resolve, so it is
            // logged only at debug level.
            if (device is null)
            {
                s_Log.Debug("No value was provided for 'device' parameter");
                return null;
            }

            if (eventItem?.AdditionalData == null)
            {
                s_Log.Error("Failed to create an event monitor for " + device.Name);
                return null;
            }

            try
            {
                s_Log.Info("Creating an event monitor for " + device.Name);
                return new EventMonitor(eventItem, Instrument, device, deviceMacros);
            }
            catch (Exception e)
            {
                s_Log.Error(e);
                s_Log.Error("Failed to create an event monitor for " + device.Name);
            }
            

            return null;
        }

        public IEnumerable<ICmDevice> GetAllRootCmDevices()
        {
            return Instrument.GetAllDevices();
        }

        #region IDisposable Members
        /// <summary>
        /// Read under the same lock that Dispose uses, so it never observes a half-finished
        /// disposal.
        /// </summary>
        protected bool Disposed
        {
            get
            {
                lock (m_LockObject)
                {
                    return m_Disposed;
                }
            }
        }

        /// <summary>
        /// Public implementation of IDisposable pattern.
        /// Do not override.
        /// </summary>
        /// <remarks>
        /// Use Dispose(bool disposing) to add custom disposal logic in derived classes.
        /// </remarks>
        public void Dispose()
        {
            // The lock and flag make repeated Dispose calls no-ops, and SuppressFinalize stops the
            // finalizer from running Dispose(false) later.
            lock (m_LockObject)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Protected Dispose for IDisposable implementation.
        /// </summary>
        /// <param name="disposing">true when the Dispose is called by the owner or false when it is called by the finalizer.
        /// </param>
        /// <remarks>
        /// Allows for custom dispose logic in derived class.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path passes false and leaves the instrument untouched, since it may
            // itself be finalized already.
            if (disposing)
            {
                Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                Instrument.InstrumentLogChanged -= OnInstrumentInstrumentLogChanged;
                Instrument.RemoveSymbolValueWatcher(this);
                Instrument.Disconnect();
            }
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        /// <remarks>
        /// Finalizer will be only called when the object is not explicitly disposed, like when a caller
        /// forgot to call dispose. This finalize method will dispose the object by calling the Dispose(false).
        /// Every derived class should implement its own finalize to dispose the unmanaged resources, if any, or a
        /// possibility to just dispose of the object. This is necessary to help ensure that unmanaged resources are appropriately
        /// freed even if the caller fails to call Dispose().
        /// </remarks>
        ~InstrumentMonitor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Throws ObjectDisposedException named by ToString once Dispose has completed.
        /// </summary>
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }
        #endregion IDisposable
    }
}
