/*
 * Simulates, during preflight, the detector state that a method's program steps would leave
 * behind, and then runs consistency checks on that state. Callers first prepare the tracked state
 * through one of the initialize entry points. They then pass each program step to
 * TrackOnPreflightEnd or TrackOnBatchPreflightEnd, which dispatch by command or assigned property
 * to Track methods. Those methods write values into the tracked property objects and raise flags
 * on the seven checker objects. CheckOnPreflightEnd or CheckOnBatchPreflightEnd then asks the
 * checkers to evaluate what was collected. Every audit message can carry a suffix built from the
 * current sample number and sequence name.
 */
using Mivotor.Torrerix;
using Mivotor.Torrerix.Symbols;
using System;
using System.Globalization;
using System.Linq;
using Brimerel.Vanquish.VWD.Channels;
using Brimerel.Vanquish.VWD.Modules;
using Brimerel.Vanquish.VWD.Properties;
using Vanquish.Communication;

namespace Brimerel.Vanquish.VWD;

/// <summary>
/// One controller keeps its checker objects for its whole lifetime and resets their flags between
/// samples. The run context and the sample identity can be swapped per sample through
/// UpdateSamplePreflight.
/// </summary>
internal class MethodPropertyController
{
    #region Declarations
    ///<summary>
    /// Reference to the main device object.
    ///</summary>
    readonly private MainDevice m_mainDevice;
    
    /// <summary>
    /// Object that stores the states of the properties of the device before an acquisition is started. This has to be done,
    /// e.g. to be able to step back to the old parameter values during a reset of batch processing.
    /// Note that the values in this object are initialized whenever a sample starts (and not when a new batch starts).
    /// </summary>
    private TrackedScanProperties m_trackedScanProperties;

    /// <summary>
    /// Created empty in the constructor and replaced as a whole by InitializeTrackedProperties.
    /// Read it through the TrackedProperties accessor after each initialization instead of keeping
    /// an earlier instance.
    /// </summary>
    private TrackedProperties m_trackedProperties;
    
    /// <summary>
    /// Emptied for every sample and filled only when the sample has a local URL;
    /// GetErrorMessageTail adds a suffix only when this is non-empty.
    /// </summary>
    private string m_sequenceName = string.Empty;
    /// <summary>
    /// -1 means no sample is known yet, which keeps the error message suffix empty even when a
    /// sequence name is set.
    /// </summary>
    private int m_sampleNumber = -1;

    TrackedScanProperties TrackedScanProperties => m_trackedScanProperties;

    /// <summary>
    /// Object that stores the states of the properties of the device before an acquisition is started. This has to be done,
    /// e.g. to be able to step back to the old parameter values during a reset of batch processing.
    /// Note that the values in this object are initialized whenever a new batch processing or a new manual acquisition starts.
    /// </summary>
    TrackedProperties TrackedProperties => m_trackedProperties;
    
    /// <summary>
    /// Checks the maximum DCR when a acquisition occurred
    /// </summary>
    readonly private ControllerCheckMaxDcr m_ControllerCheckMaxDcr;

    private ControllerCheckMaxDcr ControllerCheckMaxDcr => m_ControllerCheckMaxDcr;

    /// <summary>
    /// Checks the UV lamp and visible lamp.
    /// </summary>
    readonly private ControllerCheckLamps m_ControllerCheckLamps;    

    private ControllerCheckLamps ControllerCheckLamps => m_ControllerCheckLamps;

    /// <summary>
    /// Checks the wavelength switch when a acquisition of 2 or more channels occurs.
    /// </summary>
    readonly private ControllerCheckWavelengthSwitch m_ControllerCheckWavelengthSwitch;

    private ControllerCheckWavelengthSwitch ControllerCheckWavelengthSwitch => m_ControllerCheckWavelengthSwitch;

    /// <summary>
    /// Checks scan with min wavelengths of scan device.
    /// <example>
    /// Checks scan with min wavelength 190 nm for <see cref="Vanquish.Communication.ScanDeviceType.VWD"/>
    /// Checks scan with min wavelength 200 nm for <see cref="Vanquish.Communication.ScanDeviceType.FluorescenceDetector"/>
    /// </example>
    /// </summary>
    internal readonly ControllerCheckScan ControllerCheckScan;

    /// <summary>
    /// Checks commands that are not allowed to execute during acquisition.
    /// </summary>
    readonly private ControllerCheckCommandsToBlockDuringAcquisition m_ControllerCheckCommandsToBlockDuringAcquisition;

    private ControllerCheckCommandsToBlockDuringAcquisition ControllerCheckCommandsToBlockDuringAcquisition => m_ControllerCheckCommandsToBlockDuringAcquisition;

    /// <summary>
    /// Checks if the UV lamp or vis lamp is on during autozero.
    /// </summary>
    readonly private ControllerAnyLampOnAtAutozero m_ControllerCheckAnyLampOnAtAutozero;

    /// <summary>
    /// Checks if the UV lamp or vis lamp is on during autozero.
    /// </summary>
    private ControllerAnyLampOnAtAutozero ControllerCheckAnyLampOnAtAutozero => m_ControllerCheckAnyLampOnAtAutozero;

    /// <summary>
    /// Checks the DCR, response time and peak width.
    /// </summary>
    readonly private ControllerCheckDcrResponseTime m_ControllerCheckDcrResponseTime;

    /// <summary>
    /// Not readonly because UpdateSamplePreflight replaces it per sample, so the checks branch on
    /// the flags of the current sample's run.
    /// </summary>
    private IRunContext m_runContext;

    private ControllerCheckDcrResponseTime ControllerCheckDcrResponseTime => m_ControllerCheckDcrResponseTime;
    
    /// <summary>
    /// Fixed at construction and passed on to the scan step check; the shown code reads it nowhere
    /// else.
    /// </summary>
    readonly private bool m_IsBatchCheck;

    #endregion

