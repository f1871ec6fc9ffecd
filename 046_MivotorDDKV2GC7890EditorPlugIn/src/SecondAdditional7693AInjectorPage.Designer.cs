using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    partial class SecondAdditional7693AInjectorPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecondAdditional7693AInjectorPage));
            this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_TopFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_SeparatorLineSpeed = new SeparatorLine();
            this.m_BottomFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_SeparatorLineSolventSaver = new SeparatorLine();
            this.m_TableLayoutPanel.SuspendLayout();
            this.m_TopFlowPanel.SuspendLayout();
            this.m_BottomFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TableLayoutPanel
            // 
            resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
            this.m_TableLayoutPanel.Controls.Add(this.m_TopFlowPanel, 0, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_BottomFlowPanel, 0, 1);
            this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            // 
            // m_TopFlowPanel
            // 
            resources.ApplyResources(this.m_TopFlowPanel, "m_TopFlowPanel");
            this.m_TopFlowPanel.Controls.Add(this.m_SeparatorLineSpeed);
            this.m_TopFlowPanel.Name = "m_TopFlowPanel";
            // 
            // m_SeparatorLineSpeed
            // 
            resources.ApplyResources(this.m_SeparatorLineSpeed, "m_SeparatorLineSpeed");
            this.m_SeparatorLineSpeed.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineSpeed.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineSpeed.Name = "m_SeparatorLineSpeed";
            this.m_SeparatorLineSpeed.TabStop = false;
            // 
            // m_BottomFlowPanel
            // 
            resources.ApplyResources(this.m_BottomFlowPanel, "m_BottomFlowPanel");
            this.m_BottomFlowPanel.Controls.Add(this.m_SeparatorLineSolventSaver);
            this.m_BottomFlowPanel.Name = "m_BottomFlowPanel";
            // 
            // m_SeparatorLineSolventSaver
            // 
            resources.ApplyResources(this.m_SeparatorLineSolventSaver, "m_SeparatorLineSolventSaver");
            this.m_SeparatorLineSolventSaver.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineSolventSaver.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineSolventSaver.Name = "m_SeparatorLineSolventSaver";
            this.m_SeparatorLineSolventSaver.TabStop = false;
            // 
            // SecondAdditional7693AInjectorPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TableLayoutPanel);
            this.Name = "SecondAdditional7693AInjectorPage";
            this.m_TableLayoutPanel.ResumeLayout(false);
            this.m_TableLayoutPanel.PerformLayout();
            this.m_TopFlowPanel.ResumeLayout(false);
            this.m_BottomFlowPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel m_TopFlowPanel;
        private System.Windows.Forms.FlowLayoutPanel m_BottomFlowPanel;
        private SeparatorLine m_SeparatorLineSpeed;
        private SeparatorLine m_SeparatorLineSolventSaver;
    }
}
