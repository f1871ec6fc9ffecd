/*
 * Builds the diagnostics symbol device that sits under the main device and keeps the count
 * statistics the diagnostic tests work with. DoInit creates the device, three test objects and
 * then, through CreateDiagnosticDevicePropertiesCommands, two commands, a percentage progress
 * property and 48 count properties. Disconnect, status changes and the end of batch preflight are
 * passed on to each test in m_diagnosticTests, in list order. ClearCounters zeroes all statistics.
 * UpdateCounters adds one Measm and one Ref sample to every wavelength channel whose range holds
 * wvlNm, and LogValueCounters logs the max, average and min values. Sample counts live in int
 * fields, while sums, extremes and averages live in device properties, so ClearCounters resets
 * both together; DoInit must run before any other member, because the test list and all symbols
 * are created there.
 */
using System;

namespace Brimerel.Vanquish.VWD.Modules
{
    using CmHelpers;
    using Mivotor.Torrerix.DDK;
    using Mivotor.Torrerix.Symbols;
    using System.Collections;
    using System.Collections.Generic;

    using Brimerel.Vanquish.VWD.Properties;
    using Vanquish.Utils;
    using VWD;

    /// <summary>
    /// Module for the diagnostics device. The constructor only stores the driver, and all symbol
    /// creation waits for DoInit. DoInit also needs Driver.MainDevice to be set up already, because
    /// the new device is owned by the main device's Device.
    /// </summary>
    internal class ModuleDiagnosticsDevice : Module, Brimerel.Vanquish.Utils.IVanquish_Module
    {
        #region Member
        /// <summary>
        /// DDK handle taken from the driver info in DoInit; it creates the device and is passed to
        /// each diagnostic test.
        /// </summary>
        private IDDK m_ddk;

        #region Diagnostics devices, commands and properties
        // Device
        // Commands for device "hidDiagnostics"
        // Status properties for device "hidDiagnostics"
        // Parameter properties for device "hidDiagnostics"

        private List<DiagnosticsBase> m_diagnosticTests;

        /// <summary>
        /// Command wired to On_Diagnostics_InterlinkInfo, which sends a fixed request over the
        /// communication link.
        /// </summary>
        private ICommand m_cmd_Diagnostics_InterlinkInfo = null;// "InterlinkInfo"
        /// <summary>
        /// Abort command; it only forwards an abort to the firmware while the busy state reports a
        /// running diagnostic.
        /// </summary>
        private ICommand m_cmd_Diagnostics_Abort = null; // "Diagnostics_Abort"
        /// <summary>
        /// Integer progress property bounded to 0..100 and bound to the firmware execution status
        /// token through the parameter queue.
        /// </summary>
        private IIntProperty m_prop_Diagnostics_Progress = null; // "Diagnostics_Progress"

        /// <summary>
        /// Per-channel Measm sample counts. UpdateCounters increments them and divides the
        /// channel's running sum by them to get the average. They are plain fields, not device
        /// properties, so they are neither shown nor logged, and only ClearCounters resets them.
        /// </summary>
        private int m_prop_190_210_Measm_Num = 0;
        private int m_prop_210_250_Measm_Num = 0;
        private int m_prop_250_300_Measm_Num = 0;
        private int m_prop_300_600_Measm_Num = 0;

        /// <summary>
        /// Per-channel Ref sample counts, kept exactly like the Measm counts and raised in the same
        /// channels for the same wvlNm.
        /// </summary>
        private int m_prop_190_210_Ref_Num = 0;
        private int m_prop_210_250_Ref_Num = 0;
        private int m_prop_250_300_Ref_Num = 0;
        private int m_prop_300_600_Ref_Num = 0;

        /// <summary>
        /// Counts for the 400-500 and 500-900 channels, which overlap the 300-600 channel, so a
        /// single sample can raise two counts at once.
        /// </summary>
        private int m_prop_400_500_Measm_Num = 0;
        private int m_prop_500_900_Measm_Num = 0;

        private int m_prop_400_500_Ref_Num = 0;
        private int m_prop_500_900_Ref_Num = 0;

        /// <summary>
        /// Largest single sample per channel. Each starts at 0 after ClearCounters, and a sample
        /// replaces it only when strictly greater.
        /// </summary>
        private IDoubleProperty m_prop_190_210_Measm_Max = null; // "Counts_190_210_Measm_Max" 
        private IDoubleProperty m_prop_210_250_Measm_Max = null; // "Counts_210_250_Measm_Max" 
        private IDoubleProperty m_prop_250_300_Measm_Max = null; // "Counts_250_300_Measm_Max" 
        private IDoubleProperty m_prop_300_600_Measm_Max = null; // "Counts_300_600_Measm_Max" 

        private IDoubleProperty m_prop_190_210_Ref_Max = null; // "Counts_190_210_Ref_Max" 
        private IDoubleProperty m_prop_210_250_Ref_Max = null; // "Counts_210_250_Ref_Max" 
        private IDoubleProperty m_prop_250_300_Ref_Max = null; // "Counts_250_300_Ref_Max" 
        private IDoubleProperty m_prop_300_600_Ref_Max = null; // "Counts_300_600_Ref_Max" 

        private IDoubleProperty m_prop_400_500_Measm_Max = null; // "Counts_400_500_Measm_Max" 
        private IDoubleProperty m_prop_500_900_Measm_Max = null; // "Counts_500_900_Measm_Max" 

        private IDoubleProperty m_prop_400_500_Ref_Max = null; // "Counts_400_500_Ref_Max" 
        private IDoubleProperty m_prop_500_900_Ref_Max = null; // "Counts_500_900_Ref_Max" 

        /// <summary>
        /// Running average per channel, rewritten on every sample as the property sum divided by
        /// the field count.
        /// </summary>
        private IDoubleProperty m_prop_190_210_Measm_Avg = null; // "Counts_190_210_Measm_Avg" 
        private IDoubleProperty m_prop_210_250_Measm_Avg = null; // "Counts_210_250_Measm_Avg" 
        private IDoubleProperty m_prop_250_300_Measm_Avg = null; // "Counts_250_300_Measm_Avg" 
        private IDoubleProperty m_prop_300_600_Measm_Avg = null; // "Counts_300_600_Measm_Avg" 

