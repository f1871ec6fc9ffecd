/*
 * Packs a string into base64 text and back. Compress encodes the string as UTF-8, gzips it, puts
 * the uncompressed byte count in front as a 4-byte integer, and base64-encodes the result.
 * Decompress reverses these steps and sizes its output buffer from that count, so it expects
 * exactly the layout Compress writes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BrimerelFisher.Foundation.Acquisition
{
public class StringCompressor
{
    /// <summary>
    /// Compresses the string.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns></returns>
    public static string Compress(string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        var stream = new MemoryStream();
        // leaveOpen is true so the MemoryStream survives disposal of the GZipStream. The
        // GZipStream must be disposed before reading, because disposal writes the remaining
        // compressed bytes and the gzip trailer.
        using (var gZipStream = new GZipStream(stream, CompressionMode.Compress, true))
        {
            gZipStream.Write(bytes, 0, bytes.Length);
        }
        stream.Position = 0;

        var compressedData = new byte[stream.Length];
        stream.Read(compressedData, 0, compressedData.Length);

        // The layout is the 4-byte length followed by the gzip data. For a 10-byte UTF-8 input,
        // the first 4 bytes hold 10 in the machine's byte order.
        var gZipBuffer = new byte[compressedData.Length + 4];
        Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
        Buffer.BlockCopy(BitConverter.GetBytes(bytes.Length), 0, gZipBuffer, 0, 4);
        return Convert.ToBase64String(gZipBuffer);
    }

    /// <summary>
    /// Decompresses the string.
    /// </summary>
    /// <param name="compressedText">The compressed text.</param>
    /// <returns></returns>
    public static string Decompress(string compressedText)
    {
        var gZipBuffer = Convert.FromBase64String(compressedText);
        using (var stream = new MemoryStream())
        {
            // Reads the length prefix, so input shorter than 4 bytes makes BitConverter throw
            // here.
            var dataLength = BitConverter.ToInt32(gZipBuffer, 0);
            stream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

            var buffer = new byte[dataLength];

            stream.Position = 0;
            using (var gZipStream = new GZipStream(stream, CompressionMode.Decompress))
            {
                int totalRead = 0;
                int read;
                // Read may return fewer bytes than requested, so the loop continues until the
                // buffer is full or the stream ends. Any bytes left unfilled stay zero and decode
                // as null characters.
                while (totalRead < buffer.Length &&
                       (read = gZipStream.Read(buffer, totalRead, buffer.Length - totalRead)) > 0)
                {
                    totalRead += read;
                }
            }
            return Encoding.UTF8.GetString(buffer);
        }
    }
}
}
