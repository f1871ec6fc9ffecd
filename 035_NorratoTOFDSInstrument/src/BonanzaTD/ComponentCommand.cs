using System;
using System.Collections.Generic;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    // All values are temporarily stored in string format in class members and are
    // written to the command node of the Process Definition in XML format.
    public class ComponentCommand : FunctionCellValue, IEquatable<ComponentCommand>, IComparable<ComponentCommand>, IComparer<ComponentCommand>
    {
        /// <summary>
        /// 
        /// </summary>
        public string StateName;

        /// <summary>
        /// 
        /// </summary>
        public string Device;

        /// <summary>
        /// 
        /// </summary>
        public string Component;

        /// <summary>
        /// 
        /// </summary>
        public string Command;

        /// <summary>
        /// The XmlNode for the corresponding State in the Process Definition.
        /// </summary>
        public XmlNode StateNode;

        /// <summary>
        /// 
        /// </summary>
        public XmlNode CommandNode;

        /// <summary>
        /// If this ComponentCommand is being used in a DataGridView, then this is the 
        /// index of the column where it occurs.
        /// </summary>
        public int ColumnIndex;

        private string m_type;

        private ComponentTypeGroup m_typeGroup;

        private string m_value;

        private bool m_function;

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
                // We may have a case where this.Function is true but this.Value is empty.
                if (Function == true)
                    toolTip = "f(x) = " + Value;
                else
                    toolTip = string.Empty;
              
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
                // Function is recomputed before UpdateNode so the type attribute written matches
                // the new text. Every assignment writes to the XML and raises the change event,
                // even when the value is unchanged.
                m_value = value;
                Function = ModeData.IsFunction(value);
            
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
                string key;

                // Empty without a state name. Otherwise, for example, state "Hold", device "D1",
                // component "C1" and command "Temp" give "Hold.D1.C1.Temp".
                if (string.IsNullOrEmpty(StateName))
                {
                    key = string.Empty;
                }
                else
                {
                    key =
                        this.StateName + "."
                        + this.Device + "."
                        + this.Component + "."
                        + this.Command;
                }

                return key;
            }
        }

        /// <summary>
        /// Allows DataGridView's cell, where this ComponentCommand has been added to,
        /// to display an embedded function editor making editing of this ComponentCommand
        /// easier if it has a function (as opposed to a value).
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
                // Make the associated DataGridView cell read only if this function is true
                // as otherwise user could press buttons to edit the value of this ComponentCommand 
                // and by editing such value "force" it from function to value,
                // so that the original process definition might be lost.
                return Function;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool Function
        {
             [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
             get
            {
                return m_function;
            }
             [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
             set
            {
                m_function = value;
            }
        }

        #region REIMPLEMENTED METHODS
        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                // SetTypeGroup searches the text, so Type must not be set to null.
                m_type = value;
                SetTypeGroup();
            }
        }
        #endregion

        /// <summary>
        /// Type of component states
        /// trap hold, to cool, to temp, cooling	-> heated zone
        /// trap mode
        /// desorb mode
        /// valve position
        /// </summary>
        public ComponentTypeGroup TypeGroup
        {
            get
            {
                return m_typeGroup;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string ToString()
        {
            string result;
            if (this.Function == true)
            {
                result = "f(x)";
            }
            else
            {
                // An empty value is shown as "N/A" so that an undefined value
                // does not appear as an empty cell in the GUI.
                if (this.Value != string.Empty)
                {
                    result = this.Value;
                }
                else
                {
                    result = "N/A";
                }
            }
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        public ComponentCommand()
        {
            this.Function = false;
        }

        /// <summary>
        /// This method is called by the DataGridView control to determine
        /// if a value in a cell is equal to another value, and in additional
        /// to determine if unsaved changes occured in DataGridView after
        /// CellEndEdit.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ComponentCommand commandObj = obj as ComponentCommand;
            if ((object)commandObj == null)
            {
                return false;
            }
            else
            {
                return Equals(commandObj);
            }
        }

        /// <summary>
        /// It is required to implement IEquatable's .Equals(ComponentCommand) since
        /// in method:
        /// ModeData.Instance.DevicesComponentCommandList.FirstIndexOf(  )
        /// types must be checked, and these are ComponentCommands.
        /// This method however is also required for cases where we
        /// compare values of ObjectA type to values of ComponentCommand type,
        /// which is important in cases such as:
        /// EquipmentStatePanel.PopulateFunctionEditor(  )
        /// and is also used for the case where there is an intended change
        /// to the DataGridView and we detect if anything has changed.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool Equals(ComponentCommand other)
        {
            // Equality uses only device, component, command and type. StateName, Value, Function
            // and CommandNode are ignored, so the same command in two states compares equal.
            bool result;

            // The overloaded == sends a null operand to object.Equals, so this check does not
            // recurse into Equals.
            if (other == (ComponentCommand)null)
            {
                result = false;
            }
            else if (this.Device != other.Device)
            {
                result = false;
            }
            else if (this.Component != other.Component)
            {
                result = false;
            }
            else if (this.Command != other.Command)
            {
                result = false;
            }
            else if (this.Type != other.Type)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;

        }

        /// <summary>
        /// For comparing ComponentCommand objects (for example in
        /// method  PopulateFunctionEditor(  )
        /// </summary>
        /// <param name="command1"></param>
        /// <param name="command2"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator ==(ComponentCommand command1, ComponentCommand command2)
        {
            bool result;
            // With either side null, object.Equals gives true only when both are null.
            if (((object)command1 == null) || ((object)command2 == null))
            {
                result = object.Equals(command1, command2);
            }
            else
            {
                result = command1.Equals(command2);
            }
            return result;
        }

        /// <summary>
        /// For comparing ComponentCommand objects (for example in 
        /// method PopulateFunctionEditor(  )
        /// </summary>
        /// <param name="command1"></param>
        /// <param name="command2"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator !=(ComponentCommand command1, ComponentCommand command2)
        {
            bool result;
            if (((object)command1 == null) || ((object)command2 == null))
            {
                result = !object.Equals(command1, command2);
            }
            else
            {
                result = !command1.Equals(command2);
            }
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual int Compare(ComponentCommand x, ComponentCommand y)
        {
            int result;

            // A null command sorts after any command.
            if (x == (ComponentCommand)null && y == (ComponentCommand)null)
            {
                result = 0;
            }
            else if (x == (ComponentCommand)null)
            {
                result = 1;
            }
            else if (y == (ComponentCommand)null)
            {
                result = -1;
            }
            else
            {
                int i;
                // Uses the same four fields as Equals, in device, component, command, type order.
                // string.CompareTo is culture-sensitive, and a null field on x throws.
                i = x.Device.CompareTo(y.Device);
                if (i != 0)
                {
                    result = i;
                }
                else
                {
                    i = x.Component.CompareTo(y.Component);
                    if (i != 0)
                    {
                        result = i;
                    }
                    else
                    {
                        i = x.Command.CompareTo(y.Command);
                        if (i != 0)
                        {
                            result = i;
                        }
                        else
                        {
                            i = x.Type.CompareTo(y.Type);
                            result = i;
                        }
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// 
        /// </summary>
        public virtual int CompareTo(ComponentCommand other)
        {
            // List.Sort in ModeData.CreateDeviceCommands orders the list through this method.
            return Compare(this, other);

        }

        /// <summary>
        /// Creates a copy of this instance, but does not set
        /// the columnIndex or stateName and the command 
        /// XmlNode is still the same object.
        /// </summary>
        public ComponentCommand Clone()
        {
            ComponentCommand clone = null;

            clone = new ComponentCommand();
            clone.Device = this.Device;
            clone.Component = this.Component;
            clone.Command = this.Command;
            clone.Type = this.Type;
            // The clone shares this XmlNode, so assigning Value below writes into the same node as
            // the original.
            clone.CommandNode = this.CommandNode;
            clone.Function = Function;
            // Runs last. It recomputes Function from the text, replacing the line above, and
            // raises FunctionDataChangedEvent for the clone.
            clone.Value = Value;

            return clone;
        }

        /// <summary>
        /// 
        /// </summary>
        #region PRIVATE METHODS
        private void SetTypeGroup()
        {
            // Case-sensitive substring tests. Valve is checked first, so a type containing both
            // words groups as Valve.
            if (m_type.Contains("Valve"))
            {
                m_typeGroup = ComponentTypeGroup.Valve;
            }
            else if (m_type.Contains("Zone"))
            {
                m_typeGroup = ComponentTypeGroup.HeatedZone;
            }
            else
            {
                m_typeGroup = ComponentTypeGroup.Other;
            }
            
        }

        /// <summary>
        /// 
        /// </summary>
        /// 
        private void UpdateNode()
        { 
            int i;
            XmlNode funcNode = null;
            // Without a node, the command path is copied from the device setup into StateNode. It
            // stays null if StateNode is null or the setup lacks that path; then nothing is
            // written and no event is raised.
            if (null == CommandNode)
            {
                this.CommandNode = ModeData.Instance.CreateCommandNode(StateNode, Device, Component, Command);
            }

            if (null != CommandNode)
            {
                // Keeps type="function" on the node exactly when Function is true.
                funcNode = CommandNode.Attributes.GetNamedItem("type");
                if (null != funcNode)
                {
                    if (this.Function)
                    {
                        funcNode.Value = "function";
                    }
                    else
                    {
                        CommandNode.Attributes.RemoveNamedItem("type");
                    }
                }
                else
                {
                    if (this.Function)
                    {
                        CommandNode.Attributes.SetNamedItem(CommandNode.OwnerDocument.CreateAttribute("type")).Value = "function";
                    }
                }


                // Only text children are removed; element children remain. i steps back because a
                // removal shifts later children down. With [text, Element, text], removing index 0
                // moves Element to 0, which is then checked again.
                for (i = 0; i < CommandNode.ChildNodes.Count; i++)
                {
                    if (CommandNode.ChildNodes[i].NodeType == XmlNodeType.Text)
                    {
                        XmlNode node = CommandNode.ChildNodes[i];
                        CommandNode.RemoveChild(node);
                        i = i - 1;
                    }
                }

                // The single new text node goes after any remaining element children.
                CommandNode.AppendChild(CommandNode.OwnerDocument.CreateTextNode(this.Value));
                raise_FunctionDataChangedEvent(this, null);
            }
        }
        #endregion
    }
}
