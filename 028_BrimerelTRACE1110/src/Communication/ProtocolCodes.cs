namespace Brimerel.TRACE1110.Communication
{
    /// <summary>
    /// The command codes the simulation answers itself and the frame values of the DDA (A/D card)
    /// protocol. The codes match Communication/ProtocolCommands.xml.
    /// </summary>
    internal partial class Protocol
    {
        /// <summary>IC (main controller) command codes.</summary>
        internal enum FirmwareCommandCodeIC : byte
        {
            IC_GETGCSTATUS = 0x10,
            IC_SETINITIALEV = 0x30,
            IC_INITDETRCIG = 0x51,
        }

        /// <summary>DDA (A/D card) command codes.</summary>
        internal enum CommandIdDDA : byte
        {
            STARTDATAACQUI = 0x01,
            GETADCDATA = 0x03,
            SETUPSYNCHROSTART = 0x05,
            RESETSYNCHROSTART = 0x06,
        }

        /// <summary>
        /// GET ADC DATA status byte of a reply without readings: board number plus 0x50, whether
        /// the channel acquires (no reading due yet) or not. Such a status is one of the protocol's
        /// "no data" answers.
        /// </summary>
        internal enum ADCDATA : byte
        {
            ADCWARMING = 0x50,
            ADCCALIBARTION = 0x50,
        }

        internal const int DDA_STX = DDA_PROTOCOL_STX;
        internal const int DDA_ETX = DDA_PROTOCOL_ETX;

        /// <summary>Byte 7 of a GET ADC DATA reply: flags of the fields the data packet holds.</summary>
        internal const int PayloadDelayDDA = 0x10;
        internal const int PayloadIntegrationDDA = 0x01;
    }

    /// <summary>The IC protocol frame as the command cache answers it: the command and its byte positions.</summary>
    internal static class IFace
    {
        internal const Protocol.ProtocolType ProtocolCommand = Protocol.ProtocolType.ICProtocol;

        internal enum Params
        {
            Start = Protocol.STX_BYTE,
            Request = Protocol.CMD_BYTE,
            Checksum = Protocol.IC_PROTOCOL_CRC_BYTE,
            Data = Protocol.PARA1_BYTE,
            End = Protocol.IC_PROTOCOL_ETX_BYTE,
        }
    }
}
