// Stand-in for the USB device library's firmware file scanner. It reads the tags of a Motorola
// S-record firmware file: each S0 (header) record carries one "Key=Value" text in its data bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class MScanSRecHexFile : IDisposable
{
    private readonly List<KeyValuePair<string, string>> m_tags = new List<KeyValuePair<string, string>>();
    private int m_next;

    /// <summary>Opens the file and reads its tags; a missing file throws FileNotFoundException.</summary>
    public void rewind(string fileName)
    {
        m_tags.Clear();
        m_next = 0;
        foreach (string line in File.ReadAllLines(fileName))
        {
            string text = line.Trim();
            // S0 cc aaaa dd… ss: count, address, data, checksum
            if (!text.StartsWith("S0") || text.Length < 10)
            {
                continue;
            }
            int count = Convert.ToInt32(text.Substring(2, 2), 16);
            int dataLength = count - 3;
            if (dataLength <= 0 || text.Length < 8 + 2 * dataLength)
            {
                continue;
            }
            byte[] data = new byte[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                data[i] = Convert.ToByte(text.Substring(8 + 2 * i, 2), 16);
            }
            string tag = Encoding.ASCII.GetString(data).TrimEnd('\0');
            int eq = tag.IndexOf('=');
            if (eq > 0)
            {
                m_tags.Add(new KeyValuePair<string, string>(tag.Substring(0, eq), tag.Substring(eq + 1)));
            }
        }
    }

    /// <summary>Starts at the first tag; false when the file has none.</summary>
    public bool ScanFirstTag()
    {
        m_next = 0;
        return m_tags.Count > 0;
    }

    /// <summary>Gives the next tag; false when there are no more.</summary>
    public bool ScanNextTag(ref string key, ref string value)
    {
        if (m_next >= m_tags.Count)
        {
            return false;
        }
        key = m_tags[m_next].Key;
        value = m_tags[m_next].Value;
        m_next++;
        return true;
    }

    public void Dispose()
    {
        m_tags.Clear();
    }
}
