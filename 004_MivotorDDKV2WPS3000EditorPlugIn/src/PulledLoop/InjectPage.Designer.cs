namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.PulledLoop
{
    using System.Windows.Forms;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

    partial class InjectPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectPage));
            this.m_CheckBoxSyncWithPump = new System.Windows.Forms.CheckBox();
            this.m_ComboBoxPumpDevice = new System.Windows.Forms.ComboBox();
            this.separatorLineBypass = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_LabelTransportVialsFrom = new System.Windows.Forms.Label();
            this.m_LabelTransportVialsTo = new System.Windows.Forms.Label();
            this.m_PropertyStepComboBoxTransportVialFrom = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_PropertyStepComboBoxTransportVialTo = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_LabelVialCapacity = new System.Windows.Forms.Label();
            this.m_PropertyStepTextBoxVialCapacity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_RangeLabelTransportCapacity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_labelLiquidHeight = new System.Windows.Forms.Label();
            this.m_PropertyStepTextBoxLiquidHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelLiquidHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelVialPunctureDepth = new System.Windows.Forms.Label();
            this.m_PropertyStepTextBoxVialPunctureDepth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelVialPunctureDepth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelFlushVolume = new System.Windows.Forms.Label();
            this.m_PropertyStepTextBoxFlushVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelFlushVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelFlushVolume2 = new System.Windows.Forms.Label();
            this.m_PropertyStepTextBoxFlushVolume2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelFlushVolume2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelLoopOverfill = new System.Windows.Forms.Label();
            this.m_PropertyStepTextBoxLoopOverfill = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyRangeLabelLoopOverfill = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_CheckBoxUseTemperatureControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            var m_LabelPumpDevice = new Label();
            var separatorPumpConnection = new SeparatorLine();
            this.SuspendLayout();
            // 
            // m_LabelPumpDevice
            // 
            resources.ApplyResources(m_LabelPumpDevice, "m_LabelPumpDevice");
            m_LabelPumpDevice.Name = "m_LabelPumpDevice";
            // 
            // separatorPumpConnection
            // 
            separatorPumpConnection.BackColor = System.Drawing.Color.Transparent;
            separatorPumpConnection.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(separatorPumpConnection, "separatorPumpConnection");
            separatorPumpConnection.Name = "separatorPumpConnection";
            separatorPumpConnection.TabStop = false;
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
            // separatorLineBypass
            // 
            this.separatorLineBypass.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineBypass.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLineBypass, "separatorLineBypass");
            this.separatorLineBypass.Name = "separatorLineBypass";
            this.separatorLineBypass.TabStop = false;
            // 
            // m_LabelTransportVialsFrom
            // 
            resources.ApplyResources(this.m_LabelTransportVialsFrom, "m_LabelTransportVialsFrom");
            this.m_LabelTransportVialsFrom.Name = "m_LabelTransportVialsFrom";
            // 
            // m_LabelTransportVialsTo
            // 
            resources.ApplyResources(this.m_LabelTransportVialsTo, "m_LabelTransportVialsTo");
            this.m_LabelTransportVialsTo.Name = "m_LabelTransportVialsTo";
            // 
            // m_PropertyStepComboBoxTransportVialFrom
            // 
            this.m_PropertyStepComboBoxTransportVialFrom.FormattingEnabled = true;
            resources.ApplyResources(this.m_PropertyStepComboBoxTransportVialFrom, "m_PropertyStepComboBoxTransportVialFrom");
            this.m_PropertyStepComboBoxTransportVialFrom.Name = "m_PropertyStepComboBoxTransportVialFrom";
            this.m_PropertyStepComboBoxTransportVialFrom.SymbolPath = "FirstTransportVial";
            // 
            // m_PropertyStepComboBoxTransportVialTo
            // 
            this.m_PropertyStepComboBoxTransportVialTo.FormattingEnabled = true;
            resources.ApplyResources(this.m_PropertyStepComboBoxTransportVialTo, "m_PropertyStepComboBoxTransportVialTo");
            this.m_PropertyStepComboBoxTransportVialTo.Name = "m_PropertyStepComboBoxTransportVialTo";
            this.m_PropertyStepComboBoxTransportVialTo.SymbolPath = "LastTransportVial";
            // 
            // m_LabelVialCapacity
            // 
            resources.ApplyResources(this.m_LabelVialCapacity, "m_LabelVialCapacity");
            this.m_LabelVialCapacity.Name = "m_LabelVialCapacity";
            // 
            // m_PropertyStepTextBoxVialCapacity
            // 
            this.m_PropertyStepTextBoxVialCapacity.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxVialCapacity, "m_PropertyStepTextBoxVialCapacity");
            this.m_PropertyStepTextBoxVialCapacity.Name = "m_PropertyStepTextBoxVialCapacity";
            this.m_PropertyStepTextBoxVialCapacity.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxVialCapacity.SymbolPath = "TransportVialCapacity";
            // 
            // m_RangeLabelTransportCapacity
            // 
            resources.ApplyResources(this.m_RangeLabelTransportCapacity, "m_RangeLabelTransportCapacity");
            this.m_RangeLabelTransportCapacity.Name = "m_RangeLabelTransportCapacity";
            this.m_RangeLabelTransportCapacity.SymbolPath = "TransportVialCapacity";
            // 
            // m_labelLiquidHeight
            // 
            resources.ApplyResources(this.m_labelLiquidHeight, "m_labelLiquidHeight");
            this.m_labelLiquidHeight.Name = "m_labelLiquidHeight";
            // 
            // m_PropertyStepTextBoxLiquidHeight
            // 
            this.m_PropertyStepTextBoxLiquidHeight.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxLiquidHeight, "m_PropertyStepTextBoxLiquidHeight");
            this.m_PropertyStepTextBoxLiquidHeight.Name = "m_PropertyStepTextBoxLiquidHeight";
            this.m_PropertyStepTextBoxLiquidHeight.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxLiquidHeight.SymbolPath = "TransLiquidHeight";
            // 
            // m_PropertyRangeLabelLiquidHeight
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelLiquidHeight, "m_PropertyRangeLabelLiquidHeight");
            this.m_PropertyRangeLabelLiquidHeight.Name = "m_PropertyRangeLabelLiquidHeight";
            this.m_PropertyRangeLabelLiquidHeight.SymbolPath = "TransLiquidHeight";
            // 
            // m_LabelVialPunctureDepth
            // 
            resources.ApplyResources(this.m_LabelVialPunctureDepth, "m_LabelVialPunctureDepth");
            this.m_LabelVialPunctureDepth.Name = "m_LabelVialPunctureDepth";
            // 
            // m_PropertyStepTextBoxVialPunctureDepth
            // 
            this.m_PropertyStepTextBoxVialPunctureDepth.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxVialPunctureDepth, "m_PropertyStepTextBoxVialPunctureDepth");
            this.m_PropertyStepTextBoxVialPunctureDepth.Name = "m_PropertyStepTextBoxVialPunctureDepth";
            this.m_PropertyStepTextBoxVialPunctureDepth.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxVialPunctureDepth.SymbolPath = "TransVialPunctureDepth";
            // 
            // m_PropertyRangeLabelVialPunctureDepth
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelVialPunctureDepth, "m_PropertyRangeLabelVialPunctureDepth");
            this.m_PropertyRangeLabelVialPunctureDepth.Name = "m_PropertyRangeLabelVialPunctureDepth";
            this.m_PropertyRangeLabelVialPunctureDepth.SymbolPath = "TransVialPunctureDepth";
            // 
            // m_LabelFlushVolume
            // 
            resources.ApplyResources(this.m_LabelFlushVolume, "m_LabelFlushVolume");
            this.m_LabelFlushVolume.Name = "m_LabelFlushVolume";
            // 
            // m_PropertyStepTextBoxFlushVolume
            // 
            this.m_PropertyStepTextBoxFlushVolume.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxFlushVolume, "m_PropertyStepTextBoxFlushVolume");
            this.m_PropertyStepTextBoxFlushVolume.Name = "m_PropertyStepTextBoxFlushVolume";
            this.m_PropertyStepTextBoxFlushVolume.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxFlushVolume.SymbolPath = "FlushVolume";
            // 
            // m_PropertyRangeLabelFlushVolume
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelFlushVolume, "m_PropertyRangeLabelFlushVolume");
            this.m_PropertyRangeLabelFlushVolume.Name = "m_PropertyRangeLabelFlushVolume";
            this.m_PropertyRangeLabelFlushVolume.SymbolPath = "FlushVolume";
            // 
            // m_LabelFlushVolume2
            // 
            resources.ApplyResources(this.m_LabelFlushVolume2, "m_LabelFlushVolume2");
            this.m_LabelFlushVolume2.Name = "m_LabelFlushVolume2";
            // 
            // m_PropertyStepTextBoxFlushVolume2
            // 
            this.m_PropertyStepTextBoxFlushVolume2.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxFlushVolume2, "m_PropertyStepTextBoxFlushVolume2");
            this.m_PropertyStepTextBoxFlushVolume2.Name = "m_PropertyStepTextBoxFlushVolume2";
            this.m_PropertyStepTextBoxFlushVolume2.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxFlushVolume2.SymbolPath = "FlushVolume2";
            // 
            // m_PropertyRangeLabelFlushVolume2
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelFlushVolume2, "m_PropertyRangeLabelFlushVolume2");
            this.m_PropertyRangeLabelFlushVolume2.Name = "m_PropertyRangeLabelFlushVolume2";
            this.m_PropertyRangeLabelFlushVolume2.SymbolPath = "FlushVolume2";
            // 
            // m_LabelLoopOverfill
            // 
            resources.ApplyResources(this.m_LabelLoopOverfill, "m_LabelLoopOverfill");
            this.m_LabelLoopOverfill.Name = "m_LabelLoopOverfill";
            // 
            // m_PropertyStepTextBoxLoopOverfill
            // 
            this.m_PropertyStepTextBoxLoopOverfill.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxLoopOverfill, "m_PropertyStepTextBoxLoopOverfill");
            this.m_PropertyStepTextBoxLoopOverfill.Name = "m_PropertyStepTextBoxLoopOverfill";
            this.m_PropertyStepTextBoxLoopOverfill.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxLoopOverfill.SymbolPath = "LoopOverfill";
            // 
            // m_PropertyRangeLabelLoopOverfill
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelLoopOverfill, "m_PropertyRangeLabelLoopOverfill");
            this.m_PropertyRangeLabelLoopOverfill.Name = "m_PropertyRangeLabelLoopOverfill";
            this.m_PropertyRangeLabelLoopOverfill.SymbolPath = "LoopOverfill";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_CheckBoxUseTemperatureControl
            // 
            resources.ApplyResources(this.m_CheckBoxUseTemperatureControl, "m_CheckBoxUseTemperatureControl");
            this.m_CheckBoxUseTemperatureControl.Name = "m_CheckBoxUseTemperatureControl";
            this.m_CheckBoxUseTemperatureControl.SymbolPath = "RinseBetweenReinjections";
            this.m_CheckBoxUseTemperatureControl.UseVisualStyleBackColor = true;
            // 
            // InjectPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CheckBoxUseTemperatureControl);
            this.Controls.Add(this.m_PropertyRangeLabelLoopOverfill);
            this.Controls.Add(this.m_PropertyRangeLabelFlushVolume2);
            this.Controls.Add(this.m_PropertyRangeLabelFlushVolume);
            this.Controls.Add(this.m_PropertyRangeLabelVialPunctureDepth);
            this.Controls.Add(this.m_PropertyRangeLabelLiquidHeight);
            this.Controls.Add(this.m_RangeLabelTransportCapacity);
            this.Controls.Add(this.m_PropertyStepTextBoxLoopOverfill);
            this.Controls.Add(this.m_PropertyStepTextBoxFlushVolume2);
            this.Controls.Add(this.m_PropertyStepTextBoxFlushVolume);
            this.Controls.Add(this.m_PropertyStepTextBoxVialPunctureDepth);
            this.Controls.Add(this.m_PropertyStepTextBoxLiquidHeight);
            this.Controls.Add(this.m_PropertyStepTextBoxVialCapacity);
            this.Controls.Add(this.m_PropertyStepComboBoxTransportVialTo);
            this.Controls.Add(this.m_PropertyStepComboBoxTransportVialFrom);
            this.Controls.Add(this.m_LabelTransportVialsTo);
            this.Controls.Add(this.m_LabelLoopOverfill);
            this.Controls.Add(this.m_LabelFlushVolume2);
            this.Controls.Add(this.m_LabelFlushVolume);
            this.Controls.Add(this.m_LabelVialPunctureDepth);
            this.Controls.Add(this.m_labelLiquidHeight);
            this.Controls.Add(this.m_LabelVialCapacity);
            this.Controls.Add(this.m_LabelTransportVialsFrom);
            this.Controls.Add(m_LabelPumpDevice);
            this.Controls.Add(this.m_CheckBoxSyncWithPump);
            this.Controls.Add(this.m_ComboBoxPumpDevice);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.separatorLineBypass);
            this.Controls.Add(separatorPumpConnection);
            this.Name = "InjectPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox m_CheckBoxSyncWithPump;
        private System.Windows.Forms.ComboBox m_ComboBoxPumpDevice;
        private SeparatorLine separatorLineBypass;
        private System.Windows.Forms.Label m_LabelTransportVialsFrom;
        private System.Windows.Forms.Label m_LabelTransportVialsTo;
        private PropertyStepComboBox m_PropertyStepComboBoxTransportVialFrom;
        private PropertyStepComboBox m_PropertyStepComboBoxTransportVialTo;
        private System.Windows.Forms.Label m_LabelVialCapacity;
        private PropertyStepTextBox m_PropertyStepTextBoxVialCapacity;
        private PropertyRangeLabel m_RangeLabelTransportCapacity;
        private System.Windows.Forms.Label m_labelLiquidHeight;
        private PropertyStepTextBox m_PropertyStepTextBoxLiquidHeight;
        private PropertyRangeLabel m_PropertyRangeLabelLiquidHeight;
        private System.Windows.Forms.Label m_LabelVialPunctureDepth;
        private PropertyStepTextBox m_PropertyStepTextBoxVialPunctureDepth;
        private PropertyRangeLabel m_PropertyRangeLabelVialPunctureDepth;
        private System.Windows.Forms.Label m_LabelFlushVolume;
        private PropertyStepTextBox m_PropertyStepTextBoxFlushVolume;
        private PropertyRangeLabel m_PropertyRangeLabelFlushVolume;
        private System.Windows.Forms.Label m_LabelFlushVolume2;
        private PropertyStepTextBox m_PropertyStepTextBoxFlushVolume2;
        private PropertyRangeLabel m_PropertyRangeLabelFlushVolume2;
        private System.Windows.Forms.Label m_LabelLoopOverfill;
        private PropertyStepTextBox m_PropertyStepTextBoxLoopOverfill;
        private PropertyRangeLabel m_PropertyRangeLabelLoopOverfill;
        private SeparatorLine separatorLine1;
        private PropertyStepCheckBox m_CheckBoxUseTemperatureControl;
    }
}
