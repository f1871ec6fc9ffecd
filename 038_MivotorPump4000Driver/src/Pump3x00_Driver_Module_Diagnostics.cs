/*
 * Builds and drives the pump's diagnostics. It creates a child device named after the owner plus
 * "_Diagnostics", a writable comment property on it, and a queue of test modules chosen by the
 * flow handler type. Init fills the queue, initialises each test on the child device and wires its
 * stop and error events. Connect, Disconnect, ReadyForInject and OnStatusChange then fan out to
 * every queued test in order, and DiagnosticsCallbackArguments carries a run context and optional
 * degasser values to event handlers. The degasser vacuum test is one such module: starting it
 * stops external flow and sets pressure limits, and stopping a running one records Abort or Error.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Simple EventArgs descendant class to carry the symbol of MeasureDevice to the event handler
    /// </summary>
    public class DiagnosticsCallbackArguments : EventArgs
    {
        /// <summary>
        /// The optional values stay null with the single-argument constructor and are set only by
        /// the four-argument one.
        /// </summary>
        private IRunContext m_rc;
        private int? m_eluent;
        private int? m_pumpBlock;
        private double? m_pressUpperLimit;

        public IRunContext RunContext
        {
            get { return this.m_rc; }
        }

        public int? Eluent
        {
            get { return this.m_eluent; }
        }

        public int? PumpBlock
        {
            get { return this.m_pumpBlock; }
        }

        public double? UpperPressureLimit
        {
            get { return this.m_pressUpperLimit; }
        }

        /// <summary>
        /// Constructor, keeps the values in a DiagnosticsCallbackArguments instance
        /// </summary>
        /// <param name="rc">The RunContext under which run the event occured</param>
        public DiagnosticsCallbackArguments(IRunContext rc)
        {
            // Eluent, pump block and upper limit remain null here.
            this.m_rc = rc;
        }

        /// <summary>
        /// Constructor, keeps the values in a DiagnosticsCallbackArguments instance
        /// </summary>
        /// <param name="rc">The RunContext under which run the event occured</param>
        /// <param name="eluent">eluent selected - for DegasserVacuum test</param>
        /// <param name="pumpBlock">pump block selected - for DegasserVacuum test</param>
        /// <param name="upperPressureLimit">upper pressure limit - for DegasserVacuum test</param>
        public DiagnosticsCallbackArguments(IRunContext rc, int eluent, int pumpBlock, double upperPressureLimit)
        {
            this.m_rc = rc;
            m_eluent = eluent;
            m_pumpBlock = pumpBlock;
            m_pressUpperLimit = upperPressureLimit;
        }
    }
    
    /// <summary>
    /// Baseclass for the Pump's Diagnostics
    /// aka performing a module diagnostics test
    /// </summary>
    internal class Pump4000_ModuleDiagnosticsHandler : IPump4000_Module
    {
        private Pump4000_Driver m_Driver;                       // BaseClass -> Pump4000_Driver
        /// <summary>
        /// DDK and Cfg return null until Init stores the driver.
        /// </summary>
        private IDDK DDK
        {
            get
            {
                if (this.m_Driver == null)
                    return null;

                return this.m_Driver.DDK;
            }
        }

        private ConfigurationParser Cfg
        {
            get
            {
                if (this.m_Driver == null)
                    return null;

                return this.m_Driver.Cfg;
            }
        }

        private IDevice m_DDKDevice;                       // Device in the Diagnostics instrument
        /// <summary>
        /// Built from the flow index, so index 2 gives "Flow2". It is passed to every test as its
        /// internal module name.
        /// </summary>
        private String m_internalPumpUnitName;

        /// <summary>
        /// The queue is only enumerated, never dequeued. Enqueue order is the order in which tests
        /// are initialised and called.
        /// </summary>
        private Queue<IPump4000_DiagnosticTestModule> m_testModuleQueue;  // Queue consisting of the Pump's diagnostics tests            
        private Pump4000_ModuleDiagnostic_ExternalTest m_externalTest;
        private Pump4000_ModuleDiagnostic_GeneralLeakTest m_generalLeakTest;
        private Pump4000_ModuleDiagnostic_DetailedLeakTest m_detailedLeakTest;
        private Pump4000_ModuleDiagnostic_PerformanceTest m_performanceTest;
        private Pump4000_ModuleDiagnostic_DegasserVacuumTest m_degasserVacuumTest;
        private Pump4000_ModuleDiagnostic_MixerFritTest m_mixerFritTest;
        private Pump4000_ModuleDiagnostic_NanoCalcViscosityTest m_viscosityTest;
        private Pump4000_ModuleDiagnostic_NanoCalibratePressureSensorTest m_calibratePressureSensorTest;
        private Pump4000_ModuleDiagnostic_NanoSolventCalibrationTest m_solventCalibrationTest;
        private Pump4000_ModuleDiagnostic_NanoZeroBalanceTest m_zeroBalanceTest;
        private Pump4000_ModuleDiagnostic_NanoDetailedLeakTest m_nanoDetailedLeakTest;

        private IStringProperty   m_prop_diagnosticsComment;    // Comment field for the diagnostics test

        private IPump4000_FlowHandlerModule m_moduleFlowHandler;

        internal IPump4000_FlowHandlerModule FlowHandlerModule
        {
            get { return m_moduleFlowHandler; }
        }

        internal string FlowUnitInternalName
        {
            get { return m_moduleFlowHandler.FlowUnitInternalName; }
        }

        /// <summary>
        /// Only stores the flow handler and prepares the name and the queue. Device and property
        /// objects are created in Init.
        /// </summary>
        internal Pump4000_ModuleDiagnosticsHandler(IPump4000_FlowHandlerModule moduleFlowHandler)
        {
            m_moduleFlowHandler = moduleFlowHandler;

            m_internalPumpUnitName = String.Format("Flow{0:d}", moduleFlowHandler.FlowIndex);
            m_testModuleQueue = new Queue<IPump4000_DiagnosticTestModule>();
        }

        #region IPump_Module Interface

        /// <summary>
        /// Initializes module
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            // Must come first, because the DDK property reads through m_Driver and would return
            // null otherwise.
            this.m_Driver = driver;

            // Create the child-child device for the module
            this.m_DDKDevice = DDK.CreateDeviceOnInstrument(((ISymbol)owner).Name + "_Diagnostics", Resources.HID_Diagnostics, owner.InstrumentMap);
            this.m_DDKDevice.SetOwner(owner);
            this.m_DDKDevice.AuditLevel = Torrerix.Symbols.AuditLevel.ExclAllFromAuditTrail;

            ITypeString ttStringWithLimit = DDK.CreateString(255);

            // A 255-character comment property that clients can write.
            this.m_prop_diagnosticsComment = this.m_DDKDevice.CreateProperty("DiagnosticComment", Resources.HID_DiagnosticComment, ttStringWithLimit);
            this.m_prop_diagnosticsComment.Writeable = true;
            m_prop_diagnosticsComment.AuditLevel = Torrerix.Symbols.AuditLevel.ExclAllFromAuditTrail;

            this.m_prop_diagnosticsComment.OnSetProperty += new SetPropertyEventHandler(m_diagnosticsComment_OnSetProperty);

            // The external test is queued for every flow handler type.
            this.m_externalTest = new Pump4000_ModuleDiagnostic_ExternalTest(this, Resources.HID_Diagnostics_ExternalTest, "External", this.m_internalPumpUnitName);
            if (this.m_externalTest != null)
                this.m_testModuleQueue.Enqueue(this.m_externalTest);

            // Capillary flow gets the leak, performance, degasser and mixer frit tests. Any other
            // type gets the nano set, split on NanoWithProFlowFlowmeter.
            if (m_moduleFlowHandler.FlowHandlerType == FlowHandlerTypes.CapillaryFlow)
            {
                this.m_generalLeakTest = new Pump4000_ModuleDiagnostic_GeneralLeakTest(this, Resources.HID_Diagnostics_GeneralLeakTest, "GeneralLeak", this.m_internalPumpUnitName);
                if (this.m_generalLeakTest != null)
                    this.m_testModuleQueue.Enqueue(this.m_generalLeakTest);

                this.m_detailedLeakTest = new Pump4000_ModuleDiagnostic_DetailedLeakTest(this, Resources.HID_Diagnostics_DetailedLeakTest, "DetailedLeak", this.m_internalPumpUnitName);
                if (this.m_detailedLeakTest != null)
                    this.m_testModuleQueue.Enqueue(this.m_detailedLeakTest);

                this.m_performanceTest = new Pump4000_ModuleDiagnostic_PerformanceTest(this, Resources.HID_Diagnostics_PerformanceTest, "Performance", this.m_internalPumpUnitName);
                if (this.m_performanceTest != null)
                    this.m_testModuleQueue.Enqueue(this.m_performanceTest);

                this.m_degasserVacuumTest = new Pump4000_ModuleDiagnostic_DegasserVacuumTest(this, Resources.HID_Diagnostics_DegasserVacuumTest, "DegasserVacuum", this.m_internalPumpUnitName);
                if (this.m_degasserVacuumTest != null)
                    this.m_testModuleQueue.Enqueue(this.m_degasserVacuumTest);

                this.m_mixerFritTest = new Pump4000_ModuleDiagnostic_MixerFritTest(this, Resources.HID_Diagnostics_MixerFritTest, "MixerFrit", this.m_internalPumpUnitName);
                if (this.m_mixerFritTest != null)
                    this.m_testModuleQueue.Enqueue(this.m_mixerFritTest);

            }
            else
            {
                if (m_Driver.NanoWithProFlowFlowmeter)
                {
                    this.m_solventCalibrationTest = new Pump4000_ModuleDiagnostic_NanoSolventCalibrationTest(this, Resources.HID_Diagnostics_NanoSolventCalibrationTest, "NanoSolventCalibration", this.m_internalPumpUnitName);
                    if (this.m_solventCalibrationTest != null)
                        this.m_testModuleQueue.Enqueue(this.m_solventCalibrationTest);

                    this.m_zeroBalanceTest = new Pump4000_ModuleDiagnostic_NanoZeroBalanceTest(this, Resources.HID_Diagnostics_NanoZeroBalanceTest, "NanoZeroBalanceTest", this.m_internalPumpUnitName);
                    if (this.m_zeroBalanceTest != null)
                        this.m_testModuleQueue.Enqueue(this.m_zeroBalanceTest);
                }
                else
                {
                    this.m_viscosityTest = new Pump4000_ModuleDiagnostic_NanoCalcViscosityTest(this, Resources.HID_Diagnostics_CalculateViscosityTest, "DetermineViscosity", this.m_internalPumpUnitName);
                    if (this.m_viscosityTest != null)
                        this.m_testModuleQueue.Enqueue(this.m_viscosityTest);

                    this.m_calibratePressureSensorTest = new Pump4000_ModuleDiagnostic_NanoCalibratePressureSensorTest(this, Resources.HID_Diagnostics_CalibratePressSensorTest, "CalibratePressSensor", this.m_internalPumpUnitName);
                    if (this.m_calibratePressureSensorTest != null)
                        this.m_testModuleQueue.Enqueue(this.m_calibratePressureSensorTest);

                }

                // The nano detailed leak test is added in both nano branches, after the
                // branch-specific tests.
                this.m_nanoDetailedLeakTest = new Pump4000_ModuleDiagnostic_NanoDetailedLeakTest(this, Resources.HID_Diagnostics_NanoDetailedLeakTest, "NanoDetailedLeakTest", this.m_internalPumpUnitName);
                if (this.m_nanoDetailedLeakTest != null)
                    this.m_testModuleQueue.Enqueue(this.m_nanoDetailedLeakTest);
            }

            // Each test is initialised against the child device, and its stop and error events
            // both go to OnTestStop.
            foreach (IPump4000_DiagnosticTestModule tm in this.m_testModuleQueue)
            {
                if (tm == null)
                    continue;

                // Initialize the Test stuff
                tm.Init(driver, this.m_DDKDevice);

                // Register the Callback delegates
                tm.OnStop += new DiagnosticStopCallbackEventHandler(OnTestStop);
                tm.OnError += new DiagnosticStopCallbackEventHandler(OnTestStop);
            }
        }

        /// <summary>
        /// Connects module driver
        /// </summary>
        /// <returns>True if successful</returns>
        public bool Connect()
        {
            bool connectedSucceeded = true;

            foreach (IPump4000_DiagnosticTestModule tm in this.m_testModuleQueue)
            {
                if (tm == null)
                    continue;

                // Because &= does not short-circuit, tm.Connect() runs for every test even after
                // one fails. The result is true only if all succeed, and stays true when the queue
                // is empty.
                connectedSucceeded &= tm.Connect();
            }

            return connectedSucceeded;
        }
        
        /// <summary>
        /// Disconnect module driver
        /// </summary>
        /// <returns>True if successful</returns>
        public bool Disconnect()
        {
            bool disconnectedSucceeded = true;

            foreach (IPump4000_DiagnosticTestModule tm in this.m_testModuleQueue)
            {
                if (tm == null)
                    continue;

                // Same pattern: every test is disconnected, and any single failure makes the
                // result false.
                disconnectedSucceeded &= tm.Disconnect();
            }

            return disconnectedSucceeded;
        }

        /// <summary>
        /// Send we are READY to package to module
        /// </summary>
        /// <returns>True if successful</returns>
        public bool ReadyForInject()
        {
            bool readyForInjectSucceeded = true;

            foreach (IPump4000_DiagnosticTestModule tm in this.m_testModuleQueue)
            {
                if (tm == null)
                    continue;

                // Same pattern: every test is told READY, and any failure makes the result false.
                readyForInjectSucceeded &= tm.ReadyForInject();
            }

            return readyForInjectSucceeded;
        }

        ///<summary>
        /// Stub, used only for RSP - Because the Diagnostics have no child modules
        ///</summary>
        public string ModuleName()
        {
            return "";
        }
        #endregion

        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            foreach (IPump4000_DiagnosticTestModule tm in this.m_testModuleQueue)
            {
                if (tm == null)
                    continue;

                // Forwards each status package to every test in queue order.
                tm.OnStatusChange(package);
            }
        }

        /// <summary>
        /// Overwritten Function - for Port_User interface
        /// called if instrument gets disconnected because of whatever reason
        /// </summary>
        /// <param name="port"></param>
        public void OnRevoked(IPort_User port)
        {
        }
        #region Properties

        #region DiagnosticsProperties Eventfunctions
        /// <summary>
        /// Null or empty input is stored as an empty string, and any other text is stored as given.
        /// </summary>
        private void m_diagnosticsComment_OnSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs Stringargs = args as SetStringPropertyEventArgs;

            if (Stringargs != null)
            {
                if (!String.IsNullOrEmpty(Stringargs.NewValue))
                {
                    this.m_prop_diagnosticsComment.Update(Stringargs.NewValue);
                }
                else
                {
                    this.m_prop_diagnosticsComment.Update("");
                }
            }
        }

        #endregion DiagnosticsProperties

        /// <summary>
        /// Receives both stop and error events from every test, and takes no action.
        /// </summary>
        private void OnTestStop(object sender, DiagnosticsCallbackArguments args)
        {
        }

        #endregion
    }

    internal class Pump4000_ModuleDiagnostic_DegasserVacuumTest : Pump4000_ModuleDiagnostic_Test
    {
        /// <summary>
        /// Passes a fixed module string and the DegasserVacuumTest_Status type to the base. The
        /// three flags turn off the eluent, upper-limit and pump-block start sections.
        /// </summary>
        internal Pump4000_ModuleDiagnostic_DegasserVacuumTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, 
                                        String testName, 
                                        String testSymbolName,
                                        String internalModuleName )
            : base(diagnosticsHandler, testName, testSymbolName, 
                "UltiMate-3X00RS-Pump-DegasserVacuumTest", 
                    internalModuleName, 
                    typeof(DegasserVacuumTest_Status))
        {
            // These variables specify whether or not there will be a corresponding variable section in the control method - for DegasserVacuum test there won't be any
            m_bStartHasEluent = false;
            m_bStartHasUpperLimit = false;
            m_bStartPumpBlock = false;
        }

        /// <summary>
        /// After base initialisation the stage property is set to Undefined. OnStopTest treats that
        /// stage as not started.
        /// </summary>
        public override void Init(Pump4000_Driver driver, IDevice owner)
        {
            base.Init(driver, owner);

            // Some special initialization
            this.m_prop_testStage.Update((int)DegasserVacuumTest_Status.Undefined);
        }

        #region IPump4000_DiagnosticTest

        /// <summary>
        /// Connect, Disconnect and ReadyForInject report success without contacting the pump, so
        /// this test never makes the handler's combined result false.
        /// </summary>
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
        #endregion IPump4000_DiagnosticTest

        /// <summary>
        /// Status packages are ignored by this test.
        /// </summary>
        public override void OnStatusChange(Pump4000ComPackage package)
        {
        }

        /// <summary>
        /// Overwritten Function - On Test 'start'
        ///     performs the following steps
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="success">diagnostics was started successfully</param>
        protected override void OnStartTest(RetentionTime startTime, bool success)
        {
            // When the start failed, nothing is changed and the stage keeps its previous value.
            if (success)
            {
                // External flow is set to 0 at startTime before the stage shows Startphase.
                FlowHandlerModule.OnSetExternalFlow(startTime, 0.0);
                this.m_prop_testStage.Update((int)DegasserVacuumTest_Status.Startphase);
                // The lower limit is 0. The upper limit is 700 bar for an RS pump that is not a
                // nano pump, and 400 bar otherwise.
                SetPressureLimitsInBar(0.0, Driver.IsRSPump && !Driver.IsNanoPump ? 700.0 : 400.0);
            }
        }

        /// <summary>
        /// Overwritten Function - On Test 'stop'
        ///     performs the following steps
        /// </summary>
        /// <param name="stopTime">time of the stop event</param>
        /// <param name="abort">YES/NO - abort means that CORE has stopped the TEST, otherwise normal NORMAL_STOP or ERROR</param>
        /// <param name="broadcast">YES/NO - send out the requesst or do nothing</param>
        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            // DiagnosticResult and DegasserVacuumTest_Status values share this integer property,
            // so they are compared as ints. Only a started test that hasn't already ended (stage
            // not Abort, Error or Undefined) is changed, so a second stop call does nothing.
            if (this.m_prop_testStage.Value != null)
            {
                if( (this.m_prop_testStage.Value != (int)DiagnosticResult.Abort) &&
                    (this.m_prop_testStage.Value != (int)DiagnosticResult.Error) &&
                    (this.m_prop_testStage.Value != (int)DegasserVacuumTest_Status.Undefined)
                  )
                {

                    // When abort is true the stage becomes Abort, and any other stop records
                    // Error. In both cases external flow is then set to 0 at stopTime.
                    if (abort)
                        this.m_prop_testStage.Update((int)DiagnosticResult.Abort);
                    else
                        this.m_prop_testStage.Update((int)DiagnosticResult.Error);

                    FlowHandlerModule.OnSetExternalFlow(stopTime, 0.0);
                }
            }
        }
    }

}
