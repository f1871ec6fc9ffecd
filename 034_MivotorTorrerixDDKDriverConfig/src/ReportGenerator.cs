using System;
using System.Text;
using System.Diagnostics;
using System.Xml;
using System.Globalization;

namespace Mivotor.Torrerix.DDK.DriverConfig
{
    /// <summary>
    /// This component is used after the configuration of the device was successfully completed.
    /// It creates a string that contains a summary of the devices currently used configuration. 
    /// </summary>
    internal class ReportGenerator
    {
        private XmlNode m_ConfigurationNode;

        /// <summary>
        /// Constructor of the report generator component.
        /// </summary>
        /// <param name="configurationNode">Reference to the current drivers configuration</param>
        public ReportGenerator(XmlNode configurationNode)
        {
            // The node is kept by reference, so the report shows the configuration as it is when
            // BuildConfigurationReport runs, not as it was at construction.
            m_ConfigurationNode = configurationNode;
        }

        /// <summary>
        /// Method to generate the configuration report. 
        /// </summary>
        /// <returns>String that contains the configuration report</returns>
        public string BuildConfigurationReport()
        {
            Trace.WriteLine("Generating a configuration report string");

            // Sections are appended in a fixed order. An exception in any section leaves this
            // method, so no partial report is returned.
            StringBuilder configReport = new StringBuilder();
            
            // Fill the General section
            GenerateGeneralSection(configReport);

            // Fill the Detector section
            GenerateDetectorSection(configReport);

            // Fill the Signals section
            GenerateSignalsSection(configReport);

            // Fill the Relays section
            GenerateRelaysSection(configReport);

            // Fill the Inputs section
            GenerateInputsSection(configReport);

            return configReport.ToString();
        }

        /// <summary>
        /// This method appends the general section to the given StringBuilder.
        /// </summary>
        /// <param name="configReport">The configuration report which will be filled with the general information</param>
        private void GenerateGeneralSection(StringBuilder configReport)
        {
            // All paths start with "Driver/", so the node passed in must be the parent of the
            // Driver element. A missing node gives null here, and reading InnerText then throws.
            XmlNode detectorName = m_ConfigurationNode.SelectSingleNode("Driver/Detector/Name");
            // The tab prefix sets the indent: two tabs for section lines, three for items and four
            // for signal details. Each resource string is a format string with a {0} placeholder.
            configReport.AppendLine(String.Format("\t\t" + Properties.Resources.ReportDeviceName, detectorName.InnerText));

            XmlNode usbAddress = m_ConfigurationNode.SelectSingleNode("Driver/General/Connection/Address");
            configReport.AppendLine(String.Format("\t\t" + Properties.Resources.ReportUsbAddress, usbAddress.InnerText));

            XmlNode virtualModeState = m_ConfigurationNode.SelectSingleNode("Driver/General/VirtualMode/State");
            // The state is compared case-insensitively. "Off" returns early, so FileName is only
            // read when simulation is active.
            if (virtualModeState.InnerText.ToLower() == "off")
            {
                configReport.AppendLine("\t\t" + Properties.Resources.ReportVirtualModeOff);
                return;
            }

            XmlNode fileName = m_ConfigurationNode.SelectSingleNode("Driver/General/VirtualMode/FileName");
            // Any state other than "off" or "read" is reported as write mode.
            if (virtualModeState.InnerText.ToLower() == "read")
            {
                configReport.AppendLine(String.Format("\t\t" + Properties.Resources.ReportVirtualModeRead, fileName.InnerText));
            }
            else
            {
                configReport.AppendLine(String.Format("\t\t" + Properties.Resources.ReportVirtualModeWrite, fileName.InnerText));
            }
        }

