/*
 * Builds a method-editor page for a sampler device: a bar-code-reader check box, plus two check
 * boxes (mixing and heating) that each govern a group of numeric fields. Checking the
 * bar-code-reader box adds a Log command step in the AutoSampler stage, using the selected
 * injector's BarCode symbol path as its parameter. Unchecking removes that step but keeps it
 * cached so it can be re-added. Initialize records the current injector and subscribes to injector
 * selection changes. After that, the page is enabled only while the selected injector belongs to
 * this sampler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public class SamplerPage : UserControl, IInitPage
    {      
        /// <summary>
        /// Property name of the bar-code-reader switch; the other property names are written inline
        /// in the constructor.
        /// </summary>
        internal static class SamplerProperties
        {
            public const string UseBcr = "UseBCR";
        }

        #region Public Interface

        /// <summary>
        /// Default Ctor for deployment - NOT RECOMMENDED
        /// </summary>
        public SamplerPage()
        {
            InitializeComponent();
        }

        public SamplerPage(IDevice sampler)
        {
            InitializeComponent();
            
            m_Sampler = sampler;
            // Each check box carries the numeric fields tied to it: three for mixing and two for
            // heating.
            m_PropDef = new List<AdvancedPropertyControlDefinition>
                {
                    new AdvancedPropertyConditionalControlDefinition(
                        "UseMixing", 
                        SamplerLabels.UseSampleMixing, 
                        ControlType.CheckBox,
                        new List<AdvancedPropertyControlDefinition>
                        {
                            new AdvancedPropertyControlDefinition("MixingSpeed", SamplerLabels.MixingSpeed, ControlType.NumericInteger),
                            new AdvancedPropertyControlDefinition("MixingCycles", SamplerLabels.NumberMixingCycles, ControlType.NumericInteger),
                            new AdvancedPropertyControlDefinition("MixingCycleTime", SamplerLabels.MixingCycleTime, ControlType.NumericInteger)
                        },
                        null),

                    new AdvancedPropertyConditionalControlDefinition(
                        "UseBCRHeating", 
                        SamplerLabels.UseBarCodeReader, 
                        ControlType.CheckBox,
                        new List<AdvancedPropertyControlDefinition>
                        {
                            new AdvancedPropertyControlDefinition("BCRHeatingTime", SamplerLabels.SampleHeatingTime, ControlType.NumericInteger),
                            new AdvancedPropertyControlDefinition("BCRHeatingTemperature.Nominal", SamplerLabels.SampleTemperature, ControlType.NumericInteger)
                        },
                        null)
                };             
                
            // CreateControls needs both m_Sampler and m_PropDef, so it is called last.
            CreateControls();
       }
        #endregion

        void CreateControls()
        {

            // This check box is built apart from m_PropDef because it needs its own check-changed
            // handler, which edits method steps.
            ControlledPropertyControl ctrl = AdvancedControlFactory.CreateControlledPropertyControl(m_Sampler, SamplerProperties.UseBcr, SamplerLabels.UseBarCodeReader);
            if (ctrl != null)
            {
                ctrl.AttachToCheckChanged(UseBcrCheckedChanged);
                m_FlowPanel.Controls.Add(ctrl);
            }
            // These are added after the bar-code control, so the mixing and heating groups follow
            // it in the flow panel.
            List<Control> refUpdatedControls = AdvancedControlFactory.TryCreate(m_PropDef, m_Sampler);
            if (refUpdatedControls != null)
            {
                m_FlowPanel.Controls.AddRange(refUpdatedControls.ToArray());
            }
            new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowPanel);
        }
        
        IPage m_Page;
        /// <summary>
        /// The Log step, kept after unchecking so that checking again re-adds the same step instead
        /// of creating another.
        /// </summary>
        ISymbolStep m_LogStep;
        /// <summary>
        /// Current injector selection; refreshed by InjectorDevicesSelectionChanged and may be
        /// null.
        /// </summary>
        IInjectorDevice m_SelectedInjector;
        readonly IDevice m_Sampler;
        readonly List<AdvancedPropertyControlDefinition> m_PropDef;

        #region IInitPage
        public void Initialize(IPage page, IEditMethod editMethod)
        {

            IPageHelpSupport pageHelpSupport = page as IPageHelpSupport;
            if (pageHelpSupport != null)
            {
                pageHelpSupport.TopicId = HelpTopicId.GCGeneralInjector;
            }

            m_Page = page;
            // m_Page is assigned before subscribing, so the handler can always use it. The page's
            // Enabled state changes only when a selection is applied, not here.
            page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.OnApplyInjectorSelection += InjectorDevicesSelectionChanged;
            m_SelectedInjector = page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.SelectedInjector;
        }
        #endregion
        
        void UseBcrCheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)  // guardian clause
            {
                return;
            }
            

            // Scenario
            // checkBox.Checked from true -> false => remove logStep if it is there
           if (m_LogStep != null && !checkBox.Checked)
           {
               // The step leaves the method, but the field still refers to it for a later
               // re-check.
               m_LogStep.Remove();
           }

            // Scenario
           // checkBox.Checked false -> true =>  if m_LogStep exists => use m_LogStep.. else => create new one
           if (checkBox.Checked)
           {
               if (m_LogStep != null)
               {
                   // A cached step goes back into the first time step of the AutoSampler stage; it
                   // is not recreated and its parameter is not parsed again.
                   m_Page.Component.EditMethod.Stages.GetStage(SeparationMethodStage.AutoSampler, true).TimeSteps[0].SymbolSteps.Add(m_LogStep);
               }
               else
               {
                   CreateLogStep();
                    
                   // Without an injector, the step stays cached but gets no BarCode parameter.
                   if (m_LogStep == null || m_SelectedInjector == null) 
                   {
                       return;
                   }

                   // The parameter is the path of the injector's BarCode child symbol, parsed as
                   // the command's parameter list; it is set only for a newly created step.
                   ISymbol stringBCR = m_SelectedInjector.Symbol.Child(@"BarCode");
                   if (stringBCR != null && m_LogStep is ICommandStep)
                   {
                       (m_LogStep as ICommandStep).ParameterListExpression.Parse(stringBCR.Path, false);
                   }
               }
           }
        }
        
        void InjectorDevicesSelectionChanged(object sender, EventArgs e)
        {
            m_SelectedInjector = m_Page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.SelectedInjector;
            
            // injector(s) removed from the hardware..
            if (m_SelectedInjector == null) 
            {
                m_Page.Enabled = false;
                return;
            }

            ISymbol parent = m_SelectedInjector.Symbol.Parent;
            if (parent == null)
            {
                m_Page.Enabled = false; 
                return;
            }
            // Reference comparison: the page is enabled only if the injector's parent symbol is
            // this sampler device, so an injector under another sampler disables it.
            m_Page.Enabled = m_Sampler == parent;
        }
        
        void CreateLogStep()
        {
            IEditMethod editMethod = m_Page.Component.EditMethod;
            // If the symbol table has no Log command, m_LogStep keeps its value, which is null on
            // the path from UseBcrCheckedChanged.
            ICommand logCommand = m_Page.Component.EditMethod.SymbolTable.Child("Log") as ICommand;
            if (logCommand == null) 
            {
                return;
            }
            // in method development, try to reuse an existing step for the "Log" command
            if (editMethod.Mode == EditMode.MethodDevelopment)
            {
                bool result = AdvancedControlsHelper.TryToGetSymbolStep(logCommand, editMethod, out m_LogStep);
                // On failure the field is reset to null explicitly, whatever the out parameter
                // received, so a new step is created below.
                if (result == false)
                {
                    m_LogStep = null;
                }
            }
            
            if (m_LogStep == null)
            {
                // Outside method development, or when no existing step was found, a new Log step
                // is created for the AutoSampler stage; the result may still be null, which the
                // caller checks.
                m_LogStep = AdvancedControlsHelper.CreateStep(logCommand, m_Page.Component, SeparationMethodStage.AutoSampler);
            }
        }

        #region Component Designer generated code

        IContainer components;
        FlowLayoutPanel m_FlowPanel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the flow panel and applies its settings from the class's resources by name, with
        /// layout suspended until all settings are in place.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SamplerPage));
            m_FlowPanel = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // m_FlowPanel
            // 
            resources.ApplyResources(m_FlowPanel, "m_FlowPanel");
            m_FlowPanel.Name = "m_FlowPanel";
            // 
            // SamplerPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_FlowPanel);
            Name = "SamplerPage";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
