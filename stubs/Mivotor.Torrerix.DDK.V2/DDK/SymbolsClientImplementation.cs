// Stand-in for the DDK V2 client symbol implementation (namespace
// Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation): the DDK symbols, types and values that wrap
// the host's symbol table, so that a plug-in walks the instrument's symbol tree (names, parents,
// children by name and type, numeric/string types with range and unit, commands with parameters).
using System;
using System.Collections.Generic;
using System.Linq;
using Co = Mivotor.Torrerix.Common.Symbols.Interfaces;
using CoTypes = Mivotor.Torrerix.Common.DataTypes;

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation
{
    /// <summary>Hands out one DDK symbol per host symbol, so symbols can be compared by reference.</summary>
    public class SymbolFactory : IDisposable
    {
        private readonly Dictionary<Co.ISymbol, Symbol> m_Symbols = new Dictionary<Co.ISymbol, Symbol>();

        public ISymbol GetSymbol(Co.ISymbol coSymbol)
        {
            if (coSymbol == null)
                return null;
            Symbol symbol;
            if (!m_Symbols.TryGetValue(coSymbol, out symbol))
            {
                symbol = Create(coSymbol);
                m_Symbols.Add(coSymbol, symbol);
            }
            return symbol;
        }

        public T GetSymbol<T>(Co.ISymbol coSymbol) where T : class, ISymbol
        {
            return GetSymbol(coSymbol) as T;
        }

        private Symbol Create(Co.ISymbol coSymbol)
        {
            switch (coSymbol.Kind)
            {
                case Co.SymbolKind.SymbolTable: return new SymbolTable(this, coSymbol);
                case Co.SymbolKind.Device: return new Device(this, coSymbol);
                case Co.SymbolKind.NumericProperty: return new NumericProperty(this, coSymbol);
                case Co.SymbolKind.StringProperty: return new StringProperty(this, coSymbol);
                case Co.SymbolKind.Struct: return new Struct(this, coSymbol);
                case Co.SymbolKind.Command: return new Command(this, coSymbol);
                case Co.SymbolKind.Channel: return new Channel(this, coSymbol);
                case Co.SymbolKind.NumericParameter: return new NumericParameter(this, coSymbol);
                case Co.SymbolKind.StringParameter: return new StringParameter(this, coSymbol);
                default: return new Symbol(this, coSymbol);
            }
        }

        public void Dispose()
        {
            m_Symbols.Clear();
        }
    }

    /// <summary>A DDK symbol over a host symbol.</summary>
    public class Symbol : ISymbol
    {
        private readonly SymbolFactory m_Factory;

        internal Symbol(SymbolFactory factory, Co.ISymbol coSymbol)
        {
            m_Factory = factory;
            CoSymbol = coSymbol;
        }

        public Co.ISymbol CoSymbol { get; private set; }
        protected SymbolFactory Factory { get { return m_Factory; } }

        public string Name { get { return CoSymbol.Name; } }
        public string Path { get { return CoSymbol.Path; } }
        public ISymbol Parent { get { return m_Factory.GetSymbol(CoSymbol.Parent); } }
        public AuditLevel AuditLevel { get { return (AuditLevel)CoSymbol.AuditLevel; } }
        public ISymbolCollection Children { get { return new SymbolCollection(CoSymbol.Children.Select(c => m_Factory.GetSymbol(c)).ToList()); } }

        public SymbolType Type
        {
            get
            {
                switch (CoSymbol.Kind)
                {
                    case Co.SymbolKind.SymbolTable: return SymbolType.Root;
                    case Co.SymbolKind.Device: return SymbolType.Device;
                    case Co.SymbolKind.NumericProperty: return SymbolType.NumericProperty;
                    case Co.SymbolKind.StringProperty: return SymbolType.StringProperty;
                    case Co.SymbolKind.Struct: return SymbolType.Struct;
                    case Co.SymbolKind.Command: return SymbolType.CommandProperty;
                    case Co.SymbolKind.NumericParameter: return SymbolType.NumericParameter;
                    case Co.SymbolKind.StringParameter: return SymbolType.StringParameter;
                    case Co.SymbolKind.Channel: return SymbolType.Baseline;
                    case Co.SymbolKind.VirtualChannel: return SymbolType.Baseline;
                    case Co.SymbolKind.Unit: return SymbolType.Unit;
                    default: return SymbolType.Unknown;
                }
            }
        }

        public ISymbol Child(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Co.ISymbol current = CoSymbol;
            foreach (string part in name.Split('.'))
            {
                current = current.Child(part);
                if (current == null)
                    return null;
            }
            return m_Factory.GetSymbol(current);
        }

        public IEnumerable<ISymbol> ChildrenOfType(SymbolType type)
        {
            return Children.Where(c => c.Type == type);
        }

        public IList<ISymbol> SelectSymbols(string xpath)
        {
            return CoSymbol.SelectSymbols(xpath).Select(s => m_Factory.GetSymbol(s)).ToList();
        }

        public ISymbol SelectSingleSymbol(string xpath)
        {
            return SelectSymbols(xpath).FirstOrDefault();
        }

        public override string ToString() { return CoSymbol.Path; }

        public IEnumerable<string> GetSamplerRackPositions()
        {
            INumericProperty position = Child("Position") as INumericProperty;
            return position == null ? new string[0] : position.ValueType.UserInterfaceHelper.GetChoiceList(FormatInfo.DefaultFormat);
        }
    }

    public class SymbolCollection : System.Collections.ObjectModel.ReadOnlyCollection<ISymbol>, ISymbolCollection
    {
        public SymbolCollection(IList<ISymbol> symbols) : base(symbols) { }

        public ISymbol this[string name] { get { return this.FirstOrDefault(s => s.Name == name); } }
    }

    public class SymbolTable : Symbol, ISymbolTable
    {
        internal SymbolTable(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
    }

    public class Device : Symbol, IDevice
    {
        internal Device(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
    }

    public class Channel : Symbol, IChannel
    {
        internal Channel(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
    }

    public class NumericProperty : Symbol, INumericProperty
    {
        internal NumericProperty(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
        public bool Writeable { get { return ((Co.IProperty)CoSymbol).Writeable; } }
        public ITypeNumeric DataType { get { return new TypeNumeric((CoTypes.ITypeNumeric)((Co.IProperty)CoSymbol).DataType); } }
        /// <summary>The value the symbol table holds; with no instrument connected the online value is the same.</summary>
        public double? Value { get { return ((Co.INumericProperty)CoSymbol).Value; } }
        public double? OnlineValue { get { return ((Co.INumericProperty)CoSymbol).Value; } }
        public IType ValueType { get { return DataType; } }
    }

    public class StringProperty : Symbol, IStringProperty
    {
        internal StringProperty(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
        public bool Writeable { get { return ((Co.IProperty)CoSymbol).Writeable; } }
        public ITypeString DataType { get { return new TypeString((CoTypes.ITypeString)((Co.IProperty)CoSymbol).DataType); } }
        public string Value { get { return ((Co.IStringProperty)CoSymbol).Value; } }
        public string OnlineValue { get { return ((Co.IStringProperty)CoSymbol).Value; } }
        public IType ValueType { get { return DataType; } }
    }

    public class Struct : Symbol, IStruct
    {
        internal Struct(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
        public IProperty DefaultSetProperty { get { return Factory.GetSymbol(((Co.IStruct)CoSymbol).DefaultSetProperty) as IProperty; } }
    }

    public class Command : Symbol, ICommand
    {
        internal Command(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
        public IEnumerable<IParameter> Parameters { get { return ((Co.ICommand)CoSymbol).Parameters.Select(p => Factory.GetSymbol(p) as IParameter); } }
    }

    public class NumericParameter : Symbol, INumericParameter
    {
        internal NumericParameter(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
        public ITypeNumeric DataType { get { return new TypeNumeric((CoTypes.ITypeNumeric)((Co.IParameter)CoSymbol).DataType); } }
    }

    public class StringParameter : Symbol, IStringParameter
    {
        internal StringParameter(SymbolFactory factory, Co.ISymbol coSymbol) : base(factory, coSymbol) { }
        public ITypeString DataType { get { return new TypeString((CoTypes.ITypeString)((Co.IParameter)CoSymbol).DataType); } }
    }

    /// <summary>A DDK numeric type over a host numeric type.</summary>
    public class TypeNumeric : ITypeNumeric
    {
        public TypeNumeric(CoTypes.ITypeNumeric coType)
        {
            CoType = coType;
        }

        public CoTypes.ITypeNumeric CoType { get; private set; }
        public double Minimum { get { return CoType.Minimum; } }
        public double Maximum { get { return CoType.Maximum; } }
        public int Digits { get { return CoType.Digits; } }
        public string Unit { get { return CoType.Unit; } }
        public string DefaultUnit { get { return CoType.Unit; } }
        public IDiscreteValueCollection<double> DiscreteValues { get { return new DiscreteValueCollection<double>(CoType.DiscreteValues); } }
        public IRange<double> Range { get { return new Range<double>(Minimum, Maximum); } }
        public UserInterfaceHelper UserInterfaceHelper { get { return new UserInterfaceHelper(this); } }

        public string ToString(double value, NumericFormatInfo format)
        {
            foreach (var named in DiscreteValues)
                if (named.Value == value)
                    return named.Key;
            int digits = format != null && format.Digits.HasValue ? format.Digits.Value : Math.Max(0, Digits);
            return value.ToString("F" + digits, format != null ? format.Culture : System.Globalization.CultureInfo.CurrentCulture);
        }

        public string ToString(double value, FormatInfo format)
        {
            var numeric = format as NumericFormatInfo ?? new NumericFormatInfo(format == null ? System.Globalization.CultureInfo.CurrentCulture : format.Culture, null);
            string text = ToString(value, numeric);
            return numeric.UseUnits && !string.IsNullOrEmpty(Unit) && !DiscreteValues.Any(v => v.Value == value) ? text + " " + Unit : text;
        }

        public string ToString(double? value, FormatInfo format)
        {
            return value.HasValue ? ToString(value.Value, format) : string.Empty;
        }

        public string FormatRange(NumericFormatInfo format)
        {
            return ToString(Minimum, (FormatInfo)format) + " - " + ToString(Maximum, (FormatInfo)format);
        }

        public ParseResult TryParse(string text, out double? value, NumericFormatInfo format, bool checkRange)
        {
            value = null;
            var culture = format == null ? System.Globalization.CultureInfo.CurrentCulture : format.Culture;
            text = (text ?? string.Empty).Trim();
            if (!string.IsNullOrEmpty(Unit) && text.EndsWith(Unit))
                text = text.Substring(0, text.Length - Unit.Length).Trim();
            var named = DiscreteValues.Where(v => string.Equals(v.Key, text, StringComparison.OrdinalIgnoreCase)).ToList();
            double number;
            if (named.Count > 0)
                number = named[0].Value;
            else if (!double.TryParse(text, System.Globalization.NumberStyles.Float, culture, out number))
                return new ParseResult(string.Format("'{0}' is not a number.", text));
            if (checkRange && (number < Minimum || number > Maximum))
                return new ParseResult(string.Format(culture, "The value must be between {0}.", FormatRange(format)));
            value = number;
            return new ParseResult(null);
        }

        public static TypeNumeric CreateType(IRange<double> range, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues)
        {
            if (range == null)
                throw new ArgumentNullException("range");
            return new TypeNumeric(new CoTypes.NumericType(range.Minimum, range.Maximum, digits, unit, discreteValues));
        }

        /// <summary>Rack positions of a sampler: 1 up to the number given by the sampler's "Positions" property (default 120).</summary>
        public static TypeNumeric CreateRackPositionType(IDevice samplerDevice)
        {
            var positions = samplerDevice.Child("Positions") as INumericProperty;
            double maximum = positions != null ? positions.DataType.Maximum : 120;
            return new TypeNumeric(new CoTypes.NumericType(1, maximum, 0, string.Empty, null));
        }
    }

    /// <summary>A DDK string type over a host string type.</summary>
    public class TypeString : ITypeString
    {
        public TypeString(CoTypes.ITypeString coType)
        {
            CoType = coType;
        }

        public CoTypes.ITypeString CoType { get; private set; }
        public IEnumerable<KeyValuePair<string, string>> DiscreteValues { get { return CoType.DiscreteValues; } }
        public UserInterfaceHelper UserInterfaceHelper { get { return new UserInterfaceHelper(this); } }

        public static TypeString CreateType() { return new TypeString(new CoTypes.StringType(null)); }
        public static TypeString CreateType(IEnumerable<KeyValuePair<string, string>> discreteValues) { return new TypeString(new CoTypes.StringType(discreteValues)); }
    }

    public class Range<T> : IRange<T>
    {
        public Range(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public Range(CoTypes.Range<T> coRange) : this(coRange.From, coRange.To) { }

        public T Minimum { get; private set; }
        public T Maximum { get; private set; }
    }

    /// <summary>A DDK value over a host value (of a step, a parameter or a settings node).</summary>
    public abstract class SymbolValue : ISymbolValue, ISupportConstraintError
    {
        private readonly Co.ISymbolValue m_CoValue;

        protected SymbolValue(Co.ISymbolValue coValue, ISymbol symbol)
        {
            m_CoValue = coValue;
            Symbol = symbol;
            if (m_CoValue != null)
                m_CoValue.ValueChanged += OnCoValueChanged;
            // A settings node's value shows the error in the host.
            var hostError = m_CoValue as Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.ISymbolValueError;
            if (hostError != null)
                ConstraintError.ErrorChanged += (sender, e) => hostError.ErrorText = ConstraintError.ErrorText;
        }

        public ISymbol Symbol { get; private set; }
        public object Value { get { return m_CoValue == null ? null : m_CoValue.Value; } }
        public event EventHandler ValueChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ValidationEventArgs> OnValidation;
        public InstrumentMethodEditor.IConstraintError ConstraintError { get; } = new SymbolConstraintError();
        public ValidationResult ValidationState { get { return new ValidationResult(ConstraintError.HasError ? ConstraintError.ErrorText : null); } }
        public abstract string BindingValue { get; set; }
        /// <summary>The type of the value: the host value's, else the property's.</summary>
        protected CoTypes.IType CoDataType { get { return m_CoValue != null ? m_CoValue.DataType : null; } }

        /// <summary>Refuses a number outside the range of the value's property (the error goes on
        /// ConstraintError), else clears the error; OnValidation tells the result.</summary>
        protected bool Validate(double? value, Action write)
        {
            var property = Symbol as INumericProperty;
            string error = null;
            if (value.HasValue && property != null && (value < property.DataType.Minimum || value > property.DataType.Maximum))
                error = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} must be between {1} and {2}.", property.Name, property.DataType.Minimum, property.DataType.Maximum);
            if (error != null)
                ConstraintError.SetError(error, ConstraintErrorSeverity.Error);
            else
            {
                ConstraintError.ResetError();
                write();
            }
            OnValidation?.Invoke(this, new ValidationEventArgs(new ValidationResult(error)));
            return error == null;
        }

        public bool AllowNullValue
        {
            get { return m_CoValue != null && m_CoValue.AllowNullValue; }
            set { if (m_CoValue != null) m_CoValue.AllowNullValue = value; }
        }

        public static SymbolValue FromCoSymbolValue(Co.ISymbolValue coValue)
        {
            if (coValue is Co.IStringSymbolValue)
                return new StringSymbolValue((Co.IStringSymbolValue)coValue);
            return new NumericSymbolValue(coValue as Co.INumericSymbolValue);
        }

        private void OnCoValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
        }

        public void Dispose()
        {
            if (m_CoValue != null)
                m_CoValue.ValueChanged -= OnCoValueChanged;
        }
    }

    public class NumericSymbolValue : SymbolValue, INumericSymbolValue
    {
        private readonly Co.INumericSymbolValue m_CoValue;

        public NumericSymbolValue(Co.INumericSymbolValue coValue) : this(coValue, null) { }

        public NumericSymbolValue(Co.INumericSymbolValue coValue, ISymbol symbol) : base(coValue, symbol)
        {
            m_CoValue = coValue;
        }

        public new double? Value
        {
            get { return m_CoValue == null ? null : m_CoValue.Value; }
            set { Validate(value, () => m_CoValue.Value = value); }
        }

        /// <summary>The number with the digits of its type; a value name ("On") or a number is parsed.</summary>
        public override string BindingValue
        {
            get
            {
                var type = CoDataType as CoTypes.ITypeNumeric;
                double? value = Value;
                return value.HasValue ? value.Value.ToString("F" + (type != null ? Math.Max(0, type.Digits) : 2), System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                var type = CoDataType as CoTypes.ITypeNumeric;
                var named = type == null || value == null ? new List<KeyValuePair<string, double>>()
                    : type.DiscreteValues.Where(v => string.Equals(v.Key, value.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                Value = string.IsNullOrEmpty(value) ? (double?)null
                    : named.Count > 0 ? named[0].Value : double.Parse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    public class StringSymbolValue : SymbolValue, IStringSymbolValue
    {
        private readonly Co.IStringSymbolValue m_CoValue;

        public StringSymbolValue(Co.IStringSymbolValue coValue) : this(coValue, null) { }

        public StringSymbolValue(Co.IStringSymbolValue coValue, ISymbol symbol) : base(coValue, symbol)
        {
            m_CoValue = coValue;
        }

        public new string Value
        {
            get { return m_CoValue == null ? null : m_CoValue.Value; }
            set { m_CoValue.Value = value; }
        }

        public override string BindingValue
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
