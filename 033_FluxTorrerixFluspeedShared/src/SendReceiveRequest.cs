/*
 * Envelope for a request. Code picks the operation, Request carries its payload as a string, and
 * Version and Emulated travel with it.
 */
using System;
using System.Runtime.Serialization;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "SendReceiveRequest")]
    public class SendReceiveRequest
    {
        /// <summary>
        /// Numbering starts at 1, so an unset Code (0) matches neither member.
        /// </summary>
        public enum RequestCode
        {
            EnumerateDevices = 1,
            GetHardwareCapabilities = 2
        }

        [DataMember]
        public bool Emulated { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public RequestCode Code { get; set; }

        [DataMember]
        public String Request { get; set; }
    }
}
