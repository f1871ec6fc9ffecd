/*
 * Represents the GC oven as a driver device. Create builds the device, its property and command
 * symbols for the "GC" module, and an oven temperature ramp child module. Create must run before
 * Init, Connect and the firmware handlers, because they all read properties from that device. Init
 * adds constraint controllers that tie the temperature, cryostat and wait-ready properties
 * together and gate method download on the Start and Inject broadcasts. OnConnect turns the raw
 * integer firmware versions into display strings, and OnDisconnect zeroes them so the strings are
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using CmHelpers.ConstraintController;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using GcUtils;
using GcUtils.Modules;
using Brimerel.TRACE1110.Properties;
using Brimerel.TRACE1110.Utils;

namespace Brimerel.TRACE1110.Modules
{
	[Localizable(false)]
	internal class MainOven : TRACEModule
	{
		/// <summary>
		/// Module name passed to both symbol factories and shown in their failure messages.
		/// </summary>
		public readonly string Module = "GC";

		private readonly IDriverInfo m_DriverInfo;

		private IDDK m_DDK;
		private SymbolTable m_SymbolTable;
		private EnvironmentVariables m_EnvVariables;

		private OvenTemperatureRampModule m_TemperatureModule;
		/// <summary>
		/// Holds only the ramp module and is set in Create, so ChildModules falls back to the base
		/// list until Create has run.
		/// </summary>
		private List<IGcModule> m_MyChildModules;

		public MainOven(TRACE1110Driver driver, IDriverInfo driverInfo)
			: base(driver)
		{
			m_DriverInfo = driverInfo;
		}

		/// <summary>
		/// Returns null when either symbol factory fails, which leaves the ramp module, symbol
		/// table and child list unset, so callers must check the result before using the device.
		/// </summary>
		internal IDevice Create(IDDK cmDDK, string name, IDevice owner)
		{
			m_DDK = cmDDK;
			Device = cmDDK.CreateDevice(name, PropertyHelpText.HID_GC);
			Device.ImmediateNotReady = true;
			Device.AuditLevel = AuditLevel.None;

			if (owner != null)
			{
				Device.SetOwner(owner);
			}

			if (!Driver.PropSymbolFactory.CreateSymbols(Device, Module, -1))
			{
				Driver.DumpWithTime(String.Format(CultureInfo.InvariantCulture,
					"Symbol table creation (properties) failed for module \"{0}\".", Module));
				return null;
			}
			if (!Driver.CmdSymbolFactory.CreateSymbols(Device, Module, -1))
			{
				Driver.DumpWithTime(String.Format(CultureInfo.InvariantCulture,
												  "Symbol table creation (commands) failed for module \"{0}\".",
												  Module));
				return null;
			}

			// The ramp module is built and initialised on this oven device, so it needs the device
			// created above.
			m_TemperatureModule = new OvenTemperatureRampModule(Driver, m_DriverInfo, Device);
			m_TemperatureModule.Init(m_DriverInfo, Device);

			m_SymbolTable = Driver.GetOrCreateSymbolTableForDevice(Device);
			m_EnvVariables = Driver.GetOrCreateEnvironmentVariablesForDevice(Device);

			Driver.SetVariableValue(Device, "Temperature.RampNo", 1.0);

			m_MyChildModules = new List<IGcModule>();

			if (m_TemperatureModule != null)
			{
				m_MyChildModules.Add(m_TemperatureModule);
			}
			return Device;
		}

		/// <summary>
		/// Derives the text version from the integer by dividing by 100 and formatting with two
		/// decimals, so 123 becomes "1.23". An integer of zero or below gives an empty string.
		/// Nothing changes when either property is missing or the integer has no value.
		/// </summary>
		private void SynchronizeFirmwareProperty(string firmwareProperty, string firmwareTextProperty)
		{
			var stringProp =
				Driver.GetProperty(DDKDevice, string.Empty, firmwareTextProperty) as IStringProperty;

			var intProp =
				Driver.GetProperty(DDKDevice, string.Empty, firmwareProperty) as IIntProperty;

			if (stringProp != null && intProp != null)
			{
				// update the firmware version string depending on the value of the integer value.
				if (intProp.Value.HasValue)
				{
					double version = intProp.Value.Value / 100.0;
                    if (version < 0.001)
					{
						stringProp.Update(String.Empty);
					}
					else
					{
						stringProp.Update(version.ToString("F2", CultureInfo.InvariantCulture));
					}
				}
			}
		}

		/// <summary>
		/// Writing 0 makes a later SynchronizeFirmwareProperty call produce an empty version
		/// string.
		/// </summary>
		private void ClearFirmwareProperty(string firmwareProperty)
		{
			var intProp = 
                Driver.GetProperty(Device, string.Empty, firmwareProperty) as IIntProperty;

			if (intProp != null)
			{
				intProp.Update(0);
			}
		}

		private void ClearFirmwareProperties()
		{
			ClearFirmwareProperty("FirmwareVersionInt");
			ClearFirmwareProperty("TouchPanelVersionInt");
			ClearFirmwareProperty("ADCardFirmwareVersionInt");
		}

		private void SynchronizeFirmwareProperties()
		{
			SynchronizeFirmwareProperty("FirmwareVersionInt", "FirmwareVersion");
			SynchronizeFirmwareProperty("TouchPanelVersionInt", "TouchPanelVersion");
			SynchronizeFirmwareProperty("ADCardFirmwareVersionInt", "ADCardFirmwareVersion");
		}

		internal void OnConnect()
		{
			SynchronizeFirmwareProperties();
		}

		/// <summary>
		/// Clearing must come before synchronizing, because the zeros written first are what make
		/// each version string empty.
		/// </summary>
		internal void OnDisconnect()
		{
		    try
		    {
                ClearFirmwareProperties();
                SynchronizeFirmwareProperties();
            }
		    catch (NullReferenceException)
		    {
		        // Ignore uninitialized firmware properties
		    }
		}

		public override IDevice DDKDevice
		{
			get { return Device; }
		}

		public override IEnumerable<IGcModule> ChildModules
		{
			get 
			{
				if (m_MyChildModules != null)
				{
					return m_MyChildModules;
				}
				return base.ChildModules;
			}
		}

		/// <summary>
		/// Both variables are filled before base.Connect runs, taking their values from the
		/// StartCryo and CryoCtrl property symbols.
		/// </summary>
		public override bool Connect()
		{
			// set direct values
			Driver.SetVariableValue(Device, "Temperature",
				Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "StartCryo",
																   SymbolType.IntProperty));
			Driver.SetVariableValue(Device, "Status",
				Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "CryoCtrl",
																   SymbolType.IntProperty));
			return base.Connect();
		}

		/// <summary>
		/// AddConstraintControllers reads properties of Device, so Create must have run before
		/// Init.
		/// </summary>
		public override void Init(IDriverInfo driver, IDevice owner)
		{
			base.Init(driver, owner);
			AddConstraintControllers();
		}

		/// <summary>
		/// Each controller is added only when its properties exist. The list passed to the final
		/// download controller collects the temperature set point, the cryo pair, every wait-ready
		/// property found and the oven fan. Properties left out of that list are not governed by
		/// it.
		/// </summary>
		private void AddConstraintControllers()
		{
			// TEMP: 'Temperature'. Two properties.
			IProperty tempRead = Driver.GetProperty(Device, "Temperature", StandardPropertyID.Value);
			IProperty tempSetP = Driver.GetProperty(Device, "Temperature",
				StandardPropertyID.SetPoint);
			var tempReady = Driver.GetProperty(Device, string.Empty, "WaitForOvenTempReady")
								   as IIntProperty;
			var cryoStatus = Driver.GetProperty(Device, string.Empty, "CryoCtrl") as IIntProperty;
			var cryoSetP = Driver.GetProperty(Device, string.Empty, "StartCryo");
			var ovenFan = Driver.GetProperty(Device, string.Empty, "OvenFan");

			var controlledStateMachines = new List<IProperty>();

			if (tempRead != null && tempSetP != null)
			{
				// Requirement: 
				// Temp should be within its Min/Max range.
				var cc1 = new MinMaxConstraintController(tempRead, tempSetP);
				ConstraintControllers.Add(cc1);

				controlledStateMachines.Add(tempSetP);
			}
			// A missing oven-ready wait fails semantic checks and sample runs but never manual
			// execution, and the handler also writes a specific audit message.
			// The oven's set point is its Nominal temperature; the symbol table has no SetPoint.
			IProperty tempNominal = Driver.GetProperty(Device, "Temperature", StandardPropertyID.Nominal);
			if (tempNominal != null && tempReady != null)
			{
                // Requirement: 
                // WaitForOvenTempReady should be used wit TEMP setpoint.
                var cc1 = new ControllerSetPointConstraintController(tempReady, tempNominal)
                {
                    FailOnManualExecution = false,
                    FailOnSampleExecution = true,
                    FailOnSemanticCheck = true,
                    AuditLevel = AuditLevel.Error
                };
                // Only this controller writes an extra audit message on failure; the cryo
                // controller below has the same failure settings but no handler.
                cc1.ConstraintCheckFailed += WaitOvenTempReadyConstraintCheckFailed; 
                ConstraintControllers.Add(cc1);
			}

			// CRYOSTAT: "StartCryo" and "WaitForCryoTempReady".
			if (cryoSetP != null && cryoStatus != null)
			{
				// Requirement: 
				// WaitForCryoTemp should be used wit StartCryo setpoint.
				var cc1 = new ControllerSetPointConstraintController(cryoStatus, cryoSetP)
				{
					FailOnManualExecution = false,
					FailOnSampleExecution = true,
					FailOnSemanticCheck = true,
					AuditLevel = AuditLevel.Error
				};
				ConstraintControllers.Add(cc1);

				controlledStateMachines.Add(cryoSetP);
				controlledStateMachines.Add(cryoStatus);
			}

            // These wait-ready properties are looked up with a null part name, unlike the
            // string.Empty used above, and each one only joins the download list.
            var injTempReady = Driver.GetProperty(Device, null, "WaitForInjTempReady");
            if (injTempReady != null)
                controlledStateMachines.Add(injTempReady);

            var detTempReady = Driver.GetProperty(Device, null, "WaitForDetTempReady");
            if (detTempReady != null)
                controlledStateMachines.Add(detTempReady);

            var injGasFlowReady = Driver.GetProperty(Device, null, "WaitForInjGasFlowReady");
            if (injGasFlowReady != null)
                controlledStateMachines.Add(injGasFlowReady);

            var detGasFlowReady = Driver.GetProperty(Device, null, "WaitForDetGasFlowReady");
            if (detGasFlowReady != null)
                controlledStateMachines.Add(detGasFlowReady);

            var auxTempReady = Driver.GetProperty(Device, null, "WaitForAuxTempReady");
            if (auxTempReady != null)
                controlledStateMachines.Add(auxTempReady);

            var flameReady = Driver.GetProperty(Device, null, "WaitForFlameReady");
            if (flameReady != null)
                controlledStateMachines.Add(flameReady);


            if (ovenFan != null)
                controlledStateMachines.Add(ovenFan);


			// A single controller covers all collected properties and is tied to the Start and
			// Inject broadcasts. It is added even when the list is empty.
			ConstraintControllers.Add(
				new PropertyStepsReadyForDownloadController(new Collection<Broadcast> {Broadcast.Start, Broadcast.Inject},
					controlledStateMachines.ToArray()));
		}

        /// <summary>
        /// Writes the missing-WaitForOvenTempReady warning at error level on this device, and does
        /// nothing when Device is null.
        /// </summary>
        private void WaitOvenTempReadyConstraintCheckFailed(object sender, ConstraintFailedEventArgs e)
        {
            if (Device != null)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Warning_WaitForOvenTempReadyMissing); 
            }
        }
	}
}
