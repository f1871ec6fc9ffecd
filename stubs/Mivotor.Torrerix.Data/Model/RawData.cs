// Stand-in for the Torrerix raw data types: data points, signal and spectral field metadata, the
// reader a signal is created from and the writer a spectral field is created from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Torrerix.RawData
{
    /// <summary>A point of a signal or spectrum (x: minutes or nm).</summary>
    public struct DataPoint
    {
        public DataPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString() => X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>The points of a signal or spectrum in x order.</summary>
    public class DataPointList : IEnumerable<DataPoint>
    {
        private readonly List<DataPoint> m_Points;

        public DataPointList(IEnumerable<DataPoint> points)
        {
            m_Points = points.ToList();
        }

        public int Count => m_Points.Count;

        public DataPoint this[int index] => m_Points[index];

        public DataPoint Last => m_Points[m_Points.Count - 1];

        public IEnumerator<DataPoint> GetEnumerator() => m_Points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DataPointListUtilities
    {
        /// <summary>The index of the point whose x is nearest to the value (the first of equals).</summary>
        public static int IndexOfNearestPointAlongX(DataPointList points, double x)
        {
            if (points.Count == 0)
            {
                throw new ArgumentException("The list has no points.");
            }
            int best = 0;
            for (int i = 1; i < points.Count; i++)
            {
                if (Math.Abs(points[i].X - x) < Math.Abs(points[best].X - x))
                {
                    best = i;
                }
            }
            return best;
        }
    }

    public class Axis
    {
        public string Unit { get; set; }

        public string Quantity { get; set; }
    }

    public class SignalMetadata
    {
        public Axis SignalAxis { get; set; }
        public Axis TimeAxis { get; set; }
        public string ChannelName { get; set; }
        public int DataPointCount { get; set; }
        public string DetectorDevice { get; set; }
        public string DriverId { get; set; }
        public bool IsContinuous { get; set; }
        public bool IsEvaluated { get; set; }
        public bool IsFinished { get; set; }
        public string Label { get; set; }
        public double LegacyDetectorRangeMax { get; set; }
        public double LegacyFactor { get; set; }
        public Mivotor.Torrerix.Common.Symbols.Interfaces.AuditLevel Level { get; set; }
        public string User { get; set; }
    }

    public class SpectralFieldMetadata
    {
        public Axis ScanAxis { get; set; }
        public Axis SignalAxis { get; set; }
        public Axis TimeAxis { get; set; }
        public string DetectorDevice { get; set; }
        public string DriverId { get; set; }
        public string Name { get; set; }
        public bool IsFinished { get; set; }
        public bool IsTimeContinuous { get; set; }
        public string DetectorSerialNumber { get; set; }
    }

    public class SpectrumMetadata
    {
        public SpectrumMetadata(double retentionTime)
        {
            RetentionTime = retentionTime;
        }

        /// <summary>Minutes.</summary>
        public double RetentionTime { get; }
        public Axis ScanAxis { get; set; }
        public Axis SignalAxis { get; set; }
    }

    /// <summary>Reads a signal from its points and metadata.</summary>
    public class NativeSignalReader
    {
        public NativeSignalReader(DataPointList points, SignalMetadata metadata)
        {
            Metadata = metadata;
            Times = points.Select(p => p.X).ToArray();
            Values = points.Select(p => p.Y).ToArray();
        }

        public SignalMetadata Metadata { get; }

        public double[] Times { get; }

        public double[] Values { get; }
    }

    /// <summary>Collects the spectra of a spectral field in time order.</summary>
    public class SpectralFieldWriter
    {
        public SpectralFieldWriter(SpectralFieldMetadata metadata, int version, object options)
        {
            Metadata = metadata;
            Version = version;
        }

        public SpectralFieldMetadata Metadata { get; }

        public int Version { get; }

        public IList<KeyValuePair<SpectrumMetadata, DataPointList>> Spectra { get; } = new List<KeyValuePair<SpectrumMetadata, DataPointList>>();

        public void AppendSpectrum(DataPointList points, SpectrumMetadata metadata)
        {
            if (Spectra.Count > 0 && metadata.RetentionTime < Spectra[Spectra.Count - 1].Key.RetentionTime)
            {
                throw new ArgumentException("Spectra must be appended in time order.");
            }
            Spectra.Add(new KeyValuePair<SpectrumMetadata, DataPointList>(metadata, points));
        }
    }
}

namespace Mivotor.Torrerix.Common.Symbols.Interfaces
{
    /// <summary>The audit level of recorded data.</summary>
    public enum AuditLevel
    {
        Normal = 0,
        Warning = 1,
        Error = 2,
        Fatal = 3,
        InstrumentData = 4,
    }
}
