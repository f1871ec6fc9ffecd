/*
 * Serializable record for one input port: its index, an enabled flag and a name.
 */
using System;
using System.Runtime.Serialization;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "InputPort")]
    public class InputPort
    {
        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public String Name { get; set; }
    }
}
