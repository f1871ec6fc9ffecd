/*
 * Exposes a UV lamp to the driver as four properties: serial and product number strings read from
 * "Info.UVLamp", an integer lamp state, and an auto-on setting. Each is queued for device
 * communication, with a flag derived from whether the lamp is configured. A request to set the
 * state goes through a preflight that refuses a repeat of a pending transition, then sets an on-
 * or off-in-progress busy flag and recalculates readiness. Device replies then drive the state and
 * clear those flags. DoInit must run before Lamp or any handler is used, because it creates every
 * property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Modules
{
    internal class ModuleUVLamp : Module
    {
        /// <summary>
        /// Lamp state, limited to the five named values added in DoInit; also exposed through Lamp
        /// and always appended by GetListFWPropertiesMappedToVanquishProperties.
        /// </summary>
        private VwdPropertyInt m_PropertyUvLamp;
        private VwdPropertyString m_PropertyUvSerialNumber;
        private VwdPropertyString m_PropertyUvProductNumber;
        private VwdPropertyInt m_PropertyUvAutoOn;

        public ModuleUVLamp()
        {
        }

        /// <summary>
        /// Only the main device is stored here; communication, driver info and properties are
        /// assigned later in DoInit.
        /// </summary>
        public ModuleUVLamp(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        internal VwdPropertyInt Lamp
        {
            get { return m_PropertyUvLamp; }
        }

        protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // The `as` cast yields null for driver info not implementing IVWDDriverInfo, and
            // OnValueUpdatedUvSerialNumber later reads Cfg through this field.
            m_DriverInfo = driverInfo as IVWDDriverInfo;
            m_CommLink = commLink;
            m_Owner = owner;
            // Both queues are recreated on each init;
            // GetListFWPropertiesMappedToVanquishProperties enumerates m_ParameterQueue to build
            // its result.
            m_ModuleQueue = new Queue<IVanquish_Module>();
            m_ParameterQueue = new Queue<IVanquish_Property>();

            m_PropertyUvSerialNumber = new VwdPropertyString(
                DDK,
                DDKMainDevice,
                "UvLamp_SerialNo",
                Resources.hidUvLamp_SerialNo,
                AuditLevel.AlwaysDump,
                17);
            // Serial number (position 0) and product number (position 2) share the "Info.UVLamp"
            // symbol; only the serial number subscribes to ValueUpdated.
            AttachSymbolToPropertyQueue(
                m_PropertyUvSerialNumber,
                "Info.UVLamp",
                0,
                true,
                !Cfg.IsUVLampConfigured(),
                false,
                VanquishUtilities.StringEncodingMode.UTF8);
            m_PropertyUvSerialNumber.ValueUpdated += OnValueUpdatedUvSerialNumber;

            m_PropertyUvProductNumber = new VwdPropertyString(
                DDK,
                DDKMainDevice,
                "UvLamp_ProductNumber",
                Resources.hidUvLamp_ProductNumber,
                AuditLevel.AlwaysDump,
                17);
            AttachSymbolToPropertyQueue(
                m_PropertyUvProductNumber,
                "Info.UVLamp",
                2,
                true,
                !Cfg.IsUVLampConfigured(),
                true,
                VanquishUtilities.StringEncodingMode.UTF8);

            m_PropertyUvLamp = new VwdPropertyInt(
                DDK,
                DDKMainDevice,
                "UV_Lamp",
                Resources.hidUV_Lamp,
                AuditLevel.NormalAndDump,
                0,
                1); // Default values are fixed, 'Off' = 0, 'On' = 1
            // OnValueResponseUvLamp writes -1 while igniting, -3 while shutting down and -2 after
            // a failed change, so these numbers must match that handler.
            m_PropertyUvLamp.Property.DataType.AddNamedValue("Shutdown", -3); // Attention: Do not change Named Values! They are required for proper communication.
            m_PropertyUvLamp.Property.DataType.AddNamedValue("Error", -2);
            m_PropertyUvLamp.Property.DataType.AddNamedValue("Ignition", -1);
            m_PropertyUvLamp.Property.DataType.AddNamedValue("Off", 0);
            m_PropertyUvLamp.Property.DataType.AddNamedValue("On", 1);
            // With NamedValuesOnly set, only -3 to 1 are accepted, and Update(0) starts the state
            // at Off until the device reports otherwise.
            m_PropertyUvLamp.Property.DataType.NamedValuesOnly = true;
            m_PropertyUvLamp.Property.ImmediateNotReady = true;
            m_PropertyUvLamp.Property.Update(0);
            // A set request runs PreflightUvLamp, then OnUvLamp; the device reply later arrives in
            // OnValueResponseUvLamp.
            m_PropertyUvLamp.Property.OnPreflightSetProperty += PreflightUvLamp;
            m_PropertyUvLamp.Property.OnSetProperty += OnUvLamp;
            m_PropertyUvLamp.ValueResponseHandler += OnValueResponseUvLamp;
            AttachSymbolToPropertyQueue(
                m_PropertyUvLamp,
                "UVLamp",
                -1,
                false,
                !Cfg.IsUVLampConfigured());

            m_PropertyUvAutoOn = new VwdPropertyInt(
                DDK,
                DDKMainDevice,
                "AutoactivateUV_Lamp",
                Resources.hidAutoactivateUV_Lamp,
                AuditLevel.AlwaysDump,
                typeof(UVAutoOnState));
            AttachSymbolToPropertyQueue(
                m_PropertyUvAutoOn,
                "UVLamp.AutoOn",
                -1,
                false,
                !Cfg.IsUVLampConfigured());
        }

        void OnValueUpdatedUvSerialNumber(object sender, ValueUpdatedEventArgs eventArgs)
        {
            // Warns only for a non-empty serial number other than "*" while the lamp is not
            // configured.
            if (!String.IsNullOrEmpty(m_PropertyUvSerialNumber.Property.Value) &&
                !m_DriverInfo.Cfg.IsUVLampConfigured() &&
                !m_PropertyUvSerialNumber.Property.Value.Equals("*"))
            {
                m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Warning, Resources.Message_UVLamp_not_configured);
            }
        }

        internal void PreexecPreflightBusyExceptLampsShutterGrating(
            SetPropertyEventArgs e)
        {
            MainDevice.PreexecPreflightBusyExceptLampsShutterGrating(e);
        }

        private void PreflightUvLamp(SetPropertyEventArgs eventArgs)
        {
            // Busy checks apply only during a pre-exec check. Example: requesting 1 while
            // UVLampOnInProgress is set audits an error and returns, skipping the shared
            // preflight. Requesting 0 in that state is not blocked here, because only the matching
            // flag is checked.
            if (eventArgs.RunContext.IsPreExecCheck)
            {
                if (VanquishVWDUtils.Int32FromIntEventArgs(eventArgs) == 1)
                {
                    if (BusyStateController.IsBusy(BusyFlag.UVLampOnInProgress))
                    {
                        DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Warn_Lamp_already_changing_state_no_second_call);
                        return;
                    }
                }
                else if (VanquishVWDUtils.Int32FromIntEventArgs(eventArgs) == 0)
                {
                    if (BusyStateController.IsBusy(BusyFlag.UVLampOffInProgress))
                    {
                        DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Warn_Lamp_already_changing_state_no_second_call);
                        return;
                    }
                }
            }

            // Also reached for requests of -3, -2 or -1, which get no busy check of their own.
            PreexecPreflightBusyExceptLampsShutterGrating(eventArgs);
        }

        private void OnUvLamp(SetPropertyEventArgs eventArgs)
        {
            // Values other than 0 and 1 set no flag, but readiness is still recalculated.
            if (VanquishVWDUtils.Int32FromIntEventArgs(eventArgs) == 1)
            {
                BusyStateController.SetBusy(BusyFlag.UVLampOnInProgress, true);
            }
            else if (VanquishVWDUtils.Int32FromIntEventArgs(eventArgs) == 0)
            {
                BusyStateController.SetBusy(BusyFlag.UVLampOffInProgress, true);
            }

            MainDevice.CalculateReady();
        }

        private void OnValueResponseUvLamp(VanquishCommPackage cmd)
        {
            ECommunicationResults ecResult = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            if (ecResult == ECommunicationResults.Successful)
            {
                // On success the reported integer becomes the new state, and the audit message
                // follows that stored value.
                var value = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);

                m_PropertyUvLamp.Property.Update(value);

                if (m_PropertyUvLamp.Property.Value != null && m_PropertyUvLamp.Property.Value.Value == 1)
                {
                    DDKMainDevice.AuditMessage(AuditLevel.Message, Resources.Message_UV_Lamp_on);
                }

                if (m_PropertyUvLamp.Property.Value != null && m_PropertyUvLamp.Property.Value.Value == 0)
                {
                    DDKMainDevice.AuditMessage(AuditLevel.Message, Resources.Warn_UV_Lamp_off);
                }

                // Both flags are cleared whatever value was reported, ending any pending
                // transition.
                BusyStateController.SetBusy(BusyFlag.UVLampOffInProgress, false);
                BusyStateController.SetBusy(BusyFlag.UVLampOnInProgress, false);
            }
            else if (ecResult == ECommunicationResults.Waiting)
            {
                // A waiting reply carries the direction in the second response parameter: 1 means
                // ignition (state -1), 0 means shutdown (state -3). Any other value leaves the
                // state and flags unchanged.
                var spd = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 1);

                if (spd == 1)
                {
                    BusyStateController.SetBusy(BusyFlag.UVLampOnInProgress, true);
                    m_PropertyUvLamp.Property.Update(-1);
                    DDKMainDevice.AuditMessage(AuditLevel.Message, Resources.Message_UV_Lamp_igniting);
                }

                if (spd == 0)
                {
                    BusyStateController.SetBusy(BusyFlag.UVLampOffInProgress, true);
                    m_PropertyUvLamp.Property.Update(-3);
                    DDKMainDevice.AuditMessage(AuditLevel.Message, Resources.Message_UV_Lamp_shutdown);
                }
            }
            else if (ecResult == ECommunicationResults.Error)
            {
                bool bStop;

                // When the parser sets bStop, nothing below runs, so the state and busy flags stay
                // as they were.
                VwdParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response, out bStop);

                if (bStop == false)
                {
                    m_PropertyUvLamp.Property.Update(-2);
                    // The abort message is raised only if a transition was still pending when the
                    // error arrived.
                    if (BusyStateController.IsBusy(BusyFlag.UVLampOnInProgress) || BusyStateController.IsBusy(BusyFlag.UVLampOffInProgress))
                    {
                        DDKMainDevice.AuditMessage(AuditLevel.Abort, Resources.Err_UV_Lamp_state_change_failed);
                    }

                    // The direction comes from the sent request at position 10. A request for 1
                    // clears only the on flag, 0 clears only the off flag, and anything else
                    // clears both.
                    var onOffDriverInfo = VanquishVWDUtils.GetIntParameterFromRequest(cmd.SendString, 10);

                    if (onOffDriverInfo == 1)
                    {
                        BusyStateController.SetBusy(BusyFlag.UVLampOnInProgress, false);
                    }
                    else if (onOffDriverInfo == 0)
                    {
                        BusyStateController.SetBusy(BusyFlag.UVLampOffInProgress, false);
                    }
                    else
                    {
                        BusyStateController.SetBusy(BusyFlag.UVLampOnInProgress, false);
                        BusyStateController.SetBusy(BusyFlag.UVLampOffInProgress, false);
                    }
                }
            }
        }

        internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
        {
            ArrayList alVanquishProperties = new ArrayList();

            foreach (IVanquish_Property vanquishProperty in m_ParameterQueue)
            {
                // Symbol names are de-duplicated, so a property queued twice appears once.
                if (!alVanquishProperties.Contains(vanquishProperty.InternalSymbolName))
                {
                    alVanquishProperties.Add(vanquishProperty.InternalSymbolName);
                }
            }

            // The lamp symbol is appended after the loop without the Contains check.
            alVanquishProperties.Add(m_PropertyUvLamp.InternalSymbolName);
            return alVanquishProperties;
        }
    }
}
