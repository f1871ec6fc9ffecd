/*
 * Turns the tandem context's consistency issues into a two-column grid of module name and
 * description, and rebuilds the rows whenever the context raises PropertyChanged. Row 0 of the
 * grid is the header, filled from resources when the grid asks for cell info, and data rows 1 to N
 * map to list entries 0 to N-1. Because descriptions wrap, row heights are refitted after every
 * data reload, every control resize and every successful column resize.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System;
using Syncfusion.Windows.Forms.Grid;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
    public class ConsistencyCheckResults : UserControl
    {
        public ConsistencyCheckResults()
        {
            InitializeComponent();
            InitializeGrid();
            // Runs with no context yet, so the view model starts as an empty array and is not null
            // when the grid first queries cells.
            UpdateConsistencyList();
        }

        private void InitializeGrid()
        {
            m_ConflictList.Grid.ColWidths[1] = 100;
            m_ConflictList.Grid.ColWidths[2] = 400;
            m_ConflictList.Grid.HScrollPixel = true;
            m_ConflictList.Grid.HScrollBehavior = Syncfusion.Windows.Forms.Grid.GridScrollbarMode.Automatic;
            m_ConflictList.Grid.BaseStylesMap["Column Header"].StyleInfo.WrapText = false;

            m_ConflictList.Grid.QueryCellInfo += OnGridQueryCellInfo;
            m_ConflictList.Grid.ColWidthsChanged += OnGridColWidthsChanged;
        }

        internal ITandemContext Context
        {
            get
            {
                return m_TandemContext;
            }
            set
            {
                m_TandemContext = value;
                // A change to any context property rebuilds the whole list; Dispose removes this
                // handler so the context no longer holds a reference to the control.
                m_TandemContext.PropertyChanged += OnTandemContextPropertyChanged;
                UpdateConsistencyList();
            }
        }

        private void OnTandemContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateConsistencyList();
        }

        private void UpdateConsistencyList()
        {
            if(m_TandemContext != null)
            {
                // Projects each issue into one view-model row; for example, three issues give grid
                // rows 1 to 3.
                m_ConflictsViewModel = m_TandemContext.ConsistencyIssues.Select(ci => new ConflictItemViewModel { ModuleName = ci.Name, Description = ci.Description }).ToList();
            }
            else
            {
                m_ConflictsViewModel = new ConflictItemViewModel[0];
            }

            m_ConflictList.DataSource = m_ConflictsViewModel;
            // Refit after binding because wrapped descriptions may span several lines.
            m_ConflictList.Grid.RowHeights.ResizeToFit(GridRangeInfo.Table());
        }

        private void OnGridQueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
        {
            if (e.RowIndex == 0)
            {
                switch (e.ColIndex)
                {
                    case 1:
                        e.Style.Text = Properties.Resources.ConsistencyCheckListColumnModuleName;
                        break;
                    case 2:
                        e.Style.Text = Properties.Resources.ConsistencyCheckListColumnDescription;
                        break;
                }
            }
            // The bounds check keeps the row-to-index mapping in range; row 2, for example, reads
            // entry 1 and shows its full description as a tooltip.
            if (e.RowIndex > 0 && (e.RowIndex <= m_ConflictsViewModel.Count))
            {
                e.Style.CellTipText = m_ConflictsViewModel[e.RowIndex - 1].Description;
                e.Style.WrapText = true;
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            m_ConflictList.Grid.RowHeights.ResizeToFit(GridRangeInfo.Table());
        }

        private void OnGridColWidthsChanged(object sender, GridRowColSizeChangedEventArgs e)
        {
            // Refits only when the resize took effect, since wrapping makes row heights depend on
            // column widths.
            if (e.Success)
            {
                m_ConflictList.Grid.RowHeights.ResizeToFit(GridRangeInfo.Table());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // ReSharper disable once UseNullPropagation
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_TandemContext != null)
                {
                    m_TandemContext.PropertyChanged -= OnTandemContextPropertyChanged;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsistencyCheckResults));
            this.m_ConflictList = new Syncfusion.Windows.Forms.Grid.GridListControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_ConflictList)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ConflictList
            // 
            this.m_ConflictList.AutoSizeColumns = false;
            this.m_ConflictList.BackColor = System.Drawing.SystemColors.Control;
            this.m_ConflictList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_ConflictList.ColorStyles = Syncfusion.Windows.Forms.ColorStyles.Default;
            resources.ApplyResources(this.m_ConflictList, "m_ConflictList");
            this.m_ConflictList.FillLastColumn = true;
            this.m_ConflictList.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Default;
            this.m_ConflictList.ItemHeight = 17;
            this.m_ConflictList.MultiColumn = true;
            this.m_ConflictList.Name = "m_ConflictList";
            this.m_ConflictList.Properties.BackgroundColor = System.Drawing.SystemColors.Window;
            this.m_ConflictList.Properties.MarkColHeader = false;
            this.m_ConflictList.Properties.MarkRowHeader = false;
            this.m_ConflictList.SelectedIndex = -1;
            this.m_ConflictList.ThemesEnabled = true;
            this.m_ConflictList.TopIndex = 0;
            // 
            // TandemConsistencyCheckControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ConflictList);
            this.Name = "TandemConsistencyCheckControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_ConflictList)).EndInit();
            this.ResumeLayout(false);
        }

        private ITandemContext m_TandemContext;
        private IList<ConflictItemViewModel> m_ConflictsViewModel;
        private System.ComponentModel.IContainer components = null;
        private Syncfusion.Windows.Forms.Grid.GridListControl m_ConflictList;
    }
}
