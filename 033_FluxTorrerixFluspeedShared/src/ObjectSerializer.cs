/*
 * Round-trips objects through XML strings with DataContractSerializer; the same T must be used for
 * both directions.
 */
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Net.Mime;
using System.Runtime.Serialization.Json;

namespace Flux.Torrerix.Fluspeed.Shared
{
    public static class ObjectSerializer
    {
        public static string Serialize<T>(T obj)
        {
            using (MemoryStream memoryStream = new MemoryStream())
                using (StreamReader reader = new StreamReader(memoryStream))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                    serializer.WriteObject(memoryStream, obj);
                    // Without this rewind, ReadToEnd would start at the end of the stream and
                    // return an empty string.
                    memoryStream.Position = 0;
                    return reader.ReadToEnd();
                }
        }

        public static T Deserialize<T>(string xml)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The text is encoded as UTF-8 bytes before parsing, which matches the UTF-8 XML
                // that Serialize produces.
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                memoryStream.Write(bytes, 0, bytes.Length);
                memoryStream.Position = 0;
                DataContractSerializer deserializer = new DataContractSerializer(typeof(T));
                return (T)deserializer.ReadObject(memoryStream);
            }
        }
    }
}
