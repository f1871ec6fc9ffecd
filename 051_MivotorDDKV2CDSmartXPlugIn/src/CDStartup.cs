/*
 * Builds the SmartStartup settings tree and startup tasks for one detector device. The constructor
 * first registers the device node, then adds auto zero, data collection rate and rise time, plus
 * noise and drift limits when the device has a matching element. For every driver ID other than
 * "ICS-4000-QD" it also adds a cell temperature category. Each property node is attached under the
 * device node and paired with a SimplePropertyTask. Other tasks take lambdas that are evaluated
 * later, so they read the selection and enabled state that holds when steps are built. Event
 * handlers keep dependent nodes enabled in step with their categories and flag data rates outside
 * a fixed list, and CDTask adds the acquisition and equilibration command steps.
 */
using System;
using System.Collections.Generic;
using Mivotor.DDK.V2.CommonTasks.SmartXPlugIn;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.CD.SmartXPlugIn.Properties;

namespace Mivotor.DDK.V2.CD.SmartXPlugIn
{

    internal class CDStartup
    {
        /// <summary>
        /// Matches a Device child that has a Noise struct with an UpperLimit property; the first
        /// match names the element whose Noise, Drift, AcqOn, StartEquilibration and Equilibration
        /// symbols are used.
        /// </summary>
        const string CDDeviceXPath = "Device[Struct[@Name='Noise'][Property[@Name='UpperLimit']]]";
        /// <summary>
        /// Matches a Device child exposing TemperatureSet; its first match supplies the Mode,
        /// TemperatureSet, ReadyTempDelta and TemperatureState paths.
        /// </summary>
        const string CDHeaterDeviceXPath = "Device[Property[@Name='TemperatureSet']]";
        /// <summary>
        /// The startup node for AutoZero
        /// </summary>
        private ISmartXCategoryNode m_AutoZero;

        /// <summary>
        /// Startup nodes for Noise Set
        /// </summary>
        private ISmartXCategoryNode m_UseNoise;

        /// <summary>
        /// Startup nodes for Drift Set
        /// </summary>
        private ISmartXCategoryNode m_UseDrift;

        /// <summary>
        /// The startup node for the cell temperature
        /// </summary>
        private ISmartXCategoryNode m_TemperatureCategory;

        /// <summary>
        /// The temperature nodes stay null when their symbol is missing or the temperature category
        /// is not built, which is why both enable helpers check each one for null.
        /// </summary>
        private ISmartXPropertyNode m_ModeNode = null;

        private ISmartXPropertyNode m_TemperatureActualNode = null;

        private ISmartXPropertyNode m_TemperatureCompensationNode = null;

        private ISmartXPropertyNode m_ReadyTempDeltaNode = null;

        /// <summary>
        /// Allowed data collection rates in Hz; ValidDataCollectionRate accepts a value only if it
        /// equals one entry, so 5 passes while 4 or 5.5 is rejected.
        /// </summary>
        private static readonly double[] m_DataCollectionRates = new double[] { 1,2,5,10, 20, 50, 100 };//Hz