        /// <summary>
        /// This method appends the detector section to the given StringBuilder.
        /// </summary>
        /// <param name="configReport">The configuration report which will be filled with the detector information</param>
        private void GenerateDetectorSection(StringBuilder configReport)
        {
            String optionState = String.Empty;
            // The UVLamp, VISLamp and DACBoard nodes must exist and hold "true" or "false" in any
            // case. Boolean.Parse throws on any other text, and that aborts the whole report.
            XmlNode detectorType = m_ConfigurationNode.SelectSingleNode("Driver/Detector/Type");
            configReport.AppendLine(String.Format("\t\t" + Properties.Resources.ReportUsedDetector));            
            
            // The comparison is exact and case-sensitive. An unknown type is shown as its raw text
            // instead of a resource name.
            if (detectorType.InnerText == "VWD-3100")
            {
                configReport.AppendLine(string.Format("\t\t\t" + Properties.Resources.ReportType, Properties.Resources.VWD3100));
            }
            else if (detectorType.InnerText == "VWD-3400")
            {
                configReport.AppendLine(string.Format("\t\t\t" + Properties.Resources.ReportType, Properties.Resources.VWD3400));
            }
            else
            {
                configReport.AppendLine(string.Format("\t\t\t" + Properties.Resources.ReportType, detectorType.InnerText));
            }

            // The UV Lamp
            bool isInstalled = Boolean.Parse(m_ConfigurationNode.SelectSingleNode("Driver/Detector/UVLamp").InnerText);
            if (isInstalled == true)
                optionState = Properties.Resources.ReportOptionInstalled;
            else
                optionState = Properties.Resources.ReportOptionNotInstalled;
            configReport.AppendLine(String.Format("\t\t\t" + Properties.Resources.ReportUVLamp, optionState));

            // The VIS Lamp
            isInstalled = Boolean.Parse(m_ConfigurationNode.SelectSingleNode("Driver/Detector/VISLamp").InnerText);
            if (isInstalled == true)
                optionState = Properties.Resources.ReportOptionInstalled;
            else
                optionState = Properties.Resources.ReportOptionNotInstalled;
            configReport.AppendLine(String.Format("\t\t\t" + Properties.Resources.ReportVisLamp, optionState));

            // The DAC Board
            isInstalled = Boolean.Parse(m_ConfigurationNode.SelectSingleNode("Driver/Detector/DACBoard").InnerText);
            if (isInstalled == true)
                optionState = Properties.Resources.ReportOptionInstalled;
            else
                optionState = Properties.Resources.ReportOptionNotInstalled;
            configReport.AppendLine(String.Format("\t\t\t" + Properties.Resources.ReportDacBoard, optionState));
        }

        /// <summary>
        /// This method appends the signal section to the given StringBuilder.
        /// </summary>
        /// <param name="configReport">The configuration report which will be filled with the signals</param>
        private void GenerateSignalsSection(StringBuilder configReport)
        {
            bool isVwd3100 = false;
            XmlNode detectorType = m_ConfigurationNode.SelectSingleNode("Driver/Detector/Type");
            // Only the exact text "VWD-3100" turns on the filter that drops signals marked
            // supportedtype="3400".
            if ((detectorType != null) && (detectorType.InnerText == "VWD-3100"))
            {
                isVwd3100 = true;
            }

            configReport.AppendLine("\t\t" + Properties.Resources.ReportUsedSignals);
            // With no Signal nodes, only the section heading is written.
            foreach (XmlNode signalNode in m_ConfigurationNode.SelectNodes("Driver/Signals/Signal"))
            {
                XmlNode nameNode = signalNode.SelectSingleNode("Name");

                // An Enabled text other than "true" or "false" throws here and is not caught. A
                // disabled signal is skipped before its attributes are read.
                if (Boolean.Parse(signalNode.SelectSingleNode("Enabled").InnerText))
                {
                    XmlAttribute attribute = (XmlAttribute) signalNode.Attributes.GetNamedItem("hidden");
                    XmlAttribute supportAttribute = (XmlAttribute)signalNode.Attributes.GetNamedItem("supportedtype");
                    
                    // The hidden check runs before the supported-type check. A signal that is both
                    // hidden and 3400-only is therefore traced as hidden.
                    if ((attribute != null) && (attribute.Value.ToLower() == "true"))
                    {
                        Trace.WriteLine("Signal: " + nameNode.InnerText + " is marked hidden - so skipped");
                    }
                    else if ((supportAttribute != null) && supportAttribute.Value.ToLower() == "3400" && isVwd3100)
                    {
                        Trace.WriteLine("Signal: " + nameNode.InnerText + " is VWD-3400 only - so skipped");
                    }
                    else
                    {
                        // The name, type and unit are appended before the factor is tried. A
                        // factor failure still leaves the rest of the signal entry in the report.
                        configReport.AppendLine("\t\t\t" + nameNode.InnerText);
                        
                        // type of the signal
                        XmlNode type = signalNode.SelectSingleNode("Type");
                        configReport.AppendLine(string.Format("\t\t\t\t" + Properties.Resources.ReportType, type.InnerText));
                        
                        // unit of the signal
                        XmlNode unit = signalNode.SelectSingleNode("Unit");
                        configReport.AppendLine(string.Format("\t\t\t\t" + Properties.Resources.ReportUnit, unit.InnerText));

                        // factor, if available
                        XmlNode factor = signalNode.SelectSingleNode("Factor");
                        // The catch covers a missing Factor node (null, so InnerText throws) and
                        // text that does not parse. Either way, only the factor line is left out.
                        try
                        {
                            // The invariant culture parses "1.5" as 1.5 even under a decimal-comma
                            // locale. String.Format then writes the value in the current culture,
                            // for example "1,5" under a German locale.
                            double factorNumber = Double.Parse(factor.InnerText, CultureInfo.InvariantCulture);
                            configReport.AppendLine(String.Format("\t\t\t\t" + Properties.Resources.ReportFactor, factorNumber));
                        }
                        catch { /* Factor is not present */}
                    }
                }
                else
                {
                    Trace.WriteLine("Signal: " + nameNode.InnerText + " is disabled - so skipped");
                }
            }
        }

