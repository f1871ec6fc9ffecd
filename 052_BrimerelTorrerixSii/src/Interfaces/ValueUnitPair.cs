using Brimerel.Torrerix.Sdk.Interfaces.Types;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Holds a double <see cref="Value"/> and a <see cref="Unit"/>.
    /// </summary>
    public class ValueUnitPair
    {
        /// <summary>
        /// Holds a Value and a Unit.
        /// </summary>
        /// <param name="value">the measured value</param>
        /// <param name="unit">the unit of the measured value</param>
        public ValueUnitPair(double value, Unit unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>the measured value</summary>
        public double Value { get; private set; }

        /// <summary>the unit of the measured value</summary>
        public Unit Unit { get; private set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // The double is formatted with the current culture, so 1.5 may print as "1,5" under a
            // culture with a decimal comma.
            return string.Format("{0} {1}", Value, Unit);
        }
    }
}
