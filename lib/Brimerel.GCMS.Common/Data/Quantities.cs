// The GC-MS common library's physical quantities (Brimerel.GCMS.Data.PhysicalQuantity): values with their unit conversions.

using System;
using System.Globalization;

namespace Brimerel.GCMS.Data.PhysicalQuantity
{
	/// <summary>A temperature, held in kelvin.</summary>
	[Serializable]
	public struct Temperature : IComparable<Temperature>, IEquatable<Temperature>
	{
		private double m_value;

		private Temperature(double kelvin) { m_value = kelvin; }

		/// <summary>Gets the value in Kelvin.</summary>
		public double Kelvin { get { double v = m_value; return v; } }

		/// <summary>Creates the quantity from a value in Kelvin.</summary>
		public static Temperature FromKelvin(double v) { return new Temperature(v); }

		/// <summary>Gets the value in Celsius.</summary>
		public double Celsius { get { double v = m_value; return v - 273.15; } }

		/// <summary>Creates the quantity from a value in Celsius.</summary>
		public static Temperature FromCelsius(double v) { return new Temperature(v + 273.15); }

		/// <summary>The zero quantity.</summary>
		public static readonly Temperature Zero = new Temperature(0.0);

		public static Temperature operator +(Temperature a, Temperature b) { return new Temperature(a.m_value + b.m_value); }
		public static Temperature operator -(Temperature a, Temperature b) { return new Temperature(a.m_value - b.m_value); }
		public static Temperature operator *(Temperature a, double f) { return new Temperature(a.m_value * f); }
		public static bool operator <(Temperature a, Temperature b) { return a.m_value < b.m_value; }
		public static bool operator >(Temperature a, Temperature b) { return a.m_value > b.m_value; }
		public static bool operator <=(Temperature a, Temperature b) { return a.m_value <= b.m_value; }
		public static bool operator >=(Temperature a, Temperature b) { return a.m_value >= b.m_value; }
		public static bool operator ==(Temperature a, Temperature b) { return a.m_value == b.m_value; }
		public static bool operator !=(Temperature a, Temperature b) { return a.m_value != b.m_value; }

		public int CompareTo(Temperature other) { return m_value.CompareTo(other.m_value); }
		public bool Equals(Temperature other) { return m_value == other.m_value; }
		public override bool Equals(object obj) { return obj is Temperature && Equals((Temperature)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(CultureInfo.InvariantCulture) + " Kelvin"; }
	}

	/// <summary>A pressure, held in kilopascal.</summary>
	[Serializable]
	public struct Pressure : IComparable<Pressure>, IEquatable<Pressure>
	{
		/// <summary>Kilopascal in one psi.</summary>
		public const double KPAPerPSI = 6.894757;

		private double m_value;

		private Pressure(double kPA) { m_value = kPA; }

		/// <summary>Gets the value in KPA.</summary>
		public double KPA { get { double v = m_value; return v; } }

		/// <summary>Creates the quantity from a value in KPA.</summary>
		public static Pressure FromKPA(double v) { return new Pressure(v); }

		/// <summary>Gets the value in PSI.</summary>
		public double PSI { get { double v = m_value; return v / KPAPerPSI; } }

		/// <summary>Creates the quantity from a value in PSI.</summary>
		public static Pressure FromPSI(double v) { return new Pressure(v * KPAPerPSI); }

		/// <summary>Gets the value in Bar.</summary>
		public double Bar { get { double v = m_value; return v / 100.0; } }

		/// <summary>Creates the quantity from a value in Bar.</summary>
		public static Pressure FromBar(double v) { return new Pressure(v * 100.0); }

		/// <summary>Converts a value in kilopascal to psi.</summary>
		public static double KPAtoPSI(double kpa) { return kpa / KPAPerPSI; }

		/// <summary>Converts a value in kilopascal to bar.</summary>
		public static double KPAtoBar(double kpa) { return kpa / 100.0; }

		/// <summary>The zero quantity.</summary>
		public static readonly Pressure Zero = new Pressure(0.0);

		public static Pressure operator +(Pressure a, Pressure b) { return new Pressure(a.m_value + b.m_value); }
		public static Pressure operator -(Pressure a, Pressure b) { return new Pressure(a.m_value - b.m_value); }
		public static Pressure operator *(Pressure a, double f) { return new Pressure(a.m_value * f); }
		public static bool operator <(Pressure a, Pressure b) { return a.m_value < b.m_value; }
		public static bool operator >(Pressure a, Pressure b) { return a.m_value > b.m_value; }
		public static bool operator <=(Pressure a, Pressure b) { return a.m_value <= b.m_value; }
		public static bool operator >=(Pressure a, Pressure b) { return a.m_value >= b.m_value; }
		public static bool operator ==(Pressure a, Pressure b) { return a.m_value == b.m_value; }
		public static bool operator !=(Pressure a, Pressure b) { return a.m_value != b.m_value; }

