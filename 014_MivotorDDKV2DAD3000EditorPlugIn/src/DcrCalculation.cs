/*
 * Snaps a computed DCR down to the nearest entry of a fixed ascending table of legal rates. It
 * also reports a maximum DCR, which is simply the limit held in a settings object, with 200.0 as
 * the default.
 */
namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    public class DcrCalculation
    {
        /// <summary>
        /// Walks the whole table and keeps the last entry not above the input, so 7.3 gives 5.0 and
        /// anything at or above 200 gives 200.0; inputs below 0.2, negatives included, fall back to
        /// the first entry, 0.2.
        /// </summary>
        internal static double GetProposedDCRFromCalculatedDCR(double calculatedDCR)
        {
            double proposedDCR = DcrsLegal200[0];
            foreach (double dcrLegal in DcrsLegal200)
            {
                if (calculatedDCR >= dcrLegal)
                  proposedDCR = dcrLegal;
            }

            return proposedDCR;
        }

        #region V2-branding

        /// <summary>
        /// The proposing loop depends on this ascending order.
        /// </summary>
        internal static double[] DcrsLegal200 = new double[] { 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 25.0, 50.0, 100.0, 200.0 };

        #region public data structures for V2 typed method editor calculator

        public class MaxDcrCalculationSettings
        {
            internal double DcrLimit
            {
                get { return m_DcrLimit; }
                set { m_DcrLimit = value; }
            }
            private double m_DcrLimit = 200.0;
        }

        internal enum CalculationResultEnum
        {
            Success,
        }

        internal struct CalculationResult
        {
            internal CalculationResultEnum Code;
            internal double? Value;
        }

        #endregion

        /// <summary>
        /// Always returns Success with the settings' limit as the value; null settings throw a
        /// NullReferenceException.
        /// </summary>
        internal static CalculationResult CalculateMaxDCR(MaxDcrCalculationSettings maxDcrCalculationSettings)
        {
            return new CalculationResult()
            {
                Value = maxDcrCalculationSettings.DcrLimit,
                Code = CalculationResultEnum.Success,
            };
        }

        #endregion // V2-branding
    }
}
