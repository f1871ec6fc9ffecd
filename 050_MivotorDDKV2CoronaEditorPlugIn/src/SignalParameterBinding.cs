/*
 * Binds a user-entered peak width to a suggested data collection rate and filter value and formats
 * them as strings for the editor. The rate range and preferred rate list come from
 * SignalParameterCalculatorBase and are refreshed on construction, and the peak width starts at
 * 0.02.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  internal class SignalParameterBinding : SignalParameterCalculatorBase
  {
    private const double DefaultPeakWidth = 0.02;
    private double m_PeakWidth;

    public SignalParameterBinding(INumericProperty dcrProperty, INumericProperty filterProperty)
      : base(dcrProperty, filterProperty)
    {
      UpdateChannelConstraints();
      m_PeakWidth = DefaultPeakWidth;
    }

    /// <summary>
    /// Gives text such as [0.001..min] in the current culture; the upper end is the literal word
    /// min.
    /// </summary>
    public string PeakWidthRangeBindingValue
    {
      get
      {
        var bindingValueStart = MinPeakWidth.ToString(NumberFormatInfo.CurrentInfo);
        return String.Format("[{0}..min]", bindingValueStart);
      }
    }

    public string PeakWidthBindingValue
    {
      get
      {
        return m_PeakWidth.ToString(NumberFormatInfo.CurrentInfo);
      }
      // Invalid text throws the FormatException from TryParsePeakWidth and keeps the previous peak
      // width.
      set
      {
        double peakwidth;
        Exception e = TryParsePeakWidth(value, out peakwidth);
        if (e != null)
        {
          throw e;
        }

        m_PeakWidth = peakwidth;
      }
    }

    /// <summary>
    /// Blank or whitespace-only text, unparsable text and negative numbers all return an error,
    /// while zero is accepted. Parsing uses the current culture, the same as the getter, so a shown
    /// value can be typed back.
    /// </summary>
    public FormatException TryParsePeakWidth(string text, out double peakWidth)
    {
      // Allow empty strings to return a certain error
      if (text.Trim().Length == 0)
      {
        peakWidth = 0.0;
        return new FormatException(Properties.Resources.InvalidValueErrorMessage);
      }

      if (Double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture.NumberFormat, out peakWidth) &&
          peakWidth >= 0.0)
      {
        return null;
      }

      return new FormatException(Properties.Resources.InvalidValueErrorMessage);
    }

    public IEnumerable<string> PreferredDcrBindingList
    {
      get
      {
        // m_PreferredDcrList is defined in SignalParameterCalculatorBase.
        foreach (double value in PreferredDcrValues)
        {
          yield return DcrType.ToString(value, FormatInfo.DefaultFormat);
        }
      }
    }

    /// <summary>
    /// The unit is appended directly after the maximum, with no space.
    /// </summary>
    public string DcrValueRange
    {
      get
      {
        var min = DcrType.ToString(MinDcr, FormatInfo.DefaultFormat);
        var max = DcrType.ToString(MaxDcr, FormatInfo.DefaultFormat);
        return String.Format("[{0}..{1}{2}]", min, max, DcrType.DefaultUnit);
      }
    }

    /// <summary>
    /// These getters all use the stored peak width. With the default 0.02 the computed rate is
    /// about 11.1, so a preferred list of 2, 5, 10, 20 and so on yields 10, and the filter is 1.0
    /// before clamping.
    /// </summary>
    public double GetPreferredDcr()
    {
      return GetPreferredDcrFromPeakWidth(m_PeakWidth);
    }

    public double GetPreferredFilter()
    {
      return GetFilter(m_PeakWidth);
    }

    public string GetPreferredDcrBindingValue(FormatInfo formatInfo)
    {
      return DcrType.ToString(GetPreferredDcrFromPeakWidth(m_PeakWidth), formatInfo);
    }

    public string GetFilterBindingValue(FormatInfo formatInfo)
    {
      return FilterType.ToString(GetFilter(m_PeakWidth), formatInfo);
    }
  }
}
