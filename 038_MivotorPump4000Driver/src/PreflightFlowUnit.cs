/*
 * Holds mutable state as plain fields with no logic: two optional pressure limits and a set of
 * boolean flags, all of which start unset or false.
 */
namespace Mivotor.Pump4000Driver
{
    internal class PreflightFlowUnit
    {
        /// <summary>
        /// Null means no limit has been assigned yet, which is distinct from a limit of zero.
        /// </summary>
        internal double? currentUpperPressLimit = null;
        internal double? currentLowerPressLimit = null;

        internal bool lowerLimitSetThisTimeStamp = false;
        internal bool upperLimitSetThisTimeStamp = false;

        internal bool issuedPressureError = false;
        internal bool issuedFootprintErrorFlow = false;  
        internal bool issuedFootprintErrorPress = false;
        internal bool issuedDoubleFlowError = false;
        internal bool issuedCurveFWWarning = false;
    }
}
