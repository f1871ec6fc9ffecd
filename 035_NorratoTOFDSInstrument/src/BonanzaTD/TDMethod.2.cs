using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class TDMethod
    {
        /// <summary>
        /// The method page: the mode list and the mode's parameters (a DynamicParameterDisplay
        /// that evaluates its formulas through this page) for the method objData, on the engine
        /// given. Without bRW the page is read-only. pred holds the pages shown before this one;
        /// the TD method has only this page.
        /// </summary>
        public TDMethod(List<Control> pred, string sBase, VolatileData objData, MethodEngineWrapper methodEngine, bool bRW)
        {
            bool constructed = false;
            try
            {
                Dictionary<string, object> mapFields = null;
                m_objData = objData;
                m_options = Options.GetOptions(sBase);
                m_methodEngine = methodEngine;
                m_methodConfig = new BonanzaConfiguration(sBase, m_options.CreateLocalConfig("", ref mapFields));
                m_installedOptions = m_methodConfig.m_installedOptions;
                m_bIsMFCInstalled = IsMFCInstalled(ref mapFields);

                InitializeComponent();
                m_objParamDisplay = new DynamicParameterDisplay(this, m_options);
                m_objParamDisplay.LocalizationSource = m_methodConfig.localize;
                // Docked on top: the display takes the height of its fields (Refresh), the panel scrolls.
                m_objParamDisplay.Dock = DockStyle.Top;
                m_objParamDisplay.ValueChanged += new DPDValueChangedEventHandler(OnValueChanged);
                panelDynData.Controls.Add(m_objParamDisplay);

                this.Load += new EventHandler(OnControlLoad);
                this.Resize += new EventHandler(OnCmbResize);
                if (null != m_methodEngine)
                    m_methodEngine.StatusUpdate += new StatusUpdateEventHandler(OnStatusUpdate);
                ReadOnly = !bRW;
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
