/*
 * Publishes the detector's wavelength calibration and validation as DDK commands and properties on
 * the main device and tracks how each run ends. DoInit creates every command and property, so it
 * must run before any other member; the getters, handlers and reset helpers would otherwise meet
 * null fields. Each command handler raises a busy flag on BusyStateController and queues an
 * asynchronous package through MainDevice.TaskSend. The package's callback turns the recalculated
 * communication result back into that flag and a status property. Responses for the calibration
 * status symbol are decoded bit by bit in OnResponseWvlCalibStatus, which also asks the main
 * device to recompute readiness.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;
using WvlValStatus = Brimerel.Vanquish.VWD.WvlValStatus;

namespace Brimerel.Vanquish.VWD.Modules
{
   /// <summary>
   /// A module to handle the wavelength calibration and validation commands of the VWD
   /// </summary>
   internal class ModuleCalibration: Module
   {
      #region member variables
      /// <summary>
      /// Unit enum value passed to UnitConversion.PhysUnitName for the unit label of all sixteen
      /// wavelength properties created in DoInit.
      /// </summary>
      private const CmHelpers.UnitConversion.PhysUnitEnum PhysUnitNanometer = (CmHelpers.UnitConversion.PhysUnitEnum)36;

      /// <summary>
      /// Holds the validation outcome; set to a WvlValStatus value by the validate callback and
      /// cleared to null before each new validation.
      /// </summary>
      private VwdPropertyInt m_prop_WvlValStatus;

      /// <summary>
      /// Measured peak wavelengths. They are bound to one symbol at positions 0 to 3, zeroed before
      /// each validation, and written to the audit trail whenever they update.
      /// </summary>
      private VwdPropertyDouble m_prop_Wavelengths_Result_Line_1;
      private VwdPropertyDouble m_prop_Wavelengths_Result_Line_2;
      private VwdPropertyDouble m_prop_Wavelengths_Result_Line_3;
      private VwdPropertyDouble m_prop_Wavelengths_Result_Line_4;

      /// <summary>
      /// Reference peak wavelengths, bound like the measured ones but to their own symbol and
      /// created with AuditLevel.HistoryOnly.
      /// </summary>
      private VwdPropertyDouble m_prop_Wavelengths_Reference_Line_1;
      private VwdPropertyDouble m_prop_Wavelengths_Reference_Line_2;
      private VwdPropertyDouble m_prop_Wavelengths_Reference_Line_3;
      private VwdPropertyDouble m_prop_Wavelengths_Reference_Line_4;

      /// <summary>
      /// Theoretical peak wavelengths, bound to a third symbol at positions 0 to 3. Unlike the
      /// measured lines, they have no audit logging handler.
      /// </summary>
      private VwdPropertyDouble m_prop_HolmiumWavelength_1;
      private VwdPropertyDouble m_prop_HolmiumWavelength_2;
      private VwdPropertyDouble m_prop_HolmiumWavelength_3;
      private VwdPropertyDouble m_prop_HolmiumWavelength_4;

      /// <summary>
      /// Calibration status property, fed both by OnResponseWvlCalibStatus and by
      /// GratingCalibrateCallback.
      /// </summary>
      private VwdPropertyInt m_prop_WvlCalibStatus;

      /// <summary>
      /// Both commands are created in DoInit and exposed through the internal getters below.
      /// </summary>
      private ICommand m_cmd_WavelengthCalibration;
      private ICommand m_cmd_WavelengthValidation;

      #endregion
      // --  c o n s t r u c t o r   --
      public ModuleCalibration()
      { }

      // --  c o n s t r u c t o r   --
      public ModuleCalibration(MainDevice mainDevice)
         : this()
      {
         // DoInit reads m_MainDevice.MaxWavelength for the upper limit of every wavelength
         // property, so m_MainDevice has to be set before init; the parameterless constructor
         // leaves it untouched.
         m_MainDevice = mainDevice;
      }

      #region Public Member Variables

      /// <summary>
      /// Get or set the module's calibration status property
      /// </summary>
      internal int? WavelengthCalibrationStatus
      {
         // Reads and writes go straight to the DDK property, so this throws if DoInit has not run
         // yet.
         get { return m_prop_WvlCalibStatus.Property.Value; }
         set { m_prop_WvlCalibStatus.Property.Update(value); }
      }
      /// <summary>
      /// Get the calibration status property
      /// </summary>
      internal VwdPropertyInt PropertyWavelengthCalibrationStatus
      {
         get { return m_prop_WvlCalibStatus; }
      }

      /// <summary>
      /// Get the calibration command
      /// </summary>
      internal ICommand CommandWavelengthCalibration
      {
         get { return m_cmd_WavelengthCalibration; }
      }

      /// <summary>
      /// Get the validation command
      /// </summary>
      internal ICommand CommandWavelengthValidation
      {
         get { return m_cmd_WavelengthValidation; }
      }

      #endregion
      #region Public Methods

      /// <summary>
      /// Create the DDK device and the properties
      /// </summary>
      /// <param name="driverInfo">The Driver info object</param>
      /// <param name="commLink">communication driver object</param>
      /// <param name="owner">The parent device of the module</param>
      protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
      {
         ////////////////////////////////////////
         // Set the input variables
         //
         m_DriverInfo = driverInfo as IVWDDriverInfo;
         // The comm link and owner are stored on the base class fields; the commands below are
         // created on DDKDevice and the properties on DDKMainDevice.
         m_CommLink = commLink;
         m_Owner = owner;

         ///////////////////////////////////////////
         // Create the new Queues
         m_ModuleQueue = new Queue<IVanquish_Module>();
         // The queues are created fresh on every DoInit call, before any
         // AttachSymbolToPropertyQueue call, which needs them to exist.
         m_ParameterQueue = new Queue<IVanquish_Property>();

         // The converter is only used during init, to label each wavelength property with the unit
         // name.
         CmHelpers.UnitConversion UnitConversion = new CmHelpers.UnitConversion();

         // The declared integer range is 0 to 1, while the named values added below run from -2 to
         // 2.
         m_prop_WvlCalibStatus = new VwdPropertyInt(
            DDK,
            DDKMainDevice,
            "WvlCalibStatus",
            Resources.hidWvlCalibStatus,
            AuditLevel.ActionAuditImplicit,
            0, 1);

         // Named values let the DDK show the integers -2 to 2 as text instead of bare numbers.
         m_prop_WvlCalibStatus.Property.DataType.AddNamedValue("Unknown", -2);
         m_prop_WvlCalibStatus.Property.DataType.AddNamedValue("Initialized", -1);
         m_prop_WvlCalibStatus.Property.DataType.AddNamedValue("Running", 0);
         m_prop_WvlCalibStatus.Property.DataType.AddNamedValue("Calibrated", 1);
         m_prop_WvlCalibStatus.Property.DataType.AddNamedValue("Error", 2);

         // The handler must be attached before the symbol is registered, so any response to
         // Grating.Status reaches the bit decoder.
         m_prop_WvlCalibStatus.ValueResponseHandler += OnResponseWvlCalibStatus;

         // register this property for Update events:
         AttachSymbolToPropertyQueue(m_prop_WvlCalibStatus, "Grating.Status", true, false);

         #region Grating Commands

         // Calibration and validation share one preflight handler, which defers the busy check to
         // MainDevice.
         m_cmd_WavelengthCalibration = DDKDevice.CreateCommand("WavelengthCalibration", Resources.hidWavelengthCalibration);
         m_cmd_WavelengthCalibration.AuditLevel = AuditLevel.ActionAuditImplicit;
         m_cmd_WavelengthCalibration.OnCommand += OnGratingCalibrate;
         m_cmd_WavelengthCalibration.OnPreflightCommand += OnPreexecPreflightBusy;
         m_cmd_WavelengthCalibration.ImmediateNotReady = true;

         m_cmd_WavelengthValidation = DDKDevice.CreateCommand("WavelengthValidation", Resources.hidWavelengthValidation);
         // Validation is audited explicitly, whereas calibration and the status properties use
         // implicit auditing.
         m_cmd_WavelengthValidation.AuditLevel = AuditLevel.ActionAuditExplicit;
         m_cmd_WavelengthValidation.OnCommand += OnValidate;
         m_cmd_WavelengthValidation.OnPreflightCommand += OnPreexecPreflightBusy;
         m_cmd_WavelengthValidation.ImmediateNotReady = true;

         #endregion

         // The value set comes from the WvlValStatus enum type instead of a min/max range, so it
         // can hold only that enum's values or null.
         m_prop_WvlValStatus = new VwdPropertyInt(
            DDK,
            DDKMainDevice,
            "WavelengthVerTestResult",
            Resources.hidWvlValidationStatus,
         AuditLevel.ActionAuditExplicit, typeof(WvlValStatus));

         #region Holmium Wavelengths Set Points
         // The lower limit is fixed at 190.0 and the upper limit follows the main device's
         // MaxWavelength, so all sixteen wavelength properties share the same range.
         m_prop_HolmiumWavelength_1 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak1Theoretical",
            Resources.hidGrating_Val_Nom_1,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            1,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         // The fourth argument selects the position within the shared symbol, and its 0 to 3
         // matches the peak number minus one. In each group of four, only the first call passes
         // false as the last argument; the other three pass true.
         AttachSymbolToPropertyQueue(m_prop_HolmiumWavelength_1, "Wavelengths.Holmium", 0, true, false, 100, false);

         m_prop_HolmiumWavelength_2 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak2Theoretical",
            Resources.hidGrating_Val_Nom_2,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            1,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_HolmiumWavelength_2, "Wavelengths.Holmium", 1, true, false, 100, true);

         m_prop_HolmiumWavelength_3 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak3Theoretical",
            Resources.hidGrating_Val_Nom_3,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            1,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_HolmiumWavelength_3, "Wavelengths.Holmium", 2, true, false, 100, true);

         m_prop_HolmiumWavelength_4 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak4Theoretical",
            Resources.hidGrating_Val_Nom_4,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            1,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_HolmiumWavelength_4, "Wavelengths.Holmium", 3, true, false, 100, true);

         #endregion
         #region Wavelength Line Monitors

         // Created with 2 in the argument after the range, whereas the theoretical set points use
         // 1.
         m_prop_Wavelengths_Result_Line_1 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak1Measured",
            Resources.hidGrating_Val_Measm_1,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Result_Line_1, "Validation.Result", 0, true, false, 100, false);

         // Each measured and reference property logs its own updates, including the zeroing done
         // by ResetAndLogWavelengthLines.
         m_prop_Wavelengths_Result_Line_1.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         m_prop_Wavelengths_Result_Line_2 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak2Measured",
            Resources.hidGrating_Val_Measm_2,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Result_Line_2, "Validation.Result", 1, true, false, 100, true);

         m_prop_Wavelengths_Result_Line_2.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         m_prop_Wavelengths_Result_Line_3 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak3Measured",
            Resources.hidGrating_Val_Measm_3,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Result_Line_3, "Validation.Result", 2, true, false, 100, true);

         m_prop_Wavelengths_Result_Line_3.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         m_prop_Wavelengths_Result_Line_4 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak4Measured",
            Resources.hidGrating_Val_Measm_4,
            AuditLevel.ActionAuditImplicit,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Result_Line_4, "Validation.Result", 3, true, false, 100, true);

         m_prop_Wavelengths_Result_Line_4.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         #endregion
         #region Reference Wavelength Monitors

         // AuditLevel.HistoryOnly is the only setting that differs from the measured lines;
         // everything else is configured the same way.
         m_prop_Wavelengths_Reference_Line_1 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak1MeasuredRef",
            Resources.hidGrating_Val_Ref_1,
            AuditLevel.HistoryOnly,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Reference_Line_1, "Validation.Result.Reference", 0, true, false, 100, false);

         m_prop_Wavelengths_Reference_Line_1.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         m_prop_Wavelengths_Reference_Line_2 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak2MeasuredRef",
            Resources.hidGrating_Val_Ref_2,
            AuditLevel.HistoryOnly,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));
         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Reference_Line_2, "Validation.Result.Reference", 1, true, false, 100, true);

         m_prop_Wavelengths_Reference_Line_2.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         m_prop_Wavelengths_Reference_Line_3 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak3MeasuredRef",
            Resources.hidGrating_Val_Ref_3,
            AuditLevel.HistoryOnly,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));

         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Reference_Line_3, "Validation.Result.Reference", 2, true, false, 100, true);

         m_prop_Wavelengths_Reference_Line_3.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         m_prop_Wavelengths_Reference_Line_4 = new VwdPropertyDouble(
            DDK,
            DDKMainDevice,
            "WavelengthPeak4MeasuredRef",
            Resources.hidGrating_Val_Ref_4,
            AuditLevel.HistoryOnly,
            190.0, m_MainDevice.MaxWavelength,
            2,
            UnitConversion.PhysUnitName(PhysUnitNanometer));
         AttachSymbolToPropertyQueue(m_prop_Wavelengths_Reference_Line_4, "Validation.Result.Reference", 3, true, false, 100, true);

         m_prop_Wavelengths_Reference_Line_4.ValueUpdated += VanquishVWDUtils.LogValueDoubleToAuditTrail;

         #endregion
      }

      /// <summary>
      /// Starts the wavelength validation
      /// </summary>
      /// <param name="args"></param>
      internal void OnValidate(CommandEventArgs args)
      {
         // The flag is raised before the package is queued, so readiness shows busy at once rather
         // than only after the first reply arrives.
         BusyStateController.SetBusy(BusyFlag.ValidateInProgress, true);
         // Clearing the eight wavelength properties and the status first means a failed or aborted
         // run cannot leave the previous run's peaks on display.
         ResetAndLogWavelengthLines();

         // Translate it into an asynchronous command
         VanquishCommPackage cmd = new VanquishCommPackage("Validate", ValidateCallback);

         // The send does not block. Completion and intermediate replies come back through
         // ValidateCallback, which may run more than once per command.
         MainDevice.TaskSend(cmd);
      }
      /// <summary>
      /// Callback to local routine when Validate is finished.
      ///
      /// sets the line monitors to the values received.  These are logged to the 
      /// audit trail.
      /// </summary>
      /// <param name="cmd"></param>
      private void ValidateCallback(VanquishCommPackage cmd)
      {
         // The callback switches on the result recomputed by VanquishVWDUtils from the package,
         // not on the raw response text.
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

         switch (result)
         {
            // Success only clears the flag and sets Passed; the peak values themselves arrive
            // through their attached symbols.
            case ECommunicationResults.Success:
               {
                  BusyStateController.SetBusy(BusyFlag.ValidateInProgress, false);
                  UpdateWavelengthValidationStatus(WvlValStatus.Passed);
                  break;
               }
            // A Busy reply means the run is still going, so the flag stays up and the status is
            // cleared to null again.
            case ECommunicationResults.Busy:
               {
                  BusyStateController.SetBusy(BusyFlag.ValidateInProgress, true);
                  ResetWavelengthValidationStatus();
                  break;
               }
            // For a failure, the error text in the response is parsed and written to the main
            // device, which also reports whether it was only a warning.
            case ECommunicationResults.Fail:
               {
                  bool warning;
                  VwdParseErrorMessage.ParseAndWriteMessage(this.MainDevice, cmd.Response, out warning);
                  // For a warning the flag stays set and the status is left as it was, so the run
                  // still counts as in progress.
                  if (!warning)
                  {
                     BusyStateController.SetBusy(BusyFlag.ValidateInProgress, false);
                     UpdateWavelengthValidationStatus(WvlValStatus.Failed);
                  }
                  break;
               }
            // Any other result drops the flag without setting a status, so the status stays null
            // from the reset.
            default:
               BusyStateController.SetBusy(BusyFlag.ValidateInProgress, false);
               break;
         }
      }
      /// <summary>
      /// Decodes the calibration status word bit by bit, giving bit 0x80 priority. For example,
      /// 0x83 yields Failed plus an audit message, 0x03 yields Done, 0x01 yields NotStarted, and
      /// 0x00 changes nothing.
      /// </summary>
      void OnResponseWvlCalibStatus(VanquishCommPackage cmd)
      {
         // If the response holds no parsable integer the result is null, and the whole update,
         // including the readiness recalculation, is skipped.
         int? value = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);

         if (value != null)
         {
            // The failure bit is checked first, so it wins even when the done or not-started bits
            // are also set.
            if (((value & 0x80) == 0x80))
            {
               m_prop_WvlCalibStatus.Property.Update((int)GratingCalibrationStatus.Failed);
               DDKDevice.AuditMessage(AuditLevel.AlwaysAudit, Resources.Err_Wavelength_Calibration_failed);
            }
            else
            {
               // Done outranks not-started when both bits are set, as in 0x03.
               if ((value & 0x02) == 0x02)
               {
                  m_prop_WvlCalibStatus.Property.Update((int)GratingCalibrationStatus.Done);
               }
               else
               {
                  // If none of the three bits is set, the property keeps its previous value.
                  if ((value & 0x01) == 0x01)
                  {
                     m_prop_WvlCalibStatus.Property.Update((int)GratingCalibrationStatus.NotStarted);
                  }
               }
            }

            // Readiness is recalculated for every parsable response, even when the status was left
            // unchanged.
            this.MainDevice.CalculateReady();
         }
      }
      /// <summary>
      /// Each of the eight properties is set to 0 and logged right away, so the audit trail records
      /// the cleared state before new results arrive. The validation status is cleared last.
      /// </summary>
      internal void ResetAndLogWavelengthLines()
      {
         // Reset and log the values

         m_prop_Wavelengths_Result_Line_1.Property.Update(0);
         m_prop_Wavelengths_Result_Line_1.Property.LogValue();
         m_prop_Wavelengths_Result_Line_2.Property.Update(0);
         m_prop_Wavelengths_Result_Line_2.Property.LogValue();
         m_prop_Wavelengths_Result_Line_3.Property.Update(0);
         m_prop_Wavelengths_Result_Line_3.Property.LogValue();
         m_prop_Wavelengths_Result_Line_4.Property.Update(0);
         m_prop_Wavelengths_Result_Line_4.Property.LogValue();

         m_prop_Wavelengths_Reference_Line_1.Property.Update(0);
         m_prop_Wavelengths_Reference_Line_1.Property.LogValue();
         m_prop_Wavelengths_Reference_Line_2.Property.Update(0);
         m_prop_Wavelengths_Reference_Line_2.Property.LogValue();
         m_prop_Wavelengths_Reference_Line_3.Property.Update(0);
         m_prop_Wavelengths_Reference_Line_3.Property.LogValue();
         m_prop_Wavelengths_Reference_Line_4.Property.Update(0);
         m_prop_Wavelengths_Reference_Line_4.Property.LogValue();

         // Setting the status to null avoids reporting Passed or Failed for a run that has not
         // finished.
         ResetWavelengthValidationStatus();
      }
      /// <summary>
      /// The calibration command is refused while a scan runs. It only writes an audit message: the
      /// busy flag is not touched and no package is sent.
      /// </summary>
      internal void OnGratingCalibrate(CommandEventArgs e)
      {
         if (MainDevice.ScanInProgress)
         {
            DDKMainDevice.AuditMessage(AuditLevel.AlwaysAudit, Resources.Err_Not_while_Scan);
            return;
         }

         // As with validation, the flag goes up before sending, and GratingCalibrateCallback
         // clears it depending on the reply.
         BusyStateController.SetBusy(BusyFlag.Grating_CalibrateInProgress, true);

         // Translate it into an asynchronous command
         VanquishCommPackage cmd = new VanquishCommPackage("Grating.Calibrate", GratingCalibrateCallback);

         MainDevice.TaskSend(cmd);
      }

      /// <summary>
      /// Callback to local routine when GratingCalibrate is finished.
      /// </summary>
      /// <param name="cmd"></param>
      internal void GratingCalibrateCallback(VanquishCommPackage cmd)
      {
         // The switch mirrors ValidateCallback, but here a Busy reply sets the status to Running
         // instead of clearing it.
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         switch (result)
         {
            // Busy replies can repeat while the grating calibrates; each one re-asserts the flag
            // and Running.
            case ECommunicationResults.Busy:
               {
                  BusyStateController.SetBusy(BusyFlag.Grating_CalibrateInProgress, true);
                  PropertyWavelengthCalibrationStatus.Property.Update((int)GratingCalibrationStatus.Running);
                  break;
               }
            case ECommunicationResults.Success:
               {
                  BusyStateController.SetBusy(BusyFlag.Grating_CalibrateInProgress, false);
                  PropertyWavelengthCalibrationStatus.Property.Update((int)GratingCalibrationStatus.Done);

                  DDKDevice.AuditMessage(AuditLevel.AlwaysReport, Resources.Message_calibration_complete);
                  break;
               }
            // As in validation, a warning-only error leaves the flag raised and the status
            // unchanged.
            case ECommunicationResults.Fail:
               {
                  bool warning;
                  VwdParseErrorMessage.ParseAndWriteMessage(this.MainDevice, cmd.Response, out warning);
                  if (!warning)
                  {
                     BusyStateController.SetBusy(BusyFlag.Grating_CalibrateInProgress, false);
                     PropertyWavelengthCalibrationStatus.Property.Update((int)GratingCalibrationStatus.Failed);
                  }
                  break;
               }
            // Other results drop the flag and leave the status at whatever the last reply or the
            // status-bit decoder set.
            default:
               BusyStateController.SetBusy(BusyFlag.Grating_CalibrateInProgress, false);
               break;
         }
      }
      /// <summary>
      /// Forwards the preflight check to the main device
      /// </summary>
      /// <param name="args"></param>
      private void OnPreexecPreflightBusy(CommandEventArgs args)
      {
         // Both commands use this one preflight, so their busy rules are defined in
         // MainDevice.PreexecPreflightBusy.
         MainDevice.PreexecPreflightBusy(args);
      }

      /// <summary>
      /// Logs a successful or failure message to the audit trail
      /// </summary>
      internal void UpdateWavelengthValidationStatus(WvlValStatus status)
      {
         // The enum is stored as its integer value, because the property's value type is a
         // nullable int.
         m_prop_WvlValStatus.Property.Update((int)status);

         // The stored value is compared, not the argument. Only Passed and Failed produce audit
         // messages, at report and warning levels; any other status is stored silently.
         if (m_prop_WvlValStatus.Property.Value == (int)WvlValStatus.Passed)
         {
            DDKMainDevice.AuditMessage(AuditLevel.AlwaysReport, Resources.Message_validation_ok);
         }
         else if (m_prop_WvlValStatus.Property.Value == (int)WvlValStatus.Failed)
         {
            DDKMainDevice.AuditMessage(AuditLevel.Warning, Resources.Err_validation_failed);
         }
      }

      /// <summary>
      /// Null stands for "no result". ResetAndLogWavelengthLines and the Busy branch of
      /// ValidateCallback both use it.
      /// </summary>
      internal void ResetWavelengthValidationStatus()
      {
         m_prop_WvlValStatus.Property.Update(null);
      }

      /// <summary>
      /// Builds the list of distinct firmware symbol names behind this module's queued properties,
      /// in first-seen order.
      /// </summary>
      internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
      {
         ArrayList GetNamesToGetValue = new ArrayList();

         // The Contains check removes duplicates, so properties that share a symbol name, like the
         // four peaks bound to one symbol, add a single entry.
         foreach (IVanquish_Property prop in this.m_ParameterQueue)
         {
            if (!GetNamesToGetValue.Contains(prop.InternalSymbolName))
               GetNamesToGetValue.Add(prop.InternalSymbolName);
         }
         return GetNamesToGetValue;
      }


      #endregion
   }
}