    #region Constructor
    /// <summary>
    /// Called on member initialization. Will receive references of the main objects of this module.
    /// </summary>
    ///<param name="mainDevice">The reference to the main device object.</param> 
    internal MethodPropertyController(MainDevice mainDevice, IRunContext runContext, bool isBatchPreflight = false)
    {
        this.m_IsBatchCheck = isBatchPreflight;
        // The main device must be assigned before the checkers below are built, because each of
        // them receives m_mainDevice.
        m_mainDevice = mainDevice;
        m_runContext = runContext;

        m_trackedProperties = new TrackedProperties();
        m_ControllerCheckMaxDcr = new ControllerCheckMaxDcr(m_mainDevice);
        m_ControllerCheckLamps = new ControllerCheckLamps(m_mainDevice);
        m_ControllerCheckWavelengthSwitch = new ControllerCheckWavelengthSwitch(m_mainDevice);
        m_ControllerCheckDcrResponseTime = new ControllerCheckDcrResponseTime(m_mainDevice);
        ControllerCheckScan = new ControllerCheckScan(m_mainDevice);
        m_ControllerCheckCommandsToBlockDuringAcquisition = new ControllerCheckCommandsToBlockDuringAcquisition(m_mainDevice);
        m_ControllerCheckAnyLampOnAtAutozero = new ControllerAnyLampOnAtAutozero(m_mainDevice);
        m_trackedScanProperties = new TrackedScanProperties();
    }
    #endregion    

    /// <summary>
    /// Is called when the preflight ends for <see cref="IRunContext.IsManual"/> and <see cref="IRunContext.IsPreExecCheck"/>.
    /// Initializes the tracked properties and collects the acq on's from the script.
    /// </summary>
    internal void InitializePropertiesForPreflightEnd()
    {
        // && binds tighter than ||, so this reads (IsManual && !IsSemanticCheck) ||
        // IsPreExecCheck. Example: a manual semantic check that is not a pre-exec check passes
        // false, so current symbol tree values are not used.
        InitializeTrackedProperties(m_runContext.IsManual && !m_runContext.IsSemanticCheck || m_runContext.IsPreExecCheck);
        // Must run after the re-initialization above, because it writes acquisition flags into the
        // new WavelengthsTable; run earlier, the flags would be lost with the replaced object.
        PreTrackAcqOnFromScript(m_runContext.ProgramSteps);
    }

    /// <summary>
    /// Is called when the batch preflight ends.
    /// Initializes the tracked properties.
    /// </summary>
    internal void InitializePropertiesForBatchPreflightEnd(BatchPreflightEventArgs args)
    {
        // A baseline scan counts as available as soon as the scan module holds at least one
        // baseline entry.
        bool baselineScanAvailable = m_mainDevice.ModuleScan.ScanBaseline.Count > 0;
        bool usePreExecValues = m_mainDevice.IsBatchPreExecCheck(args);
        bool usePureReadyValues = m_mainDevice.IsBatchPureReadyCheck(args);

        InitializeTrackedProperties(usePreExecValues);
        // Scan properties take current values in both the pure ready and the pre-exec case, while
        // the tracked properties above take them only for pre-exec.
        InitializeScanProperties(m_mainDevice.SpectrumWriter, m_mainDevice.ModuleScan, baselineScanAvailable, usePureReadyValues || usePreExecValues);
        // Runs after InitializeTrackedProperties so that it fills lamp state into the new object
        // rather than the discarded one.
        InitializeLampProperties(usePureReadyValues);
    }

    /// <summary>
    /// Initializes the properties for a new sample.
    /// </summary>
    internal void InitializeForNextSample(ISamplePreflight samplePreflight)
    {
        // Runs first so that audit suffixes and the run context used by later checks refer to this
        // sample.
        UpdateSamplePreflight(samplePreflight);

        // Clears the once-only error flags so that each sample can report its own errors again.
        m_ControllerCheckMaxDcr.ResetForBatch();
        m_ControllerCheckLamps.ResetFlagsErrorIssuedOnce();
        ControllerCheckScan.ResetFlagsErrorIssuedOnce();
        m_ControllerCheckAnyLampOnAtAutozero.ResetFlagsErrorIssuedOnce();

        // These resets clear per-sample flags only; m_trackedProperties itself is not replaced, so
        // values assigned by earlier samples, such as wavelengths, DCR or lamp states, stay in it.
        ResetTrackedWavelengthChangeTimes();
        ResetFoundScansForLampChecks();
        ResetFoundFirstAcqOn();
        ResetFoundAutozero();
        ResetTrackedActiveChannels();

        // Reads the steps from the sample's own run context, not from m_runContext.
        PreTrackAcqOnFromScript(samplePreflight.RunContext.ProgramSteps);
    }


    /// <summary>
    /// Order matters: the tracked properties are replaced first, then the active channels are read
    /// from the device, then their enable flags are copied into the new wavelength table. Reversed,
    /// the copies would land in an object that is then discarded.
    /// </summary>
    internal void InitializeForManualWavelengthChange(MainDevice mainDevice)
    {
        InitializeTrackedProperties(true);
        InitializeTrackedActiveChannels(mainDevice);
        InitializeWavelengthTableByActiveChannels(mainDevice);
    }

    #region Initialize
    internal void UpdateSamplePreflight(ISamplePreflight samplePreflight)
    {
        // A null sample leaves the previous run context, sample number and sequence name in place.
        if (samplePreflight == null)
            return;

        m_runContext = samplePreflight.RunContext;
        m_sampleNumber = samplePreflight.Number;
        // Cleared before the URL check so that a sample without a local URL does not inherit the
        // previous sample's sequence name.
        m_sequenceName = string.Empty;

        if (!string.IsNullOrEmpty(samplePreflight.LocalUrl))
            m_sequenceName = VanquishVWDUtils.SequenceFrom(samplePreflight.LocalUrl);
    }

    internal void InitializeTrackedProperties(bool useCurrentSymbolTreeValues)
    {
        // Replaces the object, discarding everything tracked so far, including wavelengths, lamp
        // states and ActiveChannels.
        m_trackedProperties = new TrackedProperties(useCurrentSymbolTreeValues, m_mainDevice);
    }

    internal void SetWavelength(int channelIndex, double? value)
    {
        // Out-of-range indexes are ignored without notice. Example: with four table entries, index
        // 4 or -1 changes nothing; a null value is stored as given.
        var isInBounds = m_trackedProperties.WavelengthsTable.Count > channelIndex && channelIndex >= 0;
        if (isInBounds)
            m_trackedProperties.WavelengthsTable[channelIndex].Value = value;
    }


    internal void InitializeLampProperties(bool useCurrentSymbolTreeValues)
    {
        // Applies lamp state to whatever tracked properties object is current, so it must follow
        // InitializeTrackedProperties when both are used.
        if (TrackedProperties != null)
            TrackedProperties.InitializeLampProperties(useCurrentSymbolTreeValues, m_mainDevice);
    }

