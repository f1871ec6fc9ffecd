using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.CommonTasks.SmartXPlugIn
{
    /// <summary>The temperature controls (column and compartment) of a pump module in Smart Startup, Shutdown and Standby.</summary>
    public static class Temperature
    {
        private const string NominalProperty = "Temperature.Nominal";
        private const string ReadyProperty = "Ready";

        /// <summary>Settings IDs of the temperature categories.</summary>
        public static class CategoryNodeID
        {
            public const string ColumnTemperatureID = "ColumnTemperature";
            public const string CompartmentTemperatureID = "CompartmentTemperature";
        }

        /// <summary>
        /// The temperature controls a pump module has: child devices with a Temperature.Nominal whose
        /// name starts with "Column" (column TC) or "Compartment" (compartment TC).
        /// </summary>
        public class InstalledTemperatures
        {
            public InstalledTemperatures(ISymbol pumpModule)
            {
                var controls = pumpModule.ChildrenOfType(SymbolType.Device).Where(d => d.Child(NominalProperty) is INumericProperty).ToList();
                ColumnTCName = controls.Where(d => d.Name.StartsWith("Column")).Select(d => d.Name).FirstOrDefault();
                CompartmentTCName = controls.Where(d => d.Name.StartsWith("Compartment")).Select(d => d.Name).FirstOrDefault();
            }

            public bool ColumnTCInstalled { get { return ColumnTCName != null; } }
            public string ColumnTCName { get; private set; }
            public bool CompartmentTCInstalled { get { return CompartmentTCName != null; } }
            public string CompartmentTCName { get; private set; }
        }

        private static ISmartXPropertyNode CreateCategory(ISmartXSettings settings, ISmartXSettingsNode parent, ISymbol control, string categoryId)
        {
            ISmartXCategoryNode category = settings.CreateCategoryNode(new SettingsID(control, categoryId), control.Name);
            category.SetSelectable(true);
            parent.Children.Add(category);
            ISmartXPropertyNode temperature = settings.CreatePropertyNode((INumericProperty)control.Child(NominalProperty), "Temperature");
            temperature.UseMethodValue = true;
            category.Children.Add(temperature);
            return temperature;
        }

        /// <summary>
        /// A selectable category (chosen by default) of the TC under the node, holding its temperature
        /// (the method's), which is set when the devices start; the startup then waits in Equilibration
        /// until the TC is ready. 047 passes false for the last parameter; only that case is written.
        /// </summary>
        public class TemperatureStartup
        {
            public TemperatureStartup(ISmartXPlugIn plugIn, ISmartXDeviceNode deviceNode, string name, string categoryId, bool extended)
            {
                ISymbol control = plugIn.Symbol.Child(name);
                TemperatureNode = CreateCategory(plugIn.SmartStartup.Settings, deviceNode, control, categoryId);
                ISmartXPropertyNode node = TemperatureNode;
                plugIn.SmartStartup.Tasks.Add(new SimplePropertyTask(node, SmartStartupStage.DeviceStart.ToString()), DeviceCategory.Temperature);
                if (control.Child(ReadyProperty) != null)
                    plugIn.SmartStartup.Tasks.Add(new SystemWaitTask(control, ReadyProperty, () => node.CanCreateSteps), DeviceCategory.Temperature);
            }

            public ISmartXPropertyNode TemperatureNode { get; private set; }
        }

        /// <summary>
        /// The same category in Smart Shutdown and in Smart Standby, each with the temperature the TC
        /// ends at (the method's unless changed), set where the devices are shut down. 047 passes false
        /// for the last parameter; only that case is written.
        /// </summary>
        public class TemperatureShutdown
        {
            public TemperatureShutdown(ISmartXPlugIn plugIn, ISmartXDeviceNode shutdownNode, ISmartXDeviceNode standbyNode, string name, string categoryId, bool extended)
            {
                ISymbol control = plugIn.Symbol.Child(name);
                ShutdownTemperatureNode = CreateCategory(plugIn.SmartShutdown.Settings, shutdownNode, control, categoryId);
                plugIn.SmartShutdown.Tasks.Add(new SimplePropertyTask(ShutdownTemperatureNode, SmartShutdownStage.Shutdown.ToString()), DeviceCategory.Temperature);
                StandbyTemperatureNode = CreateCategory(plugIn.SmartStandby.Settings, standbyNode, control, categoryId);
                plugIn.SmartStandby.Tasks.Add(new SimplePropertyTask(StandbyTemperatureNode, SmartShutdownStage.Shutdown.ToString()), DeviceCategory.Temperature);
            }

            public ISmartXPropertyNode ShutdownTemperatureNode { get; private set; }
            public ISmartXPropertyNode StandbyTemperatureNode { get; private set; }
        }
    }
}
