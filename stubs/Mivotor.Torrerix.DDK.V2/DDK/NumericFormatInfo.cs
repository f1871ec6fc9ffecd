// Stand-in for the DDK V2 number formatting of numeric types: how ITypeNumeric.ToString writes a value.
using System.Globalization;

namespace Mivotor.Torrerix.DDK.V2.Symbols
{
    public class NumericFormatInfo : FormatInfo
    {
        /// <summary>The type's digits, the current culture.</summary>
        public static new readonly NumericFormatInfo DefaultFormat = new NumericFormatInfo(CultureInfo.CurrentCulture, null);

        public NumericFormatInfo() : this(CultureInfo.CurrentCulture, null) { }

        public NumericFormatInfo(CultureInfo culture, int? digits)
        {
            Culture = culture;
            Digits = digits;
        }

        /// <summary>Digits after the decimal point; null for the type's own.</summary>
        public int? Digits { get; private set; }
        /// <summary>Whether the type's unit follows the number.</summary>
        public bool UseUnits { get; set; }
    }
}
