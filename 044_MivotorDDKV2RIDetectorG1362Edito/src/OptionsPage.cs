/*
 * Holds the options page of the G1362 detector method editor: a form whose PropertyStep controls
 * bind by SymbolPath to child symbols, plus logic that follows the detector's selection.
 * Initialize must run once, after construction with a detector, before any event fires. It links
 * help, hooks the detector's SelectedChanged and the component's WizardFinishEvent, and sets
 * initial visibility. When the wizard finishes, the page writes the Autozero and acquisition steps
 * into the pre-run, detector-initial and post-run stages.
 */
using System;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.RIDetectorG1362.EditorPlugIn
{
    public class OptionsPage : System.Windows.Forms.UserControl, IInitPage
    {
    #region Data

        /// <summary>
        /// Set by Initialize; every handler below reads it, so none may run before Initialize.
        /// </summary>
        private IPage m_Page = null;
        private IDetector m_Detector = null;

    #endregion

    #region Initialization

        public OptionsPage()
            // This call is required by the Windows.Forms Designer.
            // ReSharper disable once RedundantBaseConstructorCall - keep it for the Visual Studio Designer!
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Runtime constructor; the parameterless one leaves m_Detector null, which Initialize and
        /// both handlers dereference.
        /// </summary>
        public OptionsPage(IDetector detector)
        {
            m_Detector = detector;
            InitializeComponent();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;

            // The cast has no null check, so the host page must implement IPageHelpSupport.
            IPageHelpSupport pageHelp = page as IPageHelpSupport;
            pageHelp.TopicId = (HelpTopicId)15600100;

            m_Detector.SelectedChanged += this.m_Detector_SelectedChanged;

            // Update this page when the wizard wants to write all properties into the method
            m_Page.Component.WizardFinishEvent += this.Component_WizardFinishEvent;

            // The text box is controlled by the TempCtrl check box's controller, created on this
            // page's component.
            new EnableController(m_Page.Component, m_CheckBoxTempCtrl.Controller).ControlledItems.Add(m_TextBoxTemperature);

            // Applies the current selection at once, since SelectedChanged only reports later
            // changes.
            UpdatePageVisible();
        }

        private void m_Detector_SelectedChanged(object sender, EventArgs e)
        {
            UpdatePageVisible();
        }

        /// <summary>
        /// Hiding and disabling together keep an unselected detector's page out of view and out of
        /// editing.
        /// </summary>
        private void UpdatePageVisible()
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        private void Component_WizardFinishEvent(object sender, EventArgs e)
        {
            // Nothing is written for an unselected detector.
            if (!m_Detector.Selected)
                return;

            IEditMethod editMethod = m_Page.Component.EditMethod;

            ISymbol reset = m_Page.Component.Symbol.Child("Autozero");
            // Retrieve or create stages
            IStage detectorInitialStage = editMethod.Stages.GetStage(SeparationMethodStage.DetectorInitial, true);
            IStage postRunStage = editMethod.Stages.GetStage(SeparationMethodStage.PostRun, true);
            IStage preRunStage = editMethod.Stages.GetStage(SeparationMethodStage.PreRun, true);

            // Both acquisition commands come from the first channel only; the channel list must
            // not be empty.
            ISymbolStep acquireOn = editMethod.CreateStep(m_Detector.Channels[0].AcquisitionOnCommand, m_Page.Component);
            ISymbolStep acquireOff = editMethod.CreateStep(m_Detector.Channels[0].AcquisitionOffCommand, m_Page.Component);
            ISymbolStep autoRecycleOn = editMethod.CreateStep(reset, m_Page.Component);

            preRunStage.TimeSteps[0].SymbolSteps.Add(autoRecycleOn);

            detectorInitialStage.TimeSteps[0].SymbolSteps.Add(acquireOn);

            postRunStage.TimeSteps[0].SymbolSteps.Add(acquireOff);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }


        #endregion
        #region Generated - do not modify
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Each PropertyStep control and PropertyRangeLabel binds to the child symbol named by its
        /// SymbolPath; each range label shares its path with one input control.
        /// </summary>
        private PropertyStepCheckBox m_CheckBoxTempCtrl;
        private PropertyStepComboBox m_ComboBoxPolarity;
        private System.Windows.Forms.Label m_LabelPolarity;
        private PropertyStepTextBox m_TextBoxTemperature;
        private System.Windows.Forms.Label label1;
        private PropertyRangeLabel m_RangeTemperature;
        private PropertyRangeLabel m_RangePolarity;
        private SeparatorLine separatorLine1;
        private PropertyStepComboBox m_ComboBoxPurgeTime;
        private System.Windows.Forms.Label label2;
        private PropertyRangeLabel m_RangePurgeTime;
        private PropertyStepComboBox m_ComboBoxEquilibrationTime;
        private System.Windows.Forms.Label m_LabelEquilibrationTime;
        private PropertyRangeLabel m_RangeEquilibrationTime;
        private PropertyStepComboBox m_ComboBoxPeakWidth;
        private System.Windows.Forms.Label label3;
        private PropertyRangeLabel m_RangePeakWidth;
        private SeparatorLine separatorLine2;
        private PropertyStepCheckBox propertyStepCheckBox1;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPage));
            this.m_CheckBoxTempCtrl = new PropertyStepCheckBox();
            this.m_ComboBoxPolarity = new PropertyStepComboBox();
            this.m_LabelPolarity = new System.Windows.Forms.Label();
            this.m_TextBoxTemperature = new PropertyStepTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_RangeTemperature = new PropertyRangeLabel();
            this.m_RangePolarity = new PropertyRangeLabel();
            this.separatorLine1 = new SeparatorLine();
            this.m_ComboBoxPurgeTime = new PropertyStepComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_RangePurgeTime = new PropertyRangeLabel();
            this.m_ComboBoxEquilibrationTime = new PropertyStepComboBox();
            this.m_LabelEquilibrationTime = new System.Windows.Forms.Label();
            this.m_RangeEquilibrationTime = new PropertyRangeLabel();
            this.m_ComboBoxPeakWidth = new PropertyStepComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_RangePeakWidth = new PropertyRangeLabel();
            this.separatorLine2 = new SeparatorLine();
            this.propertyStepCheckBox1 = new PropertyStepCheckBox();
            this.SuspendLayout();
            // 
            // m_CheckBoxTempCtrl
            // 
            resources.ApplyResources(this.m_CheckBoxTempCtrl, "m_CheckBoxTempCtrl");
            this.m_CheckBoxTempCtrl.Name = "m_CheckBoxTempCtrl";
            this.m_CheckBoxTempCtrl.SymbolPath = "TempCtrl";
            this.m_CheckBoxTempCtrl.UseVisualStyleBackColor = true;
            // 
            // m_ComboBoxPolarity
            // 
            this.m_ComboBoxPolarity.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxPolarity, "m_ComboBoxPolarity");
            this.m_ComboBoxPolarity.Name = "m_ComboBoxPolarity";
            this.m_ComboBoxPolarity.SymbolPath = "Polarity";
            // 
            // m_LabelPolarity
            // 
            resources.ApplyResources(this.m_LabelPolarity, "m_LabelPolarity");
            this.m_LabelPolarity.Name = "m_LabelPolarity";
            // 
            // m_TextBoxTemperature
            // 
            this.m_TextBoxTemperature.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxTemperature, "m_TextBoxTemperature");
            this.m_TextBoxTemperature.Name = "m_TextBoxTemperature";
            this.m_TextBoxTemperature.SymbolInfoToolTip = null;
            this.m_TextBoxTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_RangeTemperature
            // 
            resources.ApplyResources(this.m_RangeTemperature, "m_RangeTemperature");
            this.m_RangeTemperature.Name = "m_RangeTemperature";
            this.m_RangeTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // m_RangePolarity
            // 
            resources.ApplyResources(this.m_RangePolarity, "m_RangePolarity");
            this.m_RangePolarity.Name = "m_RangePolarity";
            this.m_RangePolarity.SymbolPath = "Polarity";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_ComboBoxPurgeTime
            // 
            this.m_ComboBoxPurgeTime.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxPurgeTime, "m_ComboBoxPurgeTime");
            this.m_ComboBoxPurgeTime.Name = "m_ComboBoxPurgeTime";
            this.m_ComboBoxPurgeTime.SymbolPath = "PurgeTime";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_RangePurgeTime
            // 
            resources.ApplyResources(this.m_RangePurgeTime, "m_RangePurgeTime");
            this.m_RangePurgeTime.Name = "m_RangePurgeTime";
            this.m_RangePurgeTime.SymbolPath = "PurgeTime";
            // 
            // m_ComboBoxEquilibrationTime
            // 
            this.m_ComboBoxEquilibrationTime.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxEquilibrationTime, "m_ComboBoxEquilibrationTime");
            this.m_ComboBoxEquilibrationTime.Name = "m_ComboBoxEquilibrationTime";
            this.m_ComboBoxEquilibrationTime.SymbolPath = "EquilibrationTime";
            // 
            // m_LabelEquilibrationTime
            // 
            resources.ApplyResources(this.m_LabelEquilibrationTime, "m_LabelEquilibrationTime");
            this.m_LabelEquilibrationTime.Name = "m_LabelEquilibrationTime";
            // 
            // m_RangeEquilibrationTime
            // 
            resources.ApplyResources(this.m_RangeEquilibrationTime, "m_RangeEquilibrationTime");
            this.m_RangeEquilibrationTime.Name = "m_RangeEquilibrationTime";
            this.m_RangeEquilibrationTime.SymbolPath = "EquilibrationTime";
            // 
            // m_ComboBoxPeakWidth
            // 
            this.m_ComboBoxPeakWidth.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxPeakWidth, "m_ComboBoxPeakWidth");
            this.m_ComboBoxPeakWidth.Name = "m_ComboBoxPeakWidth";
            this.m_ComboBoxPeakWidth.SymbolPath = "PeakWidth";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_RangePeakWidth
            // 
            resources.ApplyResources(this.m_RangePeakWidth, "m_RangePeakWidth");
            this.m_RangePeakWidth.Name = "m_RangePeakWidth";
            this.m_RangePeakWidth.SymbolPath = "PeakWidth";
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // propertyStepCheckBox1
            // 
            resources.ApplyResources(this.propertyStepCheckBox1, "propertyStepCheckBox1");
            this.propertyStepCheckBox1.Name = "propertyStepCheckBox1";
            this.propertyStepCheckBox1.SymbolPath = "AutoRecycle";
            this.propertyStepCheckBox1.UseVisualStyleBackColor = true;
            // 
            // OptionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propertyStepCheckBox1);
            this.Controls.Add(this.separatorLine2);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.m_RangeEquilibrationTime);
            this.Controls.Add(this.m_RangePurgeTime);
            this.Controls.Add(this.m_RangePeakWidth);
            this.Controls.Add(this.m_RangePolarity);
            this.Controls.Add(this.m_RangeTemperature);
            this.Controls.Add(this.m_TextBoxTemperature);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_LabelEquilibrationTime);
            this.Controls.Add(this.m_ComboBoxEquilibrationTime);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_ComboBoxPurgeTime);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_LabelPolarity);
            this.Controls.Add(this.m_ComboBoxPeakWidth);
            this.Controls.Add(this.m_ComboBoxPolarity);
            this.Controls.Add(this.m_CheckBoxTempCtrl);
            this.Name = "OptionsPage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    #endregion
    }
}
