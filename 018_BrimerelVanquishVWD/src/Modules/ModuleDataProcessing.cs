using System;
using System.Collections;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Torrerix.Symbols;
using Mivotor.FluidicsAnalyzer.VanquishVWD;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Modules
{
	/// <summary>
	///   Module for interface the data processing functionality of the FW:
	///   Data collection rate, Peak width, Response time
	/// </summary>
	internal class ModuleDataProcessing : Module
	{
		#region Class variables

		#region Methods

		/// <summary>
		///   Default constructor
		/// </summary>
		public ModuleDataProcessing()
		{
		}

		/// <summary>
		///   Constructor which sets the internally used parameter mainDevice.
		/// </summary>
		public ModuleDataProcessing(MainDevice mainDevice)
		{
			m_MainDevice = mainDevice;
		}

		#endregion

		#region Private variables

		private VwdPropertyDouble mPropertyResponseTime;
		private IDoubleProperty mPropertyPeakWidth;
		private VwdPropertyDouble mPropertyDcr;
		private VwdPropertyInt mPropertyBaselineBehavior;
		private ICommand mCommandAutozero;

		#endregion

		#region Internal variables

		/// <summary>
		///   Data collection rate set by the user
		/// </summary>
		internal double? DataCollectionRateHz => mPropertyDcr.Property.Value;

		/// <summary>
		///   Response_Time set by the user
		/// </summary>
		internal double? ResponseTimeS => mPropertyResponseTime.Property.Value;

		/// <summary>
		///   Peak width set by the user
		/// </summary>
		internal double? PeakWidthMin => mPropertyPeakWidth.Value;

		internal VwdPropertyDouble PropertyDcr => mPropertyDcr;

		internal IDoubleProperty PropertyPeakWidth => mPropertyPeakWidth;

		internal VwdPropertyDouble PropertyResponseTime => mPropertyResponseTime;

		internal ICommand CommandAutozero => mCommandAutozero;

		#endregion

		#endregion

		#region Methods

		/// <summary>
		///   This "Workhorse" branches from the standard stream and decides how
		///   the skeleton is filled. For example connected or simulating.
		/// </summary>
		protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
		{
			m_DriverInfo = driverInfo as IVWDDriverInfo;
			m_CommLink = commLink;
			m_Owner = owner;
			m_ModuleQueue = new Queue<IVanquish_Module>();
			m_ParameterQueue = new Queue<IVanquish_Property>();

			var unitConv = new UnitConversion();

			// Peak width ranges from 0 to 10 minutes with 3 decimals and defaults to 0.02 min.
			var typePeakWidth = DDK.CreateDouble(0, 10, 3);
			typePeakWidth.Unit = unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Minutes);
			mPropertyPeakWidth = DDKDevice.CreateProperty("PeakWidth", Resources.hidPeakWidth, typePeakWidth);
			mPropertyPeakWidth.AuditLevel = AuditLevel.Expert;
			mPropertyPeakWidth.Update(0.02);
			mPropertyPeakWidth.OnSetProperty += On_SetPeakWidth;

			// Response time ranges from 0 to 20 s with a default of 1.0 s.
			mPropertyResponseTime = new VwdPropertyDouble(DDK, DDKMainDevice, "ResponseTime", Resources.hidResponseTime,
				AuditLevel.Advanced, 0, 20, 2,
				unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Seconds));
			AttachSymbolToPropertyQueue(mPropertyResponseTime, "ResponseTime", 0, false, false);
			mPropertyResponseTime.Property.Update(1.0);

			double[] legalDcrs;
			// Both the legal rate list and the upper limit depend on the dual-channel setting: 125
			// Hz for dual, 250 Hz otherwise.
			if (Cfg.IsDualChannelDetector)
				legalDcrs = VwdConstants.DcrsLegal125;
			else
				legalDcrs = VwdConstants.DcrsLegal250;

			var maxDcr = 250.0;

			if (Cfg.IsDualChannelDetector)
				maxDcr = 125.0;

			mPropertyDcr = new VwdPropertyDouble(DDK, DDKMainDevice, "Data_Collection_Rate", Resources.hidData_Collection_Rate,
				AuditLevel.Advanced, 0.2, maxDcr, 1,
				unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.HertzReal));
			mPropertyDcr.Property.DataType.LegalValues = legalDcrs;
			mPropertyDcr.Property.Update(20.0);
			mPropertyDcr.PreflightValueToUpdate += PropDcrOnPreflightValueToUpdate;

			AttachSymbolToPropertyQueue(mPropertyDcr, "DataRate", -1, false, false);

			// Create an autozero command
			mCommandAutozero = DDKDevice.CreateCommand("Autozero", Resources.hidAutozero);
			mCommandAutozero.OnCommand += Autozero;
			mCommandAutozero.ImmediateNotReady = true;
			mCommandAutozero.OnPreflightCommand += PreflightAutozero;

			mPropertyBaselineBehavior = new VwdPropertyInt(DDK, DDKMainDevice, "BaselineBehavior",
				Resources.hidBaselineBehavior, AuditLevel.Expert, typeof(BaselineBehaviorMode));
			mPropertyBaselineBehavior.Property.Update((int)BaselineBehaviorMode.Append);
			AttachSymbolToPropertyQueue(mPropertyBaselineBehavior, "AutoZero.Append", false, false);
		}

		private void Autozero(CommandEventArgs e)
		{
			// A second autozero while one is in progress is ignored silently. During a scan it is
			// refused with a warning.
			if (MainDevice.AZInProgress)
				return;

			if (MainDevice.ScanInProgress)
			{
				DDKMainDevice.AuditMessage(AuditLevel.Warning, Resources.Err_Not_while_Scan);
				return;
			}

			if (e.RunContext.IsManual)
			{
				// For a manual autozero with acquisition state 0, the active wavelengths are sent
				// first. The value depends on the dual-channel setting.
				if (MainDevice.PropertyAcqState.Property.Value == 0)
				{
					var values = Cfg.IsDualChannelDetector ? @"0x3" : @"0xF";
					MainDevice.TaskSend("Wavelengths.Active", values);
				}
			}

			// The busy flag is set before the firmware command is queued, so it covers the whole
			// command until AutozeroCallback handles the result.
			BusyStateController.SetBusy(BusyFlag.AutozeroInProgress, true);
			// Trigger the FW autozero
			MainDevice.TaskSend(new VanquishCommPackage("AutoZero", AutozeroCallback));
		}

		private void AutozeroCallback(VanquishCommPackage cmd)
		{
			// Calculate the new result
			var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

			switch (result)
			{
				case ECommunicationResults.COMMAND_WATCH_IDLE:
					BusyStateController.SetBusy(BusyFlag.AutozeroInProgress, false);
					break;
				case ECommunicationResults.COMMAND_WATCH_TIMEOUT:
					// On timeout the flag stays set, so autozero is still reported as in progress.
					BusyStateController.SetBusy(BusyFlag.AutozeroInProgress, true);
					break;
				case ECommunicationResults.COMMAND_WATCH_ERROR:
					bool parserResult;
					VwdParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response, out parserResult);
					if (!parserResult)
						BusyStateController.SetBusy(BusyFlag.AutozeroInProgress, false);
					break;
				default:
					BusyStateController.SetBusy(BusyFlag.AutozeroInProgress, false);
					break;
			}
		}

		// Assign the PreflightBusy function to the preflight event handler
		private void PreexecPreflightBusy(CommandEventArgs e)
		{
			MainDevice.PreexecPreflightBusy(e);
		}

		/// <summary>
		///   "Workhorse" routine to set peak width.
		/// </summary>
		private void On_SetPeakWidth(SetPropertyEventArgs e)
		{
			mPropertyPeakWidth.Update(VanquishVWDUtils.DoubleFromDoubleEventArgs(e));
		}

		// Responsible for ensuring a legal DCR is being set (I.E. one that we actually support)
		private void PropDcrOnPreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
		{
			// Only double updates are checked. Any other argument type passes without a check.
			var arg = args as ValueUpdatedEventArgsDouble;

			if (arg is null)
				return;

			var typeDouble = mPropertyDcr.Property.ValueType as ITypeDouble;
			bool bFoundLegalDcr = false;
			foreach (double dcr in typeDouble.LegalValues)
			{
				// Absolute values are compared within 0.001, so 20.0004 matches a legal 20 and a
				// negative rate matches its positive counterpart.
				if (Math.Abs(Math.Abs(arg.NewValue) - Math.Abs(dcr)) < 0.001)
					bFoundLegalDcr = true;
			}

			if (bFoundLegalDcr == false)
			{
				// An unlisted rate is only written to the audit trail as an error, and the
				// acquisition rate check below is skipped.
				DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_InvalidDCR);
				return;
			}

			// The maximum rate is only checked for manual changes during a running multi-channel
			// acquisition. The current wavelengths are snapshotted first so the limit is computed
			// against them.
			if (args.RunContext.IsManual && MainDevice.IsAcqRunning())
			{
				if (MainDevice.AcquisitionController.IsSingleChannelAcquisition == false)
				{
					MainDevice.AcquisitionController.SnapshotCurrentWavelengths(MainDevice);
					var entryWavelengthList = MainDevice.AcquisitionController.GetWavelengthsSnapShot();
					var maxDcrCalcSettings = MainDevice.GenerateMaxDcrCalculationSettings();

					var maxDcr = MainDevice.CheckForProposedDataRate(MainDevice.ModelSelectorModelType, args.RunContext, entryWavelengthList, arg.NewValue, maxDcrCalcSettings);
					// Exceeding the computed maximum is only written to the audit trail. The value
					// is not altered here.
					if (maxDcr < arg.NewValue)
					{
						MainDevice.AuditTrailErrorMaxDcr(arg.NewValue, maxDcr, entryWavelengthList, "", -1);
					}

				}
			}
		}

		/// <summary>
		///   Preflight routine for autozero.
		/// </summary>
		private void PreflightAutozero(CommandEventArgs e)
		{
			PreexecPreflightBusy(e);
		}

		/// <summary>
		///   Get a list of all FW-Properties mapped to Vanquish Properties (used for reading the snaphots)
		/// </summary>
		internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
		{
			var list = new ArrayList();

			// First get the list of Vanquish parameters
			foreach (IVanquish_Property prop in m_ParameterQueue)
			{
				// A symbol name that appears more than once in the queue is listed only once.
				if (!list.Contains(prop.InternalSymbolName))
					list.Add(prop.InternalSymbolName);
			}

			return list;
		}

		#endregion
	}
}
