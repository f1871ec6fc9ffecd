using System;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    /// <summary>
    /// Checks of the wavelength, PMT, filter wheel and scan settings against the limits of the
    /// detector. Each check returns false when the settings break a limit and then puts the
    /// message on the constraint error of the field at fault; a check that passes clears the
    /// errors of its fields. A value that is not set passes.
    /// </summary>
    internal static class ConditionChecker
    {
        /// <summary>
        /// Smallest emission wavelength (nm) of the flow cell with filter wheel.
        /// </summary>
        internal const double EmWavelengthMinimum = 350;
        /// <summary>
        /// Emission must be above excitation by at least this (nm) to keep the scattered light out.
        /// </summary>
        internal const double MinimumExEmDifference = 20;
        /// <summary>
        /// Emission must be above the filter wheel's wavelength by at least this (nm); with the
        /// 340 nm filter this asks for 430 nm or more.
        /// </summary>
        internal const double MinimumFilterWheelDifference = 90;
        /// <summary>
        /// Largest wavelength (nm) PMT1 detects; above it PMT2 is needed.
        /// </summary>
        internal const double Pmt1MaximumWavelength = 650;
        /// <summary>
        /// PMT value of PMT2; the values below it (standard, PMT1) use PMT1, the values above it
        /// (both) use PMT2 as well.
        /// </summary>
        internal const double Pmt2 = 2;
        internal const double MinimumScanRange = 20;
        internal const double MaximumScanOffset = 5;
        /// <summary>
        /// Fewest scans over the acquisition: a full scan, and a single wavelength or sum scan.
        /// </summary>
        internal const int MinimumScans = 10;
        internal const int MinimumScansSingle = 2;
        /// <summary>
        /// Most scans a method may hold, per ScanSpeed index (UltraFast, Fast, Medium, Slow), with
        /// the warning for each.
        /// </summary>
        private static readonly int[] s_MaximumScans = { 378, 378, 942, 1511 };

        /// <summary>
        /// With the filter wheel (flow cell with emission filter wheel) the emission wavelength must
        /// be 350 nm or more.
        /// </summary>
        internal static bool CheckEmWavelengthMinimum(INumericSymbolValue em, bool filterWheelAvailable)
        {
            if (!filterWheelAvailable || !HasValue(em))
            {
                return true;
            }
            if (em.Value.Value < EmWavelengthMinimum)
            {
                return Fail(Resources.ErrEmWaveLengthMinimum, em);
            }
            Reset(em);
            return true;
        }

        /// <summary>
        /// Emission must be more than 20 nm above excitation. The emission field is marked; with
        /// showErrorsForFields the excitation field as well, and the message gives the numbers.
        /// </summary>
        internal static bool CheckDifferenceExEmWavelength(INumericSymbolValue ex, INumericSymbolValue em, bool showErrorsForFields)
        {
            if (!HasValue(ex) || !HasValue(em))
            {
                return true;
            }
            double difference = em.Value.Value - ex.Value.Value;
            if (difference < MinimumExEmDifference)
            {
                if (showErrorsForFields)
                {
                    string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrDifferenceBetweenExAndEmTooSmallEx,
                        Format(em.Value.Value), Format(ex.Value.Value), Format(difference));
                    return Fail(message, em, ex);
                }
                return Fail(Resources.ErrDifferenceBetweenExAndEmTooSmall, em);
            }
            Reset(em, ex);
            return true;
        }

        /// <summary>
        /// PMT1 takes emission wavelengths up to 650 nm only.
        /// </summary>
        internal static bool CheckPmtLimitations(INumericSymbolValue em, INumericSymbolValue pmt)
        {
            if (!HasValue(em) || !HasValue(pmt))
            {
                return true;
            }
            if (pmt.Value.Value < Pmt2 && em.Value.Value > Pmt1MaximumWavelength)
            {
                return Fail(Resources.ErrWrongEmWavelengthForPMT1, em, pmt);
            }
            Reset(em, pmt);
            return true;
        }

        /// <summary>
        /// Emission must be 90 nm above the wavelength of the filter wheel position (its legal
        /// value's name, e.g. "340 nm"; a position without one, e.g. "Auto", holds no filter). The
        /// filter wheel field is marked; with showErrorsForFields the emission field as well.
        /// </summary>
        internal static bool CheckFilterWheelLimitations(INumericSymbolValue filterWheel, INumericSymbolValue em, bool showErrorsForFields)
        {
            if (!HasValue(filterWheel) || !HasValue(em))
            {
                return true;
            }
            double? filter = FilterWavelength(filterWheel.Symbol as INumericProperty, value => value == filterWheel.Value.Value);
            if (filter.HasValue && !FilterWheelFits(filter.Value, em.Value.Value))
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrDifferenceBetweenEmissionAndFilterWheelTooSmallEx,
                    Format(em.Value.Value), Format(filter.Value));
                return showErrorsForFields ? Fail(message, filterWheel, em) : Fail(message, filterWheel);
            }
            Reset(filterWheel, em);
            return true;
        }

        /// <summary>
        /// The start of a scan may not lie above its end, and a scan (not a single wavelength)
        /// covers 20 nm or more.
        /// </summary>
        internal static bool CheckScanRange(INumericSymbolValue start, INumericSymbolValue end)
        {
            if (!HasValue(start) || !HasValue(end))
            {
                return true;
            }
            double range = end.Value.Value - start.Value.Value;
            if (range < 0)
            {
                return Fail(Resources.ErrStartWlGreaterOrEqualEndWl, start);
            }
            if (range > 0 && range < MinimumScanRange)
            {
                return Fail(Resources.ErrScanRangeToSmall, end);
            }
            Reset(start, end);
            return true;
        }

        /// <summary>
        /// With PMT1 the wavelength may not lie above 650 nm; no PMT selected is an error.
        /// </summary>
        internal static bool CheckScanPmtLimitations(INumericSymbolValue wavelength, INumericSymbolValue pmt)
        {
            return CheckScanPmt(wavelength, HasValue(wavelength) ? wavelength.Value : null, pmt, Resources.ErrWrongEmWavelengthForPMT1);
        }

        /// <summary>
        /// Synchronous scan: with PMT1 the sum of wavelength and offset may not lie above 650 nm.
        /// </summary>
        internal static bool CheckScanPmtLimitations(INumericSymbolValue wavelength, INumericSymbolValue offset, INumericSymbolValue pmt)
        {
            double? sum = HasValue(wavelength) ? wavelength.Value + (HasValue(offset) ? offset.Value.Value : 0) : null;
            return CheckScanPmt(wavelength, sum, pmt, Resources.ErrWrongSumWavelengthForPMT1);
        }

        /// <summary>
        /// The filter wheel entry (the index of the ScanFilterWheel list) must stay 90 nm below the
        /// emission wavelength of the scan.
        /// </summary>
        internal static bool CheckScanFilterWheelLimitations(double? filterWheelIndex, INumericSymbolValue wavelength)
        {
            return CheckScanFilterWheel(filterWheelIndex, wavelength, null, Resources.ErrDifferenceBetweenEmissionAndFilterWheelTooSmall);
        }

        /// <summary>
        /// Synchronous scan: the filter wheel entry must stay 90 nm below wavelength plus offset.
        /// </summary>
        internal static bool CheckScanFilterWheelLimitations(double? filterWheelIndex, INumericSymbolValue wavelength, INumericSymbolValue offset)
        {
            return CheckScanFilterWheel(filterWheelIndex, wavelength, offset, Resources.ErrDifferenceBetweenSumAndFilterWheelTooSmall);
        }

        /// <summary>
        /// The synchronous scan offset lies between 0 and 5.
        /// </summary>
        internal static bool CheckScanOffset(INumericSymbolValue offset)
        {
            if (!HasValue(offset))
            {
                return true;
            }
            if (offset.Value.Value < 0 || offset.Value.Value > MaximumScanOffset)
            {
                return Fail(Resources.ErrScanOffsetValue, offset);
            }
            Reset(offset);
            return true;
        }

        /// <summary>
        /// Duration of one scan (ms) from start to end at the speed of the index, and the number
        /// of scans over the acquisition time (s). False, with the message, when no PMT is
        /// selected, the speed is unknown or the acquisition holds too few scans (10 for a full
        /// scan, 2 for a single wavelength or a synchronous scan with offset); true with a warning
        /// message when it holds more than the speed allows.
        /// </summary>
        internal static bool CheckScanDuration(INumericSymbolValue start, INumericSymbolValue offset, INumericSymbolValue end, INumericSymbolValue pmt,
            int speedIndex, ScanTimeCalculator.ScanModes mode, double acquisitionTime, out long duration, out string message)
        {
            duration = 0;
            message = string.Empty;
            if (pmt != null && !pmt.Value.HasValue)
            {
                message = Resources.Err_InvalidScanPmt;
                return false;
            }
            if (!HasValue(start) || !HasValue(end) || speedIndex < 0 || speedIndex >= s_MaximumScans.Length)
            {
                return false;
            }
            duration = ScanTimeCalculator.GetScanDuration(start.Value.Value, end.Value.Value, speedIndex, mode);
            if (acquisitionTime <= 0)
            {
                return true;
            }
            double scans = acquisitionTime * 1000.0 / duration;
            bool single = start.Value.Value == end.Value.Value || offset != null;
            if (scans < (single ? MinimumScansSingle : MinimumScans))
            {
                message = Resources.Err_MinNumberOfScans;
                return false;
            }
            if (scans > s_MaximumScans[speedIndex])
            {
                message = new[] { Resources.Warning_LimitNumberOfScansUltraFast, Resources.Warning_LimitNumberOfScansFast,
                    Resources.Warning_LimitNumberOfScansMedium, Resources.Warning_LimitNumberOfScansSlow }[speedIndex];
            }
            return true;
        }

        #region Helpers

        private static bool CheckScanPmt(INumericSymbolValue wavelength, double? checkedWavelength, INumericSymbolValue pmt, string message)
        {
            if (pmt == null || !checkedWavelength.HasValue)
            {
                return true;
            }
            if (!pmt.Value.HasValue)
            {
                return Fail(Resources.Err_InvalidScanPmt, pmt);
            }
            if (pmt.Value.Value < Pmt2 && checkedWavelength.Value > Pmt1MaximumWavelength)
            {
                return Fail(message, wavelength, pmt);
            }
            Reset(wavelength, pmt);
            return true;
        }

        private static bool CheckScanFilterWheel(double? filterWheelIndex, INumericSymbolValue wavelength, INumericSymbolValue offset, string message)
        {
            if (!filterWheelIndex.HasValue || !HasValue(wavelength))
            {
                return true;
            }
            // The list of filters belongs to the device that holds the scan wavelengths.
            INumericProperty filterWheel = wavelength.Symbol == null || wavelength.Symbol.Parent == null ? null
                : wavelength.Symbol.Parent.Child("ScanFilterWheel") as INumericProperty;
            int index = (int)filterWheelIndex.Value;
            if (filterWheel == null || index < 0 || index >= filterWheel.DataType.DiscreteValues.Count)
            {
                return true;
            }
            double position = filterWheel.DataType.DiscreteValues.ElementAt(index).Value;
            double? filter = FilterWavelength(filterWheel, value => value == position);
            double emission = wavelength.Value.Value + (HasValue(offset) ? offset.Value.Value : 0);
            if (filter.HasValue && !FilterWheelFits(filter.Value, emission))
            {
                return Fail(message, wavelength);
            }
            Reset(wavelength);
            return true;
        }

        private static bool FilterWheelFits(double filter, double emission)
        {
            return emission - filter >= MinimumFilterWheelDifference;
        }

        /// <summary>
        /// The wavelength in the name of the filter wheel position (the number the name starts
        /// with); null for a position without a filter.
        /// </summary>
        private static double? FilterWavelength(INumericProperty filterWheel, Func<double, bool> isPosition)
        {
            if (filterWheel == null)
            {
                return null;
            }
            for (int i = 0; i < filterWheel.DataType.DiscreteValues.Count; i++)
            {
                IDiscreteValue<double> position = filterWheel.DataType.DiscreteValues.ElementAt(i);
                double wavelength;
                if (isPosition(position.Value))
                {
                    string number = new string((position.Name ?? string.Empty).TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
                    return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out wavelength) ? wavelength : (double?)null;
                }
            }
            return null;
        }

        private static bool HasValue(INumericSymbolValue value)
        {
            return value != null && value.Value.HasValue;
        }

        private static bool Fail(string message, params INumericSymbolValue[] fields)
        {
            foreach (INumericSymbolValue field in fields)
            {
                var constraint = field as ISupportConstraintError;
                if (constraint != null)
                {
                    constraint.ConstraintError.SetError(message, ConstraintErrorSeverity.Error);
                }
            }
            return false;
        }

        private static void Reset(params INumericSymbolValue[] fields)
        {
            foreach (INumericSymbolValue field in fields)
            {
                var constraint = field as ISupportConstraintError;
                if (constraint != null && constraint.ConstraintError.HasError)
                {
                    constraint.ConstraintError.ResetError();
                }
            }
        }

        private static string Format(double value)
        {
            return value.ToString("0.#", CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
