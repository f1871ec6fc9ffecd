// Stand-in for the DDK V2 SmartX helper components of an autosampler
// (Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX, .StartupComponents, .ShutdownComponents):
// the sampler's purge and wash settings in Smart Startup, Shutdown and Standby, and the tasks that turn
// the chosen settings into method steps. The sampler symbols they use: the syringe speed properties
// (DispSpeed, WashSpeed, WasteSpeed), the syringe volume (Syringe) and the commands PrimeSyringe,
// WashBufferLoop (split-loop samplers) and Wash (parameter Volume).
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    /// <summary>
    /// Base of a plug-in's shutdown part: the plug-in and the settings of its Smart Shutdown and
    /// Smart Standby methods, where the derived class registers its device.
    /// </summary>
    public class ShutdownStandbyComponentBase
    {
        protected ShutdownStandbyComponentBase(ISmartXPlugIn plugIn)
        {
            PlugIn = plugIn;
        }

        protected ISmartXPlugIn PlugIn { get; private set; }

        protected ISmartXSettings ShutdownSettings { get { return PlugIn.SmartShutdown.Settings; } }

        protected ISmartXSettings StandbySettings { get { return PlugIn.SmartStandby.Settings; } }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Creates the steps of the sampler's settings: with "Purge" chosen, the syringe speeds of the
    /// settings, a syringe prime and, on a split-loop sampler (V2), a buffer-loop wash; with "Wash"
    /// chosen, a wash with the volume of the settings. Startup steps go to the Initialization stage,
    /// shutdown and standby steps to the Shutdown stage.
    /// </summary>
    public class SamplerPurgeTask : ISmartXTask
    {
        public enum SamplerType { V1, V2 }

        private readonly ISymbol m_Device;
        private readonly SamplerType m_Type;
        private readonly bool m_Startup;
        private readonly ISmartXSettingsNode m_DeviceNode;
        private readonly ISmartXCategoryNode m_PurgeNode;
        private readonly IList<ISmartXPropertyNode> m_SpeedNodes;
        private readonly ISmartXCategoryNode m_WashNode;
        private readonly ISmartXValueNode m_WashVolumeNode;

        /// <summary>The purge nodes are null for a shutdown or standby task.</summary>
        public SamplerPurgeTask(ISymbol device, SamplerType type, bool startup, ISmartXSettingsNode deviceNode,
            ISmartXCategoryNode purgeNode, IList<ISmartXPropertyNode> speedNodes, ISmartXCategoryNode washNode, ISmartXValueNode washVolumeNode)
        {
            m_Device = device;
            m_Type = type;
            m_Startup = startup;
            m_DeviceNode = deviceNode;
            m_PurgeNode = purgeNode;
            m_SpeedNodes = speedNodes;
            m_WashNode = washNode;
            m_WashVolumeNode = washVolumeNode;
        }

        private bool Purge { get { return m_PurgeNode != null && m_PurgeNode.CanCreateSteps; } }
        private bool Wash { get { return m_WashNode != null && m_WashNode.CanCreateSteps; } }

        public bool CanCreateSteps
        {
            get { return m_DeviceNode.CanCreateSteps && (Purge || Wash); }
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            if (m_Startup)
                args.RegisterStage(SmartStartupStage.Initialization, MethodTime.Zero);
            else
                args.RegisterStage(SmartShutdownStage.Shutdown, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            IEditSmartXMethod method = args.Method;
            ITimeStep timeStep = args.Stage.TimeSteps[0];
            if (Purge)
            {
                foreach (ISmartXPropertyNode node in m_SpeedNodes.Where(n => n.ValueAsDouble.HasValue))
                    method.AddPropertyStep(timeStep, (INumericProperty)node.Property, node.ValueAsDouble.Value);
                method.AddCommandStep(timeStep, m_Device.Child("PrimeSyringe") as ICommand);
                if (m_Type == SamplerType.V2)
                    method.AddCommandStep(timeStep, m_Device.Child("WashBufferLoop") as ICommand);
            }
            if (Wash && m_WashVolumeNode.ValueAsDouble.HasValue)
                method.AddCommandStep(timeStep, m_Device.Child("Wash") as ICommand,
                    "Volume=" + m_WashVolumeNode.ValueAsDouble.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX
{
    /// <summary>
    /// The settings and tasks of an autosampler in Smart Startup (purge with the given default speeds,
    /// wash) or in Smart Shutdown and Standby (wash), below the device nodes the plug-in registered.
    /// </summary>
    public class SamplerDeviceComponent
    {
        private static readonly string[] SpeedProperties = { "DispSpeed", "WashSpeed", "WasteSpeed" };
        private static readonly string[] SpeedNames = { "Dispense speed", "Wash speed", "Waste speed" };

        private readonly ISymbol m_Device;
        private readonly ISmartStartup m_Startup;
        private readonly SamplerPurgeTask.SamplerType m_SamplerType;
        private readonly IDictionary<string, double> m_DefaultPropertyValues;
        private readonly ISmartXDeviceNode m_StartupNode;
        private readonly ISmartXPlugIn m_PlugIn;
        private readonly ISmartXDeviceNode m_ShutdownNode;
        private readonly ISmartXDeviceNode m_StandbyNode;

        public SamplerDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXDeviceNode deviceNode,
            SamplerPurgeTask.SamplerType samplerType, IDictionary<string, double> defaultPropertyValues)
        {
            m_Startup = startup;
            m_Device = deviceSymbol;
            m_StartupNode = deviceNode;
            m_SamplerType = samplerType;
            m_DefaultPropertyValues = defaultPropertyValues;
        }

        public SamplerDeviceComponent(ISmartXPlugIn plugIn, ISymbol deviceSymbol, ISmartXDeviceNode shutdownNode, ISmartXDeviceNode standbyNode)
        {
            m_PlugIn = plugIn;
            m_Device = deviceSymbol;
            m_ShutdownNode = shutdownNode;
            m_StandbyNode = standbyNode;
        }

        public void CreateComponents()
        {
            if (m_Startup != null)
            {
                CreateStartup();
                return;
            }
            CreateShutdown(m_PlugIn.SmartShutdown.Settings, m_PlugIn.SmartShutdown.Tasks, m_ShutdownNode);
            CreateShutdown(m_PlugIn.SmartStandby.Settings, m_PlugIn.SmartStandby.Tasks, m_StandbyNode);
        }

        private void CreateStartup()
        {
            ISmartXSettings settings = m_Startup.Settings;
            ISmartXCategoryNode purge = settings.CreateCategoryNode(m_Device, "Purge", "Purge",
                "Sets the syringe speeds, primes the syringe and, on a split-loop sampler, washes the buffer loop.");
            purge.SetSelectable(true);
            m_StartupNode.Children.Add(purge);
            var speedNodes = new List<ISmartXPropertyNode>();
            for (int i = 0; i < SpeedProperties.Length; i++)
            {
                var property = m_Device.Child(SpeedProperties[i]) as INumericProperty;
                double value;
                if (property == null || !m_DefaultPropertyValues.TryGetValue(SpeedProperties[i], out value))
                    continue;
                ISmartXPropertyNode node = settings.CreatePropertyNode(property, SpeedNames[i], value);
                purge.Children.Add(node);
                speedNodes.Add(node);
            }
            ISmartXValueNode washVolume;
            ISmartXCategoryNode wash = CreateWash(settings, m_StartupNode, false, out washVolume);
            m_Startup.Tasks.Add(new SamplerPurgeTask(m_Device, m_SamplerType, true, m_StartupNode, purge, speedNodes, wash, washVolume), DeviceCategory.Pump);
        }

        private void CreateShutdown(ISmartXSettings settings, ISmartXTaskCollection tasks, ISmartXDeviceNode deviceNode)
        {
            ISmartXValueNode washVolume;
            ISmartXCategoryNode wash = CreateWash(settings, deviceNode, true, out washVolume);
            tasks.Add(new SamplerPurgeTask(m_Device, m_SamplerType, false, deviceNode, null, null, wash, washVolume), DeviceCategory.Pump);
        }

        /// <summary>The wash category with its volume; the default volume is one syringe stroke.</summary>
        private ISmartXCategoryNode CreateWash(ISmartXSettings settings, ISmartXDeviceNode deviceNode, bool selected, out ISmartXValueNode washVolume)
        {
            washVolume = null;
            ISmartXCategoryNode wash = settings.CreateCategoryNode(m_Device, "Wash", "Wash",
                "Washes the needle and the syringe with the given volume.");
            wash.SetSelectable(selected);
            deviceNode.Children.Add(wash);
            var volume = (m_Device.Child("Wash") as ICommand)?.Parameters.FirstOrDefault(p => p.Name == "Volume") as INumericParameter;
            var syringe = m_Device.Child("Syringe") as INumericProperty;
            if (volume != null && syringe != null && syringe.OnlineValue.HasValue)
            {
                washVolume = settings.CreateParameterNode(new SettingsID(m_Device, "WashVolume"), "Wash volume",
                    volume.DataType, Math.Min(syringe.OnlineValue.Value, volume.DataType.Maximum));
                wash.Children.Add(washVolume);
            }
            return wash;
        }
    }
}
