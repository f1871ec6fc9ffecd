using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.CommonTasks.SmartXPlugIn
{
    /// <summary>The suppressor's current in Smart Startup: the method's current, set once the flow runs (Initialization).</summary>
    public class SuppressorStartup
    {
        internal const string CurrentProperty = "CurrentSet";

        public SuppressorStartup(ISmartXPlugIn plugIn, ISymbol suppressor)
        {
            var current = suppressor.Child(CurrentProperty) as INumericProperty;
            DeviceNode = plugIn.SmartStartup.Settings.RegisterDevice(DeviceCategory.Detector, suppressor);
            if (current == null)
                return;
            ISmartXPropertyNode node = plugIn.SmartStartup.Settings.CreatePropertyNode(current, "Current");
            node.UseMethodValue = true;
            DeviceNode.Children.Add(node);
            plugIn.SmartStartup.Tasks.Add(new SimplePropertyTask(node, SmartStartupStage.Initialization.ToString()), DeviceCategory.Detector);
        }

        public ISmartXDeviceNode DeviceNode { get; private set; }
    }

    /// <summary>The suppressor's current in Smart Shutdown and Standby: off (0), set where controllable devices are turned off, before the flow stops.</summary>
    public class SuppressorShutdown
    {
        public SuppressorShutdown(ISmartXPlugIn plugIn, ISymbol suppressor)
        {
            ShutdownDeviceNode = Create(plugIn.SmartShutdown.Settings, plugIn.SmartShutdown.Tasks, suppressor);
            StandbyDeviceNode = Create(plugIn.SmartStandby.Settings, plugIn.SmartStandby.Tasks, suppressor);
        }

        public ISmartXDeviceNode ShutdownDeviceNode { get; private set; }
        public ISmartXDeviceNode StandbyDeviceNode { get; private set; }

        private static ISmartXDeviceNode Create(ISmartXSettings settings, ISmartXTaskCollection tasks, ISymbol suppressor)
        {
            ISmartXDeviceNode deviceNode = settings.RegisterDevice(DeviceCategory.Detector, suppressor);
            var current = suppressor.Child(SuppressorStartup.CurrentProperty) as INumericProperty;
            if (current != null)
            {
                ISmartXPropertyNode node = settings.CreatePropertyNode(current, "Current", 0.0);
                deviceNode.Children.Add(node);
                tasks.Add(new SimplePropertyTask(node, SmartShutdownStage.TurnOffControllable.ToString()), DeviceCategory.Detector);
            }
            return deviceNode;
        }
    }
}
