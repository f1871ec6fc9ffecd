using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.CD.SmartXPlugIn.Properties;

namespace Mivotor.DDK.V2.CD.SmartXPlugIn
{
    /// <summary>
    /// Defines the Shutdown and the Standby components for the QD
    /// series instruments.
    /// </summary>
    internal class QDShutdown : ShutdownStandbyComponentBase
    {
        #region ConstDeclarations

        /// <summary>
        /// Default cell value.
        /// </summary>
        private const double DefaultCellOff = 0.0;

        #endregion ConstDeclarations

        #region PrivateMemberDeclaration

        /// <summary>
        /// Device category.
        /// We always need to set this to "DeviceCategory.Detector":
        /// otherwise this plugin is recognized as QD Scanner.
        /// </summary>
        private const DeviceCategory m_DeviceCategory = DeviceCategory.Detector;

        /// <summary>
        /// Holds the detector ScPi Symbol.
        /// </summary>
        private readonly ISymbol m_DeviceSymbol;

        /// <summary>
        /// The ISmartShutdown component.
        /// </summary>
        private readonly ISmartShutdown m_ShutdownComponent;

        /// <summary>
        /// The ISmartStandby component.
        /// </summary>
        private readonly ISmartStandby m_StandbyComponent;

        /// <summary>
        /// Holds the shutdown configuration device node.
        /// </summary>
        private readonly ISmartXDeviceNode m_ShutdownDeviceNode;

        /// <summary>
        /// Holds the standby configuration device node.
        /// </summary>
        private readonly ISmartXDeviceNode m_StandbyDeviceNode;

        /// <summary>
        /// Defines the cell node to enable/disable shutdown funcionality.
        /// </summary>
        private ISmartXPropertyNode m_CellNode;

        /// <summary>
        /// Defines the high voltage node to enable/disable shutdown functionality.
        /// </summary>
        private ISmartXPropertyNode m_VoltageNode;

        /// <summary>
        /// Defines the cell node to enable/disable standby funcionality.
        /// </summary>
        private ISmartXPropertyNode m_CellStandby;

        /// <summary>
        /// Defines the high voltage node to enable/disable standby functionality.
        /// </summary>
        private ISmartXPropertyNode m_VoltageStandby;
        #endregion PrivateMemberDeclaration

        /// <summary>
        /// Initializes a new instance of the <see cref="QDShutdown"/> class.
        /// </summary>
        /// <param name="plugIn">The SmartX plugIn.</param>
        public QDShutdown(ISmartXPlugIn plugIn) : base(plugIn)
        {
            // Store device symbol and shutdown/standby components.
            m_DeviceSymbol = plugIn.Symbol;
            m_ShutdownComponent = plugIn.SmartShutdown;
            m_StandbyComponent = plugIn.SmartStandby;

            // Register device using its own category
            m_ShutdownDeviceNode =
                ShutdownSettings.RegisterDevice(m_DeviceCategory, m_DeviceSymbol);
            // Standby uses the same category and symbol, so each settings tree gets its own node
            // for this detector.
            m_StandbyDeviceNode =
                StandbySettings.RegisterDevice(m_DeviceCategory, m_DeviceSymbol);
            //Create tasks for components settings nodes.
            CreateShutDownStandbyComponents();
        }

        /// <summary>
        /// Creates the tasks for the instrument method
        /// shutdown and standby settings nodes.
        /// </summary>
        private void CreateShutDownStandbyComponents()
        {
            //cell
            INumericProperty sym = m_DeviceSymbol.Child("CellControl") as INumericProperty;
            // The as cast leaves sym null when the CellControl child is not an INumericProperty.
            // The same sym feeds both the shutdown and the standby cell nodes.
            m_CellNode = m_ShutdownComponent.Settings.CreatePropertyNode(
                                sym, Resources.StartupSettingCell, DefaultCellOff);
            // Cell control does not take the method's value, so shutdown applies DefaultCellOff
            // (0.0) whatever the method sets.
            m_CellNode.UseMethodValue = false;
            AddShutdownTask(m_CellNode);

            // Create cell settings for instrument method standby node
            m_CellStandby = m_StandbyComponent.Settings.CreatePropertyNode(
                sym, Resources.StartupSettingCell, DefaultCellOff);
            // As with shutdown, standby cell control stays at DefaultCellOff instead of the
            // method's value.
            m_CellStandby.UseMethodValue = false;
            AddStandbyTask(m_CellStandby);

            //voltage
            sym = m_DeviceSymbol.Child("Voltage") as INumericProperty;
            // sym is reassigned here; the two cell nodes were already created with the CellControl
            // symbol.
            m_VoltageNode = m_ShutdownComponent.Settings.CreatePropertyNode(
                                sym, Resources.StartupSettingVoltage, null);
            // Voltage gets no fixed default (null is passed). With UseMethodValue set, the
            // shutdown value follows the voltage the instrument method sets.
            m_VoltageNode.UseMethodValue = true;
            AddShutdownTask(m_VoltageNode);

            // Create voltage settings for instrument method standby node
            m_VoltageStandby = m_StandbyComponent.Settings.CreatePropertyNode(
                                sym, Resources.StartupSettingVoltage, null);
            // Standby voltage likewise follows the method value and has no fixed default.
            m_VoltageStandby.UseMethodValue = true;
            AddStandbyTask(m_VoltageStandby);
        }

        /// <summary>
        /// Creates task for shutdown components.
        /// </summary>
        /// <param name="node">The component node.</param>
        private void AddShutdownTask(ISmartXPropertyNode node)
        {
            // The node is added under this detector's registered device node in the shutdown
            // settings.
            m_ShutdownDeviceNode.Children.Add(node);
            // The stage is passed as the enum member's name. The Detector category matches the one
            // used when the device node was registered in the constructor.
            m_ShutdownComponent.Tasks.Add(
                        new Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components.
                        SimplePropertyTask(node, SmartShutdownStage.BeforeMethod.ToString()),
                        m_DeviceCategory);
        }

        /// <summary>
        /// Creates task for standby components.
        /// </summary>
        /// <param name="node">The system item node.</param>
        private void AddStandbyTask(ISmartXPropertyNode node)
        {
            m_StandbyDeviceNode.Children.Add(node);
            // Standby tasks also use the SmartShutdownStage enum, so they too run before the
            // method.
            m_StandbyComponent.Tasks.Add(
                        new Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components.
                        SimplePropertyTask(node, SmartShutdownStage.BeforeMethod.ToString()),
                        m_DeviceCategory);
        }
    }
}
