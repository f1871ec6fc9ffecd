// Stand-in for the DDK V2 custom-filter controller (namespace …InstrumentMethodEditor.InternalComponents):
// an editable combo box bound to a numeric property whose drop-down lists the values the plug-in
// allows, and whose entered value is written only when the plug-in's filter accepts it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents
{
    public class CustomFilterStepController : PropertyStepTextController
    {
        private readonly ComboBox m_ComboBox;
        private Func<string, bool> m_Filter;
        private string m_Message;

        /// <summary>For a property given as IProperty; it must be numeric.</summary>
        public CustomFilterStepController(IEditorComponent component, ComboBox comboBox, IProperty property)
            : this(component, comboBox, (INumericProperty)property)
        {
        }

        public CustomFilterStepController(IEditorComponent component, ComboBox comboBox, INumericProperty property)
            : base(component, comboBox, property)
        {
            m_ComboBox = comboBox;
            // The filter sees the value as the current culture writes it; a refused value keeps its step.
            ValueValidating += (s, e) =>
            {
                if (m_Filter != null && !m_Filter(e.Value.ToString(CultureInfo.CurrentCulture)))
                    e.ErrorMessage = m_Message;
            };
        }

        /// <summary>The texts the drop-down offers.</summary>
        public void SetCustomDropDownContent(IEnumerable<string> items)
        {
            m_ComboBox.Items.Clear();
            foreach (string item in items)
                m_ComboBox.Items.Add(item);
        }

        /// <summary>Accepts a value only when the filter returns true; else the message shows.</summary>
        public void SetCustomFilter(Func<string, bool> filter, string message)
        {
            m_Filter = filter;
            m_Message = message;
        }
    }
}
