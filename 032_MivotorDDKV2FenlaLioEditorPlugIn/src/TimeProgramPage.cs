/*
 * A time-program page that hosts a TimeGridControl with Add, Insert, Remove and Sort buttons.
 * Column descriptions are given at construction and handed to the grid in Initialize, which also
 * binds the grid to the page's component. Button enablement is recomputed from grid state whenever
 * the selection or error state changes and right after a removal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
	/// <summary>
	/// Provides / implements a custom time program page.
	/// </summary>
	class TimeProgramPage : UserControl, IInitPage
	{
		/// <summary>
		/// Kept from the constructor until Initialize passes it to the grid.
		/// </summary>
		private IEnumerable<TimeGridColumnInfo> m_ColumnInfo;
		private IContainer components;
		private Button m_ButtonSort;
		private Button m_ButtonInsert;
		private Button m_ButtonRemove;
		private Button m_ButtonAdd;
		private TimeGridControl m_TimeGrid;

		public TimeProgramPage(IEnumerable<TimeGridColumnInfo> columnInfo)
		{
			InitializeComponent();
			m_ColumnInfo = columnInfo;
		}

		/// <summary>
		/// Initializes the user interface elements of the control
		/// </summary>
		/// <param name="page">Page that hosts the control</param>
		/// <param name="editMethod">Current time program</param>
		public void Initialize(IPage page, IEditMethod editMethod)
		{
			// now initialize the timegrid
			m_TimeGrid.Init(page.Component, m_ColumnInfo);
			// These subscriptions keep the buttons in step with later grid changes, and the
			// UpdateButtons call sets their initial state.
			m_TimeGrid.SelectionChanged += new EventHandler(m_TimeGrid_SelectionChanged);
			m_TimeGrid.HasErrorChanged += new EventHandler(m_TimeGrid_HasErrorChanged);
			UpdateButtons();
		}

		/// <summary>
		/// Ensures that the buttons are enabled/disabled correctly
		/// </summary>
		private void UpdateButtons()
		{
			m_ButtonRemove.Enabled = m_TimeGrid.CanRemoveSelectedRows;
			m_ButtonInsert.Enabled = m_TimeGrid.CanInsertRowAtSelection;
			// Add and Sort both depend on DataValid, so a grid with invalid data disables both of
			// them.
			m_ButtonAdd.Enabled = m_TimeGrid.DataValid;
			m_ButtonSort.Enabled = m_TimeGrid.DataValid;
		}

		private void m_ButtonAdd_Click(object sender, EventArgs e)
		{
			m_TimeGrid.AddRow();
		}

		private void m_ButtonInsert_Click(object sender, EventArgs e)
		{
			m_TimeGrid.InsertRowAtSelection();
		}

		private void m_ButtonRemove_Click(object sender, EventArgs e)
		{
			m_TimeGrid.RemoveSelectedRows();
			// The buttons are refreshed directly after a removal because rows and selection have
			// changed.
			UpdateButtons();
		}

		private void m_ButtonSort_Click(object sender, EventArgs e)
		{
			m_TimeGrid.Sort();
		}

		private void m_TimeGrid_SelectionChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void m_TimeGrid_HasErrorChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeProgramPage));
			m_ButtonSort = new Button();
			m_ButtonInsert = new Button();
			m_ButtonRemove = new Button();
			m_ButtonAdd = new Button();
			m_TimeGrid = new TimeGridControl();
			SuspendLayout();
			// 
			// m_ButtonSort
			// 
			resources.ApplyResources(m_ButtonSort, "m_ButtonSort");
			m_ButtonSort.Name = "m_ButtonSort";
			m_ButtonSort.UseVisualStyleBackColor = true;
			m_ButtonSort.Click += new EventHandler(m_ButtonSort_Click);
			// 
			// m_ButtonInsert
			// 
			resources.ApplyResources(m_ButtonInsert, "m_ButtonInsert");
			m_ButtonInsert.Name = "m_ButtonInsert";
			m_ButtonInsert.UseVisualStyleBackColor = true;
			m_ButtonInsert.Click += new EventHandler(m_ButtonInsert_Click);
			// 
			// m_ButtonRemove
			// 
			resources.ApplyResources(m_ButtonRemove, "m_ButtonRemove");
			m_ButtonRemove.Name = "m_ButtonRemove";
			m_ButtonRemove.UseVisualStyleBackColor = true;
			m_ButtonRemove.Click += new EventHandler(m_ButtonRemove_Click);
			// 
			// m_ButtonAdd
			// 
			resources.ApplyResources(m_ButtonAdd, "m_ButtonAdd");
			m_ButtonAdd.Name = "m_ButtonAdd";
			m_ButtonAdd.UseVisualStyleBackColor = true;
			m_ButtonAdd.Click += new EventHandler(m_ButtonAdd_Click);
			// 
			// m_TimeGrid
			// 
			resources.ApplyResources(m_TimeGrid, "m_TimeGrid");
			m_TimeGrid.Name = "m_TimeGrid";
			// 
			// TimeProgramPage
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_TimeGrid);
			Controls.Add(m_ButtonSort);
			Controls.Add(m_ButtonInsert);
			Controls.Add(m_ButtonRemove);
			Controls.Add(m_ButtonAdd);
			Name = "MSVTimeProgramPage";
			ResumeLayout(false);
		}
	}
}
