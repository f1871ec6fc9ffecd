/*
 * Wraps a CO eluent generator for the DDK editor. The concentration gradient is wrapped once at
 * construction, while the device symbol is resolved through the EditMethod on each read. The
 * cartridge type passes straight through to the CO object, and CreatePlot builds a gradient plot
 * showing the concentration.
 */
using System.Drawing;

using DdkSymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using DdkDevice = Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    /// <summary>
    /// Ddk wrapper for the Torrerix 7 eluent generator object
    /// </summary>
    class EluentGenerator : IEluentGeneratorDescription
    {
        internal EluentGenerator(EditMethod method,
            Mivotor.Torrerix.InstrumentMethod.Interfaces.IEluentGenerator coEluentGenerator)
        {
            m_EditMethod = method;
            m_CoEluentGenerator = coEluentGenerator;
            // Built once and reused, so ConcentrationProperty returns the same wrapper on every
            // read.
            m_ConcentrationProperty = new GradientProperty(
                m_EditMethod,
                m_CoEluentGenerator.ConcentrationSymbol);
        }

        /// <summary>
        /// Exposes the wrapped CO object so EluentGeneratorCollection.Add can hand it to the
        /// synchronized base together with this wrapper.
        /// </summary>
        internal Mivotor.Torrerix.InstrumentMethod.Interfaces.IEluentGenerator CoEluentGenerator
        {
            get
            {
                return m_CoEluentGenerator;
            }
        }

        /// <summary>
        /// Gradient property of eluent generator
        /// </summary>
        public IGradientProperty ConcentrationProperty
        {
            get
            {
                return m_ConcentrationProperty;
            }
        }

        public IPlotModel CreatePlot()
        {
            // A new plot is built on each call, holding a single curve for the concentration
            // property on the left y axis.
            GradientPlot gradientPlot = new GradientPlot(m_EditMethod, false);
            gradientPlot.AddCurve(ConcentrationProperty,
                TrackYAxis.Left, 
                Color.Blue);
            return gradientPlot;
        }

        public DdkDevice DeviceSymbol
        {
            get
            {
                // Yields null when the resolved symbol is not an IDevice.
                return m_EditMethod.GetSymbol(m_CoEluentGenerator.DeviceSymbol)
                    as DdkDevice;
            }
        }

        /// <summary>
        /// Gets or sets the name (or type) of the eluent cartridge used
        /// </summary>
        public EgCartridgeType CartridgeType
        {
            get
            {
                return m_CoEluentGenerator.CartridgeType;
            }
            set
            {
                m_CoEluentGenerator.CartridgeType = value;
            }
        }

        #region Private Data Members

        private EditMethod m_EditMethod;
        private Mivotor.Torrerix.InstrumentMethod.Interfaces.IEluentGenerator m_CoEluentGenerator;
        private GradientProperty m_ConcentrationProperty;

        #endregion
    }
}