        private IDoubleProperty m_prop_190_210_Ref_Avg = null; // "Counts_190_210_Ref_Avg" 
        private IDoubleProperty m_prop_210_250_Ref_Avg = null; // "Counts_210_250_Ref_Avg" 
        private IDoubleProperty m_prop_250_300_Ref_Avg = null; // "Counts_250_300_Ref_Avg" 
        private IDoubleProperty m_prop_300_600_Ref_Avg = null; // "Counts_300_600_Ref_Avg" 

        private IDoubleProperty m_prop_400_500_Measm_Avg = null; // "Counts_400_500_Measm_Avg" 
        private IDoubleProperty m_prop_500_900_Measm_Avg = null; // "Counts_500_900_Measm_Avg" 

        private IDoubleProperty m_prop_400_500_Ref_Avg = null; // "Counts_400_500_Ref_Avg" 
        private IDoubleProperty m_prop_500_900_Ref_Avg = null; // "Counts_500_900_Ref_Avg" 

        /// <summary>
        /// Smallest sample per channel. A value of 0.0 marks it as not yet set, so the first sample
        /// after ClearCounters always becomes the minimum.
        /// </summary>
        private IDoubleProperty m_prop_190_210_Measm_Min = null; // "Counts_190_210_Measm_Min" 
        private IDoubleProperty m_prop_210_250_Measm_Min = null; // "Counts_210_250_Measm_Min" 
        private IDoubleProperty m_prop_250_300_Measm_Min = null; // "Counts_250_300_Measm_Min" 
        private IDoubleProperty m_prop_300_600_Measm_Min = null; // "Counts_300_600_Measm_Min" 

        private IDoubleProperty m_prop_190_210_Ref_Min = null; // "Counts_190_210_Ref_Min" 
        private IDoubleProperty m_prop_210_250_Ref_Min = null; // "Counts_210_250_Ref_Min" 
        private IDoubleProperty m_prop_250_300_Ref_Min = null; // "Counts_250_300_Ref_Min" 
        private IDoubleProperty m_prop_300_600_Ref_Min = null; // "Counts_300_600_Ref_Min" 

        private IDoubleProperty m_prop_400_500_Measm_Min = null; // "Counts_400_500_Measm_Min" 
        private IDoubleProperty m_prop_500_900_Measm_Min = null; // "Counts_500_900_Measm_Min" 

        private IDoubleProperty m_prop_400_500_Ref_Min = null; // "Counts_400_500_Ref_Min" 
        private IDoubleProperty m_prop_500_900_Ref_Min = null; // "Counts_500_900_Ref_Min" 

        /// <summary>
        /// Running sums per channel. Unlike the max, average and min properties, these are excluded
        /// from the symbol table.
        /// </summary>
        private IDoubleProperty m_prop_190_210_Measm = null; // "Counts_190_210_Measm" 
        private IDoubleProperty m_prop_210_250_Measm = null; // "Counts_210_250_Measm" 
        private IDoubleProperty m_prop_250_300_Measm = null; // "Counts_250_300_Measm" 
        private IDoubleProperty m_prop_300_600_Measm = null; // "Counts_300_600_Measm" 

        private IDoubleProperty m_prop_190_210_Ref = null; // "Counts_190_210_Ref" 
        private IDoubleProperty m_prop_210_250_Ref = null; // "Counts_210_250_Ref" 
        private IDoubleProperty m_prop_250_300_Ref = null; // "Counts_250_300_Ref" 
        private IDoubleProperty m_prop_300_600_Ref = null; // "Counts_300_600_Ref" 

        private IDoubleProperty m_prop_400_500_Measm = null; // "Counts_400_500_Measm" 
        private IDoubleProperty m_prop_500_900_Measm = null; // "Counts_500_900_Measm" 

        private IDoubleProperty m_prop_400_500_Ref = null; // "Counts_400_500_Ref" 
        private IDoubleProperty m_prop_500_900_Ref = null; // "Counts_500_900_Ref" 
        #endregion
        #endregion

        #region Public Properties
        /// <summary>
        /// Communication link handed in through DoInit; On_Diagnostics_InterlinkInfo sends over it.
        /// </summary>
        internal Brimerel.Vanquish.Utils.IVanquish_CommunicationLink CommLink
        {
            get { return m_CommLink; }
        }

