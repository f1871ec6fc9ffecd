using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.ACC3000.EditorPlugIn
{
    partial class InjectPage
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectPage));
            this.m_PropertyStepTextBoxLoopOverfill = new PropertyStepTextBox();
            this.m_PropertyStepTextBoxFlushVolume = new PropertyStepTextBox();
            this.m_PropertyStepComboBoxInjectMode = new PropertyStepComboBox();
            this.m_LabelInjectMode = new Label();
            this.m_LabelFlushVolume = new Label();
            this.m_LabelLoopOverfill = new Label();
            this.m_CheckBoxSyncWithPump = new CheckBox();
            this.m_ComboBoxPumpDevice = new ComboBox();
            Label m_LabelPumpDevice = new Label();
            SeparatorLine m_SeparatorLine1 = new SeparatorLine();
            m_RangeLabelFlushVolume = new PropertyRangeLabel();
            m_RangeLabelLoopOverfill = new PropertyRangeLabel();
            this.SuspendLayout();
            // 
            // m_LabelPumpDevice
            // 
            resources.ApplyResources(m_LabelPumpDevice, "m_LabelPumpDevice");
            m_LabelPumpDevice.Name = "m_LabelPumpDevice";
            // 
            // m_SeparatorLine1
            // 
            m_SeparatorLine1.BackColor = System.Drawing.Color.Transparent;
            m_SeparatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(m_SeparatorLine1, "m_SeparatorLine1");
            m_SeparatorLine1.Name = "m_SeparatorLine1";
            m_SeparatorLine1.TabStop = false;
            // 
            // m_PropertyStepTextBoxLoopOverfill
            // 
            this.m_PropertyStepTextBoxLoopOverfill.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxLoopOverfill, "m_PropertyStepTextBoxLoopOverfill");
            this.m_PropertyStepTextBoxLoopOverfill.Name = "m_PropertyStepTextBoxLoopOverfill";
            this.m_PropertyStepTextBoxLoopOverfill.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxLoopOverfill.SymbolPath = "LoopOverfill";
            // 
            // m_PropertyStepTextBoxFlushVolume
            // 
            this.m_PropertyStepTextBoxFlushVolume.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxFlushVolume, "m_PropertyStepTextBoxFlushVolume");
            this.m_PropertyStepTextBoxFlushVolume.Name = "m_PropertyStepTextBoxFlushVolume";
            this.m_PropertyStepTextBoxFlushVolume.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxFlushVolume.SymbolPath = "FlushVolume";
            // 
            // m_PropertyStepComboBoxInjectMode
            // 
            this.m_PropertyStepComboBoxInjectMode.FormattingEnabled = true;
            resources.ApplyResources(this.m_PropertyStepComboBoxInjectMode, "m_PropertyStepComboBoxInjectMode");
            this.m_PropertyStepComboBoxInjectMode.Name = "m_PropertyStepComboBoxInjectMode";
            this.m_PropertyStepComboBoxInjectMode.SymbolPath = "InjectMode";
            // 
            // m_LabelInjectMode
            // 
            resources.ApplyResources(this.m_LabelInjectMode, "m_LabelInjectMode");
            this.m_LabelInjectMode.Name = "m_LabelInjectMode";
            // 
            // m_LabelFlushVolume
            // 
            resources.ApplyResources(this.m_LabelFlushVolume, "m_LabelFlushVolume");
            this.m_LabelFlushVolume.Name = "m_LabelFlushVolume";
            // 
            // m_LabelLoopOverfill
            // 
            resources.ApplyResources(this.m_LabelLoopOverfill, "m_LabelLoopOverfill");
            this.m_LabelLoopOverfill.Name = "m_LabelLoopOverfill";
            // 
            // m_CheckBoxSyncWithPump
            // 
            resources.ApplyResources(this.m_CheckBoxSyncWithPump, "m_CheckBoxSyncWithPump");
            this.m_CheckBoxSyncWithPump.Name = "m_CheckBoxSyncWithPump";
            this.m_CheckBoxSyncWithPump.UseVisualStyleBackColor = true;
            // 
            // m_ComboBoxPumpDevice
            // 
            this.m_ComboBoxPumpDevice.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxPumpDevice, "m_ComboBoxPumpDevice");
            this.m_ComboBoxPumpDevice.Name = "m_ComboBoxPumpDevice";
            // 
            // m_RangeLabelFlushVolume
            // 
            resources.ApplyResources(this.m_RangeLabelFlushVolume, "m_RangeLabelFlushVolume");
            this.m_RangeLabelFlushVolume.Name = "m_RangeLabelFlushVolume";
            this.m_RangeLabelFlushVolume.SymbolPath = "FlushVolume";
            // 
            // m_RangeLabelLoopOverfill
            // 
            resources.ApplyResources(this.m_RangeLabelLoopOverfill, "m_RangeLabelLoopOverfill");
            this.m_RangeLabelLoopOverfill.Name = "m_RangeLabelLoopOverfill";
            this.m_RangeLabelLoopOverfill.SymbolPath = "LoopOverfill";
            // 
            // InjectPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_RangeLabelLoopOverfill);
            this.Controls.Add(this.m_RangeLabelFlushVolume);
            this.Controls.Add(m_SeparatorLine1);
            this.Controls.Add(m_LabelPumpDevice);
            this.Controls.Add(this.m_CheckBoxSyncWithPump);
            this.Controls.Add(this.m_ComboBoxPumpDevice);
            this.Controls.Add(this.m_LabelFlushVolume);
            this.Controls.Add(this.m_LabelLoopOverfill);
            this.Controls.Add(this.m_LabelInjectMode);
            this.Controls.Add(this.m_PropertyStepTextBoxLoopOverfill);
            this.Controls.Add(this.m_PropertyStepTextBoxFlushVolume);
            this.Controls.Add(this.m_PropertyStepComboBoxInjectMode);
            this.Name = "InjectPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion


        private PropertyStepTextBox m_PropertyStepTextBoxLoopOverfill;
        private PropertyStepTextBox m_PropertyStepTextBoxFlushVolume;
        private PropertyStepComboBox m_PropertyStepComboBoxInjectMode;
        private Label m_LabelInjectMode;
        private Label m_LabelFlushVolume;
        private Label m_LabelLoopOverfill;
        private CheckBox m_CheckBoxSyncWithPump;
        private ComboBox m_ComboBoxPumpDevice;
        private PropertyRangeLabel m_RangeLabelFlushVolume;
        private PropertyRangeLabel m_RangeLabelLoopOverfill;
    }
}
