using System;
using System.Threading;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

using Mivotor.CouloChemIII.Properties;

namespace Mivotor.CouloChemIII
{
    /// <summary>
    /// The class the instrument server creates first. It reads the configuration, creates the
    /// detector device, its signal channels, relays and inputs, and connects them to the device
    /// link: the emulator in virtual mode.
    /// </summary>
    [DriverID("Mivotor.CouloChemIII")]
    public class Driver : IDriver
    {
        #region members

        // number of relay contacts and digital inputs the unit has
        private const int RelayCount = 5;
        private const int InputCount = 3;

        private CouloChemIII_Configuration m_cfg;
        private IDDK m_ddk;
        private CouloChemIII_Main m_main;
        private ICouloChemIII_Comm m_comm;

        // signal channels: cell 1 and cell 2 (null when not configured)
        private readonly CouloChemIII_EcdChannel[] m_channels = new CouloChemIII_EcdChannel[2];
        private readonly CouloChemIII_Relay[] m_relays = new CouloChemIII_Relay[RelayCount];
        private readonly CouloChemIII_Input[] m_inputs = new CouloChemIII_Input[InputCount];

        // status poll interval of the device link
        private volatile int m_pollIntervalMs = 333;

        // checks once a second whether the data of a running acquisition stopped coming
        private Timer m_dataTimeoutTimer;

        #endregion members

        #region IDriver

        public string Configuration
        {
            get
            {
                return m_cfg == null ? null : m_cfg.XML;
            }
            set
            {
                if (m_cfg == null)
                {
                    m_cfg = new CouloChemIII_Configuration(value);
                }
                else
                {
                    m_cfg.XML = value;
                }
            }
        }

        public void Init(IDDK ddk)
        {
            m_ddk = ddk;
            m_main = new CouloChemIII_Main(this);
            m_main.Create(ddk, Cfg.DeviceName("Detector"));

            for (uint i = 0; i < m_channels.Length; i++)
            {
                string id = "Signal" + (i + 1);
                // The second cell gives the second signal, in DC mode only: pulse mode has one.
                if (i == 1 && (!Cfg.IsSecondCellConfigured() || Cfg.IsPulseMode()))
                {
                    continue;
                }
                if (!Cfg.IsDeviceEnabled(id))
                {
                    continue;
                }
                CouloChemIII_EcdChannel channel = new CouloChemIII_EcdChannel(this);
                channel.Create(ddk, Cfg.DeviceName(id), Cfg.SignalUnit(id), Cfg.SignalFactor(id), i + 1);
                m_channels[i] = channel;
            }

            for (uint i = 0; i < RelayCount; i++)
            {
                string id = "Relay" + (i + 1);
                if (Cfg.IsDeviceEnabled(id))
                {
                    m_relays[i] = new CouloChemIII_Relay(this, i + 1, Cfg.DeviceName(id));
                    m_relays[i].Create(ddk, Main.Device);
                }
            }

            // The status replies update every input, so each one exists; only enabled inputs
            // get a device.
            for (int i = 0; i < InputCount; i++)
            {
                string id = "Input" + (i + 1);
                m_inputs[i] = new CouloChemIII_Input();
                if (Cfg.IsDeviceEnabled(id))
                {
                    m_inputs[i].Create(ddk, Cfg.DeviceName(id), Main.Device);
                }
            }
        }

        public void Connect()
        {
            if (!Cfg.NeedsEmulator)
            {
                // The USB link (ecdusblib) is not part of this build; only virtual mode connects.
                Main.Device.AuditMessage(AuditLevel.Abort, string.Format(Resources.err_fail_open_USB, Cfg.UsbIndex));
                m_ddk.Disconnect();
                return;
            }

            m_comm = new CouloChemIII_Comm_Emul();
            m_comm.Attach(this);
            foreach (CouloChemIII_EcdChannel channel in m_channels)
            {
                if (channel != null)
                {
                    channel.Connect();
                }
            }
            // the start-up sequence is queued before the link starts sending
            Main.Connect();
            SetDcrIntervalProperties();
            m_comm.Connect();
            m_dataTimeoutTimer = new Timer(OnDataTimeoutTimer, null, 1000, 1000);
        }

