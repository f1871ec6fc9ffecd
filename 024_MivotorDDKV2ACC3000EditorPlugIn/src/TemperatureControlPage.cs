/*
 * Builds a temperature-control page with a checkbox bound to TempCtrl and four step text boxes for
 * nominal temperature, ready-temperature delta, and lower and upper limits, each with a range
 * label. Initialize must run after construction because it reads the text boxes' controllers. It
 * hands those four controllers to a MinMaxDeviationController along with the Temperature child
 * symbol. It also registers the same four text boxes as items controlled by an EnableController
 * built on the checkbox's controller.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.ACC3000.EditorPlugIn
{
    public class TemperatureControlPage : UserControl, IInitPage
    {
        /// <summary>
        /// Both controllers are created in Initialize and kept here so they stay referenced while
        /// the page lives; they are null until Initialize runs.
        /// </summary>
        private MinMaxDeviationController m_TemperatureController;
        private EnableController m_EnableController;

        private System.ComponentModel.IContainer components;
        private PropertyStepCheckBox m_CheckBoxUseTemperatureControl;
        private PropertyStepTextBox m_PropertyStepTextBoxNominalTemperature;
        private PropertyStepTextBox m_PropertyStepMaxDeviation;
        private PropertyStepTextBox m_PropertyStepTextBoxLowerLimit;
        private PropertyStepTextBox m_PropertyStepTextBoxUpperLimit;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private PropertyRangeLabel m_PropertyRangeLabelNominalTemperature;
        private PropertyRangeLabel m_PropertyRangeLabelReadyTempDelta;
        private PropertyRangeLabel m_PropertyRangeLabelLowerLimit;
        private SeparatorLine separatorLine1;
        private SeparatorLine separatorLine2;

        public TemperatureControlPage()
        {
            InitializeComponent();
        }


        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as IPageHelpSupport).TopicId = (HelpTopicId)(12800400);
            // Child("Temperature") matches the Temperature. prefix of the nominal and limit
            // SymbolPaths, while the deviation box is bound to ReadyTempDelta outside that child.
            // The controllers are passed in the order lower limit, upper limit, nominal, max
            // deviation, and that order has to match the constructor's parameters.
            ISymbol temperatureSymbol = page.Component.Symbol.Child("Temperature");
            m_TemperatureController = new MinMaxDeviationController(page.Component, temperatureSymbol,
                                                                     m_PropertyStepTextBoxLowerLimit.Controller,
                                                                     m_PropertyStepTextBoxUpperLimit.Controller,
                                                                     m_PropertyStepTextBoxNominalTemperature.Controller,
                                                                     m_PropertyStepMaxDeviation.Controller);
            m_EnableController = new EnableController(page.Component, m_CheckBoxUseTemperatureControl.Controller);
            m_EnableController.ControlledItems.AddRange(new Control[] {m_PropertyStepTextBoxLowerLimit, m_PropertyStepTextBoxUpperLimit, m_PropertyStepTextBoxNominalTemperature, m_PropertyStepMaxDeviation});
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The upper-limit range label is a local variable rather than a field, so after this
        /// method it can be reached only through Controls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemperatureControlPage));
            this.m_CheckBoxUseTemperatureControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.m_PropertyStepTextBoxNominalTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyStepMaxDeviation = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyStepTextBoxLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyStepTextBoxUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_PropertyRangeLabelNominalTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyRangeLabelReadyTempDelta = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyRangeLabelLowerLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.separatorLine2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            PropertyRangeLabel rangeLabelUpperLimit = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.SuspendLayout();
            // 
            // m_CheckBoxUseTemperatureControl
            // 
            resources.ApplyResources(this.m_CheckBoxUseTemperatureControl, "m_CheckBoxUseTemperatureControl");
            this.m_CheckBoxUseTemperatureControl.Name = "m_CheckBoxUseTemperatureControl";
            this.m_CheckBoxUseTemperatureControl.SymbolPath = "TempCtrl";
            this.m_CheckBoxUseTemperatureControl.UseVisualStyleBackColor = true;
            // 
            // m_PropertyStepTextBoxNominalTemperature
            // 
            this.m_PropertyStepTextBoxNominalTemperature.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxNominalTemperature, "m_PropertyStepTextBoxNominalTemperature");
            this.m_PropertyStepTextBoxNominalTemperature.Name = "m_PropertyStepTextBoxNominalTemperature";
            this.m_PropertyStepTextBoxNominalTemperature.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxNominalTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // m_PropertyStepMaxDeviation
            // 
            this.m_PropertyStepMaxDeviation.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepMaxDeviation, "m_PropertyStepMaxDeviation");
            this.m_PropertyStepMaxDeviation.Name = "m_PropertyStepMaxDeviation";
            this.m_PropertyStepMaxDeviation.SymbolInfoToolTip = null;
            this.m_PropertyStepMaxDeviation.SymbolPath = "ReadyTempDelta";
            // 
            // m_PropertyStepTextBoxLowerLimit
            // 
            this.m_PropertyStepTextBoxLowerLimit.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxLowerLimit, "m_PropertyStepTextBoxLowerLimit");
            this.m_PropertyStepTextBoxLowerLimit.Name = "m_PropertyStepTextBoxLowerLimit";
            this.m_PropertyStepTextBoxLowerLimit.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxLowerLimit.SymbolPath = "Temperature.LowerLimit";
            // 
            // m_PropertyStepTextBoxUpperLimit
            // 
            this.m_PropertyStepTextBoxUpperLimit.HasInfoProvider = true;
            resources.ApplyResources(this.m_PropertyStepTextBoxUpperLimit, "m_PropertyStepTextBoxUpperLimit");
            this.m_PropertyStepTextBoxUpperLimit.Name = "m_PropertyStepTextBoxUpperLimit";
            this.m_PropertyStepTextBoxUpperLimit.SymbolInfoToolTip = null;
            this.m_PropertyStepTextBoxUpperLimit.SymbolPath = "Temperature.UpperLimit";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_PropertyRangeLabelNominalTemperature
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelNominalTemperature, "m_PropertyRangeLabelNominalTemperature");
            this.m_PropertyRangeLabelNominalTemperature.Name = "m_PropertyRangeLabelNominalTemperature";
            this.m_PropertyRangeLabelNominalTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // m_PropertyRangeLabelReadyTempDelta
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelReadyTempDelta, "m_PropertyRangeLabelReadyTempDelta");
            this.m_PropertyRangeLabelReadyTempDelta.Name = "m_PropertyRangeLabelReadyTempDelta";
            this.m_PropertyRangeLabelReadyTempDelta.SymbolPath = "ReadyTempDelta";
            // 
            // m_PropertyRangeLabelLowerLimit
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelLowerLimit, "m_PropertyRangeLabelLowerLimit");
            this.m_PropertyRangeLabelLowerLimit.Name = "m_PropertyRangeLabelLowerLimit";
            this.m_PropertyRangeLabelLowerLimit.SymbolPath = "Temperature.LowerLimit";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // m_PropertyRangeLabelUpperLimit
            // 
            resources.ApplyResources(rangeLabelUpperLimit, "m_PropertyRangeLabelUpperLimit");
            rangeLabelUpperLimit.Name = "m_PropertyRangeLabelUpperLimit";
            rangeLabelUpperLimit.SymbolPath = "Temperature.UpperLimit";
            // 
            // TemperatureControlPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.separatorLine2);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(rangeLabelUpperLimit);
            this.Controls.Add(this.m_PropertyRangeLabelLowerLimit);
            this.Controls.Add(this.m_PropertyRangeLabelReadyTempDelta);
            this.Controls.Add(this.m_PropertyRangeLabelNominalTemperature);
            this.Controls.Add(this.m_CheckBoxUseTemperatureControl);
            this.Controls.Add(this.m_PropertyStepTextBoxNominalTemperature);
            this.Controls.Add(this.m_PropertyStepMaxDeviation);
            this.Controls.Add(this.m_PropertyStepTextBoxLowerLimit);
            this.Controls.Add(this.m_PropertyStepTextBoxUpperLimit);
            this.Name = "TemperatureControlPage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
