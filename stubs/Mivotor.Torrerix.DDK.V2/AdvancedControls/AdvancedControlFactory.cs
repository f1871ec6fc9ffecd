// Stand-in for the DDK's advanced control factory (namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls):
// makes the symbol-bound controls of AdvancedControls.cs for properties of a device; a control whose
// property the device does not have is not made (null).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls
{
    public static class AdvancedControlFactory
    {
        public static ControlledPropertyControl CreateControlledPropertyControl(ISymbol device, string controlProperty, string label)
        {
            return Has(device, controlProperty) ? new ControlledPropertyControl(device, controlProperty, null, label, null) : null;
        }

        public static ControlledPropertyControl CreateControlledPropertyControl(ISymbol device, string controlProperty, string nominalProperty, string controlLabel, string nominalLabel)
        {
            return Has(device, controlProperty) ? new ControlledPropertyControl(device, controlProperty, nominalProperty, controlLabel, nominalLabel) : null;
        }

        public static ControlledPropertyWithHeadlineControl CreateControlledPropertyWithHeadlineControl(ISymbol device, string controlProperty, string nominalProperty,
            string controlLabel, string nominalLabel, string headline)
        {
            return Has(device, controlProperty) ? new ControlledPropertyWithHeadlineControl(device, controlProperty, nominalProperty, controlLabel, nominalLabel, headline) : null;
        }

        /// <summary>A control property's check box with two radio buttons choosing the mode property (0, 1), each with its value.</summary>
        public static ControlledRadioButtonsControl CreateControlledRadioButtonsControl(ISymbol device, string controlProperty, string firstNominal, string secondNominal,
            string modeProperty, string controlLabel, string firstText, string secondText, string nominalLabel)
        {
            if (!Has(device, controlProperty) || !Has(device, modeProperty))
                return null;
            return new ControlledRadioButtonsControl(device, controlProperty, modeProperty, controlLabel, new[] { firstText, secondText },
                new[] { firstNominal, secondNominal }, nominalLabel);
        }

        /// <summary>A label and two radio buttons choosing the property's value (0, 1 unless defined otherwise).</summary>
        public static ControlledRadioButtonsControl CreateRadioButtonPropertyWithLabelControl(ISymbol device, string property, string label,
            string firstText, string secondText, bool controlled)
        {
            if (!Has(device, property))
                return null;
            return new ControlledRadioButtonsControl(device, null, property, label, new[] { firstText, secondText }, null, null);
        }

        public static LegalValuesPropertyControl CreateLegalValuesPropertyControl(ISymbol device, string property, string label)
        {
            return Has(device, property) ? new LegalValuesPropertyControl(device, property, label, false) : null;
        }

        public static LegalValuesPropertyControl CreateLegalValuesPropertyWithRangeLabelControl(ISymbol device, string property, string label)
        {
            return Has(device, property) ? new LegalValuesPropertyControl(device, property, label, true) : null;
        }

        public static SimpleNumericPropertyControl CreateSimpleNumericPropertyControl(ISymbol device, string property, string label)
        {
            return Has(device, property) ? new SimpleNumericPropertyControl(device, property, label) : null;
        }

        /// <summary>The control of the definition with the controls its conditions enable (null when the property is missing).</summary>
        public static Control Create(AdvancedPropertyControlDefinition definition, ISymbol device)
        {
            return TryCreate(definition, device);
        }

        public static Control TryCreate(AdvancedPropertyControlDefinition definition, ISymbol device)
        {
            if (definition == null || !Has(device, definition.Property))
                return null;
            var property = (INumericProperty)device.Child(definition.Property);
            AdvancedControlBase control;
            switch (definition.ControlType)
            {
                case ControlType.CheckBox:
                    control = new ControlledPropertyControl(device, definition.Property, null, definition.Label, null);
                    break;
                case ControlType.ComboBox:
                case ControlType.Dropdown:
                case ControlType.LegalValues:
                    control = new LegalValuesPropertyControl(device, definition.Property, definition.Label, false);
                    break;
                case ControlType.Default:
                    control = property.DataType.DiscreteValues.Any()
                        ? (AdvancedControlBase)new LegalValuesPropertyControl(device, definition.Property, definition.Label, false)
                        : new SimpleNumericPropertyControl(device, definition.Property, definition.Label);
                    break;
                default:
                    control = new SimpleNumericPropertyControl(device, definition.Property, definition.Label);
                    break;
            }
            var conditional = definition as AdvancedPropertyConditionalControlDefinition;
            if (conditional != null)
                foreach (Condition condition in conditional.Conditions)
                    control.AddEnableCondition(condition, control);
            return control;
        }

        /// <summary>The controls of the definitions whose properties the device has.</summary>
        public static List<Control> TryCreate(IEnumerable<AdvancedPropertyControlDefinition> definitions, ISymbol device)
        {
            var result = new List<Control>();
            if (definitions != null)
                foreach (AdvancedPropertyControlDefinition definition in definitions)
                {
                    Control control = TryCreate(definition, device);
                    if (control != null)
                        result.Add(control);
                }
            return result;
        }

        /// <summary>The controls of the definitions on a top-down flow panel.</summary>
        public static Control TryCreateControlsOnFlowPanel(IEnumerable<AdvancedPropertyControlDefinition> definitions, ISymbol device)
        {
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            panel.Controls.AddRange(TryCreate(definitions, device).ToArray());
            return panel;
        }

        private static bool Has(ISymbol device, string property)
        {
            return device != null && !string.IsNullOrEmpty(property) && device.Child(property) is INumericProperty;
        }
    }
}
