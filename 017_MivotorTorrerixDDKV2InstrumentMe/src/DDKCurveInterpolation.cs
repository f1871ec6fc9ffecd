/*
 * Adapts a DDK curve interpolation to the host interface, the reverse of HostCurveInterpolation.
 */
using System;

using IHost_CurveInterpolation = Mivotor.Torrerix.InstrumentMethod.Interfaces.ICurveInterpolation;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class DDKCurveInterpolation : IHost_CurveInterpolation
    {
        ICurveInterpolation m_Interpolation;
        public DDKCurveInterpolation(ICurveInterpolation interpolation)
        {
            m_Interpolation = interpolation;
        }

        public Double? Interpolate(Double? parameter, double time0, double time1, double time, double val0, double val1)
        {
            return m_Interpolation.Interpolate(parameter, time0, time1, time, val0, val1);
        }

        /// <summary>
        /// Returns false for every parameter, null included, without consulting the wrapped
        /// interpolation.
        /// </summary>
        public bool IsLinear(Double? parameter)
        {
            return false;
        }
    }
}
