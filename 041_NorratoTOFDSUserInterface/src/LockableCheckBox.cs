using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
  /// <summary>
  /// Wrapper around a CheckBox in a UserControl allowing certain features such as
  /// lockability and initialization from VD File data.
  /// </summary>
  public class LockableCheckBox : LockableUserControl
  {
    // the width in pixels of a check box (with an arbitrary safety factor)
    private const int CBWIDTH = 14;
    // the horizontal offset in pixels of the picture box when locked
    private const int PBOFFSET = 29;
    /// <summary>
    /// Caption shown beside the box. Text reads and writes this label, not the inner check box, so
    /// caption alignment and width follow the label's layout.
    /// </summary>
    private Label m_label;

    #region Events
    /// <summary>
    /// Forwards the CheckedChanges event fired by the inner checkbox to this container.
    /// </summary>
    public event EventHandler CheckedChanged;
    #endregion

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public LockableCheckBox()
      : base()
    {
      DisableResize = true;
      //label with user-defined text
      m_label = new Label();
      //adaption to parent size changes
      m_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      //automated positioning and sizing follow-up
      m_label.AutoSize = false;
      //left margin to next to the check box
      m_label.Location = new Point(CBWIDTH + 1, 0);
      //name has to be defined (non-empty and unique within same container)
      m_label.Name = string.Empty;
      //set width and height according to user control
      m_label.Size = new Size(Width - (CBWIDTH + 1), Height);
      //center for both vertical and horizontal orientation
      m_label.TextAlign = ContentAlignment.MiddleLeft;
      // A click on the caption flips the check state, so the whole control responds like one check
      // box.
      m_label.Click += new EventHandler(OnLabelClick);
      //toggle the check state on double clicks in the label
      m_label.DoubleClick += new EventHandler(OnCtrlDoubleClick);
      //CheckBox
      m_ctrl = new CheckBox();
      //adaption to parent size changes related to vertical resizing only
      m_ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
      //automated positioning and sizing follow-up
      m_ctrl.AutoSize = false;
      //put control to the far left, next to the parent
      m_ctrl.Location = new Point(0, 0);
      //name has to be defined (non-empty and unique within same container)
      m_ctrl.Name = string.Empty;
      //width at least that of a simple check box
      m_ctrl.Size = new Size(CBWIDTH, Height);
      //forward the CheckedChanged event fired by this check box to the user control
      ((CheckBox)m_ctrl).CheckedChanged += new EventHandler(OnPassCheckedChanged);
      //toggle the check state on double clicks in the check box
      m_ctrl.DoubleClick += new EventHandler(OnCtrlDoubleClick);
      //add both sub-controls to the user control
      Controls.Add(m_label);
      Controls.Add(m_ctrl);
      //impose minimum size
      MinimumSize = new Size(m_ctrl.MinimumSize.Width,
        Math.Max(m_ctrl.MinimumSize.Height, 20));
      //show lock next/below the checkbox content
      m_picLock.Left = CBWIDTH;
      //align the image to the bottom
      m_picLock.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      //transfer relevant control events received by the inner controls to the user control
      AttachEvents(m_label);
      AttachEvents(m_ctrl);
    }
    #endregion

    /// <summary>
    /// Toggles the check state on a double click of the inner checkbox or label.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A System.EventArgs that contains the event data.</param>
    private void OnCtrlDoubleClick(object sender, System.EventArgs e)
    {
      // Setting Checked raises CheckedChanged on the inner box. Any exception on that path is
      // traced here instead of leaving the Windows Forms event dispatch.
      try
      {
        ((CheckBox)m_ctrl).Checked = !((CheckBox)m_ctrl).Checked;
      }
      catch (Exception exc) { Norrato.TOFDS.TracerUtils.Tracer.Exception(exc); }
    }

    #region Public methods
    /// <summary>
    /// Exposes the child controls supported.
    /// </summary>
    public override Control[] Children
    {
      get
      {
        // The check box comes first, then the label.
        return new Control[] { m_ctrl, m_label };
      }
    }
    /// <summary>
    /// Transfers the internally changed checked state into a bubbling-up event.
    /// </summary>
    /// <param name="sender">Always the control checked manually.</param>
    /// <param name="e">Not used.</param>
    private void OnPassCheckedChanged(object sender, EventArgs e)
    {
      try
      {
        // Raised only when subscribed. The sender is replaced by this container, so handlers see
        // the LockableCheckBox and never the inner CheckBox.
        if (CheckedChanged != null)
        {
          CheckedChanged(this, e);
        }
      }
      catch (Exception exc) { Norrato.TOFDS.TracerUtils.Tracer.Exception(exc); }
    }
    /// <summary>
    /// Toggles the check state when the label is clicked.
    /// </summary>
    /// <param name="sender">Always the label.</param>
    /// <param name="e">Not used.</param>
    private void OnLabelClick(object sender, EventArgs e)
    {
      try
      {
        ((CheckBox)m_ctrl).Checked = !((CheckBox)m_ctrl).Checked;
      }
      catch (Exception exc) { Norrato.TOFDS.TracerUtils.Tracer.Exception(exc); }
    }
    /// <summary>
    /// Exposes the control title.
    /// </summary>
    public override string Text
    {
      get
      {
        // The inner check box carries no text; the caption lives only in the label.
        return m_label.Text;
      }
      set
      {
        m_label.Text = value;
      }
    }
    /// <summary>
    /// Exposes the inner checkbox use visual style back colour flag.
    /// </summary>
    public bool UseVisualStyleBackColor
    {
      get
      {
        return ((CheckBox)m_ctrl).UseVisualStyleBackColor;
      }
      set
      {
        ((CheckBox)m_ctrl).UseVisualStyleBackColor = value;
      }
    }
    /// <summary>
    /// Exposes the inner checkbox check state.
    /// </summary>
    public bool Checked
    {
      get
      {
        return ((CheckBox)m_ctrl).Checked;
      }
      set
      {
        ((CheckBox)m_ctrl).Checked = value;
      }
    }
    /// <summary>
    /// Exposes the inner checkbox check alignment.
    /// </summary>
    public ContentAlignment CheckAlign
    {
      get
      {
        return ((CheckBox)m_ctrl).CheckAlign;
      }
      // Acts only when the alignment actually changes, so reassigning the same value does not
      // reset the layout. Only the three Right values count as right-aligned; every other value,
      // including the centred ones, uses the left layout.
      set
      {
        //if there is a change from left-aligned to right or viceversa
        if (((CheckBox)m_ctrl).CheckAlign != value)
        {
          ((CheckBox)m_ctrl).CheckAlign = value;
          //align the label text the same way
          m_label.TextAlign = value;
          //if the check box is right aligned
          if (value == ContentAlignment.BottomRight || value == ContentAlignment.MiddleRight || value == ContentAlignment.TopRight)
          {
            m_picLock.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // With Width 100: a lockable box starts at 70, the lock at 70 + 14 + 1 = 85 and the
            // label is 69 wide. A non-lockable box starts at 83 and the label is 82 wide.
            m_ctrl.Left = m_bLockable ? Width - 30 : Width - 17;
            m_ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            m_picLock.Left = m_ctrl.Right + 1;
            m_label.Left = 0;
            m_label.Width = m_ctrl.Left - 1;
          }
          //else, if it is left aligned
          else
          {
            // The left layout puts the lock directly after the box, so the label starts 16 pixels
            // further right when lockable.
            m_picLock.Left = CBWIDTH;
            m_picLock.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_ctrl.Left = 0;
            m_ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            // With Width 100: the label starts at 30 and is 70 wide when lockable, or starts at 15
            // and is 85 wide otherwise.
            m_label.Left = CBWIDTH + (m_bLockable ? 16 : 1);
            m_label.Width = Width - m_label.Left;
          }
        }
      }
    }
    /// <summary>
    /// Exposes the control lockable state.
    /// </summary>
    public override bool Lockable
    {
      get
      {
        return m_bLockable;
      }
      set
      {
        // Only a real change shifts the layout, so the 15-pixel moves are applied once per
        // transition and never pile up on repeated assignments.
        if (m_bLockable != value)
        {
          // The right-aligned lockable layout below puts the lock at Width - 15 and the box at
          // Width - 30. This matches the position CheckAlign uses for a lockable control.
          m_bLockable = value;
          //if no longer lockable
          if (!m_bLockable)
          {
            //set locked state to true (not that relevant, but for consistence sake)
            m_bLocked = true;
            //hide the picture
            m_picLock.Visible = false;
            //if the check box is right-aligned
            if (((CheckBox)m_ctrl).CheckAlign == ContentAlignment.BottomRight ||
              ((CheckBox)m_ctrl).CheckAlign == ContentAlignment.MiddleRight ||
              ((CheckBox)m_ctrl).CheckAlign == ContentAlignment.TopRight)
            {
              //move it right at 15 pixels
              m_ctrl.Left = Width - 15;
              //widen the label accordingly
              m_label.Width += 15;
            }
            //else if it is left-aligned
            else
            {
              //move the label leftwards 15 pixels (right next to the check box)
              m_label.Left -= 15;
              //widen it accordingly
              m_label.Width += 15;
            }
          }
          else
          {
            //show the lock
            m_picLock.Visible = true;
            //if the check box is right-aligned
            if (((CheckBox)m_ctrl).CheckAlign == ContentAlignment.BottomRight ||
              ((CheckBox)m_ctrl).CheckAlign == ContentAlignment.MiddleRight ||
              ((CheckBox)m_ctrl).CheckAlign == ContentAlignment.TopRight)
            {
              //move it right at 15 pixels from the right edge
              m_picLock.Left = Width - 15;
              //move the check box left at 15 pixels from the lock
              m_ctrl.Left = m_picLock.Left - 15;
              //narrow the label accordingly
              m_label.Width -= 15;
            }
            //else if it is left-aligned
            else
            {
              //narrow the label accordingly
              m_label.Width -= 15;
              //move it rightwards 15 pixels (right next to the check box)
              m_label.Left += 15;
            }
          }
          //invalidate/redraw the control
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Initializes the check state from a VDFile object.
    /// </summary>
    /// <param name="objVData">The source for initialization.</param>
    public override void TransferValueFrom(VolatileData objVData)
    {
      //apply lock settings if not temp UI
      this.ApplyLock(objVData);
      //transfer the control checked state
      ((CheckBox)m_ctrl).Checked =
        (objVData.GetConfigValue(this.Key, "0", 1) == "1");
    }
    /// <summary>
    /// Transfers the object state into a VDFile object.
    /// </summary>
    /// <param name="objVData">Target of transfer operation.</param>
    public override bool TransferValueTo(VolatileData objVData)
    {
      //update lock settings if not temp UI
      this.UpdateLock(objVData);
      //transfer the control checked state
      return string.IsNullOrEmpty(objVData.SetConfigValue(Key, ((CheckBox)m_ctrl).Checked ? "1" : "0", 1));
    }
    #endregion //Public methods
  }
}
