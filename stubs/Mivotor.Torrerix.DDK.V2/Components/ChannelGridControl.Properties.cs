// Stand-in for the DDK V2 channel grid, property columns: Init with property names adds a column per
// name; the cell of a channel edits that channel's property (e.g. "Wavelength") as a property step,
// like a PropertyStep text box (a value out of range or not a number is marked and fails validation).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public partial class ChannelGridControl
    {
        private readonly Dictionary<DataGridViewCell, PropertyStepController> m_PropertyCells = new Dictionary<DataGridViewCell, PropertyStepController>();

        /// <summary>Why the grid refused the value last typed into a property cell (out of range, not a number), or null.</summary>
        public string Error { get; private set; }

        public void Init(IEditorComponent component, IEnumerable<IChannelDescription> channels, IList<string> propertyNames)
        {
            InitPropertyColumns(component, channels, propertyNames.Select(name => new ChannelGridColumnInfo(name, name)).ToList());
        }

        /// <summary>Types a value into the grid as a user would: "Channel" = on/off switches the channel,
        /// "Channel.Property" = number enters the property's cell. False if the grid has no such cell.</summary>
        public bool EnterValue(string path, string text)
        {
            Error = null;
            string[] parts = path.Split(new[] { '.' }, 2);
            int row = m_Editors.FindIndex(editor => editor.Name == parts[0]);
            if (row < 0 || (parts.Length == 2 && !m_Grid.Columns.Contains(parts[1])))
                return false;
            DataGridViewCell cell = m_Grid.Rows[row].Cells[parts.Length == 2 ? m_Grid.Columns[parts[1]].Index : ActiveColumn];
            cell.Value = parts.Length == 2 ? (object)text : text == "1" || string.Equals(text, "on", System.StringComparison.OrdinalIgnoreCase);
            return true;
        }

        /// <summary>The value of a channel's property in the grid (row = channel index); null where the channel has none.</summary>
        public Symbols.ISymbolValue GetSymbolValue(string propertyName, int row)
        {
            if (row < 0 || row >= m_Editors.Count || !m_Grid.Columns.Contains(propertyName))
                return null;
            PropertyStepController controller;
            return m_PropertyCells.TryGetValue(m_Grid.Rows[row].Cells[propertyName], out controller) && controller.IsBound ? controller.SymbolValue : null;
        }

        private void InitPropertyColumns(IEditorComponent component, IEnumerable<IChannelDescription> channels, IList<ChannelGridColumnInfo> columns)
        {
            Init(component, channels, (IList<ChannelGridColumnInfo>)null);
            foreach (ChannelGridColumnInfo info in columns)
            {
                string name = info.PropertyName;
                int column = m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = info.DisplayName ?? name, Name = name });
                for (int row = 0; row < m_Editors.Count; row++)
                {
                    DataGridViewCell cell = m_Grid.Rows[row].Cells[column];
                    var controller = new PropertyStepController(this);
                    controller.Bind(component, m_Editors[row].ChannelDescription.Symbol.Child(name));
                    controller.ValueChanged += (s, e) => ShowProperty(cell);
                    // A constraint error a plug-in puts on the value shows on the cell.
                    controller.SymbolValue.ConstraintError.ErrorChanged += (s, e) => ShowProperty(cell);
                    cell.ReadOnly = !controller.IsBound || !info.Editable;
                    m_PropertyCells.Add(cell, controller);
                    ShowProperty(cell);
                }
            }
            m_Grid.CellValueChanged += OnPropertyCellChanged;
            component.PageEnterEvent += (s, e) => { foreach (var controller in m_PropertyCells.Values) controller.Reload(); };
        }

        private void ShowProperty(DataGridViewCell cell)
        {
            PropertyStepController controller = m_PropertyCells[cell];
            m_Showing = true;
            cell.Value = controller.Value.HasValue ? controller.Format(controller.Value.Value) : string.Empty;
            cell.ErrorText = controller.SymbolValue.ConstraintError.HasError ? controller.SymbolValue.ConstraintError.ErrorText : string.Empty;
            m_Showing = false;
        }

        private void OnPropertyCellChanged(object sender, DataGridViewCellEventArgs e)
        {
            PropertyStepController controller;
            if (m_Showing || e.RowIndex < 0 || !m_PropertyCells.TryGetValue(m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex], out controller))
                return;
            DataGridViewCell cell = m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            string text = System.Convert.ToString(cell.Value, CultureInfo.CurrentCulture).Trim();
            double value = 0;
            string error = null;
            if (text.Length > 0 && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                error = string.Format("'{0}' is not a number.", text);
            else if (text.Length > 0)
                error = controller.Check(value);
            if (error == null)
            {
                // Through the symbol value, so that its validation (and the plug-in's constraints) follow.
                controller.SymbolValue.Value = text.Length == 0 ? (double?)null : value;
                ShowProperty(cell);
                PropertyValueChanged?.Invoke(this, new ChannelGridPropertyChangedArgs(m_Grid.Columns[e.ColumnIndex].Name, e.RowIndex));
            }
            else
                cell.ErrorText = Error = error;
        }
    }
}
