using System;
using System.Collections.ObjectModel;

namespace Brimerel.Automation.Motion.Devices.UpgradeLogic
{
    /// <summary>
    /// Contains information about Lens Movers that are eligible for upgrade.
    /// <para>
    /// Stable within ThermotorClient version.
    /// </para>
    /// </summary>
    public class MoverConfiguration
    {
        private string name;
        private string description;
        private string detailedDescription;
        /// <summary>
        /// Action script lines for ActionExecutor, e.g. "Delay 500", "Save 5 gain", "Restore 5
        /// gain", "Sync". Text after '#' is ignored.
        /// </summary>
        private Collection<string> preCheck;
        /// <summary>
        /// Runs on the same executor as PreCheck, so it can Restore values that PreCheck saved.
        /// </summary>
        private Collection<string> postCheck;
        /// <summary>
        /// PreUpgrade and PostUpgrade share one executor within an upgrade. A failing PreUpgrade
        /// script does not stop the upgrade.
        /// </summary>
        private Collection<string> preUpgrade;
        /// <summary>
        /// Runs only after every module has been upgraded and reset. It does not run after a
        /// failure or a cancellation.
        /// </summary>
        private Collection<string> postUpgrade;
        /// <summary>
        /// Modules are checked and upgraded one at a time, in this order.
        /// </summary>
        private Collection<ModuleConfiguration> modules;

        /// <summary>
        /// The name of the Lens Mover.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// A brief description of the Lens Mover.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
            }
        }

        /// <summary>
        /// A more detailed description of the Lens Movers
        /// </summary>
        public string DetailedDescription
        {
            get
            {
                return this.detailedDescription;
            }

            set
            {
                this.detailedDescription = value;
            }
        }

        /// <summary>
        /// Defines actions that should be performed before the Version check step.
        /// </summary>
        public Collection<string> PreCheck
        {
            get
            {
                return this.preCheck;
            }
        }

        /// <summary>
        /// Defines actions that should be performed after the Version check step.
        /// </summary>
        public Collection<string> PostCheck
        {
            get
            {
                return this.postCheck;
            }
        }

        /// <summary>
        /// Defines actions that should be performed before the upgrade task.
        /// </summary>
        public Collection<string> PreUpgrade
        {
            get
            {
                return this.preUpgrade;
            }
        }

        /// <summary>
        /// Defines actions that should be performed after the upgrade task.
        /// </summary>
        public Collection<string> PostUpgrade
        {
            get
            {
                return this.postUpgrade;
            }
        }

        /// <summary>
        /// Defines the modules and channel details.
        /// </summary>
        public Collection<ModuleConfiguration> Modules
        {
            get
            {
                return this.modules;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MoverConfiguration()
        {
            this.preCheck = new Collection<string>();
            this.postCheck = new Collection<string>();
            this.preUpgrade = new Collection<string>();
            this.postUpgrade = new Collection<string>();
            this.modules = new Collection<ModuleConfiguration>();
        }
    }
}