        /// <summary>
        /// The diagnostics symbol device created in DoInit and owned by the main device's symbol
        /// device; all commands and properties of this module hang on it.
        /// </summary>
        internal Mivotor.Torrerix.Symbols.IDevice Device { get; private set; }
        /// <summary>
        /// Driver given to the constructor; its MainDevice supplies the owner device and carries
        /// the firmware abort token.
        /// </summary>
        internal Driver Driver { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the driver; no device, command, property or test exists until DoInit runs.
        /// </summary>
        public ModuleDiagnosticsDevice(Driver driver)
        {
            Driver = driver;
        }
        #endregion

        #region Methods

        #region Public members
        /// <summary>
        /// Each test disconnects first, in list order, then the base module; the test list must
        /// already exist.
        /// </summary>
        public override bool Disconnect()
        {
            foreach (var test in m_diagnosticTests)
            {
                test.Disconnect();
            }
            return base.Disconnect();
        }

        /// <summary>
        /// Returns a fixed name, independent of the configured device name built in DoInit.
        /// </summary>
        public override string ModuleName()
        {
            return "DiagnosticDevice";
        }

        /// <summary>Das Ereignis wird bei einem Statuswechsel eines Moduls ausgelöst. 
        /// Für jedes Modul wird eine Statusvariable geführt, über die der Statuswechsel im Treiber weiter verarbeitet wird.
        /// Für den Modulstatus gelten die gleichen Regelungen wie für den Gerätestatus. </summary>
        /// <param name="package">VanquishCommPackage: wird von den Geräten als Argument mitgegeben, wenn die Statusvariable gesetzt wird.
        /// Das Package enthält den Statusnamen und den Wert der Statusvariablen.</param>
        public void OnStatusChange(Brimerel.Vanquish.Utils.VanquishCommPackage package)
        {
            // The base handling runs first, then every test receives the same package in list
            // order.
            base.OnStatusChange(package);

            foreach (var test in m_diagnosticTests)
            {
                test.OnStatusChange(package);
            }
        }

        /// <summary>
        /// Collects the internal symbol names of all entries in the parameter queue, in queue order
        /// and each name only once; an empty queue yields an empty list.
        /// </summary>
        internal override System.Collections.ArrayList GetListFWPropertiesMappedToVanquishProperties()
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();   //names of firmware tokens, that are mapped to Vanquish_Members
            foreach (Brimerel.Vanquish.Utils.IVanquish_Property vProp in m_ParameterQueue)
            {
                // Several properties bound to the same firmware token produce a single entry.
                if (!list.Contains(vProp.InternalSymbolName))
                {
                    list.Add(vProp.InternalSymbolName);
                }
            }
            return list;
        }
        #endregion  //public members
        #region Protected members
        /// <summary>
        /// Stores the DDK, driver info and link, creates fresh parameter and module queues, creates
        /// the device and attaches it under the main device. It then builds the test list and
        /// finally creates the commands and properties. Property creation works on Device, so it
        /// has to follow CreateDevice.
        /// </summary>
        protected override void DoInit(Brimerel.Vanquish.Utils.IDriverInfo driverInfo, Brimerel.Vanquish.Utils.IVanquish_CommunicationLink commLink, Mivotor.Torrerix.Symbols.IDevice owner)
        {
            m_ddk = driverInfo.DDK;
            // The cast yields null when the driver info is not an IVWDDriverInfo; deviceName then
            // stays empty and CreateDevice receives an empty name.
            m_DriverInfo = driverInfo as IVWDDriverInfo;
            m_CommLink = commLink;
            m_ParameterQueue = new Queue<Brimerel.Vanquish.Utils.IVanquish_Property>();
            m_ModuleQueue = new Queue<Brimerel.Vanquish.Utils.IVanquish_Module>();

            string deviceName = string.Empty;
            if (m_DriverInfo != null)
            {
                // The name is the configured name of MainDevice plus the suffix _Diagnostics; a
                // main device configured as X gives X_Diagnostics.
                deviceName = m_DriverInfo.Cfg.GetDeviceName("MainDevice") + "_Diagnostics";
            }

            Device = m_ddk.CreateDevice(deviceName, global::Brimerel.Vanquish.VWD.Properties.Resources.hidDiagnostics);

            // Makes this device a child of the main device's symbol device, so Driver.MainDevice
            // must be initialized before this module.
            Device.SetOwner(Driver.MainDevice.Device);
            Device.AuditLevel = AuditLevel.RunCommandSetMonit;
            // When batch preflight ends, Device_OnBatchPreflightEnd runs each test's ready check.
            Device.OnBatchPreflightEnd += Device_OnBatchPreflightEnd;

            // add shortcuts 
            m_MainDevice = this.Driver.MainDevice;

            // The tests are kept in this order, and Disconnect, OnStatusChange and the preflight
            // ready check visit them in the same order.
            m_diagnosticTests = new List<DiagnosticsBase>();
            m_diagnosticTests.Add(new DiagnosticsIntensityTest(m_ddk, this));
            m_diagnosticTests.Add(new DiagnosticsShutterMotorTest(m_ddk, this));
            m_diagnosticTests.Add(new DiagnosticsGratingMotorTest(m_ddk, this));

            // Must follow CreateDevice, since every command and property is created on Device.
            CreateDiagnosticDevicePropertiesCommands();
        }

        /// <summary>
        /// Calls ReadyCheck on each test in list order; the event arguments are not used.
        /// </summary>
        private void Device_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            foreach (var test in m_diagnosticTests)
            {
                test.ReadyCheck();
            }
        }
        #endregion  //protected members

