using System;
using System.Windows.Forms;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.ACC3000.EditorPlugIn
{
  /// <summary>
  /// Displays the properties and commands that are relevant for controlling hardware injection.
  /// </summary>
  public partial class InjectPage : UserControl, IInitPage
  {
    private IPage m_Page;
    private IEditMethod m_EditMethod;
    private PumpSelectorController m_PumpSelectorController;
    private IStepLink m_StepLinkLoopWashFactor; // as long as the module uses a hard-coded default value for loop wash factor, we need a stepLink to reset it to the default value when exiting the page

    /// <summary>
    /// Default ctor.
    /// </summary>
    public InjectPage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Creates the step link and event handlers and adds lookup information to the controls on the page.
    /// </summary>
    /// <param name="page">The page to initialize.</param>
    /// <param name="editMethod">The edit method on which this page is initialized.</param>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      // Once the page container is supporting the help system ...
      // ... assign a Help Topic ID to the name "SamplerInjectOptionsPageHelpTopicId" (here '12800300')
      (page as IPageHelpSupport).TopicId = HelpTopicId.SamplerInjectOptionsPageHelpTopicId;

      // Store parameter
      m_Page = page;
      m_EditMethod = editMethod;
      // The handler below resets LoopWashFactor every time the user leaves this page.
      m_Page.Component.PageLeaveEvent += new EventHandler<PageLeaveArgs>(Component_PageLeaveEvent);

      IStringProperty pumpDevice = page.Component.Symbol.Child("PumpDevice") as IStringProperty;
      INumericProperty syncWithPump = page.Component.Symbol.Child("SyncWithPump") as INumericProperty;
      m_PumpSelectorController = new PumpSelectorController(page.Component, pumpDevice, m_ComboBoxPumpDevice, syncWithPump, m_CheckBoxSyncWithPump);


      // Step links exist only in Experiment mode. In any other mode m_StepLinkLoopWashFactor stays
      // null, and the leave handler does nothing.
      if (editMethod.Mode == EditMode.Experiment)
      {
        // Link command
        var inject = page.Component.Symbol.Child("Inject") as ICommand;
        // Places the Inject command in the EventAndEfc stage of the method.
        editMethod.CreateStepLink(inject, page.Component, SeparationMethodStage.EventAndEfc);

        // Links LoopWashFactor in the StandbyInitial stage. The leave handler writes through this
        // link.
        m_StepLinkLoopWashFactor = m_EditMethod.CreateStepLink(m_Page.Component.Symbol.Child("LoopWashFactor"), m_Page.Component, SeparationMethodStage.StandbyInitial);
      }
    }

    void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
    {
      // reset to factory default
      if (m_StepLinkLoopWashFactor != null && m_StepLinkLoopWashFactor.PropertySymbolValue != null)
      {
        var factor = m_StepLinkLoopWashFactor.PropertySymbolValue as INumericSymbolValue;
        // Whatever the user entered is replaced by 2.0 on each page leave, so a different loop
        // wash factor never survives leaving the page.
        factor.Value = 2.0;
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
