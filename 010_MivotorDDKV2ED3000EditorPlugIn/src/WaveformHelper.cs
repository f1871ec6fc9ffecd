using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Mivotor.DDK.V2.ED3000.EditorPlugIn.Properties;

// PRQA S 0101 EOF  // Maximum number of defined enumeration constants exceeded
namespace Mivotor.DDK.V2.ED3000.EditorPlugIn;

/// <summary>
///     Define the type of electrode in the ED
/// </summary>
public enum ElectrodeType
{
    /// <summary>
    ///     Silver-Silver Chloride electrode
    /// </summary>
    AgCl,

    /// <summary>
    ///     pH glass electrode
    /// </summary>
    pH,

    /// <summary>
    ///     Palladium Hydrogen electrode
    /// </summary>
    PdH
}

/// <summary>
///     Define turning integration ON and Off
/// </summary>
public enum Integrate
{
    /// <summary>
    ///     OFF
    /// </summary>
    Off,

    /// <summary>
    ///     ON
    /// </summary>
    On
}

/// <summary>
///     Define turning AutoGain function ON and OFF
/// </summary>
public enum Gain
{
    /// <summary>
    ///     OFF
    /// </summary>
    Off,

    /// <summary>
    ///     ON
    /// </summary>
    On
}

/// <summary>
///     Defines whether Waveform steps will ramp or step between potential values
/// </summary>
public enum RampStep
{
    /// <summary>
    ///     Ramp
    /// </summary>
    Ramp,

    /// <summary>
    ///     Step
    /// </summary>
    Step
}

/// <summary>
///     This class is used for reading ED waveform file and writing ED waveform file
/// </summary>
internal class WaveformHelper
{
    /// <summary>
    ///     The waveform file which is modified by the user and to be saved
    /// </summary>
    private EDWaveform m_CurrentWaveform = new();

    /// <summary>
    ///     The selected waveform file.
    ///     It will be first read out from the file and then store with the same name
    /// </summary>
    private string m_SelectedFile;

    /// <summary>
    ///     The waveform file collection, combined from WaveformTemplate and CustomWaveform.
    /// </summary>
    private readonly Collection<string> m_WaveformNames = new();

    /// <summary>
    ///     Waveform template files from <c>RUN</c> directory
    /// </summary>
    private readonly Collection<string> m_WaveformTemplates = new();

    /// <summary>
    ///     The waveform collection combined by two members, EDVoltage and Durations
    /// </summary>
    private readonly List<EDWaveform> m_Waveforms = new();

    /// <summary>
    ///     The waveform file to be save or has been saved
    /// </summary>
    private bool m_IsFielSaved;

    /// <summary>
    ///     Initializes a new instance of the <see cref="WaveformHelper" /> class
    /// </summary>
    /// <param name="runPath">Directory where Run resides</param>
    /// <param name="electrode">Electrode type is 0 or 1</param>
    public WaveformHelper(string runPath, int electrode)
    {
        if (runPath == null)
        {
            throw new ArgumentNullException(nameof(runPath));
        }

        m_RunPath = runPath;
        // The int is cast without a range check: 0 is AgCl, 1 is pH and 2 is PdH. Any other value
        // is kept and treated as a non-pH electrode when filtering.
        m_Electrode = (ElectrodeType)electrode;

        // The custom folder must exist before the name list is built, because GetWaveformFileNames
        // enumerates it and Directory.GetFiles throws on a missing directory. CreateDirectory does
        // nothing if the folder is already there.
        if (Directory.Exists(CustomWaveformsDirectory) == false)
        {
            Directory.CreateDirectory(CustomWaveformsDirectory);
        }

        // Load errors are shown and swallowed, so the helper is still constructed. If the template
        // folder is missing, GetTemplateFiles throws before UpdateWaveformNameList runs, and
        // WaveformNames stays empty, without even the new-file entry.
        try
        {
            GetTemplateFiles();
            UpdateWaveformNameList();
        }

        // PRQA S 2000 36  // Catch all exceptions
        catch (Exception exception)
        {
            MessageBox.Show(exception.Message);
        }
    }

    /// <summary>
    ///     Update the variable which is place to store the waveform name list
    /// </summary>
    public void UpdateWaveformNameList()
    {
        m_WaveformNames.Clear();
        // The new-file entry is always at index 0, followed by template names and then custom
        // names. A name found in both folders is listed twice.
        m_WaveformNames.Add(Resource.NewFile);
        GetWaveformFileNames(m_WaveformNames, WaveformTemplatesDirectory);
        GetWaveformFileNames(m_WaveformNames, CustomWaveformsDirectory);
    }

