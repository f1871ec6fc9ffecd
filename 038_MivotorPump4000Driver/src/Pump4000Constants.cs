/*
 * Holds shared compile-time constants: a gradient scale factor, ramp factor limits, and maximum
 * pressures split by sd and rs and by generation.
 */
namespace Mivotor.Pump4000Driver {
    
    public class Pump4000Constants {
        
        public const double c_gradFactor = 10000.0;

        public const double c_maxRampFactor = 400.0 / 0.96; //416.6667;
        /// <summary>
        /// Evaluates to the same quotient as c_maxRampFactor.
        /// </summary>
        public const double c_maxRampFactorNano = 400.0 / 0.96;

        public const int c_maxpress_sd_1stGeneration = 50000;
        public const int c_maxpress_sd_2ndGeneration = 62056;

        public const int c_maxpress_rs_1stGeneration = 80000;
        public const int c_maxpress_rs_2ndGeneration = 103427;
    }
}
