/*
 * Exposes one configured instrument value as a data channel and streams single samples into it.
 * The constructor reads the channel name, the Monitor spec, unit, signal factor and digits from
 * the configuration. Init must run next: it builds the channel's value type from those settings,
 * creates the channel and attaches the acquisition handlers, which rely on the channel existing.
 * Acquisition On and Off and data-finished events are passed to the driver's main device, which
 * feeds samples back through StorePoint. A shared counter controls how many stored points are
 * traced: the first 20 after Connect or Acquisition On, then one point after Off and one after
 * data finished.
 */
using System;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK;
using System.Collections.Generic;
using Brimerel.Vanquish.Utils;
using CmHelpers.ConstraintController;
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Channels
{
    class DebugChannel : IVanquish_Module
    {
        /// <summary>
        /// Bounds for the channel's value range; a range scaled by the signal factor is clamped
        /// back inside them.
        /// </summary>
        private const int MinAllowedSignal = -1073741823;
        private const int MaxAllowedSignal = 1073741822;

        protected IDDK m_ddk;
        protected IChannel m_chl;
        protected IDriverInfo m_driverInfo;
        private IVanquish_CommunicationLink m_CommLink;
        private readonly Driver m_driver;
        /// <summary>
        /// One-element buffer reused by every StorePoint call so that each sample is handed over as
        /// an array.
        /// </summary>
        private readonly DataPointInt64[] m_data = new DataPointInt64[1];

        protected string m_valueDescription;
        /// <summary>
        /// -1 when the Monitor setting holds no comma, otherwise the parsed index, or 0 if the
        /// index text is not a number.
        /// </summary>
        protected int m_indexToMonitor;
        protected Int64 m_instrumentMap;
        protected double m_signalFactor;
        protected string m_channelName;
        protected string m_unit;
        protected Int32? m_digits;
        protected double? m_min;
        protected double? m_max;

        protected RetentionTime m_last_acqOn_RT;
        protected int? m_currentValue = null;

        /// <summary>
        /// 0 to 20 counts traced points; -1 and -2 ask for one more trace after Acquisition Off or
        /// data finished; -99 stops tracing.
        /// </summary>
        protected int m_debugCountWrittenData;

        internal Driver Driver { get { return m_driver; } }

        public DebugChannel(VWDConfigurationParser Cfg, String internalName, long instrumentMap, Driver driver, IDDK ddk)
        {
            m_driver = driver;
            m_ddk = ddk;

            m_channelName = m_driver.Cfg.GetDeviceName("MainDevice") + "_" + m_driver.Cfg.ChannelName(internalName);

            // Z config souboru zjisti, jaky je to kanal a jaký offset na data
            string Monitor = Cfg.ChannelParameter(internalName, "Monitor", string.Empty);
            // Example: "Temp,3" gives description "Temp" and index 3, "Temp,x" gives index 0, and
            // "Temp" or an empty setting gives index -1.
            if (Monitor.Contains(","))
            {
                string[] parts = Monitor.Split(',');
                m_valueDescription = parts[0];
                if (!int.TryParse(parts[1], out m_indexToMonitor))
                    m_indexToMonitor = 0; //default value
            }
            else
            {
                m_valueDescription = Monitor;
                m_indexToMonitor = -1;
            }

            m_unit = Cfg.ChannelUnit(internalName, string.Empty);
            m_signalFactor = Cfg.ChannelFactor(internalName);
            m_digits = Cfg.ChannelDigits(internalName);
            m_instrumentMap = instrumentMap;
        }

        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_driverInfo = driverInfo;
            m_CommLink = commLink;
            m_ddk = driverInfo.DDK;

            // Create the states 
            IType valueType;
            // A positive digit count yields a double-typed channel; null or zero digits yield an
            // int-typed one.
            if (m_digits != null && m_digits > 0)
            {
                // Double values
                if (m_min == null)
                {
                    // Example with factor 0.5: min becomes -536870911.5 and stays; with factor 2
                    // it would be -2147483646 and is clamped to MinAllowedSignal.
                    m_min = Convert.ToDouble(MinAllowedSignal) * m_signalFactor;
                    if (m_min < Convert.ToDouble(MinAllowedSignal)) m_min = Convert.ToDouble(MinAllowedSignal);
                }
                if (m_max == null)
                {
                    m_max = Convert.ToDouble(MaxAllowedSignal) * m_signalFactor;
                    if (m_max > Convert.ToDouble(MaxAllowedSignal)) m_max = Convert.ToDouble(MaxAllowedSignal);
                }

                var doubleT = m_ddk.CreateDouble(m_min.Value, m_max.Value, m_digits.Value);
                if (!string.IsNullOrEmpty(m_unit)) doubleT.Unit = m_unit;
                valueType = doubleT;
            }
            else
            {
                // Int (no decimal) values
                var min = Convert.ToDouble(MinAllowedSignal) * m_signalFactor;
                var max = Convert.ToDouble(MaxAllowedSignal) * m_signalFactor;
                if (min < Convert.ToDouble(MinAllowedSignal)) min = Convert.ToDouble(MinAllowedSignal);
                if (max > Convert.ToDouble(MaxAllowedSignal)) max = Convert.ToDouble(MaxAllowedSignal);

                // Convert.ToInt32 rounds to the nearest integer with ties to even, so factor 0.5
                // turns -536870911.5 into -536870912.
                var intT = m_ddk.CreateInt(Convert.ToInt32(min), Convert.ToInt32(max));
                if (!string.IsNullOrEmpty(m_unit)) intT.Unit = m_unit;
                valueType = intT;
            }

            // Create the channel
            string helpId = string.Format(Properties.Resources.HID_ServiceChannel, m_channelName, m_valueDescription);
            // The channel is attached to the instruments selected by the map passed to the
            // constructor.
            m_chl = m_ddk.CreateChannelOnInstrument(m_channelName, helpId, valueType, m_instrumentMap);

            // define the basic properties of the channel
            m_chl.NeedsIntegration = false;
            m_chl.PhysicalQuantity = m_unit;
            m_chl.SetOwner(owner);

            // Make the channel's properties unchangeable by the user.
            m_chl.AuditLevel = AuditLevel.Hidden;
            m_chl.SignalFactorProperty.AuditLevel = AuditLevel.Hidden;

            // When the signal factor is double-typed, it is limited to 0.001 through 100000 with
            // three decimals.
            var sa = m_chl.SignalFactorProperty.ValueType as ITypeDouble;
            if (sa != null)
            {
                sa.Minimum = 0.001;
                sa.Maximum = 100000;
                sa.Digits = 3;
            }

            // Subscribe for the acquisition event handler.
            Channel.AcquisitionOnCommand.OnCommand += On_AcquisitionOn;
            Channel.AcquisitionOffCommand.OnCommand += On_AcquisitionOff;
            Channel.OnDataFinished += On_DataFinished;

            // Preflight handling in module
            Channel.AcquisitionOnCommand.OnPreflightCommand += OnPreflight_AcquisitionOn;

            // initial values for channel
            m_last_acqOn_RT = new RetentionTime(0.0);
            m_currentValue = null;
            new AcqOnAcqOffCountController(Channel).Activate();
        }

        private void OnPreflight_AcquisitionOn(CommandEventArgs e)
        {
            // Preflight checks for Acquisition On are handled entirely by the main device.
            m_driver.MainDevice.PreexecPreflightBusyBeforeRun(e);
        }


        /// <summary>
        /// Resets the trace counter and publishes the configured factor and an acquisition state of
        /// 0 on each connect.
        /// </summary>
        public  bool Connect()
        {
            m_debugCountWrittenData = 0;
            Channel.SignalFactorProperty.Update(m_signalFactor);
            Channel.AcquisitionStateProperty.Update(0);
            return true;
        }


        public  bool Disconnect()
        {
            m_debugCountWrittenData = 0;
            return true;
        }
    
        /// <summary>
        /// A null acquisition state compares unequal to 0, so it reports not ready, while
        /// isAcqRunning treats null as not running.
        /// </summary>
        public  bool ReadyForInject()
        {
            // Get the value of the 'Acquisition On' command.
            return Channel.AcquisitionStateProperty.Value == 0;
        }


        public  string ModuleName()
        {
            return m_channelName;
        }

        public  IDevice DDKDevice
        {
            get { return m_chl; }
        }

        // Implementation of the callback function for the 'Acquisition On' command.
        private void On_AcquisitionOn(CommandEventArgs e)
        {
            // Resetting to 0 lets StorePoint trace the first 20 points of the new run.
            m_debugCountWrittenData = 0;
            m_driver.MainDevice.StartChannel(e.RetentionTime, this);
        }

        // Implementation of the callback function for the 'Acquisition Off' command.
        private void On_AcquisitionOff(CommandEventArgs e)
        {
            // -1 makes StorePoint trace the next stored point once before tracing stops.
            m_debugCountWrittenData = -1;
            if (m_driver.Cfg.IsDemoMode)
            {
              // Save some time in demo/simulation mode by ending acquisition
              // immediately: NoMoreData causes the immediate execution of
              // On_DataFinished and calls Channel.UpdateData internally if necessary. 
              m_chl.NoMoreData();
            }
        }

        private void On_DataFinished(DataFinishedEventArgs e)
        {
            // Stops the channel on the main device first; -2 then asks StorePoint to trace one
            // later point, if any arrives.
            m_driver.MainDevice.StopChannel(this);
            m_debugCountWrittenData = -2;
        }


        public  void OnStatusChange(VanquishCommPackage package)
        {
            // We do not ask for slot status
        }

        public  void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check for null before
        /// enumerating.
        /// </summary>
        public  IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Stop replies from the instrument are handed straight to the main device.
        /// </summary>
        public void On_DataFinishedCallback(VanquishCommPackage cmd)
        {
            m_driver.MainDevice.OnStopCallback(cmd);
        }

        internal void StorePoint(int timeStampMs, long chlData)
        {
            if (!(double.MinValue <= chlData && chlData <= double.MaxValue))
                TracerSingleton.Instance.DumpWithTime($"{m_chl.Name} - StorePoint(double.MinValue <= chlData) && (chlData <= double.MaxValue)");

            // The millisecond time stamp is multiplied by 1,000,000, so 1500 ms becomes
            // 1,500,000,000.
            m_data[0] = new DataPointInt64(((long)timeStampMs) * 1000L * 1000L, chlData);

            bool test_representable_in_double(double value) => !double.IsNaN(value) && !double.IsInfinity(value);
            if (test_representable_in_double(m_data[0].Data))
            {
              // Timestamp and value OK, store it in Torrerix:
              Channel.UpdateDataEx(m_data);
              // Example after Acquisition On: calls 1 to 20 trace with counts 0 to 19, and later
              // calls trace nothing because the count is 20.
              if (m_debugCountWrittenData >= 0 && m_debugCountWrittenData < 20)
              {
                TracerSingleton.Instance.DumpWithTime($"{m_chl.Name} - StorePoint {m_debugCountWrittenData} timeStampMs: {timeStampMs}");
                m_debugCountWrittenData++;
              }
              // Each of these one-time traces sets -99, which none of the branches matches, so
              // tracing stays off until the counter is reset.
              if (m_debugCountWrittenData == -1)
              {
                TracerSingleton.Instance.DumpWithTime($"{m_chl.Name} - StorePoint {m_debugCountWrittenData} timeStampMs: {timeStampMs}");
                m_debugCountWrittenData = -99;
              }
              if (m_debugCountWrittenData == -2)
              {
                TracerSingleton.Instance.DumpWithTime($"{m_chl.Name} - StorePoint {m_debugCountWrittenData} timeStampMs: {timeStampMs}");
                m_debugCountWrittenData = -99;
              }
            }
            else
            {
              // error use log or grab data for debugging
              TracerSingleton.Instance.DumpWithTime($"{m_chl.Name} NaN={double.IsNaN(m_data[0].Data)} IsInfinity={double.IsInfinity(m_data[0].Data)}");
            }
        }

        // Miscellaneous

        public  bool isAcqRunning()
        {
            // GetValueOrDefault maps a null state to 0, so an unset state counts as not running.
            return Channel.AcquisitionStateProperty.Value.GetValueOrDefault() != 0;
        }

        // Convenience helper
        public IChannel Channel { get { return m_chl; } }
    }
}
