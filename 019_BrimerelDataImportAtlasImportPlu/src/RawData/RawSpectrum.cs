namespace Brimerel.DataImport.AtlasImportPlugin.RawData {
    using Mivotor.Torrerix.RawData;

    using DS2KRIOLib;

    /// <summary>
    /// Spectrum.
    /// </summary>
    internal sealed class RawSpectrum : Raw2DBase {
        #region class RawSpectrumEnumerator


        /// <summary>
        /// Spectrum.
        /// </summary>
        internal class RawSpectrumEnumerator : Raw2DEnumeratorBase {
            /// <summary>
            /// Creates data points from data intervals.
            /// </summary>
            /// <param name="x">X axis at which the y value sampled.</param>
            /// <param name="y">Y axis scanned value mapped to x value.</param>
            /// <returns>Data point from data interval.</returns>
            protected override DataPoint GetDataPoint(double x, double y) {

                // Every signal value is divided by 1000 before it becomes a data point, while x is
                // passed through unchanged. For example, y = 1250 becomes 1.25.
                y/=1000d;

                return new DataPoint(x, y);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RawSpectrumEnumerator"/> class.
            /// </summary>
            /// <param name="rawDataPoints">Interface with properties and methods to access raw data points.</param>
            /// <param name="count">Number of interval points.</param>
            public RawSpectrumEnumerator(IRawDataPoints rawDataPoints, int count)
                : base(rawDataPoints, count) {
                // Starts before the first point, so the first MoveNext reads point 1.
                Index = 0;
            }
        }

        #endregion class RawSpectrumEnumerator

        /// <summary>
        /// Initializes a new instance of the <see cref="RawSpectrum"/> class.
        /// </summary>
        /// <param name="rawDataTrace">Interface with raw data properties and methods.</param>
        /// <param name="retentionTime">Retention time.</param>
        public RawSpectrum(IRawDataTrace rawDataTrace, double retentionTime) : base(rawDataTrace) {

            // The time is converted once, from seconds to minutes. For example, 90 becomes 1.5,
            // which matches the "min" time axis set for the spectra.
            m_RetentionTime = retentionTime.FromSecondsToMinutes();
        }

        /// <summary>
        /// Gets meta data information.
        /// </summary>
        /// <param name="args">Meta date information.</param>
        /// <returns>Meta data information.</returns>
        public override object GetMetadata(params object[] args) {

            // The metadata carries the retention time already in minutes; no conversion happens on
            // later calls.
            var result = new SpectrumMetadata(m_RetentionTime);

            result.ScanAxis = new Axis();
            result.SignalAxis = new Axis();

            // Here are just some defaults. The real ones come from the instrument method.
            result.ScanAxis.Unit = "nm";
            result.SignalAxis.Unit = "AU";

            return result;
        }

        /// <summary>
        /// Gets an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public override Raw2DEnumeratorBase GetEnumerator() {
            // The enumerator gets the point source and the count captured at construction, not a
            // fresh count.
            return new RawSpectrumEnumerator(RawDataPoints, Count);
        }

        /// <summary>
        /// Retention time.
        /// </summary>
        private readonly double m_RetentionTime;
    }
}
