using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    partial class GeneralPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPage));
            this.m_rabuAdvanced2D = new System.Windows.Forms.RadioButton();
            this.m_rabuEasy = new System.Windows.Forms.RadioButton();
            this.m_rabuAdvanced3D = new System.Windows.Forms.RadioButton();
            this.m_CheckBoxTempCtrl = new PropertyStepCheckBox();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.panelTemperature = new System.Windows.Forms.Panel();
            this.m_teboFlowCellTemp = new PropertyStepTextBox();
            this.m_laTemperature = new System.Windows.Forms.Label();
            this.m_laFlowCellTemperature = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.ChannelPage = new ChannelPage();
            this.FlFieldPage = new FlFieldPage();
            this.panelHeader.SuspendLayout();
            this.panelTemperature.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_rabuAdvanced2D
            // 
            resources.ApplyResources(this.m_rabuAdvanced2D, "m_rabuAdvanced2D");
            this.m_rabuAdvanced2D.Name = "m_rabuAdvanced2D";
            this.m_rabuAdvanced2D.UseVisualStyleBackColor = true;
            this.m_rabuAdvanced2D.CheckedChanged += new System.EventHandler(this.m_rabu_CheckedChanged);
            // 
            // m_rabuEasy
            // 
            resources.ApplyResources(this.m_rabuEasy, "m_rabuEasy");
            this.m_rabuEasy.Name = "m_rabuEasy";
            this.m_rabuEasy.UseVisualStyleBackColor = true;
            this.m_rabuEasy.CheckedChanged += new System.EventHandler(this.m_rabu_CheckedChanged);
            // 
            // m_rabuAdvanced3D
            // 
            resources.ApplyResources(this.m_rabuAdvanced3D, "m_rabuAdvanced3D");
            this.m_rabuAdvanced3D.Name = "m_rabuAdvanced3D";
            this.m_rabuAdvanced3D.UseVisualStyleBackColor = true;
            this.m_rabuAdvanced3D.CheckedChanged += new System.EventHandler(this.m_rabu_CheckedChanged);
            // 
            // m_CheckBoxTempCtrl
            // 
            resources.ApplyResources(this.m_CheckBoxTempCtrl, "m_CheckBoxTempCtrl");
            this.m_CheckBoxTempCtrl.Checked = true;
            this.m_CheckBoxTempCtrl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxTempCtrl.Name = "m_CheckBoxTempCtrl";
            this.m_CheckBoxTempCtrl.SymbolPath = "";
            this.m_CheckBoxTempCtrl.UseVisualStyleBackColor = true;
            // 
            // panelHeader
            // 
            this.panelHeader.Controls.Add(this.m_rabuAdvanced2D);
            this.panelHeader.Controls.Add(this.m_rabuEasy);
            this.panelHeader.Controls.Add(this.m_rabuAdvanced3D);
            resources.ApplyResources(this.panelHeader, "panelHeader");
            this.panelHeader.Name = "panelHeader";
            // 
            // panelTemperature
            // 
            this.panelTemperature.Controls.Add(this.m_CheckBoxTempCtrl);
            this.panelTemperature.Controls.Add(this.m_teboFlowCellTemp);
            this.panelTemperature.Controls.Add(this.m_laTemperature);
            this.panelTemperature.Controls.Add(this.m_laFlowCellTemperature);
            resources.ApplyResources(this.panelTemperature, "panelTemperature");
            this.panelTemperature.Name = "panelTemperature";
            // 
            // m_teboFlowCellTemp
            // 
            resources.ApplyResources(this.m_teboFlowCellTemp, "m_teboFlowCellTemp");
            this.m_teboFlowCellTemp.Name = "m_teboFlowCellTemp";
            this.m_teboFlowCellTemp.SymbolPath = "";
            // 
            // m_laTemperature
            // 
            resources.ApplyResources(this.m_laTemperature, "m_laTemperature");
            this.m_laTemperature.Name = "m_laTemperature";
            // 
            // m_laFlowCellTemperature
            // 
            resources.ApplyResources(this.m_laFlowCellTemperature, "m_laFlowCellTemperature");
            this.m_laFlowCellTemperature.Name = "m_laFlowCellTemperature";
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // ChannelPage
            // 
            resources.ApplyResources(this.ChannelPage, "ChannelPage");
            this.ChannelPage.Name = "ChannelPage";
            // 
            // FlFieldPage
            // 
            resources.ApplyResources(this.FlFieldPage, "FlFieldPage");
            this.FlFieldPage.Name = "FlFieldPage";
            // 
            // GeneralPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ChannelPage);
            this.Controls.Add(this.FlFieldPage);
            this.Controls.Add(this.panelHeader);
            this.Controls.Add(this.panelTemperature);
            this.Name = "GeneralPage";
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelTemperature.ResumeLayout(false);
            this.panelTemperature.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RadioButton m_rabuAdvanced2D;
        private System.Windows.Forms.RadioButton m_rabuEasy;
        private System.Windows.Forms.RadioButton m_rabuAdvanced3D;
        private PropertyStepCheckBox m_CheckBoxTempCtrl;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.TextBox textBox1;
        private PropertyStepTextBox m_teboFlowCellTemp;
        private System.Windows.Forms.Label m_laFlowCellTemperature;
        private System.Windows.Forms.Label m_laTemperature;
        private FlFieldPage FlFieldPage;
        private ChannelPage ChannelPage;
        private System.Windows.Forms.Panel panelTemperature;
    }
}
