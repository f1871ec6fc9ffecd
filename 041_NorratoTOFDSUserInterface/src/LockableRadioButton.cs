using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
  /// <summary>
  /// Wrapper around a RadioButton in a UserControl allowing certain features
  /// such as lockability and more flexible value translation.
  /// </summary>
  public class LockableRadioButton : LockableUserControl
  {
    /// <summary>
    /// The value written to settings when this button is the checked one among its siblings. On
    /// load, a button is checked when this equals the stored text exactly.
    /// </summary>
    private string m_assocValue;

    /// <summary>
    /// Forwards the CheckedChanges event fired by the inner radio button to this container.
    /// </summary>
    public event EventHandler CheckedChanged;

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public LockableRadioButton()
      : base()
    {
      //RadioButton
      m_ctrl = new RadioButton();
      //adaption to parent size changes
      m_ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      //automated positioning and sizing follow-up
      m_ctrl.AutoSize = false;
      //put control to the far left, top corner, next to the parent
      m_ctrl.Location = new Point(0, 0);
      //name has to be defined (non-empty and unique within same container)
      m_ctrl.Name = string.Empty;
      //the child will occupy the entire area of the parent
      m_ctrl.Size = this.Size;
      //forward the CheckedChanged event fired by this radio button to the user control
      ((RadioButton)m_ctrl).CheckedChanged += new EventHandler(OnPassCheckedChanged);
      // Each inner radio button sits alone in its own container, so the built-in exclusivity never
      // reaches sibling buttons. OnPassCheckedChanged unchecks the other LockableRadioButtons in
      // the same parent instead.
      Controls.Add(m_ctrl);
      //transfer relevant control events received by the inner controls to the user control
      AttachEvents(m_ctrl);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Transfers the internally changed checked state into a bubbling-up event.
    /// </summary>
    /// <param name="sender">Always the control checked manually.</param>
    /// <param name="e">Not used.</param>
    private void OnPassCheckedChanged(object sender, EventArgs e)
    {
      //if the control is made selected
      if (this.Checked == true && Parent != null)
      {
        //search the list of controls in the parent
        foreach (Control c in Parent.Controls)
        {
          //if the control is a radio button of this type and is not myself
          if (typeof(LockableRadioButton).IsInstanceOfType(c) && c != this)
          {
            //uncheck all radio buttons other than myself
            ((LockableRadioButton)c).Checked = false;
          }
        }
      }
      //if externally subject to event management
      if (CheckedChanged != null)
      {
        //hand it in
        CheckedChanged(this, e);
      }
    }
    /// <summary>
    /// Exposes the inner radio button use visual style back colour flag.
    /// </summary>
    public bool UseVisualStyleBackColor
    {
      get
      {
        return ((RadioButton)m_ctrl).UseVisualStyleBackColor;
      }
      set
      {
        ((RadioButton)m_ctrl).UseVisualStyleBackColor = value;
      }
    }
    /// <summary>
    /// Exposes the inner radio button check state.
    /// </summary>
    public bool Checked
    {
      get
      {
        return ((RadioButton)m_ctrl).Checked;
      }
      // Setting true raises CheckedChanged, which clears every other LockableRadioButton in the
      // same parent.
      set
      {
        ((RadioButton)m_ctrl).Checked = value;
      }
    }
    /// <summary>
    /// Translated value from or to VDFile, on equal, or not equal to checked state.
    /// </summary>
    public string AssociatedValue
    {
      get
      {
        return m_assocValue;
      }
      set
      {
        m_assocValue = value;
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
        if (m_bLockable != value)
        {
          // Only a real change adjusts the width, so the 15 pixels are taken or given back once
          // per transition.
          m_bLockable = value;
          //if no longer lockable
          if (!m_bLockable)
          {
            //set locked state to true (not that relevant, but for consistence sake)
            m_bLocked = true;
            //hide the picture
            m_picLock.Visible = false;
            //give the 15 pixels of the lock back to the radio button
            m_ctrl.Width += 15;
          }
          else
          {
            // Only one button of a group shows the lock: the last one in reading order, meaning
            // greatest Top, then greatest Left on the same row. Every button still gives up 15
            // pixels, so widths stay equal.
            bool bToShow = true;
            //search the controls in the parent container
            if (this.Parent != null)
            {
              foreach (Control c in this.Parent.Controls)
              {
                if (typeof(LockableRadioButton).IsInstanceOfType(c) && c != this)
                {
                  //if the control is located after me
                  if (c.Top > this.Top || (c.Top == this.Top && c.Left > this.Left))
                  {
                    //show no lock
                    bToShow = false;
                    // One sibling placed after this one is enough to hide the lock here.
                    break;
                  }
                }
              }
            }
            //if this one is the bottommost rightmost radiobutton
            if (bToShow)
            {
              //show the lock
              m_picLock.Visible = true;
            }
            //cut the right 15 pixels to make room for the lock
            m_ctrl.Width -= 15;
          }
          //invalidate/redraw the control
          Refresh();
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
      //the associated value has to match the value from file
      string assocValue = objVData.GetConfigValue(this.Key, "0", 1);

      //list the sibling radio buttons
      if (Parent != null)
      {
        // One stored value under this button's Key drives the whole group. Every
        // LockableRadioButton in the parent, this one included, is set by comparing its own
        // AssociatedValue.
        foreach (Control c in Parent.Controls)
        {
          if (typeof(LockableRadioButton).IsInstanceOfType(c))
          {
            //transfer the control checked state
            ((LockableRadioButton)c).Checked =
              (((LockableRadioButton)c).AssociatedValue == assocValue);
          }
        }
      }
    }
    /// <summary>
    /// Transfers the object state into a VDFile object.
    /// </summary>
    /// <param name="objVData">Target of transfer operation.</param>
    public override bool TransferValueTo(VolatileData objVData)
    {
      //update lock settings if not temp UI
      this.UpdateLock(objVData);

      //transferred value has to be the one of the checked sibling radio button
      string assocValue = string.Empty;

      //list the sibling radio buttons
      if (Parent != null)
      {
        // The first checked sibling in Parent.Controls order supplies the value. If none is found,
        // an empty string is stored.
        foreach (Control c in Parent.Controls)
        {
          //if the sibling control is a radio button (myself included) and is checked
          if (typeof(LockableRadioButton).IsInstanceOfType(c) &&
            ((LockableRadioButton)c).Checked)
          {
            //the checked peer and only the checked peer can issue the associated value
            assocValue = ((LockableRadioButton)c).AssociatedValue;
            break;
          }
        }
      }

      //transfer the control checked state
      return string.IsNullOrEmpty(objVData.SetConfigValue(Key, assocValue, 1));
    }
    #endregion //Public methods
  }
}
