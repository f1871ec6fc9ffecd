/*
 * Holds the fixed values a pump driver uses to build its devices: default device, channel and
 * solvent names, name limits, polling intervals, and for each property or command its name, help
 * text, value range, named values, digit count, unit and audit level. Nearly every member is a
 * get-only static property whose expression runs again on every read. Some return a new object per
 * read (a CommType) or build text per read from UnitConversion or the Resources class. Several
 * defaults forward to another member, so changing the source value, such as PressureUnitsBar or
 * DemoModeDeviceId, changes every default built on it. The four home-trigger members are public
 * static fields instead, so any code can reassign them and later readers see the new value.
 */
using System;

using Mivotor.Torrerix.Symbols;

using Flux.Rheos.Driver;
using Flux.Torrerix.Fluspeed.Shared.Properties;
using CmHelpers;

namespace Flux.Torrerix.Fluspeed.Shared
{
    /// <summary>
    /// A static class, so it cannot be instantiated and has no instance state; the only mutable
    /// members are the four home-trigger fields, and everything else is recomputed on each access.
    /// </summary>
    public static class Definitions
    {
        // ----- Driver world -----

        // - Other -
        // Here the friendly form
        public static string DriverFriendlyName { get { return "LPG-3400XRS Pump"; } }
        // Stored in configuration data to distinguish between versions on upgrade
        public static int CurrentVersion { get { return 1; } }
        /// <summary>
        /// Base literal for the pressure unit; DefaultPressureUnits returns this value, and
        /// PressurePropertyDefaultUnits further down returns DefaultPressureUnits, so editing this
        /// one string changes all three results.
        /// </summary>
        public static string PressureUnitsBar { get { return "bar"; } }
        public static string DefaultPressureUnits { get { return PressureUnitsBar; } }
        // Default device names
        public static string DefaultPumpDeviceName { get { return "Pump"; } }
        /// <summary>
        /// Both default names contain only characters that ValidDeviceNameRegex accepts and are
        /// well under the 24-character limits below. The service and wellness name formats further
        /// down take a name like this one, e.g. "PumpModule" becomes "PumpModule_Service".
        /// </summary>
        public static string DefaultPumpModuleDeviceName { get { return "PumpModule"; } }
        // Default solvent names
        public static string DefaultSolventAName { get { return "%A"; } }
        /// <summary>
        /// Each default solvent name is two characters, far below SolventNameMaxLength of 30. The %
        /// character is one of those that ValidDeviceNameRegex lists, so these names also pass the
        /// device-name pattern.
        /// </summary>
        public static string DefaultSolventBName { get { return "%B"; } }
        public static string DefaultSolventCName { get { return "%C"; } }
        public static string DefaultSolventDName { get { return "%D"; } }
        // Default device ID
        public static string DemoModeDeviceId { get { return "123456789"; } }
        /// <summary>
        /// DefaultDeviceId simply forwards to DemoModeDeviceId, so the default and the demo
        /// identifier are always the same string; changing the demo literal changes the default
        /// too.
        /// </summary>
        public static string DefaultDeviceId { get { return DemoModeDeviceId; } }
        // Default comm type (configuration wizard)
        public static CommType DefaultCommType { get { return new CommType(CommTypeCode.Serial); } }
        // Default demo mode (configuration wizard)
        public static bool DefaultDemoMode { get { return false; } }
        /// <summary>
        /// Unlike the surrounding getters, these four are writable public static fields. An
        /// assignment anywhere in the process changes the value every later reader gets, and
        /// nothing in this class resets them.
        /// </summary>
        public static bool DefaultUseHomeTriggerSignal = true;
        /// <summary>
        /// The 500 ms default lies inside the window set by the Min and Max fields, 10 ms to 10000
        /// ms. Those bounds are only values here and are not enforced by this class, so any range
        /// check happens in the code that reads them.
        /// </summary>
        public static TimeSpan DefaultHomeTriggerSignalDuration = TimeSpan.FromMilliseconds(500.0);
        public static TimeSpan MinHomeTriggerSignalDuration = TimeSpan.FromMilliseconds(10.0);
        public static TimeSpan MaxHomeTriggerSignalDuration = TimeSpan.FromMilliseconds(10000.0);
        // Default pressure channel
        public static string DefaultPressureChannelName { get { return "Pump_Pressure"; } }
        public static string PressureChannelType { get { return "Pressure"; } }
        /// <summary>
        /// PressureChannelId is a fixed GUID-format string returned unchanged on every read; this
        /// class never parses it, so callers receive it as plain text.
        /// </summary>
        public static string PressureChannelId { get { return "C94A48DA-34AD-4143-92FA-BCAE42DB05BC"; } }
        public static bool DefaultPressureChannelEnabled { get { return true; } }
        public static double DefaultPressureChannelFactor { get { return 1.0; } }
        // Default input port name format
        public static string DefaultInputPortNameFormat { get { return "Pump_Input_{0}"; } }
        // Valid device name regex
        public static string ValidDeviceNameRegex { get { return "^[a-zA-Z0-9_%]+$"; } }
        // Max lengths for device names
        public static int PumpModuleDeviceNameMaxLength { get { return 24; } }
        /// <summary>
        /// All four name limits are 24 characters. ValidDeviceNameRegex above is anchored with ^
        /// and $ and uses +, so the whole name must be letters, digits, underscore or %, and an
        /// empty name or one with a space or hyphen fails. A port name built from "Pump_Input_{0}"
        /// with index 3 gives "Pump_Input_3", 12 characters, which passes both the pattern and the
        /// limit.
        /// </summary>
        public static int PumpDeviceNameMaxLength { get { return 24; } }
        public static int ChannelNameMaxLength { get { return 24; } }
        public static int InputPortNameMaxLength { get { return 24; } }
        // Max lengths for solvent names
        public static int SolventNameMaxLength { get { return 30; } }
        // Max supported gradient line time
        public static double MaxSupportedGradientLineTime { get { return 655.35; } }
        // Min supported gradient line time resolution
        public static double MinSupportedGradientLineTimeResolution { get { return 0.01; } }
        // Device enumeration delay
        public static int DeviceEnumerationDelay { get { return 2000; } }
        // Hardware capabilities delay
        public static int HardwareCapabilitiesDelay { get { return 2000; } }
        // Standby delay
        public static int StandbyDelay { get { return 2000; } }

