// Stand-in for the Torrerix host's common model (Mivotor.Torrerix.Common.*) as the editor
// implementation (017) uses it: method times, data types, the symbol interfaces of the symbol table,
// symbol values, expression and rule types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.XPath;
using Mivotor.Torrerix.Common.Symbols.Interfaces;

namespace Mivotor.Torrerix.Common.DataTypes
{
    /// <summary>A host method time: minutes since the start of the run, or "Initial".</summary>
    public struct MethodTime : IComparable<MethodTime>
    {
        private readonly long m_Ticks;
        private readonly bool m_Initial;

        private MethodTime(long ticks, bool initial)
        {
            m_Ticks = ticks;
            m_Initial = initial;
        }

        public static MethodTime Initial { get { return new MethodTime(0, true); } }
        public static MethodTime FromMinutes(double minutes) { return new MethodTime((long)Math.Round(minutes * TimeSpan.TicksPerMinute), false); }

        public bool IsInitial { get { return m_Initial; } }
        public double Minutes { get { return (double)m_Ticks / TimeSpan.TicksPerMinute; } }
        public long Ticks { get { return m_Ticks; } }

        public static MethodTime operator +(MethodTime a, MethodTime b) { return new MethodTime(a.m_Ticks + b.m_Ticks, false); }
        public static MethodTime operator -(MethodTime a, MethodTime b) { return new MethodTime(a.m_Ticks - b.m_Ticks, false); }
        public static bool operator ==(MethodTime a, MethodTime b) { return a.m_Initial == b.m_Initial && a.m_Ticks == b.m_Ticks; }
        public static bool operator !=(MethodTime a, MethodTime b) { return !(a == b); }
        public static bool operator <(MethodTime a, MethodTime b) { return a.CompareTo(b) < 0; }
        public static bool operator >(MethodTime a, MethodTime b) { return a.CompareTo(b) > 0; }
        public static bool operator <=(MethodTime a, MethodTime b) { return a.CompareTo(b) <= 0; }
        public static bool operator >=(MethodTime a, MethodTime b) { return a.CompareTo(b) >= 0; }

        public int CompareTo(MethodTime other)
        {
            if (m_Initial != other.m_Initial)
                return m_Initial ? -1 : 1;
            return m_Ticks.CompareTo(other.m_Ticks);
        }

        public override bool Equals(object obj) { return obj is MethodTime && this == (MethodTime)obj; }
        public override int GetHashCode() { return m_Ticks.GetHashCode(); }
        public override string ToString() { return m_Initial ? "Initial" : Minutes.ToString("0.000", CultureInfo.InvariantCulture); }
    }

    public struct MethodTimeRange
    {
        public MethodTimeRange(MethodTime from, MethodTime to)
        {
            From = from;
            To = to;
            Valid = true;
        }

        public MethodTime From { get; private set; }
        public MethodTime To { get; private set; }
        public bool Valid { get; private set; }
    }

    public class Range<T>
    {
        public Range(T from, T to)
        {
            From = from;
            To = to;
        }

        public T From { get; private set; }
        public T To { get; private set; }
    }

    public interface IType
    {
    }

    public interface ITypeNumeric : IType
    {
        double Minimum { get; }
        double Maximum { get; }
        int Digits { get; }
        string Unit { get; }
        IList<KeyValuePair<string, double>> DiscreteValues { get; }
    }

    public interface ITypeString : IType
    {
        IList<KeyValuePair<string, string>> DiscreteValues { get; }
    }

    /// <summary>A numeric type: range, digits, unit and optional named values.</summary>
    public class NumericType : ITypeNumeric
    {
        public NumericType(double minimum, double maximum, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues)
        {
            Minimum = minimum;
            Maximum = maximum;
            Digits = digits;
            Unit = unit ?? string.Empty;
            DiscreteValues = new List<KeyValuePair<string, double>>(discreteValues ?? new KeyValuePair<string, double>[0]);
        }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public int Digits { get; private set; }
        public string Unit { get; private set; }
        public IList<KeyValuePair<string, double>> DiscreteValues { get; private set; }
    }

