/*
 * Nano pump diagnostic tests that share one lifecycle with the base
 * Pump4000_ModuleDiagnostic_Test: Init sets the stage symbol to 0, a successful start sets stage 1
 * and optionally a pressure window, and stopping writes 255 on abort or 254 otherwise. The
 * viscosity, pressure sensor, solvent calibration and zero balance tests also add a SuppressRC
 * command. That command marks the preflight run data as a diagnostics run and sets a flag that
 * other code reads through SuppressRCWarnings. Each start clears that flag, and so does each stop
 * that passes the stage guard. None of these tests sends commands of its own or reacts to status
 * packages.
 */
using Mivotor.Torrerix.Symbols;

using Mivotor.Pump4000Communication;

using CmHelpers;

using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Start takes an optional upper pressure limit and no eluents. The test itself only tracks the
    /// stage and the SuppressRC flag.
    /// </summary>
    internal class Pump4000_ModuleDiagnostic_NanoCalcViscosityTest : Pump4000_ModuleDiagnostic_Test
    {
        #region members

        /// <summary>
        /// Set true by the SuppressRC command and cleared on start and on a guarded stop, so it
        /// stays true only for the run in which the command arrived.
        /// </summary>
        private bool m_supressRC;
        private ICommand m_cmd_SuppressRC;

        #endregion

        #region construction and destruction

        internal Pump4000_ModuleDiagnostic_NanoCalcViscosityTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
            : base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RSLCnano-Pump-ViscosityMeasurement", internalModuleName, typeof(NanoCalcViscosityTest_Status))
        {
            m_bStartHasEluent = false;
            m_bStartHasUpperLimit = true;
            // The upper limit is offered but not required, so OnStartTest must handle a missing
            // value.
            m_bStartUpperLimitRequired = false;
            m_bStartPumpBlock = false;
            m_supressRC = false;
        }

        public override void Init(Pump4000_Driver driver, IDevice owner)
        {
            // The base Init runs first because it provides DDKDevice and the stage symbol used
            // below.
            base.Init(driver, owner);

            // The command name is prefixed with the test's symbol name, so each test gets its own
            // SuppressRC command.
            m_cmd_SuppressRC = DDKDevice.CreateCommand(TestSymbolName + "SuppressRC", Resources.HID_Diagnostics_SuppressRC);
            m_cmd_SuppressRC.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.None;
            m_cmd_SuppressRC.OnCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRS_OnCommand);
            m_cmd_SuppressRC.OnPreflightCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRC_OnPreflightCommand);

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

        public override void OnStatusChange(Pump4000ComPackage package)
        {

        }

        /// <summary>
        /// Clearing the flag at start means a SuppressRC sent before the test started has no effect
        /// on this run.
        /// </summary>
        protected override void OnStartTest(RetentionTime startTime, bool success)
        {
            if (success)
            {
                m_supressRC = false;

                m_prop_testStage.Update(1);

                // Pressure limits are set only when a positive upper limit was supplied. With no
                // value or 0 the current limits are left unchanged.
                if (UsedUpperPressureLimit.HasValue)
                {
                    if (UsedUpperPressureLimit.Value > 0)
                    {
                        SetPressureLimits(0, UsedUpperPressureLimit.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The guard skips stage 0 and the final values 254/255, so repeated stops keep the first
        /// outcome.
        /// </summary>
        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            if (m_prop_testStage.Value.HasValue)
            {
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

                    // The flag is cleared only inside the guard, so a SuppressRC received after
                    // the test stopped stays true until the next start.
                    m_supressRC = false;
                }
            }
        }
        #endregion

        #region private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        /// <summary>
        /// Marks the run's flow handler preflight data as a diagnostics run. Nothing happens when
        /// there is no run context or its CustomData is of another type.
        /// </summary>
        private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext != null)
            {
                FlowHandlerPreflightData data = args.RunContext.CustomData as FlowHandlerPreflightData;

                if (data != null)
                    data.m_bIsDiagnosticsRun = true;
            }
        }
        #endregion
        #region private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        /// <summary>
        /// Sets the flag read through SuppressRCWarnings and touches nothing else.
        /// </summary>
        private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        {
            m_supressRC = true;
        }
        #endregion

        #region internal bool SuppressRCWarnings { get; }
        /// <summary>
        /// Read-only view of m_supressRC for other code.
        /// </summary>
        internal bool SuppressRCWarnings { get { return m_supressRC; } }
        #endregion
    }

    /// <summary>
    /// Same structure and behaviour as the viscosity test, but registered under its own symbol name
    /// and module string.
    /// </summary>
    internal class Pump4000_ModuleDiagnostic_NanoCalibratePressureSensorTest : Pump4000_ModuleDiagnostic_Test
    {
        #region members

        private bool m_supressRC;
        private ICommand m_cmd_SuppressRC;

        #endregion

        #region construction and destruction

        /// <summary>
        /// The status type passed here is NanoCalcViscosityTest_Status, the same one the viscosity
        /// test uses.
        /// </summary>
        internal Pump4000_ModuleDiagnostic_NanoCalibratePressureSensorTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
            : base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RSLCnano-Pump-PressureSensorTest", internalModuleName, typeof(NanoCalcViscosityTest_Status))
        {
            m_bStartHasEluent = false;
            m_bStartHasUpperLimit = true;
            m_bStartUpperLimitRequired = false;
            m_bStartPumpBlock = false;
            m_supressRC = false;
        }

        public override void Init(Pump4000_Driver driver, IDevice owner)
        {
            base.Init(driver, owner);

            // Registered under this test's symbol name, so it is separate from the viscosity
            // test's SuppressRC command.
            m_cmd_SuppressRC = DDKDevice.CreateCommand(TestSymbolName + "SuppressRC", Resources.HID_Diagnostics_SuppressRC);
            m_cmd_SuppressRC.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.None;
            m_cmd_SuppressRC.OnCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRS_OnCommand);
            m_cmd_SuppressRC.OnPreflightCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRC_OnPreflightCommand);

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

        public override void OnStatusChange(Pump4000ComPackage package)
        {

        }

        /// <summary>
        /// Same start logic as the viscosity test: clear the flag, set stage 1, and set pressure
        /// limits only for a positive upper limit.
        /// </summary>
        protected override void OnStartTest(RetentionTime startTime, bool success)
        {
            if (success)
            {
                m_supressRC = false;

                m_prop_testStage.Update(1);

                if (UsedUpperPressureLimit.HasValue)
                {
                    if (UsedUpperPressureLimit.Value > 0)
                    {
                        SetPressureLimits(0, UsedUpperPressureLimit.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Same stop guard as the viscosity test, including clearing the flag only for a test that
        /// was running.
        /// </summary>
        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            if (m_prop_testStage.Value.HasValue)
            {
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

                    m_supressRC = false;
                }
            }
        }
        #endregion

        #region private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        /// <summary>
        /// Handles a missing run context or foreign CustomData by doing nothing.
        /// </summary>
        private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext != null)
            {
                FlowHandlerPreflightData data = args.RunContext.CustomData as FlowHandlerPreflightData;

                if (data != null)
                    data.m_bIsDiagnosticsRun = true;
            }
        }
        #endregion
        #region private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        /// <summary>
        /// Only sets the flag. The preflight handler is what marks the run.
        /// </summary>
        private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        {
            m_supressRC = true;
        }
        #endregion

        #region internal bool SuppressRCWarnings { get; }
        internal bool SuppressRCWarnings { get { return m_supressRC; } }
        #endregion
    }

    /// <summary>
    /// Has no SuppressRC command or flag and only moves the stage symbol.
    /// </summary>
    internal class Pump4000_ModuleDiagnostic_NanoDetailedLeakTest : Pump4000_ModuleDiagnostic_Test
    {
        #region construction and destruction

        /// <summary>
        /// m_bStartUpperLimitRequired is not set here, so this test keeps whatever value the base
        /// class gives it.
        /// </summary>
        internal Pump4000_ModuleDiagnostic_NanoDetailedLeakTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
            : base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RSLCnano-Pump-DetailedLeakTest", internalModuleName, typeof(NanoDetailedLeakTest_Status))
        {
            m_bStartHasEluent = false;
            m_bStartHasUpperLimit = true;
            m_bStartPumpBlock = false;
        }

        public override void Init(Pump4000_Driver driver, IDevice owner)
        {
            base.Init(driver, owner);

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

        public override void OnStatusChange(Pump4000ComPackage package)
        {

        }

        /// <summary>
        /// Stage 1 and the optional pressure window from a positive upper limit are the only
        /// effects of a successful start.
        /// </summary>
        protected override void OnStartTest(RetentionTime startTime, bool success)
        {
            if (success)
            {
                m_prop_testStage.Update(1);

                if (UsedUpperPressureLimit.HasValue)
                {
                    if (UsedUpperPressureLimit.Value > 0)
                    {
                        SetPressureLimits(0, UsedUpperPressureLimit.Value);
                    }
                }
            }
        }

        /// <summary>
        /// With no flag to reset, the stop only writes 255 or 254 after the stage guard.
        /// </summary>
        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            if (m_prop_testStage.Value.HasValue)
            {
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
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Follows the viscosity test pattern with its own module string and status type.
    /// </summary>
    internal class Pump4000_ModuleDiagnostic_NanoSolventCalibrationTest : Pump4000_ModuleDiagnostic_Test
    {
        #region members

        private bool m_supressRC;
        private ICommand m_cmd_SuppressRC;

        #endregion

        #region construction and destruction

        internal Pump4000_ModuleDiagnostic_NanoSolventCalibrationTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
            : base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RSLCnano-Pump-SolventCalibration", internalModuleName, typeof(NanoSolventCalibration_Status))
        {
            m_bStartHasEluent = false;
            m_bStartHasUpperLimit = true;
            m_bStartUpperLimitRequired = false;
            m_bStartPumpBlock = false;
            m_supressRC = false;
        }

        public override void Init(Pump4000_Driver driver, IDevice owner)
        {
            base.Init(driver, owner);

            // Creates this test's own SuppressRC command, which sets the flag on execution and
            // marks the preflight data.
            m_cmd_SuppressRC = DDKDevice.CreateCommand(TestSymbolName + "SuppressRC", Resources.HID_Diagnostics_SuppressRC);
            m_cmd_SuppressRC.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.None;
            m_cmd_SuppressRC.OnCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRS_OnCommand);
            m_cmd_SuppressRC.OnPreflightCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRC_OnPreflightCommand);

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

        public override void OnStatusChange(Pump4000ComPackage package)
        {

        }

        /// <summary>
        /// Clears the flag before stage 1 so each calibration run starts without suppression.
        /// </summary>
        protected override void OnStartTest(RetentionTime startTime, bool success)
        {
            if (success)
            {
                m_supressRC = false;

                m_prop_testStage.Update(1);

                if (UsedUpperPressureLimit.HasValue)
                {
                    if (UsedUpperPressureLimit.Value > 0)
                    {
                        SetPressureLimits(0, UsedUpperPressureLimit.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The flag is reset only when the stage was neither 0 nor already 254/255.
        /// </summary>
        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            if (m_prop_testStage.Value.HasValue)
            {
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

                    m_supressRC = false;
                }
            }
        }
        #endregion

        #region private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        /// <summary>
        /// Sets m_bIsDiagnosticsRun only when the run context carries FlowHandlerPreflightData.
        /// </summary>
        private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext != null)
            {
                FlowHandlerPreflightData data = args.RunContext.CustomData as FlowHandlerPreflightData;

                if (data != null)
                    data.m_bIsDiagnosticsRun = true;
            }
        }
        #endregion
        #region private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        /// <summary>
        /// Later reads of SuppressRCWarnings return true until the next start or guarded stop.
        /// </summary>
        private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        {
            m_supressRC = true;
        }
        #endregion

        #region internal bool SuppressRCWarnings { get; }
        internal bool SuppressRCWarnings { get { return m_supressRC; } }
        #endregion
    }

    /// <summary>
    /// Follows the viscosity test pattern with its own module string and status type.
    /// </summary>
    internal class Pump4000_ModuleDiagnostic_NanoZeroBalanceTest : Pump4000_ModuleDiagnostic_Test
    {
        #region members

        private bool m_supressRC;
        private ICommand m_cmd_SuppressRC;
        #endregion

        #region construction and destruction

        internal Pump4000_ModuleDiagnostic_NanoZeroBalanceTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
            : base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RSLCnano-Pump-ZeroBalance", internalModuleName, typeof(NanoZeroBalance_Status))
        {
            m_bStartHasEluent = false;
            m_bStartHasUpperLimit = true;
            m_bStartUpperLimitRequired = false;
            m_bStartPumpBlock = false;
            m_supressRC = false;
        }

        public override void Init(Pump4000_Driver driver, IDevice owner)
        {
            base.Init(driver, owner);

            // Creates this test's SuppressRC command with AuditLevel.None, the same as the others.
            m_cmd_SuppressRC = DDKDevice.CreateCommand(TestSymbolName + "SuppressRC", Resources.HID_Diagnostics_SuppressRC);
            m_cmd_SuppressRC.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.None;
            m_cmd_SuppressRC.OnCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRS_OnCommand);
            m_cmd_SuppressRC.OnPreflightCommand += new Mivotor.Torrerix.Symbols.CommandEventHandler(m_cmd_suppressRC_OnPreflightCommand);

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

        public override void OnStatusChange(Pump4000ComPackage package)
        {

        }

        /// <summary>
        /// Same start sequence: reset the flag, set stage 1, and set pressure limits 0 to the upper
        /// limit only if that limit is positive.
        /// </summary>
        protected override void OnStartTest(RetentionTime startTime, bool success)
        {
            if (success)
            {
                m_supressRC = false;

                m_prop_testStage.Update(1);

                if (UsedUpperPressureLimit.HasValue)
                {
                    if (UsedUpperPressureLimit.Value > 0)
                    {
                        SetPressureLimits(0, UsedUpperPressureLimit.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Stop writes 255 on abort and 254 otherwise, and clears the flag, but only for a test in
        /// progress.
        /// </summary>
        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            if (m_prop_testStage.Value.HasValue)
            {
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

                    m_supressRC = false;
                }
            }
        }
        #endregion

        #region private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        /// <summary>
        /// Has no effect without a run context or when CustomData is not FlowHandlerPreflightData.
        /// </summary>
        private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext != null)
            {
                FlowHandlerPreflightData data = args.RunContext.CustomData as FlowHandlerPreflightData;

                if (data != null)
                    data.m_bIsDiagnosticsRun = true;
            }
        }
        #endregion
        #region private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        /// <summary>
        /// Only sets the flag that SuppressRCWarnings returns.
        /// </summary>
        private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
        {
            m_supressRC = true;
        }
        #endregion

        #region internal bool SuppressRCWarnings { get; }
        internal bool SuppressRCWarnings { get { return m_supressRC; } }
        #endregion
    }
}