		public int CompareTo(Pressure other) { return m_value.CompareTo(other.m_value); }
		public bool Equals(Pressure other) { return m_value == other.m_value; }
		public override bool Equals(object obj) { return obj is Pressure && Equals((Pressure)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(CultureInfo.InvariantCulture) + " KPA"; }
	}

	/// <summary>A volume flow, held in millilitres per minute.</summary>
	[Serializable]
	public struct VolumeFlow : IComparable<VolumeFlow>, IEquatable<VolumeFlow>
	{
		private double m_value;

		private VolumeFlow(double milPerMinute) { m_value = milPerMinute; }

		/// <summary>Gets the value in MilPerMinute.</summary>
		public double MilPerMinute { get { double v = m_value; return v; } }

		/// <summary>Creates the quantity from a value in MilPerMinute.</summary>
		public static VolumeFlow FromMilPerMinute(double v) { return new VolumeFlow(v); }

		/// <summary>The zero quantity.</summary>
		public static readonly VolumeFlow Zero = new VolumeFlow(0.0);

		public static VolumeFlow operator +(VolumeFlow a, VolumeFlow b) { return new VolumeFlow(a.m_value + b.m_value); }
		public static VolumeFlow operator -(VolumeFlow a, VolumeFlow b) { return new VolumeFlow(a.m_value - b.m_value); }
		public static VolumeFlow operator *(VolumeFlow a, double f) { return new VolumeFlow(a.m_value * f); }
		public static bool operator <(VolumeFlow a, VolumeFlow b) { return a.m_value < b.m_value; }
		public static bool operator >(VolumeFlow a, VolumeFlow b) { return a.m_value > b.m_value; }
		public static bool operator <=(VolumeFlow a, VolumeFlow b) { return a.m_value <= b.m_value; }
		public static bool operator >=(VolumeFlow a, VolumeFlow b) { return a.m_value >= b.m_value; }
		public static bool operator ==(VolumeFlow a, VolumeFlow b) { return a.m_value == b.m_value; }
		public static bool operator !=(VolumeFlow a, VolumeFlow b) { return a.m_value != b.m_value; }

		public int CompareTo(VolumeFlow other) { return m_value.CompareTo(other.m_value); }
		public bool Equals(VolumeFlow other) { return m_value == other.m_value; }
		public override bool Equals(object obj) { return obj is VolumeFlow && Equals((VolumeFlow)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(CultureInfo.InvariantCulture) + " MilPerMinute"; }
	}

	/// <summary>An electric current, held in ampere.</summary>
	[Serializable]
	public struct Current : IComparable<Current>, IEquatable<Current>
	{
		private double m_value;

		private Current(double amps) { m_value = amps; }

		/// <summary>Gets the value in Amps.</summary>
		public double Amps { get { double v = m_value; return v; } }

		/// <summary>Creates the quantity from a value in Amps.</summary>
		public static Current FromAmps(double v) { return new Current(v); }

		/// <summary>Gets the value in NanoAmps.</summary>
		public double NanoAmps { get { double v = m_value; return v * 1e9; } }

		/// <summary>Creates the quantity from a value in NanoAmps.</summary>
		public static Current FromNanoAmps(double v) { return new Current(v / 1e9); }

		/// <summary>Gets the value in PicoAmps.</summary>
		public double PicoAmps { get { double v = m_value; return v * 1e12; } }

		/// <summary>Creates the quantity from a value in PicoAmps.</summary>
		public static Current FromPicoAmps(double v) { return new Current(v / 1e12); }

		/// <summary>Gets the value in FemtoAmps.</summary>
		public double FemtoAmps { get { double v = m_value; return v * 1e15; } }

		/// <summary>Creates the quantity from a value in FemtoAmps.</summary>
		public static Current FromFemtoAmps(double v) { return new Current(v / 1e15); }

		/// <summary>The zero quantity.</summary>
		public static readonly Current Zero = new Current(0.0);

		public static Current operator +(Current a, Current b) { return new Current(a.m_value + b.m_value); }
		public static Current operator -(Current a, Current b) { return new Current(a.m_value - b.m_value); }
		public static Current operator *(Current a, double f) { return new Current(a.m_value * f); }
		public static bool operator <(Current a, Current b) { return a.m_value < b.m_value; }
		public static bool operator >(Current a, Current b) { return a.m_value > b.m_value; }
		public static bool operator <=(Current a, Current b) { return a.m_value <= b.m_value; }
		public static bool operator >=(Current a, Current b) { return a.m_value >= b.m_value; }
		public static bool operator ==(Current a, Current b) { return a.m_value == b.m_value; }
		public static bool operator !=(Current a, Current b) { return a.m_value != b.m_value; }

