using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DynamicParameterDisplay
    {
        /// <summary>
        /// A field's value changed (from its control, or replayed by a caller): the display is
        /// marked changed, the dependencies are applied again and ValueChanged is raised.
        /// </summary>
        public void OnFieldValueChanged(ParamField field, string sNewValue)
        {
            if (field.Value != sNewValue)
                field.Value = sNewValue;
            m_bDirty = true;
            raise_DirtyChanged(this, null);
            if (!m_bEditMode || m_bEditApplyDependencies)
                UpdateDependencies();
            raise_ValueChanged(this, new DPDValueChangedEventArgs(field.Name, sNewValue));
        }

        /// <summary>A new frame control for the settings: a group box with a border, else a panel.</summary>
        private Control NewFrame(FrameSettings settings)
        {
            Control frame = settings.ShowBorder ? (Control)new GroupBox() : new Panel();
            frame.Name = "FieldFrame";
            frame.Text = null != m_localize ? m_localize.translate("framecap", settings.Name, settings.Name) : settings.Name;
            frame.Tag = settings;
            frame.Size = new Size(Math.Max(100, Width), 40);
            if (m_bEditMode)
            {
                if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                    frame.AllowDrop = true;
                frame.DragEnter += new DragEventHandler(OnDragOver);
                frame.DragOver += new DragEventHandler(OnDragOver);
                frame.DragDrop += new DragEventHandler(OnDragDrop);
                frame.MouseDown += new MouseEventHandler(OnFrameMouseDown);
                frame.MouseMove += new MouseEventHandler(OnFrameMouseMove);
                frame.MouseUp += new MouseEventHandler(OnFrameMouseUp);
            }
            m_colFrames.Add(frame);
            return frame;
        }

        private static string Text(XmlNode node, string sChild)
        {
            XmlNode child = node.SelectSingleNode(sChild);
            return null == child ? string.Empty : child.InnerText;
        }

        private static string Attribute(XmlNode node, string sName)
        {
            XmlNode attr = node.Attributes.GetNamedItem(sName);
            return null == attr ? string.Empty : attr.Value;
        }

        /// <summary>
        /// Builds the frames and fields under a node as ToXML writes them: FrameRow and FrameCol
        /// panels, Frame elements (frames directly under the display get a row of their own) and
        /// their FieldRow/Field elements.
        /// </summary>
        private void FromXml(XmlNode xmlNode, Control parent)
        {
            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (child.Name == "FrameRow" || child.Name == "FrameCol")
                {
                    Panel panel = new Panel();
                    panel.Name = child.Name;
                    panel.Size = parent.Size;
                    parent.Controls.Add(panel);
                    FromXml(child, panel);
                }
                else if (child.Name == "Frame")
                {
                    Control frame = NewFrame(new FrameSettings(child));
                    if ((object)parent == (object)this)
                    {
                        Panel row = new Panel();
                        row.Name = "FrameRow";
                        row.Size = Size;
                        Controls.Add(row);
                        row.Controls.Add(frame);
                    }
                    else
                    {
                        parent.Controls.Add(frame);
                    }
                    int iRow = 0;
                    foreach (XmlNode fieldRow in child.SelectNodes("FieldRow"))
                    {
                        foreach (XmlNode field in fieldRow.SelectNodes("Field"))
                            FieldFromXml(field, frame, iRow);
                        iRow++;
                    }
                    // Outside edit mode a frame is as high as its settings ask: room for its rows.
                    ((FrameSettings)frame.Tag).MinHeight = (iRow + 1) * 32;
                }
            }
            if ((object)parent == (object)this)
            {
                foreach (ParamField param in m_colDefinedParams.Values)
                {
                    param.FieldValueChanged -= new ParamField.FieldValueChangedDelegate(OnFieldValueChanged);
                    param.FieldValueChanged += new ParamField.FieldValueChangedDelegate(OnFieldValueChanged);
                }
            }
        }

        private void FieldFromXml(XmlNode field, Control frame, int iRow)
        {
            string sName = Attribute(field, "name");
            if (string.IsNullOrEmpty(sName))
                return;
            ValueTypes vtType = ValueTypes.Alphanumeric;
            if (Attribute(field, "type").Length > 0)
                vtType = (ValueTypes)Enum.Parse(typeof(ValueTypes), Attribute(field, "type"), true);
            ValidationTypes validType = ValidationTypes.Range;
            List<string> values = new List<string>();
            List<string> names = new List<string>();
            XmlNode valueNode = field.SelectSingleNode("Value");
            if (null != valueNode)
            {
                if (Attribute(valueNode, "type").Length > 0)
                    validType = (ValidationTypes)Enum.Parse(typeof(ValidationTypes), Attribute(valueNode, "type"), true);
                foreach (string v in valueNode.InnerText.Split('|'))
                {
                    if (v.Trim().Length == 0)
                        continue;
                    values.Add(v.Trim());
                    names.Add(null != m_localize ? m_localize.translate("constant", v.Trim(), v.Trim()) : v.Trim());
                }
            }
            AlignTypes align = AlignTypes.Left;
            XmlNode caption = field.SelectSingleNode("Caption");
            if (null != caption && Attribute(caption, "align").Length > 0)
                align = (AlignTypes)Enum.Parse(typeof(AlignTypes), Attribute(caption, "align"), true);
            ParamField.UnlockTypeCode unlock = ParamField.UnlockTypeCode.Allow;
            if (Attribute(field, "unlock").Length > 0)
                unlock = (ParamField.UnlockTypeCode)Enum.Parse(typeof(ParamField.UnlockTypeCode), Attribute(field, "unlock"), true);
            int indent;
            int.TryParse(Attribute(field, "indent"), out indent);
            string sCaption = Text(field, "Caption");
            if (null != m_localize)
                sCaption = m_localize.translate("fieldcap", sName, sCaption);

            ParamField param = new ParamField(toolTips.SetToolTip, m_formulaDataProvider);
            AddParameter(ref param, frame, iRow, sName, sCaption, Text(field, "Tooltip"), vtType, validType, values, names,
                         Text(field, "Default"), align, Attribute(field, "align-with"), Text(field, "Dependency"), Text(field, "Enabled"), unlock, indent, false);

            int i;
            if (int.TryParse(Attribute(field, "weight"), out i))
                param.Weight = i;
            if (int.TryParse(Attribute(field, "SetCtlWidth"), out i))
                param.SetCtlWidth = i;
            if (Attribute(field, "Anchor").Length > 0)
                param.AnchorSetting = (AnchorSettings)Enum.Parse(typeof(AnchorSettings), Attribute(field, "Anchor"), true);
            else
                param.AnchorSetting = AnchorSettings.Left;
            if (Text(field, "ControlCaption").Length > 0)
                param.ControlCaption = Text(field, "ControlCaption");
            foreach (XmlNode validation in field.SelectNodes("Validation"))
                param.AddValidationString(Attribute(validation, "fx"), validation.InnerText);
        }

        private static Control MenuTarget(object sender)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (null == item || !(item.Tag is KeyValuePair<object, Point>))
                return null;
            return ((KeyValuePair<object, Point>)item.Tag).Key as Control;
        }

        /// <summary>Adds a new, empty frame above, below, left or right of the frame (or at the end).</summary>
        private void OnMenuAddFrameClick(object sender, EventArgs e)
        {
            try
            {
                Control target = MenuTarget(sender);
                if (null == target)
                    return;
                Control frame = NewFrame(new FrameSettings("Frame" + iFrame++));
                switch (((ToolStripItem)sender).Text)
                {
                    case "Above": AddFrame(target, frame, FrameMoveBefore); break;
                    case "Below": AddFrame(target, frame, FrameMoveAfter); break;
                    case "Left": AddFrame(target, frame, FrameMoveLeft); break;
                    case "Right": AddFrame(target, frame, FrameMoveRight); break;
                    default: AddFrame(this, frame, FrameMoveAfter); break;
                }
                NormalizeFrames(this);
                Refresh(true);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>Removes the frame with its fields.</summary>
        private void OnMenuDeleteFrameClick(object sender, EventArgs e)
        {
            try
            {
                Control frame = MenuTarget(sender);
                if (null == frame || (object)frame == (object)this)
                    return;
                List<string> keys = new List<string>();
                foreach (KeyValuePair<string, ParamField> kv in m_colDefinedParams)
                {
                    if ((object)kv.Value.Container == (object)frame)
                        keys.Add(kv.Key);
                }
                foreach (string key in keys)
                {
                    m_colDefinedParams[key].ParamMouseUp -= new MouseEventHandler(OnParamMouseUp);
                    m_colDefinedParams[key].Container = null;
                    m_colDefinedParams.Remove(key);
                }
                m_colFrames.Remove(frame);
                if (null != frame.Parent)
                    frame.Parent.Controls.Remove(frame);
                frame.Dispose();
                m_bDirty = true;
                raise_DirtyChanged(this, null);
                NormalizeFrames(this);
                UpdateDependencies();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>Asks for a new caption of a bordered frame.</summary>
        private void OnMenuRenameFrameClick(object sender, EventArgs e)
        {
            try
            {
                Control frame = MenuTarget(sender);
                if (null == frame || !(frame.Tag is FrameSettings))
                    return;
                using (Form dlg = new Form())
                {
                    TextBox text = new TextBox { Text = ((FrameSettings)frame.Tag).Name, Location = new Point(8, 8), Width = 220 };
                    Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(72, 38) };
                    Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(153, 38) };
                    dlg.Text = "Rename";
                    dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                    dlg.ClientSize = new Size(236, 70);
                    dlg.Controls.AddRange(new Control[] { text, ok, cancel });
                    dlg.AcceptButton = ok;
                    dlg.CancelButton = cancel;
                    if (DialogResult.OK == dlg.ShowDialog(this) && text.Text.Trim().Length > 0)
                    {
                        ((FrameSettings)frame.Tag).Name = text.Text.Trim();
                        frame.Text = text.Text.Trim();
                        m_bDirty = true;
                        raise_DirtyChanged(this, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>Switches the frame's border on or off (a group box or a plain panel).</summary>
        private void OnMenuSetFrameBorderClick(object sender, EventArgs e)
        {
            try
            {
                Control frame = MenuTarget(sender);
                if (null == frame || !(frame.Tag is FrameSettings) || null == frame.Parent)
                    return;
                FrameSettings settings = (FrameSettings)frame.Tag;
                settings.ShowBorder = !settings.ShowBorder;
                Control replacement = NewFrame(settings);
                replacement.Location = frame.Location;
                replacement.Size = frame.Size;
                Control parent = frame.Parent;
                int index = parent.Controls.IndexOf(frame);
                while (frame.Controls.Count > 0)
                    replacement.Controls.Add(frame.Controls[0]);
                foreach (ParamField param in m_colDefinedParams.Values)
                {
                    if ((object)param.Container == (object)frame)
                        param.Container = replacement;
                }
                parent.Controls.Remove(frame);
                m_colFrames.Remove(frame);
                parent.Controls.Add(replacement);
                parent.Controls.SetChildIndex(replacement, index);
                frame.Dispose();
                m_bDirty = true;
                raise_DirtyChanged(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>Adds a field, described in the parameter dialog, as a new row of the frame.</summary>
        private void OnMenuAddParameterClick(object sender, EventArgs e)
        {
            try
            {
                Control frame = MenuTarget(sender);
                if (null == frame || (object)frame == (object)this)
                    return;
                int iRow = 0;
                foreach (ParamField param in m_colDefinedParams.Values)
                {
                    if ((object)param.Container == (object)frame)
                        iRow = Math.Max(iRow, param.Row + 1);
                }
                string[] arrParamNames = new string[m_colDefinedParams.Count];
                m_colDefinedParams.Keys.CopyTo(arrParamNames, 0);
                using (ParameterDataEntry dlg = new ParameterDataEntry((IMethodEditor)m_formulaDataProvider, m_options, m_bSoftEvents))
                {
                    dlg.AlignWithList = arrParamNames;
                    if (DialogResult.OK == dlg.ShowDialog(this))
                    {
                        ParamField param = new ParamField(toolTips.SetToolTip, m_formulaDataProvider);
                        AddParameter(ref param, frame, iRow, dlg.ParameterName, dlg.Caption, dlg.Tooltip, dlg.ValueType, dlg.ValidationType, dlg.ValueList, dlg.ValueList, dlg.DefaultValue, dlg.Alignment, dlg.AlignWith, dlg.Dependency, dlg.IsEnabled, dlg.IsLocked, dlg.Indent, false);
                        param.FieldValueChanged += new ParamField.FieldValueChangedDelegate(OnFieldValueChanged);
                        UpdateDependencies();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
    }
}
