using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// This class derives from the ToolStripLabel control and provides a more flexible display control for the ToolStrip controls when
    /// a two row by four column relsult set needs to #be displayed (e.g. the subsampling parameters).
    /// </summary>
    public class ToolStripSplitLabel : ToolStripLabel
    {
        #region Attributes
        /// <summary>
        /// Every array here must keep four column entries, or two for the row heights. The loops
        /// index them with fixed bounds, so shorter arrays given to the setters throw.
        /// </summary>
        private EllipsisPosition[] m_TruncatedElipsePositions; // Truncated ellipse positions.
        private int m_ColumnSpacing; // Spacing applied between columns.
        private StringAlignment[] m_ColumnAlignments; // Column alignment.
        private int[] m_MinimumColumnWidths; // The minimum width a column can be.
        private int[] m_MaximumColumnWidths; // The maximum width a column can be.
        private string[] m_TextItemsTopRow; // The top row of text to be displayed.
        private string[] m_TextItemsBottomRow; // The bottom row of text dispalyed.
        private int[] m_MeasuredColumnWidths; // The measured column width.
        private int[] m_MeasuredRowHeights; // The measured row height.
        #endregion
        /// <summary>
        /// Enumeration denoting where the ellipsis will be added.
        /// </summary>
        public enum EllipsisPosition
        {
            /// <summary>
            /// At the start of the truncated text.
            /// </summary>
            Prefix,
            /// <summary>
            /// At the end of the truncated text.
            /// </summary>
            Suffix,
        };

        #region Properties
        /// <summary>
        /// Truncated ellipse positions.
        /// </summary>
        [Category("SplitLabel")]
        public EllipsisPosition[] TruncatedElipsePositions
        {
            get
            {
                return m_TruncatedElipsePositions;
            }
            set
            {
                // Unlike the other setters, this one and ColumnSpacing do not invalidate, so the
                // change shows only on the next repaint.
                m_TruncatedElipsePositions = value;
            }
        }
        /// <summary>
        /// Spacing applied between columns.
        /// </summary>
        public int ColumnSpacing
        {
            get
            {
                return m_ColumnSpacing;
            }
            set
            {
                m_ColumnSpacing = value;
            }
        }
        /// <summary>
        /// Column alignment.
        /// </summary>
        public StringAlignment[] ColumnAlignments
        {
            get
            {
                return m_ColumnAlignments;
            }
            set
            {
                m_ColumnAlignments = value;
                Invalidate();
            }
        }
        /// <summary>
        /// The minimum width a column can be.
        /// </summary>
        public int[] MinimumColumnWidths
        {
            get
            {
                return m_MinimumColumnWidths;
            }
            set
            {
                m_MinimumColumnWidths = value;
                Invalidate();
            }
        }
        /// <summary>
        /// The maximum width a column can be.
        /// </summary>
        public int[] MaximumColumnWidths
        {
            get
            {
                return m_MaximumColumnWidths;
            }
            set
            {
                m_MaximumColumnWidths = value;
                Invalidate();
            }
        }
        /// <summary>
        /// The top row of text to be displayed.
        /// </summary>
        public string[] TextItemsTopRow
        {
            get
            {
                return m_TextItemsTopRow;
            }
            set
            {
                m_TextItemsTopRow = value;
                Invalidate();
            }
        }
        /// <summary>
        /// The bottom row of text dispalyed.
        /// </summary>
        public string[] TextItemsBottomRow
        {
            get
            {
                return m_TextItemsBottomRow;
            }
            set
            {
                m_TextItemsBottomRow = value;
                Invalidate();
            }
        }
        /// <summary>
        /// The measured column width.
        /// </summary>
        [ReadOnly(true)]
        public int[] MeasuredColumnWidths
        {
            get
            {
                return m_MeasuredColumnWidths;
            }
        }

        /// <summary>
        /// The measured row height.
        /// </summary>
        [ReadOnly(true)]
        public int[] MeasuredRowHeights
        {
            get
            {
                return m_MeasuredRowHeights;
            }
        }
        /// <summary>
        /// The total width of the columns measured.
        /// </summary>
        [ReadOnly(true)]
        public int TotalWidth
        {
            get
            {
                return GetTotalWidth();
            }
        }
        /// <summary>
        /// The total height of the columns measured.
        /// </summary>
        [ReadOnly(true)]
        public int TotalHeight
        {
            get
            {
                return GetTotalHeight();
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Paint handler for the control. Uses the internal DrawLabel handler to do all the work.
        /// </summary>
        /// <param name="_sender">Object sending the event.</param>
        /// <param name="_eventArgs">Paint arguments.</param>
        protected virtual void OnPaintControl(object _sender, PaintEventArgs _eventArgs)
        {
            Brush backgroundBrush = new SolidBrush(BackColor);
            // Draws with the label's own BackColor and Font; the item's own area sets the
            // drawing origin.
            DrawLabel(_eventArgs.Graphics, new Rectangle(Point.Empty, Size), backgroundBrush, Font);
        }
        /// <summary>
        /// Contructor.
        /// </summary>
        public ToolStripSplitLabel()
        {
            BackColor = SystemColors.Control;
            // Shrinks the inherited font by 1.2 size units; a 9 pt font becomes 7.8 pt.
            Font = new Font(Font.FontFamily, Font.Size - 1.2f, Font.Style);
            // Starts at a fixed 150 x 28; FitLabelToMaximumWidth later adjusts the width only.
            AutoSize = false;
            Size = new Size(150, 28);
            Overflow = ToolStripItemOverflow.Never;
            // Initialise the display attribute.
            m_TruncatedElipsePositions = new EllipsisPosition[]
                {
                    EllipsisPosition.Suffix,
                    EllipsisPosition.Suffix,
                    EllipsisPosition.Suffix,
                    EllipsisPosition.Suffix
                };
            // Default alignment is Near for every column, which is drawn top-left.
            m_ColumnAlignments = new StringAlignment[4];
            m_TextItemsTopRow = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
            m_TextItemsBottomRow = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
            m_MinimumColumnWidths = new int[4];
            // int.MaxValue means no cap; FitLabelToMaximumWidth treats it as not yet capped.
            m_MaximumColumnWidths = new int[] { int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue };
            m_MeasuredColumnWidths = new int[4];
            m_MeasuredRowHeights = new int[2];
            // Add paint handler.
            Paint += new PaintEventHandler(OnPaintControl);
        }
        /// <summary>
        /// Reset the minimum column widths allowable.
        /// </summary>
        public void ResetMinimumColumnWidths()
        {
            // Replaces any array assigned through MinimumColumnWidths and does not invalidate.
            m_MinimumColumnWidths = new int[4];
        }
        /// <summary>
        /// Reset the maximum column widths allowable.
        /// </summary>
        public void ResetMaximumColumnWidths()
        {
            m_MaximumColumnWidths = new int[] { int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue };
        }
        /// <summary>
        /// Measures the total width of the columns and returns the value.
        /// </summary>
        /// <returns>Total width of the columns.</returns>
        private int GetTotalWidth()
        {
            int ret = 0;
            for (int i = 0; i < 4; ++i)
            {
                // Uses the last measurement with spacing and limits applied; every column is zero
                // until MeasureLabel has run.
                ret += ColumnWidth(i);
            }
            return ret;
        }
        /// <summary>
        /// Measures the total height of the columns and returns the value.
        /// </summary>
        /// <returns>Total height of the columns.</returns>
        private int GetTotalHeight()
        {
            int ret = 0;
            for (int i = 0; i < 2; ++i)
            {
                ret += m_MeasuredRowHeights[i];
            }
            return ret;
        }
        /// <summary>
        /// Reset the control before it is used.
        /// </summary>
        public void ResetLabel()
        {
            ResetMeasuredData();
            for (int i = 0; i < 4; ++i)
            {
                // Writes into the current arrays in place and does not invalidate.
                TextItemsTopRow[i] = string.Empty;
                TextItemsBottomRow[i] = string.Empty;
            }
        }
        /// <summary>
        /// Reset the column widths and row heights of the label.
        /// </summary>
        public void ResetMeasuredData()
        {
            for (int i = 0; i < 4; ++i)
            {
                m_MeasuredColumnWidths[i] = 0;
            }
            for (int i = 0; i < 2; ++i)
            {
                m_MeasuredRowHeights[i] = 0;
            }
        }
        /// <summary>
        /// Set the text of a certain column in a certain row.
        /// </summary>
        /// <param name="_column">Zero based column.</param>
        /// <param name="_row">Zero based row.</param>
        /// <param name="_text">Text to be displayed.</param>
        public void SetText(int _column, int _row, string _text)
        {
            // Do some bounds checking.
            if (_row < 0 || _row > 1 || _column < 0 || _column > 3 || _text == null)
            {
                return;
            }
            if (_row == 0)
            {
                m_TextItemsTopRow[_column] = _text;
            }
            else
            {
                m_TextItemsBottomRow[_column] = _text;
            }
        }
        /// <summary>
        /// Draw routine to do all the work with the control.
        /// </summary>
        /// <param name="_gfx">The graphics that will be drawn into.</param>
        /// <param name="_constraint">The area that the label will be drawn within.</param>
        /// <param name="_backgroundBrush">The background brush to be used.</param>
        /// <param name="_labelFont">The font that will be displayed.</param>
        public void DrawLabel(Graphics _gfx, Rectangle _constraint, Brush _backgroundBrush, Font _labelFont)
        {
            _gfx.FillRectangle(_backgroundBrush, _constraint);
            // Remeasured on every paint, so text changes need only a repaint.
            MeasureLabel(_gfx, _labelFont);
            int xpos = 0;
            int ypos = 0;
            ypos += 2; // Top margin.
            for (int row = 0; row < 2; ++row)
            {
                for (int col = 0; col < 4; ++col)
                {
                    int colWidth = ColumnWidth(col);
                    // Each cell is given the full constraint height; only the row step decides
                    // where the next row starts.
                    Rectangle colRect = new Rectangle(_constraint.X + xpos, _constraint.Y + ypos, colWidth, _constraint.Height);
                    string text = TextItemsTopRow[col];
                    if (row > 0)
                    {
                        text = TextItemsBottomRow[col];
                    }
                    ContentAlignment align = ContentAlignment.TopLeft;
                    if (m_ColumnAlignments[col] == StringAlignment.Center)
                    {
                        align = ContentAlignment.TopCenter;
                    }
                    if (m_ColumnAlignments[col] == StringAlignment.Far)
                    {
                        align = ContentAlignment.TopRight;
                    }
                    // Only text wider than its column is truncated; Prefix columns pass true for
                    // cstyleff.
                    if (MarkupText.MeasureMarkup(_gfx, text, _labelFont).Width > colRect.Width)
                    {
                        SizeF measuredText;
                        bool cstyleff = false;
                        if (m_TruncatedElipsePositions[col] == EllipsisPosition.Prefix)
                        {
                            cstyleff = true;
                        }
                        text = MarkupText.TruncateMarkup(_gfx, text, _labelFont, colRect.Width, cstyleff, out measuredText);
                    }
                    // Text is always black; ForeColor is not used.
                    MarkupText.DrawMarkup(_gfx, text, _labelFont, align, Brushes.Black, colRect);
                    xpos += colWidth;
                }
                xpos = 0;
                ypos += m_MeasuredRowHeights[row];
                // Rows overlap by 2 px. With a 2 px top margin and row heights of 13, the top row
                // starts at y = 2 and the bottom row at 2 + 13 - 2 = 13.
                ypos -= 2;
            }
        }
        /// <summary>
        /// Fit the control to the maximum width specified.
        /// </summary>
        /// <param name="_gfx">Graphics device.</param>
        /// <param name="_maximumWidth">Maximum width the control is to fit into.</param>
        public void FitLabelToMaximumWidth(Graphics _gfx, int _maximumWidth)
        {
            // Starting from uncapped widths keeps earlier fits from adding up.
            ResetMaximumColumnWidths();
            MeasureLabel(_gfx, Font);
            SizeF etsz = _gfx.MeasureString("...", Font);
            int totwidth = GetTotalWidth();
            while (totwidth > _maximumWidth)
            {
                int[] colWidths = GetColumnWidths();
                int index = 0;
                // Column 0 is shrunk until it is no wider than an ellipsis, then column 2, then 3,
                // then 1. If none is wider, column 0 keeps shrinking.
                if (colWidths[0] > etsz.Width)
                {
                    index = 0;
                }
                else if (colWidths[2] > etsz.Width)
                {
                    index = 2;
                }
                else if (colWidths[3] > etsz.Width)
                {
                    index = 3;
                }
                else if (colWidths[1] > etsz.Width)
                {
                    index = 1;
                }
                if (m_MaximumColumnWidths[index] >= int.MaxValue)
                {
                    // The first cap on a column is its measured width without spacing, so the
                    // first step also drops the spacing. Measured 40, spacing 4 and minimum 0 give
                    // 44 before and 39 after.
                    m_MaximumColumnWidths[index] = Math.Max(m_MeasuredColumnWidths[index], m_MinimumColumnWidths[index]);
                }
                // One pixel per pass, so after that first drop the loop runs once for each pixel
                // of excess.
                m_MaximumColumnWidths[index]--;
                totwidth = GetTotalWidth();
            }
            // Only the width changes; the height stays as it was.
            Size = new Size(GetTotalWidth(), Size.Height);
        }
        /// <summary>
        /// Measures a certain column and applies the limits (Minimum and maximum widths).
        /// </summary>
        /// <param name="column">Zero based column to be measured.</param>
        /// <returns>Returns measured column width.</returns>
        public int ColumnWidth(int column)
        {
            // Bounds chcking.
            if (column < 0 || column > 3)
            {
                return 0;
            }
            int minWidth = m_MinimumColumnWidths[column];
            int maxWidth = m_MaximumColumnWidths[column];
            int width = (int)m_MeasuredColumnWidths[column];
            // Deal with column spacing.
            if (width > 0 && column < 3 && m_MeasuredColumnWidths[column + 1] > 0)
            {
                width += m_ColumnSpacing;
            }
            // Apply the limits.
            int capwidth = Math.Max(width, minWidth);
            // The maximum is applied last, so it wins when the minimum exceeds it: minimum 50 and
            // maximum 30 give 30.
            capwidth = Math.Min(maxWidth, capwidth);
            return capwidth;
        }
        /// <summary>
        ///  measures the columns and returns the results in an array of integers.
        /// </summary>
        /// <returns></returns>
        public int[] GetColumnWidths()
        {
            int[] ret = new int[4];
            for (int i = 0; i < 4; ++i)
            {
                ret[i] = ColumnWidth(i);
            }
            return ret;
        }
        /// <summary>
        /// Measures the label.
        /// </summary>
        /// <param name="_gfx">The graphics device to be drawn into.</param>
        /// <param name="_labelFont">The font associated with the device.</param>
        public void MeasureLabel(Graphics _gfx, Font _labelFont)
        {
            // Each column takes the widest of its two cells and each row the tallest of its four,
            // rounded up: 37.2 becomes 38.
            ResetMeasuredData();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    SizeF sz;
                    if (j == 0)
                    {
                        sz = MarkupText.MeasureMarkup(_gfx, TextItemsTopRow[i], _labelFont);
                    }
                    else
                    {
                        sz = MarkupText.MeasureMarkup(_gfx, TextItemsBottomRow[i], _labelFont);
                    }
                    if (sz.Width > m_MeasuredColumnWidths[i])
                    {
                        m_MeasuredColumnWidths[i] = (int)Math.Ceiling(sz.Width);
                    }
                    if (sz.Height > m_MeasuredRowHeights[j])
                    {
                        m_MeasuredRowHeights[j] = (int)Math.Ceiling(sz.Height);
                    }
                }
            }
        }
        #endregion // Methods
    }
}
