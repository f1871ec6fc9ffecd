/*
 * Builds, checks and decodes the byte frames exchanged with the instrument in two framings. IC
 * frames are a fixed 12 bytes: STX 2 for queries, 4 for replies, and ETX 3. DDA frames vary in
 * length, with STX 0x2A and ETX 0x3F. The constructor loads a name-to-command table from the
 * embedded ProtocolCommands.xml, and everything after that is driven by the per-parameter formula
 * strings in that table. On the send path, BuildCommand encodes inputs with SetInputArgument and
 * frames them. On the receive path, FindResponseEnd finds a complete frame and
 * ParseCommandResponse checks it and decodes outputs with GetOutputValue. DDA lengths are never
 * stored; they are recounted from the PARA slots the formulas claim.
 */
using System.Diagnostics;
using System.Collections.Generic;
using System;
using System.Linq;
using Mivotor.Torrerix.Symbols;
using GcUtils.DataTypes;
using GcUtils.Defines;
using GcUtils.ConfigurationHelper;
using CmHelpers;
using CmHelpers.JetFunctions;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Globalization;
using GcUtils.TraceDiagnostics;
using static CmHelpers.UnitConversion;
namespace Brimerel.TRACE1110.Communication
{
    [Localizable(false)]
    internal partial class Protocol
    {

        #region Class Constants

        /// <summary>
        /// Byte offsets within a frame. An IC frame is always 12 bytes: STX at 0, CMD at 1, PARA1
        /// to PARA8 at 2 to 9, checksum at 10 and ETX at 11. PARA9_BYTE shares offset 10 with
        /// IC_PROTOCOL_CRC_BYTE, so anything written there is overwritten when the checksum is
        /// stored. DDA frames use the same offsets for STX, CMD and PARA1 onward, but their
        /// checksum and ETX positions depend on how many PARA bytes the command has.
        /// </summary>
        internal const int STX_BYTE = 0;
        internal const int CMD_BYTE = 1;
        internal const int PARA1_BYTE = 2;
        internal const int PARA2_BYTE = 3;
        internal const int PARA3_BYTE = 4;
        internal const int PARA4_BYTE = 5;
        internal const int PARA5_BYTE = 6;
        internal const int PARA6_BYTE = 7;
        internal const int PARA7_BYTE = 8;
        internal const int PARA8_BYTE = 9;
        internal const int PARA9_BYTE = 10;

        internal const int IC_PROTOCOL_CRC_BYTE = 10;
        internal const int IC_PROTOCOL_ETX_BYTE = 11;
        /// <summary>
        /// IC queries start with 2 and IC replies with 4, and both end with 3. IsCommandValid,
        /// IsCheckSumOK, FindResponseEnd, CommandProtocol and IsAsyncReply tell framing and
        /// direction apart by this first byte alone.
        /// </summary>
        private const int IC_PROTOCOL_STX_QUERY = 2;
        private const int IC_PROTOCOL_ETX = 3;
        private const int IC_PROTOCOL_STX_RESPONSE = 4;
        /// <summary>
        /// Values of the CMD byte in an IC reply. ParseIccCommand accepts a reply only when CMD
        /// holds 1, and NewICErrorReply puts 0 there.
        /// </summary>
        private const int IC_PROTOCOL_SUCCESS_ACKNOWLEDGEMENT = 1;
        private const int IC_PROTOCOL_FAILURE_ACKNOWLEDGEMENT = 0;
        /// <summary>
        /// Inclusive length bounds in bytes; the minimum is STX, CMD, one PARA byte, checksum and
        /// ETX. IsDDACommandValid applies the same bounds to outgoing commands. IsDDACheckSumOK and
        /// FindResponseEnd test the minimum before they index into a reply.
        /// </summary>
        private const int DDA_PROTOCOL_RESPONSE_MIN_LENGTH = 5;
        private const int DDA_PROTOCOL_RESPONSE_MAX_LENGTH = 57;
        /// <summary>
        /// Unlike IC, DDA uses one STX and one ETX value for both commands and replies. A DDA reply
        /// is therefore tied to its command by the echoed CMD byte, as ParseDaaCommnad checks.
        /// </summary>
        internal const int DDA_PROTOCOL_STX = 0x2A;
        internal const int DDA_PROTOCOL_ETX = 0x3F;
        private const int DDA_PROTOCOL_FAILURE_ACKNOWLEDGEMENT = 0;
        #endregion

        #region Enums

        /// <summary>
        /// Values are the codes the firmware reports. Gaps such as 5, 7 and 12 are not named and
        /// map to -1 in GetTorrerixDetectorTypeFromFirmwareDetectorType.
        /// </summary>
        private enum FirmwareDetectorType : int
        {
            None = 0,
            SFID_EPC = 1,
            TCD_EPC = 2,
            ECD_EPC = 3,
            NPD_EPC = 4,
            FPD_EPC = 6,
            SFID = 8,
            TCD = 9,
            ECD = 10,
            NPD = 11,
            FPD = 13,
            DID = 14,
            PID_EPC = 15,
            MS = 16,
            PID = 17,
            METHZER_EPC = 18,
            METHZER = 19
        }

        /// <summary>
        /// Detector gas codes as the firmware numbers them. SetInputArgument maps GasType values
        /// onto these for the EGT input code; the EGT output code decodes FirmwareEPCGasType
        /// instead.
        /// </summary>
        private enum FirmwareDetGasType
        {
            Nitrogen = 0,
            Hydrogen = 1,
            Helium = 2,
            Argon = 3,
            Air = 4,
            ArCH4 = 5
        }

        /// <summary>
        /// Injector type codes, read from the upper nibble of the IDT byte or through the INT and
        /// INE output codes. The unnamed values 4, 6 and 8 map to -1 in
        /// GetTorrerixInjectorTypeFromFirmwareInjectorType.
        /// </summary>
        private enum FirmwareInjectorType : int
        {
            None = 0,
            SPACK = 1,
            CAP_EPC = 2,
            PTV_EPC = 3,
            CAP = 5,
            SPACK_EPC = 7,
            VALVEOVEN = 9,
            VALVEOVEN_EPC = 10
        }

        /// <summary>
        /// Split mode codes exchanged through the INM formula code, mapped one-to-one with PtvMode
        /// in both directions.
        /// </summary>
        private enum FirmwareSplitMode : int
        {
            Splitless = 0,
            Split = 1,
            SolventSplit = 2
        }

        /// <summary>
        /// Pressure unit codes for the PRE formula code, mapped to and from PhysUnitEnum bar, psi
        /// and kPa.
        /// </summary>
        private enum FirmwarePressureUnitType : int
        {
            bar = 0,
            psi = 1,
            kPa = 2
        }

        /// <summary>
        /// FlameOff takes the implicit value 2. The FLA cases therefore send a flame flag of 0 as 2
        /// and decode a received 2 as 0.
        /// </summary>
        private enum FirmwareFlameStatus
        {
            FlameOn = 1,
            FlameOff
        }

        /// <summary>
        /// Injector gas codes for the IGT formula code. There is no Air or ArCH4 member, so those
        /// GasType values fall into the logging default branch of SetInputArgument and pass through
        /// unchanged.
        /// </summary>
        private enum FirmwareInjGasType
        {
            Nitrogen = 0,
            Hydrogen = 1,
            Helium = 2,
            Argon = 3
        }
        /// <summary>
        /// EPC channel codes read by the EPT and EGT output codes. EPT reduces a code to its
        /// channel role (EPCType) and EGT to its gas (GasType). Codes without a named member become
        /// EPCType.NotUsed and GasType.None.
        /// </summary>
        private enum FirmwareEPCGasType : int
        {
            FID_NPD_AIR = 1,
            FID_NPD_HYDROGEN = 2,
            FID_NPD_MAKEUP_H2 = 3,
            FID_NPD_MAKEUP_N2 = 4,
            FID_NPD_MAKEUP_He = 5,
            FID_NPD_MAKEUP_Ar = 6,
            // 7 - 18 not used
            TCD_MAKEUP_H2 = 19,
            TCD_MAKEUP_N2 = 20,
            TCD_MAKEUP_He = 21,
            TCD_MAKEUP_Ar = 22,
            TCD_REF_H2 = 23,
            TCD_REF_N2 = 24,
            TCD_REF_He = 25,
            TCD_REF_Ar = 26,
            ECD_MAKEUP_H2 = 27,
            ECD_MAKEUP_N2 = 28,
            ECD_MAKEUP_He = 29,
            ECD_MAKEUP_Ar = 30,
            ECD_MAKEUP_ArCH4 = 31,
            FPD_AIR1 = 32,
            FPD_AIR2 = 33,
            FPD_HYDROGEN = 34,
            FPD_MAKEUP_H2 = 35,
            FPD_MAKEUP_N2 = 36,
            FPD_MAKEUP_He = 37,
            FPD_MAKEUP_Ar = 38,
            INJECTOR = 39,
            SPLIT = 40,
            SPACKEDINJ = 41,
            // 42 - 43 not used
            PID_MAKEUP_N2 = 44,
            PID_MAKEUP_He = 45,
            METHANIZED_H2 = 46,
            // 47 not used
            VOAUXAINJ = 48,
            VOAUXBINJ = 49,
            VOAUXCINJ = 50,
            VOAUXDINJ = 51
        }
        /// <summary>
        /// Channel role produced by the EPT output code; NotUsed (-1) marks firmware codes that
        /// have no mapping.
        /// </summary>
        public enum EPCType
        {
            NotUsed = -1,
            Util = 0,
            Fuel = 1,
            Makeup = 2,
            Air2 = 3,
            Inlet = 4,
            Split = 5,
            AuxA = 6,
            AuxB = 7,
            AuxC = 8,
            AuxD = 9
        }
        /// <summary>
        /// Auxiliary heater kinds decoded by the AHT output code; ECD2 to ECD4 take the implicit
        /// values 2 to 4.
        /// </summary>
        public enum FirmwareAuxType
        {
            Others = 0,
            ECD1 = 1,
            ECD2,
            ECD3,
            ECD4
        }

        /// <summary>
        /// State codes as the firmware reports them. They are numerically equal to the first five
        /// GCState members, but GetOutputValue and SetInputArgument still map them member by
        /// member.
        /// </summary>
        public enum FirmwareGCState : int
        {
            Ready = 0,
            Waiting = 1,
            Cooling = 2,
            Running = 3,
            PreReady = 4
        }

        /// <summary>
        /// Result of CommandProtocol. UnknownProtocol covers an empty array and any first byte
        /// other than the IC query STX or the DDA STX.
        /// </summary>
        public enum ProtocolType : int
        {
            ICProtocol = 0,
            DDAProtocol = 1,
            UnknownProtocol = 2
        }

        /// <summary>
        /// Driver-side state. Error (5) has no firmware counterpart; the GCS output code produces
        /// it when the oven's AlarmCode is nonzero or the firmware state has no name. Sending Error
        /// through the GCS input code only logs, and 5 is sent unchanged.
        /// </summary>
        public enum GCState : int
        {
            Ready = 0,
            Waiting = 1,
            Cooling = 2,
            Running = 3,
            PreReady = 4,
            Error = 5
        }

        public enum TCDPolarity
        {
            Positive,
            Negative
        }

        public enum ReadyStatus
        {
            Unknown = -1,
            NotReady = 0,
            Ready = 1
        }

        public enum InletFlowMode
        {
            PressureCtrl = 0,
            FlowCtrl = 1
        }

        /// <summary>
        /// Warning codes in declaration order from 0. NoWarnings is an alias of NoError, so both
        /// are 0, the value the GCW output code turns into an absent output.
        /// </summary>
        public enum GCWarning
        {
            NoError = 0,
            OvenTemperatureExceedsMaxLimit, 
            CryoTempExceedsMaxLimit, 
            AuxHeater1TempExceedsMaxLimit, 
            AuxHeater2TempExceedsMaxLimit, 
            Detector1TempExceedsMaxLimit, 
            Detector2TempExceedsMaxLimit, 
            Detector3TempExceedsMaxLimit, 
            Detector4TempExceedsMaxLimit, 
            Inlet1TempExceedsMaxLimit, 
            Inlet2TempExceedsMaxLimit, 
            Inlet3TempExceedsMaxLimit, 
            Inlet4TempExceedsMaxLimit, 
            OvenPT100ProbeOpen, 
            OvenPT100ProbeShort, 
            CryoPT100ProbeOpen, 
            CryoPT100ProbeShort, 
            AuxHeater1PT100ProbeOpen, 
            AuxHeater1PT100ProbeShort, 
            AuxHeater2PT100ProbeOpen, 
            AuxHeater2PT100ProbeShort, 
            Detector1PT100ProbeOpen, 
            Detector1PT100ProbeShort, 
            Detector2PT100ProbeOpen, 
            Detector2PT100ProbeShort, 
            Detector3PT100ProbeOpen, 
            Detector3PT100ProbeShort, 
            Detector4PT100ProbeOpen, 
            Detector4PT100ProbeShort, 
            Inlet1PT100ProbeOpen, 
            Inlet1PT100ProbeShort, 
            Inlet2PT100ProbeOpen, 
            Inlet2PT100ProbeShort, 
            Inlet3PT100ProbeOpen, 
            Inlet3PT100ProbeShort, 
            Inlet4PT100ProbeOpen, 
            Inlet4PT100ProbeShort, 
            Inlet1CarrierGasAbsent, 
            Inlet2CarrierGasAbsent, 
            Inlet3CarrierGasAbsent, 
            Inlet4CarrierGasAbsent,
            NoWarnings = NoError
        }

        /// <summary>
        /// Flag values start at 2, so the bit value 1 is not a member. The DEE and INE output codes
        /// return None (0) for non-EPC devices and the plain number 1 for EPC devices, not one of
        /// these flags.
        /// </summary>
        [Flags]
        public enum AcquisitionFlags
        {
            None = 0,
            Detector1 = 2,
            Detector2 = 4,
            Detector3 = 8,
            Detector4 = 16
        }
        #endregion

        #region Class Data Members
        /// <summary>
        /// Owning driver, used for the log file, audit trail, configuration, device properties and
        /// environment variables. DumpToLogFile and LogToAuditTrail accept a null driver. The other
        /// members that reach it dereference it directly, so they need a driver.
        /// </summary>
        private readonly TRACE1110Driver m_Driver;
        /// <summary>
        /// Command table keyed by the XML Name attribute; entries are added only by
        /// ReadProtocolFromXml. GetCommand hands out the stored instances, so the RawCommand set by
        /// BuildIcCommand or BuildDaaCommand lives on the shared table entry.
        /// </summary>
        private readonly Dictionary<string, FirmwareCommand> m_TRACE1110Protocol;

        /// <summary>
        /// Code ranges seen while loading, one pair per framing. Each pair starts inverted so the
        /// first command sets both ends. If no IC (or DDA) command is loaded, the pair stays
        /// inverted and the range test in IsICCommandValid (or IsDDACommandValid) rejects every
        /// code.
        /// </summary>
        private int m_MinICCommandCode = int.MaxValue;
        private int m_MaxICCommandCode = int.MinValue;

        private int m_MinDDACommandCode = int.MaxValue;
        private int m_MaxDDACommandCode = int.MinValue;

        #endregion

        #region Construction

        /// <summary>
        /// The table and the code ranges are filled here, synchronously, before any other member
        /// can run. Every other member relies on them being complete.
        /// </summary>
        internal Protocol(TRACE1110Driver driver)
        {
            m_Driver = driver;
            m_TRACE1110Protocol = new Dictionary<string, FirmwareCommand>();

            ReadProtocolFromXml();
        }

        //Read the protocol from XML-File.
        //Commands marked as hidden are not added to the protocol and will not be sent.

