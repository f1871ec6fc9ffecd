/*
 * Builds the PTV inlet temperature ramp settings for the TRACE1110 driver and turns the ramp in a
 * run context into instrument instructions. The constructor, given a config, fills a
 * RampAttributes from fixed defaults and config limits, then creates a TemperatureModule that uses
 * those attributes; most interface members just forward to that module. GetMethodParameters calls
 * GetRampParameters, which extracts the ramp, stores it on the TRACERunContext and emits inject
 * temperature, rate, target and time instructions per numbered ramp entry. Hold times longer than
 * the 200 firmware limit are split over several entries, and the semantic and run-time checks
 * repeat that entry count to warn when a ramp needs more than MaxRampNo + 1 entries. Init must run
 * before connecting, since it binds the module to the owner's Temperature struct.
 */
using System;
using System.Collections.Generic;
using Brimerel.TRACE1110.Properties;
using Brimerel.TRACE1110.Utils;
using CmHelpers.ConstraintController;
using static CmHelpers.UnitConversion;
using Mivotor.Torrerix.Symbols;
using GcUtils;
using GcUtils.Defines;
using GcUtils.GcRampHelper;
using GcUtils.Modules;
using TRACE1110Utils;

namespace Brimerel.TRACE1110.Modules
{
    /// <summary>
    /// Module to handle the PTV temperature ramp settings
    /// </summary>
    internal class PtvTemperatureRampModule : ITRACE1110Module
    {
        /// <summary>
        /// Used in Init to look up the owner's Temperature struct.
        /// </summary>
        private readonly TRACE1110Driver m_Driver;
        /// <summary>
        /// Ramp limits and rounding shared with the TemperatureModule; MaxRampNo also bounds how
        /// many entries GetRampParameters and AdditionalRampChecks allow.
        /// </summary>
        private RampAttributes m_RampAttributes;
        private TemperatureModule m_TemperatureModule;
        private readonly PTVConfig m_PtvConfig;
        private readonly IDriverInfo m_DriverInfo;
        private readonly IDevice m_Owner;

        /// <summary>
        /// Largest time one ramp entry may carry; longer hold times are split into several entries
        /// of at most this value.
        /// </summary>
        private const double PTVInletTemperatureHoldTimeFirmwareLimit = 200.0;

        /// <summary>
        /// With a null config only m_Driver is set: no ramp attributes or temperature module are
        /// created, and the owner and driver info stay null.
        /// </summary>
        internal PtvTemperatureRampModule(TRACE1110Driver driver, IDriverInfo driverInfo, IDevice owner, PTVConfig ptvConfig)
        {
            m_Driver = driver;
            if (null != ptvConfig)
            {
                m_PtvConfig = ptvConfig;
                {
                    if (null != m_PtvConfig)
                    {
                        m_DriverInfo = driverInfo;
                        m_Owner = owner;
                        // Must precede CreateTemperatureModule, which passes m_RampAttributes to
                        // the new module.
                        CreateRampAttributes();
                        CreateTemperatureModule();
                    }
                }
            }
        }

