namespace Mivotor.Pump4000Utils
{
    /// <summary>
    /// The model the pump reports ("ModelID") and the configuration's subtype. The three names of
    /// an unknown model share 0.
    /// </summary>
    public enum Pump4000_ModelIDs
    {
        undefined = 0, Unknown = 0, None = 0,
        HPG3200RS = 1, HPG3400RS = 2, ND3200RS = 3, ND3400RS = 4, LPG3400RS = 5, GP3400RS = 6, HP3400RS = 7,
        ND3400RSG = 8, UHPG3400RS = 9, LPG3400SD = 10, GP3600SD = 11, HP3600SD = 12, ND3400SD = 13,
        HPG_Prep400RS = 14, HPG_Prep1200RS = 15, RSstandard = 16, RSmicro = 17, SDstandard = 18, SDmicro = 19,
        SDsemimicro = 20, SDsemiprep = 21, BMP = 22, NCP_14 = 23, NC3600_BSP = 24, PH = 25,
    }

    /// <summary>The driver type the configuration names (pump family and head).</summary>
    public enum Pump4000_DriverTypes
    {
        Undefined = 0, RS, SDStandard, SDMicro, SDSemiMicro, SDStandardDual, SDSemiPrep,
        BMPump, BM43Pump, BM1000Pump, BM, NanoPump, NCStandard, Pump4, Pump4010Driver, Pump4020Driver,
    }

    public enum PumpGenerations
    {
        Unknown = 0, Old, New,
    }

    /// <summary>
    /// Flow modes the modules test for, numbered as the pump reports its mode (the driver's
    /// FlowModeEnums): the flow stopped (held or not) and purging (held or not).
    /// </summary>
    public enum Pump4000_FlowModes
    {
        FlowMode_Hold = 0, FlowMode_MN = 1, FlowMode_PurgeHold = 4, FlowMode_Purge = 5,
    }

    /// <summary>What a signal channel records.</summary>
    public enum Pump4000_ChannelTypes
    {
        Upper = 0, MotorPosition = 1, MotorCurrent = 2, Percent = 3,
    }

    public enum Pump4000_DegasserTypes
    {
        Undefined = 0, Standard = 1, Vacuum = 2,
    }

    public enum CalibrationEnum
    {
        OldNanoCap = 0, NewNanoCap = 1,
    }

    public enum ELimitValues
    {
        NCP_MaxNoOfSolvents = 4,
    }

    public enum PurgeEnums
    {
        Off = 0, On = 1,
    }

    public enum ReadyPropertyValues
    {
        NotReady = 0, Ready = 1,
    }

    /// <summary>Limits of the configuration.</summary>
    public static class Pump4000_Cfg
    {
        public const int MAX_SOLVENT_NO = 4;
    }
}
