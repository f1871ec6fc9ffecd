// The GC-MS common library's Hermes configuration (Brimerel.GCMS.Hermes): what the GC holds
// (inlets, detectors, modules, signals) and how the data system reaches it, with its XML form.

using System;
using System.Globalization;
using System.Net;
using System.Xml.Linq;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes
{
	/// <summary>The configuration of a Hermes GC.</summary>
	[Serializable]
	public class HermesConfig : ICloneable
	{
		/// <summary>The TCP port the GC listens on unless configured otherwise.</summary>
		public const int DefaultTCPPort = 4000;

		public HermesConfig()
		{
			DeviceName = "GC";
			IPAddress = IPAddress.Loopback;
			TCPPort = DefaultTCPPort;
			TCPTimeout = TimeSpan.FromSeconds(5);
			PressureUnits = PressureUnits.kPa;
			Inlet = new InletConfig[2];
			for (int i = 0; i < Inlet.Length; i++)
				Inlet[i] = new InletConfig();
			Detector = new DetectorConfig[4];
			for (int i = 0; i < Detector.Length; i++)
				Detector[i] = new DetectorConfig();
			ValveTypes = new ValveType[8];
		}

		/// <summary>An inlet position of the GC.</summary>
		[Serializable]
		public class InletConfig
		{
			public string Name { get; set; }
			public InletType InletType { get; set; }
			public InletSubtype InletSubtype { get; set; }
			public CarrierGasType CarrierGasType { get; set; }
			public bool HasBackflush { get; set; }
			public bool HasCryogenics { get; set; }
		}

		/// <summary>A detector position of the GC.</summary>
		[Serializable]
		public class DetectorConfig
		{
			public DetectorConfig() { SampleRate = 10; }
			public string ChannelName { get; set; }
			public DetectorType DetectorType { get; set; }
			public MakeupGasType MakeupGasType { get; set; }
			/// <summary>Gets or sets the data rate in Hz.</summary>
			public int SampleRate { get; set; }
		}

		// Connection and data-system settings
		public string DeviceName { get; set; }
		public IPAddress IPAddress { get; set; }
		public int TCPPort { get; set; }
		public TimeSpan TCPTimeout { get; set; }
		public bool LockGCInputDuringRun { get; set; }

		// Positions
		public InletConfig[] Inlet { get; set; }
		public DetectorConfig[] Detector { get; set; }

		// Settings
		public PressureUnits PressureUnits { get; set; }
		public bool AutoStart { get; set; }
		public LevelSignal GCReadyOut { get; set; }
		public LevelSignal InhibitReady { get; set; }
		public LevelSignal PrepRunOut { get; set; }
		public EdgeSignal RemoteStartIn { get; set; }
		public EdgeSignal StartRunOut { get; set; }
		public EdgeSignal EndRunOut { get; set; }
		public bool HasCryogenics { get; set; }
		public CryogenicsType CryogenicsType { get; set; }

		// Hardware
		public bool HasHydrogenSensor { get; set; }
		public bool HasOvenCryogenics { get; set; }
		public bool IsLineFrequency60 { get; set; }
		public bool HasExternalEvents { get; set; }
		public bool HasAuxControlModule { get; set; }
		public bool HasAuxHeater1 { get; set; }
		public bool HasAuxHeater2 { get; set; }
		public AuxHeaterType AuxHeater1 { get; set; }
		public AuxHeaterType AuxHeater2 { get; set; }
		public bool HasValveOvenModule { get; set; }
		public bool HasValveOvenEvents { get; set; }
		public bool HasValveOvenHeater1 { get; set; }
		public bool HasValveOvenHeater2 { get; set; }
		public AuxHeaterType ValveOvenHeater1 { get; set; }
		public AuxHeaterType ValveOvenHeater2 { get; set; }
		public ValveType[] ValveTypes { get; set; }
		public bool HasAuxCarrierModule1 { get; set; }
		public bool HasAuxCarrierModule2 { get; set; }
		public CarrierGasType AuxCarrierGasType1 { get; set; }
		public CarrierGasType AuxCarrierGasType2 { get; set; }
		public CarrierGasType AuxCarrierGasType3 { get; set; }
		public CarrierGasType AuxCarrierGasType4 { get; set; }
		public CarrierGasType AuxCarrierGasType5 { get; set; }
		public CarrierGasType AuxCarrierGasType6 { get; set; }

		/// <summary>Returns a deep copy.</summary>
		public object Clone()
		{
			HermesConfig copy = (HermesConfig)MemberwiseClone();
			copy.Inlet = new InletConfig[Inlet.Length];
			for (int i = 0; i < Inlet.Length; i++)
				copy.Inlet[i] = Inlet[i].MemberwiseCloneInlet();
			copy.Detector = new DetectorConfig[Detector.Length];
			for (int i = 0; i < Detector.Length; i++)
				copy.Detector[i] = Detector[i].MemberwiseCloneDetector();
			copy.ValveTypes = (ValveType[])ValveTypes.Clone();
			return copy;
		}

		/// <summary>
		/// Compares the hardware (inlet and detector kinds, modules) with another configuration;
		/// with full, the settings and gases too. Names and connection settings are not compared.
		/// </summary>
		public bool IsMatch(HermesConfig other, bool full)
		{
			if (other == null)
				return false;
			for (int i = 0; i < Inlet.Length; i++)
			{
				if (Inlet[i].InletType != other.Inlet[i].InletType || Inlet[i].InletSubtype != other.Inlet[i].InletSubtype)
					return false;
				if (full && (Inlet[i].CarrierGasType != other.Inlet[i].CarrierGasType || Inlet[i].HasCryogenics != other.Inlet[i].HasCryogenics))
					return false;
			}
			for (int i = 0; i < Detector.Length; i++)
			{
				if (Detector[i].DetectorType != other.Detector[i].DetectorType)
					return false;
				if (full && Detector[i].MakeupGasType != other.Detector[i].MakeupGasType)
					return false;
			}
			if (HasAuxControlModule != other.HasAuxControlModule || HasValveOvenModule != other.HasValveOvenModule
				|| HasAuxCarrierModule1 != other.HasAuxCarrierModule1 || HasAuxCarrierModule2 != other.HasAuxCarrierModule2)
				return false;
			if (full && (PressureUnits != other.PressureUnits || HasCryogenics != other.HasCryogenics || CryogenicsType != other.CryogenicsType))
				return false;
			return true;
		}

		/// <summary>Writes the configuration as the XML that ReadAdjustXML reads.</summary>
		public bool WriteXML(out string xml)
		{
			XElement root = new XElement("HermesConfig",
				new XElement("DeviceName", DeviceName ?? string.Empty),
				new XElement("IPAddress", IPAddress == null ? string.Empty : IPAddress.ToString()),
				new XElement("TCPPort", TCPPort),
				new XElement("TCPTimeout", TCPTimeout.TotalSeconds.ToString(CultureInfo.InvariantCulture)),
				new XElement("LockGCInputDuringRun", LockGCInputDuringRun),
				new XElement("PressureUnits", PressureUnits),
				new XElement("HasCryogenics", HasCryogenics),
				new XElement("CryogenicsType", CryogenicsType),
				new XElement("HasAuxControlModule", HasAuxControlModule),
				new XElement("HasValveOvenModule", HasValveOvenModule),
				new XElement("HasAuxCarrierModule1", HasAuxCarrierModule1),
				new XElement("HasAuxCarrierModule2", HasAuxCarrierModule2));
			for (int i = 0; i < Inlet.Length; i++)
			{
				root.Add(new XElement("Inlet", new XAttribute("Index", i),
					new XElement("Name", Inlet[i].Name ?? string.Empty),
					new XElement("InletType", Inlet[i].InletType),
					new XElement("InletSubtype", Inlet[i].InletSubtype),
					new XElement("CarrierGasType", Inlet[i].CarrierGasType),
					new XElement("HasBackflush", Inlet[i].HasBackflush),
					new XElement("HasCryogenics", Inlet[i].HasCryogenics)));
			}
			for (int i = 0; i < Detector.Length; i++)
			{
				root.Add(new XElement("Detector", new XAttribute("Index", i),
					new XElement("ChannelName", Detector[i].ChannelName ?? string.Empty),
					new XElement("DetectorType", Detector[i].DetectorType),
					new XElement("MakeupGasType", Detector[i].MakeupGasType),
					new XElement("SampleRate", Detector[i].SampleRate)));
			}
			xml = root.ToString();
			return true;
		}

		/// <summary>
		/// Reads a configuration from its XML; anything missing or unreadable keeps its default.
		/// Returns null when the text is not a configuration.
		/// </summary>
		public static HermesConfig ReadAdjustXML(string xml)
		{
			XElement root;
			try
			{
				root = XElement.Parse(xml);
			}
			catch (Exception)
			{
				return null;
			}
			if (root.Name.LocalName != "HermesConfig")
				root = root.Element("HermesConfig");
			if (root == null)
				return null;

			HermesConfig config = new HermesConfig();
			config.DeviceName = Text(root, "DeviceName", config.DeviceName);
			IPAddress address;
			if (IPAddress.TryParse(Text(root, "IPAddress", string.Empty), out address))
				config.IPAddress = address;
			config.TCPPort = Number(root, "TCPPort", config.TCPPort);
			double seconds;
			if (double.TryParse(Text(root, "TCPTimeout", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds > 0)
				config.TCPTimeout = TimeSpan.FromSeconds(seconds);
			config.LockGCInputDuringRun = Flag(root, "LockGCInputDuringRun", false);
			config.PressureUnits = Choice(root, "PressureUnits", config.PressureUnits);
			config.HasCryogenics = Flag(root, "HasCryogenics", false);
			config.CryogenicsType = Choice(root, "CryogenicsType", config.CryogenicsType);
			config.HasAuxControlModule = Flag(root, "HasAuxControlModule", false);
			config.HasValveOvenModule = Flag(root, "HasValveOvenModule", false);
			config.HasAuxCarrierModule1 = Flag(root, "HasAuxCarrierModule1", false);
			config.HasAuxCarrierModule2 = Flag(root, "HasAuxCarrierModule2", false);
			foreach (XElement e in root.Elements("Inlet"))
			{
				int i = (int?)e.Attribute("Index") ?? -1;
				if (i < 0 || i >= config.Inlet.Length)
					continue;
				InletConfig inlet = config.Inlet[i];
				inlet.Name = Text(e, "Name", null);
				inlet.InletType = Choice(e, "InletType", InletType.None);
				inlet.InletSubtype = Choice(e, "InletSubtype", InletSubtype.None);
				inlet.CarrierGasType = Choice(e, "CarrierGasType", CarrierGasType.Helium);
				inlet.HasBackflush = Flag(e, "HasBackflush", false);
				inlet.HasCryogenics = Flag(e, "HasCryogenics", false);
			}
			foreach (XElement e in root.Elements("Detector"))
			{
				int i = (int?)e.Attribute("Index") ?? -1;
				if (i < 0 || i >= config.Detector.Length)
					continue;
				DetectorConfig detector = config.Detector[i];
				detector.ChannelName = Text(e, "ChannelName", null);
				detector.DetectorType = Choice(e, "DetectorType", DetectorType.None);
				detector.MakeupGasType = Choice(e, "MakeupGasType", MakeupGasType.None);
				detector.SampleRate = Number(e, "SampleRate", detector.SampleRate);
			}
			return config;
		}

		private static string Text(XElement parent, string name, string fallback)
		{
			XElement e = parent.Element(name);
			return e == null ? fallback : e.Value.Trim();
		}

		private static int Number(XElement parent, string name, int fallback)
		{
			int value;
			return int.TryParse(Text(parent, name, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		private static bool Flag(XElement parent, string name, bool fallback)
		{
			bool value;
			return bool.TryParse(Text(parent, name, string.Empty), out value) ? value : fallback;
		}

		private static T Choice<T>(XElement parent, string name, T fallback) where T : struct
		{
			T value;
			return Enum.TryParse(Text(parent, name, string.Empty), true, out value) && Enum.IsDefined(typeof(T), value) ? value : fallback;
		}
	}

	internal static class ConfigCopy
	{
		public static HermesConfig.InletConfig MemberwiseCloneInlet(this HermesConfig.InletConfig inlet)
		{
			return new HermesConfig.InletConfig
			{
				Name = inlet.Name, InletType = inlet.InletType, InletSubtype = inlet.InletSubtype,
				CarrierGasType = inlet.CarrierGasType, HasBackflush = inlet.HasBackflush, HasCryogenics = inlet.HasCryogenics
			};
		}

		public static HermesConfig.DetectorConfig MemberwiseCloneDetector(this HermesConfig.DetectorConfig detector)
		{
			return new HermesConfig.DetectorConfig
			{
				ChannelName = detector.ChannelName, DetectorType = detector.DetectorType,
				MakeupGasType = detector.MakeupGasType, SampleRate = detector.SampleRate
			};
		}
	}
}
