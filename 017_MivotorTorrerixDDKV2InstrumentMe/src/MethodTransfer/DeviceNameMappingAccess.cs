using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using CmDeviceNameMappingAccess=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IDeviceNameMappingAccess;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer
{
  /// <summary>
  /// wraps a co-reference of IDeviceNameMappingAccess
  /// </summary>
  internal class DeviceNameMappingAccess: IDeviceNameMappingAccess
  {
    #region fields
    /// <summary>
    /// the co-reference to access method transfer information with
    /// </summary>
    private readonly CmDeviceNameMappingAccess m_CoMapping;

    /// <summary>
    /// the symbol table of the target method of the transfer
    /// </summary>
    private readonly ISymbolTable m_TargetSymbols;

    #endregion fields

    #region construction

    /// <summary>
    /// constructor
    /// </summary>
    internal DeviceNameMappingAccess(CmDeviceNameMappingAccess coMapping, ISymbolTable targetSymbols)
    {
      // coMapping is either a co-page or a co-args DeviceNameMapping. targetSymbols is the table
      // that default target paths are resolved against.
      m_CoMapping = coMapping;
      m_TargetSymbols = targetSymbols;
    }

    #endregion construction

    #region IMethodTransferInfoPage
    /// <summary>
    /// return the path to the PlugIn in the target method considered to be the default target for the source device at the path provided
    /// </summary>
    public string DefaultTargetDevicePath(string sourceDevicePath)
    {
      // The co path is returned as is, without checking that it resolves in the target table.
      return m_CoMapping.DefaultTargetDevicePath(sourceDevicePath);
    }

    /// <summary>
    /// get the device considered to be the default target for the source device at the path provided
    /// </summary>
    /// <param name="sourceDevicePath">path of source device</param>
    public IDevice DefaultTargetDevice(string sourceDevicePath)
    {
      // get path to device in target target method which is the default mapping
      var path = m_CoMapping.DefaultTargetDevicePath(sourceDevicePath);
      // A null or empty path means there is no default target, so null is returned without
      // resolving.
      if (string.IsNullOrEmpty(path))
      {
        return null;
      }

      // resolve path to a device by hook though edited method's symbols
      // - asking the EditMethod for its source is not an option since
      //   it asks its storage for the loaded symbol and may not be in 'editable' state
      ISymbol resolvedSymbol = m_TargetSymbols;
      // Example: "A.B" resolves child "A" of the target table, then "B" under it. Every step,
      // intermediate ones included, must be an IDevice, or InvalidOperationException is thrown. A
      // missing child fails that test too.
      var subSymbolPaths = path.Split('.');
      foreach (var subSymbol in subSymbolPaths)
      {
        resolvedSymbol = resolvedSymbol.Child(subSymbol);
        if (!(resolvedSymbol is IDevice))
        {
          throw new System.InvalidOperationException();
        }
      }

      // restore device originally IDevice from path
      return resolvedSymbol as IDevice;
    }
    #endregion IMethodTransferInfoPage
  }
}
