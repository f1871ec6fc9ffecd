// Stand-in for the DDK's GC ramp editor (GcRampComponent) and the GC pages built on it (GradientPage,
// GcOvenPage): per ramp description the user picks one of the supported ramp modes; a constant mode writes
// the nominal property as one step at the start of the method, a ramp mode writes the start value and one
// timed step per segment (time, value), "disabled" switches the control property off, the current-settings
// modes write nothing. The chosen mode's value goes into the mode property where the description has one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents
{
    public class GcRampComponent : UserControl
    {
        private readonly FlowLayoutPanel m_Panel;
        private readonly Label m_Warning;
        private readonly List<RampEditor> m_Editors = new List<RampEditor>();
        private IEditorComponent m_Component;
        private ICollection<GcRampDescription> m_Descriptions;
        private bool m_Active = true;

        public GcRampComponent()
        {
            m_Warning = new Label { Name = "m_Warning", AutoSize = true, ForeColor = Color.DarkRed, Visible = false, Dock = DockStyle.Top };
            m_Panel = new FlowLayoutPanel { Name = "m_RampPanel", Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            Controls.Add(m_Panel);
            Controls.Add(m_Warning);
        }

        public IEditorComponent Component { get { return m_Component; } }
        /// <summary>One editor per description: the mode box, the start value and the segment grid.</summary>
        public IList<RampEditor> Editors { get { return m_Editors; } }

        public void Initialize(IEditorComponent component)
        {
            Initialize(component, m_Descriptions);
        }

        public void Initialize(IEditorComponent component, ICollection<GcRampDescription> descriptions)
        {
            m_Component = component;
            UpdateGcRampDescriptions(descriptions);
        }

        /// <summary>Shows editors for these descriptions (none for null), reading their steps from the method.</summary>
        public void UpdateGcRampDescriptions(ICollection<GcRampDescription> descriptions)
        {
            m_Descriptions = descriptions;
            m_Panel.Controls.Clear();
            m_Editors.Clear();
            if (descriptions == null || m_Component == null)
                return;
            foreach (GcRampDescription description in descriptions)
            {
                var editor = new RampEditor(this, description);
                m_Editors.Add(editor);
                m_Panel.Controls.Add(editor);
            }
            Activate(m_Active);
        }

        /// <summary>Active: the editors can be used and their steps are in the method; inactive: disabled and the steps removed.</summary>
        public void Activate(bool active)
        {
            m_Active = active;
            m_Panel.Enabled = active;
            foreach (RampEditor editor in m_Editors)
            {
                if (active)
                    editor.WriteSteps();
                else
                    editor.RemoveSteps();
            }
        }

        public void SetWarningMessage(string message)
        {
            m_Warning.Text = message ?? string.Empty;
            m_Warning.Visible = !string.IsNullOrEmpty(message);
        }

        internal bool IsActive { get { return m_Active; } }
    }

    /// <summary>The editor of one ramp description.</summary>
    public class RampEditor : Panel
    {
        private readonly GcRampComponent m_Owner;
        private readonly List<ISymbolStep> m_Steps = new List<ISymbolStep>();
        private bool m_Loading;

        internal RampEditor(GcRampComponent owner, GcRampDescription description)
        {
            m_Owner = owner;
            Description = description;
            Width = 420;
            Height = 190;
            string name = description.Name;
            var title = new Label { Text = name, AutoSize = true, Location = new Point(3, 6), Font = new Font(Font, FontStyle.Bold) };
            ModeBox = new ComboBox { Name = "rampMode_" + name, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(140, 3), Width = 250 };
            foreach (GcRampMode mode in description.SupportedRampModes)
                ModeBox.Items.Add(mode);
            var startLabel = new Label { Text = "Start value" + UnitText, AutoSize = true, Location = new Point(3, 36) };
            StartBox = new TextBox { Name = "rampStart_" + name, Location = new Point(140, 33), Width = 100 };
            Segments = new DataGridView { Name = "rampSegments_" + name, Location = new Point(3, 63), Size = new Size(387, 120), AllowUserToAddRows = true, RowHeadersVisible = false };
            Segments.Columns.Add("Time", "Time [min]");
            Segments.Columns.Add("Value", "Value" + UnitText);
            Segments.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Controls.AddRange(new Control[] { title, ModeBox, startLabel, StartBox, Segments });

            ReadSteps();
            ModeBox.SelectedIndexChanged += (s, e) => { ShowMode(); if (!m_Loading) WriteSteps(); };
            StartBox.TextChanged += (s, e) => WriteSteps();
            Segments.CellValueChanged += (s, e) => WriteSteps();
            Segments.RowsAdded += (s, e) => WriteSteps();
            Segments.RowsRemoved += (s, e) => WriteSteps();
        }

        public GcRampDescription Description { get; private set; }
        public ComboBox ModeBox { get; private set; }
        public TextBox StartBox { get; private set; }
        public DataGridView Segments { get; private set; }
        public GcRampMode SelectedMode { get { return ModeBox.SelectedItem as GcRampMode; } }

        private string UnitText
        {
            get
            {
                string unit = Description.NominalProperty == null ? null : Description.NominalProperty.DataType.Unit;
                return string.IsNullOrEmpty(unit) ? string.Empty : " [" + unit + "]";
            }
        }

        private IEditMethod EditMethod { get { return m_Owner.Component.EditMethod; } }

        /// <summary>Replaces the steps this editor wrote by those of the chosen mode and values.</summary>
        public void WriteSteps()
        {
            // A grid emptied while the page is disposed (after the session closed) is no edit.
            if (m_Loading || !m_Owner.IsActive || Disposing)
                return;
            RemoveSteps();
            GcRampMode mode = SelectedMode;
            if (mode == null)
                return;
            GcRampDescription d = Description;
            double start;
            bool hasStart = mode.HasValue && d.NominalProperty != null && TryParse(StartBox.Text, out start);
            double? modeValue = mode.ModeValue ?? d.SupportedRampModes.Where(m => m != mode).Select(m => m.ModeOffValue).FirstOrDefault(v => v != null);
            if (d.ModeProperty != null && modeValue != null && (hasStart || mode.Type == RampTypes.Reference))
                AddStep(d.ModeProperty, modeValue.Value, null);
            if (mode.Type == RampTypes.Disabled && d.ControlProperty != null)
                AddStep(d.ControlProperty, 0, null);
            // A value mode writes nothing until its start value is entered.
            if (hasStart && TryParse(StartBox.Text, out start))
            {
                // The control property once: another control (a check box, the other ramp) may have switched it on.
                if (d.ControlProperty != null && !HasInitialStep(d.ControlProperty, 1))
                    AddStep(d.ControlProperty, 1, null);
                AddStep(d.NominalProperty, start, null);
                if (mode.HasSegments)
                {
                    foreach (DataGridViewRow row in Segments.Rows)
                    {
                        double time, value;
                        if (!row.IsNewRow && TryParse(Convert.ToString(row.Cells[0].Value), out time) && TryParse(Convert.ToString(row.Cells[1].Value), out value))
                            AddStep(d.NominalProperty, value, time);
                    }
                }
            }
            EditMethod.SetModified();
        }

        public void RemoveSteps()
        {
            foreach (ISymbolStep step in m_Steps)
                if (!step.Removed)
                    step.Remove();
            m_Steps.Clear();
        }

        private bool HasInitialStep(INumericProperty property, double value)
        {
            ITimeStep initial = EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Initial, false);
            return initial != null && initial.SymbolSteps.OfType<IPropertyStep>().Any(s => !s.Removed && s.Symbol == property && s.ValueExpression.ValueAsConstantDouble == value);
        }

        private void AddStep(INumericProperty property, double value, double? minutes)
        {
            var step = (IPropertyStep)EditMethod.CreateStep(property, m_Owner.Component);
            step.ValueExpression.ValueAsConstantDouble = value;
            ITimeStep timeStep = minutes == null
                ? EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Initial, true)
                : EditMethod.GetOrCreateTimeStep(MethodTime.FromMinutes(minutes.Value));
            timeStep.SymbolSteps.Add(step);
            m_Steps.Add(step);
        }

        /// <summary>Reads the description's steps from the method and picks the mode they mean.</summary>
        private void ReadSteps()
        {
            m_Loading = true;
            GcRampDescription d = Description;
            ITimeStep initial = EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Initial, false);
            double? start = null, control = null, modeValue = null;
            ISymbolStep controlStep = null;
            var segments = new List<KeyValuePair<double, double>>();
            foreach (ITimeStep timeStep in EditMethod.Stages.GetAllTimeSteps())
            {
                bool isInitial = initial != null && timeStep.Stage != null && initial.Stage != null && timeStep.Stage.Name == initial.Stage.Name;
                foreach (IPropertyStep step in timeStep.SymbolSteps.OfType<IPropertyStep>().Where(s => !s.Removed))
                {
                    double? value = step.ValueExpression.ValueAsConstantDouble;
                    if (value == null)
                        continue;
                    if (step.Symbol == d.NominalProperty)
                    {
                        if (isInitial)
                            start = value;
                        else
                            segments.Add(new KeyValuePair<double, double>(timeStep.Time.Minutes, value.Value));
                    }
                    else if (step.Symbol == d.ControlProperty && isInitial)
                    {
                        control = value;
                        controlStep = step;
                        continue;
                    }
                    else if (step.Symbol == d.ModeProperty && isInitial)
                        modeValue = value;
                    else
                        continue;
                    m_Steps.Add(step);
                }
            }
            // The control property is this editor's only with its value or switched off (disabled mode); switched on
            // alone it belongs to another control (e.g. the carrier check box).
            if (controlStep != null && (start != null || control == 0))
                m_Steps.Add(controlStep);
            GcRampMode mode = null;
            if (segments.Count > 0)
                mode = d.SupportedRampModes.FirstOrDefault(m => m.HasSegments && (modeValue == null || m.ModeValue == null || m.ModeValue == modeValue));
            if (mode == null && start != null)
                mode = d.SupportedRampModes.FirstOrDefault(m => m.IsConstant && (modeValue == null || m.ModeValue == null || m.ModeValue == modeValue))
                    ?? d.SupportedRampModes.FirstOrDefault(m => m.HasValue);
            if (mode == null && modeValue != null)
                mode = d.SupportedRampModes.FirstOrDefault(m => m.Type == RampTypes.Reference && m.ModeValue == modeValue);
            if (mode == null && control == 0)
                mode = d.FindMode(RampTypes.Disabled);
            if (mode == null && d.DefaultWizardRampType != null && IsNewMethod(EditMethod.Mode))
                mode = d.FindMode(d.DefaultWizardRampType.Value);
            if (mode == null)
                mode = d.SupportedRampModes.FirstOrDefault(m => !m.HasValue && m.Type != RampTypes.Disabled && m.Type != RampTypes.Reference)
                    ?? d.SupportedRampModes.FirstOrDefault();
            StartBox.Text = start == null ? string.Empty : Format(start.Value);
            foreach (var segment in segments.OrderBy(s => s.Key))
                Segments.Rows.Add(Format(segment.Key), Format(segment.Value));
            ModeBox.SelectedItem = mode;
            ShowMode();
            m_Loading = false;
        }

        private void ShowMode()
        {
            GcRampMode mode = SelectedMode;
            StartBox.Enabled = mode != null && mode.HasValue;
            Segments.Visible = mode != null && mode.HasSegments;
        }

        private static bool IsNewMethod(EditMode mode)
        {
            return mode == EditMode.Wizard || mode == EditMode.Create || mode == EditMode.CreateBlank
                || mode == EditMode.MethodCreation || mode == EditMode.SettingsWizard;
        }

        private static bool TryParse(string text, out double value)
        {
            text = (text ?? string.Empty).Trim();
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static string Format(double value)
        {
            return value.ToString("0.###", CultureInfo.CurrentCulture);
        }
    }

    /// <summary>A page holding one ramp editor for a device (an inlet's temperature, an aux module's
    /// pressure or temperature). Built hidden for the wizard when a selection page decides (hiddenUntilShown).</summary>
    public class GradientPage : UserControl, IInitPage, IGcPage
    {
        private readonly IDevice m_Device;
        private readonly GcRampDescription m_Description;
        private readonly bool m_HiddenUntilShown;
        private readonly GcRampComponent m_RampComponent;
        private IPage m_Page;
        private bool m_ShowInWizard;

        public GradientPage(IDevice device, GcRampDescription description, bool hiddenUntilShown)
        {
            m_Device = device;
            m_Description = description;
            m_HiddenUntilShown = hiddenUntilShown;
            m_RampComponent = new GcRampComponent { Dock = DockStyle.Fill, Name = "m_RampComponent" };
            Controls.Add(m_RampComponent);
            Size = new Size(460, 260);
        }

        public GcRampComponent RampComponent { get { return m_RampComponent; } }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_RampComponent.Initialize(page.Component, new List<GcRampDescription> { m_Description });
            if (m_HiddenUntilShown && (editMethod.Mode == EditMode.Wizard || editMethod.Mode == EditMode.SettingsWizard))
                page.Visible = m_ShowInWizard;
        }

        public IDevice Device { get { return m_Device; } }
        public string DeviceName { get { return m_Device == null ? string.Empty : m_Device.Name; } }
        public int? GcSide { get { return GcPageHelper.GetGcSideAttributeValue(m_Device); } }

        public bool PageEnabled
        {
            set
            {
                if (m_Page != null)
                    m_Page.Enabled = value;
            }
        }

        public bool ShowPageInWizard
        {
            set
            {
                m_ShowInWizard = value;
                if (m_Page != null)
                    m_Page.Visible = value;
            }
        }
    }

    /// <summary>The GC oven's temperature program: the device's default temperature ramp description.</summary>
    public class GcOvenPage : UserControl, IInitPage, IGcPage
    {
        private readonly IDevice m_Device;
        private readonly GcRampComponent m_RampComponent;
        private IPage m_Page;

        public GcOvenPage(IDevice device)
        {
            m_Device = device;
            m_RampComponent = new GcRampComponent { Dock = DockStyle.Fill, Name = "m_OvenRamp" };
            Controls.Add(m_RampComponent);
            Size = new Size(460, 260);
        }

        public GcRampComponent RampComponent { get { return m_RampComponent; } }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            GcRampDescription description = GcRampDescription.DefaultTemperatureRampOf(m_Device)
                ?? GcRampDescription.CreateDefaultTemperatureRampDescription(m_Device);
            m_RampComponent.Initialize(page.Component, new List<GcRampDescription> { description });
        }

        public IDevice Device { get { return m_Device; } }
        public string DeviceName { get { return m_Device == null ? string.Empty : m_Device.Name; } }
        public int? GcSide { get { return null; } }

        public bool PageEnabled
        {
            set
            {
                if (m_Page != null)
                    m_Page.Enabled = value;
            }
        }

        public bool ShowPageInWizard
        {
            set
            {
                if (m_Page != null)
                    m_Page.Visible = value;
            }
        }
    }
}
