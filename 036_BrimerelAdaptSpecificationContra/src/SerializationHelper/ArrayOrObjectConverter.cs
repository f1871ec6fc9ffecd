/*
 * Lets a JSON property hold either one value or an array while C# always sees a List<T>. Reading
 * wraps a lone value in a one-item list, and writing unwraps a one-item list back to a bare value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimerel.Adapt.Specification.Contracts.SerializationHelper
{
    public class ArrayOrObjectConverter<T> : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Array)
            {
                return token.ToObject<List<T>>();
            }
            return new List<T> { token.ToObject<T>() };
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<T>);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            List<T> list = (List<T>)value;
            // A list of exactly one item is written as the item alone, so [x] round-trips as x.
            // Empty and longer lists stay arrays.
            if (list.Count == 1) value = list[0];
            serializer.Serialize(writer, value);
        }
    }
}
