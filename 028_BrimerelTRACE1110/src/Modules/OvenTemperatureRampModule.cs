using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Torrerix.Symbols;

using GcUtils;
using GcUtils.Defines;
using GcUtils.Modules;

using Brimerel.TRACE1110.Utils;
using TRACE1110Utils;
using Brimerel.TRACE1110.Utils.Builder;
using GcUtils.GcRampHelper;

namespace Brimerel.TRACE1110.Modules
{
    /// <summary>
    /// Oven temperature module. It converts the oven temperature ramp of a run into
    /// temperature, hold time and rate method parameters of the instrument. Hold times
    /// longer than the firmware limit are split into several ramp segments.
    /// </summary>
    internal class OvenTemperatureRampModule : ITRACE1110Module
    {
        readonly TRACE1110Driver m_Driver;

        private RampAttributes m_RampAttributes;

        /// <summary>
        /// Ramping module handling the temperature
        /// </summary>
        private TemperatureModule m_TemperatureModule;

        /// <summary>
        /// The oven configuration data.
        /// </summary>
        private readonly TRACE1110OvenConfig m_OvenConfig;
        /// <summary>
        /// Driver info interface.
        /// </summary>
        private readonly IDriverInfo m_DriverInfo;
        /// <summary>
        /// The Torrerix 7 device symbol
        /// </summary>
        private readonly IDevice m_Owner;

        /// <summary>
        /// Hold time limit of the firmware.
        /// </summary>
        private const double OvenTemperatureHoldTimeFirmwareLimit = 200.0;

        /// <summary>
        /// Initializes a new instance of the OvenTemperatureRampModule class.
        /// </summary>
        /// <param name="driver">Reference to the TRACE 1110 GC driver.</param>
        /// <param name="driverInfo">Driver information interface of the GC driver.</param>
        /// <param name="owner">The Torrerix 7 device symbol.</param>
        internal OvenTemperatureRampModule(TRACE1110Driver driver, IDriverInfo driverInfo, IDevice owner)
        {
            m_Driver = driver;

            // Without a driver or oven config, m_TemperatureModule, m_Owner and m_DriverInfo stay
            // null. The IModule members below use m_TemperatureModule without a null check, so
            // they need an oven config.
            var driverConfig = driver.Config;
            if (driverConfig != null)
            {
                m_OvenConfig = driverConfig.OvenConfig;
                if (m_OvenConfig != null)
                {
                    m_DriverInfo = driverInfo;
                    m_Owner = owner;

                    CreateRampAttributes();
                    CreateTemperatureModule();
                }
            }
        }

        /// <summary>
        /// Creates attributes limiting the Ramp symbols
        /// </summary>
        void CreateRampAttributes()
        {
            m_RampAttributes = new RampAttributes
            {
                MaxRampNo = 7, //configurable in the configuration file.
                RateStep = 0.1f,
                RateEpsilon = 0.05f,
                RateRound = 0.05f,
                RateDigits = 1,
                RateMaximum = 50.0f,
            };
            if (m_OvenConfig != null)
            {
                // Configured values replace the defaults above. Rate digits and maximum are only
                // replaced when a TemperatureRate section exists.
                m_RampAttributes.MaxRampNo = (short)m_OvenConfig.MaxRampNo;
                if (m_OvenConfig.TemperatureRate != null)
                {
                    m_RampAttributes.RateDigits = (short)m_OvenConfig.TemperatureRate.Digits;
                    m_RampAttributes.RateMaximum = (float)m_OvenConfig.TemperatureRate.UpperLimit;
                }
            }

            int firmwareVersion;
            // If parsing fails, firmwareVersion stays 0, which is treated as firmware older than
            // 103 and limited to 6 ramps.
            int.TryParse(m_Driver.Config.OvenConfig.FirmwareVersion, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out firmwareVersion);

            if (m_Driver.Config.OperationMode == OperationMode.Emulation)
            {
                // In emulation the version check below never limits MaxRampNo.
                firmwareVersion = int.MaxValue;
            }

            // Firmware below 103 accepts at most 6 ramps after the first segment, whatever the
            // configuration says.
            if (firmwareVersion < 103 && m_RampAttributes.MaxRampNo > 6)
            {
                m_RampAttributes.MaxRampNo = 6;
            }

            // Cooling is limited to the same maximum as heating.
            m_RampAttributes.CoolingRateMax = m_RampAttributes.RateMaximum;

            // m_OvenConfig, its TotalTime and its TemperatureHoldTime are dereferenced without
            // checks. The constructor only calls this method after m_OvenConfig was found
            // non-null.
            m_RampAttributes.TotalTimeMax = (float)m_OvenConfig.TotalTime.UpperLimit;
            m_RampAttributes.TotalTimeDigits = (short)m_OvenConfig.TotalTime.Digits;
            // Epsilon and rounding are half the step, so 0.01 min is the resolution for total and
            // hold times. The rate uses the same pattern, 0.05 for a 0.1 step.
            m_RampAttributes.TotalTimeEpsilon = 0.005f;
            m_RampAttributes.TotalTimeRound = 0.005f;
            m_RampAttributes.TotalTimeStep = 0.01f;

            m_RampAttributes.IsoTimeMax = (float)m_OvenConfig.TemperatureHoldTime.UpperLimit;
            m_RampAttributes.IsoTimeDigits = (short)m_OvenConfig.TemperatureHoldTime.Digits;
            m_RampAttributes.IsoTimeEpsilon = 0.005f;
            m_RampAttributes.IsoTimeRound = 0.005f;
            m_RampAttributes.IsoTimeStep = 0.01f;

            m_RampAttributes.RateConversionFactor = 1.0;
        }

