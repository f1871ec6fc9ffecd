namespace Torrerix.Driver.Vici.UEA.Configuration.Properties.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Torrerix.Driver.Vici.UEA.Configuration.Properties.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiposition.
        /// </summary>
        internal static string Multiposition {
            get {
                return ResourceManager.GetString("Multiposition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Two positions with stops.
        /// </summary>
        internal static string TwoPositionsWithStops {
            get {
                return ResourceManager.GetString("TwoPositionsWithStops", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Two positions without stops.
        /// </summary>
        internal static string TwoPositionsWithoutStops {
            get {
                return ResourceManager.GetString("TwoPositionsWithoutStops", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VICI UEA Configuration.
        /// </summary>
        internal static string VICIUEAConfiguration {
            get {
                return ResourceManager.GetString("VICIUEAConfiguration", resourceCulture);
            }
        }
    }
}