        private void ReadProtocolFromXml()
        {
            // The resource name is this type's namespace plus ".ProtocolCommands.xml". The XML
            // must therefore be embedded in the same assembly under exactly that namespace.
            System.Type classType = this.GetType();

            using (Stream strm = classType.Assembly.GetManifestResourceStream(
                classType.Namespace + ".ProtocolCommands.xml"))
            using (XmlTextReader reader = new XmlTextReader(strm))
            {
                // Stops the reader from resolving external resources such as DTDs or entities that
                // the document references.
                reader.XmlResolver = null;

                // A flat state machine. CurrentElement remembers the last text-bearing element
                // opened (Hidden, Code, ProtocolType or Formula), and each Text node is routed to
                // it. The flags and strings below collect one Command and one Parameter at a time.
                // Nesting is not checked, so the order of elements in the XML is what ties values
                // together.
                string CurrentElement = "";

                bool inputFlag = false;
                bool outputFlag = false;

                // Instance being filled for the current Command. It goes into the table at the
                // Command end tag and is replaced only after it has been stored.
                FirmwareCommand protocolCommand = new FirmwareCommand();
                string firmwareCommand = "";
                bool commandHidden = false;
                string parameterName = "";
                string parameterFormula = "";

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:  // The node is an element.
                            switch (reader.Name)
                            {
                                case "Protocol":
                                    break;
                                case "Command":
                                    // Name becomes the table key. A later Command with the same
                                    // Name replaces the earlier entry at its end tag, but the
                                    // earlier code still counts toward the min and max ranges.
                                    firmwareCommand = reader.GetAttribute("Name");
                                    break;
                                case "Hidden":
                                    CurrentElement = "Hidden";
                                    break;
                                case "Code":
                                    CurrentElement = "Code";
                                    break;
                                case "ProtocolType":
                                    CurrentElement = "ProtocolType";
                                    break;
                                // Inputs and Outputs only set flags. Their Parameter children are
                                // filed at the Parameter end tag, according to which flag is set.
                                case "Inputs":
                                    inputFlag = true;
                                    break;
                                case "Outputs":
                                    outputFlag = true;
                                    break;
                                case "Parameter":
                                    parameterName = reader.GetAttribute("Name");
                                    break;
                                case "Formula":
                                    CurrentElement = "Formula";
                                    break;
                                // An unknown element is only logged. Its text, if any, still goes
                                // to whichever CurrentElement was set last.
                                default:
                                    DumpToLogFile("Error reading ProtocolCommands.xml: Unknown \"{0}\" element.", reader.Name);
                                    break;
                            }
                            break;
                        case XmlNodeType.Text:
                            switch (CurrentElement)
                            {
                                case "Hidden":
                                    // Only the exact lowercase text "true" hides a command. Any
                                    // other text, or no Hidden element, leaves it visible.
                                    commandHidden = (reader.Value == "true");
                                    break;
                                case "Code":
                                    int result;
                                    // Codes are hexadecimal with no prefix, so "1A" is 26. A parse
                                    // failure is logged and leaves CommandCode unchanged. A value
                                    // above 255 makes Convert.ToByte throw OverflowException,
                                    // which propagates out of the constructor.
                                    if (int.TryParse(reader.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                                    {
                                        protocolCommand.CommandCode = Convert.ToByte(result);
                                        break;
                                    }
                                    DumpToLogFile("Error reading ProtocolCommands.xml: Cannot parse \"{0}\" element value: {1}.",
                                        CurrentElement, reader.Value);
                                    break;
                                case "ProtocolType":
                                    // Only the exact text "IC" selects the IC framing; any other
                                    // text marks the command as DDA.
                                    bool protocolFlag = reader.Value == "IC";
                                    protocolCommand.ICProtocol = protocolFlag;
                                    break;
                                case "Formula":
                                    // The formula text is held until the Parameter end tag pairs
                                    // it with the Name attribute read at the Parameter start tag.
                                    parameterFormula = reader.Value;
                                    break;
                                default:
                                    DumpToLogFile("Error reading ProtocolCommands.xml: Cannot handle \"{0}\" element value.", CurrentElement);
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            switch (reader.Name)
                            {
                                case "Protocol":
                                    break;
                                case "Hidden":
                                    break;
                                case "Code":
                                    break;
                                case "ProtocolType":
                                    break;
                                case "Formula":
                                    break;
                                case "Command":
                                    // A hidden command is not stored, and its instance is reused
                                    // for the next Command after the parameter clears below. Its
                                    // CommandCode and ICProtocol persist until the next Code and
                                    // ProtocolType text overwrite them.
                                    if (!commandHidden)
                                    {
                                        m_TRACE1110Protocol[firmwareCommand] = protocolCommand;
                                        // For each to be defined IC or DDA command, the range of command codes is found. 
                                        if (protocolCommand.ICProtocol)
                                        {
                                            if (protocolCommand.CommandCode < m_MinICCommandCode)
                                            {
                                                m_MinICCommandCode = protocolCommand.CommandCode;
                                            }
                                            if (protocolCommand.CommandCode > m_MaxICCommandCode)
                                            {
                                                m_MaxICCommandCode = protocolCommand.CommandCode;
                                            }
                                        }
                                        else
                                        {
                                            if (protocolCommand.CommandCode < m_MinDDACommandCode)
                                            {
                                                m_MinDDACommandCode = protocolCommand.CommandCode;
                                            }
                                            if (protocolCommand.CommandCode > m_MaxDDACommandCode)
                                            {
                                                m_MaxDDACommandCode = protocolCommand.CommandCode;
                                            }
                                        }
                                        // The fresh instance is created right after storing. The
                                        // clears that follow therefore act on the new object and
                                        // never on the entry just put in the table.
                                        protocolCommand = new FirmwareCommand();
                                    }
                                    else
                                    {
                                        DumpToLogFile("{0} command will be hidden from the protocol.", firmwareCommand);
                                    }
                                    // Per-command state is reset after both stored and hidden
                                    // commands. This keeps a Name, Hidden flag or pending formula
                                    // from leaking into the next Command.
                                    firmwareCommand = "";
                                    commandHidden = false;
                                    parameterName = "";
                                    parameterFormula = "";
                                    protocolCommand.ClearInputParameters();
                                    protocolCommand.ClearOutputParameters();
                                    break;
                                case "Inputs":
                                    inputFlag = false;
                                    break;
                                case "Outputs":
                                    outputFlag = false;
                                    break;
                                case "Parameter":
                                    // A Parameter outside both Inputs and Outputs is dropped
                                    // without a log line. Its name and formula then stay pending
                                    // until a later Parameter overwrites them or the Command end
                                    // tag resets them.
                                    if (inputFlag)
                                    {
                                        // AddInputParameter returns false for a name that is
                                        // already present. The log line is the only consequence,
                                        // and loading continues.
                                        if(!protocolCommand.AddInputParameter(parameterName, parameterFormula))
                                        {
                                            DumpToLogFile("{0} command: \"{1}\" input parameter cannot be added more than once.", 
                                                firmwareCommand, parameterName);
                                        }
                                        parameterName = "";
                                        parameterFormula = "";
                                    }
                                    else if (outputFlag)
                                    {
                                        if(!protocolCommand.AddOutputParameter(parameterName, parameterFormula))
                                        {
                                            DumpToLogFile("{0} command: \"{1}\" output parameter cannot be added more than once.", 
                                                firmwareCommand, parameterName);
                                        }
                                        parameterName = "";
                                        parameterFormula = "";
                                    }
                                    break;
                                default:
                                    DumpToLogFile("Error reading ProtocolCommands.xml: End of unknown \"{0}\" element.", reader.Name);
                                    break;
                            }
                            break;
                    }
                }
            }
        }
        #endregion

        #region Byte/hex conversion code
        /// <summary>
        /// Each byte becomes two uppercase hex digits plus a space, so {0x2A, 0x07} gives "2A 07 "
        /// with a trailing space. An empty array gives an empty string. Convert.ToString yields
        /// lowercase digits, which the final ToUpper converts.
        /// </summary>
        internal static string ByteToHex(byte[] comByte)
        {
            StringBuilder stringBuild = new StringBuilder(comByte.Length * 3);

            foreach (var b in comByte)
            {
                //The param gets two bytes and then a space added
                stringBuild.Append(Convert.ToString(b, 16).PadLeft(2, '0').PadRight(3, ' '));
            }
            return stringBuild.ToString().ToUpper();
        }


        /// <summary>
        /// Single-byte form of the array overload; 0x0A gives "0A ".
        /// </summary>
        internal static string ByteToHex(byte comByte)
        {
            return ByteToHex(new[] { comByte });
        }

        #endregion

        #region "Private support methods"
        /// <summary>
        /// Formats with the invariant culture and passes the text to the driver's timestamped log.
        /// With no driver, the message is dropped.
        /// </summary>
        private void DumpToLogFile(string message, params object[] parameters)
        {
            if (m_Driver != null)
            {
                m_Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, message, parameters));
            }
        }

        /// <summary>
        /// Writes to the audit trail when both the driver and its GcMain exist. Otherwise it falls
        /// back to the log file and passes the unformatted message and arguments, so DumpToLogFile
        /// formats them exactly once.
        /// </summary>
        private void LogToAuditTrail(AuditLevel level, string message, params object[] parameters)
        {
            if (m_Driver != null && m_Driver.GcMain != null)
            {
                m_Driver.GcMain.ReportAuditMessage(level, string.Format(CultureInfo.InvariantCulture, message, parameters));
                return;
            }
            DumpToLogFile(message, parameters);
        }

        /// <summary>
        /// LogToAuditTrail is reached only through this wrapper, so every audit entry from this
        /// class uses Service level.
        /// </summary>
        private void LogToAuditTrailWithServiceLevel(string message, params object[] parameters)
        {
            LogToAuditTrail(AuditLevel.Service, message, parameters);
        }
        #endregion

        #region TRACE 1110 protocol data error handling helpers

        //Calculates the command/reply's checksum
        internal byte CalcDDAChecksum(byte[] command)
        {
           // Sums every byte except the last two (the checksum slot and ETX) and returns the
           // negated low byte. All those bytes plus the checksum then add up to a multiple of 256:
           // for 2A 05 01 the sum is 0x30 and the checksum is 0xD0. The checksum slot's own
           // content is excluded, so the same call serves for building and for verifying. An array
           // shorter than 3 bytes sums nothing and gives 0.
           long chksumSum = 0;

            for (int i = 0; i <= (command.Length - 3); i++)
            {
                chksumSum += command[i];
            }

            return (byte)(0 - chksumSum);
        }

        //Checks the reply/commands checksum
        private bool IsDDACheckSumOK(byte[] reply)
        {
            // Positions are taken from the end: ETX is the last byte and the checksum the byte
            // before it. Verification therefore needs no parameter count.
            bool checkSumIsOK = false;

            // Handle invalid reply length
            // The calculation of the checksum value below presumes a length of at least 5 bytes.
            if (reply.Length>= DDA_PROTOCOL_RESPONSE_MIN_LENGTH) 
            {
                //if the final byte of the reply is not the ETX byte, then the reply contains an error.
                if (reply[reply.Length-1] == DDA_PROTOCOL_ETX)
                {
                    // The byte before ETX contains the reply's checksum which needs verification
                    int cs = reply.Length - 2;

                    // The recomputation includes the STX and CMD bytes, the same bytes
                    // BuildDaaCommand, NewDDAErrorReply and NewDDASuccessReply cover when they
                    // write their checksums.
                    if (reply[cs] == CalcDDAChecksum(reply))
                    {
                        checkSumIsOK = true;
                    }
                }
                else
                {
                    DumpToLogFile("Response from DDA command does not contain final ETX byte.");
                }
            }
            else
            {
                DumpToLogFile("Response from DDA command is shorter than the minimum length {0}.", DDA_PROTOCOL_RESPONSE_MIN_LENGTH);
            }

            return checkSumIsOK;
        }

        /// <summary>
        /// Subtracts the sum of bytes 1 to 9 (CMD through PARA8) from 0x900 and keeps the low byte.
        /// Because 0x900 is a multiple of 256, this is the two's complement of the sum.
        /// NewICSuccessReply's bytes sum to 1, giving 0x8FF and checksum 0xFF; NewICErrorReply's
        /// sum to 0, giving 0x00. STX, the checksum slot and ETX are not included. The array needs
        /// at least 10 bytes or the indexing throws.
        /// </summary>
        internal byte CalcICChecksum(byte[] commandOrReply)
        {
           return (byte)( 0x900 - (commandOrReply[1] + // CMD
                             commandOrReply[2] + // PARA1
                             commandOrReply[3] + // PARA2
                             commandOrReply[4] + // PARA3
                             commandOrReply[5] + // PARA4
                             commandOrReply[6] + // PARA5
                             commandOrReply[7] + // PARA6
                             commandOrReply[8] + // PARA7
                             commandOrReply[9])); // PARA8
        }

        /// <summary>
        /// Serves both replies and outgoing IC commands. Any length other than 12 fails without
        /// calculating, and only reply[10] is compared.
        /// </summary>
        private bool IsICCheckSumOK(byte[] reply)
        {
            bool checkSumIsOK = false;

            // ICBytesAlwaysPresent = 12, for both commands and replies
            if (reply.Length == 12)
            {
                checkSumIsOK = reply[10] == CalcICChecksum(reply);
            }
            else
            {
                DumpToLogFile("Response from IC command is {0} bytes long, instead of the expected 12 bytes.", reply.Length);
            }

            return checkSumIsOK;
        }

        /// <summary>
        /// Dispatches on the first byte to the IC or DDA checker. Only the reply STX values are
        /// accepted here, so an IC query (STX 2) fails and is written to the audit trail.
        /// </summary>
        private bool IsCheckSumOK(byte[] reply)
        {
            bool checkSumIsOk = false;
            if (reply.Length != 0)
            {
                switch (reply[STX_BYTE])
                {
                    case IC_PROTOCOL_STX_RESPONSE:
                        checkSumIsOk = IsICCheckSumOK(reply);
                        break;
                    case DDA_PROTOCOL_STX:
                        checkSumIsOk = IsDDACheckSumOK(reply);
                        break;
                    default:
                        LogToAuditTrailWithServiceLevel("STX value {0} is not expected in the response to IC or DDA protocol commands",
                           ByteToHex(reply[STX_BYTE])); 
                        break;
                }
            }
            else
            {
                DumpToLogFile("Response from command is of length 0.");
            }
            return checkSumIsOk;
        }

        // Check an IC Protocol command's validity
        private bool IsICCommandValid(byte[] command)
        {
            // Checks run in order: length, then STX and ETX, then the CMD range from the loaded
            // table, then the checksum. The first failing check is logged and the rest are
            // skipped. The range test only bounds the code, so an in-range code that no command
            // defines still passes.
            bool commandValid = false;

            // ICBytesAlwaysPresent = 12
            if (command.Length == 12)
            {
                // Verify that [Byte 0] = 0x02 (STX) and [Byte 11] = 0x03 (ETX)     
                if (command[STX_BYTE] == IC_PROTOCOL_STX_QUERY && command[IC_PROTOCOL_ETX_BYTE] == IC_PROTOCOL_ETX)
                {
                    // Verify that [Byte 1] (CMD) is within the range of allowable CMD values
                    if (command[CMD_BYTE] >= m_MinICCommandCode && command[CMD_BYTE] <= m_MaxICCommandCode)
                    {
                        if (IsICCheckSumOK(command))
                        {
                            commandValid = true;
                        }
                        else
                        {
                            LogToAuditTrailWithServiceLevel("IC command (code: {0}) checksum is incorrect.", ByteToHex(command[CMD_BYTE]));
                        }
                    }
                    else
                    {
                        LogToAuditTrailWithServiceLevel("IC command's CMD byte (code: {0}) is not within the valid range: {1} - {2}.",
                                                        ByteToHex(command[CMD_BYTE]), m_MinICCommandCode, m_MaxICCommandCode);
                    }
                }
                else
                {
                    LogToAuditTrailWithServiceLevel("IC command does not contain STX value in position {0} and ETX value in position {1}.",
                                                    STX_BYTE, IC_PROTOCOL_ETX_BYTE);
                }
            }
            else
            {
                LogToAuditTrailWithServiceLevel("IC command is of length {0}, instead of the expected length {1}.", command.Length, 12);
            }

            return commandValid;
        }

        // Determines the protocol of a command from its STX byte
        internal static ProtocolType CommandProtocol(byte[] command)
        {
            // Classification uses the query STX only. An IC reply (STX 4) and an empty array both
            // come back as UnknownProtocol.
            var protocol = ProtocolType.UnknownProtocol;

            if (command.Length != 0)
            {
                switch (command[0])
                {
                    case IC_PROTOCOL_STX_QUERY:
                        protocol = ProtocolType.ICProtocol;
                        break;
                    case DDA_PROTOCOL_STX:
                        protocol = ProtocolType.DDAProtocol;
                        break;
                    default:
                        // Invalid command STX value
                        break;
                }
            }

            return protocol;
        }

        /// <summary>
        /// Returns how many PARA bytes a DDA command frame carries: the number of distinct slot
        /// names its input formulas claim, including padding slots from PadParamsUsed. For a single
        /// formula LH:3 the set is {3, 4, 1, 2}, so 4 bytes and an 8-byte frame. BuildCommand and
        /// BuildDaaCommand both rely on this, so they always agree on the frame size.
        /// </summary>
        internal int GetDDACommandInputParamCount(byte commandCode)
        {
            int paramCount = -1;

            FirmwareCommand cmd = FindCommandInDDAProtocol(commandCode);

            if (cmd == null)
            {
                LogToAuditTrailWithServiceLevel("Command with code {0} not defined in the TRACE 1110 protocol", ByteToHex(commandCode));
            }
            else
            {
                // The HashSet makes formulas that share or pad the same slot count it only once.
                var parametersUsed = new HashSet<string>();
                parametersUsed.Clear();
                foreach (var paramInput in cmd.Inputs)
                {
                    // Update parametersUsed hashset
                    AddParamsFromInputFormula(paramInput.Value, ref parametersUsed);
                }
                // This is a count of distinct slot names. It equals the highest slot number only
                // when padding has filled every lower slot.
                paramCount = parametersUsed.Count;
            }

            // Exceptional cases: if a DDA Command does not have input parameters defined
            // in the protocol documentation. Assuming parameter 0 to be the command
            // itself.
            if (paramCount == 0)
            {
                DumpToLogFile("Command with code {0} has 0 input parameters - changing to 1.", ByteToHex(commandCode));
                // A DDA command with no inputs still gets one PARA byte. BuildCommand leaves that
                // byte at 0, so the frame is 5 bytes long.
                paramCount = 1;
            }
            return paramCount;
        }

