/*
 * Measures how fast raw instrument bytes are turned into DataSet objects. Main fills a 4096-byte
 * buffer, resolves the data set type registered as "STA", parses once, wraps the result in a
 * DataPackage and then times 1000 more parses. ParseDataSets reads the field attributes of the
 * type and either repeats one array field or walks numbered fields in order. It builds each
 * multi-byte value most significant byte first through the explicit-layout union structs. Parse3DD
 * decodes a block of 1024 four-byte values with arithmetic instead of the unions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    class Program
    {
        static void Main(string[] args)
        {
            // Every byte is 1, so each Int32 decoded from the buffer is 0x01010101, which is
            // 16843009.
            byte[] data = new byte[4096];

            for (int i = 0; i < 4096; i++)
            {
                data[i] = 1;
            }

            string dataSetName = "STA";
            // The name is resolved through DataSet, so the layout used below comes from the
            // attributes on whichever class carries that data set name.
            Type dataSetType = DataSet.GetDataSetType(dataSetName);
            List<DataSet> dataSets = ParseDataSets(dataSetType, data);
            new DataPackage(dataSetName, 123L, 456L, dataSets);

            // Wall-clock timing with DateTime.UtcNow around 1000 parses of the same buffer, each
            // pass creating fresh data set objects.
            DateTime start = DateTime.UtcNow;
            for (int i = 0; i < 1000; i++)
            {
                dataSets = ParseDataSets(dataSetType, data);
            }
            TimeSpan elapsed = DateTime.UtcNow - start;
        }

        /// <summary>
        /// Requires at least 4096 bytes in data, four per element.
        /// </summary>
        internal static void Parse3DD(int frameTimeMilliSeconds, byte[] data, int demoOffsetMs, Boolean isAutozero)
        {
            const short k_numSensorElements = 1024;

            int[] reading = new int[k_numSensorElements];

		    // Copy data to integer.
		    int dataOffset = 0;

            for ( int i = 0; i < k_numSensorElements; i++ )
            {
                // Each multiplication by 0x100 shifts left one byte, so the bytes 0x00, 0x00,
                // 0x01, 0x02 give 0x0102, which is 258. A first byte of 0x80 or more wraps to a
                // negative int in the default unchecked context.
                reading[i] = ( ( ( ( ( ( data[dataOffset++] * 0x100 )
                    + data[dataOffset++] ) * 0x100 )
                    + data[dataOffset++] ) * 0x100 )
                    + data[dataOffset++] );
            }
        }


        /// <summary>
        /// Returns the data sets in buffer order. The list is empty when even the first record
        /// cannot be completed.
        /// </summary>
        static List<DataSet> ParseDataSets(Type dataSetType, byte[] data)
        {
            Dictionary<String, StatusFieldAttribute> attributes = DataSet.GetFieldAttribute(dataSetType);
            // The unions are reused for every value. Each read overwrites all of their bytes
            // first, so no earlier value leaks into the next result.
            UnionInt16 unionInt16 = new UnionInt16();
            UnionInt32 unionInt32 = new UnionInt32();
            UnionInt64 unionInt64 = new UnionInt64();
            List<DataSet> resultlist = new List<DataSet>();
            int i = 0;
            int length = data.Length;

            // Any exception, such as an index past the end of data, ends parsing without a report
            // and keeps the data sets collected so far. A record cut short is never added, because
            // it is created only after all of its bytes are read.
            try
            {

                // A layout with exactly one attribute, under the empty key and marked as an array,
                // is read as repeated arrays. Every other layout goes through the numbered-field
                // branch.
                if (attributes.Count == 1 && attributes.ContainsKey("") && attributes[""].IsArray)
                {
                    // Repeats until the read index reaches the end of data. A final partial array
                    // runs past the buffer and ends parsing through the catch.
                    do
                    {
                        //Assure initialization
                        DataSet dataSet = null;

                        StatusFieldAttribute fieldInformation = attributes[""];
                        // Each pass consumes ArrayLength times the element width. For 1024 Int32
                        // elements that is 4096 bytes, so the buffer from Main would fill exactly
                        // one data set.
                        int arrayLength = fieldInformation.ArrayLength;
                        Object[] dataOfDataSet = new Object[arrayLength];
                        switch (fieldInformation.ElementType)
                        {
                            case ElementType.Byte:
                                for (int k = 0; k < arrayLength; k++)
                                {
                                    dataOfDataSet[k] = data[i++];

                                }
                                break;
                            case ElementType.Int16:
                                for (int k = 0; k < arrayLength; k++)
                                {
                                    // The first byte goes into byte1, the high byte on a
                                    // little-endian platform. The pair 0x01, 0x02 yields 258 as
                                    // both result and uresult, while 0xFF, 0xFF yields -1 as
                                    // result but 65535 as uresult.
                                    unionInt16.byte1 = data[i++];
                                    unionInt16.byte0 = data[i++];
                                    dataOfDataSet[k] = unionInt16.result;
                                }
                                break;
                            case ElementType.UInt16:
                                for (int k = 0; k < arrayLength; k++)
                                {
                                    unionInt16.byte1 = data[i++];
                                    unionInt16.byte0 = data[i++];
                                    dataOfDataSet[k] = unionInt16.uresult;
                                }
                                break;
                            case ElementType.Int32:
                                for (int k = 0; k < arrayLength; k++)
                                {
                                    // Same order over four bytes, most significant first, so 0x00,
                                    // 0x00, 0x01, 0x00 gives 256.
                                    unionInt32.byte3 = data[i++];
                                    unionInt32.byte2 = data[i++];
                                    unionInt32.byte1 = data[i++];
                                    unionInt32.byte0 = data[i++];
                                    dataOfDataSet[k] = unionInt32.result;
                                }
                                break;
                            case ElementType.UInt32:
                                for (int k = 0; k < arrayLength; k++)
                                {
                                    unionInt32.byte3 = data[i++];
                                    unionInt32.byte2 = data[i++];
                                    unionInt32.byte1 = data[i++];
                                    unionInt32.byte0 = data[i++];
                                    dataOfDataSet[k] = unionInt32.uresult;
                                }
                                break;
                            case ElementType.Int64:
                                for (int k = 0; k < arrayLength; k++)
                                {
                                    // Eight bytes, most significant first, filling byte7 down to
                                    // byte0.
                                    unionInt64.byte7 = data[i++];
                                    unionInt64.byte6 = data[i++];
                                    unionInt64.byte5 = data[i++];
                                    unionInt64.byte4 = data[i++];
                                    unionInt64.byte3 = data[i++];
                                    unionInt64.byte2 = data[i++];
                                    unionInt64.byte1 = data[i++];
                                    unionInt64.byte0 = data[i++];
                                    dataOfDataSet[k] = unionInt64.result;
                                }
                                break;
                            case ElementType.UInt64:
                                for (int k = 0; k < arrayLength; k++)
                                {
                                    unionInt64.byte7 = data[i++];
                                    unionInt64.byte6 = data[i++];
                                    unionInt64.byte5 = data[i++];
                                    unionInt64.byte4 = data[i++];
                                    unionInt64.byte3 = data[i++];
                                    unionInt64.byte2 = data[i++];
                                    unionInt64.byte1 = data[i++];
                                    unionInt64.byte0 = data[i++];
                                    dataOfDataSet[k] = unionInt64.uresult;
                                }
                                break;
                            // An element type outside the listed ones nulls the buffer, so the
                            // check below stops the loop without creating a data set.
                            default:
                                //Definitly not expected, programming error
                                dataOfDataSet = null;
                                break;
                        }

                        //If any error occured (default with faulty programming) break
                        if (dataOfDataSet == null)
                        {
                            break;
                        }

                        // If the type has no public parameterless constructor, or does not derive
                        // from DataSet, the next lines throw and parsing ends through the catch.
                        dataSet = Activator.CreateInstance(dataSetType) as DataSet;
                        // The array form passes the values by position as an object array, unlike
                        // the dictionary keyed by meaning in the other branch, under the same
                        // formatter name string.
                        dataSet.SetObjectData(dataOfDataSet, "MivotorFirmwarePlatformFormatter");
                        resultlist.Add(dataSet);
                    }
                    while (i < length);
                }
                else
                {

                    // Each pass builds one record and repeats while at least two unread bytes
                    // remain, so a single trailing byte is left unparsed.
                    do
                    {
                        //Assure initialization
                        DataSet dataSet = null;

                        Dictionary<String, Object> dataSetEntries = new Dictionary<String, Object>();
                        // Fields are looked up by the keys "0" up to Count - 1 in that order,
                        // which fixes the byte order of the record. A key absent from the
                        // dictionary is skipped and consumes no bytes.
                        for (int j = 0; j < attributes.Count; j++)
                        {
                            if (attributes != null)
                            {
                                if (attributes.ContainsKey(j.ToString() ?? ""))
                                {
                                    if (attributes[j.ToString() ?? ""] != null)
                                    {
                                        StatusFieldAttribute fieldInformation = attributes[j.ToString() ?? ""];

                                        if (fieldInformation != null)
                                        {
                                            switch (fieldInformation.ElementType)
                                            {
                                                case ElementType.Byte:
                                                    // Values are stored under the meaning of the field,
                                                    // so two fields with the same meaning both consume
                                                    // bytes but keep only the later value.
                                                    dataSetEntries[fieldInformation.Meaning] = data[i++];
                                                    break;
                                                case ElementType.Int16:
                                                    unionInt16.byte1 = data[i++];
                                                    unionInt16.byte0 = data[i++];
                                                    dataSetEntries[fieldInformation.Meaning] = unionInt16.result;
                                                    break;
                                                case ElementType.UInt16:
                                                    unionInt16.byte1 = data[i++];
                                                    unionInt16.byte0 = data[i++];
                                                    dataSetEntries[fieldInformation.Meaning] = unionInt16.uresult;
                                                    break;
                                                case ElementType.Int32:
                                                    unionInt32.byte3 = data[i++];
                                                    unionInt32.byte2 = data[i++];
                                                    unionInt32.byte1 = data[i++];
                                                    unionInt32.byte0 = data[i++];
                                                    dataSetEntries[fieldInformation.Meaning] = unionInt32.result;
                                                    break;
                                                case ElementType.UInt32:
                                                    unionInt32.byte3 = data[i++];
                                                    unionInt32.byte2 = data[i++];
                                                    unionInt32.byte1 = data[i++];
                                                    unionInt32.byte0 = data[i++];
                                                    dataSetEntries[fieldInformation.Meaning] = unionInt32.uresult;
                                                    break;
                                                case ElementType.Int64:
                                                    unionInt64.byte7 = data[i++];
                                                    unionInt64.byte6 = data[i++];
                                                    unionInt64.byte5 = data[i++];
                                                    unionInt64.byte4 = data[i++];
                                                    unionInt64.byte3 = data[i++];
                                                    unionInt64.byte2 = data[i++];
                                                    unionInt64.byte1 = data[i++];
                                                    unionInt64.byte0 = data[i++];
                                                    dataSetEntries[fieldInformation.Meaning] = unionInt64.result;
                                                    break;
                                                case ElementType.UInt64:
                                                    unionInt64.byte7 = data[i++];
                                                    unionInt64.byte6 = data[i++];
                                                    unionInt64.byte5 = data[i++];
                                                    unionInt64.byte4 = data[i++];
                                                    unionInt64.byte3 = data[i++];
                                                    unionInt64.byte2 = data[i++];
                                                    unionInt64.byte1 = data[i++];
                                                    unionInt64.byte0 = data[i++];
                                                    dataSetEntries[fieldInformation.Meaning] = unionInt64.uresult;
                                                    break;
                                                default:
                                                    // An unlisted element type skips that field without
                                                    // consuming bytes and moves on to the next index.
                                                    continue;

                                            }



                                        }


                                    }
                                }
                            }
                        }
                        // If no field produced a value, the read index did not move, so stopping
                        // here keeps the loop from repeating forever.
                        if (dataSetEntries.Count <= 0) break;
                        dataSet = Activator.CreateInstance(dataSetType) as DataSet;
                        dataSet.SetObjectData(dataSetEntries, "MivotorFirmwarePlatformFormatter");
                        resultlist.Add(dataSet);
                    } while (i < length - 1);
                }
            }
            catch (Exception)
            {

            }

            return resultlist;
        }


        /// <summary>
        /// The explicit layout places the bytes over the integer fields, so byte0 is the least
        /// significant byte on a little-endian platform. result and uresult read the same bits as
        /// signed and unsigned.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        protected struct UnionInt16
        {
            [FieldOffset(0)]
            public byte byte0;

            [FieldOffset(1)]
            public byte byte1;

            [FieldOffset(0)]
            public Int16 result;

            [FieldOffset(0)]
            public UInt16 uresult;

        }

        /// <summary>
        /// Four-byte version, where byte3 is the most significant byte on a little-endian platform.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        protected struct UnionInt32
        {
            [FieldOffset(0)]
            public byte byte0;

            [FieldOffset(1)]
            public byte byte1;

            [FieldOffset(2)]
            public byte byte2;

            [FieldOffset(3)]
            public byte byte3;

            [FieldOffset(0)]
            public Int32 result;

            [FieldOffset(0)]
            public UInt32 uresult;
        }

        /// <summary>
        /// Eight-byte version, where byte7 is the most significant byte on a little-endian
        /// platform.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        protected struct UnionInt64
        {
            [FieldOffset(0)]
            public byte byte0;

            [FieldOffset(1)]
            public byte byte1;

            [FieldOffset(2)]
            public byte byte2;

            [FieldOffset(3)]
            public byte byte3;

            [FieldOffset(4)]
            public byte byte4;

            [FieldOffset(5)]
            public byte byte5;

            [FieldOffset(6)]
            public byte byte6;

            [FieldOffset(7)]
            public byte byte7;

            [FieldOffset(0)]
            public Int64 result;

            [FieldOffset(0)]
            public UInt64 uresult;
        }
    }
}
