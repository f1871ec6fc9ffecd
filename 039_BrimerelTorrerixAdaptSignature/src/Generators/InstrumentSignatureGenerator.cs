/*
 * Builds Adapt signature packets for one instrument. Generate loads the instrument template,
 * resolves its tokens, rebuilds the context and the ontology imports through SignatureHelper,
 * attaches the given items as the signature's facets and runs SHACL validation; every failing step
 * logs and returns null instead of throwing. GenerateDeviceSignatures loads the templates of each
 * root module and resolves every packet with an instrument resolver and a device resolver,
 * returning the same dictionary it loaded. Both paths share only the instrument passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Extensions;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Adapt.Signature.Templates;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Generators
{
   /// <summary>
   /// Class that generates an <see cref="InstrumentSignature"/>
   /// </summary>
   internal class InstrumentSignatureGenerator
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="InstrumentSignatureGenerator"/> class.
      /// </summary>
      /// <param name="instrument">The instrument for which to geneate the signature.</param>
      /// <exception cref="ArgumentNullException">thrown when the instrument is null.</exception>
      internal InstrumentSignatureGenerator(ICmInstrument instrument)
      {
         // Rejecting null here is what lets every later log line and resolver use m_Instrument
         // without checks.
         this.m_Instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
      }

      /// <summary>
      /// Generates the <see cref="SignaturePacket"/> of this instrument. List may be replaced or extended.
      /// </summary>
      internal SignaturePacket Generate(IList<SignatureItemBase> signatureItems, string driverIdOrModelNo = "")
      {
         // A null or empty item list ends the call before any template is loaded, logged at debug
         // level only.
         if (signatureItems == null || signatureItems.Any() == false)
         {
            s_Log.Debug("No SignatureItems were set, therefore no SignaturePacket will be generated.");
            return null;
         }

         var signaturePacket = InstrumentTemplateLoader.LoadSignature();
         if (signaturePacket == null)
         {
            s_Log.Error($"Generating {signatureItems.Count} signatures for {this.m_Instrument.Name} failed when loading.");
            return null;
         }

         // A packet without a context cannot be rebuilt below, because Clear is called on it.
         if (signaturePacket.Context == null)
         {
            s_Log.Error($"Generating {signatureItems.Count} signatures for {this.m_Instrument.Name} failed, " +
                        "since there seems to be no context item defined.");
            return null;
         }

         s_Log.Info($"Generating {signatureItems.Count} signatures for {this.m_Instrument.Name}");

         // The instrument resolver is the only token resolver; driverIdOrModelNo defaults to empty
         // and is passed on unchanged.
         var graphResolver = new GeneralGraphTokenResolver(this.m_Instrument, driverIdOrModelNo);
         var resolver = new Resolver(new List<ITokenResolver>
                                        {
                                           graphResolver
                                        });

         // Tokens are resolved in the loaded template first; the context is then discarded and
         // replaced by the generated one.
         resolver.Resolve(signaturePacket);

         // Clear the context so that we can recreate it with the ontology information
         signaturePacket.Context.Clear();

         // Of the returned pair, only the context's Context and the ontology's Imports are used.
         var (context, ontology) = SignatureHelper.GenerateContext(driverIdOrModelNo);
         signaturePacket.Context = context.Context;

         // Update the Ontology in the graph too
         var graphOntology = signaturePacket.Graph.SingleOrDefault(g => g.Type == Constants.SignatureDefinition.owlOntology) as Brimerel.Adapt.Signature.Contracts.Signature.Ontology;
         // The SingleOrDefault above throws if the graph holds more than one owl:Ontology node; no
         // such node, or one that is not an Ontology, gives null and the imports stay as loaded.
         if (graphOntology != null)
         {
            graphOntology.Imports = ontology.Imports;
         }

         // Find the signature
         var signature = signaturePacket.Graph.SingleOrDefault(g => g.Type == Constants.SignatureDefinition.adaptSignature) as Brimerel.Adapt.Signature.Contracts.Signature.Signature;
         // Unlike the ontology, a missing or mistyped adapt:Signature node makes the whole call
         // fail.
         if (signature == null)
         {
            s_Log.Error($"Generating {signatureItems.Count} signatures for {this.m_Instrument.Name} failed because " +
                        $"no {Constants.SignatureDefinition.adaptSignature} could be found.");
            return null;
         }

         // ToList builds a new list, so later changes to the caller's list do not reach the
         // facets; any facets from the template are replaced.
         signature.Facet = signatureItems.ToList();

         // Validation runs last, so it covers the rebuilt context, the imports and the new facets,
         // using the same driverIdOrModelNo.
         if (SignatureHelper.IsShaclValid(signaturePacket, driverIdOrModelNo) == false)
         {
            s_Log.Error($"Generating {signatureItems.Count} signatures for {this.m_Instrument.Name} failed due to validation.");
            return null;
         }

         return signaturePacket;
      }

      internal IDictionary<ICmDevice, IEnumerable<SignaturePacket>> GenerateDeviceSignatures()
      {
         IDictionary<ICmDevice, IEnumerable<SignaturePacket>> deviceTemplates = LoadDeviceTemplates();
         // One instrument resolver with an empty driver ID is shared by the resolvers of all
         // devices.
         var instrumentResolver = new GeneralGraphTokenResolver(this.m_Instrument, string.Empty);

         foreach (var deviceTemplate in deviceTemplates)
         {
            // An exception for one device is logged and the loop moves on; that device's packets
            // stay in the returned dictionary, possibly only partly resolved.
            try
            {
               var deviceResolver = new DeviceTokenResolver(deviceTemplate.Key);
               var resolver = new Resolver(new List<ITokenResolver>
                                              {
                                                 instrumentResolver, deviceResolver
                                              });

               foreach (var signaturePacket in deviceTemplate.Value)
               {
                  resolver.Resolve(signaturePacket);
               }
            }
            catch (Exception ex)
            {
               s_Log.Error(ex);
            }
         }

         return deviceTemplates;
      }

      /// <summary>
      /// Only root modules with at least one template get an entry; ToList runs the loader once, so
      /// Any and Count do not reload.
      /// </summary>
      private IDictionary<ICmDevice, IEnumerable<SignaturePacket>> LoadDeviceTemplates()
      {
         s_Log.Info("Loading Device Templates for Instrument: " + this.m_Instrument.Name);
         var deviceTemplates = new Dictionary<ICmDevice, IEnumerable<SignaturePacket>>();
         foreach (var device in this.m_Instrument.GetAllRootModules())
         {
            s_Log.Info("Loading Templates for Device: " + device.Name);
            var templates = DeviceTemplateLoader.LoadSignatures(device).ToList();
            if (templates.Any() == true)
            {
               s_Log.Info($"{device.Name} has {templates.Count()} Templates");
               // Dictionary.Add throws if the same device is yielded twice by GetAllRootModules.
               deviceTemplates.Add(device, templates);
            }
         }

         return deviceTemplates;
      }

      private readonly ICmInstrument m_Instrument;
      private static readonly ILog s_Log = LogManager.GetLogger(Constants.Logger.Name);
   }
}
