/*
 * Defines the enumerations the detector driver uses for device and acquisition state, for busy and
 * error codes, and for lamp, shutter, grating, filter, ADC and service settings. Many members
 * carry explicit numbers, and a cast from an integer maps onto those numbers, not onto names, so
 * renumbering or reordering a member changes the meaning of every such cast. A member without an
 * explicit value takes the previous value plus one, or zero when it comes first.
 */
using System;

namespace Brimerel.Vanquish.VWD
{
    #region device relevant type definitions

    /// <summary>
    /// Possible states of the device
    /// </summary>
    public enum MainDeviceState
    {
        /// <summary>
        /// No values are given, so Uninitialized is 0 and Disconnected is 9, and inserting a member
        /// shifts every later value.
        /// </summary>
        Uninitialized,
        Initializing,
        Initialized,
        Connecting,
        ConnectedAndReady,
        ConnectedAndError,
        ConnectedAndBusy,
        UpdatingFirmware,
        Disconnecting,
        Disconnected
    }

    public enum AcqState
    {
        Stopped  = 0,
        Running  = 1,
        Stopping = 2
    }

    internal enum BusyFlag
    {
        /// <summary>
        /// Flags run from 0 to 20 without gaps, and Last, 21, sits one past the final flag, so
        /// adding a flag before Last moves it up by one.
        /// </summary>
        Unknown                          = 0,
        UVLampOnInProgress               = 1,
        UVLampOffInProgress              = 2,
        VISLampOnInProgress              = 3,
        VISLampOffInProgress             = 4,
        ScanInProgress                   = 5,
        AutozeroInProgress               = 6,
        CalibrateInProgress              = 7,
        FanLampHouseCalibrateInProgress  = 8,
        Grating_Calibrate_FullInProgress = 9,
        Grating_CalibrateInProgress      = 10,
        MeasureIntensityInProgress       = 11,
        PeakDetectInProgress             = 12,
        Shutter_CalibrateInProgress      = 13,
        ShutterMotorPositionInProgress   = 14,
        StopInProgress                   = 15,
        ValidateInProgress               = 16,
        DarkCurrentInProgress            = 17,
        GratingInProgress                = 18,
        WavelengthSwitchInProgress       = 19,
        DiagnosticsInProgress            = 20,
        Last                             = 21
    }

    internal enum DelayTerminationId
    {
        /// <summary>
        /// Last, 5, likewise sits one past the highest id.
        /// </summary>
        Unknown     = 0,
        Scan        = 1,
        AcqOn       = 2,
        Calibration = 3,
        Validation  = 4,
        Last        = 5
    }

    internal enum HoldMode
    {
        FirmwareClockStops     = 1,
        FirmwareClockContinues = 2
    }

    internal enum LampType
    {
        UVLamp  = 0,
        VISLamp = 1
    }

    public enum LedBarStatus
    {
        /// <summary>
        /// Value 7 has no member, so Error is 8, and an integer 7 cast to this type gives an
        /// unnamed value.
        /// </summary>
        PowerOff        = 0,
        NotConnected    = 1,
        Connected       = 2,
        Equilibrating   = 3,
        Equilibrated    = 4,
        Sample_Sequence = 5,
        Acquisition     = 6,
        Error           = 8
    }

    internal enum SystemStatus
    {
        /// <summary>
        /// The numbers have gaps at 2, 21 and 23, and from 24 on every member is a warning.
        /// </summary>
        system_fpga                                   = 0,
        system_adc                                    = 1,
        system_power15V                               = 3,
        system_powerlamp                              = 4,
        system_uvlamp                                 = 5,
        system_system_fan                             = 6,
        system_lamp_fan                               = 7,
        system_Tsensor                                = 8,
        system_Tcontrol                               = 9,
        system_vislamp                                = 10,
        system_shutter                                = 11,
        system_grating                                = 12,
        system_onewire_shorted                        = 13,
        system_leak                                   = 14,
        system_expboard                               = 15,
        system_ledboard                               = 16,
        system_leaksensor                             = 17,
        system_burnin                                 = 18,
        system_overtemperature                        = 19,
        system_dark                                   = 20,
        system_main_power                             = 22,
        system_warning_onewire                        = 24,
        system_warning_lamp_off                       = 25,
        system_warning_dark_missing                   = 26,
        system_warning_leak_warning                   = 27,
        system_warning_t_control                      = 28,
        system_warning_flow_cell                      = 29,
        system_warning_backup_memory                  = 30,
        system_warning_lamphousetemperature_stability = 31
    }

    public enum UVVISLampState
    {
        /// <summary>
        /// The error, ignition and shutdown states are negative, so Off, 0, is the default value of
        /// a fresh field of this type.
        /// </summary>
        Shutdown    = -3,
        Error       = -2,
        Ignition    = -1,
        Off         = 0,
        On          = 1,
      }


    public enum VISAutoOnState
    {
        Off = 0,
        On = 1,
    }

    public enum UVAutoOnState
    {
        Off = 0,
        On = 1,
    }

    /// <summary>
    /// Enum of possible FilterTypes
    /// </summary>
    public enum FilterType
    {
        UserDefined = -1,
        Off = 0,
        /// <summary>
        /// Lowpass and Bessel take 1 and 2 implicitly, following Off at 0.
        /// </summary>
        Lowpass,
        Bessel
    }
    public enum FilterCalibrationStatus
    {
        Unknown     = -2,
        Initialized = -1,
        /// <summary>
        /// Running, Calibrated and Error follow Initialized at -1, so they are 0, 1 and 2, which
        /// makes Running the default value. WvlCalibStatus below has the same numbering.
        /// </summary>
        Running,
        Calibrated,
        Error
    }
    public enum WvlCalibStatus
    {
        Unknown = -2,
        Initialized = -1,
        Running,
        Calibrated,
        Error
    }

