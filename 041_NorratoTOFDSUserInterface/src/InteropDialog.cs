/*
 * Lets the user pick a DLL, one of its exported functions, a source data file and a typed
 * parameter list, then checks all of them before hiding itself. Selecting a DLL fills the function
 * list from its export table, and changing the function or the parameter rows rebuilds a C-style
 * prototype label. When the user clicks Execute and the file, function and parameter checks pass,
 * the form hides rather than closes. The caller then reads the choices back through the properties
 * and Parameter, and IsCancelled tells a Cancel apart from a successful Execute.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
	public partial class InteropDialog : Form
	{
		/// <summary>
		/// Only OnCancelClick assigns this, and nothing resets it, so once true it stays true for
		/// the life of the form.
		/// </summary>
		private bool m_bCancel;


		/*
		 * Display --
		 */
		public InteropDialog()
		{
			// Errors from InitializeComponent are logged and not rethrown, so the constructor
			// always returns a form.
			try
			{
				InitializeComponent();
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}


		/*
		 * Get/Set properties --
		 */
		public bool IsCancelled { get { return m_bCancel; } }
		/// <summary>
		/// These read and write the controls' text directly, so they always reflect what is on
		/// screen at the time of the call.
		/// </summary>
		public string DLL { get { return textBoxDLLName.Text; } set { textBoxDLLName.Text = value; } }
		public string Function { get { return comboBoxFnNames.Text; } set { comboBoxFnNames.Text = value; } }
		public string SourceChromatogram { get { return textBoxSourceChromatogram.Text; } set { textBoxSourceChromatogram.Text = value; } }


		/*
		 * Locate DLL button has been clicked --
		 */
		private void OnOpenDLLClick(object sender, EventArgs e)
		{
			try
			{
				OpenFileDialog o = new OpenFileDialog();
				o.Filter = "DLLs|*.dll";
				o.Title = "Select a DLL";
				if (o.ShowDialog() == DialogResult.OK)
				{
					textBoxDLLName.Text = o.FileName;
				}
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}


		/*
		 * Locate chromatogram button has been clicked --
		 */
		private void OnOpenSourceClick(object sender, EventArgs e)
		{
			try
			{
				OpenFileDialog o = new OpenFileDialog();
				// The filter offers three choices: both formats together, .lsc alone, or .hdr
				// alone.
				o.Filter = "All Data File Formats|*.lsc;*.hdr|LSC Files (*.lsc)*|*.lsc|TOF Data Files|*.hdr";
				o.Title = "Select a Chromatogram file";
				if (o.ShowDialog() == DialogResult.OK)
				{
					textBoxSourceChromatogram.Text = o.FileName;

					// The name is lowercased first, so ".LSC" and ".lsc" take the same branch.
					if (o.FileName.ToLower().EndsWith(".lsc")) // If it's an LSC file, set mass to true and disable controls
					{
						radioButtonSampleIsMass.Checked = true;
						radioButtonSampleIsRaw.Enabled  = false;
						radioButtonSampleIsMass.Enabled = false;
						radioButtonSampleIsTime.Enabled = false;
					}
					else // Enable controls
					{
						radioButtonSampleIsRaw.Enabled  = true;
						radioButtonSampleIsMass.Enabled = true;
						radioButtonSampleIsTime.Enabled = true;
					}
				}
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}


		/*
		 * Execute button has been clicked --
		 */
		private void OnExecuteClick(object sender, EventArgs e)
		{
			bool bFailed = false;

			try
			{
				MessageBoxEx o = new MessageBoxEx();

				// The checks run in order and only the first failure is reported, so a missing DLL
				// hides any problem with the source file.
				if (File.Exists(textBoxDLLName.Text) == false) // Does DLL file exist?
				{
					o.Show(this, "", "DLL file does not exist.");
				}
				else if (File.Exists(textBoxSourceChromatogram.Text) == false) // Does chromatogram file exist?
				{
					o.Show(this, "", "Source file does not exist.");
				}
				else
				{
					// Does the DLL export the function in the combo box?
					if (new ArrayList(PortableExecutable.DLLExportNames(textBoxDLLName.Text)).Contains(comboBoxFnNames.Text) == false)
					{
						// Contains compares each export name with Equals, so the function name
						// must match exactly, including case.
						o.Show(this, "", "Function " + comboBoxFnNames.Text + "not found in DLL.");
					}
					else
					{
						// From here on, true means success: it survives only if every parameter
						// row passes, and only then does the form hide.
						bFailed = true;

						// Can the parameters be correctly read?
						for (int row = 0; row < dataGridViewParameters.RowCount - 1; row++) // RowCount is always one too many
						{
							string sType = "";
							if (dataGridViewParameters.Rows[row].Cells[0].Value != null)
							{
								sType = dataGridViewParameters.Rows[row].Cells[0].Value.ToString();
							}
							string sValue = "";
							if (dataGridViewParameters.Rows[row].Cells[1].Value != null)
							{
								sValue = dataGridViewParameters.Rows[row].Cells[1].Value.ToString();
							}

							try
							{
								string sVal;
								UInt64 val;

								// A row whose type cell is empty gives sType "", which falls to
								// the default case and is rejected as "Type not valid".
								switch (sType)
								{
									case "Boolean":
										sVal = sValue.ToLower();
										// The comparison is case-insensitive, so "TRUE", "1",
										// "False" and "0" are all accepted.
										if (sVal != "true" && sVal != "1" && sVal != "false" && sVal != "0")
										{
											throw (new Exception("Value is not a boolean"));
										}
										break;
									case "Byte":
										// A negative value such as "-1" makes Convert.ToUInt64
										// throw, and that error's message is shown for the row.
										val = Convert.ToUInt64(sValue);
										if ((Int64)val > Byte.MaxValue)
										{
											throw (new Exception("Value exceeds maximum " + Byte.MaxValue.ToString()));
										}
										else if ((Int64)val < Byte.MinValue)
										{
											throw (new Exception("Value exceeds minimum " + Byte.MinValue.ToString()));
										}
										else if (val.ToString() != sValue)
										{
											throw (new Exception("Value not valid"));
										}
										break;
									case "Double":
										Convert.ToDouble(sValue);		// Exception thrown if invalid
										break;
									case "Int16":
										// The unchecked casts keep the signed value, so "-5"
										// becomes -5 again when cast back to Int64 and is
										// range-checked against -32768..32767.
										val = unchecked((UInt64)Convert.ToInt64(sValue));
										if ((Int64)val > Int16.MaxValue)
										{
											throw (new Exception("Value exceeds maximum " + Int16.MaxValue.ToString()));
										}
										else if ((Int64)val < Int16.MinValue)
										{
											throw (new Exception("Value exceeds minimum " + Int16.MinValue.ToString()));
										}
										else if (((Int64)val).ToString() != sValue)
										{
											throw(new Exception("Value not valid"));
										}
										break;
									case "Int32":
										val = unchecked((UInt64)Convert.ToInt64(sValue));
										if ((Int64)val > Int32.MaxValue)
										{
											throw (new Exception("Value exceeds maximum " + Int32.MaxValue.ToString()));
										}
										else if ((Int64)val < Int32.MinValue)
										{
											throw (new Exception("Value exceeds minimum " + Int32.MinValue.ToString()));
										}
										else if (((Int64)val).ToString() != sValue)
										{
											throw(new Exception("Value not valid"));
										}
										break;
									case "Int64":
										val = unchecked((UInt64)Convert.ToInt64(sValue));
										if (((Int64)val).ToString() != sValue)
										{
											throw (new Exception("Value not valid"));
										}
										break;
								    // Any text is accepted, including an empty cell.
								    case "String":
										break;
									default:
										throw (new Exception("Type not valid"));
								}
							}
							catch (Exception ex)
							{
								// Rows are reported counting from 1. The break stops at the first
								// bad row, so later rows are not checked.
								o.Show(this, "", "Error in parameter " + (row + 1).ToString() + ". " + ex.Message);
								bFailed = false;
								break;
							}
						}
					}
				}

				o.Dispose();
				// On any failure the message has already been shown and the form stays open so the
				// user can correct the input.
				if (bFailed == true)
				{
					// Hide, not close (exit) --
					this.Hide();
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
		}


		/*
		 * Cancel button has been clicked --
		 */
		private void OnCancelClick(object sender, EventArgs e)
		{
			try
			{
				// The flag is set before hiding, so it is already true when the caller's code
				// resumes.
				m_bCancel = true;

				// Hide, not close (exit) --
				this.Hide();
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}


		/*
		 * Fetch the exported functions within the selected DLLs --
		 */
		private void OnDLLNameChanged(object sender, EventArgs e)
		{
			try
			{
				bool bClear = true;

				if (File.Exists(textBoxDLLName.Text) == true)
				{
					ArrayList names = new ArrayList(PortableExecutable.DLLExportNames(textBoxDLLName.Text));

					// A missing file and an export table with no names both lead to the branch
					// below, which empties and disables the list.
					if (names.Count > 0)
					{
						comboBoxFnNames.Items.Clear();
						comboBoxFnNames.Enabled = true;
						foreach (string str in names)
						{
							if (str != "LVDLLStatus")	// The daisy chain entry point
							{
								comboBoxFnNames.Items.Add(str);
							}
						}
						// The first listed name becomes the selection, so a function is always
						// chosen after a DLL with exports is loaded.
						comboBoxFnNames.Text = comboBoxFnNames.Items[0].ToString();
						bClear = false;
					}
				}

				if (bClear == true)
				{
					comboBoxFnNames.Items.Clear();
					comboBoxFnNames.Text = "";
					comboBoxFnNames.Enabled = false;
				}
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}


		
		/// <summary>
		/// This handler and the two row handlers below all call UpdatePrototype, so the label
		/// follows both the chosen function and whether there are any parameter rows.
		/// </summary>
		private void OnFnNamesTextChanged(object sender, EventArgs e)
		{
			try
			{
				// Update function prototype
				UpdatePrototype();
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}



		private void OnParametersRowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			try
			{
				// Update function prototype
				UpdatePrototype();
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}



		private void OnParametersRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			try
			{
				// Update function prototype
				UpdatePrototype();
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}



		/*
		 * Public method to retrieve parameter information --
		 */
		public bool Parameter(int iId, out string sType, out string sValue)
		{
			// Returns false with both outputs set to "" for an index outside the filled rows.
			// Indexes start at 0.
			bool bFound = false;
			sType = sValue = "";
			try
			{
				if (iId >= 0 && iId < dataGridViewParameters.RowCount - 1) // Count includes blank last row
				{
					// An empty type cell throws here; the catch logs it and the method returns
					// false.
					sType = dataGridViewParameters.Rows[iId].Cells[0].Value.ToString();
					if (dataGridViewParameters.Rows[iId].Cells[1].Value != null)
					{
						sValue = dataGridViewParameters.Rows[iId].Cells[1].Value.ToString();
					}
					bFound = true;
				}
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
			return (bFound);
		}


		/// <summary>
		/// Replaces all rows. Each element must be a KeyValuePair of two strings; any other element
		/// throws from the foreach, and this method does not catch it.
		/// </summary>
		public void SetParams(ArrayList paramDefs)
		{
			dataGridViewParameters.Rows.Clear();
			foreach (KeyValuePair<string, string> kvp in paramDefs)
			{
				dataGridViewParameters.Rows.Add(new object[] {kvp.Key as string, kvp.Value as string});
			}
		}


		/*
		 * Create the call heading for the DLL function --
		 */
		private void UpdatePrototype()
		{
			try
			{
				if (comboBoxFnNames.Text == "")
				{
					labelPrototype.Text = "";
				}
				else
				{
					// For example, function "Foo" with one parameter row gives "void Foo(int32_t
					// sSrcRef, int32_t sDstRef, LVParam *pParams, LVError *pError);", and with no
					// rows the pParams argument is left out.
					labelPrototype.Text = "void " + comboBoxFnNames.Text + "(int32_t sSrcRef, int32_t sDstRef, ";
					if (dataGridViewParameters.Rows.Count > 1) // Count includes blank last row
					{
						labelPrototype.Text += "LVParam *pParams, ";
					}
					labelPrototype.Text += "LVError *pError);";
				}
			}
			catch(Exception ex)
			{
				Tracer.Exception(ex);
			}
		}

	}
}
