/*
 * Plain data holders: a class of mutable preflight fields, some with non-default starting values,
 * and a serializable pair of a name and a viscosity number.
 */
using Mivotor.Torrerix.Symbols;
using System;

namespace Mivotor.Pump4000Driver
{
    internal class PreflightNanoFlowUnit
    {
        internal bool warnPrimaryPressure = true;
        internal int? m_currentPurgeMode;
        /// <summary>
        /// Two slots, at index 0 and 1, both null until assigned.
        /// </summary>
        internal double?[] currentViscosity = new double?[2];
        internal double? ThisPGMFlowMaxA;
        internal double? totalFlowFlowMaxA;
        internal RetentionTime retTimeFlowMaxA;
        internal double? ThisPGMFlowMaxB;
        internal double? totalFlowFlowMaxB;
        internal RetentionTime retTimeFlowMaxB;
        internal double? currentUpperPressLimit;
        internal double? currentLowerPressLimit;
        internal bool lowerLimitSetThisTimeStamp;
        internal bool upperLimitSetThisTimeStamp;
        internal bool issuedPressureError;
        internal bool issuedCurveFWWarning;
        /// <summary>
        /// Starts true, unlike the other flags here, which start false.
        /// </summary>
        internal bool errSensorCalibration = true;
    }

    [Serializable]
    public class ViscosityEntry
    {
        public string Name;
        public double Viscosity;

        /// <summary>
        /// Defaults to an empty name and a viscosity of 100.0.
        /// </summary>
        public ViscosityEntry()
        {
            Name = String.Empty;
            Viscosity = 100.0;
        }
        public ViscosityEntry(string name, double viscosity)
        {
            Name = name;
            Viscosity = viscosity;
        }
    }
}
