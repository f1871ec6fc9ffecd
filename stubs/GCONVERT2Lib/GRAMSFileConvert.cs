// Stand-in for the GRAMS file converter COM server (GCONVERT2Lib). It converts an AIA/ANDI netCDF
// chromatogram (ASTM E1947 variables and attributes) into a GAML file: one experiment with the
// sample details and inject time, one trace with the detector signal, and the peak table if the
// file holds one. Only the chromatogram output format is served.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GCONVERT2Lib
{
    public enum gcnvOutFormats
    {
        gcnvOutChroFmt = 1
    }

    public interface IGRAMSFileConvert
    {
        string IDList { get; set; }

        void ConvertFile(string converterName, string sourceFile, string destinationFile, gcnvOutFormats outFormat);
    }

    public class GRAMSFileConvertClass : IGRAMSFileConvert
    {
        private static readonly string[] AnDiConverters = { "AIA_CGM", "AIA_ANDI" };

        public string IDList { get; set; }

        public void ConvertFile(string converterName, string sourceFile, string destinationFile, gcnvOutFormats outFormat)
        {
            if (!AnDiConverters.Contains(converterName, StringComparer.OrdinalIgnoreCase))
            {
                throw new ArgumentException("No converter named '" + converterName + "' is installed.");
            }
            if (outFormat != gcnvOutFormats.gcnvOutChroFmt)
            {
                throw new NotSupportedException("Output format " + outFormat + " is not supported.");
            }
            NetCdfFile cdf = new NetCdfFile(sourceFile);
            double[] ordinates = cdf.GetValues("ordinate_values");
            if (ordinates == null)
            {
                throw new FormatException("The file holds no chromatogram (ordinate_values).");
            }
            // Times in seconds, written in minutes.
            double interval = First(cdf.GetValues("actual_sampling_interval"));
            if (!(interval > 0))
            {
                interval = First(cdf.GetValues("actual_run_time_length")) / Math.Max(ordinates.Length, 1);
            }
            double delay = First(cdf.GetValues("actual_delay_time"));
            if (double.IsNaN(delay))
            {
                delay = 0;
            }
            double[] times = Enumerable.Range(0, ordinates.Length).Select(i => (delay + i * interval) / 60.0).ToArray();

            string sampleName = cdf.GetAttribute("sample_name") ?? string.Empty;
            string trace = NonEmpty(cdf.GetAttribute("detector_name"), "Signal");
            XElement experiment = new XElement("experiment", new XAttribute("name", sampleName));
            DateTimeOffset? injected = ParseTimeStamp(cdf.GetAttribute("injection_date_time_stamp"));
            if (injected.HasValue)
            {
                experiment.Add(new XElement("collectdate", injected.Value.ToString("o", CultureInfo.InvariantCulture)));
            }
            experiment.Add(Parameter("SampleName", sampleName),
                Parameter("SamplePosition", cdf.GetAttribute("autosampler_position") ?? string.Empty),
                Parameter("SampleType", cdf.GetAttribute("sample_type") ?? string.Empty));
            XElement ydata = new XElement("Ydata", new XAttribute("units", cdf.GetAttribute("detector_unit") ?? string.Empty), Values(ordinates));
            XElement peaks = PeakTable(cdf);
            if (peaks != null)
            {
                ydata.Add(peaks);
            }
            experiment.Add(new XElement("trace", new XAttribute("name", trace), new XAttribute("technique", "CHROM"),
                new XElement("Xdata", new XAttribute("units", "MINUTES"), new XAttribute("valueorder", "EVEN"), Values(times)),
                ydata));
            XElement gaml = new XElement("GAML", new XAttribute("version", "1.20"),
                new XAttribute("name", NonEmpty(cdf.GetAttribute("experiment_title"), System.IO.Path.GetFileNameWithoutExtension(sourceFile))),
                Parameter("SourceFile", sourceFile), experiment);
            new XDocument(gaml).Save(destinationFile);
        }

        /// <summary>The peak table: names, retention times (s → min), heights, areas and amounts per peak.</summary>
        private static XElement PeakTable(NetCdfFile cdf)
        {
            double[] retention = cdf.GetValues("peak_retention_time");
            if (retention == null || retention.Length == 0)
            {
                return null;
            }
            string[] names = cdf.GetStrings("peak_name") ?? new string[0];
            double[] heights = cdf.GetValues("peak_height");
            double[] areas = cdf.GetValues("peak_area");
            double[] amounts = cdf.GetValues("peak_amount");
            XElement table = new XElement("peaktable", new XAttribute("name", cdf.GetAttribute("peak_processing_results_table_name") ?? string.Empty));
            for (int i = 0; i < retention.Length; i++)
            {
                table.Add(new XElement("peak", new XAttribute("number", i + 1),
                    Parameter("Name", i < names.Length ? names[i] : string.Empty),
                    Parameter("Area", Text(areas, i)),
                    Parameter("Amount", Text(amounts, i)),
                    new XElement("peakXvalue", (retention[i] / 60.0).ToString("R", CultureInfo.InvariantCulture)),
                    new XElement("peakYvalue", Text(heights, i))));
            }
            return table;
        }

        /// <summary>An ANDI time stamp, YYYYMMDDhhmmss with an optional ±hhmm offset (UTC when absent).</summary>
        private static DateTimeOffset? ParseTimeStamp(string stamp)
        {
            if (string.IsNullOrWhiteSpace(stamp) || stamp.Length < 14
                || !DateTime.TryParseExact(stamp.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime local))
            {
                return null;
            }
            TimeSpan offset = TimeSpan.Zero;
            string zone = stamp.Substring(14).Trim();
            if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-') && int.TryParse(zone.Substring(1, 2), out int h) && int.TryParse(zone.Substring(3, 2), out int m))
            {
                offset = new TimeSpan(h, m, 0);
                if (zone[0] == '-')
                {
                    offset = offset.Negate();
                }
            }
            return new DateTimeOffset(local, offset);
        }

        private static XElement Values(double[] values)
        {
            byte[] bytes = new byte[values.Length * 8];
            for (int i = 0; i < values.Length; i++)
            {
                Array.Copy(BitConverter.GetBytes(values[i]), 0, bytes, i * 8, 8);
            }
            return new XElement("values", new XAttribute("format", "FLOAT64"), new XAttribute("byteorder", "INTEL"),
                new XAttribute("numvalues", values.Length), Convert.ToBase64String(bytes));
        }

        private static XElement Parameter(string name, string value) => new XElement("parameter", new XAttribute("name", name), value);

        private static string Text(double[] values, int i) => values != null && i < values.Length ? values[i].ToString("R", CultureInfo.InvariantCulture) : string.Empty;

        private static double First(double[] values) => values != null && values.Length > 0 ? values[0] : double.NaN;

        private static string NonEmpty(string value, string fallback) => string.IsNullOrWhiteSpace(value) ? fallback : value;
    }
}
