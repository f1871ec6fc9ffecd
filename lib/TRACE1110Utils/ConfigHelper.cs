using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using GcUtils.ConfigurationHelper;

namespace TRACE1110Utils
{
    /// <summary>
    /// The driver configuration string to and from the configuration objects. The string is XML
    /// holding a TRACE1110Config element (as the whole document or inside the server's own
    /// configuration document, whose other content is kept).
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>The name the default configuration is embedded under, after the driver's namespace.</summary>
        public const string DefaultConfigurationResource = "DefaultConfiguration.xml";

        /// <summary>Every class that may stand where the configuration names a base class.</summary>
        public static readonly Type[] KnownTypes =
        {
            typeof(PressurePropertyConfig), typeof(RampedPressurePropertyConfig), typeof(SIGNAL),
            typeof(CapillaryConfig), typeof(PTVConfig), typeof(PackedConfig), typeof(ValveOvenConfig), typeof(NoInletConfig),
            typeof(FIDConfig), typeof(TCDConfig), typeof(ECDConfig), typeof(NPDConfig), typeof(FPDConfig), typeof(PIDConfig),
            typeof(DIDConfig), typeof(MSConfig), typeof(MethzerConfig), typeof(NoDetectorConfig),
        };

        static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(TRACE1110Config), KnownTypes);

        /// <summary>Reads the configuration; throws when the text holds none or it cannot be read.</summary>
        public TRACE1110Config ExtractConfiguration(string configuration)
        {
            if (string.IsNullOrEmpty(configuration))
            {
                throw new ArgumentException("The configuration is empty.");
            }
            XDocument document = XDocument.Parse(configuration);
            XElement element = document.Root.DescendantsAndSelf("TRACE1110Config").FirstOrDefault();
            if (element == null)
            {
                throw new InvalidDataException("The configuration holds no TRACE1110Config element.");
            }
            using (XmlReader reader = element.CreateReader())
            {
                return (TRACE1110Config)s_Serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// The configuration string with the given configuration: the TRACE1110Config element of
        /// the old string is replaced (the rest kept); without one, the configuration alone.
        /// </summary>
        public string SetConfiguration(string oldConfiguration, TRACE1110Config config)
        {
            XElement element = Serialize(config);
            if (!string.IsNullOrEmpty(oldConfiguration))
            {
                try
                {
                    XDocument document = XDocument.Parse(oldConfiguration);
                    XElement old = document.Root.DescendantsAndSelf("TRACE1110Config").FirstOrDefault();
                    if (old != null && old != document.Root)
                    {
                        old.ReplaceWith(element);
                        return document.ToString();
                    }
                }
                catch (XmlException)
                {
                    // an old string that is no XML is replaced as a whole
                }
            }
            return element.ToString();
        }

        static XElement Serialize(TRACE1110Config config)
        {
            var document = new XDocument();
            using (XmlWriter writer = document.CreateWriter())
            {
                var namespaces = new XmlSerializerNamespaces();
                namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                s_Serializer.Serialize(writer, config, namespaces);
            }
            return document.Root;
        }

        /// <summary>
        /// The default configuration embedded in the driver's assembly
        /// ("&lt;driver namespace&gt;.DefaultConfiguration.xml"). The text is read once into
        /// defaultConfiguration and taken from there afterwards.
        /// </summary>
        public TRACE1110Config GetDefaultConfiguration(Type driverType, ref string defaultConfiguration)
        {
            if (string.IsNullOrEmpty(defaultConfiguration))
            {
                Assembly assembly = driverType.Assembly;
                string name = driverType.Namespace + "." + DefaultConfigurationResource;
                if (!assembly.GetManifestResourceNames().Contains(name))
                {
                    name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + DefaultConfigurationResource, StringComparison.Ordinal));
                }
                Stream stream = name != null ? assembly.GetManifestResourceStream(name) : null;
                if (stream == null)
                {
                    throw new FileNotFoundException("The default configuration is not embedded in " + assembly.GetName().Name + ".");
                }
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    defaultConfiguration = reader.ReadToEnd();
                }
            }
            return ExtractConfiguration(defaultConfiguration);
        }
    }
}
