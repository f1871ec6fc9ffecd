/*
 * Lays out a sampler settings page for the instrument method editor: eight step text boxes, each
 * paired with a range label that has the same SymbolPath, plus caption labels and a divider panel.
 * Positions, sizes and captions come from the class's resource file, not from code. The
 * constructor builds every control, and Initialize, which runs afterwards with the page, only sets
 * a fixed help topic.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.ACC3000.EditorPlugIn
{
    // Add interface IInitPage for parts of initialization that do not belong into the constructor
    public class SamplerGeneralPage : UserControl, IInitPage
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// The range labels and step text boxes are tied to method symbols only through the
        /// SymbolPath strings set in InitializeComponent, so renaming a field leaves the binding
        /// unchanged while editing a SymbolPath changes it.
        /// </summary>
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDrawSpeed;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelSampleHeight;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelWasteSpeed;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDispenseDelay;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDispenseSpeed;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDrawDelay;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxSampleHeight;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDispenseToWasteDelay;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDispenseDelay;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDispenseSpeed;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDrawSpeed;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDrawDelay;
        private System.Windows.Forms.Label m_LabelSampleHeight;
        private System.Windows.Forms.Label m_LabelDispenseToWasteSpeed;
        private System.Windows.Forms.Label m_LabelDispenseDelay;
        private System.Windows.Forms.Label m_LabelDispenseSpeed;
        private System.Windows.Forms.Label m_LabelDrawDelay;
        private System.Windows.Forms.Label m_LabelDrawSpeed;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxWashVolume;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxWashSpeed;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelWashVolume;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelWashSpeed;

        public SamplerGeneralPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires that page implements IPageHelpSupport; otherwise the as-cast yields null and
        /// the assignment throws NullReferenceException. The editMethod argument is not read.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IPageHelpSupport).TopicId = (HelpTopicId)(12800100);
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it exists and the call comes from Dispose() rather
            // than from a finalizer; base.Dispose then releases the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// All controls are created first. SuspendLayout then holds layout while ApplyResources
        /// copies each control's localized properties from resources keyed by its Name, with
        /// "$this" keying the page itself. The order of Controls.Add sets z-order, so panel1, added
        /// first, sits in front. ResumeLayout(false) followed by PerformLayout runs one layout pass
        /// at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SamplerGeneralPage));
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_RangeLabelDrawSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelWasteSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDispenseDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDispenseSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDrawDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_TextBoxSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDispenseToWasteDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDispenseDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDispenseSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDrawSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDrawDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_LabelSampleHeight = new System.Windows.Forms.Label();
            this.m_LabelDispenseToWasteSpeed = new System.Windows.Forms.Label();
            this.m_LabelDispenseDelay = new System.Windows.Forms.Label();
            this.m_LabelDispenseSpeed = new System.Windows.Forms.Label();
            this.m_LabelDrawDelay = new System.Windows.Forms.Label();
            this.m_LabelDrawSpeed = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_TextBoxWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_RangeLabelWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Name = "panel1";
            // 
            // m_RangeLabelDrawSpeed
            // 
            resources.ApplyResources(this.m_RangeLabelDrawSpeed, "m_RangeLabelDrawSpeed");
            this.m_RangeLabelDrawSpeed.Name = "m_RangeLabelDrawSpeed";
            this.m_RangeLabelDrawSpeed.SymbolPath = "DrawSpeed";
            // 
            // m_RangeLabelSampleHeight
            // 
            resources.ApplyResources(this.m_RangeLabelSampleHeight, "m_RangeLabelSampleHeight");
            this.m_RangeLabelSampleHeight.Name = "m_RangeLabelSampleHeight";
            this.m_RangeLabelSampleHeight.SymbolPath = "SampleHeight";
            // 
            // m_RangeLabelWasteSpeed
            // 
            resources.ApplyResources(this.m_RangeLabelWasteSpeed, "m_RangeLabelWasteSpeed");
            this.m_RangeLabelWasteSpeed.Name = "m_RangeLabelWasteSpeed";
            this.m_RangeLabelWasteSpeed.SymbolPath = "WasteSpeed";
            // 
            // m_RangeLabelDispenseDelay
            // 
            resources.ApplyResources(this.m_RangeLabelDispenseDelay, "m_RangeLabelDispenseDelay");
            this.m_RangeLabelDispenseDelay.Name = "m_RangeLabelDispenseDelay";
            this.m_RangeLabelDispenseDelay.SymbolPath = "DispenseDelay";
            // 
            // m_RangeLabelDispenseSpeed
            // 
            resources.ApplyResources(this.m_RangeLabelDispenseSpeed, "m_RangeLabelDispenseSpeed");
            this.m_RangeLabelDispenseSpeed.Name = "m_RangeLabelDispenseSpeed";
            this.m_RangeLabelDispenseSpeed.SymbolPath = "DispSpeed";
            // 
            // m_RangeLabelDrawDelay
            // 
            resources.ApplyResources(this.m_RangeLabelDrawDelay, "m_RangeLabelDrawDelay");
            this.m_RangeLabelDrawDelay.Name = "m_RangeLabelDrawDelay";
            this.m_RangeLabelDrawDelay.SymbolPath = "DrawDelay";
            // 
            // m_TextBoxSampleHeight
            // 
            this.m_TextBoxSampleHeight.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxSampleHeight, "m_TextBoxSampleHeight");
            this.m_TextBoxSampleHeight.Name = "m_TextBoxSampleHeight";
            this.m_TextBoxSampleHeight.SymbolInfoToolTip = null;
            this.m_TextBoxSampleHeight.SymbolPath = "SampleHeight";
            // 
            // m_TextBoxDispenseToWasteDelay
            // 
            this.m_TextBoxDispenseToWasteDelay.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxDispenseToWasteDelay, "m_TextBoxDispenseToWasteDelay");
            this.m_TextBoxDispenseToWasteDelay.Name = "m_TextBoxDispenseToWasteDelay";
            this.m_TextBoxDispenseToWasteDelay.SymbolInfoToolTip = null;
            this.m_TextBoxDispenseToWasteDelay.SymbolPath = "WasteSpeed";
            // 
            // m_TextBoxDispenseDelay
            // 
            this.m_TextBoxDispenseDelay.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxDispenseDelay, "m_TextBoxDispenseDelay");
            this.m_TextBoxDispenseDelay.Name = "m_TextBoxDispenseDelay";
            this.m_TextBoxDispenseDelay.SymbolInfoToolTip = null;
            this.m_TextBoxDispenseDelay.SymbolPath = "DispenseDelay";
            // 
            // m_TextBoxDispenseSpeed
            // 
            this.m_TextBoxDispenseSpeed.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxDispenseSpeed, "m_TextBoxDispenseSpeed");
            this.m_TextBoxDispenseSpeed.Name = "m_TextBoxDispenseSpeed";
            this.m_TextBoxDispenseSpeed.SymbolInfoToolTip = null;
            this.m_TextBoxDispenseSpeed.SymbolPath = "DispSpeed";
            // 
            // m_TextBoxDrawSpeed
            // 
            this.m_TextBoxDrawSpeed.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxDrawSpeed, "m_TextBoxDrawSpeed");
            this.m_TextBoxDrawSpeed.Name = "m_TextBoxDrawSpeed";
            this.m_TextBoxDrawSpeed.SymbolInfoToolTip = null;
            this.m_TextBoxDrawSpeed.SymbolPath = "DrawSpeed";
            // 
            // m_TextBoxDrawDelay
            // 
            this.m_TextBoxDrawDelay.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxDrawDelay, "m_TextBoxDrawDelay");
            this.m_TextBoxDrawDelay.Name = "m_TextBoxDrawDelay";
            this.m_TextBoxDrawDelay.SymbolInfoToolTip = null;
            this.m_TextBoxDrawDelay.SymbolPath = "DrawDelay";
            // 
            // m_LabelSampleHeight
            // 
            resources.ApplyResources(this.m_LabelSampleHeight, "m_LabelSampleHeight");
            this.m_LabelSampleHeight.Name = "m_LabelSampleHeight";
            // 
            // m_LabelDispenseToWasteSpeed
            // 
            resources.ApplyResources(this.m_LabelDispenseToWasteSpeed, "m_LabelDispenseToWasteSpeed");
            this.m_LabelDispenseToWasteSpeed.Name = "m_LabelDispenseToWasteSpeed";
            // 
            // m_LabelDispenseDelay
            // 
            resources.ApplyResources(this.m_LabelDispenseDelay, "m_LabelDispenseDelay");
            this.m_LabelDispenseDelay.Name = "m_LabelDispenseDelay";
            // 
            // m_LabelDispenseSpeed
            // 
            resources.ApplyResources(this.m_LabelDispenseSpeed, "m_LabelDispenseSpeed");
            this.m_LabelDispenseSpeed.Name = "m_LabelDispenseSpeed";
            // 
            // m_LabelDrawDelay
            // 
            resources.ApplyResources(this.m_LabelDrawDelay, "m_LabelDrawDelay");
            this.m_LabelDrawDelay.Name = "m_LabelDrawDelay";
            // 
            // m_LabelDrawSpeed
            // 
            resources.ApplyResources(this.m_LabelDrawSpeed, "m_LabelDrawSpeed");
            this.m_LabelDrawSpeed.Name = "m_LabelDrawSpeed";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_TextBoxWashVolume
            // 
            this.m_TextBoxWashVolume.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxWashVolume, "m_TextBoxWashVolume");
            this.m_TextBoxWashVolume.Name = "m_TextBoxWashVolume";
            this.m_TextBoxWashVolume.SymbolInfoToolTip = null;
            this.m_TextBoxWashVolume.SymbolPath = "WashVolume";
            // 
            // m_TextBoxWashSpeed
            // 
            this.m_TextBoxWashSpeed.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxWashSpeed, "m_TextBoxWashSpeed");
            this.m_TextBoxWashSpeed.Name = "m_TextBoxWashSpeed";
            this.m_TextBoxWashSpeed.SymbolInfoToolTip = null;
            this.m_TextBoxWashSpeed.SymbolPath = "WashSpeed";
            // 
            // m_RangeLabelWashVolume
            // 
            resources.ApplyResources(this.m_RangeLabelWashVolume, "m_RangeLabelWashVolume");
            this.m_RangeLabelWashVolume.Name = "m_RangeLabelWashVolume";
            this.m_RangeLabelWashVolume.SymbolPath = "WashVolume";
            // 
            // m_RangeLabelWashSpeed
            // 
            resources.ApplyResources(this.m_RangeLabelWashSpeed, "m_RangeLabelWashSpeed");
            this.m_RangeLabelWashSpeed.Name = "m_RangeLabelWashSpeed";
            this.m_RangeLabelWashSpeed.SymbolPath = "WashSpeed";
            // 
            // SamplerGeneralPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_RangeLabelWashSpeed);
            this.Controls.Add(this.m_RangeLabelWashVolume);
            this.Controls.Add(this.m_TextBoxWashSpeed);
            this.Controls.Add(this.m_TextBoxWashVolume);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_RangeLabelDrawSpeed);
            this.Controls.Add(this.m_RangeLabelSampleHeight);
            this.Controls.Add(this.m_RangeLabelWasteSpeed);
            this.Controls.Add(this.m_RangeLabelDispenseDelay);
            this.Controls.Add(this.m_RangeLabelDispenseSpeed);
            this.Controls.Add(this.m_RangeLabelDrawDelay);
            this.Controls.Add(this.m_TextBoxSampleHeight);
            this.Controls.Add(this.m_TextBoxDispenseToWasteDelay);
            this.Controls.Add(this.m_TextBoxDispenseDelay);
            this.Controls.Add(this.m_TextBoxDispenseSpeed);
            this.Controls.Add(this.m_TextBoxDrawSpeed);
            this.Controls.Add(this.m_TextBoxDrawDelay);
            this.Controls.Add(this.m_LabelSampleHeight);
            this.Controls.Add(this.m_LabelDispenseToWasteSpeed);
            this.Controls.Add(this.m_LabelDispenseDelay);
            this.Controls.Add(this.m_LabelDispenseSpeed);
            this.Controls.Add(this.m_LabelDrawDelay);
            this.Controls.Add(this.m_LabelDrawSpeed);
            this.Name = "SamplerGeneralPage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