    /// <summary>A string type, optionally restricted to named values.</summary>
    public class StringType : ITypeString
    {
        public StringType(IEnumerable<KeyValuePair<string, string>> discreteValues)
        {
            DiscreteValues = new List<KeyValuePair<string, string>>(discreteValues ?? new KeyValuePair<string, string>[0]);
        }

        public IList<KeyValuePair<string, string>> DiscreteValues { get; private set; }
    }
}

namespace Mivotor.Torrerix.Common.Symbols.Interfaces
{
    /// <summary>What a symbol of the symbol table is.</summary>
    public enum SymbolKind
    {
        SymbolTable,
        Device,
        NumericProperty,
        StringProperty,
        Struct,
        Command,
        NumericParameter,
        StringParameter,
        Channel,
        Unit,
        /// <summary>A channel the driver computes from others (no data of its own): not an IChannel.</summary>
        VirtualChannel,
    }

    public interface ISymbol
    {
        string Name { get; }
        SymbolKind Kind { get; }
        /// <summary>Dotted path from the symbol table root, e.g. "ASI100.Temperature.Nominal".</summary>
        string Path { get; }
        int AuditLevel { get; }
        ISymbol Parent { get; }
        IEnumerable<ISymbol> Children { get; }
        ISymbol Child(string name);
        Mivotor.Torrerix.Common.Symbols.Xml.XmlSymbolTable XmlSymbolTable { get; }
        /// <summary>The symbols an XPath over the symbols XML selects, with this symbol's element as context node.</summary>
        IEnumerable<ISymbol> SelectSymbols(string xpath);
    }

    public interface ISymbolTable : ISymbol
    {
        Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathResult ResolvePath(string path, Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathOptions options);
        IEnumerable<ISymbol> SelectSymbols(string xpath);
    }

    public interface IDevice : ISymbol
    {
    }

    public interface IProperty : ISymbol
    {
        bool Writeable { get; }
        DataTypes.IType DataType { get; }
    }

    public interface INumericProperty : IProperty
    {
        /// <summary>The current value the driver publishes; null if it has none.</summary>
        double? Value { get; }
    }

    public interface IStringProperty : IProperty
    {
        /// <summary>The value the driver publishes for the property (null if none).</summary>
        string Value { get; }
    }

    public interface IStruct : ISymbol
    {
        IProperty DefaultSetProperty { get; }
    }

    public interface IParameter : ISymbol
    {
        DataTypes.IType DataType { get; }
    }

    public interface INumericParameter : IParameter
    {
    }

    public interface IStringParameter : IParameter
    {
    }

    public interface ICommand : ISymbol
    {
        IEnumerable<IParameter> Parameters { get; }
    }

    /// <summary>A value of a given type, e.g. the value of a property step.</summary>
    public interface ISymbolValue
    {
        DataTypes.IType DataType { get; }
        bool AllowNullValue { get; set; }
        object Value { get; }
        event EventHandler ValueChanged;
    }

    public interface INumericSymbolValue : ISymbolValue
    {
        new double? Value { get; set; }
    }

    public interface IStringSymbolValue : ISymbolValue
    {
        new string Value { get; set; }
    }
}

namespace Mivotor.Torrerix.Common.Symbols.Implementation
{
    /// <summary>A free-standing numeric value (not bound to a method step).</summary>
    public class NumericPropertySymbolValue : INumericSymbolValue, Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.ISymbolValueError
    {
        private double? m_Value;

        public NumericPropertySymbolValue(DataTypes.IType dataType, bool allowNullValue)
        {
            DataType = dataType;
            AllowNullValue = allowNullValue;
        }

        /// <summary>The error a plug-in put on the value of a settings node; null if none.</summary>
        public string ErrorText { get; set; }

        public DataTypes.IType DataType { get; private set; }
        public bool AllowNullValue { get; set; }
        object ISymbolValue.Value { get { return m_Value; } }
        public event EventHandler ValueChanged;

