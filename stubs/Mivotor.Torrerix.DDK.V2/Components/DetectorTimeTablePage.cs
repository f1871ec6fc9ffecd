// Stand-in for the DDK V2 detector time-table page: a page base class with a grid of the detector
// channels' timed property steps (time, channel, one column per property) in the method's time table
// (stage Method). Each row shows the steps of one channel at one time; a value typed in a row (or in the
// blank last row, after its time and channel) writes or updates the property step at that time; a
// constraint error put on a row's value shows on its cell.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class GridCellValueChangedEventArgs : EventArgs
    {
        public GridCellValueChangedEventArgs(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; private set; }
        public int ColumnIndex { get; private set; }
    }

    /// <summary>One row of the time table: a channel at a time with the values of its property steps there.</summary>
    public class DetectorTimeTableRow
    {
        internal DetectorTimeTableRow(MethodTime time, IChannelDescription channel, IList<ISymbolValue> values)
        {
            Time = time;
            Channel = channel;
            Values = values;
        }

        public MethodTime Time { get; private set; }
        public IChannelDescription Channel { get; private set; }
        public IList<ISymbolValue> Values { get; private set; }
    }

    public class DetectorTimeTablePage : UserControl, IInitPage
    {
        private const int TimeColumn = 0, ChannelColumn = 1, FirstPropertyColumn = 2;
        private readonly IList<ChannelGridColumnInfo> m_Columns;
        private readonly Label m_Title = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20, Name = "m_LabelTableTitle" };
        private readonly DataGridView m_Grid;
        private readonly List<DetectorTimeTableRow> m_Rows = new List<DetectorTimeTableRow>();
        private bool m_Showing;

        public DetectorTimeTablePage() : this(null, new List<ChannelGridColumnInfo>(), true) { }

        /// <param name="showChannels">Whether the channel column is shown.</param>
        public DetectorTimeTablePage(IDetector detector, IList<ChannelGridColumnInfo> columns, bool showChannels)
        {
            Detector = detector;
            m_Columns = columns ?? new List<ChannelGridColumnInfo>();
            m_Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                // The last row is always a blank one for a new setting (kept by ShowRows).
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                Name = "m_TimeGrid",
            };
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Time [min]", Name = "Time" });
            m_Grid.Columns.Add(new DataGridViewComboBoxColumn { HeaderText = "Channel", Name = "Channel", Visible = showChannels });
            foreach (ChannelGridColumnInfo info in m_Columns)
                m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = info.DisplayName ?? info.PropertyName, Name = info.PropertyName, ReadOnly = !info.Editable });
            m_Grid.CellValueChanged += OnCellValueChanged;
            Controls.Add(m_Grid);
            Controls.Add(m_Title);
        }

        public IDetector Detector { get; private set; }
        public IEditMethod EditMethod { get; private set; }
        public IPage Page { get; private set; }
        public DataGridView Grid { get { return m_Grid; } }

        public string TableTitle
        {
            get { return m_Title.Text; }
            set { m_Title.Text = value; }
        }

        /// <summary>The number of rows (timed channel settings) in the table.</summary>
        public int GridRowCount { get { return m_Rows.Count; } }

        /// <summary>Raised after a value typed in the table was written.</summary>
        public event EventHandler<GridCellValueChangedEventArgs> GridCellValueChanged;

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            Page = page;
            EditMethod = editMethod;
            var channelColumn = (DataGridViewComboBoxColumn)m_Grid.Columns[ChannelColumn];
            foreach (IChannelDescription channel in TableChannels())
                channelColumn.Items.Add(channel.Name);
            OnInitializePage();
            // The derived page's enter handlers run after the table is read again.
            page.Component.PageEnterEvent += (s, e) => ShowRows();
            ShowRows();
        }

        /// <summary>Called once when the page is initialised (Page and EditMethod are set).</summary>
        protected virtual void OnInitializePage()
        {
        }

        /// <summary>The rows of the table, read from the method's time table.</summary>
        public IList<DetectorTimeTableRow> GetGridRowValues()
        {
            ReadRows();
            return m_Rows.ToList();
        }

        /// <summary>Channels that have at least one of the table's properties.</summary>
        private IEnumerable<IChannelDescription> TableChannels()
        {
            return Detector == null ? Enumerable.Empty<IChannelDescription>()
                : Detector.Channels.Where(c => m_Columns.Any(info => c.Symbol.Child(info.PropertyName) != null));
        }

        private void ReadRows()
        {
            m_Rows.Clear();
            IStage stage = EditMethod == null ? null : EditMethod.Stages.GetStage(SeparationMethodStage.Method, false);
            if (stage == null)
                return;
            foreach (ITimeStep timeStep in stage.TimeSteps)
            {
                foreach (IChannelDescription channel in TableChannels())
                {
                    var values = m_Columns.Select(info => FindStep(timeStep, channel.Symbol.Child(info.PropertyName))).Select(step => step == null ? null : step.SymbolValue).ToList();
                    if (values.Any(v => v != null))
                        m_Rows.Add(new DetectorTimeTableRow(timeStep.Time, channel, values));
                }
            }
        }

        private static IPropertyStep FindStep(ITimeStep timeStep, ISymbol property)
        {
            return property == null ? null : timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == property && !s.Removed);
        }

        private void ShowRows()
        {
            ReadRows();
            m_Showing = true;
            try
            {
                m_Grid.Rows.Clear();
                foreach (DetectorTimeTableRow row in m_Rows)
                {
                    int index = m_Grid.Rows.Add();
                    DataGridViewRow gridRow = m_Grid.Rows[index];
                    gridRow.Tag = row;
                    gridRow.Cells[TimeColumn].Value = row.Time.Minutes.ToString("F3", CultureInfo.CurrentCulture);
                    gridRow.Cells[ChannelColumn].Value = row.Channel.Name;
                    for (int i = 0; i < m_Columns.Count; i++)
                    {
                        ISymbolValue value = row.Values[i];
                        DataGridViewCell cell = gridRow.Cells[FirstPropertyColumn + i];
                        cell.Value = value == null ? string.Empty : value.BindingValue;
                        ShowError(cell, value);
                        if (value != null)
                            value.ConstraintError.ErrorChanged += (s, e) => ShowError(cell, value);
                    }
                }
                m_Grid.Rows.Add();
            }
            finally
            {
                m_Showing = false;
            }
        }

        private static void ShowError(DataGridViewCell cell, ISymbolValue value)
        {
            if (cell.DataGridView == null)
                return;
            cell.ErrorText = value != null && value.ConstraintError.HasError ? value.ConstraintError.ErrorText : string.Empty;
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Showing || e.RowIndex < 0 || e.ColumnIndex < FirstPropertyColumn)
                return;
            DataGridViewRow gridRow = m_Grid.Rows[e.RowIndex];
            DataGridViewCell cell = gridRow.Cells[e.ColumnIndex];
            string text = Convert.ToString(cell.Value, CultureInfo.CurrentCulture).Trim();
            double minutes, number;
            IChannelDescription channel = TableChannels().FirstOrDefault(c => c.Name == Convert.ToString(gridRow.Cells[ChannelColumn].Value));
            if (!TryParse(Convert.ToString(gridRow.Cells[TimeColumn].Value, CultureInfo.CurrentCulture), out minutes) || channel == null)
            {
                cell.ErrorText = "Enter the time and the channel first.";
                return;
            }
            if (!TryParse(text, out number))
            {
                cell.ErrorText = string.Format("'{0}' is not a number.", text);
                return;
            }
            ISymbol property = channel.Symbol.Child(m_Columns[e.ColumnIndex - FirstPropertyColumn].PropertyName);
            if (property == null)
            {
                cell.ErrorText = string.Format("{0} has no {1}.", channel.Name, m_Columns[e.ColumnIndex - FirstPropertyColumn].PropertyName);
                return;
            }
            ITimeStep timeStep = EditMethod.Stages.GetStage(SeparationMethodStage.Method, true).TimeSteps.GetOrCreateTimeStep(MethodTime.FromMinutes(minutes));
            IPropertyStep step = FindStep(timeStep, property);
            if (step == null)
            {
                step = (IPropertyStep)EditMethod.CreateStep(property, Page.Component);
                timeStep.SymbolSteps.Add(step);
            }
            step.ValueExpression.ValueAsConstantDouble = number;
            EditMethod.SetModified();
            cell.ErrorText = string.Empty;
            BeginInvokeShow();
            GridCellValueChanged?.Invoke(this, new GridCellValueChangedEventArgs(e.RowIndex, e.ColumnIndex));
        }

        /// <summary>Shows the rows again once the grid has finished the edit (rows cannot be rebuilt inside it).</summary>
        private void BeginInvokeShow()
        {
            if (IsHandleCreated)
                BeginInvoke((Action)ShowRows);
            else
                ReadRows();
        }

        private static bool TryParse(string text, out double value)
        {
            text = (text ?? string.Empty).Trim();
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
