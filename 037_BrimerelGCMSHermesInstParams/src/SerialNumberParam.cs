/*
 * A fixed text parameter twelve bytes long for serial number text, offering the same group and
 * location constructors as its base.
 */
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public abstract class SerialNumberParam : FixedTextParam
    {
        private const byte Size = 12;

        public SerialNumberParam(GroupID groupID, ParamID paramID)
            : base(groupID, paramID, SerialNumberParam.Size)
        {
        }

        public SerialNumberParam(Location location, GroupID frontGroupID, ParamID paramID)
            : base(location, frontGroupID, paramID, SerialNumberParam.Size)
        {
        }
    }
}
