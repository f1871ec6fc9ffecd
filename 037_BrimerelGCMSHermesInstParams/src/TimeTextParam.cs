/*
 * Keeps a time of day as four characters in 24-hour HHmm form inside a fixed text parameter and
 * exposes it as a DateTime, so only the hour and minute survive a round trip.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public abstract class TimeTextParam : FixedTextParam
    {
        private const byte Size = 4;

        public TimeTextParam(GroupID groupID, ParamID paramID)
            : base(groupID, paramID, TimeTextParam.Size)
        {
        }

        public new DateTime Value
        {
            get
            {
                DateTime result = DateTime.MinValue;

                // When the text holds no date, TryParseExact uses the current date, so "0930"
                // gives today at 09:30. Text such as "2460" fails and yields DateTime.MinValue
                // with a trace line.
                if (!HasValue || (base.Value.Length != TimeTextParam.Size) || 
                    !DateTime.TryParseExact(base.Value, "HHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                    Trace.WriteLine("TimeParam: Time text is not valid.");

                return result;
            }

            set
            {
                base.Value = value.ToString("HHmm", CultureInfo.InvariantCulture);
            }
        }
    }
}
