/*
 * Declares items shared across the WPS-3000 editor plug-in. An interface exposes whether the
 * inject mode is a user defined program, with an event for changes to that state. A driver
 * identifier string is declared alongside numeric model variant codes, which are doubles holding
 * whole numbers.
 */
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.WPS3000.EditorPlugIn.PulledLoop;
using Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop;


namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
    /// <summary>
    /// This interface is implemented by the plugin class.
    /// </summary>
    public interface IInjectModeProvider
    {
        bool IsInjectModeUserDefinedProgram { get; }

        event EventHandler<System.EventArgs> InjectModeUserDefinedProgramChanged;
    }

    internal static class DriverID
    {
        public const string WPS_3000 = "WPS-3000";
    }

   internal static class ModelVariant
    {
        public const double PulledLoop = 0.0;
        public const double SplitLoop = 1.0;
        public const double PulledLoopBio = 2.0;
        public const double SplitLoopRS = 3.0;
        public const double FC = 4.0; // FC is no Injector
        public const double PulledLoopRS = 5.0;
        public const double SplitLoopXRS = 6.0;
    }
}
