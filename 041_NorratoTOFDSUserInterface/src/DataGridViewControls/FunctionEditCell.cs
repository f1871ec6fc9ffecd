using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface.DataGridViewControls
{
    /// <summary>
    /// The function editing column - essentially unmodified other than to 
    /// make the cells of the grid use the function editing.
    /// </summary>
    public class FunctionEditColumn : DataGridViewCopyRolloverCellColumn
    {
        /// <summary>
        /// default constructor inherited from DataGridViewCopyRolloverCellColumn
        /// </summary>
        public FunctionEditColumn()
        {
            // Every cell in this column is a FunctionEditCell.
            CellTemplate = new FunctionEditCell();
        }
    }
    
    /// <summary>
    /// provided to allow extentions to implement CellTemplates using 
    /// the function editor.
    /// This is the class used to provide cell and formula values and 
    /// their correct types.
    /// </summary>
    public class FunctionEditCellValue
    {
        /// <summary>
        /// rewrites a formula
        /// </summary>
        public virtual string Value
        { 
            // The base value is empty, not function-editable and read-only, and its setter
            // discards input. A plain instance therefore blocks editing both in the grid and in
            // the bar.
            get { return ""; }
            set { } 
        }

        /// <summary>
        /// rewrites text in the cell
        /// </summary>
        public virtual string Text
        {
            get{ return "";}
        }

        /// <summary>
        /// used to specify what appears in the tooltip for a particular cell
        /// </summary>
        public virtual string ToolTip
        {
            get { return ""; }
        }

        /// <summary>
        /// returns a string to be shown in the function edit toolbar/highlighted cell
        /// </summary>
        public virtual string Key
        {
            get { return ""; }
        }

        /// <summary>
        /// specifies whether a function edit cell has is editable
        /// </summary>
        public virtual Boolean FunctionEditable
        {
            get { return false; }
        }

        /// <summary>
        /// specifies if the cell has read-only text
        /// </summary>
        public virtual Boolean ReadOnly
        {
            get { return true;}
        }
    }

    /// <summary>
    /// A DataGridView cell containing a formula that is editable in the function edit box
    /// </summary>
    public class FunctionEditCell : DataGridViewCopySelectCell
    {
        /// <summary>
        /// basic construction
        /// </summary>
        public FunctionEditCell()
        {
        }

        /// <summary>
        /// Prepares the number columns for data entry to preload the control with the current value
        /// </summary>
        public override void InitializeEditingControl(int _rowIndex, object _initialFormattedValue, DataGridViewCellStyle _dataGridViewCellStyle)
        {
            base.InitializeEditingControl(_rowIndex, _initialFormattedValue, _dataGridViewCellStyle);
            // This cast depends on EditType returning the text box editing control.
            DataGridViewTextBoxEditingControl dummyControl = (DataGridViewTextBoxEditingControl)this.DataGridView.EditingControl;

            if (this.Value == null)
            {
                // FunctionEditCellValue does not override ToString, so an empty cell's editor
                // starts with the type's full name.
                dummyControl.Text = DefaultNewRowValue.ToString();
            }
            else
            {
                // A value of any other type leaves the text the base class already put in the
                // editor.
                if (this.Value is FunctionEditCellValue)
                {
                    dummyControl.Text = ((FunctionEditCellValue)this.Value).Value;
                }
            }
        }

        /// <summary>
        /// Allows formattedValue to be parsed and the underlying value to be rewritten in formula form.
        /// </summary>
        /// <param name="_formattedValue">the value to be parsed</param>
        /// <param name="_cellStyle">the style of the cell to allow the implementer to 
        /// wiegh the importance (possibly) of the formatting.</param>
        /// <returns></returns>
        public override object ParseFormattedValue(object _formattedValue, DataGridViewCellStyle _cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter _valueTypeConverter)
        {
            // The current value object is changed in place and returned, not replaced. A null
            // value throws when a string arrives, and a non-string input returns it unchanged.
            FunctionEditCellValue val = (FunctionEditCellValue)this.Value;

            if((_formattedValue as String) != null)
            {
                val.Value = (_formattedValue as String);
            }

            return val;
        }

        /// <summary>
        /// override to ensure the cell edit control type is TextBoxEditControl
        /// </summary>
        public override Type EditType
        {
            get{ return typeof(DataGridViewTextBoxEditingControl); }
        }

        /// <summary>
        /// override to make sure that the type returned from cell edit is FunctionEditCellValue
        /// or a derived type.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                if (this.Value != null)
                {
                    // The type follows the stored object, so a derived value passes the grid's
                    // value-type check.
                    return this.Value.GetType();
                }
                else
                {
                    return DefaultNewRowValue.GetType();
                }
            }
        }

        /// <summary>
        /// return a string - the formatted value type.
        /// </summary>
        public override Type FormattedValueType
        {
            get{ return typeof(String); }
        }

        /// <summary>
        /// returns a FunctionEditCellValue of null text
        /// </summary>
        public override object DefaultNewRowValue
        {
            // Each read builds a new instance, so new rows never share one value object.
            get{ return new FunctionEditCellValue(); }
        }
    }
}
