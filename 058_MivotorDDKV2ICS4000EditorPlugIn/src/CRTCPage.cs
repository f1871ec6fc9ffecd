/*
 * Keeps an On/Off pair of radio buttons in step with the "CR_TC" child of the symbol passed to the
 * constructor. Initialize stores the page and method and hooks page enter and leave. Entering the
 * page reads the value into the buttons, and leaving the page writes the checked button back into
 * a step of the instrument setup stage. Initialize must run before either event fires.
 */
using System;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Helpers;

using System.Diagnostics;

namespace Mivotor.DDK.V2.ICS4000.EditorPlugIn
{
  public partial class CRTCPage : UserControl, IInitPage
  {
    /// <summary>
    /// Set only by Initialize; both event handlers depend on it.
    /// </summary>
    private IEditMethod m_EditMethod;
    private IPage m_Page;
    /// <summary>
    /// CR_TC is looked up by name under this symbol on every enter and leave, and is not cached.
    /// </summary>
    private ISymbol m_CrTcParentSymbol;

    public CRTCPage(ISymbol crTcParentSymbol)
    {
      m_CrTcParentSymbol = crTcParentSymbol;
  
      InitializeComponent();
    }


    #region IInitPage Members

    /// <summary>
    /// Required for Initialization of page
    /// </summary>
    /// <param name="page">
    /// Access to the device-specific page initialization interface
    /// </param>
    /// <param name="editMethod">Access to the method editor</param>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      (page as IPageHelpSupport).TopicId = (Mivotor.Torrerix.Help.HelpTopicId)DevicePageHelp.ICS4000TemperaturesPrimary;
      m_EditMethod = editMethod;
      m_Page = page;

      // The value is read and written only around page navigation; no control event writes it
      // directly.
      page.Component.PageLeaveEvent += Component_PageLeaveEvent;
      page.Component.PageEnterEvent += Component_PageEnterEvent;

      // The eluent generator fields stay disabled, so only the CR-TC buttons can be edited here.
      m_GroupBoxEG.Enabled = false;
    }

    private void Component_PageLeaveEvent(object sender, EventArgs e)
    {
      CommitCrTc();
    }

    private void Component_PageEnterEvent(object sender, EventArgs e)
    {
      InitCrTc();
    }

    /// <summary>
    /// Commits the parent symbol's child "CR_TC" value.
    /// </summary>
    private void CommitCrTc()
    {
      try
      {
        ITimeStep instrumentSetupStage = DDKHelper.InstrumentSetupStage(m_EditMethod);
        IPropertyStep crTcStep = null;
        ISymbol crTC = m_CrTcParentSymbol.Child("CR_TC");

        if (crTC != null)
        {
          // A found step that is not an IPropertyStep becomes null and is treated as missing.
          crTcStep = DDKHelper.FindStepInStage(crTC.Path, instrumentSetupStage) as IPropertyStep;
        }

        INumericProperty numericProperty = crTC as INumericProperty;

        if (crTcStep == null)
        {
          // A missing step is created once and added to the stage, so later commits reuse it
          // instead of adding another.
          crTcStep = m_Page.Component.CreateStep(numericProperty) as IPropertyStep;
          instrumentSetupStage.SymbolSteps.Add(crTcStep);
        }

        ITypeNumeric typeNumeric = numericProperty.ValueType as ITypeNumeric;
        // If neither button is checked, for example because the value matched neither On nor Off
        // on entry, Off is written.
        IDiscreteValue<double> discreteValue = m_On.Checked ? typeNumeric.DiscreteValues.FindByName("On") : typeNumeric.DiscreteValues.FindByName("Off");
        // Only a changed value is rewritten. For example, a step holding the Off value while On is
        // checked gets "On".
        if ((crTcStep.SymbolValue as INumericSymbolValue).Value != discreteValue.Value)
        {
          // The step is set through the discrete value's name, not its number.
          crTcStep.SymbolValue.BindingValue = discreteValue.Name;
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine(e.Message);
        throw;
      }
    }

    /// <summary>
    /// This method initializes the form controls with the method's CR_TC values and the symbol's value.
    /// </summary>
    private void InitCrTc()
    {
      try
      {
        // method or symbol value
        INumericProperty crTCProperty = m_CrTcParentSymbol.Child("CR_TC") as INumericProperty;
        // The symbol's own value is the default, and a null value leaves both buttons unchecked.
        double? symbol_value = crTCProperty.Value;
        
        // In Current mode, an existing step in the method overrides the symbol value.
        if (m_EditMethod.Mode == EditMode.Current)
        {

          // Get current method's value
          ITimeStep instrumentSetupStage = DDKHelper.InstrumentSetupStage(m_EditMethod);
          ISymbol crTC = m_CrTcParentSymbol.Child("CR_TC");

          if (crTC != null)
          {
            IPropertyStep crTCStep = DDKHelper.FindStepInStage(crTC.Path, instrumentSetupStage) as IPropertyStep;

            if (crTCStep != null)
            {
              symbol_value = (crTCStep.SymbolValue as INumericSymbolValue).Value;
            }
          }
        }

        // Set radio buttons
        ITypeNumeric typeNumeric = crTCProperty.ValueType as ITypeNumeric;
        // Each button is set by exact equality, so a value matching neither On nor Off leaves both
        // buttons unchecked.
        m_On.Checked = typeNumeric.DiscreteValues.FindByName("On").Value == symbol_value;
        m_Off.Checked = typeNumeric.DiscreteValues.FindByName("Off").Value == symbol_value;
      }
      catch (Exception e)
      {
        Trace.WriteLine(e.Message);
        throw;
      }
    }

    #endregion
  }
}
