using Newtonsoft.Json;

namespace Brimerel.Adapt.Signature.Contracts.Signature
{
    /// <summary>
    /// The value an observation or setting carries; "@type" tells the kind.
    /// </summary>
    public abstract class SignatureData_ValueBase
    {
        [JsonProperty("@type")]
        public abstract SignatureEnum.DiscriminatorDataType Type { get; }
    }

    /// <summary>
    /// A template value: JSON text (e.g. the statistics wanted for an aggregation) or a plain value.
    /// </summary>
    public class SignatureData_JsonValue : SignatureData_ValueBase
    {
        [JsonIgnore]
        public SignatureEnum.DiscriminatorDataType DataType { get; set; } = SignatureEnum.DiscriminatorDataType.JsonValue;

        public override SignatureEnum.DiscriminatorDataType Type => DataType;

        [JsonProperty("@value", NullValueHandling = NullValueHandling.Ignore)]
        public object Value { get; set; }
    }

    /// <summary>
    /// One reading: a number, a boolean or else text.
    /// </summary>
    public class SignatureData_ScalarValue : SignatureData_ValueBase
    {
        public override SignatureEnum.DiscriminatorDataType Type => SignatureEnum.DiscriminatorDataType.Scalar;

        [JsonProperty("numericValue", NullValueHandling = NullValueHandling.Ignore)]
        public double? NumericValue { get; set; }

        [JsonProperty("booleanValue", NullValueHandling = NullValueHandling.Ignore)]
        public bool? BooleanValue { get; set; }

        [JsonProperty("stringValue", NullValueHandling = NullValueHandling.Ignore)]
        public string StringValue { get; set; }
    }

    /// <summary>
    /// Statistics of an interval. In a template, the non-null members name the statistics wanted.
    /// </summary>
    public class AgrregationValue
    {
        [JsonProperty("count", NullValueHandling = NullValueHandling.Ignore)]
        public int? Count { get; set; }

        [JsonProperty("min", NullValueHandling = NullValueHandling.Ignore)]
        public double? Min { get; set; }

        [JsonProperty("max", NullValueHandling = NullValueHandling.Ignore)]
        public double? Max { get; set; }

        [JsonProperty("mean", NullValueHandling = NullValueHandling.Ignore)]
        public double? Mean { get; set; }

        [JsonProperty("variance", NullValueHandling = NullValueHandling.Ignore)]
        public double? Variance { get; set; }

        [JsonProperty("standardDeviation", NullValueHandling = NullValueHandling.Ignore)]
        public double? StandardDeviation { get; set; }

        [JsonProperty("mode", NullValueHandling = NullValueHandling.Ignore)]
        public double? Mode { get; set; }
    }
}
