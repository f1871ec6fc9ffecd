/*
 * Computes a suggested data collection rate from a peak width for the one numeric property read
 * from the device symbol at construction, and reports that property and its display name. Calls
 * for any other property throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  internal class DcrCalculator : IDcrCalculator
  {
    public DcrCalculator(ISymbol deviceSymbol)
    {
      DcrProperty = deviceSymbol.Child("Data_Collection_Rate") as INumericProperty;
    }

    public INumericProperty DcrProperty { get; private set; }

    private const double SamplesPerPeak = 20.0;

    public double? CalcValue(double peakWidthMinutes, INumericProperty property)
    {
      if (property == DcrProperty)
      {
        var type = property.ValueType as ITypeNumeric;

        // The rate aims for twenty samples across the peak and is converted from per minute to per
        // second. For example, a 0.1-minute peak gives 20/0.1/60 ≈ 3.33, which is then clamped to
        // the type's range.
        double result = SamplesPerPeak/peakWidthMinutes/60.0;

        // ensure the value is within the range
        if (result > type.Range.Maximum)
          result = type.Range.Maximum;

        if (result < type.Range.Minimum)
          result = type.Range.Minimum;

        return result;
      }
      throw new InvalidOperationException("Unknown property");
    }

    public string GetDisplayName(INumericProperty property)
    {
      if (property == DcrProperty)
      {
        return Properties.Resources.DcrDisplayName;
      }
      throw new InvalidOperationException("Unknown property");
    }


    public IEnumerable<INumericProperty> GetProperties()
    {
      yield return DcrProperty;
    }
  }
}
