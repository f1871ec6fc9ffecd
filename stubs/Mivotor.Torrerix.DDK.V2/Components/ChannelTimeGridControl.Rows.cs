// Stand-in for the DDK V2 channel time table, what pages read back: the rows as symbol values (time,
// channel, the value of each column), the cell-changed, selection and error events, and the error state
// (a cell holding a refused value).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols;
using MethodTime = Mivotor.Torrerix.DDK.V2.Symbols.MethodTime;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>One row of a channel time table: the time, the channel and the symbol value of each column it sets.</summary>
    public class ChannelTimeGridRowValues
    {
        public ChannelTimeGridRowValues(MethodTime time, IChannelDescription channel, IList<ISymbolValue> values)
        {
            Time = time;
            Channel = channel;
            Values = values;
        }

        public MethodTime Time { get; private set; }
        public IChannelDescription Channel { get; private set; }
        public IList<ISymbolValue> Values { get; private set; }
    }

    public partial class ChannelTimeGridControl
    {
        private bool m_HasError;

        public ChannelTimeGridControl()
        {
            Grid.CellValueChanged += (s, e) =>
            {
                if (e.RowIndex < 0)
                    return;
                SetHasError(Grid.Rows.Cast<DataGridViewRow>().Any(r => r.Cells.Cast<DataGridViewCell>().Any(c => !string.IsNullOrEmpty(c.ErrorText))));
                CellValueChanged?.Invoke(this, new GridCellValueChangedEventArgs(e.RowIndex, e.ColumnIndex));
            };
            Grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<GridCellValueChangedEventArgs> CellValueChanged;
        public event EventHandler<EventArgs> SelectionChanged;
        public event EventHandler<EventArgs> HasErrorChanged;

        /// <summary>True while a cell holds a value that was refused.</summary>
        public bool HasError { get { return m_HasError; } }
        public bool DataValid { get { return !m_HasError; } }

        /// <summary>The rows from the method: per time step of the table's stage and channel, the values set there.</summary>
        public IList<ChannelTimeGridRowValues> GetRowValues()
        {
            var rows = new List<ChannelTimeGridRowValues>();
            IStage stage = m_Component == null ? null : m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Separation, false);
            if (stage == null)
                return rows;
            foreach (ITimeStep timeStep in stage.TimeSteps)
                foreach (IChannelDescription channel in m_Channels)
                {
                    var values = m_Columns.Select(info => channel.Symbol.Child(info.PropertyName))
                        .Select(property => property == null ? null : timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == property && !s.Removed))
                        .Where(step => step != null).Select(step => step.SymbolValue).ToList();
                    if (values.Count > 0)
                        rows.Add(new ChannelTimeGridRowValues(timeStep.Time, channel, values));
                }
            return rows;
        }

        private void SetHasError(bool hasError)
        {
            if (hasError == m_HasError)
                return;
            m_HasError = hasError;
            HasErrorChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
