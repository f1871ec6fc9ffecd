using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using CmHelpers;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using Mivotor.Torrerix.Symbols;

namespace TRACE1110Utils
{
    /// <summary>A pressure limit with the digits it is shown with in each pressure unit.</summary>
    [Serializable]
    public class PressurePropertyConfig : PropertyConfig
    {
        public int DigitsForBar { get; set; }
        public int DigitsForKPa { get; set; }
        public int DigitsForPsi { get; set; }
    }

    /// <summary>A pressure rate limit, with the smallest and largest rate step in each pressure unit.</summary>
    [Serializable]
    public class RampedPressurePropertyConfig : PressurePropertyConfig
    {
        public double MinRateStepForBar { get; set; }
        public double MinRateStepForKPa { get; set; }
        public double MinRateStepForPsi { get; set; }
        public double MaxRateStepForBar { get; set; }
        public double MaxRateStepForKPa { get; set; }
        public double MaxRateStepForPsi { get; set; }
    }

    /// <summary>The TRACE 1110 oven: ramps, hold, rate and total time limits.</summary>
    [Serializable]
    public class TRACE1110OvenConfig : OvenConfig
    {
        public int MaxRampNo { get; set; }
        public PropertyConfig TemperatureHoldTime { get; set; }
        public PropertyConfig TemperatureRate { get; set; }
        public PropertyConfig TotalTime { get; set; }
    }

    /// <summary>A TRACE 1110 inlet: its EPC modules and pressure program limits.</summary>
    [Serializable]
    public class TRACE1110InletConfig : InletConfig
    {
        public EPCNumber EPCNumber { get; set; }
        public EPCNumber SplitEPCNumber { get; set; }
        public RampedPressurePropertyConfig PressureRateConfig { get; set; }
        public RampedPressurePropertyConfig PressureProgramRateConfig { get; set; }
        public PropertyConfig PressureHoldTime { get; set; }
        public PropertyConfig PressureTotalTime { get; set; }

        public TRACE1110InletConfig Clone()
        {
            return (TRACE1110InletConfig)DeepCopyHelper.DeepCopy(this);
        }
    }

    [Serializable]
    public class CapillaryConfig : TRACE1110InletConfig
    {
        public CapillaryConfig()
        {
            Type = InletType.Capillary;
        }
    }

    /// <summary>The PTV inlet: it ramps its temperature.</summary>
    [Serializable]
    public class PTVConfig : TRACE1110InletConfig
    {
        public PTVConfig()
        {
            Type = InletType.PTV;
        }

        public int MaxRampNo { get; set; }
        public PropertyConfig TemperatureHoldTimeConfig { get; set; }
        public PropertyConfig TemperatureRateConfig { get; set; }
        public PropertyConfig TemperatureTotalTimeConfig { get; set; }
    }

    [Serializable]
    public class PackedConfig : TRACE1110InletConfig
    {
        public PackedConfig()
        {
            Type = InletType.Packed;
        }
    }

    /// <summary>The valve oven: four auxiliary pressures on EPC modules of their own.</summary>
    [Serializable]
    public class ValveOvenConfig : TRACE1110InletConfig
    {
        public ValveOvenConfig()
        {
            Type = InletType.ValveOven;
        }

        public EPCNumber AuxAEPCNumber { get; set; }
        public EPCNumber AuxBEPCNumber { get; set; }
        public EPCNumber AuxCEPCNumber { get; set; }
        public EPCNumber AuxDEPCNumber { get; set; }
        public PressurePropertyConfig AuxAPressureConfig { get; set; }
        public PressurePropertyConfig AuxBPressureConfig { get; set; }
        public PressurePropertyConfig AuxCPressureConfig { get; set; }
        public PressurePropertyConfig AuxDPressureConfig { get; set; }
    }

    [Serializable]
    public class NoInletConfig : TRACE1110InletConfig
    {
        public NoInletConfig()
        {
            Type = InletType.TraceInletNoSupported;
        }
    }

    /// <summary>A TRACE 1110 detector: its gas lines' EPC modules and a methanizer.</summary>
    [Serializable]
    public class TRACE1110DetectorConfig : DetectorConfig
    {
        public EPCNumber MakeupEPCNumber { get; set; }
        public EPCNumber FuelEPCNumber { get; set; }
        public EPCNumber UtilEPCNumber { get; set; }
        public EPCNumber AirCellEPCNumber { get; set; }
        public bool MethzerInstalled { get; set; }
        public GasType SelectedFuelFlowGasType { get; set; }
        public GasType SelectedAirCellFlowGasType { get; set; }

