/*
 * Builds per-module property symbol definitions from an XML resource embedded in the assembly,
 * then turns them into property symbols in a device's symbol table. The constructor parses the
 * whole resource once, in a single forward pass over XmlTextReader nodes, and fills a dictionary
 * keyed by module name. Problems in the resource are written through Driver.DumpWithTime and
 * parsing goes on. CreateSymbols later takes one module's definitions for a device and position
 * index and keeps those whose condition holds. It resolves limits, initial values and units from
 * configuration, creates each property, wires writeable ones to the driver's set handlers and
 * applies any configuration snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Mivotor.Torrerix.Symbols;
using CmHelpers;

namespace Brimerel.TRACE1110
{
    /// <summary>
    /// All parsed definitions live in one dictionary filled during construction. After that the
    /// factory only reads it, so creating symbols for another device or index reuses the same
    /// definitions.
    /// </summary>
    [Localizable(false)]
    class PropertySymbolFactory : SymbolFactory
    {
        /// <summary>
        /// Maps a module name to that module's property definitions, in the order the Property
        /// elements appear in the resource. Each list is a fresh copy made when the Module element
        /// closes, so clearing the parser's working list does not empty it. If a module name
        /// appears twice, only the later block is kept, because the indexer assignment replaces the
        /// entry.
        /// </summary>
        private readonly Dictionary<string, List<PropertySymbolDefinition>> m_TRACE1110PropertySymbolDefinitions;

        // Constructor
        internal PropertySymbolFactory(TRACE1110Driver driver) : base(driver)
        {
            m_TRACE1110PropertySymbolDefinitions = new Dictionary<string, List<PropertySymbolDefinition>>();
            // Parsing runs inside the constructor, so the definitions are ready before any
            // CreateSymbols call. Exceptions the parser does not catch, such as a bad
            // StandardPropertyID, StringLength or NoDigits value, leave the constructor and no
            // factory is created.
            ReadPropertySymbolDefinitionsFromXml();
        }

        /// <summary>
        /// Reads the resource node by node and builds one PropertySymbolDefinition at a time. An
        /// Element node either reads attributes (Module, Property, NamedValue, LegalValue) or
        /// records its name in elementName. The following Text node is then routed by that name to
        /// the matching field. EndElement nodes commit buffered values. The local flags and buffers
        /// below stand in for a nesting stack, so the order in which they are set and reset decides
        /// what is accepted.
        /// </summary>
        private void ReadPropertySymbolDefinitionsFromXml()
        
        {
            // Collects the Property definitions of the Module being read. It is copied into the
            // dictionary and cleared when that Module closes.
            var localPropSymDefinitions = new List<PropertySymbolDefinition>();
            var devType = GetType();
            // The resource name is this type's namespace plus ".PropertySymbolDefinitions.xml", so
            // moving the class to another namespace changes which embedded resource is looked up.
            using (var instr = devType.Assembly.GetManifestResourceStream(devType.Namespace + ".PropertySymbolDefinitions.xml"))
            using (var reader = new XmlTextReader(instr))
            {
            // Name of the last simple element opened. It is never reset at EndElement, so a Text
            // node always goes to the most recent simple element. Several error messages also
            // quote it.
            string elementName = string.Empty;
               
                // NegativeInfinity here and int.MaxValue on the next line are sentinels meaning no
                // Value has been parsed yet for the current NamedValue or LegalValue. A Value of
                // exactly 2147483647 in an Int entry therefore reads as missing and is reported
                // that way when the element closes.
                double namedDoubleValue = double.NegativeInfinity;
                int namedIntValue = int.MaxValue;
                string namedValueName = string.Empty;
                // Set when NamedValuesOnly text of true or false is read. A NamedValues block is
                // accepted only after that, so NamedValuesOnly must come before NamedValues within
                // a Property.
                var namedValueExists = false;
                // True between the start and end of an accepted NamedValues block; NamedValue
                // elements read their attributes only while it is set.
                var expectingNamedValues = false;
                // Buffers the name/int pairs of an Int property's NamedValues block.
                // namedIntegerValues on the next line buffers the name/double pairs of a Double
                // property. Both are copied into the definition and cleared when NamedValues
                // closes.
                var legalDoubleValues = new List<KeyValuePair<string, int>>();
                var namedIntegerValues = new List<KeyValuePair<string, double>>();
                // Set by any LegalValues start, with no precondition, and cleared at its end.
                // LegalValue elements outside it are logged and ignored.
                var expectingLegalValues = false;

                // Buffer for the LegalValue entries of an Int property; the next line does the
                // same for Double. Each is copied into LegalIntValues or LegalDoubleValues when
                // LegalValues closes.
                var legalIntValues = new List<int>();
                var legalDoubleValuesValue = new List<double>();

                // The definition currently being filled. A new instance replaces it each time a
                // Property closes, so fields set by one Property do not carry into the next.
                var propSymDef = new PropertySymbolDefinition();
                var moduleName = string.Empty;
                // Whitespace, comments and other node types match no case below and are skipped.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // The node is an element.
                            switch (reader.Name)
                            {
                                // Container elements carry nothing to read and are accepted
                                // silently, both here and at their end.
                                case "Symbols":
                                    break;

                                case "Properties":
                                    break;

                                case "Commands":
                                    break;

                                case "Module":
                                    // Only the name is recorded here. The definitions read
                                    // afterwards are filed under it when this Module closes.
                                    moduleName = reader.GetAttribute("Name");
                                    break;

                                case "Property":
                                    propSymDef.Name = reader.GetAttribute("Name");
                                    // A missing Name attribute becomes the empty string. The check
                                    // below and PropertySymbolNameOrId both treat that as a
                                    // standard property.
                                    if (propSymDef.Name == null)
                                    {
                                        propSymDef.Name = string.Empty;
                                    }
                                    if (propSymDef.Name == string.Empty)
                                    {
                                        // Unnamed properties are identified by StandardPropertyID
                                        // instead. This parse is outside any try, so an unknown or
                                        // absent attribute throws out of the constructor.
                                        propSymDef.StandardPropertyId = (StandardPropertyID)Enum.Parse(typeof(StandardPropertyID), reader.GetAttribute("StandardPropertyID"));
                                    }
                                    try
                                    {
                                        // An unknown Type is logged and the definition keeps
                                        // whatever SymbolType it already had. Type-dependent
                                        // children read afterwards then follow that type.
                                        propSymDef.SymbolType = (SymbolType)Enum.Parse(typeof(SymbolType), reader.GetAttribute("Type"));
                                    }
                                    catch (ArgumentException)
                                    {
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" type for {1}.",
                                            reader.GetAttribute("Type"), PropertySymbolNameOrId(propSymDef)));
                                    }
                                    if (propSymDef.SymbolType == SymbolType.String)
                                    {
                                        // Gives String properties an empty initial value unless a
                                        // later InitialValue element overrides it.
                                        propSymDef.InitialStringValue = string.Empty;
                                    }
                                    // Condition is stored as text and becomes empty when absent.
                                    // CreatePropertySymbols passes it to SymbolConditionSatisfied
                                    // together with the position index.
                                    propSymDef.Condition = reader.GetAttribute("Condition");
                                    if (propSymDef.Condition == null)
                                    {
                                        propSymDef.Condition = string.Empty;
                                    }
                                    // Cleared for each Property, so a NamedValuesOnly seen in the
                                    // previous property does not admit this one's NamedValues.
                                    namedValueExists = false;
                                    break;

                                // Simple elements whose content arrives in the next Text node.
                                // Only the name is remembered here; the value is handled in the
                                // Text branch.
                                case "StructParent":
                                case "AuditLevel":
                                case "Writeable":
                                case "NamedValuesOnly":
                                case "StringLength":
                                case "ManagedInternally":
                                case "GetCommand":
                                case "GetCmdOutputParam":
                                case "GetUsage":
                                case "GetCmdOutputOptional":
                                case "CmdFailureCausesError":
                                case "SnapshotFromConfig":
                                case "SetCommand":
                                case "SetCmdInputParam":
                                case "SetUsage":
                                case "InitialValue":
                                case "Min":
                                case "Max":
                                case "NoDigits":
                                case "Unit":
                                case "Ramped":
                                case "SetEnvVariable":
                                    elementName = reader.Name;
                                    break;

                                // Reads the Value and Name attributes into the shared buffers; the
                                // pair is committed only when this element ends. If parsing fails,
                                // the error is logged and the sentinel stays in place, so the end
                                // of the element also reports the missing value.
                                case "NamedValue":
                                    if (expectingNamedValues)
                                    {
                                        switch (propSymDef.SymbolType)
                                        {
                                            case SymbolType.Double:
                                                try
                                                {
                                                    namedDoubleValue = double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                                }
                                                catch (Exception)
                                                {
                                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot get Value attribute for Named Value for {0}.", PropertySymbolNameOrId(propSymDef)));
                                                }
                                                // Name may be null when the attribute is absent; it
                                                // is stored in the pair as it is.
                                                namedValueName = reader.GetAttribute("Name");
                                                break;
                                            case SymbolType.Int:
                                                try
                                                {
                                                    // int.Parse rejects decimals, so a Value of 1.5 for
                                                    // an Int property is logged and the entry ends up
                                                    // without a value.
                                                    namedIntValue = int.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                                }
                                                catch (Exception)
                                                {
                                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot get Value attribute for Named Value for {0}.", PropertySymbolNameOrId(propSymDef)));
                                                }
                                                namedValueName = reader.GetAttribute("Name");
                                                break;
                                            // String and Struct properties cannot have named
                                            // values; the element is logged and its attributes are
                                            // not read.
                                            case SymbolType.String:
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a String Property.", elementName));
                                                break;
                                            case SymbolType.Struct:
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a Struct.", elementName));
                                                break;
                                            default:
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" symbol type.", propSymDef.SymbolType));
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Outside an accepted block, a NamedValue is logged only
                                        // if NamedValuesOnly was seen. If it was not, the
                                        // NamedValues start has already logged that its entries
                                        // are ignored, so they are skipped silently.
                                        if (namedValueExists)
                                        {
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: <NamedValue> elements must be within a <NamedValues> block."));
                                        }
                                    }
                                    break;

                                // LegalValue reuses the same value buffers as NamedValue but reads
                                // no Name. The value is committed when the element ends.
                                case "LegalValue":
                                    if (expectingLegalValues)
                                    {
                                        switch (propSymDef.SymbolType)
                                        {
                                            case SymbolType.Double:
                                                try
                                                {
                                                    namedDoubleValue = double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                                }
                                                catch (Exception)
                                                {
                                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot get Value attribute for Legal Value for {0}.", PropertySymbolNameOrId(propSymDef)));
                                                }
                                                break;
                                            case SymbolType.Int:
                                                try
                                                {
                                                    namedIntValue = int.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                                }
                                                catch (Exception)
                                                {
                                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot get Value attribute for Legal Value for {0}.", PropertySymbolNameOrId(propSymDef)));
                                                }
                                                break;
                                            case SymbolType.String:
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a String Property.", elementName));
                                                break;
                                            case SymbolType.Struct:
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a Struct.", elementName));
                                                break;
                                            default:
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" symbol type.", propSymDef.SymbolType));
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: <LegalValue> elements must be within a <LegalValues> block."));
                                    }
                                    break;

                                // Accepted only when namedValueExists is set, that is, when a
                                // NamedValuesOnly element appeared earlier in this Property.
                                // Otherwise the block is logged once and its entries pass through
                                // unread.
                                case "NamedValues":
                                    if (namedValueExists)
                                    {
                                        expectingNamedValues = true;
                                    }
                                    else
                                    {
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: NamedValuesOnly tag must be specified before NamedValues tag for {0}. All its Named Values will be ignored.", PropertySymbolNameOrId(propSymDef)));
                                    }
                                    break;

                                case "LegalValues":
                                    expectingLegalValues = true;
                                    break;

                                // Unknown element names are logged and otherwise ignored. Because
                                // elementName is not updated, their text content goes to whichever
                                // simple element was opened last.
                                default:
                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" element.", reader.Name));
                                    break;
                            }
                            break;

                        // Text is routed by elementName, the last simple element opened.
                        case XmlNodeType.Text:
                            switch (elementName)
                            {
                                case "StructParent":
                                    propSymDef.StructParent = reader.Value;
                                    break;

                                case "AuditLevel":
                                    try
                                    {
                                        // Enum.Parse is case-sensitive here and also accepts a
                                        // numeric string. An unknown name is logged and the
                                        // previous AuditLevel is kept.
                                        propSymDef.AuditLevel = (AuditLevel)Enum.Parse(typeof(AuditLevel), reader.Value);
                                    }
                                    catch (ArgumentException)
                                    {
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" audit level for {1}.",
                                            reader.Value, PropertySymbolNameOrId(propSymDef)));
                                    }
                                    break;

                                case "Writeable":
                                    // Only the exact strings true and false are accepted. Any
                                    // other spelling, such as True, is logged and leaves Writeable
                                    // unchanged.
                                    switch (reader.Value)
                                    {
                                        case "true":
                                            propSymDef.Writeable = true;
                                            break;
                                        case "false":
                                            propSymDef.Writeable = false;
                                            break;
                                        default:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" Writeable value for {1}.", reader.Value, PropertySymbolNameOrId(propSymDef)));
                                            break;
                                    }
                                    break;

                                case "NamedValuesOnly":
                                    // Both true and false mark NamedValuesOnly as seen, which is
                                    // what lets a later NamedValues block through. An unrecognised
                                    // value is logged and does not set the flag.
                                    switch (reader.Value)
                                    {
                                        case "true":
                                            propSymDef.NamedValuesOnly = true;
                                            namedValueExists = true;
                                            break;
                                        case "false":
                                            propSymDef.NamedValuesOnly = false;
                                            namedValueExists = true;
                                            break;
                                        default:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" NamedValuesOnly value for {1}.", reader.Value, PropertySymbolNameOrId(propSymDef)));
                                            break;
                                    }
                                    break;

                                case "StringLength":
                                    // Parsed without a guard, so non-numeric text throws out of
                                    // the constructor.
                                    propSymDef.StringLength = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "ManagedInternally":
                                    switch (reader.Value)
                                    {
                                        case "true":
                                            propSymDef.ManagedInternally = true;
                                            break;
                                        case "false":
                                            propSymDef.ManagedInternally = false;
                                            break;
                                        default:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" ManagedInternally value for {1}.", reader.Value, PropertySymbolNameOrId(propSymDef)));
                                            break;
                                    }
                                    break;

                                case "GetCommand":
                                    propSymDef.GetCommand = reader.Value;
                                    break;

                                case "GetCmdOutputParam":
                                    propSymDef.GetCmdOutputParameter = reader.Value;
                                    break;

                                case "GetUsage":
                                    try
                                    {
                                        // An unknown usage name is logged and the previous
                                        // GetUsage is kept. GetPropertiesForUsage later tests this
                                        // value with a bitwise AND.
                                        propSymDef.GetUsage = (PropertySymbolDefinition.Usage)Enum.Parse(typeof(PropertySymbolDefinition.Usage), reader.Value);
                                    }
                                    catch (ArgumentException)
                                    {
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" usage for {1}.",
                                            reader.Value, PropertySymbolNameOrId(propSymDef)));
                                    }
                                    break;

                                case "GetCmdOutputOptional":
                                    // Any text other than the exact string true, including True,
                                    // gives false, and no error is logged, unlike Writeable.
                                    propSymDef.GetCmdOutputOptional = reader.Value == "true";
                                    break;

                                case "CmdFailureCausesError":
                                    propSymDef.CmdFailureCausesError = reader.Value == "true";
                                    break;

                                case "SnapshotFromConfig":
                                    propSymDef.SnapshotFromConfig = reader.Value;
                                    break;

                                case "SetCommand":
                                    propSymDef.SetCommand = reader.Value;
                                    break;

                                case "SetCmdInputParam":
                                    propSymDef.SetCmdInputParameter = reader.Value;
                                    break;

                                case "SetUsage":
                                    try
                                    {
                                        propSymDef.SetUsage = (PropertySymbolDefinition.Usage)Enum.Parse(typeof(PropertySymbolDefinition.Usage), reader.Value);
                                    }
                                    catch (ArgumentException)
                                    {
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Unknown \"{0}\" usage for {1}.",
                                            reader.Value, PropertySymbolNameOrId(propSymDef)));
                                    }
                                    break;

                                // A value that parses as a number becomes the literal initial
                                // value. Anything else is stored as an expression and resolved per
                                // device and index by EvaluateInitialValuesFromExpression. For
                                // example, 12.5 on a Double sets InitialDoubleValue, while Index
                                // is kept as an expression, and so is 2.5 on an Int because int
                                // parsing fails.
                                case "InitialValue":
                                    switch (propSymDef.SymbolType)
                                    {
                                        case SymbolType.Double:
                                            double doubleValue;
                                            // NumberStyles.Float with invariant culture accepts
                                            // exponents such as 1e3, but a comma decimal such as
                                            // 1,5 fails and is kept as an expression.
                                            if (double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                                            {
                                                propSymDef.InitialDoubleValue = doubleValue;
                                            }
                                            else
                                            {
                                                propSymDef.InitialValueFromExpression = reader.Value;
                                            }
                                            break;
                                        case SymbolType.Int:
                                            int intValue;
                                            if (int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                                            {
                                                propSymDef.InitialIntValue = intValue;
                                            }
                                            else
                                            {
                                                propSymDef.InitialValueFromExpression = reader.Value;
                                            }
                                            break;
                                        case SymbolType.String:
                                            propSymDef.InitialStringValue = reader.Value;
                                            break;
                                        case SymbolType.Struct:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a Struct.", elementName));
                                            break;
                                        default:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" symbol type.", propSymDef.SymbolType));
                                            break;
                                    }
                                    break;

                                // Numeric text sets the limit directly. Other text is kept in
                                // MinFromConfig as a configuration key and resolved by
                                // EvaluateLimitsFromConfig when the symbol is created.
                                case "Min":
                                    switch (propSymDef.SymbolType)
                                    {
                                        case SymbolType.Double:
                                            double minDblValue;
                                            if (double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out minDblValue))
                                            {
                                                propSymDef.MinDouble = minDblValue;
                                            }
                                            else
                                            {
                                                propSymDef.MinFromConfig = reader.Value;
                                            }
                                            break;
                                        case SymbolType.Int:
                                            int minIntValue;
                                            if (int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out minIntValue))
                                            {
                                                propSymDef.MinInt = minIntValue;
                                            }
                                            else
                                            {
                                                propSymDef.MinFromConfig = reader.Value;
                                            }
                                            break;
                                        case SymbolType.String:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a String Property.", elementName));
                                            break;
                                        case SymbolType.Struct:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a Struct.", elementName));
                                            break;
                                        default:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" symbol type.", propSymDef.SymbolType));
                                            break;
                                    }
                                    break;

                                // Same rule as Min, storing into MaxDouble, MaxInt or
                                // MaxFromConfig.
                                case "Max":
                                    switch (propSymDef.SymbolType)
                                    {
                                        case SymbolType.Double:
                                            double maxDblValue;
                                            if (double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out maxDblValue))
                                            {
                                                propSymDef.MaxDouble = maxDblValue;
                                            }
                                            else
                                            {
                                                propSymDef.MaxFromConfig = reader.Value;
                                            }
                                            break;
                                        case SymbolType.Int:
                                            int maxIntValue;
                                            if (int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out maxIntValue))
                                            {
                                                propSymDef.MaxInt = maxIntValue;
                                            }
                                            else
                                            {
                                                propSymDef.MaxFromConfig = reader.Value;
                                            }
                                            break;
                                        case SymbolType.String:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a String Property.", elementName));
                                            break;
                                        case SymbolType.Struct:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element type for a Struct.", elementName));
                                            break;
                                        default:
                                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" symbol type.", propSymDef.SymbolType));
                                            break;
                                    }
                                    break;

                                case "NoDigits":
                                    // Parsed without a guard, like StringLength, so non-numeric
                                    // text throws out of the constructor.
                                    propSymDef.NoDigits = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "Unit":
                                    // A CFG: prefix marks a configuration key: CFG:abc stores abc
                                    // in UnitFromConfig for EvaluateUnitFromConfig, while plain
                                    // text such as mbar is the unit itself. The length check keeps
                                    // Substring from throwing on values shorter than four
                                    // characters. Text of exactly CFG: gives an empty key.
                                    if (reader.Value.Length >= 4 && reader.Value.Substring(0, 4) == "CFG:")
                                    {
                                        propSymDef.UnitFromConfig = reader.Value.Substring(4, reader.Value.Length - 4);
                                    }
                                    else
                                    {
                                        propSymDef.Unit = reader.Value;
                                    }
                                    break;
            
                                case "Ramped":
                                    // Like GetCmdOutputOptional, only the exact string true
                                    // counts; any other text gives false without a log entry.
                                    propSymDef.Ramped = reader.Value == "true";
                                    break;

                                case "SetEnvVariable":
                                    propSymDef.SetEnvVariable = reader.Value == "true";
                                    break;

                                // Reached only while elementName is still empty, that is, for text
                                // that comes before the first simple element in the resource.
                                default:
                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Cannot handle \"{0}\" element value.", elementName));
                                    break;
                            }
                            break;

                        case XmlNodeType.EndElement:
                            switch (reader.Name)
                            {
                                case "Symbols":
                                    break;

                                case "Properties":
                                    break;

                                case "Commands":
                                    break;

                                // Simple elements need no end handling, because their value was
                                // stored from the Text node.
                                case "StructParent":
                                case "AuditLevel":
                                case "Writeable":
                                case "NamedValuesOnly":
                                case "StringLength":
                                case "ManagedInternally":
                                case "GetCommand":
                                case "GetCmdOutputParam":
                                case "GetUsage":
                                case "GetCmdOutputOptional":
                                case "CmdFailureCausesError":
                                case "SnapshotFromConfig":
                                case "SetCommand":
                                case "SetCmdInputParam":
                                case "SetUsage":
                                case "InitialValue":
                                case "Min":
                                case "Max":
                                case "NoDigits":
                                case "Unit":
                                case "Ramped":
                                case "SetEnvVariable":
                                    break;

                                case "Module":
                                    // Stores a copy, so clearing the working list on the next line
                                    // does not empty the stored one. Properties that close outside
                                    // any Module keep accumulating and are filed under the next
                                    // Module to close.
                                    m_TRACE1110PropertySymbolDefinitions[moduleName] = new List<PropertySymbolDefinition>(localPropSymDefinitions);
                                    localPropSymDefinitions.Clear();
                                    moduleName = string.Empty;
                                    break;

                                case "Property":
                                    // Check if the GetCommand, SnapshotFromConfig or ManagedInternally hasn't been set
                                    if (propSymDef.SymbolType != SymbolType.Struct && !propSymDef.IsGetCommandSet() && !propSymDef.IsSnapshotFromConfigSet() && !propSymDef.ManagedInternally)
                                    {
                                        // Struct members are named with their parent in front, so
                                        // a member P of S appears as S."P" property. Struct
                                        // definitions themselves are exempt from this warning.
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Warning reading PropertySymbolDefinitions.xml: {0} module's {1} property symbol does not have GetCommand, SnapshotFromConfig or ManagedInternally set.",
                                            moduleName, propSymDef.IsStructParentSet() ? propSymDef.StructParent + "." + PropertySymbolNameOrId(propSymDef) : PropertySymbolNameOrId(propSymDef)));
                                    }
                                    // The definition is added even when the warning above fired.
                                    // It is then replaced by a fresh definition for the next
                                    // Property.
                                    localPropSymDefinitions.Add(propSymDef);
                                    propSymDef = new PropertySymbolDefinition();
                                    break;

                                // Commits the buffered pair into the buffer for the property's
                                // type and resets the sentinels. When no value was parsed, the
                                // pair is dropped. The error is logged only if NamedValuesOnly was
                                // seen, so entries of a rejected block pass silently.
                                case "NamedValue":
                                    switch (propSymDef.SymbolType)
                                    {
                                        case SymbolType.Double:
                                            if (double.IsNegativeInfinity(namedDoubleValue))
                                            {
                                                if (namedValueExists)
                                                {
                                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Named value for {0} should include a double value.", PropertySymbolNameOrId(propSymDef)));
                                                }
                                                break;
                                            }
                                            namedIntegerValues.Add(new KeyValuePair<string, double>(namedValueName, namedDoubleValue));
                                            namedValueName = string.Empty;
                                            namedDoubleValue = double.NegativeInfinity;
                                            break;
                                        case SymbolType.Int:
                                            if (namedIntValue == int.MaxValue)
                                            {
                                                if (namedValueExists)
                                                {
                                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Named value for {0} should include an int value.", PropertySymbolNameOrId(propSymDef)));
                                                }
                                                break;
                                            }
                                            legalDoubleValues.Add(new KeyValuePair<string, int>(namedValueName, namedIntValue));
                                            namedValueName = string.Empty;
                                            namedIntValue = int.MaxValue;
                                            break;
                                        default:
                                            break;
                                    }
                                    break;

                                // Works like NamedValue but without a Name, and the missing-value
                                // error is always logged.
                                case "LegalValue":
                                    switch (propSymDef.SymbolType)
                                    {
                                        case SymbolType.Double:
                                            if (double.IsNegativeInfinity(namedDoubleValue))
                                            {
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Legal value for {0} should include a double value.", PropertySymbolNameOrId(propSymDef)));
                                                break;
                                            }
                                            legalDoubleValuesValue.Add(namedDoubleValue);
                                            namedDoubleValue = double.NegativeInfinity;
                                            break;
                                        case SymbolType.Int:
                                            if (namedIntValue == int.MaxValue)
                                            {
                                                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: Legal value for {0} should include an int value.", PropertySymbolNameOrId(propSymDef)));
                                                break;
                                            }
                                            legalIntValues.Add(namedIntValue);
                                            namedIntValue = int.MaxValue;
                                            break;
                                        default:
                                            break;
                                    }
                                    break;

                                // Copies the buffered pairs into the definition according to its
                                // type and clears the buffer. This also runs for a block rejected
                                // at its start, which then assigns an empty list.
                                case "NamedValues":
                                    switch (propSymDef.SymbolType)
                                    {
                                        case SymbolType.Double:
                                            propSymDef.NamedDoubleValues = new List<KeyValuePair<string, double>>(namedIntegerValues);
                                            namedIntegerValues.Clear();
                                            break;
                                        case SymbolType.Int:
                                            propSymDef.NamedIntValues = new List<KeyValuePair<string, int>>(legalDoubleValues);
                                            legalDoubleValues.Clear();
                                            break;
                                        default:
                                            break;
                                    }
                                    expectingNamedValues = false;
                                    break;

                                // Copies the buffered legal values into the definition according
                                // to its type and clears the buffer; String and Struct properties
                                // get nothing.
                                case "LegalValues":
                                    switch (propSymDef.SymbolType)
                                    {
                                        case SymbolType.Double:
                                            propSymDef.LegalDoubleValues = new List<double>(legalDoubleValuesValue);
                                            legalDoubleValuesValue.Clear();
                                            break;
                                        case SymbolType.Int:
                                            propSymDef.LegalIntValues = new List<int>(legalIntValues);
                                            legalIntValues.Clear();
                                            break;
                                        default:
                                            break;
                                    }
                                    expectingLegalValues = false;
                                    break;
                                default:
                                    // Any end tag not listed above, such as that of an unknown
                                    // element, is logged.
                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading PropertySymbolDefinitions.xml: End of unknown \"{0}\" element.", reader.Name));
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one module's symbols for a device at a position index and returns whether all of
        /// them were created. Definitions whose Condition fails for the index are skipped without
        /// affecting the result. The first failure sets the result to false and stops the loop, so
        /// the module's later definitions are not created. Failures can come from resolving limits,
        /// initial value or unit, from creating the property, or from assigning a snapshot. This
        /// method does not remove symbols it already created.
        /// </summary>
        private bool CreatePropertySymbols(IDevice device, string module, int index)
        {
            bool ret = true;
            // The table is fetched or created even when the module turns out to be unknown.
            SymbolTable symTable = Driver.GetOrCreateSymbolTableForDevice(device);
            // Create Property symbols
            if (m_TRACE1110PropertySymbolDefinitions.ContainsKey(module))
            {
                foreach (var propSymDef in m_TRACE1110PropertySymbolDefinitions[module])
                {
                    if (SymbolConditionSatisfied(propSymDef.Condition, index))
                    {
                        // The Evaluate methods receive this variable by ref and write resolved
                        // limits, initial value and unit into it before CreateProperty reads it.
                        var currentPropSymDef = propSymDef;
                        // Evaluate limits from chrom.cfg if any was specified
                        if (EvaluateLimitsFromConfig(ref currentPropSymDef, index, device))
                        {
                            if (EvaluateInitialValuesFromExpression(ref currentPropSymDef, index, device))
                            {
                                if (EvaluateUnitFromConfig(ref currentPropSymDef, index, device))
                                {
                                    ISymbol symbol = null;
                                    IProperty prop;
                                    try
                                    {
                                        // Exceptions from CreateProperty or from the event wiring
                                        // are logged here. If the exception came from the wiring,
                                        // symbol already holds the created property and the loop
                                        // carries on.
                                        symbol = symTable.CreateProperty(device, currentPropSymDef);
                                        prop = symbol as IProperty;
                                        // Only writeable definitions get ImmediateNotReady and the
                                        // driver's set, ramp and preflight handlers. Writeable is
                                        // read from propSymDef, the enumerated definition.
                                        if (propSymDef.Writeable && prop != null)
                                        {
                                            prop.ImmediateNotReady = true;
                                            prop.OnSetProperty += Driver.OnSetProperty;
                                            prop.OnSetRamp += Driver.OnSetRamp;
                                            prop.OnPreflightSetProperty += Driver.OnPreflightSetProperty;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "CreateProperty - error: \"{0}\".",
                                                                                    e.Message));
                                    }
                                    // A null symbol, whether CreateProperty threw or returned
                                    // null, fails the module.
                                    if (symbol == null)
                                    {
                                        ret = false;
                                        break;
                                    }
                                    // Definitions without SnapshotFromConfig are finished once the
                                    // property is created.
                                    if (!propSymDef.IsSnapshotFromConfigSet())
                                    {
                                        continue;
                                    }
                                    string snapshottedConfigStrValue = GetValueFromConfig(propSymDef.SnapshotFromConfig, index, true, device);
                                    // An empty configuration value counts as a failed lookup and
                                    // is never assigned.
                                    if (snapshottedConfigStrValue != string.Empty)
                                    {
                                        // This call is outside the try above. A cast exception
                                        // from AssignSnapshottedConfigValueToProperty propagates
                                        // to the caller.
                                        if (AssignSnapshottedConfigValueToProperty((IProperty)symbol, snapshottedConfigStrValue, propSymDef.SymbolType))
                                        {
                                            continue;
                                        }
                                        // Assignment failed, either because parsing failed or
                                        // because the value was out of range; that helper logs
                                        // only the range case, so the message here covers both.
                                        ret = false;
                                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to assign snapshotted value \"{0}\" to symbol \"{1}\" in module \"{2}\".",
                                            snapshottedConfigStrValue, PropertySymbolNameOrId(propSymDef), module));
                                        break;
                                    }
                                    // Reached when the snapshot lookup returned the empty string.
                                    ret = false;
                                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get snapshotted value from configuration for symbol \"{0}\" in module \"{1}\".",
                                        PropertySymbolNameOrId(propSymDef), module));
                                    break;
                                }
                                // Reached when EvaluateUnitFromConfig returned false.
                                ret = false;
                                break;
                            }
                            // Reached when EvaluateInitialValuesFromExpression returned false.
                            ret = false;
                            break;
                        }
                        // Reached when EvaluateLimitsFromConfig returned false.
                        ret = false;
                        break;
                    }
                }
            }
            else
            {
                // A module without a Module block in the resource fails at once and creates
                // nothing.
                ret = false;
                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Symbol Definition does not exist for module \"{0}\".", module));
            }
            return ret;
        }

        internal bool CreateSymbols(IDevice device, string module, int index)
        {
            // Only property symbols are created for a module, and the result is
            // CreatePropertySymbols' success flag.
            return CreatePropertySymbols(device, module, index);
        }

        /// <summary>
        /// Builds the label used in log messages: a named definition gives "X" property, and an
        /// unnamed one gives its StandardPropertyID followed by standard property. It relies on the
        /// parser having turned a missing Name into the empty string.
        /// </summary>
        internal static string PropertySymbolNameOrId(PropertySymbolDefinition sym)
        {
            string ret;
            if (sym.Name != string.Empty)
            {
                ret = string.Format(CultureInfo.InvariantCulture, "\"{0}\" property", sym.Name);
            }
            else
            {
                ret = string.Format(CultureInfo.InvariantCulture, "\"{0}\" standard property", sym.StandardPropertyId);
            }
            return ret;
        }

        /// <summary>
        /// Writes the value only if prop is a string property; otherwise nothing happens. The value
        /// is logged only when asked, when a previous value existed and when it differs. For
        /// example, "a" to "b" logs, while a first assignment from null does not, and neither does
        /// "a" to "a".
        /// </summary>
        private void AssignPropertyValue(IProperty prop, string value, bool logValueIfChanged)
        {
            IStringProperty stringProp = prop as IStringProperty;
            if (stringProp != null)
            {
                string oldValue = null;
                if (stringProp.Value != null)
                {
                oldValue = stringProp.Value;
                }
                stringProp.Update(value);
                if (logValueIfChanged && oldValue != null && oldValue != value)
                {
                    stringProp.LogValue();
                }
            }
        }

        /// <summary>
        /// Applies the same rule to double properties: 5.0 to 7.0 logs, but 5.0 to 5.0 or a first
        /// value does not. The comparison is exact, so 0.1 + 0.2 against 0.3 counts as a change.
        /// </summary>
        private void AssignPropertyValue(IProperty prop, double value, bool logValueIfChanged)
        {
            IDoubleProperty doubleProp = prop as IDoubleProperty;
            if (doubleProp != null)
            {
                double? oldDouble = null;
                if (doubleProp.Value != null)
                {
                    oldDouble = doubleProp.Value;
                }
                doubleProp.Update(value);
                if (logValueIfChanged && oldDouble != null && oldDouble != value)
                {
                    doubleProp.LogValue();
                }
            }
        }

        /// <summary>
        /// Applies the same rule to int properties; a prop of another kind is left untouched.
        /// </summary>
        private void AssignPropertyValue(IProperty prop, int value, bool logValueIfChanged)
        {
            IIntProperty intProp = prop as IIntProperty;
            if (intProp != null)
            {
                int? oldInt = null;
                if (intProp.Value != null)
                {
                    oldInt = intProp.Value;
                }
                intProp.Update(value);
                if (logValueIfChanged && oldInt != null && oldInt != value)
                {
                    intProp.LogValue();
                }
            }
        }

        /// <summary>
        /// Dispatches a double reading by symbol type. String and Int targets get the value
        /// truncated toward zero by the int cast, so 3.7 becomes 3 or "3" and -2.9 becomes -2. The
        /// result is true whenever symType is String, Double or Int, even if prop does not
        /// implement the matching interface and nothing is written. A null prop or any other type
        /// gives false.
        /// </summary>
        internal bool AssignValueToProperty(IProperty prop, double value, SymbolType symType, bool logValueIfChanged)
        {
            var ret = false;
            if (prop != null)
            {
                switch (symType)
                {
                    case SymbolType.String:
                        AssignPropertyValue(prop, ((int)value).ToString(CultureInfo.InvariantCulture), logValueIfChanged);
                        ret = true;
                        break;
                    case SymbolType.Double:
                        AssignPropertyValue(prop, value, logValueIfChanged);
                        ret = true;
                        break;
                    case SymbolType.Int:
                        AssignPropertyValue(prop, (int)value, logValueIfChanged);
                        ret = true;
                        break;
                    default :
                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "AssignValueToProperty - Unhandled property type \"{0}\".", symType));
                        break;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Writes a configuration string into a newly created property. String values are taken as
        /// they are. Double and int values must parse in invariant culture and lie within
        /// DataType.Minimum..Maximum inclusive: with a range of 0 to 10, "5" is accepted and "11"
        /// is rejected. Parse failures return false, and the casts throw
        /// InvalidCastException if prop does not match symType.
        /// </summary>
        private bool AssignSnapshottedConfigValueToProperty(IProperty prop, string stringValue, SymbolType symType)
            {
            var ret = false;
            if (prop != null)
            {
                switch (symType)
                {
                    case SymbolType.String:
                        ret = true;
                        ((IStringProperty)prop).Update(stringValue);
                        break;
                    case SymbolType.Double:
                        var doubleProp = (IDoubleProperty)prop;
                        double parsedValue;
                        // AllowThousands lets 1,234.5 parse as 1234.5 for doubles, while the int
                        // branch uses NumberStyles.Integer, so 1,234 fails there. A failed parse
                        // logs nothing here; the caller logs the failed assignment.
                        if (!double.TryParse(stringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedValue))
                        {
                            break;
                        }
                        // The range check is inclusive at both ends. An out-of-range value is
                        // logged with the range and leaves the property unchanged.
                        if ((parsedValue >= doubleProp.DataType.Minimum) &&
                            (parsedValue <= doubleProp.DataType.Maximum))
                        {
                            ret = true;
                            doubleProp.Update(parsedValue);
                            break;
                        }
                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "AssignSnapshottedConfigValueToProperty - Value {0} cannot be assigned to double property \"{1}\" (range: {2} - {3}).",
                            parsedValue, prop.Name, doubleProp.DataType.Minimum, doubleProp.DataType.Maximum));
                        break;
                    case SymbolType.Int:
                        var intProp = (IIntProperty)prop;
                        int parsedIntValue;
                        if (!int.TryParse(stringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedIntValue))
                        {
                            break;
                        }
                        // Same inclusive check for ints: with a range of 1 to 8, both 1 and 8 are
                        // written and 9 is logged.
                        if (parsedIntValue >= intProp.DataType.Minimum && parsedIntValue <= intProp.DataType.Maximum)
                        {
                            ret = true;
                            ((IIntProperty)prop).Update(parsedIntValue);
                            break;
                        }
                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "AssignSnapshottedConfigValueToProperty - Value {0} cannot be assigned to int property \"{1}\" (range: {2} - {3}).",
                            parsedIntValue, prop.Name, intProp.DataType.Minimum, intProp.DataType.Maximum));
                        break;
                    default :
                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "AssignSnapshottedConfigValueToProperty - Unhandled property type \"{0}\".", symType));
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reacts to a new value on a property. When AlarmCode receives a value whose int
        /// truncation is non-zero, such as 3.0 but not 0.6, AlarmCodeTimestamp is set to the
        /// current local date and time. The format is the current culture's short date and long
        /// time, separated by three spaces. Other properties and a zero code change nothing.
        /// </summary>
        internal void UpdateRelatedProperties(IDevice device, IProperty propertyValueProp, double propertyValue)
        {
            // Has any Alarm Code occurred?
            if ((propertyValueProp.Name == "AlarmCode") && ((int)propertyValue != 0)) // if occurred, 1-n  (index)
            {
                var propState = GetProperty(device, string.Empty, "AlarmCodeTimestamp") as IStringProperty;
                var timeTag = DateTime.Now.ToShortDateString() + "   " + DateTime.Now.ToLongTimeString();
                            propState.Update(timeTag);
            }
        }

        /// <summary>
        /// Return all properties with GET ability from a symbol table
        /// </summary>
        /// <param name="symTable">symbol table</param>
        /// <param name="getUsage">Get Usage type</param>
        /// <returns>Dictionary with properties and their symbol definitions</returns>
        internal Dictionary<IProperty, PropertySymbolDefinition> GetPropertiesForUsage(SymbolTable symTable, PropertySymbolDefinition.Usage getUsage)
        {
            // A null table gives null rather than an empty dictionary.
            if (symTable != null)
            {
                var retDictionary = new Dictionary<IProperty, PropertySymbolDefinition>();
                foreach (var keyValuePair in symTable.Properties)
                {
                    var symbol = keyValuePair.Key;
                    var symbolDef = keyValuePair.Value;
                    // GetUsage is tested with a bitwise AND, so a definition matches if it shares
                    // any flag with getUsage. A definition without a GetCommand is left out even
                    // when its flags match.
                    if ((symbolDef.GetUsage & getUsage) != 0 && symbolDef.IsGetCommandSet())
                    {
                        retDictionary.Add(symbol, symbolDef);
                    }
                }
                return retDictionary;
            }
            return null;
        }

        /// <summary>
        /// Resolves Min and Max given as configuration keys into numeric limits on the definition.
        /// Both are evaluated even if the first fails, and a failure in either makes the result
        /// false. String and Struct types, and definitions without such keys, pass through
        /// unchanged with true.
        /// </summary>
        private bool EvaluateLimitsFromConfig(ref PropertySymbolDefinition propSymDef, int index, IDevice device)
        {
            bool ret = true;
            if (propSymDef.IsMinFromConfigSet())
            {
                string minStringValue = GetValueFromConfig(propSymDef.MinFromConfig, index, false, device);
                switch (propSymDef.SymbolType)
                {
                    case SymbolType.Double:
                        double parsedDoubleValue;
                        if (double.TryParse(minStringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedDoubleValue))
                        {
                propSymDef.MinDouble = parsedDoubleValue;
                        }
                        else
                        {
                            ret = false;
                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get min value from configuration ({0}) for symbol \"{1}\".",
                                propSymDef.MinFromConfig, PropertySymbolNameOrId(propSymDef)));
                        }
                        break;
                    case SymbolType.Int:
                        double parsedIntValue;
                        // Int limits are parsed as double and then cast, so a configured 9.8 gives
                        // 9 and -1.5 gives -1.
                        if (double.TryParse(minStringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedIntValue))
                        {
                    propSymDef.MinInt = (int)parsedIntValue;
                        }
                        else
                        {
                            ret = false;
                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get min value from configuration ({0}) for symbol \"{1}\".",
                                propSymDef.MinFromConfig, PropertySymbolNameOrId(propSymDef)));
                        }
                        break;
                }
            }
            if (propSymDef.IsMaxFromConfigSet())
            {
                string maxStringValue = GetValueFromConfig(propSymDef.MaxFromConfig, index, false, device);
                switch (propSymDef.SymbolType)
                {
                    case SymbolType.Double:
                        double parsedDoubleValue;
                        if (double.TryParse(maxStringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedDoubleValue))
                        {
                propSymDef.MaxDouble = parsedDoubleValue;
                        }
                        else
                        {
                            ret = false;
                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get max value from configuration ({0}) for symbol \"{1}\".",
                                propSymDef.MaxFromConfig, PropertySymbolNameOrId(propSymDef)));
                        }
                        break;
                    case SymbolType.Int:
                        double parsedIntValue;
                        // Same double parse and truncation as for the Int minimum.
                        if (double.TryParse(maxStringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedIntValue))
                        {
                            propSymDef.MaxInt = (int) parsedIntValue;
                        }
                        else
                        {
                            ret = false;
                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get max value from configuration ({0}) for symbol \"{1}\".",
                                propSymDef.MaxFromConfig, PropertySymbolNameOrId(propSymDef)));
                        }
                    break;
            }
            }
            return ret;
        }

        /// <summary>
        /// Resolves an InitialValue that was not a plain number. Index and MethzerIndex go through
        /// the GcUtils.Defines.Location enum, HeaterIndex comes from the driver's per-index table,
        /// and any other text is read from configuration. The resulting string is then parsed for
        /// Double or Int, with Int truncated as for the limits. String definitions are left as they
        /// are and return true.
        /// </summary>
        private bool EvaluateInitialValuesFromExpression(ref PropertySymbolDefinition propSymDef, int index, IDevice device)
        {
            bool ret = true;
            if (propSymDef.IsInitialValueFromExpressionSet())
            {
                string stringValue;
                switch (propSymDef.InitialValueFromExpression)
                {
                    case "Index":
                        // index is zero-based while the enum names are one-based: index 0 gives
                        // Position1, whose integer value becomes the string. A name that is not in
                        // the enum makes Enum.Parse throw, and nothing here catches it.
                        var location = "Position" + (index + 1);
                        stringValue = ((int)(GcUtils.Defines.Location) Enum.Parse(typeof(GcUtils.Defines.Location), location)).ToString(CultureInfo.InvariantCulture);
                        break;
                    case "HeaterIndex":
                        // index is used directly as a position in the driver's heater table.
                        stringValue = Driver.m_HeaterIndexForDetector[index].ToString(CultureInfo.InvariantCulture);
                        break;
                    case "MethzerIndex":
                        // MethzerIndex is used as already one-based, so 2 gives Position2, and any
                        // value below 1 yields 0.
                        if (Driver.MethzerIndex >= 1)
                        {
                            location = "Position" + Driver.MethzerIndex;
                            stringValue = ((int)(GcUtils.Defines.Location)Enum.Parse(typeof(GcUtils.Defines.Location), location)).ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            stringValue = "0";
                        }
                        break;
                    default:
                        // Any other expression is a configuration key resolved for this device and
                        // index.
                        stringValue = GetValueFromConfig(propSymDef.InitialValueFromExpression, index, false, device);
                        break;
                }
                switch (propSymDef.SymbolType)
                {
                    case SymbolType.Double:
                        double parsedDoubleValue;
                        // Invariant-culture parsing means a configured 1,5 fails for a Double and
                        // is logged, and the definition keeps its earlier initial value.
                        if (double.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedDoubleValue))
                        {
                            propSymDef.InitialDoubleValue = parsedDoubleValue;
                        }
                        else
                        {
                            ret = false;
                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get initial value from configuration ({0}) for symbol \"{1}\".",
                                propSymDef.InitialValueFromExpression, PropertySymbolNameOrId(propSymDef)));
                        }
                        break;
                    case SymbolType.Int:
                        double parsedIntValue;
                        if (double.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedIntValue))
                        {
                            propSymDef.InitialIntValue = (int)parsedIntValue;
                        }
                        else
                        {
                            ret = false;
                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get initial value from configuration ({0}) for symbol \"{1}\".",
                                propSymDef.InitialValueFromExpression, PropertySymbolNameOrId(propSymDef)));
                    }
                        break;
            }
            }
            return ret;
        }

        /// <summary>
        /// Turns a unit configuration key into a unit name. The configured text must be a
        /// PhysUnitEnum member name; Enum.Parse also accepts its numeric value. PhysUnitName then
        /// converts the member to the text stored in Unit. A definition without UnitFromConfig
        /// keeps its literal Unit and returns true.
        /// </summary>
        private bool EvaluateUnitFromConfig(ref PropertySymbolDefinition propSymDef, int index, IDevice device)
        {
            bool ret = true;
            if (propSymDef.IsUnitFromConfigSet())
            {
                string unitStringValue = GetValueFromConfig(propSymDef.UnitFromConfig, index, false, device);
                
                // convert unit value to unit name
                try
                {
                    UnitConversion.PhysUnitEnum unit = (UnitConversion.PhysUnitEnum)Enum.Parse(typeof(UnitConversion.PhysUnitEnum), unitStringValue);
                    propSymDef.Unit = UnitConversionEx.PhysUnitName(unit);
                }
                catch (ArgumentException)
                {
                    // Unrecognised unit text is logged with the configuration key, and Unit keeps
                    // its previous value.
                    ret = false;
                    Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Create Property - failed to get unit value from configuration \"{0}\" for property {1}.",
                        propSymDef.UnitFromConfig, PropertySymbolNameOrId(propSymDef)));
                }
                
            }
            return ret;
        }
    }
}
