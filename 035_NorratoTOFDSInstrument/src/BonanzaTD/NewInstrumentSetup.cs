/*
 * Edits the instrument configuration in a WinForms control. It reads configuration rules from the
 * local options file and lets the user build an ordered list of selected options from those the
 * rules allow. It then generates the port fields, the option fields and the MFC designation rows
 * from that list. Construction runs Initialize, and LoadConfiguration runs on Load (or at once in
 * the XML constructor). LoadConfiguration and every list edit go through FillAvailableList, which
 * rebuilds m_sConfig, m_currentConfig, both parameter panels and the MFC map from shared state.
 * OnOKClick writes everything back to m_options, sends changed settings to the instrument when the
 * method engine is open, and sets RequiresReconfiguration by comparing the new config text and
 * ports with the load-time baseline.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Collections.Generic;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Interop.Utilities;
using Norrato.TOFDS.UserInterface.UserControls;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	public partial class NewInstrumentSetup : UserControl, IFormulaValueProvider
	{
		public class COMPort
		{
			public COMPort()
			{
			}
		}
		
		/// <summary>
		/// Scans HKLM\HARDWARE\DEVICEMAP\SERIALCOMM and returns the data of each string-typed
		/// value, in the order the registry lists them, as the serial port names offered in every
		/// port field after the simulate choice.
		/// </summary>
		private List<String> FindSerialPorts()
		{
			List<String> colResult = null;
			String[] colNames;
			String sPort;
            
			using (Microsoft.Win32.RegistryKey objKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM"))
			{
				// The list is created before the key is tested, so a missing key yields an empty
				// list rather than null, and FindAvailablePorts can always iterate it.
				colResult = new List<String>();
				
				if (null != objKey)
				{
					colNames = objKey.GetValueNames();
					for (int i = 0; i < colNames.Length; i++)
					{
                        // Values of any other registry kind are skipped, as are string values that
                        // are empty.
                        if (Microsoft.Win32.RegistryValueKind.String == objKey.GetValueKind(colNames[i]))
                        {
							sPort = objKey.GetValue(colNames[i]).ToString();
							if (!String.IsNullOrEmpty(sPort))
							{
								colResult.Add(sPort);
							}
                        }
					}
				}
			}	
			return colResult;
		}
		
        /// <summary>
        /// Null in the XML-string constructor. Every instrument query below tests for null and
        /// IsOpen first, and an open engine is what the code treats as a live instrument (the
        /// requiresH2 / bRequiresH2 flags).
        /// </summary>
        private IMethodEngineWrapper m_methodEngine;

		/// <summary>
		/// Resolves a variable for formulas and filters by trying sources in a fixed order. First a
		/// field of the options panel, then Set values of the selected options, then m_options
		/// config options. Next come public properties on Options, then properties and public
		/// fields on BonanzaConfiguration, and last Preferences.GlobalSetting. The first non-empty
		/// result wins, except where a step returns directly.
		/// </summary>
		public virtual string GetVariableValue(string sVarName)
        {
            string sValue = null;

            // A field shown in the options panel always answers, even with an empty value, so
            // on-screen edits take precedence over every rule or stored setting.
            if (null != m_objParamDisplay.findParam(sVarName)) {
				return m_objParamDisplay.GetVariableValue(sVarName);
			}
			// get from the configrules portion of the xml
			if (String.IsNullOrEmpty(sValue))
			{
				// Walks the selected options in list order without breaking, so when two selected
				// options set the same name the one lower in the list wins.
				foreach(ListItemHolder item in listBoxConfig.Items) {
					XmlNode node = m_configRules.SelectSingleNode("Option[@name = '" + item.Value.ToString() + "']/Set[@name = '" + sVarName + "']");
					if (null != node) {
						sValue = node.InnerText;
					}
				}
			}
			if (String.IsNullOrEmpty(sValue)){
                // A name that some rule Option sets, but no selected option does, resolves to
                // empty and never falls through to stored or reflected values.
                if (null != m_configRules.SelectSingleNode("Option/Set[@name='" + sVarName + "']"))
				{
					return string.Empty; // not required for this instrument
				}
				sValue = m_options.GetConfigOption(sVarName, string.Empty);
			}
            if (String.IsNullOrEmpty(sValue))
            {
				object oValue = null;

                // then from the Options.properties
                System.Reflection.PropertyInfo objProp = typeof(Options).GetProperty(sVarName);
				// Only public instance getters are used; a property without a getter falls through
				// to the BonanzaConfiguration lookup.
				System.Reflection.MethodInfo objMethod = (null != objProp) ? objProp.GetGetMethod() : null;
				if (objMethod != null)
				{
					oValue = objMethod.Invoke(m_options, null);
				}
				else
				{
					// then from the BonanzaConfiguration.properties
					objProp = typeof(BonanzaConfiguration).GetProperty(sVarName);
					objMethod = (null != objProp) ? objProp.GetGetMethod() : null;
					if (objMethod != null)
					{
						oValue = objMethod.Invoke(m_currentConfig, null);
					}
					else
					{
						System.Reflection.FieldInfo objField = typeof(BonanzaConfiguration).GetField(sVarName);
						if (null != objField) 
						{
							oValue = objField.GetValue(m_currentConfig);										
						}
					}
				}
				// List-valued properties are joined with "|", for example {"A","B","C"} gives
				// "A|B|C"; an empty list leaves the result empty and does not fall back to
				// Preferences.
				if (typeof(List<String>).IsInstanceOfType(oValue))
				{
					List<String> colOptions = (List<String>)oValue;
					if (colOptions.Count > 0)
					{
						sValue = colOptions[0];
						for (int i = 1; i < colOptions.Count; i++)
						{
							sValue = sValue + "|" + colOptions[i];
						}
					}
				}
				else if (null != oValue)
				{
					sValue = oValue.ToString();
				}
				else
				{
					// Reached only when no property or field of that name exists or it returned
					// null.
					sValue = Preferences.GlobalSetting(sVarName);
				}
            }
            return sValue;
        }

        public virtual string GetSampleId()
        {
            throw new NotImplementedException("GetSampleId not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual bool IsOptionInstalled(string sOption)
        {
            throw new NotImplementedException("IsOptionInstalled not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField)
		{
			throw new NotImplementedException("GetINIFileValue not implemented in InstrumentSetup IForumlaValueProvider stub.");
		}

        public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields)
        {
            throw new NotImplementedException("QueryUser not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }
        public virtual string FindVial(string sContainer, string sIndex)
        {
            throw new NotImplementedException("FindVial not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void ApplyState(string sState)
        {
            throw new NotImplementedException("ApplyState not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void JumpToState(string sState)
        {
            throw new NotImplementedException("JumpToState not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void AuditMessage(string sState)
        {
            throw new NotImplementedException("AuditMessage not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void TagCommands(string sState)
        {
            throw new NotImplementedException("TagCommands not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void SetVariable(string sVarName, string sVarValue)
        {
            throw new NotImplementedException("SetVariable not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void RestartSample()
        {
            throw new NotImplementedException("RestartSample not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }
        public virtual void NextSample(string sError)
        {
            throw new NotImplementedException("NextSample not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }
        public virtual void NextState()
        {
            throw new NotImplementedException("NextState not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }
        public virtual void PauseSample(string sError)
        {
            throw new NotImplementedException("PauseSample not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void Warning(string sError)
        {
            throw new NotImplementedException("Warning not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }
        public virtual void EndSequence(string sError)
        {
            throw new NotImplementedException("EndSequence not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

		/// <summary>
		/// False until OnOKClick runs; then true when any device port changed or the regenerated
		/// config text differs (case-insensitively) from the one stored when the configuration was
		/// loaded.
		/// </summary>
		public bool RequiresReconfiguration
		{
			get { return m_bRequiresReconfig; }
		}

		/// <summary>
		/// Uses a method engine supplied by the caller and options found by base name.
		/// LoadConfiguration is not called here but by the Load handler wired in
		/// InitializeComponent.
		/// </summary>
		public NewInstrumentSetup(IMethodEngineWrapper _methodEngineWrapper, String _optBase, String _instrumentClass)
		{
			bool bPass = false;
			try
			{
				m_methodEngine = _methodEngineWrapper;
				m_options = Options.GetOptions(_optBase);
				m_instrumentClass = _instrumentClass;
				m_serialPorts = FindSerialPorts();
				Initialize();
				bPass = true;
			}
			finally
			{
				// bPass is set only after every step succeeded, so any exception during setup
				// disposes the base control in the finally block before the exception leaves the
				// constructor.
				if (!bPass)
				{
					// getting this instance of the configurator up and running has failed, so
					// clear out any resources used in creating the instance.
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Builds its options from an XML string and has no method engine, so nothing is sent to an
		/// instrument and MFC rows come only from schematics. LoadConfiguration runs at once; if
		/// the control is later loaded it runs again through OnFormLoad.
		/// </summary>
		public NewInstrumentSetup(String sXMLOptions, List<String> ports, String _instrumentClass)
		{
           	bool bPass = false;
			try
			{
				m_options = new XmlOptions(sXMLOptions);
				m_instrumentClass = _instrumentClass;
				// A null port list falls back to the registry scan; a supplied list is used as
				// given, including an empty one.
				if (null == ports) {
	                m_serialPorts = FindSerialPorts();
				} else {
	                m_serialPorts = ports;
				}
				m_methodEngine = null;
                Initialize();

                LoadConfiguration();
                bPass = true;
            }
			finally
			{
				if (!bPass)
				{
					// getting this instance of the configurator up and running has failed, so
					// clear out any resources used in creating the instance.
					base.Dispose(true);
				}
			}
	    }
		
		/// <summary>
		/// Creates its own method engine wrapper for the single host passed in, then initialises
		/// like the first constructor, leaving LoadConfiguration to the Load event.
		/// </summary>
		public NewInstrumentSetup(String sBase, String sInstrumentHost, String _instrumentClass)
		{
			List<string> hosts = null;
			bool bPass = false;
			try
			{
				m_options = Options.GetOptions(sBase);
				m_instrumentClass = _instrumentClass;
				hosts = new List<string>();
				hosts.Add(sInstrumentHost);
				// The host list holds exactly one entry, the instrument host given to this
				// constructor.
				m_methodEngine = new MethodEngineWrapper(sBase, hosts, null);
				m_serialPorts = FindSerialPorts();
	            Initialize();
				bPass = true;
			}
			finally
			{
				if (!bPass)
				{
					// getting this instance of the configurator up and running has failed, so
					// clear out any resources used in creating the instance.
					base.Dispose(true);
				}
			}
	    }
		
		/// <summary>
		/// Commits the current UI state into m_options by running the OK handler, then serialises
		/// the options. Only XmlOptions can be serialised; any other Options type yields an empty
		/// string.
		/// </summary>
		public String ToXml()
		{
			String sResult;
			
			// Running OnOKClick also sets the hosting form's DialogResult to OK and hides that
			// form when one exists, and a duplicate port assignment makes it return early with
			// only part of the state saved.
			OnOKClick(null, null);
			
			if (typeof(XmlOptions).IsInstanceOfType(m_options))
			{
				sResult = ((XmlOptions)m_options).ToXml();
			}
			else
			{
				sResult = String.Empty;
			}
			return sResult;
		}
		
		#region Private worker routines
		
        // aesthetic constants
        private const int YGAP = 4;
        /// <summary>
        /// XGAP and the class YGAP set spacing in the resize handlers; Initialize declares its own
        /// YGAP of 12, which hides this one there.
        /// </summary>
        private const int XGAP = 4;

        /// <summary>
        /// Result of TestInstrumentPort. None is also returned when there is no method engine or
        /// when the test threw, since the exception is only traced.
        /// </summary>
        private enum TestConnectionError
        {
            None,
            InvalidPort,
            CheckPortFailed,
            WrongInstrument
        }

        private Options m_options;
        private string m_instrumentClass;
        /// <summary>
        /// Keys are "&lt;device&gt;_Port" entries seeded by FindAvailablePorts, the IPAddress and
        /// SimulateRobot entries seeded by Initialize, and any other field changed in the comms
        /// panel.
        /// </summary>
        private Dictionary<string, string> m_mapDevicePorts; // connected device name and associated comms port
		/// <summary>
		/// Device name, then MFC designation such as "MFC2", then the (option name, caption) pairs
		/// that may drive that MFC; a pair with an empty key marks a fixed MFC. Rebuilt by
		/// GetDeviceMFCMap.
		/// </summary>
		private Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>> m_colMFCDevs;
		/// <summary>
		/// Device name, then MFC number, then full-scale flow read from options. Entries are added
		/// on first sight in GetMFCmap and kept across rebuilds.
		/// </summary>
		private Dictionary<string, Dictionary<int, float>> m_mapMFCMaxFlow;

		/// <summary>
		/// Filled by CreateLocalConfig. Its order fixes which device each labelPortN label shows (N
		/// counts from 1) and the index stored in each MFC row's tag.
		/// </summary>
		private List<string> m_colControlledDevices;
		/// <summary>
		/// Filled by CreateLocalConfig alongside the controlled devices; recreated empty on every
		/// rebuild.
		/// </summary>
		private Dictionary<string, object> m_mapFields;
		/// <summary>
		/// Device name, then numeric suffix as a string, then the full component name from the
		/// schematic; used to caption rows whose MFC is fixed.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> m_mapMFCComponents;
		/// <summary>
		/// Fixed-width table of three-character slots indexed by gas id. Id n covers characters 3n
		/// to 3n+2, and the slot is trimmed before display.
		/// </summary>
		private static string MFCGases = "   AirAr CO2He H2 CH4N2 O2 ";
		/// <summary>
		/// Untranslated value stored for a simulated port; the UI shows its translation from the
		/// "constant" section, and OnOKClick maps that translation back to this value.
		/// </summary>
		private static string s_SimPort = "Simulate";

		/// <summary>
		/// Rebuilt from m_sConfig on every FillAvailableList; its localize object supplies device,
		/// component and caption translations for the port and MFC controls.
		/// </summary>
		private BonanzaConfiguration m_currentConfig;
        private List<String> m_serialPorts; // list of available serial ports
        /// <summary>
        /// ConfigRules node of the local options file, set by LoadConfiguration. FillAvailableList,
        /// OnRemoveFromCurrent, OnOKClick and the rule step of GetVariableValue read it, so it must
        /// be loaded before any of them runs.
        /// </summary>
        private XmlNode m_configRules;
        /// <summary>
        /// Inner XML is appended unchanged into the comms panel frame, so its fields appear below
        /// the generated port fields.
        /// </summary>
        private XmlNode m_ExtraPorts;
		
		private DynamicParameterDisplay m_objParamDisplay;
		private DynamicParameterDisplay m_objCommsDisplay;
		
		private String m_sConfig; // the current version of the config
		private String m_sStoreConfig; // the version of the config when the dialogue was loaded

        private Localize m_localize;
        /// <summary>
        /// Backing field of RequiresReconfiguration; written only by OnOKClick.
        /// </summary>
        private bool m_bRequiresReconfig;

        /// <summary>
        /// Message keys passed to the Localization helpers for port captions, test results, dialog
        /// text and hydrogen button text.
        /// </summary>
        private enum MsgIds
        {
            PortDescription,
            SimPort,
            CheckPortNotValid,
            CheckPortFailed,
            DuplicatePortAssignment,
            PortErrorDialogMessage,
            PortErrorDialogCaption,
            CannotConnectToInstrument,
            UnableToSeePort,
            WrongInstrumentFound,
            SuccesfullyConnected,
            HydrogenCarrierGasCaption,
            HydrogenCarrierGasBody,
            EnableHydrogenCarrierGas,
            DisableHydrogenCarrierGas,
			HydrogenSampleGasCaption,
			HydrogenSampleGasBody,
			EnableHydrogenSampleGas,
			DisableHydrogenSampleGas,
			InstalledMFCNoH2
        }

		/// <summary>
		/// Creates the designer controls first, because every later step touches them. It then sets
		/// the hydrogen toggles from options and loads localisation strings. Next it builds the two
		/// parameter panels and seeds the port map. Last it fills the GC interface, logging
		/// controls and carrier gas combo.
		/// </summary>
		private void Initialize()
		{
            // This local gap offsets both parameter panels below their group box captions and
            // shrinks the comms panel height by the same amount.
            const int YGAP = 12;

			InitializeComponent();
			Localization.Localize(this, this.toolTips);

			bool bCarrierHydrogen = m_options.EnableHydrogenCarrierGas;
            // The button Tag holds the enabled state as a bool; the toggle handlers,
            // InitCarrierCombo and OnOKClick all cast it, so it must stay a bool.
            buttonToggleHydrogenCarrierGas.Tag = bCarrierHydrogen;
            if (bCarrierHydrogen)
            {
                buttonToggleHydrogenCarrierGas.Text = Localization.LocalizeString(MsgIds.DisableHydrogenCarrierGas);
            }
            else
            {
                buttonToggleHydrogenCarrierGas.Text = Localization.LocalizeString(MsgIds.EnableHydrogenCarrierGas);
            }

			bool bSampleHydrogen = m_options.EnableHydrogenSampleGas;
            buttonToggleHydrogenSampleGas.Tag = bSampleHydrogen;
            if (bSampleHydrogen)
            {
                buttonToggleHydrogenSampleGas.Text = Localization.LocalizeString(MsgIds.DisableHydrogenSampleGas);
            }
            else
            {
                buttonToggleHydrogenSampleGas.Text = Localization.LocalizeString(MsgIds.EnableHydrogenSampleGas);
            }
			
			// load localization
			m_localize = new Localize(m_options.Base);
			// Strings come from both the local options file and the master config, so "option",
			// "device" and "constant" translations can be found in either.
			m_localize.setLanguage(Preferences.Language);
			m_localize.addStrings(m_options.LOCAL_OPTIONS_FILE);
			m_localize.addStrings(m_options.MASTER_CONFIG_FILE);
			
			// The panel gets this control as its value provider, so formulas inside the panel
			// resolve names through GetVariableValue.
			m_objParamDisplay = new DynamicParameterDisplay(this, m_options);
			m_objParamDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			m_objParamDisplay.Location = new System.Drawing.Point(3, 0 + YGAP);
			m_objParamDisplay.Name = "dynamicParamDisplay";
			m_objParamDisplay.Size = new System.Drawing.Size(270, 128);
			m_objParamDisplay.TabIndex = 1;
			m_objParamDisplay.TabStop = false;
            m_objParamDisplay.LocalizationSource = m_localize;
            // The options panel and the comms panel get separate handlers; FillAvailableList and
            // FindAvailablePorts detach them while repopulating.
            m_objParamDisplay.ValueChanged += OnOptionValueChanged;
            groupBoxOptions.Controls.Add(m_objParamDisplay);
			
            m_objCommsDisplay = new DynamicParameterDisplay(this, m_options);
            m_objCommsDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_objCommsDisplay.Location = new System.Drawing.Point(3, 0 + YGAP);
            m_objCommsDisplay.Name = "dynamicCommsDisplay";
			// Fills the ports group except for the 12-pixel caption gap.
			m_objCommsDisplay.Size = new System.Drawing.Size(groupBoxPorts.Width, groupBoxPorts.Height - YGAP);
            m_objCommsDisplay.TabIndex = 1;
            m_objCommsDisplay.TabStop = false;
            m_objCommsDisplay.LocalizationSource = m_localize;
            // Changes in the comms panel update m_mapDevicePorts, and its testConnection field
            // triggers the port test.
            m_objCommsDisplay.ValueChanged += OnCommsValueChanged;
            groupBoxPorts.Controls.Add(m_objCommsDisplay);

            m_mapDevicePorts = new Dictionary<string, string>();
			m_mapMFCMaxFlow = new Dictionary<string, Dictionary<int, float>>();
            m_mapDevicePorts.Add("IPAddress", m_options.GetConfigOption("IPAddress", "127.0.0.1"));
			m_mapDevicePorts.Add("SimulateRobot", m_options.GetConfigOption("SimulateRobot", "False"));

			// gc interface
			this.radioButtonGCStopLow.Checked = m_options.MyGetSetting("options", "ready", true);
			// Low and High states are stored under separate keys ("ready"/"ready_",
			// "start"/"start_"). Radio buttons in one group exclude each other, so if both keys
			// hold true the later High assignment wins.
			this.radioButtonGCStopHigh.Checked = m_options.MyGetSetting("options", "ready_", false);
			this.radioButtonGCStartLow.Checked = m_options.MyGetSetting("options", "start", true);
			this.radioButtonGCStartHigh.Checked = m_options.MyGetSetting("options", "start_", false);
			// The HarnessType setting is read as a bool and OnOKClick compares it with this box to
			// decide whether to send the harness command.
			this.checkBoxUseUnity1Harness.Checked = m_options.MyGetSetting("options", "HarnessType", false);

            const int expiryDefault = 20;
            string sTriggerLog = m_options.TriggerLogPath;
            string sSystemLog = m_options.SystemLogPath;
            string sExpiryDays = m_options.LogExpiryDays;
            int iExpiry = expiryDefault;
            
            textBoxTDLogPath.Text = sTriggerLog;
            textBoxSystemLogPath.Text = sSystemLog;
            // Any stored expiry that is not an integer, such as "Never" written by OnOKClick,
            // turns deletion off and shows the default of 20 days; "30" would turn it on with 30.
            if (Int32.TryParse(sExpiryDays, out iExpiry))
            {
                checkBoxDeleteLogs.Checked = true;
                numericUpDownLogExpiry.Enabled = true;
                labelExpiryUnits.Enabled = true;
                // The numeric box accepts 1 to 366 only, so a stored number outside that range
                // makes this assignment throw and the constructor fail.
                this.numericUpDownLogExpiry.Value = new Decimal(iExpiry);
            }
            else
            {
                checkBoxDeleteLogs.Checked = false;
                numericUpDownLogExpiry.Enabled = false;
                labelExpiryUnits.Enabled = false;
                this.numericUpDownLogExpiry.Value = new Decimal(expiryDefault);
            }
            // Subscribed after the initial state is set, so the handler reacts only to user
            // changes.
            checkBoxDeleteLogs.CheckedChanged += OnLogExpiryCheckedChanged;

            // Must follow the hydrogen setup above, because it adds H2 to the combo based on the
            // carrier button's Tag.
            InitCarrierCombo();
		}

        /// <summary>
        /// Enables the day count and its units label only while deletion is ticked; when unticked,
        /// OnOKClick stores "Never" whatever the count shows.
        /// </summary>
        private void OnLogExpiryCheckedChanged(object _sender, EventArgs _e)
        {
            try
            {
                if (checkBoxDeleteLogs.Checked)
                {
                    numericUpDownLogExpiry.Enabled = true;
                    labelExpiryUnits.Enabled = true;
                }
                else
                {
                    numericUpDownLogExpiry.Enabled = false;
                    labelExpiryUnits.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

		private void OnOptionValueChanged(object _sender, DPDValueChangedEventArgs _args)
        {
			Tracer.FunctionPrologue();
            try {
            } catch (Exception ex) {
                Tracer.Exception(ex);
            }
			Tracer.FunctionEpilogue();
        }
		
		/// <summary>
		/// Rebuilds the available list and everything FillAvailableList regenerates from it; errors
		/// are only traced.
		/// </summary>
		private void OnValueChanged(object sender, DPDValueChangedEventArgs args)
        {
            try
            {
                FillAvailableList();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
		
		/// <summary>
		/// Handles two kinds of comms panel change. The testConnection field runs a port test for
		/// every "_Port" field and shows all results in one message box. Any other field's new
		/// value is recorded in m_mapDevicePorts, which the next port test, instrument query and
		/// rebuild read.
		/// </summary>
		private void OnCommsValueChanged(object _sender, DPDValueChangedEventArgs _args)
		{
			String sMessage = null;
			string sLabel;
			string sInstrument;
			object[] p0;
			object[] p1;
			object[] p2;
			object[] p3;
            List<String> colCommsParams = null;
            string sDeviceInstance = null;
            string sPort = null;

			Tracer.FunctionPrologue();
            try
            {
                // The field name match ignores case.
                if (String.Compare(_args.Field, "testConnection", true) == 0)
                {
                    sMessage = String.Empty;
                    Cursor.Current = Cursors.WaitCursor;
                    try
                    {
                        colCommsParams = new List<string>();
                        // Names are collected first so the tests run only on fields whose names
                        // contain "_Port", including any such fields added from ExtraPorts.
                        foreach (string sParam in m_objCommsDisplay.GetParameterNames())
                        {
                            if (sParam.Contains("_Port"))
                            {
                                colCommsParams.Add(sParam);
                            }
                        }
                        foreach (string sDevice in colCommsParams)
                        {
                            sDeviceInstance = string.Empty;
                            // Stripping the suffix gives the device name, for example "X_Port"
                            // becomes "X". That name is the instrument expected on the port, and
                            // the full field name is the key into m_mapDevicePorts.
                            sPort = sDevice.Replace("_Port", string.Empty);
                            TestConnectionError error = TestInstrumentPort(sPort, sDevice, ref sDeviceInstance);
                            // Device captions come from the "device" section and fall back to the
                            // raw names when no translation exists.
                            sLabel = m_currentConfig.localize.translate("device", sPort, sPort);
                            sInstrument = m_currentConfig.localize.translate("device", sDeviceInstance, sDeviceInstance);
                            switch (error)
                            {
                                case TestConnectionError.None:
                                    p0 = new object[] { sLabel, m_mapDevicePorts[sDevice] };
                                    sMessage = sMessage + Localization.LocalizeString(MsgIds.SuccesfullyConnected, p0);
                                    break;
                                case TestConnectionError.InvalidPort:
                                    p1 = new object[] { m_mapDevicePorts[sDevice] };
                                    sMessage = sMessage + Localization.LocalizeString(MsgIds.CannotConnectToInstrument, p1);
                                    break;
                                case TestConnectionError.CheckPortFailed:
                                    p2 = new object[] { m_mapDevicePorts[sDevice] };
                                    sMessage = sMessage + Localization.LocalizeString(MsgIds.CheckPortFailed, p2);
                                    break;
                                case TestConnectionError.WrongInstrument:
                                    p3 = new object[] { m_mapDevicePorts[sDevice], sInstrument, sLabel };
                                    sMessage = sMessage + Localization.LocalizeString(MsgIds.WrongInstrumentFound, p3);
                                    break;
                            }
                        }
                    }
                    finally
                    {
                        // The cursor is restored even when a test throws; the outer handler then
                        // only traces the exception and no message box appears.
                        Cursor.Current = Cursors.Default;
                    }
                    // The accumulated text of all device results is passed as the single argument
                    // of the dialog message.
                    object[] p4 = { sMessage };
                    Localization.LocalizeMsgBox(this.FindForm(), MsgIds.PortErrorDialogCaption, MsgIds.PortErrorDialogMessage, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, p4);
                }
                else
                {
                    // New field names are added; existing ones are overwritten by the next line.
                    if (!m_mapDevicePorts.ContainsKey(_args.Field))
                    {
                        m_mapDevicePorts.Add(_args.Field, _args.Value);
                    }
                    m_mapDevicePorts[_args.Field] = _args.Value;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
			Tracer.FunctionEpilogue();
		}
		
		/// <summary>
		/// Reads the local options file, lays out the group boxes from ConfigRules attributes and
		/// works out the starting selection. An option qualifies when its Set values match the
		/// stored config. The sampling option and a chain of options allowed from the root are
		/// ordered first, and other qualified options are appended while some selected option
		/// allows them. Ends by filling the lists, storing the baseline config and attaching the
		/// matching resize handler.
		/// </summary>
		private void LoadConfiguration()
		{
			string s = null;
			int iOption;
			int j;
			bool isOk;
			bool AddedToList;
			bool logging = false;
			string sName;
			string sAddOption;
			XmlNode base_node;
			List<String> lsAllowedOptions = null;
			List<String> lsInitialConfig = null;
			List<String> lsValidConfig = new List<string>(); // this is the ordered list of options to add to the config 
			XmlDocument domOptions = new XmlDocument();

			// Both resize handlers are detached first, so running this method twice (XML
			// constructor, then Load) never leaves a handler subscribed twice.
			this.Resize -= OnFormResize;
			this.Resize -= OnFormResizeLogging;
			// If the file cannot be loaded, everything up to the list fill is skipped and the
			// selected list ends up empty.
			if (Options.LoadDomDocument(ref domOptions, m_options.LOCAL_OPTIONS_FILE))
			{
				// ExtraPorts and ConfigRules are looked up under the document's first child node.
				m_ExtraPorts = domOptions.FirstChild.SelectSingleNode("ExtraPorts");
				m_configRules = domOptions.FirstChild.SelectSingleNode("ConfigRules");
				// hidden="1" hides the config group and moves the ports and options groups up to
				// its top, growing them by the freed space. For example, config top 3 and ports
				// top 156, height 134, give ports top 3 and height 287.
				if (m_configRules != null && m_configRules.Attributes.GetNamedItem("hidden") != null && m_configRules.Attributes.GetNamedItem("hidden").Value == "1") {
    				groupBoxConfig.Visible = false;
	    			groupBoxPorts.SuspendLayout();
		    		groupBoxOptions.SuspendLayout();
	    			groupBoxPorts.Height = groupBoxPorts.Height + (groupBoxPorts.Top - groupBoxConfig.Top);
    				groupBoxPorts.Top = groupBoxConfig.Top;
					groupBoxOptions.Height = groupBoxPorts.Height;
					groupBoxOptions.Top = groupBoxPorts.Top;
	    			groupBoxPorts.ResumeLayout(true);
	                groupBoxOptions.ResumeLayout(true);
				} else {
    				// Places the ports and options groups 3 pixels below the config group while
    				// keeping the ports group's bottom edge. For example, config bottom 153 and
    				// ports bottom 290 give top 156 and height 134.
    				groupBoxConfig.Visible = true;
	    			groupBoxPorts.SuspendLayout();
		    		groupBoxOptions.SuspendLayout();
	    			groupBoxPorts.Height = groupBoxPorts.Bottom - (groupBoxConfig.Bottom + 3);
    				groupBoxPorts.Top = groupBoxConfig.Bottom + 3;
					groupBoxOptions.Height = groupBoxPorts.Height;
					groupBoxOptions.Top = groupBoxPorts.Top;
	    			groupBoxPorts.ResumeLayout(true);
	                groupBoxOptions.ResumeLayout(true);
				}
                // configonly="1" re-parents the ports, options and logging groups onto this
                // control itself and hides the tab control, so only those groups remain visible.
                if (m_configRules != null && m_configRules.Attributes.GetNamedItem("configonly") != null && m_configRules.Attributes.GetNamedItem("configonly").Value == "1") {
                    this.Controls.Add(groupBoxPorts);
					this.Controls.Add(groupBoxOptions);
					this.Controls.Add(groupBoxLogging);
					tabOptions.Visible = false;
                }
				// logoptions="1" shows the logging group under the options group, shrinks ports
				// and options by its height, and selects the logging resize handler at the end.
				if (m_configRules != null && m_configRules.Attributes.GetNamedItem("logoptions") != null && m_configRules.Attributes.GetNamedItem("logoptions").Value == "1") {
					groupBoxLogging.Top = groupBoxOptions.Bottom - groupBoxLogging.Height;
					groupBoxPorts.Height = groupBoxPorts.Height - groupBoxLogging.Height;
					groupBoxOptions.Height = groupBoxPorts.Height;
					groupBoxLogging.Visible = true;
					logging = true;
                }
                // load the components
                s = string.Empty;
                // s will hold the name of the last qualifying option that sets SamplingInstrument
                // to the stored value.
                lsAllowedOptions = new List<string>();
                base_node = null;
                // Each Option is tested against the stored config. isOk is overwritten for every
                // compared Set, and a mismatch stops the scan only when the rule value is not
                // "Manual". The option's outcome is therefore the result of the last Set compared.
                foreach (XmlNode ruleNode in m_configRules.SelectNodes("Option"))
                {
					isOk = true;
					AddedToList = false;
					// initialise to the default
					if (base_node == null && ruleNode.Attributes.GetNamedItem("default") != null && ruleNode.Attributes.GetNamedItem("default").Value == "1") {
						base_node = ruleNode;
					}
                    foreach (XmlNode col in ruleNode.SelectNodes("Set"))
                    {
                        sName = col.Attributes.GetNamedItem("name").Value;
                        // Sets named InstrumentBitmap, HasHydrogenCarrier or HasSampleGas are
                        // never compared, so they cannot disqualify an option.
                        if (string.Compare(sName, "InstrumentBitmap", StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(sName, "HasHydrogenCarrier", StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(sName, "HasSampleGas", StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
							// A config option that is not stored compares as "N/A", so a rule
							// value must match a stored value exactly, case included.
							isOk = m_options.GetConfigOption(sName, "N/A") == col.InnerText;
							if (!isOk && col.InnerText != "Manual") {
								break;
							}
							// Only a matching SamplingInstrument Set marks the option as the
							// sampling option placed first in the chain below.
							if (isOk && sName == "SamplingInstrument") {
								AddedToList = true;
							}
                        }
                    }
					if (isOk)
					{
						// A qualifying option brings all of its Config/AddOption names with it;
						// the list can hold duplicates.
						lsAllowedOptions.Add(ruleNode.Attributes.GetNamedItem("name").Value);
						foreach (XmlNode col1 in ruleNode.SelectNodes("Config/AddOption"))
						{
							lsAllowedOptions.Add(col1.Attributes.GetNamedItem("name").Value);
						}
						if (AddedToList)
						{
							s = ruleNode.Attributes.GetNamedItem("name").Value;
						}
					}
                }
				// If no Option currently selected, initialise to the default option
                if (base_node != null)
				{
					// Falls back to the default option when nothing qualified, or only an option
					// with an empty name did (the root Option has name '').
					if (lsAllowedOptions.Count == 0 || (lsAllowedOptions.Count == 1 && String.IsNullOrEmpty(lsAllowedOptions[0])))
					{
						AddedToList = false;
						String name;
						// set the configured options
						foreach (XmlNode xmlNode in base_node.SelectNodes("Set"))
						{
							name = xmlNode.Attributes.GetNamedItem("name").Value;
							// The default's Set values are written into m_options straight away,
							// before the user confirms anything.
							m_options.SetConfigOption(name, xmlNode.InnerText);
							if (name == "SamplingInstrument") {
								AddedToList = true;
							}
						}
						lsAllowedOptions.Add(base_node.Attributes.GetNamedItem("name").Value);
						foreach (XmlNode xmlNode1 in base_node.SelectNodes("Config/AddOption"))
						{
							lsAllowedOptions.Add(xmlNode1.Attributes.GetNamedItem("name").Value);
						}
						if (AddedToList)
						{
							s = base_node.Attributes.GetNamedItem("name").Value;
						}
					}
				}
                // Create a list of components that are initially selected
				lsInitialConfig = new List<String>();
                // The root Option (empty name) lists in its Allowed children the options that may
                // start a configuration.
                foreach (XmlNode allowedNode in m_configRules.SelectNodes("Option[@name = '']/Allowed/Option"))
                {
                    lsInitialConfig.Add(allowedNode.Attributes.GetNamedItem("name").Value);
                }

                if (!string.IsNullOrEmpty(s))
                {
                    // A sampling option the root allows directly heads the configuration on its
                    // own.
                    if (lsInitialConfig.Contains(s))
                    {
                        lsValidConfig.Add(s);
                        lsAllowedOptions.Remove(s);
                    }
                    else
                    {
                        // Otherwise looks for a root-allowed, qualified option that allows the
                        // sampling option, and adds that pair in parent-then-child order.
                        for (iOption = 0; iOption < lsAllowedOptions.Count; iOption++)
                        {
                            if (lsInitialConfig.Contains(lsAllowedOptions[iOption]) && null != (m_configRules.SelectSingleNode("Option[@name = '" + lsAllowedOptions[iOption] + "']/Allowed/Option[@name = '" + s + "']")))
                            {
                                lsValidConfig.Add(lsAllowedOptions[iOption]);
                                lsValidConfig.Add(s);
                                lsAllowedOptions.Remove(lsAllowedOptions[iOption]);
                                lsAllowedOptions.Remove(s);
                                break;
                            }
                        }
                        if (iOption == lsAllowedOptions.Count)
                        {
                            // Tries each AddOption of the sampling option as a bridge. For
                            // example, if s adds "C" and a root-allowed "A" allows "C", the
                            // configuration starts as [A, C, s].
                            foreach (XmlNode addNode in m_configRules.SelectNodes("Option[@name = '" + s + "']/Config/AddOption"))
                            {
                                sAddOption = addNode.Attributes.GetNamedItem("name").Value;
                                for (iOption = 0; iOption < lsAllowedOptions.Count; iOption++)
                                {
                                    if (lsInitialConfig.Contains(lsAllowedOptions[iOption]) && null != (m_configRules.SelectSingleNode("Option[@name = '" + lsAllowedOptions[iOption] + "']/Allowed/Option[@name = '" + sAddOption + "']")))
                                    {
                                        lsValidConfig.Add(lsAllowedOptions[iOption]);
                                        lsValidConfig.Add(sAddOption);
                                        lsValidConfig.Add(s);
                                        lsAllowedOptions.Remove(lsAllowedOptions[iOption]);
                                        lsAllowedOptions.Remove(s);
                                        if (lsAllowedOptions.Contains(sAddOption))
                                        {
                                            lsAllowedOptions.Remove(sAddOption);
                                        }
                                        break;
                                    }
                                }
                                // Stops at the first AddOption for which a bridge was found.
                                if (iOption < lsAllowedOptions.Count)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // Grows the configuration one option per pass: the first remaining qualified
                // option that any option already chosen allows is appended, and scanning restarts.
                // Example: chosen [A], remaining [X, Y], A allows Y and Y allows X, gives [A, Y]
                // and then [A, Y, X].
                isOk = true;
                while (isOk)
                {
                    isOk = false;
                    // A pass that adds nothing leaves isOk false and ends the loop.
                    for (iOption = 0; iOption < lsAllowedOptions.Count; iOption++)
                    {
                        for (j = 0; j < lsValidConfig.Count; j++)
                        {
                            if (null != (m_configRules.SelectSingleNode("Option[@name = '" + lsValidConfig[j] + "']/Allowed/Option[@name = '" + lsAllowedOptions[iOption] + "']")))
                            {
                                lsValidConfig.Add(lsAllowedOptions[iOption]);
                                lsAllowedOptions.Remove(lsAllowedOptions[iOption]);
                                isOk = true;
                                break;
                            }
                        }
                        if (isOk)
                        {
                            break;
                        }
                    }
                }
            }
            listBoxConfig.Items.Clear();
            foreach (string sDevice in lsValidConfig)
            {
                // The item value is the raw option name and the text its "option" translation;
                // other methods read the value back through ListItemHolder.Value.
                listBoxConfig.Items.Add(new ListItemHolder(sDevice, m_localize.translate("option", sDevice, sDevice)));
            }
            // Regenerates m_sConfig from the new list, so the baseline stored next is the config
            // implied by the loaded selection.
            FillAvailableList();
            // Baseline compared by OnOKClick to decide whether reconfiguration is needed.
            m_sStoreConfig = m_sConfig;
			if (!logging) {
	            this.Resize += OnFormResize;
	            // Called once directly so the layout is correct before any resize happens.
	            OnFormResize(null, null);
			} else {
	            this.Resize += OnFormResizeLogging;
	            OnFormResizeLogging(null, null);
			}
		}
		
		/// <summary>
		/// Central rebuild after any change to the selected list. It recomputes the available list,
		/// regenerates the local config, and rebuilds the options panel from the fields each
		/// selected option declares. It then recreates m_currentConfig, the ports panel, the MFC
		/// component map, the port labels and the MFC rows, in that order, because each step reads
		/// what the previous one produced.
		/// </summary>
		private void FillAvailableList()
		{
			List<string> _colAllowedOptions = null;
			List<string> options;
			List<string> colOptionsInUse;
			Dictionary<string, string> fieldValues;
			int iOption;
			bool filterOk;
			bool bDisplayingSchematic;
			XmlNode filterNode;
			XmlNode node;
			XmlNode node1;
			XmlNode defaultNode;
			string filter;
			string q;
			string key;
			string defaultValue;
			string s2;
			XmlDocument doc;
			ParamField obj;
			object[] p0;

			_colAllowedOptions = new List<string>();
			// With nothing selected, the options the root allows are offered.
			foreach (XmlNode rootAllowedNode in m_configRules.SelectNodes("Option[@name = '']/Allowed/Option"))
			{
				_colAllowedOptions.Add(rootAllowedNode.Attributes.GetNamedItem("name").Value);
			}
			
            // generate the sorted list of available instruments.
            // all instruments are by default available except those where there is a
            // match between ConfigurationOptions/Option[@name = listBoxConfig.SelectedItem]/AllowedOptions/Option[@name = node.Attributes.GetNamedItem("name").Value]
			options = new List<string>(listBoxConfig.Items.Count);
			// Values are read from the list items in display order; that order decides field order
			// and later RemoveField handling below.
			for (iOption = 0; iOption < listBoxConfig.Items.Count; iOption++)
			{
				options.Add(((ListItemHolder)listBoxConfig.Items[iOption]).Value.ToString());
            }
            if (options.Count > 0)
            {
                // With a selection, the offer becomes the union of every selected option's Allowed
                // children, minus those already selected.
                _colAllowedOptions.Clear();
                for (iOption = 0; iOption < options.Count; iOption++)
                {
                    foreach (XmlNode allowedNode in m_configRules.SelectNodes("Option[@name = '" + options[iOption] + "']/Allowed/Option"))
                    {
                        filterOk = true;
                        filterNode = allowedNode.Attributes.GetNamedItem("filter");
                        if (null != filterNode)
                        {
                            filter = filterNode.Value;
                            if (!string.IsNullOrEmpty(filter))
                            {
                                // A non-empty filter attribute is evaluated against this control's
                                // GetVariableValue and keeps the entry only when the result is
                                // exactly "1".
                                filterOk = FormulaInterpreter.ComputeValue(filter, this, true) == "1";
                            }
                        }
                        if (filterOk) {
                            q = allowedNode.Attributes.GetNamedItem("name").Value;
                            // Already selected options and duplicates are never offered.
                            if (!options.Contains(q) && !_colAllowedOptions.Contains(q))
                            {
                                _colAllowedOptions.Add(q);
                            }
                        }
                    }
                }
                for (iOption = 0; iOption < options.Count; iOption++)
                {
                    // Disallowed entries are applied after all Allowed ones, so any selected
                    // option can remove something another selected option allowed.
                    foreach (XmlNode disallowedNode in m_configRules.SelectNodes("Option[@name = '" + options[iOption] + "']/Disallowed/Option"))
                    {
                        filterOk = true;
                        filterNode = disallowedNode.Attributes.GetNamedItem("filter");
                        if (null != filterNode)
                        {
                            filter = filterNode.Value;
                            if (!string.IsNullOrEmpty(filter))
                            {
                                filterOk = FormulaInterpreter.ComputeValue(filter, this, true) == "1";
                            }
                        }
                        if (filterOk) {
                            q = disallowedNode.Attributes.GetNamedItem("name").Value;
                            if (_colAllowedOptions.Contains(q))
                            {
                                _colAllowedOptions.Remove(q);
                            }
                        }
                    }
                }
            }
            // refresh the list
            listBoxAllowed.Items.Clear();
            foreach (string s__colAllowedOptions in _colAllowedOptions)
            {
                listBoxAllowed.Items.Add(new ListItemHolder(s__colAllowedOptions, m_localize.translate("option", s__colAllowedOptions, s__colAllowedOptions)));
			}
            // update the dependent buttons
			buttonAddToCurrent.Enabled = listBoxAllowed.Items.Count > 0 ? true : false;
			buttonRemoveFromCurrent.Enabled = listBoxConfig.Items.Count > 0 ? true : false;
			// now generate the config
			m_colControlledDevices = new List<string>();
            m_mapFields = new Dictionary<string, Object>();

            m_sConfig = string.Empty;
            if (listBoxConfig.Items.Count != 0) {
                m_sConfig = m_options.CreateLocalConfig(this, ref m_colControlledDevices, ref m_mapFields);
            }
            // Traces the number of devices the generated config controls.
            Tracer.Info("Controlled devices:" + m_colControlledDevices.Count);
            // generate the list of all possible params or headings
            bDisplayingSchematic = false;
            colOptionsInUse = new List<string>();
            // Collects field and frame names option by option. A Field adds a name and a
            // RemoveField removes it, so a later option can remove an earlier option's field or
            // add back one removed earlier.
            for (iOption = 0; iOption < options.Count; iOption++)
            {
                if (options[iOption] == "Unity 2")
                {
                    bDisplayingSchematic = true;
                }
                // Field entries use the same "1"-only filter rule as the Allowed entries.
                foreach (XmlNode column in m_configRules.SelectNodes("Option[@name = '" + options[iOption] + "']/Config/Field"))
                {
                    filterOk = true;
                    filterNode = column.Attributes.GetNamedItem("filter");
                    if (null != filterNode)
                    {
                        filter = filterNode.Value;
                        if (!string.IsNullOrEmpty(filter))
                        {
                            filterOk = FormulaInterpreter.ComputeValue(filter, this, true) == "1";
                        }
                    }
                    if (filterOk)
                    {
                        q = column.Attributes.GetNamedItem("name").Value;
                        if (!colOptionsInUse.Contains(q))
                        {
                            colOptionsInUse.Add(q);
                        }
                    }
                }
                // RemoveField entries use the same filter rule and only remove names already
                // collected.
                foreach (XmlNode removeNode in m_configRules.SelectNodes("Option[@name = '" + options[iOption] + "']/Config/RemoveField"))
                {
                    filterOk = true;
                    filterNode = removeNode.Attributes.GetNamedItem("filter");
                    if (null != filterNode)
                    {
                        filter = filterNode.Value;
                        if (!string.IsNullOrEmpty(filter))
                        {
                            filterOk = FormulaInterpreter.ComputeValue(filter, this, true) == "1";
                        }
                    }
                    if (filterOk)
                    {
                        q = removeNode.Attributes.GetNamedItem("name").Value;
                        if (colOptionsInUse.Contains(q))
                        {
                            colOptionsInUse.Remove(q);
                        }
                    }
                }
            }
            // build a frame around these fields
            fieldValues = new Dictionary<string, string>();
            // Field and Frame definitions are looked up under the first child of the document that
            // holds ConfigRules, that is, the local options file.
            node1 = m_configRules.OwnerDocument.FirstChild;
            // we really have to do this dynamically.
            s2 = "<xml><Parameters><FrameRow><Frame border=\"0\">";
            // A name that matches a Field definition gets its own row; otherwise it is looked up
            // as a Frame caption and the frame's contents are inlined.
            foreach (string option in colOptionsInUse)
            {
                q = option;
                // Names matching neither a Field nor a Frame caption add nothing to the panel.
                node = node1.SelectSingleNode("Parameters//Field[@name = '" + q + "']");
                if (null != node)
                {
                    s2 = s2 + ("<FieldRow>" + node.OuterXml + "</FieldRow>");
                    defaultValue = string.Empty;
                    defaultNode = node.SelectSingleNode("Default");
                    if (null != defaultNode)
                    {
                        defaultValue = defaultNode.InnerText;
                    }
                    // The stored config value wins; the field's Default text, or empty, is used
                    // only when nothing is stored.
                    fieldValues[q] = m_options.GetConfigOption(q, defaultValue);
                }
                else
                {
                    // Frame contents are inlined as they are, and values are gathered for the
                    // Field nodes the query finds.
                    node = node1.SelectSingleNode("Parameters//Frame[@caption = '" + q + "']");
                    if (null != node)
                    {
                        s2 = s2 + node.InnerXml;
                        foreach (XmlNode node2 in node.SelectNodes("//Field"))
                        {
                            key = node2.Attributes.GetNamedItem("name").Value;
                            defaultValue = string.Empty;
                            defaultNode = node2.SelectSingleNode("Default");
                            if (null != defaultNode)
                            {
                                defaultValue = defaultNode.InnerText;
                            }
                            fieldValues[key] = m_options.GetConfigOption(key, defaultValue);
                        }
                    }
                }
            }
            // The closing tags complete the single frame, and the string is parsed once it is
            // complete.
            s2 = s2 + "</Frame></FrameRow></Parameters></xml>";
            doc = new XmlDocument();
            // A malformed Field or Frame fragment from the options file makes parsing throw here,
            // and the rest of the rebuild does not run.
            doc.LoadXml(s2);
            // pick up the current fields before we switch the parameter display
            foreach (string s_m_objParamDisplay_GetParameterNames in m_objParamDisplay.GetParameterNames())
            {
                key = s_m_objParamDisplay_GetParameterNames;
                // Names in the new frame keep their stored values; other fields now on screen
                // carry their screen values into the new panel.
                if(!fieldValues.ContainsKey(key))
                {
                    fieldValues[key] = m_objParamDisplay.GetVariableValue(key);
                }
            }
            // and set them in the new display
            m_objParamDisplay.ValueChanged -= OnOptionValueChanged;  // or else we would write the values to the registry
            // The panel is emptied and rebuilt from the generated frame while its change handler
            // is detached.
            m_objParamDisplay.Clear();
            m_objParamDisplay.FromXML(doc.FirstChild.SelectSingleNode("Parameters"));
            foreach (string s_fieldValues_Keys in fieldValues.Keys)
            {
                key = s_fieldValues_Keys;
                m_objParamDisplay.SetVariableValue(key, fieldValues[key]);
                obj = m_objParamDisplay.findParam(key); 
                if(null != obj)
                {
                    // Replays each value through the panel's own change handling so dependent
                    // behaviours in the panel update without the control's handler running.
                    m_objParamDisplay.OnFieldValueChanged(obj, fieldValues[key]);
                }
            }
            // Reattached only after all values are restored.
            m_objParamDisplay.ValueChanged += OnOptionValueChanged;

            m_objParamDisplay.Refresh(true);

            Refresh();

            // Built from the regenerated config text; the port fields, port labels and MFC rows
            // below translate through it, so it must come first.
            m_currentConfig = new BonanzaConfiguration(m_options.Base, m_sConfig);
            // The controlled device list from CreateLocalConfig decides which port fields exist.
            FindAvailablePorts(m_colControlledDevices);
			GetDeviceMFCMap(m_sConfig);

            // update the device labels
            foreach (Control col in groupBoxPorts.Controls)
            {
                // A label named labelPortN shows device N-1; for example labelPort2 shows
                // m_colControlledDevices[1]. Substring(9) skips the "labelPort" prefix.
                if (col.Name.StartsWith("labelPort") && Int32.TryParse(col.Name.Substring(9), out iOption))
                {
                    p0 = new object[1] { m_currentConfig.localize.translate("device", m_colControlledDevices[iOption-1], m_colControlledDevices[iOption-1]) };
                    col.Text = Localization.LocalizeString(MsgIds.PortDescription, p0);
                }
            }

			// Needs the component map built just above and the current port map.
			GetMFCmap();
            // The harness box is shown only while the option named in the check above is selected.
            checkBoxUseUnity1Harness.Visible = bDisplayingSchematic;
		}
		
        /// <summary>
        /// Rebuilds the comms panel with one discrete port field per controlled device. Each field
        /// offers the translated simulate label followed by every serial port, and any ExtraPorts
        /// XML is appended. Values come from m_mapDevicePorts, overridden by whatever the panel
        /// showed before.
        /// </summary>
        private void FindAvailablePorts(List<String> colDevices)
        {
            int i;
            int iPort;
            System.Text.StringBuilder sXmlDoc;
            Dictionary<string, string> fieldValues;
            string s;
            string s2;
            ParamField objParam;
            XmlDocument schematicDom;
            object[] p0;
            string sDevicePort;
            string sDevice;
            string sPort;
            string s_sLabel = m_localize.translate("constant", s_SimPort, s_SimPort);
            for (i = 0; i < colDevices.Count; i++)
            {
                sDevicePort = String.Format("{0}_Port", colDevices[i]);
                // Only missing keys are seeded, from the saved option or "Simulate", so choices
                // made in this session survive a rebuild.
                if (!m_mapDevicePorts.ContainsKey(sDevicePort))  // ensure we don't obscure existing settings
				{
					sPort = m_options.GetConfigOption(sDevicePort, s_SimPort);
                    m_mapDevicePorts.Add(sDevicePort, sPort);
				}
            }
            sXmlDoc = new System.Text.StringBuilder(10000);
            sXmlDoc.AppendLine("<xml><FrameRow><Frame border='0'>");
            // For example, a simulate label "Simulate" with ports COM1 and COM3 gives the discrete
            // list "Simulate|COM1|COM3".
            s = s_sLabel;
			for (iPort = 0; iPort < m_serialPorts.Count; iPort++)
			{
				s = s + "|" + m_serialPorts[iPort];
			}
            for (i = 0; i < colDevices.Count; i++)
            {
                sXmlDoc.AppendLine ("<FieldRow>");
				// The field name "<device>_Port" is also the key into m_mapDevicePorts and the
				// config option name OnOKClick saves.
				sXmlDoc.AppendFormat("\t<Field name='{0}_Port' type='Alphanumeric'>\n", colDevices[i]);
                s2 = m_currentConfig.localize.translate("device", colDevices[i], colDevices[i]);
				p0 = new object[1] {s2};

				sXmlDoc.AppendFormat("\t\t<Caption align='Left'>{0}</Caption>\n", Localization.LocalizeString(MsgIds.PortDescription, p0));
				// The default is the raw stored port, or the untranslated simulate constant.
				sXmlDoc.AppendFormat("\t\t<Default>{0}</Default>\n", m_mapDevicePorts[string.Format("{0}_Port", colDevices[i])]);
                // The Trim drops a leading or trailing "|", for example when the translated
                // simulate label is empty.
                sXmlDoc.AppendFormat("\t\t<Value type='Discrete'>{0}</Value>\n", s.Trim(new char[] { '|' }));
				sXmlDoc.AppendLine ("\t</Field>");
                sXmlDoc.AppendLine ("</FieldRow>");
            }
			// ExtraPorts fields sit in the same frame, after the device port rows.
			if (null != m_ExtraPorts) {
                sXmlDoc.AppendLine(m_ExtraPorts.InnerXml);
			}
			sXmlDoc.AppendLine("</Frame></FrameRow></xml>");
            schematicDom = new XmlDocument();
            schematicDom.LoadXml(sXmlDoc.ToString());
            // populate the data into the display
            fieldValues = new Dictionary<string, string>();
            // Every map entry, including IPAddress and SimulateRobot, is offered to the new panel.
            foreach (string s_m_mapDevicePorts_Keys in m_mapDevicePorts.Keys)
            {
                sDevice = s_m_mapDevicePorts_Keys;
                fieldValues[sDevice] = m_mapDevicePorts[sDevice];
			}
			// Unlike the options panel, values already on screen override the map for names
			// present in both.
			foreach (string s_m_objCommsDisplay_GetParameterNames in m_objCommsDisplay.GetParameterNames())
			{
				sDevice = s_m_objCommsDisplay_GetParameterNames;
				if (fieldValues.ContainsKey(sDevice))
				{
					fieldValues[sDevice] = m_objCommsDisplay.GetVariableValue(sDevice);
				}
			}
            // and set them in the new display
            m_objCommsDisplay.ValueChanged -= OnCommsValueChanged;  // or else we would write the values to the registry
            // The panel is emptied and rebuilt while OnCommsValueChanged is detached, so restoring
            // values does not write back into the map.
            m_objCommsDisplay.Clear();
            m_objCommsDisplay.FromXML(schematicDom.FirstChild);
            foreach (string s_fieldValues_Keys2 in fieldValues.Keys)
            {
                sDevice = s_fieldValues_Keys2;
                m_objCommsDisplay.SetVariableValue(sDevice, fieldValues[sDevice]);
                objParam = m_objCommsDisplay.findParam(sDevice); // force the change to trigger behaviors
                if(null != objParam)
                {
                    m_objCommsDisplay.OnFieldValueChanged(objParam, fieldValues[sDevice]);
                }
            }
            // Reattached after every value has been replayed through the panel's own change
            // handling.
            m_objCommsDisplay.ValueChanged += OnCommsValueChanged;
            m_objCommsDisplay.Refresh(true);

            Refresh();
        }
		
        /// <summary>
        /// Returns false as soon as a detected MFC of any controlled device has the mapping
        /// GetMFCMapping returns for empty device and MFC names. MFCs are detected by sending "CB"
        /// to each device and reading Flow1, Flow2 and DigitalMFCs flags. With no open engine
        /// nothing is detected and the result is true.
        /// </summary>
        private bool AllMFCsAssigned()
		{
			bool bResult;
			string m;
			string sMapMFC;
			int idxDevice;
			int idxStart;
			int idxEnd;
			int digMFCs;
			List<string> dd;
			// Queries are sent only when a method engine exists and is open.
			bool requiresH2 = m_methodEngine != null && m_methodEngine.IsOpen;
			bResult = true;
			// The reference value is the mapping returned for empty device and MFC names; each
			// detected MFC's mapping is compared with it.
			sMapMFC = m_options.GetMFCMapping("", "");
			for (idxDevice = 0; idxDevice < m_options.ControlledDevices.Count; idxDevice++)
			{
				m = string.Empty;
				if (requiresH2) 
				{
					// The device is addressed as "Port:<port>:<device>", with the port taken from
					// the current map, not the saved options.
					m = m_methodEngine.DirectExecute("Port:" + m_mapDevicePorts[String.Format("{0}_Port", m_options.ControlledDevices[idxDevice])] + ":" + m_options.ControlledDevices[idxDevice], "CB", false);
				}
				dd = new List<string>();
				if (m.IndexOf("Flow1=1") >= 0) {
					dd.Add("MFC1");
				}
				if (m.IndexOf("Flow2=1") >= 0) {
					dd.Add("MFC2");
				}
                if (m.IndexOf("DigitalMFCs=") >= 0) {
                    // 12 is the length of "DigitalMFCs="; the digits that follow give the count.
                    idxStart = m.IndexOf("DigitalMFCs=") + 12;
                    idxEnd = idxStart;
                    while (idxEnd < m.Length && m[idxEnd] >= '0' && m[idxEnd] <= '9')
                    {
                        idxEnd = idxEnd + 1;
                    }
                    // If no digits follow the marker, the empty substring makes this conversion
                    // throw.
                    digMFCs = Convert.ToInt32(m.Substring(idxStart, idxEnd - idxStart));
					for (int i = 0; i < digMFCs; i++) {
						// For example, "Flow1=1,DigitalMFCs=3" gives MFC1, MFC2 and MFC3, with
						// MFC1 not repeated.
						if (!dd.Contains("MFC" + (i + 1).ToString())) {
							dd.Add("MFC" + (i + 1).ToString());
						}
					}
                }
				for (int i = 0; i < dd.Count; i++) {
					// One matching MFC is enough to stop both loops and return false.
					if (m_options.GetMFCMapping(m_options.ControlledDevices[idxDevice], dd[i]) == sMapMFC) {
						bResult = false;
						break;
					}
				}
				if (!bResult)
				{
					break;
				}
			}
            return bResult;
		}

		/// <summary>
		/// Builds m_colMFCDevs and m_mapMFCComponents from the schematics of the options named in
		/// the given config XML, plus the options their master-config entries allow. Options that
		/// end up listed against an MFC are then removed from the config and the method recurses on
		/// what is left. Each call resets both maps, so the result is the one from the final call
		/// that removed nothing.
		/// </summary>
		private void GetDeviceMFCMap(string sAllowedOptions)
		{
			List<string> _colSelectedOptions = null;
			XmlNodeList colOptions;
			XmlNode configNode;
			XmlNode removeNode;
			XmlNode node2;
			XmlNodeList colNames;
			XmlDocument domConfig = null;
			XmlDocument domMasterConfig = null;
			XmlDocument schematicDom = null;
			string sOption;
			string sGroup;
			string sSchematic;
			string sDevice;
			string nameNode;
			int iNameLen;
			int iOption;
			int iGas;
			int j, k;
			List<string> sList;
			Dictionary<string, List<KeyValuePair<string, string>>> colFlows;
			List<KeyValuePair<string, string>> g;
			KeyValuePair<string, string> component;
			KeyValuePair<string, string> component1;
			bool reprocess;

			// Both maps are reset first, so if either document fails to load they stay empty.
			m_colMFCDevs = new Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>>();
			m_mapMFCComponents = new Dictionary<string, Dictionary<string, string>>();
			// Both the config text and the master config must load; otherwise no MFC information
			// is produced.
			if (Options.LoadDomDocument(ref domConfig, sAllowedOptions, false) && Options.LoadDomDocument(ref domMasterConfig, m_options.MASTER_CONFIG_FILE))
			{
				_colSelectedOptions = new List<string>();
                // first load up a list of configurations to find possible MFCs
				colOptions = domConfig.FirstChild.SelectNodes("Option");
				// Collects each Option of the config once, then folds in its master-config
				// AllowedOptions and removes its DisallowedOptions. A later option can therefore
				// remove a name an earlier option added.
				for (iOption = 0; iOption < colOptions.Count; iOption++)
				{
                    sOption = colOptions[iOption].Attributes.GetNamedItem("name").Value;
                    if(!_colSelectedOptions.Contains(sOption))
                    {
                        _colSelectedOptions.Add(sOption);
                    }
                    // Options without a master-config entry are kept but add nothing.
                    configNode = domMasterConfig.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sOption + "']");
                    if(null != configNode)
                    {
                        foreach (XmlNode name in configNode.SelectNodes("AllowedOptions/Option"))
                        {
                            sGroup = name.Attributes.GetNamedItem("name").Value;
                            if (!_colSelectedOptions.Contains(sGroup))
                            {
                                _colSelectedOptions.Add(sGroup);
                            }
                        }
                        // Disallowed names are removed from the list collected so far, including
                        // options named directly in the config.
                        foreach (XmlNode name in configNode.SelectNodes("DisallowedOptions/Option"))
                        {
                            sGroup = name.Attributes.GetNamedItem("name").Value;
                            if (_colSelectedOptions.Contains(sGroup))
                            {
                                _colSelectedOptions.Remove(sGroup);
                            }
                        }
                    }
                }
                // Every option in the list, whether named in the config or allowed by one, has its
                // schematic scanned.
                for (iOption = 0; iOption < _colSelectedOptions.Count; iOption++)
                {
                    configNode = domMasterConfig.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + _colSelectedOptions[iOption] + "']");
                    if(null != configNode)
                    {
                        // Each matched master-config Option needs a Schematic child; an empty one
                        // skips the option.
                        sSchematic = configNode.SelectSingleNode("Schematic").InnerText;
                        if (!string.IsNullOrEmpty(sSchematic))
                        {
                            // The path is resolved by the options object before loading.
                            sSchematic = m_options.ParseRelativePath(sSchematic);
                            if (Options.LoadDomDocument(ref schematicDom, sSchematic, false))
                            {
                                // root node is xml, we want to find the Devices/Device nodes
                                foreach (XmlNode col1 in schematicDom.FirstChild.SelectNodes("Devices/Device"))
                                {
                                    node2 = col1.Attributes.GetNamedItem("name");
                                    if (null != node2)
                                    {
                                        sList = new List<string>();
                                        sDevice = node2.Value;
                                        // Only components whose type is MassFlowController are
                                        // considered; devices without a name attribute are
                                        // skipped.
                                        colNames = col1.SelectNodes("Components/Component[@type = 'MassFlowController']");
                                        for (j = 0; j < colNames.Count; j++)
                                        {
                                            nameNode = colNames.Item(j).Attributes.GetNamedItem("name").InnerText; // "MFC1" "MFC2" "H2Generator"
										    iNameLen = nameNode.Length-1;
										    // Scans back over trailing digits to split the name.
										    // "AB12" gives suffix "12" and key "MFC12"; a name
										    // without trailing digits is filed as suffix "1" and
										    // key "MFC1".
										    while (iNameLen >= 0 && nameNode[iNameLen] >= '0' && nameNode[iNameLen] <= '9')
                                            {
                                                iNameLen = iNameLen - 1;
                                            }
                                            iNameLen = iNameLen + 1;
                                            if (iNameLen < nameNode.Length) {
                                                if (!m_mapMFCComponents.ContainsKey(sDevice)) {
                                                   m_mapMFCComponents[sDevice] = new Dictionary<string, string>();
                                                }
                                                // Records the full component name under its numeric
                                                // suffix, so GetMFCmap can caption a fixed MFC row.
                                                m_mapMFCComponents[sDevice][nameNode.Substring(iNameLen)] = nameNode;
                                                nameNode = "MFC" + nameNode.Substring(iNameLen);
                                            } else  {
                                                if (!m_mapMFCComponents.ContainsKey(sDevice)) {
                                                   m_mapMFCComponents[sDevice] = new Dictionary<string, string>();
                                                }
                                                m_mapMFCComponents[sDevice]["1"] = nameNode;
                                                // With no trailing digits, a later such component on
                                                // the same device replaces the earlier one under
                                                // suffix "1".
                                                nameNode = "MFC1";
                                            }
                                            if (!sList.Contains(nameNode))
                                            {
                                               sList.Add(nameNode);
                                            }
                                        }
                                        if (sList.Count > 0)
                                        {
                                            // Entries from several options' schematics accumulate
                                            // in the same per-device lists.
                                            if (m_colMFCDevs.ContainsKey(sDevice))
                                            {
                                                colFlows = m_colMFCDevs[sDevice];
                                            }
                                            else
                                            {
                                                colFlows = new Dictionary<string, List<KeyValuePair<string, string>>>();
                                                m_colMFCDevs.Add(sDevice, colFlows);
                                            }
                                            for (iGas = 0; iGas < sList.Count; iGas++)
                                            {
                                                if (colFlows.ContainsKey(sList[iGas]))
                                                {
												    g = colFlows[sList[iGas]];
                                                }
                                                else
                                                {
												    g = new List<KeyValuePair<string, string>>();
                                                    colFlows.Add(sList[iGas], g);
                                                }
                                                // A device carrying a Bounds or Border element marks
                                                // the MFC as fixed: an empty-keyed pair is added
                                                // once. GetMFCmap shows such an MFC as Permanent
                                                // when that pair is its only entry.
                                                if (col1.SelectSingleNode("Bounds") != null || col1.SelectSingleNode("Border") != null) {
                                                   for (k = 0; k < g.Count; k++)
                                                   {
                                                      component = g[k];
                                                      if (string.IsNullOrEmpty(component.Key))
                                                      {
                                                         break;
                                                      }
                                                   }
                                                   if (k == g.Count)
                                                   {
                                                      string s_sOption = string.Empty;
                                                      component1 = new KeyValuePair<string, string>(s_sOption, s_sOption);
                                                      g.Add(component1);
                                                   }
                                                } else {
                                                   // Otherwise the option is listed as able to drive
                                                   // this MFC, unless it already is (names compared
                                                   // case-insensitively).
                                                   for (k = 0; k < g.Count; k++)
                                                   {
                                                      component = g[k];
                                                      if (string.Compare(component.Key, _colSelectedOptions[iOption], true) == 0)
                                                      {
                                                         break;
                                                      }
                                                   }
                                                   if (k == g.Count)
                                                   {
                                                       // The caption is the master-config Caption of the
                                                       // option, shown in the designation combo unless a
                                                       // "configcaption" translation exists.
                                                       component1 = new KeyValuePair<string, string>(_colSelectedOptions[iOption], configNode.SelectSingleNode("Caption").InnerText);
                                                       g.Add(component1);
                                                   }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Removes from the config every Option that appears as a key in any MFC list and,
                // if anything went, repeats on the reduced XML. Each round removes at least one
                // node, so the recursion ends.
                reprocess = false;
                foreach (string sDeviceKey in m_colMFCDevs.Keys)
                {
                    foreach (string sMFCDesignation in m_colMFCDevs[sDeviceKey].Keys)
                    {
						foreach (KeyValuePair<string, string> s_colMFCDevs_miDev_miMFC in m_colMFCDevs[sDeviceKey][sMFCDesignation])
						{
							// Keys that match no Option node in the config are ignored.
							removeNode = domConfig.FirstChild.SelectSingleNode("Option[@name = '" + s_colMFCDevs_miDev_miMFC.Key + "']");
                            if(null != removeNode)
                            {
                                removeNode.ParentNode.RemoveChild(removeNode);
                                reprocess = true;
                            }
						}
                    }
                }
                if (reprocess)
                {
                    // The recursive call resets both maps and rebuilds them from the reduced
                    // config.
                    GetDeviceMFCMap(domConfig.OuterXml);
                }
			}
		}

		/// <summary>
		/// Builds one row per detected MFC on the gas tab: device label, address, designation combo
		/// and gas list. Detection uses the instrument's "CB" reply when the engine is open,
		/// otherwise the schematic map. Only MFCs the schematics list are shown. Afterwards the
		/// group is grown to fit and the change handler runs once per device.
		/// </summary>
		private void GetMFCmap()
		{
            string sMFCs;
            string sText;
            string sDD;
			string petDevName;
            Norrato.TOFDS.GlobalObject.DPAStatus status;
            bool bRequiresH2;
            int iStatus = 0;
            int numMFCs = 0;
            int digMFCs;
            int yPos;
            Dictionary<int, ComboBox> comboByIndex;

            // True only when a method engine is open; then the instrument is queried for MFCs and
            // gases.
            bRequiresH2 = m_methodEngine != null && m_methodEngine.IsOpen;
            yPos = labelMFCDevice.Bottom + 6;

            // The first five children are the designer's header and placeholder labels added in
            // InitializeComponent; everything after them is a row from the previous rebuild and is
            // removed.
            while (groupBoxMFCs.Controls.Count > 5)
			{
				groupBoxMFCs.Controls.RemoveAt(5);
			}
			
			comboByIndex = new Dictionary<int, ComboBox>();
			// Device order follows the controlled device list, so rows are grouped by device in
			// that order.
			for (int i = 0; i < m_colControlledDevices.Count; i++)
			{
				sMFCs = string.Empty;
                string sPort = String.Format("{0}_Port", m_colControlledDevices[i]);
                // The saved port is compared with the port currently chosen; the status check
                // below applies only when they are equal.
                string sSavePort = m_options.GetDevicePort(m_colControlledDevices[i]);
				if (bRequiresH2)
				{
                    // Fix for 0001052 ... Cannot move on to next device while it is errored...
                    if (m_mapDevicePorts[sPort] == sSavePort)
                    {
                        // Status keys may carry a ":suffix"; only the part before the colon is
                        // compared, so "Dev:1" matches device "Dev". The query is skipped only
                        // when the matched entry reports Error, and a device with no entry is
                        // queried.
                        List<KeyValuePair<string, Norrato.TOFDS.GlobalObject.DPAStatus>> obj = Norrato.TOFDS.Preferences.GetStaticElement(m_instrumentClass).InstrumentStatusCode;
                        int iPos;
                        for (iPos = 0; iPos < obj.Count; iPos++)
                        {
                            petDevName = obj[iPos].Key;
                            // Only the first colon matters; everything after it is dropped.
                            if (petDevName.Contains(":"))
                                petDevName = petDevName.Substring(0, petDevName.IndexOf(':'));
                            if (petDevName == m_colControlledDevices[i])
                                break;
                        }
                        // iPos equal to Count means no status entry names this device.
                        if (iPos < obj.Count)
                        {
                            status = obj[iPos].Value;
                            if (status != Norrato.TOFDS.GlobalObject.DPAStatus.Error)
                            {
                                sMFCs = m_methodEngine.DirectExecuteEx("Port:" + m_mapDevicePorts[sPort] + ":" + m_colControlledDevices[i], "CB", false, ref iStatus);
                            }
                        }
                        else
                        {
                            sMFCs = m_methodEngine.DirectExecuteEx("Port:" + m_mapDevicePorts[sPort] + ":" + m_colControlledDevices[i], "CB", false, ref iStatus);
                        }
                    }
                    else
                    {
                        sMFCs = m_methodEngine.DirectExecuteEx("Port:" + m_mapDevicePorts[sPort] + ":" + m_colControlledDevices[i], "CB", false, ref iStatus);
                    }
				}
				
				List<String> colInstrumentNames = new List<String>();
				// With no reply (offline, skipped or empty), the MFC designations come from the
				// schematic map instead.
				if (String.IsNullOrEmpty(sMFCs))
				{
					if (m_colMFCDevs.ContainsKey(m_colControlledDevices[i])) {
						Dictionary<string, List<KeyValuePair<string, string>>> colMFCDevs = m_colMFCDevs[m_colControlledDevices[i]];
                        foreach (string s_colMFCDevs_Keys in colMFCDevs.Keys)
						{
							colInstrumentNames.Add(s_colMFCDevs_Keys);
						}
					}
				}
				else
				{
                    // Analogue flags mark MFC1 and MFC2 independently of the digital count.
                    if (sMFCs.IndexOf("Flow1=1") >= 0)
                    {
                        colInstrumentNames.Add("MFC1");
                    }
                    if (sMFCs.IndexOf("Flow2=1") >= 0)
                    {
                        colInstrumentNames.Add("MFC2");
                    }
					digMFCs = 0;
                    if (sMFCs.IndexOf("DigitalMFCs=") >= 0) {
                        // The count runs up to the next comma, if any. "Flow1=1,DigitalMFCs=3,X"
                        // gives "3", and so MFC1, MFC2 and MFC3.
                        string mfcDetect = sMFCs.Substring(sMFCs.IndexOf("DigitalMFCs=") + 12);
                        if (mfcDetect.IndexOf(",") >= 0) {
                            mfcDetect = mfcDetect.Substring(0, mfcDetect.IndexOf(","));
                        }
                        // A count that is not a number makes this conversion throw; the exception
                        // leaves this method and ends the rebuild.
                        digMFCs = Convert.ToInt32(mfcDetect);
						for (int j = 0; j < digMFCs; j++) {
							if (!colInstrumentNames.Contains("MFC" + (j + 1).ToString())) {
								colInstrumentNames.Add("MFC" + (j + 1).ToString());
							}
						}
					}
				}
				// Sorted as strings, so rows appear in that order within each device.
				colInstrumentNames.Sort();
				
				if (m_colMFCDevs.ContainsKey(m_colControlledDevices[i])) {
					Dictionary<string, List<KeyValuePair<string, string>>> colMFCDevs = m_colMFCDevs[m_colControlledDevices[i]];
					if (null != colMFCDevs && colMFCDevs.Count > 0) {
						for (int j = 0; j < colInstrumentNames.Count; j++) {
							string sMFC = colInstrumentNames[j];
							// Dropping the "MFC" prefix gives the number, for example "MFC2" gives
							// 2; that number addresses the MFC in gas queries and row tags.
							int iMFC = Convert.ToInt32(sMFC.Substring(3));
							if (!m_mapMFCMaxFlow.ContainsKey(m_colControlledDevices[i])) {
								m_mapMFCMaxFlow.Add(m_colControlledDevices[i], new Dictionary<int, float>());
							}
							if (!m_mapMFCMaxFlow[m_colControlledDevices[i]].ContainsKey(iMFC)) {
								// The full-scale flow is read from options once per device and MFC
								// and is not refreshed on later rebuilds.
								m_mapMFCMaxFlow[m_colControlledDevices[i]].Add(iMFC, (float)m_options.GetControlledMFCFlow(m_colControlledDevices[i], iMFC));
							}
							// An MFC detected on the instrument but absent from every schematic
							// list gets no row.
							if (colMFCDevs.ContainsKey(sMFC)) {
								List<KeyValuePair<string, string>> colFlows = colMFCDevs[sMFC];
								if (colFlows.Count > 0) {
									Label labelDevice = new Label();
									labelDevice.Location = new System.Drawing.Point(labelMFCDevice.Left, yPos);
									labelDevice.Name = String.Format("labelMFCDevice{0:0}", numMFCs + 1);
									labelDevice.Size = new System.Drawing.Size(74, 13);
									labelDevice.Text = m_currentConfig.localize.translate("device", m_colControlledDevices[i], m_colControlledDevices[i]);
									labelDevice.UseCompatibleTextRendering = false;

									Label labelId = new Label();
									labelId.Location = new System.Drawing.Point(labelMFCId.Left, yPos);
									labelId.Name = String.Format("labelMFCId{0:0}", numMFCs + 1);
									labelId.Size = new System.Drawing.Size(30, 13);
									labelId.Text = sMFC.Substring(3);
									labelId.UseCompatibleTextRendering = false;
									
									ComboBox comboBoxMFCType = new ComboBox();
									comboBoxMFCType.DropDownStyle = ComboBoxStyle.DropDownList;
									comboBoxMFCType.Enabled = true;
									comboBoxMFCType.FormattingEnabled = true;
									// The combo sits 4 pixels higher than its row's labels so the
									// text lines up.
									comboBoxMFCType.Location = new System.Drawing.Point(labelMFCDesignation.Left, yPos - 4);
									comboBoxMFCType.Name = String.Format("cmbMFCmap{0:0}", numMFCs + 1);
									comboBoxMFCType.Size = new System.Drawing.Size(145, 21);

                                    Label labelGases = new Label();
                                    labelGases.AutoSize = true;
                                    labelGases.Location = new System.Drawing.Point(labelMFCGases.Left, yPos);
                                    labelGases.Name = String.Format("labelMFCGases{0:0}", numMFCs + 1);
                                    labelGases.Size = new System.Drawing.Size(74, 13);
									labelGases.Text = String.Empty;
									labelGases.UseCompatibleTextRendering = false;
									
									groupBoxMFCs.Controls.Add(labelDevice);
									groupBoxMFCs.Controls.Add(labelId);
									groupBoxMFCs.Controls.Add(comboBoxMFCType);
									groupBoxMFCs.Controls.Add(labelGases);

									// Rows are 23 pixels apart; extra gas lines add more below.
									yPos = yPos + 23;
									// Only the first combo of each device is kept, and the final
									// loop fires the change handler for it.
									if (!comboByIndex.ContainsKey(i)) {
										comboByIndex.Add(i, comboBoxMFCType);
									}

									// Stays empty when offline, so the gas parsing below is
									// skipped.
									sText = String.Empty;
                                    // FR 288 - detect and list available gases.
                                    if (bRequiresH2)
                                    {
                                        // Same rule as for the "CB" query above: skip only when
                                        // the saved port is in use and the device reports Error.
                                        string petDevPort = String.Format("{0}_Port", m_colControlledDevices[i]);
                                        sSavePort = m_options.GetDevicePort(m_colControlledDevices[i]);
                                        if (m_mapDevicePorts[petDevPort] == sSavePort)
                                        {
                                            List<KeyValuePair<string, Norrato.TOFDS.GlobalObject.DPAStatus>> obj = Norrato.TOFDS.Preferences.GetStaticElement(m_instrumentClass).InstrumentStatusCode;
                                            int iPos;
                                            for (iPos = 0; iPos < obj.Count; iPos++)
                                            {
                                                petDevName = obj[iPos].Key;
                                                if (petDevName.Contains(":"))
                                                    petDevName = petDevName.Substring(0, petDevName.IndexOf(':'));
                                                if (petDevName == m_colControlledDevices[i])
                                                    break;
                                            }
                                            if (iPos < obj.Count)
                                            {
                                                status = obj[iPos].Value;
                                                if (status != Norrato.TOFDS.GlobalObject.DPAStatus.Error)
                                                {
                                                    // "FG <n>" asks the device for the gas table of MFC
                                                    // n.
                                                    sText = m_methodEngine.DirectExecuteEx("Port:" + m_mapDevicePorts[petDevPort] + ":" + m_colControlledDevices[i], "FG " + iMFC.ToString(), false, ref iStatus);
                                                }
                                            }
                                            else
                                            {
                                                sText = m_methodEngine.DirectExecuteEx("Port:" + m_mapDevicePorts[petDevPort] + ":" + m_colControlledDevices[i], "FG " + iMFC.ToString(), false, ref iStatus);
                                            }
                                        }
                                        else
                                        {
                                            sText = m_methodEngine.DirectExecuteEx("Port:" + m_mapDevicePorts[petDevPort] + ":" + m_colControlledDevices[i], "FG " + iMFC.ToString(), false, ref iStatus);
                                        }
                                        // The header's visibility is set again for each row,
                                        // following the online state.
                                        labelMFCGases.Visible = true;
                                        labelGases.Visible = true;
                                    } else {
										labelMFCGases.Visible = false;
										labelGases.Visible = false;
									}
                                    // iStatus is shared with the earlier "CB" call; when no "FG"
                                    // was sent it keeps that value and sText stays empty, so
                                    // parsing is skipped.
                                    if((iStatus == 0) && (!String.IsNullOrEmpty(sText)))
                                    {
                                        // the gas table holds gtN (gas id) and fsN (full scale) entries per gas
                                        Dictionary<string, string> colFields = m_options.SplitDigMFCString(sText, ",");
                                        int numberGases = 0;
                                        // A missing or non-numeric numbergases leaves the count at
                                        // 0, and the gas label stays empty.
                                        if(colFields.ContainsKey("numbergases"))
											Int32.TryParse(colFields["numbergases"], out numberGases);
                                        if(numberGases > 0)
                                        {
                                            int iGas = 0;
                                            int iCount = 0;
                                            string sItem = String.Empty;
                                            // Scans gt0, gt1, … and counts only indices that have
                                            // both a gas id and a full scale, so gaps are allowed.
                                            // For example, numbergases=2 with pairs at 0 and 3
                                            // scans indices 0 to 3.
                                            while(iCount < numberGases)
                                            {
                                                if(colFields.ContainsKey("gt" + iGas.ToString()))
                                                {                // name
                                                    if(colFields.ContainsKey("fs" + iGas.ToString()))
                                                    {                // full scale
                                                        // Non-numeric gt or fs entries make these
                                                        // conversions throw.
                                                        int id = Convert.ToInt32(colFields["gt" + iGas.ToString()]);
                                                        int maxFlow = Convert.ToInt32(colFields["fs" + iGas.ToString()]);
                                                        iCount = iCount + 1;
                                                        // Each gas adds one line: the trimmed
                                                        // three-character slot for its id, then "
                                                        // 0-<fs>mL/min"; a full scale of 500 gives "
                                                        // 0-500mL/min". An id past the end of the table
                                                        // makes Substring throw.
                                                        sItem = sItem + (MFCGases.Substring(id * 3, 3).Trim() + " 0-" + maxFlow + "mL/min" + "\r\n");
                                                    }
                                                }
                                                iGas = iGas + 1;
                                                // Stops after index 100 even if fewer complete pairs
                                                // were found.
                                                if(iGas > 100)
                                                    break;
                                            }
											labelGases.Text = sItem;
											// Each gas after the first adds 11 pixels to the label
											// and the row offset; three gases add 22.
											if (iCount > 1) {
												labelGases.Height = labelGases.Height + (11*(iCount - 1));
												yPos = yPos + 11*(iCount - 1);
                                            }
                                        }
                                    }
											
									bool bPermanent = false;
									// A single empty-keyed entry marks a fixed MFC. The combo then
									// offers only Permanent, and the device label shows the
									// component caption looked up as "<device>.<component>".
									if (colFlows.Count == 1) {
										KeyValuePair<string, string> component = colFlows[0];
										if (String.IsNullOrEmpty(component.Key)) {
                                            comboBoxMFCType.Items.Add(new ListItemHolder("Permanent", m_localize.translate("constant", "Permanent", "Permanent")));
                                            comboBoxMFCType.SelectedIndex = 0;

                                            // The suffix after "MFC" is the key into
                                            // m_mapMFCComponents for this device.
                                            sText = m_colControlledDevices[i] + "." + m_mapMFCComponents[m_colControlledDevices[i]][sMFC.Substring(3)];
											labelDevice.Text = m_currentConfig.localize.translate("component", sText, sText);
											bPermanent = true;
										}
									}

									// Otherwise "Unused" is always entry 0, followed by every
									// option that may drive the MFC; the saved mapping, compared
									// case-insensitively, picks the selection and anything else
									// stays Unused.
									if (!bPermanent) {
                                        // default to "unused"
                                        comboBoxMFCType.Items.Add(new ListItemHolder("Unused", m_localize.translate("constant", "Unused", "Unused")));
                                        comboBoxMFCType.SelectedIndex = 0;
									    comboBoxMFCType.Enabled = true;
										// The saved mapping is read per device and designation,
										// for example device "D" and "MFC2".
										sDD = m_options.GetMFCMapping(m_colControlledDevices[i], sMFC);
										foreach (KeyValuePair<string, string> colFlow in colFlows)
										{
											comboBoxMFCType.Items.Add(new ListItemHolder(colFlow.Key, m_currentConfig.localize.translate("configcaption", colFlow.Key, colFlow.Value)));
											if (string.Compare(sDD, colFlow.Key, true) == 0)
											{
												comboBoxMFCType.SelectedIndex = (comboBoxMFCType.Items.Count - 1);
											}
										}
									}
									// The device label's tag stores the device index and MFC
									// number.
									KeyValuePair<int, int> elementStore = new KeyValuePair<int, int>(i, iMFC);
									labelDevice.Tag = elementStore;
									comboBoxMFCType.Tag = comboBoxMFCType.SelectedIndex; // save as undo position so we can clear any erronoeus selections
									// Subscribed after the initial selection, so filling the combo
									// does not run the handler.
									comboBoxMFCType.SelectedIndexChanged += OnSelectedMFCChanged;
									numMFCs += 1;
								}
							}
						}
					}
				}
			}
			
			// The group is only ever grown here, never shrunk, and the carrier group is moved to
			// sit 3 pixels below it.
			if (yPos + 8 > groupBoxMFCs.Height)
			{
				groupBoxMFCs.Height = yPos + 8;
				groupBoxCarrier.Top = groupBoxMFCs.Bottom + 3;
			}
			
			// The placeholder label shows only when no row was created.
			labelNoMFCs.Visible = numMFCs == 0;
			
			groupBoxCarrier.Visible = true;
            
			// Runs the MFC change handler once per device, with a null event argument, for the
			// first combo that device got.
			foreach (int iDevice in comboByIndex.Keys)
            {
				OnSelectedMFCChanged(comboByIndex[iDevice], null);
			}
		}
		
		/// <summary>
		/// Fills the carrier gas combo from the options list, adds "H2" when hydrogen carrier gas
		/// is enabled, and selects the stored carrier gas. A stored gas not in the list is appended
		/// and selected; an empty stored gas selects the first entry.
		/// </summary>
		private void InitCarrierCombo()
		{
			string gasPerMethod = null;
			foreach (string s_m_options_CarrierGases in m_options.CarrierGases)
			{
				gasPerMethod = s_m_options_CarrierGases;
				comboBoxCarrierGases.Items.Add(gasPerMethod);
			}
			// Reads the bool Tag set in Initialize, so this must run after that assignment.
			if ((bool)buttonToggleHydrogenCarrierGas.Tag && !comboBoxCarrierGases.Items.Contains("H2"))
			{
				comboBoxCarrierGases.Items.Add("H2");
			}
			// The existing inline comment covers its meaning; the value is matched against each
			// item's text exactly.
			gasPerMethod = m_options.CarrierGas;  // what would be per method in the real instrument software
			int i;
			for (i = 0; i < comboBoxCarrierGases.Items.Count; i++)
			{
				if (gasPerMethod == comboBoxCarrierGases.Items[i].ToString()) {
					break;
				}
			}
			// The loop leaves i equal to the item count when nothing matched, which is also the
			// index the appended gas takes. For example, items [He, N2] and gas "Ar" give index 2.
			if (i == comboBoxCarrierGases.Items.Count && !String.IsNullOrEmpty(gasPerMethod))
			{
				comboBoxCarrierGases.Items.Add(gasPerMethod);
			} else if (String.IsNullOrEmpty(gasPerMethod)) {
				i = 0;
			}
			// With no items and an empty stored gas this selects index 0 of an empty list, which
			// throws.
			comboBoxCarrierGases.SelectedIndex = i;
		}

        /// <summary>
        /// Sends "IT" to the device on the port currently mapped for the given field and compares
        /// the reply with the expected instrument. A non-zero status gives InvalidPort, an open
        /// engine with a different name gives WrongInstrument, and a closed engine gives
        /// CheckPortFailed. No engine at all gives None.
        /// </summary>
        private TestConnectionError TestInstrumentPort(string _requiredInstrument, string _portName, ref string _connectedInstrument)
        {
            TestConnectionError eResult = TestConnectionError.None;
            string sResult;
            int iStatus = 0;

            Tracer.FunctionPrologue();
            try
            {
                // Cleared first, so callers never see a name left over from an earlier device.
                _connectedInstrument = string.Empty;
                // With no engine the result stays None, and OnCommsValueChanged reports the device
                // as connected.
                if(m_methodEngine != null) {
                    if(m_methodEngine.IsOpen)
                    {
                        // The port comes from m_mapDevicePorts, so an unsaved choice made in the
                        // comms panel is tested.
                        sResult = m_methodEngine.DirectExecuteEx("Port:" + m_mapDevicePorts[_portName] + ":" + _requiredInstrument, "IT", false, ref iStatus);
                        if(iStatus != 0)
                        {
                            eResult = TestConnectionError.InvalidPort;
                        }
                        else
                        {
                            // The "Instrument:" prefix is removed and the remainder compared
                            // case-insensitively; for example "Instrument:ABC" gives "ABC".
                            _connectedInstrument = sResult.Replace("Instrument:", string.Empty);
                            if(string.Compare(_connectedInstrument, _requiredInstrument, true) != 0)
                            {
                                eResult = TestConnectionError.WrongInstrument;
                            }
                        }
                    }
                    else
                    {
                        // The engine exists but is not open, so nothing can be sent.
                        eResult = TestConnectionError.CheckPortFailed;
                    }
                }
            }
            catch(Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
            return eResult;
        }
		
		/// <summary>
		/// Double-click adds the selected available option only when the Add button is enabled.
		/// </summary>
		private void OnAvailableDoubleClick(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();
			try
			{
				// Both the button state and a current selection are required.
				if (buttonAddToCurrent.Enabled && listBoxAllowed.SelectedItem != null)
				{
					OnAddToCurrent(null, null);
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}
		
		/// <summary>
		/// Double-click removes the selected option only when the Remove button is enabled.
		/// </summary>
		private void OnCurrentDoubleClick(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();
			try
			{
				if(buttonRemoveFromCurrent.Enabled && (listBoxConfig.SelectedItem != null))
				{
					OnRemoveFromCurrent(null, null);
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}
		
		/// <summary>
		/// Appends the selected available item itself to the end of the selected list and rebuilds.
		/// The rebuild drops that option from the available list and regenerates the config, ports
		/// and MFC rows.
		/// </summary>
		private void OnAddToCurrent(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();
			try
			{
				if (listBoxAllowed.SelectedItem != null)
				{
					// New options are appended, so their Set values and fields are processed after
					// the existing ones.
					listBoxConfig.Items.Add(listBoxAllowed.SelectedItem);
					FillAvailableList();
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}
		
        /// <summary>
        /// Removes the selected option, then repeatedly drops any remaining option that neither
        /// another remaining option nor the root allows. For example, [A, B, C] where the root
        /// allows A, A allows B and B allows C becomes [A] when B is removed. The list is then
        /// rebuilt and everything regenerated.
        /// </summary>
        private void OnRemoveFromCurrent(object sender, EventArgs e)
        {
            List<String> configOptions = null;
            int i;
            bool pass;
            int j;
            string allowed = null;

            Tracer.FunctionPrologue();
            try
            {
                if (listBoxConfig.SelectedItem != null)
                {
                    listBoxConfig.Items.Remove(listBoxConfig.SelectedItem);
                    configOptions = new List<String>(listBoxConfig.Items.Count);
                    for (i = 0; i < listBoxConfig.Items.Count; i++)
                    {
						configOptions.Add(((ListItemHolder)listBoxConfig.Items[i]).Value.ToString());
                    }
                    pass = true;

                    // Each pass drops at most one option and restarts; the loop ends after a full
                    // pass drops nothing.
                    while (pass)
                    {
                        pass = false;
                        for (i = 0; i < configOptions.Count; i++)
                        {
                            // pass is reset for each candidate; it stays true only when no other
                            // remaining option allows it.
                            pass = true;
                            for (j = 0; j < configOptions.Count; j++)
                            {
                                if (j != i && null != (m_configRules.SelectSingleNode("Option[@name = '" + configOptions[j] + "']/Allowed/Option[@name = '" + configOptions[i] + "']")))
                                {
                                    pass = false;
                                    break;
                                }
                            }
                            if (pass)
                            {
                                // An option the root allows is kept even when nothing else allows
                                // it.
                                if (null != (m_configRules.SelectSingleNode("Option[@name = '']/Allowed/Option[@name = '" + configOptions[i] + "']")))
                                {
                                    pass = false;
                                }
                                else
                                {
                                    // Removing shifts the list, so the pass is abandoned and
                                    // restarted from the beginning.
                                    configOptions.Remove(configOptions[i]);
                                    break;
                                }
                            }
                        }
                    }
                    // refill the config list
                    listBoxConfig.Items.Clear();
                    // New items are created with fresh translations, in the surviving order.
                    foreach (string s_configOptions in configOptions)
                    {
                        allowed = s_configOptions;
                        listBoxConfig.Items.Add(new ListItemHolder(allowed, m_localize.translate("option", allowed, allowed)));
                    }

                    // Regenerates everything that depends on the selection.
                    FillAvailableList();
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
		
		/// <summary>
		/// Empties the selection and rebuilds; with nothing selected the available list falls back
		/// to the options the root allows.
		/// </summary>
		private void OnClearConfig(object sender, EventArgs e)
		{
            Tracer.FunctionPrologue();

            try
            {
                listBoxConfig.Items.Clear();

                // An empty selection also yields empty config text and an empty controlled device
                // list.
                FillAvailableList();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
        
		/// <summary>
		/// Commits the dialog. It saves the harness, GC I/O, logging, port and carrier settings and
		/// sends changed harness and I/O settings to an open instrument. It then clears every
		/// rule-set config option and re-saves option panel values and the Set values of selected
		/// options. Last it saves MFC settings, regenerates the config and compares it with the
		/// baseline. Steps are saved as they go, so an early return leaves earlier settings saved.
		/// </summary>
		private void OnOKClick(object sender, EventArgs e)
        {
			List<String> paramNames;
			ComboBox comboMFC;
			XmlNode node;
			XmlNode configNode;
			string q;
            string _sPort = null;
            String _sCommsMessage = String.Empty;
            bool requiresH2;
            bool portsChanged;
            string sDirectory = null;
            string sLogName = null;
            string sCmd;
            string sPortName;
			object[] p4;
			SortedDictionary<string, string> portsInUse;
			string sName;
			System.Reflection.PropertyInfo objProp;
			System.Reflection.MethodInfo objMethod;
			ParamField paramField;
			string _sExpiryDays = null;
			string sDefaultDirectory = null;
			string sDefaultLogName = null;
			int i;
			int iParam;
						
			Tracer.FunctionPrologue();
			try
			{
                // Instrument commands below are sent only when an engine exists and is open.
                if (m_methodEngine != null && m_methodEngine.IsOpen)
                {
                    requiresH2 = true;
                }
                else
                {
                    requiresH2 = false;
                }
                portsChanged = false;
				// The harness setting is saved and sent only when it differs from the stored
				// value.
				if (m_options.MyGetSetting("options", "HarnessType", false) != checkBoxUseUnity1Harness.Checked)
				{
					m_options.MySaveSetting("options", "HarnessType", checkBoxUseUnity1Harness.Checked);
					if (requiresH2)
					{
						if (checkBoxUseUnity1Harness.Checked)
						{
							sCmd = "HR 1";
						} else {
							sCmd = "HR 0";
						}
						// "HR 1" when the box is ticked, "HR 0" otherwise, sent to the engine's
						// current base device.
						m_methodEngine.DirectExecute(m_methodEngine.CurrentConfig.BaseDevice, sCmd, true);
					}
				}
				// A change in either Low choice saves all four keys. The command is "IO
				// <stop>,<start>" with 1 for Low, so Stop Low and Start High give "IO 1,0".
				if (m_options.MyGetSetting("options", "ready", true) != radioButtonGCStopLow.Checked || m_options.MyGetSetting("options", "start", true) != radioButtonGCStartLow.Checked)
				{
                    m_options.MySaveSetting("options", "ready", radioButtonGCStopLow.Checked);
					m_options.MySaveSetting("options", "ready_", radioButtonGCStopHigh.Checked);
					m_options.MySaveSetting("options", "start", radioButtonGCStartLow.Checked);
					m_options.MySaveSetting("options", "start_", radioButtonGCStartHigh.Checked);
					if (requiresH2)
					{
						if (radioButtonGCStartLow.Checked)
						{
							_sPort = "1";
						} else {
							_sPort = "0";
						}
						if (radioButtonGCStopLow.Checked)
						{
							_sCommsMessage = "1,";
						} else {
							_sCommsMessage = "0,";
						}
						// The I/O command goes to the base device like the harness command.
						m_methodEngine.DirectExecute(m_methodEngine.CurrentConfig.BaseDevice, "IO " + _sCommsMessage + _sPort, true);
					}
				}
                // save the log paths and expiry
                sDefaultDirectory = Preferences.AppDataPath("Logs");
                // Default log locations; a path equal to these is stored as empty.
                sDefaultLogName = Preferences.AppDataPath("log");

                // A non-empty path that differs (case-insensitively) from the default Logs folder
                // is stored for both trigger and device logs; otherwise both are cleared.
                if (string.Compare(textBoxTDLogPath.Text, sDefaultDirectory, true) != 0 && !string.IsNullOrEmpty(textBoxTDLogPath.Text))
                {
                    sDirectory = textBoxTDLogPath.Text;
                    m_options.TriggerLogPath = sDirectory;
                    m_options.DeviceLogPath = sDirectory;
                }
                else
                {
                    m_options.TriggerLogPath = string.Empty;
                    m_options.DeviceLogPath = string.Empty;
                }

                // A system log path that matches the default name is stored as empty.
                if(String.Compare(textBoxSystemLogPath.Text, sDefaultLogName, true) != 0 && !String.IsNullOrEmpty(sDefaultLogName))
				{
					sLogName = textBoxSystemLogPath.Text;
					m_options.SystemLogPath = sLogName;
				}
                else
                {
                    m_options.SystemLogPath = string.Empty;
                }
                
                if(checkBoxDeleteLogs.Checked)
                {
                    // Whole days, for example 30 gives "30"; Initialize parses this back.
                    _sExpiryDays = numericUpDownLogExpiry.Value.ToString("0");
                    m_options.LogExpiryDays = _sExpiryDays;
                }
                else
                {
                    // "Never" fails Initialize's integer parse, which is how deletion stays off on
                    // the next load.
                    m_options.LogExpiryDays = "Never";
                }
				// Translated simulate label, compared against panel values so the untranslated
				// constant is stored instead of the display text.
				String sSimPort = m_localize.translate("constant", s_SimPort, s_SimPort);
				foreach (string s_par in m_objCommsDisplay.GetParameterNames())
				{
					paramField = m_objCommsDisplay.findParam(s_par);
					if (null != paramField)
					{
						// Only fields ending in "_Port" are mapped back to the constant; other
						// comms fields store their value as shown.
						if (s_par.EndsWith("_Port") && paramField.Value == sSimPort)
						{
							_sCommsMessage = s_SimPort;
						} else {
							_sCommsMessage = paramField.Value;
						}
						// Every comms field that has a parameter is stored as a config option
						// under its own name.
						m_options.SetConfigOption(s_par, _sCommsMessage);
					}
				}
                
				// Checks for port combos placed directly in the ports group. Such a combo must
				// hold ListItemHolder items and carry the device name in its Tag, and a port
				// chosen at index 0 may be shared while any other port may be used once.
				portsInUse = new SortedDictionary<string, string>();
				foreach (Control col1 in groupBoxPorts.Controls)
				{
					if (typeof(ComboBox).IsInstanceOfType(col1))
					{
						comboMFC = (ComboBox)col1;
						sPortName = ((ListItemHolder)comboMFC.SelectedItem).Value.ToString();
						if (!String.IsNullOrEmpty(sPortName))
						{
							// Index 0 entries are left out of the duplicate check, so several
							// devices may share them.
							if (comboMFC.SelectedIndex > 0)
							{
								if (portsInUse.ContainsKey(sPortName))
								{
									// this device already has this port or a simulated port, so do not save
									object[] p2 = { portsInUse[sPortName], comboMFC.Tag.ToString(), sPortName };
									Localization.LocalizeMsgBox(this.FindForm(), MsgIds.DuplicatePortAssignment, p2);
									// On a duplicate the user is told and the handler returns at
									// once: settings written above stay saved, nothing below runs
									// and the form stays open.
									return;
								}
								portsInUse.Add(sPortName, comboMFC.Tag.ToString());
							}
							// Only ports that differ from the saved ones are written, and any such
							// write forces reconfiguration.
							if (m_options.GetDevicePort(comboMFC.Tag.ToString()) != sPortName)
							{
								m_options.SetDevicePort(comboMFC.Tag.ToString(), sPortName);
								portsChanged = true;
							}
						}
					}
				}
				// Written only when the selection differs from the stored carrier gas.
				if (m_options.CarrierGas != comboBoxCarrierGases.SelectedItem.ToString())
				{
					m_options.CarrierGas = comboBoxCarrierGases.SelectedItem.ToString();
				}
                // clear the config options
                foreach (XmlNode ruleNode in m_configRules.SelectNodes("Option"))
                {
                    // Every name any rule Option sets is cleared first, so only values re-set
                    // below survive.
                    foreach (XmlNode col in ruleNode.SelectNodes("Set"))
                    {
                        q = col.Attributes.GetNamedItem("name").Value;
						m_options.ClearConfigOption(q);
					}
                }
                // get the option values
                paramNames = m_objParamDisplay.GetParameterNames();
                // Panel values are written in panel order; a name that also has a settable Options
                // property is passed to that setter as a string.
                for (iParam = 0; iParam < paramNames.Count; iParam++)
                {
                    if (null != m_objParamDisplay.findParam(paramNames[iParam]))
                    {
                        string paramVal;
                        // A hidden field stores its Default rather than the value last shown.
                        if (m_objParamDisplay.IsControlVisible(paramNames[iParam]))
                        {
                            paramVal = m_objParamDisplay.findParam(paramNames[iParam]).Value;
                        }
                        else
                        {
                            paramVal = m_objParamDisplay.findParam(paramNames[iParam]).Default;
                        }
                        string sValue = paramVal;
                        // The property setter is invoked with a string argument, so a property of
                        // another type makes Invoke throw and the rest of the save is skipped.
                        objProp = typeof(Options).GetProperty(paramNames[iParam]);
                        if (null != objProp)
                        {
                            objMethod = objProp.GetSetMethod();
                            if (null != objMethod)
                            {
                                p4 = new object[] { sValue };
                                objMethod.Invoke(m_options, p4);
                            }
                        }

                        // Every panel value is also stored as a config option, whether or not a
                        // property took it.
                        m_options.SetConfigOption(paramNames[iParam], sValue);
                    }
                }
                // Check if the Gas settings need updating.
				if (GetVariableValue("HasHydrogenCarrier") != "1")
				{
					// The capability flags are resolved through GetVariableValue after the panel
					// values are written; when either is not "1" its hydrogen toggle is forced off
					// before saving.
					buttonToggleHydrogenCarrierGas.Tag = false;
				}
				if (GetVariableValue("HasSampleGas") != "1")
				{
					buttonToggleHydrogenSampleGas.Tag = false;
				}
				// The bool Tags are the enabled states toggled by the hydrogen buttons.
				m_options.EnableHydrogenCarrierGas = (bool)buttonToggleHydrogenCarrierGas.Tag;
				m_options.EnableHydrogenSampleGas = (bool)buttonToggleHydrogenSampleGas.Tag;
				
				// Set values of the selected options are written last, so they override panel
				// values of the same name.
				foreach (XmlNode s_configRoot_selectNodes_Option in m_configRules.SelectNodes("Option"))
				{
					configNode = s_configRoot_selectNodes_Option;
					sName = configNode.Attributes.GetNamedItem("name").Value.ToString();
					
					for (i = 0; i < listBoxConfig.Items.Count; i++)
					{
						// Option names are matched case-sensitively.
						if (string.Compare(((ListItemHolder)listBoxConfig.Items[i]).Value.ToString(), sName, false) == 0)
						{
							foreach (XmlNode s_configNode_SelectNodes_Set in configNode.SelectNodes("Set"))
							{
								node = s_configNode_SelectNodes_Set;
								object[] p1 = { node.Attributes.GetNamedItem("name").Value, node.InnerText };
								Tracer.InfoFormat("Name: {0} Value: {1}", p1);
								m_options.SetConfigOption(node.Attributes.GetNamedItem("name").Value, node.InnerText);
							}
							break;
						}
					}
				}
				
				// MFC designations are saved after all config options are in place.
				SaveMFCSettings();
                if (null != this.FindForm())
                {
                    // Marks the hosting form's result as OK when this control sits on a form.
                    this.FindForm().DialogResult = DialogResult.OK;
                }
                // Regenerated from the options just written; RequiresReconfiguration compares it
                // with the load-time baseline.
                m_sConfig = m_options.CreateLocalConfig(this, ref m_colControlledDevices, ref m_mapFields);
                m_bRequiresReconfig = true;
                // Reconfiguration is needed unless no port changed and the config text matches the
                // baseline, ignoring case; the baseline is not updated here.
                if (!portsChanged && (string.Compare(m_sConfig, m_sStoreConfig, true) == 0))
                {
                    m_bRequiresReconfig = false;
                }
                if (null != this.FindForm())
				{
					// The form is hidden, not closed, so its caller still holds it.
					this.FindForm().Hide();
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}
		
        /// <summary>
        /// Shared by both browse buttons. The sender decides which text box seeds the dialog and
        /// receives the result, and only an existing folder is accepted.
        /// </summary>
        private void OnBrowseFolder(object _sender, EventArgs _args)
        {
            OpenFolderDialog dialogue;

            Tracer.FunctionPrologue();
            try
            {
                dialogue = new OpenFolderDialog();
                // Compares the sender with the system log browse button; any other sender targets
                // the TD log path.
                if (_sender == this.buttonBrowseSystemLogPath)
                {
                    dialogue.InitialPath = textBoxSystemLogPath.Text;
                }
                else
                {
                    dialogue.InitialPath = textBoxTDLogPath.Text;
                }
                // A cancelled dialog or a folder that no longer exists leaves the text unchanged.
                if (DialogResult.OK == dialogue.ShowDialog(this.FindForm()) && System.IO.Directory.Exists(dialogue.SelectedPath))
                {
                    if (_sender == this.buttonBrowseSystemLogPath)
                    {
                        textBoxSystemLogPath.Text = dialogue.SelectedPath;
                    }
                    else
                    {
                        textBoxTDLogPath.Text = dialogue.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
		
		/// <summary>
		/// Runs LoadConfiguration when the control loads; any failure is only traced, leaving the
		/// controls as Initialize set them.
		/// </summary>
		private void OnFormLoad(object sender, EventArgs e)
		{
            Tracer.FunctionPrologue();
            try
            {
                LoadConfiguration();
            }
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}
		
		/// <summary>
		/// Lays out the config and ports tab while the host is not minimised. The Add and Remove
		/// buttons are centred, with the two lists on either side 12 pixels from them. The ports
		/// and options groups each take half the width, minus 3 pixels, side by side.
		/// </summary>
		private void OnFormResize(object sender, EventArgs e)
		{
            Tracer.FunctionPrologue();
            try
            {
                // Runs when there is no host form, or when the host is not minimised.
                if (null == this.FindForm() || this.FindForm().WindowState != FormWindowState.Minimized)
                {
                    // For example, a group 529 wide and a button 26 wide give left 251, and the
                    // available list starting at 15 is then 251 - 27 = 224 wide.
                    buttonAddToCurrent.Left = (groupBoxConfig.Width - buttonAddToCurrent.Width) / 2;
                    buttonRemoveFromCurrent.Left = buttonAddToCurrent.Left;
                    listBoxAllowed.Width = buttonAddToCurrent.Left - (listBoxAllowed.Left + XGAP * 3);
                    listBoxConfig.Width = listBoxAllowed.Width;
                    listBoxConfig.Left = buttonAddToCurrent.Right + XGAP * 3;
                    buttonClearCurrent.Left = (listBoxConfig.Right - buttonClearCurrent.Width);
                    labelCurrentConfig.Left = listBoxConfig.Left;
                    // Half of the config group width minus 3; for 529 that is 261.
                    groupBoxPorts.Width = groupBoxConfig.Width / 2 - 3;
					// Both lower groups stretch down to 12 pixels above the tab page bottom.
					groupBoxPorts.Height = tabPageConfiguration.Height - (groupBoxPorts.Top + YGAP*3);
					groupBoxOptions.Width = groupBoxConfig.Width / 2 - 3;
                    groupBoxOptions.Left = groupBoxConfig.Right - groupBoxOptions.Width;
					groupBoxOptions.Height = groupBoxPorts.Height;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
		
		/// <summary>
		/// Same layout as OnFormResize, but the lower groups end above the logging group. The
		/// logging group is placed under the options group and spans from the ports group's left
		/// edge to the options group's right edge.
		/// </summary>
		private void OnFormResizeLogging(object sender, EventArgs e)
		{
            Tracer.FunctionPrologue();
            try
            {
                if (null == this.FindForm() || this.FindForm().WindowState != FormWindowState.Minimized)
                {
                    buttonAddToCurrent.Left = (groupBoxConfig.Width - buttonAddToCurrent.Width) / 2;
                    buttonRemoveFromCurrent.Left = buttonAddToCurrent.Left;
                    listBoxAllowed.Width = buttonAddToCurrent.Left - (listBoxAllowed.Left + XGAP * 3);
                    listBoxConfig.Width = listBoxAllowed.Width;
                    listBoxConfig.Left = buttonAddToCurrent.Right + XGAP * 3;
                    buttonClearCurrent.Left = (listBoxConfig.Right - buttonClearCurrent.Width);
                    labelCurrentConfig.Left = listBoxConfig.Left;
                    groupBoxPorts.Width = groupBoxConfig.Width / 2 - 3;
					// The logging group's height is taken from the space the ports and options
					// groups would otherwise use.
					groupBoxPorts.Height = tabPageConfiguration.Height - (groupBoxPorts.Top + groupBoxLogging.Height + YGAP*3);
					groupBoxOptions.Width = groupBoxConfig.Width / 2 - 3;
                    groupBoxOptions.Left = groupBoxConfig.Right - groupBoxOptions.Width;
					groupBoxOptions.Height = groupBoxPorts.Height;
					// Placed directly under the options group, with no gap.
					groupBoxLogging.Top = groupBoxOptions.Top + groupBoxOptions.Height;
					groupBoxLogging.Width = groupBoxOptions.Right - groupBoxPorts.Left;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        private void Form_Unload(int Cancel)
		{
			Tracer.FunctionPrologue();
			try
			{
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}
		#endregion

        #region Hydrogen related buttons
        /// <summary>
        /// Toggles the state of the button when enabling hydrogen carrier gas
        /// </summary>
        /// <param name="sender">dpd button</param>
        /// <param name="e">event args</param>
        public void OnToggleHydrogenCarrierGasClick(Object sender, EventArgs e)
        {
            // Toggles the hydrogen carrier state held in the button Tag. Enabling needs
            // CheckMFCsForH2 to pass and the user to confirm with OK, and adds "H2" to the carrier
            // combo. Disabling needs no confirmation and removes "H2". CheckMFCsForH2 is called on
            // every click, before the Tag is tested.
            Button button = null;
            if (typeof(Button).IsInstanceOfType(sender))
            {
                button = (Button)sender;
                // The Tag must be a bool; any other Tag is ignored.
                if (null != button.Tag && typeof(bool).IsInstanceOfType(button.Tag))
                {
                    // When the check fails and hydrogen is currently off, a message explains why
                    // it cannot be enabled.
                    if (CheckMFCsForH2() || true == (bool)button.Tag)
                    {
                        if (true == (bool)button.Tag || (DialogResult.OK == Localization.LocalizeMsgBox(null, MsgIds.HydrogenCarrierGasCaption, MsgIds.HydrogenCarrierGasBody, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, null)))
                        {
                            // The state flips only after the conditions above; the text always
                            // names the action that the next click would perform.
                            button.Tag = !(bool)button.Tag;
                            if ((bool)button.Tag)
                            {
                                button.Text = Localization.LocalizeString(MsgIds.DisableHydrogenCarrierGas);
                                if (!comboBoxCarrierGases.Items.Contains("H2"))
                                {
                                    comboBoxCarrierGases.Items.Add("H2");
                                }
                            }
                            else
                            {
                                button.Text = Localization.LocalizeString(MsgIds.EnableHydrogenCarrierGas);
                                if (comboBoxCarrierGases.Items.Contains("H2"))
                                {
                                    comboBoxCarrierGases.Items.Remove("H2");
                                }
                                // Removing a selected "H2" leaves no selection, so the first gas
                                // is selected.
                                if (-1 == comboBoxCarrierGases.SelectedIndex)
                                {
                                    comboBoxCarrierGases.SelectedIndex = 0;
                                }
                            }
                        }
                    } else {
						Localization.LocalizeMsgBox(null, MsgIds.InstalledMFCNoH2, MessageBoxButtons.OK, new object[0]);
					}
                }
            }
        }
        /// <summary>
        /// Toggles the state of the button when enabling hydrogen sample gas
        /// </summary>
        /// <param name="sender">dpd button</param>
        /// <param name="e">event args</param>
        public void OnToggleHydrogenSampleGasClick(Object sender, EventArgs e)
        {
            // Same rules as the carrier toggle, without any change to the carrier gas combo.
            Button button = null;
            if (typeof(Button).IsInstanceOfType(sender))
            {
                button = (Button)sender;
                if (null != button.Tag && typeof(bool).IsInstanceOfType(button.Tag))
                {
                    // Enabling needs the MFC check to pass; disabling does not.
                    if (CheckMFCsForH2() || true == (bool)button.Tag)
                    {
                        if (true == (bool)button.Tag || (DialogResult.OK == Localization.LocalizeMsgBox(null, MsgIds.HydrogenSampleGasCaption, MsgIds.HydrogenSampleGasBody, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, null)))
                        {
                            button.Tag = !(bool)button.Tag;
                            if ((bool)button.Tag)
                            {
                                button.Text = Localization.LocalizeString(MsgIds.DisableHydrogenSampleGas);
                            }
                            else
                            {
                                button.Text = Localization.LocalizeString(MsgIds.EnableHydrogenSampleGas);
                            }
                        }
                    }
                    else
                    {
                        Localization.LocalizeMsgBox(null, MsgIds.InstalledMFCNoH2, MessageBoxButtons.OK, new object[0]);
                    }
                }
            }

        }

		/// <summary>
		/// Shows or hides the hydrogen buttons when the gas tab is selected.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnSelectedIndexChanged(Object sender, EventArgs e)
        {
			// Acts only when the gas tab becomes the selected tab. Each hydrogen button is shown
			// only when its capability variable resolves to "1".
			if (tabOptions.SelectedTab == tabPageGas) {
                // dis/enable hydrogen buttons
                if(GetVariableValue("HasSampleGas") == "1")
                {
                    buttonToggleHydrogenSampleGas.Visible = true;
                }
                else
                {
                    buttonToggleHydrogenSampleGas.Visible = false;
                    // A hidden button's state is forced off, so OnOKClick saves hydrogen as
                    // disabled.
                    buttonToggleHydrogenSampleGas.Tag = false;
                }

                if(GetVariableValue("HasHydrogenCarrier") == "1")
                {
                    buttonToggleHydrogenCarrierGas.Visible = true;
                }
                else
                {
                    buttonToggleHydrogenCarrierGas.Visible = false;
                    buttonToggleHydrogenCarrierGas.Tag = false;
                }
            }
        }
		#endregion

		#region New Configurator IDE stuff
		/// <summary>
		/// Hidden by LoadConfiguration when ConfigRules is marked configonly; the gas tab handler
		/// is attached to it in InitializeComponent.
		/// </summary>
		private TabControl tabOptions;
		
		/// <summary>
		/// Creates and lays out the designer controls. The five labels must stay the only designer
		/// children of the MFC group, because GetMFCmap treats every child after them as a
		/// rebuildable row. The hydrogen button Tags start as false bools before Initialize sets
		/// them from options. The Load event runs OnFormLoad, and the OK button runs OnOKClick.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();

            // initialise common items
            toolTips = new ToolTip(components);
            
			tabOptions = new TabControl();
			tabPageGas = new TabPage();
			tabPageGCInterface = new TabPage();
			tabPageConfiguration = new TabPage();
			groupBoxConfig = new GroupBox();
			buttonClearCurrent = new Button();
			buttonRemoveFromCurrent = new Button();
			buttonAddToCurrent = new Button();
			labelCurrentConfig = new Label();
			listBoxConfig = new ListBox();
			labelAllowedInstruments = new Label();
			listBoxAllowed = new ListBox();
			groupBoxPorts = new GroupBox();
			groupBoxOptions = new GroupBox();
			groupBoxMFCs = new GroupBox();
			labelMFCDevice = new Label();
			labelMFCId = new Label();
			labelMFCDesignation = new Label();
			labelMFCGases = new Label();
			groupBoxCarrier = new GroupBox();
			labelCarrierGas = new Label();
			comboBoxCarrierGases = new ComboBox();
			buttonToggleHydrogenCarrierGas = new Button();
			buttonToggleHydrogenSampleGas = new Button();
			labelNoMFCs = new Label();
			groupBoxGCInterface = new GroupBox();
			checkBoxUseUnity1Harness = new CheckBox();
			groupBoxGCStop = new GroupBox();
			radioButtonGCStopLow = new RadioButton();
			radioButtonGCStopHigh = new RadioButton();
			groupBoxGCStart = new GroupBox();
			radioButtonGCStartLow = new RadioButton();
			radioButtonGCStartHigh = new RadioButton();
			groupBoxLogging = new GroupBox();
			labelSystemLogPath = new Label();
			textBoxSystemLogPath = new TextBox();
			buttonBrowseSystemLogPath = new Button();
			buttonBrowseTDLogPath = new Button();
			textBoxTDLogPath = new TextBox();
			labelTDLogPath = new Label();
			labelExpiryUnits = new Label();
			numericUpDownLogExpiry = new NumericUpDown();
			checkBoxDeleteLogs = new CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLogExpiry)).BeginInit();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			tabOptions.SuspendLayout();
			tabPageGas.SuspendLayout();
			tabPageConfiguration.SuspendLayout();
			tabPageGCInterface.SuspendLayout();
			groupBoxGCInterface.SuspendLayout();
			groupBoxGCStop.SuspendLayout();
			groupBoxGCStart.SuspendLayout();
			groupBoxConfig.SuspendLayout();
			groupBoxMFCs.SuspendLayout();
			groupBoxCarrier.SuspendLayout();
			groupBoxLogging.SuspendLayout();
			base.SuspendLayout();
			tabOptions.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			tabOptions.Controls.Add(tabPageConfiguration);
			tabOptions.Controls.Add(tabPageGas);
			tabOptions.Controls.Add(tabPageGCInterface);
			tabOptions.Location = new System.Drawing.Point(3,3);
			tabOptions.Name = "tabOptions";
			tabOptions.SelectedIndex = 0;
			tabOptions.Size = new System.Drawing.Size(549,418);
			tabOptions.TabIndex = 0;
			tabOptions.SelectedIndexChanged += OnSelectedIndexChanged;
			tabPageGas.Controls.Add(groupBoxMFCs);
			tabPageGas.Controls.Add(groupBoxCarrier);
			tabPageGas.Location = new System.Drawing.Point(4,22);
			tabPageGas.Name = "tabPageGas";
			tabPageGas.Padding = new Padding(3);
			tabPageGas.Size = new Size(541,421);
			tabPageGas.TabIndex = 1;
			tabPageGas.Text = "Gas and flows";
			tabPageGas.UseVisualStyleBackColor = true;
			tabPageGCInterface.Controls.Add(groupBoxGCInterface);
			tabPageGCInterface.Location = new System.Drawing.Point(4,22);
			tabPageGCInterface.Name = "tabPageGCInterface";
			tabPageGCInterface.Padding = new Padding(3);
			tabPageGCInterface.Size = new Size(541,421);
			tabPageGCInterface.TabIndex = 3;
			tabPageGCInterface.Text = "GC interface";
			tabPageGCInterface.UseVisualStyleBackColor = true;
			tabPageConfiguration.AutoScroll = true;
			tabPageConfiguration.Controls.Add(groupBoxConfig);
			tabPageConfiguration.Controls.Add(groupBoxPorts);
			tabPageConfiguration.Controls.Add(groupBoxOptions);
			tabPageConfiguration.Controls.Add(groupBoxLogging);
			tabPageConfiguration.Location = new System.Drawing.Point(4,22);
			tabPageConfiguration.Name = "tabPageConfiguration";
			tabPageConfiguration.Padding = new Padding(3);
			tabPageConfiguration.Size = new Size(541,421);
			tabPageConfiguration.TabIndex = 4;
			tabPageConfiguration.Text = "Configuration";
			tabPageConfiguration.UseVisualStyleBackColor = true;
			groupBoxConfig.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			groupBoxConfig.Controls.Add(buttonClearCurrent);
			groupBoxConfig.Controls.Add(buttonRemoveFromCurrent);
			groupBoxConfig.Controls.Add(buttonAddToCurrent);
			groupBoxConfig.Controls.Add(labelCurrentConfig);
			groupBoxConfig.Controls.Add(listBoxConfig);
			groupBoxConfig.Controls.Add(labelAllowedInstruments);
			groupBoxConfig.Controls.Add(listBoxAllowed);
			groupBoxConfig.Location = new System.Drawing.Point(6,3);
			groupBoxConfig.Name = "groupBoxConfig";
			groupBoxConfig.Size = new System.Drawing.Size(529,150);
			groupBoxConfig.TabIndex = 1;
			groupBoxConfig.TabStop = false;
			groupBoxConfig.Text = "Instrument configuration";
			groupBoxConfig.UseCompatibleTextRendering = false;
			buttonClearCurrent.Location = new System.Drawing.Point(388,119);
			buttonClearCurrent.Name = "buttonClearCurrent";
			buttonClearCurrent.Size = new System.Drawing.Size(75,23);
			buttonClearCurrent.TabIndex = 6;
			buttonClearCurrent.Text = "Clear";
			buttonClearCurrent.UseVisualStyleBackColor = true;
			buttonClearCurrent.Click += OnClearConfig;
			buttonClearCurrent.UseCompatibleTextRendering = false;
			buttonRemoveFromCurrent.Location = new System.Drawing.Point(228,79);
			buttonRemoveFromCurrent.Name = "buttonRemoveFromCurrent";
			buttonRemoveFromCurrent.Size = new System.Drawing.Size(26,23);
			buttonRemoveFromCurrent.TabIndex = 5;
			buttonRemoveFromCurrent.Text = "<";
			buttonRemoveFromCurrent.UseVisualStyleBackColor = true;
			buttonRemoveFromCurrent.Click += OnRemoveFromCurrent;
			buttonRemoveFromCurrent.UseCompatibleTextRendering = false;
			buttonAddToCurrent.Location = new System.Drawing.Point(228,50);
			buttonAddToCurrent.Name = "buttonAddToCurrent";
			buttonAddToCurrent.Size = new System.Drawing.Size(26,23);
			buttonAddToCurrent.TabIndex = 4;
			buttonAddToCurrent.Text = ">";
			buttonAddToCurrent.UseVisualStyleBackColor = true;
			buttonAddToCurrent.Click += OnAddToCurrent;
			buttonAddToCurrent.UseCompatibleTextRendering = false;
			labelCurrentConfig.AutoSize = true;
			labelCurrentConfig.Location = new System.Drawing.Point(270,18);
			labelCurrentConfig.Name = "labelCurrentConfig";
			labelCurrentConfig.Size = new System.Drawing.Size(105,13);
			labelCurrentConfig.TabIndex = 3;
			labelCurrentConfig.Text = "Current configuration";
			labelCurrentConfig.UseCompatibleTextRendering = false;
			listBoxConfig.FormattingEnabled = true;
			listBoxConfig.Location = new System.Drawing.Point(273,34);
			listBoxConfig.Name = "listBoxConfig";
			listBoxConfig.Size = new System.Drawing.Size(190,82);
			listBoxConfig.TabIndex = 2;
			listBoxConfig.DoubleClick += OnCurrentDoubleClick;
			labelAllowedInstruments.AutoSize = true;
			labelAllowedInstruments.Location = new System.Drawing.Point(12,18);
			labelAllowedInstruments.Name = "label1";
			labelAllowedInstruments.Size = new System.Drawing.Size(106,13);
			labelAllowedInstruments.TabIndex = 1;
			labelAllowedInstruments.Text = "Available instruments";
			labelAllowedInstruments.UseCompatibleTextRendering = false;
			listBoxAllowed.FormattingEnabled = true;
			listBoxAllowed.Location = new System.Drawing.Point(15,34);
			listBoxAllowed.Name = "listBoxAllowed";
			listBoxAllowed.Size = new System.Drawing.Size(190,95);
			listBoxAllowed.TabIndex = 0;
			listBoxAllowed.DoubleClick += OnAvailableDoubleClick;
			groupBoxPorts.Location = new System.Drawing.Point(6,156);
			groupBoxPorts.Name = "groupBoxPorts";
			groupBoxPorts.Size = new System.Drawing.Size(187,134);
			groupBoxPorts.TabIndex = 1;
			groupBoxPorts.TabStop = false;
			groupBoxPorts.Text = global::Norrato.TOFDS.GlobalObject.Localization.LocalizeString("groupBoxPorts_Text", new object[0]);
			groupBoxPorts.UseCompatibleTextRendering = false;
			groupBoxOptions.Location = new System.Drawing.Point(259,156);
			groupBoxOptions.Name = "groupBoxOptions";
			groupBoxOptions.Size = new System.Drawing.Size(276,134);
			groupBoxOptions.TabIndex = 2;
			groupBoxOptions.TabStop = false;
			groupBoxOptions.Text = global::Norrato.TOFDS.GlobalObject.Localization.LocalizeString("groupBoxOptions_Text", new object[0]);
			groupBoxOptions.UseCompatibleTextRendering = false;
			groupBoxMFCs.Controls.Add(labelNoMFCs);
			groupBoxMFCs.Controls.Add(labelMFCGases);
			groupBoxMFCs.Controls.Add(labelMFCDesignation);
			groupBoxMFCs.Controls.Add(labelMFCId);
			groupBoxMFCs.Controls.Add(labelMFCDevice);
			groupBoxMFCs.Location = new System.Drawing.Point(0,0);
			groupBoxMFCs.Name = "groupBoxMFCs";
			groupBoxMFCs.Size = new System.Drawing.Size(540,115);
			groupBoxMFCs.TabIndex = 8;
			groupBoxMFCs.TabStop = false;
			groupBoxMFCs.Text = "MFCs";
			groupBoxMFCs.UseCompatibleTextRendering = false;
			labelMFCDevice.AutoSize = true;
			labelMFCDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			labelMFCDevice.Location = new System.Drawing.Point(12,22);
			labelMFCDevice.Name = "labelMFCDevice";
			labelMFCDevice.Size = new System.Drawing.Size(74,13);
			labelMFCDevice.TabIndex = 0;
			labelMFCDevice.Text = "MFC detected";
			labelMFCDevice.UseCompatibleTextRendering = false;
			labelMFCId.AutoSize = true;
			labelMFCId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			labelMFCId.Location = new System.Drawing.Point(157,22);
			labelMFCId.Name = "labelMFCId";
			labelMFCId.Size = new System.Drawing.Size(45,13);
			labelMFCId.TabIndex = 1;
			labelMFCId.Text = "Address";
			labelMFCId.UseCompatibleTextRendering = false;
			labelMFCDesignation.AutoSize = true;
			labelMFCDesignation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			labelMFCDesignation.Location = new System.Drawing.Point(223,22);
			labelMFCDesignation.Name = "labelMFCDesignation";
			labelMFCDesignation.Size = new System.Drawing.Size(63,13);
			labelMFCDesignation.TabIndex = 2;
			labelMFCDesignation.Text = "Designation";
			labelMFCDesignation.UseCompatibleTextRendering = false;
			labelMFCGases.AutoSize = true;
			labelMFCGases.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			labelMFCGases.Location = new System.Drawing.Point(374,22);
			labelMFCGases.Name = "labelMFCGases";
			labelMFCGases.Size = new System.Drawing.Size(82,13);
			labelMFCGases.TabIndex = 3;
			labelMFCGases.Text = "Gases available";
			labelMFCGases.UseCompatibleTextRendering = false;
			labelMFCGases.Visible = false;
			groupBoxCarrier.Controls.Add(comboBoxCarrierGases);
			groupBoxCarrier.Controls.Add(labelCarrierGas);
			groupBoxCarrier.Controls.Add(buttonToggleHydrogenCarrierGas);
			groupBoxCarrier.Controls.Add(buttonToggleHydrogenSampleGas);
			groupBoxCarrier.Location = new System.Drawing.Point(0,121);
			groupBoxCarrier.Name = "groupBoxCarrier";
			groupBoxCarrier.Size = new System.Drawing.Size(540,112);
			groupBoxCarrier.TabIndex = 4;
			groupBoxCarrier.TabStop = false;
			groupBoxCarrier.Text = "Carrier gas";
			groupBoxCarrier.UseCompatibleTextRendering = false;
			labelCarrierGas.AutoSize = true;
			labelCarrierGas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			labelCarrierGas.Location = new System.Drawing.Point(12,22);
			labelCarrierGas.Name = "labelCarrierGas";
			labelCarrierGas.Size = new System.Drawing.Size(80,13);
			labelCarrierGas.TabIndex = 1;
			labelCarrierGas.Text = "Carrier gas type";
			labelCarrierGas.UseCompatibleTextRendering = false;
			comboBoxCarrierGases.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxCarrierGases.FormattingEnabled = true;
			comboBoxCarrierGases.Location = new System.Drawing.Point(160,19);
			comboBoxCarrierGases.Name = "comboBoxCarrierGases";
			comboBoxCarrierGases.Size = new System.Drawing.Size(121,21);
			comboBoxCarrierGases.TabIndex = 2;
			buttonToggleHydrogenCarrierGas.Location = new System.Drawing.Point(12,52);
			buttonToggleHydrogenCarrierGas.Name = "buttonToggleHydrogenCarrierGas";
			buttonToggleHydrogenCarrierGas.Size = new System.Drawing.Size(300,21);
			buttonToggleHydrogenCarrierGas.TabIndex = 3;
			buttonToggleHydrogenCarrierGas.Text = "Enable use of hydrogen carrier gas";
			buttonToggleHydrogenCarrierGas.Tag = false;
			buttonToggleHydrogenCarrierGas.Click += OnToggleHydrogenCarrierGasClick;
			buttonToggleHydrogenSampleGas.Location = new System.Drawing.Point(12,82);
			buttonToggleHydrogenSampleGas.Name = "buttonToggleHydrogenSampleGas";
			buttonToggleHydrogenSampleGas.Size = new System.Drawing.Size(300,21);
			buttonToggleHydrogenSampleGas.TabIndex = 4;
			buttonToggleHydrogenSampleGas.Text = "Enable use of hydrogen sample gas";
			buttonToggleHydrogenSampleGas.Tag = false;
			buttonToggleHydrogenSampleGas.Click += OnToggleHydrogenSampleGasClick;
			labelNoMFCs.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			labelNoMFCs.Font = new System.Drawing.Font("Microsoft Sans Serif", 24f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			labelNoMFCs.ForeColor = SystemColors.ScrollBar;
			labelNoMFCs.Location = new System.Drawing.Point(6,47);
			labelNoMFCs.Name = "labelNoMFCs";
			labelNoMFCs.Size = new System.Drawing.Size(528,55);
			labelNoMFCs.TabIndex = 4;
			labelNoMFCs.Text = "No MFC detected";
			labelNoMFCs.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			labelNoMFCs.UseCompatibleTextRendering = false;
			groupBoxGCInterface.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			groupBoxGCInterface.Controls.Add(checkBoxUseUnity1Harness);
			groupBoxGCInterface.Controls.Add(groupBoxGCStop);
			groupBoxGCInterface.Controls.Add(groupBoxGCStart);
			groupBoxGCInterface.Location = new System.Drawing.Point(6,3);
			groupBoxGCInterface.Name = "groupBoxGCInterface";
			groupBoxGCInterface.Size = new System.Drawing.Size(529,143);
			groupBoxGCInterface.TabIndex = 1;
			groupBoxGCInterface.TabStop = false;
			groupBoxGCInterface.Text = "GC Interface Logic";
			groupBoxGCInterface.UseCompatibleTextRendering = false;
			checkBoxUseUnity1Harness.AutoSize = true;
			checkBoxUseUnity1Harness.Location = new System.Drawing.Point(6,110);
			checkBoxUseUnity1Harness.Name = "checkBoxUseUnity1Harness";
			checkBoxUseUnity1Harness.Size = new System.Drawing.Size(173,17);
			checkBoxUseUnity1Harness.TabIndex = 2;
			checkBoxUseUnity1Harness.Text = "Use Unity2 with Unity1 harness";
			checkBoxUseUnity1Harness.UseVisualStyleBackColor = true;
			checkBoxUseUnity1Harness.UseCompatibleTextRendering = false;
			groupBoxGCStop.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			groupBoxGCStop.Controls.Add(radioButtonGCStopLow);
			groupBoxGCStop.Controls.Add(radioButtonGCStopHigh);
			groupBoxGCStop.Location = new System.Drawing.Point(337,19);
			groupBoxGCStop.Name = "groupBoxGCStop";
			groupBoxGCStop.Size = new System.Drawing.Size(186,75);
			groupBoxGCStop.TabIndex = 0;
			groupBoxGCStop.TabStop = false;
			groupBoxGCStop.Text = "GC Stop (In)";
			groupBoxGCStop.UseCompatibleTextRendering = false;
			radioButtonGCStopLow.AutoSize = false;
			radioButtonGCStopLow.Location = new System.Drawing.Point(6,42);
			radioButtonGCStopLow.Name = "radioButtonGCStopLow";
			radioButtonGCStopLow.Size = new System.Drawing.Size(150,17);
			radioButtonGCStopLow.TabIndex = 1;
			radioButtonGCStopLow.TabStop = true;
			radioButtonGCStopLow.Text = "Closed = Ready";
			radioButtonGCStopLow.UseVisualStyleBackColor = true;
			radioButtonGCStopLow.UseCompatibleTextRendering = false;
			radioButtonGCStopHigh.AutoSize = false;
			radioButtonGCStopHigh.Location = new System.Drawing.Point(6,19);
			radioButtonGCStopHigh.Name = "radioButtonGCStopHigh";
			radioButtonGCStopHigh.Size = new System.Drawing.Size(150,17);
			radioButtonGCStopHigh.TabIndex = 0;
			radioButtonGCStopHigh.TabStop = true;
			radioButtonGCStopHigh.Text = "Open = Ready";
			radioButtonGCStopHigh.UseVisualStyleBackColor = true;
			radioButtonGCStopHigh.UseCompatibleTextRendering = false;
			groupBoxGCStart.Controls.Add(radioButtonGCStartLow);
			groupBoxGCStart.Controls.Add(radioButtonGCStartHigh);
			groupBoxGCStart.Location = new System.Drawing.Point(6,19);
			groupBoxGCStart.Name = "groupBoxGCStart";
			groupBoxGCStart.Size = new System.Drawing.Size(186,75);
			groupBoxGCStart.TabIndex = 0;
			groupBoxGCStart.TabStop = false;
			groupBoxGCStart.Text = "GC Start (Out)";
			groupBoxGCStart.UseCompatibleTextRendering = false;
			radioButtonGCStartLow.AutoSize = false;
			radioButtonGCStartLow.Location = new System.Drawing.Point(6,42);
			radioButtonGCStartLow.Name = "radioButtonGCStartLow";
			radioButtonGCStartLow.Size = new System.Drawing.Size(150,17);
			radioButtonGCStartLow.TabIndex = 1;
			radioButtonGCStartLow.TabStop = true;
			radioButtonGCStartLow.Text = "Closed = Start";
			radioButtonGCStartLow.UseVisualStyleBackColor = true;
			radioButtonGCStartLow.UseCompatibleTextRendering = false;
			radioButtonGCStartHigh.AutoSize = false;
			radioButtonGCStartHigh.Location = new System.Drawing.Point(6,19);
			radioButtonGCStartHigh.Name = "radioButtonGCStartHigh";
			radioButtonGCStartHigh.Size = new System.Drawing.Size(150,17);
			radioButtonGCStartHigh.TabIndex = 0;
			radioButtonGCStartHigh.TabStop = true;
			radioButtonGCStartHigh.Text = "Open = Start";
			radioButtonGCStartHigh.UseVisualStyleBackColor = true;
			radioButtonGCStartHigh.UseCompatibleTextRendering = false;
			groupBoxLogging.Controls.Add(checkBoxDeleteLogs);
			groupBoxLogging.Controls.Add(numericUpDownLogExpiry);
			groupBoxLogging.Controls.Add(labelExpiryUnits);
			groupBoxLogging.Controls.Add(buttonBrowseTDLogPath);
			groupBoxLogging.Controls.Add(textBoxTDLogPath);
			groupBoxLogging.Controls.Add(labelTDLogPath);
			groupBoxLogging.Controls.Add(buttonBrowseSystemLogPath);
			groupBoxLogging.Controls.Add(textBoxSystemLogPath);
			groupBoxLogging.Controls.Add(labelSystemLogPath);
			groupBoxLogging.Location = new System.Drawing.Point(6,293);
			groupBoxLogging.Name = "groupBoxLogging";
			groupBoxLogging.Size = new System.Drawing.Size(540,106);
			groupBoxLogging.TabIndex = 0;
			groupBoxLogging.TabStop = false;
			groupBoxLogging.Text = "Logging";
			groupBoxLogging.Visible = false;
			labelSystemLogPath.AutoSize = true;
			labelSystemLogPath.Location = new System.Drawing.Point(11,26);
			labelSystemLogPath.Name = "labelSystemLogPath";
			labelSystemLogPath.Size = new System.Drawing.Size(82,13);
			labelSystemLogPath.TabIndex = 0;
			labelSystemLogPath.Text = "System log path";
			textBoxSystemLogPath.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			textBoxSystemLogPath.Location = new System.Drawing.Point(99,23);
			textBoxSystemLogPath.Name = "textBoxSystemLogPath";
			textBoxSystemLogPath.Size = new System.Drawing.Size(403,20);
			textBoxSystemLogPath.TabIndex = 1;
			buttonBrowseSystemLogPath.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			buttonBrowseSystemLogPath.Location = new System.Drawing.Point(508,21);
			buttonBrowseSystemLogPath.Name = "buttonBrowseSystemLogPath";
			buttonBrowseSystemLogPath.Size = new System.Drawing.Size(24,23);
			buttonBrowseSystemLogPath.TabIndex = 2;
			buttonBrowseSystemLogPath.Text = "...";
			buttonBrowseSystemLogPath.UseVisualStyleBackColor = true;
			buttonBrowseSystemLogPath.Click += OnBrowseFolder;
			buttonBrowseTDLogPath.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			buttonBrowseTDLogPath.Location = new System.Drawing.Point(508,48);
			buttonBrowseTDLogPath.Name = "buttonBrowseTDLogPath";
			buttonBrowseTDLogPath.Size = new System.Drawing.Size(24,23);
			buttonBrowseTDLogPath.TabIndex = 5;
			buttonBrowseTDLogPath.Text = "...";
			buttonBrowseTDLogPath.UseVisualStyleBackColor = true;
			buttonBrowseTDLogPath.Click += OnBrowseFolder;
			textBoxTDLogPath.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			textBoxTDLogPath.Location = new System.Drawing.Point(99,50);
			textBoxTDLogPath.Name = "textBoxTDLogPath";
			textBoxTDLogPath.Size = new System.Drawing.Size(403,20);
			textBoxTDLogPath.TabIndex = 4;
			labelTDLogPath.AutoSize = true;
			labelTDLogPath.Location = new System.Drawing.Point(11,53);
			labelTDLogPath.Name = "labelTDLogPath";
			labelTDLogPath.Size = new System.Drawing.Size(63,13);
			labelTDLogPath.TabIndex = 3;
			labelTDLogPath.Text = "TD log path";
			labelExpiryUnits.AutoSize = true;
			labelExpiryUnits.Location = new System.Drawing.Point(183,78);
			labelExpiryUnits.Name = "labelExpiryUnits";
			labelExpiryUnits.Size = new System.Drawing.Size(35,13);
			labelExpiryUnits.TabIndex = 6;
			labelExpiryUnits.Text = "day(s)";
			numericUpDownLogExpiry.Location = new System.Drawing.Point(123,76);
			numericUpDownLogExpiry.Maximum = new decimal(new int[]
			{
				366,
				0,
				0,
				0
			});
			numericUpDownLogExpiry.Minimum = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			numericUpDownLogExpiry.Name = "numericUpDownLogExpiry";
			numericUpDownLogExpiry.Size = new System.Drawing.Size(54,20);
			numericUpDownLogExpiry.TabIndex = 7;
			numericUpDownLogExpiry.TextAlign = HorizontalAlignment.Right;
			numericUpDownLogExpiry.Value = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			checkBoxDeleteLogs.AutoSize = true;
			checkBoxDeleteLogs.Location = new System.Drawing.Point(14,77);
			checkBoxDeleteLogs.Name = "checkBoxDeleteLogs";
			checkBoxDeleteLogs.Size = new System.Drawing.Size(103,17);
			checkBoxDeleteLogs.TabIndex = 8;
			checkBoxDeleteLogs.Text = "Delete logs after";
			checkBoxDeleteLogs.UseVisualStyleBackColor = true;
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(477,427);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75,23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.UseCompatibleTextRendering = false;
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.Location = new System.Drawing.Point(396,427);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75,23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "Ok";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.OnOKClick);
			this.btnOK.UseCompatibleTextRendering = false;
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(tabOptions);
			base.Name = "InstrumentSetup";
			base.Size = new System.Drawing.Size(555,453);
			base.Text = "Bonanza Configuration*";
			base.Load += OnFormLoad;
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLogExpiry)).EndInit();
			groupBoxMFCs.ResumeLayout(false);
			groupBoxMFCs.PerformLayout();
			groupBoxCarrier.ResumeLayout(false);
			groupBoxCarrier.PerformLayout();
			groupBoxConfig.ResumeLayout(false);
			groupBoxConfig.PerformLayout();
			tabOptions.ResumeLayout(false);
			tabOptions.PerformLayout();
			tabPageGas.ResumeLayout(false);
			tabPageGas.PerformLayout();
			tabPageConfiguration.ResumeLayout(false);
			tabPageConfiguration.PerformLayout();
			tabPageGCInterface.ResumeLayout(false);
			tabPageGCInterface.PerformLayout();
			groupBoxLogging.ResumeLayout(false);
			groupBoxLogging.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// With disposing true, releases the components container (which owns the tool tips) and
		/// then the base control, even if the first step throws. The failing constructors call
		/// base.Dispose(true) directly and so bypass this override.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// components is null when InitializeComponent never ran.
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					// The base dispose runs in the finally, so it happens even if disposing the
					// container throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

        /// <summary>
        /// OnSelectedIndexChanged compares the selected tab with this page to decide when to
        /// refresh the hydrogen buttons.
        /// </summary>
        private TabPage tabPageGas;
        private TabPage tabPageGCInterface;
        private TabPage tabPageConfiguration;
        private GroupBox groupBoxConfig;
        private Button buttonClearCurrent;
        private Button buttonRemoveFromCurrent;
        private Button buttonAddToCurrent;
        private Label labelCurrentConfig;
        private ListBox listBoxConfig;
        private Label labelAllowedInstruments;
        private ListBox listBoxAllowed;
        private GroupBox groupBoxPorts;
        private GroupBox groupBoxOptions;
        /// <summary>
        /// Holds the five designer labels first, then the rows GetMFCmap adds and later removes.
        /// </summary>
        private GroupBox groupBoxMFCs;
        private Label labelMFCDevice;
        private Label labelMFCId;
        private Label labelMFCDesignation;
        private Label labelMFCGases;
        private Label labelNoMFCs;
        private GroupBox groupBoxCarrier;
        private Label labelCarrierGas;
        private ComboBox comboBoxCarrierGases;
        /// <summary>
        /// The bool in Tag is the hydrogen carrier state; the sample gas button below works the
        /// same way.
        /// </summary>
        private Button buttonToggleHydrogenCarrierGas;
        private Button buttonToggleHydrogenSampleGas;
        private GroupBox groupBoxGCInterface;
        private CheckBox checkBoxUseUnity1Harness;
        private GroupBox groupBoxGCStop;
        private RadioButton radioButtonGCStopLow;
        private RadioButton radioButtonGCStopHigh;
        private GroupBox groupBoxGCStart;
        private RadioButton radioButtonGCStartLow;
        private RadioButton radioButtonGCStartHigh;
        private GroupBox groupBoxLogging;
        private CheckBox checkBoxDeleteLogs;
        private NumericUpDown numericUpDownLogExpiry;
        private Label labelExpiryUnits;
        private Button buttonBrowseTDLogPath;
        private TextBox textBoxTDLogPath;
        private Label labelTDLogPath;
        private Button buttonBrowseSystemLogPath;
        private TextBox textBoxSystemLogPath;
        private Label labelSystemLogPath;
        /// <summary>
        /// Its DialogResult is Cancel, so clicking it sets the hosting form's result without
        /// running OnOKClick.
        /// </summary>
        public Button btnCancel;
        /// <summary>
        /// Public so a hosting form can reach it; its click runs OnOKClick.
        /// </summary>
        public Button btnOK;
        private ToolTip toolTips;
        /// <summary>
        /// Owns the tool tips and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.Container components;
		#endregion
	}
}
