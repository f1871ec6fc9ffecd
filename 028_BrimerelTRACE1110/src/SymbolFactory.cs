/*
 * Reads integer values from device properties and string values from the driver's configuration
 * object, and evaluates condition strings against that configuration. The property lookups hand
 * off to the driver, then GetValueFromProperty converts the found property to an int according to
 * the symbol type. GetValueFromConfig walks a dotted binding by reflection over Driver.Config,
 * picking a list element by type, heater index, methanizer index or row index.
 * SymbolConditionSatisfied splits a condition into parts that must all hold, and each part
 * compares such a config value against a comma list. Lookup failures yield -1 or an empty string
 * and are logged through Driver.DumpWithTime.
 */
using System;
using System.ComponentModel;
using Mivotor.Torrerix.Symbols;
using System.Reflection;
using System.Xml.Serialization;
using GcUtils.Defines;

namespace Brimerel.TRACE1110
{
    class SymbolFactory
    {
        /// <summary>
        /// Shared by every lookup here: property resolution, the Config object read by reflection,
        /// the heater and methanizer index tables, and trace logging.
        /// </summary>
        protected readonly TRACE1110Driver Driver;

        internal SymbolFactory(TRACE1110Driver driver)
        {
            this.Driver = driver;
        }

        protected IProperty GetProperty(IDevice device, string structParent, StandardPropertyID standardPropertyId)
        {
            return Driver.GetProperty(device, structParent, standardPropertyId);
        }

        /// <summary>
        /// A definition with a non-empty Name is resolved by that name; otherwise its
        /// StandardPropertyId is used, so the name wins when both are set.
        /// </summary>
        protected IProperty GetProperty(IDevice device, PropertySymbolDefinition propSymDef)
        {
            IProperty prop;

            if (propSymDef.Name != String.Empty)
            {
                prop = GetProperty(device, propSymDef.StructParent, propSymDef.Name);
            }
            else
            {
                prop = GetProperty(device, propSymDef.StructParent, propSymDef.StandardPropertyId);
            }

            return prop;
        }

        protected IProperty GetProperty(IDevice device, string structParent, [Localizable(false)] string name)
        {
            return Driver.GetProperty(device, structParent, name);
        }

        /// <summary>
        /// Returns -1 when the property cannot be resolved, or when its value is null or of an
        /// unhandled symbol type.
        /// </summary>
        public int GetValueForPropertySymbol(IDevice device, PropertySymbolDefinition propSymDef)
        {
            int retVal = -1;

            IProperty prop = GetProperty(device, propSymDef);
            if (prop != null)
            {
                retVal = GetValueFromProperty(prop, propSymDef.SymbolType);
            }

            return retVal;
        }

        public int GetValueForPropertySymbol(IDevice device, string structParent, [Localizable(false)] string name, SymbolType sType = SymbolType.Numeric)
        {
            int retVal = -1;

            IProperty prop = GetProperty(device, structParent, name);
            if (prop != null)
            {
                retVal = GetValueFromProperty(prop, sType);
            }

            return retVal;
        }

        public int GetValueForPropertySymbol(IDevice device, string structParent, StandardPropertyID standardPropertyId, SymbolType sType)
        {
            int retVal = -1;

            IProperty prop = GetProperty(device, structParent, standardPropertyId);
            if (prop != null)
            {
                retVal = GetValueFromProperty(prop, sType);
            }

            return retVal;
        }

