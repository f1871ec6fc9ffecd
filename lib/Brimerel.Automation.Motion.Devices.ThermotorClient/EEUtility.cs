using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace Brimerel.Automation.Motion.Devices.ThermotorClient
{
    /// <summary>
    /// Reads and writes the data EEPROM of a Thermotor module.
    /// </summary>
    /// <remarks>
    /// The data files sit one after another from offset 0: a zero-padded name of IdentifierLength
    /// bytes, a UInt16 length and the data. A name starting with 0x00 or 0xFF (erased EEPROM) ends
    /// the list. A file-system image file holds the same layout and is written as it is.
    /// </remarks>
    public static class EEUtility
    {
        private const Int32 HeaderLength = Thermotor.IdentifierLength + 2;

        /// <summary>
        /// Read every data file held in the module's data EEPROM.
        /// </summary>
        public static Collection<DataFile> GetDataFiles(Thermotor module)
        {
            Collection<DataFile> files = new Collection<DataFile>();
            UInt32 offset = 0;
            while (true)
            {
                Byte[] header = Read(module, offset, HeaderLength);
                if (header[0] == 0x00 || header[0] == 0xFF)
                {
                    return files;
                }
                DataFile file = new DataFile();
                file.Name = Encoding.ASCII.GetString(header, 0, Thermotor.IdentifierLength).TrimEnd('\0');
                Int32 length = BitConverter.ToUInt16(header, Thermotor.IdentifierLength);
                file.Data = Read(module, offset + HeaderLength, length);
                files.Add(file);
                offset += (UInt32)(HeaderLength + length);
            }
        }

        /// <summary>
        /// Write the data files to the module's data EEPROM, followed by the end mark.
        /// </summary>
        public static void PutDataFiles(Thermotor module, Collection<DataFile> files)
        {
            MemoryStream image = new MemoryStream();
            foreach (DataFile file in files)
            {
                Byte[] header = new Byte[HeaderLength];
                Byte[] name = Encoding.ASCII.GetBytes(file.Name);
                Array.Copy(name, header, Math.Min(name.Length, Thermotor.IdentifierLength));
                Array.Copy(BitConverter.GetBytes((UInt16)file.Data.Length), 0, header, Thermotor.IdentifierLength, 2);
                image.Write(header, 0, header.Length);
                image.Write(file.Data, 0, file.Data.Length);
            }
            image.WriteByte(0);
            Write(module, 0, image.ToArray());
        }

        /// <summary>
        /// Send an image (firmware for FirmwareBurn, or a file-system image) to the module's data
        /// EEPROM from offset 0.
        /// </summary>
        public static void ImagePut(Thermotor module, Stream image)
        {
            MemoryStream buffer = new MemoryStream();
            image.CopyTo(buffer);
            Write(module, 0, buffer.ToArray());
        }

        private static Byte[] Read(Thermotor module, UInt32 offset, Int32 count)
        {
            Byte[] result = new Byte[count];
            for (Int32 done = 0; done < count; )
            {
                Byte length = (Byte)Math.Min(Thermotor.ByteArrayLength, count - done);
                Byte[] block;
                module.EERead(offset + (UInt32)done, length, out block);
                Array.Copy(block, 0, result, done, length);
                done += length;
            }
            return result;
        }

        private static void Write(Thermotor module, UInt32 offset, Byte[] data)
        {
            for (Int32 done = 0; done < data.Length; )
            {
                Byte length = (Byte)Math.Min(Thermotor.ByteArrayLength, data.Length - done);
                module.EEWrite(offset + (UInt32)done, data, done, length);
                done += length;
            }
        }
    }
}
