/*
 * Builds the channel settings page of the light scattering detector in the instrument method
 * editor. The constructor fills the acquisition range labels and groups the acquisition text
 * boxes. Initialize binds a DataAcquisitionComponent to the detector's first channel and
 * subscribes to page enter, page validation and detector selection events. Each of these paths
 * checks the acquisition-off time with CheckAcqOffTimeValid and shows or clears the red error
 * through HandleConstraintError. Autozero and Standby steps are added to the method through
 * m_EditorMethod and m_Page, which Initialize sets before any of these handlers are subscribed.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.ELSD2100.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.ELSD2100.EditorPlugIn
{
  /// <summary>
  /// Channel settings page of the light scattering detector
  /// </summary>
  public partial class ChannelPage : UserControl, IInitPage
  {
    private const string AutozeroCmd = "Autozero";
    private const string StandbySym = "Standby";
    private const double DefaultTemperature = 25.0d;
    private const double MinAcqTime = 0.000D;
    /// <summary>
    /// MaxAcqTime is both shown in the range labels and enforced by CheckAcqOffTimeValid, while
    /// MinAcqTime only appears in the label text.
    /// </summary>
    private const double MaxAcqTime = 10000.000D;
    private const HelpTopicId ChannelPageTopicId = (HelpTopicId)16000100;

    /// <summary>
    /// Controls that ChannelActiveCheckedChanged enables or disables together with the
    /// channel-active checkbox.
    /// </summary>
    private readonly Control[] m_ChannelPropertyControls;
    private IStepLink m_StandbyStep;
    private IEditMethod m_EditorMethod;
    private IPage m_Page;
    private readonly IDetector m_Detector;
    /// <summary>
    /// Stays null when the detector has no channels, and every use checks for that.
    /// </summary>
    private IConstraintError m_AcqOffConstraintError;
    private DataAcquisitionComponent m_DataAcquisitionComponent;
    /// <summary>
    /// Last state requested from HandleConstraintError, so ConstraintError_ErrorChanged can put the
    /// error back if something else clears it.
    /// </summary>
    private bool m_NeedToDisplayError;
    /// <summary>
    /// Makes PageEnterEvent write the defaults of a new method only once, so values typed after the
    /// first visit are not overwritten.
    /// </summary>
    private bool m_DefaultsApplied;

    public ChannelPage(IDetector detector)
    {
      InitializeComponent();

      m_Detector = detector;

      // With "F3" the bounds become "0.000" and "10000.000", or "10000,000" under a culture that
      // uses a decimal comma, because F3 adds no group separator.
      RangeLabelAcqOn.Text = 
          string.Format(Resources.HID_RangeAcquistion, 
          ConvertToString("F3", MinAcqTime),
          ConvertToString("F3", MaxAcqTime));

      RangeLabelAcqOff.Text = RangeLabelAcqOn.Text;

      m_ChannelPropertyControls = new Control[] 
      {
        teboAcqOn,
        teboAcqOff
      };
    }

    /// <summary>
    /// Initializes the page 
    /// </summary>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      HelpTopicId topicId = ChannelPageTopicId;
      (page as IPageHelpSupport).TopicId = topicId;

      m_EditorMethod = editMethod;
      m_Page = page;

      if (m_Detector != null && m_Detector.Channels.Count > 0)
      {
        // The channels are copied into a list so the first one can be taken by index, and only
        // that channel gets acquisition editors.
        var channels = new System.Collections.Generic.List<IChannelDescription>(m_Detector.Channels);

        m_DataAcquisitionComponent = new DataAcquisitionComponent(page.Component, channels[0], 
          teboAcqOn, teboAcqOff, checkBoChannelActive);
        m_DataAcquisitionComponent.Editor.AcquisitionOffEditor.AcquisitionTimeValue.OnValidation +=
          new EventHandler<ValidationEventArgs>(AcquisitionTimeValue_OnValidation);

        m_DataAcquisitionComponent.Editor.AcquisitionOffEditor.AcquisitionTimeValue.ConstraintError.ErrorChanged +=
          new EventHandler(ConstraintError_ErrorChanged);

        m_AcqOffConstraintError = m_DataAcquisitionComponent.Editor.AcquisitionOffEditor.AcquisitionTimeValue.ConstraintError;
      }

      page.Component.PageEnterEvent += PageEnterEvent;
      m_Detector.SelectedChanged += DetectorSelectionChanged;
      page.Component.PageValidationEvent += Component_PageValidationEvent;

      // Runs last because CreateStandbyOnCommand reads m_Page and m_EditorMethod.
      CreateStandbyOnCommand();
    }

    #region Event handlers
    private void AcquisitionTimeValue_OnValidation(object sender, ValidationEventArgs e)
    {
      // A failed result is already reported by the editor's own validation, so the range check is
      // added only for values that passed.
      if (e.Result.Failed) 
      {
        return;
      }      
      
      HandleConstraintError(!CheckAcqOffTimeValid());
    }

    private void ConstraintError_ErrorChanged(object sender, EventArgs e)
    {
      if (m_AcqOffConstraintError == null)
      {
        return;
      }
      // Fires when the page wants the error shown but the constraint no longer reports it, for
      // example after another validation reset it, and sets it again.
      if (m_NeedToDisplayError && m_NeedToDisplayError != m_AcqOffConstraintError.HasError)
      {
        HandleConstraintError(true);
      }
    }

    /// <summary>
    /// The new detector selection state
    /// </summary>
    private void DetectorSelectionChanged(object sender, EventArgs e)
    {
      // Hides and disables the page and its Standby step when the detector is deselected.
      m_Page.Visible = m_Detector.Selected;
      m_Page.Component.Enabled = m_Detector.Selected;
      if (m_StandbyStep != null)
      {
        m_StandbyStep.Component.Enabled = m_Detector.Selected;
      }
    }

    private void PageEnterEvent(object sender, PageEnterArgs e)
    {
      // New methods start with both temperatures at 25.0 and the Standby value at 0, set on the
      // first entry only; edited methods keep their stored values.
      if (m_EditorMethod.Mode == EditMode.Create)
      {
        if (!m_DefaultsApplied)
        {
          (teboNebulizerTemperature.Controller.SymbolValue as INumericSymbolValue).Value = DefaultTemperature;
          (teboEvaporatorTemperature.Controller.SymbolValue as INumericSymbolValue).Value = DefaultTemperature;
          if (m_StandbyStep != null)
          {
            (m_StandbyStep.PropertySymbolValue as INumericSymbolValue).Value = 0;
          }
          m_DefaultsApplied = true;
        }
        CreateAutozeroCommand();
      }

      // Checked on every entry, so an error state from an earlier visit is shown again or cleared.
      HandleConstraintError(!CheckAcqOffTimeValid());
    }

    private void Component_PageValidationEvent(object sender, PageValidationArgs e)
    {
      if (!CheckAcqOffTimeValid())
      {
        // Names teboAcqOff as the failing control and also colours it through
        // HandleConstraintError.
        e.Fail(Resources.InvalidAcqTime, teboAcqOff);        
        HandleConstraintError(true);
      }
    }
    #endregion Event handlers

    #region Helper functions

    /// <summary>
    /// Visual indication of a badly configured integration/acquisition time - make it red to show an error
    /// </summary>
    private void HandleConstraintError(bool show)
    {
      m_NeedToDisplayError = show;

      // Without a constraint error object, only the flag is recorded.
      if (show && m_AcqOffConstraintError != null)
      {
        m_AcqOffConstraintError.SetError(Resources.InvalidAcqTime, ConstraintErrorSeverity.Error);
      }
      else
      {
        if (m_AcqOffConstraintError != null)
        {
          m_AcqOffConstraintError.ResetError();
        }
      }      
    }

    /// <summary>
    /// Check whether the acq off time is valid
    /// </summary>
    private bool CheckAcqOffTimeValid()
    {
      bool valid = true;

      if (m_DataAcquisitionComponent != null && m_DataAcquisitionComponent.Editor != null
        && m_DataAcquisitionComponent.Editor.AcquisitionOffEditor != null && m_DataAcquisitionComponent.Editor.Activated)
      {
        // An empty value or an inactive editor counts as valid, and only the upper bound is
        // compared, so 10000.0 passes and 10000.5 fails.
        if (m_DataAcquisitionComponent.Editor.AcquisitionOffEditor.AcquisitionTimeValue.Value.HasValue)
        {
          valid &= (m_DataAcquisitionComponent.Editor.AcquisitionOffEditor.AcquisitionTimeValue.Value <= MaxAcqTime);
        }
      }      
      return valid;
    }

    private void RemoveAutozeroCommand()
    {
      // Outside an open device view session the method steps are left unchanged.
      if (!m_EditorMethod.IsDeviceViewSessionOpen)
      {
        return;
      }

      ISymbol symCmd = m_Page.Component.Symbol.Child(AutozeroCmd);
      // Looks in the first time step of the Prepare stage, where CreateAutozeroCommand inserts the
      // step.
      ITimeStep firstStage = m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Prepare, false);
      if (firstStage != null && symCmd != null)
      {
        ISymbolStep foundStep = FindStepInStage(symCmd.Path, firstStage);
        if (foundStep != null)
        {
          foundStep.Remove();
        }
      }
    }

    private void CreateAutozeroCommand()
    {
      if (!m_EditorMethod.IsDeviceViewSessionOpen)
      {
        return;
      }

      ISymbol symCmd = m_Page.Component.Symbol.Child(AutozeroCmd);
      if (symCmd != null)
      {
        ISymbolStep command = m_EditorMethod.CreateStep(symCmd, m_Page.Component);
        ITimeStep firstStage = m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Prepare,
                                                                              true);
        // The symbol path check keeps repeated page entries or checkbox toggles from inserting a
        // second Autozero step, which otherwise goes first at index 0.
        if (FindStepInStage(symCmd.Path, firstStage) == null)
        {
          firstStage.SymbolSteps.Insert(0, command);
        }
      }
    }

    private void CreateStandbyOnCommand()
    {
      ISymbol symCmd = m_Page.Component.Symbol.Child(StandbySym);
      if (symCmd != null)
      {
        // The link is kept so that selection changes can enable it and new methods can set its
        // value to 0.
        m_StandbyStep = m_EditorMethod.CreateStepLink(symCmd, m_Page.Component, SeparationMethodStage.Startup,
                                                       StepLinkPosition.AfterFirstTimeOnSeparationMethodStage);
      }    
    }

    private void ChannelActiveCheckedChanged(object sender, EventArgs e)
    {
      foreach (Control c in m_ChannelPropertyControls)
      {        
        // The controller's editor component of a PropertyStepTextBox is switched as well as the
        // control itself.
        c.Enabled = checkBoChannelActive.Checked;
        if (c is PropertyStepTextBox)
        {
          (c as PropertyStepTextBox).Controller.EditorComponent.Enabled = checkBoChannelActive.Checked;
        }

        c.Enabled = checkBoChannelActive.Checked;
      }

      // Turning the channel on restores the Autozero step and checks the time again, and turning
      // it off removes the step.
      if (checkBoChannelActive.Checked)
      {
        CreateAutozeroCommand();        

        HandleConstraintError(!CheckAcqOffTimeValid());
      }
      else
      {
        RemoveAutozeroCommand();
      }
    }

    private static ISymbolStep FindStepInStage(string path, ITimeStep stage)
    {
      // Returns null for an empty path or a missing stage, so callers treat both as "not found".
      if (string.IsNullOrEmpty(path) || stage == null)
      {
        return null;
      }

      foreach (ISymbolStep step in stage.SymbolSteps)
      {
        // The first step whose symbol path matches is returned.
        if (step.Symbol.Path == path)
        {
          return step;
        }
      }

      return null;
    }

    private string ConvertToString(string format, double value)
    {
      string result;
      if (string.IsNullOrEmpty(format))
      {
        // If formatting with the current culture throws, the invariant culture is used instead,
        // and the same fallback applies with a format string below.
        try 
        {
          result = value.ToString(CultureInfo.CurrentCulture);
        } 
        catch (Exception)
        {
          result = value.ToString(CultureInfo.InvariantCulture);
        }
      }
      else
      {
        try
        {
          result = value.ToString(format, CultureInfo.CurrentCulture);
        }
        catch (Exception)
        {
          result = value.ToString(format, CultureInfo.InvariantCulture);
        }
      }

      return result;
    }

    #endregion Helper functions
  }
}
