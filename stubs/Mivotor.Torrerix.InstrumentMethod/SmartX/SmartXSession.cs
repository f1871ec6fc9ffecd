// Stand-in for the Torrerix Smart Startup/Shutdown host: loads SmartX plug-ins through the DDK's
// SmartX runtime (017's SmartXRuntime, handed in by the caller), keeps the settings trees of Smart
// Startup, Shutdown and Standby, lets the user change settings and creates the three methods stage by
// stage (define stages, then create the steps of each stage in the order of the stage sequence). The
// base method (the method value of a setting) comes from the symbols file; the startup's common wait
// (system task TurnOnControllable) waits on the conditions the plug-ins hand it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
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
                .SelectMany(StepLines);
        }

        /// <summary>The steps below a node as text, in method order; an IF or WHILE block gives its condition, its steps (indented) and its end.</summary>
        public static IEnumerable<string> StepLines(SyntaxNode node)
        {
            foreach (SyntaxNode child in node.Children.OfType<SyntaxNode>())
            {
                var step = child as SymbolStepNode;
                if (step != null)
                    yield return step.Text;
                var condition = child as ConditionNode;
                if (condition == null)
                    continue;
                string text = ((ConditionExpression)condition.ConditionExpression).Text;
                string head = condition.NodeType == NodeType.If ? "IF " + text : condition.NodeType == NodeType.Else ? "ELSE" : condition.NodeType == NodeType.WhileBlock ? "WHILE " + text : null;
                if (head != null)
                    yield return head;
                foreach (string line in StepLines(condition))
                    yield return head != null ? "  " + line : line;
                if (condition.NodeType == NodeType.IfBlock || condition.NodeType == NodeType.WhileBlock)
                    yield return condition.NodeType == NodeType.IfBlock ? "END IF" : "END WHILE";
            }
        }
    }

    /// <summary>
    /// The host's common wait of the startup (system task TurnOnControllable): the plug-ins add the
    /// conditions; if they did, the method waits in that stage, after the plug-ins' steps, until all hold.
    /// </summary>
    public class CommonWaitTask : ICommonWaitTask
    {
        private readonly List<string> m_Clauses = new List<string>();

        public IEnumerable<string> Clauses { get { return m_Clauses; } }

        public void AddCompareClause(IProperty property) { m_Clauses.Add(property.Path); }
        public void AddCompareClause(IProperty property, string compareConstant) { m_Clauses.Add(property.Path + " == " + compareConstant); }
        public void AddCompareClause(string compareClause) { m_Clauses.Add(compareClause); }

        /// <summary>Adds the symbol table's Wait command with the conditions to the stage.</summary>
        internal void CreateSteps(HostMethod method, string stageName, HostSymbolTable symbolTable)
        {
            var wait = symbolTable.Child("Wait") as ICommand;
            if (m_Clauses.Count == 0 || wait == null)
                return;
            var step = (CommandStepNode)method.CreateSymbolStep(wait);
            ((CommandStepParameter)step.StepParameters.First()).BindingValue = string.Join(" && ", m_Clauses);
            ((StageNode)method.GetStage(stageName, true, SyntaxNodeEditContext.None)).TimeSteps.First().Children.Add(step);
        }
    }

    public class SmartXSession
    {
        private readonly ISmartXRuntime m_Runtime;
        private readonly SmartXDDKHost m_Host;
        private readonly HostMethod m_BaseMethod;

        /// <summary>The base method holds the property steps of the symbols file's BaseMethod element
        /// (&lt;PropertyStep Symbol="Sampler.TrayTemperature.Nominal" Value="10"/&gt;): the method the instrument runs.</summary>
        public SmartXSession(ISmartXRuntime runtime, HostSymbolTable symbolTable)
        {
            m_Runtime = runtime;
            SymbolTable = symbolTable;
            m_BaseMethod = HostMethod.CreateDefault();
            foreach (XmlElement step in symbolTable.Element.SelectNodes("BaseMethod/PropertyStep"))
            {
                var property = symbolTable.ResolvePath(step.GetAttribute("Symbol"), Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathOptions.None)?.ResolvedSymbol as IProperty;
                if (property == null)
                    throw new ArgumentException("The base method names no property '" + step.GetAttribute("Symbol") + "'.");
                var node = (PropertyStepNode)m_BaseMethod.CreateSymbolStep(property);
                node.ValueExpression.Parse(step.GetAttribute("Value"), Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.ExpressionParseOptions.Standard);
                m_BaseMethod.Stages.First().TimeSteps.First().Children.Add(node);
            }
            m_BaseMethod.Modified = false;
            m_Host = new SmartXDDKHost(new HostEditMethod(m_BaseMethod, symbolTable, EditMode.StandardMode), symbolTable);
            runtime.Initialize(m_Host);
        }

        /// <summary>The value of the base method's last step of the property; null if it has none.</summary>
        private object MethodValue(IProperty property)
        {
            var step = m_BaseMethod.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<PropertyStepNode>()).LastOrDefault(p => p.Symbol == property);
            var expression = step == null ? null : (ValueExpression)step.ValueExpression;
            if (expression == null || !expression.IsValid)
                return null;
            return expression.IsNumeric ? (object)expression.ValueAsConstantDouble : expression.ValueAsConstantString;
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
                Settings(type).ApplyDefaults(MethodValue);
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

        /// <summary>Creates the method the host runs for the SmartX type: instrument start, end of a method set, or standby.
        /// A value the plug-in refused (an error on its node) stops it, as the settings dialog does: no step, the errors.</summary>
        public SmartXMethodResult CreateMethod(SmartXType type)
        {
            SmartXMethodType methodType = type == SmartXType.Startup ? SmartXMethodType.StartInstrument
                : type == SmartXType.Shutdown ? SmartXMethodType.EndMethodSet : SmartXMethodType.GotoStandby;
            var refused = Settings(type).RootNode.GetDepthFirstTreeEnumerable().OfType<SmartXValueNode>()
                .Where(n => n.Value is ISymbolValueError && !string.IsNullOrEmpty(((ISymbolValueError)n.Value).ErrorText))
                .Select(n => new MethodCheckResultItem(null, n.SettingsID, n.DisplayName + ": " + ((ISymbolValueError)n.Value).ErrorText)).ToList();
            return refused.Count > 0 ? new SmartXMethodResult(methodType, new HostMethod(), refused) : CreateMethod(methodType);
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
            var systemTasks = new SystemTaskCollection();
            var wait = new CommonWaitTask();
            if (startup)
                systemTasks.Add(new SystemTaskItem(Ddk.SystemTaskId.TurnOnControllable, wait));
            m_Runtime.BeginCreateMethod(type, new SmartXDefineStageContext(editMethod, systemTasks));
            try
            {
                m_Runtime.DefineStages(errors);
                foreach (string stage in stages)
                {
                    m_Runtime.CreateSteps(errors, stage);
                    if (stage == Ddk.SmartStartupStage.TurnOnControllable.ToString())
                        wait.CreateSteps(method, stage, SymbolTable);
                }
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
            if (!node.Enabled)
                text.Append(" (disabled)");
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
                var error = valueNode.Value as ISymbolValueError;
                if (error != null && !string.IsNullOrEmpty(error.ErrorText))
                    text.Append(" — error: ").Append(error.ErrorText);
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
            foreach (var stage in result.Method.Stages.Where(s => s.TimeSteps.Any(t => SmartXMethodResult.StepLines(t).Any())))
            {
                text.AppendLine("  Stage " + stage.Definition.Name);
                foreach (var timeStep in stage.TimeSteps)
                {
                    text.AppendLine("    " + (timeStep.Time.IsInitial ? "Initial" : timeStep.Time.Minutes.ToString("0.000", CultureInfo.InvariantCulture) + " min"));
                    foreach (string step in SmartXMethodResult.StepLines(timeStep))
                        text.AppendLine("      " + step);
                }
            }
            if (!result.Method.Stages.Any(s => s.TimeSteps.Any(t => SmartXMethodResult.StepLines(t).Any())))
                text.AppendLine("  (no steps)");
            foreach (var error in result.Errors)
                text.AppendLine("  Error: " + error.Message);
            return text.ToString();
        }
    }
}
