/*
 * Compile-time constants for the detector: general settings such as temperature, output voltage,
 * offset, DC channel values and acquisition delay, then four pulse steps, each with a potential
 * and a pulse width, plus a pulse gain range and filter.
 */
namespace Mivotor.CouloChemIII;

using System.Diagnostics.CodeAnalysis;

public static class Defaults
{
    /// <summary>
    /// These are const fields, so the values are copied into each calling assembly when it is
    /// compiled. A change only takes effect after those callers are rebuilt.
    /// </summary>
    public const int TemperatureNominal = 32;
    public const int OutputVoltage = 3;
    public const int Offset = 0;
    public const int DcChannelXPotential = 50;
    public const int DcChannelXFilterConstant = 5;
    public const int DcChannelXGainRangeDC = 21;
    public const int DcGuardPotential = 0;
    public const int AcquisitionDelay = 300;

    // Pulse amperometry settings.
    public const int E1_Potential = 200;
    public const int E1_PulseWidth = 500;
    public const int E2_Potential = -1000;
    public const int E2_PulseWidth = 10;
    public const int E3_Potential = 600;
    public const int E3_PulseWidth = 1;
    public const int E4_Potential = -100;
    public const int E4_PulseWidth = 10;
    /// <summary>
    /// The pulse gain range and filter are separate values from the DC channel gain range and
    /// filter constant above.
    /// </summary>
    public const int PulseGainRange = 15;
    public const int PulseFilter = 0;
}
