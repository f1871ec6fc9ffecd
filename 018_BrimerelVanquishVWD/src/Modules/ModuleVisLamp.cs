/*
 * Visible-lamp module. DoInit creates four VWD properties (serial number, product number, lamp
 * state and auto-on), binds them to firmware symbols, and excludes them from the symbol table when
 * the configuration has no visible lamp. Switching the lamp runs in three steps that share the
 * MainDevice's busy flags. The preflight handler warns about a repeated request, the set handler
 * marks the on or off transition busy, and the value response handler clears or keeps those flags
 * depending on whether the reply is a success, status or error package. Lamp states -3 to 1 are
 * named Shutdown, Error, Ignition, Off and On.
 */
using System.Collections;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;


namespace Brimerel.Vanquish.VWD.Modules
{
    /// <summary>
    /// encapsulates visible-lamp-properties/methods
    /// </summary>
    class ModuleVisLamp : Module
    {
        /// <summary>
        /// Leaves m_MainDevice null; BusyStateController reads through it, so the lamp handlers
        /// need the other constructor.
        /// </summary>
        public ModuleVisLamp() { }
        public ModuleVisLamp(MainDevice mainDevice) {
            m_MainDevice = mainDevice;
        }

        private VwdPropertyString m_prop_VIS_SN;
        private VwdPropertyString m_prop_VIS_PN;
        private VwdPropertyInt m_prop_VISLamp;
        private VwdPropertyInt m_prop_VISAutoOn;

        internal VwdPropertyInt Lamp
        {
            get { return m_prop_VISLamp; }
        }

        protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // The as-cast yields null for other driver info types, and then DDK, DDKMainDevice and
            // Cfg are null too.
            this.m_DriverInfo = driverInfo as IVWDDriverInfo;
            this.m_CommLink = commLink;
            this.m_Owner = owner;
            // The queues must exist before the Attach calls below, which enqueue into
            // m_ParameterQueue.
            this.m_ModuleQueue = new Queue<IVanquish_Module>();
            this.m_ParameterQueue = new Queue<IVanquish_Property>();

            UnitConversion unitConv = new UnitConversion();

            m_prop_VIS_SN = new VwdPropertyString(DDK, DDKMainDevice, "VisLamp_SerialNo", Resources.hidVisLamp_SerialNo, AuditLevel.InternalFileter, 17);
            // Read-only, position 0 of the Info.VISLamp symbol; excluded from the symbol table
            // when no visible lamp is configured.
            AttachSymbolToPropertyQueue(m_prop_VIS_SN, "Info.VISLamp", 0, ReadOnly, !Cfg.IsVISLampConfigured());
            m_prop_VIS_SN.ValueUpdated += PropVisSnOnValueUpdated;

            m_prop_VIS_PN = new VwdPropertyString(DDK, DDKMainDevice, "VisLamp_ProductNumber", Resources.hidVisLamp_ProductNumber, AuditLevel.InternalFileter, 17);
            // Same symbol at position 2; unlike the serial number, error packages are ignored for
            // this property.
            AttachSymbolToPropertyQueue(m_prop_VIS_PN, "Info.VISLamp", 2, ReadOnly, !Cfg.IsVISLampConfigured(), true, VanquishUtilities.StringEncodingMode.NoEscapeEncoding);

            m_prop_VISLamp = new VwdPropertyInt(DDK, DDKMainDevice, "Visible_Lamp", Resources.hidVisible_Lamp, AuditLevel.InfoMajor, 0, 1);
            // The negative values are never requested here; the response handler sets them to show
            // a state. NamedValuesOnly restricts the property to these five names.
            m_prop_VISLamp.Property.DataType.AddNamedValue("Shutdown", -3);
            m_prop_VISLamp.Property.DataType.AddNamedValue("Error", -2);
            m_prop_VISLamp.Property.DataType.AddNamedValue("Ignition", -1);
            m_prop_VISLamp.Property.DataType.AddNamedValue("Off", 0);
            m_prop_VISLamp.Property.DataType.AddNamedValue("On", 1);
            m_prop_VISLamp.Property.DataType.NamedValuesOnly = true;
            m_prop_VISLamp.Property.ImmediateNotReady = true;
            // Starts as Off (0) until a reply arrives.
            m_prop_VISLamp.Property.Update(0);
            // Preflight runs the busy checks, OnSetProperty raises the busy flag, and the response
            // handler processes the firmware reply.
            m_prop_VISLamp.Property.OnSetProperty += On_VISLamp;
            m_prop_VISLamp.Property.OnPreflightSetProperty += OnPreflightSetPropertyVISLamp;
            m_prop_VISLamp.ValueResponseHandler += PropVisLampOnValueResponseHandler;
            // Writable (!ReadOnly) and bound without an index.
            AttachSymbolToPropertyQueue(m_prop_VISLamp, "VISLamp", -1, !ReadOnly, !Cfg.IsVISLampConfigured());