        public void Disconnect()
        {
            if (m_dataTimeoutTimer != null)
            {
                m_dataTimeoutTimer.Dispose();
                m_dataTimeoutTimer = null;
            }
            if (m_comm != null)
            {
                // returns the unit to local control before the link stops
                Main.Disconnect();
                m_comm.Disconnect();
                m_comm.Detach();
                m_comm.Dispose();
                m_comm = null;
            }
            foreach (CouloChemIII_EcdChannel channel in m_channels)
            {
                if (channel != null)
                {
                    channel.Disconnect();
                }
            }
        }

        public void Exit()
        {
            if (m_main != null)
            {
                m_main.Dispose();
            }
        }

        #endregion IDriver

        #region driver internal

        internal CouloChemIII_Configuration Cfg
        {
            get { return m_cfg; }
        }

        internal CouloChemIII_Main Main
        {
            get { return m_main; }
        }

        internal ICouloChemIII_Comm Comm
        {
            get { return m_comm; }
        }

        internal IDDK DDK
        {
            get { return m_ddk; }
        }

        internal int PollIntervalMs
        {
            get { return m_pollIntervalMs; }
            set { m_pollIntervalMs = value; }
        }

        // channel by index (0: cell 1, 1: cell 2); null if not configured
        internal CouloChemIII_EcdChannel Channel(uint index)
        {
            return index < m_channels.Length ? m_channels[index] : null;
        }

        // relay by index (0: contact 1); null if not configured
        internal CouloChemIII_Relay Relay(uint index)
        {
            return index < m_relays.Length ? m_relays[index] : null;
        }

        internal CouloChemIII_Input InputPort(int index)
        {
            return m_inputs[index];
        }

        internal bool IsAcqRunning()
        {
            foreach (CouloChemIII_EcdChannel channel in m_channels)
            {
                if (channel != null && channel.isAcqRunning())
                {
                    return true;
                }
            }
            return false;
        }

        // switch the data stream of the active module on, at the data collection rate
        internal void StartAcq()
        {
            if (Main.AutozeroInProgress)
            {
                Main.Device.AuditMessage(AuditLevel.Warning, Resources.Acq_while_Autozero);
            }
            // a new acquisition starts its time stamps afresh
            SetDcrIntervalProperties();
            Main.TaskSend(Cfg.IsDcMode() ? "DC:DATA,SET" : "PULSE:DATA,SET", DcrCode(Main.DCR));
        }

        internal void StopAcq()
        {
            Main.TaskSend(Cfg.IsDcMode() ? "DC:DATA,SET" : "PULSE:DATA,SET", 0);
        }

        // no more data will come for the running acquisition: stop the stream and the channels
        internal void NoMoreData()
        {
            StopAcq();
            foreach (CouloChemIII_EcdChannel channel in m_channels)
            {
                if (channel != null && channel.isAcqRunning())
                {
                    channel.Device.AcquisitionStateProperty.Update((int)AcqState.Off);
                }
            }
        }

        internal void AbortConnect(string message)
        {
            Main.AbortConnect(message);
            m_ddk.Disconnect();
        }

        internal void OnTextModeResponse(string response)
        {
            Main.OnTextModeResponse(response);
        }

        // time step of the channels follows the data collection rate
        internal void SetDcrIntervalProperties()
        {
            double dcr = Main.DCR;
            foreach (CouloChemIII_EcdChannel channel in m_channels)
            {
                if (channel != null)
                {
                    channel.SetEffectiveDCR(dcr);
                    channel.SetDesiredIntervalMs((int)(1000.0 / dcr));
                }
            }
        }

        #endregion driver internal

        // DATA,SET code of a data collection rate: 2, 5, 10, 20, 30, 60 Hz give 1 to 6
        private static int DcrCode(double dcr)
        {
            double[] rates = { 2.0, 5.0, 10.0, 20.0, 30.0, 60.0 };
            for (int i = 0; i < rates.Length; i++)
            {
                if (rates[i] == dcr)
                {
                    return i + 1;
                }
            }
            throw new ArgumentException(Resources.recommended_DCRs);
        }

        private void OnDataTimeoutTimer(object state)
        {
            Main.CheckDataTimeout();
        }
    }
}
