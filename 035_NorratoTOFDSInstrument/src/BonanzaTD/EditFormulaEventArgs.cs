/*
 * Holds what an edit-formula click passes to its handlers: the XML state node being edited, a
 * dotted key naming the formula, the formula text to edit, and whether the editor should show
 * triggers. The constructors set every value once, and the properties only read them back.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Security.Principal;
using System.Xml.Schema;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    #region UI Events

    #region EditFormula

    public class EditFormulaEventArgs : EventArgs
    {
        private XmlNode m_stateNode;
        private string m_key;
        private string m_value;
        private bool m_ShowTriggers;

        public XmlNode StateNode
        {
            get { return m_stateNode; }
        }

        public string Key
        {
            get { return m_key; }
        }

        public string Value
        {
            get { return m_value; }
        }

        public bool ShowTriggers
        {
            get { return m_ShowTriggers; }
        }

        public EditFormulaEventArgs(XmlNode _stateNode, string _key, string _value, bool _showTriggers)
        {
            m_stateNode = _stateNode;
            m_key = _key;
            m_value = _value;
            m_ShowTriggers = _showTriggers;
        }

        /// <summary>
        /// ShowTriggers defaults to false, as the device and condition grids use it; the trigger
        /// grid calls the four-argument form with true.
        /// </summary>
        public EditFormulaEventArgs(XmlNode _stateNode, string _key, string _value)
            : this(_stateNode, _key, _value, false)
        {
        }
    }

    #endregion EditFormula

    #endregion
}
