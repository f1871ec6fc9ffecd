using System;
using System.IO;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>
    /// Compares the module's firmware version with the version of the firmware file delivered
    /// with the driver (its Version tag); an older module firmware gets a warning in the audit
    /// trail. Without the file there is nothing to compare.
    /// </summary>
    public class FirmwareVersionCheck
    {
        private readonly string m_HexFileName;

        public FirmwareVersionCheck(string hexFileName)
        {
            m_HexFileName = hexFileName;
        }

        /// <summary>The Version tag of the delivered firmware file; null when there is none.</summary>
        public string DeliveredVersion
        {
            get
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(FirmwareVersionCheck).Assembly.Location), m_HexFileName);
                if (!File.Exists(path))
                {
                    return null;
                }
                MScanSRecHexFile srec = new MScanSRecHexFile();
                srec.rewind(path);
                string key = string.Empty, value = string.Empty;
                if (srec.ScanFirstTag())
                {
                    while (srec.ScanNextTag(ref key, ref value))
                    {
                        if (string.Equals(key, "Version", StringComparison.OrdinalIgnoreCase))
                        {
                            return value;
                        }
                    }
                }
                return null;
            }
        }

        public void CheckFirmware(string moduleVersion, IDevice device)
        {
            string delivered = DeliveredVersion;
            Version module, file;
            if (delivered == null || !Version.TryParse(Clean(moduleVersion), out module) || !Version.TryParse(Clean(delivered), out file))
            {
                return;
            }
            if (module < file)
            {
                device.AuditMessage(AuditLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "The firmware {0} of the module is older than the firmware {1} delivered with the driver ({2}).", moduleVersion, delivered, m_HexFileName));
            }
        }

        private static string Clean(string version)
        {
            return version == null ? string.Empty : version.Trim().Trim('"');
        }
    }
}
