using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// Translation functions for Atlas peak feature
    /// </summary>
    internal static class PeakTranslationHelper
    {
        private const int MaxUserEquations = 5;
        /// <summary>
        /// Equation flags start above the low byte. Bits 8 to 12 stand for equations 1 to 5.
        /// </summary>
        private const int LowByteShift = 8;

        /// <summary>
        /// Translate CDF peak features to Torrerix PeakCodes
        /// </summary>
        /// <param name="features"><see cref="T:PeakFeaturesValues"/> representing the features for this peak</param>
        /// <returns>String containing the peak codes for the given features</returns>
        public static string TranslateFeatures(PeakFeaturesValues features)
        {
            // Start peak code with valid peak (PW remains) unless a peak code already specifies it (SV for Skimmed Valley or RV for Rider Valley)
            string peakCode = string.Empty;
            bool flagValid = true;
            // Codes are appended in enum declaration order. The Contains check adds each code at
            // most once.
            foreach (PeakFeaturesValues peakFeature in Enum.GetValues(typeof( PeakFeaturesValues)))
            {                
                // BaselineImmediate together with ConstrainBaseline gives the single code "BB"
                // instead of their two separate codes.
                if (PeakFeaturesValues.PFlag_BaselineImmediate == peakFeature && (features.HasFlag(PeakFeaturesValues.PFlag_BaselineImmediate) && 
                    features.HasFlag(PeakFeaturesValues.PFlag_ConstrainBaseline)))
                {
                    peakCode = peakCode + "BB"; // both valley codes
                    flagValid = false; // Neither VV nor VS, VD, or VR
                    continue;
                }
                else if (PeakFeaturesValues.PFlag_ConstrainBaseline == peakFeature && (features.HasFlag(PeakFeaturesValues.PFlag_BaselineImmediate) &&
                                                                                       features.HasFlag(PeakFeaturesValues.PFlag_ConstrainBaseline)))
                {
                    continue; // Already handled
                }

                if (features.HasFlag(peakFeature))
                {
                    string featureCode = EnumDisplayNameAttribute.GetDisplayName(peakFeature, ',');
                    if (false == peakCode.Contains(featureCode))
                    {
                        peakCode = peakCode + featureCode;
                    }

                    // Skimmed and Rider are represented by SV or RV respectively. Thus, do not need the normal "VV" indicator for this peak
                    if (features.HasFlag(PeakFeaturesValues.PFlag_BaselineImmediate) || features.HasFlag(PeakFeaturesValues.PFlag_ConstrainBaseline) || (features.HasFlag(PeakFeaturesValues.PFlag_Baselined)) || (features.HasFlag(PeakFeaturesValues.PFlag_Faulty)))
                    {
                        flagValid = false;
                    }
                }
            }

            // Torrerix only saves non-problematic peak with the "VV" peak code
            if (true == flagValid)
            {
                // Without those four flags, for example, the result is "VV" followed by the
                // feature codes.
                peakCode = "VV" + peakCode;
            }

            return peakCode;
        }

        /// <summary>
        /// Translation of the user equation warning.
        /// </summary>
        /// <param name="userEqWarning"><see cref="T:QuantWarningValues"/> representing all the warnings with regards to user equations</param>
        /// <returns>Warning string which will be shown in Cobalt and Torrerix</returns>
        public static string TranslateUserEquationWarnings(uint userEqWarning)
        {
            // This string is returned whenever the invalid-equations bit is clear.
            string warning = "No Error";

            if ((userEqWarning & (uint)QuantWarningValues.Warning_UserEquationsInvalid) == (uint)QuantWarningValues.Warning_UserEquationsInvalid)
            {
                StringBuilder warningBuilder = new StringBuilder();
                warningBuilder.Append("E(");

                // XOR clears the known-set invalid bit, and the shift leaves one bit per equation.
                // For example, bits 8 and 10 give "E(1,3)".
                uint indexes = (userEqWarning ^ (uint)QuantWarningValues.Warning_UserEquationsInvalid) >> LowByteShift;

                bool anyError = false;
                // Only five equations are read. If none of their bits is set, the result is "E()".
                for (int i = 0; i < MaxUserEquations; ++i)
                {
                    if ((indexes >> i & 1) > 0)
                    {
                        if (anyError)
                        {
                            warningBuilder.Append(",");
                        }
                        warningBuilder.Append((i + 1).ToString(CultureInfo.InvariantCulture));
                        anyError = true;
                    }
                }
                warningBuilder.Append(")");

                warning = warningBuilder.ToString();
            }

            return warning;

        }
    }
}
