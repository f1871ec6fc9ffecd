// Stand-in for the GRAMS file converter: a reader of netCDF classic files (CDF-1 and 64-bit
// offset CDF-2), the container of AIA/ANDI chromatography files. It reads the header (dimensions,
// global attributes, variables) and the values of fixed-size and record variables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GCONVERT2Lib
{
    internal class NetCdfFile
    {
        private const int NcDimension = 0x0A;

        private const int NcVariable = 0x0B;

        private const int NcAttribute = 0x0C;

        private readonly byte[] m_Data;

        private int m_Pos;

        private readonly bool m_Offset64;

        private readonly int m_NumRecs;

        private readonly List<KeyValuePair<string, int>> m_Dims = new List<KeyValuePair<string, int>>();

        private readonly Dictionary<string, object> m_Attributes = new Dictionary<string, object>();

        private readonly Dictionary<string, Variable> m_Variables = new Dictionary<string, Variable>();

        private readonly int m_RecSize;

        private class Variable
        {
            public int[] DimIds;

            public int Type;

            public int VSize;

            public long Begin;

            public bool IsRecord;
        }

        public NetCdfFile(string path)
        {
            m_Data = File.ReadAllBytes(path);
            if (m_Data.Length < 8 || m_Data[0] != 'C' || m_Data[1] != 'D' || m_Data[2] != 'F' || (m_Data[3] != 1 && m_Data[3] != 2))
            {
                throw new FormatException("The file is not a netCDF classic file.");
            }
            m_Offset64 = m_Data[3] == 2;
            m_Pos = 4;
            m_NumRecs = ReadInt();
            int tag = ReadInt();
            int count = ReadInt();
            if (tag == NcDimension)
            {
                for (int i = 0; i < count; i++)
                {
                    string name = ReadName();
                    m_Dims.Add(new KeyValuePair<string, int>(name, ReadInt()));
                }
            }
            ReadAttributes(m_Attributes);
            tag = ReadInt();
            count = ReadInt();
            if (tag == NcVariable)
            {
                for (int i = 0; i < count; i++)
                {
                    string name = ReadName();
                    Variable v = new Variable { DimIds = new int[ReadInt()] };
                    for (int d = 0; d < v.DimIds.Length; d++)
                    {
                        v.DimIds[d] = ReadInt();
                    }
                    ReadAttributes(new Dictionary<string, object>());
                    v.Type = ReadInt();
                    v.VSize = ReadInt();
                    v.Begin = m_Offset64 ? ((long)ReadInt() << 32) | (uint)ReadInt() : (uint)ReadInt();
                    v.IsRecord = v.DimIds.Length > 0 && m_Dims[v.DimIds[0]].Value == 0;
                    m_Variables[name] = v;
                }
            }
            List<Variable> records = m_Variables.Values.Where(v => v.IsRecord).ToList();
            // A single record variable is stored without padding between records.
            m_RecSize = records.Count == 1 ? ElementCount(records[0], true) * TypeSize(records[0].Type) : records.Sum(v => v.VSize);
        }

        public bool HasVariable(string name) => m_Variables.ContainsKey(name);

        /// <summary>A global attribute as text (numbers joined by spaces), or null when absent.</summary>
        public string GetAttribute(string name)
        {
            if (!m_Attributes.TryGetValue(name, out object value))
            {
                return null;
            }
            return value is string text ? text : string.Join(" ", ((double[])value).Select(d => d.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>The values of a numeric variable, all records in order.</summary>
        public double[] GetValues(string name)
        {
            if (!m_Variables.TryGetValue(name, out Variable v))
            {
                return null;
            }
            int perRecord = ElementCount(v, true);
            int records = v.IsRecord ? m_NumRecs : 1;
            double[] result = new double[perRecord * records];
            int size = TypeSize(v.Type);
            for (int r = 0; r < records; r++)
            {
                long start = v.Begin + (long)r * m_RecSize;
                for (int i = 0; i < perRecord; i++)
                {
                    m_Pos = checked((int)(start + (long)i * size));
                    result[r * perRecord + i] = ReadValue(v.Type);
                }
            }
            return result;
        }

        /// <summary>The strings of a char variable: one per row of its last dimension, trimmed.</summary>
        public string[] GetStrings(string name)
        {
            if (!m_Variables.TryGetValue(name, out Variable v) || v.Type != 2)
            {
                return null;
            }
            int width = v.DimIds.Length > 0 ? m_Dims[v.DimIds[v.DimIds.Length - 1]].Value : 1;
            int rows = v.DimIds.Length > 1 ? ElementCount(v, false) / Math.Max(width, 1) : 1;
            string[] result = new string[rows];
            for (int r = 0; r < rows; r++)
            {
                result[r] = Encoding.ASCII.GetString(m_Data, checked((int)(v.Begin + (long)r * width)), width).TrimEnd('\0', ' ');
            }
            return result;
        }

        private int ElementCount(Variable v, bool perRecord)
        {
            int count = 1;
            for (int d = 0; d < v.DimIds.Length; d++)
            {
                if (d == 0 && v.IsRecord)
                {
                    count *= perRecord ? 1 : m_NumRecs;
                    continue;
                }
                count *= m_Dims[v.DimIds[d]].Value;
            }
            return count;
        }

        private void ReadAttributes(Dictionary<string, object> attributes)
        {
            int tag = ReadInt();
            int count = ReadInt();
            if (tag != NcAttribute)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                string name = ReadName();
                int type = ReadInt();
                int n = ReadInt();
                int start = m_Pos;
                if (type == 2)
                {
                    attributes[name] = Encoding.ASCII.GetString(m_Data, m_Pos, n).TrimEnd('\0', ' ');
                }
                else
                {
                    double[] values = new double[n];
                    for (int k = 0; k < n; k++)
                    {
                        values[k] = ReadValue(type);
                    }
                    attributes[name] = values;
                }
                m_Pos = start + Pad(n * TypeSize(type));
            }
        }

        private string ReadName()
        {
            int n = ReadInt();
            string name = Encoding.UTF8.GetString(m_Data, m_Pos, n);
            m_Pos += Pad(n);
            return name;
        }

        private double ReadValue(int type)
        {
            switch (type)
            {
                case 1:
                case 2:
                    return (sbyte)m_Data[m_Pos++];
                case 3:
                    return (short)ReadBigEndian(2);
                case 4:
                    return ReadInt();
                case 5:
                    return BitConverter.ToSingle(BitConverter.GetBytes((int)ReadBigEndian(4)), 0);
                case 6:
                    return BitConverter.Int64BitsToDouble((long)ReadBigEndian(8));
                default:
                    throw new FormatException("Unknown netCDF type " + type + ".");
            }
        }

        private int ReadInt() => (int)ReadBigEndian(4);

        private ulong ReadBigEndian(int bytes)
        {
            if (m_Pos + bytes > m_Data.Length)
            {
                throw new FormatException("The netCDF file is truncated.");
            }
            ulong value = 0;
            for (int i = 0; i < bytes; i++)
            {
                value = (value << 8) | m_Data[m_Pos++];
            }
            return value;
        }

        private static int TypeSize(int type) => type == 3 ? 2 : type == 4 || type == 5 ? 4 : type == 6 ? 8 : 1;

        private static int Pad(int n) => (n + 3) & ~3;
    }
}
