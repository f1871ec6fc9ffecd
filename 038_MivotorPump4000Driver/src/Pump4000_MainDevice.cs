/*
 * Builds and runs the main device of a pump driver on the Torrerix DDK. Create registers the main
 * DDK device with its standard properties and commands, then builds the sub-modules (flow
 * handlers, consumption, oven, service, wellness, valves, leak sensors, channels, relays, inputs
 * and diagnostics) and enqueues them into one module queue; simple parameters go into a separate
 * parameter queue. Connect, Disconnect and OnRevoked walk those queues in enqueue order, and
 * Connect and Disconnect also open and close the outgoing send queue. DistributeDeviceResponse and
 * DistributeDataPackage route incoming packages to channels, flow handlers, parameters and
 * modules. Outgoing requests go through TaskSend into a locked FIFO, which ProcessSendQueue drains
 * to the communication object while no firmware download is running.
 */
namespace Mivotor.Pump4000Driver
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using System.Resources;
	using Mivotor.Torrerix.DDK;
	using Mivotor.Torrerix.Symbols;
	using Mivotor.Torrerix.Symbols.Extensions;
	using Mivotor.Pump4000Communication;
	using Mivotor.Pump4000Utils;
	using Mivotor.Pump4000Driver.Properties;
	using CmHelpers;


/// <summary>
/// Construct the class, then call Create once before Connect. Create builds the collections that
/// Connect, Disconnect and the distributors iterate, and it creates m_prop_ready, which Connect
/// updates first.
/// </summary>
internal class Pump4000_MainDevice
{
	public Pump4000_MainDevice(Pump4000_Driver driver)
	{
		this.m_Driver = driver;
        // Holds two bytes, one per flow unit slot, and both start at zero. CreateRelayItems sets
        // or clears bit 0 of each byte and CreateInputItems sets or clears bit 1.
        this.m_ioConfigurationFlags = new byte[2];
	}

	public void Create(IDDK ddk, string deviceName)
	{
        // This queue must exist before any Create* helper runs, because CreateControlItems,
        // CreateDisplayItems and CreateInfoItems enqueue parameters into it.
        m_ParameterQueue = new Queue<IPump4000_Parameter>();        

		this.m_DDK = ddk;

		// The key is built from the configured driver type, so each type can have its own access
		// text. If that resource is missing or empty, the generic HID_Device_PumpModule_Device
		// text is used instead.
		string resourceString = "HID_Device_PumpModule_" + this.m_Driver.Cfg.PumpDriverType.ToString();
		// if we can find a specialized access string for the current driver type,
		// then use it
		string strAccess = string.Empty;
        // Looks the key up by name in this assembly's resources. ResourceManager.GetString returns
        // null for an unknown key, and that null falls through to the default below.
        ResourceManager resourceManager = new ResourceManager("Mivotor.Pump4000Driver.Properties.Resources", typeof(Pump4000_MainDevice).Assembly);
        if (resourceManager != null)
        {
            strAccess = resourceManager.GetString(resourceString);
        }
        if (string.IsNullOrEmpty(strAccess))
		{
			strAccess = Resources.HID_Device_PumpModule_Device;
		}


		// The main DDK device is created with the access text chosen above. All later properties,
		// commands and sub-modules attach to this device or to devices the sub-modules create.
		this.m_DDKMainDevice = this.DDK.CreateDevice(deviceName, strAccess);

        // set the device attribute flag
        (this.m_DDKMainDevice as IAttributeDefinition).AddSmall((short)772, '\0');

		// These handlers run later, when the DDK raises the events. By then the Create* calls
		// below have filled m_FlowHandlerModule, m_eluentConsumption, m_wasteConsumption and
		// m_prop_Standby, which the handlers read.
		this.m_DDKMainDevice.OnBroadcast += this.OnBroadcast;

        m_DDKMainDevice.OnBatchPreflightBegin += new BatchPreflightEventHandler(OnBatchPreflightBegin);
		this.m_DDKMainDevice.OnBatchPreflightEnd += this.OnBatchPreflightEnd;
		this.m_DDKMainDevice.OnPreflightBegin += this.OnPreflightBegin;
		this.m_DDKMainDevice.OnPreflightEnd += this.OnPreflightEnd;

		ITypeString s;

		// StandardDevice.ModelNo
		s = this.DDK.CreateString(11);
		// The standard ModelNumber property holds a string of at most 11 characters.
		this.m_prop_modelNo = this.DDKMainDevice.CreateStandardProperty(StandardPropertyID.ModelNumber, s);
		// Reads the model text from the MainDevice/Subtype configuration entry, with "HPG-3400RS"
		// as the default.
		string subType = this.m_Driver.Cfg.DeviceParameter("MainDevice", "Subtype", "HPG-3400RS");
		this.m_prop_modelNo.Update(subType);


		// Torrerix.Device.HPG4000RSDriver.Main.ModelVariant
		ITypeInt t = this.DDK.CreateInt(
			0,		// minimum 0
			5);		// maximum value
		// Adds every PumpModelVariantEnums member as a named value on the integer type, whose
		// range here is 0 to 5.
		AddEnumerationsToSymbolType(t, typeof(PumpModelVariantEnums));

		this.m_prop_modelVariant = this.DDKMainDevice.CreateProperty(
			"ModelVariant", Resources.HID_ModelVariant, t);

		this.m_prop_modelVariant.Update((int)this.m_Driver.PumpType);

		// Only non-nano pumps get a HeadType property, so m_prop_HeadType stays null on nano
		// pumps.
		if (!m_Driver.IsNanoPump)
		{
			// add HeadType info
			t = this.DDK.CreateInt(0,										// minimum 0
			(int)Enum.GetValues(typeof(PumpHeadTypeEnums)).Length - 1); // maximum value
			AddEnumerationsToSymbolType(t, typeof(PumpHeadTypeEnums));

			this.m_prop_HeadType = this.DDKMainDevice.CreateProperty(_SYM_PROP_HEAD_TYPE,
				Resources.HID_HeadType, t);
			this.m_prop_HeadType.AuditLevel = (AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule);
			this.m_prop_HeadType.Update((int)m_Driver.HeadType);
		}

		// The order in which modules are enqueued is the order in which Connect, Disconnect,
		// OnRevoked and DistributeDeviceResponse visit them.
		this.m_ModuleQueue = new Queue<IPump4000_Module>();

		// The order of these calls matters. Flow handlers must exist before the service, wellness,
		// channel and diagnostic items that attach to their DDK devices.
		this.CreateControlItems();
		this.CreateFlowHandlerItems();

		// The oven must come before CreateServiceLevelItems, because that method creates the oven
		// service module only when m_ovenDevice is set.
		this.CreateOvenItems();

		this.CreateDisplayItems();
		this.CreateInfoItems();
		// Service items come before predictive items, because CreateServiceLevelItems fills
		// m_serviceModuleFlowDevice, whose events CreatePredictivePerformanceItems subscribes to.
		this.CreateServiceLevelItems();
		// Channel items read the flow handlers and the oven device, so this call must follow both.
		this.CreateChannelItems();
		this.CreatePredictivePerformanceItems();
        // Valves and leak sensors read m_wellnessOvenDevice and m_ServiceModuleOvenDevice, so they
        // must follow the service and predictive calls.
        this.CreateValveItems();
        this.CreateLeakSensorItems();
		this.CreateDiagnosticItems();

		// Relays and inputs write different bits of the same two configuration bytes, bit 0 and
		// bit 1 respectively.
		this.CreateRelayItems();
        this.CreateInputItems();
    }

	public void Connect()
	{
		// The device reports NotReady while the modules connect and Ready once all of them have
		// been told to connect.
		this.m_prop_ready.Update((int)ReadyPropertyValues.NotReady);

        // The send queue is created before the modules connect, so requests they queue through
        // TaskSend while connecting are kept. Any TaskSend calls made before this point were
        // dropped.
        this.m_SendQueue = new Queue();

		foreach (IPump4000_Module module in this.m_ModuleQueue)
		{
			if (module != null)
			{
				module.Connect();
			}
		}

		// Enabled debug channels are packed from index 0, so the first null slot marks the end of
		// the list.
		foreach (Pump4000_ChannelDebug channel in this.m_debugChl)
		{
			if (channel == null)
				break;

			channel.Connect();
		}

		// When no degasser is configured, a "Degasser" request with value 0 is queued. When one is
		// configured, the degasser module exists and was connected above.
		if (m_Driver.Cfg.DegasserType == Pump4000_DegasserTypes.Undefined)
			TaskSend("Degasser", 0);

		this.m_prop_ready.Update((int)ReadyPropertyValues.Ready);
		// Clears any flow calibration flag left over from an earlier session.
		this.m_bFlowCalibrationPending = false;
	}

	public void Disconnect()
	{
		// wait until the send queue is worked off (or the device gets disconnected)
		if (m_SendQueue != null)
		{
			// Waits at most 300 × 10 ms = 3 s for ProcessSendQueue to empty the queue. Anything
			// still queued after that is dropped when the field is set to null, and later TaskSend
			// calls do nothing until the next Connect.
			for (int i = 0; (m_SendQueue.Count > 0) && (i < 300); i++)
			{
				System.Threading.Thread.Sleep(10);
			}
			this.m_SendQueue = null;
		}

		// Debug channels are disconnected before modules, which is the reverse of the order
		// Connect uses.
		foreach (Pump4000_ChannelDebug channel in this.m_debugChl)
		{
			if (channel == null)
				break;

			channel.Disconnect();
		}

		foreach (IPump4000_Module module in this.m_ModuleQueue)
		{
			if (module != null)
			{
				module.Disconnect();
			}
		}

		this.m_prop_ready.Update((int)ReadyPropertyValues.NotReady);
		this.m_bFlowCalibrationPending = false;
	}

	/// <summary>
	/// Passes the revoked port on to every queued module.
	/// </summary>
	public void OnRevoked(IPort_User port)
	{
		foreach (IPump4000_Module module in this.m_ModuleQueue)
		{
			if (module != null)
			{
				module.OnRevoked(port);
			}
		}
	}

