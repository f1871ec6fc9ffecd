/*
 * Creates and runs a service device for one nano pump block, either left or right, picked from the
 * motor index. Init makes the device, binds its parameter wrappers to pump status symbols and
 * registers command handlers, so it must run before Connect or OnStatusChange. Status packages go
 * first through the parameter queue. Those that no parameter claims may update the cached
 * equilibration-piston pressure or the ProFlow resistance. The cached values gate the
 * working-piston calibration preflight and feed NanoResistance. A flow calibration sets a pending
 * flag that holds ReadyForInject at false until its callback reports success or failure.
 */
using System;
using System.Collections.Generic;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Torrerix.DDK;
using com = Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Torrerix.Symbols;
using parseMsgFunctions = Mivotor.Pump4000Driver.ParseErrorMessage;

namespace Mivotor.Pump4000Driver
{
	/// <summary>
	/// Implements nano pump service block
	/// </summary>
	internal class Pump4000_ModuleNanoServicePumpBlock : IPump4000_Module
	{
		#region fields

		// Audit level of the service device and its parameters
		private const AuditLevel c_NoAuditing = unchecked((AuditLevel)(-64));
		// Audit level of the service commands
		private const AuditLevel c_CommandAuditLevel = unchecked((AuditLevel)(-16));

		/// <summary>
		/// Set in Init. The driver supplies configuration, the DDK, the ProFlow flag, the block
		/// appendix and the error-code manager; the main device queues every outgoing command.
		/// </summary>
		private Pump4000_Driver m_Driver;
		private IPump4000_DriverInfo m_DriverInfo;
		private Pump4000_MainDevice m_MainDevice;

		/// <summary>
		/// m_device is the service device built in Init. m_owner is its owner, and DDKDevice
		/// returns the owner, not the service device.
		/// </summary>
		private IDevice m_device;
		private IDevice m_owner;

		/// <summary>
		/// Motor index from the constructor. It picks the L/R suffix and, in the flow calibration
		/// command, the block number.
		/// </summary>
		int m_motorIdx;

		/// <summary>
		/// Prefix for block symbols, so "SetFlow" becomes a symbol such as "NBlkL.SetFlow".
		/// </summary>
		string m_nanoMotorIdxStr;		// something like "NBlkL." or "NBlkR."
		/// <summary>
		/// Used only as the prefix of the Purge command text.
		/// </summary>
		string m_motorIdxCmdString;		// something like "NBlkL." or "NBlkR."
		/// <summary>
		/// Prefix for working-piston symbols and commands: Speed, Pressure, Calib, Ax and Home.
		/// </summary>
		string m_workingPistonStr;		// something like "WPL" or "WPR"
		/// <summary>
		/// Prefix for equilibration-piston symbols and commands: Speed, Calib and Home.
		/// </summary>
		string m_equilPistonString;		// something like "EPL" or "EPR"
		/// <summary>
		/// Localized side text placed into the purge and WP-calibration messages.
		/// </summary>
		string m_orientationStr;		// will be localized into left or right

		/// <summary>
		/// OnStatusChange walks this queue in enqueue order and stops at the first parameter whose
		/// UpdateParameter returns true.
		/// </summary>
		Queue<IPump4000_Parameter> m_ParameterQueue;		// _All_ Parameters that should be updated in the driver will be put into this queue

		/// <summary>
		/// Flow and phase mirror pump status. Start and stop regulation write the phase and
		/// regulation values.
		/// </summary>
		Pump4000_ParameterDouble m_prop_NanoSetFlow;
		Pump4000_ParameterInt m_prop_NanoPhase;
		Pump4000_ParameterInt m_prop_Regulation;

		/// <summary>
		/// Regulation and init commands; their handlers only queue text commands or parameter
		/// writes.
		/// </summary>
		ICommand m_cmd_InitNano;
		ICommand m_cmd_StartRegulation;
		ICommand m_cmd_StopRegulation;

		/// <summary>
		/// Piston positions and speeds. Resistance and viscosity stay null when a ProFlow flowmeter
		/// is fitted.
		/// </summary>
		Pump4000_ParameterDouble m_prop_NanoPosEP;
		Pump4000_ParameterDouble m_prop_NanoPosWP;
		Pump4000_ParameterDouble m_prop_NanoSpeedEP;
		Pump4000_ParameterDouble m_prop_NanoSpeedWP;
		Pump4000_ParameterDouble m_prop_NanoResistance;
		Pump4000_ParameterDouble m_prop_NanoViscosity;

		/// <summary>
		/// Hold-pressure mode and value, plus working-piston pressure. The two pressure values use
		/// the configured pressure unit.
		/// </summary>
		Pump4000_ParameterInt m_prop_NanoHoldPressure;
		Pump4000_ParameterDouble m_prop_NanoHoldPressValue;
		Pump4000_ParameterDouble m_prop_WorkingPistonPressure;

		/// <summary>
		/// PID gains, PID I-limit, piston calibrations, pressure factor/offset and Ax, each bound
		/// to a pump symbol in Init.
		/// </summary>
		Pump4000_ParameterInt m_prop_NanoKp;
		Pump4000_ParameterInt m_prop_NanoKi;
		Pump4000_ParameterInt m_prop_NanoKd;
		Pump4000_ParameterInt m_prop_pidILimit;
		Pump4000_ParameterInt m_prop_CalibWorking;
		Pump4000_ParameterInt m_prop_CalibEquil;
		Pump4000_ParameterInt m_prop_actPressureFactor;
		Pump4000_ParameterInt m_prop_actPressureOffset;
		Pump4000_ParameterInt m_prop_AxParam;

