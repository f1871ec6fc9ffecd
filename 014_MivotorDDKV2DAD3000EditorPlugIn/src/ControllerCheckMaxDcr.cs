/*
 * Works out a new maximum data collection rate at most once for each detected change of a
 * parameter that affects it. A caller sets FoundChangedParamInfluencingMaxDcr when such a
 * parameter is assigned. Each check method clears that flag, builds the calculation settings, and
 * has DcrCalculation compute a maximum and turn it into a proposed rate. IssuedErrorMaxDcrOnce
 * stays set from the first time a proposed rate falls below the tracked rate until ResetForBatch.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  /// <summary>
  /// Calculate Maximum for Data Collection Rate (Dcr).
  /// Dcr depends on each device in the system and on the methods done and thus is checked in each stage.
  /// </summary>
  internal class ControllerCheckMaxDcr
  {
    /// <summary>
    /// Every check method returns early while this is false and clears it before calculating, so
    /// repeated calls after a single change calculate only once.
    /// </summary>
    internal bool FoundChangedParamInfluencingMaxDcr;

    internal bool IssuedErrorMaxDcrOnce;

    internal void CheckMaxDcrIfPropertiesChangedAndAnyAcqOn(
      TrackedProperties trackedProperties, string errorMessageTail)
    {
      if (FoundChangedParamInfluencingMaxDcr)
      {
        // Cleared before calculating, so a following call with no new change returns early even if
        // this calculation yields nothing.
        FoundChangedParamInfluencingMaxDcr = false;

        DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings = GenerateMaxDcrCalculationSettings();
        double? proposedDCR = CheckForProposedDataRate(trackedProperties.Dcr, maxDcrCalculationSettings);
        // Example: a tracked Dcr of 200 and a proposed rate of 100 set the flag, while a proposed
        // rate of 200 or null leaves it as it was; the flag is never cleared here.
        if ((proposedDCR < trackedProperties.Dcr) && proposedDCR != null)
        {
          IssuedErrorMaxDcrOnce = true;
        }
      }
    }

    internal double? GetMaxDcrIfPropertiesChanged(TrackedProperties trackedProperties)
    {
      if (FoundChangedParamInfluencingMaxDcr)
      {
        FoundChangedParamInfluencingMaxDcr = false;

        DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings = GenerateMaxDcrCalculationSettings();
        return CheckForProposedDataRate(trackedProperties.Dcr, maxDcrCalculationSettings);
      }
      // Null is returned both when nothing has changed and when the calculation has no maximum, so
      // callers see the two cases alike.
      return null;
    }

    internal double? GetMaxDcrIfPropertiesChangedAndAnyAcqOn(TrackedProperties trackedProperties)
    {
      if (FoundChangedParamInfluencingMaxDcr)
      {
        FoundChangedParamInfluencingMaxDcr = false;

        DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings = GenerateMaxDcrCalculationSettings();
        // Same steps and result as GetMaxDcrIfPropertiesChanged, and it consumes the same change
        // flag.
        return CheckForProposedDataRate(trackedProperties.Dcr, maxDcrCalculationSettings);
      }
      return null;
    }

    private double? CheckForProposedDataRate(double? dcrRecent, DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings)
    {
        double newMaxDCR;
        var result = DcrCalculation.CalculateMaxDCR(maxDcrCalculationSettings);

        // A calculation without a maximum yields null, and no proposed rate is derived.
        if (result.Value == null)
        return null;
        else
        newMaxDCR = result.Value.Value;

      double proposedDCR = DcrCalculation.GetProposedDCRFromCalculatedDCR(newMaxDCR);
      return proposedDCR;
    }

    private DcrCalculation.MaxDcrCalculationSettings GenerateMaxDcrCalculationSettings()
    {
      DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings = new DcrCalculation.MaxDcrCalculationSettings()
      {
          DcrLimit = 200
      };
      return maxDcrCalculationSettings;
    }

    internal void ResetForBatch()
    {
      // Clears only the error latch; a pending change flag is kept.
      IssuedErrorMaxDcrOnce = false;
    }
  }
}
