// Stand-in for the DDK V2 channel time table with row commands (namespace ...InstrumentMethodEditor.Components):
// the channel time grid whose rows are the channels' timed property steps; append, insert and remove rows,
// sort them by time, and drop the timed steps of a deactivated channel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using MethodTime = Mivotor.Torrerix.DDK.V2.Symbols.MethodTime;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public partial class ChannelTimeGridControl : ChannelTimeGridComponent
    {
        private IEditorComponent m_Component;
        private IList<IChannelDescription> m_Channels = new List<IChannelDescription>();
        private IList<ChannelGridColumnInfo> m_Columns = new List<ChannelGridColumnInfo>();

        public bool ShowChannelColumn
        {
            get { return Grid.Columns.Count < 2 || Grid.Columns[1].Visible; }
            set { if (Grid.Columns.Count > 1) Grid.Columns[1].Visible = value; m_ShowChannelColumn = value; }
        }
        private bool m_ShowChannelColumn = true;

        public new void Init(IEditorComponent component, IEnumerable<IChannelDescription> channels, IList<ChannelGridColumnInfo> columns)
        {
            m_Component = component;
            m_Columns = columns ?? new List<ChannelGridColumnInfo>();
            m_Channels = channels.Where(c => m_Columns.Any(info => c.Symbol.Child(info.PropertyName) != null)).ToList();
            base.Init(component, m_Channels, m_Columns);
            ShowChannelColumn = m_ShowChannelColumn;
        }

        public bool CanInsertRowAtSelection { get { return SelectedRowIndexes().Any(); } }

        public bool CanRemoveSelectedRows { get { return SelectedRowIndexes().Any(); } }

        /// <summary>Appends a row one minute after the last one (at 0 min when empty) for the first channel, holding its current values.</summary>
        public void AddRow()
        {
            var rows = ReadRows();
            if (rows.Count == 0)
            {
                if (m_Channels.Count > 0)
                    WriteRow(MethodTime.FromMinutes(0), m_Channels[0], m_Columns.Select(info => CurrentValue(m_Channels[0], info)).ToArray());
            }
            else
            {
                var last = rows.Last();
                WriteRow(MethodTime.FromMinutes(last.Item1.Minutes + 1), last.Item2, last.Item3);
            }
            UpdateGrid();
        }

        /// <summary>Inserts a copy of the selected row halfway between it and the row before it.</summary>
        public void InsertRowAtSelection()
        {
            var rows = ReadRows();
            int index = SelectedRowIndexes().FirstOrDefault();
            if (index < 0 || index >= rows.Count)
                return;
            double before = index == 0 ? 0 : rows[index - 1].Item1.Minutes;
            double at = rows[index].Item1.Minutes;
            WriteRow(MethodTime.FromMinutes(index == 0 && at == 0 ? 0 : (before + at) / 2), rows[index].Item2, rows[index].Item3);
            UpdateGrid();
        }

        public void RemoveSelectedRows()
        {
            var rows = ReadRows();
            foreach (int index in SelectedRowIndexes().Where(i => i < rows.Count).ToList())
                WriteRow(rows[index].Item1, rows[index].Item2, new double?[m_Columns.Count]);
            UpdateGrid();
        }

        /// <summary>Shows the rows in the order of their times (the method keeps its time steps ordered).</summary>
        public void Sort()
        {
            UpdateGrid();
        }

        public void RemoveScriptStepsForDeactivatedChannel(string channelName)
        {
            foreach (var row in ReadRows().Where(r => r.Item2.Name == channelName).ToList())
                WriteRow(row.Item1, row.Item2, new double?[m_Columns.Count]);
            UpdateGrid();
        }

        private IEnumerable<int> SelectedRowIndexes()
        {
            var indexes = Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Concat(Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index));
            return indexes.Where(i => i >= 0).Distinct().OrderBy(i => i);
        }

        private void WriteRow(MethodTime time, IChannelDescription channel, double?[] values)
        {
            for (int i = 0; i < m_Columns.Count; i++)
                if (channel.Symbol.Child(m_Columns[i].PropertyName) is INumericProperty)
                    SetValue(time, channel.Name, m_Columns[i].PropertyName, values[i]);
        }

        /// <summary>The channel's value of a column in the initial conditions, else the property's minimum.</summary>
        private double? CurrentValue(IChannelDescription channel, ChannelGridColumnInfo info)
        {
            var property = channel.Symbol.Child(info.PropertyName) as INumericProperty;
            if (property == null)
                return null;
            foreach (IStage stage in m_Component.EditMethod.Stages)
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    IPropertyStep step = timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == property && !s.Removed);
                    if (step != null && step.ValueExpression.ValueAsConstantDouble.HasValue)
                        return step.ValueExpression.ValueAsConstantDouble;
                }
            return property.DataType.Minimum;
        }
    }
}
