/*
 * Shows a single check box bound to the "CarrierCtrl" symbol and reports its state through the
 * PressureFlowChanged event instead of changing other controls itself. The state is raised on
 * every check change and again each time the control becomes visible. A subscriber attached after
 * loading therefore receives the current value when the page is shown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
	public class CarrierControlHS : UserControl, IInitPage
	{
        private IContainer components;
        private SeparatorLine separatorLine5;
        private Panel panel1;
        private PropertyStepCheckBox m_chkEnablePressureFlow;
        private CarrierColumn carrierColumn1;

        public CarrierControlHS()
        {
            InitializeComponent();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId = (HelpTopicId)34000200;
        }
        /// <summary>
        /// The base call runs first so normal VisibleChanged subscribers are notified. Only
        /// becoming visible re-raises the state; hiding does not.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if ( Visible )
            {
                m_chkEnablePressureFlow_CheckedChanged(null, null);
            }
        }

        /// <summary>
        /// Sender and args are unused, which lets OnVisibleChanged call this with nulls. Nothing is
        /// raised when no handler is attached.
        /// </summary>
        private void m_chkEnablePressureFlow_CheckedChanged(Object sender, EventArgs e)
        {
            if (PressureFlowChanged != null)
                PressureFlowChanged(this, new CheckStateEventArgs(m_chkEnablePressureFlow.Checked));
        }

        public event EventHandler<CheckStateEventArgs> PressureFlowChanged;

        /// <summary>
        /// Carries the check box's Checked value, set once in the constructor.
        /// </summary>
        public class CheckStateEventArgs : EventArgs
        {
            public readonly bool CheckState;

            public CheckStateEventArgs(bool state)
            {
                CheckState = state;
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Component Designer generated code
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CarrierControlHS));
			this.separatorLine5 = new SeparatorLine();
			this.panel1 = new Panel();
			this.m_chkEnablePressureFlow = new PropertyStepCheckBox();
			this.carrierColumn1 = new CarrierColumn();
			this.panel1.SuspendLayout();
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
			// carrierColumn1
			// 
			resources.ApplyResources(this.carrierColumn1, "carrierColumn1");
			this.carrierColumn1.Name = "carrierColumn1";
			// 
			// CarrierControlHS
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.carrierColumn1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.separatorLine5);
			this.Name = "CarrierControlHS";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