        #region Private members
        /// <summary>
        /// Creates the two commands, the progress property and 48 count properties: for six
        /// channels and the two data kinds Measm and Ref, one sum, max, average and min each (6 x 2
        /// x 4 = 48). All count properties share one double type with range 0 to 999999.9 and the
        /// count unit.
        /// </summary>
        private void CreateDiagnosticDevicePropertiesCommands()
        {
            // Used only to look up the physical unit names for the percent and count types.
            UnitConversion convert = new UnitConversion();

            // Diagnostics functions and properties

            m_cmd_Diagnostics_InterlinkInfo = Device.CreateCommand("InterlinkInfo", global::Brimerel.Vanquish.VWD.Properties.Resources.hidDiagnostics_InterlinkInfo);
            m_cmd_Diagnostics_InterlinkInfo.OnCommand += On_Diagnostics_InterlinkInfo;
            m_cmd_Diagnostics_InterlinkInfo.AuditLevel = AuditLevel.Audit;

            m_cmd_Diagnostics_Abort = Device.CreateCommand("Diagnostics_Abort", Resources.hidDiagnostics_Abort);
            m_cmd_Diagnostics_Abort.OnCommand += On_Diagnostics_Abort;
            // Both commands run at the Audit level.
            m_cmd_Diagnostics_Abort.AuditLevel = AuditLevel.Audit;
            // Marks the abort command with the abort attribute from
            // CmHelpers.AttachCMDiagnosticsAttributes.
            CmHelpers.AttachCMDiagnosticsAttributes.AddAbortCommandAttribute((ISymbol)m_cmd_Diagnostics_Abort);

            // Progress is an integer from 0 to 100 with the percent unit.
            ITypeInt typeIntPercentage = DDK.CreateInt(0, 100);
            typeIntPercentage.Unit = convert.PhysUnitName(UnitConversion.PhysUnitEnum.percent);
            m_prop_Diagnostics_Progress = Device.CreateProperty("Diagnostics_Progress", Resources.hidDiagnostics_Progress, typeIntPercentage);

            // Binds the progress property to the firmware token found under
            // Diagnostics_ExecutionStatus in the diagnostics token table.
            AttachSymbolToPropertyQueue(new VwdPropertyInt(m_prop_Diagnostics_Progress), FwTokens.DiagnosticsFwToken["Diagnostics_ExecutionStatus"], true, false);

            // One type object serves all 48 count properties, so a change to its range or unit
            // applies to all of them.
            ITypeDouble type_190_210 = DDK.CreateDouble(0.0, 999999.9, 0);
            type_190_210.Unit = convert.PhysUnitName(UnitConversion.PhysUnitEnum.count);

            // The sum properties get the Custom audit level and are kept out of the symbol table.
            m_prop_190_210_Measm = Device.CreateProperty("Counts_190_210_Measm", Resources.hidCounts_190_210_Measm, type_190_210);
            m_prop_190_210_Measm.AuditLevel = AuditLevel.Custom;
            m_prop_190_210_Measm.ExcludeFromSymbolTable = true;
            m_prop_210_250_Measm = Device.CreateProperty("Counts_210_250_Measm", Resources.hidCounts_210_250_Measm, type_190_210);
            m_prop_210_250_Measm.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Measm.ExcludeFromSymbolTable = true;
            m_prop_250_300_Measm = Device.CreateProperty("Counts_250_300_Measm", Resources.hidCounts_250_300_Measm, type_190_210);
            m_prop_250_300_Measm.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Measm.ExcludeFromSymbolTable = true;
            m_prop_300_600_Measm = Device.CreateProperty("Counts_300_600_Measm", Resources.hidCounts_300_600_Measm, type_190_210);
            m_prop_300_600_Measm.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Measm.ExcludeFromSymbolTable = true;

            m_prop_190_210_Ref = Device.CreateProperty("Counts_190_210_Ref", Resources.hidCounts_190_210_Ref, type_190_210);
            m_prop_190_210_Ref.AuditLevel = AuditLevel.Custom;
            m_prop_190_210_Ref.ExcludeFromSymbolTable = true;
            m_prop_210_250_Ref = Device.CreateProperty("Counts_210_250_Ref", Resources.hidCounts_210_250_Ref, type_190_210);
            m_prop_210_250_Ref.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Ref.ExcludeFromSymbolTable = true;
            m_prop_250_300_Ref = Device.CreateProperty("Counts_250_300_Ref", Resources.hidCounts_250_300_Ref, type_190_210);
            m_prop_250_300_Ref.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Ref.ExcludeFromSymbolTable = true;
            m_prop_300_600_Ref = Device.CreateProperty("Counts_300_600_Ref", Resources.hidCounts_300_600_Ref, type_190_210);
            m_prop_300_600_Ref.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Ref.ExcludeFromSymbolTable = true;

            m_prop_400_500_Measm = Device.CreateProperty("Counts_400_500_Measm", Resources.hidCounts_400_500_Measm, type_190_210);
            m_prop_400_500_Measm.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Measm.ExcludeFromSymbolTable = true;
            m_prop_500_900_Measm = Device.CreateProperty("Counts_500_900_Measm", Resources.hidCounts_500_900_Measm, type_190_210);
            m_prop_500_900_Measm.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Measm.ExcludeFromSymbolTable = true;

            m_prop_400_500_Ref = Device.CreateProperty("Counts_400_500_Ref", Resources.hidCounts_400_500_Ref, type_190_210);
            m_prop_400_500_Ref.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Ref.ExcludeFromSymbolTable = true;
            m_prop_500_900_Ref = Device.CreateProperty("Counts_500_900_Ref", Resources.hidCounts_500_900_Ref, type_190_210);
            m_prop_500_900_Ref.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Ref.ExcludeFromSymbolTable = true;

            // The max, average and min properties reuse the help text of the matching sum
            // property, stay in the symbol table and only get the Custom audit level.
            m_prop_190_210_Measm_Max = Device.CreateProperty("Counts_190_210_Measm_Max", Resources.hidCounts_190_210_Measm, type_190_210);
            m_prop_190_210_Measm_Max.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Measm_Max = Device.CreateProperty("Counts_210_250_Measm_Max", Resources.hidCounts_210_250_Measm, type_190_210);
            m_prop_210_250_Measm_Max.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Measm_Max = Device.CreateProperty("Counts_250_300_Measm_Max", Resources.hidCounts_250_300_Measm, type_190_210);
            m_prop_250_300_Measm_Max.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Measm_Max = Device.CreateProperty("Counts_300_600_Measm_Max", Resources.hidCounts_300_600_Measm, type_190_210);
            m_prop_300_600_Measm_Max.AuditLevel = AuditLevel.Custom;
            m_prop_190_210_Ref_Max = Device.CreateProperty("Counts_190_210_Ref_Max", Resources.hidCounts_190_210_Ref, type_190_210);
            m_prop_190_210_Ref_Max.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Ref_Max = Device.CreateProperty("Counts_210_250_Ref_Max", Resources.hidCounts_210_250_Ref, type_190_210);
            m_prop_210_250_Ref_Max.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Ref_Max = Device.CreateProperty("Counts_250_300_Ref_Max", Resources.hidCounts_250_300_Ref, type_190_210);
            m_prop_250_300_Ref_Max.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Ref_Max = Device.CreateProperty("Counts_300_600_Ref_Max", Resources.hidCounts_300_600_Ref, type_190_210);
            m_prop_300_600_Ref_Max.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Measm_Max = Device.CreateProperty("Counts_400_500_Measm_Max", Resources.hidCounts_400_500_Measm, type_190_210);
            m_prop_400_500_Measm_Max.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Measm_Max = Device.CreateProperty("Counts_500_900_Measm_Max", Resources.hidCounts_500_900_Measm, type_190_210);
            m_prop_500_900_Measm_Max.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Ref_Max = Device.CreateProperty("Counts_400_500_Ref_Max", Resources.hidCounts_400_500_Ref, type_190_210);
            m_prop_400_500_Ref_Max.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Ref_Max = Device.CreateProperty("Counts_500_900_Ref_Max", Resources.hidCounts_500_900_Ref, type_190_210);
            m_prop_500_900_Ref_Max.AuditLevel = AuditLevel.Custom;
            m_prop_190_210_Measm_Avg = Device.CreateProperty("Counts_190_210_Measm_Avg", Resources.hidCounts_190_210_Measm, type_190_210);
            m_prop_190_210_Measm_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Measm_Avg = Device.CreateProperty("Counts_210_250_Measm_Avg", Resources.hidCounts_210_250_Measm, type_190_210);
            m_prop_210_250_Measm_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Measm_Avg = Device.CreateProperty("Counts_250_300_Measm_Avg", Resources.hidCounts_250_300_Measm, type_190_210);
            m_prop_250_300_Measm_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Measm_Avg = Device.CreateProperty("Counts_300_600_Measm_Avg", Resources.hidCounts_300_600_Measm, type_190_210);
            m_prop_300_600_Measm_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_190_210_Ref_Avg = Device.CreateProperty("Counts_190_210_Ref_Avg", Resources.hidCounts_190_210_Ref, type_190_210);
            m_prop_190_210_Ref_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Ref_Avg = Device.CreateProperty("Counts_210_250_Ref_Avg", Resources.hidCounts_210_250_Ref, type_190_210);
            m_prop_210_250_Ref_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Ref_Avg = Device.CreateProperty("Counts_250_300_Ref_Avg", Resources.hidCounts_250_300_Ref, type_190_210);
            m_prop_250_300_Ref_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Ref_Avg = Device.CreateProperty("Counts_300_600_Ref_Avg", Resources.hidCounts_300_600_Ref, type_190_210);
            m_prop_300_600_Ref_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Measm_Avg = Device.CreateProperty("Counts_400_500_Measm_Avg", Resources.hidCounts_400_500_Measm, type_190_210);
            m_prop_400_500_Measm_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Measm_Avg = Device.CreateProperty("Counts_500_900_Measm_Avg", Resources.hidCounts_500_900_Measm, type_190_210);
            m_prop_500_900_Measm_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Ref_Avg = Device.CreateProperty("Counts_400_500_Ref_Avg", Resources.hidCounts_400_500_Ref, type_190_210);
            m_prop_400_500_Ref_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Ref_Avg = Device.CreateProperty("Counts_500_900_Ref_Avg", Resources.hidCounts_500_900_Ref, type_190_210);
            m_prop_500_900_Ref_Avg.AuditLevel = AuditLevel.Custom;
            m_prop_190_210_Measm_Min = Device.CreateProperty("Counts_190_210_Measm_Min", Resources.hidCounts_190_210_Measm, type_190_210);
            m_prop_190_210_Measm_Min.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Measm_Min = Device.CreateProperty("Counts_210_250_Measm_Min", Resources.hidCounts_210_250_Measm, type_190_210);
            m_prop_210_250_Measm_Min.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Measm_Min = Device.CreateProperty("Counts_250_300_Measm_Min", Resources.hidCounts_250_300_Measm, type_190_210);
            m_prop_250_300_Measm_Min.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Measm_Min = Device.CreateProperty("Counts_300_600_Measm_Min", Resources.hidCounts_300_600_Measm, type_190_210);
            m_prop_300_600_Measm_Min.AuditLevel = AuditLevel.Custom;
            m_prop_190_210_Ref_Min = Device.CreateProperty("Counts_190_210_Ref_Min", Resources.hidCounts_190_210_Ref, type_190_210);
            m_prop_190_210_Ref_Min.AuditLevel = AuditLevel.Custom;
            m_prop_210_250_Ref_Min = Device.CreateProperty("Counts_210_250_Ref_Min", Resources.hidCounts_210_250_Ref, type_190_210);
            m_prop_210_250_Ref_Min.AuditLevel = AuditLevel.Custom;
            m_prop_250_300_Ref_Min = Device.CreateProperty("Counts_250_300_Ref_Min", Resources.hidCounts_250_300_Ref, type_190_210);
            m_prop_250_300_Ref_Min.AuditLevel = AuditLevel.Custom;
            m_prop_300_600_Ref_Min = Device.CreateProperty("Counts_300_600_Ref_Min", Resources.hidCounts_300_600_Ref, type_190_210);
            m_prop_300_600_Ref_Min.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Measm_Min = Device.CreateProperty("Counts_400_500_Measm_Min", Resources.hidCounts_400_500_Measm, type_190_210);
            m_prop_400_500_Measm_Min.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Measm_Min = Device.CreateProperty("Counts_500_900_Measm_Min", Resources.hidCounts_500_900_Measm, type_190_210);
            m_prop_500_900_Measm_Min.AuditLevel = AuditLevel.Custom;
            m_prop_400_500_Ref_Min = Device.CreateProperty("Counts_400_500_Ref_Min", Resources.hidCounts_400_500_Ref, type_190_210);
            m_prop_400_500_Ref_Min.AuditLevel = AuditLevel.Custom;
            m_prop_500_900_Ref_Min = Device.CreateProperty("Counts_500_900_Ref_Min", Resources.hidCounts_500_900_Ref, type_190_210);
            m_prop_500_900_Ref_Min.AuditLevel = AuditLevel.Custom;
        }

