using System;
using System.Text;
using Brimerel.Automation.Motion.Devices;
using Brimerel.Automation.Motion.Devices.Common;

namespace Brimerel.Automation.Motion.Devices.MisaTo
{
    /// <summary>
    /// Client library for Thermotor IO
    /// </summary>
    /// <remarks>
    /// This class impmenets the Thermotor IO command set.
    /// It expects a class that exhibits the ITransportLayer interface to provide the low level
    /// message passing.
    /// </remarks>
    public class ThermotorIO
    {
        #region Constants

        /// <summary>
        /// Magic constant required to invoke the BootLoader command.
        /// </summary>
        public const UInt32 BootLoaderMagic = 0xc90fdaa2;

        /// <summary>
        /// Length of Identifier, PartType, and Setting Key strings.
        /// </summary>
        public const Int32 IdentifierLength = 20;

        /// <summary>
        /// Length of setting value strings.
        /// </summary>
        public const Int32 StringLength = 40;

        /// <summary>
        /// Length of result code byte arrays.
        /// </summary>
        public const Int32 ByteArrayLength = 32;

        /// <summary>
        /// Length of large result code byte arrays.
        /// </summary>
        public const Int32 LargeByteArrayLength = 64;

        /// <summary>
        /// ModuleErrorCode enumeration.
        /// </summary>
        public enum ModuleErrorCodes
        {
            /// <summary>
            /// Values travel as the single result byte of a reply, so every member must stay within
            /// 0 to 255. Members without an explicit value take the previous one plus one:
            /// ShortCommandPacket is 17, BCRBusy is 49, NoConfigData is 0x71 and Fatal is 0x7e.
            /// </summary>
            Success,            // No error, command successful
            TransportIO,        // Low level comm failure, no response received
            TransportTxIO,      // Low level comm output error, command never received
            TransportRxIO,      // Low level recv error, command probably succeeded anyway
            TimedOut,           // Recv timed out waiting for a response
            Checksum,           // Received corrupt data (transport)
            Sequence = 6,       // Received data out of sequence
            UnknownCommand = 16,// Command code was unknown
            ShortCommandPacket, // Command packet length too short
            ShortResultPacket,  // Result packet length too short
            Unimplemented = 32, // Command not implemented yet
            InvalidArg,         // An argument was out of bounds
            NoKey,              // The requested config key is bad
            BCRNotPresent = 48, // BCRAttach not ready
            BCRBusy,            // BCRAttach busy
            BCRCommandError,    // BCR command failed
            NoEEPROM = 0x70,    // EEPROM busy or not responding
            NoConfigData,       // EEPROM does not contain valid data
            EEPROMEndOfMedia,   // Attempted to read or write past end of media
            ResetByWatchdog = 0x7d, // Module was reset by the watchdog timer
            Fatal,              // Internal error, aborted
            Frinked,            // Something unexpected happened.
        }

