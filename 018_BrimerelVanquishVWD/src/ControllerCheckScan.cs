/*
 * Checks programmed scan and scan-baseline steps and writes audit errors, warnings or messages in
 * several cases: no baseline spectrum exists, scan start, end or speed differ from the baseline,
 * the device's wavelength or filter calibration is not reported as done, or the lamps needed for
 * the scanned wavelength range are not configured or not on. The caller raises the internal Found
 * flags and then calls the entry methods. CheckScanSteps chooses a manual, semantic, ready or
 * pre-execution variant from the run context. CheckScanDeviceCalibratedIfAnyScanDetected checks
 * calibration, and CheckLampsIfPropertiesChangedAndScanOrScanBaseline checks the lamps. Lamp
 * messages are limited to one per kind until ResetFlagsErrorIssuedOnce.
 */
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.VWD.Properties;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.VWD
{
    internal class ControllerCheckScan
    {
        /// <summary>
        /// Set from outside and consumed by the entry methods, which clear the flags that gate
        /// them. FoundProgramRecentScanBaseline, FoundProgramRecentClearBaseline and
        /// FoundBaselineScanAvaliableAndNotReset are only read by this class, never cleared by it.
        /// </summary>
        internal bool FoundProgramRecentScan;
        internal bool FoundProgramRecentScanBaseline;
        internal bool FoundProgramRecentClearBaseline;
        internal bool FoundBaselineScanAvaliableAndNotReset;
        internal bool FoundThisProgramScanBaselineCheckLamps;
        internal bool FoundThisProgramScanCheckLamps;
        internal bool FoundChangedParamInfluencingLamps;
        internal bool FoundChangedParamInfluencingCheckScan;
        internal bool FoundChangedParamInfluencingCheckDeviceCalibrated;

        private readonly MainDevice m_MainDevice;
        private readonly VWDConfigurationParser m_ConfigurationParser;

        /// <summary>
        /// One flag per lamp message, read and set only in CheckLamps and cleared only by
        /// ResetFlagsErrorIssuedOnce. The baseline-mismatch messages have no such flag and repeat
        /// on every qualifying call.
        /// </summary>
        private bool m_IssuedErrorOnce_Err_Scan_Any_Lamp_must_be_configured;
        private bool m_IssuedErrorOnce_Err_Scan_UV_lamp_must_be_on_smaller_345_nm;
        private bool m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on;
        private bool m_IssuedErrorOnce_Warn_Scan_VIS_lamp_should_be_on_greater_670_nm;
        private bool m_IssuedErrorOnce_Message_Scan_Both_lamps_should_be_on_between_345_670_nm;

        internal ControllerCheckScan(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
            m_ConfigurationParser = mainDevice.Driver.Cfg;
        }

        internal void CheckScanSteps(
            TrackedProperties trackedProperties,
            TrackedScanProperties trackedScanProperties,
            string errorMessageTail,
            IRunContext runContext,
            bool isBatchCheck)
        {
            // Runs only when a scan was programmed and a parameter affecting the scan check
            // changed. If the scan flag is set but the parameter flag is not, the scan flag is
            // still cleared and the parameter flag stays set for a later call.
            if (FoundProgramRecentScan)
            {
                FoundProgramRecentScan = false;
                if (FoundChangedParamInfluencingCheckScan)
                {
                    FoundChangedParamInfluencingCheckScan = false;
                    // In a sample run, a ready check that is not also a pre-execution check takes
                    // the ready path. A pre-execution check is handled only when isBatchCheck is
                    // true, so a non-batch pre-execution check writes nothing. Outside a sample
                    // run, the semantic check takes precedence over the manual one.
                    if (runContext.IsSample)
                    {
                        if (runContext.IsReadyCheck && !runContext.IsPreExecCheck)
                        {
                            CheckScanStepsReadyCheck(
                                trackedScanProperties,
                                errorMessageTail,
                                runContext);
                            return;
                        }
                        if (runContext.IsPreExecCheck & isBatchCheck)
                        {
                            CheckScanStepsPreexecCheck(
                                trackedScanProperties,
                                errorMessageTail);
                            return;
                        }
                    }
                    else
                    {
                        if (runContext.IsSemanticCheck)
                        {
                            CheckScanStepsSemanticCheck(
                                trackedScanProperties,
                                errorMessageTail,
                                runContext);
                            return;
                        }
                        if (runContext.IsManual)
                        {
                            CheckScanStepsManualCheck(trackedScanProperties, runContext);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes without the message tail. A missing baseline stops the checks. Otherwise start,
        /// end and speed are each compared with the baseline separately, so up to three errors can
        /// appear.
        /// </summary>
        private void CheckScanStepsManualCheck(
            TrackedScanProperties trackedScanProperties,
            IRunContext runContext)
        {
            if (runContext.IsManual)
            {
                if (!FoundBaselineScanAvaliableAndNotReset)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(
                        AuditLevel.Error,
                        Resources.Err_Scan_No_baseline_spectrum);
                    return;
                }
                if (trackedScanProperties.ScanStartAtScanBaseline != trackedScanProperties.ScanStartRecent)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(
                        AuditLevel.Error,
                        Resources.Err_Scan_ScanStartWavelength_differs);
                }
                if (trackedScanProperties.ScanEndAtScanBaseline != trackedScanProperties.ScanEndRecent)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(
                       AuditLevel.Error,
                       Resources.Err_Scan_ScanEndWavelength_differs);
                }
                if (trackedScanProperties.ScanSpeedAtScanBaseline != trackedScanProperties.ScanSpeedRecent)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(
                       AuditLevel.Error,
                       Resources.Err_Scan_ScanSpeed_differs);
                }
            }
        }

        /// <summary>
        /// Writes errors only. A baseline clear programmed in this program wins even if a baseline
        /// was scanned earlier.
        /// </summary>
        private void CheckScanStepsPreexecCheck(
            TrackedScanProperties trackedScanProperties,
            string errorMessageTail)
        {
            AuditLevel auditLevelError = AuditLevel.Error;
            if (FoundProgramRecentClearBaseline)
            {
                m_MainDevice.DDKMainDevice.AuditMessage(auditLevelError,
                    Resources.Err_Scan_No_baseline_spectrum + errorMessageTail);
                return;
            }
            // A baseline counts as missing only when none is programmed in this program and none
            // is available from before.
            if (!FoundProgramRecentScanBaseline && !FoundBaselineScanAvaliableAndNotReset)
            {
                m_MainDevice.DDKMainDevice.AuditMessage(auditLevelError,
                    Resources.Err_Scan_No_baseline_spectrum + errorMessageTail);
                return;
            }
            if (trackedScanProperties.ScanStartAtScanBaseline != trackedScanProperties.ScanStartRecent)
            {
                m_MainDevice.DDKMainDevice.AuditMessage(auditLevelError,
                    Resources.Err_Scan_ScanStartWavelength_differs + errorMessageTail);
            }
            if (trackedScanProperties.ScanEndAtScanBaseline != trackedScanProperties.ScanEndRecent)
            {
                m_MainDevice.DDKMainDevice.AuditMessage(auditLevelError,
                    Resources.Err_Scan_ScanEndWavelength_differs + errorMessageTail);
            }
            if (trackedScanProperties.ScanSpeedAtScanBaseline != trackedScanProperties.ScanSpeedRecent)
            {
                m_MainDevice.DDKMainDevice.AuditMessage(auditLevelError,
                    Resources.Err_Scan_ScanSpeed_differs + errorMessageTail);
            }
        }

        /// <summary>
        /// There are three outcomes. A programmed clear is an error. With no baseline programmed in
        /// this program, the recent values are judged against what exists, using warnings.
        /// Otherwise the programmed values are compared with the baseline, using errors.
        /// </summary>
        private void CheckScanStepsReadyCheck(
            TrackedScanProperties trackedScanProperties,
            string errorMessageTail,
            IRunContext runContext)
        {
            if (runContext.IsSample && runContext.IsReadyCheck)
            {
                if (FoundProgramRecentClearBaseline)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_No_baseline_spectrum + errorMessageTail);
                    return;
                }
                if (!FoundProgramRecentScanBaseline)
                {
                    if (!FoundBaselineScanAvaliableAndNotReset)
                    {
                        // Only a warning in the ready check, while the pre-execution check treats
                        // the same case as an error.
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning,
                        Resources.Err_Scan_No_baseline_spectrum + errorMessageTail);
                        return;
                    }
                    // Start and end are compared with the spectrum writer's minimum and maximum
                    // divided by 10, and only when the recent value is set. For example, a
                    // WavelengthMinimum of 1900 gives 190, so ScanStartRecent 190 passes and 200
                    // warns.
                    if (trackedScanProperties.ScanStartRecent != null ||
                        trackedScanProperties.ScanEndRecent != null)
                    {
                        if (trackedScanProperties.ScanStartRecent != null)
                        {
                            if (m_MainDevice.SpectrumWriter.WavelengthMinimum / 10 != trackedScanProperties.ScanStartRecent)
                            {
                                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning,
                                    Resources.Err_Scan_ScanStartWavelength_differs + errorMessageTail);
                            }
                        }
                        if (trackedScanProperties.ScanEndRecent != null)
                        {
                            if (m_MainDevice.SpectrumWriter.WavelengthMaximum / 10 != trackedScanProperties.ScanEndRecent)
                            {
                                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning,
                                    Resources.Err_Scan_ScanEndWavelength_differs + errorMessageTail);
                            }
                        }
                    }
                    // Speed is compared with the baseline's speed, not with the spectrum writer,
                    // and only when a recent speed is set.
                    if (trackedScanProperties.ScanSpeedRecent != null)
                    {
                        if (trackedScanProperties.ScanSpeedAtScanBaseline != trackedScanProperties.ScanSpeedRecent)
                        {
                            m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning,
                                    Resources.Err_Scan_ScanSpeed_differs + errorMessageTail);
                        }
                    }

                    return;
                }
                // A baseline scan is programmed in this program, so any difference between it and
                // the recent scan is an error, using the Programmed message variants.
                if (trackedScanProperties.ScanStartAtScanBaseline != trackedScanProperties.ScanStartRecent)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_Programmed_ScanStartWavelength_differs + errorMessageTail);
                }
                if (trackedScanProperties.ScanEndAtScanBaseline != trackedScanProperties.ScanEndRecent)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_Programmed_ScanEndWavelength_differs + errorMessageTail);
                }
                if (trackedScanProperties.ScanSpeedAtScanBaseline != trackedScanProperties.ScanSpeedRecent)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_Programmed_ScanSpeed_differs + errorMessageTail);
                }
            }
        }

        /// <summary>
        /// The clear-baseline error does not end the check. Parameters are compared only when a
        /// baseline scan is programmed in the same program, so a program with a scan and no
        /// baseline gets no mismatch messages here.
        /// </summary>
        private void CheckScanStepsSemanticCheck(
            TrackedScanProperties trackedScanProperties,
            string errorMessageTail,
            IRunContext runContext)
        {
            if (runContext.IsSemanticCheck)
            {
                if (FoundProgramRecentClearBaseline)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_No_baseline_spectrum + errorMessageTail);
                }
                if (FoundProgramRecentScanBaseline)
                {
                    if (trackedScanProperties.ScanStartAtScanBaseline != trackedScanProperties.ScanStartRecent)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Scan_Programmed_ScanStartWavelength_differs + errorMessageTail);
                    }
                    if (trackedScanProperties.ScanEndAtScanBaseline != trackedScanProperties.ScanEndRecent)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Scan_Programmed_ScanEndWavelength_differs + errorMessageTail);
                    }
                    if (trackedScanProperties.ScanSpeedAtScanBaseline != trackedScanProperties.ScanSpeedRecent)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Scan_Programmed_ScanSpeed_differs + errorMessageTail);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when a parameter affecting calibration changed and no lamp was ever on. The
        /// grating and filter calibration properties are read for this run context through a
        /// PreflightTracker, and each must equal 1. Both errors can appear in one call.
        /// </summary>
        internal void CheckScanDeviceCalibratedIfAnyScanDetected(
            TrackedProperties trackedProperties,
            TrackedScanProperties trackedScanProperties,
            string errorMessageTail,
            IRunContext runContext)
        {
            if (FoundChangedParamInfluencingCheckDeviceCalibrated)
            {
                if (!trackedProperties.AnyLampWasEverOn)
                {
                    PreflightTracker preflightTracker = new PreflightTracker(runContext);
                    if (preflightTracker.CurrentValue(m_MainDevice.ModuleCalibration.PropertyWavelengthCalibrationStatus.Property) != 1)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Cannot_scan_Grating + errorMessageTail);
                    }
                    if (preflightTracker.CurrentValue(m_MainDevice.ModuleService.PropertyFilterCalibration.Property) != 1)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Cannot_scan_Filter + errorMessageTail);
                    }
                }
            }
            // Cleared whether or not the checks ran, so each change flag is evaluated once.
            FoundChangedParamInfluencingCheckDeviceCalibrated = false;
        }

        /// <summary>
        /// Needs both a changed lamp-related parameter and a scan or baseline-scan marker; all
        /// three flags are cleared before the lamp check. If only the parameter flag is set, it
        /// stays set until a later call finds a scan marker.
        /// </summary>
        internal void CheckLampsIfPropertiesChangedAndScanOrScanBaseline(
            TrackedProperties trackedProperties,
            TrackedScanProperties trackedPropertiesScan,
            string errorMessageTail)
        {
            if (FoundChangedParamInfluencingLamps)
            {
                if (FoundThisProgramScanCheckLamps || FoundThisProgramScanBaselineCheckLamps)
                {
                    FoundChangedParamInfluencingLamps = false;
                    FoundThisProgramScanCheckLamps = false;
                    FoundThisProgramScanBaselineCheckLamps = false;
                    CheckLamps(trackedProperties, trackedPropertiesScan, errorMessageTail);
                }
            }
        }

        /// <summary>
        /// Classifies the recent scan range against the 345 and 670 nm boundaries and picks a
        /// message from which lamps are configured and their tracked states. A null lamp state
        /// never counts as off.
        /// </summary>
        internal void CheckLamps(
            TrackedProperties trackedProperties,
            TrackedScanProperties trackedPropertiesScan,
            string errorMessageTail)
        {
            int? uvLampState = trackedProperties.UvLampState;
            int? visLampState = trackedProperties.VisLampState;
            // Without both a recent start and a recent end there is no range to check, so nothing
            // is written.
            if (trackedPropertiesScan.ScanStartRecent == null)
            {
                return;
            }
            if (trackedPropertiesScan.ScanEndRecent == null)
            {
                return;
            }
            double recentscanstart = (double)trackedPropertiesScan.ScanStartRecent;
            double recentscanend = (double)trackedPropertiesScan.ScanEndRecent;
            bool anyPartOfScanIsInVISRange;
            // True when the range overlaps (345, 670]. For example, 200–400 gives true, while
            // 200–345 and 700–800 give false.
            if (recentscanstart <= 670d && recentscanend > 345d)
            {
                anyPartOfScanIsInVISRange = true;
            }
            else
            {
                anyPartOfScanIsInVISRange = false;
            }
            // Neither lamp is configured. Once this error has been issued, later calls in this
            // state match no branch and write nothing.
            if (!m_ConfigurationParser.IsUVLampConfigured() &&
                !m_ConfigurationParser.IsVISLampConfigured() &&
                !m_IssuedErrorOnce_Err_Scan_Any_Lamp_must_be_configured)
            {
                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                    Resources.Err_Scan_Any_Lamp_must_be_configured + errorMessageTail);
                m_IssuedErrorOnce_Err_Scan_Any_Lamp_must_be_configured = true;
            }
            else if (!m_ConfigurationParser.IsUVLampConfigured() &&
                      m_ConfigurationParser.IsVISLampConfigured())
            {
                // Only VIS is configured. A scan starting at or below 345 gets the UV error
                // whatever the VIS state. The any-lamp error needs a start above 345, so a start
                // at or below 345 after the UV error has already been issued writes nothing.
                if (recentscanstart <= 345d && !m_IssuedErrorOnce_Err_Scan_UV_lamp_must_be_on_smaller_345_nm)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_UV_lamp_must_be_on_smaller_345_nm + errorMessageTail);
                    m_IssuedErrorOnce_Err_Scan_UV_lamp_must_be_on_smaller_345_nm = true;
                }
                else if (visLampState.HasValue &&
                    visLampState != (int)ON_OFF_NOT_CONFIGURED.ON &&
                    recentscanstart > 345d &&
                    !m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_Any_lamp_must_be_on + errorMessageTail);
                    m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on = true;
                }
            }
            else if (m_ConfigurationParser.IsUVLampConfigured() &&
                !m_ConfigurationParser.IsVISLampConfigured())
            {
                // Only UV is configured. An off UV lamp gives the any-lamp error. A UV lamp known
                // to be ON still gets a warning when the scan ends above 670.
                if (uvLampState.HasValue &&
                    uvLampState != (int)ON_OFF_NOT_CONFIGURED.ON &&
                    !m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_Any_lamp_must_be_on + errorMessageTail);
                    m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on = true;
                }
                else if (uvLampState == (int)ON_OFF_NOT_CONFIGURED.ON &&
                    recentscanend > 670d &&
                    !m_IssuedErrorOnce_Warn_Scan_VIS_lamp_should_be_on_greater_670_nm)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning,
                        Resources.Warn_Scan_VIS_lamp_should_be_on_greater_670_nm + errorMessageTail);
                    m_IssuedErrorOnce_Warn_Scan_VIS_lamp_should_be_on_greater_670_nm = true;
                }
            }
            else if (m_ConfigurationParser.IsUVLampConfigured() &&
                 m_ConfigurationParser.IsVISLampConfigured())
            {
                // Both lamps are configured. Both known to be off gives the any-lamp error. Once
                // that error has been issued, a later call with both lamps off falls through to
                // the UV-off branch below.
                if (uvLampState.HasValue &&
                    uvLampState != (int)ON_OFF_NOT_CONFIGURED.ON &&
                    visLampState.HasValue &&
                    visLampState != (int)ON_OFF_NOT_CONFIGURED.ON &&
                    !m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on)

                {
                    m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                        Resources.Err_Scan_Any_lamp_must_be_on + errorMessageTail);
                    m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on = true;
                }
                else if (uvLampState.HasValue && uvLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                {
                    if (recentscanstart <= 345d &&
                        !m_IssuedErrorOnce_Err_Scan_UV_lamp_must_be_on_smaller_345_nm)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Scan_UV_lamp_must_be_on_smaller_345_nm + errorMessageTail);
                        m_IssuedErrorOnce_Err_Scan_UV_lamp_must_be_on_smaller_345_nm = true;
                    }
                    else if (recentscanstart > 345d &&
                        anyPartOfScanIsInVISRange &&
                        !m_IssuedErrorOnce_Message_Scan_Both_lamps_should_be_on_between_345_670_nm)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Message,
                            Resources.Message_Scan_Both_lamps_should_be_on_between_345_670_nm + errorMessageTail);
                        m_IssuedErrorOnce_Message_Scan_Both_lamps_should_be_on_between_345_670_nm = true;
                    }
                }
                else if (visLampState.HasValue && visLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                {
                    if (recentscanend <= 670d &&
                        anyPartOfScanIsInVISRange &&
                        !m_IssuedErrorOnce_Message_Scan_Both_lamps_should_be_on_between_345_670_nm)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Message,
                            Resources.Message_Scan_Both_lamps_should_be_on_between_345_670_nm + errorMessageTail);
                        m_IssuedErrorOnce_Message_Scan_Both_lamps_should_be_on_between_345_670_nm = true;
                    }
                    else if (recentscanend > 670d &&
                        !m_IssuedErrorOnce_Warn_Scan_VIS_lamp_should_be_on_greater_670_nm)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning,
                            Resources.Warn_Scan_VIS_lamp_should_be_on_greater_670_nm + errorMessageTail);
                        m_IssuedErrorOnce_Warn_Scan_VIS_lamp_should_be_on_greater_670_nm = true;
                    }
                }
            }
        }

        /// <summary>
        /// A lamp counts only when it is configured and its tracked state equals ON. A null state
        /// counts as not on, so two unknown states return false.
        /// </summary>
        internal bool IsAnyBatchTrackedLampOn(TrackedProperties trackedProperties)
        {
            if (m_MainDevice.Driver.Cfg.IsUVLampConfigured() &&
                trackedProperties.UvLampState != null &&
                trackedProperties.UvLampState == (int)ON_OFF_NOT_CONFIGURED.ON)
            {
                return true;
            }
            if (m_MainDevice.Driver.Cfg.IsVISLampConfigured() &&
                trackedProperties.VisLampState != null &&
                 trackedProperties.VisLampState == (int)ON_OFF_NOT_CONFIGURED.ON)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-enables all five lamp messages. The Found flags are left as they are.
        /// </summary>
        internal void ResetFlagsErrorIssuedOnce()
        {
            m_IssuedErrorOnce_Err_Scan_Any_Lamp_must_be_configured = false;
            m_IssuedErrorOnce_Err_Scan_UV_lamp_must_be_on_smaller_345_nm = false;
            m_IssuedErrorOnce_Err_Scan_Any_lamp_must_be_on = false;
            m_IssuedErrorOnce_Warn_Scan_VIS_lamp_should_be_on_greater_670_nm = false;
            m_IssuedErrorOnce_Message_Scan_Both_lamps_should_be_on_between_345_670_nm = false;
        }

    }
}
