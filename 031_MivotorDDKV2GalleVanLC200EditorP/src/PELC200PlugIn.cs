/*
 * Sets up the instrument method editor for one LC200 device driver, choosing what to register by
 * the plug-in's driver ID. Initialize runs the branch whose helper matches that ID: pump, sampler,
 * oven, UV detector or diode array detector. Each matching branch adds a device model with an
 * icon, wraps a page control as an IPage, and adds that page both to the wizard pages and to an
 * editor device view. The pump, oven and UV branches also add symbols to the injector subsystem's
 * ready-for-inject devices, while the sampler and diode array branches do not.
 */
using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn
{
   /// <summary>
   /// GalleVan LC200 instrument method editor plug-in
   /// </summary>
   [DriverID("Mivotor.GalleVan.LC200.AS")]
   [DriverID("Mivotor.GalleVan.LC200.DAD")]
   [DriverID("Mivotor.GalleVan.LC200.UV")]
   [DriverID("Mivotor.GalleVan.LC200.Pump")]
   [DriverID("Mivotor.GalleVan.LC200.Oven")]
   public class PELC200PlugIn : IInitEditorPlugIn
   {
      /// <summary>
      /// Initializes the editor plug-in.
      /// </summary>
      /// <param name="plugIn">Editor plug-in to initialize.</param>
      void IInitEditorPlugIn.Initialize(IEditorPlugIn plugIn)
      {
          // Pump

          if (IsPump(plugIn))
          {
              IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Pump);
              // The pump description is created from the symbol and added to the pump subsystem
              // before the page is built, so PumpPage is given the same description object the
              // subsystem holds.
              IPumpDescription pumpDesc = plugIn.System.PumpSubsystem.CreatePumpDescription(plugIn.Symbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice);
              plugIn.System.PumpSubsystem.Pumps.Add(pumpDesc);
              PumpPage pumpPage = new Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.PumpPage(pumpDesc, plugIn.Symbol);
              IPage page = model.CreatePage(pumpPage, Properties.Resources.CaptionPumpPage, plugIn.Symbol);
              model.WizardPages.Add(page, WizardPageOrder.GradientPump);
              model.EditorDeviceViews.Add(EditorViewOrder.MainPump).Pages.Add(page);

              // Only the pump symbol itself is added here, after its page is registered.
              plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(plugIn.Symbol);
          }

          // Sampler

          if (IsSampler(plugIn))
          {
              IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);
              // SamplerPage is the only page given the device model as well as the symbol.
              SamplerPage samplerPage = new SamplerPage(plugIn.Symbol, model);
              IPage page = model.CreatePage(samplerPage, Properties.Resources.CaptionSamplerPage, plugIn.Symbol);
              model.WizardPages.Add(page, WizardPageOrder.GradientSampler);
              model.EditorDeviceViews.Add(EditorViewOrder.Autosampler).Pages.Add(page);
          }

          // Oven

          if (IsOven(plugIn))
          {
              IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.ColumnCompartment);
              OvenPage ovenPage = new OvenPage();
              IPage page = model.CreatePage(ovenPage, Properties.Resources.CaptionOvenPage, plugIn.Symbol);
              model.WizardPages.Add(page, WizardPageOrder.ColumnOven);
              model.EditorDeviceViews.Add(EditorViewOrder.ColumnOven).Pages.Add(page);

              // The oven symbol joins the ready-for-inject devices just as the pump symbol does.
              plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(plugIn.Symbol);
          }


          // UV Detector

          if (IsUvDetector(plugIn))
          {

              // Pages are built per child device symbol rather than for the detector symbol. If
              // there are no children or the result is null, no model is added and the detector
              // gets no page.
              var children = plugIn.Symbol.ChildrenOfType(Mivotor.Torrerix.DDK.V2.Symbols.Client.SymbolType.Device);
              if (children != null && children.Any())
              {
                  IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);
                  var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.DetectorSlot2);
                  // Each child gets its own UVPage, captioned with the child's name and bound to
                  // that child. All of them share the one DetectorSlot2 view created above.
                  foreach (Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice device in children)
                  {
                      UVPage uvPage = new Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.UVPage();
                      IPage page = model.CreatePage(uvPage, device.Name, device);
                      model.WizardPages.Add(page, WizardPageOrder.DetectorSlot2);
                      deviceView.Pages.Add(page);

                      plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(device);
                  }

                  // After every child is added, the parent detector symbol is added too.
                  plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(plugIn.Symbol);
              }
          }

          // Diode Array Detector
          if(IsDadDetector(plugIn)) { 
              // This follows the UV branch with DADPage and the same UvDetector icon, but it adds
              // neither the children nor the parent to the ready-for-inject devices.
              var children = plugIn.Symbol.ChildrenOfType(Mivotor.Torrerix.DDK.V2.Symbols.Client.SymbolType.Device);
              if (children!=null && children.Any())
              {
                  IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);
                  var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.DetectorSlot2);
                  foreach (Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice device in children)
                  {
                      DADPage dadPage = new Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.DADPage();
                      IPage page = model.CreatePage(dadPage, device.Name, device);
                      model.WizardPages.Add(page, WizardPageOrder.DetectorSlot2);
                      deviceView.Pages.Add(page);
                  }
              }
          }    
      }

      private bool HasDriverID(string id, IEditorPlugIn plugIn)
      {
         // A null plug-in or an empty id gives false. Otherwise CompareTo must return 0, which
         // means the two IDs are equal.
         return plugIn != null && !string.IsNullOrEmpty(id) && plugIn.DriverID.CompareTo(id) == 0;
      }

      private bool IsPump(IEditorPlugIn plugIn)
      {
         return HasDriverID("Mivotor.GalleVan.LC200.Pump", plugIn);
      }

      private bool IsSampler(IEditorPlugIn plugIn)
      {
         return HasDriverID("Mivotor.GalleVan.LC200.AS", plugIn);
      }

      private bool IsUvDetector(IEditorPlugIn plugIn)
      {
         return HasDriverID("Mivotor.GalleVan.LC200.UV", plugIn);
      }

      private bool IsDadDetector(IEditorPlugIn plugIn)
      {
          return HasDriverID("Mivotor.GalleVan.LC200.DAD", plugIn);
      }

      private bool IsOven(IEditorPlugIn plugIn)
      {
         return HasDriverID("Mivotor.GalleVan.LC200.Oven", plugIn);
      }
   }
}
