/*
 * Lets the user pick a trap type and start or stop a conditioning run on the method engine, while
 * showing live values the engine reports. The constructor reads trap types and component rows from
 * TrapTypes.xml and builds one row of name, actual and set labels per component. Each label's key
 * goes into m_mapUpdateItems. Equipment updates with the "set" command are parsed into key/value
 * pairs and applied on the UI thread, and the Start/Stop buttons follow the engine's status
 * message. Start builds a sample XML string from the selected trap and the instrument options and
 * passes it to AddSample; closing the form unsubscribes from updates.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Interop.SCHEMATICDISPLAYLib;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Dialog to condition a trap using the method engine.
	/// </summary>
	public class TrapConditioning : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Label labelTrapType;
		private ComboBox comboBoxTraptypes;
		private Label labelStatus;
		private Button buttonStart;
		private Button buttonStop;
		private ToolTip toolTips;

		/// <summary>
		/// Supplied by the caller and may be null; updates are subscribed only when it is non-null
		/// and open.
		/// </summary>
		private IMethodEngineWrapper m_methodEngine = null;
		private Options m_options = null;

		/// <summary>
		/// Holds the localization used for component names and for the "Idle" status text compared
		/// in UpdateUIThread.
		/// </summary>
		private BonanzaConfiguration m_currentConfig = null;

		// List of update items to track for the method engine
		private Dictionary<string, Label> m_mapUpdateItems = null;

		private Container components = null;

		/// <summary>
		/// Passed to Preferences.GlobalSetting to read the author name written into the sample XML.
		/// </summary>
		private enum GlobalConfigurableItems
		{
			CompanyName,
		}


		public TrapConditioning(string sBase, IMethodEngineWrapper methodEngine, string sConfigXml)
		{
			XmlDocument xmlDoc = null;
			List<string> lTraps = null;
			Dictionary<string, object> variables = null;
			// Set only as the last step of the try block, so any exception during construction
			// makes the finally block dispose the half-built form; the exception still propagates
			// to the caller.
			bool bConstructed = false;

			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				Localization.Localize(this, toolTips);

				m_options = Options.GetOptions(sBase);
				m_currentConfig = new BonanzaConfiguration(sBase, null,
					m_options.CreateLocalConfig(sConfigXml, ref variables));

				// Load the trap conditioning strings file
				m_currentConfig.localize.addStrings(System.IO.Path.Combine(Preferences.AppBasePath[0],
					@"Methods\Trap conditioning.xml"));

				m_methodEngine = methodEngine;

				if ((null != m_methodEngine) && m_methodEngine.IsOpen)
				{
					// Monitor if the method engine are open
					m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);
					// Called after the handler is attached, so any status the engine sends in
					// response reaches OnEquipmentUpdateEvent.
					m_methodEngine.TransmitEquipmentStatus();
				}

				xmlDoc = new XmlDocument();
				lTraps = new List<string>();

				xmlDoc.Load(Preferences.AppDataPath("TrapTypes.xml"));

				// enum the set of trap names
				XmlNodeList comboItems = xmlDoc.FirstChild.SelectNodes("Trap");
				foreach (XmlNode komp in comboItems)
				{
					string name = komp.Attributes.GetNamedItem("type").Value;

					// Duplicate type attributes give a single combo entry; OnStartMethodEngine
					// later uses the first Trap node with that type.
					if (!lTraps.Contains(name))
					{
						lTraps.Add(name);
					}
				}
				comboBoxTraptypes.Items.AddRange(lTraps.ToArray());
				// Throws when the file has no Trap nodes, which aborts construction through the
				// finally block below.
				comboBoxTraptypes.SelectedIndex = 0;

				// Enum the set of target names
				m_mapUpdateItems = new Dictionary<string, Label>();

				// The first row starts below the status label, which ends at 53; each row adds 25,
				// so three components use rows 63, 88 and 113 and leave top_offset at 138.
				int top_offset = 63;
				XmlNodeList nodeItems = xmlDoc.FirstChild.SelectNodes("Component");
				foreach (XmlNode komp in nodeItems)
				{
					Label labelName = new Label();
					Label labelActual = new Label();
					Label labelSet = new Label();
					Control[] ActiveControls = new Control[3];
					XmlNode node;

					// 
					// labelCompName
					// 
					labelName.AutoSize = true;
					labelName.Location = new System.Drawing.Point(12, top_offset);
					labelName.Name = "labelCompName";
					labelName.Size = new System.Drawing.Size(88, 13);
					// get and localize item name
					node = komp.SelectSingleNode("Name");
					// Looks the name up in the "trapcondition" strings, falling back to the
					// "component" strings and then to the raw text; a component without a Name
					// gets an empty label.
					string compName = (null == node) ? "" : m_currentConfig.localize.translate("trapcondition", node.InnerText,
						m_currentConfig.localize.translate("component", node.InnerText, node.InnerText));
					labelName.Text = compName;

					// 
					// labelActual
					// 
					labelActual.Location = new System.Drawing.Point(176, top_offset);
					labelActual.Name = "labelCompActual";
					labelActual.Size = new System.Drawing.Size(35, 13);
					// Add on to the update items
					node = komp.SelectSingleNode("Actual");
					if (null != node)
					{
						// A key that appears twice keeps only the last label assigned, so only
						// that label is updated.
						m_mapUpdateItems[node.InnerText] = labelActual;
						labelActual.Text = "0";
					}
					labelActual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

					// 
					// labelSet
					// 
					labelSet.Location = new System.Drawing.Point(237, top_offset);
					labelSet.Name = "labelTrapSet";
					labelSet.Size = new System.Drawing.Size(35, 13);
					node = komp.SelectSingleNode("Set");
					if (null != node)
					{
						m_mapUpdateItems[node.InnerText] = labelSet;
						labelSet.Text = "---";
					}
					labelSet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

					ActiveControls[0] = labelName;
					ActiveControls[1] = labelActual;
					ActiveControls[2] = labelSet;
					Controls.AddRange(ActiveControls);

					top_offset = top_offset + 25;
				}

				buttonStart.Top = top_offset + 7;
				buttonStop.Top = top_offset + 7;
				// Buttons sit 7 below the last row and are 23 high, so adding 38 leaves an 8 pixel
				// margin; with three rows the client height becomes 176.
				ClientSize = new Size(ClientSize.Width, top_offset + 38);
				labelStatus.Text = "";

				Closed += new EventHandler(OnClosedEvent);
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
				{
					base.Dispose(true);
				}
			}
		}


		#region Event handlers

		private void OnClosedEvent(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();

			try
			{
				// Removing a newly created delegate works because delegates compare equal when
				// target and method match.
				m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
			}
			catch (Exception xcp)
			{
				Tracer.Exception(xcp);
			}

			Tracer.FunctionEpilogue();
		}


		private void OnEquipmentUpdateEvent(object sender, string sCmd, string sData)
		{
			Tracer.FunctionPrologue();

			try
			{
				// Case-insensitive; every other command is ignored.
				if (0 == String.Compare("set", sCmd, true))
				{
					// Split up the payload data. Common enough across the three general cases
					string[] sep_array = { "<Data>" };
					// For "<Data>TrapTemp=250</Data><Data>Flow=40</Data>" the split gives
					// "TrapTemp=250</Data>" and "Flow=40</Data>", and stripping the closing tag
					// leaves "TrapTemp=250" and "Flow=40".
					string[] astrPayloadSet = sData.Split(sep_array, StringSplitOptions.RemoveEmptyEntries);
					Dictionary<string, string> mapUpdateItems = new Dictionary<string, string>();
					foreach (string strPayload in astrPayloadSet)
					{
						// Replace the known leftover pieces
						string strItem = strPayload.Replace("</Data>", string.Empty);

						// Find the item to modify
						int i = strItem.IndexOf('=');
						// The split is at the first '=', so a value may contain further '='
						// characters; entries without '=' or with untracked keys are dropped.
						if (0 <= i)
						{
							string strValue = strItem.Substring(i + 1);
							strItem = strItem.Substring(0, i);

							if (m_mapUpdateItems.ContainsKey(strItem))
							{
								// Update this item. It's a valid one that we track
								mapUpdateItems[strItem] = strValue;
							}
						}
					}

					// Update the display on the UI thread
					Thread workThread = Preferences.AllocateThread(new ParameterizedThreadStart(UpdateUIThread), "Trap conditioning update");
					workThread.Start(mapUpdateItems);
				}
			}
			catch (Exception xcp)
			{
				Tracer.Exception(xcp);
			}

			Tracer.FunctionEpilogue();
		}


		private delegate void EnableButtonsInvoker(bool _enableStart);
		private delegate void SetLabelTextInvoker(Control label, string text);
		private void UpdateUIThread(object _param)
		{
			try
			{
				if (this.InvokeRequired)
				{
					// Call myself on the UI thread
					object[] oArgs = new object[] { _param };
					// Invoke blocks this worker thread until the same method has run on the UI
					// thread with the same dictionary.
					this.Invoke(new ParameterizedThreadStart(this.UpdateUIThread), oArgs);
				}
				else
				{
					// Update labels from the reported data
					Dictionary<string, string> data = (Dictionary<string, string>)_param;

					foreach (string strKey in data.Keys)
					{
						Label label;
						if (m_mapUpdateItems.TryGetValue(strKey, out label))
						{
							label.Text = data[strKey];
						}
					}

					// Update the method engine state
					string strIdle = m_currentConfig.localize.translate("constant", "Idle", "Idle");
					string strState = m_methodEngine.StatusMessage;
					labelStatus.Text = strState;

					// An empty status or the localized "Idle" text counts as idle and enables only
					// Start; any other status enables only Stop.
					if (string.IsNullOrEmpty(strState) || (strState == strIdle))
					{
						buttonStop.Enabled = false;
						buttonStart.Enabled = true;
					}
					else
					{
						buttonStart.Enabled = false;
						buttonStop.Enabled = true;
					}
				}
			}
			catch (Exception xcp)
			{
				Tracer.Exception(xcp);
			}
		}
		#endregion

		/// <summary>
		/// Escapes text for element content in the sample XML; the degree and micro signs become
		/// numeric character references. It is applied here only to the author name.
		/// </summary>
		private string FixXML(string sXML)
		{
			// The '&' must be replaced first. Otherwise the ampersands of the entities added
			// afterwards would be escaped again, e.g. "a<b" would end up as "a&amp;lt;b" instead
			// of "a&lt;b".
			string sNewXML = sXML.Replace("&", "&amp;")
				.Replace("<", "&lt;").Replace(">", "&gt;")
				.Replace("°", "&#176;").Replace("μ", "&#181;");
			return sNewXML;
		}


		private void OnStartMethodEngine(object _sender, EventArgs _e)
		{
			XmlDocument xmlTraps = new XmlDocument(), xmlConfig = new XmlDocument();
			XmlNode nodes, node;
			List<string> serializedConfigVars = new List<string>();

			try
			{
				xmlTraps.Load(Preferences.AppDataPath("TrapTypes.xml"));
				XmlNode conditionNode = xmlTraps.FirstChild.SelectSingleNode("Trap[@type = '"
				                                                  		+ comboBoxTraptypes.SelectedItem.ToString() + "']");

				// The sample is built by string concatenation in this order: Properties, Sample
				// with Method and Mode parameters, SeqVars, then ConfigVars.
				string xmlString = string.Empty;

				xmlString += "<XML>\r\n";

				// properties section
				xmlString += "  <Properties>\r\n";
				xmlString += "    <Type name=\"sequence\" version=\"0.0.1\" />\r\n";
				xmlString += "    <Author>" + FixXML((string)Preferences.GlobalSetting(GlobalConfigurableItems.CompanyName)) + "</Author>\r\n";
				xmlString += "    <Description></Description>\r\n";
				xmlString += "    <DateCreated>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</DateCreated>\r\n";
				xmlString += "    <Version>1</Version>\r\n";
				xmlString += "  </Properties>\r\n";

				// sample details
				xmlString += "  <Sample key=\"Trap conditioning\">\r\n";
				xmlString += "    <Caption>Trap conditioning</Caption>\r\n";
				xmlString += "    <FullCaption>Trap conditioning</FullCaption>\r\n";
				xmlString += "    <SampleSequenceId/>\r\n";
				xmlString += "    <SequenceRestart>0</SequenceRestart>\r\n";
				xmlString += "    <Method file=\"" + System.IO.Path.Combine(Preferences.AppBasePath[0],
					@"Methods\Trap conditioning.xml") + "\" />\r\n";
				xmlString += "    <Mode file=\"" + System.IO.Path.Combine(Preferences.AppBasePath[0],
					@"Methods\Trap conditioning.xml") + "\">\r\n";

				// Now parse the xml from the trap trap conditions and add a set of parameters matching the xml format
				if (null != conditionNode)
				{
					// A Trap without a Purge element throws here; the catch below only traces it,
					// so no sample is added.
					XmlNodeList parameters = conditionNode.SelectSingleNode("Purge").ChildNodes;

					foreach (XmlNode param in parameters)
					{
						// Only element children become parameters; text, whitespace and comment
						// nodes are skipped.
						if ((param is XmlElement) && (!String.IsNullOrEmpty(param.Name)))
						{
							xmlString += "      <Param name=\"" + param.Name + "\">" + param.InnerText.Trim() + "</Param>\r\n";
							serializedConfigVars.Add(param.Name);
						}
					}

					// enum single item stage properties onto numbered parameters for the method
					int iCurrentStage = 1;
					foreach (XmlNode stage in conditionNode.SelectNodes("Condition/Stage"))
					{
						parameters = stage.ChildNodes;
						foreach (XmlNode param in parameters)
						{
							if ((param is XmlElement) && (!String.IsNullOrEmpty(param.Name)))
							{
								xmlString += "      <Param name=\"" + param.Name + iCurrentStage + "\">" + param.InnerText.Trim() + "</Param>\r\n";
								serializedConfigVars.Add(param.Name + iCurrentStage);
							}
						}

						iCurrentStage++;
					}

					// pop the last increment and add it as the stage count
					int iStageCount = iCurrentStage - 1;
					xmlString += "      <Param name=\"NumStages\">" + iStageCount + "</Param>\r\n";
					serializedConfigVars.Add("NumStages");
				}

				xmlString += "    </Mode>\r\n";
				xmlString += "    <SeqVars>\r\n";
				xmlString += "      <Injections value=\"0\" />\r\n";
				xmlString += "      <SampleGas value=\"N2\" />\r\n";
				xmlString += "      <Channel value=\"0\" />\r\n";
				xmlString += "      <SeqFirst value=\"1\" />\r\n";
				xmlString += "    </SeqVars>\r\n";
				xmlString += "    <ConfigVars>\r\n";

				// We need carrier gas for the thermosim mode
				xmlString += "      <CarrierGas value=\"" + m_options.CarrierGas + "\" />\r\n";

				// We need the instrument configuration options here to produce the right GUI in thermosim
				if (Options.LoadDomDocument(ref xmlConfig, m_options.LOCAL_OPTIONS_FILE, false))
				{
					// add support for adding parameters dependent on the traptube type
					XmlNodeList fields = xmlConfig.FirstChild.SelectNodes("Parameters//Frame/FieldRow/Field");
					foreach (XmlNode field in fields)
					{
						bool bSkip = false;
						node = field.SelectSingleNode("Dependency");
						if (null != node)
						{
							// A Dependency of exactly "0" excludes the field.
							bSkip = (string.Compare(node.InnerText, "0") == 0) ? true : false; // skip if set to element wool
						}

						if (false == bSkip)
						{
							// Output the parameter unless it was taken care of elsewhere.
							node = field.Attributes.GetNamedItem("name");
							if (null != node)
							{
								string param_name = node.Value;

								// Names already written as Mode parameters or earlier fields are
								// not repeated; the field name itself becomes the element name.
								if (false == serializedConfigVars.Contains(param_name))
								{
									serializedConfigVars.Add(param_name);
									string param_value = string.Empty;

									node = field.SelectSingleNode("Default");
									if (null != node)
									{
										param_value = node.InnerText;
									}

									// The Default text, or an empty string if there is none, is
									// passed with the name to GetConfigOption, and its result is
									// what gets written.
									param_value = m_options.GetConfigOption(param_name, param_value);

									xmlString += "      <" + param_name + " value=\"" + param_value + "\" />\r\n";
								}
							}
						}
					}
				}

				xmlString += "    </ConfigVars>\r\n";
				xmlString += "  </Sample>\r\n";
				xmlString += "</XML>\r\n";

				// Button states change only when a later equipment update reports a new status,
				// not directly from this call.
				m_methodEngine.AddSample(xmlString);
			}
			catch (Exception xcp)
			{
				Tracer.Exception(xcp);
			}
		}

		private void OnStopMethodEngine(object _sender, EventArgs _e)
		{
			try
			{
				// Any failure is only traced; the buttons keep their state until the next
				// equipment update.
				m_methodEngine.StopSequence();
			}
			catch (Exception xcp)
			{
				Tracer.Exception(xcp);
			}
		}
		#region Windows Form designer generated code
		/// <summary>
		/// The finally block makes sure base disposal runs even when disposing the components
		/// throws.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
				base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelTrapType = new System.Windows.Forms.Label();
			this.comboBoxTraptypes = new System.Windows.Forms.ComboBox();
			this.labelStatus = new System.Windows.Forms.Label();
			this.buttonStart = new System.Windows.Forms.Button();
			this.buttonStop = new System.Windows.Forms.Button();
			this.toolTips = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// labelTrapType
			// 
			this.labelTrapType.AutoSize = true;
			this.labelTrapType.Location = new System.Drawing.Point(12, 15);
			this.labelTrapType.Name = "labelTrapType";
			this.labelTrapType.Size = new System.Drawing.Size(55, 13);
			this.labelTrapType.TabIndex = 0;
			this.labelTrapType.Text = "Trap type:";
			// 
			// comboBoxTraptypes
			// 
			this.comboBoxTraptypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTraptypes.FormattingEnabled = true;
			this.comboBoxTraptypes.Location = new System.Drawing.Point(70, 12);
			this.comboBoxTraptypes.Name = "comboBoxTraptypes";
			this.comboBoxTraptypes.Size = new System.Drawing.Size(202, 21);
			this.comboBoxTraptypes.TabIndex = 1;
			// 
			// labelStatus
			// 
			this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelStatus.Location = new System.Drawing.Point(12, 36);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(260, 17);
			this.labelStatus.TabIndex = 8;
			this.labelStatus.Text = "";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonStart
			// 
			this.buttonStart.Enabled = false;
			this.buttonStart.Location = new System.Drawing.Point(116, 120);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(75, 23);
			this.buttonStart.TabIndex = 9;
			this.buttonStart.Text = "Start";
			this.buttonStart.UseVisualStyleBackColor = true;
			this.buttonStart.Click += new System.EventHandler(this.OnStartMethodEngine);
			// 
			// buttonStop
			// 
			this.buttonStop.Enabled = false;
			this.buttonStop.Location = new System.Drawing.Point(197, 120);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(75, 23);
			this.buttonStop.TabIndex = 10;
			this.buttonStop.Text = "Stop";
			this.buttonStop.UseVisualStyleBackColor = true;
			this.buttonStop.Click += new System.EventHandler(this.OnStopMethodEngine);
			// 
			// TrapConditioning
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(284, 151);
			this.Controls.Add(this.buttonStop);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.comboBoxTraptypes);
			this.Controls.Add(this.labelTrapType);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TrapConditioning";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Trap conditioning";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
