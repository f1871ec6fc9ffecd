namespace Mivotor.DDK.V2.ICS4000.EditorPlugIn.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Mivotor.DDK.V2.ICS4000.EditorPlugIn.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>Looks up a localized string similar to Ion Chromatography System.</summary>
        internal static string DeviceDisplayType { get { return ResourceManager.GetString("DeviceDisplayType", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Column Compartment.</summary>
        internal static string DeviceDisplayName { get { return ResourceManager.GetString("DeviceDisplayName", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Temperatures.</summary>
        internal static string TemperatureDisplayName { get { return ResourceManager.GetString("TemperatureDisplayName", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Auxiliary Power Supply.</summary>
        internal static string PowerSupplyName { get { return ResourceManager.GetString("PowerSupplyName", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Suppressors.</summary>
        internal static string SuppressorDeviceDsiplayName { get { return ResourceManager.GetString("SuppressorDeviceDsiplayName", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Suppressor {0}.</summary>
        internal static string PageNameFormatStringSuppressor { get { return ResourceManager.GetString("PageNameFormatStringSuppressor", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Eluent Generator.</summary>
        internal static string EGDeviceDsiplayName { get { return ResourceManager.GetString("EGDeviceDsiplayName", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Continuously Regenerated Trap Column.</summary>
        internal static string CRTCDeviceDsiplayName { get { return ResourceManager.GetString("CRTCDeviceDsiplayName", resourceCulture); } }
        /// <summary>Looks up a localized string similar to Switch the continuously regenerated trap column (CR-TC) on or off.</summary>
        internal static string CRTCTitle { get { return ResourceManager.GetString("CRTCTitle", resourceCulture); } }

        internal static System.Drawing.Icon column_compartment { get { return (System.Drawing.Icon)ResourceManager.GetObject("column_compartment", resourceCulture); } }
        internal static System.Drawing.Icon auxiliary_power_supply { get { return (System.Drawing.Icon)ResourceManager.GetObject("auxiliary_power_supply", resourceCulture); } }
        internal static System.Drawing.Icon suppressor { get { return (System.Drawing.Icon)ResourceManager.GetObject("suppressor", resourceCulture); } }
        internal static System.Drawing.Icon eluent_generator { get { return (System.Drawing.Icon)ResourceManager.GetObject("eluent_generator", resourceCulture); } }
    }
}
