/*
 * Gives names to one-byte parameter numbers, laid out in blocks that mirror the groups of GroupID:
 * device readings and settings, method blocks, configuration, column data and auxiliary channels.
 * Numbers repeat freely between blocks, so 0x03 is both FID_SerialNumber and
 * OvenMethod_InitialTime, and only the pairing with a GroupID makes a number mean one thing.
 * Within many blocks the numbers follow fixed strides per channel, ramp or item. The last region
 * adds other names that reuse values already defined above.
 */
namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Because many members share a value, a switch over ParamID cannot list two equal ones, such
    /// as FID_SerialNumber and ECD_SerialNumber, as separate case labels, since the compiler
    /// rejects duplicate case constants; and a Dictionary keyed by ParamID alone treats them as one
    /// key.
    /// </summary>
    public enum ParamID : byte
    {
        #region FID -------------------------------------------
        /// <summary>
        /// Temperature, gas 1, gas 2 and gas 3 start at 0x10, 0x30, 0x50 and 0x70, 0x20 apart, and
        /// within each the Set, On and Act numbers sit at offsets 1, 3 and 7, e.g. gas 2 at 0x51,
        /// 0x53 and 0x57.
        /// </summary>
        FID_SerialNumber                = 0x03,
        FID_FirmwareVersion             = 0x05,
        FID_Status                      = 0x06,
        FID_TemperatureSet              = 0x11,
        FID_TemperatureOn               = 0x13,
        FID_TemperatureAct              = 0x17,
        FID_ManifoldTemperatureAct      = 0x2A,
        FID_Gas1_FlowSet                = 0x31,
        FID_Gas1_FlowOn                 = 0x33,
        FID_Gas1_FlowAct                = 0x37,
        FID_Gas2_FlowSet                = 0x51,
        FID_Gas2_FlowOn                 = 0x53,
        FID_Gas2_FlowAct                = 0x57,
        FID_Gas3_FlowSet                = 0x71,
        FID_Gas3_FlowOn                 = 0x73,
        FID_Gas3_FlowAct                = 0x77,
        /// <summary>
        /// The gas type number differs by detector kind: 0x8F here and for NPD, 0x4B for ECD and
        /// 0x4F for TCD, so it cannot be built from one shared base; signal level likewise is 0x9B
        /// for FID and NPD, 0x5B for ECD and 0x6B for TCD.
        /// </summary>
        FID_Gas3_GasType                = 0x8F,
        FID_SignalLevel                 = 0x9B,
        FID_FlameOn                     = 0xA4,
        #endregion -------------------------------------------

        #region ECD -------------------------------------------
        /// <summary>
        /// Up to gas 1 the ECD numbers equal the FID ones (0x03, 0x05, 0x11 to 0x17, 0x2A, 0x31 to
        /// 0x37), so ECD_TemperatureSet == FID_TemperatureSet holds; ECD has no Status or FlameOn
        /// member.
        /// </summary>
        ECD_SerialNumber                = 0x03,
        ECD_FirmwareVersion             = 0x05,
        ECD_TemperatureSet              = 0x11,
        ECD_TemperatureOn               = 0x13,
        ECD_TemperatureAct              = 0x17,
        ECD_ManifoldTemperatureAct      = 0x2A,
        ECD_Gas1_FlowSet                = 0x31,
        ECD_Gas1_FlowOn                 = 0x33,
        ECD_Gas1_FlowAct                = 0x37,
        ECD_Gas1_GasType                = 0x4B,
        ECD_SignalLevel                 = 0x5B,
        #endregion -------------------------------------------

        #region NPD -------------------------------------------
        NPD_SerialNumber                = 0x03,
        NPD_FirmwareVersion             = 0x05,
        NPD_TemperatureSet              = 0x11,
        NPD_TemperatureOn               = 0x13,
        NPD_TemperatureAct              = 0x17,
        NPD_ManifoldTemperatureAct      = 0x2A,


        /// <summary>
        /// NPD repeats the full FID layout for three gases, including gas type 0x8F and signal
        /// level 0x9B, but has no Status or FlameOn member.
        /// </summary>
        NPD_Gas1_FlowSet                = 0x31,
        NPD_Gas1_FlowOn                 = 0x33,
        NPD_Gas1_FlowAct                = 0x37,
        NPD_Gas2_FlowSet                = 0x51,
        NPD_Gas2_FlowOn                 = 0x53,
        NPD_Gas2_FlowAct                = 0x57,
        NPD_Gas3_FlowSet                = 0x71,
        NPD_Gas3_FlowOn                 = 0x73,
        NPD_Gas3_FlowAct                = 0x77,
        NPD_Gas3_GasType                = 0x8F,
        NPD_SignalLevel                 = 0x9B,
        #endregion -------------------------------------------

        #region TCD -------------------------------------------
        TCD_SerialNumber                = 0x03,
        TCD_FirmwareVersion             = 0x05,
        TCD_TemperatureSet              = 0x11,
        TCD_TemperatureOn               = 0x13,
        TCD_TemperatureAct              = 0x17,
        TCD_ManifoldTemperatureAct      = 0x2A,
        TCD_Gas1_FlowSet                = 0x31,
        TCD_Gas1_FlowOn                 = 0x33,
        TCD_Gas1_FlowAct                = 0x37,
        /// <summary>
        /// TCD keeps one gas slot like ECD, yet its gas type 0x4F and signal level 0x6B differ from
        /// the ECD numbers 0x4B and 0x5B.
        /// </summary>
        TCD_Gas1_GasType                = 0x4F,
        TCD_SignalLevel                 = 0x6B,
        #endregion -------------------------------------------

        #region FPD -------------------------------------------
        FPD_SerialNumber                = 0x03,
        FPD_FirmwareVersion             = 0x05,
        FPD_Status                      = 0x06,
        FPD_BaseTemperatureSet          = 0x11,
        FPD_BaseTemperatureOn           = 0x13,
        FPD_BaseTemperatureAct          = 0x17,
        FPD_ManifoldTemperatureAct      = 0x2A,
        /// <summary>
        /// FPD puts base temperature in the usual 0x10 slot and a cell temperature in the 0x30
        /// slot, which pushes its two gases to 0x50 and 0x70; so FPD_Gas1_FlowSet equals
        /// FID_Gas2_FlowSet (0x51), not FID_Gas1_FlowSet.
        /// </summary>
        FPD_CellTemperatureSet          = 0x31,
        FPD_CellTemperatureOn           = 0x33,
        FPD_CellTemperatureAct          = 0x37,
        FPD_Gas1_FlowSet                = 0x51,
        FPD_Gas1_FlowOn                 = 0x53,
        FPD_Gas1_FlowAct                = 0x57,
        FPD_Gas2_FlowSet                = 0x71,
        FPD_Gas2_FlowOn                 = 0x73,
        FPD_Gas2_FlowAct                = 0x77,
        FPD_SignalLevel                 = 0x9B,
        FPD_FlameOn                     = 0xA4,
        #endregion -------------------------------------------

        #region SSL -------------------------------------------
        /// <summary>
        /// The inlet blocks start their controlled quantities one slot later than the detectors:
        /// temperature at 0x21, 0x23 and 0x27 instead of 0x11, while 0x07 and 0x12 hold single
        /// items.
        /// </summary>
        SSL_SerialNumber                = 0x03,
        SSL_FirmwareVersion             = 0x05,
        SSL_CarrierGasType              = 0x07,
        SSL_FlowMode                    = 0x12,
        SSL_TemperatureSet              = 0x21,
        SSL_TemperatureOn               = 0x23,
        SSL_TemperatureAct              = 0x27,
        SSL_ManifoldTemperatureAct      = 0x3A,

        /// <summary>
        /// Pressure, split flow, purge flow and column flow use the same offsets 1, 3 and 7 from
        /// bases 0x50, 0x80, 0xA0 and 0xC0; the gaps between bases are 0x30, then 0x20, then 0x20.
        /// </summary>
        SSL_PressureSet                 = 0x51,
        SSL_PressureOn                  = 0x53,
        SSL_PressureAct                 = 0x57,

        SSL_SplitFlowSet                = 0x81,
        SSL_SplitFlowOn                 = 0x83,
        SSL_SplitFlowAct                = 0x87,

        SSL_PurgeFlowSet                = 0xA1,
        SSL_PurgeFlowOn                 = 0xA3,
        SSL_PurgeFlowAct                = 0xA7,

        SSL_ColumnFlowSet               = 0xC1,
        SSL_ColumnFlowOn                = 0xC3,
        SSL_ColumnFlowAct               = 0xC7,
    
        /// <summary>
        /// This is a single number at 0xD1, with no On or Act partner.
        /// </summary>
        SSL_BackflushCtrl               = 0xD1,
        #endregion -------------------------------------------

        #region PTV -------------------------------------------
        /// <summary>
        /// Every PTV member that shares a name with an SSL member has the same number, except the
        /// manifold reading at 0x39, where SSL has 0x3A; mapping one block to the other by name,
        /// not by number, keeps that member right.
        /// </summary>
        PTV_SerialNumber                = 0x03,
        PTV_FirmwareVersion             = 0x05,
        PTV_CarrierGasType              = 0x07,
        PTV_FlowMode                    = 0x12,
        PTV_TemperatureSet              = 0x21,
        PTV_TemperatureOn               = 0x23,
        PTV_TemperatureAct              = 0x27,
        PTV_ManifoldTemperatureAct      = 0x39,

        PTV_PressureSet                 = 0x51,
        PTV_PressureOn                  = 0x53,
        PTV_PressureAct                 = 0x57,

        PTV_SplitFlowSet                = 0x81,
        PTV_SplitFlowOn                 = 0x83,
        PTV_SplitFlowAct                = 0x87,

        PTV_PurgeFlowSet                = 0xA1,
        PTV_PurgeFlowOn                 = 0xA3,
        PTV_PurgeFlowAct                = 0xA7,

        PTV_ColumnFlowSet               = 0xC1,
        PTV_ColumnFlowOn                = 0xC3,
        PTV_ColumnFlowAct               = 0xC7,

        PTV_BackflushCtrl               = 0xD1,

        /// <summary>
        /// The cryo items at 0xD3, 0xD7 and 0xD9 have no SSL counterpart.
        /// </summary>
        PTV_CryoGasType                 = 0xD3,
        PTV_CryoThreshold               = 0xD7,
        PTV_CryoTimeout                 = 0xD9,
        #endregion -------------------------------------------

        #region AuxControl ------------------------------------
        AuxControl_SerialNumber          = 0x03,
        AuxControl_FirmwareVersion       = 0x05,

        /// <summary>
        /// Temperature 2 is temperature 1 plus 0x20 at every position: 0x11 becomes 0x31, 0x13
        /// becomes 0x33, 0x17 becomes 0x37.
        /// </summary>
        AuxControl_Temperature1Set       = 0x11,
        AuxControl_Temperature1On        = 0x13,
        AuxControl_Temperature1Act       = 0x17,
        AuxControl_Temperature2Set       = 0x31,
        AuxControl_Temperature2On        = 0x33,
        AuxControl_Temperature2Act       = 0x37,
        #endregion -------------------------------------------

        #region AuxCarrier ------------------------------------
        AuxCarrier_SerialNumber          = 0x03,
        AuxCarrier_FirmwareVersion       = 0x05,

        /// <summary>
        /// Gas type and flow mode repeat every 0x20 per channel: channel n's gas type is 0x07 +
        /// 0x20*(n-1), so channel 3 gives 0x47, and its flow mode is 0x12 + 0x20*(n-1), giving
        /// 0x52.
        /// </summary>
        AuxCarrier_Chan1_GasType         = 0x07,
        AuxCarrier_Chan1_FlowMode        = 0x12,
        AuxCarrier_Chan2_GasType         = 0x27,
        AuxCarrier_Chan2_FlowMode        = 0x32,
        AuxCarrier_Chan3_GasType         = 0x47,
        AuxCarrier_Chan3_FlowMode        = 0x52,

        /// <summary>
        /// Pressure keeps the 0x20 channel stride from base 0x70 with offsets 1, 3 and 7, so
        /// channel 2 pressure Set is 0x91; flow below uses a tighter 0x10 stride from 0xD0, giving
        /// channel 3 flow Act 0xF7.
        /// </summary>
        AuxCarrier_Chan1_PressureSet     = 0x71,
        AuxCarrier_Chan1_PressureOn      = 0x73,
        AuxCarrier_Chan1_PressureAct     = 0x77,
        AuxCarrier_Chan2_PressureSet     = 0x91,
        AuxCarrier_Chan2_PressureOn      = 0x93,
        AuxCarrier_Chan2_PressureAct     = 0x97,
        AuxCarrier_Chan3_PressureSet     = 0xB1,
        AuxCarrier_Chan3_PressureOn      = 0xB3,
        AuxCarrier_Chan3_PressureAct     = 0xB7,


        AuxCarrier_Chan1_FlowSet         = 0xD1,
        AuxCarrier_Chan1_FlowOn          = 0xD3,
        AuxCarrier_Chan1_FlowAct         = 0xD7,
        AuxCarrier_Chan2_FlowSet         = 0xE1,
        AuxCarrier_Chan2_FlowOn          = 0xE3,
        AuxCarrier_Chan2_FlowAct         = 0xE7,
        AuxCarrier_Chan3_FlowSet         = 0xF1,
        AuxCarrier_Chan3_FlowOn          = 0xF3,
        AuxCarrier_Chan3_FlowAct         = 0xF7,

        #endregion -------------------------------------------

        #region Oven ------------------------------------------
        /// <summary>
        /// Oven numbers its first items differently from the device blocks: 0x01 and 0x02 here,
        /// where those blocks put serial number and firmware at 0x03 and 0x05.
        /// </summary>
        Oven_DeviceType                 = 0x01,
        Oven_FirmwareVersion            = 0x02,
        Oven_TemperatureSet             = 0x11,
        Oven_TemperatureOn              = 0x13,
        Oven_TemperatureAct             = 0x17,
        /// <summary>
        /// Oven_PowerLevelActual reuses 0x2A, the number the detector blocks give their manifold
        /// reading.
        /// </summary>
        Oven_PowerLevelActual           = 0x2A,
        Oven_FlapPosition               = 0x47,
        #endregion -------------------------------------------

        #region Main ------------------------------------------
        /// <summary>
        /// Main also puts firmware at 0x02, like Oven, and 0x03 here is Main_StatusBytes, the
        /// number the device blocks give their serial number.
        /// </summary>
        Main_FirmwareVersion            = 0x02,
        Main_StatusBytes                = 0x03,
        Main_DigIOStatus                = 0x04,
        Main_ACMainVoltage              = 0x05,
        Main_AmbientPressure            = 0x06,
        Main_ElectronicsTemperature     = 0x07,
        Main_GCState                    = 0x08,
        Main_DeviceList                 = 0x09,
        Main_Date                       = 0x0A,
        Main_Time                       = 0x0B,
        Main_TotalRuns                  = 0x0D,
        Main_MACAddress                 = 0x0E,
        Main_IPAddress                  = 0x10,
        Main_SubnetMask                 = 0x12,
        Main_GatewayAddress             = 0x14,
        Main_DataSystemPort             = 0x16,
        Main_TelnetPort                 = 0x18,
        Main_BootloaderPort             = 0x1A,
        Main_AlarmCode                  = 0x1C,
        Main_DataSystemIPAddress        = 0x1D,
        Main_BootloaderVersion          = 0x1F,
        Main_HMISoftwareVersion         = 0x20,
        Main_SetMaintenanceZones        = 0x28,
        Main_RunTime                    = 0x30,
        Main_ElapsedTime                = 0x31,
        Main_RemainingTime              = 0x32,
        Main_LEDs                       = 0x38,
        Main_AcqFlags                   = 0x39,
        Main_SubStatus                  = 0x3A,

        /// <summary>
        /// These pair by name with earlier items, each moved up by 0x50: 0x02 to 0x52, 0x03 to
        /// 0x53, 0x09 to 0x59, 0x1C to 0x6C and 0x28 to 0x78; DetectorStatus at 0x54 has no partner
        /// by name, as 0x04 is Main_DigIOStatus.
        /// </summary>
        Main_FirmwareVersionBinary      = 0x52,
        Main_StatusBytesExtended        = 0x53,
        Main_DetectorStatus             = 0x54,
        Main_DeviceListExtended         = 0x59,
        Main_AlarmCodeExtended          = 0x6C,
        Main_SetMaintenanceZonesExt     = 0x78,

        #endregion -------------------------------------------

        #region Inlet -----------------------------------------
        //from HermesSSL firmware 3.50 (non-Pro mode)
        InletMethod_TemperatureSet              = 0x01,  //SSL_TAP_SET_STEMP
        /// <summary>
        /// Each setting pairs a value with an On switch at the next number, e.g. temperature 0x01
        /// and 0x02, pressure 0x04 and 0x05, column flow 0x0E and 0x0F.
        /// </summary>
        InletMethod_TemperatureOn               = 0x02,  //SSL_TAP_SET_STEMP_ON
        InletMethod_PressureSet                 = 0x04,  //SSL_TAP_SET_CARRIER_P
        InletMethod_PressureOn                  = 0x05,  //SSL_TAP_SET_CARRIER_P_ON
        InletMethod_SplitFlowSet                = 0x08,  //SSL_TAP_SET_SPLIT_F
        InletMethod_SplitFlowOn                 = 0x09,  //SSL_TAP_SET_SPLIT_F_ON
        InletMethod_PurgeFlowSet                = 0x0C,  //SSL_TAP_SET_PURGE_F
        InletMethod_PurgeFlowOn                 = 0x0D,  //SSL_TAP_SET_PURGE_F_ON
        InletMethod_ColumnFlowSet               = 0x0E,  //SSL_TAP_SET_COLUMN_F
        InletMethod_ColumnFlowOn                = 0x0F,  //SSL_TAP_SET_COLUMN_F_ON
        InletMethod_CarrierMode                 = 0x10,  //SSL_TAP_SET_CARRIER_MODE
        InletMethod_VacuumCompensationOn        = 0x11,  //SSL_TAP_SET_VACUUM_COMP_ON

        InletMethod_GasSaverOn                  = 0x14,  //SSL_TAP_SET_GASSAVER
        InletMethod_GasSaverFlow                = 0x15,  //SSL_TAP_SET_GASSAVER_FLOW
        InletMethod_GasSaverTime                = 0x16,  //SSL_TAP_SET_GASSAVER_TIME

        InletMethod_SplitMode                   = 0x20,  //SSL_TAP_SET_SPLIT_MODE
        InletMethod_SplitRatio                  = 0x21,  //SSL_TAP_SET_SPLIT_RATIO
        InletMethod_SplitlessTime               = 0x22,  //SSL_TAP_SET_SPLITLESS_TIME
        InletMethod_ConstantSeptumPurgeOn       = 0x24,  //SSL_TAP_SET_CONST_PURGE_ON
        InletMethod_StopPurgeTime               = 0x25,  //SSL_TAP_SET_PURGE_TIME

        InletMethod_SurgePressure               = 0x28,  //SSL_TAP_SET_SURGE_P
        InletMethod_SurgeTime                   = 0x29,  //SSL_TAP_SET_SURGE_TIME

        InletMethod_CarrierInitialTime          = 0x2C,  //SSL_TAP_SET_CRAMP_TIME
        InletMethod_CarrierNumberRamps          = 0x2D,  //SSL_TAP_SET_CRAMP_COUNT
        /// <summary>
        /// Carrier ramps take eight numbers each, with rate, value and hold time at 0x30 + 8n, +1
        /// and +2: ramp 02 gives 0x40, 0x41 and 0x42; the count at 0x2D and the initial time at
        /// 0x2C come before the first ramp.
        /// </summary>
        InletMethod_CarrierRampRate00           = 0x30,  //SSL_TAP_SET_CRAMP_RATE1
        InletMethod_CarrierRampValue00          = 0x31,  //SSL_TAP_SET_CRAMP_VALUE1
        InletMethod_CarrierRampHoldTime00       = 0x32,  //SSL_TAP_SET_CRAMP_HOLD1
        InletMethod_CarrierRampRate01           = 0x38,  //SSL_TAP_SET_CRAMP_RATE2
        InletMethod_CarrierRampValue01          = 0x39,  //SSL_TAP_SET_CRAMP_VALUE2
        InletMethod_CarrierRampHoldTime01       = 0x3A,  //SSL_TAP_SET_CRAMP_HOLD2
        InletMethod_CarrierRampRate02           = 0x40,  //SSL_TAP_SET_CRAMP_RATE3
        InletMethod_CarrierRampValue02          = 0x41,  //SSL_TAP_SET_CRAMP_VALUE3
        InletMethod_CarrierRampHoldTime02       = 0x42,  //SSL_TAP_SET_CRAMP_HOLD3

        InletMethod_CTBackflushEnable           = 0x48,  //SSL_TAP_SET_PUSHPULL_MODE
        InletMethod_CTBackflushStartTime        = 0x49,  //SSL_TAP_SET_PUSHPULL_TIME
        InletMethod_CTBackflushCustomDuration   = 0x4A,  //SSL_TAP_SET_BACKFLUSH_DUR
        InletMethod_CTBackflushCustomDurationEnable = 0x4B,  //SSL_TAP_SET_BACKFLUSH_DUR_EN

        /// <summary>
        /// The members prefixed PTV fill 0x50 to 0x90 in sub-blocks starting at 0x50, 0x60, 0x70,
        /// 0x80 and 0x90; those prefixed SSL follow from 0x98.
        /// </summary>
        InletMethod_PTV_PressureRampsOn         = 0x50,  //SSL_TAP_SET_PTV_RAMP
        InletMethod_PTV_InjectPressure          = 0x54,  //SSL_TAP_SET_PTV_INJ_P
        InletMethod_PTV_InjectTime              = 0x55,  //SSL_TAP_SET_PTV_INJ_TIME
        InletMethod_PTV_VentFlow                = 0x56,  //SSL_TAP_SET_PTV_VENT_F
        InletMethod_PTV_EvapOn                  = 0x60,  //SSL_TAP_PTV_SET_EVAP
        InletMethod_PTV_EvapPressure            = 0x61,  //SSL_TAP_SET_PTV_EVAP_P
        InletMethod_PTV_EvapRate                = 0x62,  //SSL_TAP_SET_PTV_EVAP_RATE
        InletMethod_PTV_EvapTemperature         = 0x63,  //SSL_TAP_SET_PTV_EVAP_TEMP
        InletMethod_PTV_EvapTime                = 0x64,  //SSL_TAP_SET_PTV_EVAP_TIME
        InletMethod_PTV_EvapFlow                = 0x65,  //SSL_TAP_SET_PTV_EVAP_FLOW
        InletMethod_PTV_InjEvapBackflushEnable  = 0x66,  //SSL_TAP_SET_PTV_EVAP_BACKFLUSH

        InletMethod_PTV_TransferPressure        = 0x70,  //SSL_TAP_SET_PTV_TRAN_P
        InletMethod_PTV_TransferRate            = 0x71,  //SSL_TAP_SET_PTV_TRAN_RATE
        InletMethod_PTV_TransferTemperature     = 0x72,  //SSL_TAP_SET_PTV_TRAN_TEMP
        InletMethod_PTV_TransferTime            = 0x73,  //SSL_TAP_SET_PTV_TRAN_TIME
        InletMethod_PTV_TransferDelay           = 0x74,  //SSL_TAP_SET_PTV_TRAN_DELAY

        InletMethod_PTV_CleanOn                 = 0x80,  //SSL_TAP_PTV_SET_CLEAN
        InletMethod_PTV_CleanRate               = 0x81,  //SSL_TAP_SET_PTV_CLEAN_RATE
        InletMethod_PTV_CleanTemperature        = 0x82,  //SSL_TAP_SET_PTV_CLEAN_TEMP
        InletMethod_PTV_CleanTime               = 0x83,  //SSL_TAP_SET_PTV_CLEAN_TIME
        InletMethod_PTV_CleanFlow               = 0x84,  //SSL_TAP_SET_PTV_CLEAN_FLOW
        InletMethod_PTV_CleanBackflushEnable    = 0x85,  //SSL_TAP_SET_PTV_CLEAN_BACKFLUSH

        InletMethod_PTV_PostCycleTemperatureMode = 0x90, //SSL_TAP_SET_PTV_TEMP_MODE

        InletMethod_SSL_HeliumConsEnable        = 0x98,  //SSL_TAP_SET_HELIUM_CONS
        InletMethod_SSL_HeliumConsDelay         = 0x99,  //SSL_TAP_SET_HELIUM_DELAY
        InletMethod_SSL_GSVStartTime            = 0x9A,  //SSL_TAP_SET_GSV_START_TIME
        InletMethod_SSL_GSVDuration             = 0x9B,  //SSL_TAP_SET_GSV_DURATION
        #endregion -------------------------------------------

        #region DetMethod --------------------------------------
        /// <summary>
        /// The numbers up to 0x22 carry no detector prefix; from 0x30 each detector kind has its
        /// own 0x10-wide sub-block, FID 0x30, ECD 0x40, NPD 0x50, TCD 0x60 and FPD 0x70, the same
        /// order as in GroupID.
        /// </summary>
        DetMethod_TemperatureSet                 = 0x01,

        DetMethod_TemperatureOn                  = 0x02,

        /// <summary>
        /// The three flows keep the value-then-On pairing: 0x10 and 0x11, 0x12 and 0x13, 0x14 and
        /// 0x15.
        /// </summary>
        DetMethod_HydrogenFlowSet                = 0x10,
        DetMethod_HydrogenFlowOn                 = 0x11,
        DetMethod_AirFlowSet                     = 0x12,
        DetMethod_AirFlowOn                      = 0x13,

        DetMethod_MakeupFlowSet                  = 0x14,
        DetMethod_MakeupFlowOn                   = 0x15,

        DetMethod_DigitalFilterSelect            = 0x20,
        DetMethod_AutoZeroOn                     = 0x21,
        DetMethod_SignalOffset                   = 0x22,


        DetMethod_FID_FlameOn                    = 0x30,
        DetMethod_FID_IgnitionThreshold          = 0x31,
        DetMethod_FID_FlameOutRetryOn            = 0x32,

        DetMethod_ECD_ReferenceCurrent           = 0x40,
        DetMethod_ECD_NegativePulseWidth         = 0x41,
        DetMethod_ECD_PulseDelay                 = 0x43,
        DetMethod_ECD_NegativePulseAmplitude     = 0x44,

        DetMethod_NPD_SourceCurrentSet           = 0x50,
        DetMethod_NPD_SourceCurrentOn            = 0x51,
        DetMethod_NPD_PolarizationVoltageSet     = 0x52,
        DetMethod_NPD_SourceSaverTime            = 0x57,
        DetMethod_NPD_SourceSaverOn              = 0x58,

        DetMethod_TCD_FilamentTemperatureSet     = 0x60,
        DetMethod_TCD_FilamentPowerOn            = 0x61,
        DetMethod_TCD_NegativePolarity           = 0x62,

        DetMethod_FPD_FlameOn                    = 0x70,
        DetMethod_FPD_IgnitionThreshold          = 0x71,
        DetMethod_FPD_PMTVoltageSet              = 0x72,
        DetMethod_FPD_CellTemperatureSet         = 0x73,
        DetMethod_FPD_CellTemperatureOn          = 0x74,

        #endregion -------------------------------------------

        #region OvenMethod ------------------------------------
        /// <summary>
        /// The initial temperature, its On switch and the initial time sit at 0x01 to 0x03, and the
        /// ramp table starts at 0x80 with its count.
        /// </summary>
        OvenMethod_InitialTemperature           = 0x01,
        OvenMethod_TemperatureOn                = 0x02,
        OvenMethod_InitialTime                  = 0x03,

        OvenMethod_NumberRamps                  = 0x80,
        /// <summary>
        /// Each ramp takes four numbers, with rate, temperature and hold time at 0x81 + 4n, +1 and
        /// +2, so ramp 01 is 0x85, 0x86 and 0x87, and 0x84 between the two ramps has no name.
        /// </summary>
        OvenMethod_RampRate00                   = 0x81,
        OvenMethod_RampTemperature00            = 0x82,
        OvenMethod_RampHoldTime00               = 0x83,
        OvenMethod_RampRate01                   = 0x85,
        OvenMethod_RampTemperature01            = 0x86,
        OvenMethod_RampHoldTime01               = 0x87,
        #endregion -------------------------------------------

        #region EventsMethod ----------------------------------
        /// <summary>
        /// 0x00 is also default(ParamID), so an unassigned ParamID equals EventsMethod_NumberEvents
        /// and Events_NumberEvents; no other member is zero.
        /// </summary>
        EventsMethod_NumberEvents               = 0x00,
        /// <summary>
        /// The four numbers 0x04 to 0x07 are one event's run time, type, action and value in that
        /// order; 0x01 to 0x03 have no name.
        /// </summary>
        EventsMethod_RunTime                    = 0x04,
        EventsMethod_EventType                  = 0x05,
        EventsMethod_EventAction                = 0x06,
        EventsMethod_EventValue                 = 0x07,
        #endregion -------------------------------------------

        #region Config -----------------------------------------
        /// <summary>
        /// The oven items take odd numbers two apart from 0x01 to 0x0B, then the cryogenics items
        /// take consecutive numbers 0x10 to 0x13.
        /// </summary>
        Config_OvenMaxTemperature               = 0x01,
        Config_OvenEquilibrationTime            = 0x03,
        Config_OvenAutoStartEnable              = 0x05,
        Config_OvenPrepRunTimeout               = 0x07,
        Config_OvenAutoPrepRunEnable            = 0x09,
        Config_OvenReadyDelay                   = 0x0B,
        Config_OvenCryogenicsGasType            = 0x10,
        Config_OvenCryogenicsEnable             = 0x11,
        Config_OvenCryogenicsThreshold          = 0x12,
        Config_OvenCryogenicsTimeout            = 0x13,

        Config_CarrierGasType                   = 0x20,

        /// <summary>
        /// The PTV cryogenics items are consecutive from 0x28 to 0x2C; the Config_PTV_ names at the
        /// end reuse these five values.
        /// </summary>
        Config_PTVCryogenicsGasType             = 0x28,
        Config_PTVCryogenicsEnable              = 0x29,
        Config_PTVCryogenicsCoolStage           = 0x2A,
        Config_PTVCryogenicsThreshold           = 0x2B,
        Config_PTVCryogenicsTimeout             = 0x2C,

        Config_MakeupGasType                    = 0x30,
        Config_TCDCarrierSource                 = 0x32,

        Config_AuxMakepGasType                  = 0x40,
        Config_AuxTCDCarrierSource              = 0x42,
        
        Config_PressureUnits                    = 0x52,
        /// <summary>
        /// The signal items take consecutive numbers 0x60 to 0x65.
        /// </summary>
        Config_RemoteStartSignal                = 0x60,
        Config_InhibitReadySignal               = 0x61,
        Config_EndRunSignal                     = 0x62,
        Config_StartRunSignal                   = 0x63,
        Config_GCReadyOutSignal                 = 0x64,
        Config_PrepRunOutSignal                 = 0x65,

        /// <summary>
        /// Serial numbers and the manufacture date take 0x70 to 0x72, leave 0x73 to 0x75 unnamed,
        /// and the HMI serial follows at 0x76.
        /// </summary>
        Config_MainUnitSerialNumber             = 0x70,
        Config_ManufactureDate                  = 0x71,
        Config_ElectronicsSerialNumber          = 0x72,
        Config_HMISerialNumber                  = 0x76,

        Config_AuxHeater1                       = 0x78,  //heater on aux position 1
        Config_AuxHeater2                       = 0x79,  //heater on aux position 2
        Config_ValveOvenHeater1                 = 0x7A,  //valve oven heater A (gas 1)
        Config_ValveOvenHeater2                 = 0x7B,  //valve oven heater B (gas 2)
        Config_ValveOvenValveTypes              = 0x7C,  //valves installed
        //page 0x80........................................
        Config_AuxCarrierGasType1               = 0x80,  //gas on left aux channel
        /// <summary>
        /// Each aux carrier takes a four-number step: gas type at 0x80 + 4k with k from 0 to 2
        /// (0x80, 0x84, 0x88) and column position one above; carriers 2 and 3 add a back pressure
        /// mode two above (0x86, 0x8A).
        /// </summary>
        Config_AuxCarrierColumnPos1             = 0x81,  //column on left aux
        Config_AuxCarrierGasType2               = 0x84,  //auxCarrier 2
        Config_AuxCarrierColumnPos2             = 0x85,  //auxCarrier 2
        Config_AuxCarrierBackPressMode2         = 0x86,  //auxCarrier 2 (old values were single, dual, open tubular 2-4 psi, open tubular 6-10 psi)
        Config_AuxCarrierGasType3               = 0x88,  //auxCarrier 3
        Config_AuxCarrierColumnPos3             = 0x89,  //auxCarrier 3
        Config_AuxCarrierBackPressMode3         = 0x8A,  //or BPMode3

        /// <summary>
        /// HardwareConfig and its extended form are 0x10 apart, at 0x90 and 0xA0.
        /// </summary>
        Config_HardwareConfig                   = 0x90,
        Config_HardwareConfigExtended           = 0xA0,

        #endregion -------------------------------------------

        #region Column ----------------------------------------
        /// <summary>
        /// Column numbers equal the AuxCarrierColumn channel 1 numbers member for member, 0x01
        /// through 0x2A, so each Column value also equals the matching AuxCarrierColumn_Chan1
        /// value.
        /// </summary>
        Column_NominalID                        = 0x01,
        Column_MeasuredID                       = 0x03,
        Column_FilmThickness                    = 0x04,
        Column_Length                           = 0x06,
        Column_PreColumnPresent                 = 0x08,
        Column_PostColumnPresent                = 0x09,
        Column_PreColumnLength                  = 0x0A,
        Column_PostColumnLength                 = 0x0C,
        Column_PreColumnNominalID               = 0x0E,
        Column_PostColumnNominalID              = 0x10,

        /// <summary>
        /// The leak check items are two apart from 0x18, and the column evaluation items follow at
        /// 0x20, 0x24 and 0x25.
        /// </summary>
        Column_LeakCheckPressureSet             = 0x18,
        Column_LeakCheckAllowedPressureDrop     = 0x1A,
        Column_LeakCheckTimeout                 = 0x1C,

        Column_ColumnEvalMeasuredFlow           = 0x20,
        Column_ColumnEvalLeakCheckCtrl          = 0x24,
        Column_ColumnEvalLeakCheckStatus        = 0x25,

        Column_Description                      = 0x2A,
        #endregion -------------------------------------------

        #region AuxTempMethod ---------------------------------
        AuxTempMethod_Line1_TemperatureSet      = 0x01,
        AuxTempMethod_Line1_TemperatureOn       = 0x02,

        AuxTempMethod_Line2_TemperatureSet      = 0x11,
        AuxTempMethod_Line2_TemperatureOn       = 0x12,


        /// <summary>
        /// The eight valves take consecutive numbers, valve n at 0x1F + n, so valve 1 is 0x20 and
        /// valve 8 is 0x27.
        /// </summary>
        AuxTempMethod_Valve1_InitialOn          = 0x20,
        AuxTempMethod_Valve2_InitialOn          = 0x21,
        AuxTempMethod_Valve3_InitialOn          = 0x22,
        AuxTempMethod_Valve4_InitialOn          = 0x23,
        AuxTempMethod_Valve5_InitialOn          = 0x24,
        AuxTempMethod_Valve6_InitialOn          = 0x25,
        AuxTempMethod_Valve7_InitialOn          = 0x26,
        AuxTempMethod_Valve8_InitialOn          = 0x27,
        #endregion -------------------------------------------

        #region AuxCarrierMethod ------------------------------
        /// <summary>
        /// Channel 1 reuses the InletMethod numbers for its matching items: pressure 0x04 and 0x05,
        /// column flow 0x0E and 0x0F, carrier mode 0x10, vacuum compensation 0x11, initial time
        /// 0x2C, ramp count 0x2D and the ramps at 0x30 + 8n.
        /// </summary>
        AuxCarrierMethod_Chan1_PressureSet      = 0x04,
        AuxCarrierMethod_Chan1_PressureOn       = 0x05,
        AuxCarrierMethod_Chan1_ColumnFlowSet    = 0x0E,
        AuxCarrierMethod_Chan1_ColumnFlowOn     = 0x0F,
        AuxCarrierMethod_Chan1_CarrierMode      = 0x10,
        AuxCarrierMethod_Chan1_VacuumCompOn     = 0x11,
        AuxCarrierMethod_Chan1_InitialTime      = 0x2C,
        AuxCarrierMethod_Chan1_NumberRamps      = 0x2D,
        AuxCarrierMethod_Chan1_RampRate00       = 0x30,
        AuxCarrierMethod_Chan1_RampValue00      = 0x31,
        AuxCarrierMethod_Chan1_RampHoldTime00   = 0x32,
        AuxCarrierMethod_Chan1_RampRate01       = 0x38,
        AuxCarrierMethod_Chan1_RampValue01      = 0x39,
        AuxCarrierMethod_Chan1_RampHoldTime01   = 0x3A,
        AuxCarrierMethod_Chan1_RampRate02       = 0x40,
        AuxCarrierMethod_Chan1_RampValue02      = 0x41,
        AuxCarrierMethod_Chan1_RampHoldTime02   = 0x42,

        /// <summary>
        /// Channel 2 pressure is channel 1 pressure plus 0x50 (0x04 to 0x54) and channel 3 is plus
        /// 0xA0 (0x04 to 0xA4); channel 3 names its second number PressureCtrl where the others say
        /// PressureOn.
        /// </summary>
        AuxCarrierMethod_Chan2_PressureSet      = 0x54,
        AuxCarrierMethod_Chan2_PressureOn       = 0x55,

        AuxCarrierMethod_Chan3_PressureSet      = 0xA4,
        AuxCarrierMethod_Chan3_PressureCtrl     = 0xA5,
        #endregion -------------------------------------------

        #region AuxCarrierColumn ------------------------------
        /// <summary>
        /// The three channels repeat one layout at steps of 0x30: channel n's item is its channel 1
        /// number plus 0x30*(n-1), e.g. Description 0x2A, 0x5A, 0x8A and Length 0x06, 0x36, 0x66.
        /// </summary>
        AuxCarrierColumn_Chan1_NominalID            = 0x01,
        AuxCarrierColumn_Chan1_MeasuredID           = 0x03,
        AuxCarrierColumn_Chan1_FilmThickness        = 0x04,
        AuxCarrierColumn_Chan1_Length               = 0x06,
        AuxCarrierColumn_Chan1_PreColumnPresent     = 0x08,
        AuxCarrierColumn_Chan1_PostColumnPresent    = 0x09,
        AuxCarrierColumn_Chan1_PreColumnLength      = 0x0A,
        AuxCarrierColumn_Chan1_PostColumnLength     = 0x0C,
        AuxCarrierColumn_Chan1_PreColumnNominalID   = 0x0E,
        AuxCarrierColumn_Chan1_PostColumnNominalID  = 0x10,
        AuxCarrierColumn_Chan1_Description          = 0x2A,

        AuxCarrierColumn_Chan2_NominalID            = 0x31,
        AuxCarrierColumn_Chan2_MeasuredID           = 0x33,
        AuxCarrierColumn_Chan2_FilmThickness        = 0x34,
        AuxCarrierColumn_Chan2_Length               = 0x36,
        AuxCarrierColumn_Chan2_PreColumnPresent     = 0x38,
        AuxCarrierColumn_Chan2_PostColumnPresent    = 0x39,
        AuxCarrierColumn_Chan2_PreColumnLength      = 0x3A,
        AuxCarrierColumn_Chan2_PostColumnLength     = 0x3C,
        AuxCarrierColumn_Chan2_PreColumnNominalID   = 0x3E,
        AuxCarrierColumn_Chan2_PostColumnNominalID  = 0x40,
        AuxCarrierColumn_Chan2_Description          = 0x5A,

        AuxCarrierColumn_Chan3_NominalID            = 0x61,
        AuxCarrierColumn_Chan3_MeasuredID           = 0x63,
        AuxCarrierColumn_Chan3_FilmThickness        = 0x64,
        AuxCarrierColumn_Chan3_Length               = 0x66,
        AuxCarrierColumn_Chan3_PreColumnPresent     = 0x68,
        AuxCarrierColumn_Chan3_PostColumnPresent    = 0x69,
        AuxCarrierColumn_Chan3_PreColumnLength      = 0x6A,
        AuxCarrierColumn_Chan3_PostColumnLength     = 0x6C,
        AuxCarrierColumn_Chan3_PreColumnNominalID   = 0x6E,
        AuxCarrierColumn_Chan3_PostColumnNominalID  = 0x70,
        AuxCarrierColumn_Chan3_Description          = 0x8A,
        #endregion -------------------------------------------

        #region Names used by the parameter classes -----------
        // Other names the parameter classes use for the IDs above.
        FID_Temperature_SetPoint            = FID_TemperatureSet,
        /// <summary>
        /// Each name here equals the member on its right, so comparisons, switch labels and
        /// dictionary keys treat the pair as one value, and ToString or Enum.GetName on that value
        /// may return either name.
        /// </summary>
        FID_Temperature_OnOff               = FID_TemperatureOn,
        FID_Temperature_ActualVal           = FID_TemperatureAct,
        FID_Manifold_ActualTemp             = FID_ManifoldTemperatureAct,
        FID_GasFlow1_SetPoint               = FID_Gas1_FlowSet,
        FID_GasFlow1_OnOff                  = FID_Gas1_FlowOn,
        FID_GasFlow1_ActualVal              = FID_Gas1_FlowAct,
        FID_GasFlow2_SetPoint               = FID_Gas2_FlowSet,
        FID_GasFlow2_OnOff                  = FID_Gas2_FlowOn,
        FID_GasFlow2_ActualVal              = FID_Gas2_FlowAct,
        FID_GasFlow3_SetPoint               = FID_Gas3_FlowSet,
        FID_GasFlow3_OnOff                  = FID_Gas3_FlowOn,
        FID_GasFlow3_ActualVal              = FID_Gas3_FlowAct,
        FID_Signal_VFCValue                 = FID_SignalLevel,
        FID_FlameDetOn                      = FID_FlameOn,
        ECD_Temperature_OnOff               = ECD_TemperatureOn,
        /// <summary>
        /// ECD makeup maps to its gas 1 slot, while NPD makeup maps to gas 3, with hydrogen and air
        /// on gases 1 and 2; FPD hydrogen and air map to its gases 1 and 2, at 0x51 and 0x71.
        /// </summary>
        ECD_MakeupFlowSet                   = ECD_Gas1_FlowSet,
        ECD_MakeupFlowOn                    = ECD_Gas1_FlowOn,
        ECD_MakeupFlowAct                   = ECD_Gas1_FlowAct,
        NPD_HydrogenFlowSet                 = NPD_Gas1_FlowSet,
        NPD_HydrogenFlowOn                  = NPD_Gas1_FlowOn,
        NPD_HydrogenFlowAct                 = NPD_Gas1_FlowAct,
        NPD_AirFlowSet                      = NPD_Gas2_FlowSet,
        NPD_AirFlowOn                       = NPD_Gas2_FlowOn,
        NPD_AirFlowAct                      = NPD_Gas2_FlowAct,
        NPD_MakeupFlowSet                   = NPD_Gas3_FlowSet,
        NPD_MakeupFlowOn                    = NPD_Gas3_FlowOn,
        NPD_MakeupFlowAct                   = NPD_Gas3_FlowAct,
        /// <summary>
        /// TCD has one gas slot, so its reference flow names map to gas 1 at 0x31, 0x33 and 0x37.
        /// </summary>
        TCD_ReferenceFlowSet                = TCD_Gas1_FlowSet,
        TCD_ReferenceFlowOn                 = TCD_Gas1_FlowOn,
        TCD_ReferenceFlowAct                = TCD_Gas1_FlowAct,
        FPD_HydrogenFlowSet                 = FPD_Gas1_FlowSet,
        FPD_HydrogenFlowOn                  = FPD_Gas1_FlowOn,
        FPD_HydrogenFlowAct                 = FPD_Gas1_FlowAct,
        FPD_AirFlowSet                      = FPD_Gas2_FlowSet,
        FPD_AirFlowOn                       = FPD_Gas2_FlowOn,
        FPD_AirFlowAct                      = FPD_Gas2_FlowAct,
        /// <summary>
        /// These two FPD names take the DetMethod numbers 0x71 and 0x72, not numbers from the FPD
        /// block above.
        /// </summary>
        FPD_IgnitionThreshold               = DetMethod_FPD_IgnitionThreshold,
        FPD_PMTVoltageSet                   = DetMethod_FPD_PMTVoltageSet,
        /// <summary>
        /// CarrierModeStatus maps to FlowMode at 0x12 for both inlets.
        /// </summary>
        SSL_CarrierModeStatus               = SSL_FlowMode,
        PTV_CarrierModeStatus               = PTV_FlowMode,
        AuxTemperature_SerialNumber         = AuxControl_SerialNumber,
        AuxTemperature_FirmwareVersion      = AuxControl_FirmwareVersion,
        /// <summary>
        /// The Oven names here carry OvenMethod numbers, so Oven_InitialTemperature is 0x01 and
        /// equals Oven_DeviceType.
        /// </summary>
        Oven_InitialTemperature             = OvenMethod_InitialTemperature,
        Oven_InitialTime                    = OvenMethod_InitialTime,
        Oven_NumberRamps                    = OvenMethod_NumberRamps,
        /// <summary>
        /// Ramp n starts at Oven_RampStart + 4n: ramp 1 starts at 0x85, which is
        /// OvenMethod_RampRate01.
        /// </summary>
        Oven_RampStart                      = OvenMethod_RampRate00,     // four IDs a ramp: rate, temperature, hold time
        Events_NumberEvents                 = EventsMethod_NumberEvents,
        Events_EventsStart                  = EventsMethod_RunTime,      // four IDs an event: run time, type, action, value
        Main_HMIFirmwareVersion             = Main_HMISoftwareVersion,
        Config_PTV_CryogenicsGasType        = Config_PTVCryogenicsGasType,
        Config_PTV_CryogenicsEnable         = Config_PTVCryogenicsEnable,
        Config_PTV_CryogenicsCoolStage      = Config_PTVCryogenicsCoolStage,
        Config_PTV_CryogenicsThreshold      = Config_PTVCryogenicsThreshold,
        Config_PTV_CryogenicsTimeout        = Config_PTVCryogenicsTimeout,
        Config_TCD_CarrierSource            = Config_TCDCarrierSource,
        /// <summary>
        /// These two are 0x78 and 0x7A, each the first of a two-number pair: 0x78 and 0x79, then
        /// 0x7A and 0x7B.
        /// </summary>
        Config_AuxHeaterType                = Config_AuxHeater1,         // module 0: aux heaters 1 and 2
        Config_AuxHeater2Type               = Config_ValveOvenHeater1,   // module 1: valve oven heaters 1 and 2
        #endregion -------------------------------------------
    }
}