	/// <summary>
	/// Besides the rear seal and the optional degasser, this method creates m_prop_ready, which
	/// Connect and Disconnect update, and m_prop_Alarm, which PreflightCheckAlarm and the AlarmOff
	/// callback use.
	/// </summary>
	internal void CreateControlItems()
	{
		// The rear seal module is created for every pump type.
		this.m_backSealModule = new Pump4000_ModuleRearSeal("RearSeal");

		if (this.m_backSealModule != null)
		{
			this.m_backSealModule.Init(this.m_Driver, this.DDKMainDevice);
			this.m_ModuleQueue.Enqueue(this.m_backSealModule);
		}

		// The degasser module exists only when a degasser type is configured. This matches the
		// test in Connect.
		if (this.m_Driver.Cfg.DegasserType != Pump4000_DegasserTypes.Undefined)
		{
			this.m_degasserModule = new Pump4000_ModuleDegasser(this, "Degasser");
			if (this.m_degasserModule != null)
			{
				this.m_degasserModule.Init(this.m_Driver, this.DDKMainDevice);
				this.m_ModuleQueue.Enqueue(this.m_degasserModule);
			}
		}

		// Defines the Ready values: 0 means NotReady and 1 means Ready.
		ITypeInt TypeReady = DDK.CreateInt(0, 1);
        TypeReady.AddNamedValue("NotReady", 0);
        TypeReady.AddNamedValue("Ready", 1);
		this.m_prop_ready = DDKMainDevice.CreateStandardProperty(StandardPropertyID.Ready, TypeReady);

        ////
		// Main.Control.Alarm

		this.m_prop_Alarm = new Pump4000_ParameterInt(
			this.m_Driver.DDK, this.DDKMainDevice,
			_SYM_ALARM, Resources.HID_Alarm,
			0, 1, typeof(BoolEnums));

		if (this.m_prop_Alarm != null)
		{
			this.m_prop_Alarm.InitSymbol(this.m_Driver, _SYM_ALARM, (AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), true);
			// Being in the parameter queue lets DistributeDeviceResponse update the Alarm value
			// from device replies.
			this.m_ParameterQueue.Enqueue(this.m_prop_Alarm);
		}

		////
		// Main.Control.AlarmOff
		this.m_cmd_AlarmOff = this.m_DDKMainDevice.CreateCommand(_SYM_ALARM_OFF, Resources.HID_AlarmOff);
		if (this.m_cmd_AlarmOff != null)
		{
			this.m_cmd_AlarmOff.AuditLevel = (AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule);
			this.m_cmd_AlarmOff.OnCommand += new CommandEventHandler(OnAlarmOffCommand);
		}

		////
		// Main.Control.ClearDisplayError
		this.m_cmd_ClearDisplayError = this.m_DDKMainDevice.CreateCommand(_SYM_CLEAR_DISPLAY_ERROR, Resources.HID_ClearDisplayError);
		if (this.m_cmd_ClearDisplayError != null)
		{
			this.m_cmd_ClearDisplayError.AuditLevel = (AuditLevel)((int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule);
			this.m_cmd_ClearDisplayError.OnCommand += new CommandEventHandler(OnClearDisplayErrorCommand);
		}

		////
		// Main.Control.Standby

		this.m_prop_Standby = new Pump4000_ParameterInt(
			this.m_Driver.DDK, this.DDKMainDevice,
			_SYM_STANDBY, Resources.HID_Standby, 0, 1, typeof(StandbyStatus));

		if (this.m_prop_Standby != null)
		{
			this.m_prop_Standby.InitSymbol(this.m_Driver, _SYM_STANDBY, (AuditLevel)((int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), false);
			// Standby goes into the parameter queue so device replies update it.
			// OnBatchPreflightEnd later reads its value.
			this.m_ParameterQueue.Enqueue(this.m_prop_Standby);

			// Every preflight set of Standby is checked by OnPreflightSetStandbyProperty, which
			// accepts only Yes and OFF.
			this.m_prop_Standby.Property.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetStandbyProperty);
		}

		////
		// Main.Control.SetFactoryDefaults
		this.m_cmd_SetFactoryDefaults = this.m_DDKMainDevice.CreateCommand(_SYM_SET_FACTORY_DEFAULTS, Resources.HID_SetFactoryDefaults);
		if (this.m_cmd_SetFactoryDefaults != null)
		{
			this.m_cmd_SetFactoryDefaults.AuditLevel = (AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule);
			this.m_cmd_SetFactoryDefaults.OnCommand += new CommandEventHandler(OnSetFactoryDefaults);
		}
	}

	/// <summary>
	/// Creates the service modules for the main device, for each flow unit, for the nano oven and
	/// for each pump block. CreatePredictivePerformanceItems and the Service* accessors use the
	/// arrays this method fills.
	/// </summary>
	internal void CreateServiceLevelItems()
	{
		////
		// Generates Main.Columns.Col1, etc
		this.m_serviceModuleMainDevice = new Pump4000_ModuleServiceMainDevice();
		if (this.m_serviceModuleMainDevice != null)
		{
			this.m_serviceModuleMainDevice.Init(this.m_Driver, this.DDKMainDevice);
			this.m_ModuleQueue.Enqueue(this.m_serviceModuleMainDevice);
		}

		// The arrays are sized from the driver's flow unit and pump block counts, but
		// m_FlowHandlerModule always has two slots, so the flow unit count indexes at most slots 0
		// and 1.
		m_serviceModuleFlowDevice = new Pump4000_ModuleServiceFlowDevice[this.m_Driver.NumberOfFlowUnits];
		this.m_debugModulesPumpBlock = new IPump4000_Module[this.m_Driver.NumberOfPumpBlocks];
		for (int i = 0; i < this.m_Driver.NumberOfFlowUnits; i++)
		{
			if (this.m_FlowHandlerModule[i] != null)
			{
				int flowUnitIdx;
				// NCP_32 keeps its only flow handler in slot 0 but created it with index 2, so its
				// service device is named "Flow2". Other types use slot + 1, so slot 1 gives
				// "Flow2".
				if (m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
					flowUnitIdx = 2;
				else
					flowUnitIdx = i + 1;
				// Zero is for main the module.
				m_serviceModuleFlowDevice[i] = new Pump4000_ModuleServiceFlowDevice(
					string.Format("Flow{0:d}", flowUnitIdx),
					this.m_FlowHandlerModule[i].FlowHandlerType);

				if (this.m_serviceModuleFlowDevice[i] != null)
				{
					this.m_serviceModuleFlowDevice[i].Init(this.m_Driver, this.m_FlowHandlerModule[i].DDKDevice);
					this.m_ModuleQueue.Enqueue(this.m_serviceModuleFlowDevice[i]);
                }
			}
		}

		// The oven service module exists only for NCS_35 pumps that have an oven device. Otherwise
		// m_ServiceModuleOvenDevice stays null.
		if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
		{
			if (m_ovenDevice != null && m_ovenDevice.DDKDevice != null)
			{
				m_ServiceModuleOvenDevice = new Pump4000_ModuleNanoOvenServiceMainDevice();
				if (m_ServiceModuleOvenDevice != null)
				{
					m_ServiceModuleOvenDevice.Init(this.m_Driver, m_ovenDevice.DDKDevice);
					this.m_ModuleQueue.Enqueue(m_ServiceModuleOvenDevice);
				}
			}
		}

		for (int i = 0; i < this.m_Driver.NumberOfPumpBlocks; i++)
		{
			// 4.51 Maintenance requirements
			if ((m_Driver.PumpType == PumpModelVariantEnums.NCS_35 && i > 0) ||
				m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
				m_debugModulesPumpBlock[i] = new Pump4000_ModuleNanoServicePumpBlock(m_Driver.PumpType, i + 1);
			else
				m_debugModulesPumpBlock[i] = new Pump4000_ModuleServicePumpBlock(i + 1);

			if (m_debugModulesPumpBlock[i] != null)
			{
				// HPG and NCP_32 attach every block to slot 0. NCS_35 attaches block 1 to slot 0
				// and all later blocks to slot 1. Other types attach block i to slot i, so a
				// second block goes to the second flow unit.
				if (m_Driver.PumpType == PumpModelVariantEnums.HPG ||
					m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
				{
					m_debugModulesPumpBlock[i].Init(this.m_Driver, this.m_FlowHandlerModule[0].DDKDevice);
				}
				else if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
				{
					m_debugModulesPumpBlock[i].Init(this.m_Driver, this.m_FlowHandlerModule[i > 0 ? 1 : 0].DDKDevice);
				}
				else
				{
					m_debugModulesPumpBlock[i].Init(this.m_Driver, this.m_FlowHandlerModule[i].DDKDevice);
				}

				this.m_ModuleQueue.Enqueue(this.m_debugModulesPumpBlock[i]);
			}
		}
	}

	/// <summary>
	/// Only NCS_35 gets valves. For other pump types the array stays as two nulls, and Valve
	/// returns null anyway.
	/// </summary>
	internal void CreateValveItems()
	{
		this.m_valveModules = new Pump4000_ModuleValve[2];
		if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
		{
			// The valves need the oven, wellness oven and oven service devices, which the oven,
			// service and predictive calls in Create have already set.
			m_valveModules[0] = new Pump4000_ModuleValve("Left", "L",
				m_ovenDevice, m_wellnessOvenDevice.DDKDevice, m_ServiceModuleOvenDevice.DDKDevice);
			if (m_valveModules[0] != null)
			{
				m_valveModules[0].Init(this.m_Driver, m_ovenDevice.DDKDevice);
				this.m_ModuleQueue.Enqueue(m_valveModules[0]);
			}

			m_valveModules[1] = new Pump4000_ModuleValve("Right", "R",
				m_ovenDevice, m_wellnessOvenDevice.DDKDevice, m_ServiceModuleOvenDevice.DDKDevice);
			if (m_valveModules[1] != null)
			{
				m_valveModules[1].Init(this.m_Driver, m_ovenDevice.DDKDevice);
				this.m_ModuleQueue.Enqueue(m_valveModules[1]);
			}
		}
	}

	/// <summary>
	/// Creates the common, gas and humidity leak sensors on the NCS_35 oven device. They are held
	/// only in the module queue, not in fields.
	/// </summary>
	internal void CreateLeakSensorItems()
	{
		if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
		{
			IPump4000_Module commonModule = new Pump4000_ModuleNanoOvenLeakSensor(
				ELeakSensorType.Common, m_ServiceModuleOvenDevice.DDKDevice);
			if (commonModule != null)
			{
				commonModule.Init(this.m_Driver, m_ovenDevice.DDKDevice);
				this.m_ModuleQueue.Enqueue(commonModule);
			}

			// gas leak sensor
			IPump4000_Module gasModule = new Pump4000_ModuleNanoOvenLeakSensor(
				ELeakSensorType.Gas, m_ServiceModuleOvenDevice.DDKDevice);
			if (gasModule != null)
			{
				gasModule.Init(this.m_Driver, m_ovenDevice.DDKDevice);
				this.m_ModuleQueue.Enqueue(gasModule);
			}

			// humidity leak sensor
			IPump4000_Module humidModule = new Pump4000_ModuleNanoOvenLeakSensor(
				ELeakSensorType.Humidity, m_ServiceModuleOvenDevice.DDKDevice);
			if (humidModule != null)
			{
				humidModule.Init(this.m_Driver, m_ovenDevice.DDKDevice);
				this.m_ModuleQueue.Enqueue(humidModule);
			}
		}
	}

	internal void CreateFlowHandlerItems()
	{
		// Slot 0 holds the first flow unit. Slot 1 is filled only when the driver has two flow
		// units.
		this.m_FlowHandlerModule = new IPump4000_FlowHandlerModule[2];
		this.m_NanoFlowHandlerModule = null;

		// A single flow unit gets the device name "Pump". With two units, the first is "Pump1" and
		// the second "Pump2".
		string deviceName = this.m_Driver.HasTwoFlowUnits ? "Pump1" : "Pump";
		// NCP_32 puts a nano flow handler created with index 2 into slot 0.
		// m_NanoFlowHandlerModule refers to the same object so that NanoFlowHandlerModule can
		// reach it.
		if (m_Driver.PumpType != PumpModelVariantEnums.NCP_32)
		{
			this.m_FlowHandlerModule[0] = new Pump4000_ModuleFlowHandler(this, deviceName, 1);
		}
		else
		{
			m_NanoFlowHandlerModule = new Pump4000_ModuleNanoFlowHandler(this, deviceName, 2);
			m_FlowHandlerModule[0] = m_NanoFlowHandlerModule;
		}

		if (this.m_FlowHandlerModule[0] != null)
		{
			this.m_FlowHandlerModule[0].Init(this.m_Driver, this.DDKMainDevice);
			this.m_ModuleQueue.Enqueue(this.m_FlowHandlerModule[0]);
		}

		if (this.m_Driver.HasTwoFlowUnits)
		{
			// For a second flow unit, NCS_35 uses a nano handler, which also becomes
			// m_NanoFlowHandlerModule. Other types use a standard handler with index 2.
			if (m_Driver.PumpType != PumpModelVariantEnums.NCS_35)
			{
				this.m_FlowHandlerModule[1] = new Pump4000_ModuleFlowHandler(this, "Pump2", 2);
			}
			else
			{
				m_NanoFlowHandlerModule = new Pump4000_ModuleNanoFlowHandler(this, "Pump2", 2);
				m_FlowHandlerModule[1] = m_NanoFlowHandlerModule;
			}

			if (this.m_FlowHandlerModule[1] != null)
			{
				this.m_FlowHandlerModule[1].Init(this.m_Driver, this.DDKMainDevice);
				this.m_ModuleQueue.Enqueue(this.m_FlowHandlerModule[1]);
			}
		}

		// The array has 2 rows (flow units) by 4 columns (component indexes). It is always
		// allocated, even when nano pumps leave it empty, because OnBatchPreflightBegin and
		// DistributeDeviceResponse iterate it.
		m_eluentConsumption = new Pump4000_ModuleEluentConsumption[2, 4];
		// The value is parsed with Convert.ToBoolean, which accepts "true" or "false" in any case
		// and throws FormatException for other text.
		bool bShare = Convert.ToBoolean(Driver.Cfg.DeviceParameter("MainDevice", "ShareEluentBottles", "false"));

		if (!Driver.IsNanoPump)
		{
			// iterate over all possible eluent consumption items
			for (int i = 0; i < 4; i++)
			{
				// consider which components are enabled / available
				int firstN = m_FlowHandlerModule[0] != null ?
					m_FlowHandlerModule[0].FlowHandler.ComponentProperties.Length : 0;
				// A missing flow handler counts as having zero components.
				int secondN = m_FlowHandlerModule[1] != null ?
					m_FlowHandlerModule[1].FlowHandler.ComponentProperties.Length : 0;

				// special treatment?
				bool bS = bShare && (i < firstN) && (i < secondN);

				// activate items (usually) for flow unit 1
				if (i < firstN)
				{
					m_eluentConsumption[0, i] = new Pump4000_ModuleEluentConsumption(this, m_FlowHandlerModule, i, 0, bS);
					if (this.m_eluentConsumption[0, i] != null)
					{
						this.m_eluentConsumption[0, i].Init(this.m_Driver, this.m_FlowHandlerModule[0].DDKDevice);
						this.m_ModuleQueue.Enqueue(this.m_eluentConsumption[0, i]);
					}
				}

				// activate items (usually) for flow unit 2
				if (i < secondN)
				{
					m_eluentConsumption[1, i] = new Pump4000_ModuleEluentConsumption(this, m_FlowHandlerModule, i, 1, bS);
					if (this.m_eluentConsumption[1, i] != null)
					{
						this.m_eluentConsumption[1, i].Init(this.m_Driver, this.m_FlowHandlerModule[1].DDKDevice);
						this.m_ModuleQueue.Enqueue(this.m_eluentConsumption[1, i]);
					}
				}
			}
		}

		// Waste bottles are shared by default, unlike eluent bottles.
		bool bShareWasteBottles = Convert.ToBoolean(Driver.Cfg.DeviceParameter("MainDevice", "ShareWasteBottles", "true"));
		this.m_wasteConsumption = new Pump4000_ModuleWasteConsumption[2];
		if (!Driver.IsNanoPump)
		{
			for (int i = 0; i < 2; i++)
			{
				// Each flow unit that has at least one component gets its own waste consumption
				// module.
				if (this.m_FlowHandlerModule[i] != null && this.m_FlowHandlerModule[i].FlowHandler.ComponentProperties.Length > 0)
				{
					this.m_wasteConsumption[i] = new Pump4000_ModuleWasteConsumption(this, this.m_FlowHandlerModule, i, bShareWasteBottles);
					if (this.m_wasteConsumption[i] != null)
					{
						this.m_wasteConsumption[i].Init(this.m_Driver, this.m_FlowHandlerModule[i].DDKDevice);
						this.m_ModuleQueue.Enqueue(this.m_wasteConsumption[i]);
					}
				}
			}
		}
	}



	/// <summary>
	/// Both display parameters are integers from 0 to 100 with a percent unit, and both are
	/// enqueued so device replies update them.
	/// </summary>
	internal void CreateDisplayItems()
	{
		////
		// Main.Display.Brightness

		this.m_prop_Brightness = new Pump4000_ParameterInt(
			this.m_DDK, this.m_DDKMainDevice,
			_SYM_DISPLAY_BRIGHTNESS, Resources.HID_Brightness,
			0, 100, Resources.unitPercent);

		if (this.m_prop_Brightness != null)
		{
			this.m_prop_Brightness.InitSymbol(this.m_Driver, "Display.Brightness", (AuditLevel)((int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), false);
			this.m_ParameterQueue.Enqueue(this.m_prop_Brightness);
		}

		////
		// Main.Display.Contrast

		this.m_prop_Contrast = new Pump4000_ParameterInt(
			this.m_DDK, this.m_DDKMainDevice,
			_SYM_DISPLAY_CONTRAST, Resources.HID_Contrast,
			0, 100, Resources.unitPercent);

		if (this.m_prop_Contrast != null)
		{
			this.m_prop_Contrast.InitSymbol(this.m_Driver, "Display.Contrast", (AuditLevel)((int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), false);
			this.m_ParameterQueue.Enqueue(this.m_prop_Contrast);
		}
	}

	internal void CreateInfoItems()
	{
		////
		// Main.Info.FirmwareVersion

		this.m_firmwareVersion = new Pump4000_ParameterString(
			this.m_DDK, this.DDKMainDevice,
			_SYM_PROP_FIRMWARE, Resources.HID_FirmwareVersion, 9);

		if (this.m_firmwareVersion != null)
		{
			this.m_firmwareVersion.InitSymbol(this.m_Driver, "FWVersion",
				(AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), true);
			this.m_ParameterQueue.Enqueue(this.m_firmwareVersion);
		}

		////
		// Main.Info.FPGAVersion

		this.m_fpgaVersion = new Pump4000_ParameterString(
			this.m_DDK, this.DDKMainDevice,
			_SYM_PROP_FPGAVERSION, Resources.HID_FPGAVersion, 9);

		if (this.m_fpgaVersion != null)
		{
			this.m_fpgaVersion.InitSymbol(this.m_Driver, _SYM_PROP_FPGAVERSION,
				(AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), true);
			this.m_ParameterQueue.Enqueue(this.m_fpgaVersion);
		}

		////
		// Main.Info.Serial

		ITypeString ts = DDK.CreateString(16);

		// The serial number wraps the DDK standard SerialNumber property (a string of at most 16
		// characters) instead of a new custom property.
		this.m_serialNumber = new Pump4000_ParameterString(
			this.DDKMainDevice.CreateStandardProperty(StandardPropertyID.SerialNumber, ts),
			this.DDKMainDevice);

		if (this.m_serialNumber != null)
		{
			this.m_serialNumber.InitSymbol(this.m_Driver, "Serial",
				(AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), true);
			this.m_ParameterQueue.Enqueue(this.m_serialNumber);
		}
	}

	/// <summary>
	/// Only NCS_35 pumps get the oven device and its column compartments.
	/// </summary>
	internal void CreateOvenItems()
	{
		if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
		{
			////
			// Main.Oven
			this.m_ovenDevice = new Pump4000_ModuleNanoOvenDevice(this);
			if (this.m_ovenDevice != null)
			{
				this.m_ovenDevice.Init(this.m_Driver, this.DDKMainDevice);
				this.m_ModuleQueue.Enqueue(this.m_ovenDevice);
			}

			// 4.4.1.6 Column compartment not modelled by DDK
			this.m_columnDevice = new Pump4000_ModuleColumn[4];
			// Columns "column_1" to "column_4" are created only when the configuration enables
			// them. Disabled columns leave null slots in m_columnDevice.
			for (int idx = 0; idx < 4; idx++)
			{
				string columnName = "column_" + (idx + 1).ToString();

				bool bIsEnabled = Driver.Cfg.ColumnEnabled(columnName);

				if (bIsEnabled)
				{
					m_columnDevice[idx] = new Pump4000_ModuleColumn(this, idx + 1);
					if (m_columnDevice[idx] != null)
					{
						m_columnDevice[idx].Init(Driver, m_ovenDevice.DDKDevice);
						m_ModuleQueue.Enqueue(m_columnDevice[idx]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates the wellness modules for the main device, each flow unit and each pump block, plus
	/// the oven on NCS_35. NanoWellnessFlowDevice, NanoWellnessBlock and DeviceModules read the
	/// arrays this method fills.
	/// </summary>
	internal void CreatePredictivePerformanceItems()
	{
		// Flow Handling Module
		this.m_wellnessModuleMainDevice = new Pump4000_ModuleWellnessMainDevice();
		if (this.m_wellnessModuleMainDevice != null)
		{
			this.m_wellnessModuleMainDevice.Init(this.m_Driver, this.DDKMainDevice);
			this.m_ModuleQueue.Enqueue(this.m_wellnessModuleMainDevice);
		}

		m_wellnessModulesFlowUnit = new Pump4000_ModuleWellnessFlowDevice[m_Driver.NumberOfFlowUnits];
		for (int i = 0; i < m_Driver.NumberOfFlowUnits; i++)
		{
			if (this.m_FlowHandlerModule[i] != null)
			{
				// Two flow handling modules could exist --> first uses idx 0 in m_FlowHandlerModule, second uses idx 1
				// Same behaviour as for service tab
				int flowIndex;
				// Uses the same 2-for-NCP_32, slot + 1 otherwise numbering as the service flow
				// devices, so the wellness and service items for a flow unit match.
				if (m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
					flowIndex = 2;
				else
					flowIndex = i + 1;
				// Zero is for main the module.
				m_wellnessModulesFlowUnit[i] = new Pump4000_ModuleWellnessFlowDevice(
					flowIndex,
					this.m_FlowHandlerModule[i].FlowHandlerType);

				if (this.m_wellnessModulesFlowUnit[i] != null)
				{
					this.m_wellnessModulesFlowUnit[i].Init(this.m_Driver, this.m_FlowHandlerModule[i].DDKDevice);
					this.m_ModuleQueue.Enqueue(this.m_wellnessModulesFlowUnit[i]);

					// When the service flow device raises OnResetProportioningValves, the wellness
					// flow device's OnResetPropValves runs. This link depends on
					// CreateServiceLevelItems having run first.
					if (m_serviceModuleFlowDevice[i] != null)
						m_serviceModuleFlowDevice[i].OnResetProportioningValves +=
							new ResetProportioningValves(m_wellnessModulesFlowUnit[i].OnResetPropValves);
				}
			}
		}

		// Individual pump modules
		m_wellnessModulesPumpBlock = new IPump4000_Module[m_Driver.NumberOfPumpBlocks];
		for (int i = 0; i < m_Driver.NumberOfPumpBlocks; i++)
		{
			// 4.51 Maintenance requirements
			if ((m_Driver.PumpType == PumpModelVariantEnums.NCS_35 && i > 0) ||
				m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
				m_wellnessModulesPumpBlock[i] = new Pump4000_ModuleNanoWellnessPumpBlock(m_Driver.PumpType, i + 1);
			else
				m_wellnessModulesPumpBlock[i] = new Pump4000_ModuleWellnessPumpBlock(i + 1);

			if (this.m_wellnessModulesPumpBlock[i] != null)
			{
				if (m_Driver.PumpType == PumpModelVariantEnums.HPG ||
					m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
				{
					m_wellnessModulesPumpBlock[i].Init(this.m_Driver, this.m_FlowHandlerModule[0].DDKDevice);
				}
				else if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
				{
					m_wellnessModulesPumpBlock[i].Init(this.m_Driver, this.m_FlowHandlerModule[i > 0 ? 1 : 0].DDKDevice);
				}
				else
				{
					m_wellnessModulesPumpBlock[i].Init(this.m_Driver, this.m_FlowHandlerModule[i].DDKDevice);
				}
				this.m_ModuleQueue.Enqueue(this.m_wellnessModulesPumpBlock[i]);
			}
		}

		// Additional modules for NCS-3500RS
		if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
		{
			// The wellness oven is attached to m_ovenDevice, which CreateOvenItems set for NCS_35.
			m_wellnessOvenDevice = new Pump4000_ModuleWellnessOvenDevice();
			if (m_wellnessOvenDevice != null)
			{
				m_wellnessOvenDevice.Init(this.m_Driver, this.m_ovenDevice.DDKDevice);
				this.m_ModuleQueue.Enqueue(m_wellnessOvenDevice);
			}
		}
	}

	internal void CreateDiagnosticItems()
	{
		// Pumps for which Is670OrLess is true get no diagnostics modules, and m_diagnosticModules
		// stays null.
		if (!m_Driver.Is670OrLess)
		{
			m_diagnosticModules = new Pump4000_ModuleDiagnosticsHandler[2];
			// DGP and NCS_35 get one diagnostics handler for each of their two flow units. All
			// other types get one handler, on slot 0.
			for (int i = 0;
				 i < ((m_Driver.PumpType == PumpModelVariantEnums.DGP || m_Driver.PumpType == PumpModelVariantEnums.NCS_35) ? 2 : 1); i++)
			{
				m_diagnosticModules[i] = new Pump4000_ModuleDiagnosticsHandler(m_FlowHandlerModule[i]);
				if (m_diagnosticModules[i] != null)
				{
					m_diagnosticModules[i].Init(this.m_Driver, this.m_FlowHandlerModule[i].DDKDevice);
					this.m_ModuleQueue.Enqueue(m_diagnosticModules[i]);
				}
			}
		}
	}

	internal void CreateChannelItems()
	{
		////
		// Common.Pressure_1 und Common.Motor_1
		int numPumpChannels = this.m_Driver.Cfg.NumberOfChannels(this.m_Driver.PumpType.ToString());
		this.m_pumpChannels = new Pump4000_Channel[numPumpChannels];

		// ch counts the filled slots, so enabled channels are packed from index 0. For example, if
		// pressure_1 is disabled and motor_1 is enabled, motor_1 lands in slot 0. Unused slots
		// remain null at the end.
		int ch = 0;
		for (uint i = 0; i != this.m_pumpChannels.Length; i++)
		{
			////
			// Common.Pressure_1 und Common.Motor_1
			string pressureChannel = "pressure_" + (i + 1).ToString();
			if (this.Driver.Cfg.ChannelEnabled(pressureChannel))
			{
				this.m_pumpChannels[ch] = new Pump4000_Channel(pressureChannel,
					m_FlowHandlerModule[Driver.Cfg.ChannelAttachedFlowUnit(pressureChannel)].FlowUnitInternalName);
				if (this.m_pumpChannels[ch] != null)
				{
					this.m_pumpChannels[ch].Init(this.m_Driver,
						this.m_FlowHandlerModule[Driver.Cfg.ChannelAttachedFlowUnit(pressureChannel)].DDKDevice);
					this.m_ModuleQueue.Enqueue(this.m_pumpChannels[ch]);
					ch++;
				}
			}

			string motorChannel = "motor_" + (i + 1).ToString();
			if (this.Driver.Cfg.ChannelEnabled(motorChannel))
			{
				this.m_pumpChannels[ch] = new Pump4000_Channel(motorChannel,
					m_FlowHandlerModule[Driver.Cfg.ChannelAttachedFlowUnit(motorChannel)].FlowUnitInternalName);
				if (this.m_pumpChannels[ch] != null)
				{
					this.m_pumpChannels[ch].Init(this.m_Driver,
						this.m_FlowHandlerModule[Driver.Cfg.ChannelAttachedFlowUnit(motorChannel)].DDKDevice);
					this.m_ModuleQueue.Enqueue(this.m_pumpChannels[ch]);
					ch++;
				}
			}
		}

		int numDebugChannels = this.m_Driver.Cfg.NumberOfDebugChannels;
		this.m_debugChl = new Pump4000_ChannelDebug[numDebugChannels];
		// dg is one packing counter shared by debug, temperature, capacitance and ProFlow
		// channels, which all go into m_debugChl. This keeps non-null entries contiguous from
		// index 0, which the break-on-null loops rely on.
		int dg = 0;
		UnitConversion convert = new UnitConversion();
		for (uint i = 0; i < this.m_debugChl.Length; i++)
		{
			// With one flow unit, or when slot 1 is empty, every channel uses slot 0's instrument
			// map. Otherwise odd i (debug_2, debug_4 and so on) uses slot 1's map and even i uses
			// slot 0's.
			long imap = this.m_Driver.NumberOfFlowUnits == 1 || i % 2 == 0 || m_FlowHandlerModule[1] == null ?
				m_FlowHandlerModule[0].DDKDevice.InstrumentMap : m_FlowHandlerModule[1].DDKDevice.InstrumentMap;

			string debugCh = "debug_" + (i + 1).ToString();
			if (this.Driver.Cfg.ChannelEnabled(debugCh))
			{
				int digits = Driver.Cfg.ChannelDigits(debugCh);
				string unit = Driver.Cfg.ChannelUnit(debugCh, "");
				// Plain debug channels take their unit and digit count from the configuration and
				// attach to the main device.
				this.m_debugChl[dg] = new Pump4000_ChannelDebug(debugCh, unit, digits, imap);
				if (this.m_debugChl[dg] != null)
				{
					this.m_debugChl[dg].Init(this.m_Driver, this.m_DDKMainDevice);
					dg++;
				}
			}

			////
			// Nano Oven --> VSC = veryStableControl on/off, ADChannel

			if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
			{
				if (m_ovenDevice != null && m_ovenDevice.DDKDevice != null)
				{
					string tempStr = "temperature_" + (i + 1).ToString();
					if (this.Driver.Cfg.ChannelEnabled(tempStr))
					{
						// The unit text comes from the configuration, defaulting to "°C". If it is
						// not recognised, the unitDegC resource is used. The channel has 1 decimal
						// and a range of 0 to 120.
						UnitConversion.PhysUnitEnum tempUnitEnum
							= convert.PhysUnitFindLatin(Driver.Cfg.ChannelUnit(tempStr, "°C"));
						if (tempUnitEnum != UnitConversion.PhysUnitEnum.None)
						{
							m_debugChl[dg] = new Pump4000_ChannelDebug(tempStr, convert.PhysUnitName(tempUnitEnum),
								1, 0, 120, (AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), imap);
						}
						else
						{
							m_debugChl[dg] = new Pump4000_ChannelDebug(tempStr, Resources.unitDegC,
								1, 0, 120, (AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), imap);
						}

						if (m_debugChl[dg] != null)
						{
							m_debugChl[dg].Init(this.m_Driver, m_ovenDevice.DDKDevice);
							dg++;
						}
					}

					string capacitanceStr = "sensor_" + (i + 1).ToString();
					if (this.Driver.Cfg.ChannelEnabled(capacitanceStr))
					{
						// Capacitance sensors default to "pF", with 3 decimals and a range of 0 to
						// 1000000. Their audit level leaves out Status and Method.
						UnitConversion.PhysUnitEnum tempUnitEnum
							= convert.PhysUnitFindLatin(Driver.Cfg.ChannelUnit(capacitanceStr, "pF"));
						if (tempUnitEnum != UnitConversion.PhysUnitEnum.None)
						{
							m_debugChl[dg] = new Pump4000_ChannelDebug(capacitanceStr, convert.PhysUnitName(tempUnitEnum),
								3, 0, 1000000, (AuditLevel)((int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), imap);
						}
						else
						{
							m_debugChl[dg] = new Pump4000_ChannelDebug(capacitanceStr, Resources.UnitPicoFarad,
								3, 0, 1000000, (AuditLevel)((int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), imap);
						}

						if (m_debugChl[dg] != null)
						{
							m_debugChl[dg].Init(this.m_Driver, m_ovenDevice.DDKDevice);
							dg++;
						}
					}
				}
			}


			////
			// Nano pumps: ProFlow flow meter

			if (m_Driver.PumpType == PumpModelVariantEnums.NCP_32 || m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
			{
				string proFlowStr = "proflow_" + (i + 1).ToString();
				// A ProFlow channel is created only when the nano pump has a ProFlow flow meter
				// and "proflow_N" is enabled in the configuration.
				if (m_Driver.NanoWithProFlowFlowmeter && this.Driver.Cfg.ChannelEnabled(proFlowStr))
				{
					// no need for the standard unit, which has a different string
					string ulStr = convert.PhysUnitName(UnitConversion.PhysUnitEnum.Microlitre);
					m_debugChl[dg] = new Pump4000_ChannelDebug(
						proFlowStr, ulStr,
						2, 0, 1000,
						(AuditLevel)((int)AuditLevel.Status | (int)AuditLevel.Method | (int)AuditLevel.Start | (int)AuditLevel.End | (int)AuditLevel.Rule), imap);
					if (m_debugChl[dg] != null)
					{
						// beside the (already localized) unit we need to localize the string as well
						string name = m_Driver.Cfg.ChannelName(proFlowStr);
						// Each "NC_Pump" in the configured name is replaced by the nano flow
						// handler device's name, so the channel name follows that device's name.
						name = name.Replace("NC_Pump", NanoFlowHandlerModule.DDKDevice.Name);

						m_debugChl[dg].SetChannelName(name);
						// Unlike the other debug channels, ProFlow channels attach to the nano
						// flow handler's device rather than the main device.
						m_debugChl[dg].Init(this.m_Driver, this.NanoFlowHandlerModule.DDKDevice);
						dg++;
					}
				}
			}
		}
	}

	internal void CreateInputItems()
	{
		////
		// Main.Control.Input
		this.m_inp = new Pump4000_ModuleInput[4];
		for (uint idx = 0; idx != this.m_inp.Length; idx++)
		{
			string name = "pump_input_" + (idx + 1).ToString();
			bool bIsEnabled = Driver.Cfg.InputEnabled(name);
			if (bIsEnabled)
			{
				m_inp[idx] = new Pump4000_ModuleInput(this.m_Driver, (int)(idx + 1), this.Driver.Cfg.InputName(name));
				if (this.m_inp[idx] != null)
				{
					this.m_inp[idx].Init(this.Driver, this.DDKMainDevice);
					this.m_ModuleQueue.Enqueue(this.m_inp[idx]);
				}
			}
			// Only inputs 1 and 2 have a configuration byte, because the flag array holds two
			// bytes.
			if (idx < m_ioConfigurationFlags.Length)
			{
				if (bIsEnabled)
				{
					// 2 ^ 0xFF is XOR, which gives 0xFD, so this clears bit 1. For example, 0x03
					// becomes 0x01. A disabled input sets bit 1 instead.
					m_ioConfigurationFlags[idx] &= 2 ^ 0xFF;
				}
				else
				{
					m_ioConfigurationFlags[idx] |= 0x02;
				}
			}
		}
	}

	internal void CreateRelayItems()
	{
		////
		// Main.Control.Relay
		this.m_rel = new HPG4000_ModuleRelay[4];
		for (uint idx = 0; idx != this.m_rel.Length; idx++)
		{
			string name = "pump_relay_" + (idx + 1).ToString();
			bool bIsEnabled = Driver.Cfg.RelayEnabled(name);
			if (bIsEnabled)
			{
				m_rel[idx] = new HPG4000_ModuleRelay(this.m_Driver, (int)(idx + 1), this.Driver.Cfg.RelayName(name));
				if (this.m_rel[idx] != null)
				{
					this.m_rel[idx].Init(this.Driver, this.DDKMainDevice);
					this.m_ModuleQueue.Enqueue(this.m_rel[idx]);
				}
			}
            // For configurations without explicit pump link info, relays 1 and 2 drive bit 0. 1 ^
            // 0xFF gives 0xFE, which clears bit 0 when the relay is enabled. A disabled relay sets
            // bit 0.
            if (!Driver.Cfg.CfgVersionWithExplicitPumpLinkInfo && idx < m_ioConfigurationFlags.Length)
            {
                if (bIsEnabled)
                {
                    m_ioConfigurationFlags[idx] &= 1 ^ 0xFF;
                }
                else
                {
                    m_ioConfigurationFlags[idx] |= 0x01;
                }
            }
        }

		// With explicit pump link info, bit 0 of each byte comes from CoronaSupportEnabled instead
		// of the relays.
		if (Driver.Cfg.CfgVersionWithExplicitPumpLinkInfo)
		{
			if (Driver.HasTwoFlowUnits)
			{
				for (int flowIdx = 0; flowIdx < 2; flowIdx++)
				{
					// "Pump{0:d1}" gives "Pump1" and "Pump2", which match the device names used
					// for two flow units.
					if (Driver.Cfg.CoronaSupportEnabled(string.Format("Pump{0:d1}", flowIdx + 1)))
					{
						m_ioConfigurationFlags[flowIdx] |= 0x01;
					}
					else
					{
						m_ioConfigurationFlags[flowIdx] &= 1 ^ 0xFF;
					}
				}
			}
			else
			{
				if (Driver.Cfg.CoronaSupportEnabled("Pump"))
				{
					m_ioConfigurationFlags[0] |= 0x01;
				}
				else
				{
					m_ioConfigurationFlags[0] &= 1 ^ 0xFF;
				}
				// A single-unit pump always has bit 0 of the second byte cleared.
				m_ioConfigurationFlags[1] &= 1 ^ 0xFF;
			}
		}
	}

    ////
	// function receives device responses
	internal void DistributeDeviceResponse(Mivotor.Pump4000Communication.Pump4000ComPackage package)
	{
		// Every debug channel sees every package, including packages that are consumed further
		// down.
		foreach (Pump4000_ChannelDebug channel in this.m_debugChl)
		{
			if (channel == null)
				break;

			channel.OnStatusChange(package);
		}

		for (int i = 0; i < 2; i++)
		{
			// For i = 1 the prefix is "~Flow2". Only unsolicited packages starting with
			// "~Flow2.Flow" or "~Flow2.Grad" go to slot 1's handler, and distribution then stops
			// there.
			string str1 = string.Format("~Flow{0:d}", i + 1);
			if ((this.m_FlowHandlerModule[i] != null) && (package != null && package.IsUnsolicited) &&
				(package.Response.StartsWith(str1 + ".Flow") || package.Response.StartsWith(str1 + ".Grad")))
			{
				m_FlowHandlerModule[i].OnStatusChange(package);
                
				////
				// Notify the ModuleEluentConsumption objects if this was a valve status message
				if (package.Response.StartsWith(str1 + ".Grad"))
				{
					// Each eluent consumption item in both rows receives the package, whichever
					// unit sent it. Empty slots are skipped.
					Pump4000_ModuleEluentConsumption[,] ec = m_eluentConsumption;
					// GetUpperBound returns the last index, so for the 2×4 array n = 1 and
					// numOfComponents = 3. That is why the loops use <=.
					int n = ec.GetUpperBound(0);
					int numOfComponents = ec.GetUpperBound(1);
					for (int dim1 = ec.GetLowerBound(0); dim1 <= n; dim1++)
					{
						for (int dim2 = ec.GetLowerBound(1); dim2 <= numOfComponents; dim2++)
						{
							Pump4000_ModuleEluentConsumption item = ec[dim1, dim2];
							if (item != null)
							{
								item.OnStatusChange(package);
							}

						}
                    }
				}

				return;
			}
		}

		// The first parameter whose UpdateParameter returns true consumes the package, and the
		// modules below then never see it.
		foreach (IPump4000_Parameter parameter in this.m_ParameterQueue)
		{
			if ((parameter != null) && parameter.UpdateParameter(package))
			{
				return;
			}
		}

		// Packages not consumed above are offered to every module in enqueue order.
		foreach (IPump4000_Module module in this.m_ModuleQueue)
		{
			if (module != null)
			{
				module.OnStatusChange(package);
			}
		}
	}

	/// <summary>
	/// A data package holds a 4-character channel name, three integers read at offsets 4, 8 and 12,
	/// and Base64 text from offset 16 on.
	/// </summary>
	internal void DistributeDataPackage(Mivotor.Pump4000Communication.Pump4000ComPackage package)
	{
		string responseStr = new string(package.DataPackage);
		// The whole package is logged with trailing newlines removed.
		Driver.DumpWithTime("DataPackage: '{0:s}'",
			responseStr.TrimEnd(new[] { '\n' }));

		// Packages of 16 characters or fewer carry no payload and are ignored.
		if (package.DataPackage.Length > 16)
		{
            // If any of the three integers cannot be read, it is null, and the check below then
            // skips every channel.
            int? totalNumberOfDataPoints = Pump4000Utilities.ConvertToInteger(package.DataPackage, 4);
            int? dataPackageSequenceNumber = Pump4000Utilities.ConvertToInteger(package.DataPackage, 8);
            int? actualNumberOfPackagedDataPoints = Pump4000Utilities.ConvertToInteger(package.DataPackage, 12);

			for (uint i = 0; i != m_pumpChannels.Length; i++)
			{
				string channelName = new string(package.DataPackage, 0, 4);
				// The package goes to the first pump channel whose ChannelID starts with the
				// 4-character name. The break ensures only one channel receives it.
				if (Channel(i) != null && Channel(i).ChannelID != null && Channel(i).ChannelID.StartsWith(channelName) &&
					totalNumberOfDataPoints.HasValue && dataPackageSequenceNumber.HasValue &&
					actualNumberOfPackagedDataPoints.HasValue)
				{
					// Only the text after the 16-character header is Base64-decoded before it is
					// handed to the channel.
					byte[] transformedDataPackage = Convert.FromBase64CharArray(
						package.DataPackage, 16, package.DataPackage.Length - 16);
					Channel(i).OnDataPackageReceived(
						totalNumberOfDataPoints.Value, dataPackageSequenceNumber.Value,
						actualNumberOfPackagedDataPoints.Value, transformedDataPackage);
					break;
				}
			}
		}
	}

	internal IDDK DDK
	{
		get
		{
			return this.m_DDK;
		}
	}

	internal IDevice DDKMainDevice
	{
		get
		{
			return this.m_DDKMainDevice;
		}
	}

	internal Pump4000_Driver Driver
	{
		get
		{
			return this.m_Driver;
		}
	}

    /// <summary>
    /// Returns 0 when no service main device exists.
    /// </summary>
    internal Pump4000_ModelIDs PumpModelID
    {
        get
        {
            if (this.m_serviceModuleMainDevice != null)
            {
                return this.m_serviceModuleMainDevice.PumpModelID;
            }
            return 0;
        }
    }

	internal Pump4000_ModuleNanoFlowHandler NanoFlowHandlerModule
	{
		get
		{
			// Returns null for non-nano pumps, even if the field was set.
			if (m_Driver.IsNanoPump)
				return m_NanoFlowHandlerModule;
			else
				return null;
		}
	}

	/// <summary>
	/// Counts array slots, including unfilled null slots at the end.
	/// </summary>
	internal int Channels
	{
		get
		{
			if (this.m_pumpChannels == null)
				return 0;

			return this.m_pumpChannels.Length;
		}
	}
    ////
    internal int DebugChannels
    {
        get
        {
            if (this.m_debugChl == null)
                return 0;

            return this.m_debugChl.Length;
        }
    }

    ////
    internal Pump4000_Channel Channel(uint index)
    {
        if (index >= 0 && index < this.m_pumpChannels.Length)
		{
			return this.m_pumpChannels[index];
		}

        return null;
    }

    ////
    internal Pump4000_ChannelDebug DebugChannel(uint index)
    {
        if (index >= 0 && index < this.m_debugChl.Length)
            return this.m_debugChl[index];

        return null;
    }

    ////
    internal IPump4000_Module ServiceModulePumpBlock(uint index)
    {
        if (m_debugModulesPumpBlock == null)
            return null;
        if (m_debugModulesPumpBlock.Length > index)
        {
            return m_debugModulesPumpBlock[index];
        }
        return null;
    }

    ////
    internal Pump4000_ModuleServiceFlowDevice ServiceModuleFlowUnit(uint index)
    {
        if (m_serviceModuleFlowDevice == null)
            return null;
        if (m_serviceModuleFlowDevice.Length > index)
        {
            return m_serviceModuleFlowDevice[index];
        }
        return null;
    }

    /// <summary>
    /// The index must be 0 to 3. A disabled relay's slot holds null.
    /// </summary>
    internal HPG4000_ModuleRelay Relay(uint index)
    {
        return this.m_rel[index];
    }

    /// <summary>
    /// The index must be 0 to 3. A disabled input's slot holds null.
    /// </summary>
    internal Pump4000_ModuleInput Input(uint index)
    {
        return this.m_inp[index];
    }

    internal Pump4000_ModuleRearSeal RearSealModule
    {
        get { return m_backSealModule; }
    }

    internal Pump4000_ModuleNanoOvenDevice OvenModule
    {
        get { return m_ovenDevice; }
    }

    internal Pump4000_ModuleValve Valve(uint index)
    {
        // On NCS_35, index 0 is the Left valve and index 1 the Right valve.
        if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
            return m_valveModules[index];
        else
            return null;
    }

    internal int IOConfig(int flowIndex)
    {
        // 0 = Pump1, 1 = Pump2
        return Convert.ToInt32(m_ioConfigurationFlags[flowIndex == 1 ? 0 : 1]);
    }

    // see UseMessageHandlingDeviceOfSource in Pump4000_Driver.cs
    // for the proposed rules regarding the modules' locations on the different Pump models
    internal IDevice DeviceModules(MessageSources source)
    {
        // Maps a message source to the DDK device that should carry its messages, falling back to
        // the main device.
        IDevice currentDevice = null;
        try
        {
            switch (source)
            {
                case MessageSources.Flow1:
                    currentDevice = m_FlowHandlerModule[0].DDKDevice;
                    break;
                case MessageSources.Flow2:
                    currentDevice = m_FlowHandlerModule[1].DDKDevice;
                    break;
                case MessageSources.Blk1:
                    currentDevice = m_wellnessModulesPumpBlock[0].DDKDevice;
                    break;
                case MessageSources.Blk2:
                    currentDevice = m_wellnessModulesPumpBlock[1].DDKDevice;
                    break;
                case MessageSources.Nano1:
                    if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
                        // NCS-3500RS: Nano1 == Block2
                        currentDevice = m_wellnessModulesPumpBlock[1].DDKDevice;
                    // NCP-3200 doesn't have a Module1
                    else
                        currentDevice = m_wellnessModulesPumpBlock[0].DDKDevice;
                    break;
                case MessageSources.Nano2:
                    if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
                        // NCS-3500RS: Nano2 == Block3
                        currentDevice = m_wellnessModulesPumpBlock[2].DDKDevice;
                    else
                        currentDevice = m_wellnessModulesPumpBlock[1].DDKDevice;
                    break;
                case MessageSources.Oven:
                    currentDevice = m_ovenDevice.DDKDevice;
                    break;
                case MessageSources.unknown:
                case MessageSources.generic:
                    currentDevice = m_DDKMainDevice;
                    break;
                default:
                    currentDevice = m_DDKMainDevice;
                    break;
            }
        }
        catch (Exception)
        {
            currentDevice = m_DDKMainDevice;
        }

        // A source that resolved to a null device also falls back to the main device.
        if (currentDevice == null)
            currentDevice = m_DDKMainDevice;

        return currentDevice;
    }

	////
	// function gets called during a usage of the  Main.Control.AlarmOff  command

	private void OnAlarmOffCommand(Mivotor.Torrerix.Symbols.CommandEventArgs args)
	{
		// Sends Alarm with value 0. The callback runs when the communication layer finishes the
		// request.
		this.TaskSend(new Pump4000ComPackage(
			_SYM_ALARM, 0, this.OnAlarmOffCommandCallback));
	}

	////
	// function gets called when the  Main.Control.AlarmOff  command has been finished

	private void OnAlarmOffCommandCallback(Pump4000ComPackage package)
	{
		// On failure the device logs an audit error and the reply is parsed for device error
		// codes. On success the Alarm property is set to 0 locally.
		if (package.Result != ECommunicationResults.CommuncationDone)
		{
			this.m_DDKMainDevice.AuditMessage(
				AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.ERR_AlarmOffCommandFailed);
			ParseErrorMessage.ParseAndWriteMessage(this, package.Response, this.m_Driver.ErrorCodesManager);
		}
		else
		{
			this.m_prop_Alarm.Property.Update(0);
		}
	}

	////
	// function gets called during a usage of the  Main.Control.ClearDisplayError  command

	private void OnClearDisplayErrorCommand(Mivotor.Torrerix.Symbols.CommandEventArgs args)
	{
		// Sends the "Display.ClearAllErrors" request with no value.
		this.TaskSend(new Pump4000ComPackage(
			"Display.ClearAllErrors", this.OnClearDisplayErrorCommandCallback));
	}

	////
	// function gets called when the  Main.Control.ClearDisplayError  command has been finished

	private void OnClearDisplayErrorCommandCallback(Pump4000ComPackage package)
	{
		if (package.Result != ECommunicationResults.CommuncationDone)
		{
			this.m_DDKMainDevice.AuditMessage(
				AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.ERR_ClearDisplayErrorCommandFailed);
			ParseErrorMessage.ParseAndWriteMessage(this, package.Response, this.m_Driver.ErrorCodesManager);
		}
	}

	////
	// function gets called during a usage of the  Main.Control.SetFactoryDefaults  command

	private void OnSetFactoryDefaults(Mivotor.Torrerix.Symbols.CommandEventArgs args)
	{
		// The symbol name itself is sent as the request id, with no value.
		this.TaskSend(new Pump4000ComPackage(
			_SYM_SET_FACTORY_DEFAULTS, this.OnSetFactoryDefaultsCallback));
	}

	////
	// function gets called when the  Main.Control.SetFactoryDefaults  command has been finished

	private void OnSetFactoryDefaultsCallback(Pump4000ComPackage package)
	{
		if (package.Result != ECommunicationResults.CommuncationDone)
		{
			this.m_DDKMainDevice.AuditMessage(
				AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.ERR_SetFactoryDefaults);
			ParseErrorMessage.ParseAndWriteMessage(this, package.Response, this.m_Driver.ErrorCodesManager);
		}
	}

	////
	// function helps with converting value derived of SetPropertyEventArgs

	private static int Int32FromIntEventArgs(SetPropertyEventArgs e)
	{
		// The caller must pass integer event args. An undefined new value throws
		// ArgumentException.
		SetIntPropertyEventArgs e2 = e as SetIntPropertyEventArgs;
		if (!e2.NewValue.HasValue)
		{
			throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
		}
		return e2.NewValue.Value;
	}

	private static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
	{
		SetDoublePropertyEventArgs e2 = e as SetDoublePropertyEventArgs;
		if (!e2.NewValue.HasValue)
		{
			throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
		}
		return e2.NewValue.Value;
	}

	/// <summary>
	/// Returns the value as a fixed-point integer. For example, 1.25 with decimals 1 rounds away
	/// from zero to 1.3, is multiplied by 10 to give 13.0, and returns 13.
	/// </summary>
	private static int Int32FromDoubleEventArgs(SetPropertyEventArgs e, int decimals)
	{
		SetDoublePropertyEventArgs e2 = e as SetDoublePropertyEventArgs;
		if (!e2.NewValue.HasValue)
		{
			throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
		}

		double num = e2.NewValue.Value;
		num = Math.Round(num, decimals, MidpointRounding.AwayFromZero);
		num = num * Math.Pow(10, decimals);
		return (int)num;
	}

	internal void OnBroadcast(BroadcastEventArgs args)
	{
		Broadcast bc = args.Broadcast;
		switch (bc)
		{
			////
			// Initialize inner device before instrument setup
			case Broadcast.InitializeInnerInstrumentDevices:
			{
				break;
				}
			default:
			{
				break;
			}
		}
	}

	private void OnPreflightBegin(PreflightEventArgs args)
	{
		// Stores one component count per flow unit in the run's CustomData. DGP and NCS_35 need
		// both slots filled; other types read slot 0 only.
		FlowHandlerRunContext fhrc;
		if (m_Driver.PumpType == PumpModelVariantEnums.DGP ||
			m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
		{
			fhrc = new FlowHandlerRunContext(
				m_FlowHandlerModule[0].FlowHandler.ComponentProperties.Length,
				m_FlowHandlerModule[1].FlowHandler.ComponentProperties.Length);
		}
		else
		{
			fhrc = new FlowHandlerRunContext(m_FlowHandlerModule[0].FlowHandler.ComponentProperties.Length);
		}
		args.RunContext.CustomData = fhrc;
	}

	private void OnPreflightEnd(PreflightEventArgs args)
	{
		// Warns about a running firmware download only for manual ready checks.
		if ((args.RunContext.IsReadyCheck) && m_Driver.DownloadingFirmware && args.RunContext.IsManual)
		{
			m_DDKMainDevice.AuditMessage(AuditLevel.Warning,
				Resources.Err_ExecuteCommand_DownloadFirmware);
		}
	}

	/// <summary>
	/// Resets every eluent and waste consumption module when a batch preflight starts.
	/// </summary>
	private void OnBatchPreflightBegin(BatchPreflightEventArgs args)
	{
		Pump4000_ModuleEluentConsumption[,] ec = m_eluentConsumption;
		int n = ec.GetUpperBound(0);
		int numOfComponents = ec.GetUpperBound(1);
		for (int dim1 = ec.GetLowerBound(0); dim1 <= n; dim1++)
		{
			for (int dim2 = ec.GetLowerBound(1); dim2 <= numOfComponents; dim2++)
			{
				Pump4000_ModuleEluentConsumption item = ec[dim1, dim2];
				if (item != null)
				{
					item.ResetForBatchPreflightBegin();
				}

			}
		}

		foreach (Pump4000_ModuleWasteConsumption wasteConsumption in m_wasteConsumption)
		{
			if (wasteConsumption != null)
				wasteConsumption.ResetForBatchPreflightBegin();
		}
	}

	private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
	{
		if (m_prop_Standby != null && m_prop_Standby.Property != null)
		{
			if (m_prop_Standby.Property.Value != null)
			{
				// A Standby value of Yes causes a warning unless the batch's first entry switches
				// standby off.
				if (m_prop_Standby.Property.Value == (int)StandbyStatus.Yes)
				{
					bool bMethodOpenedStandby = false;

					if (args.BatchPreflight != null && args.BatchPreflight.Entries != null &&
						args.BatchPreflight.Entries.Count > 0 &&
						args.BatchPreflight.Entries[0] != null)
					{
						Pump4000_RunContextInfo info = new Pump4000_RunContextInfo(args.BatchPreflight.Entries[0].RunContext);
						int? value = info.GetIntParameterFromPGM(m_prop_Standby.Property);
						// Only a program value of 0 from the first batch entry counts as opening
						// standby. A missing or any other value leaves the warning in place.
						if (value != null && value == 0)
						{
							bMethodOpenedStandby = true;
						}
					}

					if (!bMethodOpenedStandby)
					{
						m_DDKMainDevice.AuditMessage(AuditLevel.Warning,
							Resources.ReadyCheck_Err_Standby);
					}
				}
			}
		}

		// The firmware download warning is raised whatever the standby state.
		if (m_Driver.DownloadingFirmware)
		{
			m_DDKMainDevice.AuditMessage(AuditLevel.Warning,
				Resources.Err_ExecuteCommand_DownloadFirmware);
		}
	}

	private void OnPreflightSetStandbyProperty(SetPropertyEventArgs args)
	{
		SetIntPropertyEventArgs iargs = args as SetIntPropertyEventArgs;
		if (iargs != null)
		{
			if (iargs.NewValue != null)
			{
				// Only Yes and OFF are accepted. Any other value produces an audit error that
				// names the rejected enum member.
				if (((StandbyStatus)iargs.NewValue != StandbyStatus.Yes) &&
					((StandbyStatus)iargs.NewValue != StandbyStatus.OFF))
				{
					string txt = string.Format(
						Resources.PF_Error_StandbyLegalValues,
						Enum.GetName(typeof(StandbyStatus), (StandbyStatus)iargs.NewValue));
					m_DDKMainDevice.AuditMessage(AuditLevel.Error, txt);
				}
			}
		}
	}



	/// <summary>
	/// Reports an error on the given property's device when the Alarm value is On, but only for
	/// manual ready checks.
	/// </summary>
	internal void PreflightCheckAlarm(Mivotor.Torrerix.Symbols.IRunContext rc, Mivotor.Torrerix.Symbols.IProperty prop)
	{
		if (prop != null && prop.Device != null)
		{
			////
			// Central routine to check whether the alarm flag is on
			if (rc != null && rc.IsReadyCheck && rc.IsManual)
			{
				if (m_prop_Alarm != null && m_prop_Alarm.Property != null)
				{
					if (m_prop_Alarm.Property.Value != null)
					{
						if (m_prop_Alarm.Property.Value == (int)BoolEnums.On)
						{
							string propName = prop.Name;
							// When the property belongs to a sub-object rather than directly to
							// the device, the owner's name is prefixed. For example, Flow owned by
							// Control gives "Control.Flow".
							if (prop.Owner != null && prop.Owner != prop.Device)
							{
								propName = prop.Owner.Name + "." + prop.Name;
							}

							prop.Device.AuditMessage(AuditLevel.Error,
								string.Format(Resources.Err_Pf_CannotSetWhileAlarmOn, propName));
						}
					}
				}
			}
		}
	}


	////
	// solve references to the current pump's firmware version:
	// there are one or more flow handling modules defining the firmware version,
	// which must be stored at the driver, and then make it back to via the following property

	internal bool IsUpgrade
	{
		get
		{
            if (m_serviceModuleMainDevice == null)
                return false;

			return m_serviceModuleMainDevice.IsUpgrade;
		}
    }

    internal string FirmwareVersionModule
    {
        get
        {
            // Returns "Unknown" when the firmware value is missing or empty. The version-number
            // properties below then fail to parse it and return null.
            if (m_firmwareVersion != null && m_firmwareVersion.Property != null
                && !string.IsNullOrEmpty(m_firmwareVersion.Property.Value))
            {
                return m_firmwareVersion.Property.Value;
            }
            else
            {
                return "Unknown";
            }
        }
    }

    /// <summary>
    /// Parses the firmware text split on '.'. For example, "2.31.5" gives major 2, minor 31 and dev
    /// 5. A part that is not a number throws, the exception is caught, and the property returns
    /// null.
    /// </summary>
    internal int? FirmwareMajorVersion
    {
        get
        {
            try
            {
                string[] versions = m_Driver.Main.FirmwareVersionModule.Split(new char[] { '.' });
                if (versions != null && versions.Length != 0
                    && !string.IsNullOrEmpty(versions[0]))
                {
                    return Convert.ToInt32(versions[0]);
                }
            }
            catch (Exception) { } 
            return null;
        }
    }

    internal int? FirmwareMinorVersion
    {
        get
        {
            try
            {
                string[] versions = m_Driver.Main.FirmwareVersionModule.Split(new char[] { '.' });
                if (versions != null && versions.Length > 1 
                    && !string.IsNullOrEmpty(versions[1]))
                {
                    return Convert.ToInt32(versions[1]);
                }
            }
            catch (Exception) { }
            return null;
        }
    }

    internal int? FirmwareDevVersion
    {
        get
        {
            try
            {
                string[] versions = m_Driver.Main.FirmwareVersionModule.Split(new char[] { '.' });
                if (versions != null && versions.Length > 2 
                    && !string.IsNullOrEmpty(versions[2]))
                {
                    // "2.31.5" gives dev 5. "2.31" has no third part but a valid minor version, so
                    // it gives dev 0.
                    return Convert.ToInt32(versions[2]);
                }
                else if (FirmwareMinorVersion.HasValue)
                {
                    // no dev version given --> probably not the RO candidate!
                    return 0;
                }
            }
            catch (Exception) { }
            return null;
        }
    }

    internal string SerialNumberModule
    {
        get
        {
            // Returns "Unknown" when the serial number is missing or empty.
            if (m_serialNumber != null && m_serialNumber.Property != null
                && !String.IsNullOrEmpty(m_serialNumber.Property.Value))
            {
                return m_serialNumber.Property.Value;
            }
            else
            {
                return "Unknown";
            }
        }
    }

    internal string PumpTypeModule
    {
        get
        {
            // Returns "Unknown" when the model number is missing or empty.
            if (this.m_prop_modelNo != null
                && !String.IsNullOrEmpty(this.m_prop_modelNo.Value))
            {
                return m_prop_modelNo.Value;
            }
            else
            {
                return "Unknown";
            }
        }
    }

	////
	// function triggers FIFO queue processing of send calls

	internal void ProcessSendQueue()
	{
		// Drains the queue in FIFO order while it exists, is non-empty and no firmware download is
		// running. A download leaves the remaining requests queued for a later call.
		while ((this.m_SendQueue != null) &&
			(this.m_SendQueue.Count > 0) &&
			(this.Driver.Comm.EFirmwareDownloadStatus == EFirmwareDownloadStatus.Off))
		{
			object obj;
			// Only the dequeue is done under the lock. Send runs outside it, so TaskSend callers
			// are not held up while a package is sent.
			lock (this.m_SendQueue.SyncRoot)
			{
				obj = this.m_SendQueue.Dequeue();
			}

			Pump4000ComPackage package = obj as Pump4000ComPackage;
			if ((package != null) && (this.Driver.Comm != null))
			{
				this.Driver.Comm.Send(package);
			}
		}
	}

	////
	// function triggers calling FIFO queues of Communication instance to initiate sending a request

	internal void TaskSend(string id)
	{
		// Does nothing when the send queue is null, which is before Connect and after Disconnect.
		if (this.m_SendQueue != null)
		{
			lock (this.m_SendQueue.SyncRoot)
			{
				this.m_SendQueue.Enqueue(new Pump4000ComPackage(id));
			}
		}
	}
	internal void TaskSend(string id, int value)
	{
		if (this.m_SendQueue != null)
		{
			lock (this.m_SendQueue.SyncRoot)
			{
				this.m_SendQueue.Enqueue(new Pump4000ComPackage(id, value));
			}
		}
	}
	internal void TaskSend(string id, string value)
	{
		if (this.m_SendQueue != null)
		{
			lock (this.m_SendQueue.SyncRoot)
			{
				this.m_SendQueue.Enqueue(new Pump4000ComPackage(id, value));
			}
		}
	}
	internal void TaskSend(Pump4000ComPackage cmd)
	{
		// Null packages are ignored, as are all packages while the queue is null.
		if (cmd != null && this.m_SendQueue != null)
		{
			lock (this.m_SendQueue.SyncRoot)
			{
				this.m_SendQueue.Enqueue(cmd);
			}
		}
	}

	internal void UpdateReadyProperties()
	{
		// Only NCS_35 has an oven device whose ready state needs refreshing.
		if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
		{
			if (m_ovenDevice != null)
			{
				m_ovenDevice.UpdateReadyProperty();
			}
		}
	}

	internal void ForcePressureUpperLimitMax(int index, Mivotor.Pump4000Communication.Pump4000ComPackage cmd)
	{
		// Indexes without a service flow device are ignored.
		if ((m_serviceModuleFlowDevice != null) &&
			(m_serviceModuleFlowDevice.Length > index) &&
			(m_serviceModuleFlowDevice[index] != null))
		{
			m_serviceModuleFlowDevice[index].ForcePressureUpperLimitMax(cmd);
		}
	}

	////
	// Helper method to add all possibly items of an eNumeration to an EnumerationSymbolType  

	public static void AddEnumerationsToSymbolType(ITypeInt type, System.Type enumType)
	{
		// Pairs names and values by position. Enum.GetNames and Enum.GetValues return them in the
		// same order, so an enum {A = 0, B = 3} adds A→0 and B→3. The unboxing cast requires the
		// enum's underlying type to be int.
		if (type != null && enumType != null)
		{
			string[] eNames = Enum.GetNames(enumType);
			Array eValues = Enum.GetValues(enumType);

			if (eNames != null && eValues != null)
			{
				for (int i = 0; i < eNames.Length; i++)
				{
					type.AddNamedValue(eNames[i], (int)eValues.GetValue(i));
				}
			}
		}
	}

	/// <summary>
	/// Connect and Disconnect clear this flag. The setter lets other code mark a calibration as
	/// pending.
	/// </summary>
	internal bool FlowCalibrationPending
	{
		get { return m_bFlowCalibrationPending; }
		set { m_bFlowCalibrationPending = value; }
	}

	internal void HandleCalibrationErrorMessage(Mivotor.Pump4000Communication.Pump4000ComPackage cmd)
	{
		// This and the calibration methods below do nothing on pumps without a nano wellness flow
		// device.
		if (NanoWellnessFlowDevice != null)
			NanoWellnessFlowDevice.HandleCalibrationErrorMessage(cmd);
	}

	internal void HandleCalibrationSuccess()
	{
		if (NanoWellnessFlowDevice != null)
			NanoWellnessFlowDevice.HandleCalibrationSuccess();
	}

	internal void HandleUnexpectedError()
	{
		if (NanoWellnessFlowDevice != null)
			NanoWellnessFlowDevice.HandleUnexpectedError();
	}

	internal void HandleReadyCheckError(string errorStr)
	{
		if (NanoWellnessFlowDevice != null)
			NanoWellnessFlowDevice.HandleReadyCheckError(errorStr);
	}

	internal void ClearCalibrationInformation()
	{
		if (NanoWellnessFlowDevice != null)
			NanoWellnessFlowDevice.ClearCalibrationInformation();
	}

	internal void InternalUpdateCalibrationReady(int newValue)
	{
		if (NanoWellnessFlowDevice != null)
			NanoWellnessFlowDevice.InternalUpdateCalibrationReady(newValue);
	}

    internal void UpdateCalibrationAction(string newAction, string runningStatus)
    {
        if (NanoWellnessFlowDevice != null)
            NanoWellnessFlowDevice.UpdateCalibrationAction(newAction, runningStatus);
    }

	internal Pump4000_ModuleWellnessFlowDevice NanoWellnessFlowDevice
	{
		get
		{
			// On NCP_32 the nano unit is the only flow unit, in slot 0. On NCS_35 it is the second
			// unit, in slot 1.
			if (m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
				return m_wellnessModulesFlowUnit[0];
			else if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35)
				return m_wellnessModulesFlowUnit[1];
			else
				return null;
		}
	}

	/// <summary>
	/// blkIdx is 1-based, so 2 reads index 1. The result is null when that block is not a nano
	/// wellness block or the pump is not a nano type.
	/// </summary>
	internal Pump4000_ModuleNanoWellnessPumpBlock NanoWellnessBlock(int blkIdx)
	{
		if (m_Driver.PumpType == PumpModelVariantEnums.NCS_35 ||
			m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
			return m_wellnessModulesPumpBlock[blkIdx - 1] as Pump4000_ModuleNanoWellnessPumpBlock;
		else
			return null;
	}


	#region Storage
    ////
    private const string _SYM_PROP_FIRMWARE = "FirmwareVersion";  // @"Main.Info.FirmwareVersion";
    private const string _SYM_PROP_FPGAVERSION = "FPGAVersion"; // @"Main.Info.FPGAVersion";
    private const string _SYM_PROP_HEAD_TYPE = "HeadType"; // @"Main.Info.HeadType";
    private const string _SYM_ALARM =	"Alarm";	// @"Main.Control.Alarm";
    private const string _SYM_ALARM_OFF = "AlarmOff";	// @"Main.Control.AlarmOff";
    private const string _SYM_DISPLAY_BRIGHTNESS = "Brightness";	// @"Main.Display.Brightness";
    private const string _SYM_DISPLAY_CONTRAST  = "Contrast"; // @"Main.Display.Contrast";
    private const string _SYM_STANDBY  = "Standby"; // @"Main.Control.Standby";
    private const string _SYM_SET_FACTORY_DEFAULTS = "SetFactoryDefaults";	// @"Main.Control.SetFactoryDefaults";
    private const string _SYM_CLEAR_DISPLAY_ERROR = "ClearDisplayError"; // @"Main.Control.ClearDisplayError";

    private const int StatusUpdateInterval = 200;

    private IDDK m_DDK;
    private IDevice m_DDKMainDevice;
    private Pump4000_Driver m_Driver; //  could be really stored in this instance, even if every other module has a 
                                      // reference to it, it IS the instance that is carrying the configuration,
                                      // the explicit reference to the driver here is made to have consistency with 
                                      // the other modules

    private byte[] m_ioConfigurationFlags;
    #region main device

    /// <summary>
    /// Always two slots. Slot 1 is null unless the driver has two flow units.
    /// </summary>
    private IPump4000_FlowHandlerModule[] m_FlowHandlerModule;
    private Pump4000_ModuleNanoFlowHandler m_NanoFlowHandlerModule; // the same pointer in case of NCP-3200 and NCS-3500RS
    private Pump4000_ModuleEluentConsumption[,] m_eluentConsumption;
    private Pump4000_ModuleWasteConsumption[] m_wasteConsumption;
    private Pump4000_ModuleRearSeal m_backSealModule;
    private Pump4000_Channel[] m_pumpChannels;
    private Pump4000_ChannelDebug[] m_debugChl;
    private HPG4000_ModuleRelay[] m_rel;
    private Pump4000_ModuleInput[] m_inp;
    private Pump4000_ModuleDegasser m_degasserModule;
    private Pump4000_ModuleNanoOvenDevice m_ovenDevice;
    private Pump4000_ModuleColumn[] m_columnDevice;                // NCS-3500RS column compartments
    private Pump4000_ModuleValve[] m_valveModules;

    private IPump4000_Module[] m_debugModulesPumpBlock;
    // helpers for targeted communication
    private Pump4000_ModuleServiceFlowDevice[] m_serviceModuleFlowDevice;
    private Pump4000_ModuleServiceMainDevice m_serviceModuleMainDevice;
    private IPump4000_Module m_ServiceModuleOvenDevice;
    #endregion
    #region Predictive performance / wellness modules

    private IPump4000_Module[] m_wellnessModulesPumpBlock;
    private Pump4000_ModuleWellnessFlowDevice[] m_wellnessModulesFlowUnit;
    private Pump4000_ModuleWellnessMainDevice m_wellnessModuleMainDevice;
    private Pump4000_ModuleWellnessOvenDevice m_wellnessOvenDevice;
    #endregion

    #region Diagnostics modules

    private Pump4000_ModuleDiagnosticsHandler[] m_diagnosticModules;
    #endregion
    /// <summary>
    /// Holds every sub-module, in creation order.
    /// </summary>
    private Queue<IPump4000_Module> m_ModuleQueue;
    /// <summary>
    /// A non-generic Queue locked through SyncRoot. It is null outside the Connect–Disconnect
    /// window, and TaskSend and ProcessSendQueue check for that.
    /// </summary>
    private Queue m_SendQueue;
    /// <summary>
    /// Parameters are tried in this order by DistributeDeviceResponse, and the first match consumes
    /// the package.
    /// </summary>
    private Queue<IPump4000_Parameter> m_ParameterQueue;

    #region Main device specific variables

    private IStringProperty   m_prop_modelNo;
    private IIntProperty   m_prop_modelVariant;
    private IIntProperty	m_prop_HeadType;

    private Pump4000_ParameterString m_firmwareVersion;
    private Pump4000_ParameterString m_fpgaVersion;
    private Pump4000_ParameterString m_serialNumber;

    private IIntProperty m_prop_ready;

    private Pump4000_ParameterInt m_prop_Alarm;
    private ICommand      m_cmd_AlarmOff;
    private ICommand      m_cmd_ClearDisplayError;
    private ICommand      m_cmd_SetFactoryDefaults;

    private Pump4000_ParameterInt m_prop_Contrast;
    private Pump4000_ParameterInt m_prop_Brightness;
    private Pump4000_ParameterInt m_prop_Standby;

    //  Flow Calibration
    private bool m_bFlowCalibrationPending;
	#endregion
	#endregion
}
}
