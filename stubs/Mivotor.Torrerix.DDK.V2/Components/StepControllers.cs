// Stand-in for the DDK V2 controllers a page makes in code for its plain controls: each binds one
// control to a property of the device (or of a channel) the way the PropertyStep* controls bind theirs
// by SymbolPath: it shows the value the method holds, writes an entered value as the property step
// and refuses (page validation fails, nothing written) a value outside the range or refused by a
// controller such as MinMaxController.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    // PropertyStepTextController: Components/PropertyStepTextController.cs (namespace …InstrumentMethodEditor).

    /// <summary>A label showing the range and unit of a property, e.g. "[190 - 600 nm]".</summary>
    public class PropertyRangeTextController : PropertyStepController
    {
        public PropertyRangeTextController(IEditorComponent component, Control label, IProperty property) : base(label)
        {
            Bind(component, property);
            label.Text = PropertyRangeLabel.RangeText(this);
        }

        /// <summary>The range of the property at a path below the component's device (e.g. "Flow.Nominal").</summary>
        public PropertyRangeTextController(IEditorComponent component, Control label, string symbolPath)
            : this(component, label, component.Symbol.Child(symbolPath) as IProperty) { }
    }

    /// <summary>A plain check box bound to a numeric property: checked writes 1, unchecked 0.</summary>
    public class PropertyStepCheckBoxController : PropertyStepController
    {
        private readonly CheckBox m_CheckBox;
        private bool m_Showing;

        public PropertyStepCheckBoxController(IEditorComponent component, CheckBox checkBox, INumericProperty property) : base(checkBox)
        {
            m_CheckBox = checkBox;
            ValueChanged += (s, e) => Show();
            Bind(component, property);
            component.PageEnterEvent += (s, e) => Reload();
            m_CheckBox.CheckedChanged += (s, e) => { if (!m_Showing && IsBound) Write(m_CheckBox.Checked ? 1 : 0); };
            Show();
        }

        private void Show()
        {
            m_Showing = true;
            m_CheckBox.Checked = Value.HasValue && Value.Value != 0;
            m_Showing = false;
        }
    }

    /// <summary>A plain combo box listing the legal values of a property; the chosen value becomes the step.</summary>
    public class PropertyStepComboBoxController : PropertyStepController
    {
        private readonly ComboBox m_ComboBox;
        private bool m_Showing;

        /// <summary>The controller of a PropertyStepComboBox, which shows and writes the value itself.</summary>
        internal PropertyStepComboBoxController(ComboBox comboBox) : base(comboBox)
        {
        }

        public PropertyStepComboBoxController(IEditorComponent component, ComboBox comboBox, IProperty property) : base(comboBox)
        {
            m_ComboBox = comboBox;
            ValueChanged += (s, e) => Show();
            Bind(component, property);
            if (IsBound)
                foreach (var value in Property.DataType.DiscreteValues)
                    m_ComboBox.Items.Add(value.Key);
            component.PageEnterEvent += (s, e) => Reload();
            m_ComboBox.SelectedIndexChanged += (s, e) =>
            {
                double? value = !m_Showing && IsBound && m_ComboBox.SelectedIndex >= 0 ? ItemValue(m_ComboBox.SelectedIndex) : null;
                if (value.HasValue)
                    Write(value);
            };
            Show();
        }

        private void Show()
        {
            m_Showing = true;
            int index = -1;
            for (int i = 0; IsBound && Value.HasValue && i < m_ComboBox.Items.Count && index < 0; i++)
                index = ItemValue(i) == Value.Value ? i : -1;
            m_ComboBox.SelectedIndex = index;
            m_Showing = false;
        }

        /// <summary>The value of a list entry: its text read as a value name or number (a page may fill the
        /// list itself, e.g. with preferred rates), else the legal value at its position.</summary>
        private double? ItemValue(int index)
        {
            double? number;
            if (Property.DataType.TryParse(m_ComboBox.GetItemText(m_ComboBox.Items[index]), out number, Symbols.NumericFormatInfo.DefaultFormat, false).Succeeded && number.HasValue)
                return number;
            return index < Property.DataType.DiscreteValues.Count ? Property.DataType.DiscreteValues.ElementAt(index).Value : (double?)null;
        }
    }

    /// <summary>Keeps a minimum below its maximum (e.g. a wavelength range): a value breaking the order is refused.</summary>
    public class MinMaxController
    {
        public MinMaxController(IEditorComponent component, ISymbol symbol, PropertyStepController minimum, PropertyStepController maximum)
        {
            Symbol = symbol;
            minimum.ValueValidating += (s, e) => e.ErrorMessage = Check(e.Value, maximum.CurrentValue, minimum);
            maximum.ValueValidating += (s, e) => e.ErrorMessage = Check(minimum.CurrentValue, e.Value, minimum);
        }

        public ISymbol Symbol { get; private set; }

        private static string Check(double? minimum, double? maximum, PropertyStepController minimumController)
        {
            if (minimum == null || maximum == null || minimum < maximum)
                return null;
            return string.Format(CultureInfo.CurrentCulture, "The minimum {0} must be below the maximum {1}.",
                minimumController.Format(minimum.Value), minimumController.Format(maximum.Value));
        }
    }
}
