// Stand-in for the DDK V2 detector components: BasicDetectorComponent registers the device of a device
// model as a detector of the system's data acquisition; DataAcquisitionComponent binds a check box to
// the activation of one channel (its acquisition steps in the method) and two text boxes to the
// channel's acquisition on and off times in minutes (a user names the check box by its channel).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class BasicDetectorComponent
    {
        public BasicDetectorComponent(IDeviceModel deviceModel, bool addInWizardModeOnly)
        {
            DeviceModel = deviceModel;
            IEditorComponent component = deviceModel.Component;
            Detector = component.SystemComponent.DataAcquisition.Detectors.Add(component.Symbol, addInWizardModeOnly);
        }

        public BasicDetectorComponent(IDeviceModel deviceModel) : this(deviceModel, false) { }

        public IDeviceModel DeviceModel { get; private set; }
        public IDetector Detector { get; private set; }
        public IEditorComponent DeviceComponent { get { return DeviceModel.Component; } }

        /// <summary>A channel of the detector that is not a detection channel: an auxiliary channel of the data acquisition.</summary>
        public IAuxiliaryChannel AddAuxiliaryChannel(Symbols.Client.ISymbol channel)
        {
            return DeviceComponent.SystemComponent.DataAcquisition.Channels.Add(channel, DeviceComponent);
        }
    }

    public class DataAcquisitionComponent
    {
        private readonly TextBox m_AcquisitionOn;
        private readonly TextBox m_AcquisitionOff;
        private readonly CheckBox m_Active;
        private readonly ErrorProvider m_ErrorProvider = new ErrorProvider();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<CheckBox, IChannelEditor> s_Channels = new System.Runtime.CompilerServices.ConditionalWeakTable<CheckBox, IChannelEditor>();
        private bool m_Showing;

        public DataAcquisitionComponent(IEditorComponent component, IChannelDescription channel, TextBox acquisitionOn, TextBox acquisitionOff, CheckBox active)
        {
            m_AcquisitionOn = acquisitionOn;
            m_AcquisitionOff = acquisitionOff;
            m_Active = active;
            ChannelEditor = channel.CreateChannelEditor(component);
            s_Channels.Add(active, ChannelEditor);
            ChannelEditor.ActivatedChanged += (s, e) => Show();
            ChannelEditor.AcquisitionOnEditor.AcquisitionTimeValue.ValueChanged += (s, e) => Show();
            ChannelEditor.AcquisitionOffEditor.AcquisitionTimeValue.ValueChanged += (s, e) => Show();
            m_Active.CheckedChanged += (s, e) => { if (!m_Showing) ChannelEditor.Activated = m_Active.Checked; };
            m_AcquisitionOn.Validating += (s, e) => e.Cancel = !Commit(m_AcquisitionOn, ChannelEditor.AcquisitionOnEditor);
            m_AcquisitionOff.Validating += (s, e) => e.Cancel = !Commit(m_AcquisitionOff, ChannelEditor.AcquisitionOffEditor);
            component.PageEnterEvent += (s, e) => Show();
            component.PageValidationEvent += OnPageValidation;
            ShowConstraintError(ChannelEditor.AcquisitionOnEditor.AcquisitionTimeValue.ConstraintError, m_AcquisitionOn);
            ShowConstraintError(ChannelEditor.AcquisitionOffEditor.AcquisitionTimeValue.ConstraintError, m_AcquisitionOff);
            Show();
        }

        public IChannelEditor ChannelEditor { get; private set; }
        public IChannelEditor Editor { get { return ChannelEditor; } }

        /// <summary>The name of the channel the check box activates; null for another box.</summary>
        public static string ChannelOf(CheckBox box)
        {
            IChannelEditor editor;
            return s_Channels.TryGetValue(box, out editor) ? editor.Name : null;
        }

        /// <summary>A constraint error on a time (set by the value or by the page) shows red on its box.</summary>
        private static void ShowConstraintError(IConstraintError error, TextBox box)
        {
            error.ErrorChanged += (s, e) => box.BackColor = error.HasError ? System.Drawing.Color.MistyRose : System.Drawing.SystemColors.Window;
        }

        private void OnPageValidation(object sender, PageValidationArgs e)
        {
            if (e.Failed || !m_Active.Checked)
                return;
            if (!Commit(m_AcquisitionOn, ChannelEditor.AcquisitionOnEditor))
                e.Fail(m_ErrorProvider.GetError(m_AcquisitionOn), m_AcquisitionOn);
            else if (!Commit(m_AcquisitionOff, ChannelEditor.AcquisitionOffEditor))
                e.Fail(m_ErrorProvider.GetError(m_AcquisitionOff), m_AcquisitionOff);
        }

        /// <summary>Writes the box's time to the step; false (with the box's error set) for a text that is not a time.</summary>
        private bool Commit(TextBox box, IAcquisitionStepEditor stepEditor)
        {
            if (m_Showing || !m_Active.Checked)
                return true;
            string text = box.Text.Trim();
            double minutes;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out minutes)
                && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
            {
                m_ErrorProvider.SetError(box, string.Format("'{0}' is not a time in minutes.", text));
                return false;
            }
            m_ErrorProvider.SetError(box, string.Empty);
            if (stepEditor.AcquisitionTimeValue.Value != minutes)
                stepEditor.AcquisitionTimeValue.Value = minutes;
            return true;
        }

        private void Show()
        {
            m_Showing = true;
            try
            {
                bool active = ChannelEditor.Activated;
                m_Active.Checked = active;
                m_AcquisitionOn.Enabled = m_AcquisitionOff.Enabled = active;
                m_AcquisitionOn.Text = Format(ChannelEditor.AcquisitionOnEditor.AcquisitionTimeValue.Value);
                m_AcquisitionOff.Text = Format(ChannelEditor.AcquisitionOffEditor.AcquisitionTimeValue.Value);
                m_ErrorProvider.SetError(m_AcquisitionOn, string.Empty);
                m_ErrorProvider.SetError(m_AcquisitionOff, string.Empty);
            }
            finally
            {
                m_Showing = false;
            }
        }

        private static string Format(double? minutes)
        {
            return minutes.HasValue ? minutes.Value.ToString("F3", CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
