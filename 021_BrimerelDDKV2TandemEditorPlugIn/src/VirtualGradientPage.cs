using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Brimerel.DDK.V2.Tandem.EditorPlugIn.Properties;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	/// <summary>
	/// The virtual gradient of the Tandem context with a split marker. A split time entered with
	/// Return splits the virtual method: the part before it runs on the analytical pump, the rest on
	/// the reconditioning pump.
	/// </summary>
	public class VirtualGradientPage : UserControl, IInitPage
	{
		ITandemContext m_TandemContext;
		IPage m_Page;
		IEditMethod m_EditMethod;
		IScalarPositionModel m_SplitMarker;

		public VirtualGradientPage()
		{
			InitializeComponent();
		}

		public VirtualGradientPage(ITandemContext tandemContext)
		{
			m_TandemContext = tandemContext;
			InitializeComponent();
		}

		#region IInitPage Members

		public void Initialize(IPage page, IEditMethod editMethod)
		{
			m_Page = page;
			m_EditMethod = editMethod;
			m_SplitPointLabel.Text = Resources.SplitPointDescription;

			IGradientPlot virtualPlot = m_TandemContext.VirtualMethod.MethodVisualization.CreatePumpGradientPlot(m_TandemContext.VirtualPumpDescription);
			m_SplitMarker = virtualPlot.AddVerticalMarker(Resources.SplitPointMarkerText, Pens.Red);
			m_VirtualPlot.InitPlot(virtualPlot);
			m_VirtualPlot.Caption = Resources.VirtualGradientPageCaption;

			InitPumpPlot(m_AnalyticalPlot, m_TandemContext.AnalyticalPump, Resources.AnalyticalGradientPlotCaption);
			InitPumpPlot(m_ReconditioningPlot, m_TandemContext.ReconditioningPump, Resources.ReconditioningGradientPlotCaption);
			m_Page.Component.PageEnterEvent += OnPageEnter;
		}

		#endregion

		void InitPumpPlot(SelectableGradientPlot plot, IDevice pump, string caption)
		{
			IPumpDescription pumpDescription = m_Page.Component.SystemComponent.PumpSubsystem.Pumps.FirstOrDefault(p => p.DeviceSymbol == pump);
			if (pumpDescription == null)
				return;
			plot.InitPlot(m_EditMethod.MethodVisualization.CreatePumpGradientPlot(pumpDescription));
			plot.Caption = string.Format("{0} ({1})", caption, pump.Name);
		}

		void OnPageEnter(object sender, PageEnterArgs e)
		{
			UpdatePlots();
		}

		/// <summary>
		/// The split must fall inside the virtual gradient: after its start and before its last time step.
		/// </summary>
		double GradientEndMinutes
		{
			get { return m_TandemContext.VirtualMethod.Stages.GetAllTimeSteps().Select(t => t.Time.Minutes).DefaultIfEmpty(0).Max(); }
		}

		void OnSplitPointKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Return)
				return;
			e.Handled = true;
			e.SuppressKeyPress = true;
			ApplySplitTime();
		}

		/// <summary>
		/// Splits the virtual method at the time in the split box, or shows why the time is refused.
		/// </summary>
		void ApplySplitTime()
		{
			double minutes;
			string error = null;
			if (!double.TryParse(m_SplitPointTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out minutes))
				error = Resources.InvalidNumericValue;
			else if (minutes <= 0 || minutes >= GradientEndMinutes)
				error = Resources.ErrorSplitTimeOutOfRange;
			m_ErrorProvider.SetError(m_SplitPointTextBox, error ?? string.Empty);
			m_ErrorLabel.Text = error ?? string.Empty;
			if (error != null)
				return;

			m_TandemContext.SplitVirtualMethod(MethodTime.FromMinutes(minutes));
			if (m_SplitMarker != null)
				m_SplitMarker.Position = minutes;
			UpdatePlots();
		}

		void UpdatePlots()
		{
			m_VirtualPlot.UpdatePlot();
			m_AnalyticalPlot.UpdatePlot();
			m_ReconditioningPlot.UpdatePlot();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VirtualGradientPage));
			this.m_VirtualPlot = new SelectableGradientPlot();
			this.m_SplitPointLabel = new System.Windows.Forms.Label();
			this.m_SplitPointTextBox = new SplitPointTextBox();
			this.m_ErrorLabel = new System.Windows.Forms.Label();
			this.m_AnalyticalPlot = new SelectableGradientPlot();
			this.m_ReconditioningPlot = new SelectableGradientPlot();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.SuspendLayout();
			// 
			// m_VirtualPlot
			// 
			resources.ApplyResources(this.m_VirtualPlot, "m_VirtualPlot");
			this.m_VirtualPlot.Name = "m_VirtualPlot";
			this.m_VirtualPlot.TabStop = false;
			// 
			// m_SplitPointLabel
			// 
			resources.ApplyResources(this.m_SplitPointLabel, "m_SplitPointLabel");
			this.m_SplitPointLabel.Name = "m_SplitPointLabel";
			// 
			// m_SplitPointTextBox
			// 
			resources.ApplyResources(this.m_SplitPointTextBox, "m_SplitPointTextBox");
			this.m_SplitPointTextBox.Name = "m_SplitPointTextBox";
			this.m_SplitPointTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSplitPointKeyDown);
			// 
			// m_ErrorLabel
			// 
			resources.ApplyResources(this.m_ErrorLabel, "m_ErrorLabel");
			this.m_ErrorLabel.ForeColor = System.Drawing.Color.Red;
			this.m_ErrorLabel.Name = "m_ErrorLabel";
			// 
			// m_AnalyticalPlot
			// 
			resources.ApplyResources(this.m_AnalyticalPlot, "m_AnalyticalPlot");
			this.m_AnalyticalPlot.Name = "m_AnalyticalPlot";
			this.m_AnalyticalPlot.TabStop = false;
			// 
			// m_ReconditioningPlot
			// 
			resources.ApplyResources(this.m_ReconditioningPlot, "m_ReconditioningPlot");
			this.m_ReconditioningPlot.Name = "m_ReconditioningPlot";
			this.m_ReconditioningPlot.TabStop = false;
			// 
			// VirtualGradientPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_VirtualPlot);
			this.Controls.Add(this.m_SplitPointLabel);
			this.Controls.Add(this.m_SplitPointTextBox);
			this.Controls.Add(this.m_ErrorLabel);
			this.Controls.Add(this.m_AnalyticalPlot);
			this.Controls.Add(this.m_ReconditioningPlot);
			this.Name = "VirtualGradientPage";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components = null;
		private SelectableGradientPlot m_VirtualPlot;
		private System.Windows.Forms.Label m_SplitPointLabel;
		private SplitPointTextBox m_SplitPointTextBox;
		private System.Windows.Forms.Label m_ErrorLabel;
		private SelectableGradientPlot m_AnalyticalPlot;
		private SelectableGradientPlot m_ReconditioningPlot;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
	}
}
