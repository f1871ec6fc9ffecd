// Stand-in for the Torrerix Smart Startup/Shutdown host: loads SmartX plug-ins through the DDK's
// SmartX runtime (017's SmartXRuntime, handed in by the caller), keeps the settings trees of Smart
// Startup, Shutdown and Standby, lets the user change settings and creates the three methods stage by
// stage (define stages, then create the steps of each stage in the order of the stage sequence).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostSmartX : ISmartX
    {
        public HostSmartX(SmartXType type)
        {
            Type = type;
            Settings = new SmartXSettings();
        }

        public SmartXType Type { get; private set; }
        public SmartXSettings Settings { get; private set; }
    }

    public class HostSmartXPlugIn : ISmartXPlugIn
    {
        public HostSmartXPlugIn(ISmartXDDKHost host, string driverId, ISymbol symbol)
        {
            DDKHost = host;
            DriverId = driverId;
            Symbol = symbol;
        }

        public ISmartXDDKHost DDKHost { get; private set; }
        public string DriverId { get; private set; }
        public ISymbol Symbol { get; private set; }
    }

    /// <summary>What the SmartX runtime gets from the host: the base method, the symbols and the three settings trees.</summary>
    public class SmartXDDKHost : ISmartXDDKHost
    {
        private readonly Dictionary<SmartXType, HostSmartX> m_SmartX = new Dictionary<SmartXType, HostSmartX>();

        public SmartXDDKHost(IEditMethod baseMethod, ISymbolTable symbolTable)
        {
            BaseMethod = baseMethod;
            SymbolTable = symbolTable;
            foreach (SmartXType type in Enum.GetValues(typeof(SmartXType)))
                m_SmartX.Add(type, new HostSmartX(type));
        }

        public IEditMethod BaseMethod { get; private set; }
        public ISymbolTable SymbolTable { get; private set; }
        public event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;

        public ISmartX GetSmartX(SmartXType type) { return m_SmartX[type]; }
        public ICustomGradientData CreateCustomGradientData() { throw new NotSupportedException("The SmartX stand-in has no custom gradients."); }
        public IPumpDescription CreatePumpDescription(IDevice device) { throw new NotSupportedException("The SmartX stand-in has no pump descriptions."); }
    }

    /// <summary>A created Smart Startup, Shutdown or Standby method and the errors the tasks reported.</summary>
    public class SmartXMethodResult
    {
        internal SmartXMethodResult(SmartXMethodType type, HostMethod method, IList<MethodCheckResultItem> errors)
        {
            Type = type;
            Method = method;
            Errors = errors;
        }

        public SmartXMethodType Type { get; private set; }
        public HostMethod Method { get; private set; }
        public IList<MethodCheckResultItem> Errors { get; private set; }

        /// <summary>The steps of a stage as text ("Sampler.WashSpeed = 5.0 µl/s"), in method order.</summary>
        public IEnumerable<string> Steps(string stageName)
        {
            return Method.Stages.Where(s => s.Definition.Name == stageName).SelectMany(s => s.TimeSteps)
                .SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(step => step.Text);
        }
    }

    public class SmartXSession
    {
        private readonly ISmartXRuntime m_Runtime;
        private readonly SmartXDDKHost m_Host;

        public SmartXSession(ISmartXRuntime runtime, HostSymbolTable symbolTable)
        {
            m_Runtime = runtime;
            SymbolTable = symbolTable;
            m_Host = new SmartXDDKHost(new HostEditMethod(HostMethod.CreateDefault(), symbolTable, EditMode.StandardMode), symbolTable);
            runtime.Initialize(m_Host);
        }

        public HostSymbolTable SymbolTable { get; private set; }

        public SmartXSettings Settings(SmartXType type) { return m_Host.GetSmartX(type).Settings; }

        /// <summary>Loads the plug-in ("Type, Assembly") for the device of the driver ID, initialises it and starts its settings from their defaults.</summary>
        public void LoadPlugIn(string plugInDescription, string driverId)
        {
            HostSymbol device = SymbolTable.FindDevice(driverId);
            if (device == null)
                throw new ArgumentException("The symbol table has no device of the driver '" + driverId + "'.", "driverId");
            var plugIn = m_Runtime.LoadPlugIn(plugInDescription) as IInitSmartXPlugIn;
            if (plugIn == null)
                throw new ArgumentException("'" + plugInDescription + "' is not a SmartX plug-in.", "plugInDescription");
            plugIn.Initialize(new HostSmartXPlugIn(m_Host, driverId, device));
            plugIn.EndInitialize();
            foreach (SmartXType type in Enum.GetValues(typeof(SmartXType)))
                Settings(type).ApplyDefaults();
        }

        /// <summary>
        /// Changes a setting: "Startup/Sampler/Purge/WashSpeed=10". After the SmartX type each part names a
        /// node below the previous one (its ID, display name or, for a device, its driver ID); a value node
        /// takes a number (or a value name), a selectable node on/off.
        /// </summary>
        public SmartXSettingsNode SetSetting(string assignment)
        {
            int equals = assignment.IndexOf('=');
            string[] path = (equals < 0 ? assignment : assignment.Substring(0, equals)).Split('/');
            SmartXType type;
            if (equals < 0 || !Enum.TryParse(path[0], true, out type))
                throw new ArgumentException("A setting is <Startup|Shutdown|Standby>/<node>/…=<value>: '" + assignment + "'.");
            string text = assignment.Substring(equals + 1).Trim();
            SmartXSettingsNode node = Settings(type).RootNode;
            foreach (string part in path.Skip(1))
            {
                node = node.GetDepthFirstTreeEnumerable().Skip(1).FirstOrDefault(n => Matches(n, part.Trim()));
                if (node == null)
                    throw new ArgumentException("No setting '" + part + "' in '" + assignment + "'.");
            }
            var valueNode = node as SmartXValueNode;
            if (valueNode != null)
                valueNode.UpdateValue(ParseValue(valueNode, text), Ddk.ValueState.Modified);
            else if (node.Selectable)
                node.Selected = new[] { "on", "true", "1", "yes" }.Contains(text.ToLowerInvariant());
            else
                throw new ArgumentException("The setting '" + node + "' takes no value.");
            return node;
        }

        private static bool Matches(SmartXSettingsNode node, string name)
        {
            var device = node as SmartXDeviceNode;
            return Key(node) == name || node.DisplayName == name || (device != null && device.DriverID == name);
        }

        /// <summary>The last part of the settings ID: "Sampler/Purge" → "Purge", "Sampler.DispSpeed" → "DispSpeed".</summary>
        public static string Key(SmartXSettingsNode node)
        {
            string id = node.SettingsID ?? string.Empty;
            return id.Substring(id.LastIndexOfAny(new[] { '/', '.' }) + 1);
        }

        private static object ParseValue(SmartXValueNode node, string text)
        {
            var type = node.Value.DataType as ITypeNumeric;
            if (type == null)
                return text;
            var named = type.DiscreteValues.Where(v => string.Equals(v.Key, text, StringComparison.OrdinalIgnoreCase)).ToList();
            double number;
            if (named.Count > 0)
                return named[0].Value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw new ArgumentException("'" + text + "' is not a number (" + node.DisplayName + ").");
            return number;
        }

        /// <summary>Creates the method the host runs for the SmartX type: instrument start, end of a method set, or standby.</summary>
        public SmartXMethodResult CreateMethod(SmartXType type)
        {
            return CreateMethod(type == SmartXType.Startup ? SmartXMethodType.StartInstrument
                : type == SmartXType.Shutdown ? SmartXMethodType.EndMethodSet : SmartXMethodType.GotoStandby);
        }

        /// <summary>Creates a method of the type: the tasks define their stages, then create the steps stage by stage.</summary>
        public SmartXMethodResult CreateMethod(SmartXMethodType type)
        {
            bool startup = type == SmartXMethodType.StartInstrument || type == SmartXMethodType.StartMethodSet || type == SmartXMethodType.StartAcquisition;
            string[] stages = Enum.GetNames(startup ? typeof(Ddk.SmartStartupStage) : typeof(Ddk.SmartShutdownStage));
            var sequence = new StageSequenceDefinition(stages.Select((name, i) => new StageDefinition(name, name, i + 1, true)), stages[0]);
            var method = new HostMethod(sequence);
            method.CreateAndInsertStage(stages.First(), SyntaxNodeEditContext.None);
            method.CreateAndInsertStage(stages.Last(), SyntaxNodeEditContext.None);
            var editMethod = new HostEditMethod(method, SymbolTable, EditMode.Create);
            var errors = new List<MethodCheckResultItem>();
            editMethod.SessionEnter();
            m_Runtime.BeginCreateMethod(type, new SmartXDefineStageContext(editMethod, new SystemTaskCollection()));
            try
            {
                m_Runtime.DefineStages(errors);
                foreach (string stage in stages)
                    m_Runtime.CreateSteps(errors, stage);
            }
            finally
            {
                m_Runtime.EndCreateMethod();
                editMethod.SessionLeave();
            }
            return new SmartXMethodResult(type, method, errors);
        }

        /// <summary>The settings tree as text: one node a line, "[x]" for a chosen node, values with their unit.</summary>
        public string PrintSettings(SmartXType type)
        {
            var text = new StringBuilder();
            text.AppendLine("Smart " + type + " settings");
            foreach (SmartXSettingsNode node in Settings(type).RootNode.Children)
                PrintNode(text, node, 1);
            return text.ToString();
        }

        private static void PrintNode(StringBuilder text, SmartXSettingsNode node, int depth)
        {
            text.Append(new string(' ', depth * 2)).Append(node.Selectable ? (node.Selected ? "[x] " : "[ ] ") : "    ");
            text.Append(Key(node));
            if (node.DisplayName != null && node.DisplayName != Key(node))
                text.Append(" (").Append(node.DisplayName).Append(')');
            var device = node as SmartXDeviceNode;
            if (device != null)
                text.Append(" — ").Append(device.DeviceCategory).Append(", driver ").Append(device.DriverID);
            var valueNode = node as SmartXValueNode;
            if (valueNode != null)
            {
                var type = valueNode.Value.DataType as ITypeNumeric;
                text.Append(" = ").Append(valueNode.ValueAsDouble.HasValue ? valueNode.ValueAsDouble.Value.ToString(CultureInfo.InvariantCulture) : valueNode.ValueAsString ?? "(none)");
                if (type != null && !string.IsNullOrEmpty(type.Unit))
                    text.Append(' ').Append(type.Unit);
                if (valueNode.ValueModifiedByUser)
                    text.Append(" (changed)");
            }
            text.AppendLine();
            foreach (SmartXSettingsNode child in node.Children)
                PrintNode(text, child, depth + 1);
        }

        /// <summary>The method as text: each stage with steps, its time steps and their steps; then the errors.</summary>
        public static string PrintMethod(SmartXMethodResult result)
        {
            var text = new StringBuilder();
            text.AppendLine("Method " + result.Type);
            foreach (var stage in result.Method.Stages.Where(s => s.TimeSteps.Any(t => t.Children.OfType<SymbolStepNode>().Any())))
            {
                text.AppendLine("  Stage " + stage.Definition.Name);
                foreach (var timeStep in stage.TimeSteps)
                {
                    text.AppendLine("    " + (timeStep.Time.IsInitial ? "Initial" : timeStep.Time.Minutes.ToString("0.000", CultureInfo.InvariantCulture) + " min"));
                    foreach (var step in timeStep.Children.OfType<SymbolStepNode>())
                        text.AppendLine("      " + step.Text);
                }
            }
            if (!result.Method.Stages.Any(s => s.TimeSteps.Any(t => t.Children.OfType<SymbolStepNode>().Any())))
                text.AppendLine("  (no steps)");
            foreach (var error in result.Errors)
                text.AppendLine("  Error: " + error.Message);
            return text.ToString();
        }
    }
}
