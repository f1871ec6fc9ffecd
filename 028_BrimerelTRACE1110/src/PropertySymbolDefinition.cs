/*
 * Holds the description of one property symbol as a mutable record with public auto-properties.
 * The parameterless constructor fills every property with a sentinel that means "not given", and
 * the Is…Set methods test a property against that sentinel. The internal constructors build
 * boolean-state, string, double-value and integer-value definitions. They chain through private
 * constructors: the parameterless one first, then condition and audit level, then the shared
 * get-command fields, then the kind-specific fields, and finally either Name or
 * StandardPropertyId. The nested Usage flags enum types GetUsage and SetUsage.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.TRACE1110
{
    /// <summary>
    /// Every property has a public setter, so a definition can be changed after any constructor has
    /// run. The Is…Set methods read the current values, not the constructor that built the object.
    /// </summary>
    internal class PropertySymbolDefinition
    {
        #region Fields Initialization

        /// <summary>
        /// Each value assigned here is the sentinel that the matching Is…Set method tests against.
        /// If one of these defaults changes, its check must change in step, or a fresh definition
        /// will report that property as set.
        /// </summary>
        public PropertySymbolDefinition()
        {
            SymbolType = default(SymbolType);
            Name = string.Empty;
            StandardPropertyId = StandardPropertyID.None;
            Condition = string.Empty;
            AuditLevel = default(AuditLevel);
            Writeable = false;
            // Defaults to true even for kinds that carry no named values, such as the
            // boolean-state and string definitions, which never overwrite it.
            NamedValuesOnly = true;
            NamedIntValues = null;
            NamedDoubleValues = null;
            LegalIntValues = null;
            LegalDoubleValues = null;
            // Minus one marks "no length", so a length of 0 counts as set.
            StringLength = -1;
            // With no bounds given, the double range runs from negative to positive infinity. A
            // definition that sets only one bound is therefore still open at the other end.
            MinDouble = double.NegativeInfinity;
            MaxDouble = double.PositiveInfinity;
            NoDigits = -1;
            Unit = string.Empty;
            Ramped = false;
            MinInt = int.MinValue;
            MaxInt = int.MaxValue;
            MinFromConfig = string.Empty;
            MaxFromConfig = string.Empty;
            UnitFromConfig = string.Empty;
            SetEnvVariable = false;
            ManagedInternally = false;
            GetCommand = string.Empty;
            GetCmdOutputParameter = string.Empty;
            // The literal 0 converts to Usage and equals None, Nothing and Default.
            GetUsage = 0;
            GetCmdOutputOptional = false;
            CmdFailureCausesError = false;
            SnapshotFromConfig = string.Empty;
            SetCommand = string.Empty;
            SetCmdInputParameter = string.Empty;
            SetUsage = 0;
            // Starts as null while the other strings start as empty. IsInitialStringValueSet
            // treats both null and empty as unset.
            InitialStringValue = null;
            InitialDoubleValue = double.NegativeInfinity;
            InitialIntValue = int.MinValue;
            InitialValueFromExpression = string.Empty;
            StructParent = string.Empty;
        }

        public bool IsNameSet()
        {
            // Only the exact empty string counts as unset, so a Name assigned null makes this
            // return true.
            return Name != string.Empty;
        }

        public bool IsStandardPropertyIdSet()
        {
            return StandardPropertyId != StandardPropertyID.None;
        }

        public bool IsConditionSet()
        {
            return Condition != string.Empty;
        }

        public bool IsAuditLevelSet()
        {
            // A level equal to the type's default cannot be told apart from no level, so
            // explicitly choosing that value still reads as unset.
            return AuditLevel != default(AuditLevel);
        }

        public bool IsNamedIntValuesSet()
        {
            return NamedIntValues != null;
        }

        public bool IsNamedDoubleValuesSet()
        {
            return NamedDoubleValues != null;
        }

        public bool IsLegalIntValuesSet()
        {
            return LegalIntValues != null;
        }

        public bool IsLegalDoubleValuesSet()
        {
            return LegalDoubleValues != null;
        }

        public bool IsStringLengthSet()
        {
            return StringLength != -1;
        }

        public bool IsMinDoubleSet()
        {
            // Only negative infinity means unset. MinDouble = -1e308 returns true, while assigning
            // double.NegativeInfinity explicitly returns false.
            return !double.IsNegativeInfinity(MinDouble);
        }

        public bool IsMaxDoubleSet()
        {
            return !double.IsPositiveInfinity(MaxDouble);
        }

        public bool IsNoDigitsSet()
        {
            return NoDigits != -1;
        }

        public bool IsRampedSet()
        {
            // Returns the flag itself, so false and "not set" are the same answer.
            return Ramped;
        }

        public bool IsUnitSet()
        {
            return Unit != string.Empty;
        }

        public bool IsMinIntSet()
        {
            // MinInt = -5 returns true, but MinInt = int.MinValue returns false even when it was
            // assigned on purpose. The same holds for MaxInt at int.MaxValue.
            return MinInt != int.MinValue;
        }

        public bool IsMaxIntSet()
        {
            return MaxInt != int.MaxValue;
        }

        public bool IsMinFromConfigSet()
        {
            return MinFromConfig != string.Empty;
        }

        public bool IsMaxFromConfigSet()
        {
            return MaxFromConfig != string.Empty;
        }

        public bool IsUnitFromConfigSet()
        {
            return UnitFromConfig != string.Empty;
        }

        public bool IsSetEnvVariableSet()
        {
            // Like IsRampedSet, this reports the boolean value, not whether it was assigned.
            return SetEnvVariable;
        }

        public bool IsGetCommandSet()
        {
            return GetCommand != string.Empty;
        }

        public bool IsGetCmdOutputParameterSet()
        {
            return GetCmdOutputParameter != string.Empty;
        }

        public bool IsGetUsageSet()
        {
            // Any non-zero combination counts as set. For example, OnConnection | PollRegularly =
            // 3 returns true, while None returns false.
            return GetUsage != 0;
        }

        // No IsGetCmdOutputOptionalSet()

        // No IsCmdFailureCausesErrorSet()

        public bool IsSnapshotFromConfigSet()
        {
            return SnapshotFromConfig != string.Empty;
        }

        public bool IsSetCommandSet()
        {
            return SetCommand != string.Empty;
        }

        public bool IsSetCmdInputParameterSet()
        {
            return SetCmdInputParameter != string.Empty;
        }

        public bool IsSetUsageSet()
        {
            return SetUsage != 0;
        }

        public bool IsInitialStringValueSet()
        {
            // Uses IsNullOrEmpty because the default is null, yet an empty value passed by a
            // constructor must also read as unset.
            return !string.IsNullOrEmpty(InitialStringValue);
        }

        public bool IsInitialDoubleValueSet()
        {
            // The public double constructors default initialValue to negative infinity, so leaving
            // that argument out keeps this false.
            return !double.IsNegativeInfinity(InitialDoubleValue);
        }

        public bool IsInitialIntValueSet()
        {
            return InitialIntValue != int.MinValue;
        }

        public bool IsInitialValueFromExpressionSet()
        {
            return InitialValueFromExpression != string.Empty;
        }

        public bool IsStructParentSet()
        {
            return StructParent != string.Empty;
        }

        #endregion

        #region Constructors For Generators

        // This constructor sets the common properties.
        private PropertySymbolDefinition(string condition, AuditLevel auditLevel)
            : this()
        {
            // Sets:
            Condition = condition;
            // Because of the chain, this() has already put every sentinel in place. Only condition
            // and audit level are overwritten here, and every other property keeps its "not set"
            // value unless a later constructor in the chain assigns it.
            AuditLevel = auditLevel;
        }

        // This constructor sets the common properties.
        private PropertySymbolDefinition(
            string condition, AuditLevel auditLevel, bool writeable, string structParent, string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig)
            : this(condition, auditLevel)
        {
            // Sets:
            Writeable = writeable;
            // These values are stored as passed. Passing string.Empty for any of the strings, or 0
            // for the usage, keeps the matching Is…Set check false.
            StructParent = structParent;
            GetCommand = getCommand;
            GetCmdOutputParameter = getCmdOutputParam;
            GetUsage = getUsage;
            SnapshotFromConfig = snapshotFromConfig;
        }

        #endregion

        #region Constructors For Json Generator - BooleanState

        // This constructor sets the properties for boolean states.
        internal PropertySymbolDefinition(string name, string condition, AuditLevel auditLevel)
            : this(condition, auditLevel)
        {
            // Sets:
            SymbolType = SymbolType.State;
            // A boolean state takes only name, condition and audit level. Writeable stays false
            // and StandardPropertyId stays None, since no StandardPropertyID overload exists for
            // this kind.
            Name = name;
        }

        #endregion

        #region Constructors For Json Generator - StringState

        // This constructor sets the properties for string states.
        private PropertySymbolDefinition(
            string condition, AuditLevel auditLevel, bool writeable, string structParent,
            int stringLength, string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string initialValue)
            : this(condition, auditLevel, writeable, structParent, getCommand, getCmdOutputParam, getUsage, snapshotFromConfig)
        {
            // Sets:
            SymbolType = SymbolType.String;
            // Passing -1 as stringLength leaves IsStringLengthSet false, and passing a null or
            // empty initialValue leaves IsInitialStringValueSet false.
            StringLength = stringLength;
            InitialStringValue = initialValue;
        }

        // This constructor sets the properties for string states.
        internal PropertySymbolDefinition(
            string name, string condition, AuditLevel auditLevel, bool writeable, string structParent,
            int stringLength, string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string initialValue)
            : this(condition, auditLevel, writeable, structParent, stringLength, getCommand, getCmdOutputParam, getUsage, snapshotFromConfig, initialValue)
        {
            // Sets:
            Name = name;
        }

        // This constructor sets the properties for string states.
        internal PropertySymbolDefinition(
            StandardPropertyID standardPropertyId, string condition, AuditLevel auditLevel, bool writeable, string structParent,
            int stringLength, string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string initialValue)
            : this(condition, auditLevel, writeable, structParent, stringLength, getCommand, getCmdOutputParam, getUsage, snapshotFromConfig, initialValue)
        {
            // Sets:
            StandardPropertyId = standardPropertyId;
        }

        #endregion

        #region Constructors For Json Generator - DoubleValueState

        // This constructor sets the properties for double value states.
        private PropertySymbolDefinition(
            string condition, AuditLevel auditLevel, bool writeable, string structParent,
            bool namedValuesOnly, List<KeyValuePair<string,double>> namedValues, List<double> legalValues, 
            double min, double max, int noDigits, string unit, bool ramped,
            string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string setCommand, string setCmdInputParam, Usage setUsage, double initialValue)
            : this(condition, auditLevel, writeable, structParent, getCommand, getCmdOutputParam, getUsage, snapshotFromConfig)
        {
            // Sets:
            SymbolType = SymbolType.DoubleValue;
            NamedValuesOnly = namedValuesOnly;
            NamedDoubleValues = namedValues;
            LegalDoubleValues = legalValues;
            // Infinite bounds keep the range open. With min 0 and max double.PositiveInfinity,
            // IsMinDoubleSet is true and IsMaxDoubleSet is false.
            MinDouble = min;
            MaxDouble = max;
            // Passing -1 keeps IsNoDigitsSet false. Unit and ramped follow the same rule with the
            // empty string and false.
            NoDigits = noDigits;
            Unit = unit;
            Ramped = ramped;
            GetCommand = getCommand;
            GetCmdOutputParameter = getCmdOutputParam;
            GetUsage = getUsage;
            SnapshotFromConfig = snapshotFromConfig;
            SetCommand = setCommand;
            SetCmdInputParameter = setCmdInputParam;
            SetUsage = setUsage;
            // The name and StandardPropertyID overloads default this argument to the same
            // negative-infinity sentinel, so omitting it means no initial value.
            InitialDoubleValue = initialValue;
        }

        // This constructor sets the properties for double value states.
        internal PropertySymbolDefinition(
            [Localizable(false)] string name, string condition, AuditLevel auditLevel, bool writeable, [Localizable(false)] string structParent, 
            bool namedValuesOnly, List<KeyValuePair<string,double>> namedValues, List<double> legalValues, 
            double min, double max, int noDigits, [Localizable(false)] string unit, bool ramped,
            string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            [Localizable(false)] string setCommand, [Localizable(false)] string setCmdInputParam, Usage setUsage, double initialValue = double.NegativeInfinity)
            : this(condition, auditLevel, writeable, structParent, namedValuesOnly, namedValues, legalValues,
                   min, max, noDigits, unit, ramped,
                   getCommand, getCmdOutputParam, getUsage, snapshotFromConfig,
                   setCommand, setCmdInputParam, setUsage, initialValue)
        {
            // Sets:
            Name = name;
        }

        // This constructor sets the properties for double value states.
        internal PropertySymbolDefinition(
            StandardPropertyID standardPropertyId, string condition, AuditLevel auditLevel, bool writeable, string structParent,
            bool namedValuesOnly, List<KeyValuePair<string,double>> namedValues, List<double> legalValues, 
            double min, double max, int noDigits, string unit, bool ramped,
            string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string setCommand, string setCmdInputParam, Usage setUsage, double initialValue = double.NegativeInfinity)
            : this(condition, auditLevel, writeable, structParent, namedValuesOnly, namedValues, legalValues,
                   min, max, noDigits, unit, ramped,
                   getCommand, getCmdOutputParam, getUsage, snapshotFromConfig,
                   setCommand, setCmdInputParam, setUsage, initialValue)
        {
            // Sets:
            StandardPropertyId = standardPropertyId;
        }

        #endregion

        #region Constructors For Json Generator - IntegerValueState

        // This constructor sets the properties for integer value states.
        private PropertySymbolDefinition(
            string condition, AuditLevel auditLevel, bool writeable, string structParent, 
            bool namedValuesOnly, List<KeyValuePair<string,int>> namedValues, List<int> legalValues, 
            int min, int max,
            string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string setCommand, string setCmdInputParam, Usage setUsage, int initialValue)
            : this(condition, auditLevel, writeable, structParent, getCommand, getCmdOutputParam, getUsage, snapshotFromConfig)
        {
            // Sets:
            SymbolType = SymbolType.IntegerValue;
            // The integer kind takes no digit count, unit or ramped flag, so those keep their
            // defaults from the parameterless constructor. Passing int.MinValue and int.MaxValue
            // leaves both bounds unset.
            NamedValuesOnly = namedValuesOnly;
            NamedIntValues = namedValues;
            LegalIntValues = legalValues;
            MinInt = min;
            MaxInt = max;
            GetCommand = getCommand;
            GetCmdOutputParameter = getCmdOutputParam;
            GetUsage = getUsage;
            SnapshotFromConfig = snapshotFromConfig;
            SetCommand = setCommand;
            SetCmdInputParameter = setCmdInputParam;
            SetUsage = setUsage;
            // Unlike the double overloads, initialValue has no default here. A caller that wants
            // no initial value must pass int.MinValue explicitly.
            InitialIntValue = initialValue;
        }

        // This constructor sets the properties for integer value states.
        internal PropertySymbolDefinition(
            string name, string condition, AuditLevel auditLevel, bool writeable, string structParent, 
            bool namedValuesOnly, List<KeyValuePair<string,int>> namedValues, List<int> legalValues, 
            int min, int max, 
            string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string setCommand, string setCmdInputParam, Usage setUsage, int initialValue)
            : this(condition, auditLevel, writeable, structParent, namedValuesOnly, namedValues, legalValues, 
                   min, max,
                   getCommand, getCmdOutputParam, getUsage, snapshotFromConfig,
                   setCommand, setCmdInputParam, setUsage, initialValue)
        {
            // Sets:
            Name = name;
        }

        // This constructor sets the properties for integer value states.
        internal PropertySymbolDefinition(
            StandardPropertyID standardPropertyId, string condition, AuditLevel auditLevel, bool writeable, string structParent,
            bool namedValuesOnly, List<KeyValuePair<string,int>> namedValues, List<int> legalValues, 
            int min, int max,
            string getCommand, string getCmdOutputParam, Usage getUsage, string snapshotFromConfig,
            string setCommand, string setCmdInputParam, Usage setUsage, int initialValue)
            : this(condition, auditLevel, writeable, structParent, namedValuesOnly, namedValues, legalValues, 
                   min, max,
                   getCommand, getCmdOutputParam, getUsage, snapshotFromConfig,
                   setCommand, setCmdInputParam, setUsage, initialValue)
        {
            // Sets:
            StandardPropertyId = standardPropertyId;
        }

        #endregion

        /// <summary>
        /// The kind constructors set State, String, DoubleValue or IntegerValue here. An object
        /// from the parameterless constructor keeps the enum's default value.
        /// </summary>
        public SymbolType SymbolType { get; set; }
        public string Name { get; set; }
        public StandardPropertyID StandardPropertyId { get; set; }
        public string Condition { get; set; }
        public AuditLevel AuditLevel { get; set; }
        public bool Writeable { get; set; }
        public bool NamedValuesOnly { get; set; }
        /// <summary>
        /// Each pair links a name to a value. A List is a reference type, so the constructor stores
        /// the caller's list itself, and later changes to that list show up here. Null means unset,
        /// while an empty list counts as set.
        /// </summary>
        public List<KeyValuePair<string, int>> NamedIntValues { get; set; }
        public List<KeyValuePair<string, double>> NamedDoubleValues { get; set; }
        /// <summary>
        /// As with the named-value lists, null means unset and an empty list counts as set.
        /// </summary>
        public List<int> LegalIntValues { get; set; }
        public List<double> LegalDoubleValues { get; set; }
        /// <summary>
        /// Used only by the string kind. The numeric kinds leave it at -1.
        /// </summary>
        public int StringLength { get; set; }
        public double MinDouble { get; set; }
        public double MaxDouble { get; set; }
        /// <summary>
        /// Only the double kind assigns this. The integer and string kinds leave it at -1.
        /// </summary>
        public int NoDigits { get; set; }
        public string Unit { get; set; }
        public bool Ramped { get; set; }
        /// <summary>
        /// None of the constructors here assign the three …FromConfig strings. They change only
        /// through their setters, and each starts empty, which the Is…Set methods treat as unset.
        /// </summary>
        public string MinFromConfig { get; set; }
        public string MaxFromConfig { get; set; }
        public string UnitFromConfig { get; set; }

        public int MinInt { get; set; }
        public int MaxInt { get; set; }
        public bool SetEnvVariable { get; set; }
        /// <summary>
        /// No constructor here assigns this beyond its default false, and it has no Is…Set method.
        /// </summary>
        public bool ManagedInternally { get; set; }
        public string GetCommand { get; set; }
        public string GetCmdOutputParameter { get; set; }
        public Usage GetUsage { get; set; }
        /// <summary>
        /// These two flags have no Is…Set method. They stay false unless set through their setters,
        /// because no constructor takes them as arguments.
        /// </summary>
        public bool GetCmdOutputOptional { get; set; }
        public bool CmdFailureCausesError { get; set; }
        public string SnapshotFromConfig { get; set; }
        /// <summary>
        /// Only the double and integer kinds take a set command, its input parameter and its usage.
        /// String and boolean-state definitions keep the empty and zero sentinels.
        /// </summary>
        public string SetCommand { get; set; }
        public string SetCmdInputParameter { get; set; }
        public Usage SetUsage { get; set; }
        public string InitialStringValue { get; set; }
        public double InitialDoubleValue { get; set; }
        public int InitialIntValue { get; set; }
        /// <summary>
        /// No constructor here assigns this. It starts empty and is reported as set only once a
        /// setter gives it a non-empty value.
        /// </summary>
        public string InitialValueFromExpression { get; set; }
        public string StructParent { get; set; }

        #region Types

        /// <summary>
        /// The members are distinct powers of two, so they can be combined with bitwise OR. For
        /// example, OnConnection | AfterMethodDownload = 9, and a single value can hold several
        /// usages at once.
        /// </summary>
        [Flags]
        public enum Usage
        {
            /// <summary>
            /// These three names share the value 0, so comparing a usage with any of them gives the
            /// same result. That same zero is the sentinel IsGetUsageSet and IsSetUsageSet treat as
            /// unset.
            /// </summary>
            None = 0, Nothing = 0, Default = 0,
            OnConnection = 1,
            PollRegularly = 2,
            SendWithMethodDownload = 4,
            AfterMethodDownload = 8,
            PollMoreRegularly = 16,
        }

        #endregion
    }
}
