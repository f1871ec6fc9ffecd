using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;

using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Triggers;

namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
	/// <summary>
	/// Class that checks for any signature item of type observation of type aggregation for every module in the Instrument
	/// </summary>
	internal sealed class AggregationObservationMonitor : ObservationMonitor
	{
		private readonly AggregationValueTrigger m_ItemTrigger;

		/// <summary>
		/// Copy Ctor: Initializes a new instance of the <see cref="AggregationObservationMonitor"/> class.
		/// </summary>
		/// <param name="signatureItemTemplate">an <see cref="ObservationSignatureItem"/> definition to set up this monitor</param>
		/// <param name="instrument">The <see cref="ICmInstrument"/> represented by this monitor</param>
		/// <param name="device">The <see cref="ICmDevice"/> represented by this monitor</param>
		/// <param name="deviceMacros">Dictionary containing token-value replacements to be applied when a token from
		/// the signature item (e.g. DeviceId) can't be resolved via the device or instrument</param>
		internal AggregationObservationMonitor(
			ObservationSignatureItem signatureItemTemplate,
			ICmInstrument instrument,
			ICmDevice device,
			IDictionary<string, string> deviceMacros)
			: base(signatureItemTemplate, instrument, device, deviceMacros)
		{
			// The three checks run in this order so each cast below can rely on the one before it.
			// A Value that is not a string is deserialized from an empty string.
			if ((SignatureItemTemplate as ObservationSignatureItem).Payload == null)
			{
				throw new ArgumentException("signatureItemTemplate.Payload must not be null.");
			}

			if (!((SignatureItemTemplate as ObservationSignatureItem).Payload is SignatureData_JsonValue))
			{
				throw new ArgumentException("signatureItemTemplate.Payload is no SignatureData_JsonValue");
			}

			if (((SignatureItemTemplate as ObservationSignatureItem).Payload as SignatureData_JsonValue).Value == null)
			{
				throw new ArgumentException("signatureItemTemplate.Payload.Value must not be null.");
			}

			var agrregationValue = JsonConvert.DeserializeObject<AgrregationValue>(((SignatureItemTemplate as ObservationSignatureItem).Payload as SignatureData_JsonValue).Value as string ?? string.Empty);
			var unit = GetJObjectPropertyValue(signatureItemTemplate, "cmUnit");
			// Any missing or invalid interval comes back as int.MaxValue, which the log messages
			// say never triggers the monitor. Construction still succeeds.
			var intervalInMinutes = GetIntervalInMinutes(signatureItemTemplate);
			m_ItemTrigger = new AggregationValueTrigger(Trigger, IsAbout, intervalInMinutes, unit, agrregationValue);
		}

		/// <summary>
		/// Retrieves the <see cref="IItemTrigger{TValueProvider, TResult}"/> for <see cref="AggregationObservationMonitor"/>.
		/// </summary>
		protected override IItemTrigger<string, SignatureData_ValueBase> ItemTrigger => m_ItemTrigger;

		/// <summary>
		/// Retrieves the start time for the given interval.
		/// </summary>
		protected override DateTimeOffset GetStartTime()
		{
			// The trigger owns the window, so the start time is whatever it last recorded.
			return m_ItemTrigger.LastStartTime;
		}

		/// <summary>
		/// Retrieves the interval in minutes defined in the additional data of the signature item
		/// </summary>
		/// <param name="signatureItemTemplate">The signature item from which to extract the interval from</param>
		private static int GetIntervalInMinutes(ObservationSignatureItem signatureItemTemplate)
		{
			// This covers both a missing AdditionalData and one that is not a JSON object.
			if (!(((SignatureItemBase)signatureItemTemplate).AdditionalData is JObject additionalData))
			{
				s_Log.Error("No AdditionalData element was found in the JSON. Returning a maximum value which will not trigger the ObservationMonitor.");
				return int.MaxValue;
			}

			var interval = additionalData.Property(Constants.AdditionalData.IntervalInMinutesName);
			int? intervalInMinutes;
			try
			{
				// A missing property leaves null and falls through to the range check. A value
				// that cannot convert to int throws here instead.
				intervalInMinutes = interval?.Value.Value<int>();
			}
			catch (Exception exception)
			{
				s_Log.Error("An invalid value for intervalInMinutes property was found in the JSON. Returning the maximum value which will not trigger the ObservationMonitor.", exception);
				return int.MaxValue;
			}

			// Both bounds are inclusive. An out-of-range value gets the same int.MaxValue fallback
			// as a missing property.
			if (intervalInMinutes.HasValue && intervalInMinutes.Value >= Constants.TriggerInterval.MinValueInMin && intervalInMinutes.Value <= Constants.TriggerInterval.MaxValueInMin)
			{
				return intervalInMinutes.Value;
			}

			s_Log.Error("No intervalInMinutes property was found in the JSON or the property is set to an invalid value. Value must be an integer and in range [1; 10080] (from one minute to one week). Returning the maximum value which will not trigger the ObservationMonitor.");
			return int.MaxValue;
		}


		/// <summary>static logger used for all instances of this class</summary>
		private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
	}
}
