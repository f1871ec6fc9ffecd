/*
 * Adds the sampler's tray temperature to both the SmartX shutdown and standby setups. The
 * constructor registers the device under each settings tree. Then the two Create methods each look
 * up TrayTemperature.Nominal on the device symbol. If it is found, each adds a non-selectable
 * "Use" category node, a temperature property node that starts disabled, and an ASShutdownTask.
 * Each task's enabler lambda reads the device node and the category only when steps are about to
 * be made. The SelectedChanged handlers switch the temperature node's Enabled flag to match the
 * category's selection. Both Create methods write the shared m_Property field.
 */
namespace Mivotor.DDK.V2.AS.SmartXPlugIn
{
    using Mivotor.DDK.V2.AS.SmartXPlugIn.Properties;
    using Torrerix.DDK.V2.InstrumentMethodEditor;
    using Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
    using Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
    using Torrerix.DDK.V2.Symbols;
    using Torrerix.DDK.V2.Symbols.Client;
    using System;

    internal class ASShutdown : ShutdownStandbyComponentBase
    {
        private readonly ISymbol m_DeviceSymbol;
        private readonly ISmartShutdown m_ShutdownComponent;
        private readonly ISmartStandby m_StandbyComponent;
        private readonly ISmartXDeviceNode m_ShutdownDeviceNode;
        private readonly ISmartXDeviceNode m_StandbyDeviceNode;
        private ISmartXPropertyNode m_TemperatureActualNode;
        private ISmartXPropertyNode m_StandbyTemperatureActualNode;
        private INumericProperty m_Property;
        private ISmartXCategoryNode m_Category;
        private ISmartXCategoryNode m_StandbyCategory;
        /// <summary>
        /// Path of the child property that both Create methods look up; if the device has no such
        /// child, no nodes or tasks are added.
        /// </summary>
        private static readonly string m_PropertyTrayTemperatureNominal = "TrayTemperature.Nominal";
        private const DeviceCategory Category = DeviceCategory.Sampler;
        /// <summary>
        /// The same name forms the SettingsID of both category nodes, which live in the separate
        /// shutdown and standby settings.
        /// </summary>
        private static readonly string m_CategoryNameUse = "Use";

        //Constructor
        public ASShutdown(ISmartXPlugIn plugIn): base(plugIn)
        {
            if (plugIn == null)
            {
                throw new ArgumentNullException("plugIn");
            }

            m_DeviceSymbol = plugIn.Symbol;
            m_ShutdownComponent = plugIn.SmartShutdown;
            m_StandbyComponent = plugIn.SmartStandby;
            // Device nodes are registered before the Create methods run, since those methods add
            // their children to them.
            m_ShutdownDeviceNode = ShutdownSettings.RegisterDevice(Category, m_DeviceSymbol);
            m_StandbyDeviceNode = StandbySettings.RegisterDevice(Category, m_DeviceSymbol);
            // Must follow the field assignments above, because both Create methods read the
            // symbol, the two components and the device nodes.
            this.CreateShutDownComponents();
            this.CreateStandbyComponents();
        }
        //CreateShutdownComponenet
        private void CreateShutDownComponents()
        {
            //set the symobol
            m_Property = m_DeviceSymbol.Child(m_PropertyTrayTemperatureNominal) as INumericProperty;
            //check if the property exist
            if (m_Property != null)
            {
                //create Category node and add it the shutdown settings
                m_Category = m_ShutdownComponent.Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, m_CategoryNameUse), Resources.CategoryUseSampler);
                //type definition
                m_Category.SetSelectable(false);
                m_Category.IsAdvancedSetting = false;
                //eventhandler, if element is selectd, action is taken
                m_Category.SelectedChanged += OnSelectedChanged;
                m_ShutdownDeviceNode.Children.Add(m_Category);
                
                //Create the node for settings data
                m_TemperatureActualNode = m_ShutdownComponent.Settings.CreatePropertyNode(m_Property, Resources.SettingTemperatureNominal);
                // Starts disabled; OnSelectedChanged turns it on only once the category reports
                // Selected.
                m_TemperatureActualNode.Enabled = false;
                m_TemperatureActualNode.UseMethodValue = true;
                m_ShutdownDeviceNode.Children.Add(m_TemperatureActualNode);
                
                //create an device specific shutdown task and add the shutdown component
                m_ShutdownComponent.Tasks.Add(
                    new ASShutdownTask(m_DeviceSymbol, m_TemperatureActualNode,
                        () => (m_ShutdownDeviceNode.CanCreateSteps && m_Category.Selected)), Category);
                    }
        }
        //CreateStandybyComponenet
        private void CreateStandbyComponents()
        {
            //do the same steps as in shutdown
            m_Property = m_DeviceSymbol.Child(m_PropertyTrayTemperatureNominal) as INumericProperty;
            // Re-reads the same path and overwrites m_Property, so after construction the field
            // holds this lookup's result.
            if (m_Property != null)
            {
                m_StandbyCategory = m_StandbyComponent.Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, m_CategoryNameUse), Resources.CategoryUseSampler);
                m_StandbyCategory.SetSelectable(false);
                m_StandbyCategory.IsAdvancedSetting = false;
                m_StandbyCategory.SelectedChanged += OnStandbySelectedChanged;
                m_StandbyDeviceNode.Children.Add(m_StandbyCategory);

                m_StandbyTemperatureActualNode = m_StandbyComponent.Settings.CreatePropertyNode(m_Property, Resources.SettingTemperatureNominal);
                m_StandbyTemperatureActualNode.Enabled = false;
                m_StandbyTemperatureActualNode.UseMethodValue = true;
                m_StandbyDeviceNode.Children.Add(m_StandbyTemperatureActualNode);

                // The lambda runs each time the task's CanCreateSteps is read, so steps are made
                // only if the standby device node allows it and the category is selected at that
                // moment.
                m_StandbyComponent.Tasks.Add(
                    new ASShutdownTask(m_DeviceSymbol, m_StandbyTemperatureActualNode,
                        () => (m_StandbyDeviceNode.CanCreateSteps && m_StandbyCategory.Selected)), Category);
            }
        }
        //EventHandler for different Actions
        private void OnSelectedChanged(object sender, EventArgs e)
        {
            // Subscribed only after both nodes exist, so neither field is null here.
            m_TemperatureActualNode.Enabled = m_Category.Selected;
        }
        private void OnStandbySelectedChanged(object sender, EventArgs e)
        {
            m_StandbyTemperatureActualNode.Enabled = m_StandbyCategory.Selected;
        }
    }
}
