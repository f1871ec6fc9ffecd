// Stand-in for a Thermotor module (a Thermotor IO module or a mover module with one or more
// channels): answers the command packets of the Thermotor clients and of the boot loader from its
// own state - identity, version, serial number, inputs/outputs, bar-code reader, settings, data
// EEPROM and program flash.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace ThermotorBusSimulator
{
    /// <summary>
    /// One setting of a channel: the value in use, the value saved in the configuration EEPROM and
    /// the factory default.
    /// </summary>
    public class SimulatedSetting
    {
        public String Key;
        public bool IsInt;
        public Single Min;
        public Single Max;
        public Single Default;
        public Single Value;
        public Single Saved;
    }

    /// <summary>
    /// One channel of a module: its own bus address (the "address" setting) and settings.
    /// </summary>
    public class SimulatedChannel
    {
        internal Int32 m_keyCursor;

        public List<SimulatedSetting> Settings = new List<SimulatedSetting>();

        public SimulatedSetting Find(String key)
        {
            return Settings.Find(s => s.Key == key);
        }

        public UInt64 Address
        {
            get { return (UInt64)Find("address").Value; }
        }

        public Single this[String key]
        {
            get { return Find(key).Value; }
        }
    }

    public class SimulatedModule
    {
        // Result codes, the same numbers as the clients' ModuleErrorCodes.
        public const Byte Success = 0, UnknownCommand = 16, ShortCommandPacket = 17, InvalidArg = 33, NoKey = 34;
        public const Byte BCRNotPresent = 48, BCRCommandError = 50, NoConfigData = 0x71, EEPROMEndOfMedia = 0x72;
        public const UInt32 Magic = 0xc90fdaa2;
        public const Int32 IdLength = 20, StringLength = 40, BlockLength = 64;

        public String Identifier = "ThermotorIO";
        public String Options = "BCR";
        public UInt16 Protocol = 2, MinProtocol = 1;
        public UInt16 Major, Minor;
        public String Patch;
        public String SerialNumber = "";
        public UInt16 Inputs;
        public Single SupplyVoltage = 24.0f;
        public UInt16 Outputs;
        public Byte[] Eeprom = new Byte[8192];
        public Byte[] Flash = new Byte[8192];
        public bool InLoader;

        public bool BcrAttached = true;
        public bool BcrTarget;
        /// <summary>The label the reader sees; null reads as a failed read.</summary>
        public String BarcodeInView;
        public Queue<String> BcrReads = new Queue<String>();
        public Dictionary<UInt16, Int32> BcrParameters = new Dictionary<UInt16, Int32>();
        public Int32 ImageWidth = 32, ImageHeight = 24;
        /// <summary>What the camera sees, one grey byte a pixel, row by row.</summary>
        public Byte[] Scene;
        private Byte[] m_picture;
        private Byte[] m_acquired;
        private Int32 m_acquiredPosition;

        public Collection<SimulatedChannel> Channels = new Collection<SimulatedChannel>();

        /// <summary>
        /// A module running firmware major.minor.patch, with one channel per address; channel i
        /// has factory address defaultAddress + i. The current settings count as saved.
        /// </summary>
        public SimulatedModule(UInt16 major, UInt16 minor, String patch, UInt64 defaultAddress, params UInt64[] addresses)
        {
            Array.Copy(FirmwareImage.Create(major, minor, patch, 256), Flash, FirmwareImage.HeaderLength + 256);
            for (Int32 i = 0; i < Eeprom.Length; i++)
            {
                Eeprom[i] = 0xFF;
            }
            Scene = new Byte[ImageWidth * ImageHeight];
            for (Int32 i = 0; i < Scene.Length; i++)
            {
                Scene[i] = (Byte)((i % ImageWidth) * 8 + (i / ImageWidth));
            }
            for (Int32 i = 0; i < addresses.Length; i++)
            {
                Channels.Add(new SimulatedChannel());
            }
            AddSetting("address", true, 1, 254, 0);
            for (Int32 i = 0; i < addresses.Length; i++)
            {
                SimulatedSetting address = Channels[i].Find("address");
                address.Default = defaultAddress + (UInt64)i;
                address.Value = address.Saved = addresses[i];
            }
            Boot();
        }

        /// <summary>
        /// Give every channel a setting, at its default value and saved.
        /// </summary>
        public void AddSetting(String key, bool isInt, Single min, Single max, Single defaultValue)
        {
            foreach (SimulatedChannel channel in Channels)
            {
                channel.Settings.Add(new SimulatedSetting { Key = key, IsInt = isInt, Min = min, Max = max, Default = defaultValue, Value = defaultValue, Saved = defaultValue });
            }
        }

        /// <summary>
        /// Restart: load the saved configuration and run the firmware in flash, or stay in the boot
        /// loader when the flash holds no valid firmware.
        /// </summary>
        private void Boot()
        {
            Int32 length;
            InLoader = !FirmwareImage.TryReadHeader(Flash, out length, out Major, out Minor, out Patch);
            Outputs = 0;
            BcrReads.Clear();
            m_picture = m_acquired = null;
            foreach (SimulatedChannel channel in Channels)
            {
                channel.m_keyCursor = 0;
                channel.Settings.ForEach(s => s.Value = s.Saved);
            }
        }

        #region Packet helpers

        private static Byte[] Reply(params Object[] values)
        {
            List<Byte> reply = new List<Byte> { Success };
            foreach (Object value in values)
            {
                if (value is UInt16) reply.AddRange(BitConverter.GetBytes((UInt16)value));
                else if (value is Int32) reply.AddRange(BitConverter.GetBytes((Int32)value));
                else if (value is Single) reply.AddRange(BitConverter.GetBytes((Single)value));
                else if (value is bool) reply.AddRange(BitConverter.GetBytes((bool)value));
                else if (value is Byte[]) reply.AddRange((Byte[])value);
            }
            return reply.ToArray();
        }

        private static Byte[] Text(String s, Int32 length)
        {
            Byte[] field = new Byte[length];
            Byte[] text = Encoding.ASCII.GetBytes(s ?? "");
            Array.Copy(text, field, Math.Min(text.Length, length));
            return field;
        }

        private static String Text(Byte[] packet, Int32 offset, Int32 length)
        {
            return Encoding.ASCII.GetString(packet, offset, length).Split('\0')[0];
        }

        private static Byte[] Error(Byte code)
        {
            return new Byte[] { code };
        }

        #endregion

        /// <summary>
        /// Answer a command sent to the given channel while the firmware runs.
        /// </summary>
        public Byte[] Handle(Int32 channelIndex, Byte[] cmd)
        {
            SimulatedChannel channel = Channels[channelIndex];
            Int32[] minimumLength = { 0x5a, 21, 0x5b, 21, 0x5c, 25, 0x5e, 21, 0x3c, 5, 0x64, 3, 0x65, 7, 0x6a, 11, 0x6b, 2, 0x7e, 5, 0x7f, 5, 0x54, 6, 0x55, 6 };
            for (Int32 i = 0; i < minimumLength.Length; i += 2)
            {
                if (cmd[0] == minimumLength[i] && cmd.Length < minimumLength[i + 1])
                {
                    return Error(ShortCommandPacket);
                }
            }
            if (cmd[0] >= 0x60 && cmd[0] <= 0x6b && cmd[0] != 0x60 && !BcrAttached)
            {
                return Error(BCRNotPresent);
            }
            switch (cmd[0])
            {
                case 0x00: return Reply(Text(Identifier, IdLength));
                case 0x01: return Reply(Protocol, MinProtocol);
                case 0x02: return Reply(Major, Minor, Text(Patch, IdLength));
                case 0x03: return Reply(Text(Options, IdLength));
                case 0x27: return Reply(Inputs, SupplyVoltage);
                case 0x25: return Reply(Outputs);
                case 0x3c:
                    UInt16 mask = BitConverter.ToUInt16(cmd, 1);
                    Outputs = (UInt16)((Outputs & ~mask) | (BitConverter.ToUInt16(cmd, 3) & mask));
                    return Reply();
                case 0x60: return Reply(BcrAttached, false, (UInt16)BcrReads.Count);
                case 0x61:
                    BcrReads.Enqueue(BarcodeInView);
                    return Reply();
                case 0x62:
                    if (BcrReads.Count == 0)
                    {
                        return Reply(false, Text("", StringLength));
                    }
                    String read = BcrReads.Dequeue();
                    return Reply(read != null, Text(read, StringLength));
                case 0x63:
                    BcrReads.Clear();
                    return Reply();
                case 0x64:
                    Int32 parameter;
                    BcrParameters.TryGetValue(BitConverter.ToUInt16(cmd, 1), out parameter);
                    return Reply(parameter);
                case 0x65:
                    BcrParameters[BitConverter.ToUInt16(cmd, 1)] = BitConverter.ToInt32(cmd, 3);
                    return Reply();
                case 0x66:
                    BcrReads.Clear();
                    BcrParameters.Clear();
                    BcrTarget = false;
                    m_picture = m_acquired = null;
                    return Reply();
                case 0x67:
                    m_picture = (Byte[])Scene.Clone();
                    return Reply();
                case 0x6a:
                    return AcquireImage(cmd);
                case 0x68:
                    Int32 remaining = m_acquired == null ? 0 : m_acquired.Length - m_acquiredPosition;
                    return Reply(remaining > 0, remaining);
                case 0x69:
                    Byte[] block = new Byte[BlockLength];
                    Int32 length = m_acquired == null ? 0 : Math.Min(BlockLength, m_acquired.Length - m_acquiredPosition);
                    if (length > 0)
                    {
                        Array.Copy(m_acquired, m_acquiredPosition, block, 0, length);
                        m_acquiredPosition += length;
                    }
                    return Reply((UInt16)length, block);
                case 0x6b:
                    BcrTarget = cmd[1] != 0;
                    return Reply();
                case 0x50:
                    foreach (SimulatedChannel c in Channels) c.Settings.ForEach(s => s.Value = s.Default);
                    return Reply();
                case 0x51:
                    foreach (SimulatedChannel c in Channels) c.Settings.ForEach(s => s.Value = s.Saved);
                    return Reply();
                case 0x52:
                    foreach (SimulatedChannel c in Channels) c.Settings.ForEach(s => s.Saved = s.Value);
                    return Reply();
                case 0x53:
                    Boot();
                    return Reply();
                case 0x54:
                case 0x55:
                    return EepromAccess(cmd);
                case 0x58:
                    channel.m_keyCursor = 0;
                    return Reply();
                case 0x59:
                    String key = channel.m_keyCursor < channel.Settings.Count ? channel.Settings[channel.m_keyCursor++].Key : "";
                    return Reply(Text(key, IdLength));
                case 0x5d: return Reply(Text(SerialNumber, IdLength));
                case 0x5e:
                    SerialNumber = Text(cmd, 1, IdLength);
                    return Reply();
                case 0x5a:
                case 0x5b:
                case 0x5c:
                    SimulatedSetting setting = channel.Find(Text(cmd, 1, IdLength));
                    if (setting == null)
                    {
                        return Error(NoKey);
                    }
                    if (cmd[0] == 0x5a)
                    {
                        return Reply(setting.IsInt, setting.Min, setting.Max);
                    }
                    if (cmd[0] == 0x5b)
                    {
                        return Reply(setting.Value);
                    }
                    Single value = BitConverter.ToSingle(cmd, 21);
                    if (value < setting.Min || value > setting.Max || (setting.IsInt && value != Math.Floor(value)))
                    {
                        return Error(InvalidArg);
                    }
                    setting.Value = value;
                    return Reply();
                case 0x7e:
                case 0x7f:
                    if (BitConverter.ToUInt32(cmd, 1) != Magic)
                    {
                        return Error(InvalidArg);
                    }
                    if (cmd[0] == 0x7f)
                    {
                        InLoader = true;
                        return Reply();
                    }
                    Int32 imageLength;
                    UInt16 major, minor;
                    String patch;
                    if (!FirmwareImage.TryReadHeader(Eeprom, out imageLength, out major, out minor, out patch) || imageLength > Flash.Length)
                    {
                        return Error(NoConfigData);
                    }
                    Array.Copy(Eeprom, Flash, imageLength);
                    Boot();
                    return Reply();
                default:
                    return Error(UnknownCommand);
            }
        }

        private Byte[] AcquireImage(Byte[] cmd)
        {
            // The field number selects nothing here: the module has one camera field.
            Int32 x0 = BitConverter.ToUInt16(cmd, 3), y0 = BitConverter.ToUInt16(cmd, 5);
            Int32 width = BitConverter.ToUInt16(cmd, 7), height = BitConverter.ToUInt16(cmd, 9);
            if (m_picture == null)
            {
                return Error(BCRCommandError);
            }
            if (width == 0 || height == 0 || x0 + width > ImageWidth || y0 + height > ImageHeight)
            {
                return Error(InvalidArg);
            }
            m_acquired = new Byte[width * height];
            for (Int32 y = 0; y < height; y++)
            {
                Array.Copy(m_picture, ((y0 + y) * ImageWidth) + x0, m_acquired, y * width, width);
            }
            m_acquiredPosition = 0;
            return Reply();
        }

        private Byte[] EepromAccess(Byte[] cmd)
        {
            Int64 offset = BitConverter.ToUInt32(cmd, 1);
            Int32 length = cmd[5];
            if (length > 32 || (cmd[0] == 0x55 && cmd.Length < 6 + length))
            {
                return Error(InvalidArg);
            }
            if (offset + length > Eeprom.Length)
            {
                return Error(EEPROMEndOfMedia);
            }
            if (cmd[0] == 0x55)
            {
                Array.Copy(cmd, 6, Eeprom, offset, length);
                return Reply();
            }
            Byte[] data = new Byte[length];
            Array.Copy(Eeprom, offset, data, 0, length);
            return Reply(data);
        }

        /// <summary>
        /// Answer a command while the boot loader runs (reset, erase, write and read flash).
        /// </summary>
        public Byte[] HandleLoader(Byte[] cmd)
        {
            switch (cmd[0])
            {
                case 0x53:
                    Boot();
                    return Reply();
                case 0x70:
                    for (Int32 i = 0; i < Flash.Length; i++)
                    {
                        Flash[i] = 0xFF;
                    }
                    return Reply();
                case 0x71:
                case 0x72:
                    if (cmd.Length < 6 || (cmd[0] == 0x71 && cmd.Length < 6 + cmd[5]))
                    {
                        return Error(ShortCommandPacket);
                    }
                    Int64 address = BitConverter.ToUInt32(cmd, 1);
                    Int32 length = cmd[5];
                    if (length > 32 || address + length > Flash.Length)
                    {
                        return Error(InvalidArg);
                    }
                    if (cmd[0] == 0x72)
                    {
                        Byte[] data = new Byte[length];
                        Array.Copy(Flash, address, data, 0, length);
                        return Reply(data);
                    }
                    // Flash programming only clears bits; a block must be erased first.
                    for (Int32 i = 0; i < length; i++)
                    {
                        Flash[address + i] &= cmd[6 + i];
                    }
                    return Reply();
                default:
                    return Error(UnknownCommand);
            }
        }
    }
}