        /// <summary>
        /// Starts from fixed defaults (7 ramps, two-digit rates stepping by 0.01, maximum 1000),
        /// then replaces the ramp count and rate digits and limit with the config's values when
        /// present.
        /// </summary>
        private void CreateRampAttributes()
        {
            m_RampAttributes = new RampAttributes();
            m_RampAttributes.MaxRampNo = (short)7;
            m_RampAttributes.RateStep = (float)0.01;
            m_RampAttributes.RateEpsilon = (float)0.005;
            m_RampAttributes.RateRound = (float)0.005;
            m_RampAttributes.RateDigits = (short)2;
            m_RampAttributes.RateMaximum = (float)1000;

            if (null != m_PtvConfig)
            {
                m_RampAttributes.MaxRampNo = (short)m_PtvConfig.MaxRampNo;
                if (null != m_PtvConfig.TemperatureRateConfig)
                {
                    m_RampAttributes.RateDigits = (short)m_PtvConfig.TemperatureRateConfig.Digits;
                    m_RampAttributes.RateMaximum = (float)m_PtvConfig.TemperatureRateConfig.UpperLimit;
                }
            }
            // Taken after the config override, so cooling rate is capped by the same limit as
            // heating rate.
            m_RampAttributes.CoolingRateMax = m_RampAttributes.RateMaximum;
            // Total-time and hold-time limits are read from the config without a null check, so
            // the config must provide TemperatureTotalTimeConfig and TemperatureHoldTimeConfig.
            m_RampAttributes.TotalTimeMax = (float)m_PtvConfig.TemperatureTotalTimeConfig.UpperLimit;
            m_RampAttributes.TotalTimeDigits = (short)m_PtvConfig.TemperatureTotalTimeConfig.Digits;
            m_RampAttributes.TotalTimeEpsilon = (float)0.005;
            m_RampAttributes.TotalTimeRound = (float)0.005;
            m_RampAttributes.TotalTimeStep = (float)0.01;

            m_RampAttributes.IsoTimeMax = (float)m_PtvConfig.TemperatureHoldTimeConfig.UpperLimit;
            m_RampAttributes.IsoTimeDigits = (short)m_PtvConfig.TemperatureHoldTimeConfig.Digits;
            m_RampAttributes.IsoTimeEpsilon = (float)0.005;
            m_RampAttributes.IsoTimeRound = (float)0.005;
            m_RampAttributes.IsoTimeStep = (float)0.01;

            m_RampAttributes.RateConversionFactor = 1;
        }

        /// <summary>
        /// Does nothing without a TemperatureConfig, leaving m_TemperatureModule null.
        /// </summary>
        private void CreateTemperatureModule()
        {
            if ((null != m_PtvConfig) && (null != m_PtvConfig.TemperatureConfig))
            {
                // Set before the module is constructed so it sees the device unit as Celsius.
                m_PtvConfig.TemperatureConfig.DeviceUnit = PhysUnitEnum.C;

                m_TemperatureModule = new TemperatureModule(m_PtvConfig.TemperatureConfig, true, false, m_RampAttributes);

                if (m_PtvConfig.TemperatureConfig.UserDefinedUnit == PhysUnitEnum.Invalid)
                {
                    m_PtvConfig.TemperatureConfig.UserDefinedUnit = PhysUnitEnum.C; // celsius is used for the driver properties
                }
            }
        }

        /// <summary>
        /// Adds four controllers on the nominal temperature: match with the controller property,
        /// stay below the upper limit property, remain constant before the method start broadcast,
        /// and reject assignments at negative time. Only the min/max check also fails manual
        /// execution.
        /// </summary>
        private void AddConstraintControllers()
        {
            IConstraintController controller;
            controller = new ControllerSetPointConstraintController(
                            m_TemperatureModule.ControllerProperty, m_TemperatureModule.TemperatureNominal)
                            {
                                FailOnManualExecution = false,
                                FailOnSampleExecution = true,
                                FailOnSemanticCheck = true,
                                FailOnControllerPropertyNotAssigned = false,
                                UseCurrentPropertyValueDuringCheck = false
                            };
            m_TemperatureModule.ConstraintControllers.Add(controller);

            controller = new MinMaxConstraintController(m_TemperatureModule.TemperatureNominal,
                m_TemperatureModule.UpperLimitProperty)
                            {
                                FailOnManualExecution = true,
                                FailOnSampleExecution = true
                            };
            m_TemperatureModule.ConstraintControllers.Add(controller);

            controller =
                new ValueConstantBeforeBroadCastController(Broadcast.MethodStart,
                                                           new[] { m_TemperatureModule.TemperatureNominal })
                    {
                        FailOnManualExecution = false,
                        FailOnSampleExecution = true
                    };
            m_TemperatureModule.ConstraintControllers.Add(controller);

            controller =
                new NoPropertyAssignmentsWithNegativeTimeController(new[] { m_TemperatureModule.TemperatureNominal })
                    {
                        FailOnManualExecution = false,
                        FailOnSampleExecution = true
                    };
            m_TemperatureModule.ConstraintControllers.Add(controller);
        }

