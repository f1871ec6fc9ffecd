namespace Brimerel.DataImport.AtlasImportPlugin.RawData {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Mivotor.Torrerix.RawData;

    using DS2KRIOLib;

    /// <summary>
    /// Base class for 2d raw data.
    /// </summary>
    internal abstract class Raw2DBase : IEnumerable<DataPoint>, IDisposable {

        #region IEnumerable<DataPoint>

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        System.Collections.Generic.IEnumerator<DataPoint> System.Collections.Generic.IEnumerable<DataPoint>.GetEnumerator() {
            // Forwards to the typed GetEnumerator, so foreach over a Raw2DBase binds to
            // Raw2DEnumeratorBase directly and the generic interface adds no second path.
            return this.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() {
            // Non-generic callers get the same enumerator as the typed path.
            return this.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Gets meta data information.
        /// </summary>
        /// <param name="args">Meta date information.</param>
        /// <returns>Meta data information.</returns>
        public abstract object GetMetadata(params object[] args);

        /// <summary>
        /// Gets an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public abstract Raw2DEnumeratorBase GetEnumerator();

        /// <summary>
        /// Initializes a new instance of the <see cref="Raw2DBase"/> class.
        /// </summary>
        /// <param name="rawDataTrace">Interface with raw data properties and methods.</param>
        protected Raw2DBase(IRawDataTrace rawDataTrace) {
            // The point count is read once here. Enumerators use this snapshot, not a fresh Count
            // from the trace.
            m_RawDataPoints = rawDataTrace.RawDataPoints;
            m_Count = m_RawDataPoints.Count;
        }

        /// <summary>
        /// Gets the number of points.
        /// </summary>
        /// <value>The number of points.</value>
        protected int Count {
            get { return m_Count; }
        }

        /// <summary>
        /// Gets the raw data points.
        /// </summary>
        /// <value>The raw data points.</value>
        protected IRawDataPoints RawDataPoints {
            get { return m_RawDataPoints; }
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        public void Dispose() {
            // Only the reference is dropped. Enumerators created earlier keep their own reference
            // to the points, passed in at construction.
            m_RawDataPoints = null;
        }

        /// <summary>
        /// Gets x and y axis labels.
        /// </summary>
        /// <param name="input">Axis texts in the format '&lt;label&gt; (&lt;unit&gt;)' or &lt;quantity&gt;.</param>
        /// <param name="unit">Axis unit output.</param>
        /// <param name="quantity">Axis quantity output.</param>
        protected void GetAxisLabels(string input, out string unit, out string quantity) {
            // The first group is greedy, so only the last parenthesised part is the unit.
            // "Wavelength (nm)" gives quantity "Wavelength" and unit "nm". "A (b) (c)" gives
            // quantity "A (b)" and unit "c". A single space must come before the opening
            // parenthesis.
            var regex = new System.Text.RegularExpressions.Regex(@"^(.+)\s\((.+)\)$");

            if (regex.IsMatch(input)) {
                var groups = regex.Match(input).Groups;
                if (groups.Count == 3) {
                    unit = groups[2].Value;
                    quantity = groups[1].Value;
                    return;
                }
            }

            // "Response" or "Absorbance" in any letter case, and an empty string, all map to unit
            // "mV" with quantity "Response".
            if (input.Equals("Response", StringComparison.InvariantCultureIgnoreCase) ||
                input.Equals("Absorbance", StringComparison.InvariantCultureIgnoreCase) ||
                string.IsNullOrEmpty(input)) {
                unit = "mV";
                quantity = "Response";
                return;
            }

            // Any other text without a trailing "(unit)" becomes the quantity as a whole, with an
            // empty unit.
            unit = string.Empty;
            quantity = input;
        }

        /// <summary>
        /// Number of points.
        /// </summary>
        private readonly int m_Count;

        /// <summary>
        /// Raw data points.
        /// </summary>
        private IRawDataPoints m_RawDataPoints;

        #region class Raw2DEnumeratorBase

        /// <summary>
        /// Base class for 2d raw enumerator data.
        /// </summary>
        internal abstract class Raw2DEnumeratorBase : IEnumerator<DataPoint> {

            #region IEnumerator<DataPoint>

            /// <summary>
            /// Returns the current element in the collection.
            /// </summary>
            /// <returns>The current element in the collection.</returns>
            public DataPoint Current {
                // Only MoveNext and Reset change Current; it stays default until the first
                // successful MoveNext.
                get;
                private set;
            }

            /// <summary>
            /// Releases all resources used by this <see cref="T:System.IDisposable"/> object.
            /// </summary>
            public virtual void Dispose() {
                m_RawDataPoints = null;
            }

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            /// <returns>The current element in the collection.</returns>
            object IEnumerator.Current {
                get { return this.Current; }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
            /// </returns>
            /// <exception cref="T:System.InvalidOperationException">
            /// The collection was modified after the enumerator was created.
            /// </exception>
            public bool MoveNext() {
                // Indices are 1-based. Index starts at 0, so the first call reads point 1 and the
                // last valid call reads point m_Count. With a count of 0, the first call returns
                // false.
                Index++;
                if (Index <= m_Count) {
                    double x;
                    double y;
                    m_RawDataPoints.get_Point(Index, out x, out y);

                    // The first point is always accepted. After that, x must strictly increase. A
                    // repeated or smaller x ends the sequence, and the points after it are not
                    // returned in that foreach.
                    if ((Index > 1 && x > m_PreviousX) || (Index == 1)) {
                        m_PreviousX = x;
                        Current = GetDataPoint(x, y);
                        return true;
                    }

                    return false;
                }

                return false;
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            /// <exception cref="T:System.InvalidOperationException">
            /// The collection was modified after the enumerator was created.
            /// </exception>
            /// <exception cref="T:System.NotSupportedException">
            /// The collection does not support resetting this enumerator.
            /// </exception>
            public void Reset() {
                // m_PreviousX need not be cleared, because index 1 skips the x comparison.
                Index = 0;
                this.Current = default(DataPoint);
            }

            #endregion

            /// <summary>
            /// Creates data points from data intervals.
            /// </summary>
            /// <param name="x">X axis at which the y value sampled.</param>
            /// <param name="y">Y axis scanned value mapped to x value.</param>
            /// <returns>Data point from data interval.</returns>
            protected abstract DataPoint GetDataPoint(double x, double y);

            /// <summary>
            /// Initializes a new instance of the <see cref="Raw2DEnumeratorBase"/> class.
            /// </summary>
            /// <param name="rawDataPoints">Interface with properties and methods to access raw data points.</param>
            /// <param name="count">Number of interval points.</param>
            protected Raw2DEnumeratorBase(IRawDataPoints rawDataPoints, int count) {
                // The count is passed in rather than read from rawDataPoints, so it matches the
                // snapshot taken by the owning Raw2DBase.
                m_RawDataPoints = rawDataPoints;
                m_Count = count;
            }

            /// <summary>
            /// Gets the number of points.
            /// </summary>
            /// <value>The number of points.</value>
            protected int Count {
                get { return m_Count; }
            }

            /// <summary>
            /// Gets the raw data points.
            /// </summary>
            /// <value>The raw data points.</value>
            protected IRawDataPoints RawDataPoints {
                get { return m_RawDataPoints; }
            }

            /// <summary>
            /// Gets or sets the current index.
            /// </summary>
            /// <value>The current index.</value>
            protected int Index {
                // 0 means before the first point; derived constructors set it to restart there.
                get;
                set;
            }

            /// <summary>
            /// Number of points.
            /// </summary>
            private readonly int m_Count;

            /// <summary>
            /// Previous x axis space of x axis.
            /// </summary>
            private double m_PreviousX;

            /// <summary>
            /// Interface with properties and methods to access raw data points.
            /// </summary>
            private IRawDataPoints m_RawDataPoints;

        }

        #endregion
    }
}