        /// <summary>
        /// Creates the temperature module
        /// </summary>
        void CreateTemperatureModule()
        {
            if ( (m_OvenConfig == null) || (m_OvenConfig.TemperatureConfig == null) )
                return;

            // Set before the TemperatureModule is built from this config. The temperature commands
            // use °C.
            m_OvenConfig.TemperatureConfig.DeviceUnit = CmHelpers.UnitConversion.PhysUnitEnum.Celsius;

            m_TemperatureModule = new TemperatureModule(m_OvenConfig.TemperatureConfig, true, false, m_RampAttributes);

            // A missing user unit defaults to Celsius.
            if (m_OvenConfig.TemperatureConfig.UserDefinedUnit == CmHelpers.UnitConversion.PhysUnitEnum.Undefined)
            {
                m_OvenConfig.TemperatureConfig.UserDefinedUnit = CmHelpers.UnitConversion.PhysUnitEnum.Celsius;
            }
        }

        /// <summary>
        /// Method for generating method parameters for the oven temperature.
        /// </summary>
        /// <param name="rc">The actual TRACERunContext.</param>
        IEnumerable<InstrumentInstruction> GetRampParameters(TRACERunContext rc)
        {
            var methodParameters = new List<InstrumentInstruction>();

            if (m_TemperatureModule != null && m_TemperatureModule.RampHandler != null)
            {
                // When there is no ramp handler, rc.OvenRamp keeps whatever value it already had.
                rc.OvenRamp = m_TemperatureModule.RampHandler.ExtractRampFromRunContext(rc.RunContext);
            }

            // start with the definition of the command to set the final temperature
            var temperatureProperty = new PropertySymbolDefinition(StandardPropertyID.Nominal, string.Empty, AuditLevel.Nothing, true, "Temperature", false, null, null, -150.0, 500.0, 0, "°C", true, "GETOVENSTEMP", "Temperature", PropertySymbolDefinition.Usage.OnConnection, string.Empty, "SETOVENTEMP", "Temperature", PropertySymbolDefinition.Usage.SendWithMethodDownload, -150.0);

            // .. then define the command to set the hold time
            var timeProperty = new PropertySymbolDefinition("Time", string.Empty, AuditLevel.Nothing, true, "Temperature", false, null, null, 0.0, OvenTemperatureHoldTimeFirmwareLimit, 2, string.Empty, false, string.Empty, string.Empty, PropertySymbolDefinition.Usage.Nothing, string.Empty, "SETOVENTIME", "Time", PropertySymbolDefinition.Usage.SendWithMethodDownload, 0);

            // .. and finally the command to set the cooling rate
            var coolingrateProperty = new PropertySymbolDefinition("Rate", string.Empty, AuditLevel.Nothing, true, "Temperature", false, null, null, 0.0, 50.0, 2, string.Empty, false, string.Empty, string.Empty, PropertySymbolDefinition.Usage.Nothing, string.Empty, "SETOVENTRATE", "Rate", PropertySymbolDefinition.Usage.SendWithMethodDownload, 0);

            // In automated mode the first ramp segment starts with zero hold time and zero rate
            if (rc.RunContext.IsManual == false)
            {
                // These defaults for segment 1 are added before any ramp or constant instructions,
                // so later values for segment 1 follow them in the list.
                methodParameters.Add(new InstrumentInstruction(m_Owner, timeProperty, 0.0, "Temperature.RampNo", 1));
                methodParameters.Add(new InstrumentInstruction(m_Owner, coolingrateProperty, 0.0, "Temperature.RampNo", 1));
            }

            // Check if ramp mode is active and we have a valid ramp
            if (rc.RunContext.IsManual == false && rc.OvenRamp != null && rc.OvenRamp.IsRampConstant() == false)
            {
                // Segment numbers run on across all steps and all their pieces.
                int currentRampNo = 1;

                for (int i = 0; i < rc.OvenRamp.RampSteps.Count; i++)
                {
                    // We need to split this ramp step to constant temperature values to match the instruments capabilities
                    int splitIntoConstantTemperatures = (int)((rc.OvenRamp.RampSteps[i].HoldTime - 0.01) / OvenTemperatureHoldTimeFirmwareLimit) + 1;

                    // Segments are numbered from 1 to MaxRampNo + 1, so MaxRampNo counts the
                    // segments after the first. The last piece of this step would land on
                    // currentRampNo + split - 1, and that must not pass MaxRampNo + 1.
                    // AdditionalRampChecks uses the same limit.
                    if (currentRampNo - 1 + splitIntoConstantTemperatures <= m_RampAttributes.MaxRampNo + 1)
                    {
                        for (int n = 1; n <= splitIntoConstantTemperatures; n++)
                        {
                            double currentTimeValue;
                            if (n != splitIntoConstantTemperatures)
                            {
                                currentTimeValue = OvenTemperatureHoldTimeFirmwareLimit;
                            }
                            else
                            {
                                // The last piece takes the remainder, e.g. 450 - 2 * 200 = 50.
                                currentTimeValue = rc.OvenRamp.RampSteps[i].HoldTime - ((splitIntoConstantTemperatures - 1) * OvenTemperatureHoldTimeFirmwareLimit);
                            }
                            // The rate written on a segment is the rate of the following step.
                            // Every piece of step i therefore carries RampSteps[i + 1].Rate.
                            if (i < rc.OvenRamp.RampSteps.Count - 1)
                            {
                                methodParameters.Add(new InstrumentInstruction(m_Owner, coolingrateProperty, rc.OvenRamp.RampSteps[i + 1].Rate, "Temperature.RampNo", currentRampNo));
                            }
                            else
                            {
                                // On the last step, only the final piece gets rate 0.0, so the
                                // program ends on that segment. Earlier pieces at the same
                                // temperature get 1.0 so that they are not written as 0.0.
                                if (n == splitIntoConstantTemperatures)
                                {
                                    methodParameters.Add(new InstrumentInstruction(m_Owner, coolingrateProperty, 0.0, "Temperature.RampNo", currentRampNo));
                                }
                                else
                                {
                                    methodParameters.Add(new InstrumentInstruction(m_Owner, coolingrateProperty, 1.0, "Temperature.RampNo", currentRampNo));
                                }
                            }

                            // All pieces of one step hold the same target temperature.
                            methodParameters.Add(new InstrumentInstruction(m_Owner, temperatureProperty, rc.OvenRamp.RampSteps[i].TargetValue, "Temperature.RampNo", currentRampNo));
                            methodParameters.Add(new InstrumentInstruction(m_Owner, timeProperty, currentTimeValue, "Temperature.RampNo", currentRampNo));
                            currentRampNo++;
                        }
                    }
                    else
                    {
                        // A step that does not fit is reported as an error and none of its pieces
                        // are sent. The number shown is the last segment number minus one, which
                        // counts the same way as MaxRampNo.
                        m_Owner.AuditMessage(AuditLevel.Error, string.Format(Brimerel.TRACE1110.Properties.ErrorMessages.CannotSendNonConstantOvenTemperatureRamp, currentRampNo + splitIntoConstantTemperatures - 2, m_RampAttributes.MaxRampNo));
                        break;
                    }
                }
            }
            else
            {
                // constant ramps are converting into temperature setpoint commands
                double? rampConstantValue = rc.GetInitialConstValueFromRamp(rc.OvenRamp);
                // A manual run gets only the initial value of a non-constant ramp.
                if (!rampConstantValue.HasValue && rc.RunContext.IsManual && rc.OvenRamp != null && rc.OvenRamp.RampSteps.Count > 0)
                {
                    rampConstantValue = rc.OvenRamp.RampSteps[0].TargetValue;
                }
                // If neither value is present, no oven instructions are produced.
                if ( rc.InitialOvenTemperature.HasValue || rampConstantValue.HasValue)
                {
                    // start ramp at Zero with ramp step 1!!! 
                    int currentRampNo = 1;

                    if (rc.RunContext.IsManual == false)
                    {
                        // in automated mode split this up into 200min periods
                        int holdTimePeriods = rc.RunContext.ProgramTime.Initial ? 1 : (int)((rc.RunContext.ProgramTime.Minutes - 0.01) / OvenTemperatureHoldTimeFirmwareLimit) + 1;
                        // Points the closing zero rate at the last period instead of segment 1.
                        currentRampNo = holdTimePeriods;

                        int currentLastSegment = holdTimePeriods;
                        // The constant hold must also fit in MaxRampNo + 1 segments.
                        if (currentLastSegment <= m_RampAttributes.MaxRampNo + 1)
                        {
                            for (int i = 1; i <= holdTimePeriods; i++)
                            {
                                double currentTimeValue;
                                if (i == holdTimePeriods)
                                {
                                    currentTimeValue = rc.RunContext.ProgramTime.Initial ? 0.0
                                        : rc.RunContext.ProgramTime.Minutes - ((holdTimePeriods - 1) * OvenTemperatureHoldTimeFirmwareLimit);
                                }
                                else
                                {
                                    currentTimeValue = OvenTemperatureHoldTimeFirmwareLimit;
                                    // Every period but the last gets rate 1.0. The last gets 0.0
                                    // from the instruction after this block.
                                    methodParameters.Add(new InstrumentInstruction(m_Owner, coolingrateProperty, 1.0, "Temperature.RampNo", i));
                                }

                                methodParameters.Add(new InstrumentInstruction(m_Owner, temperatureProperty, rc.InitialOvenTemperature.HasValue ? rc.InitialOvenTemperature.Value : rampConstantValue.Value, "Temperature.RampNo", i));
                                methodParameters.Add(new InstrumentInstruction(m_Owner, timeProperty, currentTimeValue, "Temperature.RampNo", i));
                            }
                        }
                        else
                        {
                            m_Owner.AuditMessage(AuditLevel.Warning, string.Format(Brimerel.TRACE1110.Properties.ErrorMessages.CannotSendConstantOvenTemperatureRamp, holdTimePeriods - 1, m_RampAttributes.MaxRampNo));
                        }
                    }
                    else
                    {
                        // one constant ramp value
                        methodParameters.Add(new InstrumentInstruction(m_Owner, temperatureProperty, rc.InitialOvenTemperature.HasValue ? rc.InitialOvenTemperature.Value : rampConstantValue.Value, "Temperature.RampNo", 1));
                        // A manual run sends a single segment with zero hold time.
                        methodParameters.Add(new InstrumentInstruction(m_Owner, timeProperty, 0.0, "Temperature.RampNo", 1));
                    }
                    // In manual mode currentRampNo is still 1, so the single segment is closed
                    // there.
                    methodParameters.Add(new InstrumentInstruction(m_Owner, coolingrateProperty, 0.0, "Temperature.RampNo", currentRampNo));
                }
            }

            return methodParameters;
        }

