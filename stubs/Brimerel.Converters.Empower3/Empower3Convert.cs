// Stand-in for the Empower 3 toolkit converter and the Empower database server it talks to. The
// databases are folders below the folder named by the environment variable EMPOWER_DATABASES:
//   <database>/users.txt                       one user a line: "<user> <password>"
//   <database>/<project>/<sample set>_<id>.xml one stored sample set a file:
//   <SampleSet>
//     <Injection name="Std 1" vial="1:A,1" type="Standard" injected="2024-05-02T09:00:00Z">
//       <Channel name="PDA 254 nm" unit="AU" start="0" interval="0.01">0 0.1 0.8 0.1 0</Channel>
//       <Peak channel="PDA 254 nm" name="Caffeine" rt="0.02" area="0.012" height="0.8" amount="10" />
//     </Injection>
//   </SampleSet>
// (times in minutes). CreateGaml writes a stored sample set as a GAML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Brimerel.Converters
{
    public class Empower3Convert
    {
        public const string DatabasesVariable = "EMPOWER_DATABASES";

        private string m_Database;

        /// <summary>The toolkit id the caller gives; kept as it is set.</summary>
        public string IdList { get; set; }

        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(DatabasesVariable);
                if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                {
                    throw new InvalidOperationException("No Empower databases are reachable (" + DatabasesVariable + " names no folder).");
                }
                return root;
            }
        }

        public string[] GetDatabaseNames()
        {
            return Directory.GetDirectories(Root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Logs on to the database; an unknown database, user or password throws.</summary>
        public void Login(string database, string user, string password)
        {
            m_Database = null;
            string folder = DatabaseFolder(database);
            string users = Path.Combine(folder, "users.txt");
            bool known = File.Exists(users) && File.ReadAllLines(users)
                .Select(l => l.Trim().Split(new[] { ' ', '\t' }, 2))
                .Any(p => p.Length == 2 && string.Equals(p[0], user, StringComparison.OrdinalIgnoreCase) && p[1].Trim() == password);
            if (!known)
            {
                throw new UnauthorizedAccessException("Login to '" + database + "' failed: unknown user or wrong password.");
            }
            m_Database = database;
        }

        public string[] GetProjectNames()
        {
            return Directory.GetDirectories(DatabaseFolder(LoggedOnDatabase())).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>The sample sets of a project of the logged-on database, as "&lt;name&gt;_&lt;id&gt;".</summary>
        public string[] GetSampleSetNames(string project)
        {
            string folder = Path.Combine(DatabaseFolder(LoggedOnDatabase()), project);
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("No project '" + project + "' in database '" + m_Database + "'.");
            }
            return Directory.GetFiles(folder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Writes the stored sample set as a GAML file: one experiment per injection.</summary>
        public void CreateGaml(string database, string project, string sampleSet, string path)
        {
            if (!string.Equals(database, LoggedOnDatabase(), StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Not logged on to database '" + database + "'.");
            }
            string file = Path.Combine(DatabaseFolder(database), project, sampleSet + ".xml");
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("No sample set '" + sampleSet + "' in project '" + project + "'.", file);
            }
            int cut = sampleSet.LastIndexOf('_');
            XElement gaml = new XElement("GAML", new XAttribute("version", "1.20"), new XAttribute("name", cut > 0 ? sampleSet.Substring(0, cut) : sampleSet));
            try
            {
                foreach (XElement injection in XDocument.Load(file).Root.Elements("Injection"))
                {
                    gaml.Add(Experiment(injection));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is System.Xml.XmlException || ex is ArgumentNullException)
            {
                throw new InvalidDataException("Sample set '" + sampleSet + "' of project '" + project + "' cannot be converted: " + ex.Message, ex);
            }
            gaml.Save(path);
        }

        private static XElement Experiment(XElement injection)
        {
            string name = (string)injection.Attribute("name") ?? string.Empty;
            XElement experiment = new XElement("experiment", new XAttribute("name", name));
            string injected = (string)injection.Attribute("injected");
            if (injected != null)
            {
                experiment.Add(new XElement("collectdate", DateTimeOffset.Parse(injected, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToString("o", CultureInfo.InvariantCulture)));
            }
            experiment.Add(Parameter("SampleName", name), Parameter("SamplePosition", (string)injection.Attribute("vial")), Parameter("SampleType", (string)injection.Attribute("type")));
            foreach (XElement channel in injection.Elements("Channel"))
            {
                string trace = (string)channel.Attribute("name") ?? string.Empty;
                double[] values = channel.Value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
                double start = Number((string)channel.Attribute("start") ?? "0");
                double interval = Number((string)channel.Attribute("interval"));
                double[] times = values.Select((v, i) => start + i * interval).ToArray();
                XElement peaks = new XElement("peaktable");
                int n = 0;
                foreach (XElement peak in injection.Elements("Peak").Where(p => (string)p.Attribute("channel") == trace))
                {
                    peaks.Add(new XElement("peak", new XAttribute("number", ++n),
                        Parameter("Name", (string)peak.Attribute("name")),
                        Parameter("Area", Text(peak, "area")),
                        Parameter("Amount", Text(peak, "amount")),
                        new XElement("peakXvalue", Text(peak, "rt")),
                        new XElement("peakYvalue", Text(peak, "height"))));
                }
                experiment.Add(new XElement("trace", new XAttribute("name", trace), new XAttribute("technique", "CHROM"),
                    new XElement("Xdata", new XAttribute("units", "MINUTES"), Values(times)),
                    new XElement("Ydata", new XAttribute("units", (string)channel.Attribute("unit") ?? string.Empty), Values(values), peaks)));
            }
            return experiment;
        }

        /// <summary>A numeric attribute of a peak, checked and written in invariant form; empty when absent.</summary>
        private static string Text(XElement peak, string attribute)
        {
            string text = (string)peak.Attribute(attribute);
            return text == null ? string.Empty : Number(text).ToString("R", CultureInfo.InvariantCulture);
        }

        private static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static XElement Values(double[] values)
        {
            byte[] bytes = values.SelectMany(v => BitConverter.GetBytes(v)).ToArray();
            return new XElement("values", new XAttribute("format", "FLOAT64"), new XAttribute("byteorder", "INTEL"), Convert.ToBase64String(bytes));
        }

        private static XElement Parameter(string name, string value)
        {
            return new XElement("parameter", new XAttribute("name", name), value ?? string.Empty);
        }

        private string LoggedOnDatabase()
        {
            if (m_Database == null)
            {
                throw new InvalidOperationException("Not logged on to an Empower database.");
            }
            return m_Database;
        }

        private static string DatabaseFolder(string database)
        {
            string folder = Path.Combine(Root, database ?? string.Empty);
            if (string.IsNullOrEmpty(database) || !Directory.Exists(folder))
            {
                throw new ArgumentException("No Empower database '" + database + "'.");
            }
            return folder;
        }
    }
}
