/*
 * Shows report rows in the base panel, either as a virtual-mode DataGridView with header filter
 * menus, click sorting, unit-converted number formatting and CSV export, or, when the column list
 * is the single entry "RTF" with no definition, as a read-only rich text box saved as an .rtf
 * file. Callers must set Columns before Data, because UsingRTFBox reads m_columns on every load.
 * Columns builds a hidden key column 0 and then one column per defined field. Each data row is an
 * object array indexed by grid column, with the row key in element 0. Data wraps the rows in a
 * DataHolder that keeps a sort order and a visible subset as index arrays. SetData then runs on
 * the UI thread, rebuilds the filter menus, applies the filters and sets RowCount, so that
 * CellValueNeeded pulls each visible row from the holder.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using System.Drawing;

using Localization = Norrato.TOFDS.GlobalObject.Localization;
using USERINTERFACE = Norrato.TOFDS.UserInterface;
using GLOBALOBJECT = Norrato.TOFDS.GlobalObject;
using Preferences = Norrato.TOFDS.Preferences;

namespace Norrato.TOFDS.UserInterface
{
	/// <summary>
	/// Throughout, grid column i maps to m_columns[i - 1] and to element i of a data row, because
	/// grid column 0 and row element 0 both hold the row key.
	/// </summary>
	public class DropDownGrid : DropDownPanel
    {
		/// <summary>
		/// SetData picks the format: RTF when the rich text box shows the data, CSV when grid rows
		/// are loaded. ExportData dispatches on it.
		/// </summary>
		public enum TypeOfDataExportEnum
		{
			CSV,
			RTF
		}

		/// <summary>
		/// Column headers paired with their field definitions, as last assigned through Columns. An
		/// entry with a null definition gets no grid column.
		/// </summary>
		private List<KeyValuePair<string, GLOBALOBJECT.ColumnFieldDef>> m_columns;

		/// <summary>
		/// Rows currently shown. It is replaced on each Data assignment and read by the
		/// virtual-mode cell handlers, the filters, SetCellValue and the Data getter.
		/// </summary>
		private DataHolder m_holdData;

		/// <summary>
		/// Menu captions are produced by passing these values to Localization.EnumString.
		/// </summary>
		private enum ContextMenuItems { Export, ExportAll, Columns, EnableAll, SelectAll, HideAll, Update, Cancel };
        /// <summary>
        /// Set while OnSelectionChanged raises ReportLineSelected. Both searching FindGridRow
        /// overloads stop at once while it is set, so a listener that answers the selection by
        /// calling FindGridRow cannot move the selection again.
        /// </summary>
        private bool m_bInSelect = false;
		/// <summary>
		/// Raised by SetData(DataHolder) while it reloads rows and restores the selection, so
		/// OnSelectionChanged does not report those programmatic changes as user selections.
		/// </summary>
		private bool m_bIgnoreSelect = false;

        /// <summary>
        /// True means columns share the control width by their FillWeight; false keeps each
        /// column's own width and lets the user resize and reorder.
        /// </summary>
        private bool m_bFillGrid = true;

		/// <summary>
		/// Passed to Preferences.ConvertUnits for every converted numeric cell.
		/// </summary>
		private double m_MaxPercentageValue = 0;

		/// <summary>
		/// Maps a column unit to the unit it is displayed in; OnCellFormatting converts only
		/// columns whose unit is a key here.
		/// </summary>
		private Dictionary<GLOBALOBJECT.Units, GLOBALOBJECT.Units> m_conversion = new Dictionary<GLOBALOBJECT.Units, GLOBALOBJECT.Units>();

		private System.ComponentModel.IContainer components;
		private DataGridView DataGrid;
		private RichTextBox RTFBox;

        /// <summary>
        /// Raised with the key (cell 0) of the current row when the selection changes through the
        /// user.
        /// </summary>
        public event ReportLineSelectHandler ReportLineSelected;

        /// <summary>
        /// Raised by link columns: on a right click of a text cell, and on drop-down edits, with
        /// the column's link class and flavour.
        /// </summary>
        public event ReportLinkSelectedHandler ReportLinkSelected;

		/// <summary>
		/// Raised at the end of every SetData(DataHolder) pass that does not throw, including empty
		/// and RTF loads, with null event arguments.
		/// </summary>
		public event EventHandler DataLoadComplete;

		TypeOfDataExportEnum m_TypeOfDataExport = TypeOfDataExportEnum.CSV;
		/// <summary>
		/// True only for the exact column list [("RTF", null)]. It throws while m_columns is null,
		/// which is why Columns must be assigned before any data.
		/// </summary>
		private bool UsingRTFBox
		{
			get
			{
				return m_columns.Count == 1 && m_columns[0].Value == null && String.Compare(m_columns[0].Key, "RTF") == 0;
			}
		}

        /// <summary>
        /// Header cells use a bold copy of whatever font is set here; exceptions from the font
        /// assignment are traced, not rethrown.
        /// </summary>
        public Font FontText
        {
            get
            {
				return this.DataGrid.Font;
            }
            set
            {
                try
                {
                    this.DataGrid.Font = value;
					this.DataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(value, FontStyle.Bold);
                }
                catch (Exception exception)
                {

                    TracerUtils.Tracer.Exception( exception );
                }
            }
        }

        /// <summary>
        /// Keeps one target per source unit; a second call for the same unitIn replaces the earlier
        /// target. Takes effect the next time a cell is formatted.
        /// </summary>
        public void AddUnitConversion(GLOBALOBJECT.Units unitIn, GLOBALOBJECT.Units unitOut)
        {
            if (!m_conversion.ContainsKey(unitIn)) 
                m_conversion.Add(unitIn, unitOut);
            else
                m_conversion[unitIn] = unitOut;
        }


        /// <summary>
        /// Changing the value re-applies the autosize mode to every existing column; setting the
        /// same value again does nothing.
        /// </summary>
        public bool FillGrid
        {
            get
            {
                return m_bFillGrid;
            }
            set
            {
                if (m_bFillGrid != value)
                {
                    m_bFillGrid = value;
					for (int i = 0; i < this.DataGrid.Columns.Count; i++)
                    {
						this.DataGrid.Columns[i].AutoSizeMode = m_bFillGrid ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
                    }
					// Fill mode sizes columns to the control, so manual reordering and resizing
					// are only offered when it is off.
					this.DataGrid.AllowUserToOrderColumns = !m_bFillGrid;
					this.DataGrid.AllowUserToResizeColumns = !m_bFillGrid;
                }
            }
        }

		/// <summary>
		/// Assigning rebuilds the grid from scratch, clearing rows and columns, or switches to the
		/// rich text box for the ("RTF", null) list. Data must be assigned again afterwards,
		/// because the rows are cleared here.
		/// </summary>
		public List<KeyValuePair<string, GLOBALOBJECT.ColumnFieldDef>> Columns
		{
			get
			{
				return this.m_columns;
			}
			set
			{
				try
				{
					this.m_columns = value;
					if( UsingRTFBox )
					{
						this.DataGrid.Visible = false;
						this.RTFBox.Visible = true;
					}
					else
					{
						this.RTFBox.Visible = false;
						this.DataGrid.Visible = true;
						DataGridViewColumn col = new DataGridViewColumn();
						bool bText = false;
						this.DataGrid.Rows.Clear();
						this.DataGrid.Columns.Clear();
						// Grid column 0 holds each row's key (element 0 of the data row) and is
						// never shown. Selection, key lookup and filtering all read it by index 0.
						col = new DataGridViewTextBoxColumn();
						col.Visible = false;
						this.DataGrid.Columns.Add(col);

						foreach (KeyValuePair<string, GLOBALOBJECT.ColumnFieldDef> colName in value)
						{
							// Entries without a definition are skipped entirely and produce no
							// column.
							if (colName.Value != null)
							{
								// The cell type is chosen in priority order: a check box for
								// true/false fields, then an icon image, then a drop-down when a
								// value list is given, otherwise text.
								if (colName.Value.bTrueFalse)
								{
									col = new DataGridViewCheckBoxColumn();
									col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
									col.ReadOnly = true;
								}
								else if (colName.Value.bImage)
								{
									col = new DataGridViewImageColumn();
									((DataGridViewImageColumn)col).ValuesAreIcons = true;
									col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
									col.ReadOnly = true;
								}
								else if (colName.Value.sValues != null)
								{
									// Drop-down columns are the only kind not made read-only.
									// Their edits reach the holder through OnCellValuePushed and
									// OnCellValueChanged.
									col = new DataGridViewComboBoxColumn();
									((DataGridViewComboBoxColumn)col).Items.AddRange(colName.Value.sValues);
									col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
								}
								else
								{
									col = new DataGridViewTextBoxColumn();
									if (colName.Value.bNumeric)
									{
										// "G" also serves as the marker OnCellFormatting looks for
										// before applying decimal places and unit conversion.
										// SetData offers filter menus only on text columns with an
										// empty format, so numeric columns get none.
										col.DefaultCellStyle.Format = "G";
										col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
										// Null numeric cells display as blank instead of the
										// grid's default null text.
										col.DefaultCellStyle.NullValue = "";
									}
									else
									{
										col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
									}
									if (colName.Value.bLink)
									{
										// The underline font is derived from the grid font at
										// build time; a later FontText change does not update it.
										col.DefaultCellStyle.Font = new Font(this.DataGrid.Font, FontStyle.Underline);
									}
									col.ReadOnly = true;
								}
								col.AutoSizeMode = this.m_bFillGrid ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
								col.FillWeight = colName.Value.iWeight;
								col.HeaderText = colName.Key;
								// Spaces become underscores only in Name; HeaderText and Tag keep
								// the key as given. Example: "Peak Area" gives the name
								// colVariablePeak_Area.
								col.Name = "colVariable" + colName.Key.Replace(" ", "_");
								// Headers are shown only if at least one defined column has a
								// non-empty key.
								if (!String.IsNullOrEmpty(colName.Key)) bText = true;
								col.SortMode = DataGridViewColumnSortMode.Automatic;
								col.Tag = colName.Key;
								this.DataGrid.Columns.Add(col);
							}
						}
						this.DataGrid.ColumnHeadersVisible = bText;
						// Re-applies the visibility that the column-hide helper holds for this
						// grid, once it exists (see GridKey).
						if (dgvContextMenu != null) dgvContextMenu.SetColumnsVisibility();
					}
					this.Invalidate(this.ClientRectangle, true);
				}
				catch (Exception e)
				{
					TracerUtils.Tracer.Exception(e);
				}
			}
		}

		/// <summary>
		/// Custom header painting: column header cells only (row -1); data cells and the top-left
		/// corner keep default drawing.
		/// </summary>
		private void OnCellPainting( object sender, DataGridViewCellPaintingEventArgs e )
		{
			if (e.RowIndex == -1 && e.ColumnIndex >= 0)
			{
				// The background is drawn highlighted when the column is selected; the default
				// text drawing is then replaced below.
				e.PaintBackground( e.CellBounds, DataGrid.Columns[e.ColumnIndex].Selected );

				Brush br = Brushes.Black;

				// Header text goes through MarkupText.DrawMarkup. The text box is the cell inset
				// by the style padding plus 3 pixels on each side, e.g. a 100-pixel-wide cell with
				// no padding draws into 94 pixels starting 3 pixels in.
				MarkupText.DrawMarkup( e.Graphics, e.Value.ToString(), DataGrid.ColumnHeadersDefaultCellStyle.Font, (ContentAlignment)DataGrid.ColumnHeadersDefaultCellStyle.Alignment, br, new Rectangle(e.CellBounds.X + DataGrid.ColumnHeadersDefaultCellStyle.Padding.Left + 3,
																																  e.CellBounds.Y + DataGrid.ColumnHeadersDefaultCellStyle.Padding.Top,
																																  e.CellBounds.Width - (DataGrid.ColumnHeadersDefaultCellStyle.Padding.Left + DataGrid.ColumnHeadersDefaultCellStyle.Padding.Right + 6),
																																  e.CellBounds.Height - (DataGrid.ColumnHeadersDefaultCellStyle.Padding.Top + DataGrid.ColumnHeadersDefaultCellStyle.Padding.Bottom)) );
				// Handled stops the grid from painting its own header text over the markup.
				e.Handled = true;
			}
		}

		private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			try
			{
				if (!e.FormattingApplied)
				{
					// Only numeric text columns carry a format starting with "G", so every other
					// column keeps the grid's default formatting.
					string format = this.DataGrid.Columns[e.ColumnIndex].DefaultCellStyle.Format;

					if (e.Value != null && format.StartsWith("G") )
					{
						double val = 0;
						// e.ColumnIndex - 1 skips the hidden key column when indexing m_columns.
						int decPlaces = m_columns[e.ColumnIndex - 1].Value.iDecPlaces;
						// A value that does not parse leaves val at 0, so it is shown as a
						// formatted zero.
						double.TryParse(e.Value.ToString(), out val);
						string suffix = string.Empty;
						if (m_conversion.ContainsKey(m_columns[e.ColumnIndex-1].Value.unit))
						{
							// Converting to Mass appends a percent sign. The conversion call also
							// receives m_MaxPercentageValue.
							if (m_conversion[m_columns[e.ColumnIndex - 1].Value.unit] == GLOBALOBJECT.Units.Mass)
							{
								suffix = "%";
							}
							val = Preferences.ConvertUnits(val, m_columns[e.ColumnIndex - 1].Value.unit, m_conversion[m_columns[e.ColumnIndex - 1].Value.unit], m_MaxPercentageValue );
						}
						e.Value = Preferences.GetFormattedNumber(val, decPlaces) + suffix;
						// Setting FormattingApplied stops the grid from applying "G" on top of the
						// text built here.
						e.FormattingApplied = true;
					}
				}
			}
			catch (Exception exception)
			{
				TracerUtils.Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Key of the current row, or of the first row when there is no current cell. Null when the
		/// grid has no rows or columns.
		/// </summary>
		public Object SelectedKey
		{
			get
			{
				Object key = null;
				if (this.DataGrid.CurrentCell != null && this.DataGrid.CurrentCell.RowIndex < DataGrid.Rows.Count && 0 < this.DataGrid.Columns.Count )
				{
					key = this.DataGrid.Rows[this.DataGrid.CurrentCell.RowIndex].Cells[0].Value;
				}
				else if (0 < DataGrid.Rows.Count && 0 < this.DataGrid.Columns.Count)
				{
					key = this.DataGrid.Rows[0].Cells[0].Value;
				}
				return key;
			}
		}
		/// <summary>
		/// Keys of the selected rows, in grid row order. Empty when the grid is hidden, which is
		/// always so in RTF mode.
		/// </summary>
		public List<Object> SelectedDataKeys
		{
			get
			{
				List<Object> SelectedKeys = new List<Object>();
				if (this.DataGrid.Visible)
				{
					for (int i = 0; i < this.DataGrid.Rows.Count; i++)
					{
						if (this.DataGrid.Rows[i].Selected)
						{
							SelectedKeys.Add(DataGrid.Rows[i].Cells[0].Value);
						}
					}
				}

				return SelectedKeys;
			}
		}
		/// <summary>
		/// Keys of every row the grid shows, which in virtual mode is only the rows left by the
		/// filters.
		/// </summary>
		public List<Object> DataKeys
		{
			get
			{
				List<Object> Keys = new List<Object>();
				if (this.DataGrid.Visible)
				{
					for (int i = 0; i < this.DataGrid.Rows.Count; i++)
					{
						Keys.Add(DataGrid.Rows[i].Cells[0].Value);
					}
				}
				
				return Keys;
			}
		}
		/// <summary>
		/// The getter returns all held rows in the current sort order, including rows hidden by
		/// filters and excluding the header row when the holder has one. The returned arrays are
		/// the held arrays themselves, not copies.
		/// </summary>
		public List<Object[]> Data
		{
			get
			{
				List<Object[]> res = new List<Object[]>();
                if (this.m_holdData != null)
                {
                    for (int i = 0; i < this.m_holdData.Count; i++)
                    {
                        res.Add( this.m_holdData.Row(i));
                    }
                }
				return res;
			}
			set
			{
				try
				{
					// The previous holder is kept only to detect the first load and to carry its
					// sort column and direction over, so a refresh keeps the user's sort.
					DataHolder dh = this.m_holdData;
					// The holder wraps the given list directly, so later changes to it by the
					// caller are seen on the next repaint.
					this.m_holdData = new DataHolder(value);
					this.m_holdData.FirstTime = dh == null;

					if (dh != null)
					{
						this.m_holdData.CopySort(dh);
					}
					this.SetData();
				}
				catch (Exception exception)
				{
					TracerUtils.Tracer.Exception(exception);
				}
			}
		}

		public bool MultiSelect
		{
			get
			{
				return this.DataGrid.MultiSelect;
			}
			set
			{
				this.DataGrid.MultiSelect = value;
			}
		}

		/// <summary>
		/// Runs the load on the UI thread through Invoke when the visible control has a handle;
		/// from the UI thread itself Invoke runs it directly. Before the handle exists, the load is
		/// deferred to OnHandleCreated.
		/// </summary>
		private void SetData()
		{
			if( UsingRTFBox )
			{
				if (this.RTFBox.IsHandleCreated)
					this.RTFBox.Invoke(new SetDataDelegate(SetData), new object[] { m_holdData });
				else
					this.RTFBox.HandleCreated += new EventHandler(OnHandleCreated);
			}
			else
			{if (this.DataGrid.IsHandleCreated)
				this.DataGrid.Invoke(new SetDataDelegate(SetData), new object[] { m_holdData });
			else
				this.DataGrid.HandleCreated += new EventHandler(OnHandleCreated); }
		}
        /// <summary>
        /// Starts a thread from Preferences.AllocateThread that only Invokes SetData back on the UI
        /// thread. The load therefore runs from the message loop after the handle creation returns,
        /// not inside it, and always uses the latest m_holdData.
        /// </summary>
        void OnHandleCreated(object sender, EventArgs e)
        {
			try
			{
				Preferences.AllocateThread( new ThreadStart(() =>
				{
					try
					{
						this.Invoke( new Action( () =>
						{
							try
							{
								this.SetData(m_holdData);
							}
							catch (Exception exception)
							{
								TracerUtils.Tracer.Exception(exception);
							}
						}));
					}
					catch (Exception exception)
					{
						TracerUtils.Tracer.Exception(exception);
					}
				}) ).Start();
			}
			catch (Exception exception)
			{
				TracerUtils.Tracer.Exception(exception);
			}
        }

		/// <summary>
		/// Column show/hide helper for the grid; it exists only after GridKey has been set once.
		/// </summary>
		private DataGridViewColumnHideContextMenu dgvContextMenu = null;
		/// <summary>
		/// The setter creates the helper on first use and binds it to the grid; the getter returns
		/// an empty string until then. CreateContextMenu needs the helper to exist for grid mode.
		/// </summary>
		public string GridKey
		{
			get
			{
				if (dgvContextMenu != null)
					return dgvContextMenu.GridKey;
				else
					return String.Empty;
			}
			set
			{
				if (dgvContextMenu == null)
					dgvContextMenu = new DataGridViewColumnHideContextMenu(this.DataGrid);
				dgvContextMenu.GridKey = value;
			}
		}

		/// <summary>
		/// Upper value handed to every unit conversion in OnCellFormatting.
		/// </summary>
		public double MaxPercentageValue
		{
			get
			{
				return this.m_MaxPercentageValue;
			}
			set
			{
				this.m_MaxPercentageValue = value;
			}
		}

        /// <summary>
        /// Both child controls are built in InitializeComponent. The handlers below wire the grid
        /// in virtual mode, so the grid stores no cell values of its own and asks OnCellValueNeeded
        /// for each one.
        /// </summary>
        public DropDownGrid()
        {
			try
			{
				this.InitializeComponent();
				this.DataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(this.DataGrid.ColumnHeadersDefaultCellStyle.Font, FontStyle.Bold);
				// Add events
				this.DataGrid.CellMouseClick += new DataGridViewCellMouseEventHandler(this.OnCellContentClick);
				this.DataGrid.DataError += new DataGridViewDataErrorEventHandler(this.OnDataError);
				this.DataGrid.SelectionChanged += new EventHandler(this.OnSelectionChanged);

				// Whole-row selection is what the key-based selection, export and multi-row
				// drop-down edits rely on.
				this.DataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
				this.DataGrid.CurrentCellDirtyStateChanged += new EventHandler(this.OnCellDirtyStateChanged);
				this.DataGrid.CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);

				this.DataGrid.VirtualMode = true;
				this.DataGrid.CellValueNeeded += new DataGridViewCellValueEventHandler(this.OnCellValueNeeded);
				this.DataGrid.CellValuePushed += new DataGridViewCellValueEventHandler(this.OnCellValuePushed);
				this.DataGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(this.OnCellFormatting);
				this.DataGrid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(OnDataGridColumnHeaderMouseClick);

				this.DataGrid.CellPainting += new DataGridViewCellPaintingEventHandler(OnCellPainting);
				// Starts empty; SetData sets RowCount to the holder's visible count.
				this.DataGrid.RowCount = 0;
				this.DataGrid.ShowCellToolTips = false;
				// OnCheckedChanged is empty, so this subscription has no effect of its own.
				this.CheckedChanged += new EventHandler(OnCheckedChanged);
			}
			catch (Exception exception)
			{
				TracerUtils.Tracer.Exception(exception);
			}
		}


		/// <summary>
		/// Forwards to the RetentionTimeData search with peak number -1, so matching is by time
		/// only.
		/// </summary>
		public void FindGridRow(KeyValuePair<double, double> _rowKey)
		{
			this.FindGridRow(new RetentionTimeData(_rowKey.Key, _rowKey.Value, 0.0), -1);
		}

		/// <summary>
		/// Selects the row whose key array matches the retention time or peak number. When no row
		/// matches exactly, it selects the row nearest in Total1tr2trOffset1tr. Rows whose key is
		/// not an object array are skipped.
		/// </summary>
		public void FindGridRow(RetentionTimeData _rowKey, int _peakNumber)
		{
			double bestMatch = Double.MaxValue;


			int rowFound = -1;
			bool found = false;
			object[] rows;
			// Stops immediately while OnSelectionChanged is reporting, so the grid does not
			// re-select in reply to its own event.
			for (int i = 0; i < this.DataGrid.Rows.Count && !m_bInSelect; i++)
			{
				int rowPeakNumber = -1;
				RetentionTimeData rowRtt = RetentionTimeData.Zero;
				if (typeof(Object[]).IsInstanceOfType(this.DataGrid.Rows[i].Cells[0].Value))
				{
					rows = (Object[])this.DataGrid.Rows[i].Cells[0].Value;
					// Three key layouts are recognised: [string, int, RetentionTimeData, double]
					// gives peak and time, [string, Guid, RetentionTimeData, double] gives time
					// only, and a 9-element array starting with a string gives the peak from
					// element 1 and the time from element 2.
					if (rows.Length == 4 && typeof(string).IsInstanceOfType(rows[0]) && typeof(int).IsInstanceOfType(rows[1]) && typeof(RetentionTimeData).IsInstanceOfType(rows[2]) && typeof(Double).IsInstanceOfType(rows[3]))
					{
						rowPeakNumber = (int)rows[1];
						rowRtt = (RetentionTimeData)rows[2];
					} 
					
					if (rows.Length == 4 && typeof(string).IsInstanceOfType(rows[0]) && typeof(Guid).IsInstanceOfType(rows[1]) && typeof(RetentionTimeData).IsInstanceOfType(rows[2]) && typeof(Double).IsInstanceOfType(rows[3]))
					{
						rowRtt = (RetentionTimeData)rows[2];
					}
					
					if (rows.Length == 9 && typeof(string).IsInstanceOfType(rows[0]))
					{
						rowRtt = new RetentionTimeData( (double)rows[2]);
						rowPeakNumber = (int)rows[1];
					}
					found = false;
					// A non-negative peak number decides alone; otherwise the time comparisons
					// below are tried in order until one holds.
					if (_peakNumber >= 0)
					{
						found = (rowPeakNumber == _peakNumber);
					}
					else
					{
						if (!found)
							found = (rowRtt == _rowKey);
						if (!found)
							found = (rowRtt.Total1tr2trOffset1tr == _rowKey.Total1tr2trOffset1tr);
						if (!found)
							found = (rowRtt.Total1tr2trOffset1tr == _rowKey.Total1tr2tr);
						if (!found)
							found = (rowRtt.Total1tr == _rowKey.Total1tr);
						if (!found)
							found = (rowRtt.Time1tr == _rowKey.Time1tr);
					}

					// Keeps the nearest row as a fallback. Ties keep the earlier row because the
					// test is strict: keys 4.8 and 5.3 searched for 5.0 differ by 0.2 and 0.3, so
					// the 4.8 row wins.
					double newMatch = Math.Abs(rowRtt.Total1tr2trOffset1tr - _rowKey.Total1tr2trOffset1tr);
					if (newMatch < bestMatch)
					{
						bestMatch = newMatch;
						rowFound = i;
					}
				}

				if (found)
				{
					rowFound = i;
					break;
				}
			}

			if (rowFound >= 0)
			{
				// Detaching OnSelectionChanged keeps this programmatic selection from raising
				// ReportLineSelected. Removal works with a new delegate because delegates compare
				// by target and method.
				this.DataGrid.SelectionChanged -= new EventHandler(this.OnSelectionChanged);
				this.DataGrid.ClearSelection();
				// Scrolls the row into view, keeping the current first displayed column when there
				// is one.
				if (this.DataGrid.FirstDisplayedCell != null)
				{
					if (this.DataGrid.Rows[rowFound].Cells[this.DataGrid.FirstDisplayedCell.ColumnIndex].Displayed == false)
					{
						this.DataGrid.FirstDisplayedCell = this.DataGrid.Rows[rowFound].Cells[this.DataGrid.FirstDisplayedCell.ColumnIndex];
					}
				}
				else if (this.DataGrid.Rows[rowFound].Displayed == false)
				{
					this.DataGrid.FirstDisplayedCell = this.DataGrid.Rows[rowFound].Cells[1];
				}
				this.DataGrid.Rows[rowFound].Selected = true;
				this.DataGrid.SelectionChanged += new EventHandler(this.OnSelectionChanged);
			}
		}
		/// <summary>
		/// String-based variant: matches keys through KeyValuePair.ToString ("[key, value]") or
		/// through the numbers inside known key layouts, and selects the first match only, with no
		/// nearest-row fallback.
		/// </summary>
		public void FindGridRow(KeyValuePair<double, double> _rowKey, int _peakIndex)
		{
			for (int i = 0; i < this.DataGrid.Rows.Count && !m_bInSelect; i++)
			{	
				object oRow = this.DataGrid.Rows[i].Cells[0].Value;
				bool found = oRow.ToString() == _rowKey.ToString();
				if (!found && typeof(KeyValuePair<string, KeyValuePair<double, double>>).IsInstanceOfType(oRow))
				{
					KeyValuePair<double, double> rtq = ((KeyValuePair<string, KeyValuePair<double, double>>)oRow).Value;
					found = rtq.ToString() == _rowKey.ToString();
					// A second value of Double.MinValue means only the first number has to match.
					if (!found && rtq.Value == Double.MinValue)
						found = rtq.Key == _rowKey.Key;
				}
				if (!found && typeof(Object[]).IsInstanceOfType(oRow) && ((Object[])oRow).Length == 4 && typeof(double).IsInstanceOfType(((Object[])oRow)[2]) && typeof(double).IsInstanceOfType(((Object[])oRow)[3]))
				{
					KeyValuePair<double, double> rtq = new KeyValuePair<double, double>( (double)((Object[])oRow)[2], (double)((Object[])oRow)[3]);
					found = rtq.ToString() == _rowKey.ToString();
					if (!found && rtq.Value == Double.MinValue)
						found = rtq.Key == _rowKey.Key;
				}
				// For 9-element keys a non-negative _peakIndex is compared with element 1;
				// otherwise elements 3 and 4 are compared with the pair.
				if (!found && typeof(Object[]).IsInstanceOfType(this.DataGrid.Rows[i].Cells[0].Value) && typeof(string).IsInstanceOfType(((Object[])oRow)[0]) && ((Object[])this.DataGrid.Rows[i].Cells[0].Value).Length == 9)
				{
					if (_peakIndex >= 0)
					{
						found = (_peakIndex == (int)((Object[])oRow)[1]);
					} 
					else
					{
						KeyValuePair<double, double> rtq = new KeyValuePair<double, double>((double)((Object[])oRow)[3], (double)((Object[])oRow)[4]);
						found = (rtq.Key == _rowKey.Key && rtq.Value == _rowKey.Value);
						if (!found && rtq.Value == Double.MinValue)
							found = rtq.Key == _rowKey.Key;
					}
				}

				if (found)
				{
					this.DataGrid.SelectionChanged -= new EventHandler(this.OnSelectionChanged);
					this.DataGrid.ClearSelection();
					if (this.DataGrid.FirstDisplayedCell != null)
					{
						if (this.DataGrid.Rows[i].Cells[this.DataGrid.FirstDisplayedCell.ColumnIndex].Displayed == false)
						{
							this.DataGrid.FirstDisplayedCell = this.DataGrid.Rows[i].Cells[this.DataGrid.FirstDisplayedCell.ColumnIndex];
						}
					}
					else if (this.DataGrid.Rows[i].Cells[1].Displayed == false)
					{
						this.DataGrid.FirstDisplayedCell = this.DataGrid.Rows[i].Cells[1];
					}
					this.DataGrid.Rows[i].Selected = true;
					this.DataGrid.SelectionChanged += new EventHandler(this.OnSelectionChanged);
					break;
				}
			}
		}
		/// <summary>
		/// Rows are compared by a composite string: the key's ToString, plus ":" and each element's
		/// ToString when the key is an object array. Example: new object[] { "A", 3 } gives
		/// "System.Object[]:A:3", so distinct arrays with equal elements match. Only grid rows
		/// (filtered-visible) are searched, iCell is a grid column index, and null is returned when
		/// nothing matches.
		/// </summary>
		public DataGridViewCell Cell(Object objKey, int iCell)
		{
			DataGridViewCell cell = null;
			string compareKey = (objKey != null)? objKey.ToString() : "";
			if (typeof(Object[]).IsInstanceOfType(objKey))
			{
				foreach (Object o in ((Object[])objKey))
					compareKey += ":" + ((o != null) ? o.ToString() : "");
			}

			for (int i = 0; i < this.DataGrid.Rows.Count; i++)
			{
				string key = (this.DataGrid.Rows[i].Cells[0].Value != null) ? this.DataGrid.Rows[i].Cells[0].Value.ToString() : "";
				if (typeof(Object[]).IsInstanceOfType(this.DataGrid.Rows[i].Cells[0].Value))
				{
					foreach (Object o in ((Object[])this.DataGrid.Rows[i].Cells[0].Value))
						key += ":" + ((o != null) ? o.ToString() : "");
				}
				if (string.Compare( compareKey, key) == 0)
				{
					cell = DataGrid.Rows[i].Cells[iCell];
					break;
				}
			}

			return cell;
		}
		/// <summary>
		/// Uses the same composite key as Cell but searches all held rows, including filtered ones.
		/// It writes element iCell of the held array in place, and stops at the first match.
		/// Nothing is raised; the repaint re-reads the value through CellValueNeeded.
		/// </summary>
		public void SetCellValue(Object objKey, int iCell, Object value)
		{
			string compareKey = (objKey != null) ? objKey.ToString() : "";
			if (typeof(Object[]).IsInstanceOfType(objKey))
			{
				foreach (Object o in ((Object[])objKey))
					compareKey += ":" + ((o != null) ? o.ToString() : "");
			}

			for (int i = 0; i < m_holdData.Count; i++)
			{
				if (typeof(Object[]).IsInstanceOfType(m_holdData.Row(i)))
				{
					string key = (m_holdData.Row(i)[0] != null) ? m_holdData.Row(i)[0].ToString() : "";
					if (typeof(Object[]).IsInstanceOfType(m_holdData.Row(i)[0]))
					{
						foreach (Object o in ((Object[])m_holdData.Row(i)[0]))
							key += ":" + ((o != null) ? o.ToString() : "");
					}
					if (string.Compare(compareKey, key) == 0)
					{
						m_holdData.Row(i)[iCell] = value;
						this.Invalidate();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Uses the format set by the last load: CSV for grid data, RTF for the text box.
		/// </summary>
		public void ExportData(bool bExportAllData)
		{
			try
			{
				switch( m_TypeOfDataExport )
				{
					case TypeOfDataExportEnum.CSV:
						ExportGridDataToCSV( bExportAllData );
						break;
					case TypeOfDataExportEnum.RTF:
						ExportRTFDataToCSV();
						break;
				}
			}
			catch (Exception exception)
			{
				TracerUtils.Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Builds every line in memory first and only then asks for a file name, so cancelling the
		/// dialog discards the work. Rows come from the grid, so filtered-out rows are never
		/// exported.
		/// </summary>
		private void ExportGridDataToCSV(bool bExportAllData)
		{
			try
			{
				List<string> lines = new List<string>();
				object cellValue = null;
				int iDecPlaces = 6;
				int iRow;
				int iColumn;
				int lastColumnIndex = 0;
				StringBuilder line = new StringBuilder();

				// Exporting the selection with nothing selected only shows a warning.
				if (0 == this.DataGrid.SelectedRows.Count && !bExportAllData)
				{
					MessageBox.Show( Properties.Resources.ExportData_NoData, Properties.Resources.ExportData_CSVExport, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				}
				else
				{
					// Index of the last visible column; no separator is written after its value.
					lastColumnIndex = this.DataGrid.Columns.GetLastColumn( DataGridViewElementStates.Visible, DataGridViewElementStates.None).Index;

					for (iColumn = 0; iColumn != this.DataGrid.Columns.Count; iColumn++)
					{
						if (this.DataGrid.Columns[iColumn].Visible )
						{
							if (!String.IsNullOrEmpty(this.DataGrid.Columns[iColumn].HeaderText))
							{
								cellValue = this.DataGrid.Columns[iColumn].HeaderText;
							}
							if (cellValue != null)
							{
								line.Append(cellValue.ToString());
								if (iColumn != lastColumnIndex)
								{
									line.Append( "," );
								}
							}
							else
							{
								line.Append( "," );
							}
						}
					}

					lines.Add(line.ToString());
					cellValue = null;

					line = new StringBuilder();
					// Cells are written in column index order, not display order, and as raw
					// values, so neither unit conversion nor decimal formatting applies.
					for (iRow = 0; iRow != this.DataGrid.Rows.Count; iRow++)
					{
						if (this.DataGrid.Rows[iRow].Selected || bExportAllData )
						{
							for (iColumn = 0; iColumn != this.DataGrid.Rows[iRow].Cells.Count; iColumn++)
							{
								if (this.DataGrid.Rows[iRow].Cells[iColumn].Visible )
								{
									cellValue = this.DataGrid.Rows[iRow].Cells[iColumn].Value;
									if (cellValue != null)
									{
										if (typeof(double).IsInstanceOfType(cellValue))
										{
											// Doubles are rounded to 6 places and written with the
											// invariant culture, so the decimal mark is a period
											// and never clashes with the separator. Example:
											// 1.23456789 becomes 1.234568.
											double dg = Math.Round(double.Parse( cellValue.ToString()), iDecPlaces);
											line.Append(dg.ToString(System.Globalization.CultureInfo.InvariantCulture));
										}
										else
										{
											// Commas inside text are swapped for a look-alike low
											// quotation mark, so a value never splits into two
											// fields.
											line.Append(cellValue.ToString().Replace(",", "‚"));
										}
										if (iColumn != lastColumnIndex)
										{
											line.Append(",");
										}
									}
									else
									{
										// A null cell contributes only a separator, leaving the
										// field empty.
										line.Append(",");
									}
								}
							}
							lines.Add(line.ToString());
							line = new StringBuilder();
						}
					}

					SaveFileDialog sfd = new SaveFileDialog();
					sfd.Title = Properties.Resources.ExportData_SaveCSV;
					sfd.Filter = "(*.csv)|*.csv";
					sfd.DefaultExt = "csv";

					if (DialogResult.OK == sfd.ShowDialog(this))
					{
						// Lines are written as UTF-8; any existing file at the chosen path is
						// replaced.
						System.IO.File.WriteAllLines(sfd.FileName, lines.ToArray(), UnicodeEncoding.UTF8);
						MessageBox.Show( Properties.Resources.ExportData_CSVSaved, Properties.Resources.ExportData_CSVExport, MessageBoxButtons.OK, MessageBoxIcon.Information );
					}
				}
			}
			catch (System.Exception exception)
			{
				TracerUtils.Tracer.Exception( exception );
			}
		}

		/// <summary>
		/// Saves the rich text box content in RTF format to the chosen file.
		/// </summary>
		private void ExportRTFDataToCSV()
		{
			try
			{
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.Title = Properties.Resources.ExportData_SaveRTF;
				sfd.Filter = "(*.rtf)|*.rtf";
				sfd.DefaultExt = "rtf";

				if (DialogResult.OK == sfd.ShowDialog(this))
				{
					RTFBox.SaveFile(sfd.FileName);
					MessageBox.Show(Properties.Resources.ExportData_RTFSaved, Properties.Resources.ExportData_RTFExport, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (System.Exception exception)
			{
				TracerUtils.Tracer.Exception( exception );
			}
		}

        /// <summary>
        /// The flag is assigned to Visible as given, so true shows the column. Only the first
        /// column whose header text equals sColumn is changed.
        /// </summary>
        public void SetColumnVisibility(string sColumn, bool bHide)
        {
            try
            {
                for (int iColumn = 0; iColumn != this.DataGrid.Columns.Count; iColumn++)
                {
                    if (this.DataGrid.Columns[iColumn].HeaderText == sColumn)
                    {
                        this.DataGrid.Columns[iColumn].Visible = bHide;
                        break;
                    }
                }
            }
            catch (System.Exception exception)
            {
                TracerUtils.Tracer.Exception( exception );
            }
            finally
            {
            }
        }


        /// <summary>
        /// Export always comes first. In RTF mode the menu has only that entry; otherwise Export
        /// All is added and both are moved on top of the column-hide helper's menu, above a
        /// separator. Grid mode needs GridKey to have been set, because the helper is used without
        /// a null check.
        /// </summary>
        protected override ContextMenuStrip CreateContextMenu()
        {

            ContextMenuStrip cms = base.CreateContextMenu();
			if( cms == null )
				cms = new ContextMenuStrip();

			cms.Items.Add( Localization.EnumString( ContextMenuItems.Export ), null, new EventHandler( this.OnExport ) );
			if (m_columns.Count == 1 && m_columns[0].Value == null && String.Compare( m_columns[0].Key, "RTF") == 0)
			{
				return cms;
			}
            cms.Items.Add( Localization.EnumString( ContextMenuItems.ExportAll ), null, new EventHandler( this.OnExportAll ) );

			ContextMenuStrip dgvContextMenuStrip = dgvContextMenu.CreateContextMenu();
			dgvContextMenuStrip.Items.Insert(0, new ToolStripSeparator() );
			// Walking backwards and inserting each item at index 0 keeps the items in their
			// original order at the top.
			for (int i = cms.Items.Count-1; i >= 0; i--)
				dgvContextMenuStrip.Items.Insert(0, cms.Items[i] );

			return dgvContextMenuStrip;
        }

        private void OnExport(object sender, EventArgs e)
        {
            try
            {
                this.ExportData(false);
            }
            catch (System.Exception exception)
            {
                TracerUtils.Tracer.Exception( exception );
            }
            finally
            {
            }
        }
        private void OnExportAll(object sender, EventArgs e)
        {
            try
            {
                this.ExportData( true );
            }
			catch (System.Exception exception)
            {
                TracerUtils.Tracer.Exception( exception );
            }
            finally
            {
            }
        }


        /// <summary>
        /// Having any handler stops the grid from showing its default dialog for cell data errors;
        /// the errors are silently ignored.
        /// </summary>
        private void OnDataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
        }
        /// <summary>
        /// Ends the edit as soon as a drop-down value is picked, so CellValueChanged fires at once
        /// rather than when the cell is left.
        /// </summary>
        private void OnCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.DataGrid.CurrentCell != null && typeof(DataGridViewComboBoxColumn).IsInstanceOfType(this.DataGrid.Columns[this.DataGrid.CurrentCell.ColumnIndex]))
                {
                    this.DataGrid.EndEdit();
                }
            }
            catch (System.Exception exception)
            {
                TracerUtils.Tracer.Exception( exception );
            }
        }
		
        /// <summary>
        /// Copies a drop-down choice made in the current cell to every visible selected row, then
        /// reports all changed keys in one ReportLinkSelected call for link columns.
        /// </summary>
        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
			try
			{
				// Setting the other rows' values raises CellValueChanged again; detaching here,
				// and reattaching in finally, keeps the handler from recursing.
				this.DataGrid.CellValueChanged -= new DataGridViewCellEventHandler(this.OnCellValueChanged);
				int iCol = e.ColumnIndex;
				int iRow = e.RowIndex;
				// Only edits of the current cell in a drop-down column with items are propagated;
				// changes caused by reloads or other cells pass through.
				if (m_holdData != null && m_holdData.VisibleCount > 0 && DataGrid.Rows[iRow].Cells[iCol] == DataGrid.CurrentCell && typeof(DataGridViewComboBoxColumn).IsInstanceOfType(DataGrid.Columns[iCol]) &&
					((DataGridViewComboBoxColumn)DataGrid.Columns[iCol]).Items.Count > 0)
				{
					List<KeyValuePair<object, object>> selection = new List<KeyValuePair<object,object>>();
					Object value = DataGrid.CurrentCell.Value;
					for (int i = 0; i < DataGrid.SelectedRows.Count; i++)
					{
						if (DataGrid.SelectedRows[i].Visible)
						{
							selection.Add(new KeyValuePair<object, object>(DataGrid.SelectedRows[i].Cells[0].Value, value));
							DataGrid.SelectedRows[i].Cells[iCol].Value = value;
						}
					}
					if (m_columns[iCol - 1].Value.bLink && this.ReportLinkSelected != null)
					{ ReportLinkSelected(this, new ReportLinkSelectedEventArgs(m_columns[iCol - 1].Value.sLinkClass,m_columns[iCol - 1].Value.iLinkFlavour,  selection.ToArray())); }
				}
			}
			catch (System.Exception exception)
			{
				TracerUtils.Tracer.Exception( exception );
			}
			finally
			{
				this.DataGrid.CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);
			}
        }
        /// <summary>
        /// Public so that other code can trigger the report; it does not filter on the sender.
        /// </summary>
        public void OnSelectionChanged(object sender, EventArgs e)
        {
            this.m_bInSelect = true;
            try
            {
                // Reports only while the grid sits in the base Panel and Checked is set, or at any
                // time once the grid has been moved to another parent.
                if ((Control)this.DataGrid.Parent != Panel || this.Checked)
                {
					// m_bIgnoreSelect suppresses the report while SetData restores the selection
					// after a reload.
					if (this.ReportLineSelected != null && DataGrid.CurrentCell != null && !m_bIgnoreSelect)
					{
						this.ReportLineSelected(this, DataGrid.Rows[DataGrid.CurrentCell.RowIndex].Cells[0].Value);
					}
                }
            }
            catch (System.Exception exception)
            {
                TracerUtils.Tracer.Exception( exception );
            }
            this.m_bInSelect = false;
        }

        /// <summary>
        /// Subscribed to CellMouseClick, so it sees clicks anywhere in cells and headers, not only
        /// on content.
        /// </summary>
        private void OnCellContentClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
				if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(this.DataGrid.Columns[e.ColumnIndex]))
				{
					// Drop-down cells enter edit mode on the first click instead of needing a
					// second one.
					this.DataGrid.BeginEdit( false );
				}
				if (e.Button == MouseButtons.Left)
				{
					if (e.RowIndex == -1)
					{
						// A left click on a header sorts the holder by that grid column, toggling
						// the direction on repeat clicks. The filter is then re-applied, because
						// the visible index is rebuilt from the newly sorted order, and the row
						// count is reset so that every cell is requested again.
						this.DataGrid.VirtualMode = false;
						this.DataGrid.RowCount = 0;
						this.m_holdData.Sort(e.ColumnIndex);
						this.ExecuteGridFilterUpdate();
						this.DataGrid.VirtualMode = true;
						this.DataGrid.RowCount = m_holdData.VisibleCount;
					}
				}
                if (e.Button == MouseButtons.Right && e.RowIndex != -1)
                {
					// A right click on a text link cell reports that cell's value. Drop-down link
					// cells report through edits instead.
					if (m_columns[e.ColumnIndex - 1].Value.bLink && !typeof(DataGridViewComboBoxColumn).IsInstanceOfType(this.DataGrid.Columns[e.ColumnIndex]) && ReportLinkSelected != null)
						this.ReportLinkSelected(this, new ReportLinkSelectedEventArgs(m_columns[e.ColumnIndex - 1].Value.sLinkClass,m_columns[e.ColumnIndex - 1].Value.iLinkFlavour, DataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
                }
            }
            catch (System.Exception exception)
            {
                TracerUtils.Tracer.Exception( exception );
            }
        }
        /// <summary>
        /// When undocked, a right click on a header without its own filter menu gives the grid the
        /// export and column menu. Headers with a filter menu keep that menu.
        /// </summary>
        public void OnDataGridColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right && IsUndocked && (this.DataGrid.Columns[e.ColumnIndex].HeaderCell.ContextMenuStrip == null))
                {
                    this.DataGrid.ContextMenuStrip = this.CreateContextMenu();
                }

            }
            catch (System.Exception exception)
            {
                TracerUtils.Tracer.Exception( exception );
            }
        }

		private void OnCheckedChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Checks every value in the filter list that owns the clicked item and reloads the rows.
		/// The sender must be an item of a filter menu built by SetData.
		/// </summary>
		private void OnGridFilterSelectAll(object sender, EventArgs e)
		{
			try
			{
				if (typeof(ToolStripItem).IsInstanceOfType(sender))
				{
					if (typeof(ContextMenuStrip).IsInstanceOfType(((ToolStripItem)sender).Owner))
					{
						ContextMenuStrip cms = (ContextMenuStrip)((ToolStripItem)sender).Owner;
						// Item 2 is the check list in the filter menus SetData builds, after
						// Select All and Hide All.
						if (cms.Items.Count > 2 && typeof(ToolStripListItem).IsInstanceOfType(cms.Items[2]))
						{
							List<object> checkedList = new List<object>();
							foreach (object item in ((ToolStripListItem)cms.Items[2]).Items)
								checkedList.Add(item);
							((ToolStripListItem)cms.Items[2]).CheckedItems = checkedList;

							// The same reload used elsewhere: the grid rows are dropped, the
							// filters are applied to the holder, and RowCount is restored to the
							// new visible count.
							DataGrid.VirtualMode = false;
							DataGrid.RowCount = 0;
							this.ExecuteGridFilterUpdate();
							DataGrid.VirtualMode = true;
							DataGrid.RowCount = m_holdData.VisibleCount;
						}
					}
				}
			}
			catch (System.Exception exception)
			{
				TracerUtils.Tracer.Exception( exception );
			}
		}
		/// <summary>
		/// Unchecks every value, so every row with a non-null value in this column is hidden unless
		/// an IFilterable value accepts the empty list.
		/// </summary>
		private void OnGridFilterHideAll(object sender, EventArgs e)
		{
			try
			{
				if (typeof(ToolStripItem).IsInstanceOfType(sender))
				{
					if (typeof(ContextMenuStrip).IsInstanceOfType(((ToolStripItem)sender).Owner))
					{
						ContextMenuStrip cms = (ContextMenuStrip)((ToolStripItem)sender).Owner;
						if (cms.Items.Count > 2 && typeof(ToolStripListItem).IsInstanceOfType(cms.Items[2]))
						{
							((ToolStripListItem)cms.Items[2]).CheckedItems = new List<object>();

							DataGrid.VirtualMode = false;
							DataGrid.RowCount = 0;
							this.ExecuteGridFilterUpdate();
							DataGrid.VirtualMode = true;
							DataGrid.RowCount = m_holdData.VisibleCount;
						}
					}
				}
			}
			catch (System.Exception exception)
			{
				TracerUtils.Tracer.Exception(exception);
			}
		}
		/// <summary>
		/// Fired by a filter list whenever its checks change; reloads the rows under all current
		/// filters.
		/// </summary>
		private void OnGridFilterUpdate(object sender, EventArgs e)
		{
			try
			{
				DataGrid.VirtualMode = false;
				DataGrid.RowCount = 0;
				this.ExecuteGridFilterUpdate();
				DataGrid.VirtualMode = true;
				DataGrid.RowCount = m_holdData.VisibleCount;
			}
			catch (Exception exception)
			{
				TracerUtils.Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// _col counts data columns only; adding 1 skips the key column, so 0 addresses grid column
		/// 1. The menu's first item is passed as sender because the handlers only use its owning
		/// menu. Columns without a filter menu are left alone.
		/// </summary>
		public void ClearFilter(int _col, bool _show)
		{
			_col = _col + 1;
			if (DataGrid.Columns[_col].HeaderCell.ContextMenuStrip != null && DataGrid.Columns[_col].HeaderCell.ContextMenuStrip.Items.Count > 0)
			{
				if (_show)
				{
					this.OnGridFilterSelectAll((DataGrid.Columns[_col].HeaderCell.ContextMenuStrip.Items[0]), null);
				}
				else
				{
					this.OnGridFilterHideAll((DataGrid.Columns[_col].HeaderCell.ContextMenuStrip.Items[0]), null);
				}
			}
		}

		/// <summary>
		/// _col is shifted by one as in ClearFilter. _value is appended to the column's checked
		/// items and assigned back to the list.
		/// </summary>
		public void AddFilter(int _col, string _value)
		{
			_col = _col + 1;
			if (DataGrid.Columns[_col].HeaderCell.ContextMenuStrip != null && DataGrid.Columns[_col].HeaderCell.ContextMenuStrip.Items.Count > 1 && typeof(ToolStripListItem).IsInstanceOfType(DataGrid.Columns[_col].HeaderCell.ContextMenuStrip.Items[2]))
			{
				List<Object> CheckedList = ((ToolStripListItem)DataGrid.Columns[_col].HeaderCell.ContextMenuStrip.Items[2]).CheckedItems;
				CheckedList.Add(_value);
				((ToolStripListItem)DataGrid.Columns[_col].HeaderCell.ContextMenuStrip.Items[2]).CheckedItems = CheckedList;
			}
		}

		/// <summary>
		/// Hides, in the holder only, every row whose value in a filtered column is not among that
		/// column's checked values. Null values always pass. The grid is not touched, so callers
		/// reset RowCount afterwards.
		/// </summary>
		public void ExecuteGridFilterUpdate()
		{
			Dictionary<int, List<string>> filters = new Dictionary<int, List<string>>();
			for (int i = 0; i < DataGrid.Columns.Count; i++)
			{
				if (DataGrid.Columns[i].HeaderCell.ContextMenuStrip != null && DataGrid.Columns[i].HeaderCell.ContextMenuStrip.Items.Count > 2 && typeof(ToolStripListItem).IsInstanceOfType(DataGrid.Columns[i].HeaderCell.ContextMenuStrip.Items[2]))
				{
					List<object> checedItems = ((ToolStripListItem)DataGrid.Columns[i].HeaderCell.ContextMenuStrip.Items[2]).CheckedItems;
					List<string> checkValues = new List<string>();
					foreach (Object itm in checedItems)
					{
						checkValues.Add(itm.ToString());
					}
					filters.Add(i, checkValues);
				}
			}

			// Positions are in sorted order, matching Row(i), because that is what HideRows
			// expects.
			List<int> hiddenRows = new List<int>();
			for (int i = 0; i < m_holdData.Count; i++)
			{
				bool bVisible = true;
				foreach (int col in filters.Keys)
				{
					// Rows shorter than the filtered column are not filtered on it.
					if (col < m_holdData.Row(i).Length)
					{
						object[] row = m_holdData.Row(i);
						if (row[col] != null && !filters[col].Contains(row[col].ToString()))
						{
							// For drop-down values the selected option is tested. A match moves on
							// to the next column; a miss hides the row, since such a pair is not
							// IFilterable.
							if (typeof(KeyValuePair<int, object[]>).IsInstanceOfType(row[col]))
							{
								if (filters[col].Contains(((KeyValuePair<int, object[]>)row[col]).Value[((KeyValuePair<int, Object[]>)row[col]).Key].ToString()))
									continue;
							}
							// IFilterable values decide for themselves; every other value hides
							// the row. Example: with checked {"A","B"}, a row holding "C" is
							// hidden.
							if (typeof(IFilterable).IsInstanceOfType(row[col]))
							{
								if (!((IFilterable)row[col]).MatchesFilter(filters[col]))
								{
									bVisible = false;
									break;
								}
							}
							else
							{
								bVisible = false;
								break;
							}
						}
					}
				}
				if (!bVisible)
				{
					hiddenRows.Add(i);
				}
			}
			m_holdData.HideRows(hiddenRows);
		}

		/// <summary>
		/// _cols lists data column indices. Grid column i is shown only if i &gt; 0 and i - 1 is
		/// not listed, so {0} hides grid column 1 and the key column always stays hidden.
		/// </summary>
		public void HideColumns(List<int> _cols)
		{
			for (int i = 0; i < DataGrid.Columns.Count; i++)
			{
				DataGrid.Columns[i].Visible = (i > 0 && !_cols.Contains(i-1));
			}
		}

		/// <summary>
		/// Supplies each virtual-mode cell from the holder's visible rows, so row i of the grid is
		/// visible row i in the current sort and filter. Exceptions are traced and leave the cell
		/// empty.
		/// </summary>
		private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			try
			{
				int iRow = e.RowIndex;
				if (m_holdData != null && m_holdData.VisibleCount > 0)
				{
					if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(DataGrid.Columns[e.ColumnIndex]))
					{
						// A KeyValuePair<int, object[]> cell carries its own option list in Value
						// and the chosen index in Key.
						if (typeof(KeyValuePair<int, object[]>).IsInstanceOfType(m_holdData[iRow][e.ColumnIndex]))
						{
							KeyValuePair<int, object[]> kv = (KeyValuePair<int, object[]>)m_holdData[iRow][e.ColumnIndex];

							DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)DataGrid.Rows[iRow].Cells[e.ColumnIndex];
							// The cell's item list is rebuilt only when it differs element-wise
							// from the row's options, e.g. 3 items against a 4-element array.
							bool isEquals = (comboCell.Items.Count == kv.Value.Length);
							if (isEquals)
							{
								for (int i = 0; i < comboCell.Items.Count; i++)
								{
									if (!(isEquals = comboCell.Items[i].Equals(kv.Value[i])))
										break;
								}
							}
							// Tag marks the cell while its items are replaced, so a nested request
							// for the same cell does not rebuild them again.
							if (!isEquals && comboCell.Tag == null)
							{
								comboCell.Items.Clear();
								comboCell.Tag = true;
								comboCell.Items.AddRange(kv.Value);
								comboCell.Tag = null;
							}
							// Shows the selected option, e.g. Key 1 with options {"a","b"} shows
							// "b".
							e.Value = kv.Value[kv.Key];
						}
						else
						{
							e.Value = m_holdData[iRow][e.ColumnIndex];
						}
					}
					else
					{
						e.Value = m_holdData[iRow][e.ColumnIndex];
					}
				}
			}
			catch (Exception exception)
			{
				TracerUtils.Tracer.Exception( exception );
			}
		}

		/// <summary>
		/// Writes drop-down edits back into the visible holder row; other columns are read-only and
		/// never pushed.
		/// </summary>
		private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
		{
			try
			{
				int iRow = e.RowIndex;
				if (m_holdData != null && m_holdData.VisibleCount > 0 && typeof(DataGridViewComboBoxColumn).IsInstanceOfType(DataGrid.Columns[e.ColumnIndex]) )
				{
					if (typeof(KeyValuePair<int, object[]>).IsInstanceOfType(m_holdData[iRow][e.ColumnIndex]))
					{
						KeyValuePair<int, object[]> kv = (KeyValuePair<int, object[]>)m_holdData[iRow][e.ColumnIndex];
						for (int i = 0; i < kv.Value.Length; i++)
						{
							if (e.Value.Equals(kv.Value[i]))
							{
								// KeyValuePair is immutable, so a new pair with the index of the
								// matching option replaces the old one. A value not found among
								// the options is ignored.
								m_holdData[iRow][e.ColumnIndex] = new KeyValuePair<int, object[]>(i, kv.Value);
								if (m_columns[e.ColumnIndex - 1].Value.bLink && ReportLinkSelected != null)
									ReportLinkSelected(this, new ReportLinkSelectedEventArgs(m_columns[e.ColumnIndex - 1].Value.sLinkClass, m_columns[e.ColumnIndex - 1].Value.iLinkFlavour, new KeyValuePair<object, object>(this.m_holdData[iRow][0], e.Value)));
								break;
							}
						}
					}
					else
					{
						m_holdData[iRow][e.ColumnIndex] = e.Value;
					}
				}
			}
			catch (System.Exception exception)
			{
				TracerUtils.Tracer.Exception( exception );
			}
		}
		/// <summary>
		/// Signature used to marshal SetData onto the UI thread through Invoke.
		/// </summary>
		private delegate void SetDataDelegate( DataHolder value );
		/// <summary>
		/// Loads the holder into whichever control is active. It records the export format,
		/// rebuilds the column visibility and the header filter menus, applies the filters, reloads
		/// the virtual rows, and restores the selection and scroll position when Checked. It always
		/// ends by raising DataLoadComplete unless an exception is traced.
		/// </summary>
		private void SetData(DataHolder value)
		{
			try
			{
				if (value != null)
				{
					this.m_holdData = value;
					// A header row with Panels passes them to the base title bar.
					if (value.HasPanel)
						TitleBarAdditionalFields = value.AdditionalFields;

					if( UsingRTFBox )
					{
						m_TypeOfDataExport = TypeOfDataExportEnum.RTF;
						string dataIn = value.DataRTF;
						// Tag caches the last RTF text, so identical data does not reset the text,
						// caret or scroll position.
						if( RTFBox.Tag == null || RTFBox.Tag.ToString() != dataIn )
						{
							this.RTFBox.Rtf = dataIn;
							RTFBox.Tag = dataIn;
							// Puts the caret at the end and scrolls to it, so the end of the
							// document is in view; a failing scroll is ignored.
							this.RTFBox.SelectionStart = RTFBox.Rtf.Length;
							this.RTFBox.SelectionLength = 0;
							try
							{
								this.RTFBox.ScrollToCaret();
							}
							catch (Exception){}
						}
					}
					else
					if (value.Count > 0)
					{
						m_TypeOfDataExport = TypeOfDataExportEnum.CSV;
						// Grid column indices to hide. When HasPanel this is the list stored in
						// the header row, so the Clear and Add below change that list in place.
						List<int> iHiddenColumns = m_holdData.HideColumns;
						String columnVisibilities = String.Empty;
						if (dgvContextMenu != null)
							columnVisibilities = dgvContextMenu.ColumnVisibilities;
						// A saved visibility string from the column-hide helper overrides the
						// holder's list.
						if (!String.IsNullOrEmpty(columnVisibilities))
							iHiddenColumns.Clear();
						// Character i describes grid column i + 1, and '0' hides it. Example:
						// "1011" hides grid column 2.
						for (int i = 0; i < columnVisibilities.Length && i < this.DataGrid.ColumnCount - 1; i++)
						{
							if (columnVisibilities[i] == '0' && !iHiddenColumns.Contains(i + 1))
								iHiddenColumns.Add(i + 1);
						}

						Dictionary<int, List<string>> filterList = new Dictionary<int, List<string>>();
						for (int i = 0; i < DataGrid.Columns.Count; i++)
						{
							// Filter candidates are text columns with no format (non-numeric) and
							// drop-down columns.
							if (typeof(DataGridViewTextBoxColumn).IsInstanceOfType(DataGrid.Columns[i]) && String.IsNullOrEmpty(DataGrid.Columns[i].DefaultCellStyle.Format) && !filterList.ContainsKey(i) )
								filterList.Add(i, new List<string>());
							else if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(DataGrid.Columns[i]) && !filterList.ContainsKey(i) )
								filterList.Add(i, new List<string>());
							
							// Column 0, the key, is always hidden.
							this.DataGrid.Columns[i].Visible = (i > 0 && !iHiddenColumns.Contains(i));
						}

						foreach (int key in filterList.Keys)
						{
							for (int i = 0; i < m_holdData.Count; i++)
							{
								// Distinct values are collected as strings. Drop-down pairs
								// contribute all their options, drop-down columns their item list,
								// IFilterable values whatever ExtractFilter adds, and other values
								// their ToString.
								if (typeof(KeyValuePair<int, object[]>).IsInstanceOfType(m_holdData.Row(i)[key]))
								{
									KeyValuePair<int, object[]> kv = (KeyValuePair<int, object[]>)m_holdData.Row(i)[key];
									for (int j = 0; j < kv.Value.Length; j++)
									{
										if (!filterList[key].Contains(kv.Value[j].ToString()))
										{
											filterList[key].Add(kv.Value[j].ToString());
										}
									}
								}
								else if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(this.DataGrid.Columns[key]))
								{
									DataGridViewComboBoxColumn cboColumn = (DataGridViewComboBoxColumn)DataGrid.Columns[key];
									for (int j = 0; j < cboColumn.Items.Count; j++)
									{
										if (!filterList[key].Contains(cboColumn.Items[j].ToString()))
										{
											filterList[key].Add(cboColumn.Items[j].ToString());
										}
									}
								}
								else if (typeof(IFilterable).IsInstanceOfType(m_holdData.Row(i)[key]))
								{
									((IFilterable)m_holdData.Row(i)[key]).ExtractFilter(filterList[key]);
								}
								else if (m_holdData.Row(i)[key] != null && !filterList[key].Contains(m_holdData.Row(i)[key].ToString()))
								{
									filterList[key].Add(m_holdData.Row(i)[key].ToString());
								}
							}
						}
						for (int i = 0; i < DataGrid.Columns.Count; i++)
						{
							// A filter menu is built only when a column has at least two distinct
							// values; otherwise any menu is removed.
							if (filterList.ContainsKey(i) && filterList[i].Count > 1)
							{
								ContextMenuStrip old = DataGrid.Columns[i].HeaderCell.ContextMenuStrip;
								if (old == null)
									old = new ContextMenuStrip();
								ContextMenuStrip cms = new ContextMenuStrip();
								// Sorted as strings, so "10" comes before "9" in the list.
								filterList[i].Sort();
								ToolStripListItem list = new ToolStripListItem();
								cms.Items.Add(Localization.EnumString( ContextMenuItems.SelectAll), null, new EventHandler( this.OnGridFilterSelectAll));
								cms.Items.Add(Localization.EnumString( ContextMenuItems.HideAll), null, new EventHandler( this.OnGridFilterHideAll));
								// The order Select All, Hide All, list is what other methods rely
								// on when they read Items[2].
								cms.Items.Add(list);								
								list.Items.AddRange(filterList[i].ToArray());
								List<Object> checkedList = new List<object>();
								float maxWidth = 80;

								using (Graphics graphic = CreateGraphics())
								{
									if (old != null && old.Items.Count > 2 && typeof(ToolStripListItem).IsInstanceOfType(old.Items[2]))
									{
										foreach (Object itm in list.Items)
										{
											SizeF size = graphic.MeasureString(itm.ToString(), this.Font);
											float width = size.Width;
											if (width > maxWidth)
											{
												maxWidth = width;
											}

											// Values already in the previous list keep their
											// checked state. Values new since the last load start
											// checked, so new data is shown rather than filtered
											// out.
											if (((ToolStripListItem)old.Items[2]).Items.Contains(itm))
											{
												if (((ToolStripListItem)old.Items[2]).CheckedItems.Contains(itm))
												{
													checkedList.Add(itm);
												}
											}
											else
											{
												checkedList.Add(itm);
											}
										}
									}
									else
									{
										foreach (Object itm in list.Items)
										{
											SizeF size = graphic.MeasureString(itm.ToString(), this.Font);
											float width = size.Width;
											if (width > maxWidth)
											{
												maxWidth = width;
											}
											checkedList.Add(itm);
										}
									}
								}
								// The list width follows the widest value in the grid's font,
								// never below 80.
								list.ListWidth = (int)maxWidth;
								list.CheckedItems = checkedList;
								list.CheckedChanged += new EventHandler(OnGridFilterUpdate);
								DataGrid.Columns[i].HeaderCell.ContextMenuStrip = cms;
								// The replaced menu is disposed after the new one is attached;
								// when there was none, the placeholder strip created above is
								// disposed.
								old.Dispose();
							}
							else
							{
								DataGrid.Columns[i].HeaderCell.ContextMenuStrip = null;
							}
						}
						
						// On the first load without fill mode, columns size to their displayed
						// cells while rows load, and are set back to NotSet after the reload
						// below.
						if (m_holdData.FirstTime && !this.m_bFillGrid)
						{
							for (int i = 0; i < this.DataGrid.Columns.Count; i++)
							{
								this.DataGrid.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
							}
						}


						// The current cell, the first selected row and the scroll positions are
						// captured before the reload, which drops all grid rows.
						this.m_bIgnoreSelect = true;
						int iSelectedRows = -1;
						int iFirstDisplayedCellRow = -1;
						int iFirstDisplayedCellColumn = -1;
						int iCurrentRow = -1;
						int iCurrentColumn = -1;
						if (this.DataGrid.CurrentCell != null)
						{
							iCurrentRow = this.DataGrid.CurrentCell.RowIndex;
							iCurrentColumn = this.DataGrid.CurrentCell.ColumnIndex;
						}
						if (this.DataGrid.SelectedRows.Count > 0)
							iSelectedRows = this.DataGrid.SelectedRows[0].Index;
						if (this.DataGrid.FirstDisplayedCell != null)
						{
							iFirstDisplayedCellRow = this.DataGrid.FirstDisplayedCell.RowIndex;
							iFirstDisplayedCellColumn = this.DataGrid.FirstDisplayedCell.ColumnIndex;
						}
						int iScrollingColumn = this.DataGrid.FirstDisplayedScrollingColumnIndex;
						int iScrollingRow = this.DataGrid.FirstDisplayedScrollingRowIndex;
						this.DataGrid.VirtualMode = false;
						this.DataGrid.RowCount = 0;
						this.ExecuteGridFilterUpdate();
						this.DataGrid.VirtualMode = true;
						this.DataGrid.RowCount = m_holdData.VisibleCount;

						// Selection and scrolling are restored only when Checked.
						if (this.Checked)
						{
							if (iSelectedRows > -1)
							{
								this.DataGrid.ClearSelection();
								// Positions are clamped to the new row count; e.g. row 12 selected
								// before and 8 rows now selects row 7.
								if (iSelectedRows >= DataGrid.RowCount)
									iSelectedRows = DataGrid.RowCount - 1;
								if (iSelectedRows >= 0)
									DataGrid.Rows[iSelectedRows].Selected = true;
								if (iFirstDisplayedCellRow >= this.DataGrid.RowCount)
								{
									iFirstDisplayedCellRow = this.DataGrid.RowCount - 1;
								}
								if (iFirstDisplayedCellRow >= 0)
									this.DataGrid.FirstDisplayedCell = this.DataGrid.Rows[iFirstDisplayedCellRow].Cells[iFirstDisplayedCellColumn];
							}
							if (iCurrentRow > -1)
							{
								if (iCurrentRow >= this.DataGrid.RowCount)
								{
									iCurrentRow = this.DataGrid.RowCount - 1;
								}
								if (iCurrentRow >= 0 && this.DataGrid.ColumnCount > 1)
								{
									this.DataGrid.CurrentCell = this.DataGrid.Rows[iCurrentRow].Cells[iCurrentColumn];
								}
							}
							if (iScrollingColumn >= this.DataGrid.Columns.Count)
							{
								iScrollingColumn = this.DataGrid.Columns.Count - 1;
							}
							if (iScrollingRow >= this.DataGrid.Rows.Count)
							{
								iScrollingRow = this.DataGrid.Rows.Count - 1;
							}
							// A scroll position of 0 is left alone, since the reloaded grid
							// already starts there.
							if (iScrollingColumn > 0)
							{
								this.DataGrid.FirstDisplayedScrollingColumnIndex = iScrollingColumn;
							}
							if (iScrollingRow > 0)
							{
								this.DataGrid.FirstDisplayedScrollingRowIndex = iScrollingRow;
							}	
						
							this.DataGrid.Refresh();
							this.OnCheckedChanged(this, new EventArgs());
						}


						this.m_bIgnoreSelect = false;
						if (m_holdData.FirstTime && !this.m_bFillGrid)
						{
							for (int i = 0; i < this.DataGrid.Columns.Count; i++)
							{
								this.DataGrid.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
							}
						}

					}
					else
					{
						// An empty holder clears the grid.
						DataGrid.Rows.Clear();
						DataGrid.RowCount = 0;
					}
				}
				else
				{
					DataGrid.Rows.Clear();
					DataGrid.RowCount = 0;
				}
				if (this.DataLoadComplete != null)
				{
					this.DataLoadComplete(this, null);
				}
			}
			catch (System.Exception exception)
			{
				TracerUtils.Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// The column-hide helper is disposed on every call, before the designer components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (dgvContextMenu != null)
			{
				dgvContextMenu.Dispose();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the grid and the rich text box docked to fill the base Panel; the Columns setter
		/// decides which one is visible.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.DataGrid = new System.Windows.Forms.DataGridView();
			this.RTFBox = new System.Windows.Forms.RichTextBox();
			((System.ComponentModel.ISupportInitialize)(this.DataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// DataGrid
			// 
			this.DataGrid.AllowUserToAddRows = false;
			this.DataGrid.AllowUserToResizeRows = false;
			this.DataGrid.AllowUserToDeleteRows = false;
			this.DataGrid.RowHeadersVisible = false;
			this.DataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.DataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.DataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.DataGrid.Location = new System.Drawing.Point(0, 0);
			this.DataGrid.Name = "DataGrid";
			this.DataGrid.Size = new System.Drawing.Size(622, 120);
			this.DataGrid.TabIndex = 1;
			// 
			// RTFBox
			// 
			this.RTFBox.BackColor = System.Drawing.SystemColors.Window;
			this.RTFBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RTFBox.Location = new System.Drawing.Point(0, 0);
			this.RTFBox.Name = "RTFBox";
			this.RTFBox.ReadOnly = true;
			this.RTFBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
			this.RTFBox.Size = new System.Drawing.Size(622, 120);
			this.RTFBox.TabIndex = 1;
			// 
			// DropDownGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Panel.Controls.Add(this.RTFBox);
			this.Panel.Controls.Add(this.DataGrid);
			this.Name = "DropDownGrid";
			this.Size = new System.Drawing.Size(622, 150);
			((System.ComponentModel.ISupportInitialize)(this.DataGrid)).EndInit();
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Wraps the caller's row list without copying it. m_Index gives the sort order, and
        /// m_VisibleIndex the rows left after filtering, both as positions in m_Data. Count and
        /// Row(i) cover all rows in sort order, while VisibleCount and the indexer cover only
        /// filtered-visible rows.
        /// </summary>
        private class DataHolder : IComparer<int>
        {
			List<object[]> m_Data;
            int[] m_Index;
			int[] m_VisibleIndex;
			/// <summary>
			/// True when the first row's first cell is a Panel or a List&lt;int&gt;. That row then
			/// carries title bar Panels and hidden column indices instead of data, and is left out
			/// of m_Index.
			/// </summary>
			public bool HasPanel = false;
			/// <summary>
			/// Set by the Data setter: true only for the holder created when no holder existed
			/// before.
			/// </summary>
			public bool FirstTime = false;
			public DataHolder(List<object[]> data)
			{
				m_Data = data;
				HasPanel = m_Data.Count > 0 && (typeof(Panel).IsInstanceOfType(m_Data[0][0]) || typeof(List<int>).IsInstanceOfType(m_Data[0][0]));
				if (HasPanel)
				{
					m_Index = new int[m_Data.Count - 1];
					for (int i = 1; i < m_Data.Count; i++)
					{
						m_Index[i - 1] = i;
					}
				}
				else
				{
					m_Index = new int[m_Data.Count];
					for (int i = 0; i < m_Data.Count; i++)
					{
						m_Index[i] = i;
					}
				}

				// Every row starts visible until HideRows is called.
				m_VisibleIndex = new int[m_Index.Length];
				Array.Copy(m_Index, m_VisibleIndex, m_Index.Length);
			}

			public int Count
			{
				get
				{
					return m_Index.Length;
				}
			}

			public int VisibleCount
			{
				get
				{
					return m_VisibleIndex.Length;
				}
			}

			/// <summary>
			/// i is a visible position, as used by the virtual-mode cell handlers.
			/// </summary>
			public Object[] this[int i]
			{
				get
				{
					return m_Data[m_VisibleIndex[i]];
				}
			}

			/// <summary>
			/// i is a sorted position over all rows, including filtered ones.
			/// </summary>
			public Object[] Row(int i)
			{
				return m_Data[m_Index[i]];
			}

			/// <summary>
			/// rows holds sorted positions; they are removed from a copy of m_Index in descending
			/// order, so earlier removals do not shift later ones. Example: m_Index [3,1,2] with
			/// rows {0,2} leaves [1]. The caller's list is sorted in place.
			/// </summary>
			public void HideRows( List<int> rows )
			{
				List<int> visIndex = new List<int>(m_Index);
				rows.Sort();
				for (int i = rows.Count-1; i >= 0; i--)
				{
					visIndex.RemoveAt(rows[i]);
				}
				m_VisibleIndex = visIndex.ToArray();
			}

            /// <summary>
            /// Orders m_Data indices a and b by the sort column. Nulls come first, values that both
            /// parse as doubles compare numerically ("9" before "10"), and anything else compares
            /// as strings. Equal values keep their data order. Descending negates the whole result,
            /// so ties reverse too.
            /// </summary>
            public int Compare(int a, int b)
            {
				int retVal = 0;

				Object objA;
				Object objB;
				// For drop-down pairs, the selected option is compared, not the pair.
				if (m_listVal)
				{
					objA = ((KeyValuePair<int, Object[]>)m_Data[a][m_sortIndex]).Value[((KeyValuePair<int, Object[]>)m_Data[a][m_sortIndex]).Key];
					objB = ((KeyValuePair<int, Object[]>)m_Data[b][m_sortIndex]).Value[((KeyValuePair<int, Object[]>)m_Data[b][m_sortIndex]).Key];
				}
				else
				{
					objA = m_Data[a][m_sortIndex];
					objB = m_Data[b][m_sortIndex];
				}

				if (objA == null && objB == null)
				{
					retVal = 0;
				}
				else if (objA == null && objB != null)
				{
					retVal = -1;
				}
				else if (objA != null && objB == null)
				{
					retVal = 1;
				}
				else
				{
					//Numerical Values, this is provided to correct precision shown in csv/table
					double dblA;
					double dblB;
					if (Double.TryParse(objA.ToString(), out dblA) && Double.TryParse(objB.ToString(), out dblB))
					{
						if (dblA < dblB)
						{
							retVal = -1;
						}
						if (dblA > dblB)
						{
							retVal = 1;
						}
					}
					else
					{				
						retVal = string.Compare(objA.ToString(), objB.ToString());
					}
					if (retVal == 0)
					{
						if (a < b)
						{
							retVal = -1;
						}
						if (a > b)
						{
							retVal = 1;
						}
					}
				}
				if (!m_sortDesc)
                {
                    return retVal;
                }
                else
                {
                    return retVal * -1;
                }
			}

			/// <summary>
			/// Panels in the header row, or null when there is no header row or it holds none.
			/// </summary>
			public object[] AdditionalFields
			{
				get {
					List<object> res = new List<object>();
					if (this.HasPanel)
						for (int i = 0; i < m_Data[0].Length; i++)
						{
							if (typeof(Panel).IsInstanceOfType(m_Data[0][i]))
								res.Add(m_Data[0][i]);
						}

					if (res.Count > 0)
						return res.ToArray();
					else
						return null;
				}
			}

			/// <summary>
			/// The first List&lt;int&gt; in the header row, returned as that same list; otherwise a
			/// new empty list.
			/// </summary>
			public List<int> HideColumns
			{
				get
				{
					List<int> res = new List<int>();
					if (this.HasPanel)
						for (int i = 0; i < m_Data[0].Length; i++)
						{
							if (typeof(List<int>).IsInstanceOfType(m_Data[0][i]))
							{
								res = (List<int>)m_Data[0][i];
								break;
							}
						}
					return res;
				}
			}
			/// <summary>
			/// The first cell of the first data row as text; empty when there are no data rows.
			/// </summary>
			public String DataRTF
			{
				get
				{
					String dataRTF = String.Empty;
					if( m_Data.Count > (HasPanel ? 1 : 0) )
					{
						dataRTF = m_Data[(HasPanel ? 1 : 0)][0].ToString();
					}
					return dataRTF;
				}
			}
			protected bool m_sortDesc = false;
			protected bool m_listVal = false;
			protected int m_sortIndex = -1;

			public void Sort(int iCol)
			{
				// Whether the column holds drop-down pairs is judged from the first data row only.
				m_listVal = (m_Data.Count > (HasPanel ? 1 : 0) && typeof( KeyValuePair<int, Object[]>).IsInstanceOfType( m_Data[(HasPanel ? 1 : 0)][iCol] ) );

				// Clicking the sort column again toggles the direction; a new column sorts
				// ascending.
				if (iCol == m_sortIndex)
				{
					m_sortDesc = !m_sortDesc;
				}
				else
				{
					m_sortIndex = iCol;
					m_sortDesc = false;
				}
				// Only the order index is sorted; callers re-run the filter so that m_VisibleIndex
				// follows the new order.
				Array.Sort( m_Index, this );
			}

			/// <summary>
			/// Carries the sort column, direction and pair mode from the previous holder, and sorts
			/// when a column was set; -1 means unsorted.
			/// </summary>
			public void CopySort(DataHolder dh)
			{
				m_sortIndex = dh.m_sortIndex;
				m_sortDesc = dh.m_sortDesc;
				m_listVal = dh.m_listVal;
				if (m_sortIndex >= 0)
				{
					Array.Sort(m_Index, this);
				}
			}

        }

		/// <summary>
		/// Menu item hosting a CheckListBox, 200 pixels high, used as the value list in the header
		/// filter menus. It forwards the box's CheckedChanged event with itself as sender.
		/// </summary>
		private class ToolStripListItem : ToolStripControlHost
		{
			private CheckListBox m_inner;
			public ToolStripListItem() : base( new CheckListBox())
			{
				m_inner = (CheckListBox)Control;
				m_inner.MinimumSize = new Size(80, 200);
				m_inner.MaximumSize = new Size(1000, 200);
				m_inner.CheckedChanged += new EventHandler(OnCheckedChanged);
			}
			public List<object> CheckedItems
			{
				get
				{
					return m_inner.CheckedItems;
				}
				set
				{
					m_inner.CheckedItems = value;
				}
			}
			public ListBox.ObjectCollection Items
			{
				get
				{
					return m_inner.Items;
				}
			}

			/// <summary>
			/// Fixes the width by setting both minimum and maximum to the value plus 45; e.g. 120
			/// gives a 165-pixel box, and the getter returns 120 again.
			/// </summary>
			public int ListWidth
			{
				get
				{
					return m_inner.MinimumSize.Width - 45;
				}
				set
				{
					m_inner.MinimumSize = new Size(value + 45, 200);
					m_inner.MaximumSize = new Size(value + 45, 200);
				}
			}
			public event EventHandler CheckedChanged;
			private void OnCheckedChanged(object sender, EventArgs e)
			{
				try
				{
					if (this.CheckedChanged != null)
						CheckedChanged(this, e);
				}
				catch (Exception exception)
				{
					TracerUtils.Tracer.Exception( exception );
				}
			}
		}
    }
}
