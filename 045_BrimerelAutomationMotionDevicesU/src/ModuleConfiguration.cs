using System.Collections.ObjectModel;
using Brimerel.Automation.Motion.Devices.ThermotorClient;

namespace Brimerel.Automation.Motion.Devices.UpgradeLogic
{
    /// <summary>
    /// Contains information about Thermotor modules that are eligible for upgrade.
    /// <para>
    /// Stable within ThermotorClient version.
    /// </para>
    /// </summary>
    public class ModuleConfiguration
    {
        private string moduleType;
        /// <summary>
        /// Before loader programming, the first channel is moved to this address. The image path
        /// uses the fixed addresses 126 and 127 instead.
        /// </summary>
        private uint moduleDefaultAddress;
        /// <summary>
        /// Milliseconds, passed to Thread.Sleep after the loader reset, so the value must not be
        /// negative except -1.
        /// </summary>
        private int moduleRebootTime;
        /// <summary>
        /// Relative to Upgrader.AssetPath. A name ending in ".img" (any case) is sent as an image
        /// and burned. Any other name is programmed and verified through the loader.
        /// </summary>
        private string firmwareFile;
        /// <summary>
        /// Compared exactly with "major.minor.patch" as read from the module, e.g. "2.10.3".
        /// </summary>
        private string firmwareVersion;
        /// <summary>
        /// When empty, "Thermotor" and "Thermotor3" modules have their data files read and written
        /// back instead. When set, the image is written after preserved settings are restored.
        /// </summary>
        private string fileSystemImageFile;
        /// <summary>
        /// The upgrade needs at least one channel. Version, serial number and firmware steps all go
        /// through Channels[0].
        /// </summary>
        private Collection<ChannelConfiguration> channels;

        /// <summary>
        /// The module type string used when the firmware is reloaded.
        /// </summary>
        public string ModuleType 
        {
            get
            {
                return this.moduleType;
            }

            set
            {
                this.moduleType = value;
            }
        }

        /// <summary>
        /// The default address of the modules.
        /// </summary>
        public uint ModuleDefaultAddress
        {
            get
            {
                return this.moduleDefaultAddress;
            }

            set
            {
                this.moduleDefaultAddress = value;
            }
        }

        /// <summary>
        /// The maximum reboot time of the modules.
        /// </summary>
        public int ModuleRebootTime
        {
            get
            {
                return this.moduleRebootTime;
            }

            set
            {
                this.moduleRebootTime = value;
            }
        }

        /// <summary>
        /// The name of the firmware file to use for an upgrade.
        /// </summary>
        public string FirmwareFile
        {
            get
            {
                return this.firmwareFile;
            }

            set
            {
                this.firmwareFile = value;
            }
        }

        /// <summary>
        /// The version string of the firmware file.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return this.firmwareVersion;
            }

            set
            {
                this.firmwareVersion = value;
            }
        }

        /// <summary>
        /// The name of the file system image file to use for an upgrade.
        /// </summary>
        public string FileSystemImageFile
        {
            get
            {
                return this.fileSystemImageFile;
            }

            set
            {
                this.fileSystemImageFile = value;
            }
        }

        /// <summary>
        /// The channels in the Thermotor module.
        /// </summary>
        public Collection<ChannelConfiguration> Channels
        {
            get
            {
                return this.channels;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ModuleConfiguration()
        {
            this.channels = new Collection<ChannelConfiguration>();
        }
    }
}
