/*
 * Holds the string names of the main device's states, properties and methods as compile-time
 * constants in one static class, so every user of a name shares one spelling. Each text equals its
 * constant's name except DataCollectionRate.
 */
using System;

namespace Brimerel.Vanquish.VWD
{
    #region device relevant type definitions

    /// <summary>
    /// Definitions of the mainDevice based names
    /// </summary>
    internal static class CMSymbolName
    {
        // State can be used by many sub devices
        public const string State = "State";                            // enum State

        public const string ModelNo = "ModelNo";                        // int name
        public const string InternalName = "InternalName";              // string name
        public const string OperatingHours = "OperatingHours";          // TimeSpan name
        public const string PowerOnTime = "PowerOnTime";                // long name

        /// <summary>
        /// ModelType has the same text as the device parameter that
        /// VWDConfigurationParser.ModelSelector reads, but the parser uses its own literal, so
        /// renaming one does not rename the other.
        /// </summary>
        public const string ModelType = "ModelType";                    // int ModelType

        public const string Ready = "Ready";                            // bool name
        public const string Signal = "Signal";                          // double name
        public const string Autozero = "Autozero";                      // METHOD name
        public const string AcqOn = "AcqOn";                            // enum AcqOn

        /// <summary>
        /// Service and Qualification have the same text as the FirmwareProtocolName constants of
        /// those names; they are separate constants, so each must be changed on its own.
        /// </summary>
        public const string Service = "Service";
        public const string Qualification = "Qualification";

        public const string Scan = "Scan";                              // METHOD SCAN
        public const string Wavelength = "Wavelength";

        public const string ScanStartWavelength = "ScanStartWavelength";
        public const string ScanEndWavelength = "ScanEndWavelength";
        public const string ScanSpeed = "ScanSpeed";
        public const string ScanBaseline = "ScanBaseline";
        public const string ScanStepDuration = "ScanStepDuration";

        public const string LastUVLampChangeDate = "LastUVLampChangeDate";             // Read only value in seconds
        public const string LastVISLampChangeDate = "LastVISLampChangeDate";           // Read only value in seconds

        /// <summary>
        /// Unlike every other entry, this text differs from the constant name: it is spelled with
        /// underscores, Data_Collection_Rate, so code matching on the text must use that spelling.
        /// </summary>
        public const string DataCollectionRate = "Data_Collection_Rate";

        public const string BaselineBehavior = "BaselineBehavior";
        public const string Duration = "Duration";
        public const string Equilibration = "Equilibration";
        public const string PeakWidth = "PeakWidth";
        public const string PreviousUVLampOperationTime = "PreviousUVLampOperationTime";
        public const string PreviousVISLampOperationTime = "PreviousVISLampOperationTime";
        /// <summary>
        /// ResponseTime, and Standby below, also share their text with FirmwareProtocolName
        /// constants and likewise stay independent.
        /// </summary>
        public const string ResponseTime = "ResponseTime";
        public const string UVLampIgnitions = "UVLampIgnitions";
        public const string UVLampOnTime = "UVLampOnTime";
        public const string UVLampOperationTime = "UVLampOperationTime";
        public const string VISLampIgnitions = "VISLampIgnitions";
        public const string VISLampOnTime = "VISLampOnTime";
        public const string VISLampOperationTime = "VISLampOperationTime";
        public const string FilterType = "FilterType";
        public const string Standby = "Standby";
        public const string TimeConstant = "TimeConstant";
        public const string UVLampRefIntensity = "UVLampRefIntensity";
	}

    #endregion
}
