/*
 * Adapts a generic pressure module to an inlet that runs pressure ramps. The constructor copies
 * the inlet's limit settings, builds the ramp attributes and then creates the pressure module from
 * them. Init later registers the module with the driver and attaches constraint controllers.
 * Semantic and run-time checks add ramp-size and unit-rounding checks. GetMethodParameters turns
 * the run's pressure ramp into numbered rate, pressure and time instructions. Any hold longer than
 * the firmware hold-time limit is split into several consecutive segments, and every segment
 * counts against MaxRampNo + 1.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;

using CmHDDK = CmHelpers.DDK;
using CmHPropConstr = CmHelpers.ConstraintController;
using Brimerel.TRACE1110.Properties;

using GcModules = GcUtils.Modules;
using GcRampHelper = GcUtils.GcRampHelper;
using ConfigurationHelper = GcUtils.ConfigurationHelper;
using TraceUtils = Brimerel.TRACE1110.Utils;

using TraceUnitConversion = CmHelpers.UnitConversion;
using PhysUnitEnum = CmHelpers.UnitConversion.PhysUnitEnum;
using Math = System.Math;

namespace Brimerel.TRACE1110.Modules
{

	/// <summary>
	/// Inlet pressure module.
	/// Creates pressure module.
	/// </summary>
	internal class InletPressureRampModule : ITRACE1110Module, GcModules.IGcModule
	{
		/// <summary>
		/// Copied from the inlet configuration in the constructor. They stay null when no
		/// configuration is given, and the ramp attributes are then built from whichever of them
		/// are present.
		/// </summary>
		protected GcUtils.ConfigurationHelper.PropertyConfig PressurePropCfg { get; set; }
		protected TRACE1110Utils.RampedPressurePropertyConfig PressureRateCfg { private get; set; }
		protected GcUtils.ConfigurationHelper.PropertyConfig MaxPressureRateCfg { private get; set; }
		protected GcUtils.ConfigurationHelper.PropertyConfig MaxPressureHoldTimeCfg { private get; set; }
		protected GcUtils.ConfigurationHelper.PropertyConfig MaxPressureTotalTimeCfg { private get; set; }
		

		/// <summary>
		/// Built once by CreateRampAttributes and handed to the pressure module.
		/// AdditionalRampChecks and GetRampParameters also read its MaxRampNo to cap the number of
		/// firmware ramp segments.
		/// </summary>
		private GcRampHelper.RampAttributes m_RampAttributes;

		/// <summary>
		/// TRACE 1110 driver.
		/// </summary>
		private readonly TRACE1110Driver m_Driver;

		/// <summary>
		/// Inlet configuration.
		/// </summary>
		private readonly TRACE1110Utils.TRACE1110InletConfig m_InletConfig;

		/// <summary>
		/// Null when the configuration has no pressure property. Connect, Disconnect and Init then
		/// do nothing.
		/// </summary>
		protected GcModules.PressureModule PressureModule { get; private set; }

		/// <summary>
		/// Parameters that change on a run-by-run basis.
		/// </summary>
		protected List<InstrumentInstruction> DynamicParams
		{
			// Only this class assigns the list. ClearProperties empties it and DynamicParameters
			// exposes it.
			get;
			private set;
		}

		/// <summary>
		/// Driver info
		/// </summary>
		private readonly GcUtils.Modules.IDriverInfo m_DriverInfo;

		/// <summary>
		/// Device for which this module is created.
		/// </summary>
		protected readonly Mivotor.Torrerix.Symbols.IDevice Owner;

		/// <summary>
		/// Firmware version that fixes the kPa/min pressure ramp rate bug.
		/// </summary>
		private const int KPaRampRateBugFixFirmwareVersion = 103;

		/// <summary>
		/// Maximum allowed value in the firmware for pressure hold times.
		/// </summary>
		private const double InletPressureHoldTimeFirmwareLimit = 200.0;

		#region constructors and initialization
		/// <summary>
		/// Creates new instance, initializes the parameters and creates a pressure module.
		/// </summary>
		/// <param name="driver">TRACE 1110 driver instance.</param>
		/// <param name="cfg">TRACE 1110 inlet configuration.</param>
		/// <param name="owner">IDevice that is passed to this module by CMInterface. Temporary, needed for backward compatible code.</param>
		internal InletPressureRampModule(TRACE1110Utils.TRACE1110InletConfig cfg, TRACE1110Driver driver, IDevice owner)
		{
			// The driver is kept twice: as the concrete driver for property, struct and config
			// access, and as IDriverInfo.
			m_Driver = driver;
			m_InletConfig = cfg;
			if (cfg != null)
			{
				PressurePropCfg = cfg.PressureConfig;
				PressureRateCfg = cfg.PressureProgramRateConfig;
				MaxPressureRateCfg = cfg.PressureRateConfig;
				MaxPressureHoldTimeCfg = cfg.PressureHoldTime;
				MaxPressureTotalTimeCfg = cfg.PressureTotalTime;
			}
			m_DriverInfo = driver;
			DynamicParams = new List<InstrumentInstruction>();
			Owner = owner;
			// Order matters here: CreatePressureModule passes m_RampAttributes into the
			// PressureModule constructor, so the attributes must be filled first.
			CreateRampAttributes();
			CreatePressureModule();
		}

		/// <summary>
		/// Creates the ramp attributes.
		/// </summary>
		protected void CreateRampAttributes()
		{
			// General settings for the RampAttributes object
			m_RampAttributes = default(GcUtils.GcRampHelper.RampAttributes);
			// A limit of 6 here allows up to 7 segments (MaxRampNo + 1) in the checks below.
			m_RampAttributes.MaxRampNo = 6;
			// Rate limits come from the first source available: the program-rate config by its
			// user unit, then the plain rate config, then fixed fallbacks.
			if (PressureRateCfg != null)
			{
				switch (PressureRateCfg.UserDefinedUnit)
				{
					case PhysUnitEnum.BarPerMinute:
						{
							m_RampAttributes.RateStep = (float)PressureRateCfg.MinRateStepForBar;
							m_RampAttributes.RateDigits = (short)(PressureRateCfg.DigitsForBar);
							m_RampAttributes.RateMaximum = (float)PressureRateCfg.MaxRateStepForBar;
						}
						break;
					case PhysUnitEnum.PsiPerMinute:
						{
							m_RampAttributes.RateStep = (float)PressureRateCfg.MinRateStepForPsi;
							m_RampAttributes.RateDigits = (short)(PressureRateCfg.DigitsForPsi);
							m_RampAttributes.RateMaximum = (float)PressureRateCfg.MaxRateStepForPsi;
						}
						break;
					case PhysUnitEnum.kPaPerMinute:
						{
							m_RampAttributes.RateStep = (float)PressureRateCfg.MinRateStepForKPa;
							m_RampAttributes.RateDigits = (short)(PressureRateCfg.DigitsForKPa);
							m_RampAttributes.RateMaximum = (float)PressureRateCfg.MaxRateStepForKPa;
						}
						break;
					// Any unit other than bar/min or psi/min uses the kPa/min step, digits and
					// maximum.
					default: // Always default to kPa/min
						{
							m_RampAttributes.RateStep = (float)PressureRateCfg.MinRateStepForKPa;
							m_RampAttributes.RateDigits = (short)(PressureRateCfg.DigitsForKPa);
							m_RampAttributes.RateMaximum = (float)PressureRateCfg.MaxRateStepForKPa;
						}
						break;
				}
			}
			else if (MaxPressureRateCfg != null)
			{
				m_RampAttributes.RateStep = (float)MaxPressureRateCfg.LowerLimit;
				m_RampAttributes.RateDigits = (short)MaxPressureRateCfg.Digits;
				m_RampAttributes.RateMaximum = (float)MaxPressureRateCfg.UpperLimit;
			}
			else // some safe default values
			{
				// RateStep is not set on this path and keeps the default value of the freshly
				// reset struct.
				m_RampAttributes.RateDigits = (short)2; // Min step with 2 digits is 0.01.
				m_RampAttributes.RateMaximum = 1;
			}
			// Calculate from the digits the rate round/epsilon value
			double digits = (double)m_RampAttributes.RateDigits;
			// Half of one unit in the last shown digit. With 2 digits this gives 10^-2 / 2 =
			// 0.005, which is used both to round rates and to compare them.
			m_RampAttributes.RateRound =
				m_RampAttributes.RateEpsilon =
					(float)(Math.Pow(10, -digits) / 2.0);
			m_RampAttributes.CoolingRateMax = m_RampAttributes.RateMaximum;
			// Total-time and hold-time limits come from their configs, while the rounding, epsilon
			// and step values are fixed at two decimals.
			m_RampAttributes.TotalTimeMax = (float)MaxPressureTotalTimeCfg.UpperLimit;
			m_RampAttributes.TotalTimeDigits = (short)MaxPressureTotalTimeCfg.Digits;
			m_RampAttributes.TotalTimeEpsilon = 0.005f;
			m_RampAttributes.TotalTimeRound = 0.005f;
			m_RampAttributes.TotalTimeStep = 0.01f;

			m_RampAttributes.IsoTimeMax = (float)MaxPressureHoldTimeCfg.UpperLimit;
			m_RampAttributes.IsoTimeDigits = (short)MaxPressureHoldTimeCfg.Digits;
			m_RampAttributes.IsoTimeEpsilon = 0.005f;
			m_RampAttributes.IsoTimeRound = 0.005f;
			m_RampAttributes.IsoTimeStep = 0.01f;
			m_RampAttributes.Alternative = string.Empty;
			m_RampAttributes.RateConversionFactor = 1.0;
		}

		/// <summary>
		/// Creates the pressure module if the pressure configuration is present.
		/// </summary>
		protected void CreatePressureModule()
		{
			if (PressurePropCfg != null)
			{
				// The underlying module always works in kPa, whatever unit the user sees.
				PressurePropCfg.DeviceUnit = PhysUnitEnum.kPa;
				PressureModule = new GcModules.PressureModule(PressurePropCfg, true, false, m_RampAttributes);

				// Set the user defined unit to bar if not set in configuration.
				if (PressurePropCfg.UserDefinedUnit == PhysUnitEnum.Undefined)
				{
					// Bar becomes the user unit only when the configuration leaves it undefined,
					// and this is done after the module is built.
					PressurePropCfg.UserDefinedUnit = PhysUnitEnum.Bar;
				}
			}
		}

		/// <summary>
		/// Adds the constraint controllers.
		/// </summary>
		private void AddConstraintControllers()
		{
			// Checks that the nominal pressure fits the controller set point. It fails sample runs
			// and semantic checks, but not manual execution.
			CmHPropConstr.ControllerSetPointConstraintController sp = new CmHPropConstr.ControllerSetPointConstraintController(PressureModule.ControllerProperty, PressureModule.PressureNominal)
				{
					FailOnManualExecution = false,
					FailOnSampleExecution = true,
					FailOnSemanticCheck = true,
					FailOnControllerPropertyNotAssigned = false,
					UseCurrentPropertyValueDuringCheck = false,
				};          
			PressureModule.ConstraintControllers.Add(sp);
			CmHPropConstr.IConstraintController cc;
			// A min/max check is added only when the module exposes an upper-limit property.
			if (PressureModule.UpperLimitProperty != null)
			{
				cc = new CmHPropConstr.MinMaxConstraintController(PressureModule.PressureNominal, PressureModule.UpperLimitProperty)
				{
					FailOnManualExecution = true,
					FailOnSampleExecution = true,
				};
				PressureModule.ConstraintControllers.Add(cc);
			}
			// Rejects changes to nominal pressure before the StartRun broadcast, but only during
			// sample execution.
			cc = new CmHPropConstr.ValueConstantBeforeBroadCastController(Broadcast.StartRun, PressureModule.PressureNominal)
			{
				FailOnManualExecution = false,
				FailOnSampleExecution = true,
			};
			PressureModule.ConstraintControllers.Add(cc);
			cc = new CmHPropConstr.NoPropertyAssignmentsWithNegativeTimeController(PressureModule.PressureNominal)
			{
				FailOnManualExecution = false, 
				FailOnSampleExecution = true
			};
			PressureModule.ConstraintControllers.Add(cc);
			// Requires the controller property's steps to be ready for download at the
			// AcquisitionArmed and Acquired broadcasts.
			PressureModule.ConstraintControllers.Add(new CmHPropConstr.PropertyStepsReadyForDownloadController(
				new System.Collections.ObjectModel.Collection<Broadcast>
					{
						Broadcast.AcquisitionArmed, Broadcast.Acquired
					},
				PressureModule.ControllerProperty)); 
			
		}
		#endregion

		#region IGcModule member
		/// <see cref="IGcModule.ChildModules"/>
		public IEnumerable<GcModules.IGcModule> ChildModules
		{ 
			// Forwards to the pressure module, which must exist.
			get { return PressureModule.ChildModules; } 
		}

		/// <see cref="IGcModule.Connect"/>
		public bool Connect()
		{
			// With no pressure module there is nothing to connect, so this reports success.
			if (PressureModule != null)
			{
				if (!PressureModule.Connect())
				{
					return false;
				}
			}
			return true;
		}

		/// <see cref="IGcModule.ConstraintControllers"/>
		public IList<CmHPropConstr.IConstraintController> ConstraintControllers
		{
			get { return PressureModule.ConstraintControllers; } 
		}

		/// <see cref="IGcModule.DDKDevice"/>
		public IDevice DDKDevice
		{
			get { return Owner; }
		}

		/// <see cref="IGcModule.Disconnect"/>
		public bool Disconnect()
		{
			bool retVal = true;
			if (PressureModule != null)
			{
				retVal = PressureModule.Disconnect();
			}
			return retVal;
		}

		/// <see cref="IGcModule.ExecuteRunTimeChecks"/>
		public void ExecuteRunTimeChecks(IRunContext runContext)
		{
			// Runs the pressure module's own checks first, then the inlet-specific ramp checks.
			PressureModule.ExecuteRunTimeChecks(runContext);
			AdditionalRampChecks(runContext);
		}

		/// <see cref="IGcModule.ExecuteSemanticCheck"/>
		public void ExecuteSemanticCheck(IRunContext runContext)
		{
			PressureModule.ExecuteSemanticCheck(runContext);
			AdditionalRampChecks(runContext);
		}

		/// <see cref="IGcModule.Init"/>
		public void Init(GcModules.IDriverInfo driver, Mivotor.Torrerix.Symbols.IDevice owner)
		{
			if (PressureModule != null)
			{
				// The driver registration must precede AddConstraintControllers, because the
				// controllers are built from the module's properties.
				DoInit(driver, owner);
				AddConstraintControllers();
				if (PressureModule.RampHandler != null)
				{
					// Stops the ramp handler from checking hold time on constant ramps;
					// GetRampParameters splits long constant holds itself.
					PressureModule.RampHandler.ExecuteHoldTimeCheckForConstantRamp = false;
				}
			}
		}

		/// <see cref="IGcModule.IsAcquiring"/>
		public bool IsAcquiring
		{
			// Reports that this module is never acquiring.
			get { return false; }
		}

		/// <see cref="IGcModule.Location"/>
		public GcUtils.Defines.Location Location
		{
			// Reports the main oven as the location of this inlet module.
			get { return GcUtils.Defines.Location.MainOven; }
		}

		/// <see cref="IGcModule.NotReadyCause"/>
		public string NotReadyCause()
		{
			return PressureModule.NotReadyCause();
		}

		/// <see cref="IGcModule.ReadyForInject"/>
		public bool ReadyForInject()
		{
			return PressureModule.ReadyForInject();
		}

		/// <see cref="IGcModule.StaticParameters"/>
		public List<InstrumentInstruction> StaticParameters
		{
			// This module has no static parameters.
			get { return null; }
		}

		/// <see cref="IGcModule.DynamicParameters"/>
		public List<InstrumentInstruction> DynamicParameters
		{
			get { return DynamicParams; }
		}

		/// <see cref="IGcModule.ClearProperties"/>
		public void ClearProperties()
		{
			if (DynamicParams != null)
			{
				DynamicParams.Clear();
			}
		}

		/// <see cref="IGcModule.SupportsCoolDown"/>
		public bool SupportsCoolDown
		{
			get { return false; }
		}

		#endregion

		#region ITRACE1110Module member

		/// <see cref="ITRACE1110Module.GetMethodParameters"/>
		public bool GetMethodParameters(List<InstrumentInstruction> methodParameters, TraceUtils.TRACERunContext rc)
		{
			// Ramp parameters are appended only when both arguments are present, and success is
			// reported in either case.
			if (null != methodParameters && null != rc)
			{
				methodParameters.AddRange(GetRampParameters(rc));
			}

			return true;
		}

		/// <see cref="ITRACE1110Module.OnComparePrograms"/>
		public virtual bool OnComparePrograms(CompareProgramEventHandlerArgs args)
		{
			// Accepts every program comparison; derived classes may override this.
			return true;
		}

		#endregion

		/// <summary>
		/// Extra ramp validation shared by the semantic and run-time checks. It reports problems
		/// through audit messages on Owner instead of returning a result.
		/// </summary>
		private void AdditionalRampChecks(IRunContext runContext)
		{
			if (null != runContext && null != PressureModule && null != PressureModule.RampHandler)
			{
				GcUtils.GcRampHelper.Ramp ramp = PressureModule.RampHandler.ExtractRampFromRunContext(runContext);
				
				if (null != ramp && null != ramp.RampSteps)
				{
					// A manual run can only hold a constant pressure, so any real ramp is reported
					// as an error.
					if (runContext.IsManual && !ramp.IsRampConstant())
					{
						Owner.AuditMessage(AuditLevel.Error, ErrorMessages.ManualExecutionOfRampNotSupported);
					}

					// Moves the extracted ramp to start at time zero before hold times are
					// counted.
					ramp.AdjustRampToStartAtTimeZero();

					int holdCount = 0;
					for (int i = 0; i < ramp.RampSteps.Count; i++)
					{
						// Segments per step = truncate((hold - 0.01) / 200) + 1. For example, hold
						// 450 gives 449.99 / 200 = 2.25, so 2 + 1 = 3 segments; hold 200 gives 1;
						// hold 0 gives truncate(-0.00005) + 1 = 1.
						holdCount += ((int)((ramp.RampSteps[i].HoldTime - 0.01) / InletPressureHoldTimeFirmwareLimit) + 1);
					}
					// With MaxRampNo 6 the limit is 7 segments. If MaxRampNo were null, the lifted
					// comparison would be false and nothing would be reported.
					if (holdCount > (m_RampAttributes.MaxRampNo == null ? (int?)null : m_RampAttributes.MaxRampNo.Value + 1))
					{
						Owner.AuditMessage(AuditLevel.Error, string.Format(ErrorMessages.CannotSendNonConstantInletPressureRamp, holdCount - 1, 
							m_RampAttributes.MaxRampNo));
					}

					// In psi mode, each step's value and rate are rounded to whole numbers,
					// converted from kPa to psi, and compared with the ramp extracted with the
					// false argument.
					if (m_Driver.Config.SelectedPressureUnit == TraceUnitConversion.PhysUnitEnum.Psi)
					{
						// This second extraction passes false, and its steps are indexed in
						// parallel with ramp, so both are assumed to have the same step count.
						GcUtils.GcRampHelper.Ramp origRamp = PressureModule.RampHandler.ExtractRampFromRunContext(runContext, false);
						for (int i = 0; i < ramp.RampSteps.Count; ++i)
						{
							int actualPressureValue = (int)Math.Round((decimal)ramp.RampSteps[i].TargetValue, 0, MidpointRounding.AwayFromZero);
							int actualPressureRate = (int)Math.Round((decimal)ramp.RampSteps[i].Rate, 0, MidpointRounding.AwayFromZero);

							double expectedPressureValue = origRamp.RampSteps[i].TargetValue;
							double expectedPressureRate = origRamp.RampSteps[i].Rate;

							double actualPressureValueInPsi = CmHelpers.UnitConversionEx.PhysUnitConvert(TraceUnitConversion.PhysUnitEnum.kPa, TraceUnitConversion.PhysUnitEnum.Psi, actualPressureValue);
							double actualPressureRateInPsi = CmHelpers.UnitConversionEx.PhysUnitConvert(TraceUnitConversion.PhysUnitEnum.kPa, TraceUnitConversion.PhysUnitEnum.Psi, actualPressureRate);
							// Rates are compared after truncation to one decimal and pressures to
							// two. For example, an expected rate of 1.25 truncates to 12 and a
							// sent rate of 1.29 also gives 12, so no warning is raised; 1.31 gives
							// 13 and raises a warning.
							if ((int)(expectedPressureRate * 10) != (int)(actualPressureRateInPsi * 10))
							{
								Owner.AuditMessage(AuditLevel.Warning, string.Format(Resources.Warning_PressureRateValueCannotBeSentExactly, expectedPressureRate, i + 1));
							}

							if ((int)(expectedPressureValue * 100) != (int)(actualPressureValueInPsi * 100))
							{
								Owner.AuditMessage(AuditLevel.Warning, string.Format(Resources.Warning_PressureValueCannotBeSentExactly, expectedPressureValue, i + 1));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Execute the complete init and regisrations.
		/// </summary>
		/// <param name="driverInfo">Driver info for which this module is related.</param>
		/// <param name="owner">Device that registers this module.</param>
		/// <seealso cref="GcUtils.Modules.IGcModule.Init"/>
		protected void DoInit(GcUtils.Modules.IDriverInfo driverInfo, IDevice owner)
		{
			if (PressureModule != null)
			{
				IStruct driverStruct = m_Driver.GetStruct(Owner, "Pressure");
				PressureModule.Init( driverInfo, owner, driverStruct);

				if (PressurePropCfg != null)
				{
					PressureModule.ApplyDefaultValuesToLimitProperties(PressurePropCfg);
				}
			}
		}

		/// <summary>
		/// Scales a rate for the firmware. Only kPa/min rates are affected; they are divided by
		/// 100.
		/// </summary>
		private double AdjustRampRate(double rate)
		{
			double adjustedRate = rate;
			if (PressureRateCfg.UserDefinedUnit == CmHelpers.UnitConversion.PhysUnitEnum.kPaPerMinute)
			{
				// If the firmware version property is missing or has no value, fwVer stays 0 and
				// counts as older than version 103.
				int fwVer = 0;
				IIntProperty ifwv = m_Driver.GetProperty(
					m_Driver.MainOvenDevice.DDKDevice, string.Empty, "FirmwareVersionInt") as IIntProperty;
				if (ifwv != null)
				{
					if (ifwv.Value.HasValue)
					{
						fwVer = ifwv.Value.Value;
					}
				}
				if (fwVer < KPaRampRateBugFixFirmwareVersion || m_Driver.Config.DividekPaRateSetPointsByHundred)
				{
					// For example, a rate of 250 is sent as 2.5 on older firmware or when the
					// config flag is set.
					adjustedRate = rate / 100.0;
				}
			}
			return adjustedRate;
		}

		/// <summary>
		/// Returns the ramp parameters.
		/// </summary>
		/// <param name="rc">Run-specific information and instruments interface.
		/// Cannot be <c>null</c>. Ultimately, it is the source for module where 
		/// all the run-by-run specific information is obtained.
		/// Real objects comes from RequestAccept method.</param>
		/// <seealso cref="ITRACE1110Module.GetMethodParameters"/>
		protected IEnumerable<InstrumentInstruction> GetRampParameters(TraceUtils.TRACERunContext rc)
		{
			// The ramp info is keyed by inlet location. Storing the extracted ramp in it also
			// makes the ramp visible to other users of rc.
			TraceUtils.RampInfo rampInfo = rc.GetOrCreatePressureRampInfo(m_InletConfig.Location);
			List<InstrumentInstruction> rampParams = new List<InstrumentInstruction>();

			if (null != PressureModule && null != PressureModule.RampHandler)
			{
				rampInfo.Ramp = PressureModule.RampHandler.ExtractRampFromRunContext(rc.RunContext);
			}

			// Pressure set points are read with GETINJRPRESS on connection and sent with
			// SETINJRPRESS at method download.
			PropertySymbolDefinition pressureSet = new PropertySymbolDefinition(
				Mivotor.Torrerix.Symbols.StandardPropertyID.Nominal,
				"InstalledInletConfigs[x].Type==Capillary,PTV##InstalledInletConfigs[x].HasEpc==true##InstalledInletConfigs[x].EPCNumber!=None",
				AuditLevel.None,
				true,
				"Pressure",
				false,
				null,
				null,
				0,
				1000,
				3,
				"CFG:SelectedPressureUnit",
				true,
				"GETINJRPRESS",
				"Pressure",
				PropertySymbolDefinition.Usage.OnConnection,
				string.Empty,
				"SETINJRPRESS",
				"Pressure",
				PropertySymbolDefinition.Usage.SendWithMethodDownload,
				0);

			// Segment hold time is capped at 200 with two decimals and sent as SETINJRPRESSTIME.
			PropertySymbolDefinition timeSet = new PropertySymbolDefinition(
				"Time",
				string.Empty,
				AuditLevel.None,
				true,
				"Pressure",
				false,
				null,
				null,
				0,
				InletPressureHoldTimeFirmwareLimit,
				2,
				string.Empty,
				false,
				string.Empty,
				string.Empty,
				0,
				string.Empty,
				"SETINJRPRESSTIME",
				"Time",
				PropertySymbolDefinition.Usage.SendWithMethodDownload,
				0d);

			// Segment rate is limited to 0..1 with three decimals in bar and sent as
			// SETINJRPRESSRATE.
			PropertySymbolDefinition rateset = new PropertySymbolDefinition(
				"Rate",
				string.Empty,
				AuditLevel.None,
				true,
				"Pressure",
				false,
				null,
				null,
				0,
				1,
				3,
				"bar",
				false,
				string.Empty,
				string.Empty,
				0,
				string.Empty,
				"SETINJRPRESSRATE",
				"Rate",
				PropertySymbolDefinition.Usage.SendWithMethodDownload,
				0d);


			// Automated runs first clear ramp 1's time and rate to zero; the instructions that
			// follow then set the real segment values.
			if (!rc.RunContext.IsManual)
			{
				rampParams.Add(new InstrumentInstruction(Owner, timeSet, 0, "Pressure.RampNo", 1));
				rampParams.Add(new InstrumentInstruction(Owner, rateset, 0, "Pressure.RampNo", 1));
			}
			// A non-constant ramp expands each step into hold segments numbered consecutively from
			// 1 by the ramp counter.
			if (null != rampInfo.Ramp && !rampInfo.Ramp.IsRampConstant())
			{
				int ramp = 1;
				for (int i = 0; i < rampInfo.Ramp.RampSteps.Count; ++i)
				{
					int holdCount = (int)((rampInfo.Ramp.RampSteps[i].HoldTime - 0.01) / InletPressureHoldTimeFirmwareLimit) + 1;
					// Checks that the last segment number this step would use (ramp - 1 +
					// holdCount) fits within MaxRampNo + 1. Otherwise the step is skipped with an
					// Abort audit, and later steps are still tried.
					if (ramp - 1 + holdCount <= (m_RampAttributes.MaxRampNo == null ? (int?)null : m_RampAttributes.MaxRampNo.Value + 1))
					{
						for (int j = 1; j <= holdCount; ++j)
						{
							double holdTime;
							if (j == holdCount)
							{
								// The final segment takes the remainder. For example, hold 450
								// becomes segments of 200, 200 and 50.
								holdTime = rampInfo.Ramp.RampSteps[i].HoldTime - ((holdCount - 1) * InletPressureHoldTimeFirmwareLimit);
							}
							else
							{
								holdTime = InletPressureHoldTimeFirmwareLimit;
							}
							// Every segment of a step except the last carries the next step's
							// rate, which is rounded, divided by 1000 and passed through
							// AdjustRampRate.
							if (i < rampInfo.Ramp.RampSteps.Count - 1)
							{
								rampParams.Add(new InstrumentInstruction(Owner, rateset,
									AdjustRampRate((double)Math.Round((decimal)rampInfo.Ramp.RampSteps[i + 1].Rate, 0, MidpointRounding.AwayFromZero) / 1000), "Pressure.RampNo", ramp));
							}
							else
							{
								// On the final step, earlier segments send rate 1 and the last
								// segment sends rate 0, which ends the program.
								if (j == holdCount)
								{
									rampParams.Add(new InstrumentInstruction(Owner, rateset, 0, "Pressure.RampNo", ramp));
								}
								else
								{
									rampParams.Add(new InstrumentInstruction(Owner, rateset, 1, "Pressure.RampNo", ramp));
								}
							}
							// The target pressure is rounded away from zero to a whole number,
							// then divided by 1000.
							rampParams.Add(new InstrumentInstruction(Owner, pressureSet,
								(double)Math.Round((decimal)rampInfo.Ramp.RampSteps[i].TargetValue, 0, MidpointRounding.AwayFromZero) / 1000, "Pressure.RampNo", ramp));
							rampParams.Add(new InstrumentInstruction(Owner, timeSet, holdTime, "Pressure.RampNo", ramp));
							ramp++;
						}
					}
					else
					{
						Owner.AuditMessage(AuditLevel.Abort, string.Format(ErrorMessages.CannotSendNonConstantInletPressureRamp, ramp + holdCount - 2, m_RampAttributes.MaxRampNo));
					}
				}
			}
			else // constant ramp.
			{
				// Constant or no ramp. Send the pressure values.
				double? pressureValue = rc.GetInitialConstValueFromRamp(rampInfo.Ramp);
				if (pressureValue.HasValue)
				{
					int ramp = 1;
					if (!rc.RunContext.IsManual)
					{
						// An initial-only program time uses one segment with hold 0. Otherwise the
						// program minutes are split like a step hold: 520 minutes gives 3 segments
						// of 200, 200 and 120.
						int holdCount = rc.RunContext.ProgramTime.Initial ? 1 : ((int)((rc.RunContext.ProgramTime.Minutes - 0.01) / InletPressureHoldTimeFirmwareLimit) + 1);
						// ramp ends on the last segment number so the closing rate-0 instruction
						// below targets it.
						ramp = holdCount;
						if (holdCount <= (m_RampAttributes.MaxRampNo == null ? (int?)null : m_RampAttributes.MaxRampNo.Value + 1))
						{
							for (int j = 1; j <= holdCount; j++)
							{
								double holdTime;
								if (j == holdCount)
								{
									holdTime = rc.RunContext.ProgramTime.Initial ? 0 : rc.RunContext.ProgramTime.Minutes - ((holdCount - 1) * InletPressureHoldTimeFirmwareLimit);
								}
								else
								{
									holdTime = InletPressureHoldTimeFirmwareLimit;
									// Every non-final segment carries rate 1 so the pressure holds
									// across the split; the final segment's rate is set after the
									// loop.
									rampParams.Add(new InstrumentInstruction(Owner, rateset, 1, "Pressure.RampNo", j));
								}
								rampParams.Add(new InstrumentInstruction(Owner, pressureSet, (double)Math.Round((decimal)pressureValue.Value, 0, MidpointRounding.AwayFromZero) / 1000, "Pressure.RampNo", j));
								rampParams.Add(new InstrumentInstruction(Owner, timeSet, holdTime, "Pressure.RampNo", j));
							}
						}
						else
						{
							Owner.AuditMessage(AuditLevel.Error, string.Format(ErrorMessages.CannotSendConstantInletPressureRamp, holdCount - 1, m_RampAttributes.MaxRampNo));
						}
					}
					else
					{
						// A manual run sends the pressure once as ramp 1 with zero hold time.
						rampParams.Add(new InstrumentInstruction(Owner, pressureSet, (double)Math.Round((decimal)pressureValue.Value, 0, MidpointRounding.AwayFromZero) / 1000, "Pressure.RampNo", 1));
						rampParams.Add(new InstrumentInstruction(Owner, timeSet, 0, "Pressure.RampNo", 1));
					}
					// The closing rate of 0 goes on the last segment, ramp 1 for manual runs.
					rampParams.Add(new InstrumentInstruction(Owner, rateset, 0, "Pressure.RampNo", ramp));
				}
			}

			return rampParams;
		}
	}

}
