/*
 * Wraps a detector configuration XML string and answers queries about it by loading the string
 * into a new XmlDocument and running an XPath query on each call. Per-device queries find an
 * element by its id attribute and read a child (Name, Unit, Factor, Enabled). The detector-wide
 * flags (thermal organizer, guard cell, second cell, DC mode, sensitivity) are read once and
 * cached in nullable fields until XML is reassigned. SignalUnit combines the cached mode and
 * sensitivity to pick a unit when the XML names none. Connection and virtual-mode entries decide
 * whether an emulator and a demo file are used.
 */
using System;
using System.Xml;
using System.IO;
using Mivotor.Common;
using System.Globalization;
using System.Reflection;

namespace Mivotor.CouloChemIII
{
    internal class CouloChemIII_Configuration
    {
        #region member variables
        /// <summary>
        /// Only the raw string is kept, so malformed XML is not detected here; it surfaces as an
        /// exception from LoadXml in whichever query runs first.
        /// </summary>
        private string m_configuration;

        /// <summary>
        /// A null value means the flag has not been read yet; the matching method fills it on its
        /// first call.
        /// </summary>
        private bool? m_isThermalOrganizerConfigured;
        private bool? m_isGuardCellConfigured;
        private bool? m_isSecondCellConfigured;
        private bool? m_isDcMode;
        private bool? m_useHighSens;
        #endregion member variables

        #region constructors
        internal CouloChemIII_Configuration(string xml)
        {
            // Stores the string without parsing or validating it.
            SetXML(xml);
        }
        #endregion constructors
        /// <summary>
        /// Clears every cached flag before storing the new string, so answers derived from an
        /// earlier XML value are not reused.
        /// </summary>
        private void SetXML(string xml)
        {
            m_isThermalOrganizerConfigured = null;
            m_isGuardCellConfigured = null;
            m_isSecondCellConfigured = null;
            m_isDcMode = null;
            m_useHighSens = null;
            m_configuration = xml;
        }

        #region member functions
        // property XML
        internal string XML
        {
            get
            {
                return m_configuration;
            }
            set
            {
                SetXML(value);
            }
        }

        /// <summary>
        /// If no element matches the selector, nameNode is null and reading InnerText throws
        /// NullReferenceException.
        /// </summary>
        internal string DeviceName(string selector)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode nameNode = xmlDoc.SelectSingleNode("//*[@id=\"" + selector + "\"]/Name");
            return nameNode.InnerText;
        }

