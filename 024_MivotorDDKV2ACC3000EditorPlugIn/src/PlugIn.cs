using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.ACC3000.EditorPlugIn
{
  /// <summary>
  /// This class builds up the editor plug-in.
  /// </summary>
  [DriverID("ACC-3000")]
  [DriverID("ACC-3000T")]
  public class PlugIn : IInitEditorPlugIn
  {
    public void Initialize(IEditorPlugIn plugIn)
    {
      // Null when no child device of the sampler has a Temperature child.
      IDevice oven = GetOvenDevice(plugIn);

      // Add a new device model to the editor
      IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);

      // Create an InjectPage to display hardware-inject-related parameters
      IPage injectPage = model.CreatePage(new InjectPage(), Properties.Resources.PageCaptionSamplerInjectOptions, plugIn.Symbol);
      // Create a SamplerGeneralPage to display "wetted material" parameter
      IPage samplerGeneralPage = model.CreatePage(new SamplerGeneralPage(), Properties.Resources.PageCaptionSamplerGeneralSettings, plugIn.Symbol);
      // Create an oven page to control the oven
      IPage ovenPage = oven != null ? model.CreatePage(new OvenGeneralPage(), Properties.Resources.PageCaptionColumnOven, oven) : null;

      // Add pages to IDeviceModel.WizardPages
      model.WizardPages.Add(samplerGeneralPage, WizardPageOrder.NewMethodCmdButton);
      // Sampler pages are wizard pages tied to the new-method command, while the oven and
      // temperature pages below use WizardPageOrder.Start.
      model.WizardPages.Add(injectPage, WizardPageOrder.NewMethodCmdButton);

      // Add a tab, the order of adding is the same as the order in editor
      IEditorDeviceView earlyEditorView = model.EditorDeviceViews.Add(EditorViewOrder.Earlier);

      // Explicitly add the pages to the ViewTabs of the editor
      // The tab order is the same as the order you add the pages. 
      earlyEditorView.Pages.Add(samplerGeneralPage);
      earlyEditorView.Pages.Add(injectPage);

      // This checks for Temperature on the sampler symbol itself, separate from the oven device
      // found in GetOvenDevice. When it exists, the tab lands between the inject page and the oven
      // page.
      if (plugIn.Symbol.Child("Temperature") != null)
      {
        TemperatureControlPage tempControlPage = new TemperatureControlPage();
        IPage temperatureControlPage = model.CreatePage(tempControlPage , Properties.Resources.PageCaptionTemperatureControl, plugIn.Symbol);
        earlyEditorView.Pages.Add(temperatureControlPage);
        // Add pages to IDeviceModel.WizardPages
        model.WizardPages.Add(temperatureControlPage, WizardPageOrder.Start);
      }

      // Add pages to IDeviceModel.WizardPages
      if (ovenPage != null)
      {
        model.WizardPages.Add(ovenPage, WizardPageOrder.Start);

        // Added last, so the oven tab follows all sampler tabs.
        earlyEditorView.Pages.Add(ovenPage);
      }

      // Add channels
      // Channel symbols are placed directly in the plugIn.Symbol folder.
      plugIn.System.DataAcquisition.Channels.AddChannelsOfDevice(plugIn.Symbol, AuditLevel.User10);
      // Oven channels sit under the oven device rather than plugIn.Symbol, so they need their own
      // registration.
      if (oven != null)
      {
        plugIn.System.DataAcquisition.Channels.AddChannelsOfDevice(oven, AuditLevel.User10);
      }
  
      // Add this sampler to the predicate that is used to determine existance of a sampler
      // (predicate: select from generic device properties where property == symbol name of this sampler)
      plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(plugIn.Symbol);
      // Injection also waits until the oven reports ready.
      if (oven != null)
      {
        plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(oven);
      }
    }

    /// <summary>
    /// Returns the first matching child in ChildrenOfType order. Any further matches are ignored.
    /// </summary>
    private IDevice GetOvenDevice(IEditorPlugIn plugIn)
    {
      foreach (ISymbol symbol in plugIn.Symbol.ChildrenOfType(SymbolType.Device))
      {
        // A symbol needs both a Temperature child and the IDevice interface to count as the oven.
        if (symbol.Child("Temperature") != null && symbol is IDevice)
        {
          return symbol as IDevice;
        }
      }
      return null;
    }
  }
}