        public double? Value
        {
            get { return m_Value; }
            set
            {
                if (value == null && !AllowNullValue)
                    throw new ArgumentNullException("value", "The value must not be empty.");
                m_Value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A free-standing string value (not bound to a method step).</summary>
    public class StringPropertySymbolValue : IStringSymbolValue, Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.ISymbolValueError
    {
        private string m_Value;

        public StringPropertySymbolValue(DataTypes.IType dataType, bool allowNullValue)
        {
            DataType = dataType;
            AllowNullValue = allowNullValue;
        }

        /// <summary>The error a plug-in put on the value of a settings node; null if none.</summary>
        public string ErrorText { get; set; }

        public DataTypes.IType DataType { get; private set; }
        public bool AllowNullValue { get; set; }
        object ISymbolValue.Value { get { return m_Value; } }
        public event EventHandler ValueChanged;

        public string Value
        {
            get { return m_Value; }
            set
            {
                if (value == null && !AllowNullValue)
                    throw new ArgumentNullException("value", "The value must not be empty.");
                m_Value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace Mivotor.Torrerix.Common.Symbols.Xml
{
    public enum ResolvePathOptions
    {
        None = 0,
        DisablePassword = 1,
    }

    public class ResolvePathResult
    {
        public ResolvePathResult(ISymbol resolvedSymbol)
        {
            ResolvedSymbol = resolvedSymbol;
        }

        public ISymbol ResolvedSymbol { get; private set; }
    }

    /// <summary>The XML document a symbol table was read from.</summary>
    public class XmlSymbolTable
    {
        public XmlSymbolTable(IXPathNavigable rootNode)
        {
            RootNode = rootNode;
        }

        public IXPathNavigable RootNode { get; private set; }
    }
}

namespace Mivotor.Torrerix.Common.Symbols.Expressions
{
    public enum ExpressionParseOptions
    {
        English = 0,
        Localized = 1,
    }

    public enum ParameterListParseOptions
    {
        English = 0,
        Localized = 1,
    }

    public class ExpressionException : Exception
    {
        public ExpressionException(string message) : base(message) { }
        public ExpressionException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Mivotor.Torrerix.Common.InstrumentMethod.Rules
{
    /// <summary>A rule the method's constraint verifier checks.</summary>
    public interface IRule
    {
        string ErrorMessage { get; set; }
    }

    public interface IRuleFactory
    {
        IRule CreateNonZeroRule(INumericProperty property, string customMessage);
    }

    /// <summary>The values of the property must pass the predicate.</summary>
    public class ValueRestrictionRule : IRule
    {
        private readonly Func<double, bool> m_Predicate;

        public ValueRestrictionRule(INumericProperty property, Func<double, bool> predicate)
        {
            Property = property;
            m_Predicate = predicate;
            ErrorMessage = "The value of " + (property == null ? "the property" : property.Name) + " is not allowed.";
        }

        public INumericProperty Property { get; private set; }
        public string ErrorMessage { get; set; }

        public bool Accepts(double value)
        {
            return m_Predicate(value);
        }
    }
}

namespace Mivotor.Torrerix.Common.DDKPlugIn.Contracts
{
    /// <summary>A plug-in the host has loaded through one of its runtimes.</summary>
    public interface IPlugIn
    {
    }

    /// <summary>A host runtime that loads plug-ins by description ("type, assembly").</summary>
    public interface IRuntime
    {
        IPlugIn LoadPlugIn(string plugInDescription);
    }
}

namespace Mivotor.Torrerix.DDK.Loader
{
    /// <summary>Creates plug-in objects from a description "Namespace.Type, Assembly".</summary>
    public interface ICmDDKLoader
    {
        object CreateInstance(string description);
    }
}

namespace Mivotor.Torrerix.DDK.Loader.Implementation
{
    /// <summary>Creates the plug-in type named by the description with its public parameterless constructor.</summary>
    public class CmDDKLoader : ICmDDKLoader
    {
        public object CreateInstance(string description)
        {
            if (string.IsNullOrEmpty(description))
                return null;
            // "Type, Assembly" where the assembly is a file path: load it from there.
            Type type = null;
            int comma = description.IndexOf(',');
            string assembly = comma > 0 ? description.Substring(comma + 1).Trim() : null;
            if (assembly != null && System.IO.File.Exists(assembly))
                type = System.Reflection.Assembly.LoadFrom(assembly).GetType(description.Substring(0, comma).Trim(), false);
            else
                type = Type.GetType(description, false);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
