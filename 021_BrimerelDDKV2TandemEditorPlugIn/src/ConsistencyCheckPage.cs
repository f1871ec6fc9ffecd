/*
 * Hosts a label and a ConsistencyCheckResults list as an editor page, handing the tandem context
 * to that list so it can show the issues, and setting the page's help topic to the consistency
 * check when the editor initializes it.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.Help;
using System.Windows.Forms;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
    public class ConsistencyCheckPage : UserControl, IInitPage
    {
        public ConsistencyCheckPage()
        {
            InitializeComponent();
        }

        public ConsistencyCheckPage(ITandemContext tandemContext)
        {
            m_TandemContext = tandemContext;
            InitializeComponent();
            // Set after InitializeComponent because m_CheckResults exists only once that has run;
            // the parameterless constructor skips this, so its list stays empty.
            m_CheckResults.Context = m_TandemContext;
        }

        #region IInitPage Members

        /// <summary>
        /// The page must implement IPageHelpSupport, or the as-cast yields null and setting TopicId
        /// throws.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as IPageHelpSupport).TopicId = HelpTopicId.ConsistencyCheck;
        }

        #endregion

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsistencyCheckPage));
            this.m_CheckResults = new ConsistencyCheckResults();
            this.m_CheckLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_CheckResults
            // 
            resources.ApplyResources(this.m_CheckResults, "m_CheckResults");
            this.m_CheckResults.Name = "m_CheckResults";
            // 
            // m_CheckLabel
            // 
            resources.ApplyResources(this.m_CheckLabel, "m_CheckLabel");
            this.m_CheckLabel.Name = "m_CheckLabel";
            // 
            // ConsistencyCheckPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CheckLabel);
            this.Controls.Add(this.m_CheckResults);
            this.Name = "ConsistencyCheckPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ITandemContext m_TandemContext;
        private System.ComponentModel.IContainer components = null;
        private ConsistencyCheckResults m_CheckResults;
        private System.Windows.Forms.Label m_CheckLabel;
    }
}
