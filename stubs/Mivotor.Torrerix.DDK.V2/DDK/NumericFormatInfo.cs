// Stand-in for the DDK V2 number formatting of numeric types: how ITypeNumeric.ToString writes a value.
using System.Globalization;

namespace Mivotor.Torrerix.DDK.V2.Symbols
{
    public class NumericFormatInfo
    {
        /// <summary>The type's digits, the current culture.</summary>
        public static readonly NumericFormatInfo DefaultFormat = new NumericFormatInfo(CultureInfo.CurrentCulture, null);

        public NumericFormatInfo(CultureInfo culture, int? digits)
        {
            Culture = culture;
            Digits = digits;
        }

        public CultureInfo Culture { get; private set; }
        /// <summary>Digits after the decimal point; null for the type's own.</summary>
        public int? Digits { get; private set; }
    }
}