        /// <summary>
        /// Starting values passed to CreatePropertyNode for the rise time, drift, noise and ready
        /// temperature delta nodes.
        /// </summary>
        private const double DefaultRiseTime = 0.5;//sec
        private const double DefaultDriftLimit = 40;//nS/min
        private const double DefaultNoiseLimit= 0.03;//nS
        private const double DefaultTemperatureDeltaNone = 0.0;
        /// <summary>
        /// Device registration and every task added here use the Detector category.
        /// </summary>
        private const DeviceCategory m_DeviceCategory = DeviceCategory.Detector;
        private readonly ISmartXSettings m_Settings;
        private readonly ISmartStartup m_SmartX;
        private readonly IStartupTaskCollection m_Tasks;
        private readonly ISymbol m_DeviceSymbol;
        private readonly ISmartXDeviceNode m_DeviceNode;
        private ISmartXPropertyNode m_RiseTimeNode;
        private ISmartXPropertyNode m_DataNode;
        private ISmartXPropertyNode m_NoiseNode;
        private ISmartXPropertyNode m_DriftNode;
        private string m_DeviceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="CDStartup"/> class.
        /// </summary>
        /// <param name="plugIn">The <see cref="ISmartXPlugIn"/> object.</param>
        /// <param name="symbol">The detector device <see cref="ISymbol"/> object.</param>
        public CDStartup(ISmartXPlugIn plugIn, ISymbol symbol)
        {
            m_DeviceSymbol = symbol;
            m_SmartX = plugIn.SmartStartup;
            m_Tasks = m_SmartX.Tasks;
            m_Settings = m_SmartX.Settings;
            // Must run before any Create call, because every category and property node created
            // afterwards is added to m_DeviceNode.Children.
            m_DeviceNode = m_Settings.RegisterDevice(m_DeviceCategory, symbol);

            // Detector components are always created. The temperature category is skipped for
            // "ICS-4000-QD", leaving m_TemperatureCategory and the temperature nodes null.
            CreateCDComponents();
            if (plugIn.DriverID != "ICS-4000-QD")
            {
                CreateCellTemperature();
            }
        }

        /// <summary>
        /// Create Noise, Drift nodes
        /// </summary>
        private void CreateCDComponents()
        {
            // Auto zero is created first, so its category precedes the property nodes in the
            // device node's children.
            CreateAutoZero();
            INumericProperty dataRatePrp = m_DeviceSymbol.Child("Data_Collection_Rate") as INumericProperty;
            m_DataNode = m_Settings.CreatePropertyNode(dataRatePrp, Resources.StartupSettingDataCollectionRate);
            // The data rate takes its value from the method, unlike rise time below.
            m_DataNode.UseMethodValue = true;
            AddPropertyTask(m_DataNode);
            // Subscribed after AddPropertyTask, so only later changes to Value are validated
            // against m_DataCollectionRates.
            m_DataNode.Value.PropertyChanged += OnDataCollectionValueChanged;
            // The local variable is reused for Rise_Time. UseMethodValue is false, so this node
            // starts from DefaultRiseTime (0.5 s).
            dataRatePrp = m_DeviceSymbol.Child("Rise_Time") as INumericProperty;
            m_RiseTimeNode = m_SmartX.Settings.CreatePropertyNode(dataRatePrp, Resources.StartupSettingRiseTime, DefaultRiseTime);
            m_RiseTimeNode.UseMethodValue = false;
            AddPropertyTask(m_RiseTimeNode);

            // Noise, drift, the CD task and the equilibration wait are added only if some element
            // matches CDDeviceXPath; with several matches only the first is used.
            IList<ISymbol> elemens = m_DeviceSymbol.SelectSymbols(CDDeviceXPath);
            if (elemens.Count > 0)
            {
                // For an element named "CD" this builds "CD.Noise.UpperLimit". The noise category
                // and node are created only when that child is a numeric property.
                string path = elemens[0].Name + ".Noise.UpperLimit";
                INumericProperty prop = m_DeviceSymbol.Child(path) as INumericProperty;
                if (prop != null)
                {
                    m_UseNoise = m_Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, "UseNoise"), Resources.StartupSettingNoiseLimit);
                    m_UseNoise.SetSelectable(true);
                    m_UseNoise.IsAdvancedSetting = false;
                    // The checkbox category drives m_NoiseNode.Enabled through
                    // OnUseNoiseSelectedChanged.
                    m_UseNoise.SelectedChanged += OnUseNoiseSelectedChanged;
                    m_DeviceNode.Children.Add(m_UseNoise);

                    m_NoiseNode = m_SmartX.Settings.CreatePropertyNode(prop, Resources.StartupSettingNoiseValue, DefaultNoiseLimit);
                    m_NoiseNode.UncheckedValue = false;
                    AddPropertyTask(m_NoiseNode);
                }
                // Same pattern for drift. The category is wired to OnUseDriftSelectedChanged, and
                // the node starts from DefaultDriftLimit (40 nS/min).
                path = elemens[0].Name + ".Drift.UpperLimit";
                prop = m_DeviceSymbol.Child(path) as INumericProperty;
                if (prop != null)
                {
                    m_UseDrift = m_Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, "Usedrift"), Resources.StartupSettingDriftLimit);
                    m_UseDrift.SetSelectable(true);
                    m_UseDrift.IsAdvancedSetting = false;
                    m_UseDrift.SelectedChanged += OnUseDriftSelectedChanged;
                    m_DeviceNode.Children.Add(m_UseDrift);

