/*
 * Provides the shared machinery for one pump diagnostic test. Init registers StartTest, EndTest
 * and AbortTest commands and TestResult and TestStage properties on the DDK device, and subclasses
 * supply the test logic through the abstract OnStartTest and OnStopTest hooks. Starting sends
 * DiagnosticMode 1 to the flow unit, and the reply callback reports the outcome, calls OnStartTest
 * and raises OnStart. Stop and abort call OnStopTest, raise OnStop or OnError, and send
 * DiagnosticMode 0; that reply clears the chosen eluent, block and limit and frees the run. A
 * static instance number shared by all tests records which test holds the run, and a static status
 * drives the blocking cam-move helpers.
 */
using System;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
    internal abstract class Pump4000_ModuleDiagnostic_Test : IPump4000_DiagnosticTestModule
    {
        public abstract bool Connect();
        public abstract bool Disconnect();
        public abstract bool ReadyForInject();
        public abstract void OnStatusChange(Pump4000ComPackage package);

        protected abstract void OnStartTest(RetentionTime startTime, bool success);
        protected abstract void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast);

        /// <summary>
        /// This counter is shared by all instances and each constructor increments it, so instance
        /// numbers start at 1 and 0 can mean that no test holds the run.
        /// </summary>
        private static int m_sNumberOfInstances = 0;
        /// <summary>
        /// Holds the number of the instance that owns the current diagnostic run, or 0 when none
        /// does. The start command sets it, and only the DiagnosticMode 0 reply resets it to 0.
        /// </summary>
        private static int m_sDiagnosticRunInstance = 0;
        /// <summary>
        /// Status of the last cam-move command, shared by all tests, so a new move is refused while
        /// any test's move is Sent or ReceivedBusy. It starts as Finished so that the first move
        /// can be sent.
        /// </summary>
        private static OnMoveSpecialPositionStatus m_moveCommandStatus = OnMoveSpecialPositionStatus.Finished;

        Pump4000_Driver m_Driver;
        IDevice m_DDKDevice;
        
        Pump4000_ModuleDiagnosticsHandler m_diagnosticsHandler;

        string m_testName;
        string m_testSymbolName;
        string m_xslTestName;
        string m_internalFlowUnitName;

        int m_thisInstance;

        /// <summary>
        /// These flags decide which parameters Init adds to the start command, so a subclass must
        /// set them before Init runs. The constructor defaults to no eluent, no pump block and no
        /// upper limit, with the limit marked required if it is added.
        /// </summary>
        protected bool m_bStartHasUpperLimit;
        protected bool m_bStartUpperLimitRequired;
        protected bool m_bStartHasEluent;
        protected bool m_bStartPumpBlock;
        /// <summary>
        /// Factor from the configured pressure unit to pascal, computed in Init when an upper-limit
        /// parameter exists. It stays 1.0 if the unit does not convert to pascal.
        /// </summary>
        double m_pressConvertFactor;

        protected ICommand m_cmd_startTest;
        IIntParameter m_eluentPar;
        IIntParameter m_pumpBlockPar;
        IDoubleParameter m_uppPressPar;

        protected ICommand m_cmd_abortTest;
        protected ICommand m_cmd_stopTest;
        
        protected IIntProperty m_prop_testResult;
        protected IIntProperty m_prop_testStage;
        Type m_stageEnumType;

        /// <summary>
        /// m_usedEluent, m_usedEluentArray, m_usedBlock and m_usedUpperLimit hold the values chosen
        /// at start. The start command fills them and the DiagnosticMode 0 reply sets them back to
        /// null.
        /// </summary>
        int? m_usedEluent;
        double[] m_usedEluentArray;
        int? m_usedBlock;
        bool m_isExternalTest;
        double? m_usedUpperLimit;


        /// <summary>
        /// Retention time and run context of the pending start, stop or abort, kept so that the
        /// hooks and events can report them. Each pair is cleared once its event has been raised.
        /// </summary>
        RetentionTime m_startRetention;
        IRunContext m_startRunContext;
        RetentionTime m_stopRetention;
        IRunContext m_stopRunContext;
        RetentionTime m_abortRetention;
        IRunContext m_abortRunContext;


        /// <summary>
        /// True while any instance holds the run, because the owner number is static.
        /// </summary>
        internal static bool InDiagnosticRun => m_sDiagnosticRunInstance != 0;
        protected int? UsedEluent => m_usedEluent;
        protected double[] UsedEluentArray => m_usedEluentArray;
        protected int? UsedPumpBlock => m_usedBlock;
        protected double? UsedUpperPressureLimit => m_usedUpperLimit;
        protected bool IsExternal { set { m_isExternalTest = value; } }

        protected Pump4000_Driver Driver => m_Driver;
        protected IDDK DDK => m_Driver?.DDK;
        protected ConfigurationParser Cfg => m_Driver?.Cfg;
        /// <summary>
        /// Symbol names are built from the test symbol name, an underscore and a suffix, giving
        /// names such as name_StartTest.
        /// </summary>
        protected string TestSymbolName => m_testSymbolName + "_";
        protected string InternalFlowUnitName => m_internalFlowUnitName;
        protected Pump4000_ModuleDiagnosticsHandler DiagnosticsHandler => m_diagnosticsHandler;
        protected IPump4000_FlowHandlerModule FlowHandlerModule => m_diagnosticsHandler.FlowHandlerModule;
        
        internal Pump4000_ModuleDiagnostic_Test(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string xslTestName, string internalFlowUnitName, Type stageType)
        {
            this.m_diagnosticsHandler = diagnosticsHandler;

            this.m_testName = testName;
            this.m_testSymbolName = testSymbolName;
            this.m_xslTestName = xslTestName;
            this.m_internalFlowUnitName = internalFlowUnitName;

            this.m_bStartHasEluent = false;
            this.m_bStartHasUpperLimit = false;
            this.m_bStartUpperLimitRequired = true;
            this.m_bStartPumpBlock = false;

            this.m_usedEluent = null;
            this.m_usedUpperLimit = null;
            this.m_usedBlock = null;

            this.m_usedEluentArray = null;
            this.m_isExternalTest = false;

            this.m_pressConvertFactor = 1.0;

            this.m_stageEnumType = stageType;

            m_sNumberOfInstances++;
            // This instance's number is the counter after the increment, so the third test
            // constructed gets 3.
            m_thisInstance = m_sNumberOfInstances;
        }


        public event DiagnosticStartCallbackEventHandler OnStart;
        public event DiagnosticStopCallbackEventHandler OnStop;
        public event DiagnosticStopCallbackEventHandler OnError;

        /// <summary>
        /// Init must run after the constructor and before any command is used, because it creates
        /// the commands and properties that every handler relies on. DDK and Cfg are only available
        /// once the driver has been stored here.
        /// </summary>
        public virtual void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            m_DDKDevice = owner;

            m_cmd_startTest = DDKDevice.CreateCommand(TestSymbolName + "StartTest", string.Format(Resources.HID_Diagnostics_StartTest, m_testName));
            if (m_bStartHasEluent)
            {
                ITypeInt customFuncType = DDK.CreateInt(1, m_Driver.NofSolvents(m_diagnosticsHandler.FlowUnitInternalName));
                for (int i = 0; i < m_Driver.NofSolvents(m_diagnosticsHandler.FlowUnitInternalName); i++)
                    customFuncType.AddNamedValue(string.Format("%{0:X1}", 10 + i), i + 1);
                m_eluentPar = m_cmd_startTest.AddParameter("Eluent", string.Format(Resources.HID_Eluent, m_testName), customFuncType);
                m_eluentPar.Required = true;
            }
            if (m_bStartPumpBlock)
            {
                // The block value ranges from 0 to 2. The start handler maps 0 and 1 to block 1,
                // and 2 to block 2.
                ITypeInt customFuncType = DDK.CreateInt(0, 2);
                customFuncType.AddNamedValue("Left", 0);
                customFuncType.AddNamedValue("Left", 1);
                customFuncType.AddNamedValue("Right", 2);
                m_pumpBlockPar = m_cmd_startTest.AddParameter("PumpBlock", string.Format(Resources.HID_PumpBlock, m_testName), customFuncType);
                m_pumpBlockPar.Required = true;
            }
            if (m_bStartHasUpperLimit)
            {
                int nofDigits = Cfg.IntLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangePrecision", 1);
                string pressUnit = Cfg.LimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "Unit", "bar");
                CmHelpers.UnitConversion unitCfg = new CmHelpers.UnitConversion();
                // unitFactor is the result of converting 1.0 from bar to the configured unit. It
                // scales the configured range, which defaults to 0 and 800, so with the unit bar
                // the range stays 0 to 800.
                double unitFactor = unitCfg.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.enumUnit_bar, unitCfg.PhysUnitFindLatin(pressUnit), 1.0);
                double minVal = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMinimum", 0) * unitFactor;
                double maxVal = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMaximum", 800) * unitFactor;

                if (unitCfg.PhysUnitIsConvertible(CmHelpers.UnitConversion.PhysUnitEnum.enumUnit_Pa, unitCfg.PhysUnitFindLatin(pressUnit)))
                    m_pressConvertFactor = unitCfg.PhysUnitConvert(unitCfg.PhysUnitFindLatin(pressUnit), CmHelpers.UnitConversion.PhysUnitEnum.enumUnit_Pa, 1.0);
                else
                    m_pressConvertFactor = 1.0;

                ITypeDouble customFuncType = DDK.CreateDouble(minVal, maxVal, nofDigits);
                customFuncType.Unit = pressUnit;
                m_uppPressPar = m_cmd_startTest.AddParameter("UpperPressure", string.Format(Resources.HID_UpperPressure, m_testName), customFuncType);
                m_uppPressPar.Required = m_bStartUpperLimitRequired;
            }
            // The start, stop and abort commands and both properties all use this same set of
            // audit levels.
            m_cmd_startTest.AuditLevel = AuditLevel.Block |
                                         AuditLevel.Absolute |
                                         AuditLevel.Waveform |
                                         AuditLevel.Custom |
                                         AuditLevel.Sequence |
                                         AuditLevel.Analysis |
                                         AuditLevel.Started |
                                         AuditLevel.Core |
                                         AuditLevel.SingleRunReport |
                                         AuditLevel.AutoFile |
                                         AuditLevel.Report |
                                         AuditLevel.Archiving;
            m_cmd_startTest.OnCommand += m_cmd_startTest_OnCommand;
            m_cmd_startTest.OnPreflightCommand += m_cmd_startTest_OnPreflightCommand;

            m_cmd_stopTest = DDKDevice.CreateCommand(TestSymbolName + "EndTest", string.Format(Resources.HID_Diagnostics_StopTest, m_testName));
            m_cmd_stopTest.AuditLevel = AuditLevel.Block |
                                        AuditLevel.Absolute |
                                        AuditLevel.Waveform |
                                        AuditLevel.Custom |
                                        AuditLevel.Sequence |
                                        AuditLevel.Analysis |
                                        AuditLevel.Started |
                                        AuditLevel.Core |
                                        AuditLevel.SingleRunReport |
                                        AuditLevel.AutoFile |
                                        AuditLevel.Report |
                                        AuditLevel.Archiving;
            m_cmd_stopTest.OnCommand += m_cmd_stopTest_OnCommand;
            m_cmd_stopTest.OnPreflightCommand += m_cmd_stopTest_OnPreflightCommand;

            m_cmd_abortTest = DDKDevice.CreateCommand(TestSymbolName + "AbortTest", string.Format(Resources.HID_Diagnostics_AbortTest, m_testName));
            m_cmd_abortTest.AuditLevel = AuditLevel.Block |
                                        AuditLevel.Absolute |
                                        AuditLevel.Waveform |
                                        AuditLevel.Custom |
                                        AuditLevel.Sequence |
                                        AuditLevel.Analysis |
                                        AuditLevel.Started |
                                        AuditLevel.Core |
                                        AuditLevel.SingleRunReport |
                                        AuditLevel.AutoFile |
                                        AuditLevel.Report |
                                        AuditLevel.Archiving;
            m_cmd_abortTest.OnCommand += m_cmd_abortTest_OnCommand;
            m_cmd_abortTest.OnPreflightCommand += m_cmd_abortTest_OnPreflightCommand;

            // The result property spans 0 to 5, with names taken from DiagnosticTestResult. It
            // starts at 0, a successful start reply sets it to 1, and an abort sets it to 5.
            ITypeInt propType = DDK.CreateInt(0, 5);
            m_Driver.AddNamedValues(propType, typeof(DiagnosticTestResult));
            m_prop_testResult = DDKDevice.CreateProperty(TestSymbolName + "TestResult", string.Format(Resources.HID_Diagnostics_TestResult, m_testName), propType);
            m_prop_testResult.Writeable = true;
            m_prop_testResult.AuditLevel = AuditLevel.Block |
                                           AuditLevel.Absolute |
                                           AuditLevel.Waveform |
                                           AuditLevel.Custom |
                                           AuditLevel.Sequence |
                                           AuditLevel.Analysis |
                                           AuditLevel.Started |
                                           AuditLevel.Core |
                                           AuditLevel.SingleRunReport |
                                           AuditLevel.AutoFile |
                                           AuditLevel.Report |
                                           AuditLevel.Archiving;
            m_prop_testResult.Update(0);
            m_prop_testResult.OnSetProperty += m_prop_testResult_OnSetProperty;

            // The stage property spans 0 to 255, with names from the stage enum type passed to the
            // constructor. Unlike the result property, it gets no initial Update here.
            propType = DDK.CreateInt(0, 255);
            m_Driver.AddNamedValues(propType, m_stageEnumType);
            m_prop_testStage = DDKDevice.CreateProperty(TestSymbolName + "TestStage", 
                string.Format (Resources.HID_Diagnostics_TestStatus, m_testName), propType);
            m_prop_testStage.Writeable = true;
            m_prop_testStage.AuditLevel = AuditLevel.Block |
                                          AuditLevel.Absolute |
                                          AuditLevel.Waveform |
                                          AuditLevel.Custom |
                                          AuditLevel.Sequence |
                                          AuditLevel.Analysis |
                                          AuditLevel.Started |
                                          AuditLevel.Core |
                                          AuditLevel.SingleRunReport |
                                          AuditLevel.AutoFile |
                                          AuditLevel.Report |
                                          AuditLevel.Archiving;
            m_prop_testStage.OnSetProperty += m_prop_testStage_OnSetProperty;
        }

        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice => m_DDKDevice;

        public void OnRevoked(IPort_User port)
        {
        }

        #region Start Test
        /// <summary>
        /// The preflight only posts an Abort message when a run is already active; it does not
        /// check the parameters.
        /// </summary>
        void m_cmd_startTest_OnPreflightCommand(CommandEventArgs args)
        {
            if (InDiagnosticRun)
                DDKDevice.AuditMessage(AuditLevel.Abort, Resources.Error_Start_Diagnostics_AlreadyRunning);
        }

        void m_cmd_startTest_OnCommand(CommandEventArgs args)
        {
            try
            {
                // Posts an Abort audit message if any test already holds the run; otherwise this
                // instance claims the run by storing its own number.
                if (InDiagnosticRun)
                    DDKDevice.AuditMessage(AuditLevel.Abort, Resources.Error_Start_Diagnostics_AlreadyRunning);
                else
                    m_sDiagnosticRunInstance = m_thisInstance;
                if (m_eluentPar != null)
                {
                    // Eluent values are 1-based, so subtracting 1 gives the index. The array gets
                    // 100 at that index and 0 elsewhere: value 2 with three solvents gives index 1
                    // and {0, 100, 0}.
                    IIntParameterValue eluentSelector = args.ParameterValue(m_eluentPar) as IIntParameterValue;
                    m_usedEluent = eluentSelector.Value - 1;
                    m_usedEluentArray = new double[Driver.NofSolvents(m_diagnosticsHandler.FlowUnitInternalName)];
                    for (int i = 0; i < Driver.NofSolvents(m_diagnosticsHandler.FlowUnitInternalName); i++)
                        m_usedEluentArray[i] = (m_usedEluent.Value == i) ? 100.0 : 0.0;
                }

                if (m_pumpBlockPar != null)
                {
                    IIntParameterValue eluentSelector = args.ParameterValue(m_pumpBlockPar) as IIntParameterValue;
                    // Value 2 selects block 2; values 0 and 1 both select block 1.
                    m_usedBlock = (eluentSelector.Value > 1) ? 2 : 1;
                }
                if (m_uppPressPar != null)
                {
                    IDoubleParameterValue uppPressPar = args.ParameterValue(m_uppPressPar) as IDoubleParameterValue;
                    // If the value is not an IDoubleParameterValue, the ?. leaves the limit null.
                    m_usedUpperLimit = uppPressPar?.Value;
                }

                // The start time and context are saved for OnCommand_StartMethod, which runs as
                // the reply callback of the DiagnosticMode request. Stop and abort state from an
                // earlier run is cleared.
                m_startRetention = args.RetentionTime;
                m_startRunContext = args.RunContext;
                m_stopRunContext = null;
                m_stopRetention = null;
                m_abortRunContext = null;
                m_abortRetention = null;

                /* Set mode */
                Driver.Main.TaskSend(new Pump4000ComPackage(string.Format("Flow{0:d1}.DiagnosticMode", FlowHandlerModule.FlowIndex), 
                    1, OnCommand_StartMethod));
                /* Set ramps to 0 */
                FlowHandlerModule.OnSetMaximumFlowRampDown(0);
                FlowHandlerModule.OnSetMaximumFlowRampUp(0);
            }
            catch (Exception ex)
            {
                // Reporting has its own try block, so a failure while auditing, logging or calling
                // OnStartTest is swallowed instead of escaping the command handler.
                try
                {
                    DDKDevice.AuditMessage(AuditLevel.Block, Resources.ErrorFatal_Start_Diagnostics);
                    m_Driver.DumpWithTime(ex.Message);
                    m_Driver.DumpWithTime(ex.StackTrace);
                    OnStartTest(args.RetentionTime, false);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Reply callback for DiagnosticMode 1. The result property becomes 1 only on Result_OK,
        /// but OnStartTest and OnStart run for every reply, with the success flag carrying the
        /// outcome.
        /// </summary>
        void OnCommand_StartMethod(Pump4000ComPackage package)
        {
            if (package.Result == ECommunicationResults.Result_OK)
            {
                m_prop_testResult.Update(1);
            }
            else // Shouldn't happen
            {
                // Only a Result_Error reply has its response parsed into error messages; every
                // failed reply also gets the generic audit message.
                if (package.Result == ECommunicationResults.Result_Error)
                    ParseErrorMessage.ParseAndWriteMessage(m_Driver.Main, package.Response, m_Driver.ErrorCodesManager);
                DDKDevice.AuditMessage(AuditLevel.Block, Resources.Err_SetDiagnosticsMode);
            }

            OnStartTest(m_startRetention, package.Result == ECommunicationResults.Result_OK);
            if (OnStart != null)
            {
                DiagnosticsCallbackArguments args = new DiagnosticsCallbackArguments(m_startRunContext);
                OnStart(this, args);
            }
            // The saved start state is used up here and cleared.
            m_startRunContext = null;
            m_startRetention = null;
        }
        #endregion

        #region Stop Test
        /// <summary>
        /// In a manual ready check, a query message warns when this test is not the one holding the
        /// run; in every other context the preflight posts nothing.
        /// </summary>
        void m_cmd_stopTest_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual &&
                m_thisInstance != m_sDiagnosticRunInstance)
                DDKDevice.AuditMessage(AuditLevel.Query,
                    string.Format(Resources.PF_Error_DiagnosticTest_NotRunning, m_testName));
        }
        /// <summary>
        /// The stop context is stored before SendStopCommands runs so that the OnStop event can
        /// carry it.
        /// </summary>
        void m_cmd_stopTest_OnCommand(CommandEventArgs args)
        {
            m_stopRunContext = args.RunContext;
            SendStopCommands(args.RetentionTime, false);
        }
        /// <summary>
        /// OnStopTest runs and OnStop is raised before the flow unit leaves diagnostic mode. Only
        /// the instance that holds the run sends the mode reset; any other instance just posts an
        /// error.
        /// </summary>
        void SendStopCommands(RetentionTime ret, bool broadcast)
        {
            m_stopRetention = ret;
            // The abort flag is false here, and broadcast is passed through unchanged from the
            // caller.
            OnStopTest(m_stopRetention, false, broadcast);
            if (OnStop != null)
            {
                DiagnosticsCallbackArguments args = new DiagnosticsCallbackArguments(m_stopRunContext);
                OnStop(this, args);
            }
            m_stopRunContext = null;
            m_stopRetention = null;

            if (m_thisInstance == m_sDiagnosticRunInstance)
            {
                /* Set mode back on flow unit */
                Driver.Main.TaskSend(new Pump4000ComPackage(string.Format("Flow{0:d1}.DiagnosticMode", FlowHandlerModule.FlowIndex),
                    0, OnCommand_StopMethod));
            }
            else
                DDKDevice.AuditMessage(AuditLevel.Block | AuditLevel.Command,
                    string.Format(Resources.PF_Error_DiagnosticTest_NotRunning, m_testName));
        }
        /// <summary>
        /// Reply callback for DiagnosticMode 0, used by both stop and abort. Whatever the result,
        /// it clears the start values and frees the run by setting the owner number to 0.
        /// </summary>
        void OnCommand_StopMethod(Pump4000ComPackage package)
        {
            if (package.Result != ECommunicationResults.Result_OK)
            {
                if (package.Result == ECommunicationResults.Result_Error)
                    ParseErrorMessage.ParseAndWriteMessage(m_Driver.Main, package.Response, m_Driver.ErrorCodesManager);
                DDKDevice.AuditMessage(AuditLevel.Block, Resources.Err_UnsetDiagnosticsMode);                
            }

            m_usedEluent = null;
            m_usedEluentArray = null;
            m_usedUpperLimit = null;
            m_usedBlock = null;

            m_sDiagnosticRunInstance = 0;
        }
        #endregion

        #region Abort Test
        /// <summary>
        /// Same ready-check rule as the stop preflight.
        /// </summary>
        void m_cmd_abortTest_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual &&
                m_thisInstance != m_sDiagnosticRunInstance)
                DDKDevice.AuditMessage(AuditLevel.Query,
                    string.Format(Resources.PF_Error_DiagnosticTest_NotRunning, m_testName));
        }
        void m_cmd_abortTest_OnCommand(CommandEventArgs args)
        {
            // signal abort to running diagnostic test
            m_abortRunContext = args.RunContext;
            SendAbortCommands(args.RetentionTime, false);
        }
        /// <summary>
        /// Works like SendStopCommands, but passes abort as true, raises OnError instead of OnStop,
        /// and sets the result property to 5 before resetting the mode.
        /// </summary>
        void SendAbortCommands(RetentionTime ret, bool broadcast)
        {
            m_abortRetention = ret;
            OnStopTest(m_abortRetention, true, broadcast);
            if (OnError != null)
            {
                DiagnosticsCallbackArguments args = new DiagnosticsCallbackArguments(m_abortRunContext);
                OnError(this, args);
            }
            m_abortRunContext = null;
            m_abortRetention = null;

            m_prop_testResult.Update(5);

            if (m_thisInstance == m_sDiagnosticRunInstance)
            {
                /* Set mode back on flow unit */
                Driver.Main.TaskSend(new Pump4000ComPackage(string.Format("Flow{0:d1}.DiagnosticMode", FlowHandlerModule.FlowIndex),
                    0, OnCommand_StopMethod));
            }
            else
                DDKDevice.AuditMessage(AuditLevel.Block | AuditLevel.Command,
                    string.Format(Resources.PF_Error_DiagnosticTest_NotRunning, m_testName));
        }
        #endregion

        /// <summary>
        /// Copies a client's write into the property when it is an integer write that carries a
        /// value; any other write is ignored.
        /// </summary>
        void m_prop_testStage_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setTestStageEvent = args as SetIntPropertyEventArgs;
            if (setTestStageEvent != null)
            {
                if (setTestStageEvent.NewValue != null)
                    m_prop_testStage.Update(setTestStageEvent.NewValue);
            }
        }

        /// <summary>
        /// Follows the same copy rule as the stage property.
        /// </summary>
        void m_prop_testResult_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setTestResultEvent = args as SetIntPropertyEventArgs;
            if (setTestResultEvent != null)
            {
                if (setTestResultEvent.NewValue != null)
                    m_prop_testResult.Update(setTestResultEvent.NewValue);
            }
        }

        #region Move Command
        // Checks the move command status is ready
        protected bool CheckReadyForMoving()
        {
            // Finished, ErrorOccurred and Timeout all allow a new move; only Sent and ReceivedBusy
            // block it.
            if (m_moveCommandStatus == OnMoveSpecialPositionStatus.Sent ||
                m_moveCommandStatus == OnMoveSpecialPositionStatus.ReceivedBusy)
                return false;
            return true;
        }
        protected bool TaskMoveCamDelivery(int blockIdx)
        {
            return TaskMovePositionCommand("PositionCamDelivery", blockIdx);
        }
        protected bool TaskMoveCamPull(int blockIdx)
        {
            return TaskMovePositionCommand("PositionCamPull", blockIdx);
        }
        /// <summary>
        /// Builds a block command (block 1 with PositionCamPull gives "Blk1.PositionCamPull"),
        /// sends it, marks the status Sent and blocks until the move ends. It returns false at once
        /// if a move is still pending.
        /// </summary>
        bool TaskMovePositionCommand(string moveCommandStr, int blockIdx)
        {
            if (CheckReadyForMoving())
            {
                string tempSend = string.Format("Blk{0:d1}.{1:s}", blockIdx, moveCommandStr);
                m_Driver.Main.TaskSend(new Pump4000ComPackage(tempSend, OnMovedSpecialPositionCallback));
                m_moveCommandStatus = OnMoveSpecialPositionStatus.Sent;
                return WaitForFinishedMoving();
            }
            return false;
        }
        /// <summary>
        /// Polls every 50 ms for up to 30 seconds on the calling thread. If the move is still
        /// pending after that, the status becomes Timeout and an audit message is posted. It
        /// returns true only when the status is Finished, so an error reply also gives false.
        /// </summary>
        bool WaitForFinishedMoving()
        {
            DateTime t1 = DateTime.Now;
            TimeSpan to = new TimeSpan(0, 0, 30);
            while ((!CheckReadyForMoving()) && ((DateTime.Now - t1) < to))
                System.Threading.Thread.Sleep(50);
            if (!CheckReadyForMoving())
            {
                m_moveCommandStatus = OnMoveSpecialPositionStatus.Timeout;
                DDKDevice.AuditMessage(AuditLevel.Block | AuditLevel.Command, Resources.Err_Timeout_NoResponseReceivedFromMovingCommand);
            }
            return (m_moveCommandStatus == OnMoveSpecialPositionStatus.Finished);
        }
        void OnMovedSpecialPositionCallback(Pump4000ComPackage package)
        {
            // A Busy reply sets ReceivedBusy, which counts as still pending, so
            // WaitForFinishedMoving keeps waiting.
            if (package.Result == ECommunicationResults.Result_OK)
                m_moveCommandStatus = OnMoveSpecialPositionStatus.Finished;
            else if (package.Result == ECommunicationResults.Result_Busy)
                m_moveCommandStatus = OnMoveSpecialPositionStatus.ReceivedBusy;
            else if (package.Result == ECommunicationResults.Result_Error)
            {
                m_moveCommandStatus = OnMoveSpecialPositionStatus.ErrorOccurred;
                ParseErrorMessage.ParseAndWriteMessage(m_Driver.Main, package.Response, m_Driver.ErrorCodesManager);
            }
            else
            {
                DDKDevice.AuditMessage(AuditLevel.Block, Resources.Err_UnknownErrorReceivedFromMovingCommand);
                m_moveCommandStatus = OnMoveSpecialPositionStatus.ErrorOccurred;
            }
        }

        #endregion
        #region Helper functions
        /// <summary>
        /// Takes limits in bar and converts them to the flow unit's current pressure unit.
        /// toClientConvert is the result of converting 1.0 of that unit to bar, and each limit is
        /// divided by it: with psi (about 0.0689 bar), 100 bar becomes about 1450. If the unit
        /// cannot be converted, the factor stays 1 and the limits pass through unchanged.
        /// </summary>
        protected void SetPressureLimitsInBar(double lowerLimit, double upperLimit)
        {
            string currentPressureUnit = FlowHandlerModule.PressureModule.PressureUnit;
            double toClientConvert = 1.0;
            CmHelpers.UnitConversion pressUnitCfg = new CmHelpers.UnitConversion();
            if (pressUnitCfg.PhysUnitIsConvertible(pressUnitCfg.PhysUnitFindLatin(currentPressureUnit), CmHelpers.UnitConversion.PhysUnitEnum.enumUnit_bar))
                toClientConvert = pressUnitCfg.PhysUnitConvert(pressUnitCfg.PhysUnitFindLatin(currentPressureUnit), CmHelpers.UnitConversion.PhysUnitEnum.enumUnit_bar, 1.0);
            if (toClientConvert != 0)
                SetPressureLimits(lowerLimit / toClientConvert, upperLimit / toClientConvert);
        }
        protected void SetPressureLimits(double lowerLimit, double upperLimit)
        {
            // Each limit is written to its own symbol under the flow unit name, for example the
            // flow unit name followed by ".Pressure.LowerLimit".
            string symbolPath = m_internalFlowUnitName + ".Pressure.LowerLimit";
            FlowHandlerModule.PressureModule.SetPressureLimit(lowerLimit, symbolPath);
            symbolPath = m_internalFlowUnitName + ".Pressure.UpperLimit";
            FlowHandlerModule.PressureModule.SetPressureLimit(upperLimit, symbolPath);

        }
        /// <summary>
        /// Meant for command handlers that need an active run. When no test holds the run, it posts
        /// an Abort message naming the command; it returns whether a run is active.
        /// </summary>
        protected bool CheckDiagnosticMode(CommandEventArgs args)
        {
            if (!InDiagnosticRun)
            {
                string message = string.Format(Resources.Err_CantExecuteNotDiagnostic, args.Command.Name);
                DDKDevice.AuditMessage(AuditLevel.Abort, message);
            }
            return InDiagnosticRun;
        }
        #endregion

        /// <summary>
        /// The values start at 1, and only Sent and ReceivedBusy count as a pending move.
        /// </summary>
        private enum OnMoveSpecialPositionStatus
        {
            Sent = 1,
            ReceivedBusy = 2,
            Finished = 3,
            ErrorOccurred = 4,
            Timeout = 5
        }
    }
}
