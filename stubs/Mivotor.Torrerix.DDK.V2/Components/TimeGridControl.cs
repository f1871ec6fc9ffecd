// Stand-in for the DDK V2 time table (namespace …InstrumentMethodEditor.Components): a table of timed
// settings of a device, one column per property. Each row is a time; its cells are the property steps
// at that time in the Separation stage. Rows keep the order the user gave them until Sort.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using MethodTime = Mivotor.Torrerix.DDK.V2.Symbols.MethodTime;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>A column of a time table: the property and the header it shows.</summary>
    public class TimeGridColumnInfo
    {
        public IProperty Property { get; set; }
        public string DisplayName { get; set; }
    }

    public class TimeGridControl : UserControl
    {
        private readonly DataGridView m_Grid;
        private readonly List<MethodTime> m_Times = new List<MethodTime>();
        private List<TimeGridColumnInfo> m_Columns = new List<TimeGridColumnInfo>();
        private IEditorComponent m_Component;
        private bool m_Showing;
        private bool m_HasError;

        public TimeGridControl()
        {
            m_Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Name = "m_Grid",
            };
            m_Grid.CellValueChanged += OnCellValueChanged;
            m_Grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            Controls.Add(m_Grid);
        }

        public DataGridView Grid { get { return m_Grid; } }
        public event EventHandler SelectionChanged;
        public event EventHandler HasErrorChanged;

        /// <summary>True while a cell holds a value that was refused.</summary>
        public bool HasError { get { return m_HasError; } }
        public bool DataValid { get { return !m_HasError; } }
        public bool CanRemoveSelectedRows { get { return SelectedRows().Any(); } }
        public bool CanInsertRowAtSelection { get { return DataValid && SelectedRows().Count() == 1; } }

        public void Init(IEditorComponent component, IEnumerable<IProperty> properties)
        {
            Init(component, properties.Select(p => new TimeGridColumnInfo { Property = p, DisplayName = p.Name }));
        }

        public void Init(IEditorComponent component, IEnumerable<TimeGridColumnInfo> columns)
        {
            m_Component = component;
            m_Columns = columns.Where(c => c.Property is INumericProperty).ToList();
            m_Grid.Columns.Clear();
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Time", HeaderText = "Time [min]" });
            foreach (TimeGridColumnInfo column in m_Columns)
            {
                string unit = Numeric(column).DataType.Unit;
                m_Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = column.Property.Name,
                    HeaderText = (column.DisplayName ?? column.Property.Name) + (string.IsNullOrEmpty(unit) ? string.Empty : " [" + unit + "]") });
            }
            component.PageEnterEvent += (s, e) => Reload();
            Reload();
        }

        /// <summary>The times of the rows, in the order shown.</summary>
        public IList<MethodTime> RowTimes { get { return m_Times.AsReadOnly(); } }

        /// <summary>The value of a column at a row's time (null where the method has no step).</summary>
        public double? GetValue(int row, int column)
        {
            IPropertyStep step = FindStep(m_Times[row], Numeric(m_Columns[column]), false);
            return step == null ? null : step.ValueExpression.ValueAsConstantDouble;
        }

        /// <summary>Adds a row one minute after the latest, with the last row's values (else the current ones).</summary>
        public void AddRow()
        {
            MethodTime time = m_Times.Count == 0 ? MethodTime.FromMinutes(0) : MethodTime.FromMinutes(m_Times.Max().Minutes + 1);
            AddRowAt(m_Times.Count, time, m_Times.Count - 1);
        }

        /// <summary>Inserts a row before the selected one, halfway to the row above (not before 0 min).</summary>
        public void InsertRowAtSelection()
        {
            if (!CanInsertRowAtSelection)
                return;
            int index = SelectedRows().Single();
            double before = index == 0 ? Math.Min(0, m_Times[0].Minutes) : m_Times[index - 1].Minutes;
            double minutes = Math.Round((before + m_Times[index].Minutes) / 2, 3);
            if (minutes == m_Times[index].Minutes || m_Times.Any(t => t.Minutes == minutes))
                minutes = m_Times[index].Minutes;
            if (m_Times.Any(t => t.Minutes == minutes))
                return;
            AddRowAt(index, MethodTime.FromMinutes(minutes), index);
        }

        /// <summary>Removes the steps of the selected rows.</summary>
        public void RemoveSelectedRows()
        {
            foreach (int index in SelectedRows().OrderByDescending(i => i).ToList())
            {
                foreach (TimeGridColumnInfo column in m_Columns)
                    Write(m_Times[index], Numeric(column), null);
                m_Times.RemoveAt(index);
            }
            Show();
        }

        /// <summary>Orders the rows by time.</summary>
        public void Sort()
        {
            m_Times.Sort();
            Show();
        }

        private void AddRowAt(int index, MethodTime time, int copyFrom)
        {
            foreach (TimeGridColumnInfo column in m_Columns)
            {
                INumericProperty property = Numeric(column);
                IPropertyStep source = copyFrom >= 0 && copyFrom < m_Times.Count ? FindStep(m_Times[copyFrom], property, false) : null;
                double? value = source != null ? source.ValueExpression.ValueAsConstantDouble
                    : property.Value.HasValue ? property.Value.Value : Math.Max(0, property.DataType.Minimum);
                Write(time, property, value);
            }
            m_Times.Insert(index, time);
            Show();
        }

        private void Reload()
        {
            m_Times.Clear();
            IStage stage = m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Separation, false);
            if (stage != null)
                m_Times.AddRange(stage.TimeSteps.Cast<ITimeStep>().Where(t => m_Columns.Any(c => FindStep(t, Numeric(c)) != null)).Select(t => t.Time));
            Show();
        }

        private void Show()
        {
            m_Showing = true;
            try
            {
                m_Grid.Rows.Clear();
                for (int row = 0; row < m_Times.Count; row++)
                {
                    var cells = new List<object> { m_Times[row].Minutes.ToString("F3", CultureInfo.CurrentCulture) };
                    for (int column = 0; column < m_Columns.Count; column++)
                    {
                        double? value = GetValue(row, column);
                        cells.Add(value.HasValue ? value.Value.ToString("F" + Math.Max(0, Numeric(m_Columns[column]).DataType.Digits), CultureInfo.CurrentCulture) : string.Empty);
                    }
                    m_Grid.Rows.Add(cells.ToArray());
                }
            }
            finally
            {
                m_Showing = false;
            }
            SetHasError(false);
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Showing || e.RowIndex < 0 || e.RowIndex >= m_Times.Count)
                return;
            DataGridViewCell cell = m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            string text = (Convert.ToString(cell.Value, CultureInfo.CurrentCulture) ?? string.Empty).Trim();
            double value;
            bool empty = text.Length == 0;
            string error = null;
            if (!empty && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                error = string.Format("'{0}' is not a number.", text);
            else if (e.ColumnIndex == 0)
                error = empty ? "The row needs a time." : MoveRow(e.RowIndex, double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture));
            else
            {
                INumericProperty property = Numeric(m_Columns[e.ColumnIndex - 1]);
                double? number = empty ? (double?)null : double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture);
                if (number < property.DataType.Minimum || number > property.DataType.Maximum)
                    error = string.Format(CultureInfo.CurrentCulture, "{0} must be between {1} and {2}.", property.Name, property.DataType.Minimum, property.DataType.Maximum);
                else
                    Write(m_Times[e.RowIndex], property, number);
            }
            cell.ErrorText = error ?? string.Empty;
            SetHasError(m_Grid.Rows.Cast<DataGridViewRow>().Any(r => r.Cells.Cast<DataGridViewCell>().Any(c => c.ErrorText.Length > 0)));
        }

        /// <summary>Moves a row's steps to another time; the message why not, or null.</summary>
        private string MoveRow(int row, double minutes)
        {
            MethodTime time = MethodTime.FromMinutes(minutes);
            if (minutes < 0)
                return "The time must not be negative.";
            if (m_Times.Where((t, i) => i != row).Contains(time))
                return string.Format(CultureInfo.CurrentCulture, "The table already has a row at {0} min.", minutes);
            foreach (TimeGridColumnInfo column in m_Columns)
            {
                IPropertyStep step = FindStep(m_Times[row], Numeric(column), false);
                double? value = step == null ? null : step.ValueExpression.ValueAsConstantDouble;
                Write(m_Times[row], Numeric(column), null);
                Write(time, Numeric(column), value);
            }
            m_Times[row] = time;
            return null;
        }

        private void SetHasError(bool hasError)
        {
            if (hasError == m_HasError)
                return;
            m_HasError = hasError;
            HasErrorChanged?.Invoke(this, EventArgs.Empty);
        }

        private IEnumerable<int> SelectedRows()
        {
            return m_Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Where(i => i >= 0 && i < m_Times.Count).Distinct();
        }

        private void Write(MethodTime time, INumericProperty property, double? value)
        {
            IEditMethod method = m_Component.EditMethod;
            IPropertyStep step = FindStep(time, property, value.HasValue);
            if (value == null)
            {
                if (step != null)
                    step.Remove();
            }
            else
            {
                if (step == null)
                {
                    step = (IPropertyStep)method.CreateStep(property, m_Component);
                    method.Stages.GetStage(SeparationMethodStage.Separation, true).TimeSteps.GetOrCreateTimeStep(time).SymbolSteps.Add(step);
                }
                step.ValueExpression.ValueAsConstantDouble = value;
            }
            method.SetModified();
        }

        private IPropertyStep FindStep(MethodTime time, INumericProperty property, bool create)
        {
            IStage stage = m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Separation, create);
            ITimeStep timeStep = stage == null ? null : stage.TimeSteps.Cast<ITimeStep>().FirstOrDefault(t => t.Time == time);
            return timeStep == null ? null : FindStep(timeStep, property);
        }

        private static IPropertyStep FindStep(ITimeStep timeStep, ISymbol property)
        {
            return timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == property && !s.Removed);
        }

        private static INumericProperty Numeric(TimeGridColumnInfo column)
        {
            return (INumericProperty)column.Property;
        }
    }
}
