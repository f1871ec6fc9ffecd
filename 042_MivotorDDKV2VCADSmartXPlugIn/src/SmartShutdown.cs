using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VCAD.SmartXPlugIn
{
    internal class SmartShutdown : ShutdownStandbyComponentBase
    {
        #region Private Properties

        /// <summary>
        /// Device symbol
        /// </summary>
        private ISymbol DeviceSymbol { get; set; }

        /// <summary>
        /// Shutdown component node
        /// </summary>
        private ISmartXSettingsNode ShutdownDeviceNode { get; set; }

        /// <summary>
        /// Standby component node
        /// </summary>
        private ISmartXSettingsNode StandbyDeviceNode { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Create shutdown tasks.
        /// </summary>
        /// <param name="plugIn">The smartX plugin to wrap</param>
        public SmartShutdown(ISmartXPlugIn plugIn) : base(plugIn)
        {
            // This must be set first because both the standby settings ID and the shutdown
            // registration use it.
            DeviceSymbol = plugIn.Symbol;

            var s = new SettingsID(DeviceSymbol, "Dummy"); // We don't need this for this plugin
            StandbyDeviceNode = base.StandbySettings.CreateCategoryNode(s, "Dummy");  // We don't need this for this plugin
            // Shutdown settings are registered under the VCAD category for this device symbol.
            ShutdownDeviceNode = base.ShutdownSettings.RegisterDevice(DeviceCategory.VCAD, DeviceSymbol);

            CreateComponents();
        }

        #endregion

        #region Private Methods

        private void CreateComponents()
        {
            // The shutdown and standby components are built only after both nodes exist. The
            // component is not kept after it registers them.
            new CADetectorDeviceComponent(base.PlugIn, DeviceSymbol, ShutdownDeviceNode, StandbyDeviceNode).CreateComponents();
        }
        #endregion
    }
}
