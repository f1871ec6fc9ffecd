// Stand-in for the Torrerix DDK (V1): a signal channel. It has the standard acquisition symbols
// (AcqOn/AcqOff, Step, Average, signal factor, time step, acquisition state) and stores the data
// points the driver sends while it acquires, one time step apart.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Channel : Device, IChannel
    {
        private readonly object m_dataLock = new object();
        private readonly List<long> m_data = new List<long>();
        private readonly List<double> m_times = new List<double>();
        private readonly List<IProperty> m_channelInfo = new List<IProperty>();
        private long m_nextStep;

        public Channel(Ddk ddk, string name, string helpText, TypeDouble signalType)
            : base(ddk, name, helpText)
        {
            SignalType = signalType;

            SignalFactorProperty = Add(new DoubleProperty(this, "SignalFactor", "Factor from raw data to the signal", new TypeDouble(-1e9, 1e9, 12)));
            SignalFactorProperty.Writeable = false;
            TimeStepFactorProperty = Add(new IntProperty(this, "TimeStepFactor", "Time step factor", new TypeInt(1, 10000)) { ManagedByDdk = true });
            TimeStepDivisorProperty = Add(new IntProperty(this, "TimeStepDivisor", "Time step divisor", new TypeInt(1, 10000)) { ManagedByDdk = true });
            TypeDouble stepType = new TypeDouble(0.01, 100.0, 2) { Unit = "s" };
            StepProperty = Add(new DoubleProperty(this, "Step", "Time between two data points", stepType) { ManagedByDdk = true });
            TypeInt averageType = new TypeInt(0, 1);
            averageType.AddNamedValue("Off", 0);
            averageType.AddNamedValue("On", 1);
            AverageProperty = Add(new IntProperty(this, "Average", "Average the raw data over a step", averageType) { ManagedByDdk = true });
            TypeInt stateType = new TypeInt(0, 1);
            stateType.AddNamedValue("Off", (int)AcqState.Off);
            stateType.AddNamedValue("On", (int)AcqState.On);
            AcquisitionStateProperty = Add(new IntProperty(this, "AcquisitionState", "Data acquisition on or off", stateType));
            AcquisitionStateProperty.Writeable = false;

            Command on = (Command)CreateCommand("AcqOn", "Start data acquisition");
            on.DdkActionBefore = args => StartAcquisition();
            AcquisitionOnCommand = on;
            Command off = (Command)CreateCommand("AcqOff", "Stop data acquisition");
            off.DdkActionAfter = args => StopAcquisition();
            AcquisitionOffCommand = off;
        }

        public TypeDouble SignalType { get; }
        public bool NeedsIntegration { get; set; }
        public string PhysicalQuantity { get; set; }
        public double[] NoiseDriftParameters { get; private set; }

        public IDoubleProperty SignalFactorProperty { get; }
        public IIntProperty TimeStepFactorProperty { get; }
        public IIntProperty TimeStepDivisorProperty { get; }
        public IDoubleProperty StepProperty { get; }
        public IIntProperty AverageProperty { get; }
        public IIntProperty AcquisitionStateProperty { get; }
        public ICommand AcquisitionOnCommand { get; }
        public ICommand AcquisitionOffCommand { get; }

        public IList<IProperty> ChannelInfo { get { return m_channelInfo; } }

        public event DataFinishedEventHandler OnDataFinished;

        public void AddPropertyToChannelInfo(IProperty property)
        {
            m_channelInfo.Add(property);
        }

        public void CreateNoiseDriftCalculator(double noiseDistanceMinutes, double driftDistanceMinutes, double scalingFactor,
            double scalingMinPeakWidth, int numberOfBuckets, double lowPercentile, double maxPercentile, int percentileBucketInterval)
        {
            NoiseDriftParameters = new[] { noiseDistanceMinutes, driftDistanceMinutes, scalingFactor, scalingMinPeakWidth,
                numberOfBuckets, lowPercentile, maxPercentile, percentileBucketInterval };
        }

        public void UpdateData(int gapSteps, int[] data)
        {
            // without a Step, the raw data are the time step apart (factor / divisor × 10 ms)
            double step = StepProperty.Value ?? 0.01 * TimeStepFactorProperty.Value / TimeStepDivisorProperty.Value ?? 0.0;
            lock (m_dataLock)
            {
                // data of a channel that does not acquire is not recorded
                if (AcquisitionStateProperty.Value != (int)AcqState.On)
                {
                    return;
                }
                m_nextStep += gapSteps;
                foreach (int value in data)
                {
                    m_times.Add(m_nextStep * step);
                    m_data.Add(value);
                    m_nextStep++;
                }
            }
        }

        /// <summary>Number of points stored since the last AcqOn.</summary>
        public int DataCount
        {
            get { lock (m_dataLock) { return m_data.Count; } }
        }

        /// <summary>The last points as (time in s, signal = raw × signal factor).</summary>
        public IList<KeyValuePair<double, double>> LastPoints(int count)
        {
            double factor = SignalFactorProperty.Value ?? 1.0;
            lock (m_dataLock)
            {
                return Enumerable.Range(System.Math.Max(0, m_data.Count - count), System.Math.Min(count, m_data.Count))
                    .Select(i => new KeyValuePair<double, double>(m_times[i], m_data[i] * factor)).ToList();
            }
        }

        public int[] RawData()
        {
            lock (m_dataLock) { return m_data.Select(v => (int)v).ToArray(); }
        }

        private void StartAcquisition()
        {
            lock (m_dataLock)
            {
                m_data.Clear();
                m_times.Clear();
                m_nextStep = 0;
            }
            AcquisitionStateProperty.Update((int)AcqState.On);
        }

        private void StopAcquisition()
        {
            // No late data is waited for: the data is finished as soon as acquisition stops.
            OnDataFinished?.Invoke(new DataFinishedEventArgs(this));
            AcquisitionStateProperty.Update((int)AcqState.Off);
        }
    }
}
