using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GcUtils;
using GcUtils.ConfigurationHelper;
using CmHelpers;

namespace TRACE1110ConfigUI
{
  /// <summary>
  /// This control allows the user to configure the relays
  /// </summary>
  public class RelaysControl : ControlBase
  {
    /// <summary>
    /// Construct the control and link the event handlers.
    /// </summary>
    public RelaysControl ()
    {
      // Build the GUI
      InitializeComponent ();

      // setup the event handlers
      dataGridView1.CellErrorTextNeeded +=
        OnDataGridView1CellErrorTextNeeded;
      dataGridView1.CellValueChanged +=
        OnDataGridView1CellValueChanged;
      // Without this, a check box cell stays dirty until focus leaves it, so Installed would not
      // change on the click itself.
      dataGridView1.CurrentCellDirtyStateChanged +=
        OnDataGridView1CurrentCellDirtyStateChanged;
    }

    /// <summary>
    /// Bind the configuration data to the Windows Form.
    /// </summary>
    /// <param name="configUi">The configuration object (MVC model)</param>
    public void Bind (ConfigurationDialog configUi)
    {
      // save the reference of the config UI (MVC model)
      m_ConfigUi = configUi;

      // clean up old bindings
      m_BindingSource.Clear ();
      m_RelayAdapters.Clear ();

      // Only the first MaxNumberOfRelays installed configurations get a row, and any further
      // entries are ignored. A limit of zero gives an empty grid.
      int maxModules = m_ConfigUi.Config.MaxNumberOfRelays;
      int count = 0;

      // bind the Relays that are installed to the configuration entries
      foreach ( RelayConfig relayConfig in m_ConfigUi.Config.InstalledRelayConfigs )
      {
        // Checked before adding, so the list never grows past the limit.
        if ( count == maxModules )
        {
          break;
        }

        m_RelayAdapters.Add (new RelayAdapter (relayConfig));
        ++count;
      }

      // handle the event that updates in cell values
      m_RelayAdapters.ForEach (
        delegate (RelayAdapter adapter)
        {
          // Any change to any row revalidates every row, because name uniqueness depends on the
          // other rows.
          adapter.Updated += OnAdapterUpdated;
        });

      // reset the error handlers
      m_NameError = new string[m_RelayAdapters.Count];

      // m_NameError is sized from the adapter count just above, and rows, adapters and error slots
      // share one index. The grid's DataSource replaces the designer's source.
      m_BindingSource.DataSource = m_RelayAdapters;
      dataGridView1.DataSource = m_BindingSource;
      // List<T> raises no change notifications, so the grid would not see the Clear and Add calls
      // without this reset.
      m_BindingSource.ResetBindings (false);
    }

    /// <summary>
    /// This method will cause the 'Installed' values to change when the user
    /// selects or unselects the check box.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void OnDataGridView1CurrentCellDirtyStateChanged (object sender, EventArgs e)
    {
      if ( dataGridView1.CurrentCell is DataGridViewCheckBoxCell )
      {
        // Committing on every dirty change makes CellValueChanged fire and the Installed setter
        // run immediately.
        dataGridView1.CommitEdit (DataGridViewDataErrorContexts.Commit);
      }
    }

    /// <summary>
    /// Check if the 'installed' check box has been checked so that the controls
    /// for each module can enabled.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Control arguments</param>
    private void OnDataGridView1CellValueChanged (object sender,
      DataGridViewCellEventArgs e)
    {
      // enable/disable the module name of the row
      if ( e.ColumnIndex == installedDataGridViewTextBoxColumn.Index )
      {
        // Only the Installed column changes whether the name cell is editable.
        EnableDisableGridRowControls (e.RowIndex);
      }
    }

    /// <summary>
    /// Update the grid control if there is an error in the module name.
    /// </summary>
    /// <param name="sender">Sending window.</param>
    /// <param name="e">Configuration index to see if there was an error.</param>
    void OnDataGridView1CellErrorTextNeeded (object sender,
      DataGridViewCellErrorTextNeededEventArgs e)
    {
      // if the name column has a name error then display the correct error
      if ( e.ColumnIndex == 1 )
      {
        // Cleared first, so a cell whose error was fixed loses its old text.
        e.ErrorText = null;
        // Column 1 is the module name, the second column in the designer's AddRange; reordering
        // the columns breaks this. The length check covers rows that have no error slot.
        if ( (m_NameError.Length > e.RowIndex) &&
          m_NameError[e.RowIndex] != null )
        {
          e.ErrorText = m_NameError[e.RowIndex];
        }
      }
    }

    /// <summary>
    /// Validate in the check box and more importantly the module name.
    /// </summary>
    /// <param name="sender">The RelayAdapter object that updated</param>
    /// <param name="e">Unused event arguments</param>
    void OnAdapterUpdated (
      object sender,
      EventArgs e)
    {
      // Every Installed or ModuleName change, from the grid or code, ends here.
      ValidateControls ();
    }

