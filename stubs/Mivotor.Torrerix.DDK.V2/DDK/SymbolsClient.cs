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
    }

    public interface ISymbol
    {
        string Name { get; }
        ISymbol Parent { get; }
        SymbolType Type { get; }
        AuditLevel AuditLevel { get; }
        IEnumerable<ISymbol> Children { get; }
        /// <summary>The child with this name, or with this dotted path ("Temperature.Nominal"); null if absent.</summary>
        ISymbol Child(string name);
        IEnumerable<ISymbol> ChildrenOfType(SymbolType type);
    }

    public interface ISymbolTable : ISymbol
    {
    }

    public interface IDevice : ISymbol
    {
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
        IEnumerable<KeyValuePair<string, double>> DiscreteValues { get; }
    }

    public interface ITypeString : IType
    {
        IEnumerable<KeyValuePair<string, string>> DiscreteValues { get; }
    }

    public interface IProperty : ISymbol
    {
        bool Writeable { get; }
    }

    public interface INumericProperty : IProperty
    {
        ITypeNumeric DataType { get; }
    }

    public interface IStringProperty : IProperty
    {
        ITypeString DataType { get; }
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
