/*
 * A Windows Forms page for an instrument method editor. It lays out property text boxes, range
 * labels and a check box, each tied to a method symbol through its SymbolPath. Initialize stores
 * the host page, sets its help topic and subscribes to the page-enter event. On each page enter
 * and each check box change, UpdateEnableLowDispersionFields enables or disables the two
 * low-dispersion fields from the check box state. Initialize must run before the page is first
 * entered, because the page-enter handler reads the stored page.
 */
namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.PulledLoop
{
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class GeneralPage : UserControl, IInitPage
    {
        /// <summary>
        /// Host page set by Initialize and null until then. The page-enter handler reads it to
        /// reach the edit method's mode.
        /// </summary>
        private IPage m_Page;

        /// <summary>
        /// Only builds the designer controls. The host still has to call Initialize to wire the
        /// page-enter handling.
        /// </summary>
        public GeneralPage()
        {
            this.InitializeComponent();
        }

        private void m_PropertyStepCheckBoxLowDispersionMode_CheckedChanged(object sender, EventArgs e)
        {
            // Passes true, so the controllers' editor components follow the check box too,
            // whatever the current edit mode.
            this.UpdateEnableLowDispersionFields(true);
        }

        /// <summary>
        /// Always sets the visible Enabled flag of both low-dispersion text boxes. When removeSteps
        /// is true, it also sets Enabled on each box's Controller.EditorComponent.
        /// </summary>
        private void UpdateEnableLowDispersionFields(bool removeSteps)
        {
            // Enable the 2 text box conditioned by the low dispersion mode check box.
            bool enable = this.m_PropertyStepCheckBoxLowDispersionMode.CheckState != CheckState.Unchecked;
            // The boxes are enabled for both Checked and Indeterminate, because only Unchecked
            // disables them. For example, an Indeterminate check box leaves LdFactor and LdFlow
            // editable.
            this.m_PropertyStepTextBoxLdFactor.Enabled = enable;
            this.m_PropertyStepTextBoxLdFlow.Enabled = enable;

            // The elements that will update subsequent properties have to be removed from the chain of controllers,
            // to avoid changing the colors of the text boxes. 
            if (removeSteps)
            {
                this.m_PropertyStepTextBoxLdFactor.Controller.EditorComponent.Enabled = enable;
                this.m_PropertyStepTextBoxLdFlow.Controller.EditorComponent.Enabled = enable;
            }
        }

        /// <summary>
        /// Called by the editor host with the page that contains this control. It must run before
        /// PageEnterEvent can fire.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            this.m_Page = page;

            // The help topic goes through the page's IPageHelpSupport interface, found by casting
            // the page.
            IPageHelpSupport pageHelpSupport = page as IPageHelpSupport;
            pageHelpSupport.TopicId = (Mivotor.Torrerix.Help.HelpTopicId)13200100;      
            
            // The handler runs on every entry to the page. This refreshes the low-dispersion
            // fields from the check box loaded for the current method.
            page.Component.PageEnterEvent += Component_PageEnterEvent;
        }

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // Editor components are changed only when editing in Method mode. In any other mode,
            // only the text boxes' own Enabled flag follows the check box.
            UpdateEnableLowDispersionFields(this.m_Page.Component.EditMethod.Mode == EditMode.Method);
        }


        #region Windows Form Designer generated code

        private System.Windows.Forms.Panel panel1;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelWashSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelWashVolume;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxWashSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxWashVolume;
        private System.Windows.Forms.Label m_LabelWashSpeed;
        private System.Windows.Forms.Label m_LabelWashVolume;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDrawSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelSampleHeight;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelWasteSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDispenseDelay;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDispenseSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelDrawDelay;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxSampleHeight;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDispenseToWasteDelay;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDispenseDelay;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDispenseSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDrawSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDrawDelay;
        private System.Windows.Forms.Label m_LabelSampleHeight;
        private System.Windows.Forms.Label m_LabelDispenseToWasteSpeed;
        private System.Windows.Forms.Label m_LabelDispenseDelay;
        private System.Windows.Forms.Label m_LabelDispenseSpeed;
        private System.Windows.Forms.Label m_LabelDrawDelay;
        private System.Windows.Forms.Label m_LabelDrawSpeed;
        private System.Windows.Forms.Label m_LabelPunctureDepth;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_PropertyStepTextBoxPunctureDepth;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelPunctureDepth;
        /// <summary>
        /// Bound to the LowDispersionMode symbol. Its state drives whether the LdFactor and LdFlow
        /// text boxes accept input.
        /// </summary>
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_PropertyStepCheckBoxLowDispersionMode;
        /// <summary>
        /// Bound to LowDispersionFlow. It is editable only while the low dispersion check box is
        /// not Unchecked.
        /// </summary>
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_PropertyStepTextBoxLdFlow;
        /// <summary>
        /// Bound to LowDispersionFactor, with the same enabling rule as LdFlow.
        /// </summary>
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_PropertyStepTextBoxLdFactor;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelLdFactor;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelLdFlow;
        private Label m_LabelLdFlow;
        private Label m_LabelLdFactor;


        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed children in the components container are released only on an explicit
            // Dispose, not during finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base UserControl disposal runs in both cases, which also disposes the controls
            // added to Controls.
            base.Dispose(disposing);
        }


        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(GeneralPage));
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_LabelWashSpeed = new System.Windows.Forms.Label();
            this.m_LabelWashVolume = new System.Windows.Forms.Label();
            this.m_LabelSampleHeight = new System.Windows.Forms.Label();
            this.m_LabelDispenseToWasteSpeed = new System.Windows.Forms.Label();
            this.m_LabelDispenseDelay = new System.Windows.Forms.Label();
            this.m_LabelDispenseSpeed = new System.Windows.Forms.Label();
            this.m_LabelDrawDelay = new System.Windows.Forms.Label();
            this.m_LabelDrawSpeed = new System.Windows.Forms.Label();
            this.m_LabelPunctureDepth = new System.Windows.Forms.Label();
            this.m_LabelLdFlow = new System.Windows.Forms.Label();
            this.m_LabelLdFactor = new System.Windows.Forms.Label();
            this.m_PropertyStepCheckBoxLowDispersionMode = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.m_PropertyStepTextBoxLdFlow = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyStepTextBoxLdFactor = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelLdFlow = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyRangeLabelLdFactor = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_TextBoxWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_RangeLabelDrawSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyRangeLabelPunctureDepth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelWasteSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDispenseDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDispenseSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDrawDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyStepTextBoxPunctureDepth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDispenseToWasteDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDispenseDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDispenseSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDrawSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxDrawDelay = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Name = "panel1";
            // 
            // m_LabelWashSpeed
            //             
            resources.ApplyResources(this.m_LabelWashSpeed, "m_LabelWashSpeed");
            this.m_LabelWashSpeed.Name = "m_LabelWashSpeed";
            // 
            // m_LabelWashVolume
            //             
            resources.ApplyResources(this.m_LabelWashVolume, "m_LabelWashVolume");
            this.m_LabelWashVolume.Name = "m_LabelWashVolume";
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
            // m_LabelPunctureDepth
            //             
            resources.ApplyResources(this.m_LabelPunctureDepth, "m_LabelPunctureDepth");
            this.m_LabelPunctureDepth.Name = "m_LabelPunctureDepth";
            // 
            // m_LabelLdFlow
            // 
            resources.ApplyResources(this.m_LabelLdFlow, "m_LabelLdFlow");
            this.m_LabelLdFlow.Name = "m_LabelLdFlow";
            // 
            // m_LabelLdFactor
            // 
            resources.ApplyResources(this.m_LabelLdFactor, "m_LabelLdFactor");
            this.m_LabelLdFactor.Name = "m_LabelLdFactor";
            // 
            // m_PropertyStepCheckBoxLowDispersionMode
            // 
            resources.ApplyResources(this.m_PropertyStepCheckBoxLowDispersionMode, "m_PropertyStepCheckBoxLowDispersionMode");
            this.m_PropertyStepCheckBoxLowDispersionMode.Name = "m_PropertyStepCheckBoxLowDispersionMode";
            this.m_PropertyStepCheckBoxLowDispersionMode.SymbolPath = "LowDispersionMode";
            this.m_PropertyStepCheckBoxLowDispersionMode.UseVisualStyleBackColor = true;
            this.m_PropertyStepCheckBoxLowDispersionMode.CheckedChanged += new System.EventHandler(this.m_PropertyStepCheckBoxLowDispersionMode_CheckedChanged);
            // 
            // m_PropertyStepTextBoxLdFlow
            // 
            this.m_PropertyStepTextBoxLdFlow.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxLdFlow, "m_PropertyStepTextBoxLdFlow");
            this.m_PropertyStepTextBoxLdFlow.Name = "m_PropertyStepTextBoxLdFlow";
            this.m_PropertyStepTextBoxLdFlow.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxLdFlow.SymbolPath = "LowDispersionFlow";
            // 
            // m_PropertyStepTextBoxLdFactor
            // 
            this.m_PropertyStepTextBoxLdFactor.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxLdFactor, "m_PropertyStepTextBoxLdFactor");
            this.m_PropertyStepTextBoxLdFactor.Name = "m_PropertyStepTextBoxLdFactor";
            this.m_PropertyStepTextBoxLdFactor.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxLdFactor.SymbolPath = "LowDispersionFactor";
            // 
            // m_PropertyRangeLabelLdFlow
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelLdFlow, "m_PropertyRangeLabelLdFlow");
            this.m_PropertyRangeLabelLdFlow.Name = "m_PropertyRangeLabelLdFlow";
            this.m_PropertyRangeLabelLdFlow.SymbolPath = "LowDispersionFlow";
            // 
            // m_PropertyRangeLabelLdFactor
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelLdFactor, "m_PropertyRangeLabelLdFactor");
            this.m_PropertyRangeLabelLdFactor.Name = "m_PropertyRangeLabelLdFactor";
            this.m_PropertyRangeLabelLdFactor.SymbolPath = "LowDispersionFactor";
            // 
            // m_RangeLabelWashSpeed
            // 
            resources.ApplyResources(this.m_RangeLabelWashSpeed, "m_RangeLabelWashSpeed");
            this.m_RangeLabelWashSpeed.Name = "m_RangeLabelWashSpeed";
            this.m_RangeLabelWashSpeed.SymbolPath = "WashSpeed";
            // 
            // m_RangeLabelWashVolume
            // 
            resources.ApplyResources(this.m_RangeLabelWashVolume, "m_RangeLabelWashVolume");
            this.m_RangeLabelWashVolume.Name = "m_RangeLabelWashVolume";
            this.m_RangeLabelWashVolume.SymbolPath = "WashVolume";
            // 
            // m_TextBoxWashSpeed
            // 
            this.m_TextBoxWashSpeed.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxWashSpeed, "m_TextBoxWashSpeed");
            this.m_TextBoxWashSpeed.Name = "m_TextBoxWashSpeed";
            this.m_TextBoxWashSpeed.SymbolInfoToolTip = null;
            this.m_TextBoxWashSpeed.SymbolPath = "WashSpeed";
            // 
            // m_TextBoxWashVolume
            // 
            this.m_TextBoxWashVolume.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxWashVolume, "m_TextBoxWashVolume");
            this.m_TextBoxWashVolume.Name = "m_TextBoxWashVolume";
            this.m_TextBoxWashVolume.SymbolInfoToolTip = null;
            this.m_TextBoxWashVolume.SymbolPath = "WashVolume";
            // 
            // m_RangeLabelDrawSpeed
            // 
            resources.ApplyResources(this.m_RangeLabelDrawSpeed, "m_RangeLabelDrawSpeed");
            this.m_RangeLabelDrawSpeed.Name = "m_RangeLabelDrawSpeed";
            this.m_RangeLabelDrawSpeed.SymbolPath = "DrawSpeed";
            // 
            // m_PropertyRangeLabelPunctureDepth
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelPunctureDepth, "m_PropertyRangeLabelPunctureDepth");
            this.m_PropertyRangeLabelPunctureDepth.Name = "m_PropertyRangeLabelPunctureDepth";
            this.m_PropertyRangeLabelPunctureDepth.SymbolPath = "PunctureDepth";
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
            // m_PropertyStepTextBoxPunctureDepth
            // 
            this.m_PropertyStepTextBoxPunctureDepth.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxPunctureDepth, "m_PropertyStepTextBoxPunctureDepth");
            this.m_PropertyStepTextBoxPunctureDepth.Name = "m_PropertyStepTextBoxPunctureDepth";
            this.m_PropertyStepTextBoxPunctureDepth.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxPunctureDepth.SymbolPath = "PunctureDepth";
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
            // GeneralPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_PropertyStepCheckBoxLowDispersionMode);
            this.Controls.Add(this.m_PropertyStepTextBoxLdFlow);
            this.Controls.Add(this.m_PropertyStepTextBoxLdFactor);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_PropertyRangeLabelLdFlow);
            this.Controls.Add(this.m_PropertyRangeLabelLdFactor);
            this.Controls.Add(this.m_RangeLabelWashSpeed);
            this.Controls.Add(this.m_RangeLabelWashVolume);
            this.Controls.Add(this.m_TextBoxWashSpeed);
            this.Controls.Add(this.m_TextBoxWashVolume);
            this.Controls.Add(this.m_LabelLdFactor);
            this.Controls.Add(this.m_LabelLdFlow);
            this.Controls.Add(this.m_LabelWashSpeed);
            this.Controls.Add(this.m_LabelWashVolume);
            this.Controls.Add(this.m_RangeLabelDrawSpeed);
            this.Controls.Add(this.m_PropertyRangeLabelPunctureDepth);
            this.Controls.Add(this.m_RangeLabelSampleHeight);
            this.Controls.Add(this.m_RangeLabelWasteSpeed);
            this.Controls.Add(this.m_RangeLabelDispenseDelay);
            this.Controls.Add(this.m_RangeLabelDispenseSpeed);
            this.Controls.Add(this.m_RangeLabelDrawDelay);
            this.Controls.Add(this.m_PropertyStepTextBoxPunctureDepth);
            this.Controls.Add(this.m_TextBoxSampleHeight);
            this.Controls.Add(this.m_TextBoxDispenseToWasteDelay);
            this.Controls.Add(this.m_TextBoxDispenseDelay);
            this.Controls.Add(this.m_TextBoxDispenseSpeed);
            this.Controls.Add(this.m_TextBoxDrawSpeed);
            this.Controls.Add(this.m_LabelPunctureDepth);
            this.Controls.Add(this.m_TextBoxDrawDelay);
            this.Controls.Add(this.m_LabelSampleHeight);
            this.Controls.Add(this.m_LabelDispenseToWasteSpeed);
            this.Controls.Add(this.m_LabelDispenseDelay);
            this.Controls.Add(this.m_LabelDispenseSpeed);
            this.Controls.Add(this.m_LabelDrawDelay);
            this.Controls.Add(this.m_LabelDrawSpeed);
            this.Name = "GeneralPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
