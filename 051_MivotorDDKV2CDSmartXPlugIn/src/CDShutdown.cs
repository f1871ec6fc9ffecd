/*
 * Adds a cell temperature option for one device to both the smart shutdown and smart standby
 * settings. The constructor registers the device with each, then finds the first child device that
 * has a TemperatureSet property. For each of the two, it builds a "Use" category under the device
 * node and, if that heater exists, a TemperatureSet property node with a task at the PreLampOff
 * stage. The node starts disabled and is switched on or off by the category's SelectedChanged
 * handler. The shutdown and standby sides keep separate nodes and do not share them.
 */
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.CD.SmartXPlugIn.Properties;

namespace Mivotor.DDK.V2.CD.SmartXPlugIn
{
    internal class CDShutdown : ShutdownStandbyComponentBase
    {


        public CDShutdown(ISmartXPlugIn plugIn) : base(plugIn)
        {
            m_DeviceSymbol = plugIn.Symbol;
            m_ShutdownComponent = plugIn.SmartShutdown;
            m_StandbyComponent = plugIn.SmartStandby;

            // Both device nodes and the heater name must be set before the two Create calls below,
            // which read them.
            m_ShutdownDeviceNode = ShutdownSettings.RegisterDevice(m_DeviceCategory, m_DeviceSymbol);
            m_StandbyDeviceNode = StandbySettings.RegisterDevice(m_DeviceCategory, m_DeviceSymbol);

            // Only the first match is used; with no match the name stays empty and neither side
            // gets a temperature node or task.
            var heaters = m_DeviceSymbol.SelectSymbols(CDHeaterDeviceXPath);

            if (heaters.Count > 0)
                m_HeaterDeviceName = heaters[0].Name;
            else
                m_HeaterDeviceName = string.Empty;
            
            CreateShutDownComponents();
            CreateStandbyComponents();
        }

        /// <summary>
        /// The category is always created and attached, even when no heater was found.
        /// </summary>
        private void CreateShutDownComponents()
        {
            // Create setting node in smart shutdown.
            m_Category = m_ShutdownComponent.Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol,m_CategoryNameUse), Resources.CategoryCellTemperature);
            m_Category.SetSelectable(false);
            m_Category.IsAdvancedSetting = false;
            m_Category.SelectedChanged += OnSelectedChanged;

            m_ShutdownDeviceNode.Children.Add(m_Category);

            if (!string.IsNullOrEmpty(m_HeaterDeviceName))
            {
                var temperaturePropertyPath = $"{m_HeaterDeviceName}.TemperatureSet";
                // If the child is missing or not an INumericProperty, no node or task is made, and
                // the selection handler then finds a null node.
                if ((m_DeviceSymbol.Child(temperaturePropertyPath) is INumericProperty temp))
                {
                    m_TemperatureActualNode = m_ShutdownComponent.Settings.CreatePropertyNode(
                        temp, Resources.SettingTemperatureSet);
                    // Stays disabled until the category becomes selected; OnSelectedChanged sets
                    // it from then on.
                    m_TemperatureActualNode.Enabled = false;
                    m_TemperatureActualNode.UseMethodValue = true;
                    // Add tasks.
                    AddShutdownTask(m_TemperatureActualNode);
                }
            }
        }


        /// <summary>
        /// Same steps as the shutdown side, but against the standby component and its own device
        /// node and fields.
        /// </summary>
        private void CreateStandbyComponents()
        {
            // Create setting node in smart standby.
            m_StandbyCategory = m_StandbyComponent.Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, m_CategoryNameUse), Resources.CategoryCellTemperature);
            m_StandbyCategory.SetSelectable(false);
            m_StandbyCategory.IsAdvancedSetting = false;
            m_StandbyCategory.SelectedChanged += OnStandbySelectedChanged;

            m_StandbyDeviceNode.Children.Add(m_StandbyCategory);

            if (!string.IsNullOrEmpty(m_HeaterDeviceName))
            {
                var temperaturePropertyPath = $"{m_HeaterDeviceName}.TemperatureSet";
                if ((m_DeviceSymbol.Child(temperaturePropertyPath) is INumericProperty temp))
                {
                    m_StandbyTemperatureActualNode = m_StandbyComponent.Settings.CreatePropertyNode(temp,
                        Resources.SettingTemperatureSet);
                    m_StandbyTemperatureActualNode.Enabled = false;
                    m_StandbyTemperatureActualNode.UseMethodValue = true;
                    // Add tasks.
                    AddStandbyTask(m_StandbyTemperatureActualNode);
                }
            }
        }

        /// <summary>
        /// Copies the category's Selected flag onto the node's Enabled flag, so selecting the
        /// category turns the node on and clearing it turns the node off.
        /// </summary>
        private void OnSelectedChanged(object sender, EventArgs e)
        {
            if (m_TemperatureActualNode != null)
                m_TemperatureActualNode.Enabled = m_Category.Selected;
        }

        private void OnStandbySelectedChanged(object sender, EventArgs e)
        {
            if (m_StandbyTemperatureActualNode != null)
                m_StandbyTemperatureActualNode.Enabled = m_StandbyCategory.Selected;
        }

        /// <summary>
        /// The node goes both into the device's settings tree and into the task list, where the
        /// task is keyed to the stage name as a string.
        /// </summary>
        private void AddShutdownTask(ISmartXPropertyNode node)
        {
            // Add simple property task
            m_ShutdownDeviceNode.Children.Add(node);
            m_ShutdownComponent.Tasks.Add(
                new SimplePropertyTask(node,
                    SmartShutdownStage.PreLampOff.ToString()), m_DeviceCategory);
        }

        private void AddStandbyTask(ISmartXPropertyNode node)
        {
            // Add simple property task
            m_StandbyDeviceNode.Children.Add(node);
            // The standby task also uses the shutdown PreLampOff stage name and the Monitoring
            // category.
            m_StandbyComponent.Tasks.Add(
                new SimplePropertyTask(node,
                    SmartShutdownStage.PreLampOff.ToString()), m_DeviceCategory);
        }

        /// <summary>
        /// XPath matching child Device elements that contain a Property named TemperatureSet.
        /// </summary>
        private const string CDHeaterDeviceXPath = "Device[Property[@Name='TemperatureSet']]";
        /// <summary>
        /// Used together with the device symbol to build the SettingsID of each category node.
        /// </summary>
        private static readonly string m_CategoryNameUse = "Use";
        private const DeviceCategory m_DeviceCategory = DeviceCategory.Monitoring;
        private readonly ISymbol m_DeviceSymbol;
        private readonly ISmartShutdown m_ShutdownComponent;
        private readonly ISmartStandby m_StandbyComponent;
        private readonly ISmartXDeviceNode m_ShutdownDeviceNode;
        private readonly ISmartXDeviceNode m_StandbyDeviceNode;

        private ISmartXPropertyNode m_TemperatureActualNode;
        private ISmartXPropertyNode m_StandbyTemperatureActualNode;
        private ISmartXCategoryNode m_Category;
        private ISmartXCategoryNode m_StandbyCategory;
        /// <summary>
        /// Empty when no heater device was found; the property path is built as this name plus
        /// ".TemperatureSet".
        /// </summary>
        private readonly string m_HeaterDeviceName;
    }
}
