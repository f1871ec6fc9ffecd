/*
 * Estimates the highest data collection rate (DCR) a detector can keep while its grating cycles
 * between up to four enabled wavelengths, and holds the device snapshots used to decide when that
 * estimate must be repeated. CalculateMaxDCR turns each wavelength into a grating position and
 * prices each move with an interpolated step-time table. It then takes the longer of that grating
 * cycle and a shutter switch time chosen from wavelength bands, and returns the reciprocal in Hz.
 * GetProposedDCRFromCalculatedDCR snaps a rate onto a discrete legal value. TrackedProperties and
 * TrackedScanProperties keep lamp, rate, wavelength, channel and scan values read from the device
 * so later values can be compared with them. ControllerCheckMaxDcr keeps per-batch flags that gate
 * when the check runs and how often audit messages are written, and ResetForBatch clears them.
 */
using System;
using System.Collections.Generic;

using Mivotor.FluidicsAnalyzer.Common;
using System.Diagnostics;

namespace Brimerel.Vanquish.VWD
{
    //-----------------------------------------------------------------------------
    public class DcrCalculation
    {
        /// <summary>
        /// get discrete DCR closest to the calculated value.
        /// Used to have the "maximum safe DCR" suggested in the GUI, received e.g. from the VWD3400RS.
        /// </summary>
        internal static double GetProposedDCRFromCalculatedDCR(double calculatedDCR, ModelSelectorModelType typeModel)
        {
            // Read the associated array with discrete allowed DCR values. Chose 125 Hz array for PDA, and 250 Hz array for MWD.
            double[] values;
            // The model type alone picks the array; every model other than MultiChannelDetector
            // uses DcrsLegal125.
            if (typeModel == ModelSelectorModelType.MultiChannelDetector)
            {
                values = VwdConstants.DcrsLegal250;
            }
            else
            {
                values = VwdConstants.DcrsLegal125;
            }

            // traverse through the array and keep the last value not higher than the calculated DCR.
            // Use this value as the proposed DCR.
            double proposedDcr = values[0];
            // Every entry is visited with no early exit, so the result is the last qualifying
            // entry in array order; with an ascending array that is the largest legal rate not
            // above calculatedDCR. An input below every entry leaves the initial values[0], so the
            // array must hold at least one value.
            foreach (double d in values)
            {
                if (calculatedDCR >= d)
                {
                    proposedDcr = d;
                }
            }

            return proposedDcr;
        }

        /// <summary>
        /// Move-time lookup ordered by ascending MicroSteps (1 to 300) with ascending times;
        /// DetermineEstimatedTimeForPositionChange relies on that order and on 300 being the last
        /// row. Times are divided by 1000 before being summed into a millisecond cycle, so they are
        /// in thousandths of a millisecond. The field is public and its rows are mutable, so
        /// changing one changes every later estimate.
        /// </summary>
        public static GratingTableRecord[] s_GratingTableRecords =
        {
            new GratingTableRecord(   1,   100 ),
            new GratingTableRecord(  10, 10900 ),
            new GratingTableRecord(  20, 20000 ),
            new GratingTableRecord(  30, 26000 ),
            new GratingTableRecord(  40, 30000 ),
            new GratingTableRecord(  50, 32600 ),
            new GratingTableRecord(  60, 34600 ),
            new GratingTableRecord(  70, 36200 ),
            new GratingTableRecord(  80, 37600 ),
            new GratingTableRecord(  90, 38700 ),
            new GratingTableRecord( 100, 39800 ),
            new GratingTableRecord( 110, 40800 ),
            new GratingTableRecord( 120, 41700 ),
            new GratingTableRecord( 140, 43600 ),
            new GratingTableRecord( 160, 45500 ),
            new GratingTableRecord( 200, 49200 ),
            new GratingTableRecord( 300, 58600 ),
        };

        /// <summary>
        /// One row of the move-time table: a grating distance in microsteps and the estimated time
        /// to travel it.
        /// </summary>
        public class GratingTableRecord
        {
            /// <summary>
            /// Leaves both values at 0.
            /// </summary>
            public GratingTableRecord()
            { 
            }
            /// <summary>
            /// Argument order is microsteps first, then time, matching the columns of the table
            /// literal above.
            /// </summary>
            public GratingTableRecord(int microSteps, int timeEstimation)
            {
                TimeEstimation = timeEstimation;
                MicroSteps = microSteps;
            }

