/*
 * Hosts a GcRampComponent that fills the page and is built from the ramp descriptions and help
 * topic passed to the constructor. The component and page reference exist only after Initialize.
 * Before that, PageEnabled just stores the flag, and EnablePage applies it to the page and the
 * component once they are present.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
	public class CarrierGradient : UserControl, IInitPage
	{
        private readonly ICollection<GcRampDescription> m_RampDescriptions;
        private readonly HelpTopicId m_TopicId;
        private GcRampComponent m_GcRampComponent;
        private IPage m_Page;
        private System.ComponentModel.IContainer components;
		private bool m_enablePage = true;

		/// <summary>
		/// Only stores the arguments; the ramp component needs page.Component, so it is built later
		/// in Initialize.
		/// </summary>
		public CarrierGradient(ICollection<GcRampDescription> rampDescriptions, HelpTopicId topicId)
		{
            m_RampDescriptions = rampDescriptions;
            m_TopicId = topicId;
            InitializeComponent();
		}

		public void Initialize(IPage page, IEditMethod editMethod)
		{
            ((IPageHelpSupport)page).TopicId = m_TopicId;
            m_Page = page;
            // The component is added to Controls and then initialized with the page's component
            // and the stored descriptions.
            m_GcRampComponent = new GcRampComponent()
                                {
                                    Dock = DockStyle.Fill
                                };
            
            Controls.Add(m_GcRampComponent);
            m_GcRampComponent.Initialize(page.Component, m_RampDescriptions);
            // Applies any PageEnabled value set before Initialize; without one the default true is
            // used.
            EnablePage();
		}

        /// <summary>
        /// Write-only. Setting it applies at once to whichever of page and component already exist,
        /// and otherwise takes effect in Initialize.
        /// </summary>
        public bool PageEnabled
	    {
	        set
	        {
	            m_enablePage = value;
                EnablePage();
	        }
	    }

        private void EnablePage()
        {
            if (m_Page != null)
            {
                m_Page.Enabled = m_enablePage;
            }

            if (m_GcRampComponent != null)
            {
                m_GcRampComponent.Activate(m_enablePage);
            }
        }
	
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CarrierGradient));
			this.SuspendLayout();
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "CarrierGradient";
			this.ResumeLayout(false);
		}
	}
}
