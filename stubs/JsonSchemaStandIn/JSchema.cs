// Stands in for JSchema of Newtonsoft.Json.Schema (AGPL or paid, not usable here): loads a JSON
// schema and validates tokens against it through NJsonSchema.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    public class JSchema
    {
        private readonly NJsonSchema.JsonSchema m_Schema;

        private JSchema(NJsonSchema.JsonSchema schema)
        {
            m_Schema = schema;
        }

        /// <summary>
        /// Reads the schema at the reader's position.
        /// </summary>
        public static JSchema Load(JsonReader reader)
        {
            var text = JToken.ReadFrom(reader).ToString();
            return new JSchema(NJsonSchema.JsonSchema.FromJsonAsync(text).GetAwaiter().GetResult());
        }

        /// <summary>
        /// One message per violation ("Kind: path"), the nested ones of array items and
        /// sub-schemas included; empty when the token is valid.
        /// </summary>
        public IList<string> Validate(JToken token)
        {
            return Flatten(m_Schema.Validate(token)).ToList();
        }

        private static IEnumerable<string> Flatten(IEnumerable<NJsonSchema.Validation.ValidationError> errors)
        {
            foreach (var error in errors)
            {
                var child = error as NJsonSchema.Validation.ChildSchemaValidationError;
                if (child == null || child.Errors.Count == 0)
                {
                    yield return error.Kind + ": " + error.Path;
                    continue;
                }
                foreach (var nested in Flatten(child.Errors.SelectMany(e => e.Value)))
                {
                    yield return nested;
                }
            }
        }
    }
}
