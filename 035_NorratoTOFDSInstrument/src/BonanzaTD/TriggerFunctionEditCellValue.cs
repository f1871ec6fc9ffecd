/*
 * Wraps one named trigger of a state, meaning a formula plus a list of action strings, as a grid
 * cell value. The constructor loads both through ModeData. Value passes through one text in the
 * tooltip format: the getter builds "f(x) = formula; Actions: a1; a2; " and the setter parses that
 * format back, writes it with UpdateTriggerNode and raises FunctionDataChangedEvent. An empty
 * formula removes the trigger from the state.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// 
    /// </summary>
    internal class TriggerFunctionEditCellValue : FunctionCellValue
    {
        /// <summary>
        /// 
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

        /// <summary>
        /// 
        /// </summary>
        public string Formula;

        /// <summary>
        /// 
        /// </summary>
        public List<string> Actions;

        /// <summary>
        /// 
        /// </summary>
        public override string Text
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Building and parsing both use these markers, so changing one changes the format in both
        /// directions.
        /// </summary>
        static private string formulaIdentifier = "f(x) = ";
        static private string actionsIdentifier = "Actions: ";
        static private string formulaEnd = "; ";
        /// <summary>
        /// 
        /// </summary>
        public override string ToolTip
        {
            get
            {
                string result = null;

                // For example, formula "{T}>5" with actions "Heat( )" and "Next( )" gives "f(x) =
                // {T}>5; Actions: Heat( ); Next( ); ". Actions must not be null.
                result =
                    formulaIdentifier
                    + Formula
                    + formulaEnd
                    + actionsIdentifier;
                
                foreach (string action in this.Actions)
                {
                    result = result + action + formulaEnd;
                }

                return result;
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
                return this.ToolTip;
            }
            set
            {
                int i;

                string[] separators;
                separators = null;

                string[] lines;
                lines = null;

                // Text without "f(x) = " clears the formula and the actions, so UpdateNode deletes
                // the trigger.
                if (value.Contains(formulaIdentifier))
                {
                    // Without "; " after "f(x) = ", the formula runs to the end of the text. The formula is taken up to the
                    // first "; " in the whole text, so a formula containing "; " is cut there.
                    i = value.IndexOf(formulaIdentifier) + formulaIdentifier.Length;
                    int j = value.IndexOf(formulaEnd);
                    if (j < i)
                    {
                        j = value.Length;
                    }
                    Formula = value.Substring(i, j - i);


                    // Without "Actions: ", the existing actions are left unchanged.
                    if (value.Contains(actionsIdentifier))
                    {
                        i = value.IndexOf(actionsIdentifier) + actionsIdentifier.Length;
                        string s = value.Substring(i);

                        separators = new string[] { formulaEnd };
                        // Splitting "Heat( ); Next( ); " on "; " gives "Heat( )", "Next( )" and a
                        // trailing empty piece, which RemoveEmptyEntries drops.
                        lines = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);

                        if (Actions != null)
                        {
                            this.Actions.Clear();
                        }
                        else
                        {
                            this.Actions = new List<string>();
                        }

                        Actions.AddRange(lines);
                    }
                }
                else
                {
                    Formula = string.Empty;

                    if (Actions != null)
                    {
                        this.Actions.Clear();
                    }
                }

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
                // For example, state Prime with trigger Exit gives "Prime.Exit".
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
                // Always read-only. Edits reach the trigger through the function editor and the
                // Value setter.
                return true;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        #region PUBLIC METHODS
        public override string ToString()
        {
            string rv;

            // GetTriggerFormula returns an empty string when no formula is found, so a new cell
            // shows "N/A".
            if (Formula != string.Empty)
            {
                rv = "f(x)";
            }
            else
            {
                rv = "N/A";
            }

            return rv;
        }

        /// <summary>
        /// 
        /// </summary>
        public TriggerFunctionEditCellValue(XmlNode _stateNode, string _stateName, string _name)
        {
            this.StateNode = _stateNode;
            this.StateName = _stateName;
            this.Name = _name;
            // Both reads use the non-creating lookup, so building a cell does not add a Trigger to
            // the state.
            this.Formula = ModeData.Instance.GetTriggerFormula(StateNode, Name);
            this.Actions = ModeData.Instance.GetTriggerActions(StateNode, Name);
        }

        /// <summary>
        /// 
        /// </summary>
        #region PRIVATE METHODS
        private void UpdateNode()
        {
            // An empty Formula deletes the trigger node. Otherwise the node is created or rebuilt
            // from the current Formula and Actions.
            ModeData.Instance.UpdateTriggerNode(StateNode, Name, Formula, Actions);
            raise_FunctionDataChangedEvent(this, null);
        }
        #endregion
        #endregion
    }
}
