/*
 * Turns text into a Base64 string and back. Compress gzips the UTF-8 bytes and puts the original
 * byte count in front of them as 4 bytes. Decompress reads that count and inflates at most that
 * many bytes.
 */
using System;
using System.Text;
using System.IO.Compression;
using System.IO;

namespace Flux.Torrerix.Fluspeed.Shared
{
    public static class StringCompressor
    {
        public static string Compress(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so that ms is still readable after the zip is disposed; that
            // disposal writes the final gzip block.
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            ms.Position = 0;

            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            // Layout: 4-byte length, then the gzip data. For "hi" the length is 2, written by
            // BitConverter in the machine's byte order, which is 02 00 00 00 on a little-endian
            // host.
            byte[] gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        public static string Decompress(string compressedText)
        {
            // Null or empty input returns "". Compress("") still yields a non-empty string, which
            // decodes back to "".
            if (string.IsNullOrEmpty(compressedText))
            {
               return string.Empty;
            }
            
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            // Fewer than 4 bytes cannot hold the length header.
            if (gzBuffer.Length < 4)
            {
                throw new InvalidDataException("Compressed data is too short.");
            }

            using (MemoryStream ms = new MemoryStream())
            {
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                if (msgLength < 0)
                {
                    throw new InvalidDataException("Compressed data has an invalid length.");
                }

                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                ms.Position = 0;
                using (MemoryStream output = new MemoryStream())
                {
                    using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                    {
                        byte[] chunk = new byte[4096];
                        // Stops at msgLength bytes or at the end of the stream, whichever comes
                        // first; a short stream gives shorter text with no error. For 10000 bytes
                        // it reads 4096, 4096, then 1808.
                        int remaining = msgLength;
                        int read;
                        while (remaining > 0 && (read = zip.Read(chunk, 0, Math.Min(chunk.Length, remaining))) > 0)
                        {
                            output.Write(chunk, 0, read);
                            remaining -= read;
                        }
                    }

                    // GetBuffer may return an array larger than the data, so only output.Length
                    // bytes are decoded.
                    return Encoding.UTF8.GetString(output.GetBuffer(), 0, (int)output.Length);
                }
            }
        }
    }
}