        // Looks at the supplied DDA Response byte array to retrieve the command code from the order byte,
        // then parses one of the output parameter string arrays to work out the number of bytes in the response.
        // Example response byte array: CmdCode 07 Response: 2A 07 00 16 3F.
        // Example response byte array: CmdCode 04 Response: 2A 04 00 34 01 00 01 AF 3F.
        // Example response byte array: CmdCode 03 Response: 2A 03 11 69 3F.
        internal int GetDDACommandOutputParamCount(byte[] reply)
        {
            // Counts the PARA bytes of a DDA reply from the output formulas of the command that
            // reply[1] names. -1 means the length cannot be known yet. Replies of 2 bytes or fewer
            // return -1 at once.
            int paramCount = -1;

            if (reply.Length > 2)
            {
                // A DDA reply echoes the command code in its CMD byte, and that code selects whose
                // output formulas set the length.
                byte cmdCode = reply[1];

                FirmwareCommand cmd = FindCommandInDDAProtocol(cmdCode);

                if (cmd == null)
                {
                    LogToAuditTrailWithServiceLevel("Command with code {0} not defined in the TRACE 1110 protocol", ByteToHex(cmdCode));
                }
                else
                {
                    var parametersUsed = new HashSet<string>();
                    parametersUsed.Clear();
                    foreach (var paramInput in cmd.Outputs)
                    {
                        AddParamsFromOutputFormula(paramInput.Value, ref parametersUsed);
                    }
                    paramCount = parametersUsed.Count;
                    // GET ADC DATA (code 3) is the variable-length reply. Its formulas describe
                    // the full 15-reading layout, and the real size is reduced using the reading
                    // count in reply[9], which needs at least 10 bytes in the buffer.
                    if (cmdCode == 3) // GET ADC DATA
                    {
                        // Variable depending on status byte (protocol return byte 3)

                        int statusByte = reply[2];

                        switch (statusByte)
                        {
                            case 0:
                            case 1:
                            case 2:
                                int numberOfReadings;
                                // reply[9] is read only when the buffer is long enough. A shorter
                                // buffer yields a count of -1, an unknown length, so
                                // FindResponseEnd waits for more bytes.
                                if (reply.Length > 9)
                                {
                                    numberOfReadings = reply[9];
                                }
                                else
                                {
                                    numberOfReadings = -1;
                                }
                                if (numberOfReadings != -1)
                                {
                                    // Each missing reading removes 3 bytes. With N slots from the
                                    // formulas and 5 readings the count is N - 30; with 15
                                    // readings it stays N. Counts outside 1 to 15 give -1.
                                    if (numberOfReadings >= 1 && numberOfReadings <= 15)
                                    {
                                        // Each reading reports 3 bytes.
                                        // Subtract extra bytes not included in the response, given the user-defined "number of readings" value.
                                        paramCount = paramCount - ((15 - numberOfReadings) * 3);
                                    }
                                    else
                                    {
                                        paramCount = -1;
                                        DumpToLogFile("Reply to GET ADC DATA contains invalid \"Number of readings\" value {0}: {1}.",
                                            numberOfReadings, ByteToHex(reply));
                                    }
                                }
                                else
                                {
                                    paramCount = -1;
                                    DumpToLogFile("Reply to GET ADC DATA does not contain \"Number of readings\" information: {0}", ByteToHex(reply));
                                }
                                break;
                            // Status codes 80 to 82 and 100 carry only the status byte, so the
                            // frame is 5 bytes with ETX at index 4. Any other status is logged and
                            // keeps the full formula count.
                            case 80:
                            case 81:
                            case 82:
                            case 100:
                                // Error responses only report the status byte.
                                paramCount = 1;
                                break;
                            default:
                                DumpToLogFile("GetOutputValue: unrecognised output PARA1 value {0} from GET ADC DATA command: {1}.",
                                                reply[2], ByteToHex(reply.ToArray()));
                                break;
                        }
                    }
                }

                // Exceptional cases: if a DDA Command does not have output parameters, just the order byte is reported. 
                if (paramCount == 0)
                {
                    DumpToLogFile("Command with code {0} has 0 output parameters - changing to 1.", ByteToHex(cmdCode));
                    paramCount = 1;
                }
            }
            // FindResponseEnd treats -1 as not yet decidable and keeps waiting. ParseDaaCommnad
            // treats it as a failure.
            return paramCount;
        }
        #endregion

        #region public functions

        // Return BOOL indicating response validity
        // Check protocol validity and checksum correctness.
        internal bool IsCommandValid(byte[] command)
        {
            // Checks an outgoing frame. Query STX 2 goes to the IC checks and 0x2A to the DDA
            // checks; an IC reply STX (4) counts as invalid here and is written to the audit
            // trail.
            bool commandValid = false;

            if (command.Length != 0)
            {
                switch (command[STX_BYTE])
                {
                    case IC_PROTOCOL_STX_QUERY:
                        commandValid = IsICCommandValid(command);
                        break;
                    case DDA_PROTOCOL_STX:
                        commandValid = IsDDACommandValid(command);
                        break;
                    default:
                        LogToAuditTrailWithServiceLevel("STX value {0} is not expected in IC or DDA protocol commands",
                           ByteToHex(command[STX_BYTE])); 
                        break;
                }
            }
            else
            {
                LogToAuditTrailWithServiceLevel("Command is of length 0.");
            }

            return commandValid;
        }

        internal void NewICErrorReply(out byte[] reply)
        {
            // Builds a 12-byte failure reply: STX 4, CMD 0, zero parameters, checksum, ETX 3. With
            // every summed byte zero, the checksum is 0x00.
            reply = new byte[12];
            reply[STX_BYTE] = IC_PROTOCOL_STX_RESPONSE;
            reply[CMD_BYTE] = IC_PROTOCOL_FAILURE_ACKNOWLEDGEMENT;
            reply[PARA1_BYTE] = 0;
            reply[PARA2_BYTE] = 0;
            reply[PARA3_BYTE] = 0;
            reply[PARA4_BYTE] = 0;
            reply[PARA5_BYTE] = 0;
            reply[PARA6_BYTE] = 0;
            reply[PARA7_BYTE] = 0;
            reply[PARA8_BYTE] = 0;
            reply[PARA9_BYTE] = 0;
            reply[IC_PROTOCOL_CRC_BYTE] = CalcICChecksum(reply);
            reply[IC_PROTOCOL_ETX_BYTE] = IC_PROTOCOL_ETX;
        }

        internal void NewICSuccessReply(out byte[] reply)
        {
            // Same layout as NewICErrorReply but with CMD 1, so it passes ParseIccCommand's
            // acknowledgement check; the checksum is 0xFF.
            reply = new byte[12];
            reply[STX_BYTE] = IC_PROTOCOL_STX_RESPONSE;
            reply[CMD_BYTE] = IC_PROTOCOL_SUCCESS_ACKNOWLEDGEMENT;
            reply[PARA1_BYTE] = 0;
            reply[PARA2_BYTE] = 0;
            reply[PARA3_BYTE] = 0;
            reply[PARA4_BYTE] = 0;
            reply[PARA5_BYTE] = 0;
            reply[PARA6_BYTE] = 0;
            reply[PARA7_BYTE] = 0;
            reply[PARA8_BYTE] = 0;
            reply[PARA9_BYTE] = 0;
            reply[IC_PROTOCOL_CRC_BYTE] = CalcICChecksum(reply);
            reply[IC_PROTOCOL_ETX_BYTE] = IC_PROTOCOL_ETX;
        }

        internal void NewDDAErrorReply(out byte[] reply)
        {
            // Five-byte DDA frame with CMD 0 and PARA1 0. The checksum covers 2A 00 00, whose sum
            // is 0x2A, so it is 0xD6.
            reply = new byte[5];

            int chksm = 3;
            int tempETX = chksm + 1;
            reply[0] = DDA_PROTOCOL_STX;
            reply[1] = 0;
            reply[2] = 0;
            reply[chksm] = CalcDDAChecksum(reply);
            reply[tempETX] = DDA_PROTOCOL_ETX;
        }

        internal void NewDDASuccessReply(byte[] lineToSend, out byte[] reply)
        {
            // Echoes the command's CMD byte from lineToSend[1] with PARA1 0, the shape
            // ParseDaaCommnad expects for a one-byte reply; lineToSend needs at least 2 bytes.
            // With CMD 0x05 the checksum covers 2A 05 00, sum 0x2F, giving 0xD1.
            reply = new byte[5];

            int chksm = 3;
            int tempETX = chksm + 1;
            reply[0] = DDA_PROTOCOL_STX;
            reply[1] = lineToSend[1];
            reply[2] = 0;
            reply[chksm] = CalcDDAChecksum(reply);
            reply[tempETX] = DDA_PROTOCOL_ETX;
        }

        /// <summary>
        /// Returns the index of the ETX that closes the frame at the start of readBuffer, or -1
        /// when no complete frame is there yet. It never removes a complete frame. It only discards
        /// leading bytes that cannot start a frame, or the whole buffer when a DDA frame's computed
        /// ETX slot holds another value.
        /// </summary>
        internal int FindResponseEnd(ref List<byte> readBuffer)
        {
            var position = -1;
            
            if (readBuffer.Count > 0)
            {
                var invalidBytes = new List<byte>();
                switch (readBuffer[STX_BYTE])
                {
                    case IC_PROTOCOL_STX_RESPONSE:
                        // IC replies are always 12 bytes, so the ETX can only be at index 11. A
                        // short buffer, or a wrong byte there, returns -1 and leaves the buffer as
                        // it is.
                        if (readBuffer.Count > IC_PROTOCOL_ETX_BYTE && readBuffer[IC_PROTOCOL_ETX_BYTE] == IC_PROTOCOL_ETX)
                        {
                            position = IC_PROTOCOL_ETX_BYTE;
                        }
                        else
                        {
                            DumpToLogFile("Response to IC command detected in read buffer but it is either shorter than the expected {0} bytes, or it does not end with the expected ETX byte: {1}",
                                12, ByteToHex(readBuffer.ToArray()));
                        }
                        break;
                    case DDA_PROTOCOL_STX:
                        // Five bytes are enough to read the CMD byte and, for most commands, to
                        // compute the length from the output formulas. For GET ADC DATA with a
                        // readings status, the count stays -1 until reply[9] has arrived.
                        if (readBuffer.Count >= DDA_PROTOCOL_RESPONSE_MIN_LENGTH)
                        {
                            int parameterOutputCount = GetDDACommandOutputParamCount(readBuffer.ToArray());

                            if (parameterOutputCount != -1)
                            {
                                // The frame is complete once the buffer holds index count+3,
                                // covering STX, CMD, count PARA bytes, checksum and ETX. A
                                // one-byte reply needs 5 bytes with ETX at 4. Bytes after that ETX
                                // are left in place for the next call.
                                if (readBuffer.Count > parameterOutputCount + 3) 
                                {
                                    const int cksm = 3;
                                    if (readBuffer[parameterOutputCount + cksm] == DDA_PROTOCOL_ETX)
                                    {
                                        position = parameterOutputCount + cksm;
                                    }
                                    else
                                    {
                                        DumpToLogFile("Response to DDA command (code: {0}) detected in read buffer, but it does not end with the expected ETX byte: {1}",
                                                      ByteToHex(readBuffer[CMD_BYTE]), ByteToHex(readBuffer.ToArray()));
                                        // A wrong byte at the computed ETX slot discards the
                                        // entire buffer, including any later frames it already
                                        // holds.
                                        invalidBytes.Clear();
                                        invalidBytes = new List<byte>(readBuffer);
                                        readBuffer.Clear();
                                        DumpToLogFile("Invalid bytes removed from read buffer: {0}", ByteToHex(invalidBytes.ToArray()));
                                    }
                                }
                                else
                                {
                                    DumpToLogFile("In response to DDA command (code: {0}), ETX byte expected at position {1} in read buffer, " +
                                                  "but buffer is only of length {2}: {3}",
                                                  ByteToHex(readBuffer[CMD_BYTE]), parameterOutputCount + 4, readBuffer.Count,
                                                  ByteToHex(readBuffer.ToArray()));
                                }
                            }
                            else
                            {
                                DumpToLogFile("Failed to get number of output PARA bytes for DDA command (code: {0}).",
                                              ByteToHex(readBuffer[CMD_BYTE]));
                            }
                        }
                        else
                        {
                            DumpToLogFile("Response to DDA command (code: {0}) is just {1} bytes long, shorter than the expected minimum {2} bytes: {3}",
                                ByteToHex(readBuffer[CMD_BYTE]), readBuffer.Count, DDA_PROTOCOL_RESPONSE_MIN_LENGTH, ByteToHex(readBuffer.ToArray()));
                        }
                        break;
                    default:
                        DumpToLogFile("Read buffer contains STX value {0}, which is not expected in IC or DDA protocol commands",
                           ByteToHex(readBuffer[STX_BYTE]));
                        // If there is remaining data between the end of a response and the start of a new one in the read buffer,
                        // remove it.
                        invalidBytes.Clear();
                        // Drops leading bytes one at a time until an IC reply STX or DDA STX comes
                        // first, then retries. If every byte is dropped, the recursive call sees
                        // an empty buffer and returns -1. The retry always starts on a valid STX
                        // or an empty buffer, so it never re-enters this branch.
                        while (readBuffer.Count > 0 && (readBuffer[STX_BYTE] != IC_PROTOCOL_STX_RESPONSE && readBuffer[STX_BYTE] != DDA_PROTOCOL_STX))
                        {
                            invalidBytes.Add(readBuffer[STX_BYTE]);
                            readBuffer.RemoveRange(0, 1);
                        }
                        DumpToLogFile("Invalid bytes removed from read buffer: {0}", ByteToHex(invalidBytes.ToArray()));
                        return FindResponseEnd(ref readBuffer);
                }
            }
            return position;
        }

