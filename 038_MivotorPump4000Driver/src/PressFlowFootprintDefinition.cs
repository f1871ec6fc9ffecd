/*
 * Groups four flow and pressure bounds as one immutable-by-convention record, filled only through
 * the constructor.
 */
namespace Mivotor.Pump4000Driver
{
    internal class PressFlowFootprintDefinition
    {
        internal double m_FlowEndMaxPress;
        internal double m_MaxPress;
        internal double m_FlowStartMinPress;
        internal double m_MinPress;

        /// <summary>
        /// Argument order matters: no check ensures each minimum is below its maximum.
        /// </summary>
        internal PressFlowFootprintDefinition(double f1, double p1, double f2, double p2)
        {
            m_FlowEndMaxPress = f1;
            m_MaxPress = p1;
            m_FlowStartMinPress = f2;
            m_MinPress = p2;
        }
    }
}
