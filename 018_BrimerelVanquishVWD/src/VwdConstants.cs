using System;

using Mivotor.Torrerix.DDK;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Constants for VWD
    /// </summary>
    public class VwdConstants
    {
        #region [Constants]

        #region [Model names]

        /// <summary>
        /// Driver model name
        /// </summary>
        public const string ModelName_VF_D40_A = "VF-D40-A";  // for Multi-channel variant - 4 channels

        /// <summary>
        /// Driver model name.
        /// </summary>
        public const string ModelName_VC_D40_A = "VC-D40-A";   // for Dual    channel variant - 2 channels

        #endregion

        /// <summary>
        /// Seconds after which the following will be closed for termination: driver/
        ///  execution of driver method/ custom DDK method/ execution of custom DDK method 
        /// </summary>
        internal const int CDelayTerminationInSeconds = 15 * 60;

        /// <summary>
        /// Maximum time (in miliseconds) that the power-up method waits for the new firmware wavelengths to become active
        /// </summary>
        public const int CMaxTimeWaitForWavelengthActive = 1000;
        /// <summary>
        /// The '=' is part of the prefix, so a channel number is appended directly, e.g.
        /// MappedToFirmwareChannel=2.
        /// </summary>
        public const string CMappedToFirmwareChannel = "MappedToFirmwareChannel=";

        /// <summary>Number of Analog Inputs</summary>
        public const int CNumberOfInputPorts = 2;

        /// <summary>Number of Relays</summary>
        public const int CNumberOfRelays = 2;  // OUT 1 & OUT 2

        /// <summary>Number of Temperature channels</summary>
        public const int CNumberOfTemperatureChannels = 5;   // Lamps, Flow cell, Power unit, Main board, & Deuterium lamp

        /// <summary>Number of UV channels for the multi-channel detector unit</summary>
        public const int CNumberOfUvChannelsMulti = 4;      // for model  "VF-D40-A";  // 4 channels

        /// <summary>Number of UV channels for the dual-channel detector unit</summary>
        public const int CNumberOfUvChannelsDual = 2;      // for model  "VC-D40-A"; //  2 channels

        /// <summary>Number of service name/value pairs</summary>
        public const int CNumberOfServiceChannels = 11;

        internal const double CGratingConstant_TransmissionRatio = 4.2;
        internal const double CGratingConstant_Grid = 1800.0;

        /// <summary>
        ///  DCR closes to 250 Hz for Multi-channel.
        /// </summary>
        internal static double[] DcrsProposed250 = new double[]
                {0.2, 0.5, 1, 2, 5, 10, 20, 50, 100, 200, 250 };

        /// <summary>
        ///  DCR closes to 250 Hz for Multi-channel.
        /// </summary>
        internal static double[] DcrsLegal250 = new double[]
                {0.2, 0.5, 1, 2, 2.5, 4, 5, 10, 20, 25, 50, 100, 200, 250 };

        /// <summary>
        ///  DCR close to 125 Hz for Two-channel.
        /// </summary>
        public static double[] DcrsProposed125 = new double[]
                {0.2, 0.5, 1, 2, 5, 10, 20, 50, 100, 125 };

        /// <summary>
        ///  DCR close to 125 Hz for Two-channel.
        /// </summary>
        public static double[] DcrsLegal125 = new double[]
                {0.2, 0.5, 1, 2, 2.5, 4, 5, 10, 20, 25, 50, 100, 125 };

        /// <summary>
        /// Each maximum equals the last entry of its DcrsProposed and DcrsLegal arrays: 125 for the
        /// dual-channel model, 250 for the multi-channel model. Change them together. The Legal
        /// lists also contain 2.5, 4 and 25, which the Proposed lists omit.
        /// </summary>
        internal const double CDcrMaxDualChannelDetector = 125.0;
        internal const double CDcrMaxMultiChannelDetector = 250.0;
        /// <summary>
        /// Wavelengths run from CWavelengthMin up to these limits: 190 to 750 for the dual-channel
        /// model and 190 to 900 for the multi-channel model.
        /// </summary>
        internal const double CWavelengthMax_DualChannelDetector = 750.0;
        internal const double CWavelengthMax_MultiChannelDetector = 900.0;
        internal const double CWavelengthMin = 190.0;
        /// <summary>
        /// These cut-offs are integers, unlike the double limits above. Both 345 and 670 lie within
        /// 190 to 750, so they fall inside the range of either model.
        /// </summary>
        internal const Int32 CWavelengthVisualLampCutOff = 345;
        internal const Int32 CWavelengthUvLampCutOff = 670;

        internal const bool ReadOnly = true;
        internal const bool DoNotParseErrorReplies = true;
        #endregion
    }
}
