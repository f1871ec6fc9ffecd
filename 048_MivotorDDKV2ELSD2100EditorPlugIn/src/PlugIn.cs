using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.ELSD2100.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.ELSD2100.EditorPlugIn
{
  /// <summary>
  /// This class represents the detector plug-in object, which is the entry point for our software
  /// in an instrument method editor.
  /// </summary>
  // Mark this plug-in object with this attribute and set this value.
  // The specified string acts as a key to link this plug-in with the appropriate
  // instruments. Each instrument in the client/server database has a
  // property called "DriverTypeID". The plug-in will be loaded for
  // editing a method if one of the devices in the method has a "DriverTypeID"
  // that matches any "DriverIDAttribute" of this plug-in class.
  [DriverID("Varian.ELSDDriver")]
  [DriverID("Mivotor.PolymerLaboratories.ELS2100")]
  public class PlugIn : IInitEditorPlugIn
  {
    private BasicDetectorComponent m_DetectorComponent;

    public void Initialize(IEditorPlugIn plugIn)
    {
      IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.GenericDetector);
      m_DetectorComponent = new BasicDetectorComponent(model, true);

      // Channels are registered before the page is built, because ChannelPage uses the first
      // detector channel for its acquisition times.
      RegisterSystemComponents(plugIn);

      ChannelPage page = new ChannelPage(m_DetectorComponent.Detector);
      IPage pgChannelPage = model.CreatePage(page, Resources.PageCaptionChannelSettings, plugIn.Symbol);

      // The same page object serves both as a wizard page and as the device view page, so it is
      // initialized once and edits the same settings in both places.
      model.WizardPages.Add(pgChannelPage, WizardPageOrder.Extra1);

      IEditorDeviceView view = model.EditorDeviceViews.Add(EditorViewOrder.Extra1);
      view.Pages.Add(pgChannelPage);
    }

    /// <summary>
    /// Register the visible channels: detection channels go to the detector,
    /// all other channels to the system's data acquisition.
    /// </summary>
    private void RegisterSystemComponents(IEditorPlugIn plugIn)
    {
      foreach (ISymbol child in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
      {
        // Channels at audit level Invisible or below are not registered at all.
        if ((int) child.AuditLevel > (int) AuditLevel.Invisible)
        {
          // Channels implementing IChannel go to the detector; every other visible channel goes to
          // the system's data acquisition.
          if (IsDetectionChannel(child))
          {
            m_DetectorComponent.Detector.Channels.Add(child);
          }
          else
          {
            plugIn.System.DataAcquisition.Channels.Add(child);
          }
        }
      }
    }

    /// <summary>
    /// Check whether a channel is the detector channel
    /// </summary>
    private static bool IsDetectionChannel(ISymbol symbol)
    {
      return symbol is IChannel;
    }
  }
}
