using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.DDK.V2.AS.SmartXPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.AS.SmartXPlugIn
{
    /// <summary>
    /// Adds the sampler category, the tray temperature and the ready-temperature tolerance to the
    /// startup settings, plus the tasks that write them into the method.
    /// </summary>
    internal class ASStartup
    {
        private readonly ISmartXSettings m_Settings;
        private readonly ISmartStartup m_Startup;
        private readonly IStartupTaskCollection m_Tasks;
        private readonly ISymbol m_DeviceSymbol;
        private const DeviceCategory Category = DeviceCategory.Sampler;
        private ISmartXCategoryNode m_SamplerNode;
        /// <summary>
        /// Initial value given to the ready-temperature tolerance node.
        /// </summary>
        private const double DefaultTemperatureDeltaNone = 0.0;
        private INumericProperty m_Property;
        private ISmartXPropertyNode m_TemperatureActualNode;
        private ISmartXPropertyNode m_ReadyTempDeltaNode;
        
        //Constructor
        public ASStartup(ISmartXPlugIn plugIn, ISymbol symbol)
        {
            if (plugIn == null)
            {
                throw new ArgumentNullException("plugIn");
            }
            if (symbol == null)
            {
                throw new ArgumentNullException("symbol");
            }

            m_Startup = plugIn.SmartStartup;
            m_DeviceSymbol = symbol;
            m_Tasks = m_Startup.Tasks;
            m_Settings = m_Startup.Settings;
            // Exposed through DeviceNode, which the SamplerTask enabler reads each time steps are
            // built.
            DeviceNode = m_Settings.RegisterDevice(Category, symbol);
            //run method to initialze the device
            this.CreateTemperatureComponents();
        }

        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        internal ISmartXDeviceNode DeviceNode { get; private set; }
        

        //construction of startup settings
        private void CreateTemperatureComponents()
        {
            //get the symbol of the property
            m_Property = m_DeviceSymbol.Child("TrayTemperature.Nominal") as INumericProperty;
            //check if it is there
            if (m_Property != null)
            {
                //now create an node and add it to settings, also add settingsId and an name
                m_SamplerNode = m_Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, "UseSapler"), Resources.CategoryUseSampler);
                //set the selectable to true so the node is checkable
                m_SamplerNode.SetSelectable(true);
                //not advanced
                m_SamplerNode.IsAdvancedSetting = false;
                //when its checked an event occurs
                m_SamplerNode.SelectedChanged += OnCube1UseNodeSelectedChanged;
                //add node to DeviceNode Children
                DeviceNode.Children.Add(m_SamplerNode);

                //now create the property node for the temperature and add it to settings
                m_TemperatureActualNode = m_Startup.Settings.CreatePropertyNode(m_Property, Resources.SettingTemperatureNominal);
                m_TemperatureActualNode.UseMethodValue = true;
                DeviceNode.Children.Add(m_TemperatureActualNode);

                //in device startup class in settings we now add the task to the tasks
                m_Tasks.Add(new SamplerTask(m_DeviceSymbol, () => DeviceNode.CanCreateSteps && m_SamplerNode.Selected), Category);
                // Both property tasks target the SampleDeckSetEquilibrateInitializeSettings stage,
                // identified by the enum member's name string. The SamplerTask above is enabled
                // only while the device node can create steps and the sampler category is checked.
                m_Tasks.Add(
                    new SimplePropertyTask(m_TemperatureActualNode,
                                            SmartStartupStage.SampleDeckSetEquilibrateInitializeSettings.ToString()), Category);
               //READY TEMPERATUR DELTA

                //Ready Temp Delta TempReadyDelta
                m_Property = m_DeviceSymbol.Child("ReadyTempDelta") as INumericProperty;
                //crate node for Ready TempDelta
                m_ReadyTempDeltaNode = m_Startup.Settings.CreatePropertyNode(m_Property, Resources.StartupSettingReadyTempDelta,
                                                              DefaultTemperatureDeltaNone);
                // Unlike the temperature node, which uses the method value, this node starts from
                // DefaultTemperatureDeltaNone.
                m_ReadyTempDeltaNode.UseMethodValue = false;
                DeviceNode.Children.Add(m_ReadyTempDeltaNode);
                m_Tasks.Add(
                    new SimplePropertyTask(m_ReadyTempDeltaNode,
                                            SmartStartupStage.SampleDeckSetEquilibrateInitializeSettings.ToString()), Category);
                
            }
        }
        /// <summary>
        /// Checking the sampler category enables both the temperature and the tolerance nodes, and
        /// unchecking disables both.
        /// </summary>
        private void OnCube1UseNodeSelectedChanged(object sender, EventArgs e)
        {
            m_TemperatureActualNode.Enabled = m_SamplerNode.Selected;
            m_ReadyTempDeltaNode.Enabled = m_SamplerNode.Selected;
        }

    }
}
