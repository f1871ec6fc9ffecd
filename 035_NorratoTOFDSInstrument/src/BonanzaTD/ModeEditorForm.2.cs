using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class ModeEditorForm
    {
        /// <summary>
        /// Saves the mode to its file (an untitled mode asks for one first). The file then
        /// counts as clean and may be added to the configuration if it is not listed there.
        /// </summary>
        private void OnSaveModeClick(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                string file = m_sCurrentFile;
                if (string.IsNullOrEmpty(file))
                {
                    using (SaveFileDialog dlg = new SaveFileDialog())
                    {
                        dlg.AddExtension = true;
                        dlg.DefaultExt = "xml";
                        dlg.Filter = "Mode definition file (*.xml)|*.xml";
                        dlg.Title = "Save mode definition";
                        if (DialogResult.OK != dlg.ShowDialog(this))
                            return;
                        file = dlg.FileName;
                    }
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(modeEditor.ToXML(m_AdditionalXML, true));
                doc.Save(file);
                m_sCurrentFile = file;
                modeEditor.IsDirty = false;
                UpdateCaption();

                bool listed = false;
                foreach (ModeConfigData md in modeEditor.Configuration.Modes.Values)
                {
                    listed = (String.Compare(md.File, file, true) == 0);
                    if (listed)
                        break;
                }
                toolStripButtonUpdateConfiguration.Enabled = !listed;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
    }
}
