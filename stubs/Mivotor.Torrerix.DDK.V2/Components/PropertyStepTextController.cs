// Stand-in for the DDK V2 text controller (namespace …InstrumentMethodEditor): binds a text control made
// by the plug-in (a text box or an editable combo box) to a numeric property given in code, the way
// the PropertyStep* controls bind theirs by SymbolPath (see StepControllers.cs).
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    /// <summary>A plain text box (or an editable combo box) bound to a numeric property.</summary>
    public class PropertyStepTextController : PropertyStepController
    {
        private readonly Control m_TextBox;
        private readonly ErrorProvider m_ErrorProvider = new ErrorProvider();
        private bool m_Showing;

        public PropertyStepTextController(IEditorComponent component, Control textBox, IProperty property) : base(textBox)
        {
            m_TextBox = textBox;
            Pending = () => { double value; return Parse(out value) == null && m_TextBox.Text.Trim().Length > 0 ? value : Value; };
            ValueChanged += (s, e) => Show();
            Bind(component, property);
            component.PageEnterEvent += (s, e) => Reload();
            component.PageValidationEvent += (s, e) =>
            {
                if (m_TextBox.Enabled && m_TextBox.Visible && !e.Failed && !Commit())
                    e.Fail(m_ErrorProvider.GetError(m_TextBox), m_TextBox);
                // A value the plug-in marked with a constraint error keeps the page from being left.
                else if (m_TextBox.Enabled && !e.Failed && SymbolValue.ConstraintError.HasError)
                    e.Fail(SymbolValue.ConstraintError.ErrorText, m_TextBox);
            };
            // A constraint error put on the value (by the value or by a plug-in's check) shows on the box.
            SymbolValue.ConstraintError.ErrorChanged += (s, e) => m_ErrorProvider.SetError(m_TextBox, SymbolValue.ConstraintError.HasError ? SymbolValue.ConstraintError.ErrorText : string.Empty);
            m_TextBox.Validating += (s, e) => e.Cancel = component.EditMethod.IsDeviceViewSessionOpen && !Commit();
            // A text the plug-in sets in a disabled box (the user cannot type there, e.g. a recommended
            // value) is written at once; typed text is written when the box or the page is validated.
            m_TextBox.TextChanged += (s, e) =>
            {
                if (!m_Showing && !m_TextBox.Enabled && component.EditMethod.IsDeviceViewSessionOpen)
                    Commit();
            };
            Show();
        }

        /// <summary>Binds to the property at a path below the component's device (e.g. "Flow.Nominal").</summary>
        public PropertyStepTextController(IEditorComponent component, Control textBox, string symbolPath)
            : this(component, textBox, component.Symbol.Child(symbolPath) as IProperty) { }


        /// <summary>Checks the text and writes it; false (with the box's error set) if it is refused.</summary>
        public bool Commit()
        {
            if (!IsBound)
                return true;
            double value;
            string error = Parse(out value);
            bool empty = m_TextBox.Text.Trim().Length == 0;
            if (error == null && !empty)
                error = Check(value);
            m_ErrorProvider.SetError(m_TextBox, error ?? string.Empty);
            // Through the symbol value, so that its validation (and the plug-in's checks) follow.
            if (error == null)
                SymbolValue.Value = empty ? (double?)null : value;
            return error == null;
        }

        private string Parse(out double value)
        {
            string text = m_TextBox.Text.Trim();
            value = 0;
            if (text.Length == 0 || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return null;
            // A value name or a number with the unit, as a combo box lists them (e.g. "5 Hz").
            double? named;
            if (Property != null && Property.DataType.TryParse(text, out named, Symbols.NumericFormatInfo.DefaultFormat, false).Succeeded)
            {
                value = named.Value;
                return null;
            }
            return string.Format("'{0}' is not a number.", text);
        }

        private void Show()
        {
            m_Showing = true;
            m_TextBox.Text = Value.HasValue ? Format(Value.Value) : string.Empty;
            m_Showing = false;
            m_ErrorProvider.SetError(m_TextBox, string.Empty);
        }
    }
}
