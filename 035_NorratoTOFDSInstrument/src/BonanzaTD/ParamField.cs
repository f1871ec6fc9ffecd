/*
 * Binds one named parameter to a WinForms input control and an optional caption label. It builds
 * the control from the configured type, lays both parts out, converts values between display and
 * stored form, validates them and supports drag-and-drop rearrangement. Geometry, value, lock and
 * tooltip members act on the controls only after CreateControl has built them. Left, Width, Top
 * and Height split a shared width between label and control and apply it at once, or cache it
 * while BatchUpdate is true and apply it when BatchUpdate is set false. Control events reach
 * callers through FieldValueChanged, while m_sStoreValue keeps the last committed or focused value
 * that Commit, Rollback and the validation-failure handler compare against.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;
using System.Globalization;
using System.Threading;
using Norrato.TOFDS.GlobalObject;
using System.Runtime.InteropServices;


namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Wraps one parameter. m_sControl is the input control and m_sControlLabel the caption label;
    /// either may be null, depending on the control type that CreateControl built.
    /// </summary>
    public class ParamField
    {
        /// <summary>
        /// Raised with the field and its new value as text: "True" or "False" for checkboxes and
        /// radio buttons, the control text for lists and text fields, and the button's name for
        /// buttons.
        /// </summary>
        public delegate void FieldValueChangedDelegate(ParamField field, String sNewValue);
        /// <summary>
        /// Supplied by the owner and called for the control, its children and the label whenever a
        /// tooltip is applied. It is invoked without a null check, so it must be set before
        /// CreateControl or the Tooltip setter runs.
        /// </summary>
        public delegate void TooltipTextDelegate(Control ctrl, String sTooltip);
        /// <summary>
        /// Controls how a lockable control behaves. Never makes it unlockable, Default also unlocks
        /// it through ApplyLock(false) when the lock handler is attached or the type changes, and
        /// Allow only marks it lockable.
        /// </summary>
        public enum UnlockTypeCode
        {
            Allow = 1,
            Default = 0,
            Never = 2,
        }
        #region Private Variables
        /// <summary>
        /// Vertical offset in pixels of the caption label below the control's top. It is also part
        /// of the fixed label height of LabelOffset + 12, which is 15 pixels.
        /// </summary>
        private static int LabelOffset = 3;
        /// <summary>
        /// Panel that draws its own text over whatever lies beneath it. It serves as the caption
        /// label and as the display of label-style text fields, so a caption can overlap a control
        /// embedded in it.
        /// </summary>
        private class TransparentLabel : Panel
        {
            ContentAlignment m_align;
            /// <summary>
            /// Holds the vertical position using HorizontalAlignment values: Right stands for
            /// bottom, Center for middle and Left for top. DoPaint reads it that way.
            /// </summary>
            HorizontalAlignment m_valign;
            HorizontalAlignment m_halign;
            String sText = string.Empty;
            public override String Text
            {
                get
                {
                    String _rv = sText;
                    return _rv;
                }
                set
                {
                    if (sText == "0")
                    {
                        sText = value;
                    }
                    else
                    {
                        sText = value;
                    }
                }
            }
            /// <summary>
            /// Splits a ContentAlignment into the horizontal part and the vertical part that
            /// DoPaint uses. The vertical part is coded as described for m_valign.
            /// </summary>
            public ContentAlignment TextAlign
            {
                get
                {
                    ContentAlignment _rv = m_align;
                    return _rv;
                }

                set
                {
                    m_align = value;
                    if (m_align == ContentAlignment.BottomLeft || m_align == ContentAlignment.MiddleLeft || m_align == ContentAlignment.TopLeft)
                    {
                        m_halign = HorizontalAlignment.Left;
                    }
                    else if (m_align == ContentAlignment.BottomRight || m_align == ContentAlignment.MiddleRight || m_align == ContentAlignment.TopRight)
                    {
                        m_halign = HorizontalAlignment.Right;
                    }
                    else
                    {
                        m_halign = HorizontalAlignment.Center;
                    }

                    if (m_align == ContentAlignment.BottomCenter || m_align == ContentAlignment.BottomCenter || m_align == ContentAlignment.BottomRight)
                    {
                        m_valign = HorizontalAlignment.Right;
                    }
                    else if (m_align == ContentAlignment.MiddleCenter || m_align == ContentAlignment.MiddleCenter || m_align == ContentAlignment.MiddleRight)
                    {
                        m_valign = HorizontalAlignment.Center;
                    }
                    else
                    {
                        m_valign = HorizontalAlignment.Left;
                    }

                }
            }

            /// <summary>
            /// Sets top-left alignment and hooks DoPaint to Paint. The flag stays true if anything
            /// in the try block throws, and the half-built panel is then disposed.
            /// </summary>
            public TransparentLabel()
            {
                Boolean bExceptionThrown = true;
                try
                {
                    m_align = ContentAlignment.TopLeft;
                    m_valign = HorizontalAlignment.Left;
                    m_halign = HorizontalAlignment.Left;
                    this.Paint += new PaintEventHandler(this.DoPaint);

                    bExceptionThrown = false;
                }
                finally
                {
                    if (bExceptionThrown)
                    {
                        Dispose(true);
                    }
                }
            }
            /// <summary>
            /// Left empty so WinForms does not paint the background before Paint. DoPaint calls the
            /// base background painting itself, just before it draws the text.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs pe)
            {
            }
            /// <summary>
            /// Measures the text and moves the draw point inside the client area. For example, a
            /// 100 px wide panel with 40 px of text gets X = 60 for right alignment and X = 30 for
            /// center; the height is handled the same way.
            /// </summary>
            public void DoPaint(Object sender, PaintEventArgs pe)
            {

                Brush brush = null;
                brush = null;
                try
                {
                    // The brush is created for each paint and disposed in finally, so a failing
                    // measure or draw does not leave it undisposed.
                    brush = new SolidBrush(this.ForeColor);

                    SizeF stringSize = pe.Graphics.MeasureString(this.Text, this.Font);
                    PointF point = new PointF(0, 0);
                    if (m_halign == HorizontalAlignment.Right)
                    {
                        point.X += ((float)this.ClientRectangle.Width - stringSize.Width);
                    }
                    else if (m_halign == HorizontalAlignment.Center)
                    {
                        point.X += ((float)this.ClientRectangle.Width - stringSize.Width) / 2;
                    }
                    if (m_valign == HorizontalAlignment.Right)
                    {
                        point.Y += ((float)this.ClientRectangle.Height - stringSize.Height);
                    }
                    else if (m_valign == HorizontalAlignment.Center)
                    {
                        point.Y += ((float)this.ClientRectangle.Height - stringSize.Height) / 2;
                    }

                    base.OnPaintBackground(pe);
                    pe.Graphics.DrawString(this.Text, this.Font, brush, point);


                }

                finally
                {
                    if (brush != null)
                    {
                        brush.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Last value requested through DragMode. The DragMode getter prefers the AllowDrop flag of
        /// the label or control over this field.
        /// </summary>
        private bool m_bDragMode = false;
        /// <summary>
        /// Pixels added to the control and label tops by the Top setter. Numeric up-down controls
        /// take the top without it.
        /// </summary>
        private int m_labelAdjust = 0;
        /// <summary>
        /// bParamMove is true from a left mouse-down until a drag starts or the button is released.
        /// paramMoveStart holds the mouse-down point in container coordinates.
        /// </summary>
        private bool bParamMove = false;
        private Point paramMoveStart;
        public int Row;

        public event FieldValueChangedDelegate FieldValueChanged;
        public event EventHandler DoubleClick;
        public event DragEventHandler DragOver;
        public event DragEventHandler DragDrop;
        public event MouseEventHandler ParamMouseUp;
        public TooltipTextDelegate SetTooltip;
        /// <summary>
        /// Source of variable values for formulas in tooltips, range bounds, validation and warning
        /// rules, and for the pressure unit lookup in FormatPressure.
        /// </summary>
        public IFormulaValueProvider m_formulaDataProvider = null;

        private String m_sName;
        private String m_sCaption;
        private String m_ControlCaption;
        private String m_sSetCaption;
        private ValueTypes m_sType;
        private String m_sTooltip;
        private ValidationTypes m_sValidationType;
        /// <summary>
        /// The first and last entries of m_sValueList act as bounds for Range validation, and all
        /// entries become items of a list control. m_sNameList holds the display names passed to
        /// SetValueList.
        /// </summary>
        private List<String> m_sValueList;
        private List<String> m_sNameList;
        /// <summary>
        /// For images, holds either a file path or base64 gzip image data. For numeric spin
        /// controls, SetSpinProperties clamps the default to the range and reformats it.
        /// </summary>
        private String m_sDefaultValue;
        private String m_sDefaultDependency;
        private AlignTypes m_sAlign;
        private String m_sAlignField;
        private bool m_bForceDefaults;
        private String m_sDependency;
        private String m_sIsEnabled;

        private ControlTypes m_sCtrlType;
        private Control m_sControl = null;
        private Control m_sParent = null;
        private Control m_sControlLabel = null;
        /// <summary>
        /// While true, the geometry setters only update the cached m_iLbl and m_iCtl fields, and
        /// the getters read those fields back. Setting BatchUpdate to false writes them to the
        /// controls.
        /// </summary>
        private bool m_bBatchUpdate = false;

        /// <summary>
        /// Indent level. Each level shifts positions by 15 pixels.
        /// </summary>
        private int m_iIndent;
        /// <summary>
        /// Percentage of the width handed to the Width setter that this field uses. -1 means the
        /// full width is used.
        /// </summary>
        private int m_iWeight;

        /// <summary>
        /// Cached label geometry. Layout setters write it, and it is applied to the label at once
        /// or when BatchUpdate ends.
        /// </summary>
        private int m_iLblLeft;
        private int m_iLblWidth;
        private int m_iLblTop;
        private int m_iLblHeight;

        /// <summary>
        /// Cached control geometry, kept under the same rule as the label fields.
        /// </summary>
        private int m_iCtlLeft;
        private int m_iCtlWidth;
        /// <summary>
        /// Stored and returned only through SetCtlWidth; no layout code here reads it.
        /// </summary>
        private int m_iSetCtlWidth = 0;
        private int m_iCtlTop;
        private int m_iCtlHeight;

        AnchorSettings m_AnchorSetting = AnchorSettings.None;

        /// <summary>
        /// Last value seen on focus, on a checkbox change or on Commit. OnLostFocus and Commit
        /// compare against it, Rollback restores it, and OnValidationFailed hands it back.
        /// </summary>
        private String m_sStoreValue;

        /// <summary>
        /// State for OnMouseClick's double-click detection: the control clicked last and the times
        /// of its recent clicks.
        /// </summary>
        private Object oLastClick = null;
        private List<DateTime> listLastClicks = null;
        private String m_sTag = null;

        private UnlockTypeCode m_unlockType;

        /// <summary>
        /// Formula rules. A rule fires when its formula computes to "1". Validation rules stop at
        /// the first firing message, while warnings collect every firing message.
        /// </summary>
        private List<ValidationSettings> m_colValidation;
        private List<ValidationSettings> m_colWarning;

        #endregion

        #region Public Properties and Methods

        public List<ValidationSettings> Validation
        {
            get
            {
                List<ValidationSettings> _rv = m_colValidation;
                return _rv;
            }
        }

        public List<ValidationSettings> Warnings
        {
            get
            {
                List<ValidationSettings> _rv = m_colWarning;
                return _rv;
            }
        }

        public int LabelAdjust
        {
            set
            {
                m_labelAdjust = value;
            }

            get
            {
                int _rv = m_labelAdjust;
                return _rv;
            }
        }

        /// <summary>
        /// Sets defaults: Numeric type with Range validation bounded by int.MinValue and
        /// int.MaxValue, so any value in integer range passes until a value list is set. Label and
        /// control are 40 px wide, the control 21 px high, there is no weight and unlocking is
        /// allowed. No control exists until CreateControl runs.
        /// </summary>
        public ParamField(TooltipTextDelegate pSetTooltip, IFormulaValueProvider formulaDataProvider)
        {
            String[] sTmp;    // For array initialisation.
            String[] sTmp2 = null;    // For array initialisation.
            sTmp = null;

            SetTooltip = pSetTooltip;
            m_formulaDataProvider = formulaDataProvider;
            m_sName = "Name missing";
            m_sCaption = "";
            m_ControlCaption = "";
            m_sSetCaption = "";

            m_sType = ValueTypes.Numeric;
            m_sTooltip = "";
            m_sValidationType = ValidationTypes.Range;
            sTmp2 = new String[2];
            sTmp2[0] = int.MinValue.ToString();
            sTmp2[1] = int.MaxValue.ToString();
            m_sValueList = new List<string>(sTmp2);
            sTmp = new String[2];
            sTmp[0] = int.MinValue.ToString();
            sTmp[1] = int.MaxValue.ToString();
            m_sNameList = new List<string>(sTmp);
            m_sDefaultValue = "";
            m_sDefaultDependency = "";
            m_sAlign = AlignTypes.Left;
            m_sAlignField = "";
            m_bForceDefaults = false;
            m_sDependency = "";
            m_sIsEnabled = "";

            m_sCtrlType = ControlTypes.None;
            m_sControl = null;
            m_sParent = null;
            m_sControlLabel = null;
            m_sStoreValue = "";
            m_bBatchUpdate = false;

            m_iLblLeft = 0;
            m_iLblTop = 0;
            m_iLblWidth = 40;
            m_iCtlLeft = 0;
            m_iCtlTop = 0;
            m_iCtlWidth = 40;
            m_iSetCtlWidth = 0;
            m_AnchorSetting = AnchorSettings.None;
            m_iCtlHeight = 21;

            m_colValidation = new List<ValidationSettings>();
            m_colWarning = new List<ValidationSettings>();

            m_bDragMode = false;
            m_iWeight = -1;
            m_iIndent = 0;
            m_unlockType = UnlockTypeCode.Allow;
        }

        /// <summary>
        /// Detaches the control and label from their parents and drops both references along with
        /// their MouseUp handlers. The controls are not disposed here, and a later CreateControl
        /// builds new ones.
        /// </summary>
        public void UnloadCtrls()
        {
            if (m_sControl != null)
            {
                if (m_sControl.Parent != null)
                {
                    m_sControl.Parent.Controls.Remove(m_sControl);
                }
                m_sControl.MouseUp -= new MouseEventHandler(OnParamMouseUp);
                m_sControl = null;
            }

            if (m_sControlLabel != null)
            {
                if (m_sControlLabel.Parent != null)
                {
                    m_sControlLabel.Parent.Controls.Remove(m_sControlLabel);
                }
                m_sControlLabel.MouseUp -= new MouseEventHandler(OnParamMouseUp);
                m_sControlLabel = null;
            }
        }

        /// <summary>
        /// Stores the new state in m_sStoreValue before raising the event, so a later Commit of the
        /// same state reports no change.
        /// </summary>
        public void OnCheckBoxChanged(Object sender, EventArgs args)
        {
            m_sStoreValue = ((LockableCheckBox)sender).Checked ? "True" : "False";
            if (FieldValueChanged != null)
            {
                FieldValueChanged(this, ((LockableCheckBox)sender).Checked ? "True" : "False");
            }
        }

        /// <summary>
        /// Passes the button's Name as the value. CreateControl sets that name to the field name.
        /// </summary>
        public void OnButtonMouseClick(object _sender, EventArgs _args)
        {
            if (FieldValueChanged != null)
            {
                FieldValueChanged(this, ((Button)_sender).Name);
            }
        }

        /// <summary>
        /// Passes the combo box's Text, which is the display text of the selected item, not its
        /// stored value.
        /// </summary>
        public void OnListIndexChanged(Object sender, EventArgs args)
        {
            if (FieldValueChanged != null)
            {
                FieldValueChanged(this, (((LockableUserControl)sender).Text));
            }
        }

        /// <summary>
        /// Both the newly checked button and the one that was cleared raise this, with "True" or
        /// "False".
        /// </summary>
        public void OnRadioButtonChanged(Object sender, EventArgs args)
        {
            if (FieldValueChanged != null)
            {
                FieldValueChanged(this, ((LockableRadioButton)sender).Checked ? "True" : "False");
            }
        }

        /// <summary>
        /// Remembers the text on entry so OnLostFocus can tell whether it changed. Senders that are
        /// not lockable controls store an empty string.
        /// </summary>
        public void OnGotFocus(Object sender, EventArgs args)
        {
            if (sender is LockableUserControl)
            {
                m_sStoreValue = ((LockableUserControl)sender).Text;
            }
            else
            {
                m_sStoreValue = "";
            }
        }

        /// <summary>
        /// Raises FieldValueChanged only when the text on leaving differs from the text on entry,
        /// so tabbing through a field without editing raises nothing.
        /// </summary>
        public void OnLostFocus(Object sender, EventArgs args)
        {
            String _val = null;
            if (sender is LockableUserControl)
            {
                _val = ((LockableUserControl)sender).Text;
            }
            else
            {
                _val = "";
            }

            if (_val != m_sStoreValue)
            {
                if (FieldValueChanged != null)
                {
                    FieldValueChanged(this, _val);
                }
            }
        }

        /// <summary>
        /// Runs when a spin control reports a failed value. With a non-empty stored value, it shows
        /// the message from Validate() in a localized box and hands the stored value back through
        /// the event arguments. With nothing stored, it does nothing.
        /// </summary>
        public void OnValidationFailed(Object sender, EventArgs args)
        {
            Object[] _Args;
            String _Msg;
            Object[] _ObjArr;
            ValidationFailedEventArgs _vfArgs = null;
            _Msg = null;
            _ObjArr = null;

            // The cast expects the sender to raise ValidationFailedEventArgs; any other argument
            // type throws here.
            _vfArgs = (ValidationFailedEventArgs)args;

            if (!String.IsNullOrEmpty(m_sStoreValue))
            {
                _Msg = Validate();
                _Args = new Object[1];
                _Args[0] = _Msg;
                _ObjArr = _Args;

                GlobalObject.Localization.LocalizeMsgBox(null, MsgIds.ValidationCaption, MsgIds.ValidationText, MessageBoxButtons.OK, MessageBoxIcon.Information, _Msg);
                _vfArgs.Value = m_sStoreValue;
            }
        }

        /// <summary>
        /// Builds the input control, and a label where the type has one, for ctrlType and places
        /// them in container. If the existing control already fits, as IsOfType also decides,
        /// nothing is rebuilt. A rebuild keeps the previous position, width and drag mode.
        /// </summary>
        public void CreateControl(Control container, ControlTypes ctrlType)
        {
            int iLeft = 0;
            int iTop = 0;
            int iWidth = 0;
            Boolean bDragMode = false;
            Control _parent = null;


            ParamField.TransparentLabel lblCtrl;
            Control sCtrl;
            LockableNumericUpDown spinCtrl;
            LockableComboBox listCtrl;
            ParamField.TransparentLabel txtCtrl;
            LockableTextBox txtCtrl2;
            Bitmap bmpCtrl;
            LockableRadioButton radioButton;
            PictureBox pictureBox;
            GZipStream decompStream;
            MemoryStream inputStream;
            LockableCheckBox checkBox;
            sCtrl = null;
            lblCtrl = null;
            checkBox = null;
            Button buttonCtrl = null;
            bmpCtrl = null;
            inputStream = null;
            decompStream = null;
            pictureBox = null;
            listCtrl = null;
            radioButton = null;
            spinCtrl = null;
            txtCtrl2 = null;
            txtCtrl = null;
            Control[] _children = null;
            Control _child = null;

            // The same type keeps the current control, except text fields: they are rebuilt when
            // the kind of existing control no longer fits the validation and value type, for
            // example a text box after the type became Numeric.
            if (m_sControl != null)
            {
                if (ctrlType == m_sCtrlType)
                {
                    if (ctrlType == ControlTypes.Textbox)
                    {
                        if (m_sValidationType == ValidationTypes.Label && typeof(TransparentLabel).IsInstanceOfType(m_sControl))
                        {
                            ctrlType = ControlTypes.None;
                        }
                        else
                        {
                            if (m_sType == ValueTypes.Numeric && typeof(LockableNumericUpDown).IsInstanceOfType(m_sControl))

                            {
                                ctrlType = ControlTypes.None;
                            }
                            else if (m_sType != ValueTypes.Numeric && typeof(LockableTextBox).IsInstanceOfType(m_sControl))
                            {
                                ctrlType = ControlTypes.None;
                            }
                        }
                    }
                    else
                    {
                        ctrlType = ControlTypes.None;
                    }
                }
                // When an existing control is rebuilt, the parent, drag mode and geometry are
                // saved first, because the new control starts with default bounds and no drag
                // handlers.
                if (ctrlType != ControlTypes.None)
                {
                    // For Frame values the control is itself the container of other controls, so
                    // it becomes _parent and is removed. The new control later takes the old
                    // geometry, and the value type resets to None.
                    if (m_sType == ValueTypes.Frame)
                    {
                        _parent = m_sControl;
                    }
                    else
                    {
                        _parent = m_sControl.Parent;
                    }

                    bDragMode = DragMode;
                    // Switching drag mode off detaches the drag and click handlers from the old
                    // controls before they are replaced. It is switched back on for the new
                    // controls further down.
                    DragMode = false;

                    iLeft = Left;
                    iTop = Top;
                    iWidth = Width;

                    if (m_sType == ValueTypes.Frame)
                    {
                        _parent.Controls.Remove(m_sControl);
                        _parent.MouseUp -= new System.Windows.Forms.MouseEventHandler(OnParamMouseUp);
                        m_sControl = null;
                    }

                }
            }

            if (ctrlType != ControlTypes.None)
            {
                sCtrl = null;
                lblCtrl = null;
                // m_sCtrlType is set before the switch, so it names the requested type even when
                // no control gets built, as with an image that cannot be decoded.
                m_sCtrlType = ctrlType;
                switch (ctrlType)
                {
                    case (ControlTypes.Checkbox):
                        checkBox = new LockableCheckBox();
                        checkBox.AutoSize = false;
                        checkBox.Height = 20;
                        checkBox.CheckedChanged += new EventHandler(OnCheckBoxChanged);
                        sCtrl = checkBox;
                        break;
                    // Each value list entry, trimmed, becomes an item's value and name. The label
                    // is built here because list fields have a caption.
                    case (ControlTypes.Listbox):
                        listCtrl = new LockableComboBox();
                        listCtrl.SelectedIndexChanged += new EventHandler(OnListIndexChanged);
                        listCtrl.DropDownStyle = ComboBoxStyle.DropDownList;
                        foreach (String s in m_sValueList)
                        {
                            listCtrl.Items.Add(new ListItemHolder(s.Trim(), s.Trim()));
                        }
                        // Caps the combo box height at 22 px and keeps its maximum width.
                        listCtrl.MaximumSize = new System.Drawing.Size(listCtrl.MaximumSize.Width, 22);
                        sCtrl = listCtrl;
                        lblCtrl = new TransparentLabel();
                        lblCtrl.AutoSize = false;
                        lblCtrl.BackColor = System.Drawing.Color.Transparent;
                        lblCtrl.Height = 20;
                        lblCtrl.TextAlign = ContentAlignment.MiddleLeft;
                        break;
                    case (ControlTypes.Radio):
                        radioButton = new LockableRadioButton();
                        radioButton.AutoSize = false;
                        radioButton.Height = 20;
                        radioButton.CheckedChanged += new EventHandler(OnRadioButtonChanged);
                        sCtrl = radioButton;
                        break;
                    // Text fields become a spin control for Numeric values, a text box for other
                    // values, or a TransparentLabel when validation is Label. Every text field
                    // also gets a caption label as tall as its control.
                    case (ControlTypes.Textbox):
                        if (m_sValidationType != ValidationTypes.Label)
                        {
                            if (m_sType == ValueTypes.Numeric)
                            {
                                spinCtrl = new LockableNumericUpDown();
                                spinCtrl.GotFocus += new EventHandler(OnGotFocus);
                                spinCtrl.LostFocus += new EventHandler(OnLostFocus);
                                spinCtrl.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                                spinCtrl.MaximumSize = new System.Drawing.Size(spinCtrl.MaximumSize.Width, 32);
                                spinCtrl.ValidationFailed += new EventHandler(OnValidationFailed);
                                // Range, decimal places and default are applied before the spin
                                // control is placed. SetSpinProperties may rewrite Default.
                                SetSpinProperties(spinCtrl);
                                sCtrl = spinCtrl;
                            }
                            else
                            {
                                txtCtrl2 = new LockableTextBox();
                                txtCtrl2.GotFocus += new EventHandler(OnGotFocus);
                                txtCtrl2.LostFocus += new EventHandler(OnLostFocus);
                                txtCtrl2.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                                txtCtrl2.Height = 20;
                                sCtrl = txtCtrl2;
                            }
                        }
                        else
                        {
                            txtCtrl = new TransparentLabel();
                            txtCtrl.AutoSize = false;
                            txtCtrl.BackColor = System.Drawing.Color.Transparent;
                            txtCtrl.Height = 20;
                            txtCtrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                            sCtrl = txtCtrl;
                        }

                        lblCtrl = new TransparentLabel();
                        lblCtrl.AutoSize = false;
                        lblCtrl.BackColor = System.Drawing.Color.Transparent;
                        lblCtrl.Height = sCtrl.Height;
                        lblCtrl.TextAlign = ContentAlignment.MiddleLeft;
                        break;
                    // The default value is tried first as a file path under the application data
                    // folder, and otherwise as base64 text of a gzip-compressed image.
                    case (ControlTypes.Image):
                        bmpCtrl = null;

                        String tmp = Preferences.AppDataPath(m_sDefaultValue);

                        // Only strings shorter than 260 characters are tried as paths, so long
                        // base64 data is not passed to File.Exists.
                        if (m_sDefaultValue.Length < 260 && File.Exists(Preferences.AppDataPath(m_sDefaultValue)))
                        {
                            bmpCtrl = new Bitmap(Preferences.AppDataPath(m_sDefaultValue));
                        }
                        else
                        {
                            inputStream = null;
                            decompStream = null;

                            // Decoding failures are swallowed. bmpCtrl then stays null, and no
                            // control is created for the image.
                            try
                            {
                                inputStream = new MemoryStream(Convert.FromBase64String(m_sDefaultValue));
                                decompStream = new GZipStream(inputStream, CompressionMode.Decompress);
                                bmpCtrl = (Bitmap)System.Drawing.Image.FromStream(decompStream);

                            }
                            catch (Exception)
                            {

                            }

                            finally
                            {
                                if (inputStream != null)
                                {
                                    inputStream.Dispose();
                                }
                                if (decompStream != null)
                                {
                                    decompStream.Dispose();
                                }
                            }
                        }



                        if (bmpCtrl != null)
                        {
                            // Magenta pixels become transparent, and the image is shown centered
                            // in a picture box that fills its parent.
                            bmpCtrl.MakeTransparent(System.Drawing.Color.Magenta);

                            pictureBox = new PictureBox();
                            pictureBox.Dock = DockStyle.Fill;
                            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
                            pictureBox.Image = bmpCtrl;

                            sCtrl = pictureBox;
                        }
                        break;
                    case (ControlTypes.Button):
                        buttonCtrl = new Button();
                        buttonCtrl.Height = 23;
                        buttonCtrl.Click += new EventHandler(OnButtonMouseClick);
                        sCtrl = buttonCtrl;
                        break;
                }

                // The previous control leaves its parent here, together with its MouseUp handler,
                // so the container holds only the new control for this field.
                if (m_sControl != null && m_sControl.Parent != null)
                {
                    m_sControl.Parent.Controls.Remove(m_sControl);
                    m_sControl.MouseUp -= new MouseEventHandler(OnParamMouseUp);
                }

                m_sControl = sCtrl;

                if (m_sControl != null)
                {
                    // Label-validated text fields keep their TransparentLabel out of the
                    // container; only their caption label is added. The control's Name is set to
                    // the field name, which Value uses to find the radio buttons of the same
                    // group.
                    if (m_sValidationType != ValidationTypes.Label && container != null)
                    {
                        container.Controls.Add(m_sControl);
                        m_sControl.MouseUp += new MouseEventHandler(OnParamMouseUp);
                    }
                    m_sControl.Name = m_sName;
                }

                // The old label is removed through its Parent, so it is expected to still sit in a
                // container at this point.
                if (m_sControlLabel != null)
                {
                    m_sControlLabel.Parent.Controls.Remove(m_sControlLabel);
                    m_sControlLabel.MouseUp -= new MouseEventHandler(OnParamMouseUp);
                }

                m_sControlLabel = lblCtrl;

                if (m_sControlLabel != null && container != null)
                {
                    container.Controls.Add(m_sControlLabel);
                    m_sControlLabel.MouseUp += new MouseEventHandler(OnParamMouseUp);
                }

                // The tooltip is expanded through the formula provider and set on each child of a
                // lockable control, on the control itself and on the label.
                if (m_sControl != null)
                {
                    if (typeof(LockableUserControl).IsInstanceOfType(m_sControl))
                    {
                        _children = ((LockableUserControl)m_sControl).Children;

                        for (int i = 0; i < _children.Length; i++)
                        {
                            _child = _children[i];
                            SetTooltip(_child, ExpandEmbeddedFunctions(m_sTooltip));
                        }

                        SetTooltip(m_sControl, ExpandEmbeddedFunctions(m_sTooltip));
                    }
                    else
                    {
                        SetTooltip(m_sControl, ExpandEmbeddedFunctions(m_sTooltip));
                    }
                }

                if (m_sControlLabel != null)
                {
                    SetTooltip(m_sControlLabel, ExpandEmbeddedFunctions(m_sTooltip));
                }


                // Only a rebuild sets _parent, so only then are the drag mode and the saved left,
                // top and width restored through the layout setters. A first build keeps the
                // default geometry.
                if (_parent != null)
                {
                    DragMode = bDragMode;
                    if (m_sType == ValueTypes.Frame)
                    {
                        m_sType = ValueTypes.None;
                    }

                    Left = iLeft;
                    Top = iTop;
                    Width = iWidth;

                }
            }
        }

        /// <summary>
        /// Returns the control that hosts this field: the control itself for Frame values,
        /// otherwise the control's parent, otherwise the label's parent; null when neither exists.
        /// The setter moves both control and label to the new parent, or only removes them when
        /// given null.
        /// </summary>
        public Control Container
        {
            get
            {
                Control _rv = null;

                _rv = null;
                if (m_sControl != null)
                {
                    if (m_sType == ValueTypes.Frame)
                    {
                        _rv = m_sControl;
                    }
                    else
                    {
                        _rv = m_sControl.Parent;
                    }

                }
                else if (m_sControlLabel != null)
                {
                    _rv = m_sControlLabel.Parent;
                }
                return _rv;
            }

            set
            {
                if (m_sControl != null)
                {
                    if (m_sControl.Parent != null)
                    {
                        m_sControl.Parent.Controls.Remove(m_sControl);
                    }
                    if (value != null)
                    {
                        value.Controls.Add(m_sControl);
                    }
                }
                if (m_sControlLabel != null)
                {
                    if (m_sControlLabel.Parent != null)
                    {
                        m_sControlLabel.Parent.Controls.Remove(m_sControlLabel);
                    }
                    if (value != null)
                    {
                        value.Controls.Add(m_sControlLabel);
                    }
                }
            }
        }

        /// <summary>
        /// The setter reads Left first and writes it back after changing the indent. The controls
        /// therefore move at once, by 15 px for each level of difference.
        /// </summary>
        public int Indent
        {
            get
            {
                int _rv = m_iIndent;
                return _rv;
            }

            set
            {
                int left = Left;
                m_iIndent = value;
                Left = left;
            }
        }

        /// <summary>
        /// The setter reads Width and writes it back so the new weight takes effect at once. Any
        /// negative value becomes -1, which means no weighting.
        /// </summary>
        public int Weight
        {
            get
            {
                int _rv = m_iWeight;
                return _rv;
            }

            set
            {
                int w = Width;
                if (value < 0)
                {
                    m_iWeight = -1;
                }
                else
                {
                    m_iWeight = value;
                }
                Width = w;
            }
        }

        /// <summary>
        /// Acts only on a real change. The control stays lockable only when it has a Key and the
        /// type is not Never, and the Default type unlocks it through ApplyLock(false).
        /// </summary>
        public UnlockTypeCode UnlockType
        {
            get
            {
                UnlockTypeCode _rv = m_unlockType;
                return _rv;
            }

            set
            {
                LockableUserControl ctrl = null;
                if (m_unlockType != value)
                {
                    m_unlockType = value;
                    if (m_sControl != null && typeof(LockableUserControl).IsInstanceOfType(m_sControl))
                    {
                        ctrl = (LockableUserControl)m_sControl;
                        ctrl.Lockable = !String.IsNullOrEmpty(ctrl.Key) && m_unlockType != UnlockTypeCode.Never;
                        if (!String.IsNullOrEmpty(ctrl.Key) && m_unlockType == UnlockTypeCode.Default)
                        {
                            ctrl.ApplyLock(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the cached top during a batch, and returns 0 when there is no control.
        /// </summary>
        public int Top
        {
            get
            {
                int _rv = 0;
                if (null != m_sControl)
                {
                    _rv = (m_bBatchUpdate ? m_iCtlTop : m_sControl.Top);
                }
                return _rv;

            }

            // Example: value 40 with LabelAdjust 2 puts a text box at 42, a numeric up-down at 40
            // and the label at 45. SendToBack puts the transparent label beneath the container's
            // other controls.
            set
            {
                if (m_sControl != null)
                {
                    m_iCtlTop = value;

                    if (!typeof(LockableNumericUpDown).IsInstanceOfType(m_sControl))
                    {
                        m_iCtlTop += m_labelAdjust;
                    }

                    if (!m_bBatchUpdate)
                    {
                        m_sControl.Top = m_iCtlTop;
                    }
                }

                if (m_sControlLabel != null)
                {
                    m_iLblTop = value + m_labelAdjust + LabelOffset;
                    if (!m_bBatchUpdate)
                    {
                        m_sControlLabel.Top = m_iLblTop;
                        m_sControlLabel.SendToBack();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the leftmost of control and label, without the indent where the live position
        /// includes it. During a batch the cached lefts are returned as they are.
        /// </summary>
        public int Left
        {
            get
            {
                int _rv = 0;
                int iTmpLeft;

                if (null != m_sControl)
                {
                    // Checkboxes are placed right of their left by the indent, so the indent is
                    // subtracted here to give the unindented left.
                    iTmpLeft = m_bBatchUpdate ? m_iCtlLeft : (m_sCtrlType == ControlTypes.Checkbox ? m_sControl.Left - m_iIndent * 15 : m_sControl.Left);
                    _rv = iTmpLeft;
                }

                // The label's left replaces the result only when the cached label left is smaller
                // than the control left.
                if (m_sControlLabel != null && m_iLblLeft < _rv)
                {
                    _rv = (m_bBatchUpdate ? m_iLblLeft : m_sControlLabel.Left - m_iIndent * 15);
                }

                return _rv;
            }

            // Moves both parts to value and shares out their combined current width again by the
            // same rules as Width. It then clips to the parent and applies the result unless a
            // batch is running.
            set
            {
                String sText;
                int iPad;
                Boolean bEmbedCaption;
                float fTextWidth;
                Graphics oGraph = null;
                int controlWidth;


                sText = null;
                bEmbedCaption = false;
                iPad = 0;
                if (m_sControl != null)
                {
                    m_iCtlLeft = value;
                    // iPad is the sum of the current control and label widths, for example 100 +
                    // 150 = 250, which the rules below split again.
                    iPad = iPad + m_iCtlWidth;
                }

                if (m_sControlLabel != null)
                {
                    int _caption;
                    int _control;

                    m_iLblLeft = value;
                    iPad = iPad + m_iLblWidth;

                    if (m_sControl != null)
                    {
                        // The default split is half and half. A numeric text field wider than 100
                        // px gets a 75 px spin control and the rest as label, so 250 gives 75 and
                        // 175.
                        m_iLblWidth = iPad / 2;

                        if (m_sCtrlType == ControlTypes.Textbox && m_sType == ValueTypes.Numeric && iPad > 100)
                        {
                            m_iCtlWidth = 75;
                            m_iLblWidth = iPad - 75;
                        }
                        else if (m_sCtrlType == ControlTypes.Textbox && m_sValidationType == ValidationTypes.Label
                                && iPad > 2)
                        {
                            // Label-validated text fields shrink their hidden control to 2 px and
                            // give the rest of the width to the label.
                            m_iCtlWidth = 2;
                            m_iLblWidth = iPad - 2;
                        }
                        else if (m_sCtrlType == ControlTypes.Listbox && iPad > 100)
                        {
                            // A list wider than 100 px is sized to its widest item plus 30 px, at
                            // least 75 px and at most the total minus 25. The label takes what is
                            // left.
                            fTextWidth = 75;  // default to original setting

                            oGraph = m_sControl.CreateGraphics();
                            for (int i = 0; i < ((LockableComboBox)m_sControl).Items.Count; i++)
                            {
                                SizeF strMeasure = oGraph.MeasureString(((LockableComboBox)m_sControl).Items[i].ToString(), m_sControl.Font);
                                strMeasure.Width += 30;
                                if (strMeasure.Width > fTextWidth)
                                {
                                    fTextWidth = strMeasure.Width;
                                }
                            }

                            // Example: items measuring up to 120 px give 150. With iPad 250 the
                            // control gets min(150, 225) = 150 and the label 100.
                            m_iCtlWidth = (int)Math.Min(fTextWidth, iPad - 25);
                            m_iLblWidth = iPad - m_iCtlWidth;

                        }
                        else
                        {
                            m_iCtlWidth = iPad / 2;
                        }

                        // Handle the caption within the control
                        _caption = m_sSetCaption.IndexOf("{embed}");
                        // "{embed}" in the caption marks where a text control sits inside the
                        // caption text; this search is case-sensitive. It applies only to text
                        // fields.
                        bEmbedCaption = (m_sCtrlType == ControlTypes.Textbox && _caption >= 0);

                        if (bEmbedCaption)
                        {
                            // The label spans the whole width, and the seven marker characters are
                            // replaced by enough spaces to cover the control. A 75 px control with
                            // 4 px spaces gives 75 / 4 + 1 = 19 spaces.
                            m_iLblWidth = iPad;

                            m_sControlLabel.Text = m_sSetCaption.Substring(0, _caption)
                                + new String(' ', m_iCtlWidth / GetTextWidth(" ", m_sControl) + 1)
                                + m_sSetCaption.Substring(_caption + 7);

                            if (m_sAlign == AlignTypes.Right)
                            {
                                ((TransparentLabel)m_sControlLabel).TextAlign = ContentAlignment.MiddleRight;
                                // With right alignment, the control starts where the spaces and
                                // the text after them begin, measured back from the label's right
                                // edge, plus 3 px.
                                m_iCtlLeft = m_iLblLeft + m_iLblWidth
                                        - GetTextWidth(new String(' ', m_iCtlWidth / GetTextWidth(" ", m_sControl) + 1)
                                        + m_sSetCaption.Substring(_caption + 7), m_sControl) + 3;
                            }
                            else
                            {
                                ((TransparentLabel)m_sControlLabel).TextAlign = ContentAlignment.MiddleLeft;

                                // With left alignment, the control starts after the text before
                                // the marker. A trailing space there is swapped for a period so
                                // that the measurement counts a character in its place.
                                sText = m_sSetCaption.Substring(0, _caption);
                                if (sText.EndsWith(" "))
                                {
                                    sText = sText.Substring(0, sText.Length - 1) + ".";
                                }
                                m_iCtlLeft = m_iLblLeft + GetTextWidth(sText, m_sControl);

                            }

                            // The control is never placed left of the label.
                            if (m_iCtlLeft < m_iLblLeft)
                            {
                                m_iCtlLeft = m_iLblLeft;
                            }
                        }
                        else
                        {
                            // Without embedding, the control follows the label. Right alignment
                            // swaps them, so the label follows the control.
                            m_iCtlLeft = m_iLblLeft + m_iLblWidth;

                            if (m_sAlign == AlignTypes.Right)
                            {
                                m_iCtlLeft = m_iLblLeft;
                                m_iLblLeft = m_iCtlLeft + m_iCtlWidth;
                            }

                            // If the pair would run past the parent's width minus 6 px, only the
                            // label shrinks. Example: parent 300, left 10, control 75 and label
                            // 250 give a label of 294 - 85 = 209.
                            _control = m_iCtlLeft < m_iLblLeft ? m_iCtlLeft : m_iLblLeft;
                            if (_control + m_iLblWidth + m_iCtlWidth > m_sControl.Parent.Size.Width - 6)
                            {
                                _control = m_iCtlLeft < m_iLblLeft ? m_iCtlLeft : m_iLblLeft;
                                m_iLblWidth = m_sControl.Parent.Size.Width - 6 - (_control + m_iCtlWidth);
                            }
                        }
                    }
                }

                else if (m_sControl != null && m_sControl.Parent != null)
                {
                    // A field without a label only clips the control's width to the parent's width
                    // minus 6 px.
                    if (m_iCtlWidth + m_iCtlLeft > m_sControl.Parent.Size.Width - 6)
                    {
                        m_iCtlWidth = m_sControl.Parent.Size.Width - 6 - m_iCtlLeft;
                    }
                }

                // The control gets the indent on its left only when its caption is embedded or it
                // has no label; the label always gets it. A control without a label also loses the
                // indent from its width. A control width of zero or less keeps the current width.
                if (!m_bBatchUpdate)
                {
                    if (m_sControl != null)
                    {
                        m_sControl.Left = m_iCtlLeft + (!bEmbedCaption && m_sControlLabel != null ? 0 : m_iIndent * 15);
                        controlWidth = m_iCtlWidth > 0 ? m_iCtlWidth - (m_sControlLabel == null ? m_iIndent * 15 : 0) : m_sControl.Width;
                        m_sControl.Width = controlWidth;
                    }

                    if (m_sControlLabel != null)
                    {
                        m_sControlLabel.Left = m_iLblLeft + m_iIndent * 15;
                        m_sControlLabel.Width = (m_iLblWidth > 0 ? m_iLblWidth : m_sControlLabel.Width);
                    }
                }
            }

        }

        /// <summary>
        /// Returns the control's height, cached during a batch. The label is not counted.
        /// </summary>
        public int Height
        {
            get
            {
                int _rv = 0;
                if (null != m_sControl)
                {
                    _rv = (m_bBatchUpdate ? m_iCtlHeight : m_sControl.Height);
                }

                return _rv;
            }

            // The control takes the value, and the label always takes the fixed LabelOffset + 12 =
            // 15 px.
            set
            {
                if (m_sControl != null)
                {
                    m_iCtlHeight = value;

                    if (!m_bBatchUpdate)
                    {
                        m_sControl.Height = value;
                    }
                }

                if (m_sControlLabel != null)
                {
                    m_iLblHeight = ParamField.LabelOffset + 12;

                    if (!m_bBatchUpdate)
                    {
                        m_sControlLabel.Height = ParamField.LabelOffset + 12;
                    }
                }

                if (!m_bBatchUpdate && m_sControl != null)
                {
                    m_sControl.Height = value;
                }
            }
        }

        /// <summary>
        /// Sum of the control and label widths. For text fields with an embedded caption the
        /// control part is dropped, because the label then spans the whole width.
        /// </summary>
        public int Width
        {
            get
            {
                int _rv = 0;
                if (null != m_sControl)
                {
                    _rv += (m_bBatchUpdate ? m_iCtlWidth : m_sControl.Size.Width);
                }


                if (m_sCtrlType == ControlTypes.Textbox && m_sSetCaption.IndexOf("{embed}", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    _rv = 0;
                }

                if (m_sControlLabel != null)
                {
                    _rv += (m_bBatchUpdate ? m_iLblWidth : m_sControlLabel.Size.Width);
                }
                return _rv;
            }

            // Splits value between label and control and positions them relative to each other
            // from the current label or control left. It then clips to the parent and applies the
            // result unless a batch is running.
            set
            {
                String sText;
                int iPad;
                Boolean bEmbedCaption;
                float fTextWidth;
                Graphics oGraph = null;
                int controlWidth;


                sText = null;
                bEmbedCaption = false;
                iPad = value;
                // Weight scales the width as a percentage: weight 50 with value 400 gives 200. A
                // weight of -1 or 0 uses the full value.
                if (m_iWeight > 0)
                {
                    iPad = (m_iWeight * value) / 100;
                }

                if (m_sControl != null)
                {
                    // Without a label, the control takes the whole weighted width.
                    m_iCtlWidth = iPad;
                }

                if (m_sControlLabel != null)
                {
                    int _caption;
                    int _control;

                    m_iLblWidth = iPad;

                    if (m_sControl != null)
                    {
                        // Uses the same split rules as Left: halves, 75 px for numeric spin
                        // controls over 100 px, 2 px for label-validated text, and the widest item
                        // for lists.
                        m_iLblWidth = iPad / 2;

                        if (m_sCtrlType == ControlTypes.Textbox && m_sType == ValueTypes.Numeric && iPad > 100)
                        {
                            m_iCtlWidth = 75;
                            m_iLblWidth = iPad - 75;
                        }
                        else if (m_sCtrlType == ControlTypes.Textbox && m_sValidationType == ValidationTypes.Label
                                && iPad > 2)
                        {
                            m_iCtlWidth = 2;
                            m_iLblWidth = iPad - 2;
                        }
                        else if (m_sCtrlType == ControlTypes.Listbox && iPad > 100)
                        {
                            fTextWidth = 75;  // default to original setting

                            oGraph = m_sControl.CreateGraphics();
                            for (int i = 0; i < ((LockableComboBox)m_sControl).Items.Count; i++)
                            {
                                SizeF strMeasure = oGraph.MeasureString(((LockableComboBox)m_sControl).Items[i].ToString(), m_sControl.Font);
                                strMeasure.Width += 30;
                                if (strMeasure.Width > fTextWidth)
                                {
                                    fTextWidth = strMeasure.Width;
                                }
                            }

                            m_iCtlWidth = (int)Math.Min(fTextWidth, iPad - 25);
                            m_iLblWidth = iPad - m_iCtlWidth;

                        }
                        else
                        {
                            m_iCtlWidth = iPad / 2;
                        }

                        // Handle the caption within the control
                        _caption = m_sSetCaption.IndexOf("{embed}", StringComparison.InvariantCultureIgnoreCase);
                        // Here the marker search ignores case, unlike the one in Left.
                        bEmbedCaption = (m_sCtrlType == ControlTypes.Textbox && _caption >= 0);

                        if (bEmbedCaption)
                        {
                            // As in Left, the label covers the full width and the marker becomes
                            // spaces as wide as the control.
                            m_iLblWidth = iPad;

                            m_sControlLabel.Text = m_sSetCaption.Substring(0, _caption)
                                + new String(' ', m_iCtlWidth / GetTextWidth(" ", m_sControl) + 1)
                                + m_sSetCaption.Substring(_caption + 7);

                            if (m_sAlign == AlignTypes.Right)
                            {
                                ((TransparentLabel)m_sControlLabel).TextAlign = ContentAlignment.MiddleRight;
                                m_iCtlLeft = m_iLblLeft + m_iLblWidth
                                        - GetTextWidth(new String(' ', m_iCtlWidth / GetTextWidth(" ", m_sControl) + 1)
                                        + m_sSetCaption.Substring(_caption + 7), m_sControl) + 3;
                            }
                            else
                            {
                                ((TransparentLabel)m_sControlLabel).TextAlign = ContentAlignment.MiddleLeft;

                                sText = m_sSetCaption.Substring(0, _caption);
                                if (sText.EndsWith(" "))
                                {
                                    sText = sText.Substring(0, sText.Length - 1) + ".";
                                }
                                m_iCtlLeft = m_iLblLeft + GetTextWidth(sText, m_sControl);

                            }

                            if (m_iCtlLeft < m_iLblLeft)
                            {
                                m_iCtlLeft = m_iLblLeft;
                            }
                        }
                        else
                        {
                            // Get rid of the label if its not going to be used
                            if (String.IsNullOrEmpty(Caption))
                            {
                                // With no caption, the label's share goes to the control and the
                                // label width becomes 0.
                                m_iCtlWidth = m_iLblWidth + m_iCtlWidth;
                                m_iLblWidth = 0;
                            }

                            // Right alignment keeps the control's left and puts the label after
                            // it. Otherwise the label keeps its left and the control follows it.
                            if (m_sAlign == AlignTypes.Right)
                            {
                                m_iLblLeft = m_iCtlLeft + m_iCtlWidth;
                            }
                            else
                            {
                                m_iCtlLeft = m_iLblLeft + m_iLblWidth;
                            }

                            // Clips as in Left: if the pair would pass the parent's width minus 6
                            // px, only the label shrinks.
                            _control = m_iCtlLeft < m_iLblLeft ? m_iCtlLeft : m_iLblLeft;
                            if (_control + m_iLblWidth + m_iCtlWidth > m_sControl.Parent.Size.Width - 6)
                            {
                                _control = m_iCtlLeft < m_iLblLeft ? m_iCtlLeft : m_iLblLeft;
                                m_iLblWidth = m_sControl.Parent.Size.Width - 6 - (_control + m_iCtlWidth);
                            }
                        }
                    }
                }

                else if (m_sControl != null && m_sControl.Parent != null)
                {
                    if (m_iCtlWidth + m_iCtlLeft > m_sControl.Parent.Size.Width - 6)
                    {
                        m_iCtlWidth = m_sControl.Parent.Size.Width - 6 - m_iCtlLeft;
                    }
                }

                if (!m_bBatchUpdate)
                {
                    if (m_sControl != null)
                    {
                        m_sControl.Left = m_iCtlLeft + (!bEmbedCaption && m_sControlLabel != null ? 0 : m_iIndent * 15);
                        controlWidth = m_iCtlWidth > 0 ? m_iCtlWidth - (m_sControlLabel == null ? m_iIndent * 15 : 0) : m_sControl.Width;
                        m_sControl.Width = controlWidth;
                    }

                    if (m_sControlLabel != null)
                    {
                        m_sControlLabel.Left = m_iLblLeft + m_iIndent * 15;
                        // A label width that clipping made negative is applied as 0.
                        m_sControlLabel.Width = (m_iLblWidth < 0 ? 0 : m_iLblWidth);
                    }
                }
            }
        }

        public String Caption
        {

            set
            {

                String formattedValue;

                // Set the label to the value
                Boolean temp = value.IndexOf("{embed}", StringComparison.InvariantCultureIgnoreCase) >= 0;
                Boolean temp2 = m_sSetCaption.IndexOf("{embed}", StringComparison.InvariantCultureIgnoreCase) >= 0;
                // Embedding counts if either the new caption or the old one carries the marker, so
                // removing the marker also triggers a new layout.
                Boolean _bEmbedCaption = temp || temp2;


                // Process the text
                m_sSetCaption = value;

                // With a label, the caption goes to the label and the label's top is recomputed
                // from the cached control top. Without a label it becomes the control's text,
                // converted from psi to the current unit for names ending in "PSI".
                if (m_sControlLabel != null)
                {
                    m_sControlLabel.Text = value;
                    m_iLblTop = m_iCtlTop + m_labelAdjust + LabelOffset;
                    if (m_sControlLabel != null)
                    {
                        m_sControlLabel.Top = m_iLblTop;
                    }

                    // Reposition the embedded caption because the label changed
                    if (_bEmbedCaption)
                    {
                        // Assigning Left to itself reruns the layout, so the spaces for the
                        // embedded control are rebuilt around the new text.
                        this.Left = this.Left;
                    }
                }
                else if (m_sControl != null)
                {
                    if (m_sName.EndsWith("PSI"))
                    {
                        formattedValue = FormatPressure(value, false);
                    }
                    else
                    {
                        formattedValue = value;
                    }

                    m_sControl.Text = formattedValue;

                }

            }
            get
            {
                string _rv = m_sSetCaption;
                return _rv;
            }

        }

        public String ControlCaption
        {
            set
            {
                m_ControlCaption = value;
            }

            get
            {
                String tmp = m_ControlCaption;
                String _rv = tmp;
                return _rv;
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when no tag is set.
        /// </summary>
        public String Tag
        {
            get
            {
                string _rv = null;
                _rv = "";
                if (m_sTag != null)
                {
                    _rv = m_sTag;
                }
                return _rv;
            }

            set
            {
                m_sTag = value;
            }
        }

        /// <summary>
        /// Stored in the control's Tag. The getter casts the Tag to String and returns an empty
        /// string when there is no control or no tag.
        /// </summary>
        public String ControlTag
        {
            get
            {
                String _rv = null;
                _rv = String.Empty;
                if (m_sControl != null && m_sControl.Tag != null)
                {
                    _rv = (String)m_sControl.Tag;
                }
            
                return _rv;
            }

            set
            {
                if (m_sControl != null)
                {
                    m_sControl.Tag = value;
                }
            }
        }

        /// <summary>
        /// Removes eh first so that adding it never subscribes it twice. With bAdd, the control
        /// takes the field name as Key, becomes lockable unless the unlock type is Never, and is
        /// unlocked for Default, all with refresh disabled.
        /// </summary>
        public void SetLockHandler(EventHandler eh, [MarshalAs(UnmanagedType.U1)] Boolean bAdd)
        {
            LockableUserControl ctrl = null;
            if (m_sControl != null && typeof(LockableUserControl).IsInstanceOfType(m_sControl))
            {
                ctrl = (LockableUserControl)m_sControl;
                ctrl.LockToggled -= eh;
                if (bAdd)
                {
                    ctrl.DisableRefresh = true;
                    ctrl.Key = m_sName;
                    ctrl.Lockable = m_unlockType != UnlockTypeCode.Never;
                    if (m_unlockType == UnlockTypeCode.Default)
                    {
                        ctrl.ApplyLock(false);
                    }
                    ctrl.LockToggled += eh;
                    ctrl.DisableRefresh = false;
                }
            }
        }

        /// <summary>
        /// Forwards to the control when it is a lockable control; other controls ignore the call.
        /// </summary>
        public void ApplyLock([MarshalAs(UnmanagedType.U1)] Boolean bLock)
        {
            if (m_sControl != null && typeof(LockableUserControl).IsInstanceOfType(m_sControl))
            {
                ((LockableUserControl)m_sControl).ApplyLock(bLock);
            }
        }

        public String Value
        {
            // Turns value into the control's state according to the control type. Label-validated
            // text fields and images ignore it.
            set
            {
                int i;
                String _origVal = null;
                String _origOrigVal;
                Boolean _bFound;
                Boolean _bChecked;
                Double doubleTemp;
                _origVal = null;

                if (m_sControl != null)
                {
                    switch (m_sCtrlType)
                    {
                        case (ControlTypes.Checkbox):
                            // "true" in any case, or "1", checks the box. Assigning only on a
                            // change keeps CheckedChanged, and with it FieldValueChanged, from
                            // firing for an unchanged value.
                            _bChecked = ((String.Compare(value, "true", true) == 0) || (value == "1"));
                            if (_bChecked != ((LockableCheckBox)m_sControl).Checked)
                            {
                                ((LockableCheckBox)m_sControl).Checked = _bChecked;
                            }
                            break;
                        case (ControlTypes.Listbox):
                            // Finds the item whose stored value equals value exactly. The
                            // selection changes only if the shown text differs, and the handler is
                            // detached meanwhile so the direct call below raises the change once.
                            for (i = 0; i < ((LockableComboBox)m_sControl).Items.Count; i++)
                            {
                                if (((ListItemHolder)((LockableComboBox)m_sControl).Items[i]).Value.ToString() == value)
                                {
                                    _origVal = ((LockableUserControl)((LockableComboBox)m_sControl)).Text;
                                    if (_origVal != ((ListItemHolder)((LockableComboBox)m_sControl).Items[i]).Name)
                                    {
                                        // Only change the selection if it differs from the current value,
                                        // and raise the change notification once ourselves
                                        try
                                        {
                                            ((LockableComboBox)m_sControl).SelectedIndexChanged -= new System.EventHandler(OnListIndexChanged);
                                            ((LockableComboBox)m_sControl).SelectedIndex = i;
                                        }
                                        finally
                                        {
                                            ((LockableComboBox)m_sControl).SelectedIndexChanged += new System.EventHandler(OnListIndexChanged);
                                        }
                                        OnListIndexChanged(m_sControl, new EventArgs());
                                    }
                                    break;
                                }
                            }
                            // When no item matched in a non-empty list, the text falls back to the
                            // first item. An empty list, or a match at index 0, leaves i at 0 and
                            // skips this.
                            if (i > 0 && i == ((LockableComboBox)m_sControl).Items.Count)
                            {
                                m_sControl.Text = ((LockableComboBox)m_sControl).Items[0].ToString();
                            }
                            break;
                        case (ControlTypes.Radio):
                            _origVal = null;
                            _bFound = false;
                            // The radio buttons of one field share the field's name in the same
                            // parent, and the first whose Tag or Text equals value is checked. If
                            // none matches, this button is checked for "true" and cleared for
                            // anything else.
                            if (m_sControl.Parent != null)
                            {
                                foreach (Control ctrlEnum in m_sControl.Parent.Controls)
                                {
                                    if (String.Compare(ctrlEnum.Name, m_sName) == 0)
                                    {
                                        if (typeof(LockableRadioButton).IsInstanceOfType(ctrlEnum))
                                        {
                                            if (((ctrlEnum.Tag != null && ctrlEnum.Tag.ToString() == value) || ctrlEnum.Text == value))
                                            {
                                                ((LockableRadioButton)ctrlEnum).Checked = true;
                                                _bFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (!_bFound)
                            {
                                ((LockableRadioButton)m_sControl).Checked = (String.Compare(value, "true", true) == 0 ? true : false);
                            }

                            break;
                        case (ControlTypes.Textbox):
                            if (!(typeof(TransparentLabel).IsInstanceOfType(m_sControl)))
                            {
                                _origOrigVal = null;
                                _origVal = m_sName.EndsWith("PSI") ? FormatPressure(value, false) : value;

                                _origOrigVal = m_sControl.Text;
                                // The focus handlers are detached while the text is replaced and
                                // attached again afterwards.
                                m_sControl.GotFocus -= new System.EventHandler(OnGotFocus);
                                m_sControl.LostFocus -= new System.EventHandler(OnLostFocus);

                                // Numbers arrive in invariant format and are shown in the local format
                                if (double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out doubleTemp))
                                {
                                    // Numbers arrive in invariant format and are shown in the
                                    // current culture, so "1.5" becomes "1,5" under a culture with
                                    // a comma separator. Text that is not a number passes
                                    // unchanged.
                                    value = doubleTemp.ToString();
                                }

                                m_sControl.Text = value;
                                m_sControl.GotFocus += new System.EventHandler(OnGotFocus);
                                m_sControl.LostFocus += new System.EventHandler(OnLostFocus);

                                // If the text changed, it is set once more, converted from psi to
                                // the current pressure unit for names ending in "PSI".
                                if (m_sControl.Text != _origOrigVal)
                                {
                                    m_sControl.Text = m_sName.EndsWith("PSI") ? FormatPressure(value, false) : value;
                                }
                            }
                            break;
                    }
                }

            }
            // Returns the value as stored text: "True" or "False" for checkboxes, the selected
            // item's value for lists, the text for text fields, and the checked sibling's Tag or
            // Text for radio buttons. It is empty when nothing applies.
            get
            {
                string _rv = null;
                Double doubleTemp;
                _rv = "";

                if (m_sControl != null)
                {
                    switch (m_sCtrlType)
                    {
                        case (ControlTypes.Checkbox):
                            _rv = (((LockableCheckBox)m_sControl).Checked ? "True" : "False");
                            break;
                        case (ControlTypes.Listbox):
                        case (ControlTypes.Textbox):
                            _rv = (m_sCtrlType == ControlTypes.Listbox ? ((ListItemHolder)((LockableComboBox)m_sControl).SelectedItem).Value.ToString() : m_sControl.Text);
                            // Pressure fields convert back to psi. Any number parsed in the
                            // current culture is then written in invariant form, so "1,5" becomes
                            // "1.5" under a comma culture.
                            if (m_sName.EndsWith("PSI"))
                            {
                                _rv = FormatPressure(_rv, true);
                            }
                            if (Double.TryParse(_rv, out doubleTemp))
                            {
                                _rv = doubleTemp.ToString(CultureInfo.InvariantCulture);
                            }
                            break;
                        case (ControlTypes.Radio):
                            if (m_sControl.Parent != null)
                            {
                                foreach (Control ctrlEnum in m_sControl.Parent.Controls)
                                {
                                    if (String.Compare(ctrlEnum.Name, m_sName) == 0)
                                    {
                                        if (typeof(LockableRadioButton).IsInstanceOfType(ctrlEnum))
                                        {
                                            if (((LockableRadioButton)ctrlEnum).Checked == true)
                                            {
                                                _rv = (ctrlEnum.Tag != null ? ctrlEnum.Tag.ToString() : ctrlEnum.Text);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                return _rv;
            }
        }

        /// <summary>
        /// Like Value, but numbers are not turned into invariant form. Lists give the selected
        /// item's value without pressure conversion, and text fields give their text converted to
        /// psi for names ending in "PSI".
        /// </summary>
        public String ResolvedValue
        {
            get
            {
                String _rv = null;

                String sCompareValue = null;

                _rv = "";

                if (m_sControl != null)
                {
                    switch (m_sCtrlType)
                    {
                        case (ControlTypes.Checkbox):
                            _rv = (((LockableCheckBox)m_sControl).Checked ? "True" : "False");
                            break;
                        case (ControlTypes.Listbox):
                            _rv = (m_sCtrlType == ControlTypes.Listbox ? ((ListItemHolder)((LockableComboBox)m_sControl).SelectedItem).Value.ToString() : m_sControl.Text);
                            sCompareValue = _rv;
                            break;
                        case (ControlTypes.Radio):
                            if (m_sControl.Parent != null)
                            {
                                foreach (Control ctrlEnum in m_sControl.Parent.Controls)
                                {
                                    if (String.Compare(ctrlEnum.Name, m_sName) == 0)
                                    {
                                        if (typeof(LockableRadioButton).IsInstanceOfType(ctrlEnum))
                                        {
                                            if (((LockableRadioButton)ctrlEnum).Checked == true)
                                            {
                                                _rv = (ctrlEnum.Tag != null ? ctrlEnum.Tag.ToString() : ctrlEnum.Text);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case (ControlTypes.Textbox):
                            _rv = m_sName.EndsWith("PSI") ? FormatPressure(m_sControl.Text, true) : m_sControl.Text;
                            break;
                    }
                }
                return _rv;
            }
        }

        /// <summary>
        /// Stores the raw text and applies it, expanded through the formula provider at this
        /// moment, to each child of a lockable control, to the control and to the label. Later
        /// changes to formula values show only when the tooltip is set again or the control is
        /// rebuilt.
        /// </summary>
        public String Tooltip
        {
            set
            {
                int i;
                Control[] _children = null;
                Control _child = null;

                m_sTooltip = value;

                if (m_sControl != null)
                {
                    if (typeof(LockableUserControl).IsInstanceOfType(m_sControl))
                    {
                        _children = ((LockableUserControl)m_sControl).Children;

                        for (i = 0; i < _children.Length; i++)
                        {
                            _child = (Control)_children[i];
                            SetTooltip(_child, ExpandEmbeddedFunctions(m_sTooltip));
                        }

                        SetTooltip(m_sControl, ExpandEmbeddedFunctions(m_sTooltip));
                    }
                    else
                    {
                        SetTooltip(m_sControl, ExpandEmbeddedFunctions(m_sTooltip));
                    }
                }

                if (m_sControlLabel != null)
                {
                    SetTooltip(m_sControlLabel, ExpandEmbeddedFunctions(m_sTooltip));
                }
            }
            get
            {
                string _rv = m_sTooltip;
                return _rv;
            }
        }

        /// <summary>
        /// The getter reports the label's visibility when there is a label, otherwise the
        /// control's, and false when neither exists.
        /// </summary>
        public Boolean Visible
        {
            set
            {
                if (m_sControlLabel != null)
                {
                    m_sControlLabel.Visible = value;
                }
                if (m_sControl != null)
                {
                    m_sControl.Visible = value;
                }
            }


            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean _rv = false;
                if (m_sControlLabel != null)
                {
                    _rv = m_sControlLabel.Visible;
                }
                else if (m_sControl != null)
                {
                    _rv = m_sControl.Visible;
                }
                return _rv;
            }
        }

        /// <summary>
        /// Label text turns black when enabled and light gray when disabled. Like Visible, the
        /// getter prefers the label.
        /// </summary>
        public Boolean Enabled
        {
            set
            {
                if (m_sControlLabel != null)
                {
                    m_sControlLabel.Enabled = value;
                    if (value == true)
                    {
                        m_sControlLabel.ForeColor = Color.Black;
                    }
                    else
                    {
                        m_sControlLabel.ForeColor = Color.LightGray;
                    }
                }
                if (m_sControl != null)
                {
                    m_sControl.Enabled = value;
                }
            }

            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean _rv = false;
                if (m_sControlLabel != null)
                {
                    _rv = m_sControlLabel.Enabled;
                }
                else if (m_sControl != null)
                {
                    _rv = m_sControl.Enabled;
                }
                return _rv;
            }
        }

        public ValueTypes ValueType
        {
            get
            {
                ValueTypes _rv = m_sType;
                return _rv;
            }

            set
            {
                m_sType = value;
            }
        }

        public ValidationTypes ValidationType
        {
            get
            {
                ValidationTypes _rv = m_sValidationType;
                return _rv;
            }

            // Re-applies the spin range and decimal places, so a change to or from Range
            // validation shows at once.
            set
            {
                m_sValidationType = value;

                if (typeof(LockableNumericUpDown).IsInstanceOfType(m_sControl))
                {
                    SetSpinProperties((LockableNumericUpDown)m_sControl);
                }
            }
        }

        public String Default
        {
            get
            {
                String _rv = m_sDefaultValue;
                return _rv;
            }

            // For Boolean fields, "true" in any case or a non-zero number becomes "True", and
            // anything else "False": "2" gives "True", while "0" or "yes" give "False". Other
            // types store the text as given.
            set
            {
                Double db;
                if (m_sType == ValueTypes.Boolean)
                {
                    if (String.Compare(value, "true", true) == 0 || (Double.TryParse(value, out db) && db != 0))
                    {
                        value = "True";
                    }
                    else
                    {
                        value = "False";
                    }
                }
                m_sDefaultValue = value;
            }
        }

        /// <summary>
        /// Empty when the dependency equals the default, ignoring case.
        /// </summary>
        public String DefaultDependency
        {
            get
            {
                string _rv = String.Empty;
                if (String.Compare(m_sDefaultValue, m_sDefaultDependency, true) != 0)
                {
                    _rv = m_sDefaultDependency;
                }
                return _rv;
            }

            set
            {
                m_sDefaultDependency = value;
            }
        }

        public Boolean ForceDefaults
        {
            get
            {
                Boolean _rv = m_bForceDefaults;
                return _rv;
            }

            set
            {
                m_bForceDefaults = value;
            }
        }

        public String Dependency
        {
            get
            {
                String _rv = m_sDependency;
                return _rv;
            }

            set
            {
                m_sDependency = value;
            }
        }

        public String IsEnabled
        {
            get
            {
                String _rv = m_sIsEnabled;
                return _rv;
            }

            set
            {
                m_sIsEnabled = value;
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy, so changes made through it alter range bounds and
        /// SetSpinProperties' result.
        /// </summary>
        public List<String> ValueList
        {
            get
            {
                List<String> _rv = m_sValueList;
                return _rv;
            }
        }

        /// <summary>
        /// names and values are parallel lists: item i shows names[i] and stores values[i], so
        /// values needs at least as many entries as names. For a spin control, the new first and
        /// last values become its range.
        /// </summary>
        public void SetValueList(List<String> names, List<String> values)
        {
            m_sValueList = values;
            m_sNameList = names;

            if (m_sCtrlType == ControlTypes.Listbox && m_sControl != null)
            {
                ((LockableComboBox)m_sControl).Items.Clear();
                for (int i = 0; i < names.Count; i++)
                {
                    ((LockableComboBox)m_sControl).Items.Add(new ListItemHolder(values[i], names[i]));
                }
            }

            else if (typeof(LockableNumericUpDown).IsInstanceOfType(m_sControl))
            {
                SetSpinProperties((LockableNumericUpDown)m_sControl);
            }
        }

        public String Name
        {
            get
            {
                String _rv = m_sName;
                return _rv;
            }

            set
            {
                m_sName = value;
            }
        }

        public String AlignField
        {
            get
            {
                string _rv = m_sAlignField;
                return _rv;
            }

            set
            {
                m_sAlignField = value;
            }
        }

        public AlignTypes Align
        {
            get
            {
                AlignTypes _rv = m_sAlign;
                return _rv;
            }

            set
            {
                m_sAlign = value;
            }
        }

        /// <summary>
        /// The getter reports AllowDrop of the label if there is one, otherwise of the control,
        /// otherwise the last requested value.
        /// </summary>
        public Boolean DragMode
        {
            get
            {
                Boolean _rv = m_bDragMode;
                if (m_sControlLabel != null)
                {
                    _rv = m_sControlLabel.AllowDrop;
                }
                else if (m_sControl != null)
                {
                    _rv = m_sControl.AllowDrop;
                }
                return _rv;
            }

            set
            {
                // Nothing happens when the requested value equals the last one, so enabling twice
                // does not attach the handlers twice.
                if (value != m_bDragMode)
                {
                    m_bDragMode = value;

                    if (!value)
                    {
                        if (m_sControl != null)
                        {
                            // AllowDrop is changed only on an STA thread, which OLE drag-and-drop
                            // needs. On other threads, or if the assignment throws, the flag stays
                            // as it was while the handlers are still switched.
                            if (System.Threading.Thread.CurrentThread.ApartmentState == ApartmentState.STA)
                            {
                                try
                                {
                                    m_sControl.AllowDrop = false;
                                }
                                catch (Exception)
                                {
                                }
                            }

                            m_sControl.MouseClick -= new MouseEventHandler(OnMouseClick);
                            m_sControl.DoubleClick -= new EventHandler(OnDoubleClick);

                            // Closing a combo box's drop-down counts as a click, so opening and
                            // closing the list takes part in double-click detection.
                            if (typeof(LockableComboBox).IsInstanceOfType(m_sControl))
                            {
                                ((LockableComboBox)m_sControl).DropDownClosed -= new EventHandler(OnDropDownClosedClick);
                            }

                            m_sControl.DragEnter -= new DragEventHandler(OnDragOver);
                            m_sControl.DragOver -= new DragEventHandler(OnDragOver);
                            m_sControl.DragDrop -= new DragEventHandler(OnDragDrop);
                        }

                        if (m_sControlLabel != null)
                        {
                            if (System.Threading.Thread.CurrentThread.ApartmentState == ApartmentState.STA)
                            {
                                try
                                {
                                    m_sControlLabel.AllowDrop = false;
                                }
                                catch (Exception)
                                {
                                }
                            }

                            m_sControlLabel.MouseClick -= new MouseEventHandler(OnMouseClick);
                            m_sControlLabel.DoubleClick -= new EventHandler(OnDoubleClick);
                            m_sControlLabel.DragEnter -= new DragEventHandler(OnDragOver);
                            m_sControlLabel.DragOver -= new DragEventHandler(OnDragOver);
                            m_sControlLabel.DragDrop -= new DragEventHandler(OnDragDrop);
                        }
                    }
                    else
                    {
                        if (m_sControl != null)
                        {
                            if (System.Threading.Thread.CurrentThread.ApartmentState == ApartmentState.STA)
                            {
                                try
                                {
                                    m_sControl.AllowDrop = true;
                                }
                                catch (Exception)
                                {
                                }
                            }

                            m_sControl.MouseClick += new MouseEventHandler(OnMouseClick);
                            m_sControl.DoubleClick += new EventHandler(OnDoubleClick);

                            if (typeof(LockableComboBox).IsInstanceOfType(m_sControl))
                            {
                                ((LockableComboBox)m_sControl).DropDownClosed += new EventHandler(OnDropDownClosedClick);
                            }

                            m_sControl.DragEnter += new DragEventHandler(OnDragOver);
                            m_sControl.DragOver += new DragEventHandler(OnDragOver);
                            m_sControl.DragDrop += new DragEventHandler(OnDragDrop);
                            // The mouse-down, move and up handlers start a drag of this whole
                            // field from the control or the label.
                            m_sControl.MouseDown += new MouseEventHandler(OnMouseDown);
                            m_sControl.MouseMove += new MouseEventHandler(OnMouseMove);
                            m_sControl.MouseUp += new MouseEventHandler(OnMouseUp);
                        }

                        if (m_sControlLabel != null)
                        {
                            if (System.Threading.Thread.CurrentThread.ApartmentState == ApartmentState.STA)
                            {
                                try
                                {
                                    m_sControlLabel.AllowDrop = true;
                                }
                                catch (Exception)
                                {
                                }
                            }

                            m_sControlLabel.MouseClick += new MouseEventHandler(OnMouseClick);
                            m_sControlLabel.DoubleClick += new EventHandler(OnDoubleClick);
                            m_sControlLabel.DragEnter += new DragEventHandler(OnDragOver);
                            m_sControlLabel.DragOver += new DragEventHandler(OnDragOver);
                            m_sControlLabel.DragDrop += new DragEventHandler(OnDragDrop);
                            m_sControlLabel.MouseDown += new MouseEventHandler(OnMouseDown);
                            m_sControlLabel.MouseMove += new MouseEventHandler(OnMouseMove);
                            m_sControlLabel.MouseUp += new MouseEventHandler(OnMouseUp);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The field name serves as the identifier.
        /// </summary>
        public string UniqueId
        {
            get
            {
                string id = m_sName;
                String _rv = id;
                return _rv;
            }
        }

        public int SetCtlWidth
        {
            get
            {
                int _rv = m_iSetCtlWidth;
                return _rv;
            }

            set
            {
                m_iSetCtlWidth = value;
            }

        }
        public AnchorSettings AnchorSetting
        {
            get
            {
                AnchorSettings _rv = m_AnchorSetting;
                return _rv;
            }

            set
            {
                m_AnchorSetting = value;
            }
        }

        /// <summary>
        /// Appends an item only to a list control that has been built; other types ignore the call.
        /// </summary>
        public void AddValue(String sValue, String name)
        {
            if (m_sCtrlType == ControlTypes.Listbox && m_sControl != null)
            {
                ((LockableComboBox)m_sControl).Items.Add(new ListItemHolder(sValue, name));
            }
        }

        public void Clear()
        {
            if (m_sCtrlType == ControlTypes.Listbox && m_sControl != null)
            {
                ((LockableComboBox)m_sControl).Items.Clear();
            }
        }

        /// <summary>
        /// True when the current control is what CreateControl would keep for type. For text fields
        /// the existing control must also match the validation and value type: a TransparentLabel
        /// for Label validation, a spin control for Numeric, a text box otherwise. Other types
        /// match by type alone.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean IsOfType(ControlTypes type)
        {
            Boolean _rv;
            if (type == m_sCtrlType)
            {
                if (type == ControlTypes.Textbox)
                {
                    if (m_sValidationType == ValidationTypes.Label && typeof(TransparentLabel).IsInstanceOfType(m_sControl))
                            type = ControlTypes.None;
                    else if (m_sType == ValueTypes.Numeric && typeof(LockableNumericUpDown).IsInstanceOfType(m_sControl))
                            type = ControlTypes.None;
                    else if (m_sType != ValueTypes.Numeric && typeof(LockableTextBox).IsInstanceOfType(m_sControl))
                            type = ControlTypes.None;

                    _rv = (type == ControlTypes.None);
                }
                else
                {
                    _rv = (type == m_sCtrlType);
                }
            }
            else
            {
                _rv = (type == m_sCtrlType);
            }
            return _rv;
        }
        /// <summary>
        /// Setting false writes every cached geometry value to the controls in one pass. Setting
        /// true only stops later setters from touching the controls.
        /// </summary>
        public Boolean BatchUpdate
        {
            set
            {
                m_bBatchUpdate = value;
                if (!value)
                {
                    int controlWidth;
                    if (m_sControl != null)
                    {
                        // Here only checkboxes get the indent added to the control's left.
                        m_sControl.Left = m_iCtlLeft + (m_sCtrlType == ControlTypes.Checkbox ? m_iIndent * 15 : 0);
                        controlWidth = m_iCtlWidth > 0 ? m_iCtlWidth - (m_sControlLabel == null ? m_iIndent * 15 : 0) : m_sControl.Width;
                        m_sControl.Width = controlWidth;
                        m_sControl.Top = m_iCtlTop;
                        m_sControl.Height = m_iCtlHeight;
                    }

                    if (m_sControlLabel != null)
                    {
                        m_sControlLabel.Left = m_iLblLeft + m_iIndent * 15;
                        m_sControlLabel.Width = m_iLblWidth;
                        m_sControlLabel.Top = m_iLblTop;
                        m_sControlLabel.Height = ParamField.LabelOffset + 12;
                        m_sControlLabel.SendToBack();
                    }
                }
            }


            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean _rv = m_bBatchUpdate;
                return _rv;
            }
        }

        /// <summary>
        /// Makes the current value the stored one and returns true when it differs from what was
        /// stored before, which tells the caller to report a change.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean Commit()
        {
            String sValue = null;
            sValue = Value;
            Boolean _bGenerateEvent = false;

            if (sValue != m_sStoreValue)
            {
                _bGenerateEvent = true;
            }

            m_sStoreValue = Value;
            return _bGenerateEvent;
        }

        /// <summary>
        /// Restores the stored value when it passes validation. When it fails and the field is a
        /// checkbox, the box is set to the opposite of the stored state; other failing values leave
        /// the control as it is.
        /// </summary>
        public void Rollback()
        {
            if (String.IsNullOrEmpty(Validate(m_sStoreValue)))
            {
                Value = m_sStoreValue;
            }
            else if (m_sCtrlType == ControlTypes.Checkbox)
            {
                if (m_sStoreValue == "True")
                {
                    Value = "false";
                }
                else if (m_sStoreValue == "False")
                {
                    Value = "true";
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the value passes, otherwise a localized or configured
        /// message. The built-in check follows the validation type, and the configured rules run
        /// only after it passes.
        /// </summary>
        public String Validate(String sValue)
        {
            String validationError = null;
            String sStart;
            String sEnd;
            sStart = null;
            sEnd = null;
            validationError = "";
            if (m_sValidationType == ValidationTypes.Range)
            {
                // The first and last value list entries, after formula expansion, are the bounds.
                // An empty bound is replaced by the value itself, so that side never fails.
                sStart = ExpandEmbeddedFunctions(m_sValueList[0]).Trim();
                sEnd = ExpandEmbeddedFunctions(m_sValueList[m_sValueList.Count - 1]).Trim();

                if (String.IsNullOrEmpty(sStart))
                {
                    sStart = sValue;
                }
                if (String.IsNullOrEmpty(sEnd))
                {
                    sEnd = sValue;
                }

                if (m_sType == ValueTypes.Numeric)
                {
                    try
                    {
                        Double _d;
                        Double.TryParse(sValue, out _d);

                        if (Convert.ToDouble(sStart) > _d || Convert.ToDouble(sEnd) < _d)
                        {
                            validationError = Localization.LocalizeString(MsgIds.ValidIsOutsideAllowedRange, sValue, sStart, sEnd);
                        }
                    }
                    catch (Exception)
                    {
                        validationError = Localization.LocalizeString(MsgIds.NotAValidValue, sValue);
                    }
                }
                else if (m_sType == ValueTypes.Alphanumeric)
                {
                    // Text ranges use a culture-sensitive comparison: with bounds "A" and "M", "K"
                    // passes and "Z" fails.
                    if (String.Compare(sStart, sValue) > 0 || String.Compare(sEnd, sValue) < 0)
                    {
                        validationError = Localization.LocalizeString(MsgIds.ValidIsOutsideAllowedRange, sValue, sStart, sEnd);
                    }
                }
            }
            // bBadIPAddress stays true only when the value splits on dots into at least four
            // non-empty parts, each an integer from 0 to 255. Empty parts are dropped, so
            // "1..2.3.4" passes, while "1.2.3" fails.
            if (m_sValidationType == ValidationTypes.IPAddress)
            {
                Char[] splitChar = new Char[1];
                splitChar[0] = '.';
                String[] fields = sValue.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                Boolean bBadIPAddress = true;

                if (fields.Length < 4)
                {
                    bBadIPAddress = false;
                }

                foreach (String fieldStr in fields)
                {
                    int fieldInt = 0;
                    if (!int.TryParse(fieldStr, out fieldInt))
                    {
                        bBadIPAddress = false;
                    }
                    else
                    {
                        if (fieldInt < 0 || fieldInt > 255)
                        {
                            bBadIPAddress = false;
                        }
                    }
                }

                if (!bBadIPAddress)
                {
                    validationError = Localization.LocalizeString(MsgIds.NotAValidIPValue, sValue);
                }
            }

            if (String.IsNullOrEmpty(validationError))
            {
                // Configured rules are tried in order, and the first formula that computes to "1"
                // supplies the message.
                foreach (ValidationSettings _settings in m_colValidation)
                {
                    if (FormulaInterpreter.ComputeValue(_settings.sFormula, m_formulaDataProvider, true) == "1")
                    {
                        validationError = _settings.sMessage;
                        break;
                    }

                }
            }
            return validationError;
        }

        public String Validate()
        {
            String _rv = Validate(this.Value);
            return _rv;
        }

        /// <summary>
        /// Joins the messages of every warning rule whose formula computes to "1" with CRLF and
        /// trims the trailing line break. The result is empty when no rule fires.
        /// </summary>
        public String Warning()
        {
            String _rv = null;
            _rv = String.Empty;

            foreach (ValidationSettings _settings in m_colWarning)
            {
                if (FormulaInterpreter.ComputeValue(_settings.sFormula, m_formulaDataProvider, true) == "1")
                {
                    _rv += _settings.sMessage + "\r\n";
                }
            }

            char[] whitespace = new char[] { '\r', '\n' };
            String tmp = _rv.Trim(whitespace);
            return tmp;
        }

        /// <summary>
        /// Rules with an empty formula or an empty message are ignored; AddWarningString follows
        /// the same rule.
        /// </summary>
        public void AddValidationString(String sFormula, String sMessage)
        {
            if (!String.IsNullOrEmpty(sFormula) && !String.IsNullOrEmpty(sMessage))
            {
                m_colValidation.Add(new ValidationSettings(sFormula, sMessage));
            }
        }

        public void AddWarningString(String _formula, String _message)
        {
            if (!String.IsNullOrEmpty(_formula) && !String.IsNullOrEmpty(_message))
            {
                m_colWarning.Add(new ValidationSettings(_formula, _message));
            }
        }

        /// <summary>
        /// Selects all text in a text box before focusing it, so typing replaces the whole value.
        /// </summary>
        public void Highlight()
        {
            if (m_sControl != null)
            {
                if (typeof(LockableTextBox).IsInstanceOfType(m_sControl))
                {
                    ((LockableTextBox)m_sControl).SelectAll();
                }

                m_sControl.Focus();
            }
        }

        /// <summary>
        /// Activates the control through Select.
        /// </summary>
        public void SetFocus()
        {
            if (m_sControl != null)
            {
                m_sControl.Select();
            }
        }

        public override String ToString()
        {
            String _rv = m_sName;
            return _rv;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Expands embedded functions in sData with this field's formula provider.
        /// </summary>
        private String ExpandEmbeddedFunctions(String sData)
        {
            string _rv = DynamicParameterDisplay.ExpandEmbeddedFunctions(sData, m_formulaDataProvider, false);
            return _rv;
        }

        /// <summary>
        /// For Range validation, sets the decimal places, limits and value of a spin control from
        /// the value list bounds and the default. Other validation types leave the control
        /// unchanged.
        /// </summary>
        private void SetSpinProperties(LockableNumericUpDown spinControl)
        {
            int i;
            double dStart;
            double dFinish;
            double dValue;
            String sStart;
            String sEnd;
            sStart = null;
            sEnd = null;

            if (m_sValidationType == ValidationTypes.Range)
            {
                sStart = ExpandEmbeddedFunctions(m_sValueList[0]).Trim();
                sEnd = ExpandEmbeddedFunctions(m_sValueList[m_sValueList.Count - 1]).Trim();

                int iStartPlace = 0;
                int iEndPlace = 0;

                // The decimal places are the digits after the invariant decimal point in either
                // bound, whichever count is larger. Bounds "0.5" and "10.25" give 1 and 2, so 2
                // places.
                i = sStart.IndexOf(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);

                if (-1 < i)
                {
                    iStartPlace = sStart.Length - (i + 1);
                    i = -1;
                }

                i = sEnd.IndexOf(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);

                if (-1 < i)
                {
                    iEndPlace = sEnd.Length - (i + 1);
                    i = -1;
                }

                spinControl.DecimalPlaces = Math.Max(iStartPlace, iEndPlace);

                // Limits and value are set only when both bounds parse and the upper one is
                // larger. Equal or reversed bounds keep the control's current range.
                if ((Double.TryParse(sStart, out dStart) && Double.TryParse(sEnd, out dFinish)) && (dFinish > dStart))
                {
                    // The default is clamped to the range and cut or padded to the range's decimal
                    // places: "3.14159" becomes "3.14" and "3" becomes "3.00". With 0 places,
                    // "3.7" becomes "3", because digits are cut off, not rounded.
                    if (Double.TryParse(Default, out dValue))
                    {
                        if (dValue > dFinish)
                        {
                            dValue = dFinish;
                        }
                        if (dValue < dStart)
                        {
                            dValue = dStart;
                        }

                        Default = dValue.ToString();

                        // Bring the default to the number of decimal places of the range
                        i = Default.IndexOf('.');
                        if (-1 < i && spinControl.DecimalPlaces > 0)
                        {
                            Default = (Default + new String('0', spinControl.DecimalPlaces)).Substring(0, i + spinControl.DecimalPlaces + 1);
                        }
                        else if (spinControl.DecimalPlaces > 0)
                        {
                            Default = Default + "." + new String('0', spinControl.DecimalPlaces);
                        }
                        else if (i >= 0)
                        {
                            Default = Default.Substring(0, i);
                        }
                    }

                    spinControl.Minimum = dStart;
                    spinControl.Maximum = dFinish;

                    if (Double.TryParse(Default, out dValue))
                    {
                       spinControl.Value = dValue;
                    }
                }
            }
        }
        /// <summary>
        /// Converts between psi and the unit held in the "UsedPressureUnits" variable. Only kPa
        /// converts; text that is not a number and other units pass through unchanged. Toward psi
        /// it multiplies by 0.145038, the other way by 6.89476, keeping at most six decimals, so
        /// 100 psi shows as "689.476".
        /// </summary>
        private String FormatPressure(String sPressure, Boolean bToPSI)
        {
            String sTmp = null;
            sTmp = sPressure;
            double dTmp;
            Options.PressureUnits iUnits = Options.PressureUnits.psi;
            int _iTmp;


            // If the variable does not parse as an integer, psi is assumed and nothing is
            // converted.
            string tmpPressureValue = m_formulaDataProvider.GetVariableValue("UsedPressureUnits");
            if (Int32.TryParse(tmpPressureValue, out _iTmp))
            {
                iUnits = (Options.PressureUnits)_iTmp;
            }

            if ((iUnits == Options.PressureUnits.kPa) && Double.TryParse(sPressure, out dTmp))
            {
                if (bToPSI)
                {
                    Double _dTmp;
                    _dTmp = dTmp * 0.145038;
                    sTmp = _dTmp.ToString("0.######");
                }
                else
                {
                    sTmp = (dTmp * 6.89476).ToString("0.######");
                }
            }
            return sTmp;
        }

        /// <summary>
        /// Width in whole pixels of sStr in the control's font, with the measured float truncated.
        /// Each call creates and disposes its own Graphics.
        /// </summary>
        private int GetTextWidth(String sStr, Control ctrl)
        {
            int _rv;
            Graphics oGFX = null;

            oGFX = ctrl.CreateGraphics();

            SizeF strSize = oGFX.MeasureString(sStr, ctrl.Font);
            _rv = (int)strSize.Width;

            if (oGFX != null)
            {
                oGFX.Dispose();
            }
            return _rv;
        }

        /// <summary>
        /// Detects double clicks from separate single-click events. Clicks on the same sender
        /// within 500 ms of each other raise DoubleClick: clicks at 0 and 300 ms do, while at 0 and
        /// 700 ms the first is dropped and they do not.
        /// </summary>
        private void OnMouseClick(Object sender, MouseEventArgs e)
        {
            Exception _exception = null;
            // Exceptions in the body are logged through Tracer and not rethrown, and the epilogue
            // follows in both cases. The other event handlers below use the same pattern.
            Tracer.FunctionPrologue();
            try
            {
                // A click on a different control starts a fresh click history.
                if (oLastClick != sender)
                {
                    oLastClick = sender;
                    listLastClicks = new List<DateTime>();
                }
                DateTime temp;
                DateTime _now = DateTime.Now;
                listLastClicks.Add(_now);

                while (listLastClicks.Count > 0)
                {
                    temp = listLastClicks[0];
                    if ((DateTime.Now - temp).TotalMilliseconds > 500)
                    {
                        listLastClicks.RemoveAt(0);
                    }
                    else
                    {
                        break;
                    }
                }

                // Either two clicks left in the history or one click event that reports more than
                // one click raises DoubleClick.
                if (listLastClicks.Count > 1 || e.Clicks > 1)
                {
                    if (DoubleClick != null)
                    {
                        DoubleClick(this, new EventArgs());
                    }
                }
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Treats a closed drop-down as one left click at (0,0).
        /// </summary>
        private void OnDropDownClosedClick(Object sender, EventArgs e)
        {
            Exception _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                OnMouseClick(sender, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Passes the control's own double-click on as the field's DoubleClick event.
        /// </summary>
        private void OnDoubleClick(Object sender, EventArgs e)
        {
            Exception _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                if (DoubleClick != null)
                {
                    DoubleClick(this, new EventArgs());
                }
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Another ParamField dragged over this one gets the Move effect, while a field dragged
        /// over itself leaves the effect unchanged. Other data goes to the DragOver event with the
        /// container as sender. DragEnter is routed here as well.
        /// </summary>
        private void OnDragOver(Object sender, DragEventArgs e)
        {
            Control container = null;
            Exception _exception = null;
            List<String> sFormats = null;
            _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                container = this.Container;
                if (null != container)
                {
                    sFormats = new List<String>(e.Data.GetFormats());
                    if (sFormats.Contains(typeof(ParamField).FullName))
                    {
                        if ((ParamField)e.Data.GetData(typeof(ParamField)) != this)
                        {
                            e.Effect = DragDropEffects.Move;
                        }
                    }
                    else
                    {
                        if (DragOver != null)
                        {
                            DragOver(container, e);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// A field dropped on another field raises DragDrop with this field as sender, and other
        /// data raises it with the container as sender. A field dropped on itself raises nothing.
        /// </summary>
        private void OnDragDrop(Object sender, DragEventArgs e)
        {
            Control container = null;
            Exception _exception = null;
            List<String> sFormats = null;
            ParamField DraggedField;
            DraggedField = null;
            _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                container = this.Container;
                if (null != container)
                {
                    sFormats = new List<String>(e.Data.GetFormats());
                    if (sFormats.Contains(typeof(ParamField).FullName))
                    {
                        DraggedField = (ParamField)e.Data.GetData(typeof(ParamField));
                        if (DraggedField != this)
                        {
                            if (DragDrop != null)
                            {
                                DragDrop(this, e);
                            }
                        }
                    }
                    else
                    {
                        if (DragDrop != null)
                        {
                            DragDrop(container, e);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// A left press arms a possible drag and records the point in container coordinates, so
        /// moves over the control and the label are compared in one coordinate space.
        /// </summary>
        private void OnMouseDown(Object sender, MouseEventArgs e)
        {
            Control container = null;
            Exception _exception = null;
            _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                if (typeof(Control).IsInstanceOfType(sender))
                {
                    container = this.Container;

                    if (null != container)
                    {
                        if (e.Button == System.Windows.Forms.MouseButtons.Left)
                        {
                            bParamMove = true;
                            Point loc;
                            loc = container.PointToClient(((Control)sender).PointToScreen(e.Location));
                            paramMoveStart = loc;

                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Only moves with the left button held after an armed press are measured.
        /// </summary>
        private void OnMouseMove(Object sender, MouseEventArgs e)
        {
            Control container = null;
            Exception _exception = null;
            _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                if (typeof(Control).IsInstanceOfType(sender))
                {
                    container = this.Container;

                    if (null != container)
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            if (bParamMove == true)
                            {
                                float prevDist;
                                Point loc;

                                loc = container.PointToClient(((Control)sender).PointToScreen((e.Location)));
                                // The drag starts once the pointer is at least 3 px from the press
                                // point: from (10,10), (12,12) is 2.83 away and waits, while
                                // (12,13) is 3.61 away and starts. DoDragDrop returns only when
                                // the drag ends, and the flag is cleared after that.
                                prevDist = (float)Math.Sqrt(Math.Pow((double)loc.X - (double)paramMoveStart.X, 2) + Math.Pow((double)loc.Y - paramMoveStart.Y, 2));

                                if (prevDist >= 3.0)
                                {
                                    container.DoDragDrop(this, DragDropEffects.Move);
                                    bParamMove = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Releasing the button disarms a pending drag.
        /// </summary>
        private void OnMouseUp(Object sender, MouseEventArgs e)
        {
            Exception _exception = null;
            _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                bParamMove = false;
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Raises ParamMouseUp for a mouse-up on the control or the label, with the position in
        /// container coordinates. Without a container, nothing is raised.
        /// </summary>
        private void OnParamMouseUp(Object sender, MouseEventArgs e)
        {
            Exception _exception = null;
            _exception = null;
            Tracer.FunctionPrologue();
            try
            {
                if (this.Container != null)
                {
                    Point loc;
                    loc = this.Container.PointToClient(((Control)sender).PointToScreen(e.Location));
                    if (ParamMouseUp != null)
                    {
                        ParamMouseUp(this, new MouseEventArgs(e.Button, e.Clicks, loc.X, loc.Y, e.Delta));
                    }
                }
            }
            catch (Exception exception)
            {
                _exception = exception;
                Tracer.Exception(_exception);
            }
            Tracer.FunctionEpilogue();

        }
        #endregion

    }
}
