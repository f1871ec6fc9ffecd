/*
 * Handles general device control: readiness, alarm, shutter, leak sensor settings, not-ready
 * causes and a demo file name. DoInit must run before any member is used, because it creates all
 * properties, commands and both queues. The mute-alarm and factory-default commands send packages
 * whose callbacks either update the alarm or audit errors. Setting the shutter sends a Standby
 * request, but the shutter property changes only when OnResponseShutter passes a reply to
 * Parse_Standby, which then recalculates readiness.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Properties;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.VWD.Modules
{
    internal class ModuleControl : Module
    {
        #region Fields

        /// <summary>
        /// Created on DDKDevice rather than DDKMainDevice, unlike the other properties in this
        /// module.
        /// </summary>
        private IStringProperty m_prop_demoFileName;
        private IIntProperty m_prop_ready;
        private IIntProperty m_prop_Shutter;

        /// <summary>
        /// Alarm, LeakSensorMode and LeakDelay are attached through AttachSymbolToPropertyQueue,
        /// while NotReadyCauses is enqueued directly.
        /// </summary>
        private VwdPropertyInt m_prop_Alarm;
        private VwdPropertyString m_prop_NotReadyCauses;
        private VwdPropertyInt m_prop_LeakSensorMode;
        private VwdPropertyInt m_prop_LeakDelay;
        private ICommand m_cmd_MuteAlarm;
        private ICommand m_cmd_SetFactoryDefaults;

        #endregion

        #region Constructor, Destructor

        public ModuleControl()
        {
        }

        public ModuleControl(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        #endregion

        #region Properties

        internal string DemoFileName => m_prop_demoFileName.Value;

        /// <summary>
        /// Setting this only calls Update on the property; no command is sent to the device.
        /// </summary>
        internal string NotReadyCauses
        {
            get => m_prop_NotReadyCauses.Property.Value;
            set => m_prop_NotReadyCauses.Property.Update(value);
        }

        /// <summary>
        /// The setter passes any value, including null, straight to Update.
        /// </summary>
        internal int? Ready
        {
            get => m_prop_ready.Value;
            set => m_prop_ready.Update(value);
        }

        internal int? Shutter
        {
            get => m_prop_Shutter.Value;
            set => m_prop_Shutter.Update(value);
        }

        /// <summary>
        ///     Returns the property shutter 'as is'.
        /// </summary>
        internal IIntProperty PropertyShutter => m_prop_Shutter;

        #endregion

        #region Methods

        /// <summary>
        /// Replaces both queues with new empty ones, so calling this again drops anything queued
        /// earlier.
        /// </summary>
        protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo as IVWDDriverInfo;
            m_CommLink = commLink;
            m_Owner = owner;
            m_ModuleQueue = new Queue<IVanquish_Module>();
            m_ParameterQueue = new Queue<IVanquish_Property>();
            UnitConversion unitConversion = new UnitConversion();

            // Ready
            const string ready = "Ready";
            const string notReady = "NotReady";
            // Ready is 0 (NotReady) or 1 (Ready); no set handler is attached to it in this module.
            var typeReady = DDK.CreateInt(0, 1);
            typeReady.AddNamedValue(notReady, 0);
            typeReady.AddNamedValue(ready, 1);
            m_prop_ready = DDKMainDevice.CreateStandardProperty(StandardPropertyID.Ready, typeReady);

            // Alarm
            m_prop_Alarm = new VwdPropertyInt(DDK, DDKMainDevice, "Alarm", Resources.hidAlarm, AuditLevel.Normal,
                typeof(AlarmMode));
            // Alarm takes its values from AlarmMode, and MuteAlarm resets it to 0 after a
            // successful reply.
            AttachSymbolToPropertyQueue(m_prop_Alarm, "Alarm", true);

            m_cmd_MuteAlarm = DDKDevice.CreateCommand("MuteAlarm", Resources.HID_MuteAlarm);
            m_cmd_MuteAlarm.AuditLevel = AuditLevel.Normal;
            m_cmd_MuteAlarm.OnCommand += OnMuteAlarm;

            // SetFactoryDefaults
            m_cmd_SetFactoryDefaults =
                DDKDevice.CreateCommand("SetFactoryDefaults",
                    Resources.HID_SetFactoryDefaults);
            m_cmd_SetFactoryDefaults.AuditLevel = AuditLevel.Normal;
            m_cmd_SetFactoryDefaults.OnCommand += OnSetFactoryDefaults;

            // Shutter
            const string closed = "Closed";
            const string open = "Open";
            var typeShutter = DDK.CreateInt(0, 1);
            // Property values are 0 for Open and 1 for Closed; these differ from the Standby codes
            // sent to the device in On_Shutter.
            typeShutter.AddNamedValue(open, 0);
            typeShutter.AddNamedValue(closed, 1);
            m_prop_Shutter = DDKMainDevice.CreateProperty("Shutter", Resources.hidShutter, typeShutter);
            m_prop_Shutter.AuditLevel = AuditLevel.Advanced;
            m_prop_Shutter.OnSetProperty += On_Shutter;
            // The preflight handler only writes warnings and does not cancel the change.
            m_prop_Shutter.OnPreflightSetProperty += OnPreflightShutter;
            m_prop_Shutter.ImmediateNotReady = true;

            m_prop_LeakSensorMode =
                new VwdPropertyInt(DDK, DDKMainDevice, "LeakSensorMode", Resources.HID_LeakSensorMode,
                    AuditLevel.Expert, typeof(LeakSensorMode));
            AttachSymbolToPropertyQueue(m_prop_LeakSensorMode, "LeakSensor.Mode", false);

            // LeakDelay accepts 10 to 3600 seconds, which is at most one hour.
            m_prop_LeakDelay = new VwdPropertyInt(DDK, DDKMainDevice, "LeakDelay", Resources.hidLeakDelay,
                AuditLevel.Expert, 10, 3600, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Seconds));
            AttachSymbolToPropertyQueue(m_prop_LeakDelay, "LeakSensor.Timing", 0);

            // NotReadyCauses
            m_prop_NotReadyCauses = new VwdPropertyString(DDK, DDKMainDevice, "NotReadyCauses",
                Resources.hidNotReadyCauses, AuditLevel.Normal, 257);
            // Enqueued directly rather than through AttachSymbolToPropertyQueue, so its symbol
            // name is still returned by GetListFWPropertiesMappedToVanquishProperties.
            m_ParameterQueue.Enqueue(m_prop_NotReadyCauses);

            // DemoFileName
            var typeDemoFileName = DDK.CreateString(129);
            m_prop_demoFileName =
                DDKDevice.CreateProperty("DemoFileName", Resources.hidDemoFileName, typeDemoFileName);
            m_prop_demoFileName.AuditLevel = AuditLevel.Expert;
            // Setting it only stores the new name locally; nothing is sent to the device.
            m_prop_demoFileName.OnSetProperty += On_DemoFileName;
        }

        /// <summary>
        /// Any result other than success audits an error and then parses the response.
        /// </summary>
        private void OnSetFactoryDefaultsCallback(VanquishCommPackage cmd)
        {
            var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            if (result == ECommunicationResults.Success) return;
            // Error
            DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_SetFactoryDefaults);
            ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
        }

        private void OnSetFactoryDefaults(CommandEventArgs args)
        {
            MainDevice.TaskSend(new VanquishCommPackage("SetToDefault", OnSetFactoryDefaultsCallback));
        }

        private void OnMuteAlarm(CommandEventArgs args)
        {
            // Sends Alarm with value 0; the alarm property is set to 0 only after the device
            // confirms.
            MainDevice.TaskSend(new VanquishCommPackage("Alarm", 0,
                OnAlarmOffCommandCallback));
        }

        private void OnAlarmOffCommandCallback(VanquishCommPackage cmd)
        {
            var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            if (result != ECommunicationResults.Success)
            {
                // Error
                DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_AlarmOffCommandFailed);
                ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
            }
            else
            {
                m_prop_Alarm.Property.Update(0);
            }
        }

        /// <summary>
        /// On DemoFileName
        /// </summary>
        private void On_DemoFileName(SetPropertyEventArgs e)
        {
            // The as-cast expects string event arguments; any other argument type yields null and
            // throws a NullReferenceException.
            m_prop_demoFileName.Update((e as SetStringPropertyEventArgs).NewValue);
        }

        private void On_Shutter(SetPropertyEventArgs e)
        {
            // Outside an emergency, a shutter change is refused with a warning while autozero,
            // calibration or validation is busy; emergencies skip this check.
            if (!e.RunContext.IsEmergency &&
                (BusyStateController.IsBusy(BusyFlag.AutozeroInProgress) ||
                 BusyStateController.IsBusy(BusyFlag.CalibrateInProgress) ||
                 BusyStateController.IsBusy(BusyFlag.ValidateInProgress)))
            {
                DDKMainDevice.AuditMessage(AuditLevel.Warning, Resources.Err_Noshutterchange);
                return;
            }
            
            // Value 0 (Open) sends Standby 0 and value 1 (Closed) sends Standby 2; the property is
            // not updated here but only when the reply is parsed.
            if (VanquishVWDUtils.Int32FromIntEventArgs(e) == 0)
            {
                MainDevice.TaskSend(new VanquishCommPackage("Standby", 0));
            }

            if (VanquishVWDUtils.Int32FromIntEventArgs(e) == 1)
            {
                MainDevice.TaskSend(new VanquishCommPackage("Standby", 2));
            }
        }

        private void OnPreflightShutter(SetPropertyEventArgs e)
        {
            // Checks run only for manual pre-execution checks outside an emergency; a running
            // acquisition and a busy state each add a warning, so both can be written for one
            // request.
            if (!e.RunContext.IsEmergency && e.RunContext.IsManual && e.RunContext.IsPreExecCheck)
            {
                if (MainDevice.PreflightIsAcqRunning(e.RunContext))
                {
                    DDKMainDevice.AuditMessage(AuditLevel.Warning, Resources.Err_Noshutterchange);
                }

                if (BusyStateController.IsBusy(BusyFlag.AutozeroInProgress) ||
                    BusyStateController.IsBusy(BusyFlag.CalibrateInProgress) ||
                    BusyStateController.IsBusy(BusyFlag.ValidateInProgress))
                {
                    DDKMainDevice.AuditMessage(AuditLevel.Warning, Resources.Err_Noshutterchange);
                }
            }
        }

        /// <summary>
        /// Reads the standby code from the reply; failures other than ErrorMessage are ignored.
        /// </summary>
        internal void OnResponseShutter(VanquishCommPackage cmd)
        {
            var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            // Success
            if (result == ECommunicationResults.Success)
            {
                var mode = VanquishUtilities.GetStringParameterFromResponse(cmd.Response);
                Parse_Standby(mode);
                return;
            }

            // Error
            if (result == ECommunicationResults.ErrorMessage)
                ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
        }

        /// <summary>
        /// Maps a standby code to the shutter: '.' clears it to null, '0' and '1' mean open (0),
        /// and '2' means closed (1); only '0' and '2' write a service message. Example: reply '2'
        /// after a Standby 2 request sets Shutter to 1. The string must be non-empty, and any other
        /// first character throws FormatException before readiness is recalculated.
        /// </summary>
        private void Parse_Standby(string newValue)
        {
            switch (newValue[0])
            {
                case '.':
                    m_prop_Shutter.Update(null);
                    break;
                case '0':
                    m_prop_Shutter.Update(0);
                    DDKMainDevice.AuditMessage(AuditLevel.Service, Resources.Msg_Shutter_is_open);
                    break;
                case '1':
                    m_prop_Shutter.Update(0);
                    break;
                case '2':
                    m_prop_Shutter.Update(1);
                    DDKMainDevice.AuditMessage(AuditLevel.Service, Resources.Msg_Shutter_is_closed);
                    break;
                default:
                    throw new FormatException();
            }

            // Runs after each recognised code and is skipped when the code throws.
            MainDevice.CalculateReady();
        }

        /// <summary>
        /// Disconnects each module in m_ModuleQueue, skipping null entries, and always returns
        /// true; DoInit must have created the queue first.
        /// </summary>
        public override bool Disconnect()
        {
            foreach (var module in m_ModuleQueue)
                module?.Disconnect();
            return true;
        }

        /// <summary>
        /// Returns each distinct InternalSymbolName in m_ParameterQueue, in queue order, including
        /// the directly enqueued NotReadyCauses.
        /// </summary>
        internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
        {
            var list = new ArrayList();
            foreach (var IVanquish_Property in m_ParameterQueue)
                if (!list.Contains(IVanquish_Property.InternalSymbolName))
                    list.Add(IVanquish_Property.InternalSymbolName);
            return list;
        }

        #endregion
    }
}
