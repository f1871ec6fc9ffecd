using System;
using System.ComponentModel;
using Mivotor.Torrerix.Symbols;
using Brimerel.TRACE1110.Modules;

namespace Brimerel.TRACE1110
{
    /// <summary>
    /// defines one method parameter
    /// </summary>
    public class InstrumentInstruction
    {

        #region constructors

        /// <summary>
        /// class ctor
        /// </summary>
        /// <param name="prop">Torrerix property descriptor</param>
        /// <param name="val">new property value</param>
        /// <param name="varName">variable name if specified</param>
        /// <param name="varValue">value if the specified variable</param>
        internal InstrumentInstruction(IProperty prop, double val, [Localizable(false)] string varName, double varValue)
        {
            // Property instruction. Device and SymDef stay null, so logging uses the property
            // name. Changed values are not logged by default.
            Property = prop;
            Value = val;
            VariableName = varName;
            VariableValue = varValue;
            LogValueIfChanged = false;
        }

        /// <summary>
        /// class ctor
        /// </summary>
        /// <param name="prop">Torrerix property descriptor</param>
        /// <param name="val">new property value</param>
        /// <param name="varName">variable name if specified</param>
        /// <param name="varValue">value if the specified variable</param>
        /// <param name="logValueIfChanged">if set to false, an unchanged value is not logged again</param>
        internal InstrumentInstruction(IProperty prop, double val, string varName, double varValue, bool logValueIfChanged)
        {
            // Same as the constructor above, with the logging flag given by the caller.
            Property = prop;
            Value = val;
            VariableName = varName;
            VariableValue = varValue;
            LogValueIfChanged = logValueIfChanged;
        }

        /// <summary>
        /// class ctor for an action (e.g. start run)
        /// </summary>
        /// <param name="dev">Torrerix device descriptor</param>
        /// <param name="sym">property symbol decored obtained via DecorateProperty() from the SymbolTable columns</param>
        /// <param name="val">value to use in call for attribute Value when the device accesses the GC's TRACE1110's command</param>
        /// <param name="varName">variable name if specified</param>
        /// <param name="varValue">value if the specified variable</param>
        internal InstrumentInstruction(IDevice dev, PropertySymbolDefinition sym, double val, [Localizable(false)] string varName, double varValue)
        {
            // Action instruction. Property stays null, so logging falls through to SymDef and
            // needs a non-null device. LogValueIfChanged keeps its default of false.
            Device = dev;
            SymDef = sym;
            Value = val;
            VariableName = varName;
            VariableValue = varValue;
        }
        #endregion

        /// <summary>
        /// Property holder
        /// </summary>
        internal IProperty Property { get; set; }

        /// <summary>
        /// Property value.
        /// </summary>
        internal double Value { get; set; }

        /// <summary>
        /// For DEbug: if the value for this property has been updated before without its value 
        /// changed it won't be logged if this field is set to false.
        /// </summary>
        internal bool LogValueIfChanged { get; set; }

        /// <summary>
        /// device instance
        /// </summary>
        internal IDevice Device { get; set; }

        /// <summary>
        /// holder for a device symbol
        /// </summary>
        internal PropertySymbolDefinition SymDef { get; set; }

        /// <summary>
        /// Holder for a variable name (besides the property value always a possibly existing variable is included -
        /// used in CmHelper's TraceParameterFunction.ExecuteTraceParameterFunction ONLY )
        /// </summary>
        internal string VariableName { get; set; }

        /// <summary>
        /// holder for variable value
        /// </summary>
        internal double VariableValue { get; set; }
    }
}
