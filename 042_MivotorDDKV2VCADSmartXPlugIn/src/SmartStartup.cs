/*
 * Builds the startup tasks and settings for one VCAD-category device. The constructor stores the
 * plugin and device symbol and registers the device to get its settings node. It then adds
 * autozero and evaporator-temperature tasks and builds a detector component from filtered channel
 * symbols and property descriptions. Finally it overrides two channel limit defaults and queues a
 * demo-file task. Each task added here has a condition delegate that reads DeviceNode.Selected
 * when it is called, so the device's current selection decides whether the task applies.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VCAD.SmartXPlugIn.Properties;

namespace Mivotor.DDK.V2.VCAD.SmartXPlugIn
{
    /// <summary>
    /// Startup tasks
    /// </summary>
    internal class SmartStartup : StartupComponentBase
    {
        #region Constants

        /// <summary>
        /// SmartX vcad filename for demo screen.
        /// </summary>
        private const string SmartXDemoFilenameVCAD = "SmartStartup.vcad";

        /// <summary>
        /// Default vcad filename for demo screen.
        /// </summary>
        private const string DefaultDemoFilenameVCAD = "demo.vcad";

        /// <summary>
        /// Default noise upper limit
        /// </summary>
        private const double DefaultNoiseUpperLimit = 0.5d;

        /// <summary>
        /// Default drift upper limit
        /// </summary>
        private const double DefaultDriftUpperLimit = 5.0d;

        /// <summary>
        /// Auto zero task minimum duration in minutes
        /// </summary>
        private const double AutoZeroTaskMinDurationMinutes = 0.5d;

        /// <summary>
        /// Device category
        /// </summary>
        private const DeviceCategory Category = DeviceCategory.VCAD;
        #endregion

        #region Private Fields

        /// <summary>
        /// Plug in instance to create components and tasks.
        /// </summary>
        private readonly ISmartXPlugIn m_plugIn;
        #endregion

        #region Constructors

        public SmartStartup(ISmartXPlugIn plugIn) : base(plugIn.SmartStartup)
        {
            // m_plugIn, DeviceSymbol and DeviceNode must be assigned before the Create calls
            // below, which read them; DeviceSymbol is read at once, while DeviceNode is read later
            // through the task delegates.
            m_plugIn = plugIn;
            DeviceSymbol = plugIn.Symbol;
            DeviceNode = plugIn.SmartStartup.Settings.RegisterDevice(Category, DeviceSymbol);

            CreateAutozeroComponents();
            CreateEvapTempCtrlComponents();

            // The channel and property sequences are lazy, so they are only enumerated when the
            // component consumes them.
            var detectorDeviceComponent = new CADetectorDeviceComponent(
                plugIn.SmartStartup,
                DeviceSymbol,
                DeviceNode,
                GetChannels(),
                GetChannelProperties(),
                GetDeviceProperties());

            detectorDeviceComponent.CreateComponents();

            // The key equals SymbolName.NoiseUpperLimit, which GetChannelProperties lists; the
            // node is set not to take the method value and gets 0.5 as its default.
            var noiseUpperLimitNode = detectorDeviceComponent.GetChannelSettingsNode("Noise.UpperLimit");
            noiseUpperLimitNode.UseMethodValue = false;
            noiseUpperLimitNode.DefaultValue = SmartStartup.DefaultNoiseUpperLimit;

            // Same pattern for drift, with a default of 5.0.
            var driftUpperLimitNode = detectorDeviceComponent.GetChannelSettingsNode("Drift.UpperLimit");
            driftUpperLimitNode.UseMethodValue = false;
            driftUpperLimitNode.DefaultValue = SmartStartup.DefaultDriftUpperLimit;

            // The as-cast yields null when the child is missing or is not a string property, which
            // leaves demo mode false.
            var serialNumberProperty = DeviceSymbol.Child("MainBoardSerialNo") as IStringProperty;
            // Demo mode is decided once here: the online serial number must equal "MainBoardSN",
            // ignoring case under the current culture, and the captured bool does not follow later
            // changes of the property.
            bool isDriverInDemoMode = serialNumberProperty != null &&
                serialNumberProperty.OnlineValue.Equals("MainBoardSN", System.StringComparison.CurrentCultureIgnoreCase);

            // The task's condition needs both the captured demo flag and the node's selection at
            // call time; the SmartX file name is passed before the default file name.
            var demoFileTask = new DetectorDemoFileTask(DeviceSymbol, () => isDriverInDemoMode && DeviceNode.Selected,
                SmartXDemoFilenameVCAD, DefaultDemoFilenameVCAD);

            // Unlike the evaporator task, this one is added with device scope, through base.Tasks.
            base.Tasks.Add(demoFileTask, Category, StartupScope.Device);
        }
        #endregion

        #region Private properties

        /// <summary>
        /// Device symbol
        /// </summary>
        private ISymbol DeviceSymbol { get; set; }

        /// <summary>
        /// Device settings node
        /// </summary>
        private ISmartXSettingsNode DeviceNode { get; set; }

        #endregion

        #region Private Method

        /// <summary>
        /// Creates auto zero task
        /// </summary>
        private void CreateAutozeroComponents()
        {
            // May be null if the device has no numeric Ready child; it is passed to both autozero
            // tasks as is.
            var readyProperty = DeviceSymbol.Child("Ready") as INumericProperty;

            // For some drivers, we want to have this task run twice, first at stage 
            // SmartStartupStage.PreDeviceStart so that autozero can be taken before 
            // sampler gets injected to avoid carryover.
            if (!m_plugIn.DriverID.Equals(DriverID.VCAD, System.StringComparison.InvariantCulture))
            {
                // Reached only when the plugin's driver id differs from the VCAD constant under
                // invariant-culture comparison, so a VCAD driver gets only the SetAutozero-stage
                // task below.
                var task1 = new AutoZeroTask(DeviceSymbol, readyProperty, () => DeviceNode.Selected, SmartStartupStage.PreDeviceStart.ToString());

                // Gives the pre-start autozero a minimum duration of 0.5 minutes, that is 30
                // seconds; the SetAutozero task is not given one here.
                task1.TaskMinDurationMinutes = AutoZeroTaskMinDurationMinutes;
                SmartX.Tasks.Add(task1, Category);
            }

            // Added for every driver id, with device scope, at the SetAutozero stage; stages are
            // passed as their enum names.
            var task2 = new AutoZeroTask(DeviceSymbol, readyProperty, () => DeviceNode.Selected, SmartStartupStage.SetAutozero.ToString());

            SmartX.Tasks.Add(task2, Category, StartupScope.Device);
        }

        /// <summary>
        /// Creates evaporator temperature control task
        /// </summary>
        private void CreateEvapTempCtrlComponents()
        {
            // turn on any evaporator temperature controller
            INumericProperty Evaporator_TempCtrl = DeviceSymbol.Child(SymbolName.EvaporatorTempCtrl) as INumericProperty;

            // Assigns "On" to the evaporator temperature control at the DeviceStart stage while
            // the device node is selected; a missing or non-numeric child makes the property
            // argument null.
            var task1 = new AssignPropertyTask(() => DeviceNode.Selected, Evaporator_TempCtrl, "On",
                SmartStartupStage.DeviceStart.ToString());

            this.SmartX.Tasks.Add(task1, DeviceCategory.VCAD);
        }


        /// <summary>
        /// Gets channel properties
        /// </summary>
        /// <returns>Channel properties</returns>
        private IEnumerable<CADetectorDeviceComponent.PropertyDescription> GetChannelProperties()
        {
            // Yielded lazily, so the resource strings are read each time the sequence is
            // enumerated; each entry pairs a channel symbol name with its display text.
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.PowerFunction, Resources.StartupSettingChannelPowerFunction);
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.FilterConstant, Resources.StartupSettingChannelFilterConstant);
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.NoiseUpperLimit, Resources.StartupSettingNoiseLimit);
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.DriftUpperLimit, Resources.StartupSettingDriftLimit);
        }

        /// <summary>
        /// Gets device properties
        /// </summary>
        /// <returns>Device properties</returns>
        private IEnumerable<CADetectorDeviceComponent.PropertyDescription> GetDeviceProperties()
        {
            // Device-level properties, described the same way as the channel ones.
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.DataCollectionRate, Resources.StartupSettingDCR);
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.EvaporatorTemperatureNominal, Resources.StartupSettingEvaporatorTemperatureNominal);
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.EvaporatorWaitForTempReady, Resources.StartupSettingEvaporatorWaitForTempReady);
            yield return new CADetectorDeviceComponent.PropertyDescription(SymbolName.EvaporatorWaitForTempReadyDelta, Resources.StartupSettingEvaporatorWaitForTempReadyDelta);
        }

        /// <summary>
        /// Gets channel symbols
        /// </summary>
        /// <returns>Channel symbols</returns>
        private IEnumerable<ISymbol> GetChannels()
        {
            // Keeps only detector children that have a PowerFunction child, e.g. detectors A and B
            // where only A has one yield just A; the Where is deferred and rechecked on each
            // enumeration.
            return DeviceSymbol.ChildrenOfType(SymbolType.Detector).Where(symbol => symbol.Child(SymbolName.PowerFunction) != null);
        }
        #endregion
    }
}
