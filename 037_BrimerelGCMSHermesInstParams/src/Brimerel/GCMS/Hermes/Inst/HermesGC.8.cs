/*
 * Provides the Hermes GC's helpers for instrument status and parameter parsing: version
 * thresholds, a builder that turns ready-status flags into a wait list, and a reader for parameter
 * records in a stream. ReadParam expects each record as a group byte, a parameter ID byte and a
 * length byte, then hands the stream and length to the parameter's own ReadValue. A zero length
 * marks a nack followed by one error byte. FindParam picks a typed parameter out of a mixed list.
 * RunLogCodeItems pairs each run log code with the kind of value it carries, using RunLogCodeInfo
 * and RunLogCodeType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Comm;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst
{
	/// <summary>
	/// This class provides the instrument-specific implementation for Hermes GC.
	/// </summary>
	public partial class HermesGC : GCBase
	{
		/// <summary>
		/// Each feature gets its own named threshold even where the numbers match, so one feature's
		/// cutoff can change without moving the others; extended info, valve oven and enhanced aux
		/// carriers all sit at 2.0 here.
		/// </summary>
		private static readonly Version Version_ExtendedInfoSupport = new Version(2, 0);
		private static readonly Version Version_ValveOvenSupport = new Version(2, 0);
		private static readonly Version Version_EnhancedAuxCarriers = new Version(2, 0);
		/// <summary>
		/// Inlet subtype and valve type share the higher 3.0 threshold, so a device reporting 2.x
		/// would pass the three checks above but not these two.
		/// </summary>
		private static readonly Version Version_InletSubtypeSupport = new Version(3, 0);
		private static readonly Version Version_ValveTypeSupport = new Version(3, 0);

		#region CreateWaitStatusList

		/// <summary>
		/// Create the list of objects to monitor to determine if the instrument status needs to
		/// be updated.
		/// </summary>
		/// <param name="statusBytes">The parameter that has the object to read and set
		/// the shared status bytes that indicate the source of a ready status change.</param>
		/// <returns>
		/// The list of objects to monitor.
		/// </returns>
		/// <remarks>
		/// Ready is not included in the returned list because the status request command, 
		/// StatusCommand, that retrieves the instrument status provides the current ready 
		/// status for all instruments.
		/// </remarks>
		private WaitStatus[] CreateWaitStatusList(Main_StatusBytes statusBytes)
		{
			// Entries are appended in the order the checks run, so the resulting array's order is
			// fixed by the sequence of if statements below, not by the enum values.
			var lstStatus = new List<WaitStatus>();

			// Include the bytes in the list only if the instrument returned them. If it
			// didn't, it can't go ready but we should still send status requests.
			if (!statusBytes.HasValue)
			{
				// No status bytes gives a one-element array holding None rather than an empty
				// array, so the caller still has something to wait on and keeps polling; if bytes
				// are present but no flag is set, the result is empty instead.
				lstStatus.Add(WaitStatus.None);
			}
			else
			{
				// The order of these if statements should match the order of the
				// actual status flags.
				if (statusBytes.OvenDoor) lstStatus.Add(WaitStatus.OvenDoor);
				// The oven checks come first, matching the first flags in the status bytes; moving
				// a check changes the array's order.
				if (statusBytes.OvenTemperature) lstStatus.Add(WaitStatus.OvenTemperature);

				// Front and back inlets each have four checks in the same order: temperature,
				// pressure, split flow and purge flow.
				if (statusBytes.InletTemperatureFront) lstStatus.Add(WaitStatus.InletTemperatureFront);
				if (statusBytes.InletPressureFront) lstStatus.Add(WaitStatus.InletPressureFront);
				// The status property names put Split or Purge before Flow while the WaitStatus
				// names put Flow first, so these pairs must be matched by meaning rather than by
				// identical spelling.
				if (statusBytes.InletSplitFlowFront) lstStatus.Add(WaitStatus.InletFlowSplitFront);
				if (statusBytes.InletPurgeFlowFront) lstStatus.Add(WaitStatus.InletFlowPurgeFront);

				if (statusBytes.InletTemperatureBack) lstStatus.Add(WaitStatus.InletTemperatureBack);
				if (statusBytes.InletPressureBack) lstStatus.Add(WaitStatus.InletPressureBack);
				if (statusBytes.InletSplitFlowBack) lstStatus.Add(WaitStatus.InletFlowSplitBack);
				if (statusBytes.InletPurgeFlowBack) lstStatus.Add(WaitStatus.InletFlowPurgeBack);

				// Each detector location (front, back, aux right, aux left) contributes up to
				// seven entries in the same sequence: temperature, FPD cell temperature, FPD PMT
				// voltage, gas 1 to 3, then ready.
				if (statusBytes.DetectorTemperatureFront) lstStatus.Add(WaitStatus.DetectorTemperatureFront);
				if (statusBytes.DetectorFPDCellTemperatureFront) lstStatus.Add(WaitStatus.DetectorFPDCellTemperatureFront);
				if (statusBytes.DetectorFPDPMTVoltageFront) lstStatus.Add(WaitStatus.DetectorFPDPMTVoltageFront);
				if (statusBytes.DetectorGas1Front) lstStatus.Add(WaitStatus.DetectorGas1Front);
				if (statusBytes.DetectorGas2Front) lstStatus.Add(WaitStatus.DetectorGas2Front);
				if (statusBytes.DetectorGas3Front) lstStatus.Add(WaitStatus.DetectorGas3Front);
				if (statusBytes.DetectorReadyFront) lstStatus.Add(WaitStatus.DetectorReadyFront);

				if (statusBytes.DetectorTemperatureBack) lstStatus.Add(WaitStatus.DetectorTemperatureBack);
				if (statusBytes.DetectorFPDCellTemperatureBack) lstStatus.Add(WaitStatus.DetectorFPDCellTemperatureBack);
				if (statusBytes.DetectorFPDPMTVoltageBack) lstStatus.Add(WaitStatus.DetectorFPDPMTVoltageBack);
				if (statusBytes.DetectorGas1Back) lstStatus.Add(WaitStatus.DetectorGas1Back);
				if (statusBytes.DetectorGas2Back) lstStatus.Add(WaitStatus.DetectorGas2Back);
				if (statusBytes.DetectorGas3Back) lstStatus.Add(WaitStatus.DetectorGas3Back);
				if (statusBytes.DetectorReadyBack) lstStatus.Add(WaitStatus.DetectorReadyBack);

				// The aux right detector block comes before aux left, and that order carries
				// through to the returned array.
				if (statusBytes.DetectorTemperatureAuxRight) lstStatus.Add(WaitStatus.DetectorTemperatureAuxRight);
				if (statusBytes.DetectorFPDCellTemperatureAuxRight) lstStatus.Add(WaitStatus.DetectorFPDCellTemperatureAuxRight);
				if (statusBytes.DetectorFPDPMTVoltageAuxRight) lstStatus.Add(WaitStatus.DetectorFPDPMTVoltageAuxRight);
				if (statusBytes.DetectorGas1AuxRight) lstStatus.Add(WaitStatus.DetectorGas1AuxRight);
				if (statusBytes.DetectorGas2AuxRight) lstStatus.Add(WaitStatus.DetectorGas2AuxRight);
				if (statusBytes.DetectorGas3AuxRight) lstStatus.Add(WaitStatus.DetectorGas3AuxRight);
				if (statusBytes.DetectorReadyAuxRight) lstStatus.Add(WaitStatus.DetectorReadyAuxRight);

				if (statusBytes.DetectorTemperatureAuxLeft) lstStatus.Add(WaitStatus.DetectorTemperatureAuxLeft);
				if (statusBytes.DetectorFPDCellTemperatureAuxLeft) lstStatus.Add(WaitStatus.DetectorFPDCellTemperatureAuxLeft);
				if (statusBytes.DetectorFPDPMTVoltageAuxLeft) lstStatus.Add(WaitStatus.DetectorFPDPMTVoltageAuxLeft);
				if (statusBytes.DetectorGas1AuxLeft) lstStatus.Add(WaitStatus.DetectorGas1AuxLeft);
				if (statusBytes.DetectorGas2AuxLeft) lstStatus.Add(WaitStatus.DetectorGas2AuxLeft);
				if (statusBytes.DetectorGas3AuxLeft) lstStatus.Add(WaitStatus.DetectorGas3AuxLeft);
				if (statusBytes.DetectorReadyAuxLeft) lstStatus.Add(WaitStatus.DetectorReadyAuxLeft);

				// Two aux control temperatures, then two valve oven temperatures, are checked in
				// numeric order.
				if (statusBytes.AuxControlTemperature1) lstStatus.Add(WaitStatus.AuxControlTemperature1);
				if (statusBytes.AuxControlTemperature2) lstStatus.Add(WaitStatus.AuxControlTemperature2);

				if (statusBytes.ValveOvenTemperature1) lstStatus.Add(WaitStatus.ValveOvenTemperature1);
				if (statusBytes.ValveOvenTemperature2) lstStatus.Add(WaitStatus.ValveOvenTemperature2);

				// Six aux carrier flags map one-to-one onto AuxCarrier1 through AuxCarrier6.
				if (statusBytes.AuxCarrier1) lstStatus.Add(WaitStatus.AuxCarrier1);
				if (statusBytes.AuxCarrier2) lstStatus.Add(WaitStatus.AuxCarrier2);
				if (statusBytes.AuxCarrier3) lstStatus.Add(WaitStatus.AuxCarrier3);
				if (statusBytes.AuxCarrier4) lstStatus.Add(WaitStatus.AuxCarrier4);
				if (statusBytes.AuxCarrier5) lstStatus.Add(WaitStatus.AuxCarrier5);
				if (statusBytes.AuxCarrier6) lstStatus.Add(WaitStatus.AuxCarrier6);

				// These four conditions are not tied to a heated zone or gas and come last, after
				// every hardware zone.
				if (statusBytes.InhibitReady) lstStatus.Add(WaitStatus.InhibitReady);
				if (statusBytes.EquilibrationTime) lstStatus.Add(WaitStatus.EquilibrationTime);
				if (statusBytes.PrepRunEvents) lstStatus.Add(WaitStatus.PrepRunEvents);
				if (statusBytes.ReadyDelay) lstStatus.Add(WaitStatus.ReadyDelay);
			}

			// Each set flag adds exactly one entry; for example, with only OvenDoor and
			// DetectorReadyBack set the result is [OvenDoor, DetectorReadyBack].
			return lstStatus.ToArray();
		}
		#endregion

		#region ReadParam

		/// <summary>
		/// Scans the list in enumeration order and returns the first parameter whose runtime type
		/// is T or derives from T; an empty list, or one with no match, gives null.
		/// </summary>
		private T FindParam<T>(IEnumerable<Param> list) where T : Param
		{
			// Get the generic type specified.
			foreach (Param item in list)
			{
				// A null element fails the is test, so it is skipped rather than returned.
				if (item is T)
				{
					return item as T;
				}
			}
			// Casting through object is what lets a null be returned for a T that is only
			// constrained to Param.
			return (T)(object)null;
		}


		/// <summary>
		/// Read a parameter from the stream.
		/// </summary>
		/// <param name="param">The template of the parameter to read.</param>
		/// <param name="stream">The stream that contains the parameter data.</param>
		/// <returns>true if parameter read successfully; false otherwise.</returns>
		private bool ReadParam(Param param, Stream stream)
		{
			// Clear the value in case it doesn't get set below.
			param.ClearValue();

			// The parameter group and ID are expected to be in the stream, so read these
			// bytes and see if they are as expected.
			var groupID = (GroupID)stream.ReadByte();
			// ReadByte returns an int, and -1 at end of stream; the parameter ID is narrowed
			// through byte before the enum cast, while the group byte is cast directly.
			var paramID = (ParamID)(byte)stream.ReadByte();

			// The record must belong to the template passed in; a mismatch means the stream is not
			// at the expected record or is out of step with the requested parameters.
			if (groupID != param.GroupID || paramID != param.ParamID)
			{
				Trace.WriteLine("HermesGC: Incorrect group or param ID.");
				// By this point two bytes have been consumed and the value has been cleared, so
				// the caller cannot retry at the same stream position.
				return false;
			}

			// The parameter length is expected to be in the stream, so read it.
			int paramLength = stream.ReadByte();

			// Check for a nack.
			if (paramLength == 0)
			{
				// A nack record is four bytes long: group, parameter ID, a zero length and one
				// error byte, and reading the error byte here leaves the stream at the start of
				// the next record.
				var errNum = stream.ReadByte();
				// The parameter ID and error byte are printed as two hex digits; for example, a
				// parameter ID of 0x1A with error byte 3 prints x1A - x03.
				Trace.WriteLine(string.Format("HermesGC: Error reading param {0}:x{1:X2} - x{2:X2}.", param.GroupID,
					(byte)param.ParamID, errNum));

				// Nack is not a failure. The method asked for something we don't have.
				// Return true to keep reading the rest of the methods contained in the
				// end-of-run-log request.
				return true;
			}

			// Have the parameter read its value.
			if (!param.ReadValue(stream, paramLength))
			{
				// The parameter failed to read the value. This usually because the
				// stream doesn't have the correct number or values in it. Because of
				// this, we can't be sure we are even on a parameter boundary anymore,
				// so we might as well fail so we can gracefully clean things up.
				Trace.WriteLine("HermesGC: Unable to read param.");
				// Once ReadValue fails, the number of bytes consumed is unknown, so reading later
				// records from this stream would be unreliable; returning false lets the caller
				// stop.
				return false;
			}
			// Success here means the parameter accepted the length and value; its ReadValue
			// decides how the length is used, for example as the array size for a variable-length
			// byte array.
			return true;
		}
		#endregion


		/// <summary>
		/// This structure defines how a run log code maps to a U2K val.
		/// </summary>
		private struct RunLogCodeInfo
		{
			/// <summary>
			/// The run log code this entry describes; RunLogCodeItems holds one entry per code.
			/// </summary>
			public RunLogCode Code;
			public RunLogCodeType Type;
			/// <summary>
			/// Detector type, meaningful for Current entries; other entries keep the FID default
			/// set by the base constructor.
			/// </summary>
			public DetectorType DetType;
			/// <summary>
			/// Scale factor, meaningful for Voltage entries; other entries keep 0.
			/// </summary>
			public int Scale;

			/// <summary>
			/// The base constructor sets all four fields, as a struct constructor must in C#,
			/// giving DetType FID and Scale 0 unless a chained constructor changes them.
			/// </summary>
			public RunLogCodeInfo(RunLogCode code, RunLogCodeType type)
			{
				Code = code;
				Type = type;
				DetType = DetectorType.FID;
				Scale = 0;
			}

			/// <summary>
			/// Chains to the base constructor with type Current, then replaces the FID default with
			/// the given detector type, so the type cannot be set to anything but Current this way.
			/// </summary>
			public RunLogCodeInfo(RunLogCode code, DetectorType detType)
				: this(code, RunLogCodeType.Current)
			{
				DetType = detType;
			}

			/// <summary>
			/// Chains with type Voltage, then sets the scale; DetType stays FID.
			/// </summary>
			public RunLogCodeInfo(RunLogCode code, int scale)
				: this(code, RunLogCodeType.Voltage)
			{
				Scale = scale;
			}
		}

		/// <summary>
		/// Unknown is the first member, so a default RunLogCodeType or an uninitialized
		/// RunLogCodeInfo.Type reads as Unknown.
		/// </summary>
		private enum RunLogCodeType
		{
			Unknown, Event, Boolean, Integer, Temperature, Pressure, Flow, TemperatureRate, PressureRate,
			FlowRate, Time, PulseTime, Current, Voltage
		}

		/// <summary>
		/// Contains all the method parameters for mapping run log codes to u2k values.
		/// </summary>
		private static readonly RunLogCodeInfo[] RunLogCodeItems =
		{
			new RunLogCodeInfo(RunLogCode.InletTemperatureFront, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.InletPressureFront, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletSplitFlowFront, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletPurgeFlowFront, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveFront, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.InletTemperatureBack, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.InletPressureBack, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletSplitFlowBack, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletPurgeFlowBack, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveBack, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureFront, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1Front, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureBack, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1Back, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureAuxRight, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1AuxRight, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas2AuxRight, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas3AuxRight, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveDetAuxRight, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureAuxLeft, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1AuxLeft, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas2AuxLeft, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas3AuxLeft, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveDetAuxLeft, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.AuxControlTemperature1, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxCarrier1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventAuxCarrier1, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.AuxControlTemperature2, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxCarrier2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventAuxCarrier2, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.ValveOvenTemperature1, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.ValveOvenTemperature2, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.ValveFlow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.ValveFlow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveOven1, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.EventValveOven2, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.AuxValveOvenTemperature1, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxValveOvenTemperature2, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxValveFlow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxValveFlow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventAuxValveOven1, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.EventAuxValveOven2, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.Transfer1Temperature, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.Transfer1Pressure, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.Transfer1Flow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer1Flow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer1Flow3, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer2Temperature, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.Transfer2Pressure, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.Transfer2Flow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer2Flow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer2Flow3, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer3Temperature, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.Transfer3Pressure, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.Transfer3Flow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer3Flow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer3Flow3, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer4Temperature, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.Transfer4Pressure, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.Transfer4Flow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer4Flow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.Transfer4Flow3, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxZoneTemperature1Front, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxZoneTemperature2Front, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxZoneTemperature1Back, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxZoneTemperature2Back, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxPressure1, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.AuxPressure2, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.AuxPressure3, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.AuxFlow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxFlow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxFlow3, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxPressure1, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.AuxPressure2, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.AuxPressure3, RunLogCodeType.Pressure),
			new RunLogCodeInfo(RunLogCode.AuxFlow1, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxFlow2, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxFlow3, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.OvenTemperature, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.EventOven, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.InletTemperatureFrontSetpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.InletPressureFrontSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletSplitFlowFrontSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletPurgeFlowFrontSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveFrontSetpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.InletTemperatureBackSetpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.InletPressureBackSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletSplitFlowBackSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.InletPurgeFlowBackSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveBackSetpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureFrontSetpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1FrontSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureBackSetpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1BackSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureAuxRightSetpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1AuxRightSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas2AuxRightSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas3AuxRightSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveDetAuxRightSetpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.DetectorTemperatureAuxLeftSetpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.DetectorGas1AuxLeftSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas2AuxLeftSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.DetectorGas3AuxLeftSetpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveDetAuxLeftSetpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.AuxControlTemperature1Setpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxCarrier1Setpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventAuxCarrier1Setpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.AuxControlTemperature2Setpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxCarrier2Setpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventAuxCarrier2Setpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.ValveOvenTemperature1Setpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.ValveOvenTemperature2Setpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.ValveFlow1Setpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.ValveFlow2Setpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventValveOven1Setpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.EventValveOven2Setpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.AuxValveOvenTemperature1Setpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxValveOvenTemperature2Setpoint, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.AuxValveFlow1Setpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.AuxValveFlow2Setpoint, RunLogCodeType.Flow),
			new RunLogCodeInfo(RunLogCode.EventAuxValveOven1Setpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.EventAuxValveOven2Setpoint, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.Event, RunLogCodeType.Event),
			new RunLogCodeInfo(RunLogCode.ExternalTemperature1, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.ExternalReady1, RunLogCodeType.Boolean),
			new RunLogCodeInfo(RunLogCode.ExternalTemperature2, RunLogCodeType.Temperature),
			new RunLogCodeInfo(RunLogCode.ExternalReady2, RunLogCodeType.Boolean),
			new RunLogCodeInfo(RunLogCode.EventEndRun, RunLogCodeType.Event),
		};
	}
}
