using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Adapt.Signature.Triggers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
	/// <summary>
	/// Class that checks for any signature item of type 'setting' for every module in the Instrument
	/// </summary>
	internal sealed class SettingMonitor : ItemMonitor
	{
		private readonly ScalarValueTrigger m_ItemTrigger;

		/// <summary>
		/// Copy Ctor: Initializes a new instance of the <see cref="SettingMonitor"/> class.
		/// </summary>
		/// <param name="signatureItemTemplate">A <see cref="SettingSignatureItem"/> definition to set up this monitor</param>
		/// <param name="instrument">The <see cref="ICmInstrument">Instrument</see> represented by this monitor</param>
		/// <param name="device">The <see cref="ICmDevice">Device</see> represented by this monitor</param>
		/// <param name="deviceMacros">Dictionary containing token-value replacements to be applied when a token from
		/// the signature item (e.g. DeviceId) can't be resolved via the device or instrument</param>
		internal SettingMonitor(
			SettingSignatureItem signatureItemTemplate,
			ICmInstrument instrument,
			ICmDevice device,
			IDictionary<string, string> deviceMacros)
			: base(signatureItemTemplate, instrument, device, deviceMacros)
		{

			// The unit is read from the template and handed to the trigger along with IsAbout.
			IsAbout = GetJObjectPropertyValue(signatureItemTemplate, "isAbout");
			IsAboutDevice = GetIsAboutDeviceOrDefault(signatureItemTemplate);
			var unit = GetJObjectPropertyValue(signatureItemTemplate, "cmUnit");
			m_ItemTrigger = new ScalarValueTrigger(Trigger, IsAbout, unit);
		}

		/// <inheritdoc />
		public override string Trigger
		{
			// Setting items always use the fixed trigger name "changed".
			get => "changed";
		}

		/// <inheritdoc />
		public override string IsAboutDevice { get; }

		internal string IsAbout { get; }

		/// <summary>
		/// Retrieve the mandatory data of the <see cref="SettingSignatureItem"/>
		/// </summary>
		/// <typeparam name="T">The type of the result: <see cref="string"/></typeparam>
		/// <param name="valueProvider">Callback for value retrieval</param>
		/// <returns>The result data</returns>
		public override IEnumerable<SignatureItemBaseWithId> GenerateSignatureItems<T>(IValueProvider<T> valueProvider) 
		{
			var result = new List<SignatureItemBaseWithId>();
			// Only string value providers are handled. Any other provider gives null, not an empty
			// list.
			if (!(valueProvider is IValueProvider<string> valueProviderCasted))
				return null;

			// A null from the trigger means there is nothing to report.
			var settingSignatureData = m_ItemTrigger.GetSignatureData(valueProviderCasted);
			if (settingSignatureData == null)
				return null;

			try
			{
				s_Log.Info("Generating setting signature result for " + Device.Name);
				// The template is cloned so it keeps its tokens unresolved for later runs.
				var signatureItem = SignatureHelper.CloneSignatureItem(SignatureItemTemplate) as SettingSignatureItem;
				// Only the first signature data element becomes the payload.
				signatureItem.Payload = settingSignatureData.FirstOrDefault();

				var isAboutTokenResolver = new IsAboutDeviceTokenResolver(IsAboutDevice, Device);
				var deviceTokenResolver = new SystemTokenResolver(Device);

				// The system resolver is asked before the is-about resolver.
				var resolver = new Resolver(new List<ITokenResolver> { deviceTokenResolver, isAboutTokenResolver });
				resolver.Resolve(signatureItem);

				UpdateSignatureItem(signatureItem);

				result.Add(new SignatureItemBaseWithId
				{
					SignatureItemBase = signatureItem,
					InstrumentName = Instrument.Name,
					RootModuleName = Device.GetRootDevice().Name
				});
			
				return result;
			}
			catch (Exception ex)
			{
				// Any failure is logged and reported as null, the same result as no change.
				s_Log.Error(ex);
			}

			return null;
		}

		/// <summary>static logger used for all instances of this class</summary>
		private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
	}
}
