using System.Collections.ObjectModel;

namespace Brimerel.Automation.Motion.Devices.UpgradeLogic
{
    /// <summary>
    /// Contains information about channels of Thermotor modules that are eligible for upgrade.
    /// <para>
    /// Stable within ThermotorClient version.
    /// </para>
    /// </summary>
    public class ChannelConfiguration
    {
        private ulong address;
        /// <summary>
        /// These values are read before the upgrade and written back after SettingStrings. A name
        /// listed in both therefore ends up with its preserved value.
        /// </summary>
        private Collection<string> preservedSettings;
        /// <summary>
        /// Each entry has the form "name=value" with an invariant-culture float, e.g. "gain=1.5".
        /// Other forms are ignored by both the check and the upgrade.
        /// </summary>
        private Collection<string> settingStrings;

        /// <summary>
        /// The unique address of the Thermotor module.
        /// </summary>
        public ulong Address 
        {
            get 
            {
                return this.address;
            }

            set
            {
                this.address = value;
            }
        }

        /// <summary>
        /// The names of settings that should be preserved regardless of the configuration.
        /// </summary>
        public Collection<string> PreservedSettings
        {
            get
            {
                return this.preservedSettings;
            }
        }

        /// <summary>
        /// The setting names and values to apply to the module.
        /// </summary>
        public Collection<string> SettingStrings
        {
            get
            {
                return this.settingStrings;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChannelConfiguration()
        {
            this.preservedSettings = new Collection<string>();
            this.settingStrings = new Collection<string>();
        }
    }
}