        /// <summary>
        /// Encodes named input values into a frame and returns the table's command with RawCommand
        /// set. It returns null when the name is unknown, an input is missing, a value cannot be
        /// placed, or inArgs holds extra names. Matched entries are removed from the caller's
        /// inArgs, so after a successful build that dictionary is empty.
        /// </summary>
        internal FirmwareCommand BuildCommand(string command, Dictionary<string, double> inArgs)
        {
            bool allArgsSet = true;

            // Retrieve the command from the protocol
            FirmwareCommand protocolCommand = GetCommand(command);

            if (protocolCommand != null)
            {
                // IC frames always carry 8 PARA bytes; DDA frames carry as many as the input
                // formulas claim. Every byte starts at 0, so padding slots and unset bits are sent
                // as zero.
                byte[] parameters = protocolCommand.ICProtocol ? new byte[8] : new byte[GetDDACommandInputParamCount(protocolCommand.CommandCode)];

                // Dump command information to log file.
                DumpCommandInfoToLogFile(command, inArgs);

                // Inputs are encoded in table order into the shared parameters array. Order
                // matters for ACF, ACC, DTC and DTL, which combine their value with whatever an
                // earlier input left in parameters[0].
                foreach (KeyValuePair<string, string> pair in protocolCommand.Inputs)
                {
                    // Check whether the input arguments contain a value for the parameter in the protocol command
                    if (inArgs.ContainsKey(pair.Key))
                    {
                        // Retrieve the protocol command method signature and format input argument values accordingly.

                        // Yes, replace raw value with formatted value in byte parameters array.
                        if(SetInputArgument(inArgs[pair.Key], parameters, pair.Value))
                        {
                            // Continue to next input parameter if necessary.
                            inArgs.Remove(pair.Key);
                        }
                        else
                        {
                            // An input that cannot be encoded marks the build as failed, but the
                            // loop goes on to the remaining inputs. A missing input, by contrast,
                            // stops the loop at once.
                            allArgsSet = false;
                            LogToAuditTrailWithServiceLevel("SendCommand error: Failed to set all input arguments for {0} command.", command);
                        }
                    }
                    else
                    {
                        // No, exit loop.
                        allArgsSet = false;
                        LogToAuditTrailWithServiceLevel("SendCommand error: Required \"{0}\" argument for {1} command not supplied.", pair.Key, command);
                        break;
                    }
                }

                // Leftover entries are names the command does not take; only the first of them is
                // reported.
                if (allArgsSet)
                {
                    // Check for extraneous values in inArgs
                    if (inArgs.Count > 0)
                    {
                        allArgsSet = false;
                        LogToAuditTrailWithServiceLevel("SendCommand error: \"{0}\" argument not required for {1} command.",
                                                        inArgs.FirstOrDefault().Key, command);
                    }
                }

                if (allArgsSet)
                {
                    if (!protocolCommand.ICProtocol)
                    {
                        return BuildDaaCommand(protocolCommand, parameters);
                    }
                    return BuildIcCommand(protocolCommand, parameters);
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the reply's framing checks pass and the outputs are present.
        /// outArgs is always a new dictionary, holding whatever was decoded before decoding
        /// stopped.
        /// </summary>
        internal bool ParseCommandResponse(FirmwareCommand cmd, byte[] reply, out Dictionary<string, double> outArgs)
        {
            outArgs = new Dictionary<string, double>();

            bool responseContainedExpectedOutputs = false;
            // The name is found by reverse lookup for log lines and for the optional-output
            // exceptions below. An instance that is not in the table gives an empty name.
            string commandName = GetStringCommand(cmd);
            bool replyDataOK = false;

            if (cmd != null)
            {
                if (reply != null)
                {
                    // The framing check is chosen by the command's stored protocol, not by the
                    // reply's STX byte.
                    replyDataOK = cmd.ICProtocol ? ParseIccCommand(cmd, reply) : ParseDaaCommnad(cmd, reply);
                }

                // The && order matters here. A null reply leaves replyDataOK false, so
                // reply.Length is never read on null.
                if (replyDataOK && reply.Length != 0)
                {
                    responseContainedExpectedOutputs = true;
                    foreach (KeyValuePair<string, string> pair in cmd.Outputs)
                    {
                        // Parse each output parameter in the command reply
                        // Retrieve the protocol command and store value in the outArgs dictionary
                        double outValue;
                        // +Infinity is GetOutputValue's marker for an absent value. The GCW code
                        // also produces it on purpose for a zero warning.
                        outValue = GetOutputValue(reply, pair.Value);
                        if (!double.IsPositiveInfinity(outValue))
                        {
                            outArgs[pair.Key] = outValue;
                        }
                        else
                        {
                            // Some commands have optional outputs
                            if (commandName != "GET ADC DATA" && commandName != "GC_STATUS")
                            {
                                responseContainedExpectedOutputs = false;
                                LogToAuditTrailWithServiceLevel("SendCommand error: {0} output value not present in reply for {1} command.", pair.Value, commandName);
                            }
                            // Decoding stops at the first absent output for every command, so
                            // outputs listed after it are not decoded. For GET ADC DATA and
                            // GC_STATUS the result stays true; for any other command the parse
                            // fails.
                            break;
                        }
                    }

                    // Dump command reply information to log file.
                    DumpCommandReplyInfoToLogFile(commandName, outArgs);
                }
                else
                {
                    DumpToLogFile("SendCommand error: No reply for {0} command.", commandName);
                }
            }
            return responseContainedExpectedOutputs;
        }

        /// <summary>
        /// Reads one decoded output. On a miss it returns false with value -1. GC_STATUS misses are
        /// not audited, because GCW decoding leaves a zero warning code out of outArgs.
        /// </summary>
        internal bool GetOutputValue(string cmdName, Dictionary<string, double> outArgs, string valueName, out double value)
        {
            bool result = true;
            value = -1;
            if (outArgs.ContainsKey(valueName))
            {
                value = outArgs[valueName];
            }
            else
            {
                result = false;
                if (cmdName != "GC_STATUS")
                {
                    LogToAuditTrailWithServiceLevel("{0} command error: illegal request for non-existent \"{1}\" output value.", cmdName, valueName);
                }
            }
            return result;
        }

        /// <summary>
        /// Fills in each protocol input that is not already in inArgs by reading a variable from
        /// the device environment. The variable is named structParent.key, or just the key when
        /// structParent is empty. It keeps going after a miss so every missing variable is logged.
        /// It returns false if any variable was missing or the command is unknown.
        /// </summary>
        internal bool AddMissingInputArguments(IDevice device, string structParent, string command, ref Dictionary<string, double> inArgs)
        {
            bool cmdCreationSuccessful = true;

            // Retrieve the command from the protocol
            FirmwareCommand protocolCommand = GetCommand(command);

            if (protocolCommand != null)
            {
                // Retrieve inputs from protocol command
                // Iterate across inputs from protocol, and try to find each one in the Torrerix environment.
                foreach (var pair in protocolCommand.Inputs)
                {
                    if (!inArgs.ContainsKey(pair.Key))
                    {
                        // An empty structParent means top-level variable names, so "Temp" is
                        // looked up as is. Otherwise "Oven" and "Temp" become "Oven.Temp".
                        string chromName = structParent == string.Empty ? pair.Key : structParent + "." + pair.Key;
                        double value = m_Driver.GetVariableValue(device, chromName);
                        // -1 is the not-found value and is compared after truncation to int. Any
                        // value above -2 and at most -1, such as -1.5, therefore also counts as
                        // missing, and a real value of -1 cannot be supplied this way.
                        if ((int)value != -1)
                        {
                            // Get value from environment and store in dictionary
                            inArgs[pair.Key] = value;
                        }
                        else
                        {
                            cmdCreationSuccessful = false;
                            LogToAuditTrailWithServiceLevel("SendCommand error: \"{0}\" variable needed for {1} command does not exist in {2} environment.",
                                                            chromName, command, device.Name);
                        }
                    }
                }
            }
            else
            {
                cmdCreationSuccessful = false;
                LogToAuditTrailWithServiceLevel("SendCommand error: {0} command not defined in the TRACE 1110 protocol", command);
            }

            return cmdCreationSuccessful;
        }

        /// <summary>
        /// All inputs come from the device environment with no structure prefix. Null means at
        /// least one of them could not be found, or the command is unknown.
        /// </summary>
        internal Dictionary<string, double> BuildCommandWithoutInputValue(IDevice device, string command)
        {
            Dictionary<string, double> inArgs = new Dictionary<string, double>();
            if (AddMissingInputArguments(device, string.Empty, command, ref inArgs))
            {
                return inArgs;
            }
            LogToAuditTrailWithServiceLevel("SendCommand error: {0} command could not be sent.", command);
            return null;
        }

        /// <summary>
        /// An empty valueName means no explicit value is supplied. Otherwise it must be one of the
        /// command's inputs, and it takes precedence over the environment because
        /// AddMissingInputArguments only fills absent keys. If AddMissingInputArguments fails, the
        /// method returns null without a further log line here.
        /// </summary>
        internal Dictionary<string, double> BuildCommandWithInputValue(IDevice device, string structParent, string command, string valueName, double value)
        {
            // Check that the valueName is valid for the command
            if (valueName == string.Empty || InputValueValidForCommand(command, valueName))
            {
                Dictionary<string, double> inArgs = new Dictionary<string, double>();
                if (valueName != string.Empty)
                {
                    // Place supplied key and value pair in dictionary
                    inArgs[valueName] = value;
                }
                if (AddMissingInputArguments(device, structParent, command, ref inArgs))
                {
                    return inArgs;
                }
            }
            else
            {
                LogToAuditTrailWithServiceLevel("SendCommand error: {0} command cannot use supplied \"{1}\" parameter.", command, valueName);
            }
            return null;
        }
        #endregion

        #region Functions to retrieve information out of the command and reply.


        #region IC Protocol specific helpers

        /// <summary>
        /// Parses the response for an IC Protocol command.
        /// </summary>
        /// <param name="cmd">The Firmware command entry.</param>
        /// <param name="reply">The reply from the device.</param>
        /// <returns>Success status</returns>
        private bool ParseIccCommand(FirmwareCommand cmd, byte[] reply)
        {
            // At this point, reply byte at position STX_BYTE indicates a response to a TRACE 1110 IC Protocol command,
            // not a DDA response.

            bool returnValue = false;

            // The TRACE 1110 IC Protocol defines each command to have a reply of 12 bytes
            byte commandByte = cmd?.CommandCode ?? 0;

            // ICBytesAlwaysPresent = 12
            // Check that the acknowledgement is of the right length
            if (reply.Length == 12)
            {
                // Verify that [Byte 0] = 0x04 (STX) and [Byte 11] = 0x03 (ETX)     
                if (reply[STX_BYTE] == IC_PROTOCOL_STX_RESPONSE && reply[IC_PROTOCOL_ETX_BYTE] == IC_PROTOCOL_ETX)
                {
                    // Check for response type byte indicating success acknowledgement

                    if (reply[CMD_BYTE] == IC_PROTOCOL_SUCCESS_ACKNOWLEDGEMENT)
                    {
                        // An IC reply's CMD byte holds the acknowledgement, not the command code,
                        // so the reply cannot be matched to its command. commandByte is used only
                        // in log text.
                        if (IsICCheckSumOK(reply))
                        {
                            returnValue = true;
                        }
                        else
                        {
                            LogToAuditTrailWithServiceLevel("Response to IC command (code: {0}) contains an incorrect checksum value.",
                                                            ByteToHex(commandByte));
                        }
                    }
                    else
                    {
                        // A failure acknowledgement (CMD 0) goes only to the log file, not the
                        // audit trail, and the method returns false.
                        DumpToLogFile("Response to IC command (code: {0}) contains the value {1}, not the success acknowledgement: {2}.",
                            ByteToHex(commandByte), reply[CMD_BYTE],
                            IC_PROTOCOL_SUCCESS_ACKNOWLEDGEMENT);
                    }
                }
                else
                {
                    DumpToLogFile("Response to IC command (code: {0}) does not contain STX byte in position {1} and ETX byte in position {2}.",
                        ByteToHex(commandByte), STX_BYTE,
                        IC_PROTOCOL_ETX_BYTE);
                }
            }
            else
            {
                DumpToLogFile("Response to IC command (code: {0}) is of length {1} bytes, instead of the expected {2} bytes.",
                    ByteToHex(commandByte), reply.Length, 12);
            }

            return returnValue;
        }
        #endregion

        #region DDA Protocol specific helpers

        /// <summary>
        /// Checks a DDA reply in order: length computed from the output formulas, STX and ETX at
        /// their computed positions, the echoed CMD byte against the command code, then the
        /// checksum. The length must match exactly, so a buffer with trailing bytes fails.
        /// </summary>
        private bool ParseDaaCommnad(FirmwareCommand cmd, byte[] reply)
        {
            // At this point, reply byte at position STX_BYTE indicates a reply to a TRACE 700 DDA Protocol command,
            // and not a reply to a TRACE 1110 IC Protocol command.

            bool returnValue = false;

            byte commandByte = cmd?.CommandCode ?? 0;

            // DDAProtocol
            if (reply.Length != 0)
            {
                // Retrieve reply byte count from outputParam
                int numberOfByteInReply = GetDDACommandOutputParamCount(reply);

                // For a count of 1 the ETX must be at index 4 and the reply exactly 5 bytes long.
                if (numberOfByteInReply != -1)
                {
                    // Pos 0 (STX) + Pos 1 (CMD) + Pos 2 (ERR) + Post (numberOfByteInReply) + Post(ETX) - 1
                    int ETXLocation = numberOfByteInReply + 3;

                    // Check that the acknowledgement is of the right length
                    if (reply.Length == ETXLocation + 1)
                    {
                        // Verify that [Byte 0] = 0x2A (STX) and [Byte 5<=n<=57] = 0x3F (ETX)     
                        if ((reply[0] == DDA_PROTOCOL_STX) && (reply[ETXLocation] == DDA_PROTOCOL_ETX))
                        {
                            // Check for response type byte indicating success acknowledgement
                            if (reply[1] == commandByte)
                            {
                                if (IsDDACheckSumOK(reply))
                                {
                                    returnValue = true;
                                }
                                else
                                {
                                    DumpToLogFile("Reply to DDA command (code: {0}) contains an incorrect checksum value.", ByteToHex(commandByte));
                                }
                            }
                            else
                            {
                                // Check if the buffer contains error response array - See DDA communication protocol

                                if (cmd != null && cmd.RawCommand != null)
                                {
                                    // A reply whose CMD byte differs from the command code is read
                                    // as an error frame and classified by reply[2]. The details go
                                    // only to the log file, and only when the command has a
                                    // RawCommand; the result is false either way.
                                    switch (reply[2])
                                    {
                                        case 0x14:
                                            DumpToLogFile("Reply to DDA command (code: {0} CMD value is {1}, PARA1 is {2}: CRC error.", ByteToHex(cmd.RawCommand[CMD_BYTE]), reply[CMD_BYTE], reply[PARA1_BYTE]);
                                            break;
                                        case 0x28:
                                            DumpToLogFile("Reply to DDA command (code: {0} CMD value is {1}, PARA1 is {2}: command error.", ByteToHex(cmd.RawCommand[CMD_BYTE]), reply[CMD_BYTE], reply[PARA1_BYTE]);
                                            break;
                                        case 0x3C:
                                            DumpToLogFile("Reply to DDA command (code: {0} CMD value is {1}, PARA1 is {2}: start byte error.", ByteToHex(cmd.RawCommand[CMD_BYTE]), reply[CMD_BYTE], reply[PARA1_BYTE]);
                                            break;
                                        default:
                                            DumpToLogFile("Reply to DDA command (code: {0} CMD value is {1}, PARA1 is {2}: unknown error.", ByteToHex(cmd.RawCommand[CMD_BYTE]), reply[CMD_BYTE], reply[PARA1_BYTE]);
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            DumpToLogFile("Reply to DDA command (code: {0}) does not contain STX byte in position {1} and ETX byte in position {2} as expected.",
                            ByteToHex(commandByte), STX_BYTE,
                            ETXLocation);
                        }
                    }
                    else
                    {
                        if (cmd != null && cmd.RawCommand != null)
                        {
                            DumpToLogFile("Reply to DDA command (code: {0}) is of length {1} bytes, not the expected {2} bytes.", ByteToHex(cmd.RawCommand[CMD_BYTE]),
                                      reply.Length, ETXLocation + 1);
                        }
                    }
                }
                else
                {
                    LogToAuditTrailWithServiceLevel("Failed to get number of output PARA bytes for DDA command (code: {0}).", ByteToHex(commandByte));
                }
            }
            else
            {
                if (cmd != null && cmd.RawCommand != null)
                {
                    DumpToLogFile("Reply to DDA command (code: {0}) is empty.", ByteToHex(cmd.RawCommand[CMD_BYTE]));
                }
                else
                {
                    DumpToLogFile("Falied to parse response because input parameter firmware command is null.");
                }      
            }
            return returnValue;
        }
        #endregion
        #endregion

        #region Private functions

        #region Functions to build command string

        // ICProtocol
        private FirmwareCommand BuildIcCommand(FirmwareCommand command, byte[] parameters)
        {           
            byte commandByte = command?.CommandCode ?? 0;

            // Lays out the 12-byte query: STX 2, CMD, the 8 parameter bytes at 2 to 9, checksum at
            // 10, ETX 3 at 11. The checksum is computed after the parameters are copied, because
            // CalcICChecksum reads bytes 1 to 9 in place. A parameters array of any other length
            // fails with null.
            if (parameters.Length == 8)
            {
                byte[] buffer = new byte[12];
                buffer[STX_BYTE] = IC_PROTOCOL_STX_QUERY;
                buffer[CMD_BYTE] = commandByte;
                buffer[PARA1_BYTE] = parameters[0];
                buffer[PARA2_BYTE] = parameters[1];
                buffer[PARA3_BYTE] = parameters[2];
                buffer[PARA4_BYTE] = parameters[3];
                buffer[PARA5_BYTE] = parameters[4];
                buffer[PARA6_BYTE] = parameters[5];
                buffer[PARA7_BYTE] = parameters[6];
                buffer[PARA8_BYTE] = parameters[7];
                buffer[IC_PROTOCOL_CRC_BYTE] = CalcICChecksum(buffer);
                buffer[IC_PROTOCOL_ETX_BYTE] = IC_PROTOCOL_ETX;
                // Writes the frame onto the table's shared command instance and returns that same
                // instance.
                command.RawCommand = buffer;
                return command;
            }

            LogToAuditTrailWithServiceLevel("IC command (code: {0}) is of length {1} bytes, instead of the expected {2} bytes.",
                                            ByteToHex(commandByte), parameters.Length, 8);
            return null;
        }

        private FirmwareCommand BuildDaaCommand(FirmwareCommand command, byte[] parameters)
        {

            byte commandByte = command?.CommandCode ?? 0;

            // Determine the number of parameters that the command should have by parsing Inputs
            int cmdParameterCount = GetDDACommandInputParamCount(commandByte);

            // The count is recomputed from the formulas. It must equal the size of the array
            // BuildCommand allocated with the same calculation.
            if (cmdParameterCount != -1)
            {
                // Value of commandParameterCount calculated from substrings - should equal parameters.Length
                // from InputParam array in XML file
                if (parameters.Length == cmdParameterCount)
                {
                    // Calculate command frame length from the substrings as above
                    byte[] buffer = new byte[cmdParameterCount + 4];
                    // The frame is count+4 bytes: STX, CMD, parameters from index 2, checksum at
                    // 2+count, ETX last. With CMD 0x05 and one parameter 0x00, the frame is 2A 05
                    // 00 D1 3F.
                    buffer[0] = DDA_PROTOCOL_STX;
                    buffer[1] = commandByte;
                    for (int x = 0; x < parameters.Length; x++)
                    {
                        buffer[2 + x] = parameters[x];
                    }
                    
                    int chksm = 2 + parameters.Length;
                    int tempETX = chksm + 1;
                    // CalcDDAChecksum stops two bytes before the end. Computing it while the
                    // checksum and ETX slots are still zero therefore gives the same value as on
                    // the finished frame.
                    buffer[chksm] = CalcDDAChecksum(buffer);
                    buffer[tempETX] = DDA_PROTOCOL_ETX;

                    command.RawCommand = buffer;
                    return command;
                }

                LogToAuditTrailWithServiceLevel("DDA command (code: {0}) parameters are {1} bytes long, instead of the expected {2} byres.",
                                                ByteToHex(commandByte), parameters.Length, cmdParameterCount);
            }
            else
            {
                LogToAuditTrailWithServiceLevel("Failed to get number of output PARA bytes for DDA command (code: {0}).", ByteToHex(commandByte));
            }
            return null;
        }

        /// <summary>
        /// Adds slot names 1 up to param1BasedIndex-1 so the lower slots count as present. For
        /// index 3 it adds "1" and "2"; for 1 or less it adds nothing.
        /// </summary>
        private void PadParamsUsed(int param1BasedIndex, ref HashSet<string> parametersUsed)
        {
            if (param1BasedIndex > 1)
            {
                // If the byte in question is not P1, then use up the lower-indexed byte(s)
                // to allow for pointers into the Byte array.
                for (int index = 1; index < param1BasedIndex; index++)
                {
                    parametersUsed.Add(index.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Adds the 1-based PARA slot names, as strings, that an input formula writes. Only the
        /// text before the first '%' matters, and its length chooses the case.
        /// </summary>
        private void AddParamsFromInputFormula(string formula, ref HashSet<string> parametersUsed)
        {
            var parameters = formula.Split(new[] { "%" }, StringSplitOptions.None);

            // Handle byte aligned multibyte values - first character position combination only
            switch (parameters[0].Length)
            {
                // A single digit names the slot itself, so "2" adds "2" and pads "1". A single
                // non-digit character makes int.Parse throw FormatException.
                case 1:
                    // IC protocol: PARA[x]  VALUE
                    // x in [1, 9]
                    // Ignore formula parameters[1]
                    parametersUsed.Add(parameters[0]);
                    // Exceptional cases: if a Command uses PARA2 as input or output, then an empty byte is required at PARA1,
                    // and this isn't captured in the protocol documentation.
                    PadParamsUsed(int.Parse(parameters[0], CultureInfo.InvariantCulture), ref parametersUsed);
                    break;
                case 2:
                    // IC 4-byte Formulas
                    switch (parameters[0])
                    {
                        case @"OT":
                            // ASCII(UINT) of four bytes
                            // IC Protocol: PARA[x]  AaaaBbccccc 
                            // x in [1, 4], Aaaa in [32768, 65535], Bb in [00, 64], Ccccc in [00000, 63999]
                            parametersUsed.Add("1");
                            parametersUsed.Add("2");
                            parametersUsed.Add("3");
                            parametersUsed.Add("4");
                            break;
                        case @"DA":
                            // ASCII in 4 bytes that spans [PARA1, PARA2, PARA3, PARA4]
                            // IC Protocol: PARA[x]  YYYYMMDD; x in [1, 4]
                            parametersUsed.Add("1");
                            parametersUsed.Add("2");
                            parametersUsed.Add("3");
                            parametersUsed.Add("4");
                            break;
                        default:
                            // Nothing to do
                            DumpToLogFile("AddParamsFromInputFormula error: unhandled formula {0}.", parameters[0]);
                            break;
                    }
                    break;
                case 3:
                    // IC Single-Byte Parameter Formulas / Two-Byte Formulas
                    switch (parameters[0])
                    {
                        case @"FRE": 
                        case @"ACF":
                        case @"ACC":
                        case @"DTC":
                        case @"DTL":
                            // UINT in 1 byte
                            // IC Protocol: PARA1  x; x in [1, 5, 10, 25, 50] or x in [30, 60]
                            // AT: Freq, ACF, ACC
                            // DT C, DT L
                            // Ignore:
                            // formula 2 (x)
                            parametersUsed.Add("1");
                            break;
                        // DAM claims slot 3 only, without padding.
                        case @"DAM":
                            parametersUsed.Add("3");
                            break;
                        case @"BKF":
                            // UINT in 2 bytes
                            // IC Protocol: PARA3  x - 2^15; x in [0, 65535]
                            // Ignore:
                            // formula 2 (x)
                            // PARA5  b; b in [0, 1]
                            parametersUsed.Add("3");
                            parametersUsed.Add("4");
                            parametersUsed.Add("5");
                            break;
                        default:
                            // Nothing to do
                            DumpToLogFile("AddParamsFromInputFormula error: unhandled formula {0}.", parameters[0]);
                            break;
                    }
                    break;
                case 4:
                case 5: // LH:/ Two-byte aligned multibyte values with Left (i.e. low, in other words) Hand aligned bits.
                    // LH:n claims slots n and n+1 plus padding below n, so LH:3 gives {1, 2, 3,
                    // 4}. Lengths 4 and 5 allow a one- or two-digit n. A non-numeric n makes
                    // int.Parse throw; any prefix other than LH: is only logged.
                    if (parameters[0].Substring(0, 3) == @"LH:")
                    {
                        int param1BasedIndex = int.Parse(parameters[0].Substring(3, parameters[0].Length - 3), CultureInfo.InvariantCulture);
                        int param1BasedSecondIndex = param1BasedIndex + 1;
                        parametersUsed.Add(param1BasedIndex.ToString(CultureInfo.InvariantCulture));
                        parametersUsed.Add(param1BasedSecondIndex.ToString(CultureInfo.InvariantCulture));

                        // Handle bug where some Commands define two-byte values in Params which are not in consecutive locations.
                        PadParamsUsed(param1BasedIndex, ref parametersUsed); 
                    }
                    else
                    {
                        // Nothing to do
                        DumpToLogFile("AddParamsFromInputFormula error: unhandled formula {0}.", parameters[0]);
                    }
                    break;
                default:
                    // Nothing to do
                    DumpToLogFile("AddParamsFromInputFormula error: unhandled formula {0} of length {1}.", parameters[0], parameters[0].Length);
                    break;
            }
        }

        /// <summary>
        /// Output counterpart of AddParamsFromInputFormula, used to size DDA replies. Beyond the
        /// input cases, it also handles the three-letter status codes and the three-byte DT: form.
        /// </summary>
        private void AddParamsFromOutputFormula(string formula, ref HashSet<string> parametersUsed)
        {
            var parameters = formula.Split(new[] { "%" }, StringSplitOptions.None);

            switch (parameters[0].Length)
            {
                case 1:
                    // IC protocol: PARA[x]  VALUE
                    // x in [1, 9]
                    // Ignore formula parameters[1]
                    parametersUsed.Add(parameters[0]);
                    // Exceptional cases: if a Command uses PARA2 as input or output, then an empty byte is required at PARA1,
                    // and this isn't captured in the protocol documentation.
                    PadParamsUsed(int.Parse(parameters[0], CultureInfo.InvariantCulture), ref parametersUsed);
                    break;
                case 2: // IC 4-byte Formulas
                    switch (parameters[0])
                    {
                        case @"OT":
                            // ASCII(UINT) of four bytes
                            // IC Protocol: PARA[x]  AaaaBbccccc 
                            // x in [1, 4], Aaaa in [32768, 65535], Bb in [00, 64], Ccccc in [00000, 63999]
                            parametersUsed.Add("1");
                            parametersUsed.Add("2");
                            parametersUsed.Add("3");
                            parametersUsed.Add("4");
                            break;
                        case @"DA":
                            // ASCII in 4 bytes that spans [PARA1, PARA2, PARA3, PARA4]
                            // IC Protocol: PARA[x]  YYYYMMDD; x in [1, 4]
                            parametersUsed.Add("1");
                            parametersUsed.Add("2");
                            parametersUsed.Add("3");
                            parametersUsed.Add("4");
                            break;
                        default:
                            // Nothing to do
                            DumpToLogFile("AddParamsFromOutputFormula error: unhandled formula {0}.", parameters[0]);
                            break;
                    }
                    break;
                case 3: // ID? / ADC / etc
                    // For length 3 the substring is the whole formula head, so each case is
                    // matched on its full text.
                    switch (parameters[0].Substring(0, 3))
                    {
                        case @"ID?":
                        case @"IDT":
                        case @"IDP":
                            // ID?, IDT and IDP are all read from PARA3.
                            parametersUsed.Add("3");
                            PadParamsUsed(3, ref parametersUsed);
                            break;
                        case @"BKF":
                            // Note earlier in the same document: "Applicable only if a SP10 is present".
                            // UINT in 2 bytes
                            // IC Protocol: PARA3  x - 2^15; x in [0, 65535]
                            // PARA5  b; b in [0, 1]
                            parametersUsed.Add("3");
                            parametersUsed.Add("4");
                            parametersUsed.Add("5");
                            PadParamsUsed(3, ref parametersUsed);
                            break;
                        // These status codes all decode reply[2], the PARA1 byte of a DDA reply,
                        // so each of them claims slot 1.
                        case @"ADC": // GET ADC DATA; Complex byte-field return format.
                        case @"ADR":
                        case @"STC":
                        case @"STR":
                        case @"LVC":
                        case @"LVR":
                        case @"DAC":
                        case @"DAR":
                            parametersUsed.Add("1");
                            break;
                        default:
                            // Nothing to do
                            DumpToLogFile("AddParamsFromOutputFormula error: unhandled formula {0}.", parameters[0]);
                            break;
                    }
                    break;
                case 4:
                case 5: // Two-byte aligned multibyte values.
                    switch (parameters[0].Substring(0, 3))
                    {
                        case @"LH:":
                            // Two-byte aligned multibyte values with Left (i.e. low, in other words) Hand aligned bits.

                            // IC Protocol: PARA(LH:y)  ccccccccccb 
                            // y in [0, 1, 2, 3, 4, 5, 9, 11, 13, 14, 15, 17, 23, 25, 27, 29, 31, 33, 35, 37, 39, 41, 43, 45, 47, 49, 51, 53, 54, 55, 57, 59, 61, 63, 65, 67, 69, 71, 73, 75, 77, 79, 81, 83, 85, 87, 89, 91, 93, 95, 97, 99, 101, 103, 105, 107]
                            // b in [0, 1], c in [00000000000, 11010111111]
                            var param1BasedIndex = int.Parse(parameters[0].Substring(3, parameters[0].Length - 3), CultureInfo.InvariantCulture);
                            var param1BasedSecondIndex = param1BasedIndex + 1;
                            parametersUsed.Add(param1BasedIndex.ToString(CultureInfo.InvariantCulture));
                            parametersUsed.Add(param1BasedSecondIndex.ToString(CultureInfo.InvariantCulture));

                            // Handle bug where some Commands define two-byte values in Params which are not in consecutive locations.
                            PadParamsUsed(param1BasedIndex, ref parametersUsed); 
                            break;

                        // DT:n claims n, n+1 and n+2 plus padding, matching the three-byte read in
                        // GetOutputValue; DT:2 gives {1, 2, 3, 4}.
                        case @"DT:":
                            // Three-byte aligned multibyte values with Left (i.e. low, in other words) Hand aligned bits.

                            // IC Protocol: Protocol: PARA % LH: y % cccccccccccc 
                            // y in [13, 56, 86]
                            // c in [000000000000, 400011427865]
                            // Include y (parametersUsed[0]) and the following parameters[1] and parameters[2] in the parametersUsed hashset.
                            var parati = int.Parse(parameters[0].Substring(3, parameters[0].Length - 3), CultureInfo.InvariantCulture);
                            var parati2 = parati + 1;
                            var parati3 = parati2 + 1;
                            parametersUsed.Add(parati.ToString(CultureInfo.InvariantCulture));
                            parametersUsed.Add(parati2.ToString(CultureInfo.InvariantCulture));
                            parametersUsed.Add(parati3.ToString(CultureInfo.InvariantCulture));

                            // Handle bug where some Commands define two-byte values in Params which are not in consecutive locations.
                            PadParamsUsed(parati, ref parametersUsed);
                            break;
                        default:
                            // Nothing to do
                            DumpToLogFile("AddParamsFromOutputFormula error: unhandled formula {0}.", parameters[0]);
                            break;
                    }
                    break;
                default:
                    // Nothing to do
                    DumpToLogFile("AddParamsFromOutputFormula error: unhandled formula {0} of length {1}.", parameters[0], parameters[0].Length);
                    break;
            }
        }

        // Look through protocol for command with DDA STX value and specified command code.
        private FirmwareCommand FindCommandInDDAProtocol(byte commandCode)
        {
            // Scans the table in dictionary order for the first DDA entry with this code. When
            // none matches, the result is the new FirmwareCommand created here, not null.
            var protocolCommand = new FirmwareCommand();  
            foreach (KeyValuePair<string, FirmwareCommand> commandListItem in m_TRACE1110Protocol)
            {
                if ((commandListItem.Value.ICProtocol == false) && (commandListItem.Value.CommandCode == commandCode))
                {
                    protocolCommand = commandListItem.Value;
                    break;
                }
            }
            return protocolCommand;
        }

        private bool IsDDACommandValid(byte[] command)
        {
            // Follows the same chain as the IC check, but the length comes from the input
            // formulas. ETX must sit at count+3, the frame must be exactly count+4 bytes, and the
            // whole frame must be 5 to 57 bytes.
            bool commandValid = false;

            // Determine a valid command length range from the Protocol XML
            if (command.Length >= DDA_PROTOCOL_RESPONSE_MIN_LENGTH && command.Length <= DDA_PROTOCOL_RESPONSE_MAX_LENGTH)
            {
                // The CMD byte drives the length calculation, so it is used before the range check
                // below.
                int parameterInputCount = GetDDACommandInputParamCount(command[1]);

                if (parameterInputCount != -1)
                {
                    // To locate the ETX byte within the command byte array, we need +3 bytes
                    // for STX = 0x2A, CMD and the checksum after the PARA bytes.
                    const int cs = 3;
                    int ETXLocation = parameterInputCount + cs;
                    if (command.Length == ETXLocation + 1)
                    {
                        // Verify that [Byte 0] = 0x2A (STX) and [Byte 5<=n<=57] = 0x3F (ETX)     
                        if (command[STX_BYTE] == DDA_PROTOCOL_STX && command[ETXLocation] == DDA_PROTOCOL_ETX)
                        {
                            // Verify that [Byte 1] (CMD) is within the range of allowable CMD values
                            if (command[CMD_BYTE] >= m_MinDDACommandCode && command[CMD_BYTE] <= m_MaxDDACommandCode)
                            {
                                // The DDA checksum rule is the same in both directions, so the
                                // reply checker is reused for outgoing frames.
                                if (IsDDACheckSumOK(command))
                                {
                                    commandValid = true;
                                }
                                else
                                {
                                    LogToAuditTrailWithServiceLevel("DDA command (code: {0}) checksum value is incorrect.", ByteToHex(command[1]));
                                }
                            }
                            else
                            {
                                LogToAuditTrailWithServiceLevel("DDA command (code: {0}) does not lie within the valid command code range: {1} - {2}.",
                                                                ByteToHex(command[1]), m_MinDDACommandCode, m_MaxDDACommandCode);
                            }
                        }
                        else
                        {
                            LogToAuditTrailWithServiceLevel("DDA command (code: {0}) does not contain STX byte at position {1} and ETX byte at position {2}.",
                                                            ByteToHex(command[1]), STX_BYTE, ETXLocation);
                        }
                    }
                    else
                    {
                        LogToAuditTrailWithServiceLevel("DDA command (code: {0}) is of length {1} bytes, instead of the expected {2} bytes.",
                            ByteToHex(command[1]), command.Length, ETXLocation + 1);
                    }
                }
                else
                {
                    LogToAuditTrailWithServiceLevel("Failed to get number of input PARA bytes for DDA command (code: {0}).", ByteToHex(command[1]));
                }
            }
            else
            {
                LogToAuditTrailWithServiceLevel("DDA command length is not within the valid range: {0} - {1}.",
                    DDA_PROTOCOL_RESPONSE_MIN_LENGTH, DDA_PROTOCOL_RESPONSE_MAX_LENGTH);
            }

            return commandValid;
        }

        /// <summary>
        /// Encodes one input value in two steps. First the part after '%' converts the value: a
        /// number multiplies it, a code maps an enum or unit. Then the part before '%' decides
        /// which byte or bytes receive the truncated integer. It returns false only when the second
        /// step cannot place the value; conversion problems are logged and the value passes on
        /// unchanged.
        /// </summary>
        internal bool SetInputArgument(double paramValue, byte[] parameters, string formula)
        {
            bool result = true;

            var formulaParts = formula.Split(new[] { "%" }, StringSplitOptions.None);

            // Convert units from Torrerix to DDA
            if (formulaParts.Length == 2)
            {
                var formulaPart2 = formulaParts[1];
                double conversionFactor;
                // A factor that does not parse becomes +Infinity, which sends control to the named
                // codes. For example, "LH:3%10" with 25.5 gives 255, while "1%FLA" goes to the FLA
                // case.
                if (!double.TryParse(formulaPart2, NumberStyles.Float, CultureInfo.InvariantCulture, out conversionFactor))
                {
                    conversionFactor = double.PositiveInfinity;
                }
                if (!double.IsPositiveInfinity(conversionFactor))
                {
                    paramValue *= conversionFactor;
                }
                else
                {
                    switch (formulaPart2)
                    {
                        // Inputs are only integers, GCWarnings are just to inform, but we don't care if it is already shown.
                        case @"GCW":
                            // Ignore - Integer
                            break;
                        case @"SIG":
                            // Reinterprets a signed 16-bit value as unsigned: -5 becomes 65531,
                            // which the LH case then writes as FB FF.
                            paramValue = (ushort)(short)paramValue;
                            break;
                        case @"P10":
                            // Sends the decimal exponent, so 1000 becomes 3; GetOutputValue
                            // reverses it with a power of ten. A value between powers of ten is
                            // truncated later by the int cast, so 500 (about 2.7) is sent as 2.
                            paramValue = Math.Log10(paramValue);
                            break;
                        case @"IGT":
                            // The double is cast to int before the enum cast, so a fractional
                            // value truncates. An unmapped gas type is logged and sent as its raw
                            // driver-side number.
                            GasType injectorGasType = (GasType)(int)paramValue;

                            switch (injectorGasType)
                            {
                                case GasType.Helium:
                                    paramValue = (int)FirmwareInjGasType.Helium;
                                    break;
                                case GasType.Hydrogen:
                                    paramValue = (int)FirmwareInjGasType.Hydrogen;
                                    break;
                                case GasType.Nitrogen:
                                    paramValue = (int)FirmwareInjGasType.Nitrogen;
                                    break;
                                case GasType.Argon:
                                    paramValue = (int)FirmwareInjGasType.Argon;
                                    break;
                                default:
                                    DumpToLogFile("Error converting injector gas type {0}.", injectorGasType);
                                    break;
                            }
                            break;
                        case @"PRE":
                            // Maps bar, psi and kPa to the firmware codes 0, 1 and 2; any other
                            // unit is logged and sent as its raw number.
                            PhysUnitEnum pressureUnitType = (PhysUnitEnum)(int)paramValue;
                            switch (pressureUnitType)
                            {
                                case PhysUnitEnum.bar:
                                    paramValue = (int)FirmwarePressureUnitType.bar;
                                    break;
                                case PhysUnitEnum.psi:
                                    paramValue = (int)FirmwarePressureUnitType.psi;
                                    break;
                                case PhysUnitEnum.kPa:
                                    paramValue = (int)FirmwarePressureUnitType.kPa;
                                    break;
                                default:
                                    DumpToLogFile("Error converting pressure unit type {0}.", pressureUnitType);
                                    break;
                            }
                            break;
                        case @"INM":
                            PtvMode injectionMode = (PtvMode)(int)paramValue;
                            switch (injectionMode)
                            {
                                case PtvMode.Splitless:
                                    paramValue = (int)FirmwareSplitMode.Splitless;
                                    break;
                                case PtvMode.Split:
                                    paramValue = (int)FirmwareSplitMode.Split;
                                    break;
                                case PtvMode.SolventSplit:
                                    paramValue = (int)FirmwareSplitMode.SolventSplit;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware split mode type {0}.", injectionMode);
                                    break;
                            }
                            break;
                        case @"EGT":
                            GasType detectorGasType = (GasType)(int)paramValue;
                            switch (detectorGasType)
                            {
                                case GasType.Air:
                                    paramValue = (int)FirmwareDetGasType.Air;
                                    break;
                                case GasType.Nitrogen:
                                    paramValue = (int)FirmwareDetGasType.Nitrogen;
                                    break;
                                case GasType.Hydrogen:
                                    paramValue = (int)FirmwareDetGasType.Hydrogen;
                                    break;
                                case GasType.Helium:
                                    paramValue = (int)FirmwareDetGasType.Helium;
                                    break;
                                case GasType.Argon:
                                    paramValue = (int)FirmwareDetGasType.Argon;
                                    break;
                                case GasType.ArCH4:
                                    paramValue = (int)FirmwareDetGasType.ArCH4;
                                    break;
                                default:
                                    DumpToLogFile("Error converting detector gas type {0}.", detectorGasType);
                                    break;
                            }
                            break;
                        case @"FLA":
                            // A flag of 0 becomes 2 (FlameOff) and 1 stays 1; any other value is
                            // logged and sent unchanged.
                            switch ((int)paramValue)
                            {
                                case 0:
                                    paramValue = (int)FirmwareFlameStatus.FlameOff;
                                    break;
                                case 1:
                                    paramValue = (int)FirmwareFlameStatus.FlameOn;
                                    break;
                                default:
                                    DumpToLogFile("Error converting flame status {0}.", paramValue);
                                    break;
                            }
                            break;
                        case @"GCS":
                            // Maps each GCState to the same-named firmware state. Error has no
                            // counterpart, so it is logged and 5 is sent.
                            switch ((GCState)(int)paramValue)
                            {
                                case GCState.Cooling:
                                    paramValue = (int)FirmwareGCState.Cooling;
                                    break;
                                case GCState.PreReady:
                                    paramValue = (int)FirmwareGCState.PreReady;
                                    break;
                                case GCState.Ready:
                                    paramValue = (int)FirmwareGCState.Ready;
                                    break;
                                case GCState.Running:
                                    paramValue = (int)FirmwareGCState.Running;
                                    break;
                                case GCState.Waiting:
                                    paramValue = (int)FirmwareGCState.Waiting;
                                    break;
                                default:
                                    DumpToLogFile("Error converting GCState {0} to FirmwareGCState.", (GCState)(int)paramValue);
                                    break;
                            }
                            break;
                        case @"PRS":
                            // Converts from the configured pressure unit to bar and multiplies by
                            // 1000, so a value that converts to 2.5 bar is sent as 2500.
                            // m_Driver.Config must be a GcConfig, or the cast throws
                            // InvalidCastException.
                            paramValue = UnitConversionEx.PhysUnitConvert(
                                                            ((GcConfig)m_Driver.Config).SelectedPressureUnit, // kPa
                                                            PhysUnitEnum.bar, // Unit used by the Communication Processor
                                                            paramValue) * 1000;
                            break;
                        // Handle error conversion
                        default:
                            LogToAuditTrailWithServiceLevel("SetInputArgument: formula part 2 {0} cannot be handled for an input argument.", formulaPart2);
                            break;
                    }
                }
            }

            // Truncates toward zero once for every slot case, so 2.9 becomes 2 and -2.9 becomes
            // -2.
            int param = (int)paramValue;

            switch (formulaParts[0].Length)
            {
                case 1:
                    // A single digit n writes the low 8 bits into parameters[n-1]: "2" with 300
                    // stores 44 in parameters[1].
                    parameters[int.Parse(formulaParts[0], CultureInfo.InvariantCulture) - 1] = (byte)param;
                    break;
                case 2:
                    switch (formulaParts[0])
                    {
                        case @"OT":
                        case @"DA": // DD/MM/YY
                            // Copy directly into the parameters array
                            Array.Copy(BitConverter.GetBytes(param), parameters, 4);
                            break;
                        default:
                            result = false;
                            LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot be handled for an input argument.", formulaParts[0]);
                            break;
                    }
                    break;
                case 3:
                    switch (formulaParts[0])
                    {
                        case @"FRE":
                            // FID frequency setting 
                            switch (param)
                            {
                                // Only the listed frequencies are accepted, each stored as its own
                                // value; any other value fails the build.
                                case 1:
                                    parameters[0] = 1;
                                    break;
                                case 2:
                                    parameters[0] = 2;
                                    break;
                                case 5:
                                    parameters[0] = 5;
                                    break;
                                case 10:
                                    parameters[0] = 10;
                                    break;
                                case 25:
                                    parameters[0] = 25;
                                    break;
                                case 50:
                                    parameters[0] = 50;
                                    break;
                                // "Some SFIDs (V2010 onwards) support frequency/time mode where the
                                // time for frequency updation can be specified."
                                case 30:
                                    parameters[0] = 30;
                                    break;
                                case 60:
                                    parameters[0] = 60;
                                    break;
                                default:
                                    result = false;
                                    LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot handle input parameter value {1}.", formulaParts[0], param);
                                    break;
                            }
                            break;
                        case @"ACF":
                            // setAT1_AT2 on FID prior to V2010 7-14 has the capability to set the frequency in the mantissa and sampling rate
                            // using the exponent. Result: "Exponent" 0-9 and "Mantissa" 1-5, 10, 25, 50.
                            // For other detectors, "AT1(2) / AT2(4)", where AT1 BITS_0_3 - Pulse length of the heater (digital output)
                            // AT2 BITS_4_7 - Pulse frequency of the heater in Hz
                            // "Some SFIDs (V2010 onwards) support frequency/time mode where the
                            //time for frequency updation can be specified."
                            if (param == 50 || param == 60)
                            {
                                // The arithmetic is decimal: the units digit already in
                                // parameters[0] is kept and 50 or 60 is added. Because ACC keeps
                                // the tens instead, the order does not matter: ACF 50 then ACC 2
                                // gives 50 then 52, and ACC 2 then ACF 50 gives 2 then 52.
                                parameters[0] = (byte)(param + (parameters[0] % 10)); // Keep lower 4 bits.
                            }
                            else
                            {
                                result = false;
                                LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot handle input parameter value {1}.",
                                                                formulaParts[0], param);
                            }
                            break;
                        case @"ACC":
                            if (param >= 0 && param <= 2)
                            {
                                // A value from 0 to 2 replaces the units digit and keeps
                                // everything above it, so 57 with ACC 1 becomes 51.
                                parameters[0] = (byte)(param + ((parameters[0] / 10)) * 10); // Keeps upper 4 bits.
                            }
                            else
                            {
                                result = false;
                                LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot handle input parameter value {1}.",
                                                                formulaParts[0], param);
                            }
                            break;
                        case @"DTC":
                            if (param >= 0 && param <= 2)
                            {
                                // Uses the same tens-keeping step as ACC. If the combination is
                                // 32, for example tens 3 from DTL with units 2, it becomes 47.
                                parameters[0] = (byte)(param + ((parameters[0] / 10)) * 10); // Keeps upper 4 bits.
                                if (parameters[0] == 32) //Is the value changed to the next supported value
                                {
                                    parameters[0] = 47;//set to next supported Value
                                }
                            }
                            else
                            {
                                result = false;
                                LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot handle input parameter value {1}.",
                                                                formulaParts[0], param);
                            }
                            break;
                        case @"DTL":
                            if (param >= 0 && param <= 1)
                            {
                                // Sets the tens to 0 or 30 and keeps the units digit. DTL 1 after
                                // DTC 2 gives 30 + 2 = 32, which becomes 47; DTL 0 after DTC 2
                                // gives 2.
                                parameters[0] = (byte)((param) * 30 + (parameters[0] % 10)); // Keeps lower 4 bits.
                                if (parameters[0] == 32) //Is the value changed to an unsupported value?
                                {
                                    parameters[0] = 47; //set to next supported Value
                                }
                            }
                            else
                            {
                                result = false;
                                LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot handle input parameter value {1}.",
                                                                formulaParts[0], param);
                            }
                            break;
                        case @"DAM":
                            // Always has the value 65 i.e. 01000 001
                            parameters[2] = 65;
                            break;
                        case @"BKF":
                            // Result: b in [0, 1], x in [-2^15 - (2^15 - 1)]
                            // Also see GetOutputValue() & x - 2^15
                            Array.Copy(BitConverter.GetBytes((short)Math.Abs(param)), 0, parameters, 2, 2);
                            parameters[4] = (byte)(param < 0 ? 0 : 1);
                            break;
                        default:
                            result = false;
                            LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot be handled for an input argument.", formulaParts[0]);
                            break;
                    }
                    break;
                case 4:
                case 5:
                    // Two-byte aligned multibyte values.
                    switch (formulaParts[0].Substring(0, 3))
                    {
                        case @"LH:":
                            // Example: CmdCode 0E Response: 2A 0E 00 01 60 00 D6 3F.
                            //  Two-byte aligned multibyte values with Left (i.e. low, in other words) Hand aligned bits.
                            //  IC Protocol: PARA(LH:y)  ccccccccccb 
                            //  y in [0, 1, 2, 3, 4, 5, 9, 11, 13, 14, 15, 17, 23, 25, 27, 29, 31, 33, 35, 37, 39, 41, 43, 45, 47, 49, 51, 53, 54, 55, 57, 59, 61, 63, 65, 67, 69, 71, 73, 75, 77, 79, 81, 83, 85, 87, 89, 91, 93, 95, 97, 99, 101, 103, 105, 107]
                            //  b in [0, 1], c in [00000000000, 11010111111]
                            const int commandsAreBasedOnOneBaseNotZeroBase = 1;
                            // LH:n writes the low byte to parameters[n-1] and the high byte to
                            // parameters[n], so LH:3 with 300 stores 44 and 1 in parameters[2] and
                            // [3]. Negative values need SIG first: -5 without it gives FB 00, with
                            // it FB FF.
                            var paramIndex = int.Parse(formulaParts[0].Substring(3, formulaParts[0].Length - 3), CultureInfo.InvariantCulture) - commandsAreBasedOnOneBaseNotZeroBase;
                            var paramIndex2 = paramIndex + 1;
                            parameters[paramIndex] = (byte)(param % 256);
                            parameters[paramIndex2] = (byte)(param / 256);
                            break;
                        default:
                            result = false;
                            LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} cannot be handled for an input argument.", formulaParts[0]);
                            break;
                    }
                    break;
                default:
                    result = false;
                    LogToAuditTrailWithServiceLevel("SetInputArgument: formula {0} of length {1} cannot be handled for an input argument.",
                                                    formulaParts[0], formulaParts[0].Length);
                    break;
            }
            return result;
        }
        #region For mapping between ExpertPro Enumerations and Torrerix Enumerations

        /// <summary>
        /// Returns the AuxTypeEnum value as an int, or -1 for None and for codes with no named
        /// member. EPC and plain variants of the same injector map to the same type.
        /// </summary>
        private int GetTorrerixInjectorTypeFromFirmwareInjectorType(FirmwareInjectorType injValue)
        {
            int injMapValue;
            switch (injValue)
            {
                case FirmwareInjectorType.None:
                    injMapValue = -1;
                    break;
                case FirmwareInjectorType.SPACK:
                case FirmwareInjectorType.SPACK_EPC:
                    injMapValue = (int)AuxTypeEnum.PTVSpack;
                    break;
                case FirmwareInjectorType.CAP_EPC:
                case FirmwareInjectorType.CAP:
                    injMapValue = (int)AuxTypeEnum.PTVCap;
                    break;
                case FirmwareInjectorType.PTV_EPC:
                    injMapValue = (int)AuxTypeEnum.PTV;
                    break;
                case FirmwareInjectorType.VALVEOVEN:
                case FirmwareInjectorType.VALVEOVEN_EPC:
                    injMapValue = (int)AuxTypeEnum.ValveOven;
                    break;
                default:
                    injMapValue = -1;
                    break;
            }
            return injMapValue;
        }

        /// <summary>
        /// Returns the AuxTypeEnum value as an int, or -1 for None and unnamed codes. EPC and plain
        /// variants of a detector collapse to one type; DID and MS have a single variant each.
        /// </summary>
        private int GetTorrerixDetectorTypeFromFirmwareDetectorType(FirmwareDetectorType detValue)
        {
            int detMapValue;
            switch (detValue)
            {
                case FirmwareDetectorType.None:
                    detMapValue = -1;
                    break;
                case FirmwareDetectorType.SFID_EPC:
                case FirmwareDetectorType.SFID:
                    detMapValue = (int)AuxTypeEnum.FID;
                    break;

                case FirmwareDetectorType.TCD_EPC:
                case FirmwareDetectorType.TCD:
                    detMapValue = (int)AuxTypeEnum.TCD;
                    break;
                case FirmwareDetectorType.ECD_EPC:
                case FirmwareDetectorType.ECD:
                    detMapValue = (int)AuxTypeEnum.ECD;
                    break;
                case FirmwareDetectorType.NPD_EPC:
                case FirmwareDetectorType.NPD:
                    detMapValue = (int)AuxTypeEnum.NPD;
                    break;
                case FirmwareDetectorType.FPD_EPC:
                case FirmwareDetectorType.FPD:
                    detMapValue = (int)AuxTypeEnum.FPD;
                    break;
                case FirmwareDetectorType.METHZER_EPC:
                case FirmwareDetectorType.METHZER:
                    detMapValue = (int)AuxTypeEnum.METHANISER;
                    break;
                case FirmwareDetectorType.DID:
                    detMapValue = (int)AuxTypeEnum.DID;
                    break;
                case FirmwareDetectorType.PID_EPC:
                case FirmwareDetectorType.PID:
                    detMapValue = (int)AuxTypeEnum.PID;
                    break;
                case FirmwareDetectorType.MS:
                    detMapValue = (int)AuxTypeEnum.MS;
                    break;
                default:
                    detMapValue = -1; // No match
                    break;
            }
            return detMapValue;
        }
        #endregion
        #region Functions to parse command outputs.

        /// <summary>
        /// Decodes one output using the same formula shape as the inputs. The part before '%'
        /// selects the byte or bytes and how to combine them; the optional part after it rescales
        /// or maps the number. +Infinity is the starting value and means the output is absent.
        /// </summary>
        private double GetOutputValue(byte[] reply, string formula)
        {
            var result = double.PositiveInfinity;

            var formulaParts = formula.Split(new[] { "%" }, StringSplitOptions.None);

            switch (formulaParts[0].Length)
            {
                case 1:
                    // Hard-coded 1-based index access for output protocol param
                    int suppressStart = 1;
                    // Digit n reads reply[n+1], because PARA1 sits at index 2 in both framings, so
                    // "1" reads reply[2]. A reply too short for that index leaves +Infinity.
                    if ((1 + int.Parse(formulaParts[0], CultureInfo.InvariantCulture)) < reply.Length)
                    {
                        result = reply[suppressStart + int.Parse(formulaParts[0], CultureInfo.InvariantCulture)];
                    }
                    break;
                case 2:
                    switch (formulaParts[0])
                    {
                        case @"OT":
                            // Calculate using bit manipulation
                            int output4 = reply[2];
                            var output3 = reply[3] << 8;
                            var output2 = output4 | output3;
                            output3 = (reply[4]) << 16;
                            output4 = output2 | output3;
                            output3 = (reply[5]) << 24;
                            result = output4 | output3;
                            break;
                        case @"DA":
                            // Clock date - DD/MM/YY
                            result = reply[2] + (reply[3] << 8) + (reply[4] << 16) + (reply[5] << 24);
                            break;
                        default:
                            LogToAuditTrailWithServiceLevel("GetOutputValue: formula part 1 {0} cannot be handled for an output value.", formulaParts[0]);
                            break;
                    }
                    break;
                case 3:
                    int output;
                    switch (formulaParts[0])
                    {
                        case @"ID?":
                            // Bit 3 of PARA3
                            output = reply[4];
                            output &= 15; // 0000 1111
                            output &= 8;
                            output >>= 3;
                            result = output;
                            break;
                        case @"IDT":
                            // Bit 3 of PARA3 selects injector or detector; the upper 4 bits hold the type.
                            int idBit = (reply[4] & 8) >> 3;
                            output = reply[4];
                            output &= 240; // 1111 0000
                            output >>= 4;

                            int torrerixType;

                            if (idBit == 1)
                            {
                                FirmwareInjectorType injType = (FirmwareInjectorType)output;
                                torrerixType = GetTorrerixInjectorTypeFromFirmwareInjectorType(injType);
                                if (torrerixType != int.MaxValue)
                                {
                                    result = torrerixType;
                                }
                            }
                            else
                            {
                                FirmwareDetectorType detType = (FirmwareDetectorType)output;
                                torrerixType = GetTorrerixDetectorTypeFromFirmwareDetectorType(detType);
                                if (torrerixType != int.MaxValue)
                                {
                                    result = torrerixType;
                                }
                            }
                            break;
                        case @"IDP":
                            // 0xFF means the value was not sent and gives 0. Otherwise the result
                            // is the low three bits plus one, in the range 1 to 8: 0x0B gives 3 +
                            // 1 = 4.
                            output = reply[4];

                            // IC Protocol: PARA  x - 1; x in [0, 7]
                            // Not sent if PARA8 = 0xFF (i.e. 11111111).
                            if (output != 0xFF)
                            {
                                output &= 15; // 0000 1111
                                output &= 7;
                                output += 1;
                                result = output;
                            }
                            else
                            {
                                result = 0;
                            }
                            break;
                        case @"ADC":
                            // ADC and ADR read the same status byte two ways. ADC gives the index
                            // 0 to 2 from either 0x00 to 0x02 or 0x0A to 0x0C. ADR gives 1 for the
                            // 0x00 group and 0 for the 0x0A group. An unrecognised byte is audited
                            // and leaves +Infinity.
                            var adrResult = reply[2];
                            switch (adrResult)
                            {
                                case 0x00:
                                case 0x0A:
                                    result = 0;
                                    break;
                                case 0x01:
                                case 0x0B:
                                    result = 1;
                                    break;
                                case 0x02:
                                case 0x0C:
                                    result = 2;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from GET ADC STATUS command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"ADR":
                            var adaResult = reply[2];
                            switch (adaResult)
                            {
                                case 0x00:
                                case 0x01:
                                case 0x02:
                                    result = 1;
                                    break;
                                case 0x0A:
                                case 0x0B:
                                case 0x0C:
                                    result = 0;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from GET ADC STATUS command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"STC":
                            // START ACQUISITION / SET SYNCHRO START command
                            var stcResult = reply[2];
                            switch (stcResult)
                            {
                                case 0x00:
                                case 0x0A:
                                    result = 0;
                                    break;
                                case 0x01:
                                case 0x0B:
                                    result = 1;
                                    break;
                                case 0x02:
                                case 0x0C:
                                    result = 2;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from START ACQUISITION / SET SYNCHRO START command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"STR":
                            // START ACQUISITION / SET SYNCHRO START command
                            var strResult = reply[2];
                            switch (strResult)
                            {
                                case 0x00:
                                case 0x01:
                                case 0x02:
                                    result = 1;
                                    break;
                                case 0x0A:
                                case 0x0B:
                                case 0x0C:
                                    result = 0;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from START ACQUISITION / SET SYNCHRO START command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"LVC":
                            // START ACQUISITION / SET SYNCHRO START command
                            var lvcResult = reply[2];
                            // The same index and flag pair as ADC and ADR, but with 0x50 to 0x52
                            // as the second group instead of 0x0A to 0x0C.
                            switch (lvcResult)
                            {
                                case 0x00:
                                case 0x50:
                                    result = 0;
                                    break;
                                case 0x01:
                                case 0x51:
                                    result = 1;
                                    break;
                                case 0x02:
                                case 0x52:
                                    result = 2;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from START ACQUISITION / SET SYNCHRO START command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"LVR":
                            // START ACQUISITION / SET SYNCHRO START command
                            var lvrResult = reply[2];
                            switch (lvrResult)
                            {
                                case 0x00:
                                case 0x01:
                                case 0x02:
                                    result = 1;
                                    break;
                                case 0x50:
                                case 0x51:
                                case 0x52:
                                    result = 0;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from START ACQUISITION / SET SYNCHRO START command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"DAC":
                            // START ACQUISITION / SET SYNCHRO START command
                            var dacResult = reply[2];
                            // 0x64 is an extra status here: DAC returns 999 for it and DAR returns
                            // 2.
                            switch (dacResult)
                            {
                                case 0x00:
                                case 0x50:
                                    result = 0;
                                    break;
                                case 0x01:
                                case 0x51:
                                    result = 1;
                                    break;
                                case 0x02:
                                case 0x52:
                                    result = 2;
                                    break;
                                case 0x64:
                                    result = 999;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from START ACQUISITION / SET SYNCHRO START command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"DAR":
                            // START ACQUISITION / SET SYNCHRO START command
                            var darResult = reply[2];
                            switch (darResult)
                            {
                                case 0x00:
                                case 0x01:
                                case 0x02:
                                    result = 1;
                                    break;
                                case 0x50:
                                case 0x51:
                                case 0x52:
                                    result = 0;
                                    break;
                                case 0x64:
                                    result = 2;
                                    break;
                                default:
                                    LogToAuditTrailWithServiceLevel("GetOutputValue: unrecognised output PARA1 value {0} from START ACQUISITION / SET SYNCHRO START command.",
                                                                    ByteToHex(reply[2]));
                                    break;
                            }
                            break;
                        case @"BKF":
                            // Backflush valve status
                            // PARA4 - least significant Byte, PARA5 - in 0.1 mS, max allowed 400
                            // PARA6 = 0 - Closed, 1 - Opened
                            // x - 2^15; x in [0, 65535], -((2^15) - 1) -> (2^15)
                            // Also see Input x - 2^15
                            var output2 = (reply[5] << 8) + reply[4];
                            if (reply[6] == 0)
                            {
                                output2 = -output2; // Extended to incorporate negative values.
                            }
                            result = output2;
                            break;
                        default:
                            LogToAuditTrailWithServiceLevel("GetOutputValue: formula part 1 {0} cannot be handled for an output value.", formulaParts[0]);
                            break;
                    }
                    break;
                case 4:
                case 5: // Two-byte aligned multibyte values.
                    int outputParamIndex;
                    // Only the first two characters select the case, so the third character is not
                    // checked; the number is parsed from the fourth character on.
                    switch (formulaParts[0].Substring(0, 2))
                    {
                        case @"LH":
                            // Two-byte aligned multibyte values with Left (i.e. low, in other words) Hand aligned bits.
                            // IC Protocol: PARA(LH:y)  ccccccccccb 
                            // y in [0, 1, 2, 3, 4, 5, 9, 11, 13, 14, 15, 17, 23, 25, 27, 29, 31, 33, 35, 37, 39, 41, 43, 45, 47, 49, 51, 53, 54, 55, 57, 59, 61, 63, 65, 67, 69, 71, 73, 75, 77, 79, 81, 83, 85, 87, 89, 91, 93, 95, 97, 99, 101, 103, 105, 107]
                            // b in [0, 1], c in [00000000000, 11010111111]
                            const int commandsAreBasedOnOneBaseNotZeroBase = 1;
                            // LH:n reads the low byte at reply[n+1] and the high byte at
                            // reply[n+2]. These are the frame offsets the input side uses, since
                            // parameters[n-1] lands at frame index n+1. LH:1 with reply[2] FA and
                            // reply[3] 00 gives 250. A reply too short for either byte leaves
                            // +Infinity.
                            outputParamIndex = int.Parse(formulaParts[0].Substring(3, formulaParts[0].Length - 3), CultureInfo.InvariantCulture) + commandsAreBasedOnOneBaseNotZeroBase;
                            var paramIndex2 = outputParamIndex + 1;
                            if (outputParamIndex < reply.Length && paramIndex2 < reply.Length)
                            {
                                result = (reply[paramIndex2] * 256) + reply[outputParamIndex];
                            }
                            break;

                        case @"DT":
                            // Three-byte aligned multibyte values with Left (i.e. low, in other words) Hand aligned bits.
                            // IC Protocol: Protocol: PARA % LH: y % cccccccccccc 
                            // y in [13, 56, 86]
                            // c in [000000000000, 400011427865]
                            const int commandsAreBasedOnOneBaseNotZeroBase3 = 1;
                            outputParamIndex = int.Parse(formulaParts[0].Substring(3, formulaParts[0].Length - 3), CultureInfo.InvariantCulture) + commandsAreBasedOnOneBaseNotZeroBase3;
                            var paramIndex3 = outputParamIndex + 1;
                            var paramIndex4 = paramIndex3 + 1;
                            if (outputParamIndex < reply.Length && paramIndex3 < reply.Length && paramIndex4 < reply.Length)
                            {
                                // Three bytes, least significant first: 01 00 01 at indexes n+1 to
                                // n+3 give 1 + 65536 = 65537.
                                result = (reply[paramIndex4] * 256 * 256) + (reply[paramIndex3] * 256) + reply[outputParamIndex];
                            }
                            break;
                        default:
                            LogToAuditTrailWithServiceLevel("GetOutputValue: formula part 1 {0} cannot be handled for an output value.", formulaParts[0]);
                            break;
                    }
                    break;
                default:
                    LogToAuditTrailWithServiceLevel("GetOutputValue: formula part 1 {0} of length {1} cannot be handled for an output value.",
                                                    formula, formulaParts[0].Length);
                    break;
            }

            if (formulaParts.Length == 2)
            {
                double conversionFactor;
                var formulaPart2 = formulaParts[1];
                // A numeric factor divides here, undoing the multiplication on input: "LH:1%10"
                // turns 250 into 25. A part that does not parse becomes the +Infinity flag that
                // selects a named code.
                if (!double.TryParse(formulaPart2, NumberStyles.Float, CultureInfo.InvariantCulture, out conversionFactor))
                {
                    conversionFactor = double.PositiveInfinity;
                }
                if (!double.IsPositiveInfinity(conversionFactor))
                {
                    result /= conversionFactor;
                }
                else
                {
                    int mappedFirmwareValue;
                    switch (formulaPart2)
                    {
                        case @"SIG":
                            // Inverse of the SIG input step: 65531 becomes -5.
                            result = (short)(ushort)result;
                            break;
                        case @"P10":
                            mappedFirmwareValue = (int)result;
                            // Inverse of the P10 input step: 3 becomes 1000.
                            result = Math.Pow(10, mappedFirmwareValue);
                            break;
                        // Torrerix A/D capture configuration - detectors
                        case @"DET":
                            // Maps the firmware detector code to AuxTypeEnum. None and unnamed
                            // codes give -1, not an absent value.
                            FirmwareDetectorType firmwareDetType = (FirmwareDetectorType)((int)result);

                            mappedFirmwareValue = GetTorrerixDetectorTypeFromFirmwareDetectorType(firmwareDetType);
                            if (mappedFirmwareValue != int.MaxValue)
                            {
                                result = mappedFirmwareValue;
                            }
                            break;
                        case @"DEE":
                            // EPC variants give 1, and plain variants and None give 0. An unnamed
                            // code is logged and keeps its raw number.
                            FirmwareDetectorType firmwareDetTypeb = (FirmwareDetectorType)((int)result);
                            switch (firmwareDetTypeb)
                            {
                                case FirmwareDetectorType.None:
                                case FirmwareDetectorType.SFID:
                                case FirmwareDetectorType.TCD:
                                case FirmwareDetectorType.ECD:
                                case FirmwareDetectorType.NPD:
                                case FirmwareDetectorType.FPD:
                                case FirmwareDetectorType.DID:
                                case FirmwareDetectorType.MS:
                                case FirmwareDetectorType.PID:
                                case FirmwareDetectorType.METHZER:
                                    result = (int)AcquisitionFlags.None;
                                    break;
                                case FirmwareDetectorType.SFID_EPC:
                                case FirmwareDetectorType.TCD_EPC:
                                case FirmwareDetectorType.ECD_EPC:
                                case FirmwareDetectorType.NPD_EPC:
                                case FirmwareDetectorType.FPD_EPC:
                                case FirmwareDetectorType.PID_EPC:
                                case FirmwareDetectorType.METHZER_EPC:
                                    result = 1;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware detector type {0}.", firmwareDetTypeb);
                                    break;
                            }
                            break;
                        // Torrerix A/D capture configuration - injectors
                        case @"INT":
                            // Injector counterpart of DET. EPC and plain variants map to the same
                            // type, and None or unnamed codes give -1.
                            FirmwareInjectorType firmwareInjType = (FirmwareInjectorType)((int)result);
                            mappedFirmwareValue = GetTorrerixInjectorTypeFromFirmwareInjectorType(firmwareInjType);
                            if (mappedFirmwareValue != int.MaxValue)
                            {
                                result = mappedFirmwareValue;
                            }
                            break;
                        case @"INE":
                            FirmwareInjectorType firmwareInjTypeb = (FirmwareInjectorType)((int)result);
                            switch (firmwareInjTypeb)
                            {
                                case FirmwareInjectorType.None:
                                case FirmwareInjectorType.SPACK:
                                case FirmwareInjectorType.CAP:
                                case FirmwareInjectorType.VALVEOVEN:
                                    result = (int)AcquisitionFlags.None;
                                    break;
                                case FirmwareInjectorType.CAP_EPC:
                                case FirmwareInjectorType.PTV_EPC:
                                case FirmwareInjectorType.SPACK_EPC:
                                case FirmwareInjectorType.VALVEOVEN_EPC:
                                    result = 1;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware injector type {0}.", firmwareInjTypeb);
                                    break;
                            }
                            break;
                        case @"IGT":
                            // Maps firmware injector gas codes to GasType; an unnamed code is
                            // logged and keeps its raw number.
                            FirmwareInjGasType firmwareInjGasType = (FirmwareInjGasType)((int)result);
                            switch (firmwareInjGasType)
                            {
                                case FirmwareInjGasType.Nitrogen:
                                    result = (int)GasType.Nitrogen;
                                    break;
                                case FirmwareInjGasType.Hydrogen:
                                    result = (int)GasType.Hydrogen;
                                    break;
                                case FirmwareInjGasType.Helium:
                                    result = (int)GasType.Helium;
                                    break;
                                case FirmwareInjGasType.Argon:
                                    result = (int)GasType.Argon;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware injector gas type {0}.", firmwareInjGasType);
                                    break;
                            }
                            break;
                        case @"AHT":
                            FirmwareAuxType firmwareAuxType = (FirmwareAuxType)((int)result);
                            switch (firmwareAuxType)
                            {
                                case FirmwareAuxType.Others:
                                    result = (int)AuxTypeEnum.OtherMethods;
                                    break;
                                case FirmwareAuxType.ECD1:
                                    result = (int)AuxTypeEnum.ECD1;
                                    break;
                                case FirmwareAuxType.ECD2:
                                    result = (int)AuxTypeEnum.ECD2;
                                    break;
                                case FirmwareAuxType.ECD3:
                                    result = (int)AuxTypeEnum.ECD3;
                                    break;
                                case FirmwareAuxType.ECD4:
                                    result = (int)AuxTypeEnum.ECD4;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware auxiliary type {0}.", firmwareAuxType);
                                    break;
                            }
                            break;
                        case @"PRE":
                            FirmwarePressureUnitType firmwareUnitType = (FirmwarePressureUnitType)((int)result);
                            switch (firmwareUnitType)
                            {
                                case FirmwarePressureUnitType.bar:
                                    result = (int)PhysUnitEnum.bar;
                                    break;
                                case FirmwarePressureUnitType.psi:
                                    result = (int)PhysUnitEnum.psi;
                                    break;
                                case FirmwarePressureUnitType.kPa:
                                    result = (int)PhysUnitEnum.kPa;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware pressure unit type {0}.", firmwareUnitType);
                                    break;
                            }
                            break;
                        case @"INM":
                            FirmwareSplitMode splitModeType = (FirmwareSplitMode)((int)result);
                            switch (splitModeType)
                            {
                                case FirmwareSplitMode.Splitless:
                                    result = (int)PtvMode.Splitless;
                                    break;
                                case FirmwareSplitMode.Split:
                                    result = (int)PtvMode.Split;
                                    break;
                                case FirmwareSplitMode.SolventSplit:
                                    result = (int)PtvMode.SolventSplit;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware split mode type {0}.", splitModeType);
                                    break;
                            }
                            break;
                        case @"FLA": // FCK
                            // Inverse of the FLA input step: 1 gives 1 and 2 gives 0. Any other
                            // code is logged and kept.
                            FirmwareFlameStatus flameType = (FirmwareFlameStatus)((int)result);
                            switch (flameType)
                            {
                                case FirmwareFlameStatus.FlameOn:
                                    result = 1;
                                    break;
                                case FirmwareFlameStatus.FlameOff:
                                    result = 0;
                                    break;
                                default:
                                    DumpToLogFile("Error converting firmware flame status type {0}.", flameType);
                                    break;
                            }
                            break;
                        // ExpertPro - Torrerix EPCType mapping
                        case @"EPT":
                            // Reduces each EPC channel code to its role. Unnamed codes, including
                            // the numbers the enum skips, give NotUsed (-1) without a log line.
                            FirmwareEPCGasType firmwareEPtType = (FirmwareEPCGasType)((int)result);
                            switch (firmwareEPtType)
                            {
                                case FirmwareEPCGasType.FID_NPD_AIR:
                                case FirmwareEPCGasType.FPD_AIR1:
                                case FirmwareEPCGasType.TCD_REF_H2:
                                case FirmwareEPCGasType.TCD_REF_N2:
                                case FirmwareEPCGasType.TCD_REF_He:
                                case FirmwareEPCGasType.TCD_REF_Ar:
                                    result = (int)EPCType.Util;
                                    break;
                                case FirmwareEPCGasType.FID_NPD_HYDROGEN:
                                case FirmwareEPCGasType.FPD_HYDROGEN:
                                case FirmwareEPCGasType.METHANIZED_H2:
                                    result = (int)EPCType.Fuel;
                                    break;
                                case FirmwareEPCGasType.FID_NPD_MAKEUP_H2:
                                case FirmwareEPCGasType.FID_NPD_MAKEUP_N2:
                                case FirmwareEPCGasType.FID_NPD_MAKEUP_He:
                                case FirmwareEPCGasType.FID_NPD_MAKEUP_Ar:

                                case FirmwareEPCGasType.TCD_MAKEUP_H2:
                                case FirmwareEPCGasType.TCD_MAKEUP_N2:
                                case FirmwareEPCGasType.TCD_MAKEUP_He:
                                case FirmwareEPCGasType.TCD_MAKEUP_Ar:

                                case FirmwareEPCGasType.ECD_MAKEUP_H2:
                                case FirmwareEPCGasType.ECD_MAKEUP_N2:
                                case FirmwareEPCGasType.ECD_MAKEUP_He:
                                case FirmwareEPCGasType.ECD_MAKEUP_Ar:
                                case FirmwareEPCGasType.ECD_MAKEUP_ArCH4:

                                case FirmwareEPCGasType.FPD_MAKEUP_H2:
                                case FirmwareEPCGasType.FPD_MAKEUP_N2:
                                case FirmwareEPCGasType.FPD_MAKEUP_He:
                                case FirmwareEPCGasType.FPD_MAKEUP_Ar:

                                case FirmwareEPCGasType.PID_MAKEUP_N2:
                                case FirmwareEPCGasType.PID_MAKEUP_He:
                                    result = (int)EPCType.Makeup;
                                    break;
                                case FirmwareEPCGasType.FPD_AIR2:
                                    result = (int)EPCType.Air2;
                                    break;
                                case FirmwareEPCGasType.INJECTOR:
                                case FirmwareEPCGasType.SPACKEDINJ:
                                    result = (int)EPCType.Inlet;
                                    break;
                                case FirmwareEPCGasType.SPLIT:
                                    result = (int)EPCType.Split;
                                    break;

                                case FirmwareEPCGasType.VOAUXAINJ:
                                    result = (int)EPCType.AuxA;
                                    break;
                                case FirmwareEPCGasType.VOAUXBINJ:
                                    result = (int)EPCType.AuxB;
                                    break;
                                case FirmwareEPCGasType.VOAUXCINJ:
                                    result = (int)EPCType.AuxC;
                                    break;
                                case FirmwareEPCGasType.VOAUXDINJ:
                                    result = (int)EPCType.AuxD;
                                    break;
                                default:
                                    result = (int)EPCType.NotUsed;
                                    break;
                            }
                            break;
                        // ExpertPro - Torrerix GasType mapping
                        case @"EGT":
                            // Extracts the gas from an EPC channel code. Injector, split and
                            // unnamed codes all give GasType.None.
                            FirmwareEPCGasType firmwareEgtType = (FirmwareEPCGasType)((int)result);

                            switch (firmwareEgtType)
                            {
                                case FirmwareEPCGasType.FID_NPD_AIR:
                                case FirmwareEPCGasType.FPD_AIR1:
                                case FirmwareEPCGasType.FPD_AIR2:
                                    result = (int)GasType.Air;
                                    break;

                                case FirmwareEPCGasType.FID_NPD_HYDROGEN:
                                case FirmwareEPCGasType.FID_NPD_MAKEUP_H2:
                                case FirmwareEPCGasType.TCD_MAKEUP_H2:
                                case FirmwareEPCGasType.TCD_REF_H2:
                                case FirmwareEPCGasType.ECD_MAKEUP_H2:
                                case FirmwareEPCGasType.FPD_HYDROGEN:
                                case FirmwareEPCGasType.FPD_MAKEUP_H2:
                                case FirmwareEPCGasType.METHANIZED_H2:
                                    result = (int)GasType.Hydrogen;
                                    break;

                                case FirmwareEPCGasType.FID_NPD_MAKEUP_N2:
                                case FirmwareEPCGasType.TCD_MAKEUP_N2:
                                case FirmwareEPCGasType.TCD_REF_N2:
                                case FirmwareEPCGasType.ECD_MAKEUP_N2:
                                case FirmwareEPCGasType.FPD_MAKEUP_N2:
                                case FirmwareEPCGasType.PID_MAKEUP_N2:
                                    result = (int)GasType.Nitrogen;
                                    break;

                                case FirmwareEPCGasType.FID_NPD_MAKEUP_He:
                                case FirmwareEPCGasType.TCD_MAKEUP_He:
                                case FirmwareEPCGasType.TCD_REF_He:
                                case FirmwareEPCGasType.ECD_MAKEUP_He:
                                case FirmwareEPCGasType.FPD_MAKEUP_He:
                                case FirmwareEPCGasType.PID_MAKEUP_He:
                                    result = (int)GasType.Helium;
                                    break;

                                case FirmwareEPCGasType.FID_NPD_MAKEUP_Ar:
                                case FirmwareEPCGasType.TCD_MAKEUP_Ar:
                                case FirmwareEPCGasType.TCD_REF_Ar:
                                case FirmwareEPCGasType.ECD_MAKEUP_Ar:
                                case FirmwareEPCGasType.FPD_MAKEUP_Ar:
                                    result = (int)GasType.Argon;
                                    break;

                                case FirmwareEPCGasType.ECD_MAKEUP_ArCH4:
                                    result = (int)GasType.ArCH4;
                                    break;

                                case FirmwareEPCGasType.INJECTOR:
                                case FirmwareEPCGasType.SPLIT:
                                case FirmwareEPCGasType.SPACKEDINJ:
                                    result = (int)GasType.None;
                                    break;
                                default:
                                    result = (int)GasType.None;
                                    break;
                            }
                            break;
                        case @"GCS":
                            /* 
                             * "Output: PARA1 = 0 - System is healthy. 1 - System is in warning state. Error information can be retrieved using the “GET GC/PBD STATE” command. "
                             * [No error bits are set for the corresponding high limit] In Torrerix, TemperatureStatus is: "Not updated, Not warning, Warning",
                             * and this document defines Warning as > the set limit. "If the oven air temperature is written as 81°C.
                             * When the SP10 temp is 75°C, the TEMP will change to 80°C, then set error bits in GET GC/PBD STATE and TEMP resets back to 81°C."
                             *                      
                             */
                            var gcSystemHealthproperty = m_Driver.GetProperty(m_Driver.MainOvenDevice.Device, string.Empty, "AlarmCode") as IIntProperty;
                            // A nonzero AlarmCode on the main oven device replaces the reported
                            // state with Error, and the break leaves the GCS case before the state
                            // mapping. Decoding GCS therefore needs a driver with a main oven
                            // device.
                            if (gcSystemHealthproperty != null)
                            {
                                if (gcSystemHealthproperty.Value != null)
                                {
                                    if (gcSystemHealthproperty.Value != 0)
                                    {
                                        result = (int)GCState.Error;
                                        break;
                                    }
                                }
                            }

                            // Otherwise each firmware state maps to the same-named GCState, and
                            // any other number becomes Error.
                            switch ((FirmwareGCState)(int)result)
                            {
                                case FirmwareGCState.Cooling:
                                    result = (int)GCState.Cooling;
                                    break;
                                case FirmwareGCState.PreReady:
                                    result = (int)GCState.PreReady;
                                    break;
                                case FirmwareGCState.Ready:
                                    result = (int)GCState.Ready;
                                    break;
                                case FirmwareGCState.Running:
                                    result = (int)GCState.Running;
                                    break;
                                case FirmwareGCState.Waiting:
                                    result = (int)GCState.Waiting;
                                    break;
                                default:
                                    result = (int)GCState.Error;
                                    break;
                            }
                            break;
                        case @"GCW":
                            // A zero warning code becomes +Infinity, which ParseCommandResponse
                            // treats as an absent output, so NoError never appears in outArgs.
                            if ((int)result == 0)
                            {
                                result = double.PositiveInfinity;
                            }
                            break;
                        case @"PRS":
                            // Convert from mBar to Torrerix unit.
                            double doubleVal = result / 1000;
                            result = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.bar, // Unit used by the Communication Processor
                                        ((GcConfig)m_Driver.Config).SelectedPressureUnit, // kPa
                                        doubleVal
                            );
                            break;
                        // Handle error conversion
                        default:
                            LogToAuditTrailWithServiceLevel("GetOutputValue: formula part 2 {0} cannot be handled for an output value.", formulaPart2);
                            break;
                    }
                }
            }
            return result;
        }
        #endregion

        #endregion

        #region Output Parser Functions
        // Returns the protocol command with the given name, or null if it is not defined
        internal FirmwareCommand GetCommand(string command)
        {
            // Exact, case-sensitive key match using the dictionary's default string comparer. It
            // returns the stored instance itself, not a copy.
            FirmwareCommand cmd = null;
            if (m_TRACE1110Protocol.ContainsKey(command))
            {
                cmd = m_TRACE1110Protocol[command];
            }
            return cmd;
        }

        //NOTE: This is used on every return to sent command, may be improved by calling in main send fucntion
        private string GetStringCommand(FirmwareCommand cmd)
        {
            // Reverse lookup by value, which scans the table twice. A null or unknown command
            // gives an empty string.
            string command = string.Empty;
            if (m_TRACE1110Protocol.ContainsValue(cmd))
            {
                return m_TRACE1110Protocol.FirstOrDefault(elem => elem.Value == cmd).Key;
            }
            return command;
        }
        #endregion

        #region Function related to Debug information
        private void DumpCommandInfoToLogFile(string command, Dictionary<string, double> inArgs)
        {
            // Produces a line such as "<S>Command: NAME, Inputs: A(1) B(2)", or "Inputs: NONE"
            // when there are none. Values are appended with StringBuilder's current-culture
            // formatting, unlike DumpToLogFile's invariant formatting. BuildCommand calls this
            // before it removes consumed inputs, so every supplied argument is listed.
            var stringBuilder = new StringBuilder(512);
            stringBuilder.Append("Command: ");
            stringBuilder.Append(command);
            stringBuilder.Append(", ");
            stringBuilder.Append("Inputs:");
            if (inArgs.Count > 0)
            {
                foreach (var pair in inArgs)
                {
                    stringBuilder.Append(" ");
                    stringBuilder.Append(pair.Key);
                    stringBuilder.Append("(");
                    stringBuilder.Append(pair.Value);
                    stringBuilder.Append(")");
                }
            }
            else
            {
                stringBuilder.Append(" NONE");
            }

            m_Driver.DumpWithTime("<S>" + stringBuilder);
        }

        private void DumpCommandReplyInfoToLogFile(string command, Dictionary<string, double> outArgs)
        {
            // The "<R>" counterpart for decoded outputs. Only outputs decoded before the first
            // absent value are listed.
            var stringBuilder = new StringBuilder(512);
            stringBuilder.Append("Command: ");
            stringBuilder.Append(command);
            stringBuilder.Append(", ");
            stringBuilder.Append("Outputs:");
            if (outArgs.Count > 0)
            {
                foreach (var pair in outArgs)
                {
                    stringBuilder.Append(" ");
                    stringBuilder.Append(pair.Key);
                    stringBuilder.Append("(");
                    stringBuilder.Append(pair.Value);
                    stringBuilder.Append(")");
                }
            }
            else
            {
                stringBuilder.Append(" NONE");
            }

            m_Driver.DumpWithTime("<R>" + stringBuilder);
        }
        #endregion

        #region Function related to input variable collection and validation
        // Returns true if the supplied input is valid for the command
        private bool InputValueValidForCommand(string command, string valueName)
        {
            // True only when the command exists and lists valueName among its inputs.
            var valueValid = false;

            // Retrieve the command from the protocol
            FirmwareCommand protocolCommand = GetCommand(command);

            if (protocolCommand != null)
            {

                // Check input argument against protocol
                if (protocolCommand.Inputs.ContainsKey(valueName))
                {
                    valueValid = true;
                }
            }
            return valueValid;
        }
        #endregion

        #endregion

        #region Functions related to Communication (IC or DDA) (Public vs. Private Still Needed Here)

        public static bool IsAsyncReply(List<byte> reply)
        {
            // Any buffer whose first byte is neither the IC reply STX nor the DDA STX counts as
            // asynchronous, including one starting with the IC query STX 2. A null or empty list
            // does not.
            bool isAsyncReply = false;

            if (reply == null || reply.Count == 0)
                return false;

            switch (reply[STX_BYTE])
            {
                case IC_PROTOCOL_STX_RESPONSE:
                    break;
                case DDA_PROTOCOL_STX:
                    break;
                default:
                    isAsyncReply = true;
                    break;
            }
            return isAsyncReply;
        }

        /// <summary>
        /// Only checks the checksum and logs; the result is discarded and nothing is decoded. For a
        /// buffer IsAsyncReply flags, the first byte matches neither STX, so IsCheckSumOK takes its
        /// default branch and writes the unexpected STX to the audit trail. An empty array is
        /// logged to the file instead.
        /// </summary>
        public void HandleAsyncReply(byte[] reply)
        {
            // Verify the checksum; failures are logged.
            IsCheckSumOK(reply);
        }
        #endregion

    }
}
