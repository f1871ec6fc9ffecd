using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CmHelpers;
using GcUtils.Defines;

namespace GcUtils.ConfigurationHelper
{
    /// <summary>The acquisition channel of the A/D card a detector is connected to.</summary>
    public enum ChannelNumber
    {
        None = 0,
        Channel1 = 1,
        Channel2 = 2,
        Channel3 = 3,
        ExternalChannel = 4,
    }

    /// <summary>
    /// The part of a GC driver configuration every GC shares: how the driver works with the GC.
    /// </summary>
    [Serializable]
    public class GcConfig
    {
        public OperationMode OperationMode { get; set; }
        /// <summary>The pressure unit the GC shows and the user works in.</summary>
        public UnitConversion.PhysUnitEnum SelectedPressureUnit { get; set; }
        /// <summary>The version of the configuration layout; the driver upgrades older ones.</summary>
        public int ConfigVersion { get; set; }

        /// <summary>A deep copy (all modules and limits are copied).</summary>
        public virtual object Clone()
        {
            return DeepCopyHelper.DeepCopy(this);
        }
    }

    /// <summary>One module of the GC (oven, inlet, detector, relay, aux heater, column).</summary>
    [Serializable]
    public class ModuleConfig
    {
        public ModuleConfig()
        {
            ModuleName = string.Empty;
        }

        /// <summary>The name of the module's device in the symbol tree.</summary>
        public string ModuleName { get; set; }
        public bool IsUsed { get; set; }
        public Location Location { get; set; }
        /// <summary>The zero-based slot of the module in the GC.</summary>
        public int Index { get; set; }

        public virtual object Clone()
        {
            return DeepCopyHelper.DeepCopy(this);
        }

        public override string ToString()
        {
            return ModuleName;
        }
    }

    /// <summary>
    /// The limits of a property: lower and upper limit (in the user's unit), the limit shown
    /// beside the input field, the number of digits, the unit the device uses and the unit the
    /// user chose.
    /// </summary>
    [Serializable]
    public class PropertyConfig
    {
        public double LowerLimit { get; set; }
        public double UpperLimit { get; set; }
        /// <summary>The highest value the module allows (shown as the range).</summary>
        public double RangeLabelUpperLimit { get; set; }
        public int Digits { get; set; }
        public UnitConversion.PhysUnitEnum DeviceUnit { get; set; }
        public UnitConversion.PhysUnitEnum UserDefinedUnit { get; set; }

        /// <summary>
        /// Changes the user's unit: the limits are converted from the old unit to the new one and
        /// rounded to the new number of digits. Without a convertible old unit only the unit and
        /// digits change.
        /// </summary>
        public virtual void UpdateUnit(UnitConversion.PhysUnitEnum newUnit, int digits)
        {
            UnitConversion.PhysUnitEnum oldUnit = UserDefinedUnit;
            var conversion = new UnitConversion();
            if (oldUnit != newUnit && oldUnit != UnitConversion.PhysUnitEnum.None && conversion.PhysUnitIsConvertible(oldUnit, newUnit))
            {
                LowerLimit = Math.Round(conversion.PhysUnitConvert(oldUnit, newUnit, LowerLimit), digits);
                UpperLimit = Math.Round(conversion.PhysUnitConvert(oldUnit, newUnit, UpperLimit), digits);
                RangeLabelUpperLimit = Math.Round(conversion.PhysUnitConvert(oldUnit, newUnit, RangeLabelUpperLimit), digits);
            }
            UserDefinedUnit = newUnit;
            Digits = digits;
        }

        public virtual object Clone()
        {
            return DeepCopyHelper.DeepCopy(this);
        }
    }

    /// <summary>A detector signal: its unit, scaling (value = raw * Factor + Offset) and range.</summary>
    [Serializable]
    public class SIGNAL : PropertyConfig
    {
        public SIGNAL()
        {
            Factor = 1.0;
            UnknownUnitName = string.Empty;
        }

        public double Factor { get; set; }
        public double Offset { get; set; }
        /// <summary>The unit's text when DeviceUnit names no known unit.</summary>
        public string UnknownUnitName { get; set; }
    }

    [Serializable]
    public class OvenConfig : ModuleConfig
    {
        public PropertyConfig TemperatureConfig { get; set; }
        public bool HasCryogenics { get; set; }
        public PropertyConfig CryoThresholdConfig { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string ADCardFirmwareVersion { get; set; }
        public string TouchPanelVersion { get; set; }
    }

    [Serializable]
    public class InletConfig : ModuleConfig
    {
        public InletConfig()
        {
            SupportedGasTypes = new List<GasType>();
        }

        public InletType Type { get; set; }
        public bool HasEpc { get; set; }
        public GasType UsedGasType { get; set; }
        public List<GasType> SupportedGasTypes { get; set; }
        public PropertyConfig TemperatureConfig { get; set; }
        public PropertyConfig PressureConfig { get; set; }
        public PropertyConfig FlowConfig { get; set; }
        public PropertyConfig SplitFlowConfig { get; set; }
    }

    [Serializable]
    public class DetectorConfig : ModuleConfig
    {
        public DetectorConfig()
        {
            SupportedMakeUpFlowGasTypes = new List<GasType>();
            SupportedUtilFlowGasTypes = new List<GasType>();
        }

        public DetectorType Type { get; set; }
        public bool HasEpc { get; set; }
        public ChannelNumber ChannelNumber { get; set; }
        public SIGNAL SignalConfig { get; set; }
        public PropertyConfig TemperatureConfig { get; set; }
        public PropertyConfig MakeUpFlowConfig { get; set; }
        public PropertyConfig FuelFlowConfig { get; set; }
        public PropertyConfig UtilFlowConfig { get; set; }
        public PropertyConfig AirCellFlowConfig { get; set; }
        public List<GasType> SupportedMakeUpFlowGasTypes { get; set; }
        public List<GasType> SupportedUtilFlowGasTypes { get; set; }
        public GasType SelectedMakeUpFlowGasType { get; set; }
        public GasType SelectedUtilFlowGasType { get; set; }
    }

    [Serializable]
    public class RelayConfig : ModuleConfig
    {
    }

    [Serializable]
    public class AuxTemperatureConfig : ModuleConfig
    {
        public PropertyConfig TemperatureConfig { get; set; }
    }

    [Serializable]
    public class ColumnConfig : ModuleConfig
    {
    }
}
