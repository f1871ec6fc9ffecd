// Stand-in for the Torrerix instrument method: an in-memory syntax tree of stages, time steps and
// symbol steps (property, command, comment and condition nodes) with the list and node events the
// editor raises, and the values of property and command steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Expressions;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class SyntaxNodeCollection : ISyntaxNodeCollection
    {
        private readonly List<ISyntaxNode> m_Nodes = new List<ISyntaxNode>();
        private readonly SyntaxNode m_Owner;

        internal SyntaxNodeCollection(SyntaxNode owner)
        {
            m_Owner = owner;
        }

        public int Count { get { return m_Nodes.Count; } }
        public ISyntaxNode this[int index] { get { return m_Nodes[index]; } }
        public event EventHandler<SyntaxTreeModificationEventArgs> ListChanged;

        public int IndexOf(ISyntaxNode node) { return m_Nodes.IndexOf(node); }
        public void Add(ISyntaxNode node) { InsertAt(m_Nodes.Count, node); }

        public void Insert(ISyntaxNode node, ISyntaxNode before)
        {
            int index = m_Nodes.IndexOf(before);
            InsertAt(index < 0 ? m_Nodes.Count : index, node);
        }

        internal void InsertAt(int index, ISyntaxNode node)
        {
            var syntaxNode = (SyntaxNode)node;
            if (syntaxNode.Parent != null)
            {
                // A node moved within this collection: its removal shifts the later positions.
                if (((SyntaxNode)syntaxNode.Parent).Children == this && m_Nodes.IndexOf(node) < index)
                    index--;
                ((SyntaxNode)syntaxNode.Parent).Children.Remove(syntaxNode);
            }
            m_Nodes.Insert(index, node);
            syntaxNode.Attach(m_Owner);
            Raise(node, index, SyntaxNodeListModificationType.Inserted, SyntaxNodeListModificationType.Added);
        }

        internal bool Remove(ISyntaxNode node)
        {
            int index = m_Nodes.IndexOf(node);
            if (index < 0)
                return false;
            ListChanged?.Invoke(this, new SyntaxTreeModificationEventArgs(m_Owner, node, index, SyntaxNodeListModificationType.Removing));
            m_Nodes.RemoveAt(index);
            ((SyntaxNode)node).Detach();
            Raise(node, index, SyntaxNodeListModificationType.Removed, SyntaxNodeListModificationType.Removed);
            return true;
        }

        private void Raise(ISyntaxNode node, int index, SyntaxNodeListModificationType listType, SyntaxNodeListModificationType methodType)
        {
            ListChanged?.Invoke(this, new SyntaxTreeModificationEventArgs(m_Owner, node, index, listType));
            HostMethod method = m_Owner.Method;
            if (method != null)
                method.OnListModified(new SyntaxTreeModificationEventArgs(m_Owner, node, index, methodType));
        }

        public IEnumerator<ISyntaxNode> GetEnumerator() { return m_Nodes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_Nodes.GetEnumerator(); }
    }

    public abstract class SyntaxNode : ISyntaxNode
    {
        private readonly HostMethod m_Method;

        protected SyntaxNode(HostMethod method, NodeType nodeType)
        {
            m_Method = method;
            NodeType = nodeType;
            Children = new SyntaxNodeCollection(this);
        }

        public NodeType NodeType { get; private set; }
        public ISyntaxNode Parent { get; private set; }
        public SyntaxNodeCollection Children { get; private set; }
        ISyntaxNodeCollection ISyntaxNode.Children { get { return Children; } }
        public bool Removed { get; private set; }
        internal virtual HostMethod Method { get { return m_Method; } }

        public ISyntaxNode Previous
        {
            get
            {
                if (Parent == null) return null;
                int index = Parent.Children.IndexOf(this);
                return index > 0 ? Parent.Children[index - 1] : null;
            }
        }

        /// <summary>The next sibling that passes the filter.</summary>
        public ISyntaxNode NextNode(Func<ISyntaxNode, bool> filter)
        {
            if (Parent == null) return null;
            for (int i = Parent.Children.IndexOf(this) + 1; i < Parent.Children.Count; i++)
                if (filter(Parent.Children[i]))
                    return Parent.Children[i];
            return null;
        }

        public void Remove()
        {
            if (Parent != null)
                ((SyntaxNode)Parent).Children.Remove(this);
            Removed = true;
        }

        internal void Attach(SyntaxNode parent)
        {
            Parent = parent;
            Removed = false;
        }

        internal void Detach()
        {
            Parent = null;
        }

        protected void Modified(SyntaxNodeProperty property, object oldValue, object newValue)
        {
            if (Method != null)
                Method.OnNodeModified(new SyntaxNodeModificationEventArgs(this, property, oldValue, newValue));
        }
    }

    public class StageNode : SyntaxNode, IStageNode
    {
        private MethodTime m_Time;

        internal StageNode(HostMethod method, StageDefinition definition, MethodTime time) : base(method, NodeType.Stage)
        {
            Definition = definition;
            m_Time = time;
        }

        public StageDefinition Definition { get; private set; }
        public IEnumerable<TimeStepNode> TimeSteps { get { return Children.OfType<TimeStepNode>(); } }

        public MethodTime Time
        {
            get { return m_Time; }
            set
            {
                MethodTime old = m_Time;
                m_Time = value;
                Modified(SyntaxNodeProperty.Time, old, value);
            }
        }

        public MethodTime Duration
        {
            get
            {
                var last = TimeSteps.LastOrDefault();
                return last == null || Definition.IsTimeTableSection == false ? MethodTime.FromMinutes(0) : last.RelativeTime;
            }
        }

        public ITimeStepNode GetOrCreateTimeStepNode(MethodTime time, bool relative, SyntaxNodeEditContext editContext)
        {
            // A stage without a time table holds one time step, whatever the time; a relative time counts from the stage's start.
            if (!Definition.IsTimeTableSection && TimeSteps.Any())
                return TimeSteps.First();
            if (relative && Definition.IsTimeTableSection && !m_Time.IsInitial)
                time = m_Time + time;
            var existing = TimeSteps.FirstOrDefault(t => t.Time == time);
            if (existing != null)
                return existing;
            int index = Children.Count;
            var next = TimeSteps.FirstOrDefault(t => t.Time > time);
            if (next != null)
                index = Children.IndexOf(next);
            return CreateAndInsertTimeStepNode(time, index, relative, editContext);
        }

        public ITimeStepNode CreateAndInsertTimeStepNode(MethodTime time, int index, bool relative, SyntaxNodeEditContext editContext)
        {
            var error = CanCreateAndInsertTimeStepNode(time, index).GetException(true, true, true);
            if (error != null)
                throw error;
            var node = new TimeStepNode(Method, Definition.IsTimeTableSection ? time - m_Time : MethodTime.FromMinutes(0));
            Children.InsertAt(index, node);
            return node;
        }

        public InsertTimeStepValidationResult CanCreateAndInsertTimeStepNode(MethodTime time, int index)
        {
            if (index < 0 || index > Children.Count)
                return new InsertTimeStepValidationResult("The time step position is outside the stage.");
            if (!Definition.IsTimeTableSection && TimeSteps.Any())
                return new InsertTimeStepValidationResult("The stage " + Definition.DisplayName + " holds one time step only.");
            // A timed stage before the injection (the sequence's origin) counts back from it: its times may be negative.
            if (Definition.IsTimeTableSection && time < m_Time && Definition.OrdinalNumber >= Method.StageSequenceDefinition.Origin.OrdinalNumber)
                return new InsertTimeStepValidationResult("The time lies before the start of the stage " + Definition.DisplayName + ".");
            var before = Children.Take(index).OfType<TimeStepNode>().LastOrDefault();
            var after = Children.Skip(index).OfType<TimeStepNode>().FirstOrDefault();
            if ((before != null && before.Time >= time) || (after != null && after.Time <= time))
                return new InsertTimeStepValidationResult("The time steps of a stage must be in ascending order.");
            return new InsertTimeStepValidationResult(null);
        }

        public override string ToString() { return Definition.Name; }
    }

    public class TimeStepNode : SyntaxNode, ITimeStepNode
    {
        internal TimeStepNode(HostMethod method, MethodTime relativeTime) : base(method, NodeType.TimeStep)
        {
            RelativeTime = relativeTime;
        }

        public MethodTime RelativeTime { get; private set; }

        public MethodTime Time
        {
            get
            {
                var stage = Parent as StageNode;
                if (stage == null || !stage.Definition.IsTimeTableSection || stage.Time.IsInitial)
                    return MethodTime.Initial;
                return stage.Time + RelativeTime;
            }
        }
    }

    public class CommentNode : SyntaxNode, ICommentNode
    {
        internal CommentNode(HostMethod method) : base(method, NodeType.Comment) { }
        public string Comment { get; set; }
    }

    public class ConditionExpression : IConditionExpression
    {
        public string Text { get; private set; }
        public void Parse(string expression, ExpressionParseOptions options) { Text = expression; }
    }

    public class ConditionNode : SyntaxNode, IIfBlockNode, IIfNode, IElseNode, IWhileNode
    {
        internal ConditionNode(HostMethod method, NodeType nodeType) : base(method, nodeType)
        {
            ConditionExpression = new ConditionExpression();
        }

        public IConditionExpression ConditionExpression { get; private set; }
    }

    public class HostEditorData : IEditorData
    {
        public dynamic Protection { get; set; }
    }

    public class StepData : IStepData
    {
        public DialogEditorData DialogEditorData { get; private set; }
        public IEditorData ScriptEditorData { get; private set; }

        public void CreateDialogEditorData(string driverId) { DialogEditorData = new DialogEditorData(driverId); }

        public IEditorData GetOrCreateScriptEditorData()
        {
            if (ScriptEditorData == null)
                ScriptEditorData = new HostEditorData();
            return ScriptEditorData;
        }
    }

    /// <summary>The value of a step: a number or text of the symbol's type, checked against its range.</summary>
    /// <summary>A value given as a formula of numbers and symbols (e.g. "Position+3", "(6+((0.015/Pump.Flow)*60))"),
    /// which the instrument evaluates when the step runs: + - * / and parentheses over numbers and symbol paths.</summary>
    internal static class Formula
    {
        public static bool IsFormula(string text)
        {
            // A bare name or number is no formula: it has at least one operator.
            if (text.IndexOfAny("+-*/".ToCharArray()) < 0)
                return false;
            int position = 0;
            return Sum(text, ref position) && position == text.Length;
        }

        private static bool Sum(string text, ref int position)
        {
            if (!Operand(text, ref position))
                return false;
            while (position < text.Length && "+-*/".IndexOf(text[position]) >= 0)
            {
                position++;
                if (!Operand(text, ref position))
                    return false;
            }
            return true;
        }

        private static bool Operand(string text, ref int position)
        {
            while (position < text.Length && text[position] == ' ')
                position++;
            if (position < text.Length && text[position] == '(')
            {
                position++;
                if (!Sum(text, ref position) || position >= text.Length || text[position] != ')')
                    return false;
                position++;
            }
            else
            {
                int start = position;
                while (position < text.Length && (char.IsLetterOrDigit(text[position]) || "._%".IndexOf(text[position]) >= 0))
                    position++;
                if (position == start)
                    return false;
            }
            while (position < text.Length && text[position] == ' ')
                position++;
            return true;
        }
    }

    public class ValueExpression : IValueExpression
    {
        private readonly IType m_Type;
        private readonly Action m_Changed;
        private string m_Text;

        internal ValueExpression(IType type, Action changed)
        {
            m_Type = type;
            m_Changed = changed;
            ErrorMessage = "No value is set.";
        }

        public string ErrorMessage { get; private set; }
        public bool IsValid { get { return ErrorMessage == null; } }
        internal bool IsNumeric { get { return m_Type is ITypeNumeric; } }

        public double? ValueAsConstantDouble
        {
            get
            {
                double value;
                return IsValid && IsNumeric && double.TryParse(m_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
            }
            set { Parse(value == null ? null : value.Value.ToString("R", CultureInfo.InvariantCulture), Ddk.ExpressionParseOptions.Standard); }
        }

        public string ValueAsConstantString
        {
            get { return IsValid ? m_Text : null; }
            set { Parse(value, Ddk.ExpressionParseOptions.Standard); }
        }

        public string Format(Ddk.ExpressionFormatOptions options)
        {
            if (m_Text == null)
                return string.Empty;
            var numeric = m_Type as ITypeNumeric;
            double value;
            if (numeric != null && double.TryParse(m_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                var named = numeric.DiscreteValues.FirstOrDefault(v => v.Value == value);
                string text = value.ToString("F" + Math.Max(0, numeric.Digits), CultureInfo.InvariantCulture);
                return named.Key != null ? named.Key : string.IsNullOrEmpty(numeric.Unit) || options == Ddk.ExpressionFormatOptions.None ? text : text + " " + numeric.Unit;
            }
            return m_Text;
        }

        public void Parse(string expression, Ddk.ExpressionParseOptions options)
        {
            ExpressionException error = Validate(expression, options);
            m_Text = expression == null ? null : Normalize(expression);
            ErrorMessage = error == null ? null : error.Message;
            m_Changed();
        }

        public ExpressionException Validate(string expression, Ddk.ExpressionParseOptions options)
        {
            if (expression == null)
                return new ExpressionException("No value is set.");
            var numeric = m_Type as ITypeNumeric;
            if (numeric == null)
                return null;
            string text = Normalize(expression);
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return Formula.IsFormula(text) ? null : new ExpressionException("'" + expression + "' is not a number.");
            if (value < numeric.Minimum || value > numeric.Maximum)
                return new ExpressionException(string.Format(CultureInfo.InvariantCulture, "{0} is outside the range {1} to {2}.", value, numeric.Minimum, numeric.Maximum));
            return null;
        }

        private string Normalize(string expression)
        {
            var numeric = m_Type as ITypeNumeric;
            string text = expression.Trim();
            if (numeric != null)
            {
                var named = numeric.DiscreteValues.FirstOrDefault(v => string.Equals(v.Key, text, StringComparison.OrdinalIgnoreCase));
                if (named.Key != null)
                    return named.Value.ToString("R", CultureInfo.InvariantCulture);
            }
            return text;
        }
    }

    /// <summary>The symbol value of a property step: reads and writes the step's value expression.</summary>
    public class StepSymbolValue : INumericSymbolValue, IStringSymbolValue
    {
        private readonly ValueExpression m_Expression;

        internal StepSymbolValue(IType type, ValueExpression expression)
        {
            DataType = type;
            m_Expression = expression;
        }

        public IType DataType { get; private set; }
        public bool AllowNullValue { get; set; }
        public event EventHandler ValueChanged;

        object ISymbolValue.Value { get { return m_Expression.IsNumeric ? (object)m_Expression.ValueAsConstantDouble : m_Expression.ValueAsConstantString; } }

        double? INumericSymbolValue.Value
        {
            get { return m_Expression.ValueAsConstantDouble; }
            set { m_Expression.ValueAsConstantDouble = value; ValueChanged?.Invoke(this, EventArgs.Empty); }
        }

        string IStringSymbolValue.Value
        {
            get { return m_Expression.ValueAsConstantString; }
            set { m_Expression.ValueAsConstantString = value; ValueChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    public abstract class SymbolStepNode : SyntaxNode, ISymbolStepNode
    {
        protected SymbolStepNode(HostMethod method, NodeType nodeType, ISymbol symbol) : base(method, nodeType)
        {
            Symbol = symbol;
            StepData = new StepData();
        }

        public ISymbol Symbol { get; private set; }
        public IStepData StepData { get; private set; }
        /// <summary>The step link a plug-in made for the step, if any.</summary>
        public HostStepLink Link { get; internal set; }

        /// <summary>The step as the method script shows it, e.g. "Sampler.SyringeDelay = 2.0 s".</summary>
        public abstract string Text { get; }
    }

    public class PropertyStepNode : SymbolStepNode, IPropertyStepNode
    {
        private readonly ValueExpression m_Expression;

        internal PropertyStepNode(HostMethod method, IProperty property) : base(method, NodeType.PropertyStep, property)
        {
            m_Expression = new ValueExpression(property.DataType, () => Modified(SyntaxNodeProperty.Value, null, null));
        }

        public IValueExpression ValueExpression { get { return m_Expression; } }

        public ISymbolValue CreateSymbolValue(bool asDefine)
        {
            return new StepSymbolValue(((IProperty)Symbol).DataType, m_Expression);
        }

        public override string Text { get { return Symbol.Path + " = " + m_Expression.Format(Ddk.ExpressionFormatOptions.Standard); } }
    }

    public class CommandStepParameter : ICommandStepParameter
    {
        private readonly ValueExpression m_Expression;

        internal CommandStepParameter(IParameter parameter, Action changed)
        {
            Symbol = parameter;
            m_Expression = new ValueExpression(parameter.DataType, () => { changed(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BindingValue")); });
            SymbolValue = new StepSymbolValue(parameter.DataType, m_Expression);
        }

        public ISymbol Symbol { get; private set; }
        public ISymbolValue SymbolValue { get; private set; }
        public IValueExpression Expression { get { return m_Expression; } }
        public event PropertyChangedEventHandler PropertyChanged;

        public string BindingValue
        {
            get { return m_Expression.IsValid ? m_Expression.Format(Ddk.ExpressionFormatOptions.None) : null; }
            set { m_Expression.Parse(value, Ddk.ExpressionParseOptions.Standard); }
        }
    }

    public class CommandStepParameterCollection : ICommandStepParameterCollection
    {
        private readonly List<CommandStepParameter> m_Items = new List<CommandStepParameter>();

        internal List<CommandStepParameter> Items { get { return m_Items; } }
        public int Count { get { return m_Items.Count; } }
        public IEnumerator<ICommandStepParameter> GetEnumerator() { return m_Items.Cast<ICommandStepParameter>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_Items.GetEnumerator(); }
    }

    /// <summary>The parameters of a command step as text: "Name=Value, Name=Value".</summary>
    public class ParameterListExpression : IParameterListExpression
    {
        private readonly List<CommandStepParameter> m_Parameters;

        internal ParameterListExpression(CommandStepParameterCollection parameters)
        {
            m_Parameters = parameters.Items;
        }

        public string ErrorMessage { get; private set; }
        public bool IsValid { get { return ErrorMessage == null; } }

        public string Format(bool localized)
        {
            return string.Join(", ", m_Parameters.Where(p => p.BindingValue != null).Select(p => p.Symbol.Name + "=" + p.BindingValue));
        }

        public void Parse(string expression, ParameterListParseOptions options)
        {
            ExpressionException error = Validate(expression, options);
            ErrorMessage = error == null ? null : error.Message;
            if (error != null)
                return;
            foreach (var pair in Pairs(expression))
                m_Parameters.First(p => p.Symbol.Name == pair.Key).BindingValue = pair.Value;
        }

        public ExpressionException Validate(string expression, ParameterListParseOptions options)
        {
            foreach (var pair in Pairs(expression))
            {
                var parameter = m_Parameters.FirstOrDefault(p => p.Symbol.Name == pair.Key);
                if (parameter == null)
                    return new ExpressionException("The command has no parameter '" + pair.Key + "'.");
                var error = parameter.Expression.Validate(pair.Value, Ddk.ExpressionParseOptions.Standard);
                if (error != null)
                    return error;
            }
            return null;
        }

        /// <summary>"Name=Value, …"; a value without a name goes to the parameter at its position ("Wait Sampler.Ready").</summary>
        private IEnumerable<KeyValuePair<string, string>> Pairs(string expression)
        {
            int index = 0;
            foreach (string part in (expression ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                yield return equals >= 0
                    ? new KeyValuePair<string, string>(part.Substring(0, equals).Trim(), part.Substring(equals + 1).Trim())
                    : index < m_Parameters.Count
                    ? new KeyValuePair<string, string>(m_Parameters[index].Symbol.Name, part.Trim())
                    : new KeyValuePair<string, string>(part.Trim(), string.Empty);
                index++;
            }
        }
    }

    public class CommandStepNode : SymbolStepNode, ICommandStepNode
    {
        private readonly CommandStepParameterCollection m_Parameters = new CommandStepParameterCollection();

        internal CommandStepNode(HostMethod method, ICommand command) : base(method, NodeType.CommandStep, command)
        {
            foreach (var parameter in command.Parameters)
                m_Parameters.Items.Add(new CommandStepParameter(parameter, () => Modified(SyntaxNodeProperty.Value, null, null)));
            ParameterListExpression = new ParameterListExpression(m_Parameters);
        }

        public ICommandStepParameterCollection StepParameters { get { return m_Parameters; } }
        public IParameterListExpression ParameterListExpression { get; private set; }

        public override string Text
        {
            get
            {
                string parameters = ParameterListExpression.Format(false);
                return Symbol.Path + (parameters.Length == 0 ? string.Empty : " " + parameters);
            }
        }
    }

    public class MethodRuntimeInfo : IMethodRuntimeInfo
    {
        public MethodRuntimeInfo(MethodTimeRange range) { TimeTableRange = range; }
        public MethodTimeRange TimeTableRange { get; private set; }
    }

    public class RuleVerifier : IRuleVerifier, IConstraintVerifier
    {
        public RuleVerifier() { Rules = new List<Mivotor.Torrerix.Common.InstrumentMethod.Rules.IRule>(); }
        public IList<Mivotor.Torrerix.Common.InstrumentMethod.Rules.IRule> Rules { get; private set; }
        public IRuleVerifier RootVerifier { get { return this; } }
    }

    /// <summary>The method data blocks (formatted plug-in data) kept with the method.</summary>
    public class MethodDataBlocks : List<Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodData.IMethodDataBlock>, IMethodData
    {
        private class Block : Mivotor.Torrerix.InstrumentMethod.Interfaces.FormattedData.IFormattablePlugInDataBlock
        {
            public string ID { get { return "Mivotor.FormattedEditorPlugInData"; } }
            public string FormatTypeId { get; set; }
            public string SymbolName { get; set; }
            public string FormattedXmlData { get; set; }
            public string TypeShortDisplayName { get; set; }
            public string TypeLongDisplayName { get; set; }
        }

        public void SetData(Mivotor.Torrerix.InstrumentMethod.Interfaces.FormattedData.IFormattableMethodDataBlock block) { if (!Contains(block)) Add(block); }
        public void RemoveData(Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodData.IMethodDataBlock block) { Remove(block); }

        public Mivotor.Torrerix.InstrumentMethod.Interfaces.FormattedData.IFormattablePlugInDataBlock CreateFormattablePlugInDataBlock(string formatTypeId, string typeShortDisplayName, string typeLongDisplayName, string symbolName, string formattedXmlData)
        {
            return new Block { FormatTypeId = formatTypeId, TypeShortDisplayName = typeShortDisplayName, TypeLongDisplayName = typeLongDisplayName, SymbolName = symbolName, FormattedXmlData = formattedXmlData };
        }
    }

    /// <summary>The instrument method: its stages in the order of the stage sequence.</summary>
    public class HostMethod : SyntaxNode, IMethod
    {
        private bool m_Modified;

        public HostMethod() : base(null, NodeType.Method)
        {
            StageSequenceDefinition = new StageSequenceDefinition(new[]
            {
                new StageDefinition("Startup", "Startup", 2, false),
                new StageDefinition("InitMethod", "Method Initialization", 3, false),
                new StageDefinition("InitialSetup", "Initial Setup", 4, false),
                new StageDefinition("InstrumentSetup", "Instrument Setup", 6, false),
                new StageDefinition("StandbyInitial", "Standby Initial Conditions", 5, false),
                new StageDefinition("Init", "Initialization", 9, false),
                new StageDefinition("Initial", "Initial Conditions", 10, false),
                new StageDefinition("InitialExperiments", "Initial Experiments", 11, false),
                new StageDefinition("Invariant", "Invariant Settings", 13, false),
                new StageDefinition("Prepare", "Preparation", 12, false),
                // Stages of the charged aerosol detector (050): its instrument settings, the conditioning
                // (autozero) and the run settings of a transferred method.
                new StageDefinition("InstrumentInitial", "Instrument Initial Settings", 7, false),
                new StageDefinition("InitialConditions", "Initial Settings", 8, false),
                new StageDefinition("Conditioning", "Conditioning", 14, false),
                new StageDefinition("PreRun", "Pre-Run", 16, true),
                new StageDefinition("StageRunSetting", "Run Settings", 17, false),
                new StageDefinition("Equilibration", "Equilibration", 20, true),
                new StageDefinition("DetectorInitial", "Detector Initial Conditions", 22, false),
                new StageDefinition("EventAndEfc", "Events and Flow Control", 25, false),
                new StageDefinition("SystemReady", "System Ready", 26, false),
                new StageDefinition("Miscellaneous", "Miscellaneous", 23, false),
                new StageDefinition("AutoSampler", "Autosampler", 24, false),
                new StageDefinition("BeforeInjection", "Before Injection", 27, false),
                new StageDefinition("BeginRun", "Begin of Run", 28, false),
                new StageDefinition("Separation", "Run", 30, true),
                new StageDefinition("Run", "Run (timed)", 31, true),
                new StageDefinition("Method", "Time Table", 35, true),
                new StageDefinition("Gradient", "Gradient", 40, true),
                new StageDefinition("Detection", "Detection", 50, true),
                new StageDefinition("PostRun", "Post-Run", 55, true),
                new StageDefinition("Cleanup", "Cleanup", 60, true),
                // Stages of the WPS-3000 sampler (004): settings written on commit, the flow path, the
                // equilibration, exclusive access around the run, the injection and its events.
                new StageDefinition("OnCommitOrIdle", "On Commit or Idle", 15, false),
                new StageDefinition("EquilibrationInitial", "Equilibration Initial Conditions", 18, false),
                new StageDefinition("FlowPath", "Flow Path", 19, false),
                new StageDefinition("Misc", "Miscellaneous Settings", 21, false),
                new StageDefinition("EaInject", "Exclusive Access", 27, false),
                new StageDefinition("Before", "Before the Run", 27, false),
                new StageDefinition("InjectInitial", "Injection", 29, true),
                new StageDefinition("Event0", "Events at Injection", 32, true),
                new StageDefinition("Timetable", "Timetable", 36, true),
                new StageDefinition("EaRelease", "Exclusive Access Release", 56, false),
                new StageDefinition("After", "After the Run", 57, false),
                // Stages of the Calvetix modules (032).
                new StageDefinition("InstrumentSetupMethod", "Instrument Setup Method", 6, false),
                new StageDefinition("StartConditions", "Start Conditions", 10, false),
                new StageDefinition("Protected", "Protected Settings", 13, false),
                new StageDefinition("DeviceSpecific", "Device-Specific Parameters", 13, false),
                new StageDefinition("Preconditioning", "Preconditioning", 19, false),
                new StageDefinition("Inject", "Injection", 29, true),
                // The fluorescence detector (053): its baseline behaviour before the acquisition.
                new StageDefinition("PreAcquisition", "Pre-Acquisition", 27, false),
            }, "Separation");
            MethodData = new MethodDataBlocks();
            ConstraintVerifier = new RuleVerifier();
        }

        /// <summary>A method with its own stage sequence (a Smart Startup, Shutdown or Standby method).</summary>
        public HostMethod(StageSequenceDefinition stageSequence) : this()
        {
            StageSequenceDefinition = stageSequence;
        }

        internal override HostMethod Method { get { return this; } }
        ISyntaxNodeCollection IMethod.Children { get { return Children; } }
        public StageSequenceDefinition StageSequenceDefinition { get; private set; }
        public IMethodData MethodData { get; private set; }
        public IConstraintVerifier ConstraintVerifier { get; private set; }
        public IEnumerable<StageNode> Stages { get { return Children.OfType<StageNode>(); } }
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<SyntaxNodeModificationEventArgs> SyntaxNodeModified;
        public event EventHandler<SyntaxTreeModificationEventArgs> SyntaxNodeListModified;

        public bool Modified
        {
            get { return m_Modified; }
            set
            {
                if (m_Modified == value) return;
                m_Modified = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Modified"));
            }
        }

        internal void OnListModified(SyntaxTreeModificationEventArgs args)
        {
            SyntaxNodeListModified?.Invoke(this, args);
            Modified = true;
        }

        internal void OnNodeModified(SyntaxNodeModificationEventArgs args)
        {
            SyntaxNodeModified?.Invoke(this, args);
            Modified = true;
        }

        public ISymbolStepNode CreateSymbolStep(ISymbol symbol)
        {
            if (symbol is ICommand)
                return new CommandStepNode(this, (ICommand)symbol);
            if (symbol is IProperty)
                return new PropertyStepNode(this, (IProperty)symbol);
            throw new ArgumentException("Only properties and commands can be method steps.", "symbol");
        }

        public IStageNode GetStage(string stageName, bool createIfNotFound, SyntaxNodeEditContext editContext)
        {
            var stage = Stages.FirstOrDefault(s => s.Definition.Name == stageName);
            return stage != null || !createIfNotFound ? stage : CreateAndInsertStage(stageName, editContext);
        }

        /// <summary>Inserts the stage in sequence order with one time step at its start.</summary>
        public IStageNode CreateAndInsertStage(string stageName, SyntaxNodeEditContext editContext)
        {
            StageDefinition definition = StageSequenceDefinition.Find(stageName);
            if (definition == null)
                throw new ArgumentException("The method has no stage '" + stageName + "'.", "stageName");
            var previous = Stages.LastOrDefault(s => s.Definition.OrdinalNumber < definition.OrdinalNumber);
            MethodTime time;
            if (!definition.IsTimeTableSection)
                time = MethodTime.Initial;
            else if (definition.OrdinalNumber >= StageSequenceDefinition.Origin.OrdinalNumber)
                time = previous == null || previous.Time.IsInitial ? MethodTime.FromMinutes(0) : previous.Time + previous.Duration;
            else
                time = MethodTime.FromMinutes(0);
            var stage = new StageNode(this, definition, time);
            int index = previous == null ? 0 : Children.IndexOf(previous) + 1;
            Children.InsertAt(index, stage);
            stage.CreateAndInsertTimeStepNode(time, 0, true, editContext);
            return stage;
        }

        public ICommentNode CreateComment() { return new CommentNode(this); }
        public ISyntaxNode CreateConditional(NodeType nodeType) { return new ConditionNode(this, nodeType); }
        public IIfBlockNode CreateIfBlock() { return new ConditionNode(this, NodeType.IfBlock); }

        /// <summary>The run time set for the method (the runtime editor's current run time); the run lasts at least to its last time step.</summary>
        public MethodTime RunTime { get; set; }

        /// <summary>The times of the method's timed steps (those after the initial ones).</summary>
        internal List<MethodTime> TimedStepTimes()
        {
            return Stages.SelectMany(s => s.TimeSteps).Select(t => t.Time).Where(t => !t.IsInitial).ToList();
        }

        public IMethodRuntimeInfo GetRunTimeInfo()
        {
            var times = TimedStepTimes();
            if (RunTime > MethodTime.FromMinutes(0))
                times.Add(RunTime);
            return new MethodRuntimeInfo(times.Count == 0 ? new MethodTimeRange() : new MethodTimeRange(times.Min(), times.Max()));
        }

        /// <summary>A new method: the Initial stage and the Separation stage, each with its first time step; the wizard's
        /// method also holds the initial conditions of the equilibration (EquilibrationInitial).</summary>
        public static HostMethod CreateDefault(bool wizard = false)
        {
            var method = new HostMethod();
            method.CreateAndInsertStage("Initial", SyntaxNodeEditContext.None);
            if (wizard)
                method.CreateAndInsertStage("EquilibrationInitial", SyntaxNodeEditContext.None);
            method.CreateAndInsertStage("Separation", SyntaxNodeEditContext.None);
            method.Modified = false;
            return method;
        }
    }
}
