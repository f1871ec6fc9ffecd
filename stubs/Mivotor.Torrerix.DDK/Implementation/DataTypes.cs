// Stand-in for the Torrerix DDK (V1): the data types of properties and parameters. They parse and
// check the values the server writes and format values for the symbol table.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public abstract partial class DataTypeBase : IDataType
    {
        public string Unit { get; set; }

        /// <summary>Type, range and named values as the symbol table shows them.</summary>
        public abstract string Describe();

        protected string UnitSuffix
        {
            get { return string.IsNullOrEmpty(Unit) ? "" : " " + Unit; }
        }
    }

    public partial class TypeInt : DataTypeBase, ITypeInt
    {
        private readonly List<KeyValuePair<string, int>> m_namedValues = new List<KeyValuePair<string, int>>();

        public TypeInt(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public int? Minimum { get; set; }
        public int? Maximum { get; set; }

        public IList<KeyValuePair<string, int>> NamedValues
        {
            get { return m_namedValues; }
        }

        public void AddNamedValue(string name, int value)
        {
            m_namedValues.Add(new KeyValuePair<string, int>(name, value));
        }

        /// <summary>Reads a number or one of the named values and checks the range.</summary>
        public bool TryParse(string text, out int value, out string error)
        {
            error = null;
            text = text.Trim();
            KeyValuePair<string, int> named = m_namedValues.FirstOrDefault(
                nv => nv.Key.Length > 0 && string.Equals(nv.Key, text, StringComparison.OrdinalIgnoreCase));
            if (named.Key != null)
            {
                value = named.Value;
            }
            else if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                error = "'" + text + "' is not an integer" + NamesHint();
                return false;
            }
            if ((Minimum.HasValue && value < Minimum.Value) || (Maximum.HasValue && value > Maximum.Value))
            {
                error = string.Format(CultureInfo.InvariantCulture, "{0} is outside {1}..{2}", value, Minimum, Maximum);
                return false;
            }
            return true;
        }

        public string Format(int? value)
        {
            if (!value.HasValue)
            {
                return "(no value)";
            }
            KeyValuePair<string, int> named = m_namedValues.FirstOrDefault(nv => nv.Value == value.Value && nv.Key.Length > 0);
            return value.Value.ToString(CultureInfo.InvariantCulture) + (named.Key != null ? " (" + named.Key + ")" : "") + UnitSuffix;
        }

        public override string Describe()
        {
            string names = m_namedValues.Count == 0 ? "" :
                " {" + string.Join(", ", m_namedValues.Select(nv => nv.Key + "=" + nv.Value.ToString(CultureInfo.InvariantCulture))) + "}";
            return string.Format(CultureInfo.InvariantCulture, "Int {0}..{1}{2}{3}", Minimum, Maximum, UnitSuffix, names);
        }

        private string NamesHint()
        {
            return m_namedValues.Count == 0 ? "" : " or one of " + string.Join(", ", m_namedValues.Select(nv => nv.Key));
        }
    }

    public partial class TypeDouble : DataTypeBase, ITypeDouble
    {
        private readonly List<KeyValuePair<string, double>> m_namedValues = new List<KeyValuePair<string, double>>();

        public TypeDouble(double minimum, double maximum, int precision)
        {
            Minimum = minimum;
            Maximum = maximum;
            Precision = precision;
        }

        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public int Precision { get; }
        public double[] LegalValues { get; set; }

        public void AddNamedValue(string name, double value)
        {
            m_namedValues.Add(new KeyValuePair<string, double>(name, value));
        }

        /// <summary>Reads a number (or a named value) and checks range and legal values.</summary>
        public bool TryParse(string text, out double value, out string error)
        {
            error = null;
            text = text.Trim();
            KeyValuePair<string, double> named = m_namedValues.FirstOrDefault(
                nv => nv.Key.Length > 0 && string.Equals(nv.Key, text, StringComparison.OrdinalIgnoreCase));
            if (named.Key != null)
            {
                value = named.Value;
            }
            else if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                error = "'" + text + "' is not a number";
                return false;
            }
            if ((Minimum.HasValue && value < Minimum.Value) || (Maximum.HasValue && value > Maximum.Value))
            {
                error = string.Format(CultureInfo.InvariantCulture, "{0} is outside {1}..{2}", value, Minimum, Maximum);
                return false;
            }
            double checkedValue = value;
            if (LegalValues != null && LegalValues.Length > 0 && !LegalValues.Any(v => Math.Abs(v - checkedValue) < 1e-9))
            {
                error = string.Format(CultureInfo.InvariantCulture, "{0} is not one of {1}", value,
                    string.Join(", ", LegalValues.Select(v => v.ToString(CultureInfo.InvariantCulture))));
                return false;
            }
            return true;
        }

        public string Format(double? value)
        {
            return value.HasValue ? value.Value.ToString("G", CultureInfo.InvariantCulture) + UnitSuffix : "(no value)";
        }

        public override string Describe()
        {
            string legal = LegalValues == null ? "" :
                " {" + string.Join(", ", LegalValues.Select(v => v.ToString(CultureInfo.InvariantCulture))) + "}";
            return string.Format(CultureInfo.InvariantCulture, "Double {0}..{1} ({2} decimals){3}{4}", Minimum, Maximum, Precision, UnitSuffix, legal);
        }
    }

    public partial class TypeString : DataTypeBase, ITypeString
    {
        public TypeString(int maxLength)
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get; }

        public bool TryParse(string text, out string error)
        {
            error = text.Length > MaxLength ? string.Format(CultureInfo.InvariantCulture, "longer than {0} characters", MaxLength) : null;
            return error == null;
        }

        public string Format(string value)
        {
            return value == null ? "(no value)" : "\"" + value + "\"";
        }

        public override string Describe()
        {
            return string.Format(CultureInfo.InvariantCulture, "String[{0}]", MaxLength);
        }
    }
}
