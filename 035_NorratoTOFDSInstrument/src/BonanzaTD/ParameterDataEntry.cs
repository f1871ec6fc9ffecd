/*
 * Provides the modal form for defining one parameter: name, caption, tooltip, value type, default
 * value, discrete or range validation, alignment, lock status, indent, and dependency and enabled
 * formulas. A caller assigns the properties, shows the dialog and reads the properties back after
 * OK; several setters re-apply the current type or validation mode, so ValueType should come
 * before DefaultValue and ValidationType, and AlignWithList before AlignWith. Type and validation
 * selections decide which value-entry controls are visible, and the default value is rewritten to
 * fit them. Text boxes can hold fn(...) formulas: SplitEmbeddedExpression cuts text into plain and
 * fn segments, and SaveFormula, called back by FormulaEditor, writes an edited formula into a text
 * box or the dependency and enabled fields. OnOKClick rejects a renamed parameter that clashes
 * with an align-with entry and checks the dependency formula before closing.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;


namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Class ParameterDataEntry
	/// </summary>
	public partial class ParameterDataEntry : Form
	{
        /// <summary>
        /// Message identifiers that OnOKClick passes to Localization.LocalizeMsgBox to choose the
        /// warning text; the argument array supplies the offending name or the formula error.
        /// </summary>
        private enum MsgIds
        {
            DuplicateNameError = 0,
            DependencyFormulaError
        }

        /// <summary>
        /// Combo box item pairing a display string with its enum value; the combo shows Text
        /// through ToString, and each property getter casts Item back to its own enum type.
        /// </summary>
        private class ListEnumItem
        {
            public Enum Item;
            public string Text;

            public ListEnumItem(string s, Enum i)
            {
                this.Item = i;
                this.Text = s;
            }

            public override string ToString()
            {
                return this.Text;
            }
        }


        /// <summary>
        /// Passed with its CurrentState to every FormulaEditor.FillTree call; when it also
        /// implements IFormulaValueProvider, OnOKClick evaluates the dependency formula against it.
        /// </summary>
        private IMethodEditor m_methodEditor = null;
        /// <summary>
        /// Value list handed in through the ValueList setter; the ValidationType setter reloads the
        /// controls from it, and the ValueList getter replaces it with the combo contents in
        /// discrete mode.
        /// </summary>
        private List<string> m_listValues = null;
        /// <summary>
        /// First non-empty name given to ParameterName; OnOKClick skips the duplicate-name check
        /// while the name still equals it, so a parameter whose own name is in the align-with list
        /// can be saved unchanged.
        /// </summary>
        private string m_sOldName = string.Empty;
        /// <summary>
        /// Flag taken from the constructor and forwarded unchanged to every FormulaEditor.FillTree
        /// call.
        /// </summary>
        private bool m_bSoftEvents = false;
 
        /// <summary>
        /// Appends one ListEnumItem per string from Localization.AllEnumStrings, pairing it with
        /// the enum value LocalizeEnum returns for that string. Items keep that order and existing
        /// items are not cleared, so the constructor's RemoveAt(0) depends on the first string
        /// being the entry it drops.
        /// </summary>
        private void FillComboList(ComboBox list, Type itemType)
        {
            string[] arrEnumStrings = null;
            ListEnumItem[] arrItems = null;

            arrEnumStrings = Localization.AllEnumStrings(itemType);
            arrItems = new ListEnumItem[arrEnumStrings.Length];
            for (int i = 0; i < arrEnumStrings.Length; i++)
            {
                arrItems[i] = new ListEnumItem(
                    arrEnumStrings[i],
                    Localization.LocalizeEnum(itemType, arrEnumStrings[i])
                    );
            }

            list.Items.AddRange(arrItems);
        }

        #region Properties

        /// <summary>
        /// Reads and writes the name text box directly; the getter returns the text exactly as
        /// typed.
        /// </summary>
        public string ParameterName
        {
            get
            {
                string sVResult = textBoxParamName.Text;

                return sVResult;
            }

            set
            {
                // Only the first non-empty assignment is recorded: setting "A" and then "B" leaves
                // m_sOldName at "A", while a first assignment of null or empty lets the next one
                // be recorded.
                if (string.IsNullOrEmpty(m_sOldName))
                    m_sOldName = value;
                textBoxParamName.Text = value;
            }
        }

        public string Caption
        {
            get
            {
                string sVResult = textBoxParamCaption.Text;

                return sVResult;
            }

            set
            {
                textBoxParamCaption.Text = value;
            }
        }

        public string Tooltip
        {
            get
            {
                string sVResult = textBoxParamTooltip.Text;

                return sVResult;
            }

            set
            {
                textBoxParamTooltip.Text = value;
            }
        }

        /// <summary>
        /// Raw text of the default value box; each write raises TextChanged, so
        /// OnParamDefaultValueChanged runs and may rewrite the value.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                string sVResult = textBoxParamDefaultValue.Text;

                return sVResult;
            }

            set
            {
                textBoxParamDefaultValue.Text = value;

                // Re-applies the selected type so the new text is reformatted: with Numeric
                // selected, assigning "5" ends as "5.00" and "abc" as "0.00".
                if(comboBoxParamType.SelectedItem != null)
                    ValueType = (ValueTypes)((ListEnumItem)(comboBoxParamType.SelectedItem)).Item;
            }
        }

        /// <summary>
        /// Getter falls back to Alphanumeric while nothing is selected.
        /// </summary>
        public ValueTypes ValueType
        {
            get
            {
                ValueTypes eVResult = ValueTypes.Alphanumeric;

                if (comboBoxParamType.SelectedItem != null)
                    eVResult = (ValueTypes)((ListEnumItem)(comboBoxParamType.SelectedItem)).Item;

                return eVResult;
            }

            set
            {
                string sVValue = null;

                // Selects the first item whose enum equals value; if none matches, the old
                // selection stays but the formatting below still follows value. Changing the index
                // raises OnParamTypeSelected.
                for (int i=0; i < comboBoxParamType.Items.Count; i++)
                {
                    if ((ValueTypes)((ListEnumItem)comboBoxParamType.Items[i]).Item == value)
                    {
                        comboBoxParamType.SelectedIndex = i;
                        break;
                    }
                }

                // TryParse leaves dnVal at 0 on failure, so "" or "abc" become "0.00" and
                // "3.14159" becomes "3.14".
                if (value == ValueTypes.Numeric)
                {
                    double dnVal = 0d;

                    double.TryParse(textBoxParamDefaultValue.Text, out dnVal);

                    double d = dnVal;

                    textBoxParamDefaultValue.Text = d.ToString("0.00");
                }
                else if (value == ValueTypes.Boolean)
                {
                    // Accepts the localized True string, "TRUE" or "YES" in any case, or exactly
                    // "1"; any other text, such as "0" or "no", becomes the localized False
                    // string.
                    sVValue = Localization.EnumString(BooleanValues.True);

                    if (string.Compare(textBoxParamDefaultValue.Text, sVValue, true) == 0 ||
                        string.Compare(textBoxParamDefaultValue.Text, "TRUE", true) == 0 ||
                        string.Compare(textBoxParamDefaultValue.Text, "YES", true) == 0 ||
                        string.Compare(textBoxParamDefaultValue.Text, "1",false) == 0
                        )
                        textBoxParamDefaultValue.Text = sVValue;
                    else
                        textBoxParamDefaultValue.Text = Localization.EnumString(BooleanValues.False);
                }
            }
        }

        /// <summary>
        /// Getter falls back to Discrete while nothing is selected.
        /// </summary>
        public ValidationTypes ValidationType
        {
            get
            {
                ValidationTypes eVResult = ValidationTypes.Discrete;

                if (comboBoxParamValueType.SelectedItem != null)
                    eVResult = (ValidationTypes)((ListEnumItem)(comboBoxParamValueType.SelectedItem)).Item;

                return eVResult;
            }

            set
            {
                for (int i = 0; i < comboBoxParamValueType.Items.Count; i++)
                {
                    if ((ValidationTypes)((ListEnumItem)comboBoxParamValueType.Items[i]).Item == value)
                    {
                        comboBoxParamValueType.SelectedIndex = i;
                        break;
                    }
                }

                // Every assignment discards the values currently shown and reloads them from
                // m_listValues, so unsaved entries are lost unless ValueList was read first.
                comboBoxParamValueList.Items.Clear();
                comboBoxParamValueList.Text = string.Empty;
                textBoxParamValueRangeFrom.Text = string.Empty;
                textBoxParamValueRangeTo.Text = string.Empty;
            
                // The layout depends on this.ValueType, so the type must already be selected;
                // Boolean parameters fall to the last branch and all value controls are hidden.
                if (this.ValueType != ValueTypes.Boolean && value == ValidationTypes.Discrete)
                {
                    labelParamRangeFrom.Visible = false;
                    labelParamRangeTo.Visible = false;
                    textBoxParamValueRangeFrom.Visible = false;
                    textBoxParamValueRangeTo.Visible = false;
                    comboBoxParamValueList.Visible = true;
                    buttonDeleteOption.Visible = true;

                    if (m_listValues != null)
                        comboBoxParamValueList.Items.AddRange(m_listValues.ToArray());
                }
                else if (this.ValueType != ValueTypes.Boolean && value == ValidationTypes.Range)
                {
                    comboBoxParamValueList.Visible = false;
                    buttonDeleteOption.Visible = false;
                    labelParamRangeFrom.Visible = true;
                    labelParamRangeTo.Visible = true;
                    textBoxParamValueRangeFrom.Visible = true;
                    textBoxParamValueRangeTo.Visible = true;

                    // Only the first two stored values are used, trimmed: ["1 ", " 10", "x"] gives
                    // From "1" and To "10"; a shorter list leaves the missing boxes empty.
                    if (m_listValues != null)
                    {
                        if (m_listValues.Count > 0)
                            textBoxParamValueRangeFrom.Text = m_listValues[0].Trim();
                        if (m_listValues.Count > 1)
                            textBoxParamValueRangeTo.Text = m_listValues[1].Trim();
                    }
                }
                else
                {
                    comboBoxParamValueList.Visible = false;
                    buttonDeleteOption.Visible = false;
                    labelParamRangeFrom.Visible = false;
                    labelParamRangeTo.Visible = false;
                    textBoxParamValueRangeFrom.Visible = false;
                    textBoxParamValueRangeTo.Visible = false;
                }
            }
        }

        /// <summary>
        /// Returns the values in the shape the current validation mode uses.
        /// </summary>
        public List<string> ValueList
        {
            get
            {
                List<string> listVResult = null;

                if (this.ValidationType == ValidationTypes.Range)
                {
                    // Range mode always yields exactly two entries, From then To, untrimmed and
                    // possibly empty.
                    listVResult = new List<string>(new string[] { textBoxParamValueRangeFrom.Text, textBoxParamValueRangeTo.Text });
                }
                else
                {
                    // Discrete mode rebuilds m_listValues from the combo items and returns that
                    // same list object, so a later read replaces the field with a new list.
                    m_listValues = new List<string>(comboBoxParamValueList.Items.Count);

                    for (int i = 0; i < comboBoxParamValueList.Items.Count; i++)
                        m_listValues.Add(comboBoxParamValueList.Items[i].ToString());

                    listVResult = m_listValues;
                }

                return listVResult;
            }

            set
            {
                // Stores the caller's list reference and, if a validation type is selected,
                // re-runs the ValidationType setter so the controls show the new values; otherwise
                // they appear once ValidationType is set.
                m_listValues = value;

                if (comboBoxParamValueType.SelectedItem != null)
                    ValidationType = (ValidationTypes)((ListEnumItem)(comboBoxParamValueType.SelectedItem)).Item;
            }
        }

        /// <summary>
        /// Getter falls back to Left while nothing is selected; the setter leaves the selection
        /// unchanged when no item matches.
        /// </summary>
        public AlignTypes Alignment
        {
            get
            {
                AlignTypes eVResult = AlignTypes.Left;

                if (comboBoxParamAlignment.SelectedItem != null)
                    eVResult = (AlignTypes)((ListEnumItem)(comboBoxParamAlignment.SelectedItem)).Item;

                return eVResult;    
            }

            set
            {
                for (int i = 0; i < comboBoxParamAlignment.Items.Count; i++)
                {
                    if ((AlignTypes)(comboBoxParamAlignment.Items[i] as ListEnumItem).Item == value)
                    {
                        comboBoxParamAlignment.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Getter copies the current items into a new string array; these items also serve as the
        /// set of names OnOKClick checks for duplicates.
        /// </summary>
        public string[] AlignWithList
        {
            get
            {
                string[] arrVResult = null;

                arrVResult = new string[comboBoxParamAlignWith.Items.Count];
                comboBoxParamAlignWith.Items.CopyTo(arrVResult, 0);

                return arrVResult;
            }

            set
            {
                string sSelItem = null;
                int iIndex = 0;

                // Remembers the selected text so it survives the refill: with "P2" selected and a
                // new list ["P1", "P2"], index 1 is reselected; if the text is gone, nothing is
                // selected.
                sSelItem = ( comboBoxParamAlignWith.SelectedItem == null ? string.Empty : comboBoxParamAlignWith.SelectedItem.ToString());

                comboBoxParamAlignWith.Items.Clear();
                comboBoxParamAlignWith.Items.AddRange(value);

                if (!string.IsNullOrEmpty(sSelItem))
                {
                    iIndex = comboBoxParamAlignWith.Items.IndexOf(sSelItem);

                    if (iIndex >= 0)
                        comboBoxParamAlignWith.SelectedIndex = iIndex;
                }
            }
        }

        /// <summary>
        /// Getter yields an empty string when nothing is selected.
        /// </summary>
        public string AlignWith
        {
            get
            {
                string sVResult = null;

                sVResult = string.Empty;

                if (comboBoxParamAlignWith.SelectedItem != null)
                    sVResult = comboBoxParamAlignWith.SelectedItem.ToString(); ;

                return sVResult;
            }

            set
            {
                // Searches only the items already loaded, so AlignWithList must be set first; a
                // value not in the list leaves the previous selection in place.
                int iIndex = comboBoxParamAlignWith.Items.IndexOf(value);

                if (iIndex >= 0)
                    comboBoxParamAlignWith.SelectedIndex = iIndex;
            }
        }

        /// <summary>
        /// Dependency formula text; OnDependencyFormulaClick edits it and OnOKClick evaluates it
        /// before accepting the dialog.
        /// </summary>
        public string Dependency
        {
            get
            {
                string sVResult = textBoxDependency.Text;

                return sVResult;
            }

            set
            {
                textBoxDependency.Text = value;
            }
        }

        /// <summary>
        /// Enabled formula text as a string, edited through OnEnabledFormulaClick.
        /// </summary>
        public string IsEnabled
        {
            get
            {
                string sVResult = textBoxEnabled.Text;

                return sVResult;
            }

            set
            {
                textBoxEnabled.Text = value;
            }
        }

        /// <summary>
        /// Getter falls back to UnlockTypeCode.Default while nothing is selected; the setter leaves
        /// the selection unchanged when no item matches.
        /// </summary>
        public ParamField.UnlockTypeCode IsLocked
        {
            get
            {
                ParamField.UnlockTypeCode eVResult = ParamField.UnlockTypeCode.Default;

                if (comboBoxLockedUnlocked.SelectedItem != null)
                    eVResult = (ParamField.UnlockTypeCode)((ListEnumItem)(comboBoxLockedUnlocked.SelectedItem)).Item;

                return eVResult;
            }

            set
            {
                for (int i = 0; i < comboBoxLockedUnlocked.Items.Count; i++)
                {
                    if ((ParamField.UnlockTypeCode)(comboBoxLockedUnlocked.Items[i] as ListEnumItem).Item == value)
                    {
                        comboBoxLockedUnlocked.SelectedIndex = i;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// The decimal-to-int cast truncates toward zero, so a control value of 2.7 reads as 2.
        /// </summary>
        public int Indent
        {
            get
            {
                int iVResult = (int)this.numericUpDownIndent.Value;

                return iVResult;
            }

            set
            {
                // Assigned without clamping; the designer limits the control's maximum to 9.
                decimal d = (decimal)value;

                this.numericUpDownIndent.Value = d;
            }
        }

        #endregion

        #region Constructor


        /// <summary>
        /// Options passed to each FormulaEditor this form creates.
        /// </summary>
        private Options m_options = null;

        /// <summary>
        /// Builds the controls, localizes them, wires one shared context menu to three text boxes
        /// and fills the enum combo boxes; any failure disposes the half-built form and rethrows.
        /// </summary>
        public ParameterDataEntry(
            IMethodEditor methodeditor,
            Options opt,
            [MarshalAs(UnmanagedType.U1)] bool bEvents)
        {
            int iContMenuIndex = 0;

            try
            {
                m_sOldName = string.Empty;
                m_bSoftEvents = bEvents;

                InitializeComponent();

                // Localizes the controls before the combo boxes are filled, so the enum entries
                // come only from Localization.AllEnumStrings and LocalizeEnum.
                Localization.Localize(this, toolTips);

                // Tracks the index of the item just added so it can be named. The final order is 0
                // insert, 1 separator, 2 cut, 3 copy, 4 paste, 5 delete, 6 select all, 7
                // separator, 8 Cancel; OnMouseUpMenuCheck enables items by these fixed indexes, so
                // reordering needs matching changes there.
                iContMenuIndex = 0;

                ContextMenuStrip cm = new System.Windows.Forms.ContextMenuStrip();

                //build popupmenu
                //for Textfield
                cm.Items.Add("Insert expression", null, this.OnMenuInsertExpression);
                cm.Items[iContMenuIndex++].Name = "mnuInsert";

                cm.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                iContMenuIndex++;

                cm.Items.Add("Cut", null, this.OnMenuCutText);
                cm.Items[iContMenuIndex++].Name = "mnuCut";

                cm.Items.Add("Copy", null, this.OnMenuCopyText);
                cm.Items[iContMenuIndex++].Name = "mnuCopy";

                cm.Items.Add("Paste", null, this.OnMenuPasteText);
                cm.Items[iContMenuIndex++].Name = "mnuPaste";

                cm.Items.Add("Delete", null, this.OnMenuDeleteText);
                cm.Items[iContMenuIndex++].Name = "mnuDelete";

                cm.Items.Add("Select all", null, this.OnMenuSelectAllText);
                cm.Items[iContMenuIndex++].Name = "mnuSelectAll";

                cm.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                iContMenuIndex++;

                // Has no click handler; choosing it only closes the menu.
                cm.Items.Add("Cancel");

                //for text field
                textBoxParamTooltip.ContextMenuStrip = cm;
                // All three boxes share the same menu; the box an item acts on travels in its Tag,
                // which OnMouseUpMenuCheck sets, so the handlers act on whichever box last
                // received a mouse-up.
                textBoxParamTooltip.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUpMenuCheck);
                textBoxParamValueRangeFrom.ContextMenuStrip = cm;
                textBoxParamValueRangeFrom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUpMenuCheck);
                textBoxParamValueRangeTo.ContextMenuStrip = cm;
                textBoxParamValueRangeTo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUpMenuCheck);


                m_methodEditor = methodeditor;
                m_options = opt;

                FillComboList(comboBoxParamAlignment, typeof(AlignTypes));

                FillComboList(comboBoxParamType, typeof(ValueTypes));
                // The first ValueTypes entry is dropped from the type list, so the ValueType
                // setter can never select it.
                comboBoxParamType.Items.RemoveAt(0); //Remove "Not defined" type
                FillComboList(comboBoxParamValueType, typeof(ValidationTypes));

                FillComboList(comboBoxLockedUnlocked, typeof(ParamField.UnlockTypeCode));
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        #endregion

        #region Event handlers

        #region Menu Event Handlers

        /// <summary>
        /// Finds the fn(...) segment under the selection of the box carried in the menu item's Tag,
        /// takes its inner formula and opens FormulaEditor on it with that box as the key, so
        /// SaveFormula writes the result back into the same box.
        /// </summary>
        public void OnMenuInsertExpression(object sender, EventArgs e)
        {
            string[] arrExpressionWord = null;
            string sFormulaString = null;
            int iWordPos = 0;
            int iStartWordIndex = -1;
            int iEndWordIndex = -1;
            int iStartPos = 0;
            int iEndPos = 0;

            arrExpressionWord = null;

            FormulaEditor dlgFormulaEditor = null;

            try
            {
                if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag is TextBox)
                {
                    TextBox TargetTextBox = (sender as ToolStripMenuItem).Tag as TextBox;
                    sFormulaString = string.Empty;

                    arrExpressionWord = SplitEmbeddedExpression(TargetTextBox.Text);

                    if (arrExpressionWord != null && arrExpressionWord.Length > 0)
                    {
                        iStartPos = TargetTextBox.SelectionStart;
                        // Index of the last selected character; with an empty selection it is one
                        // less than the caret, so a caret inside a segment still matches that
                        // segment.
                        iEndPos = iStartPos + TargetTextBox.SelectionLength - 1;

                        iWordPos = 0;
                        iStartWordIndex = -1;
                        iEndWordIndex = -1;
                        // Maps both ends to segments by summing lengths. For "a fn(x+1) b" split
                        // into "a ", "fn(x+1)", " b", a caret at 4 gives start 4 and end 3, both
                        // in segment 1, which spans positions 2 to 8.
                        for (int i = 0; i < arrExpressionWord.Length; i++)
                        {
                            if (iStartPos >= iWordPos && iStartPos < iWordPos + arrExpressionWord[i].Length)
                            {
                                iStartWordIndex = i;
                            }

                            if (iEndPos >= iWordPos && iEndPos < iWordPos + arrExpressionWord[i].Length)
                            {
                                iEndWordIndex = i;
                            }

                            iWordPos += arrExpressionWord[i].Length;
                        }

                        if (iStartWordIndex >= 0 && iEndWordIndex >= 0)
                        {
                            for (int i = iStartWordIndex; i <= iEndWordIndex; i++)
                            {
                                // Strips "fn(" and the closing ")": "fn(x+1)" has length 7, so
                                // Substring(3, 3) gives "x+1". If the selection spans several
                                // calls the last one wins; with none the editor opens empty.
                                if (arrExpressionWord[i].StartsWith("fn(") && arrExpressionWord[i].EndsWith(")"))
                                {
                                    sFormulaString = arrExpressionWord[i].Substring(3, arrExpressionWord[i].Length - 4);
                                }
                            }
                        }
                    }

                    dlgFormulaEditor = new FormulaEditor(m_options);
                    dlgFormulaEditor.ShowTriggers = false;
                    dlgFormulaEditor.SaveFormulaMethod = new FormulaEditor.SaveFormulaInvoker(SaveFormula);
                    dlgFormulaEditor.FillTree(m_methodEditor, m_methodEditor.CurrentState, TargetTextBox, sFormulaString, m_bSoftEvents);
                    dlgFormulaEditor.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Copies the selection to the clipboard and rebuilds Text without it. The length check
        /// also keeps an empty string away from Clipboard.SetText, which rejects it.
        /// </summary>
        public void OnMenuCutText(object sender, EventArgs e)
        {
            try
            {
                if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag is TextBox)
                {
                    TextBox CurrenTextBox = (sender as ToolStripMenuItem).Tag as TextBox;
                    string sText = null;

                    if (CurrenTextBox.SelectionStart >= 0 && CurrenTextBox.SelectionLength > 0)
                    {
                        sText = CurrenTextBox.Text;
                        sText = sText.Substring(CurrenTextBox.SelectionStart, CurrenTextBox.SelectionLength);
                        Clipboard.SetText(sText);

                        sText = CurrenTextBox.Text;
                        sText = sText.Substring(0, CurrenTextBox.SelectionStart) +
                            sText.Substring(CurrenTextBox.SelectionStart + CurrenTextBox.SelectionLength);
                        CurrenTextBox.Text = sText;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Copies the selected characters to the clipboard and leaves the text unchanged.
        /// </summary>
        public void OnMenuCopyText(object sender, EventArgs e)
        {
            try
            {
                if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag is TextBox)
                {
                    TextBox CurrenTextBox = (sender as ToolStripMenuItem).Tag as TextBox;
                    string sText = null;

                    if (CurrenTextBox.SelectionStart >= 0 && CurrenTextBox.SelectionLength > 0)
                    {
                        sText = CurrenTextBox.Text;
                        sText = sText.Substring(CurrenTextBox.SelectionStart, CurrenTextBox.SelectionLength);
                        Clipboard.SetText(sText);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Replaces the selection, or inserts at the caret, with the clipboard text: "abcd" with
        /// start 1 and length 2 plus clipboard "X" becomes "aXd".
        /// </summary>
        public void OnMenuPasteText(object sender, EventArgs e)
        {
            try
            {
                if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag is TextBox &&
                    Clipboard.ContainsText())
                {
                    TextBox CurrenTextBox = (sender as ToolStripMenuItem).Tag as TextBox;
                    string sText = null;
                    int iEndPos = 0;

                    sText = CurrenTextBox.Text;
                    iEndPos = CurrenTextBox.SelectionStart;
                    if (CurrenTextBox.SelectionLength > 0)
                        iEndPos += CurrenTextBox.SelectionLength;

                    sText = sText.Substring(0, CurrenTextBox.SelectionStart) + Clipboard.GetText() +
                        sText.Substring(iEndPos);
                    CurrenTextBox.Text = sText;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Removes the selected characters by rebuilding Text, without touching the clipboard.
        /// </summary>
        public void OnMenuDeleteText(object sender, EventArgs e)
        {
            try
            {
                if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag is TextBox)
                {
                    TextBox CurrenTextBox = (sender as ToolStripMenuItem).Tag as TextBox;
                    string sText = null;

                    if (CurrenTextBox.SelectionStart >= 0 && CurrenTextBox.SelectionLength > 0)
                    {
                        sText = CurrenTextBox.Text;
                        sText = sText.Substring(0, CurrenTextBox.SelectionStart) +
                            sText.Substring(CurrenTextBox.SelectionStart + CurrenTextBox.SelectionLength);
                        CurrenTextBox.Text = sText;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Selects the whole text of the box carried in the item's Tag.
        /// </summary>
        public void OnMenuSelectAllText(object sender, EventArgs e)
        {
            try
            {
                if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag is TextBox)
                {
                    TextBox CurrenTextBox = (sender as ToolStripMenuItem).Tag as TextBox;

                    CurrenTextBox.SelectAll();
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Runs on mouse-up in each box that owns the shared menu, before the menu can act.
        /// </summary>
        public void OnMouseUpMenuCheck(object sender, MouseEventArgs e)
        {
            TextBox CurrenTextBox = (TextBox)sender;
            // Stamps the box into every item's Tag, separators included, so the click handlers
            // know their target.
            foreach (ToolStripItem t in CurrenTextBox.ContextMenuStrip.Items)
            {
                t.Tag = sender;
            }

            // Cut, Copy and Delete need a non-empty selection and Paste needs text on the
            // clipboard. Select All is disabled when the whole text is already selected, which
            // includes an empty box (start 0, length 0). Insert expression and Cancel stay
            // enabled.
            CurrenTextBox.ContextMenuStrip.Items[2].Enabled = (CurrenTextBox.SelectionStart >= 0 && CurrenTextBox.SelectionLength > 0 ? 
                true : false); //Cut
            CurrenTextBox.ContextMenuStrip.Items[3].Enabled = (CurrenTextBox.SelectionStart >= 0 && CurrenTextBox.SelectionLength > 0 ? 
                true : false); //Copy
            CurrenTextBox.ContextMenuStrip.Items[4].Enabled = Clipboard.ContainsText(); //Paste
            CurrenTextBox.ContextMenuStrip.Items[5].Enabled = (CurrenTextBox.SelectionStart >= 0 && CurrenTextBox.SelectionLength > 0 ? 
                true : false); //Delete
            CurrenTextBox.ContextMenuStrip.Items[6].Enabled = (CurrenTextBox.SelectionStart == 0 && CurrenTextBox.SelectionLength == CurrenTextBox.Text.Length ? 
                false : true); //Select All
        }

        #endregion //#region Menu Event Handlers

        /// <summary>
        /// Cuts text into segments that are either plain text or one whole fn(...) call with
        /// balanced parentheses, keeping quoted text intact; callers locate the selection by
        /// summing segment lengths. Null or empty input returns an empty array.
        /// </summary>
        public string[] SplitEmbeddedExpression(string sData)
        {
            string sCurrentString = null;
            int iFindPos = 0;
            string sWord = null;
            List<string> lsResult = null;
            int iStartIndex = 0;
            int iEndIndex = 0;
            int iNestlevel = 0;

            sCurrentString = null;

            lsResult = new List<string>();
            sCurrentString = string.Empty;
            while (!string.IsNullOrEmpty(sData))
            {
                iStartIndex = sData.IndexOf("fn(");

                if (iStartIndex < 0)
                {
                    sCurrentString += sData;
                    sData = "";
                    break;
                }

                // Проверка наличия вложеного выражения в скобках функции
                // Функции не разделяются
                iEndIndex = iStartIndex;
                // If a quote comes before the next "fn(", text up to its matching quote is kept as
                // plain text, so "fn(" inside quotes is not a call. Example: "'fn(' fn(a)" yields
                // "'fn(' " and "fn(a)". An unclosed quote makes the rest plain text.
                iFindPos = sData.IndexOfAny(new Char[] { '\'', '\"' });
                if (iFindPos >= 0 && iFindPos < iStartIndex)
                {
                    iEndIndex = sData.IndexOf(sData[iFindPos], iFindPos + 1);
                    if (iEndIndex < 0)
                    {
                        sCurrentString += sData;
                        sData = "";
                        break;
                    }

                    sCurrentString += sData.Substring(0, iEndIndex + 1);
                    sData = sData.Substring(iEndIndex + 1);
                    continue;
                }
                //Проверка закончена

                sCurrentString += sData.Substring(0, iStartIndex);
                // Skips past "fn(" so the scan below starts inside the call at nesting depth 1.
                sData = sData.Substring(iStartIndex + 3);
                sWord = "";

                // Scans token by token: "(" deepens, ")" closes a level, and a quote jumps to its
                // matching quote so parentheses inside strings don't count. Each step appends the
                // text up to and including the found character.
                iNestlevel = 1;
                while (iNestlevel > 0 && !string.IsNullOrEmpty(sData))
                {
                    iFindPos = sData.IndexOfAny(new Char[] { '\'', '\"', '(', ')' });
                    if (iFindPos < 0)
                    {
                        sWord += sData;
                        sData = "";
                        break;
                    }
                    if (sData[iFindPos] == '(')
                    {
                        iNestlevel++;
                    }
                    else if (sData[iFindPos] == ')')
                    {
                        iNestlevel--;
                    }
                    else
                    {
                        iFindPos = sData.IndexOf(sData[iFindPos], iFindPos + 1);
                        if (iFindPos < 0)
                        {
                            sWord += sData;
                            sData = "";
                            break;
                        }
                    }

                    sWord += sData.Substring(0, iFindPos + 1);
                    sData = sData.Substring(iFindPos + 1);
                }

                // On balanced exit the word ends with the call's own ")", which is trimmed before
                // it is re-added. For "fn(f(1))" the scan collects "f(1))", trimmed to "f(1)",
                // giving the segment "fn(f(1))".
                if (iNestlevel == 0)
                {
                    sWord = sWord.Substring(0, sWord.Length-1);
                    if (!string.IsNullOrEmpty(sCurrentString))
                        lsResult.Add(sCurrentString);
                    lsResult.Add("fn(" + sWord + ")");
                    sCurrentString = string.Empty;
                }
                else
                {
                    // Reached only when the text ran out inside an unclosed call; the call is
                    // still emitted as a segment with a ")" added, and scanning ends.
                    if (!string.IsNullOrEmpty(sCurrentString))
                        lsResult.Add(sCurrentString);
                    lsResult.Add("fn(" + sWord + ")");
                    sCurrentString = string.Empty;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(sCurrentString))
                lsResult.Add(sCurrentString);

            string[] arrsVResult = lsResult.ToArray();
            return arrsVResult;
        }

        /// <summary>
        /// Callback FormulaEditor invokes with the key it was given. A TextBox key means the
        /// formula replaces the selected fn segment, or is inserted at the selection, with spaces
        /// around it; the string keys set the dependency or enabled box outright; any other key is
        /// ignored.
        /// </summary>
        public void SaveFormula(object objKey, string sVResult)
        {
            string[] arrExpressionWord = null;
            string sCurExpression = null;
            string sLeftExpr = null;
            int iWordPos = 0;
            int iStartWordIndex = -1;
            int iEndWordIndex = -1;
            int iStartPos = 0;
            int iEndPos = 0;

            sCurExpression = null;
            arrExpressionWord = null;
            sLeftExpr = null;

            if (objKey is TextBox)
            {
                TextBox TargetTextBox = objKey as TextBox;
                iStartPos = TargetTextBox.SelectionStart;
                int iLen = TargetTextBox.SelectionLength;
                sCurExpression = string.Empty;

                arrExpressionWord = SplitEmbeddedExpression(TargetTextBox.Text);

                if (arrExpressionWord != null && arrExpressionWord.Length > 0)
                {
                    // Same segment lookup as OnMenuInsertExpression: for "a fn(x) b" with the
                    // caret at 4, both ends fall in segment 1.
                    iEndPos = iStartPos + TargetTextBox.SelectionLength - 1;

                    iWordPos = 0;
                    iStartWordIndex = -1;
                    iEndWordIndex = -1;
                    for (int i = 0; i < arrExpressionWord.Length; i++)
                    {
                        if (iStartPos >= iWordPos && iStartPos < iWordPos + arrExpressionWord[i].Length)
                        {
                            iStartWordIndex = i;
                        }

                        if (iEndPos >= iWordPos && iEndPos < iWordPos + arrExpressionWord[i].Length)
                        {
                            iEndWordIndex = i;
                        }

                        iWordPos += arrExpressionWord[i].Length;
                    }

                    // A caret at the very end lies in no segment, because positions are checked
                    // strictly below each segment's end, so the last segment is used.
                    if (iStartPos == TargetTextBox.Text.Length)
                        iStartWordIndex = arrExpressionWord.Length - 1;

                    if (iStartWordIndex >= 0 && iEndWordIndex >= 0)
                    {
                        iWordPos = 0;
                        // Rebuilds the text without the selected part. A plain start segment keeps
                        // its text before the caret; an fn start segment is dropped whole and the
                        // insert point moves to its start. Segments after the end are kept.
                        for (int i = 0; i < arrExpressionWord.Length; i++)
                        {
                            if (i < iStartWordIndex)
                            {
                                sCurExpression += arrExpressionWord[i];
                            }
                            else if (i == iStartWordIndex)
                            {
                                if (!arrExpressionWord[i].StartsWith("fn("))
                                    sCurExpression += arrExpressionWord[i].Substring(0, iStartPos - iWordPos);
                                else
                                    iStartPos = iWordPos;
                            }

                            if (i > iStartWordIndex && i < iEndWordIndex)
                            {
                                iLen -= arrExpressionWord[i].Length;
                            }

                            // For a plain end segment, keeps the characters after the selection:
                            // "hello world" with "lo w" selected keeps "hel" and "orld".
                            if (i == iEndWordIndex && !arrExpressionWord[i].StartsWith("fn("))
                                sCurExpression += arrExpressionWord[i].Substring(iEndPos + 1 - iWordPos);
                            else if (i > iEndWordIndex)
                                sCurExpression += arrExpressionWord[i];

                            iWordPos += arrExpressionWord[i].Length;
                        }
                    }
                    else if (iStartWordIndex == 0 && iEndWordIndex < 0)
                    {
                        sCurExpression = TargetTextBox.Text;
                    }
                }

                // Splits at the insert point. In the "a fn(x) b" example with formula "y", the
                // kept text "a  b" splits at 2 into "a " and " b", giving "a fn(y) b".
                sLeftExpr = sCurExpression.Substring(0, iStartPos);
                sCurExpression = sCurExpression.Substring(iStartPos);

                // Adds a separating space only when needed: "abc" with the caret at the end
                // becomes "abc fn(y)", and empty text becomes just "fn(y)".
                if (!string.IsNullOrEmpty(sLeftExpr) && !sLeftExpr.EndsWith(" "))
                    sLeftExpr += " ";

                sLeftExpr = sLeftExpr + "fn(" + sVResult + ")";

                if (!string.IsNullOrEmpty(sCurExpression))
                {
                    if (!sCurExpression.StartsWith(" "))
                        sLeftExpr += " ";
                    sLeftExpr += sCurExpression;
                }

                TargetTextBox.Text = sLeftExpr;
            }
            else if(objKey is string)
            { 
                // These keys are the literals OnDependencyFormulaClick and OnEnabledFormulaClick
                // pass to FillTree; the comparison is exact and case-sensitive.
                if (string.Compare(objKey.ToString(), "Parameters.Dependency") == 0)
                {
                    textBoxDependency.Text = sVResult;
                }
                else if (string.Compare(objKey.ToString(), "Parameters.Enabled") == 0)
                {
                    textBoxEnabled.Text = sVResult;
                }
            }
        }

        /// <summary>
        /// Removes the selected discrete value; the default value is not re-checked against the
        /// shortened list until it next changes.
        /// </summary>
        void OnDeleteOptionClick(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();

			try
			{
                if (comboBoxParamValueList.SelectedItem != null)
				    comboBoxParamValueList.Items.Remove(comboBoxParamValueList.SelectedItem);
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Runs when the parameter type changes. Boolean hides every validation control, including
		/// the validation type selector; other types show the controls for the current validation
		/// mode. The default value is re-normalized last, once visibility is final.
		/// </summary>
		void OnParamTypeSelected(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();

			try
			{
				if ( this.ValueType == ValueTypes.Boolean )
				{
					labelParamRangeFrom.Visible = false;
					labelParamRangeTo.Visible = false;
					textBoxParamValueRangeFrom.Visible = false;
					textBoxParamValueRangeTo.Visible = false;
                    comboBoxParamValueType.Visible = false;
                    comboBoxParamValueList.Visible = false;
                    buttonDeleteOption.Visible = false;
                    labelParamValues.Visible = false;
                }
                else
                {
                    comboBoxParamValueType.Visible = true;
                    labelParamValues.Visible = true;

                    if ( this.ValidationType == ValidationTypes.Discrete )
                    {
                        comboBoxParamValueList.Visible = true;
                        buttonDeleteOption.Visible = true;
                        labelParamRangeFrom.Visible = false;
                        labelParamRangeTo.Visible = false;
                        textBoxParamValueRangeFrom.Visible = false;
                        textBoxParamValueRangeTo.Visible = false;
                    }
                    else
                    {
                        comboBoxParamValueList.Visible = false;
                        buttonDeleteOption.Visible = false;
                        labelParamRangeFrom.Visible = true;
                        labelParamRangeTo.Visible = true;
                        textBoxParamValueRangeFrom.Visible = true;
                        textBoxParamValueRangeTo.Visible = true;
                    }
                    // Called after the visibility is set, so its mismatch checks find nothing to
                    // toggle and it leaves the layout as set here.
                    OnParamValueTypeSelected(sender,e);
                }
                OnParamDefaultValueChanged(sender,e);
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Switches between the list and the range boxes only when the visible controls disagree
		/// with the selected mode, using the list's visibility as the marker. Unlike the
		/// ValidationType setter, it neither clears nor reloads values.
		/// </summary>
		void OnParamValueTypeSelected(object sender, EventArgs e)
		{
			Tracer.FunctionPrologue();

			try
			{
				if ( this.ValidationType == ValidationTypes.Discrete )
				{
					if ( this.ValueType != ValueTypes.Boolean && comboBoxParamValueList.Visible == false )
					{
						labelParamRangeFrom.Visible = false;
						labelParamRangeTo.Visible = false;
						textBoxParamValueRangeFrom.Visible = false;
						textBoxParamValueRangeTo.Visible = false;
						comboBoxParamValueList.Visible = true;
						buttonDeleteOption.Visible = true;
					}
				}
				else if ( comboBoxParamValueList.Visible == true )
				{
					labelParamRangeFrom.Visible = true;
					labelParamRangeTo.Visible = true;
					textBoxParamValueRangeFrom.Visible = true;
					textBoxParamValueRangeTo.Visible = true;
					comboBoxParamValueList.Visible = false;
					buttonDeleteOption.Visible = false;
				}
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Enter with non-empty text adds that text as a new discrete value unless an equal item
		/// already exists; a duplicate leaves both the list and the typed text as they are.
		/// </summary>
		void OnParamValueListKeyDown(object sender, KeyEventArgs e)
		{
			int index;

			Tracer.FunctionPrologue();

			try
			{
				if ( e.KeyCode == Keys.Return && string.IsNullOrEmpty(comboBoxParamValueList.Text) == false )
				{
					e.Handled = true;

					index = comboBoxParamValueList.Items.IndexOf(comboBoxParamValueList.Text);
					if ( index < 0 )
					{
						comboBoxParamValueList.Items.Add(comboBoxParamValueList.Text);
						comboBoxParamValueList.Text = string.Empty;

						// The list now has at least one item, so Items[0] exists; a default that
						// is not exactly an item is replaced by the first item.
						index = comboBoxParamValueList.Items.IndexOf(textBoxParamDefaultValue.Text);
						if ( index < 0 )
							textBoxParamDefaultValue.Text = comboBoxParamValueList.Items[0].ToString();
					}
				}
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Opens FormulaEditor on the current dependency text with the key "Parameters.Dependency",
		/// which SaveFormula uses to write the result back into the dependency box.
		/// </summary>
		void OnDependencyFormulaClick(object sender, EventArgs e)
		{
			FormulaEditor dialog = null;
			Exception exc = null;
			string sInput = null;

			dialog = null;

			Tracer.FunctionPrologue();

			try
			{
				sInput = textBoxDependency.Text;

				dialog = new FormulaEditor(m_options);
				dialog.ShowTriggers = false;
                dialog.SaveFormulaMethod = new FormulaEditor.SaveFormulaInvoker(SaveFormula);
                dialog.FillTree(m_methodEditor, m_methodEditor.CurrentState, @"Parameters.Dependency", sInput, m_bSoftEvents);
                dialog.ShowDialog(this);
			}
			catch (Exception ex)
			{
				exc = ex;
				Tracer.Exception(exc);
			}

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Same as the dependency button, but with the key "Parameters.Enabled", so the result
		/// lands in the enabled box.
		/// </summary>
		void OnEnabledFormulaClick(object sender, EventArgs e)
		{
			FormulaEditor dialog = null;
			Exception exc = null;
			string sInput = null;

			dialog = null;

			Tracer.FunctionPrologue();

			try
			{
				sInput = textBoxEnabled.Text;

				dialog = new FormulaEditor(m_options);
                dialog.ShowTriggers = false;
                dialog.SaveFormulaMethod = new FormulaEditor.SaveFormulaInvoker(SaveFormula);
                dialog.FillTree(m_methodEditor, m_methodEditor.CurrentState, @"Parameters.Enabled", sInput, m_bSoftEvents);
				dialog.ShowDialog(this);
			}
			catch (Exception ex)
			{
				exc = ex;
				Tracer.Exception(exc);
			}

			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Runs on every change to the default value text and after type changes. Each write it
		/// makes raises TextChanged again, so it re-runs on its own output, which it leaves
		/// unchanged.
		/// </summary>
		private void OnParamDefaultValueChanged(object sender, EventArgs e)
		{
			double dValue;

			Tracer.FunctionPrologue();

			try
			{
				// With the discrete list shown, the default must start one of the items: for items
				// "Low" and "High", typing "Hi" is kept, "X" becomes "Low", and empty text is kept
				// because every item starts with "". An empty list clears the default.
				if ( comboBoxParamValueList.Visible == true )
				{
					if ( comboBoxParamValueList.Items.Count == 0 )
						textBoxParamDefaultValue.Text = string.Empty;
					else
					{
						int i;

						for ( i = 0; i < comboBoxParamValueList.Items.Count; i++ )
						{
							if ( comboBoxParamValueList.Items[i].ToString().StartsWith(textBoxParamDefaultValue.Text) )
								break;
						}

						if ( i == comboBoxParamValueList.Items.Count )
							textBoxParamDefaultValue.Text = comboBoxParamValueList.Items[0].ToString();
					}
				}
				else if ( this.ValueType == ValueTypes.Numeric )
				{
					// Unparseable numeric text, including an empty box, becomes "0.0".
					if ( double.TryParse(textBoxParamDefaultValue.Text, out dValue) == false )
						textBoxParamDefaultValue.Text = "0.0";
				}
				else if ( this.ValueType == ValueTypes.Boolean )
				{
					// Matching is by prefix and case-insensitive, so "t", "y" and even empty text
					// become the localized True string; exactly "1" also counts as true, and
					// everything else becomes the localized False string.
					if (
							Localization.EnumString(BooleanValues.True).StartsWith(textBoxParamDefaultValue.Text, StringComparison.InvariantCultureIgnoreCase) ||
							("True").StartsWith(textBoxParamDefaultValue.Text, StringComparison.InvariantCultureIgnoreCase) ||
							("Yes").StartsWith(textBoxParamDefaultValue.Text, StringComparison.InvariantCultureIgnoreCase) ||
							textBoxParamDefaultValue.Text == "1"
						)
						textBoxParamDefaultValue.Text = Localization.EnumString(BooleanValues.True);
					else
						textBoxParamDefaultValue.Text = Localization.EnumString(BooleanValues.False);
				}
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}

			Tracer.FunctionEpilogue();
		}

        /// <summary>
        /// Closes the dialog with OK only when the checks pass; the OK button has no DialogResult
        /// of its own. Each warning leaves the dialog open for correction, and an exception is only
        /// traced.
        /// </summary>
        void OnOKClick(object sender, EventArgs e)
        {
            string sError = null;
            object[] arrpVal = null;

            Tracer.FunctionPrologue();

            try
            {
                // A new name that matches an align-with entry is rejected, while an unchanged name
                // (still m_sOldName) is not checked: renaming to "P2" when "P2" is listed warns,
                // but keeping "P1" passes.
                if (textBoxParamName.Text != m_sOldName && comboBoxParamAlignWith.Items.Contains(textBoxParamName.Text))
                {
                    arrpVal = new object[]{textBoxParamName.Text};
                        Localization.LocalizeMsgBox(this,MsgIds.DuplicateNameError, MessageBoxButtons.OK, MessageBoxIcon.Warning, arrpVal);
                }
                else if (!string.IsNullOrEmpty(textBoxDependency.Text) && m_methodEditor is IFormulaValueProvider)
                {
                    // A non-empty return from ComputeValue is treated as the error text to show;
                    // an empty return accepts the formula. The check is skipped when the
                    // dependency box is empty or the editor doesn't implement
                    // IFormulaValueProvider.
                    sError = FormulaInterpreter.ComputeValue(textBoxDependency.Text, (IFormulaValueProvider)m_methodEditor, false);

                    if (!string.IsNullOrEmpty(sError))
                    {
                        arrpVal = new object[] { sError };
                        Localization.LocalizeMsgBox(this, MsgIds.DependencyFormulaError, MessageBoxButtons.OK, MessageBoxIcon.Warning, arrpVal);
                    }
                    else
                    {
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }

            catch (Exception exc)
            {
                Tracer.Exception(exc);
            }

            Tracer.FunctionEpilogue();
        }

        #endregion Event handlers
	}
}
