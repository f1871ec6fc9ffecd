// Stands in for the schematic display ActiveX control (AxSCHEMATICDISPLAYLib.AxSchematicDisplay):
// a plain Control. It loads schematic files
//   <Schematic><Devices><Device name="TD" FW="..."><Components><Component name="V1" x="10"
//     y="10" w="60" h="30"><ValvePos>0</ValvePos><Ports>2</Ports>...</Component>...
// into its state document <XML><Device name="TD" fwtype="..."><Component ...>...</Device></XML>,
// keeps the component states it is given (activateDeviceComponent), answers getState with
// that document, draws the components as labelled boxes and raises ComponentClicked when one
// is clicked.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace AxSCHEMATICDISPLAYLib
{
    /// <summary>The component the user clicked.</summary>
    public class _DSchematicDisplayEvents_ComponentClickedEvent
    {
        public string sSrcDevice;
        public string sSrcComponent;

        public _DSchematicDisplayEvents_ComponentClickedEvent(string sSrcDevice, string sSrcComponent)
        {
            this.sSrcDevice = sSrcDevice;
            this.sSrcComponent = sSrcComponent;
        }
    }

    public delegate void _DSchematicDisplayEvents_ComponentClickedEventHandler(object sender, _DSchematicDisplayEvents_ComponentClickedEvent e);

    public class AxSchematicDisplay : Control, ISupportInitialize
    {
        private XmlDocument m_doc = NewDocument();
        private bool m_batch;
        private string m_language = "En";

        public event _DSchematicDisplayEvents_ComponentClickedEventHandler ComponentClicked;

        public AxSchematicDisplay()
        {
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        private static XmlDocument NewDocument()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<XML/>");
            return doc;
        }

        /// <summary>The persisted state of the ActiveX control; kept, not used.</summary>
        [Browsable(false)]
        public AxHost.State OcxState { get; set; }

        public Font CaptionFont { get; set; }
        public Font ComponentFont { get; set; }
        public Font TooltipFont { get; set; }
        public Color CaptionFontColour { get; set; }
        public Color ComponentFontColour { get; set; }

        /// <summary>While true, changes are not drawn; setting it false draws once.</summary>
        public bool batchGraphics
        {
            get { return m_batch; }
            set
            {
                m_batch = value;
                if (!m_batch)
                    Invalidate();
            }
        }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Chooses the language of the captions; the registry key is not read here.</summary>
        public void setLanguage(string sLanguage, string sRegistryKey)
        {
            m_language = sLanguage;
        }

        /// <summary>
        /// Adds the devices of a schematic file. sCaption names the schematic; nScale is the
        /// drawing scale in percent (0 for 100).
        /// </summary>
        public void load(string sFile, string sCaption, short nScale)
        {
            XmlDocument file = new XmlDocument();
            file.Load(sFile);
            foreach (XmlElement device in file.DocumentElement.SelectNodes("Devices/Device | Device"))
            {
                XmlElement copy = m_doc.CreateElement("Device");
                copy.SetAttribute("name", device.GetAttribute("name"));
                copy.SetAttribute("fwtype", device.HasAttribute("fwtype") ? device.GetAttribute("fwtype") : device.GetAttribute("FW"));
                foreach (XmlElement component in device.SelectNodes("Components/Component | Component"))
                {
                    XmlElement c = (XmlElement)m_doc.ImportNode(component, true);
                    copy.AppendChild(c);
                }
                m_doc.DocumentElement.AppendChild(copy);
            }
            if (!string.IsNullOrEmpty(sCaption))
                Text = sCaption;
            Invalidate();
        }

        /// <summary>Removes every device.</summary>
        public void clear()
        {
            m_doc = NewDocument();
            Invalidate();
        }

        /// <summary>The devices and the states of their components.</summary>
        public string getState()
        {
            return m_doc.OuterXml;
        }

        /// <summary>The names of the loaded devices, comma separated.</summary>
        public string getDeviceNames()
        {
            string names = string.Empty;
            foreach (XmlElement device in m_doc.DocumentElement.SelectNodes("Device"))
                names += (names.Length > 0 ? "," : string.Empty) + device.GetAttribute("name");
            return names;
        }

        /// <summary>The firmware type of a device, empty when unknown.</summary>
        public string getDeviceFWType(string sDevice)
        {
            XmlElement device = m_doc.DocumentElement.SelectSingleNode("Device[@name = '" + sDevice + "']") as XmlElement;
            return device == null ? string.Empty : device.GetAttribute("fwtype");
        }

        /// <summary>
        /// Sets a state of a component: "Setting:value" or "Setting=value" sets it; "Switch" moves
        /// a valve to its next port position (ValvePos modulo Ports) or toggles its Activation.
        /// </summary>
        public void activateDeviceComponent(string sDevice, string sComponent, string sSetting)
        {
            XmlElement component = m_doc.DocumentElement.SelectSingleNode("Device[@name = '" + sDevice + "']/Component[@name = '" + sComponent + "']") as XmlElement;
            if (component == null || string.IsNullOrEmpty(sSetting))
                return;
            if (sSetting == "Switch")
            {
                XmlNode pos = component.SelectSingleNode("ValvePos");
                if (pos != null)
                {
                    int p, ports;
                    int.TryParse(pos.InnerText, out p);
                    XmlNode portsNode = component.SelectSingleNode("Ports");
                    if (portsNode == null || !int.TryParse(portsNode.InnerText, out ports) || ports < 1)
                        ports = 2;
                    pos.InnerText = ((p + 1) % ports).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    XmlNode act = Setting(component, "Activation");
                    act.InnerText = act.InnerText == "1" ? "0" : "1";
                }
            }
            else
            {
                int i = sSetting.IndexOfAny(new char[] { ':', '=' });
                if (i <= 0)
                    return;
                Setting(component, sSetting.Substring(0, i)).InnerText = sSetting.Substring(i + 1);
            }
            if (!m_batch)
                Invalidate();
        }

        private XmlNode Setting(XmlElement component, string name)
        {
            XmlNode node = component.SelectSingleNode(name);
            if (node == null)
                node = component.AppendChild(m_doc.CreateElement(name));
            return node;
        }

        private static Rectangle Bounds(XmlElement component)
        {
            int x, y, w, h;
            int.TryParse(component.GetAttribute("x"), out x);
            int.TryParse(component.GetAttribute("y"), out y);
            if (!int.TryParse(component.GetAttribute("w"), out w)) w = 60;
            if (!int.TryParse(component.GetAttribute("h"), out h)) h = 30;
            return new Rectangle(x, y, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Font font = ComponentFont ?? Font;
            foreach (XmlElement component in m_doc.DocumentElement.SelectNodes("Device/Component"))
            {
                Rectangle r = Bounds(component);
                XmlNode act = component.SelectSingleNode("Activation");
                using (Brush fill = new SolidBrush(act != null && act.InnerText == "1" ? Color.LightGreen : Color.WhiteSmoke))
                    e.Graphics.FillRectangle(fill, r);
                e.Graphics.DrawRectangle(Pens.Black, r);
                XmlNode pos = component.SelectSingleNode("ValvePos");
                string text = component.GetAttribute("name") + (pos != null ? " [" + pos.InnerText + "]" : string.Empty);
                TextRenderer.DrawText(e.Graphics, text, font, r, ComponentFontColour.IsEmpty ? Color.Black : ComponentFontColour);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (XmlElement component in m_doc.DocumentElement.SelectNodes("Device/Component"))
            {
                if (Bounds(component).Contains(e.Location))
                {
                    OnComponentClicked(((XmlElement)component.ParentNode).GetAttribute("name"), component.GetAttribute("name"));
                    return;
                }
            }
        }

        /// <summary>Raises ComponentClicked for a component.</summary>
        public void OnComponentClicked(string sDevice, string sComponent)
        {
            _DSchematicDisplayEvents_ComponentClickedEventHandler handler = ComponentClicked;
            if (handler != null)
                handler(this, new _DSchematicDisplayEvents_ComponentClickedEvent(sDevice, sComponent));
        }
    }
}
