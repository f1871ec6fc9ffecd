using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Program.Tests.F059
{
    /// <summary>The Smart Startup/Shutdown host (stand-in and 017's SmartXRuntime) with a SmartX plug-in loaded for a driver.</summary>
    internal sealed class SmartXHost
    {
        public SmartXHost(Type plugIn, string symbols, string driverId)
        {
            Session = new SmartXSession(new SmartXRuntime(), HostSymbolTable.Parse(symbols));
            Session.LoadPlugIn(plugIn.AssemblyQualifiedName, driverId);
        }

        public SmartXSession Session { get; private set; }

        public SmartXDeviceNode Device(SmartXType type)
        {
            return Session.Settings(type).RootNode.Children.Cast<SmartXDeviceNode>().Single();
        }

        /// <summary>The node with the key (last part of its settings ID), or null.</summary>
        public SmartXSettingsNode Node(SmartXType type, string key)
        {
            return Session.Settings(type).RootNode.GetDepthFirstTreeEnumerable().SingleOrDefault(n => SmartXSession.Key(n) == key);
        }

        public double? Value(SmartXType type, string key)
        {
            return ((SmartXValueNode)Node(type, key)).ValueAsDouble;
        }

        /// <summary>The steps the method of the type gets in the stage, as printed.</summary>
        public string[] Steps(SmartXType type, string stage)
        {
            SmartXMethodResult result = Session.CreateMethod(type);
            Xunit.Assert.Empty(result.Errors);
            return result.Steps(stage).ToArray();
        }

        /// <summary>The names of the method's stages that got steps.</summary>
        public string[] Stages(SmartXType type)
        {
            SmartXMethodResult result = Session.CreateMethod(type);
            Xunit.Assert.Empty(result.Errors);
            return result.Method.Stages.Where(s => result.Steps(s.Definition.Name).Any()).Select(s => s.Definition.Name).ToArray();
        }
    }
}
