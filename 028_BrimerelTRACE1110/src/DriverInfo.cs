using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Brimerel.TRACE1110
{
	#region DriverInfo class
	/// <summary>
	/// Driver-specific information
	/// </summary>
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class DriverInfo
	{
		#region Fields

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		#endregion

		internal DriverInfo()
		{
		}

		#region Public properties

		/// <summary>The cached resource manager of this class</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("Brimerel.TRACE1110.DriverInfo", typeof(DriverInfo).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>The culture used for resource lookups</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		/// <summary>The name of the device manufacturer</summary>
		internal static string DeviceManufacturer { get { return DriverInfo.ResourceManager.GetString("DeviceManufacturer", DriverInfo.resourceCulture); } }

		/// <summary>The friendly name of the device</summary>
		internal static string FriendlyName { get { return DriverInfo.ResourceManager.GetString("FriendlyName", DriverInfo.resourceCulture); } }

		/// <summary>The name of the manufacturer subgroup</summary>
		internal static string ManufacturerSubgroup { get { return DriverInfo.ResourceManager.GetString("ManufacturerSubgroup", DriverInfo.resourceCulture); } }

		#endregion
	}
	#endregion
}
