/*
 * Registers the ICS-4000 device models and their pages with the editor plug-in host. Initialize
 * first adds the pump pages and channels, then a column compartment model with a temperatures
 * page. It adds a power supply model and a suppressor model only when XPath queries on the root
 * symbol find matching devices. An eluent generator model is always added. When EG devices exist,
 * it gets a concentration page and a gradient page for each device. When there are none and a
 * CR-TC device exists, it gets a single CRTCPage instead. Each page goes both into an editor view
 * and into the wizard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.CommonPages;
using Mivotor.DDK.V2.CommonPages.EGPage;
using Mivotor.DDK.V2.CommonPages.SuppressorPage;
using Mivotor.DDK.V2.CommonPages.TemperaturesPage;
using System.Globalization;

namespace Mivotor.DDK.V2.ICS4000.EditorPlugIn
{ 
  [DriverID("ICS-4000")]
  public class PlugIn: IInitEditorPlugIn
  {
    /// <summary>
    /// Matches any Device whose ModelNo property has this exact value; the EG and CR-TC paths below
    /// use the same pattern.
    /// </summary>
    private static readonly string m_SuppressorsXPath = "//Device[Property[@Name='ModelNo' and @Value='ICS-4000-SRS']]";
    /// <summary>
    /// Name of the current-setting child symbol, handed to every SuppressorOptionsPage.
    /// </summary>
    private static readonly string m_CurrentSymbolname = "CurrentSet";

    private static readonly string m_EluentGeneratorXPath = "//Device[Property[@Name='ModelNo' and @Value='ICS-4000-EG']]";
    private static readonly string m_CrtcGeneratorXPath = "//Device[Property[@Name='ModelNo' and @Value='ICS-4000-CRTC']]";
    /// <summary>
    /// Matches any device that has a PowerSupplyType property, whatever its value.
    /// </summary>
    private static readonly string m_PowerSuppliesXPath = "//Device[Property[@Name='PowerSupplyType']]";

    private static readonly string m_CRTCProperty = "CR_TC";

    #region IInitEditorPlugIn Members

    public void Initialize(IEditorPlugIn plugIn)
    {
      // Pump pages and channels are registered before every device model added below.
      PumpHelper.AddPumpPages(plugIn, true);
      PumpHelper.AddChannels(plugIn);

      IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, Properties.Resources.column_compartment);
      // The type string is built from the model's default DeviceName before the next statement
      // replaces that name.
      string name = String.Format(CultureInfo.InvariantCulture, "{0}: {1}", Properties.Resources.DeviceDisplayType, deviceModel.DeviceName);

      deviceModel.DeviceName =Properties.Resources.DeviceDisplayName;
      deviceModel.DeviceType = name;

      // A single page instance, bound to the root symbol, is shared by the editor view and the
      // wizard.
      IPage temperaturesPage = deviceModel.CreatePage(new TemperaturesPage(), Properties.Resources.TemperatureDisplayName, plugIn.Symbol);

      //Model at ICS_40xx/Flow
      deviceModel.EditorDeviceViews.Add(EditorViewOrder.Omitted_1).Pages.Add(temperaturesPage);
      //Wizard at ICS_40xx/Flow
      deviceModel.WizardPages.Add(temperaturesPage, WizardPageOrder.Omitted_1);

      IList<ISymbol> powerSupplySymbols = plugIn.Symbol.SelectSymbols(m_PowerSuppliesXPath);

      // The page is bound to the parent of the first match, so a second power supply adds nothing
      // more.
      if (powerSupplySymbols.Count > 0)
      {
        IDeviceModel powerSupplyModel = plugIn.DeviceModels.Add(plugIn.Symbol, Properties.Resources.auxiliary_power_supply);
        IPage powerSupplyPage = powerSupplyModel.CreatePage(new PowerSupplyPage(), Properties.Resources.PowerSupplyName, powerSupplySymbols[0].Parent);
        powerSupplyPage.Description = Properties.Resources.PowerSupplyName;
        name = String.Format(CultureInfo.InvariantCulture, "{0}: {1}", Properties.Resources.DeviceDisplayType, powerSupplyModel.DeviceName);
        powerSupplyModel.DeviceType = name;
        powerSupplyModel.DeviceName = Properties.Resources.PowerSupplyName;
        powerSupplyModel.EditorDeviceViews.Add(EditorViewOrder.Omitted_1).Pages.Add(powerSupplyPage);
        //Wizard at ICS_40xx/Flow
        powerSupplyModel.WizardPages.Add(powerSupplyPage, WizardPageOrder.Omitted_1);
      }

      IList<ISymbol> suppressors = plugIn.Symbol.SelectSymbols( m_SuppressorsXPath);

      if (suppressors.Count > 0)
      {
        // One view holds all suppressors, and each suppressor gets its own page bound to its own
        // symbol, titled through the format resource.
        IDeviceModel suppressorModel = plugIn.DeviceModels.Add(plugIn.Symbol, Properties.Resources.suppressor);
        //Model at ICS_40xx/Suppressor
        name = String.Format(CultureInfo.InvariantCulture, "{0}: {1}", Properties.Resources.DeviceDisplayType, suppressorModel.DeviceName);
        suppressorModel.DeviceName = Properties.Resources.SuppressorDeviceDsiplayName;
        suppressorModel.DeviceType = name;
        IEditorDeviceView view = suppressorModel.EditorDeviceViews.Add(EditorViewOrder.Suppressor);
        foreach (ISymbol symbol in suppressors)
        {
          string title = String.Format(CultureInfo.CurrentCulture, Properties.Resources.PageNameFormatStringSuppressor, symbol.Name);
          IPage page;
          page = suppressorModel.CreatePage(new SuppressorOptionsPage(String.Empty,m_CurrentSymbolname, true), title, symbol);
          view.Pages.Add(page);

          //Wizard at ICS_40xx/Suppressor
          suppressorModel.WizardPages.Add(page, WizardPageOrder.Suppressor);
        }
      }

      IList<ISymbol> egSymbols = plugIn.Symbol.SelectSymbols(m_EluentGeneratorXPath);
      // May be null; it is checked only in the branch taken when there are no EG devices.
      ISymbol crtcSymbol = plugIn.Symbol.SelectSingleSymbol(m_CrtcGeneratorXPath);

      IDeviceModel egModel = plugIn.DeviceModels.Add(plugIn.Symbol, Properties.Resources.eluent_generator);
      // Unlike the other models, this uses the model's own default DeviceType, giving "default
      // type: default name".
      name = String.Format(CultureInfo.InvariantCulture, "{0}: {1}", egModel.DeviceType, egModel.DeviceName);
      egModel.DeviceName = Properties.Resources.EGDeviceDsiplayName;
      egModel.DeviceType = name;

      if (egSymbols.Count > 0)
      {
        egModel.DeviceName = Properties.Resources.EGDeviceDsiplayName;
        IEditorDeviceView egView = egModel.EditorDeviceViews.Add(EditorViewOrder.EluentGeneratorSymbol);
        int counter = 0;
        // The foreach casts each ISymbol to IDevice, so an element of another type throws
        // InvalidCastException.
        foreach (IDevice egSymbol in egSymbols)
        {
          // A null entry returns from Initialize, so neither it nor any later device gets pages.
          if (egSymbol == null)
            return;        
          // A description is created and registered with the pump subsystem for each device,
          // before that device's pages are built.
          IEluentGeneratorDescription description = CreateEluentGeneratorDescription(plugIn, egSymbol);
          ConcentrationGradientPage gradientPage = new ConcentrationGradientPage(description);
          IPage concentrationGradientPage = egModel.CreatePage(gradientPage,
            String.Format(CultureInfo.CurrentCulture,
            "{0} Concentration Gradient",
            egSymbol.Name), egSymbol);
          // Only the first EG device, where counter is 0, receives the CR-TC symbol; later pages
          // get null. The gradient page is passed in both as an IPage and as its control.
          EgcPage egcPage = new EgcPage(concentrationGradientPage, gradientPage,
            counter == 0?crtcSymbol:null, description);
          IPage eluentGeneratorPage = egModel.CreatePage(egcPage,
            String.Format(CultureInfo.CurrentCulture,
            "{0} Concentration",
            egSymbol.Name), egSymbol);

          // Each device's concentration page is added before its gradient page, in both the view
          // and the wizard, so the pages appear in pairs.
          egView.Pages.Add(eluentGeneratorPage);

          //Wizard at ICS_40xx/EG
          egModel.WizardPages.Add(eluentGeneratorPage, WizardPageOrder.EluentGeneratorSymbol);

          //Wizard at ICS_40xx/EG
          egModel.WizardPages.Add(concentrationGradientPage, WizardPageOrder.EluentGeneratorSymbol);

          egView.Pages.Add(concentrationGradientPage);
          counter++;


        }
      }
      else if (crtcSymbol != null)
      {
        // Without EG devices, the model is renamed for CR-TC. Its page is bound to the root
        // symbol, while CRTCPage reads CR_TC under crtcSymbol.
        egModel.DeviceName = Properties.Resources.CRTCDeviceDsiplayName;
        IPage crtcPage = egModel.CreatePage(new CRTCPage(crtcSymbol), "CR-TC", plugIn.Symbol);
        crtcPage.Description = Properties.Resources.CRTCTitle;
        //Model at ICS_40xx/EG/CR_TC
        egModel.EditorDeviceViews.Add(EditorViewOrder.EluentGeneratorSymbol).Pages.Add(crtcPage);

        //Wizard at ICS_40xx/EG/CR_TC
        egModel.WizardPages.Add(crtcPage, WizardPageOrder.EluentGeneratorSymbol);
      }
    }

    #endregion IInitEditorPlugIn Members

    #region Fommer IDriverInit Members

    /// <summary>
    /// Builds a chain of objects: the device's "Curve" child becomes a curve property, and the
    /// "Concentration" child becomes a gradient property over that curve. The description is then
    /// made from the device and the gradient property, and it is added to the pump subsystem's
    /// EluentGenerators before being returned.
    /// </summary>
    private IEluentGeneratorDescription CreateEluentGeneratorDescription(IEditorPlugIn plugIn, IDevice egSymbol)
    {
      var pumpSubsystem = plugIn.System.PumpSubsystem;

      // Create eluent generator properties
      INumericProperty symbol = egSymbol.Child("Curve") as INumericProperty;
      ICurveProperty curveProperty = pumpSubsystem.CreateCurveProperty(symbol);

      INumericProperty concentrationSymbol = egSymbol.Child("Concentration") as INumericProperty;
      IGradientProperty concentrationProperty = pumpSubsystem.CreateGradientProperty(concentrationSymbol, curveProperty);

      IEluentGeneratorDescription description = pumpSubsystem.CreateEluentGeneratorDescription(egSymbol, concentrationProperty);
      pumpSubsystem.EluentGenerators.Add(description);

      return description;
    }

    #endregion Fommer IDriverInit Members

  }
}
