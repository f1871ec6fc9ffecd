// The GC-MS common library's Hermes status, diagnostics, column, leak check, maintenance and run
// log data (Brimerel.GCMS.Hermes): what HermesGC fills from the GC's replies.

using System;
using System.Globalization;
using Brimerel.GCMS.Comm;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes
{
	/// <summary>A heated zone: on/off, set point and actual value.</summary>
	[Serializable]
	public class TemperatureStatus
	{
		public TemperatureStatus(bool on, Temperature setpoint, Temperature actual) { On = on; Setpoint = setpoint; Actual = actual; }
		public bool On { get; set; }
		public Temperature Setpoint { get; set; }
		public Temperature Actual { get; set; }
	}

	/// <summary>A controlled flow: on/off, set point and actual value.</summary>
	[Serializable]
	public class FlowStatus
	{
		public FlowStatus(bool on, VolumeFlow setpoint, VolumeFlow actual) { On = on; Setpoint = setpoint; Actual = actual; }
		public bool On { get; set; }
		public VolumeFlow Setpoint { get; set; }
		public VolumeFlow Actual { get; set; }
	}

	/// <summary>A controlled pressure: on/off, set point and actual value.</summary>
	[Serializable]
	public class PressureStatus
	{
		public PressureStatus(bool on, Pressure setpoint, Pressure actual) { On = on; Setpoint = setpoint; Actual = actual; }
		public bool On { get; set; }
		public Pressure Setpoint { get; set; }
		public Pressure Actual { get; set; }
	}

	[Serializable]
	public class InletStatus
	{
		public CarrierModeStatus CarrierMode { get; set; }
		public TemperatureStatus Temperature { get; set; }
		public FlowStatus CarrierFlow { get; set; }
		public FlowStatus SplitFlow { get; set; }
		public PressureStatus CarrierPressure { get; set; }
	}

	[Serializable]
	public class DetectorStatus
	{
		public float SignalLevel { get; set; }
		public DetectorState State { get; set; }
		public TemperatureStatus Temperature { get; set; }
		public TemperatureStatus CellTemperature { get; set; }
		public FlowStatus HydrogenFlow { get; set; }
		public FlowStatus AirFlow { get; set; }
		public FlowStatus MakeupGasFlow { get; set; }
	}

	[Serializable]
	public class AuxCarrierStatus
	{
		public CarrierModeStatus CarrierMode { get; set; }
		public FlowStatus Flow { get; set; }
		public PressureStatus Pressure { get; set; }
	}

	/// <summary>The full status of the GC; null entries are positions without a device.</summary>
	[Serializable]
	public class HermesStatus
	{
		public HermesStatus()
		{
			Inlets = new InletStatus[2];
			Detectors = new DetectorStatus[4];
			AuxTemperatures = new TemperatureStatus[4];
			AuxCarriers = new AuxCarrierStatus[6];
			WaitStatus = new WaitStatus[0];
		}

		public bool IsConnected { get; set; }
		public bool IsConfigMismatch { get; set; }
		public GCMainStatus MainStatus { get; set; }
		public WaitStatus[] WaitStatus { get; set; }
		public TimeSpan ElapsedTime { get; set; }
		public TimeSpan RemainingTime { get; set; }
		public TemperatureStatus OvenTemperature { get; set; }
		public InletStatus[] Inlets { get; set; }
		public DetectorStatus[] Detectors { get; set; }
		public TemperatureStatus[] AuxTemperatures { get; set; }
		public AuxCarrierStatus[] AuxCarriers { get; set; }
	}

	/// <summary>The diagnostic values of the GC and its modules.</summary>
	[Serializable]
	public class Diagnostics
	{
		public Diagnostics()
		{
			InletType = new InletType[2];
			InletSubtype = new InletSubtype[2];
			InletVersion = new string[2];
			InletSerialNum = new string[2];
			InletManifoldTemperature = new Temperature[2];
			DetectorType = new DetectorType[4];
			DetectorVersion = new string[4];
			DetectorSerialNum = new string[4];
			DetectorManifoldTemperature = new Temperature[4];
		}

		public string MainUnitVersion { get; set; }
		public string MainUnitSerialNum { get; set; }
		public string ElectronicsSerialNum { get; set; }
		public string BootloaderVersion { get; set; }
		public string HMIVersion { get; set; }
		public string HMISerialNum { get; set; }
		public DateTime ManufactureDate { get; set; }
		public string OvenVersion { get; set; }
		public double OvenPowerLevel { get; set; }
		public double ExhaustOpenLevel { get; set; }
		public bool OvenDoorOpen { get; set; }
		public Voltage MainVoltageActual { get; set; }
		public Voltage MainVoltageDesign { get; set; }
		public Pressure AmbientPressure { get; set; }
		public Temperature ElectronicsTemperature { get; set; }
		public AlarmCode AlarmCode { get; set; }
		public int TotalRuns { get; set; }
		public byte[] MACAddress { get; set; }
		public byte[] IPAddress { get; set; }
		public byte[] IPSubnetMask { get; set; }
		public byte[] GatewayIPAddress { get; set; }
		public int DataSystemTCPPort { get; set; }
		public int TelnetTCPPort { get; set; }
		public int BootloaderTCPPort { get; set; }
		public InletType[] InletType { get; set; }
		public InletSubtype[] InletSubtype { get; set; }
		public string[] InletVersion { get; set; }
		public string[] InletSerialNum { get; set; }
		public Temperature[] InletManifoldTemperature { get; set; }
		public DetectorType[] DetectorType { get; set; }
		public string[] DetectorVersion { get; set; }
		public string[] DetectorSerialNum { get; set; }
		public Temperature[] DetectorManifoldTemperature { get; set; }
		public bool HasAuxControl { get; set; }
		public string AuxControlVersion { get; set; }
		public string AuxControlSerialNum { get; set; }
		public bool HasValveOven { get; set; }
		public string ValveOvenVersion { get; set; }
		public string ValveOvenSerialNum { get; set; }
		public bool HasAuxCarrier1 { get; set; }
		public string AuxCarrier1Version { get; set; }
		public string AuxCarrier1SerialNum { get; set; }
		public bool HasAuxCarrier2 { get; set; }
		public string AuxCarrier2Version { get; set; }
		public string AuxCarrier2SerialNum { get; set; }
	}

	/// <summary>The column fitted at an inlet location.</summary>
	[Serializable]
	public class ColumnInfo
	{
		public ColumnLocation ColumnLocation { get; set; }
		public Length ColumnLength { get; set; }
		public Length ColumnID { get; set; }
		public Length MeasuredColumnID { get; set; }
		public Length FilmThickness { get; set; }
		public string ColumnDescription { get; set; }
		public bool UsePreColumn { get; set; }
		public Length PreColumnLength { get; set; }
		public Length PreColumnID { get; set; }
		public bool UsePostColumn { get; set; }
		public Length PostColumnLength { get; set; }
		public Length PostColumnID { get; set; }
	}

	/// <summary>The settings of a leak check.</summary>
	[Serializable]
	public class LeakCheckParams
	{
		public Pressure PressureSetpoint { get; set; }
		public Pressure PressureAllowedDrop { get; set; }
		public TimeSpan Duration { get; set; }
	}

	/// <summary>The progress of a leak check.</summary>
	[Serializable]
	public class LeakCheckRunStatus
	{
		public LeakCheckStatus Status { get; set; }
		public Pressure MeasuredPressure { get; set; }
		public TimeSpan RemainingTime { get; set; }
	}

	/// <summary>An entry of the maintenance record: a standard item, or a custom text. Entries sort by date.</summary>
	[Serializable]
	public class MaintenanceEntry : IComparable<MaintenanceEntry>, IComparable
	{
		public MaintenanceEntry(DateTime date, MaintenanceItem item)
		{
			Date = date;
			Item = item;
			CustomIndex = -1;
		}

		public MaintenanceEntry(DateTime date, int customIndex, string customText)
		{
			Date = date;
			Item = MaintenanceItem.Custom;
			CustomIndex = customIndex;
			CustomText = customText;
		}

		public DateTime Date { get; set; }
		public MaintenanceItem Item { get; set; }
		public int CustomIndex { get; set; }
		public string CustomText { get; set; }

		public int CompareTo(MaintenanceEntry other)
		{
			return other == null ? 1 : Date.CompareTo(other.Date);
		}

		int IComparable.CompareTo(object obj)
		{
			return CompareTo(obj as MaintenanceEntry);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm} {1}", Date, Item == MaintenanceItem.Custom ? CustomText : Item.ToString());
		}
	}
}

namespace Brimerel.GCMS.Hermes.Inst
{
	/// <summary>The standard maintenance items the GC keeps a date for.</summary>
	public enum MaintenanceItem
	{
		Unknown = -1,
		InletLiner = 0,
		InletSeptum = 1,
		InletORing = 2,
		Column = 3,
		DetectorJet = 4,
		DetectorCollector = 5,
		Filters = 6,
		GasCylinder = 7,
		Custom = 0xFE
	}
}
