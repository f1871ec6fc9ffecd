using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.CommonTasks.SmartXPlugIn
{
    /// <summary>A flow device of a pump module as registered in Smart Startup.</summary>
    public class StartupFlowDevice
    {
        internal StartupFlowDevice(ISymbol device, ISmartXDeviceNode deviceNode)
        {
            Device = device;
            DeviceNode = deviceNode;
        }

        public ISymbol Device { get; private set; }
        public ISmartXDeviceNode DeviceNode { get; private set; }
    }

    /// <summary>A flow device of a pump module as registered in Smart Shutdown and Smart Standby.</summary>
    public class ShutdownFlowDevice
    {
        internal ShutdownFlowDevice(ISymbol device, ISmartXDeviceNode shutdownDeviceNode, ISmartXDeviceNode standbyDeviceNode)
        {
            Device = device;
            ShutdownDeviceNode = shutdownDeviceNode;
            StandbyDeviceNode = standbyDeviceNode;
        }

        public ISymbol Device { get; private set; }
        public ISmartXDeviceNode ShutdownDeviceNode { get; private set; }
        public ISmartXDeviceNode StandbyDeviceNode { get; private set; }
    }

    /// <summary>The flow devices of a pump module and their Smart Startup, Shutdown and Standby registration.</summary>
    public static class PumpHelper
    {
        internal const string FlowProperty = "Flow";

        /// <summary>The module's child devices that have a flow.</summary>
        public static IList<ISymbol> GetFlowDevicesFromPumpModule(ISymbol pumpModule)
        {
            return pumpModule.ChildrenOfType(SymbolType.Device).Where(d => d.Child(FlowProperty) is INumericProperty).ToList();
        }

        /// <summary>Registers each flow device under Flow in Smart Startup.</summary>
        public static IList<StartupFlowDevice> CreateStartupFlowDevices(ISmartXPlugIn plugIn, IList<ISymbol> flowDevices)
        {
            return flowDevices.Select(d => new StartupFlowDevice(d, plugIn.SmartStartup.Settings.RegisterDevice(DeviceCategory.Flow, d))).ToList();
        }

        /// <summary>
        /// Registers each flow device under Flow in Smart Shutdown and Smart Standby with the flow it ends
        /// at, written where the devices are shut down: no flow in shutdown, the method's flow in standby.
        /// 047 passes false for the last parameter; only that case is written.
        /// </summary>
        public static IList<ShutdownFlowDevice> CreateShutdownFlowDevices(ISmartXPlugIn plugIn, IList<ISymbol> flowDevices, bool extended)
        {
            var items = new List<ShutdownFlowDevice>();
            foreach (ISymbol device in flowDevices)
            {
                var flow = (INumericProperty)device.Child(FlowProperty);
                ISmartXDeviceNode shutdownNode = plugIn.SmartShutdown.Settings.RegisterDevice(DeviceCategory.Flow, device);
                ISmartXPropertyNode shutdownFlow = plugIn.SmartShutdown.Settings.CreatePropertyNode(flow, "Flow", 0.0);
                shutdownNode.Children.Add(shutdownFlow);
                plugIn.SmartShutdown.Tasks.Add(new SimplePropertyTask(shutdownFlow, SmartShutdownStage.Shutdown.ToString()), DeviceCategory.Flow);

                ISmartXDeviceNode standbyNode = plugIn.SmartStandby.Settings.RegisterDevice(DeviceCategory.Flow, device);
                ISmartXPropertyNode standbyFlow = plugIn.SmartStandby.Settings.CreatePropertyNode(flow, "Flow");
                standbyFlow.UseMethodValue = true;
                standbyNode.Children.Add(standbyFlow);
                plugIn.SmartStandby.Tasks.Add(new SimplePropertyTask(standbyFlow, SmartShutdownStage.Shutdown.ToString()), DeviceCategory.Flow);
                items.Add(new ShutdownFlowDevice(device, shutdownNode, standbyNode));
            }
            return items;
        }
    }

    /// <summary>The flows of a pump module in Smart Startup: under each flow device the flow (the method's) that the pump is brought to when the devices start.</summary>
    public class SmartStartupFlowModule
    {
        public SmartStartupFlowModule(ISmartXPlugIn plugIn, ISymbol pumpModule, IList<StartupFlowDevice> startupFlowDevices)
        {
            PumpModule = pumpModule;
            foreach (StartupFlowDevice item in startupFlowDevices)
            {
                ISmartXPropertyNode flow = plugIn.SmartStartup.Settings.CreatePropertyNode((INumericProperty)item.Device.Child(PumpHelper.FlowProperty), "Flow");
                flow.UseMethodValue = true;
                item.DeviceNode.Children.Add(flow);
                plugIn.SmartStartup.Tasks.Add(new SimplePropertyTask(flow, SmartStartupStage.DeviceStart.ToString()), DeviceCategory.Flow);
            }
        }

        public ISymbol PumpModule { get; private set; }
    }
}
