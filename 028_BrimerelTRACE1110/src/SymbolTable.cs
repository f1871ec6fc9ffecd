/*
 * Validates property and command symbol definitions for a device, then creates the matching
 * Torrerix structs, properties and commands through the driver's DDK, and keeps maps from each
 * created symbol back to its definition. The public CreateProperty and CreateCommand each first
 * run a validator that logs every problem it finds through the driver's DumpWithTime. They then
 * run a duplicate check, and only after that dispatch to a private overload for the symbol type.
 * Created properties and commands are recorded both here and in the driver's global maps, paired
 * with their device. Struct members are looked up through m_Structs, so a struct must be created
 * through this table before any property that names it as StructParent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Torrerix.Symbols;
using CmHelpers;
using Brimerel.TRACE1110.Properties;

using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;


namespace Brimerel.TRACE1110
{
    /// <summary>
    /// Table mapping Torrerix Symbols to device property values
    /// </summary>
    [Localizable(false)]
    internal class SymbolTable
    {
        #region Non-Public Data

        /// <summary>
        /// Owning driver, used for logging through DumpWithTime, for type creation through its DDK,
        /// for the global property and command maps, and for config lookups through
        /// PropSymbolFactory.
        /// </summary>
        private readonly TRACE1110Driver m_Driver = null;
        
        /// <summary>
        /// Maps each created string, double or int property to the definition it was built from.
        /// Structs are never added here, only to m_Structs. The GetProperty lookups scan this map.
        /// </summary>
        public readonly Dictionary<IProperty, PropertySymbolDefinition> Properties = null;
        /// <summary>
        /// Structs created by this table, keyed by struct name. PropertySymbolAlreadyExists reads
        /// it to reject duplicate struct names, and the private overloads read it to find the
        /// parent of a struct member.
        /// </summary>
        private readonly Dictionary<string, IStruct> m_Structs = null;
        /// <summary>
        /// Maps each created command to its definition. CommandSymbolAlreadyExists and GetCommand
        /// scan it.
        /// </summary>
        public readonly Dictionary<ICommand, CommandSymbolDefinition> Commands = null;

        #endregion // Non-Public Data


        #region SymbolTable Lifetime

        /// <summary>
        /// All three maps start empty, so lookups made before any Create call return null and
        /// duplicate checks find nothing.
        /// </summary>
        internal SymbolTable(TRACE1110Driver driver)
        {
            m_Driver = driver;
            Properties = new Dictionary<IProperty, PropertySymbolDefinition> ();
            m_Structs = new Dictionary<string, IStruct> ();
            Commands = new Dictionary<ICommand, CommandSymbolDefinition> ();
        }

        /// <summary>
        /// Clears all symbol information that is not absolutely required for operation.
        /// </summary>
        public void ClearSymbols()
        {
            // Empties only the three tables held here. The driver's GlobalProperties and
            // GlobalCommands are not touched by this method, and neither are the symbols already
            // created on the device.
            Properties.Clear();
            m_Structs.Clear();
            Commands.Clear();
        }

        #endregion // SymbolTable Lifetime


        #region Multiple Symbol Support

        /// <summary>
        /// Returns true when every named value lies in [min, max], bounds included. A null or empty
        /// list counts as in range. Example: min 0, max 5 and values ("a",2),("b",7) give false as
        /// soon as "b" is reached.
        /// </summary>
        private bool NamedValuesInRange(List<KeyValuePair<string, double>> namedValues, double min, double max)
        {
            bool res = true;
            if (namedValues != null)
            {
                // Stops at the first value outside the range, because one failure already decides
                // the result.
                foreach (KeyValuePair<string, double> item in namedValues)
                {
                    if ((item.Value < min) || (item.Value > max))
                    {
                        res = false;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Integer twin of the double overload: a null or empty list passes, and the first value
        /// below min or above max returns false.
        /// </summary>
        private bool NamedValuesInRange(List<KeyValuePair<string, int>> namedValues, int min, int max)
        {
            bool res = true;
            if (namedValues != null)
            {
                foreach (KeyValuePair<string, int> item in namedValues)
                {
                    if ((item.Value < min) || (item.Value > max))
                    {
                        res = false;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Checks plain legal values against an inclusive range. Example: min 1, max 3 with {1, 3}
        /// passes, while {0} fails. A null list passes.
        /// </summary>
        private bool LegalValuesInRange(List<double> legalValues, double min, double max)
        {
            bool res = true;
            if (legalValues != null)
            {
                foreach (double value in legalValues)
                {
                    if ((value < min) || (value > max))
                    {
                        res = false;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Integer version of the legal-value range check, with the same null and empty handling as
        /// the double version.
        /// </summary>
        private bool LegalValuesInRange(List<int> legalValues, int min, int max)
        {
            bool res = true;
            if (legalValues != null)
            {
                foreach (int value in legalValues)
                {
                    if ((value < min) || (value > max))
                    {
                        res = false;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Logs one rule breach. Passing "not" gives the "must not be specified" wording, and
        /// passing "" gives the required wording. Example: ("Min","not",def) logs "Min must not be
        /// specified for Double property" followed by the quoted name.
        /// </summary>
        private void OutputPropertySymbolError(string item, string not, PropertySymbolDefinition propSymDef)
        {
            var format = "CreateProperty - {0} must {1} be specified for {2} property \"{3}\".";
            var text = string.Format(CultureInfo.InvariantCulture, format, item, not, propSymDef.SymbolType, propSymDef.Name);
            m_Driver.DumpWithTime(text);
        }
        
        /// <summary>
        /// Same message scheme as OutputPropertySymbolError, but it names both the parameter and
        /// the command it belongs to.
        /// </summary>
        private void OutputCommandSymbolParameterError(string item, string not, CommandSymbolDefinition.CommandParameterDefinition paramDef, CommandSymbolDefinition cmdSymDef)
        {
            var format = "CreateProperty - {0} must {1} be specified for double parameter \"{2}\" for command \"{3}\".";
            var text = string.Format(CultureInfo.InvariantCulture, format, item, not, paramDef.Name, cmdSymDef.Name);
            m_Driver.DumpWithTime(text);
        }

        #region Validation of property symbol settings

        /// <summary>
        /// Struct definitions may carry only a name and an audit level. Every other setting that is
        /// set adds an error, so all offending settings are reported in one pass rather than only
        /// the first.
        /// </summary>
        private bool PropertySymbolSettingsValidForStruct(PropertySymbolDefinition propSymDef)
        {
            bool res = true;
            // A struct is keyed by name in m_Structs, so it cannot be identified by a standard
            // property ID alone.
            if (!propSymDef.IsNameSet())
            {
                res = false;
                const string format = "CreateProperty - name must be specified for Struct property.";
                var text = string.Format(CultureInfo.InvariantCulture, format);
                m_Driver.DumpWithTime(text);
            }
            // Checks only that an audit level was set. Whether the value is one of the accepted
            // levels is checked later, in PropertySymbolSettingsValid.
            if (!propSymDef.IsAuditLevelSet())
            {
                res = false;
                OutputPropertySymbolError("AuditLevel", "", propSymDef);
            }
            // Struct symbols carry no value type, so every value-related setting from here down is
            // rejected for them.
            if (propSymDef.IsStandardPropertyIdSet())
            {
                res = false;
                OutputPropertySymbolError("StandardPropertyID", "not", propSymDef);
            }
            if (propSymDef.IsNamedIntValuesSet())
            {
                res = false;
                OutputPropertySymbolError("NamedValues", "not", propSymDef);
            }
            if (propSymDef.IsNamedDoubleValuesSet())
            {
                res = false;
                OutputPropertySymbolError("NamedValues", "not", propSymDef);
            }
            if (propSymDef.IsLegalIntValuesSet())
            {
                res = false;
                OutputPropertySymbolError("LegalValues", "not", propSymDef);
            }
            if (propSymDef.IsLegalDoubleValuesSet())
            {
                res = false;
                OutputPropertySymbolError("LegalValues", "not", propSymDef);
            }
            if (propSymDef.IsStringLengthSet())
            {
                res = false;
                OutputPropertySymbolError("StringLength", "not", propSymDef);
            }
            if (propSymDef.IsMinDoubleSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxDoubleSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            if (propSymDef.IsNoDigitsSet())
            {
                res = false;
                OutputPropertySymbolError("NoDigits", "not", propSymDef);
            }
            if (propSymDef.IsRampedSet())
            {
                res = false;
                OutputPropertySymbolError("Ramped", "not", propSymDef);
            }
            if (propSymDef.IsUnitSet())
            {
                res = false;
                OutputPropertySymbolError("Unit", "not", propSymDef);
            }
            // A unit taken from config is reported under the same "Unit" label as a literal unit,
            // so the log does not say which of the two was set.
            if (propSymDef.IsUnitFromConfigSet())
            {
                res = false;
                OutputPropertySymbolError("Unit", "not", propSymDef);
            }
            if (propSymDef.IsMinIntSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxIntSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            // Min and max taken from config are rejected with the same labels as literal limits.
            if (propSymDef.IsMinFromConfigSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxFromConfigSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            if (propSymDef.IsSnapshotFromConfigSet())
            {
                res = false;
                OutputPropertySymbolError("SnapshotFromConfig", "not", propSymDef);
            }
            if (propSymDef.IsSetEnvVariableSet())
            {
                res = false;
                OutputPropertySymbolError("SetEnvVariable", "not", propSymDef);
            }
            if (propSymDef.IsGetCommandSet())
            {
                res = false;
                OutputPropertySymbolError("GetCommand", "not", propSymDef);
            }
            if (propSymDef.IsGetCmdOutputParameterSet())
            {
                res = false;
                OutputPropertySymbolError("GetCmdOutputParameter", "not", propSymDef);
            }
            if (propSymDef.IsGetUsageSet())
            {
                res = false;
                OutputPropertySymbolError("GetUsage", "not", propSymDef);
            }
            if (propSymDef.IsSetCommandSet())
            {
                res = false;
                OutputPropertySymbolError("SetCommand", "not", propSymDef);
            }
            if (propSymDef.IsSetCmdInputParameterSet())
            {
                res = false;
                OutputPropertySymbolError("SetCmdInputParameter", "not", propSymDef);
            }
            if (propSymDef.IsSetUsageSet())
            {
                res = false;
                OutputPropertySymbolError("SetUsage", "not", propSymDef);
            }
            if (propSymDef.IsInitialStringValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            if (propSymDef.IsInitialDoubleValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            if (propSymDef.IsInitialIntValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            if (propSymDef.IsInitialValueFromExpressionSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            // A struct cannot itself belong to a struct.
            if (propSymDef.IsStructParentSet())
            {
                res = false;
                OutputPropertySymbolError("StructParent", "not", propSymDef);
            }
            return res;
        }

        /// <summary>
        /// String properties require an audit level and a StringLength, and reject numeric
        /// settings. Get commands and snapshot-from-config are not rejected here, so a string
        /// property can be read-only with a get command.
        /// </summary>
        private bool PropertySymbolSettingsValidForString(PropertySymbolDefinition propSymDef)
        {
            bool res = true;
            if (!propSymDef.IsAuditLevelSet())
            {
                res = false;
                OutputPropertySymbolError("AuditLevel", "", propSymDef);
            }
            if (propSymDef.IsNamedIntValuesSet())
            {
                res = false;
                OutputPropertySymbolError("NamedValues", "not", propSymDef);
            }
            if (propSymDef.IsNamedDoubleValuesSet())
            {
                res = false;
                OutputPropertySymbolError("NamedValues", "not", propSymDef);
            }
            if (propSymDef.IsLegalIntValuesSet())
            {
                res = false;
                OutputPropertySymbolError("LegalValues", "not", propSymDef);
            }
            if (propSymDef.IsLegalDoubleValuesSet())
            {
                res = false;
                OutputPropertySymbolError("LegalValues", "not", propSymDef);
            }
            // StringLength is required here; its value must also be at least 1, which
            // PropertySymbolSettingsValid checks afterwards.
            if (!propSymDef.IsStringLengthSet())
            {
                res = false;
                OutputPropertySymbolError("StringLength", "", propSymDef);
            }
            if (propSymDef.IsMinDoubleSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxDoubleSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            if (propSymDef.IsNoDigitsSet())
            {
                res = false;
                OutputPropertySymbolError("NoDigits", "not", propSymDef);
            }
            if (propSymDef.IsRampedSet())
            {
                res = false;
                OutputPropertySymbolError("Ramped", "not", propSymDef);
            }
            if (propSymDef.IsUnitSet())
            {
                res = false;
                OutputPropertySymbolError("Unit", "not", propSymDef);
            }
            if (propSymDef.IsUnitFromConfigSet())
            {
                res = false;
                OutputPropertySymbolError("Unit", "not", propSymDef);
            }
            if (propSymDef.IsMinIntSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxIntSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            if (propSymDef.IsMinFromConfigSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxFromConfigSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            // String properties may not set an environment variable or have a set command, so any
            // string property fed by a set command is refused.
            if (propSymDef.IsSetEnvVariableSet())
            {
                res = false;
                OutputPropertySymbolError("SetEnvVariable", "not", propSymDef);
            }
            if (propSymDef.IsSetCommandSet())
            {
                res = false;
                OutputPropertySymbolError("SetCommand", "not", propSymDef);
            }
            if (propSymDef.IsSetCmdInputParameterSet())
            {
                res = false;
                OutputPropertySymbolError("SetCmdInputParameter", "not", propSymDef);
            }
            if (propSymDef.IsSetUsageSet())
            {
                res = false;
                OutputPropertySymbolError("SetUsage", "not", propSymDef);
            }
            if (propSymDef.IsInitialDoubleValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            if (propSymDef.IsInitialIntValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            if (propSymDef.IsInitialValueFromExpressionSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            return res;
        }

        /// <summary>
        /// Double properties require an audit level, a min and a max (each literal or from config),
        /// NoDigits, and an initial value (literal or from an expression). Integer-only settings
        /// are rejected.
        /// </summary>
        private bool PropertySymbolSettingsValidForDouble(PropertySymbolDefinition propSymDef)
        {
            bool res = true;
            if (!propSymDef.IsAuditLevelSet())
            {
                res = false;
                OutputPropertySymbolError("AuditLevel", "", propSymDef);
            }
            if (propSymDef.IsNamedIntValuesSet())
            {
                res = false;
                OutputPropertySymbolError("NamedValues", "not", propSymDef);
            }
            if (propSymDef.IsLegalIntValuesSet())
            {
                res = false;
                OutputPropertySymbolError("LegalValues", "not", propSymDef);
            }
            // Named values and legal values are each allowed alone, but not together.
            if (propSymDef.IsNamedDoubleValuesSet() && propSymDef.IsLegalDoubleValuesSet())
            {
                res = false;
                var format = "CreateProperty - both NamedValues and LegalValues must not be specified for {0} property \"{1}\".";
                var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.SymbolType, propSymDef.Name);
                m_Driver.DumpWithTime(text);
            }
            if (propSymDef.IsStringLengthSet())
            {
                res = false;
                OutputPropertySymbolError("StringLength", "not", propSymDef);
            }
            // Either source satisfies the requirement: a literal MinDouble or a MinFromConfig
            // entry.
            if (!(propSymDef.IsMinDoubleSet() || propSymDef.IsMinFromConfigSet()))
            {
                res = false;
                OutputPropertySymbolError("Min", "", propSymDef);
            }
            if (!(propSymDef.IsMaxDoubleSet() || propSymDef.IsMaxFromConfigSet()))
            {
                res = false;
                OutputPropertySymbolError("Max", "", propSymDef);
            }
            // NoDigits is the precision passed to DDK.CreateDouble, so a double property cannot be
            // created without it.
            if (!propSymDef.IsNoDigitsSet())
            {
                res = false;
                OutputPropertySymbolError("NoDigits", "", propSymDef);
            }
            if (propSymDef.IsMinIntSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxIntSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            if (propSymDef.IsInitialStringValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            // Either a literal double or an expression counts as an initial value; having neither
            // is an error.
            if (!(propSymDef.IsInitialDoubleValueSet() || propSymDef.IsInitialValueFromExpressionSet()))
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "", propSymDef);
            }
            if (propSymDef.IsInitialIntValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            return res;
        }

        /// <summary>
        /// Integer counterpart of the double validator. It requires literal or config limits and an
        /// initial value, and rejects double-only settings, NoDigits and Ramped.
        /// </summary>
        private bool PropertySymbolSettingsValidForInt(PropertySymbolDefinition propSymDef)
        {
            bool res = true;
            if (!propSymDef.IsAuditLevelSet())
            {
                res = false;
                OutputPropertySymbolError("AuditLevel", "", propSymDef);
            }
            if (propSymDef.IsNamedDoubleValuesSet())
            {
                res = false;
                OutputPropertySymbolError("NamedValues", "not", propSymDef);
            }
            if (propSymDef.IsLegalDoubleValuesSet())
            {
                res = false;
                OutputPropertySymbolError("LegalValues", "not", propSymDef);
            }
            // As for doubles, named integer values and legal integer values cannot both be given.
            if (propSymDef.IsNamedIntValuesSet() && propSymDef.IsLegalIntValuesSet())
            {
                res = false;
                const string format = "CreateProperty - both NamedValues and LegalValues must not be specified for {0} property \"{1}\".";
                var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.SymbolType, propSymDef.Name);
                m_Driver.DumpWithTime(text);
            }
            if (propSymDef.IsStringLengthSet())
            {
                res = false;
                OutputPropertySymbolError("StringLength", "not", propSymDef);
            }
            if (propSymDef.IsMinDoubleSet())
            {
                res = false;
                OutputPropertySymbolError("Min", "not", propSymDef);
            }
            if (propSymDef.IsMaxDoubleSet())
            {
                res = false;
                OutputPropertySymbolError("Max", "not", propSymDef);
            }
            if (propSymDef.IsNoDigitsSet())
            {
                res = false;
                OutputPropertySymbolError("NoDigits", "not", propSymDef);
            }
            if (propSymDef.IsRampedSet())
            {
                res = false;
                OutputPropertySymbolError("Ramped", "not", propSymDef);
            }
            // Integer limits can also come from config in place of MinInt or MaxInt.
            if (!(propSymDef.IsMinIntSet() || propSymDef.IsMinFromConfigSet()))
            {
                res = false;
                OutputPropertySymbolError("Min", "", propSymDef);
            }
            if (!(propSymDef.IsMaxIntSet() || propSymDef.IsMaxFromConfigSet()))
            {
                res = false;
                OutputPropertySymbolError("Max", "", propSymDef);
            }
            if (propSymDef.IsInitialStringValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            if (propSymDef.IsInitialDoubleValueSet())
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "not", propSymDef);
            }
            // An int property needs InitialIntValue or an initial-value expression.
            if (!(propSymDef.IsInitialIntValueSet() || propSymDef.IsInitialValueFromExpressionSet()))
            {
                res = false;
                OutputPropertySymbolError("InitialValue", "", propSymDef);
            }
            return res;
        }

        /// <summary>
        /// Top-level validator for property definitions. Every check runs and logs its own message,
        /// and the result is false if any of them fails. It is called first by CreateProperty,
        /// before the duplicate check.
        /// </summary>
        private bool PropertySymbolSettingsValid(PropertySymbolDefinition propSymDef)
        {
            bool res = true;
            // Exactly one identity is allowed: a free name or a standard property ID. This check
            // and the next one enforce that.
            if (!propSymDef.IsNameSet() && !propSymDef.IsStandardPropertyIdSet())
            {
                res = false;
                var format = "CreateProperty - illegal symbol definition \"{0}\" - at least name or standardPropertyID must be specified.";
                var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                m_Driver.DumpWithTime(text);
            }
            if (propSymDef.IsNameSet() && propSymDef.IsStandardPropertyIdSet())
            {
                res = false;
                var format = "CreateProperty - illegal symbol definition \"{0}\" - both name and standardPropertyID must not be specified.";
                var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                m_Driver.DumpWithTime(text);
            }
            // Named properties must have help text in the PropertyHelpText resources. Standard
            // properties skip this check, and CreateProperty gives them empty help text.
            if (propSymDef.IsNameSet() && string.IsNullOrEmpty(PropertyHelpers.GetHelpTextForSymbol(propSymDef.Name, PropertyHelpText.ResourceManager)))
            {
                res = false;
                var format = "CreateProperty - helptext must be specified for property \"{0}\".";
                var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                m_Driver.DumpWithTime(text);
            }
            // Only the four listed audit levels are accepted; any other enum value is logged and
            // fails validation.
            switch(propSymDef.AuditLevel)
            {
                case AuditLevel.Off:
                case AuditLevel.LogOnly:
                case AuditLevel.ChromImmediate:
                case AuditLevel.ChromDelayed:
                    break;
                default:
                    {
                        res = false;
                        var format = "CreateProperty - invalid AuditLevel specified for property \"{0}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                        m_Driver.DumpWithTime(text);
                        break;
                    
                    }
            }
            // Selects the per-type validator and any extra value checks by SymbolType. An unknown
            // type fails in the default branch.
            switch (propSymDef.SymbolType)
            {
                case SymbolType.Struct:
                    // The type validator is called before "&& res", so it always runs and logs
                    // even when an earlier check has already failed.
                    res = PropertySymbolSettingsValidForStruct(propSymDef) && res;
                    if(propSymDef.Writeable)
                    {
                        res = false;
                        var format = "CreateProperty - writeable must not be specified for struct property \"{0}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    break;
                case SymbolType.String:
                    res = PropertySymbolSettingsValidForString(propSymDef) && res;
                    // StringLength is the capacity passed to DDK.CreateString, so it must be 1 or
                    // more.
                    if(propSymDef.StringLength < 1)
                    {
                        res = false;
                        var format = "CreateProperty - string length >= 1 must be specified for string property \"{0}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    // A string property always needs a non-null initial value, and the value must
                    // fit the length. Example: StringLength 4 with "ABCDE" (5 chars) is rejected.
                    if(propSymDef.InitialStringValue == null)
                    {
                        res = false;
                        var format = "CreateProperty - initial value has not been specified for property \"{0}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    else if (propSymDef.InitialStringValue.Length > propSymDef.StringLength)
                    {
                        res = false;
                        var format = "CreateProperty - specified initial string \"{0}\" is longer than the maximum string length {1} for property \"{2}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.InitialStringValue, propSymDef.StringLength, propSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    break;
                case SymbolType.Double:
                    res = PropertySymbolSettingsValidForDouble(propSymDef) && res;
                    // The range checks below run only when every earlier check passed. Any earlier
                    // failure, even a missing name, hides range errors until it is corrected.
                    if (res)
                    {
                        // Inverted limits are reported, but the remaining range checks still run
                        // against them.
                        if(propSymDef.MinDouble > propSymDef.MaxDouble)
                        {
                            res = false;
                            var format = "CreateProperty - specified minimum value {0} is greater than the maximum value {1} for property \"{2}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.MinDouble, propSymDef.MaxDouble, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        // The initial value must lie within the inclusive range. Example: min 0,
                        // max 10, initial 12 logs the out-of-range message, while 10 passes.
                        if ((propSymDef.InitialDoubleValue < propSymDef.MinDouble) ||
                            (propSymDef.InitialDoubleValue > propSymDef.MaxDouble))
                        {
                            res = false;
                            var format = "CreateProperty - specified initial value {0} is not within the specified min/max range ({1}, {2}) for property \"{3}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.InitialDoubleValue, propSymDef.MinDouble, propSymDef.MaxDouble, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        // Every named value must sit inside [MinDouble, MaxDouble]. A definition
                        // without named values passes.
                        if (!NamedValuesInRange(propSymDef.NamedDoubleValues, propSymDef.MinDouble, propSymDef.MaxDouble))
                        {
                            res = false;
                            var format = "CreateProperty - not all named values specified are within the specified min/max range ({0}, {1}) for property \"{2}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.MinDouble, propSymDef.MaxDouble, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        // Legal values are checked against the same inclusive range as named
                        // values.
                        if (!LegalValuesInRange(propSymDef.LegalDoubleValues, propSymDef.MinDouble, propSymDef.MaxDouble))
                        {
                            res = false;
                            var format = "CreateProperty - not all legal values specified are within the specified min/max range ({0}, {1}) for property \"{2}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.MinDouble, propSymDef.MaxDouble, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        else if (propSymDef.NoDigits < 0)
                        {
                            res = false;
                            var format = "CreateProperty - NoDigits ({0}) should be >= 0 for property \"{1}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.NoDigits, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                    }
                    break;
                case SymbolType.Int:
                    res = PropertySymbolSettingsValidForInt(propSymDef) && res;
                    // As for doubles, the integer range checks run only when everything above
                    // passed.
                    if (res)
                    {
                        // Integer limits must satisfy MinInt <= MaxInt.
                        if (propSymDef.MinInt > propSymDef.MaxInt)
                        {
                            res = false;
                            var format = "CreateProperty - specified minimum value {0} is greater than the maximum value {1} for property \"{2}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.MinInt, propSymDef.MaxInt, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        // Example: MinInt 1, MaxInt 5, InitialIntValue 0 is rejected because 0 <
                        // 1.
                        if ((propSymDef.InitialIntValue < propSymDef.MinInt) ||
                            (propSymDef.InitialIntValue > propSymDef.MaxInt))
                        {
                            res = false;
                            var format = "CreateProperty - specified initial value {0} is not within the specified min/max range ({1}, {2}) for property \"{3}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.InitialIntValue, propSymDef.MinInt, propSymDef.MaxInt, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        // Named integer values must fall within [MinInt, MaxInt]; null lists pass.
                        if (!NamedValuesInRange(propSymDef.NamedIntValues, propSymDef.MinInt, propSymDef.MaxInt))
                        {
                            res = false;
                            var format = "CreateProperty - not all named values specified are within the specified min/max range ({0}, {1}) for property \"{2}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.MinInt, propSymDef.MaxInt, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        if (!LegalValuesInRange(propSymDef.LegalIntValues, propSymDef.MinInt, propSymDef.MaxInt))
                        {
                            res = false;
                            var format = "CreateProperty - not all legal values specified are within the specified min/max range ({0}, {1}) for property \"{2}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.MinInt, propSymDef.MaxInt, propSymDef.Name);
                            m_Driver.DumpWithTime(text);
                        }
                    }
                    break;
                // An unsupported symbol type fails here and is never passed on to creation.
                default:
                    res = false;
                    {
                        var format = "CreateProperty - unsupported symbol type {0} for property \"{1}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.SymbolType, propSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    break;
            }

            // Get command settings
            bool getCmdAnySet = propSymDef.IsGetCommandSet() || propSymDef.IsGetCmdOutputParameterSet() || propSymDef.IsGetUsageSet();
            // Get-command settings are all-or-nothing. Example: GetCommand and GetUsage set
            // without GetCmdOutputParameter fails. Setting none of the three is fine.
            bool getCmdAllSet = propSymDef.IsGetCommandSet() && propSymDef.IsGetCmdOutputParameterSet() && propSymDef.IsGetUsageSet();
            if(getCmdAnySet && !getCmdAllSet)
            {
                res = false;
                if (propSymDef.IsNameSet())
                {
                    var format = "CreateProperty - GetCommand, GetParameter and GetUsage should all be specified for property \"{0}\".";
                    var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                    m_Driver.DumpWithTime(text);
                }
                else
                {
                    var format = "CreateProperty - GetCommand, GetParameter and GetUsage should all be specified for standard property \"{0}\".";
                    var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.StandardPropertyId);
                    m_Driver.DumpWithTime(text);
                }
            }

            // Set command settings
            bool setCmdAnySet = propSymDef.IsSetCommandSet() || propSymDef.IsSetCmdInputParameterSet() || propSymDef.IsSetUsageSet();
            // The same all-or-nothing rule applies to SetCommand, SetCmdInputParameter and
            // SetUsage.
            bool setCmdAllSet = propSymDef.IsSetCommandSet() && propSymDef.IsSetCmdInputParameterSet() && propSymDef.IsSetUsageSet();
            if(setCmdAnySet && !setCmdAllSet)
            {
                res = false;
                if (propSymDef.IsNameSet())
                {
                    const string format = "CreateProperty - SetCommand, SetParameter and SetUsage should all be specified for property \"{0}\".";
                    var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                    m_Driver.DumpWithTime(text);
                }
                else
                {
                    var format = "CreateProperty - SetCommand, SetParameter and SetUsage should all be specified for standard property \"{0}\".";
                    var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.StandardPropertyId);
                    m_Driver.DumpWithTime(text);
                }
            }

            // Other set command related validity checks
            if (propSymDef.IsSetCommandSet() && !propSymDef.Writeable)
            {
                // A property that names a set command must be marked writeable, otherwise the
                // command could never be reached through it.
                res = false;
                var format = "CreateProperty - symbol definition \"{0}\" should be writeable because it specifies a set command: {1}.";
                var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name, propSymDef.SetCommand);
                m_Driver.DumpWithTime(text);
            }

            // A property may be fed by a get command or by a snapshot from config, but not by
            // both.
            if (propSymDef.IsGetCommandSet() && propSymDef.IsSnapshotFromConfigSet())
            {
                res = false;
                var format = "CreateProperty - get command and snapshot from config should not both be set for property \"{0}\".";
                var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                m_Driver.DumpWithTime(text);
            }

            // No more checks...
            return res;
        }

        /// <summary>
        /// Returns true and logs when the definition was already used. For structs this is judged
        /// by name in m_Structs; for other types, by whether the same definition is already a value
        /// in Properties.
        /// </summary>
        private bool PropertySymbolAlreadyExists(PropertySymbolDefinition propSymDef)
        {
            bool res = false;
            // Because && binds tighter than ||, this reads as (struct and name taken) or
            // (non-struct and definition already present).
            if ((propSymDef.SymbolType == SymbolType.Struct) && (m_Structs.ContainsKey(propSymDef.Name))
                ||
                (propSymDef.SymbolType != SymbolType.Struct) && (Properties.ContainsValue (propSymDef)))
            {
                res = true;
                if (propSymDef.IsNameSet())
                {
                    var format = "CreateProperty - Property \"{0}\" cannot be created - a duplicate property is not allowed.";
                    var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.Name);
                    m_Driver.DumpWithTime(text);
                }
                else
                {
                    var format = "CreateProperty - Standard Property \"{0}\" cannot be created - a duplicate property is not allowed.";
                    var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.StandardPropertyId);
                    m_Driver.DumpWithTime(text);
                }
            }
            return res;
        }

        #endregion // Validation of property symbol settings

        /// <summary>
        /// Links a struct member to its struct when its standard ID is SetValue or GetValue, making
        /// it the struct's DefaultSetProperty or DefaultGetProperty. Any other standard ID returns
        /// without a change or a log entry.
        /// </summary>
        internal void AssignStructDefaultProperty(IDevice device, string structParent, StandardPropertyID standardPropertyId, IProperty property)
        {
            // Only these two standard IDs have a default slot on a struct.
            if ((standardPropertyId == StandardPropertyID.SetValue) || (standardPropertyId == StandardPropertyID.GetValue))
            {
                // A missing struct and a null struct entry are logged separately, and neither
                // throws.
                if (m_Structs.ContainsKey (structParent))
                {
                    var stru = m_Structs [structParent];
                    if (stru != null)
                    {
                        switch (standardPropertyId)
                        {
                            case StandardPropertyID.SetValue:
                                stru.DefaultSetProperty = property;
                                break;
                            case StandardPropertyID.GetValue:
                                stru.DefaultGetProperty = property;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        var format = "AssignStructDefaultProperty - Struct \"{0}\" is null.";
                        var text = string.Format(CultureInfo.InvariantCulture, format, structParent);
                        m_Driver.DumpWithTime(text);
                    }
                }
                else
                {
                    var format = "AssignStructDefaultProperty - Struct \"{0}\" cannot be found.";
                    var text = string.Format(CultureInfo.InvariantCulture, format, structParent);
                    m_Driver.DumpWithTime(text);
                }
            }
        }

        /// <summary>
        /// Entry point for one property definition. It validates, rejects duplicates, creates the
        /// symbol for its type, and records it in Properties and the driver's GlobalProperties. It
        /// returns null on any failure, with the reason already logged.
        /// </summary>
        internal ISymbol CreateProperty(IDevice device, PropertySymbolDefinition propSymDef)
        {
            ISymbol res = null;
            // Validation runs first, so the duplicate check and creation are reached only for
            // well-formed definitions.
            if (PropertySymbolSettingsValid (propSymDef) && !PropertySymbolAlreadyExists (propSymDef))
            {
                // Get property helptext from resource dll
                string helpText = string.Empty;
                // Only named properties read help text; standard properties are created without
                // it.
                if (propSymDef.IsNameSet())
                {
                    helpText = PropertyHelpers.GetHelpTextForSymbol (propSymDef.Name, PropertyHelpText.ResourceManager);
                }
                
                // Each value branch registers the new property and may link it as a struct
                // default. The struct branch does neither, and the struct is registered in
                // m_Structs by its own overload.
                switch (propSymDef.SymbolType)
                {
                    // Structs are built by the four-argument overload, which adds them to
                    // m_Structs under their name.
                    case SymbolType.Struct:
                        res = CreateProperty(device, propSymDef.Name, helpText, propSymDef.AuditLevel);
                        break;
                    case SymbolType.String:
                        res = CreateProperty (device, 
                                              propSymDef.Name,
                                              propSymDef.StandardPropertyId, 
                                              helpText, 
                                              propSymDef.AuditLevel,
                                              propSymDef.Writeable,
                                              propSymDef.StructParent, 
                                              propSymDef.StringLength,
                                              propSymDef.InitialStringValue);
                        // Registration happens only after successful creation, so failed
                        // properties never show up in the GetProperty lookups.
                        if (res != null)
                        {
                            Properties.Add (res as IProperty, propSymDef);
                            // The driver-level map pairs the property with its device and
                            // definition, so it can be traced back across all devices.
                            m_Driver.GlobalProperties.Add (res as IProperty, new KeyValuePair <IDevice, PropertySymbolDefinition> (device, propSymDef));
                            // Struct set/get default?
                            if (propSymDef.StructParent != string.Empty)
                            {
                                // Properties inside a struct are offered as the struct's default
                                // set or get property; AssignStructDefaultProperty ignores IDs
                                // other than SetValue and GetValue.
                                AssignStructDefaultProperty(device, propSymDef.StructParent, propSymDef.StandardPropertyId, (IProperty)res);
                            }
                        }
                        else
                        {
                            const string format = "CreateProperty - failed to create string property \"{0}\" for device \"{1}\".";
                            var text  = string.Format(CultureInfo.InvariantCulture, format, PropertySymbolFactory.PropertySymbolNameOrId (propSymDef), device.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        break;
                    case SymbolType.Double:
                        res = CreateProperty (device, 
                                              propSymDef.Name,
                                              propSymDef.StandardPropertyId, 
                                              helpText, 
                                              propSymDef.AuditLevel,
                                              propSymDef.Writeable,
                                              propSymDef.StructParent, 
                                              propSymDef.NamedValuesOnly,
                                              propSymDef.NamedDoubleValues,
                                              propSymDef.LegalDoubleValues,
                                              propSymDef.MinDouble,
                                              propSymDef.MaxDouble,
                                              propSymDef.NoDigits,
                                              propSymDef.Unit,
                                              propSymDef.Ramped,
                                              propSymDef.InitialDoubleValue);
                        if (res != null)
                        {
                            Properties.Add (res as IProperty, propSymDef);
                            m_Driver.GlobalProperties.Add (res as IProperty, new KeyValuePair <IDevice, PropertySymbolDefinition> (device, propSymDef));
                            // Struct set/get default?
                            if (propSymDef.StructParent != string.Empty)
                            {
                                AssignStructDefaultProperty(device, propSymDef.StructParent, propSymDef.StandardPropertyId, (IProperty)res);
                            }
                        }
                        else
                        {
                            const string format = "CreateProperty - failed to create double property \"{0}\" for device \"{1}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, PropertySymbolFactory.PropertySymbolNameOrId (propSymDef), device.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        break;
                    case SymbolType.Int:
                        res = CreateProperty (device, 
                                              propSymDef.Name,
                                              propSymDef.StandardPropertyId, 
                                              helpText, 
                                              propSymDef.AuditLevel,
                                              propSymDef.Writeable,
                                              propSymDef.StructParent,
                                              propSymDef.NamedValuesOnly,
                                              propSymDef.NamedIntValues,
                                              propSymDef.LegalIntValues,
                                              propSymDef.MinInt,
                                              propSymDef.MaxInt,
                                              propSymDef.Unit,
                                              propSymDef.InitialIntValue);
                        if (res != null)
                        {
                            Properties.Add (res as IProperty, propSymDef);
                            m_Driver.GlobalProperties.Add (res as IProperty, new KeyValuePair <IDevice, PropertySymbolDefinition> (device, propSymDef));
                            // Struct set/get default?
                            if (propSymDef.StructParent != string.Empty)
                            {
                                AssignStructDefaultProperty(device, propSymDef.StructParent, propSymDef.StandardPropertyId, (IProperty)res);
                            }
                        }
                        else
                        {
                            const string format = "CreateProperty - failed to create integer property \"{0}\" for device \"{1}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, PropertySymbolFactory.PropertySymbolNameOrId (propSymDef), device.Name);
                            m_Driver.DumpWithTime(text);
                        }
                        break;
                    default:
                        {
                            const string format = "CreateProperty - Unhandled property type \"{0}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, propSymDef.SymbolType);
                            m_Driver.DumpWithTime(text);
                        }
                        break;
                }
            }
            return res;
        }
        
        /// <summary>
        /// Creates a struct on the device, applies the audit level and stores it in m_Structs. A
        /// null result from the device is logged and returned unchanged.
        /// </summary>
        private ISymbol CreateProperty(IDevice device, string name, string helpText, AuditLevel aLevel)
        {
            // Struct creation uses only name and help text; the audit level is applied afterwards.
            IStruct stru = device.CreateStruct (name, helpText);
            if (stru != null)
            {
                stru.AuditLevel = aLevel;
                m_Structs.Add (name, stru);
            }
            else
            {
                const string format = "CreateProperty - failed to create struct \"{0}\" for device \"{1}\".";
                var text = string.Format(CultureInfo.InvariantCulture, format, name, device.Name);
                m_Driver.DumpWithTime(text);
            }
            return stru;
        }

        /// <summary>
        /// Returns the named struct, or null. An empty m_Structs is logged here, while a missing
        /// name in a non-empty table is left for the caller to report.
        /// </summary>
        private IStruct GetStructSymbol(IDevice device, string structName)
        {
            IStruct res = null;
            // The null guard covers the field too, though the constructor always fills it.
            if (m_Structs != null && m_Structs.Count > 0)
            {
                if (m_Structs.ContainsKey (structName))
                {
                    res = m_Structs[structName];
                }
            }
            else
            {
                const string format = "CreateProperty - there are no struct symbols defined for \"{0}\" device.";
                var text = string.Format(CultureInfo.InvariantCulture, format, device.Name);
                m_Driver.DumpWithTime(text);
            }
            return res;
        }

        /// <summary>
        /// Builds a string property of the given capacity either on the device or inside a struct
        /// parent, by name or by standard ID. It then applies the initial value, audit level and
        /// writeable flag.
        /// </summary>
        private ISymbol CreateProperty(IDevice device, string name, StandardPropertyID standardPropertyId, string helpText, AuditLevel aLevel, bool writeable, string structParent, int stringLength, string initialValue)
        {
            IProperty prop = null;
            // An empty structParent selects the device itself. Otherwise the struct must already
            // be in m_Structs.
            if (structParent == string.Empty) // Non-Struct
            {
                if (name != String.Empty) // Non-Standard Property
                {
                    prop = device.CreateProperty(name, helpText, m_Driver.DDK.CreateString (stringLength));
                }
                else // Standard Property
                {
                    prop = device.CreateStandardProperty (standardPropertyId, m_Driver.DDK.CreateString (stringLength));
                }
            }
            else
            {
                // GetStructSymbol returns null when the parent was never created, and the property
                // is then not created at all.
                ISymbol structSymbol = GetStructSymbol(device, structParent);
                if (structSymbol != null)
                {
                    if (name != String.Empty) // Non-Standard Property As Part Of Struct 
                    {
                        prop = ((IStruct)structSymbol).CreateProperty(name, helpText, m_Driver.DDK.CreateString(stringLength));
                    }
                    else // Standard Property As Part Of Struct
                    {
                        prop = ((IStruct)structSymbol).CreateStandardProperty(standardPropertyId, m_Driver.DDK.CreateString(stringLength));
                    }
                }
                else
                {
                    if (name != String.Empty)
                    {
                        const string format = "CreateProperty - cannot create \"{0}\" property because \"{1}\" struct parent symbol does not exist.";
                        var text = string.Format(CultureInfo.InvariantCulture, format, name, structParent);
                        m_Driver.DumpWithTime(text);
                    }
                    else
                    {
                        const string format = "CreateProperty - cannot create \"{0}\" standard property because \"{1}\" struct parent symbol does not exist.";
                        var text = string.Format(CultureInfo.InvariantCulture, format, standardPropertyId, structParent);
                        m_Driver.DumpWithTime(text);
                    }
                }
            }

            // Common to all is the creation of the string property
            if (prop != null)
            {
                // Update initial value
                if (initialValue != string.Empty)
                {
                    ((IStringProperty)prop).Update(initialValue);
                }
                // Now update symbol and property settings
                prop.AuditLevel = aLevel;
                // Reached only for a created property. An initial value equal to string.Empty
                // skipped the Update call just above, and the audit level and writeable flag are
                // applied in every case.
                prop.Writeable = writeable;
            }
            
            return prop;
        }
        
        /// <summary>
        /// Builds a double type from min, max and NoDigits, adds named and legal values, then
        /// creates the property in the device or struct. Any rejected named value aborts creation
        /// and returns null.
        /// </summary>
        private ISymbol CreateProperty(IDevice device, string name, StandardPropertyID standardPropertyId, string helpText, AuditLevel aLevel, bool writeable, string structParent, bool namedValuesOnly, List<KeyValuePair<string, double>> namedValues, List<double> legalValues, double min, double max, int noDigits, string unit, bool ramped, double initialValue)
        {
            IProperty prop = null;
        
            bool valuesOk = true;
            // The type object is built before placement, so the same configured type is used for
            // every target.
            ITypeDouble type = m_Driver.DDK.CreateDouble (min, max, noDigits);
            // Now populate named values on property type
            if (namedValues != null && namedValues.Count > 0)
            {
                // NamedValuesOnly is applied only when there are named values; otherwise the type
                // keeps its default.
                type.NamedValuesOnly = namedValuesOnly;
                foreach (KeyValuePair<string, double> namedValue in namedValues)
                {
                    try
                    {
                        // AddNamedValue may throw ArgumentException for a value it refuses. The
                        // catch logs the key, marks valuesOk false and stops adding values.
                        type.AddNamedValue (namedValue.Key, namedValue.Value);
                    }
                    catch (ArgumentException)
                    {
                        const string format = "CreateProperty - Illegal named value \"{0}\" for \"{1}\" symbol.";
                        var text = string.Format(CultureInfo.InvariantCulture, format, namedValue.Key, name);
                        m_Driver.DumpWithTime(text);
                        valuesOk = false;
                        break;
                    }
                }
            }
            
            // Now populate legal values on property type
            if (legalValues != null && legalValues.Count > 0)
            {
                // Legal values are enforced only when the list is non-empty; a null or empty list
                // leaves the type unrestricted.
                type.EnforceLegalValues = true;
                type.LegalValues = legalValues.ToArray();
            }
            
            // A rejected named value skips creation entirely, so the method returns null and the
            // caller logs the failure.
            if (valuesOk)
            {
                // The unit is set after the value lists and before the type is handed to the
                // device or struct.
                type.Unit = unit;
            
                if (structParent == string.Empty) // Non-Struct
                {
                    if (name != String.Empty) // Non-Standard Property
                    {
                        prop = device.CreateProperty(name, helpText, type);
                    }
                    else // Standard Property
                    {
                        prop = device.CreateStandardProperty(standardPropertyId, type);
                    }
                }
                else
                {
                    // Struct members fail with a log entry when the parent struct is absent from
                    // m_Structs.
                    ISymbol structSymbol = GetStructSymbol(device, structParent);
                    if (structSymbol != null)
                    {
                        if (name != String.Empty) // Non-Standard Property As Part Of Struct 
                        {
                            prop = ((IStruct)structSymbol).CreateProperty(name, helpText, type);
                        }
                        else // Standard Property As Part Of Struct
                        {
                            prop = ((IStruct)structSymbol).CreateStandardProperty(standardPropertyId, type);
                        }
                    }
                    else
                    {
                        if (name != String.Empty)
                        {
                            const string format = "CreateProperty - cannot create \"{0}\" property because \"{1}\" struct parent symbol does not exist.";
                            var text = string.Format(CultureInfo.InvariantCulture, format, name, structParent);
                            m_Driver.DumpWithTime(text);
                        }
                        else
                        {
                            const string format = "CreateProperty - cannot create \"{0}\" standard property because \"{1}\" struct parent symbol does not exist.";
                            var text = string.Format(CultureInfo.InvariantCulture, format, standardPropertyId, structParent);
                            m_Driver.DumpWithTime(text);
                        }
                    }
                }
            
                // Common to all is the creation of the double property
                if (prop != null)
                {
                    // Update initial value?
                    if (!double.IsNegativeInfinity(initialValue))
                    {
                        ((IDoubleProperty)prop).Update(new double?(initialValue));
                    }
                    // Now update symbol and property settings
                    prop.AuditLevel = aLevel;
                    prop.Writeable = writeable;
                    // Negative infinity as initialValue skipped the Update above. RampSyntax
                    // carries the Ramped flag, which only double properties accept.
                    prop.RampSyntax = ramped;
                }
            }
            return prop;
        }
        
        /// <summary>
        /// Integer version of the double builder. There is no NoDigits and no ramp setting, and -1
        /// as initialValue skips the initial Update.
        /// </summary>
        private ISymbol CreateProperty(IDevice device, string name, StandardPropertyID standardPropertyId, string helpText, AuditLevel aLevel, bool writeable, string structParent, bool namedValuesOnly, List<KeyValuePair<string, int>> namedValues, List<int> legalValues, int min, int max, string unit, int initialValue)
        {
            IProperty prop = null;
        
            bool valuesOk = true;
            // The integer type takes only its limits; the named values, legal values and unit are
            // added below.
            ITypeInt type = m_Driver.DDK.CreateInt (min, max);
            // Now populate named values on property type
            if (namedValues != null && namedValues.Count > 0)
            {
                // As for doubles, the named-values-only flag is set only when at least one named
                // value is given.
                type.NamedValuesOnly = namedValuesOnly;
                foreach (KeyValuePair<string, int> namedValue in namedValues)
                {
                    try
                    {
                        type.AddNamedValue (namedValue.Key, namedValue.Value);
                    }
                    catch (ArgumentException)
                    {
                        const string format = "CreateProperty - Illegal named value \"{0}\" for \"{1}\" symbol.";
                        var text = string.Format(CultureInfo.InvariantCulture, format, namedValue.Key, name);
                        m_Driver.DumpWithTime(text);
                        // One refused named value abandons the whole property, not just that
                        // value.
                        valuesOk = false;
                        break;
                    }
                }
            }
            
            // Now populate legal values on property type
            if (legalValues != null && legalValues.Count > 0)
            {
                // Legal values replace the type's legal set only when the list is non-empty.
                type.EnforceLegalValues = true;
                type.LegalValues = legalValues.ToArray();
            }
            
            // Creation and placement are skipped when a named value was refused, and prop stays
            // null.
            if (valuesOk)
            {
                type.Unit = unit;
            
                if (structParent == string.Empty) // Non-Struct
                {
                    if (name != String.Empty) // Non-Standard Property
                    {
                        prop = device.CreateProperty(name, helpText, type);
                    }
                    else // Standard Property
                    {
                        prop = device.CreateStandardProperty(standardPropertyId, type);
                    }
                }
                else
                {
                    // A struct member whose parent is missing is logged by name or standard ID,
                    // matching how it was meant to be created.
                    ISymbol structSymbol = GetStructSymbol(device, structParent);
                    if (structSymbol != null)
                    {
                        if (name != String.Empty) // Non-Standard Property As Part Of Struct 
                        {
                            prop = ((IStruct)structSymbol).CreateProperty(name, helpText, type);
                        }
                        else // Standard Property As Part Of Struct
                        {
                            prop = ((IStruct)structSymbol).CreateStandardProperty(standardPropertyId, type);
                        }
                    }
                    else
                    {
                        if (name != String.Empty)
                        {
                            const string format = "CreateProperty - cannot create \"{0}\" property because \"{1}\" struct parent symbol does not exist.";
                            var text = string.Format(CultureInfo.InvariantCulture, format, name, structParent);
                            m_Driver.DumpWithTime(text);
                        }
                        else
                        {
                            const string format = "CreateProperty - cannot create \"{0}\" standard property because \"{1}\" struct parent symbol does not exist.";
                            var text = string.Format(CultureInfo.InvariantCulture, format, standardPropertyId, structParent);
                            m_Driver.DumpWithTime(text);
                        }
                    }
                }
               
                // Common to all is the creation of the int property
                if (prop != null)
                {
                    // Update initial value?
                    if (initialValue != -1)
                    {
                        ((IIntProperty)prop).Update(new int?(initialValue));
                    }
                    // Now update symbol and property settings
                    prop.AuditLevel = aLevel;
                    // Applied only after a successful creation. An initialValue of -1 left the
                    // property without an initial Update.
                    prop.Writeable = writeable;
                }
            }
            return prop;
        }

        /// <summary>
        /// Finds a created property by struct parent and name with a linear scan of Properties.
        /// There is no break, so if several match, the last one enumerated wins. Returns null when
        /// none match.
        /// </summary>
        public IProperty GetProperty(string structParent, string name)
        {
            // Used to obtain Property IProperty instance using struct parent and 
            // non-standard property name
            IProperty res = null;
            // Structs are not in Properties, so this never returns a struct.
            foreach (KeyValuePair<IProperty, PropertySymbolDefinition> item in Properties)
            {
                if ((item.Value.StructParent == structParent) && (item.Value.Name == name))
                {
                    res = item.Key;
                }
            }
            return res;
        }

        /// <summary>
        /// Same scan as the name overload, but it matches on StandardPropertyId within the given
        /// struct parent.
        /// </summary>
        public IProperty GetProperty(string structParent, StandardPropertyID standardPropertyId)
        {
            // Used to obtain Property IProperty instance using the struct parent and
            // StandardPropertyID or standard property
            IProperty res = null;
            // Every entry is visited; the last match is kept.
            foreach (var item in Properties)
            {
                if ((item.Value.StructParent == structParent) && (item.Value.StandardPropertyId == standardPropertyId))
                {
                    res = item.Key;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the struct registered under name, or null when no struct of that name was
        /// created.
        /// </summary>
        public IStruct GetStruct(string name)
        {
            IStruct res = null;
            if (m_Structs.ContainsKey(name))
            {
                res = m_Structs[name];
            }
            return res;
        }

        #endregion // Multiple Symbol Support


        #region Command Symbol Creation Function

        /// <summary>
        /// Command parameters are always doubles. Each needs a min and a max (literal or config)
        /// and NoDigits; a missing one is reported once per parameter.
        /// </summary>
        private bool CommandSymbolParameterSettingsValidForDouble(CommandSymbolDefinition.CommandParameterDefinition paramDef, CommandSymbolDefinition cmdSymDef)
        {
            bool res = true;
            if (!(paramDef.IsMinDoubleSet() || paramDef.IsMinFromConfigSet()))
            {
                res = false;
                OutputCommandSymbolParameterError("Min", "", paramDef, cmdSymDef);
            }
            if (!(paramDef.IsMaxDoubleSet() || paramDef.IsMaxFromConfigSet()))
            {
                res = false;
                OutputCommandSymbolParameterError("Max", "", paramDef, cmdSymDef);
            }
            if (!paramDef.IsNoDigitsSet())
            {
                res = false;
                OutputCommandSymbolParameterError("NoDigits", "", paramDef, cmdSymDef);
            }
            return res;
        }

        /// <summary>
        /// Validates a command definition: name, help text in CommandHelpText, an accepted audit
        /// level, and each parameter's settings. All problems are logged before false is returned.
        /// </summary>
        private bool CommandSymbolSettingsValid(CommandSymbolDefinition cmdSymDef)
        {
            bool res = true;
            if (!cmdSymDef.IsNameSet())
            {
                res = false;
                const string format = "CreateCommand - illegal command symbol definition - name must be specified.";
                var text = string.Format(CultureInfo.InvariantCulture, format);
                m_Driver.DumpWithTime(text);
            }
            // Help text comes from the command resources, not the property resources used for
            // properties.
            if (cmdSymDef.IsNameSet() && string.IsNullOrEmpty(PropertyHelpers.GetHelpTextForSymbol(cmdSymDef.Name, CommandHelpText.ResourceManager)))
            {
                res = false;
                var format = "CreateCommand - helptext must be specified for command \"{0}\".";
                var text = string.Format(CultureInfo.InvariantCulture, format, cmdSymDef.Name);
                m_Driver.DumpWithTime(text);
            }
            // Accepts the same four audit levels as property definitions.
            switch (cmdSymDef.AuditLevel)
            {
                case AuditLevel.Off:
                case AuditLevel.LogOnly:
                case AuditLevel.ChromImmediate:
                case AuditLevel.ChromDelayed:
                    break;
                default:
                    {
                        res = false;
                        var format = "CreateCommand - invalid AuditLevel specified for command \"{0}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, cmdSymDef.Name);
                        m_Driver.DumpWithTime(text);
                        break;
                    }
            }
            
            // Each parameter is checked, and a failure in one does not stop checks on the rest.
            foreach (var paramDef in cmdSymDef.Parameters)
            {
                bool paramValid = CommandSymbolParameterSettingsValidForDouble(paramDef, cmdSymDef);
                if (!paramValid)
                {
                    res = false;
                }
                // The name, help text, range and NoDigits checks run only once the required
                // settings are present, so a parameter missing its limits gets just the messages
                // above.
                if (paramValid)
                {
                    if (!paramDef.IsNameSet())
                    {
                        res = false;
                        var format = "CreateCommand - illegal command symbol parameter definition for command \"{0}\" - name must be specified.";
                        var text = string.Format(CultureInfo.InvariantCulture, format, cmdSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    if (paramDef.IsNameSet() && string.IsNullOrEmpty(PropertyHelpers.GetHelpTextForSymbol(paramDef.Name, CommandHelpText.ResourceManager)))
                    {
                        res = false;
                        var format = "CreateCommand - helptext must be specified for parameter \"{0}\" for command \"{1}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, paramDef.Name, cmdSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    // Example: MinDouble 5, MaxDouble 2 is rejected. Limits given only through
                    // config are not yet resolved at this point; EvaluateLimitsFromConfig resolves
                    // them during creation.
                    if (paramDef.MinDouble > paramDef.MaxDouble)
                    {
                        res = false;
                        var format = "CreateCommand - specified minimum value {0} is greater than the maximum value {1} for property \"{2}\" for command \"{3}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, paramDef.MinDouble, paramDef.MaxDouble, paramDef.Name, cmdSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                    if (paramDef.NoDigits < 0)
                    {
                        res = false;
                        var format = "CreateCommand - NoDigits ({0}) should be >= 0 for property \"{1}\" for command \"{2}\".";
                        var text = string.Format(CultureInfo.InvariantCulture, format, paramDef.NoDigits, paramDef.Name, cmdSymDef.Name);
                        m_Driver.DumpWithTime(text);
                    }
                }
            }

            return res;
        }
        
        /// <summary>
        /// Reports a duplicate when this definition is already a value in Commands, and logs it by
        /// name when the name is set.
        /// </summary>
        private bool CommandSymbolAlreadyExists(CommandSymbolDefinition cmdSymDef)
        {
            bool res = false;
            // ContainsValue scans every entry, so the cost grows with the number of commands.
            if (Commands.ContainsValue(cmdSymDef))
            {
                res = true;
                if (cmdSymDef.IsNameSet())
                {
                    var format = "CreateCommand - Command \"{0}\" cannot be created - a duplicate command is not allowed.";
                    var text = string.Format(CultureInfo.InvariantCulture, format, cmdSymDef.Name);
                    m_Driver.DumpWithTime(text);
                }
            }
            return res;
        }

        /// <summary>
        /// Linear lookup by command name; the last match wins, and null means none was created.
        /// </summary>
        public ICommand GetCommand(string name)
        {
            ICommand res = null;
            // Stops at no match early, so every command is compared.
            foreach (var item in Commands)
            {
                if (item.Value.Name == name)
                {
                    res = item.Key;
                }
            }
            return res;
        }

        /// <summary>
        /// Replaces MinDouble and MaxDouble with values read from config when their config entries
        /// are set. It parses them as invariant-culture floats and returns false if either lookup
        /// fails to parse. Limits without a config entry stay as defined.
        /// </summary>
        private bool EvaluateLimitsFromConfig(ref CommandSymbolDefinition.CommandParameterDefinition paramDef, IDevice device)
        {
            bool res = true;
            double temp;
            if (paramDef.IsMinFromConfigSet())
            {
                // Example: a config value "2.5" sets MinDouble to 2.5, while "abc" fails TryParse
                // and leaves MinDouble as it was.
                if (double.TryParse(m_Driver.PropSymbolFactory.GetValueFromConfig(paramDef.MinFromConfig, -1, false, device), NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                {
                    paramDef.MinDouble = temp;
                }
                else
                {
                    res = false;
                    var format = "Create Command - failed to get min value from configuration ({0}) for parameter \"{1}\".";
                    var text = string.Format(CultureInfo.InvariantCulture, format, paramDef.MinFromConfig, paramDef.Name);
                    m_Driver.DumpWithTime(text);
                }
            }

            // The max lookup runs even when the min lookup failed, so both failures can be logged
            // in one call.
            if (paramDef.IsMaxFromConfigSet())
            {
                if (double.TryParse(m_Driver.PropSymbolFactory.GetValueFromConfig(paramDef.MaxFromConfig, -1, false, device), NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                {
                    paramDef.MaxDouble = temp;
                }
                else
                {
                    res = false;
                    var format = "Create Property - failed to get max value from configuration ({0}) for parameter \"{1}\".";
                    var text = string.Format(CultureInfo.InvariantCulture, format, paramDef.MaxFromConfig, paramDef.Name);
                    m_Driver.DumpWithTime(text);
                }
            }

            return res;
        }

        /// <summary>
        /// Creates the command on the device, applies the audit level and adds one double parameter
        /// per definition. A parameter whose config limits cannot be read makes the method return
        /// null.
        /// </summary>
        private ISymbol CreateCommand(IDevice device, string name, string helpText, AuditLevel aLevel, List<CommandSymbolDefinition.CommandParameterDefinition> parameters)
        {
            ICommand cmd = null;

            // The command exists on the device before any parameter is added.
            cmd = device.CreateCommand (name, helpText);
            if (cmd != null)
            {
                cmd.AuditLevel = aLevel;
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (CommandSymbolDefinition.CommandParameterDefinition paramDef in parameters)
                    {
                        // The limits are resolved on a local copy passed by ref, and that copy's
                        // min and max feed the type below.
                        CommandSymbolDefinition.CommandParameterDefinition tempParamDef = paramDef;
                        if (EvaluateLimitsFromConfig(ref tempParamDef, device))
                        {
                            // Limits come from the resolved copy, while NoDigits, unit, name and
                            // the optional flag come from the definition as given.
                            ITypeDouble type = m_Driver.DDK.CreateDouble(tempParamDef.MinDouble, tempParamDef.MaxDouble, paramDef.NoDigits);
                            type.Unit = paramDef.Unit;
                            string paramHelpText = PropertyHelpers.GetHelpTextForSymbol (paramDef.Name, CommandHelpText.ResourceManager);
                            var param = cmd.AddParameter (paramDef.Name, paramHelpText, type);
                            // An Optional parameter is created as not Required.
                            param.Required = !paramDef.Optional;
                        }
                        else
                        {
                            // Returning null makes the caller log a failure and skip registering
                            // the command; the remaining parameters are not added.
                            cmd = null;
                            const string format = "Create Command - failed to get min/max values from configuration for command \"{0}\" in module \"{1}\".";
                            var text = string.Format(CultureInfo.InvariantCulture, format, name, device.Name);
                            m_Driver.DumpWithTime(text);
                            break;
                        }
                    }
                }
            }

            return cmd;
        }

        /// <summary>
        /// Entry point for one command definition. It validates, rejects duplicates, creates the
        /// command, and records it in Commands and the driver's GlobalCommands. It returns null on
        /// any failure, with the reason logged.
        /// </summary>
        internal ISymbol CreateCommand(IDevice device, CommandSymbolDefinition cmdSymDef)
        {
            ICommand cmdSym = null;
            // Validation runs before the duplicate check, as for properties.
            if (CommandSymbolSettingsValid (cmdSymDef) && !CommandSymbolAlreadyExists (cmdSymDef))
            {
                // Get command help text from resource dll
                string helpText = PropertyHelpers.GetHelpTextForSymbol (cmdSymDef.Name, CommandHelpText.ResourceManager);

                // Validation has already ensured help text exists for the name, so helpText is
                // non-empty here.
                cmdSym = CreateCommand(device, cmdSymDef.Name, helpText, cmdSymDef.AuditLevel, cmdSymDef.Parameters) as ICommand;
                if (cmdSym != null)
                {
                    // Recorded both locally and in the driver's global map with its device, so
                    // GetCommand and driver-wide lookups can find it.
                    Commands.Add (cmdSym, cmdSymDef);
                    m_Driver.GlobalCommands.Add (cmdSym, new KeyValuePair <IDevice, CommandSymbolDefinition> (device, cmdSymDef));
                }
                else
                {
                    const string format = "CreateCommand - failed to create double command \"{0}\" for device \"{1}\".";
                    var text = string.Format(CultureInfo.InvariantCulture, format, cmdSymDef.Name, device.Name);
                    m_Driver.DumpWithTime(text);
                }
            }
            return cmdSym;
        }

        #endregion // Command Symbol Creation Function

    }
}