    public enum WvlValStatus
    {
        Failed = 0,
        Passed = 1,
    }

		internal enum ValidationError
		{
			Warning_Err_RT_DCR_mismatch_small = 0,
			Warning_Err_RT_DCR_mismatch_exceed = 1,
			Warning_Err_RT_short = 2,
			Warning_Err_RT_long = 3,
			Warning_Err_DCR_low = 4,
			Warning_Err_DCR_high = 5
		}

		public enum WavelengthPeakResultMeasmState
		{
			Failed = 0,
			Passed = 1
		}

		public enum WavelengthPeakReferenceResultMeasmState
		{
			Failed = 0,
			Passed = 1
		}

    public enum ShutterMotorPositionState
    {
        /// <summary>
        /// No member has the value 0, and Initialize and Auto are negative, so the default value of
        /// this type has no name.
        /// </summary>
        Initialize = -2,
        Auto = -1,
        Open = 1,
        SO1 = 2,
        SO2 = 3,
        Dark = 4,
        Holmium = 5,
        Extended = 6
    }

		/// <summary>
		/// Closed is 2 here but 1 in ShutterStateTorrerix. A numeric cast between the two gives a
		/// wrong value, so map member by member.
		/// </summary>
		public enum ShutterStateFirmware
		{
			Open = 0,
			Closed = 2
		}
		

		public enum ShutterStateTorrerix
		{
			Open = 0,
			Closed = 1
		}

    public enum GratingMode
    {
        Single = 0,
        Multi = 1
    }


		public enum LamphouseTargetState 
		{
			Manual = 0,
			Automatic = 1
		}

		public enum LamphouseTarget
		{
			/// <summary>
			/// Here Automatic is -1 and Off is 0, but in LamphouseTargetState above Manual is 0 and
			/// Automatic is 1, so an integer cast between the two gives the wrong member.
			/// </summary>
			Automatic = -1,
			Off = 0
		}

    public enum StandbyState
    {
			NoStandby        = 0,
			Standby          = 1,
			StandbyExtended  = 2,
			WakingUp         = 3,
			EnteringStandby  = 4
    }

		public enum LeakSensorMode 
		{
			Disabled = 0,
			Enabled = 1
		}

		public enum LeakStatus 
		{
			NoLeak = 0,
			Leak = 1
		}


		public enum DoorStatus 
		{
			Closed = 0,
			Open = 1
		}

		public enum DigitalInputState 
		{
			Off = 0,
			On = 1
		}

		public enum AlarmMode 
		{
			Off = 0,
			On = 1
		}

		public enum AnalogOutMode 
		{
			Abs  = 0,
			Meas = 1,
			Ref  = 2
		}

		public enum ScanMode 
		{
			/// <summary>
			/// Both scan mode enums start at 1, so 0 is not a named value, and they are separate
			/// types with the same members.
			/// </summary>
			StopRetentionTimeDuringScan  = 1,
			KeepRetentionTimeDuringScan = 2
		}

		public enum ReferenceScanMode 
		{
			StopRetentionTimeDuringScan  = 1,
			KeepRetentionTimeDuringScan = 2
		}

		public enum UVLampDescHighVselect
		{
			Max_150V = 0,
			Max_200V = 1
		}

		public enum ModelSelectorModelType
		{
				/// <summary>
				/// DualChannelDetector is 0, the text that
				/// VWDConfigurationParser.IsDualChannelDetector compares the ModelType parameter
				/// with.
				/// </summary>
				DualChannelDetector = 0,
				MultiChannelDetector = 1
		};

		public enum ScanSpeedMode
		{
			User			= 0,
			HighResolution	= 1,
			Slow			= 2,
			Standard		= 3,
			Fast			= 4,
			Maximum			= 5
		};

		/// <summary>
		/// Enum of possible ADC Modes
		/// </summary>
		public enum AdcMode
		{
			/// <summary>
			/// Mode_Auto is -1, and the other members are numbered 0 to 11 in order of the rate
			/// written in their names, highest first.
			/// </summary>
			Mode_Auto       = -1,

			Mode_1000_Hz    = 0,
			Mode_500_Hz     = 1,
			Mode_250_Hz     = 2,
			Mode_200_Hz     = 3,
			Mode_100_Hz     = 4,
			Mode_50_Hz      = 5,

			Mode_40_Hz      = 6,
			Mode_25_Hz      = 7,
			Mode_20_Hz      = 8,
			Mode_10_Hz      = 9,
			Mode_5_Hz       = 10,
			Mode_4_Hz       = 11
		}


		/// <summary>
		/// Enum of possible baseline behavior modes
		/// </summary>
		public enum BaselineBehaviorMode
		{
			Free    = 0,
			Append     = 1,
			Zero     = 2,
    }

    public enum MivotorServiceLevel
    {
      /// <summary>
      /// MivotorServiceLevelsOfficial below has only NoService, 0, and Service, 1, so a cast of
      /// Factory or Milevan into it gives an unnamed value.
      /// </summary>
      User     = 0,
      Service  = 1,
      Factory  = 2,
      Milevan  = 3
    }

    public enum MivotorServiceLevelsOfficial
    {
      NoService  = 0,
      Service  = 1
    }

    #endregion
}
