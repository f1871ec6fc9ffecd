/*
 * Provides a method-editor page whose controls are bound to instrument method symbols through
 * their SymbolPath values, and keeps their enabled and visible state in line with two of those
 * symbols. The check box bound to "CarrierCtrl" enables or disables every entry field and the mode
 * combo box. The combo box bound to "FlowMode" picks whether the GC flow row or the GC pressure
 * row is shown. Initialize sets the help topic and runs the check-box handler once, so the enabled
 * state matches the loaded value before the user changes anything.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
	public class CarrierControlGCHS : UserControl, IInitPage
	{
        private IContainer components;
        private SeparatorLine separatorLine5;
        private Panel panel1;
        private SeparatorLine separatorLine1;
        private PropertyStepTextBox m_txtInjectionFlow;
        private PropertyRangeLabel m_rgInjectionTime;
        private PropertyRangeLabel m_rgInjectionFlow;
        private PropertyStepTextBox m_txtInjectionTime;
        private Label label3;
        private PropertyRangeLabel m_rgShsFlow;
        private PropertyStepTextBox m_txtShsFlow;
        private Label label2;
        private Label label1;
        private Panel panel3;
        private Label m_lblGcFlow;
        private PropertyRangeLabel m_rgGcFlow;
        private PropertyStepTextBox m_txtGcFlow;
        private Label label4;
        private PropertyStepComboBox m_cboControlMode;
        private PropertyRangeLabel m_rgGcPressure;
        private PropertyStepTextBox m_txtGcPressure;
        private Label m_lblGcPressure;
        private PropertyStepCheckBox m_chkEnablePressureFlow;
        private CarrierColumn carrierColumn1;

        public CarrierControlGCHS()
        {
            InitializeComponent();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId = (HelpTopicId)34000100;
            // The handler ignores sender and args, so passing nulls is enough to apply the current
            // check state when the page is set up.
            m_chkEnablePressureFlow_CheckedChanged(null, null);
        }
        /// <summary>
        /// A symbol value of 1 selects flow mode, which shows and enables the GC flow label, text
        /// box and range label, and hides the pressure ones. Any other value does the reverse. If
        /// the controller, the numeric symbol value or its Value is missing, nothing changes. This
        /// sets Enabled from the mode alone, independent of the check box.
        /// </summary>
        private void m_cboControlMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( m_cboControlMode.Controller != null )
            {
                INumericSymbolValue enumSymVal = ((PropertyStepController)m_cboControlMode.Controller).SymbolValue as INumericSymbolValue;
                if ( enumSymVal != null )
                {
                    if ( enumSymVal.Value != null )
                    {
                        Boolean isFlowMode = Equals(enumSymVal.Value.Value, 1 );
						m_txtGcFlow.Controller.EditorComponent.Enabled = m_txtGcFlow.Enabled = m_lblGcFlow.Visible = m_txtGcFlow.Visible = m_rgGcFlow.Visible = isFlowMode;
						m_txtGcPressure.Controller.EditorComponent.Enabled = m_txtGcPressure.Enabled = m_lblGcPressure.Visible = m_txtGcPressure.Visible = m_rgGcPressure.Visible = !isFlowMode;
                    }
                }
            }

        }
        /// <summary>
        /// Compares the double symbol value with an integer within 1e-7. For example, 1.00000005
        /// counts as 1, while 1.001 does not.
        /// </summary>
        private Boolean Equals(double dVal, int iVal)
        {
            const double THRESHOLD = 0.0000001;
            return Math.Abs(dVal - iVal) <= THRESHOLD;
        }

        /// <summary>
        /// Each chained assignment gives the editor component and the control the same Checked
        /// value. Visibility is left alone, so the row hidden by the control mode stays hidden.
        /// </summary>
        private void m_chkEnablePressureFlow_CheckedChanged(Object sender, EventArgs e)
        {
            m_txtInjectionFlow.Controller.EditorComponent.Enabled = m_txtInjectionFlow.Enabled = m_chkEnablePressureFlow.Checked;
            m_txtInjectionTime.Controller.EditorComponent.Enabled = m_txtInjectionTime.Enabled = m_chkEnablePressureFlow.Checked;
            m_txtShsFlow.Controller.EditorComponent.Enabled = m_txtShsFlow.Enabled = m_chkEnablePressureFlow.Checked;
            m_txtGcFlow.Controller.EditorComponent.Enabled = m_txtGcFlow.Enabled = m_chkEnablePressureFlow.Checked;
            m_txtGcPressure.Controller.EditorComponent.Enabled = m_txtGcPressure.Enabled = m_chkEnablePressureFlow.Checked;
            m_cboControlMode.Controller.EditorComponent.Enabled = m_cboControlMode.Enabled = m_chkEnablePressureFlow.Checked;
        }
		
		/// <summary>
		/// Disposes the designer container only on an explicit Dispose, not on finalization. The
		/// base call then disposes the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Component Designer generated code
		/// <summary>
		/// Each text box shares its SymbolPath with the range label next to it, so both refer to
		/// the same method symbol. The handlers wired here fire only on later changes, which is why
		/// Initialize calls the check-box handler directly.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CarrierControlGCHS));
			this.separatorLine5 = new SeparatorLine();
			this.panel1 = new Panel();
			this.m_chkEnablePressureFlow = new PropertyStepCheckBox();
			this.label3 = new Label();
			this.m_rgShsFlow = new PropertyRangeLabel();
			this.m_txtShsFlow = new PropertyStepTextBox();
			this.label2 = new Label();
			this.label1 = new Label();
			this.m_txtInjectionTime = new PropertyStepTextBox();
			this.m_rgInjectionTime = new PropertyRangeLabel();
			this.m_rgInjectionFlow = new PropertyRangeLabel();
			this.m_txtInjectionFlow = new PropertyStepTextBox();
			this.separatorLine1 = new SeparatorLine();
			this.panel3 = new Panel();
			this.m_rgGcPressure = new PropertyRangeLabel();
			this.m_txtGcPressure = new PropertyStepTextBox();
			this.m_lblGcPressure = new Label();
			this.m_lblGcFlow = new Label();
			this.m_rgGcFlow = new PropertyRangeLabel();
			this.m_txtGcFlow = new PropertyStepTextBox();
			this.label4 = new Label();
			this.m_cboControlMode = new PropertyStepComboBox();
			this.carrierColumn1 = new CarrierColumn();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// separatorLine5
			// 
			this.separatorLine5.BackColor = Color.Transparent;
			this.separatorLine5.ForeColor = Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
			this.separatorLine5.LineColor = Color.LightGray;
			resources.ApplyResources(this.separatorLine5, "separatorLine5");
			this.separatorLine5.Name = "separatorLine5";
			this.separatorLine5.TabStop = false;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.m_chkEnablePressureFlow);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.m_rgShsFlow);
			this.panel1.Controls.Add(this.m_txtShsFlow);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.m_txtInjectionTime);
			this.panel1.Controls.Add(this.m_rgInjectionTime);
			this.panel1.Controls.Add(this.m_rgInjectionFlow);
			this.panel1.Controls.Add(this.m_txtInjectionFlow);
			this.panel1.Name = "panel1";
			// 
			// m_chkEnablePressureFlow
			// 
			resources.ApplyResources(this.m_chkEnablePressureFlow, "m_chkEnablePressureFlow");
			this.m_chkEnablePressureFlow.Name = "m_chkEnablePressureFlow";
			this.m_chkEnablePressureFlow.SymbolPath = "CarrierCtrl";
			this.m_chkEnablePressureFlow.UseVisualStyleBackColor = true;
			this.m_chkEnablePressureFlow.CheckedChanged += new System.EventHandler(this.m_chkEnablePressureFlow_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// m_rgShsFlow
			// 
			resources.ApplyResources(this.m_rgShsFlow, "m_rgShsFlow");
			this.m_rgShsFlow.Name = "m_rgShsFlow";
			this.m_rgShsFlow.SymbolPath = "Flow.Nominal";
			// 
			// m_txtShsFlow
			// 
			resources.ApplyResources(this.m_txtShsFlow, "m_txtShsFlow");
			this.m_txtShsFlow.Name = "m_txtShsFlow";
			this.m_txtShsFlow.SymbolPath = "Flow.Nominal";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// m_txtInjectionTime
			// 
			resources.ApplyResources(this.m_txtInjectionTime, "m_txtInjectionTime");
			this.m_txtInjectionTime.Name = "m_txtInjectionTime";
			this.m_txtInjectionTime.SymbolPath = "InjectionTime";
			// 
			// m_rgInjectionTime
			// 
			resources.ApplyResources(this.m_rgInjectionTime, "m_rgInjectionTime");
			this.m_rgInjectionTime.Name = "m_rgInjectionTime";
			this.m_rgInjectionTime.SymbolPath = "InjectionTime";
			// 
			// m_rgInjectionFlow
			// 
			resources.ApplyResources(this.m_rgInjectionFlow, "m_rgInjectionFlow");
			this.m_rgInjectionFlow.Name = "m_rgInjectionFlow";
			this.m_rgInjectionFlow.SymbolPath = "InjectionFlow";
			// 
			// m_txtInjectionFlow
			// 
			resources.ApplyResources(this.m_txtInjectionFlow, "m_txtInjectionFlow");
			this.m_txtInjectionFlow.Name = "m_txtInjectionFlow";
			this.m_txtInjectionFlow.SymbolPath = "InjectionFlow";
			// 
			// separatorLine1
			// 
			this.separatorLine1.BackColor = Color.Transparent;
			this.separatorLine1.ForeColor = Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
			this.separatorLine1.LineColor = Color.LightGray;
			resources.ApplyResources(this.separatorLine1, "separatorLine1");
			this.separatorLine1.Name = "separatorLine1";
			this.separatorLine1.TabStop = false;
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.m_rgGcPressure);
			this.panel3.Controls.Add(this.m_txtGcPressure);
			this.panel3.Controls.Add(this.m_lblGcPressure);
			this.panel3.Controls.Add(this.m_lblGcFlow);
			this.panel3.Controls.Add(this.m_rgGcFlow);
			this.panel3.Controls.Add(this.m_txtGcFlow);
			this.panel3.Controls.Add(this.label4);
			this.panel3.Controls.Add(this.m_cboControlMode);
			this.panel3.Name = "panel3";
			// 
			// m_rgGcPressure
			// 
			resources.ApplyResources(this.m_rgGcPressure, "m_rgGcPressure");
			this.m_rgGcPressure.Name = "m_rgGcPressure";
			this.m_rgGcPressure.SymbolPath = "GCPressure";
			// 
			// m_txtGcPressure
			// 
			resources.ApplyResources(this.m_txtGcPressure, "m_txtGcPressure");
			this.m_txtGcPressure.Name = "m_txtGcPressure";
			this.m_txtGcPressure.SymbolPath = "GCPressure";
			// 
			// m_lblGcPressure
			// 
			resources.ApplyResources(this.m_lblGcPressure, "m_lblGcPressure");
			this.m_lblGcPressure.Name = "m_lblGcPressure";
			// 
			// m_lblGcFlow
			// 
			resources.ApplyResources(this.m_lblGcFlow, "m_lblGcFlow");
			this.m_lblGcFlow.Name = "m_lblGcFlow";
			// 
			// m_rgGcFlow
			// 
			resources.ApplyResources(this.m_rgGcFlow, "m_rgGcFlow");
			this.m_rgGcFlow.Name = "m_rgGcFlow";
			this.m_rgGcFlow.SymbolPath = "GCFlow";
			// 
			// m_txtGcFlow
			// 
			resources.ApplyResources(this.m_txtGcFlow, "m_txtGcFlow");
			this.m_txtGcFlow.Name = "m_txtGcFlow";
			this.m_txtGcFlow.SymbolPath = "GCFlow";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// m_cboControlMode
			// 
			this.m_cboControlMode.FormattingEnabled = true;
			resources.ApplyResources(this.m_cboControlMode, "m_cboControlMode");
			this.m_cboControlMode.Name = "m_cboControlMode";
			this.m_cboControlMode.SymbolPath = "FlowMode";
			this.m_cboControlMode.SelectedIndexChanged += new EventHandler(this.m_cboControlMode_SelectedIndexChanged);
			// 
			// carrierColumn1
			// 
			resources.ApplyResources(this.carrierColumn1, "carrierColumn1");
			this.carrierColumn1.Name = "carrierColumn1";
			// 
			// CarrierControlGCHS
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.carrierColumn1);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.separatorLine1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.separatorLine5);
			this.Name = "CarrierControlGCHS";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
