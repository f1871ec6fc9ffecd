// Stand-in for the DDK V2 symbol data binding (namespace Mivotor.Torrerix.DDK.V2.Symbols.DataBinding):
// binds a control's Text to a symbol value (its value as text) and
// shows a symbol value's constraint error beside a control.
using System;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.Symbols.DataBinding
{
    /// <summary>What of a symbol value a binding shows.</summary>
    public enum UserInformationType
    {
        /// <summary>The value as text (BindingValue).</summary>
        Name = 0,
        /// <summary>The value as text too; its constraint error is shown as an error (by a SymbolValueErrorProvider beside the control).</summary>
        Error = 1,
    }

    /// <summary>Binds the Text of a control to a symbol value; a typed text is written back.</summary>
    public class SymbolValueTextBinding : Binding
    {
        public SymbolValueTextBinding(ISymbolValue symbolValue)
            : this(symbolValue, UserInformationType.Name)
        {
        }

        public SymbolValueTextBinding(ISymbolValue symbolValue, UserInformationType type)
            : base("Text", new Source(symbolValue), "Text", false, DataSourceUpdateMode.OnValidation)
        {
            SymbolValue = symbolValue;
        }

        public ISymbolValue SymbolValue { get; private set; }

        /// <summary>The bound object: raises TextChanged when the symbol value changes.</summary>
        private class Source
        {
            private readonly ISymbolValue m_Value;

            public Source(ISymbolValue value)
            {
                m_Value = value;
                m_Value.ValueChanged += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
                m_Value.OnValidation += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
            }

            public event EventHandler TextChanged;

            public string Text
            {
                get
                {
                    return m_Value.BindingValue ?? string.Empty;
                }
                set
                {
                    if (value != m_Value.BindingValue)
                        m_Value.BindingValue = value;
                }
            }
        }
    }

    /// <summary>Shows the constraint error of the bound symbol value beside a control.</summary>
    public class SymbolValueErrorProvider
    {
        private readonly Control m_Control;
        private readonly ErrorProvider m_ErrorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
        private ISymbolValue m_Value;

        public SymbolValueErrorProvider(Control control)
        {
            m_Control = control;
        }

        /// <summary>Text added to the shown error.</summary>
        public string HelpText { get; set; }

        /// <summary>The error shown now, or an empty string.</summary>
        public string Error { get { return m_ErrorProvider.GetError(m_Control); } }

        public void BindSymbolValue(ISymbolValue value)
        {
            UnbindSymbolValue();
            m_Value = value;
            m_Value.ValueChanged += OnChanged;
            m_Value.OnValidation += OnChanged;
            Show();
        }

        public void UnbindSymbolValue()
        {
            if (m_Value != null)
            {
                m_Value.ValueChanged -= OnChanged;
                m_Value.OnValidation -= OnChanged;
                m_Value = null;
            }
            m_ErrorProvider.SetError(m_Control, string.Empty);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            Show();
        }

        private void Show()
        {
            string error = m_Value != null && m_Value.ConstraintError != null && m_Value.ConstraintError.HasError ? m_Value.ConstraintError.ErrorText : string.Empty;
            if (error.Length > 0 && !string.IsNullOrEmpty(HelpText))
                error += Environment.NewLine + HelpText;
            m_ErrorProvider.SetError(m_Control, error);
        }
    }
}