        /// <summary>
        /// Sends the fixed request Interlink.Info=1 over the communication link, whether or not a
        /// diagnostic is running.
        /// </summary>
        private void On_Diagnostics_InterlinkInfo(Mivotor.Torrerix.Symbols.CommandEventArgs e)
        {
            m_CommLink.TaskSend(new VanquishCommPackage("Interlink.Info=1"));
        }

        private void On_Diagnostics_Abort(CommandEventArgs e)
        {
            // Reads the shared busy state singleton to see whether the DiagnosticsInProgress flag
            // is set.
            VanquishVWD_BusyState busyState = VanquishVWD_BusyState.GetSingletonInstance();

            if (busyState.IsBusy(BusyFlag.DiagnosticsInProgress))
            {
                // The firmware abort token goes through the main device, not through this module's
                // link.
                Driver.MainDevice.TaskSend(FwTokens.DiagnosticsFwToken["Diagnostics_Abort"]);
            }
            else
            {
                // Without a running diagnostic, nothing reaches the firmware; an audit message at
                // level Max reports that no test is running.
                Device.AuditMessage(AuditLevel.Max, Resources.err_DiagnosticTestNotRunning);
            }
        }
        #region internal methods for calculation
        /// <summary>
        /// Adds one sample pair to every channel whose half-open range [low, high) contains wvlNm.
        /// The 300-600 channel overlaps 400-500 and 500-900, so a wvlNm of 450 updates 300-600 and
        /// 400-500, a wvlNm of 550 updates 300-600 and 500-900, and 210 falls only in 210-250. A
        /// wvlNm below 190, or at 900 and above, changes nothing. Measm and Ref statistics are
        /// updated independently, and the statistics build up across calls until ClearCounters.
        /// </summary>
        internal void UpdateCounters(double wvlNm, double measmDataSum, double refDataSum)
        {
            // Each sum argument is used as one sample value, unchanged.
            double measmData = measmDataSum;
            double refData = refDataSum;

            // Measm channels come first; the Ref channels below repeat the same steps on refData.
            if (190 <= wvlNm && wvlNm < 210)
            {
                //---- 190-210 channel
                m_prop_190_210_Measm_Num++;
                // The sum is read back from the property and written again, so the property itself
                // holds the running total.
                m_prop_190_210_Measm.Update(m_prop_190_210_Measm.Value + measmData);
                // Only a strictly greater sample replaces the maximum; after a reset to 0, the
                // first positive sample becomes the maximum.
                if (measmData > m_prop_190_210_Measm_Max.Value)
                {
                    m_prop_190_210_Measm_Max.Update(measmData);
                }

                // A minimum of 0.0 counts as unset, so the sample is taken as is. After
                // ClearCounters, samples 100 and then 300 give a minimum of 100, because 300 is
                // not below 100.
                if (m_prop_190_210_Measm_Min.Value == 0.0)
                {
                    m_prop_190_210_Measm_Min.Update(measmData);
                }

                // Normal minimum update once a nonzero minimum is in place.
                if (measmData < m_prop_190_210_Measm_Min.Value)
                {
                    m_prop_190_210_Measm_Min.Update(measmData);
                }

                // The count was incremented above and is at least 1 here, so the division never
                // divides by zero. Samples 100 and 300 give sum 400, count 2 and average 200.
                m_prop_190_210_Measm_Avg.Update(m_prop_190_210_Measm.Value / m_prop_190_210_Measm_Num);
            }

            // Half-open limits: a wvlNm of exactly 210 lands here, not in 190-210.
            if (210 <= wvlNm && wvlNm < 250)
            {
                //---- 210-250 channel
                m_prop_210_250_Measm_Num++;
                m_prop_210_250_Measm.Update(m_prop_210_250_Measm.Value + measmData);
                if (measmData > m_prop_210_250_Measm_Max.Value)
                {
                    m_prop_210_250_Measm_Max.Update(measmData);
                }

                if (m_prop_210_250_Measm_Min.Value == 0.0)
                {
                    m_prop_210_250_Measm_Min.Update(measmData);
                }

                if (measmData < m_prop_210_250_Measm_Min.Value)
                {
                    m_prop_210_250_Measm_Min.Update(measmData);
                }

                m_prop_210_250_Measm_Avg.Update(m_prop_210_250_Measm.Value / m_prop_210_250_Measm_Num);
            }

            // Covers 250 up to just below 300; 300 itself belongs to 300-600.
            if (250 <= wvlNm && wvlNm < 300)
            {
                //---- 250-300 channel
                m_prop_250_300_Measm_Num++;
                m_prop_250_300_Measm.Update(m_prop_250_300_Measm.Value + measmData);
                if (measmData > m_prop_250_300_Measm_Max.Value)
                {
                    m_prop_250_300_Measm_Max.Update(measmData);
                }

                if (m_prop_250_300_Measm_Min.Value == 0.0)
                {
                    m_prop_250_300_Measm_Min.Update(measmData);
                }

                if (measmData < m_prop_250_300_Measm_Min.Value)
                {
                    m_prop_250_300_Measm_Min.Update(measmData);
                }

                m_prop_250_300_Measm_Avg.Update(m_prop_250_300_Measm.Value / m_prop_250_300_Measm_Num);
            }

            // This wide channel covers all of 400-500 and the lower part of 500-900, so those
            // samples also count in one of those channels.
            if (300 <= wvlNm && wvlNm < 600)
            {
                //---- 300-600 channel
                m_prop_300_600_Measm_Num++;
                m_prop_300_600_Measm.Update(m_prop_300_600_Measm.Value + measmData);
                if (measmData > m_prop_300_600_Measm_Max.Value)
                {
                    m_prop_300_600_Measm_Max.Update(measmData);
                }
                if (m_prop_300_600_Measm_Min.Value == 0.0)
                {
                    m_prop_300_600_Measm_Min.Update(measmData);
                }

                if (measmData < m_prop_300_600_Measm_Min.Value)
                {
                    m_prop_300_600_Measm_Min.Update(measmData);
                }

                m_prop_300_600_Measm_Avg.Update(m_prop_300_600_Measm.Value / m_prop_300_600_Measm_Num);
            }

            // Overlaps 300-600, but its sum, count and extremes are kept separately and are not
            // derived from that channel.
            if (400 <= wvlNm && wvlNm < 500)
            {
                //---- 400-500 channel
                m_prop_400_500_Measm_Num++;
                m_prop_400_500_Measm.Update(m_prop_400_500_Measm.Value + measmData);
                if (measmData > m_prop_400_500_Measm_Max.Value)
                {
                    m_prop_400_500_Measm_Max.Update(measmData);
                }

                if (m_prop_400_500_Measm_Min.Value == 0.0)
                {
                    m_prop_400_500_Measm_Min.Update(measmData);
                }

                if (measmData < m_prop_400_500_Measm_Min.Value)
                {
                    m_prop_400_500_Measm_Min.Update(measmData);
                }

                m_prop_400_500_Measm_Avg.Update(m_prop_400_500_Measm.Value / m_prop_400_500_Measm_Num);
            }

            // Covers 500 up to just below 900; its lower part overlaps 300-600, while 500 itself
            // is not in 400-500.
            if (500 <= wvlNm && wvlNm < 900)
            {
                //---- 500-900 channel
                m_prop_500_900_Measm_Num++;
                m_prop_500_900_Measm.Update(m_prop_500_900_Measm.Value + measmData);
                if (measmData > m_prop_500_900_Measm_Max.Value)
                {
                    m_prop_500_900_Measm_Max.Update(measmData);
                }

                if (m_prop_500_900_Measm_Min.Value == 0.0)
                {
                    m_prop_500_900_Measm_Min.Update(measmData);
                }

                if (measmData < m_prop_500_900_Measm_Min.Value)
                {
                    m_prop_500_900_Measm_Min.Update(measmData);
                }

                m_prop_500_900_Measm_Avg.Update(m_prop_500_900_Measm.Value / m_prop_500_900_Measm_Num);
            }

            // Ref statistics use the same channel limits and rules as the Measm statistics above,
            // including 0.0 as the unset minimum.
            if (190 <= wvlNm && wvlNm < 210)
            {
                //---- 190-210 channel (for ref)
                m_prop_190_210_Ref_Num++;
                m_prop_190_210_Ref.Update(m_prop_190_210_Ref.Value + refData);
                if (refData > m_prop_190_210_Ref_Max.Value)
                {
                    m_prop_190_210_Ref_Max.Update(refData);
                }

                if (m_prop_190_210_Ref_Min.Value == 0.0)
                {
                    m_prop_190_210_Ref_Min.Update(refData);
                }

                if (refData < m_prop_190_210_Ref_Min.Value)
                {
                    m_prop_190_210_Ref_Min.Update(refData);
                }

                // The Ref count rises in the same channels as the Measm count and is reset at the
                // same time, so both counts for a channel match.
                m_prop_190_210_Ref_Avg.Update(m_prop_190_210_Ref.Value / m_prop_190_210_Ref_Num);
            }

            // Same limit rule as on the Measm side: a wvlNm of exactly 210 belongs here.
            if (210 <= wvlNm && wvlNm < 250)
            {
                //---- 210-250 channel (for ref)
                m_prop_210_250_Ref_Num++;
                m_prop_210_250_Ref.Update(m_prop_210_250_Ref.Value + refData);
                if (refData > m_prop_210_250_Ref_Max.Value)
                {
                    m_prop_210_250_Ref_Max.Update(refData);
                }

                if (m_prop_210_250_Ref_Min.Value == 0.0)
                {
                    m_prop_210_250_Ref_Min.Update(refData);
                }

                if (refData < m_prop_210_250_Ref_Min.Value)
                {
                    m_prop_210_250_Ref_Min.Update(refData);
                }

                m_prop_210_250_Ref_Avg.Update(m_prop_210_250_Ref.Value / m_prop_210_250_Ref_Num);
            }

            if (250 <= wvlNm && wvlNm < 300)
            {
                //---- 250-300 channel (for ref)
                m_prop_250_300_Ref_Num++;
                m_prop_250_300_Ref.Update(m_prop_250_300_Ref.Value + refData);
                if (refData > m_prop_250_300_Ref_Max.Value)
                {
                    m_prop_250_300_Ref_Max.Update(refData);
                }

                if (m_prop_250_300_Ref_Min.Value == 0.0)
                {
                    m_prop_250_300_Ref_Min.Update(refData);
                }

                if (refData < m_prop_250_300_Ref_Min.Value)
                {
                    m_prop_250_300_Ref_Min.Update(refData);
                }

                m_prop_250_300_Ref_Avg.Update(m_prop_250_300_Ref.Value / m_prop_250_300_Ref_Num);
            }

            // Ref side of the wide 300-600 channel; samples from 400 to just below 600 also reach
            // 400-500 or 500-900 below.
            if (300 <= wvlNm && wvlNm < 600)
            {
                //---- 300-600 channel (for ref)
                m_prop_300_600_Ref_Num++;
                m_prop_300_600_Ref.Update(m_prop_300_600_Ref.Value + refData);
                if (refData > m_prop_300_600_Ref_Max.Value)
                {
                    m_prop_300_600_Ref_Max.Update(refData);
                }

                if (m_prop_300_600_Ref_Min.Value == 0.0)
                {
                    m_prop_300_600_Ref_Min.Update(refData);
                }

                if (refData < m_prop_300_600_Ref_Min.Value)
                {
                    m_prop_300_600_Ref_Min.Update(refData);
                }

                m_prop_300_600_Ref_Avg.Update(m_prop_300_600_Ref.Value / m_prop_300_600_Ref_Num);
            }

            if (400 <= wvlNm && wvlNm < 500)
            {
                //---- 400-500 channel (for ref)
                m_prop_400_500_Ref_Num++;
                m_prop_400_500_Ref.Update(m_prop_400_500_Ref.Value + refData);
                if (refData > m_prop_400_500_Ref_Max.Value)
                {
                    m_prop_400_500_Ref_Max.Update(refData);
                }

                if (m_prop_400_500_Ref_Min.Value == 0.0)
                {
                    m_prop_400_500_Ref_Min.Update(refData);
                }

                if (refData < m_prop_400_500_Ref_Min.Value)
                {
                    m_prop_400_500_Ref_Min.Update(refData);
                }

                m_prop_400_500_Ref_Avg.Update(m_prop_400_500_Ref.Value / m_prop_400_500_Ref_Num);
            }

            // Last Ref channel; at 900 and above no Ref statistic changes.
            if (500 <= wvlNm && wvlNm < 900)
            {
                //---- 500-900 channel (for ref)
                m_prop_500_900_Ref_Num++;
                m_prop_500_900_Ref.Update(m_prop_500_900_Ref.Value + refData);
                if (refData > m_prop_500_900_Ref_Max.Value)
                {
                    m_prop_500_900_Ref_Max.Update(refData);
                }

                if (m_prop_500_900_Ref_Min.Value == 0.0)
                {
                    m_prop_500_900_Ref_Min.Update(refData);
                }

                if (refData < m_prop_500_900_Ref_Min.Value)
                {
                    m_prop_500_900_Ref_Min.Update(refData);
                }

                m_prop_500_900_Ref_Avg.Update(m_prop_500_900_Ref.Value / m_prop_500_900_Ref_Num);
            }
        }

