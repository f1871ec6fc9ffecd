using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.Utilities
{
    public static class GenericUtilities
    {
        /// <summary>
        /// Name under which the sampler model is shown.
        /// </summary>
        public static string GetDeviceName(eTriPlusType triPlusType)
        {
            switch (triPlusType)
            {
                case eTriPlusType.TriPlusIIHeadspace:
                    return "TriPlus II Headspace";
                default:
                    return "TriPlus II";
            }
        }
    }

    /// <summary>
    /// Writes the service log through System.Diagnostics.Trace.
    /// </summary>
    public static class LogUtility
    {
        public static void LogMessage(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message);
        }

        public static void LogError(Exception exception)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " ERROR " + exception);
        }
    }

    /// <summary>
    /// Reads and writes methods. A method file is an XML document &lt;InstrumentMethod&gt; holding one
    /// &lt;Device Key="..."&gt; element per device with that device's serialized method data.
    /// </summary>
    public static class MethodUtility
    {
        /// <summary>
        /// The method of the device from the file, or null when the file, the device's part or its
        /// data cannot be read.
        /// </summary>
        public static T Load<T>(string fileName, string deviceKeyName) where T : class
        {
            try
            {
                XElement device = XDocument.Load(fileName).Root.Elements("Device").FirstOrDefault(e => (string)e.Attribute("Key") == deviceKeyName);
                if (device == null || device.Elements().FirstOrDefault() == null)
                {
                    return null;
                }
                using (XmlReader reader = device.Elements().First().CreateReader())
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                return null;
            }
        }

        /// <summary>
        /// Writes the device's method into the file, keeping the other devices' parts.
        /// </summary>
        public static void Save<T>(string fileName, string deviceKeyName, T methodData)
        {
            XDocument document = File.Exists(fileName) ? XDocument.Load(fileName) : new XDocument(new XElement("InstrumentMethod"));
            XElement device = document.Root.Elements("Device").FirstOrDefault(e => (string)e.Attribute("Key") == deviceKeyName);
            if (device == null)
            {
                device = new XElement("Device", new XAttribute("Key", deviceKeyName));
                document.Root.Add(device);
            }
            device.RemoveNodes();
            device.Add(XElement.Parse(Encoding.UTF8.GetString(Serialize(methodData))));
            document.Save(fileName);
        }

        public static byte[] Serialize<T>(T methodData)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, methodData);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The method held by the bytes, or null when they hold none.
        /// </summary>
        public static T Deserialize<T>(byte[] data) where T : class
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                return null;
            }
        }
    }

    /// <summary>
    /// Message texts of the services (Utilities/Messages.resx).
    /// </summary>
    public static class ResourceUtility
    {
        private static readonly ResourceManager s_resources = new ResourceManager("Brimerel.TriPlusII.Utilities.Messages", typeof(ResourceUtility).Assembly);

        public static string GetString(string key)
        {
            return s_resources.GetString(key) ?? key;
        }

        public static string GetString(string key, params object[] args)
        {
            return string.Format(GetString(key), args);
        }
    }
}
