namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
    partial class EDModePage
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
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EDModePage));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_DCRadioButton = new System.Windows.Forms.RadioButton();
            this.m_IntRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_DCRadioButton);
            this.groupBox1.Controls.Add(this.m_IntRadioButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_DCRadioButton
            // 
            resources.ApplyResources(this.m_DCRadioButton, "m_DCRadioButton");
            this.m_DCRadioButton.Checked = true;
            this.m_DCRadioButton.Name = "m_DCRadioButton";
            this.m_DCRadioButton.TabStop = true;
            this.m_DCRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_IntRadioButton
            // 
            resources.ApplyResources(this.m_IntRadioButton, "m_IntRadioButton");
            this.m_IntRadioButton.Name = "m_IntRadioButton";
            this.m_IntRadioButton.UseVisualStyleBackColor = true;
            // 
            // EDModePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "EDModePage";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton m_DCRadioButton;
        private System.Windows.Forms.RadioButton m_IntRadioButton;
    }
}
