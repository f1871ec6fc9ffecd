/*
 * Turns one SingleSignalData from the server into a package of time/value points with its unit,
 * state and error message. Points are kept only while their time strictly increases past lastTime.
 * lastTime is passed by ref and advanced, so a caller reusing one variable across successive
 * packages drops points already delivered. After filtering, the state is only logged and no other
 * action is taken.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Instruments.Server;
using log4net;
using Brimerel.Torrerix.Sdk.Interfaces.RawData;
using Brimerel.Torrerix.Sdk.RawData;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// A Signal class for signal import.
    /// </summary>
    /// <remarks>Signal data will be encapsulated in an instance of this class and published to data vault by the <see cref="InjectionService"/>.</remarks>
    internal class Signal2DDataPackage: ISiiSignal2DDataPackage
    {
        /// <summary>
        /// The logger uses a fixed name string rather than the type.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger("Brimerel.Torrerix.SiiSignal2DDataPackage");
        private readonly List<IDataPoint> m_DataPoints;

        internal Signal2DDataPackage() 
        {
            m_DataPoints = new List<IDataPoint>();
        }

        /// <summary>
        /// Every property is set only here. Calling Initialize a second time overwrites the
        /// properties and appends further points.
        /// </summary>
        internal void Initialize(SingleSignalData signalData, ref double? lastTime)
        {
            SignalUnit = signalData.SignalUnit;
            TimeUnit = signalData.TimeUnit;
            // The cast maps by numeric value, so the server's state numbers must match
            // SiiSignalState's numbering.
            State = (SiiSignalState)signalData.State;
            ErrorMessage = signalData.ErrorMessage;

            if (signalData.SignalValues != null && signalData.Times != null)
            {
                // Only the shorter list is paired: 5 values and 4 times give at most 4 points.
                int maxIndex = Math.Min(signalData.SignalValues.Count, signalData.Times.Count);
                for (int i = 0; i < maxIndex; ++i)
                {
                    double time = signalData.Times[i];
                    // With lastTime at 2.0 and times 1.5, 2.0 and 2.5, only 2.5 is added and
                    // lastTime becomes 2.5; a time lower than an earlier one in the same batch is
                    // also dropped.
                    if (!lastTime.HasValue || time > lastTime.Value)
                    {
                        m_DataPoints.Add(new DataPoint(time, signalData.SignalValues[i]));
                        lastTime = time;
                    }
                }
            }
            // NotPresent and UnknownEnumValue fall through with no log entry.
            switch (State)
            {
                case SiiSignalState.Error:
                    s_Logger.Error(String.Format("Signal {0}: error during data access. {1}", signalData.ChannelName, ErrorMessage));
                    break;
                case SiiSignalState.InAcquisition:
                    s_Logger.Debug(m_DataPoints.Count != 0
                                ? String.Format("Signal {0}: {1} data points, last time: {2}", signalData.ChannelName, m_DataPoints.Count, lastTime)
                                : String.Format("Signal {0}: no data points", signalData.ChannelName));
                    break;
                case SiiSignalState.Finished:
                    s_Logger.Debug(m_DataPoints.Count != 0
                                ? String.Format("Signal {0}: {1} data points, last time: {2}", signalData.ChannelName, m_DataPoints.Count, lastTime)
                                : String.Format("SignalData {0}: no data points", signalData.ChannelName));
                    s_Logger.Debug(String.Format("Signal {0}: no more signal data available", signalData.ChannelName));
                    break;
            }
        }

        #region ISiiSignal2DDataPackage member

        public IEnumerable<IDataPoint> DataPoints
        {
            get
            {
                // Returns the internal list itself, not a copy.
                return m_DataPoints;
            }
        }

        public int DataPointCount
        {
            get { return m_DataPoints.Count; }
        }

        public string SignalUnit { get; private set; }

        public string TimeUnit { get; private set; }

        public SiiSignalState State { get; private set; }

        public string ErrorMessage { get; private set; }

        #endregion
    }
}
