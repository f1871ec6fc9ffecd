using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Linq;

using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  #region DcrCalculator

  /// <summary>
  /// Helper class that calculates new Response Time value from a Data collection rate value and vice versa.
  /// Also calculates Peak Width of peaks from DCR and Response Time values.
  /// </summary>
  internal class DcrCalculatorVDAD : IDcrCalculator
  {
    #region Constructors

    /// <summary>
    /// Selects the table row for the initial peak width. All three properties must be given, since
    /// DcrRecords reads the DCR type's range.
    /// </summary>
    public DcrCalculatorVDAD(INumericProperty dcrProperty, INumericProperty responseTimeProperty, INumericProperty peakWidthProperty)
    {
      m_DcrProperty = dcrProperty;
      m_ResponseTimeProperty = responseTimeProperty;
      m_PeakWidthProperty = peakWidthProperty;
      // This call must follow the field assignments because DcrRecords and IsInRange read TypeDcr
      // from m_DcrProperty. Take the H table with a DCR range that includes 50: the initial width
      // 0.01 selects index 4, with DCR 50, response time 0.1 and peak width 0.01.
      CalcFromPeakWidth(s_InitialPeakWidth);
    }

    #endregion // Constructors


    #region IDcrCalculator Members

    /// <summary>
    /// Returns the binding value of Response Time property according to a record from a table.
    /// </summary>
    public string GetResponseTimeBindingValue(FormatInfo formatInfo)
    {
      // The value comes from the current row and is clamped to the property's range.
      return TypeResponseTime.ToString(CalcResponseTime(), formatInfo);
    }

    /// <summary>
    /// Returns the binding value of DCR property according to a record from a table.
    /// </summary>
    public string GetDcrBindingValue(FormatInfo formatInfo)
    {
      return TypeDcr.ToString(CalcDcr(), formatInfo);
    }

    /// <summary>
    /// Returns the binding value of Peak Width property according to a record from a table.
    /// </summary>
    public string GetPeakWidthBindingValue(FormatInfo formatInfo)
    {
      return TypePeakWidth.ToString(CalcPeakWidth(), formatInfo);

    }

    /// <summary>
    /// Returns a binding value of PeakWidth property from a table record according to current values of DCR and Response Time properties.
    /// </summary>
    /// <param name="dcr">Data collection rate value.</param>
    /// <param name="responseTime">Response Time value.</param>
    /// <returns>A binding value of Peak width property or null, if there is no valid record.</returns>
    public string GetPeakWidthFromDcrAndResponseTime(double? dcr, double? responseTime)
    {
      // Returns -1 when either value is missing or no row fits.
      int index = GetValidRecordFromDcrAndResponseTime(dcr, responseTime);
      if (index >= 0)
      {
        // Always three decimals in the current culture, not the property's own format.
        return DcrRecords[index].PeakWidthListValue.ToString("N3", NumberFormatInfo.CurrentInfo);
      }
      else return null;
    }

    /// <summary>
    /// Fills the combo box with preferred DCR values valid for given VDAD type (H, C, F).
    /// </summary>
    /// <param name="combo">The combo box to be filled.</param>
    public void FillComboWithPreferredDcrValues(ComboBox combo)
    {
      if (combo == null)
        throw new ArgumentNullException("combo");

      combo.Items.Clear();
      // Tables repeat rates; the H table has 200 three times. Distinct keeps one record per rate,
      // then only rates valid for the DCR type are listed, smallest first.
      var dcrValues = from record in DcrRecords.Distinct(new DcrEquality())
                      where IsInRange(TypeDcr, record.DataCollectionRate) // only valid for given VDAD type
                      orderby record.DataCollectionRate ascending
                      select record.DataCollectionRate;
      foreach (double dcrVal in dcrValues)
      {
        combo.Items.Add(TypeDcr.ToString(dcrVal, NumericFormatInfo.DefaultFormat));
      }
    }

    /// <summary>
    /// Fills the combo box with preferred Response Time values valid for given VDAD type (H, C, F).
    /// </summary>
    /// <param name="combo">The combo box to be filled.</param>
    public void FillComboWithPreferredResponseTimeValues(ComboBox combo)
    {
      if (combo == null)
        throw new ArgumentNullException("combo");

      combo.Items.Clear();
      // Filtering here uses the response time type's range, while CalcFromResponseTime filters
      // rows by the DCR type.
      var responseTimeValues = from record in DcrRecords.Distinct(new ResponseTimeEquality())
                               where IsInRange(TypeResponseTime, record.ResponseTimeListValue) // only valid for given VDAD type
                               orderby record.ResponseTimeListValue ascending
                               select record.ResponseTimeListValue;
      foreach (double responseTimeVal in responseTimeValues)
      {
        combo.Items.Add(TypeResponseTime.ToString(responseTimeVal, NumericFormatInfo.DefaultFormat));
      }
    }

    /// <summary>
    /// Calculates Peak Width and Response Time properties from new DCR value.
    /// </summary>
    /// <param name="newDcrBindingValue">Binding value of DCR property.</param>
    public void CalcFromDcr(string newDcrBindingValue)
    {
      // Double.Parse throws on text that is not a number in the current culture.
      double newDcrVal = Double.Parse(newDcrBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture);
      // Lowering by the epsilon lets a rate equal to a table entry still pass the >= test after
      // parsing.
      newDcrVal -= s_DoubleCompareEpsilon;

      // The first row stays selected when no valid row reaches the requested rate.
      m_currentIndex = 0;
      // Rates fall as the index rises, so scanning backwards finds the smallest valid rate not
      // below the request. With the H table, 30 selects the DCR 50 row at index 4. Among equal
      // rates the highest index wins, e.g. index 2 for 200 in the H table.
      for (int i = DcrRecords.Length-1; i >= 0; i--)
      {
        if (IsInRange(TypeDcr, DcrRecords[i].DataCollectionRate) && // only valid for given VDAD type
            DcrRecords[i].DataCollectionRate >= newDcrVal)
        {
          m_currentIndex = i;
          return;
        }
      }
    }

    /// <summary>
    /// Calculates Peak Width properties (and DCR) from Response Time value.
    /// </summary>
    /// <param name="newResponseTimeBindingValue">Binding value of Response Time property.</param>
    public void CalcFromResponseTime(string newResponseTimeBindingValue)
    {
      double newResponseTimeVal = Double.Parse(newResponseTimeBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture);
      // Raising by the epsilon makes a value equal to a border fall into the next row. For
      // example, 0.1 becomes 0.1001 and selects the H row with border 0.2 (response time 0.1, DCR
      // 50).
      newResponseTimeVal += s_DoubleCompareEpsilon;

      // The last row is kept when no valid row's border exceeds the value.
      m_currentIndex = DcrRecords.Length-1;
      for (int ix = 0; ix < DcrRecords.Length; ix++)
      {
        if (IsInRange(TypeDcr, DcrRecords[ix].DataCollectionRate)) // only valid for given VDAD type
        {
          // A null border compares false, so rows without borders are never chosen here.
          if (DcrRecords[ix].ResponseTimeBorder > newResponseTimeVal)
          {
            m_currentIndex = ix;
            return;
          }
        }
      }
    }

    /// <summary>
    /// Calculates Response Time for given Peak Width and DCR.
    /// </summary>
    /// <param name="newPeakWidthBindingValue">Binding value of Peak Width property.</param>
    public void CalcFromPeakWidth(string newPeakWidthBindingValue)
    {
      // Unparsable text is ignored and the current row stays selected.
      double val;
      if (Double.TryParse(newPeakWidthBindingValue, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
        CalcFromPeakWidth(val);
    }
    #endregion

    #region Private members
    private ITypeNumeric TypeDcr { get { return m_DcrProperty.ValueType as ITypeNumeric; } }
    private ITypeNumeric TypeResponseTime { get { return m_ResponseTimeProperty.ValueType as ITypeNumeric; } }
    private ITypeNumeric TypePeakWidth { get { return m_PeakWidthProperty.ValueType as ITypeNumeric; } }

    private readonly INumericProperty m_DcrProperty;
    private readonly INumericProperty m_ResponseTimeProperty;
    private readonly INumericProperty m_PeakWidthProperty;

    private int m_currentIndex;

    /// <summary>
    /// One table row. A border is the upper limit of the input band that selects the row, and the
    /// list value is the value shown for it. A null border means the row can only be reached by its
    /// rate.
    /// </summary>
    internal struct DcrRecord
    {
      public DcrRecord(double? pWBorder, double pWListValue, double? rTBorder, double rTListValue, double dcr)
        : this()
      {
        PeakWidthBorder = pWBorder;
        PeakWidthListValue = pWListValue;
        ResponseTimeBorder = rTBorder;
        ResponseTimeListValue = rTListValue;
        DataCollectionRate = dcr;
      }

      public double? PeakWidthBorder { get; private set; }
      public double PeakWidthListValue { get; private set; }
      public double? ResponseTimeBorder { get; private set; }
      public double ResponseTimeListValue { get; private set; }
      public double DataCollectionRate { get; private set; }
    }

    //                                            PeakWidthBorder |   PWListValue  | RT Border  |      RT List Val   |  Dcr
    private static readonly DcrRecord[] s_DcrRecordsVdadH =
		{
              new DcrRecord(0.0005,                    0,              +0.01,             0,                            200), 
              new DcrRecord(0.001,                     0.001,          +0.02,             0.01,                         200),
              new DcrRecord(0.0025,                    0.002,          +0.04,             0.02,                         200),
              new DcrRecord(0.005,                     0.005,          +0.1,              0.05,                         100), 
              new DcrRecord(0.01,                      0.01,           +0.2,              0.1,                           50),
              new DcrRecord(0.025,                     0.02,           +0.4,              0.2,                           20), 
              new DcrRecord(0.05,                      0.05,           +1,                0.5,                           10), 
              new DcrRecord(0.1,                       0.1,            +2,                1,                              5),
              new DcrRecord(0.25,                      0.2,            +4,                2,                              2), 
              new DcrRecord(0.5,                       0.5,            +10,               5,                              1), 
              new DcrRecord(1,                         1,              +20,               10,                           0.5), 
              new DcrRecord(9999.9,                    2,              9999.9,            20,                          0.2)
		};

    private static readonly DcrRecord[] s_DcrRecordsVdadF =
		{
              new DcrRecord( 0.0005,                   0,              0.01,              0,                            250), 
              new DcrRecord( 0.001,                    0.001,          0.02,              0.01,                         250),
              new DcrRecord( 0.0025,                   0.002,          0.04,              0.02,                         200), 
              new DcrRecord( 0.005,                    0.005,          0.1,               0.05,                         100), 
              new DcrRecord( 0.01,                     0.01,           0.2,               0.1,                           50), 
              new DcrRecord( 0.025,                    0.02,           0.4,               0.2,                           20), 
              new DcrRecord( 0.05,                     0.05,           1,                 0.5,                           10), 
              new DcrRecord( 0.1,                      0.1,            2,                 1,                             5), 
              new DcrRecord( 0.25,                     0.2,            4,                 2,                             2), 
              new DcrRecord( 0.5,                      0.5,            10,                5,                             1), 
              new DcrRecord( 1,                        1,              20,                10,                            0.5), 
              new DcrRecord( 9999.9,                   2,              9999.9,            20,                            0.2)
		};

    /// <summary>
    /// The DCR 125 row has no borders, so only CalcFromDcr can select it. Its rate also lies above
    /// the 100 rows around it, so 110 selects it while 100 selects index 3.
    /// </summary>
    private static readonly DcrRecord[] s_DcrRecordsVdadC =
		{
              new DcrRecord( 0.001,                    0,              0.02,              0,                             100), 
              new DcrRecord( 0.0025,                   0.002,          0.04,              0.02,                          100),
              new DcrRecord( null,                     0.005,          null,              0.05,                          125),
              new DcrRecord( 0.005,                    0.005,          0.1,               0.05,                          100), 
              new DcrRecord( 0.01,                     0.01,           0.2,               0.1,                           50), 
              new DcrRecord( 0.025,                    0.02,           0.4,               0.2,                           20), 
              new DcrRecord( 0.05,                     0.05,           1,                 0.5,                           10), 
              new DcrRecord( 0.1,                      0.1,            2,                 1,                             5),
              new DcrRecord( 0.25,                     0.2,            4,                 2,                             2), 
              new DcrRecord( 0.5,                      0.5,            10,                5,                             1), 
              new DcrRecord( 1,                        1,              20,                10,                            0.5), 
              new DcrRecord( 9999.9,                   2,              9999.9,            20,                            0.2)
		};

    protected DcrRecord[] DcrRecords
    {
      get
      {
        // The table is chosen from the DCR range maximum on every access: 250 gives F, 125 gives C
        // and any other value gives H, within 0.1.
        if (Math.Abs(TypeDcr.Range.Maximum - 250.0) < 0.1)
          return s_DcrRecordsVdadF;
        else if (Math.Abs(TypeDcr.Range.Maximum - 125.0) < 0.1)
          return s_DcrRecordsVdadC;
        else
          return s_DcrRecordsVdadH;
      }
    }

    /// <summary>
    /// Clamping to the property's range means the shown value can differ from the table value.
    /// </summary>
    protected double CalcDcr()
    {
      return LimitValue(TypeDcr, DcrRecords[m_currentIndex].DataCollectionRate);
    }

    internal double CalcResponseTime()
    {
      return LimitValue(TypeResponseTime, DcrRecords[m_currentIndex].ResponseTimeListValue);
    }

    internal double CalcPeakWidth()
    {
      return LimitValue(TypePeakWidth, DcrRecords[m_currentIndex].PeakWidthListValue);
    }

    /// <summary>
    /// Calculates DCR and Response Time values for new Peak Width value and returns DCR or Response Time value.
    /// </summary>
    /// <param name="peakWidthMinutes">Peak Width in minutes.</param>
    /// <param name="property">Property whose value should be returned.</param>
    /// <returns>DCR or Response Time value or null if calculation is not available for given property.</returns>
    public double? CalcValue(double peakWidthMinutes, INumericProperty property)
    {
      // This moves the current row, and later binding value calls reflect the new row.
      CalcFromPeakWidth(peakWidthMinutes);
      // Matches by reference. Any other property, including peak width, gives null.
      if (property == m_DcrProperty)
        return CalcDcr();
      else if (property == m_ResponseTimeProperty)
        return (double?)CalcResponseTime();

      else return null;
    }

    /// <summary>
    /// Gets enumerator of properties influenced by this Dcr Calculator.
    /// </summary>
    /// <returns>Enumerator of properties influenced by this Dcr Calculator.</returns>
    public IEnumerable<INumericProperty> GetProperties()
    {
      // Peak width is not listed.
      yield return m_DcrProperty;
      yield return m_ResponseTimeProperty;
    }

    /// <summary>
    /// Gets display name of property influenced by this Dcr Calculator.
    /// </summary>
    /// <returns>Display name of property influenced by this Dcr Calculator.</returns>
    public string GetDisplayName(INumericProperty property)
    {
      if (property == m_DcrProperty)
        return Properties.Resources.DataCollectionRateDisplayName;
      // Response time is shown under the time constant name.
      if (property == m_ResponseTimeProperty)
        return Properties.Resources.TimeConstantDisplayName;

      // Also thrown for the peak width property.
      throw new InvalidOperationException("Unsupported property.");
    }

    protected static double LimitValue(ITypeNumeric type, double value)
    {
      // With no range, discrete values are not enforced here.
      if (type.Range == null)
      {
        // neither range nor discrete values to check
        return value;
      }
      if (value > type.Range.Maximum)
      {
        return type.Range.Maximum;
      }
      if (value < type.Range.Minimum)
      {
        return type.Range.Minimum;
      }
      return value;
    }

    private static bool IsInRange(ITypeNumeric type, double val)
    {
      if (type.Range == null)
      {
        // Without a range, a value counts only if it is one of the discrete values. With neither,
        // no row is valid, the lists stay empty and the lookups keep their default row.
        return (type.DiscreteValues != null && type.DiscreteValues.Find(val) != null);
      }
      return (val >= type.Range.Minimum && val <= type.Range.Maximum);
    }

    /// <summary>
    /// Calculates Peak Width and Response Time from given Peak Width.
    /// </summary>
    /// <param name="pw">Peak Width in minutes.</param>
    private void CalcFromPeakWidth(double pw)
    {
      // Lowering by the epsilon lets a width equal to a border select that row.
      pw -= s_DoubleCompareEpsilon;

      m_currentIndex = DcrRecords.Length-1;
      for (int i = 0; i < this.DcrRecords.Length; i++)
      {
        if (IsInRange(TypeDcr, DcrRecords[i].DataCollectionRate)) // only valid for given VDAD type
        {
          // A null border compares false here as well.
          if (DcrRecords[i].PeakWidthBorder >= pw)
          {
            m_currentIndex = i;
            return;
          }
        }
      }
    }

    /// <summary>
    /// Returns the row whose rate matches within 0.0001 and whose band (previous border &lt;= value
    /// &lt; own border) holds the response time. No epsilon and no type range are applied. For
    /// example, H with DCR 50 and 0.1 gives index 4, since 0.1 &lt;= 0.1 &lt; 0.2, and so peak
    /// width 0.010.
    /// </summary>
    private int GetValidRecordFromDcrAndResponseTime(double? dcr, double? responseTime)
    {
      if (!(dcr.HasValue && responseTime.HasValue))
        return -1;

      // find records that satisfy DCR
      for (int i = 0; i < DcrRecords.Length; ++i)
      {
        if (Math.Abs(DcrRecords[i].DataCollectionRate - dcr.Value) < 0.0001)
        {
          // the record that satisfies both ResponseTime is at i...
          if (DcrRecords[i].ResponseTimeBorder > responseTime)
          {
            // ... if the record before it is below the Response Time
            int prev = i - 1;
            while (prev >= 0 && !DcrRecords[prev].ResponseTimeBorder.HasValue)
              prev--;
            if (prev >= 0)
            {
              // Rows with a null border are passed over when looking for the previous border. So in
              // the C table the DCR 125 row is never returned, but the DCR 100 row after it is.
              if (!(DcrRecords[prev].ResponseTimeBorder <= responseTime))
                continue;
            }

            return i;
          }
        }
      }

      return -1;
    }

    private static double s_InitialPeakWidth = 0.01;
    /// <summary>
    /// Tolerance for the lookups and the equality comparers.
    /// </summary>
    private static double s_DoubleCompareEpsilon = 0.0001;
    #endregion

    /// <summary>
    /// Contains a helper class used for comparing DCR values.
    /// </summary>
    internal class DcrEquality : IEqualityComparer<DcrCalculatorVDAD.DcrRecord>
    {
      public bool Equals(DcrCalculatorVDAD.DcrRecord x, DcrCalculatorVDAD.DcrRecord y)
      {
        // Rates closer than the epsilon count as equal, which lists each rate once.
        return Math.Abs(x.DataCollectionRate - y.DataCollectionRate) < DcrCalculatorVDAD.s_DoubleCompareEpsilon;
      }

      public int GetHashCode(DcrCalculatorVDAD.DcrRecord obj)
      {
        return obj.DataCollectionRate.GetHashCode();
      }
    }

    /// <summary>
    /// Contains a helper class used for comparing Response Time values.
    /// </summary>
    internal class ResponseTimeEquality : IEqualityComparer<DcrCalculatorVDAD.DcrRecord>
    {
      public bool Equals(DcrCalculatorVDAD.DcrRecord x, DcrCalculatorVDAD.DcrRecord y)
      {
        return Math.Abs(x.ResponseTimeListValue - y.ResponseTimeListValue) < DcrCalculatorVDAD.s_DoubleCompareEpsilon;
      }

      public int GetHashCode(DcrCalculatorVDAD.DcrRecord obj)
      {
        return obj.ResponseTimeListValue.GetHashCode();
      }
    }
  }
  #endregion
}
