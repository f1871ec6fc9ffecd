using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;

using System.Windows.Forms;
using System.Text;
using CmHelpers;
using GcUtils;
using TRACE1110Utils;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using Resources = TRACE1110ConfigUI.Properties.Resources;
using static CmHelpers.UnitConversion;
using System.Diagnostics.CodeAnalysis;
using GcUtils.ConfigurationHelper;
using System.Text.RegularExpressions;
using GcUtils.Defines;

namespace TRACE1110ConfigUI
{
	[DriverID("Brimerel.TRACE1110")]
	[CustomIcon("TRACE1110.bmp")]
	public partial class ConfigurationDialog : Form, IConfigurationPlugin, IConfigurationDescriptors
	{
		#region Members

		private readonly HelpManager m_HelpManager = new HelpManager();

		// device templates used to manage modules added/removed via buttons
		private readonly Dictionary<DetectorType, TRACE1110DetectorConfig> m_DetectorTemplates =
			new Dictionary<DetectorType, TRACE1110DetectorConfig>();
		private readonly Dictionary<InletType, TRACE1110InletConfig> m_InletTemplates =
			new Dictionary<InletType, TRACE1110InletConfig>();

		private readonly ConfigHelper m_CfgHelper;
		private TRACE1110Config m_Cfg;
		private string m_CfgString;
		private IConfigSendReceive m_SendReceive;

		public String DemoSerialNumber = "Simulation123";	// used to generate configuration reports
		public String DemoFirmwareVersion = "Simulation";	// used to generate configuration reports

		// used to test if name contains illegal characters;
		// first character cannot be a digit, characters can be alphanumeric or underscore
		private readonly Regex m_ModuleNameRegex;

		// Max 28 characters so that we can prepend "Station-#-" and prefix with 'Zzz-' to force module to bottom of driver list.
		// Otherwise our drivers end up intermingled with non-Brimerel drivers because of our name formatting.
		// "Zzz-" keeps us at the bottom of the module list as some of our module names begin with P or M.
		// "Station #-"used to be prepended by the driver to get the module name
		// by removing this as of 8.0.2,  Max 24 is okay.
		const int MaxModuleNameLength = 24;

		#endregion