		/// <summary>
		/// Purge takes one Cycles parameter. Its handler sends the block's Purge command.
		/// </summary>
		ICommand m_cmd_Purge;

		/// <summary>
		/// Preflight blocks this when pressure is high; the command sends the flowmeter calibration
		/// for the working piston.
		/// </summary>
		ICommand m_cmd_CalibrateWP;

		/// <summary>
		/// Writeable compression value of the block.
		/// </summary>
		Pump4000_ParameterInt m_prop_NanoCompress;

		/// <summary>
		/// Block appendix from the driver, used in the service device name.
		/// </summary>
		string m_blkAppendix;

		/// <summary>
		/// Unit name read from configuration. m_pressConvFactor is the result of converting 1 MPa
		/// into that unit, and it scales the pressure parameter ranges.
		/// </summary>
		string m_pressUnit;
		/// <summary>
		/// If the factor is 10, the pressure ranges run from 0 to 10000 and their last constructor
		/// argument is 10.
		/// </summary>
		double m_pressConvFactor;
		/// <summary>
		/// Status symbol whose integer value is cached in m_pressInKPA, for example "EPL.Pressure".
		/// </summary>
		string m_pressToWatch;
		/// <summary>
		/// Reset to 0 on Disconnect. Only the CalibrateWP preflight reads it.
		/// </summary>
		int m_pressInKPA;		// the current nano equilibration piston pressure (device-unit) to watch

		// ProFlow Service Properties
		IIntProperty m_prop_SensSolventIdx = null;
		/// <summary>
		/// ProFlow properties are plain DDK properties outside the parameter queue. Their set
		/// handlers just store the value, which is read when a calibration command is built.
		/// </summary>
		IStringProperty m_propSensName = null;
		IIntProperty m_prop_SensP3 = null;
		IIntProperty m_prop_SensP2 = null;
		IIntProperty m_prop_SensP1 = null;
		ICommand m_cmd_SensCalibrateFlow = null;
		ICommand m_cmd_SensCalibrateFlowWithParam = null;

		/// <summary>
		/// True from sending a flow calibration until its callback reports OK or failure. Connect
		/// clears it.
		/// </summary>
		bool m_bFlowCalibrationPending;
		/// <summary>
		/// For example "Flm.ActiveFlowL".
		/// </summary>
		string m_proFlowActiveParams;                     // status property holding the sensor's active flow parameters
		/// <summary>
		/// Null until the first matching status arrives, and again after Disconnect.
		/// </summary>
		double? m_currentProFlowResistance;// 4th active flow parameter / 100

		#endregion fields

		#region ctor
		/// <summary>
		/// Builds every side-specific string from the pump type and motor index. Nothing touches
		/// the DDK until Init.
		/// </summary>
		public Pump4000_ModuleNanoServicePumpBlock(PumpModelVariantEnums pumpType, int motorIdx)
		{
			m_motorIdx = motorIdx;

			// NCP_32 treats indexes above 1 as right; other types need above 2. For example, index
			// 2 gives "R" on NCP_32 and "L" otherwise.
			if (pumpType == PumpModelVariantEnums.NCP_32)
			{
				m_nanoMotorIdxStr = String.Format("NBlk{0:s}.", (m_motorIdx > 1) ? "R" : "L");
				m_motorIdxCmdString = String.Format("NBlk{0:s}.", (m_motorIdx > 1) ? "R" : "L");
				m_workingPistonStr = String.Format("WP{0:s}", (m_motorIdx > 1) ? "R" : "L");
				m_equilPistonString = String.Format("EP{0:s}", (m_motorIdx > 1) ? "R" : "L");
				m_pressToWatch = String.Format("EP{0:s}.Pressure", (m_motorIdx > 1) ? "R" : "L");
				m_orientationStr = (m_motorIdx > 1) ? Properties.Resources.right : Properties.Resources.left;
				// ProFlow active-parameter status name for the same side, used in OnStatusChange.
				m_proFlowActiveParams = "Flm.ActiveFlow" + ((m_motorIdx > 1) ? "R" : "L");
			}
			else
			{
				m_nanoMotorIdxStr = String.Format("NBlk{0:s}.", (m_motorIdx > 2) ? "R" : "L");
				m_motorIdxCmdString = String.Format("NBlk{0:s}.", (m_motorIdx > 2) ? "R" : "L");
				m_workingPistonStr = String.Format("WP{0:s}", (m_motorIdx > 2) ? "R" : "L");
				m_equilPistonString = String.Format("EP{0:s}", (m_motorIdx > 2) ? "R" : "L");
				m_pressToWatch = String.Format("EP{0:s}.Pressure", (m_motorIdx > 2) ? "R" : "L");
				m_orientationStr = (m_motorIdx > 2) ? Properties.Resources.right : Properties.Resources.left;
				m_proFlowActiveParams = "Flm.ActiveFlow" + ((m_motorIdx > 2) ? "R" : "L");
			}
			// No pressure is known before the first status, so the high-pressure check passes.
			m_pressInKPA = 0;
		}
		#endregion ctor

