using System.Windows.Forms;
using System.ComponentModel;

namespace Norrato.TOFDS.UserInterface.DataGridViewControls
{
    /// <summary>
    /// A User control wrapper for the DataGridViewSpreadsheet.
    /// </summary>
    public class SpreadSheet : UserControl
    {
        /// <summary>
        /// subcomponents of this form
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Constructor
        /// </summary>
        public SpreadSheet()
        {
            // This sets up only an empty component container. No grid or child control is created
            // here.
            InitializeComponent();
        }

        /// <summary>
        /// destructor
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// initialises the components of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
