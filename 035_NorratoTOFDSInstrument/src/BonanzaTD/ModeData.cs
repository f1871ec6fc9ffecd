/*
 * Holds one shared view of the loaded method XML and the device setup, and provides the XPath
 * helpers through which the cell values read and edit state nodes. A state node is expected to be
 * an element with a "State" child that holds Device, Conditions and Triggers children. Assigning
 * DevicesNode rebuilds a sorted list of ComponentCommand objects from the setup. CreateCommandNode
 * copies missing Device, Component and command elements from the setup into a state when they are
 * needed. Global triggers are parsed lazily from MethodDocument and cached until
 * ClearGlobalTriggers runs. All access goes through the lazily created Instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// (Only one ModeData object exists when a method is loaded from XML.)
    /// </summary>
    public class ModeData
    {
        /// <summary>
        /// A reference to the only ModeData object exists. (Singleton)
        /// </summary>
        private static ModeData instance;

        /// <summary>
        /// Current state of the devices
        /// </summary>
        public static XmlNode CurrentState;

        /// <summary>
        /// Provides a reference to the only ModeData object that exists. (Singleton Design Pattern)
        /// </summary>
        public static ModeData Instance
        {
            get
            {
                // The instance is created on first access. The private constructors leave every
                // field null, so MethodDocument and DevicesNode must be assigned before the
                // helpers that depend on them are used.
                if (instance == null)
                {
                    instance = new ModeData();
                }

                return instance;
            }
        }

        /// <summary>
        /// Any non-empty text that double.TryParse cannot read with the current culture counts as a
        /// function formula. For example, "12.5" gives false, "{Temp}*2" gives true, and null or
        /// empty gives false.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool IsFunction(string _value)
        {
            bool isKnownFunction = false;

            if (!string.IsNullOrEmpty(_value))
            {
                double dummy = 0.0f;
                if (double.TryParse(_value, out dummy))
                {
                    isKnownFunction = false;
                }
                else
                {
                    isKnownFunction = true;
                }
            }

            return isKnownFunction;
        }

        /// <summary>
        /// The current method.
        /// </summary>
        private XmlDocument m_MethodDocument;

        /// <summary>
        /// The current method.
        /// </summary>
        public XmlDocument MethodDocument
        {
            get
            {
                return m_MethodDocument;
            }

            set
            {
                // Replacing the document does not reset the cached GlobalTriggers. Call
                // ClearGlobalTriggers so that the next read parses the new document.
                m_MethodDocument = value;
            }
        }

        /// <summary>
        /// The current device setup.
        /// </summary>
        private XmlNode m_devicesNode;

        /// <summary>
        /// The current device setup.
        /// </summary>
        public XmlNode DevicesNode
        {
            get
            {
                return m_devicesNode;
            }
            
            set
            { 
                m_devicesNode = value;
                // Each assignment throws away and rebuilds DevicesComponentCommandList. Assigning
                // null leaves an empty list.
                CreateDeviceCommands();
            }
        }

        /// <summary>
        /// A copy of the device setup in the form of a state.
        /// </summary>
        public XmlNode DefaultState
        {
            get
            {
                string state = null;
                XmlDocument doc = null;
                // The setup is serialized and parsed again into a new XmlDocument, so the returned
                // node is detached and editing it does not change DevicesNode. DevicesNode must
                // not be null here.
                state = DevicesNode.OuterXml;
                if( state.StartsWith("<XML>", StringComparison.InvariantCultureIgnoreCase) 
                    && state.EndsWith("</XML>", StringComparison.InvariantCultureIgnoreCase) )
                {
                    // Strips a surrounding "<XML>" of 5 characters and "</XML>" of 6 characters,
                    // compared case-insensitively. For example, "<XML><Device/></XML>" has 20
                    // characters and gives Substring(5, 9) = "<Device/>". A root element with
                    // attributes does not match, and in that case it is wrapped whole.
                    state = state.Substring(5, state.Length - 11);
                }

                // Wraps the devices in the Step/State shape that the other helpers query through
                // "State/...", so the result can be passed anywhere a state node is expected.
                state = "<Step name=\"untitled\"><State>" + state + "</State></Step>";
                doc = new XmlDocument();
                doc.LoadXml(state);
                // The string has no declaration, so FirstChild is the Step element.
                XmlNode stateNode = doc.FirstChild;
                return stateNode;
            }
        }

        private List<ComponentCommand> m_devicesComponentCommandList;

        public List<ComponentCommand> DevicesComponentCommandList
        {
            get
            {
                // Null until DevicesNode is first assigned. After that it is the list built by the
                // most recent assignment.
                return m_devicesComponentCommandList;
            }
        }

        private List<TriggerDefinition> m_GlobalTriggers;

        public List<TriggerDefinition> GlobalTriggers
        {
            get
            {
                int i;
                              
                XmlNodeList nodes = null;
                // Parses only once, when the cache is null and a document is loaded. Before
                // MethodDocument is set, this returns null.
                if (m_MethodDocument != null && m_GlobalTriggers == null)
                {
                    m_GlobalTriggers = new List<TriggerDefinition>();
                    // The path is relative to the document's first child, so Method must sit
                    // directly under that node.
                    nodes = m_MethodDocument.FirstChild.SelectNodes("Method/Triggers/Trigger");
                    for (i = 0; i < nodes.Count; i++)
                    {
                        m_GlobalTriggers.Add(new TriggerDefinition(nodes[i]));
                    }
                }

                return m_GlobalTriggers;
            }

            set
            {
                // Replaces the cache directly. Assigning null has the same effect as
                // ClearGlobalTriggers.
                m_GlobalTriggers = value;
            }
        }

        /// <summary>
        /// Makes sure the state holds the Device/Component/command path for the given names by
        /// copying each missing level from DevicesNode. It then returns the command element inside
        /// the state, or null when the state is null or the setup has no such command.
        /// ComponentCommand calls it when it has no CommandNode yet.
        /// </summary>
        public XmlNode CreateCommandNode(XmlNode _stateNode, string _device, string _component, string _command)
        {
            XmlNode command = null;
            XmlNode commandNode = null;
            XmlNode componentNode = null;
            XmlNode deviceNode = null;
            XmlNode result = null;

            componentNode = null;
            commandNode = null;
            deviceNode = null;

            if (_stateNode != null)
            {
                // DevicesNode must be set. It is only read here, never modified.
                command = DevicesNode;

                // device node is missing.
                if (null == _stateNode.SelectSingleNode("State/Device[@name ='" + _device + "']"))
                {
                    // Copying a missing device imports its whole subtree, including components and
                    // commands, so the two checks that follow then find their nodes and add
                    // nothing.
                    deviceNode = command.SelectSingleNode("Device[@name ='" + _device + "']");
                    if (deviceNode != null)
                    {
                        AppendNode(_stateNode.SelectSingleNode("State"), deviceNode);
                    }
                }

                // component node is missing
                if (null == _stateNode.SelectSingleNode("State/Device[@name ='" + _device + "']/Component[@name = '" + _component + "']"))
                {
                    // A missing component inside an existing device is handled one level down in
                    // the same way, together with all of its commands.
                    componentNode = command.SelectSingleNode("Device[@name ='" + _device + "']/Component[@name = '" + _component + "']");
                    if (componentNode != null)
                    {
                        AppendNode(_stateNode.SelectSingleNode("State/Device[@name ='" + _device + "']"), componentNode);
                    }
                }

                // command node is missing.
                if (null == _stateNode.SelectSingleNode("State/Device[@name ='" + _device + "']/Component[@name = '" + _component + "']/" + _command))
                {
                    // The command name is used as an element name in the path, not as a name
                    // attribute.
                    commandNode = command.SelectSingleNode("Device[@name ='" + _device + "']/Component[@name = '" + _component + "']/" + _command);
                    if (commandNode != null)
                    {
                        AppendNode(_stateNode.SelectSingleNode("State/Device[@name ='" + _device + "']/Component[@name = '" + _component + "']"), commandNode);
                    }
                }

                // The state is queried again instead of returning the appended copy. An existing
                // node is therefore returned unchanged, and a newly added copy is returned when
                // one was just made.
                result = _stateNode.SelectSingleNode("State/Device[@name ='" + _device + "']/Component[@name = '" + _component + "']/" + _command);
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// (Creates the condition node if it cannot be found.)
        /// </summary>
        /// <param name="_stateNode"></param>
        /// <param name="_conditionName"></param>
        /// <returns></returns>
        public XmlNode GetConditionNode(XmlNode _stateNode, string _conditionName)
        {
            XmlNode conditionNode = null;

            conditionNode = null;

            if (_stateNode != null)
            {
                // Finds a Conditions element by its name attribute. If none exists, a new empty
                // one with that name is appended to the State child, which must exist.
                conditionNode = _stateNode.SelectSingleNode("State/Conditions[@name ='" + _conditionName + "']");
                if (null == conditionNode)
                {
                    conditionNode = _stateNode.SelectSingleNode("State").AppendChild(_stateNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Conditions", ""));

                    if (null != conditionNode)
                    {
                        conditionNode.Attributes.SetNamedItem(conditionNode.OwnerDocument.CreateAttribute("name")).Value = _conditionName;
                    }
                }
            }

            return conditionNode;
        }

        /// <summary>
        /// (Returns an empty string if the condition node cannot be found.)
        /// </summary>
        /// <param name="_stateNode"></param>
        /// <param name="_conditionName"></param>
        /// <returns></returns>
        public string GetConditionValue(XmlNode _stateNode, string _conditionName)
        {
            XmlNode conditionNode = null;
            string value;

            if (_stateNode != null)
            {
                conditionNode = _stateNode.SelectSingleNode("State/Conditions[@name ='" + _conditionName + "']");
                if (conditionNode != null)
                {
                    // InnerText joins all text below the node, so a formula split over several
                    // text nodes comes back as one string.
                    value = conditionNode.InnerText;
                }
                else
                {
                    value = string.Empty;
                }
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }

        public void UpdateConditionNode(XmlNode _stateNode, string _conditionName, string _formula)
        {
            int i;
            int last;
            XmlNode conditionNode = null;

            // Goes through GetConditionNode, so a missing condition is created before it is
            // written.
            conditionNode = Instance.GetConditionNode(_stateNode, _conditionName);
            if( conditionNode != null )
            {
                // The count is read once because each RemoveChild shrinks the live ChildNodes
                // list. Removing FirstChild that many times empties the node.
                last = conditionNode.ChildNodes.Count;
                for (i = 0; i < last; i++)
                {
                    conditionNode.RemoveChild(conditionNode.FirstChild);
                }

                // The formula is stored as a single text node, even when it is empty.
                conditionNode.AppendChild(conditionNode.OwnerDocument.CreateTextNode(_formula));
            }
        }

        /// <summary>
        /// (Returns null if the node cannot be found.)
        /// </summary>
        /// <param name="_stateNode"></param>
        /// <param name="_triggerName"></param>
        /// <returns></returns>
        public XmlNode GetTriggerNode(XmlNode _stateNode, string _triggerName)
        {
            // Never creates a node, so readers such as GetTriggerFormula and GetTriggerActions
            // leave the document unchanged.
            return GetTriggerNode(_stateNode, _triggerName, false);
        }

        /// <summary>
        /// (Returns null if the node cannot be found or created.)
        /// </summary>
        /// <param name="_stateNode"></param>
        /// <param name="_triggerName"></param>
        /// <param name="create"></param>
        /// <returns></returns>
        public XmlNode GetTriggerNode(XmlNode _stateNode, string _triggerName, bool create)
        {
            XmlNode triggerNode = null;
            triggerNode = null;

            if (_stateNode != null)
            {
                triggerNode = _stateNode.SelectSingleNode("State/Triggers/Trigger[@name ='" + _triggerName + "']");
                // Creating a node needs create set to true and an existing State child. The
                // Triggers container is added first if it is absent, then a new Trigger that
                // carries only the name attribute.
                if (null == triggerNode && create)
                {
                    if (null == _stateNode.SelectSingleNode("State/Triggers"))
                    {
                        _stateNode.SelectSingleNode("State").AppendChild(_stateNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Triggers", ""));
                    }

                    triggerNode = _stateNode.SelectSingleNode("State/Triggers").AppendChild(_stateNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Trigger", ""));

                    if (null != triggerNode)
                    {
                        triggerNode.Attributes.SetNamedItem(_stateNode.OwnerDocument.CreateAttribute("name")).Value = _triggerName;
                    }
                }
            }

            return triggerNode;
        }

        /// <summary>
        /// (Returns an empty string if the formula cannot be found.)
        /// </summary>
        /// <param name="_stateNode"></param>
        /// <param name="_triggerName"></param>
        /// <returns></returns>
        public string GetTriggerFormula(XmlNode _stateNode, string _triggerName)
        {
            XmlNode formulaNode = null;
            XmlNode triggerNode = null;
            formulaNode = null;

            if (_stateNode != null)
            {
                triggerNode = GetTriggerNode(_stateNode, _triggerName);
                if (triggerNode != null)
                {
                    // Only the first Formula child is read.
                    formulaNode = triggerNode.SelectSingleNode("Formula");
                    if (null != formulaNode)
                    {
                        return formulaNode.InnerText;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// (Returns an empty list if the formula or action cannot be found.)
        /// </summary>
        /// <param name="_stateNode"></param>
        /// <param name="_triggerName"></param>
        /// <returns></returns>
        public List<string> GetTriggerActions(XmlNode _stateNode, string _triggerName)
        {
            int i;
            XmlNodeList actionNodes;
            XmlNode triggerNode;

            List<string> result = null;

            triggerNode = null;
            actionNodes = null;

            result = new List<string>();

            if (_stateNode != null)
            {
                triggerNode = GetTriggerNode(_stateNode, _triggerName);
                if (triggerNode != null)
                {
                    // Returns a new list of the Action texts in document order. Callers may change
                    // it without touching the XML.
                    actionNodes = triggerNode.SelectNodes("Action");
                    for (i = 0; i < actionNodes.Count; i++)
                    {
                        result.Add(actionNodes[i].InnerText);
                    }
                }
            }

            return result;
        }

        public string GetTriggerName(XmlNode _triggerNode)
        {
            XmlNode triggerNameNode = null;

            if (_triggerNode != null)
            {
                // Reads the Trigger's name attribute. A missing node or attribute gives an empty
                // string.
                triggerNameNode = _triggerNode.Attributes.GetNamedItem("name");
                if (null != triggerNameNode)
                {
                    return triggerNameNode.Value;
                }
            }

            return string.Empty;
        }

        public List<TriggerDefinition> GetTriggerDefinitions(XmlNode _stateNode)
        {
            TriggerDefinition triggerDefinition;
            List<TriggerDefinition> result = null;
            XmlNodeList triggerNodes = null;

            triggerDefinition = null;

            result = new List<TriggerDefinition>();

            if (_stateNode != null)
            {
                if (_stateNode.NodeType == XmlNodeType.Element)
                {
                    triggerNodes = _stateNode.SelectNodes("State/Triggers/Trigger");
                    // A state element with no triggers gets one default trigger named Exit, with
                    // formula {State_Synchronised} and the single action NextState(  ). This
                    // trigger exists only in the returned list and is not written to the state.
                    if (triggerNodes.Count == 0)
                    {
                        triggerDefinition = new TriggerDefinition(_stateNode);
                        triggerDefinition.Name = "Exit";
                        triggerDefinition.Formula = "{State_Synchronised}";
                        triggerDefinition.Actions = new List<string>();
                        triggerDefinition.Actions.Add("NextState(  )");
                        result.Add(triggerDefinition);
                    }
                    else
                    {
                        foreach (XmlNode triggerNode in triggerNodes)
                        {
                            result.Add(new TriggerDefinition(triggerNode));
                        }
                    }
                }
                else
                {
                    // A non-element node, such as an XmlDocument, gets the cached global trigger
                    // list itself rather than a copy. This is null if no method document is
                    // loaded.
                    result = Instance.GlobalTriggers;
                }
            }

            return result;
        }

        public void UpdateTriggerNode(XmlNode _stateNode, string _triggerName, string _formula, List<string> _actions)
        {
            XmlNode triggerNode;
            XmlNode triggersNode = null;
            XmlNode triggerToClear = null;

            triggerNode = null;

            if (_stateNode == null)
            {
                return;
            }

            // An empty or null formula means delete. The named trigger is removed, and so is the
            // Triggers container once it has no children left. _actions is not read in this
            // branch.
            if (string.IsNullOrEmpty(_formula))
            {
                triggersNode = _stateNode.SelectSingleNode("State/Triggers");
                if (null == triggersNode)
                {
                    return;
                }
                triggerToClear = GetTriggerNode(_stateNode, _triggerName);
                if (triggerToClear != null)
                {
                    triggerToClear.ParentNode.RemoveChild(triggerToClear);
                    if (triggersNode.ChildNodes.Count == 0)
                    {
                        triggersNode.ParentNode.RemoveChild(triggersNode);
                    }
                }
            }
            else
            {
                // Otherwise the trigger is created if needed and its content rebuilt as one
                // Formula element followed by one Action element per entry, in list order.
                // _actions must not be null here.
                triggerNode = GetTriggerNode(_stateNode, _triggerName, true);
                if (triggerNode != null)
                {
                    // Removes the old Formula and Action children but keeps the name attribute.
                    XmlExtentions.RemoveChildNodes(triggerNode);
                    triggerNode.AppendChild(_stateNode.OwnerDocument.CreateElement("Formula")).AppendChild(_stateNode.OwnerDocument.CreateTextNode(_formula));
                    foreach (string str in _actions)
                    {
                        triggerNode.AppendChild(_stateNode.OwnerDocument.CreateElement("Action")).AppendChild(_stateNode.OwnerDocument.CreateTextNode(str));
                    }
                }
            }
        }

        public void ClearTriggers(XmlNode _stateNode)
        {
            XmlNode triggersNode = null;
            // _stateNode must not be null. RemoveAll clears the children and attributes of
            // Triggers but leaves the empty Triggers element in place.
            triggersNode = _stateNode.SelectSingleNode("State/Triggers");
            if (triggersNode != null)
            {
                triggersNode.RemoveAll();
            }
        }

        public void ClearGlobalTriggers()
        {
            // Only drops the cache. The next GlobalTriggers read parses MethodDocument again.
            m_GlobalTriggers = null;
        }

        #region PRIVATE METHODS
        /// <summary>
        /// Since it's private, it cannot be called directly.
        /// </summary>
        /// <param name="modeData"></param>
        private ModeData(ModeData modeData)
        {
        }

        /// <summary>
        /// Does nothing. The ModeData.Instance property provides the only access to the instance.
        /// </summary>
        private ModeData()
        {
        }

        /// <summary>
        /// Do NOT use the method InsertBefore, InsertBefore could cause problems, when trigger or condition nodes are
        /// inserted before the state node. 
        /// </summary>
        /// <param name="_destinationNode"></param>
        /// <param name="_sourceNode"></param>
        private void AppendNode(XmlNode _destinationNode, XmlNode _sourceNode)
        {
            XmlNode importedNode = null;

            importedNode = null;

            if (_destinationNode.OwnerDocument != null)
            {
                // ImportNode makes a deep copy owned by the destination's document. AppendChild
                // needs this for nodes that come from the separate device setup document.
                importedNode = _destinationNode.OwnerDocument.ImportNode(_sourceNode, true);
            }
            else
            {
                // OwnerDocument is null only when the destination is itself an XmlDocument, so a
                // plain deep clone is used.
                importedNode = _sourceNode.CloneNode(true);
            }

            _destinationNode.AppendChild(importedNode);
        }

        /// <summary>
        /// Walks each Device element that has a name attribute, then each of its Component elements
        /// that has a name attribute, then every element child of that component. It adds one
        /// ComponentCommand for each child that is not marked ro="1". Devices and components
        /// without a name are skipped.
        /// </summary>
        private void CreateDeviceCommands()
        {
            int il;
            ComponentCommand dc;
            XmlNode componentCommandNode, deviceComponentCommandNode;
            string deviceName;
            int i;
            int j;
            XmlNodeList stateDevices;
            string commandName;
            string commandValue;
            XmlNode childNode;
            string deviceType;
            XmlNode roNode;
            XmlNode stateDeviceNode = null;
            stateDevices = null;
            deviceComponentCommandNode = null;
            string componentName;
            XmlNodeList components = null;
            componentCommandNode = null;
            componentName = null;
            commandValue = null;
            commandName = null;
            deviceType = null;
            childNode = null;
            roNode = null;
            dc = null;

            stateDeviceNode = DevicesNode;

            // A new list is created on every call, even when DevicesNode is null, so commands from
            // an earlier setup are no longer listed.
            m_devicesComponentCommandList = new List<ComponentCommand>();

            if (stateDeviceNode != null)
            {
                // An exception stops the walk but keeps the commands gathered so far. The list is
                // sorted afterwards in every case, by ComponentCommand.Compare: Device, then
                // Component, Command and Type.
                try
                {
                    stateDevices = stateDeviceNode.SelectNodes("Device");
                    // Stepping through all devices
                    for (i = 0; i < stateDevices.Count; i++)
                    {
                        deviceComponentCommandNode = stateDevices[i].SelectSingleNode("@name");
                        if (null != deviceComponentCommandNode)
                        {
                            deviceName = deviceComponentCommandNode.Value;
                            components = stateDevices[i].SelectNodes("Component");
                            // Stepping through all components
                            for (j = 0; j < components.Count; j++)
                            {
                                deviceComponentCommandNode = components[j].SelectSingleNode("@name");
                                if (null != deviceComponentCommandNode)
                                {
                                    componentName = deviceComponentCommandNode.Value;
                                    // Type is reset for each component and applies only to
                                    // children at or after the Type element. For example, with
                                    // children Setpoint, Type and Rate, Setpoint gets an empty
                                    // Type and Rate gets the Type text.
                                    deviceType = string.Empty;
                                    // Stepping through all commands
                                    for (il = 0; il < components[j].ChildNodes.Count; il++)
                                    {
                                        componentCommandNode = components[j].ChildNodes[il];

                                        if (null != componentCommandNode && componentCommandNode.NodeType == XmlNodeType.Element)
                                        {
                                            commandName = componentCommandNode.Name;

                                            if (commandName == "Type")
                                            {
                                                deviceType = componentCommandNode.InnerText;
                                            }

                                            // Only the exact value "1" excludes a command. Any
                                            // other ro value keeps it.
                                            roNode = componentCommandNode.Attributes.GetNamedItem("ro");

                                            if (null == roNode || roNode.Value != "1")
                                            {
                                                dc = new ComponentCommand();
                                                dc.Device = deviceName;
                                                dc.Component = componentName;
                                                dc.Command = commandName;
                                                dc.Type = deviceType;
                                                // The command keeps a reference to the element in
                                                // the device setup itself, so later Value
                                                // assignments edit DevicesNode directly.
                                                dc.CommandNode = componentCommandNode;

                                                childNode = componentCommandNode.Attributes.GetNamedItem("type");
                                                if (null != childNode)
                                                {
                                                    // A type attribute of "function" on the setup
                                                    // element marks the command as a function.
                                                    if (childNode.Value == "function")
                                                    {
                                                        dc.Function = true;
                                                    }
                                                }

                                                // Assigning Value runs ComponentCommand's setter,
                                                // which rewrites this node's type attribute and text
                                                // and raises FunctionDataChangedEvent once for each
                                                // loaded command.
                                                dc.Value = componentCommandNode.InnerText;
                                                m_devicesComponentCommandList.Add(dc);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // loading mode before device setup has been loaded.
                    // do nothing
                }
            }
            // sort the list by device, component and command
            m_devicesComponentCommandList.Sort();
        }
        #endregion
    }
}
