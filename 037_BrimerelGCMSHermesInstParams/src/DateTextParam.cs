/*
 * Keeps a date as eight characters in MMddyyyy form inside a fixed text parameter and exposes it
 * as a DateTime. The getter returns DateTime.MinValue and writes a trace line when no value is
 * set, the text is not exactly eight characters, or parsing fails.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public abstract class DateTextParam : FixedTextParam
    {
        private const byte Size = 8;

        public DateTextParam(GroupID groupID, ParamID paramID)
            : base(groupID, paramID, DateTextParam.Size)
        {
        }

        public static implicit operator DateTime(DateTextParam value)
        {
            return value.Value;
        }

        public new DateTime Value
        {
            get
            {
                DateTime result = DateTime.MinValue;

                if (!HasValue || (base.Value.Length != DateTextParam.Size) ||
                    !DateTime.TryParseExact(base.Value, "MMddyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                    Trace.WriteLine("DateParam: Date text is not valid.");

                return result;
            }

            set
            {
                // Using the invariant culture with this pattern always produces exactly eight
                // ASCII characters, which fill the field.
                base.Value = value.ToString("MMddyyyy", CultureInfo.InvariantCulture);
            }
        }
    }
}