        /// <summary>
        /// Sets the progress property to 0; nothing here computes progress from any state.
        /// </summary>
        internal void UpdateDiagnosticsProgress()
        {
            m_prop_Diagnostics_Progress.Update(0);
        }

        /// <summary>
        /// Zeroes every sum, count, max, average and min of all channels for Measm and Ref.
        /// Property values and int counts must be reset together, because the average divides the
        /// property sum by the field count. It also restores the 0.0 unset marker, so the next
        /// sample in each channel becomes its minimum.
        /// </summary>
        internal void ClearCounters()
        {
            // Sums are reset first so the next UpdateCounters call starts its running total from
            // 0.
            m_prop_190_210_Measm.Update(0);
            m_prop_210_250_Measm.Update(0);
            m_prop_250_300_Measm.Update(0);
            m_prop_300_600_Measm.Update(0);

            m_prop_190_210_Ref.Update(0);
            m_prop_210_250_Ref.Update(0);
            m_prop_250_300_Ref.Update(0);
            m_prop_300_600_Ref.Update(0);

            m_prop_400_500_Measm.Update(0);
            m_prop_500_900_Measm.Update(0);

            m_prop_400_500_Ref.Update(0);
            m_prop_500_900_Ref.Update(0);

            // The sample counts are reset here too; they exist only as fields and are not covered
            // by the property updates.
            m_prop_190_210_Measm_Num = 0;
            m_prop_210_250_Measm_Num = 0;
            m_prop_250_300_Measm_Num = 0;
            m_prop_300_600_Measm_Num = 0;

            m_prop_190_210_Ref_Num = 0;
            m_prop_210_250_Ref_Num = 0;
            m_prop_250_300_Ref_Num = 0;
            m_prop_300_600_Ref_Num = 0;

            m_prop_400_500_Measm_Num = 0;
            m_prop_500_900_Measm_Num = 0;

            m_prop_400_500_Ref_Num = 0;
            m_prop_500_900_Ref_Num = 0;

            // Maximums go back to 0, so the next positive sample becomes each channel's maximum.
            m_prop_190_210_Measm_Max.Update(0);
            m_prop_210_250_Measm_Max.Update(0);
            m_prop_250_300_Measm_Max.Update(0);
            m_prop_300_600_Measm_Max.Update(0);

            m_prop_190_210_Ref_Max.Update(0);
            m_prop_210_250_Ref_Max.Update(0);
            m_prop_250_300_Ref_Max.Update(0);
            m_prop_300_600_Ref_Max.Update(0);

            m_prop_400_500_Measm_Max.Update(0);
            m_prop_500_900_Measm_Max.Update(0);

            m_prop_400_500_Ref_Max.Update(0);
            m_prop_500_900_Ref_Max.Update(0);

            // Averages are zeroed directly; otherwise they would keep showing the last run until a
            // channel receives a new sample.
            m_prop_190_210_Measm_Avg.Update(0);
            m_prop_210_250_Measm_Avg.Update(0);
            m_prop_250_300_Measm_Avg.Update(0);
            m_prop_300_600_Measm_Avg.Update(0);

            m_prop_190_210_Ref_Avg.Update(0);
            m_prop_210_250_Ref_Avg.Update(0);
            m_prop_250_300_Ref_Avg.Update(0);
            m_prop_300_600_Ref_Avg.Update(0);

            m_prop_400_500_Measm_Avg.Update(0);
            m_prop_500_900_Measm_Avg.Update(0);

            m_prop_400_500_Ref_Avg.Update(0);
            m_prop_500_900_Ref_Avg.Update(0);

            // 0.0 is the unset marker that UpdateCounters checks before its normal minimum
            // comparison.
            m_prop_190_210_Measm_Min.Update(0);
            m_prop_210_250_Measm_Min.Update(0);
            m_prop_250_300_Measm_Min.Update(0);
            m_prop_300_600_Measm_Min.Update(0);

            m_prop_190_210_Ref_Min.Update(0);
            m_prop_210_250_Ref_Min.Update(0);
            m_prop_250_300_Ref_Min.Update(0);
            m_prop_300_600_Ref_Min.Update(0);

            m_prop_400_500_Measm_Min.Update(0);
            m_prop_500_900_Measm_Min.Update(0);

            m_prop_400_500_Ref_Min.Update(0);
            m_prop_500_900_Ref_Min.Update(0);
        }

