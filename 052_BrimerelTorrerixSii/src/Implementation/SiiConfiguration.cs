/*
 * Extends the instrument configuration with timing, retry and conversion settings. The constructor
 * sets defaults first. If the file exists, it opens the file as a mapped exe configuration and
 * overrides each appSettings key that parses and passes its range check. The helpers return null
 * for an absent or rejected key (logging the reason), so the default stays. A missing file only
 * logs a warning, but a read failure is logged and rethrown, so construction fails.
 */
using System;
using System.Configuration;
using System.Globalization;
using log4net;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class SiiConfiguration : InstrumentConfiguration
    {
        /// <summary>
        /// Settings read with GetTimeout also accept an infinite value of -1 ms.
        /// </summary>
        public TimeSpan WaitForQueuePausedTimeout { get; private set; }
        public TimeSpan WaitForAbortTimeout { get; private set; }
        public TimeSpan ConnectTimeout { get; private set; }
        public TimeSpan KeepAliveCycleTime { get; private set; }
        public TimeSpan Signal2DReadCycleTime { get; private set; }
        public TimeSpan Signal3DReadCycleTime { get; private set; }
        public TimeSpan MessageReadCycleTime { get; private set; }
        public TimeSpan WaitThreadJoinTimeout { get; private set; }
        /// <summary>
        /// Settings read with GetInt accept 0 and any positive int.
        /// </summary>
        public int MaxSpectraCount { get; private set; }
        public int MaxRetryCleanInstrumentQueue { get; private set; }
        public TimeSpan SleepCleanInstrumentQueue { get; private set; }
        public TimeSpan SleepAfterInstrumentQueueIdle { get; private set; }
        public TimeSpan TunnelTimeout { get; private set; }
        public int MaxRetryTakeControl { get; private set; }
        public bool ConvertInjectVolume { get; private set; }

        /// <summary>
        /// The defaults below apply to every key that is missing or rejected, and to every key when
        /// the file does not exist.
        /// </summary>
        internal SiiConfiguration(InstrumentConfiguration instrumentConfig, string configFilePath) :
            base(instrumentConfig)
        {
            // Defaults: 30 s queue-paused wait, 5 min for abort and connect, 10 s keep-alive, 1 s
            // and 2 s for 2D and 3D reads, 1 s message read, 5 s thread join.
            WaitForQueuePausedTimeout = new TimeSpan(0, 0, 30);
            WaitForAbortTimeout = new TimeSpan(0, 5, 0);
            ConnectTimeout = new TimeSpan(0, 5, 0);
            KeepAliveCycleTime = new TimeSpan(0, 0, 10);
            Signal2DReadCycleTime = new TimeSpan(0, 0, 1);
            Signal3DReadCycleTime = new TimeSpan(0, 0, 2);
            MessageReadCycleTime = new TimeSpan(0, 0, 1);
            WaitThreadJoinTimeout = new TimeSpan(0, 0, 5);
            MaxSpectraCount = 500;
            MaxRetryCleanInstrumentQueue = 5;
            SleepCleanInstrumentQueue = new TimeSpan(0, 0, 1);
            // Zero means no pause after the instrument queue goes idle.
            SleepAfterInstrumentQueueIdle = new TimeSpan(0, 0, 0);
            // 1 minute 30 seconds.
            TunnelTimeout = new TimeSpan(0, 1, 30);
            MaxRetryTakeControl = 5;
            ConvertInjectVolume = true;

            // A missing file only logs a warning. ConvertInjectVolume keeps its default of true
            // on that path. Once the file has been read, a missing or invalid key also
            // yields true.
            if (System.IO.File.Exists(configFilePath))
            {
                try
                {
                    // Mapping the path as an exe config file lets any file be read with the
                    // standard appSettings layout.
                    var fileMap = new ExeConfigurationFileMap() { ExeConfigFilename = configFilePath };
                    var config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    var settings = config.AppSettings.Settings;
                    if (settings != null)
                    {
                        // The timeout keys go through GetTimeout, which accepts "Infinite". The
                        // cycle-time keys below go through GetCycleTime, which does not.
                        TimeSpan? timeout = GetTimeout(settings, "WaitForQueuePausedTimeout");
                        if (timeout.HasValue)
                            WaitForQueuePausedTimeout = timeout.Value;

                        timeout = GetTimeout(settings, "WaitForAbortTimeout");
                        if (timeout.HasValue)
                            WaitForAbortTimeout = timeout.Value;

                        timeout = GetTimeout(settings, "ConnectTimeout");
                        if (timeout.HasValue)
                            ConnectTimeout = timeout.Value;

                        TimeSpan? cycleTime = GetCycleTime(settings, "KeepAliveCycleTime");
                        if (cycleTime.HasValue)
                            KeepAliveCycleTime = cycleTime.Value;

                        cycleTime = GetCycleTime(settings, "Signal2DReadCycleTime");
                        if (cycleTime.HasValue)
                            Signal2DReadCycleTime = cycleTime.Value;

                        cycleTime = GetCycleTime(settings, "Signal3DReadCycleTime");
                        if (cycleTime.HasValue)
                            Signal3DReadCycleTime = cycleTime.Value;

                        cycleTime = GetCycleTime(settings, "MessageReadCycleTime");
                        if (cycleTime.HasValue)
                            MessageReadCycleTime = cycleTime.Value;

                        // This key is read with GetCycleTime, so unlike the other timeouts it
                        // rejects "Infinite" and -1 ms.
                        cycleTime = GetCycleTime(settings, "WaitThreadJoinTimeout");
                        if (cycleTime.HasValue)
                            WaitThreadJoinTimeout = cycleTime.Value;

                        int? spectraCount = GetInt(settings, "MaxSpectraCount");
                        if (spectraCount.HasValue)
                            MaxSpectraCount = spectraCount.Value;

                        int? retry = GetInt(settings, "MaxRetryCleanInstrumentQueue");
                        if (retry.HasValue)
                            MaxRetryCleanInstrumentQueue = retry.Value;

                        // These two sleep durations use GetTimeout and so may be set to infinite.
                        timeout = GetTimeout(settings, "SleepCleanInstrumentQueue");
                        if (timeout.HasValue)
                            SleepCleanInstrumentQueue = timeout.Value;

                        timeout = GetTimeout(settings, "SleepAfterInstrumentQueueIdle");
                        if (timeout.HasValue)
                            SleepAfterInstrumentQueueIdle = timeout.Value;

                        timeout = GetTimeout(settings, "TunnelTimeout");
                        if (timeout.HasValue)
                            TunnelTimeout = timeout.Value;

                        retry = GetInt(settings, "MaxRetryTakeControl");
                        if (retry.HasValue)
                            MaxRetryTakeControl = retry.Value;

                        bool? convertInjectVolume = GetBoolean(settings, "ConvertInjectVolume");
                        // An absent or unparsable key gives null, which GetValueOrDefault turns
                        // into true.
                        ConvertInjectVolume = convertInjectVolume.GetValueOrDefault(true);
                    }
                }
                catch (Exception exception)
                {
                    s_Logger.Error(string.Format("Configuration file {0} can't be read. (Exception: {1}) Using default values.", configFilePath, exception.Message));
                    // Rethrowing leaves the caller without a configuration object, even though
                    // defaults were already set.
                    throw;
                }
            }
            else
            {
                s_Logger.Warn(string.Format("Configuration file {0} doesn't exist. Using default values.", configFilePath));
            }
        }

        /// <summary>
        /// Returns null for an absent key or a rejected value. "Infinite" or "InfiniteTimeSpan", in
        /// any letter case, maps to -1 ms, the value of Timeout.InfiniteTimeSpan. Otherwise the
        /// value is parsed with the invariant culture.
        /// </summary>
        private TimeSpan? GetTimeout(KeyValueConfigurationCollection settings, string name)
        {
            // The collection's indexer gives null for a key that is not present.
            if (null != settings[name])
            {
                var s = settings[name].Value;
                if (string.Compare(s, "Infinite", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(s, "InfiniteTimeSpan", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    s_Logger.Info(string.Format("{0} changed to {1}", name, new TimeSpan(0, 0, 0, 0, -1)));
                    return new TimeSpan(0, 0, 0, 0, -1);
                }

                TimeSpan t;
                // TimeSpan parsing reads a bare number as days, so "30" gives 30 days; thirty
                // seconds must be written as "00:00:30".
                if (TimeSpan.TryParse(s, CultureInfo.InvariantCulture, out t))
                {
                    // Zero and positive values pass. Of the negative values, only exactly -1 ms
                    // passes, and it keeps its infinite meaning.
                    if (t >= TimeSpan.Zero || t == new TimeSpan(0, 0, 0, 0, -1))
                    {
                        s_Logger.Info(string.Format("{0} changed to {1}", name, t));
                        return t;
                    }
                    s_Logger.Error(string.Format("Configuration key {0} contains a invalid negative value {1}", name, s));
                }
                else
                {
                    s_Logger.Error(string.Format("Configuration key {0} contains an invalid value {1}", name, s));
                }
            }
            return null;
        }

        /// <summary>
        /// Like GetTimeout but without the infinite forms. Every negative value, including -1 ms,
        /// is logged and returns null, as do unparsable values and absent keys.
        /// </summary>
        private TimeSpan? GetCycleTime(KeyValueConfigurationCollection settings, string name)
        {
            if (null != settings[name])
            {
                var s = settings[name].Value;
                TimeSpan t;
                if (TimeSpan.TryParse(s, CultureInfo.InvariantCulture, out t))
                {
                    if (t >= TimeSpan.Zero)
                    {
                        s_Logger.Info(string.Format("{0} changed to {1}", name, t));
                        return t;
                    }
                    s_Logger.Error(string.Format("Configuration key {0} contains an negative value {1}", name, s));
                }
                else
                {
                    s_Logger.Error(string.Format("Configuration key {0} contains an invalid value {1}", name, s));
                }
            }
            return null;
        }

        /// <summary>
        /// Parses with int.TryParse under the current culture. A negative number is logged and
        /// rejected, zero is accepted, and anything unparsable or absent returns null.
        /// </summary>
        private int? GetInt(KeyValueConfigurationCollection settings, string name)
        {
            if (null != settings[name])
            {
                var s = settings[name].Value;
                int t;
                if (int.TryParse(s, out t))
                {
                    if (t >= 0)
                    {
                        s_Logger.Info(string.Format("{0} changed to {1}", name, t));
                        return t;
                    }
                    s_Logger.Error(string.Format("Configuration key {0} contains an negative value {1}", name, s));
                }
                else
                {
                    s_Logger.Error(string.Format("Configuration key {0} contains an invalid value {1}", name, s));
                }
            }
            return null;
        }

        /// <summary>
        /// bool.TryParse accepts only "true" or "false", in any letter case. A value such as "1" or
        /// "yes" is logged and returns null.
        /// </summary>
        private bool? GetBoolean(KeyValueConfigurationCollection settings, string name)
        {
            if (null != settings[name])
            {
                var s = settings[name].Value;
                bool t;
                if (bool.TryParse(s, out t))
                {
                    s_Logger.Info(string.Format("{0} changed to {1}", name, t));
                    return t;
                }
                s_Logger.Error(string.Format("Configuration key {0} contains an invalid value {1}", name, s));
            }
            return null;
        }

        /// <summary>
        /// The logger is named after SiiCtrl, so this class's messages appear under that logger.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SiiCtrl));
    }
}
