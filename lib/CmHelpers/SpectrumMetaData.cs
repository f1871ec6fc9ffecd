using Mivotor.Torrerix.Symbols;

namespace CmHelpers
{
    /// <summary>One metadata entry of a spectrum: an id, the name shown and the value.</summary>
    public class SpectrumMetaDataGeneric : ISpectrumMetaData
    {
        public SpectrumMetaDataGeneric(string id, string name, string value)
        {
            Id = id;
            Name = name;
            Value = value;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
