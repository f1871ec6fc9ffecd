/*
 * Registers an instrument's startup, shutdown and standby settings and tasks with a SmartX host.
 * Initialize stores the host, then builds the internal pump's flow devices, which fill the
 * startup, shutdown and standby device nodes. The temperature tasks are then attached to those
 * nodes, so the call order matters. The external pump's ripple limit and each CR-TC temperature
 * become selectable advanced property nodes, each with a task, and every matching suppressor
 * device gets startup and shutdown objects.
 */
using Mivotor.DDK.V2.CommonTasks.SmartXPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Write;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.DDK.V2.ICS4500.SmartXPlugIn.Properties;

namespace Mivotor.DDK.V2.ICS4500.SmartXPlugIn
{
    [DriverID("Integrion")]
    public class PlugIn : IInitSmartXPlugIn
    {

        #region Member Variables
        /// <summary>
        /// XPath template whose {0} is filled with the string value of the symbol's PumpDeviceName
        /// child, matching pump devices whose HardwareVersion property equals that value.
        /// </summary>
        private const string m_IntegrionPumpXPath = "//Device" +
                                  "[Property[@Name='ModelNo' and @Value='Integrion HPIC Pump']" +
                                  " and Property[@Name='HardwareVersion' and @Value='{0}']]";
        /// <summary>
        /// XPath template whose {0} is filled with the plug-in symbol's Name; for a symbol named
        /// "Pump_1" it selects SRS devices whose PumpDeviceName property is 'Pump_1'.
        /// </summary>
        private static readonly string m_SuppressorsXPath = "//Device" +
                                  "[Property[@Name='ModelNo' and @Value='Integrion-SRS']" +
                                  " and Property[@Name='PumpDeviceName' and @Value='{0}']]";
        /// <summary>
        /// Same pattern as the suppressor query, but it matches CR-TC devices linked to this pump
        /// by their PumpDeviceName property.
        /// </summary>
        private static readonly string m_CrtcXPath = "//Device" +
                                  "[Property[@Name='ModelNo' and @Value='Integrion-CRTC']" +
                                  " and Property[@Name='PumpDeviceName' and @Value='{0}']]";

        /// <summary>
        /// Set only when the internal pump yields exactly one startup flow device; otherwise it is
        /// still null when the temperature tasks receive it.
        /// </summary>
        private ISmartXDeviceNode StartupDeviceNode
        {
            get;
            set;
        }

        private ISmartXDeviceNode ShutdownDeviceNode
        {
            get;
            set;
        }

        private ISmartXDeviceNode StandbyDeviceNode
        {
            get;
            set;
        }

        private ISmartXPlugIn SmartXPlugIn
        {
            get;
            set;
        }

        private Temperature.InstalledTemperatures InstalledTemperatures
        {
            get;
            set;
        }

        private IStartupTaskCollection Tasks
        {
            get;
            set;
        }
        #endregion Member Variables

        public PlugIn()
        {
        }

        #region IInitSmartXPlugIn Members

        /// <summary>
        /// Initializes the SmartX plugin.
        /// </summary>
        /// <param name="plugIn">The ISmartXPlugIn implementation.</param>
        public void Initialize(ISmartXPlugIn plugIn)
        {
            // Stored first because every Initialize method below reads the host through this
            // property.
            SmartXPlugIn = plugIn;

            // Must run before InitializeTemperatures, which passes the device nodes set here into
            // its tasks.
            InitializeInternalPump();
            InitializeExternalPump();
            InitializeTemperatures();
            InitializeSRS();
            InitializeCrtc();
        }

        #endregion IInitSmartXPlugIn Members

        #region Private Methods

        private void InitializeSRS()
        {
            // The format inserts this symbol's own name, so only suppressors tied to this pump are
            // found.
            string xpath = string.Format(m_SuppressorsXPath, SmartXPlugIn.Symbol.Name);
            var suppressorDevices = SmartXPlugIn.Symbol.SelectSymbols(xpath);

            foreach (ISymbol device in suppressorDevices)
            {
                // Neither instance is kept after the loop, so whatever they contribute happens
                // inside their constructors.
                SuppressorStartup suppressorStartup = new SuppressorStartup(SmartXPlugIn, device);
                SuppressorShutdown suppressorShutdown = new SuppressorShutdown(SmartXPlugIn, device);
            }
        }

