/*
 * Derives a suggested data collection rate and filter value from a peak width, kept inside the
 * numeric ranges of the two properties passed in. The constructor checks both properties, then
 * sets the minimum rate and a minimum peak width from the rate range. UpdateChannelConstraints
 * must then set the maximum rate and rebuild the preferred rate list, which every rate lookup
 * depends on. Changes to the minimum and maximum values raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  internal abstract class SignalParameterCalculatorBase : INotifyPropertyChanged
  {
    private const double SecondsPerMinute = 60;
    /// <summary>
    /// Candidate rates in ascending order; GetPreferredDcrValue relies on the filtered list keeping
    /// this order.
    /// </summary>
    private static readonly double[] s_DataCollectionRateValues = new[] { 2.0, 5.0, 10.0, 20.0, 25.0, 50.0, 100.0, 200.0 };

    private double m_MaxDcr;
    private double m_MinDcr;
    private double m_MinPeakWidth;
    private readonly List<double> m_PreferredDcrList = new List<double>();

    protected SignalParameterCalculatorBase(INumericProperty dcrProperty, INumericProperty filterProperty)
    {
      if (dcrProperty == null)
      {
        throw new ArgumentNullException("dcrProperty");
      }

      if (filterProperty == null)
      {
        throw new ArgumentNullException("filterProperty");
      }

      DcrProperty = dcrProperty;
      FilterProperty = filterProperty;

      if (FilterType.Range == null)
      {
        throw new ArgumentException(Properties.Resources.SignalParameterCalculatorBase_SignalParameterCalculatorBase_Type_of_TimeConstant_property_doesn_t_have_a_valid_range, "filterProperty");
      }

      if (DcrType.Range == null)
      {
        throw new ArgumentException(Properties.Resources.SignalParameterCalculatorBase_SignalParameterCalculatorBase_Type_of_Dcr_property_doesn_t_have_a_valid_range, "dcrProperty");
      }

      MinDcr = DcrType.Range.Minimum;

      // Exact comparisons: a range maximum of 200 gives 0.001, 100 gives 0.002, and any other
      // maximum, 50 for example, gives 0.01.
      if (DcrType.Range.Maximum == 200)
      {
        MinPeakWidth = 0.001;
      }
      else if (DcrType.Range.Maximum == 100)
      {
        MinPeakWidth = 0.002;
      }
      else
      {
        MinPeakWidth = 0.01;
      }
    }

    public INumericProperty DcrProperty { get; private set; }

    public INumericProperty FilterProperty { get; private set; }

    public ITypeNumeric DcrType
    {
      get
      {
        return DcrProperty.DataType;
      }
    }

    public ITypeNumeric FilterType
    {
      get
      {
        return FilterProperty.DataType;
      }
    }

    public double MinPeakWidth
    {
      get
      {
        return m_MinPeakWidth;
      }
      private set
      {
        if (value != m_MinPeakWidth)
        {
          m_MinPeakWidth = value;
          RaisePropertyChanged(PropertyName.MinPeakWidth);
        }
      }
    }

    public double MinDcr
    {
      get
      {
        return m_MinDcr;
      }
      private set
      {
        if (value != m_MinDcr)
        {
          m_MinDcr = value;
          RaisePropertyChanged(PropertyName.MinDcr);
        }
      }
    }

    public double MaxDcr
    {
      get
      {
        return m_MaxDcr;
      }
      private set
      {
        if (value != m_MaxDcr)
        {
          m_MaxDcr = value;
          RaisePropertyChanged(PropertyName.MaxDcr);
        }
      }
    }

    public IList<double> PreferredDcrValues
    {
      get
      {
        return m_PreferredDcrList;
      }
    }

    public double GetMaxPreferredDcrValue()
    {
      return GetPreferredDcrValue(MaxDcr);
    }

    public double GetPreferredDcrFromPeakWidth(double peakWidth)
    {
      // Worked example: a peak width of 0.02 gives 40 / (60 * 3 * 0.02) = 11.1, and 0.001 gives
      // about 222, above every listed rate. A width of zero gives positive infinity, which selects
      // the last list entry.
      double dataCollectionRate = 40.0 / (SecondsPerMinute * 3 * peakWidth);
      return GetPreferredDcrValue(dataCollectionRate);
    }

    public double GetFilter(double peakWidth)
    {
      // The filter steps up with the peak width: below 0.012 it stays 0.5, then 1.0 from 0.012,
      // 2.0 from 0.023, 3.6 from 0.045 and 5.0 from 0.112. The result is then clamped to the
      // filter range, so a width of 0.03 gives 2.0 unless the range maximum is lower.
      double filter = 0.5;
      if (peakWidth >= 0.002)
      {
        filter = 0.5;
      }

      if (peakWidth >= 0.005)
      {
        filter = 0.5;
      }

      if (peakWidth >= 0.009)
      {
        filter = 0.5;
      }

      if (peakWidth >= 0.012)
      {
        filter = 1.0;
      }

      if (peakWidth >= 0.023)
      {
        filter = 2.0;
      }

      if (peakWidth >= 0.045)
      {
        filter = 3.6;
      }

      if (peakWidth >= 0.112)
      {
        filter = 5.0;
      }

      double minFilter = FilterType.Range.Minimum;
      double maxFilter = FilterType.Range.Maximum;

      if (filter > maxFilter)
      {
        filter = maxFilter;
      }
      if (filter < minFilter)
      {
        filter = minFilter;
      }
      return filter;
    }

    public void UpdateChannelConstraints()
    {
      // MaxDcr has to be set before the list is rebuilt, because GetAllowedDcrValues filters on
      // it; with MaxDcr still at 0 the list would come out empty. AddRange enumerates the filter
      // at once.
      UpdateMaxDcr(DcrType.Range.Maximum);
      m_PreferredDcrList.Clear();
      m_PreferredDcrList.AddRange(GetAllowedDcrValues());
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Called only when a value actually changes; while the base constructor runs, no handler can
    /// be attached yet.
    /// </summary>
    private void RaisePropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private IEnumerable<double> GetAllowedDcrValues()
    {
      return s_DataCollectionRateValues.Where(value => (value >= MinDcr) && (value <= MaxDcr));
    }

    /// <summary>
    /// Rounds the limit down to DcrType.Digits decimals, so 12.345 with 2 digits becomes 12.34,
    /// then keeps the smaller of that and the range maximum.
    /// </summary>
    private void UpdateMaxDcr(double maxDcrConstraint)
    {
      double precisionFactor = Math.Pow(10.0, DcrType.Digits);
      maxDcrConstraint = Math.Floor(maxDcrConstraint * precisionFactor) / precisionFactor;
      double maxPossibleDcr = DcrType.Range.Maximum;
      MaxDcr = maxDcrConstraint < maxPossibleDcr ? maxDcrConstraint : maxPossibleDcr;
    }

    /// <summary>
    /// Returns the largest listed rate that does not exceed the given rate: 11.1 against 2, 5, 10,
    /// 20 stops at 20 and returns 10. A rate below the second entry returns the first entry, even
    /// when it is below that one too, and a rate at or above the last entry returns the last.
    /// </summary>
    private double GetPreferredDcrValue(double dataCollectionRate)
    {
      for (int index = 1; index < m_PreferredDcrList.Count; index++)
      {
        if (dataCollectionRate < m_PreferredDcrList[index])
        {
          return m_PreferredDcrList[index - 1];
        }
      }

      return m_PreferredDcrList[m_PreferredDcrList.Count - 1];
    }

    public static class PropertyName
    {
      public const string MinPeakWidth = "MinPeakWidth";
      public const string MinDcr = "MinDcr";
      public const string MaxDcr = "MaxDcr";
    }
  }
}
