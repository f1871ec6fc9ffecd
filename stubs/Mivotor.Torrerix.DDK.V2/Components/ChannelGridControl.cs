// Stand-in for the DDK V2 channel grid: one row per channel of a detector with its activation (through
// the channel editor the editor creates for the channel) and, while AcquisitionTimesVisible, the
// acquisition on and off times; a time that is not a number fails page validation.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>A further column of the grid: a property of each channel.</summary>
    public class ChannelGridColumnInfo
    {
        public ChannelGridColumnInfo() { }

        /// <summary>A column of the channel's property (e.g. "Wavelength") headed by the display name.</summary>
        public ChannelGridColumnInfo(string propertyName, string displayName, bool editable = true)
        {
            PropertyName = SymbolName = propertyName;
            DisplayName = displayName;
            Editable = editable;
        }

        public string DisplayName { get; set; }
        public string SymbolName { get; set; }
        public string PropertyName { get; set; }
        public bool Editable { get; set; } = true;
    }

    public partial class ChannelGridControl : UserControl
    {
        private const int ActiveColumn = 1, OnColumn = 2, OffColumn = 3;
        private readonly DataGridView m_Grid;
        private readonly List<IChannelEditor> m_Editors = new List<IChannelEditor>();
        private bool m_Showing;

        public ChannelGridControl()
        {
            m_Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                Name = "m_Grid",
            };
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Channel", ReadOnly = true });
            m_Grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Active" });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Acq. On [min]", Visible = false });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Acq. Off [min]", Visible = false });
            m_Grid.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (m_Grid.CurrentCell is DataGridViewCheckBoxCell)
                    m_Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            m_Grid.CellValueChanged += OnCellValueChanged;
            Controls.Add(m_Grid);
        }

        /// <summary>Whether the user may edit the acquisition-on time in the grid (channels are switched on and off in any case).</summary>
        public bool AcquisitionOnEnabled
        {
            get { return !m_Grid.Columns[OnColumn].ReadOnly; }
            set { m_Grid.Columns[OnColumn].ReadOnly = !value; }
        }

        /// <summary>Whether the acquisition on and off times are shown (and can be edited).</summary>
        public bool AcquisitionTimesVisible
        {
            get { return m_Grid.Columns[OnColumn].Visible; }
            set
            {
                m_Grid.Columns[OnColumn].Visible = value;
                m_Grid.Columns[OffColumn].Visible = value;
            }
        }

        /// <summary>The channel editors, in the order of the channels given to Init.</summary>
        public ReadOnlyCollection<IChannelEditor> ChannelsEditors { get { return m_Editors.AsReadOnly(); } }

        public DataGridView Grid { get { return m_Grid; } }

        public void Init(IEditorComponent component, IEnumerable<IChannelDescription> channels, IList<ChannelGridColumnInfo> columns)
        {
            if (columns != null && columns.Count > 0)
            {
                InitPropertyColumns(component, channels, columns);
                return;
            }
            foreach (IChannelDescription channel in channels)
            {
                IChannelEditor editor = channel.CreateChannelEditor(component);
                int row = m_Grid.Rows.Add();
                m_Editors.Add(editor);
                m_Grid.Rows[row].Tag = editor;
                editor.ActivatedChanged += (s, e) => ShowRow(row);
                editor.AcquisitionOnEditor.AcquisitionTimeValue.ValueChanged += (s, e) => ShowRow(row);
                editor.AcquisitionOffEditor.AcquisitionTimeValue.ValueChanged += (s, e) => ShowRow(row);
                ShowRow(row);
            }
            component.PageEnterEvent += (s, e) => { for (int row = 0; row < m_Editors.Count; row++) ShowRow(row); };
            component.PageValidationEvent += OnPageValidation;
        }

        private void ShowRow(int row)
        {
            IChannelEditor editor = m_Editors[row];
            m_Showing = true;
            try
            {
                DataGridViewCellCollection cells = m_Grid.Rows[row].Cells;
                cells[0].Value = editor.Name;
                cells[ActiveColumn].Value = editor.Activated;
                cells[OnColumn].Value = Format(editor.AcquisitionOnEditor.AcquisitionTimeValue.Value);
                cells[OffColumn].Value = Format(editor.AcquisitionOffEditor.AcquisitionTimeValue.Value);
                cells[OnColumn].ErrorText = cells[OffColumn].ErrorText = string.Empty;
            }
            finally
            {
                m_Showing = false;
            }
        }

        private static string Format(double? minutes)
        {
            return minutes.HasValue ? minutes.Value.ToString("F3", CultureInfo.CurrentCulture) : string.Empty;
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Showing || e.RowIndex < 0 || e.RowIndex >= m_Editors.Count)
                return;
            IChannelEditor editor = m_Editors[e.RowIndex];
            DataGridViewCell cell = m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (e.ColumnIndex == ActiveColumn)
            {
                editor.Activated = cell.Value is bool && (bool)cell.Value;
                return;
            }
            if (e.ColumnIndex != OnColumn && e.ColumnIndex != OffColumn)
                return;
            string text = Convert.ToString(cell.Value, CultureInfo.CurrentCulture).Trim();
            double minutes;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out minutes)
                && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
            {
                cell.ErrorText = string.Format("'{0}' is not a time in minutes.", text);
                return;
            }
            cell.ErrorText = string.Empty;
            IAcquisitionStepEditor stepEditor = e.ColumnIndex == OnColumn ? editor.AcquisitionOnEditor : editor.AcquisitionOffEditor;
            stepEditor.AcquisitionTimeValue.Value = minutes;
        }

        private void OnPageValidation(object sender, PageValidationArgs e)
        {
            if (e.Failed)
                return;
            var error = m_Grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()).FirstOrDefault(c => c.ErrorText.Length > 0);
            if (error != null)
                e.Fail(error.ErrorText, this);
        }
    }
}
