using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace CmHelpers
{
    /// <summary>Reads the program steps of a run context: which symbols a method uses and with which values.</summary>
    public static class PreflightHelper
    {
        static IEnumerable<IProgramStep> Steps(IRunContext runContext)
        {
            if (runContext == null || runContext.ProgramSteps == null)
            {
                return Enumerable.Empty<IProgramStep>();
            }
            return runContext.ProgramSteps;
        }

        /// <summary>
        /// The symbol's path as the user writes it in a step (e.g. "Inlet1.Temperature.Nominal"): the name of the
        /// device it belongs to and its own. A device's owner is no part of it, and a structure is named "Device.Struct".
        /// </summary>
        public static string BuildQualifiedSymbolName(ISymbol symbol, IDevice root)
        {
            if (symbol == null)
            {
                return string.Empty;
            }
            IDevice device = symbol is IDevice ? null : OwnerOf(symbol);
            return device != null ? device.Name + "." + symbol.Name : symbol.Name;
        }

        /// <summary>The device a property, command or device belongs to.</summary>
        public static IDevice OwnerOf(ISymbol symbol)
        {
            var property = symbol as IProperty;
            if (property != null)
            {
                return property.Device;
            }
            var command = symbol as ICommand;
            if (command != null)
            {
                return command.Owner;
            }
            var device = symbol as IDevice;
            return device != null ? device.Owner : null;
        }

        /// <summary>True when any device's Inject command is in the method.</summary>
        public static bool ContainsInjectCommand(IRunContext runContext)
        {
            return Steps(runContext).OfType<ICommandStep>().Any(step => step.Command != null && step.Command.Name == "Inject");
        }

        public static IEnumerable<ICommandStep> GetCommandSteps(IRunContext runContext, ICommand command)
        {
            return GetCommandSteps(runContext, new List<ICommand> { command });
        }

        public static IEnumerable<ICommandStep> GetCommandSteps(IRunContext runContext, IList<ICommand> commands)
        {
            return Steps(runContext).OfType<ICommandStep>().Where(step => commands.Contains(step.Command)).ToList();
        }

        public static IEnumerable<IPropertyAssignmentStep> GetPropertyAssignmentSteps(IRunContext runContext, IProperty property)
        {
            return Steps(runContext).OfType<IPropertyAssignmentStep>().Where(step => step.Property == property).ToList();
        }

        public static double? GetDoubleValueFromPropertyStep(IPropertyAssignmentStep step)
        {
            return step != null ? ValueOf(step.Value) : null;
        }

        public static int? GetIntValueFromPropertyStep(IPropertyAssignmentStep step)
        {
            double? value = GetDoubleValueFromPropertyStep(step);
            return value.HasValue ? (int?)(int)Math.Round(value.Value) : null;
        }

        /// <summary>A property value as a number (null for strings and empty values).</summary>
        public static double? ValueOf(IPropertyValue value)
        {
            var intValue = value as IIntPropertyValue;
            if (intValue != null)
            {
                return intValue.Value;
            }
            var doubleValue = value as IDoublePropertyValue;
            return doubleValue != null ? doubleValue.Value : null;
        }

        /// <summary>The property's current value as a number.</summary>
        public static double? CurrentValueOf(IProperty property)
        {
            var intProperty = property as IIntProperty;
            if (intProperty != null)
            {
                return intProperty.Value;
            }
            var doubleProperty = property as IDoubleProperty;
            return doubleProperty != null ? doubleProperty.Value : null;
        }

        /// <summary>
        /// The value the property has when the method starts: its first assignment in the method,
        /// else its value in the precondition, else its current value.
        /// </summary>
        public static double? GetPropertyValueAsDouble(IRunContext runContext, IProperty property)
        {
            if (property == null)
            {
                return null;
            }
            IPropertyAssignmentStep first = GetPropertyAssignmentSteps(runContext, property)
                .OrderBy(step => step.RetentionTime.HundredthSeconds).FirstOrDefault();
            if (first != null)
            {
                return ValueOf(first.Value);
            }
            if (runContext != null && property.Device != null)
            {
                IPropertyState state = runContext.Precondition(property.Device);
                double? value = state != null ? ValueOf(state.PropertyValue(property)) : null;
                if (value.HasValue)
                {
                    return value;
                }
            }
            return CurrentValueOf(property);
        }

        public static int? GetPropertyValueAsInt(IRunContext runContext, IProperty property)
        {
            double? value = GetPropertyValueAsDouble(runContext, property);
            return value.HasValue ? (int?)(int)Math.Round(value.Value) : null;
        }

        /// <summary>True when a step of the method writes the property, runs the command or ramps the property.</summary>
        public static bool IsUsed(IRunContext runContext, ISymbol symbol)
        {
            if (symbol == null)
            {
                return false;
            }
            foreach (IProgramStep step in Steps(runContext))
            {
                var assignment = step as IPropertyAssignmentStep;
                if (assignment != null && assignment.Property == symbol)
                {
                    return true;
                }
                var command = step as ICommandStep;
                if (command != null && command.Command == symbol)
                {
                    return true;
                }
                var ramp = step as IRampStep;
                if (ramp != null && ramp.Property == symbol)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
