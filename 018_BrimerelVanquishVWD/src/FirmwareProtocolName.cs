/*
 * Gathers the keywords of the firmware protocol's commands and responses as string constants in
 * one struct, so code that builds or matches messages shares one spelling. Each C# name is its
 * keyword with dots replaced by underscores, as Grating_ZeroOrder_Difference holds
 * "Grating.ZeroOrder.Difference". The struct has no instance members, so it is used only through
 * its constants, which the compiler substitutes into each use.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Vanquish.VWD
{
	#region Names of Firmware Interface protocol commands & responses

	/// <summary>
	/// A set of constant string being used as part of the protocol according to the Firmware Standard, input/output
	/// </summary>
	internal struct FirmwareProtocolName
	{
		#region Constant Firmware protocol Commands & Responses

		/// <summary>
		/// The ADC entries all share one prefix. Each string is stored whole, so changing the
		/// prefix means editing every entry.
		/// </summary>
		public const string ADC_Averages                = "ADC.Averages";
		public const string ADC_MeasRefFactor           = "ADC.MeasRefFactor";
		public const string ADC_Mode                    = "ADC.Mode";
		public const string ADC_Test_Results            = "ADC.Test.Results";
		public const string Alarm                       = "Alarm";
		/// <summary>
		/// AnalogOut has eight sub-keywords and, unlike AutoZero below, no bare AnalogOut entry of
		/// its own.
		/// </summary>
		public const string AnalogOut_AutoRange         = "AnalogOut.AutoRange";
		public const string AnalogOut_Available         = "AnalogOut.Available";
		public const string AnalogOut_Calibrate         = "AnalogOut.Calibrate";
		public const string AnalogOut_Direct            = "AnalogOut.Direct";
		public const string AnalogOut_Offset            = "AnalogOut.Offset";
		public const string AnalogOut_Range             = "AnalogOut.Range";
		public const string AnalogOut_Reset             = "AnalogOut.Reset";
		public const string AnalogOut_Resolution        = "AnalogOut.Resolution";

		/// <summary>
		/// AutoZero exists both as a bare keyword and as the prefix of Append, Auto and Clear. The
		/// bare string is a keyword of its own, not a short form of those.
		/// </summary>
		public const string AutoZero                    = "AutoZero";
		public const string AutoZero_Append             = "AutoZero.Append";
		public const string AutoZero_Auto               = "AutoZero.Auto";
		public const string AutoZero_Clear              = "AutoZero.Clear";

		public const string BackupMemory_Status         = "BackupMemory.Status";
		public const string Buzzer_Volume               = "Buzzer.Volume";

		public const string Calibrate                   = "Calibrate";
		/// <summary>
		/// Channels.Intensity.Reference extends Channels.Intensity, and the C# name keeps that
		/// nesting as Channels_Intensity_Reference.
		/// </summary>
		public const string Channels_Intensity          = "Channels.Intensity";
		public const string Channels_Intensity_Reference= "Channels.Intensity.Reference";
		public const string Clock                       = "Clock";
		public const string Clock_TimeZone              = "Clock.TimeZone";
		public const string Continue                    = "Continue";
		public const string DataRate                    = "DataRate";
		/// <summary>
		/// DarkCurrent has Reference and Measurement variants, the same two words used as members
		/// of VWD_ChannelTypes.
		/// </summary>
		public const string DarkCurrent                 = "DarkCurrent";
		public const string DarkCurrent_Reference       = "DarkCurrent.Reference";
		public const string DarkCurrent_Measurement     = "DarkCurrent.Measurement";
		public const string Digital_In_State            = "Digital.In.State";
		public const string Digital_Out                 = "Digital.Out";
		public const string ExtSync_PreTrigger          = "ExtSync.PreTrigger";
		public const string ExceptionLog_Clear          = "ExceptionLog.Clear";

		/// <summary>
		/// The fan and temperature keywords spell LampHouse with a capital H, while
		/// Lamphouse_Target above uses Lamphouse. The two spellings are separate texts and are not
		/// interchangeable.
		/// </summary>
		public const string Fan_LampHouse_Calibrate     = "Fan.LampHouse.Calibrate";
		/// <summary>
		/// Fan_LampHouse_Calib_Status also shortens Calibrate to Calib inside its string, so its
		/// text is not Fan.LampHouse.Calibrate.Status.
		/// </summary>
		public const string Fan_LampHouse_Calib_Status  = "Fan.LampHouse.Calib.Status";
		public const string Fan_LampHouse_PIDCtrl       = "Fan.LampHouse.PIDCtrl";
		public const string Fan_LampHouse_Rot_PIDCtrl   = "Fan.LampHouse.Rot.PIDCtrl";
		public const string Fan_System_PIDCtrl          = "Fan.System.PIDCtrl";
		public const string Fan_System_Target           = "Fan.System.Target";
		public const string Feature_Capabilities        = "Feature.Capabilities";
		public const string Feature_Security            = "Feature.Security";

		/// <summary>
		/// FWVersion is spelled without a dot, so it is not a sub-keyword of Firmware.
		/// </summary>
		public const string Firmware                    = "Firmware";
		public const string FWVersion                   = "FWVersion";

		/// <summary>
		/// Grating has the largest group here: a bare Grating keyword plus fifteen dotted
		/// sub-keywords, two of them nested under Grating.ZeroOrder.
		/// </summary>
		public const string Grating                     = "Grating";
		public const string Grating_AccTable            = "Grating.AccTable";
		public const string Grating_Calibrate           = "Grating.Calibrate";
		/// <summary>
		/// Grating.Calibrate.Full and Grating.Constants.Factory each extend a keyword listed just
		/// above them.
		/// </summary>
		public const string Grating_Calibrate_Full      = "Grating.Calibrate.Full";
		public const string Grating_ChangeCount         = "Grating.ChangeCount";
		public const string Grating_Constants           = "Grating.Constants";
		public const string Grating_Constants_Factory   = "Grating.Constants.Factory";
		public const string Grating_DirectionalApproach = "Grating.DirectionalApproach";
		public const string Grating_InitCheck_Result    = "Grating.InitCheck.Result";
		public const string Grating_Intensity           = "Grating.Intensity";
		public const string Grating_Mode                = "Grating.Mode";
		public const string Grating_Offset              = "Grating.Offset";
		public const string Grating_Status              = "Grating.Status";
		public const string Grating_ZeroOrder           = "Grating.ZeroOrder";
		public const string Grating_ZeroOrder_Difference = "Grating.ZeroOrder.Difference";
		public const string Grating_ZeroOrder_EffMeasure = "Grating.ZeroOrder.EffMeasure";

		/// <summary>
		/// The revision and version keywords have no dots, so each is a top-level keyword.
		/// </summary>
		public const string HardwareRevision            = "HardwareRevision";
		public const string ModuleRevision              = "ModuleRevision";
		public const string CpuBoardRevision            = "CpuBoardRevision";
		public const string FpLibVersion                = "FpLibVersion";
		public const string Hold                        = "Hold";

		/// <summary>
		/// The Info group has FlowCell, Optics, UVLamp and VISLamp entries, and Info.UVLamp is a
		/// different text from the bare UVLamp below.
		/// </summary>
		public const string Info_FlowCell               = "Info.FlowCell";
		public const string Info_Optics                 = "Info.Optics";
		public const string Info_UVLamp                 = "Info.UVLamp";
		public const string Info_VISLamp                = "Info.VISLamp";
		public const string Intensity_Measure           = "Intensity.Measure";

		public const string Keys                        = "Keys";
		public const string Lamp_PowerDown              = "Lamp.PowerDown";
		public const string Lamphouse_Target            = "Lamphouse.Target";

		public const string LeakSensor_CalibOffset      = "LeakSensor.CalibOffset";
		public const string LeakSensor_Calibrate        = "LeakSensor.Calibrate";
		public const string LeakSensor_Mode             = "LeakSensor.Mode";
		public const string LeakSensor_Timing           = "LeakSensor.Timing";

		public const string LedBar_Brightness           = "LedBar.Brightness";
		public const string LedBar_Status               = "LedBar.Status";

		public const string List_Intensity              = "List.Intensity";

		public const string Model                       = "Model";
		public const string Model_Selector              = "Model.Selector";

		public const string OneWire_EEPROM_Main         = "OneWire.EEPROM.Main";
		public const string Optics_Timer                = "Optics.Timer";

		public const string PeakDetect                  = "PeakDetect";
		public const string PeakDetect_Result           = "PeakDetect.Result";
		public const string Production_Status           = "Production.Status";

		/// <summary>
		/// ResponseTime here has the same text as CMSymbolName.ResponseTime, but the two constants
		/// are independent, so changing one leaves the other as is. The same holds for
		/// Qualification, Service and Standby.
		/// </summary>
		public const string ResponseTime                = "ResponseTime";

		public const string ReferenceScan_Clear         = "ReferenceScan.Clear";
		public const string Run                         = "Run";
		/// <summary>
		/// Run.Scan and Run.ReferenceScan extend Run, while ReferenceScan.Clear just above is a
		/// separate top-level ReferenceScan keyword.
		/// </summary>
		public const string Run_Scan                    = "Run.Scan";
		public const string Run_ReferenceScan           = "Run.ReferenceScan";

		public const string Qualification               = "Qualification";
		public const string Qualification_Done		    = "Qualification.Done";

		public const string Sample_Start                = "Sample.Start";
		public const string Sample_End                  = "Sample.End";

		/// <summary>
		/// Only Range, Speed and Timing sit under the Scan prefix; Run.Scan above is listed under
		/// Run, not here.
		/// </summary>
		public const string Scan_Range                  = "Scan.Range";
		public const string Scan_Speed                  = "Scan.Speed";
		public const string Scan_Timing                 = "Scan.Timing";

		public const string Serial                      = "Serial";
		/// <summary>
		/// Service has Done and Lock sub-keywords, just as Qualification has Done above.
		/// </summary>
		public const string Service                     = "Service";
		public const string Service_Done                = "Service.Done";
		public const string Service_Lock                = "Service.Lock";
		public const string SetToDefault                = "SetToDefault";

		/// <summary>
		/// Shutter has Calibrate, ChangeCount and Status sub-keywords, the same three that Grating
		/// has among its larger set.
		/// </summary>
		public const string Shutter                     = "Shutter";
		public const string Shutter_Calibrate           = "Shutter.Calibrate";
		public const string Shutter_ChangeCount         = "Shutter.ChangeCount";
		public const string Shutter_Status              = "Shutter.Status";
		public const string Standby                     = "Standby";
		public const string Stop                        = "Stop";

		/// <summary>
		/// StrayLightCorrection is a single word, while the spectral entries use StrayLight
		/// followed by a dot, so the two do not share a prefix string.
		/// </summary>
		public const string StrayLightCorrection        = "StrayLightCorrection";
		public const string StrayLight_Spectral_UV      = "StrayLight.Spectral.UV";
		public const string StrayLight_Spectral_VIS     = "StrayLight.Spectral.VIS";
		public const string StrayLight_Spectral_UVVIS   = "StrayLight.Spectral.UVVIS";

		public const string System_Status               = "System.Status";

		/// <summary>
		/// Temperature has five sensor keywords and no bare entry, and Temperature_LampHouse uses
		/// the capital-H spelling.
		/// </summary>
		public const string Temperature_Ambient         = "Temperature.Ambient";
		public const string Temperature_Cooling         = "Temperature.Cooling";
		public const string Temperature_LampHouse       = "Temperature.LampHouse";
		public const string Temperature_Optics          = "Temperature.Optics";
		public const string Temperature_Supply          = "Temperature.Supply";
		/// <summary>
		/// Timer.System and Timer.Standby are the only Timer-prefixed keywords; the lamp timers sit
		/// under UVLamp.Timer and VISLamp.Timer.
		/// </summary>
		public const string Timer_System                = "Timer.System";
		public const string Timer_Standby               = "Timer.Standby";

		/// <summary>
		/// UVLamp has nine sub-keywords. Desc and OpVoltage have no VISLamp counterpart, while the
		/// other seven appear in both lamp groups.
		/// </summary>
		public const string UVLamp                      = "UVLamp";
		public const string UVLamp_AutoOn               = "UVLamp.AutoOn";
		public const string UVLamp_Desc                 = "UVLamp.Desc";
		public const string UVLamp_LampChange           = "UVLamp.LampChange";
		public const string UVLamp_Ignition             = "UVLamp.Ignition";
		public const string UVLamp_Intensity            = "UVLamp.Intensity";
		public const string UVLamp_OpVoltage            = "UVLamp.OpVoltage";
		public const string UVLamp_Status               = "UVLamp.Status";
		public const string UVLamp_Timer                = "UVLamp.Timer";
		public const string UVLamp_TimerLimits          = "UVLamp.TimerLimits";

		public const string VISLamp                     = "VISLamp";
		public const string VISLamp_AutoOn              = "VISLamp.AutoOn";
		public const string VISLamp_LampChange          = "VISLamp.LampChange";
		public const string VISLamp_Ignition            = "VISLamp.Ignition";
		public const string VISLamp_Intensity           = "VISLamp.Intensity";
		public const string VISLamp_Status              = "VISLamp.Status";
		public const string VISLamp_Timer               = "VISLamp.Timer";
		public const string VISLamp_TimerLimits         = "VISLamp.TimerLimits";

		/// <summary>
		/// Validate is the bare keyword, while its results sit under Validation.Result, a different
		/// word, with DAlpha and Reference variants.
		/// </summary>
		public const string Validate                    = "Validate";
		public const string Validation_Result           = "Validation.Result";
		public const string Validation_Result_DAlpha    = "Validation.Result.DAlpha";
		public const string Validation_Result_Reference = "Validation.Result.Reference";

		/// <summary>
		/// Wavelengths uses the plural form throughout, whereas CMSymbolName.Wavelength is singular
		/// and a different text.
		/// </summary>
		public const string Wavelengths                 = "Wavelengths";
		public const string Wavelengths_Value           = "Wavelengths.Value";
		public const string Wavelengths_Active          = "Wavelengths.Active";
		public const string Wavelengths_Holmium         = "Wavelengths.Holmium";

		#endregion

		/// <summary>
		/// LinkID_Rx_InjSync sits outside the region of the other keywords, but it belongs to the
		/// same struct and follows the same underscore-to-dot naming.
		/// </summary>
		public const string LinkID_Rx_InjSync           = "LinkID.Rx.InjSync";

	}

	#endregion
}
