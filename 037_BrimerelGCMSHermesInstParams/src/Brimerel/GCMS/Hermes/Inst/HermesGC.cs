using System;
using System.Collections.Generic;
using System.Diagnostics;

using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.IO;

namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC : GCBase
    {

        #region Constructor

        public HermesGC()
        {
            Configuration = null;
        }

        #endregion Constructor


        #region Public Properties

        public HermesConfig Configuration { get; private set; }

        public bool IsConfigMismatch { get; set; }

        public string SerialNumber { get; private set; }

        public string HardwareVersion { get; private set; }

        public Version FirmwareVersion { get; private set; }

        public GCMainStatus LastStatus { get; private set; }

        #endregion Public Properties


        #region Public Methods

        public bool SetGCTime()
        {
            DateTime now = DateTime.Now;
            Main_Date dateParam = new Main_Date(now);
            Main_Time timeParam = new Main_Time(now);

            return SendParams(new Param[] { dateParam, timeParam });
        }

        
        /// <summary>
        /// Attempts to get the device configuration from the GC.
        /// </summary>
        /// <param name="config">The device configuration.</param>
        /// <returns>True - successful; False - unsuccessful.</returns>
        public bool GetConfiguration(out HermesConfig config)
        {
            config = new HermesConfig();
            return UpdateConfiguration(config);
        }
        
        /// <summary>
        /// Attempts to update the device configuration from the GC.
        /// </summary>
        /// <param name="config">The device configuration.</param>
        /// <returns>True - successful; False - unsuccessful.</returns>
        public bool UpdateConfiguration(HermesConfig config)
        {
            if (!IsConnected)
            {
                return false;
            }

            // Add the IO configuration now since we know we're connected
            if (InstIO is TCPInstIO)
            {
                TCPInstIO tcpIO = (TCPInstIO)InstIO;

                config.IPAddress = tcpIO.IPAddress;
                config.TCPPort = tcpIO.Port;
            }

            List<Param> paramList;

            Main_DeviceList deviceList;
            Config_PressureUnits pressureUnits;
            Config_OvenAutoStartEnable autoStart;
            Config_GCReadyOutSignal gcReadyOut;
            Config_InhibitReadySignal inhibitReady;
            Config_PrepRunOutSignal prepRunOut;
            Config_RemoteStartSignal remoteStart;
            Config_StartRunSignal startRunOut;
            Config_EndRunSignal endRunOut;
            Config_CarrierGasType inlet1CarrierGasType;
            Config_CarrierGasType inlet2CarrierGasType;
            Config_MakeupGasType detector1MakeupGasType;
            Config_MakeupGasType detector2MakeupGasType;
            Config_MakeupGasType detector3MakeupGasType;
            Config_MakeupGasType detector4MakeupGasType;
            Config_HardwareConfig hardwareConfig;
            Config_HardwareConfigExtended hardwareConfigEx;
            Config_AuxHeaterType[] auxiliaryHeaterTypeArray;
            Config_ValveOvenValveTypes valveOvenValveTypes;
            Config_OvenCryogenicsGasType cryogenicsGasType;
            Config_AuxCarrierGasType[] auxiliaryCarrierArray;

            int detector1SampleRate;
            int detector2SampleRate;
            int detector3SampleRate;
            int detector4SampleRate;

            const int Front = (int)Location.Front;
            const int Back = (int)Location.Back;
            const int AuxRight = (int)Location.AuxRight;
            const int AuxLeft = (int)Location.AuxLeft;

            // Add device list
            paramList = new List<Param>();
            deviceList = new Main_DeviceList(SupportsExtendedInfo);
            paramList.Add(deviceList);

            // Add remaining device parameters to list
            pressureUnits = new Config_PressureUnits();
            paramList.Add(pressureUnits);

            autoStart = new Config_OvenAutoStartEnable();
            paramList.Add(autoStart);

            gcReadyOut = new Config_GCReadyOutSignal();
            paramList.Add(gcReadyOut);

            inhibitReady = new Config_InhibitReadySignal();
            paramList.Add(inhibitReady);

            prepRunOut = new Config_PrepRunOutSignal();
            paramList.Add(prepRunOut);

            remoteStart = new Config_RemoteStartSignal();
            paramList.Add(remoteStart);

            startRunOut = new Config_StartRunSignal();
            paramList.Add(startRunOut);

            endRunOut = new Config_EndRunSignal();
            paramList.Add(endRunOut);

            inlet1CarrierGasType = new Config_CarrierGasType(Location.Front);
            paramList.Add(inlet1CarrierGasType);

            inlet2CarrierGasType = new Config_CarrierGasType(Location.Back);
            paramList.Add(inlet2CarrierGasType);

            detector1MakeupGasType = new Config_MakeupGasType(Location.Front);
            paramList.Add(detector1MakeupGasType);

            detector2MakeupGasType = new Config_MakeupGasType(Location.Back);
            paramList.Add(detector2MakeupGasType);

            detector3MakeupGasType = null;
            detector4MakeupGasType = null;
            if (SupportsAuxDetectors)
            {
                detector3MakeupGasType = new Config_MakeupGasType(Location.AuxRight);
                paramList.Add(detector3MakeupGasType);

                detector4MakeupGasType = new Config_MakeupGasType(Location.AuxLeft);
                paramList.Add(detector4MakeupGasType);
            }

            cryogenicsGasType = new Config_OvenCryogenicsGasType();
            paramList.Add(cryogenicsGasType);

            hardwareConfig = null;
            hardwareConfigEx = null;
            if (!SupportsExtendedInfo)
            {
                hardwareConfig = new Config_HardwareConfig();
                paramList.Add(hardwareConfig);
            }
            else
            {
                hardwareConfigEx = new Config_HardwareConfigExtended();
                paramList.Add(hardwareConfigEx);
            }


            auxiliaryHeaterTypeArray = null;
            valveOvenValveTypes = null;
            if (SupportsValveOven)
            {
                const int MaximumModuleCount = 2;
                const int MaximumChannelCount = 2;

                auxiliaryHeaterTypeArray = new Config_AuxHeaterType[(MaximumModuleCount * MaximumChannelCount)];

                for (int i = 0; i < (MaximumModuleCount * MaximumChannelCount); i++)
                {
                    int moduleNo;
                    int channelNo;
                    if (i < MaximumChannelCount)
                    {
                        moduleNo = AuxControlModule;
                        channelNo = i;
                    }
                    else 
                    {
                        moduleNo = ValveOvenModule;
                        channelNo = (i - MaximumChannelCount);
                    }
                    auxiliaryHeaterTypeArray[i] = new Config_AuxHeaterType(moduleNo,channelNo);
                    paramList.Add(auxiliaryHeaterTypeArray[i]);
                }

                if (SupportsValveType)
                {
                    valveOvenValveTypes = new Config_ValveOvenValveTypes();
                    paramList.Add(valveOvenValveTypes);
                }
            }

            auxiliaryCarrierArray = null;
            if (SupportsEnhancedAuxCarriers)
            {
                auxiliaryCarrierArray = new Config_AuxCarrierGasType[6];

                for (int i = 0; i < 6; i++)
                {
                    int moduleNo = (i / 3);
                    int channelNo = (i % 3);
                    auxiliaryCarrierArray[i] = new Config_AuxCarrierGasType(moduleNo, channelNo);
                    paramList.Add(auxiliaryCarrierArray[i]);
                }
            }

            if (!GetParams(paramList))
            {
                return false;
            }

            config.PressureUnits = pressureUnits; 
            config.AutoStart = autoStart;
            config.GCReadyOut = gcReadyOut;
            config.InhibitReady = inhibitReady;
            config.PrepRunOut = prepRunOut;
            config.RemoteStartIn = remoteStart;
            config.StartRunOut = startRunOut;
            config.EndRunOut = endRunOut;

            config.Inlet[Front].InletType = deviceList.InletTypeFront;
            config.Inlet[Front].CarrierGasType = inlet1CarrierGasType;
            if (!SupportsExtendedInfo)
            {
                config.Inlet[Front].InletSubtype = InletSubtype.None;
                config.Inlet[Front].HasBackflush = hardwareConfig.HasBackflushFront;
                config.Inlet[Front].HasCryogenics = hardwareConfig.HasInletCryogenicsFront;
            }
            else
            {
                config.Inlet[Front].InletSubtype = (SupportsInletSubtype ? hardwareConfigEx.InletSubtypeFront : InletSubtype.None);
                config.Inlet[Front].HasBackflush = hardwareConfigEx.HasBackflushFront;
                config.Inlet[Front].HasCryogenics = hardwareConfigEx.HasInletCryogenicsFront;
            }
            
            config.Inlet[Back].InletType = deviceList.InletTypeBack;
            config.Inlet[Back].CarrierGasType = inlet2CarrierGasType;            
            if (!SupportsExtendedInfo)
            {
                config.Inlet[Back].InletSubtype = InletSubtype.None;
                config.Inlet[Back].HasBackflush = hardwareConfig.HasBackflushBack;
                config.Inlet[Back].HasCryogenics = hardwareConfig.HasInletCryogenicsBack;
            }
            else
            {
                config.Inlet[Back].InletSubtype = (SupportsInletSubtype ? hardwareConfigEx.InletSubtypeBack : InletSubtype.None);
                config.Inlet[Back].HasBackflush = hardwareConfigEx.HasBackflushBack;
                config.Inlet[Back].HasCryogenics = hardwareConfigEx.HasInletCryogenicsBack;
            }
            

            config.Detector[Front].DetectorType = deviceList.DetectorTypeFront;
            config.Detector[Front].MakeupGasType = detector1MakeupGasType;

            config.Detector[Back].DetectorType = deviceList.DetectorTypeBack;
            config.Detector[Back].MakeupGasType = detector2MakeupGasType;

            if (!SupportsAuxDetectors)
            {
                config.Detector[AuxRight].DetectorType = DetectorType.None;
                config.Detector[AuxRight].MakeupGasType = MakeupGasType.None;
                config.Detector[AuxLeft].DetectorType = DetectorType.None;
                config.Detector[AuxLeft].MakeupGasType = MakeupGasType.None;
            }
            else
            {
                config.Detector[AuxRight].DetectorType = deviceList.DetectorTypeAuxRight;
                config.Detector[AuxRight].MakeupGasType = detector3MakeupGasType;

                config.Detector[AuxLeft].DetectorType = deviceList.DetectorTypeAuxLeft;
                config.Detector[AuxLeft].MakeupGasType = detector4MakeupGasType;
            }
            
            config.CryogenicsType = cryogenicsGasType;
            if (!SupportsExtendedInfo)
            {
                config.HasHydrogenSensor = hardwareConfig.HasHydrogenSensor;
                config.HasOvenCryogenics = hardwareConfig.HasOvenCryogenics;
                config.IsLineFrequency60 = hardwareConfig.IsLineFrequency60;
                config.HasAuxControlModule = hardwareConfig.HasAuxControlModule;
                config.HasExternalEvents = hardwareConfig.HasExternalEvents;
                config.HasAuxCarrierModule1 = hardwareConfig.HasAuxCarrierModule1;
                config.HasAuxCarrierModule2 = hardwareConfig.HasAuxCarrierModule2;
                config.HasValveOvenModule = false;
                config.HasValveOvenEvents = false;
                config.AuxHeater1 = (hardwareConfig.HasAuxHeater1 ? AuxHeaterType.Standard : AuxHeaterType.None);
                config.AuxHeater2 = (hardwareConfig.HasAuxHeater2 ? AuxHeaterType.Standard : AuxHeaterType.None);
                config.ValveOvenHeater1 = AuxHeaterType.None;
                config.ValveOvenHeater2 = AuxHeaterType.None;
            }
            else
            {
                config.HasHydrogenSensor = hardwareConfigEx.HasHydrogenSensor;
                config.HasOvenCryogenics = hardwareConfigEx.HasOvenCryogenics;
                config.IsLineFrequency60 = hardwareConfigEx.IsLineFrequency60;
                config.HasAuxControlModule = hardwareConfigEx.HasAuxControlModule;
                config.HasExternalEvents = hardwareConfigEx.HasExternalEvents;
                config.HasAuxCarrierModule1 = hardwareConfigEx.HasAuxCarrierModule1;
                config.HasAuxCarrierModule2 = hardwareConfigEx.HasAuxCarrierModule2;
                config.HasValveOvenModule = hardwareConfigEx.HasValveOven;
                config.HasValveOvenEvents = hardwareConfigEx.HasValveOvenEvents;
                config.AuxHeater1 = (hardwareConfigEx.HasAuxHeater1 ? (AuxHeaterType)auxiliaryHeaterTypeArray[AuxControlModule * 2 + 0] : AuxHeaterType.None);
                config.AuxHeater2 = (hardwareConfigEx.HasAuxHeater2 ? (AuxHeaterType)auxiliaryHeaterTypeArray[AuxControlModule * 2 + 1] : AuxHeaterType.None);
                config.ValveOvenHeater1 = (hardwareConfigEx.HasValveOvenHeater1 ? (AuxHeaterType)auxiliaryHeaterTypeArray[ValveOvenModule * 2 + 0] : AuxHeaterType.None);
                config.ValveOvenHeater2 = (hardwareConfigEx.HasValveOvenHeater2 ? (AuxHeaterType)auxiliaryHeaterTypeArray[ValveOvenModule * 2 + 1] : AuxHeaterType.None);
            }

            if (!SupportsValveType)
            {
                config.ValveTypes = new ValveType[8];
            }
            else 
            {
                config.ValveTypes = valveOvenValveTypes.GetValveTypes();
            }

            if (!SupportsEnhancedAuxCarriers)
            {
                config.AuxCarrierGasType1 = CarrierGasType.Helium;
                config.AuxCarrierGasType2 = CarrierGasType.Helium;
                config.AuxCarrierGasType3 = CarrierGasType.Helium;
                config.AuxCarrierGasType4 = CarrierGasType.Helium;
                config.AuxCarrierGasType5 = CarrierGasType.Helium;
                config.AuxCarrierGasType6 = CarrierGasType.Helium;
            }
            else 
            {
                config.AuxCarrierGasType1 = (CarrierGasType)auxiliaryCarrierArray[0];
                config.AuxCarrierGasType2 = (CarrierGasType)auxiliaryCarrierArray[1];
                config.AuxCarrierGasType3 = (CarrierGasType)auxiliaryCarrierArray[2];
                config.AuxCarrierGasType4 = (CarrierGasType)auxiliaryCarrierArray[3];
                config.AuxCarrierGasType5 = (CarrierGasType)auxiliaryCarrierArray[4];
                config.AuxCarrierGasType6 = (CarrierGasType)auxiliaryCarrierArray[5];
            }
            
                        
            // Get Sample rates
            if (!GetSampleRates(out detector1SampleRate, out detector2SampleRate, out detector3SampleRate, out detector4SampleRate))
            {
                return false;
            }

            config.Detector[Front].SampleRate = detector1SampleRate;
            config.Detector[Back].SampleRate = detector2SampleRate;
            config.Detector[AuxRight].SampleRate = detector3SampleRate;
            config.Detector[AuxLeft].SampleRate = detector4SampleRate;

            return true;
        }

        /// <summary>
        /// Sends a configuration to the GC.
        /// </summary>
        /// <param name="config">The device configuration.</param>
        /// <returns>True - successful; False - unsuccessful.</returns>
        public bool SendConfiguration(HermesConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            // Prepare parameter transfer list
            List<Param> paramList = new List<Param>();

            paramList.Add(new Config_PressureUnits(config.PressureUnits));
            paramList.Add(new Config_OvenAutoStartEnable(config.AutoStart));
            paramList.Add(new Config_GCReadyOutSignal(config.GCReadyOut));
            paramList.Add(new Config_InhibitReadySignal(config.InhibitReady));
            paramList.Add(new Config_PrepRunOutSignal(config.PrepRunOut));
            paramList.Add(new Config_RemoteStartSignal(config.RemoteStartIn));
            paramList.Add(new Config_StartRunSignal(config.StartRunOut));
            paramList.Add(new Config_EndRunSignal(config.EndRunOut));

            for (int i = (int)Location.Front; i <= (int)Location.Back; i++)
            {
                if (config.Inlet[i].InletType != InletType.None)
                {
                    paramList.Add(new Config_CarrierGasType((Location)i,
                        config.Inlet[i].CarrierGasType));
                }
            }

            // Setup detector parameters
            {
                int maximumDetector = (SupportsAuxDetectors ? ((int)Location.AuxLeft + 1) : ((int)Location.Back + 1));
                for (int i = (int)Location.Front; i < maximumDetector; i++)
                {
                    if ((config.Detector[i].DetectorType == DetectorType.None) ||
                        (config.Detector[i].DetectorType == DetectorType.FID) ||
                        (config.Detector[i].DetectorType == DetectorType.NPD))
                    {
                        continue;
                    }

                    paramList.Add(new Config_MakeupGasType((Location)i, config.Detector[i].MakeupGasType));
                }
            }

            if (config.HasCryogenics)
            {
                paramList.Add(new Config_OvenCryogenicsGasType(config.CryogenicsType));
            }

            if (SupportsValveOven)
            {
                // Update oven heaters if auxilliary control module present
                if (config.HasAuxControlModule)
                {
                    // Update Oven heater types
                    paramList.Add(new Config_AuxHeaterType(AuxControlModule, 0, config.AuxHeater1));
                    paramList.Add(new Config_AuxHeaterType(AuxControlModule, 1, config.AuxHeater2));
                }

                // Update valve oven heaters and valve types if valve oven module present
                if (config.HasValveOvenModule)
                {
                    // Update valve oven heater types
                    paramList.Add(new Config_AuxHeaterType(ValveOvenModule, 0, config.ValveOvenHeater1));
                    paramList.Add(new Config_AuxHeaterType(ValveOvenModule, 1, config.ValveOvenHeater2));
                }

                // Only send valve types if GC firmware supports it
                if (SupportsValveType)
                {
                    paramList.Add(new Config_ValveOvenValveTypes(config.ValveTypes));
                }
            }

            if (SupportsEnhancedAuxCarriers)
            {
                if (config.HasAuxCarrierModule1)
                {
                    paramList.Add(new Config_AuxCarrierGasType(0, 0, config.AuxCarrierGasType1));
                    paramList.Add(new Config_AuxCarrierGasType(0, 1, config.AuxCarrierGasType2));
                    paramList.Add(new Config_AuxCarrierGasType(0, 2, config.AuxCarrierGasType3));
                }

                if (config.HasAuxCarrierModule2)
                {
                    paramList.Add(new Config_AuxCarrierGasType(1, 0, config.AuxCarrierGasType4));
                    paramList.Add(new Config_AuxCarrierGasType(1, 1, config.AuxCarrierGasType5));
                    paramList.Add(new Config_AuxCarrierGasType(1, 2, config.AuxCarrierGasType6));
                }
            }

            if (!SendParams(paramList))
            {

#if TRACE
                Trace.WriteLine("HermesGC: Failure sending configuration parameters.");
#endif

                return false;
            }

            // Setup data channel definitions
            {

                DataChannelDefinition datachannelDefinitionFront =
                   ((config.Detector[(int)Location.Front].DetectorType == DetectorType.None) ?
                   DataChannelDefinition.None : DataChannelDefinition.DetectorA);
                DataChannelDefinition datachannelDefinitionBack =
                    ((config.Detector[(int)Location.Back].DetectorType == DetectorType.None) ?
                    DataChannelDefinition.None : DataChannelDefinition.DetectorB);
                DataChannelDefinition datachannelDefinitionAuxDetectorRight =
                    ((config.Detector[(int)Location.AuxRight].DetectorType == DetectorType.None) ?
                    DataChannelDefinition.None : DataChannelDefinition.AuxDetectorA);
                DataChannelDefinition datachannelDefinitionAuxDetectorLeft =
                    ((config.Detector[(int)Location.AuxLeft].DetectorType == DetectorType.None) ?
                    DataChannelDefinition.None : DataChannelDefinition.AuxDetectorB);

                if (!SetDataChannelDefinitions(
                    datachannelDefinitionFront,
                    datachannelDefinitionBack,
                    datachannelDefinitionAuxDetectorRight,
                    datachannelDefinitionAuxDetectorLeft))
                {
#if TRACE
                    Trace.WriteLine("HermesGC: Failure setting data channel definitions.");
#endif
                    return false;
                }
            }

            // Set sample rates
            int detector1SampleRate = config.Detector[(int)Location.Front].SampleRate;
            int detector2SampleRate = config.Detector[(int)Location.Back].SampleRate;
            int detector3SampleRate =
                config.Detector[(int)Location.AuxRight].SampleRate;
            int detector4SampleRate =
                config.Detector[(int)Location.AuxLeft].SampleRate;
            if (!SetSampleRates(
                detector1SampleRate,
                detector2SampleRate,
                detector3SampleRate,
                detector4SampleRate))
            {

#if TRACE
                Trace.WriteLine("HermesGC: Failure sending sample rates.");
#endif

                return false;
            }

            // Make sure that everything is up to date
            if (!UpdateConfiguration(Configuration))
            {

#if TRACE
                Trace.WriteLine("HermesGC: Failure updating configuration.");
#endif

                return false;
            }

            return true;
        }

        /// <summary>
        /// Attempts to get the device's current short status from the GC.
        /// </summary>
        /// <param name="status">The device's current short status.</param>
        /// <returns>True - successful; False - unsuccessful.</returns>
        public bool GetStatus(out GCStatusShort status)
        {
            status = new GCStatusShort();
            return UpdateStatus(status);
        }

        /// <summary>
        /// Attempts to get the device's current status from the GC.
        /// </summary>
        /// <param name="status">The device's current status.</param>
        /// <returns>True - successful; False - unsuccessful.</returns>
        public bool GetStatus(out GCStatus status)
        {
            status = new GCStatus();
            return UpdateStatus(status);
        }

        #endregion Public Methods


        #region Protected Properties

        protected override int MaxDetectorChannels
        {
            get { return 4; }
        }

        #endregion Protected Properties


        #region Private Fields

        private const int Front = 0;
        private const int Back = 1;
        private const int AuxRight = 2;
        private const int AuxLeft = 3;

        private const int AuxControlModule = 0;
        private const int ValveOvenModule = 1;

        #endregion Private Fields

        #region Private Properties

        private bool SupportsExtendedInfo
        {
            get
            {
                return ((FirmwareVersion != null) &&
                    (FirmwareVersion >= Version_ExtendedInfoSupport));
            }
        }

        private bool SupportsValveOven
        {
            get
            {
                return ((FirmwareVersion != null) &&
                    (FirmwareVersion >= Version_ValveOvenSupport));
            }
        }

        private bool SupportsEnhancedAuxCarriers
        {
            get
            {
                return ((FirmwareVersion != null) &&
                    (FirmwareVersion >= Version_EnhancedAuxCarriers));
            }
        }

        private bool SupportsAuxDetectors
        {
            get { return this.SupportsValveOven; }
        }

        private bool SupportsInletSubtype
        {
            get
            {
                return ((FirmwareVersion != null) &&
                    (FirmwareVersion >= Version_InletSubtypeSupport));
            }
        }

        private bool SupportsValveType
        {
            get
            {
                return ((FirmwareVersion != null) &&
                    (FirmwareVersion >= Version_ValveTypeSupport));
            }
        }

        #endregion Private Properties

    }
}
