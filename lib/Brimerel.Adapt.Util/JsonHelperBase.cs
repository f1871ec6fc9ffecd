using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brimerel.Adapt.Util
{
    /// <summary>
    /// Shared reading and writing of ADAPT JSON-LD documents. Enums go by their EnumMember tokens
    /// (e.g. "adapt-t:_Actionability1C"). Reading uses the converters given to the constructor and
    /// collects every error in _errors instead of stopping at the first one; writing leaves the
    /// read converters out, so nodes are written by their own properties.
    /// </summary>
    public abstract class JsonHelperBase
    {
        protected readonly JsonSerializerSettings _jsonDeSerializerSettings;
        protected readonly JsonSerializerSettings _jsonSerializerSettings;
        protected readonly List<string> _errors = new List<string>();

        protected JsonHelperBase(List<JsonConverter> converters)
        {
            var readConverters = new List<JsonConverter>(converters ?? new List<JsonConverter>());
            readConverters.Add(new StringEnumConverter());
            _jsonDeSerializerSettings = new JsonSerializerSettings
            {
                Converters = readConverters,
                Error = (sender, args) =>
                {
                    _errors.Add(args.ErrorContext.Error.Message);
                    args.ErrorContext.Handled = true;
                }
            };
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                Converters = new List<JsonConverter> { new StringEnumConverter() }
            };
        }

        public abstract bool ValidateJsonString(string jsonString, out IList<string> validationErros);

        public string SearializeJson(object value, Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting, _jsonSerializerSettings);
        }

        public T Deserialize<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString, _jsonDeSerializerSettings);
        }
    }
}
