// Stand-in for the DDK V2 pump pages (namespace ...InstrumentMethodEditor.InternalComponents.PumpComponents)
// and the pump gradient table (...InternalComponents.PumpGradientGridControl): the General Settings page
// (solvent names and the pressure and flow-ramp limits of a flow unit, written as Initial steps), the
// Flow/Gradient page around the gradient table (time, flow, %B-%D rows read from and written as the
// pump's steps in the Separation stage), and the system-solution support that orders flow units and
// hides the gradient page by the Tandem / inverse-gradient data the plug-ins share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using MethodTime = Mivotor.Torrerix.DDK.V2.Symbols.MethodTime;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents
{
    /// <summary>Flow-unit order and gradient-page visibility under a Tandem or inverse-gradient set-up.</summary>
    public class PumpSystemSolutionSupport
    {
        private readonly IEditorPlugIn m_PlugIn;

        public PumpSystemSolutionSupport(IEditorPlugIn plugIn)
        {
            m_PlugIn = plugIn;
        }

        public ITandemContext TandemContext { get { return Get<ITandemContext>(d => d.KnownKeys.TandemContext); } }
        public IInverseGradient InverseGradient { get { return Get<IInverseGradient>(d => d.KnownKeys.InverseGradient); } }

        private T Get<T>(Func<ICommonPlugInData, CommonPlugInDataKey> key) where T : class
        {
            var extensions = m_PlugIn as IEditorPlugInExtensions;
            ICommonPlugInData data = extensions == null ? null : extensions.PlugInData;
            return data == null ? null : data.TryGetObject<T>(key(data));
        }

        /// <summary>With a Tandem context the analytical pump comes first, then the reconditioning pump; else the order stays.</summary>
        public IEnumerable<IDevice> AdjustFlowUnitDeviceOrder(IEnumerable<IDevice> flowUnits)
        {
            var list = flowUnits.ToList();
            ITandemContext tandem = TandemContext;
            if (tandem == null)
                return list;
            return list.OrderBy(d => d == tandem.AnalyticalPump ? 0 : d == tandem.ReconditioningPump ? 1 : 2).ToList();
        }

        /// <summary>False when this plug-in's pump is the inverse-gradient pump (its gradient follows the analytical one).</summary>
        public bool ShowGradientPage()
        {
            IInverseGradient inverse = InverseGradient;
            return inverse == null || inverse.InverseGradientPump == null
                || !(inverse.InverseGradientPump == m_PlugIn.Symbol || inverse.InverseGradientPump.Parent == m_PlugIn.Symbol);
        }
    }

    /// <summary>A text box bound to a solvent's name (a string property), written as an Initial step.</summary>
    public class EluentNameController
    {
        private readonly IEditorComponent m_Component;

        public EluentNameController(IEditorComponent component, TextBox textBox, IStringProperty property, string solventName)
        {
            m_Component = component;
            TextBox = textBox;
            Property = property;
            SolventName = solventName;
            component.PageEnterEvent += (s, e) => TextBox.Text = Value ?? string.Empty;
            component.PageValidationEvent += (s, e) => { if (!e.Failed) Value = TextBox.Text.Trim(); };
            TextBox.Text = Value ?? string.Empty;
        }

        public TextBox TextBox { get; private set; }
        public IStringProperty Property { get; private set; }
        public string SolventName { get; private set; }

        /// <summary>The solvent name the method sets (null without a step); setting it writes the step.</summary>
        public string Value
        {
            get
            {
                IPropertyStep step = FindStep(false);
                return step == null ? null : step.ValueExpression.ValueAsConstantString;
            }
            set
            {
                if (value == Value || (string.IsNullOrEmpty(value) && Value == null))
                    return;
                IPropertyStep step = FindStep(!string.IsNullOrEmpty(value));
                if (string.IsNullOrEmpty(value))
                    step.Remove();
                else
                    step.ValueExpression.ValueAsConstantString = value;
                m_Component.EditMethod.SetModified();
            }
        }

        private IPropertyStep FindStep(bool create)
        {
            ITimeStep timeStep = m_Component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Initial, create);
            if (timeStep == null)
                return null;
            IPropertyStep step = timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == Property && !s.Removed);
            if (step == null && create)
            {
                step = (IPropertyStep)m_Component.EditMethod.CreateStep(Property, m_Component);
                timeStep.SymbolSteps.Add(step);
            }
            return step;
        }
    }

    /// <summary>The flow unit's general settings: solvent names, pressure limits, flow ramps.</summary>
    public class PumpGeneralPage : UserControl, IInitPage
    {
        private static readonly string[] s_Limits = { "Pressure.LowerLimit", "Pressure.UpperLimit", "MaximumFlowRampUp", "MaximumFlowRampDown" };
        private readonly List<EluentNameController> m_EluentNames = new List<EluentNameController>();
        private readonly TableLayoutPanel m_Table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Name = "m_Table" };

        public PumpGeneralPage()
        {
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160));
            Controls.Add(m_Table);
            Size = new System.Drawing.Size(480, 320);
        }

        public IEnumerable<EluentNameController> GetEluentNameControllers()
        {
            return m_EluentNames;
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ISymbol device = page.Component.Symbol;
            foreach (ISymbol solvent in device.Children.Where(c => c.Name.Length == 2 && c.Name[0] == '%'))
            {
                var name = solvent.Child("Equate") as IStringProperty;
                if (name == null)
                    continue;
                var textBox = new TextBox { Name = "m_Eluent" + solvent.Name[1], Width = 150 };
                AddRow("Solvent name " + solvent.Name + ":", textBox);
                m_EluentNames.Add(new EluentNameController(page.Component, textBox, name, solvent.Name));
            }
            foreach (string path in s_Limits)
            {
                var property = device.Child(path) as INumericProperty;
                if (property == null)
                    continue;
                var textBox = new PropertyStepTextBox { Name = "m_" + path.Replace(".", string.Empty), SymbolPath = path, Width = 150 };
                AddRow(Caption(path) + (string.IsNullOrEmpty(property.DataType.Unit) ? ":" : " [" + property.DataType.Unit + "]:"), textBox);
                textBox.Initialize(page, editMethod);
            }
        }

        private static string Caption(string path)
        {
            switch (path)
            {
                case "Pressure.LowerLimit": return "Lower pressure limit";
                case "Pressure.UpperLimit": return "Upper pressure limit";
                case "MaximumFlowRampUp": return "Maximum flow ramp up";
                default: return "Maximum flow ramp down";
            }
        }

        private void AddRow(string caption, Control control)
        {
            int row = m_Table.RowCount++;
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            m_Table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            m_Table.Controls.Add(control, 1, row);
        }
    }

    /// <summary>Under a Tandem set-up, writes the solvent names typed on the page, so the Tandem context's
    /// consistency check sees them; names differing between the pumps do not refuse the page (the Tandem
    /// plug-in reports them).</summary>
    public class PumpGeneralPageSystemSolutionSupport
    {
        public PumpGeneralPageSystemSolutionSupport(PumpSystemSolutionSupport support, IPage page, Func<IEnumerable<EluentNameController>> eluentNameControllers)
        {
            page.Component.PageValidationEvent += (s, e) =>
            {
                ITandemContext tandem = support.TandemContext;
                if (tandem == null || e.Failed)
                    return;
                // The names typed on this page count (the controllers write them on the same event).
                foreach (EluentNameController typed in eluentNameControllers())
                    typed.Value = typed.TextBox.Text.Trim();
            };
        }
    }

    /// <summary>The Flow/Gradient page: the gradient table of one pump.</summary>
    public class PumpGradientPage : UserControl, IInitPage
    {
        public PumpGradientPage(IPumpDescription pumpDescription)
        {
            PumpDescription = pumpDescription;
            Grid = new PumpGradientGridControl { Dock = DockStyle.Fill, Name = "m_GradientGrid" };
            Controls.Add(Grid);
            Size = new System.Drawing.Size(480, 320);
        }

        public IPumpDescription PumpDescription { get; private set; }
        public PumpGradientGridControl Grid { get; private set; }
        public bool CreateDefaultGradient { get { return Grid.CreateDefaultGradient; } set { Grid.CreateDefaultGradient = value; } }
        public bool AllowEmptyGradientCells { get { return Grid.AllowEmptyGradientCells; } set { Grid.AllowEmptyGradientCells = value; } }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            Grid.Init(page.Component, PumpDescription);
            page.Component.PageEnterEvent += (s, e) => Grid.UpdateGrid();
            page.Component.PageValidationEvent += (s, e) => { if (!e.Failed && Grid.Error != null) e.Fail(Grid.Error, Grid); };
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents
{
    /// <summary>
    /// The gradient table of a pump: one row per time step of the Separation stage that sets the flow or
    /// a solvent; columns time, flow and the solvents after %A (%A is the rest to 100 %). Typed values
    /// become property steps at their time.
    /// </summary>
    public class PumpGradientGridControl : UserControl
    {
        private readonly DataGridView m_Grid;
        private readonly List<IGradientProperty> m_Columns = new List<IGradientProperty>();
        private IEditorComponent m_Component;
        private bool m_Showing;

        public PumpGradientGridControl()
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
            m_Grid.SelectionChanged += (s, e) => { CanDeleteRowsChanged?.Invoke(this, EventArgs.Empty); CanInsertRowChanged?.Invoke(this, EventArgs.Empty); };
            Controls.Add(m_Grid);
        }

        public bool CreateDefaultGradient { get; set; }
        public bool AllowEmptyGradientCells { get; set; }
        /// <summary>Why the last value typed was refused (null if it was written); the page fails validation with it.</summary>
        public string Error { get; private set; }
        public IPumpDescription PumpDescription { get; private set; }
        public DataGridView Grid { get { return m_Grid; } }
        public bool CanInsertRow { get { return m_Component != null; } }
        public bool CanDeleteRows { get { return m_Grid.SelectedCells.Count > 0 && m_Grid.SelectedCells.Cast<DataGridViewCell>().Any(c => c.RowIndex > 0); } }
        public event EventHandler CanDeleteRowsChanged;
        public event EventHandler CanInsertRowChanged;

        public void Init(IEditorComponent component, IPumpDescription pumpDescription)
        {
            m_Component = component;
            PumpDescription = pumpDescription;
            m_Columns.Clear();
            m_Grid.Columns.Clear();
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Time", HeaderText = "Time [min]" });
            if (pumpDescription.FlowProperty != null && pumpDescription.FlowProperty.Property != null)
                AddColumn(pumpDescription.FlowProperty, "Flow");
            foreach (ISolventProperty solvent in pumpDescription.SolventProperties.Skip(1))
                AddColumn(solvent, solvent.DisplayName);
            if (CreateDefaultGradient && !ReadRows().Any())
                WriteDefaultGradient();
            UpdateGrid();
        }

        private void AddColumn(IGradientProperty property, string caption)
        {
            m_Columns.Add(property);
            string unit = property.Property.DataType.Unit;
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = caption, HeaderText = string.IsNullOrEmpty(unit) ? caption : caption + " [" + unit + "]" });
        }

        /// <summary>The rows of the table: time and one value (or null) per column.</summary>
        public IList<KeyValuePair<MethodTime, double?[]>> ReadRows()
        {
            var rows = new List<KeyValuePair<MethodTime, double?[]>>();
            IStage stage = m_Component == null ? null : m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Separation, false);
            if (stage == null)
                return rows;
            foreach (ITimeStep timeStep in stage.TimeSteps)
            {
                double?[] values = m_Columns.Select(c => FindStep(timeStep, c.Property)).Select(s => s == null ? null : s.ValueExpression.ValueAsConstantDouble).ToArray();
                if (values.Any(v => v.HasValue))
                    rows.Add(new KeyValuePair<MethodTime, double?[]>(timeStep.Time, values));
            }
            return rows;
        }

        /// <summary>Shows the rows again from the method.</summary>
        public void UpdateGrid()
        {
            m_Showing = true;
            try
            {
                m_Grid.Rows.Clear();
                foreach (var row in ReadRows())
                {
                    var cells = new object[] { row.Key.Minutes.ToString("F3", CultureInfo.CurrentCulture) }
                        .Concat(row.Value.Select((v, i) => (object)(v.HasValue ? v.Value.ToString("F" + Math.Max(0, m_Columns[i].Property.DataType.Digits), CultureInfo.CurrentCulture) : string.Empty))).ToArray();
                    m_Grid.Rows.Add(cells);
                }
            }
            finally
            {
                m_Showing = false;
            }
        }

        /// <summary>Adds a row one minute after the last one, with the last row's values.</summary>
        public void InsertRow()
        {
            var rows = ReadRows();
            MethodTime time = rows.Count == 0 ? MethodTime.FromMinutes(0) : MethodTime.FromMinutes(rows.Last().Key.Minutes + 1);
            double?[] values = rows.Count == 0 ? m_Columns.Select(c => (double?)0).ToArray() : rows.Last().Value;
            for (int i = 0; i < m_Columns.Count; i++)
                WriteValue(time, i, values[i]);
            UpdateGrid();
        }

        /// <summary>Removes the steps of the selected rows (not the first).</summary>
        public void DeleteRows()
        {
            var rows = ReadRows();
            foreach (int index in m_Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Where(i => i > 0 && i < rows.Count).Distinct().ToList())
                for (int i = 0; i < m_Columns.Count; i++)
                    WriteValue(rows[index].Key, i, null);
            UpdateGrid();
        }

        /// <summary>Writes a value typed into a cell; returns the message why it is refused, or null.</summary>
        public string SetCell(int row, string column, string text)
        {
            var rows = ReadRows();
            if (row < 0 || row >= rows.Count)
                return string.Format("The table has no row {0}.", row + 1);
            return SetValue(rows[row].Key, column, text);
        }

        /// <summary>
        /// Types a value given as "Device.Column@Minutes" (e.g. "Pump1.%B@5"); a new time adds a row.
        /// False when the path is not one of this table's.
        /// </summary>
        public bool EnterValue(string path, string text)
        {
            int at = path.LastIndexOf('@');
            double minutes;
            string prefix = PumpDescription == null ? null : PumpDescription.DeviceSymbol.Name + ".";
            if (at < 0 || prefix == null || !path.StartsWith(prefix) || !TryParse(path.Substring(at + 1), out minutes))
                return false;
            string column = path.Substring(prefix.Length, at - prefix.Length);
            if (m_Grid.Columns[column] == null)
                return false;
            Error = SetValue(MethodTime.FromMinutes(minutes), column, text);
            UpdateGrid();
            return true;
        }

        /// <summary>Writes the value of a column at a time; returns the message why it is refused, or null.</summary>
        public string SetValue(MethodTime time, string column, string text)
        {
            int index = m_Columns.FindIndex(c => m_Grid.Columns[m_Columns.IndexOf(c) + 1].Name == column);
            if (index < 0)
                return string.Format("The table has no column {0}.", column);
            var row = ReadRows().Where(r => r.Key == time).Select(r => r.Value).FirstOrDefault() ?? new double?[m_Columns.Count];
            double value;
            if (text.Trim().Length == 0)
            {
                if (!AllowEmptyGradientCells)
                    return string.Format("{0} needs a value.", column);
                WriteValue(time, index, null);
                return null;
            }
            if (!TryParse(text, out value))
                return string.Format("'{0}' is not a number.", text);
            INumericProperty property = m_Columns[index].Property;
            if (value < property.DataType.Minimum || value > property.DataType.Maximum)
                return string.Format(CultureInfo.CurrentCulture, "{0} must be between {1} and {2}.", column, property.DataType.Minimum, property.DataType.Maximum);
            if (m_Columns[index] is ISolventProperty && m_Columns.Select((c, i) => i == index ? value : c is ISolventProperty ? row[i] ?? 0 : 0).Sum() > 100)
                return "The solvents together exceed 100 %.";
            WriteValue(time, index, value);
            return null;
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Showing || e.RowIndex < 0 || e.ColumnIndex < 1)
                return;
            DataGridViewCell cell = m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            string error = Error = SetCell(e.RowIndex, m_Grid.Columns[e.ColumnIndex].Name, Convert.ToString(cell.Value, CultureInfo.CurrentCulture) ?? string.Empty);
            cell.ErrorText = error ?? string.Empty;
            if (error == null && IsHandleCreated)
                BeginInvoke((Action)UpdateGrid);
        }

        /// <summary>The default gradient: the current flow and solvents (else 0) at 0 min.</summary>
        private void WriteDefaultGradient()
        {
            for (int i = 0; i < m_Columns.Count; i++)
            {
                INumericProperty property = m_Columns[i].Property;
                double value = property.Value.HasValue ? property.Value.Value : Math.Max(0, property.DataType.Minimum);
                WriteValue(MethodTime.FromMinutes(0), i, value);
            }
        }

        private void WriteValue(MethodTime time, int column, double? value)
        {
            IEditMethod method = m_Component.EditMethod;
            ITimeStep timeStep = method.Stages.GetStage(SeparationMethodStage.Separation, true).TimeSteps.GetOrCreateTimeStep(time);
            IPropertyStep step = FindStep(timeStep, m_Columns[column].Property);
            if (value == null)
            {
                if (step != null)
                    step.Remove();
            }
            else
            {
                if (step == null)
                {
                    step = (IPropertyStep)method.CreateStep(m_Columns[column].Property, m_Component);
                    timeStep.SymbolSteps.Add(step);
                }
                step.ValueExpression.ValueAsConstantDouble = value;
            }
            method.SetModified();
        }

        private static IPropertyStep FindStep(ITimeStep timeStep, INumericProperty property)
        {
            return timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == property && !s.Removed);
        }

        private static bool TryParse(string text, out double value)
        {
            value = 0;
            text = (text ?? string.Empty).Trim();
            return text.Length > 0 && (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value));
        }
    }
}
