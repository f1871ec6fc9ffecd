using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brimerel.Adapt.Signature.Contracts.Signature
{
    /// <summary>
    /// Common part of the signature items. Specification names the specification node the item
    /// reports on; AdditionalData holds template settings (trigger, isAbout, ...) and is cleared in
    /// produced items.
    /// </summary>
    public abstract class SignatureItemBase : ISignatureContent
    {
        [JsonProperty("@id", NullValueHandling = NullValueHandling.Ignore, Order = -3)]
        public string Id { get; set; }

        [JsonProperty("@type", Order = -2)]
        public SignatureEnum.DiscriminatorType Type { get; set; }

        string ISignatureContent.Type => SignatureEnum.ToToken(Type);

        [JsonProperty("specification", NullValueHandling = NullValueHandling.Ignore)]
        public string Specification { get; set; }

        [JsonProperty("timeStart")]
        public DateTimeOffset TimeStart { get; set; }

        [JsonProperty("timeEnd")]
        public DateTimeOffset TimeEnd { get; set; }

        [JsonProperty("additionalData", NullValueHandling = NullValueHandling.Ignore)]
        public object AdditionalData { get; set; }
    }

    public class ObservationSignatureItem : SignatureItemBase
    {
        public ObservationSignatureItem()
        {
            Type = SignatureEnum.DiscriminatorType.Observation;
        }

        [JsonProperty("payload", NullValueHandling = NullValueHandling.Ignore)]
        public SignatureData_ValueBase Payload { get; set; }
    }

    public class SettingSignatureItem : SignatureItemBase
    {
        public SettingSignatureItem()
        {
            Type = SignatureEnum.DiscriminatorType.Setting;
        }

        [JsonProperty("payload", NullValueHandling = NullValueHandling.Ignore)]
        public SignatureData_ValueBase Payload { get; set; }
    }

    /// <summary>
    /// Type is Event, or Info, Warning or Error for an event of that severity.
    /// </summary>
    public class EventSignatureItem : SignatureItemBase
    {
        public EventSignatureItem()
        {
            Type = SignatureEnum.DiscriminatorType.Event;
        }

        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }
    }

    public class EvaluationSignatureItem : SignatureItemBase
    {
        public EvaluationSignatureItem()
        {
            Type = SignatureEnum.DiscriminatorType.Evaluation;
        }
    }

    public class ActivityBase : SignatureItemBase
    {
        public ActivityBase()
        {
            Type = SignatureEnum.DiscriminatorType.Activity;
        }
    }

    /// <summary>
    /// Declares the components of a root module, parents before their children.
    /// </summary>
    public class DeclarationSignatureItem : SignatureItemBase
    {
        public DeclarationSignatureItem()
        {
            Type = SignatureEnum.DiscriminatorType.Declaration;
        }

        [JsonProperty("declarationOf", NullValueHandling = NullValueHandling.Ignore)]
        public List<DeclarationComponentItem> DeclarationOf { get; set; } = new List<DeclarationComponentItem>();
    }

    /// <summary>
    /// One declared component: its id, the specification node it is an instance of and the ids of
    /// its sub-components.
    /// </summary>
    public class DeclarationComponentItem
    {
        [JsonProperty("@id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("specification", NullValueHandling = NullValueHandling.Ignore)]
        public string Specification { get; set; }

        [JsonProperty("components")]
        public List<string> Components { get; set; } = new List<string>();

        [JsonProperty("additionalData", NullValueHandling = NullValueHandling.Ignore)]
        public object AdditionalData { get; set; }
    }
}
