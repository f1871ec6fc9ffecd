// Stand-in for the Torrerix DDK (V1): property and parameter values inside an instrument method.
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public class IntPropertyValue : IIntPropertyValue
    {
        public IntPropertyValue(IProperty property, int? value) { Property = property; Value = value; }
        public IProperty Property { get; }
        public int? Value { get; }
    }

    public class DoublePropertyValue : IDoublePropertyValue
    {
        public DoublePropertyValue(IProperty property, double? value) { Property = property; Value = value; }
        public IProperty Property { get; }
        public double? Value { get; }
    }

    public class StringPropertyValue : IStringPropertyValue
    {
        public StringPropertyValue(IProperty property, string value) { Property = property; Value = value; }
        public IProperty Property { get; }
        public string Value { get; }
    }

    public class IntParameterValue : IIntParameterValue
    {
        public IntParameterValue(IParameter parameter, int? value) { Parameter = parameter; Value = value; }
        public IParameter Parameter { get; }
        public int? Value { get; }
    }

    public class DoubleParameterValue : IDoubleParameterValue
    {
        public DoubleParameterValue(IParameter parameter, double? value) { Parameter = parameter; Value = value; }
        public IParameter Parameter { get; }
        public double? Value { get; }
    }

    public class StringParameterValue : IStringParameterValue
    {
        public StringParameterValue(IParameter parameter, string value) { Parameter = parameter; Value = value; }
        public IParameter Parameter { get; }
        public string Value { get; }
    }
}
