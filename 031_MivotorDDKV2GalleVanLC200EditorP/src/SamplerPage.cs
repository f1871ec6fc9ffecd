/*
 * Shows the sampler settings controls and turns its editor page on or off depending on whether the
 * injector device built from the sampler symbol is selected. The constructor stores the symbol and
 * device model. Initialize must run before any selection event, because it stores the page, gets
 * the injector device and subscribes to the injector collection's selection event.
 */
namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn {
   using System.Windows.Forms;

   using Mivotor.Torrerix.DDK.V2.DriverAccess;
   using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
   using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
   using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
   using Mivotor.Torrerix.DDK.V2.Symbols.Client;
   using Mivotor.Torrerix.Help;

   public partial class SamplerPage : UserControl, IInitPage {

      #region members
      private readonly ISymbol m_Sampler;
      private readonly IDeviceModel m_DevModel;
      private IInjectorDeviceCollection m_InjectorCollection;
      private IPage m_Page;
      private IInjectorDevice m_InjectorDev;
      #endregion

      #region constructor

      public SamplerPage(ISymbol sampler, IDeviceModel devModel) {
         this.InitializeComponent();
         m_Sampler = sampler;
         m_DevModel = devModel;
      }

      #endregion

      #region interface IInitPage

      void IInitPage.Initialize(IPage page, IEditMethod editMethod) {
         // The help topic is set only when the page also supports help.
         var pageWithHelpSupport = page as IPageHelpSupport;
         if (pageWithHelpSupport != null) {
            pageWithHelpSupport.TopicId = (HelpTopicId)28200300;
         }

         m_Page = page;
         // The component is used only to get InjectorDevice, which the later handlers read.
         var injectorDevice = new BasicInjectorComponent(m_DevModel, m_Sampler) {
            AutoEnableDeviceComponentOnSelectionChange = false
         };
         m_InjectorDev = injectorDevice.InjectorDevice;
         m_InjectorCollection = page.Component.SystemComponent.InjectorSubsystem.InjectorDevices;
         m_InjectorCollection.OnApplyInjectorSelection += this.OnApplyInjectorSelection;
      }

      #endregion

      #region private

      private void OnApplyInjectorSelection(object sender, InjectorSelectionChangeArgs e) {
         // Only the page-appear and user-selection contexts update the script; any other context
         // changes just the page.
         bool updateScript = e.Context == DeviceSelectionChangeContext.PageAppear ||
                             e.Context == DeviceSelectionChangeContext.UserSelection;

         this.UpdateEnablePlugIn(updateScript);
      }

      /// <summary>
      /// m_Page.Enabled always follows the selection, but the component's Enabled changes only when
      /// updateScript is true.
      /// </summary>
      private void UpdateEnablePlugIn(bool updateScript) {
         m_Page.Enabled = m_InjectorDev.Selected;
         if (updateScript) {
            m_Page.Component.Enabled = m_InjectorDev.Selected;
         }
      }

      #endregion

   }
}
