using log4net;
using System;
using System.Collections.Generic;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Adapt.Signature.Triggers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;


namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
	/// <summary>
	/// Class that checks for any signature item of type 'event' for every module in the <see cref="ICmInstrument">Instrument</see> using audit trail messages
	/// </summary>
	internal sealed class EventMonitor : ItemMonitor
	{
		private readonly EventValueTrigger m_ItemTrigger;

		internal string TriggerAuditTrailMessageResourceId;
		internal string TriggerAuditTrailMessageText;
		internal string TriggerAuditTrailDevice;

		/// <summary>
		/// Copy Ctor: Initializes a new instance of the <see cref="EventMonitor"/> class.
		/// </summary>
		/// <param name="signatureItemTemplate">An <see cref="EventSignatureItem"/> definition to set up this monitor</param>
		/// <param name="instrument">The <see cref="ICmInstrument">Instrument</see> represented by this monitor</param>
		/// <param name="device">The <see cref="ICmDevice">Device</see> represented by this monitor</param>
		/// <param name="deviceMacros">Dictionary containing token-value replacements to be applied when a token from
		/// the signature item (e.g. DeviceId) can't be resolved via the device or instrument</param>
		/// <exception cref="ArgumentException"></exception>
		internal EventMonitor(
			EventSignatureItem signatureItemTemplate,
			ICmInstrument instrument,
			ICmDevice device,
			IDictionary<string, string> deviceMacros)
			: base(signatureItemTemplate, instrument, device, deviceMacros)
		{
			TriggerAuditTrailDevice = GetJObjectPropertyValue(signatureItemTemplate, "triggerAuditTrailDevice");
			TriggerAuditTrailMessageResourceId = GetJObjectPropertyValue(signatureItemTemplate, "triggerAuditTrailMessageResourceId");
			TriggerAuditTrailMessageText = GetJObjectPropertyValue(signatureItemTemplate, "triggerAuditTrailMessageText");

			Constants.EventTriggerType triggerType;

			// The resource id takes precedence over the message text when both are set. With
			// neither set, construction fails, so every event monitor has a trigger.
			if (!string.IsNullOrWhiteSpace(TriggerAuditTrailMessageResourceId))
			{
				Trigger = TriggerAuditTrailMessageResourceId;
				triggerType = Constants.EventTriggerType.ResourceId;
			}
			else if (!string.IsNullOrWhiteSpace(TriggerAuditTrailMessageText))
			{
				triggerType = Constants.EventTriggerType.MessageText;
				Trigger = TriggerAuditTrailMessageText;
			}
			else
			{
				throw new ArgumentException("For the event neither triggerAuditTrailMessageResourceId nor triggerAuditTrailMessageText is set.");
			}

			IsAboutDevice = GetIsAboutDeviceOrDefault(signatureItemTemplate);

			m_ItemTrigger = new EventValueTrigger(Trigger, TriggerAuditTrailDevice, triggerType);
		}

		/// <inheritdoc />
		public override string Trigger { get; }

		/// <inheritdoc />
		public override string IsAboutDevice { get; }

		/// <summary>
		/// Retrieve the mandatory data of the <see cref="EventSignatureItem"/>
		/// </summary>
		/// <typeparam name="T">The type of the result: <see cref="ICmInstrumentLogItem"/></typeparam>
		/// <param name="valueProvider">Callback for value retrieval</param>
		/// <returns>The result data</returns>
		public override IEnumerable<SignatureItemBaseWithId> GenerateSignatureItems<T>(IValueProvider<T> valueProvider)
		{
			// Only providers of instrument log items are handled. Any other provider gives null.
			if (!(valueProvider is IValueProvider<ICmInstrumentLogItem> valueProviderCasted))
				return null;

			try
			{
				var result = new List<SignatureItemBaseWithId>();

				s_Log.Debug("Generating Event signature for " + Device?.Name);
				var eventSignatureDatas = m_ItemTrigger?.GetSignatureData(valueProviderCasted);
				if (eventSignatureDatas == null)
					return null;

				// One signature item is produced per log entry. Null entries are skipped.
				foreach (var instrumentLogItem in eventSignatureDatas)
				{
					if (instrumentLogItem != null)
					{
						// A fresh clone is made per entry so tokens resolved for one entry do not
						// carry over to the next.
						var signatureItem = SignatureHelper.CloneSignatureItem(SignatureItemTemplate) as EventSignatureItem;
						var instrumentLogItemResolver = new InstrumentLogItemResolver(instrumentLogItem);
						var isAboutTokenResolver = new IsAboutDeviceTokenResolver(IsAboutDevice, Device);
						var deviceTokenResolver = new SystemTokenResolver(Device);
						// The log item resolver is first, so event tokens are resolved from the
						// entry before device or is-about resolvers are asked.
						var resolver = new Resolver(new List<ITokenResolver> { instrumentLogItemResolver, deviceTokenResolver, isAboutTokenResolver });
						resolver.Resolve(signatureItem);
						// An event has no duration, so both start and end are the entry's time.
						UpdateSignatureItem(signatureItem, instrumentLogItem.Time, instrumentLogItem.Time);

						result.Add(new SignatureItemBaseWithId
						{
							SignatureItemBase = signatureItem,
							InstrumentName = Instrument.Name,
							RootModuleName = Device.GetRootDevice().Name,
						});
					}
				}

				return result;
			}

			catch (Exception ex)
			{
				s_Log.Error(ex);
				// An exception discards all items already built in this call.
				return null;
			}
		}

		/// <summary>static logger used for all instances of this class</summary>
		private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
	}
}
