/*
 * Lists device names with check boxes and, when the user leaves the page, switches the registered
 * pages on or off in the wizard. The constructor copies the names, and Add registers pages.
 * Initialize sets the label and help topic for the page type, fills the list and subscribes to the
 * component's page-leave event. On leave, every registered page whose DeviceName equals a checked
 * name gets ShowPageInWizard set to true, and every other registered page gets it set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class AuxModuleSelectionPage : UserControl, IInitPage
    {
        private readonly List<IGcPage> m_AuxDevices;

        /// <summary>
        /// A null name list becomes one empty-string entry. That item is shown, but PageLeaveEvent
        /// ignores it because empty names are skipped.
        /// </summary>
        private readonly ICollection<string> m_DeviceNames;

        /// <summary>
        /// Selects the label text and help topic in Initialize. Types other than Pressure and
        /// Temperature change neither.
        /// </summary>
        private readonly AuxModuleSelectionPageType m_Type;

        internal AuxModuleSelectionPage(IEnumerable<string> deviceNames, AuxModuleSelectionPageType type)
        {
            InitializeComponent();
            if (deviceNames != null)
            {
                m_DeviceNames = new List<string>(deviceNames);
            }
            else
            {
                m_DeviceNames = new List<string>()
                {
                    string.Empty
                };
            }
            m_AuxDevices = new List<IGcPage>();
            this.m_Type = type;
        }

        /// <summary>
        /// Null pages are dropped, so the list never holds null.
        /// </summary>
        internal void Add(IGcPage page)
        {
            if (page != null)
            {
                m_AuxDevices.Add(page);
            }
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            IPageHelpSupport pageHelpSupport = page as IPageHelpSupport;

            AuxModuleSelectionPageType currentType = m_Type;
            switch (currentType)
            {
                case AuxModuleSelectionPageType.Pressure:
                    pageHelpSupport.TopicId = GcHelpIds.SelectPressureModule;
                    label1.Text = Resources.Text_LabelAuxModulePressureSelectionPage;
                    break;
                case AuxModuleSelectionPageType.Temperature:
                    pageHelpSupport.TopicId = GcHelpIds.SelectTemperatureModule;
                    label1.Text = Resources.Text_LabelAuxModuleTemperatureSelectionPage;
                    break;
                default:
                    break;
            }

            foreach (string deviceName in m_DeviceNames)
            {
                checkBoAuxDevices.Items.Add(deviceName);
            }

            page.Component.PageLeaveEvent += new EventHandler<PageLeaveArgs>(PageLeaveEvent);
        }

        private void PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            // With no registered pages there is nothing to show or hide, so checked items are
            // ignored.
            if (m_AuxDevices == null || m_AuxDevices.Count == 0)
            {
                return;
            }

            List<IGcPage> toShow = new List<IGcPage>();
            foreach (string name in checkBoAuxDevices.CheckedItems)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    string toLookFor = name;
                    List<IGcPage> found = new List<IGcPage>();
                    // Several pages may share a name, and each one matching a checked name is
                    // shown. For example, with pages A "x", B "y" and C "x" and only "x" checked,
                    // A and C are shown and B is hidden.
                    found.AddRange(m_AuxDevices.Where(elem => (elem.DeviceName.Equals(toLookFor))));
                    foreach (IGcPage page in found)
                    {
                        page.ShowPageInWizard = true;
                        toShow.Add(page);
                    }
                }
            }

            // Starts from every registered page and subtracts the shown ones, leaving the pages to
            // hide.
            List<IGcPage> toRemove = new List<IGcPage>(m_AuxDevices);
            foreach (IGcPage page1 in toShow)
            {
                toRemove.Remove(page1);
            }

            foreach (IGcPage pgage in toRemove)
            {
                if (pgage != null)
                {
                    pgage.ShowPageInWizard = false;
                }
            }
        }
    }
}
