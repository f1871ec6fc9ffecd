// The GC-MS common library's Hermes device information (Brimerel.GCMS.Hermes.DeviceInfo) and
// protocol constants (Brimerel.GCMS.Hermes.Inst.Protocol), the oven, PTV and inlet facts the
// driver uses (Brimerel.GCMS.DeviceInfo).

using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.DeviceInfo
{
	/// <summary>Facts about the detector kinds.</summary>
	public static class Detector
	{
		/// <summary>
		/// Gets the factor that turns a detector signal (in its unit: pA for the ionisation
		/// detectors, µV for the TCD) into the integer counts of a data channel.
		/// </summary>
		public static double GetDataIntegerScaleFactor(DetectorType type)
		{
			switch (type)
			{
				case DetectorType.FID: return 1000.0;
				case DetectorType.NPD: return 10000.0;
				case DetectorType.FPD: return 10000.0;
				case DetectorType.ECD: return 100.0;
				case DetectorType.TCD: return 100.0;
				case DetectorType.MS: return 10.0;
				default: return 1.0;
			}
		}
	}
}

namespace Brimerel.GCMS.DeviceInfo
{
	/// <summary>The temperature limits of the oven.</summary>
	public static class Oven
	{
		public static readonly Temperature MaxTemperature_Max = Temperature.FromCelsius(450);
		public static readonly Temperature Temperature_MinNoCryo = Temperature.FromCelsius(-10);
		public static readonly Temperature Temperature_MinLN2 = Temperature.FromCelsius(-100);
		public static readonly Temperature Temperature_MinCO2 = Temperature.FromCelsius(-50);
	}

	/// <summary>The temperature limits of the PTV inlet.</summary>
	public static class PTV
	{
		public static readonly Temperature Temperature_Max = Temperature.FromCelsius(450);
		public static readonly Temperature Temperature_MinNoCryo = Temperature.FromCelsius(0);
		public static readonly Temperature Temperature_MinLN2 = Temperature.FromCelsius(-100);
		public static readonly Temperature Temperature_MinCO2 = Temperature.FromCelsius(-50);
	}

	/// <summary>Facts about the inlet kinds.</summary>
	public static class Inlet
	{
		/// <summary>Gets the display name of an inlet kind and variant, e.g. "SSL HeSaver".</summary>
		public static string GetName(InletType type, InletSubtype subtype)
		{
			string name;
			switch (type)
			{
				case InletType.SplitSplitless: name = "SSL"; break;
				case InletType.PTV: name = "PTV"; break;
				case InletType.None: return "None";
				default: name = type.ToString(); break;
			}
			switch (subtype)
			{
				case InletSubtype.HeliumSaver: return name + " HeSaver";
				case InletSubtype.GasSamplingValve: return name + " GSV";
				case InletSubtype.MultiMode: return name + " MMI";
				case InletSubtype.Valve: return name + " Valve";
				default: return name;
			}
		}
	}
}

namespace Brimerel.GCMS.Hermes.Inst.Protocol
{
	/// <summary>The header bytes of the Hermes binary protocol.</summary>
	public static class TermCommon
	{
		/// <summary>Starts a command or data frame: header, 2-byte length, cmd1, cmd2, data, checksum.</summary>
		public const byte CommandHeader = (byte)'!';

		/// <summary>Starts an acknowledgement, followed by cmd1.</summary>
		public const byte AcknowledgeHeader = (byte)'*';

		/// <summary>Starts an error reply, followed by the error ID.</summary>
		public const byte ErrorHeader = (byte)'?';
	}
}
