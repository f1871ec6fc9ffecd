using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// A TriPlus II method: the script the sampler runs, its parameters and how it is run.
    /// </summary>
    public class TriPlusIIMethodData
    {
        public TriPlusIIMethodData()
        {
            Parameters = new List<DataValue>();
        }

        public string ScriptName { get; set; }
        public string Description { get; set; }
        public string MethodScript { get; set; }
        public eWorkingMode WorkingMode { get; set; }
        public eRapidMode RapidMode { get; set; }
        public eIncubationMode IncubationMode { get; set; }
        public InjectorData FirstInjectorData { get; set; }
        public List<DataValue> Parameters { get; set; }

        public string GetScripName()
        {
            return ScriptName;
        }

        /// <summary>
        /// The parameters by name; each call gives new values the caller may change.
        /// </summary>
        public IDictionary<string, DataValue> GetMethodParameters()
        {
            Dictionary<string, DataValue> parameters = new Dictionary<string, DataValue>();
            foreach (DataValue value in Parameters)
            {
                parameters[value.Name] = value.Clone();
            }
            return parameters;
        }

        /// <summary>
        /// 0 when the other method holds the same settings, otherwise not 0.
        /// </summary>
        public int Compare(TriPlusIIMethodData other)
        {
            if (other == null)
            {
                return 1;
            }
            return string.CompareOrdinal(Convert.ToBase64String(MethodUtility.Serialize(this)), Convert.ToBase64String(MethodUtility.Serialize(other)));
        }
    }

    /// <summary>
    /// Syringe settings of the first injector: SyringeVolume in µL, HSSyringeVolume (headspace) in mL.
    /// </summary>
    public class InjectorData
    {
        public double SyringeVolume { get; set; }
        public double HSSyringeVolume { get; set; }
    }

    /// <summary>
    /// Loads the local configuration from TriPlusIIConfiguration.xml beside the program, or gives the
    /// defaults when there is none.
    /// </summary>
    public class TriPlusIIConfigurationManager
    {
        public const string FileName = "TriPlusIIConfiguration.xml";

        public TriPlusIIConfigurationManager(bool saveDefaultsIfMissing)
        {
            string path = FilePath;
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    DataInfo = (TriPlusIIConfigurationData)new XmlSerializer(typeof(TriPlusIIConfigurationData)).Deserialize(stream);
                }
            }
            else
            {
                DataInfo = new TriPlusIIConfigurationData();
                if (saveDefaultsIfMissing)
                {
                    Save();
                }
            }
        }

        public static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName); }
        }

        public TriPlusIIConfigurationData DataInfo { get; set; }

        public void Save()
        {
            using (FileStream stream = File.Create(FilePath))
            {
                new XmlSerializer(typeof(TriPlusIIConfigurationData)).Serialize(stream, DataInfo);
            }
        }
    }
}
