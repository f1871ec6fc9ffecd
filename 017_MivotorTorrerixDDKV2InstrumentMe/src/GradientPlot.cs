/*
 * Wraps the host gradient plot control for the edit method's host method and exposes it through
 * the DDK IGradientPlot and IPlotModel interfaces. DDK-side arguments are unwrapped to their host
 * counterparts before they are passed on. Host results such as vertical markers are wrapped back
 * into DDK adapters. Captions, font, auto-scaling, plot model and event dispatcher go straight to
 * the host plot, while the zoom flag and context menu are fixed at construction. Mouse-down events
 * from the host plot are re-raised with this wrapper as the sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Common.Plotting.Controllers;
using Mivotor.Common.Plotting.Model;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class GradientPlot : IGradientPlot, IPlotModel
    {
        /// <summary>
        /// Host plot that does the drawing; curve, marker and caption calls here are delegated to
        /// it.
        /// </summary>
        private Torrerix.InstrumentMethod.UserInterfaces.GradientPlot m_Plot;
        private EditMethod m_EditMethod;
        /// <summary>
        /// Flag given at construction; HasZoomControllers reports this value rather than asking the
        /// host plot.
        /// </summary>
        private bool m_HasZoomControllers;
        private ContextMenuStrip m_ContextMenu;

        /// <summary>
        /// Builds the host plot over the host method behind the edit method and adds zoom
        /// controllers only when asked. It then creates the context menu once and keeps it for the
        /// ContextMenu property. The mouse-down subscription is made last and is not removed in
        /// this class.
        /// </summary>
        internal GradientPlot(EditMethod method, bool hasZoomControllers)
        {
            m_EditMethod = method;
            m_HasZoomControllers = hasZoomControllers;
            m_Plot = new Torrerix.InstrumentMethod.UserInterfaces.GradientPlot(method.CoEditMethod.Method);
            if (m_HasZoomControllers)
                m_Plot.AddZoomControllers();
            m_ContextMenu = m_Plot.CreateContextMenu();
            m_Plot.OnMouseDown += OnPlotMouseDown;
        }

        internal void AddPumpCurves(IPumpDescription pumpDescription)
        {
            // A null description throws. Otherwise it must be a PumpDescription, whose host
            // description is what the host plot draws curves for.
            if (pumpDescription == null)
                throw new ArgumentNullException();

            Torrerix.InstrumentMethod.Interfaces.IPumpDescription coPumpDescription = (pumpDescription as PumpDescription).CoPumpDescription;
            m_Plot.AddPumpCurves(coPumpDescription);
        }

        #region IGradientPlot Members

        /// <summary cref="IGradientPlot.AddCurve(INumericProperty,string,TrackYAxis,Color)" />
        public void AddCurve(INumericProperty property, string displayName, TrackYAxis trackYAxis, Color color)
        {
            // The property must be a Symbols.Client.Implementation.Symbol whose host symbol is a
            // host numeric property; the curve is added for that host property.
            Torrerix.Common.Symbols.Interfaces.INumericProperty coProperty =
                ((property as Symbols.Client.Implementation.Symbol).CoSymbol as Torrerix.Common.Symbols.Interfaces.INumericProperty);

            m_Plot.AddGradientCurve(coProperty, displayName, trackYAxis, color);
        }

        /// <summary cref="IGradientPlot.AddCurve(IGradientProperty,TrackYAxis,Color)" />
        public void AddCurve(IGradientProperty property, TrackYAxis trackYAxis, Color color)
        {
            // Only GradientProperty instances can be unwrapped here; the host gradient property
            // supplies the curve.
            Torrerix.InstrumentMethod.Interfaces.IGradientProperty coGradientProperty = (property as GradientProperty).CoGradientProperty;

            m_Plot.AddGradientCurve(coGradientProperty, trackYAxis, color);
        }

        /// <summary cref="IGradientPlot.AddVerticalMarker" />
        public IScalarPositionModel AddVerticalMarker(string caption, Pen pen)
        {
            // The host marker is wrapped so callers get a DDK position model, with Limits and
            // change notifications converted by ScalarPositionModelAdapter.
            return new ScalarPositionModelAdapter(m_Plot.AddVerticalMarker(caption, pen));
        }

        /// <summary cref="IGradientPlot.RemoveAllCurves" />
        public void RemoveAllCurves()
        {
            m_Plot.RemoveAllCurves();
        }

        /// <summary cref="IGradientPlot.LeftCaptionText" />
        public string LeftCaptionText
        {
            get
            {
                return m_Plot.LeftCaptionText;
            }
            set
            {
                m_Plot.LeftCaptionText = value;
            }
        }

        /// <summary cref="IGradientPlot.RightCaptionText" />
        public string RightCaptionText
        {
            get
            {
                return m_Plot.RightCaptionText;
            }
            set
            {
                m_Plot.RightCaptionText = value;
            }
        }

        /// <summary cref="IGradientPlot.CaptionFont" />
        public Font CaptionFont
        {
            get
            {
                return m_Plot.CaptionFont;
            }
            set
            {
                m_Plot.CaptionFont = value;
            }
        }

        /// <summary cref="IGradientPlot.OnMouseDown" />
        public event EventHandler OnMouseDown;

        #endregion

        #region IPlotModel Members

        /// <summary cref="IPlotModel.PlotModel" />
        public PlotModel PlotModel
        {
            get { return m_Plot.PlotModel; }
        }

        /// <summary cref="IPlotModel.HasZoomControllers" />
        public bool HasZoomControllers
        {
            get { return m_HasZoomControllers; }
        }

        /// <summary cref="IPlotModel.AutoAutoScaleYAxis" />
        public bool AutoAutoScaleYAxis
        {
            get { return m_Plot.AutoAutoScaleYAxis; }
            set { m_Plot.AutoAutoScaleYAxis = value; }
        }

        /// <summary cref="IPlotModel.ContextMenu" />
        public ContextMenuStrip ContextMenu
        {
            // Always the menu created in the constructor, so changes made to it last for the life
            // of this plot.
            get { return m_ContextMenu; }
        }

        /// <summary cref="IPlotModel.EventDispatcher" />
        public EventDispatcher EventDispatcher
        {
            get { return m_Plot.EventDispatcher; }
        }

        #endregion

        /// <summary>
        /// Copies the event into a local before the null check, so a handler removed between check
        /// and call cannot cause a null invocation. The sender becomes this wrapper, and the event
        /// args pass through unchanged.
        /// </summary>
        private void OnPlotMouseDown(object sender, EventArgs e)
        {
            EventHandler handler = this.OnMouseDown;
            if (handler != null)
                handler(this, e);
        }
    }
}
