/*
 * A dialog for editing a custom pump gradient inside an edit session of an EditMethod. Initialize
 * must be called before the form is shown: it adds a rule that rejects a pump flow of zero or
 * less, builds the root editor component, hands it to the gradient component, enters the session
 * and begins the page. On an OK close the page is ended, and a failed result shows an error box
 * and cancels the close; otherwise, and after a successful end, the session is left.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Rules;
using Mivotor.Torrerix.Common.InstrumentMethod.Rules;
using Mivotor.Torrerix.Common.Symbols.Expressions;
using Mivotor.Torrerix.Help;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    public class CustomGradientForm : System.Windows.Forms.Form
    {
        public CustomGradientForm()
        {
			Icon = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.Properties.Resources.ChromLach;
			InitializeComponent();
			this.HelpRequested += new HelpEventHandler(CustomGradientForm_HelpRequested);
			// This is set after InitializeComponent because the designer code sets the same
			// property to true.
			m_GradientComponent.CanAddRemoveEquilibrationStage = false;
		}

		private void CustomGradientForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			m_HelpManager.DisplayTopicId(this, (HelpTopicId)11300600);
			hlpevent.Handled = true;
		}

        internal void Initialize(IPumpDescription pumpDescription, EditMethod method)
        {
			m_Method = method;
			// pumpDescription must be a PumpDescription, because CoPumpDescription is read
			// straight from the result of the as-cast.
			var pump = (pumpDescription as PumpDescription).CoPumpDescription;

			var root = method.CoEditMethod.Method.ConstraintVerifier.RootVerifier;
			pump.CreateRuleVerifier(root);
			// The predicate accepts only values above 0.0, so both a zero flow and a negative flow
			// get the resource error message.
			var cantBeZeroRule = new ValueRestrictionRule(pump.FlowProperty.Property, value => { return (value > 0.0); });
			cantBeZeroRule.ErrorMessage = Properties.Resources.SmartShutownCustomGradientFlowIsZero;
			root.Rules.Add(cantBeZeroRule);

			var factory = new ComponentFactory(method);
            m_RootComponent = factory.GetComponent(m_Method.CoEditMethod.RootComponent);

            m_GradientComponent.Initialize(pumpDescription, m_RootComponent);
            m_Method.CoEditMethod.SessionEnter();
            m_RootComponent.BeginPage();
        }

		private void CustomGradientForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancel and every other result skip EndPage and go straight to leaving the session.
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				var result = m_RootComponent.EndPage();
				if (result.Failed)
				{
					MessageBox.Show(this, result.ErrorMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Cancelling the close keeps the form open and the session entered, so
					// SessionLeave runs only on a later close that gets past this check.
					e.Cancel = true;
					return;
				}
			}

			m_Method.CoEditMethod.SessionLeave();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomGradientForm));
			this.m_ButtonOK = new System.Windows.Forms.Button();
			this.m_ButtonCancel = new System.Windows.Forms.Button();
			this.m_GradientComponent = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PumpGradientComponent();
			this.SuspendLayout();
			// 
			// m_ButtonOK
			// 
			resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
			this.m_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_ButtonOK.Name = "m_ButtonOK";
			this.m_ButtonOK.UseVisualStyleBackColor = true;
			// 
			// m_ButtonCancel
			// 
			resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
			this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_ButtonCancel.Name = "m_ButtonCancel";
			this.m_ButtonCancel.UseVisualStyleBackColor = true;
			// 
			// m_GradientComponent
			// 
			resources.ApplyResources(this.m_GradientComponent, "m_GradientComponent");
			this.m_GradientComponent.CanAddRemoveEquilibrationStage = true;
			this.m_GradientComponent.CreateDefaultGradient = false;
			this.m_GradientComponent.Name = "m_GradientComponent";
			// 
			// CustomGradientForm
			// 
			this.AcceptButton = this.m_ButtonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_GradientComponent);
			this.Controls.Add(this.m_ButtonCancel);
			this.Controls.Add(this.m_ButtonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomGradientForm";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CustomGradientForm_FormClosing);
			this.ResumeLayout(false);

        }
        #endregion

        private EditorComponent m_RootComponent = null;
		private EditMethod m_Method = null;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button m_ButtonOK;
		private System.Windows.Forms.Button m_ButtonCancel;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PumpGradientComponent m_GradientComponent;
		private HelpManager m_HelpManager = new HelpManager();
    }
}
