// Stand-in for the raw-data reader COM libraries: the raw file. This project's own plain text form:
//   RAW <format>                       format ATLAS, XCAL or DS2K (the reader that takes the file)
//   xfactor <seconds per point>        optional
//   [trace <descriptor>]               then one "<time s> <response>" a line; the trace whose
//                                      descriptor is the identifier's, else the first one
//   [spectrum <retention time s>]      then one "<wavelength nm> <absorbance>" a line
// Lines starting with '#' and empty lines are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DS2KRIOLib
{
    public sealed class RawDataFile
    {
        public const string AtlasFormat = "ATLAS";
        public const string XcalFormat = "XCAL";
        public const string DS2KFormat = "DS2K";

        private RawDataFile(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }

        public double XFactor { get; private set; } = 1;

        public List<KeyValuePair<double, double>> Trace { get; private set; }

        public List<KeyValuePair<double, List<KeyValuePair<double, double>>>> Spectra { get; } = new List<KeyValuePair<double, List<KeyValuePair<double, double>>>>();

        /// <summary>Reads the file the identifier names; a file of another format throws.</summary>
        public static RawDataFile Read(string identifier, string format)
        {
            string[] parts = identifier.Split('!');
            string path = parts[0].Replace('\\', Path.DirectorySeparatorChar);
            string descriptor = parts.Length > 2 ? parts[2] : string.Empty;
            string[] lines = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray();
            if (lines.Length == 0 || lines[0] != "RAW " + format)
            {
                throw new InvalidDataException("'" + path + "' is not a raw file of format " + format + ".");
            }
            RawDataFile file = new RawDataFile(identifier);
            List<KeyValuePair<double, double>> current = null;
            List<KeyValuePair<double, double>> firstTrace = null;
            foreach (string line in lines.Skip(1))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (line.StartsWith("[trace"))
                {
                    current = new List<KeyValuePair<double, double>>();
                    firstTrace = firstTrace ?? current;
                    string name = line.Substring(6).TrimEnd(']').Trim();
                    if (file.Trace == null && name == descriptor)
                    {
                        file.Trace = current;
                    }
                }
                else if (line.StartsWith("[spectrum"))
                {
                    current = new List<KeyValuePair<double, double>>();
                    file.Spectra.Add(new KeyValuePair<double, List<KeyValuePair<double, double>>>(Number(line.Substring(9).TrimEnd(']')), current));
                }
                else if (words[0] == "xfactor")
                {
                    file.XFactor = Number(words[1]);
                }
                else if (current != null && words.Length == 2)
                {
                    current.Add(new KeyValuePair<double, double>(Number(words[0]), Number(words[1])));
                }
                else
                {
                    throw new InvalidDataException("'" + path + "': unreadable line '" + line + "'.");
                }
            }
            file.Trace = file.Trace ?? firstTrace;
            return file;
        }

        private static double Number(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}

namespace DS2KRio
{
    /// <summary>The format name of the DS2K raw files.</summary>
    public static class DS2KRawFormat
    {
        public const string Name = DS2KRIOLib.RawDataFile.DS2KFormat;
    }
}

namespace NeoRio
{
    /// <summary>The format name of the Atlas raw files.</summary>
    public static class AtlasRawFormat
    {
        public const string Name = DS2KRIOLib.RawDataFile.AtlasFormat;
    }
}
