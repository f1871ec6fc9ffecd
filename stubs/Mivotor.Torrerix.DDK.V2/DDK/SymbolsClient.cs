// Stand-in for the DDK V2 client symbol interfaces (namespace Mivotor.Torrerix.DDK.V2.Symbols.Client):
// the instrument's symbol tree as an editor plug-in sees it.
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client
{
    /// <summary>Kinds of symbols a plug-in can ask a symbol for (ChildrenOfType).</summary>
    public enum SymbolType
    {
        Unknown = 0,
        Device = 1,
        NumericProperty = 2,
        StringProperty = 3,
        Struct = 4,
        CommandProperty = 5,
        NumericParameter = 6,
        StringParameter = 7,
        Baseline = 8,
        Unit = 9,
        Root = 10,
        /// <summary>A data channel of a detector: the same kind as Baseline (the host's Channel symbols).</summary>
        Channel = Baseline,
        /// <summary>A detector's data channel (ChildrenOfType(Detector) gives a detector's channels): the same kind as Channel.</summary>
        Detector = Baseline,
        /// <summary>A module built into a device; the host publishes none, so no symbol has this type.</summary>
        IntegratedModule = 11,
        // Kinds the host publishes no symbols of (no symbol has these types).
        CustomDevice = 12,
        Section = 13,
        Package = 14,
        /// <summary>A group of settings the driver publishes as a channel (a detector channel or an auxiliary group): the same kind as Channel.</summary>
        Group = Baseline,
        /// <summary>A channel that acquires data: the same kind as Channel.</summary>
        AcquisitionChannel = Baseline,
        Command = CommandProperty,
        // Module kinds the transfer compares (050); no symbol of the stand-in has them.
        ALS = 16,
        EquilibrationModule = 17,
        Co2Control = 18,
        /// <summary>A list of symbols (a Struct grouping children, e.g. the solvents): the same kind as Struct.</summary>
        SymbolList = Struct,
    }

    public interface ISymbol
    {
        string Name { get; }
        ISymbol Parent { get; }
        SymbolType Type { get; }
        /// <summary>Dotted path from the symbol table root, e.g. "Detector.Autozero".</summary>
        string Path { get; }
        AuditLevel AuditLevel { get; }
        ISymbolCollection Children { get; }
        /// <summary>The child with this name, or with this dotted path ("Temperature.Nominal"); null if absent.</summary>
        ISymbol Child(string name);
        IEnumerable<ISymbol> ChildrenOfType(SymbolType type);
        /// <summary>The symbols an XPath over the symbol table's XML selects, with this symbol as context node
        /// (devices are Device elements; properties may be Property elements with Name and Value).</summary>
        IList<ISymbol> SelectSymbols(string xpath);
        /// <summary>The first symbol SelectSymbols gives, or null.</summary>
        ISymbol SelectSingleSymbol(string xpath);
    }

    /// <summary>The children of a symbol, in the driver's order; the indexer finds one by name (null if absent).</summary>
    public interface ISymbolCollection : IEnumerable<ISymbol>
    {
        ISymbol this[string name] { get; }
        int Count { get; }
    }

    public interface ISymbolTable : ISymbol
    {
    }

    public interface IDevice : ISymbol
    {
        /// <summary>The rack positions of a sampler: the names of its Position values (the numbers when it names none).</summary>
        IEnumerable<string> GetSamplerRackPositions();
    }

    /// <summary>A channel the device acquires data on (a Channel symbol that is not virtual); a device of its
    /// own to the method transfer (source channels map to target channels).</summary>
    public interface IChannel : IDevice
    {
    }

    /// <summary>The type of a symbol's value, whatever kind it is.</summary>
    public interface IValueType
    {
    }

    public interface IType : IValueType
    {
        /// <summary>What the user interface offers for a value of this type.</summary>
        UserInterfaceHelper UserInterfaceHelper { get; }
    }

    public interface ITypeNumeric : IType
    {
        double Minimum { get; }
        double Maximum { get; }
        int Digits { get; }
        string Unit { get; }
        /// <summary>The unit's name the driver publishes, not localized (e.g. "bar", "psi").</summary>
        string DefaultUnit { get; }
        IDiscreteValueCollection<double> DiscreteValues { get; }
        IRange<double> Range { get; }
        /// <summary>The value as text: its value name if it has one, else the number with the type's digits.</summary>
        string ToString(double value, NumericFormatInfo format);
        /// <summary>As above; a plain FormatInfo gives the culture and the type's digits.</summary>
        string ToString(double value, FormatInfo format);
        /// <summary>As above; no value gives an empty text.</summary>
        string ToString(double? value, FormatInfo format);
        /// <summary>The range as text, e.g. "190 - 800 nm".</summary>
        string FormatRange(NumericFormatInfo format);
        /// <summary>Reads a number or value name; the result tells why the text is refused (value null then).</summary>
        ParseResult TryParse(string text, out double? value, NumericFormatInfo format, bool checkRange);
    }

    public interface ITypeString : IType
    {
        IEnumerable<KeyValuePair<string, string>> DiscreteValues { get; }
    }

    public interface IProperty : ISymbol
    {
        bool Writeable { get; }
        /// <summary>The type of the property's value (the same as DataType).</summary>
        IType ValueType { get; }
    }

    public interface INumericProperty : IProperty
    {
        ITypeNumeric DataType { get; }
        double? Value { get; }
        double? OnlineValue { get; }
    }

    public interface IStringProperty : IProperty
    {
        ITypeString DataType { get; }
        /// <summary>The value the driver publishes for the property (null if none).</summary>
        string Value { get; }
        /// <summary>The value the instrument has now; with no instrument connected the same as Value.</summary>
        string OnlineValue { get; }
    }

    public interface IStruct : ISymbol
    {
        IProperty DefaultSetProperty { get; }
    }

    public interface IParameter : ISymbol
    {
    }

    public interface INumericParameter : IParameter
    {
        ITypeNumeric DataType { get; }
    }

    public interface IStringParameter : IParameter
    {
        ITypeString DataType { get; }
    }

    public interface ICommand : ISymbol
    {
        IEnumerable<IParameter> Parameters { get; }
    }
}

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client.Write
{
    /// <summary>Named by a using directive of the plug-ins; nothing of it is used.</summary>
    public static class WriteNamespace { }
}
