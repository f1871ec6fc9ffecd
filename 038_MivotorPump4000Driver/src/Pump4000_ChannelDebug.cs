/*
 * Exposes one monitored instrument value as a debug data channel that records the value as a
 * signal. Init builds the signal type and the channel from configuration, and it must run before
 * Connect or any acquisition, because the other members work on the channel it creates.
 * OnStatusChange takes the monitored value out of incoming instrument packages and stores it in
 * m_currentValue. Once acquisition is switched on, a timer that re-arms itself samples that value
 * at the data collection rate, appends it as a data point and keeps a running average. The
 * data-finished event stops the timer, and a lock prevents a late tick from restarting it.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using System;
using System.Timers;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Class that is used for debugging the instrument
    /// </summary>
    internal class Pump4000_ChannelDebug : IPump4000_Module
    {
        /// <summary>
        /// Set once the "no data yet" audit message has been sent, so that message appears at most
        /// once per acquisition; AcqOn clears it.
        /// </summary>
        private bool bSentUninitializedWarning = false;
        private bool bInSendNewPoint = false;
        /// <summary>
        /// Set by the data-finished handler and checked before the timer is re-armed; always
        /// accessed under m_acqTimerLock.
        /// </summary>
        private bool m_acqFinished = false;
        /// <summary>
        /// Guards the finished flag together with timer enabling, so a tick that ends after
        /// data-finished cannot switch the timer back on.
        /// </summary>
        private readonly object m_acqTimerLock = new object();

        #region member

        private IDDK m_ddk = null;
        private IChannel m_chl = null;
        private AuditLevel m_level;
        private Pump4000_Driver m_Driver;
        private IPump4000_DriverInfo m_DriverInfo;
        private string m_InternalChannelName;
        private string m_valueToMonitor;
        private long m_instrumentMap;
        /// <summary>
        /// Read from configuration in Init; it scales the default signal range and is published by
        /// Connect.
        /// </summary>
        private double m_signalFactor;
        private string m_channelName;
        private string m_unit;
        // The parameters are optional, if not given signal type is integer
        private int? m_digits;
        private double? m_min;
        private double? m_max;

        private RetentionTime m_last_acqOn_RT;
        /// <summary>
        /// Wall-clock time of AcqOn; together with m_noPointsSend it decides when the next point is
        /// due.
        /// </summary>
        private DateTime m_timeAcqOn;
        private int m_noPointsSend;
        private Timer acqTimer;

        /// <summary>
        /// Built in Init: a double type when digits is greater than 0, otherwise an int type.
        /// </summary>
        private IType m_signalType;

        // --------------------------------------
        // PROPERTIES
        // --------------------------------------
        private IDoubleProperty m_prop_Average = null;
        private IIntProperty m_prop_DCR = null;
        /// <summary>
        /// Running sum and count of the sent values behind AverageValue, both reset on AcqOn; the
        /// sum is a long so adding many int values does not overflow quickly.
        /// </summary>
        private long m_AverageSum;
        private long m_AverageNum;
        /// <summary>
        /// Latest monitored value; it stays null until the first matching status package, and until
        /// then acquisition sends no points.
        /// </summary>
        private int? m_currentValue = null;
        #endregion

        /// <summary>
        /// Simple constructor
        /// The channel signal type will be an integer 
        /// </summary>
        /// <param name="internalChannelName">Internal channel name. This will be set to the name defined in cfg file
        /// if not set with SetChannelName method</param>
        /// <param name="instrumentMap"></param>
        public Pump4000_ChannelDebug(string internalChannelName, long instrumentMap)
            : this(internalChannelName, null, null, null, null, AuditLevel.Both, instrumentMap)
        {
        }
        /// <summary>
        /// Constructor, digits given, signal type is double
        /// </summary>
        /// <param name="internalChannelName"></param>
        /// <param name="unit"></param>
        /// <param name="digits">Number of digits</param>
        /// <param name="instrumentMap"></param>
        public Pump4000_ChannelDebug(string internalChannelName, string unit, int digits, long instrumentMap)
            : this(internalChannelName, unit, digits, null, null, AuditLevel.Both, instrumentMap)
        {
        }

        /// <summary>
        /// Complex constructor, digits, minimum, maximum values given ->signal type is double
        /// </summary>
        /// <param name="internalChannelName"></param>
        /// <param name="unit"></param>
        /// <param name="digits">Number of digits</param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="level"></param>
        /// <param name="instrumentMap"></param>
        public Pump4000_ChannelDebug(string internalChannelName, string unit,
            int? digits, double? min, double? max, AuditLevel level, long instrumentMap)
        {
            // The constructor only stores values; nothing is created until Init, which needs the
            // driver's DDK.
            m_unit = unit;
            m_InternalChannelName = internalChannelName;
            m_last_acqOn_RT = new RetentionTime(0);
            m_level = level;
            m_digits = digits;
            m_min = min;
            m_max = max;
            m_instrumentMap = instrumentMap;
        }


        /// <summary>
        /// Called when the driver init the device
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="owner"></param>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            m_DriverInfo = (IPump4000_DriverInfo)driver;
            m_ddk = m_Driver.DDK;
            // The signal factor is read first because both branches below scale the default range
            // with it.
            m_signalFactor = m_DriverInfo.Cfg.ChannelFactor(m_InternalChannelName);


            // The instrumentMap must be specified, otherwise the channels are created
            // on the client: bad!
            if (m_digits.HasValue && m_digits.Value > 0)
            {
                // Signal type is double because number of digits is given
                if (m_min == null)
                {
                    // With no minimum given, both bounds are derived from the default range scaled
                    // by the signal factor, and any given maximum is replaced. Scaling can only
                    // shrink the range: factor 2 gives -2147483646, which is clamped back to
                    // -1073741823, while factor 0.5 gives -536870911.5.
                    m_min = Convert.ToDouble(-1073741823) * m_signalFactor;
                    if (m_min < Convert.ToDouble(-1073741823))
                    {
                        m_min = Convert.ToDouble(-1073741823);
                    }
                    m_max = Convert.ToDouble(1073741822) * m_signalFactor;
                    if (m_max > Convert.ToDouble(1073741822))
                    {
                        m_max = Convert.ToDouble(1073741822);
                    }

                }

                ITypeDouble sigtype = m_ddk.CreateDouble(m_min.Value, m_max.Value, m_digits.Value);
                if (!String.IsNullOrEmpty(m_unit))
                {
                    sigtype.Unit = m_unit;
                }
                m_signalType = sigtype;
            }
            else
            {
                // create a signalType (Integer) and instantiate a channel
                double min = (Convert.ToDouble(-1073741823)) * m_signalFactor;
                double max = (Convert.ToDouble(1073741822)) * m_signalFactor;
                // Same scaling and clamping as in the double branch; Convert.ToInt32 then rounds
                // the bounds, so factor 0.5 gives a maximum of 536870911.
                if (min < Convert.ToDouble(-1073741823))
                {
                    min = Convert.ToDouble(-1073741823);
                }
                if (max > Convert.ToDouble(1073741822))
                {
                    max = Convert.ToDouble(1073741822);
                }
                ITypeInt sigtype = m_ddk.CreateInt(Convert.ToInt32(min), Convert.ToInt32(max));
                // Min and max are always signed 32 bit integers
                if (!String.IsNullOrEmpty(m_unit))
                {
                    sigtype.Unit = m_unit;
                }
                m_signalType = sigtype;
            }
            // A name set earlier through SetChannelName takes precedence over the configured one,
            // so SetChannelName only has an effect when called before Init.
            if (String.IsNullOrEmpty(m_channelName))
            {
                m_channelName = m_DriverInfo.Cfg.ChannelName(m_InternalChannelName);
            }

            // The name of the value to monitor 
            m_valueToMonitor = m_DriverInfo.Cfg.ChannelParameter(m_InternalChannelName, "Monitor", String.Empty);

            // The type of the value
            string type = m_DriverInfo.Cfg.ChannelParameter(m_InternalChannelName, "Type", String.Empty);

            // The description is built from a resource format string with the configured type and
            // the monitored name.
            string description = String.Format(Properties.Resources.HID_DebugChannel, type, m_valueToMonitor);

            // The channel is created on the instrument selected by m_instrumentMap.
            m_chl = m_ddk.CreateChannelOnInstrument(m_channelName, description,
                                                    m_signalType, m_instrumentMap);

            m_chl.NeedsIntegration = false;
            // The configured type string also serves as the channel's physical quantity.
            m_chl.PhysicalQuantity = type;

            m_chl.SetOwner(owner);

            m_chl.AuditLevel = this.m_level;

            
            m_chl.SignalFactorProperty.AuditLevel = AuditLevel.Both;
            // The signal factor limits are only applied when the property's value type is a double
            // type.
            ITypeDouble sftype = m_chl.SignalFactorProperty.ValueType as ITypeDouble;
            if (sftype != null)
            {
                sftype.Minimum = 0.001;
                sftype.Maximum = 100000;
                sftype.Digits = 3;
            }

            // Time step factor is limited to the range 5 to 10 and not writeable
            Channel.TimeStepFactorProperty.DataType.Minimum = 5;
            Channel.TimeStepFactorProperty.DataType.Maximum = 10;
            Channel.TimeStepFactorProperty.Writeable = false;

            // The divisor is fixed at 1, so the time step depends on the factor alone: 100 / DCR,
            // which is 10 at 10 Hz and 5 at 20 Hz. That is why the factor range is 5 to 10.
            Channel.TimeStepDivisorProperty.DataType.Minimum = 1;
            Channel.TimeStepDivisorProperty.DataType.Maximum = 1;
            Channel.TimeStepDivisorProperty.Writeable = false;

            // Register Commands for acquisition
            Channel.AcquisitionOnCommand.OnCommand += new CommandEventHandler(On_AcquisitionOn);
            // The preflight handlers are empty; only the real commands do any work.
            Channel.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOn);
            Channel.AcquisitionOffCommand.OnCommand += new CommandEventHandler(On_AcquisitionOff);
            Channel.AcquisitionOffCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOff);

            // Data-finished, not AcqOff, is the event that stops the sampling timer.
            Channel.OnDataFinished += new DataFinishedEventHandler(On_DataFinished);

            // =================
            // PROPERTIES
            // =================
            m_currentValue = null;
            // Holds the mean of the points sent; it is reset to 0 on every AcqOn.
            ITypeDouble doubleProperty = m_ddk.CreateDouble(-21.47483648, 21.47483647, 8);
            m_prop_Average = m_chl.CreateProperty("AverageValue", Properties.Resources.HID_Average, doubleProperty);

            // Only the named values 10 and 20 are allowed, and the set handler accepts the same
            // two values.
            ITypeInt intProperty = m_ddk.CreateInt(10, 20);
            intProperty.NamedValuesOnly = true;
            intProperty.AddNamedValue("DCR_10Hz", 10);
            intProperty.AddNamedValue("DCR_20Hz", 20);

            m_prop_DCR = m_chl.CreateProperty("Data_Collection_Rate",Properties.Resources.HID_DataCollectionRate, intProperty);
            m_prop_DCR.OnSetProperty += new SetPropertyEventHandler(m_prop_DCR_OnSetProperty);
            m_prop_DCR.AuditLevel = AuditLevel.Both;
            m_prop_DCR.Writeable = (m_level == AuditLevel.Both || m_level == AuditLevel.Both);
            // Defaults to 10 Hz; AcqOn reads this value to size the time step and the timer, so it
            // must be set before the first acquisition.
            m_prop_DCR.Update(10);
        }

        /// <summary>
        /// Called, when the driver should connect
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // Publishes the configured signal factor and a stopped acquisition state; this relies
            // on Init having created the channel.
            Channel.SignalFactorProperty.Update(m_signalFactor);
            Channel.AcquisitionStateProperty.Update((int)AcqState.Stopped);
            return true;
        }
        /// <summary>
        /// Called when the driver should disconnect
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// Called by modules to check if they are ready for inject
        /// </summary>
        /// <returns></returns>
        public bool ReadyForInject()
        {
            return true;
        }
        /// <summary>
        /// The module name
        /// </summary>
        /// <returns></returns>
        public string ModuleName()
        {
            return m_channelName;
        }

        /// <summary>
        /// The device object of this module
        /// </summary>
        public IDevice DDKDevice
        {
            get { return m_chl; }
        }

        /// <summary>
        /// Called, if something changed in the instrument
        /// </summary>
        /// <param name="package"></param>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Without a configured Monitor parameter no value is ever captured, and acquisition
            // only sends the no-data audit message.
            if (String.IsNullOrEmpty(m_valueToMonitor))
            {
                return;
            }
            if ((package != null) &&  package.HasResponse)
            {
                if (package.IsStatusFromProperty(m_valueToMonitor))
                {
                    // A status that belongs directly to the monitored property yields the integer
                    // parameter from the response.
                    m_currentValue = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                }
                else if (m_valueToMonitor.Length == 11 && package.Response.Length > 5)
                {
                    // Otherwise a gradient composition response is matched. The monitor name must
                    // be 11 characters long, its fifth character must equal the response's sixth,
                    // and its last character selects the component.
                    if ((m_valueToMonitor[4] == package.Response[5]) &&
                        (m_valueToMonitor.Contains(".Grad") && package.Response.Contains("GradBCD")))
                    {
                        double[] conc = Pump4000Utilities.GetCompositionFromResponse(package.Response, 10000.0);
                        // A last letter from A to D maps to index 0 to 3, so 'C' gives 2; any
                        // other letter leaves the current value unchanged.
                        int idxConc = m_valueToMonitor[10] - 'A';
                        if ((idxConc >= 0) && (idxConc <= 3))
                        {
                            // The component is scaled by 10000 and rounded for the integer data
                            // point, so 0.25 becomes 2500.
                            m_currentValue = Convert.ToInt32(conc[idxConc] * 10000.0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called if the communication port was not valid anymore (Torrerix will handle this)
        /// </summary>
        /// <param name="port"></param>
        public void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// Called by driver, if it's necessary
        /// </summary>
        internal void SetChannelName(string channelName)
        {
            m_channelName = channelName;
        }


        #region Handlers for the acquisition
        /// <summary>
        /// Resets all per-acquisition state and then starts sampling with a new timer.
        /// </summary>
        private void On_AcquisitionOn(CommandEventArgs e)
        {
            bInSendNewPoint = false;
            lock (m_acqTimerLock)
            {
                // Cleared under the lock so that the tick handler's re-arm check sees the new
                // state.
                m_acqFinished = false;
            }
            bSentUninitializedWarning = false;
            m_last_acqOn_RT = e.RetentionTime;
            m_timeAcqOn = System.DateTime.Now;
            m_Driver.DumpWithTime("[{0:s}]: Received AcqOn", Channel.Name);
            m_prop_Average.Update(0);
            m_AverageSum = 0;
            m_AverageNum = 0;
            m_noPointsSend = 0;
            Channel.TimeStepFactorProperty.Update(100 / m_prop_DCR.Value.Value);
            Channel.TimeStepDivisorProperty.Update(1);
            // A one-shot timer at half the point interval: 50 ms at 10 Hz and 25 ms at 20 Hz. It
            // ticks about twice per due point, which lets it catch up after a late tick.
            acqTimer = new Timer(500/m_prop_DCR.Value.Value);
            acqTimer.Elapsed += new ElapsedEventHandler(OnAcqusitionSendNewPoint);
            // AutoReset is off and the tick handler re-arms the timer itself, so ticks never
            // overlap.
            acqTimer.AutoReset = false;
            acqTimer.Enabled = true;
        }

        private void OnAcqusitionSendNewPoint(object sender, ElapsedEventArgs e)
        {
            try
            {
                bInSendNewPoint = true;
                if (m_currentValue != null)
                {
                    TimeSpan ts = System.DateTime.Now - m_timeAcqOn;
                    // Points due equals DCR times elapsed seconds, rounded. At 10 Hz after 1.23 s,
                    // 12.3 gives 12, so with 11 already sent one more point goes out. At most one
                    // point is sent per tick.
                    if (Convert.ToInt32(m_prop_DCR.Value.Value * ts.TotalMilliseconds / 1000) > m_noPointsSend)
                    {
                        // The average covers only the points actually sent.
                        m_AverageSum = m_AverageSum + m_currentValue.Value;
                        m_AverageNum++;
                        m_prop_Average.Update((double)m_AverageSum / (double)m_AverageNum);
                        // No point is skipped: each point follows the previous one by one time
                        // step, so the first lies at the start of the acquisition.
                        m_chl.UpdateData(0, new int[] { m_currentValue.Value });
                        m_noPointsSend++;
                    }
                }
                else if (!bSentUninitializedWarning)
                {
                    // Sent once per acquisition while no value has arrived yet.
                    m_chl.AuditMessage(AuditLevel.AuditTrail,
                            String.Format(Properties.Resources.NoDebugDataYet_F, m_valueToMonitor));
                    bSentUninitializedWarning = true;
                }
            }
            catch { }
            // Any exception during sampling is swallowed, so execution always reaches the re-arm
            // step below.
            bInSendNewPoint = false;
            lock (m_acqTimerLock)
            {
                // The timer is re-armed only under the lock and only if data-finished has not run,
                // so a tick in progress cannot undo a stop.
                if (!m_acqFinished)
                {
                    acqTimer.Enabled = true;
                }
            }
        }

        private void On_AcquisitionOff(CommandEventArgs e)
        {
            // AcqOff only logs the point count; sampling continues until data-finished.
            m_Driver.DumpWithTime("[{0:s}]: Received acqOff, Number of points: {1:d}", Channel.Name, m_noPointsSend);
        }

        private void On_DataFinished(DataFinishedEventArgs e)
        {
            m_Driver.DumpWithTime("[{0:s}]: Received ceizeAcq, Number of points: {1:d}", Channel.Name, m_noPointsSend);
            lock (m_acqTimerLock)
            {
                m_acqFinished = true;
                acqTimer.Enabled = false;
            }
        }


        private void OnPreflight_AcquisitionOn(CommandEventArgs e)
        {
        }

        private void OnPreflight_AcquisitionOff(CommandEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Accepts only 10 or 20 and updates the time step factor to match; null or any other value
        /// is ignored, and the property keeps its current value.
        /// </summary>
        private void m_prop_DCR_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs eventArgs = args as SetIntPropertyEventArgs;
            if (eventArgs != null)
            {
                if (eventArgs.NewValue != null)
                {
                    if (eventArgs.NewValue == 10 || eventArgs.NewValue == 20)
                    {
                        m_prop_DCR.Update(eventArgs.NewValue);
                        Channel.TimeStepDivisorProperty.Update(1);
                        Channel.TimeStepFactorProperty.Update(100 / eventArgs.NewValue.Value);
                    }
                }
            }
        }

        internal bool isAcqRunning()
        {
            // Any acquisition state other than Stopped counts as running.
            return Channel.AcquisitionStateProperty.Value.Value != (int)AcqState.Stopped;
        }

        internal IChannel Channel
        {
            get { return m_chl; }
        }

        internal Pump4000_Driver Driver
        {
            get
            {
                return m_Driver;
            }
        }
    }
}
