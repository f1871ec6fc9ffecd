using System;
using System.Globalization;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class TagUtils
    {
        /// <summary>A date as a tag stores it, "yyyy-MM-dd" (read back by GetDate).</summary>
        public static string GetTagDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>A time as a tag stores it, "HH:mm:ss" (read back by GetTime).</summary>
        public static string GetTagTime(DateTime time)
        {
            return time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
