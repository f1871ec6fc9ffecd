/*
 * Loads command-symbol definitions from an XML resource embedded in the assembly, grouped by
 * module name, and later creates the matching command symbols for a device. The constructor parses
 * the whole file once into a dictionary keyed by module, so the definitions exist before
 * CreateSymbols can be called. Parsing is a single forward pass: a start element sets the context,
 * a text node fills the field that context names, and an end element commits the finished
 * parameter, parameter list, command or module. CreateSymbols looks up a module's definitions,
 * keeps those whose condition holds for the given index, builds each through the device's symbol
 * table and routes command events to the driver.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.TRACE1110
{
	#region CommandSymbolDefinition class
	/// <summary>
	/// Command Symbol Definition
	/// </summary>
	internal class CommandSymbolDefinition
	{
		#region public methods

		/// <summary>
		/// Default constructor
		/// </summary>
		public CommandSymbolDefinition()
		{
			// Empty strings, a default enum value and a null list act as "not specified" markers,
			// and the Is...Set methods test against exactly these values.
			Name = string.Empty;
			Condition = string.Empty;
			// default(AuditLevel) is both the starting value and the unset marker, so a definition
			// that explicitly names the enum's default member still reports IsAuditLevelSet as
			// false.
			AuditLevel = default(AuditLevel); // default audit level for commands
			SetCommand = string.Empty;
			// Null means the command had no <Parameters> block; the parser assigns a list only
			// when it reaches the end of such a block.
			Parameters = null;
		}

		/// <summary>
		/// Test for a command symbolname being specified.
		/// </summary>
		/// <returns>bool true is specified, false otherwise</returns>
		public bool IsNameSet()
		{
			// The parser turns a missing Name attribute into an empty string, so a command without
			// one reads as unset here.
			return (Name != string.Empty);
		}

		/// <summary>
		/// Test for a command symbol Condition being specified
		/// </summary>
		/// <returns>bool true is specified, false otherwise</returns>
		public bool IsConditionSet()
		{
			return (Condition != string.Empty);
		}

		/// <summary>
		/// Test for a command symbol AuditLevel being specified
		/// </summary>
		/// <returns>bool true is specified, false otherwise</returns>
		public bool IsAuditLevelSet()
		{
			return (AuditLevel != default(AuditLevel));
		}

		/// <summary>
		/// Test for a command symbol SetCommand being specified
		/// </summary>
		/// <returns>bool true is specified, false otherwise</returns>
		public bool IsSetCommandSet()
		{
			return (SetCommand != string.Empty);
		}

		/// <summary>
		/// Test for command symbol Parameters being specified
		/// </summary>
		/// <returns>bool true is specified, false otherwise</returns>
		public bool IsParametersSet()
		{
			// A <Parameters></Parameters> block with no <Parameter> children still yields an empty
			// list, which counts as set.
			return (Parameters != null);
		}

        #endregion

        #region private methods

        /// <summary>
        /// The constructors chain through this one and then the default constructor, so every
        /// instance starts from the unset markers before condition, audit level, set command and
        /// name are applied.
        /// </summary>
        private CommandSymbolDefinition(string condition, AuditLevel auditLevel)
	        :this()
	    {
	        Condition = condition;
	        AuditLevel = auditLevel;
	    }

        internal CommandSymbolDefinition(string name, string condition, AuditLevel auditLevel)
            :this(condition, auditLevel)
        {
            Name = name;
        }

        private CommandSymbolDefinition(string condition, AuditLevel auditLevel, string setCommand)
            :this(condition, auditLevel)
        {
            SetCommand = setCommand;
	    }

        internal CommandSymbolDefinition(string name, string condition, AuditLevel auditLevel, string setCommand)
            :this(condition, auditLevel, setCommand)
        {
            Name = name;
        }

		#endregion

        #region internal class CommandParameterDefinition

        /// <summary>
        /// Describes one parameter of a command; every field starts at a sentinel value that its
        /// Is...Set method checks.
        /// </summary>
        internal class CommandParameterDefinition
        {
            /// <summary>
            /// Default constructor
            /// </summary>
            public CommandParameterDefinition()
            {
                Name = string.Empty;
                Optional = false; // assume it is NOT optional until defined to be OTHERWISE!
                // Infinities mean "no numeric bound"; a Min or Max text that is not a number is
                // kept in MinFromConfig or MaxFromConfig instead, and the numeric bound stays
                // infinite.
                MinDouble = double.NegativeInfinity;
                MaxDouble = double.PositiveInfinity;
                MinFromConfig = string.Empty;
                MaxFromConfig = string.Empty;
                // -1 is the "not specified" marker tested by IsNoDigitsSet.
                NoDigits = -1;
                Unit = string.Empty;
            }

            /// <summary>
            /// Test for a command parameter Name being specified
            /// </summary>
            /// <returns>bool true is specified, false otherwise</returns>
            public bool IsNameSet()
            {
                return (Name != string.Empty);
            }

            /// <summary>
            /// Test for a command parameter MinDouble setting
            /// </summary>
            /// <returns>bool true is specified, false otherwise</returns>
            public bool IsMinDoubleSet()
            {
                return (!double.IsNegativeInfinity(MinDouble));
            }

            /// <summary>
            /// Test for a command parameter MaxDouble setting
            /// </summary>
            /// <returns>bool true is specified, false otherwise</returns>
            public bool IsMaxDoubleSet()
            {
                return (!double.IsPositiveInfinity(MaxDouble));
            }

            /// <summary>
            /// Test for a command parameter MinFromConfig setting
            /// </summary>
            /// <returns>bool true is specified, false otherwise</returns>
            public bool IsMinFromConfigSet()
            {
                return (MinFromConfig != string.Empty);
            }

            /// <summary>
            /// Test for a command parameter MaxFromConfig setting
            /// </summary>
            /// <returns>bool true is specified, false otherwise</returns>
            public bool IsMaxFromConfigSet()
            {
                return (MaxFromConfig != string.Empty);
            }

            /// <summary>
            /// Test for a command parameter NoDigits setting
            /// </summary>
            /// <returns>bool true is specified, false otherwise</returns>
            public bool IsNoDigitsSet()
            {
                return (NoDigits != -1);
            }

            /// <summary>
            /// Test for a command parameter Unit setting
            /// </summary>
            /// <returns>bool true is specified, false otherwise</returns>
            public bool IsUnitSet()
            {
                return (Unit != string.Empty);
            }

            #region properties

            public string Name { get; set; }

            public bool Optional { get; set; }

            public double MinDouble { get; set; }

            public double MaxDouble { get; set; }

            public string MinFromConfig { get; set; }

            public string MaxFromConfig { get; set; }

            public int NoDigits { get; set; }

            public string Unit { get; set; }

            #endregion
        }

        #endregion

        #region properties

        public string Name { get; set; }

        public string Condition { get; set; }

        public AuditLevel AuditLevel { get; set; }

        public string SetCommand { get; set; }

        public List<CommandParameterDefinition> Parameters { get; set; }

        #endregion
	}
	#endregion

	#region CommandSymbolFactory class
	/// <summary>
	/// Create command symbols
	/// </summary>
    [System.ComponentModel.Localizable(false)]
	internal class CommandSymbolFactory : SymbolFactory
	{
        #region fields
        /// <summary>
        /// Maps each module name to its command definitions in file order; if a module name
        /// repeats, the later block replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, List<CommandSymbolDefinition>>
            m_TRACE1110CommandSymbolDefinitions;
        #endregion

        #region public methods

		/// <summary>
		/// Default constructor
		/// </summary>
        internal CommandSymbolFactory(TRACE1110Driver driver)
			: base(driver)
		{
            m_TRACE1110CommandSymbolDefinitions =
                new Dictionary<string, List<CommandSymbolDefinition>>();
            // Parsing happens here once, so CreateSymbols only ever reads the finished dictionary.
            ReadCommandSymbolDefinitionsFromXml();
		}
        #endregion

		#region private methods

		// This method provides the command symbol definitions: symbols with
		// different Audit levels can be created, based on information from an XML file.
		private void ReadCommandSymbolDefinitionsFromXml()
        {
            List<CommandSymbolDefinition> commandSymbolDefinitions =
                new List<CommandSymbolDefinition>();

			// We need the combination of assembly and namespace to get the XML file.
			Type type = GetType();
			// The resource name is the runtime type's namespace plus
			// ".CommandSymbolDefinitions.xml", so the XML must be embedded under that exact name
			// in the same assembly.
			using (Stream stream = type.Assembly.GetManifestResourceStream(type.Namespace + ".CommandSymbolDefinitions.xml"))
			{
				using (XmlTextReader reader = new XmlTextReader(stream))
				{
					// With no resolver, external references in the document are not fetched.
					reader.XmlResolver = null;
					// Names the leaf element whose text is expected next; it is cleared at that
					// element's end, so a text node outside any known leaf falls to the "Cannot
					// handle" branch.
					string currentElement = string.Empty;
					// The two flags track nesting so that parameter-only elements are accepted
					// only inside <Parameter>, and <Parameter> only inside <Parameters>.
					bool scanningParameter = false; // <Parameter>
					bool scanningParameters = false; // <Parameters>
					// These working objects are filled as elements arrive and are replaced with
					// fresh instances after each is stored, so stored objects are not changed by
					// later elements.
					List<CommandSymbolDefinition.CommandParameterDefinition> commandParameters =
						new List<CommandSymbolDefinition.CommandParameterDefinition>();
					CommandSymbolDefinition.CommandParameterDefinition commandParameter =
						new CommandSymbolDefinition.CommandParameterDefinition();
					CommandSymbolDefinition commandSymbolDefinition =
						new CommandSymbolDefinition();
					string moduleName = string.Empty;

					// Structural errors are logged through the driver and parsing continues, so a
					// bad entry yields partly filled definitions rather than stopping the load.
					while (reader.Read())
					{
						XmlNodeType nodeType = reader.NodeType;
						switch (nodeType)
						{
							case XmlNodeType.Element :
								switch (reader.Name)
								{
									case "Symbols":
										break;
									case "Commands":
										break;
									case "Module":
										moduleName = reader.GetAttribute("Name");
										break;
									case "Command":
										// Missing attributes become empty strings, which match the
										// unset markers used by IsNameSet and IsConditionSet.
										commandSymbolDefinition.Name = reader.GetAttribute("Name") ?? string.Empty;
										commandSymbolDefinition.Condition = reader.GetAttribute("Condition") ?? string.Empty;
										break;
									case "AuditLevel":
									case "SetCommand":
										// Audit level and set command belong to the command
										// itself, so they are rejected inside parameter blocks;
										// currentElement is then left unchanged and their text is
										// not stored.
										if (!scanningParameter && !scanningParameters)
											currentElement = reader.Name;
										else
											Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture,
											                                  "Error reading CommandSymbolDefinitions.xml: <{0}> elements must not be within a <Parameter> or <Parameters> block.",
											                                  reader.Name));
										break;
									case "Optional":
									case "Min":
									case "Max":
									case "NoDigits":
									case "Unit":
										if (scanningParameter) 
											currentElement = reader.Name;
										else
											Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture,
											                                  "Error reading CommandSymbolDefinitions.xml: <{0}> elements must be within a <Parameter> block.",
											                                  reader.Name));
										break;
									case "Parameter":
										if (scanningParameters)
										{
											scanningParameter = true;
											commandParameter.Name = reader.GetAttribute("Name");
										}
										else
											Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture,
											                                  "Error reading CommandSymbolDefinitions.xml: <Parameter> elements must be within a <Parameters> block."));
										break;
									case "Parameters":
										scanningParameters = true;
										break;
									default:
										// Any element name not listed above, including misspelled
										// names, is only logged.
										Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading CommandSymbolDefinitions.xml: Unknown \"{0}\" element.", reader.Name));
										break;
								}
								break;
							// Text is routed by the most recent recognised leaf element rather
							// than by the reader's current name, because a text node has no
							// element name of its own.
							case XmlNodeType.Text:
								switch (currentElement)
								{
									case "AuditLevel":
										try
										{
											// Enum.Parse here is case-sensitive and also accepts
											// numeric strings; on an unknown name the error is
											// logged and the previous audit level is kept.
											commandSymbolDefinition.AuditLevel =
												(AuditLevel)Enum.Parse(typeof(AuditLevel), reader.Value);
										}
										catch (ArgumentException)
										{
											Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading CommandSymbolDefinitions.xml: Unknown \"{0}\" audit level for {1}.", reader.Value, commandSymbolDefinition.Name));
										}
										break;
									case "SetCommand":
										commandSymbolDefinition.SetCommand = reader.Value;
										break;
									case "Optional":
										// Only the exact lowercase words are accepted; for example
										// "True" is logged and Optional stays false.
										switch (reader.Value)
										{
											case "true":
												commandParameter.Optional = true;
												break;
											case "false":
												commandParameter.Optional = false;
												break;
											default:
												Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading CommandSymbolDefinitions.xml: Unknown \"{0}\" Optional value for {1}.", reader.Value, commandSymbolDefinition.Name));
												break;
										}
										break;
									case "Min":
										double minDouble;
										// Example: "0.5" sets MinDouble to 0.5 and "1e3" sets it
										// to 1000 because NumberStyles.Float allows exponents,
										// while any non-numeric text is stored in MinFromConfig
										// and leaves MinDouble at negative infinity.
										if (double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out minDouble))
											commandParameter.MinDouble = minDouble;
										else
											commandParameter.MinFromConfig = reader.Value;
										break;
									case "Max":
										double maxDouble;
										// Same rule as Min: a number sets MaxDouble, and any other
										// text goes to MaxFromConfig.
										if (double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out maxDouble))
											commandParameter.MaxDouble = maxDouble;
										else
											commandParameter.MaxFromConfig = reader.Value;
										break;
									case "NoDigits":
										// Unlike the other values, a non-integer here raises
										// FormatException, which is not caught in this method and
										// so leaves the constructor.
										commandParameter.NoDigits = int.Parse(reader.Value, CultureInfo.InvariantCulture);
										break;
									case "Unit":
										commandParameter.Unit = reader.Value;
										break;
									default:
										Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading CommandSymbolDefinitions.xml: Cannot handle \"{0}\" element value.", currentElement));
										break;
								}
								break;
							case XmlNodeType.EndElement:
								switch (reader.Name)
								{
									case "Symbols":
										break;
									case "Commands":
										break;
									case "Module":
										// A copy is stored because the working list is cleared
										// next; storing the list itself would leave the module
										// with an empty list.
										m_TRACE1110CommandSymbolDefinitions[moduleName] =
											new List<CommandSymbolDefinition>(
												commandSymbolDefinitions);
										commandSymbolDefinitions.Clear();
										// The module name is reset so that a later module without
										// a Name attribute does not reuse the previous name.
										moduleName = string.Empty;
										break;
									case "Command":
										// The finished command joins the current module's list,
										// and a fresh instance makes the next command start from
										// the unset markers.
										commandSymbolDefinitions.Add(commandSymbolDefinition);
										commandSymbolDefinition = new CommandSymbolDefinition();
										break;
									case "AuditLevel":
									case "SetCommand":
									case "Optional":
									case "Min":
									case "Max":
									case "NoDigits":
									case "Unit":
										// Clearing the context stops text after a leaf element's
										// end from being written into the wrong field.
										currentElement = string.Empty;
										break;
									case "Parameter":
										// The parameter is stored only at its end tag, after all
										// its child values have been applied.
										commandParameters.Add(commandParameter);
										commandParameter = new CommandSymbolDefinition.CommandParameterDefinition();
										scanningParameter = false;
										break;
									case "Parameters":
										// The whole parameter list is handed to the current
										// command and a new list is started, so each command keeps
										// its own parameters.
										commandSymbolDefinition.Parameters = commandParameters;
										commandParameters = new List<CommandSymbolDefinition.CommandParameterDefinition>();
										scanningParameters = false;
										break;
									default:
										Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Error reading CommandSymbolDefinitions.xml: End of unknown \"{0}\" element.", reader.Name));
										break;
								}
								break;
						}
					}
				}
			}
		}
                
        /// <summary>
        /// Returns false when the module has no definitions or when any symbol comes back null; it
        /// stops at the first failure, and symbols already created stay in the table.
        /// </summary>
        private bool CreateCommandSymbols(IDevice device, string module, int index)
        {
            bool success = true;
			// All symbols for one device share one symbol table, created on the first request.
			SymbolTable symbolTable = Driver.GetOrCreateSymbolTableForDevice(device);

			// We need a symbol definition, otherwise we can't create symbols.
			if (m_TRACE1110CommandSymbolDefinitions.ContainsKey(module))
            {
                List<CommandSymbolDefinition> commandSymbolDefinitions =
                    m_TRACE1110CommandSymbolDefinitions[module];

                foreach (CommandSymbolDefinition commandSymbolDefinition in commandSymbolDefinitions)
                {
                    // The module index is passed with the condition string, so one module
                    // definition can produce different symbols for different module instances.
                    if (SymbolConditionSatisfied(commandSymbolDefinition.Condition, index))
                    {
                        CommandSymbolDefinition localSymbolDefinition = commandSymbolDefinition;
                        ISymbol symbol = null;
                        try
                        {
                            // The definition object itself is passed to the table, which builds
                            // the symbol from it.
                            symbol = symbolTable.CreateCommand(device, localSymbolDefinition);

                            // Only ICommand results get the immediate-not-ready setting and the
                            // event handlers; any other non-null symbol still counts as success.
                            if (symbol is ICommand)
                            {
                                ICommand command = (ICommand)symbol;
								// Replace the symbol default error handling with handling
								// of the common error screen in Torrerix.
								command.ImmediateNotReady = true;

								// Both preflight and command events are handled by the driver for
								// every command created here.
								command.OnPreflightCommand += Driver.OnPreflightCommand;
                                command.OnCommand += Driver.OnCommand;
                            }
                        }
                        catch (Exception ex)
                        {
                            // If CreateCommand throws, symbol stays null and the loop below
                            // reports failure; if the exception comes after the assignment, the
                            // symbol counts as created.
                            Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "CreateCommand - error: \"{0}\".", ex.Message));
                        }
                        if (symbol == null)
                        {
                            success = false;
                            break;
                        }
                    }
                }
            }
            else
            {
				// An unknown module name is reported as a failure rather than as an empty success.
				success = false;
				Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture, "Symbol Definition does not exist for module \"{0}\".", module));
            }

            return success;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Create the command symbol definitions.
        /// </summary>
        /// <param name="device">Device the symbols relate to</param>
        /// <param name="module">Module the symbols relate to</param>
        /// <param name="index">Index of module</param>
        /// <returns></returns>
        public bool CreateSymbols(IDevice device, string module, int index)
        {
			// The public entry point passes straight through to the private method, which does the
			// lookup, condition checks and event wiring.
			return CreateCommandSymbols(device, module, index);
        }
        #endregion
	}
	#endregion
}
