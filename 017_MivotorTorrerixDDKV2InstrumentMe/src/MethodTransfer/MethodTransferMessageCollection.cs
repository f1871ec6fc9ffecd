using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using CmMethodTransferMessageCollection = Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferMessageCollection;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer
{
  /// <summary>
  /// solely forwards calls to the passed collection object.
  /// </summary>
  internal class MethodTransferMessageCollection: IMethodTransferMessageCollection
  {
    #region fields

    /// <summary>
    /// the wrapped transfer message collection
    /// </summary>
    private readonly CmMethodTransferMessageCollection m_List;

    /// <summary>
    /// the name of the device to add message for which allows resetting this device's messages
    /// </summary>
    private string m_DeviceName;

    #endregion fields

    #region construction

    /// <summary>
    /// constructor taking just coArgs.Message 
    /// </summary>
    public MethodTransferMessageCollection(CmMethodTransferMessageCollection list, string deviceName)
    {
      m_List = list;
      m_DeviceName = deviceName;
    }
    #endregion construction

    #region methods

    /// <summary>
    /// clear messages for device
    /// </summary>
    public void Clear()
    {
      // Matching ignores case in the invariant culture. ToArray copies the matches first, so
      // removing them does not change the sequence being enumerated.
      foreach (var message in m_List.Where(m => m.OwnerName.Equals(m_DeviceName, System.StringComparison.InvariantCultureIgnoreCase)).ToArray())
      {
        m_List.Remove(message);
      }
    }
    #endregion methods

    #region IMethodTransferMessageCollection
    public void AddMessage(AuditLevel auditLevel, string message)
    {
      // Every message carries this device's name as owner, which is the key Clear later uses to
      // remove it.
      m_List.AddMessage(m_DeviceName, auditLevel, message);
    }
    #endregion IMethodTransferMessageCollection
  }
}
