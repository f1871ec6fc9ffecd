namespace Brimerel.DataImport.AtlasImportPlugin.RawData {
    using System;

    using Mivotor.Torrerix.RawData;

    using DS2KRIOLib;

    using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;

    /// <summary>
    /// Class for a sequence of spectra.
    /// </summary>
    internal sealed class RawSpectra : Raw3DBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="RawSpectra"/> class.
        /// </summary>
        /// <param name="rawDataSpectra">Interface with properties and methods for raw data array.</param>
        public RawSpectra(IRawDataSpectra rawDataSpectra) {
            // The spectrum count is read once here and handed to every enumerator. Spectra added
            // to the source later are not enumerated.
            m_RawDataSpectra = rawDataSpectra;
            m_Count = rawDataSpectra.Count;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public override Raw3DBase.Raw3DEnumeratorBase GetEnumerator() {
            // Each call returns an independent enumerator positioned before the first spectrum.
            // All such enumerators share one IRawDataSpectra.
            return new RawSpectraEnumerator(m_RawDataSpectra, m_Count);
        }

        /// <summary>
        /// Spectral meta data.
        /// </summary>
        /// <param name="channelData">Channel data.</param>
        /// <returns>Spectral meta data.</returns>
        public override SpectralFieldMetadata GetMetadata(ChannelData channelData) {
            var entries = channelData.ChannelEntries;

            var channelName = entries.channel_name;
            // A missing detector description becomes an empty string, so DetectorDevice is never
            // null from this method.
            var detectorDescription = entries.detector_descr ?? string.Empty;

            var metaData = new SpectralFieldMetadata();

            metaData.ScanAxis = new Axis();
            metaData.SignalAxis = new Axis();
            metaData.TimeAxis = new Axis();

            // Here are just some defaults. The real ones come from the instrument method.
            metaData.ScanAxis.Unit = "nm";
            metaData.ScanAxis.Quantity = "Wavelength";
            metaData.SignalAxis.Unit = "AU";
            metaData.SignalAxis.Quantity = "Absorbtion";
            metaData.TimeAxis.Unit = "min";
            metaData.TimeAxis.Quantity = "Time";

            metaData.DetectorDevice = detectorDescription;
            // The invariant culture keeps the driver id text the same whatever the thread culture
            // is.
            metaData.DriverId = entries.device_id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            metaData.Name = RawHelper.GetChannelName(entries);

            // Both flags are set unconditionally; nothing in the channel data is consulted for
            // them.
            metaData.IsFinished = true;
            metaData.IsTimeContinuous = true;
            metaData.DetectorSerialNumber = null;
            return metaData;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="T:System.IDisposable"/> object.
        /// </summary>
        public override void Dispose() {
            // Only the reference is dropped. Enumerators created earlier keep their own reference
            // to the spectra.
            m_RawDataSpectra = null;
        }

        /// <summary>
        /// Number of spectra.
        /// </summary>
        private readonly int m_Count;

        /// <summary>
        /// Interface with properties and methods for raw data array.
        /// </summary>
        private IRawDataSpectra m_RawDataSpectra;

        /// <summary>
        /// Sequence of spectra.
        /// </summary>
        internal class RawSpectraEnumerator : Raw3DBase.Raw3DEnumeratorBase {
            /// <summary>
            /// Initializes a new instance of the <see cref="RawSpectraEnumerator"/> class.
            /// </summary>
            /// <param name="rawDataSpectra">Interface with properties and methods for raw data array.</param>
            /// <param name="count">Number of spectra.</param>
            public RawSpectraEnumerator(IRawDataSpectra rawDataSpectra, int count) {
                m_RawDataSpectra = rawDataSpectra;
                m_Count = count;
                m_Index = 0;
                m_Current = null;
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
            public override bool MoveNext() {
                // Indices are 1-based, from 1 to m_Count. The first call requests spectrum 1.
                m_Index++;
                if (m_Index <= m_Count) {
                    int status;
                    double actualTime;
                    // This time, not actualTime from GetSpectrumAtRT, becomes the spectrum's
                    // retention time. RawSpectrum treats it as seconds and converts it to minutes.
                    var time = m_RawDataSpectra.IndexToRetentionTime(m_Index, out status);
                    var rawDataSpectrum = m_RawDataSpectra.GetSpectrumAtRT(time, out actualTime);
                    // A new RawSpectrum is built on every step. The previous Current is replaced
                    // without being disposed here.
                    m_Current = new RawSpectrum(rawDataSpectrum, time);
                    return true;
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
            public override void Reset() {
                // Only the position is reset; the next MoveNext requests spectrum 1 again from the
                // same source.
                m_Index = 0;
                m_Current = null;
            }

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            /// <returns>The current element in the collection.</returns>
            public override Raw2DBase Current {
                get { return m_Current; }
            }

            /// <summary>
            /// Releases all resources used by this <see cref="T:System.IDisposable"/> object.
            /// </summary>
            public override void Dispose() {
                // The current RawSpectrum is not disposed here; only the source reference is
                // dropped.
                m_RawDataSpectra = null;
            }

            private readonly int m_Count;
            private Raw2DBase m_Current;
            private int m_Index;
            private IRawDataSpectra m_RawDataSpectra;
        }

    }
}
