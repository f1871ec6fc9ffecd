/*
 * Static menu handlers that open, close or run the instrument's tool, diagnostics, firmware,
 * system information, TagScribe, log extractor and mode editor windows, plus helpers that build a
 * settings text for a method. Most window handlers toggle: if a form of the matching type is
 * already open, they close it and return; otherwise they open a new one. Before handing it to a
 * form, the handlers lazily create the shared s_methodEngine under s_lock, so every window works
 * through one engine. HRSettingsInt assembles name=value lines from the volatile data, the device
 * list, the method XML and the mode XML, and also fills the caller's enabled-controls dictionary.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.UserControls;

#endregion

namespace Norrato.TOFDS.Instrument
{
	public partial class BonanzaTDInstrument : Norrato.TOFDS.SpectralData.SpectralData
	{
		#region Event handlers

		/// <summary>
		/// Tools menu.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnRunTool(object sender, EventArgs e)
		{
			// Finds the clicked item's text in the configuration's Tools and runs that tool. A
			// "StateSelect" tool runs through a ToolForm, and a "DirectExecute" tool sends rules
			// straight to the devices. A second click on an item whose ToolForm is still open
			// closes that form instead. Text that is not in Tools, or a tool of any other type,
			// does nothing.
			Tracer.FunctionPrologue();

			string sTool = null;
			string sList = null;
			int iDelim = 0;
			string sRule = String.Empty;
			string sChecked = null;
			Dictionary<string, object> dictLocalConfig = null;

			Norrato.TOFDS.Instrument.BonanzaTD.BonanzaConfiguration bc = null;

			try
			{
				// The menu item's text is the key for both the open-form check and the Tools
				// lookup; a sender that is not a ToolStripItem throws, and the catch below traces
				// it.
				sTool = (sender as ToolStripItem).Text;

				foreach (Form f in Application.OpenForms)
				{
					if (f is Norrato.TOFDS.Instrument.BonanzaTD.ToolForm &&
						0 == string.Compare(((Norrato.TOFDS.Instrument.BonanzaTD.ToolForm)f).Tool, sTool))
					{
						// Invoke runs Close on the form's own UI thread before the form is
						// disposed.
						f.Invoke(new MethodInvoker(f.Close));
						f.Dispose();
						return;
					}
				}

				string bs = OPT_BASE;
				// The configuration is built anew on each click from OPT_BASE and a local config
				// created with an empty name, so Tools reflects the current options.
				bc = new Norrato.TOFDS.Instrument.BonanzaTD.BonanzaConfiguration(bs, Norrato.TOFDS.Instrument.BonanzaTD.Options.GetOptions(bs).CreateLocalConfig("", ref dictLocalConfig));
				if (true == bc.Tools.ContainsKey(sTool))
				{
					if (0 == string.Compare(bc.Tools[sTool].Type, "StateSelect"))
					{
						Norrato.TOFDS.Instrument.BonanzaTD.ToolForm tf = null;
						tf = new Norrato.TOFDS.Instrument.BonanzaTD.ToolForm(OPT_BASE, Preferences.SharedObjectIP, (ToolStripMenuItem)sender, "");
						tf.Tool = bc.Tools[sTool].Mode;
						tf.RunTool();
						tf.Dispose();
					}
					else if (0 == string.Compare(bc.Tools[sTool].Type, "DirectExecute"))
					{
						// Only one engine may exist; creating it under the lock stops two handlers
						// from each building their own.
						lock (s_lock)
						{
							if (null == s_methodEngine)
							{
								s_methodEngine = new Norrato.TOFDS.Instrument.BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<String>(new String[] { Preferences.SharedObjectIP }), null);
							}
						}
						// Flips the menu item's check mark and keeps the new state, which decides
						// the placeholder values below; an unchecked item becomes checked, so
						// bChecked is true.
						bool bChecked = ((sender as ToolStripMenuItem).Checked = (false == (sender as ToolStripMenuItem).Checked ? true : false));
						// Mode can hold several rules separated by '|'. The trailing '|' lets the
						// loop pick up the last rule too: "A|B" becomes "A|B|", giving "A" then
						// "B". Empty segments, as in "A||B", are skipped.
						sList = String.Format("{0}|", bc.Tools[sTool].Mode);
						while (0 <= (iDelim = sList.IndexOf('|')))
						{
							sRule = sList.Substring(0, iDelim).Trim();
							sList = sList.Substring(iDelim + 1).Trim();

							if (true == String.IsNullOrEmpty(sRule)) continue;
							// Each pass replaces the first '{'-placeholder in the rule, so the
							// loop ends once no '{' is left. {checked} becomes "1" when the item
							// is now checked and "0" otherwise, and {unchecked} is the reverse;
							// the match ignores case. With bChecked true, "SET X {checked}"
							// becomes "SET X 1".
							while (0 <= (iDelim = sRule.IndexOf('{')))
							{
								sChecked = sRule.Substring(iDelim);
								iDelim = sChecked.IndexOf('}');
								if (0 <= iDelim)
								{
									// Without a closing brace, the placeholder runs to the end of
									// the rule, so all of that text is removed.
									sChecked = sChecked.Substring(0, iDelim + 1);
								}

								String sNewChecked = String.Empty;
								if (0 == String.Compare(sChecked, "{checked}", true))
								{
									sNewChecked = (false == bChecked ? "0" : "1");
								}
								else if (0 == String.Compare(sChecked, "{unchecked}", true))
								{
									sNewChecked = (true == bChecked ? "0" : "1");
								}

								// Any other placeholder keeps sNewChecked empty and is simply
								// deleted from the rule.
								iDelim = sRule.IndexOf(sChecked);
								sRule = sRule.Substring(0, iDelim) + sNewChecked +
									sRule.Substring(iDelim + sChecked.Length);
							}
							// Every finished rule is sent to each controlled device in list order
							// before the next rule is processed.
							Norrato.TOFDS.Instrument.BonanzaTD.Options opt = Norrato.TOFDS.Instrument.BonanzaTD.Options.GetOptions(OPT_BASE);
							for (int i = 0; i < opt.ControlledDevices.Count; i++)
							{
								s_methodEngine.DirectExecute(opt.ControlledDevices[i], sRule, true);
							}
						}
					}
				}
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}



		/// <summary>
		/// Tools menu.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnViewDiagnostics(object sender, EventArgs e)
		{
			// Toggles the single diagnostics window, which opens modeless, centred and bound to
			// the shared engine.
			Tracer.FunctionPrologue();

			try
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f is Norrato.TOFDS.Instrument.BonanzaTD.DiagnosticsForm)
					{
						f.Invoke(new MethodInvoker(f.Close));
						f.Dispose();
						return;
					}
				}

				lock (s_lock)
				{
					if (null == s_methodEngine)
					{
						s_methodEngine = new Norrato.TOFDS.Instrument.BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<String>(new String[] { Preferences.SharedObjectIP }), null);
					}
				}

				Norrato.TOFDS.Instrument.BonanzaTD.DiagnosticsForm bdf = new Norrato.TOFDS.Instrument.BonanzaTD.DiagnosticsForm(OPT_BASE, s_methodEngine, (ToolStripMenuItem)sender, "", null);
				bdf.StartPosition = FormStartPosition.CenterScreen;
				// When the form reports a configuration change, the handler below replaces it with
				// a fresh form.
				bdf.ConfigurationUpdate += new EventHandler(OnDiagnosticsConfigurationUpdate);
				bdf.Show();
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Closes the diagnostics form that raised ConfigurationUpdate and opens a new one with the
		/// same location and size and no menu item. The new form subscribes again, so every later
		/// update repeats this. The sender must be a Form; otherwise the cast throws and the
		/// exception is traced.
		/// </summary>
		private static void OnDiagnosticsConfigurationUpdate(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();

			try
			{
				Form diag = (Form)sender;
				diag.Close();

				lock (s_lock)
				{
					if (null == s_methodEngine)
					{
						s_methodEngine = new Norrato.TOFDS.Instrument.BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<String>(new String[] { Preferences.SharedObjectIP }), null);
					}
				}

				Norrato.TOFDS.Instrument.BonanzaTD.DiagnosticsForm bdf = new Norrato.TOFDS.Instrument.BonanzaTD.DiagnosticsForm(OPT_BASE, s_methodEngine, null, "", null);
				// A manual start position lets the copied Location take effect instead of the
				// default placement.
				bdf.StartPosition = FormStartPosition.Manual;
				bdf.Location = diag.Location;
				bdf.Size = diag.Size;
				bdf.ConfigurationUpdate += new EventHandler(OnDiagnosticsConfigurationUpdate);
				bdf.Show();
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Tools menu.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnFlashFirmware(object sender, EventArgs e)
		{
			// Runs the firmware update dialog modally on the shared engine and disposes it once
			// ShowDialog returns.
			Tracer.FunctionPrologue();

			try
			{
				lock (s_lock)
				{
					if (null == s_methodEngine)
					{
						s_methodEngine = new Norrato.TOFDS.Instrument.BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<String>(new String[] { Preferences.SharedObjectIP }), null);
					}
				}

				Norrato.TOFDS.Instrument.BonanzaTD.FirmwareUpdate bf = new Norrato.TOFDS.Instrument.BonanzaTD.FirmwareUpdate(OPT_BASE, s_methodEngine, String.Empty);
				bf.ShowDialog();
				bf.Dispose();
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// View menu
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnLogExtractor(object sender, EventArgs e)
		{
			// The log extractor is shown modally and does not use the method engine.
			Tracer.FunctionPrologue();

			try
			{
				LogExtractor le = new LogExtractor();
				le.ShowDialog();
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Tools menu.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnSystemInfo(object sender, EventArgs e)
		{
			// Toggles the system information window in the same way as diagnostics.
			Tracer.FunctionPrologue();

			try
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f is Norrato.TOFDS.Instrument.BonanzaTD.SystemInfo)
					{
						f.Invoke(new MethodInvoker(f.Close));
						f.Dispose();
						return;
					}
				}

				lock (s_lock)
				{
					if (null == s_methodEngine)
					{
						s_methodEngine = new Norrato.TOFDS.Instrument.BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<String>(new String[] { Preferences.SharedObjectIP }), null);
					}
				}

				Norrato.TOFDS.Instrument.BonanzaTD.SystemInfo pd = new Norrato.TOFDS.Instrument.BonanzaTD.SystemInfo(OPT_BASE, s_methodEngine, (ToolStripMenuItem)sender, "");
				pd.StartPosition = FormStartPosition.CenterScreen;
				pd.Show();
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}


		private static void OnTagScribe(object sender, EventArgs e)
		{
			// Toggles the TagScribe window, which opens only while the engine's queue is idle.
			Tracer.FunctionPrologue();

			try
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f is Norrato.TOFDS.Instrument.BonanzaTD.TagScribeForm)
					{
						f.Invoke(new MethodInvoker(f.Close));
						f.Dispose();
						return;
					}
				}

				lock (s_lock)
				{
					if (null == s_methodEngine)
					{
						s_methodEngine = new Norrato.TOFDS.Instrument.BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<String>(new String[] { Preferences.SharedObjectIP }), null);
					}
				}

				string sQueueStatus = s_methodEngine.QueueStatus;
				// A null or empty status, or exactly "Idle" (case-sensitive), counts as idle; any
				// other status shows the localized NotIdleTagScribe message instead of the form.
				if ((true == String.IsNullOrEmpty(sQueueStatus)) || 0 == string.Compare(sQueueStatus, "Idle"))
				{
					Norrato.TOFDS.Instrument.BonanzaTD.TagScribeForm tf = new Norrato.TOFDS.Instrument.BonanzaTD.TagScribeForm(OPT_BASE, s_methodEngine, (ToolStripMenuItem)sender, "");
					tf.StartPosition = FormStartPosition.CenterScreen;
					tf.Show();
				}
				else
				{
					// The message takes no format arguments, so an empty array is passed.
					Object[] values = new Object[] { };
					Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(null, MsgIds.NotIdleTagScribe, values);
				}
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// MethodEditor menu.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnShowMethodEditor(object sender, EventArgs e)
		{
			// Opens a modeless mode editor; there is no open-form check, so each click opens
			// another one.
			Tracer.FunctionPrologue();

			try
			{
				Norrato.TOFDS.Instrument.BonanzaTD.ModeEditorForm mf = new Norrato.TOFDS.Instrument.BonanzaTD.ModeEditorForm(OPT_BASE);
				mf.Show();
			}
			catch (Exception ex) { Tracer.Exception(ex); }

			Tracer.FunctionEpilogue();
		}
		#endregion

		#region Helper functions

		/// <summary>
		/// Untranslated variant that keeps parameter names as the keys.
		/// </summary>
		private static string HRSettings(BonanzaVolatileData vData, bool _reportData, Dictionary<string, string> _enabledControls)
		{
			return HRSettingsInt(vData, _reportData, _enabledControls, false);
		}

		/// <summary>
		/// HRSettings
		/// </summary>
		/// <param name="vData"></param>
		/// <param name="_reportData"></param>
		/// <param name="_enabledControls"></param>
		/// <returns></returns>
		private static string HRSettingsInt(BonanzaVolatileData vData, bool _reportData, Dictionary<string, string> _enabledControls, bool _translate)
		{
			// Lines appear in this order: Name, then Instruments, then Mode, then ConfigVars and
			// Mode/Param values that the mode XML refers to as "{name}". The name of each emitted
			// control is kept so that its Enabled text can be copied into _enabledControls. If an
			// exception occurs, the text built so far is returned.
			Tracer.FunctionPrologue();
			string retVal = string.Empty;
			try
			{
				Norrato.TOFDS.Instrument.BonanzaTD.Options opt = Norrato.TOFDS.Instrument.BonanzaTD.Options.GetOptions(OPT_BASE);

				Localize loc = null;
				if (_translate)
				{
					loc = new Localize(OPT_BASE);
					loc.setLanguage(Preferences.Language);
					loc.clear();
					loc.addStrings(vData.sMethodMode);
					loc.addStrings(opt.MASTER_CONFIG_FILE);
				}

				retVal += String.Format("{0}={1}{2}", "Name", vData.Name, "\n");

				// In report mode, Instruments lists the configured controlled devices; otherwise
				// it lists the name attributes of Option elements in the local config XML. Both
				// lists are comma-joined with the last comma cut, so ["A","B"] gives "A,B". The
				// line is left out when the list is empty.
				if (_reportData)
				{
					string sICStr = string.Empty;
					List<string> lsControlledDevices = Norrato.TOFDS.Instrument.BonanzaTD.Options.GetOptions(OPT_BASE).ControlledDevices;
					for (int i = 0; i < lsControlledDevices.Count; ++i)
					{
						sICStr += lsControlledDevices[i] + ",";
					}
					if (false == String.IsNullOrEmpty(sICStr))
					{
						retVal += String.Format("{0}={1}{2}", "Instruments", sICStr.Substring(0, sICStr.Length - 1), "\n");
					}
				}
				else
				{
					XmlDocument LocalConfigSchematic = null;
					if (true == Norrato.TOFDS.Instrument.BonanzaTD.Options.LoadDomDocument(ref LocalConfigSchematic, vData.sLocalConfig, false))
					{
						XmlNodeList xdnL;
						xdnL = LocalConfigSchematic.FirstChild.SelectNodes("Option");
						string sDevice = string.Empty;
						foreach (XmlNode xn in xdnL)
						{
							XmlNode xnAttr = xn.Attributes.GetNamedItem("name");
							if (null != xnAttr)
							{
								sDevice += xnAttr.Value + ",";
							}
						}
						if (false == String.IsNullOrEmpty(sDevice))
						{
							retVal += String.Format("{0}={1}{2}", "Instruments", sDevice.Substring(0, sDevice.Length - 1), Environment.NewLine);
						}
					}
				}

				retVal += String.Format("{0}={1}{2}", "Mode", vData.sMethodMode, Environment.NewLine);

				// In report mode, parameters whose names appear among these mode variable captions
				// are left out.
				List<string> lsModeVariableCaptions = vData.Variables(vData.SampleType, null);
				string sModeURL = vData.ModePath;
				string sModeXml = string.Empty;
				// A missing file or empty text falls back to placeholder XML. That placeholder
				// holds no "{name}" markers, so no parameters are emitted, yet parsing still
				// works.
				if (false == string.IsNullOrEmpty(sModeURL) && File.Exists(sModeURL))
				{
					sModeXml = File.ReadAllText(sModeURL);
				}
				else
				{
					Tracer.InfoFormat("File: {0} not found", sModeURL);
				}
				if (string.IsNullOrEmpty(sModeXml))
				{
					sModeXml = "<XML><Config><Mode>Error in XML</Mode></Config></XML>";
					Tracer.InfoFormat("Error in XML for {0}", sModeURL);
				}
				XmlDocument modeDoc = new XmlDocument();
				try
				{
					modeDoc.LoadXml(sModeXml);
				}
				catch (Exception ex)
				{
					Tracer.InfoFormat("modePath:{0}", sModeURL);
					Tracer.InfoFormat("sModeXml:{0}", sModeXml);
					Tracer.Exception(ex);

					// A null modeDoc only turns off caption translation; the values are still
					// listed.
					modeDoc = null;
				}

				List<string> lsEnabledControls = new List<string>();
				XmlDocument MethodDoc = null;
				if (true == Norrato.TOFDS.Instrument.BonanzaTD.Options.LoadDomDocument(ref MethodDoc, vData.MethodXML, false))
				{
					XmlNodeList xdnl;

					// add in the dropdowns that do not have a property, but get the values from a different directory
					XmlNode xnConfigVars = MethodDoc.FirstChild.SelectSingleNode("Sample/ConfigVars");
					// A child such as <Temp value="40"/> gives "Temp=40" only when the mode XML
					// contains "{Temp}".
					xdnl = (null != xnConfigVars) ? xnConfigVars.ChildNodes : null;
					if (null != xdnl)
					{
						foreach (XmlNode xn in xdnl)
						{
							if (null != xn.Attributes)
							{
								XmlNode xnAttr = xn.Attributes.GetNamedItem("value");
								if (null != xnAttr)
								{
                                    if (sModeXml.Contains("{" + xn.Name + "}"))
									{
										if (false == lsModeVariableCaptions.Contains(xn.Name) || false == _reportData)
										{
                                            retVal += xn.Name + "=" + xnAttr.Value + "\r\n";
											lsEnabledControls.Add(xn.Name);
										}
									}
								}
							}
						}
					}

					// Each Param is keyed by its name attribute, and its value is InnerXml, so any
					// child markup is copied as it stands.
					xdnl = MethodDoc.FirstChild.SelectNodes("Sample/Mode/Param");
					if (null != xdnl)
					{
						foreach (XmlNode xn in xdnl)
						{
							string sId = String.Empty;

							if (null != xn.Attributes)
							{
								XmlNode xaMode = xn.Attributes.GetNamedItem("name");
								if (null != xaMode)
								{
									sId = xaMode.Value;
								}
							}

							if (false == String.IsNullOrEmpty(sId) && (sModeXml.Contains("{" + sId + "}")))
							{
								if (false == lsModeVariableCaptions.Contains(sId) || false == _reportData)
								{
									string ID = sId;
									if (_translate && modeDoc != null)
									{
										// With translation, the key becomes the Caption of the
										// matching Field in the mode XML, while sId is still what
										// gets recorded as the enabled control.
										XmlNode modeParam = modeDoc.DocumentElement.SelectSingleNode("Parameters//Frame//FieldRow//Field[@name='" + ID + "']");
										if (modeParam != null)
										{
											XmlNode captionNode = modeParam.SelectSingleNode("Caption");
											if (captionNode != null && !String.IsNullOrEmpty(captionNode.InnerText))
											{
												ID = captionNode.InnerText;
												int index;
												// Each embed marker is removed and the text after it
												// is wrapped in parentheses, so "Flow{embed}ml"
												// becomes "Flow(ml)". The spaced form keeps its last
												// space, so "Flow{ embed} ml" becomes "Flow( ml)".
												// Each pass removes one marker, so the loops end.
												while ((index = ID.IndexOf("{ embed} ", StringComparison.InvariantCultureIgnoreCase)) >= 0)
												{
													ID = ID.Substring(0, index) + "(" + ID.Substring(index + 8) + ")";
												}
												while ((index = ID.IndexOf("{embed}", StringComparison.InvariantCultureIgnoreCase)) >= 0)
												{
													ID = ID.Substring(0, index) + "(" + ID.Substring(index + 7) + ")";
												}
											}
										}
									}
									retVal += String.Format("{0}={1}{2}", ID, xn.InnerXml, "\n");
									lsEnabledControls.Add(sId);
								}
							}
						}
					}
				}

				// The mode XML is parsed again to find each emitted control's Field. An existing
				// Enabled text overwrites the dictionary entry, and controls with no Field or no
				// Enabled node leave the dictionary untouched.
				if (lsEnabledControls.Count > 0)
				{
					XmlDocument sampleModeDoc = null;
					if (true == Norrato.TOFDS.Instrument.BonanzaTD.Options.LoadDomDocument(ref sampleModeDoc, sModeXml, true))
					{
						foreach (string sControlId in lsEnabledControls)
						{
							XmlNode xnEnabled;
							XmlNode xnField = sampleModeDoc.FirstChild.SelectSingleNode(String.Format("Parameters//Frame/FieldRow/Field[@name = '{0}']", sControlId));
							if ((null != xnField) && (null != (xnEnabled = xnField.SelectSingleNode("Enabled"))))
							{
								_enabledControls[sControlId] = xnEnabled.InnerText;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The partial text and the exception go to the trace, and the exception is not
				// rethrown.
				Tracer.Info(retVal);
				Tracer.Info(ex);
			}
			Tracer.FunctionEpilogue();
			return retVal;
		}

		/// <summary>
		/// The sPD01 argument is not used. The result is always a new method from NewMethod(null),
		/// and the cast throws if that method is not a BonanzaVolatileData.
		/// </summary>
		public static VolatileData MethodFromPD(string sPD01)
		{
			BonanzaVolatileData vol = null;
			vol = (BonanzaVolatileData)BonanzaTDInstrument.NewMethod(null);
			return vol;
		}

		
		#endregion
		
	}
}
