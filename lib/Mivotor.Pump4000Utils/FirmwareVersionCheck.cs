using System;
using System.IO;
using System.Reflection;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Pump4000Utils
{
    /// <summary>
    /// Compares the pump's firmware with the firmware file shipped beside the driver (product and
    /// version read from the file's tags) and tells the user when they differ.
    /// </summary>
    public class FirmwareVersionCheck
    {
        readonly string m_fileName;

        public FirmwareVersionCheck(string fileName)
        {
            m_fileName = fileName;
        }

        /// <summary>The firmware file beside the driver assembly.</summary>
        public string FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), m_fileName); }
        }

        /// <summary>Product and version tags of the file; empty when the file is missing or has none.</summary>
        public static void ReadTags(string path, out string product, out string version)
        {
            product = string.Empty;
            version = string.Empty;
            using (MScanSRecHexFile srec = new MScanSRecHexFile())
            {
                srec.rewind(path);
                if (srec.ScanFirstTag())
                {
                    string key = string.Empty;
                    string value = string.Empty;
                    while (srec.ScanNextTag(ref key, ref value))
                    {
                        if (key == "Product")
                        {
                            product = value;
                        }
                        else if (key == "Version")
                        {
                            version = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a warning to the device's audit trail when the pump runs another firmware
        /// version than the shipped file; true when they are the same (or there is no file).
        /// </summary>
        public bool CheckFirmware(string deviceVersion, IDevice device)
        {
            if (!File.Exists(FilePath))
            {
                return true;
            }
            string product, version;
            ReadTags(FilePath, out product, out version);
            if (string.IsNullOrEmpty(version) || string.Equals(version, deviceVersion, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (device != null)
            {
                device.AuditMessage(AuditLevel.Warning, string.Format(
                    "The pump runs firmware {0}; the driver comes with firmware {1} ({2}, {3}). Consider updating the firmware.",
                    deviceVersion, version, product, m_fileName));
            }
            return false;
        }
    }
}
