// Stand-in for the DDK's GC timed-events table (GcTimedEventsPage): a row per timed event of a device
// (a valve): time, one of the device's properties or commands (the excluded names left out) and the value;
// each complete row is a timed step of the method.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents
{
    public class GcTimedEventsPage : UserControl, IInitPage
    {
        private readonly IDevice m_Device;
        private readonly List<ISymbol> m_Symbols;
        private readonly List<ISymbolStep> m_Steps = new List<ISymbolStep>();
        private IEditorComponent m_Component;
        private bool m_Loading;

        public GcTimedEventsPage(IDevice device, IList<string> excludedNames)
        {
            m_Device = device;
            m_Symbols = device == null ? new List<ISymbol>() : device.Children
                .Where(c => (c is INumericProperty || c is ICommand) && (excludedNames == null || !excludedNames.Contains(c.Name))).ToList();
            Grid = new DataGridView { Name = "m_TimedEvents", Dock = DockStyle.Fill, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            Grid.Columns.Add("Time", "Time [min]");
            var symbolColumn = new DataGridViewComboBoxColumn { Name = "Event", HeaderText = "Event" };
            symbolColumn.Items.AddRange(m_Symbols.Select(s => (object)s.Name).ToArray());
            Grid.Columns.Add(symbolColumn);
            Grid.Columns.Add("Value", "Value");
            Controls.Add(Grid);
        }

        public DataGridView Grid { get; private set; }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Component = page.Component;
            ReadSteps();
            Grid.CellValueChanged += (s, e) => WriteSteps();
            Grid.RowsAdded += (s, e) => WriteSteps();
            Grid.RowsRemoved += (s, e) => WriteSteps();
        }

        /// <summary>Replaces the steps of the table by one timed step per complete row.</summary>
        public void WriteSteps()
        {
            if (m_Loading || m_Component == null)
                return;
            IEditMethod method = m_Component.EditMethod;
            foreach (ISymbolStep step in m_Steps)
                if (!step.Removed)
                    step.Remove();
            m_Steps.Clear();
            foreach (DataGridViewRow row in Grid.Rows)
            {
                double time;
                ISymbol symbol = m_Symbols.FirstOrDefault(s => s.Name == Convert.ToString(row.Cells[1].Value));
                if (row.IsNewRow || symbol == null || !TryParse(row.Cells[0].Value, out time))
                    continue;
                double value = 0;
                var property = symbol as INumericProperty;
                if (property != null && !TryParseValue(property, row.Cells[2].Value, out value))
                    continue;
                ISymbolStep step = method.CreateStep(symbol, m_Component);
                if (property != null)
                    ((IPropertyStep)step).ValueExpression.ValueAsConstantDouble = value;
                method.GetOrCreateTimeStep(MethodTime.FromMinutes(time)).SymbolSteps.Add(step);
                m_Steps.Add(step);
            }
            method.SetModified();
        }

        private void ReadSteps()
        {
            m_Loading = true;
            ITimeStep initial = m_Component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Initial, false);
            foreach (ITimeStep timeStep in m_Component.EditMethod.Stages.GetAllTimeSteps())
            {
                if (initial != null && timeStep.Stage != null && initial.Stage != null && timeStep.Stage.Name == initial.Stage.Name)
                    continue;
                foreach (ISymbolStep step in timeStep.SymbolSteps.Where(s => !s.Removed && m_Symbols.Contains(s.Symbol)))
                {
                    var propertyStep = step as IPropertyStep;
                    string value = propertyStep == null ? string.Empty
                        : ((INumericProperty)step.Symbol).DataType.ToString(propertyStep.ValueExpression.ValueAsConstantDouble ?? 0, NumericFormatInfo.DefaultFormat);
                    Grid.Rows.Add(timeStep.Time.Minutes.ToString("0.###", CultureInfo.CurrentCulture), step.Symbol.Name, value);
                    m_Steps.Add(step);
                }
            }
            m_Loading = false;
        }

        private static bool TryParse(object cell, out double value)
        {
            string text = Convert.ToString(cell, CultureInfo.CurrentCulture);
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static bool TryParseValue(INumericProperty property, object cell, out double value)
        {
            double? parsed;
            bool ok = property.DataType.TryParse(Convert.ToString(cell, CultureInfo.CurrentCulture), out parsed, NumericFormatInfo.DefaultFormat, true).Succeeded && parsed.HasValue;
            value = parsed ?? 0;
            return ok;
        }
    }
}
