// Stand-in for the DDK V2 symbol value of a page control's controller: the value the method holds for
// the controller's property; a value set here is checked like a typed one (range, controllers) and
// written as the property step, a refused one goes on the value's constraint error.
using System;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    internal class ControllerSymbolValue : INumericSymbolValue, ISupportConstraintError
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

        public string BindingValue
        {
            get { return Value.HasValue ? Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : null; }
            set { Value = string.IsNullOrEmpty(value) ? (double?)null : double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
        }

        public bool AllowNullValue { get; set; }
        object ISymbolValue.Value { get { return m_Controller.Value; } }
        public event EventHandler ValueChanged;
        public event EventHandler<ValidationEventArgs> OnValidation;
        public IConstraintError ConstraintError { get; } = new SymbolConstraintError();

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

        public void Dispose()
        {
        }
    }
}