            public int TimeEstimation
            {
                get;
                set;
            }
            public int MicroSteps
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Estimates the time to move the grating by a distance in microsteps. Up to 300 it finds
        /// the last table row not beyond the distance and, unless that row matches exactly,
        /// interpolates linearly toward the next row; beyond 300 it uses a straight-line formula.
        /// Callers in this class pass distances already rounded to whole microsteps.
        /// </summary>
        private static double DetermineEstimatedTimeForPositionChange(double positionDifferenceInMicroSteps)
        {
            double timeEstimation;

            // Distances of 300 or less stay within the table; exactly 300 lands on the last row
            // and needs no following row.
            if (positionDifferenceInMicroSteps <= 300)
            {
                // index stays 0 when the distance is below the first row, so the first two rows
                // are used. For a distance of 0, Math.Abs makes the offset 1, giving 100 + 1 / 9 *
                // 10800 = 1300.
                int index = 0;

                // The scan relies on ascending MicroSteps: it stops at the first row beyond the
                // distance, leaving index on the row just below it. Example: 15 stops at the row
                // for 20, leaving index 1 (the row for 10).
                for (int n = 0; n < s_GratingTableRecords.Length; n++)
                {
                    if (s_GratingTableRecords[n].MicroSteps <= positionDifferenceInMicroSteps)
                    {
                        index = n;
                    }
                    else
                    {
                        break;
                    }
                }

                GratingTableRecord rec = s_GratingTableRecords[index];
                timeEstimation = s_GratingTableRecords[index].TimeEstimation;

                // Exact matches take the row time directly; otherwise index + 1 exists, because
                // any distance up to 300 that is not on a row lies before the last row.
                if (rec.MicroSteps != positionDifferenceInMicroSteps)
                {
                    double n_low = s_GratingTableRecords[index].MicroSteps;
                    double n_high = s_GratingTableRecords[index + 1].MicroSteps;

                    double t_low = s_GratingTableRecords[index].TimeEstimation;
                    // t_high holds the time span between the two neighbouring rows, not an upper
                    // time value.
                    double t_high = Math.Abs(s_GratingTableRecords[index + 1].TimeEstimation - t_low);
                    double diff_n = Math.Abs(n_high - n_low);
                    // Worked example for 15: n_low 10, n_high 20, t_low 10900, span 9100, so
                    // diff_t = 5 / 10 * 9100 = 4550 and the estimate is 15450.
                    double diff_t = Math.Abs(positionDifferenceInMicroSteps - n_low) / diff_n * t_high;
                    timeEstimation = t_low + diff_t;
                }
            }
            else
            {
                // Beyond the table the time grows by 188 per microstep from a base of 122900; e.g.
                // 310 gives 122900 + 188 * 10 = 124780.
                timeEstimation = 122900 + 188 * (positionDifferenceInMicroSteps - 300);
            }

            return timeEstimation;
        }

        //-----------------------------------------------------------------------------
        internal class EntryWavelength
        {
            /// <summary>
            /// The three flags mark which channel kinds use this wavelength; IsEnabled is true when
            /// any one is set, and GetNumberOfActiveWavelengths and CalculateMaxDCR count or select
            /// rows through it.
            /// </summary>
            internal bool EnabledChannelUvVis;
            internal bool EnabledChannelRef;
            internal bool EnabledChannelMeas;
            /// <summary>
            /// Null means no wavelength is set; CalculateMaxDCR skips such rows even when enabled,
            /// and ControllerCheckMaxDcr warns about enabled rows with no value.
            /// </summary>
            internal double? Value;

            /// <summary>
            /// int.MinValue marks TimeLastChange as not set.
            /// </summary>
            private static int InvalidValue => int.MinValue;
            internal int TimeLastChange;

            /// <summary>
            /// A new row starts with all channel flags off and TimeLastChange at the marker, so it
            /// is not counted as active until a flag is set.
            /// </summary>
            public EntryWavelength(double? value = null)
            {
                Value = value;
                EnabledChannelUvVis = false;
                EnabledChannelRef = false;
                EnabledChannelMeas = false;
                ResetTimeLastChange();
            }

            internal bool IsEnabled => EnabledChannelUvVis || EnabledChannelRef || EnabledChannelMeas;

            /// <summary>
            /// Puts TimeLastChange back to the int.MinValue marker.
            /// </summary>
            internal void ResetTimeLastChange()
            {
                TimeLastChange = InvalidValue;
            }
        }

        //-----------------------------------------------------------------------------
        public class MaxDcrCalculationSettings
        {
            /// <summary>
            /// Defaults apply until a caller overrides them: grid 1800, transmission ratio 4.2,
            /// rate limit 125. The constructor assigns the first two again with the same values, so
            /// a changed default has to be changed in both places.
            /// </summary>
            private double m_GratingConstant_Grid = 1800;
            private double m_CGratingConstant_TransmissionRatio = 4.2;
            private double m_DcrLimit = 125;

            public MaxDcrCalculationSettings()
            {
                m_GratingConstant_Grid = 1800;
                m_CGratingConstant_TransmissionRatio = 4.2;
            }

            /// <summary>
            /// Divides 1.8793852416E6 to form g in CalculateMaxDCR, so it must be non-zero.
            /// </summary>
            internal double GratingConstantGrid
            {
                get { return m_GratingConstant_Grid; }
                set { m_GratingConstant_Grid = value; }
            }

            /// <summary>
            /// Multiplies 3200 in the denominator of the microstep angle w in CalculateMaxDCR.
            /// </summary>
            internal double GratingConstantTransmissionRatio
            {
                get { return m_CGratingConstant_TransmissionRatio; }
                set { m_CGratingConstant_TransmissionRatio = value; }
            }

            /// <summary>
            /// Returned unchanged by CalculateMaxDCR when at most one wavelength row is enabled.
            /// </summary>
            internal double DcrLimit
            {
                get { return m_DcrLimit; }
                set { m_DcrLimit = value; }
            }
        }

        /// <summary>
        /// Outcome of CalculateMaxDCR: success, a wavelength outside the model's range, or no
        /// usable wavelength left after filtering.
        /// </summary>
        internal enum CalculationResultEnum
        {
            Success,
            Failed_CheckWavelengthRange,
            Failed_CheckWavelengthCount0
        }

        /// <summary>
        /// Must be within the same range.
        /// </summary>
        private enum WavelengthRangeType
        {
            /// <summary>
            /// GetWavelengthRangeType assigns UV below 360, SO1 from 360 up to below 580, and SO2
            /// from 580 upward.
            /// </summary>
            UV,
            SO1,
            SO2
        }

