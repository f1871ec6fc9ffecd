/*
 * Maps column settings for a GC inlet location to parameter addresses and wraps each setting in a
 * typed parameter. ColumnParam picks the group (front or back column, or the front or back
 * auxiliary carrier column group). It also shifts a base id by 0x30 for each auxiliary slot, while
 * main-oven locations keep the base id unchanged. Most setting classes also have a GC.Location
 * constructor that skips ColumnParam and passes the location, the Column_Front group and the
 * unshifted base id to the base class. Column_ColumnEvalLeakCheckStatus turns one device status
 * code into separate column-evaluation and leak-check views, and Column_Description uses its own
 * length-prefixed UTF-8 wire format.
 */
using System;
using GC = Brimerel.GCMS.GC;
using PhysicalQuantity = Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	static class ColumnParam
	{
		// values correspond to GMIDs of relevant inlets/valves
		public static GroupID GetGroupID(GC.InletLocation location)
		{
			// Aux slots 1 to 3 of the same oven share one group and are told apart only by the
			// parameter offset from GetParamID.
			switch (location)
			{
				case GC.InletLocation.FrontOven:
					return GroupID.Column_Front;

				case GC.InletLocation.BackOven:
					return GroupID.Column_Back;

				case GC.InletLocation.FrontOvenAux1:
				case GC.InletLocation.FrontOvenAux2:
				case GC.InletLocation.FrontOvenAux3:
					return GroupID.AuxCarrierColumn_1;

				case GC.InletLocation.BackOvenAux1:
				case GC.InletLocation.BackOvenAux2:
				case GC.InletLocation.BackOvenAux3:
					return GroupID.AuxCarrierColumn_2;

				// A location not listed above falls back to the front column group.
				default:
					return GroupID.Column_Front;
			}
		}

		/// <summary>
		/// This must be given the same location as GetGroupID, because the offset only makes sense
		/// within the group that location selects.
		/// </summary>
		public static ParamID GetParamID(GC.InletLocation location, ParamID baseParamID)
		{
			int index;
			switch(location)
			{
				case GC.InletLocation.FrontOven:
				case GC.InletLocation.BackOven:
					// Index -1 marks a main-oven location: the base id is returned unshifted.
					index = -1;
					break;

				case GC.InletLocation.FrontOvenAux1:
				case GC.InletLocation.BackOvenAux1:
					index = 0;
					break;

				case GC.InletLocation.FrontOvenAux2:
				case GC.InletLocation.BackOvenAux2:
					index = 1;
					break;

				case GC.InletLocation.FrontOvenAux3:
				case GC.InletLocation.BackOvenAux3:
					index = 2;
					break;

				default:
					index = -1;
					break;
			}

			// Any location not listed above also gets -1, so it is never shifted.
			if (index >= 0)
			{
				// Each aux slot is 0x30 further on. For a base whose byte value is 0x10,
				// FrontOvenAux2 (index 1) gives 0x40, and BackOvenAux3 (index 2) gives 0x70.
				baseParamID = (ParamID)((byte)baseParamID + (index * 0x30));
			}
			
			return baseParamID;
		}
	}

	public class Column_NominalID : LengthParam
	{
		public Column_NominalID(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Oven_DeviceType), 2, 6)
		{}

		/// <summary>
		/// This GC.Location form always passes Column_Front and the unshifted base id, so
		/// ColumnParam's aux mapping is not applied here.
		/// </summary>
		public Column_NominalID(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Oven_DeviceType, 2, 6)
		{}

		public Column_NominalID(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_MeasuredID : LengthParam
	{
		public Column_MeasuredID(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.FID_SerialNumber), 2, 6)
		{}

		public Column_MeasuredID(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.FID_SerialNumber, 2, 6)
		{}

		public Column_MeasuredID(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	 }

	public class Column_FilmThickness : LengthParam
	{
		public Column_FilmThickness(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_DigIOStatus), 2, 8)
		{ }

		public Column_FilmThickness(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_DigIOStatus, 2, 8)
		{}

		public Column_FilmThickness(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_Length : LengthParam
	{
		public Column_Length(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.FID_Status), 2, 2)
		{ }

		public Column_Length(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.FID_Status, 2, 2)
		{}

		public Column_Length(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_PreColumnPresent : BooleanParam
	{
		public Column_PreColumnPresent(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_GCState))
		{ }

		public Column_PreColumnPresent(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_GCState)
		{}

		public Column_PreColumnPresent(GC.InletLocation loc, bool value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_PostColumnPresent : BooleanParam
	{
		public Column_PostColumnPresent(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_DeviceList))
		{ }

		public Column_PostColumnPresent(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_DeviceList)
		{}

		public Column_PostColumnPresent(GC.InletLocation loc, bool value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_PreColumnLength : LengthParam
	{
		public Column_PreColumnLength(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_Date), 2, 2)
		{ }

		public Column_PreColumnLength(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_Date, 2, 2)
		{}

		public Column_PreColumnLength(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_PostColumnLength : LengthParam
	{
		public Column_PostColumnLength(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.InletMethod_PurgeFlowSet), 2, 2)
		{ }

		public Column_PostColumnLength(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.InletMethod_PurgeFlowSet, 2, 2)
		{}

		public Column_PostColumnLength(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_PreColumnNominalID : LengthParam
	{
		public Column_PreColumnNominalID(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_MACAddress), 2, 6)
		{}

		public Column_PreColumnNominalID(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_MACAddress, 2, 6)
		{}

		public Column_PreColumnNominalID(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_PostColumnNominalID : LengthParam
	{
		public Column_PostColumnNominalID(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_IPAddress), 2, 6)
		{}

		public Column_PostColumnNominalID(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_IPAddress, 2, 6)
		{}

		public Column_PostColumnNominalID(GC.InletLocation loc, PhysicalQuantity.Length value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_LeakCheckPressureSet : PressureParam
	{
		public Column_LeakCheckPressureSet(GC.InletLocation loc) : 
			base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_TelnetPort))
		{ }

		public Column_LeakCheckPressureSet(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_TelnetPort)
		{}

		public Column_LeakCheckPressureSet(GC.InletLocation loc, PhysicalQuantity.Pressure value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_LeakCheckAllowedPressureDrop : PressureParam
	{
		public Column_LeakCheckAllowedPressureDrop(GC.InletLocation loc) : 
			base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_BootloaderPort))
		{ }

		public Column_LeakCheckAllowedPressureDrop(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_BootloaderPort)
		{}

		public Column_LeakCheckAllowedPressureDrop(GC.InletLocation loc, PhysicalQuantity.Pressure value) : this(loc)
		{
			Value = value;
		}
	}

	public class Column_LeakCheckTimeout : TimeParam
	{
		public Column_LeakCheckTimeout(GC.InletLocation loc) :
			base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_AlarmCode))
		{}

		public Column_LeakCheckTimeout(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.Main_AlarmCode)
		{}

		public Column_LeakCheckTimeout(GC.InletLocation loc, TimeSpan value) : this(loc)
		{
			Value = value;
		}
	}

	/// <summary>
	/// Only the InletLocation form exists here, so this setting and the leak-check control cannot
	/// be built from a GC.Location.
	/// </summary>
	public class Column_ColumnEvalMeasuredFlow : FlowParam
	{
		public Column_ColumnEvalMeasuredFlow(GC.InletLocation loc) :
			base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.Main_HMISoftwareVersion))
		{ }

		public Column_ColumnEvalMeasuredFlow(GC.InletLocation loc, PhysicalQuantity.VolumeFlow value) : this(loc)
		{
			Value = value;
		}
	}

	/// <summary>
	/// The command is written as an enumeration value to the address derived from the inlet
	/// location, just as the other settings are.
	/// </summary>
	public class Column_ColumnEvalLeakCheckCtrl : EnumerationParam<Column_ColumnEvalLeakCheckCtrl.Command>
	{
		public Column_ColumnEvalLeakCheckCtrl(GC.InletLocation loc) :
			base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.InletMethod_ConstantSeptumPurgeOn))
		{ }

		public Column_ColumnEvalLeakCheckCtrl(GC.InletLocation loc, Command value) : this(loc)
		{
			Value = value;
		}

		public enum Command
		{
			StartColumnEval = 0x01,
			/// <summary>
			/// StopColumnEval and StopLeakCheck both have the value 3. They are the same on the
			/// wire, and a read-back value of 3 cannot show which stop was meant.
			/// </summary>
			StopColumnEval = 0x03,
			StartLeakCheck = 0x02,
			StopLeakCheck = 0x03
		}
	}

	/// <summary>
	/// One device status code serves both column evaluation and leak check; the two properties
	/// below read it in terms of each process.
	/// </summary>
	public class Column_ColumnEvalLeakCheckStatus : EnumerationParam<Column_ColumnEvalLeakCheckStatus.Status>
	{
		public Column_ColumnEvalLeakCheckStatus(GC.InletLocation loc) :
			base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.InletMethod_StopPurgeTime))
		{ }

		public Column_ColumnEvalLeakCheckStatus(GC.Location loc)
			: base(loc, GroupID.Column_Front, ParamID.InletMethod_StopPurgeTime)
		{}

		/// <summary>
		/// Idle, CannotStart and PressureNotReached appear in both views. The leak-check-only codes
		/// fall to NotSupported here.
		/// </summary>
		public ColumnEvalStatus ColumnEvalStatus
		{
			get
			{
				switch(Value)
				{
					case Status.Idle:				return ColumnEvalStatus.Idle;
					case Status.WaitMeasuredFlow:	return ColumnEvalStatus.WaitMeasuredFlow;
					case Status.ColumnEvalRunning:	return ColumnEvalStatus.Running;
					case Status.EnteredFlowTooLow:	return ColumnEvalStatus.EnteredFlowTooLow;
					case Status.EnteredFlowTooHigh:	return ColumnEvalStatus.EnteredFlowTooHigh;
					case Status.ColumnEvalAborted:	return ColumnEvalStatus.Aborted;
					case Status.CannotStart:		return ColumnEvalStatus.CannotStart;
					case Status.PressureNotReached:	return ColumnEvalStatus.PressureNotReached;
					case Status.ColumnEvalTimeout:	return ColumnEvalStatus.Timeout;

					// Reached for LeakCheckRunning, LeakCheckWaiting, LeakDetected,
					// LeakCheckAborted, Success, and any number outside the Status enum.
					default:						return ColumnEvalStatus.NotSupported;
				}
			}
		}

		/// <summary>
		/// The codes that belong only to column evaluation (running, flow too low or high, aborted,
		/// timeout, waiting for measured flow) return NotSupported in this view.
		/// </summary>
		public LeakCheckStatus LeakCheckStatus
		{
			get
			{
				switch (Value)
				{
					case Status.Idle:				return LeakCheckStatus.Idle;
					case Status.CannotStart:		return LeakCheckStatus.CannotStart;
					case Status.PressureNotReached:	return LeakCheckStatus.PressureNotReached;
					case Status.LeakCheckRunning:	return LeakCheckStatus.Running;
					case Status.LeakCheckWaiting:	return LeakCheckStatus.Waiting;
					case Status.LeakDetected:		return LeakCheckStatus.LeakDetected;
					case Status.LeakCheckAborted:	return LeakCheckStatus.Aborted;
					case Status.Success:			return LeakCheckStatus.Success;

					// A code outside the Status enum also lands here.
					default:						return LeakCheckStatus.NotSupported;
				}
			}
		}

		/// <summary>
		/// The members have no explicit values, so they are numbered 0 to 13 in declaration order.
		/// Reordering them would change how device codes are read.
		/// </summary>
		public enum Status
		{
			Idle,
			ColumnEvalRunning,
			EnteredFlowTooLow,
			EnteredFlowTooHigh,
			ColumnEvalAborted,
			CannotStart,
			PressureNotReached,
			ColumnEvalTimeout,
			WaitMeasuredFlow,
			LeakCheckRunning,
			LeakCheckWaiting,
			LeakDetected,
			LeakCheckAborted,
			Success
		};
	}


	/// <summary>
	/// Unlike the other settings, this overrides ReadValue and WriteValue to use a one-byte length
	/// followed by the UTF-8 text.
	/// </summary>
	public class Column_Description : StringParam
	{
		public Column_Description(GC.InletLocation loc)
			: base(ColumnParam.GetGroupID(loc), ColumnParam.GetParamID(loc, ParamID.FID_ManifoldTemperatureAct), 64)
		{ }

		public Column_Description(GC.InletLocation loc, string value) : this(loc)
		{
			Value = value;
		}

		/// <summary>
		/// If any step fails, it returns false and leaves Value as it was.
		/// </summary>
		public override bool ReadValue(System.IO.Stream stream)
		{
			// The value is the string-length byte followed by the UTF-8 text.
			int strLen = stream.ReadByte();
			// ReadByte returns -1 at the end of the stream, so a missing length byte fails the
			// read.
			if (strLen < 0)
				return false;

			var strBytes = new byte[strLen];
			// A single Read call must deliver all strLen bytes; any shorter count fails the read.
			// A length of 0 reads nothing and yields an empty string.
			if (stream.Read(strBytes, 0, strLen) != strLen)
				return false;

			// Value is assigned only after the full text has been read.
			Value = System.Text.Encoding.UTF8.GetString(strBytes);
			return true;
		}

		public override void WriteValue(System.IO.Stream stream)
		{
			// A null Value is written as an empty string, so the output is the single length byte
			// 0.
			var bytes = System.Text.Encoding.UTF8.GetBytes(Value ?? string.Empty);
			// The prefix counts UTF-8 bytes, not characters, and a single byte holds only lengths
			// 0 to 255.
			stream.WriteByte((byte)bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
