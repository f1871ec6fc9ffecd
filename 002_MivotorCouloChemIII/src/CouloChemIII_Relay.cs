using System;
using System.Threading;

using Mivotor.Common;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

using Mivotor.CouloChemIII.Properties;

namespace Mivotor.CouloChemIII
{
    /// <summary>
    /// One relay contact of the unit as its own device: a State of Off/On and the commands On
    /// and Off, which may switch back after a Duration.
    /// </summary>
    internal class CouloChemIII_Relay
    {
        #region members

        private readonly Driver m_driver;
        // contact number on the device (1 indexed)
        private readonly uint m_contact;
        private readonly string m_name;

        private IDevice m_dev;
        private IIntProperty m_prop_State;
        private ICommand m_cmd_On;
        private ICommand m_cmd_Off;

        // switches the relay back after a duration
        private Timer m_durationTimer;

        #endregion members

        internal CouloChemIII_Relay(Driver driver, uint contact, string name)
        {
            m_driver = driver;
            m_contact = contact;
            m_name = name;
        }

        internal void Create(IDDK ddk, IDevice owner)
        {
            m_dev = ddk.CreateDevice(m_name, Resources.hidRelay);
            m_dev.SetOwner(owner);

            ITypeInt stateType = ddk.CreateInt(0, 1);
            stateType.AddNamedValue("Off", 0);
            stateType.AddNamedValue("On", 1);
            m_prop_State = m_dev.CreateProperty("State", Resources.hidStateR, stateType);
            m_prop_State.OnSetProperty += new SetPropertyEventHandler(On_SetState);

            ITypeDouble durationType = ddk.CreateDouble(0, 3600, 1);
            durationType.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Seconds);

            m_cmd_On = m_dev.CreateCommand("On", Resources.hidOn);
            m_cmd_On.AddParameter("Duration", Resources.hidDuration, durationType);
            m_cmd_On.OnCommand += new CommandEventHandler(On_On);

            m_cmd_Off = m_dev.CreateCommand("Off", Resources.hidOff);
            m_cmd_Off.AddParameter("Duration", Resources.hidDuration, durationType);
            m_cmd_Off.OnCommand += new CommandEventHandler(On_Off);
        }

        // state as reported by the device
        internal int? State
        {
            set
            {
                if (m_prop_State != null)
                {
                    m_prop_State.Update(value);
                }
            }
        }

        private void On_SetState(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs intEventArgs = e as SetIntPropertyEventArgs;
            if (!intEventArgs.NewValue.HasValue)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            Switch(intEventArgs.NewValue.Value);
        }

        private void On_On(CommandEventArgs e)
        {
            SwitchBackAfter(e, m_cmd_On, 0);
            Switch(1);
        }

        private void On_Off(CommandEventArgs e)
        {
            SwitchBackAfter(e, m_cmd_Off, 1);
            Switch(0);
        }

        // with a Duration, the relay takes newState once it has passed
        private void SwitchBackAfter(CommandEventArgs e, ICommand command, int newState)
        {
            IDoubleParameterValue duration = e.ParameterValue(command.FindParameter("Duration")) as IDoubleParameterValue;
            if (duration == null)
            {
                return;
            }
            if (!duration.Value.HasValue)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_durationTimer != null)
            {
                m_durationTimer.Dispose();
            }
            m_durationTimer = new Timer(state => Switch((int)state), newState, (int)(duration.Value.Value * 1000.0), Timeout.Infinite);
        }

        // the device answers with the new contact state, which updates State
        private void Switch(int state)
        {
            if (m_contact < 1 || m_contact > 5)
            {
                throw new ArgumentException(Resources.ae_taskRelSwitch_improperRelayId);
            }
            m_driver.Main.TaskSend("SYSTEM:CONTACT," + m_contact, state);
        }
    }
}
