/*
 * Reads the hardware configuration of the gas chromatograph over an ICommunicationLayer into a
 * TRACE1110Config, and writes the pressure unit and inlet carrier gas settings back to it.
 * GetGcConfiguration runs the readers in a fixed order: oven, inlets, detectors, EPC modules, aux
 * heaters, channels. The inlet and detector readers reset every EPC number and gas type, and the
 * EPC reader then fills them in again, so that order has to stay. The readers take over module
 * objects or clone templates from the last applied configuration. Each reader returns an error
 * key, and the first non-empty one is reported. Two helpers list demo files and serial ports and
 * report success through an out flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using Mivotor.Torrerix.Symbols;
using GcUtils;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using Brimerel.TRACE1110.Communication;
using Brimerel.TRACE1110.Driver;
using TRACE1110Utils;

namespace Brimerel.TRACE1110.Utils
{
    /// <summary>
    /// Reads the configuration from the GC and sends configuration settings to it.
    /// </summary>
    [Localizable(false)]
    internal static class DriverSendReceiveHelper
    {
        /// <summary>
        /// Upper bounds for the per-module loops below, which walk array slots 0 to N-1 and address
        /// the device with numbers 1 to N. The installed-config arrays in TRACE1110Config are
        /// indexed directly with these ranges, so each array must hold at least this many entries.
        /// </summary>
        internal const int MaxNumberOfInlets = 4;
        internal const int MaxNumberOfDetectors = 4;
        internal const int MaxNumberOfEpcModules = 10;
        internal const int MaxNumberOfAuxTempModules = 2;
        internal const int MaxNumberOfChannels = 3;

        /// <summary>
        /// Gets all the module configurations and inserts it into the given GcConfig.
        /// NOTE: Calling this while the connection is in Read mode will take the device out of read mode!
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <param name="existingConfig">The last applied GcConfig. Primarily used to get the supported inlet/detector
        /// configs and provide the supported configuration for a detector that has a type installed that can not
        /// be queried from the device (for example in case the controller card of the installed detector is missing).</param>
        /// <returns>
        /// FirstError
        /// </returns>
        internal static string GetGcConfiguration(ICommunicationLayer communicationLayer, TRACE1110Config newConfig, TRACE1110Config existingConfig)
        {
            // With any argument null, nothing is read and newConfig is left unchanged.
            if (communicationLayer == null || newConfig == null || existingConfig == null)
            {
                return string.Empty;
            }

            // The oven reader also sets the pressure unit and firmware versions, and its error
            // takes precedence over every later phase.
            string returnVal = GetOvenConfiguration(communicationLayer, newConfig);
            // The inlet reader is called even if the oven phase failed, so a partial read still
            // fills as much of newConfig as the device answers.
            string error = GetInletConfigurations(communicationLayer, newConfig, existingConfig);

            // Errors are kept first-wins across phases. If the oven phase returned
            // "ErrorGettingOvenTemp" and the inlets returned "ErrorGettingInlets", the caller gets
            // "ErrorGettingOvenTemp". Within a single phase, though, a later failure overwrites an
            // earlier one.
            if (string.IsNullOrEmpty(returnVal))
            {
                returnVal = error;
            }

            // Detectors must be read after inlets and before EPCs. This reader resets the detector
            // EPC numbers and gas types, which GetEpcConfigurations then fills in.
            error = GetDetectorConfigurations(communicationLayer, newConfig, existingConfig);
            if (string.IsNullOrEmpty(returnVal))
            {
                returnVal = error;
            }

            // The EPC phase runs after both module readers because it writes EPC numbers and gas
            // types into the inlet and detector slots they have just rebuilt. If it ran earlier,
            // those values would be wiped by the resets.
            error = GetEpcConfigurations(communicationLayer, newConfig);
            if (string.IsNullOrEmpty(returnVal))
            {
                returnVal = error;
            }

            // Aux heaters and channels do not depend on the EPC results, but they keep the same
            // first-error rule.
            error = GetAuxTemperatureConfigurations(communicationLayer, newConfig, existingConfig);
            if (string.IsNullOrEmpty(returnVal))
            {
                returnVal = error;
            }

            error = GetChannelConfigurations(communicationLayer, newConfig);
            if (string.IsNullOrEmpty(returnVal))
            {
                returnVal = error;
            }

            return returnVal;
        }

        /// <summary>
        /// Gets the demo file names.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="success">if set to <c>true</c> [success].</param>
        /// <returns>
        /// List containing the names of the demo files.
        /// </returns>
        internal static List<string> GetDemoFileNames(TRACE1110Driver driver, out bool success)
        {
            // success stays false unless the directory listing itself completes, so callers can
            // tell "no demo files" apart from "could not look".
            success = false;

            try
            {
                // Demo files are looked up beside the assembly holding this code, not in the
                // process working directory.
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                if (executingAssembly != null && !string.IsNullOrEmpty(executingAssembly.Location))
                {
                    string directory = Path.GetDirectoryName(executingAssembly.Location);
                    // When no directory can be derived from the location, an empty list is
                    // returned and success remains false.
                    if (string.IsNullOrEmpty(directory))
                    {
                        return new List<string>();
                    }

                    DirectoryInfo dirInfo = new DirectoryInfo(directory);
                    // Only the top level of the directory is searched for files with the .demo
                    // extension.
                    FileInfo[] fileInfos = dirInfo.GetFiles("*.demo", SearchOption.TopDirectoryOnly);
                    // success is set before the emptiness check, so a readable directory with no
                    // demo files gives success true and an empty list.
                    success = true;
                    if (fileInfos != null && fileInfos.Length > 0)
                    {
                        List<string> demoList = new List<string>();
                        foreach (FileInfo file in fileInfos)
                        {
                            // Only the bare name is returned, for example "Sample.demo" becomes
                            // "Sample".
                            demoList.Add(Path.GetFileNameWithoutExtension(file.Name));
                        }

                        return demoList;
                    }
                }
            }
            catch (Exception connDemoEx)
            {
                // Failures are audited through the driver's DDK when a driver is given, otherwise
                // written to the trace listeners. In both cases an empty list is returned with
                // success false.
                if (driver != null)
                {
                    driver.DDK.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception in GetDemoFileNames: {0}{1}{2}", connDemoEx.Message, Environment.NewLine, connDemoEx.StackTrace));
                }
                else
                {
                    Trace.WriteLine("XmlHelper: Exception in GetPathOfXmlFromDriverDirectory. Msg: " + connDemoEx.Message + Environment.NewLine + connDemoEx.StackTrace);
                }

                success = false;
            }

            return new List<string>();
        }

        /// <summary>
        /// Gets the COM ports.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="success">if set to <c>true</c> [success].</param>
        /// <returns>List containing COM port names</returns>
        internal static List<string> GetComPorts(TRACE1110Driver driver, out bool success)
        {
            success = false;
            try
            {
                // SerialPort.GetPortNames returns the port names known to the system, for example
                // "COM1". The names are copied into a new list, which may be empty when no ports
                // exist.
                List<string> result = new List<string>(SerialPort.GetPortNames());
                success = true;
                return result;
            }
            catch (Exception connPortEx)
            {
                // As in GetDemoFileNames, the driver's audit log is preferred and the trace output
                // is the fallback.
                if (driver != null)
                {
                    driver.DDK.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception in GetComPorts: {0}{1}{2}", connPortEx.Message, Environment.NewLine, connPortEx.StackTrace));
                }
                else
                {
                    Trace.WriteLine("XmlHelper: Exception in GetPathOfXmlFromDriverDirectory. Msg: " + connPortEx.Message + Environment.NewLine + connPortEx.StackTrace);
                }

                success = false;
            }

            return new List<string>();
        }

        /// <summary>
        /// Sends the configuration to the GC.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="config">The config.</param>
        /// <returns>
        /// Error string(s.
        /// </returns>
        internal static string SendConfigurationToGc(ICommunicationLayer communicationLayer, TRACE1110Config config)
        {
            // Unlike the readers, a null argument here is reported as a set-configuration failure
            // rather than an empty string.
            if (communicationLayer == null || config == null)
            {
                return DriverConstants.ErrorSetConfigurationFailed;
            }

            Dictionary<string, double> inputs = new Dictionary<string, double>();
            Dictionary<string, double> returnVal;
            string error = string.Empty;
            // The pressure unit is sent as the integer value of the selected enum, under the Unit
            // input name.
            inputs[DriverConstants.Unit] = (int)config.SelectedPressureUnit;
            if (!communicationLayer.SendCommand(DriverConstants.SetPressUnitCmd, inputs, out returnVal))
            {
                error = DriverConstants.ErrorSettingPressure;
            }

            // The inlet settings are sent even when setting the pressure unit failed. The pressure
            // error is then kept in preference to any inlet error.
            string error1 = SendInletConfiguration(communicationLayer, config);
            if (string.IsNullOrEmpty(error))
            {
                error = error1;
            }

            return error;
        }

        /// <summary>
        /// Gets the oven configuration.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <returns>error</returns>
        private static string GetOvenConfiguration(ICommunicationLayer communicationLayer, TRACE1110Config newConfig)
        {
            string error = string.Empty;
            if (communicationLayer != null && newConfig != null)
            {
                // This single empty inputs dictionary is passed to every query below, since none
                // of the oven-level commands take an argument.
                Dictionary<string, double> inputs = new Dictionary<string, double>();
                Dictionary<string, double> returnVal;
                double result;
                // GetParameterValue sends the named command and extracts one named output as a
                // double, returning false on failure.
                if (communicationLayer.GetParameterValue("GETPRESSUNIT", "Unit", inputs, out result))
                {
                    // The device value is cast straight to the unit enum, so its numbering must
                    // match the device codes.
                    newConfig.SelectedPressureUnit = (CmHelpers.UnitConversion.PhysUnitEnum)result;
                }
                else
                {
                    // Each failed query overwrites error, so when several oven queries fail, the
                    // last failing one is the error reported.
                    error = "ErrorGettingPressure";
                }

                if (communicationLayer.GetParameterValue("GETOVENCONFIGMAXTEMP", "Temperature", inputs, out result))
                {
                    // The device maximum becomes the range label limit. The configured upper limit
                    // is then clamped to it: with a device maximum of 450 and a stored limit of
                    // 500, the limit becomes 450, while a stored limit of 350 is kept.
                    newConfig.OvenConfig.TemperatureConfig.RangeLabelUpperLimit = result;
                    if (newConfig.OvenConfig.TemperatureConfig.UpperLimit > newConfig.OvenConfig.TemperatureConfig.RangeLabelUpperLimit)
                    {
                        newConfig.OvenConfig.TemperatureConfig.UpperLimit = newConfig.OvenConfig.TemperatureConfig.RangeLabelUpperLimit;
                    }
                }
                else
                {
                    error = "ErrorGettingOvenTemp";
                }

                if (communicationLayer.GetParameterValue("GETOVENCRYOCONFIGMAXTEMP", "Temperature", inputs, out result))
                {
                    // The cryo threshold limit is taken directly from the device without any
                    // clamping.
                    newConfig.OvenConfig.CryoThresholdConfig.UpperLimit = result;
                }
                else
                {
                    error = "ErrorGettingCryoTemp";
                }

                // The version command returns two outputs, so the response is fetched once with
                // SendCommand and each value is read from it with GetOutputValue.
                if (communicationLayer.SendCommand("GETGCVERSION", inputs, out returnVal))
                {
                    communicationLayer.GetOutputValue("GETGCVERSION", returnVal, "MainControllerVersion", out result);
                    // The version is truncated to an integer and formatted culture-independently,
                    // so a reply of 12.0 is stored as "12".
                    newConfig.OvenConfig.FirmwareVersion = ((int)result).ToString(CultureInfo.InvariantCulture);
                    communicationLayer.GetOutputValue("GETGCVERSION", returnVal, "DisplayControllerVersion", out result);
                    newConfig.OvenConfig.TouchPanelVersion = ((int)result).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    error = "ErrorGettingGCVersion";
                }

                if (communicationLayer.GetParameterValue("GET AD FIRMWARE VERSION", "Version", inputs, out result))
                {
                    // The A/D card firmware version is stored the same way as the controller
                    // versions, as an invariant-culture integer string.
                    newConfig.OvenConfig.ADCardFirmwareVersion = ((int)result).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    error = "ErrorGettingADCardVersion";
                }
            }

            return error;
        }

        /// <summary>
        /// Gets the inlet configurations.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <param name="existingConfig">The existing configuration.</param>
        /// <returns>error</returns>
        private static string GetInletConfigurations(ICommunicationLayer communicationLayer, TRACE1110Config newConfig, TRACE1110Config existingConfig)
        {
            string error = string.Empty;
            if (communicationLayer == null || newConfig == null)
            {
                return error;
            }

            // index addresses the 0-based config arrays and module is the 1-based injector number
            // the device expects. For example, slot 0 is queried as InjectorNo 1.
            for (int index = 0, module = 1; index < MaxNumberOfInlets; ++index, ++module)
            {
                Dictionary<string, double> returnVal;
                Dictionary<string, double> inputs = new Dictionary<string, double>();
                inputs["InjectorNo"] = module;
                double result;
                // The response is kept in returnVal because both the injector type and the HasEpc
                // flag are read from this one reply.
                if (communicationLayer.SendCommand("GETINJTYP", inputs, out returnVal))
                {
                    if (!communicationLayer.GetOutputValue("GETINJTYP", returnVal, "InjectorType", out result))
                    {
                        error = "ErrorGettingInlets";
                        // If the type output is missing, the rest of this slot is skipped,
                        // including the IsUsed update and the temperature query, and the slot
                        // keeps whatever newConfig held before.
                        continue;
                    }

                    // When the reported type matches the last applied configuration, that slot's
                    // configuration is taken over as it stands, so user settings for the module
                    // survive a re-read.
                    if ((InletType)result == existingConfig.InstalledInletConfigs[index].Type)
                    {
                        newConfig.InstalledInletConfigs[index] = existingConfig.InstalledInletConfigs[index];
                    }
                    else
                    {
                        // For a changed type, a default object of the matching class is created
                        // first. This is the fallback when no supported template of that type
                        // exists.
                        switch ((InletType)result)
                        {
                            case InletType.TraceInletNoSupported:
                                newConfig.InstalledInletConfigs[index] = new NoInletConfig();
                                break;
                            case InletType.TraceInletPTVSupported:
                                newConfig.InstalledInletConfigs[index] = new PTVConfig();
                                break;
                            case InletType.TraceInletCapillarySupported:
                                newConfig.InstalledInletConfigs[index] = new CapillaryConfig();
                                break;
                            case InletType.TraceValveOvenSupported:
                                newConfig.InstalledInletConfigs[index] = new ValveOvenConfig();
                                break;
                            case InletType.TracePackedSupported:
                                newConfig.InstalledInletConfigs[index] = new PackedConfig();
                                break;
                        }

                        // Type is set before the template search so the comparison below uses the
                        // type the device reported.
                        newConfig.InstalledInletConfigs[index].Type = (InletType)result;
                        // If a supported template of the same type exists, a clone of it replaces
                        // the default object. When several templates share the type, the last one
                        // in the list wins.
                        foreach (TRACE1110InletConfig inletConfig in existingConfig.SupportedInletConfigs)
                        {
                            if (inletConfig.Type == newConfig.InstalledInletConfigs[index].Type)
                            {
                                switch ((InletType)result)
                                {
                                    case InletType.TraceInletNoSupported:
                                        newConfig.InstalledInletConfigs[index] = (NoInletConfig)inletConfig.Clone();
                                        break;
                                    case InletType.TraceInletPTVSupported:
                                        newConfig.InstalledInletConfigs[index] = (PTVConfig)inletConfig.Clone();
                                        break;
                                    case InletType.TraceInletCapillarySupported:
                                        newConfig.InstalledInletConfigs[index] = (CapillaryConfig)inletConfig.Clone();
                                        break;
                                    case InletType.TraceValveOvenSupported:
                                        newConfig.InstalledInletConfigs[index] = (ValveOvenConfig)inletConfig.Clone();
                                        break;
                                    case InletType.TracePackedSupported:
                                        newConfig.InstalledInletConfigs[index] = (PackedConfig)inletConfig.Clone();
                                        break;
                                }
                            }
                        }

                        // we take this over from existing config, since we have this.
                        newConfig.InstalledInletConfigs[index].ModuleName = existingConfig.InstalledInletConfigs[index].ModuleName;
                    }

                    // we could use the actual device pos. But better not risk connectivity changes
                    // with older/newer firmwares.
                    newConfig.InstalledInletConfigs[index].Location = (Location)Enum.Parse(typeof(Location), "Position" + module);
                    if (communicationLayer.GetOutputValue("GETINJTYP", returnVal, "HasEpc", out result))
                    {
                        // HasEpc is true only when the device reports the EpcState.Real value. Any
                        // other state counts as no EPC.
                        newConfig.InstalledInletConfigs[index].HasEpc = result.Equals((double)EpcState.Real);
                    }
                    else
                    {
                        error = "ErrorGettingInlets";
                    }

                    // We reset the EPC numbers in case no epc is installed, since we do not get any infor from the device about it
                    // in that case. For none-EPC modules, it is ok to reset, since nothing will get sent via serial port then.
                    newConfig.InstalledInletConfigs[index].EPCNumber = EPCNumber.EPCNotInstalled;
                    newConfig.InstalledInletConfigs[index].SplitEPCNumber = EPCNumber.EPCNotInstalled;
                    newConfig.InstalledInletConfigs[index].UsedGasType = GasType.Unknown;
                    // Only valve oven inlets carry the four auxiliary EPC numbers, so they are
                    // cleared only when the slot holds that class.
                    ValveOvenConfig valveOvenConfig = newConfig.InstalledInletConfigs[index] as ValveOvenConfig;
                    if (valveOvenConfig != null)
                    {
                        valveOvenConfig.AuxAEPCNumber = EPCNumber.EPCNotInstalled;
                        valveOvenConfig.AuxBEPCNumber = EPCNumber.EPCNotInstalled;
                        valveOvenConfig.AuxCEPCNumber = EPCNumber.EPCNotInstalled;
                        valveOvenConfig.AuxDEPCNumber = EPCNumber.EPCNotInstalled;
                    }
                }
                else
                {
                    error = "ErrorGettingInlets";
                }

                // IsUsed is derived from the slot's type even when the type query failed. In that
                // case it reflects the slot's previous content.
                newConfig.InstalledInletConfigs[index].IsUsed = newConfig.InstalledInletConfigs[index].Type != InletType.TraceInletNoSupported;
                if (newConfig.InstalledInletConfigs[index].Type != InletType.TraceInletNoSupported)
                {
                    // get the inlet config max temp.
                    inputs.Clear();
                    inputs["InjectorNo"] = module;
                    // Like the oven, the inlet's configured upper temperature is clamped down to
                    // the device maximum. A failed query leaves both limits as they were.
                    if (communicationLayer.GetParameterValue("GETINJCONFIGMAXTEMP", "Temperature", inputs, out result))
                    {
                        newConfig.InstalledInletConfigs[index].TemperatureConfig.RangeLabelUpperLimit = result;
                        if (newConfig.InstalledInletConfigs[index].TemperatureConfig.UpperLimit > newConfig.InstalledInletConfigs[index].TemperatureConfig.RangeLabelUpperLimit)
                        {
                            newConfig.InstalledInletConfigs[index].TemperatureConfig.UpperLimit = newConfig.InstalledInletConfigs[index].TemperatureConfig.RangeLabelUpperLimit;
                        }
                    }
                    else
                    {
                        error = "ErrorGettingInlets";
                    }

                    // gas type must not be of type PK_CARR_GAS_TYPE.
                    newConfig.InstalledInletConfigs[index].UsedGasType = GasType.Unknown;
                }
            }

            return error;
        }

        /// <summary>
        /// Gets the detector configurations.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <param name="existingConfig">The existing configuration.</param>
        /// <returns>
        /// error
        /// </returns>
        private static string GetDetectorConfigurations(ICommunicationLayer communicationLayer, TRACE1110Config newConfig, TRACE1110Config existingConfig)
        {
            string error = string.Empty;

            // A detector is not one module but consists of 1-3 modules plus an optional air cell.
            // DET_TYP tells us which combination (there are about 10 modules to choose from, not all combinations possible)
            // is in database order, but we must build the structure at the correct module index.
            // Some modules are software emulations, and do not have an EPC installed, but they still count for the maximum used epcs.
            // Thus they would also have a EPCno, but we have to make sure that it does not get assigned.
            if (communicationLayer == null || newConfig == null || existingConfig == null)
            {
                return error;
            }

            // As for inlets, the 0-based index addresses the config arrays and the 1-based module
            // is sent as DetectorNo.
            for (int index = 0, module = 1; index < MaxNumberOfDetectors; ++index, ++module)
            {
                Dictionary<string, double> inputs = new Dictionary<string, double>();
                Dictionary<string, double> returnVal;
                inputs["DetectorNo"] = module;
                if (communicationLayer.SendCommand("GETDETTYP", inputs, out returnVal))
                {
                    double result;
                    if (!communicationLayer.GetOutputValue("GETDETTYP", returnVal, "DetectorType", out result))
                    {
                        // The error is recorded and this detector slot is left as it was. The loop
                        // continues with the next detector.
                        error = "ErrorGettingDets";
                        // all modules go into error state; further controlling does not make sense!
                        continue;
                    }

                    // A detector whose type matches the last applied configuration is taken over
                    // from it, even if that type has no supported template.
                    if ((DetectorType)result == existingConfig.InstalledDetectorConfigs[index].Type)
                    {
                        // even if this does not equal to our supported configs, we must take it over, since it might not
                        // be supported by the device, but we must define it as installed, since it's driver dlls still
                        // have to be loadable.
                        newConfig.InstalledDetectorConfigs[index] = existingConfig.InstalledDetectorConfigs[index];
                        // The null check guards the taken-over entry, because the existing
                        // configuration's slot may hold no object.
                        if (newConfig.InstalledDetectorConfigs[index] != null)
                        {
                            // The channel assignment of a taken-over detector is reset to the
                            // external channel.
                            newConfig.InstalledDetectorConfigs[index].ChannelNumber = ChannelNumber.ExternalChannel;
                        }
                    }
                    else
                    {
                        // For a changed detector type, a default object of the matching class is
                        // created, and a clone of a supported template of that type replaces it if
                        // one exists.
                        switch ((DetectorType)result)
                        {
                            case DetectorType.TraceDetectorNoSupported:
                                newConfig.InstalledDetectorConfigs[index] = new NoDetectorConfig();
                                break;
                            case DetectorType.TraceDetectorFIDSupported:
                                newConfig.InstalledDetectorConfigs[index] = new FIDConfig();
                                break;
                            case DetectorType.TraceDetectorTCDSupported:
                                newConfig.InstalledDetectorConfigs[index] = new TCDConfig();
                                break;
                            case DetectorType.TraceDetectorECDSupported:
                                newConfig.InstalledDetectorConfigs[index] = new ECDConfig();
                                break;
                            case DetectorType.TraceDetectorNPDSupported:
                                newConfig.InstalledDetectorConfigs[index] = new NPDConfig();
                                break;
                            case DetectorType.TraceDetectorFPDSupported:
                                newConfig.InstalledDetectorConfigs[index] = new FPDConfig();
                                break;
                            case DetectorType.TraceDetectorDIDSupported:
                                newConfig.InstalledDetectorConfigs[index] = new DIDConfig();
                                break;
                            case DetectorType.TraceDetectorPIDSupported:
                                newConfig.InstalledDetectorConfigs[index] = new PIDConfig();
                                break;
                            case DetectorType.TraceDetectorMSSupported:
                                newConfig.InstalledDetectorConfigs[index] = new MSConfig();
                                break;
                            case DetectorType.TraceDetectorMethaniserSupported:
                                newConfig.InstalledDetectorConfigs[index] = new MethzerConfig();
                                break;
                        }

                        // Type is assigned before the template lookup so the comparison uses the
                        // reported type. If several templates match, the last one wins.
                        newConfig.InstalledDetectorConfigs[index].Type = (DetectorType)result;
                        foreach (TRACE1110DetectorConfig detectorConfig in existingConfig.SupportedDetectorConfigs)
                        {
                            if (detectorConfig.Type == newConfig.InstalledDetectorConfigs[index].Type)
                            {
                                switch ((DetectorType)result)
                                {
                                    case DetectorType.TraceDetectorNoSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (NoDetectorConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorFIDSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (FIDConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorTCDSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (TCDConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorECDSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (ECDConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorNPDSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (NPDConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorFPDSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (FPDConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorDIDSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (DIDConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorPIDSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (PIDConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorMSSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (MSConfig)detectorConfig.Clone();
                                        break;
                                    case DetectorType.TraceDetectorMethaniserSupported:
                                        newConfig.InstalledDetectorConfigs[index] = (MethzerConfig)detectorConfig.Clone();
                                        break;
                                }
                            }
                        }

                        // we take this over from existing config, since we have this.
                        newConfig.InstalledDetectorConfigs[index].ModuleName = existingConfig.InstalledDetectorConfigs[index].ModuleName;
                    }

                    // we could use the actual device pos. But better not risk connectivity changes
                    // with older/newer firmwares.
                    newConfig.InstalledDetectorConfigs[index].Location = (Location)Enum.Parse(typeof(Location), "Position" + module);
                    // HasEpc is read from the same GETDETTYP reply as the detector type.
                    if (communicationLayer.GetOutputValue("GETDETTYP", returnVal, "HasEpc", out result))
                    {
                        newConfig.InstalledDetectorConfigs[index].HasEpc = result.Equals((double)EpcState.Real);
                    }
                    else
                    {
                        error = "ErrorGettingDets";
                    }

                    // We reset the EPC numbers in case no epc is installed, since we do not get any infor from the device about it
                    // in that case. For none-EPC modules, it is ok to reset, since nothing will get sent via serial port then.
                    newConfig.InstalledDetectorConfigs[index].MakeupEPCNumber = EPCNumber.EPCNotInstalled;
                    newConfig.InstalledDetectorConfigs[index].FuelEPCNumber = EPCNumber.EPCNotInstalled;
                    newConfig.InstalledDetectorConfigs[index].UtilEPCNumber = EPCNumber.EPCNotInstalled;
                    newConfig.InstalledDetectorConfigs[index].AirCellEPCNumber = EPCNumber.EPCNotInstalled;
                    newConfig.InstalledDetectorConfigs[index].SelectedAirCellFlowGasType = GasType.Unknown;
                    newConfig.InstalledDetectorConfigs[index].SelectedFuelFlowGasType = GasType.Unknown;
                    newConfig.InstalledDetectorConfigs[index].SelectedMakeUpFlowGasType = GasType.Unknown;
                    newConfig.InstalledDetectorConfigs[index].SelectedUtilFlowGasType = GasType.Unknown;
                    // IsUsed is true for any type except the no-detector type.
                    newConfig.InstalledDetectorConfigs[index].IsUsed = newConfig.InstalledDetectorConfigs[index].Type != DetectorType.TraceDetectorNoSupported;
                    // The max temperature is not queried for custom detectors or empty slots.
                    // Their temperature limits stay as taken over or created.
                    if (newConfig.InstalledDetectorConfigs[index].Type != DetectorType.TraceDetectorCustom && newConfig.InstalledDetectorConfigs[index].Type != DetectorType.TraceDetectorNoSupported)
                    {
                        // get the detector config max temp.
                        inputs.Clear();
                        inputs["DetectorNo"] = module;
                        // The detector's configured upper temperature is clamped down to the
                        // reported maximum, as for oven and inlets.
                        if (communicationLayer.GetParameterValue("GETDETCONFIGMAXTEMP", "Temperature", inputs, out result))
                        {
                            newConfig.InstalledDetectorConfigs[index].TemperatureConfig.RangeLabelUpperLimit = result;
                            if (newConfig.InstalledDetectorConfigs[index].TemperatureConfig.UpperLimit > newConfig.InstalledDetectorConfigs[index].TemperatureConfig.RangeLabelUpperLimit)
                            {
                                newConfig.InstalledDetectorConfigs[index].TemperatureConfig.UpperLimit = newConfig.InstalledDetectorConfigs[index].TemperatureConfig.RangeLabelUpperLimit;
                            }
                        }
                        else
                        {
                            error = "ErrorGettingDets";
                        }
                    }
                }
                else
                {
                    // A failed type query leaves the whole slot untouched and only records the
                    // error.
                    error = "ErrorGettingDets";
                }
            }

            return error;
        }

        /// <summary>
        /// Gets the epc configurations.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <returns>error</returns>
        private static string GetEpcConfigurations(ICommunicationLayer communicationLayer, TRACE1110Config newConfig)
        {
            string error = string.Empty;
            if (communicationLayer == null || newConfig == null)
            {
                return error;
            }

            // The device is asked about each EPC module number from 1 to 10 to find out which
            // inlet or detector it belongs to and in what role. The 0-based index is not used
            // inside the loop.
            for (int index = 0, module = 1; index < MaxNumberOfEpcModules; ++index, ++module)
            {
                Dictionary<string, double> returnVal, param;
                param = new Dictionary<string, double>();
                param[DriverConstants.EpcNo] = module;
                if (communicationLayer.SendCommand(DriverConstants.GetEpcCmd, param, out returnVal))
                {
                    double result;
                    // The reply tells whether the EPC feeds an inlet or a detector. Any value
                    // other than the inlet code is handled as a detector.
                    communicationLayer.GetOutputValue(DriverConstants.GetEpcCmd, returnVal, DriverConstants.InjectorOrDetector, out result);
                    bool isInlet = result.Equals((double)EpcMaps.Inlet);
                    communicationLayer.GetOutputValue(DriverConstants.GetEpcCmd, returnVal, DriverConstants.InjDetNo, out result);
                    // InjDetNo is the 1-based slot number of the owning module, so index1 - 1
                    // addresses the config array. For example, EPC 3 reporting inlet 2 as its
                    // injector split EPC sets InstalledInletConfigs[1].EPCNumber to EPC3.
                    int index1 = (int)result;
                    if (isInlet)
                    {
                        communicationLayer.GetOutputValue(DriverConstants.GetEpcCmd, returnVal, DriverConstants.EpcType, out result);
                        if (result.Equals((double)EpcMaps.InjectorSplit))
                        {
                            // The EPC enum member is looked up by name from the module number, for
                            // example "EPC3". Enum.Parse throws if no such member exists.
                            EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                            newConfig.InstalledInletConfigs[index1 - 1].EPCNumber = epc;
                        }
                        else if (result.Equals((double)EpcMaps.InletSplit))
                        {
                            EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                            newConfig.InstalledInletConfigs[index1 - 1].SplitEPCNumber = epc;
                        }
                        else if (result.Equals((double)EpcMaps.AuxA))
                        {
                            // Aux EPC roles are stored only when the owning inlet is a valve oven
                            // configuration. For any other inlet class they are ignored.
                            if (newConfig.InstalledInletConfigs[index1 - 1] is ValveOvenConfig config)
                            {
                                EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                                config.AuxAEPCNumber = epc;
                            }
                        }
                        else if (result.Equals((double)EpcMaps.AuxB))
                        {
                            if (newConfig.InstalledInletConfigs[index1 - 1] is ValveOvenConfig config)
                            {
                                EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                                config.AuxBEPCNumber = epc;
                            }
                        }
                        else if (result.Equals((double)EpcMaps.AuxC))
                        {
                            if (newConfig.InstalledInletConfigs[index1 - 1] is ValveOvenConfig config)
                            {
                                EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                                config.AuxCEPCNumber = epc;
                            }
                        }
                        else if (result.Equals((double)EpcMaps.AuxD))
                        {
                            if (newConfig.InstalledInletConfigs[index1 - 1] is ValveOvenConfig config)
                            {
                                EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                                config.AuxDEPCNumber = epc;
                            }
                        }

                        // The carrier gas is read once per EPC module mapped to this inlet. If
                        // both a main and a split EPC belong to the same inlet, it is queried
                        // twice and the later answer is stored.
                        if ((index1 > 0) && newConfig.InstalledInletConfigs[index1 - 1].HasEpc)
                        {
                            // Packed inlets are asked for their carrier gas by injector number,
                            // while other inlets are asked by EPC number.
                            if (newConfig.InstalledInletConfigs[index1 - 1].Type == InletType.TracePackedSupported)
                            {
                                param.Clear();
                                param[DriverConstants.InjectorNo] = index1;
                                if (communicationLayer.GetParameterValue(DriverConstants.InjPkCarrGasCmd, DriverConstants.GasType, param, out result))
                                {
                                    newConfig.InstalledInletConfigs[index1 - 1].UsedGasType = (GasType)result;
                                }
                                else
                                {
                                    error = DriverConstants.ErrorGettingInlets;
                                }
                            }
                            else
                            {
                                param.Clear();
                                // This sends the EPC number stored at this point, which depends on
                                // which of this inlet's EPC modules have already been handled in
                                // the loop.
                                param[DriverConstants.EpcNo] = (int)newConfig.InstalledInletConfigs[index1 - 1].EPCNumber;
                                if (communicationLayer.GetParameterValue(DriverConstants.InjCarrCmd, DriverConstants.GasType, param, out result))
                                {
                                    newConfig.InstalledInletConfigs[index1 - 1].UsedGasType = (GasType)result;
                                }
                                else
                                {
                                    error = DriverConstants.ErrorGettingInlets;
                                }
                            }
                        }
                    }
                    else
                    {
                        // For detector EPCs the role checks are separate ifs. Since a reply
                        // carries one type value, at most one of them applies.
                        communicationLayer.GetOutputValue(DriverConstants.GetEpcCmd, returnVal, DriverConstants.EpcType, out result);
                        if (result.Equals((double)EpcMaps.FuelFlow))
                        {
                            EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                            newConfig.InstalledDetectorConfigs[index1 - 1].FuelEPCNumber = epc;
                        }

                        if (result.Equals((double)EpcMaps.UtilityFlow))
                        {
                            EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                            newConfig.InstalledDetectorConfigs[index1 - 1].UtilEPCNumber = epc;
                            double gasType;
                            // The utility and makeup gas types come from the same GETEPC reply, so
                            // no extra query is needed.
                            communicationLayer.GetOutputValue(DriverConstants.GetEpcCmd, returnVal, DriverConstants.GasType, out gasType);
                            newConfig.InstalledDetectorConfigs[index1 - 1].SelectedUtilFlowGasType = (GasType)gasType;
                        }

                        if (result.Equals((double)EpcMaps.MakeupFlow))
                        {
                            EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                            newConfig.InstalledDetectorConfigs[index1 - 1].MakeupEPCNumber = epc;
                            double gasType;
                            communicationLayer.GetOutputValue(DriverConstants.GetEpcCmd, returnVal, DriverConstants.GasType, out gasType);
                            newConfig.InstalledDetectorConfigs[index1 - 1].SelectedMakeUpFlowGasType = (GasType)gasType;
                        }

                        // The air cell role records only the EPC number. Its gas type keeps the
                        // Unknown value set by the detector reader.
                        if (result.Equals((double)EpcMaps.AirFlow))
                        {
                            EPCNumber epc = (EPCNumber)Enum.Parse(typeof(EPCNumber), "EPC" + module);
                            newConfig.InstalledDetectorConfigs[index1 - 1].AirCellEPCNumber = epc;
                        }
                    }
                }
                else
                {
                    // A failed EPC query only records the error. The mapping of other EPCs still
                    // proceeds.
                    error = DriverConstants.ErrorGettingEPCs;
                }
            }

            return error;
        }

        /// <summary>
        /// Gets the aux temperature configurations.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <param name="existingConfig">The existing configuration.</param>
        /// <returns>error</returns>
        private static string GetAuxTemperatureConfigurations(ICommunicationLayer communicationLayer, TRACE1110Config newConfig, TRACE1110Config existingConfig)
        {
            string error = string.Empty;
            if (communicationLayer == null || newConfig == null || existingConfig == null)
            {
                return error;
            }

            // index is the 0-based slot and auxNo the 1-based heater number sent to the device.
            for (int index = 0, auxNo = 1; index < MaxNumberOfAuxTempModules; ++index, ++auxNo)
            {
                Dictionary<string, double> inputs = new Dictionary<string, double>();
                // The slot is filled with a default object if it is empty, so the heater type can
                // be written before any template is chosen.
                if (newConfig.InstalledAuxTempConfigs[index] == null)
                {
                    newConfig.InstalledAuxTempConfigs[index] = new TRACE1110AuxTemperatureConfig();
                }

                inputs["AuxNo"] = auxNo;
                double result;
                if (communicationLayer.GetParameterValue("GETCONFIGAUXTYPE", "Type", inputs, out result))
                {
                    newConfig.InstalledAuxTempConfigs[index].AuxHeaterType = (AuxHeater)result;
                }
                else
                {
                    error = "ErrorGettingAuxTemps";
                    // If the heater type cannot be read, this slot is skipped entirely and keeps
                    // the object prepared above.
                    continue;
                }

                // A heater with the same type as last time is taken over from the existing
                // configuration. Otherwise a clone of the last matching supported template is
                // used, and if none matches, the object from newConfig keeps only the new heater
                // type.
                if ((AuxHeater)result == existingConfig.InstalledAuxTempConfigs[index].AuxHeaterType)
                {
                    newConfig.InstalledAuxTempConfigs[index] = existingConfig.InstalledAuxTempConfigs[index];
                }
                else
                {
                    foreach (TRACE1110AuxTemperatureConfig auxTemperatureConfig in existingConfig.SupportedAuxTempConfigs)
                    {
                        if (auxTemperatureConfig.AuxHeaterType == newConfig.InstalledAuxTempConfigs[index].AuxHeaterType)
                        {
                            newConfig.InstalledAuxTempConfigs[index] = (TRACE1110AuxTemperatureConfig)auxTemperatureConfig.Clone();
                        }
                    }
                }

                // we take this over from existing config, since we have this.
                newConfig.InstalledAuxTempConfigs[index].ModuleName = existingConfig.InstalledAuxTempConfigs[index].ModuleName;
                // Index records the 0-based slot, so heater 1 gets 0 and heater 2 gets 1.
                newConfig.InstalledAuxTempConfigs[index].Index = index;
                // A heater type of Unknown marks the slot as unused, and no max temperature is
                // queried for it.
                newConfig.InstalledAuxTempConfigs[index].IsUsed = newConfig.InstalledAuxTempConfigs[index].AuxHeaterType != AuxHeater.Unknown;
                if (newConfig.InstalledAuxTempConfigs[index].AuxHeaterType != AuxHeater.Unknown)
                {
                    inputs.Clear();
                    inputs["AuxNo"] = auxNo;
                    if (communicationLayer.GetParameterValue("GETAUXCONFIGMAXTEMP", "Temperature", inputs, out result))
                    {
                        // The configured upper temperature is clamped to the device maximum, as
                        // for the other heated zones.
                        newConfig.InstalledAuxTempConfigs[index].TemperatureConfig.RangeLabelUpperLimit = result;
                        if (newConfig.InstalledAuxTempConfigs[index].TemperatureConfig.UpperLimit > newConfig.InstalledAuxTempConfigs[index].TemperatureConfig.RangeLabelUpperLimit)
                        {
                            newConfig.InstalledAuxTempConfigs[index].TemperatureConfig.UpperLimit = newConfig.InstalledAuxTempConfigs[index].TemperatureConfig.RangeLabelUpperLimit;
                        }
                    }
                    else
                    {
                        error = "ErrorGettingAuxTemps";
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Gets the channel configurations.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <returns>error</returns>
        private static string GetChannelConfigurations(ICommunicationLayer communicationLayer, TRACE1110Config newConfig)
        {
            string error = string.Empty;
            if (communicationLayer == null || newConfig == null)
            {
                return error;
            }

            // The channel list is rebuilt from scratch on every read, and the external channel is
            // always listed first.
            newConfig.SupportedChannels.Clear();

            newConfig.SupportedChannels.Add(ChannelNumber.ExternalChannel);

            // Unlike the module loops, the channel number sent to the device is the 0-based index
            // itself.
            for (int index = 0; index < MaxNumberOfChannels; ++index)
            {
                Dictionary<string, double> inputs = new Dictionary<string, double>();
                inputs["ChannelNo"] = index;
                double result;
                if (communicationLayer.GetParameterValue("GET ADC LEVEL", "Level", inputs, out result))
                {
                    // Channels reporting the not-installed level are omitted. For example, levels
                    // installed, not installed, installed give External, Channel1, Channel3.
                    if (result.Equals((double)ADCLevels.NotInstalled))
                    {
                        continue;
                    }

                    switch (index)
                    {
                        case 0:
                            newConfig.SupportedChannels.Add(ChannelNumber.Channel1);
                            break;
                        case 1:
                            newConfig.SupportedChannels.Add(ChannelNumber.Channel2);
                            break;
                        case 2:
                            newConfig.SupportedChannels.Add(ChannelNumber.Channel3);
                            break;
                    }
                }
                else
                {
                    // A channel whose level query fails is left out of the list, and the error is
                    // recorded.
                    error = "ErrorGettingChannels";
                }
            }

            return error;
        }

        /// <summary>
        /// Sends the inlet configuration.
        /// </summary>
        /// <param name="communicationLayer">The communication layer.</param>
        /// <param name="config">The config.</param>
        /// <returns>error</returns>
        private static string SendInletConfiguration(ICommunicationLayer communicationLayer, TRACE1110Config config)
        {
            string error = string.Empty;
            // Four inlet slots are read, so when the array is present it must hold at least
            // MaxNumberOfInlets entries.
            if (config.InstalledInletConfigs != null)
            {
                for (int index = 0, module = 1; index < MaxNumberOfInlets; ++index, ++module)
                {
                    Dictionary<string, double> inputs = new Dictionary<string, double>();
                    Dictionary<string, double> returnVal;
                    // Capillary and PTV inlets with an EPC get their carrier gas set by EPC
                    // number. Without an EPC, nothing is sent for them.
                    if (config.InstalledInletConfigs[index].HasEpc)
                    {
                        if (config.InstalledInletConfigs[index].Type == InletType.TraceInletCapillarySupported || config.InstalledInletConfigs[index].Type == InletType.TraceInletPTVSupported)
                        {
                            inputs[DriverConstants.EpcNo] = (int)config.InstalledInletConfigs[index].EPCNumber;
                            // The gas type is sent as the integer enum value, so its numbering
                            // must match what the device expects.
                            inputs[DriverConstants.GasType] = (int)config.InstalledInletConfigs[index].UsedGasType; // in enum the gastype defines match to epc states
                            if (!communicationLayer.SendCommand(DriverConstants.SetInjCarrCmd, inputs, out returnVal))
                            {
                                error = DriverConstants.ErrorSettingInjGas;
                            }
                        }
                    }

                    // Packed inlets get their carrier gas set by injector number, whether or not
                    // they have an EPC. Since a slot has a single type, at most one of the two
                    // commands is sent per slot.
                    if (config.InstalledInletConfigs[index].Type == InletType.TracePackedSupported)
                    {
                        inputs[DriverConstants.InjectorNo] = module;
                        inputs[DriverConstants.GasType] = (int)config.InstalledInletConfigs[index].UsedGasType; // in enum the gastype defines match to epc states
                        if (!communicationLayer.SendCommand(DriverConstants.SetInjPkCarrGasCmd, inputs, out returnVal))
                        {
                            // Every inlet is still attempted after a failure. The same error key
                            // is returned however many inlets failed.
                            error = DriverConstants.ErrorSettingInjGas;
                        }
                    }
                }
            }

            return error;
        }
    }
}
