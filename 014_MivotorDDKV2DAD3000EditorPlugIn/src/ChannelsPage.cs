/*
 * Builds the detector's channel settings page: it binds detector and page symbols (data collection
 * rate, response time, slit width, and the 3D field's minimum and maximum wavelength and bunch
 * width) to controls through step controllers, and hosts a grid of channel editors. A peak width
 * typed by the user goes through the shared DcrCalculator, which yields recommended DCR and
 * response time values; these fill labels and, when the recommended-values box is checked, the two
 * combo boxes. Initialize must run after the detector-taking constructor. It hooks page enter and
 * validation, and page enter resyncs the checkbox, the fields and their enabled states.
 * m_SuspendApplyAcquisitionParameters stops that resync from writing the combo boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  public class ChannelsPage : UserControl, IInitPage
  {
    /// <summary>
    /// Smallest gap, in the symbols' own units, that ExceedsMinWavelengthRange requires between its
    /// two arguments.
    /// </summary>
    private const double MinWavelengthDiff = 20.0;

    private IPage m_Page;
    private readonly IDetector m_Detector = null;
    /// <summary>
    /// Optional; when null, Init3DFields hides every 3D field control and
    /// EnableDisable3DFieldParameters returns early.
    /// </summary>
    private readonly IChannelDescription m_3DFieldChannel = null;
    private IChannelEditor m_3DFieldEditor = null;
    private INumericProperty m_ResponseTimeSymbol = null;
    private INumericProperty m_DcrSymbol = null;
    private PropertyStepTextController m_ResponseTimeController = null;
    private PropertyStepTextController m_DcrController = null;
    private PropertyStepTextController m_3DFieldMinWavelengthController = null;
    private PropertyStepTextController m_3DFieldMaxWavelengthController = null;
    private PropertyStepTextController m_3DFieldBunchWidthController = null;
    /// <summary>
    /// Column descriptions handed unchanged to the channel grid's Init.
    /// </summary>
    private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit = null;
    private DcrCalculator m_DcrCalculator;
    /// <summary>
    /// Set only while page enter writes the checkbox and peak width itself, so
    /// ApplyAcquisitionParameters leaves the DCR and response time combos as they are.
    /// </summary>
    private bool m_SuspendApplyAcquisitionParameters;

    private IContainer components;
    private PropertyRangeLabel m_RangeLabelDCR;
    private PropertyRangeLabel m_RangeLabelResponseTime;
    private CheckBox m_CheckBoxEditAcquisitionTimes;
    private Label m_Label3DMinWaveLength;
    private Label m_Label3DBunchwidth;
    private TextBox m_TextBox3DMinWaveLength;
    private TextBox m_TextBox3DMaxWaveLength;
    private TextBox m_TextBox3DBunchwidth;
    private Label m_Range3DBunchwidth;
    private Label m_Range3DMinWaveLength;
    private Label m_Range3DMaxWaveLength;
    private ComboBox m_ComboBoxResponseTime;
    private Label m_LabelRiseTime;
    private Label m_LabelSlitWidth;
    private Label m_RangePeakWidth;
    private Label label1;
    private TextBox m_TextBoxPeakWidth;
    private ComboBox m_ComboBoxDcr;
    private ErrorProvider m_ErrorProvider;
    private CheckBox m_CheckBoxUseRecommendedValues;
    private ComboBox m_ComboBoxSlitWidth;
    private Label m_Label3DMaxWaveLength;
    private SeparatorLine separatorLine1;
    private TextBox textBox1;
    private Label m_LabelRecommendedResponseTime;
    private SeparatorLine m_Separator3D;
    private Label m_LabelRecommendedDCR;
    private SeparatorLine m_SeparatorAllChannels;
    private PictureBox pictureBox1;
    private ChannelGridControl m_ChannelsGrid;
    private Label label2;

    // Generic
    public ChannelsPage(IDetector detector, IChannelDescription the3DChannel, IList<ChannelGridColumnInfo> propertiesToEdit)
    {
      // the3DChannel is not checked because null is a valid value meaning the detector has no 3D
      // field.
      if (detector == null)
        throw new ArgumentNullException("detector");
      if (propertiesToEdit == null)
        throw new ArgumentNullException("propertiesToEdit");

      m_Detector = detector;
      m_3DFieldChannel = the3DChannel;
      m_PropertiesToEdit = propertiesToEdit;

      InitializeComponent();
    }

    //this is the default constructor from the plugin xml
    public ChannelsPage()
    {
      // Builds only the controls; m_Detector stays null, so Initialize throws for instances made
      // this way.
      InitializeComponent();
    }

    public void Initialize(IPage page, IEditMethod editMethod)
    {
      ((page as IPageHelpSupport).TopicId) = HelpTopicIds.DetectorChannelsPage;

      if (m_Detector == null)
        throw new InvalidOperationException("page has no detector specified. Please use the constructor that takes a detector object");
      m_Page = page;
      m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
      m_Page.Component.PageValidationEvent += Component_PageValidationEvent;

      //Enter an init command to cause validation of this page when new devices are added to a method in edit mode.
      //This works only because the init command is an actual command in the device. This is NOT case for new devices that
      //are printed in execute mode. In this case no commands are added and the validation can therefore not be triggered.
      if (editMethod.Mode == EditMode.EditStepsMode)
      {
        ICommand autoZeroCmd = page.Component.Symbol.Child("Autozero") as ICommand;
        editMethod.CreateStepLink(autoZeroCmd, page.Component, SeparationMethodStage.Init, StepLinkPosition.Before);
      }

      // Fetched before the Init calls because InitDcrAndResponseTime passes it to the
      // DcrCalculator.
      m_DcrSymbol = m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;

      // InitChannelsGrid sets m_3DFieldEditor, which EnableDisable3DFieldParameters reads on page
      // enter and on activation changes.
      Init3DFields();
      InitSlitWidth();
      InitChannelsGrid();
      InitDcrAndResponseTime();

      // Edit-steps mode starts with recommended values on; page enter may later override this in
      // shared gradient mode.
      if (m_Page.Component.EditMethod.Mode == EditMode.EditStepsMode)
        m_CheckBoxUseRecommendedValues.Checked = true;

      // Only in edit steps mode there can exist steps for non-existant devices
      if (editMethod.Mode == EditMode.EditStepsMode)
        m_Detector.SelectedChanged += m_Detector_SelectedChanged;

      UpdatePageVisible();
    }

    void m_Detector_SelectedChanged(object sender, EventArgs e)
    {
      UpdatePageVisible();
    }

    void UpdatePageVisible()
    {
      // The page is shown only while the detector is selected; in edit-steps mode this is
      // re-evaluated on every SelectedChanged.
      m_Page.Visible = m_Detector.Selected;
    }

    void Component_PageValidationEvent(object sender, PageValidationArgs e)
    {
      if (m_CheckBoxUseRecommendedValues.Checked)
      {
        Double pw;
        // TryParsePeakWidth returns the exception instead of throwing it; a non-null result fails
        // validation and points at the peak width box. An unparsable peak width blocks the page
        // only while recommended values are in use.
        Exception ex = DcrCalculator.TryParsePeakWidth(m_TextBoxPeakWidth.Text, out pw);
        if (ex != null)
          e.Fail(ex.Message, m_TextBoxPeakWidth);
      }
    }

    #region Init dcr and response rime Functions

    private void InitDcrAndResponseTime()
    {
      m_ResponseTimeSymbol = m_Page.Component.Symbol.Child("ResponseTime") as INumericProperty;
      // Must exist before the peak width text is set below, because that assignment fires
      // TextChanged, which calls UpdateProposedAcquisitionParameters and reads this calculator.
      m_DcrCalculator = new DcrCalculator(m_DcrSymbol, m_ResponseTimeSymbol);
      m_ResponseTimeController = new PropertyStepTextController(m_Page.Component, m_ComboBoxResponseTime, m_ResponseTimeSymbol);
      m_DcrController = new PropertyStepTextController(m_Page.Component, m_ComboBoxDcr, m_DcrSymbol);
      m_DcrCalculator.FillComboWithPreferredDcrValues(m_ComboBoxDcr);
      m_DcrCalculator.FillComboWithPreferredResponseTimeValues(m_ComboBoxResponseTime);
      m_TextBoxPeakWidth.Text = m_DcrCalculator.PeakWidthBindingValue;
      m_RangePeakWidth.Text = m_DcrCalculator.PeakWidthRangeBindingValue;
      // Shares the same calculator instance with the detector object.
      m_Detector.DcrCalculator = m_DcrCalculator;
    }

    #endregion Init dcr and response rime Functions

    #region Init Fields Functions

    private void InitSlitWidth()
    {
      // Read from the detector symbol rather than the page component; without it the slit width
      // row and its separator are hidden.
      var symbol = m_Detector.Symbol.Child("SlitWidth") as IProperty;
      if (symbol == null)
      {
        m_ComboBoxSlitWidth.Visible = false;
        m_LabelSlitWidth.Visible = false;
        m_SeparatorAllChannels.Visible = false;
        return;
      }
        

      // With the 3D rows hidden, the slit width combo, label and separator move up to the
      // positions of the first 3D row and the 3D separator.
      if (m_3DFieldChannel == null)
      {
        m_ComboBoxSlitWidth.Top = m_TextBox3DMinWaveLength.Top;
        m_LabelSlitWidth.Top = m_Label3DMinWaveLength.Top;
        m_SeparatorAllChannels.Top = m_Separator3D.Top;
      }
        
      // Created for its binding to the combo box; no reference is kept.
      new PropertyStepComboBoxController(m_Page.Component, m_ComboBoxSlitWidth, symbol);
    }

    private void Init3DFields()
    {
      if (m_3DFieldChannel != null)
      {
        // The indexer results are cast with as, so a missing child gives a null symbol to its
        // controllers.
        var minWlSymbol = m_3DFieldChannel.Symbol.Children["MinWavelength"] as IProperty;
        var maxWlSymbol = m_3DFieldChannel.Symbol.Children["MaxWavelength"] as IProperty;
        var bwSymbol = m_3DFieldChannel.Symbol.Children["BunchWidth"] as IProperty;

        m_3DFieldMinWavelengthController = new PropertyStepTextController(m_Page.Component, m_TextBox3DMinWaveLength, minWlSymbol);
        m_3DFieldMaxWavelengthController = new PropertyStepTextController(m_Page.Component, m_TextBox3DMaxWaveLength, maxWlSymbol);
        m_3DFieldBunchWidthController = new PropertyStepTextController(m_Page.Component, m_TextBox3DBunchwidth, bwSymbol);

        new PropertyRangeTextController(m_Page.Component, m_Range3DMinWaveLength, minWlSymbol);
        new PropertyRangeTextController(m_Page.Component, m_Range3DMaxWaveLength, maxWlSymbol);
        new PropertyRangeTextController(m_Page.Component, m_Range3DBunchwidth, bwSymbol);

        // The maximum wavelength controller is passed first and the minimum second, and each added
        // constraint is given that pair.
        var constraintController = new BinaryConstraintController(m_Page.Component, m_Page.Component.Symbol, m_3DFieldMaxWavelengthController, m_3DFieldMinWavelengthController);

        constraintController.Constraints.Add(new BinaryConstraint(BinaryConstraintController.GreaterThanConstraint, Resources.InvalidWavelengthLimits));
        // For example, with a maximum of 400 and a minimum of 380, ExceedsMinWavelengthRange gets
        // (400, 380) and returns true because 400 >= 380 + 20; with a maximum of 399 it returns
        // false.
        constraintController.Constraints.Add(new BinaryConstraint(ExceedsMinWavelengthRange, Resources.InvalidWavelengthRange));
      }
      else
      {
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

    public static bool ExceedsMinWavelengthRange(double first, double second)
    {
      return first >= second + MinWavelengthDiff;
    }

    private void InitChannelsGrid()
    {
      // The grid receives a copy of the detector's channel list.
      IList<IChannelDescription> channels = new List<IChannelDescription>(m_Detector.Channels);
      m_ChannelsGrid.AcquisitionTimesVisible = m_CheckBoxEditAcquisitionTimes.Checked;
      m_ChannelsGrid.Init(m_Page.Component, channels, m_PropertiesToEdit);

      // 3D
      m_3DFieldEditor = m_ChannelsGrid.ChannelsEditors.FirstOrDefault(editor => editor.ChannelDescription == m_3DFieldChannel);
      // Only subscribed when some grid editor describes the 3D channel.
      if (m_3DFieldEditor != null)
        m_3DFieldEditor.ActivatedChanged += the3dChannelEditor_ActivatedChanged;
    }

    #endregion Init Fields Functions

    #region Page Events Functions

    private void the3dChannelEditor_ActivatedChanged(object sender, EventArgs e)
    {
      EnableDisable3DFieldParameters(true);
    }

    void Component_PageEnterEvent(object sender, PageEnterArgs e)
    {
      // Removes error marks left from an earlier visit.
      m_ErrorProvider.Clear();

      if (m_Page.Component.EditMethod.Mode == EditMode.SharedGradientMode)
      {
        // Compare to the peak width calculated from DCR and Response Time
        string peakWidthString = m_DcrCalculator.GetPeakWidthFromDcrAndResponseTime(m_DcrController.ValueAsDouble,
                                                                                    m_ResponseTimeController.ValueAsDouble);

        // A null result means no peak width could be derived from the current DCR and response
        // time, so recommended values are switched off rather than imposed.
        if (peakWidthString == null)
        {
          m_CheckBoxUseRecommendedValues.Checked = false;
        }
        else
        {
          try
          {
            // Setting Checked and the peak width text fires CheckedChanged and TextChanged, which
            // would copy recommended values into the combos; the flag keeps the stored DCR and
            // response time unchanged, and finally resets it even if a handler throws.
            m_SuspendApplyAcquisitionParameters = true;
            m_CheckBoxUseRecommendedValues.Checked = true;
            m_TextBoxPeakWidth.Text = peakWidthString;
          }
          finally
          {
            m_SuspendApplyAcquisitionParameters = false;
          }
        }
      }
      else
      {
        // In this case neither DCR not Response Time need to be set explicitly, so fill in the recommended values
        UpdateProposedAcquisitionParameters();
      }

      EnableDisableAcquisitionParameterFields();
      EnableDisable3DFieldParameters(false);
    }

    private void CheckBoxUseRecommendedValues_CheckedChanged(object sender, EventArgs e)
    {
      // Without an open device view session the checkbox change touches no other field or error
      // state.
      if (!m_Page.Component.EditMethod.IsDeviceViewSessionOpen)
        return;

      EnableDisableAcquisitionParameterFields();
      if (m_CheckBoxUseRecommendedValues.Checked)
        UpdateProposedAcquisitionParameters();
      else
        m_ErrorProvider.Clear();
    }

    private void EnableDisableAcquisitionParameterFields()
    {
      // When recommended values are used, the DCR and response time combos are read-only because
      // their text comes from the calculator.
      bool use = m_CheckBoxUseRecommendedValues.Checked;
      m_ComboBoxDcr.Enabled = !use;
      m_ComboBoxResponseTime.Enabled = !use;

      if (m_Page.Component.EditMethod.Mode == EditMode.EditStepsMode)
      {
        // Enable/Disable Apply to all Devices in case of Optimize DCR/Response Time checkbox is checked or unchecked.
        m_ResponseTimeController.SymbolValue.AllowNullValue = use;
        // In edit-steps mode both steps accept an empty value exactly while recommended values are
        // used.
        m_DcrController.SymbolValue.AllowNullValue = use;
      }
    }

    private void EnableDisable3DFieldParameters(bool userChanged)
    {
      if(m_3DFieldChannel == null)
        return;

      // Enabled state follows the grid's activation of the 3D channel.
      bool enable = m_3DFieldEditor.Activated;

      m_TextBox3DBunchwidth.Enabled = enable;
      m_TextBox3DMinWaveLength.Enabled = enable;
      m_TextBox3DMaxWaveLength.Enabled = enable;
      m_Label3DBunchwidth.Enabled = enable;
      m_Label3DMinWaveLength.Enabled = enable;
      m_Label3DMaxWaveLength.Enabled = enable;
      m_Range3DBunchwidth.Enabled = enable;
      m_Range3DMinWaveLength.Enabled = enable;
      m_Range3DMaxWaveLength.Enabled = enable;

      //we need to access the controller component to manipulate their enabled state
      //this is because we also need to check for the 3D channel (wavelength) controller
      if (m_Page.Component.EditMethod.Mode == EditMode.EditStepsMode | userChanged)
      {
        // The controllers' own editor components change only in edit-steps mode or on a user-made
        // activation change; on page enter in other modes only the plain controls above are
        // switched.
        m_3DFieldMinWavelengthController.EditorComponent.Enabled = enable;
        m_3DFieldMaxWavelengthController.EditorComponent.Enabled = enable;
        m_3DFieldBunchWidthController.EditorComponent.Enabled = enable;
      }
    }
    #endregion Page Events Functions

    private void CheckBoxEditAcquisitionTimes_CheckedChanged(object sender, EventArgs e)
    {
      // Shows or hides the grid's acquisition time columns to match the checkbox.
      m_ChannelsGrid.AcquisitionTimesVisible = m_CheckBoxEditAcquisitionTimes.Checked;
    }

    private void TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
    {
      // Every edit of the peak width recomputes the recommendations, whether or not the checkbox
      // is checked.
      UpdateProposedAcquisitionParameters();
    }

    private void UpdateProposedAcquisitionParameters()
    {
      try
      {
        // This updates the recommended values for DCR and Response Time
        // Even if setting peak width to the DCR and Response Time controllers fails later.
        m_DcrCalculator.PeakWidthBindingValue = m_TextBoxPeakWidth.Text;
      }
      catch (FormatException ex)
      {
        // On a format error the message marks the peak width box, the recommendation labels are
        // blanked, and the combos are left unchanged.
        m_ErrorProvider.SetError(m_TextBoxPeakWidth, ex.Message);
        m_LabelRecommendedDCR.Text = String.Empty;
        m_LabelRecommendedResponseTime.Text = String.Empty;
        return;
      }

      m_ErrorProvider.Clear();

      // Labels show values with units, while ApplyAcquisitionParameters writes the combos with
      // FormatInfo.DefaultFormat.
      var numericFormaInfo = new NumericFormatInfo();
      numericFormaInfo.UseUnits = true;
      m_LabelRecommendedDCR.Text = String.Format(Resources.RecommendedValue, m_DcrCalculator.GetDcrBindingValue(numericFormaInfo));
      m_LabelRecommendedResponseTime.Text = String.Format(Resources.RecommendedValue, m_DcrCalculator.GetResponseTimeBindingValue(numericFormaInfo));

      // Recommendations reach the DCR and response time combos only while the checkbox is checked.
      if (m_CheckBoxUseRecommendedValues.Checked)
        ApplyAcquisitionParameters();
    }

    private void ApplyAcquisitionParameters()
    {
      // Suppressed only while page enter in shared gradient mode sets the peak width from the
      // existing settings.
      if (m_SuspendApplyAcquisitionParameters)
        return;

      // Writing the combo text lets the step text controllers created in InitDcrAndResponseTime
      // pick up the new values.
      m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);
      m_ComboBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
    }

    private void HelpPicture_Click(object sender, EventArgs e)
    {
      // Modal over this page.
      var signalParmeterHelpForm = new SignalParameterHelpForm();
      signalParmeterHelpForm.ShowDialog(this);
    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container, which owns the error provider.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout and wiring: peak width TextChanged, both checkbox CheckedChanged handlers
    /// and the help icon Click are connected here, so their handlers can fire as soon as Initialize
    /// sets these controls.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ChannelsPage));
      m_RangePeakWidth = new Label();
      label1 = new Label();
      m_TextBoxPeakWidth = new TextBox();
      m_Label3DMaxWaveLength = new Label();
      m_LabelRiseTime = new Label();
      m_CheckBoxEditAcquisitionTimes = new CheckBox();
      m_Label3DMinWaveLength = new Label();
      m_Label3DBunchwidth = new Label();
      m_TextBox3DMinWaveLength = new TextBox();
      m_TextBox3DMaxWaveLength = new TextBox();
      m_TextBox3DBunchwidth = new TextBox();
      m_Range3DBunchwidth = new Label();
      m_Range3DMinWaveLength = new Label();
      m_Range3DMaxWaveLength = new Label();
      m_RangeLabelResponseTime = new PropertyRangeLabel();
      m_RangeLabelDCR = new PropertyRangeLabel();
      m_ComboBoxResponseTime = new ComboBox();
      m_LabelSlitWidth = new Label();
      m_ComboBoxDcr = new ComboBox();
      m_ErrorProvider = new ErrorProvider(components);
      m_CheckBoxUseRecommendedValues = new CheckBox();
      m_ComboBoxSlitWidth = new ComboBox();
      separatorLine1 = new SeparatorLine();
      textBox1 = new TextBox();
      m_LabelRecommendedDCR = new Label();
      m_LabelRecommendedResponseTime = new Label();
      m_Separator3D = new SeparatorLine();
      m_SeparatorAllChannels = new SeparatorLine();
      pictureBox1 = new PictureBox();
      m_ChannelsGrid = new ChannelGridControl();
      label2 = new Label();
      Label labelDcr = new Label();
      Label labelStartSettings = new Label();
      ((ISupportInitialize)m_ErrorProvider).BeginInit();
      ((ISupportInitialize)pictureBox1).BeginInit();
      SuspendLayout();
      // 
      // m_LabelDCR
      // 
      resources.ApplyResources(labelDcr, "m_LabelDCR");
      labelDcr.Name = "m_LabelDCR";
      // 
      // m_LabelStartSettings
      // 
      resources.ApplyResources(labelStartSettings, "m_LabelStartSettings");
      labelStartSettings.Name = "m_LabelStartSettings";
      // 
      // m_RangePeakWidth
      // 
      resources.ApplyResources(m_RangePeakWidth, "m_RangePeakWidth");
      m_RangePeakWidth.Name = "m_RangePeakWidth";
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // m_TextBoxPeakWidth
      // 
      resources.ApplyResources(m_TextBoxPeakWidth, "m_TextBoxPeakWidth");
      m_TextBoxPeakWidth.Name = "m_TextBoxPeakWidth";
      m_TextBoxPeakWidth.TextChanged += TextBoxPeakwidth_TextChanged;
      // 
      // m_Label3DMaxWaveLength
      // 
      resources.ApplyResources(m_Label3DMaxWaveLength, "m_Label3DMaxWaveLength");
      m_Label3DMaxWaveLength.Name = "m_Label3DMaxWaveLength";
      // 
      // m_LabelRiseTime
      // 
      resources.ApplyResources(m_LabelRiseTime, "m_LabelRiseTime");
      m_LabelRiseTime.Name = "m_LabelRiseTime";
      // 
      // m_CheckBoxEditAcquisitionTimes
      // 
      resources.ApplyResources(m_CheckBoxEditAcquisitionTimes, "m_CheckBoxEditAcquisitionTimes");
      m_CheckBoxEditAcquisitionTimes.Name = "m_CheckBoxEditAcquisitionTimes";
      m_CheckBoxEditAcquisitionTimes.UseVisualStyleBackColor = true;
      m_CheckBoxEditAcquisitionTimes.CheckedChanged += CheckBoxEditAcquisitionTimes_CheckedChanged;
      // 
      // m_Label3DMinWaveLength
      // 
      resources.ApplyResources(m_Label3DMinWaveLength, "m_Label3DMinWaveLength");
      m_Label3DMinWaveLength.Name = "m_Label3DMinWaveLength";
      // 
      // m_Label3DBunchwidth
      // 
      resources.ApplyResources(m_Label3DBunchwidth, "m_Label3DBunchwidth");
      m_Label3DBunchwidth.Name = "m_Label3DBunchwidth";
      // 
      // m_TextBox3DMinWaveLength
      // 
      resources.ApplyResources(m_TextBox3DMinWaveLength, "m_TextBox3DMinWaveLength");
      m_TextBox3DMinWaveLength.Name = "m_TextBox3DMinWaveLength";
      // 
      // m_TextBox3DMaxWaveLength
      // 
      resources.ApplyResources(m_TextBox3DMaxWaveLength, "m_TextBox3DMaxWaveLength");
      m_TextBox3DMaxWaveLength.Name = "m_TextBox3DMaxWaveLength";
      // 
      // m_TextBox3DBunchwidth
      // 
      resources.ApplyResources(m_TextBox3DBunchwidth, "m_TextBox3DBunchwidth");
      m_TextBox3DBunchwidth.Name = "m_TextBox3DBunchwidth";
      // 
      // m_Range3DBunchwidth
      // 
      resources.ApplyResources(m_Range3DBunchwidth, "m_Range3DBunchwidth");
      m_Range3DBunchwidth.Name = "m_Range3DBunchwidth";
      // 
      // m_Range3DMinWaveLength
      // 
      resources.ApplyResources(m_Range3DMinWaveLength, "m_Range3DMinWaveLength");
      m_Range3DMinWaveLength.Name = "m_Range3DMinWaveLength";
      // 
      // m_Range3DMaxWaveLength
      // 
      resources.ApplyResources(m_Range3DMaxWaveLength, "m_Range3DMaxWaveLength");
      m_Range3DMaxWaveLength.Name = "m_Range3DMaxWaveLength";
      // 
      // m_RangeLabelResponseTime
      // 
      resources.ApplyResources(m_RangeLabelResponseTime, "m_RangeLabelResponseTime");
      m_RangeLabelResponseTime.Name = "m_RangeLabelResponseTime";
      m_RangeLabelResponseTime.SymbolPath = "ResponseTime";
      // 
      // m_RangeLabelDCR
      // 
      resources.ApplyResources(m_RangeLabelDCR, "m_RangeLabelDCR");
      m_RangeLabelDCR.Name = "m_RangeLabelDCR";
      m_RangeLabelDCR.SymbolPath = "Data_Collection_Rate";
      // 
      // m_ComboBoxResponseTime
      // 
      resources.ApplyResources(m_ComboBoxResponseTime, "m_ComboBoxResponseTime");
      m_ComboBoxResponseTime.FormattingEnabled = true;
      m_ComboBoxResponseTime.Name = "m_ComboBoxResponseTime";
      // 
      // m_LabelSlitWidth
      // 
      resources.ApplyResources(m_LabelSlitWidth, "m_LabelSlitWidth");
      m_LabelSlitWidth.Name = "m_LabelSlitWidth";
      // 
      // m_ComboBoxDcr
      // 
      resources.ApplyResources(m_ComboBoxDcr, "m_ComboBoxDcr");
      m_ComboBoxDcr.FormattingEnabled = true;
      m_ComboBoxDcr.Name = "m_ComboBoxDcr";
      // 
      // m_ErrorProvider
      // 
      m_ErrorProvider.ContainerControl = this;
      // 
      // m_CheckBoxUseRecommendedValues
      // 
      resources.ApplyResources(m_CheckBoxUseRecommendedValues, "m_CheckBoxUseRecommendedValues");
      m_CheckBoxUseRecommendedValues.Name = "m_CheckBoxUseRecommendedValues";
      m_CheckBoxUseRecommendedValues.UseVisualStyleBackColor = true;
      m_CheckBoxUseRecommendedValues.CheckedChanged += CheckBoxUseRecommendedValues_CheckedChanged;
      // 
      // m_ComboBoxSlitWidth
      // 
      resources.ApplyResources(m_ComboBoxSlitWidth, "m_ComboBoxSlitWidth");
      m_ComboBoxSlitWidth.FormattingEnabled = true;
      m_ComboBoxSlitWidth.Name = "m_ComboBoxSlitWidth";
      // 
      // separatorLine1
      // 
      resources.ApplyResources(separatorLine1, "separatorLine1");
      separatorLine1.BackColor = Color.Transparent;
      separatorLine1.ForeColor = SystemColors.Desktop;
      separatorLine1.LineColor = Color.LightGray;
      separatorLine1.Name = "separatorLine1";
      separatorLine1.TabStop = false;
      // 
      // textBox1
      // 
      resources.ApplyResources(textBox1, "textBox1");
      textBox1.BorderStyle = BorderStyle.None;
      textBox1.Name = "textBox1";
      textBox1.ReadOnly = true;
      textBox1.TabStop = false;
      // 
      // m_LabelRecommendedDCR
      // 
      resources.ApplyResources(m_LabelRecommendedDCR, "m_LabelRecommendedDCR");
      m_LabelRecommendedDCR.Name = "m_LabelRecommendedDCR";
      // 
      // m_LabelRecommendedResponseTime
      // 
      resources.ApplyResources(m_LabelRecommendedResponseTime, "m_LabelRecommendedResponseTime");
      m_LabelRecommendedResponseTime.Name = "m_LabelRecommendedResponseTime";
      // 
      // m_Separator3D
      // 
      resources.ApplyResources(m_Separator3D, "m_Separator3D");
      m_Separator3D.BackColor = Color.Transparent;
      m_Separator3D.ForeColor = SystemColors.Desktop;
      m_Separator3D.LineColor = Color.LightGray;
      m_Separator3D.Name = "m_Separator3D";
      m_Separator3D.TabStop = false;
      // 
      // m_SeparatorAllChannels
      // 
      resources.ApplyResources(m_SeparatorAllChannels, "m_SeparatorAllChannels");
      m_SeparatorAllChannels.BackColor = Color.Transparent;
      m_SeparatorAllChannels.ForeColor = SystemColors.Desktop;
      m_SeparatorAllChannels.LineColor = Color.LightGray;
      m_SeparatorAllChannels.Name = "m_SeparatorAllChannels";
      m_SeparatorAllChannels.TabStop = false;
      // 
      // pictureBox1
      // 
      resources.ApplyResources(pictureBox1, "pictureBox1");
      pictureBox1.BackColor = Color.Transparent;
      pictureBox1.Image = Resources.HelpIcon;
      pictureBox1.Name = "pictureBox1";
      pictureBox1.TabStop = false;
      pictureBox1.Click += HelpPicture_Click;
      // 
      // m_ChannelsGrid
      // 
      resources.ApplyResources(m_ChannelsGrid, "m_ChannelsGrid");
      m_ChannelsGrid.Name = "m_ChannelsGrid";
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // ChannelsPage
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(label2);
      Controls.Add(m_ChannelsGrid);
      Controls.Add(pictureBox1);
      Controls.Add(m_LabelRecommendedResponseTime);
      Controls.Add(m_LabelRecommendedDCR);
      Controls.Add(m_SeparatorAllChannels);
      Controls.Add(m_Separator3D);
      Controls.Add(separatorLine1);
      Controls.Add(textBox1);
      Controls.Add(label1);
      Controls.Add(m_RangePeakWidth);
      Controls.Add(m_ComboBoxSlitWidth);
      Controls.Add(m_TextBoxPeakWidth);
      Controls.Add(m_CheckBoxUseRecommendedValues);
      Controls.Add(m_ComboBoxDcr);
      Controls.Add(m_ComboBoxResponseTime);
      Controls.Add(m_Range3DMaxWaveLength);
      Controls.Add(m_Range3DMinWaveLength);
      Controls.Add(m_Range3DBunchwidth);
      Controls.Add(m_TextBox3DBunchwidth);
      Controls.Add(m_TextBox3DMaxWaveLength);
      Controls.Add(m_TextBox3DMinWaveLength);
      Controls.Add(m_LabelSlitWidth);
      Controls.Add(m_Label3DBunchwidth);
      Controls.Add(m_Label3DMaxWaveLength);
      Controls.Add(m_Label3DMinWaveLength);
      Controls.Add(labelStartSettings);
      Controls.Add(m_CheckBoxEditAcquisitionTimes);
      Controls.Add(m_LabelRiseTime);
      Controls.Add(labelDcr);
      Controls.Add(m_RangeLabelResponseTime);
      Controls.Add(m_RangeLabelDCR);
      Name = "ChannelsPage";
      ((ISupportInitialize)m_ErrorProvider).EndInit();
      ((ISupportInitialize)pictureBox1).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
