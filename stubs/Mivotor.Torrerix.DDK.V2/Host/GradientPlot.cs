// Stand-in for the editor's gradient plot (Mivotor.Torrerix.InstrumentMethod.UserInterfaces.GradientPlot):
// a plot model (lib/Mivotor.Common.Plotting) with one curve per property added - its property steps in
// the method's timed stages over the method time, read again each time the plot is drawn (its views draw
// it again whenever the method changes) - vertical markers with a caption at a position, and the view's
// mouse-down (through the plot's event dispatcher).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Plotting;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Model;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.InstrumentMethod.UserInterfaces
{
    public class GradientPlot : IDisposable
    {
        private readonly IMethod m_Method;
        private readonly SimplePlotRenderable m_Plot;
        private readonly List<GradientCurve> m_Curves = new List<GradientCurve>();

        public GradientPlot(IMethod method)
        {
            m_Method = method;
            m_Plot = new SimplePlotRenderable();
            PlotModel = new PlotModel { RootRenderable = new RefreshingRenderable(this, m_Plot) };
            EventDispatcher = new Mivotor.Common.Plotting.Controllers.EventDispatcher();
            EventDispatcher.MouseDown += (s, e) => OnMouseDown?.Invoke(this, EventArgs.Empty);
            // A step changed, added or removed in the method: the views draw the curves again.
            m_Method.SyntaxNodeModified += OnMethodModified;
            m_Method.SyntaxNodeListModified += OnMethodModified;
        }

        public Mivotor.Common.Plotting.Model.PlotModel PlotModel { get; private set; }
        public Mivotor.Common.Plotting.Controllers.EventDispatcher EventDispatcher { get; private set; }
        public bool AutoAutoScaleYAxis { get; set; }
        public string LeftCaptionText { get; set; }
        public string RightCaptionText { get; set; }
        public Font CaptionFont { get; set; }
        public event EventHandler OnMouseDown;

        /// <summary>The names of the curves added.</summary>
        public IList<string> Curves { get { return m_Curves.Select(c => c.Name).ToList(); } }

        public void AddZoomControllers() { }
        public ContextMenuStrip CreateContextMenu() { return new ContextMenuStrip(); }

        /// <summary>The pump's flow and its solvents after %A (%A is the rest to 100 %).</summary>
        public void AddPumpCurves(IPumpDescription pump)
        {
            var colors = new[] { Color.Red, Color.Green, Color.Orange };
            if (pump.FlowProperty != null && pump.FlowProperty.Property != null)
                AddGradientCurve(pump.FlowProperty.Property, "Flow", Ddk.TrackYAxis.Right, Color.Black);
            int index = 0;
            foreach (ISolventProperty solvent in pump.SolventProperties.Skip(1))
                AddGradientCurve(solvent, Ddk.TrackYAxis.Left, colors[index++ % colors.Length]);
        }

        public void AddGradientCurve(INumericProperty property, string displayName, Ddk.TrackYAxis axis, Color color)
        {
            var curve = new GradientCurve(property, displayName) { Pen = new Pen(color, 1.5f) };
            m_Curves.Add(curve);
            m_Plot.PlotArea.Content.Add(curve);
            if (m_Plot.YAxis.AttachedTrackable == null)
                m_Plot.YAxis.AttachedTrackable = curve;
        }

        public void AddGradientCurve(IGradientProperty property, Ddk.TrackYAxis axis, Color color)
        {
            if (property != null && property.Property != null)
                AddGradientCurve(property.Property, property.DisplayName, axis, color);
        }

        public IScalarPositionModel AddVerticalMarker(string caption, Pen pen)
        {
            var marker = new VerticalMarker(this, caption, pen);
            m_Plot.PlotArea.Foreground.Add(marker);
            return marker;
        }

        public void RemoveAllCurves()
        {
            foreach (GradientCurve curve in m_Curves)
                m_Plot.PlotArea.Content.Remove(curve);
            m_Curves.Clear();
        }

        public void Dispose()
        {
            m_Method.SyntaxNodeModified -= OnMethodModified;
            m_Method.SyntaxNodeListModified -= OnMethodModified;
        }

        private void OnMethodModified(object sender, EventArgs e)
        {
            PlotModel.Invalidate();
        }

        /// <summary>The time range of the timed steps (0 to the last step, at least 1 min).</summary>
        internal Range TimeRange
        {
            get { return new Range(0, Math.Max(1, m_Curves.SelectMany(c => c.PointList).Select(p => p.X).DefaultIfEmpty(0).Max())); }
        }

        /// <summary>Reads the curves from the method and fits the view to them before each drawing.</summary>
        private void Refresh()
        {
            foreach (GradientCurve curve in m_Curves)
                curve.Read(m_Method);
            m_Plot.PlotArea.Viewport.Viewed = null;
        }

        private class RefreshingRenderable : Renderable
        {
            private readonly GradientPlot m_Owner;
            private readonly Renderable m_Content;

            public RefreshingRenderable(GradientPlot owner, Renderable content)
            {
                m_Owner = owner;
                m_Content = content;
            }

            protected override void RenderCore(RenderContext rc)
            {
                m_Owner.Refresh();
                m_Content.Render(rc);
                string caption = string.Join("   ", m_Owner.m_Curves.Select(c => c.Name));
                using (var font = new Font(FontFamily.GenericSansSerif, 7.5f))
                    rc.Graphics.DrawString(caption, font, Brushes.Black, rc.Bounds.Left + 45, rc.Bounds.Top + 2);
            }
        }
    }

    /// <summary>A property's value over the method time: its steps in the timed stages, held until the next one.</summary>
    public class GradientCurve : CurveRenderable
    {
        public GradientCurve(INumericProperty property, string name) : base(new PointList())
        {
            Property = property;
            Name = name;
            PointShape = PointShapes.Circle;
            VerticalScale = new LinearScale(property.DataType is ITypeNumeric ? ((ITypeNumeric)property.DataType).Unit : string.Empty);
        }

        public INumericProperty Property { get; private set; }
        public string Name { get; private set; }

        internal void Read(IMethod method)
        {
            PointList.Clear();
            foreach (IStageNode stage in method.Children.OfType<IStageNode>().Where(s => s.Definition.IsTimeTableSection))
                foreach (ITimeStepNode timeStep in stage.Children.OfType<ITimeStepNode>())
                    foreach (IPropertyStepNode step in timeStep.Children.OfType<IPropertyStepNode>().Where(p => p.Symbol == Property && !p.Removed))
                    {
                        double? value = step.ValueExpression.ValueAsConstantDouble;
                        if (value.HasValue && !timeStep.Time.IsInitial)
                            PointList.Add(new Point2D(timeStep.Time.Minutes, value.Value));
                    }
            PointList.Sort((a, b) => a.X.CompareTo(b.X));
        }
    }

    /// <summary>A vertical line at a time with its caption.</summary>
    public class VerticalMarker : Renderable, IScalarPositionModel
    {
        private readonly GradientPlot m_Plot;
        private double m_Position;

        public VerticalMarker(GradientPlot plot, string caption, Pen pen)
        {
            m_Plot = plot;
            Caption = caption;
            Pen = pen ?? Pens.Red;
        }

        public string Caption { get; private set; }
        public Pen Pen { get; private set; }
        public Range Limits { get { return m_Plot.TimeRange; } }
        public event PropertyChangedEventHandler PropertyChanged;

        public double Position
        {
            get { return m_Position; }
            set
            {
                m_Position = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position"));
            }
        }

        protected override void RenderCore(RenderContext rc)
        {
            PlotAreaRenderable area = RootPlotArea;
            float x = area.ToScreen(new Point2D(m_Position, 0)).X;
            rc.Graphics.DrawLine(Pen, x, rc.Bounds.Top, x, rc.Bounds.Bottom);
            using (var font = new Font(FontFamily.GenericSansSerif, 7.5f))
                rc.Graphics.DrawString(Caption, font, Brushes.Red, x + 2, rc.Bounds.Top + 2);
        }
    }
}
