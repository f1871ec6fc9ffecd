// The GC-MS common library's string resources (Brimerel.GCMS.Properties): the error texts of
// the instrument communication, from Resources.resx.

using System.Globalization;
using System.Resources;

namespace Brimerel.GCMS.Properties
{
	/// <summary>The error texts of the instrument communication.</summary>
	public static class Resources
	{
		private static ResourceManager s_resourceManager;

		public static ResourceManager ResourceManager
		{
			get
			{
				if (s_resourceManager == null)
					s_resourceManager = new ResourceManager("Brimerel.GCMS.Properties.Resources", typeof(Resources).Assembly);
				return s_resourceManager;
			}
		}

		public static CultureInfo Culture { get; set; }

		private static string Get(string name) { return ResourceManager.GetString(name, Culture); }

		public static string Error_DataPacketSize { get { return Get("Error_DataPacketSize"); } }
		public static string Error_InsufficientPacketData { get { return Get("Error_InsufficientPacketData"); } }
		public static string Error_InvalidAutosamplerCommand { get { return Get("Error_InvalidAutosamplerCommand"); } }
		public static string Error_InvalidChannelNumber { get { return Get("Error_InvalidChannelNumber"); } }
		public static string Error_NoChecksum { get { return Get("Error_NoChecksum"); } }
		public static string Error_NoCommandAck { get { return Get("Error_NoCommandAck"); } }
		public static string Error_NoCommandBytes { get { return Get("Error_NoCommandBytes"); } }
		public static string Error_NoHeaderByte { get { return Get("Error_NoHeaderByte"); } }
		public static string Error_NoPacketLength { get { return Get("Error_NoPacketLength"); } }
		public static string Error_TextParameterLength { get { return Get("Error_TextParameterLength"); } }
		public static string Error_UnknownHeader { get { return Get("Error_UnknownHeader"); } }
	}
}
