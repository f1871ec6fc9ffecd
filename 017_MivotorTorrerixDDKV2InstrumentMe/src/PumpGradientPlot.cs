using System;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    /// <summary>
    /// Mimics the Pump Gradient plot object - a specialized 
    /// GradientPlot usable in pump callbacks
    /// </summary>
    class PumpGradientPlot : IPlotModel, IDisposable
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="coEditMethod">The CO edit method</param>
        /// <param name="pumpDescription">The description of the pump</param>
        internal PumpGradientPlot(
            Torrerix.InstrumentMethod.Interfaces.IEditMethod coEditMethod,
            Torrerix.InstrumentMethod.Interfaces.IPumpDescription pumpDescription)
        {
            // The CO plot holds one curve per pump gradient, flow and solvents. It is created once
            // and released only by Dispose.
            m_Plot = new InstrumentMethod.UserInterfaces.GradientPlot(coEditMethod.Method);
            m_Plot.AddPumpCurves(pumpDescription);
            // A mouse-down on the CO plot is re-raised with this object as sender.
            m_Plot.OnMouseDown += OnPlotMouseDown;
        }



        public Mivotor.Common.Plotting.Controllers.EventDispatcher EventDispatcher
        {
            get { return m_Plot.EventDispatcher; }
        }

        public Mivotor.Common.Plotting.Model.PlotModel PlotModel
        {
            get { return m_Plot.PlotModel; }
        }

        public bool HasZoomControllers
        {
            get
            {
                return m_HasZoomControllers;
            }
            set
            {
                m_HasZoomControllers = value;
            }
        }
        public bool AutoAutoScaleYAxis
        {
            get
            {
                return m_Plot.AutoAutoScaleYAxis;
            }
            set
            {
                m_Plot.AutoAutoScaleYAxis = value;
            }
        }
        /// <summary>
        /// Always null, so this plot supplies no context menu.
        /// </summary>
        public System.Windows.Forms.ContextMenuStrip ContextMenu
        {
            get { return null; }
        }

        #region IDisposable implementation
        public event EventHandler OnMouseDown;
        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing after the first, so the CO plot is
            // disposed only once.
            lock (this)
            {
                if (false == m_IsDisposed)
                {
                    m_Plot.Dispose();
                    m_IsDisposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
        #endregion

        /// <summary>
        /// Event handler for mouse down on plot
        /// </summary>
        private void OnPlotMouseDown(object sender, EventArgs e)
        {
            // Copied to a local first, so a handler removed between the null check and the call
            // cannot cause a null invocation.
            EventHandler handler = OnMouseDown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The Torrerix 7 object holding a curve for each
        /// pump gradient (flow and solvents)
        /// </summary>
        private InstrumentMethod.UserInterfaces.GradientPlot m_Plot;
        private bool m_HasZoomControllers;
        private bool m_IsDisposed;
    }
}
