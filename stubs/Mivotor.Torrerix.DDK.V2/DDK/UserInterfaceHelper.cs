// Stand-in for the DDK V2 user-interface helper of a value type: the choices a combo box offers for a
// value of the type (its value names, else the whole numbers of its range), and the extras of symbol
// values the editor pages use (a free-standing value of a property, checking a text without writing it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client
{
    public class UserInterfaceHelper
    {
        private const int MaxChoices = 1000;
        private readonly IType m_Type;

        public UserInterfaceHelper(IType type)
        {
            m_Type = type;
        }

        /// <summary>The value names of the type; a whole-number type without names gives the numbers of its range.</summary>
        public IEnumerable<string> GetChoiceList(FormatInfo format)
        {
            ITypeNumeric numeric = m_Type as ITypeNumeric;
            if (numeric != null)
            {
                if (numeric.DiscreteValues.Count > 0)
                    return numeric.DiscreteValues.Select(v => v.Key).ToList();
                if (numeric.Digits == 0 && numeric.Maximum - numeric.Minimum < MaxChoices)
                    return Enumerable.Range((int)numeric.Minimum, (int)(numeric.Maximum - numeric.Minimum) + 1).Select(i => i.ToString(format.Culture)).ToList();
                return new string[0];
            }
            ITypeString text = m_Type as ITypeString;
            return text == null ? new string[0] : text.DiscreteValues.Select(v => v.Key).ToList();
        }
    }

    public static class SymbolValueExtensions
    {
        /// <summary>A value of the property that belongs to no step (checked against the property's range).</summary>
        public static ISymbolValue CreateSymbolValue(this INumericProperty property, bool allowNullValue)
        {
            var coType = ((Implementation.TypeNumeric)property.DataType).CoType;
            return new Implementation.NumericSymbolValue(new Mivotor.Torrerix.Common.Symbols.Implementation.NumericPropertySymbolValue(coType, allowNullValue), property);
        }

        /// <summary>Whether the text is a value name or a number inside the value's range; writes nothing.</summary>
        public static ParseResult ValidateValue(this ISymbolValue symbolValue, string text)
        {
            INumericProperty property = symbolValue.Symbol as INumericProperty;
            if (property == null)
                return new ParseResult(null);
            double? value;
            return property.DataType.TryParse(text, out value, null, true);
        }
    }
}
