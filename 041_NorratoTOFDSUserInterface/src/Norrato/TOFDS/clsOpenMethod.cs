/*
 * Lets the user pick one method name from a list and hands back that name and its Guid through
 * Method and MethodGuid. One constructor loads name/Guid pairs from a TOFDSSequencer according to
 * OpenMethodList. The other takes any array and wraps plain values with Guid.Empty. Both fill
 * m_arrMethodsList, which PopulateMethodsList copies into the list box as display strings only, so
 * the Guid is later recovered by matching the selected text. OK (enabled by a list click) or a
 * double-click resolves the selection and closes the form; Cancel closes it without touching the
 * results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.TracerUtils;

using Norrato.TOFDS;

namespace Norrato.TOFDS
{
  /// <summary>
  /// Open Method Dialog
  /// </summary>
  /// 

  //////////////////////////////////////////////////////////////////////////////
  public class clsOpenMethod : Form
  //////////////////////////////////////////////////////////////////////////////
  {
    #region Class Definitions

    /// <summary>
    /// Used to determine which method list to show in the open method dialogue box. TemplatesOnly is the
    /// only list that is filtered as of writing (returns just template methods). The other values call
    /// all methodids from the database and select the appropriate list.
    /// </summary>
    public enum OpenMethodList
    {
      TemplatesOnly,
      UserOnly,
      AllMethods,
      // The method list of the standby settings page: all methods, as any value after the first two.
      METH_LIST
    }
    /// <summary>
    /// Values double as localization keys and as the payload of the ListItemHolder entries in the
    /// sort combo; None is never added to the combo.
    /// </summary>
    public enum MsgIds
    {
      None,
      SortByName,
      SortByMostRecent
    }

    #endregion

    #region Class Data

    private const string NAME = "Name";
    private const string MOSTRECENT = "Most Recent";

    /// <summary>
    /// Result read by the caller after the form closes; stays null unless OK or a double-click
    /// matched a list entry.
    /// </summary>
    private string m_sMethod;
    public string Method
    {
      get { return m_sMethod; }
      set { m_sMethod = value; }
    }

    /// <summary>
    /// Stays Guid.Empty when nothing is chosen, and also when the chosen entry came from a non-pair
    /// item in the array constructor.
    /// </summary>
    private Guid m_guidMethod = Guid.Empty;
    public Guid MethodGuid
    {
      get { return m_guidMethod; }
      set { m_guidMethod = value; }
    }

    /// <summary>
    /// Starts as an empty array rather than null, so PopulateMethodsList shows an empty list if no
    /// constructor path loads data. Its order is the list box order, because items are added one by
    /// one in array order.
    /// </summary>
    private KeyValuePair<Guid, string>[] m_arrMethodsList = new KeyValuePair<Guid, string>[0];
    /// <summary>
    /// Set only by the sequencer constructor; the "most recent" sort calls it again to reload the
    /// list.
    /// </summary>
    private TOFDSSequencer m_objSeqEngine;

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ListBox lstMethods;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.ComboBox cmbSortMethodNames;
    private System.Windows.Forms.Label lblMethodSort;
    private System.Windows.Forms.Label lblMethodsLabel;
    private System.Windows.Forms.ToolTip toolTips;

    #endregion

    #region Constructors

    //--------------------------------------------------------------------------
    /// <summary>
    /// constructs the dialog box
    /// </summary>
    /// <param name="objSeqEngine"></param>
    /// <param name="objMethodListToOpen"></param>
    /// <param name="bShowSortOptions">an option to hide the sort options from the GUI</param>
    /// <param name="sMethodsLabel"></param>
    /// <param name="sTitle"></param>
    public clsOpenMethod(TOFDSSequencer objSeqEngine, OpenMethodList objMethodListToOpen, bool bShowSortOptions, string sMethodsLabel, string sTitle)
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    {
      try
      {
        // Both strings must be non-empty; otherwise the form's controls are never created and the
        // constructor does nothing else.
        if (!string.IsNullOrEmpty(sMethodsLabel) && !string.IsNullOrEmpty(sTitle))
        {
          InitializeComponent();

          Localization.Localize(this, toolTips);

          lblMethodsLabel.Text = sMethodsLabel;
          Text = sTitle;

          m_objSeqEngine = objSeqEngine;

          // With no sequencer the list stays empty and the sort controls keep their designer
          // default of hidden.
          if (m_objSeqEngine != null)
          {
            switch (objMethodListToOpen)
            {
              case OpenMethodList.TemplatesOnly:
                m_arrMethodsList = m_objSeqEngine.DefaultMethodIds();
                break;
              case OpenMethodList.UserOnly:
                m_arrMethodsList = m_objSeqEngine.UserMethods();
                break;
              case OpenMethodList.AllMethods:
                m_arrMethodsList = m_objSeqEngine.AllMethodIds();
                break;
              // Any value not matched above, such as METH_LIST, gets the same full list as
              // AllMethods.
              default:
                m_arrMethodsList = m_objSeqEngine.AllMethodIds();
                break;
            }

            PopulateMethodsList();

            if (bShowSortOptions)
            {
              lblMethodSort.Visible = true;
              cmbSortMethodNames.Visible = true;
            }
            else
            {
              lblMethodSort.Visible = false;
              cmbSortMethodNames.Visible = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and swallowed, so the caller always gets a form object back.
        Tracer.Exception(ex);
      }
      finally
      {
      }
    }

    //--------------------------------------------------------------------------
    ///<summary>
    /// Used to populate the form with non-methods database methods
    /// </summary>
    public clsOpenMethod(Array arrMethods, bool bShowSortOptions, string sMethodsLabel, string sTitle)
    ////////////////////////////////////////////////////////////////////////////////////////////////////////////
    {
      try
      {
        // Needs a non-null array and both strings non-empty. Unlike the sequencer constructor,
        // this path does not call Localization.Localize on the form.
        if ((arrMethods != null) && !string.IsNullOrEmpty(sMethodsLabel) && !string.IsNullOrEmpty(sTitle))
        {

          InitializeComponent();

          lblMethodsLabel.Text = sMethodsLabel;
          Text = sTitle;

          List<KeyValuePair<Guid, string>> lstItems = new List<KeyValuePair<Guid, string>>();
          foreach (object objItem in arrMethods)
          {
            // Pairs keep their Guid; anything else becomes a pair with Guid.Empty and its
            // Convert.ToString text, e.g. the int 7 becomes (Guid.Empty, "7").
            if (objItem is KeyValuePair<Guid, string>)
              lstItems.Add((KeyValuePair<Guid, string>)objItem);
            else
              lstItems.Add(new KeyValuePair<Guid, string>(Guid.Empty, Convert.ToString(objItem)));
          }
          m_arrMethodsList = lstItems.ToArray();
          PopulateMethodsList();

          if (bShowSortOptions)
          {
            lblMethodSort.Visible = true;
            cmbSortMethodNames.Visible = true;
          }
          else
          {
            lblMethodSort.Visible = false;
            cmbSortMethodNames.Visible = false;
          }
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
      }
    }

    //--------------------------------------------------------------------------
    ~clsOpenMethod()
    ////////////////
    {
      this.m_sMethod = null;
      this.m_guidMethod = Guid.Empty;
      this.m_arrMethodsList = null;

      m_objSeqEngine = null;

      // A new delegate wrapping the same method and target compares equal to the subscribed one,
      // so these removals detach the handlers added in InitializeComponent.
      if (btnOk != null) btnOk.Click -= new EventHandler(btnOk_Click);
      if (btnCancel != null) btnCancel.Click -= new EventHandler(btnCancel_Click);
      if (lstMethods != null) lstMethods.Click -= new EventHandler(this.OnLstMethodsClicked);
      if (cmbSortMethodNames != null) cmbSortMethodNames.SelectedIndexChanged -= new EventHandler(cmbSortMethodNames_SelectedIndexChanged);
    }

    #endregion

    #region PopulateMethodsList()

    //--------------------------------------------------------------------------
    private void PopulateMethodsList()
    //////////////////////////////////////////
    {
      try
      {
        // Clears first so that re-sorting replaces the entries instead of appending a second copy.
        lstMethods.Items.Clear();

        foreach (KeyValuePair<Guid, string> objMethodItem in m_arrMethodsList)
        {
          lstMethods.Items.Add(objMethodItem.Value);
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
      }
    }

    #endregion

    #region MethodListNameCompare()

    //--------------------------------------------------------------------------
    private static int MethodListNameCompare(KeyValuePair<Guid, string> x, KeyValuePair<Guid, string> y)
    ///////////////////////////////////////////////////////////////////////////////////////////////////
    {
      // Culture-sensitive ordinal-free comparison of display names; for "Beta" vs "Alpha" it
      // returns a positive value, so "Alpha" sorts first.
      return (string.Compare(x.Value, y.Value));
    }

    #endregion

    #region OpenSelectedMethod()

    //--------------------------------------------------------------------------
    private void OpenSelectedMethod(string sSelectedMethod)
    ////////////////////////////////////////////
    {
      try
      {
        // search our methids list to match the GUID
        foreach (KeyValuePair<Guid, string> kvp in m_arrMethodsList)
        {
          // Matching is by display text only; if two entries share a name, the first one in the
          // current array order supplies the Guid. No match leaves Method and MethodGuid as they
          // were.
          if (sSelectedMethod == kvp.Value)
          {
            m_sMethod = kvp.Value;
            m_guidMethod = kvp.Key;
            break;
          }
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
      }
    }


    #endregion

    #region btnOk_Click()

    //--------------------------------------------------------------------------
    private void btnOk_Click(object sender, EventArgs e)
    /////////////////////////////////////////////////////
    {
      try
      {
        // The OK button is disabled until the list is clicked, and a click may leave nothing
        // selected, so the selection is checked again here.
        if ((lstMethods != null) && (lstMethods.SelectedItem != null))
        {
          OpenSelectedMethod(lstMethods.SelectedItem.ToString());
          Close();
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
      }
    }

    #endregion

    #region btnCancel_Click()

    //--------------------------------------------------------------------------
    private void btnCancel_Click(object sender, EventArgs e)
    ////////////////////////////////////////////////////////
    {
      Close();
    }

    #endregion

    #region OnLstMethodsClicked()
    //--------------------------------------------------------------------------
    private void OnLstMethodsClicked(object sender, EventArgs e)
    ////////////////////////////////////////////////////////////
    {
      try
      {
        // Enables OK on any click in the list, including one that selects nothing; btnOk_Click
        // guards against that case.
        btnOk.Enabled = true;
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
      }
    }

    #endregion

    #region cmbSortMethodNames_SelectedIndexChanged()

    //--------------------------------------------------------------------------
    private void cmbSortMethodNames_SelectedIndexChanged(object sender, EventArgs e)
    ////////////////////////////////////////////////////////////////////////////////
    {
      ComboBox cmb = null;

      try
      {
        cmb = (ComboBox)sender;

        if (cmb.SelectedItem != null)
        {
          // Falls back to sorting by name when the selected item is not a ListItemHolder.
          MsgIds nSelected = MsgIds.SortByName;

          if (typeof(ListItemHolder).IsInstanceOfType(cmb.SelectedItem))
          {
            nSelected = (MsgIds)((ListItemHolder)cmb.SelectedItem).Value;
          }

          switch (nSelected)
          {
            case MsgIds.SortByName:
              // Sorts the array in place, so the new order persists for later lookups and
              // repopulation.
              Array.Sort(m_arrMethodsList, MethodListNameCompare);
              break;

            case MsgIds.SortByMostRecent:
              // Replaces the whole array with whatever the sequencer returns; a later switch back
              // to Name sorts this replaced list, not the one loaded by the constructor.
              m_arrMethodsList = m_objSeqEngine.MRUMethodIds();
              break;

            default:
              Array.Sort(m_arrMethodsList, MethodListNameCompare);
              break;
          }

          // The handler is attached in InitializeComponent after SelectedIndex is set to 0, so the
          // initial selection does not run this. The list first appears in source order until the
          // user changes the combo.
          PopulateMethodsList();
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        cmb = null;
      }
    }

    #endregion

    #region OnLstMethodsDoubleClicked()

    //--------------------------------------------------------------------------
    private void OnLstMethodsDoubleClicked(object sender, EventArgs e)
    ////////////////////////////////////////////////////////////////////
    {
      ListBox lbx = null;

      try
      {
        lbx = (ListBox)sender;

        if (lbx != null && lbx.SelectedItem != null)
        {
          // Same outcome as OK: resolve the text to its pair and close. It relies on the list's
          // own selection rather than the OK button being enabled.
          OpenSelectedMethod(lbx.SelectedItem.ToString());
          Close();
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        lbx = null;
      }
    }

    #endregion

    #region Dispose() (GEN)

    //--------------------------------------------------------------------------
    protected override void Dispose(bool disposing)
    ///////////////////////////////////////////////
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region InitializeComponent() (GEN)

    //--------------------------------------------------------------------------
    private void InitializeComponent()
    //////////////////////////////////
    {
      ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(clsOpenMethod));
      this.toolTips = new System.Windows.Forms.ToolTip();
      this.lstMethods = new System.Windows.Forms.ListBox();
      this.btnOk = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.cmbSortMethodNames = new System.Windows.Forms.ComboBox();
      this.lblMethodSort = new System.Windows.Forms.Label();
      this.lblMethodsLabel = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // lstMethods
      // 
      this.lstMethods.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
      this.lstMethods.FormattingEnabled = true;
      this.lstMethods.Location = new System.Drawing.Point(12, 25);
      this.lstMethods.Name = "lstMethods";
      this.lstMethods.Size = new System.Drawing.Size(457, 173);
      this.lstMethods.TabIndex = 0;
      this.lstMethods.Click += new EventHandler(this.OnLstMethodsClicked);
      this.lstMethods.DoubleClick += new System.EventHandler(this.OnLstMethodsDoubleClicked);
      // 
      // btnOk
      // 
      this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOk.Enabled = false;
      this.btnOk.Location = new System.Drawing.Point(313, 215);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(75, 23);
      this.btnOk.TabIndex = 1;
      this.btnOk.Text = "OK";
      this.btnOk.UseVisualStyleBackColor = true;
      this.btnOk.Click += new EventHandler(this.btnOk_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.Location = new System.Drawing.Point(394, 215);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
      // 
      // cmbSortMethodNames
      // 
      this.cmbSortMethodNames.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cmbSortMethodNames.FormattingEnabled = true;
      cmbSortMethodNames.Items.Clear();
      cmbSortMethodNames.Items.Add(new ListItemHolder(MsgIds.SortByName, Localization.LocalizeString(MsgIds.SortByName)));
      cmbSortMethodNames.Items.Add(new ListItemHolder(MsgIds.SortByMostRecent, Localization.LocalizeString(MsgIds.SortByMostRecent)));
      this.cmbSortMethodNames.Location = new System.Drawing.Point(186, 215);
      this.cmbSortMethodNames.Name = "cmbSortMethodNames";
      this.cmbSortMethodNames.Size = new System.Drawing.Size(121, 21);
      this.cmbSortMethodNames.TabIndex = 3;
      this.cmbSortMethodNames.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cmbSortMethodNames.Visible = false;
      this.cmbSortMethodNames.SelectedIndex = 0;
      this.cmbSortMethodNames.SelectedIndexChanged += new System.EventHandler(this.cmbSortMethodNames_SelectedIndexChanged);
      // 
      // lblMethodSort
      // 
      this.lblMethodSort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.lblMethodSort.AutoSize = false;
      this.lblMethodSort.Location = new System.Drawing.Point(8, 220);
      this.lblMethodSort.Name = "lblMethodSort";
      this.lblMethodSort.Size = new System.Drawing.Size(172, 13);
      this.lblMethodSort.TabIndex = 4;
      this.lblMethodSort.Text = "Sort Methods";
      this.lblMethodSort.Visible = false;
      this.lblMethodSort.TextAlign = ContentAlignment.MiddleRight;
      // 
      // lblMethodsLabel
      // 
      this.lblMethodsLabel.AutoSize = true;
      this.lblMethodsLabel.Location = new System.Drawing.Point(12, 4);
      this.lblMethodsLabel.Name = "lblMethodsLabel";
      this.lblMethodsLabel.Size = new System.Drawing.Size(48, 13);
      this.lblMethodsLabel.TabIndex = 5;
      this.lblMethodsLabel.Text = "Methods";
      this.AutoScaleMode = AutoScaleMode.None;
      // 
      // clsOpenMethod
      // 
      this.ClientSize = new System.Drawing.Size(481, 243);
      this.Controls.Add(this.lblMethodsLabel);
      this.Controls.Add(this.lblMethodSort);
      this.Controls.Add(this.cmbSortMethodNames);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.lstMethods);
      this.Font = new Font("MS Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.Name = "clsOpenMethod";
      this.Text = "Open Method";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

  }
}
