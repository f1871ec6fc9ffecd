/*
 * Relay module that publishes its own DDK device with State and Duration properties, On and Off
 * commands, and optionally an IOLevel property. Every switch ends in Task_RelSwitch, which sends
 * one comma-separated package to the firmware id; the internal index decides which side of the
 * comma carries the state. A duration starts a one-shot timer that later sends the chosen state
 * and clears Duration. Incoming status packages that contain the firmware id update State, and
 * also IOLevel when it is enabled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CmHelpers;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Modules
{
    public class Relays : IVanquish_Module
    {
        IDDK m_ddk;
        IDevice m_dev;
        readonly string m_ioLevelProp;
        readonly string m_RelayName;
        IVanquish_CommunicationLink m_commLink;
        readonly string m_internalID;
        /// <summary>
        /// Selects which comma position holds this relay's value; only 0 and 1 are handled.
        /// </summary>
        readonly int m_internalIndex;

        IIntProperty m_prop_State;
        IDoubleProperty m_prop_Duration;
        IIntProperty m_prop_IOLevel;

        ICommand m_cmd_On;
        ICommand m_cmd_Off;

        /// <summary>
        /// At most one pending timed switch; a new duration replaces the old timer.
        /// </summary>
        Timer m_durationTimer;

        /// <summary>
        /// ctr for No Input
        /// </summary>
        /// <param name="relayName"></param>
        /// <param name="internalUSBId"></param>
        public Relays(string internalUSBId, string relayName)
        {
            // m_internalIndex stays 0, and no IOLevel property is created.
            m_RelayName = relayName;
            m_ioLevelProp = string.Empty;
            m_internalID = internalUSBId;
        }

        /// <summary>
        /// ctr for VALID Input AND IOidx
        /// </summary>
        /// <param name="relayName"></param>
        /// <param name="internalUSBID"></param>
        /// <param name="internalIdx"></param>
        /// <param name="ioIdx"></param>
        public Relays(string internalUSBID, int internalIdx, string relayName, int? ioIdx)
        {
            m_RelayName = relayName;
            m_internalID = internalUSBID;
            m_internalIndex = internalIdx;
            // ioIdx only decides whether IOLevel exists; its value is not stored.
            if (ioIdx.HasValue)
                m_ioLevelProp = "State";
            else
                m_ioLevelProp = string.Empty;
        }

        private static int Int32FromIntEventArgs(SetPropertyEventArgs e)
        {
            // Expects SetIntPropertyEventArgs; an unset NewValue raises ArgumentException with the
            // internal error message.
            SetIntPropertyEventArgs intArgs = e as SetIntPropertyEventArgs;
            if (!intArgs.NewValue.HasValue)
                throw new ArgumentException(Resources.Err_internal_expressionHasUndefinedValue);
            return intArgs.NewValue.Value;
        }

        private static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
        {
            SetDoublePropertyEventArgs doubleArgs = e as SetDoublePropertyEventArgs;
            if (!doubleArgs.NewValue.HasValue)
                throw new ArgumentException(Resources.Err_internal_expressionHasUndefinedValue);
            return doubleArgs.NewValue.Value;
        }

        private void On_State(SetPropertyEventArgs e)
        {
            Task_RelSwitch(Int32FromIntEventArgs(e));
        }

        private void On_Duration(SetPropertyEventArgs e)
        {
            double duration = DoubleFromDoubleEventArgs(e);
            // State must already hold a value. Schedules the opposite state (1 gives 0, anything
            // else gives 1) without switching now.
            int nextState = m_prop_State.Value.Value == 1 ? 0 : 1;
            SwitchAfter(duration, nextState);
        }

        private void On_On(CommandEventArgs e)
        {
            // The duration is optional; when given, the timer that switches back to Off starts
            // before On is sent.
            IDoubleParameterValue duration = e.ParameterValue(m_cmd_On.FindParameter("Duration")) as IDoubleParameterValue;
            if (duration != null)
            {
                if (!duration.Value.HasValue)
                    throw new ArgumentException(Resources.Err_internal_expressionHasUndefinedValue);
                SwitchAfter(duration.Value.Value, 0);
            }

            Task_RelSwitch(1);
        }

        private void On_Off(CommandEventArgs e)
        {
            IDoubleParameterValue duration = e.ParameterValue(m_cmd_Off.FindParameter("Duration")) as IDoubleParameterValue;
            if (duration != null)
            {
                if (!duration.Value.HasValue)
                    throw new ArgumentException(Resources.Err_internal_expressionHasUndefinedValue);
                // Off with a duration schedules a switch back to On.
                SwitchAfter(duration.Value.Value, 1);
            }
            Task_RelSwitch(0);
        }

        private void SwitchAfter(double duration, int newState)
        {
            // Duration shows the pending delay until the timer fires.
            m_prop_Duration.Update(duration);
            TimerCallback timerDelegate = new TimerCallback(Task_RelSwitchDuration);
            // Disposing cancels the earlier pending switch, so only the latest request fires.
            if (m_durationTimer != null)
            {
                m_durationTimer.Dispose();
                m_durationTimer = null;
            }
            // Seconds become milliseconds, e.g. 2.5 becomes 2500; the infinite period makes the
            // timer fire once. The type's maximum of 59999.901 s becomes 59999901 ms, which fits
            // in an int.
            m_durationTimer = new Timer(timerDelegate, newState, (int)(duration * 1000), Timeout.Infinite);
        }

        /// <summary>
        /// Runs as a timer callback on a thread-pool thread.
        /// </summary>
        private void Task_RelSwitchDuration(object stateInfo)
        {
            int newState = (int)stateInfo;
            Task_RelSwitch(newState);
            // Clears Duration once the delayed switch has been sent.
            m_prop_Duration.Update(null);
            if (m_durationTimer != null)
            {
                m_durationTimer.Dispose();
                m_durationTimer = null;
            }
        }

        private void Task_RelSwitch(int newState)
        {
            // For newState 1, index 0 sends "1," and index 1 sends ",1"; other indices send
            // nothing.
            switch (m_internalIndex)
            {
                case 0:
                    m_commLink.TaskSend(new VanquishCommPackage(m_internalID, newState + ","));
                    break;
                case 1:
                    m_commLink.TaskSend(new VanquishCommPackage(m_internalID, "," + newState));
                    break;
            }
        }
        #region IVanquish_Module methods
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            UnitConversion unitConv = new UnitConversion();                        
            m_commLink = commLink;
            m_ddk = driver.DDK;
            // Creates the relay's own device and places it under the owner device.
            m_dev = m_ddk.CreateDevice(m_RelayName, Resources.HID_Relay);
            m_dev.SetOwner(owner);

            ITypeInt typeInt = m_ddk.CreateInt(0, 1);
            typeInt.AddNamedValue("Off", 0);
            typeInt.AddNamedValue("On", 1);
            m_prop_State = m_dev.CreateProperty("State", Resources.HID_RelayState, typeInt);
            m_prop_State.OnSetProperty += On_State;

            // Shared by Duration and by both commands' Duration parameter: 0 to 59999.901 seconds
            // with 2 decimals.
            ITypeDouble typeDouble = m_ddk.CreateDouble(0, 59999.901, 2);
            typeDouble.Unit = unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Seconds);
            m_prop_Duration = m_dev.CreateProperty("Duration", Resources.HID_RelayDuration, typeDouble);
            m_prop_Duration.OnSetProperty += On_Duration;

            // Created only when the constructor got an ioIdx.
            if (!string.IsNullOrEmpty(m_ioLevelProp))
            {
                m_prop_IOLevel = m_dev.CreateBooleanProperty("IOLevel", Resources.HID_RelayIOLevel, "Low", "High");
                m_prop_IOLevel.AuditLevel = AuditLevel.InternalData;
            }

            m_cmd_On = m_dev.CreateCommand("On", Resources.HID_RelayOn);
            m_cmd_On.OnCommand += On_On;
            m_cmd_On.AddParameter("Duration", Resources.HID_RelayDuration, typeDouble);

            m_cmd_Off = m_dev.CreateCommand("Off", Resources.HID_RelayOff);
            m_cmd_Off.OnCommand += On_Off;
            m_cmd_Off.AddParameter("Duration", Resources.HID_RelayDuration, typeDouble);
        }

        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            // m_dev exists only after Init.
            return m_dev.Name;
        }

        public IDevice DDKDevice
        {
            get
            {
                return m_dev;
            }
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            // Substring match on the response; the value at m_internalIndex becomes State, and a
            // missing value leaves State unchanged.
            if (package.Response.Contains(m_internalID))
            {
                int? onOff = VanquishUtilities.GetIntParameterFromResponse(package.Response, m_internalIndex);
                if (onOff.HasValue)
                    m_prop_State.Update(onOff.Value);
            }

            if (!string.IsNullOrEmpty(m_ioLevelProp))
            {
                // IOLevel is read at the same parameter position as State.
                if (package.IsStatusFromProperty(m_ioLevelProp))
                {
                    int? ioLevel = VanquishUtilities.GetIntParameterFromResponse(package.Response, m_internalIndex);
                    if (ioLevel.HasValue)
                        m_prop_IOLevel.Update(ioLevel.Value);
                }
            }
        }

        public void OnRevoked(IPort_User port)
        {
        }

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                // No children; callers get null, not an empty sequence.
                return null;
            }
        }
        #endregion
    }
}