        // ----- PropertyWrapper/CommandWrapper polling -----

        public static string PumpModuleDeviceHelpText { get { return Resources.PumpModuleDeviceHelpText; } }
        // CommWrapper polling interval
        public static int CommWrapperPollingInterval { get { return 10; } }
        // CommWrapper update interval for high priority
        public static TimeSpan PriorityBPropertiesUpdateInterval { get { return TimeSpan.FromMilliseconds( 1000 ); } }
        // CommWrapper update interval for low priority
        public static TimeSpan PriorityCPropertiesUpdateInterval { get { return TimeSpan.FromMilliseconds( 10000 ); } }
        /// <summary>
        /// The pressure channel refresh is 1000 ms, the same as the priority B interval and a tenth
        /// of the 10000 ms priority C interval. CommWrapperPollingInterval and the three 2000
        /// delays above are plain ints rather than TimeSpans, so their unit is fixed by the code
        /// that consumes them.
        /// </summary>
        public static TimeSpan PressureChannelUpdateInterval { get { return TimeSpan.FromMilliseconds( 1000 ); } }
        /// <summary>
        /// Plain int threshold of 5; this class only supplies the number and does no counting of
        /// errors itself.
        /// </summary>
        public static int MaxConnectionErrorCount { get { return 5; } }

