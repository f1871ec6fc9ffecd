/*
 * Locates devices under a target main device symbol for method transfer subclasses. Lookup by name
 * checks the main device itself, then walks child symbols depth-first, entering only ALS and
 * equilibration-module symbols. Lookup by internal name scans the main device's children of one
 * symbol type, and GetSourceMainDevice climbs parents to the topmost device. The searches return
 * null when nothing matches.
 */
using System;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Driver;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  class MethodTransferBase
  {
    protected readonly ISymbol m_TargetMainDevice;

    #region Constructors

    internal MethodTransferBase(ISymbol targetMainDevice)
    {
      m_TargetMainDevice = targetMainDevice;
    }

    #endregion Constructors

    /// <summary>Find the target device by device name.</summary>
    protected ISymbol FindTargetDeviceByName(string deviceName)
    {
      if (m_TargetMainDevice.Name.Equals(deviceName, StringComparison.InvariantCulture))
      {
        return m_TargetMainDevice;
      }
      else
      {
        return FindTargetDeviceByName(deviceName, m_TargetMainDevice);
      }
    }

    /// <summary>Finds the target device by device name.</summary>
    protected ISymbol FindTargetDeviceByName(string deviceName, ISymbol parentDevice)
    {
      foreach (ISymbol lSymbol in parentDevice.Children)
      {
        // Only ALS and equilibration-module children are matched or descended into; other symbol
        // types and their subtrees are skipped.
        if ((lSymbol.Type == SymbolType.ALS) || (lSymbol.Type == SymbolType.EquilibrationModule))
        {
          if (lSymbol.Name.Equals(deviceName, StringComparison.InvariantCulture))
          {
            return lSymbol;
          }
          else
          {
            ISymbol lTargetDevice = FindTargetDeviceByName(deviceName, lSymbol);
            // A null from a subtree means it holds no match, so the loop continues with the next
            // sibling.
            if (lTargetDevice != null)
            {
              return lTargetDevice;
            }
          }
        }
      }
      return null;
    }

    /// <summary>Finds the target device by internal name.</summary>
    protected ISymbol FindTargetDeviceByInternalName(string internalName, SymbolType symbolType)
    {
      foreach (ISymbol lSampleServer in m_TargetMainDevice.ChildrenOfType(symbolType))
      {
        // Children without a string InternalName property are passed over rather than matched.
        IStringProperty lInternalName = ((lSampleServer as IDevice).Child("InternalName") as IStringProperty);
        if ((lInternalName != null) &&
            (lInternalName.Value.Equals(internalName, StringComparison.InvariantCulture)))
        {
          return lSampleServer;
        }
      }
      return null;
    }

    protected IDevice GetSourceMainDevice(ISymbol sourceDevice)
    {
      // Recursion stops at the first symbol whose parent is not a device.
      if (sourceDevice.Parent as IDevice != null)
      {
        return GetSourceMainDevice(sourceDevice.Parent);
      }
      else
      {
        return sourceDevice as IDevice;
      }
    }
  }
}
