using System.Reflection;
using System.Runtime.Serialization;

namespace Brimerel.Adapt.Signature.Contracts.Signature
{
    /// <summary>
    /// The "@type" tokens of signature items and of their data.
    /// </summary>
    public static class SignatureEnum
    {
        public enum DiscriminatorType
        {
            [EnumMember(Value = "adapt:Observation")]
            Observation = 1,
            [EnumMember(Value = "adapt:Setting")]
            Setting = 2,
            [EnumMember(Value = "adapt:Event")]
            Event = 3,
            /// <summary>
            /// Info, Warning and Error are events of that severity. Info and Error items are
            /// published at once instead of waiting for the publishing interval.
            /// </summary>
            [EnumMember(Value = "adapt:Info")]
            Info = 4,
            [EnumMember(Value = "adapt:Warning")]
            Warning = 5,
            [EnumMember(Value = "adapt:Error")]
            Error = 6,
            [EnumMember(Value = "adapt:Evaluation")]
            Evaluation = 7,
            [EnumMember(Value = "adapt:Declaration")]
            Declaration = 8,
            [EnumMember(Value = "adapt:Activity")]
            Activity = 9
        }

        public enum DiscriminatorDataType
        {
            /// <summary>
            /// A template value: "@value" holds JSON text or a plain value.
            /// </summary>
            [EnumMember(Value = "adapt:JsonValue")]
            JsonValue = 1,
            [EnumMember(Value = "adapt:Scalar")]
            Scalar = 2,
            /// <summary>
            /// "@value" holds the statistics of an interval as JSON text.
            /// </summary>
            [EnumMember(Value = "adapt:Aggregation")]
            Aggregation = 3
        }

        /// <summary>
        /// The token an enum member is written as, e.g. "adapt:Observation".
        /// </summary>
        public static string ToToken<T>(T value) where T : struct
        {
            var member = typeof(T).GetField(value.ToString());
            return member?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? value.ToString();
        }
    }
}