        public TRACE1110DetectorConfig Clone()
        {
            return (TRACE1110DetectorConfig)DeepCopyHelper.DeepCopy(this);
        }
    }

    [Serializable] public class FIDConfig : TRACE1110DetectorConfig { public FIDConfig() { Type = DetectorType.FID; } }
    [Serializable] public class TCDConfig : TRACE1110DetectorConfig { public TCDConfig() { Type = DetectorType.TCD; } }
    [Serializable] public class ECDConfig : TRACE1110DetectorConfig { public ECDConfig() { Type = DetectorType.ECD; } }
    [Serializable] public class NPDConfig : TRACE1110DetectorConfig { public NPDConfig() { Type = DetectorType.NPD; } }
    [Serializable] public class FPDConfig : TRACE1110DetectorConfig { public FPDConfig() { Type = DetectorType.FPD; } }
    [Serializable] public class PIDConfig : TRACE1110DetectorConfig { public PIDConfig() { Type = DetectorType.PID; } }
    [Serializable] public class DIDConfig : TRACE1110DetectorConfig { public DIDConfig() { Type = DetectorType.DID; } }
    [Serializable] public class MSConfig : TRACE1110DetectorConfig { public MSConfig() { Type = DetectorType.MS; } }
    [Serializable] public class MethzerConfig : TRACE1110DetectorConfig { public MethzerConfig() { Type = DetectorType.Methanizer; } }
    [Serializable] public class NoDetectorConfig : TRACE1110DetectorConfig { public NoDetectorConfig() { Type = DetectorType.TraceDetectorNoSupported; } }

    /// <summary>An auxiliary heater of the TRACE 1110.</summary>
    [Serializable]
    public class TRACE1110AuxTemperatureConfig : AuxTemperatureConfig
    {
        public AuxHeater AuxHeaterType { get; set; }

        public TRACE1110AuxTemperatureConfig Clone()
        {
            return (TRACE1110AuxTemperatureConfig)DeepCopyHelper.DeepCopy(this);
        }
    }

    /// <summary>
    /// The TRACE 1110 driver configuration: the link (serial port or demo file), the installed
    /// modules per slot, the templates of every supported module type and the limits of the GC.
    /// </summary>
    [Serializable]
    [XmlRoot("TRACE1110Config")]
    public class TRACE1110Config : GcConfig
    {
        public TRACE1110Config()
        {
            SerialPort = string.Empty;
            SelectedSimulationFileName = string.Empty;
            InstalledInletConfigs = new List<TRACE1110InletConfig>();
            InstalledDetectorConfigs = new List<TRACE1110DetectorConfig>();
            InstalledRelayConfigs = new List<RelayConfig>();
            InstalledAuxTempConfigs = new List<TRACE1110AuxTemperatureConfig>();
            SupportedInletConfigs = new List<TRACE1110InletConfig>();
            SupportedDetectorConfigs = new List<TRACE1110DetectorConfig>();
            SupportedAuxTempConfigs = new List<TRACE1110AuxTemperatureConfig>();
            SupportedInletTypes = new List<InletType>();
            SupportedDetectorTypes = new List<DetectorType>();
            SupportedAuxHeaterTypes = new List<AuxHeater>();
            SupportedChannels = new List<ChannelNumber>();
            SupportPressureUnits = new List<UnitConversion.PhysUnitEnum>();
            SupportedPowerLineFrequencies = new List<int>();
            InitialConfiguration = true;
            ActivateFirmwareVersionCheck = true;
        }

        public string SerialPort { get; set; }
        /// <summary>The demo file (name without ".demo") the driver replays or records.</summary>
        public string SelectedSimulationFileName { get; set; }
        public int PowerlineFrequency { get; set; }
        public bool EnableLogging { get; set; }
        public bool ActivateFirmwareVersionCheck { get; set; }
        /// <summary>Whether the GC takes kPa rate set points in hundredths.</summary>
        public bool DividekPaRateSetPointsByHundred { get; set; }
        /// <summary>True until the configuration was edited and accepted once.</summary>
        public bool InitialConfiguration { get; set; }
        public bool IsDriverRunningInDebugMode { get; set; }

        public int MaxAllowedInlets { get; set; }
        public int MaxAllowedDetectors { get; set; }
        public int MaxNumberOfTempAuxModules { get; set; }
        public int MaxNumberOfRelays { get; set; }

