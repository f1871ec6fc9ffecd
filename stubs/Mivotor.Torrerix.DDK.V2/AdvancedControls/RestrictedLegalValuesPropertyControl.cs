// Stand-in for the DDK's restricted legal-values control (namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls):
// a label and a list of a property's legal values that the page may narrow to a subset (Update). The
// chosen value becomes the property's step; a value that the subset no longer holds is deselected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls
{
    public class RestrictedLegalValuesPropertyControl : AdvancedControlBase
    {
        private readonly RestrictedController m_Controller;
        private List<IDiscreteValue<double>> m_Shown;
        private bool m_Showing;

        public RestrictedLegalValuesPropertyControl(INumericProperty property, string label, IEditorComponent component)
            : base(property == null ? null : property.Parent, property == null ? "Restricted" : property.Name)
        {
            Head = CreateLabel(label);
            ComboBox = new ComboBox { Name = "co_" + Name, DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            Row.Controls.Add(Head);
            Row.Controls.Add(ComboBox);
            m_Controller = new RestrictedController(component, ComboBox, property);
            m_Controller.ValueChanged += (s, e) => Show();
            Update(property == null ? null : Enumerable.Range(0, property.DataType.DiscreteValues.Count).Select(i => property.DataType.DiscreteValues.ElementAt(i)));
            ComboBox.SelectedIndexChanged += (s, e) =>
            {
                if (!m_Showing && m_Controller.IsBound && ComboBox.SelectedIndex >= 0)
                    m_Controller.SymbolValue.Value = m_Shown[ComboBox.SelectedIndex].Value;
            };
        }

        public ComboBox ComboBox { get; private set; }
        public ComboBox PropertyValueComboBox { get { return ComboBox; } }
        public override IEditorComponent EditorComponent { get { return m_Controller.EditorComponent; } }

        /// <summary>The property's value in the method.</summary>
        public INumericSymbolValue GetSymbolValue()
        {
            return m_Controller.IsBound ? m_Controller.SymbolValue : null;
        }

        /// <summary>The handler runs when the user picks another value (or the shown one leaves the list).</summary>
        public void AttachToSelectedValueChanged(EventHandler handler)
        {
            ComboBox.SelectedIndexChanged += handler;
        }

        /// <summary>Takes the property's step out of the method (kept) or puts it back.</summary>
        public void SetEnabled(bool enabled, bool updateScript)
        {
            m_Controller.EditorComponent.SetEnabled(enabled, updateScript);
            ComboBox.Enabled = enabled;
        }

        /// <summary>Lists only the legal values of the set (in the property's order); null leaves the list as it is.</summary>
        public void Update(IEnumerable<IDiscreteValue<double>> restrictedValueSet)
        {
            if (!m_Controller.IsBound || restrictedValueSet == null)
                return;
            var allowed = restrictedValueSet.Select(v => v.Value).ToList();
            var values = m_Controller.Property.DataType.DiscreteValues;
            m_Shown = Enumerable.Range(0, values.Count).Select(i => values.ElementAt(i)).Where(v => allowed.Contains(v.Value)).ToList();
            m_Showing = true;
            ComboBox.Items.Clear();
            foreach (var value in m_Shown)
                ComboBox.Items.Add(value.Name);
            m_Showing = false;
            Show();
        }

        protected override void Bind(IEditorComponent component)
        {
        }

        private void Show()
        {
            if (m_Shown == null)
                return;
            int index = m_Controller.Value.HasValue ? m_Shown.FindIndex(v => v.Value == m_Controller.Value.Value) : -1;
            if (index == ComboBox.SelectedIndex)
                return;
            m_Showing = index >= 0;
            ComboBox.SelectedIndex = index;
            m_Showing = false;
        }

        private sealed class RestrictedController : PropertyStepController
        {
            public RestrictedController(IEditorComponent component, ComboBox comboBox, INumericProperty property) : base(comboBox)
            {
                Bind(component, property);
                component.PageEnterEvent += (s, e) => Reload();
            }
        }
    }

    /// <summary>Queries over a property's legal values that give named values (what Update takes).</summary>
    public static class LegalValueQueries
    {
        /// <summary>The legal values (name and number) the predicate keeps, in the property's order.</summary>
        public static IEnumerable<IDiscreteValue<T>> Where<T>(this IDiscreteValueCollection<T> values, Func<IDiscreteValue<T>, bool> predicate)
        {
            for (int i = 0; i < values.Count; i++)
            {
                IDiscreteValue<T> value = values.ElementAt(i);
                if (predicate(value))
                    yield return value;
            }
        }
    }
}
