/*
 * Collects numeric samples of a symbol-table value over a fixed time window. Once the window has
 * passed, it emits one aggregation record holding the statistics the template asks for. Each
 * GetSignatureData call first samples through HasTriggered according to the trigger mode. If the
 * window is over, it computes the statistics, serializes them to JSON and starts a new window with
 * an empty sample list.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;
using Brimerel.Torrerix.Adapt.Signature.Models;

namespace Brimerel.Torrerix.Adapt.Signature.Triggers
{
    internal class MySignatureData_AggregationValue : SignatureData_ValueBase
    {
        public override SignatureEnum.DiscriminatorDataType Type => SignatureEnum.DiscriminatorDataType.Aggregation;

        [JsonProperty("@value", NullValueHandling = NullValueHandling.Ignore)]
        internal string Value { get; set; }
    }

    internal class AggregationValueTrigger : SymbolTableItemTrigger
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        private readonly TimeSpan m_IntervalInMinutes;
        private readonly AgrregationValue m_AggregationValue;
        /// <summary>
        /// Start of the window now collecting samples; LastStartTime holds the start of the window
        /// most recently emitted.
        /// </summary>
        private DateTime CurrentStartTime { get; set; }
        internal DateTime LastStartTime { get; private set; }
        private readonly List<double> m_Values = new List<double>();

        internal AggregationValueTrigger(string trigger, string isAbout,  int intervalInMinutes, string unit, AgrregationValue aggregationValue)
            : base(trigger, isAbout, unit)
        {
            m_IntervalInMinutes = TimeSpan.FromMinutes(intervalInMinutes);
            m_AggregationValue = aggregationValue;
            CurrentStartTime = DateTime.Now;
            LastStartTime = CurrentStartTime;
        }

        public override IEnumerable<SignatureData_ValueBase> GetSignatureData(IValueProvider<string> valueProvider)
        {
            var aggregationValueDataCollection = new List<MySignatureData_AggregationValue>();
            // HasTriggered runs first, so a sample is taken on every call even when nothing is
            // emitted.
            if (!HasTriggered(valueProvider) || !m_Values.Any())
            {
                return null;
            }
            s_Log.Info($"condition '{Trigger}' for '{IsAbout}' triggered, Getting signature data");
            var aggregationValueData = new MySignatureData_AggregationValue();

            ComputeAggregationValueStats(out AgrregationValue aggregationValue, m_AggregationValue);
            aggregationValueData.Value = JsonConvert.SerializeObject(aggregationValue);


            // The emitted window's start becomes LastStartTime. Clearing the samples keeps values
            // from this window out of the next one's statistics.
            LastStartTime = CurrentStartTime;
            CurrentStartTime = DateTime.Now;
            m_Values.Clear();
            aggregationValueDataCollection.Add(aggregationValueData);
            return aggregationValueDataCollection;
        }

        private bool HasTriggered(IValueProvider<string> valueProvider)
        {
            // "always" adds every parsable value. "changed" adds a value only when the list is
            // empty or the value is not NearlyEqual to the last stored one. "running" adds
            // nothing. Any other trigger string is evaluated as an expression, and a value is
            // added only when that expression yields "1". Values that do not parse as
            // invariant-culture doubles are skipped.
            switch (Trigger)
            {
                case "always":
                    if (double.TryParse(IsAboutSymbolExpression.Eval(this, name => valueProvider.GetValue(name, Unit)), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out double value))
                    {
                        m_Values.Add(value);
                    }
                    break;
                case "changed":
                    if (double.TryParse(IsAboutSymbolExpression.Eval(this, name => valueProvider.GetValue(name, Unit)), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out double changedValue))
                    {
                        if (m_Values.Count == 0 || !SimpleExpressionEngine.Operator.NearlyEqual(changedValue, m_Values.Last(), double.Epsilon))
                        {
                            m_Values.Add(changedValue);
                        }
                    }
                    break;
                case "running":
                    break;
                default:
                    if (TriggerSymbolExpression.Eval(this, name => valueProvider.GetValue(name, Unit)) == "1" && double.TryParse(IsAboutSymbolExpression.Eval(this, name => valueProvider.GetValue(name, Unit)), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out double timerValue))
                    {
                        m_Values.Add(timerValue);
                    }
                    break;
            }

            // Fires only when strictly more than the interval has passed since the window start
            // and at least one sample exists. With a 5-minute interval, a call 4 minutes in
            // returns false and keeps collecting.
            return DateTime.Now - CurrentStartTime > m_IntervalInMinutes && m_Values.Count > 0;
        }

        /// <summary>
        /// compute the aggregation value stats like mean, mode, variance.
        /// </summary>
        /// <param name="aggregationValue"></param>
        /// <param name="signatureData"></param>
        private void ComputeAggregationValueStats(out AgrregationValue aggregationValue, AgrregationValue signatureData)
        {
            // Only statistics whose property is non-null in the template are set on the new
            // result; the others are not assigned here.
            aggregationValue = new AgrregationValue();
            if (signatureData is null)
            {
                s_Log.Error("ComputeAggregationValueStats() signatureData is null.");
                return;
            }
            s_Log.Info("Computing aggregation statistics for the observation signature");
            int count = m_Values.Count;
            if (signatureData.Count != null)
            {
                aggregationValue.Count = count;
            }
            if (signatureData.Min != null)
            {
                aggregationValue.Min = m_Values.Min();
            }
            if (signatureData.Max != null)
            {
                aggregationValue.Max = m_Values.Max();
            }
            double mean = m_Values.Average();
            if (signatureData.Mean != null)
            {
                aggregationValue.Mean = mean;
            }
            if (count == 0)
            {
                return;
            }

            // Sample variance divides by count - 1. For samples 2, 4 and 6 the mean is 4 and the
            // squared deviations sum to 8, so variance is 4 and standard deviation 2. With a
            // single sample the divisor is zero, which is why both are set only when count > 1.
            double var = m_Values.Sum(value => Math.Pow(value - mean, 2)) / (count - 1);
            if (signatureData.Variance != null && count > 1)
            {
                aggregationValue.Variance = var;
            }
            if (signatureData.StandardDeviation != null && count > 1)
            {
                aggregationValue.StandardDeviation = Math.Sqrt(var);
            }
            if (signatureData.Mode != null)
            {
                Dictionary<double, int> modeDictionary = new Dictionary<double, int>();
                var mode = 0;
                foreach (var value in m_Values)
                {
                    if (modeDictionary.ContainsKey(value))
                    {
                        modeDictionary[value] = modeDictionary[value] + 1;
                    }
                    else
                    {
                        modeDictionary[value] = 1;
                    }
                    // Mode changes only when a value's running count strictly exceeds the best so
                    // far, so ties go to the value that reached that count first. For 3, 5, 5, 3
                    // the result is 5, because 3 reaching two later does not beat it.
                    if (modeDictionary[value] <= mode) { continue; }
                    mode = modeDictionary[value];
                    aggregationValue.Mode = value;
                }
            }
        }
    }
}
