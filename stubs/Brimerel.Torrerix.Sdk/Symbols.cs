// Stands in for the Torrerix SDK's symbol tree and instrument method script: symbols built from an instrument's
// definition, method scripts read from and written to method XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Brimerel.Torrerix.Sdk.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.Types;

namespace Brimerel.Torrerix.Sdk.Instruments.Symbols
{
    public class NumericRange : IRange
    {
        public NumericRange(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; }
        public double Maximum { get; }
    }

    public class NumericType : INumericType
    {
        public NumericType(string unit, int digits, double minimum, double maximum)
        {
            Unit = unit ?? string.Empty;
            Digits = digits;
            Range = new NumericRange(minimum, maximum);
        }

        public string Unit { get; }
        public int Digits { get; }
        public IRange Range { get; }
    }

    public class TypeFactory : ITypeFactory
    {
        public INumericType CreateNumericType(string unit, int digits, double minimum, double maximum)
        {
            return new NumericType(unit, digits, minimum, maximum);
        }
    }

    public class Symbol : ISymbol
    {
        private readonly List<ISymbol> m_Children = new List<ISymbol>();

        public Symbol(string name, Symbol parent)
        {
            Name = name;
            Parent = parent;
            parent?.m_Children.Add(this);
        }

        public string Name { get; }
        public ISymbol Parent { get; }
        public IEnumerable<ISymbol> Children => m_Children;

        public string Path => Parent == null ? string.Empty : (Parent.Path.Length == 0 ? Name : Parent.Path + "." + Name);

