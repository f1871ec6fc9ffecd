/*
 * Builds an editor page for one gas-chromatograph injector device and wires it into the host
 * method editor. The constructor checks which child symbols the device has. From that it picks the
 * advanced properties to offer, and it builds a docked flow panel of controls for them. Initialize
 * must then be called with the host page. It creates the injector component and subscribes to its
 * selection changes, and those changes enable or disable this page with any sub-pages registered
 * through AddSubPages. Enabling and disabling touches the host page, so Initialize has to run
 * before PageEnabled or ShowPageInWizard are set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class InjectorPage : UserControl, IInitPage, IGcPage, ISupportGcSubPages
    {

        #region Constants

        /// <summary>
        /// Names of child symbols looked up on the injector device with Child; a device is
        /// classified only by whether these children exist.
        /// </summary>
        internal static class Injector
        {
            public const string Mode = "Mode";
            public const string InjectMode = "InjectMode";
            public const string EnableSolventSaver = "EnableSolventSaver";
            public const string IgnorePropertySpeed = "Speed";
            public const string OldMultiInjection = "MultipleInjection";
        }

        #endregion

        #region fields

        private readonly IDevice m_Injector;
        private readonly bool m_Is7693AInjector;
        private readonly bool m_Offer7693AAdvancedProperties;
        private BasicInjectorComponent m_BasicInjectorComponent;
        private readonly List<IGcPage> m_SubPages;
        private IPage m_Page;
        private readonly int? m_GcSide;
        private readonly List<AdvancedPropertyControlDefinition> m_PropDef;

        #endregion

        /// <summary>
        /// Runs only the designer code, so the injector, the property list and the sub-page list
        /// stay null; DeviceName then returns an empty string and AddSubPages ignores every
        /// sub-page.
        /// </summary>
        public InjectorPage()
        {
            InitializeComponent();
        }

        public InjectorPage(IDevice injector, bool is6890)
        {
            InitializeComponent();

            // Each definition pairs a symbol property name with its display label, and this order
            // is the order handed to the control factory in CreateControls.
            m_PropDef = new List<AdvancedPropertyControlDefinition>()
                            {
                                    new AdvancedPropertyControlDefinition( "Pumps", InjectorLabels.Pumps ),
                                    new AdvancedPropertyControlDefinition( "Viscosity", InjectorLabels.Viscosity ),
                                    new AdvancedPropertyControlDefinition( "Depth", InjectorLabels.Depth ),
                                    new AdvancedPropertyControlDefinition( "Speed", InjectorLabels.Speed ),
                                    new AdvancedPropertyControlDefinition( "PreDwell", InjectorLabels.PreDwell ),
                                    new AdvancedPropertyControlDefinition( "PostDwell", InjectorLabels.PostDwell ),
                                    new AdvancedPropertyControlDefinition( "LoopVolume", InjectorLabels.LoopVolume ),
                                    new AdvancedPropertyControlDefinition( "LoadTime", InjectorLabels.LoadTime ),
                                    new AdvancedPropertyControlDefinition( "InjectTime", InjectorLabels.InjectTime ),
                                    new AdvancedPropertyControlDefinition( "SwichtingTime", InjectorLabels.SwitchingTime ),
                                    new AdvancedPropertyControlDefinition( "Pre_a", InjectorLabels.Pre_a ),
                                    new AdvancedPropertyControlDefinition( "Pre_b", InjectorLabels.Pre_b ),
                                    new AdvancedPropertyControlDefinition( "Prewash", InjectorLabels.Prewash ),
                                    new AdvancedPropertyControlDefinition( "Post_a", InjectorLabels.Post_a ),
                                    new AdvancedPropertyControlDefinition( "Post_b", InjectorLabels.Post_b ),
                            };

            // Must be assigned before Is7693AInjector and IsOldMultiInjection run, because both
            // read children of this device.
            m_Injector = injector;

            // Example: a 6890 device with neither an InjectMode nor a MultipleInjection child ends
            // with 17 definitions; every other device keeps the 15 above.
            if( is6890 && ( !Is7693AInjector( is6890 ) &&
                            !IsOldMultiInjection() ) )
            {
                m_PropDef.Add( new AdvancedPropertyControlDefinition( "InjectCount", InjectorLabels.InjectCount ) );
                m_PropDef.Add( new AdvancedPropertyControlDefinition( "InjectDelay", InjectorLabels.InjectDelay ) );
            }

            m_SubPages = new List<IGcPage>();

            m_Is7693AInjector = Is7693AInjector( is6890 );
            // Advanced 7693A properties need both the 7693A detection and an EnableSolventSaver
            // child on the device.
            m_Offer7693AAdvancedProperties = injector.Child( Injector.EnableSolventSaver ) != null && m_Is7693AInjector;

            m_GcSide = GcPageHelper.GetGcSideAttributeValue( injector );

            // Runs last because it reads m_Offer7693AAdvancedProperties and the completed property
            // list.
            CreateControls();
        }

        private void ActivateDeactivatePage( bool state )
        {
            // Sub-pages are switched first, then the host component, then the host page, all to
            // the same state.
            m_SubPages.ForEach( elem => elem.PageEnabled = state );
            m_Page.Component.Enabled = state;
            m_Page.Enabled = state;
        }

        #region properties

        internal bool IsInjectorSelected
        {
            // Stays false until Initialize has created the injector component.
            get { return m_BasicInjectorComponent != null && m_BasicInjectorComponent.InjectorDevice.Selected; }
        }

        /// <summary>
        /// Is it 7693A injector?
        /// </summary>
        private bool Is7693AInjector( bool is6890 )
        {
            // On a 6890 the 7693A injector is recognised by an InjectMode child; on other
            // instruments by a Mode child.
            return is6890
                       ? m_Injector.Child( Injector.InjectMode ) != null
                       : m_Injector.Child( Injector.Mode ) != null;
        }

        private bool IsOldMultiInjection()
        {
            return m_Injector.Child( Injector.OldMultiInjection ) != null;
        }

        /// <summary>
        /// Do we need to show AdditionalInjectorPage for this device?
        /// </summary>
        internal bool ShowAdditionalInjectorPage()
        {
            return m_Is7693AInjector;
        }

        internal bool ShowAdditionalInjectorPage2()
        {
            return m_Offer7693AAdvancedProperties;
        }

        #endregion

        void SystemPageInjectorSelectionChanged( object sender, DeviceSelectionChangeArgs e )
        {
            // Captured once; the later branches read the same selection state again.
            var active = IsInjectorSelected;

            // After a script update, or once the method has been edited, the full switch also
            // enables or disables the host component; otherwise only the sub-pages and the page
            // change and the component keeps its state.
            if ( e.UpdateScript && m_Injector != null )
            {
                ActivateDeactivatePage( IsInjectorSelected );
                return;
            }

            if ( m_Page.Component.EditMethod.Modified )
            {
                ActivateDeactivatePage( IsInjectorSelected );
                return;
            }

            m_SubPages.ForEach( elem => elem.PageEnabled = active );
            m_Page.Enabled = active;
        }

        #region private methods

        private void CreateControls()
        {
            Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls.AdvancedPropertyControlDefinition elem;

            if( m_Offer7693AAdvancedProperties )
            {
                // For devices offering the 7693A advanced properties, the Speed definition is
                // dropped before the factory call, so it is not in the list the controls are built
                // from.
                elem = m_PropDef.Find( this_elem => this_elem.Property == Injector.IgnorePropertySpeed );

                if( elem != null )
                {
                    m_PropDef.Remove( elem );
                }
            }

            // When the factory returns null, nothing is added and the page stays empty.
            Control c = AdvancedControlFactory.TryCreateControlsOnFlowPanel( m_PropDef, m_Injector );

            if( c != null )
            {
                var manager = new AdvancedControlsLayoutManager();
                // Labels are aligned before the panel is docked to fill the page.
                manager.AlignControlsAccordingToLabels( c );

                c.Dock = DockStyle.Fill;
                Controls.Add( c );
            }            
        }

        #endregion
      #region IInitPage members

      public void Initialize(IPage page, IEditMethod editMethod)
      {
       
        try
        {
          // We want to ensure that we open the right help topic!
          if( page is IPageHelpSupport )
          {
             ( page as IPageHelpSupport ).TopicId = HelpTopicId.IMEGC_CreatingGasInlet;
          }
          m_Page = page;
          // Automatic enabling on selection change is turned off, and enabling is left to
          // SystemPageInjectorSelectionChanged, which is subscribed just below.
          m_BasicInjectorComponent = new BasicInjectorComponent(
            m_Page.DeviceModel as IDeviceModel,
            m_Injector ) { AutoEnableDeviceComponentOnSelectionChange = false };

          m_BasicInjectorComponent.InjectorDevice.OnApplyDeviceSelection += SystemPageInjectorSelectionChanged;
        }
        catch(Exception ex)
        {
          // Any failure during setup is written to the trace with its stack and not rethrown; the
          // page is disabled only if the host page was already stored.
          Trace.WriteLine( ex.Message +
                           Environment.NewLine +
                           ex.StackTrace );

          if( m_Page != null )
          {
            m_Page.Enabled = false;
          }
        }
      }

      #endregion

        #region IGcPage Members

        /// <summary>
        /// Gets the name of the instrument component. This is the same name as the first
        /// level child symbol specified in the symbol file for this page.
        /// </summary>
        /// <value>The name of the component.</value>
        public string DeviceName
        {
            // An empty name results when the page was built without an injector.
            get { return ( m_Injector == null )? string.Empty : m_Injector.Name; }
        }

        public int? GcSide
        {
            get { return m_GcSide; }
        }

        /// <summary>
        /// If a GcSide attribute exists for this page, a WizardPage can check to make 
        /// sure the page would be pertinent to the instrument setup.
        /// </summary>
        /// <value>If the page is displayed or not.</value>
        public bool ShowPageInWizard
        {
            set
            {
                ActivateDeactivatePage( value );
                // Visibility follows the same flag that enables or disables the page.
                if( m_Page != null ) m_Page.Visible = value;
            }
        }

        /// <summary>
        /// Gets the Instrument component device.
        /// </summary>
        /// <value>The device.</value>
        public IDevice Device
        {
            get { return m_Injector; }
        }

        public bool PageEnabled
        {
            set { ActivateDeactivatePage( value ); }
        }

        #endregion

        #region ISupportGcSubPages Members

        public void AddSubPages(IGcPage subPage)
        {
            // A sub-page already in the list is not added twice.
            if (m_SubPages != null && !m_SubPages.Contains(subPage))
            {
                m_SubPages.Add(subPage);
            }
        }

        public IList<IGcPage> SubPages
        {
            // Returns the live list, so changes made by callers affect which pages
            // ActivateDeactivatePage switches.
            get { return m_SubPages; }
        }

        #endregion
    }
}
