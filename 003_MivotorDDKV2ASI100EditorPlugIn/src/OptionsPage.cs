/*
 * Builds an instrument method editor page for an injector's options. Initialize must run first: it
 * stores the page, sets the help topic, lets the temperature checkbox's controller govern the
 * temperature fields and labels, and links the lower, upper and nominal boxes when a Temperature
 * child symbol exists. It also subscribes OnWizardFinished, which later reads the stored page to
 * append an Inject command step to the Separation stage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.ASI100.EditorPlugIn
{
    public partial class OptionsPage : UserControl, IInitPage
    {
        private EnableController m_EnableController;
        private MinMaxNominalController m_MinMaxTemperatureController;
        /// <summary>
        /// Set in Initialize and read only by OnWizardFinished, so the wizard handler depends on
        /// Initialize having run.
        /// </summary>
        private IPage m_Page;

        public OptionsPage()
        {
            InitializeComponent();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;

            // set the page's help topic
            var pageHelp = page as IPageHelpSupport;
            pageHelp.TopicId = HelpTopicId.Dx_InstMethodEditor_ASI100Options;

            // initialize checkbox to indeterminate state if opened in Create mode,
            // otherwise two state when existing method is being edited.
            m_CheckBoxTemperatureControl.ThreeState = editMethod.Mode == EditMode.Create;

            // The listed boxes, labels and range labels are handed to a controller built on the
            // checkbox's controller and the page component.
            m_EnableController = new EnableController(page.Component, m_CheckBoxTemperatureControl.Controller);
            m_EnableController.ControlledItems.AddRange(new Control[] {
                m_TextBoxLowerLimit,
                m_TextBoxUpperLimit,
                m_TextBoxTemperature,
                m_LabelLowerLimit,
                m_LabelUpperLimit,
                m_LabelTemperature,
                m_RangeLabelLowerLimit,
                m_RangeLabelUpperLimit,
                m_RangeLabelTemperature});

            ISymbol temperatureSymbol = page.Component.Symbol.Child(SymbolName.Temperature);
            if (temperatureSymbol != null)
            {
                m_MinMaxTemperatureController = new MinMaxNominalController(page.Component,
                    temperatureSymbol,
                    m_TextBoxLowerLimit.Controller,
                    m_TextBoxUpperLimit.Controller,
                    m_TextBoxTemperature.Controller
                    );

            }
            else
            {
                // Without a Temperature symbol, only these three labels are disabled; the text
                // boxes and range labels keep their state.
                m_LabelTemperature.Enabled = false;
                m_LabelUpperLimit.Enabled = false;
                m_LabelLowerLimit.Enabled = false;
            }

            // get notified of user has clicked 'finish' on the Wizard
            page.Component.WizardFinishEvent += OnWizardFinished;
        }

        /// <summary>
        /// The step is added when IsActive is null or true; only an explicit false skips it.
        /// </summary>
        private void OnWizardFinished(object sender, EventArgs e)
        {
            // add 'Inject' command to the method
            if ( (m_Page.Component.IsActive.HasValue && m_Page.Component.IsActive.Value == false) == false)
            {
                ICommand triggerInject = m_Page.Component.Symbol.Child(SymbolName.Inject) as ICommand;
                ISymbolStep symbolStep = m_Page.Component.EditMethod.CreateStep(triggerInject, m_Page.Component);
                // The step goes into the first time step of the Separation stage.
                ITimeStep timeStep = m_Page.Component.EditMethod.Stages.GetStage(SeparationMethodStage.Separation, true).TimeSteps[0];
                timeStep.SymbolSteps.Add(symbolStep);
            }
        }

        /// <summary>
        /// Child symbol names looked up under the page component's symbol.
        /// </summary>
        private static class SymbolName
        {
            public const string Temperature = "Temperature";
            public const string Inject = "Inject";
        }
    }

}
