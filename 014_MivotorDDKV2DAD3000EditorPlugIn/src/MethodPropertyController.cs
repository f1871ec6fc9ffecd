using System.Collections.Generic;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  /// <summary>
  /// Records DCR assignments from method steps and stores a proposed maximum rate whenever a check
  /// sees a changed DCR.
  /// </summary>
  internal class MethodPropertyController
  {
    private TrackedProperties m_TrackedProperties;

    private readonly ControllerCheckMaxDcr m_ControllerCheckMaxDcr;

    /// <summary>
    /// List containing all transmitted values of maximum Dcr.
    /// </summary>
    internal List<double?> CalculatedMaxDcr;

    internal MethodPropertyController()
    {
      CalculatedMaxDcr = new List<double?>();
      m_TrackedProperties = new TrackedProperties();
      m_ControllerCheckMaxDcr = new ControllerCheckMaxDcr();
    }

    /// <summary>
    /// Reset variables at the beginning of syntax check
    /// </summary>
    internal void InitializePropertiesForSyntaxCheck(ISymbol plugInSymbol, IEditMethod editMethod)
    {
      // The max DCR controller is not replaced, so a pending change flag survives this reset.
      m_TrackedProperties = new TrackedProperties();
      CalculatedMaxDcr = new List<double?>();
    }

    internal void TrackSteps(ISymbolStep step, ISymbol sourceDeviceSymbol)
    {
      IPropertyStep propertyStep = step as IPropertyStep;

      //must only be IPropertyStep, though only assignments are tracked
      if (propertyStep != null)
      {
        // Only property steps can carry a DCR assignment.
        TrackDcr(propertyStep);
      }
    }

    /// <summary>
    /// Tracking currently used Dcr value to be able to validate if it has to be corrected.
    /// </summary>
    /// <param name="assignmentStep">Currently processed step from the internal table</param>
    private void TrackDcr(ISymbolStep assignmentStep)
    {
      if (assignmentStep == null)
        return;

      // This is an ordinal, case-sensitive match on the symbol name.
      if ((assignmentStep.Symbol.Name.Equals("Data_Collection_Rate")))
      {
        // The flag is set before the value is read. A non-numeric value still triggers the next
        // check, which then uses the previously tracked rate.
        m_ControllerCheckMaxDcr.FoundChangedParamInfluencingMaxDcr = true;

        IPropertyStep stepAsPropertyStep = assignmentStep as IPropertyStep;
        if (stepAsPropertyStep != null)
        {
          INumericSymbolValue dcr =
            stepAsPropertyStep.SymbolValue as INumericSymbolValue;
          if (dcr != null)
          {
            TrackedProperties.Dcr = dcr.Value;
          }
        }
      }
    }

    /// <summary>
    /// Used in InstrumentSetupStage (everytime) and OnlineRuntimeStage (only if device is in idle)
    /// </summary>
    internal void CheckInInstrumentSetupStage()
    {
      double? newMaxDcr = GetMaxDcrIfPropertiesChanged();

      // Null means no change since the last check or no result. Only results are stored.
      if (newMaxDcr != null)
        CalculatedMaxDcr.Add(newMaxDcr);
    }

    /// <summary>
    /// Used in RuntimeStages(Injection & OnlineRuntimeStage, regardless of the device state)
    /// </summary>
    internal void CheckAllStages()
    {
      // Either check consumes the change flag, so one DCR change adds at most one entry.
      double? newMaxDcr = GetMaxDcrIfPropertiesChangedAndAnyAcqOn();

      if (newMaxDcr != null)
        CalculatedMaxDcr.Add(newMaxDcr);
    }

    private double? GetMaxDcrIfPropertiesChangedAndAnyAcqOn()
    {
      return m_ControllerCheckMaxDcr.GetMaxDcrIfPropertiesChangedAndAnyAcqOn(TrackedProperties);
    }

    private double? GetMaxDcrIfPropertiesChanged()
    {
      return m_ControllerCheckMaxDcr.GetMaxDcrIfPropertiesChanged(TrackedProperties);
    }

    private TrackedProperties TrackedProperties
    {
      get { return m_TrackedProperties; }
    }

    private ControllerCheckMaxDcr ControllerCheckMaxDcr
    {
      get { return m_ControllerCheckMaxDcr; }
    }
  }
}