        public TRACE1110OvenConfig OvenConfig { get; set; }
        public List<TRACE1110InletConfig> InstalledInletConfigs { get; set; }
        public List<TRACE1110DetectorConfig> InstalledDetectorConfigs { get; set; }
        public List<RelayConfig> InstalledRelayConfigs { get; set; }
        public List<TRACE1110AuxTemperatureConfig> InstalledAuxTempConfigs { get; set; }

        /// <summary>The templates new modules of each type are made from.</summary>
        public TRACE1110OvenConfig SupportedOvenConfig { get; set; }
        public List<TRACE1110InletConfig> SupportedInletConfigs { get; set; }
        public List<TRACE1110DetectorConfig> SupportedDetectorConfigs { get; set; }
        public List<TRACE1110AuxTemperatureConfig> SupportedAuxTempConfigs { get; set; }
        public List<InletType> SupportedInletTypes { get; set; }
        public List<DetectorType> SupportedDetectorTypes { get; set; }
        public List<AuxHeater> SupportedAuxHeaterTypes { get; set; }
        public List<ChannelNumber> SupportedChannels { get; set; }
        public List<UnitConversion.PhysUnitEnum> SupportPressureUnits { get; set; }
        public List<int> SupportedPowerLineFrequencies { get; set; }

        /// <summary>
        /// Compares the configured modules with those the GC reports (instrument): per slot the
        /// inlet and detector types and EPCs and the auxiliary heater types. Every difference is
        /// one error message.
        /// </summary>
        public bool IsMatch(TRACE1110Config instrument, out List<KeyValuePair<AuditLevel, string>> messages)
        {
            messages = new List<KeyValuePair<AuditLevel, string>>();
            if (instrument == null)
            {
                messages.Add(new KeyValuePair<AuditLevel, string>(AuditLevel.Error, "The GC reported no configuration."));
                return false;
            }
            for (int i = 0; i < InstalledInletConfigs.Count; i++)
            {
                TRACE1110InletConfig mine = InstalledInletConfigs[i];
                TRACE1110InletConfig found = i < instrument.InstalledInletConfigs.Count ? instrument.InstalledInletConfigs[i] : null;
                if (mine == null || !mine.IsUsed)
                {
                    continue;
                }
                if (found == null || !found.IsUsed || found.Type != mine.Type)
                {
                    messages.Add(Mismatch("Inlet", i, mine.Type, found != null && found.IsUsed ? (object)found.Type : "none"));
                }
                else if (found.HasEpc != mine.HasEpc)
                {
                    messages.Add(Mismatch("Inlet EPC", i, mine.HasEpc, found.HasEpc));
                }
            }
            for (int i = 0; i < InstalledDetectorConfigs.Count; i++)
            {
                TRACE1110DetectorConfig mine = InstalledDetectorConfigs[i];
                TRACE1110DetectorConfig found = i < instrument.InstalledDetectorConfigs.Count ? instrument.InstalledDetectorConfigs[i] : null;
                if (mine == null || !mine.IsUsed)
                {
                    continue;
                }
                if (found == null || !found.IsUsed || found.Type != mine.Type)
                {
                    messages.Add(Mismatch("Detector", i, mine.Type, found != null && found.IsUsed ? (object)found.Type : "none"));
                }
                else if (found.HasEpc != mine.HasEpc)
                {
                    messages.Add(Mismatch("Detector EPC", i, mine.HasEpc, found.HasEpc));
                }
            }
            for (int i = 0; i < InstalledAuxTempConfigs.Count; i++)
            {
                TRACE1110AuxTemperatureConfig mine = InstalledAuxTempConfigs[i];
                TRACE1110AuxTemperatureConfig found = i < instrument.InstalledAuxTempConfigs.Count ? instrument.InstalledAuxTempConfigs[i] : null;
                if (mine != null && mine.IsUsed && (found == null || found.AuxHeaterType != mine.AuxHeaterType))
                {
                    messages.Add(Mismatch("Auxiliary heater", i, mine.AuxHeaterType, found != null ? (object)found.AuxHeaterType : "none"));
                }
            }
            return messages.Count == 0;
        }

        static KeyValuePair<AuditLevel, string> Mismatch(string module, int slot, object configured, object found)
        {
            return new KeyValuePair<AuditLevel, string>(AuditLevel.Error, string.Format(CultureInfo.InvariantCulture,
                "{0} {1}: the configuration has {2}, the GC has {3}.", module, slot + 1, configured, found));
        }
    }
}
