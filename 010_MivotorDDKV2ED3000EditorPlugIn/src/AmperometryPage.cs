#region Namespaces

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.ED3000.EditorPlugIn.Properties;
using Mivotor.DDK.V2.Helpers;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

#endregion Namespaces

namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
    /// <summary>
    /// The amperometry options: selects a waveform for the detector's electrode (templates beside
    /// the plug-in, custom waveforms of the waveform editor) and writes it at a retention time as
    /// Waveform command steps, one per waveform step (Potential in volts, Time in seconds).
    /// </summary>
    public class AmperometryPage : UserControl, IInitPage
    {
        #region Private Members

        private const string m_CommandWaveform = "Waveform";
        private const string m_ParameterPotential = "Potential";
        private const string m_ParameterTime = "Time";
        private const string m_PropertyElectrode = "Electrode";

        private readonly IDetector m_Detector;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private WaveformHelper m_WaveformHelper;

        private GroupBox m_WaveformGroup;
        private Label m_LabelSelect;
        private ComboBox m_ComboBoxWaveform;
        private Button m_ButtonEditor;
        private Label m_LabelRetention;
        private TextBox m_TextBoxRetention;
        private Label m_LabelElectrode;
        private Label m_LabelElectrodeValue;
        private Label m_LabelPotential;
        private Button m_ButtonAdd;
        private Button m_ButtonRemove;
        private ListBox m_ListWaveforms;
        private Label m_LabelMessage;

        #endregion

        #region Constructors

        public AmperometryPage()
        {
            InitializeComponent();
        }

        public AmperometryPage(IDetector detector) : this()
        {
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }
            m_Detector = detector;
        }

        #endregion

        #region Initialization

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;
            (page as IPageHelpSupport).TopicId = HelpTopicId.ED3000WaveformEditor;

            // Templates are looked for in WaveformTemplates beside the plug-in.
            string runPath = Path.GetDirectoryName(typeof(AmperometryPage).Assembly.Location);
            m_WaveformHelper = new WaveformHelper(runPath, (int)Electrode);
            // The Pd-H shift of the waveforms AgCl and PdH share (the editor applies it for PdH): the
            // second step is -0.05 V against Ag/AgCl and 0.05 V against Pd-H (Resource.Step1ErrorMessage).
            m_WaveformHelper.m_Offset = -0.1;
            m_LabelElectrodeValue.Text = Electrode.ToString();

            var potential = WaveformCommand == null ? null : WaveformCommand.Children[m_ParameterPotential] as INumericParameter;
            if (potential != null)
            {
                m_LabelPotential.Text = string.Format(CultureInfo.CurrentCulture, "{0}: {1} {4}, {2}: {3} {4}", Resource.LowerLimit,
                    potential.DataType.Range.Minimum, Resource.UpperLimit, potential.DataType.Range.Maximum, Resource.Volts);
            }
            FillWaveformList();

            m_ButtonEditor.Click += OnEditorClick;
            m_ButtonAdd.Click += (s, e) => AddWaveform();
            m_ButtonRemove.Click += (s, e) => RemoveWaveform();
        }

        #endregion

        #region Properties

        /// <summary>The detector's electrode: the value of its Electrode property (AgCl when it has none).</summary>
        private ElectrodeType Electrode
        {
            get
            {
                var electrode = m_Page.Component.Symbol.Children[m_PropertyElectrode] as INumericProperty;
                if (electrode == null || !electrode.Value.HasValue)
                {
                    return ElectrodeType.AgCl;
                }
                var named = electrode.DataType.DiscreteValues.FirstOrDefault(v => v.Value == electrode.Value.Value);
                ElectrodeType type;
                return named.Key != null && Enum.TryParse(named.Key, out type) ? type : (ElectrodeType)(int)electrode.Value.Value;
            }
        }

        private ISymbol WaveformCommand
        {
            get { return m_Page.Component.Symbol.Children[m_CommandWaveform]; }
        }

        #endregion

        #region Waveforms

        private void FillWaveformList()
        {
            string selected = m_ComboBoxWaveform.Text;
            m_ComboBoxWaveform.Items.Clear();
            foreach (string name in m_WaveformHelper.WaveformNames.Where(name => name != Resource.NewFile))
            {
                m_ComboBoxWaveform.Items.Add(name);
            }
            if (m_ComboBoxWaveform.Items.Contains(selected))
            {
                m_ComboBoxWaveform.SelectedItem = selected;
            }
            else if (m_ComboBoxWaveform.Items.Count > 0)
            {
                m_ComboBoxWaveform.SelectedIndex = 0;
            }
        }

        private void OnEditorClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(m_ComboBoxWaveform.Text))
            {
                m_WaveformHelper.SelectedWaveformName = m_ComboBoxWaveform.Text;
            }
            using (var editor = new WaveformEditor(m_WaveformHelper, m_Page.Component.Symbol, false))
            {
                editor.ShowDialog(this);
            }
            m_WaveformHelper.UpdateWaveformNameList();
            FillWaveformList();
        }

        /// <summary>
        /// Writes the selected waveform at the retention time as Waveform command steps. Returns
        /// the message why it is refused, or null (the message is also shown on the page).
        /// </summary>
        public string AddWaveform()
        {
            string error = null;
            double retention;
            if (!m_Detector.Selected)
            {
                error = Resource.NoEDDetector;
            }
            else if (!DDKHelper.GetNumericValue(m_TextBoxRetention.Text, out retention) || retention < 0)
            {
                error = Resource.OutRangErrorMessage;
            }
            else if (m_WaveformHelper.Waveforms.Any(w => DDKHelper.CompareNumericalStringValues(w.RetentionTime, m_TextBoxRetention.Text) == 0))
            {
                error = string.Format(CultureInfo.CurrentCulture, Resource.DuplicateRetention, m_TextBoxRetention.Text);
            }
            else if (retention > m_EditMethod.Queries.GetMethodRunTime().To.Minutes)
            {
                error = Resource.OutRangErrorMessage;
            }
            else
            {
                m_WaveformHelper.SelectedWaveformName = m_ComboBoxWaveform.Text;
                EDWaveform waveform = m_WaveformHelper.GetWaveformData();
                if (waveform.Electrode != Electrode && (waveform.Electrode == ElectrodeType.pH || Electrode == ElectrodeType.pH))
                {
                    error = Resource.EletrodeTypeError;
                }
                else
                {
                    WriteWaveform(waveform, retention);
                    m_WaveformHelper.Waveforms.Add(new EDWaveform(m_ComboBoxWaveform.Text) { RetentionTime = m_TextBoxRetention.Text, Electrode = waveform.Electrode });
                    m_WaveformHelper.Waveforms.Sort(EDWaveform.CompareRetention);
                    ShowWaveforms();
                }
            }
            m_LabelMessage.Text = error ?? string.Empty;
            return error;
        }

        private void WriteWaveform(EDWaveform waveform, double retention)
        {
            ITimeStep timeStep = m_EditMethod.GetOrCreateTimeStep(MethodTime.FromMinutes(retention));
            foreach (WaveformStep step in waveform.Coordinates)
            {
                var commandStep = (ICommandStep)m_Page.Component.CreateStep(WaveformCommand);
                foreach (ICommandStepParameter parameter in commandStep.Parameters)
                {
                    if (parameter.Symbol.Name == m_ParameterPotential)
                    {
                        parameter.ValueExpression.ValueAsConstantDouble = step.Voltage;
                    }
                    else if (parameter.Symbol.Name == m_ParameterTime)
                    {
                        parameter.ValueExpression.ValueAsConstantDouble = step.Time;
                    }
                }
                timeStep.SymbolSteps.Add(commandStep);
            }
            m_EditMethod.SetModified();
        }

        /// <summary>Removes the selected waveform with its Waveform steps at its retention.</summary>
        private void RemoveWaveform()
        {
            int index = m_ListWaveforms.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            EDWaveform waveform = m_WaveformHelper.Waveforms[index];
            double retention;
            DDKHelper.GetNumericValue(waveform.RetentionTime, out retention);
            ITimeStep timeStep = m_EditMethod.GetOrCreateTimeStep(MethodTime.FromMinutes(retention));
            foreach (ISymbolStep step in timeStep.SymbolSteps.Where(s => s.Symbol == WaveformCommand).ToList())
            {
                step.Remove();
            }
            m_WaveformHelper.Waveforms.RemoveAt(index);
            ShowWaveforms();
        }

        private void ShowWaveforms()
        {
            m_ListWaveforms.Items.Clear();
            foreach (EDWaveform waveform in m_WaveformHelper.Waveforms)
            {
                m_ListWaveforms.Items.Add(string.Format(CultureInfo.CurrentCulture, "{0} {1} min: {2}", Resource.Retention, waveform.RetentionTime, waveform.FileName));
            }
        }

        #endregion

        #region Layout

        private void InitializeComponent()
        {
            m_WaveformGroup = new GroupBox { Name = "m_WaveformGroup", Text = Resource.WaveformSelector, Location = new Point(8, 8), Size = new Size(480, 300) };
            m_LabelSelect = new Label { Name = "m_LabelSelect", Text = Resource.SelectWaveform + ":", Location = new Point(10, 24), Size = new Size(150, 17) };
            m_ComboBoxWaveform = new ComboBox { Name = "m_ComboBoxWaveform", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(165, 21), Size = new Size(180, 21) };
            m_ButtonEditor = new Button { Name = "m_ButtonEditor", Text = Resource.Waveform + "...", Location = new Point(355, 20), Size = new Size(110, 23) };
            m_LabelRetention = new Label { Name = "m_LabelRetention", Text = Resource.Retention + "[min]", Location = new Point(10, 54), Size = new Size(150, 17) };
            m_TextBoxRetention = new TextBox { Name = "m_TextBoxRetention", Text = "0", Location = new Point(165, 51), Size = new Size(80, 21) };
            m_ButtonAdd = new Button { Name = "m_ButtonAdd", Text = "&Add", Location = new Point(355, 50), Size = new Size(110, 23) };
            m_LabelElectrode = new Label { Name = "m_LabelElectrode", Text = Resource.Electrode.Replace("&", string.Empty), Location = new Point(10, 84), Size = new Size(150, 17) };
            m_LabelElectrodeValue = new Label { Name = "m_LabelElectrodeValue", Location = new Point(165, 84), Size = new Size(180, 17) };
            m_LabelPotential = new Label { Name = "m_LabelPotential", Location = new Point(10, 108), Size = new Size(455, 17) };
            m_ListWaveforms = new ListBox { Name = "m_ListWaveforms", Location = new Point(10, 132), Size = new Size(335, 120) };
            m_ButtonRemove = new Button { Name = "m_ButtonRemove", Text = Resource.Delete, Location = new Point(355, 132), Size = new Size(110, 23) };
            m_LabelMessage = new Label { Name = "m_LabelMessage", ForeColor = Color.Firebrick, Location = new Point(10, 260), Size = new Size(455, 34) };
            m_WaveformGroup.Controls.AddRange(new Control[] { m_LabelSelect, m_ComboBoxWaveform, m_ButtonEditor, m_LabelRetention, m_TextBoxRetention,
                m_ButtonAdd, m_LabelElectrode, m_LabelElectrodeValue, m_LabelPotential, m_ListWaveforms, m_ButtonRemove, m_LabelMessage });
            Controls.Add(m_WaveformGroup);
            Name = "AmperometryPage";
            Size = new Size(500, 320);
        }

        #endregion
    }
}
