/*
 * Builds a method-editor page with three panels, for loop filling, injection and purge, each under
 * a separator line. Every editable control and its range label are bound to the same symbol
 * through SymbolPath. The constructor creates and lays out the controls. Initialize must run
 * afterwards, because it links the mode comboboxes to the fields they enable or disable and sets
 * the page's help topic. Dispose releases the component container when one exists.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.Help;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
    public class LoopAndInjectionSettings : UserControl, IInitPage
    {
        private IContainer components;
        private SeparatorLine separatorLine1;
        private Panel panel1;
        private PropertyRangeLabel mLoopRateRangelabel;
        private Label mLoopRatelabel;
        private PropertyStepTextBox m_LoopRateTextbox;
        private PropertyRangeLabel mLoopPressureRangelabel;
        private Label label3;
        private PropertyStepTextBox m_LoopPressureTextbox;
        private PropertyRangeLabel mLoopEquilibrationTimeRangelabel;
        private PropertyRangeLabel mLoopFillTimeRangelabel;
        private PropertyRangeLabel mLoopFillModeRangelabel;
        private Label mLoopEqTimeLabel;
        private PropertyStepTextBox mLoopEquilibrationTimeTextbox;
        private Label label2;
        private PropertyStepTextBox m_LoopFillTimeTextbox;
        private PropertyStepComboBox m_LoopFillModeCombobox;
        private Label mLoopFillModeLabel;
        private SeparatorLine separatorLine2;
        private Panel panel2;
        private PropertyRangeLabel mPunctureRangelabel;
        private PropertyStepComboBox m_PunctureCombobox;
        private Label mPunctureLabel;
        private PropertyRangeLabel mInjectionNumberRangelabel;
        private Label mInjectionNumberLabel;
        private PropertyStepTextBox m_InjectionNumberTextbox;
        private PropertyRangeLabel mInjectionModeRangelabel;
        private PropertyRangeLabel mInjectTimeRangelabel;
        private PropertyStepCheckBox m_VialVentingCheckbox;
        private PropertyStepComboBox m_InjectionModeCombobox;
        private Label mInjectionModeLabel;
        private Label mInjectionTimeLabel;
        private PropertyStepTextBox mInjectTimeTextbox;
        private Panel panel3;
        private PropertyRangeLabel mPurgeFlowRangelabel;
        private PropertyRangeLabel mPurgeTimeRangelabel;
        private Label mPurgeFlowLabel;
        private PropertyStepTextBox mPurgeFlowTextbox;
        private Label mPurgeTimeLabel;
        private PropertyStepTextBox mPurgeTimeTextbox;
        private SeparatorLine separatorLine3;
            
        /// <summary>
        /// Only creates the child controls; the enable rules are not in place until the hosting
        /// page calls Initialize.
        /// </summary>
        public LoopAndInjectionSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each EnableController ties one field to a mode combobox's value cast to int. For loop
        /// fill mode 0, only fill time is enabled; mode 1 enables pressure alone; mode 2 enables
        /// pressure and rate. For injection mode 0, only venting is enabled; mode 1 enables
        /// puncture and venting; mode 2 enables injection number and disables venting.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            new EnableController(page.Component, m_LoopFillModeCombobox.Controller)
            {
                ControlledItems = { m_LoopPressureTextbox },
                EnableCondition = x => (int)x  != 0,
            };

            new EnableController(page.Component, m_LoopFillModeCombobox.Controller)
            {
                ControlledItems = { m_LoopRateTextbox },
                EnableCondition = x => (int)x == 2,
            };

            new EnableController(page.Component, m_LoopFillModeCombobox.Controller)
            {
                ControlledItems = { m_LoopFillTimeTextbox },
                EnableCondition = x => (int)x == 0,
            };

            new EnableController(page.Component, m_InjectionModeCombobox.Controller)
            {
                ControlledItems = { m_VialVentingCheckbox },
                EnableCondition = x => (int)x != 2,
            };

            new EnableController(page.Component, m_InjectionModeCombobox.Controller)
            {
                ControlledItems = { m_PunctureCombobox },
                EnableCondition = x => (int)x == 1,
            };

            new EnableController(page.Component, m_InjectionModeCombobox.Controller)
            {
                ControlledItems = { m_InjectionNumberTextbox },
                EnableCondition = x => (int)x == 2,
            };

            (page as IPageHelpSupport).TopicId = (HelpTopicId)32500200;
        }
        protected override void Dispose(bool disposing)
        {
            // Nothing in InitializeComponent assigns components, so it stays null here and only
            // the base disposal runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on the three panels and on this control while the children are
        /// created and configured, then resumed so that positions from the resources are applied in
        /// one pass. Any property assigned after its ApplyResources call replaces the value the
        /// resources supplied.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoopAndInjectionSettings));
            separatorLine1 = new SeparatorLine();
            panel1 = new Panel();
            mLoopRateRangelabel = new PropertyRangeLabel();
            mLoopRatelabel = new Label();
            m_LoopRateTextbox = new PropertyStepTextBox();
            mLoopPressureRangelabel = new PropertyRangeLabel();
            label3 = new Label();
            m_LoopPressureTextbox = new PropertyStepTextBox();
            mLoopEquilibrationTimeRangelabel = new PropertyRangeLabel();
            mLoopFillTimeRangelabel = new PropertyRangeLabel();
            mLoopFillModeRangelabel = new PropertyRangeLabel();
            mLoopEqTimeLabel = new Label();
            mLoopEquilibrationTimeTextbox = new PropertyStepTextBox();
            label2 = new Label();
            m_LoopFillTimeTextbox = new PropertyStepTextBox();
            m_LoopFillModeCombobox = new PropertyStepComboBox();
            mLoopFillModeLabel = new Label();
            separatorLine2 = new SeparatorLine();
            panel2 = new Panel();
            mPunctureRangelabel = new PropertyRangeLabel();
            m_PunctureCombobox = new PropertyStepComboBox();
            mPunctureLabel = new Label();
            mInjectionNumberRangelabel = new PropertyRangeLabel();
            mInjectionNumberLabel = new Label();
            m_InjectionNumberTextbox = new PropertyStepTextBox();
            mInjectionModeRangelabel = new PropertyRangeLabel();
            mInjectTimeRangelabel = new PropertyRangeLabel();
            m_VialVentingCheckbox = new PropertyStepCheckBox();
            m_InjectionModeCombobox = new PropertyStepComboBox();
            mInjectionModeLabel = new Label();
            mInjectionTimeLabel = new Label();
            mInjectTimeTextbox = new PropertyStepTextBox();
            panel3 = new Panel();
            mPurgeFlowRangelabel = new PropertyRangeLabel();
            mPurgeTimeRangelabel = new PropertyRangeLabel();
            mPurgeFlowLabel = new Label();
            mPurgeFlowTextbox = new PropertyStepTextBox();
            mPurgeTimeLabel = new Label();
            mPurgeTimeTextbox = new PropertyStepTextBox();
            separatorLine3 = new SeparatorLine();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();
            // 
            // separatorLine1
            // 
            separatorLine1.BackColor = Color.Transparent;
            resources.ApplyResources(separatorLine1, "separatorLine1");
            separatorLine1.ForeColor = Color.FromArgb(51, 153, 255);
            separatorLine1.LineColor = Color.LightGray;
            separatorLine1.MaximumSize = new Size(400, 23);
            separatorLine1.MinimumSize = new Size(0, 23);
            separatorLine1.Name = "separatorLine1";
            separatorLine1.TabStop = false;
            // 
            // panel1
            // 
            panel1.Controls.Add(mLoopRateRangelabel);
            panel1.Controls.Add(mLoopRatelabel);
            panel1.Controls.Add(m_LoopRateTextbox);
            panel1.Controls.Add(mLoopPressureRangelabel);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(m_LoopPressureTextbox);
            panel1.Controls.Add(mLoopEquilibrationTimeRangelabel);
            panel1.Controls.Add(mLoopFillTimeRangelabel);
            panel1.Controls.Add(mLoopFillModeRangelabel);
            panel1.Controls.Add(mLoopEqTimeLabel);
            panel1.Controls.Add(mLoopEquilibrationTimeTextbox);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(m_LoopFillTimeTextbox);
            panel1.Controls.Add(m_LoopFillModeCombobox);
            panel1.Controls.Add(mLoopFillModeLabel);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // mLoopRateRangelabel
            // 
            resources.ApplyResources(mLoopRateRangelabel, "mLoopRateRangelabel");
            mLoopRateRangelabel.Name = "mLoopRateRangelabel";
            mLoopRateRangelabel.SymbolPath = "LoopRate";
            // 
            // mLoopRatelabel
            // 
            resources.ApplyResources(mLoopRatelabel, "mLoopRatelabel");
            mLoopRatelabel.Name = "mLoopRatelabel";
            // 
            // m_LoopRateTextbox
            // 
            resources.ApplyResources(m_LoopRateTextbox, "m_LoopRateTextbox");
            m_LoopRateTextbox.Name = "m_LoopRateTextbox";
            m_LoopRateTextbox.SymbolPath = "LoopRate";
            // 
            // mLoopPressureRangelabel
            // 
            resources.ApplyResources(mLoopPressureRangelabel, "mLoopPressureRangelabel");
            mLoopPressureRangelabel.Name = "mLoopPressureRangelabel";
            mLoopPressureRangelabel.SymbolPath = "LoopPressure";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // m_LoopPressureTextbox
            // 
            resources.ApplyResources(m_LoopPressureTextbox, "m_LoopPressureTextbox");
            m_LoopPressureTextbox.Name = "m_LoopPressureTextbox";
            m_LoopPressureTextbox.SymbolPath = "LoopPressure";
            // 
            // mLoopEquilibrationTimeRangelabel
            // 
            resources.ApplyResources(mLoopEquilibrationTimeRangelabel, "mLoopEquilibrationTimeRangelabel");
            mLoopEquilibrationTimeRangelabel.Name = "mLoopEquilibrationTimeRangelabel";
            mLoopEquilibrationTimeRangelabel.SymbolPath = "LoopEquilibrationTime";
            // 
            // mLoopFillTimeRangelabel
            // 
            resources.ApplyResources(mLoopFillTimeRangelabel, "mLoopFillTimeRangelabel");
            mLoopFillTimeRangelabel.Name = "mLoopFillTimeRangelabel";
            mLoopFillTimeRangelabel.SymbolPath = "LoopFillTime";
            // 
            // mLoopFillModeRangelabel
            // 
            resources.ApplyResources(mLoopFillModeRangelabel, "mLoopFillModeRangelabel");
            mLoopFillModeRangelabel.Name = "mLoopFillModeRangelabel";
            mLoopFillModeRangelabel.SymbolPath = "LoopFillMode";
            // 
            // mLoopEqTimeLabel
            // 
            resources.ApplyResources(mLoopEqTimeLabel, "mLoopEqTimeLabel");
            mLoopEqTimeLabel.Name = "mLoopEqTimeLabel";
            // 
            // mLoopEquilibrationTimeTextbox
            // 
            resources.ApplyResources(mLoopEquilibrationTimeTextbox, "mLoopEquilibrationTimeTextbox");
            mLoopEquilibrationTimeTextbox.Name = "mLoopEquilibrationTimeTextbox";
            mLoopEquilibrationTimeTextbox.SymbolPath = "LoopEquilibrationTime";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // m_LoopFillTimeTextbox
            // 
            resources.ApplyResources(m_LoopFillTimeTextbox, "m_LoopFillTimeTextbox");
            m_LoopFillTimeTextbox.Name = "m_LoopFillTimeTextbox";
            m_LoopFillTimeTextbox.SymbolPath = "LoopFillTime";
            // 
            // m_LoopFillModeCombobox
            // 
            m_LoopFillModeCombobox.FormattingEnabled = true;
            resources.ApplyResources(m_LoopFillModeCombobox, "m_LoopFillModeCombobox");
            m_LoopFillModeCombobox.Name = "m_LoopFillModeCombobox";
            m_LoopFillModeCombobox.SymbolPath = "LoopFillMode";
            // 
            // mLoopFillModeLabel
            // 
            resources.ApplyResources(mLoopFillModeLabel, "mLoopFillModeLabel");
            mLoopFillModeLabel.Name = "mLoopFillModeLabel";
            // 
            // separatorLine2
            // 
            separatorLine2.BackColor = Color.Transparent;
            resources.ApplyResources(separatorLine2, "separatorLine2");
            separatorLine2.ForeColor = Color.FromArgb(51, 153, 255);
            separatorLine2.LineColor = Color.LightGray;
            separatorLine2.MaximumSize = new Size(400, 23);
            separatorLine2.MinimumSize = new Size(0, 23);
            separatorLine2.Name = "separatorLine2";
            separatorLine2.TabStop = false;
            // 
            // panel2
            // 
            panel2.Controls.Add(mPunctureRangelabel);
            panel2.Controls.Add(m_PunctureCombobox);
            panel2.Controls.Add(mPunctureLabel);
            panel2.Controls.Add(mInjectionNumberRangelabel);
            panel2.Controls.Add(mInjectionNumberLabel);
            panel2.Controls.Add(m_InjectionNumberTextbox);
            panel2.Controls.Add(mInjectionModeRangelabel);
            panel2.Controls.Add(mInjectTimeRangelabel);
            panel2.Controls.Add(m_VialVentingCheckbox);
            panel2.Controls.Add(m_InjectionModeCombobox);
            panel2.Controls.Add(mInjectionModeLabel);
            panel2.Controls.Add(mInjectionTimeLabel);
            panel2.Controls.Add(mInjectTimeTextbox);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // mPunctureRangelabel
            // 
            resources.ApplyResources(mPunctureRangelabel, "mPunctureRangelabel");
            mPunctureRangelabel.Name = "mPunctureRangelabel";
            mPunctureRangelabel.SymbolPath = "Puncture";
            // 
            // m_PunctureCombobox
            // 
            m_PunctureCombobox.FormattingEnabled = true;
            resources.ApplyResources(m_PunctureCombobox, "m_PunctureCombobox");
            m_PunctureCombobox.Name = "m_PunctureCombobox";
            m_PunctureCombobox.SymbolPath = "Puncture";
            // 
            // mPunctureLabel
            // 
            resources.ApplyResources(mPunctureLabel, "mPunctureLabel");
            mPunctureLabel.Name = "mPunctureLabel";
            // 
            // mInjectionNumberRangelabel
            // 
            resources.ApplyResources(mInjectionNumberRangelabel, "mInjectionNumberRangelabel");
            mInjectionNumberRangelabel.Name = "mInjectionNumberRangelabel";
            mInjectionNumberRangelabel.SymbolPath = "NumberOfInjections";
            // 
            // mInjectionNumberLabel
            // 
            resources.ApplyResources(mInjectionNumberLabel, "mInjectionNumberLabel");
            mInjectionNumberLabel.Name = "mInjectionNumberLabel";
            // 
            // m_InjectionNumberTextbox
            // 
            resources.ApplyResources(m_InjectionNumberTextbox, "m_InjectionNumberTextbox");
            m_InjectionNumberTextbox.Name = "m_InjectionNumberTextbox";
            m_InjectionNumberTextbox.SymbolPath = "NumberOfInjections";
            // 
            // mInjectionModeRangelabel
            // 
            resources.ApplyResources(mInjectionModeRangelabel, "mInjectionModeRangelabel");
            mInjectionModeRangelabel.Name = "mInjectionModeRangelabel";
            mInjectionModeRangelabel.SymbolPath = "InjectionMode";
            // 
            // mInjectTimeRangelabel
            // 
            resources.ApplyResources(mInjectTimeRangelabel, "mInjectTimeRangelabel");
            mInjectTimeRangelabel.Name = "mInjectTimeRangelabel";
            mInjectTimeRangelabel.SymbolPath = "InjectTime";
            // 
            // m_VialVentingCheckbox
            // 
            resources.ApplyResources(m_VialVentingCheckbox, "m_VialVentingCheckbox");
            m_VialVentingCheckbox.Name = "m_VialVentingCheckbox";
            m_VialVentingCheckbox.SymbolPath = "VialVenting";
            m_VialVentingCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_InjectionModeCombobox
            // 
            m_InjectionModeCombobox.FormattingEnabled = true;
            resources.ApplyResources(m_InjectionModeCombobox, "m_InjectionModeCombobox");
            m_InjectionModeCombobox.Name = "m_InjectionModeCombobox";
            m_InjectionModeCombobox.SymbolPath = "InjectionMode";
            // 
            // mInjectionModeLabel
            // 
            resources.ApplyResources(mInjectionModeLabel, "mInjectionModeLabel");
            mInjectionModeLabel.Name = "mInjectionModeLabel";
            // 
            // mInjectionTimeLabel
            // 
            resources.ApplyResources(mInjectionTimeLabel, "mInjectionTimeLabel");
            mInjectionTimeLabel.Name = "mInjectionTimeLabel";
            // 
            // mInjectTimeTextbox
            // 
            resources.ApplyResources(mInjectTimeTextbox, "mInjectTimeTextbox");
            mInjectTimeTextbox.Name = "mInjectTimeTextbox";
            mInjectTimeTextbox.SymbolPath = "InjectTime";
            // 
            // panel3
            // 
            panel3.Controls.Add(mPurgeFlowRangelabel);
            panel3.Controls.Add(mPurgeTimeRangelabel);
            panel3.Controls.Add(mPurgeFlowLabel);
            panel3.Controls.Add(mPurgeFlowTextbox);
            panel3.Controls.Add(mPurgeTimeLabel);
            panel3.Controls.Add(mPurgeTimeTextbox);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // mPurgeFlowRangelabel
            // 
            resources.ApplyResources(mPurgeFlowRangelabel, "mPurgeFlowRangelabel");
            mPurgeFlowRangelabel.Name = "mPurgeFlowRangelabel";
            mPurgeFlowRangelabel.SymbolPath = "PurgeFlow";
            // 
            // mPurgeTimeRangelabel
            // 
            resources.ApplyResources(mPurgeTimeRangelabel, "mPurgeTimeRangelabel");
            mPurgeTimeRangelabel.Name = "mPurgeTimeRangelabel";
            mPurgeTimeRangelabel.SymbolPath = "PurgeTimeOffset";
            // 
            // mPurgeFlowLabel
            // 
            resources.ApplyResources(mPurgeFlowLabel, "mPurgeFlowLabel");
            mPurgeFlowLabel.Name = "mPurgeFlowLabel";
            // 
            // mPurgeFlowTextbox
            // 
            resources.ApplyResources(mPurgeFlowTextbox, "mPurgeFlowTextbox");
            mPurgeFlowTextbox.Name = "mPurgeFlowTextbox";
            mPurgeFlowTextbox.SymbolPath = "PurgeFlow";
            // 
            // mPurgeTimeLabel
            // 
            resources.ApplyResources(mPurgeTimeLabel, "mPurgeTimeLabel");
            mPurgeTimeLabel.Name = "mPurgeTimeLabel";
            // 
            // mPurgeTimeTextbox
            // 
            resources.ApplyResources(mPurgeTimeTextbox, "mPurgeTimeTextbox");
            mPurgeTimeTextbox.Name = "mPurgeTimeTextbox";
            mPurgeTimeTextbox.SymbolPath = "PurgeTimeOffset";
            // 
            // separatorLine3
            // 
            separatorLine3.BackColor = Color.Transparent;
            resources.ApplyResources(separatorLine3, "separatorLine3");
            separatorLine3.ForeColor = Color.FromArgb(51, 153, 255);
            separatorLine3.LineColor = Color.LightGray;
            separatorLine3.MaximumSize = new Size(400, 23);
            separatorLine3.MinimumSize = new Size(0, 23);
            separatorLine3.Name = "separatorLine3";
            separatorLine3.TabStop = false;
            // 
            // LoopAndInjectionSettings
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel3);
            Controls.Add(separatorLine3);
            Controls.Add(panel2);
            Controls.Add(separatorLine2);
            Controls.Add(panel1);
            Controls.Add(separatorLine1);
            Name = "LoopAndInjectionSettings";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            ResumeLayout(false);

        }
    }
}
