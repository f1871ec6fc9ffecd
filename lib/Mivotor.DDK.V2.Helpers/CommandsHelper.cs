using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.Helpers
{
    /// <summary>
    /// Names of the detector symbols the plug-ins write, and command steps of a page's device.
    /// </summary>
    public static class CommandsHelper
    {
        /// <summary>The amperometry mode property of an electrochemical detector.</summary>
        public const string Mode = "Mode";

        /// <summary>
        /// "&lt;device name&gt;.&lt;symbol&gt;": the path of a symbol of the page's device, as the symbol
        /// table resolves it (the device sits at the top of the table).
        /// </summary>
        public static string GetSymbolPath(IPage page, string symbolName)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            return page.Component.Symbol.Name + "." + symbolName;
        }

        /// <summary>
        /// Creates the step of the device's command through the page's component and adds it to the
        /// first time step of the stage (the stage is created when the method has none).
        /// </summary>
        public static ISymbolStep WriteCommand(IEditMethod editMethod, IPage page, SeparationMethodStage stage, string commandName)
        {
            var command = page.Component.Symbol.Child(commandName);
            if (command == null)
            {
                return null;
            }
            ISymbolStep step = page.Component.CreateStep(command);
            editMethod.Stages.GetFirstTimeStepOfStage(stage, true).SymbolSteps.Add(step);
            return step;
        }
    }

    /// <summary>The amperometry modes; the names are the Mode symbol's value names.</summary>
    public enum AmerometryModeType
    {
        DC,
        Integrated,
    }
}
