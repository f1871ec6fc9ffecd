namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    partial class DetectorPage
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectorPage));
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_sepLineSettings = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_UpperFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_LowerPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.m_TableLayoutPanel.SuspendLayout();
            this.m_UpperFlowPanel.SuspendLayout();
            this.m_LowerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_sepLineSettings
            // 
            this.m_sepLineSettings.BackColor = System.Drawing.Color.Transparent;
            this.m_sepLineSettings.ForeColor = System.Drawing.SystemColors.Desktop;
            this.m_sepLineSettings.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_sepLineSettings, "m_sepLineSettings");
            this.m_sepLineSettings.Name = "m_sepLineSettings";
            this.m_sepLineSettings.TabStop = false;
            // 
            // m_TableLayoutPanel
            // 
            resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
            this.m_TableLayoutPanel.Controls.Add(this.m_UpperFlowPanel, 0, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_LowerPanel, 0, 1);
            this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            // 
            // m_UpperFlowPanel
            // 
            resources.ApplyResources(this.m_UpperFlowPanel, "m_UpperFlowPanel");
            this.m_UpperFlowPanel.Controls.Add(this.m_sepLineSettings);
            this.m_UpperFlowPanel.Name = "m_UpperFlowPanel";
            // 
            // m_LowerPanel
            // 
            resources.ApplyResources(this.m_LowerPanel, "m_LowerPanel");
            this.m_LowerPanel.Controls.Add(this.separatorLine1);
            this.m_LowerPanel.Name = "m_LowerPanel";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // DetectorPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_TableLayoutPanel);
            this.Name = "DetectorPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.m_TableLayoutPanel.ResumeLayout(false);
            this.m_TableLayoutPanel.PerformLayout();
            this.m_UpperFlowPanel.ResumeLayout(false);
            this.m_LowerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_sepLineSettings;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel m_UpperFlowPanel;
        private System.Windows.Forms.FlowLayoutPanel m_LowerPanel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;
    }
}