        /// <summary>
        /// Produces the ordered instruction list for the PTV ramp; indexed instructions carry their
        /// entry number under "Temperature.RampNo", and entry numbers start at 1.
        /// </summary>
        private IEnumerable<InstrumentInstruction> GetRampParameters(TRACERunContext rc)
        {
            List<InstrumentInstruction> temperatureCmds = new List<InstrumentInstruction>();

            if (null != m_TemperatureModule)
            {
                // Stores the ramp on rc for later use; without a ramp handler
                // rc.PtvTemperatureRamp keeps whatever it held before.
                if (null != m_TemperatureModule.RampHandler)
                    rc.PtvTemperatureRamp = m_TemperatureModule.RampHandler.ExtractRampFromRunContext(rc.RunContext);
            }

            // Target temperature: 0 to 400 °C with one digit, read on connection and sent per ramp
            // entry with the method download.
            PropertySymbolDefinition symDefNominal = new PropertySymbolDefinition(
                StandardPropertyID.Nominal, string.Empty, AuditLevel.StateChange, true, "Temperature", false,
                null, null, 0.0, 400.0, 1, "°C", true, "GETPTVRTEMP", "Temperature",
                PropertySymbolDefinition.Usage.OnConnection, string.Empty, "SETINJPTVRTEMP",
                "Temperature", PropertySymbolDefinition.Usage.SendWithMethodDownload
                );

            // Entry time, 0 to the 200 firmware limit with two digits, sent per ramp entry.
            PropertySymbolDefinition symDefTotalTime = new PropertySymbolDefinition(
                    "Time", string.Empty, AuditLevel.StateChange, true, "Temperature", false,
                    null, null, 0.0, PTVInletTemperatureHoldTimeFirmwareLimit, 2, string.Empty, false, string.Empty, string.Empty, 0, string.Empty, "SETINJRTMPTIME", "Time",
                    PropertySymbolDefinition.Usage.SendWithMethodDownload
                );

            // Entry rate, 0 to 50 with two digits, sent per ramp entry.
            PropertySymbolDefinition symDefRate = new PropertySymbolDefinition(
                 "Rate", string.Empty, AuditLevel.StateChange, true, "Temperature", false,
                 null, null, 0.0, 50.0, 2, string.Empty, false, string.Empty, string.Empty, 0, string.Empty, "SETINJRTMPRATE", "Rate",
                 PropertySymbolDefinition.Usage.SendWithMethodDownload
             );

            // Injector temperature, sent once without an entry number; it carries the ramp's
            // starting temperature.
            PropertySymbolDefinition symDefInject = new PropertySymbolDefinition(
               StandardPropertyID.Nominal, string.Empty, AuditLevel.StateChange, true, "Temperature", false,
               null, null, 0.0, 400.0, 1, "°C", true, "GETINJTEMP", "Temperature",
               PropertySymbolDefinition.Usage.OnConnection, string.Empty, "SETINJTEMP",
               "Temperature", PropertySymbolDefinition.Usage.SendWithMethodDownload
               );

            if (!rc.RunContext.IsManual)
            {
                // First.
                temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefTotalTime, 0, "Temperature.RampNo", 1));
                // These two entry-1 instructions with value 0 come ahead of every other
                // instruction in automated runs, so later entry-1 values follow them.
                temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefRate, 0, "Temperature.RampNo", 1));
            }

            // Non-constant ramp: every step becomes one or more entries, numbered consecutively
            // across steps.
            if (rc.PtvTemperatureRamp != null && !rc.PtvTemperatureRamp.IsRampConstant())
            {
                int rampIdx = 1;
                for (int i = 0; i < rc.PtvTemperatureRamp.RampSteps.Count; i++)
                {
                    // The first step's target is also sent as the injector temperature.
                    if (i == 0)
                    {
                        temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefInject,
                            rc.PtvTemperatureRamp.RampSteps[i].TargetValue, string.Empty, 0));
                    }
                    // Entries needed for this step's hold time. Example: 450 gives (449.99 / 200)
                    // = 2 after truncation, plus 1, so 3 entries. The 0.01 keeps exact multiples
                    // from needing an extra entry: 200 gives 1 entry. A hold time of 0 truncates
                    // to 0 and still gives 1 entry.
                    int icmds =
                        (int)((rc.PtvTemperatureRamp.RampSteps[i].HoldTime - 0.01) /
                              PTVInletTemperatureHoldTimeFirmwareLimit) + 1;
                    // Entries are numbered from 1, so the last entry this step would use (rampIdx
                    // + icmds - 1) must not pass MaxRampNo + 1. A step that does not fit is not
                    // sent at all. An error is logged, and the steps after it are not sent either.
                    if (rampIdx + icmds - 1 <= (m_RampAttributes.MaxRampNo + 1))
                    {
                        for (int j = 1; j <= icmds; j++)
                        {
                            double totalTime;
                            if (j == icmds)
                            {
                                // The last entry gets the remainder: for 450, 450 - 2 × 200 = 50,
                                // after two entries of 200.
                                totalTime = rc.PtvTemperatureRamp.RampSteps[i].HoldTime -
                                            (icmds - 1) * PTVInletTemperatureHoldTimeFirmwareLimit;
                            }
                            else
                            {
                                totalTime = PTVInletTemperatureHoldTimeFirmwareLimit;
                            }
                            // Every entry produced for a step that has a successor carries the
                            // successor's rate.
                            if (i < rc.PtvTemperatureRamp.RampSteps.Count - 1)
                            {
                                temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefRate,
                                   rc.PtvTemperatureRamp.RampSteps[i + 1].Rate, "Temperature.RampNo", rampIdx));
                            }
                            else
                            {
                                // For the final step, the last entry gets rate 0 and any earlier
                                // split entries get rate 1.
                                if (j == icmds)
                                {
                                    temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefRate,
                                      0, "Temperature.RampNo", rampIdx));
                                }
                                else
                                {
                                    temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefRate,
                                      1, "Temperature.RampNo", rampIdx));
                                }
                            }

                            temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefNominal,
                             rc.PtvTemperatureRamp.RampSteps[i].TargetValue, "Temperature.RampNo", rampIdx));

                            temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefTotalTime,
                              totalTime, "Temperature.RampNo", rampIdx));
                            // Advances once per entry, so numbering continues across steps.
                            rampIdx++;
                        }
                    }
                    else
                    {
                        // Reports the highest entry number the ramp would need, next to MaxRampNo.
                        m_Owner.AuditMessage(AuditLevel.Error,
                                             String.Format(
                                                 ErrorMessages.CannotSendNonConstantPTVTemperatureRamp,
                                                 rampIdx + icmds - 2, m_RampAttributes.MaxRampNo));
                        break;
                    }
                }
            }
            else
            {
                // Constant or absent ramp: a single value comes from the run context; when it is
                // null, nothing is added past the initial resets.
                double? constValue = rc.GetInitialConstValueFromRamp(rc.PtvTemperatureRamp);
                if (constValue != null)
                {
                    int rampIdx = 1;
                    if (!rc.RunContext.IsManual)
                    {
                        temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefInject, constValue.Value,
                            string.Empty, 0));

                        // An initial program time uses a single entry with time 0; otherwise the
                        // program time in minutes is split like a hold time. Example: 500 gives 3
                        // entries of 200, 200 and 100.
                        int icmds = (rc.RunContext.ProgramTime.Initial) ? 1 :
                            (int)((rc.RunContext.ProgramTime.Minutes - 0.01) /
                              PTVInletTemperatureHoldTimeFirmwareLimit) + 1;
                        // Points the closing rate-0 instruction at the last entry.
                        rampIdx = icmds;

                        // When the entries do not fit, only a warning is logged; the injector
                        // temperature and the closing rate-0 instruction are still sent.
                        if (icmds <= (m_RampAttributes.MaxRampNo + 1))
                        {
                            for (int j = 1; j <= icmds; j++)
                            {
                                double totalTime;
                                if (j == icmds)
                                {
                                    totalTime = (rc.RunContext.ProgramTime.Initial) ? 0.0 :
                                        rc.RunContext.ProgramTime.Minutes - (icmds - 1) *
                                              PTVInletTemperatureHoldTimeFirmwareLimit;
                                }
                                else
                                {
                                    totalTime = PTVInletTemperatureHoldTimeFirmwareLimit;

                                    // Only non-final entries get rate 1 here; the final entry's
                                    // rate comes from the rate-0 instruction after the loop.
                                    temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefRate,
                                        1, "Temperature.RampNo", j));
                                }

                                temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefNominal,
                                    constValue.Value, "Temperature.RampNo", j));

                                temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefTotalTime,
                                    totalTime, "Temperature.RampNo", j));
                            }
                        }
                        else
                            m_Owner.AuditMessage(AuditLevel.Warning,
                                                 String.Format(
                                                     ErrorMessages.
                                                         CannotSendConstantPTVTemperatureRamp,
                                                     icmds - 1, m_RampAttributes.MaxRampNo));

                        temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefRate,
                            0, "Temperature.RampNo", rampIdx));
                    }
                    else
                    {
                        // Manual runs send only the injector temperature, with no numbered
                        // entries.
                        temperatureCmds.Add(new InstrumentInstruction(m_Owner, symDefInject, constValue.Value,
                            string.Empty, 0));
                    }
                }
            }

            return temperatureCmds;
        }

        #region ITRACE1110Module

        /// <summary>
        /// This method will return all associated GC modules for this DDK device.
        /// </summary>
        public IEnumerable<IGcModule> ChildModules
        {
            // Forwards to the temperature module, which must exist.
            get { return m_TemperatureModule.ChildModules; }
        }

        /// <summary>
        /// Execute module specific connect commands. 
        /// This method will be called during connect.
        /// </summary>
        /// <returns><b>True</b> on success otherwise <b>False</b></returns>
        public bool Connect()
        {
            // Forwards to the temperature module.
            return m_TemperatureModule.Connect();
        }

        /// <summary>
        /// This method will return all constraint controller for this DDK device.
        /// </summary>
        public IList<IConstraintController> ConstraintControllers
        {
            // Returns the temperature module's own list, so additions through this property change
            // that module.
            get { return m_TemperatureModule.ConstraintControllers; }
        }

        /// <summary>
        /// This method will return the DDK Device.
        /// </summary>
        public IDevice DDKDevice
        {
            get { return m_Owner; }
        }

        /// <summary>
        /// This method will be called during disconnect.
        /// Execute module specific disconnect commands. 
        /// </summary>
        /// <returns><b>True</b> on success otherwise <b>False</b></returns>
        public bool Disconnect()
        {
            // Forwards to the temperature module.
            return m_TemperatureModule.Disconnect();
        }

        /// <summary>
        /// This method can be called during sample preparation when a sample 
        /// is to be executed.
        /// This method can be called continuously during sample run
        /// Executes a constraint check for all properties controlled by this module's
        /// ConstraintManager. 
        /// </summary>
        /// <param name="runContext">the runcontext of the sample being prepared</param>
        public void ExecuteRunTimeChecks(IRunContext runContext)
        {
            if (null != m_TemperatureModule)
                m_TemperatureModule.ExecuteRunTimeChecks(runContext);
            // Runs even without a temperature module; AdditionalRampChecks checks for null itself.
            AdditionalRampChecks(runContext);
        }

        /// <summary>
        /// This method can be called during sample prepartion.
        /// Executes a constraint check for all properties controlled by this module's
        /// ConstraintManager. 
        /// </summary>
        /// <param name="runContext">the runcontext of the sample being prepared</param>
        public void ExecuteSemanticCheck(IRunContext runContext)
        {
            if (null != m_TemperatureModule)
                m_TemperatureModule.ExecuteSemanticCheck(runContext);
            // Same ramp checks as the run-time path.
            AdditionalRampChecks(runContext);
        }

        /// <summary>
        /// This method will be called during initalization of the DDK device driver.
        /// Module specific initializations are done here e.g getting of properties needed.
        /// </summary>
        /// <param name="driver">DDK Driver object</param>
        /// <param name="owner">DDK device</param>
        public void Init(IDriverInfo driver, IDevice owner)
        {
            if (null != m_TemperatureModule)
            {
                // Uses the owner passed to the constructor, not the owner parameter.
                IStruct temperatureStruct = m_Driver.GetStruct(m_Owner, "Temperature");
                m_TemperatureModule.Init(driver, m_Owner, temperatureStruct);

                if (null != m_PtvConfig && null != m_TemperatureModule)
                {
                    // Fills the limit properties with the config's defaults after the module has
                    // its struct.
                    m_TemperatureModule.ApplyDefaultValuesToLimitProperties(m_PtvConfig.TemperatureConfig);
                    if (null != m_TemperatureModule.RampHandler)
                        m_TemperatureModule.RampHandler.ExecuteHoldTimeCheckForConstantRamp = false;
                }
            }
        }

        /// <summary>
        /// Indicates whether the module is acquiring; always false.
        /// </summary>
        public bool IsAcquiring
        {
            // This module never reports acquisition.
            get { return false; }
        }

        /// <summary>
        /// The physical location (AutoSampler, Column compartment,...) of the module
        /// </summary>
        public Location Location
        {
            // No physical location is reported.
            get { return Location.None; }
        }


        /// <summary>
        /// Returns a string containing the reason(s) why the device is NOT ready.
        /// </summary>
        /// <returns>Not ready cause message string</returns>
        public string NotReadyCause()
        {
            // Forwards to the temperature module.
            string notReadyStr = m_TemperatureModule.NotReadyCause();

            return notReadyStr;
        }

        /// <summary>
        /// Check if the device is ready. If not the device cannot be used by the 
        /// autosampler for injecting a sample.
        /// </summary>
        /// <returns><b>true</b> if ready is set to <b>true</b> otherwise <b>false</b></returns>
        public bool ReadyForInject()
        {
            // Forwards to the temperature module.
            return m_TemperatureModule.ReadyForInject();
        }

        /// <summary>
        /// To retrieve all run parameters from a module
        /// </summary>
        /// <param name="methodParameters"> (out parameter) Upon Successful execution, 
        ///  the methodParameters list is filled with instructions having device, symbol, value and commandIdentifier.
        /// </param>
        /// <param name="rc">The current run context</param>
        /// <returns>True on success, false otherwise</returns>
        public bool GetMethodParameters(List<InstrumentInstruction> methodParameters, TRACERunContext rc)
        {
            // With a null list or context nothing is added, yet true is still returned.
            if (null != methodParameters && null != rc)
            {
                methodParameters.AddRange(GetRampParameters(rc));
            }

            return true;
        }

        #endregion ITRACE1110Module

        /// <summary>
        /// Logs warnings for a non-constant ramp in a manual run and for a ramp that needs more
        /// than MaxRampNo + 1 entries. It does not block execution.
        /// </summary>
        void AdditionalRampChecks(IRunContext runContext)
        {
            if (null != runContext && null != m_TemperatureModule)
            {
                if (null != m_TemperatureModule.RampHandler)
                {
                    Ramp ramp = m_TemperatureModule.RampHandler.ExtractRampFromRunContext(runContext);
                    if (null != ramp && null != ramp.RampSteps)
                    {
                        if (runContext.IsManual && !ramp.IsRampConstant())
                        {
                            m_Owner.AuditMessage(AuditLevel.Warning,
                                ErrorMessages.ManualExecutionOfRampNotSupported);
                        }
                        // Shifts the extracted ramp to start at time zero before hold times are
                        // counted.
                        ramp.AdjustRampToStartAtTimeZero();
                        int icmd = 0;
                        for (int i = 0; i < ramp.RampSteps.Count; i++)
                        {
                            // Same per-step entry count as GetRampParameters, summed over all
                            // steps. Example: hold times 450 and 100 give 3 + 1 = 4 entries.
                            icmd +=
                            (int)((ramp.RampSteps[i].HoldTime - 0.01) /
                                  PTVInletTemperatureHoldTimeFirmwareLimit) + 1;
                        }

                        // Here the overflow is only a warning, whereas GetRampParameters logs an
                        // error and stops sending steps.
                        if (icmd > (m_RampAttributes.MaxRampNo + 1))
                            m_Owner.AuditMessage(AuditLevel.Warning,
                                                     String.Format(
                                                         ErrorMessages.CannotSendNonConstantPTVTemperatureRamp,
                                                         icmd - 1, m_RampAttributes.MaxRampNo));
                    }
                }
            }
        }

    }
}
