/*
 * Adapts a host curve interpolation to the DDK interface; CurveProperty uses it when no
 * interpolation is supplied.
 */
using System;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using IHost_CurveInterpolation = Mivotor.Torrerix.InstrumentMethod.Interfaces.ICurveInterpolation;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class HostCurveInterpolation : ICurveInterpolation
    {
        private IHost_CurveInterpolation m_CoInterpolation;

        public HostCurveInterpolation(IHost_CurveInterpolation coInterpolation)
        {
            m_CoInterpolation = coInterpolation;
        }

        #region ICurveInterpolation Members

        /// <summary>
        /// All six arguments are forwarded unchanged, and the host's result, including null, is
        /// returned as is.
        /// </summary>
        public Double? Interpolate(Double? curveValue, double time0, double time1, double time, double val0, double val1)
        {
            return m_CoInterpolation.Interpolate(curveValue, time0, time1, time, val0, val1);
        }

        #endregion
    }
}
