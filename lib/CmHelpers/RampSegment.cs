using System;
using Mivotor.Torrerix.Symbols;

namespace CmHelpers
{
    /// <summary>
    /// One step of a property in a method: from StartValue at StartTime to EndValue after Duration
    /// minutes (linear). A segment without duration holds its value.
    /// </summary>
    public class RampSegment
    {
        /// <summary>The property's current value, held from the given time.</summary>
        public RampSegment(IProperty property, RetentionTime startTime)
            : this(CurrentValue(property), 0.0, property, startTime)
        {
        }

        /// <summary>The property's current value, held for the duration.</summary>
        public RampSegment(double duration, IProperty property, RetentionTime startTime)
            : this(CurrentValue(property), duration, property, startTime)
        {
        }

        /// <summary>A value held for the duration.</summary>
        public RampSegment(double value, double duration, IProperty property, RetentionTime startTime)
        {
            StartValue = value;
            EndValue = value;
            Duration = duration;
            Property = property;
            StartTime = startTime ?? new RetentionTime(0);
        }

        /// <summary>What a method step writes: a value (constant) or a ramp.</summary>
        public RampSegment(SetPropertyEventArgs args)
        {
            Property = args.Property;
            StartTime = args.RetentionTime;
            SetDoubleRampEventArgs ramp = args as SetDoubleRampEventArgs;
            SetDoublePropertyEventArgs value = args as SetDoublePropertyEventArgs;
            if (ramp != null)
            {
                StartValue = ramp.StartValue ?? CurrentValue(args.Property);
                EndValue = ramp.EndValue ?? StartValue;
                Duration = ramp.Duration.Minutes;
            }
            else
            {
                StartValue = value != null && value.NewValue.HasValue ? value.NewValue.Value : CurrentValue(args.Property);
                EndValue = StartValue;
                Duration = 0.0;
            }
        }

        public IProperty Property { get; }
        public RetentionTime StartTime { get; }
        public double StartValue { get; }
        public double EndValue { get; }
        /// <summary>Minutes.</summary>
        public double Duration { get; }

        public bool IsConstant { get { return StartValue == EndValue; } }
        public bool IsZeroRamp { get { return Duration <= 0.0; } }

        public double EndMinutes { get { return StartTime.Minutes + Duration; } }

        /// <summary>True while the ramp runs at the time.</summary>
        public bool IsActiveRampAt(RetentionTime time)
        {
            return time != null && !IsZeroRamp && time.Minutes >= StartTime.Minutes && time.Minutes < EndMinutes;
        }

        /// <summary>The value at the time (start value before, end value after the ramp).</summary>
        public double ValueAt(RetentionTime time)
        {
            return ValueAtMinutes(time == null ? StartTime.Minutes : time.Minutes);
        }

        public double ValueAtMinutes(double minutes)
        {
            if (IsZeroRamp || minutes <= StartTime.Minutes)
            {
                return minutes < StartTime.Minutes ? StartValue : (IsZeroRamp ? EndValue : StartValue);
            }
            if (minutes >= EndMinutes)
            {
                return EndValue;
            }
            return StartValue + (EndValue - StartValue) * (minutes - StartTime.Minutes) / Duration;
        }

        static double CurrentValue(IProperty property)
        {
            IDoubleProperty d = property as IDoubleProperty;
            IIntProperty i = property as IIntProperty;
            return d != null ? d.Value ?? 0.0 : i != null ? i.Value ?? 0 : 0.0;
        }
    }

    /// <summary>What preflight learns of one flow unit's method.</summary>
    public class FlowHandlerPreflightData
    {
        public RampSegment m_flowRamp;
        public RampSegment[] m_gradientRamps;
        public RetentionTime retTimeThisTimestep;
        public int noOfRamps;
        public bool m_bIsDiagnosticsRun;
        public bool bCurveSetInThisPGM;
        public bool bCurveSetInThisTimestamp;
        public bool bTimestampWithoutCurveSetting;
        public int? nCurveSetAtThisTimeStep;
        public bool bAtLeastOneSolventSetAtThisTimeStep;
        public bool AtLeastOneSolventSet;

        public FlowHandlerPreflightData(int numberOfComponents)
        {
            m_gradientRamps = new RampSegment[Math.Max(numberOfComponents, 1)];
        }

        /// <summary>%A at the time: what the ramps of B, C and D leave; null without any ramp.</summary>
        public double? PercentAAt(RetentionTime time)
        {
            double sum = 0.0;
            bool any = false;
            for (int i = 1; i < m_gradientRamps.Length; i++)
            {
                if (m_gradientRamps[i] != null)
                {
                    sum += m_gradientRamps[i].ValueAt(time);
                    any = true;
                }
            }
            return any ? 100.0 - sum : (double?)null;
        }
    }

    /// <summary>
    /// The pump's data in a run context (IRunContext.CustomData): preflight data per flow unit
    /// (0-based) and each flow handler's own data (by its 1-based flow index).
    /// </summary>
    public class FlowHandlerRunContext
    {
        readonly FlowHandlerPreflightData[] m_preflightData;
        readonly object[] m_customData = new object[3];

        public FlowHandlerRunContext(int numberOfComponents)
        {
            m_preflightData = new[] { new FlowHandlerPreflightData(numberOfComponents) };
        }

        public FlowHandlerRunContext(int numberOfComponents1, int numberOfComponents2)
        {
            m_preflightData = new[] { new FlowHandlerPreflightData(numberOfComponents1), new FlowHandlerPreflightData(numberOfComponents2) };
        }

        public FlowHandlerPreflightData FlowHandlerPreflightData(int flowIndex)
        {
            return flowIndex >= 0 && flowIndex < m_preflightData.Length ? m_preflightData[flowIndex] : null;
        }

        public object CustomData(int flowIndex)
        {
            return flowIndex >= 0 && flowIndex < m_customData.Length ? m_customData[flowIndex] : null;
        }

        public void SetCustomData(int flowIndex, object data)
        {
            if (flowIndex >= 0 && flowIndex < m_customData.Length)
            {
                m_customData[flowIndex] = data;
            }
        }
    }

    /// <summary>The eluent a batch needs per component (ml) and the rate after it (ml/min).</summary>
    public class ConsumptionCalculationArgs : EventArgs
    {
        public ConsumptionCalculationArgs(double[] eluentConsumptionInBatch, double[] consumptionRateAfterBatch)
        {
            EluentConsumptionInBatch = eluentConsumptionInBatch;
            ConsumptionRateAfterBatch = consumptionRateAfterBatch;
        }

        public double[] EluentConsumptionInBatch { get; }
        public double[] ConsumptionRateAfterBatch { get; }

        /// <summary>All the batch needs (what goes to waste).</summary>
        public double TotalFlowInBatch
        {
            get
            {
                double sum = 0.0;
                foreach (double value in EluentConsumptionInBatch ?? new double[0])
                {
                    sum += value;
                }
                return sum;
            }
        }
    }

    public delegate void BatchPreflightEluentConsumptionUpdate(object sender, ConsumptionCalculationArgs args);
}
