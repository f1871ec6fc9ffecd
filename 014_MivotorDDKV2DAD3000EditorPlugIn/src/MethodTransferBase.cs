/*
 * Finds symbols in the target device tree and the topmost device above a source symbol, for use by
 * derived transfer classes; Channel holds a DAD channel's name, path and whether it is acquired.
 * Lookup by name first compares the target main device itself, then walks its children
 * depth-first. Lookup by internal name checks only the target main device's children of one symbol
 * type. All name comparisons use the invariant culture and are case-sensitive.
 */
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;
using System.Collections.Generic;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  internal class MethodTransferBase
  {
    internal MethodTransferBase(ISymbol targetMainDevice)
    {
      this.TargetMainDevice = targetMainDevice;
    }

    protected readonly ISymbol TargetMainDevice;

    /// <summary>
    /// Get the target Device symbol with the same name.
    /// </summary>
    /// <param name="deviceName">Name of the Device symbol to find it in the target device.</param>
    /// <returns>The Device symbol with the same name in the target device.</returns>
    protected ISymbol FindTargetDeviceByName(string deviceName)
    {
      if (this.TargetMainDevice.Name.Equals(deviceName, StringComparison.InvariantCulture))
      {
        return this.TargetMainDevice;
      }

      return FindTargetDeviceByName(deviceName, this.TargetMainDevice);
    }

    /// <summary>
    /// The parent itself is not compared. A child that matches is returned before its later
    /// siblings are checked. A Device or Package child that doesn't match is searched into first.
    /// Returns null when nothing below the parent matches.
    /// </summary>
    protected ISymbol FindTargetDeviceByName(string deviceName, ISymbol parentDevice)
    {
      foreach (ISymbol testSymbol in parentDevice.Children)
      {
        // Children of any other type are neither matched nor searched into.
        if ((testSymbol.Type == SymbolType.Device || testSymbol.Type == SymbolType.Package))
        {
          if (testSymbol.Name.Equals(deviceName, StringComparison.InvariantCulture))
          {
            return testSymbol;
          }
          else
          {
            ISymbol targetDevive = FindTargetDeviceByName(deviceName, testSymbol);
            if (targetDevive != null)
            {
              return targetDevive;
            }
          }
        }
      }
      return null;
    }

    protected ISymbol FindTargetDeviceByInternalName(string internalName, SymbolType symbolType)
    {
      IEnumerable<ISymbol> childrenOfType = TargetMainDevice.ChildrenOfType(symbolType);
      foreach (ISymbol childDevice in childrenOfType)
      {
        // A child with no InternalName child, or one that is not a string property, is skipped.
        IStringProperty internalDevicePropertySourceDevice = ((childDevice as IDevice).Child("InternalName") as IStringProperty);
        if (internalDevicePropertySourceDevice != null && internalDevicePropertySourceDevice.Value.Equals(internalName, StringComparison.InvariantCulture))
        {
          return childDevice;
        }
      }
      return null;
    }

    /// <summary>
    /// Climbs while the parent is an IDevice and returns the highest one reached. Example: for
    /// symbol C whose parent B is an IDevice, and B's parent A is an IDevice whose own parent is
    /// not, the result is A.
    /// </summary>
    protected IDevice GetSourceMainDevice(ISymbol sourceDevice)
    {
      if (sourceDevice.Parent is IDevice)
      {
        return GetSourceMainDevice(sourceDevice.Parent);
      }
      return sourceDevice as IDevice;
    }
  }


  /// <summary>
  /// DAD Channel
  /// </summary>
  internal class Channel
  {
    internal Channel(string path, string name, bool isAcquired)
    {
      this.Name = name;
      this.Path = path;
      this.IsAcquired = isAcquired;
    }

    /// <summary>
    /// Name and path are copied from the symbol when the channel is built.
    /// </summary>
    internal Channel(Torrerix.DDK.V2.Symbols.Client.ISymbol symbol, bool isAcquired)
    {
      this.Name = symbol.Name;
      this.Path = symbol.Path;
      this.IsAcquired = isAcquired;
    }

    internal string Name { get; private set; }
    internal string Path { get; private set; }

    /// <summary>
    /// Only the acquired flag can change after construction; name and path stay fixed.
    /// </summary>
    internal bool IsAcquired { get; set; }
  }

}
