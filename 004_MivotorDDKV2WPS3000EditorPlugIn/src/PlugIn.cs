using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
  /// <summary>
  /// The plug-in is able to handle multiple model variants.
  /// Model variants 1, 3 and 6 are handled by the split loop plug-in,
  /// model variants 0, 2, 4 and 5 by the pulled loop plug-in.
  /// </summary>
  [DriverID("WPS-3000")]
  public class PlugIn : IInitEditorPlugIn
  {
    /// <summary>
    /// Determines if the device model is a shared instrument model.
    /// </summary>
    /// <param name="device">The device (which must be a Symbols object of type DeviceRoot).</param>
    /// <returns>True if the instrument is a shared instrument, otherwise False.</returns>
    public static bool IsDeviceShared(ISymbol device)
    {
      if (device == null)
        throw new System.ArgumentNullException("device");
      IStringProperty installedOnProp = device.Child("InstalledOn") as IStringProperty;
      if (installedOnProp == null)
        return false;
      string installedOnValue = installedOnProp.Value as string;
      if (installedOnValue == null)
        return false;
      // Shared when InstalledOn lists more than one entry, e.g. "A,B" gives true and "A" gives
      // false. A missing property or non-string value gives false.
      return installedOnValue.IndexOf(',') >= 0;
    }

    /// <summary>
    /// Intializes the plug-in
    /// </summary>
    /// <param name="plugIn">the edit plug in</param>
    public void Initialize(IEditorPlugIn plugIn)
    {
      // ModelVariant must exist; the cast result is dereferenced without a null check.
      INumericProperty modelVariant = plugIn.Symbol.Child("ModelVariant") as INumericProperty;
      // Without a model variant no editor plug-in is set up.
      if (modelVariant.Value == null)
        return;
      
      // Exact comparisons; a variant outside these seven values gets no editor.
      if (modelVariant.Value == 1.0
          || modelVariant.Value == 3.0
          || modelVariant.Value == 6.0)
      {
        SplitLoop.PlugIn plugInObj = new SplitLoop.PlugIn();
        plugInObj.Initialize(plugIn);
        return;
      }

      if (modelVariant.Value == 0.0
          || modelVariant.Value == 2.0
          || modelVariant.Value == 4.0
          || modelVariant.Value == 5.0)
      {
        PulledLoop.PlugIn plugInObj = new PulledLoop.PlugIn();
        plugInObj.Initialize(plugIn);
      }
    }

    /// <summary>
    /// Registers the system components. This method MUST be called in the Declare function before DeclareOnLine.
    /// </summary>
    /// <param name="deviceModel">The device model</param>
    /// <param name="deviceSymbol">The device symbol</param>
    /// <returns>The basic injector component of the device</returns>
    internal static BasicInjectorComponent RegisterSystemComponents(IDeviceModel deviceModel, ISymbol deviceSymbol)
    {
      // Channels are registered before the injector component is built from the same symbol.
      deviceModel.Component.SystemComponent.DataAcquisition.Channels.AddChannelsOfDevice(deviceSymbol, AuditLevel.OperationalPermanent);
      return new BasicInjectorComponent(deviceModel, deviceSymbol);
    }
  }
}
