using Brimerel.Torrerix.Sdk.Common;

namespace Brimerel.Torrerix.Sii.Interfaces.Factories
{
    /// <summary>
    /// Creates the values the SII takes, with units known to the Torrerix SDK.
    /// </summary>
    public static class ValueUnitPairFactory
    {
        /// <summary>
        /// A value in the unit of that symbol, e.g. Create(10.0, "µL").
        /// </summary>
        public static ValueUnitPair Create(double value, string unit)
        {
            return new ValueUnitPair(value, CmSdk.GetUnitConverter().GetUnit(unit));
        }
    }
}