        #region IModule Members

        /// <summary>
        /// Gets a list child modules.
        /// </summary>
        public IEnumerable<IGcModule> ChildModules
        {
            get { return m_TemperatureModule.ChildModules; }
        }

        /// <summary>
        /// This method is called for each module during initial connect or re-connect.
        /// </summary>
        public bool Connect()
        {
            if (m_TemperatureModule.Connect())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the collection of constraint controllers.
        /// </summary>
        /// <value>The collection of constraint controllers.</value>
        public IList<CmHelpers.ConstraintController.IConstraintController> ConstraintControllers
        {
            get { return m_TemperatureModule.ConstraintControllers; }
        }

        /// <summary>
        /// Gets the Torrerix 7 device Symbol of this module.
        /// </summary>
        public IDevice DDKDevice
        {
            get { return m_Owner; }
        }

        /// <summary>
        /// This method is called for each module during disconnect.
        /// </summary>
        public bool Disconnect()
        {
            return m_TemperatureModule.Disconnect();
        }

        /// <summary>
        /// Perform run time checks for each module before starting the run.
        /// </summary>
        /// <param name="runContext">Reference to the run context.</param>
        public void ExecuteRunTimeChecks(IRunContext runContext)
        {
            m_TemperatureModule.ExecuteRunTimeChecks(runContext);

            AdditionalRampChecks(runContext);
        }

        /// <summary>
        /// Perform run context-dependent semantic check (e.g. during sequence validation, while assigning
        /// run contexts to sequence lines, also when switching to tab views).
        /// </summary>
        /// <param name="runContext">Reference to the run context.</param>
        public void ExecuteSemanticCheck(IRunContext runContext)
        {
            m_TemperatureModule.ExecuteSemanticCheck(runContext);

            AdditionalRampChecks(runContext);
        }

        /// <summary>
        /// Gets called once during construction.
        /// </summary>
        public void Init(IDriverInfo driver, IDevice owner)
        {
            if (m_TemperatureModule != null)
            {
                // The state struct name matches the "Temperature" struct used by the temperature,
                // time and rate instructions.
                IStruct stateStruct = m_Driver.GetStruct(m_Owner, "Temperature");

                m_TemperatureModule.Init(m_DriverInfo, m_Owner, stateStruct);

                if (m_OvenConfig != null)
                {
                    m_TemperatureModule.ApplyDefaultValuesToLimitProperties(m_OvenConfig.TemperatureConfig);

                    if (m_TemperatureModule.RampHandler != null)
                    {
                        // Long constant holds are split into periods in GetRampParameters, so the
                        // handler's hold time check for constant ramps is turned off.
                        m_TemperatureModule.RampHandler.ExecuteHoldTimeCheckForConstantRamp = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is acquiring.
        /// </summary>
        public bool IsAcquiring
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the location (oven tray position) of this module.
        /// </summary>
        public Location Location
        {
            get { return Location.Undefined; }
        }

        /// <summary>
        /// Returns a message containing a very short description of an instruments condition
        /// that prevents the instrument from becoming ready. Return string.Empty or null if the
        /// instrument is ready for inject.
        /// </summary>
        /// <returns>Return a very short description of an instruments condition
        /// that prevents the instrument from becoming ready. Return string.Empty or null if the
        /// instrument is ready for inject.</returns>
        public string NotReadyCause()
        {
            return m_TemperatureModule.NotReadyCause();
        }

        /// <summary>
        /// Will be called each module to combine ready information from submodules.
        /// </summary>
        /// <returns>true if the instrument is ready for inject</returns>
        public bool ReadyForInject()
        {
            return m_TemperatureModule.ReadyForInject();
        }
        #endregion

        #region ITRACE1110Module Members

        /// <summary>
        /// Attempts to read actual parameters.
        /// </summary>
        public bool GetMethodParameters(List<InstrumentInstruction> methodParameters, TRACERunContext rc)
        {
            // Null arguments add nothing but still report success.
            if (methodParameters != null && rc != null)
            {
                methodParameters.AddRange(GetRampParameters(rc));
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Makes additional checks for the ramp: warns that ramps are not supported in manual runs and
        /// that a ramp needs more segments than the instrument supports.
        /// </summary>
        void AdditionalRampChecks(IRunContext runContext)
        {
            if (runContext != null && m_TemperatureModule != null && m_TemperatureModule.RampHandler != null)
            {
                Ramp currentRamp = m_TemperatureModule.RampHandler.ExtractRampFromRunContext(runContext);
                if (currentRamp != null && currentRamp.RampSteps != null)
                {
                    // This warning only applies to non-constant ramps in manual runs.
                    if (runContext.IsManual && currentRamp.IsRampConstant() == false)
                    {
                        // message warning to the user, that ramped manual runs are not supported and only the initial value for temperature is send to the instrument
                        m_Owner.AuditMessage(AuditLevel.Warning, Brimerel.TRACE1110.Properties.ErrorMessages.ManualExecutionOfRampNotSupported);
                    }

                    // Segments are counted on hold times after the ramp is shifted to start at
                    // time zero.
                    currentRamp.AdjustRampToStartAtTimeZero();

                    int requiredRampSegments = 0;
                    for (int i = 0; i < currentRamp.RampSteps.Count; i++)
                    {
                        // This formula must stay identical to the split in GetRampParameters,
                        // otherwise the warning and the commands actually sent would disagree.
                        requiredRampSegments += (int)((currentRamp.RampSteps[i].HoldTime - 0.01) / OvenTemperatureHoldTimeFirmwareLimit) + 1;
                    }

                    int currentLastSegment = requiredRampSegments;
                    // The limit is MaxRampNo + 1 segments, matching the check in
                    // GetRampParameters.
                    if (currentLastSegment > m_RampAttributes.MaxRampNo + 1)
                    {
                        m_Owner.AuditMessage(AuditLevel.Warning, string.Format(Brimerel.TRACE1110.Properties.ErrorMessages.CannotSendNonConstantOvenTemperatureRamp, requiredRampSegments - 1, m_RampAttributes.MaxRampNo));
                    }
                }
            }
        }
    }
}
