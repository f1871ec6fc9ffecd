// Stand-in for the DDK V2 symbol value of a page control's controller: the value the method holds for
// the controller's property; a value set here is checked like a typed one (range, controllers) and
// written as the property step, a refused one goes on the value's constraint error.
using System;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class ControllerSymbolValue : INumericSymbolValue, ISupportConstraintError
    {
        private readonly PropertyStepController m_Controller;

        internal ControllerSymbolValue(PropertyStepController controller)
        {
            m_Controller = controller;
            m_Controller.ValueChanged += (s, e) =>
            {
                ValueChanged?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
            };
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Symbols.Client.ISymbol Symbol { get { return m_Controller.Property; } }

        /// <summary>The value as a control shows it (its value name, else the number with the type's digits); empty without a value.</summary>
        public string BindingValue
        {
            get { return !Value.HasValue ? string.Empty : m_Controller.Property == null ? Value.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) : m_Controller.Property.DataType.ToString(Value.Value, NumericFormatInfo.DefaultFormat); }
            set
            {
                double? number = null;
                if (!string.IsNullOrEmpty(value) && m_Controller.Property != null)
                    m_Controller.Property.DataType.TryParse(value, out number, NumericFormatInfo.DefaultFormat, false);
                else if (!string.IsNullOrEmpty(value))
                    number = double.Parse(value, System.Globalization.CultureInfo.CurrentCulture);
                Value = number;
            }
        }

        public bool AllowNullValue { get; set; }
        object ISymbolValue.Value { get { return m_Controller.Value; } }
        public event EventHandler ValueChanged;
        public event EventHandler<ValidationEventArgs> OnValidation;
        public IConstraintError ConstraintError { get; } = new SymbolConstraintError();
        public ValidationResult ValidationState { get { return new ValidationResult(ConstraintError.HasError ? ConstraintError.ErrorText : null); } }

        public double? Value
        {
            get { return m_Controller.Value; }
            set
            {
                string error = value.HasValue ? m_Controller.Check(value.Value) : null;
                if (error != null)
                    ConstraintError.SetError(error, ConstraintErrorSeverity.Error);
                else
                {
                    ConstraintError.ResetError();
                    m_Controller.Write(value);
                }
                OnValidation?.Invoke(this, new ValidationEventArgs(new ValidationResult(error)));
            }
        }

        /// <summary>Checks a text the way a typed one is checked (number or value name, range, controllers) without writing it.</summary>
        public ValidationResult ValidateValue(string text)
        {
            if (m_Controller.Property == null)
                return new ValidationResult("The control is bound to no property.");
            double? number;
            ParseResult parsed = m_Controller.Property.DataType.TryParse(text, out number, NumericFormatInfo.DefaultFormat, false);
            if (!parsed.Succeeded)
                return new ValidationResult(parsed.ErrorMessage);
            return new ValidationResult(number.HasValue ? m_Controller.Check(number.Value) : null);
        }

        public void Dispose()
        {
        }
    }
}