        /// <summary>
        /// This method appends the relay section to the given StringBuilder.
        /// </summary>
        /// <param name="configReport">The configuration report which will be filled with the relays</param>
        private void GenerateRelaysSection(StringBuilder configReport)
        {
            configReport.AppendLine("\t\t" + Properties.Resources.ReportUsedRelays);
            // Relays are filtered only by Enabled and hidden. No supported-type check applies
            // here.
            foreach (XmlNode relayNode in m_ConfigurationNode.SelectNodes("Driver/Relays/Relay"))
            {
                XmlNode nameNode = relayNode.SelectSingleNode("Name");

                if (Boolean.Parse(relayNode.SelectSingleNode("Enabled").InnerText))
                {
                    XmlAttribute attribute = (XmlAttribute)relayNode.Attributes.GetNamedItem("hidden");

                    if ((attribute != null) && (attribute.Value.ToLower() == "true"))
                    {
                        Trace.WriteLine("Relay: " + nameNode.InnerText + " is marked hidden - so skipped");
                    }
                    else
                    {
                        configReport.AppendLine("\t\t\t" + nameNode.InnerText);
                    }
                }
                else
                {
                    Trace.WriteLine("Relay: " + nameNode.InnerText + " is disabled - so skipped");
                }
            }
        }

        /// <summary>
        /// This method appends the input section to the given StringBuilder.
        /// </summary>
        /// <param name="configReport">The configuration report which will be filled with the inputs</param>
        private void GenerateInputsSection(StringBuilder configReport)
        {
            configReport.AppendLine("\t\t" + Properties.Resources.ReportUsedInputs);
            foreach (XmlNode inputNode in m_ConfigurationNode.SelectNodes("Driver/Inputs/Input"))
            {
                XmlNode nameNode = inputNode.SelectSingleNode("Name");

                if (Boolean.Parse(inputNode.SelectSingleNode("Enabled").InnerText))
                {
                    XmlAttribute attribute = (XmlAttribute)inputNode.Attributes.GetNamedItem("hidden");

                    if ((attribute != null) && (attribute.Value.ToLower() == "true"))
                    {
                        Trace.WriteLine("Input: " + nameNode.InnerText + " is marked hidden - so skipped");
                    }
                    else
                    {
                        configReport.AppendLine("\t\t\t" + nameNode.InnerText);
                    }
                }
                else
                {
                    Trace.WriteLine("Input: " + nameNode.InnerText + " is disabled - so skipped");
                }
            }
        }
    }
}
