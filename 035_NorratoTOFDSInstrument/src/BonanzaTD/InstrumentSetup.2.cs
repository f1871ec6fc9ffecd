using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class InstrumentSetup
    {
        /// <summary>
        /// The connection setup of instruments whose options file has no configuration rules:
        /// it opens its own method engine on the host, shows the options' parameters on the
        /// configuration page and fills the pages from the stored options.
        /// </summary>
        public InstrumentSetup(string sBase, string sInstrumentHost)
            : this()
        {
            bool constructed = false;
            try
            {
                m_options = Options.GetOptions(sBase);
                m_methodEngine = new MethodEngineWrapper(sBase, new List<string>(new string[] { sInstrumentHost }), null);
                m_colCriticalParameters = new Dictionary<string, string>();
                m_mapDevicePorts = new Dictionary<string, string>();
                m_mapMFCMaxFlow = new Dictionary<string, Dictionary<int, float>>();
                PressUnits = m_options.UsedPressureUnits;

                m_objParamDisplay = new DynamicParameterDisplay(this, m_options);
                m_objParamDisplay.Dock = DockStyle.Fill;
                System.Xml.XmlDocument doc = null;
                if (Options.LoadDomDocument(ref doc, m_options.LOCAL_OPTIONS_FILE, false))
                    m_objParamDisplay.FromXML(doc.DocumentElement.SelectSingleNode("Parameters"));
                foreach (string name in m_objParamDisplay.GetParameterNames())
                {
                    ParamField field = m_objParamDisplay.findParam(name);
                    if (null != field)
                        field.Value = m_options.GetConfigOption(name, field.Value);
                }
                m_objParamDisplay.ValueChanged += new DPDValueChangedEventHandler(OnOptionValueChanged);
                tabPageConfiguration.Controls.Add(m_objParamDisplay);

                InitCarrierCombo();
                LoadDefaultSettings();
                SetFormForMode();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }
    }
}
