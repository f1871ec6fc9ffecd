using System;
using System.Globalization;
using System.Text;
using Brimerel.Automation.Motion.Devices.Common;

namespace Brimerel.Automation.Motion.Devices.ThermotorClient
{
    /// <summary>
    /// Client library for Thermotor modules.
    /// </summary>
    /// <remarks>
    /// Uses the same packet scheme as the Thermotor IO client: a command packet is the command
    /// code followed by its arguments, a reply is the result code followed by the values, numbers
    /// in little-endian order and strings zero-padded to a fixed length. A non-zero result code
    /// raises ThermotorException.
    /// </remarks>
    public class Thermotor
    {
        #region Constants

        /// <summary>
        /// Magic constant required by BootLoader and FirmwareBurn.
        /// </summary>
        public const UInt32 BootLoaderMagic = 0xc90fdaa2;

        /// <summary>
        /// Length of Identifier, serial number and Setting Key strings.
        /// </summary>
        public const Int32 IdentifierLength = 20;

        /// <summary>
        /// Largest block of EEPROM data moved by one EERead or EEWrite.
        /// </summary>
        public const Int32 ByteArrayLength = 32;

        /// <summary>
        /// Result codes sent by the module; the same numbers as the Thermotor IO command set.
        /// </summary>
        public enum ModuleErrorCodes
        {
            Success,
            TransportIO,
            TransportTxIO,
            TransportRxIO,
            TimedOut,
            Checksum,
            Sequence = 6,
            UnknownCommand = 16,
            ShortCommandPacket,
            ShortResultPacket,
            Unimplemented = 32,
            InvalidArg,
            NoKey,
            NoEEPROM = 0x70,
            NoConfigData,
            EEPROMEndOfMedia,
            ResetByWatchdog = 0x7d,
            Fatal,
            Frinked,
        }

        enum CommandCode
        {
            TM_VERSION = 0x02,
            TM_CONFIGSAVE = 0x52,
            TM_RESET = 0x53,
            TM_EE_READ = 0x54,
            TM_EE_WRITE = 0x55,
            TM_SERIAL_GET = 0x5d,
            TM_SERIAL_SET = 0x5e,
            TM_SETTING_GET = 0x5b,
            TM_SETTING_SET = 0x5c,
            TM_FIRMWAREBURN = 0x7e,
            TG_BOOTLOADER = 0x7f
        };

        #endregion
        #region Configuration

        private ITransportLayer messageTransport;
        private UInt64 address;

        public ITransportLayer MessageTransport
        {
            get { return this.messageTransport; }
            set { this.messageTransport = value; }
        }

        public UInt64 Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        public Thermotor(ITransportLayer messageTransport)
        {
            this.messageTransport = messageTransport;
        }

        #endregion
        #region Transaction helpers

        /// <summary>
        /// Raise ThermotorException for a non-zero result code.
        /// </summary>
        internal static void HandleResultCode(Byte result, UInt64 address)
        {
            if (result != (Byte)ModuleErrorCodes.Success)
            {
                ThermotorException exception = new ThermotorException(String.Format(CultureInfo.InvariantCulture,
                    "Module at address {0} reported error 0x{1:x2} ({2}).", address, result, (ModuleErrorCodes)result));
                exception.ModuleErrorCode = result;
                throw exception;
            }
        }

        /// <summary>
        /// Send a command to the module at address, check the result code and the reply length.
        /// </summary>
        internal static Byte[] Execute(ITransportLayer transport, UInt64 address, Byte[] command, Int32 minimumReplyLength)
        {
            Byte[] reply;
            transport.Transaction(address, command, out reply);
            if (reply == null || reply.Length < 1)
            {
                HandleResultCode((Byte)ModuleErrorCodes.ShortResultPacket, address);
            }
            HandleResultCode(reply[0], address);
            if (reply.Length < minimumReplyLength)
            {
                HandleResultCode((Byte)ModuleErrorCodes.ShortResultPacket, address);
            }
            return reply;
        }

        private Byte[] Execute(Byte[] command, Int32 minimumReplyLength)
        {
            return Execute(this.messageTransport, this.address, command, minimumReplyLength);
        }

        private static Byte[] NewCommand(CommandCode code, Int32 length)
        {
            Byte[] command = new Byte[length];
            command[0] = (Byte)code;
            return command;
        }

