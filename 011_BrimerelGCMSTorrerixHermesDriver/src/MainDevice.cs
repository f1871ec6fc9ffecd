/*
 * Publishes the main unit's status, alarms, identity, network settings and oven readings as device
 * properties, and drives each run's setup and start. The constructor registers the param objects
 * in GCParams and GCStaticParams. UpdateProperties maps each param that arrives with a value onto
 * its property. MoveToRun clears the run flags. Transfer to run then sends the method, data
 * channels and sample rates, forces the Initial state and, for samples, arms m_needPrepRun. Each
 * later GC state passes through the CurrentGCState setter into OnGCStateSet. A Standby sends the
 * PrepRun key once. Standby, Cool or any unlisted state after a run clears m_running and releases
 * DelayTermination.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.Torrerix.Hermes.Driver.Properties;
using Brimerel.GCMS.Data;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.ExtensionMethods;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
/// <summary>
/// Implementation of the main device
/// </summary>
[Device("MainDevice_Name", "HelpText_MainDevice")]
internal class MainDevice : HermesDeviceBase
{
	#region Private Fields
	/// <summary>
	/// m_needPrepRun is armed at the end of OnTransferPreflightToRun and consumed by the first
	/// Standby in OnGCStateSet. m_running marks that a run is being watched, so the state that ends
	/// it releases DelayTermination once and not on every later update.
	/// </summary>
	private bool m_running, m_needPrepRun;
	/// <summary>
	/// Backing field for CurrentGCState; the setter audits a transition only when an incoming value
	/// differs from what is stored here.
	/// </summary>
	private GCState m_gcState = (GCState)0xFF;

	/// <summary>
	/// Indexes into Driver.Configuration.Detector; OnTransferPreflightToRun pairs them with
	/// InletDetector1, InletDetector2, AuxDetectorR and AuxDetectorL in that order.
	/// </summary>
	private const int Front = 0;
	private const int Back = 1;
	private const int AuxRight = 2;
	private const int AuxLeft = 3;

	/// <summary>
	/// Bounds handed to Driver.SetPressurePropertyUnits in the constructor; the maximum is also the
	/// upper limit in the General_AtmosphericPressure attribute.
	/// </summary>
	private const double MinAtmosphericPressure = 0;
	private const double MaxAtmosphericPressure = 200;
	#endregion

	#region Constructor
	public MainDevice(string name, Mivotor.Torrerix.DDK.IDDK ddk, HermesDriver driver)
		: base(name, ddk, driver, HermesDeviceType.Main)
	{
		// Only when both cryogenics flags are set are the oven ranges replaced; otherwise the
		// attribute ranges (-100 to 450 and 0 to 450) stay as declared.
		if (driver.Configuration.HasCryogenics && driver.Configuration.HasOvenCryogenics)
		{
			// The maximum is the same for every coolant; only the minimum depends on the
			// cryogenics type, and any type other than LN2 or CO2 gets the no-cryo minimum.
			double min, max = DeviceInfo.Oven.MaxTemperature_Max.Celsius;
			switch (driver.Configuration.CryogenicsType)
			{
				case CryogenicsType.LiquidN2:
					min = DeviceInfo.Oven.Temperature_MinLN2.Celsius;
					break;
				case CryogenicsType.LiquidCO2:
					min = DeviceInfo.Oven.Temperature_MinCO2.Celsius;
					break;
				default:
					min = DeviceInfo.Oven.Temperature_MinNoCryo.Celsius;
					break;
			}
			// Actual and setpoint temperature get the same range, so a setpoint can reach the
			// cryogenic minimum.
			SetPropertyMinMax(Prop_Oven_Temperature, min, max);
			SetPropertyMinMax(Prop_Oven_TemperatureSet, min, max);
		}

		// Update units and range for the General_AtmosphericPressure property
		var pressureProperty = GetProperty<IDoubleProperty>(Prop_General_AtmosphericPressure);
		Driver.SetPressurePropertyUnits(pressureProperty, MinAtmosphericPressure, MaxAtmosphericPressure);

		// Every param type added here or to GCStaticParams has a matching branch in
		// UpdateProperties; adding a type without a branch leaves its values unused.
		GCParams.Add(new Main_GCState());
		GCParams.Add(new Main_AcqFlags());
		GCParams.Add(new Main_StatusBytes(false));
		GCParams.Add(new Main_ElapsedTime());
		GCParams.Add(new Main_RemainingTime());
		GCParams.Add(new Main_AlarmCode());
		GCParams.Add(new Oven_TemperatureOn());
		GCParams.Add(new Oven_TemperatureSet());
		GCParams.Add(new Oven_TemperatureAct());
		GCParams.Add(new Main_DigIOStatus());
		GCParams.Add(new Oven_PowerLevelActual());
		GCParams.Add(new Oven_FlapPosition());

		GCStaticParams.Add(new Main_TotalRuns());
		GCStaticParams.Add(new Config_ManufactureDate());
		GCStaticParams.Add(new Main_ACMainVoltage());
		GCStaticParams.Add(new Main_AmbientPressure());
		GCStaticParams.Add(new Main_ElectronicsTemperature());
		GCStaticParams.Add(new Main_FirmwareVersion());
		GCStaticParams.Add(new Main_HMIFirmwareVersion());
		GCStaticParams.Add(new Oven_FirmwareVersion());
		GCStaticParams.Add(new Config_MainUnitSerialNumber());
		GCStaticParams.Add(new Config_HMISerialNumber());
		GCStaticParams.Add(new Config_ElectronicsSerialNumber());
		GCStaticParams.Add(new Main_MACAddress());
		GCStaticParams.Add(new Main_IPAddress());
		GCStaticParams.Add(new Main_SubnetMask());
		GCStaticParams.Add(new Main_GatewayAddress());
		GCStaticParams.Add(new Main_DataSystemPort());
		GCStaticParams.Add(new Main_TelnetPort());
		GCStaticParams.Add(new Main_BootloaderPort());

		// Device event handlers are attached once per instance, and this class never detaches
		// them.
		Device.OnBroadcast += OnBroadcast;
		Device.OnPreflightBegin += OnPreflightBegin;
		Device.OnPreflightEnd += OnPreflightEnd;
		Device.OnTransferPreflightToRun += OnTransferPreflightToRun;
	}
	#endregion

	#region Published Properties
	private const string Prop_Ready = "Ready";
	/// <summary>
	/// Mirrors the GC state: UpdateProperties sets 1 only when the raw state equals Ready, and 0
	/// otherwise.
	/// </summary>
	[IntProperty(StandardPropertyID.StateReady, false, 0, 1, new[] { "Bool_NotReady", "Bool_Ready" })]
	public int? Ready
	{
		get { return GetIntProperty(Prop_Ready); }
		private set { UpdateProperty(Prop_Ready, value); }
	}

	private const string Prop_General_Alarm = "General_Alarm";
	[StringProperty("HelpText_General_Alarm", false, 20)]
	public string General_Alarm
	{
		get { return GetStringProperty(Prop_General_Alarm); }
		private set { UpdateProperty(Prop_General_Alarm, value); }
	}

	private const string Prop_General_AlarmCode = "General_AlarmCode";
	/// <summary>
	/// The last published code also serves as the previous value in UpdateProperties, so an alarm
	/// is audited only when its code changes.
	/// </summary>
	[IntProperty("HelpText_General_AlarmCode", false, 0, 255, AuditLevel = AuditLevel.Diagnostic)]
	public int? General_AlarmCode
	{
		get { return GetIntProperty(Prop_General_AlarmCode); }
		private set { UpdateProperty(Prop_General_AlarmCode, value); }
	}

	private const string Prop_General_TotalRuns = "General_TotalRuns";
	[IntProperty("HelpText_General_TotalRuns", false, 0, 2147483647)]
	public int? General_TotalRuns
	{
		get { return GetIntProperty(Prop_General_TotalRuns); }
		private set { UpdateProperty(Prop_General_TotalRuns, value); }
	}

private const string Prop_General_ManufactureDate = "General_ManufactureDate";
	[StringProperty("HelpText_General_ManufactureDate", false, 10, AuditLevel = AuditLevel.Service)]
	public string General_ManufactureDate
	{
		get { return GetStringProperty(Prop_General_ManufactureDate); }
		private set { UpdateProperty(Prop_General_ManufactureDate, value); }
	}

	private const string Prop_General_ACVoltage = "General_ACVoltage";
	[DoubleProperty("HelpText_General_ACVoltage", false, 0, 500, 0, UnitResource = "Unit_Volts", AuditLevel = AuditLevel.Service)]
	public double? General_ACVoltage
	{
		get { return GetDoubleProperty(Prop_General_ACVoltage); }
		private set { UpdateProperty(Prop_General_ACVoltage, value); }
	}

	private const string Prop_General_ACVoltageDesign = "General_ACVoltageDesign";
	/// <summary>
	/// Filled from Main_DigIOStatus, with the design voltage converted to a whole number of volts.
	/// </summary>
	[IntProperty("HelpText_General_ACVoltageDesign", false, 0, 500, UnitResource = "Unit_Volts", AuditLevel = AuditLevel.Service)]
	public int? General_ACVoltageDesign
	{
		get { return GetIntProperty(Prop_General_ACVoltageDesign); }
		private set { UpdateProperty(Prop_General_ACVoltageDesign, value); }
	}

	private const string Prop_General_AtmosphericPressure = "General_AtmosphericPressure";
	/// <summary>
	/// The constructor calls SetPressurePropertyUnits on this property after it is created, so its
	/// final units and range come from the driver.
	/// </summary>
	[DoubleProperty("HelpText_General_AtmosphericPressure", false, 0, MaxAtmosphericPressure, 2, AuditLevel = AuditLevel.Service)]
	public double? General_AtmosphericPressure
	{
		get { return GetDoubleProperty(Prop_General_AtmosphericPressure); }
		private set { UpdateProperty(Prop_General_AtmosphericPressure, value); }
	}

	private const string Prop_General_ElectronicsTemperature = "General_ElectronicsTemperature";
	[DoubleProperty("HelpText_General_ElectronicsTemperature", false, 0, 500, 1, UnitResource = "Unit_Celsius", AuditLevel = AuditLevel.Service)]
	public double? General_ElectronicsTemperature
	{
		get { return GetDoubleProperty(Prop_General_ElectronicsTemperature); }
		private set { UpdateProperty(Prop_General_ElectronicsTemperature, value); }
	}

	private const string Prop_Run_Status = "Run_Status";
	[StringProperty("HelpText_Run_Status", false, 20)]
	public string Run_Status
	{
		get { return GetStringProperty(Prop_Run_Status); }
		private set { UpdateProperty(Prop_Run_Status, value); }
	}

	private const string Prop_Run_WaitingFor = "Run_WaitingFor";
	/// <summary>
	/// Holds the first unmet ready condition found by GetWaitingForString, or an empty string.
	/// </summary>
	[StringProperty("HelpText_Run_WaitingFor", false, 30)]
	public string Run_WaitingFor
	{
		get { return GetStringProperty(Prop_Run_WaitingFor); }
		private set { UpdateProperty(Prop_Run_WaitingFor, value); }
	}

	private const string Prop_Run_ElapsedTime = "Run_ElapsedTime";
	/// <summary>
	/// Elapsed and remaining run times are published in minutes, taken from the params'
	/// TotalMinutes.
	/// </summary>
	[DoubleProperty("HelpText_Run_ElapsedTime", false, 0, 1000, 2, UnitResource = "Unit_Minutes")]
	public double? Run_ElapsedTime
	{
		get { return GetDoubleProperty(Prop_Run_ElapsedTime); }
		private set { UpdateProperty(Prop_Run_ElapsedTime, value); }
	}

	private const string Prop_Run_RemainingTime = "Run_RemainingTime";
	[DoubleProperty("HelpText_Run_RemainingTime", false, 0, 1000, 2, UnitResource = "Unit_Minutes")]
	public double? Run_RemainingTime
	{
		get { return GetDoubleProperty(Prop_Run_RemainingTime); }
		private set { UpdateProperty(Prop_Run_RemainingTime, value); }
	}

	private const string Prop_FirmwareVersion_Main = "FirmwareVersion_Main";
	[StringProperty("HelpText_FirmwareVersion_Main", false, 8, AuditLevel = AuditLevel.Service)]
	public string FirmwareVersion_Main
	{
		get { return GetStringProperty(Prop_FirmwareVersion_Main); }
		private set { UpdateProperty(Prop_FirmwareVersion_Main, value); }
	}

	private const string Prop_FirmwareVersion_HMI = "FirmwareVersion_HMI";
	[StringProperty("HelpText_FirmwareVersion_HMI", false, 8, AuditLevel = AuditLevel.Service)]
	public string FirmwareVersion_HMI
	{
		get { return GetStringProperty(Prop_FirmwareVersion_HMI); }
		private set { UpdateProperty(Prop_FirmwareVersion_HMI, value); }
	}

private const string Prop_FirmwareVersion_Oven = "FirmwareVersion_Oven";
	[StringProperty("HelpText_FirmwareVersion_Oven", false, 8, AuditLevel = AuditLevel.Service)]
	public string FirmwareVersion_Oven
	{
		get { return GetStringProperty(Prop_FirmwareVersion_Oven); }
		private set { UpdateProperty(Prop_FirmwareVersion_Oven, value); }
	}

	private const string Prop_SerialNumber_Main = "SerialNumber_Main";
	[StringProperty("HelpText_SerialNumber_Main", false, 12, AuditLevel = AuditLevel.Service)]
	public string SerialNumber_Main
	{
		get { return GetStringProperty(Prop_SerialNumber_Main); }
		private set { UpdateProperty(Prop_SerialNumber_Main, value); }
	}

	private const string Prop_SerialNumber_HMI = "SerialNumber_HMI";
	[StringProperty("HelpText_SerialNumber_HMI", false, 12, AuditLevel = AuditLevel.Service)]
	public string SerialNumber_HMI
	{
		get { return GetStringProperty(Prop_SerialNumber_HMI); }
		private set { UpdateProperty(Prop_SerialNumber_HMI, value); }
	}

	private const string Prop_SerialNumber_Electronics = "SerialNumber_Electronics";
	[StringProperty("HelpText_SerialNumber_Electronics", false, 12, AuditLevel = AuditLevel.Service)]
	public string SerialNumber_Electronics
	{
		get { return GetStringProperty(Prop_SerialNumber_Electronics); }
		private set { UpdateProperty(Prop_SerialNumber_Electronics, value); }
	}

	private const string Prop_Network_MACAddress = "Network_MACAddress";
	[StringProperty("HelpText_Network_MACAddress", false, 17, AuditLevel = AuditLevel.Service)]
	public string Network_MACAddress
	{
		get { return GetStringProperty(Prop_Network_MACAddress); }
		private set { UpdateProperty(Prop_Network_MACAddress, value); }
	}

	private const string Prop_Network_IPAddress = "Network_IPAddress";
	[StringProperty("HelpText_Network_IPAddress", false, 15, AuditLevel = AuditLevel.Service)]
	public string Network_IPAddress
	{
		get { return GetStringProperty(Prop_Network_IPAddress); }
		private set { UpdateProperty(Prop_Network_IPAddress, value); }
	}

	private const string Prop_Network_SubnetMask = "Network_SubnetMask";
	[StringProperty("HelpText_Network_SubnetMask", false, 15, AuditLevel = AuditLevel.Service)]
	public string Network_SubnetMask
	{
		get { return GetStringProperty(Prop_Network_SubnetMask); }
		private set { UpdateProperty(Prop_Network_SubnetMask, value); }
	}

	private const string Prop_Network_IPAddressGateway = "Network_IPAddressGateway";
	[StringProperty("HelpText_Network_IPAddressGateway", false, 15, AuditLevel = AuditLevel.Service)]
	public string Network_IPAddressGateway
	{
		get { return GetStringProperty(Prop_Network_IPAddressGateway); }
		private set { UpdateProperty(Prop_Network_IPAddressGateway, value); }
	}

	private const string Prop_Network_TCPPortDataSystem = "Network_TCPPortDataSystem";
	[IntProperty("HelpText_Network_TCPPortDataSystem", false, 0, 65535, AuditLevel = AuditLevel.Service)]
	public int? Network_TCPPortDataSystem
	{
		get { return GetIntProperty(Prop_Network_TCPPortDataSystem); }
		private set { UpdateProperty(Prop_Network_TCPPortDataSystem, value); }
	}

	private const string Prop_Network_TCPPortTelnet = "Network_TCPPortTelnet";
	[IntProperty("HelpText_Network_TCPPortTelnet", false, 0, 65535, AuditLevel = AuditLevel.Service)]
	public int? Network_TCPPortTelnet
	{
		get { return GetIntProperty(Prop_Network_TCPPortTelnet); }
		private set { UpdateProperty(Prop_Network_TCPPortTelnet, value); }
	}

	private const string Prop_Network_TCPPortBootloader = "Network_TCPPortBootloader";
	[IntProperty("HelpText_Network_TCPPortBootloader", false, 0, 65535, AuditLevel = AuditLevel.Service)]
	public int? Network_TCPPortBootloader
	{
		get { return GetIntProperty(Prop_Network_TCPPortBootloader); }
		private set { UpdateProperty(Prop_Network_TCPPortBootloader, value); }
	}

	private const string Prop_Oven_Temperature = "Oven_Temperature";
	/// <summary>
	/// With oven cryogenics configured, the constructor replaces this range's minimum with the
	/// coolant's limit.
	/// </summary>
	[DoubleProperty("HelpText_Oven_Temperature", false, -100, 450, 1, UnitResource = "Unit_Celsius")]
	public double? Oven_Temperature
	{
		get { return GetDoubleProperty(Prop_Oven_Temperature); }
		private set { UpdateProperty(Prop_Oven_Temperature, value); }
	}

	private const string Prop_Oven_TemperatureCtrl = "Oven_TemperatureCtrl";
	/// <summary>
	/// Writable; a client write reaches Send_Oven_TemperatureCtrl, and the value read back from the
	/// GC arrives through Oven_TemperatureOn.
	/// </summary>
	[BoolProperty("HelpText_Oven_TemperatureCtrl", true, "Bool_Off", "Bool_On", AuditLevel = AuditLevel.Diagnostic)]
	public bool? Oven_TemperatureCtrl
	{
		get { return GetBoolProperty(Prop_Oven_TemperatureCtrl); }
		private set { UpdateProperty(Prop_Oven_TemperatureCtrl, value); }
	}

	private const string Prop_Oven_TemperatureSet = "Oven_TemperatureSet";
	[DoubleProperty("HelpText_Oven_TemperatureSet", true, 0, 450, 1, UnitResource = "Unit_Celsius", AuditLevel = AuditLevel.Diagnostic)]
	public double? Oven_TemperatureSet
	{
		get { return GetDoubleProperty(Prop_Oven_TemperatureSet); }
		private set { UpdateProperty(Prop_Oven_TemperatureSet, value); }
	}

	private const string Prop_Oven_DoorOpenClosed = "Oven_DoorOpenClosed";
	[BoolProperty("HelpText_Oven_DoorOpenClosed", false, "Bool_Closed", "Bool_Open", AuditLevel = AuditLevel.Diagnostic)]
	public bool? Oven_DoorOpenClosed
	{
		get { return GetBoolProperty(Prop_Oven_DoorOpenClosed); }
		private set { UpdateProperty(Prop_Oven_DoorOpenClosed, value); }
	}

	private const string Prop_Oven_PowerLevel = "Oven_PowerLevel";
	/// <summary>
	/// The GC sends a fraction; UpdateProperties multiplies it by 100, so 0.42 is published as 42
	/// percent.
	/// </summary>
	[DoubleProperty("HelpText_Oven_PowerLevel", false, 0, 100, 0, UnitResource = "Unit_Percent", AuditLevel = AuditLevel.Diagnostic)]
	public double? Oven_PowerLevel
	{
		get { return GetDoubleProperty(Prop_Oven_PowerLevel); }
		private set { UpdateProperty(Prop_Oven_PowerLevel, value); }
	}

	private const string Prop_Oven_ExhaustDoors = "Oven_ExhaustDoors";
	[DoubleProperty("HelpText_Oven_ExhaustDoors", false, 0, 100, 0, UnitResource = "Unit_Percent", AuditLevel = AuditLevel.Diagnostic)]
	public double? Oven_ExhaustDoors
	{
		get { return GetDoubleProperty(Prop_Oven_ExhaustDoors); }
		private set { UpdateProperty(Prop_Oven_ExhaustDoors, value); }
	}

	/// <summary>
	/// The property is updated only after SendParams succeeds; on failure a Failure audit is
	/// written and the previous value stays published until the next read.
	/// </summary>
	[SendProperty("Oven_TemperatureCtrl")]
	public void Send_Oven_TemperatureCtrl(bool value)
	{
		var param = new OvenMethod_TemperatureOn(value);
		if (!Driver.GC.SendParams(param))
		{
			Device.AuditMessage(AuditLevel.Failure, string.Format(Resources.Error_SendProperty, Prop_Oven_TemperatureCtrl));
			return;
		}
		Oven_TemperatureCtrl = value;
	}

	[SendProperty("Oven_TemperatureSet")]
	public void Send_Oven_TemperatureSet(double value)
	{
		// The Celsius value is wrapped as a Temperature and sent as the oven initial temperature;
		// the property mirrors it only if the send succeeds.
		var param = new OvenMethod_InitialTemperature(Temperature.FromCelsius(value));
		if (!Driver.GC.SendParams(param))
		{
			Device.AuditMessage(AuditLevel.Failure, string.Format(Resources.Error_SendProperty, Prop_Oven_TemperatureSet));
			return;
		}
		Oven_TemperatureSet = value;
	}
	#endregion

	#region Properties
	/// <summary>
	/// The setter audits only a changed value but calls OnGCStateSet on every assignment. A
	/// repeated state therefore re-runs the state machine, which the flags inside it make harmless.
	/// </summary>
	public GCState CurrentGCState
	{
		get { return m_gcState; }
		private set
		{
			if (m_gcState != value)
				Device.AuditMessage(AuditLevel.Information, "GC state changed: " + GetGCStatusString(value));
			m_gcState = value;
			OnGCStateSet(m_gcState);
		}
	}

	/// <summary>
	/// Set from Main_AcqFlags and cleared to 0 by ClearProperties; nothing in this class reads it.
	/// </summary>
	public GCFlags CurrentGCFlags { get; private set; }

	/// <summary>
	/// Compared with each blob key in ReadMethod to find the serialized method in the run context.
	/// </summary>
	private string MethodKey { get { return "Brimerel.TraceII.Method"; } }
	#endregion

	#region Properties
	/// <summary>
	/// Assigning CurrentGCState here goes through its setter, so the change is audited and
	/// OnGCStateSet runs. That may clear m_running and DelayTermination. Text properties reset to
	/// empty strings and numeric ones to null.
	/// </summary>
	public override void ClearProperties()
	{
		CurrentGCState = GCState.Special;
		CurrentGCFlags = 0;
		Ready = null;
		General_Alarm = "";
		General_AlarmCode = null;
		General_TotalRuns = null;
		General_ManufactureDate = "";
		General_ACVoltage = null;
		General_ACVoltageDesign = null;
		General_AtmosphericPressure = null;
		General_ElectronicsTemperature = null;
		Run_Status = "";
		Run_WaitingFor = "";
		Run_ElapsedTime = null;
		Run_RemainingTime = null;
		FirmwareVersion_Main = "";
		FirmwareVersion_HMI = "";
		FirmwareVersion_Oven = "";
		SerialNumber_Main = "";
		SerialNumber_HMI = "";
		SerialNumber_Electronics = "";
		Network_MACAddress = "";
		Network_IPAddress = "";
		Network_SubnetMask = "";
		Network_IPAddressGateway = "";
		Network_TCPPortDataSystem = null;
		Network_TCPPortTelnet = null;
		Network_TCPPortBootloader = null;
		Oven_Temperature = null;
		Oven_TemperatureCtrl = null;
		Oven_TemperatureSet = null;
		Oven_DoorOpenClosed = null;
		Oven_PowerLevel = null;
		Oven_ExhaustDoors = null;
	}

	/// <summary>
	/// Params without a value are skipped, so a failed read leaves the last published value in
	/// place. The type checks form one else-if chain, and the first matching type decides the
	/// branch.
	/// </summary>
	public override void UpdateProperties(IList<Param> list)
	{
		foreach (var param in list)
		{
			if (!param.HasValue)
				continue;

			// Both oven temperature params are read through their TemperatureParam base and
			// published in Celsius.
			if (param is Oven_TemperatureAct)
				Oven_Temperature = ((TemperatureParam)(Oven_TemperatureAct)param).Value.Celsius;

			else if (param is Oven_TemperatureOn)
				Oven_TemperatureCtrl = ((Oven_TemperatureOn)param).Value;

			else if (param is Oven_TemperatureSet)
				Oven_TemperatureSet = ((TemperatureParam)(Oven_TemperatureSet)param).Value.Celsius;

			else if (param is Main_DigIOStatus)
			{
				var ios = (Main_DigIOStatus)param;
				Oven_DoorOpenClosed = ios.OvenDoorOpen;
				// Convert.ToInt32 rounds to the nearest integer with ties to even, so 229.6 V
				// becomes 230 and 230.5 V also becomes 230.
				General_ACVoltageDesign = Convert.ToInt32(ios.DesignACVoltage.Volts);
			}

			else if (param is Oven_PowerLevelActual)
				Oven_PowerLevel = ((Oven_PowerLevelActual)param).Value * 100;

			else if (param is Oven_FlapPosition)
				Oven_ExhaustDoors = ((Oven_FlapPosition)param).Value * 100;

			else if (param is Main_GCState)
			{
				// The state is stored before the status text and Ready are derived. Ready compares
				// the unmasked value, so a Ready state with the Special bit set publishes 0.
				CurrentGCState = ((Main_GCState)param).Value;
				Run_Status = GetGCStatusString(CurrentGCState);
				Ready = (CurrentGCState == GCState.Ready) ? 1 : 0;
			}

			else if (param is Main_AcqFlags)
				CurrentGCFlags = ((Main_AcqFlags)param).Value;

			else if (param is Main_StatusBytes)
				Run_WaitingFor = GetWaitingForString(((Main_StatusBytes)param).Value);

			else if (param is Main_ElapsedTime)
				Run_ElapsedTime = ((Main_ElapsedTime)param).Value.TotalMinutes;

			else if (param is Main_RemainingTime)
				Run_RemainingTime = ((Main_RemainingTime)param).Value.TotalMinutes;

			else if (param is Main_TotalRuns)
				General_TotalRuns = ((Main_TotalRuns)param).Value;

			else if (param is Main_AlarmCode)
			{
				// Message and code are always stored, including for None. An audit is written only
				// for a non-None code that differs from the published one. It is Severe while
				// acquiring and Failure otherwise, so code 12 arriving twice is audited once.
				// After ClearProperties the stored code is null, so any non-None code is audited
				// again.
				var code = ((Main_AlarmCode)param).Value;
				var message = code.ToStringMsg();
				if (code != AlarmCode.None)
				{
					if ((int)code != General_AlarmCode)
					{
						var auditLevel = Driver.IsAcquiring ? AuditLevel.Severe : AuditLevel.Failure;
						Device.AuditMessage(auditLevel, message);
					}
				}
				General_Alarm = message;
				General_AlarmCode = (int)code;
			}
			else if (param is Config_ManufactureDate)
			{
				var md = ((Config_ManufactureDate)param).Value;
				// Dates before the year 2000 publish an empty string; later dates use the current
				// culture's short date format.
				General_ManufactureDate = (md.Year >= 2000) ? md.ToShortDateString() : "";
			}
			else if (param is Main_ACMainVoltage)
				General_ACVoltage = ((Main_ACMainVoltage)param).Value.Volts;

			else if (param is Main_AmbientPressure)
				General_AtmosphericPressure = Driver.ToUserPressure((Main_AmbientPressure)param);

			else if (param is Main_ElectronicsTemperature)
				General_ElectronicsTemperature = ((Main_ElectronicsTemperature)param).Value.Celsius;

			else if (param is Main_FirmwareVersion)
				FirmwareVersion_Main = ((Main_FirmwareVersion)param).Value;

			else if (param is Main_HMIFirmwareVersion)
				FirmwareVersion_HMI = ((Main_HMIFirmwareVersion)param).Value;

			else if (param is Oven_FirmwareVersion)
				FirmwareVersion_Oven = ((Oven_FirmwareVersion)param).Value;

			else if (param is Config_MainUnitSerialNumber)
				SerialNumber_Main = ((Config_MainUnitSerialNumber)param).Value;

			else if (param is Config_HMISerialNumber)
				SerialNumber_HMI = ((Config_HMISerialNumber)param).Value;

			else if (param is Config_ElectronicsSerialNumber)
				SerialNumber_Electronics = ((Config_ElectronicsSerialNumber)param).Value;

			else if (param is Main_MACAddress)
			{
				byte[] mac = ((Main_MACAddress)param).Value;
				// Needs at least six bytes. Each byte becomes two uppercase hex digits joined by
				// colons, so 0, 26, 43, 60, 77, 94 gives "00:1A:2B:3C:4D:5E", 17 characters to
				// match the property's length.
				Network_MACAddress = string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
					mac[0], mac[1], mac[2], mac[3], mac[4], mac[5]);
			}

			else if (param is Main_IPAddress)
			{
				byte[] ip = ((Main_IPAddress)param).Value;
				Network_IPAddress = string.Format("{0}.{1}.{2}.{3}", ip[0], ip[1], ip[2], ip[3]);
			}

			else if (param is Main_SubnetMask)
			{
				byte[] mask = ((Main_SubnetMask)param).Value;
				Network_SubnetMask = string.Format("{0}.{1}.{2}.{3}", mask[0], mask[1], mask[2], mask[3]);
			}

			else if (param is Main_GatewayAddress)
			{
				byte[] gw = ((Main_GatewayAddress)param).Value;
				Network_IPAddressGateway = string.Format("{0}.{1}.{2}.{3}", gw[0], gw[1], gw[2], gw[3]);
			}

			else if (param is Main_DataSystemPort)
				Network_TCPPortDataSystem = ((Main_DataSystemPort)param).Value;

			else if (param is Main_TelnetPort)
				Network_TCPPortTelnet = ((Main_TelnetPort)param).Value;

			else if (param is Main_BootloaderPort)
				Network_TCPPortBootloader = ((Main_BootloaderPort)param).Value;
		}
	}
	#endregion

	#region Device Events
	/// <summary>
	/// Reacts to run-control broadcasts; a null argument or an unlisted broadcast does nothing.
	/// </summary>
	private void OnBroadcast(BroadcastEventArgs args)
	{
		if (args == null)
			return;

		switch (args.Broadcast)
		{
			case Broadcast.Acquire:
				Driver.GC.StartRun();
				Device.AuditMessage(AuditLevel.Information, Resources.AuditMessage_StartRun);
				break;

			case Broadcast.MoveToRun:
				// Keeps the device from terminating until OnGCStateSet sees the run end, with a
				// 600 timeout as a fallback. Clearing both flags stops state left from an earlier
				// run from sending PrepRun or ending this one early.
				Device.DelayTermination = true;
				Device.TerminationTimeout = 600;
				// Device is waiting for ready (PrepRun pulse is sent after equilibration time)
				m_needPrepRun = false;
				m_running = false;
				if (Driver.Configuration.LockGCInputDuringRun)
				    Driver.GC.SetKeypadLock(true);
				Driver.GC.ResetDataPointers(); // Reset method script and timed event pointers
				break;

			// Halt clears the flags and unlocks the keypad but leaves DelayTermination as it was.
			case Broadcast.Halt:
				m_needPrepRun = false;
				m_running = false;
				if (Driver.Configuration.LockGCInputDuringRun)
				    Driver.GC.SetKeypadLock(false);
				break;

			case Broadcast.RunFastStop:
			case Broadcast.RunStop:
			case Broadcast.HaltNoTerm:
				Device.DelayTermination = false;
				m_needPrepRun = false;
				m_running = false;
				// The result of this key press is not checked. The forced Initial state goes
				// through the setter, and OnGCStateSet takes no action for Initial.
				Driver.GC.SendKeyPress(KeyPress.PostRunStop);
				CurrentGCState = GCState.Initial;
				if (Driver.Configuration.LockGCInputDuringRun)
				    Driver.GC.SetKeypadLock(false);
				break;
		}
	}

	/// <summary>
	/// Subscribed in the constructor but has no body, so the preflight begin event has no effect
	/// here.
	/// </summary>
	private void OnPreflightBegin(PreflightEventArgs args)
	{
	}

	private void OnPreflightEnd(PreflightEventArgs args)
	{
		if (args == null || args.RunContext == null)
			return;
		var context = args.RunContext;
		// Continues for any semantic check, or for a sample pre-execution check, an emergency or a
		// power failure. A plain pre-execution check of a non-sample returns here without
		// validation.
		if (!context.IsSemanticCheck && !((context.IsSample && context.IsPreExecCheck) || context.IsEmergency || context.IsPowerFailure))
			return;

		var method = ReadMethod(context);
		if (method == null)
		{
			Device.AuditMessage(AuditLevel.FunctionNotAllowed, Resources.Error_ReadMethod);
			return;
		}

		// A lost connection during a pre-execution check is audited as Severe, but the
		// configuration and validation checks still run.
		if (context.IsPreExecCheck && !Driver.GC.IsConnected)
			Device.AuditMessage(AuditLevel.Severe, Resources.Error_ConnectionLost);

		// Check against config
		ConfigMismatch errors;
		// A configuration mismatch ends the check before Validate, so one failing method produces
		// one Severe audit, not two. The mismatch details are not used.
		if (!method.MatchesConfig(Driver.Configuration, out errors))
		{
			Device.AuditMessage(AuditLevel.Severe, Resources.Error_ConfigMismatch);
			return;
		}

		var validate = method.Validate();
		if (validate != ValidateError.None)
			Device.AuditMessage(AuditLevel.Severe, HermesMethod.GetValidateMessage(validate));
	}

	private void OnTransferPreflightToRun(PreflightEventArgs args)
	{
		if (args == null || args.RunContext == null)
			return;

		var context = args.RunContext;
		// The same cases as OnPreflightEnd minus semantic checks: only sample pre-execution
		// checks, emergencies and power failures send a method to the GC.
		if (!(context.IsSample && context.IsPreExecCheck) && !(context.IsEmergency) && !(context.IsPowerFailure))
			return;

		var method = ReadMethod(context);
		if (method == null)
		{
			Device.AuditMessage(AuditLevel.FunctionNotAllowed, Resources.Error_ReadMethod);
			return;
		}

		// If the method send fails, the sample is aborted and nothing else is configured. On
		// success the method text is written to the audit trail.
		if (!Driver.GC.SendMethod(method))
		{
			Device.AbortSample(Resources.Error_SendMethod);
			return;
		}
		AuditMessageMethod(method);

		// Emergency and power-failure runs stop after the method is sent: no data channels, sample
		// rates, Initial state or PrepRun.
		if (context.IsEmergency || context.IsPowerFailure)
			return;

		// Determine which Inj+Det combinations are active
		var config = Driver.Configuration;
		// A channel is active only if a detector is configured at that position and the method
		// acquires data there. For example, a front detector with acquisition on and an empty back
		// position gives InletDetector1 and None.
		var detA = config.Detector[Front].DetectorType != DetectorType.None && method.GetAcquireData(Location.Front) ? DataChannelDefinition.InletDetector1 : DataChannelDefinition.None;
		var detB = config.Detector[Back].DetectorType != DetectorType.None && method.GetAcquireData(Location.Back) ? DataChannelDefinition.InletDetector2 : DataChannelDefinition.None;
		var detAux2 = config.Detector[AuxRight].DetectorType != DetectorType.None && method.GetAcquireData(Location.AuxRight) ? DataChannelDefinition.AuxDetectorR : DataChannelDefinition.None;
		var detAux3 = config.Detector[AuxLeft].DetectorType != DetectorType.None && method.GetAcquireData(Location.AuxLeft) ? DataChannelDefinition.AuxDetectorL : DataChannelDefinition.None;

		// Connect the channels
		if (!Driver.GC.SetDataChannelDefinitions(detA, detB, detAux2, detAux3))
		{
			Device.AbortSample(Resources.Error_SendMethod);
			return;
		}
		// Inactive channels get rate 0, so the rates stay in step with the channel definitions
		// sent just before.
		var rateA = detA != DataChannelDefinition.None ? config.Detector[Front].SampleRate : 0;
		var rateB = detB != DataChannelDefinition.None ? config.Detector[Back].SampleRate : 0;
		var rateAux2 = detAux2 != DataChannelDefinition.None ? config.Detector[AuxRight].SampleRate : 0;
		var rateAux3 = detAux3 != DataChannelDefinition.None ? config.Detector[AuxLeft].SampleRate : 0;
		if (!Driver.GC.SetSampleRates(rateA, rateB, rateAux2, rateAux3))
		{
			Device.AbortSample(Resources.Error_SendMethod);
			return;
		}

		// At this point the GC state is assumed to be 'initial'
		// The clients should already be waiting for a GC:Initial property state
		CurrentGCState = GCState.Initial;

		// PrepRun command is sent after transfer to run
		if (context.IsSample)
		{
			// Blocks the handler's thread for 2.5 seconds before arming PrepRun, so a Standby
			// reported during that wait does not send it. Non-sample runs never arm it.
			Thread.Sleep(2500);
			m_needPrepRun = true;
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Returns the first blob whose key equals MethodKey, deserialized. Returns null when the
	/// context or its blob data is null or no key matches, and callers treat null as a failure.
	/// </summary>
	private HermesMethod ReadMethod(IRunContext context)
	{
		if (context == null || context.BlobData == null)
			return null;

		var key = MethodKey;
		foreach (BlobFE blob in context.BlobData)
		{
			if (blob.Key() == key)
				return InstrumentSettings<HermesMethod>.Deserialize(blob.Data());
		}
		return null;
	}

	private void AuditMessageMethod(HermesMethod method)
	{
		// Build the method string
		var list = new List<string>();
		list.Add(Resources.AuditMessage_Method);
		// This is a static setting on HermesMethod, so it stays false for any later code that
		// builds method text.
		HermesMethod.AlignMethodTextValues = false;
		method.AppendMethodText(list);
		// Audit the message
		foreach (string message in list)
		{
			if (!string.IsNullOrEmpty(message)) // Skip empty lines
				Device.AuditMessage(AuditLevel.Information, message);
		}
	}

	void OnGCStateSet(GCState state)
	{
		// Clear all the flags on the state, special flags, like abort, are not relevant
		state &= (GCState)0x7F;
		switch (state)
		{
			case GCState.Standby:
				// If there was an abort after ready, PrepRun will not be sent
				if (m_needPrepRun)
				{
					// Sent at most once per arming, since the flag is cleared below whether the
					// key press succeeds or not. A failed send aborts the sample. Setting
					// m_running means the next Standby or Cool is taken as the end of this run.
					if (!Driver.GC.SendKeyPress(KeyPress.PrepRun))
						Device.AbortSample(Resources.Error_SendMethod);
					else
						Device.AuditMessage(AuditLevel.Information, Resources.AuditMessage_PrepRunSent);
					m_needPrepRun = false;
					m_running = true;
					break;
				}

				// The GC can go back to standby after PostRun (from Run or while it's cooling),
				// to wait for further PostRun commands.
				// After this, it's ok to terminate, irregardless of sample class, because
				// the GC is physically ready for another run.
				// This condition only applies to monitor the last run in a sequence.
				if (m_running)
				{
					if (Device.DelayTermination)
						Device.DelayTermination = false;
					m_running = false;
				}
				break;

			case GCState.Ready:
			case GCState.Run:
			case GCState.PostRun:
				// Reaching Ready, Run or PostRun while PrepRun is still armed means the GC moved
				// on without it, so the miss is audited and the flag dropped. The run then counts
				// as in progress.
				if (m_needPrepRun)
					Device.AuditMessage(AuditLevel.FunctionNotAllowed, Resources.Error_PrepRunNotSent);
				m_needPrepRun = false;
				m_running = true;
				break;

			case GCState.Cool:
				// The missed-PrepRun audit here is at Service level, lower than in the Ready, Run
				// and PostRun case.
				if (m_needPrepRun)
					Device.AuditMessage(AuditLevel.Service, Resources.Error_PrepRunNotSent);

				// This can happen if:
				// - The GC goes to 'cool' after an injection fail during 'ready'
				// - The GC goes to 'cool' after abort/postrunstop during 'run'
				// This condition applies to monitor any intermediate run in a sequence
				if (m_running)
				{
					if (Device.DelayTermination)
						Device.DelayTermination = false;
					m_running = false;
				}
				break;

			// Initial and PrepRun leave both flags untouched, so an armed PrepRun survives until
			// Standby arrives.
			case GCState.Initial:
			case GCState.PrepRun:
				break;

			// Any other state, such as maintenance or leak test, ends monitoring of a running
			// sample and releases termination.
			default:
				if (m_running)
				{
					if (Device.DelayTermination)
						Device.DelayTermination = false;
					m_running = false;
				}
				break;
		}
	}

	/// <summary>
	/// Text comes from the state with the top flag bit masked off, and an unlisted state gives an
	/// empty name. When the Special bit is set, the name is placed in the error format and every
	/// space in the result becomes an underscore.
	/// </summary>
	private string GetGCStatusString(GCState state)
	{
		string str;
		switch (state & (GCState)0x7F)
		{
			case GCState.Startup: str = Resources.GCState_Startup; break;
			case GCState.Initial: str = Resources.GCState_Initial; break;
			case GCState.Standby: str = Resources.GCState_Standby; break;
			case GCState.PrepRun: str = Resources.GCState_PrepRun; break;
			case GCState.Ready: str = Resources.GCState_Ready; break;
			case GCState.Run: str = Resources.GCState_Run; break;
			case GCState.PostRun: str = Resources.GCState_PostRun; break;
			case GCState.Cool: str = Resources.GCState_Cool; break;
			case GCState.CoolForMaintenance: str = Resources.GCState_CoolingForMaintenance; break;
			case GCState.ReadyForMaintenance: str = Resources.GCState_ReadyForMaintenance; break;
			case GCState.LeakTest: str = Resources.GCState_LeakCheckPressureOn; break;
			case GCState.LeakTestWait: str = Resources.GCState_LeakCheckWaiting; break;
			case GCState.ColumnEval255: str = Resources.GCState_ColumnEvalRunning; break;
			default: str = ""; break;
		}
		// Special state indicated by upper bit set on GCState
		if ((state & GCState.Special) != 0)
			str = string.Format(Resources.GCState_Error, str).Replace(' ', '_');

		return str;
	}

	/// <summary>
	/// Names one bit of the main status bytes: Index picks the byte and Bit the bit within it,
	/// counted from the least significant bit. Message is the text shown while that bit is clear.
	/// </summary>
	struct WaitCondition
	{
		public int Index, Bit;
		public string Message;
		public WaitCondition(int index, int bit, string message)
		{
			Index = index;
			Bit = bit;
			Message = message;
		}
	}

	/// <summary>
	/// Order matters: GetWaitingForString returns the first entry whose bit is clear, so the oven
	/// door is reported before oven temperature and the byte 0 conditions come last. Indexes reach
	/// 9, so the status array needs at least ten bytes.
	/// </summary>
	static readonly WaitCondition[] WaitConditions = new WaitCondition[] 
	{
		new WaitCondition(1, 1, Resources.Wait_OvenDoor),
		new WaitCondition(1, 0, Resources.Wait_OvenTemperature),
		new WaitCondition(2, 0, Resources.Wait_FrontInletTemperature),
		new WaitCondition(2, 1, Resources.Wait_FrontInletPressure),
		new WaitCondition(2, 2, Resources.Wait_FrontInletSplitFlow),
		new WaitCondition(3, 0, Resources.Wait_BackInletTemperature),
		new WaitCondition(3, 1, Resources.Wait_BackInletPressure),
		new WaitCondition(3, 2, Resources.Wait_BackInletSplitFlow),
		new WaitCondition(4, 0, Resources.Wait_FrontDetectorTemperature),
		new WaitCondition(4, 1, Resources.Wait_FrontDetectorGas1),
		new WaitCondition(4, 2, Resources.Wait_FrontDetectorGas2),
		new WaitCondition(4, 3, Resources.Wait_FrontDetectorGas3),
		new WaitCondition(4, 4, Resources.Wait_FrontDetectorReady),
		new WaitCondition(5, 0, Resources.Wait_BackDetectorTemperature),
		new WaitCondition(5, 1, Resources.Wait_BackDetectorGas1),
		new WaitCondition(5, 2, Resources.Wait_BackDetectorGas2),
		new WaitCondition(5, 3, Resources.Wait_BackDetectorGas3),
		new WaitCondition(5, 4, Resources.Wait_BackDetectorReady),
		new WaitCondition(6, 0, Resources.Wait_AuxTemperature1),
		new WaitCondition(6, 1, Resources.Wait_AuxTemperature2),
		new WaitCondition(8, 0, Resources.Wait_AuxPressure1),
		new WaitCondition(8, 1, Resources.Wait_AuxPressure2),
		new WaitCondition(8, 2, Resources.Wait_AuxPressure3),
		new WaitCondition(9, 0, Resources.Wait_AuxPressure4),
		new WaitCondition(9, 1, Resources.Wait_AuxPressure5),
		new WaitCondition(9, 2, Resources.Wait_AuxPressure6),
		new WaitCondition(0, 5, Resources.Wait_InhibitReady),
		new WaitCondition(0, 7, Resources.Wait_EquilibrationTime),
		new WaitCondition(0, 6, Resources.Wait_PrepRunEvents),
		new WaitCondition(0, 4, Resources.Wait_ReadyDelay)
	};

	/// <summary>
	/// In Standby the bits are not examined and the PrepRun wait is reported. This compares the raw
	/// state, so Standby with the Special bit set falls through to the bit checks.
	/// </summary>
	private string GetWaitingForString(byte[] mainStatus)
	{
		// Make sure it's not awaiting PrepRun here because checks will say 'ready'
		if (CurrentGCState == GCState.Standby)
			return Resources.Wait_PrepRun;

		foreach (var cond in WaitConditions)
		{
			// A clear bit means the condition is still pending. For example, byte 1 equal to 0x01
			// has bit 1 clear, so the oven door message is returned before bit 0 is looked at.
			if ((mainStatus[cond.Index] & (1 << cond.Bit)) == 0)
				return cond.Message;
		}

		// Every listed bit is set, so nothing is reported as pending.
		return "";
	}
	#endregion
}
}
