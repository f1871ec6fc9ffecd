using DdkDevice = Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    /// <summary>
    /// Driver-kit view of a CO pump description. The flow, solvent and curve wrappers are created
    /// once and reused by every accessor.
    /// </summary>
    public class PumpDescription : IPumpDescription
    {
        #region Constructors

        internal PumpDescription(EditMethod method,
            Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpDescription coPumpDescription)
        {
            m_EditMethod = method;
            m_CoPumpDescription = coPumpDescription;
            // The curve wrapper has to exist before the solvent collection is built, because that
            // collection receives it. Without a CO curve it stays null and null is passed on.
            if (null != m_CoPumpDescription.CurveProperty)
            {
                m_CurveProperty = new CurveProperty(m_EditMethod, m_CoPumpDescription.CurveProperty);
            }
            // No curve is supplied here, so the flow property derives its controlling curve from
            // the CO flow property itself.
            m_FlowProperty = new GradientProperty(m_EditMethod, m_CoPumpDescription.FlowProperty);
            m_Solvents = new SolventPropertyCollection(
                m_EditMethod,
                m_CoPumpDescription.SolventProperties,
                m_CurveProperty,
                SolventPropertyFactory);
        }

        /// <summary>
        /// Uses ready-made wrappers without deriving anything from the CO object, so the caller has
        /// to keep them consistent with it.
        /// </summary>
        internal PumpDescription(EditMethod method,
            Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpDescription coPumpDescription,
            IGradientProperty flowProperty,
            ICurveProperty curveProperty,
            ISolventPropertyCollection solvents)
        {
            m_EditMethod = method;
            m_CoPumpDescription = coPumpDescription;
            m_FlowProperty = flowProperty;
            m_CurveProperty = curveProperty;
            m_Solvents = solvents;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Called by the solvent collection for each CO solvent property it wraps.
        /// </summary>
        private ISolventProperty SolventPropertyFactory(
            Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventProperty syncObject)
        {
            return new SolventProperty(m_EditMethod, syncObject);
        }

        #endregion


        #region IPumpDescription implementation

        /// <summary>
        /// Gets the link to the CO object
        /// </summary>
        public Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpDescription CoPumpDescription
        {
            get
            {
                return m_CoPumpDescription;
            }
        }

        /// <summary>
        /// Gets the CO edit method object through which the pump descriptor was obtained
        /// </summary>
        public Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditMethod CoEditMethod
        {
            get
            {
                return m_EditMethod.CoEditMethod;
            }
        }

        /// <summary>
        /// Gets the curve controlling the gradient, or null if none
        /// </summary>
        public ICurveProperty CurveProperty
        {
            get
            {
                return m_CurveProperty;
            }
        }

        /// <summary>
        /// Gets the device symbol of the pump
        /// </summary>
        public DdkDevice DeviceSymbol
        {
            get
            {
                return m_EditMethod.GetSymbol(m_CoPumpDescription.DeviceSymbol)
                    as DdkDevice;
            }
        }

        /// <summary>
        /// A numeric gradient property that controls the gradient of the flow
        /// </summary>
        public IGradientProperty FlowProperty
        {
            get
            {
                return m_FlowProperty;
            }
        }

        /// <summary>
        /// A collection of eluent mixing ratio gradients
        /// </summary>
        public ISolventPropertyCollection SolventProperties
        {
            get
            {
                return m_Solvents;
            }
        }

        /// <summary>
        /// Gets / sets whether the gradient of flow and solvents are together
        /// </summary>
        public bool IsSynchronizable
        {
            get
            {
                return m_CoPumpDescription.IsSynchronizable;
            }
            set
            {
                // Written straight through to the CO object; nothing is cached here.
                m_CoPumpDescription.IsSynchronizable = value;
            }
        }

        /// <summary>
        /// Creates the model used for creating a gradient plot
        /// for this pump.
        /// </summary>
        public IPlotModel CreateGradientPlot()
        {
            // Built from the CO objects rather than the wrappers held here. Every call returns a
            // new plot, which implements IDisposable.
            return new PumpGradientPlot(m_EditMethod.CoEditMethod, m_CoPumpDescription);
        }

        #endregion


        #region Private Data Members

        private EditMethod m_EditMethod;
        private Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpDescription m_CoPumpDescription;
        private IGradientProperty m_FlowProperty;
        private ICurveProperty m_CurveProperty;
        private ISolventPropertyCollection m_Solvents;

        #endregion
    }
}
