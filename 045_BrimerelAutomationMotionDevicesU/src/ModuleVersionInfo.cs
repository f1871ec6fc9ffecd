/*
 * Holds one channel's result from Checker.Check: address, module type, required and read versions,
 * whether it answered, and whether version and settings matched.
 */
namespace Brimerel.Automation.Motion.Devices.UpgradeLogic
{
    public class ModuleVersionInfo
    {
        public ulong Address { get; set; }

        public string ModuleType { get; set; }

        public string RequiredVersion { get; set; }

        public bool WasDetected { get; set; }

        public string CurrentVersion { get; set; }

        public bool HasCorrectVersion { get; set; }

        public bool HasCorrectSettings { get; set; }
    }
}
