// Stand-in for the Flux Rheos pump SDK (Flux.Rheos.Driver): the pump type and the connection
// type that the Fluspeed driver and its configuration dialog exchange (written from their callers).
using System.Runtime.Serialization;

namespace Flux.Rheos.Driver
{
    public enum PumpTypeCode
    {
        UHPLC = 1
    }

    public enum CommTypeCode
    {
        Serial = 1
    }

    /// <summary>
    /// The kind of pump; a data contract, so it travels inside HardwareCapabilities.
    /// </summary>
    [DataContract(Namespace = "Flux.Rheos.Driver", Name = "PumpType")]
    public class PumpType
    {
        public PumpType(PumpTypeCode code)
        {
            Code = code;
        }

        [DataMember]
        public PumpTypeCode Code { get; private set; }

        public override string ToString()
        {
            return Code.ToString();
        }
    }

    /// <summary>
    /// How the pump is connected; a data contract, so it travels inside a connection description.
    /// </summary>
    [DataContract(Namespace = "Flux.Rheos.Driver", Name = "CommType")]
    public class CommType
    {
        public CommType(CommTypeCode code)
        {
            Code = code;
        }

        [DataMember]
        public CommTypeCode Code { get; private set; }

        public override string ToString()
        {
            return Code.ToString();
        }
    }
}
