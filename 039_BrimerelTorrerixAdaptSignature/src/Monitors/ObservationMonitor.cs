/*
 * Shared logic for observation monitors: the subclass supplies a trigger that turns string values
 * into signature data, and this class wraps that data in a clone of the template item. The
 * constructor reads trigger, isAbout and isAboutDevice from the template with macros expanded.
 * Each generation clones the template, sets its payload, resolves system and isAboutDevice tokens
 * against the device, then restamps times and id. The result is a single-item list, or null
 * whenever nothing is produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Adapt.Signature.Triggers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
    internal abstract class ObservationMonitor : ItemMonitor
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger("Adapt.Signature");

        protected abstract IItemTrigger<string, SignatureData_ValueBase> ItemTrigger { get; }

        protected ObservationMonitor(ObservationSignatureItem signatureItemTemplate,
                                     ICmInstrument instrument,
                                     ICmDevice device,
                                     IDictionary<string, string> deviceMacros) : base(signatureItemTemplate, instrument, device, deviceMacros)
        {
            // Read once here from the template; clones lose AdditionalData in UpdateSignatureItem,
            // while the template keeps it.
            Trigger = GetJObjectPropertyValue(signatureItemTemplate, "trigger");
            IsAbout = GetJObjectPropertyValue(signatureItemTemplate, "isAbout");
            IsAboutDevice = GetIsAboutDeviceOrDefault(signatureItemTemplate);
        }

        #region Properties
        internal string IsAbout { get; }

        public override string Trigger { get; }
        public override string IsAboutDevice { get; }
        #endregion

        #region Methods

        public override IEnumerable<SignatureItemBaseWithId> GenerateSignatureItems<T>(IValueProvider<T> valueProvider)
        {
            var signatureItems = new List<SignatureItemBaseWithId>();
            // Only string-valued providers are handled; any other provider yields null, which
            // InstrumentMonitor skips.
            if (!(valueProvider is IValueProvider<string> stringValueProvider))
            {
                return null;
            }
            var signatureData = ItemTrigger.GetSignatureData(stringValueProvider);

            // A null result means the trigger produced nothing for these values.
            if (signatureData == null)
            {
                return null;
            }

            try
            {
                s_Log.Info("Generating observation signature result for " + Device.Name);
                // The following code find the correct signature item for the observation value
                // by cloning the template value updating it.
                var newSignatureItem = SignatureHelper.CloneSignatureItem(SignatureItemTemplate) as ObservationSignatureItem;

                if (newSignatureItem is null)
                {
                    s_Log.Error("Signature could not be cloned or converted to ObservationSignatureItem");
                    return null;
                }

                // Only the first data element becomes the payload; an empty sequence leaves the
                // payload null.
                newSignatureItem.Payload = signatureData.FirstOrDefault();

                // resolve isAboutDevice tokens
                var isAboutDeviceResolver = new IsAboutDeviceTokenResolver(IsAboutDevice, Device);

                // resolve system tokens to the current device
                var systemResolver = new SystemTokenResolver(Device);

                var tokenResolvers = new List<ITokenResolver> { systemResolver, isAboutDeviceResolver };
                var resolver = new Resolver(tokenResolvers);

                // Resolve
                resolver.Resolve(newSignatureItem);

                // Stamped after resolving, so the published item carries current times and a fresh
                // id suffix.
                UpdateSignatureItem(newSignatureItem);

                // RootModuleName comes from the root of the monitored device, not from the device
                // itself.
                signatureItems.Add(new SignatureItemBaseWithId { SignatureItemBase = newSignatureItem, InstrumentName = Instrument.Name, RootModuleName = Device.GetRootDevice().Name });

                return signatureItems;

            }
            catch (Exception e)
            {
                s_Log.Error(e);
            }
            return null;
        }

        #endregion
    }
}
