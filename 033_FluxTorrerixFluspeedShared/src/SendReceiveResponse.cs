/*
 * Envelope for a reply. Code gives the outcome, Description the text, and Response the payload
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "SendReceiveResponse")]
    public class SendReceiveResponse
    {
        /// <summary>
        /// Starts at 1, so a default Code of 0 is none of these values.
        /// </summary>
        public enum ResponseCode
        {
            Success = 1,
            Failure = 2,
            UnknownRequest = 3
        }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public ResponseCode Code { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String Response { get; set; }
    }
}
