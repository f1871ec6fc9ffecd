/*
 * Provides the instrument-level signature template from Templates\signature.json beside the
 * executing assembly. The file is read, validated and deserialized at most once, on first access
 * through a Lazy. Each LoadSignature call then returns a clone of that cached packet.
 */
using System;
using System.IO;
using System.Reflection;
using Brimerel.Adapt.Signature.Contracts.SerializationHelper;
using Brimerel.Adapt.Signature.Contracts.Signature;
using log4net;

namespace Brimerel.Torrerix.Adapt.Signature.Templates
{
    internal class InstrumentTemplateLoader
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        private static readonly string s_TemplatePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty,
            @"Templates\signature.json");

        /// <summary>
        /// Lazy caches the outcome of the first load, including a null result from a missing or
        /// invalid file. Such a failure is therefore not retried later in the process.
        /// </summary>
        private static readonly Lazy<SignaturePacket> s_SignatureTemplate = new Lazy<SignaturePacket>(() =>
        {
            if (!File.Exists(s_TemplatePath))
            {
                s_Log.Error($"File not found: {s_TemplatePath}");
                return null;
            }

            try
            {
                string data = File.ReadAllText(s_TemplatePath);
                JsonHelper jh = new JsonHelper();

                if (!TemplatesHelper.ValidateJsonStringAndLogErrors(data, s_TemplatePath))
                {
                    return null;
                }

                return jh.Deserialize<SignaturePacket>(data);
            }
            catch (Exception e)
            {
                s_Log.Error(e);
            }

            return null;
        });

        /// <summary>
        /// Every caller gets its own copy, so changes to the returned graph do not affect the
        /// cached template or other callers.
        /// </summary>
        internal static SignaturePacket LoadSignature()
        {
            // Make a copy to avoid polluting template with what will become our runtime object graph.
            return SignatureHelper.CloneSignaturePacket(s_SignatureTemplate.Value);
        }
    }
}
