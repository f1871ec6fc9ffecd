using System;
using System.Collections.Generic;

using Mivotor.Torrerix.Symbols;

namespace Mivotor.CouloChemIII
{
    /// <summary>
    /// Removes the jitter of the hardware time stamps. The channel stores points one time step
    /// apart, so each point is put on the grid of the desired interval: a point for a grid slot
    /// that already has one is dropped, and slots skipped by a late point are filled with its
    /// value. Example at 100 ms: stamps 0, 95, 210, 290, 405 give 0, 100, 200, 300, 400.
    /// </summary>
    internal class TimeStampFixer
    {
        // 0 passes the points on unchanged
        private int m_desiredIntervalMs;
        // time stamp of grid slot 0
        private int? m_firstTimeStampMs;
        // next grid slot to fill
        private long m_nextSlot;

        internal void SetDesiredIntervalMs(int desiredIntervalMs)
        {
            m_desiredIntervalMs = desiredIntervalMs;
            m_firstTimeStampMs = null;
            m_nextSlot = 0;
        }

        internal DataPoint[] Fix(DataPoint[] dataPoints)
        {
            if (m_desiredIntervalMs <= 0)
            {
                return dataPoints;
            }
            List<DataPoint> fixedPoints = new List<DataPoint>();
            foreach (DataPoint dp in dataPoints)
            {
                long slot = m_firstTimeStampMs.HasValue
                    ? (long)Math.Round((dp.Retention - m_firstTimeStampMs.Value) / (double)m_desiredIntervalMs, MidpointRounding.AwayFromZero)
                    : 0;
                // a stamp more than one step back starts a new grid (new stream)
                if (!m_firstTimeStampMs.HasValue || slot < m_nextSlot - 1)
                {
                    m_firstTimeStampMs = dp.Retention;
                    m_nextSlot = 0;
                    slot = 0;
                }
                while (m_nextSlot <= slot)
                {
                    fixedPoints.Add(new DataPoint((int)(m_firstTimeStampMs.Value + m_nextSlot * m_desiredIntervalMs), dp.Data));
                    m_nextSlot++;
                }
            }
            return fixedPoints.ToArray();
        }
    }
}
