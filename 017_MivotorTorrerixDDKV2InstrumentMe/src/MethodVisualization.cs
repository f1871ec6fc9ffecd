/*
 * Factory that creates gradient plots bound to one edit method. The general plot takes the
 * caller's zoom choice. The pump plot is always built without zoom controllers and has the pump's
 * curves added before it is returned, so a null pump description throws from AddPumpCurves.
 */
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class MethodVisualization : IMethodVisualization
    {
        private EditMethod m_EditMethod;

        public MethodVisualization(EditMethod editMethod)
        {
            m_EditMethod = editMethod;
        }

        #region IMethodVisualization Members

        /// <summary cref="IMethodVisualization.CreateGradientPlot" />
        public IGradientPlot CreateGradientPlot(bool hasZoomControllers)
        {
            return new GradientPlot(m_EditMethod, hasZoomControllers);
        }

        /// <summary cref="IMethodVisualization.CreatePumpGradientPlot" />
        public IGradientPlot CreatePumpGradientPlot(IPumpDescription pumpDescription)
        {
            GradientPlot plot = new GradientPlot(m_EditMethod, false);
            plot.AddPumpCurves(pumpDescription);
            return plot;
        }

        #endregion
    }
}
