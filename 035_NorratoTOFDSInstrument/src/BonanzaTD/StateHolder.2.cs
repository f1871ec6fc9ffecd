using System;
using System.Collections.Generic;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    internal partial class StateHolder
    {
        /// <summary>
        /// Builds the state's component commands from its "State/Device/Component" settings, in
        /// the order of the devices' command list; settings the devices lack are left out, and
        /// commands the state does not set get blank cells.
        /// </summary>
        public void BuildComponentCommandList()
        {
            List<ComponentCommand> commands = new List<ComponentCommand>();
            m_stateComponentCommandList = new List<ComponentCommand>();
            if (Value != null)
            {
                foreach (XmlNode component in Value.SelectNodes("State/Device/Component"))
                {
                    XmlNode deviceName = component.ParentNode.Attributes.GetNamedItem("name");
                    XmlNode componentName = component.Attributes.GetNamedItem("name");
                    if (null == deviceName || null == componentName)
                        continue;
                    string type = string.Empty;
                    foreach (XmlNode setting in component.ChildNodes)
                    {
                        if (setting.NodeType != XmlNodeType.Element)
                            continue;
                        if (setting.Name == "Type")
                            type = setting.InnerText;
                        ComponentCommand cc = new ComponentCommand();
                        cc.StateName = Caption;
                        cc.StateNode = Value;
                        cc.Device = deviceName.Value;
                        cc.Component = componentName.Value;
                        cc.Command = setting.Name;
                        cc.Type = type;
                        cc.CommandNode = setting;
                        XmlNode function = setting.Attributes.GetNamedItem("type");
                        cc.Function = null != function && function.Value == "function";
                        cc.Value = setting.InnerText;
                        commands.Add(cc);
                    }
                }
            }
            CreateComponentCommandList(commands);
        }
    }
}
