 
/*
 * Runs a pump performance diagnostic as a stage machine kept in the test-stage property. Init
 * registers StartFlow and StopFlow commands named after the test symbol and sets the stage to
 * notInitialized. Starting the test zeroes flow on the used eluents, moves to OnStart and sets
 * pressure limits. StartFlow then sends a user flow to the flow handler module and marks OnFlow,
 * while StopFlow sends zero flow and marks OnEnd. Stopping the test turns any active stage into ok
 * or aborted and zeroes flow again.
 */
using Mivotor.Torrerix;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;

namespace Mivotor.Pump4000Driver
{
	internal class Pump4000_ModuleDiagnostic_PerformanceTest : Pump4000_ModuleDiagnostic_Test
	{
		private ICommand m_cmd_StartFlow;
		private IDoubleParameter m_param_startFlow_Flow;

		private ICommand m_cmd_StopFlow;
		
		internal Pump4000_ModuleDiagnostic_PerformanceTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName) :
			base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RS-Pump-PerformanceTest", internalModuleName, typeof(PerformanceTest_Status))
		{
			m_bStartHasEluent    = true;
			m_bStartHasUpperLimit = false;
			m_bStartPumpBlock = false;
		}

		public override void Init(Pump4000_Driver driver, IDevice owner)
		{
			base.Init(driver, owner);

			// Command StartFlow
			m_cmd_StartFlow = DDKDevice.CreateCommand(TestSymbolName + "StartFlow", Properties.Resources.HID_Diagnostics_StartFlow);
			// The Flow parameter is bounded from 0 to 10, in the microlitre flow unit set on the
			// next line.
			ITypeDouble flowType = DDK.CreateDouble(0, 10, 1);
			flowType.Unit = (new CmHelpers.UnitConversion()).PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Phys_flow_uL);
			m_param_startFlow_Flow = m_cmd_StartFlow.AddParameter("Flow", Properties.Resources.HID_Diagnostics_StartFlow_Flow, flowType);
			m_param_startFlow_Flow.Required = true;

			m_cmd_StartFlow.AuditLevel      = (Mivotor.Torrerix.Symbols.AuditLevel) ~0x3fL;
			m_cmd_StartFlow.OnCommand       += new CommandEventHandler(m_cmd_startFlow_OnCommand);
			m_cmd_StartFlow.OnPreflightCommand += new CommandEventHandler(m_cmd_startFlow_OnPreflightCommand);
			
			// Command StopFlow
			m_cmd_StopFlow = DDKDevice.CreateCommand(TestSymbolName + "StopFlow", Properties.Resources.HID_Diagnostics_StopFlow);
			m_cmd_StopFlow.AuditLevel            = (Mivotor.Torrerix.Symbols.AuditLevel) ~0x3fL;
			m_cmd_StopFlow.OnCommand             += new CommandEventHandler(m_cmd_stopFlow_OnCommand);
			m_cmd_StopFlow.OnPreflightCommand    += new CommandEventHandler(m_cmd_stopFlow_OnPreflightCommand);
			
			// Starting at notInitialized makes OnStopTest skip its work until a test has actually
			// started.
			m_prop_testStage.Update((int) PerformanceTest_Status.notInitialized);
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
		
		public override void OnStatusChange(Pump4000ComPackage package)
		{
			return;
		}
		
		protected override void OnStartTest(RetentionTime startTime, bool success)
		{
			if (success)
			{
				FlowHandlerModule.OnSetExternalFlowAndComposition(startTime, (double) 0.0, UsedEluentArray);

				m_prop_testStage.Update((int) PerformanceTest_Status.OnStart);

                // Only an RS pump that is not a nano pump gets a 700 bar ceiling; an RS nano pump
                // falls to the 400 bar branch.
                if ((Driver.IsRSPump) && (!Driver.IsNanoPump))
				{
					SetPressureLimitsInBar((double)0, (double)700);
				}
				else
				{
					SetPressureLimitsInBar((double)0, (double)400);
				}
			}
		}

        protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
		{
            if (m_prop_testStage.Value.HasValue == true) 
			{
                // Only the active stages (OnStart, OnFlow, OnEnd) are finished here, so a repeated
                // stop neither overwrites a final result nor sends zero flow again.
                if ((m_prop_testStage.Value.Value != (int)PerformanceTest_Status.aborted) && (m_prop_testStage.Value.Value != (int)PerformanceTest_Status.ok) && (m_prop_testStage.Value.Value != (int)PerformanceTest_Status.notInitialized))
				{
					if (abort)
					{
						m_prop_testStage.Update((int) PerformanceTest_Status.aborted);
					}
					else
					{
						m_prop_testStage.Update((int) PerformanceTest_Status.ok);
					}

					FlowHandlerModule.OnSetExternalFlowAndComposition(stopTime, (double) 0.0, UsedEluentArray);
				}
			}
		}
		
		private void m_cmd_startFlow_OnPreflightCommand(CommandEventArgs args)
		{
		}
		
		private void m_cmd_startFlow_OnCommand(CommandEventArgs args)
		{

			IDoubleParameterValue flowValue = args.ParameterValue(m_param_startFlow_Flow) as IDoubleParameterValue;
			// With no eluent array or no flow value, the command does nothing and the stage stays
			// unchanged.
			if ((UsedEluentArray != null) && (flowValue != null))	
			{
				if (flowValue.Value.HasValue)
				{
					m_prop_testStage.Update((int) PerformanceTest_Status.OnFlow);

					// setting the new flow to the flow module
					FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, flowValue.Value.Value, UsedEluentArray);
				}
			}
		}
		
	
		private void m_cmd_stopFlow_OnPreflightCommand(CommandEventArgs args)
		{
		}
		
		private void m_cmd_stopFlow_OnCommand(CommandEventArgs args)
		{

			// OnEnd is still an active stage, so a later OnStopTest still records ok or aborted.
			m_prop_testStage.Update((int) PerformanceTest_Status.OnEnd);

			// setting the new flow to the flow module
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, (double) 0.0, UsedEluentArray);
		}
		

	}
}