        /// <summary>
        /// Logs the max, average and min properties of all channels, in that order; the sums and
        /// the int sample counts are not logged.
        /// </summary>
        internal void LogValueCounters()
        {
            m_prop_190_210_Measm_Max.LogValue();
            m_prop_210_250_Measm_Max.LogValue();
            m_prop_250_300_Measm_Max.LogValue();
            m_prop_300_600_Measm_Max.LogValue();

            m_prop_190_210_Ref_Max.LogValue();
            m_prop_210_250_Ref_Max.LogValue();
            m_prop_250_300_Ref_Max.LogValue();
            m_prop_300_600_Ref_Max.LogValue();

            m_prop_400_500_Measm_Max.LogValue();
            m_prop_500_900_Measm_Max.LogValue();

            m_prop_400_500_Ref_Max.LogValue();
            m_prop_500_900_Ref_Max.LogValue();

            m_prop_190_210_Measm_Avg.LogValue();
            m_prop_210_250_Measm_Avg.LogValue();
            m_prop_250_300_Measm_Avg.LogValue();
            m_prop_300_600_Measm_Avg.LogValue();

            m_prop_190_210_Ref_Avg.LogValue();
            m_prop_210_250_Ref_Avg.LogValue();
            m_prop_250_300_Ref_Avg.LogValue();
            m_prop_300_600_Ref_Avg.LogValue();

            m_prop_400_500_Measm_Avg.LogValue();
            m_prop_500_900_Measm_Avg.LogValue();

            m_prop_400_500_Ref_Avg.LogValue();
            m_prop_500_900_Ref_Avg.LogValue();

            m_prop_190_210_Measm_Min.LogValue();
            m_prop_210_250_Measm_Min.LogValue();
            m_prop_250_300_Measm_Min.LogValue();
            m_prop_300_600_Measm_Min.LogValue();

            m_prop_190_210_Ref_Min.LogValue();
            m_prop_210_250_Ref_Min.LogValue();
            m_prop_250_300_Ref_Min.LogValue();
            m_prop_300_600_Ref_Min.LogValue();

            m_prop_400_500_Measm_Min.LogValue();
            m_prop_500_900_Measm_Min.LogValue();

            m_prop_400_500_Ref_Min.LogValue();
            m_prop_500_900_Ref_Min.LogValue();
        }
        #endregion
        #endregion
        #endregion
    }
}
