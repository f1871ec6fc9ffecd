// Stand-in for the DDK's shared advanced controls (namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls):
// the definitions a page gives to the control factory (which property, its label, which kind of control,
// which further controls a value enables) and the helpers that work on a method's steps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls
{
    /// <summary>The kind of control made for a property; Default picks one from the property's type.</summary>
    public enum ControlType
    {
        Default,
        CheckBox,
        ComboBox,
        Dropdown,
        LegalValues,
        Numeric,
        NumericInteger,
        NumericUpDown,
        TextBox,
    }

    /// <summary>Controls that are enabled while the controlling property's value meets the predicate.</summary>
    public class Condition
    {
        public Condition(Func<double, bool> predicate, List<AdvancedPropertyControlDefinition> definitions)
        {
            Predicate = predicate;
            Definitions = definitions ?? new List<AdvancedPropertyControlDefinition>();
        }

        public Func<double, bool> Predicate { get; private set; }
        public List<AdvancedPropertyControlDefinition> Definitions { get; private set; }
    }

    /// <summary>A control for one property of a device, by the property's (dotted) name.</summary>
    public class AdvancedPropertyControlDefinition
    {
        public AdvancedPropertyControlDefinition(string propertyName, string label)
            : this(propertyName, label, ControlType.Default)
        {
        }

        public AdvancedPropertyControlDefinition(string propertyName, string label, ControlType controlType)
        {
            Property = propertyName;
            Label = label;
            ControlType = controlType;
        }

        /// <summary>The property's name (a dotted path below the device).</summary>
        public string Property { get; private set; }
        public string Label { get; private set; }
        public ControlType ControlType { get; private set; }
    }

    /// <summary>A control whose value enables further controls: by conditions on the value, or (a check box)
    /// the children while checked and the second list while unchecked.</summary>
    public class AdvancedPropertyConditionalControlDefinition : AdvancedPropertyControlDefinition
    {
        public AdvancedPropertyConditionalControlDefinition(string propertyName, string label, ControlType controlType, List<Condition> conditionalControls)
            : base(propertyName, label, controlType)
        {
            Conditions = conditionalControls ?? new List<Condition>();
        }

        public AdvancedPropertyConditionalControlDefinition(string propertyName, string label, ControlType controlType,
            List<AdvancedPropertyControlDefinition> enabledWhenOn)
            : this(propertyName, label, controlType, enabledWhenOn, null)
        {
        }

        public AdvancedPropertyConditionalControlDefinition(string propertyName, string label, ControlType controlType,
            List<AdvancedPropertyControlDefinition> enabledWhenOn, List<AdvancedPropertyControlDefinition> enabledWhenOff)
            : base(propertyName, label, controlType)
        {
            Conditions = new List<Condition>();
            if (enabledWhenOn != null)
                Conditions.Add(new Condition(value => value != 0, enabledWhenOn));
            if (enabledWhenOff != null)
                Conditions.Add(new Condition(value => value == 0, enabledWhenOff));
        }

        public List<Condition> Conditions { get; private set; }
    }

    public static class AdvancedControlsHelper
    {
        /// <summary>The legal values of a numeric property by number: value -> name.</summary>
        public static Dictionary<int, string> FillDictionaryWithLegalValues(ISymbol device, string propertyName)
        {
            var result = new Dictionary<int, string>();
            INumericProperty property = device == null ? null : device.Child(propertyName) as INumericProperty;
            if (property != null)
                foreach (var value in property.DataType.DiscreteValues)
                    result[(int)value.Value] = value.Key;
            return result;
        }

        /// <summary>The number of a property's legal value by its name; throws when the property or value is missing.</summary>
        public static double GetNumericValueFormLegalValue(string legalValue, ISymbol device, string propertyName)
        {
            double? value = TryGetNumericValueFormLegalValue(legalValue, device, propertyName);
            if (value == null)
                throw new ArgumentException(string.Format("{0} has no legal value '{1}'.", propertyName, legalValue));
            return value.Value;
        }

        /// <summary>The number of a property's legal value by its name, or null.</summary>
        public static double? TryGetNumericValueFormLegalValue(string legalValue, ISymbol device, string propertyName)
        {
            INumericProperty property = device == null ? null : device.Child(propertyName) as INumericProperty;
            if (property == null)
                return null;
            foreach (var value in property.DataType.DiscreteValues)
                if (string.Equals(value.Key, legalValue, StringComparison.OrdinalIgnoreCase))
                    return value.Value;
            return null;
        }

        /// <summary>Creates a step of the symbol and adds it to the first time step of the stage.</summary>
        public static ISymbolStep CreateStep(ISymbol symbol, IEditorComponent component, SeparationMethodStage stage)
        {
            ISymbolStep step = component.EditMethod.CreateStep(symbol, component);
            component.EditMethod.Stages.GetFirstTimeStepOfStage(stage, true).SymbolSteps.Add(step);
            component.EditMethod.SetModified();
            return step;
        }

        /// <summary>Finds the first step of the symbol in the method.</summary>
        public static bool TryToGetSymbolStep(ISymbol symbol, IEditMethod editMethod, out ISymbolStep step)
        {
            step = StepsOf(editMethod, s => s.Symbol == symbol).FirstOrDefault();
            return step != null;
        }

        /// <summary>Moves the symbol's steps to the first time step of the method's stage with this index.</summary>
        public static void MoveStepInStage(ISymbol symbol, int stageIndex, IEditMethod editMethod)
        {
            if (symbol == null || editMethod == null)
                return;
            IStage stage = editMethod.Stages.ElementAtOrDefault(stageIndex);
            if (stage == null || stage.TimeSteps.Count == 0)
                return;
            ITimeStep target = stage.TimeSteps[0];
            foreach (ISymbolStep step in StepsOf(editMethod, s => s.Symbol == symbol).ToList())
            {
                if (step.TimeStep == target)
                    continue;
                step.Remove();
                target.SymbolSteps.Add(step);
            }
        }

        /// <summary>True when the method holds a step of the device or of a symbol below it.</summary>
        public static bool CheckMethodForSymbolStepsOfDevice(ISymbol device, IEditMethod editMethod)
        {
            if (device == null || editMethod == null)
                return false;
            string prefix = device.Path + ".";
            return StepsOf(editMethod, s => s.Symbol != null && (s.Symbol == device || s.Symbol.Path.StartsWith(prefix, StringComparison.Ordinal))).Any();
        }

        /// <summary>The control of this name (a property name) of type T in the control or below it.</summary>
        public static T FindControlWithName<T>(string name, Control root) where T : Control
        {
            if (root == null)
                return null;
            if (root.Name == name && root is T)
                return (T)root;
            foreach (Control child in root.Controls)
            {
                T found = FindControlWithName<T>(name, child);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static IEnumerable<ISymbolStep> StepsOf(IEditMethod editMethod, Func<ISymbolStep, bool> predicate)
        {
            return editMethod.Stages.GetAllTimeSteps().SelectMany(t => t.SymbolSteps).Where(s => !s.Removed && predicate(s));
        }
    }
}
