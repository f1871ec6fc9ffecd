/*
 * Builds and runs the service side of the detector driver. Init creates a separate service device
 * with its commands and a long set of properties. Each property is bound to a firmware symbol
 * through AttachSymbolToPropertyQueue and collected in m_ParameterQueue. Incoming status packages
 * reach OnStatusChange, which hands each package to every queued property in registration order
 * and then applies any unsolicited Service.Code change. Most long-running commands send a package
 * through the main device, set a busy flag and leave it to their callback to keep or clear it
 * depending on Ack, Success, Error or another result. Init must run before any other member,
 * because nearly every field stays null until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.VWD.Properties;
using CmHelpers;

namespace Brimerel.Vanquish.VWD.Modules
{
    /// <summary>
    /// Implements IVanquish_Module for the service functions. One instance is tied to the
    /// MainDevice given to the constructor, and it drives that device's task sending, busy-state
    /// controller and ready calculation.
    /// </summary>
    internal class ModuleServiceMainDevice : IVanquish_Module
    {
        #region members

        /// <summary>
        /// Passed as the isReadOnly argument of InitSymbol, so the leak-sensor offset and the
        /// service lock are bound to their firmware symbols for reading only.
        /// </summary>
        protected const bool ReadOnly = true;
        protected const bool DoNotParseErrorReplies = true;
        /// <summary>
        /// Owner device, set once in the constructor. It is used for sending tasks, for the busy
        /// controller, for the configuration behind Cfg and for the ready calculation.
        /// </summary>
        private readonly MainDevice m_MainDevice;

        /// <summary>
        /// Set by Init. Until then the DDK and DDKMainDevice accessors return null.
        /// </summary>
        private IDriverInfo m_DriverInfo;
        /// <summary>
        /// Link through which symbol bindings, error decoding and the service-code packages travel.
        /// It is set in Init before any property is attached, because every InitSymbol call
        /// receives it.
        /// </summary>
        private IVanquish_CommunicationLink m_CommLink;

        /// <summary>
        /// Separate DDK device created in Init that owns most service commands and properties. It
        /// is exposed as DDKDevice, so commands created through DDKDevice land on this device too.
        /// </summary>
        private IDevice m_DDKServiceDevice;

        /// <summary>
        /// Holds every property bound to a firmware symbol, in the order Init registers them.
        /// OnStatusChange walks it for each package and
        /// GetListFWPropertiesMappedToVanquishProperties derives symbol names from it. Entries are
        /// only ever added.
        /// </summary>
        private Queue<IVanquish_Property> m_ParameterQueue;

        /// <summary>
        /// Last ready-check word parsed from the System.Status reply. It is null until the first
        /// successful reply, and also null whenever ParseInt32 yields no number.
        /// </summary>
        private int? m_statusBits;

        #endregion members
        #region-- ServiceProperties --

        /// <summary>
        /// Returns the ADC mode last stored by PropAdcModeOnValueResponseHandler, or -1 (named
        /// Auto) as seeded in InitDataProcessingParams. Reading it before Init throws, because the
        /// property object does not exist yet.
        /// </summary>
        internal int? ADCMode { get { return m_prop_ADC_Mode.Property.Value; } }

        internal VwdPropertyInt PropertyAdcMode { get { return m_prop_ADC_Mode; } }

        /// <summary>
        /// The setter lets other code overwrite the cached word, and OnResponseSystemStatus
        /// replaces it again on every successful reply.
        /// </summary>
        internal int? StatusBits
        {
            get { return m_statusBits; }
            set { m_statusBits = value; }
        }

        /// <summary>
        /// This is the same controller instance the main device exposes. Every SetBusy call in this
        /// class goes through it, so flags set here are visible wherever that controller is read.
        /// </summary>
        public VanquishVWD_BusyState BusyStateController { get { return m_MainDevice.BusyStateController; } }

        internal VwdPropertyInt PropertyAcqState { get { return m_prop_acqState; } }

        /// <summary>
        /// Raw DDK property rather than a Vwd wrapper. It is never attached to the queue, so
        /// firmware packages change it only through the Service.Code branch of OnStatusChange and
        /// the service callbacks.
        /// </summary>
        private IIntProperty m_prop_ServiceCode;

        #region    -- ValidationValues --

        ///////////////////serivce REF Wavelength //////////////////

        internal VwdPropertyDouble PropertyGratingConstantGrid { get { return m_prop_GratingConstantGrid; } }
        internal VwdPropertyDouble PropertyGratingConstantTransratio { get { return m_prop_GratingConstantTransratio; } }

        /// <summary>
        /// Null-guarded, so code running before Init gets null instead of an exception. Init itself
        /// dereferences the result directly and therefore needs a non-null driver info.
        /// </summary>
        private IDDK DDK
        {
            get
            {
                if (m_DriverInfo == null)
                {
                    return null;
                }
                return m_DriverInfo.DDK;
            }
        }

        /// <summary>
        /// Same guard as DDK. Init reads the Name of this device to build the service device name,
        /// so a null main device there would throw.
        /// </summary>
        private IDevice DDKMainDevice
        {
            get
            {
                if (m_DriverInfo == null)
                {
                    return null;
                }
                return m_DriverInfo.DDKMainDevice;
            }
        }

        /// <summary>
        /// Returns null when the main device or its driver is absent. The lamp checks in the Init
        /// helpers call IsUVLampConfigured and IsVISLampConfigured on it unguarded, so both must
        /// exist before Init runs.
        /// </summary>
        private VWDConfigurationParser Cfg
        {
            get
            {
                if (m_MainDevice == null || m_MainDevice.Driver == null)
                {
                    return null;
                }
                return m_MainDevice.Driver.Cfg;
            }
        }

        /// <summary>
        /// Wrapped in Vanquish_PropertyInt instead of a Vwd property. It is enqueued directly in
        /// Init rather than through AttachSymbolToPropertyQueue, so IgnoreErrorPackages is never
        /// set on it here.
        /// </summary>
        private Vanquish_PropertyInt m_prop_LeakCalibrationValue;

        private VwdPropertyInt m_prop_ServiceLock;

        /// <summary>
        /// Ten intensity readings bound to indices 0 to 9 of the single firmware symbol
        /// List.Intensity, in the wavelength order of their names.
        /// </summary>
        private VwdPropertyDouble m_prop_ListIntensity190, m_prop_ListIntensity230, m_prop_ListIntensity300, m_prop_ListIntensity350, m_prop_ListIntensity400, m_prop_ListIntensity500, m_prop_ListIntensity600, m_prop_ListIntensity700, m_prop_ListIntensity800, m_prop_ListIntensity900;



        /// <summary>
        /// Internal so other code can reach it. Unlike the rest, it is created on the main device,
        /// not on the service device.
        /// </summary>
        internal VwdPropertyInt m_prop_AutozeroAuto;

        private VwdPropertyDouble m_prop_VIS_MaxTemp;
        private VwdPropertyDouble m_prop_VISLampIntensity;
        private VwdPropertyDouble m_prop_VISInitialLampIntensity;
        private VwdPropertyDouble m_prop_VISFactoryLampIntensity;
        private VwdPropertyString m_prop_VIS_PrepTime;
        private VwdPropertyDouble m_prop_UV_MaxTemp;
        private VwdPropertyDouble m_prop_UVLampIntensity;
        private VwdPropertyDouble m_prop_UVInitialLampIntensity;
        private VwdPropertyDouble m_prop_UVFactoryLampIntensity;
        private VwdPropertyString m_prop_UV_PrepTime;
        private VwdPropertyInt m_prop_UVLampVoltage;

        /// <summary>
        /// Not bound to any firmware symbol. User writes go through OnAcqState to the main device,
        /// and the value itself is only seeded with 0 in InitLampParams.
        /// </summary>
        internal VwdPropertyInt m_prop_acqState;

        private VwdPropertyDouble m_prop_GratingConstantTransratio;
        private VwdPropertyDouble m_prop_GratingConstantGrid;
        private VwdPropertyDouble m_prop_GratingConstantFactoryTransratio;
        private VwdPropertyDouble m_prop_GratingConstantFactoryGrid;
        private VwdPropertyInt m_prop_BackupMemoryStatusErrorId;
        private VwdPropertyInt m_prop_BackupMemoryStatusErrorCount;
        private VwdPropertyInt m_prop_BackupMemoryStatusFlags;
        private VwdPropertyInt m_prop_UV_heatup;
        private VwdPropertyDouble m_prop_UV_heatupV, m_prop_UV_operateV;
        private VwdPropertyDouble m_prop_Grating_Intensity_R, m_prop_Grating_Intensity_M;
        private VwdPropertyDouble m_prop_ZeroOrderReferenceUV, m_prop_ZeroOrderReferenceVIS, m_prop_ZeroOrderReferenceUVVIS;
        private VwdPropertyDouble m_prop_ZeroOrderMeasurementUV, m_prop_ZeroOrderMeasurementVIS, m_prop_ZeroOrderMeasurementUVVIS;
        private VwdPropertyInt m_prop_ShutterMotorPosition;

        private VwdPropertyDouble m_prop_PeakDetectWvlMeasm, m_prop_PeakDetectWvlRef, m_prop_PeakDetectLinewidthMeasm, m_prop_PeakDetectLinewidthRef;
        private VwdPropertyInt m_prop_Wavelengths_Reference_Result_Status;
        private VwdPropertyDouble m_prop_DAlpha_std_meas, m_prop_DAlpha_std_ref, m_prop_DAlpha_ho_meas, m_prop_DAlpha_ho_ref;

        private VwdPropertyDouble m_prop_Clock;
        private VwdPropertyInt m_prop_OpticalPath_Flowcell;
        private VwdPropertyDouble m_prop_Volume_Flowcell;
        private VwdPropertyInt m_prop_MaxPressure_Flowcell;
        private VwdPropertyInt m_propFlowCellUv;
        private VwdPropertyInt m_propFlowCellVis;

        private VwdPropertyString m_prop_Optics_SN;
        private VwdPropertyString m_prop_Optics_Grating;
        private VwdPropertyInt m_prop_HardwareRevision_Optics;
        private VwdPropertyInt m_prop_Optics_Details;
        private VwdPropertyInt m_prop_HardwareRevision, m_prop_CpuBoardRevision;
        private VwdPropertyString m_prop_FpLibVersion;

        private VwdPropertyInt m_prop_FilterCalibration;
        private VwdPropertyDouble m_prop_Grating_Offset;
        private VwdPropertyDouble m_prop_Grating_Position;
        private VwdPropertyString m_prop_SerialNo_Mainboard;
        private VwdPropertyString m_prop_System_Status;
        private VwdPropertyInt m_prop_Firmware;
        private VwdPropertyString m_prop_ProductionStatus;
        private VwdPropertyDouble m_prop_Temperature_Supply;
        private VwdPropertyDouble m_prop_ElectronicsTemp_InternalTarget;
        private VwdPropertyDouble m_prop_Temperature_Cooling;
        private VwdPropertyDouble m_prop_LamphouseTemp_Nominal;
        private VwdPropertyDouble m_prop_LamphouseTemp_InternalTarget;
        private VwdPropertyInt m_prop_LamphouseTemp_State;

        private VwdPropertyInt m_prop_ADC_Averages_Single;
        private VwdPropertyDouble m_AdcMeasRefFactor;
        private VwdPropertyInt m_prop_ADC_Mode;
        private VwdPropertyInt m_prop_DarkCurrMeasmOffset;
        private VwdPropertyDouble m_prop_DarkCurrMeasmSlope, m_prop_DarkCurrMeasmCorr;
        private VwdPropertyInt m_prop_DarkCurrRefOffset;
        private VwdPropertyDouble m_prop_DarkCurrRefSlope, m_prop_DarkCurrRefCorr;

        private VwdPropertyInt m_prop_DarkCurrentCorrectionUv;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionVis;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionBoth;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_190;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_230;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_260;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_300;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_350;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_400;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_450;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_500;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_600;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_700;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_800;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Uv_900;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_190;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_230;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_260;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_300;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_350;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_400;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_450;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_500;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_600;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_700;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_800;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_UvVis_900;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_190;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_230;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_260;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_300;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_350;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_400;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_450;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_500;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_600;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_700;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_800;
        private VwdPropertyInt m_prop_DarkCurrentCorrectionSpectral_Vis_900;

        private VwdPropertyInt m_prop_ADCTestMeasm;
        private VwdPropertyInt m_prop_ADCTestRef;
        private VwdPropertyDouble m_prop_ADCTestRatio;

        private VwdPropertyInt m_prop_GratingInitCheckResultValueNew;
        private VwdPropertyInt m_prop_GratingInitCheckResultValuePrevious;
        private VwdPropertyInt m_prop_GratingDirectionalApproach;
        private VwdPropertyInt m_prop_ExtSync_PreTrigger;
        #endregion
        /// <summary>
        /// Lets other code push a supply temperature into the ElectronicsTemp property. This is
        /// only valid after InitTemperatureParams has created that property; before then the setter
        /// throws.
        /// </summary>
        internal double ElectronicsTemp
        {
            set
            {
                m_prop_Temperature_Supply.Property.Update(value);
            }
        }

        #region -- ServiceCommands --

        private ICommand m_cmd_CmdString;

        private ICommand m_cmd_CalibrateLeakSensor;

        private ICommand m_cmd_GetServiceCode;

        private ICommand m_cmd_Shutter_Calibrate;

        private ICommand m_cmd_Peak;

        private ICommand m_cmd_Calibrate;

        private ICommand m_cmd_Fan_LampHouse_Calibrate;

        private ICommand m_cmd_DarkCurrent;

        #endregion

        #endregion

        internal VwdPropertyDouble PropertyClock { get { return m_prop_Clock; } }

        /// <summary>
        /// Reads and writes the Shutter.Status property directly. The status handler and
        /// FilterCalibrationCallback write the same property, so the last writer wins.
        /// </summary>
        internal int? FilterCalibration
        {
            get { return m_prop_FilterCalibration.Property.Value; }
            set { m_prop_FilterCalibration.Property.Update(value); }
        }

        internal VwdPropertyInt PropertyFilterCalibration { get { return m_prop_FilterCalibration; } }

        internal VwdPropertyInt PropertyShutterMotorPosition { get { return m_prop_ShutterMotorPosition; } }

        /// <summary>
        /// Exposes the wavelength calibration command created in InitCalibrationParams; null before
        /// Init.
        /// </summary>
        internal ICommand CommandCalibrate
        {
            get { return m_cmd_Calibrate; }
        }

        /// <summary>
        /// Exposes the dark-current command created in Init; null before Init.
        /// </summary>
        internal ICommand CommandDarkCurrent
        {
            get { return m_cmd_DarkCurrent; }
        }

        /// <summary>
        /// Only stores the owner. All devices, properties and commands are created later in Init.
        /// </summary>
        internal ModuleServiceMainDevice(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        #region IVanquish_Module Members

        /// <summary>
        /// Creates the service device under the owner, then all commands and properties. The order
        /// matters: m_CommLink must be set and m_ParameterQueue must exist before the first
        /// AttachSymbolToPropertyQueue call. The six helper Init methods run last because they rely
        /// on DDK, m_CommLink, Cfg and the owner's MaxWavelength.
        /// </summary>
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo;
            m_CommLink = commLink;

            // The service device is named after the main device with a _Service suffix, so a main
            // device named X yields X_Service.
            m_DDKServiceDevice = DDK.CreateDevice(DDKMainDevice.Name + "_Service", Resources.HID_MainServiceDevice);
            m_DDKServiceDevice.SetOwner(owner);
            // Restricts this device to implementor and service audit levels. Every command and
            // property created below uses the same combination.
            m_DDKServiceDevice.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;

            // Created before any property is attached, because every attach helper enqueues into
            // it.
            m_ParameterQueue = new Queue<IVanquish_Property>();

            #region Autozero
            // for AZ AUT

            m_prop_AutozeroAuto = new VwdPropertyInt(DDK, DDKMainDevice, "AutozeroAuto", Resources.hidAutozeroAuto, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 2);
            // Seeded with 1 so the property has a value before the first firmware report. The
            // false argument selects the boolean overload, which binds the whole AutoZero.Auto
            // value as writable.
            m_prop_AutozeroAuto.Property.Update(1);

            AttachSymbolToPropertyQueue(m_prop_AutozeroAuto, "AutoZero.Auto", false);

            #endregion


            #region Dark Current Command

            // Dark Current
            m_cmd_DarkCurrent = DDKDevice.CreateCommand("RunDarkCurrentDetermination", Resources.hidRunDarkCurrentDetermination);
            // DDKDevice is the service device created above, so this command is registered there
            // and not on the main device.
            m_cmd_DarkCurrent.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            // OnDarkCurrent marks the busy flag and hands the request to the main device, whose
            // DarkCurrentCallback receives the reply.
            m_cmd_DarkCurrent.OnCommand += OnDarkCurrent;
            // Preflight is forwarded to the main device's PreexecPreflightBusy check before the
            // command runs.
            m_cmd_DarkCurrent.OnPreflightCommand += PreexecPreflightBusy;
            m_cmd_DarkCurrent.ImmediateNotReady = true;
            #endregion

            #region LeakSensor

            // The leak calibration request goes through m_CommLink rather than the main device's
            // task queue, and its progress is reported only as audit messages.
            m_cmd_CalibrateLeakSensor = m_DDKServiceDevice.CreateCommand("LeakSensorCalibrate", Resources.HID_LeakSensorCalibrate);
            m_cmd_CalibrateLeakSensor.OnCommand += OnCalibrateLeakSensor;
            m_cmd_CalibrateLeakSensor.OnPreflightCommand += PreexecPreflightBusy;
            m_cmd_CalibrateLeakSensor.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;

            var prop_LeakCalib = PropertyHelpers.CreateIntProperty(m_DriverInfo.DDK, m_DDKServiceDevice, "LeakCalibrationValue",
                Resources.HID_LeakCalibrationValue, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly,
                -2048, 2048, "", false);
            // The firmware value is limited to -2048..2048. The wrapped property is bound
            // read-only to LeakSensor.CalibOffset and then enqueued, so OnStatusChange updates it
            // like every other queued property.
            m_prop_LeakCalibrationValue = new Vanquish_PropertyInt(prop_LeakCalib);
            m_prop_LeakCalibrationValue.InitSymbol(commLink, "LeakSensor.CalibOffset", ReadOnly);
            m_ParameterQueue.Enqueue(m_prop_LeakCalibrationValue);

            #endregion

            #region -- ServiceCode --

            // service challenge
            m_cmd_GetServiceCode = m_DDKServiceDevice.CreateCommand("GetServiceCode", Resources.HID_GetServiceCode);
            m_cmd_GetServiceCode.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            // The command only sends a random challenge. The firmware's reply is reported in an
            // audit message by OnGetServiceCodeCallback and does not change any property.
            m_cmd_GetServiceCode.OnCommand += OnGetServiceCode;

            // service
            ITypeInt typeServiceCode = m_DriverInfo.DDK.CreateInt(Int32.MinValue + 2, Int32.MaxValue - 2);
            // The code range is Int32.MinValue + 2 to Int32.MaxValue - 2, and only 0 and 1 carry
            // names. A user may write any code in range, but this class only ever stores 0 or 1
            // into the property itself.
            typeServiceCode.AddNamedValue("NoService", 0);
            typeServiceCode.AddNamedValue("Service", 1);
            m_prop_ServiceCode = m_DDKServiceDevice.CreateProperty("ServiceCode", Resources.HID_ServiceCode, typeServiceCode);
            // Writable so a user can enter a code. The preflight handler may post a warning, and
            // the set handler forwards the value to the firmware.
            m_prop_ServiceCode.Writeable = true;
            m_prop_ServiceCode.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            m_prop_ServiceCode.OnPreflightSetProperty +=
                new SetPropertyEventHandler(m_prop_ServiceCode_OnPreflightSetProperty);
            m_prop_ServiceCode.OnSetProperty += new SetPropertyEventHandler(m_prop_ServiceCode_OnSetProperty);

            // ServiceLock
            m_prop_ServiceLock = new VwdPropertyInt(m_DriverInfo.DDK, m_DDKServiceDevice, "ServiceLock",
                "Resources.HID_ServiceLock", AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly,
                Int32.MinValue, Int32.MaxValue, "");
            // Kept out of the symbol table and bound read-only to Service.Lock, then enqueued so
            // status packages keep it current.
            m_prop_ServiceLock.Property.ExcludeFromSymbolTable = true;
            m_prop_ServiceLock.InitSymbol(m_CommLink, "Service.Lock", ReadOnly);
            m_ParameterQueue.Enqueue(m_prop_ServiceLock);

            #endregion

            // Free-text passthrough. On_CmdString splits the required String parameter, at most
            // 256 characters, into a firmware name and a value.
            m_cmd_CmdString = DDKDevice.CreateCommand("CmdString", Resources.hidCmdString);
            m_cmd_CmdString.OnCommand += new CommandEventHandler(On_CmdString);
            m_cmd_CmdString.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            ITypeString typeString = DDK.CreateString(256);
            var cmdStringParm = m_cmd_CmdString.AddParameter("String",
                                                                Resources.hidString, typeString);
            // Required, so the DDK rejects the command when no string is supplied before
            // On_CmdString runs.
            cmdStringParm.Required = true;

            // ListIntensity
            // Producing meaningful symbol laces with HIDs for every LIST_INTENSITY wl
            m_prop_ListIntensity190 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity190", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            // Index 0 of List.Intensity. The value inc 10000 goes to InitSymbol together with dec
            // 0, for a property holding 0 to 1000 µV with 3 decimals. The nine properties that
            // follow repeat this with indices 1 to 9.
            AttachSymbolToPropertyQueue(m_prop_ListIntensity190, "List.Intensity", 0, inc: 10000);
            // Every list-intensity property shares the same ValueUpdated handler from
            // VanquishVWDUtils.
            m_prop_ListIntensity190.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity230 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity230", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity230, "List.Intensity", 1, inc: 10000);
            m_prop_ListIntensity230.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity300 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity300", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity300, "List.Intensity", 2, inc: 10000);
            m_prop_ListIntensity300.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity350 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity350", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity350, "List.Intensity", 3, inc: 10000);
            m_prop_ListIntensity350.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity400 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity400", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity400, "List.Intensity", 4, inc: 10000);
            m_prop_ListIntensity400.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity500 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity500", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity500, "List.Intensity", 5, inc: 10000);
            m_prop_ListIntensity500.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity600 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity600", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity600, "List.Intensity", 6, inc: 10000);
            m_prop_ListIntensity600.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity700 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity700", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity700, "List.Intensity", 7, inc: 10000);
            m_prop_ListIntensity700.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity800 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity800", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity800, "List.Intensity", 8, inc: 10000);
            m_prop_ListIntensity800.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);
            m_prop_ListIntensity900 = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ListIntensity900", Resources.hidChannelIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, 3, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroVolt));
            AttachSymbolToPropertyQueue(m_prop_ListIntensity900, "List.Intensity", 9, inc: 10000);
            m_prop_ListIntensity900.ValueUpdated += new ValueUpdatedEventHandler(VanquishVWDUtils.ChannelIntensityOnValueUpdated);


            // The helpers run in this order: lamp, grating, calibration, info, temperature, data
            // processing. Each one appends to m_ParameterQueue, so this is also the order in which
            // OnStatusChange updates their properties.
            InitLampParams();

            InitGratingParams();

            InitCalibrationParams();

            InitInfoParams();

            InitTemperatureParams();

            InitDataProcessingParams();

        }

        /// <summary>
        /// Creates the VIS and UV lamp properties. Most of them are hidden from the symbol table
        /// when Cfg reports that lamp as not configured, so Cfg must be non-null here.
        /// </summary>
        private void InitLampParams()
        {
            // WL for VIS-Lamp
            // the max and min values are changed in MainDevice.cs - IDevice OnInit()
            m_prop_VISLampIntensity = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "VISLampIntensity", Resources.hidVISLampIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue / 10.0, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            // -0.1 lies below the minimum of 0 and is named LampIsOff. OnResponseVisLampIntensity
            // writes exactly this value when the firmware reports '*'.
            m_prop_VISLampIntensity.Property.DataType.AddNamedValue("LampIsOff", -0.1);
            // Binds index 0 of VISLamp.Intensity with inc 10. OnResponseVisLampIntensity then
            // converts the reply itself, dividing by 10.
            AttachSymbolToPropertyQueue(m_prop_VISLampIntensity, "VISLamp.Intensity", 0, excludeFromSymbolTable: !Cfg.IsVISLampConfigured(), inc: 10);
            m_prop_VISLampIntensity.ValueResponseHandler += new VanquishCommandCallback(OnResponseVisLampIntensity);

            // Same 0 to int.MaxValue * 10.0 µW range as the factory value. The response handler
            // multiplies field 5 by 10.
            m_prop_VISInitialLampIntensity = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "VISInitialLampIntensity", Resources.hidVISInitialLampIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue * 10.0, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            // Binds field 5 of VISLamp.Status. Error packages are ignored for this property, which
            // shares the symbol with VIS_MaxTemp at field 3.
            AttachSymbolToPropertyQueue(m_prop_VISInitialLampIntensity, "VISLamp.Status", 5, excludeFromSymbolTable: !Cfg.IsVISLampConfigured(), inc: 1, ignoreErrorPackages: true);
            m_prop_VISInitialLampIntensity.ValueResponseHandler += new VanquishCommandCallback(OnResponseVisLampInitialIntensity);
            m_prop_VIS_MaxTemp = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "VisLamp_MaxTemp", Resources.hidVisLamp_MaxTemp, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 255, 1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCentigrade));
            // The maximum temperature is 0..255 °C with one decimal, bound to field 3 of the same
            // VISLamp.Status symbol with inc 10.
            AttachSymbolToPropertyQueue(m_prop_VIS_MaxTemp, "VISLamp.Status", 3, excludeFromSymbolTable: !Cfg.IsVISLampConfigured(), inc: 10, ignoreErrorPackages: true);

            // Holds a string of up to 17 characters. OnResponseVisPrepTime converts field 3 of
            // Info.VISLamp with ParseTimeT before storing it.
            m_prop_VIS_PrepTime = new VwdPropertyString(DDK, m_DDKServiceDevice, "VisLamp_FirstUsageTime", Resources.hidVisLamp_FirstUsageTime, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 17);
            AttachSymbolToPropertyQueue(m_prop_VIS_PrepTime, "Info.VISLamp", 3, excludeFromSymbolTable: !Cfg.IsVISLampConfigured(), ignoreErrorPackages: true);
            m_prop_VIS_PrepTime.ValueResponseHandler += new VanquishCommandCallback(OnResponseVisPrepTime);

            m_prop_VISFactoryLampIntensity = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "VISFactoryLampIntensity", Resources.hidVISFactoryLampIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue * 10.0, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            // Binds field 4 of Info.VISLamp, the same symbol as the first-usage time at field 3.
            // The handler scales the raw field by 10.
            AttachSymbolToPropertyQueue(m_prop_VISFactoryLampIntensity, "Info.VISLamp", 4, excludeFromSymbolTable: !Cfg.IsVISLampConfigured(), inc: 1, ignoreErrorPackages: true);
            m_prop_VISFactoryLampIntensity.ValueResponseHandler += new VanquishCommandCallback(OnResponsePropVisFactoryLampIntensity);

            // Operating voltage of 1..300 V, bound to the whole UVLamp.OpVoltage value and hidden
            // without a UV lamp.
            m_prop_UVLampVoltage = new VwdPropertyInt(DDK, m_DDKServiceDevice, "UVLampVoltage", Resources.hidUvLampVoltage, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, 300, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Volt));
            AttachSymbolToPropertyQueue(m_prop_UVLampVoltage, "UVLamp.OpVoltage", excludeFromSymbolTable: !Cfg.IsUVLampConfigured());

            // WL for UV-Lamp
            // the max and min values are changed in MainDevice.cs - IDevice OnInit()
            m_prop_UVLampIntensity = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "UVLampIntensity", Resources.hidUvLampIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue / 10.0, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            // Mirrors the VIS case. -0.1 is named LampIsOff and is written by
            // OnResponseUvLampIntensity on a '*' reply.
            m_prop_UVLampIntensity.Property.DataType.AddNamedValue("LampIsOff", -0.1);
            AttachSymbolToPropertyQueue(m_prop_UVLampIntensity, "UVLamp.Intensity", 0, excludeFromSymbolTable: !Cfg.IsUVLampConfigured(), inc: 10);
            m_prop_UVLampIntensity.ValueResponseHandler += new VanquishCommandCallback(OnResponseUvLampIntensity);

            m_prop_UVInitialLampIntensity = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "UVInitialLampIntensity", Resources.hidUVInitialLampIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue * 10.0, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            // Binds field 5 of UVLamp.Status, matching the index that
            // OnResponseUvLampInitialIntensity reads.
            AttachSymbolToPropertyQueue(m_prop_UVInitialLampIntensity, "UVLamp.Status", 5, excludeFromSymbolTable: !Cfg.IsUVLampConfigured(), inc: 1, ignoreErrorPackages: true);
            m_prop_UVInitialLampIntensity.ValueResponseHandler += new VanquishCommandCallback(OnResponseUvLampInitialIntensity);

            m_prop_UV_MaxTemp = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "UvLamp_MaxTemp", Resources.hidUvLamp_MaxTemp, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 255, 1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCentigrade));
            // Binds field 3 of UVLamp.Status with inc 10 and one decimal. Error packages are
            // ignored.
            AttachSymbolToPropertyQueue(m_prop_UV_MaxTemp, "UVLamp.Status", 3, excludeFromSymbolTable: !Cfg.IsUVLampConfigured(), inc: 10, ignoreErrorPackages: true);

            m_prop_UV_PrepTime = new VwdPropertyString(DDK, m_DDKServiceDevice, "UvLamp_FirstUsageTime", Resources.hidUvLamp_FirstUsageTime, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 17);
            // Binds field 3 of Info.UVLamp, and OnResponseUvPrepTime reads that same field.
            AttachSymbolToPropertyQueue(m_prop_UV_PrepTime, "Info.UVLamp", 3, excludeFromSymbolTable: !Cfg.IsUVLampConfigured(), ignoreErrorPackages: true);
            m_prop_UV_PrepTime.ValueResponseHandler += new VanquishCommandCallback(OnResponseUvPrepTime);

            m_prop_UVFactoryLampIntensity = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "UVFactoryLampIntensity", Resources.hidUVFactoryLampIntensity, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue * 10.0, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            // Binds field 4 of Info.UVLamp, and the handler multiplies it by 10.
            AttachSymbolToPropertyQueue(m_prop_UVFactoryLampIntensity, "Info.UVLamp", 4, excludeFromSymbolTable: !Cfg.IsUVLampConfigured(), inc: 1, ignoreErrorPackages: true);
            m_prop_UVFactoryLampIntensity.ValueResponseHandler += new VanquishCommandCallback(OnResponseUvFactoryLampIntensity);
            
            // Acquisition State, command dokumented as getter and setter
            m_prop_acqState = new VwdPropertyInt(DDK, m_DDKServiceDevice, "AcqState", Resources.hidAcqState, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, typeof(AcqState));
            // Only set events are wired. The property is never attached to the queue, so firmware
            // packages do not update it.
            m_prop_acqState.Property.OnSetProperty += OnAcqState;

            // Seeds the acquisition state with 0 so it has a value before any user write.
            m_prop_acqState.Property.Update(0);

            // UV_heat_up state of UVLamp
            m_prop_UV_heatup = new VwdPropertyInt(DDK, m_DDKServiceDevice, "UvLamp_heatup", Resources.hidUvLampDescHeatup, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 120, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Second));
            // Heat-up time of 0..120 s at field 0 of UVLamp.Desc. The two voltages below take
            // fields 1 and 2 of the same symbol.
            AttachSymbolToPropertyQueue(m_prop_UV_heatup, "UVLamp.Desc", 0, excludeFromSymbolTable: !Cfg.IsUVLampConfigured());

            // UV_heat_up state of U_heatupVLamp
            m_prop_UV_heatupV = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "UvLamp_heatupV", Resources.hidUvLampDescHeatupV, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0.9, 5, 2, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Volt));
            // 0.9..5 V with two decimals, passed inc 100. The operate voltage below uses the same
            // settings at field 2.
            AttachSymbolToPropertyQueue(m_prop_UV_heatupV, "UVLamp.Desc", 1, excludeFromSymbolTable: !Cfg.IsUVLampConfigured(), inc: 100, ignoreErrorPackages: true);

            // UV_heat_up state of U_operateVLamp
            m_prop_UV_operateV = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "UvLamp_operateV", Resources.hidUvLampDescOperateV, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0.9, 5, 2, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Volt));
            AttachSymbolToPropertyQueue(m_prop_UV_operateV, "UVLamp.Desc", 2, excludeFromSymbolTable: !Cfg.IsUVLampConfigured(), inc: 100, ignoreErrorPackages: true);
        }

        /// <summary>
        /// Creates the grating constants, intensities and init-check values. The constants are
        /// seeded with defaults before binding, so they are readable before the first firmware
        /// report.
        /// </summary>
        private void InitGratingParams()
        {
            // WL for GratingConstantTransratio
            m_prop_GratingConstantTransratio = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "GratingConstantTransratio", Resources.hidGratingConstantTransratio, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 3.5, 6, 3, "");
            // The default of 4.2 sits inside the 3.5..6 range. The factory copy below gets the
            // same seed.
            m_prop_GratingConstantTransratio.Property.Update(4.2);
            AttachSymbolToPropertyQueue(m_prop_GratingConstantTransratio, "Grating.Constants", 0, inc: 1000);

            // WL for GratingConstantGrid
            m_prop_GratingConstantGrid = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "GratingConstantGrid", Resources.hidGratingConstantGrid, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1500, 2000, 1, "");
            // The default of 1800 sits inside the 1500..2000 range, with one decimal and inc 10.
            m_prop_GratingConstantGrid.Property.Update(1800);
            AttachSymbolToPropertyQueue(m_prop_GratingConstantGrid, "Grating.Constants", 1, inc: 10);

            // WL for GratingConstantFactoryTransratio
            m_prop_GratingConstantFactoryTransratio = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "GratingConstantFactoryTransratio", Resources.hidGratingConstantFactoryTransratio, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 3.5, 6, 3, "");
            m_prop_GratingConstantFactoryTransratio.Property.Update(4.2);
            // Binds field 0 of Grating.Constants.Factory, parallel to the live Grating.Constants
            // symbol above.
            AttachSymbolToPropertyQueue(m_prop_GratingConstantFactoryTransratio, "Grating.Constants.Factory", 0, inc: 1000);

            // WL for GratingConstantFactoryGrid
            m_prop_GratingConstantFactoryGrid = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "GratingConstantFactoryGrid", Resources.hidGratingConstantFactoryGrid, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1500, 2000, 1, "");
            m_prop_GratingConstantFactoryGrid.Property.Update(1800);
            AttachSymbolToPropertyQueue(m_prop_GratingConstantFactoryGrid, "Grating.Constants.Factory", 1, inc: 10);

            // WL for Grating_Intensity_R
            // the max and min values are changed in MainDevice.cs - IDevice OnInit() also FAC
            m_prop_Grating_Intensity_R = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "Grating_Intensity_R", Resources.hidGratingIntensityR, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue / 10, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            AttachSymbolToPropertyQueue(m_prop_Grating_Intensity_R, "Grating.Intensity", 0, inc: 10);

            // WL for Grating_Intensity_M
            // the max and min values are changed in MainDevice.cs - IDevice OnInit() also FAC
            m_prop_Grating_Intensity_M = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "Grating_Intensity_M", Resources.hidGratingIntensityM, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, int.MaxValue / 10, 0, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MicroWatt));
            // R takes index 0 and M index 1 of Grating.Intensity. Only M ignores error packages.
            AttachSymbolToPropertyQueue(m_prop_Grating_Intensity_M, "Grating.Intensity", 1, inc: 10, ignoreErrorPackages: true);

            // GratingInitCheckResultValue
            // it will not be logged and reflects the result of the initialization check
            m_prop_GratingInitCheckResultValueNew = new VwdPropertyInt(DDK, m_DDKServiceDevice, "GratingInitCheckReference", Resources.hidGratingInitCheckResultLatest, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -1000, 1000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            // isReadOnly false binds the result writable, with a range of -1000..1000 and no unit.
            AttachSymbolToPropertyQueue(m_prop_GratingInitCheckResultValueNew, "Grating.InitCheck.Result", 0, isReadOnly: false);

            // GratingInitCheckDifference
            // individual presentation of each channels ran in the check
            m_prop_GratingInitCheckResultValuePrevious = new VwdPropertyInt(DDK, m_DDKServiceDevice, "GratingInitCheckDifference", Resources.hidGratingInitCheckResultDiffToPrevious, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -1000, 1000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            // Field 1 of the same Grating.InitCheck.Result symbol, also writable, with error
            // packages ignored.
            AttachSymbolToPropertyQueue(m_prop_GratingInitCheckResultValuePrevious, "Grating.InitCheck.Result", 1, isReadOnly: false, ignoreErrorPackages: true);

            // GratingDirectionalApproach
            m_prop_GratingDirectionalApproach = new VwdPropertyInt(DDK, m_DDKServiceDevice, "GratingDirectionalApproach", Resources.hidGratingDirectionalApproach, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -30, 30, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            // Bound writable to field 0 of Grating.DirectionalApproach, with a range of -30..30.
            AttachSymbolToPropertyQueue(m_prop_GratingDirectionalApproach, "Grating.DirectionalApproach", 0, isReadOnly: false);
        }

        /// <summary>
        /// Creates the ADC, dark-current, stray-light and ADC-test properties. The stray-light
        /// groups are hidden depending on which lamps Cfg reports.
        /// </summary>
        private void InitDataProcessingParams()
        {
            // Supplies the unit names for this method. The other helpers call the static
            // UnitConversionEx or create their own instance.
            var unitConversion = new UnitConversion();

            //// ADCRMSSingle
            m_prop_ADC_Averages_Single = new VwdPropertyInt(DDK, m_DDKServiceDevice, "AdcAverages", Resources.hidAdcAverage, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0x01, 0x1388);
            AttachSymbolToPropertyQueue(m_prop_ADC_Averages_Single, "ADC.Averages", -1);

            // ADCMode
            m_prop_ADC_Mode = new VwdPropertyInt(DDK, m_DDKServiceDevice, "AdcMode", Resources.hidAdcMode, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -1, 11);
            // -1 is named Auto and 0 to 11 name sample rates. The property is seeded with Auto and
            // bound writable, and PropAdcModeOnValueResponseHandler stores whatever mode the
            // firmware reports back.
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("Auto", -1);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("1000_Hz", 0);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("500_Hz", 1);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("250_Hz", 2);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("200_Hz", 3);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("100_Hz", 4);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("50_Hz", 5);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("40_Hz", 6);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("25_Hz", 7);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("20_Hz", 8);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("10_Hz", 9);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("5_Hz", 10);
            m_prop_ADC_Mode.Property.DataType.AddNamedValue("4_Hz", 11);
            m_prop_ADC_Mode.Property.Update(-1);
            AttachSymbolToPropertyQueue(m_prop_ADC_Mode, "ADC.Mode", 0, isReadOnly: false);
            m_prop_ADC_Mode.ValueResponseHandler += PropAdcModeOnValueResponseHandler;

            //// ADCFactor
            m_AdcMeasRefFactor = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "AdcMeasRefFactor", Resources.hidAdcMeasRefFactor, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, 5, 1, "");
            // Ranges from 1 to 5 with one decimal and inc 10, and is seeded with 2 right after
            // binding.
            AttachSymbolToPropertyQueue(m_AdcMeasRefFactor, "ADC.MeasRefFactor", 0, inc: 10);
            m_AdcMeasRefFactor.Property.Update(2);

            //// DarkCurrentMeasurement

            m_prop_DarkCurrMeasmOffset = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentMeasurement", Resources.hidDarkCurrentMeasurement, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, int.MaxValue, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DigValMilliVolt));
            AttachSymbolToPropertyQueue(m_prop_DarkCurrMeasmOffset, "DarkCurrent.Measurement", 0);

            // The slope range is Int32.MinValue / 1000.0 to Int32.MaxValue / 1000.0, that is about
            // ±2147483.647 cts/ms, with 3 decimals and inc 1000.
            m_prop_DarkCurrMeasmSlope = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "DarkCurrentSlopeMeasurement", Resources.hidDarkCurrentSlopeMeasurement, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, Int32.MinValue / 1000.0, Int32.MaxValue / 1000.0, 3, "cts/ms");
            AttachSymbolToPropertyQueue(m_prop_DarkCurrMeasmSlope, "DarkCurrent.Measurement", 1, inc: 1000);

            // The correction runs from -1 to 1000 with no decimals and the default inc of 1.
            m_prop_DarkCurrMeasmCorr = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "DarkCurrentCorrMeasurement", Resources.hidDarkCurrentCorrMeasurement, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -1, 1000, 0, "");
            AttachSymbolToPropertyQueue(m_prop_DarkCurrMeasmCorr, "DarkCurrent.Measurement", 2);

            //// DarkCurrentRefence

            m_prop_DarkCurrRefOffset = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentReference", Resources.hidDarkCurrentReference, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, int.MaxValue, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DigValMilliVolt));
            // Same layout as the measurement channel: offset at field 0, slope at 1 and correction
            // at 2.
            AttachSymbolToPropertyQueue(m_prop_DarkCurrRefOffset, "DarkCurrent.Reference", 0);

            m_prop_DarkCurrRefSlope = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "DarkCurrentSlopeReference", Resources.hidDarkCurrentSlopeReference, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, Int32.MinValue / 1000.0, Int32.MaxValue / 1000.0, 3, "cts/ms");
            AttachSymbolToPropertyQueue(m_prop_DarkCurrRefSlope, "DarkCurrent.Reference", 1, inc: 1000);

            m_prop_DarkCurrRefCorr = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "DarkCurrentCorrReference", Resources.hidDarkCurrentCorrReference, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -1, 1000, 0, "");
            AttachSymbolToPropertyQueue(m_prop_DarkCurrRefCorr, "DarkCurrent.Reference", 2);

            // DarkCurrentCorrection
            m_prop_DarkCurrentCorrectionUv = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionUv", Resources.hidDarkCurrentCorrectionUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xFFFF);
            // The positional arguments are index 0, isReadOnly false and an exclude flag that is
            // true without a UV lamp. Vis at index 1 uses the VIS check, and Both at index 2
            // always stays in the symbol table.
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionUv, "StrayLightCorrection", 0, false, !Cfg.IsUVLampConfigured());

            m_prop_DarkCurrentCorrectionVis = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionVis", Resources.hidDarkCurrentCorrectionVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xFFFF);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionVis, "StrayLightCorrection", 1, false, !Cfg.IsVISLampConfigured());

            m_prop_DarkCurrentCorrectionBoth = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionBoth", Resources.hidDarkCurrentCorrectionBoth, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xFFFF);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionBoth, "StrayLightCorrection", 2, false);

            // DarkCurrentCorrectionSpectral_UV
            m_prop_DarkCurrentCorrectionSpectral_Uv_190 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_190", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            // Twelve UV spectral values take indices 0 to 11 in the wavelength order 190 to 900.
            // Each is 0..255, writable, and hidden when no UV lamp is configured.
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_190, "StrayLight.Spectral.UV", 0, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_230 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_230", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_230, "StrayLight.Spectral.UV", 1, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_260 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_260", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_260, "StrayLight.Spectral.UV", 2, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_300 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_300", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_300, "StrayLight.Spectral.UV", 3, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_350 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_350", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_350, "StrayLight.Spectral.UV", 4, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_400 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_400", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_400, "StrayLight.Spectral.UV", 5, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_450 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_450", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_450, "StrayLight.Spectral.UV", 6, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_500 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_500", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_500, "StrayLight.Spectral.UV", 7, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_600 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_600", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_600, "StrayLight.Spectral.UV", 8, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_700 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_700", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_700, "StrayLight.Spectral.UV", 9, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_800 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_800", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_800, "StrayLight.Spectral.UV", 10, false, !Cfg.IsUVLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Uv_900 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUv_900", Resources.hidDarkCurrentSpectralUv, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Uv_900, "StrayLight.Spectral.UV", 11, false, !Cfg.IsUVLampConfigured());

            // DarkCurrentCorrectionSpectral_UV_VIS
            m_prop_DarkCurrentCorrectionSpectral_UvVis_190 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_190", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            // The exclude flag is true if either lamp check fails, so the UVVIS set appears only
            // when both lamps are configured.
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_190, "StrayLight.Spectral.UVVIS", 0, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_230 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_230", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_230, "StrayLight.Spectral.UVVIS", 1, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_260 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_260", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_260, "StrayLight.Spectral.UVVIS", 2, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_300 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_300", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_300, "StrayLight.Spectral.UVVIS", 3, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_350 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_350", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_350, "StrayLight.Spectral.UVVIS", 4, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_400 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_400", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_400, "StrayLight.Spectral.UVVIS", 5, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_450 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_450", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_450, "StrayLight.Spectral.UVVIS", 6, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_500 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_500", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_500, "StrayLight.Spectral.UVVIS", 7, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_600 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_600", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_600, "StrayLight.Spectral.UVVIS", 8, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_700 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_700", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_700, "StrayLight.Spectral.UVVIS", 9, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_800 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_800", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_800, "StrayLight.Spectral.UVVIS", 10, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_UvVis_900 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralUvVis_900", Resources.hidDarkCurrentSpectralUvVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_UvVis_900, "StrayLight.Spectral.UVVIS", 11, false, !Cfg.IsUVLampConfigured() || !Cfg.IsVISLampConfigured());

            // DarkCurrentCorrectionSpectral_VIS
            m_prop_DarkCurrentCorrectionSpectral_Vis_190 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_190", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            // Same twelve-index layout on StrayLight.Spectral.VIS, hidden when no VIS lamp is
            // configured.
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_190, "StrayLight.Spectral.VIS", 0, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_230 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_230", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_230, "StrayLight.Spectral.VIS", 1, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_260 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_260", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_260, "StrayLight.Spectral.VIS", 2, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_300 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_300", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_300, "StrayLight.Spectral.VIS", 3, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_350 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_350", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_350, "StrayLight.Spectral.VIS", 4, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_400 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_400", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_400, "StrayLight.Spectral.VIS", 5, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_450 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_450", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_450, "StrayLight.Spectral.VIS", 6, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_500 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_500", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_500, "StrayLight.Spectral.VIS", 7, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_600 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_600", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_600, "StrayLight.Spectral.VIS", 8, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_700 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_700", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_700, "StrayLight.Spectral.VIS", 9, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_800 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_800", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_800, "StrayLight.Spectral.VIS", 10, false, !Cfg.IsVISLampConfigured());
            m_prop_DarkCurrentCorrectionSpectral_Vis_900 = new VwdPropertyInt(DDK, m_DDKServiceDevice, "DarkCurrentCorrectionSpectralVis_900", Resources.hidDarkCurrentSpectralVis, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0xff);
            AttachSymbolToPropertyQueue(m_prop_DarkCurrentCorrectionSpectral_Vis_900, "StrayLight.Spectral.VIS", 11, false, !Cfg.IsVISLampConfigured());

            // ADC test measurements
            m_prop_ADCTestMeasm = new VwdPropertyInt(DDK, m_DDKServiceDevice, "ADCTestMeasmMean", Resources.hidADCTestMeasmMean, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0x00100000, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Cts));
            // The range 0..0x00100000 is 0..1048576 cts. Measurement and reference means take
            // indices 0 and 1 of ADC.Test.Results.
            AttachSymbolToPropertyQueue(m_prop_ADCTestMeasm, "ADC.Test.Results", 0);

            // ADC test reference
            m_prop_ADCTestRef = new VwdPropertyInt(DDK, m_DDKServiceDevice, "ADCTestRefMean", Resources.hidADCTestRefMean, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0x00100000, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Cts));
            AttachSymbolToPropertyQueue(m_prop_ADCTestRef, "ADC.Test.Results", 1);

            // ADC test ratio
            m_prop_ADCTestRatio = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ADCTestRatio", Resources.hidADCTestRatio, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 10000, 3, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Cts));
            // The ratio takes index 2 with 3 decimals and inc 1000, for a range of 0..10000.
            AttachSymbolToPropertyQueue(m_prop_ADCTestRatio, "ADC.Test.Results", 2, inc: 1000);
        }

        /// <summary>
        /// Creates the supply, cooling and lamphouse temperatures. All are in °C with one decimal
        /// and inc 10, except the state enum.
        /// </summary>
        private void InitTemperatureParams()
        {
            var unitConversion = new UnitConversion();
            // SupplyTemperature
            m_prop_Temperature_Supply = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ElectronicsTemp", Resources.hidElectronicsTemp, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -10, 70, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCentigrade));
            // Index -1 binds the whole Temperature.Supply value. The ElectronicsTemp setter writes
            // into this same property.
            AttachSymbolToPropertyQueue(m_prop_Temperature_Supply, "Temperature.Supply", -1, inc: 10);

            // ElectronicsTemp_InternalTarget
            m_prop_ElectronicsTemp_InternalTarget = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ElectronicsTemp_InternalTarget", Resources.hidElectronicsTemp_InternalTarget, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 10, 60, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCentigrade));
            // The internal target of 10..60 °C is read from field 0 of Fan.System.Target.
            AttachSymbolToPropertyQueue(m_prop_ElectronicsTemp_InternalTarget, "Fan.System.Target", 0, inc: 10);

            // CoolingTemp
            m_prop_Temperature_Cooling = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "CoolingTemp", Resources.hidCoolingTemp, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -10, 70, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCentigrade));
            // The cooling temperature of -10..70 °C is bound to the whole Temperature.Cooling
            // value.
            AttachSymbolToPropertyQueue(m_prop_Temperature_Cooling, "Temperature.Cooling", -1, inc: 10);

            // LamphouseTemp_Nominal
            m_prop_LamphouseTemp_Nominal = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "LamphouseTemp_Nominal", Resources.hidLamphouseTemp_Nominal, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 10, 60, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCentigrade));
            // -0.1 Automatic and 0 Off are named values outside the 10..60 range.
            // PropLamphouseTempNominalOnValueResponseHandler writes them for '-1' and '*' replies.
            m_prop_LamphouseTemp_Nominal.Property.DataType.AddNamedValue("Automatic", -0.1);
            m_prop_LamphouseTemp_Nominal.Property.DataType.AddNamedValue("Off", 0);
            m_prop_LamphouseTemp_Nominal.ValueResponseHandler += PropLamphouseTempNominalOnValueResponseHandler;
            m_prop_LamphouseTemp_Nominal.ReplaceValueByAsterix(0);
            // Bound writable at index 0 of Lamphouse.Target. The handler wired above also fills
            // LamphouseTemp_InternalTarget when a reply carries two fields.
            AttachSymbolToPropertyQueue(m_prop_LamphouseTemp_Nominal, "Lamphouse.Target", 0, false, inc: 10);

            // LamphouseTemp_InternalTarget
            m_prop_LamphouseTemp_InternalTarget = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "LamphouseTemp_InternalTarget", Resources.hidLamphouseTemp_InternalTarget, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 10, 60, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCentigrade));
            // Read-only, with error packages ignored. Besides the queue update, it is written from
            // the nominal handler.
            AttachSymbolToPropertyQueue(m_prop_LamphouseTemp_InternalTarget, "Lamphouse.Target", 0, inc: 10, ignoreErrorPackages: true);

            // LamphouseTemp_State
            // Valid values are 0,1,2: Transition, Stable, Regulation Off
            m_prop_LamphouseTemp_State = new VwdPropertyInt(DDK, m_DDKServiceDevice, "LamphouseTemp_State", Resources.hidLamphouseTemp_State, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, typeof(LamphouseTargetState));
            // Typed by the LamphouseTargetState enum, kept out of the symbol table and read from
            // field 1 of Lamphouse.Target.
            AttachSymbolToPropertyQueue(m_prop_LamphouseTemp_State, "Lamphouse.Target", 1, excludeFromSymbolTable: true);
        }

        /// <summary>
        /// Creates the fan, filter, peak and wavelength calibration commands together with their
        /// result properties. Every command here is preflighted through the main device.
        /// </summary>
        private void InitCalibrationParams()
        {
            var unitConversion = new UnitConversion();

            // Registered on the service device. OnFanLampHouseCalibrate sets
            // FanLampHouseCalibrateInProgress and its callback clears it.
            m_cmd_Fan_LampHouse_Calibrate = DDKDevice.CreateCommand("RunFanCalibration", Resources.hidRunFanCalibration);
            m_cmd_Fan_LampHouse_Calibrate.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            m_cmd_Fan_LampHouse_Calibrate.OnCommand += OnFanLampHouseCalibrate;
            m_cmd_Fan_LampHouse_Calibrate.OnPreflightCommand += OnPreexecPreflightBusy;
            m_cmd_Fan_LampHouse_Calibrate.ImmediateNotReady = true;

            // OnShutterCalibrate refuses to start while a scan runs, then
            // FilterCalibrationCallback tracks progress through the FilterCalibration property.
            m_cmd_Shutter_Calibrate = DDKDevice.CreateCommand("RunFilterCalibration", Resources.hidRunFilterCalibration);
            m_cmd_Shutter_Calibrate.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            m_cmd_Shutter_Calibrate.OnCommand += OnShutterCalibrate;
            m_cmd_Shutter_Calibrate.OnPreflightCommand += OnPreexecPreflightBusy;
            m_cmd_Shutter_Calibrate.ImmediateNotReady = true;
            
            m_cmd_Peak = DDKDevice.CreateCommand("FindPeak", Resources.hidFindPeak);
            m_cmd_Peak.OnCommand += OnPeakDetect;
            m_cmd_Peak.OnPreflightCommand += OnPreexecPreflightBusy;
            m_cmd_Peak.ImmediateNotReady = true;
            m_cmd_Peak.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            // The At parameter accepts values from 190 up to the main device's MaxWavelength in
            // 1-decimal steps, and 0 is named Abort outside that range. MaxWavelength is read once
            // here, so it must be valid before Init.
            var peakAt = DDK.CreateDouble(190, m_MainDevice.MaxWavelength, 1);
            peakAt.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
            peakAt.AddNamedValue("Abort", 0);
            var peakAtPar = m_cmd_Peak.AddParameter("At", Resources.hidAt, peakAt);
            // Required, so the DDK refuses the command without a value. OnPeakDetect still checks
            // the parameter for null before use.
            peakAtPar.Required = true;

            // PickDetectWvlMeasm
            m_prop_PeakDetectWvlMeasm = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "LastPeakMeasurement", Resources.hidLastPeakMeasurement, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            // The measurement wavelength takes field 1 of PeakDetect.Result. The reference
            // wavelength and the two line widths take fields 2 to 4 and ignore error packages.
            AttachSymbolToPropertyQueue(m_prop_PeakDetectWvlMeasm, "PeakDetect.Result", 1, inc: 100);

            // PickDetectWvlRef
            m_prop_PeakDetectWvlRef = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "LastPeakReference", Resources.hidLastPeakReference, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            AttachSymbolToPropertyQueue(m_prop_PeakDetectWvlRef, "PeakDetect.Result", 2, inc: 100, ignoreErrorPackages: true);

            // PickDetectLinewidthMeasm
            m_prop_PeakDetectLinewidthMeasm = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "LastPeakLinewidthMeasurement", Resources.hidLastPeakLinewidthMeasurement, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            AttachSymbolToPropertyQueue(m_prop_PeakDetectLinewidthMeasm, "PeakDetect.Result", 3, inc: 100, ignoreErrorPackages: true);

            // PickDetectLinewidthRef
            m_prop_PeakDetectLinewidthRef = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "LastPeakLinewidthReference", Resources.hidLastPeakLinewidthReference, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            AttachSymbolToPropertyQueue(m_prop_PeakDetectLinewidthRef, "PeakDetect.Result", 4, inc: 100, ignoreErrorPackages: true);
            
            // ZeroOrderReferenceUV
            m_prop_ZeroOrderReferenceUV = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ZeroOrderReferenceUV", Resources.hidZeroOrderReferenceUV, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 190, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            // The zero-order values run from 0 to 190 with one decimal and inc 10. The references
            // take fields 0 to 2 of Grating.ZeroOrder, the measurements fields 0 to 2 of
            // Grating.ZeroOrder.EffMeasure, both in the order UV, VIS, UVVIS.
            AttachSymbolToPropertyQueue(m_prop_ZeroOrderReferenceUV, "Grating.ZeroOrder", 0, inc: 10);

            // ZeroOrderReferenceVIS
            m_prop_ZeroOrderReferenceVIS = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ZeroOrderReferenceVIS", Resources.hidZeroOrderReferenceVIS, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 190, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            AttachSymbolToPropertyQueue(m_prop_ZeroOrderReferenceVIS, "Grating.ZeroOrder", 1, inc: 10, ignoreErrorPackages: true);

            // ZeroOrderReferenceUVVIS
            m_prop_ZeroOrderReferenceUVVIS = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ZeroOrderReferenceUVVIS", Resources.hidZeroOrderReferenceUVVIS, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 190, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            AttachSymbolToPropertyQueue(m_prop_ZeroOrderReferenceUVVIS, "Grating.ZeroOrder", 2, inc: 10, ignoreErrorPackages: true);

            // ZeroOrderMeasurementUV
            m_prop_ZeroOrderMeasurementUV = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ZeroOrderMeasurementUV", Resources.hidZeroOrderMeasurementUV, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 190, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            AttachSymbolToPropertyQueue(m_prop_ZeroOrderMeasurementUV, "Grating.ZeroOrder.EffMeasure", 0, inc: 10, ignoreErrorPackages: true);

            // ZeroOrderMeasurementVIS
            m_prop_ZeroOrderMeasurementVIS = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ZeroOrderMeasurementVIS", Resources.hidZeroOrderMeasurementVIS, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 190, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            AttachSymbolToPropertyQueue(m_prop_ZeroOrderMeasurementVIS, "Grating.ZeroOrder.EffMeasure", 1, inc: 10, ignoreErrorPackages: true);

            // ZeroOrderMeasurementUVVIS
            m_prop_ZeroOrderMeasurementUVVIS = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "ZeroOrderMeasurementUVVIS", Resources.hidZeroOrderMeasurementUVVIS, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 190, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.NoUnit));
            AttachSymbolToPropertyQueue(m_prop_ZeroOrderMeasurementUVVIS, "Grating.ZeroOrder.EffMeasure", 2, inc: 10, ignoreErrorPackages: true);

            m_prop_ShutterMotorPosition = new VwdPropertyInt(DDK, m_DDKServiceDevice, "ShutterMotorPosition", Resources.hidShutterMotorPosition, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1, "");
            // The position range is 0..1. ReplaceValueByAsterix receives -2, and index -1 with
            // isReadOnly false binds the whole Shutter value as writable.
            m_prop_ShutterMotorPosition.ReplaceValueByAsterix(-2);
            AttachSymbolToPropertyQueue(m_prop_ShutterMotorPosition, "Shutter", -1, false);
            // The two handlers work as a pair. ValueToUpdate raises ShutterMotorPositionInProgress
            // when a new value is about to go out, and OnResponseShutterMotorPosition clears it on
            // the reply.
            m_prop_ShutterMotorPosition.ValueResponseHandler += OnResponseShutterMotorPosition;
            m_prop_ShutterMotorPosition.ValueToUpdate += OnShutterMotorPosition;

            // Created on the service device and exposed as CommandCalibrate. OnCalibrate resets
            // the wavelength lines before sending.
            m_cmd_Calibrate = m_DDKServiceDevice.CreateCommand("Calibrate", Resources.hidWavelengthCalibration);
            m_cmd_Calibrate.AuditLevel = AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly;
            m_cmd_Calibrate.OnCommand += OnCalibrate;
            m_cmd_Calibrate.OnPreflightCommand += OnPreexecPreflightBusy;
            m_cmd_Calibrate.ImmediateNotReady = true;

            m_prop_Wavelengths_Reference_Result_Status = new VwdPropertyInt(DDK, m_DDKServiceDevice, "ValidationReferenceResultStatus", Resources.hidGrating_Val_Ref_Status, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, Int32.MaxValue, "");
            // Field 5 of Validation.Result.Reference, hidden from the symbol table and tolerant of
            // error packages.
            AttachSymbolToPropertyQueue(m_prop_Wavelengths_Reference_Result_Status, "Validation.Result.Reference", 5, excludeFromSymbolTable: true, ignoreErrorPackages: true);

            m_prop_DAlpha_std_meas = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "Dalpha_std_meas", Resources.hidDalphaStdMeas, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            // Four DAlpha values take fields 0 to 3 of Validation.Result.DAlpha, each
            // 190..MaxWavelength nm with 2 decimals and inc 100.
            AttachSymbolToPropertyQueue(m_prop_DAlpha_std_meas, "Validation.Result.DAlpha", 0, inc: 100);

            m_prop_DAlpha_std_ref = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "Dalpha_std_ref", Resources.hidDalphaStdRef, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            AttachSymbolToPropertyQueue(m_prop_DAlpha_std_ref, "Validation.Result.DAlpha", 1, inc: 100, ignoreErrorPackages: true);

            m_prop_DAlpha_ho_meas = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "Dalpha_ho_meas", Resources.hidDalphaHoMeas, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            AttachSymbolToPropertyQueue(m_prop_DAlpha_ho_meas, "Validation.Result.DAlpha", 2, inc: 100, ignoreErrorPackages: true);

            m_prop_DAlpha_ho_ref = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "Dalpha_ho_ref", Resources.hidDalphaHoRef, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 190, m_MainDevice.MaxWavelength, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            AttachSymbolToPropertyQueue(m_prop_DAlpha_ho_ref, "Validation.Result.DAlpha", 3, inc: 100, ignoreErrorPackages: true);
        }

        /// <summary>
        /// Creates flow-cell, optics, board, status, backup-memory and trigger properties, several
        /// with their own response handlers.
        /// </summary>
        private void InitInfoParams()
        {
            var unitConversion = new UnitConversion();

            // The optical path of 1..120000 µm is read from field 5 of Info.FlowCell. Volume,
            // pressure and the transmissions follow at fields 6, 7, 8 and 10.
            m_prop_OpticalPath_Flowcell = new VwdPropertyInt(DDK, m_DDKServiceDevice, "OpticalPath_Flowcell", Resources.hidOpticalPath_Flowcell, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, 120000, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.MicroMetre));
            AttachSymbolToPropertyQueue(m_prop_OpticalPath_Flowcell, "Info.FlowCell", 5, ignoreErrorPackages: true);

            // The volume is 0.001..100000 µl with 3 decimals and inc 1000.
            m_prop_Volume_Flowcell = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "Volume_Flowcell", Resources.hidVolume_Flowcell, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0.001, 100000, 3, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.MicroLitre));
            AttachSymbolToPropertyQueue(m_prop_Volume_Flowcell, "Info.FlowCell", 6, inc: 1000, ignoreErrorPackages: true);

            m_prop_MaxPressure_Flowcell = new VwdPropertyInt(DDK, m_DDKServiceDevice, "MaxPressure_Flowcell", Resources.hidMaxPressure_Flowcell, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, 1000, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.KPa));
            AttachSymbolToPropertyQueue(m_prop_MaxPressure_Flowcell, "Info.FlowCell", 7, ignoreErrorPackages: true);

            // The UV and VIS transmissions are 1..255 per mille at fields 8 and 10. Field 9 of
            // Info.FlowCell is not bound here.
            m_propFlowCellUv = new VwdPropertyInt(DDK, m_DDKServiceDevice, "UvTransmission_Flowcell", Resources.hidUvTransmission_Flowcell, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, 255, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.PerMille));
            AttachSymbolToPropertyQueue(m_propFlowCellUv, "Info.FlowCell", 8, ignoreErrorPackages: true);

            m_propFlowCellVis = new VwdPropertyInt(DDK, m_DDKServiceDevice, "VisTransmission_Flowcell", Resources.hidVisTransmission_Flowcell, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 1, 255, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.PerMille));
            AttachSymbolToPropertyQueue(m_propFlowCellVis, "Info.FlowCell", 10, ignoreErrorPackages: true);

            // SerialNo_Optics
            m_prop_Optics_SN = new VwdPropertyString(DDK, m_DDKServiceDevice, "SerialNo_Optics", Resources.hidSerialNo_Optics, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 17);
            // The serial number is at field 0 of Info.Optics. Grating, revision and details follow
            // at fields 1 to 3 and ignore error packages.
            AttachSymbolToPropertyQueue(m_prop_Optics_SN, "Info.Optics", 0);

            // Grating_Optics
            m_prop_Optics_Grating = new VwdPropertyString(DDK, m_DDKServiceDevice, "Grating_Optics", Resources.hidGrating_Optics, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 17);
            AttachSymbolToPropertyQueue(m_prop_Optics_Grating, "Info.Optics", 1, ignoreErrorPackages: true);

            // HardwareRevision_Optics
            m_prop_HardwareRevision_Optics = new VwdPropertyInt(DDK, m_DDKServiceDevice, "HardwareRevision_Optics", Resources.hidHardwareRevision_Optics, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0x00, 0xFF);
            AttachSymbolToPropertyQueue(m_prop_HardwareRevision_Optics, "Info.Optics", 2, ignoreErrorPackages: true);

            // Details_Optics
            m_prop_Optics_Details = new VwdPropertyInt(DDK, m_DDKServiceDevice, "Details_Optics", Resources.hidDetails_Optics, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0x00, 127);
            AttachSymbolToPropertyQueue(m_prop_Optics_Details, "Info.Optics", 3, ignoreErrorPackages: true);

            // HardwareRevision_Main
            m_prop_HardwareRevision = new VwdPropertyInt(DDK, m_DDKServiceDevice, "HardwareRevision", Resources.hidHardwareRevision, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0x07);
            AttachSymbolToPropertyQueue(m_prop_HardwareRevision, "HardwareRevision");

            m_prop_CpuBoardRevision = new VwdPropertyInt(DDK, m_DDKServiceDevice, "CpuBoardRevision", Resources.HID_CpuBoardRevision, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 15);
            AttachSymbolToPropertyQueue(m_prop_CpuBoardRevision, "CpuBoardRevision");

            m_prop_FpLibVersion = new VwdPropertyString(DDK, m_DDKServiceDevice, "FpLibVersion", Resources.HID_FpLibVersion, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 12);
            AttachSymbolToPropertyQueue(m_prop_FpLibVersion, "FpLibVersion");
            // Seeded with NotAvailable after binding, so the text remains until a package updates
            // the property.
            m_prop_FpLibVersion.Property.Update("NotAvailable");


            // SerialNo_Mainboard
            m_prop_SerialNo_Mainboard = new VwdPropertyString(DDK, DDKMainDevice, "SerialNo_Mainboard", Resources.hidSerialNo_Mainboard, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 17);
            // Registered on the main device rather than the service device, and bound to the whole
            // OneWire.EEPROM.Main value.
            AttachSymbolToPropertyQueue(m_prop_SerialNo_Mainboard, "OneWire.EEPROM.Main");

            // FilterCalibration
            m_prop_FilterCalibration = new VwdPropertyInt(DDK, m_DDKServiceDevice, "FilterCalibration", Resources.hidFilterCalibration, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1);
            // The range is 0..1, with names from -2 Unknown to 2 Error. FilterCalibrationCallback
            // writes 0 and 1, and OnFilterCalibStatusValueResponseHandler writes -1, 1 and 2.
            m_prop_FilterCalibration.Property.DataType.AddNamedValue("Unknown", -2);
            m_prop_FilterCalibration.Property.DataType.AddNamedValue("Initialized", -1);
            m_prop_FilterCalibration.Property.DataType.AddNamedValue("Running", 0);
            m_prop_FilterCalibration.Property.DataType.AddNamedValue("Calibrated", 1);
            m_prop_FilterCalibration.Property.DataType.AddNamedValue("Error", 2);
            AttachSymbolToPropertyQueue(m_prop_FilterCalibration, "Shutter.Status");
            m_prop_FilterCalibration.ValueResponseHandler += OnFilterCalibStatusValueResponseHandler;

            // GratingPosition
            m_prop_Grating_Position = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "GratingPosition", Resources.hidGratingPosition, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 180, 950, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre));
            // 180..950 nm, hidden from the symbol table. OnResponseGratingPosition manages
            // GratingInProgress from the replies.
            AttachSymbolToPropertyQueue(m_prop_Grating_Position, "Grating", -1, excludeFromSymbolTable: true, inc: 10);
            m_prop_Grating_Position.ValueResponseHandler += OnResponseGratingPosition;

            // GratingOffset
            m_prop_Grating_Offset = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "GratingOffset", Resources.hidGratingOffset, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, -10, 10, 1, "");
            // The offset of -10..10 is bound to the whole Grating.Offset value with one decimal.
            AttachSymbolToPropertyQueue(m_prop_Grating_Offset, "Grating.Offset", -1, inc: 10);

            // Clock
            m_prop_Clock = new VwdPropertyDouble(DDK, m_DDKServiceDevice, "SystemRTC", Resources.hidSystemRTC, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, uint.MaxValue, 0, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Second));
            // The boolean overload makes the clock writable and hides it from the symbol table.
            // Its range runs up to uint.MaxValue seconds with no decimals.
            AttachSymbolToPropertyQueue(m_prop_Clock, "Clock", false, true);

            // service firmware message
            m_prop_Firmware = new VwdPropertyInt(DDK, m_DDKServiceDevice, "FirmwareOK", "Firmware", AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1);
            AttachSymbolToPropertyQueue(m_prop_Firmware, "Firmware");
            m_prop_Firmware.Property.Update(0);
            m_prop_Firmware.Property.ExcludeFromSymbolTable = true;
            m_prop_Firmware.ValueResponseHandler += OnResponseFirmware;

            // service systemstatus
            m_prop_System_Status = new VwdPropertyString(DDK, m_DDKServiceDevice, "ReadyCheckState", Resources.hidReadyCheckState, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 11);
            // A string of up to 11 characters. OnResponseSystemStatus also parses it into
            // m_statusBits.
            m_prop_System_Status.ValueResponseHandler += OnResponseSystemStatus;
            AttachSymbolToPropertyQueue(m_prop_System_Status, "System.Status");

            // service ProductionStatus
            m_prop_ProductionStatus = new VwdPropertyString(DDK, m_DDKServiceDevice, "ProductionState", Resources.hidProductionState, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 11);
            // The production state string is read from field 0 of Production.Status.
            AttachSymbolToPropertyQueue(m_prop_ProductionStatus, "Production.Status", 0);
            // service Backup Memory

            //Backup memory status error id  (optional, otherwise '*')
            m_prop_BackupMemoryStatusErrorId = new VwdPropertyInt(DDK, m_DDKServiceDevice, "BackupMemoryStatusErrorId", Resources.hidBackupMemoryStatusErrorId, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, Int32.MaxValue);
            // The error id is 0..Int32.MaxValue plus -1 named NotInitialized, and -1 is also
            // handed to ReplaceValueByAsterix. The error count below is set up the same way at
            // field 1.
            AttachSymbolToPropertyQueue(m_prop_BackupMemoryStatusErrorId, "BackupMemory.Status", 0);
            m_prop_BackupMemoryStatusErrorId.Property.DataType.AddNamedValue("NotInitialized", -1);
            m_prop_BackupMemoryStatusErrorId.ReplaceValueByAsterix(-1);


            //Backup memory status error count (optional, otherwise '*')
            m_prop_BackupMemoryStatusErrorCount = new VwdPropertyInt(DDK, m_DDKServiceDevice, "BackupMemoryStatusErrorCount", Resources.hidBackupMemoryStatusErrorCount, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, Int32.MaxValue);
            AttachSymbolToPropertyQueue(m_prop_BackupMemoryStatusErrorCount, "BackupMemory.Status", 1);
            m_prop_BackupMemoryStatusErrorCount.Property.DataType.AddNamedValue("NotInitialized", -1);
            m_prop_BackupMemoryStatusErrorCount.ReplaceValueByAsterix(-1);

            //Backup memory status flags (optional, otherwise '*')
            m_prop_BackupMemoryStatusFlags = new VwdPropertyInt(DDK, m_DDKServiceDevice, "BackupMemoryStatusFlags", Resources.hidBackupMemoryStatusFlags, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 0x03);
            // The flags range from 0 to 3 and take field 2 of BackupMemory.Status, with no named
            // value.
            AttachSymbolToPropertyQueue(m_prop_BackupMemoryStatusFlags, "BackupMemory.Status", 2);

            m_prop_ExtSync_PreTrigger = new VwdPropertyInt(DDK, m_DDKServiceDevice, "ExtSyncPreTrigger", Resources.hidExtSyncPreTrigger, AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, 0, 1000, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Millisecond));
            // The pre-trigger is 0..1000 ms. OnResponseExtSyncPreTrigger stores and logs it.
            AttachSymbolToPropertyQueue(m_prop_ExtSync_PreTrigger, "ExtSync.PreTrigger");
            m_prop_ExtSync_PreTrigger.ValueResponseHandler += OnResponseExtSyncPreTrigger;
        }

        /// <summary>
        /// Connects the module.
        /// </summary>
        /// <returns>Always true</returns>
        public bool Connect()
        {
            return true;
        }


        /// <summary>
        /// Disconnects the module and resets the firmware state.
        /// </summary>
        /// <returns>Always true</returns>
        public bool Disconnect()
        {
            // Resets FirmwareOK, so after a reconnect it reads 0 until the firmware confirms
            // again.
            m_prop_Firmware.Property.Update(0);
            return true;
        }


        /// <summary>
        /// telling ready for inject.
        /// </summary>
        /// <returns>Always true</returns>
        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName() { return ""; }

        /// <summary>
        /// The service device itself. Commands created through this accessor in Init are registered
        /// here.
        /// </summary>
        public IDevice DDKDevice { get { return m_DDKServiceDevice; } }

        /// <summary>
        /// Used as the preflight for the dark-current and leak-sensor commands, while the other
        /// commands use OnPreexecPreflightBusy. Both forward the same arguments to the main device.
        /// </summary>
        private void PreexecPreflightBusy(CommandEventArgs e)
        {
            m_MainDevice.PreexecPreflightBusy(e);
        }

        /// <summary>
        /// Handle any status message from the instrument for this object, and pass them to the appropriate
        /// property.
        /// </summary>
        /// <param name="package">The package of information from the instrument</param>
        public void OnStatusChange(VanquishCommPackage package)
        {
            // update the properties for each service parameter
            foreach (IVanquish_Property property in m_ParameterQueue)
            {
                // Every queued property sees every package, in registration order, and
                // UpdateParameter decides whether the package concerns it. Null entries are
                // skipped.
                if (property != null)
                {
                    property.UpdateParameter(package);
                }
            }

            // if along with this update, we are notified of a new security mode from the service, it takes
            // priority over what we just did above.
            if (package != null && package.HasResponse && package.IsUnsolicited)
            {
                // Only unsolicited responses that report Service.Code reach this mapping, after
                // the queue update, so they take precedence for the service state.
                if (package.IsStatusFromProperty("Service.Code"))
                {
                    int? newCode = VanquishUtilities.GetIntParameterFromResponse(package.Response);

                    // update the security context, based on what the service has told us
                    if (newCode != null)
                    {
                        // 0 stores NoService and 1 to 3 store Service, so a reported 2 becomes 1.
                        // Any other number or an unparsable reply leaves the property unchanged.
                        if (newCode.Value == 0)
                        {
                            m_prop_ServiceCode.Update(0);
                        }
                        else if ((newCode.Value >= 1) && (newCode.Value <= 3))
                        {
                            m_prop_ServiceCode.Update(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders the driver to clean up.
        /// </summary>
        /// <param name="port"></param>
        public void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers have to check before enumerating.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules { get { return null; } }

        #endregion

        /// <summary>
        /// Marks dark-current busy, stops the main device's current task, then queues DarkCurrent
        /// with the main device's DarkCurrentCallback. This class never clears
        /// DarkCurrentInProgress itself.
        /// </summary>
        internal void OnDarkCurrent(CommandEventArgs e)
        {
            BusyStateController.SetBusy(BusyFlag.DarkCurrentInProgress, true);
            m_MainDevice.TaskSendStop();
            m_MainDevice.TaskSend(new VanquishCommPackage("DarkCurrent", m_MainDevice.DarkCurrentCallback));
        }

        //LT Set LP:   Set Lamp Housing (Heater)
        //************************************
        //LampHouse.Nominal Temperature=[ Automatic | Off | 25.0 ]
        //
        //On or off   :   On / Off
        //temperature level:   On, or 15..45
        //
        //More Detail:
        //The Verion3 code for LampHouse.Nominal  with match on "^LampHouse\.Nominal$". It will attempt to set "Temperature=" based on the parameter given.
        private void PropLamphouseTempNominalOnValueResponseHandler(VanquishCommPackage cmd)
        {
            // On success, the first response field sets the nominal target. When the reply carries
            // two comma-separated values, the internal target is set as well; error replies are
            // decoded and written out.
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:

                    string sTemperature = VanquishUtilities.GetStringParameterFromResponse(cmd.Response);
                    if (!String.IsNullOrEmpty(sTemperature))
                    {
                        // '*' maps to 0 (named Off) and '-1' to -0.1 (named Automatic). Any other
                        // text is read as an integer in tenths of a degree.
                        if (sTemperature == "*")
                        {
                            m_prop_LamphouseTemp_Nominal.Property.Update(0);   // OFF
                        }
                        else if (sTemperature == "-1")
                        {
                            m_prop_LamphouseTemp_Nominal.Property.Update(-0.1);   // Automatic
                        }
                        else
                        {
                            // Tenths of a degree, so 350 becomes 35.0. If no number can be read,
                            // the target falls back to 0, Off.
                            int? temperature = VanquishUtilities.GetIntParameterFromResponse(cmd.SendString);
                            if (temperature != null)
                                m_prop_LamphouseTemp_Nominal.Property.Update(Convert.ToDouble(temperature) / 10);
                            else
                                m_prop_LamphouseTemp_Nominal.Property.Update(0); // OFF
                        }
                    }

                    if (!String.IsNullOrEmpty(cmd.Response))
                    {
                        // Only a reply whose text after '=' splits into exactly two comma fields
                        // updates the internal target; for example, X=350,330 qualifies while
                        // X=350 leaves it as is. The parsed value is divided by 10, and an
                        // unparsable value stores null.
                        if (cmd.Response.Contains("=") && cmd.Response.Contains(","))
                        {
                            int valueStartIndex = cmd.Response.IndexOf('=') + 1;
                            if (cmd.Response.Substring(valueStartIndex).Split(',').Length == 2)
                            {
                                int? internalTemp = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                                if (internalTemp != null)
                                {
                                    m_prop_LamphouseTemp_InternalTarget.Property.Update(Convert.ToDouble(internalTemp) / 10);
                                }
                                else
                                {
                                    m_prop_LamphouseTemp_InternalTarget.Property.Update((double?)null);
                                }
                            }
                        }
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
                // An Ack carries no value, so neither target changes.
                case ECommunicationResults.Ack:
                    break;
            }

        }


        //^AdcMode=(-?\d+)(\s?,(-?\d+))?$
        //Note the upper comma is not required for this command, allowing 'AdcMode=1'.
        private void PropAdcModeOnValueResponseHandler(VanquishCommPackage cmd)
        {
            // The response is split on commas directly, so it must be non-null when the result is
            // Success.
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:

                    // the SendString is not used for combined Set/Get commands, that we need to send the response
                    var responseParameterCount = cmd.Response.Split(',');
                    // A reply such as AdcMode=-1,3 has two parts, and the second one, 3 (named
                    // 200_Hz), becomes the stored mode. A single-value reply stores that value
                    // instead.
                    if (responseParameterCount.GetLength(0) == 2)
                    {
                        int? modusRequired = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 0);
                        int? activatedModus = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 1);
                        m_prop_ADC_Mode.Property.Update(activatedModus);
                    }
                    else if (responseParameterCount.GetLength(0) == 1)
                    {
                        int? activatedModus = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                        m_prop_ADC_Mode.Property.Update(activatedModus);
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
                case ECommunicationResults.Ack:
                    break;

            }
        }

        /// <summary>
        /// Preflight for the fan, filter, peak and wavelength calibration commands. It forwards to
        /// the main device's PreexecPreflightBusy.
        /// </summary>
        private void OnPreexecPreflightBusy(CommandEventArgs args)
        {
            m_MainDevice.PreexecPreflightBusy(args);
        }

        /// <summary>
        /// Every value other than On is treated as Off. The main device then re-applies the stored
        /// state through RestoreLastAcqOn, and the property's own value is not changed here.
        /// </summary>
        private void OnAcqState(SetPropertyEventArgs e)
        {
            if (VanquishVWDUtils.Int32FromIntEventArgs(e) == (int)Mivotor.Torrerix.Symbols.AcqState.On)
            {
                m_MainDevice.LastAcquisitionState = (int)Mivotor.Torrerix.Symbols.AcqState.On;
            }
            else
            {
                m_MainDevice.LastAcquisitionState = (int)Mivotor.Torrerix.Symbols.AcqState.Off;
            }

            m_MainDevice.RestoreLastAcqOn();
        }

        /// <summary>
        /// Field 3 of the reply is converted by ParseTimeT and stored as the first-usage string.
        /// Error replies are written out and other results are ignored.
        /// </summary>
        private void OnResponseVisPrepTime(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    string stringVisPrepTime = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 3);
                    m_prop_VIS_PrepTime.Property.Update(VanquishVWDUtils.ParseTimeT(stringVisPrepTime));

                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }

        /// <summary>
        /// Field 4 is scaled by 10, so 250 becomes 2500. Null is stored when the field cannot be
        /// parsed.
        /// </summary>
        private void OnResponsePropVisFactoryLampIntensity(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:

                    int? intensityFactory = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 4);
                    if (intensityFactory != null)
                    {
                        m_prop_VISFactoryLampIntensity.Property.Update(intensityFactory * 10);
                    }
                    else
                    {
                        m_prop_VISFactoryLampIntensity.Property.Update(intensityFactory);
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }


        /// <summary>
        /// A '*' in field 0 means the lamp is off and stores -0.1. Otherwise field 0 is in tenths,
        /// so 12345 becomes 1234.5; an unparsable field stores null.
        /// </summary>
        private void OnResponseVisLampIntensity(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    string stringVisLampIntensity = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 0);
                    if (stringVisLampIntensity == "*")
                    {

                        m_prop_VISLampIntensity.Property.Update(-0.1);   // LampIsOff

                    }
                    else
                    {
                        int? visLampIntensity = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 0);
                        if (visLampIntensity != null)
                        {
                            m_prop_VISLampIntensity.Property.Update(visLampIntensity / 10.0);
                        }
                        else
                        {
                            m_prop_VISLampIntensity.Property.Update(visLampIntensity);
                        }
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }

        /// <summary>
        /// Field 5 is multiplied by 10.0, so 250 becomes 2500.0. Null passes through when parsing
        /// fails.
        /// </summary>
        private void OnResponseVisLampInitialIntensity(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:

                    int? initialVisIntensity = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 5);
                    if (initialVisIntensity != null)
                    {
                        m_prop_VISInitialLampIntensity.Property.Update(initialVisIntensity * 10.0);
                    }
                    else
                    {
                        m_prop_VISInitialLampIntensity.Property.Update(initialVisIntensity);
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }

        /// <summary>
        /// Same conversion as the VIS initial intensity: field 5 times 10.0, or null.
        /// </summary>
        private void OnResponseUvLampInitialIntensity(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:

                    int? initialUvIntensity = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 5);
                    if (initialUvIntensity != null)
                    {
                        m_prop_UVInitialLampIntensity.Property.Update(initialUvIntensity * 10.0);
                    }
                    else
                    {
                        m_prop_UVInitialLampIntensity.Property.Update(initialUvIntensity);
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }

        /// <summary>
        /// Same rules as the VIS lamp: '*' gives -0.1, digits are divided by 10, and anything else
        /// gives null.
        /// </summary>
        private void OnResponseUvLampIntensity(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    string stringUvLampIntensity = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 0);
                    if (stringUvLampIntensity == "*")
                    {

                        m_prop_UVLampIntensity.Property.Update(-0.1);   // LampIsOff

                    }
                    else
                    {
                        int? uvLampIntensity = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 0);
                        if (uvLampIntensity != null)
                        {
                            m_prop_UVLampIntensity.Property.Update(uvLampIntensity / 10.0);
                        }
                        else
                        {
                            m_prop_UVLampIntensity.Property.Update((int?)null);
                        }
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }

        /// <summary>
        /// Converts field 3 with ParseTimeT into the UV first-usage string. Error replies are
        /// written out.
        /// </summary>
        private void OnResponseUvPrepTime(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    string stringUvPrepTime = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 3);
                    m_prop_UV_PrepTime.Property.Update(VanquishVWDUtils.ParseTimeT(stringUvPrepTime));

                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }

        }

        /// <summary>
        /// Field 4 is scaled by 10, as for the VIS factory intensity.
        /// </summary>
        private void OnResponseUvFactoryLampIntensity(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:

                    int? intensityFactory = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 4);
                    if (intensityFactory != null)
                    {
                        m_prop_UVFactoryLampIntensity.Property.Update(intensityFactory * 10);
                    }
                    else
                    {
                        m_prop_UVFactoryLampIntensity.Property.Update(intensityFactory);
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }
        }

        /// <summary>
        /// Turns the free text into a name and a value for TaskSend. 'Grating?' sends ('Grating',
        /// '?'), 'Grating=2500' sends ('Grating', '2500') and 'Calibrate' sends ('Calibrate', '').
        /// A trailing '?' is checked first, so 'A=1?' goes out as ('A=1', '?').
        /// </summary>
        private void On_CmdString(CommandEventArgs e)
        {
            var commandToTransmit = ((e.ParameterValue(m_cmd_CmdString.FindParameter("String")) as IStringParameterValue)).Value;

            if (commandToTransmit.EndsWith("?"))
            {
                m_MainDevice.TaskSend(commandToTransmit.Remove(commandToTransmit.Length - 1, 1), "?");
            }
            else if (commandToTransmit.Contains("="))
            {
                string[] splitedCommand = commandToTransmit.Split('=');
                m_MainDevice.TaskSend(splitedCommand[0], splitedCommand[1]);
            }
            else
            {
                m_MainDevice.TaskSend(commandToTransmit, "");
            }
        }


        /// <summary>
        /// Requesting a service challenge from firmware
        /// </summary>
        /// <param name="args"></param>
        private void OnGetServiceCode(CommandEventArgs args)
        {
            // The random challenge is sent as Service.Challenge through m_CommLink. The firmware's
            // answer is reported by OnGetServiceCodeCallback.
            int challenge;
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] randomBytes = new byte[4];
                rng.GetBytes(randomBytes);
                // Four random bytes give an unsigned value, which is reduced modulo Int32.MaxValue
                // into 0..2147483646 so it fits a non-negative int. For example, 4294967295 yields
                // 1.
                challenge = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)Int32.MaxValue);
            }
            // The {0:d} format prints plain decimal digits, giving for example
            // Service.Challenge=1.
            string challengeCommand = String.Format("Service.Challenge={0:d}", challenge);
            m_CommLink.TaskSend(new VanquishCommPackage(challengeCommand,
                                                        new VanquishCommandCallback(OnGetServiceCodeCallback)));
        }

        /// <summary>
        /// Starts from the generic error message at User level. A success or SendString reply with
        /// a number switches to the result message at Info level. A decodable error reply gets the
        /// unit prefix plus the firmware text, with the level forced to User and BaseOnly. Every
        /// path posts exactly one audit message.
        /// </summary>
        private void OnGetServiceCodeCallback(VanquishCommPackage cmd)
        {
            string readAuditMessage = Resources.GetServiceCodeError;
            AuditLevel level = AuditLevel.User;

            if ((cmd.Result == ECommunicationResults.SendString) || (cmd.Result == ECommunicationResults.Success))
            {
                int? id = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                if (id != null)
                {
                    readAuditMessage = String.Format(Resources.GetServiceCodeResult, id);
                    level = AuditLevel.Info;
                }
            }
            else
            {
                if (cmd.Result == ECommunicationResults.Error)
                {
                    string sendString;
                    string responseMessage;
                    if (ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out responseMessage, out sendString, out level))
                    {
                        string unit = m_MainDevice.GetPrefixFromSource(sendString);
                        readAuditMessage = Resources.GetServiceCodeErrorWithResult + unit + responseMessage;
                        level = AuditLevel.User | AuditLevel.BaseOnly;
                    }
                }
            }

            DDKDevice.AuditMessage(level, readAuditMessage);
        }
           

        /// <summary>
        /// Sending a response to a service challenge to firmware
        /// </summary>
        /// <param name="args"></param>
        private void m_prop_ServiceCode_OnSetProperty(SetPropertyEventArgs args)
        {
            // A nonzero value sends Service.Code=<value>, so 123456 sends Service.Code=123456.
            // Zero sends Service.Lock. Non-int arguments or a null value send nothing, and the
            // callbacks settle the property afterwards.
            SetIntPropertyEventArgs a = args as SetIntPropertyEventArgs;
            if (a != null)
            {
                if (a.NewValue != null)
                {
                    VanquishCommPackage pack;
                    if (a.NewValue.Value != 0)
                    {
                        pack = new VanquishCommPackage(String.Format("Service.Code={0:d}", a.NewValue.Value), OnSetServiceCodeCallback);
                    }
                    else
                    {
                        pack = new VanquishCommPackage("Service.Lock", OnLockServiceCallback);
                    }

                    m_CommLink.TaskSend(pack);
                }
            }
        }

        /// <summary>
        /// Firmware callback for sending a code to firmware
        /// </summary>
        /// <param name="cmd"></param>
        private void OnSetServiceCodeCallback(VanquishCommPackage cmd)
        {
            // A firmware answer of 1, 2 or 3 switches to Service (1). Any other answer, an error
            // reply or any other result leaves NoService (0), and each path posts its own audit
            // message before returning.
            AuditLevel auditLevel;
            string responseMessage;
            string sendString;
            int? id;
            if ((cmd.Result == ECommunicationResults.SendString) || (cmd.Result == ECommunicationResults.Success))
            {
                id = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                if (id != null)
                {
                    if ((id.Value == 1) || (id.Value == 2) || (id.Value == 3))
                    {
                        m_prop_ServiceCode.Update(1);
                        m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Resources.SwitchedToServiceMode);
                        return;
                    }
                }
                m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Resources.SwitchedToUserMode);
                m_prop_ServiceCode.Update(0);
                return;
            }

            if (cmd.Result == ECommunicationResults.Error)
            {
                // The parser's audit level and message are used as returned, and
                // GetPrefixFromSource adds the unit prefix for the source in the send string.
                ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out responseMessage, out sendString, out auditLevel);
                string unit = m_MainDevice.GetPrefixFromSource(sendString);
                m_DDKServiceDevice.AuditMessage(auditLevel, String.Format(Resources.ErrorServiceCode, unit + responseMessage));
                m_prop_ServiceCode.Update(0);
                return;
            }

            m_DDKServiceDevice.AuditMessage(AuditLevel.User, Resources.ErrorServiceCodeUnknown);
            m_prop_ServiceCode.Update(0);
        }

        /// <summary>
        /// CallBack for locking the Service
        /// </summary>
        /// <param name="cmd"></param>
        private void OnLockServiceCallback(VanquishCommPackage cmd)
        {
            // Only the audit message depends on the result. The service code is reset to 0 in
            // every case.
            if (cmd.Result == ECommunicationResults.Success)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Resources.SwitchedToUserMode);
            }
            else
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.User, Resources.ErrorServiceCodeUnknown);
            }
            m_prop_ServiceCode.Update(0);
        }

        /// <summary>
        /// Check a property update call for service mode.
        /// </summary>
        /// <param name="args"></param>
        private void m_prop_ServiceCode_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            // Posts a warning only when Service (1) is requested. The preflight does not reject
            // the request, and other codes pass silently.
            SetIntPropertyEventArgs a = args as SetIntPropertyEventArgs;
            if (a != null)
            {
                if (a.NewValue != null)
                {
                    // if service mode has been requested, warn that this may cause permanent damage...
                    if (a.NewValue.Value == 1)
                    {
                        m_DDKServiceDevice.AuditMessage(AuditLevel.User, Resources.Warn_ServiceCodeRequired);
                    }
                }
            }

        }

        /// <summary>
        /// Sent through m_CommLink rather than the main device's task queue, and no busy flag is
        /// set.
        /// </summary>
        private void OnCalibrateLeakSensor(CommandEventArgs args)
        {
            m_CommLink.TaskSend(new VanquishCommPackage("LeakSensor.Calibrate", OnCalibrateLeakSensorCallback));
        }

        private void OnCalibrateLeakSensorCallback(VanquishCommPackage cmd)
        {
            // Ack announces the start and Success the completion. An error reply is written out
            // first, and every result other than Ack or Success ends with the failure message.
            if (cmd.Result == ECommunicationResults.Ack)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Resources.Message_LeakSensorCalibrationStarted);
            }
            else if (cmd.Result == ECommunicationResults.Success)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Resources.Message_LeakSensorCalibrationSuccess);
            }
            else
            {
                if (cmd.Result == ECommunicationResults.Error)
                {
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                }

                m_DDKServiceDevice.AuditMessage(AuditLevel.User, Resources.Error_LeakSensorCalibrationFailed);
            }
        }

        /// <summary>
        /// Raised before a new position goes out, so the shutter counts as busy until a reply
        /// arrives.
        /// </summary>
        private void OnShutterMotorPosition(object sender, ValueUpdatedEventArgs args)
        {
            BusyStateController.SetBusy(BusyFlag.ShutterMotorPositionInProgress, true);
        }

        /// <summary>
        /// Success clears the flag and stores field 0 as the position. Ack keeps it set. An error
        /// clears it only when the parser reports errorReceived as false, and any other result
        /// clears it.
        /// </summary>
        private void OnResponseShutterMotorPosition(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    BusyStateController.SetBusy(BusyFlag.ShutterMotorPositionInProgress, false);
                    int? position = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 0);
                    m_prop_ShutterMotorPosition.Property.Update(position);
                    break;
                case ECommunicationResults.Ack:
                    BusyStateController.SetBusy(BusyFlag.ShutterMotorPositionInProgress, true);
                    break;
                case ECommunicationResults.Error:
                    bool errorReceived = false;
                    VwdParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response, out errorReceived);
                    if (!errorReceived)
                    {
                        BusyStateController.SetBusy(BusyFlag.ShutterMotorPositionInProgress, false);
                    }
                    break;
                default:
                    BusyStateController.SetBusy(BusyFlag.ShutterMotorPositionInProgress, false);
                    break;
            }
        }

        /// <summary>
        /// Ack marks the grating busy. A query reply (SendString) or Success clears the flag. An
        /// error clears it only when errorReceived is false, and other results leave the flag as it
        /// was.
        /// </summary>
        internal void OnResponseGratingPosition(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            switch (result)
            {
                case ECommunicationResults.Ack:
                    BusyStateController.SetBusy(BusyFlag.GratingInProgress, true);
                    break;
                case ECommunicationResults.SendString: // The "?" command was sent
                case ECommunicationResults.Success:
                    BusyStateController.SetBusy(BusyFlag.GratingInProgress, false);
                    break;
                case ECommunicationResults.Error:
                    bool errorReceived = false;
                    VwdParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response, out errorReceived);
                    if (!errorReceived)
                    {
                        BusyStateController.SetBusy(BusyFlag.GratingInProgress, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only a success reply sets FirmwareOK to 1 and logs it. Other results leave the value
        /// untouched until Disconnect resets it.
        /// </summary>
        private void OnResponseFirmware(VanquishCommPackage cmd)
        {
            if (VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd) == ECommunicationResults.Success)
            {
                m_DDKServiceDevice.AuditMessage(AuditLevel.ImplementorOnly | AuditLevel.ServiceOnly, "Received Firmware=OK");
                m_prop_Firmware.Property.Update(1);
            }
        }


        /// <summary>
        /// Stores the parsed value, or null when the reply cannot be parsed, and writes a log entry
        /// only when a value is present.
        /// </summary>
        private void OnResponseExtSyncPreTrigger(VanquishCommPackage cmd)
        {
            if (VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd) == ECommunicationResults.Success)
            {
                int? intVal = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                m_prop_ExtSync_PreTrigger.Property.Update(intVal);

                if (m_prop_ExtSync_PreTrigger.Property.Value != null)
                {
                    m_prop_ExtSync_PreTrigger.Property.LogValue();
                }
            }
        }


        #region -- Commands --

        /// <summary>
        /// Refuses to run during a scan and posts an audit message instead. A missing At parameter
        /// throws, and the busy flag is set only once the request is ready to be sent.
        /// </summary>
        private void OnPeakDetect(CommandEventArgs e)
        {
            if (m_MainDevice.ScanInProgress)
            {
                DDKDevice.AuditMessage(AuditLevel.UserResponsible, Resources.Err_Not_while_Scan);
                return;
            }

            var at = e.ParameterValue(m_cmd_Peak.FindParameter("At")) as IDoubleParameterValue;
            if (at == null)
            {
                throw new ArgumentException(Resources.ae_internalError_requiredParameterMissing);
            }

            // Value is nullable, so this cast throws if the parameter holds no number.
            double atValue = (double)at.Value.Value;

            BusyStateController.SetBusy(BusyFlag.PeakDetectInProgress, true);
            // The wavelength is sent in tenths of a nanometre, truncated toward zero, so 486.07 nm
            // goes out as 4860. Choosing Abort sends 0.
            m_MainDevice.TaskSend(new VanquishCommPackage("PeakDetect", (int)(atValue * 10), PeakDetectCallback));
        }



        /// <summary>
        /// Success clears PeakDetectInProgress and Ack keeps it set. An error clears it only when
        /// errorReceived is false, and any other result clears it.
        /// </summary>
        public void PeakDetectCallback(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    BusyStateController.SetBusy(BusyFlag.PeakDetectInProgress, false);

                    break;
                case ECommunicationResults.Ack:
                    BusyStateController.SetBusy(BusyFlag.PeakDetectInProgress, true);

                    //response just has content "Ack", so no parsing required.
                    break;
                case ECommunicationResults.Error:
                    bool errorReceived = false;
                    VwdParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response, out errorReceived);
                    if (!errorReceived)
                    {
                        BusyStateController.SetBusy(BusyFlag.PeakDetectInProgress, false);
                    }

                    break;
                default:
                    BusyStateController.SetBusy(BusyFlag.PeakDetectInProgress, false);
                    break;

            }
        }

        /// <summary>
        /// Sets the busy flag before queuing Fan.LampHouse.Calibrate. The callback is the only
        /// place that clears it.
        /// </summary>
        internal void OnFanLampHouseCalibrate(CommandEventArgs e)
        {
            BusyStateController.SetBusy(BusyFlag.FanLampHouseCalibrateInProgress, true);
            m_MainDevice.TaskSend(new VanquishCommPackage("Fan.LampHouse.Calibrate", OnFanLamphouseCalibrateCallback));
        }

        /// <summary>
        /// Ack keeps the flag set. Error replies are decoded through the main device and clear the
        /// flag only when errorReceived is false, and Success falls to the default branch, which
        /// clears it.
        /// </summary>
        private void OnFanLamphouseCalibrateCallback(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Ack:
                    BusyStateController.SetBusy(BusyFlag.FanLampHouseCalibrateInProgress, true);
                    break;
                case ECommunicationResults.Error:
                    bool errorReceived = false;
                    VwdParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, out errorReceived);
                    if (!errorReceived)
                    {
                        BusyStateController.SetBusy(BusyFlag.FanLampHouseCalibrateInProgress, false);
                    }
                    break;
                default:
                    BusyStateController.SetBusy(BusyFlag.FanLampHouseCalibrateInProgress, false);
                    break;
            }
        }

        /// <summary>
        /// Refuses during a scan exactly like peak detection, otherwise marks busy and sends
        /// Shutter.Calibrate.
        /// </summary>
        internal void OnShutterCalibrate(CommandEventArgs e)
        {
            if (m_MainDevice.ScanInProgress)
            {
                DDKDevice.AuditMessage(AuditLevel.UserResponsible, Resources.Err_Not_while_Scan);
                return;
            }

            BusyStateController.SetBusy(BusyFlag.Shutter_CalibrateInProgress, true);
            m_MainDevice.TaskSend(new VanquishCommPackage("Shutter.Calibrate", FilterCalibrationCallback));
        }

        /// <summary>
        /// Depending on the whether the commands are completed or have failed the method will trigger a change to the last or false
        /// ready flag, which depends if and when the TaskDone method is invoked.
        /// </summary>
        /// <param name="cmd"></param>
        private void FilterCalibrationCallback(VanquishCommPackage cmd)
        {
            // Ack sets FilterCalibration to Running (0) and keeps the flag set. Success sets
            // Calibrated (1) and clears the flag. An error clears the flag only when errorReceived
            // is false, and other results change nothing.
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Ack:
                    BusyStateController.SetBusy(BusyFlag.Shutter_CalibrateInProgress, true);
                    m_MainDevice.ModuleService.PropertyFilterCalibration.Property.Update(0);
                    break;
                case ECommunicationResults.Success:
                    BusyStateController.SetBusy(BusyFlag.Shutter_CalibrateInProgress, false);
                    m_MainDevice.ModuleService.PropertyFilterCalibration.Property.Update(1);
                    break;
                case ECommunicationResults.Error:
                    bool errorReceived = false;
                    VwdParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response, out errorReceived);
                    if (!errorReceived)
                    {
                        BusyStateController.SetBusy(BusyFlag.Shutter_CalibrateInProgress, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// The wavelength lines are reset and logged before Calibrate is sent, so the data from the
        /// previous run is cleared first.
        /// </summary>
        internal void OnCalibrate(CommandEventArgs e)
        {
            BusyStateController.SetBusy(BusyFlag.CalibrateInProgress, true);
            m_MainDevice.ModuleCalibration.ResetAndLogWavelengthLines(); 
            m_MainDevice.TaskSend(new VanquishCommPackage("Calibrate", CalibrateCallback));
        }

        /// <summary>
        /// Success clears the flag and records Passed. Ack keeps the flag set and resets the
        /// validation status. An error with errorReceived false clears the flag and records Failed,
        /// and other results change nothing.
        /// </summary>
        private void CalibrateCallback(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    BusyStateController.SetBusy(BusyFlag.CalibrateInProgress, false);
                    m_MainDevice.ModuleCalibration.UpdateWavelengthValidationStatus(WvlValStatus.Passed);
                    break;
                case ECommunicationResults.Ack:
                    BusyStateController.SetBusy(BusyFlag.CalibrateInProgress, true);
                    m_MainDevice.ModuleCalibration.ResetWavelengthValidationStatus();
                    break;
                case ECommunicationResults.Error:
                    bool errorReceived = false;
                    VwdParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response, out errorReceived);
                    if (!errorReceived)
                    {
                        BusyStateController.SetBusy(BusyFlag.CalibrateInProgress, false);
                        m_MainDevice.ModuleCalibration.UpdateWavelengthValidationStatus(WvlValStatus.Failed);
                    }
                    
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Changes the valuetype of the FilterCalibProp after getting the response from the device for
        /// the Shutter.Status command
        /// </summary>
        /// <remarks>Shutter.Calibrate is the ONLY command used to change the property value, 
        /// "status" is a secondary property that always must see to be ready for command.</remarks>
        /// <param name="cmd"></param>
        private void OnFilterCalibStatusValueResponseHandler(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    int? value = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                    if (value != null)
                    {
                        // The bit of value 8 takes priority, then 2, then 1. A status of 10 stores
                        // Error (2) and posts a message, 3 stores Calibrated (1), 1 stores
                        // Initialized (-1), and 4 or 0 leave the property unchanged.
                        if ((value & 8) == 8)
                        {
                            m_prop_FilterCalibration.Property.Update(2);
                            DDKDevice.AuditMessage(AuditLevel.UserResponsible, Resources.Err_Filter_Calibration_failed);
                        }
                        else if ((value & 2) == 2)
                        {
                            m_prop_FilterCalibration.Property.Update(1);
                        }
                        else if ((value & 1) == 1)
                        {
                            m_prop_FilterCalibration.Property.Update(-1);
                        }
                    }
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                    break;
            }

            // Runs after every reply, error or not, so readiness is recalculated even when the
            // status could not be read.
            m_MainDevice.CalculateReady();
        }

        /// <summary>
        /// Stores the reply text, parses it into m_statusBits, then runs the ready calculation and
        /// the status-bit check. The word is cached first, so anything that reads StatusBits during
        /// those calls sees the new value.
        /// </summary>
        private void OnResponseSystemStatus(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.Success:
                    string readyCheckState = VanquishUtilities.GetStringParameterFromResponse(cmd.Response);
                    m_prop_System_Status.Property.Update(readyCheckState);
                    m_statusBits = VanquishVWDUtils.ParseInt32(readyCheckState);
                    m_MainDevice.CalculateReady();
                    m_MainDevice.CheckStatusBitsOnArrivingProperty();
                    break;
                case ECommunicationResults.Error:
                    ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response);
                    break;
            }
        }

        /// <summary>
        /// Collects distinct symbol names in first-seen queue order. For example, the ten
        /// list-intensity properties contribute List.Intensity only once.
        /// </summary>
        internal ArrayList GetListFWPropertiesMappedToVanquishProperties()
        {
            var listFWPropertiesMappedToVanquishProperties = new ArrayList();
            foreach (IVanquish_Property property in m_ParameterQueue)
            {
                if (!listFWPropertiesMappedToVanquishProperties.Contains(property.InternalSymbolName))
                {
                    listFWPropertiesMappedToVanquishProperties.Add(property.InternalSymbolName);
                }
            }
            return listFWPropertiesMappedToVanquishProperties;
        }

        #region FirmwareProperty to VanquishProperty to Query Queue

        /// <summary>
        /// Boolean overload that forwards with index -1, so the whole symbol value is bound.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName, bool isReadOnly, bool excludeFromSymbolTable = false)
        {
            var index = -1;
            AttachSymbolToPropertyQueue(property, firmwareProtocolName, index, isReadOnly, excludeFromSymbolTable);
        }

        /// <summary>
        /// A non-negative index binds one field of the symbol, and a negative index binds the whole
        /// value. dec is always 0 and inc passes through unchanged; in this file it follows the
        /// decimals, for example 3 decimals with inc 1000. A null property is skipped without
        /// enqueuing.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName, int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, int inc = 1, bool ignoreErrorPackages = false)
        {
            int dec = 0;
            if (property != null)
            {
                property.IgnoreErrorPackages = ignoreErrorPackages;
                if (index >= 0)
                {
                    property.InitSymbol(m_CommLink, firmwareProtocolName, index, isReadOnly, dec, inc);
                }
                else
                {
                    property.InitSymbol(m_CommLink, firmwareProtocolName, isReadOnly, dec, inc);
                }
                // Set after InitSymbol for doubles, while the int and string overloads set it
                // before binding.
                property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
                m_ParameterQueue.Enqueue(property);
            }
        }

        /// <summary>
        /// Boolean overload for ints, forwarding with index -1 like the double version.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName, bool isReadOnly, bool excludeFromSymbolTable = false)
        {
            var index = -1;
            AttachSymbolToPropertyQueue(property, firmwareProtocolName, index, isReadOnly, excludeFromSymbolTable);
        }

        /// <summary>
        /// Same field-or-whole rule as the double overload, with dec fixed at 0. A null property is
        /// ignored.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName, int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, int inc = 1, bool ignoreErrorPackages = false)
        {
            int dec = 0;
            if (property != null)
            {
                property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
                property.IgnoreErrorPackages = ignoreErrorPackages;
                if (index >= 0)
                {
                    property.InitSymbol(m_CommLink, firmwareProtocolName, index, isReadOnly, dec, inc);
                }
                else
                {
                    property.InitSymbol(m_CommLink, firmwareProtocolName, isReadOnly, dec, inc);
                }

                m_ParameterQueue.Enqueue(property);
            }
        }

        /// <summary>
        /// Boolean overload for strings, forwarding with index -1.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName, bool isReadOnly, bool excludeFromSymbolTable = false)
        {
            int index = -1;
            AttachSymbolToPropertyQueue(property, firmwareProtocolName, index, isReadOnly, excludeFromSymbolTable);
        }

        /// <summary>
        /// The string overload has no inc or dec, because InitSymbol for strings takes only the
        /// link, symbol, optional index and read-only flag.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName, int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, bool ignoreErrorPackages = false)
        {
            if (property != null)
            {
                property.IgnoreErrorPackages = ignoreErrorPackages;
                property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
                if (index >= 0)
                {
                    property.InitSymbol(m_CommLink, firmwareProtocolName, index, isReadOnly);
                }
                else
                {
                    property.InitSymbol(m_CommLink, firmwareProtocolName, isReadOnly);
                }

                m_ParameterQueue.Enqueue(property);
            }
        }

        #endregion
    }
}
