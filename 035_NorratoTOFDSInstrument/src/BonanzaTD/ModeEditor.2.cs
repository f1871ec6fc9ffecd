using System;
using System.Windows.Forms;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class ModeEditor
    {
        /// <summary>
        /// A state was selected in the state list (or the list was reset): its device settings
        /// are shown on the schematic, and the instrument, component and setting lists of the
        /// state page are filled again from the schematic.
        /// </summary>
        private void OnTreeItemSelected(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                StateHolder selected = treeViewDataExplorer.SelectedItem;
                if (null != selected && null != selected.Value && null != this.axSchematicDisplay)
                {
                    this.axSchematicDisplay.batchGraphics = true;
                    try
                    {
                        foreach (XmlNode component in selected.Value.SelectNodes("State/Device/Component"))
                        {
                            string device = component.ParentNode.Attributes["name"].Value;
                            foreach (XmlNode setting in component.ChildNodes)
                            {
                                // Settings given by a formula have no value until the method runs.
                                XmlNode type = setting.Attributes == null ? null : setting.Attributes.GetNamedItem("type");
                                if (setting is XmlElement && setting.FirstChild is XmlText && (null == type || type.Value != "function"))
                                    this.axSchematicDisplay.activateDeviceComponent(device, component.Attributes["name"].Value, setting.Name + ":" + setting.InnerText);
                            }
                        }
                    }
                    finally
                    {
                        this.axSchematicDisplay.batchGraphics = false;
                    }
                }
                InitializeStateVars();
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
    }
}
