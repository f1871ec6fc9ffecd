/*
 * Runs the detector's wavelength scans. It registers the ScanBaseline, ClearBaseline, Scan and
 * StopScan commands and the scan range, speed and step-duration properties, checks them in
 * preflight, and sends Run.ReferenceScan or Run.Scan to the instrument. During a scan, reported
 * points arrive through StoreScanPoint and collect in ScanCurrent, which the start handlers point
 * at either ScanBaseline or Scan. When the instrument reports completion, RunScanCallback calls
 * OnScanEnd, which smooths the points onto an even wavelength grid and saves them through the
 * shared SpectrumWriter. The writer's Name, set by the start handler, tells OnScanEnd whether to
 * save two intensity spectra or one absorbance spectrum, and the ScanInProgress busy flag blocks a
 * second scan or a range change until it is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CmHelpers;
using CmSymbols;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Modules
{
  /// <summary>
  /// Holds the scan state for one device: command and property handles filled in by DoInit, the two
  /// stored scans, and the one writer used for both baseline and sample processing.
  /// </summary>
  internal class ModuleScan : Module
  {
    /// <summary>
    /// Key and value strings attached as metadata to saved spectra: ScanType is paired with
    /// Intensity or Absorption, and SignalSource with Reference or Measurement.
    /// </summary>
    internal static class MetaData
    {
      public const string ScanType = "ScanType";
      public const string Intensity = "Intensity";
      public const string Absorption = "Absorption";
      public const string Reference = "Reference";
      public const string Measurement = "Measurement";
      public const string SignalSource = "SignalSource";
    }

    private VwdPropertyInt m_prop_ScanStepDuration;

    private ICommand m_cmd_ScanBl;
    private ICommand m_cmd_Scan;
    private ICommand m_cmd_StopScan;
    private ICommand m_cmd_AutoZero_Clear;

    private VwdPropertyInt m_prop_ScanSpeed;
    private VwdPropertyInt m_prop_ScanStartWavelength;
    private VwdPropertyInt m_prop_ScanEndWavelength;
    /// <summary>
    /// Grid spacing for interpolation, in the writer's wavelength units, which hold the range in
    /// nanometres times 10, so 5 gives a point every 0.5 nm; it is passed to the spline as 50.
    /// </summary>
    private int m_scanStep = SCAN_STEP_SIZE;
    /// <summary>
    /// Also the minimum of ScanStepDuration in milliseconds, so changing it changes both values.
    /// </summary>
    private const int SCAN_STEP_SIZE = 5;
    /// <summary>
    /// Shared by both scan kinds: its Name carries the scan kind from the start handler to
    /// OnScanEnd, and the wavelength limits left by the last baseline are what OnScan compares
    /// against.
    /// </summary>
    private ISpectrumWriter m_SpectrumWriter;

    /// <summary>
    /// ScanBaseline must hold points before OnScan will start; ScanCurrent aliases whichever scan
    /// is being filled and is set to null once OnScanEnd has processed it.
    /// </summary>
    internal SpectrumScan ScanBaseline;
    internal SpectrumScan Scan;
    internal SpectrumScan ScanCurrent;

    /// <summary>
    /// Speed captured when the last scan started; null after ClearBaseline or PreConnectReset.
    /// </summary>
    internal ScanSpeedMode? ScanSpeedModus;

    /// <summary>
    /// When true, OnScanEnd returns before saving; both start methods reset it to false.
    /// </summary>
    internal bool DoNotSaveSpectrumData { get; set; }

    /// <summary>
    /// Reads the shared busy flag, which the start methods set and RunScanCallback or OnScanEnd
    /// clear; the handlers here refuse to start a scan or change the range while it is set.
    /// </summary>
    internal bool ScanInProgress
    {
      get { return BusyStateController.IsBusy(BusyFlag.ScanInProgress); }
    }

    internal VwdPropertyInt ScanStartWavelength
    {
      get { return m_prop_ScanStartWavelength; }
    }

    internal VwdPropertyInt ScanEndWavelength
    {
      get { return m_prop_ScanEndWavelength; }
    }

    internal ICommand CommandScan
    {
      get { return m_cmd_Scan; }
    }

    internal ICommand CommandAutoZeroClear
    {
      get { return m_cmd_AutoZero_Clear; }
    }

    internal ICommand CommandBaselineScan
    {
      get { return m_cmd_ScanBl; }
    }

    internal ISpectrumWriter SpectrumWriter => m_SpectrumWriter;

    internal VwdPropertyInt ScanSpeed
    {
      get { return m_prop_ScanSpeed; }
    }

    internal VwdPropertyInt ScanStepDuration
    {
      get { return m_prop_ScanStepDuration; }
    }

    /// <summary>
    /// Creates only the two empty scans; the main device and the writer stay unassigned.
    /// </summary>
    public ModuleScan()
    {
      ScanBaseline = new SpectrumScan();
      Scan = new SpectrumScan();
    }

    /// <summary>
    /// The writer is created once here and reused for every baseline and sample save.
    /// </summary>
    public ModuleScan(MainDevice mainDevice)
    {
      m_MainDevice = mainDevice;
      m_SpectrumWriter = m_MainDevice.DDKMainDevice.CreateSpectrumWriter();

      ScanBaseline = new SpectrumScan();
      Scan = new SpectrumScan();
    }

    /// <summary>
    /// Must run before any command or property event arrives, since every handler and getter relies
    /// on the fields it fills.
    /// </summary>
    protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
    {
      m_DriverInfo = driverInfo as IVWDDriverInfo;
      m_CommLink = commLink;
      m_Owner = owner;
      m_ModuleQueue = new Queue<IVanquish_Module>();
      m_ParameterQueue = new Queue<IVanquish_Property>();
      UnitConversion unitConversion = new UnitConversion();

      m_cmd_ScanBl = DDKDevice.CreateCommand("ScanBaseline", Resources.hidScanBaseline);
      m_cmd_ScanBl.AuditLevel = AuditLevel.HexValueE0;
      m_cmd_ScanBl.OnCommand += OnScanBl;
      m_cmd_ScanBl.ImmediateNotReady = true;
      m_cmd_ScanBl.OnPreflightCommand += OnPreflightScanBaseline;

      m_cmd_AutoZero_Clear = DDKDevice.CreateCommand("ClearBaseline", Resources.hidClearBaseline);
      m_cmd_AutoZero_Clear.AuditLevel = AuditLevel.HexValueE0;
      m_cmd_AutoZero_Clear.OnCommand += OnAutoZeroClear;
      m_cmd_AutoZero_Clear.OnPreflightCommand += PreexecPreflightBusy;

      m_cmd_Scan = DDKDevice.CreateCommand("Scan", Resources.hidScan);
      m_cmd_Scan.AuditLevel = AuditLevel.HexValueE0;
      m_cmd_Scan.OnCommand += OnScan;
      m_cmd_Scan.ImmediateNotReady = true;
      m_cmd_Scan.OnPreflightCommand += OnPreflightScan;

      // Start and end share the 190 nm lower limit and the device maximum, and both attach to the
      // Scan.Range symbol, start with 0 and end with 1 as the index argument.
      m_prop_ScanStartWavelength =
        new VwdPropertyInt(DDK, DDKMainDevice, "ScanStartWavelength",
                           Resources.hidScanStartWavelength, AuditLevel.HexValueE0,
                           190, (int)MainDevice.MaxWavelength,
                           unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.nm));
      m_prop_ScanStartWavelength.PreflightValueToUpdate += PreflightSetProperty_General_NotDuringScan;
      AttachSymbolToPropertyQueue(m_prop_ScanStartWavelength, "Scan.Range", 0, false, false, 10, false);
      m_prop_ScanStartWavelength.Property.ImmediateNotReady = true;
      // A default of 190 with the end at 191 gives a valid range, since OnScanBl and OnScan reject
      // a start greater than or equal to the end.
      m_prop_ScanStartWavelength.Property.Update(190);

      m_prop_ScanEndWavelength =
        new VwdPropertyInt(DDK, DDKMainDevice, "ScanEndWavelength",
                           Resources.hidScanEndWavelength, AuditLevel.HexValueE0,
                           190, (int)MainDevice.MaxWavelength,
                           unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.nm));
      m_prop_ScanEndWavelength.PreflightValueToUpdate += PreflightSetProperty_General_NotDuringScan;
      m_prop_ScanEndWavelength.Property.ImmediateNotReady = true;
      m_prop_ScanEndWavelength.Property.Update(191);

      AttachSymbolToPropertyQueue(m_prop_ScanEndWavelength, "Scan.Range", 1, false, false, 10, true);

      // Limits run from the HighResolution to the Maximum enum value, and NamedValuesOnly
      // restricts input to the six names added below; User is among them, and preflight only
      // reports it.
      m_prop_ScanSpeed = new VwdPropertyInt(DDK, DDKMainDevice,
                                            "ScanSpeed", Resources.hidScanSpeed, AuditLevel.HexValueE0,
                                            (int)ScanSpeedMode.HighResolution, (int)ScanSpeedMode.Maximum);
      m_prop_ScanSpeed.Property.DataType.AddNamedValue("User", (int)ScanSpeedMode.User);
      m_prop_ScanSpeed.Property.DataType.AddNamedValue("HighResolution", (int)ScanSpeedMode.HighResolution);
      m_prop_ScanSpeed.Property.DataType.AddNamedValue("Slow", (int)ScanSpeedMode.Slow);
      m_prop_ScanSpeed.Property.DataType.AddNamedValue("Standard", (int)ScanSpeedMode.Standard);
      m_prop_ScanSpeed.Property.DataType.AddNamedValue("Fast", (int)ScanSpeedMode.Fast);
      m_prop_ScanSpeed.Property.DataType.AddNamedValue("Maximum", (int)ScanSpeedMode.Maximum);
      m_prop_ScanSpeed.Property.DataType.NamedValuesOnly = true;
      // Replies carrying the speed are parsed back into the property by
      // PropScanSpeedOnValueResponseCallback.
      m_prop_ScanSpeed.ValueResponseHandler += PropScanSpeedOnValueResponseCallback;
      AttachSymbolToPropertyQueue(m_prop_ScanSpeed, "Scan.Speed", false, false);
      m_prop_ScanSpeed.PreflightValueToUpdate += PropScanSpeedOnValueToUpdate;

      // StopScan has no preflight handler, so it can be issued while a scan is busy.
      m_cmd_StopScan = DDKDevice.CreateCommand("StopScan", Resources.hidStopScan);
      m_cmd_StopScan.AuditLevel = AuditLevel.HexValueE0;
      m_cmd_StopScan.OnCommand += OnStopScan;

      // Step duration ranges from 5 to 1000 ms and is refused in a pre-execution check while a
      // scan runs.
      m_prop_ScanStepDuration =
        new VwdPropertyInt(DDK, DDKMainDevice, "ScanStepDuration", Resources.hidScanStepDuration, AuditLevel.HexValueC0,
                           SCAN_STEP_SIZE,
                           1000, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.ms));
      m_prop_ScanStepDuration.PreflightValueToUpdate += OnPreflightValueToUpdate_General_NotDuringScan;
      AttachSymbolToPropertyQueue(m_prop_ScanStepDuration, "Scan.Timing", -1, false, false, 1, false);
    }

    #region external functions

    /// <summary>
    /// Collects each distinct symbol name from the queued properties in queue order; the Contains
    /// check adds a name only once when several properties share it.
    /// </summary>
    internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
    {
      ArrayList list = new ArrayList();
      foreach (IVanquish_Property prop in m_ParameterQueue)
      {
        if (!list.Contains(prop.InternalSymbolName))
        {
          list.Add(prop.InternalSymbolName);
        }
      }
      return list;
    }

    private void PreexecPreflightBusy(CommandEventArgs e)
    {
      MainDevice.PreexecPreflightBusy(e);
    }

    /// <summary>
    /// In a pre-execution check while a scan runs, only the not-while-scan error is raised and the
    /// busy check is skipped; otherwise the main device's busy check runs.
    /// </summary>
    private void PreexecPreflightGeneralNotDuringScan(CommandEventArgs e)
    {
      if (e.RunContext.IsPreExecCheck && ScanInProgress)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Not_while_Scan);
        return;
      }
      PreexecPreflightBusy(e);
    }


    /// <summary>
    /// Reports an error only when the change is checked before execution while a scan runs; a null
    /// argument or run context is ignored instead of throwing.
    /// </summary>
    private void PreflightSetProperty_General_NotDuringScan(object sender, ValueUpdatedEventArgs e)
    {
      if (e == null || e.RunContext == null || !e.RunContext.IsPreExecCheck) return;
      if (!e.RunContext.IsPreExecCheck || !ScanInProgress) return;
      DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Not_while_Scan);
    }

    /// <summary>
    /// Same rule without null guards, so a null event or run context raises NullReferenceException.
    /// </summary>
    private void OnPreflightValueToUpdate_General_NotDuringScan(object sender, ValueUpdatedEventArgs e)
    {
      if (!e.RunContext.IsPreExecCheck || !ScanInProgress) return;
      DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Not_while_Scan);
    }

    /// <summary>
    /// Reads the value the preflight run would hold at this point; if it cannot be determined, a
    /// warning is issued and the not-during-scan check is skipped. User only produces an
    /// information message and is still accepted, and then the scan-running rule applies.
    /// </summary>
    private void PropScanSpeedOnValueToUpdate(object sender, ValueUpdatedEventArgs e)
    {
      PreflightTracker preflightTracker = new PreflightTracker(e.RunContext);
      int? value = preflightTracker.CurrentValue(m_prop_ScanSpeed.Property);
      if (!value.HasValue)
      {
        DDKDevice.AuditMessage(AuditLevel.Warning, Resources.Err_Cannot_perform_ready_check + "  " + m_prop_ScanSpeed.Property.Name);
        return;
      }
      if (value.Value == (int)ScanSpeedMode.User)
      {
        DDKDevice.AuditMessage(AuditLevel.Information, Resources.Err_Cannot_set_user_speed);
      }
      OnPreflightValueToUpdate_General_NotDuringScan(sender, e);
    }

    /// <summary>
    /// Takes the first comma-separated field of an ok reply as the new speed, so a reply starting
    /// "3," sets the property to 3; error replies are written out and leave the property unchanged.
    /// </summary>
    private void PropScanSpeedOnValueResponseCallback(VanquishCommPackage cmd)
    {
      ECommunicationResults eCommunicationResult = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
      if (eCommunicationResult == ECommunicationResults.ok)
      {
        string[] arrResult = VanquishVWDUtils.GetResponseStringFromResponse(cmd.Response).Split(',');
        int? value = VanquishVWDUtils.ParseInt32(arrResult[0], "*");

        m_prop_ScanSpeed.Property.Update(value);
      }
      else if (eCommunicationResult == ECommunicationResults.error_message_response)
      {
        ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
      }
    }

    #endregion

    #region command & property handled

    /// <summary>
    /// Runs the not-during-scan or busy check and the main device's scan checks for every run; only
    /// for manual runs it sets all three found flags and runs the lamp check.
    /// spectraRecentAvailable is true when a baseline is already stored.
    /// </summary>
    internal void OnPreflightScanBaseline(CommandEventArgs e)
    {
      PreexecPreflightGeneralNotDuringScan(e);
      MainDevice.OnPreflightScanX(e);

      if (e.RunContext.IsManual)
      {
        bool spectraRecentAvailable = ScanBaseline.Count > 0;
        MethodPropertyController methodPropertyController =
          new MethodPropertyController(MainDevice, e.RunContext);
        methodPropertyController.InitializeTrackedProperties(e.RunContext.IsManual);
        methodPropertyController.InitializeScanProperties(SpectrumWriter, this, spectraRecentAvailable, e.RunContext.IsManual);

        methodPropertyController.ControllerCheckScan.FoundProgramRecentScan = true;
        methodPropertyController.ControllerCheckScan.FoundThisProgramScanBaselineCheckLamps = true;
        methodPropertyController.ControllerCheckScan.FoundChangedParamInfluencingLamps = true;

        methodPropertyController.CheckLampsIfPropertiesChangedAndScanOrScanBaseline();
      }
    }

    /// <summary>
    /// Starts like the baseline preflight, but a manual Scan first runs CheckScanSteps with the
    /// check-scan flags set, then sets the lamp flag and runs the lamp check.
    /// </summary>
    internal void OnPreflightScan(CommandEventArgs e)
    {
      PreexecPreflightGeneralNotDuringScan(e);
      MainDevice.OnPreflightScanX(e);

      if (e.RunContext.IsManual)
      {
        bool spectraRecentAvailable = ScanBaseline.Count > 0;
        MethodPropertyController methodPropertyController =
          new MethodPropertyController(MainDevice, e.RunContext);
        methodPropertyController.InitializeTrackedProperties(e.RunContext.IsManual);
        methodPropertyController.InitializeScanProperties(SpectrumWriter, this, spectraRecentAvailable, e.RunContext.IsManual);

        methodPropertyController.ControllerCheckScan.FoundProgramRecentScan = true;
        methodPropertyController.ControllerCheckScan.FoundThisProgramScanCheckLamps = true;
        methodPropertyController.ControllerCheckScan.FoundChangedParamInfluencingCheckScan = true;
        methodPropertyController.CheckScanSteps();

        methodPropertyController.ControllerCheckScan.FoundProgramRecentScan = true;
        methodPropertyController.ControllerCheckScan.FoundThisProgramScanCheckLamps = true;
        methodPropertyController.ControllerCheckScan.FoundChangedParamInfluencingLamps = true;
        methodPropertyController.CheckLampsIfPropertiesChangedAndScanOrScanBaseline();
      }
    }

    /// <summary>
    /// No local state changes here; in this class the busy flag is cleared only in RunScanCallback
    /// or OnScanEnd.
    /// </summary>
    private void OnStopScan(CommandEventArgs e)
    {
      MainDevice.TaskSendStop();
    }

    /// <summary>
    /// Starts a baseline scan. An undefined range or step duration, as after PreConnectReset,
    /// throws; an inverted range or a running scan is only reported.
    /// </summary>
    internal void OnScanBl(CommandEventArgs e)
    {
      // Refrain from executing if in error condition
      if (m_prop_ScanStartWavelength.Property.Value == null) throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
      if (m_prop_ScanEndWavelength.Property.Value == null) throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
      if (m_prop_ScanStepDuration.Property.Value == null) throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);

      if (m_prop_ScanStartWavelength.Property.Value >= m_prop_ScanEndWavelength.Property.Value)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_ScanRange_inverted_or_equal);
        return;
      }
      if (ScanInProgress)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Not_while_Scan);
        return;
      }

      // A new baseline makes any sample scan taken against the old one invalid, so both scans and
      // the diagnostic counters are emptied.
      ScanBaseline.Clear();
      Scan.Clear();
      m_MainDevice.ModuleDiagnostics.ClearCounters();

      // This name selects the baseline branch in OnScanEnd.
      SpectrumWriter.Name = "baseline";

      // Retention comes from the command when it carries a valid time; otherwise manual runs take
      // it from the main device's stopwatch and automated runs use zero. A manual run without a
      // stopwatch keeps whatever retention the writer had last.
      if (e.RetentionTime.HundredthSeconds != RetentionTime.InvalidValue)
      {
        SpectrumWriter.Retention = e.RetentionTime;
      }
      else
      {
        if (e.RunContext.IsManual)
        {
          if (MainDevice.StopwatchFakeRetentionTime != null)
          {
            // Milliseconds divided by 10 give hundredths of a second, so 90000 ms becomes 9000,
            // and dividing by FactorMinutesToHundredthOfSeconds turns that into minutes, as the
            // audit text states.
            SpectrumWriter.Retention =
              new RetentionTime((MainDevice.StopwatchFakeRetentionTime.ElapsedMilliseconds / (double)10) /
                                RetentionTime.FactorMinutesToHundredthOfSeconds);

            DDKDevice.AuditMessage(AuditLevel.HexValueC0, "OnScanBl executed at " + (MainDevice.StopwatchFakeRetentionTime.ElapsedMilliseconds / (double)10) / RetentionTime.FactorMinutesToHundredthOfSeconds + " min");
          }
        }
        else
        {
          SpectrumWriter.Retention = new RetentionTime(0);
        }
      }
      // Records the settings in the saved file, for example ScanSpeed=Fast StepDuration=20
      // followed by the unit name; Value.Value cannot throw here because null was rejected above.
      SpectrumWriter.Comment = "ScanSpeed=" + SpeedToNamedValue() + " StepDuration=" + m_prop_ScanStepDuration.Property.Value.Value.ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepDuration.Property.DataType.Unit;
      // Points reported from now on go into ScanBaseline, and the speed is captured with them.
      ScanCurrent = ScanBaseline;
      ScanSpeedModus = (ScanSpeedMode?)m_prop_ScanSpeed.Property.Value;

      StartBaselineScan();
    }

    #endregion

    #region handled commands, step 1, OnScan..

    /// <summary>
    /// Sets the busy flag and delay termination before sending, so checks made while the command is
    /// queued already see a scan in progress.
    /// </summary>
    private void StartBaselineScan()
    {
      this.DoNotSaveSpectrumData = false;
      BusyStateController.SetBusy(BusyFlag.ScanInProgress, true);
      MainDevice.DelayTerminationController.SetDelayTermination(DelayTerminationId.Scan, true, 900);

      MainDevice.TaskSend(new VanquishCommPackage("Run.ReferenceScan", 2, RunScanCallback));
    }

    /// <summary>
    /// Same sequence as StartBaselineScan, sending Run.Scan instead of Run.ReferenceScan.
    /// </summary>
    private void StartScan()
    {
      this.DoNotSaveSpectrumData = false;
      BusyStateController.SetBusy(BusyFlag.ScanInProgress, true);
      MainDevice.DelayTerminationController.SetDelayTermination(DelayTerminationId.Scan, true, 900);

      MainDevice.TaskSend(new VanquishCommPackage("Run.Scan", 2, RunScanCallback));
    }

    /// <summary>
    /// Handles each reply to a running scan command: an interim response string keeps the busy flag
    /// set while points keep arriving, ok ends the scan, and an error message ends it unless the
    /// parser marks it a warning.
    /// </summary>
    private void RunScanCallback(VanquishCommPackage cmd)
    {
      ECommunicationResults response = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

      if (response == ECommunicationResults.received_response_string)
      {
        // the scanner returns an immediate response.
        // the spectrum is chunked later/continuously.

        BusyStateController.SetBusy(BusyFlag.ScanInProgress, true);
      }
      else if (response == ECommunicationResults.ok)
      {
        // ScanCurrent is null when the points were already processed; then only the busy flag is
        // cleared here, and the delay termination, released inside OnScanEnd, stays set.
        if (ScanCurrent != null)
        {
          OnScanEnd();
          this.DoNotSaveSpectrumData = false;
        }

        BusyStateController.SetBusy(BusyFlag.ScanInProgress, false);
      }
      else if (response == ECommunicationResults.error_message_response)
      {
        bool warning;
        VwdParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response, out warning);
        // A warning leaves the scan running, so busy state and delay termination stay set.
        if (!warning)
        {
          BusyStateController.SetBusy(BusyFlag.ScanInProgress, false);
          MainDevice.DelayTerminationController.SetDelayTermination(DelayTerminationId.Scan, false);
        }
      }
    }

    /// <summary>
    /// Starts an absorbance scan against the stored baseline, with the same null, range and busy
    /// checks as OnScanBl.
    /// </summary>
    internal void OnScan(CommandEventArgs e)
    {
      // Refrain from executing if in error condition
      if (m_prop_ScanStartWavelength.Property.Value == null) throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
      if (m_prop_ScanEndWavelength.Property.Value == null) throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
      if (m_prop_ScanStepDuration.Property.Value == null) throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);

      if (m_prop_ScanStartWavelength.Property.Value >= m_prop_ScanEndWavelength.Property.Value)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_ScanRange_inverted_or_equal);
        return;
      }
      if (ScanInProgress)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Not_while_Scan);
        return;
      }
      // A sample scan needs a baseline; a new module, ClearBaseline or PreConnectReset leave
      // ScanBaseline empty.
      if (ScanBaseline.Count == 0)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Scan_No_baseline_spectrum);
        return;
      }

      // OnScanEnd stores the baseline range as nm times 10, so a baseline from 200 to 400 nm
      // leaves 2000 and 4000; changing either range property after the baseline makes this check
      // fail until a new baseline is taken.
      if (SpectrumWriter.WavelengthMinimum != m_prop_ScanStartWavelength.Property.Value * 10)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Scan_ScanStartWavelength_differs);
        return;
      }
      if (SpectrumWriter.WavelengthMaximum != m_prop_ScanEndWavelength.Property.Value * 10)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Scan_ScanEndWavelength_differs);
        return;
      }

      // Only the sample scan is emptied; the baseline stays for reuse.
      Scan.Clear();
      m_MainDevice.ModuleDiagnostics.ClearCounters();

      SpectrumWriter.Name = "absorption";

      if (e.RetentionTime.HundredthSeconds != RetentionTime.InvalidValue)
      {
        SpectrumWriter.Retention = e.RetentionTime;
      }
      else
      {
        if (e.RunContext.IsManual)
        {
          if (MainDevice.StopwatchFakeRetentionTime != null)
          {
            SpectrumWriter.Retention =
              new RetentionTime((MainDevice.StopwatchFakeRetentionTime.ElapsedMilliseconds / (double)10) /
                                RetentionTime.FactorMinutesToHundredthOfSeconds);

            DDKDevice.AuditMessage(AuditLevel.HexValueC0, "OnScan executed at " + (MainDevice.StopwatchFakeRetentionTime.ElapsedMilliseconds / (double)10) / RetentionTime.FactorMinutesToHundredthOfSeconds + " min");
          }
        }
        else
        {
          SpectrumWriter.Retention = new RetentionTime(0);
        }
      }
      SpectrumWriter.Comment = "ScanSpeed=" + SpeedToNamedValue() + " StepDuration=" + m_prop_ScanStepDuration.Property.Value.Value.ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepDuration.Property.DataType.Unit;
      // Points reported from now on go into Scan; the writer name set above selects the absorption
      // branch in OnScanEnd.
      ScanCurrent = Scan;
      ScanSpeedModus = (ScanSpeedMode?)m_prop_ScanSpeed.Property.Value;

      StartScan();
    }

    /// <summary>
    /// Sends both clear commands and empties the local baseline at once, without waiting for the
    /// replies, so a later OnScan fails its baseline check even if the instrument reports an error.
    /// </summary>
    private void OnAutoZeroClear(CommandEventArgs e)
    {
      if (ScanInProgress)
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_Not_while_Scan);
        return;
      }

      MainDevice.TaskSend(new VanquishCommPackage("AutoZero.Clear", AutoZeroClearCallback));
      MainDevice.TaskSend(new VanquishCommPackage("ReferenceScan.Clear", ReferenceScanClearCallback));

      ScanBaseline.Clear();
      ScanSpeedModus = null;
      m_MainDevice.ModuleDiagnostics.ClearCounters();
    }

    /// <summary>
    /// Only error replies need handling; they are parsed and written out.
    /// </summary>
    private void AutoZeroClearCallback(VanquishCommPackage cmd)
    {
      ECommunicationResults cmdResult = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
      if (cmdResult == ECommunicationResults.error_message_response)
      {
        ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
      }
    }

    #endregion

    #region data aba/trans, transformation and storing on disk

    /// <summary>
    /// Turns the collected points into saved spectra. Each branch sets the writer range from the
    /// properties, adds zero points if nothing arrived, smooths onto an even grid, sets ScanCurrent
    /// to null and saves. A writer name that matches neither branch saves nothing. Exceptions are
    /// logged and the busy flag and delay termination are still released at the end, but each
    /// return inside the method skips that release.
    /// </summary>
    internal void OnScanEnd()
    {
      if (this.DoNotSaveSpectrumData == true)
        return;

      try
      {
        // The properties are in nm and the writer holds them times 10, so 190 nm becomes 1900.
        SpectrumWriter.WavelengthMinimum = (int)(m_prop_ScanStartWavelength.Property.Value * 10);
        SpectrumWriter.WavelengthMaximum = (int)(m_prop_ScanEndWavelength.Property.Value * 10);

        if (SpectrumWriter.Name == "baseline")
        {
          DDKMainDevice.AuditMessage(AuditLevel.HexValueC0, "Processing baseline scan, count=" + ScanCurrent.Count);

          UnitConversion unitConversion = new UnitConversion();

          // With no points, three zero points at the minimum, midpoint and maximum, each counted
          // as one sample, are added so the smoothing below has input; for 1900 and 4000 the
          // midpoint is 2950.
          if (ScanCurrent.Count == 0)
          {
            ScanCurrent.Add(SpectrumWriter.WavelengthMinimum, 0, 0, 0, 1);
            ScanCurrent.Add((SpectrumWriter.WavelengthMinimum + SpectrumWriter.WavelengthMaximum) / 2, 0, 0, 0, 1);
			ScanCurrent.Add(SpectrumWriter.WavelengthMaximum, 0, 0, 0, 1);
          }

          // Baseline intensities are stored with factor 0.002 in mAU.
          SpectrumWriter.SignalFactor = 0.002;
          SpectrumWriter.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.mAU);

          SmoothingSpline sSpline = new SmoothingSpline(ScanCurrent.Count);
          double[] thresholds = new double[ScanCurrent.Count];
          uint[] arrX = new uint[ScanCurrent.Count + 1];
          double[] arrLambda = new double[ScanCurrent.Count];

          // Wavelength of each collected point, in collection order, used for the spline's x
          // table.
          ScanCurrent.CopyLambdasTo(thresholds);

          double[] trans_singlepass = new double[ScanCurrent.Count];
          double[] trans_singlepass_bl = new double[ScanCurrent.Count];
          // Summed measurement and reference intensities per point; negative sums are raised to 0.
          for (int i = 0; i < ScanCurrent.Count; i++)
          {
            trans_singlepass[i] = ScanCurrent.MeasmDataSum(i);
            trans_singlepass_bl[i] = ScanCurrent.RefDataSum(i);
            if (trans_singlepass[i] < 0)
              trans_singlepass[i] = 0;
            if (trans_singlepass_bl[i] < 0)
              trans_singlepass_bl[i] = 0;
          }
          // Interpolate transmissions signals
          // nPoints = (lambda1-lambda0)/step(nm) + 1;
          int countSteps = (int)Math.Ceiling((SpectrumWriter.WavelengthMaximum - SpectrumWriter.WavelengthMinimum) / ((double)m_scanStep));
          // countSteps is the range divided by m_scanStep, rounded up, and nPoints adds the end
          // point: 1900 to 4000 at step 5 gives 420 steps and 421 points. Both limits are whole
          // nanometres times 10, so the range is a multiple of 5 and the grid ends exactly at the
          // maximum.
          int nPoints = countSteps + 1;
          double[] _trans_singlepass = new double[nPoints];
          double[] _trans_singlepass_bl = new double[nPoints];


          DDKMainDevice.AuditMessage(AuditLevel.HexValueC0, "Interpolating to countPoints=" + nPoints + " from " + SpectrumWriter.WavelengthMinimum + " to " + SpectrumWriter.WavelengthMaximum + " at " + m_scanStep);

          for (uint i = 0; i < ScanCurrent.Count; i++)
          {
            // Each wavelength is multiplied by 100 for the x table, so a point at 190 nm becomes
            // 19000, the same value as the grid start of 1900 times 10; every point gets the same
            // weight.
            arrX[i] = (uint)(thresholds[i] * 100);
            arrLambda[i] = 0.00005;

          }
          // Reference and measurement are smoothed separately with the same tables, each into
          // nPoints values.
          sSpline.setLambdaLUT(arrX);
          sSpline.setWeightsLUT(arrLambda);
          sSpline.cubSplineSmooth(trans_singlepass,
                                  SpectrumWriter.WavelengthMinimum * 10, // uint32 iLambdaStart, iLambdaStart at 0.01 nm
                                  m_scanStep * 10, // uint32 iLambdaStep,
                                  countSteps,
                                  _trans_singlepass);

          sSpline.setLambdaLUT(arrX);
          sSpline.setWeightsLUT(arrLambda);
          sSpline.cubSplineSmooth(trans_singlepass_bl,
                                  SpectrumWriter.WavelengthMinimum * 10, // iLambdaStart at 0.01 nm
                                  m_scanStep * 10, // iLambdaStep,
                                  countSteps,
                                  _trans_singlepass_bl);

          // Setting this to null makes a repeated ok reply skip OnScanEnd, since RunScanCallback
          // checks it first.
          ScanCurrent = null;

          // The reference spectrum is written first under this name, each smoothed value halved
          // and truncated to int; WavelengthMaximum is set to the last grid point.
          SpectrumWriter.Name = "baseline - r";
          SpectrumWriter.DataPoints = new int[nPoints];
          SpectrumWriter.WavelengthMaximum = SpectrumWriter.WavelengthMinimum +
                                             countSteps * m_scanStep;

          for (uint i = 0; i < nPoints; i++)
          {
            SpectrumWriter.DataPoints[i] = (int)(_trans_singlepass_bl[i] / 2);
          }

          // Metadata marks the file as an intensity spectrum from the reference signal; the list
          // is cleared first so entries from a previous save do not carry over.
          SpectrumMetaDataGeneric md1 = new SpectrumMetaDataGeneric(MetaData.ScanType, MetaData.ScanType, MetaData.Intensity);
          SpectrumMetaDataGeneric md2 = new SpectrumMetaDataGeneric(MetaData.SignalSource, MetaData.SignalSource, MetaData.Reference);

          SpectrumWriter.UpdateSerialNo();
          SpectrumWriter.CleanMetaDataList();
          SpectrumWriter.SetMetaDataEntry(md1);
          SpectrumWriter.SetMetaDataEntry(md2);

          // save the smoothed intensity spectrum to the writer
          if (this.DoNotSaveSpectrumData == true)
            return;
          // Writes the reference spectrum; the measurement spectrum below reuses the writer with a
          // new name, data and metadata.
          SpectrumWriter.Save();

          // The measurement spectrum uses the same grid and halving, with SignalSource set to
          // Measurement.
          SpectrumWriter.Name = "baseline - m";
          SpectrumWriter.DataPoints = new int[nPoints];
          SpectrumWriter.WavelengthMaximum = SpectrumWriter.WavelengthMinimum +
                                             countSteps * m_scanStep;

          for (uint i = 0; i < nPoints; i++)
          {
            SpectrumWriter.DataPoints[i] = (int)(_trans_singlepass[i] / 2);
          }

          SpectrumWriter.UpdateSerialNo();
          SpectrumWriter.CleanMetaDataList();
          md1 = new SpectrumMetaDataGeneric(MetaData.ScanType, MetaData.ScanType, MetaData.Intensity);
          md2 = new SpectrumMetaDataGeneric(MetaData.SignalSource, MetaData.SignalSource, MetaData.Measurement);
          SpectrumWriter.SetMetaDataEntry(md1);
          SpectrumWriter.SetMetaDataEntry(md2);

          // save the smoothed intensity spectrum to the writer
          if (this.DoNotSaveSpectrumData == true)
            return;
          SpectrumWriter.Save();
        }
        else if (SpectrumWriter.Name == "absorption")
        {
          // Returning here also skips the busy and delay-termination release at the end of the
          // method.
          if (ScanCurrent == null)
          {
            DDKMainDevice.AuditMessage(AuditLevel.HexValueC0, "Processing absorption scan failed -  m_scanCur=null");
            return;
          }
          DDKMainDevice.AuditMessage(AuditLevel.HexValueC0, "Processing absorption scan, count=" + ScanCurrent.Count);

          UnitConversion unitConversion = new UnitConversion();

          if (ScanCurrent.Count == 0)
          {
            ScanCurrent.Add(SpectrumWriter.WavelengthMinimum, 0, 0, 0, 1);
            ScanCurrent.Add((SpectrumWriter.WavelengthMinimum + SpectrumWriter.WavelengthMaximum) / 2, 0, 0, 0, 1);
			ScanCurrent.Add(SpectrumWriter.WavelengthMaximum, 0, 0, 0, 1);
          }

          // Absorbance is stored with factor 1e-5 in AU.
          SpectrumWriter.SignalFactor = 0.00001; // 1e-5;
          SpectrumWriter.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.AU);

          double[] values = new double[ScanCurrent.Count];

          // Each absorbance sum is divided by 1e8 and held between -5 and 5, with NaN or infinity
          // set to 5; a sum of 1.5e8 gives 1.5 and -7e8 gives -5.
          for (int ix = 0; ix < ScanCurrent.Count; ix++)
          {
            values[ix] = (ScanCurrent.AbsorbtionDataSum(ix) /1e+8);

            double nMin = -5.0, nMax = 5.0;

            if (double.IsNaN(values[ix]) || double.IsInfinity(values[ix]))
            {
              //Illegal absorbance value
              values[ix] = nMax;

            }
            else if (values[ix] < nMin)
            {
              values[ix] = nMin;

            }
            else if (values[ix] > nMax)
            {

              values[ix] = nMax;

            }

          }

          // Smoothing works as in the baseline branch: the same x table built from the point
          // wavelengths, the same weight and the same grid.
          SmoothingSpline sSpline = new SmoothingSpline(ScanCurrent.Count);
          double[] thresholds = new double[ScanCurrent.Count];
          uint[] arrX = new uint[ScanCurrent.Count + 1];
          double[] arrLambda = new double[ScanCurrent.Count];

          ScanCurrent.CopyLambdasTo(thresholds);

          // interpolate the intensities to an evenly spaced array
          // nPoints = (lambda1-lambda0)/step(nm) + 1;
          int countSteps = (int)Math.Ceiling((SpectrumWriter.WavelengthMaximum - SpectrumWriter.WavelengthMinimum) / ((double)m_scanStep));
          int nPoints = countSteps + 1;
          double[] valuesInt = new double[nPoints];


          DDKMainDevice.AuditMessage(AuditLevel.HexValueC0, "Interpolating to NPoints=" + nPoints + " from " + SpectrumWriter.WavelengthMinimum + " to " + SpectrumWriter.WavelengthMaximum + " at " + m_scanStep);
          for (uint i = 0; i < ScanCurrent.Count; i++)
          {
            arrX[i] = (uint)(thresholds[i] * 100);
            arrLambda[i] = 0.00005;

          }
          sSpline.setLambdaLUT(arrX);
          sSpline.setWeightsLUT(arrLambda);
          sSpline.cubSplineSmooth(values,
                                  SpectrumWriter.WavelengthMinimum * 10, // iLambdaStart at 0.01 nm
                                  m_scanStep * 10, // iLambdaStep,
                                  countSteps,
                                  valuesInt);

          // Smoothed values are multiplied back by 1e8 and truncated, so 1.5 is stored as
          // 150000000; the clamped inputs scale to at most 5e8 either way, within int range.
          SpectrumWriter.DataPoints = new int[nPoints];
          SpectrumWriter.WavelengthMaximum = SpectrumWriter.WavelengthMinimum +
                                             countSteps * m_scanStep;

          for (int ix = 0; ix < nPoints; ix++)
          {
            SpectrumWriter.DataPoints[ix] = (int)(valuesInt[ix] * 100000000);
          }

          SpectrumWriter.UpdateSerialNo();

          // ScanCurrent is released before the save, as in the baseline branch, and the metadata
          // marks the file as absorption.
          ScanCurrent = null;
          SpectrumWriter.CleanMetaDataList();
          SpectrumMetaDataGeneric md = new SpectrumMetaDataGeneric(MetaData.ScanType, MetaData.ScanType, MetaData.Absorption);
          SpectrumWriter.SetMetaDataEntry(md);
          // save absorbance spectrum
          if (this.DoNotSaveSpectrumData == true)
            return;

          SpectrumWriter.Save();
        }
      }
      catch (Exception e)
      {
        // Any failure, including one in Save, is logged with its stack trace, and ScanCurrent is
        // dropped so the points are not processed again.
        DDKDevice.AuditMessage(AuditLevel.Information, e.Message);
        DDKDevice.AuditMessage(AuditLevel.HexValueC0, e.StackTrace);
        ScanCurrent = null;
      }

      // Reached after processing, after a caught exception, or when the writer name matches
      // neither branch.
      m_MainDevice.ModuleDiagnostics.LogValueCounters();
      BusyStateController.SetBusy(BusyFlag.ScanInProgress, false);
      MainDevice.DelayTerminationController.SetDelayTermination(DelayTerminationId.Scan, false);
    }

    /// <summary>
    /// Integer percentage of one sum against the baseline sum, truncated: 50 and 200 give 25, 1 and
    /// 3 give 33. A zero dataSumBL throws DivideByZeroException, and in an unchecked context 100
    /// times a dataSum above 42,949,672 wraps around.
    /// </summary>
    internal static double CalculateTransmissionRatio(uint dataSum, uint dataSumBL)
    {
      return ((100 * dataSum) / dataSumBL);
    }

    #endregion

    #region 4 commands, Autozero_clear, ScanBL_range, ScanBL, Scan

    /// <summary>
    /// Error replies to ReferenceScan.Clear are written out; OnAutoZeroClear has already emptied
    /// the local baseline.
    /// </summary>
    private void ReferenceScanClearCallback(VanquishCommPackage cmd)
    {
      ECommunicationResults cmdResult = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
      if (cmdResult == ECommunicationResults.error_message_response)
      {
        ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
      }
    }

    /// <summary>
    /// Text for the saved comment: Maximum is shortened to Max, and both User and an undefined
    /// speed give User.
    /// </summary>
    internal string SpeedToNamedValue()
    {
      if (m_prop_ScanSpeed.Property.Value == (int)ScanSpeedMode.Maximum)
        return "Max";
      if (m_prop_ScanSpeed.Property.Value == (int)ScanSpeedMode.Fast)
        return "Fast";
      if (m_prop_ScanSpeed.Property.Value == (int)ScanSpeedMode.HighResolution)
        return "HighResolution";
      if (m_prop_ScanSpeed.Property.Value == (int)ScanSpeedMode.Slow)
        return "Slow";
      if (m_prop_ScanSpeed.Property.Value == (int)ScanSpeedMode.Standard)
        return "Standard";
      return "User";
    }

    #endregion

    #region instrument reset

    /// <summary>
    /// Resets scan state before connecting. The nulled range makes OnScan and OnScanBl throw until
    /// new values arrive, the stored scans are emptied or recreated, and the zeroed writer range
    /// makes OnScan's range check fail until a new baseline is taken.
    /// </summary>
    public void PreConnectReset()
    {
      m_prop_ScanStartWavelength.Property.Update(null);
      m_prop_ScanEndWavelength.Property.Update(null);
      m_prop_ScanSpeed.Property.Update(null);

      if (ScanBaseline == null)
        ScanBaseline = new SpectrumScan();
      else ScanBaseline.Clear();
      if (Scan == null)
        Scan = new SpectrumScan();
      else Scan.Clear();
      ScanCurrent?.Clear();

      ScanSpeedModus = null;

      // An existing writer keeps its name and other settings and only has its range zeroed; a
      // missing one is created from m_MainDevice.Device.
      if (SpectrumWriter == null)
        m_SpectrumWriter = m_MainDevice.Device.CreateSpectrumWriter();
      else
      {
        SpectrumWriter.WavelengthMinimum = 0;
        SpectrumWriter.WavelengthMaximum = 0;
      }
    }

    #endregion

    #region exposed interface to the PV module

    /// <summary>
    /// Called for each point reported during a scan, and it also updates the diagnostic counters.
    /// ScanCurrent must first be set by OnScan or OnScanBl; once OnScanEnd sets it to null, another
    /// call throws NullReferenceException.
    /// </summary>
    internal void StoreScanPoint(double wvlNm, uint measmDataSum, uint refDataSum, int absobtionDataSum, uint nofSamples)
    {
      ScanCurrent.Add(wvlNm, measmDataSum, refDataSum, absobtionDataSum, nofSamples);

      m_MainDevice.ModuleDiagnostics.UpdateCounters(wvlNm, measmDataSum, refDataSum);
    }

    #endregion
  }
}
