/*
 * Wraps a CO gradient property for the DDK editor. Symbols are converted through the EditMethod on
 * each read, so they follow the CO object. The controlling curve wrapper, by contrast, is fixed at
 * construction. The first constructor builds one only when the CO property has a controlling
 * curve, and the second takes an existing curve wrapper from the caller.
 */
using CoGradientProperty = Mivotor.Torrerix.InstrumentMethod.Interfaces.IGradientProperty;
using DdkSymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using DdkNumericProperty = Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class GradientProperty : IGradientProperty
    {
        #region Constructors

        internal GradientProperty(EditMethod method, 
            CoGradientProperty coGradientProperty)
        {
            m_EditMethod = method;
            m_CoGradientProperty = coGradientProperty;
            // With no CO controlling curve, m_CurveProperty stays null and
            // ControllingCurveProperty returns null.
            if (null != m_CoGradientProperty.ControllingCurveProperty)
            {
                m_CurveProperty = new CurveProperty(m_EditMethod, m_CoGradientProperty.ControllingCurveProperty);
            }
        }

        internal GradientProperty(EditMethod method,
            CoGradientProperty coGradientProperty,
            ICurveProperty curveProperty)
        {
            m_EditMethod = method;
            m_CoGradientProperty = coGradientProperty;
            // The given curve is used as is, so several gradient properties can share one curve
            // wrapper. It is not checked against the CO property's own controlling curve.
            m_CurveProperty = curveProperty;
        }

        #endregion


        #region Internal Properties

        internal CoGradientProperty CoGradientProperty 
        { 
            get
            {
                return m_CoGradientProperty;
            }
        }
        #endregion


        #region IGradientProperty implementation

        public ICurveProperty ControllingCurveProperty
        {
            get
            {
                return m_CurveProperty;
            }
        }

        public DdkSymbol DisplaySymbol
        {
            get 
            {
                // Converted on every read rather than cached, so a changed CO display symbol shows
                // up at once.
                return m_EditMethod.GetSymbol(m_CoGradientProperty.DisplaySymbol);
            }
        }

        public string DisplayName
        {
            get
            {
                return m_CoGradientProperty.DisplayName;
            }
        }

        public DdkNumericProperty Property
        {
            get
            {
                // Null when the resolved symbol is not a numeric property.
                return m_EditMethod.GetSymbol(
                    m_CoGradientProperty.Property) as DdkNumericProperty;
            }
        }

        public bool IsWriteable
        {
            get
            {
                return m_CoGradientProperty.IsWriteable;
            }
        }
        #endregion
        #region Private Data Members

        private EditMethod m_EditMethod;
        private CoGradientProperty m_CoGradientProperty;
        private ICurveProperty m_CurveProperty;

        #endregion
    }
}
