/*
 * Builds a plain-text, tab-indented summary of a TRACE1110 configuration for display. GetReport
 * writes the instrument-wide lines at indent level 1, then appends one section each for the oven,
 * installed inlets, detectors, aux heaters and relays. Every section helper first drops null or
 * unused modules through IgnoreModule, opens with a header from GetModuleReport, and writes its
 * details one level deeper. Temperature, flow and pressure ranges share GetPropertyConfig, which
 * sets the decimal places per config. Numbers are written with the invariant culture, and any
 * exception thrown while building stops the report and leaves the text built so far.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using CmHelpers;
using GcUtils;
using ConfigurationHelper = GcUtils.ConfigurationHelper;
using Defines = GcUtils.Defines;

namespace TRACE1110ConfigUI
{
    /// <summary>
    /// Holds no state: every method builds and returns a new string, so calls need no set order.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    static class ReportGenerator
    {
        /// <summary>
        /// Returns one tab per level, so level 2 gives two tabs; zero or a negative level gives an
        /// empty string because the loop never runs.
        /// </summary>
        private static string GetLevel(int level)
        {
            StringBuilder builder = new StringBuilder();
            for (int index = 0; index < level; index++)
            {
                builder.Append('\t');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Null configs and configs with IsUsed false count alike, so a module that is absent or
        /// switched off writes nothing instead of throwing.
        /// </summary>
        private static bool IgnoreModule(ConfigurationHelper.ModuleConfig cfg)
        {
            return (cfg == null || cfg.IsUsed == false);
        }

        /// <summary>
        /// A null configuration gives an empty report; otherwise the result is the header block
        /// followed by the module sections in a fixed order: oven, inlets, detectors, aux heaters,
        /// relays.
        /// </summary>
        internal static string GetReport( TRACE1110Utils.TRACE1110Config cfg, Mivotor.Torrerix.DDK.IInstrumentInfo instrumentInfo)
        {
            // Header lines use one tab and module details use level + 1, which is two tabs.
            int level = 1;
            if (cfg == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(1024);
            // Any exception from here on is caught below, so the caller receives whatever lines
            // were appended before the failure rather than an error.
            try
            {
                // The serial port is listed only in Normal mode, and the simulation file only in
                // the other modes (see below), so the report shows exactly one of the two.
                if (cfg.OperationMode == Defines.OperationMode.Normal)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Serial Port: {1}", GetLevel(level), cfg.SerialPort);
                    sb.AppendLine();
                }
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Powerline frequency: {1} [Hz]", GetLevel(level), cfg.PowerlineFrequency);
                sb.AppendLine();
                // GetUnitName returns the unit with a leading space and brackets, so this line
                // shows an extra space before the bracketed unit.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Pressure unit: {1}", GetLevel(level), GetUnitName(cfg.SelectedPressureUnit));
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Simulation mode: {1}", GetLevel(level), GetUserFriendlyDemoMode(cfg.OperationMode));
                sb.AppendLine();
                if (cfg.OperationMode != Defines.OperationMode.Normal)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Simulation file: {1}", GetLevel(level), cfg.SelectedSimulationFileName);
                    sb.AppendLine();
                }

                // These four lines read OvenConfig directly, so a null oven config throws here and
                // the catch ends the report after the simulation lines.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Firmware version: {1}", GetLevel(level), GetFirmwareValueOrUnknown(cfg.OvenConfig.FirmwareVersion));
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Touch panel version: {1}", GetLevel(level), GetFirmwareValueOrUnknown(cfg.OvenConfig.TouchPanelVersion));
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}A/D card firmware version: {1}", GetLevel(level), GetFirmwareValueOrUnknown(cfg.OvenConfig.ADCardFirmwareVersion));
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Serial number: {1}", GetLevel(level), GetStringValueOrUnknown(cfg.OvenConfig.SerialNumber));
                sb.AppendLine();

                // This blank line separates the instrument header from the first module section.
                sb.AppendLine();
                // Only the oven section receives the debug-mode flag; it controls the cryogenics
                // line.
                sb.Append(GetOvenReport(cfg.OvenConfig, level, cfg.IsDriverRunningInDebugMode));

                // Each installed-module collection may be null and is then skipped; null or unused
                // entries inside a collection are dropped by the section helpers.
                if (cfg.InstalledInletConfigs != null)
                {
                    foreach (TRACE1110Utils.TRACE1110InletConfig item in cfg.InstalledInletConfigs)
                    {
                        sb.Append(GetInletReport(item, level));
                    }
                }

                if (cfg.InstalledDetectorConfigs != null)
                {
                    foreach (TRACE1110Utils.TRACE1110DetectorConfig item in cfg.InstalledDetectorConfigs)
                    {
                        sb.Append(GetDetectorReport(item, level));
                    }
                }

                if (cfg.InstalledAuxTempConfigs != null)
                {
                    foreach (TRACE1110Utils.TRACE1110AuxTemperatureConfig item in cfg.InstalledAuxTempConfigs)
                    {
                        sb.Append(GetAuxTempReport(item, level));
                    }
                }

                if (cfg.InstalledRelayConfigs != null)
                {
                    foreach (ConfigurationHelper.RelayConfig item in cfg.InstalledRelayConfigs)
                    {
                        sb.Append(GetRelayReport(item, level));
                    }
                }

            }
            catch (Exception e)
            {
                // Only the exception message goes to the trace output; the partial report is still
                // returned.
                Trace.WriteLine(e.Message);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Null or empty input is shown as "&lt;Unknown&gt;"; any other text is passed through
        /// unchanged.
        /// </summary>
        private static string GetStringValueOrUnknown(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return "<Unknown>";
            }

            return input;
        }

        /// <summary>
        /// Firmware values are stored as integers in hundredths: "123" becomes "1.23" and "5"
        /// becomes "0.05". Null or empty input gives "&lt;Unknown&gt;", while text that is not an
        /// integer (for example "1.2") leaves the result as an empty string.
        /// </summary>
        private static string GetFirmwareValueOrUnknown( string input )
        {
            string result = string.Empty;

            if( string.IsNullOrEmpty( input ) )
            {
                result = "<Unknown>";
            }
            else
            {
                int intVal;
                // Invariant culture with NumberStyles.Integer accepts an optional sign and
                // surrounding whitespace but no decimal point or group separator.
                if( int.TryParse( input, NumberStyles.Integer, CultureInfo.InvariantCulture, out intVal ) )
                {
                    result = ( (double)intVal / 100.0 ).ToString( "F2", CultureInfo.InvariantCulture );
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the module header, the cryogenics line only when debug mode is on, and the
        /// temperature range.
        /// </summary>
        private static string GetOvenReport(TRACE1110Utils.TRACE1110OvenConfig cfg, int level, bool isDebugModeActive)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));

            if (isDebugModeActive == true)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Cryogenics installed: {1}", GetLevel(level + 1), cfg.HasCryogenics);
                sb.AppendLine();
            }

            // GetPropertyConfig already ends its line, so AppendLine adds a blank separator line;
            // it is still written when the temperature config is null.
            sb.AppendLine(GetPropertyConfig(cfg.TemperatureConfig, "Temperature", level + 1));
            return sb.ToString();
        }

        /// <summary>
        /// Relays get a header and an index line only.
        /// </summary>
        private static string GetRelayReport(ConfigurationHelper.RelayConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            // The index is shown one-based, so an Index of 0 is printed as 1.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Index: {1}", GetLevel(level + 1), cfg.Index + 1);
            sb.AppendLine();
            // The first AppendLine ends the index line and the second one leaves a blank line
            // before the next section.
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Aux heaters list a one-based index, the heater type and the temperature range, followed
        /// by a blank separator line.
        /// </summary>
        private static string GetAuxTempReport(TRACE1110Utils.TRACE1110AuxTemperatureConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Index: {1}", GetLevel(level + 1), cfg.Index + 1);
            sb.AppendLine();

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Heater type: {1}", GetLevel(level + 1), cfg.AuxHeaterType);
            sb.AppendLine();

            sb.Append(GetPropertyConfig(cfg.TemperatureConfig, "Temperature", level + 1));

            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Produces a header such as "Module name: &lt;name&gt; (Inlet)" at the given level. It
        /// returns an empty string for ignored modules, although every caller in this class has
        /// already checked that.
        /// </summary>
        private static string GetModuleReport(ConfigurationHelper.ModuleConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(1024);
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Module name: {1} ({2})", GetLevel(level), cfg.ModuleName, GetModuleType(cfg));
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// The "is" tests run in order and the first match wins, so a config that matches more than
        /// one listed type gets the earliest label; a config that matches none gets "Unknown".
        /// </summary>
        private static string GetModuleType(ConfigurationHelper.ModuleConfig cfg)
        {
            if (cfg is ConfigurationHelper.OvenConfig)
            {
                return "Oven";
            }

            if (cfg is ConfigurationHelper.InletConfig)
            {
                return "Inlet";
            }

            if (cfg is ConfigurationHelper.DetectorConfig)
            {
                return "Detector";
            }

            if (cfg is ConfigurationHelper.AuxTemperatureConfig)
            {
                return "Aux Heater";
            }

            if (cfg is ConfigurationHelper.RelayConfig)
            {
                return "Timed Event";
            }

            return "Unknown";
        }

        /// <summary>
        /// Writes location, inlet type and temperature, then the EPC details when HasEpc is set,
        /// and ends with a blank line.
        /// </summary>
        private static string GetInletReport(TRACE1110Utils.TRACE1110InletConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Location: {1}", GetLevel(level + 1), cfg.Location);
            sb.AppendLine();
            
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Inlet type: {1}", GetLevel(level + 1), cfg.Type);
            sb.AppendLine();
            sb.Append(GetPropertyConfig(cfg.TemperatureConfig, "Temperature", level + 1));

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}EPC Installed: {1}", GetLevel(level + 1), cfg.HasEpc );
            sb.AppendLine();
            if( cfg.HasEpc )
            {
                // Casting through object lets the compiler accept "as" between these otherwise
                // unrelated static types; vcfg is non-null only when the runtime object is a
                // ValveOvenConfig.
                TRACE1110Utils.ValveOvenConfig vcfg = (object)cfg as TRACE1110Utils.ValveOvenConfig;
                if( vcfg != null )
                {
                    // Valve configurations list four aux EPC numbers and their maximum pressure
                    // ranges instead of carrier gas, flow and pressure.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Aux A EPC Number: {1}", GetLevel(level + 1), vcfg.AuxAEPCNumber);
                    sb.AppendLine();
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Aux B EPC Number: {1}", GetLevel(level + 1), vcfg.AuxBEPCNumber);
                    sb.AppendLine();
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Aux C EPC Number: {1}", GetLevel(level + 1), vcfg.AuxCEPCNumber);
                    sb.AppendLine();
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Aux D EPC Number: {1}", GetLevel(level + 1), vcfg.AuxDEPCNumber);
                    sb.AppendLine();
                    sb.Append(GetPropertyConfig(vcfg.AuxAPressureConfig, "Maximum Aux A Pressure", level + 1));
                    sb.Append(GetPropertyConfig(vcfg.AuxBPressureConfig, "Maximum Aux B Pressure", level + 1));
                    sb.Append(GetPropertyConfig(vcfg.AuxCPressureConfig, "Maximum Aux C Pressure", level + 1));
                    sb.Append(GetPropertyConfig(vcfg.AuxDPressureConfig, "Maximum Aux D Pressure", level + 1));
                }
                else
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Carrier gas type: {1}", GetLevel(level + 1), cfg.UsedGasType);
                    sb.AppendLine();
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}EPC Number: {1}", GetLevel(level + 1), cfg.EPCNumber);
                    sb.AppendLine();
                    sb.Append(GetPropertyConfig(cfg.FlowConfig, "Flow", level + 1));
                    sb.Append(GetPropertyConfig(cfg.PressureConfig, "Pressure", level + 1));
                    // The split EPC number and split flow range appear only when a split flow
                    // config exists.
                    if( cfg.SplitFlowConfig != null )
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Split EPC Number: {1}", GetLevel(level + 1), cfg.SplitEPCNumber );
                        sb.AppendLine();
                        sb.Append(GetPropertyConfig(cfg.SplitFlowConfig, "Split Flow", level + 1));
                    }
                }
            }
            // Ends the inlet section with a blank line so that consecutive modules stay visually
            // separate.
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Writes location, detector type, channel and temperature, then one block for each flow
        /// config that exists when HasEpc is set.
        /// </summary>
        private static string GetDetectorReport(TRACE1110Utils.TRACE1110DetectorConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Location: {1}", GetLevel(level + 1), cfg.Location);
            sb.AppendLine();

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Detector type: {1}", GetLevel(level + 1), cfg.Type);
            sb.AppendLine();

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Channel: {1}", GetLevel(level + 1), cfg.ChannelNumber);
            sb.AppendLine();
            sb.Append(GetPropertyConfig(cfg.TemperatureConfig, "Temperature", level + 1));

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}EPC Installed: {1}", GetLevel(level + 1), cfg.HasEpc );
            sb.AppendLine();
            // Each gas block below depends on its own config being non-null, so a detector can
            // show any combination of makeup, H2, utility and air-top flows.
            if( cfg.HasEpc )
            {
                if( cfg.MakeUpFlowConfig != null )
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Makeup gas type: {1}", GetLevel(level + 1), cfg.SelectedMakeUpFlowGasType);
                    sb.AppendLine();
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Makeup EPC Number: {1}", GetLevel(level + 1), cfg.MakeupEPCNumber);
                    sb.AppendLine();
                    sb.Append(GetPropertyConfig(cfg.MakeUpFlowConfig, "Makeup Flow", level + 1));
                }

                if( cfg.FuelFlowConfig != null )
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}H2 EPC Number: {1}", GetLevel(level + 1), cfg.FuelEPCNumber );
                    sb.AppendLine();
                    sb.Append(GetPropertyConfig(cfg.FuelFlowConfig, "H2 Flow", level + 1));
                }
                
                // The utility flow is labeled by detector type: a thermal conductivity detector
                // reports it as Ref flow, a pulsed flame photometric detector as Air Bottom flow,
                // and every other type as Air flow.
                if( cfg.UtilFlowConfig != null )
                {
                    if( cfg.Type == Defines.DetectorType.ThermalConductivityDetector )
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Ref EPC Number: {1}", GetLevel(level + 1), cfg.UtilEPCNumber );
                        sb.AppendLine();
                        sb.Append(GetPropertyConfig(cfg.UtilFlowConfig, "Ref Flow", level + 1));
                    }
                    else if( cfg.Type == Defines.DetectorType.PulsedFlamePhotometricDetector )
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Air Bottom EPC Number: {1}", GetLevel(level + 1), cfg.UtilEPCNumber );
                        sb.AppendLine();
                        sb.Append(GetPropertyConfig(cfg.UtilFlowConfig, "Air Bottom Flow", level + 1));
                    }
                    else
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Air EPC Number: {1}", GetLevel(level + 1), cfg.UtilEPCNumber );
                        sb.AppendLine();
                        sb.Append(GetPropertyConfig(cfg.UtilFlowConfig, "Air Flow", level + 1));
                    }
                }

                if( cfg.AirCellFlowConfig != null )
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Air Top EPC Number: {1}", GetLevel(level + 1), cfg.AirCellEPCNumber );
                    sb.AppendLine();
                    sb.Append(GetPropertyConfig(cfg.AirCellFlowConfig, "Air Top Flow", level + 1));
                }
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Formats one range line "name: lower...upper [unit]" with cfg.Digits decimal places,
        /// ending with a newline; a null config gives an empty string.
        /// </summary>
        private static string GetPropertyConfig(ConfigurationHelper.PropertyConfig cfg, string propertyName, int level)
        {
            if (cfg == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            // The doubled braces survive the first Format as literal placeholders while {0}
            // becomes the digit count: with Digits 1 this yields "{0}{1}: {2:f1}...{3:f1}{4}", so
            // lower 50 and upper 450 print as "50.0...450.0".
            string formatString = string.Format("{{0}}{{1}}: {{2:f{0}}}...{{3:f{0}}}{{4}}", cfg.Digits);
            // The unit comes from the config's user-defined unit and already includes its leading
            // space and brackets.
            sb.AppendFormat(CultureInfo.InvariantCulture, formatString, GetLevel(level), propertyName, cfg.LowerLimit, cfg.UpperLimit, GetUnitName(cfg.UserDefinedUnit));
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Wraps the unit's Latin name as " [name]". Callers rely on the leading space, since
        /// neither their format strings nor GetPropertyConfig's leave a space before the unit.
        /// </summary>
        private static string GetUnitName(UnitConversion.PhysUnitEnum unit)
        {
            return string.Format(" [{0}]", unit.PhysUnitLatin());
        }

        /// <summary>
        /// The label here is "Simulation mode", so Normal reads "Off", Simulation reads "On",
        /// Recording has its own text, and any other value falls through to "Unknown".
        /// </summary>
        private static string GetUserFriendlyDemoMode(Defines.OperationMode mode)
        {
            switch (mode)
            {
                case Defines.OperationMode.Normal:
                    return "Off";
                case Defines.OperationMode.Simulation:
                    return "On";
                case Defines.OperationMode.Recording:
                    return "Record Data for Simulation";
            }

            return "Unknown";
        }
    }
}
