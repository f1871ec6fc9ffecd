using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using IPage = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IPage;

namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn
{
   public partial class PumpPage : UserControl, IInitPage
   {
      private readonly IPumpDescription m_PumpDesc;
      private readonly ISymbol m_Pump;
      private readonly bool m_IsIsoPump;

      /// <summary>
      /// Reads the IsIsoPump flag once. Initialize relies on it to choose between gradient and flow
      /// editing.
      /// </summary>
      public PumpPage(IPumpDescription pumpDesc, ISymbol pump)
      {
         InitializeComponent();
         m_PumpDesc = pumpDesc;
         m_Pump = pump;
         // Gradient editing is the default if the pump is null, has no numeric IsIsoPump child, or
         // the value is unset.
         m_IsIsoPump = false;
         if (m_Pump != null)
         {
            INumericProperty isIsoPump = m_Pump.Child("IsIsoPump") as INumericProperty;
            if (isIsoPump != null)
            {
               if (isIsoPump.Value.HasValue)
               {
                  // Any positive value means an isocratic pump; zero or below keeps gradient
                  // editing.
                  m_IsIsoPump = isIsoPump.Value.Value > 0;
               }
            }
         }
      }

      /// <summary>
      /// Initializes the page.
      /// </summary>
      /// <param name="page">The wizard page which is associated with this control.</param>
      /// <param name="editMethod">The instrument method which is being edited.</param>
      void IInitPage.Initialize(IPage page, IEditMethod editMethod)
      {
        // Not every page supports help; the topic is set only where it does.
        IPageHelpSupport pageHelpSupport = page as Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IPageHelpSupport;
        if (pageHelpSupport != null)
          pageHelpSupport.TopicId = Mivotor.Torrerix.Help.HelpTopicId.IDH_MIVOTOR_PUMP_L;
        // 
        // Pump Gradient
        // 
        if (m_IsIsoPump)
        {
           // isocratic pump has no gradient; replace gradient settings with flow settings
           m_PumpGradientComponent.Visible = false;
           m_SepLineGradientSettings.Text = Properties.Resources.HeadlineFlowSettings;
           m_SepLineGradientSettings.Location = new System.Drawing.Point(m_SepLineGradientSettings.Location.X, m_SepLineGradientSettings.Location.Y + 5);
           m_IsoFlowPanel.Location = new System.Drawing.Point(m_PumpGradientComponent.Location.X, m_PumpGradientComponent.Location.Y + 5);
           // On this path the gradient component is never initialized. The flow panel takes its
           // place.
           Controls.Remove(m_PumpGradientComponent);
           // Flow nominal
           new PropertyStepTextController(page.Component, teboFlow, "Flow.Nominal");
           new PropertyRangeTextController(page.Component, laRangeFlow, "Flow.Nominal");
           // adjust scrollable area size by gradient settings block
           this.AutoScrollMinSize = new System.Drawing.Size(this.AutoScrollMinSize.Width, this.AutoScrollMinSize.Height - 200);
        }
        else
        {
           // Only a new default method gets one prefilled gradient line with no empty cells. Other
           // modes load the existing gradient.
           if (editMethod.Mode == EditMode.DefaultMethod)
           {
              // when we are creating a default method we need to prefill the gradient with one line
              m_PumpGradientComponent.CreateDefaultGradient = true;
              m_PumpGradientComponent.AllowEmptyGradientCells = false;
           }

           m_PumpGradientComponent.Initialize(m_PumpDesc, page.Component);
           // Gradient pumps never show the isocratic flow panel.
           Controls.Remove(m_IsoFlowPanel);
        }

        // 
        // Max./min. pressure
        new MinMaxController(page.Component, m_Pump, teboLowerLimit.Controller, teboUpperLimit.Controller);
     }
   }
}
