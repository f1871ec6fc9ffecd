// Stand-in for the DDK V2 channel grid, property columns: Init with property names adds a column per
// name; the cell of a channel edits that channel's property (e.g. "Wavelength") as a property step,
// like a PropertyStep text box (a value out of range or not a number is marked and fails validation).
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public partial class ChannelGridControl
    {
        private readonly Dictionary<DataGridViewCell, PropertyStepController> m_PropertyCells = new Dictionary<DataGridViewCell, PropertyStepController>();

        public void Init(IEditorComponent component, IEnumerable<IChannelDescription> channels, IList<string> propertyNames)
        {
            Init(component, channels, (IList<ChannelGridColumnInfo>)null);
            foreach (string name in propertyNames)
            {
                int column = m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = name, Name = name });
                for (int row = 0; row < m_Editors.Count; row++)
                {
                    DataGridViewCell cell = m_Grid.Rows[row].Cells[column];
                    var controller = new PropertyStepController(this);
                    controller.Bind(component, m_Editors[row].ChannelDescription.Symbol.Child(name));
                    controller.ValueChanged += (s, e) => ShowProperty(cell);
                    cell.ReadOnly = !controller.IsBound;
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
            cell.ErrorText = string.Empty;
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
                controller.Write(text.Length == 0 ? (double?)null : value);
            cell.ErrorText = error ?? string.Empty;
        }
    }
}
