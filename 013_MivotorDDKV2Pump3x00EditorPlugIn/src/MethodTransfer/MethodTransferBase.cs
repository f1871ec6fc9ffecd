/*
 * Supports moving an instrument method from a source pump setup onto the pumps under one target
 * main device. The constructor fixes the main device, the target driver ID and the list of pump
 * devices; later calls read this shared state and never change it. GetTargetForPump combines the
 * driver-ID family checks with GetModuleMatchLevel to fill in a target-device query. Other helpers
 * find devices by name or by their State property and On/Off commands. The rest walk every stage
 * and time step of an edit method and queue property step actions where solvent, pressure-limit or
 * flow-ramp values must be added or clamped for the target pump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Common;
using static Mivotor.Common.PhysicalUnits;
namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer {
	internal class MethodTransferBase {
		/// <summary>
		/// Root of every target-side search; its direct children supply PumpDevices and the input
		/// and relay devices.
		/// </summary>
		protected readonly ISymbol m_MainDevice;
		/// <summary>
		/// Driver ID of the target pump, compared by GetModuleMatchLevel; only the LPG and DGP
		/// families can yield a match.
		/// </summary>
		protected readonly string m_TargetDeviceId;

		/// <summary>
		/// Get all pump devices belonging to main device
		/// </summary>
		internal List<IDevice> PumpDevices { get; private set; }

		/// <summary>
		/// PumpDevices is built once here in the order of the main device's children, so later
		/// changes to the tree are not seen. GetTargetForPump relies on this order when it maps a
		/// source pump index onto a target pump.
		/// </summary>
		internal MethodTransferBase(ISymbol mainDevice, string targetDeviceId)
		{
			this.m_MainDevice = mainDevice;
			this.m_TargetDeviceId = targetDeviceId;
			// all direct child devices under main device with a property "Flow" are pump devices
			this.PumpDevices = m_MainDevice.Children.OfType<IDevice>()
				.Where(device => device.Children.Any(symbol => symbol is IStruct && symbol.Name.Equals("Flow", StringComparison.InvariantCulture))).ToList();
		}

		/// <summary>
		/// Get source front pump instrument device
		/// </summary>
		protected IDevice GetSourceMainDevice(ISymbol sourceDevice)
		{
			// Climbs the parent chain while the parent is a struct or a device, and returns the
			// topmost symbol reached. A symbol with no parent stops the climb, because a null
			// parent fails both type tests. The result is null if that symbol is not an IDevice.
			if (sourceDevice.Parent is IStruct || sourceDevice.Parent is IDevice)
				return this.GetSourceMainDevice(sourceDevice.Parent);
			return sourceDevice as IDevice;
		}

		#region Front / Aux Module support and matching
		/// <summary>
		/// Get match level for application to user interface.
		/// </summary>
		/// <param name="sourceDeviceId">Device driver ID for source module</param>
		/// <returns>The module match level used in user Wizard pages</returns>
		/// <remarks><para>Only LPG and DGP target pumps are matched. A source device of the same family is an exact match. For an LPG target, HPG and ISO sources are one step away and a DGP source is two steps away. For a DGP target, LPG, HPG and ISO sources are one step away.</para></remarks>
		protected ModuleMatchLevel GetModuleMatchLevel(string sourceDeviceId)
		{
			// DoesNotMatch remains when the target is neither LPG nor DGP, so an HPG or ISO target
			// never matches. It also remains when the source ID belongs to no known family.
			var matchLevel = ModuleMatchLevel.DoesNotMatch;
			if (IsLPG(this.m_TargetDeviceId)) {
				if (IsLPG(sourceDeviceId))
					matchLevel = ModuleMatchLevel.ExactMatch;
				else if (IsHPG(sourceDeviceId))
					matchLevel = ModuleMatchLevel.OneStepMatch;
				else if (IsISO(sourceDeviceId))
					matchLevel = ModuleMatchLevel.OneStepMatch;
				else if (IsDGP(sourceDeviceId))
					matchLevel = ModuleMatchLevel.TwoStepMatch;
			} else if (IsDGP(this.m_TargetDeviceId)) {
				if (IsDGP(sourceDeviceId))
					matchLevel = ModuleMatchLevel.ExactMatch;
				else if (IsLPG(sourceDeviceId))
					matchLevel = ModuleMatchLevel.OneStepMatch;
				else if (IsHPG(sourceDeviceId))
					matchLevel = ModuleMatchLevel.OneStepMatch;
				else if (IsISO(sourceDeviceId))
					matchLevel = ModuleMatchLevel.OneStepMatch;
			}
			return matchLevel;
		}

		// LPG pump device driver Ids
		internal static bool IsLPG(string driverId)
		{
			var result = false;
			// Case-sensitive exact match on the listed IDs; a null or unknown ID falls through and
			// returns false.
			switch (driverId) {
				case "Mivotor.PumpLPG3X00RS":
				case "Mivotor.PumpLPG3X00SD":
				case "Mivotor.PumpLPG3X00BM":
				case "Brimerel.PumpLPG3400XRS":
				case "Brimerel.Vanquish.IsocraticPump":
				case "Brimerel.Vanquish.QuaternaryPump":
				case "LPG-3x00":
				case "LPG-3400A":
					result = true;
					break;
			}
			return result;
		}

		// HPG pump device driver Ids
		internal static bool IsHPG(string driverId)
		{
			var result = false;
			switch (driverId) {
				case "Mivotor.PumpHPG3X00RS":
				case "Mivotor.PumpHPG3X00SD":
				case "Mivotor.PumpHPG3200BX":
				case "Brimerel.Vanquish.BinaryPump":
				case "HPG-3200P":
				case "HPG-3200":
				case "HPG-3400":
					result = true;
					break;
			}
			return result;
		}

		// Isocratic pump device driver Ids
		internal static bool IsISO(string driverId)
		{
			var result = false;
			switch (driverId) {
				case "Mivotor.PumpISO3100SD":
				case "Mivotor.PumpISO3100BM":
				case "ISO-3100A":
					result = true;
					break;
			}
			return result;
		}

		// DGP pump device driver Ids
		internal static bool IsDGP(string driverId)
		{
			var result = false;
			switch (driverId) {
				case "Mivotor.PumpDGP3X00BM":
				case "Mivotor.PumpDGP3X00RS":
				case "Mivotor.PumpDGP3X00SD":
				case "Brimerel.Vanquish.DualPump":
				case "DGP-3600A":
					result = true;
					break;
			}
			return result;
		}

		/// <summary>
		/// With a single pump, that pump becomes the default whatever the index. With several
		/// pumps, the pump at sourcePumpIndex becomes the default and all the others are added as
		/// alternatives. Example: three pumps and index 1 give default pump 1 and alternatives 0
		/// and 2. An empty pump list leaves queryArgs unchanged.
		/// </summary>
		protected void GetTargetForPump(QueryTargetDeviceEventArgs queryArgs, int sourcePumpIndex)
		{
			for (int i = 0; i < PumpDevices.Count; i++) {
				if (this.PumpDevices.Count == 1 || i == sourcePumpIndex) {
					queryArgs.MatchLevel = this.GetModuleMatchLevel(queryArgs.SourceDriverID);
					queryArgs.DefaultTargetDevicePath = this.PumpDevices[i].Path;
				} else {
					queryArgs.MatchingTargetDevicePaths.Add(this.PumpDevices[i].Path);
				}
			}
			// This branch runs when no default was set, for example when the index is outside the
			// pump list, so every pump went to the alternatives list. It also runs when the
			// computed level was DoesNotMatch. The level is recomputed and the default path is
			// cleared, so only the alternatives are offered.
			if (queryArgs.MatchLevel == ModuleMatchLevel.DoesNotMatch && queryArgs.MatchingTargetDevicePaths.Count > 0) {
				queryArgs.MatchLevel = this.GetModuleMatchLevel(queryArgs.SourceDriverID);
				queryArgs.DefaultTargetDevicePath = string.Empty;
			}
		}

		/// <summary>
		/// Search target instrument device by a certain name recursively among all nested devices
		/// </summary>
		/// <param name="deviceName">The device name</param>
		/// <returns>Found target device or null</returns>
		protected ISymbol FindTargetDeviceByName(string deviceName)
		{
			// The main device's own name is tested first, because the recursive overload only
			// looks at children.
			if (this.m_MainDevice.Name.Equals(deviceName, StringComparison.InvariantCulture))
				return this.m_MainDevice;
			return this.FindTargetDeviceByName(deviceName, this.m_MainDevice);
		}

		/// <summary>
		/// Search device in parent device and its child devices recursively by certain name
		/// </summary>
		/// <param name="deviceName">The device name</param>
		/// <param name="parentDevice">The parent device</param>
		/// <returns>Found child device or null</returns>
		protected ISymbol FindTargetDeviceByName(string deviceName, ISymbol parentDevice)
		{
			// Depth-first search, so the first match in child order wins. Only Device and
			// IntegratedModule symbols are tested or descended into, which means names inside
			// structs are never found.
			foreach (ISymbol device in parentDevice.Children) {
				if (device.Type == SymbolType.Device || device.Type == SymbolType.IntegratedModule) {
					if (device.Name.Equals(deviceName, StringComparison.InvariantCulture))
						return device;
					ISymbol result = this.FindTargetDeviceByName(deviceName, device);
					if (result != null)
						return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Search for the instrument input device index among all duplicated input devices
		/// </summary>
		protected int GetSourceInputDeviceIndex(IDevice sourceMainDevice, ISymbol sourceDevice)
		{
			// An input device is a direct device child with a numeric State property and neither
			// an On nor an Off command. The result is the number of input devices that come before
			// sourceDevice. Example: children [relay, inputA, inputB] with sourceDevice inputB
			// give 1.
			int inputDeviceCount = 0;
			foreach (ISymbol nestedDevice in sourceMainDevice.ChildrenOfType(SymbolType.Device)) {
				if (nestedDevice.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					if (!nestedDevice.Children.Any(s => s is ICommand && (s.Name.Equals("On", StringComparison.InvariantCulture)
					  || s.Name.Equals("Off", StringComparison.InvariantCulture)))) {
						if (nestedDevice == sourceDevice)
							return inputDeviceCount;
						inputDeviceCount++;
					}
				}
			}

			return -1; // -1 indicating that no source input device was found
		}

		/// <summary>
		/// Search for the instrument relay device index among all duplicated relay devices
		/// </summary>
		protected int GetSourceRelayDeviceIndex(IDevice sourceMainDevice, ISymbol sourceDevice)
		{
			// A relay needs a numeric State property and both an On and an Off command. A device
			// with only one of these commands counts as neither an input nor a relay.
			int inputDeviceCount = 0;
			foreach (ISymbol nestedDevice in sourceMainDevice.ChildrenOfType(SymbolType.Device)) {
				if (nestedDevice.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					if (nestedDevice.Children.Any(s => s is ICommand && s.Name.Equals("On", StringComparison.InvariantCulture))) {
						if (nestedDevice.Children.Any(s => s is ICommand && s.Name.Equals("Off", StringComparison.InvariantCulture))) {
							if (nestedDevice == sourceDevice)
								return inputDeviceCount;
							inputDeviceCount++;
						}
					}
				}
			}

			return -1; // -1 indicating that no relay device was found
		}

		/// <summary>
		/// Uses the same tests as GetSourceInputDeviceIndex, but on the target main device's direct
		/// children. It is a lazy iterator, so the tests run only while the caller enumerates it.
		/// </summary>
		protected IEnumerable<IDevice> FindTargetInputDevices()
		{
			foreach (IDevice nestedDevice in this.m_MainDevice.Children.OfType<IDevice>()) {
				if (nestedDevice.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					if (!nestedDevice.Children.Any(s => s is ICommand && (s.Name.Equals("On", StringComparison.InvariantCulture)
					 || s.Name.Equals("Off", StringComparison.InvariantCulture)))) {
						yield return nestedDevice;
					}
				}
			}
		}

		/// <summary>
		/// Lazy iterator using the same relay tests as GetSourceRelayDeviceIndex, applied to the
		/// target main device.
		/// </summary>
		protected IEnumerable<IDevice> FindTargetRelayDevices()
		{
			foreach (IDevice nestedDevice in this.m_MainDevice.Children.OfType<IDevice>()) {
				if (nestedDevice.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					if (nestedDevice.Children.Any(s => s is ICommand && s.Name.Equals("On", StringComparison.InvariantCulture))) {
						if (nestedDevice.Children.Any(s => s is ICommand && s.Name.Equals("Off", StringComparison.InvariantCulture))) {
							yield return nestedDevice;
						}
					}
				}
			}
		}

		protected IDevice FindFirstPumpBlockWellnessDevice(IDevice targetPumpDevice)
		{
			// Both name tests are ordinal and case-sensitive. The result is null when no direct
			// child device matches.
			return targetPumpDevice.Children.OfType<IDevice>().FirstOrDefault(d => d.Name.EndsWith("Block", StringComparison.InvariantCulture) && d.Name.Contains("Wellness"));
		}

		protected IDevice FindFirstPumpBlockServiceDevice(IDevice targetPumpDevice)
		{
			return targetPumpDevice.Children.OfType<IDevice>().FirstOrDefault(d => d.Name.EndsWith("Block", StringComparison.InvariantCulture) && d.Name.Contains("Service"));
		}

		/// <summary>
		/// Checks %D, then %C, then %B, and stops at the first one present. A device with %D but no
		/// %B still counts 4, and %A is never checked, so the result is never below 1.
		/// </summary>
		protected int SolventCount(IDevice targetPumpDevice)
		{
			var result = 4;
			if (!targetPumpDevice.Children.Any(s => s is IStruct && s.Name.Equals("%D", StringComparison.InvariantCulture))) {
				result = 3;
				if (!targetPumpDevice.Children.Any(s => s is IStruct && s.Name.Equals("%C", StringComparison.InvariantCulture))) {
					result = 2;
					if (!targetPumpDevice.Children.Any(s => s is IStruct && s.Name.Equals("%B", StringComparison.InvariantCulture))) {
						result = 1;
					}
				}
			}
			return result;
		}

		protected void AddGradient_ZeroValue(IDevice pumpDevice, IEditMethod editMethod, string solventName, IMethodTransferActionCollection actions, bool visible)
		{
			// Returns silently unless the pump has a struct named solventName with a numeric Value
			// property to set.
			if (!((pumpDevice.Child(solventName) as IStruct)?.Child("Value") is INumericProperty gradientValueProperty))
				return;
			IStage editStage = null;
			ITimeStep editTimeStep = null;
			foreach (IStage stage in editMethod.Stages) {
				// Finds the first time step, in stage order, that sets Flow.Nominal or sets Value
				// in a struct whose name starts with "%" and is not solventName. The inner break
				// only leaves the time-step loop; the check after it stops the stage loop.
				foreach (ITimeStep timeStep in stage.TimeSteps) {
					// try to find 1, flow value
					if (timeStep.SymbolSteps.Where(s => s.Symbol.Name.Equals("Nominal", StringComparison.InvariantCulture)).Any(symbolStep => symbolStep.Symbol.Parent != null && symbolStep.Symbol.Parent.Name.Equals("Flow", StringComparison.InvariantCulture))) {
						editTimeStep = timeStep;
						break;
					}
					// try to find 2, last solvent gradient value
					if (timeStep.SymbolSteps.Where(s => s.Symbol.Name.Equals("Value", StringComparison.InvariantCulture))
						.Any(symbolStep => symbolStep.Symbol.Parent != null && !symbolStep.Symbol.Parent.Name.Equals(solventName, StringComparison.InvariantCulture) && symbolStep.Symbol.Parent.Name.StartsWith("%", StringComparison.InvariantCulture))) {
						editTimeStep = timeStep;
						break;
					}
				}
				if (editTimeStep != null) {
					editStage = stage;
					break;
				}
			}
			// When no step qualifies, no action is added. Otherwise the solvent value is set to
			// 0.0 at the same stage and time. The last argument is null when visible is true and
			// string.Empty when it is false.
			if (editTimeStep != null) {
				actions.AddPropertyStepAction(editStage.Name, editTimeStep.Time, gradientValueProperty, 0.0, visible ? null : string.Empty);
			}
		}

		protected bool IsFlowOutOfRange(IEditMethod editMethod, IDevice sourcePumpDevice, IDevice targetPumpDevice)
		{
			// Returns false when the target flow property or its range is missing, so unknown
			// limits count as in range.
			if (!((targetPumpDevice.Child("Flow") as IStruct)?.Child("Nominal") is INumericProperty flowProperty) || flowProperty.DataType == null || flowProperty.DataType.Range == null)
				return false;
			if (!((sourcePumpDevice.Child("Flow") as IStruct)?.Child("Nominal") is INumericProperty sourceFlowProperty))
				return false;
			foreach (IStage stage in editMethod.Stages) {
				foreach (ITimeStep timeStep in stage.TimeSteps) {
					// Steps are matched by reference to the source pump's own Flow.Nominal symbol.
					// Only values above the target maximum count; values below the minimum are not
					// reported. Values are compared as stored, with no unit conversion.
					foreach (IPropertyStep propertyValue in timeStep.SymbolSteps.OfType<IPropertyStep>().Where(s => s.Symbol == sourceFlowProperty)) {
						if (propertyValue.SymbolValue is INumericSymbolValue numericValue) {
							if (numericValue.Value.HasValue) {
								if (numericValue.Value.Value > flowProperty.DataType.Range.Maximum) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		protected void CheckPressureLimits(IEditMethod editMethod, ISymbol sourcePumpDevice, ISymbol targetPumpDevice, IMethodTransferActionCollection actions)
		{
			var pressureStruct = sourcePumpDevice.Child("Pressure") as IStruct;
			INumericProperty sourceLowerLimit = pressureStruct?.Child("LowerLimit") as INumericProperty;
			INumericProperty sourceUpperLimit = pressureStruct?.Child("UpperLimit") as INumericProperty;
			var targetPressureStruct = targetPumpDevice.Child("Pressure") as IStruct;
			INumericProperty targetLowerLimit = targetPressureStruct?.Child("LowerLimit") as INumericProperty;
			INumericProperty targetUpperLimit = targetPressureStruct?.Child("UpperLimit") as INumericProperty;
			double sourceValue, targetValue;
			// The upper limits are required for any checking. The lower limits are optional and
			// are tested separately for each time step further on.
			if (sourceUpperLimit == null || targetUpperLimit == null || targetUpperLimit.DataType.Range == null)
				return;

			double offset;
			// do our calculations in the units of the target device
			Unit sourceUnit = Mivotor.Common.PhysicalUnits.FindForNonLocalizedName(sourceUpperLimit.DataType.DefaultUnit);
			Unit targetUnit = Mivotor.Common.PhysicalUnits.FindForNonLocalizedName(targetUpperLimit.DataType.DefaultUnit);
			// The offset keeps a clamped lower limit at least this far below the target maximum,
			// and a clamped upper limit at least this far above the target minimum. 73 psi is
			// about 5 bar (5 × 14.5 = 72.5).
			switch (targetUnit) {
				case Unit.bar:
					offset = 5; // 5 bar
					break;
				case Unit.psi:
					offset = 73; // 73 psi
					break;
				default:
					offset = 1; // 1 unit for anything else
					break;
			}

			// check each pressure limit in the edit method - convert to target unit before testing
			foreach (IStage stage in editMethod.Stages) {
				foreach (ITimeStep timeStep in stage.TimeSteps) {
					if (sourceLowerLimit != null && targetLowerLimit != null && targetLowerLimit.DataType.Range != null) {
						foreach (ISymbolStep symbolStep in timeStep.SymbolSteps.Where((step) => step.Symbol == sourceLowerLimit)) {
							if ((symbolStep as IPropertyStep).SymbolValue is INumericSymbolValue sourcePressure) {
								if (sourcePressure.Value.HasValue) {
									// If the units cannot be converted, the raw source number is
									// compared unchanged against the target range.
									if (!Mivotor.Common.PhysicalUnits.TryConvert(sourceUnit, targetUnit, sourcePressure.Value.Value, out sourceValue))
										sourceValue = sourcePressure.Value.Value; // native to device memory
									// Example: a target lower-limit range of 0–400 bar with a 5
									// bar offset. A source value of 420 bar queues 395; a value
									// below 0 queues 0.
									if (sourceValue < targetLowerLimit.DataType.Range.Minimum) {
										actions.AddPropertyStepAction(stage.Name, timeStep.Time, targetLowerLimit, targetLowerLimit.DataType.Range.Minimum, null);
									}
									if (sourceValue > targetLowerLimit.DataType.Range.Maximum - offset) {
										actions.AddPropertyStepAction(stage.Name, timeStep.Time, targetLowerLimit, targetLowerLimit.DataType.Range.Maximum - offset, null);
									}
								}
							}
						}
					}
					// Upper limits are clamped to the range [Minimum + offset, Maximum]. Example:
					// a range of 0–1000 bar turns a source value of 2 into 5 and 1200 into 1000.
					foreach (ISymbolStep symbolStep in timeStep.SymbolSteps.Where((step) => step.Symbol == sourceUpperLimit)) {
						if ((symbolStep as IPropertyStep).SymbolValue is INumericSymbolValue sourcePressure) {
							if (sourcePressure.Value.HasValue) {
								if (!Mivotor.Common.PhysicalUnits.TryConvert(sourceUnit, targetUnit, sourcePressure.Value.Value, out targetValue))
									targetValue = sourcePressure.Value.Value; // native to device memory
								if (targetValue < targetUpperLimit.DataType.Range.Minimum + offset) {
									actions.AddPropertyStepAction(stage.Name, timeStep.Time, targetUpperLimit, targetUpperLimit.DataType.Range.Minimum + offset, null);
								}
								if (targetValue > targetUpperLimit.DataType.Range.Maximum) {
									actions.AddPropertyStepAction(stage.Name, timeStep.Time, targetUpperLimit, targetUpperLimit.DataType.Range.Maximum, null);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each ramp direction is checked only when both pumps expose that property with a range. A
		/// null pump device simply turns off both checks. Source values are compared without unit
		/// conversion, and only values above the target maximum are clamped down to it.
		/// </summary>
		protected void CheckMaximumFlowRamps(IEditMethod editMethod, ISymbol sourcePumpDevice, ISymbol targetPumpDevice, IMethodTransferActionCollection actions)
		{
			var sourceMaximumFlowRampDown = sourcePumpDevice?.Child("MaximumFlowRampDown") as INumericProperty;
			var sourceMaximumFlowRampUp = sourcePumpDevice?.Child("MaximumFlowRampUp") as INumericProperty;
			var targetMaximumFlowRampDown = targetPumpDevice?.Child("MaximumFlowRampDown") as INumericProperty;
			var targetMaximumFlowRampUp = targetPumpDevice?.Child("MaximumFlowRampUp") as INumericProperty;

			// check each maximum ramp down value in the edit method
			if (sourceMaximumFlowRampDown != null && sourceMaximumFlowRampDown.DataType.Range != null
				&& targetMaximumFlowRampDown != null && targetMaximumFlowRampDown.DataType.Range != null) {
				foreach (IStage stage in editMethod.Stages) {
					foreach (ITimeStep timeStep in stage.TimeSteps) {
						// Steps are matched by reference to the source ramp-down symbol, but the
						// queued action writes to the target ramp-down property.
						foreach (ISymbolStep symbolStep in timeStep.SymbolSteps.Where((step) => step.Symbol == sourceMaximumFlowRampDown)) {
							if ((symbolStep as IPropertyStep).SymbolValue is INumericSymbolValue flowRampValue) {
								if (flowRampValue.Value.HasValue) {
									if (flowRampValue.Value.Value > targetMaximumFlowRampDown.DataType.Range.Maximum) {
										actions.AddPropertyStepAction(stage.Name, timeStep.Time, targetMaximumFlowRampDown, targetMaximumFlowRampDown.DataType.Range.Maximum, null);
									}
								}
							}
						}
					}
				}
			}

			// check each maximum ramp up value in the edit method
			if (sourceMaximumFlowRampUp != null && sourceMaximumFlowRampUp.DataType.Range != null
				&& targetMaximumFlowRampUp != null && targetMaximumFlowRampUp.DataType.Range != null) {
				foreach (IStage stage in editMethod.Stages) {
					foreach (ITimeStep timeStep in stage.TimeSteps) {
						// Same clamping as for ramp down, using the ramp-up properties and the
						// target's ramp-up maximum.
						foreach (ISymbolStep symbolStep in timeStep.SymbolSteps.Where((step) => step.Symbol == sourceMaximumFlowRampUp)) {
							if ((symbolStep as IPropertyStep).SymbolValue is INumericSymbolValue flowRampValue) {
								if (flowRampValue.Value.HasValue) {
									if (flowRampValue.Value.Value > targetMaximumFlowRampUp.DataType.Range.Maximum) {
										actions.AddPropertyStepAction(stage.Name, timeStep.Time, targetMaximumFlowRampUp, targetMaximumFlowRampUp.DataType.Range.Maximum, null);
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion Front / Aux Module support and matching
	}
}
