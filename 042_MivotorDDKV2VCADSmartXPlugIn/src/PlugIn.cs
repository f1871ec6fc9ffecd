/*
 * Entry point for the VCAD driver. Initialize builds the startup and shutdown components, and
 * their constructors register their own settings and tasks.
 */
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.DDK.V2.VCAD.SmartXPlugIn
{
    /// <summary>
    /// SmartX plugin for VCAD driver
    /// </summary>
    [DriverID(DriverID.VCAD)]
    public class PlugIn : IInitSmartXPlugIn
    {
        public void Initialize(ISmartXPlugIn plugIn)
        {
            new SmartStartup(plugIn);
            new SmartShutdown(plugIn);
        }
    }
}
