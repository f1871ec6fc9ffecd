/*
 * Converts a peak width into a DCR and a response time by looking it up in one of three static
 * tables, chosen by the maximum of the DCR property's numeric range. The peak width is the only
 * per-instance state; it is set through culture-aware text binding. GetDcr and GetResponseTime
 * select the last row whose interval begin lies strictly below that width, then clamp the row's
 * values to each property's range. A reverse path turns an exact DCR/response-time pair back into
 * a peak width. Combo helpers list the distinct in-range table values in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    internal class DcrCalculator : IDcrCalculator
    {
        #region tables

        /// <summary>
        /// Each row holds (peak-width interval begin, response time, DCR), and rows ascend by
        /// interval begin; SelectRecord and GetPeakWidthFromDcrAndResponseTime rely on that order.
        /// Row 0 catches every width not above row 1's begin.
        /// </summary>
        private static DcrRecord[] s_200HzRecords = 
        {
            new DcrRecord(0.0, 0.0, 200.0),
            new DcrRecord(0.0005, 0.015, 200.0),
            new DcrRecord(0.001, 0.025, 200.0),
            new DcrRecord(0.002, 0.05, 100.0),
            new DcrRecord(0.005, 0.1, 50.0),
            new DcrRecord(0.01, 0.2, 25.0),
            new DcrRecord(0.02, 0.5, 10.0),
            new DcrRecord(0.05, 1.0, 5.0),
            new DcrRecord(0.1, 2.0, 5.0),
            new DcrRecord(0.2, 5.0, 2),
            new DcrRecord(0.5, 10.0, 1.0),
            new DcrRecord(1.0, 20.0, 1.0),
        };
        private static DcrRecord[] s_100HzRecords = 
        {
            new DcrRecord(0.0, 0.0, 100.0),
            new DcrRecord(0.001, 0.025, 100.0),
            new DcrRecord(0.002, 0.05, 100.0),
            new DcrRecord(0.005, 0.1, 50.0),
            new DcrRecord(0.01, 0.2, 25.0),
            new DcrRecord(0.02, 0.5, 10.0),
            new DcrRecord(0.05, 1.0, 5.0),
            new DcrRecord(0.1, 2.0, 5.0),
            new DcrRecord(0.2, 5.0, 2),
            new DcrRecord(0.5, 10.0, 1.0),
            new DcrRecord(1.0, 20.0, 1.0),
        };
        /// <summary>
        /// Used for any DCR range maximum other than exactly 200 or 100.
        /// </summary>
        private static DcrRecord[] s_20HzRecords =
        {
            new DcrRecord(0.0, 0.2, 20.0),
            new DcrRecord(0.02, 0.5, 10.0),
            new DcrRecord(0.05, 1.0, 5.0),
            new DcrRecord(0.1, 2.0, 5.0),
            new DcrRecord(0.2, 5.0, 2.0),
            new DcrRecord(0.5, 10.0, 1.0),
            new DcrRecord(1.0, 20.0, 1.0),
        };

        #endregion

        #region ctors and ctor data

        /// <summary>
        /// With the 200 table, 0.1 is not strictly above the 0.1 begin, so it selects row (0.05,
        /// 1.0, 5.0): response time 1.0 and DCR 5.0 before clamping.
        /// </summary>
        static double s_InitialPeakWidth = 0.1;
        /// <summary>
        /// Used only to build the range text; TryParsePeakWidth accepts any non-negative width.
        /// </summary>
        static double s_MinimumPeakWidth = 0.002;

        /// <summary>
        /// Both properties' value types must be ITypeNumeric, because TypeDcr and TypeResponseTime
        /// use "as" and yield null otherwise, which breaks table selection and clamping.
        /// </summary>
        public DcrCalculator(INumericProperty dcrProperty, INumericProperty responseTimeProperty)
        {
            m_PeakWidth = s_InitialPeakWidth;

            this.DcrProperty = dcrProperty;
            this.ResponseTimeProperty = responseTimeProperty;
        }

        #endregion

        #region public read-only properties

        public INumericProperty DcrProperty { get; private set; }
        public INumericProperty ResponseTimeProperty { get; private set; }

        public ITypeNumeric TypeDcr
        {
            get { return this.DcrProperty.ValueType as ITypeNumeric; }
        }

        public ITypeNumeric TypeResponseTime
        {
            get { return this.ResponseTimeProperty.ValueType as ITypeNumeric; }
        }
        #endregion

        #region binding values

        /// <summary>
        /// Reports a failure by returning the exception rather than throwing it, and returns null
        /// on success. The text must not be null because Trim is called on it. Parsing uses
        /// NumberStyles.Float with the current culture, so exponents like "1.5e-2" are accepted but
        /// group separators are not. A negative result is rejected, while 0.0 is a valid width.
        /// </summary>
        public static FormatException TryParsePeakWidth(string text, out double peakWidth)
        {
            // handle the case of a nonvalue (empty string) specifically
            if (text.Trim().Length == 0)
            {
                peakWidth = 0.0;
                return new FormatException(Properties.Resources.InvalidPeakWidthValue);
            }

            // then, if double.TryParse doesn't succeed or returns a negative value
            // 0.0 is a valid peak width value, so neg vals derived from anthing other
            // than a negation sign are treated as nonvalues
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture.NumberFormat, out peakWidth) == false
                || peakWidth < 0.0)
            {
                return new FormatException(Properties.Resources.InvalidPeakWidthValue);
            }

            return null;
        }

        /// <summary>
        /// Formats with three decimals in the current culture, e.g. "[0.002..min]" where the
        /// decimal separator is a point.
        /// </summary>
        public string PeakWidthRangeBindingValue
        {
            get
            {
                string minimumPeakWidth = s_MinimumPeakWidth.ToString("N3", NumberFormatInfo.CurrentInfo);
                return string.Format("[{0}..min]", minimumPeakWidth);
            }
        }

        public string PeakWidthBindingValue
        {
            get
            {
                // The shown text is rounded to three decimals, while the stored width keeps full
                // precision.
                return m_PeakWidth.ToString("N3", NumberFormatInfo.CurrentInfo);
            }
            // Invalid text throws the FormatException and leaves the stored width unchanged.
            set
            {
                double PeakWidth;
                Exception e = TryParsePeakWidth(value, out PeakWidth);
                if (e == null) 
                { 
                    m_PeakWidth = PeakWidth; 
                }
                else
                {
                    throw e; 
                }
            }
        }

        /// <summary>
        /// Formats the response time for the current width through the property's own type.
        /// </summary>
        public string GetResponseTimeBindingValue(FormatInfo formatInfo)
        {
            return this.TypeResponseTime.ToString(this.GetResponseTime(), formatInfo);
        }

        public string GetDcrBindingValue(FormatInfo formatInfo)
        {
            return this.TypeDcr.ToString(this.GetDcr(), formatInfo);
        }


        #endregion

        #region core calculations
        public double GetResponseTime()
        {
            return this.CalcResponseTime(m_PeakWidth);
        }

        public double GetDcr()
        {
            return this.CalcDcr(m_PeakWidth);
        }

        /// <summary>
        /// Finds the first row matching both values exactly and returns the next row's interval
        /// begin as N3 text. Because SelectRecord compares with a strict "&gt;", that width maps
        /// back to the same row. Example with the 200 table: DCR 5.0 and response time 1.0 match
        /// row 7, so the result is row 8's begin, "0.100", and SelectRecord(0.1) returns row 7. The
        /// last row gets 2.0, which lies above its 1.0 begin. The result is null for a null input
        /// or when no row matches.
        /// </summary>
        public string GetPeakWidthFromDcrAndResponseTime(double? dcr, double? responseTime)
        {
            int index = this.GetValidRecordFromDcrAndResponseTime(dcr, responseTime);
            if (index < 0) { return null; }

            double peakWidth;
            if (index == this.DcrRecords.Length - 1)
            {
                peakWidth = 2.0;
            }
            else
            {
                peakWidth = this.DcrRecords[index + 1].PeakWidthIntervalBegin;
            }

            return peakWidth.ToString("N3", NumberFormatInfo.CurrentInfo);
        }
        #endregion


        #region fill combox
        /// <summary>
        /// Re-evaluated on every access, so a change to the DCR range switches tables; the match
        /// uses exact double equality on the maximum.
        /// </summary>
        public DcrRecord[] DcrRecords
        {
            get
            {
                if (this.MaxDcr == 200.0)
                    return s_200HzRecords;
                else if (this.MaxDcr == 100.0)
                    return s_100HzRecords;
                else
                    return s_20HzRecords;
            }
        }

        /// <summary>
        /// Lets Distinct collapse rows sharing a DCR; Distinct keeps the first occurrence in table
        /// order.
        /// </summary>
        internal class DcrEquality : IEqualityComparer<DcrRecord>
        {
            #region IEqualityComparer<DcrRecord> Members

            public bool Equals(DcrRecord x, DcrRecord y)
            {
                return x.Dcr == y.Dcr;
            }

            public int GetHashCode(DcrRecord obj)
            {
                return obj.Dcr.GetHashCode();
            }
            #endregion
        }

        internal class ResponseTimeEquality : IEqualityComparer<DcrRecord>
        {
            #region IEqualityComparer<DcrRecord> Members

            public bool Equals(DcrRecord x, DcrRecord y)
            {
                return x.ResponseTime == y.ResponseTime;
            }

            public int GetHashCode(DcrRecord obj)
            {
                return obj.ResponseTime.GetHashCode();
            }

            #endregion
        }

        public void FillComboWithPreferredDcrValues(ComboBox combo)
        {
            if (combo == null) { throw new ArgumentNullException("combo"); }
            combo.Items.Clear();
            // Distinct DCRs appear in table order as 200, 100, 50, 25, 10, 5, 2, 1 for the 200
            // table. Out-of-range ones are dropped, and Reverse then lists them ascending, e.g. 1
            // through 200.
            foreach (DcrRecord record in this.DcrRecords.Distinct(new DcrEquality()).
                                                            Where(record => IsInRange(this.TypeDcr, record.Dcr)).
                                                            Reverse())
            {
                combo.Items.Add(this.TypeDcr.ToString(record.Dcr, NumericFormatInfo.DefaultFormat));
            }
        }

        public void FillComboWithPreferredResponseTimeValues(ComboBox combo)
        {
            if (combo == null) { throw new ArgumentNullException("combo"); }
            combo.Items.Clear();
            // Response times already ascend in table order, so no Reverse is needed here.
            foreach (DcrRecord record in this.DcrRecords.Distinct(new ResponseTimeEquality()).
                                                         Where(record => IsInRange(this.TypeResponseTime, record.ResponseTime)))
            {
                combo.Items.Add(this.TypeResponseTime.ToString(record.ResponseTime, NumericFormatInfo.DefaultFormat));
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Linear scan using exact double equality; the first match wins, and -1 means a null input
        /// or no match.
        /// </summary>
        int GetValidRecordFromDcrAndResponseTime(double? dcr, double? responseTime)
        {
            if (dcr == null || responseTime == null) { return -1; }
            for (int i = 0; i < this.DcrRecords.Length; ++i)
            {
                DcrRecord record = this.DcrRecords[i];
                if (record.Dcr == dcr.Value && record.ResponseTime == responseTime.Value)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A missing range counts as out of range here, so the combos stay empty, whereas
        /// LimitValue passes values through unchanged when there is no range.
        /// </summary>
        static bool IsInRange(ITypeNumeric type, double val)
        {
            if (type.Range == null) { return false; }
            return val >= type.Range.Minimum && val <= type.Range.Maximum;
        }

        double MaxDcr { get { return this.TypeDcr.Range.Maximum; } }

        /// <summary>
        /// Scans from the last row down to row 1 and returns the first row whose begin is strictly
        /// below the width; zero, negative and boundary widths that satisfy no row fall to row 0.
        /// With the 20 table, 0.3 gives (0.2, 5.0, 2.0), while 0.02 gives row 0, which is response
        /// time 0.2 and DCR 20.
        /// </summary>
        DcrRecord SelectRecord(double peakWidth)
        {
            for (int i = this.DcrRecords.Length - 1; i > 0; --i)
            {
                if (peakWidth > this.DcrRecords[i].PeakWidthIntervalBegin)
                {
                    return this.DcrRecords[i];
                }
            }
            return this.DcrRecords[0];
        }

        /// <summary>
        /// Clamps into [Minimum, Maximum]; e.g. a table DCR of 200 with a range maximum of 100
        /// returns 100.
        /// </summary>
        protected static double LimitValue(ITypeNumeric type, double value)
        {
            if (type.Range != null)
            {
                if (value > type.Range.Maximum) { return type.Range.Maximum; }
                if (value < type.Range.Minimum) { return type.Range.Minimum; }
            }
            return value;
        }
        #endregion

        #region IDcrCalculator Members

        public double CalcDcr(double peakWidth)
        {
            DcrRecord record = this.SelectRecord(peakWidth);
            return DcrCalculator.LimitValue(this.TypeDcr, record.Dcr);
        }

        public double CalcResponseTime(double peakWidth)
        {
            DcrRecord record = this.SelectRecord(peakWidth);
            return DcrCalculator.LimitValue(this.TypeResponseTime, record.ResponseTime);
        }

        /// <summary>
        /// Dispatches by reference identity; an unknown property yields null here, while
        /// GetDisplayName throws for it.
        /// </summary>
        public double? CalcValue(double peakWidthMinutes, INumericProperty property)
        {
            if (property == this.DcrProperty)
            { return this.CalcDcr(peakWidthMinutes); }
            else if (property == this.ResponseTimeProperty)
            { return this.CalcResponseTime(peakWidthMinutes); }
            else
            { return null; }
        }

        /// <summary>
        /// Lazily yields the DCR property first, then the response-time property.
        /// </summary>
        public IEnumerable<INumericProperty> GetProperties()
        {
            yield return this.DcrProperty;
            yield return this.ResponseTimeProperty;
        }

        public string GetDisplayName(INumericProperty property)
        {
            if (property == this.DcrProperty)
                return Properties.Resources.DataCollectionRateDisplayName;
            else if (property == this.ResponseTimeProperty)
                return Properties.Resources.TimeConstantDisplayName;
            else
                throw new InvalidOperationException("Unsupported property.");
        }
        #endregion

        /// <summary>
        /// Set by the constructor and the PeakWidthBindingValue setter; CalcDcr and
        /// CalcResponseTime ignore it and use their argument.
        /// </summary>
        private double m_PeakWidth;

        #region internal types
        /// <summary>
        /// Immutable once constructed, since the setters are private and only the constructor
        /// assigns them; ": this()" zero-initialises the auto-property backing fields so the struct
        /// constructor may assign through the properties.
        /// </summary>
        internal struct DcrRecord
        {
            public DcrRecord(double peakWidthIntervalBegin, double responseTime, double dcr)
                : this()
            {
                this.PeakWidthIntervalBegin = peakWidthIntervalBegin;
                this.ResponseTime = responseTime;
                this.Dcr = dcr;
            }

            public double PeakWidthIntervalBegin { get; private set; }
            public double ResponseTime { get; private set; }
            public double Dcr { get; private set; }
        }
        #endregion
    }
}
