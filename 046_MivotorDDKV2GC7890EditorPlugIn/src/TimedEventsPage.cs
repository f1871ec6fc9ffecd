/*
 * Hosts a GcTimedEventsPage for the given device, filling this control and excluding three
 * property names from it. Initialize stores the editor page so the PageEnabled and
 * ShowPageInWizard setters can act on it; before that both setters are ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class TimedEventsPage : UserControl, IInitPage, IGcPage
    {
        private readonly IDevice m_Device;
        private IPage m_Page;


        public TimedEventsPage()
        {
            InitializeComponent();
        }

        public TimedEventsPage(IDevice device)
        {
            InitializeComponent();
            m_Device = device;
            // Names handed to GcTimedEventsPage as its exclusion list.
            List<String> excluded = new List<string>
            {
                "State",
                "Duration",
                "Position"
            };
            // Filling the whole control makes the hosted page resize with this one.
            GcTimedEventsPage timedEvents = new GcTimedEventsPage(m_Device, excluded)
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(timedEvents);
        }

        #region implementation of IInitPage

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as IPageHelpSupport).TopicId = HelpTopicId.TimedEvents;
            // Required by both setters below, which check it for null.
            m_Page = page;
        }

        #endregion

        #region implementation of IGcPage

        public IDevice Device
        {
            get { return m_Device; }
        }

        public string DeviceName
        {
            // Returns an empty string when built with the parameterless constructor, which leaves
            // the device null.
            get { return m_Device == null ? string.Empty : m_Device.Name; }
        }

        public int? GcSide
        {
            get { return null; }
        }

        public bool PageEnabled
        {
            set
            {
                // Ignored until Initialize has stored the page.
                if (m_Page != null)
                    m_Page.Enabled = value;
            }
        }

        public bool ShowPageInWizard
        {
            set
            {
                // Unlike PageEnabled, this also sets visibility, so false both disables and hides
                // the page.
                if (m_Page != null)
                {
                    m_Page.Enabled = value;
                    m_Page.Visible = value;
                }
            }
        }
        #endregion
    }
}
