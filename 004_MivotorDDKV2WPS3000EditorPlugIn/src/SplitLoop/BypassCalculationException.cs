/*
 * Exception for a failed bypass calculation; its message is either passed through as given or
 * built from a resource template filled with the bypass field name, followed by a second line.
 */
using Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties;
using System;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop
{
    internal class BypassCalculationException : Exception
    {
        public BypassCalculationException(string message) : base(message)
        {
        }

        public BypassCalculationException(string secondLine, string bypassFieldName) : base(BypassCalculationException.GetBypassMessage(secondLine, bypassFieldName)) {
        }

        private static string GetBypassMessage(string secondLine, string bypassFieldName)
        {
            string text = string.Format(Resources.BypassCalculationErrorMessage, bypassFieldName);
            // The filled template and secondLine are joined by a newline.
            return string.Format(string.Format($"{text}\n{secondLine}"));
        }
    }
}
