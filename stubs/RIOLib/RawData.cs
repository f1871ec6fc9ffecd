// Stand-in for the raw-data reader COM libraries (DS2KRIOLib, NEORIOLib, XCALRIOLib): the reader
// interfaces and the three readers. A reader opens a raw file named by an identifier
// "<folder>\CCCCSSSS.rII!<sample>,<injection>,<channel>!<descriptor>" and reads its trace (2D) and its
// spectra (3D). Each reader takes only files whose first line names its format (RawDataFile.cs).
using System;
using System.Collections.Generic;

namespace DS2KRIOLib
{
    /// <summary>Points of a trace or a spectrum; indices run from 1 to Count.</summary>
    public interface IRawDataPoints
    {
        int Count { get; }

        void get_Point(int index, out double x, out double y);
    }

    public interface IRawDataTrace
    {
        IRawDataPoints RawDataPoints { get; }

        /// <summary>The spacing of the trace's x values (seconds per point).</summary>
        double xFactor { get; }
    }

    /// <summary>The spectra of a raw file, by index (1 to Count) and retention time (seconds).</summary>
    public interface IRawDataSpectra
    {
        int Count { get; }

        double IndexToRetentionTime(int index, out int status);

        IRawDataTrace GetSpectrumAtRT(double retentionTime, out double actualRetentionTime);
    }

    public interface IRawData
    {
        void Open(string identifier);

        void OpenTrace(string identifier, out IRawDataTrace trace);

        void GetSpectra(string identifier, out IRawDataSpectra spectra);

        void Close();

        void Close(string identifier);
    }

    internal sealed class RawDataPoints : IRawDataPoints
    {
        private readonly List<KeyValuePair<double, double>> m_Points;

        public RawDataPoints(List<KeyValuePair<double, double>> points)
        {
            m_Points = points;
        }

        public int Count => m_Points.Count;

        public void get_Point(int index, out double x, out double y)
        {
            if (index < 1 || index > m_Points.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            x = m_Points[index - 1].Key;
            y = m_Points[index - 1].Value;
        }
    }

    internal sealed class RawDataTrace : IRawDataTrace
    {
        public RawDataTrace(List<KeyValuePair<double, double>> points, double xFactor)
        {
            RawDataPoints = new RawDataPoints(points);
            this.xFactor = xFactor;
        }

        public IRawDataPoints RawDataPoints { get; }

        public double xFactor { get; }
    }

    internal sealed class RawDataSpectra : IRawDataSpectra
    {
        private readonly List<KeyValuePair<double, List<KeyValuePair<double, double>>>> m_Spectra;

        public RawDataSpectra(List<KeyValuePair<double, List<KeyValuePair<double, double>>>> spectra)
        {
            m_Spectra = spectra;
        }

        public int Count => m_Spectra.Count;

        /// <summary>The time of the spectrum; status 0, or 1 with NaN when there is no such spectrum.</summary>
        public double IndexToRetentionTime(int index, out int status)
        {
            if (index < 1 || index > m_Spectra.Count)
            {
                status = 1;
                return double.NaN;
            }
            status = 0;
            return m_Spectra[index - 1].Key;
        }

        /// <summary>The spectrum nearest to the time.</summary>
        public IRawDataTrace GetSpectrumAtRT(double retentionTime, out double actualRetentionTime)
        {
            if (m_Spectra.Count == 0)
            {
                throw new InvalidOperationException("The raw file holds no spectra.");
            }
            int best = 0;
            for (int i = 1; i < m_Spectra.Count; i++)
            {
                if (Math.Abs(m_Spectra[i].Key - retentionTime) < Math.Abs(m_Spectra[best].Key - retentionTime))
                {
                    best = i;
                }
            }
            actualRetentionTime = m_Spectra[best].Key;
            List<KeyValuePair<double, double>> points = m_Spectra[best].Value;
            return new RawDataTrace(points, points.Count > 1 ? points[1].Key - points[0].Key : 0);
        }
    }

    /// <summary>A reader of one raw format; the format's readers differ only in the format they take.</summary>
    public abstract class RawDataReader : IRawData
    {
        private readonly string m_Format;
        private RawDataFile m_File;

        protected RawDataReader(string format)
        {
            m_Format = format;
        }

        public void Open(string identifier)
        {
            m_File = RawDataFile.Read(identifier, m_Format);
        }

        public void OpenTrace(string identifier, out IRawDataTrace trace)
        {
            RawDataFile file = Opened(identifier);
            if (file.Trace == null)
            {
                throw new InvalidOperationException("The raw file holds no trace for '" + identifier + "'.");
            }
            trace = new RawDataTrace(file.Trace, file.XFactor);
        }

        public void GetSpectra(string identifier, out IRawDataSpectra spectra)
        {
            RawDataFile file = Opened(identifier);
            if (file.Spectra.Count == 0)
            {
                throw new InvalidOperationException("The raw file holds no spectra for '" + identifier + "'.");
            }
            spectra = new RawDataSpectra(file.Spectra);
        }

        public void Close()
        {
            m_File = null;
        }

        /// <summary>Closes the file if it is the one the identifier names.</summary>
        public void Close(string identifier)
        {
            if (m_File != null && m_File.Identifier == identifier)
            {
                m_File = null;
            }
        }

        private RawDataFile Opened(string identifier)
        {
            if (m_File == null || m_File.Identifier != identifier)
            {
                throw new InvalidOperationException("'" + identifier + "' is not open.");
            }
            return m_File;
        }
    }

    public class DS2KRawDataClass : RawDataReader
    {
        public DS2KRawDataClass() : base(RawDataFile.DS2KFormat)
        {
        }
    }
}

namespace NEORIOLib
{
    public class AtlasRawDataClass : DS2KRIOLib.RawDataReader
    {
        public AtlasRawDataClass() : base(DS2KRIOLib.RawDataFile.AtlasFormat)
        {
        }
    }
}

namespace XCALRIOLib
{
    public class XcalRawDataClass : DS2KRIOLib.RawDataReader
    {
        public XcalRawDataClass() : base(DS2KRIOLib.RawDataFile.XcalFormat)
        {
        }
    }
}
