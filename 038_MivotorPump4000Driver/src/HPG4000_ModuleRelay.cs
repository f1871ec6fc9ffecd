/*
 * Exposes one relay as a child device with a State property, a Duration property and On and Off
 * commands, and sends every switch request to the main device under the ID "RelayN.State". Init
 * must run before any handler, status update or name query, because it creates the device and all
 * of its symbols. The State property is not changed when a switch is sent. It changes only when
 * OnStatusChange sees a response containing the relay's ID. One Timer field holds at most one
 * pending timed switch. A new request replaces it, and when it fires it switches the relay and
 * clears Duration.
 */
using System;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;
using System.Threading;

namespace Mivotor.Pump4000Driver
{
    internal class HPG4000_ModuleRelay : IPump4000_Module
    {
        private IDDK                m_ddk;
        private IDevice             m_dev;
        private string              m_RelayName;
        private Pump4000_Driver     m_driver;
        private string              m_internalID;
        
        // Relay Symbols
        private IIntProperty        m_prop_State;

        private IDoubleProperty     m_prop_Duration;
        private ICommand            m_cmd_On;
        private ICommand            m_cmd_Off;

        /// <summary>
        /// One-shot timer for the pending timed switch, or null when none is pending. SwitchAfter
        /// replaces it and Task_RelSwitchDuration disposes it.
        /// </summary>
        Timer m_durationTimer;

        public HPG4000_ModuleRelay(Pump4000_Driver driver, int internalIdx, string relayName)
        {
            m_driver    = driver;
            m_RelayName = relayName;
            // {0:d1} gives at least one digit, so index 3 gives "Relay3.State" and index 12 gives
            // "Relay12.State". The same string is the target of TaskSend and the text searched for
            // in OnStatusChange.
            m_internalID = string.Format("Relay{0:d1}.State", internalIdx);
        }

        /// <summary>
        /// Throws an exception when argument is wrong
        /// </summary>
        private static int Int32FromIntEventArgs(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs intEventArgs = e  as SetIntPropertyEventArgs;

            // An undefined expression value throws instead of switching the relay.
            if(!intEventArgs.NewValue.HasValue)
            {
                 throw new System.ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }

            return (int)intEventArgs.NewValue.Value;
        }

       /// <summary>
       /// Throws an exception when argument is wrong
       /// </summary>
        private static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
        {
            SetDoublePropertyEventArgs intEventArgs = e  as SetDoublePropertyEventArgs;

            if(!intEventArgs.NewValue.HasValue)
            {
                throw new System.ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }

            return intEventArgs.NewValue.Value;
        }

        private void On_State(SetPropertyEventArgs e)
        {
            Task_RelSwitch (Int32FromIntEventArgs(e));
        }

        private void On_Duration(SetPropertyEventArgs e)
        {
            double duration = DoubleFromDoubleEventArgs(e);
            // Setting Duration alone schedules a switch to the opposite of the current state and
            // does not switch now. If State is 1 and Duration is 2.5, the relay gets 0 after 2500
            // ms. If State is 0 or unknown, it gets 1.
            int newState = ((m_prop_State.Value != null) && ((int)m_prop_State.Value == 1))?0:1;  

            SwitchAfter(duration,newState);
        }

        /// <summary>
        /// Relay Command On.
        /// </summary>
        private void On_On(CommandEventArgs e)
        {
            IDoubleParameterValue duration =  e.ParameterValue(m_cmd_On.FindParameter("Duration")) as IDoubleParameterValue;

            // Without a Duration argument, On switches immediately and no timer is started.
            if(duration != null)
            {
                if(!duration.Value.HasValue)
                {
                    throw new System.ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
                }

                // The timer is armed before the immediate switch. After the given time it turns
                // the relay back Off (0).
                SwitchAfter(duration.Value.Value, 0);
            }

            Task_RelSwitch(1);
        }

        private void On_Off(CommandEventArgs e)
        {
           IDoubleParameterValue duration = e.ParameterValue(m_cmd_Off.FindParameter("Duration")) as IDoubleParameterValue;

            if(duration != null)
            {
                if(!duration.Value.HasValue)
                {
                    throw new System.ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
                }
                // This mirrors On. The relay goes Off now, and when a duration is given it goes
                // back On (1) after that time.
                SwitchAfter(duration.Value.Value, 1);
            }

            Task_RelSwitch(0);
        }