		public int CompareTo(Current other) { return m_value.CompareTo(other.m_value); }
		public bool Equals(Current other) { return m_value == other.m_value; }
		public override bool Equals(object obj) { return obj is Current && Equals((Current)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(CultureInfo.InvariantCulture) + " Amps"; }
	}

	/// <summary>A voltage, held in volt.</summary>
	[Serializable]
	public struct Voltage : IComparable<Voltage>, IEquatable<Voltage>
	{
		private double m_value;

		private Voltage(double volts) { m_value = volts; }

		/// <summary>Gets the value in Volts.</summary>
		public double Volts { get { double v = m_value; return v; } }

		/// <summary>Creates the quantity from a value in Volts.</summary>
		public static Voltage FromVolts(double v) { return new Voltage(v); }

		/// <summary>The zero quantity.</summary>
		public static readonly Voltage Zero = new Voltage(0.0);

		public static Voltage operator +(Voltage a, Voltage b) { return new Voltage(a.m_value + b.m_value); }
		public static Voltage operator -(Voltage a, Voltage b) { return new Voltage(a.m_value - b.m_value); }
		public static Voltage operator *(Voltage a, double f) { return new Voltage(a.m_value * f); }
		public static bool operator <(Voltage a, Voltage b) { return a.m_value < b.m_value; }
		public static bool operator >(Voltage a, Voltage b) { return a.m_value > b.m_value; }
		public static bool operator <=(Voltage a, Voltage b) { return a.m_value <= b.m_value; }
		public static bool operator >=(Voltage a, Voltage b) { return a.m_value >= b.m_value; }
		public static bool operator ==(Voltage a, Voltage b) { return a.m_value == b.m_value; }
		public static bool operator !=(Voltage a, Voltage b) { return a.m_value != b.m_value; }

		public int CompareTo(Voltage other) { return m_value.CompareTo(other.m_value); }
		public bool Equals(Voltage other) { return m_value == other.m_value; }
		public override bool Equals(object obj) { return obj is Voltage && Equals((Voltage)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(CultureInfo.InvariantCulture) + " Volts"; }
	}

	/// <summary>A length, held in metre.</summary>
	[Serializable]
	public struct Length : IComparable<Length>, IEquatable<Length>
	{
		private double m_value;

		private Length(double meters) { m_value = meters; }

		/// <summary>Gets the value in Meters.</summary>
		public double Meters { get { double v = m_value; return v; } }

		/// <summary>Creates the quantity from a value in Meters.</summary>
		public static Length FromMeters(double v) { return new Length(v); }

		/// <summary>Gets the value in Millimeters.</summary>
		public double Millimeters { get { double v = m_value; return v * 1e3; } }

		/// <summary>Creates the quantity from a value in Millimeters.</summary>
		public static Length FromMillimeters(double v) { return new Length(v / 1e3); }

		/// <summary>Gets the value in Micrometers.</summary>
		public double Micrometers { get { double v = m_value; return v * 1e6; } }

		/// <summary>Creates the quantity from a value in Micrometers.</summary>
		public static Length FromMicrometers(double v) { return new Length(v / 1e6); }

		/// <summary>The zero quantity.</summary>
		public static readonly Length Zero = new Length(0.0);

		public static Length operator +(Length a, Length b) { return new Length(a.m_value + b.m_value); }
		public static Length operator -(Length a, Length b) { return new Length(a.m_value - b.m_value); }
		public static Length operator *(Length a, double f) { return new Length(a.m_value * f); }
		public static bool operator <(Length a, Length b) { return a.m_value < b.m_value; }
		public static bool operator >(Length a, Length b) { return a.m_value > b.m_value; }
		public static bool operator <=(Length a, Length b) { return a.m_value <= b.m_value; }
		public static bool operator >=(Length a, Length b) { return a.m_value >= b.m_value; }
		public static bool operator ==(Length a, Length b) { return a.m_value == b.m_value; }
		public static bool operator !=(Length a, Length b) { return a.m_value != b.m_value; }

		public int CompareTo(Length other) { return m_value.CompareTo(other.m_value); }
		public bool Equals(Length other) { return m_value == other.m_value; }
		public override bool Equals(object obj) { return obj is Length && Equals((Length)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(CultureInfo.InvariantCulture) + " Meters"; }
	}

