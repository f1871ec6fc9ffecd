// The GC-MS common library's Hermes instrument method (Brimerel.GCMS.Hermes): the oven, inlet,
// detector, aux and events parts that HermesGC reads from and sends to the GC.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes
{
	/// <summary>What a method breaks of the GC's limits.</summary>
	public enum ValidateError
	{
		None,
		NoOvenProgram,
		OvenTemperatureAboveMaximum,
		InletTemperatureAboveMaximum,
		NegativeTime
	}

	/// <summary>What a method does not match in the configuration it is sent to.</summary>
	public enum ConfigMismatch
	{
		None,
		InletCount,
		InletType,
		DetectorCount,
		DetectorType
	}

	/// <summary>The instrument method of a Hermes GC.</summary>
	[Serializable]
	public class HermesMethod
	{
		/// <summary>Creates an empty method with two inlet and four detector positions.</summary>
		public HermesMethod()
		{
			Oven = new OvenMethod();
			Inlet = new InletMethod[2];
			Detector = new DetectorMethod[4];
			Aux = new AuxMethod();
			Events = new EventsMethod();
		}

		/// <summary>Creates a method whose inlet and detector parts follow the configuration.</summary>
		public HermesMethod(HermesConfig config) : this()
		{
			for (int i = 0; i < Inlet.Length && i < config.Inlet.Length; i++)
				Inlet[i] = InletMethod.Create(config.Inlet[i].InletType, config.Inlet[i].InletSubtype);
			for (int i = 0; i < Detector.Length && i < config.Detector.Length; i++)
				Detector[i] = DetectorMethod.Create(config.Detector[i].DetectorType);
		}

		/// <summary>Gets or sets whether AppendMethodText pads the names so the values line up.</summary>
		public static bool AlignMethodTextValues { get; set; } = true;

		public OvenMethod Oven { get; set; }
		public InletMethod[] Inlet { get; set; }
		public DetectorMethod[] Detector { get; set; }
		public AuxMethod Aux { get; set; }
		public EventsMethod Events { get; set; }

		/// <summary>Gets whether the detector at a location acquires data.</summary>
		public bool GetAcquireData(Location location)
		{
			int i = (int)location;
			return i >= 0 && i < Detector.Length && Detector[i] != null && Detector[i].AcquireData;
		}

		/// <summary>Appends a line "name: value" for each setting of the method, part by part.</summary>
		public void AppendMethodText(List<string> lines)
		{
			AppendPart(lines, "Oven", Oven);
			for (int i = 0; i < Oven.Ramps.Count; i++)
				lines.Add(Line("Oven ramp " + i, string.Format(CultureInfo.InvariantCulture, "{0:0.##} °C/min to {1:0.##} °C, hold {2:0.##} min",
					Oven.Ramps[i].Rate.PerMinute.Kelvin, Oven.Ramps[i].FinalValue.Celsius, Oven.Ramps[i].HoldTime.TotalMinutes)));
			for (int i = 0; i < Inlet.Length; i++)
				AppendPart(lines, "Inlet " + (Location)i, Inlet[i]);
			for (int i = 0; i < Detector.Length; i++)
				AppendPart(lines, "Detector " + (Location)i, Detector[i]);
			lines.Add(Line("Timed events", Events.Events.Count.ToString(CultureInfo.InvariantCulture)));
		}

		private static void AppendPart(List<string> lines, string part, object settings)
		{
			if (settings == null)
				return;
			lines.Add(string.Empty);
			lines.Add(part);
			foreach (PropertyInfo property in settings.GetType().GetProperties())
			{
				if (property.GetIndexParameters().Length != 0 || (property.PropertyType.IsGenericType && property.PropertyType != typeof(Nullable<>)) || property.PropertyType.IsArray)
					continue;
				lines.Add(Line("  " + property.Name, Format(property.GetValue(settings, null))));
			}
		}

		private static string Line(string name, string value)
		{
			return (AlignMethodTextValues ? name.PadRight(32) : name) + ": " + value;
		}

		private static string Format(object value)
		{
			if (value is Temperature) return ((Temperature)value).Celsius.ToString("0.##", CultureInfo.InvariantCulture) + " °C";
			if (value is Pressure) return ((Pressure)value).KPA.ToString("0.##", CultureInfo.InvariantCulture) + " kPa";
			if (value is VolumeFlow) return ((VolumeFlow)value).MilPerMinute.ToString("0.###", CultureInfo.InvariantCulture) + " mL/min";
			if (value is TimeSpan) return ((TimeSpan)value).TotalMinutes.ToString("0.##", CultureInfo.InvariantCulture) + " min";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Checks the settings against the limits of the GC; the first fault found is returned.</summary>
		public ValidateError Validate()
		{
			if (Oven.Ramps.Count == 0)
				return ValidateError.NoOvenProgram;
			foreach (TemperatureRamp ramp in Oven.Ramps)
			{
				if (ramp.FinalValue > Oven.MaxTemperature)
					return ValidateError.OvenTemperatureAboveMaximum;
				if (ramp.HoldTime < TimeSpan.Zero)
					return ValidateError.NegativeTime;
			}
			foreach (InletMethod inlet in Inlet)
			{
				if (inlet != null && inlet.TemperatureEnable && inlet.Temperature.Celsius > Brimerel.GCMS.DeviceInfo.PTV.Temperature_Max.Celsius)
					return ValidateError.InletTemperatureAboveMaximum;
			}
			return ValidateError.None;
		}

		/// <summary>Gets the message that tells a user what a validation fault means.</summary>
		public static string GetValidateMessage(ValidateError error)
		{
			switch (error)
			{
				case ValidateError.None: return string.Empty;
				case ValidateError.NoOvenProgram: return "The method has no oven temperature program.";
				case ValidateError.OvenTemperatureAboveMaximum: return "An oven temperature is above the maximum oven temperature.";
				case ValidateError.InletTemperatureAboveMaximum: return "An inlet temperature is above the maximum inlet temperature.";
				case ValidateError.NegativeTime: return "A hold time is negative.";
				default: return error.ToString();
			}
		}

		/// <summary>
		/// Checks that each inlet and detector part is of the kind the configuration holds at its
		/// position; the first difference is returned in mismatch.
		/// </summary>
		public bool MatchesConfig(HermesConfig config, out ConfigMismatch mismatch)
		{
			for (int i = 0; i < Inlet.Length; i++)
			{
				InletType configured = (i < config.Inlet.Length) ? config.Inlet[i].InletType : InletType.None;
				InletType used = (Inlet[i] == null) ? InletType.None : Inlet[i].InletType;
				if (configured != used)
				{
					mismatch = ConfigMismatch.InletType;
					return false;
				}
			}
			for (int i = 0; i < Detector.Length; i++)
			{
				DetectorType configured = (i < config.Detector.Length) ? config.Detector[i].DetectorType : DetectorType.None;
				DetectorType used = (Detector[i] == null) ? DetectorType.None : Detector[i].DetectorType;
				if (configured != used)
				{
					mismatch = ConfigMismatch.DetectorType;
					return false;
				}
			}
			mismatch = ConfigMismatch.None;
			return true;
		}
	}

	/// <summary>The oven part of a method: its temperature program and oven settings.</summary>
	[Serializable]
	public class OvenMethod
	{
		public OvenMethod()
		{
			Ramps = new List<TemperatureRamp>();
			Ramps.Add(new TemperatureRamp(TemperatureRate.Zero, Temperature.FromCelsius(50), TimeSpan.FromMinutes(1)));
			MaxTemperature = Temperature.FromCelsius(350);
		}

		/// <summary>Gets the program; entry 0 is the initial temperature and time.</summary>
		public List<TemperatureRamp> Ramps { get; set; }
		public bool OvenOn { get; set; }
		public Temperature MaxTemperature { get; set; }
		public TimeSpan EquilibrationTime { get; set; }
		public TimeSpan PrepRunTimeout { get; set; }
		public TimeSpan ReadyDelay { get; set; }
		public bool CryogenicsEnable { get; set; }
		public Temperature CryogenicsThreshold { get; set; }
		public TimeSpan CryogenicsTimeout { get; set; }
	}

	/// <summary>The inlet part of a method, common to every inlet kind.</summary>
	[Serializable]
	public class InletMethod
	{
		public InletMethod()
		{
			FlowRamps = new List<VolumeFlowRamp>();
			PressureRamps = new List<PressureRamp>();
			InletType = InletType.None;
		}

		/// <summary>Creates the inlet part for an inlet kind.</summary>
		public static InletMethod Create(InletType type, InletSubtype subtype)
		{
			switch (type)
			{
				case InletType.SplitSplitless: return new SSLMethod { InletSubtype = subtype };
				case InletType.PTV: return new PTVMethod { InletSubtype = subtype };
				default: return null;
			}
		}

		public InletType InletType { get; protected set; }
		public InletSubtype InletSubtype { get; set; }
		public bool TemperatureEnable { get; set; }
		public Temperature Temperature { get; set; }
		public CarrierMode CarrierMode { get; set; }
		public bool PressureEnable { get; set; }
		public Pressure ConstantPressure { get; set; }
		public bool FlowEnable { get; set; }
		public VolumeFlow ConstantFlow { get; set; }
		public List<VolumeFlowRamp> FlowRamps { get; set; }
		public List<PressureRamp> PressureRamps { get; set; }
		public bool VacuumCompensation { get; set; }
		public VolumeFlow PurgeFlow { get; set; }
		public bool ConstantSeptumPurge { get; set; }
		public TimeSpan StopPurgeTime { get; set; }
		public bool GasSaverEnable { get; set; }
		public VolumeFlow GasSaverFlow { get; set; }
		public TimeSpan GasSaverTime { get; set; }
		public Pressure SurgePressure { get; set; }
		public TimeSpan SurgeDuration { get; set; }
		public bool BackflushEnable { get; set; }
		public TimeSpan BackflushStartTime { get; set; }
		public bool BackflushUseCustomDuration { get; set; }
		public TimeSpan BackflushCustomDuration { get; set; }

		/// <summary>Gets whether the carrier is controlled by flow (else by pressure).</summary>
		public bool IsCarrierFlowMode { get { return CarrierMode == CarrierMode.ConstantFlow; } }

		/// <summary>Gets whether the carrier follows a program of more than one segment.</summary>
		public bool IsCarrierProgramMode
		{
			get { return (IsCarrierFlowMode ? FlowRamps.Count : PressureRamps.Count) > 1; }
		}

		/// <summary>Gets whether a pressure surge is used at injection.</summary>
		public bool IsSurge { get { return SurgeDuration > TimeSpan.Zero; } }

		/// <summary>Gets whether the injection is splitless.</summary>
		public virtual bool IsSplitless { get { return false; } }
	}

	/// <summary>The split/splitless inlet part of a method.</summary>
	[Serializable]
	public class SSLMethod : InletMethod
	{
		public SSLMethod() { InletType = InletType.SplitSplitless; }

		public SSLMode SplitMode { get; set; }
		public bool SplitFlowEnable { get; set; }
		public VolumeFlow SplitFlow { get; set; }
		public TimeSpan SplitlessTime { get; set; }
		public bool HeliumConservationEnable { get; set; }
		public TimeSpan HeliumConservationDelay { get; set; }
		public TimeSpan GSVStartTime { get; set; }
		public TimeSpan GSVDuration { get; set; }

		public override bool IsSplitless { get { return SplitMode == SSLMode.Splitless; } }
	}

	/// <summary>The PTV inlet part of a method.</summary>
	[Serializable]
	public class PTVMethod : InletMethod
	{
		public PTVMethod() { InletType = InletType.PTV; }

		public PTVMode SplitMode { get; set; }
		public bool SplitFlowEnable { get; set; }
		public VolumeFlow SplitFlow { get; set; }
		public TimeSpan SplitlessTime { get; set; }
		public bool UseRampedPressure { get; set; }
		public Pressure InjectPressure { get; set; }
		public TimeSpan InjectTime { get; set; }
		public VolumeFlow InjectFlow { get; set; }
		public bool InjectBackflush { get; set; }
		public bool UseEvaporationPhase { get; set; }
		public Pressure EvapPressure { get; set; }
		public TemperatureRate EvapRate { get; set; }
		public Temperature EvapTemperature { get; set; }
		public TimeSpan EvapTime { get; set; }
		public VolumeFlow EvapFlow { get; set; }
		public Pressure TransferPressure { get; set; }
		public TemperatureRate TransferRate { get; set; }
		public Temperature TransferTemperature { get; set; }
		public TimeSpan TransferTime { get; set; }
		public TimeSpan TransferTemperatureDelay { get; set; }
		public bool UseCleaningPhase { get; set; }
		public TemperatureRate CleanRate { get; set; }
		public Temperature CleanTemperature { get; set; }
		public TimeSpan CleanTime { get; set; }
		public VolumeFlow CleanFlow { get; set; }
		public bool CleanBackflush { get; set; }
		public PTVPostCycleTempMode PostCycleTemperatureMode { get; set; }
		public bool CryogenicsEnable { get; set; }
		public PTVCryoCoolStage CryogenicsCoolStage { get; set; }
		public Temperature CryogenicsThreshold { get; set; }
		public TimeSpan CryogenicsTimeout { get; set; }

		/// <summary>Gets whether the inlet runs a temperature program (any mode but Off).</summary>
		public bool IsPTVMode { get { return SplitMode != PTVMode.Off; } }

		public override bool IsSplitless
		{
			get { return SplitMode == PTVMode.SplitLess || SplitMode == PTVMode.PressurePulsedSplitLess; }
		}

		/// <summary>Gets whether the mode vents solvent (solvent split or large volume).</summary>
		public bool IsSolventSplitOrLargeVolume
		{
			get
			{
				return SplitMode == PTVMode.SolventVent || SplitMode == PTVMode.LargeVolume
					|| SplitMode == PTVMode.PressurePulsedSolventVent || SplitMode == PTVMode.SolventVentWithColumnFlow;
			}
		}
	}

	/// <summary>The detector part of a method, common to every detector kind.</summary>
	[Serializable]
	public class DetectorMethod
	{
		public DetectorMethod() { DetectorType = DetectorType.None; AcquireData = true; }

		/// <summary>Creates the detector part for a detector kind.</summary>
		public static DetectorMethod Create(DetectorType type)
		{
			switch (type)
			{
				case DetectorType.FID: return new FIDMethod();
				case DetectorType.ECD: return new ECDMethod();
				case DetectorType.NPD: return new NPDMethod();
				case DetectorType.TCD: return new TCDMethod();
				case DetectorType.FPD: return new FPDMethod();
				default: return null;
			}
		}

		public DetectorType DetectorType { get; protected set; }
		public bool AcquireData { get; set; }
		public bool TemperatureEnable { get; set; }
		public Temperature Temperature { get; set; }
		public bool HydrogenEnable { get; set; }
		public VolumeFlow HydrogenFlow { get; set; }
		public bool AirEnable { get; set; }
		public VolumeFlow AirFlow { get; set; }
		public bool MakeupGasEnable { get; set; }
		public VolumeFlow MakeupGasFlow { get; set; }
		public bool UseDigitalFilter { get; set; }

		/// <summary>Gets whether the detector kind has a hydrogen supply.</summary>
		public virtual bool UseHydrogen { get { return false; } }

		/// <summary>Gets whether the detector kind has an air supply.</summary>
		public virtual bool UseAir { get { return false; } }

		/// <summary>Gets whether the detector kind has a makeup gas supply.</summary>
		public virtual bool UseMakeupGas { get { return true; } }
	}

	[Serializable]
	public class FIDMethod : DetectorMethod
	{
		public FIDMethod() { DetectorType = DetectorType.FID; }
		public bool FlameOn { get; set; }
		public Current IgnitionThreshold { get; set; }
		public override bool UseHydrogen { get { return true; } }
		public override bool UseAir { get { return true; } }
	}

	[Serializable]
	public class ECDMethod : DetectorMethod
	{
		public ECDMethod() { DetectorType = DetectorType.ECD; }
		public Current ReferenceCurrent { get; set; }
		public double PulseWidthMicroseconds { get; set; }
		public Voltage PulseAmplitude { get; set; }
	}

	[Serializable]
	public class NPDMethod : DetectorMethod
	{
		public NPDMethod() { DetectorType = DetectorType.NPD; }
		public bool SourceCurrentEnable { get; set; }
		public Current SourceCurrent { get; set; }
		public Voltage PolarizationVoltage { get; set; }
		public bool SourceSaverEnable { get; set; }
		public override bool UseHydrogen { get { return true; } }
		public override bool UseAir { get { return true; } }
	}

	[Serializable]
	public class TCDMethod : DetectorMethod
	{
		public TCDMethod() { DetectorType = DetectorType.TCD; }
		public bool FilamentPowerOn { get; set; }
		public Temperature FilamentTemperature { get; set; }
		public bool SignalNegativePolarity { get; set; }
		public bool ReferenceGasEnable { get; set; }
		public VolumeFlow ReferenceGasFlow { get; set; }
		public TCDCarrierSource CarrierSource { get; set; }
	}

	[Serializable]
	public class FPDMethod : DetectorMethod
	{
		public FPDMethod() { DetectorType = DetectorType.FPD; }
		public bool FlameOn { get; set; }
		public Current IgnitionThreshold { get; set; }
		public Voltage PhotoMultiplierVoltage { get; set; }
		public bool CellTemperatureEnable { get; set; }
		public Temperature CellTemperature { get; set; }
		public override bool UseHydrogen { get { return true; } }
		public override bool UseAir { get { return true; } }
		public override bool UseMakeupGas { get { return false; } }
	}

	/// <summary>The aux part of a method: aux carriers and aux/valve oven heated zones.</summary>
	[Serializable]
	public class AuxMethod
	{
		public AuxMethod()
		{
			Carrier1 = new Carrier[3];
			Carrier2 = new Carrier[3];
			TemperatureZone = new AuxZone<Temperature>[2];
			ValveOvenZone = new AuxZone<Temperature>[2];
		}

		public Carrier[] Carrier1 { get; set; }
		public Carrier[] Carrier2 { get; set; }
		public AuxZone<Temperature>[] TemperatureZone { get; set; }
		public AuxZone<Temperature>[] ValveOvenZone { get; set; }

		/// <summary>A heated aux zone: on/off and its set point.</summary>
		[Serializable]
		public class AuxZone<T>
		{
			public AuxZone(bool enable, T value) { Enable = enable; Value = value; }
			public bool Enable { get; set; }
			public T Value { get; set; }
		}

		/// <summary>An aux carrier channel: its control mode, set points and program.</summary>
		[Serializable]
		public class Carrier
		{
			public Carrier()
			{
				FlowRamps = new List<VolumeFlowRamp>();
				PressureRamps = new List<PressureRamp>();
			}

			public CarrierMode CarrierMode { get; set; }
			public bool PressureEnable { get; set; }
			public Pressure ConstantPressure { get; set; }
			public bool FlowEnable { get; set; }
			public VolumeFlow ConstantFlow { get; set; }
			public List<VolumeFlowRamp> FlowRamps { get; set; }
			public List<PressureRamp> PressureRamps { get; set; }
			public bool IsFlowMode { get { return CarrierMode == CarrierMode.ConstantFlow; } }
			public bool IsProgramMode { get { return (IsFlowMode ? FlowRamps.Count : PressureRamps.Count) > 1; } }
		}
	}

	/// <summary>The timed events of a method, and the initial states of the event outputs.</summary>
	[Serializable]
	public class EventsMethod
	{
		public EventsMethod()
		{
			Events = new List<Event>();
			ExternalEventDefaults = new bool[8];
			ValveOvenEventDefaults = new bool[8];
		}

		public List<Event> Events { get; set; }
		public bool[] ExternalEventDefaults { get; set; }
		public bool[] ValveOvenEventDefaults { get; set; }

		/// <summary>A timed event; a negative run time marks a prep-run event.</summary>
		[Serializable]
		public abstract class Event
		{
			public TimeSpan RunTime { get; set; }
			public bool IsPrepRun { get { return RunTime < TimeSpan.Zero; } }
		}

		[Serializable]
		public class DetectorEvent : Event
		{
			public enum ActionType { Enable, FIDFuelOn, IonSourceTempOn, MakeUpGasFlow, NPDSetSourceCurrent, Polarity, PulsedOff, PulsedOn, Purge, SplitOff, SplitOn }
			public Location Location { get; set; }
			public DetectorType Detector { get; set; }
			public ActionType Action { get; set; }
			public bool On { get; set; }
			public Current NPDSourceCurrent { get; set; }
		}

		[Serializable]
		public class ExternalEvent : Event
		{
			public int Index { get; set; }
			public bool On { get; set; }
		}

		[Serializable]
		public class ValveOvenEvent : Event
		{
			public ValveType ValveType { get; set; }
			public int Index { get; set; }
			public bool On { get; set; }
			public TimeSpan Duration { get; set; }
		}

		[Serializable]
		public class AuxCarrierEvent : Event
		{
			public enum ActionType { Channel1, Channel2, Channel, Status, CarrierEnable, Flow, Maintain, SetConstantFlow, SetConstantPressure, Bernoulli }
			public int Index { get; set; }
			public ActionType Action { get; set; }
			public bool On { get; set; }
			public Pressure Pressure { get; set; }
			public VolumeFlow Flow { get; set; }
		}
	}
}
