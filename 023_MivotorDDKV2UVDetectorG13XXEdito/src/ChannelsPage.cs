/*
 * Builds the detector's channel-settings page: a grid of channel editors, 3D-field wavelength and
 * bunch-width fields, and the optional slit-width and visible-lamp controls, each bound to a
 * method symbol through a property controller. The three-argument constructor only stores the
 * detector, the 3D channel and the property names; the binding happens later in Initialize, once
 * the host page is known. Initialize must build the grid before the 3D enable step, because the 3D
 * editor is looked up in the grid. The page's visibility and enabled state then follow the
 * detector's Selected flag for as long as the page exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.UVDetectorG13XX.EditorPlugIn
{
  public partial class ChannelsPage : UserControl, IInitPage
  {
    #region Private Fields

    /// <summary>
    /// Host page, set by Initialize; every Init step reads page.Component, so none may run before
    /// it is assigned.
    /// </summary>
    IPage page;
    IDetector detector;
    /// <summary>
    /// May be null, which hides the whole 3D-field block.
    /// </summary>
    IChannelDescription threeDFieldChannel;
    /// <summary>
    /// The grid editor for the 3D channel, or null when the grid has none; its Activated flag
    /// drives the 3D fields' enabled state.
    /// </summary>
    IChannelEditor threeDFieldEditor;
    IList<string> propertiesToEdit;

    #endregion // Private Fields

    #region Initialization

    /// <summary>
    /// Builds only the controls; detector and propertiesToEdit stay null, and Initialize reads
    /// detector, so Initialize depends on the three-argument constructor.
    /// </summary>
    public ChannelsPage()
    {
      InitializeComponent();
    }

    public ChannelsPage(IDetector detector, 
      IChannelDescription the3DChannel, 
      IList<string> propertiesToEdit)
    {
      if(detector == null)
      {
        throw new ArgumentNullException("detector");
      }
      if(propertiesToEdit == null)
      {
        throw new ArgumentNullException("propertiesToEdit");
      }
      this.detector = detector;
      // Not null-checked: a missing 3D channel is allowed and handled in Init3DFields.
      threeDFieldChannel = the3DChannel;
      this.propertiesToEdit = propertiesToEdit;
      InitializeComponent();
    }

    #endregion // Initialization

    #region IInitPage Members

    public void Initialize(IPage page, IEditMethod editMethod)
    {
      this.page = page;
      ((IPageHelpSupport)this.page).TopicId = (HelpTopicId)15400100;
      detector.SelectedChanged += new EventHandler<EventArgs>(detector_SelectedChanged);

      // Must come before EnableDisable3DFieldParameters, which reads the threeDFieldEditor that
      // this call looks up.
      InitChannelsGrid();
      Init3DFields();
      EnableDisable3DFieldParameters();
      InitSlitWidth();
      InitVisibleLamp();
      InitAutoZero();
      // Applies the current Selected state once, since the handler only fires on later changes.
      UpdatePageVisible();
    }

    private void detector_SelectedChanged(object sender, EventArgs e)
    {
      UpdatePageVisible();
    }
    
    private void UpdatePageVisible()
    {
      page.Visible = detector.Selected;
      page.Component.Enabled = detector.Selected;
    }

    #endregion // IInitPage Members

    #region Private Methods

    private void InitAutoZero()
    {
      // The Autozero step link is created only for a new method, so editing an existing one does
      // not add it a second time.
      if(page.Component.EditMethod.Mode == EditMode.Create)
      {
        ICommand autoZeroCommand = page.Component.Symbol.Child(PropertyName.Autozero) as ICommand;
        page.Component.EditMethod.CreateStepLink(autoZeroCommand, 
          page.Component, 
          SeparationMethodStage.BeginRun, 
          StepLinkPosition.Collapsed);
      }
    }

    private void InitChannelsGrid()
    {
      // The grid gets a copy of the detector's channel list, not the list itself.
      IList<IChannelDescription> channelDescriptions = 
        new List<IChannelDescription>(detector.Channels);
      // Syncs the grid with the checkbox's current state, because the CheckedChanged handler only
      // covers later toggles.
      m_ChannelsGrid.AcquisitionTimesVisible = 
        m_CheckBoxEditAcqTimes.Checked;
      m_ChannelsGrid.Init(page.Component, 
        channelDescriptions, 
        propertiesToEdit);
      // Search for channel editor of the 3D field channel
      threeDFieldEditor = 
        m_ChannelsGrid.ChannelsEditors.FirstOrDefault(editor => 
          editor.ChannelDescription == threeDFieldChannel);
      // Null when there is no 3D channel, and then the 3D fields stay disabled, because no
      // ActivatedChanged handler is attached.
      if(threeDFieldEditor != null)
      {
        threeDFieldEditor.ActivatedChanged += 
          new EventHandler<EventArgs>(the3dChannelEditor_ActivatedChanged);
      }
    }

    private void Init3DFields()
    {
      if(threeDFieldChannel != null)
      {
        IProperty minWavelengthSymbol = threeDFieldChannel.Symbol.Children[PropertyName.ThreeDFieldMinWavelength] as IProperty;
        IProperty maxWavelengthSymbol = threeDFieldChannel.Symbol.Children[PropertyName.ThreeDFieldMaxWavelength] as IProperty;
        IProperty bunchWidthSymbol = threeDFieldChannel.Symbol.Children[PropertyName.ThreeDFieldBunchWidth] as IProperty;

        // The min and max controllers are kept in locals only so MinMaxController can link the
        // pair; the other controllers' references are not kept here.
        var minWavelengthController = 
          new PropertyStepTextController(page.Component,
          this.m_TextBox3DMinWavelength, 
          minWavelengthSymbol);
        var maxWavelengthController = 
          new PropertyStepTextController(page.Component,
          this.m_TextBox3DMaxWavelength, 
          maxWavelengthSymbol);
        new PropertyStepTextController(page.Component,
          this.m_TextBox3DBunchwidth, 
          bunchWidthSymbol);

        new PropertyRangeTextController(page.Component, 
          m_Range3DMinWavelength, 
          minWavelengthSymbol);
        new PropertyRangeTextController(page.Component, 
          m_Range3DMaxWavelength, 
          maxWavelengthSymbol);
        new PropertyRangeTextController(page.Component, 
          m_Range3DBunchwidth, 
          bunchWidthSymbol);

        new MinMaxController(page.Component, 
          page.Component.Symbol, 
          minWavelengthController, 
          maxWavelengthController);
      }
      else
      {
        // With no 3D channel, every 3D control is hidden, not just disabled.
        m_TextBox3DMinWavelength.Visible = false;
        m_TextBox3DMaxWavelength.Visible = false;
        m_TextBox3DBunchwidth.Visible = false;
        m_Range3DMinWavelength.Visible = false;
        m_Range3DMaxWavelength.Visible = false;
        m_Range3DBunchwidth.Visible = false;
        m_Label3DMinWavelength.Visible = false;
        m_Label3DMaxWavelength.Visible = false;
        m_Label3DBunchwidth.Visible = false;
        m_Separator3DField.Visible = false;
      }
    }

    private void InitVisibleLamp()
    {
      // Optional device feature
      INumericProperty visibleLampRequired = 
        detector.Symbol.Child(PropertyName.VisibleLampRequired) as INumericProperty;
      // A missing or non-numeric VisibleLampRequired child hides both the checkbox and its label.
      if(visibleLampRequired == null)
      {
        m_CheckBoxVisibleLampRequired.Visible = false;
        m_LabelVisibleLamp.Visible = false;
        return;
      }

      new PropertyStepCheckBoxController(page.Component,
        m_CheckBoxVisibleLampRequired, visibleLampRequired);
    }

    private void InitSlitWidth()
    {
      // Optional device feature
      IProperty slitWidth = 
        detector.Symbol.Child(PropertyName.SlitWidth) as IProperty;
      // A detector without a SlitWidth property hides the combo box, its label and its range
      // label.
      if(slitWidth == null)
      {
        m_ComboBoxSlitWidth.Visible = false;
        m_LabelSlitWidth.Visible = false;
        m_RangeSlitWidth.Visible = false;
        return;
      }

      new PropertyStepComboBoxController(
        page.Component, m_ComboBoxSlitWidth, slitWidth);
      new PropertyRangeTextController(page.Component, 
        m_RangeSlitWidth, slitWidth);
    }

    private void m_CheckBoxEditAcqTimes_CheckedChanged(
      object sender, EventArgs e)
    {
      m_ChannelsGrid.AcquisitionTimesVisible = 
        m_CheckBoxEditAcqTimes.Checked;
    }

    private void the3dChannelEditor_ActivatedChanged(
      object sender, EventArgs e)
    {
      // Method will be executed when 3D field editor is available
      EnableDisable3DFieldParameters();
    }

    void EnableDisable3DFieldParameters()
    {
      // True only when a 3D editor was found and is activated; for example, no 3D channel gives
      // false and disables all nine controls.
      bool activated = 
        threeDFieldEditor != null && threeDFieldEditor.Activated;
      m_TextBox3DBunchwidth.Enabled = activated;
      m_TextBox3DMinWavelength.Enabled = activated;
      m_TextBox3DMaxWavelength.Enabled = activated;
      m_Label3DBunchwidth.Enabled = activated;
      m_Label3DMinWavelength.Enabled = activated;
      m_Label3DMaxWavelength.Enabled = activated;
      m_Range3DBunchwidth.Enabled = activated;
      m_Range3DMinWavelength.Enabled = activated;
      m_Range3DMaxWavelength.Enabled = activated;
    }

    #endregion // Private Methods
  }
}
