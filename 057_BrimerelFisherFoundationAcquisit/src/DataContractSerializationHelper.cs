using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Turns data contracts into WCF data-contract XML strings and back.
	/// </summary>
	public static class DataContractSerializationHelper
	{
		public static string ToXml<T>(T dataContract)
		{
			var serializer = new DataContractSerializer(typeof(T));
			var stringWriter = new StringWriter();
			using (var xmlWriter = XmlWriter.Create(stringWriter))
			{
				serializer.WriteObject(xmlWriter, dataContract);
			}
			return stringWriter.ToString();
		}

		public static T FromXml<T>(string xml)
		{
			var serializer = new DataContractSerializer(typeof(T));
			using (var xmlReader = XmlReader.Create(new StringReader(xml)))
			{
				return (T)serializer.ReadObject(xmlReader);
			}
		}
	}
}
