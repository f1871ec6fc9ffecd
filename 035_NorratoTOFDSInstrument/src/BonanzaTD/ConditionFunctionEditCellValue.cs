/*
 * Wraps the "Entry" condition of one state as a grid cell value. The constructor reads the
 * condition text through ModeData, and every assignment to Value writes it back with
 * UpdateConditionNode and then raises FunctionDataChangedEvent. The cell is always read-only and
 * shows "Entry" when a formula is present or "N/A" when it is empty, while the tooltip shows the
 * formula itself.
 */
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// 
    /// </summary>
    internal class ConditionFunctionEditCellValue : FunctionCellValue
    {

        /// <summary>
        /// The XmlElement for the state.
        /// </summary>
        public XmlNode StateNode;

        /// <summary>
        /// 
        /// </summary>
        public string Name;

        /// <summary>
        /// 
        /// </summary>
        public string StateName;

        private string m_value;

        /// <summary>
        /// Kept private so that every instance gets its state node, state name and initial value
        /// from the public constructor.
        /// </summary>
        private ConditionFunctionEditCellValue()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        #region PUBLIC METHODS
        public ConditionFunctionEditCellValue(string _stateName, XmlNode _stateNode)
        {
            StateNode = _stateNode;
            StateName = _stateName;
            // The name is fixed, so each instance addresses the Conditions element named Entry and
            // builds its Key from it.
            Name = "Entry";
            // Reading never creates a node: a missing condition or a null state node gives an
            // empty string, so the cell shows "N/A".
            m_value = ModeData.Instance.GetConditionValue(StateNode, Name);
        }

        private void UpdateNode()
        {
            // GetConditionNode creates a missing Conditions element, so even assigning an empty
            // value leaves an Entry element with empty text in the state.
            ModeData.Instance.UpdateConditionNode(StateNode, Name, m_value);
            raise_FunctionDataChangedEvent(this, null);
        }

        /// <summary>
        /// 
        /// </summary>
        public override string ToString()
        {
            string result;

            if (string.IsNullOrEmpty(m_value))
            {
                result = "N/A";
            }
            else
            {
                // The condition name is shown here, not the formula, which only appears in the
                // tooltip.
                result = Name;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Text value displayed in DataGridView's cell where this ComponentCommand is being edited
        /// </summary>
        public override string Text
        {
            get
            {
                string text = ToString();
                return text;
            }
        }

        /// <summary>
        /// ToolTip text displayed when mouse is over DataGridView's cell where this ComponentCommand is contained.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                string toolTip;
                // The prefix is always added, so an empty condition shows just "f(x) = ".
                toolTip = "f(x) = " + m_value;
                return toolTip;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        #region REIMPLEMENTED METHODS
        public override string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
                UpdateNode();
            }
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        public override string Key
        {
            get
            {
                // For example, a state named Prime gives "Prime.Entry". A null StateName gives
                // ".Entry".
                string key = this.StateName + "." + this.Name;
                return key;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool FunctionEditable
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool ReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Always read-only. Because FunctionEditable is true, changes can only be made
                // through the embedded function editor.
                return true;
            }
        }
    }
}
