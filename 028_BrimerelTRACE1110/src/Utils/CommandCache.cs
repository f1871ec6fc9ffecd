/*
 * Simulates an instrument's command replies from cached values. The constructor registers ramp
 * simulations for oven temperature, ten inlet pressure channels and an installed PTV inlet if
 * there is one. SetupCommandEntriesForModule then maps each property symbol of a module onto its
 * firmware set and get commands. Commands are grouped into entries by command code and into
 * instances by the encoded values of their identifying inputs; the remaining inputs and all
 * outputs become value parameters bound to slots in a shared value list. ProcessSendReceive finds
 * the instance a request line addresses and either hands it to its ramp simulation or stores
 * inputs into, and reads outputs from, those slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.TRACE1110.Communication;

namespace Brimerel.TRACE1110.Utils
{
	internal class CommandCache
	{
		/// <summary>
		/// Entries are looked up by linear search on command code. There is at most one per code
		/// because GetCreateCommandEntry reuses an existing one.
		/// </summary>
		readonly List<CommandEntry> m_Entries = new List<CommandEntry>();
		/// <summary>
		/// Slot store for simulated values, kept in the raw integer form a request or reply
		/// carries. Value parameters refer to it by ValueIndex, and parameters that share an index
		/// (a property's set and get commands, or struct siblings) read and write the same slot.
		/// </summary>
		readonly List<int> m_Values = new List<int>();
		/// <summary>
		/// Holds each ramp simulation created by CreateRampSimulation.
		/// </summary>
		readonly List<RampSimulation> m_RampSimulations = new List<RampSimulation>();
		private readonly TRACE1110Driver m_Driver;
		private readonly Protocol m_Protocol;

		public CommandCache(TRACE1110Driver driver, Protocol protocol)
		{
			m_Driver = driver;
			m_Protocol = protocol;
			// Ramps are registered before any module setup, so their instances exist first and
			// module setup later leaves their parameters alone.
			CreateRampSimulations();
		}

		/// <summary>
		/// Builds a fresh ModuleContext, so struct slot sharing only spans the properties of one
		/// module. It returns 0 in every case.
		/// </summary>
		public int SetupCommandEntriesForModule(ITRACE1110Module module)
		{
			var context = new ModuleContext(m_Driver, module);
			foreach (var property in context.Symbols.Properties.Values)
			{
				SetupCommandEntriesForProperty(context, property);
			}
			return 0;
		}

		public delegate void CommandSetDelegate();
		/// <summary>
		/// Raised once for each input value a request stores into a bound slot. It is not raised
		/// for ramp commands or by UpdateValue.
		/// </summary>
		public event CommandSetDelegate OnCommandSet;

		#region Private Data Structures

		private class Parameter
		{
			public string Formula { get; set; }
		}

		/// <summary>
		/// Input whose value selects the instance. Value is held in encoded form so it can be
		/// compared directly with the bytes read from a request.
		/// </summary>
		private class IdentifyingParameter : Parameter
		{
			public int Value { get; set; }
		}
		/// <summary>
		/// Input or output that carries data. ValueIndex is its slot in m_Values, or -1 while it is
		/// unbound.
		/// </summary>
		private class ValueParameter : Parameter
		{
			public bool Input { get; set; }
			public int ValueIndex { get; set; }
		}

		private class CommandInstance
		{
			public List<IdentifyingParameter> IdentifyingParameters { get; set; }
			public List<ValueParameter> ValueParameters { get; set; }
			public RampSimulation RampSimulation { get; set; }

			/// <summary>
			/// Compares position by position, so both lists must be sorted the same way, which both
			/// DetermineParamaters methods do. Formulas compare case-sensitively here, and values
			/// must be equal.
			/// </summary>
			public bool IdentifyingParametersMatch(List<IdentifyingParameter> other)
			{
				return other.Count == IdentifyingParameters.Count && !IdentifyingParameters.Where((t, z) => other[z].Formula != t.Formula || Math.Abs(other[z].Value - t.Value) > 0.00001).Any();
			}
		}

		private class CommandEntry
		{
			public int CommandCode { get; set; }

			public readonly List<CommandInstance> Instances = new List<CommandInstance>();

			/// <summary>
			/// Two properties that address the same command with the same identifiers share one
			/// instance.
			/// </summary>
			internal CommandInstance GetCreateCommandInstance(List<IdentifyingParameter> identifyingParameters)
			{
				var instance = Instances.Find(i => i.IdentifyingParametersMatch(identifyingParameters));
				if (instance == null)
				{

					instance = new CommandInstance { IdentifyingParameters = identifyingParameters };
					Instances.Add(instance);
				}
				return instance;
			}
		}

		private class ModuleContext
		{
			/// <summary>
			/// Maps a struct name to the slot of the first flow-rate or pressure property allocated
			/// in it, so later such properties of the same struct reuse that slot.
			/// </summary>
			public Dictionary<string, int> StructIndexes { get; private set; }

			public EnvironmentVariables Variables { get; private set; }

			public SymbolTable Symbols { get; private set; }

			public ModuleContext(TRACE1110Driver driver, ITRACE1110Module module)
			{
				StructIndexes = new Dictionary<string, int>();
				Variables = driver.GetOrCreateEnvironmentVariablesForDevice(module.DDKDevice);
				Symbols = driver.GetSymbolTableForDevice(module.DDKDevice);
			}
		}

		private class PropertyContext
		{
			public ModuleContext ModuleContext { get; private set;}

			public PropertySymbolDefinition Property { get; private set; }

			/// <summary>
			/// Starts at -1 and is set on the first allocation for this property, then reused by
			/// its other command.
			/// </summary>
			public int ValueIndex { get; set; }

			public string Struct { get { return Property.StructParent; } }

			public bool UseStructIndex
			{
				// True only for GetFlowRate or GetPressure properties that belong to a struct.
				get
				{
					return !string.IsNullOrEmpty(Property.StructParent)
							&& (Property.StandardPropertyId == Mivotor.Torrerix.Symbols.StandardPropertyID.GetFlowRate || Property.StandardPropertyId == Mivotor.Torrerix.Symbols.StandardPropertyID.GetPressure);
				}
			}

			public PropertyContext(ModuleContext context, PropertySymbolDefinition property)
			{
				ModuleContext = context;
				Property = property;
				ValueIndex = -1;
			}
		}

		private class CommandContext
		{
			public ModuleContext ModuleContext { get { return PropertyContext.ModuleContext; } }

			public PropertyContext PropertyContext { get; private set; }

			public FirmwareCommand Command { get; private set; }

			public bool IsSetCommand { get; private set; }

			public CommandContext(PropertyContext context, FirmwareCommand command, bool isSet)
			{
				PropertyContext = context;
				Command = command;
				IsSetCommand = isSet;
			}
		}

		#endregion

		private void SetupCommandEntriesForProperty(ModuleContext moduleContext, PropertySymbolDefinition property)
		{
			var context = new PropertyContext(moduleContext, property);
			// The set command is handled first, so the slot its input allocates is taken over by
			// the get command's output through the shared PropertyContext.
			if (!string.IsNullOrEmpty(property.SetCommand))
			{
				var command = m_Protocol.GetCommand(property.SetCommand);
				SetupCommandEntryForFirmwareCommand(context, command, true);
			}
			if (!string.IsNullOrEmpty(property.GetCommand))
			{
				var command = m_Protocol.GetCommand(context.Property.GetCommand);
				SetupCommandEntryForFirmwareCommand(context, command, false);
			}
		}

		/// <summary>
		/// Each property that reaches an instance binds those of its value parameters still unbound. Ramp
		/// instances are created in the constructor, before any module setup, so they are never
		/// rebound here.
		/// </summary>
		private void SetupCommandEntryForFirmwareCommand(PropertyContext propertyContext, FirmwareCommand command, bool isSet)
		{
			var context = new CommandContext(propertyContext, command, isSet);
			CommandEntry commandEntry = GetCreateCommandEntry(command);
			var identifyingParameters = new List<IdentifyingParameter>();
			var valueParameters = new List<ValueParameter>();
			// Inputs found among the module's environment variables become identifying parameters;
			// all other inputs and every output become value parameters.
			DetermineParamatersForCommand(context, identifyingParameters, valueParameters);
			CommandInstance instance = commandEntry.GetCreateCommandInstance(identifyingParameters);
			if (instance.RampSimulation == null)
			{
				// Only the first property reaching an instance supplies its value parameter list;
				// later properties bind into that same list.
				if (instance.ValueParameters == null)
				{
					instance.ValueParameters = valueParameters;
				}
				UpdateValueParametersForComand(context, instance);
			}
		}

		private void UpdateValueParametersForComand(CommandContext context, CommandInstance instance)
		{
			// Only unbound parameters are considered. For each one, every command input or output
			// with the same formula and direction is tried by name.
			foreach (var parameter in instance.ValueParameters.Where(valueParameter => valueParameter.ValueIndex == -1))
			{
				var p = parameter;
				foreach (var input in context.Command.Inputs.Where(input => p.Input && p.Formula == input.Value))
				{
					UpdateValueParametersForCommandParameter(context, parameter, input.Key);
				}
				foreach (var output in context.Command.Outputs.Where(output => !p.Input && p.Formula == output.Value))
				{
					UpdateValueParametersForCommandParameter(context, parameter, output.Key);
				}
			}

		}

		private void UpdateValueParametersForCommandParameter(CommandContext context, ValueParameter parameter, string name)
		{
			// Binds only if the named parameter is the one this property declares as its get
			// output or set input. Other parameters of a shared command are left for other
			// properties.
			if ((!context.IsSetCommand && context.PropertyContext.Property.GetCmdOutputParameter == name)
				|| (context.IsSetCommand && context.PropertyContext.Property.SetCmdInputParameter == name))
			{
				// Slot resolution order: the property's own slot, then its struct's shared slot,
				// then a new slot.
				if (context.PropertyContext.ValueIndex != -1)
				{
					parameter.ValueIndex = context.PropertyContext.ValueIndex;
				}
				else if (context.PropertyContext.UseStructIndex && context.ModuleContext.StructIndexes.ContainsKey(context.PropertyContext.Struct))
				{
					parameter.ValueIndex = context.ModuleContext.StructIndexes[context.PropertyContext.Struct];
				}
				else
				{
					// A new slot is seeded with the property's initial value encoded by the
					// parameter's formula. Symbol types other than Real and Integer get no slot,
					// and the parameter stays unbound.
					switch (context.PropertyContext.Property.SymbolType)
					{
						case Mivotor.Torrerix.Symbols.SymbolType.Real:
							context.PropertyContext.ValueIndex = m_Values.Count;
							m_Values.Add(EncodeDecode(context.PropertyContext.Property.InitialDoubleValue, parameter.Formula));
							break;
						case Mivotor.Torrerix.Symbols.SymbolType.Integer:
							context.PropertyContext.ValueIndex = m_Values.Count;
							m_Values.Add(EncodeDecode(context.PropertyContext.Property.InitialIntValue, parameter.Formula));
							break;
					}
					if (context.PropertyContext.ValueIndex != -1)
					{
						parameter.ValueIndex = context.PropertyContext.ValueIndex;
						if (context.PropertyContext.UseStructIndex)
						{
							// Example: the first pressure property of a struct allocates slot 5
							// and records it here, and the struct's other flow or pressure
							// property then binds to slot 5 too.
							context.ModuleContext.StructIndexes[context.PropertyContext.Property.StructParent] = context.PropertyContext.ValueIndex;
						}
					}
				}
			}
		}

		private void DetermineParamatersForCommand(CommandContext context, List<IdentifyingParameter> identifyingParameters, List<ValueParameter> valueParameters)
		{
			foreach (var input in context.Command.Inputs)
			{
				// Inputs of a struct member are looked up qualified; struct "S" and input "X" give
				// "S.X".
				var variableIdentifier = (!string.IsNullOrEmpty(context.PropertyContext.Struct)) ? context.PropertyContext.Struct + "." + input.Key : input.Key;
				if (context.ModuleContext.Variables.ContainsKey(variableIdentifier))
				{
					identifyingParameters.Add(new IdentifyingParameter
					{
						Formula = input.Value,
						Value = EncodeDecode(context.ModuleContext.Variables.GetValue(variableIdentifier), input.Value)
					});
				}
				else
				{
					valueParameters.Add(new ValueParameter
					{ 
						Formula = input.Value,
						Input = true,
						ValueIndex = -1
					});
				}
			}
			foreach (var output in context.Command.Outputs)
			{
				valueParameters.Add(new ValueParameter
									{
										Formula = output.Value,
										Input = false,
										ValueIndex = -1
									});
			}
			// Sorting gives a canonical order, so IdentifyingParametersMatch can compare by
			// position and UpdateValue callers know the order of identifiers.
			identifyingParameters.Sort((i1, i2) => (i1.Formula != i2.Formula) ? string.Compare(i1.Formula, i2.Formula, StringComparison.InvariantCultureIgnoreCase) : i1.Value.CompareTo(i2.Value));
			// Outputs sort before inputs because false orders before true, then by formula.
			// UpdateValue's valueParameterOffset indexes this order.
			valueParameters.Sort((i1, i2) => i1.Input != i2.Input ? i1.Input.CompareTo(i2.Input) : string.Compare(i1.Formula, i2.Formula, StringComparison.InvariantCultureIgnoreCase));
		}


		public void ProcessSendReceive(byte[] lineToSend, out byte[] reply, TimeSpan retentionTime)
		{
			// The reply starts as a success reply. If the line is not a protocol command or no
			// instance matches, it is returned as produced here.
			m_Protocol.NewICSuccessReply(out reply);
			if (Protocol.CommandProtocol(lineToSend) == IFace.ProtocolCommand)
			{
				// The command code is the byte at the Request position of the line.
				var entry = m_Entries.Find(e => e.CommandCode == lineToSend[(int)IFace.Params.Request]);
				if (entry != null)
				{
					foreach (var instance in entry.Instances)
					{
						var identMatches = true;
						foreach (var identParam in instance.IdentifyingParameters)
						{
							if (GetInputValue(lineToSend, identParam.Formula) != identParam.Value)
							{
								identMatches = false;
								break;
							}
						}
						// Only the first matching instance in list order is served. Ramp instances
						// were added first.
						if (identMatches)
						{
							if (instance.RampSimulation != null)
							{
								var inputValues = new List<int>();
								var outputValues = new List<int>();
								foreach (var parameter in instance.ValueParameters)
								{
									if (parameter.Input)
									{
										inputValues.Add(GetInputValue(lineToSend, parameter.Formula));
									}
									else
									{
										// Placeholders that the ramp simulation fills. They are
										// written back in the same order as the output parameters.
										outputValues.Add(0);
									}
								}
								instance.RampSimulation.ProcessCommandRequest((byte)entry.CommandCode, inputValues, outputValues, retentionTime);
								var outputIndex = 0;
								foreach (var parameter in instance.ValueParameters)
								{
									if (!parameter.Input)
									{
										SetOutputValue(reply, parameter.Formula, outputValues[outputIndex++]);
									}
								}
							}
							else
							{
								foreach (var parameter in instance.ValueParameters)
								{
									// Unbound parameters are skipped, so their reply bytes keep
									// the success reply's content.
									if (parameter.ValueIndex != -1)
									{
										if (parameter.Input)
										{
											m_Values[parameter.ValueIndex] = GetInputValue(lineToSend, parameter.Formula);
											if (OnCommandSet != null)
											{
												OnCommandSet();
											}
										}
										else
										{
											SetOutputValue(reply, parameter.Formula, m_Values[parameter.ValueIndex]);
										}
									}
								}
							}
							// The checksum is recomputed last, after every output byte is written.
							reply[(int)IFace.Params.Checksum] = m_Protocol.CalcICChecksum(reply);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the formula's bytes little-endian. For example, "LH:2" gives offset 3 and length
		/// 2, so the value is line[3] + line[4] * 256. A formula that GetOffsetAndLength does not
		/// recognise yields length 0 and value 0.
		/// </summary>
		private int GetInputValue(byte[] line, string formula)
		{
			int offset, length;
			var value = 0;
			GetOffsetAndLength(formula, out offset, out length);
			for (var j = 0; j < length; j++)
			{
				value += line[offset + j] << (8 * j);
			}
			return value;
		}

		/// <summary>
		/// Writes the low bytes of value little-endian into the formula's field. Higher bytes
		/// beyond the field length are dropped, and unrecognised formulas write nothing.
		/// </summary>
		private void SetOutputValue(byte[] reply, string formula, int value)
		{
			int offset, length;
			GetOffsetAndLength(formula, out offset, out length);
			for (var j = 0; j < length; j++)
			{
				reply[offset + j] = (byte)(value >> (8 * j));
			}
		}

		/// <summary>
		/// Offsets are one past the parsed position. "LH:n" reads the single digit n and gives
		/// offset n+1, length 2; a single digit d gives offset d+1, length 1; "OT" and "DA" give
		/// offset 2, length 4; "ID?", "IDT", "IDP" and "DAM" give offset 4, length 1; "DKF" gives
		/// offset 4, length 3. Anything else gives length 0.
		/// </summary>
		private void GetOffsetAndLength(string formula, out int offset, out int length)
		{
			var o = 0;
			length = 0;
			if (formula.StartsWith("LH:"))
			{
				int.TryParse(formula.Substring(3, 1), out o);
				length = 2;
			}
			else if (formula.Length == 1)
			{
				if (int.TryParse(formula, out o))
				{
					length = 1;
				}
			}
			else
			{
				switch (formula)
				{
					case "OT":
					case "DA":
						o = 1;
						length = 4;
						break;
					case "ID?":
					case "IDT":
					case "IDP":
					case "DAM":
						o = 3;
						length = 1;
						break;
					case "DKF":
						o = 3;
						length = 3;
						break;
				}
			}
			offset = o + 1;
		}
			
		/// <summary>
		/// Converts a physical value into the integer a request carries. Protocol encodes the value
		/// into an eight-byte register, which is placed at the Data position of a scratch line and
		/// read back with the formula's offset and length.
		/// </summary>
		private int EncodeDecode(double val, string formula)
		{
			var data = new byte[12];
			var regVal = new byte[8];
			m_Protocol.SetInputArgument(val, regVal, formula);
			Array.Copy(regVal, 0, data, (int)IFace.Params.Data, 8);
			return GetInputValue(data, formula);
		}

		private CommandEntry GetCreateCommandEntry(FirmwareCommand command)
		{
			// An existing entry is reused, so ramp setup and module setup for the same command
			// share one entry.
			var entry = m_Entries.Find(e => e.CommandCode == command.CommandCode);
			if (entry == null)
			{
				entry = new CommandEntry
				{
					CommandCode = command.CommandCode
				};
				m_Entries.Add(entry);
			}
			return entry;
		}

		private void CreateRampSimulations()
		{
			// The oven ramp starts at the configured lower temperature limit.
			var initialOvenTemp = (int)((GcUtils.ConfigurationHelper.OvenConfig)m_Driver.Config.OvenConfig).TemperatureConfig.LowerLimit;
			// The identifier name is empty, so unless an input name is also empty, the oven
			// commands get no identifying parameter and their ramp instances match any request
			// with these command codes.
			CreateRampSimulation("SETOVENTEMP", "SETOVENTIME", "SETOVENTRATE", "GETOVENTEMP", string.Empty, 0, initialOvenTemp, 10);
			// Pressure ramps for channels 1 to 10, each identified by its EPCNo input.
			for (byte channel = 1; channel <= 10; ++channel)
			{
				CreateRampSimulation("SETINJRPRESS", "SETINJRPRESSTIME", "SETINJRPRESSRATE", "GETINJACTPRESS", "EPCNo", channel, 0, 1);
			}
			// Only the first installed inlet of PTV or PTVSolvent type gets a temperature ramp.
			// Its identifier is its one-based position in the inlet list.
			var ptvIndex = m_Driver.Config.InstalledInletConfigs.FindIndex(i => i.Type == GcUtils.Defines.InletType.PTV || i.Type == GcUtils.Defines.InletType.PTVSolvent);
			if (ptvIndex != -1)
			{
				var initialPTVTemp = (int)((GcUtils.ConfigurationHelper.InletConfig)m_Driver.Config.InstalledInletConfigs[ptvIndex]).TemperatureConfig.LowerLimit;
				CreateRampSimulation("SETINJPTVRTEMP", "SETINJRTMPTIME", "SETINJRTMPRATE", "GETINJACTTEMP", "InjectorNo", (byte)(ptvIndex + 1), initialPTVTemp, 1);
			}
		}

		private void CreateRampSimulation(string setValue, string setTime, string setRate, string getActual, string identifierName, byte identifier, int initialValue, int rateMultiplier)
		{
			var setValCmd = m_Protocol.GetCommand(setValue);
			var setTimeCmd = m_Protocol.GetCommand(setTime);
			var setRateCmd = m_Protocol.GetCommand(setRate);
			var getActCmd = m_Protocol.GetCommand(getActual); 
			var simulation = new RampSimulation(initialValue) { SetValue = setValCmd, SetTime = setTimeCmd, SetRate = setRateCmd, GetActual = getActCmd, Identifier = identifier, RateMultiplier = rateMultiplier };
			m_RampSimulations.Add(simulation);
			// All four commands are routed to the same simulation object.
			foreach (var command in new[] { setValCmd, setTimeCmd, setRateCmd, getActCmd })
			{
				CommandEntry commandEntry = GetCreateCommandEntry(command);
				var identifyingParameters = new List<IdentifyingParameter>();
				var valueParameters = new List<ValueParameter>();
				DetermineParamatersForRampCommand(command, identifyingParameters, valueParameters, identifierName, identifier);
				var instance = commandEntry.GetCreateCommandInstance(identifyingParameters);
				// Overwrites any list and simulation already on an instance with the same
				// identifiers. These value parameters stay at -1 because ramp requests never use
				// slots.
				instance.ValueParameters = valueParameters;
				instance.RampSimulation = simulation;
			}
		}

		private void DetermineParamatersForRampCommand(FirmwareCommand command, List<IdentifyingParameter> identifyingParameters, List<ValueParameter> valueParameters, string identifierName, int identifier)
		{
			foreach (var input in command.Inputs)
			{
				if (input.Key == identifierName)
				{
					identifyingParameters.Add(new IdentifyingParameter
					{
						Formula = input.Value,
						Value = EncodeDecode(identifier, input.Value)
					});
				}
				else
				{
					valueParameters.Add(new ValueParameter
					{
						Formula = input.Value,
						Input = true,
						ValueIndex = -1
					});
				}
			}
			foreach (var output in command.Outputs)
			{
				valueParameters.Add(new ValueParameter
				{
					Formula = output.Value,
					Input = false,
					ValueIndex = -1
				});
			}
			identifyingParameters.Sort((i1, i2) => (i1.Formula != i2.Formula) ? string.Compare(i1.Formula, i2.Formula, StringComparison.InvariantCultureIgnoreCase) : i1.Value.CompareTo(i2.Value));
			valueParameters.Sort((i1, i2) => i1.Input != i2.Input ? i1.Input.CompareTo(i2.Input) : string.Compare(i1.Formula, i2.Formula, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// identifiers are compared by position against the instance's sorted identifying values
		/// and must already be encoded. valueParameterOffset indexes the sorted value parameters,
		/// outputs first. Every matching instance is updated, while unbound or out-of-range
		/// parameters are ignored.
		/// </summary>
		internal void UpdateValue(byte commandCode, int newValue, int valueParameterOffset, params int[] identifiers)
		{
			var entry = m_Entries.Find(e => e.CommandCode == commandCode);
			if (entry != null)
			{
				foreach (var instance in entry.Instances)
				{
					if (instance.IdentifyingParameters.Count == identifiers.Length)
					{
						var identMatches = true;
						for (var i = 0; i < identifiers.Length; i++)
						{
							if (instance.IdentifyingParameters[i].Value != identifiers[i])
							{
								identMatches = false;
								break;
							}

						}
						if (identMatches)
						{
							if (instance.ValueParameters.Count > valueParameterOffset)
							{
								var param = instance.ValueParameters[valueParameterOffset];
								if (param.ValueIndex != -1)
								{
									m_Values[param.ValueIndex] = newValue;
								}								
							}
						}
					}
				}
			}
		}

	}
}
