namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    partial class ColumnOvenPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnOvenPage));
            this.m_CheckBoxTempCtrl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.m_TextBoxTempNominal = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxTempUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_RangeTempUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeTempNominal = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelTempUpperLimit = new System.Windows.Forms.Label();
            this.m_LabelTempNominal = new System.Windows.Forms.Label();
            this.m_SeparatorLineTemperatureControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.SuspendLayout();
            // 
            // m_CheckBoxTempCtrl
            // 
            resources.ApplyResources(this.m_CheckBoxTempCtrl, "m_CheckBoxTempCtrl");
            this.m_CheckBoxTempCtrl.Name = "m_CheckBoxTempCtrl";
            this.m_CheckBoxTempCtrl.SymbolPath = "TempCtrl";
            this.m_CheckBoxTempCtrl.ThreeState = true;
            this.m_CheckBoxTempCtrl.UseVisualStyleBackColor = true;
            // 
            // m_TextBoxTempNominal
            // 
            resources.ApplyResources(this.m_TextBoxTempNominal, "m_TextBoxTempNominal");
            this.m_TextBoxTempNominal.Name = "m_TextBoxTempNominal";
            this.m_TextBoxTempNominal.SymbolPath = "Temperature.Nominal";
            // 
            // m_TextBoxTempUpperLimit
            // 
            resources.ApplyResources(this.m_TextBoxTempUpperLimit, "m_TextBoxTempUpperLimit");
            this.m_TextBoxTempUpperLimit.Name = "m_TextBoxTempUpperLimit";
            this.m_TextBoxTempUpperLimit.SymbolPath = "Temperature.UpperLimit";
            // 
            // m_RangeTempUpperLimit
            // 
            resources.ApplyResources(this.m_RangeTempUpperLimit, "m_RangeTempUpperLimit");
            this.m_RangeTempUpperLimit.Name = "m_RangeTempUpperLimit";
            this.m_RangeTempUpperLimit.SymbolPath = "Temperature.UpperLimit";
            // 
            // m_RangeTempNominal
            // 
            resources.ApplyResources(this.m_RangeTempNominal, "m_RangeTempNominal");
            this.m_RangeTempNominal.Name = "m_RangeTempNominal";
            this.m_RangeTempNominal.SymbolPath = "Temperature.Nominal";
            // 
            // m_LabelTempUpperLimit
            // 
            resources.ApplyResources(this.m_LabelTempUpperLimit, "m_LabelTempUpperLimit");
            this.m_LabelTempUpperLimit.Name = "m_LabelTempUpperLimit";
            // 
            // m_LabelTempNominal
            // 
            resources.ApplyResources(this.m_LabelTempNominal, "m_LabelTempNominal");
            this.m_LabelTempNominal.Name = "m_LabelTempNominal";
            // 
            // m_SeparatorLineTemperatureControl
            // 
            this.m_SeparatorLineTemperatureControl.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineTemperatureControl.ForeColor = System.Drawing.Color.DarkBlue;
            this.m_SeparatorLineTemperatureControl.LineColor = System.Drawing.Color.Silver;
            resources.ApplyResources(this.m_SeparatorLineTemperatureControl, "m_SeparatorLineTemperatureControl");
            this.m_SeparatorLineTemperatureControl.Name = "m_SeparatorLineTemperatureControl";
            this.m_SeparatorLineTemperatureControl.TabStop = false;
            // 
            // ColumnOvenPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_SeparatorLineTemperatureControl);
            this.Controls.Add(this.m_CheckBoxTempCtrl);
            this.Controls.Add(this.m_TextBoxTempNominal);
            this.Controls.Add(this.m_TextBoxTempUpperLimit);
            this.Controls.Add(this.m_RangeTempUpperLimit);
            this.Controls.Add(this.m_RangeTempNominal);
            this.Controls.Add(this.m_LabelTempUpperLimit);
            this.Controls.Add(this.m_LabelTempNominal);
            this.Name = "ColumnOvenPage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_CheckBoxTempCtrl;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxTempNominal;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxTempUpperLimit;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeTempUpperLimit;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeTempNominal;
        private System.Windows.Forms.Label m_LabelTempUpperLimit;
        private System.Windows.Forms.Label m_LabelTempNominal;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineTemperatureControl;
    }
}