        /// <summary>
        /// Convert ModuleErrorCode to string.
        /// </summary>
        /// <param name="errorCode">ModuleErrorCode value to convert.</param>
        /// <returns>String describing errorCode.</returns>
        public static String ModuleErrorCodesToString(ModuleErrorCodes errorCode)
        {
            // The result byte is cast straight to the enum, so any value without a named member,
            // such as 7 or 0x40, lands in the default branch.
            switch (errorCode)
            {
                case ModuleErrorCodes.Success:
                    return "Command succeeded.";
                case ModuleErrorCodes.TransportIO:
                    return "Transport layer I/O error.";
                case ModuleErrorCodes.TransportTxIO:
                    return "Transport layer I/O error during command transmission.";
                case ModuleErrorCodes.TransportRxIO:
                    return "Transport layer I/O error during reply reception.";
                case ModuleErrorCodes.TimedOut:
                    return "Timed out waiting for a response.";
                case ModuleErrorCodes.Checksum:
                    return "The received packet had a checksum error.";
                case ModuleErrorCodes.Sequence:
                    return "The received packet had was out of sequence.";
                case ModuleErrorCodes.UnknownCommand:
                    return "Unknown command received.";
                case ModuleErrorCodes.ShortCommandPacket:
                    return "The command packet was too short to be valid.";
                case ModuleErrorCodes.ShortResultPacket:
                    return "The result packet was too short to be valid.";
                case ModuleErrorCodes.Unimplemented:
                    return "The command is presently unimplemented.";
                case ModuleErrorCodes.InvalidArg:
                    return "An argument had an invalid value.";
                case ModuleErrorCodes.NoKey:
                    return "The specified configuration key does not exist.";
                case ModuleErrorCodes.BCRNotPresent:
                    return "No attached bar code reader module detected.";
                case ModuleErrorCodes.BCRBusy:
                    return "The bar code reader module is currently busy.";
                case ModuleErrorCodes.BCRCommandError:
                    return "The bar code reader command failed.";
                case ModuleErrorCodes.NoEEPROM:
                    return "The configuration EEPROM is not responding.";
                case ModuleErrorCodes.NoConfigData:
                    return "The configuration EEPROM does not contain a valid configuration.";
                case ModuleErrorCodes.EEPROMEndOfMedia:
                    return "Attempted to read or write past the end of the data EEPROM.";
                case ModuleErrorCodes.ResetByWatchdog:
                    return "Module reset by hardware watchdog timer.";
                case ModuleErrorCodes.Fatal:
                    return "Fatal internal consistency error.";
                case ModuleErrorCodes.Frinked:
                    return "The device has been commandeered by lemurs.";
                default:
                    return "Unknown ModuleErrorCode.";
            }
        }

        #endregion
        #region Command codes

        /// <summary>
        /// Each value is the command byte placed first in a packet, so only the number matters, not
        /// the declaration order. NewCommand casts it to Byte, so every value must fit in 0 to 255.
        /// </summary>
        enum CommandCode
        {
            TM_ID = 0x00,
            TM_OPTIONS = 0x03,
            TM_PROTO = 0x01,
            TM_VERSION = 0x02,
            IO_STATUS = 0x27,
            TM_OUTPUTS_GET = 0x25,
            TM_OUTPUTS_SET = 0x3c,
            IO_BCR_STATUS = 0x60,
            IO_BCR_TRIGGER_READ = 0x61,
            IO_BCR_NEXTREAD = 0x62,
            IO_BCR_FLUSH = 0x63,
            IO_BCR_PARAM_GET = 0x64,
            IO_BCR_PARAM_SET = 0x65,
            IO_BCR_RESET = 0x66,
            IO_BCR_TAKE_PICTURE = 0x67,
            IO_BCR_ACQUIRE_IMAGE = 0x6a,
            IO_BCR_IMAGE_STATUS = 0x68,
            IO_BCR_GET_IDATA = 0x69,
            IO_BCR_TARGET = 0x6b,
            TM_CONFIGDEFAULT = 0x50,
            TM_CONFIGLOAD = 0x51,
            TM_CONFIGSAVE = 0x52,
            TM_RESET = 0x53,
            TG_BOOTLOADER = 0x7f,
            TM_KEYREWIND = 0x58,
            TM_KEYGETNEXT = 0x59,
            TM_SERIAL_GET = 0x5d,
            TM_SERIAL_SET = 0x5e,
            TM_SETTING_INFO = 0x5a,
            TM_SETTING_GET = 0x5b,
            TM_SETTING_SET = 0x5c
        };

        #endregion
        #region Conversion utilities