    internal void InitializeScanProperties(ISpectrumWriter spectrumWriter, ModuleScan moduleScan, bool baselineScanAvailable, bool useCurrentValues = false)
    {
        // The checker flag is set before the scan properties are rebuilt; recent start, end and
        // speed values tracked so far are discarded with the old object.
        ControllerCheckScan.FoundBaselineScanAvaliableAndNotReset = baselineScanAvailable;
        m_trackedScanProperties = new TrackedScanProperties(m_mainDevice, spectrumWriter, moduleScan, baselineScanAvailable, useCurrentValues);
        
    }

    internal void InitializeTrackedActiveChannels(MainDevice mainDevice)
    {
        // Builds a fresh set of channel enable flags from the device, replacing the flags
        // collected by earlier acquisition steps.
        TrackedProperties.ActiveChannels = new TrackedProperties.ActiveChannelsClass(mainDevice);
    }

    internal void InitializeWavelengthTableByActiveChannels(MainDevice mainDevice)
    {

        // Each of the three passes copies one channel kind's enable flags into table entries by
        // position, restarting at entry 0 and stopping after four entries. Example: UV-Vis flags
        // true,false,true,true,true set entries 0 to 3 to true,false,true,true and ignore the
        // fifth. When a list has fewer than four flags, the remaining entries keep their old
        // values.
        int counter = 0;
        foreach (var enabledChannel in TrackedProperties.ActiveChannels.EnabledChannelUvVis)
        {
            if (counter == 4)
                break;

            TrackedProperties.WavelengthsTable[counter].EnabledChannelUvVis = enabledChannel;
            counter++;
        }

        counter = 0;
        foreach (var enabledChannel in TrackedProperties.ActiveChannels.EnabledChannelRef)
        {
            if (counter == 4)
                break;

            TrackedProperties.WavelengthsTable[counter].EnabledChannelRef = enabledChannel;
            counter++;
        }

        counter = 0;
        foreach (var enabledChannel in TrackedProperties.ActiveChannels.EnabledChannelMeas)
        {
            if (counter == 4)
                break;

            TrackedProperties.WavelengthsTable[counter].EnabledChannelMeas = enabledChannel;
            counter++;
        }

    }

    #endregion

    /// <summary>
    /// Opossite method of InitializeTrackedActiveChannels.
    /// </summary>
    private void ResetTrackedActiveChannels()
    {
        // After this, acquisition-on steps write into the default-constructed flags until
        // InitializeTrackedActiveChannels reads them from a device again.
        TrackedProperties.ActiveChannels = new TrackedProperties.ActiveChannelsClass();
    }

    private void ResetTrackedWavelengthChangeTimes()
    {      
        // Only the time of the last change is cleared; the wavelength value and the enable flags
        // of each entry are kept.
        foreach (var entry in TrackedProperties.WavelengthsTable)
        {
            entry.ResetTimeLastChange();
        }
    }

    /// <summary>
    /// Clears only the lamp-related scan flags. The recent scan, baseline and clear flags and
    /// FoundBaselineScanAvaliableAndNotReset are left alone, so baseline state carries over into
    /// the next sample.
    /// </summary>
    private void ResetFoundScansForLampChecks()
    {
        ControllerCheckScan.FoundChangedParamInfluencingLamps = false;
        ControllerCheckScan.FoundThisProgramScanBaselineCheckLamps= false;
        ControllerCheckScan.FoundThisProgramScanCheckLamps = false;
    }

    private void ResetFoundFirstAcqOn()
    {
        // Has the same effect as assigning false to the FoundFirstAcqOn property, which writes the
        // same four flags.
        ControllerCheckMaxDcr.FoundFirstAcqOn = false;
        ControllerCheckLamps.FoundFirstAcqOn = false;
        ControllerCheckWavelengthSwitch.FoundFirstAcqOn = false;
        ControllerCheckDcrResponseTime.FoundFirstAcqOn = false;
    }

    private void ResetFoundAutozero()
    {
        ControllerCheckAnyLampOnAtAutozero.FoundAutozero = false;
    }

    /// <summary>
    /// Clears only the enable flags in WavelengthsTable; ActiveChannels keeps its flags.
    /// </summary>
    private void ResetTrackedAcqOns()
    {
        foreach (var entry in TrackedProperties.WavelengthsTable)
        {
            entry.EnabledChannelUvVis = false;
            entry.EnabledChannelRef = false;
            entry.EnabledChannelMeas = false;
        }
    }

    internal void TrackOnBatchPreflightEnd(IProgramStep step)
    {
        // A step is tested both as a command and as a property assignment; each part acts only if
        // the matching cast succeeds.
        var cmdStep = step as ICommandStep;
        if (cmdStep != null)
        {
            if (cmdStep.Command == m_mainDevice.ModuleScan.CommandBaselineScan)
            {
                TrackBaselineScan(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleScan.CommandAutoZeroClear)
            {
                TrackAutozeroClear(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleScan.CommandScan)
            {
                TrackScan(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleDataProcessing.CommandAutozero)
            {
                TrackAutozero(cmdStep);
            }
            else
            {
                // Any other command is offered to both the acquisition-on and the acquisition-off
                // trackers; each one acts only when the command equals one of its channels'
                // commands.
                TrackAnyAcqOn(cmdStep);
                TrackAnyAcqOff(cmdStep);
            }
        }

        var assignmentStep = step as IPropertyAssignmentStep;

        if (assignmentStep != null)
        {
            // Scan properties are matched on the step's Property, while lamps and DCR are matched
            // on the assigned value's Property. Unlike TrackOnPreflightEnd, this batch path tracks
            // neither peak width, response time, lamp intensity updates nor calibration and
            // validation commands.
            if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanStartWavelength.Property)
            {
                TrackScanStartWavelength(assignmentStep);
            }
            else if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanEndWavelength.Property)
            {
                TrackScanEndWavelength(assignmentStep);
            }
            else if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanSpeed.Property)
            {
                TrackScanSpeed(assignmentStep);
            }
            else if (assignmentStep.Value.Property == m_mainDevice.UVLamp.Property)
            {
                TrackUvLamp(assignmentStep);
            }
            else if (assignmentStep.Value.Property == m_mainDevice.VisLamp.Property)
            {
                TrackVisLamp(assignmentStep);
            }
            else if (assignmentStep.Value.Property == m_mainDevice.PropertyDcr.Property)
            {
                TrackDcr(assignmentStep);
            }
            else
            {
                // Any assignment not matched above is tested against every UV channel's wavelength
                // property; one that matches no channel leaves no trace.
                TrackAnyWavelength(assignmentStep);
            }
        }
    }

