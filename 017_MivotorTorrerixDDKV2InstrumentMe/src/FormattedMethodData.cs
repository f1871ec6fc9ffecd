/*
 * Wraps a formattable plug-in data block of the host method data as DDK IFormattedMethodData. One
 * constructor adopts an existing host block and derives the id from its format type id and symbol
 * name. The other creates a new block in the host method data from an id, two display names and
 * XML. The display names and XML are always read from the host block, so they reflect its current
 * state.
 */
using CoIMethodData = Mivotor.Torrerix.InstrumentMethod.Interfaces.IMethodData;
using CoIMethodDataBlock = Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodData.IMethodDataBlock;
using CoIFormattableMethodDataBlock = Mivotor.Torrerix.InstrumentMethod.Interfaces.FormattedData.IFormattableMethodDataBlock;
using CoIFormattablePlugInDataBlock = Mivotor.Torrerix.InstrumentMethod.Interfaces.FormattedData.IFormattablePlugInDataBlock;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  internal class FormattedMethodData : IFormattedMethodData
  {
    #region Private members

    private CoIFormattablePlugInDataBlock m_CoDataBlock = null;

    private CoIMethodData m_CoMethodData;

    private IFormattedMethodDataId m_Id;

    #endregion Private members

    #region Constructor

    public FormattedMethodData(CoIMethodData coMethodData, CoIFormattablePlugInDataBlock coBlock)
    {
      m_CoMethodData = coMethodData;

      this.m_CoDataBlock = coBlock;
      // For example, a block with FormatTypeId "A" and SymbolName "Pump" gets an id whose DataId
      // is "A" and whose SymbolName is "Pump".
      this.m_Id = new FormattedMethodDataId(coBlock.FormatTypeId, coBlock.SymbolName);
    }

    public FormattedMethodData(CoIMethodData coMethodData,
                               IFormattedMethodDataId id,
                               string shortDisplayName,
                               string longDisplayName,
                               string formattedXmlData)
    {
      m_CoMethodData = coMethodData;

      this.m_Id = id;
      // Creating the block through m_CoMethodData ties it to that method data; the given id is
      // stored as passed, not read back from the block.
      this.m_CoDataBlock = m_CoMethodData.CreateFormattablePlugInDataBlock(id.DataId, shortDisplayName, longDisplayName, id.SymbolName, formattedXmlData);
    }

    #endregion Constructor

    #region IFormattedMethodData Members

    internal CoIFormattableMethodDataBlock CoDataBlock
    {
      get { return m_CoDataBlock; }
    }

    public string FormattedXmlData
    {
      get { return m_CoDataBlock.FormattedXmlData; }
    }

    public IFormattedMethodDataId Id
    {
      get { return m_Id; }
    }

    public string LongDisplayName
    {
      get { return m_CoDataBlock.TypeLongDisplayName; }
    }

    public string ShortDisplayName
    {
      get { return m_CoDataBlock.TypeShortDisplayName; }
    }

    #endregion IFormattedMethodData Members
  }
}
