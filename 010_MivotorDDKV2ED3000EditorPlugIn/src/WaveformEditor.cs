/*
 * Implements a dialog for editing waveforms as a table of steps (time, voltage, gain region, ramp
 * or step, integration) and plotting them as a curve. Picking a name in the waveform combo box
 * loads that waveform from the shared WaveformHelper into the grid. Edits mark the grid dirty.
 * Apply sorts the rows by time, validates them and redraws the plot. Save validates again, asks
 * before overwriting and writes through the helper. The grid, the helper's
 * CurrentWaveform.Coordinates list and the flags m_GridDirty and m_ModifiedFileName are the shared
 * state; the grid and the list are copied into each other with UpdateCoordinatesFromGrid and
 * UpdateGridFromCoordinatesList.
 */
#pragma warning disable 1591

using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.Common.Plotting;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Views;
using Mivotor.DDK.V2.ED3000.EditorPlugIn.Properties;
using Mivotor.DDK.V2.Helpers;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Common.Plotting.Views.Gdi;

namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
  public partial class WaveformEditor : Form
  {
    #region Private Data

    /// <summary>
    /// Child names looked up on the symbol to read the allowed ranges for potential and time.
    /// </summary>
    private static readonly string m_CommandWaveform = "Waveform";
    private static readonly string m_ParameterPotential = "Potential";
    private static readonly string m_ParameterTime = "Time";

    /// <summary>
    /// Row 0 of the grid is the header, so step data starts at row 1 and grid row n holds step n.
    /// </summary>
    private static readonly int m_DataStartRow = 1;
    private static readonly int m_HeaderRow = 0;
    private static readonly int m_NumberColumn = 0;
    private static readonly int m_TimeColumn = 1;
    private static readonly int m_VoltageColumn = 2;
    private static readonly int m_GainregionColumn = 3;
    private static readonly int m_RampColumn = 4;
    private static readonly int m_IntegrationColumn = 5;

    /// <summary>
    /// Smallest allowed gap, in the time unit of the grid, between consecutive step times; checked
    /// by IsValidInterval with Epsilon tolerance.
    /// </summary>
    private static readonly double m_MinimumIntervalValue = .01;

    /// <summary>
    /// Fixed vertical range of the plot and of the integration bands, independent of the symbol's
    /// potential range.
    /// </summary>
    private static readonly double m_WaveformMinimum = -2.04;
    private static readonly double m_WaveformMaxmum = 2.04;

    private readonly WaveformHelper m_WaveformHelper;
    private readonly StringCollection m_OnOffCollection = new StringCollection();
    private readonly StringCollection m_RampCollection = new StringCollection();


    /// <summary>
    /// Set whenever grid cells change or MarkModified runs. Cleared after each repopulation and
    /// after a successful save; it decides whether to prompt before switching waveform or exiting.
    /// </summary>
    private bool m_GridDirty;
    /// <summary>
    /// When true, the waveform name cannot be changed: the combo box and the delete-file button are
    /// disabled, and UpdateWaveformDisplay does not write the name back to the helper.
    /// </summary>
    private readonly bool m_DisableEditor;
    private readonly ISymbol m_Symbol;

    /// <summary>
    /// Both stay 0 unless the symbol provides a potential parameter, in which case
    /// ValidateVoltagePotential accepts only 0.
    /// </summary>
    private double m_PotentialMinimum;
    private double m_PotentialMaximum;
    /// <summary>
    /// Default upper time limit of 2, replaced by the symbol's time range maximum when it exists.
    /// </summary>
    private double m_WaveformTimeMaximum = 2;
    /// <summary>
    /// Name of the waveform that holds unsaved edits; used to restore the combo text when the user
    /// cancels a switch away from it.
    /// </summary>
    private string m_ModifiedFileName;

    /// <summary>
    /// Tolerance for comparing a time difference against the minimum interval, so that 0.01
    /// computed from parsed decimals still counts as equal.
    /// </summary>
    private const double Epsilon = 1e-12;

    #endregion Private Data

    #region Constructors

    /// <summary>
    /// WaveformEditor constructor for wavefrom file management
    /// </summary>
    /// <param name="waveformInfo">waveform information object</param>
    /// <param name="symbol">waveforms symbol</param>
    /// <param name="disableEditor">disable file switching if aquire waveform command</param>
    internal WaveformEditor(WaveformHelper waveformInfo, ISymbol symbol, bool disableEditor)
    {
      // Assigned before InitializeForm because GetElectrodes reads the Electrode property of the
      // symbol.
      m_Symbol = symbol;
      InitializeComponent();
      InitializeForm();
      m_WaveformHelper = waveformInfo;
      m_DisableEditor = disableEditor;
      m_WaveformHelper.IsFileSaved = false;

      foreach (string fileName in waveformInfo.WaveformNames)
      {
        m_ComboBoxWaveform.Items.Add(fileName);
      }

      // For an existing custom file, setting SelectedItem raises OnWaveformSelectionChanged, which
      // populates the grid. Template or non-file names are placed as text with the handler
      // detached, and the grid is populated directly without the PdH recalculation.
      if (File.Exists(m_WaveformHelper.GetCustomWaveformPath(m_WaveformHelper.SelectedWaveformName)))
      {
        m_ComboBoxWaveform.SelectedItem = m_WaveformHelper.SelectedWaveformName;
      }
      else // Templates files
      {
        m_ComboBoxWaveform.SelectedIndexChanged -= OnWaveformSelectionChanged;
        try
        {
          m_ComboBoxWaveform.Text = m_WaveformHelper.SelectedWaveformName;
        }
        finally
        {
          m_ComboBoxWaveform.SelectedIndexChanged += OnWaveformSelectionChanged;
        }

        PopulateGrid(false);
      }

      // Hooked only after the first population, so loading the electrode value does not mark the
      // waveform modified.
      m_ComboBoxElectrode.SelectedIndexChanged += OnModeComboBoxSelectedIndexChanged;

      FillWaveformGridHeader();
      GetWaveformParameterRanges();
      UpdateGraphs();
      m_InsertLineMenuItem.ShortcutKeys = Keys.Insert;

      if (m_DisableEditor)
      {
        DisableWaveformFileChanges();
      }

      SetDeleteFileButton();
      // Hooked last so the initial fill never sets m_GridDirty; later repopulations reset it in
      // PopulateGrid's finally block.
      m_WaveformStepGrid.CellsChanged += OnWaveformStepGridCellsChanged;
    }

    private void DisableWaveformFileChanges()
    {
      m_ButtonDeleteFile.Enabled = false;
      m_ComboBoxWaveform.Enabled = false;
    }

    private void GetWaveformParameterRanges()
    {
      // Any piece missing from the symbol leaves the field defaults in place.
      var wf = m_Symbol.Children[m_CommandWaveform];

      if (wf != null)
      {
        var potential = wf.Children[m_ParameterPotential] as INumericParameter;
        if (potential != null)
        {
          m_PotentialMinimum = potential.DataType.Range.Minimum;
          m_PotentialMaximum = potential.DataType.Range.Maximum;
        }

        var time = wf.Children[m_ParameterTime] as INumericParameter;
        if (time != null)
        {
          m_WaveformTimeMaximum = time.DataType.Range.Maximum;
        }
      }
    }

    private void GetElectrodes()
    {
      // Only ElectrodeType names that the symbol's Electrode property lists as discrete values are
      // offered, in enum order.
      ITypeNumeric electrodeEnumType = ((m_Symbol.Children["Electrode"] as INumericProperty).ValueType) as ITypeNumeric;

      foreach (ElectrodeType eType in Enum.GetValues(typeof(ElectrodeType)))
      {
        if (electrodeEnumType.DiscreteValues.FindByName(eType.ToString()) != null)
        {
          m_ComboBoxElectrode.Items.Add(eType.ToString());
        }
      }
    }

    private void InitializeForm()
    {
      GetElectrodes();
      // Index 0 of each collection is the default that AddRow gives new cells: Off for gain region
      // and integration, Ramp for the ramp column.
      m_OnOffCollection.Add(Resource.Off);
      m_OnOffCollection.Add(Resource.On);
      m_RampCollection.Add(Resource.Ramp);
      m_RampCollection.Add(Resource.Step);
    }

    /// <summary>
    /// Columns 3 to 5 become combo box columns of string values, whose choice lists are set per row
    /// by AddRow.
    /// </summary>
    private void FillWaveformGridHeader()
    {
      m_WaveformStepGrid[m_HeaderRow, m_NumberColumn].Text = Resource.Number;
      m_WaveformStepGrid[m_HeaderRow, m_TimeColumn].Text = Resource.Time;
      m_WaveformStepGrid[m_HeaderRow, m_VoltageColumn].Text = Resource.Voltage;
      m_WaveformStepGrid[m_HeaderRow, m_GainregionColumn].Text = Resource.Gainregion;
      m_WaveformStepGrid[m_HeaderRow, m_RampColumn].Text = Resource.Ramp;
      m_WaveformStepGrid[m_HeaderRow, m_IntegrationColumn].Text = Resource.Integration;
      SetColumnToComboBoxCellType(m_GainregionColumn);
      SetColumnToComboBoxCellType(m_RampColumn);
      SetColumnToComboBoxCellType(m_IntegrationColumn);
    }

    /// <summary>
    /// Template waveforms are read only. Every editing control is disabled when the combo text
    /// names a template, and delete-file also needs a non-empty name other than the new-file entry.
    /// </summary>
    private void PopulateGrid(bool WfChanged)
    {
      try
      {
        bool templateFile = TemplateFile;
        bool wfName = !string.IsNullOrWhiteSpace(m_ComboBoxWaveform.Text);
        m_ButtonDeleteFile.Enabled = wfName && m_ComboBoxWaveform.Text != Resource.NewFile && !templateFile;

        m_ButtonDelete.Enabled = wfName && !templateFile;
        m_ButtonInsert.Enabled = !templateFile;
        m_ButtonAppend.Enabled = !templateFile;
        m_ButtonSave.Enabled = !templateFile;
        UpdateWaveformDisplay(WfChanged);
        EnableGridColumns(!templateFile);
        m_TextBoxDescription.Enabled = !templateFile;
        m_ComboBoxElectrode.Enabled = !templateFile;
        UpdateGraphs();
        SetGridButtonStates();
      }
      finally
      {
        // Filling the grid raises CellsChanged, so the flag is reset here to treat a freshly
        // loaded waveform as unmodified, even if loading throws.
        m_GridDirty = false;
      }
    }

    private void EnableGridColumns(bool enable)
    {
      // Loop is inclusive of ColCount, so columns 1 to 5 are switched and the step number column
      // is left alone.
      for (int i = m_TimeColumn; i <= m_WaveformStepGrid.ColCount; i++)
      {
        m_WaveformStepGrid.ColStyles[i].Enabled = enable;
      }
    }

    private void OnWaveformSelectionChanged(object sender, EventArgs e)
    {
      // Runs on each index change of the waveform combo box, including the ones raised when the
      // constructor or a delete selects an item.
      m_WaveformHelper.IsFileSaved = true;

      // Prompting is needed only if the previous waveform was editable and has changes.
      if (m_ButtonSave.Enabled && m_GridDirty)
      {
        // The handler is detached while the combo text is rewritten, so these rewrites do not
        // recurse into this method.
        m_ComboBoxWaveform.SelectedIndexChanged -= OnWaveformSelectionChanged;
        try
        {
          string curWaveform = m_ComboBoxWaveform.Text;
          // PromptToSave and SaveWaveform take the name from the combo text, so the text is
          // temporarily switched back to the dirty waveform's name.
          m_ComboBoxWaveform.Text = m_ModifiedFileName; // force to current dirty waveform 

          DialogResult promptResponse = PromptToSave();
          if ((promptResponse == DialogResult.Yes) || (promptResponse == DialogResult.No))
          {
            m_ModifiedFileName = string.Empty;
            m_ComboBoxWaveform.Text = curWaveform; // set back to selected non-dirty waveform
            // Yes saved, or No discarded, so the newly chosen waveform is loaded. The load is
            // deferred with BeginInvoke so it runs after the combo box finishes its own selection
            // handling.
            BeginInvoke
            (
              new Action
              (
                () => { PopulateGrid(true); }
              )
            );
          }
          else
          {
            // Cancel, or a failed save, keeps the dirty waveform. The selection is cleared, and a
            // deferred call puts the dirty name back in the text with the handler detached, after
            // the combo box has finished updating.
            m_ComboBoxWaveform.SelectedIndex = -1;  // force to changed waveform
            BeginInvoke
            (
             new Action
             (
                delegate
                {
                  m_ComboBoxWaveform.SelectedIndexChanged -= OnWaveformSelectionChanged;
                  try
                  {
                    m_ComboBoxWaveform.Text = m_ModifiedFileName; // set back to previous waveform
                  }
                  finally
                  {
                    m_ComboBoxWaveform.SelectedIndexChanged += OnWaveformSelectionChanged;
                  }
                }
             )
            );
          }
        }
        finally
        {
          m_ComboBoxWaveform.SelectedIndexChanged += OnWaveformSelectionChanged;
        }
      }
      else
      {
        PopulateGrid(true);
      }
    }

    private void OnCurrentCellEditingComplete(object sender, EventArgs e)
    {
      // Marks the waveform modified only when an actual cell finished editing.
      if (m_WaveformStepGrid.CurrentCell.HasCurrentCell)
      {
        MarkModified();
      }
    }

    private void OnModeComboBoxSelectedIndexChanged(object sender, EventArgs e)
    {
      MarkModified();
    }

    /// <summary>
    /// Any cell change, including programmatic ones outside PopulateGrid, counts as unsaved work.
    /// </summary>
    private void OnWaveformStepGridCellsChanged(object sender, GridCellsChangedEventArgs e)
    {
      m_GridDirty = true;
    }

    private void OnWaveformGridSelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
      SetGridButtonStates();
    }

    private void OnCellClick(object sender, GridCellClickEventArgs e)
    {
      var templateFile = TemplateFile; 
      m_ButtonInsert.Enabled = !templateFile;
      m_ButtonDelete.Enabled = !templateFile;
      m_ButtonAppend.Enabled = !templateFile;
      m_ButtonApply.Enabled = !templateFile;

      // Cancels the click when nothing is selected in the grid.
      if (m_WaveformStepGrid.Selections.Count == 0)
      {
        e.Cancel = true;
      }
    }

    // since it's an editable combobox, set save button active anyhow
    private void OnWaveformTextUpdate(object sender, EventArgs e)
    {
      m_ButtonSave.Enabled = true;
      EnableGridColumns(true);
      m_TextBoxDescription.Enabled = true;
      m_ComboBoxElectrode.Enabled = true;
      m_ModifiedFileName = m_ComboBoxWaveform.Text;
    }

    private void UpdateWaveformDisplay(bool WfChanged)
    {
      // The grid is emptied before reloading, so steps of the previous waveform never survive into
      // the new one.
      m_WaveformStepGrid.Clear(true);
      m_WaveformStepGrid.RowCount = 0;     
      if (!m_DisableEditor)
      {
        m_WaveformHelper.SelectedWaveformName = m_ComboBoxWaveform.Text;
      }
      // When plotting a programmed file
      if (m_ComboBoxWaveform.Text == Resource.NewFile)
      {
        // The new-file entry starts with a single default step at time 0, voltage 0, an empty
        // description and the AgCl electrode.
        m_WaveformStepGrid.RowCount++;
        AddRow(m_WaveformStepGrid.RowCount);
        m_TextBoxDescription.Text = string.Empty;
        m_ComboBoxElectrode.Text = ElectrodeType.AgCl.ToString();
      }
      else
      {
        m_TextBoxDescription.Text = m_WaveformHelper.Description;
        m_ComboBoxElectrode.Text = m_WaveformHelper.Electrode.ToString();

        if (WfChanged)
        {
          // For a PdH electrode, a change of waveform reloads the data from the helper and
          // recalculates voltages before display; reloads that are not a change of waveform use
          // CurrentWaveform as it is.
          if (m_ComboBoxElectrode.Text == ElectrodeType.PdH.ToString())
          {
            m_WaveformHelper.CurrentWaveform = m_WaveformHelper.GetWaveformData();
            m_WaveformHelper.RecalculateVoltage();
          }
        }
        UpdateGridFromCoordinatesList();     
      }
    }

    private void UpdateGridFromCoordinatesList()
    {
      m_WaveformStepGrid.RowCount = 0;
      // Each step gets a new row initialized by AddRow, then its defaults are overwritten with the
      // step's values.
      foreach (WaveformStep waveformStep in m_WaveformHelper.CurrentWaveform.Coordinates)
      {
        m_WaveformStepGrid.RowCount++;
        AddRow(m_WaveformStepGrid.RowCount);
        double number;
        // Values are read as invariant-culture numbers and shown with four decimals in the current
        // culture. For example, time 0.5 appears as "0.5000" in an English culture and "0,5000" in
        // a German one.
        number = Convert.ToDouble(waveformStep.Time, CultureInfo.InvariantCulture);

        m_WaveformStepGrid[m_WaveformStepGrid.RowCount, m_TimeColumn].CellValue =
          number.ToString("N4", CultureInfo.CurrentCulture.NumberFormat);
        number = Convert.ToDouble(waveformStep.Voltage, CultureInfo.InvariantCulture);
        m_WaveformStepGrid[m_WaveformStepGrid.RowCount, m_VoltageColumn].CellValue =
          number.ToString("N4", CultureInfo.CurrentCulture.NumberFormat);
        m_WaveformStepGrid[m_WaveformStepGrid.RowCount, m_GainregionColumn].CellValue = waveformStep.Gain;
        m_WaveformStepGrid[m_WaveformStepGrid.RowCount, m_RampColumn].CellValue = waveformStep.RampStep;
        m_WaveformStepGrid[m_WaveformStepGrid.RowCount, m_IntegrationColumn].CellValue = waveformStep.Integrate;
        
      }
    }

    /// <summary>
    /// Setting the type on the column style makes every cell in the column a combo box holding
    /// strings.
    /// </summary>
    private void SetColumnToComboBoxCellType(int columnIndex)
    {
      GridStyleInfo gridStyle = m_WaveformStepGrid.ColStyles[columnIndex];
      gridStyle.CellType = GridCellTypeName.ComboBox;
      gridStyle.CellValueType = typeof(string);
    }

    private void SetGridButtonStates()
    {
      //Copy DMS change 44481 
      if (TemplateFile)
      {
        m_ButtonDelete.Enabled = false;
        m_ButtonInsert.Enabled = false;
      }

      else
      {
        // Delete needs more than two entries in the grid's selection list; Insert needs at least
        // one.
        m_ButtonDelete.Enabled = m_WaveformStepGrid.Selections.Count > 2;
        m_ButtonInsert.Enabled = m_WaveformStepGrid.Selections.Count > 0;
      }
    }

    private void SetDeleteFileButton()
    {
      // Only ever disables; enabling happens in PopulateGrid and after a successful save.
      if (!File.Exists(m_WaveformHelper.GetCustomWaveformPath(m_ComboBoxWaveform.Text)))
      {
        m_ButtonDeleteFile.Enabled = false; // don't allow a delete if file doesn't exist
      }
    }

    // return true only when waveform saved successfully
    private bool SaveWaveforms()
    {
      // Copies the name, description and electrode from the form into the helper's current
      // waveform before the helper writes it.
      m_WaveformHelper.SelectedWaveformName = m_ComboBoxWaveform.Text;
      m_WaveformHelper.CurrentWaveform.FileName = m_ComboBoxWaveform.Text;
      m_WaveformHelper.CurrentWaveform.Description = m_TextBoxDescription.Text;

      // Electrode text that matches none of the three names leaves the waveform's previous
      // electrode unchanged.
      if (m_ComboBoxElectrode.Text == ElectrodeType.PdH.ToString()) m_WaveformHelper.CurrentWaveform.Electrode = ElectrodeType.PdH;
      else if (m_ComboBoxElectrode.Text == ElectrodeType.AgCl.ToString()) m_WaveformHelper.CurrentWaveform.Electrode = ElectrodeType.AgCl;
      else if (m_ComboBoxElectrode.Text == ElectrodeType.pH.ToString()) m_WaveformHelper.CurrentWaveform.Electrode = ElectrodeType.pH;

      // Rows with an empty time are removed from the grid here, and rows that fail to convert are
      // left out of the saved steps.
      UpdateCoordinatesFromGrid();

      return m_WaveformHelper.SaveEDWaveform();
    }

    /// <summary>
    /// Prompt for confirmation when overwriting or deleting a file
    /// </summary>
    /// <param name="fileName">filename of the waveform</param>
    /// <param name="message">confirmation message</param>
    private static bool ConfirmFileOperation(string fileName, string message)
    {
      bool result = true;
      // No prompt when the file does not yet exist; otherwise only Cancel returns false.
      if (File.Exists(fileName))
      {
        if (MessageBox.Show
            (
              message,
              Resource.Torrerix,
              MessageBoxButtons.OKCancel,
              MessageBoxIcon.Question
            ) == DialogResult.Cancel)
        {
          result = false;
        }
      }
      return result;
    }

    // -1 if no cell
    private int GetCurrentRowIndex()
    {
      // Callers also reject 0, since row 0 is the header.
      if (m_WaveformStepGrid.CurrentCell != null)
      {
        return m_WaveformStepGrid.CurrentCell.RowIndex;
      }
      return -1;
    }

    private void MarkModified()
    {
      // Apply stays disabled for templates, whose changes cannot be kept.
      if (TemplateFile)
      {
        m_ButtonApply.Enabled = false;
      }
      else
      {
        m_ButtonApply.Enabled = true;
      }
      m_GridDirty = true;
      // Remembers which waveform holds the unsaved edits, for the restore in
      // OnWaveformSelectionChanged.
      m_ModifiedFileName = m_ComboBoxWaveform.Text;
    }

    private void InsertRow()
    {
      int rowIndex = GetCurrentRowIndex();
      // The Enabled check makes the context menu and its Insert shortcut obey the same state as
      // the button.
      if ((rowIndex > 0) && m_ButtonInsert.Enabled)
      {
        // Inserts an empty row before the current one, initializes it with defaults, then puts the
        // cursor in its time cell so editing can start at once.
        m_WaveformStepGrid.Rows.InsertRange(rowIndex, 1);
        AddRow(rowIndex);
        m_WaveformStepGrid.Invalidate();
        m_WaveformStepGrid.Focus();
        m_WaveformStepGrid.CurrentCell.MoveTo(rowIndex, m_TimeColumn);
        MarkModified();
      }
    }

    private void DeleteRow()
    {
      int rowIndex = GetCurrentRowIndex();
      if ((rowIndex > 0) && m_ButtonDelete.Enabled)
      {
        // RemoveRange takes a from and a to row; passing the same index removes just the current
        // row. The last row is then selected.
        m_WaveformStepGrid.Rows.RemoveRange(rowIndex, rowIndex);
        rowIndex = m_WaveformStepGrid.RowCount;
        m_WaveformStepGrid.Selections.Clear();
        m_WaveformStepGrid.Selections.Add(GridRangeInfo.Row(rowIndex));
        MarkModified();
      }
    }

    private void AppendRow()
    {
      m_WaveformStepGrid.RowCount++;
      AddRow(m_WaveformStepGrid.RowCount);
      MarkModified();
    }

    /// <summary>
    /// Add new cell in grid with proper format ,cell value type and value
    /// </summary>
    /// <param name="rowIndex">Row index</param>
    /// <param name="colIndex">Col index</param>
    /// <param name="value">Init value</param>
    private void AddNumericCell(int rowIndex, int colIndex, double value)
    {
      m_WaveformStepGrid[rowIndex, colIndex].CellValueType = typeof(double);
      // With the N4 format, a new cell holding 0 shows as "0.0000".
      m_WaveformStepGrid[rowIndex, colIndex].Format = "N4";
      m_WaveformStepGrid[rowIndex, colIndex].CellValue = value;
    }

    /// <summary>
    /// Add new row in grid and init values
    /// </summary>
    /// <param name="rowIndex">Grid row index</param>
    private void AddRow(int rowIndex)
    {
      // Numeric cells and the gain-region cell type are set only for data rows; the choice lists
      // and defaults are written for any index passed in.
      if (rowIndex > 0)
      {
        AddNumericCell(rowIndex, m_TimeColumn, 0);
        AddNumericCell(rowIndex, m_VoltageColumn, 0);
        m_WaveformStepGrid[rowIndex, m_GainregionColumn].CellType = GridCellTypeName.ComboBox;
      }

      m_WaveformStepGrid[rowIndex, m_GainregionColumn].ChoiceList = m_OnOffCollection;
      m_WaveformStepGrid[rowIndex, m_GainregionColumn].CellValue = m_OnOffCollection[0];

      m_WaveformStepGrid[rowIndex, m_RampColumn].ChoiceList = m_RampCollection;
      m_WaveformStepGrid[rowIndex, m_RampColumn].CellValue = m_RampCollection[0];

      m_WaveformStepGrid[rowIndex, m_IntegrationColumn].ChoiceList = m_OnOffCollection;
      m_WaveformStepGrid[rowIndex, m_IntegrationColumn].CellValue = m_OnOffCollection[0];
    }

    /// <summary>
    /// Check valid file name
    /// </summary>
    /// <param name="fileName">file name</param>
    private bool ValidateFileName(string fileName)
    {
      // Surrounding spaces are ignored, so a name of only blanks counts as empty.
      string nameString = !string.IsNullOrEmpty(fileName) ? fileName.Trim() : string.Empty;

      if (string.IsNullOrEmpty(nameString))
      {
        MessageBox.Show(Resource.NameCanNotBeEmpty,
                        Resource.Torrerix,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
        m_ComboBoxWaveform.Focus();
        return false;
      }

      // A custom waveform may not use a template's name.
      if (m_WaveformHelper.IsTemplateFile(nameString))
      {
        MessageBox.Show(Resource.SameAsTemplateFileName,
                        Resource.Torrerix,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
        m_ComboBoxWaveform.Focus();
        return false;
      }

      return true;
    }

    private bool ValidateMaxTime()
    {
      // The bound is re-read each pass because empty-time rows are removed in place; the index is
      // stepped back so the row that moved up is checked too.
      for (int rowIndex = m_DataStartRow; rowIndex <= m_WaveformStepGrid.RowCount; rowIndex++)
      {
        if (string.IsNullOrEmpty(m_WaveformStepGrid[rowIndex, m_TimeColumn].Text))
        {
          m_WaveformStepGrid.Rows.RemoveRange(rowIndex, rowIndex);
          rowIndex--;
          continue;
        }

        // Parsed with the current culture. With the default maximum of 2, a time of "2.5000"
        // fails, and the cursor is put into that cell for editing.
        if (Convert.ToDouble(m_WaveformStepGrid[rowIndex, m_TimeColumn].Text) > m_WaveformTimeMaximum)
        {
          MessageBox.Show(Resource.MaximumTimeAllowed + m_WaveformTimeMaximum.ToString("N4"),
                          Resource.Torrerix,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Error);
          m_WaveformStepGrid.Focus();
          m_WaveformStepGrid.CurrentCell.MoveTo(rowIndex, m_TimeColumn);
          m_WaveformStepGrid.CurrentCell.BeginEdit();
          return false;
        }
      }

      return true;
    }

    private bool ValidateIntervalTime()
    {
      double outValue;

      // A first time that cannot be parsed fails without a message.
      if (!DDKHelper.GetNumericValue(m_WaveformStepGrid[m_DataStartRow, m_TimeColumn].CellValue.ToString(), out outValue))
      {
        return false;
      }

      // The first step must start at time 0.
      if (outValue != 0)
      {
        MessageBox.Show(Resource.Step1ErrorMessage,
                        Resource.Torrerix,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
        m_WaveformStepGrid.Focus();
        m_WaveformStepGrid.CurrentCell.MoveTo(m_DataStartRow, m_TimeColumn);
        m_WaveformStepGrid.CurrentCell.BeginEdit();
        return false;
      }

      for (int rowIndex = m_DataStartRow; rowIndex < m_WaveformStepGrid.RowCount; rowIndex++)
      {
        Convert.ToDouble(m_WaveformStepGrid[rowIndex, m_TimeColumn].Text);
        if (string.IsNullOrEmpty(m_WaveformStepGrid[rowIndex + 1, m_TimeColumn].Text))
        {
          rowIndex++;
        }

        // Each gap must be at least the minimum interval. Times 0.0000 then 0.0050 give 0.005,
        // less than 0.01, so the message names interval 2 and the cursor goes to row 2.
        if (!IsValidInterval(m_WaveformStepGrid[rowIndex, m_TimeColumn].Text,
                             m_WaveformStepGrid[rowIndex + 1, m_TimeColumn].Text,
                             m_MinimumIntervalValue))
        {
          MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                                        "{0} {1} {2}",
                                        Resource.Interval,
                                        rowIndex + 1,
                                        Resource.CannotBeLess),
                          Resource.Torrerix,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Error);
          m_WaveformStepGrid.Focus();
          m_WaveformStepGrid.CurrentCell.MoveTo(rowIndex + 1, m_TimeColumn);
          m_WaveformStepGrid.CurrentCell.BeginEdit();
          return false;
        }
      }
      return true;
    }

    private bool ValidateVoltagePotential()
    {
      for (int rowIndex = m_DataStartRow; rowIndex <= m_WaveformStepGrid.RowCount; rowIndex++)
      {
        var op = Convert.ToDouble(m_WaveformStepGrid[rowIndex, m_VoltageColumn].Text);
        // Bounds are inclusive and come from GetWaveformParameterRanges.
        if (op < m_PotentialMinimum || op > m_PotentialMaximum)
        {
          MessageBox.Show(Resource.ValidVoltagePotential + m_PotentialMinimum.ToString() + " and " + m_PotentialMaximum.ToString(),
                          Resource.Torrerix,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Error);
          m_WaveformStepGrid.Focus();
          m_WaveformStepGrid.CurrentCell.MoveTo(rowIndex, m_VoltageColumn);
          m_WaveformStepGrid.CurrentCell.BeginEdit();
          return false;
        }
      }
      return true;
    }

    private bool ValidateGain()
    {
      for (int rowIndex = m_DataStartRow; rowIndex <= m_WaveformStepGrid.RowCount; rowIndex++)
      {
        // Passes as soon as one row has the gain region On, compared case-insensitively; a grid
        // with no rows fails.
        if (string.Compare(m_WaveformStepGrid[rowIndex, m_GainregionColumn].Text,
                           Resource.On,
                           true,
                           CultureInfo.CurrentCulture) == 0)
        {
          return true;
        }
      }

      MessageBox.Show(Resource.GainErrorMessage,
                      Resource.Torrerix,
                      MessageBoxButtons.OK,
                      MessageBoxIcon.Error);

      return false;
    }

    private bool ValidateIntegration()
    {
      for (int rowIndex = m_DataStartRow; rowIndex <= m_WaveformStepGrid.RowCount; rowIndex++)
      {
        // Same rule as ValidateGain, applied to the integration column.
        if (string.Compare(m_WaveformStepGrid[rowIndex, m_IntegrationColumn].Text,
                           Resource.On,
                           true,
                           CultureInfo.CurrentCulture) == 0)
        {
          return true;
        }
      }

      MessageBox.Show(Resource.IntegrationErrorMessage,
                      Resource.Torrerix,
                      MessageBoxButtons.OK,
                      MessageBoxIcon.Error);

      return false;
    }

    /// <summary>
    /// Update waveformstep coordinates from grid, a waveform step with null
    /// value in time column is removed 
    /// </summary>
    private void UpdateCoordinatesFromGrid()
    {
      // The step list is rebuilt from scratch, so the grid fully decides its contents.
      m_WaveformHelper.CurrentWaveform.Coordinates.Clear();
      for (int rowIndex = m_DataStartRow; rowIndex <= m_WaveformStepGrid.RowCount; rowIndex++)
      {
        if (m_WaveformStepGrid[rowIndex, m_TimeColumn].CellValue != null)
        {
          WaveformStep step = new WaveformStep();
          try
          {
            // Cell values are read with the current culture, matching how
            // UpdateGridFromCoordinatesList wrote them.
            var number = Convert.ToDouble(m_WaveformStepGrid[rowIndex, m_TimeColumn].CellValue,
                                          CultureInfo.CurrentCulture);
            step.Time = number;
            number = Convert.ToDouble(m_WaveformStepGrid[rowIndex, m_VoltageColumn].CellValue,
                                      CultureInfo.CurrentCulture);
            step.Voltage = number;

            // Only the exact Off text gives Off, and only the exact Ramp text gives Ramp; any
            // other text maps to On or Step.
            step.Gain = (m_WaveformStepGrid[rowIndex, m_GainregionColumn].Text == Resource.Off)
                          ? Gain.Off
                          : Gain.On;
            step.RampStep = (m_WaveformStepGrid[rowIndex, m_RampColumn].Text == Resource.Ramp)
                          ? RampStep.Ramp
                          : RampStep.Step;
            step.Integrate = (m_WaveformStepGrid[rowIndex, m_IntegrationColumn].Text == Resource.Off)
                          ? Integrate.Off
                          : Integrate.On;
            m_WaveformHelper.CurrentWaveform.Coordinates.Add(step);
          }
          catch (Exception ex)
          {
            // A row that fails to convert is skipped with a trace message and the grid is marked
            // dirty, so the waveform still counts as unsaved.
            System.Diagnostics.Trace.WriteLine("UpdateCoordinatesFromGrid error: " + ex.Message);
            m_GridDirty = true;
          }
        }
        else // Remove row with an empty time cell
        {
          // The row is removed and the index stepped back so the row that moved up is not skipped.
          m_WaveformStepGrid.Rows.RemoveRange(rowIndex, rowIndex);
          rowIndex--;
        }
      }//for
    }//fun

    /// <summary>
    /// Round trip through the step list, so the grid is left in time order. For example, rows at
    /// 0.2, 0 and 0.1 come back as 0, 0.1 and 0.2, with empty-time rows gone.
    /// </summary>
    private void SortTime()
    {
      UpdateCoordinatesFromGrid();
      m_WaveformHelper.CurrentWaveform.Coordinates.Sort(WaveformStep.CompareWaveformStepTime);
      UpdateGridFromCoordinatesList();
    }

    private void UpdateGraphs()
    {
      // The new-file entry gets no plot.
      if (m_ComboBoxWaveform.Text != Resource.NewFile)
      {
        // Create the plot
        PlotModel plot = new PlotModel();
        plot.RootRenderable = CreateWaveformPlot();
        m_PlotViewer.Plot = plot;
      }
      else
      {
        m_PlotViewer.Plot = null;
      }
    }

    private Renderable CreateWaveformPlot()
    {
      try
      {
        var plotRenderable = new SimplePlotRenderable();
        // Integration bands are added to the content before the curve.
        DrawIntegrationArea(plotRenderable);
        var curve = CreateWaveformCurve();
        plotRenderable.XAxis.AttachedTrackable = curve;
        plotRenderable.YAxis.AttachedTrackable = curve;
        plotRenderable.PlotArea.Content.Add(curve);

        var valueDescription = new ValueDescriptionRenderable(plotRenderable.XAxis);
        plotRenderable.PlotArea.Foreground.Add(valueDescription);
        var valueDescription2 = new ValueDescriptionRenderable(plotRenderable.YAxis);
        plotRenderable.PlotArea.Foreground.Add(valueDescription2);
        
        plotRenderable.PlotArea.BackgroundGrid.MajorBackgroundGridPen.Color = Color.LightGray;
        plotRenderable.PlotArea.BackgroundBrush = Brushes.Yellow;

        // The horizontal extent comes from the content; the vertical one is replaced by the fixed
        // waveform range, and the view shows those full bounds.
        var doubles = plotRenderable.PlotArea.GetContentBoundingBox();
        doubles.VerticalRange = new Range(m_WaveformMinimum, m_WaveformMaxmum);//Minimum and Maximum must set against waveform data.
        plotRenderable.PlotArea.Viewport.Bounds = doubles;
        plotRenderable.PlotArea.Viewport.Viewed = plotRenderable.PlotArea.Viewport.Bounds;
        return plotRenderable;
      }
      catch (Exception) //V6 create empty waveform caused exception 
      {
        // Any failure while building the plot yields null, which leaves the viewer with a plot
        // that has no root renderable.
        return null;
      }
    }

    private void DrawIntegrationArea(SimplePlotRenderable plot)
    {
      // Finds runs of consecutive steps with integration On. A run starts at the time of its first
      // On step and ends at the time of the first Off step after it. For example, steps at 0 On,
      // 0.1 On and 0.2 Off give a band from 0 to 0.2.
      bool starIntegration = false;
      double startPoint = 0;
      WaveformStep lastStep = null;
      for (int i = 0; i < m_WaveformHelper.CurrentWaveform.Coordinates.Count; i++)
      {
        lastStep = m_WaveformHelper.CurrentWaveform.Coordinates[i];
        if (lastStep.Integrate == Integrate.On)
        {
          if (!starIntegration)
          {
            starIntegration = true;
            startPoint = lastStep.Time;
          }
        }
        else
        {
          if (starIntegration)
          {
            PlotAddRectangle(plot, startPoint, lastStep);
            starIntegration = false;
          }
        }
      }
      // A run still open at the end is closed at the time of the last step.
      if (starIntegration)
      {
        PlotAddRectangle(plot, startPoint, lastStep);
      }
    }

    private static void PlotAddRectangle(SimplePlotRenderable plot, double startPoint, WaveformStep step)
    {
      var rec =new  IntegrationRectangleRenderable();
      rec.Pen = Pens.Transparent;
      rec.Brush = Brushes.LightYellow;
      // Each band spans its time range and the whole fixed vertical range of the plot.
      rec.Rectangle = new Rectangle2D(new Range(startPoint, step.Time),
                                              new Range(m_WaveformMinimum, m_WaveformMaxmum));
      plot.PlotArea.Content.Add(rec);
    }

    private CurveRenderable CreateWaveformCurve()
    {
      var pointList = new PointList();
      foreach (WaveformStep waveformStep in m_WaveformHelper.CurrentWaveform.Coordinates)
      {
        // Points follow the list order, so the curve is drawn in time order only after SortTime
        // has run.
        pointList.Add(new Point2D(waveformStep.Time, waveformStep.Voltage));
      }
      var curve = new CurveRenderable(pointList)
      {
        Id = "Waveform",
        Pen = Mivotor.Common.Plotting.Model.Defaults.BluePen,
        PointShape = PointShapes.Cross,
        HorizontalScale = new LinearScale("s"),
        VerticalScale = new LinearScale("v")
      };
      return curve;
    }

    #endregion Constructors

    #region Event Handlers

    private void OnInsertLineMenuItemClick(object sender, EventArgs e)
    {
      InsertRow();
    }

    private void OnDeleteLinepMenuItemClick(object sender, EventArgs e)
    {
      DeleteRow();
    }

    private void OnAppendLineMenuItemClick(object sender, EventArgs e)
    {
      AppendRow();
    }

    private void OnSaveWaveformClick(object sender, EventArgs e)
    {
      SaveWaveform();
    }

    // return true only when waveform saved successfully
    private bool SaveWaveform()
    {
      // The trim runs with the selection handler detached, so changing the text cannot trigger a
      // waveform switch.
      if (!string.IsNullOrEmpty(m_ComboBoxWaveform.Text))
      {
        m_ComboBoxWaveform.SelectedIndexChanged -= OnWaveformSelectionChanged;
        m_ComboBoxWaveform.Text = m_ComboBoxWaveform.Text.Trim();
        m_ComboBoxWaveform.SelectedIndexChanged += OnWaveformSelectionChanged;
      }

      bool result = false;

      // The character set includes '.', so the name cannot carry an extension or a path.
      if (!ValidateFileNameChars(m_ComboBoxWaveform.Text))
      {
        MessageBox.Show(Resource.InvalidCharactors,
                        Resource.Torrerix,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
        return result;
      }

      if (ValidationPassed())
      {
        string fileName = m_WaveformHelper.GetCustomWaveformPath(m_ComboBoxWaveform.Text);

        string confirmString = string.Format(CultureInfo.CurrentCulture,
                                             "{0} {1} {2}",
                                             Resource.Waveform,
                                             fileName,
                                             Resource.overwrite);

        // Saving happens only if the file is new or the user confirms the overwrite.
        if (ConfirmFileOperation(fileName, confirmString))
        {
          if (SaveWaveforms()) // *.edwave file-based method
          {
            result = true;
            // A newly saved name is added to the combo box and the helper's name list is
            // refreshed.
            if (!m_ComboBoxWaveform.Items.Contains(m_ComboBoxWaveform.Text))
            {
              m_ComboBoxWaveform.Items.Add(m_ComboBoxWaveform.Text);
              m_WaveformHelper.UpdateWaveformNameList();
            }
            m_GridDirty = false;
            m_WaveformHelper.IsFileSaved = true;
            m_ButtonDeleteFile.Enabled = true;
          }
        }
      }
      return result;
    }

    private bool ValidateFileNameChars(string fileName)
    {
      char[] invalidChars = { ':', '/', '\\', '"', '.', '\'', '<', '|', '>', '?', '*' };
      if (fileName.IndexOfAny(invalidChars) != -1)
      {
        return false;
      }
      return true;
    }

    private void OnDeleteWaveformClick(object sender, EventArgs e)
    {
      string fileName = m_WaveformHelper.GetCustomWaveformPath(m_ComboBoxWaveform.Text);
      string confirmString = string.Format(CultureInfo.CurrentCulture,
                                           "{0} {1} {2}?",
                                           Resource.Delete,
                                           Resource.Waveform,
                                           fileName);

      // Deleting a waveform that has no custom file only shows an error.
      if (!File.Exists(fileName))
      {
        confirmString = string.Format("{0} {1}", Resource.FileNotFound, m_ComboBoxWaveform.Text);
        MessageBox.Show(confirmString,
                        Resource.Torrerix,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
        return;
      }

      if (ConfirmFileOperation(fileName, confirmString))
      {
        try
        {
          File.Delete(fileName);
          m_ModifiedFileName = string.Empty;
          // Keeps the position in the list after removal, falling back to the first item when it
          // falls out of range. Setting SelectedIndex raises OnWaveformSelectionChanged, which
          // loads the newly selected waveform.
          int delIndex = m_ComboBoxWaveform.SelectedIndex;
          m_ComboBoxWaveform.Items.Remove(m_ComboBoxWaveform.Text);
          if (delIndex < 0 || delIndex >= m_ComboBoxWaveform.Items.Count)
          {
            delIndex = 0;
          }
          m_ComboBoxWaveform.SelectedIndex = delIndex;
          m_WaveformStepGrid.CurrentCell.IsModified = true;
        }
        catch
        {
          confirmString = string.Format("{0} {1}", Resource.FileCannotDeleted, m_ComboBoxWaveform.Text);
          MessageBox.Show(confirmString,
                          Resource.Torrerix,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Error);
        }
      }
    }

    private void OnAppendButtonClick(object sender, EventArgs e)
    {
      AppendRow();
    }

    private void OnInsertButtonClick(object sender, EventArgs e)
    {
      InsertRow();
    }

    private void OnDeleteButtonClick(object sender, EventArgs e)
    {
      DeleteRow();
    }

    private void OnApplyButtonClick(object sender, EventArgs e)
    {
      // Commits any cell still being edited, so its value takes part in sorting and validation.
      m_WaveformStepGrid.EndEdit();
      // Sorting runs before validation, so the interval check sees the steps in time order.
      SortTime();
      if (ValidationPassed())
      {
        UpdateGraphs();
        // The plot is redrawn only for a valid waveform, and Apply stays enabled until that
        // happens.
        m_ButtonApply.Enabled = false;
      }
    }

    private void OnExitButtonClick(object sender, EventArgs e)
    {
      // The exit button has DialogResult Cancel and so closes the form. Setting None cancels the
      // close when the user cancels the save prompt or the save fails.
      if (!TemplateFile && m_GridDirty)
      {
        if (PromptToSave() == DialogResult.Cancel)
        {
          DialogResult = DialogResult.None; // stay on edit form
        }
      }
    }

    // return DialogResult.Cancel if save wf failed
    private DialogResult PromptToSave()
    {
      DialogResult result =
        MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                                      "{0} {1}?",
                                      Resource.SaveChanges,
                                      m_ComboBoxWaveform.Text),
                        Resource.Torrerix,
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);
      if (result == DialogResult.Yes)
      {
        // SaveWaveform validates again; this first check keeps an invalid waveform from reaching
        // the save.
        if (ValidationPassed())
        {
          if (!SaveWaveform())
          {
            result = DialogResult.Cancel;
          }
        }
        else
        {
          result = DialogResult.Cancel;
        }
      }
      return result;
    }
    #endregion Event Handlers

    #region public functions

    private static bool EpsilonEquals(double difference, double interval)
    {
      // For example, a difference of 0.01 against an interval of 0.01 gives 0, which is within
      // 1e-12, so it counts as equal.
      return ((Math.Abs(difference - interval) <= Epsilon) ? true : false);
    }

    private bool ValidationPassed()
    {
      // The checks short-circuit in this order. ValidateMaxTime runs before ValidateIntervalTime
      // and removes empty-time rows, so the interval check sees only filled rows.
      return
        ValidateFileName(m_ComboBoxWaveform.Text) &&
        ValidateMaxTime() &&
        ValidateIntervalTime() &&
        ValidateVoltagePotential() &&
        ValidateGain() &&
        ValidateIntegration();
    }

    internal bool IsValidInterval(string firstValueInput,
                                         string secondValueInput,
                                         double intervalValue)
    {
      double firstValue;
      double secondValue;
      // A value that fails to parse makes the interval invalid. With "0.0000", "0.0100" and 0.01,
      // the difference equals the interval and the result is true.
      bool res1 = double.TryParse(firstValueInput,
                                  NumberStyles.Any,
                                  CultureInfo.CurrentCulture,
                                  out firstValue);
      bool res2 = double.TryParse(secondValueInput,
                                  NumberStyles.Any,
                                  CultureInfo.CurrentCulture,
                                  out secondValue);
      if (res1 & res2)
      {
        double result = secondValue - firstValue;
        return (EpsilonEquals(result, intervalValue) || (result > intervalValue));
      }
      return false;
    }

    /// <summary>
    /// Re-evaluated against the current combo text on each read, so typing a template name changes
    /// it immediately.
    /// </summary>
    internal bool TemplateFile { get { return m_WaveformHelper.IsTemplateFile(m_ComboBoxWaveform.Text); } }

    #endregion public functions

    #region Private Functions

    /// <summary>
    /// Rectangle used for the integration bands.
    /// </summary>
    class IntegrationRectangleRenderable : RectangleRenderable
    {
      /// <summary>
      /// constructor
      /// </summary>
      public IntegrationRectangleRenderable()
      {

      }

      protected override void RenderCore(RenderContext rc)
      {
        // After filling the band, the plot area's background grid is drawn again over it, so grid
        // lines stay visible across integration regions.
        base.RenderCore(rc);
        PlotAreaRenderable plotArea = RootPlotArea;
        if (plotArea != null)
        {
          plotArea.BackgroundGrid.Render(rc, plotArea.ScreenRectangle);
        }  
      }
    }

    #endregion Private Functions

  }
}
#pragma warning restore 1591
