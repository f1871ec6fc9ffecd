/*
 * Binds one detector's channel settings to the method symbols of an instrument method editor page:
 * the channel grid, optional 3D field wavelength and bunch width controls, slit width, and the
 * linked data collection rate, response time and peak width. Initialize must be called before the
 * page is used; it stores the page, subscribes to the page's enter, validation and leave events
 * and builds controllers that tie each control to a symbol. While the link checkbox is checked,
 * editing DCR, response time or peak width recomputes the other two through the DcrCalculatorVDAD,
 * with a suspend flag blocking re-entry. Easy/Advanced radio buttons show or hide the advanced
 * controls and can reset them to defaults, and leaving the page in create mode adds or removes an
 * Autozero step depending on which channels are active.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using System.Linq;
using Mivotor.Torrerix.Help;
using PageValidationArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PageValidationArgs;
using PageLeaveArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PageLeaveArgs;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  /// <summary>
  ///  User control to support Editing/Viewing of V2.DAD3000 instrument method settings
  /// </summary>

  public partial class ChannelsPageVDAD : UserControl, IInitPage
  {
    #region Fields

    /// <summary>
    /// Set once in Initialize; every Init* helper and event handler reads m_Page.Component, so none
    /// of them may run before Initialize.
    /// </summary>
    private IPage m_Page;
    private readonly IDetector m_Detector;
    /// <summary>
    /// May be null, in which case the 3D wavelength and bunch width controls are hidden and
    /// EnableDisable3DFieldParameters returns early.
    /// </summary>
    private readonly IChannelDescription m_3DFieldChannel;
    /// <summary>
    /// Grid editor whose ChannelDescription equals m_3DFieldChannel; its ActivatedChanged event
    /// drives the enabled state of the 3D controls.
    /// </summary>
    private IChannelEditor m_3DFieldEditor;
    private INumericProperty m_ResponseTimeSymbol;
    private INumericProperty m_PeakWidthSymbol;
    private INumericProperty m_DcrSymbol;
    /// <summary>
    /// Kept as fields because validation and page enter read their ValueAsDouble; the peak width
    /// controller is created without being stored.
    /// </summary>
    private PropertyStepTextController m_ResponseTimeController;
    private PropertyStepTextController m_DcrController;
    private PropertyStepTextController m_3DFieldMinWavelengthController;
    private PropertyStepTextController m_3DFieldMaxWavelengthController;
    private PropertyStepTextController m_3DFieldBunchWidthController;
    private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;
    /// <summary>
    /// Shared with the detector through m_Detector.DcrCalculator and used to derive any two of DCR,
    /// response time and peak width from the third.
    /// </summary>
    private DcrCalculatorVDAD m_DcrCalculator;
    /// <summary>
    /// True while code is writing calculated values into the DCR, response time and peak width
    /// controls, so their change handlers return at once instead of recalculating from half-updated
    /// values.
    /// </summary>
    private bool m_SuspendApplyAcquisitionParameters;
    /// <summary>
    /// Set on page enter and cleared on page leave; the change handlers only recalculate while the
    /// page is shown, so values written during Initialize do not trigger them.
    /// </summary>
    private bool m_PageHasBeenEntered;
    /// <summary>
    /// Captured at the end of each page enter; page leave in create mode adds an Autozero step only
    /// if this was false and some channel is now active.
    /// </summary>
    private bool m_AnyChannelActivatedInitially;
    /// <summary>
    /// Current Easy/Advanced mode; changed only by the radio button handlers and read by
    /// UpdateControls and InitChannelsGrid.
    /// </summary>
    private bool m_ShowAdvancedControls;
    /// <summary>
    /// Set in Initialize and cleared after the first page enter in device view, so proposed values
    /// and defaults are applied only on that first entry.
    /// </summary>
    private bool m_bFirstCall;
    private IEditMethod m_editMethod;
    /// <summary>
    /// Step link to the component's Autozero command, created only in device view; page leave in
    /// that mode enables or disables its component.
    /// </summary>
    private IStepLink m_autozeroCommand;
    /// <summary>
    /// Compared against each channel's RefWavelength when checking for non-default values and
    /// handed to the grid as the RefWavelength default.
    /// </summary>
    private readonly double DefaultRefWavelength;

    #endregion

    #region Constructors

    /// -------------------------------------------------------------
    /// <summary>
    /// Constructor for ChannelsPage
    /// </summary>
    /// -------------------------------------------------------------
    public ChannelsPageVDAD(IDetector detector, IChannelDescription the3DChannel,
                      IList<ChannelGridColumnInfo> propertiesToEdit)
    {
      // The detector and property list are required; the 3D channel is not checked because a null
      // value just hides the 3D controls.
      if (detector == null)
        throw new ArgumentNullException("detector");

      if (propertiesToEdit == null)
        throw new ArgumentNullException("propertiesToEdit");

      m_Detector = detector;
      m_3DFieldChannel = the3DChannel;
      m_PropertiesToEdit = propertiesToEdit;
      // Must run after the fields are assigned is not required here, but it must run before
      // Initialize, which touches the designer-created controls.
      InitializeComponent();
    }

    /// <summary>
    /// Leaves m_Detector null, so calling Initialize on an instance built this way throws
    /// InvalidOperationException.
    /// </summary>
    public ChannelsPageVDAD()
    {

      InitializeComponent();
    }

    #endregion

    #region IInitPage Members

    // ----------------------------------------------------------
    /// <summary>
    /// Initialize the instrument method editor page.
    /// </summary>
    /// <param name="page"></param>
    /// <param name="editMethod"></param>
    // ----------------------------------------------------------
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      IPageHelpSupport helpSupport = page as IPageHelpSupport;
      if (helpSupport != null) {
        // The help topic depends on the plug-in's driver ID: one fixed ID gets the second topic,
        // every other driver the first.
        helpSupport.TopicId = page.DeviceModel.PlugIn.DriverID != "Brimerel.Vanquish.MWD" ? HelpTopicId.Help_Ids_34200100 : HelpTopicId.Help_Ids_34210100;
      }

      if (m_Detector == null)
        throw new InvalidOperationException(
                    "page has no detector specified. " +
                    "Please use the constructor that takes a detector object");
      m_Page = page;

      // Subscribing here, after the detector check, means the handlers never see a null
      // m_Detector.
      m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
      m_Page.Component.PageValidationEvent += Component_PageValidationEvent;
      m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;

      // Only device view gets an Autozero step link at the beginning of the initial experiments
      // stage; create mode handles Autozero directly in page leave.
      if (editMethod.Mode == EditMode.DeviceView)
      {
        ICommand autozeroSymbol = page.Component.Symbol.Child("Autozero") as ICommand;
        m_autozeroCommand = editMethod.CreateStepLink(autozeroSymbol, page.Component, SeparationMethodStage.InitialExperiments, StepLinkPosition.Beginning);
      }
      m_editMethod = editMethod;

      // A missing child symbol or one that is not numeric yields null here instead of an
      // exception.
      m_DcrSymbol = m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;
      m_ResponseTimeSymbol = m_Page.Component.Symbol.Child("ResponseTime") as INumericProperty;
      m_PeakWidthSymbol = m_Page.Component.Symbol.Child("PeakWidth") as INumericProperty;

      // Init3DFields must run before InitSlitWidth, which reads the 3D controls' positions to move
      // the slit width controls up when no 3D channel exists; InitChannelsGrid must run before any
      // call that needs m_3DFieldEditor.
      Init3DFields();
      InitSlitWidth();
      InitChannelsGrid();
      InitDcrAndResponseTime();

      // Device view always starts with DCR, response time and peak width linked.
      if (editMethod.Mode == EditMode.DeviceView)
        m_CheckBoxLinkAllParameters.Checked = true;

      if (editMethod.Mode == EditMode.DeviceView)
      {
        m_Detector.SelectedChanged += m_Detector_SelectedChanged;
      }

      // Lets the first page enter in device view propose acquisition parameters and apply default
      // 3D bunch width and slit width.
      m_bFirstCall = true;

      UpdatePageVisible();
    }

    #endregion

    //------------------------------------------------------------------
    /// <summary>
    /// Returns true if VF-D11
    /// </summary>
    //------------------------------------------------------------------
    private bool IsFType()
    {
      // Model detection reads the detector's ModelNo string property; a missing or non-string
      // property means no match, so both IsFType and IsCType return false.
      var modelNoChildProperty = m_Detector.Symbol.Child("ModelNo") as IStringProperty;
      return modelNoChildProperty != null && modelNoChildProperty.Value == "VF-D11-A";
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Returns true if VC-D12 or VC-D11 
    /// </summary>
    //------------------------------------------------------------------

    private bool IsCType()
    {
      var modelNoChildProperty= m_Detector.Symbol.Child("ModelNo") as IStringProperty;
      // Matches either of two fixed model codes; a C-type result hides the slit width controls in
      // UpdateControls and picks the prompt text without slit width.
      return modelNoChildProperty != null && (modelNoChildProperty.Value == "VC-D11-A" || modelNoChildProperty.Value == "VC-D12-A");
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Event handler for detector's Selected changed event
    /// </summary>
    //------------------------------------------------------------------
    private void m_Detector_SelectedChanged(object sender, EventArgs e)
    {
      // Only subscribed in device view, so in other modes the page visibility is set once at the
      // end of Initialize.
      UpdatePageVisible();
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Updates page's visibility according to the detectors selected state
    /// </summary>
    //------------------------------------------------------------------
    private void UpdatePageVisible()
    {
      // The page is shown exactly while the detector is selected.
      m_Page.Visible = m_Detector.Selected;
    }


    //------------------------------------------------------------------
    /// <summary>
    /// Event handler for page's PageValidationEvent.
    /// Shows warning message if data collection rate/response time/peak
    /// width are non-optimal. Performs validation of the peak width /
    /// response time to data collection rate ratio.
    /// </summary>
    //------------------------------------------------------------------
    private void Component_PageValidationEvent(object sender, PageValidationArgs e)
    {
      // Ratio checks run only when the parameters are not linked; in linked mode the calculator
      // already keeps DCR, response time and peak width consistent. Each check only shows a
      // message and does not cancel the page change.
      if (!m_CheckBoxLinkAllParameters.Checked)
      {
        if (m_DcrController.ValueAsDouble != null)
        {
          if (m_ResponseTimeController.ValueAsDouble != null)
          {
            double dcr = m_DcrController.ValueAsDouble.Value;
            double dResponseTimeInMin = m_ResponseTimeController.ValueAsDouble.Value;

            // range check for response time in combination with DCR
            if (dResponseTimeInMin > 0)
            {
              // The product of response time and DCR must lie between 2 and 20; for example DCR 10
              // and response time 0.1 give 1, which is too small, while response time 2.5 gives
              // 25, which exceeds the limit.
              if (dResponseTimeInMin * dcr < 2)
              {
                // After the warning the response time symbol value is set to 0 and the local copy
                // follows, so the peak width ratio checks below are skipped for this value.
                MessageBox.Show(Resources.Err_RT_DCR_mismatch_small);
                (m_ResponseTimeController.SymbolValue as INumericSymbolValue).Value = 0;
                dResponseTimeInMin = 0;
              }
              else if (dResponseTimeInMin * dcr > 20)
                MessageBox.Show(Resources.Err_RT_DCR_mismatch_exceed);

            }

            // Peak width checks need a non-empty text; it is parsed with the current culture.
            if (!string.IsNullOrEmpty(m_TextBoxPeakWidth.Text))
            {
              double MinDataPointsPerPeak = 2.4;
              double MaxDataPointsPerPeak = 15.0;
              double MinFactorForDCR = 12.0;
              double MaxFactorForDCR = 60.0;

              double dPeakWinms = double.Parse(m_TextBoxPeakWidth.Text,
                                System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.CurrentCulture);

              // The peak width is scaled by 60, and any value below 0.001 is replaced by a floor
              // of 0.06; for example 0.05 becomes 3.
              double dWininPeakms = (dPeakWinms < 0.001) ? (0.06) : (60 * dPeakWinms);

              //range check for peak width
              if (dResponseTimeInMin > 0)
              {
                // The scaled peak width divided by the response time must lie between 2.4 and 15;
                // with 3 and response time 0.5 the ratio is 6, so no message is shown.
                if (dWininPeakms / dResponseTimeInMin > MaxDataPointsPerPeak)
                {
                  MessageBox.Show(Resources.Err_RT_short);
                }

                if (dWininPeakms / dResponseTimeInMin < MinDataPointsPerPeak)
                {
                  MessageBox.Show(Resources.Err_RT_long);
                }
              }

              // range check for dcr
              if (dcr * dWininPeakms < MinFactorForDCR)
              {
                MessageBox.Show(Resources.Err_DCR_low);
              }

              if (dcr * dWininPeakms > MaxFactorForDCR)
              {
                MessageBox.Show(Resources.Err_DCR_high);
              }
            }
          }
        }
      }
    }

    private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
    {
      // Stops the DCR, response time and peak width handlers from recalculating while the page is
      // not shown.
      m_PageHasBeenEntered = false;

      // A channel counts as active when its grid editor is activated.
      bool isActive = m_ChannelsGrid.ChannelsEditors.Any(ce => ce.Activated);

      // In device view the Autozero step is kept but enabled only if some channel is active.
      if (m_editMethod.Mode == EditMode.DeviceView)
        m_autozeroCommand.Component.Enabled = isActive;

      if (m_editMethod.Mode == EditMode.Create)
      {
        // Create mode edits the method directly: with no active channel every Autozero step for
        // this component's Autozero symbol is removed from every time step of every stage.
        if (isActive == false)
        {
          // If no channel is active at the end of the experiment, remove the Autozero command
          List<ISymbolStep> stepsToRemove = new List<ISymbolStep>();
          ICommand AutozeroCommand = m_Page.Component.Symbol.Child("Autozero") as ICommand;
          foreach (IStage stage in m_editMethod.Stages)
          {
            foreach (ITimeStep step in stage.TimeSteps)
            {
              stepsToRemove.AddRange(step.SymbolSteps.Where(s => s.Symbol == AutozeroCommand));
            }
          }
          foreach (ISymbolStep step in stepsToRemove)
          {
            step.Remove();
          }
        }
        else if(m_AnyChannelActivatedInitially == false)
        {
          // If some channel was activated, add an Autozero command (if not yet present)
          bool isAutozeroPresent = false;
          ICommand AutozeroCommand = m_Page.Component.Symbol.Child("Autozero") as ICommand;
          IStage initialExperiments = m_editMethod.Stages.GetStage(SeparationMethodStage.InitialExperiments);
          if (initialExperiments != null)
          {
            foreach (ITimeStep step in initialExperiments.TimeSteps)
            {
              if (step.SymbolSteps.Any(s => s.Symbol == AutozeroCommand))
                isAutozeroPresent = true;
            }
          }
          if (!isAutozeroPresent)
          {
            // GetStage with true and GetOrCreateTimeStep supply the stage and the time-zero step
            // when the search above found no stage.
            ITimeStep timeStep = m_editMethod.Stages.GetStage(SeparationMethodStage.InitialExperiments, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Zero);
            ISymbolStep autozeroStep = m_editMethod.CreateStep(AutozeroCommand, m_Page.Component);

            // Inserting at index 0 puts Autozero before any other symbol step already at time
            // zero.
            timeStep.SymbolSteps.Insert(0, autozeroStep);
          }

        }
      }
    }

    //-------------------------------------------------------------------------
    #region Private methods

    //------------------------------------------------------------------
    /// <summary>
    /// Inits dat controller for the DCR, response time and
    /// peak width controls.
    /// </summary>
    //------------------------------------------------------------------
    private void InitDcrAndResponseTime()
    {
      // The calculator works on the DCR, response time and peak width symbols looked up in
      // Initialize.
      m_DcrCalculator = new DcrCalculatorVDAD(m_DcrSymbol, m_ResponseTimeSymbol, m_PeakWidthSymbol);

      m_DcrController = new PropertyStepTextController(m_Page.Component,
                                                         m_ComboBoxDcr,
                                                         m_DcrSymbol);

      m_ResponseTimeController = new PropertyStepTextController(m_Page.Component,
                                                                  m_ComboBoxResponseTime,
                                                                  m_ResponseTimeSymbol);

      // The peak width controller is not kept; creating it is enough to bind m_TextBoxPeakWidth to
      // the peak width symbol.
      new PropertyStepTextController(m_Page.Component,
                                     m_TextBoxPeakWidth,
                                      m_PeakWidthSymbol);

      // Both combo boxes use DropDownList style, so the preferred values listed here are what the
      // user can pick; page enter switches response time to DropDown when its current value is not
      // in this list.
      m_DcrCalculator.FillComboWithPreferredDcrValues(m_ComboBoxDcr);
      m_DcrCalculator.FillComboWithPreferredResponseTimeValues(m_ComboBoxResponseTime);

      // m_PageHasBeenEntered is still false here, so setting the text does not run
      // TextBoxPeakwidth_TextChanged.
      m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
      m_Detector.DcrCalculator = m_DcrCalculator;
    }

    private void InitSlitWidth()
    {
      IProperty slitWidthSymbol = m_Detector.Symbol.Child("SlitWidth") as IProperty;

      // Without a slit width symbol its controls are hidden and no controller is created;
      // UpdateControls can still make them visible again in advanced mode for non-C-type models.
      if (slitWidthSymbol == null)
      {

        //No slit width available, remove

        m_ComboBoxSlitWidth.Visible = false;
        m_LabelSlitWidth.Visible = false;
        m_SeparatorAllChannels.Visible = false;

        return;
      }

      // Init3DFields has already hidden the 3D rows, so the slit width controls take over their
      // vertical positions and close the gap.
      if (m_3DFieldChannel == null)
      {

        m_ComboBoxSlitWidth.Top = m_TextBox3DMinWaveLength.Top;
        m_LabelSlitWidth.Top = m_Label3DMinWaveLength.Top;
        m_SeparatorAllChannels.Top = m_Separator3D.Top;

      }

      PropertyStepComboBoxController slitWidthController
              = new PropertyStepComboBoxController(m_Page.Component,
                                                    m_ComboBoxSlitWidth,
                                                    slitWidthSymbol);

    }

    //------------------------------------------------------------------
    /// <summary>
    /// Inits the 3D field controls
    /// </summary>
    //------------------------------------------------------------------
    private void Init3DFields()
    {
      if (m_3DFieldChannel != null)
      {
        // A child that is missing or not an IProperty gives null here, which is then passed to the
        // controllers.
        IProperty minWaveLength = m_3DFieldChannel.Symbol.Children["MinWavelength"] as IProperty;
        IProperty maxWaveLength = m_3DFieldChannel.Symbol.Children["MaxWavelength"] as IProperty;
        IProperty bunchWidth = m_3DFieldChannel.Symbol.Children["BunchWidth"] as IProperty;

        m_3DFieldMinWavelengthController
          = new PropertyStepTextController(m_Page.Component,
                                              m_TextBox3DMinWaveLength,
                                              minWaveLength);


        m_3DFieldMaxWavelengthController
          = new PropertyStepTextController(m_Page.Component,
                                              m_TextBox3DMaxWaveLength,
                                              maxWaveLength);

        m_3DFieldBunchWidthController
          = new PropertyStepTextController(m_Page.Component,
                                              m_TextBox3DBunchwidth,
                                              bunchWidth);

        // Each range controller fills one of the designer's 3D range labels next to the matching
        // text box.
        new PropertyRangeTextController(m_Page.Component,
                                        m_Range3DMinWaveLength,
                                        minWaveLength);

        new PropertyRangeTextController(m_Page.Component,
                                        m_Range3DMaxWaveLength,
                                        maxWaveLength);

        new PropertyRangeTextController(m_Page.Component,
                                        m_Range3DBunchwidth,
                                        bunchWidth);

        // Checks the max and min wavelength controllers against each other; the max controller is
        // passed first and the min controller second.
        BinaryConstraintController maxGreaterThanMinWavelengthController =
          new BinaryConstraintController(m_Page.Component,
                                         m_Page.Component.Symbol,
                                         m_3DFieldMaxWavelengthController,
                                         m_3DFieldMinWavelengthController);

        // Two constraints are registered, each with its own resource message: a greater-than
        // comparison and the minimum wavelength span in ExceedsMinWavelengthRange.
        maxGreaterThanMinWavelengthController.Constraints.Add(
          new BinaryConstraint(BinaryConstraintController.GreaterThanConstraint,
                               Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties.Resources.InvalidWavelengthLimits)
        );

        maxGreaterThanMinWavelengthController.Constraints.Add(
          new BinaryConstraint(ExceedsMinWavelengthRange,
                               Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties.Resources.InvalidWavelengthRange)
        );
      }
      else // hide 3D controls
      {
        // Without a 3D channel every 3D label, text box, range label and the separator are hidden.
        m_TextBox3DMinWaveLength.Visible = false;
        m_TextBox3DMaxWaveLength.Visible = false;
        m_TextBox3DBunchwidth.Visible = false;
        m_Range3DMinWaveLength.Visible = false;
        m_Range3DMaxWaveLength.Visible = false;
        m_Range3DBunchwidth.Visible = false;
        m_Label3DMinWaveLength.Visible = false;
        m_Label3DMaxWaveLength.Visible = false;
        m_Label3DBunchwidth.Visible = false;
        m_Separator3D.Visible = false;
      }
    }

    /// <summary>
    /// Smallest span used by ExceedsMinWavelengthRange.
    /// </summary>
    private const double MinWavelengthDiff = 20;

    public static bool ExceedsMinWavelengthRange(double first, double second)
    {
      // True when first is at least 20 above second; for example 400 and 380 give 400 >= 400,
      // true, while 399 and 380 give false.
      return first >= second + MinWavelengthDiff;
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Initializes the channel grid on the left side
    /// </summary>
    //------------------------------------------------------------------
    private void InitChannelsGrid()
    {
      // Copies the detector's channels into a new list before handing them to the grid.
      IList<IChannelDescription> allChannels = new List<IChannelDescription>(m_Detector.Channels);
      // Mirrors the current mode flag; UpdateControls sets this again whenever the mode changes.
      m_ChannelsGrid.AcquisitionTimesVisible = m_ShowAdvancedControls;
      m_ChannelsGrid.Init(m_Page.Component,
                          allChannels,
                          m_PropertiesToEdit);

      // Lets this page supply the default values the grid uses for Bandwidth, RefWavelength and
      // RefBandwidth.
      m_ChannelsGrid.RequestPropertyDefaultValue += OnChannelsGridRequestPropertyDefaultValue;

      // Null when no grid editor belongs to the 3D channel, including when the 3D channel itself
      // is null.
      m_3DFieldEditor = m_ChannelsGrid.ChannelsEditors.FirstOrDefault(editor => editor.ChannelDescription == m_3DFieldChannel);
      if (m_3DFieldEditor != null)
      {
        m_3DFieldEditor.ActivatedChanged+=the3dChannelEditor_ActivatedChanged;
      }
    }

    /// -----------------------------------------------------------------------
    /// <summary>
    /// Called when activation-changed-event of 3d channel gets happen.
    /// Calls <see cref="EnableDisable3DFieldParameters"/>
    /// </summary>
    /// -----------------------------------------------------------------------
    private void the3dChannelEditor_ActivatedChanged(object sender, EventArgs e)
    {
      // Passing true makes EnableDisable3DFieldParameters also set the enabled state of the 3D
      // controllers' editor components, whatever the edit mode.
      EnableDisable3DFieldParameters(true);
    }

    /// -------------------------------------------------
    /// <summary>
    /// Page enter event handler: sets the proposed
    /// acquisition parameter values
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// -------------------------------------------------

    private void Component_PageEnterEvent(object sender, PageEnterArgs e)
    {
      m_PageHasBeenEntered = true;
      // Error marks from an earlier visit are dropped on every entry.
      m_ErrorProvider.Clear();

      // In the Torrerix context the parameters are always linked; otherwise the link is kept
      // checked only if the peak width derived from the current DCR and response time equals the
      // peak width text, so manually diverging values open unlinked.
      if (e.Context == PageEventContext.Torrerix)
        m_CheckBoxLinkAllParameters.Checked = true;
      else
      {
        string wininpeakStr = m_DcrCalculator.GetPeakWidthFromDcrAndResponseTime(m_DcrController.ValueAsDouble, m_ResponseTimeController.ValueAsDouble);
        m_CheckBoxLinkAllParameters.Checked = (wininpeakStr != null) && (wininpeakStr == m_TextBoxPeakWidth.Text);

        // A response time not among the preferred values cannot be shown by a DropDownList combo,
        // so it is switched to DropDown; the change handlers switch it back after recalculating.
        if (!m_ComboBoxResponseTime.Items.Contains(m_ResponseTimeController.SymbolValue.BindingValue))
          m_ComboBoxResponseTime.DropDownStyle = ComboBoxStyle.DropDown;

        // Opens in Advanced mode when any value differs from its default, otherwise in Easy mode;
        // setting these radio buttons runs their CheckedChanged handlers and so UpdateControls.
        bool isNonDefaults = AnyNonDefaultValueSet(); 
        m_rabuAdvanced.Checked = isNonDefaults; 
        m_rabuEasy.Checked = !isNonDefaults;
      }

      // Passing false only syncs the controls; the editor components' enabled state is changed
      // only when in device view.
      EnableDisable3DFieldParameters(false);

      if (m_bFirstCall)
      {
        // Runs once per Initialize and only in device view: values are proposed from the current
        // fields, then the default 3D bunch width and slit width are written.
        if (m_Page.Component.EditMethod.Mode == EditMode.DeviceView)
        { // proposal during program editing
          UpdateProposedAcquisitionParameters();
          ApplyDefaultParameters();
          m_bFirstCall = false;
        }
      }

      // Remember once initially active so we will not add an {autozero} command
      m_AnyChannelActivatedInitially = m_ChannelsGrid.ChannelsEditors.Any(ce => ce.Activated);
    }

    private void CheckBoxLinkAllParameters_CheckedChanged(object sender, EventArgs e)
    {
      // The checkbox is also set from Initialize and page enter; without an open device view
      // session a change has no effect here.
      if (!m_Page.Component.EditMethod.IsDeviceViewSessionOpen)
        return;

      if (m_CheckBoxLinkAllParameters.Checked)
      { // user  just switched to link-properties
        // Re-linking recomputes all three values from the current fields so they are consistent
        // again.
        UpdateProposedAcquisitionParameters();
      }
      else
      {
        // Unlinking only clears error marks; the current values stay as they are.
        m_ErrorProvider.Clear();
      }
    }

    /// -------------------------------------------------
    /// <summary>
    /// single method to update enabled state and visible
    /// state of 3D fields. This is for
    /// consistency reasons, because depending on the
    /// controller's state, also symbols may be created
    /// that may differ in state depending on the current
    /// controller's state in the moment of symbol creation
    /// </summary>
    /// -------------------------------------------------
    private void EnableDisable3DFieldParameters(Boolean userChanged)
    {

      // No 3D channel means the 3D controls are already hidden and there is nothing to enable.
      if (m_3DFieldChannel == null)
        return;

      bool Is3DField = m_3DFieldEditor.Activated;

      m_TextBox3DBunchwidth.Enabled = Is3DField;
      m_TextBox3DMinWaveLength.Enabled = Is3DField;
      m_TextBox3DMaxWaveLength.Enabled = Is3DField;
      m_Label3DBunchwidth.Enabled = Is3DField;
      m_Label3DMinWaveLength.Enabled = Is3DField;
      m_Label3DMaxWaveLength.Enabled = Is3DField;
      m_Range3DBunchwidth.Enabled = Is3DField;
      m_Range3DMinWaveLength.Enabled = Is3DField;
      m_Range3DMaxWaveLength.Enabled = Is3DField;

      // Either condition is enough: device view, or a change made by toggling the 3D channel's
      // activation.
      if (m_Page.Component.EditMethod.Mode == EditMode.DeviceView | userChanged)
      {
        m_3DFieldMinWavelengthController.EditorComponent.Enabled = Is3DField;
        m_3DFieldMaxWavelengthController.EditorComponent.Enabled = Is3DField;
        m_3DFieldBunchWidthController.EditorComponent.Enabled = Is3DField;
      }
    }

    /// -------------------------------------------------
    /// <summary>
    /// dcr handling
    /// </summary>
    /// -------------------------------------------------
    private void UpdateProposedAcquisitionParameters()
    {
      m_ErrorProvider.Clear();

      // The try/finally guarantees the suspend flag is cleared even if the calculator throws,
      // otherwise the change handlers would stay blocked.
      try
      {
        m_SuspendApplyAcquisitionParameters = true; // disable events for others


        // Source priority is DCR, then peak width, then response time; if all three are empty the
        // calculator is not rerun but the fields are still refreshed from its current values.
        if (!string.IsNullOrEmpty(m_ComboBoxDcr.Text))
          m_DcrCalculator.CalcFromDcr(m_ComboBoxDcr.Text);
        else if (!string.IsNullOrEmpty(m_TextBoxPeakWidth.Text))
          m_DcrCalculator.CalcFromPeakWidth(m_TextBoxPeakWidth.Text);
        else if (!string.IsNullOrEmpty(m_ComboBoxResponseTime.Text))
          m_DcrCalculator.CalcFromResponseTime(m_ComboBoxResponseTime.Text);

        m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
        m_ComboBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
        // After a calculated value is written the response time combo returns to list-only style.
        if (m_ComboBoxResponseTime.DropDownStyle == ComboBoxStyle.DropDown)
          m_ComboBoxResponseTime.DropDownStyle = ComboBoxStyle.DropDownList;

        m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false; // here we can enable events for others
      }
    }

    private void m_ComboBoxDcr_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Recalculates only when linked, not already updating the fields, and the page is shown.
      if (!m_CheckBoxLinkAllParameters.Checked)
        return;

      if (m_SuspendApplyAcquisitionParameters)
        return;

      if (!m_PageHasBeenEntered)
        return;

      try
      {
        m_SuspendApplyAcquisitionParameters = true; // disable events for others

        // DCR is the source here, so only peak width and response time are rewritten; their
        // handlers return early because the suspend flag is set.
        m_DcrCalculator.CalcFromDcr(m_ComboBoxDcr.Text);

        m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
        m_ComboBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
        if (m_ComboBoxResponseTime.DropDownStyle == ComboBoxStyle.DropDown)
          m_ComboBoxResponseTime.DropDownStyle = ComboBoxStyle.DropDownList;
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false; // here we can enable events for others
      }
    }

    private void m_ComboBoxResponseTime_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!m_CheckBoxLinkAllParameters.Checked)
        return;

      if (m_SuspendApplyAcquisitionParameters)
        return;

      if (!m_PageHasBeenEntered)
        return;

      try
      {
        m_SuspendApplyAcquisitionParameters = true; // disable events for others

        // Response time is the source, so peak width and DCR are rewritten from it.
        m_DcrCalculator.CalcFromResponseTime(m_ComboBoxResponseTime.Text);

        m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
        m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);
        if (m_ComboBoxResponseTime.DropDownStyle == ComboBoxStyle.DropDown)
          m_ComboBoxResponseTime.DropDownStyle = ComboBoxStyle.DropDownList;
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false; // here we can enable events for others
      }
    }

    private void TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
    {
      if (!m_CheckBoxLinkAllParameters.Checked)
        return;

      if (m_SuspendApplyAcquisitionParameters)
        return;

      if (!m_PageHasBeenEntered)
        return;

      try
      {
        m_SuspendApplyAcquisitionParameters = true; // disable events for others

        // Fires on every text change, so each keystroke recalculates response time and DCR from
        // the peak width text.
        m_DcrCalculator.CalcFromPeakWidth(m_TextBoxPeakWidth.Text);

        m_ComboBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
        m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);
        if (m_ComboBoxResponseTime.DropDownStyle == ComboBoxStyle.DropDown)
          m_ComboBoxResponseTime.DropDownStyle = ComboBoxStyle.DropDownList;
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false; // here we can enable events for others
      }
    }
    #endregion

    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // Opens a fixed help topic for the Learn more link.
      HelpManager helpManager = new HelpManager();
      helpManager.DisplayTopicId(this, HelpTopicId.Help_Ids_35100100);
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Invoked when Easy or Advanced radio button gets checked.
    /// Calls <see cref="ApplyDefaults"/> when switching from advanced
    /// to easy mode while non-default values are set.
    /// </summary>
    //------------------------------------------------------------------
    private void rabuEasy_CheckedChanged(object sender, EventArgs e)
    {
      // The reset prompt appears only when switching from Advanced to Easy and some value differs
      // from its default.
      if (m_ShowAdvancedControls
          && m_rabuEasy.Checked)
      {
        if (AnyNonDefaultValueSet())
        {
          if (PromptResetAllowed() == DialogResult.No)
          {
            // Answering No puts the radio buttons back; this raises CheckedChanged again, but with
            // Easy unchecked the prompt branch is not reached and the mode stays Advanced.
            m_rabuAdvanced.Checked = true; // revert radio button
            m_rabuEasy.Checked = false;
            return;
          }
          ApplyDefaults();
        }
      }
      
      // The mode flag changes only for the button becoming checked, because CheckedChanged also
      // fires for the button being unchecked.
      if (m_rabuEasy.Checked)
        m_ShowAdvancedControls = false;

      UpdateControls();
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Invoked when Advanced/Easy radio button gets checked.
    /// This radio button decides if the advanced options of the dialog
    /// are being shown or not (i.e. "easy mode").
    /// </summary>
    //------------------------------------------------------------------
    private void rabuAdvanced_CheckedChanged(object sender, EventArgs e)
    {
      if (m_rabuAdvanced.Checked)
        m_ShowAdvancedControls = true;

      UpdateControls();
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Returns true if a non-default value is being used
    /// for any of the parameters involved. (B,RW,RBW,DCR,RT,PW,3D-Bunchwidth,Slit Width)
    /// </summary>
    //------------------------------------------------------------------
    private bool AnyNonDefaultValueSet()
    {
      // Per channel, a Bandwidth, RefWavelength or RefBandwidth value that is present, numeric and
      // unequal to its default counts as non-default; missing or non-numeric values are skipped.
      for (int i = 0; i < m_ChannelsGrid.Channels.Count; ++i)
      {
        ISymbolValue symbolValue = m_ChannelsGrid.GetSymbolValue("Bandwidth", i);
        if (symbolValue != null)
        {
          var bw = symbolValue as INumericSymbolValue;
          if (bw != null && bw.Value != Default2dBandwidth)
            return true;
        }

        symbolValue = m_ChannelsGrid.GetSymbolValue("RefWavelength", i);
        if (symbolValue != null)
        {
          var refWavelength = symbolValue as INumericSymbolValue;
          if (refWavelength != null && refWavelength.Value != DefaultRefWavelength)
            return true;
        }

        symbolValue = m_ChannelsGrid.GetSymbolValue("RefBandwidth", i);
        if (symbolValue != null)
        {
          var refBw = symbolValue as INumericSymbolValue;
          if (refBw != null && refBw.Value != DefaultRefBandwidth)
            return true;
        }
      }

      // An empty DCR counts as non-default, so the page opens in Advanced mode.
      if (string.IsNullOrEmpty(m_ComboBoxDcr.Text))
        return true; // when no DCR present...

      // Reruns the calculator from the DCR text and compares its derived response time and peak
      // width with the shown text; any difference, such as a hand-edited peak width, counts as
      // non-default. This also leaves the calculator in that recomputed state.
      m_DcrCalculator.CalcFromDcr(m_ComboBoxDcr.Text);
      if (m_ComboBoxResponseTime.Text != m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat))
        return true;

      if (m_TextBoxPeakWidth.Text != m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat))
        return true;

      // Compared as text, so a value equal in number but formatted differently, such as "4.0",
      // counts as non-default.
      if (m_TextBox3DBunchwidth.Text != Default3dBunchWidth)
        return true;

      // The expected slit width text depends on the model: one constant for F-type, the other for
      // all other models.
      if (m_ComboBoxSlitWidth.Text != (IsFType() ? DefaultSlitWidthVDADF : DefaultSlitWidthVDADH))
        return true;

      return false;
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Checks if slit width is writable for this controller
    /// </summary>
    //------------------------------------------------------------------
    private bool IsSlitWidthWritable()
    {
      // Slit width is treated as editable for every model except C-type, whose slit width controls
      // stay hidden.
      return !IsCType();
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Update the visibility of the controls according to the Easy/Advanced Flag
    /// </summary>
    //------------------------------------------------------------------
    private void UpdateControls()
    {
      m_lblInitialExperiments.Visible = m_ShowAdvancedControls;

      m_LabelResponseTime.Visible = m_ShowAdvancedControls;
      m_ComboBoxResponseTime.Visible = m_ShowAdvancedControls;
      m_RangeLabelResponseTime.Visible = m_ShowAdvancedControls;

      m_lblNarrowestPeakWidth.Visible = m_ShowAdvancedControls;
      m_TextBoxPeakWidth.Visible = m_ShowAdvancedControls;
      m_RangeLabelPeakWidth.Visible = m_ShowAdvancedControls;

      m_CheckBoxLinkAllParameters.Visible = m_ShowAdvancedControls;
      m_LabelDisabledLink.Visible = m_ShowAdvancedControls;

      // The bunch width row also needs a 3D channel, so it stays hidden in advanced mode when
      // there is none.
      m_Label3DBunchwidth.Visible = m_ShowAdvancedControls && m_3DFieldChannel != null;
      m_TextBox3DBunchwidth.Visible = m_ShowAdvancedControls && m_3DFieldChannel != null;
      m_Range3DBunchwidth.Visible = m_ShowAdvancedControls && m_3DFieldChannel != null;

      m_btnApplyDefaults.Visible = m_ShowAdvancedControls;

      m_SeparatorAllChannels.Visible = m_ShowAdvancedControls && IsSlitWidthWritable();
      m_LabelSlitWidth.Visible = m_ShowAdvancedControls && IsSlitWidthWritable();
      m_ComboBoxSlitWidth.Visible = m_ShowAdvancedControls && IsSlitWidthWritable();
      m_RangeLabelSlitWidth.Visible = m_ShowAdvancedControls && IsSlitWidthWritable();
      m_linkLabelLearnMore.Visible = m_ShowAdvancedControls && IsSlitWidthWritable();

      m_ChannelsGrid.AcquisitionTimesVisible = m_ShowAdvancedControls;

      // The three per-channel optical columns are shown only in advanced mode.
      if (m_ShowAdvancedControls)
      {
        m_ChannelsGrid.SetPropertyColumnVisible("Bandwidth", true);
        m_ChannelsGrid.SetPropertyColumnVisible("RefWavelength", true);
        m_ChannelsGrid.SetPropertyColumnVisible("RefBandwidth", true);
      }
      else
      {
        m_ChannelsGrid.SetPropertyColumnVisible("Bandwidth", false);
        m_ChannelsGrid.SetPropertyColumnVisible("RefWavelength", false);
        m_ChannelsGrid.SetPropertyColumnVisible("RefBandwidth", false);
      }
    }

    private void ApplyDefaults()
    {
      // Grid defaults first, then the linked acquisition parameters, then the 3D bunch width and
      // slit width.
      m_ChannelsGrid.ApplyDefaultValues();

      UpdateProposedAcquisitionParameters();
      ApplyDefaultParameters();
    }

    private void ApplyDefaultParameters()
    {
        m_TextBox3DBunchwidth.Text = Default3dBunchWidth;
        // Same model-dependent choice as the slit width check in AnyNonDefaultValueSet, so a reset
        // counts as default afterwards.
        m_ComboBoxSlitWidth.Text = IsFType() ? DefaultSlitWidthVDADF : DefaultSlitWidthVDADH;
    }

    private DialogResult PromptResetAllowed()
    {
      // Chooses one of four confirmation texts: C-type models leave slit width out, and the 3D
      // bunch width is mentioned only when a 3D channel exists.
      var text = IsCType()
        ? (m_3DFieldChannel != null ? Resources.ChannelsPageVDAD_m_btnApplyDefaults_Click_This_will_reset_all_Bandwidth__Ref__Wavelength__Ref__Bandwidth__Response_Time__Peak_Width_and_3D_Bunchwidth_to_defaults__Proceed_ : Resources.ChannelsPageVDAD_m_btnApplyDefaults_Click_This_will_reset_all_Bandwidth__Ref__Wavelength__Ref__Bandwidth__Response_Time_and_Peak_Width_to_defaults__Proceed)
        : (m_3DFieldChannel != null ? Resources.ChannelsPageVDAD_m_btnApplyDefaults_Click_This_will_reset_all_Bandwidth__Ref__Wavelength__Ref__Bandwidth__Response_Time__Peak_Width__3D_Bunchwidth_and_Slit_Width_to_defaults__Proceed_ : Resources.ChannelsPageVDAD_m_btnApplyDefaults_Click_This_will_reset_all_Bandwidth__Ref__Wavelength__Ref__Bandwidth__Response_Time__Peak_Width_and_Slit_Width_to_defaults__Proceed);

      return MessageBox.Show(text,
        Resources.ChannelsPageVDAD_m_btnApplyDefaults_Click_Apply_Defaults, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    private void OnChannelsGridRequestPropertyDefaultValue(object sender, RequestPropertyDefaultValueArgs e)
    {
      // Wavelength gets no default from this page; the other three named properties get the page's
      // defaults, and any other property is left untouched.
      if (e.Property.Name == "Wavelength")
        e.Cancel = true;

      if (e.Property.Name == "Bandwidth")
        e.SetDefaultValue(Default2dBandwidth);

      if (e.Property.Name == "RefWavelength")
        e.SetDefaultValue(DefaultRefWavelength);

      if (e.Property.Name == "RefBandwidth")
        e.SetDefaultValue(DefaultRefBandwidth);
    }

    private void m_btnApplyDefaults_Click(object sender, EventArgs e)
    {
      // Resets only after the user confirms with Yes.
      if (PromptResetAllowed() == DialogResult.No)
        return;

      ApplyDefaults();
    }
  }
}
