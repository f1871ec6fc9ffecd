/*
 * A user-control page that shows a channel time grid for a detector's channels. Initialize must
 * run before the page is used: it stores the host page, sets the help topic and hands the
 * detector's channels and the property columns to the grid. In method-edit mode it also keeps the
 * host page's Enabled state in step with whether the detector is selected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    public class TimeTablePage : UserControl, IInitPage
    {
        private const Mivotor.Torrerix.Help.HelpTopicId TimeTableTopicId = (Mivotor.Torrerix.Help.HelpTopicId)12100100;

        private IDetector m_Detector;
        private IPage m_Page;
        private IList<ChannelGridColumnInfo> m_PropertiesToEdit;

        private IContainer components;
        private ChannelTimeGridComponent m_TimeGrid;

        /// <summary>
        /// Builds only the controls; the detector and the property columns stay unset here.
        /// </summary>
        public TimeTablePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detector and the columns are stored before the controls are built, and they are
        /// first read in Initialize.
        /// </summary>
        public TimeTablePage(IDetector detector, IList<ChannelGridColumnInfo> propertyColumns)
        {
            m_Detector = detector;
            m_PropertiesToEdit = propertyColumns;
            InitializeComponent();
        }

        #region IInitPage Members

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            (page as IPageHelpSupport).TopicId = TimeTableTopicId;

            // ToArray takes a snapshot of the detector's channels as they are now, and the grid
            // gets them as its columns.
            IChannelDescription[] columns = m_Detector.Channels.ToArray();
            m_TimeGrid.Init(m_Page.Component, columns, m_PropertiesToEdit);

            // The handler is attached only in EditMethod mode, so in other modes the page's
            // Enabled state does not follow the detector's selection.
            if (editMethod.Mode == EditMode.EditMethod)
            {
                m_Detector.SelectedChanged += new System.EventHandler<System.EventArgs>(OnDetectorSelectedChanged);
            }
        }
        #endregion

        private void OnDetectorSelectedChanged(object sender, System.EventArgs e)
        {
            m_Page.Enabled = m_Detector.Selected;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeTablePage));
            m_TimeGrid = new ChannelTimeGridComponent();
            Label m_LabelTableTitle = new Label();
            SuspendLayout();
            //
            // m_LabelTableTitle
            //
            resources.ApplyResources(m_LabelTableTitle, "m_LabelTableTitle");
            m_LabelTableTitle.Name = "m_LabelTableTitle";
            //
            // m_TimeGrid
            //
            resources.ApplyResources(m_TimeGrid, "m_TimeGrid");
            m_TimeGrid.Name = "m_TimeGrid";
            //
            // TimeTablePage
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_TimeGrid);
            Controls.Add(m_LabelTableTitle);
            Name = "TimeTablePage";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