        private static String BytesToString(Byte[] buffer, Int32 offset, Int32 maxLength)
        {
            StringBuilder sb = new StringBuilder();
            while ((sb.Length < maxLength) && (buffer[offset] != '\0'))
            {
                sb.Append((char)buffer[offset++]);
            }
            return sb.ToString();
        }

        private static void StringToBytes(String s, Byte[] buffer, Int32 offset, Int32 maxLength)
        {
            for (Int32 i = 0; i < Math.Min(s.Length, maxLength); i++)
            {
                buffer[offset + i] = (Byte)s[i];
            }
        }

        #endregion
        #region Commands

        /// <summary>
        /// Read the firmware version: major, minor and the patch text.
        /// </summary>
        public void Version(ref UInt16 major, ref UInt16 minor, ref String patch)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.TM_VERSION, 1), 5 + IdentifierLength);
            major = BitConverter.ToUInt16(reply, 1);
            minor = BitConverter.ToUInt16(reply, 3);
            patch = BytesToString(reply, 5, IdentifierLength);
        }

        public void SerialNumberGet(out String serialNumber)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.TM_SERIAL_GET, 1), 1 + IdentifierLength);
            serialNumber = BytesToString(reply, 1, IdentifierLength);
        }

        public void SerialNumberSet(String serialNumber)
        {
            Byte[] command = NewCommand(CommandCode.TM_SERIAL_SET, 1 + IdentifierLength);
            StringToBytes(serialNumber, command, 1, IdentifierLength);
            Execute(command, 1);
        }

        public void SettingGet(String key, out Single value)
        {
            Byte[] command = NewCommand(CommandCode.TM_SETTING_GET, 1 + IdentifierLength);
            StringToBytes(key, command, 1, IdentifierLength);
            Byte[] reply = Execute(command, 5);
            value = BitConverter.ToSingle(reply, 1);
        }

        /// <summary>
        /// Write a setting value. Writing "address" moves the channel to that bus address at once.
        /// </summary>
        public void SettingSet(String key, Single value)
        {
            Byte[] command = NewCommand(CommandCode.TM_SETTING_SET, 5 + IdentifierLength);
            StringToBytes(key, command, 1, IdentifierLength);
            Array.Copy(BitConverter.GetBytes(value), 0, command, 1 + IdentifierLength, 4);
            Execute(command, 1);
        }

        /// <summary>
        /// Save the configuration of all channels of the module to EEPROM.
        /// </summary>
        public void ConfigSave()
        {
            Execute(NewCommand(CommandCode.TM_CONFIGSAVE, 1), 1);
        }

        public void Reset()
        {
            Execute(NewCommand(CommandCode.TM_RESET, 1), 1);
        }

        /// <summary>
        /// Enter the boot loader; magic must be BootLoaderMagic.
        /// </summary>
        public void BootLoader(UInt32 magic)
        {
            Byte[] command = NewCommand(CommandCode.TG_BOOTLOADER, 5);
            Array.Copy(BitConverter.GetBytes(magic), 0, command, 1, 4);
            Execute(command, 1);
        }

        /// <summary>
        /// Program the firmware image held in the data EEPROM (see EEUtility.ImagePut) into the
        /// module's flash and restart the module; magic must be BootLoaderMagic.
        /// </summary>
        public void FirmwareBurn(UInt32 magic)
        {
            Byte[] command = NewCommand(CommandCode.TM_FIRMWAREBURN, 5);
            Array.Copy(BitConverter.GetBytes(magic), 0, command, 1, 4);
            Execute(command, 1);
        }

        /// <summary>
        /// Read up to ByteArrayLength bytes of the data EEPROM.
        /// </summary>
        public void EERead(UInt32 offset, Byte length, out Byte[] data)
        {
            Byte[] command = NewCommand(CommandCode.TM_EE_READ, 6);
            Array.Copy(BitConverter.GetBytes(offset), 0, command, 1, 4);
            command[5] = length;
            Byte[] reply = Execute(command, 1 + length);
            data = new Byte[length];
            Array.Copy(reply, 1, data, 0, length);
        }

        /// <summary>
        /// Write up to ByteArrayLength bytes of the data EEPROM.
        /// </summary>
        public void EEWrite(UInt32 offset, Byte[] data, Int32 index, Byte length)
        {
            Byte[] command = NewCommand(CommandCode.TM_EE_WRITE, 6 + length);
            Array.Copy(BitConverter.GetBytes(offset), 0, command, 1, 4);
            command[5] = length;
            Array.Copy(data, index, command, 6, length);
            Execute(command, 1);
        }

        #endregion
    }
}
