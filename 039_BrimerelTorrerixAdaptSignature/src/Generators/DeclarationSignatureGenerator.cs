/*
 * Builds declaration signatures for a single instrument, one for each of its root modules. Both
 * generating methods get the root modules from GetAllRootModules and run a
 * DeviceDeclarationGenerator on each one. Modules that yield no declaration or no device ids are
 * logged and skipped. The first method returns the raw signature packets. The second wraps each
 * signature together with the instrument and module names, the first device entry id and the
 * driver id or model number. The only state is the instrument passed to the constructor, so the
 * two methods can be called in any order.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using Brimerel.Torrerix.Adapt.Signature.Models;
using log4net;
using System.Linq;

namespace Brimerel.Torrerix.Adapt.Signature.Generators
{
    internal class DeclarationSignatureGenerator
    {
        private static readonly ILog s_Log
            = LogManager.GetLogger("Adapt.Signature");

        private readonly ICmInstrument m_Instrument;

        internal DeclarationSignatureGenerator(ICmInstrument instrument)
        {
            // A null instrument is rejected here, so the null-conditional in GetAllRootModules
            // only matters if the instrument's own root module list is null.
            m_Instrument = instrument ?? throw new System.ArgumentNullException(nameof(instrument));
        }

        internal IList<SignaturePacketWithId> GenerateDeclarationSignaturesSeparatedByRootModules()
        {
            IList<SignaturePacketWithId> rootModuleDeclarats = new List<SignaturePacketWithId>();
            var rootmodules = GetAllRootModules();
            foreach (var rootModule in rootmodules)
            {
                s_Log.Info("Generating Declaration for instrument: " + m_Instrument.Name + " module: " + rootModule.Name);
                var rootDeclarationGenerator = new DeviceDeclarationGenerator(rootModule, m_Instrument);
                // Generate returns a three-part tuple. The driver id or model number in the third
                // part is not needed for bare packets, so it is discarded here.
                var (rootdeclaration, deviceIdLists, _) = rootDeclarationGenerator.Generate(m_Instrument);

                // A module counts as having a declaration only if a packet was produced and at
                // least one device id came back; otherwise nothing is added for it.
                if (rootdeclaration == null || !deviceIdLists.Any())
                {
                    s_Log.Debug("Generated no Declaration for instrument: " + m_Instrument.Name + " module: " + rootModule.Name + ".");
                    continue;
                }

                rootModuleDeclarats.Add(rootdeclaration);
            }
            return rootModuleDeclarats;
        }

        internal IList<DeclarationSignatureContainer> GenerateDeclarationSignaturesPerRootModuleWithModuleName()
        {
            var containers = new List<DeclarationSignatureContainer>();
            var rootmodules = GetAllRootModules();
            foreach (var rootModule in rootmodules)
            {
                s_Log.Info("Generating Declaration for instrument: " + m_Instrument.Name + " module: " + rootModule.Name);
                var rootDeclarationGenerator = new DeviceDeclarationGenerator(rootModule, m_Instrument);
                var (rootdeclaration, deviceIdLists, driverIdOrModelNo) = rootDeclarationGenerator.Generate(m_Instrument);

                // This is the same skip rule as in the packet-only method: no packet or an empty
                // device id list means no container for this module.
                if (rootdeclaration == null || !deviceIdLists.ToList().Any())
                {
                    s_Log.Debug("Generated no Declaration for instrument: " + m_Instrument.Name + " module: " + rootModule.Name + ".");
                    continue;
                }

                // The check above guarantees at least one device id, so First always has an
                // element. Only the first entry's Id identifies the module in the container.
                var firstRootModuleEntryId = deviceIdLists.First().Id;
                // DeviceKey is always left empty in these containers. Only instrument name, module
                // name, entry id, signature and driver id or model number carry data.
                containers.Add(new DeclarationSignatureContainer()
                {
                    InstrumentName = m_Instrument.Name,
                    RootModuleName = rootModule.Name,
                    DeviceKey = string.Empty,
                    SignatureEntryRootModuleId = firstRootModuleEntryId,
                    Signature = rootdeclaration.Signature,
                    DriverIdOrModelNo = driverIdOrModelNo
                });
            }
            return containers;
        }

        private IList<ICmDevice> GetAllRootModules()
        {
            // A null instrument or a null module list becomes an empty list, so both callers loop
            // zero times and return an empty result instead of throwing.
            return m_Instrument?.GetAllRootModules()?.ToList() ?? new List<ICmDevice>();
        }
    }
}
