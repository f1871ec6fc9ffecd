// Stand-in for the DDK V2 editor components (PropertyStepController lives in namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor):
// the binding of a page control to one property of the device. It reads the property's value from the
// method's steps (the property step in the first time step of the Initial stage, or of the stage the
// device's driver names for its initial values: its InitialStage attribute), writes an entered
// value back as that property step, refuses values outside the property's range and tells its
// controllers (EnableController, MinMaxNominalController) when the value changes.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    public class ValueValidatingEventArgs : EventArgs
    {
        public ValueValidatingEventArgs(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }
        /// <summary>Set by a handler that refuses the value.</summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>The method side of a property control: which property, which step, which value.</summary>
    public class PropertyStepController
    {
        private IEditMethod m_EditMethod;
        private double? m_Value;

        internal PropertyStepController(Control control)
        {
            Control = control;
        }

        public Control Control { get; private set; }
        public IEditorComponent Component { get; private set; }
        /// <summary>The control's own component: disabling it takes the property's step out of the method.</summary>
        public IEditorComponent EditorComponent { get { return m_ControlComponent ?? (m_ControlComponent = new ControlComponent(this)); } }
        private ControlComponent m_ControlComponent;

        /// <summary>The property's value in the method as a symbol value: setting it checks and writes the step.</summary>
        public ControllerSymbolValue SymbolValue { get { return m_SymbolValue ?? (m_SymbolValue = new ControllerSymbolValue(this)); } }
        private ControllerSymbolValue m_SymbolValue;
        /// <summary>Takes what the control shows into the method (ReadValue).</summary>
        public SymbolValueBinding SymbolValueBinding { get { return new SymbolValueBinding(this); } }
        public INumericProperty Property { get; private set; }
        public bool IsBound { get { return Property != null; } }

        /// <summary>The value the method holds for the property (null when it has no step).</summary>
        public double? Value { get { return m_Value; } }

        /// <summary>The value the control shows as a number (null when it shows none).</summary>
        public double? ValueAsDouble { get { return CurrentValue; } }

        /// <summary>The value the control shows, entered but perhaps not yet written (else Value).</summary>
        public double? CurrentValue { get { return Pending != null ? Pending() : m_Value; } }

        internal Func<double?> Pending { get; set; }

        public event EventHandler ValueChanged;
        public event EventHandler<ValueValidatingEventArgs> ValueValidating;

        internal void Bind(IPage page, IEditMethod editMethod, string symbolPath)
        {
            m_EditMethod = editMethod;
            Component = page.Component;
            ISymbol deviceSymbol = Component.Symbol;
            Property = (string.IsNullOrEmpty(symbolPath) ? deviceSymbol : deviceSymbol == null ? null : deviceSymbol.Child(symbolPath)) as INumericProperty;
            Reload();
        }

        /// <summary>Binds to a property given by the plug-in (a controller made in code).</summary>
        internal void Bind(IEditorComponent component, ISymbol property)
        {
            m_EditMethod = component.EditMethod;
            Component = component;
            Property = property as INumericProperty;
            Reload();
        }

        /// <summary>Reads the value again from the method.</summary>
        internal void Reload()
        {
            IPropertyStep step = FindStep();
            SetValue(step == null ? null : step.ValueExpression.ValueAsConstantDouble);
        }

        /// <summary>Null if the value may be written, else the message why it is refused.</summary>
        internal string Check(double value)
        {
            ITypeNumeric type = Property.DataType;
            if (value < type.Minimum || value > type.Maximum)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} must be between {1} and {2}{3}.", Property.Name,
                    Format(type.Minimum), Format(type.Maximum), string.IsNullOrEmpty(type.Unit) ? string.Empty : " " + type.Unit);
            }
            var args = new ValueValidatingEventArgs(value);
            ValueValidating?.Invoke(this, args);
            return args.ErrorMessage;
        }

        /// <summary>Writes the value as the property's step: the existing step gets it, else a new step is added.</summary>
        internal void Write(double? value)
        {
            if (value == m_Value)
                return;
            IPropertyStep step = FindStep();
            if (value == null)
            {
                if (step != null)
                    step.Remove();
            }
            else if (step != null)
            {
                step.ValueExpression.ValueAsConstantDouble = value;
            }
            else
            {
                step = (IPropertyStep)m_EditMethod.CreateStep(Property, Component);
                step.ValueExpression.ValueAsConstantDouble = value;
                ITimeStep timeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(InitialStage, true);
                timeStep.SymbolSteps.Add(step);
            }
            m_EditMethod.SetModified();
            SetValue(value);
        }

        internal string Format(double value)
        {
            int digits = Property == null ? 2 : Math.Max(0, Property.DataType.Digits);
            return value.ToString("F" + digits, CultureInfo.CurrentCulture);
        }

        private void SetValue(double? value)
        {
            bool changed = value != m_Value;
            m_Value = value;
            if (changed)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The stage of the initial values: the one the device's driver names (e.g. InstrumentSetup), else Initial.</summary>
        private SeparationMethodStage InitialStage
        {
            get
            {
                string stage = Component == null || Component.Symbol == null ? null : Component.Symbol.GetAttribute("InitialStage");
                return stage == null ? SeparationMethodStage.Initial : (SeparationMethodStage)Enum.Parse(typeof(SeparationMethodStage), stage);
            }
        }

        private IPropertyStep FindStep()
        {
            if (Property == null || m_EditMethod == null)
                return null;
            IStage stage = m_EditMethod.Stages.GetStage(InitialStage, false);
            if (stage == null || stage.TimeSteps.Count == 0)
                return null;
            return stage.TimeSteps[0].SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(s => s.Symbol == Property && !s.Removed);
        }
    }
}
