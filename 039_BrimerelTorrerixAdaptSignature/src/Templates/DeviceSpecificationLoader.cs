/*
 * Loads a device's specification.jsonld from Templates/<folder> beside the executing assembly.
 * LoadDeviceSpecification derives the folder from the device's model number and returns the
 * deserialized graph nodes, leaving out the adapt:Ontology node. It always returns a list, which
 * is empty on any failure. LoadSpecification takes the folder name directly and returns the
 * validated raw JSON text, or an empty string on any failure. Both methods log validation errors
 * and catch all exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using log4net;

namespace Brimerel.Torrerix.Adapt.Signature.Templates
{
    internal class DeviceSpecificationLoader
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
        private static readonly string s_TemplateRootPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, @"Templates\");

        internal static IEnumerable<ISpecification> LoadDeviceSpecification(ICmDevice device)
        {
            s_Log.Info($"Loading specification file for {device?.Name}");
            // Created up front so every early exit returns an empty, non-null sequence.
            List<ISpecification> resultNodes = new List<ISpecification>();

            string modelNo = DeviceTokenResolver.GetDeviceModelNo(device);
            if (string.IsNullOrEmpty(modelNo))
            {
                s_Log.Error($"'{device?.Name}' does not have a valid ModelNo.");
                return resultNodes;
            }

            string templatePath = Path.Combine(s_TemplateRootPath, modelNo, "specification.jsonld");

            if (!File.Exists(templatePath))
            {
                s_Log.Debug($"File not found: {templatePath}");
                return resultNodes;
            }

            try
            {
                string data = File.ReadAllText(templatePath);
                JsonHelper jh = new JsonHelper();

                // Deserialization only happens when validation succeeds and reports no errors.
                // Both conditions are needed, since the error list is inspected separately from
                // the return value.
                if (jh.ValidateJsonString(data, out var validationErrors))
                {
                    if (validationErrors == null || validationErrors.Count == 0)
                    {
                        var specification = jh.Deserialize<Brimerel.Adapt.Specification.Contracts.Specifications.Specification>(data);
                        // The ontology header node is dropped, so callers receive only the
                        // specification entries themselves.
                        resultNodes.AddRange(specification.Graph.Where(g => g.Type != "adapt:Ontology"));
                    }
                }

                // Runs whether or not validation returned true, so reported errors are logged even
                // in the case where the file was not deserialized.
                if (validationErrors is { Count: > 0 })
                {
                    s_Log.Error($"ValidateJsonString {templatePath} states following errors");

                    foreach (var validationError in validationErrors)
                    {
                        s_Log.Error(validationError);
                    }
                }
            }
            catch (Exception e)
            {
                s_Log.Error(e);
            }

            return resultNodes;
        }

        /// <summary>
        /// The argument is used verbatim as the subfolder name, so it must match a folder under
        /// Templates. An empty-string result signals every kind of failure.
        /// </summary>
        internal static string LoadSpecification(string driverIdOrModelNo)
        {
            s_Log.Info($"Loading specification file for {driverIdOrModelNo}");

            string templatePath = Path.Combine(s_TemplateRootPath, driverIdOrModelNo, "specification.jsonld");

            if (!File.Exists(templatePath))
            {
                s_Log.Error($"File not found: {templatePath}");
                return string.Empty;
            }

            try
            {
                string data = File.ReadAllText(templatePath);
                JsonHelper jh = new JsonHelper();

                // Rejects the file if validation fails outright or if it returns any errors. Only
                // then is the raw text handed back unchanged.
                if (!jh.ValidateJsonString(data, out var validationErrors) ||
                    validationErrors is {Count: > 0})
                {
                    s_Log.Error($"{nameof(jh.ValidateJsonString)} {templatePath} states following errors");

                    foreach (var validationError in validationErrors)
                    {
                        s_Log.Error(validationError);
                    }

                    return string.Empty;
                }

                return data;
            }
            catch (Exception e)
            {
                s_Log.Error(e);
            }

            return string.Empty;
        }
    }
}
