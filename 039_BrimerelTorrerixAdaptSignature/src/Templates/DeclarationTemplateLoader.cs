/*
 * Builds the declaration signature for one device from Templates/<ModelNo>/declaration.json next
 * to the executing assembly. The file is validated through TemplatesHelper and deserialized into a
 * SignaturePacket. Its JSON-LD context is then replaced with the one SignatureHelper generates for
 * the model number, and the generated imports are attached to the single owl:Ontology graph node.
 * Every failure is logged and yields null, including a missing model number or file, validation
 * errors, or an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel.Adapt.Signature.Contracts.SerializationHelper;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using log4net;

namespace Brimerel.Torrerix.Adapt.Signature.Templates
{
    internal class DeclarationTemplateLoader
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        /// <summary>
        /// Resolved once per process relative to the assembly location. If the directory name is
        /// null, it falls back to a relative "Templates" path.
        /// </summary>
        private static readonly string s_TemplatePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty,
            "Templates");

        internal static SignaturePacket LoadDeviceSignature(ICmDevice device)
        {
            s_Log.Info($"Loading Declaration template for {device?.Name}");

            // The model number selects the template subfolder, so without it there is no file to
            // load.
            string modelNo = DeviceTokenResolver.GetDeviceModelNo(device);
            if (string.IsNullOrEmpty(modelNo))
            {
                s_Log.Error($"'{device?.Name}' does not have a valid ModelNo.");
                return null;
            }

            string templatePath = Path.Combine(s_TemplatePath, modelNo, "declaration.json");

            if (!File.Exists(templatePath))
            {
                s_Log.Debug($"File not found: {templatePath}");
                return null;
            }

            try
            {
                string data = File.ReadAllText(templatePath);
                JsonHelper jh = new JsonHelper();

                if (!TemplatesHelper.ValidateJsonStringAndLogErrors(data, templatePath))
                {
                    s_Log.Error($"Loading Declaration template for {device?.Name} from file {templatePath} failed validation.");
                    return null;
                }

                // Validation runs first, so only JSON that passed the schema check is deserialized
                // here.
                var signatureTemplate = jh.Deserialize<SignaturePacket>(data);

                if (signatureTemplate == null)
                {
                    s_Log.Error($"Data of file {templatePath} could not be deserialized.");
                    return null;
                }

                if (signatureTemplate.Context == null)
                {
                    s_Log.Error($"Data of file {templatePath} didn't deserialize a context entry could not be deserialized.");
                    return null;
                }

                // The generated context and import list are both derived from the model number.
                // This keeps the declaration consistent with the signature packets built in
                // DeviceTemplateLoader.
                var (deserializationContext, listOfAllImports) = SignatureHelper.GenerateContext(modelNo);

                // Replace the current context (that has no namespace) with a context that includes namespace and all imports.
                signatureTemplate.Context.Clear();
                signatureTemplate.Context = deserializationContext.Context;

                // SingleOrDefault requires at most one owl:Ontology node. A graph with two would
                // throw and land in the catch below, returning null.
                var signatureOntology = signatureTemplate.Graph.SingleOrDefault(g => g.Type == "owl:Ontology") as Ontology;
                if (signatureOntology == null)
                {
                    s_Log.Error($"Generating signature for {templatePath} failed. " +
                                $"{nameof(signatureOntology)} could not be extracted.");
                    return null;
                }

                signatureOntology.Imports = listOfAllImports.Imports; //Signature Template for device type contains no imports.

                return signatureTemplate;
            }
            catch (Exception e)
            {
                // Any exception from reading, deserializing or context generation is logged and
                // turns into a null result rather than propagating.
                s_Log.Error(e);
            }

            return null;
        }
    }
}
