using System;
using System.Globalization;
using System.Text;
using System.Threading;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Where each section lies on the column's chip card. A section is a block of a count byte, a
    /// 16-bit length, the section's data and a 16-bit CRC; its backup copy lies 1024 bytes higher.
    /// </summary>
    internal static class ChipCardConstants
    {
        /// <summary>Count byte and length before the data, CRC after it.</summary>
        internal const uint BlockOverhead = 3 + 2;

        internal static uint GetOffset(ChipCardStructID id, ChipCardStructVersion version)
        {
            switch (id)
            {
                case ChipCardStructID.ChipID: return 0;
                case ChipCardStructID.Primary: return 32;
                case ChipCardStructID.Secondary: return 112;
                case ChipCardStructID.SysInfo: return 320;
                case ChipCardStructID.CustomInfo: return 384;
                default: throw new ArgumentOutOfRangeException("id");
            }
        }

        internal static uint GetLength(ChipCardStructID id, ChipCardStructVersion version)
        {
            bool version0 = version == ChipCardStructVersion.Version0;
            switch (id)
            {
                case ChipCardStructID.ChipID: return 24 + BlockOverhead;
                case ChipCardStructID.Primary: return 68 + BlockOverhead;
                case ChipCardStructID.Secondary: return (version0 ? 176u : 187u) + BlockOverhead;
                case ChipCardStructID.SysInfo: return (version0 ? 24u : 36u) + BlockOverhead;
                case ChipCardStructID.CustomInfo: return 128 + BlockOverhead;
                default: throw new ArgumentOutOfRangeException("id");
            }
        }
    }

    /// <summary>
    /// Reads and writes blocks of a column's chip card through the pump, 16 bytes a request:
    /// "&lt;column&gt;get=address,16" is answered with "…get=address,b0,…,b15",
    /// "&lt;column&gt;set=address,b0,…" writes. The caller waits for each answer.
    /// </summary>
    internal class ChipCardCommunication
    {
        const int ChunkSize = 16;
        const int AnswerTimeoutMs = 5000;

        readonly Pump4000_MainDevice m_mainDevice;
        readonly string m_columnName;

        internal ChipCardCommunication(Pump4000_MainDevice mainDevice, string columnName)
        {
            m_mainDevice = mainDevice;
            m_columnName = columnName;
        }

        /// <summary>Reads a block into data[0…length) and checks its CRC.</summary>
        internal ChipCardResult ReadBlock(uint offset, byte[] data, uint length)
        {
            if (data == null || length < ChipCardConstants.BlockOverhead || data.Length < length)
            {
                return ChipCardResult.IllegalParam;
            }
            byte[] block = new byte[length];
            for (uint done = 0; done < length; done += ChunkSize)
            {
                uint count = Math.Min(ChunkSize, length - done);
                Pump4000ComPackage answer;
                ChipCardResult result = Request(string.Format(CultureInfo.InvariantCulture, "{0}get={1},{2}", m_columnName, offset + done, ChunkSize), out answer);
                if (result != ChipCardResult.Ok)
                {
                    return result;
                }
                string[] values = Pump4000Utilities.GetStringParametersFromResponse(answer.Response);
                if (values == null || values.Length < count + 1)
                {
                    return ChipCardResult.ReadWriteError;
                }
                for (uint i = 0; i < count; i++)
                {
                    byte value;
                    if (!byte.TryParse(values[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        return ChipCardResult.ReadWriteError;
                    }
                    block[done + i] = value;
                }
            }
            bool empty = true;
            foreach (byte b in block)
            {
                empty &= b == 0xFF;
            }
            if (empty)
            {
                return ChipCardResult.Empty;
            }
            if (!new CRCData(block).IsValidCRC)
            {
                return ChipCardResult.WrongCRC;
            }
            Array.Copy(block, data, length);
            return ChipCardResult.Ok;
        }

        /// <summary>Writes data[0…length) as a block (length and CRC are filled in).</summary>
        internal ChipCardResult WriteBlock(uint offset, byte[] data, uint length)
        {
            if (data == null || length < ChipCardConstants.BlockOverhead || data.Length < length)
            {
                return ChipCardResult.IllegalParam;
            }
            byte[] block = new byte[length];
            Array.Copy(data, block, length);
            // An erased block (all 0xFF) is written as it is, without length and CRC.
            bool erase = true;
            foreach (byte b in block)
            {
                erase &= b == 0xFF;
            }
            if (!erase)
            {
                new CRCData(block, length);
            }
            for (uint done = 0; done < length; done += ChunkSize)
            {
                uint count = Math.Min(ChunkSize, length - done);
                StringBuilder request = new StringBuilder();
                request.AppendFormat(CultureInfo.InvariantCulture, "{0}set={1}", m_columnName, offset + done);
                for (uint i = 0; i < count; i++)
                {
                    request.Append(',').Append(block[done + i].ToString(CultureInfo.InvariantCulture));
                }
                Pump4000ComPackage answer;
                ChipCardResult result = Request(request.ToString(), out answer);
                if (result != ChipCardResult.Ok)
                {
                    return result;
                }
            }
            return ChipCardResult.Ok;
        }

        ChipCardResult Request(string request, out Pump4000ComPackage answer)
        {
            answer = null;
            if (m_mainDevice.Driver.Comm == null)
            {
                return ChipCardResult.NotConnected;
            }
            Pump4000ComPackage received = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                m_mainDevice.TaskSend(new Pump4000ComPackage(request, package =>
                {
                    if (package.Result != ECommunicationResults.Pending)
                    {
                        received = package;
                        done.Set();
                    }
                }));
                if (!done.WaitOne(AnswerTimeoutMs))
                {
                    return ChipCardResult.Timeout;
                }
            }
            answer = received;
            switch (received.Result)
            {
                case ECommunicationResults.Ok:
                    return ChipCardResult.Ok;
                case ECommunicationResults.Timeout:
                    return ChipCardResult.Timeout;
                case ECommunicationResults.PortError:
                case ECommunicationResults.Flushed:
                    return ChipCardResult.NotConnected;
                default:
                    return ChipCardResult.ReadWriteError;
            }
        }
    }

    /// <summary>
    /// What every chip card section shares: the driver and device it belongs to, its write count,
    /// its version, and reading and writing its fields (little endian, text as 8-bit characters,
    /// dates as seconds since 1970).
    /// </summary>
    internal abstract class ChipCardInfoStructure
    {
        static readonly DateTime s_timeReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        protected Pump4000_Driver m_driver;
        protected IDevice m_owner;
        protected SetChipcardInfoCallback m_setCallback;
        protected CanUpdateChipcardInfo m_canUpdate;
        /// <summary>The write count of the section (0…3, cycling).</summary>
        protected byte countID;
        protected ChipCardStructVersion m_version = ChipCardStructVersion.Version0;

        /// <summary>A method writes a card field: the card must be in a state that takes writes.</summary>
        protected void OnPreflightCheckCardStatus(SetPropertyEventArgs args)
        {
            string cause;
            if (m_canUpdate != null && !m_canUpdate(ChipCardStructID.IDCount, m_version, out cause))
            {
                m_owner.AuditMessage(AuditLevel.UserError, string.Format(Properties.Resources.Err_Pf_Cannot_Write_Read_ChipcardInfo_F, cause));
            }
        }

        internal static void ClearCharArray(char[] array)
        {
            Array.Clear(array, 0, array.Length);
        }

        internal static string Time_t_32_To_Date(uint seconds)
        {
            return seconds == 0 || seconds == uint.MaxValue ? string.Empty
                : s_timeReference.AddSeconds(seconds).ToLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        internal static string Time_t_32_To_DateAndTime(uint seconds)
        {
            return seconds == 0 || seconds == uint.MaxValue ? string.Empty
                : s_timeReference.AddSeconds(seconds).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        internal static uint DateTime_To_Time_t(DateTime time)
        {
            double seconds = (time.ToUniversalTime() - s_timeReference).TotalSeconds;
            return seconds <= 0 ? 0 : (uint)seconds;
        }

        protected static void SetChar(char[] text, byte[] data, uint offset)
        {
            for (int i = 0; i < text.Length; i++)
            {
                data[offset + i] = (byte)text[i];
            }
        }

        protected static void ToChar(char[] text, byte[] data, uint offset)
        {
            for (int i = 0; i < text.Length; i++)
            {
                byte b = data[offset + i];
                text[i] = b == 0xFF ? '\0' : (char)b;
            }
        }

        protected static void SetUInt32(uint value, byte[] data, uint offset) { Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 4); }
        protected static uint ToUInt32(byte[] data, uint offset) { return BitConverter.ToUInt32(data, (int)offset); }
        protected static void SetUInt16(ushort value, byte[] data, uint offset) { Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 2); }
        protected static ushort ToUInt16(byte[] data, uint offset) { return BitConverter.ToUInt16(data, (int)offset); }
        protected static void SetInt16(short value, byte[] data, uint offset) { Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 2); }
        protected static short ToInt16(byte[] data, uint offset) { return BitConverter.ToInt16(data, (int)offset); }
        protected static void SetFloat(float value, byte[] data, uint offset) { Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 4); }
        protected static float ToFloat(byte[] data, uint offset) { return BitConverter.ToSingle(data, (int)offset); }

        /// <summary>Takes a written text into the field (cut to its length); false without a value.</summary>
        protected static bool UpdateStringValue(char[] field, SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs text = args as SetStringPropertyEventArgs;
            if (text == null || text.NewValue == null)
            {
                return false;
            }
            ClearCharArray(field);
            for (int i = 0; i < field.Length && i < text.NewValue.Length; i++)
            {
                field[i] = text.NewValue[i];
            }
            ((IStringProperty)args.Property).Update(new string(field).TrimEnd('\0'));
            return true;
        }

        /// <summary>Takes a written date text (seconds since 1970); false when it is no date.</summary>
        protected static bool UpdateDateValue(out uint field, SetPropertyEventArgs args)
        {
            field = 0;
            SetStringPropertyEventArgs text = args as SetStringPropertyEventArgs;
            DateTime time;
            if (text == null || !DateTime.TryParse(text.NewValue, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out time))
            {
                return false;
            }
            field = DateTime_To_Time_t(time);
            ((IStringProperty)args.Property).Update(Time_t_32_To_Date(field));
            return true;
        }

        protected static bool UpdateUInt32Value(out uint field, SetPropertyEventArgs args)
        {
            field = 0;
            double? value = NewNumber(args);
            if (!value.HasValue || value.Value < 0 || value.Value > uint.MaxValue)
            {
                return false;
            }
            field = (uint)Math.Round(value.Value);
            return true;
        }

        /// <summary>Takes a written number times the factor (e.g. 4.6 mm × 100 = 460).</summary>
        protected static bool UpdateUInt16Value(out ushort field, int factor, SetPropertyEventArgs args)
        {
            field = 0;
            double? value = NewNumber(args);
            if (!value.HasValue || value.Value * factor < 0 || value.Value * factor > ushort.MaxValue)
            {
                return false;
            }
            field = (ushort)Math.Round(value.Value * factor);
            return true;
        }

        protected static bool UpdateFloatValue(out float field, SetPropertyEventArgs args)
        {
            return UpdateFloatValue(out field, args, 1.0);
        }

        /// <summary>Takes a written number times the factor (e.g. a pressure in the card's unit).</summary>
        protected static bool UpdateFloatValue(out float field, SetPropertyEventArgs args, double factor)
        {
            field = 0f;
            double? value = NewNumber(args);
            if (!value.HasValue)
            {
                return false;
            }
            field = (float)(value.Value * factor);
            return true;
        }

        static double? NewNumber(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs d = args as SetDoublePropertyEventArgs;
            SetIntPropertyEventArgs i = args as SetIntPropertyEventArgs;
            if (d != null && d.NewValue.HasValue)
            {
                ((IDoubleProperty)args.Property).Update(d.NewValue);
                return d.NewValue.Value;
            }
            if (i != null && i.NewValue.HasValue)
            {
                ((IIntProperty)args.Property).Update(i.NewValue);
                return i.NewValue.Value;
            }
            return null;
        }
    }

    /// <summary>The flow handler types that get the capillary-flow diagnostics.</summary>
    internal static class FlowHandlerTypes
    {
        internal const EFlowHandlerType CapillaryFlow = EFlowHandlerType.Normal;
    }
}
