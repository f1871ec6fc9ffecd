// Stand-in for the firmware build of the simulated Thermotor modules: makes firmware images in the
// layout SimulatedModule boots from, as a raw .img file or as an Intel HEX file for the loader.
using System;
using System.Globalization;
using System.Text;

namespace ThermotorBusSimulator
{
    /// <summary>
    /// A firmware image starts with a 32-byte header: "TMFW", UInt32 total length, UInt16 major,
    /// UInt16 minor and a 20-byte zero-padded patch text; the code follows.
    /// </summary>
    public static class FirmwareImage
    {
        public const Int32 HeaderLength = 32;
        public static readonly Byte[] Magic = Encoding.ASCII.GetBytes("TMFW");

        /// <summary>
        /// Make an image with codeLength bytes of code after the header.
        /// </summary>
        public static Byte[] Create(UInt16 major, UInt16 minor, String patch, Int32 codeLength)
        {
            Byte[] image = new Byte[HeaderLength + codeLength];
            Array.Copy(Magic, image, 4);
            Array.Copy(BitConverter.GetBytes(image.Length), 0, image, 4, 4);
            Array.Copy(BitConverter.GetBytes(major), 0, image, 8, 2);
            Array.Copy(BitConverter.GetBytes(minor), 0, image, 10, 2);
            Byte[] text = Encoding.ASCII.GetBytes(patch);
            Array.Copy(text, 0, image, 12, Math.Min(text.Length, 20));
            for (Int32 i = HeaderLength; i < image.Length; i++)
            {
                image[i] = (Byte)((i * 7) + major + minor);
            }
            return image;
        }

        /// <summary>
        /// Read the version of a valid image; false when the header does not describe one that fits
        /// in the given bytes.
        /// </summary>
        public static bool TryReadHeader(Byte[] bytes, out Int32 length, out UInt16 major, out UInt16 minor, out String patch)
        {
            length = 0;
            major = minor = 0;
            patch = null;
            if (bytes.Length < HeaderLength || Encoding.ASCII.GetString(bytes, 0, 4) != "TMFW")
            {
                return false;
            }
            length = BitConverter.ToInt32(bytes, 4);
            if (length < HeaderLength || length > bytes.Length)
            {
                return false;
            }
            major = BitConverter.ToUInt16(bytes, 8);
            minor = BitConverter.ToUInt16(bytes, 10);
            patch = Encoding.ASCII.GetString(bytes, 12, 20).TrimEnd('\0');
            return true;
        }

        /// <summary>
        /// Write an image as Intel HEX data records of 16 bytes from flash address 0, with the
        /// end-of-file record.
        /// </summary>
        public static String ToIntelHex(Byte[] image)
        {
            StringBuilder hex = new StringBuilder();
            for (Int32 offset = 0; offset < image.Length; offset += 16)
            {
                Int32 count = Math.Min(16, image.Length - offset);
                Byte sum = (Byte)(count + (offset >> 8) + offset);
                hex.AppendFormat(CultureInfo.InvariantCulture, ":{0:X2}{1:X4}00", count, offset);
                for (Int32 i = 0; i < count; i++)
                {
                    hex.Append(image[offset + i].ToString("X2", CultureInfo.InvariantCulture));
                    sum += image[offset + i];
                }
                hex.AppendLine(((Byte)(-sum)).ToString("X2", CultureInfo.InvariantCulture));
            }
            hex.AppendLine(":00000001FF");
            return hex.ToString();
        }
    }
}
