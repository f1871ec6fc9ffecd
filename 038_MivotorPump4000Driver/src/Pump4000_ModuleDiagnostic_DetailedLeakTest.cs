/*
 * Runs a detailed leak test as a series of separate commands: the pull cam is moved, then a pull
 * phase runs at a small flow, and the same steps follow on the delivery side. Each command handler
 * first passes the base diagnostic-mode check, then sets the flow through the flow handler and
 * writes a numbered stage to m_prop_testStage. Init creates the six commands and, per phase, five
 * result parameters whose upper values depend on the configured pressure maximum. OnStartTest and
 * OnStopTest bracket the run, setting stage 1 at start and 254 or 255 at stop.
 */
using CmHelpers;
using CmSymbols;
using CmSymbolsExtensions;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
	internal class Pump4000_ModuleDiagnostic_DetailedLeakTest : Pump4000_ModuleDiagnostic_Test
	{
		private ICommand m_cmd_StartPullPhase;

		private ICommand m_cmd_EndPullPhase;

		private ICommand m_cmd_StartDeliveryPhase;

		private ICommand m_cmd_EndDeliveryPhase;

		private ICommand m_cmd_MoveCamDelivery;

		private ICommand m_cmd_MoveCamPull;

		/// <summary>
		/// Ten parameters in two blocks of five, one block per phase, filled by CreateParameters at
		/// index 5 * phaseIndex + parameterIndex.
		/// </summary>
		private Pump4000_ParameterDouble[] m_prop_PhaseParameters;

		/// <summary>
		/// Formatted into each c_parameters_f pattern; DeliPhase fills block 0 and PullPhase block
		/// 1.
		/// </summary>
		private readonly string[] c_phases = new string[2] { "DeliPhase", "PullPhase" };

		/// <summary>
		/// Paired by position with c_mix, c_digits, c_unit and the constant values in
		/// CreateParameters, so all five arrays must keep the same order and length.
		/// </summary>
		private readonly string[] c_parameters_f = new string[5] { "Slope_{0:s}", "Linearity_{0:s}", "Pressure_{0:s}_Maximum", "Pressure_{0:s}_Minimum", "Duration_{0:s}" };

		/// <summary>
		/// Five zeros, one per parameter, passed in the argument slot that the general leak test
		/// fills with the pressure minimum.
		/// </summary>
		private readonly double[] c_mix = new double[5];

		private readonly int[] c_digits = new int[5] { 2, 4, 0, 0, 3 };

		private readonly string[] c_unit = new string[5]
		{
			Resources.unitBarPerMinute,
			"",
			Resources.unitBar,
			Resources.unitBar,
			Resources.unitMinute
		};

		private double m_pressMaxBar;

		internal Pump4000_ModuleDiagnostic_DetailedLeakTest(Pump4000_ModuleDiagnosticsHandler diagnosticsHandler, string testName, string testSymbolName, string internalModuleName)
			: base(diagnosticsHandler, testName, testSymbolName, "UltiMate-3X00RS-Pump-DetailedLeakTest", internalModuleName, typeof(DetailedLeakTest_Status))
		{
			// Base-class start flags, set before Init runs.
			m_bStartHasEluent = true;
			m_bStartHasUpperLimit = false;
			m_bStartPumpBlock = true;
		}

		public override void Init(Pump4000_Driver driver, IDevice owner)
		{
			base.Init(driver, owner);
			// Every command name is prefixed with TestSymbolName, so each test instance gets its
			// own symbols; both handlers are attached right after creation.
			m_cmd_MoveCamPull = DDKDevice.CreateCommand(TestSymbolName + "MoveCamPull", Resources.HID_Diagnostics_MoveCamPull);
			m_cmd_MoveCamPull.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_MoveCamPull.OnCommand += m_cmd_MoveCamPull_OnCommand;
			m_cmd_MoveCamPull.OnPreflightCommand += m_cmd_MoveCamPull_OnPreflightCommand;
			m_cmd_StartPullPhase = DDKDevice.CreateCommand(TestSymbolName + "StartPullPhase", Resources.HID_Diagnostics_StartPullPhase);
			m_cmd_StartPullPhase.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_StartPullPhase.OnCommand += m_cmd_StartPullPhase_OnCommand;
			m_cmd_StartPullPhase.OnPreflightCommand += m_cmd_StartPullPhase_OnPreflightCommand;
			m_cmd_EndPullPhase = DDKDevice.CreateCommand(TestSymbolName + "EndPullPhase", Resources.HID_Diagnostics_EndPullPhase);
			m_cmd_EndPullPhase.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_EndPullPhase.OnCommand += m_cmd_EndPullPhase_OnCommand;
			m_cmd_EndPullPhase.OnPreflightCommand += m_cmd_EndPullPhase_OnPreflightCommand;
			m_cmd_MoveCamDelivery = DDKDevice.CreateCommand(TestSymbolName + "MoveCamDelivery", Resources.HID_Diagnostics_MoveCamDelivery);
			m_cmd_MoveCamDelivery.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_MoveCamDelivery.OnCommand += m_cmd_MoveCamDelivery_OnCommand;
			m_cmd_MoveCamDelivery.OnPreflightCommand += m_cmd_MoveCamDelivery_OnPreflightCommand;
			m_cmd_StartDeliveryPhase = DDKDevice.CreateCommand(TestSymbolName + "StartDeliveryPhase", Resources.HID_Diagnostics_StartDeliveryPhase);
			m_cmd_StartDeliveryPhase.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_StartDeliveryPhase.OnCommand += m_cmd_StartDeliveryPhase_OnCommand;
			m_cmd_StartDeliveryPhase.OnPreflightCommand += m_cmd_StartDeliveryPhase_OnPreflightCommand;
			m_cmd_EndDeliveryPhase = DDKDevice.CreateCommand(TestSymbolName + "EndDeliveryPhase", Resources.HID_Diagnostics_EndDeliveryPhase);
			m_cmd_EndDeliveryPhase.AuditLevel = unchecked((AuditLevel)(-64));
			m_cmd_EndDeliveryPhase.OnCommand += m_cmd_EndDeliveryPhase_OnCommand;
			m_cmd_EndDeliveryPhase.OnPreflightCommand += m_cmd_EndDeliveryPhase_OnPreflightCommand;
			int digits = Cfg.IntLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangePrecision", 1);
			string pressUnitName = Cfg.LimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "Unit", "bar");
			UnitConversion unitConversion = new UnitConversion();
			// conv is the factor from bar into the configured pressure unit.
			double conv = unitConversion.PhysUnitConvert(UnitConversion.PhysUnitEnum.Bar, unitConversion.PhysUnitFindLatin(pressUnitName), 1.0);
			double pressMin = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMinimum", 0.0) * conv;
			double pressMax = Cfg.DoubleLimitParameter(FlowHandlerModule.FlowUnitInternalName, "Pressure", "RangeMaximum", 800.0) * conv;
			// Multiplying by conv and dividing again leaves the configured RangeMaximum as read,
			// e.g. 800 with the default; this bar value feeds the parameter limits and the start
			// pressure limit.
			m_pressMaxBar = pressMax / conv;
			string legacyUnitName;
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
			// Uses m_pressMaxBar, so it must come after the calculation above.
			CreateParameters(owner);
			// Stage 0 is the idle value that OnStopTest ignores.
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

		private void CreateParameters(IDevice owner)
		{
			// Second value per parameter, matched by position to c_parameters_f: slope 20,
			// linearity 1, both pressures the maximum in bar, duration 12.
			double[] constantValues = new double[5] { 20.0, 1.0, m_pressMaxBar, m_pressMaxBar, 12.0 };
			// Two blocks because c_phases has two entries; adding a phase requires changing this
			// factor.
			m_prop_PhaseParameters = new Pump4000_ParameterDouble[2 * c_parameters_f.Length];
			for (int phaseIndex = 0; phaseIndex < c_phases.Length; phaseIndex++)
			{
				for (int parameterIndex = 0; parameterIndex < c_parameters_f.Length; parameterIndex++)
				{
					// E.g. PullPhase (1) with the Pressure maximum pattern (2) gives 5 * 1 + 2 = 7
					// and the name Pressure_PullPhase_Maximum.
					int index = c_parameters_f.Length * phaseIndex + parameterIndex;
					m_prop_PhaseParameters[index] = new Pump4000_ParameterDouble(DDK, owner, string.Format(c_parameters_f[parameterIndex], c_phases[phaseIndex]), "", c_mix[parameterIndex], constantValues[parameterIndex], c_digits[parameterIndex], c_unit[parameterIndex]);
					m_prop_PhaseParameters[index].InitSymbol(Driver, "", unchecked((AuditLevel)(-64)), false);
				}
			}
		}

		protected override void OnStartTest(RetentionTime startTime, bool success)
		{
			if (success)
			{
				// Flow is zeroed with the test eluent before the stage moves to 1.
				FlowHandlerModule.OnSetExternalFlowAndComposition(startTime, 0.0, UsedEluentArray);
				m_prop_testStage.Update(1);
				// Upper limit sits one bar below the maximum, e.g. 799 for 800.
				SetPressureLimitsInBar(0.0, m_pressMaxBar - 1.0);
			}
		}

		protected override void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
		{
			// Acts only while a stage is running: no value, 0, 254 and 255 are skipped, so a
			// repeated stop keeps the first result and doesn't send the zero flow again.
			if (m_prop_testStage.Value.HasValue && m_prop_testStage.Value.Value != byte.MaxValue && m_prop_testStage.Value.Value != 254 && m_prop_testStage.Value.Value != 0)
			{
				if (abort)
				{
					// 255 marks an abort, 254 a normal stop.
					m_prop_testStage.Update(255);
				}
				else
				{
					m_prop_testStage.Update(254);
				}
				FlowHandlerModule.OnSetExternalFlowAndComposition(stopTime, 0.0, UsedEluentArray);
			}
		}

		private void m_cmd_MoveCamPull_OnPreflightCommand(CommandEventArgs args)
		{
			// Checked only for manual ready checks; a pending move yields a warning audit message
			// and nothing else here.
			if (args.RunContext.IsManual && args.RunContext.IsReadyCheck && !CheckReadyForMoving())
			{
				DDKDevice.AuditMessage(AuditLevel.Warning, Resources.PF_Error_MovingCommand_StillRunning);
			}
		}

		private void m_cmd_MoveCamPull_OnCommand(CommandEventArgs args)
		{
			// When the base check fails, stage and flow stay as they were.
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			// Flow is set to zero before the cam moves.
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0.0, UsedEluentArray);
			int num = 1;
			// HPG pumps: an even UsedEluent selects 1, an odd one 2 (e.g. eluent 3 gives 2), no
			// eluent keeps 1; other pump types use the flow handler's FlowIndex.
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
			TaskMoveCamPull(num);
			// Stages run 1, 2 (pull cam), 3, 5, 6 (delivery cam), 7, 9; no handler checks the
			// current stage, so the order depends on the caller.
			m_prop_testStage.Update(2);
		}

		private void m_cmd_StartPullPhase_OnPreflightCommand(CommandEventArgs args)
		{
		}

		private void m_cmd_StartPullPhase_OnCommand(CommandEventArgs args)
		{
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			m_prop_testStage.Update(3);
			// Flow 0.003 with the test eluent for the pull phase; the end handler sets it back to
			// 0.
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0.003, UsedEluentArray);
		}

		private void m_cmd_EndPullPhase_OnPreflightCommand(CommandEventArgs args)
		{
		}

		private void m_cmd_EndPullPhase_OnCommand(CommandEventArgs args)
		{
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			m_prop_testStage.Update(5);
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0.0, UsedEluentArray);
		}

		private void m_cmd_MoveCamDelivery_OnPreflightCommand(CommandEventArgs args)
		{
			if (args.RunContext.IsManual && args.RunContext.IsReadyCheck && !CheckReadyForMoving())
			{
				DDKDevice.AuditMessage(AuditLevel.Warning, Resources.PF_Error_MovingCommand_StillRunning);
			}
		}

		private void m_cmd_MoveCamDelivery_OnCommand(CommandEventArgs args)
		{
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0.0, UsedEluentArray);
			// Same head selection as the pull move.
			int num = 1;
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
			m_prop_testStage.Update(6);
		}

		private void m_cmd_StartDeliveryPhase_OnPreflightCommand(CommandEventArgs args)
		{
		}

		private void m_cmd_StartDeliveryPhase_OnCommand(CommandEventArgs args)
		{
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			m_prop_testStage.Update(7);
			// Delivery phase uses the same 0.003 flow as the pull phase.
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0.003, UsedEluentArray);
		}

		private void m_cmd_EndDeliveryPhase_OnPreflightCommand(CommandEventArgs args)
		{
		}

		private void m_cmd_EndDeliveryPhase_OnCommand(CommandEventArgs args)
		{
			if (!CheckDiagnosticMode(args))
			{
				return;
			}
			m_prop_testStage.Update(9);
			// Stage 9 is the last step before OnStopTest writes 254 or 255.
			FlowHandlerModule.OnSetExternalFlowAndComposition(args.RetentionTime, 0.0, UsedEluentArray);
		}
	}
}
