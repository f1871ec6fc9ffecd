/*
 * Named integer codes used across the instrument code. Each member sets its number explicitly, so
 * declaration order carries no meaning, and only the written values matter when a code is stored
 * or compared as an integer.
 */
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    using System;
    
    /// <summary>
    /// Members are zero and powers of two, but the type has no Flags attribute, so a combined value
    /// such as HeatedZone | Trigger (5) prints as the number 5.
    /// </summary>
    public enum ComponentTypeGroup
    {
        Condition = 8,
        HeatedZone = 1,
        Other = 2,
        Trigger = 4,
        Valve = 0
    }

    public enum DiagnosticCommand
    {
        CalcOffset = 3,
        CalcScale = 4,
        ClearCalibration = 5,
        Other = 13,
        ResetSignal = 8,
        SetAutoStandbyTimeout = 10,
        SetFullScale = 6,
        SetNafionDryer = 12,
        SetOffset = 1,
        SetScale = 2,
        SetSignal = 7,
        SetState = 0,
        StandbyImmediate = 11,
        SyncSignal = 9
    }

    /// <summary>
    /// Hex and decimal values are mixed here. SealStall through TubeSensorError are 16 to 19, and
    /// no member takes 6 through 9.
    /// </summary>
    public enum MotorDeviations
    {
        ElevLowerStall = 15,
        ElevRaiseStall = 14,
        None = 0,
        OvenLowerError = 5,
        OvenRaiseError = 4,
        SealStall = 0x10,
        StackLowerStall = 11,
        StackRaiseStall = 10,
        TrayLoadStall = 12,
        TrayNotPresent = 1,
        TrayUnloadStall = 13,
        TubeLeaked = 3,
        TubeNotPresent = 2,
        TubeSensorError = 0x13,
        TubeStuck = 0x12,
        UnsealStall = 0x11
    }

    public enum MsgIds
    {
        DesorptionWarningBody = 2,
        MaintenanceCounterWarningAntiNag = 5,
        MaintenanceWarningBody = 4,
        NotAValidIPValue = 8,
        NotAValidValue = 7,
        NumberOfTrapDesorptionWarningAntiNag = 3,
        ValidationCaption = 0,
        ValidationText = 1,
        ValidIsOutsideAllowedRange = 6
    }

    /// <summary>
    /// Values start at 1, so default(RelMoveCodes) is 0, which names no member.
    /// </summary>
    public enum RelMoveCodes
    {
        constMoveAfter = 4,
        constMoveBefore = 3,
        constMoveLeft = 5,
        constMoveRight = 6,
        constMoveToEnd = 1,
        constMoveToStart = 2
    }
    
    public enum TagFormat
    {
        Standard = 0,
        EPA325 = 4,
        Bluegrass = 3
    }

    public enum TagType
    {
        /// <summary>
        /// Unknown is 0, the value a field of this type holds before it is set.
        /// </summary>
        TAG_5552 = 0x34,
        TAG_5577 = 0x4d,
        Unknown = 0
    }

    public enum BooleanValues
    {
        False = 0,
        True = 1
    }

    public enum AlignTypes
    {
        Centre = 1,
        Left = 0,
        Right = 2
    }

    public enum AnchorSettings
    {
        None = 0,
        Right = 1,
        Left = 2
    }

    public enum ControlTypes
    {
        Button = 6,
        Checkbox = 1,
        Image = 5,
        Listbox = 2,
        None = 0,
        Radio = 3,
        Textbox = 4
    }

    public enum ValidationTypes
    {
        Button = 4,
        Discrete = 1,
        IPAddress = 3,
        Label = 2,
        /// <summary>
        /// Range is 0, so an unset ValidationTypes reads as Range rather than as a separate none
        /// value.
        /// </summary>
        Range = 0
    }

    public enum ValueTypes
    {
        Alphanumeric = 3,
        Boolean = 1,
        Frame = 4,
        Image = 5,
        None = 0,
        Numeric = 2
    }
}
