/*
 * Converts method times and ranges between the DDK Symbols types and the host Common.DataTypes
 * types by going through minutes. Each time is read as Minutes and rebuilt with FromMinutes, so a
 * DDK time of 2.5 minutes becomes the host time FromMinutes(2.5). Ranges convert From and To
 * separately and build a new range from the results.
 */
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    internal static class TypeConversionHelper
    {
        public static Torrerix.Common.DataTypes.MethodTime GetHostMethodTime(Symbols.MethodTime ddkMethodTime)
        {
            return Torrerix.Common.DataTypes.MethodTime.FromMinutes(ddkMethodTime.Minutes);
        }

        public static Symbols.MethodTime GetDdkMethodTime(Torrerix.Common.DataTypes.MethodTime hostMethodTime)
        {
            return Symbols.MethodTime.FromMinutes(hostMethodTime.Minutes);
        }
        
        public static Torrerix.Common.DataTypes.MethodTimeRange GetHostMethodTimeRange(MethodTimeRange ddkMethodTimeRange)
        {
            // DataAcquisition.CreateChannelDescription uses this to pass its time range to the
            // host.
            var from = GetHostMethodTime(ddkMethodTimeRange.From);
            var to = GetHostMethodTime(ddkMethodTimeRange.To);
            return new Torrerix.Common.DataTypes.MethodTimeRange(from, to);
        }

        public static MethodTimeRange GetDdkMethodTimeRange(Torrerix.Common.DataTypes.MethodTimeRange hostMethodTimeRange)
        {
            var from = GetDdkMethodTime(hostMethodTimeRange.From);
            var to = GetDdkMethodTime(hostMethodTimeRange.To);
            return new MethodTimeRange(from, to);
        }
    }
}