        /// <summary>
        /// Convert a byte array to a newly allocated string.
        /// </summary>
        /// <param name="buffer">Byte array to convert.</param>
        /// <param name="offset">Offset from first element.</param>
        /// <param name="maxLength">Maximum allowed string length.</param>
        /// <returns>The byte array as a string.</returns>
        private static String BytesToString(Byte[] buffer, Int32 offset, Int32 maxLength)
        {
            StringBuilder sb = new StringBuilder();
            // The length test comes first so that a field with no zero byte stops after maxLength
            // bytes without reading past its end. With a 21-byte identifier reply and offset 1,
            // reading stops at index 20 instead of touching index 21.
            while ((sb.Length < maxLength) && (buffer[offset] != '\0'))
            {
                // Each byte becomes the char with the same number, so 0x41 gives 'A' and 0xE9
                // gives U+00E9.
                sb.Append((char)buffer[offset++]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Convert a string to a byte array.
        /// </summary>
        /// <param name="s">String to convert.</param>
        /// <param name="buffer">Target byte array.</param>
        /// <param name="offset">Offset from first element.</param>
        /// <param name="maxLength">Maximum allowed string length.</param>
        private static void StringToBytes(String s, Byte[] buffer, Int32 offset, Int32 maxLength)
        {
            Int32 Length = s.Length;

            // Longer strings are cut without any error. A 25-character key sends only its first 20
            // characters.
            if (Length > maxLength)
            {
                Length = maxLength;
            }
            for (Int32 i = 0; i < Length; i++)
            {
                // The cast keeps only the low 8 bits of each char. U+0141 is sent as 0x41.
                buffer[offset + i] = (Byte)s[i];
            }
            // The rest of the field is zeroed. A string of exactly maxLength bytes has no
            // terminator, and BytesToString then relies on its length limit to stop.
            for (Int32 i = Length; i < maxLength; i++)
            {
                buffer[offset + i] = 0;
                //If the rest of the array isn't zero we have a problem - server may consider ghost characters "after null" that don't exist
            }
        }

        /// <summary>
        /// Provide exception for handling errors.
        /// </summary>
        static void HandleResultCode(byte result)
        {
            // First check if this was something simple like success
            if ((ModuleErrorCodes)result != ModuleErrorCodes.Success)
            {
                // We are handling an error reported for the command
                ThermotorIOException tmIOe =
                    new ThermotorIOException(ModuleErrorCodesToString((ModuleErrorCodes)result));
                // The raw byte is stored rather than the enum, so codes without a name keep their
                // number for the caller.
                tmIOe.ModuleErrorCode = result;
                throw tmIOe;
            }
        }

        #endregion

        #region Configuration

        private Brimerel.Automation.Motion.Devices.Common.ITransportLayer messageTransport;
        /// <summary>
        /// Starts at 0, and no constructor here sets it to DefaultModuleAddress. Callers must set
        /// Address for a module at any other address.
        /// </summary>
        private UInt64 address;

        public const UInt64 DefaultModuleAddress = 40;

        /// <summary>
        /// Provide access to the MessageTransport accessor variable.
        /// </summary>
        public Brimerel.Automation.Motion.Devices.Common.ITransportLayer MessageTransport
        {
            get { return this.messageTransport; }
            set { this.messageTransport = value; }
        }
        public UInt64 Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        /// <summary>
        ///  Create a ThermotorIO object
        /// </summary>
        public ThermotorIO()
        {
        }

        /// <summary>
        /// Create a ThermotorIO object
        /// </summary>
        public ThermotorIO(Brimerel.Automation.Motion.Devices.Common.ITransportLayer messageTransport)
        {
            // The parameterless constructor leaves the transport null, so MessageTransport must be
            // set before the first command.
            this.messageTransport = messageTransport;
        }

        #endregion

        #region Transaction helpers

        /// <summary>
        /// Allocate a command packet with the command code in its first byte.
        /// </summary>
        /// <param name="code">Command code.</param>
        /// <param name="length">Total packet length including the command code.</param>
        /// <returns>The new command packet.</returns>
        private static Byte[] NewCommand(CommandCode code, Int32 length)
        {
            // A new array is zero-filled, so any bytes a command does not write go out as 0.
            Byte[] command = new Byte[length];
            command[0] = (Byte)code;
            return command;
        }

        /// <summary>
        /// Send a command, check the result code and make sure the reply is long enough.
        /// </summary>
        /// <param name="command">Command packet to send.</param>
        /// <param name="minimumReplyLength">Smallest acceptable reply length including the result code.</param>
        /// <returns>The reply packet.</returns>
        private Byte[] Execute(Byte[] command, Int32 minimumReplyLength)
        {
            Byte[] reply;
            this.messageTransport.Transaction(this.Address, command, out reply);
            // An empty reply is reported as ShortResultPacket before reply[0] is read.
            if (reply.Length < 1)
            {
                HandleResultCode((Byte)ModuleErrorCodes.ShortResultPacket);
            }
            // The result code is checked before the length. An error reply that is shorter than
            // the full payload therefore raises the device's own code and not ShortResultPacket.
            HandleResultCode(reply[0]);
            // Each caller passes 1 plus the bytes it decodes, so the BitConverter and
            // BytesToString reads below stay inside the reply.
            if (reply.Length < minimumReplyLength)
            {
                HandleResultCode((Byte)ModuleErrorCodes.ShortResultPacket);
            }
            return reply;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Read the module identifier.
        /// </summary>
        public void Id(out String idString)
        {
            // Reply layout: byte 0 is the result code and bytes 1 to 20 hold the zero-padded
            // identifier.
            Byte[] reply = Execute(NewCommand(CommandCode.TM_ID, 1), 1 + IdentifierLength);
            idString = BytesToString(reply, 1, IdentifierLength);
        }

        /// <summary>
        /// Read the module option list.
        /// </summary>
        public void Options(out String list)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.TM_OPTIONS, 1), 1 + IdentifierLength);
            list = BytesToString(reply, 1, IdentifierLength);
        }

        /// <summary>
        /// Read the current and minimum supported protocol versions.
        /// </summary>
        public void Protocol(out UInt16 protocol, out UInt16 minProtocol)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.TM_PROTO, 1), 5);
            // BitConverter uses the host byte order, which is little-endian on x86. Bytes 02 00 at
            // offset 1 give protocol 2.
            protocol = BitConverter.ToUInt16(reply, 1);
            minProtocol = BitConverter.ToUInt16(reply, 3);
        }

        /// <summary>
        /// Read the firmware version and build date.
        /// </summary>
        public void Version(out UInt16 major, out UInt16 minor, out String buildDate)
        {
            // 5 + 20 = 25 bytes: result code, major at 1, minor at 3, build date at 5 to 24.
            Byte[] reply = Execute(NewCommand(CommandCode.TM_VERSION, 1), 5 + IdentifierLength);
            major = BitConverter.ToUInt16(reply, 1);
            minor = BitConverter.ToUInt16(reply, 3);
            buildDate = BytesToString(reply, 5, IdentifierLength);
        }

        /// <summary>
        /// Read the input bits and the supply voltage.
        /// </summary>
        public void Status(out UInt16 inputBits, out Single supplyVoltage)
        {
            // 7 = result code + 2-byte input bits + 4-byte Single voltage at offset 3.
            Byte[] reply = Execute(NewCommand(CommandCode.IO_STATUS, 1), 7);
            inputBits = BitConverter.ToUInt16(reply, 1);
            supplyVoltage = BitConverter.ToSingle(reply, 3);
        }

        /// <summary>
        /// Read the output state.
        /// </summary>
        public void OutputsGet(out UInt16 outState)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.TM_OUTPUTS_GET, 1), 3);
            outState = BitConverter.ToUInt16(reply, 1);
        }

        /// <summary>
        /// Set the outputs selected by outMask to outBits.
        /// </summary>
        public void OutputsSet(UInt16 outMask, UInt16 outBits)
        {
            Byte[] command = NewCommand(CommandCode.TM_OUTPUTS_SET, 5);
            // The mask goes at offset 1 and the bits at offset 3. A mask of 0x0005 is sent as 05
            // 00.
            Array.Copy(BitConverter.GetBytes(outMask), 0, command, 1, 2);
            Array.Copy(BitConverter.GetBytes(outBits), 0, command, 3, 2);
            Execute(command, 1);
        }

        /// <summary>
        /// Read the bar code reader status.
        /// </summary>
        public void BCRStatus(out Boolean attached, out Boolean busy, out UInt16 readsAvailable)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.IO_BCR_STATUS, 1), 5);
            // ToBoolean treats any nonzero byte as true.
            attached = BitConverter.ToBoolean(reply, 1);
            busy = BitConverter.ToBoolean(reply, 2);
            readsAvailable = BitConverter.ToUInt16(reply, 3);
        }

        /// <summary>
        /// Trigger a bar code read.
        /// </summary>
        public void BCRTriggerRead()
        {
            Execute(NewCommand(CommandCode.IO_BCR_TRIGGER_READ, 1), 1);
        }

        /// <summary>
        /// Fetch the next bar code read result.
        /// </summary>
        public void BCRNextRead(out Boolean valid, out String result)
        {
            // 2 + 40 = 42 bytes: result code, valid flag at 1 and the zero-padded code text at 2
            // to 41.
            Byte[] reply = Execute(NewCommand(CommandCode.IO_BCR_NEXTREAD, 1), 2 + StringLength);
            valid = BitConverter.ToBoolean(reply, 1);
            result = BytesToString(reply, 2, StringLength);
        }

        /// <summary>
        /// Discard all pending bar code reads.
        /// </summary>
        public void BCRFlush()
        {
            Execute(NewCommand(CommandCode.IO_BCR_FLUSH, 1), 1);
        }

        /// <summary>
        /// Read a bar code reader parameter.
        /// </summary>
        public void BCRParameterGet(UInt16 parameter, out Int32 value)
        {
            Byte[] command = NewCommand(CommandCode.IO_BCR_PARAM_GET, 3);
            Array.Copy(BitConverter.GetBytes(parameter), 0, command, 1, 2);
            Byte[] reply = Execute(command, 5);
            value = BitConverter.ToInt32(reply, 1);
        }

        /// <summary>
        /// Write a bar code reader parameter.
        /// </summary>
        public void BCRParameterSet(UInt16 parameter, Int32 value)
        {
            // 7 = command byte + 2-byte parameter number + 4-byte Int32 value.
            Byte[] command = NewCommand(CommandCode.IO_BCR_PARAM_SET, 7);
            Array.Copy(BitConverter.GetBytes(parameter), 0, command, 1, 2);
            Array.Copy(BitConverter.GetBytes(value), 0, command, 3, 4);
            Execute(command, 1);
        }

        /// <summary>
        /// Reset the bar code reader.
        /// </summary>
        public void BCRReset()
        {
            Execute(NewCommand(CommandCode.IO_BCR_RESET, 1), 1);
        }

        /// <summary>
        /// Make the bar code reader take a picture.
        /// </summary>
        public void BCRTakePicture()
        {
            Execute(NewCommand(CommandCode.IO_BCR_TAKE_PICTURE, 1), 1);
        }

        /// <summary>
        /// Acquire a region of the bar code reader image.
        /// </summary>
        public void BCRAcquireImage(UInt16 field, UInt16 x0, UInt16 y0, UInt16 width, UInt16 height)
        {
            // 11 = command byte + five 2-byte fields at offsets 1, 3, 5, 7 and 9.
            Byte[] command = NewCommand(CommandCode.IO_BCR_ACQUIRE_IMAGE, 11);
            Array.Copy(BitConverter.GetBytes(field), 0, command, 1, 2);
            Array.Copy(BitConverter.GetBytes(x0), 0, command, 3, 2);
            Array.Copy(BitConverter.GetBytes(y0), 0, command, 5, 2);
            Array.Copy(BitConverter.GetBytes(width), 0, command, 7, 2);
            Array.Copy(BitConverter.GetBytes(height), 0, command, 9, 2);
            Execute(command, 1);
        }

        /// <summary>
        /// Read the status of the acquired image.
        /// </summary>
        public void BCRImageStatus(out Boolean available, out Int32 bytesRemaining)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.IO_BCR_IMAGE_STATUS, 1), 6);
            available = BitConverter.ToBoolean(reply, 1);
            // The Int32 starts at odd offset 2, directly after the one-byte flag. BitConverter
            // reads unaligned offsets.
            bytesRemaining = BitConverter.ToInt32(reply, 2);
        }

        /// <summary>
        /// Fetch the next block of image data.
        /// </summary>
        public void BCRGetImageData(out UInt16 len, out Byte[] data)
        {
            // 3 + 64 = 67 bytes: result code, UInt16 len at 1 and the data block at 3 to 66.
            Byte[] reply = Execute(NewCommand(CommandCode.IO_BCR_GET_IDATA, 1), 3 + LargeByteArrayLength);
            len = BitConverter.ToUInt16(reply, 1);
            data = new Byte[LargeByteArrayLength];
            // All 64 bytes are always copied, whatever len says. Callers must use only the first
            // len bytes of data.
            Array.Copy(reply, 3, data, 0, LargeByteArrayLength);
        }

        /// <summary>
        /// Switch the bar code reader target on or off.
        /// </summary>
        public void BCRTarget(Boolean on)
        {
            Byte[] command = NewCommand(CommandCode.IO_BCR_TARGET, 2);
            // GetBytes on a Boolean yields one byte, 1 for true and 0 for false.
            Array.Copy(BitConverter.GetBytes(on), 0, command, 1, 1);
            Execute(command, 1);
        }

        /// <summary>
        /// Restore the default configuration.
        /// </summary>
        public void ConfigDefault()
        {
            Execute(NewCommand(CommandCode.TM_CONFIGDEFAULT, 1), 1);
        }

        /// <summary>
        /// Load the configuration from EEPROM.
        /// </summary>
        public void ConfigLoad()
        {
            Execute(NewCommand(CommandCode.TM_CONFIGLOAD, 1), 1);
        }

        /// <summary>
        /// Save the configuration to EEPROM.
        /// </summary>
        public void ConfigSave()
        {
            Execute(NewCommand(CommandCode.TM_CONFIGSAVE, 1), 1);
        }

        /// <summary>
        /// Reset the module.
        /// </summary>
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
            // The magic is not compared with BootLoaderMagic here. Whatever value is given is sent
            // as 4 bytes at offset 1, and checking it is left to the module.
            Array.Copy(BitConverter.GetBytes(magic), 0, command, 1, 4);
            Execute(command, 1);
        }

        /// <summary>
        /// Restart the setting key enumeration.
        /// </summary>
        public void KeyRewind()
        {
            Execute(NewCommand(CommandCode.TM_KEYREWIND, 1), 1);
        }

        /// <summary>
        /// Read the next setting key name.
        /// </summary>
        public void KeyGetNext(out String name)
        {
            // The key comes from the module's enumeration, which KeyRewind restarts. Each call
            // returns the following name.
            Byte[] reply = Execute(NewCommand(CommandCode.TM_KEYGETNEXT, 1), 1 + IdentifierLength);
            name = BytesToString(reply, 1, IdentifierLength);
        }

        /// <summary>
        /// Read the module serial number.
        /// </summary>
        public void SerialNumberGet(out String serialNumber)
        {
            Byte[] reply = Execute(NewCommand(CommandCode.TM_SERIAL_GET, 1), 1 + IdentifierLength);
            serialNumber = BytesToString(reply, 1, IdentifierLength);
        }

        /// <summary>
        /// Write the module serial number.
        /// </summary>
        public void SerialNumberSet(String serialNumber)
        {
            Byte[] command = NewCommand(CommandCode.TM_SERIAL_SET, 1 + IdentifierLength);
            // A serial number longer than 20 characters is cut to 20 without any error.
            StringToBytes(serialNumber, command, 1, IdentifierLength);
            Execute(command, 1);
        }

        /// <summary>
        /// Read the type and range of a setting.
        /// </summary>
        public void SettingInfo(String key, out Boolean isInt, out Single minValue, out Single maxValue)
        {
            Byte[] command = NewCommand(CommandCode.TM_SETTING_INFO, 1 + IdentifierLength);
            StringToBytes(key, command, 1, IdentifierLength);
            // 10 = result code + integer flag at 1 + Single minimum at 2 + Single maximum at 6.
            Byte[] reply = Execute(command, 10);
            isInt = BitConverter.ToBoolean(reply, 1);
            minValue = BitConverter.ToSingle(reply, 2);
            maxValue = BitConverter.ToSingle(reply, 6);
        }

        /// <summary>
        /// Read a setting value.
        /// </summary>
        public void SettingGet(String key, out Single value)
        {
            Byte[] command = NewCommand(CommandCode.TM_SETTING_GET, 1 + IdentifierLength);
            StringToBytes(key, command, 1, IdentifierLength);
            Byte[] reply = Execute(command, 5);
            value = BitConverter.ToSingle(reply, 1);
        }

        /// <summary>
        /// Write a setting value.
        /// </summary>
        public void SettingSet(String key, Single value)
        {
            // 5 + 20 = 25 bytes: command byte, 20-byte key at 1 to 20, and the Single value at
            // offset 21.
            Byte[] command = NewCommand(CommandCode.TM_SETTING_SET, 5 + IdentifierLength);
            StringToBytes(key, command, 1, IdentifierLength);
            Array.Copy(BitConverter.GetBytes(value), 0, command, 1 + IdentifierLength, 4);
            Execute(command, 1);
        }

        #endregion
    }
}
