/*
 * Shared validation step for the signature template loaders: it runs JsonHelper validation on a
 * JSON string and logs each reported error under the template path.
 */
using Brimerel.Adapt.Signature.Contracts.SerializationHelper;
using log4net;

namespace Brimerel.Torrerix.Adapt.Signature.Templates
{
    internal static class TemplatesHelper
    {
        /// <summary>
        /// Returns true only when validation succeeds and reports no errors. When it returns false,
        /// the errors have already been logged, so callers just log their own context and give up.
        /// </summary>
        internal static bool ValidateJsonStringAndLogErrors(string jsonString, string templatePath)
        {
            JsonHelper jh = new JsonHelper();

            if (!jh.ValidateJsonString(jsonString, out var validationErrors) || validationErrors is { Count: > 0 })
            {
                s_Log.Error($"{nameof(jh.ValidateJsonString)} {templatePath} states following errors");

                foreach (var validationError in validationErrors)
                {
                    s_Log.Error(validationError);
                }

                return false;
            }

            return true;
        }

        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
    }
}
