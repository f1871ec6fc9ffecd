/*
 * Builds the instrument method editor pages for a GC system symbol. Initialize first reads the
 * system's child devices and channels and sorts the devices into role lists (inlets, injectors,
 * columns, aux pressure and heater devices, samplers, valves) by which child properties or
 * attributes they carry. Each classifier removes its matches from the shared m_Devices list, so
 * the order of the Fill calls decides which role a device gets. It then adds oven and fluidic
 * setup pages and hands the role lists to GcPageFactory, keeping oven, injector, inlet, detector
 * and column pages in m_Pages for later lookups by type.
 */
using System.Collections.Generic;

using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
  /// <summary>
  /// The first DriverID value is the same string as DriverId68X0, which CheckFor6890GC compares
  /// against the system symbol's DriverID child.
  /// </summary>
  [DriverID("Mivotor.Agilent.68x0")]
  [DriverID("Mivotor.Agilent.GC7890")]
  public class PlugIn : IInitEditorPlugIn
  {
    private IDevice m_GcSystem;
    private readonly IList<IDevice> m_InletDevices;
    private readonly IList<IDevice> m_InjectorDevices;
    private readonly IList<IDevice> m_AuxPressureDevices;
    private readonly IList<IDevice> m_AuxHeaterDevices;
    private readonly IList<IDevice> m_Columns;
    private readonly IList<IDevice> m_Valves;
    private IList<ColumnPage> m_ColumnPages;
    /// <summary>
    /// Working list of devices not yet classified; it shrinks as each Fill method removes what it
    /// claims, and it may be replaced by the list returned from RemoveSafely.
    /// </summary>
    private List<IDevice> m_Devices;
    private readonly List<IDevice> m_SamplerDevices;
    private readonly List<IChannel> m_Channels;
    private const string GcDeviceType = "GcDeviceType";
    private const string DriverId68X0 = "Mivotor.Agilent.68x0";
    private bool m_Is6890 = false;
    /// <summary>
    /// Oven, injector, inlet, detector and column pages only; sampler, aux and valve pages made by
    /// the factory are not stored here, so GetPages and GetInletPages never return them.
    /// </summary>
    private List<IGcPage> m_Pages;
    private IEditorPlugIn m_EditorPlugIn;

    public PlugIn()
    {
      m_Devices = new List<IDevice>();
      m_Channels = new List<IChannel>();
      m_InletDevices = new List<IDevice>();
      m_Columns = new List<IDevice>();
      m_AuxPressureDevices = new List<IDevice>();
      m_AuxHeaterDevices = new List<IDevice>();
      m_SamplerDevices = new List<IDevice>();
      m_Is6890 = false;
      m_InjectorDevices = new List<IDevice>();
      m_Valves = new List<IDevice>();
    }


    /// <summary>
    /// Returns early, leaving all earlier state unchanged, when the editor symbol is not an
    /// IDevice. The role lists are cleared before refilling so repeated calls do not duplicate
    /// entries.
    /// </summary>
    public void Initialize(IEditorPlugIn plugIn)
    {
      m_GcSystem = plugIn.Symbol as IDevice;
      if (m_GcSystem == null)
        return;

      m_EditorPlugIn = plugIn;

      m_Devices.Clear();
      m_Channels.Clear();
      m_InletDevices.Clear();
      m_Columns.Clear();
      m_AuxPressureDevices.Clear();
      m_AuxHeaterDevices.Clear();
      m_SamplerDevices.Clear();
      m_InjectorDevices.Clear();

      FillDeviceList();
      FillChannelList();
      FillValveList();
      // Runs after the lists are filled but before any page is created, because the factory calls
      // and ColumnPage constructors below take m_Is6890.
      CheckFor6890GC(plugIn.Symbol);

      IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, Resources.gc_oven); // properties.Resources to show the our custom icon instead of the default images in Editor
      deviceModel.DeviceName = deviceModel.DeviceName + " " + Resources.OvenPostFix;

      // Registers the GC system itself as a device that must be ready before an injection.
      plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(m_GcSystem);

      // Create Oven pages
      m_Pages = new List<IGcPage>();
      IEditorDeviceView gcView = deviceModel.EditorDeviceViews.Add(EditorViewOrder.EditorModeBottom);
      // Creates the default temperature ramp description for the oven and sets its wizard ramp
      // type to a temperature ramp.
      GcRampDescription.CreateDefaultTemperatureRampDescription(m_GcSystem).DefaultWizardRampType =
        RampTypes.TemperatureRamp;
      GcOvenPage ovenPage = new GcOvenPage(m_GcSystem);
      m_Pages.Add(ovenPage);
      IPage basicPage = deviceModel.CreatePage(ovenPage, string.Format(Resources.PageCaptionOven, m_GcSystem.Name), plugIn.Symbol);
      deviceModel.WizardPages.Add(basicPage, WizardPageOrder.Basic);
      gcView.Pages.Add(basicPage);

      // create Fluidics setup page 
      IDeviceModel fluidicsSetupDeviceMode = plugIn.DeviceModels.Add(plugIn.Symbol, Resources.fluidic_setup);
      // The fluidic setup page receives this plug-in instance, which gives it access to the
      // internal members such as GetPages, GetInletPages and GetSelectedInjector.
      fluidicsSetupDeviceMode.WizardPages.Add(fluidicsSetupDeviceMode.CreatePage(new FluidicSetupPage(this),
                                                                                 Resources.CaptionFluidicSetup,
                                                                                 plugIn.Symbol),
                                              WizardPageOrder.Timebase);


      // now create the devices pages
      GcPageFactory gcPageFactory = new GcPageFactory(plugIn);
      // Sampler pages are skipped entirely when the system was detected as the 68x0 driver.
      if (!m_Is6890)
        gcPageFactory.CreateSamplerPages(m_SamplerDevices);

      if (m_InjectorDevices != null && m_InjectorDevices.Count > 0)
      {
        // create injector device pages
        IList<IGcPage> injectorPages = gcPageFactory.CreateInjectorPages(m_InjectorDevices, m_Is6890);
        if (injectorPages != null && injectorPages.Count > 0)
          m_Pages.AddRange(injectorPages);
      }

      if (m_InletDevices != null && m_InletDevices.Count > 0)
      {
        // create inlet  device pages
        IList<IGcPage> inletPages = gcPageFactory.CreateInletPages(m_InletDevices, this);
        if (inletPages != null && inletPages.Count > 0)
          m_Pages.AddRange(inletPages);
      }

      if (m_Channels != null && m_Channels.Count > 0)
      {
        // now create channel device pages
        IList<IGcPage> channelPages = gcPageFactory.CreateDetectorPages(m_Channels, m_Is6890);
        if (channelPages != null && channelPages.Count > 0)
          m_Pages.AddRange(channelPages);
      }

      // Also builds m_ColumnPages as a side effect; when it returns true, every column gets a
      // page, not only those that asked to be shown.
      if (NeedToCreateColumnPages())
      {
        // now create column pages
        gcPageFactory.CreateColumnPage(m_ColumnPages);
        foreach (ColumnPage columnPage in m_ColumnPages)
        {
          m_Pages.Add(columnPage);
        }
      }

      // now create the aux pressure devices pages
      gcPageFactory.CreateAuxPressureDevicePages(m_AuxPressureDevices, m_Is6890);

      // now create the aux heater page
      gcPageFactory.CreateAuxHeaterDevicePages(m_AuxHeaterDevices);

      // now create valve pages
      gcPageFactory.CreateValvePages(m_Valves);
    }

    /// <summary>
    /// Collects direct child devices and their child devices, two levels only, then classifies
    /// them. Inlets are claimed first, so a device with both SeptumPurgeFlow and Inject ends up
    /// only as an inlet.
    /// </summary>
    private void FillDeviceList()
    {     
      if (m_GcSystem == null)
        return;

      var children = m_GcSystem.ChildrenOfType(SymbolType.Device);
      if (children == null)
        return;

      foreach (ISymbol child in children)
      {
        if (child == null) continue;

        IDevice device = child as IDevice;
        if (device == null) continue;

        m_Devices.Add(device);

        var subChildern = device.ChildrenOfType(SymbolType.Device);
        if (subChildern == null)
          continue;

        foreach (ISymbol subChild in subChildern)
        {
          if (!(subChild is IDevice)) continue;

          m_Devices.Add(subChild as IDevice);
        }
      }

      FillListofInlets();
      FillListofInjectors();
      FillListOfColumns();

      // Does not remove anything from m_Devices, so aux devices are still present when
      // FillValveList runs.
      FindAllAuxPressureDevicesOnTimebase();

      FillListOfSampler();
    }

    /// <summary>
    /// Adds every channel child through an as-cast, so a child that is not an IChannel is added as
    /// null.
    /// </summary>
    private void FillChannelList()
    {
      if (m_GcSystem == null)
        return;

      var children = m_GcSystem.ChildrenOfType(SymbolType.Channel);
      if (children == null)
        return;

      foreach (ISymbol child in children)
      {
        m_Channels.Add(child as IChannel);
      }
    }

    /// <summary>
    /// A device counts as an inlet if it has SeptumPurgeFlow; or has Type plus any of PurgeFlow,
    /// Mode or TempCtrl; or has Type and both equilibration times but no SplitRatio. For example a
    /// device with Type and Mode but no SeptumPurgeFlow matches the second rule.
    /// </summary>
    private void FillListofInlets()
    {
      if (m_Devices == null || m_Devices.Count == 0)
        return;

      foreach (IDevice device in m_Devices)
      {
        if (device.Child("SeptumPurgeFlow") != null)
        {
          m_InletDevices.Add(device);
          continue;
        }

        if (((device.Child("PurgeFlow") != null) || (device.Child("Mode") != null) || (device.Child("TempCtrl") != null)) && (device.Child("Type") != null))
        {
          m_InletDevices.Add(device);
          continue;
        }

        if ((device.Child("SplitRatio") == null) && (device.Child("PressureEquilibrationTime") != null)
            && (device.Child("FlowEquilibrationTime") != null) && (device.Child("Type") != null))
        {
          m_InletDevices.Add(device);
        }
      }

      try
      {
        m_Devices.RemoveAll(dev => m_InletDevices.Contains(dev));
      }
      catch (System.Exception)
      {
        // use this work-around for ArgumentNullException for ICollection.Contains(null)
        m_Devices = RemoveSafely(m_InletDevices, m_Devices);
      }
    }

    /// <summary>
    /// Claims any remaining device that has an Inject child.
    /// </summary>
    private void FillListofInjectors()
    {
      if (m_Devices == null || m_Devices.Count == 0)
        return;

      foreach (IDevice device in m_Devices)
      {
        if (device.Child("Inject") != null)
        {
          m_InjectorDevices.Add(device);
        }
      }

      try
      {
        m_Devices.RemoveAll(dev => m_InjectorDevices.Contains(dev));
      }
      catch (System.Exception)
      {
        // use this work-around for ArgumentNullException for ICollection.Contains(null)
        m_Devices = RemoveSafely(m_InjectorDevices, m_Devices);
      }
    }

    /// <summary>
    /// A non-empty GcDeviceType attribute decides alone: value 2 with a Pressure child carrying a
    /// non-empty vendor-reserved MaxRampNo is aux pressure, and any other value, or text that does
    /// not parse as an integer, is ignored without falling back to AuxType.
    /// </summary>
    private void FindAllAuxPressureDevicesOnTimebase()
    {
      if (m_Devices == null || m_Devices.Count == 0)
        return;

      foreach (IDevice device in m_Devices)
      {
        string gcDeviceType = device.GetAttribute(GcDeviceType);
        if (!string.IsNullOrEmpty(gcDeviceType))
        {
          int actualGcDeviceType;
          if (int.TryParse(gcDeviceType, out actualGcDeviceType))
          {
            if (actualGcDeviceType == 2)
            {
              ISymbol property = device.Child("Pressure");
              if (property != null)
              {
                string maxRampNoString = property.GetAttribute(AttributeCategory.VendorReserved, "MaxRampNo");
                if (!string.IsNullOrEmpty(maxRampNoString))
                  m_AuxPressureDevices.Add(device);
              }
            }
          }
        }
        else
        {
          // old software section
          INumericProperty auxType = device.Child("AuxType") as INumericProperty;
          if (auxType == null)
            continue;

          int? intAuxValue = (int?) auxType.Value;
          switch (intAuxValue)
          {
            case 0:
              m_AuxHeaterDevices.Add(device);
              continue;

            case 1:
              m_AuxPressureDevices.Add(device);
              continue;

            default:
              continue;
          }
        }
      }
    }

    /// <summary>
    /// A column must have all three of Diameter, Length and FilmThickness.
    /// </summary>
    private void FillListOfColumns()
    {
      if (m_Devices == null || m_Devices.Count == 0)
        return;

      foreach (IDevice device in m_Devices)
      {
        if ((device.Child("Diameter") != null) && (device.Child("Length") != null) && (device.Child("FilmThickness") != null))
          m_Columns.Add(device);
      }

      try
      {
        m_Devices.RemoveAll(dev => m_Columns.Contains(dev));
      }
      catch (System.Exception)
      {
        // use this work-around for ArgumentNullException for ICollection.Contains(null)
        m_Devices = RemoveSafely(m_Columns, m_Devices);
      }
    }

    /// <summary>
    /// Any one of the three barcode reader or mixing children is enough to mark a sampler.
    /// </summary>
    private void FillListOfSampler()
    {
      if (m_Devices == null || m_Devices.Count == 0)
        return;

      foreach (IDevice device in m_Devices)
      {
        if ((device.Child("UseBCR") != null) || (device.Child("UseMixing") != null) ||
            (device.Child("UseBarCodeReaderHeating") != null))
        {
          m_SamplerDevices.Add(device);
        }
      }

      try
      {
        m_Devices.RemoveAll(dev => m_SamplerDevices.Contains(dev));
      }
      catch (System.Exception)
      {
        // use this work-around for ArgumentNullException for ICollection.Contains(null)
        m_Devices = RemoveSafely(m_SamplerDevices, m_Devices);
      }
    }

    /// <summary>
    /// Runs after FillDeviceList, so it only sees devices left unclaimed by inlets, injectors,
    /// columns and samplers. A device qualifies with Position alone, or with all of State, On and
    /// Off.
    /// </summary>
    private void FillValveList()
    {
      if (m_Devices == null || m_Devices.Count == 0)
        return;

      foreach (IDevice device in m_Devices)
      {
        if (device == null)
          continue;

        if ((device.Child("Position") != null)
          || (((device.Child("State") != null) && (device.Child("On") != null) ) && (device.Child("Off") != null)))
        {
            m_Valves.Add(device);
        }
      }

      try
      {
        m_Devices.RemoveAll(dev => m_Valves.Contains(dev));
      }
      catch (System.Exception)
      {
        // use this work-around for ArgumentNullException for ICollection.Contains(null)
        m_Devices = RemoveSafely(m_Valves, m_Devices);
      }
    }

    /// <summary>
    /// Returns whether any column page reports it needs display. With three columns where only the
    /// second reports true, the result is true and all three pages are kept.
    /// </summary>
    private bool NeedToCreateColumnPages()
    {
      if (m_Columns == null || m_Columns.Count == 0)
        return false;

      bool visible = false;
      m_ColumnPages = new List<ColumnPage>(m_Columns.Count);
      foreach (IDevice device in m_Columns)
      {
        ColumnPage columnPage = new ColumnPage(device, m_Is6890, this);
        m_ColumnPages.Add(columnPage);
        visible |= columnPage.NeedToDisplayColumnPage();
      }

      return visible;
    }

    /// <summary>
    /// Resets the flag first, so a missing master or a DriverID child that is not an
    /// IStringProperty leaves it false.
    /// </summary>
    private void CheckFor6890GC(ISymbol master)
    {
      m_Is6890 = false;

      if (master == null)
        return;

      IStringProperty stringProperty = master.Child("DriverID") as IStringProperty;
      if (stringProperty != null)
        m_Is6890 = stringProperty.Value == DriverId68X0;
    }

    /// <summary>
    /// Gets all page of a specific type
    /// </summary>
    /// <typeparam name="T">specific type</typeparam>
    /// <returns></returns>
    internal ICollection<IGcPage> GetPages<T>()
    {
      // Returns null rather than an empty collection when no pages exist, so callers must check
      // for null.
      if (m_Pages == null || m_Pages.Count == 0)
        return null;

      try
      {
        return m_Pages.FindAll(elem => elem is T);
      }
      catch (System.Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Gets all page implemented the IInletPage interface.
    /// </summary>
    /// <returns></returns>
    internal ICollection<IInletPage> GetInletPages()
    {
      // Same null-on-empty rule as GetPages; a non-empty page list with no inlet pages yields an
      // empty collection instead.
      if (m_Pages == null || m_Pages.Count == 0)
        return null;

      try
      {
        ICollection<IInletPage> inletPages = new List<IInletPage>();
        foreach (IGcPage gcPage in m_Pages)
        {
          if (gcPage is IInletPage)
            inletPages.Add(gcPage as IInletPage);
        }
        return inletPages;
      }
      catch (System.Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Removes the first occurrence of each listed device from masterList in place and returns the
    /// same list instance, so the caller's assignment keeps m_Devices pointing at it.
    /// </summary>
    private List<IDevice> RemoveSafely(ICollection<IDevice> toRemove, List<IDevice> masterList)
    {
      if (toRemove != null && toRemove.Count > 0 && masterList != null)
      {
        foreach (IDevice device in toRemove)
        {
          masterList.Remove(device);
        }
      }

      return masterList;
    }

    /// <summary>
    /// Function to get the current injector device from the Subsystem. Blank if there is no injector device
    /// </summary>
    internal IInjectorDevice GetSelectedInjector()
    {
      // m_EditorPlugIn is only set once Initialize has seen a device symbol, so this returns null
      // before then.
      if (m_EditorPlugIn != null)
        return m_EditorPlugIn.System.InjectorSubsystem.InjectorDevices.SelectedInjector;

      return null;
    }

    /// <summary>
    /// Exposes the result of CheckFor6890GC to pages such as ColumnPage and FluidicSetupPage that
    /// receive this plug-in.
    /// </summary>
    internal bool Is6890
    {
      get { return m_Is6890; }
    }
  }
}
