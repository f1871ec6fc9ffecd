/*
 * Loads two service settings, a local-publishing flag and an hourly publishing interval, from a
 * config file next to the executing assembly, and exposes them through explicit
 * IServiceConfiguration members. The constructor builds the path, opens the file as a mapped exe
 * configuration, and then parses the values. A missing file, a failure to open it or an unparsable
 * value is logged, and the defaults of false and 24 stay in place.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Brimerel.Torrerix.Adapt.Signature.Models
{
    internal class ServiceConfiguration : IServiceConfiguration
    {
        internal ServiceConfiguration()
        {
            // If the assembly location yields no directory, the empty-string fallback makes
            // Path.Combine return the bare file name, which resolves against the current working
            // directory.
            var configPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, ServiceConfigPath);
            var configuration = LoadConfigurationFile(configPath);
            LoadServiceConfigurations(configuration);
        }

        #region Fields
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger("Adapt.Signature");
        private const string ServiceConfigPath = "BrimerelTorrerixAdaptSignature.config";
        private const string PublishLocallyKey = "publishLocally";
        private const string PublishIntervalKey = "HourlyPublishingInterval";
        private bool m_PublishLocally;
        private double m_HourlyPublishInterval = 24;
        #endregion

        bool IServiceConfiguration.PublishLocally => m_PublishLocally;
        double IServiceConfiguration.HourlyPublishInterval => m_HourlyPublishInterval;

        private static Configuration LoadConfigurationFile(string configPath)
        {
            // Returning null here is absorbed by the null-conditional chain in
            // LoadServiceConfigurations, so the defaults survive.
            if (!File.Exists(configPath))
            {
                s_Log.Error("Configuration file not found!");
                return null;
            }

            try
            {
                var executableFileMap = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
                return ConfigurationManager.OpenMappedExeConfiguration(executableFileMap, ConfigurationUserLevel.None);
            }
            catch (Exception ex)
            {
                s_Log.Error(ex);
                return null;
            }
        }

        private void LoadServiceConfigurations(Configuration configuration)
        {
            try
            {
                // TryParse returns false for a null string, so a missing key, a missing file or a
                // non-boolean text leaves the field unchanged; "True" and "false" parse
                // case-insensitively.
                if (bool.TryParse(configuration?.AppSettings?.Settings[PublishLocallyKey]?.Value, out var result))
                {
                    m_PublishLocally = result;
                }

                // The invariant culture makes "1.5" mean one and a half hours on any machine
                // locale; there is no range check, so zero or negative values are accepted as
                // written.
                if (double.TryParse(configuration?.AppSettings?.Settings[PublishIntervalKey]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var hourlyInterval))
                {
                    m_HourlyPublishInterval = hourlyInterval;
                }
            }
            catch (Exception e)
            {
                s_Log.Error(e);
            }
            // Logged on both the success and the error path, so the effective values are always
            // recorded.
            s_Log.Info($"Publish locally option: {m_PublishLocally}");
            s_Log.Info($"Hourly Publishing Interval: {m_HourlyPublishInterval}");
        }
    }
}
