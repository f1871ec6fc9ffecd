/*
 * Runs an externally driven diagnostic test whose only command sets a warning-suppression flag.
 * OnStartTest zeroes flow with the test eluent, moves to stage 1 and applies the upper pressure
 * limit if one above zero was given; OnStopTest writes 254 or 255 and zeroes flow. The flag, read
 * through SuppressRCWarnings, is cleared on each start and stop, so it holds only within one run.
 */
using CmHelpers;
using CmSymbols;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
	internal class Pump4000_ModuleDiagnostic_ExternalTest : Pump4000_ModuleDiagnostic_Test
	{
		private bool m_supressRC;

		private ICommand m_cmd_SuppressRC;

		internal bool SuppressRCWarnings => m_supressRC;

		internal Pump4000_ModuleDiagnostic_ExternalTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
			: base(diagnosticsHandler, testName, testSymbolName, string.Empty, internalModuleName, typeof(ExternalTest_Status))
		{
			m_bStartHasEluent = true;
			m_bStartHasUpperLimit = true;
			m_bStartUpperLimitRequired = false;
			m_bStartPumpBlock = false;
			IsExternal = true;
			m_supressRC = false;
		}

		public override void Init(Pump4000_Driver driver, IDevice owner)
		{
			base.Init(driver, owner);
			m_cmd_SuppressRC = DDKDevice.CreateCommand(TestSymbolName + "SuppressRC", Resources.HID_Diagnostics_SuppressRC);
			m_cmd_SuppressRC.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_SuppressRC.OnCommand += m_cmd_suppressRS_OnCommand;
			m_cmd_SuppressRC.OnPreflightCommand += m_cmd_suppressRC_OnPreflightCommand;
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

		public override void OnStatusChange(Pump4000ComPackage package)
		{
		}

		protected override void OnStartTest(RetentionTime startTime, bool success)
		{
			if (success)
			{
				m_supressRC = false;
				FlowHandlerModule.OnSetExternalFlowAndComposition(startTime, 0.0, UsedEluentArray);
				m_prop_testStage.Update(1);
				// A missing or non-positive limit, e.g. 0, leaves the pressure limits unchanged.
				if (UsedUpperPressureLimit.HasValue && UsedUpperPressureLimit.Value > 0.0)
				{
					SetPressureLimits(0.0, UsedUpperPressureLimit.Value);
				}
			}
		}

		protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
		{
			// Skips no value, 0, 254 and 255, so only a running test is stopped.
			if (m_prop_testStage.Value.HasValue && m_prop_testStage.Value.Value != byte.MaxValue && m_prop_testStage.Value.Value != 254 && m_prop_testStage.Value.Value != 0)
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
				// Only the flow is zeroed here, without a composition.
				FlowHandlerModule.OnSetExternalFlow(stopTime, 0.0);
			}
		}

		private void m_cmd_suppressRC_OnPreflightCommand(CommandEventArgs args)
		{
			// Marks the preflight data as a diagnostics run only when a run context exists and its
			// custom data has that type.
			if (args.RunContext != null && args.RunContext.CustomData is FlowHandlerPreflightData flowHandlerPreflightData)
			{
				flowHandlerPreflightData.m_bIsDiagnosticsRun = true;
			}
		}

		/// <summary>
		/// No diagnostic-mode check runs before the flag is set.
		/// </summary>
		private void m_cmd_suppressRS_OnCommand(CommandEventArgs args)
		{
			m_supressRC = true;
		}
	}
}
