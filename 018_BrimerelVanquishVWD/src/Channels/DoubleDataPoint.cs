/*
 * Holds an integer retention value and a double data value, both fixed at construction and
 * read-only.
 */
namespace Brimerel.Vanquish.VWD.Channels
{
    internal class DoubleDataPoint
    {

        private readonly int m_Retention;
        private readonly double m_Data;

        public DoubleDataPoint(int retention, double data)
        {
            m_Retention = retention;
            m_Data = data;
        }

        public int Retention => m_Retention;

        public double Data => m_Data;
    }
}