        /// <summary>
        /// The four tests cover every combination, because pulse is the negation of DC and low
        /// sensitivity the negation of high, so exactly one assigns the override. Example: Mode "DC
        /// (µA)" gives DC with low sensitivity, hence MicroAmpere; a missing Mode node gives DC
        /// with high sensitivity, hence NanoAmpere.
        /// </summary>
        internal string SignalUnit(string selector)
        {
            // The following overrides have level of control above XML. They must determine the effective unit as they ignore the XML setting.
            string conductivityUnitOverride = "";
            if (IsDcMode() && LowSens())
            {
                conductivityUnitOverride = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.MicroAmpere);
            }
            if (IsDcMode() && HighSens())
            {
                conductivityUnitOverride = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.NanoAmpere);
            }
            if (IsPulseMode() && LowSens())
            {
                conductivityUnitOverride = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.MicroCoulomb);
            }
            if (IsPulseMode() && HighSens())
            {
                conductivityUnitOverride = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.NanoCoulomb);
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode unitNode = xmlDoc.SelectSingleNode("//*[@id=\"" + selector + "\"]/Unit");
            // The computed override is returned when the selected element has no Unit child, or
            // when its Unit is "Default" compared case-insensitively; any other text is returned
            // unchanged.
            if (unitNode == null)
            {
                return conductivityUnitOverride;
            }
            else
            {
                if (unitNode.InnerText.Equals("Default", StringComparison.InvariantCultureIgnoreCase))
                {
                    return conductivityUnitOverride;
                }
                else
                {
                    // No overrides. Applies, for example for Temperature and Current.
                    return unitNode.InnerText;
                }
            }
        }

        /// <summary>
        /// A missing Factor child yields a neutral factor of 1.0.
        /// </summary>
        internal double SignalFactor(string selector)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode unitNode = xmlDoc.SelectSingleNode("//*[@id=\"" + selector + "\"]/Factor");
            if (unitNode == null)
            {
                return 1.0;
            }
            // Parsing with the invariant culture reads "0.5" the same on every machine locale;
            // text that is not a number throws FormatException.
            return double.Parse(unitNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal bool IsDeviceEnabled(string selector)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode enabledNode = xmlDoc.SelectSingleNode("//*[@id=\"" + selector + "\"]/Enabled");
            // The comparison is case-sensitive, so "true" counts as disabled; a missing Enabled
            // node throws NullReferenceException.
            return enabledNode.InnerText == "True";
        }

        /// <summary>
        /// If the ThermalOrganizer node is missing, the call throws before the cache is set, so the
        /// next call reads the XML again.
        /// </summary>
        internal bool IsThermalOrganizerConfigured()
        {
            if (m_isThermalOrganizerConfigured != null)
            {
                return (bool)m_isThermalOrganizerConfigured;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode node = xmlDoc.SelectSingleNode("Configuration/Driver/Detector/ThermalOrganizer");
            m_isThermalOrganizerConfigured = node.InnerText == "True";
            return (bool)m_isThermalOrganizerConfigured;
        }

        /// <summary>
        /// Same caching and exact "True" test as the thermal organizer flag, applied to the
        /// GuardCell node.
        /// </summary>
        internal bool IsGuardCellConfigured()
        {
            if (m_isGuardCellConfigured != null)
            {
                return (bool)m_isGuardCellConfigured;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode node = xmlDoc.SelectSingleNode("Configuration/Driver/Detector/GuardCell");
            m_isGuardCellConfigured = node.InnerText == "True";
            return (bool)m_isGuardCellConfigured;
        }


        /// <summary>
        /// Same caching and exact "True" test, applied to the SecondCell node.
        /// </summary>
        internal bool IsSecondCellConfigured()
        {
            if (m_isSecondCellConfigured != null)
            {
                return (bool)m_isSecondCellConfigured;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode node = xmlDoc.SelectSingleNode("Configuration/Driver/Detector/SecondCell");
            m_isSecondCellConfigured = node.InnerText == "True";
            return (bool)m_isSecondCellConfigured;
        }


        internal bool IsDcMode()
        {
            if (m_isDcMode != null)
            {
                return (bool)m_isDcMode;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode modeNode = xmlDoc.SelectSingleNode("Configuration/Driver/Detector/Mode");
            // A missing Mode node counts as DC; otherwise the text must start with the
            // case-sensitive prefix "DC", so "Pulse (nC)" gives pulse mode.
            m_isDcMode = modeNode == null || modeNode.InnerText.StartsWith("DC");
            return (bool)m_isDcMode;
        }


        /// <summary>
        /// Any Mode that does not start with "DC" counts as pulse mode.
        /// </summary>
        internal bool IsPulseMode()
        {
            return !IsDcMode();
        }


        // Determine which sens mode the detector must be put in
        internal bool HighSens()
        {
            // Reads the same Mode node as IsDcMode but has its own cache, so the first call of
            // each method parses the XML separately.
            if (m_useHighSens != null)
            {
                return (bool)m_useHighSens;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XML);
            XmlNode modeNode = xmlDoc.SelectSingleNode("Configuration/Driver/Detector/Mode");
            // A missing Mode node counts as high sensitivity. A Mode ending in "(µA)" or "(µC)"
            // gives low sensitivity: "DC (µA)" gives DC mode with low sensitivity, so the default
            // unit is MicroAmpere.
            m_useHighSens = modeNode == null || !(modeNode.InnerText.EndsWith("(µA)") || modeNode.InnerText.EndsWith("(µC)"));
            return (bool)m_useHighSens;
        }


        /// <summary>
        /// Low sensitivity applies only when Mode ends in "(µA)" or "(µC)".
        /// </summary>
        internal bool LowSens()
        {
            return !HighSens();
        }

        internal String UsbIndex
        {
            // Not cached; each read parses the XML again and throws NullReferenceException if the
            // Address node is missing.
            get
            {
                XmlDocument configurationXml = new XmlDocument();
                configurationXml.LoadXml(XML);
                XmlNode usbIndexNode = configurationXml.SelectSingleNode("Configuration/Driver/General/Connection/Address");
                String usbIndex = usbIndexNode.InnerText;
                return usbIndex;
            }
        }

        internal String UsbSerialNumber
        {
            // Same pattern as UsbIndex, reading the SerialNumber node instead.
            get
            {
                XmlDocument configurationXml = new XmlDocument();
                configurationXml.LoadXml(XML);
                XmlNode usbSerialNumberNode = configurationXml.SelectSingleNode("Configuration/Driver/General/Connection/SerialNumber");
                String usbIndex = usbSerialNumberNode.InnerText;
                return usbIndex;
            }
        }

        internal bool NeedsEmulator
        {
            get
            {
                // An empty Address selects the emulator without consulting VirtualMode at all.
                if (String.IsNullOrEmpty(UsbIndex))
                {
                    return true;
                }
                XmlDocument configurationXml = new XmlDocument();
                configurationXml.LoadXml(XML);
                XmlNode instanceNode = configurationXml.SelectSingleNode("Configuration/Driver/General/VirtualMode/State");
                // Otherwise the emulator is used only when the VirtualMode State is exactly
                // "read".
                bool needsEmulator = instanceNode.InnerText == "read";
                return needsEmulator;
            }
        }

        /// <summary>
        /// Returns an empty string unless the XML holds a non-empty VirtualMode FileName; that
        /// entry acts as the switch. The path is rooted at the executing assembly's directory, and
        /// a non-empty argument replaces the XML name: demoFileName "run.txt" gives that directory
        /// plus "run.txt", whatever the XML names.
        /// </summary>
        internal string DemoFilePath( string demoFileName)
        {
            XmlDocument configurationXml = new XmlDocument();
            configurationXml.LoadXml(XML);
            XmlNode demoFileNameNode = configurationXml.SelectSingleNode("Configuration/Driver/General/VirtualMode/FileName");
            string demoFileFullName = "";
            if (demoFileNameNode != null && !String.IsNullOrEmpty(demoFileNameNode.InnerText))
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (String.IsNullOrEmpty(demoFileName))
                {
                    demoFileFullName = System.IO.Path.Combine(dir, demoFileNameNode.InnerText);
                }
                else
                {
                    demoFileFullName = Path.Combine(dir, demoFileName);
                }
            }
            return demoFileFullName;
        }
        #endregion member functions
    }
}