		#region IPump4000_Module Implementation
		/// <summary>
		/// Must run before any other member. It creates the queue and the service device, and it
		/// leaves m_Driver set, which the DDK and Cfg properties depend on.
		/// </summary>
		public void Init(Pump4000_Driver driver, IDevice owner)
		{
			// Assigned first because the DDK property used below reads m_Driver.
			m_Driver = driver;
			m_blkAppendix = m_Driver.BlockAppendix(m_motorIdx);
			m_MainDevice = driver.Main;
			m_DriverInfo = driver;
			m_owner = owner;
			// Each Init starts a new queue, so parameters from an earlier call are no longer
			// polled.
			m_ParameterQueue = new Queue<IPump4000_Parameter>();

			CmHelpers.UnitConversion unitConv = new CmHelpers.UnitConversion();

			// Pressure unit
			if (m_DriverInfo.PumpType == PumpModelVariantEnums.NCS_35)
			{
				// NCS_35 reads the pressure unit from the "Pump2" section, other types from
				// "Pump". Both fall back to "bar".
				string pressParameter = m_Driver.Cfg.LimitParameter("Pump2", "Pressure", "Unit", "bar");
				m_pressUnit = unitConv.PhysUnitName(unitConv.PhysUnitFindLatin(pressParameter));
			}
			else
			{
				string pressParameter = m_Driver.Cfg.LimitParameter("Pump", "Pressure", "Unit", "bar");
				m_pressUnit = unitConv.PhysUnitName(unitConv.PhysUnitFindLatin(pressParameter));
			}
			// Converts 1 MPa into the chosen unit. The result scales the ranges of the two
			// pressure parameters below.
			m_pressConvFactor = unitConv.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.ePhysUnitMPa,
													   unitConv.PhysUnitFindName(m_pressUnit), 1);

			// Create nano service devices
			m_device = DDK.CreateDeviceOnInstrument(m_owner.Name + "_Service_" + m_blkAppendix,
				 Resources.HID_Debug_Device, owner.InstrumentMap);
			// Ties the service device to the owning device passed to Init.
			m_device.SetOwner(m_owner);

			// Nano Pump "tweaks"
			m_device.AuditLevel = c_NoAuditing; // Noauditing for commands and parameters unless specified otherwise.

			// Nano Service Device
			m_prop_NanoSetFlow = new Pump4000_ParameterDouble(m_Driver.DDK,
				m_device, "NanoSetFlow", "Nano Pump Set Flow", 0.0, 50000.0, 2, "nl/min", 0.0, 1000.0);
			// Only a non-null wrapper is bound to its symbol and queued for status updates.
			if (m_prop_NanoSetFlow != null)
			{
				// Binds to the symbol built from the block prefix; the false flag marks it read
				// only.
				m_prop_NanoSetFlow.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "SetFlow",
					c_NoAuditing, false /*read only*/);
				// Enqueue order sets the order in which OnStatusChange offers packages.
				m_ParameterQueue.Enqueue(m_prop_NanoSetFlow);
			}

