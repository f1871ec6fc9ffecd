namespace Brimerel.TRACE1110.Driver
{
    /// <summary>
    /// Names of firmware commands and their parameters as the protocol table
    /// (Communication/ProtocolCommands.xml) lists them, and the error ids the configuration
    /// exchange reports.
    /// </summary>
    internal static class DriverConstants
    {
        internal const string SetPressUnitCmd = "SETPRESSUNIT";
        internal const string GetEpcCmd = "GETEPC";
        internal const string InjCarrCmd = "GETINJCARR";
        internal const string SetInjCarrCmd = "SETINJCARR";
        internal const string InjPkCarrGasCmd = "GETINJPKCARRGAS";
        internal const string SetInjPkCarrGasCmd = "SETINJPKCARRGAS";

        internal const string Unit = "Unit";
        internal const string EpcNo = "EpcNo";
        internal const string EpcType = "EpcType";
        internal const string GasType = "GasType";
        internal const string InjectorNo = "InjectorNo";
        internal const string InjectorOrDetector = "InjectorOrDetector";
        internal const string InjDetNo = "InjDetNo";

        internal const string ErrorSetConfigurationFailed = "ErrorSetConfigurationFailed";
        internal const string ErrorSettingPressure = "ErrorSettingPressure";
        internal const string ErrorGettingEPCs = "ErrorGettingEPCs";
        internal const string ErrorGettingInlets = "ErrorGettingInlets";
        internal const string ErrorSettingInjGas = "ErrorSettingInjGas";
    }

    /// <summary>What an EPC module serves, as GETEPC reports it (InjectorOrDetector, then EpcType).</summary>
    internal enum EpcMaps
    {
        Inlet = 0,
        Detector = 1,
        InjectorSplit = 2,
        InletSplit = 3,
        AuxA = 4,
        AuxB = 5,
        AuxC = 6,
        AuxD = 7,
        FuelFlow = 8,
        UtilityFlow = 9,
        MakeupFlow = 10,
        AirFlow = 11,
    }

    /// <summary>Whether a module has an EPC (HasEpc of GETINJTYP and GETDETTYP).</summary>
    internal enum EpcState
    {
        None = 0,
        Real = 1,
        Emulated = 2,
    }

    /// <summary>The state of an A/D card channel (GETADCSTATUS).</summary>
    internal enum ADCLevels
    {
        NotInstalled = 0,
        Installed = 1,
    }
}
