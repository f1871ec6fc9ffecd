using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Torrerix.Data;

namespace Brimerel.DataImport.GamlShared
{
    /// <summary>
    /// A GAML file read into a Torrerix sequence: each experiment becomes an injection (sample name,
    /// position, type, inject time), each chromatogram trace a signal, and the peak tables the
    /// injection's peaks. The injections share one processing method holding a component per
    /// named peak.
    /// </summary>
    public class GamlFile
    {
        private GamlFile(ISequence sequence)
        {
            Sequence = sequence;
        }

        public ISequence Sequence { get; }

        /// <summary>Reads the file; null when it is missing or empty.</summary>
        public static GamlFile Load(string path)
        {
            FileInfo file = new FileInfo(path);
            if (!file.Exists || file.Length == 0)
            {
                return null;
            }
            XElement gaml = XDocument.Load(path).Root;
            if (gaml == null || gaml.Name.LocalName != "GAML")
            {
                throw new FormatException("'" + path + "' is not a GAML file.");
            }
            Sequence sequence = new Sequence((string)gaml.Attribute("name") ?? Path.GetFileNameWithoutExtension(path));
            ProcessingMethod method = new ProcessingMethod(sequence.Name) { Parent = sequence };
            foreach (XElement experiment in Elements(gaml, "experiment"))
            {
                Injection injection = new Injection((string)experiment.Attribute("name") ?? string.Empty);
                injection.InjectTime.Value = GamlHelper.ReadCollectDate(experiment);
                injection.Position.Value = GamlHelper.ReadParameter(experiment, "SamplePosition");
                injection.Type.Value = (double?)ParseType(GamlHelper.ReadParameter(experiment, "SampleType"));
                injection.ProcessingMethod = method;
                foreach (XElement trace in Elements(experiment, "trace"))
                {
                    XElement ydata = Elements(trace, "Ydata").FirstOrDefault();
                    double[] values = ReadValues(ydata);
                    double[] times = ReadValues(Elements(trace, "Xdata").FirstOrDefault());
                    string channel = (string)trace.Attribute("name") ?? string.Empty;
                    injection.Signals.Add(new Signal(channel, (string)ydata?.Attribute("units") ?? string.Empty, times, values));
                    ReadPeaks(ydata, channel, injection, method);
                }
                injection.Parent = sequence;
            }
            return new GamlFile(sequence);
        }

        private static void ReadPeaks(XElement ydata, string channel, Injection injection, ProcessingMethod method)
        {
            if (ydata == null)
            {
                return;
            }
            foreach (XElement peak in Elements(ydata, "peaktable").SelectMany(t => Elements(t, "peak")))
            {
                ImportedPeak result = new ImportedPeak
                {
                    Channel = channel,
                    Name = GamlHelper.ReadParameter(peak, "Name") ?? string.Empty,
                    RetentionTime = Number(Elements(peak, "peakXvalue").FirstOrDefault()?.Value),
                    Height = Number(Elements(peak, "peakYvalue").FirstOrDefault()?.Value),
                    Area = Number(GamlHelper.ReadParameter(peak, "Area")),
                    Amount = Number(GamlHelper.ReadParameter(peak, "Amount"))
                };
                injection.Peaks.Add(result);
                if (result.Name.Length > 0 && !method.Components.Any(c => ((IPeakIdentification)c).Name.Value == result.Name))
                {
                    Component component = new Component(result.Name);
                    component.RetentionTime.Value = result.RetentionTime;
                    method.Components.Add(component);
                }
            }
        }

        /// <summary>The values of an Xdata/Ydata element: base64 FLOAT64 or FLOAT32, Intel byte order.</summary>
        private static double[] ReadValues(XElement data)
        {
            XElement values = data == null ? null : Elements(data, "values").FirstOrDefault();
            if (values == null)
            {
                return new double[0];
            }
            string format = ((string)values.Attribute("format") ?? "FLOAT64").ToUpperInvariant();
            byte[] bytes = Convert.FromBase64String(values.Value.Trim());
            int size = format == "FLOAT32" ? 4 : 8;
            double[] result = new double[bytes.Length / size];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = size == 4 ? BitConverter.ToSingle(bytes, i * 4) : BitConverter.ToDouble(bytes, i * 8);
            }
            return result;
        }

        private static InjectionType? ParseType(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return Enum.TryParse(text.Trim(), true, out InjectionType type) && Enum.IsDefined(typeof(InjectionType), type) ? type : InjectionType.Unknown;
        }

        private static double Number(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
        }

        internal static IEnumerable<XElement> Elements(XElement parent, string name)
        {
            return parent.Elements().Where(e => e.Name.LocalName == name);
        }
    }
}
