/*
 * Builds a static lookup table that turns Visitor's diagnostics identifiers into dot-separated
 * firmware token paths of the form Diagnostics.<component>.<item>. It covers a top-level abort and
 * execution status, plus grating, intensity and shutter groups. The table is built once, when the
 * class is first used, and is then shared by every caller in the process.
 */
using System.Collections.Generic;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Has no access modifier, so it is internal and can only be reached from inside this assembly.
    /// </summary>
    static class FwTokens
    {
        #region [Diagnostics Tokens]

        /// <summary>
        /// Keys are Visitor constants and values are the firmware-side names, but the two spellings
        /// differ. For example, Diagnostics_Intensity_Meas_Limits_UV becomes
        /// Diagnostics.Intensity.Limits.Meas.UV, and each *_AvailabilityFirmware key maps to a name
        /// that drops Firmware. A new entry must therefore copy the firmware spelling rather than
        /// derive it from the key. The collection initializer calls Add, so two keys with equal
        /// values would throw while the class initializes.
        /// </summary>
        internal static Dictionary<string, string> DiagnosticsFwToken = new Dictionary<string, string>
        {
            { Visitor.Diagnostics_Abort, "Diagnostics.Abort" },
            { Visitor.Diagnostics_ExecutionStatus, "Diagnostics.ExecutionStatus" },

            { Visitor.Diagnostics_Grating, "Diagnostics.Grating" },
            { Visitor.Diagnostics_Grating_AvailabilityFirmware, "Diagnostics.Grating.Availability" },
            { Visitor.Diagnostics_Grating_Comment, "Diagnostics.Grating.Comment" },
            { Visitor.Diagnostics_Grating_Limits, "Diagnostics.Grating.Limits" },
            { Visitor.Diagnostics_Grating_OverrideFailure, "Diagnostics.Grating.OverrideFailure" },
            { Visitor.Diagnostics_Grating_Result, "Diagnostics.Grating.Result" },
            { Visitor.Diagnostics_Grating_Status, "Diagnostics.Grating.Status" },

            { Visitor.Diagnostics_Intensity, "Diagnostics.Intensity" },
            { Visitor.Diagnostics_Intensity_AvailabilityFirmware, "Diagnostics.Intensity.Availability" },
            { Visitor.Diagnostics_Intensity_Comment, "Diagnostics.Intensity.Comment" },
            { Visitor.Diagnostics_Intensity_Meas_Limits, "Diagnostics.Intensity.Limits.Meas" },
            { Visitor.Diagnostics_Intensity_Meas_Limits_UV, "Diagnostics.Intensity.Limits.Meas.UV" },
            { Visitor.Diagnostics_Intensity_Meas_Limits_VIS, "Diagnostics.Intensity.Limits.Meas.VIS" },
            { Visitor.Diagnostics_Intensity_OverrideFailure, "Diagnostics.Intensity.OverrideFailure" },
            { Visitor.Diagnostics_Intensity_Ref_Limits, "Diagnostics.Intensity.Limits.Ref" },
            { Visitor.Diagnostics_Intensity_Ref_Limits_UV, "Diagnostics.Intensity.Limits.Ref.UV" },
            { Visitor.Diagnostics_Intensity_Ref_Limits_VIS, "Diagnostics.Intensity.Limits.Ref.VIS" },
            { Visitor.Diagnostics_Intensity_Result_Meas_Avg, "Diagnostics.Intensity.Result.Meas.Avg" },
            { Visitor.Diagnostics_Intensity_Result_Meas_Max, "Diagnostics.Intensity.Result.Meas.Max" },
            { Visitor.Diagnostics_Intensity_Result_Meas_Min, "Diagnostics.Intensity.Result.Meas.Min" },
            { Visitor.Diagnostics_Intensity_Result_Ref_Avg, "Diagnostics.Intensity.Result.Ref.Avg" },
            { Visitor.Diagnostics_Intensity_Result_Ref_Max, "Diagnostics.Intensity.Result.Ref.Max" },
            { Visitor.Diagnostics_Intensity_Result_Ref_Min, "Diagnostics.Intensity.Result.Ref.Min" },
            { Visitor.Diagnostics_Intensity_Status, "Diagnostics.Intensity.Status" },

            { Visitor.Diagnostics_Shutter, "Diagnostics.Shutter" },
            { Visitor.Diagnostics_Shutter_AvailabilityFirmware, "Diagnostics.Shutter.Availability" },
            { Visitor.Diagnostics_Shutter_Comment, "Diagnostics.Shutter.Comment" },
            { Visitor.Diagnostics_Shutter_Limits, "Diagnostics.Shutter.Limits" },
            { Visitor.Diagnostics_Shutter_OverrideFailure, "Diagnostics.Shutter.OverrideFailure" },
            { Visitor.Diagnostics_Shutter_Result, "Diagnostics.Shutter.Result" },
            { Visitor.Diagnostics_Shutter_Status, "Diagnostics.Shutter.Status" }
        };

        #endregion
    }
}
