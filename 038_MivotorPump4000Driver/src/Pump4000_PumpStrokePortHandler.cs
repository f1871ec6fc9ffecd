/*
 * Provides the pump stroke port through which another device, such as an autosampler, synchronises
 * with the pump's stroke. InitPortHandler creates the port and hooks its callbacks. A
 * StartSyncCycle request sets a waiting flag. The next matching CamRevolutions status for this
 * flow then fires the sync point and clears the flag, so each request yields a single sync point.
 * InitPortHandler must run before any callback, because they all use m_Driver.
 */
namespace Mivotor.Pump4000Driver
{
    using Mivotor.Torrerix.DDK;
    using Mivotor.Torrerix.Symbols;
    using Mivotor.Pump4000Communication;

    /// <summary>Setups the PumpStroke port and handles the sync signal between Pump and Autosampler.</summary>
    internal class Pump4000_PumpStrokePortHandler
    {
        private IPortProvidingDriver m_portsProvDriver;
        private Pump4000_Driver m_Driver;
        private int m_FlowIdx;
        /// <summary>
        /// True from a StartSyncCycle request until the next sync point is fired. It is reported
        /// through OnIsSyncing.
        /// </summary>
        private bool m_waitingForSync;
        private string m_syncProperty;
        private IPumpStrokePort_Provider m_pumpStrokePortProvider = null;

        /// <summary>Initializes a new instance of the <see cref="Pump4000_PumpStrokePortHandler" /> class.</summary>
        /// <param name="portsProvDriver">Reference to driver interface.</param>
        /// <param name="flowIdx">The index of the flow.</param>
        internal Pump4000_PumpStrokePortHandler(IPortProvidingDriver portsProvDriver, int flowIdx)
        {
            m_portsProvDriver = portsProvDriver;
            m_FlowIdx = flowIdx;
            m_waitingForSync = false;
            // For example, flowIdx 2 gives "Blk2.CamRevolutions".
            m_syncProperty = string.Format("Blk{0:d}.CamRevolutions", flowIdx);
        }

        /// <summary>Gets the PumpStrokePort for this instance.</summary>
        internal IPumpStrokePort_Provider PumpStrokePort
        {
            get { return m_pumpStrokePortProvider; }
        }

        /// <summary>Gets a value indicating whether this port is allocated.</summary>
        internal bool IsAllocated
        {
            get
            {
                return m_pumpStrokePortProvider != null && m_pumpStrokePortProvider.AllocatedBy != null && m_pumpStrokePortProvider.AllocatedBy.Count > 0;
            }
        }

        private bool m_pumpStrokePortProvider_OnIsSyncing()
        {
            return m_waitingForSync;
        }

        /// <summary>
        /// Always reports ready, with error code 0 and an empty message.
        /// </summary>
        private bool m_pumpStrokePortProvider_OnIsReady(out int errorCode, out string errorMessage)
        {
            errorMessage = string.Empty;
            errorCode = 0;
            return true;
        }

        /// <summary>
        /// On two-flow units, index 1 maps to "Pump1" and any other index maps to "Pump2".
        /// Single-flow units use "Pump".
        /// </summary>
        private string m_pumpStrokePortProvider_OnGetPumpDeviceName()
        {
            return m_Driver.HasTwoFlowUnits ? (m_FlowIdx == 1 ? m_Driver.Cfg.GetDeviceName("Pump1") : m_Driver.Cfg.GetDeviceName("Pump2")) : m_Driver.Cfg.GetDeviceName("Pump");
        }

        /// <summary>
        /// Only arms the sync. The sync point itself is fired later, from OnStatusChange.
        /// </summary>
        private void m_pumpStrokePortProvider_OnStartSyncCycle()
        {
            m_Driver.DumpWithTime("{0:s}: Got StartSyncCycle Request", m_pumpStrokePortProvider.DriverName);
            if (m_Driver.MainDDKDevice != null)
            {
                string txt = string.Format(global::Mivotor.Pump4000Driver.Properties.Resources.ReceivedPumpStrokeSyncRequest, m_pumpStrokePortProvider.PortName);
                m_Driver.MainDDKDevice.AuditMessage(AuditLevel.Info, txt);
            }

            m_waitingForSync = true;
        }

        private bool m_pumpStrokePortProvider_OnIsVirtualMode()
        {
            return m_Driver.Cfg.IsDemoMode;
        }

        /// <summary>Initialize(CreateDriver) the PumpStroke Port.</summary>
        /// <param name="driver">Reference to driver.</param>
        /// <param name="ddk">Reference to DDK interface.</param>
        public void InitPortHandler(Pump4000_Driver driver, Mivotor.Torrerix.DDK.IDDK ddk)
        {
            m_Driver = driver;
            string driverName = "UM3PUMP_STROKE";
            // Index 1 gets the left-flow name and any other index gets the right-flow name, so the
            // two ports are registered under distinct names.
            if (driver.HasTwoFlowUnits)
            {
                driverName = (m_FlowIdx == 1) ? "UM3PUMP_L_STRK" : "UM3PUMP_R_STRK";
            }

            m_pumpStrokePortProvider = ddk.CreatePumpStrokePort(m_portsProvDriver, driverName);
            m_pumpStrokePortProvider.OnGetPumpDeviceName += new IPumpStrokePort_Provider_Handler_SV(m_pumpStrokePortProvider_OnGetPumpDeviceName);
            m_pumpStrokePortProvider.OnIsReady += new IPumpStrokePort_Provider_Handler_BIS(m_pumpStrokePortProvider_OnIsReady);
            m_pumpStrokePortProvider.OnIsSyncing += new IPumpStrokePort_Provider_Handler_BV(m_pumpStrokePortProvider_OnIsSyncing);
            m_pumpStrokePortProvider.OnIsVirtualMode += new IPumpStrokePort_Provider_Handler_BV(m_pumpStrokePortProvider_OnIsVirtualMode);
            m_pumpStrokePortProvider.OnStartSyncCycle += new IPumpStrokePort_Provider_Handler_VV(m_pumpStrokePortProvider_OnStartSyncCycle);
        }

        /// <summary>
        /// These module-style calls need no work for the port, so each one succeeds immediately,
        /// and DDKDevice is null.
        /// </summary>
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
            return "";
        }

        public Mivotor.Torrerix.Symbols.IDevice DDKDevice
        {
            get { return null; }
        }

        /// <summary>
        /// Statuses are ignored until a sync has been requested. The first status from this flow's
        /// CamRevolutions property then fires the sync point and disarms, so later revolutions do
        /// nothing until the next request.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            if (m_pumpStrokePortProvider != null && m_waitingForSync && package.IsStatusFromProperty(m_syncProperty))
            {
                m_Driver.DumpWithTime("{0:s}: Fire Sync Point", m_pumpStrokePortProvider.DriverName);
                if (m_Driver.MainDDKDevice != null)
                {
                    string txt = string.Format(global::Mivotor.Pump4000Driver.Properties.Resources.PumpStrokeSyncPositionReached, m_pumpStrokePortProvider.PortName);
                    m_Driver.MainDDKDevice.AuditMessage(AuditLevel.Info, txt);
                }

                m_pumpStrokePortProvider.FireSyncPoint();
                m_waitingForSync = false;
            }
        }
    }
}
