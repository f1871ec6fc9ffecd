/*
 * Builds the editor and wizard pages for a GC instrument method from lists of devices, channels or
 * ready-made column pages. Each Create method first checks that its input is non-empty. It then
 * adds one device model to the injected plugin's DeviceModels using a resource and the plugin
 * Symbol, and appends a suffix to that model's name. Next it adds an editor view at a fixed order
 * and creates a page per input item, registering each page both as a wizard page and in the view.
 * The stored IEditorPlugIn is the only shared state. A second call with non-empty input adds
 * another model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using IDevice = Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;
using IChannel = Mivotor.Torrerix.DDK.V2.Symbols.Client.IChannel;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    internal class GcPageFactory
    {

        #region Fields

        /// <summary>
        /// cached plugin ref
        /// </summary>
        private readonly IEditorPlugIn m_PlugIn;

        #endregion fields

        #region Constructors

        /// <summary>
        /// Rejects a null plugin up front, so every Create method can use m_PlugIn.DeviceModels and
        /// m_PlugIn.Symbol without checking.
        /// </summary>
        public GcPageFactory(IEditorPlugIn plugIn)
        {
            if (plugIn == null)
            {
                throw new ArgumentNullException("plugIn");
            }
            m_PlugIn = plugIn;
        }
        #endregion constructors

        #region Methods

        /// <summary>
        /// Returns the inlet pages it created, or null when inlets is null or empty. The plugIn
        /// argument is only handed to each MasterInletPage. Models, captions and symbols all come
        /// from the IEditorPlugIn stored in the constructor.
        /// </summary>
        public IList<IGcPage> CreateInletPages(IList<IDevice> inlets, PlugIn plugIn)
        {
            if (inlets != null && inlets.Count > 0)
            {
                var result = new List<IGcPage>(inlets.Count);

                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.gc_inlet);

                // Adds a space and the resource suffix to the name the new model was given by
                // DeviceModels.Add.
                model.DeviceName += " " + Properties.Resources.InletsPostFix;

                // View orders in this class: injectors and samplers use Order0, inlets Order1,
                // columns and auxiliary devices Order2, detectors and valves Order3.
                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order1 );

                // Declared outside the loop and reassigned for each inlet, so it always refers to
                // the current device's page.
                IInletPage page;
                foreach (var device in inlets)
                {
                    // The inlet type falls back to Generic in four cases: there is no TypeId
                    // child, the child is not an INumericProperty, its value is null, or its
                    // integer value is not a defined InletType member. Only a defined member
                    // replaces the default.
                    var typedId = device.Child("TypeId") as INumericProperty;
                    var id = InletType.Generic;
                    if (typedId != null)
                    {
                        if (typedId.Value != null)
                        {
                            if (Enum.IsDefined(typeof(InletType), (int)typedId.Value.Value))
                            {
                                id = (InletType)(int)typedId.Value.Value;
                            }
                        }
                    }

                    page = new MasterInletPage(device, id, plugIn);

                    // The page goes into the returned list whether or not CreatePage below yields
                    // a model page.
                    result.Add(page);
                    var modelPage = model.CreatePage(
                        page as System.Windows.Forms.UserControl,
                        string.Format(Properties.Resources.PageCaption, device.Name),
                        m_PlugIn.Symbol);
                    // With gradient support, the main page is registered right here. modelPage is
                    // then reassigned to the gradient page, so the shared block below registers
                    // the gradient page second. Without gradient support, that block registers the
                    // main page instead. Each inlet therefore adds one or two pages, main page
                    // first.
                    if (page.HasGradientSupport)
                    {
                        model.WizardPages.Add(modelPage, WizardPageOrder.Order1);
                        deviceView.Pages.Add(modelPage);

                        // The cast succeeds because page was just constructed as a MasterInletPage
                        // in this iteration.
                        var gradientPage = (page as MasterInletPage).GradientPage;
                        modelPage = model.CreatePage(
                        gradientPage as System.Windows.Forms.UserControl,
                        string.Format(Properties.Resources.GradientPageCaption, device.Name),
                        m_PlugIn.Symbol);
                    }
                    // Registers the page only when CreatePage returned one. In the gradient branch
                    // this applies to the gradient page only.
                    if (modelPage != null)
                    {
                        model.WizardPages.Add(modelPage, WizardPageOrder.Order1);
                        deviceView.Pages.Add(modelPage);
                    }
                }

                return result;
            }
            return null;
        }

        /// <summary>
        /// Takes column pages that already exist rather than devices, and returns nothing. It also
        /// does nothing for a null or empty list. Captions use each column's DeviceName.
        /// </summary>
        public void CreateColumnPage(IList<ColumnPage> columns)
        {
            if (columns != null && columns.Count > 0)
            {
                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.gc_column);

                model.DeviceName += " " + Properties.Resources.ColumnPostFix;

                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order2);

                foreach (var column in columns)
                {
                    var modelPage = model.CreatePage(
                        column,
                        string.Format(Properties.Resources.PageCaption, column.DeviceName),
                        m_PlugIn.Symbol);
                    model.WizardPages.Add(modelPage, WizardPageOrder.Order2);
                    deviceView.Pages.Add(modelPage);
                }
            }
        }

        /// <summary>
        /// Makes one DetectorPage per channel, passing the stored plugin and the is6890 flag.
        /// Returns the pages in channel order, or null for a null or empty list.
        /// </summary>
        public IList<IGcPage> CreateDetectorPages(IList<IChannel> detectorChannels, bool is6890)
        {
            if (detectorChannels != null && detectorChannels.Count > 0)
            {
                var result = new List<IGcPage>(detectorChannels.Count);

                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.gc_generic_detector);

                model.DeviceName += " " + Properties.Resources.DetectorsPostFix;

                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order3);

                foreach (var channel in detectorChannels)
                {
                    var page = new DetectorPage(channel, m_PlugIn, is6890);
                    result.Add(page);
                    var modelPage = model.CreatePage(page,
                        string.Format(Properties.Resources.PageCaption, channel.Name),
                        m_PlugIn.Symbol);
                    model.WizardPages.Add(modelPage, WizardPageOrder.Order3);
                    deviceView.Pages.Add(modelPage);
                }

                return result;
            }
            return null;
        }

        /// <summary>
        /// Each injector gets a main InjectorPage and, depending on that page's two Show checks, an
        /// injector-mode page and an injector-speed page, in that order. Every page is registered
        /// at Order0. Only the main pages are returned; null is returned for a null or empty list.
        /// </summary>
        public IList<IGcPage> CreateInjectorPages(IList<IDevice> injectors, bool is6890)
        {
            if (injectors != null && injectors.Count > 0)
            {
                var result = new List<IGcPage>(injectors.Count);

                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.autosampler);

                model.DeviceName += " " + Properties.Resources.InjectorPostFix;

                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order0);

                foreach (var device in injectors)
                {
                    var page = new InjectorPage(device, is6890);
                    result.Add(page);
                    var modelPage = model.CreatePage(page,
                        string.Format(Properties.Resources.PageCaption, device.Name),
                        m_PlugIn.Symbol);
                    model.WizardPages.Add(modelPage, WizardPageOrder.Order0);
                    deviceView.Pages.Add(modelPage);

                    // Checked only after the main page is registered, so a mode page always
                    // follows its own main page in both the wizard and the view.
                    if (page.ShowAdditionalInjectorPage())
                    {
                        var subpage = new Additional7693AInjectorPage(device, is6890);
                        modelPage = model.CreatePage(subpage,
                        String.Format(Properties.Resources.PageCaptionInjectorMode, device.Name),
                        m_PlugIn.Symbol);
                        model.WizardPages.Add(modelPage, WizardPageOrder.Order0);
                        deviceView.Pages.Add(modelPage);
                        // Attaches the extra page to the main InjectorPage after it has been
                        // registered with the model.
                        page.AddSubPages(subpage);
                    }
                    if (page.ShowAdditionalInjectorPage2())
                    {
                        var subpage = new SecondAdditional7693AInjectorPage(device);
                        modelPage = model.CreatePage(subpage,
                        String.Format(Properties.Resources.PageCaptionInjectorSpeed, device.Name),
                        m_PlugIn.Symbol);
                        model.WizardPages.Add(modelPage, WizardPageOrder.Order0);
                        deviceView.Pages.Add(modelPage);
                        page.AddSubPages(subpage);
                    }
                }

                return result;
            }
            return null;
        }

        /// <summary>
        /// Unlike the heater method, this always builds a selection model and an
        /// AuxModuleSelectionPage listing every device name, even when there is only one device.
        /// That selection page's model page is added to the pressure model's wizard pages but not
        /// to its editor view.
        /// </summary>
        public void CreateAuxPressureDevicePages(IList<IDevice> auxDevices, bool is6890)
        {
            if (auxDevices != null && auxDevices.Count > 0)
            {
                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.auxiliary_pressure_gauge);

                model.DeviceName += " " + Properties.Resources.AuxiliaryPressPostFix;

                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order2);

                AuxModuleSelectionPage selectionPage = null;
                var selModel = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.fluidic_setup);

                // Assigned unconditionally, so in this method every device page below is added to
                // the selection page.
                selectionPage = new AuxModuleSelectionPage
                    (auxDevices.Select(elem => elem.Name), AuxModuleSelectionPageType.Pressure);
                var modelPage = selModel.CreatePage(selectionPage,
                                                   Properties.Resources.CaptionAuxDeviceSelectionPage,
                                                   m_PlugIn.Symbol);
                model.WizardPages.Add(modelPage, WizardPageOrder.Order2);

                foreach (var device in auxDevices)
                {
                    // Devices with a PneumaticsCtrl child get a MasterPcmPage. All others get a
                    // ramp-grid GradientPage for the Pressure property.
                    if (device.Child("PneumaticsCtrl") != null)
                    {
                        var page = new MasterPcmPage(device);
                        if (selectionPage != null)
                        {
                            selectionPage.Add(page);
                        }

                        modelPage = model.CreatePage(
                         page as System.Windows.Forms.UserControl,
                         string.Format(Properties.Resources.PcmCaption, device.Name),
                         m_PlugIn.Symbol);
                        // The PCM page is registered only when CreatePage returned a model page.
                        if (modelPage != null)
                        {
                            model.WizardPages.Add(modelPage, WizardPageOrder.Order2);
                            deviceView.Pages.Add(modelPage);
                        }
                    }
                    else
                    {

                        GcRampGrid.GcRampDescription description;
                        // The two descriptions differ only in the control property name passed as
                        // the third argument. The is6890 flag picks which one is used.
                        if (is6890)
                        {
                            description = new GcRampGrid.GcRampDescription(
                          device, "Pressure", "PresCtrl", "Pressure.Nominal");
                        }
                        else
                        {
                            description = new GcRampGrid.GcRampDescription(
                  device, "Pressure", "PressCtrl", "Pressure.Nominal");
                        }
                        // Each ramp page offers constant, ramped, disabled and use-current modes.
                        // Constant is the default for the wizard.
                        description.AddSupportedRampMode(
                            GcRampGrid.RampTypes.Constant,
                            Properties.Resources.Text_ConstantPressure);
                        description.AddSupportedRampMode(
                            GcRampGrid.RampTypes.Ramp,
                            Properties.Resources.Text_RampedPressure);
                        description.AddSupportedRampMode(
                            GcRampGrid.RampTypes.Disabled,
                            Properties.Resources.Text_Disabled);
                        description.AddSupportedRampMode(
                            GcRampGrid.RampTypes.Current,
                            Properties.Resources.Text_UseCurrentSettings);
                        description.DefaultWizardRampType = GcRampGrid.RampTypes.Constant;

                        var page = new GradientPage(device, description, true);
                        if (selectionPage != null)
                        {
                            selectionPage.Add(page);
                        }


                        modelPage = model.CreatePage(
                            page as System.Windows.Forms.UserControl,
                            string.Format(Properties.Resources.GradientPageCaption, device.Name),
                            m_PlugIn.Symbol);
                        model.WizardPages.Add(modelPage, WizardPageOrder.Order2);
                        deviceView.Pages.Add(modelPage);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one Temperature ramp page per auxiliary heater, in the same way as the non-PCM
        /// pressure branch above. The difference is how the wizard is set up, which depends on how
        /// many devices there are.
        /// </summary>
        public void CreateAuxHeaterDevicePages(IList<IDevice> auxDevices)
        {
            if (auxDevices != null && auxDevices.Count > 0)
            {
                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.gc_oven);

                model.DeviceName += " " + Properties.Resources.AuxiliaryHeaterPostFix;

                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order2);

                AuxModuleSelectionPage selectionPage = null;
                // A selection page is created only for two or more heaters. For example, three
                // heaters produce a selection page listing three names, and each heater's page is
                // added to it. A single heater gets no selection model at all.
                if (auxDevices.Count > 1)
                {
                    var selModel = m_PlugIn.DeviceModels.Add(
                        m_PlugIn.Symbol,
                        Properties.Resources.fluidic_setup);

                    selectionPage = new AuxModuleSelectionPage
                        (auxDevices.Select(elem => elem.Name), AuxModuleSelectionPageType.Temperature);

                    var modelPage = selModel.CreatePage(selectionPage,
                                                       Properties.Resources.CaptionAuxDeviceSelectionPage,
                                                       m_PlugIn.Symbol);

                    model.WizardPages.Add(modelPage, WizardPageOrder.Order2);
                }

                foreach (var device in auxDevices)
                {
                    // Uses the same four ramp modes and Constant default as the pressure ramp
                    // pages, applied to the Temperature property.
                    var description = new GcRampGrid.GcRampDescription(
                            device, "Temperature", "TempCtrl", "Temperature.Nominal");
                    description.AddSupportedRampMode(
                        GcRampGrid.RampTypes.Constant,
                        Properties.Resources.Text_ConstantTemperature);
                    description.AddSupportedRampMode(
                        GcRampGrid.RampTypes.Ramp,
                        Properties.Resources.Text_RampedTemperature);
                    description.AddSupportedRampMode(
                        GcRampGrid.RampTypes.Disabled,
                        Properties.Resources.Text_Disabled);
                    description.AddSupportedRampMode(
                        GcRampGrid.RampTypes.Current,
                        Properties.Resources.Text_UseCurrentSettings);
                    description.DefaultWizardRampType = GcRampGrid.RampTypes.Constant;

                    var page = new GradientPage(device, description, true);
                    if (selectionPage != null)
                    {
                        selectionPage.Add(page);
                    }

                    var modelPage = model.CreatePage(
                        page as System.Windows.Forms.UserControl,
                        string.Format(Properties.Resources.GradientPageCaption, device.Name),
                        m_PlugIn.Symbol);
                    model.WizardPages.Add(modelPage, WizardPageOrder.Order2);
                    deviceView.Pages.Add(modelPage);

                    // With exactly one heater there is no selection page, so the page itself is
                    // marked to show in the wizard. With several heaters, the flag is left as
                    // GradientPage sets it, and the pages are added to the selection page above.
                    if (auxDevices.Count == 1)
                    {
                        page.ShowPageInWizard = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one SamplerPage per device to a model named with the sampler suffix, at Order0.
        /// This is the same view order as injectors, and it uses the same autosampler resource. No
        /// pages are returned.
        /// </summary>
        public void CreateSamplerPages(IList<IDevice> sampler)
        {
            if (sampler != null && sampler.Count > 0)
            {
                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.autosampler);

                model.DeviceName += " " + Properties.Resources.SamplerPostFix;

                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order0);

                foreach (var device in sampler)
                {
                    var modelPage = model.CreatePage(new SamplerPage(device),
                        string.Format(Properties.Resources.PageCaption, device.Name),
                        m_PlugIn.Symbol);
                    model.WizardPages.Add(modelPage, WizardPageOrder.Order0);
                    deviceView.Pages.Add(modelPage);
                }
            }
        }

        /// <summary>
        /// Each valve device gets a TimedEventsPage with an event caption, registered at Order3
        /// alongside detectors. The method does nothing for a null or empty list.
        /// </summary>
        public void CreateValvePages(IList<IDevice> valveDevices)
        {
            if (valveDevices != null && valveDevices.Count > 0)
            {
                var model = m_PlugIn.DeviceModels.Add(
                    m_PlugIn.Symbol,
                    Properties.Resources.stopwatch);

                model.DeviceName += " " + Properties.Resources.ValvesPostFix;

                var deviceView = model.EditorDeviceViews.Add(EditorViewOrder.Order3);

                foreach (var device in valveDevices)
                {
                    var page = new TimedEventsPage(device);

                    var modelPage = model.CreatePage(page,
                        String.Format(Properties.Resources.PageEventCaption, device.Name),
                        m_PlugIn.Symbol);
                    model.WizardPages.Add(modelPage, WizardPageOrder.Order3);
                    deviceView.Pages.Add(modelPage);
                }
            }
        }

        #endregion methods
    }
}