        /// <summary>
        /// Casts the property to the interface matching symType, so a property of another kind
        /// throws InvalidCastException instead of returning -1. Text goes through int.Parse with
        /// the invariant culture and throws on text that is not an integer. Analog truncates toward
        /// zero, so 2.9 gives 2 and -2.9 gives -2. Null values leave -1.
        /// </summary>
        protected int GetValueFromProperty(IProperty prop, SymbolType symType)
        {
            int retVal = -1;
            if (prop != null)
            {
                switch (symType)
                {
                    case SymbolType.Text:
                        var textProp = (IStringProperty)prop;
                        var text = textProp.Value;
                        if (text != null)
                        {
                            retVal = int.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                        }

                        break;
                    case SymbolType.Analog:
                        var doubleProp = (IDoubleProperty)prop;
                        double? doubleValue = doubleProp.Value;

                        if (doubleValue != null)
                        {
                            retVal = (int)doubleValue;
                        }

                        break;
                    case SymbolType.Numeric:
                        var intProp = (IIntProperty)prop;
                        var intValue = intProp.Value;
                        if (intValue != null)
                        {
                            retVal = (int)intValue;
                        }

                        break;
                    default:
                        Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromProperty - Unhandled property type \"{0}\".", symType));

                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Enums become their int value or their name, booleans become "1"/"0" or "true"/"false",
        /// and anything else is formatted with the invariant culture. The numeric form is what
        /// GetValueFromConfig parses when matching type tags.
        /// </summary>
        private static string GetExpressionValueString(object value, bool booleanAndEnumsAsNumber)
        {
            string returnString;
            if (value.GetType().IsEnum)
            {
                returnString = booleanAndEnumsAsNumber ? ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture) : value.ToString();
            }
            else if (value.GetType().ToString().Contains("Boolean"))
            {
                returnString = booleanAndEnumsAsNumber ? ((bool)value) ? "1" : "0" : ((bool)value) ? "true" : "false";
            }
            else
            {
                returnString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
            }
            return returnString;
        }

        /// <summary>
        /// Reads a public instance property by name through reflection and returns null when no
        /// such property exists; callers check the argument for null first because GetType on null
        /// throws.
        /// </summary>
        public static object GetNextLevelProperty(object firstLevelPropertyValue, string nextLevelProperty)
        {
            object nextPropertyValue = null;
            var newPropertyInfo = firstLevelPropertyValue.GetType().GetProperty(nextLevelProperty);
            if (newPropertyInfo != null)
            {
                nextPropertyValue = newPropertyInfo.GetValue(firstLevelPropertyValue, null);
            }
            return nextPropertyValue;
        }

        /// <summary>
        /// Gives the type value that a list element must carry to be chosen. InletType and
        /// DetectorType are read from the device. HeaterType depends on whether the device exposes
        /// DetectorType: if so the value is offset by the row index, so index 2 yields
        /// DetectorType.Heater1 plus 2; if not, it is HeaterType.Heater1. Unknown prefixes are
        /// logged and give -1.
        /// </summary>
        public int GetTypeValueToCheck(IDevice device, string structParent, string name, SymbolType sType, int index)
        {
            int returnVal = -1;
            switch (name)
            {
                case "InletType":
                case "DetectorType":
                    returnVal = GetValueForPropertySymbol(device, structParent, name, sType);
                    break;
                case "HeaterType":
                    if (GetProperty(device, string.Empty, "DetectorType") != null)
                    {
                        returnVal = (int)DetectorType.Heater1 + index;
                    }
                    else
                    {
                        returnVal = (int)HeaterType.Heater1;
                    }

                    break;

                case "Methanizer":
                    returnVal = (int)HeaterType.Methanizer;
                    break;
                default:
                    Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetTypeValueToCheck - value cannot be read for module type prefix: {0}.", name));

                    break;
            }
            return returnVal;
        }

        /// <summary>
        /// Names the property on each config list element that holds the type value compared in
        /// GetValueFromConfig; unknown prefixes give an empty name, which matches no property.
        /// </summary>
        private string GetTypeTagNameToCheck(string name)
        {
            string retrieveTagName = string.Empty;
            switch (name)
            {
                case "InletType":
                case "DetectorType":
                case "Methanizer":
                    retrieveTagName = "Type";
                    break;
                case "HeaterType":
                    retrieveTagName = "AuxHeaterType";
                    break;
                default:
                    Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetTypeTagNameToCheck - cannot deduce type tag name for module type prefix: {0}.", name));

                    break;
            }
            return retrieveTagName;
        }

