using System;

namespace Brimerel.Automation.Motion.Devices.ThermotorClient
{
    /// <summary>
    /// One named data file kept in a module's data EEPROM.
    /// </summary>
    public class DataFile
    {
        private String name;
        private Byte[] data;

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Byte[] Data
        {
            get { return this.data; }
            set { this.data = value; }
        }
    }
}
