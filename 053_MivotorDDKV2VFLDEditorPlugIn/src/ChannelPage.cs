/*
 * Edits detector channels in a channel grid and, for a single active channel, the data collection
 * rate (DCR), response time, peak width and lamp mode. While the link check box is ticked,
 * changing any one of these four makes DcrCalculatorVFLD pick a record and write the other three
 * back. While it is unticked, they are only checked and marked with warnings. Prepare must run
 * before Initialize, which resolves the symbols, creates the controllers, builds the grid and
 * subscribes to page enter, leave and validation events. SetDisplayMode then shows or hides panels
 * per mode. Two shared flags, m_SuspendApplyAcquisitionParameters and m_PageHasBeenEntered, keep
 * the handlers from reacting to the page's own writes. m_EventTriggeredByProgram does the same for
 * acquisition times copied across active channels. CheckNonDefaultReason gathers NonDefaultReason
 * flags, and a pattern mask picks which of them the user message and ApplyDefaults act on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.VFLD.EditorPlugIn;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
  public partial class ChannelPage : UserControl, IInitPage
  {
    #region Constant proterties

    /// <summary>
    /// DCR ceilings used by ValidateLampMode. DCR 50 gives a warning with LongLife (50 &gt; 20) but
    /// not with Standard (50 &lt;= 100).
    /// </summary>
    private const double MaxDcrByLongLifeLampMode = 20;
    private const double MaxDcrByStandardLampMode = 100;

    /// <summary>
    /// Values ApplyDefaults writes and CheckNonDefaultReason compares against. DCR is compared by
    /// exact equality after parsing the combo text in the current culture, so "20" matches while
    /// empty or unparsable text parses as 0 and counts as non-default.
    /// </summary>
    private const double DefaultFilterWheel = 0;
    private const double DefaultPMT = 0;
    private const double DefaultDCR = 20;
    private const DcrCalculatorVFLD.LampMode DefaultLampMode = DcrCalculatorVFLD.LampMode.Standard;

    #endregion

    #region Fields

    /// <summary>
    /// Set by Initialize; its Component supplies the symbols, the events and the edit method used
    /// by the link check box.
    /// </summary>
    private IPage m_Page;
    /// <summary>
    /// Set by Prepare; Initialize throws InvalidOperationException while this is still null.
    /// </summary>
    private IDetector m_Detector;
    private IEditMethod m_EditMethod;
    /// <summary>
    /// Grid columns with any "LampMode" entry removed by Prepare. GridPropertyExists searches this
    /// list, and GetChannelGridRawValues orders each row's values by it.
    /// </summary>
    private IList<ChannelGridColumnInfo> m_PropertiesToEdit;
    /// <summary>
    /// Read by UpdateDataCollectionRateLayout: with one active channel, the advanced panel and the
    /// link check box are shown only in Advanced2D.
    /// </summary>
    private DisplayMode m_DisplayMode;

    // Specified in Component
    private double? m_AcqOn; // last modified value of Acq, should not by nothing except 0 or a value >= 60
    /// <summary>
    /// Last acquisition on and off times. When a channel is activated while others are already
    /// active, it is given these values, so all active channels keep the same times.
    /// </summary>
    private double? m_AcqOff; // last modified value of Acq, should not by nothing except 0 or a value >= 60
    /// <summary>
    /// Set while a handler writes a time to every active channel, so the PropertyChanged events
    /// raised by those writes return at once instead of copying again. ChannelActivationIsChanging
    /// also sets it and ChannelActivationChanged clears it, so time changes made during an
    /// activation are not copied.
    /// </summary>
    private bool m_EventTriggeredByProgram; // Do not restart link when Acq was changed
    /// <summary>
    /// Passed to ConditionChecker for the emission wavelength minimum, and gates the filter wheel
    /// check in ValidateChannelProperties.
    /// </summary>
    private bool m_FilterWheelAvailable;
    /// <summary>
    /// Gates the PMT limitation check in ValidateChannelProperties, together with the existence of
    /// a "PMT" column.
    /// </summary>
    private bool m_Is2NdPmtAvailable;
    /// <summary>
    /// Optional. If set before Initialize, it receives the channel editors in InitChannelsGrid.
    /// ChannelActivationChanged asks it to check table consistency.
    /// </summary>
    private TimetablePage m_TimeTable;
    private PlugIn m_PlugIn;

    /// <summary>
    /// Copy of the detector's channel list, made in InitChannelsGrid; BelongsToDetector matches
    /// step symbol parents against it.
    /// </summary>
    private IList<IChannelDescription> m_ChannelDescriptions;

    // sympols
    private INumericProperty m_ResponseTimeSymbol;
    /// <summary>
    /// Resolved by Initialize from children of the component symbol; the as-casts leave a field
    /// null if the child is not an INumericProperty.
    /// </summary>
    private INumericProperty m_DcrSymbol;
    private INumericProperty m_PeakWidthSymbol;
    private INumericProperty m_LampModeSymbol;

    // Calculate Dcr
    DcrCalculatorVFLD m_DcrCalculator;

    // controller
    private PropertyStepComboBoxController m_LampModeController;
    /// <summary>
    /// Bind the four single-channel controls to their symbols. Their EditorComponent carries the
    /// enabled state and their SymbolValue.ConstraintError carries the warnings set by validation.
    /// </summary>
    private PropertyStepComboBoxController m_DcrController;
    private PropertyStepTextController m_ResponseTimeController;
    private PropertyStepTextController m_PeakWidthController;


    // For enabling/disabling temperature control
    private GeneralPage m_generalPage;

    /// <summary>
    /// True while this page writes control text or activation itself. The linked handlers then skip
    /// recalculation, and ChannelActivationChanged skips layout and timetable checks. Every setter
    /// clears it again, in a finally block or at the end of the method.
    /// </summary>
    private bool m_SuspendApplyAcquisitionParameters;

    /// <summary>
    /// True only between PageEnterEvent and PageLeaveEvent. Text and selection handlers ignore
    /// changes made while the page is not entered.
    /// </summary>
    private bool m_PageHasBeenEntered;

    #endregion

    /// <summary>
    /// Fields the Apply Defaults button may reset. It lacks MinLampMode and FirstChannelOnly, so
    /// the button never changes which channels are active.
    /// </summary>
    internal static NonDefaultReason DefaultsButtonPattern = NonDefaultReason.DefaultDcr | NonDefaultReason.DcrRecord | NonDefaultReason.DefaultLampMode |
                                                             NonDefaultReason.TempControl | NonDefaultReason.Pmt | NonDefaultReason.FilterWheel | NonDefaultReason.AcqOn | NonDefaultReason.AcqOff |
                                                             NonDefaultReason.TimeTableSteps;
    /// <summary>
    /// Fields reset on entering Easy mode. It lacks DefaultDcr and DefaultLampMode, so an existing
    /// DCR and lamp mode are kept unless they mismatch a record or the lamp mode is below the
    /// minimum. FirstChannelOnly leaves only channel 0 active.
    /// </summary>
    internal static NonDefaultReason SelectSingleModePattern = NonDefaultReason.DcrRecord | NonDefaultReason.MinLampMode |
                                                               NonDefaultReason.TempControl | NonDefaultReason.Pmt | NonDefaultReason.FilterWheel | NonDefaultReason.AcqOn | NonDefaultReason.AcqOff |
                                                               NonDefaultReason.FirstChannelOnly | NonDefaultReason.TimeTableSteps;

    /// <summary>
    /// Has to be called before Initialize
    /// </summary>
    /// <param name="detector">Detector for which the channel grid and the data collection are to be set up</param>
    /// <param name="propertiesToEdit"></param>
    /// <param name="filterWheelAvailable">Using of Emission filter wheel (Only available for DX332 Flow Cells)</param>
    /// <param name="isPmt">Using of 2. photomultiplier (Not available for DX750 detector)</param>
    /// <param name="plugIn">PlugIn of the pages</param>
    /// <param name="generalPage">Gerneral page for disabling temperature control when 2. PMT is used</param>
    public void Prepare(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit, bool filterWheelAvailable, bool isPmt, PlugIn plugIn, GeneralPage generalPage)
    {
      // Both arguments are required; plugIn and generalPage are stored unchecked.
      if (detector == null)
      {
        throw new ArgumentNullException("detector");
      }
      if (propertiesToEdit == null)
      {
        throw new ArgumentNullException("propertiesToEdit");
      }

      m_Detector = detector;
      // A new list is built, so the caller's list is not changed when LampMode is dropped.
      m_PropertiesToEdit = new List<ChannelGridColumnInfo>();
      foreach (var item in propertiesToEdit)
      {
        if (item.PropertyName != "LampMode")
          m_PropertiesToEdit.Add(item);
      }

      m_EventTriggeredByProgram = false;
      // Both stored acquisition times start at 0, the value of this constant.
      m_AcqOn = DefaultFilterWheel;
      m_AcqOff = DefaultFilterWheel;

      m_FilterWheelAvailable = filterWheelAvailable;
      m_Is2NdPmtAvailable = isPmt;
      m_PlugIn = plugIn;
      m_generalPage = generalPage;
    } // prepare


    /// <summary>
    /// The grid stays hidden until SetDisplayMode makes it visible, after Initialize has run Init
    /// on it.
    /// </summary>
    public ChannelPage()
    {
      InitializeComponent();

      //Channel grid control need initialisation first
      m_channelGridControl.Visible = false;
    }

    #region layout

    /// <summary>
    /// Applies a display mode. The non-default reasons are taken before any control changes, so
    /// they reflect the state on entry.
    /// </summary>
    internal void SetDisplayMode(DisplayMode mode)
    {
      SuspendLayout();

      // Keeps the check box and text writes below from starting linked recalculation. It also
      // keeps activation changes made by ApplyDefaults or the 3D branch from relaying out one by
      // one.
      m_SuspendApplyAcquisitionParameters = true;

      m_ErrorProvider.Clear();//remove errors during validation

      m_DisplayMode = mode;
      m_channelGridControl.Visible = true;

      var nonDefaultReason = CheckNonDefaultReason();
      switch (mode)
      {
        case DisplayMode.Easy:

          // Easy mode always works linked and hides the check box so it cannot be unticked.
          m_CheckBoxLinkAllParameters.Checked = true;
          m_CheckBoxLinkAllParameters.Visible = false;

          m_PanelMultiChannel.Visible = false;
          m_channelGridControl.AcquisitionTimesVisible = false;

          m_channelGridControl.SetPropertyColumnVisible("PMT", false);
          m_channelGridControl.SetPropertyColumnVisible("FilterWheel", false);

          // Example: with channels 0 and 2 active, FirstChannelOnly is set, so channel 2 is
          // deactivated and channel 0 is kept. If channel 0 was inactive, it is activated and its
          // PMT, filter wheel and acquisition times are reset.
          ApplyDefaults(nonDefaultReason, SelectSingleModePattern);

          // select one channel
          for (int i = 0; i < m_channelGridControl.ChannelsEditors.Count; i++)
          {
            // Hides every grid row except the first.
            m_channelGridControl.SetChannelRowVisible(m_Detector.Channels[i], i == 0);
          }

          // Needed here because the activation changes made by ApplyDefaults skipped the layout
          // update while suspended.
          UpdateDataCollectionRateLayout();
          break;

        case DisplayMode.Advanced2D:

          for (int i = 0; i < m_channelGridControl.ChannelsEditors.Count; i++)
          {
            m_channelGridControl.SetChannelRowVisible(m_Detector.Channels[i], true);
          }

          m_channelGridControl.SetPropertyColumnVisible("PMT", true);
          m_channelGridControl.SetPropertyColumnVisible("FilterWheel", true);

          // The link starts ticked when DCR, response time and peak width form a calculator record
          // and the lamp mode is valid for the DCR. It is also ticked when all four fields are
          // empty.
          bool checkBoxLink = ((nonDefaultReason & (NonDefaultReason.DcrRecord | NonDefaultReason.MinLampMode)) == 0);
          checkBoxLink = checkBoxLink || (m_ComboBoxDcr.Text == string.Empty && m_ComboBoxLampMode.Text == string.Empty && m_TextBoxPeakwidth.Text == string.Empty && m_TextBoxResponseTime.Text == string.Empty);

          m_CheckBoxLinkAllParameters.Checked = checkBoxLink;

          m_channelGridControl.AcquisitionTimesVisible = true;

          // Old warnings are cleared so that only the revalidation below decides which remain.
          m_LampModeController.SymbolValue.ConstraintError.ResetError();
          m_DcrController.SymbolValue.ConstraintError.ResetError();
          m_ResponseTimeController.SymbolValue.ConstraintError.ResetError();
          m_PeakWidthController.SymbolValue.ConstraintError.ResetError();

          // Warnings are only computed when unlinked; linked values are written from the
          // calculator's records.
          if (!m_CheckBoxLinkAllParameters.Checked)
          {
            ValidateLampMode(); // resolve errors  for nondefault LampMode
            ValidateDCR_ResponseTime(); // resolve errors  for nondefault Dcr_ResponseTime
          }

          UpdateDataCollectionRateLayout();
          break;

        // The 3D branch disables all data-collection inputs, deactivates every channel and removes
        // the page's steps from every stage.
        case DisplayMode.Advanced3D:
          // disable output controls
          if (coboMultiChanPerfrom != null && coboMultiChanPerfrom.EditorComponent != null)
          {
            coboMultiChanPerfrom.EditorComponent.SetEnabled(false, true);
          }

          m_LampModeController.EditorComponent.SetEnabled(false, true);
          m_DcrController.EditorComponent.SetEnabled(false, true);
          m_ResponseTimeController.EditorComponent.SetEnabled(false, true);
          m_PeakWidthController.EditorComponent.SetEnabled(false, true);


          // deactivate grid row and delete steps
          foreach (IChannelEditor ch in m_channelGridControl.ChannelsEditors)
          {
            if (ch.Activated)
            {
              ch.Activated = false;
            }
          }

          // Acts only when a device view session is open.
          DeleteAllSteps(StepType.All);

          break;

      } // mode

      // Stores the first active channel's times, which may be null, so channels activated later
      // copy them.
      if (GetActiveChannels().Count() > 0)
      {
        var firstActiveChannel = GetActiveChannels().First();
        if (firstActiveChannel != null)
        {
          m_AcqOn = firstActiveChannel.AcquisitionOnEditor.AcquisitionTimeValue.Value;
          m_AcqOff = firstActiveChannel.AcquisitionOffEditor.AcquisitionTimeValue.Value;
        }
      }

      m_SuspendApplyAcquisitionParameters = false;

      ResumeLayout();

      // Invalidate(true) also repaints the grid's child controls.
      m_channelGridControl.Invalidate(true);
    }

    #endregion

    #region interface

    /// <summary>
    /// Called by framework to initializes the page. 
    /// </summary>
    /// <param name="page">The page.</param>
    /// <param name="editMethod">The edit method.</param>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      // Prepare supplies the detector and must run first.
      if (m_Detector == null)
      {
        throw new InvalidOperationException("page has no detector specified. Please use the constructor that takes a detector object");
      }

      m_Page = page;
      m_EditMethod = editMethod;

      // These events drive command creation, the entered flag and revalidation on entry.
      m_Page.Component.PageValidationEvent += PageValidationEvent;
      m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
      m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;

      // symbols 
      m_DcrSymbol = m_Page.Component.Symbol.Child("Data_Collection_Rate.Nominal") as INumericProperty;
      // Symbol paths match the SymbolPath values the designer gives the range labels.
      m_ResponseTimeSymbol = m_Page.Component.Symbol.Child("ResponseTime") as INumericProperty;
      m_PeakWidthSymbol = m_Page.Component.Symbol.Child("PeakWidth") as INumericProperty;
      m_LampModeSymbol = m_Page.Component.Symbol.Child("LampMode") as INumericProperty;

      // Crate Controller for property steps
      m_DcrController = new PropertyStepComboBoxController(m_Page.Component, m_ComboBoxDcr, m_DcrSymbol);
      // DCR and lamp mode use combo controllers; response time and peak width use text
      // controllers.
      m_ResponseTimeController = new PropertyStepTextController(m_Page.Component, m_TextBoxResponseTime, m_ResponseTimeSymbol);
      m_LampModeController = new PropertyStepComboBoxController(m_Page.Component, m_ComboBoxLampMode, m_LampModeSymbol);
      m_PeakWidthController = new PropertyStepTextController(m_Page.Component, m_TextBoxPeakwidth, m_PeakWidthSymbol);

      // The calculator is created after the controllers and reuses the same four symbols.
      InitChannelsGrid();
      InitDcrAndResponseTime();

      // The page starts as not entered, so handlers stay inactive until PageEnterEvent.
      m_PageHasBeenEntered = false;
    }

    /// <summary>
    /// On every entry, stale warnings are cleared and, when unlinked, recomputed from the current
    /// text.
    /// </summary>
    private void Component_PageEnterEvent(object sender, PageEnterArgs e)
    {
      m_PageHasBeenEntered = true;

      ResetErrors();
      if (!m_CheckBoxLinkAllParameters.Checked)
      {
        ValidateLampMode(); // resolve errors  for nondefault LampMode
        ValidateDCR_ResponseTime(); // resolve errors  for nondefault Dcr_ResponseTime
      }
    }

    private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
    {
      m_PageHasBeenEntered = false;
    }

    private void InitDcrAndResponseTime()
    {
      // The DCR combo is filled with the calculator's preferred values.
      m_DcrCalculator = new DcrCalculatorVFLD(m_DcrSymbol, m_ResponseTimeSymbol, m_PeakWidthSymbol, m_LampModeSymbol);
      m_DcrCalculator.FillComboWithPreferredDcrValues(m_ComboBoxDcr);
    } // InitDcrAndResponseTime

    private void InitChannelsGrid()
    {
      m_ChannelDescriptions = new List<IChannelDescription>(m_Detector.Channels);

      // fix problem with VWD (DDK v1.1) all channels were activated during editng even thou they were not activated before  
      if (m_ChannelDescriptions.Count > 0 &&
          m_EditMethod.Mode == EditMode.EditMethod)
      {
        // In EditMethod mode, every channel description is marked as not initially activated
        // before the grid is built.
        foreach (IChannelDescription item in m_ChannelDescriptions)
        {
          item.InitiallyActivated = false;
        }
      }

      // add channel grid 
      m_channelGridControl.Init(m_Page.Component, m_ChannelDescriptions, m_PropertiesToEdit);

      // Each editor gets activation handlers and both acquisition-time PropertyChanged handlers.
      foreach (var item in m_channelGridControl.ChannelsEditors)
      {
        item.ActivatedChanged += ChannelActivationChanged;
        item.ActivatedChanging += ChannelActivationIsChanging;
        item.AcquisitionOnEditor.AcquisitionTimeValue.PropertyChanged += AcquisitionTimeOnValue_PropertyChanged;
        item.AcquisitionOffEditor.AcquisitionTimeValue.PropertyChanged += AcquisitionTimeOffValue_PropertyChanged;
      }

      m_channelGridControl.PropertyValueChanged += ChannelGridControl_PropertyValueChanged;

      // Only applies if SetTimetablePage was called before Initialize.
      if (m_TimeTable != null)
      {
        m_TimeTable.ChannelEditors = m_channelGridControl.ChannelsEditors;
      }

    }

    internal void SetTimetablePage(TimetablePage page)
    {
      m_TimeTable = page;
    }

    /// <summary>
    /// Commands are created through the plug-in only when it exists and at least one channel is
    /// active.
    /// </summary>
    private void PageValidationEvent(object sender, PageValidationArgs e)
    {
      if (m_PlugIn != null && GetActiveChannels().Count() > 0)
      {
        m_PlugIn.CreateCommands(m_Page);
      }
    }

    #endregion

    #region events

    /// <summary>
    /// Copies a user-changed off time to every active channel, including the sender.
    /// </summary>
    private void AcquisitionTimeOffValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_EventTriggeredByProgram)
      {
        return;
      }

      // Senders that are not numeric symbol values, or have no value, are ignored.
      var val = sender as INumericSymbolValue;
      if ((val == null) || !val.Value.HasValue)
      {
        return;
      }


      // Set before writing so each write's own PropertyChanged returns early. Example: setting off
      // time 5 on channel 1 with channels 1 and 3 active writes 5 to both without recursion.
      m_EventTriggeredByProgram = true;

      m_AcqOff = val.Value;
      foreach (var channel in GetActiveChannels())
      {
        channel.AcquisitionOffEditor.AcquisitionTimeValue.Value = m_AcqOff;
      }

      m_EventTriggeredByProgram = false;


      // Refresh repaints the grid so the copied values show at once.
      m_channelGridControl.Refresh();
    }

    /// <summary>
    /// Same copying as the off handler, for the acquisition on time.
    /// </summary>
    private void AcquisitionTimeOnValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_EventTriggeredByProgram)
      {
        return;
      }

      var val = sender as INumericSymbolValue;
      if ((val == null) || !val.Value.HasValue)
      {
        return;
      }

      m_EventTriggeredByProgram = true;

      m_AcqOn = val.Value;
      foreach (var channel in GetActiveChannels())
      {
        channel.AcquisitionOnEditor.AcquisitionTimeValue.Value = m_AcqOn;
      }

      m_EventTriggeredByProgram = false;

      m_channelGridControl.Refresh();
    } // AcquisitionTimeOnValue_PropertyChanged


    /// <summary>
    /// Stays true until ChannelActivationChanged clears it, so time changes during activation are
    /// not copied.
    /// </summary>
    private void ChannelActivationIsChanging(object sender, EventArgs e)
    {
      m_EventTriggeredByProgram = true; // Do not restart link when ChannelActivation was changed
    }

    /// <summary>
    /// Revalidates only the row whose property changed.
    /// </summary>
    private void ChannelGridControl_PropertyValueChanged(object sender, ChannelGridPropertyChangedArgs e)
    {
      ValidateChannelProperties(e.ChannelIndex);
    }

    /// <summary>
    /// Ticking the link selects the record for the current DCR and overwrites peak width, response
    /// time and lamp mode. Nothing happens while suspended, while the page is not entered, or
    /// without an open device view session.
    /// </summary>
    private void m_CheckBoxLinkAllParameters_CheckedChanged(object sender, EventArgs e)
    {
      if (m_SuspendApplyAcquisitionParameters || !m_PageHasBeenEntered)
      {
        return;
      }

      if (!m_Page.Component.EditMethod.IsDeviceViewSessionOpen)
      {
        return;
      }

      if (m_CheckBoxLinkAllParameters.Checked)
      {
        m_ErrorProvider.Clear();
        ResetErrors();

        try
        {
          m_SuspendApplyAcquisitionParameters = true;
          m_DcrCalculator.SelectRecordByDcr(m_ComboBoxDcr.Text);
          m_TextBoxPeakwidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
          m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);

          // GetHighestLampMode gets the current lamp mode text, and its result replaces it.
          m_ComboBoxLampMode.Text = m_DcrCalculator.GetHighestLampMode(m_ComboBoxLampMode.Text);
        }
        finally
        {
          // Cleared in finally so a calculator exception cannot leave every handler disabled.
          m_SuspendApplyAcquisitionParameters = false;
        }
      }
      else
      {
        // clear error just in case. Due to limitation in DDK we can not remove the symbol error so we have to keep the error provider
        m_ErrorProvider.Clear();
      }
    }

    /// <summary>
    /// DCR drives the other three fields when linked; when unlinked it only triggers revalidation.
    /// </summary>
    private void m_ComboBoxDcr_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_SuspendApplyAcquisitionParameters || !m_PageHasBeenEntered)
      {
        return;
      }

      // Warnings are reset first so fixed problems disappear; the validators only set warnings,
      // never clear them.
      ResetErrors();
      if (!m_CheckBoxLinkAllParameters.Checked)
      {
        ValidateLampMode(); // resolve errors  for nondefault LampMode
        ValidateDCR_ResponseTime(); // resolve errors  for nondefault Dcr_ResponseTime
        return;
      }

      try
      {
        m_SuspendApplyAcquisitionParameters = true;
        m_DcrCalculator.SelectRecordByDcr(m_ComboBoxDcr.Text);
        m_TextBoxPeakwidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
        m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);

        m_ComboBoxLampMode.Text = m_DcrCalculator.GetHighestLampMode(m_ComboBoxLampMode.Text);
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false;
      }
    }

    /// <summary>
    /// Peak width drives response time, DCR and lamp mode when linked.
    /// </summary>
    private void m_TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
    {
      if (m_SuspendApplyAcquisitionParameters || !m_PageHasBeenEntered)
      {
        return;
      }

      ResetErrors();
      if (!m_CheckBoxLinkAllParameters.Checked)
      {
        ValidateLampMode(); // resolve errors  for nondefault LampMode
        ValidateDCR_ResponseTime(); // resolve errors  for nondefault Dcr_ResponseTime
        return;
      }

      try
      {
        m_SuspendApplyAcquisitionParameters = true;
        m_DcrCalculator.SelectRecordByPeakWidth(m_TextBoxPeakwidth.Text);
        m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
        m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);

        m_ComboBoxLampMode.Text = m_DcrCalculator.GetHighestLampMode(m_ComboBoxLampMode.Text);
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false;
      }
    }

    /// <summary>
    /// Response time drives peak width, DCR and lamp mode when linked.
    /// </summary>
    private void m_TextBoxResponseTime_TextChanged(object sender, EventArgs e)
    {
      if (m_SuspendApplyAcquisitionParameters || !m_PageHasBeenEntered)
      {
        return;
      }

      ResetErrors();
      if (!m_CheckBoxLinkAllParameters.Checked)
      {
        ValidateLampMode(); // resolve errors  for nondefault LampMode
        ValidateDCR_ResponseTime(); // resolve errors  for nondefault Dcr_ResponseTime
        return;
      }

      try
      {
        m_SuspendApplyAcquisitionParameters = true;
        m_DcrCalculator.SelectRecordByResponseTime(m_TextBoxResponseTime.Text);
        m_TextBoxPeakwidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
        m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);

        m_ComboBoxLampMode.Text = m_DcrCalculator.GetHighestLampMode(m_ComboBoxLampMode.Text);
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false;
      }
    }

    /// <summary>
    /// acq "on" is set to 0.00 (min) and Acq "off" is set to the previously set value
    /// </summary>
    private void ChannelActivationChanged(object sender, EventArgs e)
    {
      var channelEditor = sender as IChannelEditor;

      // Clears the flag set by ChannelActivationIsChanging, so later time edits are copied again.
      m_EventTriggeredByProgram = false;

      if (channelEditor != null && channelEditor.Activated)
      {
        // The first active channel gets default times, which become the stored times. Any further
        // channel copies the stored times. Example: channel 0 active with on 1 and off 10;
        // activating channel 2 sets its times to 1 and 10.
        if (GetActiveChannels().Count() == 1)
        {
          channelEditor.AcquisitionOnEditor.SetDefault();
          channelEditor.AcquisitionOffEditor.SetDefault();

          // save current settings
          try
          {
            // Any exception is swallowed, and the stored times keep their previous values.
            if (channelEditor.AcquisitionOnEditor.AcquisitionTimeValue.Value.HasValue)
              m_AcqOn = channelEditor.AcquisitionOnEditor.AcquisitionTimeValue.Value.Value;
            if (channelEditor.AcquisitionOffEditor.AcquisitionTimeValue.Value.HasValue)
              m_AcqOff = channelEditor.AcquisitionOffEditor.AcquisitionTimeValue.Value.Value;

          }
          catch (Exception)
          {
            // Just Fail, if something goes wrong
          }
        }
        else
        {
          channelEditor.AcquisitionOnEditor.AcquisitionTimeValue.Value = m_AcqOn;
          channelEditor.AcquisitionOffEditor.AcquisitionTimeValue.Value = m_AcqOff;
        }
      }

      // Callers that set the suspend flag update layout themselves once they are done.
      if (!m_SuspendApplyAcquisitionParameters)
      {
        UpdateDataCollectionRateLayout();

        // check consistency of timetable
        if (m_TimeTable != null)
        {
          m_TimeTable.CheckTableConsistency(m_channelGridControl.ChannelsEditors);
        }
      }
    }


    /// <summary>
    /// When linked, the calculator works from the chosen lamp mode and the current DCR text, then
    /// writes peak width, response time and DCR.
    /// </summary>
    private void ComboBoxLampMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_SuspendApplyAcquisitionParameters || !m_PageHasBeenEntered)
      {
        return;
      }

      ResetErrors();
      if (!m_CheckBoxLinkAllParameters.Checked)
      {
        ValidateLampMode(); // resolve errors  for nondefault LampMode
        ValidateDCR_ResponseTime(); // resolve errors  for nondefault Dcr_ResponseTime
        return;
      }

      try
      {
        m_SuspendApplyAcquisitionParameters = true;

        m_DcrCalculator.CalcFromLampMode(m_ComboBoxLampMode.Text, m_ComboBoxDcr.Text);

        m_TextBoxPeakwidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
        m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
        m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);
      }
      finally
      {
        m_SuspendApplyAcquisitionParameters = false;
      }
    }

    /// <summary>
    /// Opens the help topic with this id through HelpManager.
    /// </summary>
    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      var helper = new HelpManager();
      helper.DisplayTopicId(this, (HelpTopicId)35100100);
    }

    /// <summary>
    /// Asks before resetting: only a non-empty message answered with Yes applies
    /// DefaultsButtonPattern. The suspend flag covers both outcomes.
    /// </summary>
    private void m_btnApplyDefaults_Click(object sender, EventArgs e)
    {
      m_SuspendApplyAcquisitionParameters = true;

      var nondefaultReason = CheckNonDefaultReason();

      var userMessage = GetUserMessageNonDefaultFields(nondefaultReason, DefaultsButtonPattern);
      if (!string.IsNullOrEmpty(userMessage) &&
          MessageBox.Show(userMessage, Resources.ApplyDefaultsTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
        SuspendLayout();
        ApplyDefaults(nondefaultReason, DefaultsButtonPattern);
        ResumeLayout();

        m_channelGridControl.Invalidate(true);
      }

      m_SuspendApplyAcquisitionParameters = false;

    }

    /// <summary>
    /// Leaving the lamp mode combo clears all four field warnings.
    /// </summary>
    private void m_ComboBoxLampMode_Validating(object sender, CancelEventArgs e)
    {
      ResetErrors();
    }

    #endregion


    #region helper methods

    /// <summary>
    /// Lists each field flagged in both masks. Example: reason DefaultDcr | Pmt with
    /// DefaultsButtonPattern gives the Dcr and Pmt lines inside ApplyDefaultText. DefaultLampMode
    /// adds both the lamp mode and record lines. An empty string means nothing to reset.
    /// </summary>
    internal string GetUserMessageNonDefaultFields(NonDefaultReason reason, NonDefaultReason fieldsToCheck)
    {
      var userMessage = new StringBuilder();

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.DefaultDcr))
        userMessage.AppendLine(Resources.Dcr);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.MinLampMode) ||
          IsFlagSet(reason, fieldsToCheck, NonDefaultReason.DefaultLampMode))
        userMessage.AppendLine(Resources.LampMode);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.DcrRecord) ||
          IsFlagSet(reason, fieldsToCheck, NonDefaultReason.DefaultLampMode))
        userMessage.AppendLine(Resources.DcrRecord);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.TempControl))
        userMessage.AppendLine(Resources.TempControl);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.Pmt))
        userMessage.AppendLine(Resources.Pmt);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.FilterWheel))
        userMessage.AppendLine(Resources.FilterWheel);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.AcqOn))
        userMessage.AppendLine(Resources.AcqOn);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.AcqOff))
        userMessage.AppendLine(Resources.AcqOff);

      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.TimeTableSteps))
        userMessage.AppendLine(Resources.TimeTableSteps);

      // Takes priority and returns even with an empty list. DefaultsButtonPattern lacks this flag,
      // so the button never reaches it.
      if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.FirstChannelOnly))
        return string.Format(Resources.ApplyDefaultTextFirstChannel, userMessage); // dirst channel only

      if (userMessage.Length > 0)
        return string.Format(Resources.ApplyDefaultText, userMessage);

      return string.Empty;
    }

    /// <summary>
    /// Reset Dcr, ResponseTime, LampMode, TempControl, Pmt, FilterWheel, AcqOn, AcqOff, Select first channel only
    /// </summary>
    private void ApplyDefaults(NonDefaultReason reason, NonDefaultReason fieldsToChange)
    {
      // Warnings are cleared first. Each step below then acts only on flags present in both reason
      // and fieldsToChange.
      ResetErrors();

      // && binds tighter than ||. DCR becomes 20 when DefaultDcr is flagged, or when DcrRecord is
      // flagged and the combo is empty, as on an Easy switch with no DCR.
      if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.DefaultDcr) ||
          IsFlagSet(reason, fieldsToChange, NonDefaultReason.DcrRecord) && m_ComboBoxDcr.Text == string.Empty)
      {
        // The default is formatted by the symbol's numeric type; without one, the combo text is
        // left as it is.
        var valueType = m_DcrSymbol.ValueType as ITypeNumeric;
        if (valueType != null)
          m_ComboBoxDcr.Text = valueType.ToString(DefaultDCR, FormatInfo.DefaultFormat);
      }

      // After the DCR is settled, peak width and response time are taken from its record.
      if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.DcrRecord) ||
          IsFlagSet(reason, fieldsToChange, NonDefaultReason.DefaultDcr))
      {
        m_DcrCalculator.SelectRecordByDcr(m_ComboBoxDcr.Text);
        m_TextBoxPeakwidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
        m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
      }

      if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.DefaultLampMode))
      {
        // Writes the enum name of Standard, then calls ReadValue on the lamp mode binding.
        m_ComboBoxLampMode.Text = DcrCalculatorVFLD.LampMode.Standard.ToString();
        m_LampModeController.SymbolValueBinding.ReadValue();
      }

      // A lamp mode below the minimum is raised to the calculator's highest lamp mode for the
      // current DCR record.
      if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.MinLampMode))
      {
        m_DcrCalculator.SelectRecordByDcr(m_ComboBoxDcr.Text);
        m_ComboBoxLampMode.Text = m_DcrCalculator.GetHighestLampMode(m_ComboBoxLampMode.Text);
        m_LampModeController.SymbolValueBinding.ReadValue();
      }

      if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.TempControl))
      {
        // Temperature control defaults belong to the general page.
        m_generalPage.ApplyDefaults();
      }

      if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.TimeTableSteps))
      {
        // Removes channel property steps from every stage except InstrumentSetup.
        DeleteAllSteps(StepType.TimeTableOnly);
      }

      IList<IChannelEditor> channelsEditors = m_channelGridControl.ChannelsEditors;
      for (int i = 0; i < channelsEditors.Count; i++)
      {
        // Channel 0 is activated if needed and every later channel is deactivated. Newly
        // activating channel 0 adds PMT, filter wheel and time flags, which act only if
        // fieldsToChange also holds them.
        if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.FirstChannelOnly))
        {
          if (i == 0 && !channelsEditors[i].Activated)
          {
            channelsEditors[i].Activated = true;
            reason |= NonDefaultReason.Pmt | NonDefaultReason.FilterWheel | NonDefaultReason.AcqOn | NonDefaultReason.AcqOff;
          }
          else if (i > 0)
          {
            channelsEditors[i].Activated = false;
          }
        }

        // For each active channel, PMT and filter wheel are reset only if their columns exist,
        // then the times are reset and the row is revalidated.
        if (channelsEditors[i].Activated)
        {
          ISymbolValue symbolValue;

          if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.Pmt) && GridPropertyExists("PMT"))
          {
            symbolValue = m_channelGridControl.GetSymbolValue("PMT", i);
            if (symbolValue != null)
            {
              var symbolValueValue = symbolValue as INumericSymbolValue;
              if (symbolValueValue != null)
                symbolValueValue.Value = DefaultPMT;
            }
          }

          if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.FilterWheel) && GridPropertyExists("FilterWheel"))
          {
            symbolValue = m_channelGridControl.GetSymbolValue("FilterWheel", i);
            if (symbolValue != null)
            {
              var symbolValueValue = symbolValue as INumericSymbolValue;
              if (symbolValueValue != null)
                symbolValueValue.Value = DefaultFilterWheel;
            }
          }

          if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.AcqOn))
            channelsEditors[i].AcquisitionOnEditor.SetDefault();

          if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.AcqOff))
            channelsEditors[i].AcquisitionOffEditor.SetDefault();

          ValidateChannelProperties(i);
        }
      }


    }


    /// <summary>
    /// Check wether AcqOn, AcqOff, FilterWheel, Pmt, TempControl, LampMode or Dcr differ to reset them to default
    /// </summary>
    internal NonDefaultReason CheckNonDefaultReason()
    {
      // Starts at None and ORs in one flag per finding; several may be set together.
      NonDefaultReason returnReason = NonDefaultReason.None;

      if (!m_generalPage.IsDefault())
        returnReason |= NonDefaultReason.TempControl;

      // Dcr
      double dcr = 0.0;
      // A failed parse leaves dcr at 0, so empty or unparsable text counts as non-default.
      double.TryParse(m_ComboBoxDcr.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dcr);
      if (dcr != DefaultDCR)
        returnReason |= NonDefaultReason.DefaultDcr;

      // Lamp mode
      DcrCalculatorVFLD.LampMode reqLampMode = DefaultLampMode;
      // The parse ignores case; unparsable text is flagged the same as a different mode.
      if (!Enum.TryParse(m_ComboBoxLampMode.Text, true, out reqLampMode))
      {
        returnReason |= NonDefaultReason.DefaultLampMode;
      }
      else if (reqLampMode != DefaultLampMode)
      {
        returnReason |= NonDefaultReason.DefaultLampMode;
      }

      //MinLampMode and DcrRecord
      if (!m_DcrCalculator.IsMatchingDcrListItem(m_ComboBoxDcr.Text, m_TextBoxResponseTime.Text, m_TextBoxPeakwidth.Text))
        returnReason |= NonDefaultReason.DcrRecord;

      // DcrRecord, set above, means the three values are not one calculator list item. MinLampMode
      // means the lamp mode is not valid for the DCR.
      if (!m_DcrCalculator.IsLampModeValid(m_ComboBoxDcr.Text, m_ComboBoxLampMode.Text))
        returnReason |= NonDefaultReason.MinLampMode;

      // Timetable
      var containsTimeTableSteps = (GetPageSteps(StepType.TimeTableOnly).Count > 0) ? true : false;
      // Any channel property step outside InstrumentSetup flags the timetable.
      if (containsTimeTableSteps)
        returnReason |= NonDefaultReason.TimeTableSteps;

      // Channel grid properties
      IList<IChannelEditor> channelsEditors = m_channelGridControl.ChannelsEditors;
      if (channelsEditors != null)
      {
        // Flags FirstChannelOnly when channel 0 is inactive or any later channel is active.
        // Channels 0 and 1 active sets it; only channel 0 does not.
        for (int i = 0; i < channelsEditors.Count; i++)
        {
          // only first channel
          if ((i == 0 && !channelsEditors[i].Activated) || (i > 0 && channelsEditors[i].Activated))
          {
            returnReason |= NonDefaultReason.FirstChannelOnly;
          }

          // Only active channels count. A null PMT or filter wheel value is treated as default;
          // only a value other than 0 is flagged.
          if (channelsEditors[i].Activated)
          {
            // acqisition times
            if (!channelsEditors[i].AcquisitionOnEditor.Default)
              returnReason |= NonDefaultReason.AcqOn;

            if (!channelsEditors[i].AcquisitionOffEditor.Default)
              returnReason |= NonDefaultReason.AcqOff;

            // PMT, filterwheel
            if (GridPropertyExists("PMT"))
            {
              var pmt = m_channelGridControl.GetSymbolValue("PMT", i);
              if (pmt != null)
              {
                var pmtValue = pmt as INumericSymbolValue;
                if (pmtValue != null)
                {
                  if (pmtValue.Value.HasValue && (pmtValue.Value.Value != DefaultPMT))
                    returnReason |= NonDefaultReason.Pmt;
                }
              }
            }

            if (GridPropertyExists("FilterWheel"))
            {
              var filterwheel = m_channelGridControl.GetSymbolValue("FilterWheel", i);
              if (filterwheel != null)
              {
                var filterWheelValue = filterwheel as INumericSymbolValue;
                if (filterWheelValue != null && filterWheelValue.Value.HasValue)
                {
                  if (filterWheelValue.Value.Value != DefaultFilterWheel)
                    returnReason |= NonDefaultReason.FilterWheel;
                }
              }
            }
          }
        }
      }

      return returnReason;
    }


    /// <summary>
    /// Returns a lazy Where, so each Count() or First() re-reads the current activation states.
    /// </summary>
    private IEnumerable<IChannelEditor> GetActiveChannels()
    {
      if (m_channelGridControl.ChannelsEditors == null || m_channelGridControl.ChannelsEditors.Count == 0)
      {
        return new List<IChannelEditor>();
      }

      return m_channelGridControl.ChannelsEditors.Where(elem => elem.Activated);
    }


    /// <summary>
    /// True only if the flag is set in both masks. Example: DefaultDcr with SelectSingleModePattern
    /// is false, because the pattern lacks it.
    /// </summary>
    private bool IsFlagSet(NonDefaultReason variable1, NonDefaultReason variable2, NonDefaultReason flag)
    {
      return ((variable1 & flag) == flag) && ((variable2 & flag) == flag);
    }

    /// <summary>
    /// Single channel or multichannel
    /// </summary>
    private void UpdateDataCollectionRateLayout()
    {
      SuspendLayout();

      // More than one active channel shows the multi-channel panel with its combo enabled, and
      // disables and hides the single-channel controls.
      if (GetActiveChannels().Count() > 1)
      {
        m_PanelMultiChannel.Visible = true;
        m_PanelDataCollectionDCR.Visible = false;
        if (coboMultiChanPerfrom != null && coboMultiChanPerfrom.EditorComponent != null)
        {
          coboMultiChanPerfrom.EditorComponent.SetEnabled(true, true);
        }

        m_LampModeController.EditorComponent.SetEnabled(false, true);
        m_DcrController.EditorComponent.SetEnabled(false, true);
        m_ResponseTimeController.EditorComponent.SetEnabled(false, true);
        m_PeakWidthController.EditorComponent.SetEnabled(false, true);

        m_PanelDataCollectionAdvanced.Visible = false;

      } // multichannel
      else if (GetActiveChannels().Count() == 1)
      {
        // Exactly one active channel shows the DCR panel and enables its controls; the advanced
        // panel and link box appear only in Advanced2D.
        m_PanelMultiChannel.Visible = false;
        m_PanelDataCollectionAdvanced.Visible = (m_DisplayMode == DisplayMode.Advanced2D) ? true : false;
        m_CheckBoxLinkAllParameters.Visible = (m_DisplayMode == DisplayMode.Advanced2D) ? true : false;
        m_PanelDataCollectionDCR.Visible = true;

        if (coboMultiChanPerfrom != null && coboMultiChanPerfrom.EditorComponent != null)
        {
          coboMultiChanPerfrom.EditorComponent.SetEnabled(false, true);
        }

        m_LampModeController.EditorComponent.SetEnabled(true, true);
        m_DcrController.EditorComponent.SetEnabled(true, true);
        m_ResponseTimeController.EditorComponent.SetEnabled(true, true);
        m_PeakWidthController.EditorComponent.SetEnabled(true, true);
      }
      else // no channel(3d)
      {
        // No active channel, as after the 3D branch, hides every data-collection panel and
        // disables all inputs.
        m_PanelMultiChannel.Visible = false;
        m_PanelDataCollectionAdvanced.Visible = false;
        m_CheckBoxLinkAllParameters.Visible = false;
        m_PanelDataCollectionDCR.Visible = false;

        if (coboMultiChanPerfrom != null && coboMultiChanPerfrom.EditorComponent != null)
        {
          coboMultiChanPerfrom.EditorComponent.SetEnabled(false, true);
        }

        m_LampModeController.EditorComponent.SetEnabled(false, true);
        m_DcrController.EditorComponent.SetEnabled(false, true);
        m_ResponseTimeController.EditorComponent.SetEnabled(false, true);
        m_PeakWidthController.EditorComponent.SetEnabled(false, true);
      }

      ResumeLayout();
    }

    /// <summary>
    /// Removes each step GetPageSteps finds; it does nothing without an edit method or an open
    /// device view session.
    /// </summary>
    private void DeleteAllSteps(StepType stepType)
    {
      if (m_EditMethod != null && m_EditMethod.IsDeviceViewSessionOpen)
      {
        var props = GetPageSteps(stepType);
        foreach (var prop in props)
        {
          prop.Remove();
        }
      }
    }

    /// <summary>
    /// True if any edit column has exactly this property name.
    /// </summary>
    private bool GridPropertyExists(string propertyName)
    {
      bool value = false;
      foreach (var prop in m_PropertiesToEdit)
      {
        if (prop.PropertyName == propertyName)
        {
          value = true;
        }
      }

      return value;
    }

    #region Validation

    /// <summary>
    /// Each reset is guarded, so this also works before Initialize has created the controllers.
    /// </summary>
    private void ResetErrors()
    {
      if (m_LampModeController != null && m_LampModeController.SymbolValue != null)
        m_LampModeController.SymbolValue.ConstraintError.ResetError();

      if (m_DcrController != null && m_DcrController.SymbolValue != null)
        m_DcrController.SymbolValue.ConstraintError.ResetError();

      if (m_ResponseTimeController != null && m_ResponseTimeController.SymbolValue != null)
        m_ResponseTimeController.SymbolValue.ConstraintError.ResetError();

      if (m_PeakWidthController != null && m_PeakWidthController.SymbolValue != null)
        m_PeakWidthController.SymbolValue.ConstraintError.ResetError();
    }

    /// <summary>
    /// Validates user selected combination of Dcr and Response Time 2 &lt;= Dcr * ResponseTime &lt;= 20
    /// </summary>
    private void ValidateDCR_ResponseTime()
    {
      // Runs only with exactly one active channel. DCR times response time must lie in 2..20: DCR
      // 10 with 0.5 gives 5, no warning; DCR 100 with 0.5 gives 50, the exceed warning.
      if (GetActiveChannels().Count() == 1)
      {
        double dcr = 0;
        double responseTime = 0;

        double.TryParse(m_ComboBoxDcr.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dcr);
        double.TryParse(m_TextBoxResponseTime.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out responseTime);

        // A response time of 0, including empty or unparsable text, skips every ratio check that
        // divides by it.
        if (responseTime != 0)
        {
          if ((dcr * responseTime) < 2)
          {
            if (m_ResponseTimeController != null && m_ResponseTimeController.SymbolValue != null)
              m_ResponseTimeController.SymbolValue.ConstraintError.SetError(Resources.Err_RT_DCR_mismatch_small, ConstraintErrorSeverity.Warning);
          }
          else if ((dcr * responseTime) > 20)
          {
            if (m_ResponseTimeController != null && m_ResponseTimeController.SymbolValue != null)
              m_ResponseTimeController.SymbolValue.ConstraintError.SetError(Resources.Err_RT_DCR_mismatch_exceed, ConstraintErrorSeverity.Warning);
          }
        }

        // Peak width in seconds divided by response time must stay within 2.4..12. Example: 0.2
        // min = 12 s with response time 2 gives 6, no warning; with 0.5 it gives 24, Err_RT_short.
        const double PEAK_WIDTH_LOWER_LIMIT_SEC = 2.4D; 		//Minimum response time/time constant = 12 so min (RespTime+PeakWidth)/RespTime = 13
        const double RESPONSE_TIME_LOWER_LIMIT_SEC = 12.0D;		//Minimum response time = 12 s  (equivalent to PeakWidth = 0.2 min)
        const double DCR_LOWER_LIMIT_HZ = 12.0D;				//Minimum DCR at high-power lamp mode = 12 Hz
        const double DCR_UPPER_LIMIT_HZ = 60.0D;				//Maximum allowed DCR = 60 Hz

        if (!string.IsNullOrEmpty(m_TextBoxPeakwidth.Text))
        {
          double peakWidth = 0;
          double.TryParse(m_TextBoxPeakwidth.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out peakWidth);// convert minutes to seconds

          // Peak width is entered in minutes; 0.1 becomes 6 seconds.
          peakWidth *= 60.0;

          if (responseTime != 0)
          {
            //Minimum response time/time constant = 12 so min (RespTime+PeakWidth)/RespTime = 13
            if ((peakWidth / responseTime) > RESPONSE_TIME_LOWER_LIMIT_SEC)// Minimum response time = 12 s  (equivalent to PeakWidth = 0.2 min)
            {
              if (m_PeakWidthController != null && m_PeakWidthController.SymbolValue != null)
              {
                m_PeakWidthController.SymbolValue.ConstraintError.SetError(Resources.Err_RT_short, ConstraintErrorSeverity.Warning);
              }
            }

            if ((peakWidth / responseTime) < PEAK_WIDTH_LOWER_LIMIT_SEC)
            {
              //Minimum response time/time constant = 12 so min (RespTime+PeakWidth)/RespTime = 13
              if (m_PeakWidthController != null && m_PeakWidthController.SymbolValue != null)
              {
                m_PeakWidthController.SymbolValue.ConstraintError.SetError(Resources.Err_RT_long, ConstraintErrorSeverity.Warning);
              }
            }
          }

          // DCR times peak width in seconds must lie in 12..60. Example: DCR 5 with 6 s gives 30,
          // no warning; DCR 20 with 6 s gives 120, Err_DCR_high.
          if ((dcr * peakWidth) < DCR_LOWER_LIMIT_HZ)
          {	//Minimum DCR at high-power lamp mode = 12 Hz
            if (m_DcrController != null && m_DcrController.SymbolValue != null)
            {
              m_DcrController.SymbolValue.ConstraintError.SetError(Resources.Err_DCR_low, ConstraintErrorSeverity.Warning);
            }
          }
          if ((dcr * peakWidth) > DCR_UPPER_LIMIT_HZ)
          {	//Maximum allowed DCR = 60 Hz
            if (m_DcrController != null && m_DcrController.SymbolValue != null)
            {
              m_DcrController.SymbolValue.ConstraintError.SetError(Resources.Err_DCR_high, ConstraintErrorSeverity.Warning);
            }
          }
        }
      }
    } // ValidateDCR_ResponseTime

    /// <summary>
    /// Validation EmWavelenght limitation for DX332 flow cell -- Emission wavelength of 430nm or higher required for use of FLD 340nm excitation filter
    /// </summary>
    private void ValidateChannelProperties(int channelIndex)
    {
      //wavelength Limitation
      if (!ConditionChecker.CheckEmWavelengthMinimum(m_channelGridControl.GetSymbolValue("EmWavelength", channelIndex) as INumericSymbolValue, m_FilterWheelAvailable))
        return;

      // wavelength limitation // emission wavelength greater than 10 nm to avoid overlaps 
      if (!ConditionChecker.CheckDifferenceExEmWavelength(m_channelGridControl.GetSymbolValue("ExWavelength", channelIndex) as INumericSymbolValue,
        m_channelGridControl.GetSymbolValue("EmWavelength", channelIndex) as INumericSymbolValue, false))
        return;

      //RI3000/RI3100 PMT
      if (m_Is2NdPmtAvailable && GridPropertyExists("PMT"))
      {
        // As with the two wavelength checks above, a failed PMT check returns before the filter
        // wheel check. It runs only with a second PMT and a "PMT" column.
        if (!ConditionChecker.CheckPmtLimitations(m_channelGridControl.GetSymbolValue("EmWavelength", channelIndex) as INumericSymbolValue,
          m_channelGridControl.GetSymbolValue("PMT", channelIndex) as INumericSymbolValue))
          return;
      }

      // Filterwheel wavelength limitation
      if (m_FilterWheelAvailable && GridPropertyExists("FilterWheel"))
      {
        // The last check; its result is not needed because nothing follows.
        ConditionChecker.CheckFilterWheelLimitations(m_channelGridControl.GetSymbolValue("FilterWheel", channelIndex) as INumericSymbolValue,
          m_channelGridControl.GetSymbolValue("EmWavelength", channelIndex) as INumericSymbolValue, false);
        return;
      }
    }

    /// <summary>
    ///Set warning when combination between Dcr and Lamp Mode is not clever
    /// </summary>
    private void ValidateLampMode()
    {
      // Warns only when both texts parse, and at most once. DCR 150 with Standard or 30 with
      // LongLife warns; DCR 30 with Standard does not.
      double dcr = 0;
      DcrCalculatorVFLD.LampMode reqLampMode;

      if (double.TryParse(m_ComboBoxDcr.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dcr) &&
          Enum.TryParse(m_ComboBoxLampMode.Text, true, out reqLampMode))
      {
        //For high power lamp mode
        if (dcr > MaxDcrByStandardLampMode && reqLampMode == DcrCalculatorVFLD.LampMode.Standard)
        {
          if (m_LampModeController != null && m_LampModeController.SymbolValue != null)
            m_LampModeController.SymbolValue.ConstraintError.SetError(Resources.WarningLampModeHighPower, ConstraintErrorSeverity.Warning);
        }
        else if (dcr > MaxDcrByLongLifeLampMode && reqLampMode == DcrCalculatorVFLD.LampMode.LongLife)
        {
          if (m_LampModeController != null && m_LampModeController.SymbolValue != null)
            m_LampModeController.SymbolValue.ConstraintError.SetError(Resources.WarningLampModeStandard, ConstraintErrorSeverity.Warning);
        }
      }
    } // ValidateLampMode

    #endregion

    /// <summary>
    /// First value of each row is the channel index
    /// </summary>
    public IList<ChannelGridLineRowValues> GetChannelGridRawValues()
    {
      // Null with no active channel or on any exception. Otherwise there is one row per editor,
      // inactive ones included, holding its Name and values in m_PropertiesToEdit order.
      if (GetActiveChannels().Count() == 0)
        return null;

      try
      {
        // iterate throught grid content
        IList<ChannelGridLineRowValues> listInversValues = new List<ChannelGridLineRowValues>();
        for (int i = 0; i < m_channelGridControl.ChannelsEditors.Count; i++)
        {
          var channelGridValues = new ChannelGridLineRowValues()
          {
            ChannelName = m_channelGridControl.ChannelsEditors[i].Name,
            SymbolValues = new List<INumericSymbolValue>(m_PropertiesToEdit.Count)
          };

          for (int j = 0; j < m_PropertiesToEdit.Count; j++)
          {
            channelGridValues.SymbolValues.Add(m_channelGridControl.GetSymbolValue(m_PropertiesToEdit[j].PropertyName, i) as INumericSymbolValue);
          }

          listInversValues.Add(channelGridValues);
        }

        return listInversValues;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Returns the grid's own list, not a copy.
    /// </summary>
    internal IList<IChannelEditor> GetChannelGridData()
    {
      var data = m_channelGridControl.ChannelsEditors;

      return data;
    }

    /// <summary>
    /// Collects steps whose symbol name equals one of ChannelProperties' public static field values
    /// and whose parent is the detector or one of its channels.
    /// </summary>
    private IList<ISymbolStep> GetPageSteps(StepType stepType)
    {
      // fill list
      var channelProps = new List<ISymbolStep>();

      if (m_EditMethod == null)
      {
        return channelProps;
      }

      // get property names
      var propertyNames = GetPropertyNames(typeof(ChannelProperties));
      if (propertyNames == null || propertyNames.Count == 0)
      {
        return channelProps;
      }

      foreach (IStage stage in m_EditMethod.Stages)
      {
        if (stepType == StepType.TimeTableOnly && stage.Name == "InstrumentSetup")
          continue; // Not needed for time table

        foreach (ITimeStep timestep in stage.TimeSteps)
        {
          foreach (ISymbolStep symbolStep in timestep.SymbolSteps)
          {
            // Yields the step once for each equal name in the list.
            var props = from item in propertyNames
                        where item == symbolStep.Symbol.Name && BelongsToDetector(symbolStep.Symbol.Parent)
                        select symbolStep;

            channelProps.AddRange(props);
          }
        }
      }

      return channelProps;
    }

    /// <summary>
    /// Same search as GetPageSteps with StepType.All, but returns null instead of an empty list
    /// when there is no method or no names.
    /// </summary>
    private IList<ISymbolStep> GetTimeTableSteps()
    {
      // check input parameters
      if (m_EditMethod == null)
      {
        return null;
      }

      // get property names
      var propertyNames = GetPropertyNames(typeof(ChannelProperties));
      if (propertyNames == null || propertyNames.Count == 0)
      {
        return null;
      }

      // fill list
      var channelProps = new List<ISymbolStep>();
      foreach (IStage stage in m_EditMethod.Stages)
      {
        foreach (ITimeStep timestep in stage.TimeSteps)
        {
          foreach (ISymbolStep symbolStep in timestep.SymbolSteps)
          {
            var props = from item in propertyNames
                        where item == symbolStep.Symbol.Name && BelongsToDetector(symbolStep.Symbol.Parent)
                        select symbolStep;

            channelProps.AddRange(props);
          }
        }
      }

      return channelProps;
    }

    private bool BelongsToDetector(ISymbol propertyParent)
    {
      // check detector description first
      if (propertyParent != null && m_ChannelDescriptions != null)
      {
        // A symbol belongs if it is the detector symbol itself or the symbol of any stored channel
        // description.
        if (propertyParent == m_Detector.Symbol || m_ChannelDescriptions.FirstOrDefault(elem => elem.Symbol == propertyParent) != null)
        {
          return true;
        }
      }

      return false;
    }

    private IList<string> GetPropertyNames(Type propertyContainerClassType)
    {
      if (propertyContainerClassType == null)
      {
        return null;
      }

      var names = new List<string>();
      // Reads the values of the public static fields through reflection, not the field names.
      foreach (FieldInfo fieldInfo in propertyContainerClassType.GetFields(BindingFlags.Public | BindingFlags.Static))
      {
        names.Add(fieldInfo.GetValue(null).ToString());
      }

      return names;
    }
    #endregion

    /// <summary>
    /// Selects the stages GetPageSteps scans: All scans every stage, TimeTableOnly skips the one
    /// named InstrumentSetup.
    /// </summary>
    internal enum StepType
    {
      All,
      TimeTableOnly
    }

    /// <summary>
    /// Each value is a distinct bit, so reasons combine with | and are tested through IsFlagSet.
    /// </summary>
    [Flags]
    internal enum NonDefaultReason
    {
      None = 0,
      DefaultDcr = 0x1,
      DcrRecord = 0x2,
      DefaultLampMode = 0x4,
      MinLampMode = 0x8,
      TempControl = 0x10,
      Pmt = 0x20,
      FilterWheel = 0x40,
      AcqOn = 0x80,
      AcqOff = 0x100,
      FirstChannelOnly = 0x200,
      TimeTableSteps = 0x400,
    }


    /// <summary>
    /// One row per channel editor, filled by GetChannelGridRawValues.
    /// </summary>
    public class ChannelGridLineRowValues
    {
      internal string ChannelName;
      internal IList<INumericSymbolValue> SymbolValues;
    }
  }
}
