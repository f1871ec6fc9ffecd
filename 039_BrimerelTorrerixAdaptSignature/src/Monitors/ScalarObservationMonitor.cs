/*
 * Observation monitor for JsonValue payloads that feeds values to a ScalarValueTrigger built from
 * the template's trigger, isAbout and cmUnit settings.
 */
using System.Collections.Generic;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.Triggers;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
    internal sealed class ScalarObservationMonitor : ObservationMonitor
    {
        internal ScalarObservationMonitor(ObservationSignatureItem signatureItemTemplate,
                                          ICmInstrument instrument,
                                          ICmDevice device,
                                          IDictionary<string, string> deviceMacros) : base(signatureItemTemplate, instrument, device, deviceMacros)
        {
            var cmUnit = GetJObjectPropertyValue(signatureItemTemplate, "cmUnit");
            // The base constructor has already run, so Trigger and IsAbout are populated here;
            // cmUnit goes through the same macro expansion and may be null.
            m_ItemTrigger = new ScalarValueTrigger(Trigger, IsAbout, cmUnit);
        }

        #region Fields

        private readonly ScalarValueTrigger m_ItemTrigger;
        #endregion

        protected override IItemTrigger<string, SignatureData_ValueBase> ItemTrigger => m_ItemTrigger;
    }
}
