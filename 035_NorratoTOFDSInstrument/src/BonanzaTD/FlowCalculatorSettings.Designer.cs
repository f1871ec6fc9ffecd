namespace BonanzaTD
{
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;

    public class FlowCalculatorSettings : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelPhase;
        private System.Windows.Forms.ComboBox comboBoxPhase;
        private System.Windows.Forms.Label labelTubeTrap;
        private System.Windows.Forms.Label labelCaption;
        private System.Windows.Forms.Label labelParameter;
        private System.Windows.Forms.TextBox textBoxTubeTrapCaption;
        private System.Windows.Forms.ComboBox comboBoxTubeTrapParameter;
        private System.Windows.Forms.Label labelTubeSplit;
        private System.Windows.Forms.TextBox textBoxTubeSplitCaption;
        private System.Windows.Forms.ComboBox comboBoxTubeSplitParameter;
        private System.Windows.Forms.Label labelTrapSplit;
        private System.Windows.Forms.TextBox textBoxTrapSplit;
        private System.Windows.Forms.ComboBox comboBoxTrapSplit;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.ComponentModel.Container components;

        public FlowCalculatorSettings()
        {
            bool flag = false;
            try
            {
                this.InitializeComponent();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            this.labelPhase = new System.Windows.Forms.Label();
            this.comboBoxPhase = new System.Windows.Forms.ComboBox();
            this.labelTubeTrap = new System.Windows.Forms.Label();
            this.labelCaption = new System.Windows.Forms.Label();
            this.labelParameter = new System.Windows.Forms.Label();
            this.textBoxTubeTrapCaption = new System.Windows.Forms.TextBox();
            this.comboBoxTubeTrapParameter = new System.Windows.Forms.ComboBox();
            this.labelTubeSplit = new System.Windows.Forms.Label();
            this.textBoxTubeSplitCaption = new System.Windows.Forms.TextBox();
            this.comboBoxTubeSplitParameter = new System.Windows.Forms.ComboBox();
            this.labelTrapSplit = new System.Windows.Forms.Label();
            this.textBoxTrapSplit = new System.Windows.Forms.TextBox();
            this.comboBoxTrapSplit = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelPhase.Location = new System.Drawing.Point(12, 10);
            this.labelPhase.Name = "labelPhase";
            this.labelPhase.Size = new System.Drawing.Size(0x73, 0x17);
            this.labelPhase.TabIndex = 0;
            this.labelPhase.Text = "Phase:";
            this.labelPhase.TextAlign = ContentAlignment.MiddleRight;
            this.comboBoxPhase.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPhase.FormattingEnabled = true;
            this.comboBoxPhase.Location = new System.Drawing.Point(0x85, 12);
            this.comboBoxPhase.Name = "comboBoxPhase";
            this.comboBoxPhase.Size = new System.Drawing.Size(220, 0x15);
            this.comboBoxPhase.TabIndex = 1;
            this.labelTubeTrap.Location = new System.Drawing.Point(1, 0x3e);
            this.labelTubeTrap.Name = "labelTubeTrap";
            this.labelTubeTrap.Size = new System.Drawing.Size(0x7e, 0x17);
            this.labelTubeTrap.TabIndex = 2;
            this.labelTubeTrap.Text = "Tube desorb Trap:";
            this.labelTubeTrap.TextAlign = ContentAlignment.MiddleRight;
            this.labelCaption.AutoSize = true;
            this.labelCaption.Location = new System.Drawing.Point(0xd0, 0x30);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(0x2b, 13);
            this.labelCaption.TabIndex = 3;
            this.labelCaption.Text = "Caption";
            this.labelParameter.AutoSize = true;
            this.labelParameter.Location = new System.Drawing.Point(0x18a, 0x30);
            this.labelParameter.Name = "labelParameter";
            this.labelParameter.Size = new System.Drawing.Size(0x37, 13);
            this.labelParameter.TabIndex = 4;
            this.labelParameter.Text = "Parameter";
            this.textBoxTubeTrapCaption.Location = new System.Drawing.Point(0x85, 0x40);
            this.textBoxTubeTrapCaption.Name = "textBoxTubeTrapCaption";
            this.textBoxTubeTrapCaption.Size = new System.Drawing.Size(0xc9, 20);
            this.textBoxTubeTrapCaption.TabIndex = 5;
            this.comboBoxTubeTrapParameter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTubeTrapParameter.FormattingEnabled = true;
            this.comboBoxTubeTrapParameter.Location = new System.Drawing.Point(0x154, 0x40);
            this.comboBoxTubeTrapParameter.Name = "comboBoxTubeTrapParameter";
            this.comboBoxTubeTrapParameter.Size = new System.Drawing.Size(0x9b, 0x15);
            this.comboBoxTubeTrapParameter.TabIndex = 6;
            this.labelTubeSplit.Location = new System.Drawing.Point(1, 0x59);
            this.labelTubeSplit.Name = "labelTubeSplit";
            this.labelTubeSplit.Size = new System.Drawing.Size(0x7e, 0x17);
            this.labelTubeSplit.TabIndex = 7;
            this.labelTubeSplit.Text = "Tube desorb Split:";
            this.labelTubeSplit.TextAlign = ContentAlignment.MiddleRight;
            this.textBoxTubeSplitCaption.Location = new System.Drawing.Point(0x85, 0x5b);
            this.textBoxTubeSplitCaption.Name = "textBoxTubeSplitCaption";
            this.textBoxTubeSplitCaption.Size = new System.Drawing.Size(0xc9, 20);
            this.textBoxTubeSplitCaption.TabIndex = 8;
            this.comboBoxTubeSplitParameter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTubeSplitParameter.FormattingEnabled = true;
            this.comboBoxTubeSplitParameter.Location = new System.Drawing.Point(0x154, 0x5b);
            this.comboBoxTubeSplitParameter.Name = "comboBoxTubeSplitParameter";
            this.comboBoxTubeSplitParameter.Size = new System.Drawing.Size(0x9b, 0x15);
            this.comboBoxTubeSplitParameter.TabIndex = 9;
            this.labelTrapSplit.Location = new System.Drawing.Point(1, 0x74);
            this.labelTrapSplit.Name = "labelTrapSplit";
            this.labelTrapSplit.Size = new System.Drawing.Size(0x7e, 0x17);
            this.labelTrapSplit.TabIndex = 10;
            this.labelTrapSplit.Text = "Trap desorb Split:";
            this.labelTrapSplit.TextAlign = ContentAlignment.MiddleRight;
            this.textBoxTrapSplit.Location = new System.Drawing.Point(0x85, 0x76);
            this.textBoxTrapSplit.Name = "textBoxTrapSplit";
            this.textBoxTrapSplit.Size = new System.Drawing.Size(0xc9, 20);
            this.textBoxTrapSplit.TabIndex = 11;
            this.comboBoxTrapSplit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTrapSplit.FormattingEnabled = true;
            this.comboBoxTrapSplit.Location = new System.Drawing.Point(0x154, 0x76);
            this.comboBoxTrapSplit.Name = "comboBoxTrapSplit";
            this.comboBoxTrapSplit.Size = new System.Drawing.Size(0x9b, 0x15);
            this.comboBoxTrapSplit.TabIndex = 12;
            this.buttonOK.Location = new System.Drawing.Point(0x153, 0x9a);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(0x4b, 0x17);
            this.buttonOK.TabIndex = 13;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonCancel.Location = new System.Drawing.Point(420, 0x9a);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(0x4b, 0x17);
            this.buttonCancel.TabIndex = 14;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(0x1fb, 0xbc);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.comboBoxTrapSplit);
            base.Controls.Add(this.textBoxTrapSplit);
            base.Controls.Add(this.labelTrapSplit);
            base.Controls.Add(this.comboBoxTubeSplitParameter);
            base.Controls.Add(this.textBoxTubeSplitCaption);
            base.Controls.Add(this.labelTubeSplit);
            base.Controls.Add(this.comboBoxTubeTrapParameter);
            base.Controls.Add(this.textBoxTubeTrapCaption);
            base.Controls.Add(this.labelParameter);
            base.Controls.Add(this.labelCaption);
            base.Controls.Add(this.labelTubeTrap);
            base.Controls.Add(this.comboBoxPhase);
            base.Controls.Add(this.labelPhase);
            this.Font = new System.Drawing.Font("MS Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FlowCalculatorSettings";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Flow Calculator Settings";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