    /// <summary>
    /// Use composited painting on Windows 7 and later to reduce flicker.
    /// </summary>
    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        if ( Environment.OSVersion.Platform == PlatformID.Win32NT )
        {
          // Only NT platforms at version 6.1 or later get the extra style bit. Older systems get
          // the base parameters unchanged.
          if ( Environment.OSVersion.Version.Major > 6 ||
            (Environment.OSVersion.Version.Major == 6 &&
              Environment.OSVersion.Version.Minor >= 1) )
          {
            cp.ExStyle |= 0x02000000;
          }
        }
        return cp;
      }
    }

    /// <summary>
    /// Enable the controls based on the checkbox value of 'Installed'.
    /// </summary>
    /// <param name="rowIndex">Row index to enable.</param>
    private void EnableDisableGridRowControls (int rowIndex)
    {
      DataGridViewRow row = dataGridView1.Rows[rowIndex];

      // Get the installed column value
      var checkCell = row.Cells[installedDataGridViewTextBoxColumn.Index] as DataGridViewCheckBoxCell;
      bool installed = false;
      // A null or non-bool value counts as not installed, so the name cell is locked.
      if ( checkCell != null && checkCell.Value is bool )
      {
        installed = (bool)checkCell.Value;
      }

      // Set the visibility of all the other cells
      foreach ( DataGridViewColumn column in new DataGridViewColumn[]{
        moduleNameDataGridViewTextBoxColumn})
      {
        DataGridViewCell cell = row.Cells[column.Index];
        if ( cell != null )
        {
          cell.ReadOnly = !installed;

          if ( installed == true )
          {
            cell.Style.BackColor = SystemColors.Window;
            cell.Style.ForeColor = SystemColors.ControlText;
          }
          else
          {
            cell.Style.BackColor = SystemColors.Control;
            cell.Style.ForeColor = SystemColors.GrayText;
          }
        }
      }
    }

    /// <summary>
    /// Enable/Disable all controls.
    /// </summary>
    protected override void EnableDisableControls ()
    {
      base.EnableDisableControls ();

      // Update the control according to the current configuration values
      for ( int i = 0; i < m_RelayAdapters.Count; ++i )
      {
        // Relies on one grid row per adapter, in the same order. The grid allows no added or
        // deleted rows, so this holds.
        EnableDisableGridRowControls (i);
      }
    }

    /// <summary>
    /// Enable/Disable controls when a configuration is loaded from the device.
    /// </summary>
    public void EnableDisableControlsAfterGetConfig ()
    {
      EnableDisableControls ();
    }

    /// <summary>
    /// Validate the module names of the installed relays and record any errors.
    /// </summary>
    protected override void ValidateControls ()
    {
      // We start out with no errors at the beginning
      Array.Clear (m_NameError, 0, m_NameError.Length);

      // Uninstalled relays are skipped and so never show a name error, even if the name is empty
      // or duplicated.
      for ( int i = 0; i < m_RelayAdapters.Count; ++i )
      {
        // validate the module name of the relay only if it is installed
        if ( m_RelayAdapters[i].Config.IsUsed )
        {
          string error;
          // The uniqueness check runs only when the name is valid, so error holds the message from
          // whichever check failed.
          if ( !m_ConfigUi.CheckModuleNameIsValid (
                m_RelayAdapters[i].Config,
                out error )
            ||
                !m_ConfigUi.CheckModuleNameUnique (
                m_RelayAdapters[i].Config,
                out error ) )
          {
            // The error is recorded but not shown yet; CellErrorTextNeeded reads it when the cell
            // repaints.
            m_NameError[i] = error;
          }
        }
      }

      // refresh the error display on the module name if there was an error
      dataGridView1.Invalidate (dataGridView1.GetColumnDisplayRectangle (1, true));
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">
    /// True if managed resources should be disposed; otherwise, false.
    /// </param>
    protected override void Dispose (bool disposing)
    {
      if ( disposing && (components != null) )
      {
        components.Dispose ();
      }
      base.Dispose (disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
      this.components = new System.ComponentModel.Container ();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (RelaysControl));
      this.relayAdapterBindingSource = new System.Windows.Forms.BindingSource (this.components);
      this.dataGridView1 = new System.Windows.Forms.DataGridView ();
      this.installedDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn ();
      this.moduleNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn ();
      this.labelTimedEvents = new System.Windows.Forms.Label ();
      ((System.ComponentModel.ISupportInitialize)(this.relayAdapterBindingSource)).BeginInit ();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit ();
      this.SuspendLayout ();
      // 
      // relayAdapterBindingSource
      // 
      this.relayAdapterBindingSource.DataSource = typeof (TRACE1110ConfigUI.RelaysControl.RelayAdapter);
      // 
      // dataGridView1
      // 
      this.dataGridView1.AllowUserToAddRows = false;
      // With no placeholder row for adding, the row count always equals the adapter count.
      this.dataGridView1.AllowUserToDeleteRows = false;
      resources.ApplyResources (this.dataGridView1, "dataGridView1");
      // Only the two designer columns appear. Their DataPropertyName values must match the
      // RelayAdapter property names.
      this.dataGridView1.AutoGenerateColumns = false;
      this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange (new System.Windows.Forms.DataGridViewColumn[] {
            this.installedDataGridViewTextBoxColumn,
            this.moduleNameDataGridViewTextBoxColumn});
      this.dataGridView1.DataSource = this.relayAdapterBindingSource;
      this.dataGridView1.Name = "dataGridView1";
      // 
      // installedDataGridViewTextBoxColumn
      // 
      this.installedDataGridViewTextBoxColumn.DataPropertyName = "Installed";
      resources.ApplyResources (this.installedDataGridViewTextBoxColumn, "installedDataGridViewTextBoxColumn");
      this.installedDataGridViewTextBoxColumn.Name = "installedDataGridViewTextBoxColumn";
      // 
      // moduleNameDataGridViewTextBoxColumn
      // 
      this.moduleNameDataGridViewTextBoxColumn.DataPropertyName = "ModuleName";
      resources.ApplyResources (this.moduleNameDataGridViewTextBoxColumn, "moduleNameDataGridViewTextBoxColumn");
      this.moduleNameDataGridViewTextBoxColumn.Name = "moduleNameDataGridViewTextBoxColumn";
      // 
      // labelTimedEvents
      // 
      resources.ApplyResources (this.labelTimedEvents, "labelTimedEvents");
      this.labelTimedEvents.Name = "labelTimedEvents";
      // 
      // RelaysControl
      // 
      resources.ApplyResources (this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add (this.labelTimedEvents);
      this.Controls.Add (this.dataGridView1);
      this.Name = "RelaysControl";
      ((System.ComponentModel.ISupportInitialize)(this.relayAdapterBindingSource)).EndInit ();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit ();
      this.ResumeLayout (false);
      this.PerformLayout ();
    }

    #endregion

    /// <summary>
    /// This class provides a simple adapter class for controlling the bindings
    /// between the model and view for the relay binding source.
    /// </summary>
    private class RelayAdapter
    {
      /// <summary>
      /// Construct a new object that is bound to the events of a 'RelayConfig'
      /// model.
      /// </summary>
      /// <param name="config">The relay configuration to use</param>
      public RelayAdapter (RelayConfig config)
      {
        // The adapter keeps the model reference and writes through it, so grid edits change the
        // dialog's configuration directly.
        m_Config = config;
      }

      /// <summary>
      /// Get or set whether the relay is installed.
      /// </summary>
      public bool Installed
      {
        get
        {
          return m_Config.IsUsed;
        }
        set
        {
          m_Config.IsUsed = value;
          // Raised after the model is written, so validation sees the new value. It is raised even
          // when the value did not change.
          OnUpdated ();
        }
      }

      /// <summary>
      /// Get or set the module name of the relay.
      /// </summary>
      public string ModuleName
      {
        get
        {
          return m_Config.ModuleName;
        }
        set
        {
          m_Config.ModuleName = value;
          OnUpdated ();
        }
      }

      /// <summary>
      /// Get the relay configuration model.
      /// </summary>
      public RelayConfig Config
      {
        get
        {
          return m_Config;
        }
      }

      /// <summary>
      /// Event handler to notify that an update has occurred.
      /// </summary>
      public event EventHandler Updated;

      /// <summary>
      /// Handler for when it gets updated.
      /// </summary>
      private void OnUpdated ()
      {
        if ( Updated != null )
        {
          Updated (this, EventArgs.Empty);
        }
      }

      /// <summary>
      /// The relay configuration model.
      /// </summary>
      private readonly RelayConfig m_Config;
    }

    #region private ids

    private readonly BindingSource m_BindingSource = new BindingSource ();      // A data binding source

    private readonly List<RelayAdapter> m_RelayAdapters = new List<RelayAdapter> (); // vector of relay adapters bound to the data source

    private string[] m_NameError;                                               // Cached module name errors
    private ConfigurationDialog m_ConfigUi;                                     // A reference to the main dialog (MVC)

    #endregion private ids

    #region Component Designer generated fields

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.BindingSource relayAdapterBindingSource;
    private System.Windows.Forms.DataGridView dataGridView1;
    private System.Windows.Forms.DataGridViewCheckBoxColumn installedDataGridViewTextBoxColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn moduleNameDataGridViewTextBoxColumn;
    private System.Windows.Forms.Label labelTimedEvents;

    #endregion Component Designer generated fields
  }
}
