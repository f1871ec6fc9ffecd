// Stand-in for the DDK V2 channel time table (namespace ...InstrumentMethodEditor.Components): a table of
// timed settings of the channels' properties. Each row is a time, a channel and one value per column,
// read from and written as property steps in the time steps of the Separation stage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using MethodTime = Mivotor.Torrerix.DDK.V2.Symbols.MethodTime;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class ChannelTimeGridComponent : UserControl
    {
        private const int TimeColumn = 0, ChannelColumn = 1, FirstPropertyColumn = 2;
        private readonly DataGridView m_Grid;
        private IEditorComponent m_Component;
        private IList<IChannelDescription> m_Channels = new List<IChannelDescription>();
        private IList<ChannelGridColumnInfo> m_Columns = new List<ChannelGridColumnInfo>();
        private bool m_Showing;

        public ChannelTimeGridComponent()
        {
            m_Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                Name = "m_Grid",
            };
            m_Grid.CellValueChanged += OnCellValueChanged;
            Controls.Add(m_Grid);
        }

        public DataGridView Grid { get { return m_Grid; } }

        public void Init(IEditorComponent component, IEnumerable<IChannelDescription> channels, IList<ChannelGridColumnInfo> columns)
        {
            m_Component = component;
            m_Columns = columns ?? new List<ChannelGridColumnInfo>();
            m_Channels = channels.Where(c => m_Columns.Any(info => c.Symbol.Child(info.PropertyName) != null)).ToList();
            m_Grid.Columns.Clear();
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Time [min]", Name = "Time" });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Channel", Name = "Channel" });
            foreach (ChannelGridColumnInfo info in m_Columns)
                m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = info.DisplayName ?? info.PropertyName, Name = info.PropertyName, ReadOnly = !info.Editable });
            component.PageEnterEvent += (s, e) => UpdateGrid();
            UpdateGrid();
        }

        /// <summary>The timed settings: time, channel and the value of each column (null where none is set).</summary>
        public IList<Tuple<MethodTime, IChannelDescription, double?[]>> ReadRows()
        {
            var rows = new List<Tuple<MethodTime, IChannelDescription, double?[]>>();
            IStage stage = m_Component == null ? null : m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Separation, false);
            if (stage == null)
                return rows;
            foreach (ITimeStep timeStep in stage.TimeSteps)
                foreach (IChannelDescription channel in m_Channels)
                {
                    double?[] values = m_Columns.Select(info => FindStep(timeStep, channel.Symbol.Child(info.PropertyName))).Select(s => s == null ? null : s.ValueExpression.ValueAsConstantDouble).ToArray();
                    if (values.Any(v => v.HasValue))
                        rows.Add(Tuple.Create(timeStep.Time, channel, values));
                }
            return rows;
        }

        public void UpdateGrid()
        {
            m_Showing = true;
            try
            {
                m_Grid.Rows.Clear();
                foreach (var row in ReadRows())
                {
                    var cells = new List<object> { row.Item1.Minutes.ToString("F3", CultureInfo.CurrentCulture), row.Item2.Name };
                    cells.AddRange(row.Item3.Select(v => (object)(v.HasValue ? v.Value.ToString(CultureInfo.CurrentCulture) : string.Empty)));
                    m_Grid.Rows.Add(cells.ToArray());
                }
            }
            finally
            {
                m_Showing = false;
            }
        }

        /// <summary>Writes the value of a channel's property at a time (null removes the step); the message why it is refused, or null.</summary>
        public string SetValue(MethodTime time, string channelName, string propertyName, double? value)
        {
            IChannelDescription channel = m_Channels.FirstOrDefault(c => c.Name == channelName);
            var property = channel == null ? null : channel.Symbol.Child(propertyName) as INumericProperty;
            if (property == null)
                return string.Format("{0} has no {1}.", channelName, propertyName);
            if (value.HasValue && (value < property.DataType.Minimum || value > property.DataType.Maximum))
                return string.Format(CultureInfo.CurrentCulture, "{0} must be between {1} and {2}.", propertyName, property.DataType.Minimum, property.DataType.Maximum);
            IEditMethod method = m_Component.EditMethod;
            ITimeStep timeStep = method.Stages.GetStage(SeparationMethodStage.Separation, true).TimeSteps.GetOrCreateTimeStep(time);
            IPropertyStep step = FindStep(timeStep, property);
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
                    timeStep.SymbolSteps.Add(step);
                }
                step.ValueExpression.ValueAsConstantDouble = value;
            }
            method.SetModified();
            return null;
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Showing || e.RowIndex < 0 || e.ColumnIndex < FirstPropertyColumn)
                return;
            DataGridViewRow row = m_Grid.Rows[e.RowIndex];
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
            double minutes, number;
            string text = Convert.ToString(cell.Value, CultureInfo.CurrentCulture).Trim();
            if (!double.TryParse(Convert.ToString(row.Cells[TimeColumn].Value, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out minutes))
                cell.ErrorText = "Enter the time first.";
            else if (text.Length > 0 && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                cell.ErrorText = string.Format("'{0}' is not a number.", text);
            else
                cell.ErrorText = SetValue(MethodTime.FromMinutes(minutes), Convert.ToString(row.Cells[ChannelColumn].Value), m_Grid.Columns[e.ColumnIndex].Name,
                    text.Length == 0 ? (double?)null : double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture)) ?? string.Empty;
        }

        private static IPropertyStep FindStep(ITimeStep timeStep, ISymbol property)
        {
            return property == null ? null : timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == property && !s.Removed);
        }
    }
}
