/*
 * Reads detector settings from the configuration handed to the base parser: lamp and DAC board
 * presence, detector subtype, model type, demo mode and channel counts. The three presence flags
 * are read once and cached in nullable fields, and every other property queries the base parser on
 * each access. Most lookups catch parse errors and fall back to false, -1 or Unknown, while
 * ChannelType lets the error reach the caller.
 */
using System;
using System.Reflection;
using System.Xml;
using System.IO;

using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.VWD.Config
{
	internal class VWDConfigurationParser : Brimerel.Vanquish.Utils.ConfigurationParser
	{
		#region Device members

		/// <summary>
		/// These fields cache the three presence checks. Each is null until its first call, and
		/// after that the stored value is returned without reading the configuration again.
		/// </summary>
		private bool? m_isVISLampConfigured;
		private bool? m_isUVLampConfigured;
		private bool? m_isDACBoardConfigured;

		#endregion

		public VWDConfigurationParser (string configuration) : base (configuration)
		{
		}

		#region Device Properties

		internal bool IsVISLampConfigured ()
		{
			if (m_isVISLampConfigured.HasValue)
			{
				return (bool)m_isVISLampConfigured;
			}

			XmlNode node = GetDeviceParameterNode ("MainDevice", 
				"VISLamp");
			
			// Lowercasing first makes "True" and "TRUE" count as true; any other text, including
			// "1" or "yes", gives false.
			m_isVISLampConfigured = (node.InnerText.ToLower () == "true");

			return (bool)m_isVISLampConfigured;
		}

		internal bool IsUVLampConfigured ()
		{
			if (m_isUVLampConfigured.HasValue)
			{
				return (bool)m_isUVLampConfigured;
			}

			XmlNode node = GetDeviceParameterNode ("MainDevice", 
				"UVLamp");
			
			m_isUVLampConfigured = (node.InnerText.ToLower () == "true");

			return (bool)m_isUVLampConfigured;
		}


		internal bool IsDACBoardConfigured ()
		{
			if (m_isDACBoardConfigured.HasValue)
			{
				return (bool)m_isDACBoardConfigured;
			}

			XmlNode node = GetDeviceParameterNode ("MainDevice", 
				"DACBoard");
			
			m_isDACBoardConfigured = (node.InnerText.ToLower () == "true");

			return (bool)m_isDACBoardConfigured;
		}

		internal bool IsFType
		{
			get
			{
				// Hyphens are stripped before parsing, so "VFD-40A" becomes "VFD40A" and matches.
				// A name not in VVWDTypeEnums makes Enum.Parse throw, which is caught and yields
				// false.
				string subtype = DeviceParameter("MainDevice", "Subtype", "Unknown");
				subtype = subtype.Replace("-", "");
				try
				{
					return (VVWDTypeEnums.VFD40A == (VVWDTypeEnums) Enum.Parse(typeof(VVWDTypeEnums), subtype));
				}
				catch
				{
					//Nothing
				}
				return false;
			}
		}


		internal bool IsCType
		{
			get
			{
				string subtype = DeviceParameter("MainDevice", "Subtype", "Unknown");
				subtype = subtype.Replace("-", "");
				try
				{
					return (VVWDTypeEnums.VCD40A == (VVWDTypeEnums) Enum.Parse(typeof(VVWDTypeEnums), subtype));
				}
				catch
				{
					//Nothing
				}
				return false;
			}
		}

		// Demo support

		public bool IsDemoMode
		{
			get
			{
				// DemoMode: inverse of IsRealMode.
				// Either demo mode or real mode.

				bool isDemoState = DemoModeState.Equals ("read");
				bool USBAddressIsEmpty = true;

				if (!isDemoState)
				{
					// We have to check if the USBAddress is empty.

					USBAddressIsEmpty = String.IsNullOrEmpty (USBAddress);
				}

				return (isDemoState || USBAddressIsEmpty);
			}
		}

		public string DemoModeState
		{
			get
			{
				return DriverParameter (
					"DemoModeState",
					"off");
			}
		}


		public string DemoFile
		{
			get
			{
				return DriverParameter ("DemoFile", "");
			}
		}

		internal string DemoFilePath (string demoFileName)
		{
			string retFullFileName = "";

			// When DemoFile is empty the result is an empty string even if demoFileName is given.
			// Otherwise the path is built in the executing assembly's folder, and demoFileName
			// takes precedence.
			if (!String.IsNullOrEmpty (DemoFile))
			{
				string executablePath = System.IO.Path.GetDirectoryName (System.Reflection.Assembly.GetExecutingAssembly ().Location);

				if (String.IsNullOrEmpty (demoFileName))
				{
					retFullFileName = System.IO.Path.Combine (executablePath, DemoFile);
				}
				else
				{
					retFullFileName = System.IO.Path.Combine (executablePath, demoFileName);
				}
			}

			return retFullFileName;
		}

		public  int ModelSelector
		{
			get
			{
				try
				{
					// Non-numeric text, a number outside the int range, or any exception from the
					// lookup lands in the catch and gives -1.
					return Convert.ToInt32 (GetDeviceParameterNode ("MainDevice", "ModelType").InnerText.ToLower ());
				}
				catch
				{
					//Nothing
				}

				return -1;
			}
		}

		public bool IsDualChannelDetector
		{
			get
			{
				try
				{
					// This compares the raw text with "0", so "00" gives false here even though
					// ModelSelector reads it as 0.
					return (GetDeviceParameterNode ("MainDevice", "ModelType").InnerText.ToLower () == "0");
				}
				catch
				{
					//Nothing
				}

				return false;
			}
		}


		public VVWDTypeEnums VVWDType
		{
			get
			{
				string subtype = DeviceParameter("MainDevice", "Subtype", "Unknown");
				subtype = subtype.Replace("-", "");
				try
				{
					return (VVWDTypeEnums) Enum.Parse(typeof(VVWDTypeEnums), subtype);
				}
				catch
				{
					//Nothing
				}
				return VVWDTypeEnums.Unknown;
			}
		}

		public VWD_ChannelTypes ChannelType (string channelName)
		{
			string type = ChannelParameter (channelName, "Type", "UV");
			// This parse has no try block, so an unrecognised Type text throws to the caller. A
			// missing Type falls back to UV.
			return (VWD_ChannelTypes) Enum.Parse (typeof (VWD_ChannelTypes), type);
		}

		public int NumberOfServiceChannels
		{
			get
			{
				int retVal = 0;
				// A null list counts as zero channels, here and in the two counts below.
				XmlNodeList channels = GetChannelNodeList ("SERVICE");
				if (null != channels) 
				{
					retVal += channels.Count;
				}
				return retVal;
			}
		}

		public override int NumberOfDebugChannels
		{
			get
			{
				int retVal = 0;
				XmlNodeList channels = GetChannelNodeList("DEBUG");
				if (null != channels)
				{
					retVal += channels.Count;
				}
				return retVal;
			}
		}

		public int NumberOfTemperatureChannels
		{
			get
			{
				int retVal = 0;
				XmlNodeList channels = GetChannelNodeList ("Temperature");
				if (null != channels) 
				{
					retVal += channels.Count;
				}
				return retVal;
			}
		}
        #endregion
	}

}
