/*
 * Publishes two kinds of signature. Per-root-module signatures are published on an hourly-based
 * timer and whenever the provider raises `SignatureReady`. Declaration signatures are published
 * once at start-up and again on every `ConfigurationChanged`, but only for root modules whose
 * declaration differs from the last one published for that module. Both kinds go to disk through
 * `SignaturePublisher`, which writes only when local publishing is enabled. They also go to the
 * subscribers of `AdaptSignature` as JSON keyed by instrument and root module. It also answers
 * on-demand declaration requests for given instrument and root-module pairs. `Dispose` stops the
 * timer and unsubscribes from both provider events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brimerel.Adapt.Signature.Contracts;
using Brimerel.Adapt.Signature.Contracts.SerializationHelper;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Adapt.Util;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;
using Brimerel.Torrerix.Adapt.Signature.Models;
using log4net;

namespace Brimerel.Torrerix.Adapt.Signature.SignatureProvider
{
    internal class SignatureManager : ISignatureManager, IDisposable
    {
        #region Constant & Fields

        /// <summary>
        /// Milliseconds in one hour. The configured hour count is multiplied by it.
        /// </summary>
        private const int IntervalMilliSeconds = 3600000; //3600000
        private readonly ISignaturePublisher m_SignaturePublisher;
        private readonly Brimerel.Torrerix.Adapt.Signature.Models.ISignatureProvider m_SignatureProvider;
        private readonly Timer m_PublishTimer;
       
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
        private bool m_DisposedValue;
        // Cache declaration signature packet to avoid publishing duplicate empty declarations
        private SignaturePacket m_CachedDeclarationSignaturePacket = new SignaturePacket() { Context = new List<object>(), Graph = new List<ISignatureContent>() };
        /// <summary>
        /// Last declaration accepted per (instrument, root module) key. It is also the lock object
        /// that serialises declaration publishing.
        /// </summary>
        private readonly Dictionary<Tuple<string, string>, SignaturePacket> m_CachedDeclarationPerRootModule = new Dictionary<Tuple<string, string>, SignaturePacket>();
        private readonly AdaptSignature m_AdaptSignature;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        internal SignatureManager(Brimerel.Torrerix.Adapt.Signature.Models.ISignatureProvider signatureProvider, AdaptSignature adaptSignature)
        {
            m_SignatureProvider = signatureProvider;
            m_AdaptSignature = adaptSignature;
            m_SignaturePublisher = new SignaturePublisher(m_SignatureProvider.ServiceConfiguration.PublishLocally);
            m_PublishTimer = new Timer();
            // For example, a configured interval of 2 gives 7,200,000 ms, and the log shows 120
            // minutes. `System.Timers.Timer` raises `Elapsed` on a thread-pool thread, and
            // `AutoReset` makes it repeat.
            m_PublishTimer.Interval = (m_SignatureProvider.ServiceConfiguration.HourlyPublishInterval * IntervalMilliSeconds); //3600000
            s_Log.Info(string.Format("Publishing signature every {0} minutes", (m_PublishTimer.Interval / 60000))); //60000=1min
            m_PublishTimer.Elapsed += OnPublishTimerEvent;
            m_PublishTimer.AutoReset = true;
            m_PublishTimer.Enabled = true;

            m_SignatureProvider.SignatureReady += OnSignatureReady;
            m_SignatureProvider.ConfigurationChanged += OnConfigurationChanged;
           
            // The first declaration publish runs in the background, so the constructor does not
            // wait for the provider. It can overlap a `ConfigurationChanged` publish, and the lock
            // in `PublishDeclarationSignature` covers that case.
            System.Threading.Tasks.Task.Run(() => PublishDeclarationSignature());
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Builds one reply per request, in request order. A failure anywhere fails the whole
        /// batch: the method returns false, sets the reply list to null, and puts the exception
        /// message in `error`.
        /// </summary>
        bool ISignatureManager.TryGetDeclarationSignaturePerRootModule(IList<Library.Models.DeclarationSignatureRootModuleRequest> declarationSignatureRequests, out IList<Library.Models.DeclarationSignatureRootModuleReply> serializedDeclarationPerRootModule, out string error)
        {
            error = null;
            try
            {
                serializedDeclarationPerRootModule = new List<Library.Models.DeclarationSignatureRootModuleReply>();

                foreach (var declarationRequest in declarationSignatureRequests)
                {
                    Library.Models.DeclarationSignatureRootModuleReply declarationReply;
                    var deviceDeclaration = GetDeclarationSignaturesOf(declarationRequest);
                    if (deviceDeclaration != null)
                    {
                        // `DeviceKey` was set to the request's `RequestId` by
                        // `GetDeclarationSignaturesOf`, so this reply carries the caller's id.
                        declarationReply = new Library.Models.DeclarationSignatureRootModuleReply()
                        {
                            RequestId = deviceDeclaration.DeviceKey,
                            InstrumentName = deviceDeclaration.InstrumentName,
                            RootModuleName = deviceDeclaration.RootModuleName,
                            Signature = new JsonHelper().SearializeJson(deviceDeclaration.Signature, Formatting.Indented)
                        };
                    }

                    else
                    {
                        // Device does not exist in the instrument but must respond with a affirmative status message
                        declarationReply = new Library.Models.DeclarationSignatureRootModuleReply()
                        {
                            RequestId = declarationRequest.RequestId,
                            InstrumentName = declarationRequest.InstrumentName,
                            RootModuleName = declarationRequest.RootModuleName,
                            Signature = null
                        };
                    }
                    serializedDeclarationPerRootModule.Add(declarationReply);
                }
                return true;
            }
            catch (Exception ex)
            {
                s_Log.Error(ex);
                error = ex.Message;
                serializedDeclarationPerRootModule = null;
                return false;
            }
        }
        #endregion

        #region private methods

        private void PublishSignaturesPerRootModule()
        {
            s_Log.Info("Requesting Signatures");
            var signaturePacketsWithId = GetSignaturesPacketsPerRootModule();
            // An empty result from the provider publishes nothing, to disk or to subscribers.
            if (signaturePacketsWithId == null || !signaturePacketsWithId.Any())
            {
                return;
            }
            var serializedSignatures = GetSerializedSignatures(signaturePacketsWithId);
            m_SignaturePublisher.PublishSignaturesToDisk(serializedSignatures);
            var serializedSignaturesWithId = new List<SerializedSignatureWithId>();
            foreach (var serializedSignature in signaturePacketsWithId)
            {
                var model = new SerializedSignatureWithId()
                {
                    InstrumentName = serializedSignature.Value.InstrumentName,
                    RootModuleName = serializedSignature.Value.RootModuleName,
                    Signature = new JsonHelper().SearializeJson(serializedSignature.Value.Signature, Formatting.Indented)
                };
                serializedSignaturesWithId.Add(model);
            }

            m_SignaturePublisher.PublishSignaturePackets(serializedSignaturesWithId, m_AdaptSignature);
        }

        /// <summary>
        /// Publish declaration signatures.
        /// </summary>
        private void PublishDeclarationSignature()
        {
            s_Log.Info("Requesting Declaration Signature");
            // The comparison state is built per root module: an unchanged module is dropped, and a
            // changed one is published and becomes that module's new cache entry.
            var signaturePacketsWithId = GetDeclarationSignaturesOfInstrumentPerRootModule();

            //Remove signaturePacket if nothing changed.
            var signaturePacketList = new List<SignaturePacketWithId>();
            // Each root module's packet is compared with the last packet accepted for that same
            // root module.
            lock (m_CachedDeclarationPerRootModule)
            foreach (var signaturePacketWithId in signaturePacketsWithId)
            {
                var key = Tuple.Create(signaturePacketWithId.InstrumentName, signaturePacketWithId.RootModuleName);
                // With no cached entry, an empty packet is used, so a module's first non-empty
                // declaration always counts as new.
                m_CachedDeclarationSignaturePacket = m_CachedDeclarationPerRootModule.TryGetValue(key, out var cached) ? cached : new SignaturePacket() { Context = new List<object>(), Graph = new List<ISignatureContent>() };
                if (IsNewDeclaration(signaturePacketWithId.Signature))
                {
                    signaturePacketList.Add(signaturePacketWithId);
                }
                // Written back even when unchanged, because `IsNewDeclaration` replaces the
                // working slot only when the declaration is new.
                m_CachedDeclarationPerRootModule[key] = m_CachedDeclarationSignaturePacket;
            }
            if (!signaturePacketList.Any())  // Nothing changed.
                return;

            // Publish Declaration to Disk
            var serializedSignatures = new JsonHelper()
                .SearializeJson(signaturePacketList.Select(declaration => declaration.Signature).ToList(), Formatting.Indented);
            m_SignaturePublisher.PublishDeclarationToDisk(serializedSignatures);

            // publish Declaration to subscribers
            var serializedSignaturesWithId = new List<SerializedSignatureWithId>();
            foreach (var signaturePacketWithId in signaturePacketList)
            {
                var model = new SerializedSignatureWithId()
                {
                    Signature = new JsonHelper().SearializeJson(signaturePacketWithId.Signature, Formatting.Indented),
                    InstrumentName = signaturePacketWithId.InstrumentName,
                    RootModuleName = signaturePacketWithId.RootModuleName
                };
                serializedSignaturesWithId.Add(model);
            }

            m_SignaturePublisher.PublishSignaturePackets(serializedSignaturesWithId, m_AdaptSignature);
        }

        private IDictionary<Tuple<string, string>, SignaturePacketWithId> GetSignaturesPacketsPerRootModule()
        {
            var signaturesPerRootModule = m_SignatureProvider.GetSignaturesPerRootModule();
            s_Log.Info(string.Format("Received {0} signature items", signaturesPerRootModule.Count));
            return signaturesPerRootModule;
        }

        private static IDictionary<Tuple<string, string>, string> GetSerializedSignatures(IDictionary<Tuple<string, string>, SignaturePacketWithId> signaturePacketsWithId)
        {
            // Keeps only the `SignaturePacket` of each entry, so the disk JSON leaves out the
            // instrument and root-module names, which stay in the key.
            return GetSerializedSignatures(signaturePacketsWithId.ToDictionary(signaturePacket => signaturePacket.Key, signaturePacket => signaturePacket.Value.Signature));
        }

        private static IDictionary<Tuple<string, string>, string> GetSerializedSignatures(IDictionary<Tuple<string, string>, SignaturePacket> signaturePackets)
        {
            s_Log.Info(string.Format("Received {0} signature items", signaturePackets.Count));
            var serializedSignatures = new Dictionary<Tuple<string, string>, string>();
            foreach (var instrumentSignature in signaturePackets)
            {
                try
                {
                    var serializedSignature = new JsonHelper()
                        .SearializeJson(instrumentSignature.Value, Formatting.Indented);
                    // A packet whose serialisation throws is logged and left out, so the result
                    // can hold fewer entries than the input.
                    serializedSignatures.Add(instrumentSignature.Key, serializedSignature);
                }
                catch (Exception exception)
                {
                    s_Log.Error(exception);
                }
            }

            s_Log.Info(string.Format("Successfully serialized {0} signatures", serializedSignatures.Count));
            return serializedSignatures;
        }

        private DeclarationSignatureContainer GetDeclarationSignaturesOf(DeclarationSignatureRootModuleRequest declarationRequest)
        {
            // Matches on root-module name with ordinal, case-sensitive comparison and returns the
            // first match. The match's `DeviceKey` is overwritten with the request id.
            var deviceDeclarations = m_SignatureProvider.GetRootModuleDeclarations(declarationRequest.InstrumentName);
            foreach (var deviceDeclaration in deviceDeclarations)
            {
                if (string.Equals(deviceDeclaration.RootModuleName, declarationRequest.RootModuleName))
                {
                    deviceDeclaration.DeviceKey = declarationRequest.RequestId;
                    return deviceDeclaration;
                }
            }
             
            return null;
        }

        private IEnumerable<SignaturePacketWithId> GetDeclarationSignaturesOfInstrumentPerRootModule()
        {
            var declarationSignaturePackets = m_SignatureProvider.GetDeclarationsPerRootModule().ToList();
            return !declarationSignaturePackets.Any()
                ? Enumerable.Empty<SignaturePacketWithId>()
                : declarationSignaturePackets;
        }

        private bool IsNewDeclaration(SignaturePacket declarationSignature)
        {
            // A null packet or an empty graph is never published, and it leaves the cache
            // untouched.
            if (declarationSignature is null || !declarationSignature.Graph.Any())
            {
                s_Log.Debug("Empty declaration generated, but not published.");
                return false;
            }

            var isNewDeclaration = true;
            var newSignatures = declarationSignature.Graph?.OfType<Brimerel.Adapt.Signature.Contracts.Signature.Signature>()?.ToList();
            var oldSignatures = m_CachedDeclarationSignaturePacket?.Graph?.OfType<Brimerel.Adapt.Signature.Contracts.Signature.Signature>()?.ToList();
            // Only items of type `Signature` in the graph are compared. If the counts differ, the
            // declaration stays new.
            if (newSignatures?.Count == oldSignatures?.Count)
            {
                for (var graphItems = 0; graphItems < newSignatures.Count; graphItems++)
                {
                    var newSig = newSignatures != null ? newSignatures.ElementAt(graphItems) : null;
                    var oldSig = oldSignatures != null ? oldSignatures.ElementAt(graphItems) : null;
                    // Items are compared pairwise by position. The declaration is unchanged only
                    // if every pair matches, and the first mismatch marks it new.
                    if (IsSameSignature(newSig, oldSig))
                    {
                        isNewDeclaration = false;
                        continue;
                    }
                    isNewDeclaration = true;
                    break;
                }
            }
            
            if (isNewDeclaration)
            {
                // A JSON round-trip gives the cache its own copy of the declaration, rather than a
                // reference to the provider's object.
                var serializer = new JsonHelper();
                var json = serializer.SearializeJson(declarationSignature, Formatting.None);
                m_CachedDeclarationSignaturePacket = serializer.Deserialize<SignaturePacket>(json);
            }

            s_Log.Info($"Generated Declaration Signature is New: '{isNewDeclaration}'");
            return isNewDeclaration;
        }

        private static bool IsSameSignature(Brimerel.Adapt.Signature.Contracts.Signature.Signature oldSignature, Brimerel.Adapt.Signature.Contracts.Signature.Signature newSignature)
        {
            // `prefLabel` and `Provider` are compared first, as a cheap check. After that, each
            // side must have exactly one `DeclarationSignatureItem` facet. Its `DeclarationOf`
            // values are compared as compact JSON, ignoring case. Zero or several such facets
            // throw, which is caught and treated as different.
            if (oldSignature.prefLabel != newSignature.prefLabel || oldSignature.Provider != newSignature.Provider) return false;
            try
            {
                var jsonHelper = new JsonHelper();
                var oldDeviceDeclaration = jsonHelper.SearializeJson(oldSignature.Facet
                    .OfType<DeclarationSignatureItem>().Single().DeclarationOf, Formatting.None);
                var newDeviceDeclaration = jsonHelper.SearializeJson(newSignature.Facet
                    .OfType<DeclarationSignatureItem>().Single().DeclarationOf, Formatting.None);
                return String.Equals(oldDeviceDeclaration, newDeviceDeclaration,
                    StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        #endregion

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            PublishDeclarationSignature();
        }

        private void OnPublishTimerEvent(object sender, ElapsedEventArgs e)
        {
            s_Log.Info(string.Format("{0} minutes elapsed, Ready to publish signature", (m_PublishTimer.Interval / 60000)));
            PublishSignaturesPerRootModule();
        }

        private void OnSignatureReady(object sender, EventArgs e)
        {
            PublishSignaturesPerRootModule();
        }

        #region Dispose Methods

        public void Dispose()
        {
            if (!m_DisposedValue)
            {
                // The flag is set first, so a second call does nothing. Unsubscribing from the
                // provider stops further publishes through these events.
                m_DisposedValue = true;
                m_PublishTimer.Elapsed -= OnPublishTimerEvent;
                m_PublishTimer.Dispose();
                m_SignatureProvider.SignatureReady -= OnSignatureReady;
                m_SignatureProvider.ConfigurationChanged -= OnConfigurationChanged;
            }
        }
        #endregion
    }
}
