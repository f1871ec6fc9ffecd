namespace Brimerel.Vanquish
{
    /// <summary>State of a wavelength (grating) calibration (the numbers of the WvlCalibStatus property).</summary>
    public enum GratingCalibrationStatus
    {
        NotStarted = -1,
        Running = 0,
        Done = 1,
        Failed = 2,
    }

    public enum OnOffState
    {
        Off = 0,
        On = 1,
    }

    /// <summary>A switch that may also not be there (e.g. a lamp that is not configured).</summary>
    public enum ON_OFF_NOT_CONFIGURED
    {
        OFF = 0,
        ON = 1,
        NOT_CONFIGURED = 2,
    }

    /// <summary>Acquisition state of a channel (the numbers of its AcqState property).</summary>
    public enum AcquisitionStates
    {
        Off = 0,
        On = 1,
    }
}

namespace Brimerel.Vanquish
{
    /// <summary>
    /// The keys of the diagnostics tests the modules offer (each equal to its name); the driver
    /// maps them to the firmware's names.
    /// </summary>
    public static class Visitor
    {
        public const string Diagnostics_Abort = "Diagnostics_Abort";
        public const string Diagnostics_ExecutionStatus = "Diagnostics_ExecutionStatus";
        public const string Diagnostics_Grating = "Diagnostics_Grating";
        public const string Diagnostics_Grating_AvailabilityFirmware = "Diagnostics_Grating_AvailabilityFirmware";
        public const string Diagnostics_Grating_Comment = "Diagnostics_Grating_Comment";
        public const string Diagnostics_Grating_Limits = "Diagnostics_Grating_Limits";
        public const string Diagnostics_Grating_OverrideFailure = "Diagnostics_Grating_OverrideFailure";
        public const string Diagnostics_Grating_Result = "Diagnostics_Grating_Result";
        public const string Diagnostics_Grating_Status = "Diagnostics_Grating_Status";
        public const string Diagnostics_Intensity = "Diagnostics_Intensity";
        public const string Diagnostics_Intensity_AvailabilityFirmware = "Diagnostics_Intensity_AvailabilityFirmware";
        public const string Diagnostics_Intensity_Comment = "Diagnostics_Intensity_Comment";
        public const string Diagnostics_Intensity_Meas_Limits = "Diagnostics_Intensity_Meas_Limits";
        public const string Diagnostics_Intensity_Meas_Limits_UV = "Diagnostics_Intensity_Meas_Limits_UV";
        public const string Diagnostics_Intensity_Meas_Limits_VIS = "Diagnostics_Intensity_Meas_Limits_VIS";
        public const string Diagnostics_Intensity_OverrideFailure = "Diagnostics_Intensity_OverrideFailure";
        public const string Diagnostics_Intensity_Ref_Limits = "Diagnostics_Intensity_Ref_Limits";
        public const string Diagnostics_Intensity_Ref_Limits_UV = "Diagnostics_Intensity_Ref_Limits_UV";
        public const string Diagnostics_Intensity_Ref_Limits_VIS = "Diagnostics_Intensity_Ref_Limits_VIS";
        public const string Diagnostics_Intensity_Result_Meas_Avg = "Diagnostics_Intensity_Result_Meas_Avg";
        public const string Diagnostics_Intensity_Result_Meas_Max = "Diagnostics_Intensity_Result_Meas_Max";
        public const string Diagnostics_Intensity_Result_Meas_Min = "Diagnostics_Intensity_Result_Meas_Min";
        public const string Diagnostics_Intensity_Result_Ref_Avg = "Diagnostics_Intensity_Result_Ref_Avg";
        public const string Diagnostics_Intensity_Result_Ref_Max = "Diagnostics_Intensity_Result_Ref_Max";
        public const string Diagnostics_Intensity_Result_Ref_Min = "Diagnostics_Intensity_Result_Ref_Min";
        public const string Diagnostics_Intensity_Status = "Diagnostics_Intensity_Status";
        public const string Diagnostics_Shutter = "Diagnostics_Shutter";
        public const string Diagnostics_Shutter_AvailabilityFirmware = "Diagnostics_Shutter_AvailabilityFirmware";
        public const string Diagnostics_Shutter_Comment = "Diagnostics_Shutter_Comment";
        public const string Diagnostics_Shutter_Limits = "Diagnostics_Shutter_Limits";
        public const string Diagnostics_Shutter_OverrideFailure = "Diagnostics_Shutter_OverrideFailure";
        public const string Diagnostics_Shutter_Result = "Diagnostics_Shutter_Result";
        public const string Diagnostics_Shutter_Status = "Diagnostics_Shutter_Status";
    }
}
