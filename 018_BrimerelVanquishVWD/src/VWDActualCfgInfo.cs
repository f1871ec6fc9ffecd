using System.Diagnostics;
using System.Globalization;
using Brimerel.Vanquish.Utils;
    
namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// This class exposes the driver properties that needs to be updated when the real instrument config is read from firmware.
    /// </summary>
    internal class VwdActualCfgInfo
    {
        #region Class VWDActualCfgInfo

            
        #region Private Attributes...
        /// <summary>
        /// Flags are kept as the strings "true" or "false", and an empty string means not yet read.
        /// </summary>
        private bool m_ConfigurationIsKnown;
        private string m_sModel = string.Empty;
        private string m_sModelType = string.Empty;
        private string m_sUVLamp = string.Empty;
        private string m_sVISLamp = string.Empty;
        private string m_sDACBoard = string.Empty;

        #endregion Private Attributes...

        /// <summary>
        /// With a device, the values come from its current properties and the configuration counts
        /// as known. Without one, everything stays empty and unknown.
        /// </summary>
        internal VwdActualCfgInfo(MainDevice device = null)
        {
            Reset();

            if (device != null)
            {
                m_sModel = device.PropertyModelNo.Property.Value;
                m_sModelType = device.PropertyModelType.Property.Value.ToString();
                // A lamp counts as present when its property is visible in the symbol table.
                m_sUVLamp = !device.UVLamp.Property.ExcludeFromSymbolTable ? "true" : "false";
                m_sVISLamp = !device.VisLamp.Property.ExcludeFromSymbolTable ? "true" : "false";
                m_sDACBoard = device.IsAnalogOutBoardConfigured ? "true" : "false";
                m_ConfigurationIsKnown = true;
            }
        }

        /// <summary>
        /// Clears everything back to empty and unknown. Only a later "~Firmware=OK" reply marks the
        /// configuration known again.
        /// </summary>
        internal void Reset()
        {
            m_sModel = string.Empty;
            m_sModelType = string.Empty;
            m_sUVLamp = string.Empty;
            m_sVISLamp = string.Empty;
            m_sDACBoard = string.Empty;
            m_ConfigurationIsKnown = false;
        }

        /// <summary>
        /// Determines whether the configuration is read from the instrument. 
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the configuration is read from the instrument; otherwise, <c>false</c>.
        /// </value>
        internal bool ConfigurationIsKnown
        {
            get { return m_ConfigurationIsKnown; }
        }

            
        /// <summary>
        /// Gets the model string of the detector. 
        /// </summary>
        /// <value>
        /// The model string of the detector. 
        /// </value>
        internal string Model
        {
            get { return m_sModel; }
        }

        /// <summary>
        /// Gets the model type of the detector e.g. multichannel, DAC board. 
        /// </summary>
        /// <value>
        /// The model type of the detector. 
        /// </value>
        internal string ModelType
        {
            get { return m_sModelType; }
        }

        /// <summary>
        /// Determines whether the UV lamp is configured or not. 
        /// </summary>
        /// <value>
        /// <c>true</c> if the UV lamp is configured; otherwise, <c>false</c>.
        /// </value>
        internal string UVLamp
        {
            get
            {
                return m_sUVLamp;
            }
        }

        /// <summary>
        /// Determines whether the VIS lamp is configured or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the VIS lamp is configured; otherwise, <c>false</c>.
        /// </value>
        internal string VISLamp
        {
            get
            {
                return m_sVISLamp;
            }
        }

        /// <summary>
        /// Determines whether the D/A board is configured or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the D/A board is configured; otherwise, <c>false</c>.
        /// </value>
        internal string DACBoard
        {
            get
            {
                return m_sDACBoard;
            }
        }

            
        /// <summary>
        /// Handles instrument's replies to updated the errors and warnings. 
        /// </summary>
        /// <param name="package">LC instrument's reply.</param>
        internal void UpdateConfig(VanquishCommPackage package)
        {
            // If we don't have a response then return..
            if (package == null)
                return;

            Trace.WriteLine("VWDActualCfgInfo:UpdateConfig received: " + package.Response);

            if (package.IsStatusFromProperty("Model"))
            {
                this.m_sModel = VanquishUtilities.GetStringParameterFromResponse(package.Response);
            }

            if (package.IsStatusFromProperty("Model.Selector"))
            {
                // Only the first value of the reply is used, and an unparsable one clears the
                // model type.
                var type = VanquishUtilities.GetIntParameterFromResponse(package.Response, 0);
                if (type != null)
                {
                    this.m_sModelType = type.ToString();
                }
                else
                {
                    this.m_sModelType = "";
                }

                Trace.WriteLine("VWDActualCfgInfo:UpdateConfig m_sModelType=" + this.m_sModelType);
            }

            if (package.IsStatusFromProperty("Info.UVLamp"))
            {
                string lamp = VanquishUtilities.GetStringParameterFromResponse(package.Response, 0);
                // An empty reply or "*" means the lamp counts as not present.
                if (!string.IsNullOrEmpty(lamp) && !lamp.Equals("*"))
                {
                    this.m_sUVLamp = "true";
                }
                else
                {
                    this.m_sUVLamp = "false";
                }

                Trace.WriteLine("VWDActualCfgInfo:UpdateConfig m_sUVLamp=" + this.m_sUVLamp);
            }

            if (package.IsStatusFromProperty("Info.VISLamp"))
            {
                string lamp = VanquishUtilities.GetStringParameterFromResponse(package.Response, 0);
                // An empty reply or "*" means the lamp counts as not present.
                if (!string.IsNullOrEmpty(lamp) && !lamp.Equals("*"))
                {
                    this.m_sVISLamp = "true";
                }
                else
                {
                    this.m_sVISLamp = "false";
                }

                Trace.WriteLine("VWDActualCfgInfo:UpdateConfig m_sVISLamp=" + this.m_sVISLamp);
            }

            if (package.IsStatusFromProperty("AnalogOut.Available"))
            {
                var i = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                if (i != null)
                {
                    // 0 means no board and 1 to 3 mean a board. Any other value, or one that
                    // cannot be parsed, keeps the previous setting.
                    if (i >= 0 && i <= 3)
                    {
                        if (i == 0)
                        {
                            this.m_sDACBoard = "false";
                        }
                        else
                        {
                            this.m_sDACBoard = "true";
                        }
                    }                    
                }

                Trace.WriteLine("VWDActualCfgInfo:UpdateConfig m_sDACBoard=" + this.m_sDACBoard);
            }

            // The configuration counts as known only once a reply starting with "~Firmware=OK"
            // arrives, in any letter case, whatever values came before.
            if (package.Response.StartsWith("~Firmware=OK", true, CultureInfo.InvariantCulture))
            {
                this.m_ConfigurationIsKnown = true;
                Trace.WriteLine("VWDActualCfgInfo:UpdateConfig m_ConfigurationIsKnown=" + this.m_ConfigurationIsKnown);
            }
        }
        #endregion Class VWDActualCfgInfo
    }
}