        /// <summary>
        /// Result of CalculateMaxDCR; value holds the rate in Hz on success and is null on either
        /// failure.
        /// </summary>
        internal struct CalculationResult
        {
            internal CalculationResultEnum code;
            internal double? value;
            /// <summary>
            /// On a range failure this holds the offending wavelength as text; it is empty on the
            /// count failure and null on success.
            /// </summary>
            internal string errorMsg;
        }

        /// <summary>
        /// Steps, in order: return DcrLimit when at most one row is enabled; collect and sort the
        /// enabled wavelengths that have values; reject any outside 190 to the model's maximum;
        /// reject an empty list; then estimate grating and shutter cycle times and return 1000
        /// divided by the longer one. numberOfUvChannels must not exceed the table's row count,
        /// because rows are indexed directly.
        /// </summary>
        internal static CalculationResult CalculateMaxDCR(
            ModelSelectorModelType modelSelectorModelType,
            int numberOfUvChannels, 
            MaxDcrCalculationSettings maxDcrCalculationSettings,
            List<EntryWavelength> tableWavelengths)
        {
            // Only the DualChannelDetector is limited to 750; every other model type allows up to
            // 900. The lower bound is 190 for all.
            double wavelengthMaximum = modelSelectorModelType == ModelSelectorModelType.DualChannelDetector ? 750 : 900;
            CalculationResult result;
            result.errorMsg = null;
            // Starts as success with the configured limit; only the early return for at most one
            // active row keeps this value.
            result.value = maxDcrCalculationSettings.DcrLimit;
            result.code = CalculationResultEnum.Success;

            // g scales a wavelength into the asin argument and w is the angle of one microstep.
            // With the defaults g is about 1044.1 and w is 2π / 13440, about 0.0004675, so p =
            // asin(λ / g) / w is the grating position in microsteps.
            double g = 1.8793852416E6 / maxDcrCalculationSettings.GratingConstantGrid;
            double WavelengthTransmissionRatio = maxDcrCalculationSettings.GratingConstantTransmissionRatio;
            double w = Math.PI * 2.0 / (3200 * WavelengthTransmissionRatio);

            // Counts enabled rows across the whole table, with or without a value, so a second
            // enabled row lacking a wavelength still leads on to the full check.
            if (GetNumberOfActiveWavelengths(tableWavelengths) <= 1)
                return result;

            List<double> listWavelengths = new List<double>();
            // Only the first numberOfUvChannels rows are read; rows beyond that are ignored here
            // even when enabled.
            for (int n = 0; n < numberOfUvChannels; n++)
            {
                if (tableWavelengths[n].Value != null && tableWavelengths[n].IsEnabled)
                    listWavelengths.Add((double)tableWavelengths[n].Value);
            }

            // Sorting puts the lowest and highest wavelengths first and last for the shutter step
            // and fixes the order of the move cycles below.
            listWavelengths.Sort();
            Trace.WriteLine("CheckMaxDCR() ------------ Sorted Wavelengths ");
            foreach (double wavelength in listWavelengths)
            {
                Trace.WriteLine("\t Wavelength: " + wavelength);
                // Bounds are inclusive, so 190 and the maximum pass. Because the list is sorted,
                // the wavelength reported is the smallest one below 190 or, if none, the smallest
                // one above the maximum.
                if (wavelength < 190 || wavelength > wavelengthMaximum)
                {
                    result.value = null;
                    result.code = CalculationResultEnum.Failed_CheckWavelengthRange;
                    result.errorMsg = wavelength.ToString();
                    return result;
                }
            }


            // Still reachable after the count check passed, when the enabled rows have no value or
            // lie beyond numberOfUvChannels.
            if (listWavelengths.Count == 0)
            {
                result.value = null;
                result.code = CalculationResultEnum.Failed_CheckWavelengthCount0;
                result.errorMsg = "";
                return result;
            }

            // The shutter time depends only on the bands of the lowest and highest wavelengths.
            double timeShutter = GetShutterSwitchTimeForWavelengthChangeInMs(
                listWavelengths[0],
                listWavelengths[listWavelengths.Count - 1]);

            // Stays 0 when the list holds one wavelength or more than four, which leaves the
            // shutter time to decide the cycle.
            double timeGrating = 0;

            Trace.WriteLine("CheckMaxDCR() ------------ listWavelengths.Count = " + listWavelengths.Count);
            // With two wavelengths the grating moves there and back, so the single move time
            // counts twice.
            if (listWavelengths.Count == 2)
            {
                double p_1 = Math.Asin(listWavelengths[0] / g) / w;
                double p_2 = Math.Asin(listWavelengths[1] / g) / w;
                double positionDifference_1_2 = Math.Abs(p_1 - p_2);
                // Distances are rounded to whole microsteps, halves away from zero, before the
                // table lookup, so lookups always use integer distances.
                positionDifference_1_2 = Math.Round(positionDifference_1_2, 0, MidpointRounding.AwayFromZero);
                double timeEstimation_12 = DetermineEstimatedTimeForPositionChange(positionDifference_1_2);
                // Converts the table time to whole milliseconds. Example: a 15-microstep move
                // gives 15450, rounded to 15 ms, so timeGrating = 2 * 15 + 160 = 190 ms.
                timeEstimation_12 = Math.Round(timeEstimation_12 / 1000, 0, MidpointRounding.AwayFromZero);

                // from excel calculation :
                timeGrating = 2 * timeEstimation_12 + 160;

                Trace.WriteLine("CheckMaxDCR() ------------ p_1                    = " + p_1);
                Trace.WriteLine("CheckMaxDCR() ------------ p_2                    = " + p_2);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_1_2 = " + positionDifference_1_2);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_12       = " + timeEstimation_12);
            }
            else if (listWavelengths.Count == 3)
            {
                double p_1 = Math.Asin(listWavelengths[0] / g) / w;
                double p_2 = Math.Asin(listWavelengths[1] / g) / w;
                double p_3 = Math.Asin(listWavelengths[2] / g) / w;

                // Three wavelengths form the cycle 1 → 2 → 3 → 1 over the sorted list, and each
                // leg is rounded and timed like the two-wavelength case. The fixed addend grows by
                // 80 per move: 160 for two moves, 240 for three, 320 for four.
                double positionDifference_1_2 = Math.Abs(p_1 - p_2);
                double positionDifference_2_3 = Math.Abs(p_2 - p_3);
                double positionDifference_3_1 = Math.Abs(p_3 - p_1);
                positionDifference_1_2 = Math.Round(positionDifference_1_2, 0, MidpointRounding.AwayFromZero);
                positionDifference_2_3 = Math.Round(positionDifference_2_3, 0, MidpointRounding.AwayFromZero);
                positionDifference_3_1 = Math.Round(positionDifference_3_1, 0, MidpointRounding.AwayFromZero);

                double timeEstimated_12 = DetermineEstimatedTimeForPositionChange(positionDifference_1_2);
                double timeEstimated_23 = DetermineEstimatedTimeForPositionChange(positionDifference_2_3);
                double timeEstimated_31 = DetermineEstimatedTimeForPositionChange(positionDifference_3_1);

                timeEstimated_12 = Math.Round(timeEstimated_12 / 1000, 0, MidpointRounding.AwayFromZero);
                timeEstimated_23 = Math.Round(timeEstimated_23 / 1000, 0, MidpointRounding.AwayFromZero);
                timeEstimated_31 = Math.Round(timeEstimated_31 / 1000, 0, MidpointRounding.AwayFromZero);

                // from excel calculation :
                timeGrating = timeEstimated_12 + timeEstimated_23 + timeEstimated_31 + 240;

                Trace.WriteLine("CheckMaxDCR() ------------ p_1                    = " + p_1);
                Trace.WriteLine("CheckMaxDCR() ------------ p_2                    = " + p_2);
                Trace.WriteLine("CheckMaxDCR() ------------ p_3                    = " + p_3);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_1_2 = " + positionDifference_1_2);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_12       = " + timeEstimated_12);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_2_3 = " + positionDifference_2_3);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_23       = " + timeEstimated_23);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_3_1 = " + positionDifference_3_1);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_31       = " + timeEstimated_31);
            }
            else if (listWavelengths.Count == 4)
            {
                // determine position for all wavelengths
                double p_1 = Math.Asin(listWavelengths[0] / g) / w;
                double p_2 = Math.Asin(listWavelengths[1] / g) / w;
                double p_3 = Math.Asin(listWavelengths[2] / g) / w;
                double p_4 = Math.Asin(listWavelengths[3] / g) / w;

                // determine position differences for all wavelengths
                double positionDifference_1_2 = Math.Abs(p_1 - p_2);
                // The four-wavelength cycle visits the sorted list as 1 → 2 → 4 → 3 → 1, not in
                // plain order; changing the legs changes the estimate.
                double positionDifference_2_4 = Math.Abs(p_2 - p_4);
                double positionDifference_4_3 = Math.Abs(p_4 - p_3);
                double positionDifference_3_1 = Math.Abs(p_3 - p_1);
                positionDifference_1_2 = Math.Round(positionDifference_1_2, 0, MidpointRounding.AwayFromZero);
                positionDifference_2_4 = Math.Round(positionDifference_2_4, 0, MidpointRounding.AwayFromZero);
                positionDifference_4_3 = Math.Round(positionDifference_4_3, 0, MidpointRounding.AwayFromZero);
                positionDifference_3_1 = Math.Round(positionDifference_3_1, 0, MidpointRounding.AwayFromZero);

                double timeEstimated_12 = DetermineEstimatedTimeForPositionChange(positionDifference_1_2);
                double timeEstimated_24 = DetermineEstimatedTimeForPositionChange(positionDifference_2_4);
                double timeEstimated_43 = DetermineEstimatedTimeForPositionChange(positionDifference_4_3);
                double timeEstimated_31 = DetermineEstimatedTimeForPositionChange(positionDifference_3_1);

                timeEstimated_12 = Math.Round(timeEstimated_12 / 1000, 0, MidpointRounding.AwayFromZero);
                timeEstimated_24 = Math.Round(timeEstimated_24 / 1000, 0, MidpointRounding.AwayFromZero);
                timeEstimated_43 = Math.Round(timeEstimated_43 / 1000, 0, MidpointRounding.AwayFromZero);
                timeEstimated_31 = Math.Round(timeEstimated_31 / 1000, 0, MidpointRounding.AwayFromZero);

                // from excel calculation :
                timeGrating = timeEstimated_12 + timeEstimated_24 + timeEstimated_43 + timeEstimated_31 + 320;

                Trace.WriteLine("CheckMaxDCR() ------------ p_1 = " + p_1);
                Trace.WriteLine("CheckMaxDCR() ------------ p_2 = " + p_2);
                Trace.WriteLine("CheckMaxDCR() ------------ p_3 = " + p_3);
                Trace.WriteLine("CheckMaxDCR() ------------ p_4 = " + p_4);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_1_2 = " + positionDifference_1_2);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_12       = " + timeEstimated_12);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_2_4 = " + positionDifference_2_4);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_24       = " + timeEstimated_24);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_4_3 = " + positionDifference_4_3);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_43       = " + timeEstimated_43);
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_3_1 = " + positionDifference_3_1);
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_31       = " + timeEstimated_31);
            }

            Trace.WriteLine("CheckMaxDCR() ------------ timeCycleGratingInMs       = " + timeGrating);
            Trace.WriteLine("CheckMaxDCR() ------------ timeCycleShutterInMs       = " + timeShutter);
            // The slower of the grating cycle and the shutter switch sets the cycle time; e.g. a
            // 190 ms grating cycle against a 135 ms shutter switch gives 190 ms.
            double timeCycleInMs = timeGrating > timeShutter ? timeGrating : timeShutter;
            Trace.WriteLine("CheckMaxDCR() ------------ timeCycleInMs = " + timeCycleInMs);

            Trace.WriteLine("CheckMaxDCR() ------------ 1/timeCycle*1000 -  MaxDCR(inHz) " + (1 / timeCycleInMs * 1000));

            result.code = CalculationResultEnum.Success;
            // Converts the cycle time in ms to a rate in Hz: 190 ms gives 1000 / 190, about 5.26
            // Hz. The rate is not snapped to a legal value here; GetProposedDCRFromCalculatedDCR
            // can map it onto one.
            result.value = (1 / timeCycleInMs) * 1000;
            return result;
        }

        /// <summary>
        /// Looks up the bands of both wavelengths and picks a fixed time in ms; same band gives 0.
        /// Each pair is tested both ways round, so argument order does not matter.
        /// </summary>
        private static double GetShutterSwitchTimeForWavelengthChangeInMs(double wavelength1, double wavelength2)
        {
            double timeShutter = 0;
            WavelengthRangeType type_1_0 = GetWavelengthRangeType(wavelength1);
            WavelengthRangeType type_2 = GetWavelengthRangeType(wavelength2);

            if (type_1_0 == type_2)
            {
                timeShutter = 0;
            }
            else if ((IsWavelengthRangeUV(wavelength1) && IsWavelengthRangeSO1(wavelength2)) ||
                (IsWavelengthRangeUV(wavelength2) && IsWavelengthRangeSO1(wavelength1)))
            {
                // Neighbouring bands UV and SO1, e.g. 254 and 400, take 85 ms.
                timeShutter = 85;
            }
            else if ((IsWavelengthRangeSO1(wavelength1) && IsWavelengthRangeSO2(wavelength2)) ||
                (IsWavelengthRangeSO1(wavelength2) && IsWavelengthRangeSO2(wavelength1)))
            {
                // Neighbouring bands SO1 and SO2 take 115 ms.
                timeShutter = 115;
            }
            else if ((IsWavelengthRangeUV(wavelength1) && IsWavelengthRangeSO2(wavelength2)) ||
                (IsWavelengthRangeUV(wavelength2) && IsWavelengthRangeSO2(wavelength1)))
            {
                // UV and SO2, e.g. 254 and 600, span the middle band and take 135 ms. With three
                // bands, every pair of differing bands reaches one of these three branches.
                timeShutter = 135;
            }

            return timeShutter;
        }

        //-----------------------------------------------------------------------------
        private static bool IsWavelengthRangeUV(double wavelength)
        {
            // Each of the three band helpers compares against one result of
            // GetWavelengthRangeType, so the band limits are defined only there.
            if (GetWavelengthRangeType(wavelength) == WavelengthRangeType.UV)
                return true;

            return false;
        }

        //-----------------------------------------------------------------------------
        private static bool IsWavelengthRangeSO1(double wavelength)
        {
            if (WavelengthRangeType.SO1 == GetWavelengthRangeType(wavelength))
                return true;

            return false;
        }

        //-----------------------------------------------------------------------------
        private static bool IsWavelengthRangeSO2(double wavelength)
        {
            if (WavelengthRangeType.SO2 == GetWavelengthRangeType(wavelength))
                return true;

            return false;
        }

        //-----------------------------------------------------------------------------
        private static WavelengthRangeType GetWavelengthRangeType(double wavelength)
        {
            // SO1 is the fallback, and only the two checks below move a wavelength out of it:
            // 359.9 is UV, 360 is SO1, 580 is SO2. Values outside 190 to 900 still get a band
            // here.
            WavelengthRangeType type = WavelengthRangeType.SO1;

            if (wavelength < 360)
                type = WavelengthRangeType.UV;
            else if (wavelength >= 580)
                type = WavelengthRangeType.SO2;

            return type;
        }

        //-----------------------------------------------------------------------------
        private static int GetNumberOfActiveWavelengths(List<EntryWavelength> tableWavelengths)
        {
            // Counts rows with any channel flag set and ignores whether a wavelength value is
            // present.
            int count = 0;
            foreach (EntryWavelength ew in tableWavelengths)
            {
                if (ew.IsEnabled)
                    count++;
            }

            return count;
        }

    }

    /// <summary>
    /// Properties that need to be tracked, to detect if sth changed.
    /// </summary>
    internal class TrackedProperties
    {
        /// <summary>
        /// A latch: the lamp setters turn it on the first time either lamp is set to On and never
        /// turn it off. Only the AnyLampWasEverOn setter or a new instance clears it.
        /// </summary>
        private bool m_AnyLampWasEverOn = false;
        private int? m_UvLampState = null;
        private int? m_VisLampState = null;
        private double? m_Dcr = null;
        private double? m_ResponseTime = null;
        private double? m_PeakWidth = null;
        private Mivotor.Torrerix.Symbols.IPropertyAssignmentStep m_WavelengthSwitch = null;
        /// <summary>
        /// Both constructors give this a fresh instance with every flag off; the device-reading
        /// constructor of ActiveChannelsClass is not used here.
        /// </summary>
        internal ActiveChannelsClass ActiveChannels;

        //-----------------------------------------------------------------------------
        internal Mivotor.Torrerix.Symbols.IPropertyAssignmentStep WavelengthSwitch
        {
            get { return m_WavelengthSwitch; }
            set { m_WavelengthSwitch = value; }
        }
        //-----------------------------------------------------------------------------
        internal double? PeakWidth
        {
            get { return m_PeakWidth; }
            set { m_PeakWidth = value; }
        }
        //-----------------------------------------------------------------------------
        internal double? ResponseTime
        {
            get { return m_ResponseTime; }
            set { m_ResponseTime = value; }
        }
        //-----------------------------------------------------------------------------
        internal double? Dcr
        {
            get { return m_Dcr; }
            set { m_Dcr = value; }
        }
        //-----------------------------------------------------------------------------
        internal int? UvLampState
        {
            get { return m_UvLampState; }
            set
            {
                m_UvLampState = value;
                // The test runs only while the latch is still off, so later states, including Off,
                // do not clear it.
                if (!m_AnyLampWasEverOn)
                {
                    // A null state compares unequal to On and leaves the latch unchanged.
                    if (m_UvLampState == (int)OnOffState.On)
                        m_AnyLampWasEverOn = true;
                }
            }
        }
        //-----------------------------------------------------------------------------
        internal int? VisLampState
        {
            get { return m_VisLampState; }
            set
            {
                m_VisLampState = value;
                if (!m_AnyLampWasEverOn)
                {
                    if (m_VisLampState == (int)OnOffState.On)
                        m_AnyLampWasEverOn = true;
                }
            }
        }
        //-----------------------------------------------------------------------------
        internal bool AnyLampWasEverOn
        {
            get => m_AnyLampWasEverOn;
            set => m_AnyLampWasEverOn = value;
        }
        //-----------------------------------------------------------------------------
        internal List<DcrCalculation.EntryWavelength> WavelengthsTable = new List<DcrCalculation.EntryWavelength>
        { 
            new DcrCalculation.EntryWavelength(),
            new DcrCalculation.EntryWavelength(),
            new DcrCalculation.EntryWavelength(),
            new DcrCalculation.EntryWavelength() 
        };

        //-----------------------------------------------------------------------------
        internal TrackedProperties() //for reset
        {
            // The reset constructor leaves all tracked values null, the lamp latch off and every
            // channel flag off.
            ActiveChannels = new TrackedProperties.ActiveChannelsClass();
        }

        //-----------------------------------------------------------------------------
        internal TrackedProperties(
            bool useCurrentSymbolTreeValues,
            MainDevice mainDevice)
        {
            ActiveChannels = new TrackedProperties.ActiveChannelsClass();
            // With the flag off this constructor gives the same state as the reset constructor.
            if (useCurrentSymbolTreeValues)
            {
                ResponseTime = mainDevice.ResponseTimeS;
                // Lamp states go through the setters, so reading a lamp that is On here also sets
                // the latch.
                InitializeLampProperties(useCurrentSymbolTreeValues, mainDevice);

                Dcr = mainDevice.PropertyDcr.Property.Value;
                // Copies only wavelength values into the four-row table, so NumberOfUvChannels
                // must not exceed four. Channel flags in the rows stay off, and rows whose channel
                // is null keep a null value.
                for (int n = 0; n < mainDevice.NumberOfUvChannels; n++)
                {
                    Brimerel.Vanquish.VWD.Channels.SignalChannel signalChannel = mainDevice.Channel(n);
                    if (signalChannel != null)
                    {
                        WavelengthsTable[n].Value = signalChannel.Wavelength;
                    }
                }
            }
        }

        //-----------------------------------------------------------------------------
        internal void InitializeLampProperties(bool useCurrentSymbolTreeValues, MainDevice mainDevice)
        {
            // With the flag off nothing is read and the lamp values stay as they were.
            if (useCurrentSymbolTreeValues)
            {
                UvLampState = mainDevice.UVLamp.Property.Value;
                VisLampState = mainDevice.VisLamp.Property.Value;
            }
        }

        //-----------------------------------------------------------------------------
        internal class ActiveChannelsClass
        {
            /// <summary>
            /// Per-kind flags for channels that exist and are acquiring. The sizes are 4 UV/Vis, 4
            /// reference, 4 measurement, 5 temperature and 11 service, and the device constructor
            /// queries exactly that many indices of each kind.
            /// </summary>
            internal bool[] EnabledChannelUvVis;
            internal bool[] EnabledChannelRef;
            internal bool[] EnabledChannelMeas;
            internal bool[] EnabledChannelTemp;
            internal bool[] EnabledChannelService;

            //--------------------------
            public ActiveChannelsClass()
            {
                // The parameterless constructor leaves every flag false.
                EnabledChannelUvVis = new bool[4];
                EnabledChannelRef = new bool[4];
                EnabledChannelMeas = new bool[4];
                EnabledChannelTemp = new bool[5];
                EnabledChannelService = new bool[11];
            }
            //--------------------------
            public ActiveChannelsClass(MainDevice mainDevice)
            {
                EnabledChannelUvVis = new bool[4];
                EnabledChannelRef = new bool[4];
                EnabledChannelMeas = new bool[4];
                EnabledChannelTemp = new bool[5];
                EnabledChannelService = new bool[11];

                // Each loop uses foreach only to step through the slots; the element b is not
                // read, and index addresses both the array slot and the device channel. A missing
                // channel or one that is not acquiring leaves its slot false.
                int index = 0;
                foreach (bool b in EnabledChannelUvVis)
                {
                    EnabledChannelUvVis[index] = false;
                    if (mainDevice.Channel(index) != null && mainDevice.Channel(index).isAcqRunning())
                    {
                        EnabledChannelUvVis[index] = true;
                    }
                    index++;
                }

                index = 0;
                foreach (bool b in EnabledChannelRef)
                {
                    EnabledChannelRef[index] = false;
                    if (mainDevice.ReferenceChannel(index) != null && mainDevice.ReferenceChannel(index).IsAcqRunning())
                    {
                        EnabledChannelRef[index] = true;
                    }
                    index++;
                }

                index = 0;
                foreach (bool b in EnabledChannelMeas)
                {
                    EnabledChannelMeas[index] = false;
                    if (mainDevice.MeasurementChannel(index) != null && mainDevice.MeasurementChannel(index).IsAcqRunning())
                    {
                        EnabledChannelMeas[index] = true;
                    }
                    index++;
                }

                index = 0;
                foreach (bool b in EnabledChannelTemp)
                {
                    EnabledChannelTemp[index] = false;
                    if (mainDevice.TemperatureChannel(index) != null && mainDevice.TemperatureChannel(index).IsAcqRunning())
                    {
                        EnabledChannelTemp[index] = true;
                    }
                    index++;
                }

                index = 0;
                foreach (bool b in EnabledChannelService)
                {
                    EnabledChannelService[index] = false;
                    if (mainDevice.ServiceChannel(index) != null && mainDevice.ServiceChannel(index).isAcqRunning())
                    {
                        EnabledChannelService[index] = true;
                    }
                    index++;
                }
            }

            //--------------------------
            internal bool IsAnyChannelEnabled()
            {
                // Returns true as soon as any slot of any kind is set, and false only when all 28
                // slots are off.
                foreach (bool b in EnabledChannelUvVis)
                {
                    if (b)
                        return true;
                }
                foreach (bool b in EnabledChannelRef)
                {
                    if (b)
                        return true;
                }
                foreach (bool b in EnabledChannelMeas)
                {
                    if (b)
                        return true;
                }
                foreach (bool b in EnabledChannelTemp)
                {
                    if (b)
                        return true;
                }
                foreach (bool b in EnabledChannelService)
                {
                    if (b)
                        return true;
                }

                return false;
            }
        }
    }

    /// <summary>
    /// Scan properties that need to be tracked, to detect if sth changed.
    /// </summary>
    internal class TrackedScanProperties
    {
        /// <summary>
        /// Baseline values describe the scan in force at the baseline scan; Recent values hold the
        /// latest settings, kept side by side for comparison.
        /// </summary>
        private int? m_ScanStartAtScanBaseline = null;
        private int? m_ScanEndAtScanBaseline = null;
        private int? m_ScanSpeedAtScanBaseline = null;
        private int? m_ScanStartRecent = null;
        private int? m_ScanEndRecent = null;
        private int? m_ScanSpeedRecent = null;

        //-----------------------------------------------------------------------------
        internal int? ScanStartAtScanBaseline
        {
            get { return m_ScanStartAtScanBaseline; }
            set { m_ScanStartAtScanBaseline = value; }
        }
        //-----------------------------------------------------------------------------
        internal int? ScanStartRecent
        {
            get { return m_ScanStartRecent; }
            set { m_ScanStartRecent = value; }
        }
        //-----------------------------------------------------------------------------
        internal int? ScanEndRecent
        {
            get { return m_ScanEndRecent; }
            set { m_ScanEndRecent = value; }
        }
        //-----------------------------------------------------------------------------
        internal int? ScanSpeedRecent
        {
            get { return m_ScanSpeedRecent; }
            set { m_ScanSpeedRecent = value; }
        }
        //-----------------------------------------------------------------------------
        internal int? ScanSpeedAtScanBaseline
        {
            get { return m_ScanSpeedAtScanBaseline; }
            set { m_ScanSpeedAtScanBaseline = value; }
        }
        //-----------------------------------------------------------------------------
        internal int? ScanEndAtScanBaseline
        {
            get { return m_ScanEndAtScanBaseline; }
            set { m_ScanEndAtScanBaseline = value; }
        }
        //-----------------------------------------------------------------------------
        internal TrackedScanProperties() //for reset
        {
        }

        //-----------------------------------------------------------------------------
        internal TrackedScanProperties(
            MainDevice mainDevice,
            Mivotor.Torrerix.Symbols.ISpectrumWriter spectrumWriter,
            Modules.ModuleScan moduleScan,
            bool baselineScanAvailable,
            bool useCurrentValues = false)
        {
            // With useCurrentValues false all six values stay null, as with the reset constructor.
            if (useCurrentValues)
            {
                // Both sets start from the scan module's current start, end and speed.
                ScanStartAtScanBaseline = moduleScan.ScanStartWavelength.Property.Value;
                ScanEndAtScanBaseline = moduleScan.ScanEndWavelength.Property.Value;
                ScanSpeedAtScanBaseline = moduleScan.ScanSpeed.Property.Value;
                ScanStartRecent = moduleScan.ScanStartWavelength.Property.Value;
                ScanEndRecent = moduleScan.ScanEndWavelength.Property.Value;
                ScanSpeedRecent = moduleScan.ScanSpeed.Property.Value;

                // When a baseline scan exists, the baseline set is replaced by the stored
                // spectrum's wavelength range divided by 10 and by the scan module's speed mode.
                if (baselineScanAvailable)
                {
                    ScanStartAtScanBaseline = Convert.ToInt32(spectrumWriter.WavelengthMinimum / 10);
                    ScanEndAtScanBaseline = Convert.ToInt32(spectrumWriter.WavelengthMaximum / 10);
                    ScanSpeedAtScanBaseline = (int?)mainDevice.ModuleScan.ScanSpeedModus;
                }

                // If any of the six values is still null, a warning goes to the audit trail; the
                // instance is still created with those nulls.
                if (!(ScanStartAtScanBaseline != null &&
                      ScanEndAtScanBaseline != null &&
                      ScanSpeedAtScanBaseline != null &&
                      ScanStartRecent != null &&
                      ScanEndRecent != null &&
                      ScanSpeedRecent != null))
                {
                    mainDevice.DDKMainDevice.AuditMessage(Mivotor.Torrerix.Symbols.AuditLevel.Warning, Properties.Resources.Err_Cannot_perform_ready_check);
                }
            }
        }
        //-----------------------------------------------------------------------------
        internal void Reset()
        {
            // Clears all six values, leaving the same state as the reset constructor.
            ScanStartAtScanBaseline = null;
            ScanEndAtScanBaseline = null;
            ScanStartRecent = null;
            ScanEndRecent = null;
            ScanSpeedRecent = null;
            ScanSpeedAtScanBaseline = null;
        }
    }
    //-----------------------------------------------------------------------------
    internal class ControllerCheckMaxDcr
    {
        /// <summary>
        /// Set by callers; the check runs only when both FoundFirstAcqOn and
        /// FoundChangedParamInfluencingMaxDcr are true.
        /// </summary>
        internal bool FoundFirstAcqOn;
        internal bool FoundChangedParamInfluencingMaxDcr;
        /// <summary>
        /// Limits the warning about a missing wavelength or DCR to once until ResetForBatch.
        /// </summary>
        internal bool IssuedWarnCannotCalculateMaxDcrOnce;
        /// <summary>
        /// Set after a max DCR error is reported; ResetForBatch clears it.
        /// </summary>
        internal bool IssuedErrorMaxDcrOnce;

        private readonly MainDevice m_MainDevice;

        //-----------------------------------------------------------------------------
        internal ControllerCheckMaxDcr(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }
        //-----------------------------------------------------------------------------
        internal void CheckMaxDcrIfPropertiesChangedAndAnyAcqOn(
            TrackedProperties trackedProperties,
            string errorMessageTail,
            Mivotor.Torrerix.Symbols.IRunContext runContext)
        {
            // Conditions:
            // 1.) Called for the 1. acq on
            // 2.) Any change affecting MaxDcr occured ()
            if (FoundFirstAcqOn && FoundChangedParamInfluencingMaxDcr)
            {
                // The change flag is cleared first, so each recorded change leads to one check; a
                // caller must set it again before the next check.
                FoundChangedParamInfluencingMaxDcr = false;
                // Warning if there are enabled channels without a wavelength, or the DCR is not set.
                for (int i = 0; i < m_MainDevice.NumberOfUvChannels; i++)
                {
                    // Warns when an enabled row has no wavelength or the tracked DCR is null. With
                    // no UV channels the loop body never runs, so a null DCR draws no warning
                    // either.
                    if ((trackedProperties.WavelengthsTable[i].Value == null &&
                        trackedProperties.WavelengthsTable[i].IsEnabled) ||
                        trackedProperties.Dcr == null)
                    {
                        if (IssuedWarnCannotCalculateMaxDcrOnce == false)
                        {
                            m_MainDevice.DDKMainDevice.AuditMessage(Mivotor.Torrerix.Symbols.AuditLevel.Warning,
                                Properties.Resources.Err_Cannot_perform_preexec_check_max_DCR_Calculation + errorMessageTail);
                            IssuedWarnCannotCalculateMaxDcrOnce = true;
                            // The loop exits only after issuing the warning; once the flag is set,
                            // later passes do nothing. The calculation below runs either way.
                            break;
                        }
                    }
                }

                DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings = m_MainDevice.GenerateMaxDcrCalculationSettings();

                double? proposedDcr = m_MainDevice.CheckForProposedDataRate(
                    (ModelSelectorModelType)m_MainDevice.ModelTypeProperty.Property.Value,
                    runContext,
                    trackedProperties.WavelengthsTable,
                    trackedProperties.Dcr,
                    maxDcrCalculationSettings);

                // A comparison of nullable doubles is false when either side is null, so a missing
                // proposal or DCR reports no error.
                if (proposedDcr < trackedProperties.Dcr)
                {
                    m_MainDevice.AuditTrailErrorMaxDcr(trackedProperties.Dcr, proposedDcr, trackedProperties.WavelengthsTable, errorMessageTail);
                    // The flag does not hold back later errors in this method; each qualifying
                    // check reports again.
                    IssuedErrorMaxDcrOnce = true;
                }
            }
        }

        //-----------------------------------------------------------------------------
        internal void ResetForBatch()
        {
            // FoundChangedParamInfluencingMaxDcr is not cleared, so a change recorded before the
            // reset is still checked once the next first acquisition is found.
            FoundFirstAcqOn = false;
            IssuedErrorMaxDcrOnce = false;
            IssuedWarnCannotCalculateMaxDcrOnce = false;
        }
    }
}
