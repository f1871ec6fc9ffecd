using System;
using System.Collections.Generic;
using System.Linq;

namespace GcUtils.GcRampHelper
{
    /// <summary>
    /// One segment of a GC ramp (oven temperature, inlet pressure): from the previous value at
    /// Rate per minute to TargetValue, then held for HoldTime minutes. The first segment has no
    /// rate: it is the initial value and its hold time.
    /// </summary>
    public class RampStep
    {
        /// <summary>When the segment starts (minutes from the injection).</summary>
        public double StartTime { get; set; }
        public double Rate { get; set; }
        public double TargetValue { get; set; }
        public double HoldTime { get; set; }

        /// <summary>True for a segment without a rate (the value is just held).</summary>
        public bool IsConstant
        {
            get { return Rate == 0.0; }
        }
    }

    /// <summary>A ramp: its segments in time order.</summary>
    public class Ramp
    {
        public Ramp()
        {
            RampSteps = new List<RampStep>();
        }

        public List<RampStep> RampSteps { get; private set; }

        /// <summary>True when the ramp holds one value (one segment without a rate, or none).</summary>
        public bool IsRampConstant()
        {
            return RampSteps.Count == 0 || (RampSteps.Count == 1 && RampSteps[0].IsConstant);
        }

        /// <summary>
        /// Moves the ramp to start at time zero: the initial segment's hold time loses the part
        /// before zero (or gains the part after it) and every segment keeps its time after it.
        /// </summary>
        public void AdjustRampToStartAtTimeZero()
        {
            if (RampSteps.Count == 0)
            {
                return;
            }
            double start = RampSteps[0].StartTime;
            if (start == 0.0)
            {
                return;
            }
            RampSteps[0].HoldTime = Math.Max(0.0, RampSteps[0].HoldTime + start);
            foreach (RampStep step in RampSteps)
            {
                step.StartTime = Math.Max(0.0, step.StartTime - start);
            }
            RampSteps[0].StartTime = 0.0;
        }

        /// <summary>The total time of the ramp (ramp segments and holds).</summary>
        public double TotalTime
        {
            get
            {
                double total = 0.0;
                double previous = RampSteps.Count > 0 ? RampSteps[0].TargetValue : 0.0;
                foreach (RampStep step in RampSteps)
                {
                    if (!step.IsConstant)
                    {
                        total += Math.Abs(step.TargetValue - previous) / Math.Abs(step.Rate);
                    }
                    total += step.HoldTime;
                    previous = step.TargetValue;
                }
                return total;
            }
        }
    }

    /// <summary>
    /// The limits of a ramp the instrument accepts: number of ramps (after the initial segment),
    /// rates, hold (iso) times and total time, with their digits and steps.
    /// </summary>
    public struct RampAttributes
    {
        public short? MaxRampNo { get; set; }
        public float RateStep { get; set; }
        public float RateEpsilon { get; set; }
        public float RateRound { get; set; }
        public short RateDigits { get; set; }
        public float RateMaximum { get; set; }
        public float CoolingRateMax { get; set; }
        /// <summary>Factor from the ramp's rate unit to the unit the instrument takes.</summary>
        public double RateConversionFactor { get; set; }
        public float TotalTimeMax { get; set; }
        public short TotalTimeDigits { get; set; }
        public float TotalTimeEpsilon { get; set; }
        public float TotalTimeRound { get; set; }
        public float TotalTimeStep { get; set; }
        public float IsoTimeMax { get; set; }
        public short IsoTimeDigits { get; set; }
        public float IsoTimeEpsilon { get; set; }
        public float IsoTimeRound { get; set; }
        public float IsoTimeStep { get; set; }
        /// <summary>The name of an alternative property set the ramp may be given in (empty: none).</summary>
        public string Alternative { get; set; }
    }
}
