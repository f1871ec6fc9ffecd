/*
 * Read-only row-header cell value that shows a state's caption. Text, ToolTip, Key and ToString
 * all return that caption, and setting Value renames the StateHolder it wraps.
 */
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    internal class StateRowHeaderCellValue : UserInterface.DataGridViewControls.FunctionEditCellValue
    {
        private string m_value;
        private StateHolder m_stateHolder;

        public override string Text
        {
            get { return m_value; }
        }

        public override string ToolTip
        {
            get { return m_value; }
        }

        public override string Value
        {
            get
            {
                return m_value;
            }
            set
            {                
                // Null or empty text is ignored, so the header cannot rename a state to blank.
                if (!string.IsNullOrEmpty(value))
                {
                    m_value = value;
                    if (m_stateHolder != null)
                    {
                        m_stateHolder.Caption = value;
                    }
                }
            }
        }

        public override string Key
        {
            get { return m_value; }
        }

        /// <summary>
        /// Reports the header cell as neither formula-editable nor directly editable.
        /// </summary>
        public override bool FunctionEditable
        {
            get { return false; }
        }

        public override bool ReadOnly
        {
            get { return true; }
        }
        
        public override string ToString()
        {
            return m_value;
        }

        /// <summary>
        /// The private constructor forces every instance to be built around a StateHolder.
        /// </summary>
        private StateRowHeaderCellValue() //Enforced parameterized constructor
        {
        }

        public StateRowHeaderCellValue(StateHolder _stateHolder)
        {
            m_stateHolder = _stateHolder;
            // The caption is copied once, so later changes to the holder's Caption appear only
            // when PopulateGrid builds a new header value.
            m_value = _stateHolder.Caption;
        }

    }
}