        /// <summary>
        /// Resolves a binding of up to three dotted levels against Driver.Config and returns the
        /// final value as a string; segments past the third are ignored. Example:
        /// "DetectorType:DetectorList[x].Config.Gain" splits into four tokens; the first becomes
        /// list "DetectorList" with type prefix "DetectorType", the element whose Type matches is
        /// chosen, and its Config.Gain is returned. Any failed level logs and returns an empty
        /// string.
        /// </summary>
        public string GetValueFromConfig(string configBinding, int index, bool booleanAndEnumsAsNumber, IDevice device)
        {
            // index corresponds to index of row, i.e, index of the detector from instrumentic configuration.
            string returnString = string.Empty;
            // Empty segments are dropped, so "A..B" behaves like "A.B" and an empty binding gives
            // no tokens and an empty result.
            var configTagNames = configBinding.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);

            string typeTagName = string.Empty;
            if (configTagNames.Length != 0)
            {
                // checkTypeVal marks the first level as a list to index into; the two index flags
                // pick which index table chooses the element.
                bool checkTypeVal = false;
                int typeValueToCheck = -1;
                bool checkAuxHeaterIndex = false;
                bool checkMethanizerIndex = false;

                // Get type value of detector whose Config needs to be saved. 
                /* Example: configBinding "DetectorList[x]:DetectorType.Config.X.Y".
                 * Modify configBinding by removing type from it, but 
                 * check for the type value while accessing DetectorList from the instrument configuration,
                 * in order to read the Y value for this detector.
                 * Resulting configBinding then becomes "DetectorList[x_].Config.X.Y" 
                 * such that Y (Gain, Range) is read for the specific type of detector.
                 */ 
                if (configTagNames.Length >= 2 && configTagNames[0].Length >= "[x]".Length)
                {
                    // check if there is [x] , [h] or [m] at the end.
                    if (configTagNames[0].Substring((configTagNames[0]).Length - "[x]".Length, "[x]".Length) == "[x]" || configTagNames[0].Substring((configTagNames[0]).Length - "[x]".Length, "[x]".Length) == "[h]" || configTagNames[0].Substring((configTagNames[0]).Length - "[x]".Length, "[x]".Length) == "[m]")
                    {
                        // "[h]" selects the element through the driver's heater index table and
                        // "[m]" through the methanizer index, rather than by the row index itself.
                        checkAuxHeaterIndex = configTagNames[0].Substring((configTagNames[0]).Length - "[x]".Length, "[x]".Length) == "[h]";
                        checkMethanizerIndex = configTagNames[0].Substring((configTagNames[0]).Length - "[x]".Length, "[x]".Length) == "[m]" ;
                        // Strips the three-character marker, so "DetectorType:DetectorList[x]"
                        // becomes "DetectorType:DetectorList".
                        configTagNames[0] = configTagNames[0].Substring(0, (configTagNames[0]).Length - "[x]".Length); // Remove [x]

                        checkTypeVal = true;
                        // Without a ":" prefix the list name stays as is and typeValueToCheck
                        // stays -1, so the element is chosen by index.
                        var configPrefixes = configTagNames[0].Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        if (configPrefixes.Length >= 2)
                        {
                            typeTagName = configPrefixes[0]; // InletType, DetectorType, or HeaterType                            
                            configTagNames[0] = configPrefixes[1];
                            // A prefix whose type value cannot be read also returns -1 here and
                            // silently falls back to index-based selection below.
                            typeValueToCheck = GetTypeValueToCheck(device, string.Empty, typeTagName, SymbolType.Numeric, index);
                        }
                    }
                }

                // A first token naming no Config property leaves the result empty and logs
                // nothing.
                var inletConfigProp = Driver.Config.GetType().GetProperty(configTagNames[0]);
                if (inletConfigProp != null)
                {
                    // With a single token the top-level property is formatted directly in the else
                    // branch below, without the list handling.
                    if (configTagNames.Length >= 2 && configTagNames[1] != string.Empty)
                    {
                        object firstLevelPropertyValue = null;
                        if (checkTypeVal)
                        {
                            // A first level that is not an IList leaves firstLevelPropertyValue
                            // null, which is logged as a failed first part.
                            var properties = inletConfigProp.GetValue(Driver.Config, new object[] { }) as System.Collections.IList;
                            if (properties != null)
                            {                               
                                if (typeValueToCheck == -1) // No type tag, retrieve based on index from DetectorList. 
                                {
                                    if (index != -1)
                                    {
                                        if (checkAuxHeaterIndex)
                                        {
                                            if(Driver.m_HeaterIndexForDetector[index] != -1)
                                            {
                                                // Heater and methanizer indexes are 1-based, so a
                                                // table entry of 2 for detector 0 selects
                                                // properties[1]; -1 means no heater is assigned.
                                                firstLevelPropertyValue = properties[Driver.m_HeaterIndexForDetector[index] - 1];
                                            }
                                            else
                                            {
                                                Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromConfig - value cannot be read from config binding {0} because heaterindex == -1.", configBinding));
                                            }
                                        }
                                        else if (checkMethanizerIndex)
                                        {
                                            // Get the value of the methanizer from the detector list. 
                                            if (Driver.MethzerIndex != -1)
                                            {
                                                firstLevelPropertyValue = properties[Driver.MethzerIndex - 1];
                                            }
                                            else
                                            {
                                                Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromConfig - value cannot be read from config binding {0} because methzerindex == -1.", configBinding));
                                            }
                                        }
                                        else
                                        {
                                            // The row index is used directly and is not checked
                                            // against the list's count, so an index beyond the
                                            // list throws ArgumentOutOfRangeException.
                                            firstLevelPropertyValue = properties[index];
                                        }
                                    }
                                    else
                                    {
                                        Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromConfig - value cannot be read from config binding {0} because index == -1.", configBinding));
                                    }
                                }
                                else // Retrieve based on type tag
                                {
                                    // Takes the first element whose type tag, rendered as a
                                    // number, equals the wanted type value; later matches are
                                    // ignored.
                                    foreach (object obj in properties)
                                    {
                                        var typeTagNameValue = GetNextLevelProperty(obj, GetTypeTagNameToCheck(typeTagName));
                                        if (typeTagNameValue != null)
                                        {
                                            // int.Parse throws if the tag is neither an enum, a
                                            // bool nor an integer-formatted value.
                                            int compareVal = int.Parse(GetExpressionValueString(typeTagNameValue, true), System.Globalization.CultureInfo.InvariantCulture);

                                            if (compareVal == typeValueToCheck)
                                            {
                                                firstLevelPropertyValue = obj;
                                                break;
                                            }
                                        }
                                    }

                                    if (firstLevelPropertyValue == null)
                                    {
                                        Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromConfig - failed to find module with specified type, so value cannot be read."));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-list path: the first level is the Config property's value
                            // itself.
                            firstLevelPropertyValue = inletConfigProp.GetValue(Driver.Config, new object[] { });
                        }

                        if (firstLevelPropertyValue != null)
                        {
                            object secondLevelPropertyValue = GetNextLevelProperty(firstLevelPropertyValue, configTagNames[1]);
                            if (secondLevelPropertyValue != null)
                            {
                                // A present third token must resolve; otherwise the second-level
                                // value is returned as the result.
                                if (configTagNames.Length >= 3 && configTagNames[2] != string.Empty)
                                {
                                    object thirdLevelPropertyValue = GetNextLevelProperty(secondLevelPropertyValue, configTagNames[2]);
                                    if (thirdLevelPropertyValue != null)
                                    {
                                        returnString = GetExpressionValueString(thirdLevelPropertyValue, booleanAndEnumsAsNumber);
                                    }
                                    else
                                    {
                                        Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromConfig - failed to get \"{0}\" level in config binding \"{1}\".", configTagNames[2], configBinding));
                                    }
                                }
                                else
                                {
                                    returnString = GetExpressionValueString(secondLevelPropertyValue, booleanAndEnumsAsNumber);
                                }
                            }
                            else
                            {
                                Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromConfig - failed to get \"{0}\" level in config binding \"{1}\".", configTagNames[1], configBinding));
                            }
                        }
                        else
                        {
                            Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GetValueFromConfig - failed to get the first part in config binding \"{0}\".", configBinding));
                        }
                    }
                    else
                    {
                        // string.Format turns a null property value into an empty string.
                        returnString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", inletConfigProp.GetValue(Driver.Config, new object[] { }));
                    }
                }
            }
            
            return returnString;
        }

        /// <summary>
        /// Compares exactly and case-sensitively with each comma-separated value without trimming,
        /// so in "1, 2" the entry " 2" does not match "2". An empty list gives false.
        /// </summary>
        private bool ExpressionValueMatchesValues(string expressionValue, string values)
        {
            var listOfValues = values.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
            bool retVal = false;
            foreach (string val in listOfValues)
            {
                retVal = expressionValue == val;
                if (retVal)
                {
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Tests one "left==values" or "left!=values" clause. When both operators appear, "=="
        /// wins. Example: "HeaterIndex!=-1" at index 0 with a heater table entry of 3 compares "3"
        /// against "-1", finds no match, and returns true. Missing operators or an empty right side
        /// log and return false.
        /// </summary>
        private bool SingleConditionSatisfied(string singleCondition, int index)
        {
            bool retVal = false;
            // First see if we need to use == or !=
            int equalIndex = singleCondition.IndexOf("==", StringComparison.Ordinal);
            int notEqualIndex = singleCondition.IndexOf("!=", StringComparison.Ordinal);
            int symbolPosition = (equalIndex != -1) ? equalIndex : notEqualIndex;
            if (symbolPosition != -1)
            {
                // split the line into the config binding and the values specified
                var leftSide = singleCondition.Substring(0, symbolPosition);
                string expressionValue;
                if (leftSide == "HeaterIndex") // HeaterIndex has special logic in GetValueFromConfig
                {
                    // HeaterIndex is taken straight from the driver's table because
                    // GetValueFromConfig has no binding for it.
                    expressionValue = Driver.m_HeaterIndexForDetector[index].ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    // Enums and bools are rendered by name here ("true", not "1"), and no device
                    // is passed, so values in the condition must use those names.
                    expressionValue = GetValueFromConfig(leftSide, index, false, null);
                }

                int valuesStart = symbolPosition + 2;
                if (valuesStart < singleCondition.Length)
                {
                    var rightSide = singleCondition.Substring(valuesStart, (singleCondition.Length - valuesStart));
                    bool matchesValuesSpecified = ExpressionValueMatchesValues(expressionValue, rightSide);
                    // "==" needs some value to match; "!=" needs none to match.
                    if ((equalIndex != -1 && matchesValuesSpecified) || (equalIndex == -1 && !matchesValuesSpecified))
                    {
                        retVal = true;
                    }
                }
                else
                {
                    Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "SingleConditionSatisfied - no values specified after == in single Condition value \"{0}\".", singleCondition));
                }
            }
            else
            {
                Driver.DumpWithTime(string.Format(System.Globalization.CultureInfo.InvariantCulture, "SingleConditionSatisfied - no \"==\" or \"!=\" in single Condition value \"{0}\".", singleCondition));
            }
            return retVal;
        }

        /// <summary>
        /// An empty condition counts as satisfied. Otherwise parts split on "##" are all required,
        /// and evaluation stops at the first failing part. A condition made only of separators,
        /// such as "##", leaves no parts and returns false.
        /// </summary>
        public bool SymbolConditionSatisfied(string condition, int index)
        {
            bool retVal = false;
            if (condition == string.Empty)
            {
                retVal = true;
            }
            else
            {
                var singleConditions = condition.Split(new[] {"##"}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string singleCondition in singleConditions)
                {
                    retVal = SingleConditionSatisfied(singleCondition, index);
                    if (!retVal)
                    {
                        break;
                    }
                }
            }

            return retVal;
        }
    }
}
