/*
 * An immutable pair of data id and symbol name that identifies a formatted method data block; both
 * values are set once in the constructor.
 */
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  internal class FormattedMethodDataId : IFormattedMethodDataId
  {
    public FormattedMethodDataId(string dataId, string symbolName)
    {
      DataId = dataId;
      SymbolName = symbolName;
    }

    public string DataId
    {
      get; private set;
    }

    public string SymbolName
    {
      get; private set;
    }
  }
}
