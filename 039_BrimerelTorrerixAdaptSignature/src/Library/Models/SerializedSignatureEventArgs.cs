/*
 * Event data carrying a list of serialized signatures, each with its instrument and module.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Torrerix.Adapt.Signature.Library.Models
{
    public class SerializedSignatureEventArgs : EventArgs
    {
        public List<SerializedSignatureWithId> SerializedSignaturePacketsWithId { get; set; }
    }
}
