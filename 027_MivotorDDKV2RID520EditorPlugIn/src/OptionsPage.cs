/*
 * Shows the detector's option controls and keeps an Autozero step in the method in line with the
 * detector-active checkbox. The page is shown and enabled only while the detector is selected, and
 * it follows later selection changes. On page enter it records whether the first channel is
 * activated. On page leave it compares that with the checkbox and inserts or removes an Autozero
 * step at the front of the first time step of the equilibration stage. The detector constructor
 * must be used and Initialize called before the events fire, because the handlers read m_Detector,
 * m_Page and m_EditMethod.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;

namespace Mivotor.DDK.V2.RID520.EditorPlugIn
{
    public partial class OptionsPage : UserControl, IInitPage
    {
        private IPage m_Page;
        private IDetector m_Detector;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// Set on every page enter and read on page leave, so the leave logic reacts only to a
        /// change made during this visit; it is false when the detector has no channels.
        /// </summary>
        private bool m_bChannelActivatedInitially;

        public OptionsPage()
        {
            InitializeComponent();
        }

        public OptionsPage(IDetector detector)
            : this()
        {
            // Initialize must run before SelectedChanged fires, because the handler writes through
            // m_Page.
            m_Detector = detector;
            // update page based on device selection
            m_Detector.SelectedChanged += Detector_SelectedChanged;
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId = Torrerix.Help.HelpTopicId.Net_InstrumentRID520; 

            m_EditMethod = editMethod;
            m_Page = page;
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
            
            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;

            // The acquisition text boxes and checkbox are bound only for a single-channel
            // detector; with zero or several channels they are left unbound.
            if (m_Detector.Channels.Count == 1)
            {
                new DataAcquisitionComponent(m_Page.Component, m_Detector.Channels[0], m_TextBoxAcqOn, m_TextBoxAcqOff, m_chkboxDetectorActive);
            }

            // Detectors whose symbol has no Temperature child get no temperature controls.
            if (m_Page.Component.Symbol.Child("Temperature") == null)
            {
                m_panelTemperature.Visible = false;
            }
        }

        private void Detector_SelectedChanged(object sender, EventArgs e)
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            if (m_Detector.Channels.Count == 0)
            {
                m_bChannelActivatedInitially = false;
                return;
            }
            IMethodQueries methodQueries = m_EditMethod.Queries;
            m_bChannelActivatedInitially = methodQueries.IsChannelActivated(m_Detector.Channels[0]);
        }

        void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            if (e.Context == PageEventContext.DeactivatePlugIns)
            {
                // no chance to update Autozero step
                return;
            }
            if (!m_Detector.Selected || !m_EditMethod.IsDeviceViewSessionOpen)
            {
                // no chance to update Autozero step
                return;
            }
            // On ExitPage a checked box always requests creation, whatever the initial state;
            // CreateAutozeroCommand skips the insert when the step is already present.
            if (e.Context == PageEventContext.ExitPage)
            {
                if (m_chkboxDetectorActive.Checked)
                {
                    CreateAutozeroCommand(m_Page.Component.Symbol);
                }
            }
            else if (m_chkboxDetectorActive.Checked)
            {
                // check if an Autozero step must be inserted 
                // don't create Autozero if channel was active initially
                if (!m_bChannelActivatedInitially)
                {
                    CreateAutozeroCommand(m_Page.Component.Symbol); 
                }
            }
            else // !m_chkboxDetectorActive.Checked
            {
                // if channel was active initially then Autozero symbol exists -> remove it
                if (m_bChannelActivatedInitially)
                {
                    RemoveAutozeroCommand(m_Page.Component.Symbol);
                }
            }
        }
        
        private void CreateAutozeroCommand(ISymbol parentSymbol)
        {
            ISymbol autozeroSymbol = parentSymbol.Child("Autozero");
            if (autozeroSymbol != null)
            {
                // The step is created before the duplicate check and is simply not inserted when a
                // matching step already exists.
                ISymbolStep autozeroStep = m_EditMethod.CreateStep(autozeroSymbol, m_Page.Component);
                
                //verify an Autozero command is already present
                //could be present if channel has been deactivated before and then activated again
                ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Equilibration, true);
                if (FindStepInStage(autozeroSymbol.Path, firstTimeStep) == null)
                {
                    // Index 0 puts Autozero ahead of every other step in that time step.
                    firstTimeStep.SymbolSteps.Insert(0, autozeroStep);
                }
            }
        }

        private void RemoveAutozeroCommand(ISymbol parentSymbol)
        {
            ISymbol autozeroSymbol = parentSymbol.Child("Autozero");
            // Unlike the create path this passes false, so the result can be null and is checked
            // before use.
            ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Equilibration, false);
            if (firstTimeStep != null && autozeroSymbol != null)
            {
                ISymbolStep autozeroStep = FindStepInStage(autozeroSymbol.Path, firstTimeStep);
                if (autozeroStep != null)
                {
                    autozeroStep.Remove();
                }
            }
        }

        private static ISymbolStep FindStepInStage(string path, ITimeStep stage)
        {
            if (string.IsNullOrEmpty(path) || stage == null) { return null; }

            foreach (ISymbolStep step in stage.SymbolSteps)
            {
                // Steps are matched by symbol path and the first match is returned.
                if (step.Symbol.Path == path) { return step; }
            }
            return null;
        }
    }
}
