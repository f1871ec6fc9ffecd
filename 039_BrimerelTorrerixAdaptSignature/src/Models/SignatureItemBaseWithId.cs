/*
 * Links one signature item to the instrument and root module it was recorded for, so items can be
 * grouped per module.
 */
using Brimerel.Adapt.Signature.Contracts.Signature;

namespace Brimerel.Torrerix.Adapt.Signature.Models
{
    internal class SignatureItemBaseWithId
    {
        internal SignatureItemBase SignatureItemBase { get; set; }

        internal string InstrumentName { get; set; }

        internal string RootModuleName { get; set; }
    }
}
