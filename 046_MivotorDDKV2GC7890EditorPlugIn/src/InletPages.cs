/*
 * Two WinForms user controls that the method editor hosts as pages: one for a GC inlet and one for
 * a PCM device. DefaultInletPage asks AdvancedControlFactory for controls for two
 * equilibration-time properties, then aligns them by their labels. MasterPcmPage embeds a
 * PcmPneumaticsPage and shows the gas type read from the device's GasType numeric property. It
 * enables or disables itself, its editor component and any registered sub-pages through
 * ActivateDeactivatePage. Initialize must run after construction, because the enable logic and the
 * page-enter handler read the page, editor component and edit method it stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    /// <summary>
    ///     Wraps the default UI that the Method Editor would normally create and display for the Inlet
    /// </summary>
    public class DefaultInletPage : UserControl, IInitPage
    {
        private readonly IDevice m_Inlet;
        /// <summary>
        /// Pairs of property name and display label that CreateControls hands to the factory
        /// together with the inlet device.
        /// </summary>
        private readonly List<AdvancedPropertyControlDefinition> m_PropDef;
        private IContainer components;

        public DefaultInletPage(IDevice inlet)
        {
            InitializeComponent();
            // The definitions and m_Inlet must both be set before CreateControls runs, since it
            // reads both.
            m_PropDef = new List<AdvancedPropertyControlDefinition>
                            {
                                new AdvancedPropertyControlDefinition("FlowEquilibrationTime", EditorPlugIn.Properties.InletLabels.FlowEquilibrationTime),
                                new AdvancedPropertyControlDefinition("PressureEquilibrationTime", EditorPlugIn.Properties.InletLabels.PressureEquilibrationTime)
                            };
            m_Inlet = inlet;
            CreateControls();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // Only pages that implement the help extension get a topic id; any other page is left
            // as it is.
            if (page is Extensions.IPageHelpSupport)
            {
                (page as Extensions.IPageHelpSupport).TopicId = HelpTopicId.GC_PCM_V2_7890A_MethodCreationAdvancedView_7890A_InletPage;
            }
        }

        private void CreateControls()
        {
            // The returned panel is aligned first and only then docked to fill this control and
            // added to it.
            Control panel = AdvancedControlFactory.TryCreateControlsOnFlowPanel(m_PropDef, m_Inlet);
            AdvancedControlsLayoutManager lm = new AdvancedControlsLayoutManager();
            lm.AlignControlsAccordingToLabels(panel);

            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DefaultInletPage));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "DefaultInletPage";
            ResumeLayout(false);
        }

        #endregion
    }


    /// <summary>
    ///     Wraps the default UI that the Method Editor would normally create and display for the GC PCM
    /// </summary>
    public class MasterPcmPage : UserControl, IInitPage, IGcPage, ISupportGcSubPages
    {
        internal static class PcmProperties
        {
            public const string GasType = "GasType";
        }

        private INumericProperty m_NumProp;
        /// <summary>
        /// Maps each legal numeric gas-type value to its display text; filled in Initialize.
        /// </summary>
        private Dictionary<int, string> m_GasTypes;
        /// <summary>
        /// Cached so ActivateDeactivatePage can restore the gas label after it has been blanked on
        /// deactivation.
        /// </summary>
        private string m_GasTypeDescription;
        private readonly IDevice m_Pcm;
        private IPage m_Page;
        private IEditorComponent m_EditorComponent;
        private List<IGcPage> m_SubPages;

        private IEditMethod m_EditMethod;
        /// <summary>
        /// Set to false in CreateControls. When true, Initialize hides the page outside
        /// MethodCreation mode, and ShowPageInWizard hides it in every mode.
        /// </summary>
        private bool m_MakePageInvisible;

        private IContainer components;
        private Label laGasType;
        private CheckBox checkBoxUsePcm;
        private FlowLayoutPanel m_FlowLayoutPanel;
        private Label laGas;
        private FlowLayoutPanel m_FlowLayoutPanelPcmInfo;
        protected FlowLayoutPanel m_UpperFlowLayoutPanel;
        protected FlowLayoutPanel m_LowerFlowLayoutPanel;
      
        /// <summary>
        ///     Constructor needed by the designer support
        /// </summary>
        internal MasterPcmPage()
        {
            // required for designer support - don't delete!
            InitializeComponent();
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="pcm">the Device this UI represents</param>
        internal MasterPcmPage(IDevice pcm)
        {
            InitializeComponent();
            m_Pcm = pcm;
            // The sub-page list is created before CreateControls, so ActivateDeactivatePage never
            // finds it null after construction.
            m_SubPages = new List<IGcPage>();
            CreateControls();
        }

        private void checkBoxUsePcm_CheckedChanged(object sender, EventArgs e)
        {
            // ActivateDeactivatePage writes the same value back to Checked. That does not raise
            // CheckedChanged again because the value is unchanged, so there is no loop.
            ActivateDeactivatePage(checkBoxUsePcm.CheckState == CheckState.Checked);
        }

        private void PageEnterEvent(object sender, PageEnterArgs e)
        {
            // In Optimization mode the checkbox is removed so the user cannot toggle the PCM. In
            // other modes the page state follows whether the method holds symbol steps for this
            // PCM.
            if (m_EditMethod.Mode == EditMode.Optimization)
            {
                m_FlowLayoutPanelPcmInfo.Controls.Remove(checkBoxUsePcm);
            }
            else
            {
                ActivateDeactivatePage(AdvancedControlsHelper.CheckMethodForSymbolStepsOfDevice(m_Pcm, m_Page.Component.EditMethod));
            }
        }
     

        private void CreateControls()
        {
            m_MakePageInvisible = false;
            CreatePcmSpecificControls();
            // Tab indices follow the order of the children in m_FlowLayoutPanel: the upper panel
            // gets 0 and the lower panel gets 1.
            GenerateNewTabOrder();
            AdvancedControlsLayoutManager lm = new AdvancedControlsLayoutManager();
            // Each panel is aligned on its own, so label columns line up only within a panel.
            lm.AlignControlsAccordingToLabels(m_UpperFlowLayoutPanel);
            lm.AlignControlsAccordingToLabels(m_LowerFlowLayoutPanel);
        }

        private void CreatePcmSpecificControls()
        {
            Control pgPneumaticsPage = new PcmPneumaticsPage(m_Pcm);
            m_UpperFlowLayoutPanel.Controls.Add(pgPneumaticsPage);
        }

      

        private void GenerateNewTabOrder()
        {
            if (m_FlowLayoutPanel == null)
            {
                return;
            }
            for (int i = 0; i < m_FlowLayoutPanel.Controls.Count; i++)
            {
                m_FlowLayoutPanel.Controls[i].TabIndex = i;
            }
        }

      

        /// <summary>
        /// Does nothing until Initialize has stored m_Page, because m_FlowLayoutPanel, the editor
        /// component and m_EditMethod are all read only inside this guard.
        /// </summary>
        private void ActivateDeactivatePage(bool state)
        {
            if (m_Page != null)
            {
                m_FlowLayoutPanel.Enabled = state;
                m_EditorComponent.Enabled = state;

                // set check button
                checkBoxUsePcm.Checked = state;
                // set Text
                if (!state)
                {
                    laGas.Text = string.Empty;
                }
                else
                {
                    laGas.Text = m_GasTypeDescription;
                }

                if (m_SubPages != null)
                {
                    // Passes the same state to every registered sub-page through its PageEnabled
                    // setter.
                    m_SubPages.ForEach(elem => elem.PageEnabled = state);
                }
                if (m_EditMethod.Mode == EditMode.Optimization)
                {
                    // Only in Optimization mode does the host page itself follow the state; in
                    // other modes it stays enabled and only its contents change.
                    m_Page.Enabled = state;
                }
            }
        }

        private string GetResourceString(string itemName)
        {
            return EditorPlugIn.Properties.InletLabels.ResourceManager.GetString(itemName);
        }

        #region IInitPage Members

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            try
            {
                m_Page = page;
                // Each call to Initialize adds another handler, so the page-enter logic would run
                // once per call.
                m_Page.Component.PageEnterEvent += PageEnterEvent;
                m_EditorComponent = page.Component;
                m_EditMethod = editMethod;

                // The as-cast yields null when the child is missing or not numeric, and the
                // gas-type display is then skipped.
                m_NumProp = m_Pcm.Child(PcmProperties.GasType) as INumericProperty;
                if (m_NumProp != null)
                {
                    // fill in legal values
                    m_GasTypes = AdvancedControlsHelper.FillDictionaryWithLegalValues(m_Pcm, PcmProperties.GasType);
                    // determine gas type description
                    if (m_GasTypes.ContainsKey((int) m_NumProp.Value.Value))
                    {
                        m_GasTypeDescription = m_GasTypes[(int) m_NumProp.Value.Value];
                    }
                    else
                    {
                        m_GasTypeDescription = EditorPlugIn.Properties.Resources.LaUnknown;
                    }
                    // fill in gas type description in label
                    laGas.Text = m_GasTypeDescription;
                }
                
                // Example: with m_MakePageInvisible true and the mode Optimization, the page ends
                // up disabled and, through the next line, hidden.
                m_Page.Enabled = !m_MakePageInvisible || m_EditMethod.Mode == EditMode.MethodCreation;
                m_Page.Visible = m_Page.Enabled;
            }
            catch (Exception e)
            {
                // Any failure during setup is traced with its stack and disables the page instead
                // of propagating to the editor.
                Trace.WriteLine(e.Message + Environment.NewLine + e.StackTrace);
                if (page != null)
                {
                    page.Enabled = false;
                }
            }
        }

        #endregion

        #region IGcPage Members

        /// <summary>
        ///     never returns null
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (m_Pcm == null)
                {
                    // Returns an empty string instead of null when there is no device.
                    return string.Empty;
                }
                return m_Pcm.Name;
            }
        }

        public int? GcSide
        {
            // The helper reads the side from an attribute of the device; a null result means no
            // side value was returned.
            get { return GcPageHelper.GetGcSideAttributeValue(m_Pcm); }
        }

        public bool ShowPageInWizard
        {
            set
            {
                // Runs before the visibility step, so the contents are switched even when
                // m_MakePageInvisible then hides the page.
                ActivateDeactivatePage(value);
                if (m_Page != null)
                {
                    m_Page.Enabled = value && !m_MakePageInvisible;
                    m_Page.Visible = m_Page.Enabled;
                }
                if (m_SubPages != null)
                {
                    // Sub-pages receive the wizard flag too, so a nested hierarchy is switched as
                    // one.
                    m_SubPages.ForEach(elem => elem.ShowPageInWizard = value);
                }
            }
        }

        #endregion

        #region ISupportGcSubPages Members

        public IDevice Device
        {
            get
            {
                return m_Pcm;
            }
        }

        public bool PageEnabled
        {
            set
            {
                ActivateDeactivatePage(value);
            }
        }

        /// <summary>
        /// Recreates the list if it is null and ignores a page that is already registered.
        /// </summary>
        public void AddSubPages(IGcPage subPage)
        {
            if (m_SubPages == null)
            {
                m_SubPages = new List<IGcPage>();
            }
            if (!m_SubPages.Contains(subPage))
            {
                m_SubPages.Add(subPage);
            }
        }

        public IList<IGcPage> SubPages
        {
            // Returns the live list, so changes made by callers affect which pages
            // ActivateDeactivatePage switches.
            get { return m_SubPages; }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// m_FlowLayoutPanel holds the upper and lower panels, and m_FlowLayoutPanelPcmInfo holds
        /// the checkbox and both gas labels.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MasterPcmPage));
            laGasType = new Label();
            checkBoxUsePcm = new CheckBox();
            m_FlowLayoutPanel = new FlowLayoutPanel();
            m_UpperFlowLayoutPanel = new FlowLayoutPanel();
            m_LowerFlowLayoutPanel = new FlowLayoutPanel();
            laGas = new Label();
            m_FlowLayoutPanelPcmInfo = new FlowLayoutPanel();
            m_FlowLayoutPanel.SuspendLayout();
            m_FlowLayoutPanelPcmInfo.SuspendLayout();
            SuspendLayout();
            // 
            // laGasType
            // 
            resources.ApplyResources(laGasType, "laGasType");
            laGasType.Name = "laGasType";
            // 
            // checkBoxUsePcm
            // 
            resources.ApplyResources(checkBoxUsePcm, "checkBoxUsePcm");
            checkBoxUsePcm.Name = "checkBoxUsePcm";
            checkBoxUsePcm.UseVisualStyleBackColor = true;
            checkBoxUsePcm.CheckedChanged += checkBoxUsePcm_CheckedChanged;
            // 
            // m_FlowLayoutPanel
            // 
            resources.ApplyResources(m_FlowLayoutPanel, "m_FlowLayoutPanel");
            m_FlowLayoutPanel.Controls.Add(m_UpperFlowLayoutPanel);
            m_FlowLayoutPanel.Controls.Add(m_LowerFlowLayoutPanel);
            m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // m_UpperFlowLayoutPanel
            // 
            resources.ApplyResources(m_UpperFlowLayoutPanel, "m_UpperFlowLayoutPanel");
            m_UpperFlowLayoutPanel.Name = "m_UpperFlowLayoutPanel";
            // 
            // m_LowerFlowLayoutPanel
            // 
            resources.ApplyResources(m_LowerFlowLayoutPanel, "m_LowerFlowLayoutPanel");
            m_LowerFlowLayoutPanel.Name = "m_LowerFlowLayoutPanel";
            // 
            // laGas
            // 
            resources.ApplyResources(laGas, "laGas");
            laGas.Name = "laGas";
            // 
            // m_FlowLayoutPanelPcmInfo
            // 
            resources.ApplyResources(m_FlowLayoutPanelPcmInfo, "m_FlowLayoutPanelPcmInfo");
            m_FlowLayoutPanelPcmInfo.Controls.Add(checkBoxUsePcm);
            m_FlowLayoutPanelPcmInfo.Controls.Add(laGasType);
            m_FlowLayoutPanelPcmInfo.Controls.Add(laGas);
            m_FlowLayoutPanelPcmInfo.Name = "m_FlowLayoutPanelPcmInfo";
            // 
            // MasterPcmPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_FlowLayoutPanelPcmInfo);
            Controls.Add(m_FlowLayoutPanel);
            Name = "MasterPcmPage";
            m_FlowLayoutPanel.ResumeLayout(false);
            m_FlowLayoutPanel.PerformLayout();
            m_FlowLayoutPanelPcmInfo.ResumeLayout(false);
            m_FlowLayoutPanelPcmInfo.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
