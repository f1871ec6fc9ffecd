using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Adapt.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

namespace Brimerel.Adapt.Signature.Contracts.SerializationHelper
{
    /// <summary>
    /// Reads and writes signature packets. Graph nodes, signature items and their data are created
    /// by their "@type".
    /// </summary>
    public class JsonHelper : JsonHelperBase
    {
        private static readonly Lazy<JSchema> s_Schema = new Lazy<JSchema>(() =>
        {
            var assembly = typeof(JsonHelper).Assembly;
            using (var file = assembly.GetManifestResourceStream("Brimerel.Adapt.Signature.Contracts.Asset.Signature_Schema.json"))
            using (var reader = new JsonTextReader(new StreamReader(file)))
            {
                return JSchema.Load(reader);
            }
        });

        public JsonHelper() :
            base(new List<JsonConverter> { new SignatureContentConverter(), new SignatureItemConverter(), new SignatureDataConverter() })
        {
        }

        /// <summary>
        /// Checks the text against the signature schema, then reads it; the messages of both
        /// checks are listed. Text that is not a JSON object throws.
        /// </summary>
        public override bool ValidateJsonString(string jsonString, out IList<string> validationErros)
        {
            JObject.Parse(jsonString).IsValidEx(s_Schema.Value, out validationErros);
            _errors.Clear();
            Deserialize<SignaturePacket>(jsonString);
            foreach (var error in _errors)
            {
                validationErros.Add(error);
            }
            return validationErros.Count == 0;
        }
    }

    /// <summary>
    /// Creates the object for "@type" and fills it; writing is left to the serializer.
    /// </summary>
    public abstract class TypeTokenConverter : JsonConverter
    {
        public override bool CanWrite => false;

        protected abstract object Create(string type, JObject json, JsonSerializer serializer);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var json = JObject.Load(reader);
            var type = (string)json["@type"] ?? throw new JsonSerializationException("Missing @type in " + json.ToString(Formatting.None));
            var instance = Create(type, json, serializer) ?? throw new JsonSerializationException("Unknown @type " + type);
            serializer.Populate(json.CreateReader(), instance);
            return instance;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    public class SignatureContentConverter : TypeTokenConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(ISignatureContent);

        protected override object Create(string type, JObject json, JsonSerializer serializer)
        {
            switch (type)
            {
                case "owl:Ontology":
                    return new Ontology();
                case "adapt:Signature":
                    return new Signature.Signature();
                default:
                    return SignatureItemConverter.CreateItem(type, json, serializer);
            }
        }
    }

    public class SignatureItemConverter : TypeTokenConverter
    {
        public override bool CanConvert(Type objectType) => typeof(SignatureItemBase).IsAssignableFrom(objectType);

        protected override object Create(string type, JObject json, JsonSerializer serializer)
        {
            return CreateItem(type, json, serializer);
        }

        internal static SignatureItemBase CreateItem(string type, JObject json, JsonSerializer serializer)
        {
            switch (json["@type"].ToObject<SignatureEnum.DiscriminatorType?>(serializer))
            {
                case SignatureEnum.DiscriminatorType.Observation:
                    return new ObservationSignatureItem();
                case SignatureEnum.DiscriminatorType.Setting:
                    return new SettingSignatureItem();
                case SignatureEnum.DiscriminatorType.Event:
                case SignatureEnum.DiscriminatorType.Info:
                case SignatureEnum.DiscriminatorType.Warning:
                case SignatureEnum.DiscriminatorType.Error:
                    return new EventSignatureItem();
                case SignatureEnum.DiscriminatorType.Evaluation:
                    return new EvaluationSignatureItem();
                case SignatureEnum.DiscriminatorType.Declaration:
                    return new DeclarationSignatureItem();
                case SignatureEnum.DiscriminatorType.Activity:
                    return new ActivityBase();
                default:
                    return null;
            }
        }
    }

    public class SignatureDataConverter : TypeTokenConverter
    {
        public override bool CanConvert(Type objectType) => typeof(SignatureData_ValueBase).IsAssignableFrom(objectType);

        protected override object Create(string type, JObject json, JsonSerializer serializer)
        {
            var dataType = json["@type"].ToObject<SignatureEnum.DiscriminatorDataType?>(serializer);
            if (dataType == SignatureEnum.DiscriminatorDataType.Scalar)
            {
                return new SignatureData_ScalarValue();
            }
            return dataType == null ? null : new SignatureData_JsonValue { DataType = dataType.Value };
        }
    }
}
