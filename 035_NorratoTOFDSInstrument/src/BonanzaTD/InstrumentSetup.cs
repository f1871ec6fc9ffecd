/*
 * Collects instrument setup in a tabbed Windows Forms user control: carrier gas and pressure
 * units, GC interface logic and serial ports, mass flow controller (MFC) mapping and maximum
 * flows, and a grid of default temperature and pressure limits. SetFormForMode builds the dynamic
 * parts. It creates a local configuration, reads option and schematic XML into a device-to-MFC
 * map, builds one row of controls per MFC position, and adds one port combo per controlled device.
 * Edits stay in controls and in-memory dictionaries until OnOKClick writes them to the shared
 * Options object, sends commands to the instrument through the method engine when it is open, and
 * hides the control. The ShutDown field gathers a flag when critical values change, and
 * GetVariableValue lets formulas read current values while the other formula-provider members
 * throw.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;


namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Bonanza configuration form
    /// The intention of this form is to amalgamate all forms used in setting up the
    /// instrument.
    /// </summary>
    public partial class InstrumentSetup : UserControl, IFormulaValueProvider
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InstrumentSetup()
        {
            // Creates the static tabs, carrier and GC controls and the limits grid, and hooks
            // Load, Resize, the OK click and the grid's change and validation events; the
            // per-device port combos and MFC rows are built later by SetFormForMode.
            InitializeComponent();
        }

        /// <summary>
        /// Function returns true if the configuration has been changed
        /// </summary>
        public bool Changed = false;
        /// <summary>
        /// Non-zero if the changed configuration requires the system to be shut down
        /// </summary>
        public int ShutDown = 0;
        /// <summary>
        /// indicates if the instrument setup form was activated as result of the power-up (boot) procedure .
        /// </summary>
        public bool SysBoot = false;
        /// <summary>
        /// Every option frame number is given explicitly, so the order of the members carries no
        /// meaning; Sequence is 0 even though it is listed after TagReporting, and a new member
        /// needs a value that does not collide with 0 to 13.
        /// </summary>
        public enum OptionFrame
        {
            Paths = 1,
            Carrier = 2,
            TrapHeat = 3,
            PrintMethod = 4,
            Ports = 5,
            UserDetails = 6,
            GCLogic = 7,
            Configuration = 8,
            TagReporting = 9,
            Sequence = 0,
            FlowControl = 10,
            Reporting = 11,
            ReportPath = 12,
            DiagnosticLogs = 13
        };
        /// <summary>
        /// Message identifiers passed to Localization for prompts, captions and grid texts. The
        /// first eight carry explicit values 0 to 7 and the rest count on from there, so
        /// ErrorNumericOutOfRange is 8 and DefaultHigher_Text is 33; inserting a member in the
        /// implicit run shifts every value after it.
        /// </summary>
        private enum MsgIds
        {
            MsgChangingSysConfiguration = 0,
            MsgSetTheOptions = 1,
            MsgCancelledChanges = 2,
            PortDescription = 3,
            ShutdownNow = 4,
            ConfigChanged = 5,
            SimPort = 6,
            ErrorNotNumeric = 7,
            ErrorNumericOutOfRange,
            ErrorAlphanumericOutOfRange,
            ChangePortSuccess,
            ChangePortError,
            ChangePortFailed,
            lblMFCDesignation_Text,
            lblMFCRange_Text,
            lblMFCLocation_Text,
            TabDefaultLimits_Text,
            AuxTemp_Text,
            FlowPathTemp_Text,
            LoadUnloadTemp_Text,
            MinCarrierPressure_Text,
            OvenTemp_Text,
            TrapLowTemp_Text,
            TrapHighTemp_Text,
            LowerLimit_Text,
            UpperLimit_Text,
            Default_Text,
            Item_Text,
            AbsLow_Text,
            AbsHigh_Text,
            LowerLimitHigher_Text,
            UpperLimitLower_Text,
            DefaultLower_Text,
            DefaultHigher_Text,
        };
        /// <summary>
        /// System mode values are distinct powers of two from 1 to 256, so several can be combined
        /// in one integer and tested with a bitwise AND.
        /// </summary>
        private static int sysmodeManual = 1;
        private static int sysmodeOLA = 2;
        private static int sysmodeUltra = 4;
        private static int sysmodeRecoll = 8;
        private static int sysmodeFCM = 16;
        private static int sysmodeUltraForOLA = 32;
        private static int sysmodeOLAandUltra = 64;
        private static int sysmodeSameUltraRecoll = 128;
        private static int sysmodeOLAseries2 = 256;
        /// <summary>
        /// Area values 1, 2 and 4 are bits of the ShutDown code; UpdateShutdownCode adds and
        /// removes AdditionArea (4), while OnOptionValueChanged sets ShutDown to 1 directly.
        /// </summary>
        private static int SamplingArea = 1;
        private static int RecollArea = 2;
        private static int AdditionArea = 4;
        /// <summary>
        /// Gas names packed into three-character slots and indexed by the gas type a digital MFC
        /// reports. GetMFCmap takes Substring(type * 3, 3) and trims it, so type 1 gives "Air",
        /// type 4 gives "He" and type 0 gives an empty name. The string holds nine slots, so a type
        /// of 9 or more makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private static string MFCGases = "   AirAr CO2He H2 CH4N2 O2 ";

        /// <summary>
        /// Section name and keys under which LoadDefaultSettings reads and SaveDefaultSettings
        /// writes each limit. Each quantity has a lower-limit, an upper-limit and a default key,
        /// and both sides must use the same constant, or a saved value will not be found again.
        /// </summary>
        private static string SETTINGS = "Settings";
        private static string AUXTEMP_LOWERLIMIT = "AuxTemp_LowerLimit";
        private static string AUXTEMP_UPPERLIMIT = "AuxTemp_UpperLimit";
        private static string AUXTEMP_DEFAULT = "AuxTemp_Default";
        private static string FLOWPATHTEMP_LOWERLIMIT = "FlowPathTemp_LowerLimit";
        private static string FLOWPATHTEMP_UPPERLIMIT = "FlowPathTemp_UpperLimit";
        private static string FLOWPATHTEMP_DEFAULT = "FlowPathTemp_Default";
        private static string LOADUNLOADTEMP_LOWERLIMIT = "LoadUnloadTemp_LowerLimit";
        private static string LOADUNLOADTEMP_UPPERLIMIT = "LoadUnloadTemp_UpperLimit";
        private static string LOADUNLOADTEMP_DEFAULT = "LoadUnloadTemp_Default";
        private static string MINCARRIERPRESSURE_LOWERLIMIT = "MinCarrierPressure_LowerLimit";
        private static string MINCARRIERPRESSURE_UPPERLIMIT = "MinCarrierPressure_UpperLimit";
        private static string MINCARRIERPRESSURE_DEFAULT = "MinCarrierPressure_Default";
        private static string OVENTEMP_LOWERLIMIT = "OvenTemp_LowerLimit";
        private static string OVENTEMP_UPPERLIMIT = "OvenTemp_UpperLimit";
        private static string OVENTEMP_DEFAULT = "OvenTemp_Default";
        private static string TRAPLOWTEMP_LOWERLIMIT = "TrapLowTemp_LowerLimit";
        private static string TRAPLOWTEMP_UPPERLIMIT = "TrapLowTemp_UpperLimit";
        private static string TRAPLOWTEMP_DEFAULT = "TrapLowTemp_Default";
        private static string TRAPHIGHTEMP_LOWERLIMIT = "TrapHighTemp_LowerLimit";
        private static string TRAPHIGHTEMP_UPPERLIMIT = "TrapHighTemp_UpperLimit";
        private static string TRAPHIGHTEMP_DEFAULT = "TrapHighTemp_Default";
        /// <summary>
        /// Column control names and header texts for the limits grid. LOWERLIMIT, UPPERLIMIT and
        /// DEFAULT are also the Name values of the up-down column controls, which
        /// On_grdDefaultLimitsValueChanged compares to decide which ordering rule applies.
        /// </summary>
        private static string ITEM = "Item";
        private static string ABSLOW = "AbsLow";
        private static string LOWERLIMIT = "LowerLimit";
        private static string UPPERLIMIT = "UpperLimit";
        private static string ABSHIGH = "AbsHigh";
        private static string DEFAULT = "Default";
        /// <summary>
        /// Names given to the limits tab page and its grid in InitializeComponent.
        /// </summary>
        private static string TABDEFAULTLIMITS = "TabDefaultLimits";
        private static string GRIDDEFAULTLIMITS = "GridDefaultLimits";
        /// <summary>
        /// Stores the object of the previous field which had focus 
        /// </summary>
        private string PrevDumTube;
        private string PrevTemp;
        private string PrevTime;
        private Control PrevControl;
        /// <summary>
        /// RestoreValue is copied into PrevResValue when the OK button gains focus, in
        /// bttnOK_GotFocus.
        /// </summary>
        private object RestoreValue;
        private object PrevResValue;
        // Indicates the settings has been changed
        private bool UnityOvenSetChanged;
        private bool UltraOvenSetChanged;
        private bool RecollOvenSetChanged;
        private bool UltraAuxSetChanged;
        // True if Ext valve form was displayed
        private bool extValveClicked;
        private bool ASISClicked;
        private bool MFCconfigAccessed;
        private Control m_objCurrentFocus;
        /// <summary>
        /// Maps each critical parameter name to its recorded value. OnOptionValueChanged restores
        /// that value when the user declines the prompt, and compares against it to decide whether
        /// ShutDown can return to 0.
        /// </summary>
        private Dictionary<string, string> m_colCriticalParameters;
        /// <summary>
        /// Dictionary of controlled devices and which MFCs are attached to them
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> m_colMFCDevs;
        /// <summary>
        /// Temporrarily store a value
        /// </summary>
        private string m_sSaveValue;
        /// <summary>
        /// Command channel to the instrument. IsOpen decides whether commands such as CB, FG, RR,
        /// HR and IO are sent; when it is closed, the MFC code works from configuration data alone
        /// and the OK handler only updates stored settings.
        /// </summary>
        private MethodEngineWrapper m_methodEngine;
        /// <summary>
        /// Configuration built in SetFormForMode; GetVariableValue reads its public properties and
        /// fields by reflection.
        /// </summary>
        private BonanzaConfiguration m_currentConfig;
        /// <summary>
        /// List of names of devices controlled by PC software
        /// </summary>
        private List<string> m_colControlledDevices;
        /// <summary>
        /// Dictionary mapping from field name to current value during configuration of unsaved file name
        /// </summary>
        private Dictionary<string, object> m_mapFields;
        /// <summary>
        /// Dictionary mapping from device name to selected communications port
        /// </summary>
        private Dictionary<string, string> m_mapDevicePorts;
        /// <summary>
        /// Cache of maximum flow per controlled device and MFC position. GetMFCmap and
        /// OnMFCMaxFlowChanged fill it lazily from Options, and the up-down controls update it as
        /// they change.
        /// </summary>
        private Dictionary<string, Dictionary<int, float>> m_mapMFCMaxFlow;
        private Options.PressureUnits PressUnits;
        /// <summary>
        /// Message from the last limits-grid change, or null when that change broke no rule; every
        /// change resets it, and OnCellValidating shows it.
        /// </summary>
        private string m_sGridError;
        /// <summary>
        /// Shared settings store used throughout: configuration options, device ports, MFC mappings
        /// and flows, carrier gas, pressure units, and the settings section behind the limits grid.
        /// </summary>
        private Options m_options;

        /// <summary>
        /// Interface implementation to allow use as formula evaluation context
        /// </summary>
        /// <param name="sVarName"></param>
        /// <returns></returns>
        public virtual string GetVariableValue(string sVarName)
        {
            // Resolves a name through a fixed chain and returns the first non-empty answer. The
            // order is the parameter display, the Options configuration options, a public property
            // of Options, a public property of BonanzaConfiguration, a public field of
            // BonanzaConfiguration, and finally the global preference of the same name.
            string sValue = null;
            object objVal = null;
            MethodInfo objGetProc;

            objGetProc = null;

            // The parameter display is asked first, so one of its fields overrides any option,
            // property or preference with the same name.
            sValue = m_objParamDisplay.GetVariableValue(sVarName);

            if (string.IsNullOrEmpty(sValue))
            {
                sValue = m_options.GetConfigOption(sVarName, string.Empty);
            }

            if (string.IsNullOrEmpty(sValue))
            {
                PropertyInfo prop;
                bool bFound = false;

                // Reflect on Options all selected property names

                objVal = null;
                // GetProperty matches the name case-sensitively, so sVarName must spell the
                // property exactly as declared.
                prop = typeof(Options).GetProperty(sVarName);
                if (null != prop)
                {
                    objGetProc = prop.GetGetMethod();
                    if (null != objGetProc)
                    {
                        // Once an Options property with a getter is found, bFound stops the search
                        // even if the getter returns null; a null result then falls through to the
                        // preference lookup.
                        objVal = objGetProc.Invoke(m_options, null);
                        bFound = true;
                    }
                }

                // Reflect on BonanzaConfiguration all selected property names

                if (!bFound)
                {
                    // BonanzaConfiguration is searched only when Options has no readable property
                    // of that name.
                    prop = typeof(BonanzaConfiguration).GetProperty(sVarName);
                    if (null != prop)
                    {
                        objGetProc = prop.GetGetMethod();
                        if (null != objGetProc)
                        {
                            objVal = objGetProc.Invoke(m_currentConfig, null);
                            bFound = true;
                        }
                    }
                }

                if (!bFound)
                {
                    FieldInfo field;

                    // Reflect on BonanzaConfiguration all selected instance fields

                    field = typeof(BonanzaConfiguration).GetField(sVarName);
                    // When no public field matches either, objVal stays null and the preference
                    // lookup answers.
                    if (null != field)
                    {
                        objVal = field.GetValue(m_currentConfig);
                    }
                }

                // List values are joined with '|', so a list of "A", "B", "C" gives "A|B|C". An
                // empty list leaves sValue at the earlier null or empty result and does not
                // consult Preferences.
                if (typeof(List<string>).IsInstanceOfType(objVal))
                {
                    List<string> colList = (List<string>)objVal;

                    if (colList.Count > 0)
                    {
                        sValue = colList[0];
                        for (int i = 1; i < colList.Count; i++)
                        {
                            sValue += "|" + colList[i];
                        }
                    }
                }
                else if (objVal != null)
                {
                    // Any other non-null value is rendered with ToString, so a double is formatted
                    // with the current culture.
                    sValue = objVal.ToString();
                }
                else
                {
                    // Reached only when no member matched, or the matched member returned null.
                    sValue = Preferences.GlobalSetting(sVarName);
                }
            }

            return sValue;
        }

        /// <summary>
        /// This member and every member below it, through EndSequence, throws
        /// NotImplementedException. Formulas evaluated against this control can therefore only read
        /// values through GetVariableValue.
        /// </summary>
        public virtual string GetSampleId()
        {
            throw new System.NotImplementedException("GetSampleId not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        /// <summary>
        /// The U1 attribute marshals the bool return as a single byte; the body throws before any
        /// value is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOptionInstalled(string sOption)
        {
            throw new System.NotImplementedException("IsOptionInstalled not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField)
        {
            throw new System.NotImplementedException("GetINIFileValue not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields)
        {
            throw new System.NotImplementedException("QueryUser not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual string FindVial(string sContainer, string sIndex)
        {
            throw new System.NotImplementedException("FindVial not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void ApplyState(string sState)
        {
            throw new System.NotImplementedException("ApplyState not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void JumpToState(string sState)
        {
            throw new System.NotImplementedException("JumpToState not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void AuditMessage(string sState)
        {
            throw new System.NotImplementedException("AuditMessage not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void TagCommands(string sState)
        {
            throw new System.NotImplementedException("TagCommands not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Assigning a variable from a formula is not supported here and raises
        /// NotImplementedException.
        /// </summary>
        public virtual void SetVariable(string sVarName, string sVarValue)
        {
            throw new System.NotImplementedException("SetVariable not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }
        public virtual void RestartSample()
        {
            throw new System.NotImplementedException("RestartSample not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void NextSample(string sError)
        {
            throw new System.NotImplementedException("NextSample not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void NextState()
        {
            throw new System.NotImplementedException("NextState not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void PauseSample(string sError)
        {
            throw new System.NotImplementedException("PauseSample not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void Warning(string sError)
        {
            throw new System.NotImplementedException("Warning not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }

        public virtual void EndSequence(string sError)
        {
            throw new System.NotImplementedException("EndSequence not implemented in InstrumentSetup IForumlaValueProvider stub.");
        }
        /// <summary>
        /// Release the components container
        /// </summary>
        private void DisposeComponents()
        {
            // components owns the ToolTip created in InitializeComponent, so disposing the
            // container releases it as well.
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Indicate that the value should be restored on validation failure
        /// </summary>
        private void bttnOK_GotFocus()
        {
            // Captures the value that a failed validation would restore, at the moment focus moves
            // to the OK button.
            PrevResValue = RestoreValue;
        }

        /// <summary>
        /// Select the file for the report
        /// </summary>
        private void bttnCreateReportFile_Click()
        {
            // Shows a save dialog for .csv files, owned by the host form, and reads the chosen
            // name into a local when the user confirms a non-empty name.
            SaveFileDialog objSaveFileDialog = null;
            string objDummyString = null;

            objSaveFileDialog = new SaveFileDialog();
            objSaveFileDialog.FileName = string.Empty;
            objSaveFileDialog.Filter = "(*.csv)|*.csv";
            if (DialogResult.OK == objSaveFileDialog.ShowDialog(FindForm()))
            {
                if (objSaveFileDialog.FileName.Length > 0)
                {
                    objDummyString = objSaveFileDialog.FileName;
                }
            }
        }
        /// <summary>
        /// Enables or disables one MFC row as its location checkbox toggles. The row is found by
        /// the number at the end of the checkbox name: chkMFCatLocation3 pairs with cmbMFCmap3,
        /// nudMaxFlow3 and cmbDigMFCGases3, which GetMFCmap created together with the same suffix.
        /// A row whose only location is "Permanent" cannot be unchecked, and the box is forced back
        /// to checked.
        /// </summary>
        private void chkMFCatLocation_Click(object sender, System.EventArgs e)
        {
            CheckBox chkMFCDevice = null;
            ComboBox cmbMFCmap = null;
            int index;
            ComboBox cmbMFCGases = null;
            NumericUpDown nudMFCMax = null;

            // Other senders, and checkboxes whose names do not start with the location prefix, are
            // ignored.
            if (sender is CheckBox && ((CheckBox)sender).Name.StartsWith("chkMFCatLocation"))
            {
                chkMFCDevice = (CheckBox)sender;
                index = System.Convert.ToInt32(chkMFCDevice.Name.Substring("chkMFCatLocation".Length));
                cmbMFCmap = (ComboBox)chkMFCDevice.Parent.Controls["cmbMFCmap" + index];
                nudMFCMax = (NumericUpDown)chkMFCDevice.Parent.Controls["nudMaxFlow" + index];
                cmbMFCGases = (ComboBox)chkMFCDevice.Parent.Controls["cmbDigMFCGases" + index];
                // More than one item, or a first item other than "Permanent", means the row has
                // selectable locations; GetMFCmap gives a permanent row exactly one item,
                // "Permanent".
                if (cmbMFCmap.Items.Count > 1 || cmbMFCmap.Items[0].ToString() != "Permanent")
                {
                    if (chkMFCDevice.Checked)
                    {
                        nudMFCMax.Enabled = true;
                        cmbMFCmap.Enabled = true;
                        cmbMFCGases.Enabled = true;
                    }
                    else
                    {
                        nudMFCMax.Enabled = false;
                        cmbMFCmap.Enabled = false;
                        cmbMFCGases.Enabled = false;
                    }
                }
                else
                {
                    chkMFCDevice.Checked = true;
                }
            }
        }
        /// <summary>
        /// Keeps the AdditionArea bit (4) of ShutDown in step with whether the configuration
        /// differs from the saved one. Returns false only when ShutDown was 0, the configuration
        /// differs, and the user declines the warning prompt; in every other case it returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdateShutdownCode([MarshalAs(UnmanagedType.U1)] bool bNotSameAsSaved)
        {
            bool bShutdownCode = true;

            int shutdownCodeAdjusted;
            if (bNotSameAsSaved)
            {
                // The prompt appears only for the first pending change; once any bit is set,
                // further changes add to ShutDown without asking.
                if (ShutDown == 0)
                {
                    if (!MsgChangingSysConfiguration())
                    {
                        bShutdownCode = false;
                    }
                    else
                    {
                        MsgSetTheOptions();
                    }
                }

                // The bit is added once: ShutDown 0 becomes 4, 3 becomes 7, and 4 stays 4.
                if ((ShutDown & AdditionArea) == 0)
                {
                    ShutDown += AdditionArea;
                }
            }
            else
            {
                // Reverting subtracts 4 with a floor of zero, so 5 becomes 1 and 2 becomes 0.
                if ((ShutDown - AdditionArea) < 0)
                {
                    shutdownCodeAdjusted = 0;
                }
                else
                {
                    shutdownCodeAdjusted = ShutDown - AdditionArea;
                }

                ShutDown = shutdownCodeAdjusted;
                // A return to zero means no shutdown is pending, so the user is told that the
                // changes were cancelled.
                if (ShutDown == 0)
                {
                    MsgCancelledChanges();
                }
            }

            return bShutdownCode;
        }
        /// <summary>
        /// Records a user edit of this oven setting; the Visible check keeps changes made while the
        /// control is hidden from counting.
        /// </summary>
        private void chkOvenOnwithOLA_Click()
        {
            if (Visible)
            {
                UnityOvenSetChanged = true;
            }
        }
        private void chkRecollectionOvenOn_Click()
        {
            if (Visible)
            {
                RecollOvenSetChanged = true;
            }
        }

        /// <summary>
        /// Redraws the parameter display once the control loads. Like the other handlers here, it
        /// logs exceptions through Tracer and does not rethrow, so a failure leaves the control
        /// open without the refresh.
        /// </summary>
        private void OnFormLoad(object sender, System.EventArgs e)
        {
            Exception exception = null;

            Tracer.FunctionPrologue();
            try
            {
                if (m_objParamDisplay != null)
                    m_objParamDisplay.Refresh(true);
            }
            catch (Exception ex)
            {
                exception = ex;
                Tracer.Exception(exception);
            }
            Tracer.FunctionEpilogue();
        }
        private void OnFormResize(object sender, System.EventArgs e)
        {
            Exception exception = null;

            Tracer.FunctionPrologue();
            try
            {
                // Refreshing is skipped while the host form is minimized, and after Form_Unload
                // has cleared the display.
                if (FindForm().WindowState != FormWindowState.Minimized && m_objParamDisplay != null)
                {
                    m_objParamDisplay.Refresh(true);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                Tracer.Exception(exception);
            }
            Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Disposes the parameter display and clears the field, so the null checks in the Load and
        /// Resize handlers skip it from then on.
        /// </summary>
        private void Form_Unload(int Cancel)
        {
            if (m_objParamDisplay != null) { m_objParamDisplay.Dispose(); }
            m_objParamDisplay = null;
        }
        /// <summary>
        /// Shows the host form modally with SysBoot true for the whole time it is open, so code
        /// that runs during the dialog can tell it was opened at power-up. SysBoot is reset after
        /// the dialog closes, and the method always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetComms()
        {
            tabOptions.TabIndex = 3;
            SysBoot = true;
            FindForm().ShowDialog();
            SysBoot = false;
            bool bResult = true;
            return bResult;
        }
        /// <summary>
        /// Rebuilds the Communications Ports group with one label and one port combo per controlled
        /// device, then preselects ports. Each combo starts with a localized simulation entry, and
        /// every string-typed value under the registry SERIALCOMM key is appended to all combos. A
        /// device's remembered port is selected when the system still lists it, and that port is
        /// then removed from the pool of unclaimed ports. The change handler is attached only at
        /// the end, so these programmatic selections do not reach OnComboPortClick.
        /// </summary>
        private void FindAvailablePorts(List<string> colDevices)
        {
            int dev;
            ComboBox objCombo = null;
            RegistryKey objRegRoot;
            string sPort;
            Label objLbl = null;
            List<string> colPorts = null;
            objRegRoot = null;

            // Find only ports available under SERIALCOMM

            colPorts = new List<string>();

            // Remove existing controls

            groupBoxCommsPort.Controls.Clear();

            // Add common elements for each controllen device {ComboBox, Label}

            int iTop;
            int iLeft;

            // Combos sit in one row 41 pixels down, with labels 16 pixels above them. Each column
            // moves right by the combo width plus 12, so with a width of 71 the first combo is at
            // x 9, the second at x 92 and the third at x 175.
            iTop = 41;
            iLeft = 6;
            for (dev = 0; dev < colDevices.Count; dev++)
            {
                objCombo = new ComboBox();
                objLbl = new Label();
                groupBoxCommsPort.Controls.Add(objCombo);
                groupBoxCommsPort.Controls.Add(objLbl);

                objCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                objCombo.FormattingEnabled = true;
                objCombo.Location = new Point(iLeft + 3, iTop);
                // Names carry a one-based suffix (comboBoxCommsPort1, comboBoxCommsPort2, ...)
                // equal to the device index plus one; the later loops find each combo again by
                // rebuilding this name.
                objCombo.Name = string.Format("comboBoxCommsPort{0:0}", dev + 1);
                objCombo.Size = new Size(71, 21);
                objCombo.TabIndex = 1;
                // The Tag holds the device name; OnComboPortClick and OnOKClick read it to know
                // which device a selection belongs to.
                objCombo.Tag = colDevices[dev];

                objLbl.AutoSize = true;
                objLbl.Location = new Point(iLeft, iTop - 16);
                objLbl.Name = string.Format("labelPort{0:0}", dev + 1);
                objLbl.Size = new Size(31, 13);
                objLbl.TabIndex = 0;
                objLbl.Text = Localization.LocalizeString(MsgIds.PortDescription, colDevices[dev]);
             
                objLbl.Visible = true;
                objCombo.Visible = true;

                // Start the port list with "Simulation" port

                objCombo.Items.Clear();
                // The first entry is built from the fixed text "Simulate" and a localized caption,
                // and index 0 is selected so that every combo starts on simulation.
                objCombo.Items.Add(new ListItemHolder("Simulate", Localization.LocalizeString(MsgIds.SimPort)));
                objCombo.SelectedIndex = 0;

                // Next common control elementson next column
                iLeft += (objCombo.Width + 12);
            }

            try
            {
                // Only ports that the system lists under HARDWARE\DEVICEMAP\SERIALCOMM are
                // offered; if the key is missing, the combos keep just the simulation entry.
                objRegRoot = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
                if (null != objRegRoot)
                {
                    // Get the names of all serial port values
                    string[] regKeyValNames = objRegRoot.GetValueNames();
                    // For each key in the section, get key value information, if type is string, uses this string only    
                    for (int i = 0; i < regKeyValNames.Length; i++)
                    {
                        // Values of any other registry type are skipped.
                        if (RegistryValueKind.String == objRegRoot.GetValueKind(regKeyValNames[i]))
                        {
                            // Port name string value
                            sPort = objRegRoot.GetValue(regKeyValNames[i]).ToString();
                            // Empty port names are dropped. colPorts is the pool of ports not yet
                            // claimed by a device, and each port is added to every combo so that
                            // any device can choose it.
                            if (!string.IsNullOrEmpty(sPort))
                            {
                                colPorts.Add(sPort);

                                // Add string string to each combo
                                foreach (Control item in groupBoxCommsPort.Controls)
                                {
                                    if (typeof(ComboBox).IsInstanceOfType(item))
                                    {
                                        ((ComboBox)item).Items.Add(new ListItemHolder(sPort, sPort));
                                    }
                                }                                
                            }
                        }
                    } // Next regKeyValNames
                    // The key is closed and set to null on the normal path, so the finally block
                    // closes it only when the loop left through an exception.
                    objRegRoot.Close();
                    objRegRoot = null;
                }
            }
            finally
            {
                if (objRegRoot != null)
                {     
                    objRegRoot.Close();
                }
            }

            // Set selected port in combo based on saved configured port

            for (dev = 0; dev < colDevices.Count; dev++)
            {
                int j;
                // The port map is filled from Options only the first time a device is seen, so a
                // selection made earlier through OnComboPortClick survives a rebuild of the
                // combos.
                if (!m_mapDevicePorts.ContainsKey(colDevices[dev]))
                {
                    m_mapDevicePorts.Add(colDevices[dev], m_options.GetDevicePort(colDevices[dev]));
                }
                sPort = m_mapDevicePorts[colDevices[dev]];
                // A remembered port is applied only if the system still lists it and no earlier
                // device has claimed it. Because a claimed port leaves colPorts, a second device
                // that remembers the same port stays on the simulation entry.
                if (!string.IsNullOrEmpty(sPort) && colPorts.Contains(sPort))
                {
                    objCombo = (ComboBox)groupBoxCommsPort.Controls[string.Format("comboBoxCommsPort{0:0}", dev + 1)];
                    for (j = 0; j < objCombo.Items.Count; j++)
                    {
                        if (((ListItemHolder)objCombo.Items[j]).Value.ToString() == sPort)
                        {
                            // Save selected item
                            objCombo.SelectedIndex = j;
                            break;
                        }
                    }
                    colPorts.Remove(sPort);
                }
            } // Next dev

            // Loop while there are available ports, and one of the controlled devices has not been assigned one

            for (dev = 0; dev < colDevices.Count; dev++)
            {
                objCombo = (ComboBox)groupBoxCommsPort.Controls[string.Format("comboBoxCommsPort{0:0}", dev + 1)];
                // Assign fist available port if none selected
                if (objCombo.SelectedIndex == -1 && colPorts.Count > 0)
                {
                    for (int j = 0; j < objCombo.Items.Count; j++)
                    {
                        if (((ListItemHolder)objCombo.Items[j]).Value.ToString() == colPorts[0])
                        {
                            // Save selected item
                            objCombo.SelectedIndex = j;
                            // Remove item from list
                            colPorts.Remove(colPorts[0]);
                            break;
                        }
                    }
                }
            } // Next dev

            // Find all comboBoxPortX which were added
            for (dev = 0; dev < colDevices.Count; dev++)
            {
                objCombo = (ComboBox)groupBoxCommsPort.Controls[string.Format("comboBoxCommsPort{0:0}", dev + 1)];
                // Each call creates new combos after clearing the group, so the handler is
                // attached to fresh controls rather than added again to old ones.
                objCombo.SelectedIndexChanged += new EventHandler(OnComboPortClick);
            }
            
        }
        /// <summary>
        /// Fills the carrier gas list from Options and selects the current carrier gas. Items are
        /// appended without clearing, so the combo is expected to start empty.
        /// </summary>
        private void InitCarrierCombo()
        {
            int index;
            string sSelGas;


            sSelGas = null;
            foreach (string sGas in m_options.CarrierGases)
            {
                comboBoxCarrierGas.Items.Add(sGas);
            }

            // Select carrier gas as per current inifile
            sSelGas = m_options.CarrierGas;
            for (index = 0; index < comboBoxCarrierGas.Items.Count; index++)
            {
                if (sSelGas == comboBoxCarrierGas.Items[index].ToString())
                {
                    break;
                }
            }

            // A current gas missing from the list is appended and selected. With three listed
            // gases and an unlisted current gas, the loop ends at index 3, the gas is added at
            // index 3, and that index is selected.
            if (index == comboBoxCarrierGas.Items.Count && !string.IsNullOrEmpty(sSelGas))
            {
                comboBoxCarrierGas.Items.Add(sSelGas);
            }
            else
            {
                // An empty current gas selects the first entry, index 0.
                if (string.IsNullOrEmpty(sSelGas)) { index = 0; }
            }

            // Select Gas as per config file
            comboBoxCarrierGas.SelectedIndex = index;
        }
        /// <summary>
        /// Reads each limit from the settings section, falling back to the built-in text when a key
        /// is absent, and adds one grid row per quantity. Each row array follows the grid's column
        /// order: item text, absolute low, lower limit, upper limit, absolute high, default. The
        /// absolute bounds are fixed integers, while the three editable values are doubles.
        /// SaveDefaultSettings and On_grdDefaultLimitsValueChanged unbox those cells as double, so
        /// they must stay double.
        /// </summary>
        private void LoadDefaultSettings()
        {
            double dAuxTempLower;
            double dAuxTempUpper;
            double dAuxTempDefault;
            double dFlowPathTempLower;
            double dFlowPathTempUpper;
            double dFlowPathTempDefault;
            double dLoadUnloadTempLower;
            double dLoadUnloadTempUpper;
            double dLoadUnloadTempDefault;
            double dMinCarrierPressureLower;
            double dMinCarrierPressureUpper;
            double dMinCarrierPressureDefault;
            double dOvenTempLower;
            double dOvenTempUpper;
            double dOvenTempDefault;
            double dTrapLowTempLower;
            double dTrapLowTempUpper;
            double dTrapLowTempDefault;
            double dTrapHighTempLower;
            double dTrapHighTempUpper;
            double dTrapHighTempDefault;

            //Settings in settings.ini
            dAuxTempLower = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, AUXTEMP_LOWERLIMIT, "50.0"), CultureInfo.InvariantCulture);
            dAuxTempUpper = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, AUXTEMP_UPPERLIMIT, "350.0"), CultureInfo.InvariantCulture);
            dAuxTempDefault = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, AUXTEMP_DEFAULT, "100.0"), CultureInfo.InvariantCulture);
            dFlowPathTempLower = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, FLOWPATHTEMP_LOWERLIMIT, "50.0"), CultureInfo.InvariantCulture);
            dFlowPathTempUpper = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, FLOWPATHTEMP_UPPERLIMIT, "200.0"), CultureInfo.InvariantCulture);
            dFlowPathTempDefault = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, FLOWPATHTEMP_DEFAULT, "120.0"), CultureInfo.InvariantCulture);
            dLoadUnloadTempLower = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, LOADUNLOADTEMP_LOWERLIMIT, "50.0"), CultureInfo.InvariantCulture);
            dLoadUnloadTempUpper = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, LOADUNLOADTEMP_UPPERLIMIT, "150.0"), CultureInfo.InvariantCulture);
            dLoadUnloadTempDefault = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, LOADUNLOADTEMP_DEFAULT, "50.0"), CultureInfo.InvariantCulture);
            dMinCarrierPressureLower = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, MINCARRIERPRESSURE_LOWERLIMIT, "0.0"), CultureInfo.InvariantCulture);
            dMinCarrierPressureUpper = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, MINCARRIERPRESSURE_UPPERLIMIT, "65.0"), CultureInfo.InvariantCulture);
            dMinCarrierPressureDefault = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, MINCARRIERPRESSURE_DEFAULT, "5.0"), CultureInfo.InvariantCulture);
            dOvenTempLower = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, OVENTEMP_LOWERLIMIT, "35.0"), CultureInfo.InvariantCulture);
            dOvenTempUpper = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, OVENTEMP_UPPERLIMIT, "375.0"), CultureInfo.InvariantCulture);
            dOvenTempDefault = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, OVENTEMP_DEFAULT, "250.0"), CultureInfo.InvariantCulture);
            dTrapLowTempLower = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, TRAPLOWTEMP_LOWERLIMIT, "0.0"), CultureInfo.InvariantCulture);
            dTrapLowTempUpper = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, TRAPLOWTEMP_UPPERLIMIT, "50.0"), CultureInfo.InvariantCulture);
            dTrapLowTempDefault = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, TRAPLOWTEMP_DEFAULT, "0.0"), CultureInfo.InvariantCulture);
            dTrapHighTempLower = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, TRAPHIGHTEMP_LOWERLIMIT, "35.0"), CultureInfo.InvariantCulture);
            dTrapHighTempUpper = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, TRAPHIGHTEMP_UPPERLIMIT, "400.0"), CultureInfo.InvariantCulture);
            dTrapHighTempDefault = Convert.ToDouble(m_options.MyGetSetting(SETTINGS, TRAPHIGHTEMP_DEFAULT, "300.0"), CultureInfo.InvariantCulture);

            // The localized item text is both the row key and the first cell; SaveDefaultSettings
            // finds the rows again by the same localized text.
            grdDefaultLimits.AddRow(Localization.LocalizeString(MsgIds.AuxTemp_Text),
                                    new object[] { Localization.LocalizeString(MsgIds.AuxTemp_Text),
                                             35,
                                             dAuxTempLower,
                                             dAuxTempUpper,
                                             400,
                                             dAuxTempDefault});
            // The absolute low and high of each row are fixed here and not read from settings, so
            // changing them requires changing these arrays.
            grdDefaultLimits.AddRow(Localization.LocalizeString(MsgIds.FlowPathTemp_Text),
                                    new object[] { Localization.LocalizeString(MsgIds.FlowPathTemp_Text),
                                             35,
                                             dFlowPathTempLower,
                                             dFlowPathTempUpper,
                                             215,
                                             dFlowPathTempDefault});
            grdDefaultLimits.AddRow(Localization.LocalizeString(MsgIds.LoadUnloadTemp_Text),
                                    new object[] { Localization.LocalizeString(MsgIds.LoadUnloadTemp_Text),
                                             20,
                                             dLoadUnloadTempLower,
                                             dLoadUnloadTempUpper,
                                             150,
                                             dLoadUnloadTempDefault});
            grdDefaultLimits.AddRow(Localization.LocalizeString(MsgIds.MinCarrierPressure_Text),
                                    new object[] { Localization.LocalizeString(MsgIds.MinCarrierPressure_Text),
                                             0,
                                             dMinCarrierPressureLower,
                                             dMinCarrierPressureUpper,
                                             150,
                                             dMinCarrierPressureDefault});
            grdDefaultLimits.AddRow(Localization.LocalizeString(MsgIds.OvenTemp_Text),
                                    new object[] { Localization.LocalizeString(MsgIds.OvenTemp_Text),
                                             35,
                                             dOvenTempLower,
                                             dOvenTempUpper,
                                             450,
                                             dOvenTempDefault});
            grdDefaultLimits.AddRow(Localization.LocalizeString(MsgIds.TrapLowTemp_Text),
                                    new object[] { Localization.LocalizeString(MsgIds.TrapLowTemp_Text),
                                             -50,
                                             dTrapLowTempLower,
                                             dTrapLowTempUpper,
                                             65,
                                             dTrapLowTempDefault});
            grdDefaultLimits.AddRow(Localization.LocalizeString(MsgIds.TrapHighTemp_Text),
                                    new object[] { Localization.LocalizeString(MsgIds.TrapHighTemp_Text),
                                             35,
                                             dTrapHighTempLower,
                                             dTrapHighTempUpper,
                                             415,
                                             dTrapHighTempDefault});
        }
        /// <summary>
        /// Shows the OK/Cancel warning about changing the system configuration and returns true
        /// when the user presses OK, false otherwise; callers treat true as consent to a change
        /// that needs a shutdown.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool MsgChangingSysConfiguration()
        {
            bool bCancelled;

            object[] incomingTokens = { };
            if (DialogResult.OK == Localization.LocalizeMsgBox(FindForm(), MsgIds.MsgChangingSysConfiguration, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, incomingTokens))
            {
                bCancelled = true;
            }
            else
            {
                bCancelled = false;
            }
            return bCancelled;
        }
        /// <summary>
        /// Tells the user how to set the options after a confirmed configuration change.
        /// </summary>
        private void MsgSetTheOptions()
        {
            object[] incomingTokens = { };
            Localization.LocalizeMsgBox(FindForm(), MsgIds.MsgSetTheOptions, MessageBoxButtons.OK, MessageBoxIcon.Information, incomingTokens);
        }
        private void MsgCancelledChanges()
        {
            object[] incomingTokens = { };
            Localization.LocalizeMsgBox(FindForm(), MsgIds.MsgCancelledChanges, MessageBoxButtons.OK, MessageBoxIcon.Information, incomingTokens);
        }
        /// <summary>
        /// Returns false as soon as any MFC available on any controlled device is still mapped to
        /// the unassigned value, the value Options returns for an empty device and position. With
        /// the method engine open, each device's CB status reply is parsed: Flow1=1 adds MFC1,
        /// Flow2=1 adds MFC2, and DigitalMFCs=N adds MFC1 through MFCN without duplicates. With the
        /// engine closed the reply stays empty, no MFCs are found, and the result is true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool AllMFCsAssigned()
        {
            int index, dev;
            string sError, sType;
            List<string> colMFCTypesAvilable;
            bool bAssigned = true;
            string sCurrentAssignment = null;
            bool bControlled = m_methodEngine.IsOpen;
            sCurrentAssignment = m_options.GetMFCMapping("", "");
            for (dev = 0; dev < m_options.ControlledDevices.Count; dev++)
            {
                sError = string.Empty;
                if (bControlled)
                {
                    sError = m_methodEngine.DirectExecute(m_options.ControlledDevices[dev], "CB", false);
                }

                colMFCTypesAvilable = new List<string>();
                if (sError.IndexOf("Flow1=1") >= 0)
                {
                    colMFCTypesAvilable.Add("MFC1");
                }
                if (sError.IndexOf("Flow2=1") >= 0)
                {
                    colMFCTypesAvilable.Add("MFC2");
                }

                if (sError.IndexOf("DigitalMFCs=") >= 0)
                {
                    int iStart;
                    int iEnd;
                    int iNumbergases;
                    // The digit run after DigitalMFCs= ends at the first non-digit. In
                    // "Flow1=1,DigitalMFCs=3,Ver=2" it reads 3, which gives MFC1, MFC2 and MFC3,
                    // with MFC1 not repeated.
                    iStart = sError.IndexOf("DigitalMFCs=") + "DigitalMFCs=".Length;
                    iEnd = iStart;
                    while (iEnd < sError.Length)
                    {
                        if ((sError[iEnd] >= '0') && (sError[iEnd] <= '9'))
                        {
                            iEnd++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // At least one digit must follow the marker; an empty substring makes
                    // Convert.ToInt32 throw FormatException.
                    iNumbergases = Convert.ToInt32(sError.Substring(iStart, iEnd - iStart));
                    for (index = 0; index < iNumbergases; index++)
                    {
                        if (!colMFCTypesAvilable.Contains("MFC" + (index + 1)))
                        {
                            colMFCTypesAvilable.Add("MFC" + (index + 1));
                        }
                    }
                }

                for (index = 0; index < colMFCTypesAvilable.Count; index++)
                {
                    sType = colMFCTypesAvilable[index];
                    // A match with sCurrentAssignment, the blank mapping, marks a position that is
                    // still unassigned, and the first such position ends both loops.
                    if (m_options.GetMFCMapping(m_options.ControlledDevices[dev], sType) == sCurrentAssignment)
                    {
                        bAssigned = false;
                        break;
                    }
                }

                if (!bAssigned)
                {
                    break;
                }

            }
            return bAssigned;
        }
        /// <summary>
        ///  GetDeviceMFCMap built a list of MFCS and their configurable positions
        /// </summary>
        /// <param name="sAllowedOptions"></param>
        private void GetDeviceMFCMap(string sAllowedOptions)
        {
            // Rebuilds m_colMFCDevs, which maps each device name to its MFC positions (MFC1, MFC2,
            // ...) and each position to the location labels under which it can be offered. Option
            // names come from the Option elements of the allowed-options document, plus every
            // AllowedOptions entry that the master configuration lists for them, without
            // duplicates. Each option's Schematic file is then loaded and its devices are scanned
            // for MassFlowController components.
            string sEntry;
            List<string> colOptionsNames;
            XmlNode objNode;
            List<string> colMFCs;

            String sPath;
            int i, j, m;
            XmlDocument objConfigDoc;
            XmlDocument objSchematicsDoc;
            string sMFCPos;
            XmlNodeList childNodes;
            XmlNodeList colMFCDevices;
            XmlNode devicesChildNode;
            string sDeviceName;
            XmlNode nameNode;
            XmlDocument objOptionsDoc = null;
            colOptionsNames = null;
            sMFCPos = null;
            objNode = null;
            childNodes = null;
            devicesChildNode = null;
            nameNode = null;
            objSchematicsDoc = null;
            objConfigDoc = null;
            colMFCDevices = null;
            sPath = null;
            sDeviceName = null;
            sEntry = null;
            objOptionsDoc = null;
            colMFCs = null;

            // Prepare dictionary
            m_colMFCDevs = new Dictionary<string, Dictionary<string, List<string>>>();

            // If either document fails to load, the map stays empty and GetMFCmap finds no MFC
            // rows to build.
            if (Options.LoadDomDocument(ref objOptionsDoc, sAllowedOptions, false))
            {
                if (Options.LoadDomDocument(ref objConfigDoc, m_options.MASTER_CONFIG_FILE))
                {
                    colOptionsNames = new List<string>();
                    colMFCDevices = objOptionsDoc.FirstChild.SelectNodes("Option");
                    for (i = 0; i < colMFCDevices.Count; i++)
                    {
                        // Every Option element must carry a name attribute.
                        sMFCPos = colMFCDevices[i].Attributes.GetNamedItem("name").Value;
                        if (!colOptionsNames.Contains(sMFCPos))
                        {
                            colOptionsNames.Add(sMFCPos);
                        }

                        // Select config option node in master configuration file
                        objNode = objConfigDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sMFCPos + "']");
                        // An option absent from the master configuration contributes only its own
                        // name.
                        if (null != objNode)
                        {
                            foreach (XmlNode item in objNode.SelectNodes("AllowedOptions/Option"))
                            {
                                // Scan allowed extension options
                                sEntry = item.Attributes.GetNamedItem("name").Value;
                                if (!colOptionsNames.Contains(sEntry))
                                {
                                    colOptionsNames.Add(sEntry);
                                }
                            }
                        }
                    }

                    // Each option is processed once, since colOptionsNames holds no duplicates.
                    for (j = 0; j < colOptionsNames.Count; j++)
                    {
                        // Select and load schematic of each allowed option
                        objNode = objConfigDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + colOptionsNames[j] + "']");
                        if (null != objNode)
                        {
                            // The Schematic element must exist for every option found in the
                            // master configuration; an empty path skips the option, and a relative
                            // path is resolved through m_options.ParseRelativePath.
                            sPath = objNode.SelectSingleNode("Schematic").InnerText;
                            if (!string.IsNullOrEmpty(sPath))
                            {
                                sPath = m_options.ParseRelativePath(sPath);

                                // objSchematicsDoc is passed by reference and reloaded for each
                                // option; a schematic that fails to load is skipped.
                                if (Options.LoadDomDocument(ref objSchematicsDoc, sPath, false))
                                {
                                    // colMFCs is rebuilt for each named device below, so the MFCs
                                    // of one device never carry into the next.
                                    colMFCs = null;

                                    // Found schematic document
                                    colMFCDevices = objSchematicsDoc.FirstChild.SelectNodes("Devices/Device");

                                    foreach (XmlNode item in colMFCDevices)
                                    {
                                        devicesChildNode = item;
                                        // Get name element of device
                                        nameNode = devicesChildNode.Attributes.GetNamedItem("name");
                                        // Devices without a name attribute are skipped.
                                        if (null != nameNode)
                                        {
                                            colMFCs = new List<string>();

                                            sDeviceName = nameNode.Value;
                                            // Find MFCs within each device
                                            childNodes = devicesChildNode.SelectNodes("Components/Component[@type = 'MassFlowController']");
                                            for (i = 0; i < childNodes.Count; i++)
                                            {
                                                // Save the position value for each MFC device
                                                sEntry = childNodes.Item(i).Attributes.GetNamedItem("name").InnerText;
                                                // Scans back over the trailing digits of the
                                                // component name to form the position key:
                                                // "FlowCtrl3" gives MFC3, "Mfc12" gives MFC12, and a
                                                // name without trailing digits, such as "Carrier",
                                                // gives MFC1.
                                                for (m = sEntry.Length - 1; (m >= 0) && (sEntry[m] >= '0') && (sEntry[m] <= '9'); m += -1) { }
                                                m++;
                                                if (m < sEntry.Length)
                                                {
                                                    sEntry = "MFC" + sEntry.Substring(m);
                                                }
                                                else
                                                {
                                                    sEntry = "MFC1";
                                                }
                                                if (!colMFCs.Contains(sEntry))
                                                {
                                                    colMFCs.Add(sEntry);
                                                }
                                            }

                                            if (colMFCs.Count > 0)
                                            {
                                                // Add MFCs to device
                                                Dictionary<string, List<string>> dictionary;
                                                // A device that appears in several schematics shares
                                                // one entry, so its positions and locations
                                                // accumulate across options.
                                                if (m_colMFCDevs.ContainsKey(sDeviceName))
                                                {
                                                    dictionary = m_colMFCDevs[sDeviceName];
                                                }
                                                else
                                                {
                                                    dictionary = new Dictionary<string, List<string>>();
                                                    m_colMFCDevs.Add(sDeviceName, dictionary);
                                                }
                                                for (m = 0; m < colMFCs.Count; m++)
                                                {
                                                    List<string> list;
                                                    if (dictionary.ContainsKey(colMFCs[m]))
                                                    {
                                                        list = dictionary[colMFCs[m]];
                                                    }
                                                    else
                                                    {
                                                        list = new List<string>();
                                                        dictionary.Add(colMFCs[m], list);
                                                    }

                                                    // A device with a Bounds or Border element gets an
                                                    // empty location label, which GetMFCmap shows as a
                                                    // fixed "Permanent" position when it is the only
                                                    // label. Other devices get the option's Caption
                                                    // text, so one position can collect the captions of
                                                    // several options.
                                                    if (devicesChildNode.SelectSingleNode("Bounds") != null ||
                                                        devicesChildNode.SelectSingleNode("Border") != null)
                                                    {
                                                        // 2008-05-01: Device on boundary is by convention at MFC position 1;
                                                        // if label is specified don't offer on list
                                                        if (!list.Contains(""))
                                                        {
                                                            list.Add("");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // 2012-09-10: no Bonanza border but matching method script
                                                        if (!list.Contains(objNode.SelectSingleNode("Caption").InnerText))
                                                        {
                                                            list.Add(objNode.SelectSingleNode("Caption").InnerText);
                                                        }
                                                    }
                                                }
                                            } // Next MFC on device
                                        }
                                    } // Next device
                                }
                            }
                        }
                    } // Next option
                }
            }
        }
        /// <summary>
        /// Rebuilds the Flow Control tab: three headings, then one row for each MFC position that
        /// the device reports and that m_colMFCDevs lists with at least one location. When no
        /// status reply is available, the schematic map alone supplies the positions. Each row
        /// holds a location checkbox, a gas combo for digital MFCs, a numeric maximum-flow field in
        /// nearly the same spot, and a location combo. The row's controls share a one-based suffix,
        /// and their Tags record the starting state that SaveMFCSettings compares against.
        /// </summary>
        private void GetMFCmap()
        {
            int magError = default(int);
            NumericUpDown nudMaxMFC;
            ComboBox cmbDigMFCGases;
            int index;
            ComboBox cmbMFCmap;
            Label lblHead = null;
            CheckBox chkMFCLocation;
            string sStatusCMD = null;
            string sEntry;
            int i;
            Dictionary<string, string> colDigMFCSettings;
            int iMFCNumberGases;
            List<string> colMFCTypesAvilable = null;
            int dev;
            Dictionary<string, List<string>> colMFCs = null;
            int posIndex;
            int iMFCtopos;
            int maxFlow;
            int numberGas;
            int gasindex;
            int fromSource;
            bool bControlled = m_methodEngine.IsOpen;
            dev = 0;

            // Clearing first lets SetFormForMode call this repeatedly without stacking old rows.
            tabPageFlowControl.Controls.Clear();

            // MFC map heading
            lblHead = new Label();
            lblHead.AutoSize = false;
            lblHead.Location = new Point(264, 35);
            lblHead.Size = new Size(113, 22);
            lblHead.Text = Localization.LocalizeString(MsgIds.lblMFCDesignation_Text);

            tabPageFlowControl.Controls.Add(lblHead);
            lblHead = new Label();
            lblHead.AutoSize = false;
            lblHead.Location = new Point(170, 31);
            lblHead.Size = new Size(55, 26);
            lblHead.Text = Localization.LocalizeString(MsgIds.lblMFCRange_Text);

            tabPageFlowControl.Controls.Add(lblHead);
            lblHead = new Label();
            lblHead.AutoSize = false;
            lblHead.Location = new Point(25, 39);
            lblHead.Size = new Size(134, 18);
            lblHead.Text = Localization.LocalizeString(MsgIds.lblMFCLocation_Text);

            tabPageFlowControl.Controls.Add(lblHead);
            posIndex = 0;
            for (dev = 0; dev < m_colControlledDevices.Count; dev++)
            {
                sStatusCMD = string.Empty;
                if (bControlled)
                {
                    sStatusCMD = m_methodEngine.DirectExecuteEx(m_colControlledDevices[dev], "CB", false, ref magError);
                }
                colMFCTypesAvilable = new List<string>();
                // Without a status reply, because the engine is closed or the answer is empty, the
                // positions come from the schematic map. With a reply, only the positions it
                // reports are used, even if the schematic lists more.
                if (string.IsNullOrEmpty(sStatusCMD))
                {
                    if (m_colMFCDevs.ContainsKey(m_colControlledDevices[dev]))
                    {
                        colMFCs = m_colMFCDevs[m_colControlledDevices[dev]];
                        foreach (string item in colMFCs.Keys)
                        {
                            colMFCTypesAvilable.Add(item);
                        }
                    }
                }
                else
                {
                    // Flow1=1 and Flow2=1 mark their positions independently of the digital count,
                    // and digital positions already present are not added twice.
                    if (sStatusCMD.IndexOf("Flow1=1") >= 0)
                    {
                        colMFCTypesAvilable.Add("MFC1");
                    }
                    if (sStatusCMD.IndexOf("Flow2=1") >= 0)
                    {
                        colMFCTypesAvilable.Add("MFC2");
                    }

                    iMFCNumberGases = 0;
                    if (sStatusCMD.IndexOf("DigitalMFCs=") >= 0)
                    {
                        string s;
                        // Here the count ends at the next comma, so "DigitalMFCs=2,Ver=5" reads
                        // "2"; a reply that ends after the number uses the rest of the string.
                        s = sStatusCMD.Substring(sStatusCMD.IndexOf("DigitalMFCs=") + "DigitalMFCs=".Length);
                        if (s.IndexOf(",") >= 0)
                        {
                            s = s.Substring(0, s.IndexOf(","));
                        }
                        // The text must be a plain integer, or Convert.ToInt32 throws
                        // FormatException.
                        iMFCNumberGases = Convert.ToInt32(s);

                        for (index = 0; index < iMFCNumberGases; index++)
                        {
                            if (!colMFCTypesAvilable.Contains("MFC" + (index + 1)))
                            {
                                colMFCTypesAvilable.Add("MFC" + (index + 1));
                            }
                        }
                    }
                }

                // Associate PC control MFC 1 with Unity MFC1; MFC 2 with Unity MFC 2
                if (m_colMFCDevs.ContainsKey(m_colControlledDevices[dev]))
                {
                    colMFCs = m_colMFCDevs[m_colControlledDevices[dev]];
                    if (colMFCs != null && colMFCs.Count > 0)
                    {
                        for (index = 0; index < colMFCTypesAvilable.Count; index++)
                        {
                            sEntry = colMFCTypesAvilable[index];
                            // The position number is the text after "MFC", so "MFC2" gives 2; it
                            // keys the flow cache and the FG and RR commands.
                            iMFCtopos = System.Convert.ToInt32(sEntry.Substring(3));
                            // Find saved max flow
                            if (!m_mapMFCMaxFlow.ContainsKey(m_colControlledDevices[dev]))
                            {
                                m_mapMFCMaxFlow.Add(m_colControlledDevices[dev],
                                    new Dictionary<int, float>());
                            }
                            if (!m_mapMFCMaxFlow[m_colControlledDevices[dev]].ContainsKey(iMFCtopos))
                            {
                                m_mapMFCMaxFlow[m_colControlledDevices[dev]].Add(iMFCtopos,
                                    (float)m_options.GetControlledMFCFlow(m_colControlledDevices[dev], iMFCtopos));
                            }

                            float fMaxFlow = m_mapMFCMaxFlow[m_colControlledDevices[dev]][iMFCtopos];
                            // A stored flow of 0 is shown as 100.
                            if (fMaxFlow == 0) { fMaxFlow = 100; }

                            if (colMFCs.ContainsKey(sEntry))
                            {
                                List<string> colMFCLocations = colMFCs[sEntry];
                                if (colMFCLocations.Count > 0)
                                {
                                    // Create controls
                                    chkMFCLocation = new CheckBox();
                                    chkMFCLocation.Enabled = true;
                                    // Rows are 36 pixels apart starting at y 58, so the third row
                                    // (posIndex 2) sits at y 130; posIndex counts only the rows
                                    // actually built, across all devices.
                                    chkMFCLocation.Location = new Point(25, posIndex * 36 + 58);
                                    // The suffix is posIndex + 1 and is shared by all four
                                    // controls of the row; the handlers find a row's controls by
                                    // rebuilding these names.
                                    chkMFCLocation.Name = string.Format("chkMFCatLocation{0:0}", posIndex + 1);
                                    chkMFCLocation.Size = new Size(134, 36);
                                    chkMFCLocation.Text = m_colControlledDevices[dev] + "   MFC Position " + sEntry.Substring(3);

                                    cmbDigMFCGases = new ComboBox();
                                    cmbDigMFCGases.DropDownStyle = ComboBoxStyle.DropDownList;
                                    cmbDigMFCGases.Enabled = true;
                                    cmbDigMFCGases.FormattingEnabled = true;
                                    cmbDigMFCGases.Location = new Point(168, chkMFCLocation.Top + 2);
                                    cmbDigMFCGases.Name = string.Format("cmbDigMFCGases{0:0}", posIndex + 1);
                                    cmbDigMFCGases.Size = new Size(89, 21);

                                    cmbMFCmap = new ComboBox();
                                    cmbMFCmap.DropDownStyle = ComboBoxStyle.DropDownList;
                                    cmbMFCmap.Enabled = true;
                                    cmbMFCmap.FormattingEnabled = true;
                                    cmbMFCmap.Location = new Point(264, cmbDigMFCGases.Top);
                                    cmbMFCmap.Name = string.Format("cmbMFCmap{0:0}", posIndex + 1);
                                    cmbMFCmap.Size = new Size(145, 21);

                                    // The gas combo and the flow field sit almost on top of each
                                    // other, and only one of them is made visible below.
                                    nudMaxMFC = new NumericUpDownPrecision();
                                    nudMaxMFC.DecimalPlaces = 0;
                                    nudMaxMFC.Enabled = true;
                                    nudMaxMFC.Increment = 1m;
                                    nudMaxMFC.Location = new Point(170, chkMFCLocation.Top + 3);
                                    nudMaxMFC.Maximum = 2000m;
                                    nudMaxMFC.Minimum = 1m;
                                    nudMaxMFC.Name = string.Format("nudMaxFlow{0:0}", posIndex + 1);
                                    nudMaxMFC.Size = new Size(83, 18);
                                    nudMaxMFC.TextAlign = HorizontalAlignment.Right;
                                    // The value must lie within the range 1 to 2000, because
                                    // NumericUpDown rejects a Value outside Minimum and Maximum.
                                    nudMaxMFC.Value = (decimal)fMaxFlow;
                                    // The handler is attached after the initial Value is set, so
                                    // loading a row does not write into the flow cache.
                                    nudMaxMFC.ValueChanged += OnMFCMaxFlowChanged;

                                    tabPageFlowControl.Controls.Add(chkMFCLocation);
                                    tabPageFlowControl.Controls.Add(cmbDigMFCGases);
                                    tabPageFlowControl.Controls.Add(cmbMFCmap);
                                    tabPageFlowControl.Controls.Add(nudMaxMFC);

                                    // Select MFC gas as reported by the device
                                    sStatusCMD = string.Empty;
                                    if (bControlled)
                                    {
                                        // The FG reply for this position is parsed below as
                                        // comma-separated settings; it is used only when magError
                                        // is 0 and the reply is not empty.
                                        sStatusCMD = m_methodEngine.DirectExecuteEx(m_colControlledDevices[dev], "FG " + iMFCtopos, false, ref magError);
                                    }
                                    // With the engine closed the reply stays empty, so the numeric
                                    // flow field is shown instead of the gas list.
                                    if (magError == 0 && !string.IsNullOrEmpty(sStatusCMD))
                                    {
                                        cmbDigMFCGases.Visible = true;
                                        cmbDigMFCGases.Items.Clear();
                                        nudMaxMFC.Visible = false;

                                        // SplitDigMFCString turns the reply into a key/value map.
                                        // The keys read here are numbergases, currentgas, and gtN
                                        // and fsN for each gas slot N, which hold a gas type and
                                        // the upper end of the flow range shown for it.
                                        colDigMFCSettings = m_options.SplitDigMFCString(sStatusCMD, ",");

                                        iMFCNumberGases = 0;
                                        // A missing or non-numeric numbergases leaves the count at
                                        // 0, and a count of 0 falls back to the numeric flow
                                        // field.
                                        if (colDigMFCSettings.ContainsKey("numbergases"))
                                        {
                                            int.TryParse(colDigMFCSettings["numbergases"], out iMFCNumberGases);
                                        }

                                        if (iMFCNumberGases == 0)
                                        {
                                            cmbDigMFCGases.Visible = false;
                                            nudMaxMFC.Visible = true;
                                        }
                                        else
                                        {
                                            gasindex = 0;
                                            if (colDigMFCSettings.ContainsKey("currentgas"))
                                            {
                                                int.TryParse(colDigMFCSettings["currentgas"], out gasindex);
                                            }

                                            index = 0;
                                            i = 0;
                                            // Slots are scanned from 0 until the combo holds
                                            // numbergases entries. Slots missing gt or fs are
                                            // skipped, and the index > 100 guard ends the loop
                                            // when the reply lists fewer slots than it claims.
                                            // With numbergases=2, currentgas=1, gt0=4, fs0=100,
                                            // gt1=1 and fs1=500, the entries are "He 0-100" and
                                            // "Air 0-500", and the second is selected.
                                            while (cmbDigMFCGases.Items.Count < iMFCNumberGases)
                                            {
                                                numberGas = index;
                                                if (colDigMFCSettings.ContainsKey("gt" + numberGas))
                                                {
                                                    fromSource = index;
                                                    if (colDigMFCSettings.ContainsKey("fs" + fromSource))
                                                    {
                                                        int fromIndex = index;
                                                        int gasType = System.Convert.ToInt32(colDigMFCSettings["gt" + fromIndex]);
                                                        int gasIndex = index;
                                                        maxFlow = System.Convert.ToInt32(colDigMFCSettings["fs" + gasIndex]);
                                                        if (index == gasindex)
                                                        {
                                                            // i records the combo position of the current gas;
                                                            // it stays 0 when currentgas is absent or matches no
                                                            // slot, which selects the first entry.
                                                            i = cmbDigMFCGases.Items.Count;
                                                        }
                                                        int key = maxFlow;
                                                        cmbDigMFCGases.Items.Add(MFCGases.Substring(gasType * 3, 3).Trim() + " 0-" + key);
                                                    }

                                                }
                                                index++;
                                                if (index > 100) { break; }
                                            }
                                            // The guard leaves an empty gas list unselected.
                                            if (i < cmbDigMFCGases.Items.Count) { cmbDigMFCGases.SelectedIndex = i; }

                                            cmbDigMFCGases.Enabled = true;
                                        }
                                    }
                                    else
                                    {
                                        cmbDigMFCGases.Visible = false;
                                        nudMaxMFC.Visible = true;
                                    }

                                    // Read the control device MFC option, ignore blank position
                                    if (colMFCLocations.Count == 1 && string.IsNullOrEmpty(colMFCLocations[0]))
                                    {
                                        cmbMFCmap.Items.Add("Permanent");
                                        cmbMFCmap.SelectedIndex = 0;
                                        chkMFCLocation.Checked = true;
                                        cmbMFCmap.Enabled = false;
                                        nudMaxMFC.Enabled = false;
                                    }
                                    else
                                    {
                                        // Item 0 is the unassigned value from Options, so
                                        // SelectedIndex > 0 means the position is mapped. The
                                        // saved mapping for this device and position selects the
                                        // matching location, and when labels repeat, the last
                                        // match wins.
                                        cmbMFCmap.Items.Add(m_options.GetMFCMapping("", ""));
                                        cmbMFCmap.SelectedIndex = 0;
                                        cmbMFCmap.Enabled = true;
                                        sEntry = m_options.GetMFCMapping(m_colControlledDevices[dev], sEntry);
                                        // Check locations of MFC position
                                        for (index = 0; index < colMFCLocations.Count; index++)
                                        {
                                            cmbMFCmap.Items.Add(colMFCLocations[index]);
                                            if (sEntry == colMFCLocations[index])
                                            {
                                                // Save selected item
                                                cmbMFCmap.SelectedIndex = cmbMFCmap.Items.Count - 1;
                                            }
                                        } // Next location

                                        // The checkbox reflects whether a real location is
                                        // selected, rather than the unassigned item 0.
                                        chkMFCLocation.Checked = cmbMFCmap.SelectedIndex > 0;
                                        chkMFCLocation.Enabled = true;
                                    }
                                    // The Tags record the starting state: the device index,
                                    // position and check state on the checkbox, the selected index
                                    // on the location combo, and the flow value on the up-down.
                                    // SaveMFCSettings saves only what differs from these.
                                    chkMFCLocation.Tag = new object[] { dev, iMFCtopos, chkMFCLocation.Checked };
                                    cmbMFCmap.Tag = cmbMFCmap.SelectedIndex;
                                    decimal tempValue = nudMaxMFC.Value;
                                    nudMaxMFC.Tag = tempValue;
                                    posIndex++;
                                }
                            }
                        }
                    }
                }
            } // Next dev
        }


        /// <summary>
        /// The maximum flow value has changed in the controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMFCMaxFlowChanged(object sender, System.EventArgs e)
        {
            // Stores a new maximum flow in m_mapMFCMaxFlow for the row's device and position. It
            // finds them through the checkbox that shares the up-down's name suffix, and that
            // checkbox's Tag. A missing cache entry is first created from Options and then
            // overwritten. Nothing reaches Options or the instrument here; SaveMFCSettings writes
            // the value when OK is pressed.
            int dev;
            int MFCpos;
            NumericUpDown nudMaxFlow = null;
            CheckBox chkMFCLocation;
            Exception exception = null;
            string resourcename = null;


            chkMFCLocation = null;

            Tracer.FunctionPrologue();
            try
            {

                nudMaxFlow = (NumericUpDown)sender;
                resourcename = nudMaxFlow.Name.Substring("nudMaxFlow".Length);
                chkMFCLocation = (CheckBox)nudMaxFlow.Parent.Controls["chkMFCatLocation" + resourcename];
                dev = (int)((object[])chkMFCLocation.Tag)[0];
                MFCpos = (int)((object[])chkMFCLocation.Tag)[1];
                if (!m_mapMFCMaxFlow.ContainsKey(m_colControlledDevices[dev]))
                {
                    m_mapMFCMaxFlow.Add(m_colControlledDevices[dev], new Dictionary<int, float>());
                }
                if (!m_mapMFCMaxFlow[m_colControlledDevices[dev]].ContainsKey(MFCpos))
                {
                    m_mapMFCMaxFlow[m_colControlledDevices[dev]].Add(MFCpos,
                        (float)m_options.GetControlledMFCFlow(m_colControlledDevices[dev], MFCpos));
                }
                decimal tempValue = nudMaxFlow.Value;
                // The decimal value fits a float without visible loss across the 1 to 2000 range
                // of the control.
                m_mapMFCMaxFlow[m_colControlledDevices[dev]][MFCpos] = (float)tempValue;
            }
            catch (Exception ex)
            {
                exception = ex;
                Tracer.Exception(exception);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Writes the MFC rows whose state differs from the snapshot taken in GetMFCmap. A changed
        /// check state or location index stores the selected location as the mapping for "MFC" plus
        /// the position, or item 0 (the unassigned value) when the box is unchecked. A changed flow
        /// is stored in Options and, with the engine open, sent as RR with the position and a
        /// two-decimal flow, so position 2 at 500 sends "RR 2,500.00". The control hides itself if
        /// anything was saved.
        /// </summary>
        private void SaveMFCSettings()
        {
            CheckBox chkMFCDevice = null;
            NumericUpDown nudMFCMax;
            ComboBox cmbMFCmap;
            string sDeviceName;
            string sEntry;

            bool bSave = false;
            bool bControlled = m_methodEngine.IsOpen;
            // Every checkbox on this tab is taken as a row checkbox whose name ends in a number,
            // because the suffix is parsed as an integer; the headings are labels and are skipped.
            foreach (Control item in tabPageFlowControl.Controls)
            {
                if (item is CheckBox)
                {
                    chkMFCDevice = (CheckBox)item;
                    int index = System.Convert.ToInt32(chkMFCDevice.Name.Substring("chkMFCatLocation".Length));
                    cmbMFCmap = (ComboBox)chkMFCDevice.Parent.Controls["cmbMFCmap" + index];
                    nudMFCMax = (NumericUpDown)chkMFCDevice.Parent.Controls["nudMaxFlow" + index];
                    ComboBox cmbMFCGases = (ComboBox)chkMFCDevice.Parent.Controls["cmbDigMFCGases" + index];
                    if (chkMFCDevice.Visible)
                    {
                        int iDev = (int)((object[])chkMFCDevice.Tag)[0];
                        int MFCpos = (int)((object[])chkMFCDevice.Tag)[1];
                        bool bOrigChkState = (bool)((object[])chkMFCDevice.Tag)[2];
                        int mappos = MFCpos;
                        
                        // The device index in the Tag points into m_colControlledDevices, so the
                        // list must be the same one GetMFCmap used when it built the rows.
                        sDeviceName = m_colControlledDevices[iDev];
                        // Save if state changed
                        if (bOrigChkState != chkMFCDevice.Checked ||
                            System.Convert.ToInt32(cmbMFCmap.Tag) != cmbMFCmap.SelectedIndex)
                        {
                            if (chkMFCDevice.Checked)
                            {
                                sEntry = cmbMFCmap.SelectedItem.ToString();
                            }
                            else
                            {
                                sEntry = cmbMFCmap.Items[0].ToString();
                            }
                            // The mapping key uses the position from the Tag, so MFC position 2 is
                            // stored under "MFC2".
                            m_options.SetMFCMapping(sDeviceName, "MFC" + mappos, sEntry);
                            bSave = true;
                        }

                        // The Tag holds a boxed decimal from GetMFCmap, so the unboxing cast must
                        // stay decimal.
                        if ((decimal)nudMFCMax.Tag != nudMFCMax.Value)
                        {
                            decimal tempRefParam = nudMFCMax.Value;
                            m_options.SetControlledMFCFlow(sDeviceName, MFCpos, (double)tempRefParam);
                            if (bControlled)
                            {
                                decimal tempRefParam2 = nudMFCMax.Value;
                                int tempRefParam3 = mappos;
                                m_methodEngine.DirectExecute(sDeviceName,
                                    "RR " + tempRefParam3 + "," +
                                    tempRefParam2.ToString("0.00", CultureInfo.InvariantCulture), true);
                            }
                            bSave = true;
                        }
                    }
                } // item is CheckBox
            } // Next item
            if (bSave)
            {
                Hide();
            }
        }
        /// <summary>
        /// Reads every editable cell back from the limits grid and stores it, rounded to one
        /// decimal place, under its settings key. Columns are found by their localized header text
        /// and rows by their localized item text, the same texts LoadDefaultSettings and
        /// InitializeComponent used, so both sides must resolve through the same Localization
        /// strings.
        /// </summary>
        private void SaveDefaultSettings( )
        {
            // index is the number of decimal places passed to Math.Round, not a row or column
            // index.
            int index = 1;

            int colLowerLimit = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.LowerLimit_Text));
            int colUpperLimit = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.UpperLimit_Text));
            int colDefault = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.Default_Text));
            // Each cell is unboxed as double, which works because LoadDefaultSettings stored
            // doubles in these three columns; a cell holding another type would make the cast
            // throw InvalidCastException.
            double dAuxTempLower = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.AuxTemp_Text))).Values).GetValue(colLowerLimit);
            double dAuxTempUpper = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.AuxTemp_Text))).Values).GetValue(colUpperLimit);
            double dAuxTempDefault = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.AuxTemp_Text))).Values).GetValue(colDefault);
            double dFlowPathTempLower = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.FlowPathTemp_Text))).Values).GetValue(colLowerLimit);
            double dFlowPathTempUpper = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.FlowPathTemp_Text))).Values).GetValue(colUpperLimit);
            double dFlowPathTempDefault = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.FlowPathTemp_Text))).Values).GetValue(colDefault);
            double dLoadUnloadTempLower = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.LoadUnloadTemp_Text))).Values).GetValue(colLowerLimit);
            double dLoadUnloadTempUpper = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.LoadUnloadTemp_Text))).Values).GetValue(colUpperLimit);
            double dLoadUnloadTempDefault = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.LoadUnloadTemp_Text))).Values).GetValue(colDefault);
            double dMinCarrierPressureLower = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.MinCarrierPressure_Text))).Values).GetValue(colLowerLimit);
            double dMinCarrierPressureUpper = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.MinCarrierPressure_Text))).Values).GetValue(colUpperLimit);
            double dMinCarrierPressureDefault = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.MinCarrierPressure_Text))).Values).GetValue(colDefault);
            double dOvenTempLower = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.OvenTemp_Text))).Values).GetValue(colLowerLimit);
            double dOvenTempUpper = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.OvenTemp_Text))).Values).GetValue(colUpperLimit);
            double dOvenTempDefault = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.OvenTemp_Text))).Values).GetValue(colDefault);
            double dTrapLowTempLower = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.TrapLowTemp_Text))).Values).GetValue(colLowerLimit);
            double dTrapLowTempUpper = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.TrapLowTemp_Text))).Values).GetValue(colUpperLimit);
            double dTrapLowTempDefault = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.TrapLowTemp_Text))).Values).GetValue(colDefault);
            double dTrapHighTempLower = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.TrapHighTemp_Text))).Values).GetValue(colLowerLimit);
            double dTrapHighTempUpper = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.TrapHighTemp_Text))).Values).GetValue(colUpperLimit);
            double dTrapHighTempDefault = (double)((object[])grdDefaultLimits.Row(grdDefaultLimits.GetRowIndex(Localization.LocalizeString(MsgIds.TrapHighTemp_Text))).Values).GetValue(colDefault);

            // Math.Round uses banker's rounding by default: 120.04 becomes 120 and is written as
            // "120", 120.06 becomes 120.1, and 0.25 becomes 0.2. Invariant formatting keeps the
            // decimal point whatever the locale.
            double dValue = Math.Round(dAuxTempLower, index);
            m_options.MySaveSetting(SETTINGS, AUXTEMP_LOWERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dAuxTempUpper, index);
            m_options.MySaveSetting(SETTINGS, AUXTEMP_UPPERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dAuxTempDefault, index);
            m_options.MySaveSetting(SETTINGS, AUXTEMP_DEFAULT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dFlowPathTempLower, index);
            m_options.MySaveSetting(SETTINGS, FLOWPATHTEMP_LOWERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dFlowPathTempUpper, index);
            m_options.MySaveSetting(SETTINGS, FLOWPATHTEMP_UPPERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dFlowPathTempDefault, index);
            m_options.MySaveSetting(SETTINGS, FLOWPATHTEMP_DEFAULT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dLoadUnloadTempLower, index);
            m_options.MySaveSetting(SETTINGS, LOADUNLOADTEMP_LOWERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dLoadUnloadTempUpper, index);
            m_options.MySaveSetting(SETTINGS, LOADUNLOADTEMP_UPPERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dLoadUnloadTempDefault, index);
            m_options.MySaveSetting(SETTINGS, LOADUNLOADTEMP_DEFAULT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dMinCarrierPressureLower, index);
            m_options.MySaveSetting(SETTINGS, MINCARRIERPRESSURE_LOWERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dMinCarrierPressureUpper, index);
            m_options.MySaveSetting(SETTINGS, MINCARRIERPRESSURE_UPPERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dMinCarrierPressureDefault, index);
            m_options.MySaveSetting(SETTINGS, MINCARRIERPRESSURE_DEFAULT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dOvenTempLower, index);
            m_options.MySaveSetting(SETTINGS, OVENTEMP_LOWERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dOvenTempUpper, index);
            m_options.MySaveSetting(SETTINGS, OVENTEMP_UPPERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dOvenTempDefault, index);
            m_options.MySaveSetting(SETTINGS, OVENTEMP_DEFAULT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dTrapLowTempLower, index);
            m_options.MySaveSetting(SETTINGS, TRAPLOWTEMP_LOWERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dTrapLowTempUpper, index);
            m_options.MySaveSetting(SETTINGS, TRAPLOWTEMP_UPPERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dTrapLowTempDefault, index);
            m_options.MySaveSetting(SETTINGS, TRAPLOWTEMP_DEFAULT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dTrapHighTempLower, index);
            m_options.MySaveSetting(SETTINGS, TRAPHIGHTEMP_LOWERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dTrapHighTempUpper, index);
            m_options.MySaveSetting(SETTINGS, TRAPHIGHTEMP_UPPERLIMIT, dValue.ToString(CultureInfo.InvariantCulture));
            dValue = Math.Round(dTrapHighTempDefault, index);
            m_options.MySaveSetting(SETTINGS, TRAPHIGHTEMP_DEFAULT, dValue.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Handles an edit on the parameter display. For a critical parameter, the first change
        /// prompts about a configuration change that needs a shutdown, and declining restores the
        /// recorded value and stops. With a shutdown already pending, ShutDown is recomputed by
        /// comparing every critical parameter with its recorded value. A value that passes the
        /// range checks then refreshes dependencies and rebuilds the mode-dependent parts of the
        /// form.
        /// </summary>
        private void OnOptionValueChanged(object sender, DPDValueChangedEventArgs args)
        {
            ParamField objParam;
            double dVal;
            object[] tokens;


            bool bError;

            double dMinVal;

            double dMaxVal;

            string sParam;
            ParamField parameter = null;
            sParam = null;
            objParam = null;
            bool bDontProcess;
            Exception exception = null;

            Tracer.FunctionPrologue();
            try
            {

                bDontProcess = false;

                // Edits to fields that are not currently visible are ignored.
                if (m_objParamDisplay.IsControlVisible(args.Field))
                {

                    if (m_colCriticalParameters.ContainsKey(args.Field))
                    {
                        if (ShutDown == 0)
                        {
                            if (MsgChangingSysConfiguration())
                            {
                                // Confirmation sets ShutDown to 1, which OnOKClick treats as a
                                // pending shutdown because it is above 0.
                                ShutDown = 1;
                            }
                            else
                            {
                                // Revert changed parameters

                                parameter = m_objParamDisplay.findParam(args.Field);
                                if (parameter != null)
                                {
                                    parameter.Value = m_colCriticalParameters[args.Field];
                                }
                                bDontProcess = true;
                            }
                        }
                        else
                        {
                            // ShutDown is reset and set back to 1 only if some critical parameter
                            // still differs from its recorded value; returning every one to its
                            // recorded value clears the pending shutdown and tells the user.
                            ShutDown = 0;


                            foreach (string item3 in m_colCriticalParameters.Keys)
                            {
                                sParam = item3;
                                if (0 != string.Compare(m_objParamDisplay.findParam(sParam).Value,
                                                 m_colCriticalParameters[sParam]))
                                {
                                    ShutDown = 1;
                                    break;
                                }
                            }

                            if (ShutDown == 0)
                            {
                                MsgCancelledChanges();
                            }
                        }
                    }

                    if (!bDontProcess)
                    {
                        // Validate numeric and string lookup solely via ParamField, which can be range checked

                        bError = true;

                        // bError starts true and means the value passed. Each failed check sets it
                        // false, shows a localized error and highlights the field, and only a
                        // passing value reaches UpdateDependencies.
                        objParam = m_objParamDisplay.findParam(args.Field);
                        if (objParam != null)
                        {
                            if (objParam.ValidationType == ValidationTypes.Range)
                            {
                                if (objParam.ValueType == ValueTypes.Numeric)
                                {
                                    // The entered text is parsed with the current culture, while
                                    // the limits in ValueList[0] and ValueList[1] are parsed with
                                    // the invariant culture.
                                    if (!double.TryParse(args.Value, out dVal))
                                    {
                                        bError = false;
                                        tokens = new object[] { args.Value };
                                        Localization.LocalizeMsgBox(FindForm(), MsgIds.ErrorNotNumeric, MessageBoxButtons.OK, MessageBoxIcon.Error, tokens);
                                        objParam.Highlight();
                                    }
                                    else
                                    {
                                        // A missing or unparsable limit is replaced by the value
                                        // itself, so that side can never fail. With limits "0" and
                                        // "100", an entry of 150 is rejected with the tokens 150,
                                        // 0 and 100; with only "0" present, any non-negative value
                                        // passes.
                                        if (objParam.ValueList.Count < 1 || !double.TryParse(objParam.ValueList[0], NumberStyles.Number, CultureInfo.InvariantCulture, out dMinVal))
                                        {
                                            dMinVal = dVal;
                                        }
                                        if (objParam.ValueList.Count < 2 || !double.TryParse(objParam.ValueList[1], NumberStyles.Number, CultureInfo.InvariantCulture, out dMaxVal))
                                        {
                                            dMaxVal = dVal;
                                        }
                                        if (dMinVal > dVal || dMaxVal < dVal)
                                        {
                                            bError = false;
                                            tokens = new object[] { dVal, dMinVal, dMaxVal };
                                            Localization.LocalizeMsgBox(FindForm(), MsgIds.ErrorNumericOutOfRange, MessageBoxButtons.OK, MessageBoxIcon.Error, tokens);
                                            objParam.Highlight();
                                        }
                                    }
                                }
                                else if (objParam.ValueType == ValueTypes.Alphanumeric &&
                                    objParam.ValueList.Count > 1 &&
                                    (string.Compare(objParam.ValueList[0], args.Value) > 0 ||
                                    string.Compare(objParam.ValueList[1], args.Value) < 0))
                                {
                                    // Alphanumeric values must sort between ValueList[0] and
                                    // ValueList[1] by string.Compare, which is culture-sensitive
                                    // and case-sensitive; with fewer than two entries no check is
                                    // made.
                                    bError = false;
                                    tokens = new object[] { args.Value, objParam.ValueList[0], objParam.ValueList[1] };
                                    Localization.LocalizeMsgBox(FindForm(), MsgIds.ErrorAlphanumericOutOfRange, MessageBoxButtons.OK, MessageBoxIcon.Error, tokens);
                                    objParam.Highlight();
                                }
                            }

                            if (bError)
                            {
                                // Only a passing value updates dependent fields and reruns
                                // SetFormForMode. Port choices survive that rebuild through
                                // m_mapDevicePorts and flows through m_mapMFCMaxFlow, while
                                // location rows are rebuilt from the values held in Options.
                                m_objParamDisplay.UpdateDependencies();
                                SetFormForMode();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                Tracer.Exception(exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// The com port selection changed in GUI
        /// </summary>
        private void OnComboPortClick(object sender, System.EventArgs e)
        {
            // Records the chosen port for the combo's device in m_mapDevicePorts, keyed by the
            // device name in the combo's Tag, so a later FindAvailablePorts can select it again;
            // Options is updated only by OnOKClick.
            string deviceName;
            ComboBox comboBox = null;
            deviceName = null;

            Exception exception = null;

            Tracer.FunctionPrologue();
            try
            {
                if (sender is ComboBox)
                {

                    comboBox = (ComboBox)sender;

                    deviceName = comboBox.Tag.ToString();
                    if (!m_mapDevicePorts.ContainsKey(deviceName))
                    {
                        m_mapDevicePorts.Add(deviceName, m_options.GetDevicePort(deviceName));
                    }
                    // SelectedItem must be a ListItemHolder, which holds for every entry that
                    // FindAvailablePorts adds.
                    m_mapDevicePorts[deviceName] = ((ListItemHolder)comboBox.SelectedItem).Value.ToString();
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                Tracer.Exception(exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Dynamic adjusting of default limits values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void On_grdDefaultLimitsValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Applies ordering rules to one row after a cell edit: the lower limit stays below the
            // upper, and the default stays between them. Lower and upper edits pull the default
            // along, and any ordering conflict is stored in m_sGridError for OnCellValidating to
            // show. With lower 50, upper 350 and default 100, setting the lower limit to 120 moves
            // the default to 120 with no error. Setting it to 400 records the lower-higher message
            // and moves the default to 400.
            double dChangedValue = (double)((object[])grdDefaultLimits.Row(e.RowIndex).Values).GetValue(e.ColumnIndex);
            // Cols holds the column controls from InitializeComponent, so the Name compared below
            // is one of the limit constants.
            Control colChanged = (Control)grdDefaultLimits.Cols.GetValue(e.ColumnIndex);
            object dChangeColVal = null;
            int colLower;
            int colUpper;
            int colDefault;
            double dLowerVal;
            double dUpperVal;
            double dDefaultVal;

            m_sGridError = null;
            if (colChanged.Name.ToString() == LOWERLIMIT)
            {

                // if lower is > than Upper then Error         
                colUpper = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.UpperLimit_Text));
                dUpperVal = (double)((object[])grdDefaultLimits.Row(e.RowIndex).Values).GetValue(colUpper);
                // Equality counts as a conflict, so a lower limit equal to the upper limit is
                // reported.
                if (dUpperVal <= dChangedValue)
                {
                    m_sGridError = Localization.LocalizeString(MsgIds.LowerLimitHigher_Text);
                }

                // if lower is > than Default, default=lower
                colDefault = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.Default_Text));
                dDefaultVal = (double)((object[])grdDefaultLimits.Row(e.RowIndex).Values).GetValue(colDefault);
                if (dChangedValue > dDefaultVal)
                {
                    dChangeColVal = dChangedValue;
                    ((object[])grdDefaultLimits.Row(e.RowIndex).Values).SetValue(dChangeColVal, colDefault);
                }
            }
            else if (colChanged.Name.ToString() == UPPERLIMIT)
            {
                // if Upper is < than Lower then Error
                colLower = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.LowerLimit_Text));
                dLowerVal = (double)((object[])grdDefaultLimits.Row(e.RowIndex).Values).GetValue(colLower);
                // An upper limit at or below the lower limit is reported, and a default above the
                // new upper limit is pulled down to it.
                if (dLowerVal >= dChangedValue)
                {
                    m_sGridError = Localization.LocalizeString(MsgIds.UpperLimitLower_Text);
                }

                // if upper is < than Default, default=upper
                colDefault = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.Default_Text));
                dDefaultVal = (double)((object[])grdDefaultLimits.Row(e.RowIndex).Values).GetValue(colDefault);
                if (dChangedValue < dDefaultVal)
                {
                    dChangeColVal = dChangedValue;
                    ((object[])grdDefaultLimits.Row(e.RowIndex).Values).SetValue(dChangeColVal, colDefault);
                }
            }
            else if (colChanged.Name.ToString() == DEFAULT)
            {
                // if Default is < than Lower then Error
                colLower = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.LowerLimit_Text));
                dLowerVal = (double)((object[])grdDefaultLimits.Row(e.RowIndex).Values).GetValue(colLower);
                // For a default edit both tests run, and a default equal to either limit is
                // reported. If the default is at or below the lower limit and also at or above the
                // upper limit, the upper-limit message replaces the lower-limit one.
                if (dLowerVal >= dChangedValue)
                {
                    m_sGridError = Localization.LocalizeString(MsgIds.DefaultLower_Text);
                }

                // if Default is > than Upper then Error
                colUpper = grdDefaultLimits.GetHeaderIndex(Localization.LocalizeString(MsgIds.UpperLimit_Text));
                dUpperVal = (double)((object[])grdDefaultLimits.Row(e.RowIndex).Values).GetValue(colUpper);
                if (dUpperVal <= dChangedValue)
                {
                    m_sGridError = Localization.LocalizeString(MsgIds.DefaultHigher_Text);
                }
            }
            // Redraws the grid so that a default moved by the rules above appears.
            grdDefaultLimits.RefreshGrid();
        }
        private void OnCellValidating(object sender, CancelEventArgs e)
        {

            // Only reports the stored message; e.Cancel is left unset, so the edited value is
            // kept.
            if (m_sGridError != null)
            {
                MessageBox.Show(m_sGridError, Localization.LocalizeString(MsgIds.TabDefaultLimits_Text),
               MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Commits the whole form in a fixed order. It first shows a notice about a shutdown or
        /// changes, then saves the harness and GC interface settings, sending them to the base
        /// device when the engine is open. Port assignments, pressure units, carrier gas and every
        /// display parameter follow, then the MFC settings and default limits, and finally the
        /// control is hidden.
        /// </summary>
        private void OnOKClick(object sender, System.EventArgs e)
        {
            int index;
            ComboBox comboBox;

            comboBox = null;
            string fn;


            ListItemHolder selected;
            selected = null;
            bool bControlled = m_methodEngine.IsOpen;

            // A pending shutdown takes precedence: with ShutDown above 0 only the shutdown notice
            // is shown, and otherwise Changed selects the plain configuration-changed notice.
            if (ShutDown > 0)
            {
                object[] ShutdownNowTokens = { };
                Localization.LocalizeMsgBox(FindForm(), MsgIds.ShutdownNow, MessageBoxButtons.OK, MessageBoxIcon.Information,
                    ShutdownNowTokens);
            }
            else if (Changed)
            {
                object[] ConfigChangedTokens = { };
                Localization.LocalizeMsgBox(FindForm(), MsgIds.ConfigChanged, MessageBoxButtons.OK, MessageBoxIcon.Information,
                    ConfigChangedTokens);
            }

            // The harness flag is written, and the HR command sent, only when the checkbox differs
            // from the stored value; HR 1 and HR 0 follow the checkbox.
            if (m_options.MyGetSetting("options", "HarnessType", false) !=
                checkBoxUseUnity1Harness.Checked)
            {
                m_options.MySaveSetting(
                    "options",
                    "HarnessType", checkBoxUseUnity1Harness.Checked);
                if (bControlled)
                {
                    if (checkBoxUseUnity1Harness.Checked)
                    {
                        m_methodEngine.DirectExecute(m_methodEngine.CurrentConfig.BaseDevice, "HR 1", true);
                    }
                    else
                    {
                        m_methodEngine.DirectExecute(m_methodEngine.CurrentConfig.BaseDevice, "HR 0", true);
                    }
                }
            }

            // A change to either the stop or the start polarity rewrites all four keys. The IO
            // command carries the ready value and then the start value, with 1 for the closed
            // setting, so stop closed with start open sends "IO 1,0".
            if (m_options.MyGetSetting("options", "ready", true) !=
                radioButtonGCStopLow.Checked ||
                m_options.MyGetSetting("options", "start", true) !=
                radioButtonGCStartLow.Checked)
            {
                m_options.MySaveSetting("options",
                    "ready", radioButtonGCStopLow.Checked);
                m_options.MySaveSetting("options",
                    "ready_", radioButtonGCStopHigh.Checked);
                m_options.MySaveSetting("options",
                    "start", radioButtonGCStartLow.Checked);
                m_options.MySaveSetting("options",
                    "start_", radioButtonGCStartHigh.Checked);
                if (bControlled)
                {
                    string startstring;
                    string readystring;
                    if (radioButtonGCStartLow.Checked) { startstring = "1"; } else { startstring = "0"; }
                    if (radioButtonGCStopLow.Checked) { readystring = "1,"; } else { readystring = "0,"; }
                    m_methodEngine.DirectExecute(m_methodEngine.CurrentConfig.BaseDevice, "IO " + readystring + startstring, true);
                }
            }

            foreach (Control item in groupBoxCommsPort.Controls)
            {
                if (item is ComboBox)
                {
                    comboBox = (ComboBox)item;
                    if (comboBox.SelectedItem is ListItemHolder)
                    {
                        selected = (ListItemHolder)comboBox.SelectedItem;
                        fn = selected.Value.ToString();
                        // Each device's port is written only when the selection differs from the
                        // stored one, using the combo Tag as the device name; the simulation entry
                        // is stored like any other port.
                        if (m_options.GetDevicePort(comboBox.Tag.ToString()) != fn)
                        {
                            m_options.SetDevicePort(comboBox.Tag.ToString(), fn);
                        }
                    }
                }
            } // Next ctl

            // Save pressure units when changed
            Options.PressureUnits o;
            // Pressure units are always written: kPa when its radio button is checked, and psi in
            // every other case, including when neither is checked.
            if (radioButtonCarrierPressureUnitskPa.Checked)
            {
                o = Options.PressureUnits.kPa;
            }
            else
            {
                o = Options.PressureUnits.psi;
            }

            m_options.UsedPressureUnits = o;

            // Save selected gas

            if (m_options.CarrierGas != comboBoxCarrierGas.SelectedItem.ToString())
            {
                // The carrier gas is written only when the selection differs from the stored gas.
                m_options.CarrierGas = comboBoxCarrierGas.SelectedItem.ToString();
            }

            List<string> colParamNames;

            colParamNames = m_objParamDisplay.GetParameterNames();

            // Every named parameter is written back, and a hidden field stores its default rather
            // than whatever it last held.
            for (index = 0; index < colParamNames.Count; index++)
            {
                // Get parameter object
                if (m_objParamDisplay.findParam(colParamNames[index]) != null)
                {
                    string objValue;

                    // Get value of parameter
                    if (m_objParamDisplay.IsControlVisible(colParamNames[index]))
                    {
                        objValue = m_objParamDisplay.findParam(colParamNames[index]).Value;
                    }
                    else
                    {
                        // Fields assumes default value if not visible
                        objValue = m_objParamDisplay.findParam(colParamNames[index]).Default;
                    }
                    m_options.SetConfigOption(colParamNames[index], objValue);
                }
            }
            // MFC settings are saved before the limits grid. SaveMFCSettings may already have
            // hidden the control, and the final Hide covers the case where no MFC row changed.
            SaveMFCSettings();
            SaveDefaultSettings();
            this.Hide();
        }

        /// <summary>
        /// Rebuilds everything that depends on the current options: a new local configuration and
        /// its controlled-device list, the device-to-MFC map from that configuration's path, a
        /// BonanzaConfiguration for formula lookups, the MFC rows and the port combos.
        /// GetDeviceMFCMap must run before GetMFCmap, which reads m_colMFCDevs, and the device list
        /// must be filled before GetMFCmap and FindAvailablePorts loop over it.
        /// </summary>
        private void SetFormForMode()
        {
            string pathname;
            // This form must know about the controlled devices
            m_colControlledDevices = new List<string>();
            m_mapFields = new Dictionary<string, object>();
            // CreateLocalConfig receives the control and both collections by reference, and
            // returns the path that GetDeviceMFCMap loads as the allowed-options document.
            pathname = m_options.CreateLocalConfig(this, ref m_colControlledDevices, ref m_mapFields);
            // Find all MFCs
            GetDeviceMFCMap(pathname);

            // CreateLocalConfig runs a second time with the same collections to supply the path
            // for the BonanzaConfiguration.
            m_currentConfig = new BonanzaConfiguration(m_options.Base, m_options.CreateLocalConfig(this, ref m_colControlledDevices, ref m_mapFields));

            GetMFCmap();
            // Fill Ports combo with available com ports
            FindAvailablePorts(m_colControlledDevices);
        }
        /// <summary>
        /// Builds the static layout. The limits grid takes six column controls in the order item,
        /// absolute low, lower, upper, absolute high and default, which the row arrays in
        /// LoadDefaultSettings follow. The up-down column controls are named with LOWERLIMIT,
        /// UPPERLIMIT and DEFAULT so the change handler can tell the columns apart, and they allow
        /// 0 to 1000000 with one decimal. The designer port combo and label are removed when
        /// FindAvailablePorts clears their group. The OK button returns DialogResult.OK and runs
        /// OnOKClick; Cancel only returns DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolTips = new ToolTip(components);
            tabOptions = new TabControl();
            tabPageGas = new TabPage();
            tabPageDefaultLimits = new TabPage();
            grdDefaultLimits = new GridUsingFlow();
            lblItem = new Label();
            lblAbsLow = new Label();
            updnLowerLimit = new Norrato.TOFDS.UserInterface.NumericDoubleUpDown();
            updnUpperLimit = new Norrato.TOFDS.UserInterface.NumericDoubleUpDown();
            lblAbsHigh = new Label();
            updnDefault = new Norrato.TOFDS.UserInterface.NumericDoubleUpDown();
            groupBoxCarrier = new GroupBox();
            comboBoxCarrierGas = new ComboBox();
            labelCarrierGas = new Label();
            groupBoxCarrierPressureUnits = new GroupBox();
            radioButtonCarrierPressureUnitskPa = new RadioButton();
            radioButtonCarrierPressureUnitsPSI = new RadioButton();
            tabPagePorts = new TabPage();
            groupBoxGCInterface = new GroupBox();
            checkBoxUseUnity1Harness = new CheckBox();
            groupBoxGCStop = new GroupBox();
            radioButtonGCStopLow = new RadioButton();
            radioButtonGCStopHigh = new RadioButton();
            groupBoxGCStart = new GroupBox();
            radioButtonGCStartLow = new RadioButton();
            radioButtonGCStartHigh = new RadioButton();
            groupBoxCommsPort = new GroupBox();
            comboBoxCommsPort1 = new ComboBox();
            labelCommsPort1 = new Label();
            tabPageConfiguration = new TabPage();
            tabPageFlowControl = new TabPage();
            btnCancel = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();

            tabOptions.SuspendLayout();
            tabPageGas.SuspendLayout();
            tabPageDefaultLimits.SuspendLayout();
            groupBoxCarrier.SuspendLayout();
            groupBoxCarrierPressureUnits.SuspendLayout();
            tabPagePorts.SuspendLayout();
            groupBoxGCInterface.SuspendLayout();
            groupBoxGCStop.SuspendLayout();
            groupBoxGCStart.SuspendLayout();
            groupBoxCommsPort.SuspendLayout();
            SuspendLayout();
            
            //
            // tabOptions
            //
            tabOptions.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            tabOptions.Controls.Add(tabPageGas);
            tabOptions.Controls.Add(tabPagePorts);
            tabOptions.Controls.Add(tabPageConfiguration);
            tabOptions.Controls.Add(tabPageFlowControl);
            tabOptions.Location = new Point(3, 3);
            tabOptions.Name = "tabOptions";
            tabOptions.SelectedIndex = 0;
            tabOptions.Size = new Size(549, 418);
            tabOptions.TabIndex = 0;

            //
            //tabPageGas
            //
            tabPageGas.Controls.Add(groupBoxCarrier);
            tabPageGas.Location = new Point(4, 22);
            tabPageGas.Name = "tabPageGas";
            tabPageGas.Padding = new Padding(3);
            tabPageGas.Size = new Size(541, 421);
            tabPageGas.TabIndex = 1;
            tabPageGas.Text = "Gas";
            tabPageGas.UseVisualStyleBackColor = true;

            //
            // tabPageDefaultLimits
            //
            tabPageDefaultLimits.Controls.Add(grdDefaultLimits);
            tabPageDefaultLimits.Location = new Point(4, 22);
            tabPageDefaultLimits.Name = TABDEFAULTLIMITS;
            tabPageDefaultLimits.Padding = new Padding(3);
            tabPageDefaultLimits.Size = new Size(541, 421);
            tabPageDefaultLimits.TabIndex = 5;
            tabPageDefaultLimits.Text = Localization.LocalizeString(MsgIds.TabDefaultLimits_Text);
            tabPageDefaultLimits.UseVisualStyleBackColor = true;
            tabPageDefaultLimits.AutoScroll = true;

            //
            // grdDefaultLimits
            //
            grdDefaultLimits.Cols = new Control[] { lblItem, lblAbsLow, updnLowerLimit, updnUpperLimit, lblAbsHigh, updnDefault };
            grdDefaultLimits.FillCol = 0;
            grdDefaultLimits.HeaderAlign = new ContentAlignment[] {
				ContentAlignment.TopLeft,
				ContentAlignment.MiddleCenter,
				ContentAlignment.MiddleRight,
				ContentAlignment.MiddleRight,
				ContentAlignment.MiddleCenter,
				ContentAlignment.MiddleRight};
            grdDefaultLimits.HeaderFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point,
((byte)(0)));
            grdDefaultLimits.Headers = new string[] {
				Localization.LocalizeString(MsgIds.Item_Text),
				Localization.LocalizeString(MsgIds.AbsLow_Text),
				Localization.LocalizeString(MsgIds.LowerLimit_Text),
				Localization.LocalizeString(MsgIds.UpperLimit_Text),
				Localization.LocalizeString(MsgIds.AbsHigh_Text),
				Localization.LocalizeString(MsgIds.Default_Text)};
            grdDefaultLimits.Location = new Point(4, 26);
            grdDefaultLimits.LockEnabled = false;
            grdDefaultLimits.Margin = new Padding(0);
            grdDefaultLimits.Name = GRIDDEFAULTLIMITS;
            grdDefaultLimits.ReadOnly = false;
            grdDefaultLimits.Size = new Size(521, 350);
            grdDefaultLimits.TabIndex = 1;
            grdDefaultLimits.CellValueChanged += On_grdDefaultLimitsValueChanged;
            grdDefaultLimits.CellValidating += OnCellValidating;
            //
            // header controls
            //
            lblItem.Name = ITEM;
            lblItem.Size = new Size(10, 10);
            lblItem.TabIndex = 0;
            lblItem.Text = ITEM;
            lblAbsLow.Anchor = (AnchorStyles.Right);
            lblAbsLow.Name = ABSLOW;
            lblAbsLow.TabIndex = 1;
            lblAbsLow.Text = ABSLOW;
            updnLowerLimit.DecimalPlaces = 1;
            updnLowerLimit.Maximum = 1000000.0;
            updnLowerLimit.Minimum = 0.0;
            updnLowerLimit.MinimumSize = new Size(60, 35);
            updnLowerLimit.Name = LOWERLIMIT;
            updnLowerLimit.Size = new Size(60, 35);
            updnLowerLimit.Text = LOWERLIMIT;
            updnLowerLimit.TabIndex = 1;
            updnLowerLimit.Value = 0.0;
            updnLowerLimit.Enabled = true;
            updnUpperLimit.DecimalPlaces = 1;
            updnUpperLimit.Maximum = 1000000.0;
            updnUpperLimit.Minimum = 0.0;
            updnUpperLimit.MinimumSize = new Size(60, 35);
            updnUpperLimit.Name = UPPERLIMIT;
            updnUpperLimit.Size = new Size(60, 35);
            updnUpperLimit.Text = UPPERLIMIT;
            updnUpperLimit.TabIndex = 2;
            updnUpperLimit.Value = 0.0;
            updnUpperLimit.Enabled = true;
            lblAbsHigh.Anchor = ( AnchorStyles.Right);
            lblAbsHigh.Name = ABSHIGH;
            lblAbsHigh.TabIndex = 3;
            lblAbsHigh.Text = ABSHIGH;
            updnDefault.DecimalPlaces = 1;
            updnDefault.Maximum = 1000000.0;
            updnDefault.Minimum = 0.0;
            updnDefault.MinimumSize = new Size(60, 35);
            updnDefault.Name = DEFAULT;
            updnDefault.Size = new Size(60, 35);
            updnDefault.Text = DEFAULT;
            updnDefault.TabIndex = 4;
            updnDefault.Value = 0.0;
            updnDefault.Enabled = true;

            //
            //groupBoxCarrier
            //
            groupBoxCarrier.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            groupBoxCarrier.Controls.Add(comboBoxCarrierGas);
            groupBoxCarrier.Controls.Add(labelCarrierGas);
            groupBoxCarrier.Controls.Add(groupBoxCarrierPressureUnits);
            groupBoxCarrier.Location = new Point(6, 6);
            groupBoxCarrier.Name = "groupBoxCarrier";
            groupBoxCarrier.Size = new Size(529, 205);
            groupBoxCarrier.TabIndex = 0;
            groupBoxCarrier.TabStop = false;
            groupBoxCarrier.Text = "Carrier";

            //
            //comboBoxCarrierGas
            //
            comboBoxCarrierGas.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxCarrierGas.FormattingEnabled = true;
            comboBoxCarrierGas.Location = new Point(12, 123);
            comboBoxCarrierGas.Name = "comboBoxCarrierGas";
            comboBoxCarrierGas.Size = new Size(127, 21);
            comboBoxCarrierGas.TabIndex = 2;

            //
            // labelCarrierGas
            //
            labelCarrierGas.AutoSize = true;
            labelCarrierGas.Location = new Point(9, 107);
            labelCarrierGas.Name = "labelCarrierGas";
            labelCarrierGas.Size = new Size(57, 13);
            labelCarrierGas.TabIndex = 1;
            labelCarrierGas.Text = "Carrier gas";

            //
            // groupBoxPressureUnits
            //
            groupBoxCarrierPressureUnits.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            groupBoxCarrierPressureUnits.Controls.Add(radioButtonCarrierPressureUnitskPa);
            groupBoxCarrierPressureUnits.Controls.Add(radioButtonCarrierPressureUnitsPSI);
            groupBoxCarrierPressureUnits.Location = new Point(6, 19);
            groupBoxCarrierPressureUnits.Name =  "groupBoxCarrierPressureUnits";
            groupBoxCarrierPressureUnits.Size = new Size(517, 73);
            groupBoxCarrierPressureUnits.TabIndex = 0;
            groupBoxCarrierPressureUnits.TabStop = false;
            groupBoxCarrierPressureUnits.Text = "Pressure Units";

            //
            //radioButtonCarrierPressureUnitskPa
            //
            radioButtonCarrierPressureUnitskPa.AutoSize = true;
            radioButtonCarrierPressureUnitskPa.Location = new Point(6, 42);
            radioButtonCarrierPressureUnitskPa.Name = "radioButtonCarrierPressureUnitskPa";
            radioButtonCarrierPressureUnitskPa.Size = new Size(44, 17);
            radioButtonCarrierPressureUnitskPa.TabIndex = 1;
            radioButtonCarrierPressureUnitskPa.TabStop = true;
            radioButtonCarrierPressureUnitskPa.Text = "kPa";
            radioButtonCarrierPressureUnitskPa.UseVisualStyleBackColor = true;


            //
            //radioButtonCarrierPressureUnitsPSI
            //
            radioButtonCarrierPressureUnitsPSI.AutoSize = true;
            radioButtonCarrierPressureUnitsPSI.Location = new Point(6, 19);
            radioButtonCarrierPressureUnitsPSI.Name = "radioButtonCarrierPressureUnitsPSI";
            radioButtonCarrierPressureUnitsPSI.Size = new Size(42, 17);
            radioButtonCarrierPressureUnitsPSI.TabIndex = 0;
            radioButtonCarrierPressureUnitsPSI.TabStop = true;
            radioButtonCarrierPressureUnitsPSI.Text = "PSI";
            radioButtonCarrierPressureUnitsPSI.UseVisualStyleBackColor = true;

            //
            // tabPagePorts
            //
            tabPagePorts.Controls.Add(groupBoxGCInterface);
            tabPagePorts.Controls.Add(groupBoxCommsPort);
            tabPagePorts.Location =  new Point(4, 22);
            tabPagePorts.Name = "tabPagePorts";
            tabPagePorts.Padding =  new Padding(3);
            tabPagePorts.Size =  new Size(541, 421);
            tabPagePorts.TabIndex = 3;
            tabPagePorts.Text = "Ports";
            tabPagePorts.UseVisualStyleBackColor = true;

            //
            //groupBoxGCInterface
            //
            groupBoxGCInterface.Anchor =  ((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right);
            groupBoxGCInterface.Controls.Add(checkBoxUseUnity1Harness);
            groupBoxGCInterface.Controls.Add(groupBoxGCStop);
            groupBoxGCInterface.Controls.Add(groupBoxGCStart);
            groupBoxGCInterface.Location =  new Point(6, 123);
            groupBoxGCInterface.Name = "groupBoxGCInterface";
            groupBoxGCInterface.Size =  new Size(529, 143);
            groupBoxGCInterface.TabIndex = 1;
            groupBoxGCInterface.TabStop = false;
            groupBoxGCInterface.Text = "GC Interface Logic";

            //
            // checkBoxUseUnity1Harness
            //
            checkBoxUseUnity1Harness.AutoSize = true;
            checkBoxUseUnity1Harness.Location =  new Point(6, 110);
            checkBoxUseUnity1Harness.Name = "checkBoxUseUnity1Harness";
            checkBoxUseUnity1Harness.Size =  new Size(173, 17);
            checkBoxUseUnity1Harness.TabIndex = 2;
            checkBoxUseUnity1Harness.Text = "Use Unity2 with Unity1 harness";
            checkBoxUseUnity1Harness.UseVisualStyleBackColor = true;

            //
            // groupBoxGCStop
            //
            groupBoxGCStop.Anchor =  (AnchorStyles.Top | AnchorStyles.Right);
            groupBoxGCStop.Controls.Add(radioButtonGCStopLow);
            groupBoxGCStop.Controls.Add(radioButtonGCStopHigh);
            groupBoxGCStop.Location =  new Point(337, 19);
            groupBoxGCStop.Name = "groupBoxGCStop";
            groupBoxGCStop.Size =  new Size(186, 75);
            groupBoxGCStop.TabIndex = 0;
            groupBoxGCStop.TabStop = false;
            groupBoxGCStop.Text = "GC Stop (In)";

            //
            // radioButtonGCStopLow
            //
            radioButtonGCStopLow.AutoSize = true;
            radioButtonGCStopLow.Location =  new Point(6, 42);
            radioButtonGCStopLow.Name = "radioButtonGCStopLow";
            radioButtonGCStopLow.Size =  new Size(100, 17);
            radioButtonGCStopLow.TabIndex = 1;
            radioButtonGCStopLow.TabStop = true;
            radioButtonGCStopLow.Text = "Closed = Ready";
            radioButtonGCStopLow.UseVisualStyleBackColor = true;

            //
            // radioButtonGCStopHigh
            //
            radioButtonGCStopHigh.AutoSize = true;
            radioButtonGCStopHigh.Location =  new Point(6, 19);
            radioButtonGCStopHigh.Name = "radioButtonGCStopHigh";
            radioButtonGCStopHigh.Size =  new Size(94, 17);
            radioButtonGCStopHigh.TabIndex = 0;
            radioButtonGCStopHigh.TabStop = true;
            radioButtonGCStopHigh.Text = "Open = Ready";
            radioButtonGCStopHigh.UseVisualStyleBackColor = true;


            //
            // groupBoxGCStart
            //
            groupBoxGCStart.Controls.Add(radioButtonGCStartLow);
            groupBoxGCStart.Controls.Add(radioButtonGCStartHigh);
            groupBoxGCStart.Location =  new Point(6, 19);
            groupBoxGCStart.Name = "groupBoxGCStart";
            groupBoxGCStart.Size =  new Size(186, 75);
            groupBoxGCStart.TabIndex = 0;
            groupBoxGCStart.TabStop = false;
            groupBoxGCStart.Text = "GC Start (Out)";

            //
            // radioButtonGCStartLow
            //
            radioButtonGCStartLow.AutoSize = true;
            radioButtonGCStartLow.Location =  new Point(6, 42);
            radioButtonGCStartLow.Name = "radioButtonGCStartLow";
            radioButtonGCStartLow.Size =  new Size(91, 17);
            radioButtonGCStartLow.TabIndex = 1;
            radioButtonGCStartLow.TabStop = true;
            radioButtonGCStartLow.Text = "Closed = Start";
            radioButtonGCStartLow.UseVisualStyleBackColor = true;

            //
            // radioButtonGCStartHigh
            //
            radioButtonGCStartHigh.AutoSize = true;
            radioButtonGCStartHigh.Location =  new Point(6, 19);
            radioButtonGCStartHigh.Name = "radioButtonGCStartHigh";
            radioButtonGCStartHigh.Size =  new Size(85, 17);
            radioButtonGCStartHigh.TabIndex = 0;
            radioButtonGCStartHigh.TabStop = true;
            radioButtonGCStartHigh.Text = "Open = Start";
            radioButtonGCStartHigh.UseVisualStyleBackColor = true;

            //
            // groupBoxCommsPort
            //
            groupBoxCommsPort.Anchor =  (AnchorStyles.Top | AnchorStyles.Left) 
               | AnchorStyles.Right;
            groupBoxCommsPort.Controls.Add(comboBoxCommsPort1);
            groupBoxCommsPort.Controls.Add(labelCommsPort1);
            groupBoxCommsPort.Location =  new Point(6, 6);
            groupBoxCommsPort.Name = "groupBoxCommsPort";
            groupBoxCommsPort.Size =  new Size(529, 111);
            groupBoxCommsPort.TabIndex = 0;
            groupBoxCommsPort.TabStop = false;
            groupBoxCommsPort.Text = "Communications Ports";

            //
            // comboBoxCommsPort1
            //
            comboBoxCommsPort1.DropDownStyle =  ComboBoxStyle.DropDownList;
            comboBoxCommsPort1.FormattingEnabled = true;
            comboBoxCommsPort1.Location =  new Point(9, 41);
            comboBoxCommsPort1.Name = "comboPort1";
            comboBoxCommsPort1.Size =  new Size(71, 21);
            comboBoxCommsPort1.TabIndex = 1;

            //
            // labelCommsPort1
            //
            labelCommsPort1.AutoSize = true;
            labelCommsPort1.Location =  new Point(6, 25);
            labelCommsPort1.Name = "labelPort1";
            labelCommsPort1.Size =  new Size(31, 13);
            labelCommsPort1.TabIndex = 0;
            labelCommsPort1.Text = "Unity";

            //
            //tabPageConfiguration
            //
            tabPageConfiguration.AutoScroll = true;
            tabPageConfiguration.Location =  new Point(4, 22);
            tabPageConfiguration.Name = "tabPageConfiguration";
            tabPageConfiguration.Padding =  new Padding(3);
            tabPageConfiguration.Size =  new Size(541, 421);
            tabPageConfiguration.TabIndex = 4;
            tabPageConfiguration.Text = "Configuration";
            tabPageConfiguration.UseVisualStyleBackColor = true;

            //
            //tabPageFlowControl
            //
            tabPageFlowControl.Location =  new Point(4, 22);
            tabPageFlowControl.Name = "tabPageFlowControl";
            tabPageFlowControl.Padding =  new Padding(3);
            tabPageFlowControl.Size =  new Size(541, 421);
            tabPageFlowControl.TabIndex = 6;
            tabPageFlowControl.Text = "Flow Control";
            tabPageFlowControl.UseVisualStyleBackColor = true;

            //
            // btnCancel
            //
            btnCancel.Anchor =  (AnchorStyles.Bottom | AnchorStyles.Right);
            btnCancel.DialogResult =  System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location =  new Point(477, 427);
            btnCancel.Name = "btnCancel";
            btnCancel.Size =  new Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;

            //
            // btnOK
            //
            btnOK.Anchor =  (AnchorStyles.Bottom | AnchorStyles.Right);
            btnOK.DialogResult =  System.Windows.Forms.DialogResult.OK;
            btnOK.Location =  new Point(396, 427);
            btnOK.Name = "btnOK";
            btnOK.Size =  new Size(75, 23);
            btnOK.TabIndex = 2;
            btnOK.Text = "Ok";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(OnOKClick);

            //
            // InstrumentSetup
            //
            AutoScaleDimensions =  new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Controls.Add(tabOptions);
            Name = "InstrumentSetup";
            Size =  new Size(555, 453);
            Text = "Bonanza Configuration*";
            Load += OnFormLoad;
            Resize += OnFormResize;
            
            tabOptions.ResumeLayout(false);
            tabOptions.PerformLayout();
            tabPageGas.ResumeLayout(false);
            tabPageGas.PerformLayout();
            tabPageDefaultLimits.ResumeLayout(false);
            tabPageDefaultLimits.PerformLayout();
            groupBoxCarrier.ResumeLayout(false);
            groupBoxCarrier.PerformLayout();
            groupBoxCarrierPressureUnits.ResumeLayout(false);
            groupBoxCarrierPressureUnits.PerformLayout();
            tabPagePorts.ResumeLayout(false);
            tabPagePorts.PerformLayout();
            groupBoxGCInterface.ResumeLayout(false);
            groupBoxGCInterface.PerformLayout();
            groupBoxGCStop.ResumeLayout(false);
            groupBoxGCStop.PerformLayout();
            groupBoxGCStart.ResumeLayout(false);
            groupBoxGCStart.PerformLayout();
            groupBoxCommsPort.ResumeLayout(false);
            groupBoxCommsPort.PerformLayout();
            ResumeLayout(false);
        }
        #region IDisposable Overrides
        /// <summary>
        /// When disposing, the components container is released first, and base.Dispose(true) runs
        /// in the finally block, so the base class is disposed even if releasing the components
        /// throws; the finalizer path calls only base.Dispose(false).
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

        #region controls
        /// <summary>
        /// The two buttons are public, so code outside the control can reach them; btnOK carries
        /// the OnOKClick handler.
        /// </summary>
        public System.Windows.Forms.Button btnCancel;
        public System.Windows.Forms.Button btnOK;
        TabControl tabOptions;
        TabPage tabPageGas;
        TabPage tabPagePorts;
        TabPage tabPageConfiguration;
        TabPage tabPageFlowControl;
        GroupBox groupBoxCarrier;
        ComboBox comboBoxCarrierGas;
        private TabPage tabPageDefaultLimits;
        private GridUsingFlow grdDefaultLimits;
        private Label lblItem;
        private Norrato.TOFDS.UserInterface.NumericDoubleUpDown updnLowerLimit;
        private Label lblAbsLow;
        private Norrato.TOFDS.UserInterface.NumericDoubleUpDown updnUpperLimit;
        private Label lblAbsHigh;
        private Norrato.TOFDS.UserInterface.NumericDoubleUpDown updnDefault;
        private Label labelCarrierGas;
        private GroupBox groupBoxCarrierPressureUnits;
        private RadioButton radioButtonCarrierPressureUnitskPa;
        private RadioButton radioButtonCarrierPressureUnitsPSI;
        private GroupBox groupBoxGCInterface;
        private GroupBox groupBoxCommsPort;
        private ComboBox comboBoxCommsPort1;
        private Label labelCommsPort1;
        private CheckBox checkBoxUseUnity1Harness;
        private GroupBox groupBoxGCStop;
        private RadioButton radioButtonGCStopLow;
        private RadioButton radioButtonGCStopHigh;
        private GroupBox groupBoxGCStart;
        private RadioButton radioButtonGCStartLow;
        private RadioButton radioButtonGCStartHigh;

        /// <summary>
        /// Parameter display that answers GetVariableValue first, holds the parameters that
        /// OnOptionValueChanged checks and OnOKClick saves, and is disposed in Form_Unload.
        /// </summary>
        DynamicParameterDisplay m_objParamDisplay; 
         System.ComponentModel.IContainer components;
        private ToolTip toolTips;
        /// <summary>
        /// Ports (3), Configuration (4) and FlowControl (6) match the TabIndex values that
        /// InitializeComponent gives those pages.
        /// </summary>
        public enum TabPageNumber
        {
            FlowControl = 6,
            Configuration = 4,
            Miscellaneous = 7,
            Reporting = 5,
            Ports = 3,
            Carrier = 2,
            Methods = 1
        };
        #endregion
    }
}
