/*
 * Base class for monitors that turn an instrument value source into signature items built from a
 * template item. It holds the template, the device, the instrument and a macro map. Derived
 * classes use its helpers to read AdditionalData properties with $-macros expanded, and to stamp
 * each generated item with times and a fresh id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Triggers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using Newtonsoft.Json.Linq;

namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
    internal abstract class ItemMonitor : IItemMonitor
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger("Adapt.Signature");

        #region Properties

        public abstract string Trigger { get; }
        public abstract string IsAboutDevice { get; }

        protected SignatureItemBase SignatureItemTemplate { get; }
        protected ICmDevice Device { get; }
        protected ICmInstrument Instrument { get; }
        protected IDictionary<string, string> DeviceMacros { get; }

        #endregion

        #region Constructor

        protected ItemMonitor(SignatureItemBase signatureItemTemplate,
                              ICmInstrument instrument,
                              ICmDevice device,
                              IDictionary<string, string> deviceMacros)
        {
            SignatureItemTemplate = signatureItemTemplate;
            // Only the device is required; the template, instrument and macro map are stored
            // unchecked.
            Device = device ?? throw new ArgumentNullException(nameof(device));
            Instrument = instrument;
            DeviceMacros = deviceMacros;
        }

        #endregion

        #region Methods

        protected virtual DateTimeOffset GetStartTime()
        {
            return DateTimeOffset.Now;
        }

        protected virtual DateTimeOffset GetEndTime()
        {
            return DateTimeOffset.Now;
        }

        public abstract IEnumerable<SignatureItemBaseWithId> GenerateSignatureItems<T>(IValueProvider<T> valueProvider);

        /// <summary>
        /// The Id keeps its text before the first colon and gets a fresh 32-hex-digit GUID suffix,
        /// so "obs:old" becomes "obs:" plus new hex, and an Id without a colon keeps its whole text
        /// as the prefix. AdditionalData is cleared, so the item is published without it.
        /// </summary>
        protected void UpdateSignatureItem(SignatureItemBase signatureItem,
                                           DateTimeOffset? startTime = null,
                                           DateTimeOffset? endTime = null)
        {
            signatureItem.TimeStart = startTime ?? GetStartTime();
            signatureItem.TimeEnd = endTime ?? GetEndTime();

            var identifier = signatureItem.Id.Split(':').FirstOrDefault();
            signatureItem.Id = string.Join(":", identifier, Guid.NewGuid().ToString("N"));
            signatureItem.AdditionalData = null;
        }


        /// <summary>
        /// Falls back to the monitored device's path when isAboutDevice is absent or blank after
        /// macro expansion.
        /// </summary>
        protected string GetIsAboutDeviceOrDefault(SignatureItemBase signatureItemTemplate)
        {
            if (signatureItemTemplate == null)
            {
                return null;
            }

            // get the isAboutDevice of additional data for referencing the device that is referred to
            var isAboutDevice = GetJObjectPropertyValue(signatureItemTemplate, "isAboutDevice");
            
            if (string.IsNullOrWhiteSpace(isAboutDevice))
            {
                isAboutDevice = Device.Path;
            }

            return isAboutDevice;
        }

        protected string GetJObjectPropertyValue(SignatureItemBase signatureItemTemplate, string propertyName)
        {
            if (!(signatureItemTemplate.AdditionalData is JObject parsedPayload))
            {
                return null;
            }

            try
            {
                var prop = parsedPayload.Property(propertyName);
                if (prop != null)
                {
                    // This regex replaces the $-macros with the mapped device path of the macro,
                    // or with the device path followed by the macro name when no mapping exists.
                    return Regex.Replace(prop.Value.Value<string>(), @"\$\w+", match =>
                    {
                        // With DeviceMacros {pump: "A.P1"} and Device.Path "A.D", "$pump.Flow"
                        // becomes "A.P1.Flow", while the unmapped "$temp" becomes "A.D.temp".
                        var matchToken = match.Value.Substring(1);
                        var mappedMatchToken = DeviceMacros.TryGetValue(matchToken, out var value) ? value : Device.Path + "." + matchToken;
                        return mappedMatchToken;

                    });
                }
            }
            catch (Exception e)
            {
                // A null property value or a null macro map lands here, and the method returns
                // null.
                s_Log.Error(e);
            }

            return null;
        }

        #endregion
    }
}
