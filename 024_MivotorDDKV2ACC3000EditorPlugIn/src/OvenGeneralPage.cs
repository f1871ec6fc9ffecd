using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.ACC3000.EditorPlugIn
{
  /// <summary>
  /// Displays the properties and commands that are relevant for controlling
  /// the temperature of a heater, such as a column oven.
  /// </summary>
  public partial class OvenGeneralPage : UserControl, IInitPage
  {
    private MinMaxNominalController m_TemperatureController;
    private EnableController m_EnableController;

    /// <summary>
    /// Default ctor.
    /// </summary>
    public OvenGeneralPage()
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
      // The IPage can be viewed as a UserControl that provides MethodEditor-specific functionality.
      // It is the container where the page UI resides in; moreover it is the communication interface to the MethodEditor.

      // Once the page container is supporting the help system ...
      // ... assign a Help Topic ID to the name "TemperatureControlPageHelpTopicId" (here '12800200')
      (page as IPageHelpSupport).TopicId = HelpTopicId.TemperatureControlPageHelpTopicId;
      
      // The three limit text boxes are plain TextBoxes with no SymbolPath. This controller is what
      // binds them to Temperature's lower limit, upper limit and nominal value.
      m_TemperatureController = new MinMaxNominalController(page.Component, page.Component.Symbol.Child("Temperature"), 
        m_TextBoxLowerLimit, m_TextBoxUpperLimit, m_TextBoxNominal);

      // set enabled status of controls on the same page depending on the checkbox "Enable Temperature Control"
      m_EnableController = new EnableController(page.Component, (PropertyStepController)m_TempControlCheckBox.Controller);
      // Only the three temperature boxes follow the TempCtrl checkbox. ReadyTempDelta and
      // EquilibrationTime stay editable when temperature control is off.
      m_EnableController.ControlledItems.AddRange(new Control[] { m_TextBoxLowerLimit, m_TextBoxUpperLimit, m_TextBoxNominal });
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
