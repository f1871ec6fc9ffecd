// Stand-in for the DDK's shared advanced controls (namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls):
// symbol-bound controls made in code (a label and a box bound to a property, a check box switching a
// property with the controls it enables, radio buttons, legal-value lists, data acquisition). Each binds
// to the method when its page initialises it (IInitPage): the value the method holds is shown, what the
// user enters becomes the property's step (through the Components controllers).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls
{
    /// <summary>Common layout: a row (head label or check box, then the boxes) and, indented below it,
    /// the controls this one enables.</summary>
    public abstract class AdvancedControlBase : UserControl, IInitPage, ISupportEditorComponent
    {
        private readonly FlowLayoutPanel m_Outer;
        private readonly List<KeyValuePair<Condition, List<Control>>> m_Conditions = new List<KeyValuePair<Condition, List<Control>>>();

        protected AdvancedControlBase(ISymbol device, string name)
        {
            Device = device;
            Name = name;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_Outer = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };
            Row = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };
            ChildPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(20, 0, 0, 0) };
            m_Outer.Controls.Add(Row);
            m_Outer.Controls.Add(ChildPanel);
            Controls.Add(m_Outer);
        }

        public ISymbol Device { get; private set; }
        public IPage Page { get; private set; }
        /// <summary>The control's component (of its property); the page's until the page initialised the control.</summary>
        public virtual IEditorComponent EditorComponent { get { return m_PageComponent; } }
        private IEditorComponent m_PageComponent;
        /// <summary>The control the layout manager aligns (a label or a check box); may be null.</summary>
        public Control Head { get; protected set; }
        protected FlowLayoutPanel Row { get; private set; }
        protected FlowLayoutPanel ChildPanel { get; private set; }

        /// <summary>The value that decides the conditions (the property's value in the method, else the driver's).</summary>
        protected virtual double? ConditionValue { get { return null; } }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            Page = page;
            m_PageComponent = page.Component;
            Bind(page.Component);
            UpdateConditions();
        }

        protected abstract void Bind(IEditorComponent component);

        /// <summary>Adds a control below this one (enabled with it).</summary>
        public void AddControl(Control control)
        {
            ChildPanel.Controls.Add(control);
            UpdateConditions();
        }

        /// <summary>Inserts a control at this position of the control's parts (0 = the row).</summary>
        public void InsertControl(Control control, int index)
        {
            m_Outer.Controls.Add(control);
            m_Outer.Controls.SetChildIndex(control, Math.Min(index, m_Outer.Controls.Count - 1));
            UpdateConditions();
        }

        /// <summary>Controls for the condition's definitions, added below (or to the container given) and
        /// enabled while the condition holds for the value.</summary>
        public void AddEnableCondition(Condition condition, Control container)
        {
            var controls = AdvancedControlFactory.TryCreate(condition.Definitions, Device);
            AdvancedControlBase target = container as AdvancedControlBase;
            foreach (Control control in controls)
            {
                if (target != null)
                    target.ChildPanel.Controls.Add(control);
                else if (container != null)
                    container.Controls.Add(control);
                else
                    ChildPanel.Controls.Add(control);
                if (Page != null)
                    InitializeLate(control);
            }
            m_Conditions.Add(new KeyValuePair<Condition, List<Control>>(condition, controls));
            UpdateConditions();
        }

        public void AddEnableCondition(Condition condition)
        {
            AddEnableCondition(condition, this);
        }

        /// <summary>Enables the controls of the conditions that hold, disables the others.</summary>
        protected void UpdateConditions()
        {
            double? value = ConditionValue;
            foreach (var pair in m_Conditions)
            {
                bool enabled = value != null && pair.Key.Predicate(value.Value);
                foreach (Control control in pair.Value)
                    control.Enabled = enabled;
            }
        }

        private void InitializeLate(Control control)
        {
            foreach (Control child in control.Controls)
                InitializeLate(child);
            var init = control as IInitPage;
            if (init != null)
                init.Initialize(Page, m_PageComponent.EditMethod);
        }

        protected static Label CreateLabel(string text)
        {
            return new Label { Text = text ?? string.Empty, AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
        }

        protected static INumericProperty NumericChild(ISymbol device, string name)
        {
            return device == null || string.IsNullOrEmpty(name) ? null : device.Child(name) as INumericProperty;
        }
    }

    /// <summary>A label, a box for the property's value and its range.</summary>
    public class SimpleNumericPropertyControl : AdvancedControlBase
    {
        private readonly INumericProperty m_Property;
        private readonly Label m_Range;

        public SimpleNumericPropertyControl(ISymbol device, string propertyName, string label) : base(device, propertyName)
        {
            m_Property = NumericChild(device, propertyName);
            Head = CreateLabel(label);
            ValueBox = new TextBox { Name = "tb_" + propertyName, Width = 80 };
            m_Range = CreateLabel(string.Empty);
            Row.Controls.AddRange(new Control[] { Head, ValueBox, m_Range });
        }

        public TextBox ValueBox { get; private set; }
        public TextBox PropertyValueTextBox { get { return ValueBox; } }
        public Label PropertyNameLabel { get { return (Label)Head; } }
        public PropertyStepTextController Controller { get; private set; }
        public override IEditorComponent EditorComponent { get { return Controller == null ? base.EditorComponent : Controller.EditorComponent; } }

        /// <summary>The property's value in the method (null before the page initialised the control).</summary>
        public Symbols.INumericSymbolValue GetSymbolValue()
        {
            return Controller == null ? null : Controller.SymbolValue;
        }

        /// <summary>The handler runs when the property's value in the method changes.</summary>
        public void AttachToSymbolValueChangedEvent(EventHandler handler)
        {
            m_ValueChanged += handler;
        }

        private EventHandler m_ValueChanged;

        /// <summary>The handler runs, with the name "Value", when the property's value in the method changes.</summary>
        public void AttachToSymbolValueChangedEvent(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            m_ValueChanged += (s, e) => handler(s, new System.ComponentModel.PropertyChangedEventArgs("Value"));
        }

        protected override void Bind(IEditorComponent component)
        {
            Controller = new PropertyStepTextController(component, ValueBox, m_Property);
            Controller.ValueChanged += (s, e) => m_ValueChanged?.Invoke(this, e);
            new PropertyRangeTextController(component, m_Range, m_Property);
        }
    }

    /// <summary>A check box switching a control property (1/0), optionally with the value it controls; the
    /// value box and the controls added below are enabled while it is checked.</summary>
    public class ControlledPropertyControl : AdvancedControlBase
    {
        private readonly INumericProperty m_Control;
        private readonly INumericProperty m_Nominal;
        private readonly Label m_NominalLabel;
        private readonly Label m_Range;
        private PropertyStepCheckBoxController m_CheckController;

        public ControlledPropertyControl(ISymbol device, string controlProperty, string nominalProperty, string controlLabel, string nominalLabel)
            : base(device, controlProperty)
        {
            m_Control = NumericChild(device, controlProperty);
            m_Nominal = NumericChild(device, nominalProperty);
            CheckBox = new CheckBox { Name = "cb_" + controlProperty, Text = controlLabel ?? string.Empty, AutoSize = true };
            Head = CheckBox;
            Row.Controls.Add(CheckBox);
            if (m_Nominal != null)
            {
                m_NominalLabel = CreateLabel(nominalLabel);
                ValueBox = new TextBox { Name = "tb_" + nominalProperty, Width = 80 };
                m_Range = CreateLabel(string.Empty);
                Row.Controls.AddRange(new Control[] { m_NominalLabel, ValueBox, m_Range });
            }
            CheckBox.CheckedChanged += (s, e) => ShowEnabled();
            ShowEnabled();
        }

        public CheckBox CheckBox { get; private set; }
        public TextBox ValueBox { get; private set; }
        public bool IsChecked { get { return CheckBox.Checked; } set { CheckBox.Checked = value; } }

        protected override double? ConditionValue { get { return CheckBox.Checked ? 1 : 0; } }

        public void AttachToCheckChanged(EventHandler handler)
        {
            CheckBox.CheckedChanged += handler;
        }

        public CheckState CheckState { get { return CheckBox.CheckState; } }

        public void AttachToCheckStateChanged(EventHandler handler)
        {
            CheckBox.CheckStateChanged += handler;
        }

        /// <summary>Compact: the value follows the check box without its own label.</summary>
        public void MakeControlCompact(bool compact)
        {
            if (m_NominalLabel != null)
                m_NominalLabel.Visible = !compact;
        }

        protected override void Bind(IEditorComponent component)
        {
            m_CheckController = new PropertyStepCheckBoxController(component, CheckBox, m_Control);
            if (m_Nominal != null)
            {
                new PropertyStepTextController(component, ValueBox, m_Nominal);
                new PropertyRangeTextController(component, m_Range, m_Nominal);
            }
            ShowEnabled();
        }

        private void ShowEnabled()
        {
            if (ValueBox != null)
                ValueBox.Enabled = CheckBox.Checked;
            ChildPanel.Enabled = CheckBox.Checked;
            UpdateConditions();
        }
    }

    /// <summary>A controlled property under a headline.</summary>
    public class ControlledPropertyWithHeadlineControl : ControlledPropertyControl
    {
        public ControlledPropertyWithHeadlineControl(ISymbol device, string controlProperty, string nominalProperty, string controlLabel, string nominalLabel, string headline)
            : base(device, controlProperty, nominalProperty, controlLabel, nominalLabel)
        {
            Headline = new Label { Text = headline ?? string.Empty, AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            InsertControl(Headline, 0);
        }

        public Label Headline { get; private set; }
    }

    /// <summary>Radio buttons choosing the value of a property (by default the first 0, the second 1);
    /// optionally switched by a control property and with a value box per button.</summary>
    public class ControlledRadioButtonsControl : AdvancedControlBase
    {
        private readonly INumericProperty m_Control;
        private readonly INumericProperty m_Property;
        private readonly INumericProperty[] m_Nominals;
        private readonly TextBox[] m_ValueBoxes;
        private double[] m_Values = { 0, 1 };
        private RadioController m_RadioController;

        public ControlledRadioButtonsControl(ISymbol device, string controlProperty, string property, string label,
            string[] texts, string[] nominalProperties, string nominalLabel)
            : base(device, property)
        {
            m_Control = NumericChild(device, controlProperty);
            m_Property = NumericChild(device, property);
            if (m_Control != null)
            {
                CheckBox = new CheckBox { Name = "cb_" + controlProperty, Text = label ?? string.Empty, AutoSize = true };
                Head = CheckBox;
                Row.Controls.Add(CheckBox);
                CheckBox.CheckedChanged += (s, e) => ChildPanel.Enabled = CheckBox.Checked;
            }
            else
            {
                Head = CreateLabel(label);
                Row.Controls.Add(Head);
            }
            RadioButtons = new RadioButton[texts.Length];
            m_Nominals = new INumericProperty[texts.Length];
            m_ValueBoxes = new TextBox[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                var line = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
                RadioButtons[i] = new RadioButton { Name = "rb_" + property + i, Text = texts[i] ?? string.Empty, AutoSize = true };
                line.Controls.Add(RadioButtons[i]);
                m_Nominals[i] = nominalProperties == null || i >= nominalProperties.Length ? null : NumericChild(device, nominalProperties[i]);
                if (m_Nominals[i] != null)
                {
                    line.Controls.Add(CreateLabel(nominalLabel));
                    m_ValueBoxes[i] = new TextBox { Name = "tb_" + nominalProperties[i], Width = 80 };
                    line.Controls.Add(m_ValueBoxes[i]);
                }
                if (m_Control != null)
                    ChildPanel.Controls.Add(line);
                else
                    Row.Controls.Add(line);
            }
        }

        public CheckBox CheckBox { get; private set; }
        public RadioButton[] RadioButtons { get; private set; }

        protected override double? ConditionValue { get { return m_RadioController == null ? null : m_RadioController.Value; } }

        /// <summary>The property value each radio button stands for, in button order.</summary>
        public void DefineRelationBetweenRadioButtonsAndPropertyValues(double[] values)
        {
            m_Values = values;
            if (m_RadioController != null)
                m_RadioController.Show();
        }

        protected override void Bind(IEditorComponent component)
        {
            if (m_Control != null)
                new PropertyStepCheckBoxController(component, CheckBox, m_Control);
            for (int i = 0; i < m_ValueBoxes.Length; i++)
                if (m_ValueBoxes[i] != null)
                    new PropertyStepTextController(component, m_ValueBoxes[i], m_Nominals[i]);
            m_RadioController = new RadioController(this, component, m_Property);
            if (CheckBox != null)
                ChildPanel.Enabled = CheckBox.Checked;
        }

        /// <summary>Writes the value of the checked radio button as the property's step.</summary>
        private class RadioController : PropertyStepController
        {
            private readonly ControlledRadioButtonsControl m_Owner;
            private bool m_Showing;

            internal RadioController(ControlledRadioButtonsControl owner, IEditorComponent component, INumericProperty property) : base(owner)
            {
                m_Owner = owner;
                ValueChanged += (s, e) => Show();
                Bind(component, property);
                component.PageEnterEvent += (s, e) => Reload();
                for (int i = 0; i < owner.RadioButtons.Length; i++)
                {
                    int index = i;
                    owner.RadioButtons[i].CheckedChanged += (s, e) =>
                    {
                        if (!m_Showing && IsBound && owner.RadioButtons[index].Checked && index < owner.m_Values.Length)
                            Write(owner.m_Values[index]);
                        owner.UpdateConditions();
                    };
                }
                Show();
            }

            internal void Show()
            {
                m_Showing = true;
                for (int i = 0; i < m_Owner.RadioButtons.Length; i++)
                {
                    m_Owner.RadioButtons[i].Checked = Value.HasValue && i < m_Owner.m_Values.Length && m_Owner.m_Values[i] == Value.Value;
                    if (m_Owner.m_ValueBoxes[i] != null)
                        m_Owner.m_ValueBoxes[i].Enabled = m_Owner.RadioButtons[i].Checked;
                }
                m_Showing = false;
            }
        }
    }

    /// <summary>A label and a list of the property's legal values; its value enables the controls of its conditions.</summary>
    public class LegalValuesPropertyControl : AdvancedControlBase
    {
        private readonly INumericProperty m_Property;
        private readonly Label m_Range;
        private PropertyStepComboBoxController m_Controller;

        public LegalValuesPropertyControl(ISymbol device, string propertyName, string label) : this(device, propertyName, label, false)
        {
        }

        public LegalValuesPropertyControl(ISymbol device, string propertyName, string label, bool withRangeLabel) : base(device, propertyName)
        {
            m_Property = NumericChild(device, propertyName);
            Head = CreateLabel(label);
            ComboBox = new ComboBox { Name = "co_" + propertyName, DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            Row.Controls.Add(Head);
            Row.Controls.Add(ComboBox);
            if (withRangeLabel)
            {
                m_Range = CreateLabel(string.Empty);
                Row.Controls.Add(m_Range);
            }
            ComboBox.SelectedIndexChanged += (s, e) => UpdateConditions();
        }

        public ComboBox ComboBox { get; private set; }
        public ComboBox PropertyValueComboBox { get { return ComboBox; } }
        public Label PropertyNameLabel { get { return (Label)Head; } }
        public PropertyStepController Controller { get { return m_Controller; } }
        public override IEditorComponent EditorComponent { get { return m_Controller == null ? base.EditorComponent : m_Controller.EditorComponent; } }

        /// <summary>The handler runs when the property's value in the method changes.</summary>
        public void AttachToSymbolValueChangedEvent(EventHandler handler)
        {
            m_ValueChanged += handler;
        }

        private EventHandler m_ValueChanged;

        /// <summary>The property's value in the method (null before the page initialised the control).</summary>
        public Symbols.INumericSymbolValue GetSymbolValue()
        {
            return m_Controller == null ? null : m_Controller.SymbolValue;
        }

        /// <summary>The handler runs when the user picks another value.</summary>
        public void AttachToSelectedValueChanged(EventHandler handler)
        {
            ComboBox.SelectedIndexChanged += handler;
        }

        protected override double? ConditionValue
        {
            get { return m_Controller == null ? null : m_Controller.Value ?? (m_Property == null ? null : m_Property.Value); }
        }

        protected override void Bind(IEditorComponent component)
        {
            m_Controller = new PropertyStepComboBoxController(component, ComboBox, m_Property);
            m_Controller.ValueChanged += (s, e) => { UpdateConditions(); m_ValueChanged?.Invoke(this, e); };
            if (m_Range != null && m_Property != null)
                m_Range.Text = m_Property.DataType.Unit ?? string.Empty;
        }
    }

    /// <summary>A label and a fixed text (a value the page shows but does not edit).</summary>
    public class PropertyDisplayControl : AdvancedControlBase
    {
        public PropertyDisplayControl(string label, string value) : base(null, label)
        {
            Head = CreateLabel(label);
            ValueLabel = CreateLabel(value);
            Row.Controls.Add(Head);
            Row.Controls.Add(ValueLabel);
        }

        public Label ValueLabel { get; private set; }

        protected override void Bind(IEditorComponent component)
        {
        }
    }

    /// <summary>Data acquisition of a detector channel: "acquire" and the on/off times, written as the channel's
    /// acquisition steps by the host's channel editor.</summary>
    public class DataAcquisitionControl : AdvancedControlBase
    {
        private readonly IChannel m_Channel;

        public DataAcquisitionControl(IChannel channel, double maxAcquisitionTime, double minAcquisitionTime) : base(channel, "DataAcquisition")
        {
            m_Channel = channel;
            MaxAcquisitionTime = maxAcquisitionTime;
            MinAcquisitionTime = minAcquisitionTime;
            ActiveBox = new CheckBox { Name = "cb_AcquireData", Text = "Acquire data", AutoSize = true };
            Head = ActiveBox;
            AcquisitionOn = new TextBox { Name = "tb_AcqOn", Width = 60 };
            AcquisitionOff = new TextBox { Name = "tb_AcqOff", Width = 60 };
            Row.Controls.AddRange(new Control[] { ActiveBox, CreateLabel("from [min]"), AcquisitionOn, CreateLabel("to [min]"), AcquisitionOff });
        }

        public CheckBox ActiveBox { get; private set; }
        public TextBox AcquisitionOn { get; private set; }
        public TextBox AcquisitionOff { get; private set; }
        public double MaxAcquisitionTime { get; private set; }
        public double MinAcquisitionTime { get; private set; }

        public bool IsChannelActive
        {
            get { return ActiveBox.Checked; }
            set { ActiveBox.Checked = value; }
        }

        public void AttachToChannelActivationChanged(EventHandler handler)
        {
            ActiveBox.CheckedChanged += handler;
        }

        protected override void Bind(IEditorComponent component)
        {
            IChannelDescription description = component.SystemComponent.DataAcquisition.CreateChannelDescription(m_Channel);
            new DataAcquisitionComponent(component, description, AcquisitionOn, AcquisitionOff, ActiveBox);
        }
    }

    /// <summary>Lines the controls of a container up: every head (label or check box) gets the widest head's width.</summary>
    public class AdvancedControlsLayoutManager
    {
        public void AlignControlsAccordingToLabels(Control container)
        {
            if (container == null)
                return;
            var heads = new List<Control>();
            Collect(container, heads);
            if (heads.Count == 0)
                return;
            int width = heads.Max(h => h.PreferredSize.Width);
            foreach (Control head in heads)
            {
                head.AutoSize = false;
                head.Width = width;
            }
        }

        private static void Collect(Control control, List<Control> heads)
        {
            var advanced = control as AdvancedControlBase;
            if (advanced != null && advanced.Head != null && !(advanced is ControlledPropertyWithHeadlineControl))
                heads.Add(advanced.Head);
            foreach (Control child in control.Controls)
                Collect(child, heads);
        }
    }
}