    /// <summary>
    ///     Read out waveform names from WaveformTemplate directory
    /// </summary>
    private void GetTemplateFiles()
    {
        // This runs only from the constructor and never clears the list. Template names are stored
        // for every electrode type, not filtered like the display list.
        string[] files = Directory.GetFiles(WaveformTemplatesDirectory, "*" + m_FileExtension);
        foreach (string file in files)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            m_WaveformTemplates.Add(name);
        }
    }

    /// <summary>
    ///     Append the waveform names from the specific directory into string collection
    /// </summary>
    /// <param name="collection">input collection to be appended</param>
    /// <param name="path">directory where the waveform file resides</param>
    private void GetWaveformFileNames(Collection<string> collection, string path)
    {
        string[] files = Directory.GetFiles(path, "*" + m_FileExtension);
        foreach (string file in files)
        {
            string name = Path.GetFileNameWithoutExtension(file);

            // AgCl and PdH use same set of waveform
            if (name.Contains(ElectrodeType.pH.ToString()))
            {
                // The match is case-sensitive, and "PdH" does not contain "pH". Files with "pH" in
                // the name are listed only for the pH electrode; all other files are listed only
                // for AgCl, PdH or any other value.
                if (m_Electrode == ElectrodeType.pH)
                {
                    collection.Add(name);
                }
            }
            else
            {
                if (m_Electrode != ElectrodeType.pH)
                {
                    collection.Add(name);
                }
            }
        }
    }

    /// <summary>
    ///     Gets the waveform name collection
    /// </summary>
    public Collection<string> WaveformNames => m_WaveformNames;

    /// <summary>
    ///     Check if selection is template file
    /// </summary>
    /// <param name="waveformName"> the selected waveform file </param>
    /// <returns> if find out templates in the list, return true </returns>
    public bool IsTemplateFile(string waveformName)
    {
        return m_WaveformTemplates.Contains(waveformName);
    }

    /// <summary>
    ///     Gets waveform collection
    /// </summary>
    public List<EDWaveform> Waveforms => m_Waveforms;

    /// <summary>
    ///     Gets or sets the selected waveform name
    /// </summary>
    public string SelectedWaveformName
    {
        get => m_SelectedFile;
        set
        {
            // A null value is ignored, and selecting the current name again does not reload the
            // file. The name is assigned before reading, so if ReadWaveformFile throws, the new
            // name remains selected.
            if (value != null)
            {
                if (m_SelectedFile != value)
                {
                    m_SelectedFile = value;
                    ReadWaveformFile(ReadFilePath);
                }
            }
        }
    }

    /// <summary>
    ///     Gets the file will be read out when selected item changes
    /// </summary>
    private string ReadFilePath
    {
        get
        {
            // A custom file shadows a template of the same name. Plain concatenation works because
            // both directory properties end in a backslash.
            string customFile = CustomWaveformsDirectory + SelectedWaveformName + m_FileExtension;
            if (File.Exists(customFile))
            {
                return customFile;
            }

            else
            {
                return WaveformTemplatesDirectory + SelectedWaveformName + m_FileExtension;
            }
        }
    }

    /// <summary>
    ///     Gets the file will be written when save button is clicked.
    /// </summary>
    private string WriteFilePath => CustomWaveformsDirectory + SelectedWaveformName + m_FileExtension;

    /// <summary>
    ///     Gets or sets a value indicating whether the waveform file has been saved
    /// </summary>
    public bool IsFileSaved
    {
        get => m_IsFielSaved;
        set => m_IsFielSaved = value;
    }

    /// <summary>
    ///     Gets or sets the current waveform file which is going to display on plot area
    /// </summary>
    public EDWaveform CurrentWaveform
    {
        get => m_CurrentWaveform;
        set => m_CurrentWaveform = value;
    }

    /// <summary>
    ///     Gets the description of a waveform file
    /// </summary>
    public string Description => m_CurrentWaveform.Description;

    /// <summary>
    ///     Gets or sets the type of electrode
    /// </summary>
    public ElectrodeType Electrode
    {
        get => m_Electrode;
        set => m_Electrode = value;
    }

    /// <summary>
    ///     Get waveform from file, set it as accessible information
    /// </summary>
    /// <returns> EDWaveform, defined in ED3000 </returns>
    public EDWaveform GetWaveformData()
    {
        return ReadWaveformFile(ReadFilePath);
    }

    /// <summary>
    ///     Re-calculate the voltage according to the offset calculated,
    ///     with definition of maximum and minimum allowed potential
    /// </summary>
    public void RecalculateVoltage()
    {
        foreach (WaveformStep currentWaveformCoordinate in CurrentWaveform.Coordinates)
        {
            // The offset is subtracted and the result is clamped to the allowed range. For
            // example, an offset of 0.5 turns -1.8 V into -2.3 V, which is clamped to -2.039 V.
            // Each call shifts the voltages again, and clamped values cannot be restored by
            // shifting back.
            currentWaveformCoordinate.Voltage -= m_Offset;

            if (currentWaveformCoordinate.Voltage < m_MinimumAllowedPotential)
            {
                currentWaveformCoordinate.Voltage = m_MinimumAllowedPotential;
            }

            if (currentWaveformCoordinate.Voltage > m_MaximumAllowedPotential)
            {
                currentWaveformCoordinate.Voltage = m_MaximumAllowedPotential;
            }
        }

        // The shared collection entry is replaced only when the list holds exactly one waveform.
        if (1 == Waveforms.Count)
        {
            Waveforms[0] = CurrentWaveform;
        }
    }

    /// <summary>
    ///     Path for the waveform name provided
    /// </summary>
    /// <param name="waveformName"> the selected waveform file </param>
    /// <returns> the corresponding waveform path for the output of the file </returns>
    public string GetCustomWaveformPath(string waveformName)
    {
        return CustomWaveformsDirectory + waveformName + m_FileExtension;
    }

    /// <summary>
    ///     Store the waveform with the same name and description
    /// </summary>
    /// <returns>true, if successful</returns>
    public bool SaveEDWaveform()
    {
        try
        {
            using FileStream writer = new(WriteFilePath, FileMode.Create);
            DataContractSerializer serializer = new(typeof(EDWaveform));
            serializer.WriteObject(writer, m_CurrentWaveform);
        }
        catch (SerializationException ex)
        {
            MessageBox.Show(ex.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK,
                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            return false;
        }
        catch (ArgumentException ex)
        {
            MessageBox.Show(ex.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK,
                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            return false;
        }
        catch (Exception ex)
        {
            // Other failures, such as access or I/O errors, get the extra hint that the file may
            // be read-only or in use.
            MessageBox.Show(ex.Message + " \n" + Resource.FileCannotModified,
                Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1, 0);
            return false;
        }

        return true;
    }

    /// <summary>
    ///     Read waveform file and write to member variables
    /// </summary>
    /// <param name="fileName"> if waveform file is not empty, write the corresponding file
    ///     to member variables m_CurrentWaveform</param>
    private EDWaveform ReadWaveformFile(string fileName)
    {
        try
        {
            // If the file does not exist, the previous m_CurrentWaveform is returned unchanged and
            // no message is shown.
            if (File.Exists(fileName))
            {
                using FileStream reader = new(fileName, FileMode.Open, FileAccess.Read);
                DataContractSerializer serializer = new(typeof(EDWaveform));
                m_CurrentWaveform = serializer.ReadObject(reader) as EDWaveform;
            }

            return m_CurrentWaveform;
        }
        catch (SerializationException ex)
        {
            MessageBox.Show(ex.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK,
                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            // The error is shown and then rethrown, so the caller also sees the failure;
            // m_CurrentWaveform is not replaced.
            throw;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK,
                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            throw;
        }
    }

    // Only use for template waveforms -2.039 to 2.039 for DxL
    public readonly double m_MinimumAllowedPotential = -2.039;
    /// <summary>
    /// The allowed range is symmetric, from -2.039 V to 2.039 V, and RecalculateVoltage clamps to
    /// it.
    /// </summary>
    public readonly double m_MaximumAllowedPotential = 2.039;

    // Offset to shift ED3000 Waveforms to suit AgCl, PdH, and pH electrodes
    public double m_Offset;
    /// <summary>
    /// This is used both as the "*.wfm" search pattern and as the suffix when building file paths.
    /// </summary>
    private static readonly string m_FileExtension = ".wfm";

    private ElectrodeType m_Electrode;

    /// <summary>
    ///     Path to Custom Waveforms Folder
    /// </summary>
    private static string CustomWaveformsDirectory => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Mivotor\\Torrerix\\Waveforms\\");

    /// <summary>
    ///     Path to WaveformTemplates folder
    /// </summary>
    private string WaveformTemplatesDirectory => Path.Combine(m_RunPath, "WaveformTemplates\\");

    private readonly string m_RunPath;
}
