/*
 * Packages one 3D signal sample for delivery. Units and the error message are copied from the
 * spectral field. The indexed constructor decodes the spectrum at that index into X/Y data points
 * and takes that spectrum's retention time. The other constructor builds an empty, Finished
 * package at a given retention time.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.Instruments.Server;
using Brimerel.Torrerix.Sdk.Interfaces.RawData;
using Brimerel.Torrerix.Sdk.RawData;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class Signal3DDataPackage : ISiiSignal3DDataPackage
    {
        private readonly List<IDataPoint> m_DataPoints;

        /// <summary>
        /// The index must be valid for spectrumField.RawSpectra; both the retention time and the
        /// spectrum bytes are read from that entry.
        /// </summary>
        internal Signal3DDataPackage(SingleSpectralFieldData spectrumField, int index, SiiSignalState state)
        {
            SignalUnit = spectrumField.SignalUnit;
            XAxisUnit = spectrumField.ScanUnit;
            TimeUnit = spectrumField.TimeUnit;
            State = state;
            RetentionTime = spectrumField.RawSpectra[index].RetentionTime;
            ErrorMessage = spectrumField.ErrorMessage;
            // Each decoded point is copied into a DataPoint. The using block disposes the
            // decoder's enumerator once all points are read.
            using (var enumerator = Mivotor.Torrerix.RawData.NativeSpectralFieldReader.DecodeSpectrum(spectrumField.RawSpectra[index].EncodedSpectrum()).GetEnumerator())
            {
                m_DataPoints = new List<IDataPoint>();

                while (enumerator.MoveNext())
                {
                    m_DataPoints.Add(new DataPoint(enumerator.Current.X, enumerator.Current.Y));
                }
            }
        }

        /// <summary>
        /// This package carries no data points; it only reports the end state at the supplied
        /// retention time.
        /// </summary>
        internal Signal3DDataPackage(SingleSpectralFieldData spectrumField, double lastRetentionTime)
        {
            SignalUnit = spectrumField.SignalUnit;
            XAxisUnit = spectrumField.ScanUnit;
            TimeUnit = spectrumField.TimeUnit;
            // The state is always Finished here, whatever the field itself reports.
            State = SiiSignalState.Finished;
            RetentionTime = lastRetentionTime;
            ErrorMessage = spectrumField.ErrorMessage;
            m_DataPoints = new List<IDataPoint>();
        }
        #region ISiiSignal3DDataPackage Members

        public double RetentionTime { get; private set; }
        public IEnumerable<IDataPoint> DataPoints { get { return m_DataPoints; } }

        public string TimeUnit { get; private set; }
        public string XAxisUnit { get; private set; }
        public string SignalUnit { get; private set; }

        public SiiSignalState State { get; private set; }
        public string ErrorMessage { get; private set; }
        #endregion

    }
}