        private void SwitchAfter(double duration, int newState)
        {
            // Publishes the pending duration so clients can see that a timed switch is scheduled.
            // It is reset to null when the timer fires.
            m_prop_Duration.Update(duration);

            TimerCallback callBack = new TimerCallback(Task_RelSwitchDuration);

            // Disposing the previous timer cancels its pending switch, so only the latest timed
            // request takes effect.
            if (m_durationTimer != null)
            {
                m_durationTimer.Dispose();
                m_durationTimer = null;
            }

            // Seconds are converted to milliseconds with truncation, so 1.2345 s becomes 1234 ms.
            // A period of Infinite makes the timer fire once. The largest allowed duration,
            // 59999.901 s, gives 59999901 ms, which fits in an int.
            m_durationTimer = new Timer(callBack,newState,(int)(duration*1000),Timeout.Infinite);
        }

        private void Task_RelSwitchDuration(Object stateInfo)
        {
            // The state was boxed as the timer's state object in SwitchAfter.
            int newState = (int)stateInfo;

            Task_RelSwitch(newState);

            m_prop_Duration.Update(null);

            if (m_durationTimer != null)
            {
                m_durationTimer.Dispose();
                m_durationTimer = null;
            }
        }

        private void Task_RelSwitch(int newState)
        {
            // Only sends the request. m_prop_State is updated later, when the instrument's
            // response reaches OnStatusChange.
            Driver.Main.TaskSend(m_internalID,newState);
        }

        internal IDevice Device
        {
            get { return m_dev; }
        }

        internal Pump4000_Driver Driver
        {
            get { return m_driver; }
        }

        internal int? State
        {
            // Values set before Init has created the property are dropped.
            set { if ( m_prop_State != null ) {  m_prop_State.Update(value); } }
        }


        // IPump4000_Module implementation

        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            CmHelpers.UnitConversion UC = new CmHelpers.UnitConversion();
            
            m_ddk   = driver.DDK;
            m_dev   = m_ddk.CreateDevice(m_RelayName, Resources.hidRelay);
            m_dev.SetOwner(owner);  // for controlling the device from a procedure.

            // Relay state
            ITypeInt stateType = m_ddk.CreateInt(0,1);

            // Off=0 and On=1 are the same values the commands and the timer send.
            stateType.AddNamedValue("Off",0);
            stateType.AddNamedValue("On",1);

            m_prop_State = m_dev.CreateProperty("State", Resources.hidStateR, stateType);
            m_prop_State.OnSetProperty +=new SetPropertyEventHandler(On_State);

            // 0 to 59999.901 seconds with two decimals. The same type is shared by the Duration
            // property and the parameters of both commands.
            ITypeDouble durationType = m_ddk.CreateDouble(0,59999.901,2);

            durationType.Unit = UC.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.eS);

            m_prop_Duration = m_dev.CreateProperty("Duration", Resources.HID_Duration, durationType);
            m_prop_Duration.OnSetProperty += new SetPropertyEventHandler(On_Duration);

            m_cmd_On = m_dev.CreateCommand("On", Resources.hidOn);
            m_cmd_On.OnCommand += new CommandEventHandler(On_On);

            // The name must match the FindParameter("Duration") lookup in On_On.
            m_cmd_On.AddParameter("Duration",Resources.HID_Duration,durationType);

            m_cmd_Off = m_dev.CreateCommand("Off", Resources.hidOff);
            m_cmd_Off.OnCommand += new CommandEventHandler(On_Off);
            m_cmd_Off.AddParameter("Duration", Resources.HID_Duration, durationType);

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
            return m_dev.Name;
        }

        public IDevice DDKDevice
        {
            get { return m_dev; }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Responses that do not contain this relay's ID, for example those of other modules,
            // are ignored.
            if (package.Response.Contains(m_internalID))
            {
                int? state = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                // If no integer can be read from the response, State keeps its previous value.
                if (state.HasValue)
                {
                    m_prop_State.Update(state);
                }
            }
        }

        public void OnRevoked(Mivotor.Torrerix.DDK.IPort_User port)
        {
        }

    }
}