		#region Construction
		public ConfigurationDialog()
		{
			m_CfgHelper = new ConfigHelper();
			// A match means the name is invalid. It matches a leading digit or any character
			// outside letters, digits, underscore and percent. For example "1FID" and "FID-A"
			// match and are rejected, while "FID_A" and "FID%2" do not match and pass.
			m_ModuleNameRegex = new Regex(@"^\d|[^a-zA-Z0-9_%]");

			HelpRequested += OnHelpRequested;
			Closing += OnFormClosing;

			InitializeComponent();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Return a copy of the returned configuration.
		/// </summary>
		public TRACE1110Config Config { get { return m_Cfg; } }

		/// <summary>
		/// The sendreceive interface passed to the configuration plugin. 
		/// Used to communicate directly with the driver and to check the
		/// driver's DebugMode setting.
		/// </summary>
		public IConfigSendReceive ConfigSendReceive { get { return m_SendReceive; } }

		public List<ModuleConfig> AllModules { get { return GetModules(false); } }

		List<ModuleConfig> InUseModules { get { return GetModules(true); } }

		/// <summary>
		/// Whether Debug mode has been selected in driver properties
		/// </summary>
		internal bool IsDebugModeActive { get; private set; }

		public List<InletType> SupportedInletTypes
		{
			get { return Config.SupportedInletTypes; }
		}

		public List<DetectorType> SupportedDetectorTypes
		{
			get
			{
				// do not show MS if debug mode is not active.
				return Config.SupportedDetectorTypes.FindAll(det => IsDebugModeActive || (det != DetectorType.MassSelective));
			}
		}

		public List<AuxHeater> SupportedAuxHeaterTypes
		{
			get { return Config.SupportedAuxHeaterTypes; }
		}

		/// <summary>
		/// Returns the set of available channel numbers based on the
		/// selected device types and assigned channels
		/// </summary>
		/// <returns></returns>
		public HashSet<ChannelNumber> GetAvailableChannelNumbers()
		{
			var result = new HashSet<ChannelNumber>();

			// start with all possible channel numbers for the selected config
			foreach (var channelNo in Config.SupportedChannels)
			{
				result.Add(channelNo);
			}

			// remove any that have already been assigned
			foreach (var detectorConfig in m_Cfg.InstalledDetectorConfigs)
			{
				if (detectorConfig.IsUsed)
				{
					result.Remove(detectorConfig.ChannelNumber);
				}
			}

			// allow zero to be selected
			result.Add(ChannelNumber.None);

			return result;
		}

		/// <summary>
		/// Returns the set of available EPC numbers based on the
		/// selected device types and assigned EPCs
		/// </summary>
		/// <returns></returns>
		public HashSet<EPCNumber> GetAvailableEPCs()
		{
			var result = new HashSet<EPCNumber>();

			// start with all possible channel numbers for the selected config
			foreach (EPCNumber epcNo in Enum.GetValues(typeof(EPCNumber)))
			{
				result.Add(epcNo);
			}

			// remove any that have already been assigned
			foreach (var detectorConfig in m_Cfg.InstalledDetectorConfigs)
			{
				if (detectorConfig.IsUsed && detectorConfig.HasEpc)
				{
					result.Remove(detectorConfig.AirCellEPCNumber);
					result.Remove(detectorConfig.FuelEPCNumber);
					result.Remove(detectorConfig.MakeupEPCNumber);
					result.Remove(detectorConfig.UtilEPCNumber);
				}
			}

			// remove any that have already been assigned
			foreach (var inletConfig in m_Cfg.InstalledInletConfigs)
			{
				if (inletConfig.IsUsed && inletConfig.HasEpc)
				{
					// For a valve oven only the four aux EPCs are taken out of the set. EPCNumber
					// and SplitEPCNumber are left in.
					if (inletConfig is ValveOvenConfig)
					{
						var valveOven = (ValveOvenConfig)inletConfig;
						result.Remove(valveOven.AuxAEPCNumber);
						result.Remove(valveOven.AuxBEPCNumber);
						result.Remove(valveOven.AuxCEPCNumber);
						result.Remove(valveOven.AuxDEPCNumber);
					}
					else
					{
						result.Remove(inletConfig.EPCNumber);
						result.Remove(inletConfig.SplitEPCNumber);
					}
				}
			}

			// allow zero to be selected
			result.Add(EPCNumber.None);

			return result;
		}

		/// <summary>
		/// Returns/Sets the configuration string based on settings on this instance
		/// of the configuration form
		/// </summary>
		/// <returns></returns>
		public string Configuration
		{
			get
			{
				// The edited configuration is merged back into the string received in the setter,
				// so the setter must have run first.
				return m_CfgHelper.SetConfiguration(m_CfgString, m_Cfg);
			}
			set
			{
				m_CfgString = value;
				// The raw string is kept because the getter writes back into it.
				m_Cfg = m_CfgHelper.ExtractConfiguration(value);
			}
		}
		#endregion

		#region IConfigurationDescriptors Members

		public string ConfigurationReport
		{
			get
			{
				// m_InstrumentInfo stays null until InstrumentConfiguration is set.
				return ReportGenerator.GetReport(m_Cfg, m_InstrumentInfo);
			}
		}

		#endregion

		#region IConfigurationPlugin Members

		/// <summary>
		/// This plugin's job is to set the configuration.  To set the configuration, we first have to get the
		/// driver's configuration.  In order to do that, we have to take what it gave us originally and send it
		/// back using the sendreceive interface.  Therefore, we need to store the driver configuration's configuration
		/// string in the ShowConfigurationDialog, SendReceive it and update our display accordingly before
		/// showing our form.
		/// </summary>
		/// <param name="configDriverExchange"></param>
		/// <returns></returns>
		public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
		{
			// "Debug Mode" active in driver properties
			IsDebugModeActive = configDriverExchange.DebugMode;

			// remember send/receive - needed by "Get Config" button
			m_SendReceive = (IConfigSendReceive) configDriverExchange;

			// instantiate devices and templates
			SetupDeviceTemplates();

			// Setup Unit type from .Net/Torrerix Locale
			SynchronisePressureUnits();

			// Setup the UI from the .Net Configuration
			SetupDataBindings();

			// enable/disable tab pages
			UpdateTabPageState();

			// show configuration panel
			if (ShowDialog(configDriverExchange.ParentWindow) == DialogResult.OK)
			{
				if (m_Cfg != null)
				{
					// clear initial config flag
					m_Cfg.InitialConfiguration = false;

					// tell driver whether or not it should be in debug mode
					m_Cfg.IsDriverRunningInDebugMode = IsDebugModeActive;
				}

				// update EPC's to reflect change in gas type to none
				PerformFinalUpdates();

				// A failed push is only shown in a message box, and this method still returns true
				// once OK was pressed.
				SendConfiguration();
			}

			// On Cancel nothing is pushed and false is returned.
			return DialogResult == DialogResult.OK;
		}

		public string ConnectInfo
		{
            get
            {
            	if (Config.OperationMode == OperationMode.DemoInEmulator)
            	{
            		return Resources.DemoMode;
            	}

            	if (Config.OperationMode == OperationMode.DemoWrite)
            	{
            		// In DemoWrite the serial port is appended directly after the resource text.
            		return Resources.DemoWrite + m_Cfg.SerialPort;
            	}
            	return m_Cfg.SerialPort;
			}
		}


		public string InstrumentInfo(InstrumentID instrument)
		{
			// Always returns an empty string, whatever instrument is passed.
			return string.Empty;
		}

		#endregion

		#region SendReceive

		/// <summary>
		/// Asks the driver for it's current configuration using a sendreceive request.
		/// </summary>
		private void GetConfiguration()
		{
			// prepare request
			var request = new SendReceiveRequest
			              	{
			              		RequestType = SendReceiveRequestType.GetConfig,
			              		Config = m_Cfg
			              	};

			// serialize the request
			var helper = new SendReceiveHelper();
			string requestString = helper.Serialize(request);

			// send the request
			string responseString;
			m_SendReceive.SendReceiveEx(requestString, out responseString);

			// check error
			if (string.IsNullOrEmpty(responseString))
			{
				// The current configuration is kept unchanged when the driver gives no response.
				MessageBox.Show(this, Resources.Err_FailedToCommunicateWithDriver);
				return;
			}

			// deserialize the response
			SendReceiveRequest response = helper.Deserialize(responseString);

			if (response.Success)
			{
				// retrieve the configuration from the driver
				m_Cfg = response.Config;

				// should always have simulation data
				if (m_Cfg.OperationMode == OperationMode.DemoInEmulator)
				{
					// In DemoInEmulator mode the driver's serial number and firmware version are
					// replaced with the demo values, and SendConfiguration later pushes that
					// serial back.
					m_Cfg.OvenConfig.SerialNumber = DemoSerialNumber;
					m_Cfg.OvenConfig.FirmwareVersion = DemoFirmwareVersion;
				}

				// change all pressure based device configs to use what the plugin uses (in case
				// the unit changed between send/receives)
				SynchronisePressureUnits();

				// inform user if unsupported modules were returned in the configuration
				if (ContainsCfgUnsupportedModules)
				{
					MessageBox.Show(this, Resources.GetConfigurationSuccessShowWarningForUnsupportedModules);
				}
				else
				{
					MessageBox.Show(this, Resources.GetConfigurationSuccess);
				}
				
				SetupDataBindings();

				UpdateDialogAfterSendReceive();
			}
			else
			{
				MessageBox.Show(this, response.ErrorMessage);
			}
		}

		/// <summary>
		/// Sends our current configuration to the driver using a sendreceive request.
		/// </summary>
		private void SendConfiguration()
		{
			// ensure that we push the serial generated through GetConfig. Otherwise
			// we will see non-unique serial numbers in the DemoMode study methods
			// due to fresh instances of the DemoConfigurationDialog. There should be
			// only a single SN per system.
			if (m_Cfg.OperationMode == OperationMode.DemoInEmulator)
			{
				// Only the firmware version is reset here. The serial number from the last Get
				// Config is left as it was.
				m_Cfg.OvenConfig.FirmwareVersion = DemoFirmwareVersion;
			}
		
			// prepare request
			var request = new SendReceiveRequest
			              	{
			              		RequestType = SendReceiveRequestType.PushConfig,
			              		Config = m_Cfg
			              	};

			// serialize the request
			var helper = new SendReceiveHelper();
			string requestString = helper.Serialize(request);

			// send the request
			string responseString;
			m_SendReceive.SendReceiveEx(requestString, out responseString);

			// check error
			if (string.IsNullOrEmpty(responseString))
			{
				MessageBox.Show(this, Resources.Err_FailedToCommunicateWithDriver);
				return;
			}

			// deserialize the response
			SendReceiveRequest response = helper.Deserialize(responseString);

			if (!response.Success)
			{
				MessageBox.Show(response.ErrorMessage);
			}
		}

		#endregion SendReceive

		#region Device Tabs

		/// <summary>
		/// Update the tab pages to reflect changes in the configuration to help
		/// the user focus on the appropriate settings.
		/// </summary>
		internal void UpdateTabPageState()
		{
			// update inlets
			// this includes enabling/disabling tab pages
			inletControl1.UpdateTabPageEnabledState();
			inletControl2.UpdateTabPageEnabledState();
			inletControl3.UpdateTabPageEnabledState();
			inletControl4.UpdateTabPageEnabledState();

			// update detectors
			// this includes enabling/disabling tab pages
			detectorControl1.UpdateTabPageEnabledState();
			detectorControl2.UpdateTabPageEnabledState();
			detectorControl3.UpdateTabPageEnabledState();
			detectorControl4.UpdateTabPageEnabledState();

			// force immediate update of tab page status
			Invalidate(true);
		}

		/// <summary>
		/// Re-evaluates the enabled state of the tabs and controls on the {tabPages}
		/// Should be fired once send-receive operation is completed.
		/// </summary>
		private void UpdateDialogAfterSendReceive()
		{
			// enable/disable controls
			inletControl1.EnableDisableControlsAfterGetConfig();
			inletControl2.EnableDisableControlsAfterGetConfig();
			inletControl3.EnableDisableControlsAfterGetConfig();
			inletControl4.EnableDisableControlsAfterGetConfig();

			detectorControl1.EnableDisableControlsAfterGetConfig();
			detectorControl2.EnableDisableControlsAfterGetConfig();
			detectorControl3.EnableDisableControlsAfterGetConfig();
			detectorControl4.EnableDisableControlsAfterGetConfig();

			auxiliaryHeatersControl1.EnableDisableControlsAfterGetConfig();
			relaysControl1.EnableDisableControlsAfterGetConfig();

			UpdateTabPageState();
		}

		/// <summary>
		/// Returns the configuration to use as a template when a particular device
		/// type is selected.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public TRACE1110DetectorConfig GetDeviceTemplate(DetectorType type)
		{
			// Throws KeyNotFoundException for a type with no supported config. Templates exist
			// only after SetupDeviceTemplates has run.
			return m_DetectorTemplates[type];
		}

		public TRACE1110InletConfig GetDeviceTemplate(InletType type)
		{
			return m_InletTemplates[type];
		}

		/// <summary>
		/// Sets up a dictionary by device type of configuration templates.  This is
		/// so that when the user selects the device type from a dropdown, we can change
		/// the appropriate tab page easily.
		/// </summary>
		private void SetupDeviceTemplates()
		{
			m_DetectorTemplates.Clear();
			m_InletTemplates.Clear();

			// Each template is a Clone of a supported config, keyed by type. A later config of the
			// same type overwrites an earlier one.
			m_Cfg.SupportedDetectorConfigs.ForEach(det => m_DetectorTemplates[det.Type] =
				(TRACE1110DetectorConfig)det.Clone());
			m_Cfg.SupportedInletConfigs.ForEach(inlet => m_InletTemplates[inlet.Type] =
				(TRACE1110InletConfig)inlet.Clone());
		}
		#endregion

		#region UI Event Handlers

		private void OnButtonHelpClick(object sender, EventArgs e)
		{
			m_HelpManager.CallHelpSystem(Handle, GetCurrentHelpTopic());
		}

		private void OnButtonGetClick(object sender, EventArgs e)
		{
			bool performGet = true;
			// The channel-reset warning is skipped in DemoInEmulator mode. In other modes,
			// answering No cancels the request.
			if (!IsDemoModeActive)
			{
				// scan through the tabs for devices, check if assigned to a channel
				string assignedDetectors = GetAssignedChannelDetectorList();
				if (assignedDetectors.Length != 0)
				{
					// warn user
					var message = string.Format(Resources.WARN_ChannelNumbersWillBeSetToNone, assignedDetectors);
					performGet = MessageBox.Show(this, message,
						@"Channels", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
				}
			}

			if (performGet)
			{
				GetConfiguration();
			}
		}

		private void OnFormClosing(object sender, CancelEventArgs e)
		{
			// check that settings before closing
			if (DialogResult == DialogResult.OK)
			{
				// check that device settings have been entered correctly
				if (!ValidateConfiguration())
				{
					// cancel closing
					e.Cancel = true;
					// Validation failed, so the dialog stays open and the missing-channel prompt
					// is not shown.
					return;
				}

				// check for missing channel assignments (needs to be valid and have been validated already)
				e.Cancel = CheckMissingChannelAssignments();
			}
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			m_HelpManager.CallHelpSystem(Handle, GetCurrentHelpTopic());
		}
		#endregion

		#region Validation

		/// <summary>
		/// Checks the given module name is valid (contains valid characters)
		/// </summary>
		public bool CheckModuleNameIsValid(ModuleConfig module, out string error)
		{
			// Empty is tested first so the regex never gets null. Length is tested last, so "1"
			// fails as invalid rather than as too long.
			if (string.IsNullOrEmpty(module.ModuleName))
			{
				error = Resources.ERR_ModuleMustHaveName;
			}
			else if (m_ModuleNameRegex.IsMatch(module.ModuleName))
			{
				error = Resources.ERR_NameInvalid;
			}
			else if (module.ModuleName.Length > MaxModuleNameLength)
			{
				error = Resources.ERR_NameTooLong;
			}
			else
			{
				error = null;
			}
			return (error == null);
		}

		/// <summary>
		/// Checks that all in-use modules have names that are valid (contain legal chars)
		/// and that they are not too long.
		/// </summary>
		/// <returns></returns>
		private bool CheckAllModulesHaveValidNames()
		{
			// check if any in use module has an empty name
			ModuleConfig module = InUseModules.Find(mod => string.IsNullOrEmpty(mod.ModuleName));
			// The empty-name check runs first so that the regex and Length calls below never see a
			// null name. Each rule is checked across all modules before the next rule, and only
			// the first failure is reported.
			if (module != null)
			{
				MessageBox.Show(this, string.Format(Resources.ERR_ModuleNoName, GetModuleType(module)));
				return false;
			}

			// check if any in use module has name that contains illegal characters
			module = InUseModules.Find(mod => m_ModuleNameRegex.IsMatch(mod.ModuleName));
			if (module != null)
			{
				MessageBox.Show(this, string.Format(Resources.ERR_ModuleNameInvalid, module.ModuleName, GetModuleType(module)));
				return false;
			}

			// check if any in use module has a name that is too long
			module = InUseModules.Find(mod => mod.ModuleName.Length > MaxModuleNameLength);
			if (module != null)
			{
				MessageBox.Show(this, string.Format(Resources.ERR_ModuleNameTooLong, module.ModuleName, GetModuleType(module)));
				return false;
			}

			return true;
		}

		public bool CheckAllModuleNamesUnique()
		{
			bool result = true;
			foreach (ModuleConfig module in InUseModules)
			{
				ModuleConfig other;
				if (!CheckModuleNameUnique(module, out other))
				{
					result = false;
					MessageBox.Show(this, string.Format(Resources.ERR_NamesNotUnique,
						GetModuleType(module), module.ModuleName, GetModuleType(other), other.ModuleName));
					// Stops at the first clash, so only one conflicting pair is shown per attempt.
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the list of in-use modules.
		/// </summary>
		/// <param name="isUsedOnly">if true then only used modules are returned; false returns all modules
		/// configured/stored in the driver.</param>
		/// <returns></returns>
		private List<ModuleConfig> GetModules(bool isUsedOnly)
		{
			// The order is inlets, oven, detectors, relays, then aux heaters, and a null list is
			// skipped. Each call builds a new list.
			var results = new List<ModuleConfig>();

			if (Config.InstalledInletConfigs != null)
			{
				Config.InstalledInletConfigs.FindAll(mod => mod.IsUsed ||
														   !isUsedOnly).ForEach(results.Add);
			}
			if (Config.OvenConfig != null)
			{
				if (!isUsedOnly || Config.OvenConfig.IsUsed)
				{
					results.Add(Config.OvenConfig);
				}
			}
			if (Config.InstalledDetectorConfigs != null)
			{
				Config.InstalledDetectorConfigs.FindAll(mod => mod.IsUsed ||
															   !isUsedOnly).ForEach(results.Add);
			}
			if (Config.InstalledRelayConfigs != null)
			{
				Config.InstalledRelayConfigs.FindAll(mod => mod.IsUsed ||
															!isUsedOnly).ForEach(results.Add);
			}
			if (Config.InstalledAuxTempConfigs != null)
			{
				Config.InstalledAuxTempConfigs.FindAll(mod => mod.IsUsed ||
															  !isUsedOnly).ForEach(results.Add);
			}
			return results;
		}

		private bool CheckModuleNameUnique(ModuleConfig module, out ModuleConfig other)
		{
			// ReferenceEquals keeps a module from clashing with itself. The comparison ignores
			// case, so "FID" and "fid" conflict. Only in-use modules count as the other party,
			// although the module passed in need not be in use.
			other = InUseModules.Find(mod =>
									  !ReferenceEquals(mod, module) &&
									  string.Compare(mod.ModuleName, module.ModuleName, StringComparison.InvariantCultureIgnoreCase) == 0);
			return other == null;
		}

		public bool CheckModuleNameUnique(ModuleConfig module, out string error)
		{
			ModuleConfig conflictingModule;
			if (!CheckModuleNameUnique(module, out conflictingModule))
			{
				error = string.Format(Resources.ERR_NameNotUnique, GetModuleType(conflictingModule));
				return false;
			}
			error = null;
			return true;
		}

		private bool CheckEPCNo(List<EPCNumber> duplicates, ModuleConfig module, PropertyConfig propertyConfig, EPCNumber epc)
		{
			// check for config where there is an EPC no
			// this catches tri-loop too
			if ((propertyConfig != null) && (epc != EPCNumber.None))
			{
				// check for duplicate
				if (duplicates.Contains(epc))
				{
					// display error for first occurrence detected
					MessageBox.Show(this, string.Format(Resources.ERR_DuplicateEpcNo, module.ModuleName));
					return false;
				}
				// update list
				duplicates.Add(epc);
			}
			return true;
		}

		public bool CheckEPCNos()
		{
			var existing = new List<EPCNumber>(10);
			bool result = true;
			foreach (TRACE1110InletConfig inletConfig in m_Cfg.InstalledInletConfigs)
			{ 
				if (inletConfig.IsUsed && inletConfig.HasEpc)
				{
					// The && short-circuits, so after the first duplicate no further CheckEPCNo
					// calls run and only one message appears.
					result = result && CheckEPCNo(existing, inletConfig, inletConfig.FlowConfig, inletConfig.EPCNumber);
					result = result && CheckEPCNo(existing, inletConfig, inletConfig.SplitFlowConfig, inletConfig.SplitEPCNumber);

					if (inletConfig is ValveOvenConfig)
					{
						var valveOven = (ValveOvenConfig)inletConfig;
						result = result && CheckEPCNo(existing, valveOven, valveOven.AuxAPressureConfig, valveOven.AuxAEPCNumber);
						result = result && CheckEPCNo(existing, valveOven, valveOven.AuxBPressureConfig, valveOven.AuxBEPCNumber);
						result = result && CheckEPCNo(existing, valveOven, valveOven.AuxCPressureConfig, valveOven.AuxCEPCNumber);
						result = result && CheckEPCNo(existing, valveOven, valveOven.AuxDPressureConfig, valveOven.AuxDEPCNumber);
					}
				}
			}

			foreach (TRACE1110DetectorConfig detectorConfig in m_Cfg.InstalledDetectorConfigs)
			{
				if (detectorConfig.IsUsed && detectorConfig.HasEpc)
				{
					result = result && CheckEPCNo(existing, detectorConfig, detectorConfig.FuelFlowConfig, detectorConfig.FuelEPCNumber);
					result = result && CheckEPCNo(existing, detectorConfig, detectorConfig.UtilFlowConfig, detectorConfig.UtilEPCNumber);
					result = result && CheckEPCNo(existing, detectorConfig, detectorConfig.MakeUpFlowConfig, detectorConfig.MakeupEPCNumber);
					result = result && CheckEPCNo(existing, detectorConfig, detectorConfig.AirCellFlowConfig, detectorConfig.AirCellEPCNumber);
				}
			}

			return result;
		}

		public bool CheckGasTypes()
		{
			// check that purge gas has been selected if in use
			foreach (TRACE1110InletConfig inlet in m_Cfg.InstalledInletConfigs)
			{
				if (inlet.IsUsed && inlet.HasEpc)
				{
					// A gas type is required only when the inlet has a flow config and an EPC
					// assigned. An inlet with EPC None may keep GasType.None.
					if ((inlet.FlowConfig != null) && ((inlet.UsedGasType == GasType.None) && inlet.EPCNumber != EPCNumber.None))
					{
						MessageBox.Show(this, string.Format(Resources.ERR_MissingGasType, inlet.ModuleName));
						return false;
					}
				}
			}

			// make sure you specify the hydrogen gas type for flame detectors.
			foreach (TRACE1110DetectorConfig detector in m_Cfg.InstalledDetectorConfigs)
			{
				if (detector.IsUsed && detector.HasEpc)
				{
					// Only the util and makeup flows are checked here. Fuel and air-cell gas types
					// are not checked.
					if (detector.UtilFlowConfig != null)
					{
						if ((detector.SelectedUtilFlowGasType == GasType.None) && (detector.UtilEPCNumber != EPCNumber.None))
						{
							MessageBox.Show(this, string.Format(Resources.ERR_MissingGasType, detector.ModuleName));
							return false;
						}
					}
					if (detector.MakeUpFlowConfig != null)
					{
						if ((detector.SelectedMakeUpFlowGasType == GasType.None) && (detector.MakeupEPCNumber != EPCNumber.None))
						{
							MessageBox.Show(this, string.Format(Resources.ERR_MissingGasType, detector.ModuleName));
							return false;
						}
					}
				}
			}

			return true;
		}

		private string GetAssignedChannelDetectorList()
		{
			StringBuilder list = new StringBuilder();

			foreach (TRACE1110DetectorConfig detectorConfig in m_Cfg.InstalledDetectorConfigs)
			{
				// NotInstalled, mass selective and methanizer detectors are never listed. Each
				// entry starts with "\r -" so it shows as a separate line inside the message, and
				// an empty string means none were found.
				if (detectorConfig.IsUsed && detectorConfig.ChannelNumber != ChannelNumber.None
				    && detectorConfig.Type != (DetectorType.NotInstalled)
				    && detectorConfig.Type != DetectorType.MassSelective
				    && detectorConfig.Type != DetectorType.Methanizer)
				{
					list.Append("\r -");
					list.Append(detectorConfig.ModuleName);
				}
			}
			return list.ToString();
		}

		private string GetMissingChannelDetectorList()
		{
			StringBuilder list = new StringBuilder();

			foreach (TRACE1110DetectorConfig detectorConfig in m_Cfg.InstalledDetectorConfigs)
			{
				if (detectorConfig.IsUsed && detectorConfig.ChannelNumber == ChannelNumber.None
				    && detectorConfig.Type != (DetectorType.NotInstalled)
				    && detectorConfig.Type != DetectorType.MassSelective
				    && detectorConfig.Type != DetectorType.Methanizer)
				{
					list.Append("\r -");
					list.Append(detectorConfig.ModuleName);
				}
			}
			return list.ToString();
		}

		public bool CheckMissingChannelAssignments()
		{
			bool performClose = false;

			// check for detectors that are missing a channel assignment
			string missingDetectors = GetMissingChannelDetectorList();
			if (missingDetectors.Length != 0)
			{
				var message = string.Format(Resources.ERR_MissingChannel, missingDetectors);
				performClose = MessageBox.Show(this, message,
					@"Channels", MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning) == DialogResult.No;
			}

			return performClose;
		}

		public bool CheckDuplicateChannelAssignments()
		{
			var channels = new List<ChannelNumber>(3);
			foreach (TRACE1110DetectorConfig detectorConfig in m_Cfg.InstalledDetectorConfigs)
			{
				// Channel None may repeat, and any other channel may be used by only one in-use
				// detector.
				if (detectorConfig.IsUsed && detectorConfig.ChannelNumber != ChannelNumber.None)
				{
					if (channels.Contains(detectorConfig.ChannelNumber))
					{
						MessageBox.Show(this, string.Format(Resources.ERR_DuplicateChannelNo, detectorConfig.ModuleName));
						return false;
					}
					channels.Add(detectorConfig.ChannelNumber);
				}
			}
			return true;
		}

		public bool CheckMethanizer()
		{
			int countFids = 0;
			int countMethzers = 0;
			foreach (TRACE1110DetectorConfig detectorConfig in m_Cfg.InstalledDetectorConfigs)
			{
				if (detectorConfig.IsUsed)
				{
					switch (detectorConfig.Type)
					{
						case DetectorType.FlameIonization:
						// countMethzers counts in-use flame ionization detectors flagged
						// MethzerInstalled. countFids counts in-use Methanizer detectors. The
						// checks below depend on these exact meanings.
						if (detectorConfig.MethzerInstalled)
						{
							countMethzers++;
						}
						break;

						case DetectorType.Methanizer:
						countFids++;
						break;
					}
				}
			}

			// Rejects an FID that flags a methanizer when no Methanizer detector is in use.
			if ((countMethzers > 0) && (countFids == 0))
			{
				MessageBox.Show(this, Resources.ERR_FIDReferencingNonExistentMethzer);
				return false;
			}

			if (countMethzers > 1)
			{
				MessageBox.Show(this, Resources.ERR_MultipleFIDWithMethanizer);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only one PTV/ValveOven allowed per driver instance.
		/// </summary>
		/// <returns></returns>
		public bool CheckMultipleDeviceTypes()
		{
			if (GetInletCount(InletType.PTV) > 1)
			{
				MessageBox.Show(this, Resources.ERR_MultiplePTV);
				return false;
			}
			if (GetInletCount(InletType.ValveOven) > 1)
			{
				MessageBox.Show(this, Resources.ERR_MultipleValveOven);
				return false;
			}
			if (GetDetectorCount(DetectorType.MassSelective) > 1)
			{
				MessageBox.Show(this, Resources.ERR_MultipleMS);
				return false;
			}

			// only 1 Methzer allowed per FID
			if (GetDetectorCount(DetectorType.Methanizer) > 1)
			{
				MessageBox.Show(this, Resources.ERR_MultipleMethzer);
				return false;
			}
			return true;
		}

		public bool CheckDemoFileIsSelectedAndValid()
		{
			// with demo modes we want to check the user has selected a file and if its wrtiable the file name is valid
			if (m_Cfg.OperationMode == OperationMode.DemoInEmulator || (m_Cfg.OperationMode == OperationMode.DemoWrite))
			{
				// Both demo modes need a file name, but only DemoWrite checks the characters in
				// it.
				if (String.IsNullOrEmpty(m_Cfg.SelectedSimulationFileName))
				{
					MessageBox.Show(this, Resources.ERR_MissingDemoFile);
					return false;
				}

				if (m_Cfg.OperationMode == OperationMode.DemoWrite)
				{
					// make sure filename doesn't have any invalids
					var invalids = System.Text.RegularExpressions.Regex.Escape(new string(Path.GetInvalidFileNameChars()));
					// The escaped characters sit inside a character class, so any single invalid
					// file-name character matches. Path separators are invalid file-name
					// characters on Windows, so a full path such as "C:\demo.txt" is rejected.
					var invalidFileNameChars = new System.Text.RegularExpressions.Regex("[" + invalids + "]");

					// verify file is valid
					if (invalidFileNameChars.IsMatch(m_Cfg.SelectedSimulationFileName))
					{
						MessageBox.Show(this, string.Format(Resources.ERR_InvalidDemoFile));
						return false;
					}
				}
			}

			return true;
		}

		public bool CheckComPortIsSelected()
		{
			// when talking to the instrument or writing a demo file we want to check the user has selected a COM port
			if (m_Cfg.OperationMode == OperationMode.Online || (m_Cfg.OperationMode == OperationMode.DemoWrite))
			{
				// Online and DemoWrite modes talk to a COM port, while DemoInEmulator needs none.
				if (string.IsNullOrEmpty(m_Cfg.SerialPort))
				{
					MessageBox.Show(this, Resources.ERR_ComPortRequired);
					return false;
				}
			}
			return true;
		}

		private string GetModuleType(ModuleConfig module)
		{
			// The tests run in order and the first matching type decides the label.
			if (module is DetectorConfig)
			{
				return Resources.ModuleDetector;
			}
			if (module is OvenConfig)
			{
				return Resources.ModuleOven;
			}
			if (module is InletConfig)
			{
				return Resources.ModuleInlet;
			}
			if (module is RelayConfig)
			{
				return Resources.ModuleRelay;
			}
			if (module is AuxTemperatureConfig)
			{
				return Resources.ModuleAuxTemperature;
			}
			if (module is ColumnConfig)
			{
				return Resources.ModuleColumn;
			}

			return Resources.ModuleUnknown;
		}

		private bool ValidateConfiguration()
		{
			// The checks short-circuit in this order, so only the first failing rule is reported.
			// Name checks come first because later messages quote module names.
			return CheckAllModulesHaveValidNames() &&
			       CheckAllModuleNamesUnique() &&
			       CheckDemoFileIsSelectedAndValid() &&
			       CheckComPortIsSelected() &&
			       CheckMultipleDeviceTypes() &&
				   CheckEPCNos() &&
				   CheckGasTypes() &&
				   CheckDuplicateChannelAssignments() &&
				   CheckMethanizer();
		}

		#endregion Validation

		#region Data Binding

		private void SetupDataBindings()
		{
			BindGeneralTab();
			BindInletTabs();
			BindDetectorTabs();
			BindRelaysTab();
			BindOvenTab();
			BindAuxiliaryHeatersTab();
		}

		private void BindInletTabs()
		{
			inletControl1.TabPage = tabPageInlet1;
			// The index passed to Bind picks the inlet slot for the tab, from 0 to 3. Each TabPage
			// is assigned before Bind is called.
			inletControl1.Bind(this, 0);

			inletControl2.TabPage = tabPageInlet2;
			inletControl2.Bind(this, 1);

			inletControl3.TabPage = tabPageInlet3;
			inletControl3.Bind(this, 2);

			inletControl4.TabPage = tabPageInlet4;
			inletControl4.Bind(this, 3);
		}

		private void BindGeneralTab()
		{
			generalControl1.Bind(this);
		}

		private void BindDetectorTabs()
		{
			detectorControl1.TabPage = tabPageDetector1;
			detectorControl1.Bind(this, 0);

			detectorControl2.TabPage = tabPageDetector2;
			detectorControl2.Bind(this, 1);

			detectorControl3.TabPage = tabPageDetector3;
			detectorControl3.Bind(this, 2);

			detectorControl4.TabPage = tabPageDetector4;
			detectorControl4.Bind(this, 3);
		}

		private void BindRelaysTab()
		{
			relaysControl1.Bind(this);
		}

		private void BindOvenTab()
		{
			ovenControl1.Bind(this);
		}

		private void BindAuxiliaryHeatersTab()
		{
			auxiliaryHeatersControl1.Bind(this);
		}

		#endregion

		#region Helper methods

		internal int GetDetectorCount(DetectorType type)
		{
			// Only in-use detectors are counted. CheckMultipleDeviceTypes relies on this so that
			// unused tabs of the same type are ignored.
			return Config.InstalledDetectorConfigs.Count(det => det.IsUsed && (det.Type == type));
		}

		internal int GetInletCount(InletType type)
		{
			return Config.InstalledInletConfigs.Count(inlet => inlet.IsUsed && (inlet.Type == type));
		}
		#endregion

		#region Unit conversion

		#region Inlet Units

		/// <summary>
		/// Called by SyncrhonisePressureUnits to update an inlet configuration to use a certain pressure unit
		/// </summary>
		/// <param name="inlet"></param>
		/// <param name="newUnit"></param>
		/// <param name="digits"></param>
		private void SynchroniseInletPressureUnits(InletConfig inlet, PhysUnitEnum newUnit, int digits)
		{
			// set the unit and digits for each pressure config the inlet has allocated
			if (inlet.PressureConfig != null)
			{
				inlet.PressureConfig.UpdateUnit(newUnit, digits);
			}

			var inletConfig = inlet as TRACE1110InletConfig;
			if (inletConfig != null)
			{
				// update the unit and digits for pressure rate config
				// the rate unit is based on the chosen pressure unit
				PhysUnitEnum inletPressureRateUnit = GetPressureRateUnit(newUnit);
				int iPressureRateDigits = GetDigitsForUnit(inletPressureRateUnit);
				if (inletConfig.PressureRateConfig != null)
				{
					inletConfig.PressureRateConfig.UpdateUnit(inletPressureRateUnit, iPressureRateDigits);
				}
				if (inletConfig.PressureProgramRateConfig != null)
				{
					inletConfig.PressureProgramRateConfig.UpdateUnit(inletPressureRateUnit, iPressureRateDigits);
				}

				// if the inlet is a valveoven then update all other pressure configs
				if (inletConfig is ValveOvenConfig)
				{
					var IDConfig = (ValveOvenConfig)inletConfig;
					PressurePropertyConfig[] pressureConfigs = {
						IDConfig.AuxAPressureConfig,
						IDConfig.AuxBPressureConfig,
						IDConfig.AuxCPressureConfig,
						IDConfig.AuxDPressureConfig
					};
					foreach (PressurePropertyConfig pressureConfig in pressureConfigs)
					{
						if (pressureConfig != null)
						{
							// Aux pressure configs take their own per-unit digit counts rather
							// than the digits argument. A unit other than bar, kPa or psi throws
							// here, but only for a valve oven that has an aux pressure config.
							switch (newUnit)
							{
								case PhysUnitEnum.PhysUnit_Bar:
									{
										pressureConfig.UpdateUnit(newUnit, pressureConfig.DigitsForBar);
										break;
									}
								case PhysUnitEnum.PhysUnit_KiloPascal:
									{
										pressureConfig.UpdateUnit(newUnit, pressureConfig.DigitsForKPa);
										break;
									}
								case PhysUnitEnum.PhysUnit_Psi:
									{
										pressureConfig.UpdateUnit(newUnit, pressureConfig.DigitsForPsi);
										break;
									}
								default:
									{
										throw new ArgumentException("pressureUnit must be PhysUnit_Bar, PhysUnit_KiloPascal or PhysUnit_Psi");
									}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the pressure rate unit 
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		private PhysUnitEnum GetPressureRateUnit(PhysUnitEnum unit)
		{
			// Any unit other than kPa, bar or psi falls back to kPaPerMin.
			var newUnit = PhysUnitEnum.PhysUnit_kPaPerMin;
			switch (unit)
			{
				case PhysUnitEnum.PhysUnit_KiloPascal: 
					newUnit = PhysUnitEnum.PhysUnit_kPaPerMin;
					break;
				case PhysUnitEnum.PhysUnit_Bar: 
					newUnit = PhysUnitEnum.PhysUnit_barPerMin;
					break;
				case PhysUnitEnum.PhysUnit_Psi: 
					newUnit = PhysUnitEnum.PhysUnit_psiPerMin;
					break;
			}

			return newUnit;
		}

		/// <summary>
		/// Each PTV pressure unit has a default number of output digits. This method returns that default so its consistent.
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		private int GetDigitsForUnit(PhysUnitEnum unit)
		{
			// Any unit not listed keeps 2 digits.
			int result = 2;
			switch (unit)
			{
				case PhysUnitEnum.PhysUnit_kPaPerMin:
				case PhysUnitEnum.PhysUnit_KiloPascal:
				{
					result = 1;
					break;
				}
				case PhysUnitEnum.PhysUnit_psiPerMin:
				case PhysUnitEnum.PhysUnit_Psi:
				{
					result = 2;
					break;
				}
				case PhysUnitEnum.PhysUnit_barPerMin:
				case PhysUnitEnum.PhysUnit_Bar:
				{
					result = 3;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Updates the units across all Device PTV configurations. This is performed when a) the configuration
		/// is created b) the configuration is reset c) settings are deemed not correct because of a new configuration from the instrument.
		/// </summary>
		public void SynchronisePressureUnits()
		{
			// synchronise read-write units
			var newUnit = Config.SelectedPressureUnit;
			int digitsForUnit = GetDigitsForUnit(newUnit);
			// The foreach casts each element to TRACE1110InletConfig and throws
			// InvalidCastException for any other inlet type.
			foreach (TRACE1110InletConfig inlet in Config.SupportedInletConfigs)
			{
				SynchroniseInletPressureUnits(inlet, newUnit, digitsForUnit);
			}
			foreach (TRACE1110InletConfig inlet	in Config.InstalledInletConfigs)
			{
				SynchroniseInletPressureUnits(inlet, newUnit, digitsForUnit);
			}
			foreach (TRACE1110InletConfig inlet in m_InletTemplates.Values)
			{
				SynchroniseInletPressureUnits(inlet, newUnit, digitsForUnit);
			}

			// rebind since some inlet pressure digits could of changed, hence have to rebind
			// in order to update the binding
			BindInletTabs();
		}
		#endregion

		#endregion

		#region Helpers to determine enabled state of controls

		internal bool EnableDeviceTypeControls
		{
			// Device types can be changed only in DemoInEmulator mode.
			get { return Config.OperationMode == OperationMode.DemoInEmulator; }
		}

		private bool ContainsCfgUnsupportedModules
		{
			get
			{
				if (m_Cfg != null)
				{
					if (m_Cfg.InstalledInletConfigs != null)
					{
						foreach (var detector in m_Cfg.InstalledInletConfigs)
						{
							if (!SupportedInletTypes.Contains(detector.Type))
							{
								return true;
							}
						}
					}
					if (m_Cfg.InstalledDetectorConfigs != null)
					{
						foreach (var detector in m_Cfg.InstalledDetectorConfigs)
						{
							// SupportedDetectorTypes drops MassSelective outside debug mode, so a
							// mass selective detector returned by the driver counts as unsupported
							// unless debug mode is on.
							if (!SupportedDetectorTypes.Contains(detector.Type))
							{
								return true;
							}
						}
					}
					if (m_Cfg.InstalledAuxTempConfigs != null)
					{
						foreach (var heater in m_Cfg.InstalledAuxTempConfigs)
						{
							if (!SupportedAuxHeaterTypes.Contains(heater.AuxHeaterType))
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		internal bool IsDemoModeActive
		{
			get
			{
				// Null-safe, so this can be called before a configuration is set.
				return m_Cfg != null && m_Cfg.OperationMode == OperationMode.DemoInEmulator;
			}
		}

		internal OperationMode OperationMode
		{
			get { return m_Cfg.OperationMode; }
			set
			{
				// Tab pages are refreshed only when the mode actually changes.
				if (m_Cfg.OperationMode != value)
				{
					m_Cfg.OperationMode = value;
					UpdateTabPageState();
				}
			}
		}

		internal void EnableGetButton(bool enabled)
		{
			buttonGet.Enabled = enabled;
		}
		#endregion

		#region Final Pass

		/// <summary>
		/// Updates certain properties right prior to closing the form. This is to ensure settings
		/// are pushed to device properties, so there is no invalid data displayed.
		/// The alternative would of been to ensure all selections are pushed to the back-end properties (e.g. Device Type property)
		/// when the user makes a selection.
		/// </summary>
		private void PerformFinalUpdates()
		{
			// if we do not have an EPC (which happens in emulation) but a gas type is set e.g. carrier, update it.
			foreach (TRACE1110InletConfig inlet in m_Cfg.InstalledInletConfigs)
			{
				if (inlet.IsUsed && inlet.HasEpc)
				{
					if ((inlet.FlowConfig != null) && (inlet.UsedGasType != GasType.None) && (inlet.EPCNumber == EPCNumber.None))
					{
						inlet.UsedGasType = GasType.None;
					}
				}
			}

			// if we do not have an EPC (which happens in emulation) but a gas type for fuel/makeup is set e.g. hydrogen, update it.
			foreach (TRACE1110DetectorConfig detector in m_Cfg.InstalledDetectorConfigs)
			{
				if (detector.IsUsed && detector.HasEpc)
				{
					// The util gas type is cleared only for nitrogen phosphorus detectors. The
					// makeup gas type is cleared for any detector type.
					if ((detector.UtilFlowConfig != null) && (detector.SelectedUtilFlowGasType != GasType.None) && (detector.UtilEPCNumber == EPCNumber.None)
					    && detector.Type == DetectorType.NitrogenPhosphorus)
					{
						detector.SelectedUtilFlowGasType = GasType.None;
					}
					if ((detector.MakeUpFlowConfig != null) && (detector.SelectedMakeUpFlowGasType != GasType.None) && (detector.MakeupEPCNumber == EPCNumber.None))
					{
						detector.SelectedMakeUpFlowGasType = GasType.None;
					}
				}
			}
		}
		#endregion

		#region Help System

		private TopicId GetCurrentHelpTopic()
		{
			switch (tabControl.SelectedTab.Name)
			{
				// Any tab name not listed, including a renamed tab, falls back to the General
				// topic. These strings must match the designer Name values, and the relays tab is
				// named tabPageEvents.
				default:
				case "tabPageGeneral":
					return TopicId.TRACE1110_ConfigurationGeneral;
				case "tabPageOven":
					return TopicId.TRACE1110_ConfigurationOven;
				case "tabPageInlet1":
				case "tabPageInlet2":
				case "tabPageInlet3":
				case "tabPageInlet4":
					return TopicId.TRACE1110_ConfigurationInlet;
				case "tabPageDetector1":
				case "tabPageDetector2":
				case "tabPageDetector3":
				case "tabPageDetector4":
					return TopicId.TRACE1110_ConfigurationDetector;
				case "tabPageHeaters":
					return TopicId.TRACE1110_ConfigurationHeater;
				case "tabPageEvents":
					return TopicId.TRACE1110_ConfigurationRelays;
			}
		}
		#endregion

		#region Instrumentation Control Configuration

		public IInstrumentInfo InstrumentConfiguration
		{
			set
			{
				m_InstrumentInfo = value;
			}
		}

		private IInstrumentInfo m_InstrumentInfo;

		#endregion

		#region Tab control

		private void tabControl_Selecting(object sender, TabControlCancelEventArgs e)
		{
			// Without this check a disabled TabPage can still be selected, because Enabled only
			// affects its child controls.
			if (e.TabPage.Enabled == false)
				e.Cancel = true;
		}

		private void tabControl_DrawItem(object sender, DrawItemEventArgs e)
		{
			// The designer sets OwnerDrawFixed, so the tab text appears only if this handler draws
			// it. Disabled pages are drawn in GrayText.
			TabPage page = (sender as TabControl).TabPages[e.Index];

			if (page.Enabled == false)
			{
				using (SolidBrush brush = new SolidBrush(SystemColors.GrayText))
					e.Graphics.DrawString(page.Text, page.Font, brush, e.Bounds.X + 3, e.Bounds.Y + 3);
			}
			else
			{
				using (SolidBrush brush = new SolidBrush(page.ForeColor))
					e.Graphics.DrawString(page.Text, page.Font, brush, e.Bounds.X + 3, e.Bounds.Y + 3);
			}
		}
		#endregion
	}
}