        private void InitializeTemperatures()
        {
            // Inspects the symbol to learn which thermal controls exist; the column and
            // compartment checks below are independent, so either, both or neither may get tasks.
            InstalledTemperatures = new Temperature.InstalledTemperatures(SmartXPlugIn.Symbol);
            if (InstalledTemperatures.ColumnTCInstalled)
            {
                // The startup task targets the startup node, and the shutdown task below targets
                // both the shutdown and standby nodes.
                Temperature.TemperatureStartup columnStartupTask =
                new Temperature.TemperatureStartup(SmartXPlugIn, StartupDeviceNode,
                InstalledTemperatures.ColumnTCName, Temperature.CategoryNodeID.ColumnTemperatureID, false);
                Temperature.TemperatureShutdown columnShutdownTask =
                new Temperature.TemperatureShutdown(SmartXPlugIn, ShutdownDeviceNode, StandbyDeviceNode,
                InstalledTemperatures.ColumnTCName, Temperature.CategoryNodeID.ColumnTemperatureID, false);
            }

            if (InstalledTemperatures.CompartmentTCInstalled)
            {
                Temperature.TemperatureStartup compartmentStartupTask =
                new Temperature.TemperatureStartup(SmartXPlugIn, StartupDeviceNode,
                InstalledTemperatures.CompartmentTCName, Temperature.CategoryNodeID.CompartmentTemperatureID, false);
                Temperature.TemperatureShutdown compartmentShutdownTask =
                new Temperature.TemperatureShutdown(SmartXPlugIn, ShutdownDeviceNode, StandbyDeviceNode,
                InstalledTemperatures.CompartmentTCName, Temperature.CategoryNodeID.CompartmentTemperatureID, false);
            }
        }

        /// <summary>
        /// Global idle and run methods for the internal pump module
        /// </summary>
        private void InitializeInternalPump()
        {
            // Flow devices are read once and shared by both the startup and shutdown builders.
            var flowDevices = PumpHelper.GetFlowDevicesFromPumpModule(SmartXPlugIn.Symbol);

            var startupFlowDevices = PumpHelper.CreateStartupFlowDevices(SmartXPlugIn, flowDevices);

            // The startup module is built only for its constructor's effect, since the local is
            // not used again.
            var smartStartupFlowModule = new SmartStartupFlowModule(SmartXPlugIn, SmartXPlugIn.Symbol, startupFlowDevices);

            var shutdownFlowDevices = PumpHelper.CreateShutdownFlowDevices(SmartXPlugIn, flowDevices, false);

            // With zero or several startup flow devices there is no single node, so
            // StartupDeviceNode is left unchanged.
            if (startupFlowDevices.Count == 1)
            {
                StartupDeviceNode = startupFlowDevices[0].DeviceNode;
            }

            // Shutdown and standby nodes are taken together from the same single shutdown flow
            // device, under the same one-device rule.
            if (shutdownFlowDevices.Count == 1)
            {
                ShutdownDeviceNode = shutdownFlowDevices[0].ShutdownDeviceNode;
                StandbyDeviceNode = shutdownFlowDevices[0].StandbyDeviceNode;
            }
        }

