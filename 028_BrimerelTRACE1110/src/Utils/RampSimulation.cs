using System;
using System.Collections.Generic;
using Brimerel.TRACE1110.Communication;

namespace Brimerel.TRACE1110.Utils
{
    /// <summary>
    /// Ramp Hardware Firmware simulation. Refer to CM100035 for a detailed description of ramp handling
    /// in Firmware.
    /// </summary>
    internal class RampSimulation
    {
        /// <summary>The command to set a ramp value.</summary>
        internal FirmwareCommand SetValue { get; set; }

        /// <summary>The command to set a ramp time.</summary>
        internal FirmwareCommand SetTime { get; set; }

        /// <summary>The command to set a ramp rate.</summary>
        internal FirmwareCommand SetRate { get; set; }

        /// <summary>The command to get the acutal ramp value.</summary>
        internal FirmwareCommand GetActual { get; set; }

        /// <summary>The Ramp command identifier from the ramp info attribute.</summary>
        internal byte Identifier { get; set; }

        /// <summary>The multiplier to change the rate value.</summary>
        internal int RateMultiplier { get; set; }

        /// <summary>
        /// Index 0 holds firmware ramp 1. The constructor seeds it, so the list is never empty.
        /// </summary>
        private readonly List<RampStep> m_RampSteps = new List<RampStep>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initialValue">The initial value of the ramp.</param>
        public RampSimulation(int initialValue)
        {
            // A multiplier of 1 uses the received rate unchanged.
            RateMultiplier = 1;
            // Step 1 starts with the initial value and has no ramp of its own, only a hold time.
            m_RampSteps.Add(new RampSimulation.RampStep() { Value = initialValue });
        }

        /// <summary>
        /// Process a command and update the internal ramp structure.
        /// </summary>
        /// <param name="command">The command code.</param>
        /// <param name="inputValues">The input arguments for the command.</param>
        /// <param name="outputValues">List that will be updated with the outcome.</param>
        public void ProcessCommandRequest(byte command, List<int> inputValues, List<int> outputValues, TimeSpan retentionTime)
        {
            if (command == GetActual.CommandCode)
            {
                // GetActual reads no inputs and writes into an existing slot, so outputValues must
                // already hold at least one element.
                outputValues[0] = CalculateActual(retentionTime);
                return;
            }

            // Every set command carries the 1-based ramp number first and the parameter second.
            int rampNo = inputValues[0];
            int paramVal = inputValues[1];

            // This runs before the command code is matched, so any non-GetActual code creates the
            // step, even one that matches nothing below.
            RampStep rampStep = GetCreateRampStep(rampNo);

            if (command == SetValue.CommandCode)
            {
                rampStep.Value = paramVal;
                return;
            }

            if (command == SetTime.CommandCode)
            {
                // The hold time arrives in whole seconds.
                rampStep.Time = TimeSpan.FromSeconds(paramVal);
                return;
            }

            if (command == SetRate.CommandCode)
            {
                // The rate is in value units per minute. Example: 250 sent with RateMultiplier 10
                // gives 25.0.
                rampStep.Rate = (double)paramVal / RateMultiplier;
                return;
            }
        }

        /// <summary>
        /// Create the ramp step indicated by identifier if it does not exist. Fill previous values
        /// accordingly. The given row parameter is 1 based, since Firmware starts at 1.
        /// </summary>
        /// <param name="rampNo">The ramp index.</param>
        /// <returns>The ramp with given index.</returns>
        private RampStep GetCreateRampStep(int rampNo)
        {
            // Fill ramps if we don't have it yet.
            for (int i = m_RampSteps.Count; i < rampNo; ++i)
            {
                // Gap steps default to value 0, rate 0 and time 0.
                m_RampSteps.Add(new RampStep());
            }

            // Now fill the rates accordingly.
            if (rampNo == 1)
            {
                // Step 1 has no predecessor. Using its own value gives a zero change, and the rate
                // of 1.0 keeps the division in the ramp time finite.
                m_RampSteps[0].PreviousRate = 1.0;
                m_RampSteps[0].PreviousValue = m_RampSteps[0].Value;
            }

            if (rampNo >= 2)
            {
                // Step n ramps from step n-1's value at step n-1's rate. The rate set on a step
                // therefore drives the ramp into the next step. These fields are refreshed on
                // every lookup, so later edits to earlier steps are picked up.
                m_RampSteps[rampNo - 1].PreviousRate = m_RampSteps[rampNo - 2].Rate;
                m_RampSteps[rampNo - 1].PreviousValue = m_RampSteps[rampNo - 2].Value;
            }

            return m_RampSteps[rampNo - 1];
        }

