/*
 * Sets up the sampler page of an instrument method editor. Initialize must run after construction:
 * it stores the page, then shows, hides or disables controls depending on which child symbols the
 * page component's symbol has, and subscribes to the component's wizard-finish event. When that
 * event fires for a component not marked inactive, OnWizardFinished adds an InjectMode step set to
 * "Standard" to the protected stage when that symbol exists, then adds an Inject command step to
 * the run stage.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    internal partial class SamplerPage : UserControl, IInitPage
    {
        /// <summary>
        /// Set in Initialize so that OnWizardFinished can reach the component when the event fires
        /// later.
        /// </summary>
        private IPage m_Page;
        private IEditMethod m_EditMethod;

        public SamplerPage()
        {
            InitializeComponent();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;

            // Set Help Topic
            (page as IPageHelpSupport).TopicId = HelpTopicId.InstrumentMethodEditor_HPLC_Ref_Calvetix_SamplerPage;

            // Missing symbols disable these labels rather than hiding them, so the rows stay in
            // place.
            m_LabelNeedleStroke.Enabled = page.Component.Symbol.Child("NeedleStroke") != null;
            m_LabelSyringeSpeed.Enabled = page.Component.Symbol.Child("SyringeSpeed") != null;            
            // Only one of ExcessVolume and PurgeTime is shown. If the symbol has ExcessVolume, the
            // three PurgeTime controls are hidden. Otherwise the ExcessVolume controls are hidden,
            // and the PurgeTime label is enabled only when a PurgeTime symbol exists.
            if (page.Component.Symbol.Child("ExcessVolume") != null)
            {
                //Hide PurgeTime  
                m_LabelPurgeTime.Visible = false;
                m_TextBoxPurgeTime.Visible = false;
                m_RangeLabelPurgeTime.Visible = false;        
            }
            else
            {
                //Hide ExcessVolume 
                m_LabelExcessVolume.Visible = false;
                m_TextBoxExcessVolume.Visible = false;
                m_RangeLabelExcessVolume.Visible = false;

                m_LabelPurgeTime.Enabled = page.Component.Symbol.Child("PurgeTime") != null;               
            }

            m_LabelWashMode.Enabled = page.Component.Symbol.Child("WashMode") != null;
            m_LabelWashVolume.Enabled = page.Component.Symbol.Child("WashVolume") != null;
            m_LabelWashSpeed.Enabled = page.Component.Symbol.Child("WashSpeed") != null;
            m_LabelWashDuration.Enabled = page.Component.Symbol.Child("WashDuration") != null;

            if (page.Component.Symbol.Child("ExtRinseMethod") == null)
            {
                m_LabelExtRinseMethod.Visible = false;
                m_ComboBoxExtRinseMethod.Visible = false;
                m_LabelExtRinseTime.Visible = false;
                m_ComboBoxExtRinseTime.Visible = false;
                m_RangeLabelExtRinseTime.Visible = false;
                
                // Moves the temperature panel up so that its top edge sits at the bottom edge of
                // the wash-duration text box.
                m_PanelTempControl.Location = new System.Drawing.Point(0, m_TextBoxWashDuration.Bottom);
            }
            else
            {
                // Ties the enabled state of the rinse-time label, combo box and range label to the
                // rinse-method combo box's controller. EnableController decides which values
                // enable them.
                EnableController enablecontroller = new EnableController(page.Component, m_ComboBoxExtRinseMethod.Controller);
                enablecontroller.ControlledItems.Add(m_LabelExtRinseTime);
                enablecontroller.ControlledItems.Add(m_ComboBoxExtRinseTime);
                enablecontroller.ControlledItems.Add(m_RangeLabelExtRinseTime);                 
            }

            m_PanelTempControl.Visible = (page.Component.Symbol.Child("Temperature") != null);

            //Hide tray parameters if needle stroke per tray is not available.
            m_PanelTrayParam.Visible = (page.Component.Symbol.Child("NeedleStroke_A") != null);
            
            page.Component.WizardFinishEvent += new EventHandler<EventArgs>(OnWizardFinished);
        }

        private void OnWizardFinished(object sender, EventArgs e)
        {
            // A null IsActive counts as active; only an explicit false skips adding the steps.
            if (m_Page.Component.IsActive.HasValue && !m_Page.Component.IsActive.Value)
                return;

            INumericProperty injectmode = m_Page.Component.Symbol.Child("InjectMode") as INumericProperty;
            if (injectmode != null)
            {
                //protected stage is a negative number.
                IPropertyStep injectmodeStep = m_Page.Component.EditMethod.CreateStep(injectmode, m_Page.Component) as IPropertyStep;
                injectmodeStep.SymbolValue.BindingValue = "Standard";

                // Both stages are requested with true, and each step goes into TimeSteps[0], so
                // each stage needs at least one time step.
                ISeparationMethodStage stage = m_Page.Component.EditMethod.Stages.GetStage(SeparationMethodStage.Protected, true);
                stage.TimeSteps[0].SymbolSteps.Add(injectmodeStep);
            }

            ICommand inject = m_Page.Component.Symbol.Child("Inject") as ICommand;
            ISymbolStep injectStep = m_Page.Component.EditMethod.CreateStep(inject, m_Page.Component);

            ISeparationMethodStage runStage = m_Page.Component.EditMethod.Stages.GetStage(SeparationMethodStage.Run, true);
            runStage.TimeSteps[0].SymbolSteps.Add(injectStep);
        }
    }
}
