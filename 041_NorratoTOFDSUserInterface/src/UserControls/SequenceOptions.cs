/*
 * Lets the user edit a list of additional comment columns, each a title plus a String or Number
 * type, in a grid, and stores the whole list as one encoded string in a hidden text box registered
 * as a user configuration option. InitialiseGridView decodes that string with
 * BuildAdditionCommentColumns to fill the grid. ApplyChanges encodes the grid rows back into the
 * text box before the base class applies its changes. OnEventCellValueChanged handles delete,
 * insert and title edits, keeps at least one row, and shows the insert button only on the last
 * row. Both methods detach the handler while they change rows, then re-attach it and recompute the
 * height.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class SequenceOptions : ConfigurationOptions
    {
        #region Nested Types

        private enum MsgIds
        {
	        SequenceOptionsCaption
        }

        public enum GlobalConfigurableItems
        {
            AdditionalComments,
        }

        public enum AdditionalCommentTypes
        {
            String,
            Number
        }

        private enum AdditionalCommentHeaders
        {
            Delete,
            Insert,
            Title,
            CommentType
        }

        #endregion

        private string m_optionsCaption;

        public SequenceOptions()
        {
            m_optionsCaption = Localization.LocalizeString(MsgIds.SequenceOptionsCaption);

            InitializeComponent();
            Localization.Localize(this, toolTips);

            // The hidden text box carries the encoded column list. InitialiseGridView decodes
            // whatever Text it holds at this point, and InvalidateControls decodes it again later.
            AddConfigOption(tbAdditionalCommentColumns, GlobalConfigurableItems.AdditionalComments, ConfigurationOptionType.User);

            InitialiseGridView();
        }
        public override string Category
        {
            get 
            {
                if (Preferences.SingleInstrumentTypeName == "Norrato.TOFDS.Instrument.SEPHAutoSampler")
                    return "";
                else
                    return m_optionsCaption;
            }

        }

        public override int Order
        {
            get
            {
                return 10400;
            }
        }

        /// <summary>
        ///  Get default values for all options.
        /// </summary>
        public static Dictionary<Enum, object> DefaultValues(ConfigurationOptionType type)
        {
            Dictionary<Enum, object> values = new Dictionary<Enum, object>();

            // Only the User type has a default. An empty string decodes to zero columns, so the
            // grid then starts with a single blank row.
            if(type == ConfigurationOptionType.User)
                values.Add(GlobalConfigurableItems.AdditionalComments, string.Empty);


            return values;
        }

        public override void ApplyChanges()
        {
            string commentColumns = string.Empty;
            // Indices 2 and 3 are the Title and CommentType columns, matching the
            // AdditionalCommentHeaders order. For example, rows ("Batch", Number) and ("", String)
            // encode to "<comment><title>Batch<type>Number", because blank or whitespace-only
            // titles are skipped.
            for(int i = 0; i < gridAdditionalComments.RowCount; i++)
            {
                object[] rowVals = gridAdditionalComments.Row(i).Values;      
                string title = rowVals[2].ToString();
                string commentType = string.Empty;
                // Rows built from saved data hold an EnumItemHolder in this cell, while rows added
                // with the insert button hold a plain string, so both forms are handled.
                if (rowVals[3] is EnumItemHolder)
                    commentType = ((EnumItemHolder)rowVals[3]).Item.ToString();
                else
                    commentType = rowVals[3].ToString();

                if (title.Trim() != string.Empty)
                    commentColumns += string.Format("<comment><title>{0}<type>{1}", title, commentType);
            }
            tbAdditionalCommentColumns.Text = commentColumns;
            base.ApplyChanges();
        }

        public static List<AdditionalCommentColumn> BuildAdditionCommentColumns(string _commentColumns)
        {
            List<AdditionalCommentColumn> columns = new List<AdditionalCommentColumn>();

            // RemoveEmptyEntries drops the empty piece before the first "<comment>", and pieces
            // not starting with "<title>" are ignored. For example,
            // "<comment><title>Batch<type>Number" gives the single piece
            // "<title>Batch<type>Number", which yields title "Batch" and type "Number".
            string[] commentStrings = _commentColumns.Split(new string[] { "<comment>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in commentStrings)
            {
                if (s.StartsWith("<title>"))
                {
                    string title = s.Substring("<title>".Length);
                    // Each piece that starts with "<title>" must contain "<type>". Otherwise
                    // IndexOf returns -1 and the Substring call throws.
                    int splitIndex = title.IndexOf("<type>");
                    title = title.Substring(0, splitIndex);
                    splitIndex = s.IndexOf("<type>");
                    string type = s.Substring(splitIndex, s.Length - splitIndex);
                    // TrimStart removes any leading characters from the set of characters in
                    // "<type>", not the literal prefix. This leaves "Number" and "String" intact
                    // because their first letters are not in that set.
                    type = type.TrimStart("<type>".ToCharArray());
                    AdditionalCommentColumn newColumn = new AdditionalCommentColumn()
                        {
                            Title = title,
                            Type = (type == AdditionalCommentTypes.Number.ToString() ? AdditionalCommentTypes.Number : AdditionalCommentTypes.String)
                        };
                    columns.Add(newColumn);
                }
            }
            return columns;
        }

        private void InitialiseGridView()
        {
            //Create Grid Columns
            ComboBox commentType = new ComboBox();
            commentType.DropDownStyle = ComboBoxStyle.DropDownList;
            TextBox value = new TextBox();
            value.TextAlign = HorizontalAlignment.Left;
            value.MinimumSize = new Size(150, 20);
            Button plus = new Button();
            plus.MaximumSize = new System.Drawing.Size(20, 20);
            plus.MinimumSize = new System.Drawing.Size(20, 20);

            //Initialise Grid View
            gridAdditionalComments.CellValueChanged -= OnEventCellValueChanged;
            // The handler was detached just above so the rows added here do not fire
            // OnEventCellValueChanged. The finally block re-attaches it even if the build throws.
            try
            {
                #region Configure Grid
                // Clearing first makes a rebuild from InvalidateControls replace the rows instead
                // of appending to them.
                gridAdditionalComments.ClearRows();
                gridAdditionalComments.HeaderFont = new Font(gridAdditionalComments.Font, FontStyle.Bold);
                gridAdditionalComments.LockEnabled = false;
                gridAdditionalComments.Headers = Localization.AllEnumStrings(typeof(AdditionalCommentHeaders));
                // The same Button instance is the template for both the Delete and Insert columns.
                // The four templates follow the Delete, Insert, Title, CommentType order that
                // OnEventCellValueChanged casts column indexes to.
                gridAdditionalComments.Cols = new Control[]{plus, plus, value, commentType};
                gridAdditionalComments.AltCols = new Control[4];
                List<EnumItemHolder> commentTypes = GetCommentTypes();
                #endregion

                List<AdditionalCommentColumn> commentColumns = BuildAdditionCommentColumns(tbAdditionalCommentColumns.Text);
                int i = 0;
                foreach (AdditionalCommentColumn column in commentColumns)
                {
                    EnumItemHolder itemHolder = null;
                    foreach (EnumItemHolder enumHolder in commentTypes)
                    {
                        // Decoded types are only String or Number, and GetCommentTypes supplies
                        // both, so a holder is always found here.
                        if (column.Type == (AdditionalCommentTypes)enumHolder.Item)
                        {
                            itemHolder = enumHolder;
                            break;
                        }
                    }
                    // The insert button starts hidden on every row and is shown again only for the
                    // last row, after the loop.
                    GridUsingFlow.GridRow rowNumber = gridAdditionalComments.AddRow(String.Format("Row{0:D}", i), new object[] { "X", "▼", column.Title, itemHolder });
                    rowNumber.Controls[3].Items = commentTypes.ToArray();
                    rowNumber.Controls[1].Visible = false;
                    i++;
                }

                //There has to be at least one additional Comment row initialised;
                if (gridAdditionalComments.RowCount == 0)
                {
                    // An empty list gets one blank row with both buttons hidden, so this row
                    // cannot be deleted. Its insert button appears once a title is typed.
                    GridUsingFlow.GridRow rowNumber = gridAdditionalComments.AddRow(String.Format("Row{0:D}", 0), new object[] { "X", "▼", string.Empty, commentTypes[0] });
                    rowNumber.Controls[3].Items = commentTypes.ToArray();
                    rowNumber.Controls[1].Visible = false;
                    rowNumber.Controls[0].Visible = false;
                }
                else
                    gridAdditionalComments.Row(gridAdditionalComments.RowCount - 1).Controls[1].Visible = true;
            }
            finally
            {
                Height = CalculateGridHeight();
                gridAdditionalComments.CellValueChanged += OnEventCellValueChanged;
            }
        }
        
        public override void InvalidateControls()
        {
           // Rebuilding from the text box discards any grid edits not yet written by ApplyChanges.
           InitialiseGridView();
        }
        private int CalculateGridHeight()
        {
            int height = 0;

            int headerHeight = Math.Max(13, gridAdditionalComments.HeaderHeight) + 4;
            int rowHeight = Math.Max(21, gridAdditionalComments.RowHeight) + 4;
            // Two rows beyond the current count are added to the height. For example, with header
            // height 13, row height 21 and 3 rows: 17 + 25 × 5 = 142 for the group box, and 147
            // returned for the control.
            int gridHeight = headerHeight + (rowHeight * (gridAdditionalComments.RowCount + 2));
            gbAdditionComments.Height = gridHeight;
            height += gridHeight;

            return height + 5;
        }

        private List<EnumItemHolder> GetCommentTypes()
        {
            List<EnumItemHolder> commentTypes = new List<EnumItemHolder>();
            // String is added first, so index 0, which new and blank rows use as their default, is
            // String.
            commentTypes.Add(new EnumItemHolder(AdditionalCommentTypes.String, Localization.LocalizeString(AdditionalCommentTypes.String)));
            commentTypes.Add(new EnumItemHolder(AdditionalCommentTypes.Number, Localization.LocalizeString(AdditionalCommentTypes.Number)));
            return commentTypes;
        }

        private void OnEventCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Detaching prevents rows added or removed below from re-entering this handler.
                gridAdditionalComments.CellValueChanged -= OnEventCellValueChanged;

                // This cast relies on the grid columns following the enum order Delete, Insert,
                // Title, CommentType.
                AdditionalCommentHeaders colIndex = (AdditionalCommentHeaders)e.ColumnIndex;
                int rowIndex = e.RowIndex;

                //Add Button Clicked
                if (colIndex == AdditionalCommentHeaders.Insert)
                {
                    //Add new row
                    object[] cellVals = gridAdditionalComments.Row(0).Controls[3].Items;
                    // A new row gets the default title "Additional Comments" and the string form
                    // of the first type item, not an EnumItemHolder. This is why ApplyChanges also
                    // accepts plain strings.
                    object[] parameters = new object[] { "X", "▼", "Additional Comments", cellVals[0].ToString() };
                    GridUsingFlow.GridRow rowNumber = gridAdditionalComments.AddRow(gridAdditionalComments.RowCount, parameters);
                    rowNumber.Controls[3].Items = GetCommentTypes().ToArray();
                    // The clicked row loses its insert button and gains a delete button.
                    gridAdditionalComments.Row(rowIndex).Controls[1].Visible = false;
                    gridAdditionalComments.Row(rowIndex).Controls[0].Visible = true;
                }
                //Minus Button Clicked
                else if (colIndex == AdditionalCommentHeaders.Delete)
                {
                    // After a removal, either an empty grid gets a fresh undeletable blank row, or
                    // the new last row gets its insert button back.
                    gridAdditionalComments.RemoveRowAt(rowIndex);

                    //There has to be at least one additional Comment row initialised;
                    if (gridAdditionalComments.RowCount == 0)
                    {
                        List<EnumItemHolder> commentTypes = GetCommentTypes();
                        // Unlike the blank row built in InitialiseGridView, this one stores the
                        // type as a string.
                        GridUsingFlow.GridRow rowNumber = gridAdditionalComments.AddRow(String.Format("Row{0:D}", 0), new object[] { "X", "▼", string.Empty, commentTypes[0].ToString() });
                        rowNumber.Controls[3].Items = commentTypes.ToArray();
                        rowNumber.Controls[1].Visible = false;
                        rowNumber.Controls[0].Visible = false;
                    }
                    else
                        gridAdditionalComments.Row(gridAdditionalComments.RowCount - 1).Controls[1].Visible = true;
                }
                //Add '+' button if the string column has a value and is the last row.
                else if (colIndex == AdditionalCommentHeaders.Title && rowIndex == gridAdditionalComments.RowCount - 1)
                {
                    // Only an edit to the last row's title toggles the insert button. Typing text
                    // shows it, and clearing the title hides it again.
                    string t = gridAdditionalComments.Row(rowIndex).Values[2].ToString();
                    // if title is NOT empty
                    gridAdditionalComments.Row(rowIndex).Controls[1].Visible = (t == String.Empty ? false : true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed. The finally block still recomputes the
                // height and re-attaches the handler.
                Tracer.Exception(ex);
            }
            finally {
                Height = CalculateGridHeight();
                gridAdditionalComments.CellValueChanged += OnEventCellValueChanged;
            }
        }
    }
}