			// Phase and regulation range 0..256. Start/stop regulation writes them through
			// SendNewValue.
			m_prop_NanoPhase = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "NanoPhase", "Nano Phase", 0, 256, null, 0, 1);
			if (m_prop_NanoPhase != null)
			{
				m_prop_NanoPhase.InitSymbol(m_Driver,
				   this.m_nanoMotorIdxStr + "Phase",
				   c_NoAuditing, false/*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoPhase);
			}

			m_prop_Regulation = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "Regulation", "Regulation", 0, 256, null, 0, 1);
			if (m_prop_Regulation != null)
			{
				// Writeable so that start/stop regulation can send a new value.
				m_prop_Regulation.InitSymbol(m_Driver,
				   this.m_nanoMotorIdxStr + "Regulate",
				   c_NoAuditing, true /*writeable*/);
				m_ParameterQueue.Enqueue(m_prop_Regulation);
			}

			// Each command records at the command audit level, not the device's no-auditing level,
			// and dispatches to a handler below.
			m_cmd_InitNano = m_device.CreateCommand("NanoInit", "Init Nano Pump.");
			m_cmd_InitNano.AuditLevel = c_CommandAuditLevel;
			m_cmd_InitNano.OnCommand += new CommandEventHandler(this.OnSendInitNano);

			m_cmd_StartRegulation = m_device.CreateCommand("StartRegulation", "Start Nano Pump Regulation.");
			m_cmd_StartRegulation.AuditLevel = c_CommandAuditLevel;
			m_cmd_StartRegulation.OnCommand += new CommandEventHandler(this.OnSendStartRegulation);

			m_cmd_StopRegulation = m_device.CreateCommand("StopRegulation", "Stop Nano Pump Regulation.");
			m_cmd_StopRegulation.AuditLevel = c_CommandAuditLevel;
			m_cmd_StopRegulation.OnCommand += new CommandEventHandler(this.OnSendStopRegulation);

			// Positions in micrometres, 0..10000 with one decimal. These are writeable.
			m_prop_NanoPosEP = new Pump4000_ParameterDouble(m_Driver.DDK,
				m_device, "PositionEquilPiston", Resources.HID_NanoEquilPistonPos, 0.0, 10000.0, 1, unitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.ePhysUnitMicroMeter), 0.0, 10.0);
			if (m_prop_NanoPosEP != null)
			{
				m_prop_NanoPosEP.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "PosEP",
					c_NoAuditing, true);
				m_ParameterQueue.Enqueue(m_prop_NanoPosEP);
			}

			m_prop_NanoPosWP = new Pump4000_ParameterDouble(m_Driver.DDK,
				m_device, "PositionWorkingPiston", Resources.HID_NanoWorkingPistonPos, 0.0, 10000.0, 1, unitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.ePhysUnitMicroMeter), 0.0, 10.0);
			if (m_prop_NanoPosWP != null)
			{
				m_prop_NanoPosWP.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "PosWP",
					c_NoAuditing, true);
				m_ParameterQueue.Enqueue(m_prop_NanoPosWP);
			}

			// Speeds may be negative, since the range is -10000..10000. They use the piston
			// prefixes, not the block prefix.
			m_prop_NanoSpeedEP = new Pump4000_ParameterDouble(m_Driver.DDK,
				m_device, "SpeedEquilPiston", Resources.HID_NanoEquilPistonSpeed, -10000.0, 10000.0, 2, Resources.UnitMicroMeterPerSecond, 0.0, 5.3333333333333);
			if (m_prop_NanoSpeedEP != null)
			{
				m_prop_NanoSpeedEP.InitSymbol(m_Driver,
					this.m_equilPistonString + ".Speed",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoSpeedEP);
			}

			m_prop_NanoSpeedWP = new Pump4000_ParameterDouble(m_Driver.DDK,
				m_device, "SpeedWorkingPiston", Resources.HID_NanoWorkingPistonSpeed, -10000.0, 10000.0, 2, Resources.UnitMicroMeterPerSecond, 0.0, 5.3333333333333);
			if (m_prop_NanoSpeedWP != null)
			{
				m_prop_NanoSpeedWP.InitSymbol(m_Driver,
					this.m_workingPistonStr + ".Speed",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoSpeedWP);
			}

			// With a ProFlow flowmeter these two parameters are never created, and NanoResistance
			// instead comes from the ProFlow status.
			if (!m_Driver.NanoWithProFlowFlowmeter)
			{
				m_prop_NanoResistance = new Pump4000_ParameterDouble(m_Driver.DDK,
				   m_device, "Resistance", Resources.HID_NanoResistance, 4.0, 10000.0, 3, "bar/ul/min", 0.0, 1000.0);
				if (m_prop_NanoResistance != null)
				{
					m_prop_NanoResistance.InitSymbol(m_Driver,
						this.m_nanoMotorIdxStr + "Resistance",
						c_NoAuditing, false /*read only*/);
					m_ParameterQueue.Enqueue(m_prop_NanoResistance);
				}

				m_prop_NanoViscosity = new Pump4000_ParameterDouble(m_Driver.DDK,
					m_device, "Viscosity", Resources.HID_NanoViscosity, 20.0, 300.0, 1, unitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.ePhysUnitMilliPascalSecond), 0.0, 10.0);
				if (m_prop_NanoViscosity != null)
				{
					m_prop_NanoViscosity.InitSymbol(m_Driver,
						this.m_nanoMotorIdxStr + "Viscosity",
						c_NoAuditing, false /*read only*/);
					m_ParameterQueue.Enqueue(m_prop_NanoViscosity);
				}
			}

			// Writeable compression, integer range 0..10000.
			m_prop_NanoCompress = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "Compression", Resources.HID_NanoCompression, 0, 10000, "1/0.01bar*10p9", 0, 1);
			if (m_prop_NanoCompress != null)
			{
				m_prop_NanoCompress.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "Compress",
					c_NoAuditing, true /*writeable*/);
				m_ParameterQueue.Enqueue(m_prop_NanoCompress);
			}

			// Hold-pressure mode is limited to 0 or 1.
			m_prop_NanoHoldPressure = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "HoldPressureMode", Resources.HID_NanoPressureHoldMode, 0, 1, "", 0, 1);
			if (m_prop_NanoHoldPressure != null)
			{
				m_prop_NanoHoldPressure.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "HoldPressure",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoHoldPressure);
			}

			// The upper bound is 1000 times the factor, so 1000 in MPa terms in the chosen unit.
			// The last argument divides 100 by the factor.
			m_prop_NanoHoldPressValue = new Pump4000_ParameterDouble(m_Driver.DDK,
				m_device, "NanoHoldPressValue", Resources.HID_NanoPressureToHold, 0, 1000 * m_pressConvFactor, 2, m_pressUnit, 0.0, 100.0 / m_pressConvFactor);
			if (m_prop_NanoHoldPressValue != null)
			{
				m_prop_NanoHoldPressValue.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "HoldPressVal",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoHoldPressValue);
			}

			// Working-piston pressure shares the hold value's unit and range but reads the
			// working-piston Pressure symbol.
			m_prop_WorkingPistonPressure = new Pump4000_ParameterDouble(m_Driver.DDK,
				m_device, "WorkingPistonPressure", Resources.HID_WorkingPistonPressure, 0, 1000 * m_pressConvFactor, 2, m_pressUnit, 0.0, 100.0 / m_pressConvFactor);
			if (m_prop_WorkingPistonPressure != null)
			{
				m_prop_WorkingPistonPressure.InitSymbol(m_Driver,
					this.m_workingPistonStr + ".Pressure",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_WorkingPistonPressure);
			}

			// Factor (0..200000) and offset (-100000..100000) are writeable and built without the
			// trailing two arguments the other parameters pass.
			m_prop_actPressureFactor = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "ActiveWorkingPressFactor", Resources.HID_Debug_Device, 0, 200000, "");
			if (m_prop_actPressureFactor != null)
			{
				m_prop_actPressureFactor.InitSymbol(m_Driver,
					this.m_workingPistonStr + ".ActivePressFactor", c_NoAuditing, true /*writeable*/);
				m_ParameterQueue.Enqueue(m_prop_actPressureFactor);
			}

			m_prop_actPressureOffset = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "ActiveWorkingPressOffset", Resources.HID_Debug_Device, -100000, 100000, "");
			if (m_prop_actPressureOffset != null)
			{
				m_prop_actPressureOffset.InitSymbol(m_Driver,
					this.m_workingPistonStr + ".ActivePressOffset", c_NoAuditing, true /*writeable*/);
				m_ParameterQueue.Enqueue(m_prop_actPressureOffset);
			}

			// PID gains accept -1000000..1000000 and are bound read only.
			m_prop_NanoKp = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "Kp", Resources.HID_NanoPIDParameter, -1000000, 1000000, "", 0, 1);
			if (m_prop_NanoKp != null)
			{
				m_prop_NanoKp.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "KP",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoKp);
			}

			m_prop_NanoKi = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "Ki", Resources.HID_NanoPIDParameter, -1000000, 1000000, "", 0, 1);
			if (m_prop_NanoKi != null)
			{
				m_prop_NanoKi.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "KI",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoKi);
			}

			m_prop_NanoKd = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "Kd", Resources.HID_NanoPIDParameter, -1000000, 1000000, "", 0, 1);
			if (m_prop_NanoKd != null)
			{
				m_prop_NanoKd.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "KD",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_NanoKd);
			}

			// The I-limit range is 0..50000000.
			m_prop_pidILimit = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "PIDILimit", Resources.HID_NanoPIDILimitParameter, 0, 50000000, "", 0, 1);
			if (m_prop_pidILimit != null)
			{
				m_prop_pidILimit.InitSymbol(m_Driver,
					this.m_nanoMotorIdxStr + "ILimit",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_pidILimit);
			}

			// Both piston calibrations accept 1..3828.
			m_prop_CalibEquil = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "CalibEquilPiston", Resources.HID_NanoCalibParameter, 1, 3828, "", 0, 1);
			if (m_prop_CalibEquil != null)
			{
				m_prop_CalibEquil.InitSymbol(m_Driver,
					this.m_equilPistonString + ".Calib",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_CalibEquil);
			}

			m_prop_CalibWorking = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "CalibWorkingPiston", Resources.HID_NanoCalibParameter, 1, 3828, "", 0, 1);
			if (m_prop_CalibWorking != null)
			{
				m_prop_CalibWorking.InitSymbol(m_Driver,
					this.m_workingPistonStr + ".Calib",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_CalibWorking);
			}

			// Ax uses nearly the full int range, from -2147483645 to 2147483644.
			m_prop_AxParam = new Pump4000_ParameterInt(m_Driver.DDK,
				m_device, "Ax", Resources.HID_NanoAxParameter, -2147483645, 2147483644, "", 0, 1);
			if (m_prop_AxParam != null)
			{
				m_prop_AxParam.InitSymbol(m_Driver,
					this.m_workingPistonStr + ".Ax",
					c_NoAuditing, false /*read only*/);
				m_ParameterQueue.Enqueue(m_prop_AxParam);
			}

			// The preflight checks cached pressure before a run. The command handler sends the
			// calibration.
			m_cmd_CalibrateWP = m_device.CreateCommand("CalibrateWP", "Calibrate WP pressure sensor to EP's pressure value.");
			m_cmd_CalibrateWP.AuditLevel = c_CommandAuditLevel;
			m_cmd_CalibrateWP.OnPreflightCommand += new CommandEventHandler(m_cmd_CalibrateWP_OnPreflightCommand);
			m_cmd_CalibrateWP.OnCommand += new CommandEventHandler(this.OnSendCalibrateWP);

			// Cycles is limited to 0..10000.
			ITypeInt typeintMinMaxZero = DDK.CreateInt(0, 10000);
			m_cmd_Purge = m_device.CreateCommand("Purge", "Purge block. EP moves Cycles times forward, WP opposes.");
			m_cmd_Purge.OnCommand += new CommandEventHandler(this.OnSendPurge);
			m_cmd_Purge.AddParameter("Cycles", "EP cycles Count times, WP opposes", typeintMinMaxZero);


			// Solvent index 0..9. The calibration is refused while it has no value.
			ITypeInt typeintNullAllAccess = DDK.CreateInt(0, 9);
			m_prop_SensSolventIdx = m_device.CreateProperty("ProFlowSolventIndex", "", typeintNullAllAccess);
			m_prop_SensSolventIdx.OnSetProperty += new SetPropertyEventHandler(this.m_prop_SensSolventIdx_OnSetProperty);

			// Solvent name uses a string type created with 8. It is refused when empty.
			ITypeString typestrSensName = DDK.CreateString(8);
			m_propSensName = m_device.CreateProperty("ProFlowSolventName", "", typestrSensName);
			m_propSensName.OnSetProperty += new SetPropertyEventHandler(this.m_propSensName_OnSetProperty);

			// P coefficients span int.MinValue + 1 up to int.MaxValue. All three share one set
			// handler.
			ITypeInt typeintNullAllAccess2 = DDK.CreateInt(int.MinValue + 1, int.MaxValue);
			m_prop_SensP3 = m_device.CreateProperty("ProFlowSolventP3", "", typeintNullAllAccess2);
			m_prop_SensP3.OnSetProperty += new SetPropertyEventHandler(this.m_prop_SensPCoefficient_OnSetProperty);

			m_prop_SensP2 = m_device.CreateProperty("ProFlowSolventP2", "", typeintNullAllAccess2);
			m_prop_SensP2.OnSetProperty += new SetPropertyEventHandler(this.m_prop_SensPCoefficient_OnSetProperty);

			m_prop_SensP1 = m_device.CreateProperty("ProFlowSolventP1", "", typeintNullAllAccess2);
			m_prop_SensP1.OnSetProperty += new SetPropertyEventHandler(this.m_prop_SensPCoefficient_OnSetProperty);

			// Both calibration commands share their preflight and command handlers, which tell
			// them apart by comparing args.Command with m_cmd_SensCalibrateFlowWithParam.
			m_cmd_SensCalibrateFlow = m_device.CreateCommand("ProFlowCalibrateSolvent", "");
			m_cmd_SensCalibrateFlow.OnPreflightCommand += new CommandEventHandler(this.m_cmd_SensCalibrateFlow_OnPreflightCommand);
			m_cmd_SensCalibrateFlow.OnCommand += new CommandEventHandler(this.m_cmd_SensCalibrateFlow_OnCommand);

			m_cmd_SensCalibrateFlowWithParam = m_device.CreateCommand("ProFlowSetCalibrationParams", "");
			m_cmd_SensCalibrateFlowWithParam.OnPreflightCommand += new CommandEventHandler(this.m_cmd_SensCalibrateFlow_OnPreflightCommand);
			m_cmd_SensCalibrateFlowWithParam.OnCommand += new CommandEventHandler(this.m_cmd_SensCalibrateFlow_OnCommand);
		}

		/// <summary>
		///  Called after successfully connect.
		/// </summary>
		public bool Connect()
		{
			// Clears a pending flag left from an earlier session so readiness is not blocked after
			// reconnect.
			m_bFlowCalibrationPending = false;
			return true;
		}

		/// <summary>
		///  Called when disconnecting from the instrument.
		/// </summary>
		public bool Disconnect()
		{
			// Drops cached status values so stale data is not used after reconnect.
			m_pressInKPA = 0;
			m_currentProFlowResistance = null;
			return true;
		}

		/// <summary>
		/// Returns true if the module is ready for injection. In this case, we can only be ready if flow calibration is not pending.
		/// </summary>
		public bool ReadyForInject()
		{
			// False for as long as a flow calibration is pending.
			return !m_bFlowCalibrationPending;
		}

		/// <summary>
		/// Query the Module-Name.
		/// </summary>
		public string ModuleName()
		{
			// Always returns an empty name.
			return String.Empty;
		}

		/// <summary>
		/// The DDK Device.
		/// </summary>
		public IDevice DDKDevice { get { return m_owner; } }

		/// <summary>
		/// Yields null when no main device is set.
		/// </summary>
		private IDevice MainDDKDevice { get { return m_MainDevice == null ? null : m_MainDevice.DDKMainDevice; } }

		/// <summary>
		/// Handles status packages. Cached fields are updated only for packages that no queued
		/// parameter claims.
		/// </summary>
		public void OnStatusChange(com.Pump4000ComPackage package)
		{
			// first check all parameters without driver function ... 
			foreach (IPump4000_Parameter param in m_ParameterQueue)
			{
				// A claimed package ends processing, so the manual checks below never see it.
				if (param != null)
					if (param.UpdateParameter(package))
						return;
			}

			// Update manually given parameters
			if (package.IsStatusFromProperty(m_pressToWatch))
			{
				// Non-integer responses leave the cached pressure unchanged.
				int? val = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
				if (val.HasValue)
				{
					m_pressInKPA = val.Value;
				}
			}
			if (package.IsStatusFromProperty(m_proFlowActiveParams))
			{
				// Takes the 4th integer of the response and divides it by 100, so 250 becomes 2.5.
				int? activePressParam = Pump4000Utilities.GetIntParameterFromResponse(package.Response, 4);
				if (activePressParam.HasValue)
				{
					m_currentProFlowResistance = (((double)(activePressParam.Value)) / 100.0);
				}
			}
		}

		/// <summary>
		/// A revoked port needs no action here.
		/// </summary>
		public void OnRevoked(IPort_User port)
		{

		}

		/// <summary>
		/// Null-safe accessors. Inside this class, DDK refers to this property, so DDK calls in
		/// Init go through m_Driver.DDK.
		/// </summary>
		private Pump4000Utils.ConfigurationParser Cfg { get { return m_Driver == null ? null : m_Driver.Cfg; } }
		private IDDK DDK { get { return m_Driver == null ? null : m_Driver.DDK; } }

		/// <summary>
		/// With ProFlow, the value comes from status, or null if none has arrived. Without ProFlow,
		/// it is the Resistance parameter's value. Otherwise it is null.
		/// </summary>
		internal double? NanoResistance
		{
			get
			{
				if (m_Driver.NanoWithProFlowFlowmeter && m_currentProFlowResistance.HasValue)
				{
					return m_currentProFlowResistance;
				}
				else
				{
					if (!m_Driver.NanoWithProFlowFlowmeter && m_prop_NanoResistance != null && m_prop_NanoResistance.Property != null)
					{
						return m_prop_NanoResistance.Property.Value;
					}
				}
				return null;
			}

		}

		#endregion IPump4000_Module Implementation

		#region Proflow service commands

		/// <summary>
		/// A pending calibration produces an error audit and skips validation. Otherwise it runs
		/// the same checks the command repeats.
		/// </summary>
		private void m_cmd_SensCalibrateFlow_OnPreflightCommand(CommandEventArgs args)
		{
			if (m_bFlowCalibrationPending)
			{
				m_device.AuditMessage(AuditLevel.AuditError, "Flow Calibration is already running. You must wait until previous calibration process has ended");
				return;
			}

			// A null args counts as the plain calibration, without P coefficients.
			bool bIsParamSetCommand = (args != null && args.Command == m_cmd_SensCalibrateFlowWithParam);
			CheckProFlowCommandsParameters(bIsParamSetCommand);
		}

		/// <summary>
		/// Checks name, then index, then P3, P2 and P1 (the last three only for the parameter
		/// variant). It reports the first missing value as a warning and returns false.
		/// </summary>
		private bool CheckProFlowCommandsParameters(bool bIsParamSetCommand)
		{
			if (string.IsNullOrEmpty(m_propSensName.Value))
			{
				m_device.AuditMessage(AuditLevel.AuditWarning, "Can't execut flow calibration: Solvent name not specified");
				return false;
			}

			if (!m_prop_SensSolventIdx.Value.HasValue)
			{
				m_device.AuditMessage(AuditLevel.AuditWarning, "Can't execut flow calibration: Solvent index not specified");
				return false;
			}

			if (bIsParamSetCommand)
			{
				if (!m_prop_SensP3.Value.HasValue)
				{
					m_device.AuditMessage(AuditLevel.AuditWarning, "Can't execut flow calibration: Solvent parameter P3 not specified");
					return false;
				}

				if (!m_prop_SensP2.Value.HasValue)
				{
					m_device.AuditMessage(AuditLevel.AuditWarning, "Can't execut flow calibration: Solvent parameter P2 not specified");
					return false;
				}

				if (!m_prop_SensP1.Value.HasValue)
				{
					m_device.AuditMessage(AuditLevel.AuditWarning, "Can't execut flow calibration: Solvent parameter P1 not specified");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Validates again when run. On failure nothing is sent and the pending flag is left
		/// unchanged.
		/// </summary>
		private void m_cmd_SensCalibrateFlow_OnCommand(CommandEventArgs args)
		{
			bool bIsParamSetCommand = (args != null && args.Command == m_cmd_SensCalibrateFlowWithParam);
			if (!CheckProFlowCommandsParameters(bIsParamSetCommand))
				return;

			// Set before queueing. Only OnSendCalibrateFlowCallback clears it, apart from Connect.
			m_bFlowCalibrationPending = true;
			string strCommand;
			// NCP_14 subtracts 2 from the motor index, others subtract 1. Motor index 3 gives 1 on
			// NCP_14 and 2 otherwise.
			int nBlockIdx = (((Pump4000_ModelIDs)m_Driver.Cfg.PumpSubType == Pump4000_ModelIDs.NCP_14) ?
										m_motorIdx - 2 : m_motorIdx - 1);

			if (bIsParamSetCommand)
			{
				// With block 1, index 3, name "ABC" and P3..P1 = 10, 20, 30, this gives
				// Flm.CalibrateFlow=1,3,"ABC",10,20,30.
				strCommand = String.Format("Flm.CalibrateFlow={0:d1},{1:d1},\"{2:s}\",{3:d},{4:d},{5:d}",
					nBlockIdx,
					m_prop_SensSolventIdx.Value.Value,
					m_propSensName.Value,
					m_prop_SensP3.Value,
					m_prop_SensP2.Value,
					m_prop_SensP1.Value);
			}
			else
			{
				// The plain variant sends only block, index and quoted name, for example
				// Flm.CalibrateFlow=1,3,"ABC".
				strCommand = String.Format("Flm.CalibrateFlow={0:d1},{1:d1},\"{2:s}\"", nBlockIdx, m_prop_SensSolventIdx.Value.Value, m_propSensName.Value);
			}

			// Queued on the main device. The result arrives in the callback below.
			com.Pump4000ComPackage cmd = new com.Pump4000ComPackage(strCommand,
				new com.Pump4000CommCallback(this.OnSendCalibrateFlowCallback));
			m_MainDevice.TaskSend(cmd);
		}

		/// <summary>
		/// Pending keeps the flag set and announces the start. OK clears it. Any other result
		/// parses an error response if there is one, warns and clears it.
		/// </summary>
		private void OnSendCalibrateFlowCallback(com.Pump4000ComPackage cmd)
		{
			// if the command was accepted, the pump will report "PENDING".
			if (cmd.Result == com.ECommunicationResults.AswPending)
			{
				m_device.AuditMessage(AuditLevel.AuditInfo,
					"Flow Calibration has started, please wait .....");
			}
			else
			{
				if (cmd.Result == com.ECommunicationResults.AswOk)
				{
					m_device.AuditMessage(AuditLevel.AuditInfo,
					   "Flow Calibration has ended successfully.");
					m_bFlowCalibrationPending = false;
				}
				else
				{
					if (cmd.Result == com.ECommunicationResults.AswError)
						parseMsgFunctions.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
					m_device.AuditMessage(AuditLevel.AuditWarning,
					  "Failed to set calibrate flow!");
					m_bFlowCalibrationPending = false;

				}
			}
		}

		/// <summary>
		/// Shared by P1, P2 and P3. It updates whichever integer property raised the event with the
		/// requested value.
		/// </summary>
		private void m_prop_SensPCoefficient_OnSetProperty(SetPropertyEventArgs args)
		{
			SetIntPropertyEventArgs ipargs = args as SetIntPropertyEventArgs;
			if (ipargs != null && ipargs.Property != null)
			{
				IIntProperty intPropartry = ipargs.Property as IIntProperty;

				if (intPropartry != null)
				{
					intPropartry.Update(ipargs.NewValue);
				}
			}
		}

		/// <summary>
		/// Always stores the new value into the name property, whatever the args' property is.
		/// </summary>
		private void m_propSensName_OnSetProperty(SetPropertyEventArgs args)
		{
			SetStringPropertyEventArgs strargs = args as SetStringPropertyEventArgs;
			if (strargs != null && strargs.Property != null)
			{
				IStringProperty stringProperty = m_propSensName;

				if (stringProperty != null)
				{
					stringProperty.Update(strargs.NewValue);
				}
			}
		}

		/// <summary>
		/// Stores the requested index so the calibration checks can see it.
		/// </summary>
		private void m_prop_SensSolventIdx_OnSetProperty(SetPropertyEventArgs args)
		{
			SetIntPropertyEventArgs ipargs = args as SetIntPropertyEventArgs;
			if (ipargs != null && ipargs.Property != null)
			{
				m_prop_SensSolventIdx.Update(ipargs.NewValue);
			}
		}

		#endregion

		#region Nano Commands

		/// <summary>
		/// Queues Home for the working piston, then for the equilibration piston, as two separate
		/// packages.
		/// </summary>
		private void OnSendInitNano(CommandEventArgs args)
		{
			com.Pump4000ComPackage cmd1 = new com.Pump4000ComPackage(m_workingPistonStr + ".Home", OnSendNanoCommandCallback);
			m_MainDevice.TaskSend(cmd1);

			com.Pump4000ComPackage cmd2 = new com.Pump4000ComPackage(m_equilPistonString + ".Home", OnSendNanoCommandCallback);
			m_MainDevice.TaskSend(cmd2);
		}

		/// <summary>
		/// Starts both pistons at speed 1, then sends regulation 1 and phase 1 through their
		/// parameter wrappers.
		/// </summary>
		private void OnSendStartRegulation(CommandEventArgs args)
		{
			com.Pump4000ComPackage cmd1 = new com.Pump4000ComPackage(m_workingPistonStr + ".Speed=1", OnSendNanoCommandCallback);
			m_MainDevice.TaskSend(cmd1);
			com.Pump4000ComPackage cmd2 = new com.Pump4000ComPackage(m_equilPistonString + ".Speed=1", OnSendNanoCommandCallback);
			m_MainDevice.TaskSend(cmd2);
			m_prop_Regulation.SendNewValue(1);
			m_prop_NanoPhase.SendNewValue(1);
		}

		/// <summary>
		/// Reverses the start order: regulation and phase go to 0 first, then both speeds are set
		/// to 0.
		/// </summary>
		private void OnSendStopRegulation(CommandEventArgs args)
		{
			m_prop_Regulation.SendNewValue(0);
			m_prop_NanoPhase.SendNewValue(0);

			com.Pump4000ComPackage cmd1 = new com.Pump4000ComPackage(m_workingPistonStr + ".Speed=0", OnSendNanoCommandCallback);
			m_MainDevice.TaskSend(cmd1);
			com.Pump4000ComPackage cmd2 = new com.Pump4000ComPackage(m_equilPistonString + ".Speed=0", OnSendNanoCommandCallback);
			m_MainDevice.TaskSend(cmd2);
		}

		/// <summary>
		/// Acts only during a ready check. Above 30000 in device units it audits an error;
		/// otherwise it shows the ProFlow or classic note.
		/// </summary>
		private void m_cmd_CalibrateWP_OnPreflightCommand(CommandEventArgs args)
		{
			if (args.RunContext.IsReadyCheck)
			{
				if (m_pressInKPA > 30000)
				{
					string strmessage = String.Format(Properties.Resources.Pf_Error_CalibrateWP_HighPressure, m_orientationStr);
					m_device.AuditMessage(AuditLevel.AuditError, strmessage);
				}
				else
				{
					if (m_Driver.NanoWithProFlowFlowmeter)
						m_device.AuditMessage(AuditLevel.AuditDisplay, Properties.Resources.Pf_Warn_CalibrateWP_ProFlow);
					else
						m_device.AuditMessage(AuditLevel.AuditDisplay, Properties.Resources.Pf_Warn_CalibrateWP_Classic);
				}
			}
		}

		/// <summary>
		/// Sends for example "Flm.CalibrateWPL".
		/// </summary>
		private void OnSendCalibrateWP(CommandEventArgs args)
		{
			com.Pump4000ComPackage cmd = new com.Pump4000ComPackage("Flm.Calibrate" + m_workingPistonStr, OnSendNanoCommandCallback);
			m_MainDevice.TaskSend(cmd);
		}

		/// <summary>
		/// A Cycles value without a number throws. Five cycles on the left block send
		/// "NBlkL.Purge=5".
		/// </summary>
		private void OnSendPurge(CommandEventArgs args)
		{
			IIntParameterValue cycles_value = args.ParameterValue(m_cmd_Purge.FindParameter("Cycles")) as IIntParameterValue;
			if (cycles_value != null)
			{
				if (!cycles_value.Value.HasValue)
				{
					throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);
				}
				else
				{
					string cmd_string = this.m_motorIdxCmdString + "Purge=";
					com.Pump4000ComPackage cmd = new com.Pump4000ComPackage(cmd_string + cycles_value.Value.Value.ToString(), OnSendPurgeCommandCallback);
					m_MainDevice.TaskSend(cmd);
				}
			}
		}

		/// <summary>
		/// Pending announces the start, OK the end. Any other result parses an error response if
		/// there is one, then audits a failure for this side.
		/// </summary>
		private void OnSendPurgeCommandCallback(com.Pump4000ComPackage cmd)
		{
			if (cmd.Result == com.ECommunicationResults.AswPending)
			{
				m_device.AuditMessage(AuditLevel.AuditInfo, String.Format(Mivotor.Pump4000Driver.Properties.Resources.StartNanoPurging_F, this.m_orientationStr));
			}
			else
			{
				if (cmd.Result == com.ECommunicationResults.AswOk)
				{
					m_device.AuditMessage(AuditLevel.AuditInfo, String.Format(Mivotor.Pump4000Driver.Properties.Resources.NanoPurgingFinished_F, this.m_orientationStr));
				}
				else
				{
					if (cmd.Result == com.ECommunicationResults.AswError)
						parseMsgFunctions.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
					m_device.AuditMessage(AuditLevel.AuditError, String.Format(Mivotor.Pump4000Driver.Properties.Resources.Err_NanoPurgingFailed_F, this.m_orientationStr));
				}
			}
		}

		/// <summary>
		/// Shared callback for Home, Speed and WP calibration. It examines the result only when a
		/// response exists, and its switch takes no action for any result.
		/// </summary>
		private void OnSendNanoCommandCallback(com.Pump4000ComPackage cmd)
		{
			if (cmd.HasResponse)
			{
				switch (cmd.Result)
				{

				}
			}
		}

		#endregion

	} // class Pump4000_ModuleNanoServicePumpBlock
} // namespace Mivotor.Pump4000Driver
