/*
 * Links one signature packet to the instrument and root module names it was generated for.
 */
using Brimerel.Adapt.Signature.Contracts.Signature;

namespace Brimerel.Torrerix.Adapt.Signature.Models
{
    internal class SignaturePacketWithId
    {
        public string InstrumentName { get; set; }

        public string RootModuleName { get; set; }

        internal SignaturePacket Signature { get; set; }
    }
}
