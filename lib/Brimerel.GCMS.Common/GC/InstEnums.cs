// The GC-MS common library's instrument-side enums (Brimerel.GCMS.GC.Inst, Brimerel.GCMS.Hermes.Inst).

using System;

namespace Brimerel.GCMS.GC.Inst
{
	/// <summary>The zone a maintenance cool-down applies to; zones combine as flags.</summary>
	[Flags]
	public enum MaintenanceCool
	{
		None = 0,
		InletFront = 0x1,
		InletBack = 0x2,
		DetectorFront = 0x4,
		DetectorBack = 0x8,
		MassSpectrometer = 0x10,
		AuxControlLine1 = 0x20,
		AuxControlLine2 = 0x40,
		AuxRight = 0x80,
		AuxLeft = 0x100,
		ValveOvenLine1 = 0x200,
		ValveOvenLine2 = 0x400,
		NotActive = None,
	}

	/// <summary>The alarm the GC reports; the code is the number the GC sends.</summary>
	public enum AlarmCode
	{
		None = 0,
	}
}

namespace Brimerel.GCMS.Hermes.Inst
{
	/// <summary>The state of a leak check.</summary>
	public enum LeakCheckStatus
	{
		Idle = 0,
		Running = 1,
		Waiting = 2,
		Success = 3,
		LeakDetected = 4,
		PressureNotReached = 5,
		Aborted = 6,
		CannotStart = 7,
		NotSupported = 8,
	}

	/// <summary>The state of a column evaluation.</summary>
	public enum ColumnEvalStatus
	{
		NONE = 0,
		Idle = 1,
		Running = 2,
		WaitMeasuredFlow = 3,
		Aborted = 4,
		CannotStart = 5,
		EnteredFlowTooHigh = 6,
		EnteredFlowTooLow = 7,
		PressureNotReached = 8,
		Timeout = 9,
		NotRequired = 10,
		NotSupported = 11,
	}
}
