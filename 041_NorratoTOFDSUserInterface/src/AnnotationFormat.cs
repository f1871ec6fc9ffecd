/*
 * Edits annotation text as RTF in a rich text box, with macros embedded as braced tokens of the
 * form {Name:ValueType:Format:Left|Right}. Moving the selection runs OnSelectionChanged, which
 * widens the selection to a surrounding token, loads the token's four fields into the combo boxes
 * and macro alignment buttons, and records the token's start and length in the text box Tag. The
 * format, value type and macro alignment handlers then rewrite the selected token in place,
 * reselect it and raise FormatChanged, while text edits raise ValueChanged. While the code itself
 * changes the selection, the control values or the RTF, the handlers that would react to that
 * change are detached and reattached afterwards.
 */
namespace Norrato.TOFDS.UserInterface
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;

    // Encapsulates the full rtf format of the annotation text with the added intelligence
    // of macro values and the formatting information necessary to translate the macro to
    // a real value where relevant.
    public partial class AnnotationFormat : UserControl
    {
        public AnnotationFormat()
        {
            // The initial combo selections are made before their SelectedIndexChanged handlers are
            // attached, so that setting the macro combo's index does not run OnMacroSelected and
            // insert a token into the empty text box.
            InitializeComponent();

            // Set up the initial combo box selections
            this.comboBoxMacroFormat.SelectedIndex = 0;
            this.comboBoxMacro.SelectedIndex = 0;
            this.comboBoxValueType.SelectedIndex = 0;

            // Wire up UI component event handlers
            this.comboBoxMacroFormat.SelectedIndexChanged += new EventHandler(this.OnMacroFormatSelected);
            this.comboBoxMacro.SelectedIndexChanged += new EventHandler(this.OnMacroSelected);
            this.comboBoxValueType.SelectedIndexChanged += new EventHandler(this.OnValueTypeSelected);
            this.richTextBoxModel.TextChanged += new EventHandler(OnTextChanged);
        }

        /// <summary>
        /// ValueChanged follows user text edits but not assignments through Rtf; FormatChanged is
        /// raised by each macro and alignment handler even when no token was rewritten;
        /// AnnotationLostFocus is raised with null event args.
        /// </summary>
        public event EventHandler ValueChanged;
        public event EventHandler FormatChanged;
        public event EventHandler AnnotationLostFocus;

        //Helper properties to allow easy comms with the macros combo box
        public string[] Macros
        {
            // Removes at most one leading '{' and one trailing '}' from each item, so "{RT}" is
            // returned as "RT".
            get
            {
                List<string> lMacros = new List<string>();

                foreach (object obj in comboBoxMacro.Items)
                {
                    string sMacro = obj.ToString();
                    if (sMacro[0] == '{')
                        sMacro = sMacro.Substring(1);
                    if (sMacro[sMacro.Length - 1] == '}')
                        sMacro = sMacro.Substring(0, sMacro.Length - 1);
                    lMacros.Add(sMacro);
                }
                return lMacros.ToArray();
            }

            // Clears the list and wraps each name in whatever braces it lacks, so "RT" and "{RT}"
            // both become "{RT}"; a null array just leaves the list empty.
            set
            {
                comboBoxMacro.Items.Clear();
                if (value != null)
                {
                    foreach (string sMacro in value)
                    {
                        string sConfiguedMacro = sMacro;
                        if (sConfiguedMacro[0] != '{')
                            sConfiguedMacro = '{' + sConfiguedMacro;
                        if (sConfiguedMacro[sConfiguedMacro.Length - 1] != '}')
                            sConfiguedMacro += '}';
                        comboBoxMacro.Items.Add(sConfiguedMacro);
                    }
                }
            }
        }

        // Container articulation properties
        public string Rtf
        {
            get 
            { 
                return this.richTextBoxModel.Rtf; 
            }

            // OnTextChanged is detached for the assignment so that loading RTF does not raise
            // ValueChanged, and the finally block reattaches it even if the assignment throws;
            // removing a freshly built delegate works because delegates compare equal by target
            // and method.
            set
            {
                try
                {
                    this.richTextBoxModel.TextChanged -= new EventHandler(this.OnTextChanged);
                    this.richTextBoxModel.Rtf = value;
                }
                finally
                {
                    this.richTextBoxModel.TextChanged += new System.EventHandler(this.OnTextChanged);
                }
            }
        }

        /// <summary>
        /// Starts true to match the designer layout, in which the macro controls are visible and
        /// the text box sits below two rows of controls.
        /// </summary>
        private bool m_bShowMacros = true;

        // Allows us to expose/hide macros.  If macros are visible, it is assumed that the
        // user is formatting annotation headers.  If macros are hidden, it is assumed
        // that the user is formatting annotations.
        public bool ShowMacros
        {
            get
            {
                return m_bShowMacros;
            }
            set
            {
                // The early return matters because the height change is relative: each real toggle
                // moves the text box by 27 pixels (y 56 to 29) and grows or shrinks it by the same
                // 27, the row freed by the macro combo boxes, so applying the same value twice
                // would drift the layout.
                if (m_bShowMacros != value)
                {
                    m_bShowMacros = value;
                    comboBoxMacroFormat.Visible = value;
                    comboBoxMacro.Visible = value;
                    comboBoxValueType.Visible = value;
                    panel1.Visible = value;

                    if (value)
                    {
                        this.panel2.Anchor = AnchorStyles.Right | AnchorStyles.Top;
                        this.panel2.Location = new Point(145, 27);
                        this.richTextBoxModel.Location = new Point(1, 56);
                        this.richTextBoxModel.Height -= 27;
                    }
                    else
                    {
                        this.panel2.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                        this.panel2.Location = new Point(1, 3);
                        this.richTextBoxModel.Location = new Point(1, 29);
                        this.richTextBoxModel.Height += 27;
                    }
                }
            }
        }

        private void OnTextChanged(object sender, System.EventArgs e)
        {
            if (this.ValueChanged != null)
                this.ValueChanged(this, e);
        }

        /// <summary>
        /// Set only by a right-button press inside the text box and cleared on release or when the
        /// mouse leaves, so a right release opens the font dialog only if the press also started
        /// there.
        /// </summary>
        private bool bMouseDown = false;

        // Handle right click on editor area to allow change of font and colour
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                bMouseDown = true;
        }
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // The font dialog is seeded with the selection's current colour and font; on OK both
            // are applied to the selection, and the flag is cleared whatever the outcome.
            if (bMouseDown && e.Button == MouseButtons.Right)
            {
                FontDialog flg = new FontDialog
                {
                    ShowApply = false,
                    ShowColor = true,
                    ShowEffects = true,
                    Color = this.richTextBoxModel.SelectionColor,
                    Font = this.richTextBoxModel.SelectionFont
                };

                if (DialogResult.OK == flg.ShowDialog(this))
                {
                    this.richTextBoxModel.SelectionColor = flg.Color;
                    this.richTextBoxModel.SelectionFont = flg.Font;
                }
            }
            bMouseDown = false;
        }
        private void OnMouseLeave(object sender, System.EventArgs e)
        {
            bMouseDown = false;
        }

        private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            // Suspend event handlers
            bool bEnableMacroControls = false;

            // Setting the selection and the combo and radio values below would otherwise re-enter
            // this handler and make the macro handlers rewrite the token while it is being read.
            this.richTextBoxModel.SelectionChanged -= new EventHandler(this.OnSelectionChanged);
            comboBoxMacro.SelectedIndexChanged -= new EventHandler(this.OnMacroSelected);
            comboBoxMacroFormat.SelectedIndexChanged -= new EventHandler(this.OnMacroFormatSelected);
            comboBoxValueType.SelectedIndexChanged -= new EventHandler(this.OnValueTypeSelected);
            radioButtonMacroAlignLeft.CheckedChanged -= new EventHandler(this.OnMacroAlignChanged);
            radioButtonMacroAlignRight.CheckedChanged -= new EventHandler(this.OnMacroAlignChanged);

            // Attempt to analyse the selection
            int iLength = this.richTextBoxModel.SelectionLength;
            int iStart = this.richTextBoxModel.SelectionStart;

            // Cleared first so OnMacroAlignChanged acts only on a token found by this pass.
            this.richTextBoxModel.Tag = null;
            // If the nearest '{' before the caret lies after the nearest '}', the caret is inside
            // a token, so the start moves back to that '{' and the length grows by the distance
            // moved.
            if (iStart > 0 && this.richTextBoxModel.Text.LastIndexOf('{', iStart - 1) > this.richTextBoxModel.Text.LastIndexOf('}', iStart - 1))
            {
                iLength += iStart - this.richTextBoxModel.Text.LastIndexOf('{', iStart - 1);
                iStart = this.richTextBoxModel.Text.LastIndexOf('{', iStart - 1);
            }

            if (iStart >= 0 && iStart < this.richTextBoxModel.Text.Length && this.richTextBoxModel.Text[iStart] == '{')
            {
                // When the next '}' after the selection end comes before the next '{', or no
                // further '{' exists, the end is extended through that '}'. For "Area
                // {PeakArea:Absolute:0.00:Left} end" with the caret at 10, the start moves to 5
                // and the closing brace at 33 gives a length of 1 + 28 = 29.
                if ((this.richTextBoxModel.Text.IndexOf('{', iStart + iLength) > this.richTextBoxModel.Text.IndexOf('}', iStart + iLength))
                    || (this.richTextBoxModel.Text.IndexOf('{', iStart + iLength) < 0 && this.richTextBoxModel.Text.IndexOf('}', iStart + iLength) >= 0))
                    iLength = 1 + (this.richTextBoxModel.Text.IndexOf('}', iStart + iLength) - iStart); //Correct end macro delimiter when selection overlaps with the end of the macro.
                if (iLength > 0 && this.richTextBoxModel.Text[iStart] == '{' && this.richTextBoxModel.Text[iStart + iLength - 1] == '}')
                {
                    // RemoveEmptyEntries drops empty fields, so a token such as "{RT::0:Left}"
                    // yields three parts and is rejected by the count check below.
                    string[] sSubStrings = this.richTextBoxModel.Text.Substring(iStart + 1, iLength - 2).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                    // Requires exactly four fields, a name listed in the macro combo and a listed
                    // value type; the alignment must be Left or Right, while the format field is
                    // not checked against its list.
                    if (sSubStrings.Length == 4 && comboBoxMacro.Items.Contains('{' + sSubStrings[0] + '}') && comboBoxValueType.Items.Contains(sSubStrings[1]))
                    {
                        if (sSubStrings[3] == "Left" || sSubStrings[3] == "Right")
                        {
                            this.comboBoxValueType.SelectedItem = sSubStrings[1];
                            this.comboBoxMacroFormat.SelectedItem = sSubStrings[2];
                            if (sSubStrings[3] == "Left")
                                this.radioButtonMacroAlignLeft.Checked = true;
                            else
                                this.radioButtonMacroAlignRight.Checked = true;
                            bEnableMacroControls = true;

                            // Read back by OnMacroAlignChanged, which rewrites this span rather
                            // than whatever the selection is at that time.
                            this.richTextBoxModel.Tag = new KeyValuePair<int, int>(iStart, iLength); //Store for subsequent changes to the macro alignment

                            // The whole token is selected so the format and value type handlers,
                            // which work from the current selection, see a span bounded by braces.
                            this.richTextBoxModel.SelectionStart = iStart;
                            this.richTextBoxModel.SelectionLength = iLength;
                        }
                    }
                }
            }
            
            // Value type, format and macro alignment stay disabled unless a valid token is
            // selected; the macro combo is left enabled so a new token can be inserted at any
            // caret.
            this.comboBoxValueType.Enabled = bEnableMacroControls;
            this.comboBoxMacroFormat.Enabled = bEnableMacroControls;
            this.panel1.Enabled = bEnableMacroControls;

            // The paragraph alignment buttons mirror the selection; their CheckedChanged handler
            // stays attached, so a change here reapplies that same alignment and raises
            // FormatChanged.
            if (this.richTextBoxModel.SelectionAlignment == HorizontalAlignment.Left)
                this.radioButtonAlignLeft.Checked = true;
            else if (this.richTextBoxModel.SelectionAlignment == HorizontalAlignment.Center)
                this.radioButtonAlignCentre.Checked = true;
            else if (this.richTextBoxModel.SelectionAlignment == HorizontalAlignment.Right)
                this.radioButtonAlignRight.Checked = true;

            // Revive event handlers
            this.richTextBoxModel.SelectionChanged += new EventHandler(this.OnSelectionChanged);
            comboBoxMacro.SelectedIndexChanged += new EventHandler(this.OnMacroSelected);
            comboBoxMacroFormat.SelectedIndexChanged += new EventHandler(this.OnMacroFormatSelected);
            comboBoxValueType.SelectedIndexChanged += new EventHandler(this.OnValueTypeSelected);
            radioButtonMacroAlignLeft.CheckedChanged += new EventHandler(this.OnMacroAlignChanged);
            radioButtonMacroAlignRight.CheckedChanged += new EventHandler(this.OnMacroAlignChanged);
        }

        private void OnMacroSelected(object sender, System.EventArgs e)
        {
            // Try to store current location to restore at the end
            int iStart = this.richTextBoxModel.SelectionStart;
            if (this.comboBoxMacro.SelectedIndex >= 0)
            {
                string sDataMacro = this.comboBoxMacro.SelectedItem.ToString();

                // Strips the combo item's braces and appends the current value type, format and
                // macro alignment, so "{PeakArea}" with Absolute, "0" and Left is written as
                // "{PeakArea:Absolute:0:Left}", replacing any selected text.
                sDataMacro = sDataMacro.Substring(1, sDataMacro.Length - 2);
                sDataMacro = sDataMacro  + ':' + this.comboBoxValueType.SelectedItem.ToString()
                         + ':' + this.comboBoxMacroFormat.SelectedItem.ToString() + ':';
                if ( this.radioButtonMacroAlignLeft.Checked )
                    sDataMacro += "Left";
                else
                    sDataMacro += "Right";
                this.richTextBoxModel.SelectedText = '{' + sDataMacro + '}';

                this.richTextBoxModel.SelectionStart = iStart;
                this.richTextBoxModel.SelectionLength = sDataMacro.Length;
            }
            this.richTextBoxModel.Focus();

            if (this.FormatChanged != null)
                this.FormatChanged(this, e);
        }

        /// <summary>
        /// Sets the paragraph alignment of the selection according to which button raised the
        /// event.
        /// </summary>
        private void OnAlignChanged(object sender, System.EventArgs e)
        {
            if (sender == this.radioButtonAlignLeft)
                this.richTextBoxModel.SelectionAlignment = HorizontalAlignment.Left;
            else if (sender == this.radioButtonAlignCentre)
                this.richTextBoxModel.SelectionAlignment = HorizontalAlignment.Center;
            else if (sender == this.radioButtonAlignRight)
                this.richTextBoxModel.SelectionAlignment = HorizontalAlignment.Right;

            if (this.FormatChanged != null)
                this.FormatChanged(this, e);
        }

        private void OnMacroAlignChanged(object sender, System.EventArgs e)
        {
            // Does nothing to the text when Tag is null, that is when the last selection pass
            // found no valid token.
            if (this.richTextBoxModel.Tag != null)
            {
                int iStart = ((KeyValuePair<int, int>)this.richTextBoxModel.Tag).Key;
                int iLength = ((KeyValuePair<int, int>)this.richTextBoxModel.Tag).Value;

                if (this.richTextBoxModel.Text[iStart] == '{' && this.richTextBoxModel.Text[iStart + iLength - 1] == '}')
                {
                    string sMacro = this.richTextBoxModel.Text.Substring(iStart + 1, iLength - 2);
                    string[] sSubStrings = sMacro.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (this.comboBoxMacro.Items.Contains('{' + sSubStrings[0] + '}'))
                    {
                        // Keeps the name, value type and format fields and replaces only the
                        // alignment; the new token is written over the current selection, which
                        // OnSelectionChanged set to the stored span.
                        sMacro = '{' + sSubStrings[0] + ':' + sSubStrings[1] + ':' + sSubStrings[2] + ':';
                        if (this.radioButtonMacroAlignLeft.Checked)
                            sMacro += "Left}";
                        else
                            sMacro += "Right}";

                        this.richTextBoxModel.SelectedText = sMacro;
                        this.richTextBoxModel.SelectionStart = iStart;
                        this.richTextBoxModel.SelectionLength = sMacro.Length;
                    }
                }
            }
            this.richTextBoxModel.Focus();

            if (this.FormatChanged != null)
                this.FormatChanged(this, e);
        }

        private void OnMacroFormatSelected(object sender, System.EventArgs e)
        {
            // Try to store current location to restore at the end
            int iStart = this.richTextBoxModel.SelectionStart;
            int iLength = this.richTextBoxModel.SelectionLength;

            // Works only when the current selection starts with '{' and ends with '}', as after
            // OnSelectionChanged has selected a whole token.
            if (iLength > 0 && this.richTextBoxModel.Text[iStart] == '{' && this.richTextBoxModel.Text[iStart + iLength - 1] == '}')
            {
                string sMacro = this.richTextBoxModel.Text.Substring(iStart + 1, iLength - 2);
                string[] sSubStrings = sMacro.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (this.comboBoxMacro.Items.Contains('{' + sSubStrings[0] + '}'))
                {
                    // Replaces the third field, so "{RT:Absolute:0:Right}" with "0.000" becomes
                    // "{RT:Absolute:0.000:Right}"; reselecting with the new token's length (21
                    // grows to 25) keeps the selection aligned for the next change.
                    sMacro = '{' + sSubStrings[0] + ':' + sSubStrings[1]
                            + ':' + this.comboBoxMacroFormat.SelectedItem.ToString()
                            + ':' + sSubStrings[3] + '}';
                    this.richTextBoxModel.SelectedText = sMacro;
                    this.richTextBoxModel.SelectionStart = iStart;
                    this.richTextBoxModel.SelectionLength = sMacro.Length;
                }
            }
            this.richTextBoxModel.Focus();

            if (this.FormatChanged != null)
                this.FormatChanged(this, e);
        }

        private void OnValueTypeSelected(object sender, System.EventArgs e)
        {
            // Try to store current location to restore at the end
            int iStart = this.richTextBoxModel.SelectionStart;
            int iLength = this.richTextBoxModel.SelectionLength;

            // Same selection rule as OnMacroFormatSelected.
            if (iLength > 0 && this.richTextBoxModel.Text[iStart] == '{' && this.richTextBoxModel.Text[iStart + iLength - 1] == '}')
            {
                string sMacro = this.richTextBoxModel.Text.Substring(iStart + 1, iLength - 2);
                string[] sSubStrings = sMacro.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (this.comboBoxMacro.Items.Contains('{' + sSubStrings[0] + '}'))
                {
                    // Replaces only the second field with the chosen value type, keeping name,
                    // format and alignment, then reselects the rewritten token.
                    sMacro = '{' + sSubStrings[0] + ':' + this.comboBoxValueType.SelectedItem.ToString()
                           + ':' + sSubStrings[2] + ':' + sSubStrings[3] + '}';
                    this.richTextBoxModel.SelectedText = sMacro;
                    this.richTextBoxModel.SelectionStart = iStart;
                    this.richTextBoxModel.SelectionLength = sMacro.Length;
                }
            }
            this.richTextBoxModel.Focus();

            if (this.FormatChanged != null)
                this.FormatChanged(this, e);
        }

        private void OnAnnotationLostFocus(object sender, EventArgs e)
        {
            // Subscribers receive null event args and must not rely on them.
            if (this.AnnotationLostFocus != null)
                this.AnnotationLostFocus(this, null);
        }
    }
}
