/*
 * Loads every signature template JSON file in a device's Templates/<ModelNo> folder, skipping the
 * declaration file. Each file is validated through TemplatesHelper and deserialized into a
 * SignaturePacket. Its context is then replaced with the one SignatureHelper generates for the
 * model number, and the generated imports are attached to its single owl:Ontology node. A file
 * that fails at any step is logged and skipped without stopping the others, and the method returns
 * the successfully built packets, possibly none.
 */
using System;
using System.Collections.Generic;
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
    internal class DeviceTemplateLoader
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
        private static readonly string s_TemplateRootPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, @"Templates\");

        /// <summary>
        /// A public-facing entry point that simply forwards to the private loader. The result is a
        /// fully built list, not a lazy sequence.
        /// </summary>
        internal static IEnumerable<SignaturePacket> LoadSignatures(ICmDevice device)
        {
            return LoadSignaturePackets(device);
        }

        private static IEnumerable<SignaturePacket> LoadSignaturePackets(ICmDevice device)
        {
            s_Log.Info($"Loading Signature templates for {device?.Name}");
            List<SignaturePacket> resultNodes = new List<SignaturePacket>();

            string modelNo = DeviceTokenResolver.GetDeviceModelNo(device);
            if (string.IsNullOrEmpty(modelNo))
            {
                s_Log.Error($"'{device?.Name}' does not have a valid ModelNo.");
                return resultNodes;
            }

            // Unlike the other loaders, this points at a directory, since every JSON file in it is
            // a candidate template.
            string templatePath = Path.Combine(s_TemplateRootPath, modelNo);

            if (!Directory.Exists(templatePath))
            {
                s_Log.Debug($"File not found: {templatePath}");
                return resultNodes;
            }

            // Only the top-level folder is searched, and only files with a .json extension are
            // considered.
            foreach (var filePath in Directory.EnumerateFiles(templatePath, "*.json"))
            {
                // The match is a substring test on the full path, so any path containing
                // "declaration" is skipped.
                if (filePath.Contains("declaration")) 
                    continue; //Declaration loaded by separate static method.

                // The try is inside the loop, so an exception in one file only skips that file.
                try
                {
                    s_Log.Info($"Loading '{filePath}'");
                    string data = File.ReadAllText(filePath);
                    JsonHelper jh = new JsonHelper();

                    if (!TemplatesHelper.ValidateJsonStringAndLogErrors(data, filePath))
                    {
                        s_Log.Error($"Generating signature for '{filePath}' failed due to validation errors.");
                        continue;
                    }

                    var signatureTemplate = jh.Deserialize<SignaturePacket>(data);

                    if (signatureTemplate == null)
                    {
                        s_Log.Error($"Generating signature for {filePath} failed. data could not be deserialized and causes {nameof(signatureTemplate)} to ne null.");
                        continue;
                    }

                    // Regenerated for each file, giving every packet its own context and import
                    // objects derived from the same model number.
                    var (deserializationContext, listOfAllImports) = SignatureHelper.GenerateContext(modelNo);

                    // Replace the current context (that has no namespace) with a context that includes namespace and all imports.
                    signatureTemplate.Context = deserializationContext.Context;

                    // More than one owl:Ontology node makes SingleOrDefault throw, which the catch
                    // turns into skipping this file.
                    var signatureOntology = signatureTemplate.Graph.SingleOrDefault(g => g.Type == "owl:Ontology") as Ontology;
                    if (signatureOntology == null)
                    {
                        s_Log.Error($"Generating signature for {filePath} failed. " +
                                    $"{nameof(signatureOntology)} could not be extracted.");
                        continue;
                    }

                    signatureOntology.Imports = listOfAllImports.Imports;

                    resultNodes.Add(signatureTemplate);
                }
                catch (Exception e)
                {
                    s_Log.Error(e);
                }
            }

            return resultNodes;
        }
    }
}
