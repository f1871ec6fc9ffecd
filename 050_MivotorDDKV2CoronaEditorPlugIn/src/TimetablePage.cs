/*
 * Hosts a channel time grid on an editor page, with buttons to append, insert, delete and sort its
 * rows. Initialize stores the page, sets its help topic and fills the grid from the detector's
 * channels and the column list given to the constructor. It also hooks page entry so that shown
 * errors are cleared. Append and insert act only when a channel editor, passed in through
 * SetChannelEditors, exists and is activated; otherwise an error is set on the grid. Outside
 * create mode, CheckTableConsistency drops a deactivated channel's steps from the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.Corona.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  public partial class TimetablePage : UserControl, IInitPage
  {
     private IPage m_Page;
    private readonly IDetector m_Detector;
    private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;

    /// <summary>
    /// Stays null until SetChannelEditors is called, and append and insert treat null as no active
    /// channel.
    /// </summary>
    private IChannelEditor m_ChannelEditor;

   //#.. public ctor's
    #region ctor's

    /// <summary>
    /// Parameterless ctor for Designer
    /// </summary>
    public TimetablePage()
    {
      // Only the other constructor sets the detector and column list that InitChannelsGrid reads.
      InitializeComponent();
    }

    /// <summary>
    /// Special ctor to used to init page with column configuration.
    /// </summary>
    /// <param name="detector">Detector instance that is used to get channel informations</param>
    /// <param name="propertiesToEdit">List of coumn configuration parameters.</param>
    public TimetablePage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit)
    {
      #region check args
      if (detector == null)
      {
        throw new ArgumentNullException("detector");
      }

      if (propertiesToEdit == null)
      {
        throw new ArgumentNullException("propertiesToEdit");
      }
      #endregion

      this.m_Detector = detector;
      this.m_PropertiesToEdit = propertiesToEdit;

      InitializeComponent();
    }
    #endregion

    //#.. private functions
    #region Private functions

    private void InitChannelsGrid()
    {

      // The detector's channels are copied into a new list before being handed to the grid.
      IList<IChannelDescription> channels = new List<IChannelDescription>(this.m_Detector.Channels);

      //.. Fill TimeTable
      this.m_ChannelTimeGridControl.Init(this.m_Page.Component, channels, this.m_PropertiesToEdit);
    }
    #endregion

    //#.. Event-Handler
    #region Event-Handler
    private void buAppendLine_Click(object sender, EventArgs e)
    {
      if (this.m_ChannelEditor != null && this.m_ChannelEditor.Activated)
      {
        this.m_ChannelTimeGridControl.AddRow();
      }
      else
      {
        // The error stays on the grid until the next page entry clears it in PageEnterEvent.
        this.m_ErrorProvider.SetError(this.m_ChannelTimeGridControl, Resources.Err_NoActiveChannel);
      }
    }

    private void buInsertLine_Click(object sender, EventArgs e)
    {
      if ((this.m_ChannelEditor != null) && this.m_ChannelEditor.Activated)
      {
        // If no row can be inserted at the selection, the click does nothing and sets no error.
        if (this.m_ChannelTimeGridControl.CanInsertRowAtSelection)
        {
          this.m_ChannelTimeGridControl.InsertRowAtSelection();
        }
      }
      else
      {
        this.m_ErrorProvider.SetError(this.m_ChannelTimeGridControl, Resources.Err_NoActiveChannel);
      }
    }

    private void buDeleteLines_Click(object sender, EventArgs e)
    {
      // Unlike append and insert, delete and sort need no active channel.
      if (this.m_ChannelTimeGridControl.CanRemoveSelectedRows)
      {
        this.m_ChannelTimeGridControl.RemoveSelectedRows();
      }
    }

    private void buSort_Click(object sender, EventArgs e)
    {
      this.m_ChannelTimeGridControl.Sort();
    }

    private void PageEnterEvent(object sender, PageEnterArgs e)
    {
      this.m_ErrorProvider.Clear();
    }

    #endregion

    // #.. Implement: IInitPage
    #region IInitPage Member

    public void Initialize(IPage page, IEditMethod editMethod)
    {
      this.m_Page = page;

      ((IPageHelpSupport)page).TopicId = HelpTopicId.IM_Pg_TimeTable;
      
      // Must follow the assignment of m_Page, since InitChannelsGrid reads m_Page.Component.
      InitChannelsGrid();

      this.m_Page.Component.PageEnterEvent += PageEnterEvent;
    }

    #endregion

    internal void CheckTableConsistency(IChannelEditor editor)
    {
      // A null editor, a missing edit method, create mode or an editor that is still activated all
      // leave the grid unchanged.
      if ((editor != null) && 
          (editor.Component.EditMethod != null) &&
          (editor.Component.EditMethod.Mode != EditMode.Create))
      {
        if (!editor.Activated)
        {
          // Steps are matched to the channel by the editor's Name.
          this.m_ChannelTimeGridControl.RemoveScriptStepsForDeactivatedChannel(editor.Name);
        }
      }
    }

    internal void SetChannelEditors(IChannelEditor editor)
    {
      // Only one editor is kept, and a later call replaces the earlier one.
      this.m_ChannelEditor = editor;
    }
  }
}
