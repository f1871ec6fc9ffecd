using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Brimerel.Automation.Motion.Devices.ThermotorClient;

namespace Brimerel.Automation.Motion.Devices.ThermotorLoaderClient
{
    /// <summary>
    /// Programs and verifies a firmware file through the boot loader.
    /// </summary>
    /// <remarks>
    /// The firmware file is Intel HEX: data records (type 00), extended segment (02) and extended
    /// linear (04) address records and the end-of-file record (01). Other record types are
    /// skipped. A file that cannot be read raises ThermotorException, like a loader error.
    /// </remarks>
    public static class Programmer
    {
        private class Record
        {
            public UInt32 Address;
            public Byte[] Data;
        }

        /// <summary>
        /// Erase the flash and write every data record of the file.
        /// </summary>
        public static void Program(ThermotorLoader loader, Collection<string> log, string file)
        {
            List<Record> records = ReadHexFile(file);
            log.Add("Erasing flash.");
            loader.Erase();
            Int32 total = 0;
            foreach (Record record in records)
            {
                for (Int32 done = 0; done < record.Data.Length; )
                {
                    Byte length = (Byte)Math.Min(ThermotorLoader.BlockLength, record.Data.Length - done);
                    loader.Write(record.Address + (UInt32)done, record.Data, done, length);
                    done += length;
                }
                total += record.Data.Length;
            }
            log.Add(String.Format(CultureInfo.InvariantCulture, "Programmed {0} bytes from {1}.", total, Path.GetFileName(file)));
        }

        /// <summary>
        /// Read back every data record of the file and compare it with the flash. The first
        /// difference raises ThermotorException. When verbose is set, each record is logged.
        /// </summary>
        public static void Verify(ThermotorLoader loader, Collection<string> log, string file, bool verbose)
        {
            List<Record> records = ReadHexFile(file);
            Int32 total = 0;
            foreach (Record record in records)
            {
                for (Int32 done = 0; done < record.Data.Length; )
                {
                    Byte length = (Byte)Math.Min(ThermotorLoader.BlockLength, record.Data.Length - done);
                    Byte[] flash;
                    loader.Read(record.Address + (UInt32)done, length, out flash);
                    for (Int32 i = 0; i < length; i++)
                    {
                        if (flash[i] != record.Data[done + i])
                        {
                            String message = String.Format(CultureInfo.InvariantCulture, "Verify failed at address 0x{0:x8}: read 0x{1:x2}, expected 0x{2:x2}.",
                                record.Address + done + i, flash[i], record.Data[done + i]);
                            log.Add(message);
                            throw new ThermotorException(message);
                        }
                    }
                    done += length;
                }
                if (verbose)
                {
                    log.Add(String.Format(CultureInfo.InvariantCulture, "Verified {0} bytes at 0x{1:x8}.", record.Data.Length, record.Address));
                }
                total += record.Data.Length;
            }
            log.Add(String.Format(CultureInfo.InvariantCulture, "Verified {0} bytes from {1}.", total, Path.GetFileName(file)));
        }

        private static List<Record> ReadHexFile(string file)
        {
            List<Record> records = new List<Record>();
            UInt32 baseAddress = 0;
            String[] lines = File.ReadAllLines(file);
            for (Int32 n = 0; n < lines.Length; n++)
            {
                String line = lines[n].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                Byte[] bytes;
                try
                {
                    if (line[0] != ':' || line.Length % 2 == 0)
                    {
                        throw new FormatException();
                    }
                    bytes = new Byte[(line.Length - 1) / 2];
                    for (Int32 i = 0; i < bytes.Length; i++)
                    {
                        bytes[i] = Byte.Parse(line.Substring(1 + (2 * i), 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    }
                }
                catch (FormatException)
                {
                    throw new ThermotorException(String.Format(CultureInfo.InvariantCulture, "{0}, line {1}: not an Intel HEX record.", Path.GetFileName(file), n + 1));
                }
                Byte sum = 0;
                foreach (Byte b in bytes)
                {
                    sum += b;
                }
                if (bytes.Length < 5 || bytes.Length != bytes[0] + 5 || sum != 0)
                {
                    throw new ThermotorException(String.Format(CultureInfo.InvariantCulture, "{0}, line {1}: bad record length or checksum.", Path.GetFileName(file), n + 1));
                }
                UInt32 offset = (UInt32)((bytes[1] << 8) | bytes[2]);
                switch (bytes[3])
                {
                    case 0x00:
                        Record record = new Record();
                        record.Address = baseAddress + offset;
                        record.Data = new Byte[bytes[0]];
                        Array.Copy(bytes, 4, record.Data, 0, bytes[0]);
                        records.Add(record);
                        break;
                    case 0x01:
                        return records;
                    case 0x02:
                        baseAddress = (UInt32)((bytes[4] << 8) | bytes[5]) << 4;
                        break;
                    case 0x04:
                        baseAddress = (UInt32)((bytes[4] << 8) | bytes[5]) << 16;
                        break;
                }
            }
            return records;
        }
    }
}
