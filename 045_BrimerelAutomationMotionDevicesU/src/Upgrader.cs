/*
 * Upgrades firmware and settings of every configured module on a background thread, exposing
 * progress, step text and outcome through properties the caller polls. Start resets the status and
 * launches UpgradeTask. UpgradeTask first confirms each channel answers and the asset files exist.
 * Then, per module, it saves the serial number, preserved settings and optionally data files, and
 * reloads firmware by image transfer or boot loader. It then reapplies configured and preserved
 * settings and saves the configuration. A final reset and the post-upgrade actions follow;
 * Thermotor or transport errors end the task with Failed set.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.ThermotorClient;
using Brimerel.Automation.Motion.Devices.ThermotorLoaderClient;

namespace Brimerel.Automation.Motion.Devices.UpgradeLogic
{
    public class Upgrader
    {
        private string assetPath;
        private bool alwaysReloadFirmware;
        /// <summary>
        /// Start sets this to 100, so Progress reads 0 until UpgradeTask computes the real count.
        /// </summary>
        private int totalSteps;
        private int stepCounter;
        private string stepDescription;
        /// <summary>
        /// True until the first module's firmware step begins. A failure while it is still true
        /// came before any firmware write, so LikelyCorrupted stays false.
        /// </summary>
        private bool okToCancel;
        /// <summary>
        /// Only a request: UpgradeTask reads it once per module, before reprogramming, and acts on
        /// it only while okToCancel is true.
        /// </summary>
        private bool cancel;
        private MoverConfiguration config;
        private ITransportLayer transport;

        private bool complete;
        private bool cancelled;
        private bool failed;
        private bool likelyCorrupted;
        private string failureReason;

        /// <summary>
        /// Rounds half up: step 5 of 12 gives 41.67 plus 0.5, truncated to 42. Results are clamped
        /// to 0 to 100, and zero total steps gives 0.
        /// </summary>
        public int Progress 
        {
            get
            {
                if (totalSteps == 0)
                {
                    return 0;
                }

                int result = (int)((100.0 * stepCounter / totalSteps) + 0.5);

                if (result > 100)
                {
                    return 100;
                }

                if (result < 0)
                {
                    return 0;
                }

                return result;
            }
        }

        public string StepDescription
        {
            get
            {
                return stepDescription;
            }
        }

        public bool OkToCancel
        {
            get
            {
                return okToCancel;
            }
        }

        public bool Cancel
        {
            get
            {
                return cancel;
            }

            set
            {
                cancel = value;
            }
        }

        /// <summary>
        /// True only when a cancel request was honoured; the task then stopped before any firmware
        /// step, and Complete stays false.
        /// </summary>
        public bool Cancelled
        {
            get
            {
                return cancelled;
            }
        }

        public bool Failed
        {
            get
            {
                return failed;
            }
        }

        public bool LikelyCorrupted
        {
            get
            {
                return likelyCorrupted;
            }
        }

        public string FailureReason
        {
            get
            {
                return failureReason;
            }
        }

        /// <summary>
        /// Set only when the whole run got through, post-upgrade actions included; a failure or a
        /// cancellation leaves it false.
        /// </summary>
        public bool Complete
        {
            get
            {
                return complete;
            }
        }

        public string AssetPath
        {
            get
            {
                return assetPath;
            }

            set
            {
                assetPath = value;
            }
        }

        public MoverConfiguration Config
        {
            get
            {
                return config;
            }

            set
            {
                config = value;
            }
        }

        public ITransportLayer Transport
        {
            get
            {
                return transport;
            }

            set
            {
                transport = value;
            }
        }

        /// <summary>
        /// When true, firmware is reloaded even if the module already reports the configured
        /// version.
        /// </summary>
        public bool AlwaysReloadFirmware 
        { 
            get
            {
                return alwaysReloadFirmware;
            }

            set
            {
                alwaysReloadFirmware = value;
            }
        }

        /// <summary>
        /// Runs on the thread started by Start and reports only through the status fields. A
        /// missing file or an unanswered channel sets Failed with a reason and returns. Any
        /// Thermotor or transport error from the later steps is caught at the end.
        /// </summary>
        private void UpgradeTask()
        {
            int channelCount = 0;

            foreach (ModuleConfiguration thisModule in Config.Modules)
            {
                foreach (ChannelConfiguration thisChannel in thisModule.Channels)
                {
                    channelCount++;
                }
            }

            stepCounter = 0; 
            // One step for the initial check and one per channel check. Each module adds one per
            // channel each for preserving, updating and restoring, plus two for firmware, and one
            // more is for the final reset. One module with two channels gives 8 + 2 + 2 = 12.
            totalSteps = (4 * channelCount) + (2 * Config.Modules.Count) + 2;

            stepDescription = "Checking that all of the movers' modules are communicating.";
            stepCounter++;

            Thermotor module = new Thermotor(Transport);

            try
            {
                ActionExecutor actionExecutor = new ActionExecutor(module);
                // The result is not checked. PreUpgrade and PostUpgrade share this executor, so
                // PostUpgrade can restore values saved here.
                actionExecutor.Execute(config.PreUpgrade);

                foreach (ModuleConfiguration currentModuleConfig in Config.Modules)
                {
                    foreach (ChannelConfiguration currentChannelConfig in currentModuleConfig.Channels)
                    {
                        stepDescription = "Checking module at address " + currentChannelConfig.Address;
                        stepCounter++;

                        module.Address = currentChannelConfig.Address;
                        
                        try
                        {
                            ushort major = 0, minor = 0;
                            string patch = null;
                            // This first pass only checks that each channel answers, so a missing
                            // channel fails the run before any module is changed.
                            module.Version(ref major, ref minor, ref patch);
                        }
                        catch (ThermotorException exception)
                        {
                            failureReason = "Unable to communicate with module at address " + currentChannelConfig.Address + ":" + exception.Message;
                            failed = true;
                            return;
                        }
                        catch (TransportLayerException exception)
                        {
                            failureReason = "Unable to communicate with module at address " + currentChannelConfig.Address + ":" + exception.Message;
                            failed = true;
                            return;
                        }

                        Thread.Sleep(500);
                    }

                    // Asset files for every module are checked before the first module is touched,
                    // so a missing file cannot stop the run part way.
                    string firmwareFile = Path.Combine(AssetPath, currentModuleConfig.FirmwareFile);

                    if (!File.Exists(firmwareFile))
                    {
                        failureReason = "Cannot find required file \"" + firmwareFile + "\".";
                        failed = true;
                        return;
                    }

                    if (!string.IsNullOrEmpty(currentModuleConfig.FileSystemImageFile))
                    {
                        string imageFile = Path.Combine(AssetPath, currentModuleConfig.FileSystemImageFile);

                        if (!File.Exists(imageFile))
                        {
                            failureReason = "Cannot find required file \"" + imageFile + "\".";
                            failed = true;
                            return;
                        }
                    }
                }

                int channelsUpgraded = 0;

                foreach (ModuleConfiguration currentModuleConfig in Config.Modules)
                {
                     bool isThermotor = (currentModuleConfig.ModuleType == "Thermotor" || currentModuleConfig.ModuleType == "Thermotor3");
                     // A firmware file ending in .img, in any letter case, takes the image
                     // transfer path; any other file goes through the boot loader.
                     bool isImage = currentModuleConfig.FirmwareFile.EndsWith(".img", StringComparison.OrdinalIgnoreCase);
                    
                    // Version and serial number are read from the first channel only.
                    module.Address = currentModuleConfig.Channels[0].Address;

                    bool doesFirmwareUpdateExist = false;
                    
                    ushort major = 0, minor = 0;
                    string patch = null;
                    module.Version(ref major, ref minor, ref patch);

                    string currentVersion = major.ToString(CultureInfo.InvariantCulture) + "." + minor.ToString(CultureInfo.InvariantCulture) + "." + patch;

                    if (currentVersion != currentModuleConfig.FirmwareVersion)
                    {
                        doesFirmwareUpdateExist = true;
                    }

                    string serialNumber;
                    // Read before reprogramming and written back to the first channel after the
                    // settings are restored.
                    module.SerialNumberGet(out serialNumber);

                    Collection<DataFile> eeDataFiles = null;

                    if (isThermotor && string.IsNullOrEmpty(currentModuleConfig.FileSystemImageFile))
                    {
                        // Data files are copied only for the two Thermotor types without a file
                        // system image; with an image, the image file is written at the end
                        // instead.
                        eeDataFiles = EEUtility.GetDataFiles(module);
                    }

                    // One flat list for all channels of this module, filled in channel then
                    // setting order. The restore loop below walks the same order with a single
                    // counter, so if channel A preserves x and y and channel B preserves z, the
                    // list holds A.x, A.y, B.z.
                    Collection<float> preservedSettings = new Collection<float>();

                    foreach (ChannelConfiguration currentChannelConfig in currentModuleConfig.Channels)
                    {
                        stepDescription = "Preserving settings from module at address " + currentChannelConfig.Address.ToString(CultureInfo.InvariantCulture);
                        stepCounter++;

                        module.Address = currentChannelConfig.Address;

                        foreach (string setting in currentChannelConfig.PreservedSettings)
                        {
                            float value;
                            module.SettingGet(setting, out value);
                            preservedSettings.Add(value);
                        }
                    }

                    // After the first module passes this point okToCancel is false, so a cancel
                    // request set later is ignored for the rest of the run.
                    if (Cancel && okToCancel)
                    {
                        cancelled = true;
                        return;
                    }

                    // From here a failure may leave a module part written, which the catch reports
                    // through LikelyCorrupted.
                    okToCancel = false;

                    if (doesFirmwareUpdateExist || AlwaysReloadFirmware)
                    {
                        if (isImage)
                        {
                            stepDescription = "Sending firmware file to module at address " + currentModuleConfig.Channels[0].Address.ToString(CultureInfo.InvariantCulture);
                            stepCounter++;

                            // Only a module with exactly two channels moves its second channel to
                            // 127; any further channels keep their addresses.
                            bool isDualChannel = (currentModuleConfig.Channels.Count == 2);

                            module.Address = currentModuleConfig.Channels[0].Address;
                            // The first channel moves to the fixed address 126, and for two
                            // channels the second moves to 127. Only 126 gets ConfigSave before
                            // the transfer.
                            module.SettingSet("address", 126);
                        
                            if (isDualChannel)
                            {
                                module.Address = currentModuleConfig.Channels[1].Address;
                                module.SettingSet("address", 127);
                            }

                            module.Address = 126;
                            module.ConfigSave();

                            using (FileStream file = File.Open(Path.Combine(AssetPath, currentModuleConfig.FirmwareFile), FileMode.Open, FileAccess.Read))
                            {
                                EEUtility.ImagePut(module, file);
                            }

                            stepDescription = "Reprogramming firmware on module at address " + currentModuleConfig.Channels[0].Address.ToString(CultureInfo.InvariantCulture);
                            stepCounter++;

                            // Burning happens after the whole image has been sent. The module is
                            // then given 8 seconds before the transport is resynchronised, and the
                            // channels are moved from 126 and 127 back to their configured
                            // addresses.
                            module.FirmwareBurn(0xC90FDAA2);

                            Thread.Sleep(8000);
                            module.MessageTransport.Resynchronize();

                            module.Address = 126;
                            module.SettingSet("address", currentModuleConfig.Channels[0].Address);

                            if (isDualChannel)
                            {
                                module.Address = 127;
                                module.SettingSet("address", currentModuleConfig.Channels[1].Address);
                            }

                            module.Address = currentModuleConfig.Channels[0].Address;
                            module.ConfigSave();
                        }
                        else
                        {
                            module.Address = currentModuleConfig.Channels[0].Address;
                            // The first channel is moved to ModuleDefaultAddress and saved there,
                            // and that is the address used to move it back after the loader resets
                            // the module.
                            module.SettingSet("address", currentModuleConfig.ModuleDefaultAddress);

                            module.Address = currentModuleConfig.ModuleDefaultAddress;
                            module.ConfigSave();

                            module.BootLoader(0xC90FDAA2);
                            Thread.Sleep(500);

                            // The loader shares the module's transport and is addressed at 120
                            // after resynchronising.
                            ThermotorLoader loader = new ThermotorLoader(module.MessageTransport);
                            loader.MessageTransport.Resynchronize();
                            loader.Address = 120;

                            stepDescription = "Programming firmware on module at address " + currentModuleConfig.Channels[0].Address.ToString(CultureInfo.InvariantCulture);
                            Programmer.Program(loader, new Collection<string>(), Path.Combine(AssetPath, currentModuleConfig.FirmwareFile));
                            stepCounter++;

                            stepDescription = "Verifying firmware on module at address " + currentModuleConfig.Channels[0].Address.ToString(CultureInfo.InvariantCulture);
                            Programmer.Verify(loader, new Collection<string>(), Path.Combine(AssetPath, currentModuleConfig.FirmwareFile), false);
                            stepCounter++;

                            loader.Reset();
                            // ModuleRebootTime is used as milliseconds here, before the transport
                            // is resynchronised and the channel is moved back to its configured
                            // address.
                            Thread.Sleep(currentModuleConfig.ModuleRebootTime);
                            loader = null;

                            module.MessageTransport.Resynchronize();

                            module.Address = currentModuleConfig.ModuleDefaultAddress;
                            module.SettingSet("address", currentModuleConfig.Channels[0].Address);

                            module.Address = currentModuleConfig.Channels[0].Address;
                            module.ConfigSave();
                        }
                    }
                    else
                    {
                        // Skipping firmware still counts its two steps, so stepCounter can still
                        // reach totalSteps.
                        stepCounter += 2;
                    }

                    foreach (ChannelConfiguration currentChannelConfig in currentModuleConfig.Channels)
                    {
                        module.Address = currentChannelConfig.Address;

                        stepDescription = "Updating settings on module at address " + currentChannelConfig.Address.ToString(CultureInfo.InvariantCulture);
                        stepCounter++;

                        foreach (string settingString in currentChannelConfig.SettingStrings)
                        {
                            if (!string.IsNullOrEmpty(settingString))
                            {
                                string[] components = settingString.Split('=');
                                          
                                // As in Checker, only name=value entries with one '=' and an
                                // invariant float value are written; others are skipped silently.
                                if (components.Length == 2)
                                {
                                    string name = components[0];
                                    float value;
                                    
                                    if (float.TryParse(components[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                                    {
                                        module.SettingSet(name, value);
                                    }
                                }
                            }
                        }
                    }

                    int preservedSettingsCounter = 0;

                    // Preserved values are restored after the configured settings, so a name in
                    // both lists ends with the preserved value.
                    foreach (ChannelConfiguration currentChannelConfig in currentModuleConfig.Channels)
                    {
                        module.Address = currentChannelConfig.Address;

                        stepDescription = "Restoring preserved settings on module at address " + currentChannelConfig.Address.ToString(CultureInfo.InvariantCulture);
                        stepCounter++;

                        foreach (string setting in currentChannelConfig.PreservedSettings)
                        {
                            // The PreservedSettings collections must not change between the two
                            // loops, or the counter reads the wrong value or runs past the list.
                            module.SettingSet(setting, preservedSettings[preservedSettingsCounter]);
                            preservedSettingsCounter++;
                        }
                    }

                    module.Address = currentModuleConfig.Channels[0].Address;
                    module.SerialNumberSet(serialNumber);

                    if (eeDataFiles != null)
                    {
                        EEUtility.PutDataFiles(module, eeDataFiles);
                    }

                    if (!string.IsNullOrEmpty(currentModuleConfig.FileSystemImageFile))
                    {
                        using (FileStream file = File.Open(Path.Combine(AssetPath, currentModuleConfig.FileSystemImageFile), FileMode.Open, FileAccess.Read))
                        {
                            EEUtility.ImagePut(module, file);
                        }
                    }

                    // A single ConfigSave on the first channel's address, after the serial number,
                    // data files and image have been written.
                    module.ConfigSave();

                    channelsUpgraded += currentModuleConfig.Channels.Count;
                }

                stepDescription = "Resetting the modules.";
                // This is the last step, so stepCounter reaches totalSteps and Progress reads 100.
                stepCounter++;

                module.Address = 0xFF;
                module.Reset();
                Thread.Sleep(250);
                
                // Post-upgrade actions run only on success; a failure or a cancellation returns
                // before this point.
                actionExecutor.Execute(config.PostUpgrade);

                failed = false;
                likelyCorrupted = false;
                cancelled = false;

                complete = true;
            }
            catch (ThermotorException exception)
            {
                failureReason = exception.Message;
                // If okToCancel is still true, the error came before the first firmware step
                // began.
                likelyCorrupted = !okToCancel;
                failed = true;
            }
            catch (TransportLayerException exception)
            {
                failureReason = exception.Message;
                likelyCorrupted = !okToCancel;
                failed = true;
            }
        }

        /// <summary>
        /// Resets every status field before launching, so an Upgrader can be started again. The
        /// thread is a background thread and is not kept, so callers poll Complete, Failed and
        /// Cancelled.
        /// </summary>
        public void Start()
        {
            stepCounter = 0;
            totalSteps = 100;
            okToCancel = true;
            stepDescription = ("Initialising...");
            failed = false;
            likelyCorrupted = false;
            complete = false;
            cancelled = false;
            failureReason = null;
            Cancel = false;

            Thread thread = new Thread(UpgradeTask);
            thread.IsBackground = true;
            thread.Start();
        }

        public Upgrader(string assetPath, MoverConfiguration config, ITransportLayer transport, bool alwaysReloadFirmware)
        {
            this.assetPath = assetPath;
            this.config = config;
            this.transport = transport;
            this.alwaysReloadFirmware = alwaysReloadFirmware;

            // Set to an empty string so StepDescription is never null before Start.
            stepDescription = "";
        }
    }
}
