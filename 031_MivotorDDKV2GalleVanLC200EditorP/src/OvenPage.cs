/*
 * Oven settings page whose controls are all created by the designer. Three step text boxes and
 * three range labels are bound through SymbolPath to Temperature.Nominal, ReadyTempDelta and
 * EquilibrationTime, and each text box is paired with a range label on the same path. Initialize
 * only sets the help topic; no other code in the class touches the controls after construction.
 */
using System.Windows.Forms;
using System.ComponentModel;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;

namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn
{
    /// <summary>
    /// OvenPage
    /// </summary>
    public class OvenPage : UserControl, IInitPage
    {
        #region Constructor
        public OvenPage()
        {
            InitializeComponent();
        }
        #endregion

        #region IInitPage Implementation
        /// <summary>
        /// This is an explicit interface implementation, so it can be called only through an
        /// IInitPage reference. The cast throws InvalidCastException if the page does not also
        /// implement IPageHelpSupport.
        /// </summary>
        void IInitPage.Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId = 
				Mivotor.Torrerix.Help.HelpTopicId.Pe_Lc200_Editor_Oven;
        }
        #endregion

        #region Implementation of disposable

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
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OvenPage));
            this.laRangeTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.laRangeReadyTempDelta = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.teboTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.teboReadyTempDelta = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.laTemperature = new System.Windows.Forms.Label();
            this.laMaxDeviation = new System.Windows.Forms.Label();
            this.laEquilibrationTime = new System.Windows.Forms.Label();
            this.teboEquilibrationTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.laRangeEquilibrationTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.SuspendLayout();
            // 
            // laRangeTemperature
            // 
            resources.ApplyResources(this.laRangeTemperature, "laRangeTemperature");
            this.laRangeTemperature.Name = "laRangeTemperature";
            this.laRangeTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // laRangeReadyTempDelta
            // 
            resources.ApplyResources(this.laRangeReadyTempDelta, "laRangeReadyTempDelta");
            this.laRangeReadyTempDelta.Name = "laRangeReadyTempDelta";
            this.laRangeReadyTempDelta.SymbolPath = "ReadyTempDelta";
            // 
            // teboTemperature
            // 
            resources.ApplyResources(this.teboTemperature, "teboTemperature");
            this.teboTemperature.Name = "teboTemperature";
            this.teboTemperature.SymbolPath = "Temperature.Nominal";
            // 
            // teboReadyTempDelta
            // 
            resources.ApplyResources(this.teboReadyTempDelta, "teboReadyTempDelta");
            this.teboReadyTempDelta.Name = "teboReadyTempDelta";
            this.teboReadyTempDelta.SymbolPath = "ReadyTempDelta";
            // 
            // laTemperature
            // 
            resources.ApplyResources(this.laTemperature, "laTemperature");
            this.laTemperature.Name = "laTemperature";
            // 
            // laMaxDeviation
            // 
            resources.ApplyResources(this.laMaxDeviation, "laMaxDeviation");
            this.laMaxDeviation.Name = "laMaxDeviation";
            // 
            // laEquilibrationTime
            // 
            resources.ApplyResources(this.laEquilibrationTime, "laEquilibrationTime");
            this.laEquilibrationTime.Name = "laEquilibrationTime";
            // 
            // teboEquilibrationTime
            // 
            resources.ApplyResources(this.teboEquilibrationTime, "teboEquilibrationTime");
            this.teboEquilibrationTime.Name = "teboEquilibrationTime";
            this.teboEquilibrationTime.SymbolPath = "EquilibrationTime";
            // 
            // laRangeEquilibrationTime
            // 
            resources.ApplyResources(this.laRangeEquilibrationTime, "laRangeEquilibrationTime");
            this.laRangeEquilibrationTime.Name = "laRangeEquilibrationTime";
            this.laRangeEquilibrationTime.SymbolPath = "EquilibrationTime";
            // 
            // OvenPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.laEquilibrationTime);
            this.Controls.Add(this.teboEquilibrationTime);
            this.Controls.Add(this.laRangeEquilibrationTime);
            this.Controls.Add(this.laMaxDeviation);
            this.Controls.Add(this.laTemperature);
            this.Controls.Add(this.teboReadyTempDelta);
            this.Controls.Add(this.teboTemperature);
            this.Controls.Add(this.laRangeReadyTempDelta);
            this.Controls.Add(this.laRangeTemperature);
            this.Name = "OvenPage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Member Variables
        private IContainer components = null;
        #region Oven Page Controls
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel laRangeTemperature;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel laRangeReadyTempDelta;
        /// <summary>
        /// Each step text box shares its SymbolPath with a range label; changing one path without
        /// the other would make the pair show different properties.
        /// </summary>
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboTemperature;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboReadyTempDelta;
        private System.Windows.Forms.Label laTemperature;
        private System.Windows.Forms.Label laMaxDeviation;
        private System.Windows.Forms.Label laEquilibrationTime;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox teboEquilibrationTime;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel laRangeEquilibrationTime;
        #endregion
        #endregion

    }//class
}
