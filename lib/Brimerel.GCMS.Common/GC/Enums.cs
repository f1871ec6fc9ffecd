// The GC-MS common library's GC enums (Brimerel.GCMS.GC): the names the Hermes code uses.
// Aliases share one value; the numbers are what travels on the wire.

namespace Brimerel.GCMS.GC
{
	/// <summary>The position of a device on the GC: inlets and detectors are numbered front, back, then the aux positions.</summary>
	public enum Location
	{
		Front = 0,
		Back = 1,
		AuxRight = 2,
		AuxLeft = 3,
		A1JInlet = Front,
		A1JAuxInlet = Back,
		A1JDetector = AuxRight,
		A1JAuxDetector = AuxLeft,
		None = -1,
		Invalid = -2,
	}

	/// <summary>The column positions that leak check, column evaluation and column information address.</summary>
	public enum InletLocation
	{
		FrontOven = 0,
		BackOven = 1,
		FrontOvenAux1 = 2,
		FrontOvenAux2 = 3,
		FrontOvenAux3 = 4,
		BackOvenAux1 = 5,
		BackOvenAux2 = 6,
		BackOvenAux3 = 7,
		Sample = FrontOven,
		SplitSplitless = BackOven,
		AuxCarrier0 = FrontOvenAux1,
		AuxCarrier2 = BackOvenAux3,
	}

	/// <summary>The detector fitted at a detector position.</summary>
	public enum DetectorType
	{
		None = 0,
		FID = 1,
		ECD = 2,
		NPD = 3,
		TCD = 4,
		FPD = 5,
		MS = 6,
		FIDTCD = 7,
		DualInjectorQMS = 8,
		USPMD = 9,
		Deprecated39 = 39,
		Invalid = 255,
	}

	/// <summary>The inlet fitted at an inlet position.</summary>
	public enum InletType
	{
		None = 0,
		SplitSplitless = 1,
		PTV = 2,
		Split = SplitSplitless,
		SSL = SplitSplitless,
		ProgrammableTemperatureVaporizing = PTV,
		Invalid = 255,
	}

	/// <summary>The variant of an inlet.</summary>
	public enum InletSubtype
	{
		None = 0,
		Conventional = 1,
		HeliumSaver = 2,
		MultiMode = 3,
		Back = 4,
		GasSamplingValve = 5,
		Valve = 6,
		GSV = GasSamplingValve,
		Unknown = 255,
	}

	/// <summary>The carrier gas of an inlet or aux carrier.</summary>
	public enum CarrierGasType
	{
		Helium = 0,
		Hydrogen = 1,
		Nitrogen = 2,
		Argon = 3,
		ArgonMethane = 4,
	}

	/// <summary>The makeup gas of a detector.</summary>
	public enum MakeupGasType
	{
		None = 0,
		Nitrogen = 1,
		Helium = 2,
		ArgonMethane = 3,
	}

	/// <summary>The coolant of the oven or PTV cryogenics.</summary>
	public enum CryogenicsType
	{
		LiquidN2 = 0,
		LiquidCO2 = 1,
		D2O = 2,
		LN2 = LiquidN2,
		CO2 = LiquidCO2,
	}

	/// <summary>The kind of a valve or of the device a valve event drives.</summary>
	public enum ValveType
	{
		Empty = 0,
		Timed = 1,
		Toggle = 2,
		InjectorPulse = 3,
		ValveSampling = 4,
		ValveSwitching = 5,
		External = 6,
		Front = 7,
		Back = 8,
		Invalid = 255,
	}

	/// <summary>The pressure unit the GC displays.</summary>
	public enum PressureUnits
	{
		kPa = 0,
		PSI = 1,
		BAR = 2,
		ATM = 3,
		Bar = BAR,
	}

	/// <summary>The carrier control mode of an inlet (the GC's codes, as InletMethod_CarrierMode gives them).</summary>
	public enum CarrierMode
	{
		ConstantPressure = 1,
		ConstantFlow = 2,
		PressurePrograming = 3,
		Pressure = ConstantPressure,
		Flow = ConstantFlow,
	}

	/// <summary>The injection mode of a split/splitless inlet.</summary>
	public enum SSLMode
	{
		Split = 0,
		Splitless = 1,
		SplitVent = 2,
	}

	/// <summary>The injection mode of a PTV inlet.</summary>
	public enum PTVMode
	{
		Off = 0,
		Split = 1,
		SplitLess = 2,
		SolventVent = 3,
		LargeVolume = 4,
		PressurePulsedSplit = 5,
		PressurePulsedSplitLess = 6,
		PressurePulsedSolventVent = 7,
		SolventVentWithColumnFlow = 8,
		Solvent = SolventVent,
	}

	/// <summary>The active edge of a start or end signal.</summary>
	public enum EdgeSignal
	{
		Rising = 0,
		Falling = 1,
	}

	/// <summary>The active level of a ready signal.</summary>
	public enum LevelSignal
	{
		Low = 0,
		High = 1,
		Floating = 2,
	}

	/// <summary>The main state of the GC as the data system sees it.</summary>
	public enum GCMainStatus
	{
		Offline = 0,
		Initialize = 1,
		Startup = 2,
		NotReady = 3,
		Ready = 4,
		PrepRun = 5,
		GCWaitForPrep = 6,
		GCWaitForInstReady = 7,
		Run = 8,
		GCRun = 9,
		PostRun = 10,
		Cool = 11,
		StandBy = 12,
		Error = 13,
		NoMethod = 14,
		LeakCheckPressureOn = 15,
		LeakCheckWaiting = 16,
		ColumnEvalRunning = 17,
		CoolingForMaintenance = 18,
		ReadyForMaintenance = 19,
		CommunicationError = 20,
		Running = Run,
	}

	/// <summary>The PTV stage that uses the cryogenic cooling.</summary>
	public enum PTVCryoCoolStage
	{
		CoolDown = 0,
		CryoCool = 1,
	}

	/// <summary>The carrier source of a TCD reference flow.</summary>
	public enum TCDCarrierSource
	{
		Inlet = 0,
		AuxCarrier = 1,
	}

	/// <summary>The PTV temperature after a run.</summary>
	public enum PTVPostCycleTempMode
	{
		Initial = 0,
		Off = 1,
		Final = 2,
	}

	/// <summary>Where an aux carrier column sits; Count is the number of positions.</summary>
	public enum ColumnLocation
	{
		Inside = 0,
		Outside = 1,
		Transfer = 2,
		Count = 3,
	}

	/// <summary>The heater of an aux zone.</summary>
	public enum AuxHeaterType
	{
		None = 0,
		Standard = 1,
		HighPower = 2,
	}

	/// <summary>The state of a detector as the GC reports it.</summary>
	public enum DetectorState
	{
		Off = 0,
		Starting = 1,
		On = 2,
		NotReady = 3,
		Error = 4,
	}
}
