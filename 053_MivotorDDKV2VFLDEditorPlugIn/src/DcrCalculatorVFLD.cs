using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    /// <summary>
    /// This is an implementation of IDcrCalculator for the VFLD.
    /// </summary>
    internal class DcrCalculatorVFLD : IDcrCalculator
    {
        #region DcrRecord, DcrEquality, LampMode
        /// <summary>
        /// Borders are the limits an input is compared against; list values are what is written
        /// back once a row is selected.
        /// </summary>
        internal struct DcrRecord
        {
            //A DCR record will match a border in this order: must match Peak width border, possibly match response time border, if not go for minimal autosampler cycle time.
            public DcrRecord(double? pWBorder, double pWListValue, double? rTBorder, double rTListValue,    //These two pairs specify bindingvalue and listvalue in minutes
                                double dcr,                                                                 //DCR in hertz, corresponds to listvalue as from corresponding listpropertymethod or summary (2 seconds -> 0.5Hz)
                                LampMode lampMode)                                                          //Ordinal value of the LampMode enum
                : this()
            {
                PeakWidthBorder = pWBorder;
                PeakWidthListValue = pWListValue;
                ResponseTimeBorder = rTBorder;
                ResponseTimeListValue = rTListValue;
                DataCollectionRate = dcr;
                LampMode = lampMode;
            }

            public double? PeakWidthBorder
            {
                get;
                private set;
            }

            public double PeakWidthListValue
            {
                get;
                private set;
            }

            public double? ResponseTimeBorder
            {
                get;
                private set;
            }

            public double ResponseTimeListValue
            {
                get;
                private set;
            }

            public double DataCollectionRate
            {
                get;
                private set;
            }

            public LampMode LampMode
            {
                get;
                private set;
            }
        }

        internal class DcrEquality : IEqualityComparer<DcrRecord>
        {
            #region IEqualityComparer implementation
            public bool Equals(DcrRecord x, DcrRecord y)
            {
                // This compares the rate alone by exact double equality, so rows differing only in
                // width, response time or lamp mode count as one.
                return x.DataCollectionRate == y.DataCollectionRate;
            }

            public int GetHashCode(DcrRecord obj)
            {
                return obj.DataCollectionRate.GetHashCode();
            }
            #endregion
        }

        // Don't change order of entries: Ordinal values are used in the enum to bindingvalue mapping (on GUI)
        internal enum LampMode
        {
            /// <summary>
            /// The order also decides the comparison in GetMaximumLampMode and the number
            /// CalcLampMode returns.
            /// </summary>
            LongLife,
            Standard,
            HighPower
        }
        #endregion

        /// <summary>
        /// The list of DCRs which can be selected for Vanquish module, with the field which needs to match to the closest entry
        /// </summary>
        private static readonly DcrRecord[] s_DcrRecords = new[] {
                                                               //pW, rT, dcr & lamp, in minutes, Hz and enum LampMode
      new DcrRecord(0.0005d, 0, 0.01d, 0, 200, LampMode.HighPower),     //max. datapoint density for halogen lamp
      new DcrRecord(0.001d, 0.001, 0.02d, 0.01, 200, LampMode.HighPower),    //0
      new DcrRecord(0.0025d, 0.002, 0.04d, 0.02, 200, LampMode.HighPower),   //1
      new DcrRecord(null, 0.002, null, 0.02, 150, LampMode.HighPower),  //2, match pW only, special case halogen lamp
      new DcrRecord(0.005d, 0.005, 0.1d, 0.05, 100, LampMode.Standard),      //3
      new DcrRecord(0.01d, 0.01, 0.2d, 0.1, 50, LampMode.Standard),      //4
      new DcrRecord(null, 0.02, null, 0.2, 25, LampMode.Standard),      //5, match pW only
      new DcrRecord(0.025d, 0.02, 0.4d, 0.2, 20, LampMode.LongLife),         //6
      new DcrRecord(0.05d, 0.05, 1, 0.5, 10, LampMode.LongLife),             //7
      new DcrRecord(0.1d, 0.1, 2, 1, 5, LampMode.LongLife),              //8
      new DcrRecord(0.25d, 0.2, 4, 2, 2, LampMode.LongLife),                 //9
      new DcrRecord(0.5d, 0.5, 10, 5, 1, LampMode.LongLife),             //10
      new DcrRecord(1d, 1, 20, 10, 0.5d, LampMode.LongLife),                 //11
      new DcrRecord(999, 2d, 999, 20, 0.2d, LampMode.LongLife),              //12, lowest data collection rate (eqv. to 5 seconds)
    };

        #region Private and protected members

        /// <summary>
        /// The underlying list of valid data collection rates for Vanquish module
        /// </summary>
        protected DcrRecord[] DcrRecords
        {
            // The table behind this is ordered by falling rate with rising non-null borders, and
            // lamp modes only fall down it. The first-match searches below rely on that order.
            // Rows with null borders are never chosen by peak width or response time, because
            // comparing with null gives false; only a rate can select them. Example: a peak width
            // of 0.03 min passes the 0.025 border, reaches 0.05 and selects 10 Hz.
            get
            {
                return s_DcrRecords;
            }
        }

        private readonly INumericProperty m_DcrProperty;
        private readonly INumericProperty m_ResponseTimeProperty;
        private readonly INumericProperty m_PeakWidthProperty;
        private readonly INumericProperty m_LampModeProperty;

        // The index of the record that should be used
        private int m_currentIndex;

        /// <summary>
        /// The value type for DCR.
        /// </summary>
        protected ITypeNumeric TypeDcr
        {
            get
            {
                // The as cast gives null for a non-numeric value type, and callers use the result
                // without a check, so the DCR property's value type must be ITypeNumeric.
                return m_DcrProperty.ValueType as ITypeNumeric;
            }
        }

        /// <summary>
        /// The value type for "Response time".
        /// </summary>
        protected ITypeNumeric TypeResponseTime
        {
            get
            {
                return m_ResponseTimeProperty.ValueType as ITypeNumeric;
            }
        }

        /// <summary>
        /// The value type for "Peak width".
        /// </summary>
        protected ITypeNumeric TypePeakWidth
        {
            get
            {
                return m_PeakWidthProperty.ValueType as ITypeNumeric;
            }
        }

        /// <summary>
        /// Returns true if the value of the given numeric value type is inside its range.
        /// </summary>
        private static bool IsInRange(ITypeNumeric type, double val)
        {
            // With a null range every row is filtered out. The combo stays empty and all
            // selections fall back to their defaults.
            if (type.Range == null)
            {
                //Without a range no value is considered to be inside it
                return false;
            }
            return val >= type.Range.Minimum && val <= type.Range.Maximum;
        }

        /// <summary>
        /// If needed the value is adapted, to match the value type's range.
        /// </summary>
        protected static double LimitValue(ITypeNumeric type, double value)
        {
            // Unlike IsInRange, a missing range here leaves the value unchanged.
            if (type.Range != null)
            {
                if (value > type.Range.Maximum)
                {
                    return type.Range.Maximum;
                }
                if (value < type.Range.Minimum)
                {
                    return type.Range.Minimum;
                }
            }
            return value;
        }
        #endregion

        #region Construction and set bindings

        /// <summary>
        /// Standard constructor
        /// </summary>
        public DcrCalculatorVFLD(INumericProperty dcrProperty, INumericProperty responseTimeProperty, INumericProperty peakWidthProperty, INumericProperty lampModeProperty)
        {
            // No row is selected yet: m_currentIndex starts at 0, the first 200 Hz row, until a
            // Select or CalcFromLampMode call.
            m_DcrProperty = dcrProperty;
            m_ResponseTimeProperty = responseTimeProperty;
            m_PeakWidthProperty = peakWidthProperty;
            m_LampModeProperty = lampModeProperty;
        }

        #endregion
        #region Various list selecting implementations and helper functions

        /// <summary>
        /// Fills the combo box with preferred values, values which are outside the DCR ranges
        /// and that are duplicated (e.g. because of different pW, lamp mode, resp. time) are
        /// skipped. The list box item type is always formated string, in the current
        /// formatInfo culture.
        /// The values do not contain more digits than those that are significant
        /// for the DCR value type. For example if the DCR value type is defined with "##0.000" 
        /// the valure "20" will be shown instead of "19.999999999999996"
        /// </summary>
        public void FillComboWithPreferredDcrValues(ComboBox combo)
        {
            if (combo == null)
            {
                throw new ArgumentNullException("combo");
            }

            combo.Items.Clear();

            // Distinct keeps the first row of each rate. After the range filter, Reverse lists the
            // rates from slowest to fastest, 0.2 up to 200 Hz when all are in range.
            foreach (DcrRecord record in DcrRecords.Distinct(new DcrEquality())
                .Where(delegate(DcrRecord record) { return IsInRange(TypeDcr, record.DataCollectionRate); })
                .Reverse())
            {
                combo.Items.Add(TypeDcr.ToString(record.DataCollectionRate, NumericFormatInfo.DefaultFormat));
            }
        }

        /// <summary>
        /// Selects the matching record to that within the current DCR.
        /// </summary>
        public void SelectRecordByDcr(string newDcrBindingValue)
        {
            double newDcr;
            if (double.TryParse(newDcrBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out newDcr))
            {
                SelectRecordByDcr(newDcr);
            }
        }

        /// <summary>
        /// Selects the matching record to that within the current DCR.
        /// </summary>
        public void SelectRecordByDcr(double dcr)
        {
            m_currentIndex = 0;
            // Walking from the slowest row picks the lowest in-range rate that is at least dcr.
            // For 30 Hz that is 50 Hz, and among the three 200 Hz rows it is the last. If none
            // qualifies, row 0 stays and CalcDcr clamps its rate.
            for (int i = DcrRecords.Count() - 1; i >= 0; --i)
            {
                if (IsInRange(TypeDcr, DcrRecords[i].DataCollectionRate) && DcrRecords[i].DataCollectionRate >= dcr)
                {
                    m_currentIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Selects the record based on the associated value given in min
        /// </summary>
        public void SelectRecordByResponseTime(string newResponseTimeBindingValue)
        {
            double newResponseTime;
            if (double.TryParse(newResponseTimeBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out newResponseTime))
            {
                m_currentIndex = DcrRecords.Count() - 1;
                for (int i = 0; i < DcrRecords.Count(); i++)
                {
                    // Unlike the peak width search, the border must be strictly greater. Example:
                    // 0.1 min does not take the 0.1 border and selects the 50 Hz row, whose list
                    // value is 0.1.
                    if (IsInRange(TypeDcr, DcrRecords[i].DataCollectionRate) &&
                        (DcrRecords[i].ResponseTimeBorder > newResponseTime))
                    {
                        m_currentIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the record based on the associated value given in min
        /// </summary>
        public void SelectRecordByPeakWidth(string newPeakWidthBindingValue)
        {
            double newPeakWidth;
            if (double.TryParse(newPeakWidthBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out newPeakWidth))
            {
                SelectRecordByPeakWidth(newPeakWidth);
            }
        }

        /// <summary>
        /// Selects the record based on the new peak width (given in minutes)
        /// </summary>
        public void SelectRecordByPeakWidth(double newPeakWidth)
        {
            // This falls back to the last row, 0.2 Hz, when no in-range border is at least the
            // width, e.g. above 999 min or NaN.
            m_currentIndex = DcrRecords.Count() - 1;
            for (int i = 0; i < DcrRecords.Count(); i++)
            {
                if (IsInRange(TypeDcr, DcrRecords[i].DataCollectionRate) &&
                    (DcrRecords[i].PeakWidthBorder >= newPeakWidth))
                {
                    m_currentIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// The lamp mode is calculated based on the current dcr. The rule is that for low Hz the lamp
        /// must be in LongLife (bulb) mode, for higher Hztriggers a switch into Standard mode for
        /// instrument current. For highest Hz HighPower mode is required.
        /// Given the fact that the user might change the sampling rate back, we must ensure that
        /// the lamp mode is not decreased when already in a higher mode
        /// </summary>
        /// <param name="sLampMode">Current lamp mode</param>
        /// <param name="newDcrBindingValue">New DCR with which the lamp mode is calculated</param>
        public void CalcFromLampMode(string sLampMode, string newDcrBindingValue)
        {
            // Double.Parse throws on text that is not a number in the current culture, unlike the
            // other parsers here, which fall back to 0 or keep the selection.
            double dcr = Double.Parse(newDcrBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture);

            LampMode currentLampMode = LampMode.Standard;
            // Enum.TryParse overwrites the Standard initial value. A string it cannot parse leaves
            // LongLife, the enum's zero value, and numeric strings are taken as ordinals.
            Enum.TryParse(sLampMode, true, out currentLampMode);
            int? index = null;
            int? exactlyMatchingIndex = null;

            for (int i = 0; i < DcrRecords.Count(); ++i)
            {
                if (IsInRange(TypeDcr, DcrRecords[i].DataCollectionRate))
                {
                    // This ends on the last in-range row whose rate is still at least dcr, the
                    // same row SelectRecordByDcr finds.
                    if (dcr <= DcrRecords[i].DataCollectionRate)
                    {
                        exactlyMatchingIndex = i;
                    }
                    // This keeps the first row with the current lamp mode. Lamp modes only fall
                    // down the table, so that row carries the mode's highest rate.
                    if (DcrRecords[i].LampMode == currentLampMode && index == null)
                    {
                        index = i;
                    }
                }
            }

            // if no index suggests a running lamp, then leave index as default value
            if (index.HasValue && exactlyMatchingIndex.HasValue)
            {
                // Taking the larger index picks the lower of the two rates. The first is the rate
                // the DCR rounds up to in the table. The second is the highest rate listed for the
                // current lamp mode, which caps it. Example: 200 Hz with LongLife gives indices 2
                // and 7, so the 20 Hz row. 5 Hz with Standard gives 9 and 4, so the 5 Hz row. If
                // either index stays null, the current selection is kept.
                m_currentIndex = Math.Max(exactlyMatchingIndex.Value, index.Value);
            }
        }

        /// <summary>
        /// Checks if at the given dcr and peak width the given response time does match the
        /// one in the matching table, i.e. if the selection box is matching
        /// </summary>
        public bool IsMatchingDcrListItem(string dcrBindingValue, string responseTimeBindingValue, string peakWidthBindingValue)
        {
            int? index = null;

            double dcr = 0;
            Double.TryParse(dcrBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out dcr);
            double responseTime = 0;
            Double.TryParse(responseTimeBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out responseTime);
            double peakWidth = 0;
            Double.TryParse(peakWidthBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out peakWidth);

            for (int i = 0; i < DcrRecords.Count(); i++)
            {
                DcrRecord record = DcrRecords[i];

                // This uses exact double equality, so the parsed strings must give the same
                // doubles as the table literals. For example, "50", "0.1" and "0.01" match the 50
                // Hz row. A rate that fails to parse counts as 0, which no row holds.
                if (IsInRange(TypeDcr, record.DataCollectionRate) && dcr == record.DataCollectionRate && responseTime == record.ResponseTimeListValue && peakWidth == record.PeakWidthListValue)
                {
                    index = i;
                }
            }
            return index.HasValue;
        }

        public bool DoesLampModeMatchExactly(string dcrBindingValue, string sLampMode)
        {
            int? index = null;

            double dcr = 0;
            Double.TryParse(dcrBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out dcr);

            LampMode currentLampMode = LampMode.Standard;
            // As in CalcFromLampMode, an unparsable lamp mode ends up as LongLife.
            Enum.TryParse(sLampMode, true, out currentLampMode);

            for (int i = 0; i < DcrRecords.Count(); i++)
            {
                DcrRecord record = DcrRecords[i];

                // This is true only when some in-range row pairs this exact rate with this lamp
                // mode. For example, 20 Hz matches only LongLife, and 25 Hz only Standard.
                if (IsInRange(TypeDcr, record.DataCollectionRate) && dcr == record.DataCollectionRate
                    && currentLampMode == record.LampMode)
                {
                    index = i;
                }
            }
            return index.HasValue;
        }

        public bool IsLampModeValid(string dcrBindingValue, string sLampMode)
        {
            int? indexFirstExactMatch = null;
            int? indexExactMatchForLampMode = null;

            double dcr = 0;
            Double.TryParse(dcrBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out dcr);

            LampMode currentLampMode = LampMode.Standard;
            Enum.TryParse(sLampMode, true, out currentLampMode);

            for (int i = 0; i < DcrRecords.Count(); i++)
            {
                DcrRecord record = DcrRecords[i];

                if (IsInRange(TypeDcr, record.DataCollectionRate))
                {
                    if (dcr == record.DataCollectionRate && !indexFirstExactMatch.HasValue)
                    {
                        indexFirstExactMatch = i;
                    }
                    if (record.LampMode == currentLampMode && !indexExactMatchForLampMode.HasValue)
                    {
                        indexExactMatchForLampMode = i;
                    }
                }
            }
            // The lamp mode is valid when its first row, its highest listed rate, comes at or
            // before the first row with exactly this rate. Example: 50 Hz is row 5. LongLife
            // starts at row 7, so it is invalid, while Standard (row 4) and HighPower (row 0) are
            // valid. A rate not in the table is never valid.
            return indexFirstExactMatch.HasValue && indexExactMatchForLampMode.HasValue
                && indexExactMatchForLampMode.Value <= indexFirstExactMatch.Value;
        }
        #endregion
        #region IDcrCalculator members

        /// <summary>
        /// Creates a formated string out of ResponseTime and the corresponding FormatInfo
        /// </summary>
        public string GetResponseTimeBindingValue(FormatInfo formatInfo)
        {
            return TypeResponseTime.ToString(CalcResponseTime(), formatInfo);
        }

        /// <summary>
        /// Creates a formated string out of Dcr and the corresponding FormatInfo
        /// </summary>
        public string GetDcrBindingValue(FormatInfo formatInfo)
        {
            return TypeDcr.ToString(CalcDcr(), formatInfo);
        }

        /// <summary>
        /// Creates a formated string out of CalcPeakWidth and the corresponding FormatInfo
        /// </summary>
        public string GetPeakWidthBindingValue(FormatInfo formatInfo)
        {
            return TypePeakWidth.ToString(CalcPeakWidth(), formatInfo);
        }

        public string GetLampModeBindingValue()
        {
            return DcrRecords[m_currentIndex].LampMode.ToString();
        }

        public string GetHighestLampMode(string sCurrentLampMode)
        {
            LampMode parsedCurrentLampMode;
            if (!Enum.TryParse(sCurrentLampMode, true, out parsedCurrentLampMode))
            {
                // An unparsable mode counts as the lowest, so the selected row's mode is returned.
                parsedCurrentLampMode = LampMode.LongLife;
            }
            return GetMaximumLampMode(parsedCurrentLampMode).ToString();
        }

        public LampMode GetMaximumLampMode(LampMode lampMode)
        {
            LampMode calcLampMode = DcrRecords[m_currentIndex].LampMode;
            // This relies on the enum order LongLife < Standard < HighPower.
            if (lampMode > calcLampMode)
            {
                return lampMode;
            }
            return calcLampMode;
        }

        /// <summary>
        /// Calculates the DCR at the currentIndex
        /// </summary>
        public double CalcDcr()
        {
            // The value is clamped so that a row outside the DCR range, such as row 0 after a
            // failed search, still yields a value inside it.
            return LimitValue(TypeDcr, DcrRecords[m_currentIndex].DataCollectionRate);
        }

        /// <summary>
        /// Calculates the ResponseTime at the currentIndex
        /// </summary>
        public double CalcResponseTime()
        {
            return LimitValue(TypeResponseTime, DcrRecords[m_currentIndex].ResponseTimeListValue);
        }

        /// <summary>
        /// Calculates the PeakWidth at the currentIndex
        /// </summary>
        public double CalcPeakWidth()
        {
            return LimitValue(TypePeakWidth, DcrRecords[m_currentIndex].PeakWidthListValue);
        }

        /// <summary>
        /// Calculates the lamp mode at current index
        /// </summary>
        /// <returns>LampMode as double</returns>
        public double CalcLampMode()
        {
            return (double)DcrRecords[m_currentIndex].LampMode;
        }

        /// <summary>
        /// Calculates the new dcr, response time and peak width from new peak width and gives values for Method wizard properties (similar to Sample & Hold method wizard wave page)
        /// </summary>
        public double? CalcValue(double peakWidthMinutes, INumericProperty property)
        {
            // As a side effect, this selection holds for all later Get and Calc calls. Peak width
            // is the input here, so asking for it yields null, and GetProperties does not list it.
            SelectRecordByPeakWidth(peakWidthMinutes);
            // Interfaces compare by reference here, so callers must pass the same instances given
            // to the constructor.
            if (property == m_DcrProperty)
            {
                return CalcDcr();
            }
            if (property == m_ResponseTimeProperty)
            {
                return CalcResponseTime();
            }
            if (property == m_LampModeProperty)
            {
                return CalcLampMode();
            }
            return null;
        }

        public IEnumerable<INumericProperty> GetProperties()
        {
            yield return m_DcrProperty;
            yield return m_ResponseTimeProperty;
            yield return m_LampModeProperty;
        }

        public string GetDisplayName(INumericProperty property)
        {
            if (property == m_DcrProperty)
            {
                return Resources.DataCollectionRateDisplayName;
            }
            if (property == m_ResponseTimeProperty)
            {
                return Resources.ResponseTimeDisplayName;
            }
            if (property == m_LampModeProperty)
            {
                return Resources.LampModeDisplayName;
            }

            throw new InvalidOperationException("Unsupported property.");
        }
        #endregion
    }
}
