/*
 * An editor control for one pump's gradient table, with read-only void-volume and purge-time boxes
 * and insert and delete buttons. Init connects the control to the pump grid, an
 * equilibration-stage controller and the tandem context. After that, events keep the view current:
 * grid capability changes update the buttons, context property changes update the text boxes, and
 * page entry or stage changes redraw the grid. Dispose removes the context subscription.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	public partial class DualGradientGrid : UserControl
	{
		ITandemContext m_TandemContext;
		IEditMethod m_EditMethod;
		EqStageController m_EqStageController;

		public DualGradientGrid()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must be called once before OnActivatePane, because m_EqStageController stays null until
		/// this runs. tandemContext must not be null. The closing Update calls fill the text boxes
		/// and set the button states, since no event has fired yet.
		/// </summary>
		public void Init(IEditorComponent parentComponent, ITandemContext tandemContext, IPumpDescription pumpDescription)
		{
			m_EditMethod = parentComponent.EditMethod;
			m_EqStageController = new EqStageController(parentComponent, m_ButtonAddRemoveEqStage);
			m_EqStageController.EqStageChanged += OnEqStageChanged;

			m_PumpGrid.Init(parentComponent, pumpDescription);
			m_PumpGrid.CanDeleteRowsChanged += OnGridControlCanDeleteRowsChanged;
			m_PumpGrid.CanInsertRowChanged += OnGridControlCanInsertRowChanged;

			m_TandemContext = tandemContext;
			m_TandemContext.PropertyChanged += OnTandemContextPropertyChanged;
			parentComponent.PageEnterEvent += OnComponentPageEnter;

			UpdateVoidVolume();
			UpdateMinimumPurgeTime();
			UpdateButtons();
		}

		void OnEqStageChanged(object sender, EventArgs e)
		{
			m_PumpGrid.UpdateGrid();
		}

		void OnComponentPageEnter(object sender, PageEnterArgs e)
		{
			m_PumpGrid.UpdateGrid();
		}

		void OnTandemContextPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only these two property names are handled. Any other change on the context is
			// ignored.
			switch (e.PropertyName)
			{
				case "MinimumPurgeTime":
					UpdateMinimumPurgeTime();
					break;
				case "VoidVolumeMl":
					UpdateVoidVolume();
					break;
            }
		}

        void UpdateVoidVolume()
		{
			// Uses three decimal places, so 0.25 is shown as "0.250".
			m_TextBoxVoidVolume.Text = string.Format("{0:F3}", m_TandemContext.VoidVolumeMl);
		}

        void UpdateMinimumPurgeTime()
		{
			m_TextBoxPurgeTime.Text = string.Format("{0:F3}", m_TandemContext.MinimumPurgeTime.Minutes);
		}

		/// <summary>
		/// Refreshes the stage controller before the grid so that the redrawn grid reflects the
		/// current stage state.
		/// </summary>
		public void OnActivatePane()
		{
			m_EqStageController.Update();
			m_PumpGrid.UpdateGrid();
		}

		void OnGridControlCanInsertRowChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		void OnGridControlCanDeleteRowsChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		/// <summary>
		/// The button states always copy the grid's current CanInsertRow and CanDeleteRows values.
		/// </summary>
		void UpdateButtons()
		{
			m_ButtonInsertRow.Enabled = m_PumpGrid.CanInsertRow;
			m_ButtonDeleteRow.Enabled = m_PumpGrid.CanDeleteRows;
		}

		void OnButtonInsertRowClick(object sender, EventArgs e)
		{
			m_PumpGrid.InsertRow();
		}

		void OnButtonDeleteRowClick(object sender, EventArgs e)
		{
			m_PumpGrid.DeleteRows();
		}
	}
}
