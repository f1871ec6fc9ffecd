/*
 * Wraps a host curve property. The interpolation is fixed at construction: it either wraps the
 * host's own interpolation in HostCurveInterpolation or uses one supplied by the caller. Property
 * is resolved through EditMethod.GetSymbol on every read.
 */
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using IHost_CurveProperty = Mivotor.Torrerix.InstrumentMethod.Interfaces.ICurveProperty;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class CurveProperty : ICurveProperty
    {
        private EditMethod m_EditMethod;
        private ICurveInterpolation m_CurveInterpolation;
        private IHost_CurveProperty m_CoCurveProperty;

        internal CurveProperty(EditMethod method, IHost_CurveProperty coCurveProperty)
        {
            m_EditMethod = method;
            m_CoCurveProperty = coCurveProperty;
            // The host's CurveInterpolation is read only once, here.
            m_CurveInterpolation = new HostCurveInterpolation(coCurveProperty.CurveInterpolation);
        }

        /// <summary>
        /// When an interpolation is supplied, the host property's own interpolation is never read.
        /// </summary>
        internal CurveProperty(EditMethod method, IHost_CurveProperty coCurveProperty, ICurveInterpolation interpolation)
        {
            m_EditMethod = method;
            m_CoCurveProperty = coCurveProperty;
            m_CurveInterpolation = interpolation;
        }

        internal IHost_CurveProperty CoCurveProperty
        {
            get { return m_CoCurveProperty; }
        }

        #region ICurveProperty Members

        public ICurveInterpolation CurveInterpolation
        {
            get { return m_CurveInterpolation; }
        }

        public Symbols.Client.INumericProperty Property
        {
            get
            {
                // Null if the resolved symbol is not a DDK numeric property.
                return (m_EditMethod.GetSymbol(m_CoCurveProperty.Property) as Symbols.Client.INumericProperty);
            }
        }

        public string DisplayName
        {
            get { return m_CoCurveProperty.DisplayName; }
        }

        #endregion
    }
}
