/*
 * Runs a mixer frit diagnostic by driving the pump's flow through the shared flow handler module
 * and reporting progress through the test stage symbol inherited from
 * Pump4000_ModuleDiagnostic_Test. Init creates StartFlow and StopFlow commands plus three numeric
 * parameters, and sets the stage to 0. A successful test start sets flow to 0, sets stage 1 and
 * applies an initial pressure window. StartFlow then sets the requested flow (stage 2), StopFlow
 * sets it back to 0 (stage 3), and stopping the test writes 255 on abort or 254 otherwise.
 */
using Mivotor.Torrerix.Symbols;

using Mivotor.Pump4000Communication;

using CmHelpers;

using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
    internal class Pump4000_ModuleDiagnostic_MixerFritTest : Pump4000_ModuleDiagnostic_Test
    {
        #region members
        // control symbols
        private ICommand m_cmd_StartFlow;
        /// <summary>
        /// Required flow argument of StartFlow, typed with the flow handler's flow type so its unit
        /// matches that module.
        /// </summary>
        private Mivotor.Torrerix.Symbols.IDoubleParameter m_param_startFlow_Flow;

        private ICommand m_cmd_StopFlow;

        /// <summary>
        /// Parameters built in Init. This class only creates and registers them and never reads
        /// their values.
        /// </summary>
        private Pump4000_ParameterDouble m_prop_Pressure_FlowPhase_Max;
        private Pump4000_ParameterDouble m_prop_Duration_FlowPhase;
        private Pump4000_ParameterDouble m_prop_Start_FlowPhase;
        #endregion

        #region construction and destruction
        /// <summary>
        /// The flags below are base-class fields read by the shared start logic: this start takes
        /// eluents, no upper pressure limit and no pump block.
        /// </summary>
        internal Pump4000_ModuleDiagnostic_MixerFritTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
            : base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RS-Pump-MixerFritTest", internalModuleName, typeof(MixerFritTest_Status))
        {
            m_bStartHasEluent = true;
            m_bStartHasUpperLimit = false;
            m_bStartPumpBlock = false;
        }

        public override void Init(Pump4000_Driver driver, IDevice owner)
        {
            // The base Init must run first because it sets up DDKDevice, Driver, Cfg and the stage
            // symbol used below.
            base.Init(driver, owner);

            // create and init the symbols

            m_cmd_StartFlow = DDKDevice.CreateCommand(TestSymbolName + "StartFlow", Resources.HID_Diagnostics_StartFlow);

            m_param_startFlow_Flow = m_cmd_StartFlow.AddParameter("Flow", Resources.HID_Diagnostics_StartFlow_Flow, FlowHandlerModule.FlowType);
            // Setting Required makes StartFlow unusable without a flow value, but the handler
            // still checks for null.
            m_param_startFlow_Flow.Required = true;

            m_cmd_StartFlow.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.None;
            // Both commands use AuditLevel.None and have empty preflight handlers, so they take
            // effect only through OnCommand.
            m_cmd_StartFlow.OnCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_startFlow_OnCommand);
            m_cmd_StartFlow.OnPreflightCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_startFlow_OnPreflightCommand);

            m_cmd_StopFlow = DDKDevice.CreateCommand(TestSymbolName + "StopFlow", Resources.HID_Diagnostics_StopFlow);
            m_cmd_StopFlow.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.None;
            m_cmd_StopFlow.OnCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_stopFlow_OnCommand);
            m_cmd_StopFlow.OnPreflightCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_stopFlow_OnPreflightCommand);

            // Start and duration both allow 0 to 12 minutes with 3 decimal digits.
            m_prop_Start_FlowPhase = new Pump4000_ParameterDouble(DDK, owner, "Start_FlowPhase", Resources.HID_Start_FlowPhase, 0, 12, 3, Resources.unitMinute);
            m_prop_Start_FlowPhase.InitSymbol(Driver, "", Mivotor.Torrerix.Symbols.AuditLevel.None, false);

            m_prop_Duration_FlowPhase = new Pump4000_ParameterDouble(DDK, owner, "Duration_FlowPhase", Resources.HID_Duration_FlowPhase, 0, 12, 3, Resources.unitMinute);
            m_prop_Duration_FlowPhase.InitSymbol(Driver, "", Mivotor.Torrerix.Symbols.AuditLevel.None, false);

            // Digits, unit and range come from the pressure limit entries of the flow unit's
            // configuration, and fall back to 1 digit, "bar", 0 and 800 when the entries are
            // missing.
            int precDigits = Cfg.IntLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangePrecision", 1);

            string unit = Cfg.LimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "Unit", "bar");
            UnitConversion physUnitConversion = new UnitConversion();
            // The factor converts 1 bar into the configured unit, so the configured range limits
            // are scaled by it. With the defaults the unit is bar, the factor is 1 and the range
            // is 0 to 800.
            double convFac = physUnitConversion.PhysUnitConvert(UnitConversion.PhysUnitEnum.Pressure_bar, physUnitConversion.PhysUnitFindLatin(unit), 1);
            double minValue = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMinimum", 0) * convFac;
            double maxValue = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMaximum", 800) * convFac;

            // The unit text shown is the display name of the configured unit, so the range and its
            // label use the same unit.
            m_prop_Pressure_FlowPhase_Max = new Pump4000_ParameterDouble(DDK, owner, "Pressure_FlowPhase_Maximum", Resources.HID_Pressure_FlowPhase_Max, minValue, maxValue, precDigits, physUnitConversion.PhysUnitName(physUnitConversion.PhysUnitFindLatin(unit)));
            m_prop_Pressure_FlowPhase_Max.InitSymbol(Driver, "", Mivotor.Torrerix.Symbols.AuditLevel.None, false);

            // notify the system about changes in symbol values
            m_prop_testStage.Update(0);
        }

        public override bool Connect()
        {
            return true;
        }

        public override bool Disconnect()
        {
            return true;
        }

        public override bool ReadyForInject()
        {
            return true;
        }
        #endregion

        #region overrides

        /// <summary>
        /// Status packages are ignored. Stage changes come only from the start, stop and command
        /// handlers.
        /// </summary>
        public override void OnStatusChange(Pump4000ComPackage package)
        {

        }

        protected override void OnStartTest(RetentionTime startTime, bool success)
        {
            if (success)
            {
                // Flow is forced to 0 with the used eluents at start, so pumping begins only when
                // StartFlow arrives.
                FlowHandlerModule.OnSetExternalFlowAndComposition(startTime, 0, UsedEluentArray);

                m_prop_testStage.Update(1);

                //initial pressure limits
                const double MAX_INITIAL_PRESSURE_LIMIT_IN_BAR_FOR_RS = 700;
                const double MAX_INITIAL_PRESSURE_LIMIT_IN_BAR_FOR_LC = 400;
                // RS pumps that are not nano pumps get 0 to 700 bar, and every other pump gets 0
                // to 400 bar.
                SetPressureLimitsInBar(0, (Driver.IsRSPump && (!Driver.IsNanoPump)) ? MAX_INITIAL_PRESSURE_LIMIT_IN_BAR_FOR_RS : MAX_INITIAL_PRESSURE_LIMIT_IN_BAR_FOR_LC);
            }
        }

        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            if (m_prop_testStage.Value.HasValue)
            {
                // Stop does nothing while the stage is 0 (not started) or already 254/255, so a
                // second stop cannot overwrite the first outcome or resend flow.
                if ((m_prop_testStage.Value.Value != 255) &&
                    (m_prop_testStage.Value.Value != 254) &&
                    (m_prop_testStage.Value.Value != 0))
                {
                    if (abort)
                    {
                        m_prop_testStage.Update(255);
                    }
                    else
                    {
                        m_prop_testStage.Update(254);
                    }

                    // Flow goes back to 0 only for a test that passed the stage guard.
                    FlowHandlerModule.OnSetExternalFlowAndComposition(stopTime, 0, UsedEluentArray);
                }
            }
        }
        #endregion

        #region private void m_cmd_startFlow_OnPreflightCommand(CommandEventArgs args)
        private void m_cmd_startFlow_OnPreflightCommand(CommandEventArgs args)
        {

        }
        #endregion
        #region private void m_cmd_startFlow_OnCommand(CommandEventArgs args)
        /// <summary>
        /// Reads the flow argument, converts it from the flow type's unit to µL/min and hands it to
        /// the flow handler.
        /// </summary>
        private void m_cmd_startFlow_OnCommand(CommandEventArgs args)
        {
            IDoubleParameterValue param_flow = args.ParameterValue(m_param_startFlow_Flow) as IDoubleParameterValue;
            // If there are no used eluents, the argument is missing or the value is null, the
            // command changes nothing, including the stage.
            if ((UsedEluentArray != null) && (param_flow != null))
            {
                if (param_flow.Value != null)
                {
                    UnitConversion physUnitConversion = new UnitConversion();
                    // The factor converts 1 unit of the flow type into µL/min. If the flow type
                    // already uses µL/min, the factor is 1 and a value of 50 is sent as 50.
                    double convFac = physUnitConversion.PhysUnitConvert(physUnitConversion.PhysUnitFindName(FlowHandlerModule.FlowType.Unit), UnitConversion.PhysUnitEnum.Flow_muL_P_Min, 1.0);


                    // The stage moves to 2 before the flow is applied.
                    m_prop_testStage.Update(2);
                    FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, param_flow.Value.Value * convFac, UsedEluentArray);
                }
            }
        }

        private void m_cmd_startFlow_OnCommandCallback(Pump4000ComPackage package)
        {
            ECommunicationResults result = package.Result;
        }
        #endregion

        #region private void m_cmd_stopFlow_OnPreflightCommand(CommandEventArgs args)
        private void m_cmd_stopFlow_OnPreflightCommand(CommandEventArgs args)
        {

        }
        #endregion
        #region private void m_cmd_stopFlow_OnCommand(CommandEventArgs args)
        /// <summary>
        /// Unlike StartFlow this runs without checking UsedEluentArray, and it always moves the
        /// stage to 3.
        /// </summary>
        private void m_cmd_stopFlow_OnCommand(CommandEventArgs args)
        {
            FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0, UsedEluentArray);
            m_prop_testStage.Update(3);
        }
        #endregion
    }
}
