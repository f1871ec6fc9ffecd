// Stand-in for the editor's Tandem context, which the editor puts into the common plug-in data
// (key "Brimerel.Tandem"/"TandemContext") when the instrument has a Tandem system-solution device: the
// analytical and the reconditioning pump, the void volume and the minimum purge time (all published by
// the Tandem device), a virtual method whose gradient runs on a virtual pump (the analytical pump's
// symbols: the method's gradient of that pump), the split of that gradient onto the two pumps, and the
// consistency issues found by comparing the solvent names the method gives the two pumps.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.Tandem;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostTandemContext : ITandemContext
    {
        public const string DriverId = "Brimerel.SystemSolution.Tandem";
        private readonly HostEditMethod m_EditMethod;
        private readonly HostEditMethod m_VirtualMethod;
        private readonly IDevice m_Tandem;
        private IList<ConsistencyCheckItem> m_ConsistencyIssues = new ConsistencyCheckItem[0];

        /// <summary>The context of the Tandem device of the method's symbol table (null without one),
        /// registered in the method's common plug-in data.</summary>
        public static HostTandemContext Register(HostEditMethod editMethod, HostSymbolTable symbolTable)
        {
            HostSymbol tandem = symbolTable.FindDevice(DriverId);
            if (tandem == null)
                return null;
            var context = new HostTandemContext(editMethod, symbolTable, (IDevice)tandem);
            editMethod.CommonPlugInData.SetData(new CommonPlugInDataKey("Brimerel.Tandem", "TandemContext"), context);
            return context;
        }

        private HostTandemContext(HostEditMethod editMethod, HostSymbolTable symbolTable, IDevice tandem)
        {
            m_EditMethod = editMethod;
            m_Tandem = tandem;
            AnalyticalPump = PumpOf("AnalyticalPump", symbolTable);
            ReconditioningPump = PumpOf("ReconditioningPump", symbolTable);
            // The virtual gradient is the method's own gradient on the analytical pump, which the split divides.
            m_VirtualMethod = editMethod;
            VirtualPumpDescription = new HostPumpDescription(AnalyticalPump);
            // The issues are found again whenever the method changes.
            editMethod.HostMethod.SyntaxNodeModified += (s, e) => UpdateConsistencyIssues();
            editMethod.HostMethod.SyntaxNodeListModified += (s, e) => UpdateConsistencyIssues();
        }

        private IDevice PumpOf(string name, HostSymbolTable symbolTable)
        {
            var path = m_Tandem.Child(name) as IStringProperty;
            ISymbol pump = path == null || path.Value == null ? null : symbolTable.ResolvePath(path.Value, Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathOptions.None)?.ResolvedSymbol;
            if (!(pump is IDevice))
                throw new InvalidOperationException("The Tandem device names no pump device as " + name + ".");
            return (IDevice)pump;
        }

        private double? Number(string name)
        {
            var property = m_Tandem.Child(name) as INumericProperty;
            return property == null ? null : property.Value;
        }

        public IDevice AnalyticalPump { get; private set; }
        public IDevice ReconditioningPump { get; private set; }
        public MethodTime MinimumPurgeTime { get { return MethodTime.FromMinutes(Number("MinimumPurgeTime") ?? 0); } }
        public double? VoidVolumeMl { get { return Number("VoidVolume"); } }
        public IEditMethod VirtualMethod { get { return m_VirtualMethod; } }
        public IPumpDescription VirtualPumpDescription { get; private set; }
        public TandemState State { get { return m_ConsistencyIssues.Count == 0 ? TandemState.Compatible : TandemState.Incompatible; } }
        public IEnumerable<ConsistencyCheckItem> ConsistencyIssues { get { return m_ConsistencyIssues; } }
        public string EditorViewName { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The solvent channels both pumps have whose names (the Initial Equate steps) differ.</summary>
        public IEnumerable<SolventNameConsistencyError> CheckSolventNameConsistency()
        {
            var errors = new List<SolventNameConsistencyError>();
            foreach (IStruct solvent in AnalyticalPump.Children.OfType<IStruct>().Where(s => s.Name.StartsWith("%")))
            {
                if (!(ReconditioningPump.Child(solvent.Name) is IStruct))
                    continue;
                string analytical = SolventName(AnalyticalPump, solvent.Name), reconditioning = SolventName(ReconditioningPump, solvent.Name);
                if (!string.Equals(analytical ?? string.Empty, reconditioning ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                    errors.Add(new SolventNameConsistencyError { Channel = solvent.Name, AnalyticalSolventName = analytical, ReconditioningSolventName = reconditioning });
            }
            return errors;
        }

        private string SolventName(IDevice pump, string channel)
        {
            ISymbol equate = pump.Child(channel).Child("Equate");
            return m_EditMethod.HostMethod.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<PropertyStepNode>())
                .Where(p => p.Symbol == equate).Select(p => p.ValueExpression.ValueAsConstantString).LastOrDefault();
        }

        /// <summary>Finds the issues again; announces them (and the state) when they changed.</summary>
        public void UpdateConsistencyIssues()
        {
            var issues = CheckSolventNameConsistency().Select(e => new ConsistencyCheckItem
            {
                DeviceName = ReconditioningPump.Name,
                Description = string.Format("Solvent {0} is '{1}' on the analytical pump {2} but '{3}' on the reconditioning pump {4}.",
                    e.Channel, e.AnalyticalSolventName, AnalyticalPump.Name, e.ReconditioningSolventName, ReconditioningPump.Name),
            }).ToList();
            if (issues.Select(i => i.Description).SequenceEqual(m_ConsistencyIssues.Select(i => i.Description)))
                return;
            m_ConsistencyIssues = issues;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConsistencyIssues"));
        }

        /// <summary>
        /// Splits the virtual gradient (the flow and solvent steps of the virtual method's Separation stage) at
        /// the split time: the part before it becomes the analytical pump's gradient, the rest, from the split
        /// on and shifted to start at 0 min, the reconditioning pump's. Both start with the virtual gradient's
        /// values at the split time interpolated where no step lies there. Earlier steps of the two pumps' gradients are replaced.
        /// </summary>
        public void SplitVirtualMethod(MethodTime splitTime)
        {
            var columns = GradientSymbols(VirtualPumpDescription).ToList();
            var rows = VirtualRows(columns).ToList();
            if (rows.Count == 0)
                return;
            double split = splitTime.Minutes;
            var atSplit = columns.Select((c, i) => Interpolate(rows, i, split)).ToArray();
            var analytical = rows.Where(r => r.Key < split).ToList();
            analytical.Add(new KeyValuePair<double, double?[]>(split, atSplit));
            var reconditioning = new List<KeyValuePair<double, double?[]>> { new KeyValuePair<double, double?[]>(0, atSplit) };
            reconditioning.AddRange(rows.Where(r => r.Key > split).Select(r => new KeyValuePair<double, double?[]>(r.Key - split, r.Value)));
            WriteGradient(new HostPumpDescription(AnalyticalPump), columns, analytical);
            WriteGradient(new HostPumpDescription(ReconditioningPump), columns, reconditioning);
            m_EditMethod.HostMethod.Modified = true;
        }

        /// <summary>The flow, then the solvents after %A (the rest to 100 %), as the gradient table has them.</summary>
        private static IEnumerable<KeyValuePair<string, INumericProperty>> GradientSymbols(IPumpDescription pump)
        {
            if (pump.FlowProperty != null && pump.FlowProperty.Property != null)
                yield return new KeyValuePair<string, INumericProperty>("Flow", pump.FlowProperty.Property);
            foreach (ISolventProperty solvent in pump.SolventProperties.Skip(1))
                yield return new KeyValuePair<string, INumericProperty>(solvent.DisplayName, solvent.Property);
        }

        private IEnumerable<KeyValuePair<double, double?[]>> VirtualRows(IList<KeyValuePair<string, INumericProperty>> columns)
        {
            StageNode stage = m_VirtualMethod.HostMethod.Stages.FirstOrDefault(s => s.Definition.Name == "Separation");
            if (stage == null)
                yield break;
            foreach (TimeStepNode timeStep in stage.TimeSteps)
            {
                var values = columns.Select(c => timeStep.Children.OfType<PropertyStepNode>().Where(p => p.Symbol == c.Value).Select(p => p.ValueExpression.ValueAsConstantDouble).FirstOrDefault()).ToArray();
                if (values.Any(v => v.HasValue))
                    yield return new KeyValuePair<double, double?[]>(timeStep.Time.Minutes, values);
            }
        }

        /// <summary>The column's value at a time: linear between the steps around it, else the last value before it.</summary>
        private static double? Interpolate(IList<KeyValuePair<double, double?[]>> rows, int column, double minutes)
        {
            var points = rows.Where(r => r.Value[column].HasValue).Select(r => new KeyValuePair<double, double>(r.Key, r.Value[column].Value)).ToList();
            var before = points.LastOrDefault(p => p.Key <= minutes);
            var after = points.FirstOrDefault(p => p.Key >= minutes);
            if (!points.Any(p => p.Key <= minutes))
                return null;
            if (!points.Any(p => p.Key >= minutes) || after.Key == before.Key)
                return before.Value;
            return before.Value + (after.Value - before.Value) * (minutes - before.Key) / (after.Key - before.Key);
        }

        private void WriteGradient(IPumpDescription pump, IList<KeyValuePair<string, INumericProperty>> virtualColumns, IEnumerable<KeyValuePair<double, double?[]>> rows)
        {
            var columns = GradientSymbols(pump).ToList();
            var stage = (StageNode)m_EditMethod.HostMethod.GetStage("Separation", true, SyntaxNodeEditContext.None);
            foreach (var step in stage.TimeSteps.SelectMany(t => t.Children.OfType<PropertyStepNode>()).Where(p => columns.Any(c => c.Value == p.Symbol)).ToList())
                step.Remove();
            foreach (var row in rows)
            {
                var timeStep = stage.GetOrCreateTimeStepNode(MethodTime.FromMinutes(row.Key), false, SyntaxNodeEditContext.None);
                for (int i = 0; i < virtualColumns.Count; i++)
                {
                    var target = columns.FirstOrDefault(c => c.Key == virtualColumns[i].Key);
                    if (target.Value == null || !row.Value[i].HasValue)
                        continue;
                    var step = (PropertyStepNode)m_EditMethod.HostMethod.CreateSymbolStep(target.Value);
                    step.ValueExpression.ValueAsConstantDouble = row.Value[i];
                    timeStep.Children.Add(step);
                }
            }
            foreach (var empty in stage.TimeSteps.Where(t => t.Children.Count == 0 && t.Time.Minutes > 0).ToList())
                empty.Remove();
        }
    }
}
