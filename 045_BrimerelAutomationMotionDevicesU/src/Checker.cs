/*
 * Reads the firmware version and required settings from every configured channel and reports, per
 * channel and overall, whether the modules match the configuration. One Thermotor instance is
 * readdressed for each channel in turn. The pre-check actions run before the loop and the
 * post-check actions after it, through one shared ActionExecutor. Per-channel results are returned
 * as a collection, while the overall outcome is left in CheckSucceeded and IsUpToDate for the
 * caller to read after Check returns.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.ThermotorClient;

namespace Brimerel.Automation.Motion.Devices.UpgradeLogic
{
    public class Checker
    {
        private MoverConfiguration config;
        private ITransportLayer transport;
        private bool checkSucceeded;
        private bool isUpToDate;

        /// <summary>
        /// Stays false until Check has run; it is then true when every channel answered, even if
        /// some differ from the configuration.
        /// </summary>
        public bool CheckSucceeded 
        { 
            get 
            { 
                return checkSucceeded; 
            }

            set
            {
                checkSucceeded = value;
            }
        }

        /// <summary>
        /// True only after a check in which every channel answered and matched both its version and
        /// its settings.
        /// </summary>
        public bool IsUpToDate 
        { 
            get 
            { 
                return isUpToDate; 
            }

            set
            {
                isUpToDate = value;
            }
        }

        public Checker(MoverConfiguration config, ITransportLayer transport)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            if (transport == null)
            {
                throw new ArgumentNullException("transport");
            }

            this.config = config;
            this.transport = transport;
        }
                
        /// <summary>
        /// Adds exactly one entry for each configured channel, in module then channel order,
        /// whether or not it answered.
        /// </summary>
        public Collection<ModuleVersionInfo> Check()
        {
            Collection<ModuleVersionInfo> response = new Collection<ModuleVersionInfo>();
            Thermotor module = new Thermotor(transport);
            bool hasUpdatesAvailable = false;
            bool hasCheckFailed = false;

            ActionExecutor actionExecutor = new ActionExecutor(module);
            // The Boolean result is not used, so a failing pre-check line stops only the rest of
            // that list, and the version reads still run.
            actionExecutor.Execute(config.PreCheck);

            foreach (ModuleConfiguration thisModule in config.Modules)
            {
                foreach (ChannelConfiguration thisChannel in thisModule.Channels)
                {
                    ModuleVersionInfo info = new ModuleVersionInfo();
                    info.Address = thisChannel.Address;
                    info.RequiredVersion = thisModule.FirmwareVersion;
                    info.ModuleType = thisModule.ModuleType;

                    module.Address = thisChannel.Address;

                    try
                    {
                        bool hasVersionMismatch = false;
                        ushort versionMajor = 0, versionMinor = 0;
                        string versionPatch = null;
                        module.Version(ref versionMajor, ref versionMinor, ref versionPatch);

                        // Built as major.minor.patch, e.g. 2, 5 and "1" give "2.5.1", then
                        // compared as an exact string with FirmwareVersion.
                        string currentVersion = versionMajor.ToString(CultureInfo.InvariantCulture) + "." + versionMinor.ToString(CultureInfo.InvariantCulture) + "." + versionPatch;

                        if (currentVersion != thisModule.FirmwareVersion)
                        {
                            hasVersionMismatch = true;
                        }

                        bool hasSettingsMismatch = false;

                        foreach (string setting in thisChannel.SettingStrings)
                        {
                            if (!string.IsNullOrEmpty(setting))
                            {
                                // Only entries of the form name=value, with a single '=' and a
                                // value that parses as an invariant float, are checked. Others are
                                // skipped without counting as a mismatch.
                                string[] components = setting.Split('=');

                                if (components.Length == 2)
                                {
                                    string name = components[0];
                                    float requiredValue;
                                    
                                    if (float.TryParse(components[1], NumberStyles.Float, CultureInfo.InvariantCulture, out requiredValue))
                                    {
                                        try
                                        {
                                            float readbackValue;
                                            module.SettingGet(name, out readbackValue);

                                            // Compared exactly as floats, so the configured text
                                            // must parse to the very float the module returns.
                                            if (readbackValue != requiredValue)
                                            {
                                                hasSettingsMismatch = true;
                                            }
                                        }
                                        catch (ThermotorException)
                                        {
                                            // A setting the module rejects counts as a settings
                                            // mismatch, not as an undetected channel.
                                            hasSettingsMismatch = true;
                                        }
                                    }
                                }
                            }
                        }

                        info.CurrentVersion = currentVersion;
                        info.HasCorrectVersion = !hasVersionMismatch;
                        info.HasCorrectSettings = !hasSettingsMismatch;
                        info.WasDetected = true;

                        hasUpdatesAvailable |= hasVersionMismatch | hasSettingsMismatch;
                    }
                    catch (ThermotorException)
                    {
                        // A version read that throws marks the channel undetected and the whole
                        // check failed. Exception types not caught here leave Check before the
                        // post-check actions run.
                        info.WasDetected = false;
                        hasCheckFailed = true;
                    }
                    catch (TransportLayerException)
                    {
                        info.WasDetected = false;
                        hasCheckFailed = true;
                    }

                    response.Add(info);
                }
            }

            actionExecutor.Execute(config.PostCheck);
            
            // A failed read takes priority: any undetected channel makes CheckSucceeded false,
            // even when other channels only need updates.
            if (hasCheckFailed)
            {
                checkSucceeded = false;
                isUpToDate = false;
            }
            else if (hasUpdatesAvailable)
            {
                checkSucceeded = true;
                isUpToDate = false;
            }
            else
            {
                checkSucceeded = true;
                isUpToDate = true;
            }

            module = null;

            return response;
        }
    }
}