        // ModelNo
        public static int ModelNoPropertyLength { get { return 20; } }
        /// <summary>
        /// The model number is a separate literal from DriverFriendlyName even though that name
        /// begins with the same model text, so renaming the model means editing both. At 11
        /// characters the value fits ModelNoPropertyLength of 20.
        /// </summary>
        public static string ModelNoPropertyValue { get { return "LPG-3400XRS"; } }
        /// <summary>
        /// AuditLevel values are combined with the bitwise | operator, so each level pairs an
        /// access flag (ReadOnly or ReadWrite) with a category flag. Here, as for ModelVariant and
        /// FirmwareVersion, the category is DeviceAc.
        /// </summary>
        public static AuditLevel ModelNoPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceAc; } }

        // ModelVariant
        public static int ModelVariantPropertyMinValue { get { return 2; } }
        /// <summary>
        /// Min and max are both 2, so the range admits exactly one value, the 2 that carries the
        /// single named value below. Any further variant value would fall outside this range unless
        /// both bounds change.
        /// </summary>
        public static int ModelVariantPropertyMaxValue { get { return 2; } }
        public static int ModelVariantPropertyValueLpg { get { return 2; } }
        public static string ModelVariantPropertyNamedValueLpg { get { return "LPG"; } }
        public static string ModelVariantPropertyName { get { return "ModelVariant"; } }
        /// <summary>
        /// Help texts are not literals: each read goes to the matching Resources property, so the
        /// text returned is whatever that class supplies at the time of the call.
        /// </summary>
        public static string ModelVariantPropertyHelpText { get { return Resources.ModelVariantPropertyHelpText; } }
        public static AuditLevel ModelVariantPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceAc; } }

        // FirmwareVersion
        public static string FirmwareVersionPropertyName { get { return "FirmwareVersion"; } }
        public static string FirmwareVersionPropertyHelpText { get { return Resources.FirmwareVersionPropertyHelpText; } }
        /// <summary>
        /// FirmwareVersion text is limited to 6 characters and SerialNo below to 11. Both are
        /// read-only, but the serial number is filed under DeviceSer rather than DeviceAc.
        /// </summary>
        public static int FirmwareVersionPropertyLength { get { return 6; } }
        public static AuditLevel FirmwareVersionPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceAc; } }

        // SerialNo
        public static int SerialNoPropertyLength { get { return 11; } }
        public static AuditLevel SerialNoPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceSer; } }

        // Ready
        public static int ReadyPropertyMinValue { get { return 0; } }
        /// <summary>
        /// Ready follows the two-state pattern also used by Alarm, Leak, LeakSensorMode, Degasser,
        /// DegasserVacuum, Purge and State: the range is 0 to 1, and each of the two values has its
        /// own display name.
        /// </summary>
        public static int ReadyPropertyMaxValue { get { return 1; } }
        public static string ReadyPropertyNamedValueNotReady { get { return "NotReady"; } }
        /// <summary>
        /// A value of 0 maps to NotReady and 1 to Ready. Any other int lies outside the 0 to 1
        /// range and has no name.
        /// </summary>
        public static int ReadyPropertyValueNotReady { get { return 0; } }
        public static string ReadyPropertyNamedValueReady { get { return "Ready"; } }
        public static int ReadyPropertyValueReady { get { return 1; } }
        public static AuditLevel ReadyPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }

        // Alarm
        public static string AlarmPropertyName { get { return "Alarm"; } }
        public static string AlarmPropertyHelpText { get { return Resources.AlarmPropertyHelpText; } }
        public static int AlarmPropertyMinValue { get { return 0; } }
        public static int AlarmPropertyMaxValue { get { return 1; } }
        public static string AlarmPropertyNamedValueOff { get { return "Off"; } }
        public static int AlarmPropertyValueOff { get { return 0; } }
        public static string AlarmPropertyNamedValueOn { get { return "On"; } }
        public static int AlarmPropertyValueOn { get { return 1; } }
        public static AuditLevel AlarmPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }

        // Brightness
        public static string BrightnessPropertyUnit { get { return "%"; } }
        /// <summary>
        /// Brightness and Contrast share the same 0 to 100 range with a "%" unit. Both are
        /// read-write under DeviceSet, unlike the read-only state properties around them.
        /// </summary>
        public static int BrightnessPropertyMinValue { get { return 0; } }
        public static int BrightnessPropertyMaxValue { get { return 100; } }
        public static string BrightnessPropertyName { get { return "Brightness"; } }
        public static string BrightnessPropertyHelpText { get { return Resources.BrightnessPropertyHelpText; } }
        public static AuditLevel BrightnessPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceSet; } }

        // Contrast
        public static string ContrastPropertyUnit { get { return "%"; } }
        public static int ContrastPropertyMinValue { get { return 0; } }
        public static int ContrastPropertyMaxValue { get { return 100; } }
        public static string ContrastPropertyName { get { return "Contrast"; } }
        public static string ContrastPropertyHelpText { get { return Resources.ContrastPropertyHelpText; } }
        public static AuditLevel ContrastPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceSet; } }

		// Leak
        public static int LeakPropertyMinValue { get { return 0; } }
        public static int LeakPropertyMaxValue { get { return 1; } }
		/// <summary>
		/// The property name and the name for value 1 are both "Leak", so the text alone does not
		/// show which one is meant; the integers 0 and 1 tell the two states apart.
		/// </summary>
		public static string LeakPropertyName { get { return "Leak"; } }
		public static string LeakPropertyHelpText { get { return Resources.LeakPropertyHelpText; } }
		public static string LeakPropertyNamedValueNoLeak { get { return "NoLeak"; } }
		public static int LeakPropertyValueNoLeak { get { return 0; } }
		public static string LeakPropertyNamedValueLeak { get { return "Leak"; } }
		public static int LeakPropertyValueLeak { get { return 1; } }
        public static AuditLevel LeakPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }

		// LeakSensorMode
        public static int LeakSensorModePropertyMinValue { get { return 0; } }
        public static int LeakSensorModePropertyMaxValue { get { return 1; } }
		/// <summary>
		/// LeakSensorMode is the writable counterpart to Leak. It has the same 0 to 1 range but is
		/// ReadWrite, with 0 named Disabled and 1 named Enabled.
		/// </summary>
		public static string LeakSensorModePropertyName { get { return "LeakSensorMode"; } }
		public static string LeakSensorModePropertyHelpText { get { return Resources.LeakSensorModePropertyHelpText; } }
		public static string LeakSensorModePropertyNamedValueDisabled { get { return "Disabled"; } }
		public static int LeakSensorModePropertyValueDisabled { get { return 0; } }
		public static string LeakSensorModePropertyNamedValueEnabled { get { return "Enabled"; } }
		public static int LeakSensorModePropertyValueEnabled { get { return 1; } }
        public static AuditLevel LeakSensorModePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

		// Degasser
        public static int DegasserPropertyMinValue { get { return 0; } }
        public static int DegasserPropertyMaxValue { get { return 1; } }
		public static string DegasserPropertyName { get { return "Degasser"; } }
		public static string DegasserPropertyHelpText { get { return Resources.DegasserPropertyHelpText; } }
		/// <summary>
		/// The Off and On strings repeat literals used by Alarm, Purge and State. Each is a
		/// separate getter, so changing one of them leaves the others as they are.
		/// </summary>
		public static string DegasserPropertyNamedValueOff { get { return "Off"; } }
		public static int DegasserPropertyValueOff { get { return 0; } }
		public static string DegasserPropertyNamedValueOn { get { return "On"; } }
		public static int DegasserPropertyValueOn { get { return 1; } }
        public static AuditLevel DegasserPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }

        // DegasserVacuum
        public static int DegasserVacuumPropertyMinValue { get { return 0; } }
        public static int DegasserVacuumPropertyMaxValue { get { return 1; } }
		public static string DegasserVacuumPropertyName { get { return "DegasserVacuum"; } }
		public static string DegasserVacuumPropertyHelpText { get { return Resources.DegasserVacuumPropertyHelpText; } }
		/// <summary>
		/// Here 0 is named NotOK and 1 is named OK. In Alarm and Leak, by contrast, value 1 carries
		/// the names On and Leak.
		/// </summary>
		public static string DegasserVacuumPropertyNamedValueNotOk { get { return "NotOK"; } }
		public static int DegasserVacuumPropertyValueNotOk { get { return 0; } }
		public static string DegasserVacuumPropertyNamedValueOk { get { return "OK"; } }
		public static int DegasserVacuumPropertyValueOk { get { return 1; } }
        public static AuditLevel DegasserVacuumPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }

        // Standby
        public static string StandbyPropertyName { get { return "Standby"; } }
        public static string StandbyPropertyHelpText { get { return Resources.StandbyPropertyHelpText; } }
        /// <summary>
        /// Standby and RearSealWashPump get only a name, a help text and an audit level here, with
        /// no range or named values. Both use ReadWrite with the NoneDF category.
        /// </summary>
        public static AuditLevel StandbyPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.NoneDF; } }

		// RearSealWashPump
        public static string RearSealWashPumpPropertyName { get { return "RearSealWashPump"; } }
		public static string RearSealWashPumpPropertyHelpText { get { return Resources.RearSealWashPumpPropertyHelpText; } }
        public static AuditLevel RearSealWashPumpPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.NoneDF; } }

		// Curve
        public static string CurvePropertyName { get { return "Curve"; } }
		public static string CurvePropertyHelpText { get { return Resources.CurvePropertyHelpText; } }
		public static string CurvePropertyNamedValueLinear { get { return "Linear"; } }
		/// <summary>
		/// Curve has a single legal value: min, max and the Linear value are all 5, so 0 to 4 are
		/// outside the range.
		/// </summary>
		public static int CurvePropertyValueLinear { get { return 5; } }
		public static int CurvePropertyMinValue { get { return 5; } }
		public static int CurvePropertyMaxValue { get { return 5; } }
        public static AuditLevel CurvePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

		// Response
        public static string ResponsePropertyName { get { return "Response"; } }
		public static string ResponsePropertyHelpText { get { return Resources.ResponsePropertyHelpText; } }
		/// <summary>
		/// Response text is capped at 64 characters, the same as
		/// SendRequestCommandRequestParameterMaxLength below. The two limits are separate literals,
		/// so they stay equal only if both are edited together.
		/// </summary>
		public static int ResponsePropertyLength { get { return 64; } }
        public static AuditLevel ResponsePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceApp; } }

        // ResponseCode
        public static string ResponseCodePropertyName { get { return "ResponseCode"; } }
        public static string ResponseCodePropertyHelpText { get { return Resources.ResponseCodePropertyHelpText; } }
        public static int ResponseCodePropertyMinValue { get { return 0; } }
        /// <summary>
        /// ResponseCode covers 0 to 3, and each of the four values has a name, so every in-range
        /// code maps to exactly one label; for example, 2 maps to ReadableNotUnderstood.
        /// </summary>
        public static int ResponseCodePropertyMaxValue { get { return 3; } }
        public static string ResponseCodePropertyNamedValueUnderstoodAndExecuted { get { return "UnderstoodAndExecuted"; } }
        public static int ResponseCodePropertyValueUnderstoodAndExecuted { get { return 0; } }
        public static string ResponseCodePropertyNamedValueUnderstoodNotExecuted { get { return "UnderstoodNotExecuted"; } }
        public static int ResponseCodePropertyValueUnderstoodNotExecuted { get { return 1; } }
        public static string ResponseCodePropertyNamedValueReadableNotUnderstood { get { return "ReadableNotUnderstood"; } }
        public static int ResponseCodePropertyValueReadableNotUnderstood { get { return 2; } }
        public static string ResponseCodePropertyNamedValueNotUnderstood { get { return "NotUnderstood"; } }
        public static int ResponseCodePropertyValueNotUnderstood { get { return 3; } }
        public static AuditLevel ResponseCodePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceApp; } }

        // AlarmOffCommand
        public static string AlarmOffCommandName { get { return "AlarmOff"; } }
        public static string AlarmOffCommandHelpText { get { return Resources.AlarmOffCommandHelpText; } }
        /// <summary>
        /// All three commands are ReadWrite, but they use different categories: AlarmOff uses
        /// DeviceState, ClearDisplayError uses DeviceSet and SendRequest uses DeviceApp.
        /// </summary>
        public static AuditLevel AlarmOffCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

        // ClearDisplayErrorCommand
        public static string ClearDisplayErrorCommandName { get { return "ClearDisplayError"; } }
        public static string ClearDisplayErrorCommandHelpText { get { return Resources.ClearDisplayErrorCommandHelpText; } }
        public static AuditLevel ClearDisplayErrorCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceSet; } }

        // SendRequestCommand
        public static string SendRequestCommandName { get { return "SendRequest"; } }
        public static string SendRequestCommandHelpText { get { return Resources.SendRequestCommandHelpText; } }
        public static AuditLevel SendRequestCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceApp; } }

        // - SendRequestCommand parameters -
        // Request
        public static string SendRequestCommandRequestParameterName { get { return "Request"; } }
        public static string SendRequestCommandRequestParameterHelpText { get { return Resources.SendRequestCommandRequestParameterHelpText; } }
        public static int SendRequestCommandRequestParameterMaxLength { get { return 64; } }

        // ----- General -----

        public static AuditLevel PumpDeviceAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }
        public static string PumpDeviceHelpText { get { return Resources.PumpDeviceHelpText; } }

        // - Pressure (ULM & LLM) -
        public static int PsiPressurePropertyDigitCount { get { return 0; } }
        public static int BarPressurePropertyDigitCount { get { return 1; } }
        public static int MpaPressurePropertyDigitCount { get { return 2; } }
        public static int GenericPressurePropertyDigitCount { get { return 1; } }
        /// <summary>
        /// Pressure is described as a struct with separate help texts for the value and for its
        /// lower and upper limits. The struct name "Pressure" equals PressureChannelType, but the
        /// two are independent literals.
        /// </summary>
        public static string PressureStructName { get { return "Pressure"; } }
        public static string PressureStructHelpText { get { return Resources.PressureStructHelpText; } }
        public static string PressurePropertyHelpText { get { return Resources.PressurePropertyHelpText; } }
        public static string PressureLowerLimitPropertyHelpText { get { return Resources.PressureLowerLimitPropertyHelpText; } }
        public static string PressureUpperLimitPropertyHelpText { get { return Resources.PressureUpperLimitPropertyHelpText; } }
        public static string PressurePropertyDefaultUnits { get { return DefaultPressureUnits; } }

        // - SolventCompressibility -
        public static int SolventCompressibilityPropertyDigitCount { get { return 6; } }
        /// <summary>
        /// The bounds are ±3.4028234663852886E+38, which is float.MaxValue written as a double, so
        /// any finite single-precision value passes a range check. SealFriction below uses the same
        /// pair of bounds.
        /// </summary>
        public static double SolventCompressibilityPropertyMinValue { get { return -3.4028234663852886E+38; } }
        public static double SolventCompressibilityPropertyMaxValue { get { return 3.4028234663852886E+38; } }
        /// <summary>
        /// The unit is a fixed literal, whereas RunTime, CamPosition, Flow, PurgeTime, PurgeFlow
        /// and the day-based intervals get their unit names from UnitConversion.PhysUnitName.
        /// </summary>
        public static string SolventCompressibilityPropertyUnit { get { return "1e-13 m2/N"; } }
        public static string SolventCompressibilityPropertyName { get { return "SolventCompressibility"; } }
        public static string SolventCompressibilityPropertyHelpText { get { return Resources.SolventCompressibilityPropertyHelpText; } }
        public static AuditLevel SolventCompressibilityPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceDmqv; } }

        // - SealFriction -
        public static int SealFrictionPropertyDigitCount { get { return 6; } }
        public static double SealFrictionPropertyMinValue { get { return -3.4028234663852886E+38; } }
        public static double SealFrictionPropertyMaxValue { get { return 3.4028234663852886E+38; } }
        /// <summary>
        /// There are four seal friction properties, two for work pistons and two for buffer
        /// pistons. They share one digit count, one range and one audit level; only their names and
        /// help texts differ.
        /// </summary>
        public static string SealFrictionWorkPiston1PropertyName { get { return "SealFrictionWorkPiston1"; } }
        public static string SealFrictionWorkPiston1PropertyHelpText { get { return Resources.SealFrictionWorkPiston1PropertyHelpText; } }
        public static string SealFrictionWorkPiston2PropertyName { get { return "SealFrictionWorkPiston2"; } }
        public static string SealFrictionWorkPiston2PropertyHelpText { get { return Resources.SealFrictionWorkPiston2PropertyHelpText; } }
        public static string SealFrictionBufferPiston1PropertyName { get { return "SealFrictionBufferPiston1"; } }
        public static string SealFrictionBufferPiston1PropertyHelpText { get { return Resources.SealFrictionBufferPiston1PropertyHelpText; } }
        public static string SealFrictionBufferPiston2PropertyName { get { return "SealFrictionBufferPiston2"; } }
        public static string SealFrictionBufferPiston2PropertyHelpText { get { return Resources.SealFrictionBufferPiston2PropertyHelpText; } }
        public static AuditLevel SealFrictionPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceDmqv; } }

        // - RunTime -
        public static int RunTimeDigitCount { get { return 2; } }
        public static string RunTimePropertyName { get { return "RunTime"; } }
        public static string RunTimePropertyHelpText { get { return Resources.RunTimePropertyHelpText; } } 
        /// <summary>
        /// Each read constructs a new UnitConversion and asks it for the name of puSEC. Nothing is
        /// cached, so every access repeats that construction and lookup.
        /// </summary>
        public static string RunTimePropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puSEC); } }
        /// <summary>
        /// RunTime has an upper bound of 715827.8825 and a digit count of 2. This class defines no
        /// minimum for it.
        /// </summary>
        public static double RunTimePropertyMaxValue { get { return 715827.8825; } }
        public static AuditLevel RunTimePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceApp; } }

        // - CamPosition -
        public static int CamPositionDigitCount { get { return 2; } }
        public static string CamPositionPropertyName { get { return "CamPosition"; } }
        public static string CamPositionPropertyHelpText { get { return Resources.CamPositionPropertyHelpText; } }
        /// <summary>
        /// CamPosition is read-only under DeviceDmqv, with 2 digits and its unit taken from puDEG.
        /// No range is defined for it in this class.
        /// </summary>
        public static string CamPositionPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDEG); } }
        public static AuditLevel CamPositionPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDmqv; } }

        // - Flow -
        public static int FlowPropertyDigitCount { get { return 3; } }
        /// <summary>
        /// Flow and PurgeFlow below both take their unit from puML_pro_MIN but use different digit
        /// counts: 3 here and 1 for PurgeFlow.
        /// </summary>
        public static string FlowPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puML_pro_MIN); } }

        // - SolventProportion -
        public static int SolventProportionPropertyDigitCount { get { return 2; } }

        // - StatusCode -
        public static string StatusCodePropertyName { get { return "StatusCode"; } }
        /// <summary>
        /// StatusCode, StatusDescription, ErrorCode and ErrorDescription are all read-only under
        /// DeviceAs. None of them has a length, range or named values in this class.
        /// </summary>
        public static string StatusCodePropertyHelpText { get { return Resources.StatusCodePropertyHelpText; } }
        public static AuditLevel StatusCodePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceAs; } }

        // - StatusDescription -
        public static string StatusDescriptionPropertyName { get { return "StatusDescription"; } }
        public static string StatusDescriptionPropertyHelpText { get { return Resources.StatusDescriptionPropertyHelpText; } }
        public static AuditLevel StatusDescriptionPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceAs; } }

        // - ErrorCode -
        public static string ErrorCodePropertyName { get { return "ErrorCode"; } }
        public static string ErrorCodePropertyHelpText { get { return Resources.ErrorCodePropertyHelpText; } }
        public static AuditLevel ErrorCodePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceAs; } }

        // - ErrorDescription -
        public static string ErrorDescriptionPropertyName { get { return "ErrorDescription"; } }
        public static string ErrorDescriptionPropertyHelpText { get { return Resources.ErrorDescriptionPropertyHelpText; } }
        public static AuditLevel ErrorDescriptionPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceAs; } }

        // - Purge -
        public static string PurgePropertyName { get { return "Purge"; } }
        public static string PurgePropertyHelpText { get { return Resources.PurgePropertyHelpText; } }
        public static int PurgePropertyMinValue { get { return 0; } }
        public static int PurgePropertyMaxValue { get { return 1; } }
        /// <summary>
        /// The member names say NotPurge and Purge, but the display strings are Off and On. The
        /// ints 0 and 1 are what distinguish the states, so matching by value does not depend on
        /// either set of names.
        /// </summary>
        public static string PurgePropertyNamedValueNotPurge { get { return "Off"; } }
        public static int PurgePropertyValueNotPurge { get { return 0; } }
        public static string PurgePropertyNamedValuePurge { get { return "On"; } }
        public static int PurgePropertyValuePurge { get { return 1; } }
        public static AuditLevel PurgePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

        // - PurgeTime -
        public static string PurgeTimePropertyName { get { return "PurgeTime"; } }
        public static string PurgeTimePropertyHelpText { get { return Resources.PurgeTimePropertyHelpText; } }
        /// <summary>
        /// PurgeTime is an int from 0 to 3600, and its unit name is looked up from puMIN on each
        /// read. PurgeTime is ReadWrite under DeviceSet, like PurgeFlow.
        /// </summary>
        public static string PurgeTimePropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puMIN); } }
        public static int PurgeTimePropertyMinValue { get { return 0; } }
        public static int PurgeTimePropertyMaxValue { get { return 3600; } }
        public static AuditLevel PurgeTimePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceSet; } }

        // - PurgeFlow -
        public static string PurgeFlowPropertyName { get { return "PurgeFlow"; } }
        public static string PurgeFlowPropertyHelpText { get { return Resources.PurgeFlowPropertyHelpText; } }
        public static string PurgeFlowPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puML_pro_MIN); } }
        public static int PurgeFlowPropertyDigitCount { get { return 1; } }
        public static AuditLevel PurgeFlowPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceSet; } }

        // - MixOffset -
        public static int MixOffsetPropertyDigitCount { get { return 1; } }
        /// <summary>
        /// With one digit, the range -12.8 to 12.7 holds 256 steps of 0.1, extending one step
        /// further on the negative side. MixOffset is read-write under DeviceDmqv.
        /// </summary>
        public static double MixOffsetPropertyMinValue { get { return -12.8; } }
        public static double MixOffsetPropertyMaxValue { get {  return 12.7; } }
        public static string MixOffsetPropertyUnit { get {  return "%"; } }
        public static string MixOffsetPropertyName { get { return "MixOffset"; } }
        public static string MixOffsetPropertyHelpText { get { return Resources.MixOffsetPropertyHelpText; } }
        public static AuditLevel MixOffsetPropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceDmqv; } }

        // - TransferVolume -
        public static int TransferVolumePropertyDigitCount { get { return 2; } }
        public static double TransferVolumePropertyMinValue { get { return 0.0; } }
        /// <summary>
        /// TransferVolume runs from 0 to 655.35 µl with 2 digits, which gives 65536 values in steps
        /// of 0.01. The same 655.35 is MaxSupportedGradientLineTime, which with its 0.01 resolution
        /// spans 65535 steps above zero.
        /// </summary>
        public static double TransferVolumePropertyMaxValue { get { return 655.35; } }
        public static string TransferVolumePropertyUnit { get { return "µl"; } }
        public static string TransferVolumePropertyName { get { return "TransferVolume"; } }
        public static string TransferVolumePropertyHelpText { get { return Resources.TransferVolumePropertyHelpText; } }
        public static AuditLevel TransferVolumePropertyAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceDmqv; } }

        // ----- Pressure channel -----

        public static int PressureChannelDigitCount { get { return 5; } }
        public static string PressureChannelHelpText { get { return Resources.PressureChannelHelpText; } }
        public static AuditLevel PressureChannelAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }
        public static double MaxPressureRoundingError { get { return 1.0; } }

        // ----- Pump module service device -----

        public static AuditLevel PumpModuleServiceDeviceAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceDmqv; } }

        // - Name format -
        public static string PumpModuleServiceDeviceNameFormat { get { return "{0}_Service"; } }

        // - HelpText -
        public static string PumpModuleServiceDeviceHelpText { get { return Resources.PumpModuleServiceDeviceHelpText; } }

        // - DegasserPressure -
        public static int DegasserPressurePropertyDigitCount { get { return 1; } }
        /// <summary>
        /// DegasserPressure runs from 0 to 1000 with 1 digit and is read-only under DeviceDmqv. The
        /// class gives no unit for it.
        /// </summary>
        public static double DegasserPressurePropertyMinValue { get { return 0.0; } }
        public static double DegasserPressurePropertyMaxValue { get { return 1000.0; } }
        public static string DegasserPressurePropertyName { get { return "DegasserPressure"; } }
        public static string DegasserPressurePropertyHelpText { get { return Resources.DegasserPressurePropertyHelpText; } }
        public static AuditLevel DegasserPressurePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDmqv; } }

        // - DegasserType -
        public static int DegasserTypePropertyMinValue { get { return 2; } }
        public static int DegasserTypePropertyMaxValue { get { return 2; } }
        public static string DegasserTypePropertyName { get { return "DegasserType"; } }
        public static string DegasserTypePropertyHelpText { get { return Resources.DegasserTypePropertyHelpText; } }
        public static string DegasserTypePropertyNamedValueInternal { get { return "Internal"; } }
        public static int DegasserTypePropertyValueInternal { get { return 2; } }
        public static AuditLevel DegasserTypePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDmqv; } }

        // ----- Pump module wellness device -----

        // - Name format -
        public static AuditLevel PumpModuleWellnessDeviceAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceDm; } }

        /// <summary>
        /// Builds a wellness device name from a base name, e.g. "PumpModule" becomes
        /// "PumpModule_Wellness". The left block format below appends "_LeftBlock" to that pattern,
        /// giving "PumpModule_Wellness_LeftBlock".
        /// </summary>
        public static string PumpModuleWellnessDeviceNameFormat { get { return "{0}_Wellness"; } }

        // - HelpText -
        public static string PumpModuleWellnessDeviceHelpText { get { return Resources.PumpModuleWellnessDeviceHelpText; } }

        // - OperatingHours -
        public static string OperatingHoursPropertyName { get { return "OperatingHours"; } }
        /// <summary>
        /// OperatingHours, StandbyHours and PowerOnTime share a range of 0 to 1000000, a digit
        /// count of 1 and a read-only DeviceDm level. Each has its own set of getters, so widening
        /// one range leaves the others unchanged.
        /// </summary>
        public static string OperatingHoursPropertyHelpText { get { return Resources.OperatingHoursPropertyHelpText; } }
        public static int OperatingHoursPropertyDigitCount { get { return 1; } }
        public static double OperatingHoursPropertyMinValue { get { return 0.0; } }
        public static double OperatingHoursPropertyMaxValue { get { return 1000000.0; } }
        public static AuditLevel OperatingHoursPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - StandbyHours -
        public static string StandbyHoursPropertyName { get { return "StandbyHours"; } }
        public static string StandbyHoursPropertyHelpText { get { return Resources.StandbyHoursPropertyHelpText; } }
        public static int StandbyHoursPropertyDigitCount { get { return 1; } }
        public static double StandbyHoursPropertyMinValue { get { return 0.0; } }
        public static double StandbyHoursPropertyMaxValue { get { return 1000000.0; } }
        public static AuditLevel StandbyHoursPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - PowerOnTime -
        public static string PowerOnTimePropertyName { get { return "PowerOnTime"; } }
        public static string PowerOnTimePropertyHelpText { get { return Resources.PowerOnTimePropertyHelpText; } }
        public static int PowerOnTimePropertyDigitCount { get { return 1; } }
        public static double PowerOnTimePropertyMinValue { get { return 0.0; } }
        public static double PowerOnTimePropertyMaxValue { get { return 1000000.0; } }
        public static AuditLevel PowerOnTimePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - QualificationStruct -
        public static string QualificationStructName { get { return "Qualification"; } }
        /// <summary>
        /// The Qualification and Service structs group the day-based settings below. Each interval
        /// and warning period, including those for CheckValveService, runs from 0 to 3650 with a
        /// unit from puDAY.
        /// </summary>
        public static string QualificationStructHelpText { get { return Resources.QualificationStructHelpText; } }

        // - QualificationGracePeriod -
        public static string QualificationGracePeriodPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDAY); } }
        /// <summary>
        /// Here 0 is both the minimum and the value named None, so the lowest legal setting carries
        /// the label None rather than a plain number of days.
        /// </summary>
        public static int QualificationGracePeriodPropertyMinValue { get { return 0; } }
        public static int QualificationGracePeriodPropertyMaxValue { get { return 3650; } }
        public static string QualificationGracePeriodPropertyNamedValueNone { get { return "None"; } }
        public static int QualificationGracePeriodPropertyValueNone { get { return 0; } }
        public static AuditLevel QualificationGracePeriodPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - QualificationInterval -
        public static string QualificationIntervalPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDAY); } }
        public static int QualificationIntervalPropertyMinValue { get { return 0; } }
        public static int QualificationIntervalPropertyMaxValue { get { return 3650; } }
        public static string QualificationIntervalPropertyNamedValueNone { get { return "None"; } }
        public static int QualificationIntervalPropertyValueNone { get { return 0; } }
        public static AuditLevel QualificationIntervalPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - QualificationWarningPeriod -
        public static string QualificationWarningPeriodPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDAY); } }
        public static int QualificationWarningPeriodPropertyMinValue { get { return 0; } }
        public static int QualificationWarningPeriodPropertyMaxValue { get { return 3650; } }
        public static string QualificationWarningPeriodPropertyNamedValueNone { get { return "None"; } }
        public static int QualificationWarningPeriodPropertyValueNone { get { return 0; } }
        public static AuditLevel QualificationWarningPeriodPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - QualificationLastDate -
        public static int QualificationLastDatePropertyLength { get { return 36; } }
        public static AuditLevel QualificationLastDatePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - QualificationLastOperator -
        public static int QualificationLastOperatorPropertyLength { get { return 32; } }
        public static AuditLevel QualificationLastOperatorPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - ServiceStruct -
        public static string ServiceStructName { get { return "Service"; } }
        public static string ServiceStructHelpText { get { return Resources.ServiceStructHelpText; } }

        // - ServiceInterval -
        public static string ServiceIntervalPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDAY); } }
        public static int ServiceIntervalPropertyMinValue { get { return 0; } }
        public static int ServiceIntervalPropertyMaxValue { get { return 3650; } }
        public static string ServiceIntervalPropertyNamedValueNone { get { return "None"; } }
        public static int ServiceIntervalPropertyValueNone { get { return 0; } }
        public static AuditLevel ServiceIntervalPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - ServiceWarningPeriod -
        public static string ServiceWarningPeriodPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDAY); } }
        public static int ServiceWarningPeriodPropertyMinValue { get { return 0; } }
        public static int ServiceWarningPeriodPropertyMaxValue { get { return 3650; } }
        public static string ServiceWarningPeriodPropertyNamedValueNone { get { return "None"; } }
        public static int ServiceWarningPeriodPropertyValueNone { get { return 0; } }
        public static AuditLevel ServiceWarningPeriodPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - ServiceLastDate -
        public static int ServiceLastDatePropertyLength { get { return 36; } }
        public static AuditLevel ServiceLastDatePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - QualificationDoneCommand -
        public static string QualificationDoneCommandName { get { return "QualificationDone"; } }
        public static string QualificationDoneCommandHelpText { get { return Resources.QualificationDoneCommandHelpText; } }
        public static AuditLevel QualificationDoneCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

        // - ServiceDoneCommand -
        public static string ServiceDoneCommandName { get { return "ServiceDone"; } }
        public static string ServiceDoneCommandHelpText { get { return Resources.ServiceDoneCommandHelpText; } }
        public static AuditLevel ServiceDoneCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

        // ----- Pump module wellness left block device -----

        // - Name format -
        public static AuditLevel PumpWellnessLeftBlockDeviceAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }
        /// <summary>
        /// The left block device is read-only under DeviceDm, whereas the wellness device above is
        /// ReadWrite. Its name format builds on the wellness pattern by adding "_LeftBlock".
        /// </summary>
        public static string PumpWellnessLeftBlockDeviceNameFormat { get { return "{0}_Wellness_LeftBlock"; } }

        // - HelpText -
        public static string PumpWellnessLeftBlockDeviceHelpText { get { return Resources.PumpWellnessLeftBlockDeviceHelpText; } }

        // - PistonChangeDate -
        public static string PistonChangeDatePropertyName { get { return "PistonChangeDate"; } }
        public static string PistonChangeDatePropertyHelpText { get { return Resources.PistonChangeDatePropertyHelpText; } }
        public static int PistonChangeDatePropertyLength { get { return 36; } }
        public static AuditLevel PistonChangeDatePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - SealChangeDate -
        public static string SealChangeDatePropertyName { get { return "SealChangeDate"; } }
        public static string SealChangeDatePropertyHelpText { get { return Resources.SealChangeDatePropertyHelpText; } }
        public static int SealChangeDatePropertyLength { get { return 36; } }
        public static AuditLevel SealChangeDatePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - CheckValveServiceStruct -
        public static string CheckValveServiceStructName { get { return "CheckValveService"; } }
        public static string CheckValveServiceStructHelpText { get { return Resources.CheckValveServiceStructHelpText; } }

        // - CheckValveServiceInterval -
        public static string CheckValveServiceIntervalPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDAY); } }
        public static int CheckValveServiceIntervalPropertyMinValue { get { return 0; } }
        public static int CheckValveServiceIntervalPropertyMaxValue { get { return 3650; } }
        public static string CheckValveServiceIntervalPropertyNamedValueNone { get { return "None"; } }
        /// <summary>
        /// As in the other day-based settings, 0 is the minimum and carries the name None, and 3650
        /// is the largest allowed value.
        /// </summary>
        public static int CheckValveServiceIntervalPropertyValueNone { get { return 0; } }
        public static AuditLevel CheckValveServiceIntervalPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - CheckValveServiceWarningPeriod -
        public static string CheckValveServiceWarningPeriodPropertyUnit { get { return new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.puDAY); } }
        public static int CheckValveServiceWarningPeriodPropertyMinValue { get { return 0; } }
        public static int CheckValveServiceWarningPeriodPropertyMaxValue { get { return 3650; } }
        public static string CheckValveServiceWarningPeriodPropertyNamedValueNone { get { return "None"; } }
        public static int CheckValveServiceWarningPeriodPropertyValueNone { get { return 0; } }
        public static AuditLevel CheckValveServiceWarningPeriodPropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - CheckValveServiceLastDate -
        public static int CheckValveServiceLastDatePropertyLength { get { return 36; } }
        public static AuditLevel CheckValveServiceLastDatePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceDm; } }

        // - PistonsChangedCommand -
        public static string PistonsChangedCommandName { get { return "PistonsChanged"; } }
        public static string PistonsChangedCommandHelpText { get { return Resources.PistonsChangedCommandHelpText; } }
        public static AuditLevel PistonsChangedCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

        // - SealChangedCommand -
        public static string SealChangedCommandName { get { return "SealChanged"; } }
        public static string SealChangedCommandHelpText { get { return Resources.SealChangedCommandHelpText; } }
        public static AuditLevel SealChangedCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

        // - CheckValveServiceDoneCommand -
        public static string CheckValveServiceDoneCommandName { get { return "CheckValveServiceDone"; } }
        public static string CheckValveServiceDoneCommandHelpText { get { return Resources.CheckValveServiceDoneCommandHelpText; } }
        public static AuditLevel CheckValveServiceDoneCommandAuditLevel { get { return AuditLevel.ReadWrite | AuditLevel.DeviceState; } }

        // ----- Input device -----

        public static AuditLevel InputDeviceAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }
        public static string InputDeviceHelpText { get { return Resources.InputDeviceHelpText; } }

        // ----- State property -----

        public static string StatePropertyName { get { return "State"; } }
        public static string StatePropertyHelpText { get { return Resources.StatePropertyHelpText; } }
        public static int StatePropertyMinValue { get { return 0; } }
        public static int StatePropertyMaxValue { get { return 1; } }
        public static string StatePropertyNamedValueOff { get { return "Off"; } }
        public static int StatePropertyValueOff { get { return 0; } }
        public static string StatePropertyNamedValueOn { get { return "On"; } }
        public static int StatePropertyValueOn { get { return 1; } }
        public static AuditLevel StatePropertyAuditLevel { get { return AuditLevel.ReadOnly | AuditLevel.DeviceState; } }
    }
}