        /// <summary>
        /// Calculate the actual ramp value based on the given retention time and the setup of the ramps.
        /// </summary>
        /// <param name="retentionTime">The retention time.</param>
        /// <returns>The calculate ramp value.</returns>
        private int CalculateActual(TimeSpan retentionTime)
        {
            int actual;
            TimeSpan stepStartTime = TimeSpan.FromSeconds(0);

            // Time zero always falls in step 1, so this fallback is step 1's value.
            RampStep stepForRetentionTime = GetRampStepForTime(TimeSpan.FromSeconds(0), out stepStartTime);
            actual = stepForRetentionTime.Value;

            // When no step is found, the result stays at step 1's value.
            stepForRetentionTime = GetRampStepForTime(retentionTime, out stepStartTime);
            if (stepForRetentionTime != null)
            {
                // Example: from 50 to 200 at 10 per minute takes 15 minutes.
                TimeSpan timeForChange = TimeSpan.FromMinutes(
                    Math.Abs(Math.Abs(stepForRetentionTime.Value - stepForRetentionTime.PreviousValue) / stepForRetentionTime.PreviousRate));
                TimeSpan relativeRetentionTime = retentionTime - stepStartTime;
                // Within a step the ramp comes first and the hold follows. Example: 6 minutes into
                // the ramp above gives 50 + 10 * 6 = 110.
                if (relativeRetentionTime <= timeForChange)
                {
                    int sign = stepForRetentionTime.Value < stepForRetentionTime.PreviousValue ? -1 : 1;
                    // The int cast truncates toward zero.
                    actual = (int)(stepForRetentionTime.PreviousValue + stepForRetentionTime.PreviousRate * relativeRetentionTime.TotalMinutes * sign);
                }
                else
                {
                    actual = stepForRetentionTime.Value;
                }
            }

            return actual;
        }

        /// <summary>
        /// Class that holds all the relevant information for one ramp step.
        /// </summary>
        private class RampStep
        {
            public double Rate { get; set; }

            public int Value { get; set; }

            public TimeSpan Time { get; set; }

            public double PreviousRate { get; set; }

            public int PreviousValue { get; set; }

            public RampStep() { Time = TimeSpan.FromSeconds(0); }
        }

        /// <summary>
        /// Find the ramp step that is executed for the given retention time.
        /// </summary>
        /// <param name="retentionTime">the retention time to check for.</param>
        /// <returns>the ramp step for the given retention time or null.</returns>
        private RampStep GetRampStepForTime(TimeSpan retentionTime, out TimeSpan stepStartTime)
        {
            TimeSpan timeForRamp = TimeSpan.FromSeconds(0);
            stepStartTime = TimeSpan.FromSeconds(0);

            // i never exceeds Count, so no steps are added here, but each step's previous rate and
            // value are refreshed.
            for (int i = 1; i <= m_RampSteps.Count; i++)
            {
                RampStep rampStep = GetCreateRampStep(i);
                // A step lasts its hold time plus the time needed to ramp from the previous value.
                TimeSpan timeForChange = TimeSpan.FromMinutes(Math.Abs(rampStep.Value - rampStep.PreviousValue) / rampStep.PreviousRate);
                TimeSpan totalRampTimeForRow = timeForRamp + rampStep.Time + timeForChange;
                // The bound is inclusive, so a time exactly at a step's end belongs to that step.
                if (retentionTime <= totalRampTimeForRow)
                {
                    stepStartTime = timeForRamp;
                    return rampStep;
                }
                else if (Math.Abs(rampStep.Rate) < 0.001)
                {
                    // A step with a rate below 0.001 has no ramp onward, so later steps are never
                    // reached and the result is null.
                    break;
                }

                timeForRamp = totalRampTimeForRow;
            }

            return null;
        }
    }
}
