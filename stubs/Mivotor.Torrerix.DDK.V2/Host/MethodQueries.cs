// Stand-in for the editor host's method queries (Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodQueries):
// answers about the property steps of a method, read off its syntax tree (stages, time steps, steps).
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces
{
    public class StepTimeRangeInfo
    {
        public StepTimeRangeInfo(bool hasInitialSteps, bool hasTimeTabledSteps)
        {
            HasInitialSteps = hasInitialSteps;
            HasTimeTabledSteps = hasTimeTabledSteps;
        }

        public bool HasInitialSteps { get; private set; }
        public bool HasTimeTabledSteps { get; private set; }
    }

    public static class MethodQueries
    {
        /// <summary>All symbol steps of the method in script order, each with the time of its time step.</summary>
        public static IEnumerable<KeyValuePair<MethodTime, ISymbolStepNode>> GetSymbolSteps(IMethod method)
        {
            foreach (var stage in method.Children.OfType<IStageNode>())
                foreach (var timeStep in stage.Children.OfType<ITimeStepNode>())
                    foreach (var step in Flatten(timeStep).OfType<ISymbolStepNode>())
                        yield return new KeyValuePair<MethodTime, ISymbolStepNode>(timeStep.Time, step);
        }

        private static IEnumerable<ISyntaxNode> Flatten(ISyntaxNode node)
        {
            foreach (var child in node.Children)
            {
                yield return child;
                foreach (var sub in Flatten(child))
                    yield return sub;
            }
        }

        private static IEnumerable<KeyValuePair<MethodTime, IPropertyStepNode>> StepsOf(IMethod method, ISymbol property)
        {
            return GetSymbolSteps(method)
                .Where(s => s.Value.Symbol == property && s.Value is IPropertyStepNode)
                .Select(s => new KeyValuePair<MethodTime, IPropertyStepNode>(s.Key, (IPropertyStepNode)s.Value));
        }

        public static IPropertyStepNode GetLastValidPropertyStep(IMethod method, INumericProperty property)
        {
            return StepsOf(method, property).Select(s => s.Value).LastOrDefault(s => s.ValueExpression.IsValid);
        }

        public static IPropertyStepNode GetLastInitialPropertyStep(IMethod method, IProperty property)
        {
            return StepsOf(method, property).Where(s => s.Key.IsInitial).Select(s => s.Value).LastOrDefault();
        }

        /// <summary>The value in force at the start of the range; false if a step in the range changes it.</summary>
        public static bool GetConstantValue(IMethod method, INumericProperty property, MethodTimeRange range, out double? value)
        {
            var steps = StepsOf(method, property).Where(s => s.Value.ValueExpression.ValueAsConstantDouble.HasValue).ToList();
            value = steps.Where(s => s.Key <= range.From).Select(s => s.Value.ValueExpression.ValueAsConstantDouble).LastOrDefault();
            double? start = value;
            return steps.Where(s => s.Key > range.From && s.Key <= range.To).All(s => s.Value.ValueExpression.ValueAsConstantDouble == start);
        }

        /// <summary>The value at the time, linear between the steps before and after it.</summary>
        public static double? GetLinearInterpolatedValueAt(IMethod method, INumericProperty property, MethodTime time, Ddk.DiscontinuityHandling discontinuityHandling)
        {
            var steps = StepsOf(method, property)
                .Where(s => s.Value.ValueExpression.ValueAsConstantDouble.HasValue)
                .Select(s => new KeyValuePair<MethodTime, double>(s.Key, s.Value.ValueExpression.ValueAsConstantDouble.Value))
                .ToList();
            var before = steps.Where(s => s.Key <= time).ToList();
            var after = steps.FirstOrDefault(s => s.Key > time);
            if (before.Count == 0)
                return null;
            var at = before.Where(s => s.Key == time).ToList();
            if (at.Count > 0)
                return discontinuityHandling == Ddk.DiscontinuityHandling.UseLeftValue ? at.First().Value : at.Last().Value;
            var last = before.Last();
            if (after.Equals(default(KeyValuePair<MethodTime, double>)) || last.Key.IsInitial)
                return last.Value;
            double t0 = last.Key.Minutes, t1 = after.Key.Minutes;
            return last.Value + (after.Value - last.Value) * (time.Minutes - t0) / (t1 - t0);
        }

        public static bool IsSolventCompositionIsocratic(IMethod method, ISolventPropertyCollection solvents, MethodTimeRange range)
        {
            double? value;
            return solvents.All(s => GetConstantValue(method, s.Property, range, out value));
        }

        public static StepTimeRangeInfo GetStepTimeRangeInfo(IMethod method, ISymbol symbol)
        {
            var times = GetSymbolSteps(method).Where(s => s.Value.Symbol == symbol).Select(s => s.Key).ToList();
            return new StepTimeRangeInfo(times.Any(t => t.IsInitial), times.Any(t => !t.IsInitial));
        }

        public static double? GetMaxValue(IMethod method, INumericProperty property)
        {
            var values = StepsOf(method, property).Select(s => s.Value.ValueExpression.ValueAsConstantDouble).Where(v => v.HasValue).ToList();
            return values.Count == 0 ? null : values.Max();
        }

        public static void RemoveAllPumpSteps(IMethod method, IPumpDescription pump, bool keepInitialSteps)
        {
            var symbols = new List<ISymbol> { pump.FlowProperty.Property };
            if (pump.CurveProperty != null)
                symbols.Add(pump.CurveProperty.Property);
            symbols.AddRange(pump.SolventProperties.Select(s => (ISymbol)s.Property));
            foreach (var step in GetSymbolSteps(method).Where(s => symbols.Contains(s.Value.Symbol) && !(keepInitialSteps && s.Key.IsInitial)).ToList())
                step.Value.Remove();
        }

        /// <summary>A channel with an acquisition-on command is activated when the method holds that command
        /// (as its channel editor shows it), a channel without one by its initial setting.</summary>
        public static bool IsChannelActivated(IMethod method, IChannelDescription channel)
        {
            if (channel.AcquisitionOnCommand != null)
                return GetSymbolSteps(method).Any(s => s.Value.Symbol == channel.AcquisitionOnCommand);
            return channel.InitialActivated;
        }
    }
}
