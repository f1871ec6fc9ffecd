// Stand-in for the DDK V2 SmartX helper components of detectors and single settings
// (Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX, .Components, .StartupComponents): the task that
// writes a settings node's value, the autozero, assign-property and demo-file tasks, the base of a
// plug-in's startup part, the charged aerosol detector's settings (device and channel properties in
// Smart Startup, evaporator temperature control off in Shutdown and Standby), and the two-argument
// CreatePropertyNode the plug-ins call. The symbols they use: the device's
// Autozero command, its DemoFileName string property (the demo-file tasks), Evaporator_TempCtrl
// (Off/On) and the symbol table's system command Wait (its parameter is the condition waited for).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX
{
    public static class SmartXSettingsExtensions
    {
        /// <summary>A property node without a default value: it takes the method's or the online value.</summary>
        public static ISmartXPropertyNode CreatePropertyNode(this ISmartXSettings settings, IProperty property, string displayName)
        {
            return settings.CreatePropertyNode(property, displayName, null);
        }
    }

    /// <summary>
    /// The settings of a charged aerosol detector. In Smart Startup: one property node per device
    /// property and one per channel property (one node serves all channels), each written when the
    /// detector starts (DeviceStart). In Smart Shutdown and Standby: under each node a selectable
    /// setting that switches the evaporator temperature control off where controllable devices are
    /// turned off.
    /// </summary>
    public class CADetectorDeviceComponent
    {
        private const string EvaporatorTempCtrl = "Evaporator_TempCtrl";

        public class PropertyDescription
        {
            public PropertyDescription(string name, string displayName)
            {
                Name = name;
                DisplayName = displayName;
            }

            public string Name { get; private set; }
            public string DisplayName { get; private set; }
        }

        private readonly ISymbol m_Device;
        private readonly ISmartStartup m_Startup;
        private readonly ISmartXSettingsNode m_DeviceNode;
        private readonly IList<ISymbol> m_Channels;
        private readonly IList<PropertyDescription> m_ChannelProperties;
        private readonly IList<PropertyDescription> m_DeviceProperties;
        private readonly ISmartXPlugIn m_PlugIn;
        private readonly ISmartXSettingsNode m_ShutdownNode;
        private readonly ISmartXSettingsNode m_StandbyNode;
        private readonly Dictionary<string, ISmartXPropertyNode> m_ChannelNodes = new Dictionary<string, ISmartXPropertyNode>();

        public CADetectorDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode deviceNode,
            IEnumerable<ISymbol> channels, IEnumerable<PropertyDescription> channelProperties, IEnumerable<PropertyDescription> deviceProperties)
        {
            m_Startup = startup;
            m_Device = deviceSymbol;
            m_DeviceNode = deviceNode;
            m_Channels = channels.ToList();
            m_ChannelProperties = channelProperties.ToList();
            m_DeviceProperties = deviceProperties.ToList();
        }

        public CADetectorDeviceComponent(ISmartXPlugIn plugIn, ISymbol deviceSymbol, ISmartXSettingsNode shutdownNode, ISmartXSettingsNode standbyNode)
        {
            m_PlugIn = plugIn;
            m_Device = deviceSymbol;
            m_ShutdownNode = shutdownNode;
            m_StandbyNode = standbyNode;
        }

        private DeviceCategory Category(ISmartXSettingsNode node)
        {
            var deviceNode = node as ISmartXDeviceNode;
            return deviceNode != null ? deviceNode.DeviceCategory : DeviceCategory.Detector;
        }

        public void CreateComponents()
        {
            if (m_Startup == null)
            {
                CreateShutdown(m_PlugIn.SmartShutdown.Settings, m_PlugIn.SmartShutdown.Tasks, m_ShutdownNode);
                CreateShutdown(m_PlugIn.SmartStandby.Settings, m_PlugIn.SmartStandby.Tasks, m_StandbyNode);
                return;
            }
            ISmartXSettings settings = m_Startup.Settings;
            foreach (PropertyDescription description in m_DeviceProperties)
            {
                var property = m_Device.Child(description.Name) as IProperty;
                if (property == null)
                    continue;
                ISmartXPropertyNode node = settings.CreatePropertyNode(property, description.DisplayName);
                node.UseMethodValue = true;
                m_DeviceNode.Children.Add(node);
                m_Startup.Tasks.Add(new SimplePropertyTask(node, SmartStartupStage.DeviceStart.ToString()), Category(m_DeviceNode));
            }
            foreach (PropertyDescription description in m_ChannelProperties)
            {
                var properties = m_Channels.Select(c => c.Child(description.Name) as IProperty).Where(p => p != null).ToList();
                if (properties.Count == 0)
                    continue;
                ISmartXPropertyNode node = settings.CreatePropertyNode(properties[0], description.DisplayName);
                node.UseMethodValue = true;
                m_DeviceNode.Children.Add(node);
                m_ChannelNodes[description.Name] = node;
                m_Startup.Tasks.Add(new SimplePropertyTask(node, SmartStartupStage.DeviceStart.ToString(), properties), Category(m_DeviceNode));
            }
        }

        /// <summary>The node of a channel property (by the name given in its description); null if no channel has it.</summary>
        public ISmartXPropertyNode GetChannelSettingsNode(string name)
        {
            ISmartXPropertyNode node;
            return m_ChannelNodes.TryGetValue(name, out node) ? node : null;
        }

        private void CreateShutdown(ISmartXSettings settings, ISmartXTaskCollection tasks, ISmartXSettingsNode deviceNode)
        {
            var tempCtrl = m_Device.Child(EvaporatorTempCtrl) as INumericProperty;
            if (tempCtrl == null || deviceNode == null)
                return;
            ISmartXCategoryNode off = settings.CreateCategoryNode(m_Device, "EvaporatorTempCtrlOff", "Evaporator temperature control off",
                "Switches the evaporator temperature control off when the controllable devices are turned off.");
            off.SetSelectable(true);
            deviceNode.Children.Add(off);
            tasks.Add(new AssignPropertyTask(() => off.CanCreateSteps, tempCtrl, "Off", SmartShutdownStage.TurnOffControllable.ToString()), Category(deviceNode));
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// Writes the value of a settings node as a property step in the named stage (of a startup or a
    /// shutdown method), while the node can create steps and has a value; given several properties
    /// (the channels of a detector), one step each.
    /// </summary>
    public class SimplePropertyTask : ISmartXTask
    {
        private readonly ISmartXPropertyNode m_Node;
        private readonly string m_Stage;
        private readonly IList<IProperty> m_Properties;

        public SimplePropertyTask(ISmartXPropertyNode node, string stage)
            : this(node, stage, null)
        {
        }

        public SimplePropertyTask(ISmartXPropertyNode node, string stage, IList<IProperty> properties)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            m_Node = node;
            m_Stage = stage;
            m_Properties = properties;
        }

        public bool CanCreateSteps
        {
            get { return m_Node.CanCreateSteps && m_Node.Value.Value != null; }
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.Context.RegisterStage(m_Stage, MethodTime.Zero, args.Task);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            ITimeStep timeStep = args.Stage.TimeSteps.First();
            foreach (IProperty property in m_Properties ?? new[] { m_Node.Property })
            {
                var step = (IPropertyStep)args.Method.CreateStep(property);
                step.SymbolValue.BindingValue = m_Node.Value.BindingValue;
                timeStep.SymbolSteps.Add(step);
            }
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>The startup part of a plug-in: the Smart Startup with its settings and tasks.</summary>
    public class StartupComponentBase
    {
        protected StartupComponentBase(ISmartStartup smartX)
        {
            SmartX = smartX;
        }

        protected ISmartStartup SmartX { get; private set; }

        protected IStartupTaskCollection Tasks { get { return SmartX.Tasks; } }
    }

    /// <summary>
    /// Registers its stage (at least TaskMinDurationMinutes long) and writes there a wait until the
    /// device is ready (if a Ready property is given) and the device's Autozero command.
    /// </summary>
    public class AutoZeroTask : ISmartXTask
    {
        private readonly ISymbol m_Device;
        private readonly INumericProperty m_Ready;
        private readonly Func<bool> m_Enabler;
        private readonly string m_Stage;

        public AutoZeroTask(ISymbol device, INumericProperty ready, Func<bool> enabler, string stage)
        {
            m_Device = device;
            m_Ready = ready;
            m_Enabler = enabler;
            m_Stage = stage;
        }

        public double TaskMinDurationMinutes { get; set; }

        public bool CanCreateSteps { get { return m_Enabler(); } }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.Context.RegisterStage(m_Stage, MethodTime.FromMinutes(TaskMinDurationMinutes), args.Task);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            ITimeStep timeStep = args.Stage.TimeSteps.First();
            if (m_Ready != null)
                args.Method.AddSystemCommandStep(timeStep, "Wait", m_Ready.Path);
            args.Method.AddCommandStep(timeStep, m_Device.Child("Autozero") as ICommand);
        }
    }

    /// <summary>Writes a property step with the value given as text (a number or a value name) in the named stage; nothing for a missing property.</summary>
    public class AssignPropertyTask : ISmartXTask
    {
        private readonly Func<bool> m_Enabler;
        private readonly INumericProperty m_Property;
        private readonly string m_Value;
        private readonly string m_Stage;

        public AssignPropertyTask(Func<bool> enabler, INumericProperty property, string value, string stage)
        {
            m_Enabler = enabler;
            m_Property = property;
            m_Value = value;
            m_Stage = stage;
        }

        public bool CanCreateSteps { get { return m_Property != null && m_Enabler(); } }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.Context.RegisterStage(m_Stage, MethodTime.Zero, args.Task);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var step = (IPropertyStep)args.Method.CreateStep(m_Property);
            step.ValueExpression.Parse(m_Value, ExpressionParseOptions.AsNumber);
            args.Stage.TimeSteps.First().SymbolSteps.Add(step);
        }
    }

    /// <summary>
    /// Sets the device's demo file (DemoFileName) to the Smart Startup's file at the start of the
    /// startup (StartupMin) and back to the default file at its end (StartupMax).
    /// </summary>
    public class DetectorDemoFileTask : ISmartXTask
    {
        private const string DemoFileProperty = "DemoFileName";

        private readonly ISymbol m_Device;
        private readonly Func<bool> m_Enabler;
        private readonly string m_SmartXFile;
        private readonly string m_DefaultFile;

        public DetectorDemoFileTask(ISymbol device, Func<bool> enabler, string smartXFile, string defaultFile)
        {
            m_Device = device;
            m_Enabler = enabler;
            m_SmartXFile = smartXFile;
            m_DefaultFile = defaultFile;
        }

        private IStringProperty DemoFile { get { return m_Device.Child(DemoFileProperty) as IStringProperty; } }

        public bool CanCreateSteps { get { return DemoFile != null && m_Enabler(); } }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.StartupMin, MethodTime.Zero);
            args.RegisterStage(SmartStartupStage.StartupMax, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            string file = args.Stage.Name == SmartStartupStage.StartupMin.ToString() ? m_SmartXFile : m_DefaultFile;
            args.Method.AddPropertyStep(args.Stage.TimeSteps.First(), DemoFile, file);
        }
    }
}
