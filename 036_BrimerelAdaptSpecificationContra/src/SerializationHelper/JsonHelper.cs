/*
 * Validates a specification JSON string in two passes: against a JSON schema embedded in the
 * assembly, then by deserializing it as a Specification with settings built around
 * SpecificationJsonConverter. Messages from both passes go into one list, and the string counts as
 * valid only when that list is empty. The schema is loaded on the first call and cached in _schema
 * for later calls on the same instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Brimerel.Adapt.Specification.Contracts.Specifications;
using System.IO;
using System.Reflection;
using Brimerel.Adapt.Util;

namespace Brimerel.Adapt.Specification.Contracts.SerializationHelper
{
    public class JsonHelper : JsonHelperBase
    {
        private JSchema _schema;

        public JsonHelper() : 
            base(new List<JsonConverter>()
            {
                SpecificationJsonConverter.Singleton
            })
        {

        }

        public override bool ValidateJsonString(string jsonString, out IList<string> validationErros)
        {
            bool result = false;

            if (_schema == null)
            {
                var assembly = GetType().GetTypeInfo().Assembly;
                // The resource name is the assembly name followed by
                // ".Asset.Specification_Schema.json", so the schema must be embedded under that
                // exact path.
                using (var file = assembly.GetManifestResourceStream(string.Format("{0}.Asset.Specification_Schema.json", assembly.GetName().Name)))
                using (StreamReader reader = new StreamReader(file))
                using (JsonTextReader jsonReader = new JsonTextReader(reader))
                {
                     _schema = JSchema.Load(jsonReader);
                }
            }

            // JObject.Parse throws on malformed JSON or a non-object root, and it runs before the
            // try block.
            var jsonObject = JObject.Parse(jsonString);

            IList<string> errorMessage = null;

            if (_schema != null && jsonObject.IsValidEx(_schema, out errorMessage))
            {
                result = errorMessage.Count == 0;
            }

            try
            {
                var obj = JsonConvert.DeserializeObject<Contracts.Specifications.Specification>(jsonString, _jsonDeSerializerSettings);
                if (_errors.Count > 0)
                {
                    if (errorMessage == null)
                    {
                        errorMessage = new List<string>();
                    }

                    _errors.ForEach(x => 
                    {
                        errorMessage.Add(x);
                    });
                }
                // This replaces the schema-pass result, so the final verdict rests only on whether
                // the merged schema and deserialization messages are empty.
                result = errorMessage.Count == 0;

	}
            catch (Exception e)
            {
                // Adds the exception text to any schema messages and marks the document invalid.
                if (errorMessage == null)
                {
                    errorMessage = new List<string>();
                }
                errorMessage.Add(e.Message);
                result = false;
            }

            validationErros = errorMessage;
            return result;
        }

    }



}
