/*
 * Entry point for driver AS-3000: Initialize builds the startup settings and the shutdown and
 * standby settings for the plug-in's device.
 */
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.DDK.V2.AS.SmartXPlugIn
{
    [DriverIDAttribute("AS-3000")]
    public class PlugIn : IInitSmartXPlugIn
    {
        public PlugIn() { }
        private ASStartup m_StartupSettings;
        
        public void Initialize(ISmartXPlugIn plugIn)
        {
            m_StartupSettings = new ASStartup(plugIn, plugIn.Symbol);
            new ASShutdown(plugIn);
        }
    }
}
