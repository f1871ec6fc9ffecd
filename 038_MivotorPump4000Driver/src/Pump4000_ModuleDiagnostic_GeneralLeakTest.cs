/*
 * Drives a general leak test through two commands: one moves the delivery cam (stage 2), the other
 * starts a flow (stage 3) chosen by pump model and mixer. Init creates the commands and two
 * pressure parameters whose range comes from the flow unit's pressure configuration, converted
 * from bar into the configured unit. OnStartTest zeroes flow with the test eluent, sets stage 1
 * and applies the chosen upper pressure limit; OnStopTest writes 254 after a normal stop or 255
 * after an abort and zeroes flow once.
 */
using CmHelpers;
using CmSymbols;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
	internal class Pump4000_ModuleDiagnostic_GeneralLeakTest : Pump4000_ModuleDiagnostic_Test
	{
		private ICommand m_cmd_StartFlow;

		private ICommand m_cmd_MoveCamDelivery;

		private Pump4000_ParameterDouble m_prop_Pressure_StopPhase_Init;

		private Pump4000_ParameterDouble m_prop_Pressure_StopPhase_Drop;

		internal Pump4000_ModuleDiagnostic_GeneralLeakTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
			: base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RS-Pump-GeneralLeakTest", internalModuleName, typeof(GeneralLeakTest_Status))
		{
			m_bStartHasEluent = true;
			m_bStartHasUpperLimit = true;
			m_bStartPumpBlock = true;
		}

		public override void Init(Pump4000_Driver driver, IDevice owner)
		{
			base.Init(driver, owner);
			m_cmd_StartFlow = DDKDevice.CreateCommand(TestSymbolName + "StartFlow", Resources.HID_Diagnostics_StartFlow);
			m_cmd_StartFlow.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_StartFlow.OnCommand += m_cmd_startFlow_OnCommand;
			m_cmd_StartFlow.OnPreflightCommand += m_cmd_startFlow_OnPreflightCommand;
			m_cmd_MoveCamDelivery = DDKDevice.CreateCommand(TestSymbolName + "MoveCamDelivery", Resources.HID_Diagnostics_MoveCamDelivery);
			m_cmd_MoveCamDelivery.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_MoveCamDelivery.OnCommand += m_cmd_moveCamDelivery_OnCommand;
			m_cmd_MoveCamDelivery.OnPreflightCommand += m_cmd_moveCamDelivery_OnPreflightCommand;
			int digits = Cfg.IntLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangePrecision", 1);
			string pressUnitName = Cfg.LimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "Unit", "bar");
			UnitConversion unitConversion = new UnitConversion();
			// Factor from bar into the configured unit; the configured range values are multiplied
			// by it, e.g. with psi the default maximum 800 becomes about 11603 psi.
			double conv = unitConversion.PhysUnitConvert(UnitConversion.PhysUnitEnum.Bar, unitConversion.PhysUnitFindLatin(pressUnitName), 1.0);
			double pressMin = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMinimum", 0.0) * conv;
			double pressMax = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMaximum", 800.0) * conv;
			// Initial stop-phase pressure, shown in the configured unit with the configured
			// precision (default 1 digit).
			m_prop_Pressure_StopPhase_Init = new Pump4000_ParameterDouble(DDK, owner, "Pressure_StopPhase_Initial", Resources.HID_Pressure_StopPhase_Init, pressMin, pressMax, digits, unitConversion.PhysUnitName(unitConversion.PhysUnitFindLatin(pressUnitName)));
			m_prop_Pressure_StopPhase_Init.InitSymbol(Driver, "", unchecked((AuditLevel)(-64)), false);
			string legacyUnitName;
			// Per-minute unit for the drop parameter: PSI gives psi/min, MPa gives MPa/min, any
			// other unit bar/min.
			switch (unitConversion.PhysUnitFindLatin(pressUnitName))
			{
			default:
				legacyUnitName = Resources.unitBarPerMinute;
				break;
			case UnitConversion.PhysUnitEnum.PSI:
				legacyUnitName = Resources.unitPsiPerMinute;
				break;
			case UnitConversion.PhysUnitEnum.MPa:
				legacyUnitName = Resources.unitMPaPerMinute;
				break;
			}
			// Drop uses the same pressMin to pressMax range as the initial pressure; only the unit
			// differs.
			m_prop_Pressure_StopPhase_Drop = new Pump4000_ParameterDouble(DDK, owner, "Pressure_StopPhase_Drop", Resources.HID_Pressure_StopPhase_Drop, pressMin, pressMax, digits, legacyUnitName);
			m_prop_Pressure_StopPhase_Drop.InitSymbol(Driver, "", unchecked((AuditLevel)(-64)), false);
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
				FlowHandlerModule.OnSetExternalFlowAndComposition(startTime, 0.0, UsedEluentArray);
				m_prop_testStage.Update(1);
				// Needs UsedUpperPressureLimit to have a value, since reading Value of an empty
				// nullable throws InvalidOperationException.
				SetPressureLimits(0.0, UsedUpperPressureLimit.Value);
			}
		}

		protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
		{
			// Skips no value, 0, 254 and 255, so a stop only acts once on a running test.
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
				// Flow alone is zeroed, without a composition.
				FlowHandlerModule.OnSetExternalFlow(stopTime, 0.0);
			}
		}

		private void m_cmd_startFlow_OnPreflightCommand(CommandEventArgs args)
		{
		}

		private void m_cmd_startFlow_OnCommand(CommandEventArgs args)
		{
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			// Stage 3 is written before the flow is chosen and sent.
			m_prop_testStage.Update(3);
			double num;
			if (Driver.IsBMPump)
			{
				// BM pumps: isocratic 0.5, others 0.05; other pumps: 0.07 with mixer RS_75ul,
				// RS_InlineFilter_10ul or Unknown, otherwise 0.1.
				num = ((Driver.PumpType != PumpModelVariantEnums.Isocratic) ? 0.05 : 0.5);
			}
			else
			{
				num = ((FlowHandlerModule.StaticMixer == MixingChamberTypes.RS_75ul || FlowHandlerModule.StaticMixer == MixingChamberTypes.RS_InlineFilter_10ul || FlowHandlerModule.StaticMixer == MixingChamberTypes.Unknown) ? 0.07 : 0.1);
			}
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, num, UsedEluentArray);
		}

		private void m_cmd_startFlow_OnCommandCallback(Pump4000ComPackage package)
		{
			_ = package.Result;
		}

		private void m_cmd_moveCamDelivery_OnPreflightCommand(CommandEventArgs args)
		{
			// Only in a manual ready check; a pending move gives a warning audit message.
			if (args.RunContext.IsManual && args.RunContext.IsReadyCheck && !CheckReadyForMoving())
			{
				DDKDevice.AuditMessage(AuditLevel.Warning, Resources.PF_Error_MovingCommand_StillRunning);
			}
		}

		private void m_cmd_moveCamDelivery_OnCommand(CommandEventArgs args)
		{
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			// Flow is zeroed before the move.
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0.0, UsedEluentArray);
			int num = 1;
			// HPG pumps: an even UsedEluent picks 1, an odd one 2, none keeps 1; other pumps use
			// FlowIndex.
			if (Driver.PumpType == PumpModelVariantEnums.HPG)
			{
				if (UsedEluent.HasValue)
				{
					num = ((UsedEluent.Value % 2 == 0) ? 1 : 2);
				}
			}
			else
			{
				num = FlowHandlerModule.FlowIndex;
			}
			TaskMoveCamDelivery(num);
			// Stage 2 here, while the delivery cam move in the detailed test writes 6.
			m_prop_testStage.Update(2);
		}
	}
}
