/*
 * Maps a method's devices and settings from a source instrument onto a target instrument tree.
 * GetTranslateTarget picks a target device and match level for each source device by trying rules
 * in order: the source main device itself, numbered pump devices, devices with diagnostic
 * properties, custom signal devices, and finally a lookup by name. TranslateSymbol then checks
 * each source symbol and clears its target path when the target lacks the lamp or slit width it
 * needs, or when the symbol is never carried over. Both methods rely on the inherited
 * TargetMainDevice and GetSourceMainDevice.
 */
using System;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using System.Text;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
	/// <summary>
	/// Uses the TargetMainDevice, GetSourceMainDevice and FindTargetDeviceByName members it
	/// inherits from MethodTransferBase.
	/// </summary>
	internal class UltimateMethodTransfer : MethodTransferBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UltimateMethodTransfer"/> class.
		/// </summary>
		/// <param name="mainDevice">Ultimate 3000 main device symbol</param>
		internal UltimateMethodTransfer(ISymbol mainDevice) : base(mainDevice)
		{
		}

		/// <summary>
		/// Gets the target device and sets the match level.
		/// </summary>
		/// <param name="queryArgs">The <see cref="QueryTargetDeviceEventArgs"/> instance containing the event data.</param>
		internal void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
		{
			// Each rule below returns as soon as it sets a target, so the order of the checks
			// decides which rule wins.
			IDevice sourceMainDevice = this.GetSourceMainDevice(queryArgs.SourceDevice);

			// Section main device
			if (queryArgs.SourceDevice.Path.Equals(sourceMainDevice.Path,
				StringComparison.InvariantCulture))
			{
				string modelNo = this.GetModelNo(queryArgs.SourceDevice);
				// GetModelNo returns an empty string when there is no ModelNo, so such devices
				// fall through to Series.
				if (modelNo == "VWD-3100" || modelNo == "VWD-3400")
				{
					queryArgs.MatchLevel = ModuleMatchLevel.Model;
				}
				else
				{
					queryArgs.MatchLevel = ModuleMatchLevel.Series;
				}
				// The source main device always maps to the target main device, whatever its
				// model.
				queryArgs.DefaultTargetDevicePath = this.TargetMainDevice.Path;
				return;
			}

			// VWDPump
			if (queryArgs.SourceDevice.Type == SymbolType.Device)
			{
				// a pump device has a State property; the digit in its name
				// (at a position greater than 0) tells which pump is used
				if (queryArgs.SourceDevice.Child("State") is INumericProperty)
				{
					// IndexOfAny > 0 needs the digit at index 1 or later: "Pump1" gives 4 (true),
					// while "1Pump" gives 0 (false). A name such as "Pump12" sets both flags.
					bool sourceIsPump1 = queryArgs.SourceDevice.Name.IndexOfAny(new char[] { '1' }) > 0;
					bool sourceIsPump2 = queryArgs.SourceDevice.Name.IndexOfAny(new char[] { '2' }) > 0;

					// Devices are checked in the order ChildrenOfType returns them, and the first
					// match wins.
					foreach (ISymbol device in this.TargetMainDevice.ChildrenOfType(SymbolType.Device))
					{
						bool match = false;
						// A source with both flags matches a target that has either digit.
						if (sourceIsPump1 && device.Child("State") is INumericProperty &&
							device.Name.IndexOfAny(new char[] { '1' }) > 0)
						{
							match = true;
						}
						if (sourceIsPump2 && device.Child("State") is INumericProperty &&
							device.Name.IndexOfAny(new char[] { '2' }) > 0)
						{
							match = true;
						}

						// If no pump matches, control falls through to the diagnostic check below
						// rather than returning.
						if (match)
						{
							queryArgs.MatchLevel = ModuleMatchLevel.Series;
							queryArgs.DefaultTargetDevicePath = device.Path;
							return;
						}
					}
				}

				// VWD
				IStringProperty diagnosticComment = queryArgs.SourceDevice.Child("DiagnosticComment") as IStringProperty;
				INumericProperty diagnosticProgress = queryArgs.SourceDevice.Child("Diagnostics_Progress") as INumericProperty;

				// Either property is enough, on the source and on the target alike. The first
				// target device having either one is chosen, even if it has a different one than
				// the source.
				if (diagnosticComment != null || diagnosticProgress != null)
				{
					foreach (ISymbol device in this.TargetMainDevice.ChildrenOfType(SymbolType.Device))
					{
						IStringProperty commentTarget = device.Child("DiagnosticComment") as IStringProperty;
						INumericProperty progressTarget = device.Child("Diagnostics_Progress") as INumericProperty;

						if (commentTarget != null || progressTarget != null)
						{
							queryArgs.MatchLevel = ModuleMatchLevel.Series;
							queryArgs.DefaultTargetDevicePath = device.Path;
							return;
						}
					}
				}
			}

			// VWDSignals
			if (queryArgs.SourceDevice.Type == SymbolType.CustomDevice)
			{
				// All three flags are only computed when AuditLevel is Always. Otherwise they stay
				// false, the loop below finds nothing, and the name lookup at the end decides.
				bool hasWavelength = false;
				if (queryArgs.SourceDevice.AuditLevel == AuditLevel.Always)
				{
					hasWavelength = queryArgs.SourceDevice.Child("Wavelength") is INumericProperty;
				}

				// Condutivity Detector
				bool isCondDetector = false;
				if (queryArgs.SourceDevice.AuditLevel == AuditLevel.Always)
				{
					// The model number is read from the signal's parent device, not from the
					// source main device.
					string modelNo = this.GetModelNo(queryArgs.SourceDevice.Parent);
					if (modelNo == "VWD-3100" || modelNo == "VWD-3400")
					{
						INumericProperty signal = queryArgs.SourceDevice.Child("Signal") as INumericProperty;
						INumericProperty equilibration = queryArgs.SourceDevice.Child("Equilibration") as INumericProperty;
						INumericProperty pHResponseTime = queryArgs.SourceDevice.Child("pHResponseTime") as INumericProperty;
						INumericProperty condResponseTime = queryArgs.SourceDevice.Child("CondResponseTime") as INumericProperty;

						// A conductivity detector here is a Signal in °C with no response-time
						// properties and no temperature name. For these two models it must also
						// have Equilibration.
						isCondDetector = signal != null && equilibration != null && pHResponseTime == null &&
							condResponseTime == null && !queryArgs.SourceDevice.Name.Contains("Cond_Temp") &&
							!queryArgs.SourceDevice.Name.Contains("pH_Temp") && signal.DataType.DefaultUnit == "°C";
					}
					else
					{
						INumericProperty signal = queryArgs.SourceDevice.Child("Signal") as INumericProperty;
						INumericProperty pHResponseTime = queryArgs.SourceDevice.Child("pHResponseTime") as INumericProperty;
						INumericProperty condResponseTime = queryArgs.SourceDevice.Child("CondResponseTime") as INumericProperty;

						isCondDetector = signal != null && pHResponseTime == null &&
							condResponseTime == null && !queryArgs.SourceDevice.Name.Contains("Cond_Temp") &&
							!queryArgs.SourceDevice.Name.Contains("pH_Temp") && signal.DataType.DefaultUnit == "°C";
					}
				}

				bool hasMinWavelength = false;
				if (queryArgs.SourceDevice.AuditLevel == AuditLevel.Always)
				{
					hasMinWavelength = queryArgs.SourceDevice.Child("MinWavelength") is INumericProperty;
				}

				foreach (ISymbol vwdSignal in this.TargetMainDevice.ChildrenOfType(SymbolType.CustomDevice))
				{
					bool foundTarget = false;

					// Wavelength
					if (hasWavelength)
					{
						// Only the digits of the names are compared, so "UV_VIS_1" and "Channel1"
						// both reduce to "1" and match.
						if (vwdSignal.Child("Wavelength") is INumericProperty &&
							StripNonDigits(queryArgs.SourceDevice.Name) == StripNonDigits(vwdSignal.Name))
						{
							foundTarget = true;
						}
					}

					// conductivity
					if (isCondDetector)
					{
						INumericProperty signal = vwdSignal.Child("Signal") as INumericProperty;
						if (signal != null && signal.DataType.DefaultUnit == "°C")
						{
							foundTarget = true;
						}
					}

					// scan service
					if (hasMinWavelength)
					{
						if (vwdSignal.Child("MinWavelength") is INumericProperty)
						{
							foundTarget = true;
						}
					}

					// The enabled checks are combined with OR, so the first custom device that
					// passes any one of them is taken.
					if (foundTarget)
					{
						queryArgs.MatchLevel = ModuleMatchLevel.Series;
						queryArgs.DefaultTargetDevicePath = vwdSignal.Path;
						return;
					}
				}
			}

			// All other devices
			ISymbol targetDevice = FindTargetDeviceByName(queryArgs.SourceDevice.Name, this.TargetMainDevice);
			// This is also reached when an earlier branch found no target. If the lookup returns
			// null, MatchLevel and DefaultTargetDevicePath keep whatever the caller set.
			if (targetDevice != null)
			{
				queryArgs.MatchLevel = ModuleMatchLevel.Series;
				queryArgs.DefaultTargetDevicePath = targetDevice.Path;
			}
		}

		/// <summary>
		/// Strips the non digits.
		/// </summary>
		/// <param name="deviceName">Name of the device.</param>
		internal string StripNonDigits(string deviceName)
		{
			// Keeps characters in their original order, e.g. "UV_VIS_2" becomes "2". Char.IsDigit
			// accepts any Unicode decimal digit, not only ASCII 0-9.
			StringBuilder sb = new StringBuilder();
			foreach (char theChar in deviceName)
			{
				if (Char.IsDigit(theChar))
				{
					sb.Append(theChar);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Gets the model NO.
		/// </summary>
		/// <param name="mainDevice">The main device.</param>
		private string GetModelNo(ISymbol mainDevice)
		{
			// A null symbol, or a ModelNo child that is missing or not a string property, yields
			// an empty string, so the callers' model comparisons simply fail.
			if (mainDevice != null)
			{
				IStringProperty modelNo = mainDevice.Child("ModelNo") as IStringProperty;
				if (modelNo != null)
				{
					return modelNo.Value;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Targets the has slit width.
		/// </summary>
		internal bool TargetHasSlitWidth()
		{
			// This is false when there is no target main device, or when SlitWidth exists but is
			// not numeric. The two lamp checks below follow the same rule.
			return (this.TargetMainDevice != null && this.TargetMainDevice.Child("SlitWidth") is INumericProperty);
		}

		/// <summary>
		/// Targets the has uv lamp.
		/// </summary>
		internal bool TargetHasUvLamp()
		{
			return (this.TargetMainDevice != null && this.TargetMainDevice.Child("UV_Lamp") is INumericProperty);
		}

		/// <summary>
		/// Targets the has vis lamp.
		/// </summary>
		internal bool TargetHasVisLamp()
		{
			return (this.TargetMainDevice != null && this.TargetMainDevice.Child("Visible_Lamp") is INumericProperty);
		}

		/// <summary>
		/// Translates the specified symbol.
		/// </summary>
		/// <param name="args">The <see cref="TranslateSymbolEventArgs"/> instance containing the event data.</param>
		internal void TranslateSymbol(TranslateSymbolEventArgs args)
		{
			// An empty TargetSymbolPath drops the symbol from the transfer. Cases that leave it
			// alone keep the path the caller already set.
			IDevice sourceMainDevice = this.GetSourceMainDevice(args.SourceSymbol);

			// Section main device
			if (args.SourceSymbol.Parent == sourceMainDevice)
			{
				// Only direct children of the source main device reach this switch. The ==
				// compares the references.
				switch (args.SourceSymbol.Name)
				{
					case "Standby":
						args.TargetSymbolPath = string.Empty;
						break;

					case "Visible_Lamp":
						// The lamp and its autoactivate setting are dropped together when the
						// target lacks that lamp.
						if (!this.TargetHasVisLamp())
						{
							args.TargetSymbolPath = string.Empty;
						}
						break;

					case "AutoactivateVisible_Lamp":
						if (!this.TargetHasVisLamp())
						{
							args.TargetSymbolPath = string.Empty;
						}
						break;

					case "UV_Lamp":
						if (!this.TargetHasUvLamp())
						{
							args.TargetSymbolPath = string.Empty;
						}
						break;

					case "AutoactivateUV_Lamp":
						if (!this.TargetHasUvLamp())
						{
							args.TargetSymbolPath = string.Empty;
						}
						break;

					case "BaselineBehavior":
						args.TargetSymbolPath = string.Empty;
						break;

					case "TimeConstant":
						// The setting moves to ResponseTime on the mapped device: a mapped path
						// "D" gives "D.ResponseTime".
						args.TargetSymbolPath = args.MappedTargetDevicePath + ".ResponseTime";
						break;

					case "ScanStartWavelength":
						args.TargetSymbolPath = string.Empty;
						break;

					case "ScanEndWavelength":
						args.TargetSymbolPath = string.Empty;
						break;

					case "ScanSpeed":
						args.TargetSymbolPath = string.Empty;
						break;

					case "ScanBaseline":
						args.TargetSymbolPath = string.Empty;
						break;

					case "Scan":
						args.TargetSymbolPath = string.Empty;
						break;

					case "SOImprove":
						args.TargetSymbolPath = string.Empty;
						break;

					case "SlitWidth":
						// SlitWidth is kept only when the target main device has a numeric
						// SlitWidth.
						if (!this.TargetHasSlitWidth())
						{
							args.TargetSymbolPath = string.Empty;
						}
						break;
				}
			}
			// Filter lamp warning/limit
			else if (args.SourceSymbol.Parent.Type == SymbolType.Section)
			{
				// The warning and limit for lamp operating time follow the same lamp check as the
				// lamp symbols themselves.
				if (args.SourceSymbol.Parent.Name.Equals("VISLampOperationTime", StringComparison.InvariantCulture))
				{
					switch (args.SourceSymbol.Name)
					{
						case "Warning":
						case "Limit":
							if (!this.TargetHasVisLamp())
							{
								args.TargetSymbolPath = string.Empty;
							}
							break;
					}
				}

				if (args.SourceSymbol.Parent.Name.Equals("UVLampOperationTime", StringComparison.InvariantCulture))
				{
					switch (args.SourceSymbol.Name)
					{
						case "Warning":
						case "Limit":
							if (!this.TargetHasUvLamp())
							{
								args.TargetSymbolPath = string.Empty;
							}
							break;
					}
				}
			}

			// Never map because symbol not avaliable at target
			if (args.SourceSymbol.Name.Equals("FilterType", StringComparison.InvariantCulture))
			{
				// This runs after both branches and whatever the parent is, so FilterType is
				// cleared even if a case above kept or set a path.
				args.TargetSymbolPath = string.Empty;
			}
		}
	}
}
