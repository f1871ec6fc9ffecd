/*
 * Builds and configures one inlet device for the TRACE1110 driver. Create makes the DDK device,
 * its property and command symbols, and its default environment variables. Init later adds child
 * ramp modules and registers constraint controllers. Create must run before Init, because Init
 * reads the inlet index and the Device that Create sets. The inlet type in the constructor's
 * config selects the capillary/PTV, packed or valve oven rule sets, which fill a shared list of
 * properties that must stay constant in a program; a steps-ready controller takes that list at the
 * end. Preflight handlers audit errors when a manual run sets pressure or flow against the current
 * flow mode, and UpdateInletValues recomputes the read-only split ratio from the read-back split
 * flow and total flow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Brimerel.TRACE1110.Communication;
using static Brimerel.TRACE1110.Communication.Protocol;
using Brimerel.TRACE1110.Properties;
using Brimerel.TRACE1110.Utils;

using GcUtils.Defines;
using GcUtils.Modules;

using CmHelpers.ConstraintController;

using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK;
using TRACE1110Utils;
using GcUtils.ConfigurationHelper;

namespace Brimerel.TRACE1110.Modules
{
    /// <summary>
    /// Inlet module for one device. During Init its child ramp modules and constraint controllers
    /// are placed in the base-class collections.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal class Inlet : TRACEModule
    {
        /// <summary>
        /// Module name passed to both symbol factories in Create and quoted in their failure
        /// messages.
        /// </summary>
        public readonly string Module = "Inlet";

        /// <summary>
        /// Set only by the constructor. A null config skips the type-specific setup in Init and in
        /// the constraint helpers, but Create reads its Type and HasEpc without a null check.
        /// </summary>
        private readonly TRACE1110InletConfig m_InletConfig = null;
        /// <summary>
        /// Created in Init only when the symbol condition on the installed inlet config holds, and
        /// added as a child module only if it is non-null.
        /// </summary>
        private InletPressureRampModule m_PressureRampModule;
        /// <summary>
        /// Created only for PTV inlets whose config is a PTVConfig.
        /// </summary>
        private PtvTemperatureRampModule m_TemperatureRampModule;

        /// <summary>
        /// The DDK, symbol table and environment variables are stored by Create for this device.
        /// </summary>
        private IDDK m_DDK;
        private SymbolTable m_SymbolTable;
        private EnvironmentVariables m_EnvVariables;
        /// <summary>
        /// Set in Init before AddConstraintControllers, which reads the WaitForInj… flags from this
        /// owner device.
        /// </summary>
        private IDevice m_Owner;

        //stores the boolean property defining the flow mode of the inlet
        private IIntProperty m_FlowModeProperty;
        // Stores the Split property
        private IIntProperty m_SplitFlowProperty;
        //stores the nominal flow property
        private IDoubleProperty m_FlowNominalProperty;
        //stores the read only split ratio property
        private IIntProperty m_SplitRatioProperty;
        // Stores the readback split flow value property
        private IIntProperty m_SplitFlowValueProperty;
        // Stores the readback total flow value property
        private IDoubleProperty m_FlowValueProperty;

        /// <summary>
        /// Zero-based inlet position. It stays -1 until Create assigns it, so Init's symbol
        /// condition only sees the real index if Create ran first.
        /// </summary>
        private int m_InletIndex = -1;


        /// <summary>
        /// Stores the inlet config. A null cfg leaves m_InletConfig null without throwing.
        /// </summary>
        public Inlet(TRACE1110Driver driver, TRACE1110InletConfig cfg)
            : base(driver)
        {
            if (cfg != null)
            {
                m_InletConfig = cfg;
                if (m_InletConfig == null)
                {
                    throw new System.ArgumentException("InletConfig should be of type TRACE1110InletConfig");
                }
            }
        }

        /// <summary>
        /// Builds and initialises the pressure ramp module against the current Driver and Device.
        /// With no config it writes an incomplete-configuration error to the device audit (when a
        /// device exists) and to the driver dump instead, leaving m_PressureRampModule null.
        /// </summary>
        private void CreatePressureModule(TRACE1110InletConfig inletConfig)
        {
            if (inletConfig != null)
            {
                m_PressureRampModule = new InletPressureRampModule(inletConfig, Driver, Device);
                m_PressureRampModule.Init(Driver, Device);
            }
            else
            {
                if (Device != null)
                {
                    Device.AuditMessage(AuditLevel.Error, ErrorMessages.IncompleteConfiguration);
                }
                Driver.DumpWithTime("Inlet pressure config incomplete.");
            }
        }

        /// <summary>
        /// Same pattern as CreatePressureModule, applied to the PTV temperature ramp. Init passes
        /// the config through an as-cast, so a PTV-typed config that is not a PTVConfig lands in
        /// the error branch.
        /// </summary>
        private void CreateTemperatureModule(IDriverInfo driverInfo, PTVConfig ptvConfig)
        {
            if (ptvConfig != null)
            {
                m_TemperatureRampModule = new PtvTemperatureRampModule(Driver, driverInfo, Device, ptvConfig);
                m_TemperatureRampModule.Init(Driver, Device);
            }
            else
            {
                if (Device != null)
                {
                    Device.AuditMessage(AuditLevel.Error, ErrorMessages.IncompleteConfiguration);
                }
                Driver.DumpWithTime("Inlet PTV temperature config incomplete.");
            }
        }

        internal TRACE1110InletConfig InletConfig
        {
            get { return m_InletConfig; }
        }

        /// <summary>
        /// Needs the Device and inlet index from Create. Child modules are added temperature first,
        /// then pressure. The owner is stored before AddConstraintControllers because those
        /// controllers query properties on the owner.
        /// </summary>
        public override void Init(IDriverInfo driver, IDevice owner)
        {
            base.Init(driver, owner);

            // The three conditions joined with ## are evaluated for this inlet's index. They read
            // as: a capillary or PTV inlet with EPC hardware and an assigned EPC number.
            if (Driver.PropSymbolFactory.SymbolConditionSatisfied("InstalledInletConfigs[x].Type==Capillary,PTV" +
                "##InstalledInletConfigs[x].HasEpc==true" +
                "##InstalledInletConfigs[x].EPCNumber!=None", m_InletIndex))
            {
                CreatePressureModule(m_InletConfig);
            }

            // A pressure module created under the symbol condition alone is added as a child only
            // when a config exists.
            if (InletConfig != null)
            {
                if (InletConfig.Type == InletType.PTV)
                {
                    CreateTemperatureModule(driver, InletConfig as PTVConfig);

                    if (m_TemperatureRampModule != null)
                    {
                        ChildModuleCollection.Add(m_TemperatureRampModule);
                    }
                }

                if (m_PressureRampModule != null)
                {
                    ChildModuleCollection.Add(m_PressureRampModule);
                }
            }

            m_Owner = owner;

            AddConstraintControllers();

            // Split-ratio bookkeeping is wired only if the DDK device has a SplitRatio property.
            // Otherwise the read-back properties stay null and UpdateInletValues does nothing.
            m_SplitRatioProperty = Driver.GetProperty(DDKDevice, String.Empty, "SplitRatio") as IIntProperty;
            if (m_SplitRatioProperty != null)
            {
                m_SplitFlowValueProperty = Driver.GetProperty(Device, "SplitFlow", StandardPropertyID.Value) as IIntProperty;
                m_FlowValueProperty = Driver.GetProperty(Device, "Flow", StandardPropertyID.Value) as IDoubleProperty;
            }
        }

        /// <summary>
        /// Fills the EPC slot of the help text; without EPC the slot becomes an empty string.
        /// </summary>
        private static string EPCString(bool hasEPC)
        {
            return hasEPC ? PropertyHelpText.HID_EPC : String.Empty;
        }

        /// <summary>
        /// Builds the device help text by putting the type text and the EPC text into the inlet
        /// device format. For example, Packed with EPC formats HID_InletDevice with HID_Packed and
        /// HID_EPC. An unlisted type yields an empty help text.
        /// </summary>
        private static string HelpText(InletType type, bool hasEPC)
        {
            switch (type)
            {
                case InletType.Capillary:
                    return String.Format(PropertyHelpText.HID_InletDevice, PropertyHelpText.HID_Capillary, EPCString(hasEPC));
                case InletType.Packed:
                    return String.Format(PropertyHelpText.HID_InletDevice, PropertyHelpText.HID_Packed, EPCString(hasEPC));
                case InletType.PTV:
                    return String.Format(PropertyHelpText.HID_InletDevice, PropertyHelpText.HID_PTV, EPCString(hasEPC));
                case InletType.ValveOven:
                    return String.Format(PropertyHelpText.HID_InletDevice, PropertyHelpText.HID_ValveOven, EPCString(hasEPC));
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Creates and registers the DDK device for the given inlet index. It returns null if
        /// either symbol factory fails, though Device has already been assigned by then. On success
        /// the device is returned with its default environment variables set.
        /// </summary>
        internal IDevice Create(IDDK cmDDK, string name, IDevice owner, int index)
        {
            m_DDK = cmDDK;
            m_InletIndex = index;
            Device = cmDDK.CreateDevice(name, HelpText(m_InletConfig.Type, m_InletConfig.HasEpc));
            Device.ImmediateNotReady = true;
            Device.AuditLevel = unchecked((AuditLevel)(-16));

            // Ownership is optional; with a null owner no owner is set here.
            if (owner != null)
            {
                Device.SetOwner(owner);
            }

            /////////////////////////////////////
            // Create symbols and store them   //
            // in the final symbol table       //
            /////////////////////////////////////

            if (Driver.PropSymbolFactory.CreateSymbols(Device, Module, index) == false)
            {
                // On failure no command symbols, symbol table or environment variables are created
                // for this device.
                Driver.DumpWithTime(string.Format(
                    CultureInfo.InvariantCulture,
                    "Symbol table creation (propertes) failed for module \"{0}\".", Module));
                return null;
            }

            if (Driver.CmdSymbolFactory.CreateSymbols(Device, Module, index) == false)
            {
                Driver.DumpWithTime(string.Format(
                    CultureInfo.InvariantCulture,
                    "Symbol table creation (commands) failed for module \"{0}\".", Module));
                return null;
            }

            // Looked up only after both symbol factories succeeded for this device.
            m_SymbolTable = Driver.GetOrCreateSymbolTableForDevice(Device);
            m_EnvVariables = Driver.GetOrCreateEnvironmentVariablesForDevice(Device);

            /////////////////////////////////////////////////
            // Set default values of environment variables //
            /////////////////////////////////////////////////

            Driver.SetVariableValue(Device, "EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "InletEPC", SymbolType.IntProperty));
            // Injector numbers are one-based: index 0 gives InjectorNo 1, and index 1 gives 2.
            Driver.SetVariableValue(Device, "Temperature.InjectorNo", index + 1);
            Driver.SetVariableValue(Device, "InjectorNo", index + 1);

            // Pressure control environment variables
            Driver.SetVariableValue(Device, "Pressure.EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "InletEPC", SymbolType.IntProperty));
            // Every ramp-number variable starts at ramp 1, passed as a double.
            Driver.SetVariableValue(Device, "Pressure.RampNo", 1.0);

            // aux pressure environment variables
            Driver.SetVariableValue(Device, "AuxAPressure.EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "AuxAEPC", SymbolType.IntProperty));
            // Each aux channel takes its EPC number from its own property symbol and starts at
            // ramp 1.
            Driver.SetVariableValue(Device, "AuxAPressure.RampNo", 1.0);
            Driver.SetVariableValue(Device, "AuxBPressure.EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "AuxBEPC", SymbolType.IntProperty));
            Driver.SetVariableValue(Device, "AuxBPressure.RampNo", 1.0);
            Driver.SetVariableValue(Device, "AuxCPressure.EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "AuxCEPC", SymbolType.IntProperty));
            Driver.SetVariableValue(Device, "AuxCPressure.RampNo", 1.0);
            Driver.SetVariableValue(Device, "AuxDPressure.EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "AuxDEPC", SymbolType.IntProperty));
            Driver.SetVariableValue(Device, "AuxDPressure.RampNo", 1.0);

            // Flow control environment variables
            Driver.SetVariableValue(Device, "Flow.EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "InletEPC", SymbolType.IntProperty));
            // Split flow uses its own EPC symbol, while Flow, Pressure and the base EPCNo all read
            // InletEPC.
            Driver.SetVariableValue(Device, "SplitFlow.EPCNo", Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, String.Empty, "SplitEPC", SymbolType.IntProperty));
            // SplitFlow and Flow share the same one-based injector number as Temperature.
            Driver.SetVariableValue(Device, "SplitFlow.InjectorNo", index + 1);
            Driver.SetVariableValue(Device, "Flow.InjectorNo", index + 1);

            // General environment variables
            Driver.SetVariableValue(Device, "Temperature.RampNo", 1.0);

            return Device;
        }

        /// <summary>
        /// Registers the constraint controllers for this device. m_FlowNominalProperty is fetched
        /// first because the type-specific helpers read it. All three helpers must fill the shared
        /// list of program-constant properties before it becomes the steps-ready controller at the
        /// end.
        /// </summary>
        private void AddConstraintControllers()
        {
            IProperty Temperature = Driver.GetProperty(Device, "Temperature", StandardPropertyID.Nominal);
            IIntProperty WaitForInjTempReady = Driver.GetProperty(m_Owner, String.Empty, "WaitForInjTempReady") as IIntProperty;
            IProperty BarcodeRequired = Driver.GetProperty(Device, String.Empty, "ColumnDiameter");
            IProperty ColumnAttribute2 = Driver.GetProperty(Device, String.Empty, "ColumnLength");
            m_FlowNominalProperty = Driver.GetProperty(Device, "Flow", StandardPropertyID.Nominal) as IDoubleProperty;

            List<IProperty> propertyValuesConstantInPgm = new List<IProperty>();
            // Temperature is held constant in a program for every configured type except PTV,
            // whose temperature has its own ramp module.
            if (InletConfig != null)
            {
                if (InletConfig.Type != InletType.PTV)
                {
                    if (Temperature != null)
                    {
                        propertyValuesConstantInPgm.Add(Temperature);
                    }
                }
            }

            // Needs both the owner's WaitForInjTempReady flag and the temperature setpoint.
            // Failures go to WaitForInjTempConstraintCheckFailed as a device warning and are not
            // enforced for manual execution.
            if (WaitForInjTempReady != null && Temperature != null)
            {
                ControllerSetPointConstraintController waitForInjTempReadyConstraintController = new ControllerSetPointConstraintController(WaitForInjTempReady, Temperature);
                waitForInjTempReadyConstraintController.FailOnManualExecution = false;
                waitForInjTempReadyConstraintController.FailOnSampleExecution = true;
                waitForInjTempReadyConstraintController.FailOnSemanticCheck = true;
                waitForInjTempReadyConstraintController.ConstraintCheckFailed +=
                 new EventHandler<ConstraintFailedEventArgs>(WaitForInjTempConstraintCheckFailed);
                waitForInjTempReadyConstraintController.AuditLevel = AuditLevel.Warning;
                waitForInjTempReadyConstraintController.ErrorReportingDevice = Device;
                ConstraintControllers.Add(waitForInjTempReadyConstraintController);

            }
            // Either column property alone is enough to add this controller. It fails sample runs
            // and the semantic, ready and pre-execution checks, but not manual execution.
            if (BarcodeRequired != null || ColumnAttribute2 != null)
            {
                ManualExecutionController manualRunConstraintController = new ManualExecutionController(Device, BarcodeRequired, ColumnAttribute2);
                manualRunConstraintController.FailOnManualExecution = false;
                manualRunConstraintController.FailOnSampleExecution = true;
                manualRunConstraintController.FailOnSemanticCheck = true;
                manualRunConstraintController.FailOnReadyCheck = true;
                manualRunConstraintController.FailOnPreExecutionCheck = true;
                ConstraintControllers.Add(manualRunConstraintController);
                
            }

            // Added before the type-specific helpers, which append more entries to the same list.
            if (m_FlowNominalProperty != null)
            {
                propertyValuesConstantInPgm.Add(m_FlowNominalProperty);
            }
            // Each helper checks the inlet type itself, so at most one adds type-specific entries.
            // The capillary/PTV helper still ends with a flow-nominal controller that applies to
            // any type.
            AddCapillaryAndPtvSpecificConstraintControllers(propertyValuesConstantInPgm);
            AddPackedSpecificConstraintControllers(propertyValuesConstantInPgm);
            AddValveOvenSpecificConstraintControllers(propertyValuesConstantInPgm);

            // first broadcast to calculate new steps for experimental run is DataCollection for ramps and RampsReady for steps.
            List<Broadcast> broadcastStepsReady = new List<Broadcast> { Broadcast.DataCollection, Broadcast.RampsReady };
            // Built last so it sees the complete list; ToArray passes a copy of it.
            ConstraintControllers.Add(new PropertyStepsReadyForDownloadController(broadcastStepsReady, propertyValuesConstantInPgm.ToArray()));
        }

        /// <summary>
        /// Packed inlets only. The flow setpoint is kept constant in a program. When the owner
        /// exposes WaitForInjGasFlowReady, the flow setpoint is tied to that flag with the value 1,
        /// and a failure is audited as a warning.
        /// </summary>
        private void AddPackedSpecificConstraintControllers(List<IProperty> propertyValuesConstantInPgm)
        {
            if (InletConfig != null)
            {
                if (InletConfig.Type == InletType.Packed)
                {                    
                    IIntProperty waitForInjGasFlowReady = Driver.GetProperty(m_Owner, String.Empty, "WaitForInjGasFlowReady") as IIntProperty;
                    // Read as IIntProperty, so a flow setpoint of another property type yields
                    // null and neither step below runs.
                    IIntProperty FlowProperty = Driver.GetProperty(Device, "Flow", StandardPropertyID.Nominal) as IIntProperty;
                    if (FlowProperty != null)
                    {
                        propertyValuesConstantInPgm.Add(FlowProperty);
                    }
                    if (FlowProperty != null && waitForInjGasFlowReady != null)
                    {
                        Dictionary<IProperty, object[]> dependentProperties = new Dictionary<IProperty, object[]>();
                        dependentProperties.Add(waitForInjGasFlowReady, new object[] { 1 });
                        DependentSymbolController gasFlowConstraintController = new DependentSymbolController(FlowProperty, dependentProperties);
                        gasFlowConstraintController.ConstraintCheckFailed += new EventHandler<ConstraintFailedEventArgs>(WaitForInjGasFlowConstraintCheckFailed);
                        gasFlowConstraintController.FailOnManualExecution = false;
                        gasFlowConstraintController.FailOnSampleExecution = true;
                        gasFlowConstraintController.FailOnSemanticCheck = true;
                        gasFlowConstraintController.ExecuteCheckOnEachTimeStep = false;
                        gasFlowConstraintController.AuditLevel = AuditLevel.Warning;
                        ConstraintControllers.Add(gasFlowConstraintController);
                    }
                }
            }
        }
        /// <summary>
        /// Valve oven inlets only. Each existing aux pressure setpoint is kept constant in a
        /// program. If the owner has WaitForInjGasFlowReady, each one also gets its own dependency
        /// controller on that flag with the value 1.
        /// </summary>
        private void AddValveOvenSpecificConstraintControllers(List<IProperty> propertyValuesConstantInPgm)
        {
            IIntProperty waitForInjGasFlowReady = Driver.GetProperty(m_Owner, String.Empty, "WaitForInjGasFlowReady") as IIntProperty;
            if (InletConfig != null)
            {
                if (InletConfig.Type == InletType.ValveOven)
                {
                    List<IProperty> auxPressures = new List<IProperty>();
                    var auxSymbols = new[] { "AuxAPressure", "AuxBPressure", "AuxCPressure", "AuxDPressure" };
                    foreach (var item in auxSymbols)
                    {
                        // Missing aux symbols are skipped. A valve oven exposing only AuxA and
                        // AuxB adds two list entries and two controllers.
                        IProperty prop = Driver.GetProperty(Device, item, StandardPropertyID.Nominal);
                        if (prop != null)
                        {
                            auxPressures.Add(prop);
                            propertyValuesConstantInPgm.Add(prop);
                        }
                    }

                    if (waitForInjGasFlowReady != null)
                    {
                        Dictionary<IProperty, object[]> dependentProperties = new Dictionary<IProperty, object[]>();
                        dependentProperties.Add(waitForInjGasFlowReady, new object[] { 1 });
                        // Every controller built in this loop shares the same dependency
                        // dictionary instance.
                        foreach (var pressure in auxPressures)
                        {
                            DependentSymbolController dependentSymbolController = new DependentSymbolController(pressure, dependentProperties);
                            // Uses the valve-oven handler, whose warning text differs from the
                            // general gas-flow warning.
                            dependentSymbolController.ConstraintCheckFailed += new EventHandler<ConstraintFailedEventArgs>(WaitForInjGasFlowConstraintCheckFailedForValveOven);
                            dependentSymbolController.FailOnManualExecution = false;
                            dependentSymbolController.FailOnSampleExecution = true;
                            dependentSymbolController.FailOnSemanticCheck = true;
                            dependentSymbolController.ExecuteCheckOnEachTimeStep = false;
                            dependentSymbolController.AuditLevel = AuditLevel.Warning;
                            ConstraintControllers.Add(dependentSymbolController);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Capillary and PTV rules. Split, gas saver and flow mode settings join the
        /// program-constant list. Flow mode decides which of the flow and pressure setpoints may be
        /// set, and the split times depend on split mode and gas saver state. The closing block
        /// runs for any inlet type that has a flow setpoint.
        /// </summary>
        private void AddCapillaryAndPtvSpecificConstraintControllers(List<IProperty> propertyValuesConstantInPgm)
        {
            // Fetched before the type check because the closing block needs it for every inlet
            // type.
            IIntProperty waitForInjGasFlowReady = Driver.GetProperty(m_Owner, String.Empty, "WaitForInjGasFlowReady") as IIntProperty;
            if (InletConfig != null)
            {
                if (InletConfig.Type == InletType.Capillary || InletConfig.Type == InletType.PTV)
                {
                    /////////////////////////////////////////////////////////////
                    // Additional constraint controllers for capillary/PTV inlets
                    /////////////////////////////////////////////////////////////

                    // Collect properties whose values cannot be changed via timetable.
                    IProperty GasSaverCtrl = Driver.GetProperty(Device, String.Empty, "GasSaverCtrl");
                    if (GasSaverCtrl != null)
                    {
                        propertyValuesConstantInPgm.Add(GasSaverCtrl);
                    }

                    IProperty SplitMode = Driver.GetProperty(Device, String.Empty, "SplitMode");
                    if (SplitMode != null)
                    {
                        propertyValuesConstantInPgm.Add(SplitMode);
                    }

                    IProperty SplitFlow = Driver.GetProperty(Device, String.Empty, "SplitFlow");
                    if (SplitFlow != null)
                    {
                        // Kept as a field only if it is an int property; otherwise the field stays
                        // null while the property is still listed.
                        m_SplitFlowProperty = SplitFlow as IIntProperty;
                        propertyValuesConstantInPgm.Add(SplitFlow);
                    }
                    IProperty SplitOnTime = Driver.GetProperty(Device, String.Empty, "SplitOnTime");
                    if (SplitOnTime != null)
                    {
                        propertyValuesConstantInPgm.Add(SplitOnTime);
                    }
                    IProperty SplitOffTime = Driver.GetProperty(Device, String.Empty, "SplitOffTime");
                    if (SplitOffTime != null)
                    {
                        propertyValuesConstantInPgm.Add(SplitOffTime);
                    }
                    IProperty PressureNominal = Driver.GetProperty(Device, "Pressure", StandardPropertyID.Nominal);
                    // Without a FlowMode property, none of the flow/pressure exclusivity
                    // controllers or preflight handlers are installed.
                    m_FlowModeProperty = Driver.GetProperty(Device, String.Empty, "FlowMode") as IIntProperty;

                    if (m_FlowModeProperty != null)
                    {
                        propertyValuesConstantInPgm.Add(m_FlowModeProperty);

                        // The constraint corretion errors: 
                        //   - flow nominal cannot be set while flow is pressure controlled
                        //   - pressure nominal cannot be set while flow is flow controlled
                        //   - if flow is flow controlled, pressure nominal should be empty
                        //   - if flow is pressure controlled, flow nominal should be empty

                        IncompatiblePropertiesController incompatiblePropertiesController;
                        // Triggered by flow mode PressureCtrl, with the flow nominal paired to a
                        // null value. Unlike most controllers here, this one also fails manual
                        // execution.
                        incompatiblePropertiesController = new IncompatiblePropertiesController(m_FlowModeProperty, InletFlowMode.PressureCtrl,
                            new KeyValuePair<IProperty, object>(m_FlowNominalProperty, null)
                            );
                        incompatiblePropertiesController.FailOnManualExecution = true;
                        ConstraintControllers.Add(incompatiblePropertiesController);

                        // The preflight handler audits an error when a manual run sets flow while
                        // flow mode is not FlowCtrl.
                        if (m_FlowNominalProperty != null)
                        {
                            ((IProperty)m_FlowNominalProperty).OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetFlowNominal);
                        }

                        // Mirror of the controller above: flow mode FlowCtrl paired with the
                        // pressure nominal, also failing manual execution.
                        incompatiblePropertiesController = new IncompatiblePropertiesController(m_FlowModeProperty, InletFlowMode.FlowCtrl,
                            new KeyValuePair<IProperty, object>(PressureNominal, null)
                            );
                        incompatiblePropertiesController.FailOnManualExecution = true;
                        ConstraintControllers.Add(incompatiblePropertiesController);

                        if (PressureNominal != null)
                        {
                            // Direct sets and ramp sets of the pressure nominal both go through
                            // the same manual-mode check.
                            PressureNominal.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetPressureNominal);
                            PressureNominal.OnPreflightSetRamp += new SetRampEventHandler(pressureNominal_OnPreflightSetRamp);
                        }

                        // Built with no trigger value, so the pressure nominal and the flow
                        // nominal are paired directly against each other.
                        incompatiblePropertiesController = new IncompatiblePropertiesController(PressureNominal, null,
                            new KeyValuePair<IProperty, object>(m_FlowNominalProperty, null)
                            );
                        ConstraintControllers.Add(incompatiblePropertiesController);


                        DependentSymbolController dependentSymbolController;
                        // The flow and pressure setpoints each depend on flow mode. These
                        // controllers only warn and do not check at each time step.
                        dependentSymbolController = new DependentSymbolController(m_FlowNominalProperty, m_FlowModeProperty);
                        dependentSymbolController.FailOnManualExecution = false;
                        dependentSymbolController.AuditLevel = AuditLevel.Warning;
                        dependentSymbolController.ExecuteCheckOnEachTimeStep = false;
                        ConstraintControllers.Add(dependentSymbolController);

                        dependentSymbolController = new DependentSymbolController(PressureNominal, m_FlowModeProperty);
                        dependentSymbolController.FailOnManualExecution = false;
                        dependentSymbolController.AuditLevel = AuditLevel.Warning;
                        dependentSymbolController.ExecuteCheckOnEachTimeStep = false;
                        ConstraintControllers.Add(dependentSymbolController);
                    }

                    // The same warning-only gas-flow dependency as for packed inlets, attached
                    // here to the pressure setpoint.
                    if (waitForInjGasFlowReady != null && PressureNominal != null)
                    {
                        Dictionary<IProperty, object[]> dependentProperties = new Dictionary<IProperty, object[]>();
                        dependentProperties.Add(waitForInjGasFlowReady, new object[] { 1 });
                        DependentSymbolController gasFlowConstraintController = new DependentSymbolController(PressureNominal, dependentProperties);
                        gasFlowConstraintController.ConstraintCheckFailed += new EventHandler<ConstraintFailedEventArgs>(WaitForInjGasFlowConstraintCheckFailed);
                        gasFlowConstraintController.FailOnManualExecution = false;
                        gasFlowConstraintController.FailOnSampleExecution = true;
                        gasFlowConstraintController.FailOnSemanticCheck = true;
                        gasFlowConstraintController.ExecuteCheckOnEachTimeStep = false;
                        gasFlowConstraintController.AuditLevel = AuditLevel.Warning;
                        ConstraintControllers.Add(gasFlowConstraintController);
                    }

                    // Split-on time is tied to split mode holding the SplitLess value through the
                    // dependent-parameter dictionary.
                    if (SplitOnTime != null && SplitMode != null)
                    {
                        Dictionary<IProperty, object[]> dependentParameterTuples = new Dictionary<IProperty, object[]>();
                        dependentParameterTuples.Add(SplitMode, new object[] { PtvMode.SplitLess });
                        DependentPropertiesController splitConstraintController = new DependentPropertiesController(SplitOnTime, null, dependentParameterTuples);
                        splitConstraintController.FailOnManualExecution = false;
                        splitConstraintController.FailOnSampleExecution = true;
                        splitConstraintController.FailOnSemanticCheck = true;
                        splitConstraintController.AuditLevel = AuditLevel.Warning;
                        ConstraintControllers.Add(splitConstraintController);
                    }

                    if (SplitOffTime != null && GasSaverCtrl != null)
                    {
                        // By argument order, gas saver control with the Active value is the
                        // controlling property and split-off time the dependent one.
                        DependentPropertiesController gasSaverConstraintController = new DependentPropertiesController(GasSaverCtrl, (int)ActivateDeactivate.Active, SplitOffTime);
                        gasSaverConstraintController.FailOnManualExecution = false;
                        gasSaverConstraintController.FailOnSampleExecution = true;
                        gasSaverConstraintController.FailOnSemanticCheck = true;
                        gasSaverConstraintController.AuditLevel = AuditLevel.Warning;
                        ConstraintControllers.Add(gasSaverConstraintController);
                    }
                }
            }

            // Lies outside the type check, so every inlet with a flow setpoint and the owner flag
            // gets this gas-flow warning controller.
            if (m_FlowNominalProperty != null && waitForInjGasFlowReady != null)
            {
                Dictionary<IProperty, object[]> dependentProperties = new Dictionary<IProperty, object[]>();
                dependentProperties.Add(waitForInjGasFlowReady, new object[] { 1 });
                DependentSymbolController gasFlowConstraintController = new DependentSymbolController(m_FlowNominalProperty, dependentProperties);
                gasFlowConstraintController.ConstraintCheckFailed += new EventHandler<ConstraintFailedEventArgs>(WaitForInjGasFlowConstraintCheckFailed);
                gasFlowConstraintController.FailOnManualExecution = false;
                gasFlowConstraintController.FailOnSampleExecution = true;
                gasFlowConstraintController.FailOnSemanticCheck = true;
                gasFlowConstraintController.ExecuteCheckOnEachTimeStep = false;
                gasFlowConstraintController.AuditLevel = AuditLevel.Warning;
                ConstraintControllers.Add(gasFlowConstraintController);
            }
        }

        /// <summary>
        /// Kept separate from the general handler to report the valve-oven specific warning text.
        /// </summary>
        private void WaitForInjGasFlowConstraintCheckFailedForValveOven(object sender, ConstraintFailedEventArgs e)
        {
            // Here we shouldn't fail the inlet, as this is not a blocking condition.
            Device.AuditMessage(AuditLevel.Warning, Resources.Warning_WaitForInjGasFlowReadyIsMissingForValveOven);
        }

        /// <summary>
        /// Shared by the packed, capillary/PTV pressure and flow-nominal gas-flow controllers.
        /// </summary>
        private void WaitForInjGasFlowConstraintCheckFailed(object sender, ConstraintFailedEventArgs e)
        {
            // Here we shouldn't fail the inlet, as this is not a blocking condition.
            Device.AuditMessage(AuditLevel.Warning, Resources.Warning_WaitForInjGasFlowReadyIsMissing);
        }
        /// <summary>
        /// Registered by the temperature setpoint controller in AddConstraintControllers.
        /// </summary>
        private void WaitForInjTempConstraintCheckFailed(object sender, ConstraintFailedEventArgs e)
        {
            // Here we shouldn't fail the inlet, as this is not a blocking condition.
            Device.AuditMessage(AuditLevel.Warning, Resources.Warning_WaitForInjTempReadyIsMissing);
        }

        /// <summary>
        /// Preflight checks run only when a run context is present; without one nothing is checked.
        /// </summary>
        private void pressureNominal_OnPreflightSetRamp(SetRampEventArgs args)
        {
            if (args.RunContext != null)
            {
                CheckCanSetPressure(args.RunContext);
            }
        }
        
        private void OnPreflightSetPressureNominal(SetPropertyEventArgs args)
        {
            if (args.RunContext != null)
            {
                CheckCanSetPressure(args.RunContext);
            }
        }
        
        /// <summary>
        /// Audits an error when a manual run sets pressure while flow mode holds a value other than
        /// PressureCtrl. For example, flow mode FlowCtrl in a manual run gives
        /// FlowModeNotSetToPressureControl. An unset flow mode or a non-manual run passes silently.
        /// </summary>
        private void CheckCanSetPressure(IRunContext runContext)
        {
            if (m_FlowModeProperty != null)
            {
                if (runContext.IsManual == true)
                {
                    if (m_FlowModeProperty.Value.HasValue)
                    {
                        if (m_FlowModeProperty.Value.Value != (int)InletFlowMode.PressureCtrl)
                        {
                            Device.AuditMessage(AuditLevel.Error, ErrorMessages.FlowModeNotSetToPressureControl);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Mirror of CheckCanSetPressure for the flow setpoint, requiring FlowCtrl. The run-context
        /// null check is folded into the same condition.
        /// </summary>
        private void OnPreflightSetFlowNominal(SetPropertyEventArgs args)
        {
            if (m_FlowModeProperty != null)
            {
                if (args.RunContext != null && args.RunContext.IsManual == true)
                {
                    if (m_FlowModeProperty.Value.HasValue)
                    {
                        if (m_FlowModeProperty.Value.Value != (int)InletFlowMode.FlowCtrl)
                        {
                            Device.AuditMessage(AuditLevel.Error, ErrorMessages.FlowModeNotSetToFlowControl);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Update the calculated split ratio = SplitFlow / Flow.
        /// Only update, if the setpoint is reached
        /// </summary>
        internal void UpdateInletValues()
        {
            // Any missing property or value, or a flow below 0.01, leaves splitRatio at 0, and
            // that 0 is still published.
            if (m_SplitRatioProperty != null)
            {
                int splitRatio = 0;
                if (m_SplitFlowValueProperty != null)
                {
                    if (m_SplitFlowValueProperty.Value.HasValue)
                    {
                        if (m_FlowValueProperty != null)
                        {
                            if (m_FlowValueProperty.Value.HasValue)
                            {
                                int splitFlow = m_SplitFlowValueProperty.Value.Value;
                                double flow = m_FlowValueProperty.Value.Value;
                                if (flow >= 0.01)
                                {
                                    // The int split flow is divided as a double and truncated
                                    // toward zero: a split flow of 50 over a flow of 1.2 gives
                                    // 41.67, published as 41.
                                    splitRatio = (int)(splitFlow / flow);
                                }
                            }
                        }
                    }
                }

                m_SplitRatioProperty.Update(splitRatio);
            }
        }
    }
}
