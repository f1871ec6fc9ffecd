/*
 * Holds firmware version text in an eight-byte fixed text field and converts it explicitly to
 * System.Version. Text that Version cannot parse is traced and replaced by 1.0.0.
 */
using System;
using System.Diagnostics;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public abstract class FirmwareVersionParam : FixedTextParam
    {
        private const byte Size = 8;

        public FirmwareVersionParam(GroupID groupID, ParamID paramID)
            : base(groupID, paramID, FirmwareVersionParam.Size)
        {
        }

        public FirmwareVersionParam(Location location, GroupID frontGroupID, ParamID paramID)
            : base(location, frontGroupID, paramID, FirmwareVersionParam.Size)
        {
        }

        public static explicit operator Version(FirmwareVersionParam value)
        {
            try
            {
                // Version needs two to four numeric parts separated by dots, so "2.15" parses
                // while "2" or an empty field falls back.
                return new Version(value.Value);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("FirmwareVersionParam: Invalid version format - " + ex.Message);
                return new Version(1, 0, 0);
            }
        }
    }
}
