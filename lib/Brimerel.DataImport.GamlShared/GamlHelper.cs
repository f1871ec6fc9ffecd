using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Brimerel.DataImport.GamlShared
{
    /// <summary>
    /// Quick reads of a GAML file's first experiment for the import framework: when it was
    /// acquired and which sample it holds.
    /// </summary>
    public static class GamlHelper
    {
        /// <summary>Sets value to the first experiment's collect date (UTC); leaves it unchanged when there is none.</summary>
        public static void GetDateTime(FileInfo file, ref DateTime value)
        {
            XElement experiment = FirstExperiment(file);
            DateTimeOffset? collected = experiment == null ? null : ReadCollectDate(experiment);
            if (collected.HasValue)
            {
                value = collected.Value.UtcDateTime;
            }
        }

        /// <summary>Sets the sample name, position and type of the first experiment; leaves them unchanged when it has none.</summary>
        public static void GetAdditionalInfo(FileInfo file, ref string sampleName, ref string samplePosition, ref string sampleType)
        {
            XElement experiment = FirstExperiment(file);
            if (experiment == null)
            {
                return;
            }
            sampleName = ReadParameter(experiment, "SampleName") ?? (string)experiment.Attribute("name") ?? sampleName;
            samplePosition = ReadParameter(experiment, "SamplePosition") ?? samplePosition;
            sampleType = ReadParameter(experiment, "SampleType") ?? sampleType;
        }

        internal static DateTimeOffset? ReadCollectDate(XElement experiment)
        {
            string text = GamlFile.Elements(experiment, "collectdate").FirstOrDefault()?.Value;
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTimeOffset value))
            {
                return value;
            }
            return null;
        }

        internal static string ReadParameter(XElement element, string name)
        {
            return GamlFile.Elements(element, "parameter").FirstOrDefault(p => (string)p.Attribute("name") == name)?.Value;
        }

        private static XElement FirstExperiment(FileInfo file)
        {
            if (!file.Exists || file.Length == 0)
            {
                return null;
            }
            XElement gaml = XDocument.Load(file.FullName).Root;
            return gaml == null ? null : GamlFile.Elements(gaml, "experiment").FirstOrDefault();
        }
    }
}
