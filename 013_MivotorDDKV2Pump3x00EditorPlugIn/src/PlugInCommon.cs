/*
 * Helpers used by both plug-ins to find a pump's flow devices and read its model variant.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn
{
    internal static class PlugInCommon
    {
        internal static IEnumerable<IDevice> GetPumpDevicesFromPumpModule(IEditorPlugIn plugIn, PumpSystemSolutionSupport systemSolutionSupport)
        {
            // GetFlowUnits is a lazy iterator, so child symbols are not walked until
            // AdjustFlowUnitDeviceOrder or the caller enumerates the result.
            var devices = GetFlowUnits(plugIn);
            return systemSolutionSupport.AdjustFlowUnitDeviceOrder(devices);
        }

        private static IEnumerable<IDevice> GetFlowUnits( IEditorPlugIn plugIn )
        {
            foreach (ISymbol symbol in plugIn.Symbol.ChildrenOfType( SymbolType.Device ))
            {
                var flowUnitDevice = ( IDevice ) symbol;
                // A child device counts as a flow unit if its Flow child is a numeric property
                // itself, or if it is a struct whose Value child is numeric.
                if (flowUnitDevice != null && flowUnitDevice.Child( "Flow" ) is INumericProperty) //Compatibility with old devices, which had a numeric "flow" property
                    yield return flowUnitDevice;
                else if (flowUnitDevice != null && flowUnitDevice.Child( "Flow" ) is IStruct switchingStruct && switchingStruct.Child("Value") is INumericProperty)
                    yield return flowUnitDevice;
            }
        }

        internal static bool IsDualGradientPump( ISymbol device )
        {
            int modelVariant = GetModelVariant( device );
            // Variants 4 and 5 count as dual gradient; FlowUnit treats variant 3 as high pressure
            // gradient.
            return modelVariant == 4 || modelVariant == 5;
        }

        internal static int GetModelVariant( ISymbol device )
        {
            // The numeric value is rounded to the nearest integer, so 3.0 and 2.6 both give 3.
            // Math.Round rounds halves to even, so 4.5 gives 4.
            return ( int ) Math.Round( ( device.Child( "ModelVariant" ) as INumericProperty ).Value.Value );
        }

        /// <summary>
        /// This list differs from FlowUnit.s_SynchronizablePumps; FlowUnit checks its own list.
        /// </summary>
        public static string[] s_SynchronizablePumps = new[]{
            "LPG-3400A", "DGP-3600A", "LPG-3x00", "Mivotor.PumpLPG3X00SD",
            "Mivotor.PumpLPG3X00RS", "Mivotor.PumpDGP3X00SD", "Mivotor.PumpDGP3X00RS",
            "Mivotor.PumpDGP3X00BM", "Brimerel.PumpLPG3400XRS"
            };
    }
}
