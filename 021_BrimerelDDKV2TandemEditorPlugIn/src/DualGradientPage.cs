/*
 * A page that shows gradient plots and grid tabs for an analytical pump and a reconditioning pump
 * in a tandem setup. Initialize looks up both pump descriptions from the tandem context, then
 * builds the plots and the grids. One flag records which side is selected. Clicking a plot or
 * switching a tab changes the flag, and the flag then updates the plot highlight, the tab and the
 * active grid. When acquisition is active and the context reports consistency issues, page
 * validation shows a dialog and fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	public partial class DualGradientPage : UserControl, IInitPage
	{
		IPage m_Page;
		IEditMethod m_EditMethod;

		ITandemContext	m_TandemContext;
		IPumpDescription m_AnalyticalPumpDescription;
		IPumpDescription m_ReconditioningPumpDescription;
		bool m_IsAnalyticalPlotSelected = true;

		public DualGradientPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initialize reads m_TandemContext, so pages that are initialized must be built with this
		/// constructor.
		/// </summary>
		public DualGradientPage(ITandemContext tandemContext)
		{
			m_TandemContext = tandemContext;
			InitializeComponent();
		}

		#region IInitPage Members

		/// <summary>
		/// m_Page is assigned first because GetPumpDescription reads m_Page.Component. The pump
		/// descriptions must be set before InitPlots and InitGrids use them. UpdateSelection then
		/// applies the default analytical selection to the plots and the tab.
		/// </summary>
		public void Initialize(IPage page, IEditMethod editMethod)
		{
			m_Page = page;
			m_EditMethod = editMethod;
			m_Page.Component.PageValidationEvent += OnPageValidation;

			(page as IPageHelpSupport).TopicId = (HelpTopicId)18500100;

			m_AnalyticalPumpDescription = GetPumpDescription(m_TandemContext.AnalyticalPump);
			m_ReconditioningPumpDescription = GetPumpDescription(m_TandemContext.ReconditioningPump);

			InitPlots();
			InitGrids();
			UpdateSelection();
		}
		
		#endregion

		/// <summary>
		/// Scales the scroll minimum together with the controls. For example, 400x300 at factor 1.5
		/// becomes 600x450, with fractions truncated by the cast.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			AutoScrollMinSize = new Size((Int32)(factor.Width * AutoScrollMinSize.Width), (Int32)(factor.Height * AutoScrollMinSize.Height));
		}

		void OnPageValidation(object sender, PageValidationArgs e)
		{
			// Outside active acquisition, or when there are no issues, validation passes without
			// interruption.
			if (m_EditMethod.Mode == EditMode.AcquisitionActive && m_TandemContext.ConsistencyIssues.Any())
			{
				using (ConsistencyCheckDialog dialog = new ConsistencyCheckDialog(m_TandemContext))
				{
					dialog.ShowDialog(this);
				}
				// The dialog has already shown the details, so validation fails with an empty
				// message.
				e.Fail(string.Empty);
			}
		}

		void InitPlots()
		{
			var structure = m_EditMethod.MethodVisualization.CreatePumpGradientPlot(m_AnalyticalPumpDescription);
			m_AnalyticalPlot.InitPlot(structure);
			// Appends the pump's device name to the plot caption, for example "Caption
			// (PumpName)".
			m_AnalyticalPlot.Caption += string.Format(" ({0})", m_AnalyticalPumpDescription.DeviceSymbol.Name);

			structure = m_EditMethod.MethodVisualization.CreatePumpGradientPlot(m_ReconditioningPumpDescription);
			m_ReconditioningPlot.InitPlot(structure);
			m_ReconditioningPlot.Caption += string.Format(" ({0})", m_ReconditioningPumpDescription.DeviceSymbol.Name);

			m_AnalyticalPlot.OnComponentMouseDown += OnAnalyticalGradientPlotMouseDown;
			m_ReconditioningPlot.OnComponentMouseDown += OnReconditioningGradientPlotMouseDown;
		}

        void InitGrids()
		{
			m_AnalyticalGradientGrid.Init(m_Page.Component, m_TandemContext, m_AnalyticalPumpDescription);
			m_ReconditioningGradientGrid.Init(m_Page.Component, m_TandemContext, m_ReconditioningPumpDescription);
		}

		bool IsAnalyticalPlotSelected
		{
			get { return m_IsAnalyticalPlotSelected; }
			// The change guard stops a loop. UpdateSelection sets SelectedIndex, which raises
			// SelectedIndexChanged and sets this property again with the same value, and that
			// second call then does nothing.
			set
			{
				if (m_IsAnalyticalPlotSelected != value)
				{
					m_IsAnalyticalPlotSelected = value;
					UpdateSelection();
					GetCurrentGrid().OnActivatePane();
				}
			}
		}

		void OnReconditioningGradientPlotMouseDown(object sender, EventArgs e)
		{
			IsAnalyticalPlotSelected = false;
		}

		void OnAnalyticalGradientPlotMouseDown(object sender, EventArgs e)
		{
			IsAnalyticalPlotSelected = true;
		}

		void OnGradientGridsSelectedIndexChanged(object sender, EventArgs e)
		{
			// Tab 0 is the analytical grid, and any other index selects the reconditioning grid.
			IsAnalyticalPlotSelected = m_GradientGrids.SelectedIndex == 0;
		}

		void UpdateSelection()
		{
			m_AnalyticalPlot.IsSelected = IsAnalyticalPlotSelected;
			m_ReconditioningPlot.IsSelected = !IsAnalyticalPlotSelected;
			m_GradientGrids.SelectedIndex = IsAnalyticalPlotSelected ? 0 : 1;
		}

		DualGradientGrid GetCurrentGrid()
		{
			return IsAnalyticalPlotSelected ? m_AnalyticalGradientGrid : m_ReconditioningGradientGrid;
		}

		IPumpDescription GetPumpDescription(IDevice pumpDevice)
		{
			// Matches by reference equality on DeviceSymbol and returns null when no pump matches.
			return m_Page.Component.SystemComponent.PumpSubsystem.Pumps.FirstOrDefault(pump => pump.DeviceSymbol == pumpDevice);
		}
	}
}
