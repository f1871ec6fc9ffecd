// Stand-in for the DDK V2 components of the Tandem gradient preview: the selectable gradient plot
// (...InternalComponents.PumpComponents.SelectableGradientPlot: a caption over a pump's gradient plot,
// drawn from the plot model with the plotting library, highlighted while selected, a mouse-down on
// it reported) and the equilibration-stage controller (...Components.EqStageController: a button that
// adds the method's Equilibration stage or removes it).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Plotting.Views.Gdi;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents
{
    public class SelectableGradientPlot : UserControl
    {
        private readonly Label m_CaptionLabel;
        private readonly PlotViewer m_Viewer;
        private bool m_IsSelected;

        public SelectableGradientPlot()
        {
            m_Viewer = new PlotViewer { Dock = DockStyle.Fill, Name = "m_Viewer", BackColor = SystemColors.Window };
            m_CaptionLabel = new Label { Dock = DockStyle.Top, Height = 18, Name = "m_CaptionLabel", TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(m_Viewer);
            Controls.Add(m_CaptionLabel);
            Padding = new Padding(3);
            // A click on the plot goes to the plot's event dispatcher, which reports it as the plot's
            // mouse-down; the caption reports it at once.
            m_Viewer.MouseDown += (s, e) => { if (Plot != null) Plot.EventDispatcher.DispatchMouseDown(this, e); else RaiseMouseDown(); };
            m_CaptionLabel.MouseDown += (s, e) => RaiseMouseDown();
        }

        public IGradientPlot Plot { get; private set; }
        public PlotViewer Viewer { get { return m_Viewer; } }
        public event EventHandler OnComponentMouseDown;

        public string Caption
        {
            get { return m_CaptionLabel.Text; }
            set { m_CaptionLabel.Text = value; }
        }

        /// <summary>A selected plot is framed in the highlight colour.</summary>
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                m_IsSelected = value;
                BackColor = value ? SystemColors.Highlight : SystemColors.Control;
                m_CaptionLabel.BackColor = BackColor;
                m_CaptionLabel.ForeColor = value ? SystemColors.HighlightText : SystemColors.ControlText;
            }
        }

        /// <summary>Shows the plot; without a caption of its own the plot's left caption is shown.</summary>
        public void InitPlot(IGradientPlot plot)
        {
            Plot = plot;
            m_Viewer.Plot = plot.PlotModel;
            if (string.IsNullOrEmpty(Caption))
                Caption = plot.LeftCaptionText ?? string.Empty;
            m_Viewer.Invalidate();
            plot.OnMouseDown += (s, e) => RaiseMouseDown();
        }

        /// <summary>Draws again (after the method changed).</summary>
        public void UpdatePlot()
        {
            m_Viewer.Invalidate();
        }

        private void RaiseMouseDown()
        {
            OnComponentMouseDown?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>The button that adds the Equilibration stage to the method or removes it.</summary>
    public class EqStageController
    {
        private readonly IEditorComponent m_Component;
        private readonly Button m_Button;

        public EqStageController(IEditorComponent component, Button button)
        {
            m_Component = component;
            m_Button = button;
            m_Button.Click += OnButtonClick;
            Update();
        }

        public event EventHandler EqStageChanged;

        public bool HasEqStage
        {
            get { return m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Equilibration, false) != null; }
        }

        /// <summary>Shows on the button what a click does.</summary>
        public void Update()
        {
            m_Button.Text = HasEqStage ? "Remove Equilibration" : "Add Equilibration";
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            IEditMethod method = m_Component.EditMethod;
            if (HasEqStage)
                method.Stages.RemoveStage(SeparationMethodStage.Equilibration);
            else
                method.Stages.GetStage(SeparationMethodStage.Equilibration, true);
            method.SetModified();
            Update();
            EqStageChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
