using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.ACC3000.EditorPlugIn
{
    partial class OvenGeneralPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OvenGeneralPage));
            this.rtangeLabelReadyTempDelta = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.rangeLabelEquilibrationTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.rangeLabelUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.rangeLabelLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.rangeLabelNominalTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_TextBoxReadyTempDelta = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TextBoxEquilibrationTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.labelUpperLimit = new System.Windows.Forms.Label();
            this.m_TempControlCheckBox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.m_TextBoxLowerLimit = new System.Windows.Forms.TextBox();
            this.m_TextBoxUpperLimit = new System.Windows.Forms.TextBox();
            this.m_TextBoxNominal = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label labelReadyTempDelta;
            System.Windows.Forms.Label labelEquilibrationTime;
            System.Windows.Forms.Label labelLowerLimit;
            System.Windows.Forms.Label labelTemperature;
            SeparatorLine seperatorLine1 = new SeparatorLine();
            labelReadyTempDelta = new System.Windows.Forms.Label();
            labelEquilibrationTime = new System.Windows.Forms.Label();
            labelLowerLimit = new System.Windows.Forms.Label();
            labelTemperature = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelReadyTempDelta
            // 
            resources.ApplyResources(labelReadyTempDelta, "labelReadyTempDelta");
            labelReadyTempDelta.Name = "labelReadyTempDelta";
            // 
            // labelEquilibrationTime
            // 
            resources.ApplyResources(labelEquilibrationTime, "labelEquilibrationTime");
            labelEquilibrationTime.Name = "labelEquilibrationTime";
            // 
            // labelLowerLimit
            // 
            resources.ApplyResources(labelLowerLimit, "labelLowerLimit");
            labelLowerLimit.Name = "labelLowerLimit";
            // 
            // labelTemperature
            // 
            resources.ApplyResources(labelTemperature, "labelTemperature");
            labelTemperature.Name = "labelTemperature";
            // 
            // m_SeparatorLine1
            // 
            seperatorLine1.BackColor = System.Drawing.Color.Transparent;
            seperatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(seperatorLine1, "m_SeparatorLine1");
            seperatorLine1.Name = "m_SeparatorLine1";
            seperatorLine1.TabStop = false;
            // 
            // rtangeLabelReadyTempDelta
            // 
            resources.ApplyResources(this.rtangeLabelReadyTempDelta, "rtangeLabelReadyTempDelta");
            this.rtangeLabelReadyTempDelta.Name = "rtangeLabelReadyTempDelta";
            this.rtangeLabelReadyTempDelta.SymbolPath = "ReadyTempDelta";
            // 
            // rangeLabelEquilibrationTime
            // 
            resources.ApplyResources(this.rangeLabelEquilibrationTime, "rangeLabelEquilibrationTime");
            this.rangeLabelEquilibrationTime.Name = "rangeLabelEquilibrationTime";
            this.rangeLabelEquilibrationTime.SymbolPath = "EquilibrationTime";
            // 
            // rangeLabelUpperLimit
            // 
            resources.ApplyResources(this.rangeLabelUpperLimit, "rangeLabelUpperLimit");
            this.rangeLabelUpperLimit.Name = "rangeLabelUpperLimit";
            this.rangeLabelUpperLimit.SymbolPath = "Temperature.UpperLimit";
            // 
            // rangeLabelLowerLimit
            // 
            resources.ApplyResources(this.rangeLabelLowerLimit, "rangeLabelLowerLimit");
            this.rangeLabelLowerLimit.Name = "rangeLabelLowerLimit";
            this.rangeLabelLowerLimit.SymbolPath = "Temperature.LowerLimit";
            // 
            // rangeLabelNominalTemperature
            // 
            resources.ApplyResources(this.rangeLabelNominalTemperature, "rangeLabelNominalTemperature");
            this.rangeLabelNominalTemperature.Name = "rangeLabelNominalTemperature";
            this.rangeLabelNominalTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // m_TextBoxReadyTempDelta
            // 
            this.m_TextBoxReadyTempDelta.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxReadyTempDelta, "m_TextBoxReadyTempDelta");
            this.m_TextBoxReadyTempDelta.Name = "m_TextBoxReadyTempDelta";
            this.m_TextBoxReadyTempDelta.SymbolInfoToolTip = null;
            this.m_TextBoxReadyTempDelta.SymbolPath = "ReadyTempDelta";
            // 
            // m_TextBoxEquilibrationTime
            // 
            this.m_TextBoxEquilibrationTime.HasInfoProvider = true;
            resources.ApplyResources(this.m_TextBoxEquilibrationTime, "m_TextBoxEquilibrationTime");
            this.m_TextBoxEquilibrationTime.Name = "m_TextBoxEquilibrationTime";
            this.m_TextBoxEquilibrationTime.SymbolInfoToolTip = null;
            this.m_TextBoxEquilibrationTime.SymbolPath = "EquilibrationTime";
            // 
            // labelUpperLimit
            // 
            resources.ApplyResources(this.labelUpperLimit, "labelUpperLimit");
            this.labelUpperLimit.Name = "labelUpperLimit";
            // 
            // m_TempControlCheckBox
            // 
            resources.ApplyResources(this.m_TempControlCheckBox, "m_TempControlCheckBox");
            this.m_TempControlCheckBox.Name = "m_TempControlCheckBox";
            this.m_TempControlCheckBox.SymbolPath = "TempCtrl";
            this.m_TempControlCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_TextBoxLowerLimit
            // 
            resources.ApplyResources(this.m_TextBoxLowerLimit, "m_TextBoxLowerLimit");
            this.m_TextBoxLowerLimit.Name = "m_TextBoxLowerLimit";
            // 
            // m_TextBoxUpperLimit
            // 
            resources.ApplyResources(this.m_TextBoxUpperLimit, "m_TextBoxUpperLimit");
            this.m_TextBoxUpperLimit.Name = "m_TextBoxUpperLimit";
            // 
            // m_TextBoxNominal
            // 
            resources.ApplyResources(this.m_TextBoxNominal, "m_TextBoxNominal");
            this.m_TextBoxNominal.Name = "m_TextBoxNominal";
            // 
            // OvenGeneralPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(seperatorLine1);
            this.Controls.Add(this.rtangeLabelReadyTempDelta);
            this.Controls.Add(this.rangeLabelEquilibrationTime);
            this.Controls.Add(this.rangeLabelUpperLimit);
            this.Controls.Add(this.rangeLabelLowerLimit);
            this.Controls.Add(this.rangeLabelNominalTemperature);
            this.Controls.Add(labelReadyTempDelta);
            this.Controls.Add(labelEquilibrationTime);
            this.Controls.Add(this.m_TextBoxReadyTempDelta);
            this.Controls.Add(this.m_TextBoxEquilibrationTime);
            this.Controls.Add(this.labelUpperLimit);
            this.Controls.Add(labelLowerLimit);
            this.Controls.Add(labelTemperature);
            this.Controls.Add(this.m_TempControlCheckBox);
            this.Controls.Add(this.m_TextBoxLowerLimit);
            this.Controls.Add(this.m_TextBoxUpperLimit);
            this.Controls.Add(this.m_TextBoxNominal);
            this.Name = "OvenGeneralPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion


        private PropertyRangeLabel rtangeLabelReadyTempDelta;
        private PropertyRangeLabel rangeLabelEquilibrationTime;
        private PropertyRangeLabel rangeLabelUpperLimit;
        private PropertyRangeLabel rangeLabelLowerLimit;
        private PropertyRangeLabel rangeLabelNominalTemperature;
        private PropertyStepTextBox m_TextBoxReadyTempDelta;
        private PropertyStepTextBox m_TextBoxEquilibrationTime;
        private Label labelUpperLimit;
        private PropertyStepCheckBox m_TempControlCheckBox;
        private TextBox m_TextBoxLowerLimit;
        private TextBox m_TextBoxUpperLimit;
        private TextBox m_TextBoxNominal;
    }
}
