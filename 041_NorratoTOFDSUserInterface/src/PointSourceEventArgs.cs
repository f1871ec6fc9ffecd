using System;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Class to define the EventArgs class carrying a chart data source and its chart flavour
    /// </summary>
    public class PointSourceEventArgs : EventArgs
    {
        /// <summary>
        /// Data members
        /// </summary>
        public IChartDataSource m_ChartDataSource;
        public ChartFlavour m_ChartFlavour;

        /// <summary>
        /// Constructor to initialise all class data member
        /// </summary>
        /// <param name="_chartDataSource"></param>
        /// <param name="_chartFlavour"></param>
        public PointSourceEventArgs(IChartDataSource _chartDataSource, ChartFlavour _chartFlavour)
        {
            // Both values are stored without checks: a null source is accepted, and handlers share
            // the raiser's source object rather than a copy.
            this.m_ChartDataSource = _chartDataSource;
            this.m_ChartFlavour = _chartFlavour;
        }
    }
}
