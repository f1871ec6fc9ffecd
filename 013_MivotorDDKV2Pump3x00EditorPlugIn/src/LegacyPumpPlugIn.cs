/*
 * Editor plug-in for the older pump driver IDs. It builds FlowUnits the same way as the Ddk
 * plug-in, but with empty gradient cells disallowed.
 */
using System.Diagnostics.CodeAnalysis;

using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn
{
    [DriverID( "ISO-3100A" )]
    [DriverID( "LPG-3x00" )]
    [DriverID( "LPG-3400A" )]
    [DriverID( "HPG-3200" )]
    [DriverID( "HPG-3400" )]
    [DriverID( "HPG-3200P" )]
    [DriverID( "DGP-3600A" )]
    [DriverID( "P680" )]
    public class LegacyPumpPlugIn : IInitEditorPlugIn
    {
        public void Initialize( IEditorPlugIn plugIn )
        {
            var systemSolutionSupport = new PumpSystemSolutionSupport(plugIn);
            // A dual gradient pump gets one FlowUnit per flow device. Unlike the Ddk plug-in,
            // there is no early return when no devices are found.
            if (PlugInCommon.IsDualGradientPump( plugIn.Symbol ))
            {
                foreach (var flow in PlugInCommon.GetPumpDevicesFromPumpModule( plugIn, systemSolutionSupport ))
                    new FlowUnit(plugIn, systemSolutionSupport, flow, false);
            }
            else
            {
                // Any other pump uses the plug-in's own symbol as its single flow device.
                new FlowUnit(plugIn, systemSolutionSupport, plugIn.Symbol as IDevice, false);
            }
        }
    }
}
