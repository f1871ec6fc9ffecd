/*
 * Immutable record of one device found by a hardware browse: address, Ethernet, serial number and
 * server name. Its identity is defined by the address alone.
 */
using System;

namespace Mivotor.ECD3000RS.Config
{
    public class Hardware
    {
        #region Private Members

        private readonly string m_Address;
        private readonly string m_Ethernet;
        private readonly string m_SerialNumber;
        private readonly string m_ServerName;

        #endregion

        #region Methods

        public Hardware(string address, string ethernet, string serialNumber, string serverName)
        {
            m_Address = address;
            m_Ethernet = ethernet;
            m_SerialNumber = serialNumber;
            m_ServerName = serverName;
        }

        #endregion

        #region Properties

        public string Address
        {
            get { return m_Address; }
        }

        public string SerialNumber
        {
            get { return m_SerialNumber; }
        }

        public string ServerName
        {
            get { return m_ServerName; }
        }

        public string Ethernet
        {
            get { return m_Ethernet; }
        }

        #endregion

        /// <summary>
        /// Two Hardware objects are equal when their Address strings compare as equal under
        /// culture-sensitive CompareTo. The other three fields are ignored, so lists that use
        /// Contains keep one entry per address.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool isEqual = false;
            Hardware otherHardware = obj as Hardware;

            if (otherHardware == null)
            {
                return false;
            }

            if (this.Address.CompareTo(otherHardware.Address) == 0)
            {
                //Hardware is equal
                isEqual = true; 
            }

            return isEqual;
        }

        /// <summary>
        /// Uses the current-culture comparer so hash codes agree with the culture-sensitive
        /// comparison in Equals; a null address hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return m_Address == null ? 0 : StringComparer.CurrentCulture.GetHashCode(m_Address);
        }
    }
}