        /// <summary>
        /// Initialize the External Pump Rippler setting if present
        /// </summary>
        private void InitializeExternalPump()
        {
            // Do not used the pump device name directly because different pump uses different device name
            IStringProperty pumpDeviceName = SmartXPlugIn.Symbol.Child("PumpDeviceName") as IStringProperty;
            // Fills the pump XPath with the PumpDeviceName value instead of a fixed name.
            string xpath = string.Format(m_IntegrionPumpXPath, pumpDeviceName.Value);
            IList<ISymbol> pumpDevices = SmartXPlugIn.Symbol.SelectSymbols(xpath);
            // When several pumps match, only the first is used; when none match, nothing is
            // registered.
            if (pumpDevices.Count > 0)
            {
                // Child path built from the pump's name; for a pump named "P1" it is "P1_"
                // followed by the Pressure resource, a dot, and the Ripple_UpperLimit resource.
                string saRipplePath = pumpDevices[0].Name + "_" + Resources.Pressure + "." + Resources.Ripple_UpperLimit;
                INumericProperty pressureRipple = pumpDevices[0].Child(saRipplePath) as INumericProperty;

                // A missing or non-numeric ripple property skips all registration for the external
                // pump.
                if (pressureRipple != null)
                {
                    // Registers the pump under the Flow category, and the ripple setting hangs
                    // below it through a Pressure category node.
                    ISmartXDeviceNode deviceNode = SmartXPlugIn.SmartStartup.Settings.RegisterDevice(DeviceCategory.Flow, pumpDevices[0]);
                    // Create category
                    ISmartXCategoryNode categoryNode = SmartXPlugIn.SmartStartup.Settings.CreateCategoryNode(
                        new SettingsID(pumpDevices[0], "rippleLimitPath"), Resources.Pressure);
                    // Selectable and advanced, so the category is offered for optional selection
                    // as an advanced setting.
                    categoryNode.SetSelectable(true);
                    categoryNode.IsAdvancedSetting = true;
                    // Assign Category to device
                    deviceNode.Children.Add(categoryNode);

                    // create property node
                    ISmartXPropertyNode rippleMaxLimitsNode = SmartXPlugIn.SmartStartup.Settings.CreatePropertyNode(pressureRipple,
                        Resources.Ripple_UpperLimit, 2.0 /* default value */ );
                    // The node offers 2.0 as its default value, while UseOnlineValue makes it take
                    // the device's current value; its task runs in the Initialization stage.
                    rippleMaxLimitsNode.SetSelectable(true);
                    rippleMaxLimitsNode.IsAdvancedSetting = true;
                    rippleMaxLimitsNode.UseOnlineValue = true;

                    // Add property to category
                    categoryNode.Children.Add(rippleMaxLimitsNode);

                    // create task
                    SmartXPlugIn.SmartStartup.Tasks.Add(
                        new SimplePropertyTask(rippleMaxLimitsNode, SmartStartupStage.Initialization.ToString()),
                        DeviceCategory.Flow);
                }
            }
        }

        /// <summary>
        /// Initialize the CR-TC setting
        /// </summary>
        private void InitializeCrtc()
        {
            // Each CR-TC device linked to this pump by name is handled on its own, so several may
            // be registered.
            string xpath = string.Format(m_CrtcXPath, SmartXPlugIn.Symbol.Name);
            var crtcDevices = SmartXPlugIn.Symbol.SelectSymbols(xpath);

            foreach (ISymbol device in crtcDevices)
            {
                string saTemperature = Resources.CR_TC;
                // The variable named pressureRipple holds the CR-TC temperature property read from
                // the device here.
                INumericProperty pressureRipple = device.Child(saTemperature) as INumericProperty;

                if (pressureRipple != null)
                {
                    // Unlike the ripple limit, the property node is attached directly to the
                    // device node, with no category node between them.
                    ISmartXDeviceNode deviceNode = SmartXPlugIn.SmartStartup.Settings.RegisterDevice(DeviceCategory.Temperature, device);

                    // create property node
                    ISmartXPropertyNode crtcTemperatureNode = SmartXPlugIn.SmartStartup.Settings.CreatePropertyNode(
                        pressureRipple, Resources.CR_TC, 1.0 /* default value */ );
                    // Default 1.0 is offered, and the task created below runs in the Equilibration
                    // stage under the Temperature category.
                    crtcTemperatureNode.SetSelectable(true);
                    crtcTemperatureNode.IsAdvancedSetting = true;
                    crtcTemperatureNode.UseOnlineValue = true;

                    // Add property to category
                    deviceNode.Children.Add(crtcTemperatureNode);

                    // create task
                    SmartXPlugIn.SmartStartup.Tasks.Add(
                        new SimplePropertyTask(crtcTemperatureNode, SmartStartupStage.Equilibration.ToString()),
                        DeviceCategory.Temperature);
                }
            }
        }

        #endregion
    }
}