	/// <summary>A temperature rate: the change of temperature per minute.</summary>
	[Serializable]
	public struct TemperatureRate : IEquatable<TemperatureRate>
	{
		private Temperature m_perMinute;

		private TemperatureRate(Temperature perMinute) { m_perMinute = perMinute; }

		/// <summary>Gets the change per minute.</summary>
		public Temperature PerMinute { get { return m_perMinute; } }

		/// <summary>Creates the rate from the change per minute.</summary>
		public static TemperatureRate FromPerMinute(Temperature perMinute) { return new TemperatureRate(perMinute); }

		/// <summary>Creates the rate from a value in Kelvin per minute.</summary>
		public static TemperatureRate FromKelvinPerMinute(double v) { return new TemperatureRate(Temperature.FromKelvin(v)); }

		/// <summary>No change.</summary>
		public static readonly TemperatureRate Zero = new TemperatureRate(Temperature.Zero);

		public static bool operator ==(TemperatureRate a, TemperatureRate b) { return a.m_perMinute == b.m_perMinute; }
		public static bool operator !=(TemperatureRate a, TemperatureRate b) { return a.m_perMinute != b.m_perMinute; }
		public bool Equals(TemperatureRate other) { return m_perMinute == other.m_perMinute; }
		public override bool Equals(object obj) { return obj is TemperatureRate && Equals((TemperatureRate)obj); }
		public override int GetHashCode() { return m_perMinute.GetHashCode(); }
		public override string ToString() { return m_perMinute + "/min"; }
	}

	/// <summary>A pressure rate: the change of pressure per minute.</summary>
	[Serializable]
	public struct PressureRate : IEquatable<PressureRate>
	{
		private Pressure m_perMinute;

		private PressureRate(Pressure perMinute) { m_perMinute = perMinute; }

		/// <summary>Gets the change per minute.</summary>
		public Pressure PerMinute { get { return m_perMinute; } }

		/// <summary>Creates the rate from the change per minute.</summary>
		public static PressureRate FromPerMinute(Pressure perMinute) { return new PressureRate(perMinute); }

		/// <summary>Creates the rate from a value in KPA per minute.</summary>
		public static PressureRate FromKPAperMinute(double v) { return new PressureRate(Pressure.FromKPA(v)); }

		/// <summary>No change.</summary>
		public static readonly PressureRate Zero = new PressureRate(Pressure.Zero);

		public static bool operator ==(PressureRate a, PressureRate b) { return a.m_perMinute == b.m_perMinute; }
		public static bool operator !=(PressureRate a, PressureRate b) { return a.m_perMinute != b.m_perMinute; }
		public bool Equals(PressureRate other) { return m_perMinute == other.m_perMinute; }
		public override bool Equals(object obj) { return obj is PressureRate && Equals((PressureRate)obj); }
		public override int GetHashCode() { return m_perMinute.GetHashCode(); }
		public override string ToString() { return m_perMinute + "/min"; }
	}

	/// <summary>A flow rate: the change of volume flow per minute.</summary>
	[Serializable]
	public struct VolumeFlowRate : IEquatable<VolumeFlowRate>
	{
		private VolumeFlow m_perMinute;

		private VolumeFlowRate(VolumeFlow perMinute) { m_perMinute = perMinute; }

		/// <summary>Gets the change per minute.</summary>
		public VolumeFlow PerMinute { get { return m_perMinute; } }

		/// <summary>Creates the rate from the change per minute.</summary>
		public static VolumeFlowRate FromPerMinute(VolumeFlow perMinute) { return new VolumeFlowRate(perMinute); }

		/// <summary>Creates the rate from a value in MilPerMinute per minute.</summary>
		public static VolumeFlowRate FromMilPerMinutePerMinute(double v) { return new VolumeFlowRate(VolumeFlow.FromMilPerMinute(v)); }

		/// <summary>No change.</summary>
		public static readonly VolumeFlowRate Zero = new VolumeFlowRate(VolumeFlow.Zero);

		public static bool operator ==(VolumeFlowRate a, VolumeFlowRate b) { return a.m_perMinute == b.m_perMinute; }
		public static bool operator !=(VolumeFlowRate a, VolumeFlowRate b) { return a.m_perMinute != b.m_perMinute; }
		public bool Equals(VolumeFlowRate other) { return m_perMinute == other.m_perMinute; }
		public override bool Equals(object obj) { return obj is VolumeFlowRate && Equals((VolumeFlowRate)obj); }
		public override int GetHashCode() { return m_perMinute.GetHashCode(); }
		public override string ToString() { return m_perMinute + "/min"; }
	}
}
