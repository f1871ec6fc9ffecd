/*
 * Converts between .NET numeric values and big-endian byte sequences for the instrument protocol
 * used by GCBase. The readers copy the bytes they need into a new array in reverse order and hand
 * it to BitConverter. The writers take the BitConverter bytes, reverse them, and block-copy them
 * into the caller's buffer at the given index. The reversal happens unconditionally, so the output
 * is big-endian only when BitConverter itself is little-endian. The 24-bit readers are the
 * exception: they build the value by shifting, so they reverse nothing.
 */
using System;

namespace Brimerel.GCMS.GC.Inst
{
    public static class BigEndianBitConverter
    {
        public static short ToInt16(byte[] buffer, int index)
        {
            return BitConverter.ToInt16(BigEndianBitConverter.GetReverseBytes(buffer, index, 2), 0);
        }

        public static ushort ToUInt16(byte[] buffer, int index)
        {
            return BitConverter.ToUInt16(BigEndianBitConverter.GetReverseBytes(buffer, index, 2), 0);
        }

        /// <summary>
        /// Sign-extends the unsigned 24-bit result. Bytes FF FF FE read as 0xFFFFFE; bit 23 is set,
        /// so OR-ing in 0xFF000000 gives 0xFFFFFFFE, which casts to -2. Bytes 7F FF FF stay
        /// 8388607.
        /// </summary>
        public static int ToInt24(byte[] buffer, int index)
        {
            var value = BigEndianBitConverter.ToUInt24(buffer, index);
            
            // If the most significant bit is set (not 0) then it is negative
            // so the value needs to be sign-extended
            if ((value & (uint)0x800000) != 0) value |= (uint)0xFF000000;

            return (int)value;
        }

        /// <summary>
        /// Accumulates the three bytes, most significant first: for 12 34 56, retval goes 0x12,
        /// then 0x1234, then 0x123456. Unlike the other readers, it checks its own arguments. The
        /// index must leave room for three bytes, so in a 5-byte buffer only indexes 0 to 2 are
        /// accepted.
        /// </summary>
        public static uint ToUInt24(byte[] buffer, int index)
        {
            if (buffer == null) throw new ArgumentNullException();
            if (index < 0 || index > buffer.Length - 3) throw new ArgumentOutOfRangeException();

            uint retval = 0;

            for (int k = 0; k < 3; k++)
            {
                retval = (retval<<8) + buffer[index + k];
            }

            return retval;
        }

        public static int ToInt32(byte[] buffer, int index)
        {
            return BitConverter.ToInt32(BigEndianBitConverter.GetReverseBytes(buffer, index, 4), 0);
        }

        public static uint ToUInt32(byte[] buffer, int index)
        {
            return BitConverter.ToUInt32(BigEndianBitConverter.GetReverseBytes(buffer, index, 4), 0);
        }

        /// <summary>
        /// The four bytes are reinterpreted as an IEEE 754 single, not converted numerically, so
        /// the byte order must match the sender exactly.
        /// </summary>
        public static float ToSingle(byte[] buffer, int index)
        {
            return BitConverter.ToSingle(BigEndianBitConverter.GetReverseBytes(buffer, index, 4), 0);
        }

        public static double ToDouble(byte[] buffer, int index)
        {
            return BitConverter.ToDouble(BigEndianBitConverter.GetReverseBytes(buffer, index, 8), 0);
        }

        /// <summary>
        /// Each Put method overwrites exactly the value's width, starting at index, and leaves the
        /// rest of the buffer untouched. Buffer.BlockCopy throws if fewer bytes than that remain
        /// after index.
        /// </summary>
        public static void PutInt16(short value, byte[] buffer, int index)
        {
            Buffer.BlockCopy(BigEndianBitConverter.GetBytes(value), 0, buffer, index, 2);
        }

        public static void PutUInt16(ushort value, byte[] buffer, int index)
        {
            Buffer.BlockCopy(BigEndianBitConverter.GetBytes(value), 0, buffer, index, 2);
        }

        public static void PutInt32(int value, byte[] buffer, int index)
        {
            Buffer.BlockCopy(BigEndianBitConverter.GetBytes(value), 0, buffer, index, 4);
        }

        public static void PutUInt32(uint value, byte[] buffer, int index)
        {
            Buffer.BlockCopy(BigEndianBitConverter.GetBytes(value), 0, buffer, index, 4);
        }

        public static void PutSingle(float value, byte[] buffer, int index)
        {
            Buffer.BlockCopy(BigEndianBitConverter.GetBytes(value), 0, buffer, index, 4);
        }

        public static void PutDouble(double value, byte[] buffer, int index)
        {
            Buffer.BlockCopy(BigEndianBitConverter.GetBytes(value), 0, buffer, index, 8);
        }

        /// <summary>
        /// GetBytes((short)0x1234) returns {0x12, 0x34}: most significant byte first.
        /// </summary>
        public static byte[] GetBytes(short value)
        {
            return BigEndianBitConverter.GetReverseBytes(BitConverter.GetBytes(value));
        }

        public static byte[] GetBytes(ushort value)
        {
            return BigEndianBitConverter.GetReverseBytes(BitConverter.GetBytes(value));
        }

        public static byte[] GetBytes(int value)
        {
            return BigEndianBitConverter.GetReverseBytes(BitConverter.GetBytes(value));
        }

        public static byte[] GetBytes(uint value)
        {
            return BigEndianBitConverter.GetReverseBytes(BitConverter.GetBytes(value));
        }

        public static byte[] GetBytes(float value)
        {
            return BigEndianBitConverter.GetReverseBytes(BitConverter.GetBytes(value));
        }

        public static byte[] GetBytes(double value)
        {
            return BigEndianBitConverter.GetReverseBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Reverses the whole array into a new array; the argument must not be null, because its
        /// Length is read first.
        /// </summary>
        public static byte[] GetReverseBytes(byte[] buffer)
        {
            return BigEndianBitConverter.GetReverseBytes(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Returns a new array of count bytes taken from buffer[index] to buffer[index + count - 1]
        /// in reverse order, without changing the source. For example, buffer {1,2,3,4,5} with
        /// index 1 and count 3 gives {4,3,2}. There is no range check here, so an index or count
        /// past the end raises IndexOutOfRangeException inside the loop.
        /// </summary>
        public static byte[] GetReverseBytes(byte[] buffer, int index, int count)
        {
            var buff = new byte[count];
            for (int i = 0; i < count; i++)
            {
                buff[i] = buffer[index + count - i - 1];
            }
            return buff;
        }
    }
}
