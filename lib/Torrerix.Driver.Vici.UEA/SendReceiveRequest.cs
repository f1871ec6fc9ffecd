using System.Collections.Generic;
using System.Xml.Linq;

namespace Torrerix.Driver.Vici.UEA
{
	/// <summary>
	/// A request from the configuration dialog to the driver, or the driver's answer: an
	/// identifier and named string arguments.
	/// </summary>
	public class SendReceiveRequest
	{
		public SendReceiveRequest(string id)
		{
			Id = id;
			Arguments = new Dictionary<string, string>();
		}

		/// <summary>What is asked, e.g. "RequestConfiguration" or "SendConfiguration".</summary>
		public string Id { get; private set; }

		public Dictionary<string, string> Arguments { get; private set; }
	}

	/// <summary>
	/// Turns a SendReceiveRequest into the string that IConfigSendReceive carries, and back.
	/// </summary>
	public static class SendReceiveRequestSerializationHelper
	{
		public static string Serialize(SendReceiveRequest request)
		{
			XElement root = new XElement("SendReceiveRequest", new XAttribute("id", request.Id));
			foreach (KeyValuePair<string, string> argument in request.Arguments)
			{
				root.Add(new XElement("Argument", new XAttribute("name", argument.Key), argument.Value));
			}
			return root.ToString(SaveOptions.DisableFormatting);
		}

		public static SendReceiveRequest Deserialize(string serialized)
		{
			XElement root = XElement.Parse(serialized);
			SendReceiveRequest request = new SendReceiveRequest((string)root.Attribute("id"));
			foreach (XElement argument in root.Elements("Argument"))
			{
				request.Arguments[(string)argument.Attribute("name")] = argument.Value;
			}
			return request;
		}
	}
}