                    m_DriftNode = m_SmartX.Settings.CreatePropertyNode(prop, Resources.StartupSettingDriftValue, DefaultDriftLimit);
                    m_DriftNode.UseMethodValue = false;
                    AddPropertyTask(m_DriftNode);
                }

                // Kept so CreateCDTask and the Equilibration wait task address the same element.
                m_DeviceName = elemens[0].Name;
                CreateCDTask(m_DeviceName);
                // Waits on the element's Equilibration symbol, which CDTask starts with
                // StartEquilibration. It applies only while the device node can create steps.
                m_Tasks.Add( new SystemWaitTask(m_DeviceSymbol, m_DeviceName + ".Equilibration", () => m_DeviceNode.CanCreateSteps), m_DeviceCategory);
            }
        }

        private void OnDataCollectionValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value notifications are checked; other property names are ignored.
            if (e.PropertyName == "Value")
            {
                // An invalid rate puts a constraint error with the select-from-list message on the
                // value. A valid rate clears it.
                if (!ValidDataCollectionRate())
                {
                    ((ISupportConstraintError)m_DataNode.Value).ConstraintError.SetError(Resources.SelectValueFromList);
                }
                else
                {
                    ((ISupportConstraintError)m_DataNode.Value).ConstraintError.ResetError();
                }
            }
        }

        private bool ValidDataCollectionRate()
        {
            INumericSymbolValue dataRate = m_DataNode.Value as INumericSymbolValue;
            // Array.IndexOf compares by exact equality, so 10 matches but 10.0001 returns -1 and
            // is rejected.
            return (Array.IndexOf(m_DataCollectionRates, dataRate.Value) >= 0);
        }

        private void OnTemperatureCategorySelectedChanged(object sender, EventArgs e)
        {
            // Ticking or unticking the temperature category enables or disables all four
            // temperature nodes, Mode included.
            EnableTemperatureProperties(m_TemperatureCategory.Selected);
        }

        /// <summary>
        /// Unlike EnableCellTeperatireComponents, this also switches the Mode node.
        /// </summary>
        private void EnableTemperatureProperties(bool enable)
        {
            if (m_ModeNode != null)
                m_ModeNode.Enabled = enable;
            if (m_TemperatureActualNode != null)
                m_TemperatureActualNode.Enabled = enable;
            if (m_TemperatureCompensationNode != null)
                m_TemperatureCompensationNode.Enabled = enable;
            if (m_ReadyTempDeltaNode != null)
                m_ReadyTempDeltaNode.Enabled = enable;
        }
        private void CreateCellTemperature()
        {
            // The category is created and added before the heater lookup, so it appears even when
            // no element matches CDHeaterDeviceXPath.
            m_TemperatureCategory = m_Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, "Temperature"), Resources.CategoryCellTemperature);
            m_TemperatureCategory.SetSelectable(true);
            m_TemperatureCategory.IsAdvancedSetting = false;
            m_TemperatureCategory.SelectedChanged += OnTemperatureCategorySelectedChanged;

            m_DeviceNode.Children.Add(m_TemperatureCategory);
            IList<ISymbol> symbols = m_DeviceSymbol.SelectSymbols(CDHeaterDeviceXPath);
            if (symbols.Count > 0)
            {
                string path = symbols[0].Name + ".Mode";
                INumericProperty prop = m_DeviceSymbol.Child(path) as INumericProperty;
                if (prop != null)
                {
                    m_ModeNode = m_Settings.CreatePropertyNode(prop, Resources.StartupSettingMode);
                    // Mode changes enable or disable the other temperature nodes; see
                    // OnModeValuePropertyChanged.
                    m_ModeNode.Value.PropertyChanged += OnModeValuePropertyChanged;
                    m_ModeNode.UseMethodValue = true;
                    AddTenperaturePropertyTask(m_ModeNode);
                }

                path = symbols[0].Name + ".TemperatureSet";
                prop = m_DeviceSymbol.Child(path) as INumericProperty;
                if ( prop != null )
                {
                    m_TemperatureActualNode = m_Settings.CreatePropertyNode(prop, Properties.Resources.SettingTemperatureSet);
                    AddTenperaturePropertyTask(m_TemperatureActualNode);
                    m_TemperatureActualNode.UseMethodValue = true;
                }

                // Temperature_Compensation is looked up directly on the device symbol, not under
                // the heater element.
                prop = m_DeviceSymbol.Child("Temperature_Compensation") as INumericProperty;
                if (prop != null)
                {
                    m_TemperatureCompensationNode = m_Settings.CreatePropertyNode(prop, Properties.Resources.StartupSettingTemperatureCompensation);
                    AddTenperaturePropertyTask(m_TemperatureCompensationNode);
                }

                path = symbols[0].Name + ".ReadyTempDelta";
                prop = m_DeviceSymbol.Child(path) as INumericProperty;
                if (prop != null)
                {
                    // ReadyTempDelta starts at DefaultTemperatureDeltaNone (0.0) and ignores the
                    // method value.
                    m_ReadyTempDeltaNode = m_Settings.CreatePropertyNode(prop, Resources.StartupSettingReadyTempDelta,DefaultTemperatureDeltaNone);
                    AddTenperaturePropertyTask(m_ReadyTempDeltaNode);
                    m_ReadyTempDeltaNode.UseMethodValue = false;
                    path = symbols[0].Name + ".TemperatureState";
                    // The TemperatureState wait is added only when ReadyTempDelta exists. It runs
                    // only while the category is selected, the device node can create steps and
                    // the TemperatureSet node is enabled.
                    m_Tasks.Add(new SystemWaitTask(m_DeviceSymbol, path, () => m_TemperatureCategory.Selected && m_DeviceNode.CanCreateSteps && m_TemperatureActualNode.Enabled), m_DeviceCategory);
                }
            }
        }

        private void OnModeValuePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                // A mode value of exactly 1 with the category selected enables ready delta,
                // temperature set and compensation. Any other value disables them, while the Mode
                // node itself stays enabled.
                EnableCellTeperatireComponents(m_ModeNode.ValueAsDouble == 1 && m_TemperatureCategory.Selected);
            }
        }
        private void CreateAutoZero()
        {
            m_AutoZero = m_Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, "autoZero"), Resources.StartupSettingAutoZero);
            // Not selectable, yet the auto zero task's condition reads m_AutoZero.Selected when
            // steps are built.
            m_AutoZero.SetSelectable(false);
            m_AutoZero.IsAdvancedSetting = false;
            m_DeviceNode.Children.Add(m_AutoZero);
            // Created without a property and tied to the PostRun stage name. It runs only when the
            // device node can create steps and auto zero is selected.
            AutoZeroTask autoZeroTask = new AutoZeroTask(m_DeviceSymbol, (INumericProperty)null, () => m_DeviceNode.CanCreateSteps && m_AutoZero.Selected, SmartStartupStage.PostRun.ToString());
            m_Tasks.Add(autoZeroTask, m_DeviceCategory);
        }

        private void OnUseNoiseSelectedChanged(object sender, EventArgs e)
        {
            m_NoiseNode.Enabled = m_UseNoise.Selected;
        }

        private void OnUseDriftSelectedChanged(object sender, EventArgs e)
        {
            m_DriftNode.Enabled = m_UseDrift.Selected;
        }

        private void EnableCellTeperatireComponents(bool enabled)
        {
            if (m_ReadyTempDeltaNode != null)
                m_ReadyTempDeltaNode.Enabled = enabled;
            if (m_TemperatureActualNode != null)
                m_TemperatureActualNode.Enabled = enabled;
            if (m_TemperatureCompensationNode != null)
                m_TemperatureCompensationNode.Enabled = enabled;
        }
        /// <summary>
        /// Adds the node under the device and schedules its value in the Off stage.
        /// </summary>
        private void AddPropertyTask(ISmartXPropertyNode node)
        {
            m_DeviceNode.Children.Add(node);
            SimplePropertyTask task = new SimplePropertyTask(node, SmartStartupStage.Off.ToString());
            m_Tasks.Add(task, m_DeviceCategory);
        }

        /// <summary>
        /// Same as AddPropertyTask, but temperature settings go to the Stabilize stage.
        /// </summary>
        private void AddTenperaturePropertyTask(ISmartXPropertyNode node)
        {
            m_DeviceNode.Children.Add(node);
            SimplePropertyTask task = new SimplePropertyTask(node, SmartStartupStage.Stabilize.ToString());
            m_Tasks.Add(task, m_DeviceCategory);
        }

        private void CreateCDTask(string deviceName)
        {
            // Adds the command steps for the matched element, gated by the device node's
            // CanCreateSteps.
            m_Tasks.Add(new CDTask(m_DeviceSymbol, deviceName, () => m_DeviceNode.CanCreateSteps), m_DeviceCategory);
        }
    }

    /// <summary>
    /// Adds the detector's acquisition on, equilibration start and acquisition off commands to the
    /// startup method.
    /// </summary>
    internal class CDTask : ISmartXTask
    {
        private readonly ISymbol m_DeviceSymbol;
        private readonly Func<bool> m_Enabler;
        private readonly string m_DeviceName;

        public CDTask(ISymbol deviceSymbol, string deviceName, Func<bool> enabler)
        {
            m_DeviceSymbol = deviceSymbol;
            m_Enabler = enabler;
            m_DeviceName = deviceName;
        }

        public bool CanCreateSteps
        {
            // The enabler is invoked on every read, so the result follows the current settings
            // state.
            get { return m_Enabler.Invoke(); }
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {

            // AcqOn goes into the first time step of the BlinkOff stage, which OnDefineStages
            // registers.
            ITimeStep startTimeStep = args.Method.GetStartupStage(SmartStartupStage.BlinkOff).TimeSteps[0];
            args.Method.AddCommandStep(startTimeStep, m_DeviceSymbol.Child(m_DeviceName + ".AcqOn") as ICommand);

            // StartEquilibration goes into the first time step of RampStart; the wait task in
            // CDStartup monitors the resulting equilibration.
            startTimeStep = args.Method.GetStartupStage(SmartStartupStage.RampStart).TimeSteps[0];
            args.Method.AddCommandStep(startTimeStep, m_DeviceSymbol.Child(m_DeviceName + ".StartEquilibration") as ICommand);

            //No Equilibration steps as the command above starts the equl, monitor it the device task.

            startTimeStep = args.Method.GetStartupStage(SmartStartupStage.Shutdown).TimeSteps[0];
            // AcqOff is placed in the first time step of the Finish stage.
            startTimeStep = args.Method.GetStartupStage(SmartStartupStage.Finish).TimeSteps[0];

            //Switch Off Detector
            ISymbol acquisitionOffSymbol = m_DeviceSymbol.Child(m_DeviceName).Child("AcqOff");
            // AcqOff is resolved as a child of the element symbol rather than by a dotted path.
            ISymbolStep currCmd = args.Method.CreateStep(acquisitionOffSymbol);
            // Wrapped in an if block on System.MethodIsRunning, so acquisition is switched off
            // only when that condition holds.
            args.Method.AddIfBlock(startTimeStep, "System.MethodIsRunning", new ISymbolStep[]{ currCmd}, null);
    }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // Registers BlinkOff at time zero, the stage whose first time step receives the AcqOn
            // command.
            args.RegisterStage(SmartStartupStage.BlinkOff, MethodTime.FromMinutes(0));
        }
    }
}