            // Allowed values come from VISAutoOnState rather than named values added here.
            m_prop_VISAutoOn = new VwdPropertyInt(DDK, DDKMainDevice, "AutoactivateVisible_Lamp", Resources.hidAutoactivateVisible_Lamp, AuditLevel.InternalFileter, typeof(VISAutoOnState));
            AttachSymbolToPropertyQueue(m_prop_VISAutoOn, "VISLamp.AutoOn", -1, !ReadOnly, !Cfg.IsVISLampConfigured());

        }

        private void PropVisSnOnValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            // Audits on each update that brings a non-empty serial other than "*" while the
            // configuration says no visible lamp is present.
            if (!string.IsNullOrEmpty(m_prop_VIS_SN.Property.Value)
                    && !m_DriverInfo.Cfg.IsVISLampConfigured()
                    && !m_prop_VIS_SN.Property.Value.Equals("*"))
            {
                m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Initial, Resources.Message_VISLamp_not_configured);
            }
        }

        internal void PreexecPreflightBusyExceptLampsShutterGrating(SetPropertyEventArgs e)
        {
            // Delegates the general busy check to MainDevice.
            this.MainDevice.PreexecPreflightBusyExceptLampsShutterGrating(e);
        }
        /// <summary>
        /// A request for 1 checks the on flag, 0 checks the off flag, and other values go straight
        /// to MainDevice's check. If the matching transition is already busy, only a warning is
        /// audited and MainDevice's preflight check is skipped.
        /// </summary>
        private void OnPreflightSetPropertyVISLamp(SetPropertyEventArgs args)
        {
            if (VanquishVWDUtils.Int32FromIntEventArgs(args) == 1)
            {
                if (this.BusyStateController.IsBusy(BusyFlag.VISLampOnInProgress))
                {
                    this.DDKMainDevice.AuditMessage(AuditLevel.ApplicationControl, Resources.Warn_Lamp_already_changing_state_no_second_call);
                    return;
                }
            }
            else if (VanquishVWDUtils.Int32FromIntEventArgs(args) == 0)
            {
                if (this.BusyStateController.IsBusy(BusyFlag.VISLampOffInProgress))
                {
                    this.DDKMainDevice.AuditMessage(AuditLevel.ApplicationControl, Resources.Warn_Lamp_already_changing_state_no_second_call);
                    return;
                }
            }

            this.PreexecPreflightBusyExceptLampsShutterGrating(args);
        }
        /// <summary>
        /// Marks the transition busy as soon as the set is accepted;
        /// PropVisLampOnValueResponseHandler clears it on success or on an unhandled error.
        /// </summary>
        private void On_VISLamp(SetPropertyEventArgs e)
        {
            if (VanquishVWDUtils.Int32FromIntEventArgs(e) == 1)
            {
                this.BusyStateController.SetBusy(BusyFlag.VISLampOnInProgress, true);
            }
            else if (VanquishVWDUtils.Int32FromIntEventArgs(e) == 0)
            {
                this.BusyStateController.SetBusy(BusyFlag.VISLampOffInProgress, true);
            }
        }
        private void PropVisLampOnValueResponseHandler(VanquishCommPackage cmd)
        {
            // The recalculated result selects one of three branches; any other result changes
            // nothing.
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            if (result == ECommunicationResults.Success)
            {
                int? responseValue = cmd.Response.GetIntParameterFromResponse();
                this.m_prop_VISLamp.Property.Update(responseValue); //update property without status package, that's why we update parameter here without receiving it on OnStatusChange

                // Audits on for 1 and off for 0; both flags are cleared either way.
                if (m_prop_VISLamp.Property.Value.HasValue && m_prop_VISLamp.Property.Value == 1)
                {
                    this.DDKMainDevice.AuditMessage(AuditLevel.Notify, Resources.Message_VIS_Lamp_on);
                }
                if (m_prop_VISLamp.Property.Value.HasValue && m_prop_VISLamp.Property.Value == 0)
                {
                    this.DDKMainDevice.AuditMessage(AuditLevel.Notify, Resources.Warn_VIS_Lamp_off);
                }
                //stop busy flag of COMMAND VLamp = 1 or 0
                this.BusyStateController.SetBusy(BusyFlag.VISLampOffInProgress, false);
                this.BusyStateController.SetBusy(BusyFlag.VISLampOnInProgress, false); 
            }
            else if (result == ECommunicationResults.StatusPackage)
            {
                // Status packages carry the target state at parameter 1; the flag then stays busy
                // until a later success or error reply clears it.
                int? responseVal = cmd.Response.GetIntParameterFromResponse(1);
                if (responseVal == 1) 
                {
                    //state change startet --> set state to busy
                    this.BusyStateController.SetBusy(BusyFlag.VISLampOnInProgress, true);
                    this.m_prop_VISLamp.Property.Update(-1); //LampIgnition
                    this.DDKMainDevice.AuditMessage(AuditLevel.Notify, Resources.Message_VIS_Lamp_igniting);
                }
                if (responseVal == 0)
                {
                    this.BusyStateController.SetBusy(BusyFlag.VISLampOffInProgress, true);
                    this.m_prop_VISLamp.Property.Update(-3); //LampShutdown
                    this.DDKMainDevice.AuditMessage(AuditLevel.Notify, Resources.Message_VIS_Lamp_shutdown);
                }
            }
            else if (result == ECommunicationResults.ErrorPackage)
            {
                bool errorHandled;
                // If the error was handled, the property and the busy flags stay as they are.
                VwdParseErrorMessage.ParseAndWriteMessage(this.MainDevice, cmd.Response, out errorHandled);
                if (!errorHandled)
                {
                    // -2 shows Error.
                    this.m_prop_VISLamp.Property.Update(-2);
                    // The failure is audited only if a transition was in progress.
                    if (this.BusyStateController.IsBusy(BusyFlag.VISLampOnInProgress) || this.BusyStateController.IsBusy(BusyFlag.VISLampOffInProgress))
                    {
                        this.DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_VIS_Lamp_state_change_failed);
                    }
                    int? parameter1 = cmd.SendString.GetIntParameterFromRequest(10); //?internal usb-id,1 --> on; ?internal usb-id,0 --> off
                    // Request parameter 1 clears only the on flag and 0 only the off flag; a
                    // missing or other value clears both.
                    switch (parameter1)
                    {
                        case 1:
                            this.BusyStateController.SetBusy(BusyFlag.VISLampOnInProgress, false);
                            break;
                        case 0:
                            this.BusyStateController.SetBusy(BusyFlag.VISLampOffInProgress, false);
                            break;
                        default:
                            //anyway --> reset busy flags for Vis-Lamp
                            this.BusyStateController.SetBusy(BusyFlag.VISLampOnInProgress, false);
                            this.BusyStateController.SetBusy(BusyFlag.VISLampOffInProgress, false);
                            break;
                    }

                }
            }
        }


        /// <summary>
        /// Collects the symbol name of every queued property, skipping names already listed, then
        /// appends the lamp state name.
        /// </summary>
        internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
        {
            ArrayList list = new ArrayList();
            foreach (IVanquish_Property property in m_ParameterQueue)
            {
                if (!list.Contains(property.InternalSymbolName))
                    list.Add(property.InternalSymbolName);
            }
            list.Add(this.m_prop_VISLamp.InternalSymbolName);
            return list;
        }
    }

}
