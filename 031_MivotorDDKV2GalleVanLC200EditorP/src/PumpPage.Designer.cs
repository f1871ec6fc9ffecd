namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn
{
    partial class PumpPage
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

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.PumpPage));
            this.m_PumpGradientComponent = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PumpGradientComponent();
            this.m_SepLinePressureLimits = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.laUpperLimit = new System.Windows.Forms.Label();
            this.laLowerLimit = new System.Windows.Forms.Label();
            this.teboUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.teboLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.laRangeUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.laRangeLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_SepLineGradientSettings = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_IsoFlowPanel = new System.Windows.Forms.Panel();
            this.teboFlow = new System.Windows.Forms.TextBox();
            this.laRangeFlow = new System.Windows.Forms.Label();
            this.laFlow = new System.Windows.Forms.Label();
            this.m_IsoFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PumpGradientComponent
            // 
            resources.ApplyResources(this.m_PumpGradientComponent, "m_PumpGradientComponent");
            this.m_PumpGradientComponent.Name = "m_PumpGradientComponent";
            // 
            // m_SepLinePressureLimits
            // 
            resources.ApplyResources(this.m_SepLinePressureLimits, "m_SepLinePressureLimits");
            this.m_SepLinePressureLimits.BackColor = System.Drawing.Color.Transparent;
            this.m_SepLinePressureLimits.LineColor = System.Drawing.Color.LightGray;
            this.m_SepLinePressureLimits.Name = "m_SepLinePressureLimits";
            this.m_SepLinePressureLimits.TabStop = false;
            // 
            // laUpperLimit
            // 
            resources.ApplyResources(this.laUpperLimit, "laUpperLimit");
            this.laUpperLimit.Name = "laUpperLimit";
            // 
            // laLowerLimit
            // 
            resources.ApplyResources(this.laLowerLimit, "laLowerLimit");
            this.laLowerLimit.Name = "laLowerLimit";
            // 
            // teboUpperLimit
            // 
            resources.ApplyResources(this.teboUpperLimit, "teboUpperLimit");
            this.teboUpperLimit.Name = "teboUpperLimit";
            this.teboUpperLimit.SymbolPath = "Pressure.UpperLimit";
            // 
            // teboLowerLimit
            // 
            resources.ApplyResources(this.teboLowerLimit, "teboLowerLimit");
            this.teboLowerLimit.Name = "teboLowerLimit";
            this.teboLowerLimit.SymbolPath = "Pressure.LowerLimit";
            // 
            // laRangeUpperLimit
            // 
            resources.ApplyResources(this.laRangeUpperLimit, "laRangeUpperLimit");
            this.laRangeUpperLimit.Name = "laRangeUpperLimit";
            this.laRangeUpperLimit.SymbolPath = "Pressure.UpperLimit";
            // 
            // laRangeLowerLimit
            // 
            resources.ApplyResources(this.laRangeLowerLimit, "laRangeLowerLimit");
            this.laRangeLowerLimit.Name = "laRangeLowerLimit";
            this.laRangeLowerLimit.SymbolPath = "Pressure.LowerLimit";
            // 
            // m_SepLineGradientSettings
            // 
            resources.ApplyResources(this.m_SepLineGradientSettings, "m_SepLineGradientSettings");
            this.m_SepLineGradientSettings.BackColor = System.Drawing.Color.Transparent;
            this.m_SepLineGradientSettings.LineColor = System.Drawing.Color.LightGray;
            this.m_SepLineGradientSettings.Name = "m_SepLineGradientSettings";
            this.m_SepLineGradientSettings.TabStop = false;
            // 
            // m_IsoFlowPanel
            // 
            this.m_IsoFlowPanel.Controls.Add(this.teboFlow);
            this.m_IsoFlowPanel.Controls.Add(this.laRangeFlow);
            this.m_IsoFlowPanel.Controls.Add(this.laFlow);
            resources.ApplyResources(this.m_IsoFlowPanel, "m_IsoFlowPanel");
            this.m_IsoFlowPanel.Name = "m_IsoFlowPanel";
            // 
            // teboFlow
            // 
            resources.ApplyResources(this.teboFlow, "teboFlow");
            this.teboFlow.Name = "teboFlow";
            // 
            // laRangeFlow
            // 
            resources.ApplyResources(this.laRangeFlow, "laRangeFlow");
            this.laRangeFlow.Name = "laRangeFlow";
            // 
            // laFlow
            // 
            resources.ApplyResources(this.laFlow, "laFlow");
            this.laFlow.Name = "laFlow";
            // 
            // PumpPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_IsoFlowPanel);
            this.Controls.Add(this.m_SepLineGradientSettings);
            this.Controls.Add(this.m_SepLinePressureLimits);
            this.Controls.Add(this.laUpperLimit);
            this.Controls.Add(this.laLowerLimit);
            this.Controls.Add(this.teboUpperLimit);
            this.Controls.Add(this.teboLowerLimit);
            this.Controls.Add(this.laRangeUpperLimit);
            this.Controls.Add(this.laRangeLowerLimit);
            this.Controls.Add(this.m_PumpGradientComponent);
            this.Name = "PumpPage";
            this.m_IsoFlowPanel.ResumeLayout(false);
            this.m_IsoFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PumpGradientComponent m_PumpGradientComponent;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SepLinePressureLimits;
        private System.Windows.Forms.Label laUpperLimit;
        private System.Windows.Forms.Label laLowerLimit;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboUpperLimit;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboLowerLimit;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel laRangeUpperLimit;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel laRangeLowerLimit;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SepLineGradientSettings;
        private System.Windows.Forms.Panel m_IsoFlowPanel;
        private System.Windows.Forms.TextBox teboFlow;
        private System.Windows.Forms.Label laRangeFlow;
        private System.Windows.Forms.Label laFlow;
    }
}