        public ISymbol FindChild(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            ISymbol current = this;
            foreach (string name in path.Split('.'))
            {
                current = current.Children.FirstOrDefault(child => string.Equals(child.Name, name, StringComparison.Ordinal));
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public override string ToString() => Path;
    }

    public class Device : Symbol, IDevice
    {
        public Device(string name, Symbol parent) : base(name, parent)
        {
        }

        public bool IsInjectDevice { get; set; }
        public IList<string> SamplerPositions { get; set; } = new List<string>();
    }

    public class SymbolTable : Device, ISymbolTable
    {
        public SymbolTable(string name) : base(name, null)
        {
        }

        public IEnumerable<IChannel> GetChannels()
        {
            return Collect(this);
        }

        private static IEnumerable<IChannel> Collect(ISymbol parent)
        {
            foreach (ISymbol child in parent.Children)
            {
                if (child is IChannel channel)
                {
                    yield return channel;
                }
                else if (child is IDevice)
                {
                    foreach (IChannel inner in Collect(child))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }

    public class NumericProperty : Symbol, INumericProperty
    {
        public NumericProperty(string name, Symbol parent, INumericType type) : base(name, parent)
        {
            CmType = type;
        }

        public INumericType CmType { get; }
    }

    public class StringProperty : Symbol
    {
        public StringProperty(string name, Symbol parent) : base(name, parent)
        {
        }
    }

    public class StructSymbol : Symbol, IStruct
    {
        public StructSymbol(string name, Symbol parent) : base(name, parent)
        {
        }

        public ISymbol DefaultGetProperty => FindChild("Value");
    }

    public class Command : Symbol, ICommand
    {
        public Command(string name, Symbol parent) : base(name, parent)
        {
        }
    }

    public class Channel : Symbol, IChannel
    {
        public Channel(string name, Symbol parent, bool is3D, ChannelEvaluationType evaluationType, INumericType signalType) : base(name, parent)
        {
            Is3DChannel = is3D;
            EvaluationType = evaluationType;
            SignalProperty = new NumericProperty("Signal", this, signalType);
            AcquisitionOnCommand = new Command("AcqOn", this);
            AcquisitionOffCommand = new Command("AcqOff", this);
        }

        public bool Is3DChannel { get; }
        public ChannelEvaluationType EvaluationType { get; }
        public ISymbol SignalProperty { get; }
        public ICommand AcquisitionOnCommand { get; }
        public ICommand AcquisitionOffCommand { get; }
    }

    /// <summary>A symbol a method names but the instrument does not have.</summary>
    public class UnresolvedSymbol : ISymbol
    {
        public UnresolvedSymbol(string path)
        {
            Path = path ?? string.Empty;
        }

        public string Name => Path.Substring(Path.LastIndexOf('.') + 1);
        public string Path { get; }
        public ISymbol Parent => Path.Contains('.') ? new UnresolvedSymbol(Path.Substring(0, Path.LastIndexOf('.'))) : null;
        public IEnumerable<ISymbol> Children => Enumerable.Empty<ISymbol>();
        public ISymbol FindChild(string path) => null;
        public override string ToString() => Path;
    }

    /// <summary>Builds an instrument's symbol tree from its definition (an Instrument element of SimulatedInstruments.xml).</summary>
    public static class SymbolTableBuilder
    {
        public static SymbolTable Build(XElement instrument)
        {
            var table = new SymbolTable((string)instrument.Attribute("Name"));
            foreach (XElement device in instrument.Elements("Device"))
            {
                AddDevice(device, table);
            }
            return table;
        }

        private static void AddDevice(XElement element, Symbol parent)
        {
            var device = new Device((string)element.Attribute("Name"), parent)
            {
                IsInjectDevice = (bool?)element.Attribute("Inject") ?? false,
                SamplerPositions = ((string)element.Attribute("Positions") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
            };
            foreach (XElement child in element.Elements())
            {
                string name = (string)child.Attribute("Name");
                switch (child.Name.LocalName)
                {
                    case "Device":
                        AddDevice(child, device);
                        break;
                    case "Property":
                        if ((string)child.Attribute("Type") == "String")
                        {
                            new StringProperty(name, device);
                        }
                        else
                        {
                            new NumericProperty(name, device, NumericTypeOf(child));
                        }
                        break;
                    case "Command":
                        new Command(name, device);
                        break;
                    case "Channel":
                        new Channel(name, device, (string)child.Attribute("Type") == "3D",
                            (ChannelEvaluationType)Enum.Parse(typeof(ChannelEvaluationType), (string)child.Attribute("Evaluation") ?? "Evaluation"),
                            NumericTypeOf(child));
                        break;
                }
            }
        }

        internal static INumericType NumericTypeOf(XElement element)
        {
            return new NumericType((string)element.Attribute("Unit"), (int?)element.Attribute("Digits") ?? 3,
                (double?)element.Attribute("Min") ?? double.MinValue, (double?)element.Attribute("Max") ?? double.MaxValue);
        }
    }
}

namespace Mivotor.Torrerix.Instruments.Editor.Implementation
{
    public class Expression : IExpression
    {
        private readonly string m_Text;

        public Expression(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public string ValueAsString => m_Text;
        public bool ValueIsDouble => double.TryParse(m_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        public double ValueAsDouble => double.Parse(m_Text, NumberStyles.Float, CultureInfo.InvariantCulture);
        public string ToString(int format) => m_Text;
        public override string ToString() => m_Text;
    }

    public class Parameter : IParameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Expression = new Expression(value);
        }

        public string Name { get; }
        public IExpression Expression { get; }
    }

    public class ParameterList : List<IParameter>, IParameterList
    {
        public IParameter this[string name] => this.FirstOrDefault(parameter => parameter.Name == name);
    }

    public class Step : InstrumentMethodScript.IStep
    {
        public Step(StepType stepType, ISymbol symbol, string value)
        {
            StepType = stepType;
            Symbol = symbol;
            Value = value;
            Parameters = new ParameterList();
        }

        public StepType StepType { get; }
        public ISymbol Symbol { get; }
        /// <summary>The value a property step sets; null for commands.</summary>
        public string Value { get; }
        public IParameterList Parameters { get; }
        public override string ToString() => Value == null ? Symbol.Path : Symbol.Path + " = " + Value;
    }

    public class TimeStep : InstrumentMethodScript.ITimeStep
    {
        public TimeStep(InstrumentMethodScript.MethodTime time)
        {
            Time = time;
        }

        public InstrumentMethodScript.MethodTime Time { get; }
        public IList<IStep> Steps { get; } = new List<IStep>();
    }

    public class Stage : IStage
    {
        public Stage(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public IList<ITimeStep> TimeSteps { get; } = new List<ITimeStep>();
    }

    public class StageList : IStageList
    {
        private readonly List<IStage> m_Stages = new List<IStage>();

        public IStage GetOrInsertStage(string name)
        {
            IStage stage = m_Stages.FirstOrDefault(item => item.Name == name);
            if (stage == null)
            {
                stage = new Stage(name);
                m_Stages.Add(stage);
            }
            return stage;
        }

        public IEnumerator<IStage> GetEnumerator() => m_Stages.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementFactory : InstrumentMethodScript.IElementFactory
    {
        private readonly ISymbol m_Root;

        public ElementFactory(ISymbol root)
        {
            m_Root = root;
        }

        public InstrumentMethodScript.IStep CreateStep(string symbolPath)
        {
            return new Step(StepType.Command, MethodScriptXml.Resolve(m_Root, symbolPath), null);
        }

        public InstrumentMethodScript.ITimeStep CreateTimeStep(InstrumentMethodScript.MethodTime time)
        {
            return new TimeStep(time);
        }
    }

    public class Script : IScript
    {
        public Script(ISymbol root)
        {
            RootSymbol = root;
            Stages = new StageList();
            ElementFactory = new ElementFactory(root);
        }

        public IStageList Stages { get; }
        public ISymbol RootSymbol { get; }
        public InstrumentMethodScript.IElementFactory ElementFactory { get; }

        /// <summary>The time of the last timed step in seconds, 0 for a method without timed steps.</summary>
        public double RunSeconds => Stages.SelectMany(stage => stage.TimeSteps).Where(step => !step.Time.IsInitial).Select(step => step.Time.Seconds).DefaultIfEmpty(0.0).Max();
    }

    /// <summary>
    /// Reads and writes instrument method XML: InstrumentMethod (Name, Instrument) holds Stage elements (Name),
    /// which hold TimeStep elements (Time "Initial" or minutes), which hold Step elements (Symbol, Value for
    /// property steps, Type to override the kind, Parameter children with Name and Value).
    /// </summary>
    public static class MethodScriptXml
    {
        public static ISymbol Resolve(ISymbol root, string path)
        {
            return root?.FindChild(path) ?? new UnresolvedSymbol(path);
        }

        public static Script Read(XElement method, ISymbol root)
        {
            var script = new Script(root);
            foreach (XElement stageElement in method.Elements("Stage"))
            {
                IStage stage = script.Stages.GetOrInsertStage((string)stageElement.Attribute("Name"));
                foreach (XElement timeElement in stageElement.Elements("TimeStep"))
                {
                    string time = (string)timeElement.Attribute("Time") ?? "Initial";
                    var timeStep = new TimeStep(time == "Initial"
                        ? InstrumentMethodScript.MethodTime.Initial
                        : InstrumentMethodScript.MethodTime.FromMinutes(double.Parse(time, CultureInfo.InvariantCulture)));
                    foreach (XElement stepElement in timeElement.Elements("Step"))
                    {
                        ISymbol symbol = Resolve(root, (string)stepElement.Attribute("Symbol"));
                        string value = (string)stepElement.Attribute("Value");
                        string type = (string)stepElement.Attribute("Type");
                        StepType stepType = type != null ? (StepType)Enum.Parse(typeof(StepType), type)
                            : symbol is INumericProperty || symbol is StringProperty || value != null ? StepType.Property : StepType.Command;
                        var step = new Step(stepType, symbol, value);
                        foreach (XElement parameter in stepElement.Elements("Parameter"))
                        {
                            ((ParameterList)step.Parameters).Add(new Parameter((string)parameter.Attribute("Name"), (string)parameter.Attribute("Value")));
                        }
                        timeStep.Steps.Add(step);
                    }
                    stage.TimeSteps.Add(timeStep);
                }
            }
            return script;
        }

        public static XElement Write(string name, string instrument, IScript script)
        {
            return new XElement("InstrumentMethod",
                new XAttribute("Name", name ?? string.Empty),
                new XAttribute("Instrument", instrument ?? string.Empty),
                script.Stages.Select(stage => new XElement("Stage", new XAttribute("Name", stage.Name),
                    stage.TimeSteps.Select(timeStep => new XElement("TimeStep", new XAttribute("Time", timeStep.Time.ToString()),
                        timeStep.Steps.Select(WriteStep))))));
        }

        private static XElement WriteStep(IStep step)
        {
            var element = new XElement("Step", new XAttribute("Symbol", step.Symbol.Path), new XAttribute("Type", step.StepType));
            if (step is Step plain && plain.Value != null)
            {
                element.Add(new XAttribute("Value", plain.Value));
            }
            foreach (IParameter parameter in step.Parameters)
            {
                element.Add(new XElement("Parameter", new XAttribute("Name", parameter.Name), new XAttribute("Value", parameter.Expression.ValueAsString)));
            }
            return element;
        }
    }
}
