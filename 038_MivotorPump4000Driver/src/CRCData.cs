/*
 * Computes and checks a table-driven CRC-16 over a byte frame whose last two bytes hold the
 * checksum. The table uses polynomial 0x1021, and each calculation starts from zero. The first
 * constructor writes a length into bytes 1 and 2 and then writes the CRC into the frame in place.
 * The second constructor wraps a received frame so that IsValidCRC can recompute the checksum and
 * compare it. Both constructors call Init first, because the lookup table is static and is filled
 * on first use.
 */
using System;

namespace Mivotor.Pump4000Driver
{
    class CRCData
    {
        #region Constants
        private const int c_num_elements = 256;
        private const int c_num_bits = 8;
        #endregion
        
        private ushort length;
        private Byte[] dataWithCRC;
        private ushort crc16;

        // The CRC's are computed using polynomials.
        private static ushort[] s_lbCRC16Table;
        private static bool s_isInitialized = false;

        internal CRCData(byte[] input, uint length)
        {
            Init();
            this.dataWithCRC = input;
            // The length is stored low byte first: 300 gives byte 1 = 44 and byte 2 = 1. A length
            // above 65535 makes Convert.ToByte throw.
            dataWithCRC[1] = Convert.ToByte(length % 256);
            dataWithCRC[2] = Convert.ToByte(length >> 8);
            this.crc16 = CalcCRC();
            this.WriteCRC();
        }

        internal CRCData(byte[] input)
        {
            Init();
            this.dataWithCRC = input;
            this.length = Convert.ToUInt16((input[1]) + (input[2]) * 256);
            this.crc16 = Convert.ToUInt16((input[input.Length-2]) * c_num_elements + (input[input.Length-1]));
        }

        internal bool IsValidCRC { get { return TestCRC(); } }

        private void Init()
        {
                if (!s_isInitialized)
                {
                    s_lbCRC16Table = new ushort[c_num_elements];  // 256 for 8-bit tables.

                    ushort i = 0;
                    ushort j = 0;
                    ushort temp = 0;

                    for (i = 0; i < c_num_elements; i++)
                    {
                        // Each table entry is the register value after byte i, placed in the high
                        // byte, has been shifted through eight shift-and-xor steps with 0x1021.
                        temp = (ushort)(i << (c_num_bits));
                        for (j = 0; j < c_num_bits; j++)
                        {
                            temp = (ushort)((temp << 1) ^ (((temp & 0x8000) != 0) ? 0x1021 : 0));
                        }
                        s_lbCRC16Table[i] = (ushort)(temp & 0xFFFF);
                    }
                    s_isInitialized = true;
                }
        }

        

        private ushort CalcCRC()
        {
            ushort index = 0;
            // The last two bytes are left out because they are where the checksum is stored.
            for (int i = 0; i < dataWithCRC.Length - 2; i++)
            {
                index = (ushort)(s_lbCRC16Table[((ushort)((index >> (c_num_bits)) ^ dataWithCRC[i]) & 0xFF)] ^ ((ushort)(index << (c_num_bits))));
            }
            return index;
        }

        private void WriteCRC()
        {
            ushort tempCRC = CalcCRC();
            dataWithCRC[dataWithCRC.Length - 1] = Convert.ToByte(tempCRC >> 8);
            // The checksum is stored low byte first, which is the order TestCRC reads it back in.
            dataWithCRC[dataWithCRC.Length - 2] = Convert.ToByte(tempCRC % 256);
        }

        private bool TestCRC()
        {
            ushort tempCRC = CalcCRC();
            ushort readCRC = (ushort) (dataWithCRC[dataWithCRC.Length - 2] + dataWithCRC[dataWithCRC.Length - 1] * 256);
            return (tempCRC == readCRC);
        }
        
    }
}