    internal void TrackOnPreflightEnd(IProgramStep step)
    {
        // Assignments are handled before commands here, the reverse of the batch path; this
        // matters only for a step that is both.
        var assignmentStep = step as IPropertyAssignmentStep;

        if (assignmentStep != null)
        {
            if (assignmentStep.Value.Property == m_mainDevice.UVLamp.Property)
            {
                TrackUvLamp(assignmentStep);
            }
            else if (assignmentStep.Value.Property == m_mainDevice.VisLamp.Property)
            {
                TrackVisLamp(assignmentStep);
            }
            else if (assignmentStep.Value.Property == m_mainDevice.PropertyDcr.Property)
            {
                TrackDcr(assignmentStep);
            }
            else if (assignmentStep.Property == m_mainDevice.ModuleDataProcessing.PropertyPeakWidth)
            {
                TrackPeakWidth(assignmentStep);
            }
            else if (assignmentStep.Property == m_mainDevice.ModuleDataProcessing.PropertyResponseTime.Property)
            {
                TrackResponseTime(assignmentStep);
            }
            else if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanStartWavelength.Property)
            {
                TrackScanStartWavelength(assignmentStep);
            }
            else if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanEndWavelength.Property)
            {
                TrackScanEndWavelength(assignmentStep);
            }
            else if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanSpeed.Property)
            {
                TrackScanSpeed(assignmentStep);
            }
            else
            {
                TrackAnyWavelength(assignmentStep);
            }
        }

        var cmdStep = step as ICommandStep;

        if (cmdStep != null)
        {
            if (cmdStep.Command == m_mainDevice.ModuleScan.CommandBaselineScan)
            {
                TrackBaselineScan(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleScan.CommandAutoZeroClear)
            {
                TrackAutozeroClear(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleScan.CommandScan)
            {
                TrackScan(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleInfo.UpdateLampIntensity)
            {
                TrackUpdateLampIntensities(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleCalibration.CommandWavelengthCalibration)
            {
                TrackWavelengthCalibration(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleCalibration.CommandWavelengthValidation)
            {
                TrackWavelengthValidation(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleService.CommandCalibrate)
            {
                TrackServiceCalibration(cmdStep);
            }
            else if (cmdStep.Command == m_mainDevice.ModuleDataProcessing.CommandAutozero)
            {
                TrackAutozero(cmdStep);
            }
            else
            {
                // Unmatched commands go through both the on and the off trackers, the same
                // fallback as in the batch path.
                TrackAnyAcqOn(cmdStep);
                TrackAnyAcqOff(cmdStep);
            }
        }
    }

    internal void PreTrackAcqOnFromScript(IProgramSteps programSteps)
    {
        // Starts from cleared table flags so that only acquisition commands in this script count.
        ResetTrackedAcqOns();

        foreach (var p in programSteps)
        {
            var pStep = (IProgramStep)p;
            var cStep = pStep as ICommandStep;

            // The command name is checked first; only commands named AcqOn are then compared by
            // identity with each channel's acquisition-on command.
            if (cStep != null && cStep.Command.Name == "AcqOn")
            {
                // Sets only the WavelengthsTable flags, not ActiveChannels or FoundFirstAcqOn.
                // CountChannelsWithAcqOn therefore sees every channel the script switches on,
                // wherever the step sits. Later acquisition-off steps do not clear these flags.
                for (int i = 0; i < m_mainDevice.NumberOfUvChannels; ++i)
                {
                    bool isUvVisChannelAcqOn = m_mainDevice.Channel(i) != null && cStep.Command == m_mainDevice.Channel(i).Channel.AcquisitionOnCommand;
                    bool isReferenceChannelAcqOn = m_mainDevice.ReferenceChannel(i) != null && cStep.Command == m_mainDevice.ReferenceChannel(i).Channel.AcquisitionOnCommand;
                    bool isMeasurementChannelAcqOn = m_mainDevice.MeasurementChannel(i) != null && cStep.Command == m_mainDevice.MeasurementChannel(i).Channel.AcquisitionOnCommand;

                    // Per index, a UV-Vis match takes precedence over a reference match, and a
                    // reference match over a measurement match.
                    if (isUvVisChannelAcqOn)
                        PreTrackAcqOnUvVisChannel(cStep, i, true);
                    else if (isReferenceChannelAcqOn)
                        PreTrackAcqOnReferenceChannel(cStep, i, true);
                    else if (isMeasurementChannelAcqOn)
                        PreTrackAcqOnMeasurementChannel(cStep, i, true);
                }
            }
        }
    }

    #region Tracking

    private void TrackAnyWavelength(IPropertyAssignmentStep assignmentStep)
    {
        // The loop index of the matching channel doubles as the WavelengthsTable index; indexes
        // whose channel is null are skipped.
        for (int channelIndex = 0; channelIndex < m_mainDevice.NumberOfUvChannels; ++channelIndex)
        {
            var signalChannel = m_mainDevice.Channel(channelIndex);
            if (signalChannel != null && assignmentStep.Value.Property == signalChannel.PropWavelength)
            {
                TrackWavelength(assignmentStep, channelIndex);
            }
        }
    }

    internal void TrackAnyAcqOn(ICommandStep cmdStep)
    {
        // Acquisition-on for UV channels updates both the wavelength table and ActiveChannels and
        // sets FoundFirstAcqOn. Service and temperature channels update only ActiveChannels.
        if (cmdStep == null)
            return;
        for (int channelIndex = 0; channelIndex < m_mainDevice.NumberOfUvChannels; ++channelIndex)
        {
            bool isUvVisChannelAcqOn = m_mainDevice.Channel(channelIndex) != null && cmdStep.Command == m_mainDevice.Channel(channelIndex).Channel.AcquisitionOnCommand;          
            bool isReferenceChannelAcqOn = m_mainDevice.ReferenceChannel(channelIndex) != null && cmdStep.Command == m_mainDevice.ReferenceChannel(channelIndex).Channel.AcquisitionOnCommand;
            bool isMeasurementChannelAcqOn = m_mainDevice.MeasurementChannel(channelIndex) != null && cmdStep.Command == m_mainDevice.MeasurementChannel(channelIndex).Channel.AcquisitionOnCommand;

            if (isUvVisChannelAcqOn)
                TrackAcqOnUvVisChannel(cmdStep, channelIndex, true);
            else if (isReferenceChannelAcqOn)
                TrackAcqOnReferenceChannel(cmdStep, channelIndex, true);
            else if (isMeasurementChannelAcqOn)
                TrackAcqOnMeasurementChannel(cmdStep, channelIndex, true);
        }

        // Tests service channel indexes 0 through 10, skipping those for which the device returns
        // null.
        for (int i = 0; i < 11; i++)
        {
            if (m_mainDevice.ServiceChannel(i) != null && cmdStep.Command == m_mainDevice.ServiceChannel(i).Channel.AcquisitionOnCommand)
            {
                TrackAcqOnServiceChannel(cmdStep, i,true);
            }
        }

        // Tests temperature channel indexes 0 through 4, skipping those for which the device
        // returns null.
        for (int i = 0; i < 5; i++)
        {
            if (m_mainDevice.TemperatureChannel(i) != null && cmdStep.Command == m_mainDevice.TemperatureChannel(i).Channel.AcquisitionOnCommand)
            {
                TrackAcqOnTemperatureChannel(cmdStep, i, true);
            }
        }
    }

    internal void TrackAnyAcqOff(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        // Acquisition-off clears flags only in ActiveChannels. The WavelengthsTable enable flag
        // stays set, so CountChannelsWithAcqOn still counts a channel that the program later
        // switches off.
        for (int channelIndex = 0; channelIndex < m_mainDevice.NumberOfUvChannels; ++channelIndex)
        {
            bool isUvVisChannelAcqOff = m_mainDevice.Channel(channelIndex) != null && cmdStep.Command == m_mainDevice.Channel(channelIndex).Channel.AcquisitionOffCommand;
            bool isReferenceChannelAcqOff = m_mainDevice.ReferenceChannel(channelIndex) != null && cmdStep.Command == m_mainDevice.ReferenceChannel(channelIndex).Channel.AcquisitionOffCommand;
            bool isMeasurementChannelAcqOff = m_mainDevice.MeasurementChannel(channelIndex) != null && cmdStep.Command == m_mainDevice.MeasurementChannel(channelIndex).Channel.AcquisitionOffCommand;

            if (isUvVisChannelAcqOff)
                TrackAcqOffUvVisChannel(cmdStep, channelIndex, true);
            else if (isReferenceChannelAcqOff)
                TrackAcqOffReferenceChannel(cmdStep, channelIndex, true);
            else if (isMeasurementChannelAcqOff)
                TrackAcqOffMeasurementChannel(cmdStep, channelIndex, true);
        }

        for (int i = 0; i < 11; i++)
        {
            if (m_mainDevice.ServiceChannel(i) != null && cmdStep.Command == m_mainDevice.ServiceChannel(i).Channel.AcquisitionOffCommand)
            {
                TrackAcqOffServiceChannel(cmdStep, i, true);
            }
        }

        for (int i = 0; i < 5; i++)
        {
            if (m_mainDevice.TemperatureChannel(i) != null && cmdStep.Command == m_mainDevice.TemperatureChannel(i).Channel.AcquisitionOffCommand)
            {
                TrackAcqOffTemperatureChannel(cmdStep, i, true);
            }
        }
    }

    private void TrackUvLamp(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        // The property is checked again so the method does nothing when called with another
        // assignment. A value that is not an int is ignored without a message.
        if (assignmentStep.Value.Property == m_mainDevice.UVLamp.Property)
        {
            var intValue = assignmentStep.Value as IIntPropertyValue;
            if (intValue != null)
            {
                if (intValue.Value != null)
                {
                    // A value raises the lamp-change flag on both the lamp checker and the scan
                    // checker, so both re-evaluate lamps at their next check.
                    TrackedProperties.UvLampState = intValue.Value.Value;
                    ControllerCheckLamps.FoundChangedParamInfluencingLamps = true;
                    ControllerCheckScan.FoundChangedParamInfluencingLamps = true;
                }
                else
                {
                    var s = GetErrorMessageTail();
                    // The message is the resource text, two spaces, the property name, then the
                    // sample suffix, which may be empty.
                    m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_Cannot_perform_ready_check + "  " + assignmentStep.Value.Property.Name + s);
                }
            }

        }
    }

    private void TrackVisLamp(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        if (assignmentStep.Value.Property == m_mainDevice.VisLamp.Property)
        {
            var intValue = assignmentStep.Value as IIntPropertyValue;
            if (intValue != null)
            {
                if (intValue.Value != null)
                {
                    // Same handling as the UV lamp, including the flags raised on both checkers.
                    TrackedProperties.VisLampState = intValue.Value.Value;
                    ControllerCheckLamps.FoundChangedParamInfluencingLamps = true;
                    ControllerCheckScan.FoundChangedParamInfluencingLamps = true;
                }
                else
                {
                    var s = GetErrorMessageTail();
                    m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_Cannot_perform_ready_check + "  " + assignmentStep.Value.Property.Name + s);
                }
            }

        }
    }

    private void TrackResponseTime(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        // A value that is not a double is ignored. Unlike the lamp and DCR handlers, this raises
        // no checker flag and writes no audit message.
        if (assignmentStep.Value.Property == m_mainDevice.PropertyResponseTime.Property)
        {
            var doubleValue = assignmentStep.Value as IDoublePropertyValue;

            if (doubleValue != null)
                TrackedProperties.ResponseTime = doubleValue.Value;
        }

    }

    private void TrackPeakWidth(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        if (assignmentStep.Property == m_mainDevice.ModuleDataProcessing.PropertyPeakWidth)
        {
            var doubleValue = assignmentStep.Value as IDoublePropertyValue;

            // Stores the value without raising any checker flag; CheckDcrResponseTimePeakWidth
            // reads it later.
            if (doubleValue != null)
                TrackedProperties.PeakWidth = doubleValue.Value;
        }

    }

    private void TrackDcr(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        if (assignmentStep.Value.Property == m_mainDevice.PropertyDcr.Property)
        {
            // The max-DCR flag is raised before the value type is known, so even an assignment
            // that is not a double marks the max-DCR check.
            ControllerCheckMaxDcr.FoundChangedParamInfluencingMaxDcr = true;
            var doubleValue = assignmentStep.Value as IDoublePropertyValue;
            if (doubleValue != null)
                TrackedProperties.Dcr = doubleValue.Value;
        }

    }

    private void TrackWavelength(IPropertyAssignmentStep assignmentStep, int channelIndex)
    {
        if (assignmentStep == null)
            return;

        ControllerCheckMaxDcr.FoundChangedParamInfluencingMaxDcr = true;
        var doubleValue = assignmentStep.Value as IDoublePropertyValue;

        // The value goes into the table entry whose index equals the channel index chosen by
        // TrackAnyWavelength.
        TrackedProperties.WavelengthsTable[channelIndex].Value = doubleValue.Value;

        // Holds the latest wavelength assignment of any channel; each new one replaces the
        // previous.
        TrackedProperties.WavelengthSwitch = assignmentStep;
        ControllerCheckWavelengthSwitch.FoundChangedParamInfluencingWavelengthSwitchCheck = true;

        // The max-DCR and wavelength-switch flags are raised whether or not a value is present;
        // the lamp flag is raised only for a non-null value. A null value instead writes an audit
        // error.
        if (doubleValue.Value != null)
            ControllerCheckLamps.FoundChangedParamInfluencingLamps = true;
        else
        {
            var s = GetErrorMessageTail();
            m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_Cannot_perform_ready_check + "  " + assignmentStep.Value.Property.Name + s);
        }
    }

    private void TrackScanStartWavelength(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanStartWavelength.Property)
        {
            var intValue = assignmentStep.Value as IIntPropertyValue;

            // A missing or non-int value writes an audit error without the sample suffix and
            // clears the recent start. A baseline scan that follows then records null as its
            // start.
            if (intValue == null || intValue.Value == null)
            {
                m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_Cannot_perform_ready_check);
                TrackedScanProperties.ScanStartRecent = null;
                return;
            }

            // A valid start wavelength marks the scan checker's lamp-change flag.
            TrackedScanProperties.ScanStartRecent = intValue.Value;
            ControllerCheckScan.FoundChangedParamInfluencingLamps = true;
        }
    }

    private void TrackScanSpeed(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanSpeed.Property)
        {
            var intValue = assignmentStep.Value as IIntPropertyValue;

            if (intValue == null || intValue.Value == null)
            {
                m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_Cannot_perform_ready_check);
                TrackedScanProperties.ScanSpeedRecent = null;
                return;
            }

            // Unlike start and end wavelengths, a new scan speed raises no lamp-change flag.
            TrackedScanProperties.ScanSpeedRecent = intValue.Value;
        }
    }

    private void TrackScanEndWavelength(IPropertyAssignmentStep assignmentStep)
    {
        if (assignmentStep == null)
            return;

        if (assignmentStep.Property == m_mainDevice.ModuleScan.ScanEndWavelength.Property)
        {
            var intValue = assignmentStep.Value as IIntPropertyValue;

            if (intValue == null || intValue.Value == null)
            {
                m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.Err_Cannot_perform_ready_check);
                TrackedScanProperties.ScanEndRecent = null;
                return;
            }

            // A valid end wavelength marks the scan checker's lamp-change flag, as the start does.
            TrackedScanProperties.ScanEndRecent = intValue.Value;
            ControllerCheckScan.FoundChangedParamInfluencingLamps = true;
        }
    }

    private void PreTrackAcqOnUvVisChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        // Pre-tracking touches only the table flag; it sets neither ActiveChannels nor any checker
        // flag.
        TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelUvVis = enable;
    }

    private void PreTrackAcqOnReferenceChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelRef = enable;
        
    }

    private void PreTrackAcqOnMeasurementChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelMeas = enable;
    }

    private void TrackAcqOnServiceChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        // Service channels appear only in ActiveChannels, so they never change
        // CountChannelsWithAcqOn.
        TrackedProperties.ActiveChannels.EnabledChannelService[channelIndex] = enable;
    }

    private void TrackAcqOffServiceChannel(ICommandStep cmdStep, int channelIndex, bool disable)
    {
        if (cmdStep == null)
            return;

        // The off trackers are called with disable set to true, so this stores false.
        TrackedProperties.ActiveChannels.EnabledChannelService[channelIndex] = !disable;
    }

    private void TrackAcqOnTemperatureChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        // Temperature channels, like service channels, appear only in ActiveChannels.
        TrackedProperties.ActiveChannels.EnabledChannelTemp[channelIndex] = enable;
    }

    private void TrackAcqOffTemperatureChannel(ICommandStep cmdStep, int channelIndex, bool disable)
    {
        if (cmdStep == null)
            return;

        TrackedProperties.ActiveChannels.EnabledChannelTemp[channelIndex] = !disable;
    }


    private void TrackAcqOnUvVisChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        // Marks the first acquisition and the parameter-change flags before storing the enable
        // flag in both the table and ActiveChannels.
        TrackAcqOnChannel(cmdStep, channelIndex);
        TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelUvVis = enable;
        TrackedProperties.ActiveChannels.EnabledChannelUvVis[channelIndex] = enable;
    }

    private void TrackAcqOffUvVisChannel(ICommandStep cmdStep, int channelIndex, bool disable)
    {
        if (cmdStep == null)
            return;

        // Clears only ActiveChannels; the table flag set by an earlier acquisition-on stays true.
        TrackedProperties.ActiveChannels.EnabledChannelUvVis[channelIndex] = !disable;
    }

    private void TrackAcqOnReferenceChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        // Same sequence as the UV-Vis handler, writing the reference flags.
        TrackAcqOnChannel(cmdStep, channelIndex);
        TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelRef = enable;
        TrackedProperties.ActiveChannels.EnabledChannelRef[channelIndex] = enable;
    }

    private void TrackAcqOffReferenceChannel(ICommandStep cmdStep, int channelIndex, bool disable)
    {
        if (cmdStep == null)
            return;

        TrackedProperties.ActiveChannels.EnabledChannelRef[channelIndex] = !disable;
    }

    private void TrackAcqOnMeasurementChannel(ICommandStep cmdStep, int channelIndex, bool enable)
    {
        if (cmdStep == null)
            return;

        // Same sequence as the UV-Vis handler, writing the measurement flags.
        TrackAcqOnChannel(cmdStep, channelIndex);
        TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelMeas = enable;
        TrackedProperties.ActiveChannels.EnabledChannelMeas[channelIndex] = enable;
    }

    private void TrackAcqOffMeasurementChannel(ICommandStep cmdStep, int channelIndex, bool disable)
    {
        if (cmdStep == null)
            return;

        TrackedProperties.ActiveChannels.EnabledChannelMeas[channelIndex] = !disable;
    }

    private void TrackAcqOnChannel(ICommandStep cmdStep, int channelIndex)
    {
        if (cmdStep == null)
            return;

        // Goes through the FoundFirstAcqOn property, which sets the flag on all four checkers at
        // once. The max-DCR and lamp change flags follow.
        FoundFirstAcqOn = true;
        ControllerCheckMaxDcr.FoundChangedParamInfluencingMaxDcr = true;
        ControllerCheckLamps.FoundChangedParamInfluencingLamps = true;
    }

    internal void TrackBaselineScan(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        if (cmdStep.Command == m_mainDevice.ModuleScan.CommandBaselineScan)
        {
            // A baseline scan becomes the most recent scan event, so the clear and scan flags
            // drop. It also supersedes a baseline that existed before the run, and it triggers
            // both the scan check and the calibration check.
            ControllerCheckScan.FoundProgramRecentScanBaseline = true;
            ControllerCheckScan.FoundProgramRecentClearBaseline = false;
            ControllerCheckScan.FoundProgramRecentScan = false;
            ControllerCheckScan.FoundThisProgramScanBaselineCheckLamps = true;
            ControllerCheckScan.FoundThisProgramScanCheckLamps = false;
            ControllerCheckScan.FoundBaselineScanAvaliableAndNotReset = false;
            ControllerCheckScan.FoundChangedParamInfluencingCheckScan = true;
            ControllerCheckScan.FoundChangedParamInfluencingCheckDeviceCalibrated = true;

            // Snapshots the scan parameters in effect right now. Start, end or speed assignments
            // after this step change only the recent values, not the baseline ones.
            TrackedScanProperties.ScanStartAtScanBaseline = TrackedScanProperties.ScanStartRecent;
            TrackedScanProperties.ScanEndAtScanBaseline = TrackedScanProperties.ScanEndRecent;
            TrackedScanProperties.ScanSpeedAtScanBaseline = TrackedScanProperties.ScanSpeedRecent;
        }
    }

    internal void TrackUpdateLampIntensities(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        // This flag and the calibration and validation flags below are read by
        // CheckCommandsToBlockDuringAcquisition, which neither CheckOnPreflightEnd nor
        // CheckOnBatchPreflightEnd calls.
        if (cmdStep.Command == m_mainDevice.ModuleInfo.UpdateLampIntensity)
            ControllerCheckCommandsToBlockDuringAcquisition.FoundUpdateLampIntensity = true;
    }

    internal void TrackWavelengthValidation(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        if (cmdStep.Command == m_mainDevice.ModuleCalibration.CommandWavelengthValidation)
            ControllerCheckCommandsToBlockDuringAcquisition.FoundWavelengthValidation = true;
    }

    internal void TrackAutozero(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        // Read by the lamp-at-autozero checks; cleared for each new sample by ResetFoundAutozero.
        if (cmdStep.Command == m_mainDevice.ModuleDataProcessing.CommandAutozero)
            ControllerCheckAnyLampOnAtAutozero.FoundAutozero = true;
    }


    internal void TrackWavelengthCalibration(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        if (cmdStep.Command == m_mainDevice.ModuleCalibration.CommandWavelengthCalibration)
            ControllerCheckCommandsToBlockDuringAcquisition.FoundWavelengthCalibration = true;
    }

    internal void TrackServiceCalibration(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        if (cmdStep.Command == m_mainDevice.ModuleService.CommandCalibrate)
            ControllerCheckCommandsToBlockDuringAcquisition.FoundServiceCalibration = true;
    }

    private void TrackAutozeroClear(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        if (cmdStep.Command == m_mainDevice.ModuleScan.CommandAutoZeroClear)
        {
            // Clearing puts the scan state back to no baseline and no scan. It drops the baseline
            // carried into the run and resets all tracked scan parameters, but raises neither the
            // scan check flag nor the calibration check flag.
            ControllerCheckScan.FoundProgramRecentScanBaseline = false;
            ControllerCheckScan.FoundProgramRecentClearBaseline = true;
            ControllerCheckScan.FoundProgramRecentScan = false;
            ControllerCheckScan.FoundThisProgramScanCheckLamps = false;
            ControllerCheckScan.FoundThisProgramScanBaselineCheckLamps = false;
            ControllerCheckScan.FoundBaselineScanAvaliableAndNotReset = false;
            TrackedScanProperties.Reset();
        }
    }

    private void TrackScan(ICommandStep cmdStep)
    {
        if (cmdStep == null)
            return;

        if (cmdStep.Command == m_mainDevice.ModuleScan.CommandScan)
        {

            // Unlike a baseline scan, a scan leaves the baseline flags and the scan parameter
            // snapshot unchanged.
            ControllerCheckScan.FoundProgramRecentScan = true;
            ControllerCheckScan.FoundThisProgramScanCheckLamps = true;
            ControllerCheckScan.FoundChangedParamInfluencingCheckScan = true;
            ControllerCheckScan.FoundChangedParamInfluencingCheckDeviceCalibrated = true;
        }
    }

    #endregion

    #region Checks

    internal void CheckOnPreflightEnd()
    {
        // Manual runs get the lamp checks; non-manual runs get the scan step check instead, so
        // each run gets exactly one of the two.
        if (m_runContext.IsManual)
        {
            CheckLampsConfiguredAndOnAtAutozero();
            CheckLampsIfPropertiesChangedAndFirstAcqOn();
            CheckLampsIfPropertiesChangedAndScanOrScanBaseline();
        }

        if (!m_runContext.IsManual)
        {
            CheckScanSteps();
        }

        // Decides by enabled table entries. Example: entries 0 and 2 enabled gives 2, so
        // multi-mode and max-DCR checks run. With 0 or 1 entries, the single-mode check runs
        // unless the wavelength switch checker already issued an error.
        if (CountChannelsWithAcqOn() > 1)
        {
            CheckMultiModeWavelengthSwitching();
            CheckMaxDcrIfPropertiesChangedAndAnyAcqOn();
        }
        else if (!ControllerCheckWavelengthSwitch.IssuedErrorOnce)
        {
            CheckSingleModeWavelengthSwitching();
        }

        // The DCR, response time and peak width check runs for semantic checks and samples, at
        // most until it has issued its first error.
        if (m_runContext.IsSemanticCheck || m_runContext.IsSample)
        {
            if (!ControllerCheckDcrResponseTime.IssuedErrorOnce)
                CheckDcrResponseTimePeakWidth();
        }

        if (m_runContext.IsSemanticCheck)
        {
            CheckLampsOnAtAutozero();
        }
    }

    internal void CheckOnBatchPreflightEnd()
    {
        // The batch path always runs the lamp, calibration and scan step checks, whatever the run
        // context. It never runs the DCR, response time and peak width check.
        CheckLampsConfiguredAndOnAtAutozero();
        CheckLampsIfPropertiesChangedAndFirstAcqOn();
        CheckLampsIfPropertiesChangedAndScanOrScanBaseline();
        CheckScanDeviceCalibratedIfAnyScanDetected();
        CheckScanSteps();

        if (CountChannelsWithAcqOn() > 1)
        {
            CheckMultiModeWavelengthSwitching();
            // Here the max-DCR check is skipped once it has issued an error, a guard that
            // CheckOnPreflightEnd does not apply.
            if (!m_ControllerCheckMaxDcr.IssuedErrorMaxDcrOnce) CheckMaxDcrIfPropertiesChangedAndAnyAcqOn();
        }
        else if (!ControllerCheckWavelengthSwitch.IssuedErrorOnce)
        {
            CheckSingleModeWavelengthSwitching();
        }
    }

    #endregion

    private void CheckLampsConfiguredAndOnAtAutozero()
    {
        // This wrapper and the ones below pass the current tracked objects and a freshly built
        // message suffix to a checker. They must run after tracking so the checkers see the final
        // state.
        ControllerCheckAnyLampOnAtAutozero.CheckLampsConfiguredAndOnAtAutozero(TrackedProperties, GetErrorMessageTail());
    }

    private void CheckLampsOnAtAutozero()
    {
        // Called by CheckOnPreflightEnd only for semantic checks.
        ControllerCheckAnyLampOnAtAutozero.CheckLampsOnAtAutozero(TrackedProperties, GetErrorMessageTail());
    }


    private void CheckLampsIfPropertiesChangedAndFirstAcqOn()
    {
        ControllerCheckLamps.CheckLampsIfPropertiesChangedAndFirstAcqOn(TrackedProperties, GetErrorMessageTail());
    }

    internal void CheckLampsIfPropertiesChangedAndScanOrScanBaseline()
    {
        // Needs both tracked objects, because the lamp evaluation depends on the scan parameters
        // as well as the lamp states.
        ControllerCheckScan.CheckLampsIfPropertiesChangedAndScanOrScanBaseline(TrackedProperties, TrackedScanProperties, GetErrorMessageTail());
    }

    internal void CheckLamps()
    {
        // Not called by either check entry point.
        ControllerCheckLamps.CheckLamps(TrackedProperties, GetErrorMessageTail());
    }


    private void CheckDcrResponseTimePeakWidth()
    {
        ControllerCheckDcrResponseTime.CheckDcrResponseTimePeakWidth(TrackedProperties, GetErrorMessageTail());
    }

    private void CheckMaxDcrIfPropertiesChangedAndAnyAcqOn()
    {
        // Also passes the run context, so the checker can tell manual, batch and sample runs
        // apart.
        ControllerCheckMaxDcr.CheckMaxDcrIfPropertiesChangedAndAnyAcqOn(TrackedProperties, GetErrorMessageTail(), m_runContext);
    }


    internal int CountChannelsWithAcqOn()
    {
        var result = 0;
        // Counts table entries, not channel kinds: an entry is counted once when IsEnabled is
        // true, whichever of its flags caused that.
        foreach (var ch in TrackedProperties.WavelengthsTable)
        {
            if (ch.IsEnabled)
                result++;
        }
        return result;
    }

    private void CheckMultiModeWavelengthSwitching()
    {
        ControllerCheckWavelengthSwitch.CheckMultiModeWavelengthSwitching(TrackedProperties, GetErrorMessageTail());
    }

    private void CheckSingleModeWavelengthSwitching()
    {
        ControllerCheckWavelengthSwitch.CheckSingleModeWavelengthSwitching(TrackedProperties, GetErrorMessageTail());
    }

    internal void CheckScanSteps()
    {
        // The only check that receives the batch flag fixed in the constructor.
        ControllerCheckScan.CheckScanSteps(TrackedProperties, TrackedScanProperties, GetErrorMessageTail(),m_runContext, m_IsBatchCheck);
    }

    internal void CheckScanDeviceCalibratedIfAnyScanDetected()
    {
        // Called by CheckOnBatchPreflightEnd; CheckOnPreflightEnd does not call it.
        ControllerCheckScan.CheckScanDeviceCalibratedIfAnyScanDetected(TrackedProperties, TrackedScanProperties, GetErrorMessageTail(), m_runContext);
    }

    internal void CheckCommandsToBlockDuringAcquisition()
    {
        // Reads the flags raised by the lamp intensity, calibration and validation trackers.
        ControllerCheckCommandsToBlockDuringAcquisition.CheckCommandsToBlockDuringAcquisition(TrackedProperties, GetErrorMessageTail());
    }
    internal bool FoundFirstAcqOn
    {
        // True as soon as any of the four checkers has the flag. Setting the property writes the
        // same value to all four.
        get { return ControllerCheckLamps.FoundFirstAcqOn || ControllerCheckMaxDcr.FoundFirstAcqOn || ControllerCheckWavelengthSwitch.FoundFirstAcqOn || ControllerCheckDcrResponseTime.FoundFirstAcqOn; }
        set
        {
            ControllerCheckDcrResponseTime.FoundFirstAcqOn = value;
            ControllerCheckLamps.FoundFirstAcqOn = value;
            ControllerCheckMaxDcr.FoundFirstAcqOn = value;
            ControllerCheckWavelengthSwitch.FoundFirstAcqOn = value;
        }
    }

    private string GetErrorMessageTail()
    {
        var s = string.Empty;
        // Both parts are required. Example: a sequence name with sample number -1, or sample 3
        // with an empty name, yields an empty suffix. Otherwise the sample number and sequence
        // name are the first and second format arguments.
        if (!string.IsNullOrEmpty(m_sequenceName) && m_sampleNumber != -1)
            s += string.Format(CultureInfo.CurrentCulture, Resources.Err_Extension_InjectionIndex_Sequence, m_sampleNumber, m_sequenceName);
        return s;
    }
}
