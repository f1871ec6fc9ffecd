/*
 * Plain data holder that groups an instrument name, root module name, device key, root module id,
 * a SignaturePacket and a driver id or model number, with no logic of its own.
 */
using Brimerel.Adapt.Signature.Contracts.Signature;

namespace Brimerel.Torrerix.Adapt.Signature.Models
{
    internal class DeclarationSignatureContainer
    {
        internal string InstrumentName { get; set; }
        internal string RootModuleName { get; set; }
        internal string DeviceKey { get; set; }

        internal string SignatureEntryRootModuleId { get; set; }

        internal SignaturePacket Signature { get; set; }

        internal string DriverIdOrModelNo { get; set; }
    }
}
