using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
    public class CarrierColumn : System.Windows.Forms.UserControl
    {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine3;
      private System.Windows.Forms.Panel panel2;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_cboColumnType;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_cboColumnOutput;
      private System.Windows.Forms.Label m_lblFilmThickness;
      private System.Windows.Forms.Label m_lblColumnLength;
      private System.Windows.Forms.Label m_lblColumnDiameter;
      private System.Windows.Forms.Label m_lblColumnOutput;
      private System.Windows.Forms.Label label7;
      private System.Windows.Forms.Label label6;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_rgFilmThickness;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_txtFilmThickness;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_rgColumnLength;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_txtColumnLength;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_rgColumnDiameter;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_txtColumnDiameter;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_cboCarrierGas;
      private System.Windows.Forms.Label m_lblMaximumPressure;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_rgMaximumPressure;
      private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_txtMaximumPressure;

        public CarrierColumn()
        {
            InitializeComponent();
        }

        private void m_cboColumnType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_cboColumnType.Controller != null)
            {
                INumericSymbolValue symbol = (((PropertyStepController)m_cboColumnType.Controller).SymbolValue as INumericSymbolValue);

                if (symbol != null && symbol.Value != null)
                {
                    bool isPacked = Equals(symbol.Value.Value, 0);
                    
                    IEditorComponent columnOutputController = ((PropertyStepController)m_cboColumnOutput.Controller).EditorComponent;
                    IEditorComponent columnDiameterController = ((PropertyStepController)m_txtColumnDiameter.Controller).EditorComponent; 
                    IEditorComponent columnLengthController = ((PropertyStepController)m_txtColumnLength.Controller).EditorComponent;
                    IEditorComponent filmThicknessController = ((PropertyStepController)m_txtFilmThickness.Controller).EditorComponent;
                    IEditorComponent maxPressureController = ((PropertyStepController)m_txtMaximumPressure.Controller).EditorComponent;

                    bool controlState;
                    bool enabledState;

                    m_txtColumnDiameter.Visible = controlState = m_rgColumnDiameter.Visible = isPacked;
                    m_lblColumnDiameter.Visible = enabledState = controlState;
                    m_txtColumnDiameter.Enabled = (bool)(columnDiameterController.Enabled = enabledState);

                    m_txtColumnLength.Visible = controlState = m_rgColumnLength.Visible = isPacked;
                    m_lblColumnLength.Visible = enabledState = controlState;
                    m_txtColumnLength.Enabled = (bool)(columnLengthController.Enabled = enabledState);

                    m_cboColumnOutput.Visible = controlState = isPacked;
                    m_lblColumnOutput.Visible = enabledState = controlState;
                    m_cboColumnOutput.Enabled = (bool)(columnOutputController.Enabled = enabledState);
                    
                    m_txtFilmThickness.Visible = controlState = m_rgFilmThickness.Visible = isPacked;
                    m_lblFilmThickness.Visible = enabledState = controlState;
                    m_txtFilmThickness.Enabled = (bool)(filmThicknessController.Enabled = enabledState);

                    m_txtMaximumPressure.Visible = controlState = m_rgMaximumPressure.Visible = !isPacked;
                    m_lblMaximumPressure.Visible = enabledState = controlState;
                    m_txtMaximumPressure.Enabled = (bool)(maxPressureController.Enabled = enabledState);

                }
            }
        }

        private bool Equals(double dVal, int iVal)
        {
            return Math.Abs(dVal - (double)iVal) <= 0.0000001;
        }
             
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }

            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CarrierColumn));
            this.separatorLine3 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_lblMaximumPressure = new System.Windows.Forms.Label();
            this.m_rgMaximumPressure = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_txtMaximumPressure = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_cboColumnType = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_cboColumnOutput = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_lblFilmThickness = new System.Windows.Forms.Label();
            this.m_lblColumnLength = new System.Windows.Forms.Label();
            this.m_lblColumnDiameter = new System.Windows.Forms.Label();
            this.m_lblColumnOutput = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.m_rgFilmThickness = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_txtFilmThickness = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_rgColumnLength = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_txtColumnLength = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_rgColumnDiameter = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_txtColumnDiameter = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_cboCarrierGas = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // separatorLine3
            // 
            this.separatorLine3.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this.separatorLine3.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine3, "separatorLine3");
            this.separatorLine3.Name = "separatorLine3";
            this.separatorLine3.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.m_lblMaximumPressure);
            this.panel2.Controls.Add(this.m_rgMaximumPressure);
            this.panel2.Controls.Add(this.m_txtMaximumPressure);
            this.panel2.Controls.Add(this.m_cboColumnType);
            this.panel2.Controls.Add(this.m_cboColumnOutput);
            this.panel2.Controls.Add(this.m_lblFilmThickness);
            this.panel2.Controls.Add(this.m_lblColumnLength);
            this.panel2.Controls.Add(this.m_lblColumnDiameter);
            this.panel2.Controls.Add(this.m_lblColumnOutput);
            this.panel2.Controls.Add(this.label7);
            this.panel2.Controls.Add(this.label6);
            this.panel2.Controls.Add(this.m_rgFilmThickness);
            this.panel2.Controls.Add(this.m_txtFilmThickness);
            this.panel2.Controls.Add(this.m_rgColumnLength);
            this.panel2.Controls.Add(this.m_txtColumnLength);
            this.panel2.Controls.Add(this.m_rgColumnDiameter);
            this.panel2.Controls.Add(this.m_txtColumnDiameter);
            this.panel2.Controls.Add(this.m_cboCarrierGas);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // m_lblMaximumPressure
            // 
            resources.ApplyResources(this.m_lblMaximumPressure, "m_lblMaximumPressure");
            this.m_lblMaximumPressure.Name = "m_lblMaximumPressure";
            // 
            // m_rgMaximumPressure
            // 
            resources.ApplyResources(this.m_rgMaximumPressure, "m_rgMaximumPressure");
            this.m_rgMaximumPressure.Name = "m_rgMaximumPressure";
            this.m_rgMaximumPressure.SymbolPath = "MaxPressure";
            // 
            // m_txtMaximumPressure
            // 
            resources.ApplyResources(this.m_txtMaximumPressure, "m_txtMaximumPressure");
            this.m_txtMaximumPressure.Name = "m_txtMaximumPressure";
            this.m_txtMaximumPressure.SymbolPath = "MaxPressure";
            // 
            // m_cboColumnType
            // 
            this.m_cboColumnType.FormattingEnabled = true;
            resources.ApplyResources(this.m_cboColumnType, "m_cboColumnType");
            this.m_cboColumnType.Name = "m_cboColumnType";
            this.m_cboColumnType.SymbolPath = "ColumnType";
            this.m_cboColumnType.SelectedIndexChanged += new System.EventHandler(this.m_cboColumnType_SelectedIndexChanged);
            // 
            // m_cboColumnOutput
            // 
            this.m_cboColumnOutput.FormattingEnabled = true;
            resources.ApplyResources(this.m_cboColumnOutput, "m_cboColumnOutput");
            this.m_cboColumnOutput.Name = "m_cboColumnOutput";
            this.m_cboColumnOutput.SymbolPath = "ColumnOutput";
            // 
            // m_lblFilmThickness
            // 
            resources.ApplyResources(this.m_lblFilmThickness, "m_lblFilmThickness");
            this.m_lblFilmThickness.Name = "m_lblFilmThickness";
            // 
            // m_lblColumnLength
            // 
            resources.ApplyResources(this.m_lblColumnLength, "m_lblColumnLength");
            this.m_lblColumnLength.Name = "m_lblColumnLength";
            // 
            // m_lblColumnDiameter
            // 
            resources.ApplyResources(this.m_lblColumnDiameter, "m_lblColumnDiameter");
            this.m_lblColumnDiameter.Name = "m_lblColumnDiameter";
            // 
            // m_lblColumnOutput
            // 
            resources.ApplyResources(this.m_lblColumnOutput, "m_lblColumnOutput");
            this.m_lblColumnOutput.Name = "m_lblColumnOutput";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // m_rgFilmThickness
            // 
            resources.ApplyResources(this.m_rgFilmThickness, "m_rgFilmThickness");
            this.m_rgFilmThickness.Name = "m_rgFilmThickness";
            this.m_rgFilmThickness.SymbolPath = "FilmThickness";
            // 
            // m_txtFilmThickness
            // 
            resources.ApplyResources(this.m_txtFilmThickness, "m_txtFilmThickness");
            this.m_txtFilmThickness.Name = "m_txtFilmThickness";
            this.m_txtFilmThickness.SymbolPath = "FilmThickness";
            // 
            // m_rgColumnLength
            // 
            resources.ApplyResources(this.m_rgColumnLength, "m_rgColumnLength");
            this.m_rgColumnLength.Name = "m_rgColumnLength";
            this.m_rgColumnLength.SymbolPath = "ColumnLength";
            // 
            // m_txtColumnLength
            // 
            resources.ApplyResources(this.m_txtColumnLength, "m_txtColumnLength");
            this.m_txtColumnLength.Name = "m_txtColumnLength";
            this.m_txtColumnLength.SymbolPath = "ColumnLength";
            // 
            // m_rgColumnDiameter
            // 
            resources.ApplyResources(this.m_rgColumnDiameter, "m_rgColumnDiameter");
            this.m_rgColumnDiameter.Name = "m_rgColumnDiameter";
            this.m_rgColumnDiameter.SymbolPath = "ColumnDiameter";
            // 
            // m_txtColumnDiameter
            // 
            resources.ApplyResources(this.m_txtColumnDiameter, "m_txtColumnDiameter");
            this.m_txtColumnDiameter.Name = "m_txtColumnDiameter";
            this.m_txtColumnDiameter.SymbolPath = "ColumnDiameter";
            // 
            // m_cboCarrierGas
            // 
            this.m_cboCarrierGas.FormattingEnabled = true;
            resources.ApplyResources(this.m_cboCarrierGas, "m_cboCarrierGas");
            this.m_cboCarrierGas.Name = "m_cboCarrierGas";
            this.m_cboCarrierGas.SymbolPath = "CarrierGas";
            // 
            // CarrierColumn
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.separatorLine3);
            this.Controls.Add(this.panel2);
            this.Name = "CarrierColumn";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
