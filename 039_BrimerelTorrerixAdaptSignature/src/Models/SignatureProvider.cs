/*
 * Keeps one InstrumentMonitor per local instrument and answers declaration and signature requests
 * from them. Every access to the monitor list takes a lock on the list itself, so the timer
 * callback, the report directory handler and the query methods run one at a time. The constructor
 * creates the monitors and then starts a one-second timer. Each tick raises SignatureReady if any
 * monitor has queued Info or Error items. A change in the report directory adds and removes
 * monitors, reconnects the instruments and raises ConfigurationChanged. GetSignaturesPerRootModule
 * drains the monitors' queues into per-module signatures. Dispose unhooks the timer and the
 * watcher and disposes all monitors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;

using log4net;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using Brimerel.Torrerix.Adapt.Signature.Extensions;
using Brimerel.Torrerix.Adapt.Signature.Generators;
using Brimerel.Torrerix.Adapt.Signature.Monitors;
using System.Diagnostics.CodeAnalysis;


namespace Brimerel.Torrerix.Adapt.Signature.Models
{
    internal class SignatureProvider : ISignatureProvider, IDisposable
    {
        /// <summary>
        /// Folder under the machine-wide common application data directory. Any change inside it is
        /// treated as a possible change in the set of local instruments.
        /// </summary>
        private static readonly string s_InstrumentReportPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Mivotor",
            "Torrerix",
            "Instrument Configuration Reports");

        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        /// <summary>
        /// Raised only after the monitor list has been reconciled with LocalInstruments and the
        /// instruments have been reconnected.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Raised from the timer's thread. Handlers receive the timer as sender and its elapsed
        /// event args, not this provider.
        /// </summary>
        public event EventHandler SignatureReady;

        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        private bool m_DisposedValue;
        /// <summary>
        /// Besides holding one monitor per instrument, this list is the lock object that serializes
        /// every method that reads or changes it.
        /// </summary>
        private readonly List<InstrumentMonitor> m_InstrumentMonitors;
        private readonly DirectoryWatcher m_InstrumentReportDirectoryWatcher;
        private readonly System.Timers.Timer m_SignatureReadyTimer;
        /// <summary>
        /// Source of LocalInstruments, read at construction and again on each report directory
        /// change.
        /// </summary>
        private readonly ITorrerixAccessImplementation m_CmAccess;

        /// <summary>
        /// Explicit implementation returning the configuration created in the constructor; it never
        /// changes afterwards.
        /// </summary>
        IServiceConfiguration ISignatureProvider.ServiceConfiguration => m_ServiceConfiguration;

        /// <summary>
        /// Reads the settings, starts watching the instrument configuration reports and the queued
        /// signature items, and creates one monitor per local instrument.
        /// </summary>
        internal SignatureProvider(ITorrerixAccessImplementation cmAccess)
        {
            m_CmAccess = cmAccess ?? throw new ArgumentNullException(nameof(cmAccess));
            m_ServiceConfiguration = new ServiceConfiguration();
            m_InstrumentMonitors = new List<InstrumentMonitor>();

            // The watcher is hooked up before the monitors exist. A report change during
            // construction then reconciles against whatever monitors exist when it takes the lock.
            m_InstrumentReportDirectoryWatcher = new DirectoryWatcher(s_InstrumentReportPath);
            m_InstrumentReportDirectoryWatcher.DirectoryChanged += OnInstrumentReportDirectoryChanged;

            // AutoReset makes the timer fire every 1000 ms until disposed. Elapsed runs on a
            // thread-pool thread, which is why OnSignatureReady takes the lock.
            m_SignatureReadyTimer = new System.Timers.Timer(SignatureReadyIntervalMilliSeconds) { AutoReset = true };
            m_SignatureReadyTimer.Elapsed += OnSignatureReady;

            // The monitors are created before the timer starts, so the first tick already sees
            // every initial instrument.
            CreateMonitors(m_CmAccess.LocalInstruments);
            m_SignatureReadyTimer.Start();
        }

        /// <summary>
        /// How often the queued items are checked for Info and Error items.
        /// </summary>
        private const double SignatureReadyIntervalMilliSeconds = 1000;

        private readonly IServiceConfiguration m_ServiceConfiguration;

        /// <summary>
        /// Exposes the declarations for the device modules of all local instruments.
        /// Only the ones which can be used in the local instrument are considered.
        /// </summary>
        /// <returns></returns>
        IEnumerable<SignaturePacketWithId> ISignatureProvider.GetDeclarationsPerRootModule()
        {
            // The lock is held for the whole call, including the reconnect that can wait up to 120
            // seconds. During that time the timer ticks and directory changes wait.
            lock (m_InstrumentMonitors)
            {
                //(re-) establish connection to instruments before requesting their devices
                EnsureInstrumentsConnected(m_InstrumentMonitors.Select(m => m.Instrument).ToList());

                var declarations = new List<SignaturePacketWithId>();

                foreach (var instrumentMon in m_InstrumentMonitors)
                {
                    // Connected is read after the reconnect attempt, so only instruments that are
                    // connected at that moment contribute declarations.
                    if (instrumentMon.Instrument.Connected == false)
                    {
                        // do not generate if the instrument is disconnected
                        continue;
                    }
                    // Errors are caught per instrument: one that fails to generate is logged and
                    // the remaining instruments are still processed.
                    try
                    {
                        s_Log.Info("Generating a Declaration Signature for modules of Torrerix Instrument " + instrumentMon.InstrumentName);
                        var declarationSignatureGenerator = new DeclarationSignatureGenerator(instrumentMon.Instrument);
                        var declarationsSignaturesForinstrument = declarationSignatureGenerator.GenerateDeclarationSignaturesSeparatedByRootModules();
                        // A null or empty result adds nothing. For example, an instrument whose
                        // root modules all produce no declaration contributes no entries.
                        if (declarationsSignaturesForinstrument != null && declarationsSignaturesForinstrument.Count > 0)
                        {
                            declarations.AddRange(declarationsSignaturesForinstrument);
                        }
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error(ex);
                    }
                }
                return declarations;
            }
        }

        /// <summary>
        /// Exposes the declarations for the root modules of the local instrument with the given name.
        /// Only connected instruments are considered.
        /// </summary>
        /// <returns></returns>
        IList<DeclarationSignatureContainer> ISignatureProvider.GetRootModuleDeclarations(string instrumentName)
        {
            // This uses the same lock and reconnect-first pattern as GetDeclarationsPerRootModule.
            lock (m_InstrumentMonitors)
            {
                var containers = new List<DeclarationSignatureContainer>();

                //(re-) establish connection to instruments before requesting their devices
                EnsureInstrumentsConnected(m_InstrumentMonitors.Select(m => m.Instrument).ToList());

                foreach (var instrumentMon in m_InstrumentMonitors)
                {
                    if (instrumentMon.Instrument.Connected == false)
                    {
                        // do not generate if the instrument is disconnected
                        continue;
                    }
                    try
                    {
                        // string.Equals is an ordinal, case-sensitive comparison: "HPLC1" does not
                        // match "hplc1", and a null instrumentName only matches a null name.
                        if (!string.Equals(instrumentMon.Instrument.Name, instrumentName))
                        {
                            //skip instruments that doesn't match the requested name
                            continue;
                        }
                        s_Log.Info("Generating a Declaration Signature for " + instrumentMon.InstrumentName);
                        var declarationSignatureGenerator = new DeclarationSignatureGenerator(instrumentMon.Instrument);
                        // The first connected monitor with a matching name decides the result;
                        // later monitors are not looked at. If generation throws, the error is
                        // logged and the loop goes on, which yields an empty list unless another
                        // monitor has the same name.
                        return declarationSignatureGenerator.GenerateDeclarationSignaturesPerRootModuleWithModuleName();
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error(ex);
                    }
                }
                // An empty list means no connected instrument with that name was found, or its
                // generation failed.
                return containers;
            }
        }


        /// <summary>
        /// Exposes the latest generated signatures for the device modules of all local instruments.
        /// </summary>
        /// <returns></returns>
        IDictionary<Tuple<string, string>, SignaturePacketWithId> ISignatureProvider.GetSignaturesPerRootModule()
        {
            // Unlike the declaration methods, this does not reconnect; it only uses items the
            // monitors have already queued.
            lock (m_InstrumentMonitors)
            {
                var signaturesPerRootmodule = new Dictionary<Tuple<string, string>, SignaturePacketWithId>();

                foreach (var instrumentMon in m_InstrumentMonitors)
                {
                    try
                    {
                        var itemsBaseWithIds = new List<SignatureItemBaseWithId>();
                        s_Log.Info($"Monitor for {instrumentMon.InstrumentName} has {instrumentMon.SignatureItems.Count} signature items");
                        // Dequeuing empties the monitor's queue. Items are not put back, even if
                        // they belong to no current root device or no signature is generated for
                        // them.
                        while (instrumentMon.SignatureItems.TryDequeue(out var itemBaseWithId))
                        {
                            itemsBaseWithIds.Add(itemBaseWithId);
                        }

                        foreach (var rootDevice in instrumentMon.GetAllRootCmDevices())
                        {
                            // iterate by same root modules and generate signature for each root module
                            var itemsInRootModule = itemsBaseWithIds.Where(item => item.RootModuleName.Equals(rootDevice.Name)).ToList();
                            // No signature is produced for a module with no queued items, or when
                            // the monitor has no signature generator; those module's items are
                            // simply dropped.
                            if (!itemsInRootModule.Any() || instrumentMon.SignatureGenerator == null)
                            {
                                continue;
                            }
                            var itemBasesInRootModule = itemsInRootModule.Select(itemBaseWithId => itemBaseWithId.SignatureItemBase).ToList();
                            // The root device's driver id or model number is passed to the
                            // generator together with that module's items.
                            var driverOrModelNo = rootDevice.GetDriverIdOrRootDeviceModelNo();
                            var signatureResult = instrumentMon.SignatureGenerator.Generate(itemBasesInRootModule, driverOrModelNo);
                            // A null result means generation failed for this module. It is logged
                            // and leaves no dictionary entry, while other modules are still tried.
                            if (signatureResult == null)
                            {
                                s_Log.Error("Generating signature for Instrument " + instrumentMon.InstrumentName + " RootModule: " + rootDevice.Name + " failed.");
                            }
                            else
                            {
                                s_Log.Info("Successfully generated signature for Instrument " + instrumentMon.InstrumentName + " RootModule: " + rootDevice.Name + ".");
                                // The key is the pair (instrument name, root device name), and
                                // Tuple compares by value. Two root devices with the same name
                                // make Add throw, which skips the rest of this instrument but
                                // keeps the entries already added.
                                signaturesPerRootmodule.Add(new Tuple<string, string>(instrumentMon.InstrumentName, rootDevice.Name),
                                    new SignaturePacketWithId
                                    {
                                        Signature = signatureResult,
                                        InstrumentName = instrumentMon.InstrumentName,
                                        RootModuleName = rootDevice.Name
                                    }
                                );
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error(ex);
                    }
                }
                return signaturesPerRootmodule;
            }
        }

        [SuppressMessage("Minor Code Smell", "S4487:Unread \"private\" fields should be removed")]
        private static void EnsureInstrumentsConnected(IList<ICmInstrument> instruments)
        {
            s_Log.Debug("EnsureInstrumentsConnected starts");
            try
            {
                // Each instrument connects on its own task, so slow instruments are waited for in
                // parallel. WaitAll ends when all finish or after 120 seconds; a timeout is not
                // reported, and unfinished tasks keep running.
                Task.WaitAll(instruments.Select(instrument => Task.Factory.StartNew(() =>
                {
                    instrument.EnsureInstrumentIsConnected();
                })).ToArray(), TimeSpan.FromSeconds(120));
            }
            catch (AggregateException ae)
            {
                // Returning true marks every inner exception as handled, so connection failures
                // are only logged at debug level and never reach the caller.
                ae.Handle(e =>
                {
                    s_Log.Debug(e);
                    return true;
                });
            }
            s_Log.Debug("EnsureInstrumentsConnected ends");
        }

        /// <summary>
        /// Callers such as CreateMonitors already hold this lock. C# locks are re-entrant for the
        /// same thread, so taking it again here does not block.
        /// </summary>
        private void AddMonitor(ICmInstrument instrument)
        {
            lock (m_InstrumentMonitors)
            {
                var monitor = new InstrumentMonitor(instrument);
                m_InstrumentMonitors.Add(monitor);
                s_Log.Info($"Added a monitor for {instrument.Name}");
            }
        }

        private void RemoveMonitor(string instrumentName)
        {
            lock (m_InstrumentMonitors)
            {
                // SingleOrDefault returns null when no monitor has the name and throws when more
                // than one has it.
                var monitor = m_InstrumentMonitors.SingleOrDefault(m => m.InstrumentName == instrumentName);

                if (monitor == null)
                {
                    return;
                }

                m_InstrumentMonitors.Remove(monitor);
                s_Log.Info($"Removed the monitor for {monitor.InstrumentName}");

                // The monitor is disposed after it has been taken out of the list, so no other
                // locked method can reach a disposed monitor.
                monitor.Dispose();
            }
        }

        private void CreateMonitors(IList<ICmInstrument> instruments)
        {
            lock (m_InstrumentMonitors)
            {
                s_Log.Debug("CreateMonitors enter");
                // With no local instruments, the provider starts with no monitors; a later report
                // directory change can still add them.
                if (instruments == null || instruments.Count == 0)
                {
                    s_Log.Info("No LocalInstruments were detected.");
                    return;
                }
                foreach (var instrument in instruments)
                {
                    AddMonitor(instrument);
                }
                s_Log.Debug("CreateMonitors leave");
            }
        }

        private void RemoveMonitors()
        {
            lock (m_InstrumentMonitors)
            {
                // Each monitor is disposed before the list is cleared, so the list never holds
                // disposed monitors after this returns.
                foreach (var monitor in m_InstrumentMonitors)
                {
                    s_Log.Info($"Removed the monitor for {monitor.InstrumentName}");
                    monitor.Dispose();
                }

                m_InstrumentMonitors.Clear();
            }
        }

        [SuppressMessage("Major Bug", "S1854:Unused assignments should be removed")]
        private void OnInstrumentReportDirectoryChanged(object sender, EventArgs e)
        {
            try
            {
                s_Log.Info("Configuration Changes Detected");
                // The whole reconciliation runs under the lock, so queries never see a
                // half-updated monitor list.
                lock (m_InstrumentMonitors)
                {
                    // A null instrument list leaves the monitors as they are and raises no
                    // ConfigurationChanged.
                    var instruments = m_CmAccess.LocalInstruments;
                    if (instruments == null)
                    {
                        s_Log.Debug("Received no local instruments (yet).");
                        return;
                    }
                    var names = instruments.Select(instrument => instrument.Name).ToList();
                    // These are the names of the current monitors, captured before any removal.
                    // Example: monitors A and B with local instruments B and C means A is removed
                    // and a monitor is added for C.
                    var newInstrumentsNames = m_InstrumentMonitors.Select(monitor => monitor.InstrumentName).ToList();
                    s_Log.Debug("Current instruments:");
                    foreach (string monitorName in newInstrumentsNames)
                    {
                        s_Log.Debug("  " + monitorName);
                        // remove monitors for instruments which are not any more available
                        if (!names.Contains(monitorName))
                        {
                            // The loop walks the copied name list, so removing from
                            // m_InstrumentMonitors does not disturb it.
                            RemoveMonitor(monitorName);
                        }
                    }
                    s_Log.Debug("New instruments:");
                    foreach (string instrumentName in names)
                    {
                        s_Log.Debug("  " + instrumentName);
                        if (!newInstrumentsNames.Contains(instrumentName))
                        {
                            // Single throws if LocalInstruments holds the name twice. The outer
                            // catch then logs it, and ConfigurationChanged is not raised for this
                            // change.
                            var instrument = instruments.Single(inst => inst.Name == instrumentName);
                            AddMonitor(instrument);
                        }
                    }

                    // ensure connection to all instruments (new and existing ones)
                    EnsureInstrumentsConnected(m_InstrumentMonitors.Select(m => m.Instrument).ToList());

                    // The event is raised while the lock is still held. A handler on another
                    // thread that calls back into this provider waits until the handler returns.
                    OnConfigurationChanged(EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                s_Log.Error(ex);
            }
        }

        private void OnConfigurationChanged(EventArgs e)
        {
            // With no subscribers, nothing happens.
            ConfigurationChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the SignatureReady event if any monitor holds a signature item
        /// of discriminator type Info or Error.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSignatureReady(object sender, EventArgs e)
        {
            lock (m_InstrumentMonitors)
            {
                foreach (var monitor in m_InstrumentMonitors)
                {
                    // Any only peeks at the queue and does not dequeue. The event therefore fires
                    // again every second until GetSignaturesPerRootModule drains the items.
                    if (monitor.SignatureItems.Any(sig => sig.SignatureItemBase.Type == Brimerel.Adapt.Signature.Contracts.Signature.SignatureEnum.DiscriminatorType.Info || sig.SignatureItemBase.Type == Brimerel.Adapt.Signature.Contracts.Signature.SignatureEnum.DiscriminatorType.Error))
                    {
                        SignatureReady?.Invoke(sender, e);
                        // At most one SignatureReady is raised per tick, however many monitors
                        // have Info or Error items.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When disposing is false, only the flag is set; all managed cleanup happens on the true
        /// path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                if (disposing)
                {
                    // Handlers are detached before each object is disposed, so timer ticks and
                    // directory events do not reach this instance after that point.
                    m_SignatureReadyTimer.Elapsed -= OnSignatureReady;
                    m_SignatureReadyTimer.Dispose();

                    m_InstrumentReportDirectoryWatcher.DirectoryChanged -= OnInstrumentReportDirectoryChanged;
                    m_InstrumentReportDirectoryWatcher.Dispose();
                    // Monitors are removed last, after the timer and watcher that could change or
                    // read them have been shut down.
                    RemoveMonitors();
                }
                m_DisposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not modify this code. Put cleanup code in "Dispose(bool disposing)" method
            Dispose(disposing: true);
            // No finalizer work is left once Dispose has run.
            System.GC.SuppressFinalize(this);
        }
    }
}
