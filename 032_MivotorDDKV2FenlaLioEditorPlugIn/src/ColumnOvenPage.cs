/*
 * Shows the column oven temperature settings inside the instrument method editor. The constructor
 * builds the designer-made controls, and the host then calls Initialize with the page and edit
 * method. Initialize keeps both, sets the page's help topic, lets the temperature-control checkbox
 * drive the other controls' enabled state, and adds a rule that the nominal temperature stays
 * below the upper limit.
 */
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    /// <summary>
    /// This page allows the user to control the column oven temperature.
    /// </summary>
    internal partial class ColumnOvenPage : UserControl, IInitPage
    {
        #region Variables

        /// <summary>
        /// Help topic id cast from a plain integer and handed to the page in Initialize.
        /// </summary>
        private const HelpTopicId ColumnOvenHelpTopic = (HelpTopicId)16200600;

        /// <summary>
        /// Set by Initialize and null until it runs.
        /// </summary>
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        #endregion Variables

        public ColumnOvenPage()
        {
            // Must run before Initialize, which reads the Controller of the designer-made
            // controls.
            InitializeComponent();
        }

        #region IInitPage implementation

        /// <summary>
        /// Initializes the page instance.
        /// </summary>
        /// <param name="page">The page instance.</param>
        /// <param name="editMethod">The current edit method.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;
          ((IPageHelpSupport)page).TopicId = ColumnOvenHelpTopic;

            // Enable/disable controls according to the 'TempCtrl' property.
            new EnableController(page.Component, (PropertyStepController)m_CheckBoxTempCtrl.Controller)
            {
                // Holds the label, text box and range label for both temperatures; the checkbox
                // that drives them is left out of the list.
                ControlledItems =
                {
                    m_LabelTempNominal,
                    m_TextBoxTempNominal,
                    m_RangeTempNominal,
                    m_LabelTempUpperLimit,
                    m_TextBoxTempUpperLimit,
                    m_RangeTempUpperLimit
                }
            };

            // Add constraint: Temperature.Nominal must be lower than Temperature.UpperLimit
            new BinaryConstraintController(
                page.Component,
                page.Component.Symbol,
                (PropertyStepController)m_TextBoxTempNominal.Controller,
                (PropertyStepController)m_TextBoxTempUpperLimit.Controller)
            {
                // The nominal controller is passed before the upper-limit one, so the lower-than
                // check compares nominal against upper limit; its error text comes from the
                // project resources.
                Constraints =
                {
                    new BinaryConstraint(
                        BinaryConstraintController.LowerThanConstraint,
                        Properties.Resources.ErrorTemperatureLimit)
                }
            };
        }
        #endregion
    }
}
