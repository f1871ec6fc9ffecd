using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

namespace Brimerel.Adapt.Util
{
    public static class JObjectExtensions
    {
        /// <summary>
        /// Validates the object against the schema. errors is never null: it lists every violation
        /// and is empty when the object is valid.
        /// </summary>
        public static bool IsValidEx(this JObject jsonObject, JSchema schema, out IList<string> errors)
        {
            errors = schema.Validate(jsonObject);
            return errors.Count == 0;
        }
    }
}
