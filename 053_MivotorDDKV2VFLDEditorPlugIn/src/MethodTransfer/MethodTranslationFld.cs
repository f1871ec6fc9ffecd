/*
 * Adapts an instrument method built against one device's symbol tree so that it fits the target
 * device passed to the constructor. The constructor takes a snapshot of the target's emission and
 * reference channels, relays, inputs and first scan-mode device. GetMatchingDevice uses these
 * snapshots to pair each source device with a target path, either by name suffix or by position.
 * TranslateSymbolUltimate and TranslateSymbolVanquish then rewrite or clear each symbol's target
 * path against the mapped target device. CollectActionsAndMessages walks every step of the edit
 * method once, queues value corrections and default settings in StoredActions, and adds warnings
 * or errors to Messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// method translation for FLD
    /// </summary>
    internal class MethodTranslationFld
    {
        #region member variables

        /// <summary>
        /// Root of the target symbol tree; later lookups for response time, data collection rate,
        /// flow-cell temperature and scan properties all start from it.
        /// </summary>
        private ISymbol m_target;
        /// <summary>
        /// Name of the target root, used as both the first path segment and the name prefix when
        /// building paths such as "T.T_FlowCell" for a target named T.
        /// </summary>
        private readonly string m_targetMainDevice = string.Empty;
        private INumericProperty m_targetScanPmt;
        private INumericProperty m_targetScanFilterWheel;
        /// <summary>
        /// Target emission channels keyed by full path, filled in the constructor;
        /// GetMatchingDevice pairs the i-th source channel with the i-th key as enumerated here.
        /// </summary>
        private readonly Dictionary<String, ISymbol> m_targetEmissionChannels = new Dictionary<string, ISymbol>();
        /// <summary>
        /// Same as the emission map but for channels whose audit level is ReferenceKey; only
        /// GetMatchingDevice reads it by position.
        /// </summary>
        private readonly Dictionary<String, ISymbol> m_targetReferenceChannels = new Dictionary<string, ISymbol>();
        /// <summary>
        /// Paths of target devices that have State, On and Off children, in child order; the source
        /// side is rebuilt with the same filter so the two lists can be matched by index.
        /// </summary>
        private readonly List<string> m_targetRelays = new List<string>();
        /// <summary>
        /// Paths of target devices that have a State child but neither On nor Off; matched by index
        /// in the same way as the relays.
        /// </summary>
        private readonly List<string> m_targetInputs = new List<string>();
        /// <summary>
        /// First target device that has a ScanMode child, or null if the target has none; source
        /// scan devices and AcqOn steps routed to it are handled separately from channels.
        /// </summary>
        private ISymbol m_targetFLFieldDevice;
        /// <summary>
        /// Name shown for the target in the second-PMT downgrade messages, resolved once by
        /// GetCommercialName.
        /// </summary>
        private string m_commercialNameTarget;

        /// <summary>
        /// Name suffixes appended to the main device name to form sub-device names, e.g. a main
        /// device "X" owns "X_FlowCell".
        /// </summary>
        private const string WellnessDevice = "_Wellness";
        private const string FlowCellDevice = "_FlowCell";
        private const string ServiceDevice = "_Service";
        private const string DebugDevice = "_Debug";
        private const string Dot = ".";
        private const string ModelNo = "ModelNo";
        private const string CommercialName = "CommercialName";
        private const string State = "State";
        private const string On = "On";
        private const string Off = "Off";
        private const string AcqOn = "AcqOn";
        private const string ExWavelength = "ExWavelength";
        private const string EmWavelength = "EmWavelength";
        /// <summary>
        /// Full path that GetSourceEmissionChannels compares against; any step on this path marks
        /// every source channel as acquired.
        /// </summary>
        private const string SystemAcqOn = "System.AcqOn";
        private const string FilterWheel = "FilterWheel";
        private const string Pmt = "PMT";
        /// <summary>
        /// Includes the ".Nominal" segment because it is compared with the path left after the
        /// device prefix is stripped, not with a bare symbol name.
        /// </summary>
        private const string DataCollectionRate = "Data_Collection_Rate.Nominal";
        private const string ResponseTime = "ResponseTime";
        private const string MultiChannelPerformance = "MultiChannelPerformance";
        private const string ScanFilterWheel = "ScanFilterWheel";
        private const string ScanPmt = "ScanPMT";
        private const string ScanEmission = "ScanEmission";
        private const string ScanExcitation = "ScanExcitation";
        private const string ScanSynchronous = "ScanSynchronous";
        private const string ScanStartExWavelength = "ScanStartExWavelength";
        private const string ScanEndExWavelength = "ScanEndExWavelength";
        private const string ScanStartEmWavelength = "ScanStartEmWavelength";
        private const string ScanEndEmWavelength = "ScanEndEmWavelength";
        private const string Scanmode = "ScanMode";
        /// <summary>
        /// Like DataCollectionRate, this constant holds the remaining path after the device prefix,
        /// so it matches only the Nominal child.
        /// </summary>
        private const string Temperature = "Temperature.Nominal";
        private const string TempCtrl = "TempCtrl";
        private const string AlarmOff = "AlarmOff";
        private const string MuteAlarm = "MuteAlarm";
        private const string ClearDisplayError = "ClearDisplayError";
        private const string Standby = "Standby";
        private const string Calibrate = "Calibrate";
        private const string Initialize = "Initialize";
        private const string Brightness = "Brightness";
        private const string PmtSwitchoverWavelength = "PmtSwitchoverWavelength";


        /// <summary>
        /// Inclusive bounds for the product of data collection rate and response time;
        /// CheckAndResolveDcrRtConstraints adapts the response time when the product falls outside
        /// 2..20.
        /// </summary>
        private const int MinLimitDcrRT = 2;
        private const int MaxLimitDcrRT = 20;
        #endregion member variables

        #region construction

        /// <summary>
        /// Reads the target only here, so the snapshots reflect its children at construction time;
        /// any later change to the target tree is not picked up.
        /// </summary>
        internal MethodTranslationFld(ISymbol target)
        {
            m_target = target;
            m_targetMainDevice = target.Name;
            m_commercialNameTarget = GetCommercialName(target);
            m_targetScanFilterWheel = target.Child(ScanFilterWheel) as INumericProperty;
            m_targetScanPmt = target.Child(ScanPmt) as INumericProperty;

            // The query is copied into a List before enumerating, so the filter runs once against
            // the current children and the dictionary is not filled from a lazy sequence.
            foreach (var channel in new List<ISymbol>(target.Children.Where(
                s => s is IChannel && s.Child(ExWavelength) != null && s.Child(EmWavelength) != null &&
                     s.AuditLevel == AuditLevel.ValueKey)))
            {
                // Keyed by path, so a second child with the same path overwrites the first rather
                // than adding a duplicate.
                m_targetEmissionChannels[channel.Path] = channel;
            }

            foreach (var channel in new List<ISymbol>(target.Children.Where(
                s => s is IChannel && s.Child(ExWavelength) != null && s.Child(EmWavelength) != null &&
                     s.AuditLevel == AuditLevel.ReferenceKey)))
            {
                m_targetReferenceChannels[channel.Path] = channel;
            }

            // The filters for relays and inputs exclude each other by the presence of On and Off;
            // a device with only one of the two belongs to neither list.
            foreach (var relay in new List<ISymbol>(target.Children.Where(
                s => s is IDevice && s.Child(State) != null && s.Child(On) != null && s.Child(Off) != null)))
            {
                m_targetRelays.Add(relay.Path);
            }

            foreach (var input in new List<ISymbol>(target.Children.Where(
                s => s is IDevice && s.Child(State) != null && s.Child(On) == null && s.Child(Off) == null)))
            {
                m_targetInputs.Add(input.Path);
            }

            // Only the first matching device is kept; any further scan-mode devices on the target
            // are ignored.
            List<ISymbol> fldDevices = new List<ISymbol>(target.Children.Where(
                s => s is IDevice && s.Child(Scanmode) != null));
            if (fldDevices.Count > 0)
            {
                m_targetFLFieldDevice = fldDevices[0];
            }
        }

        #endregion construction

        #region internal methods
        /// <summary>
        /// Resolves a source device to a target device path and returns an empty string when
        /// nothing matches. The checks run in a fixed order: the main device itself, then the fixed
        /// suffix sub-devices, the scan device, emission channels, reference channels, inputs,
        /// relays, and finally the Debug prefix. The first match wins. Positional matches fail when
        /// the source index reaches past the target list.
        /// </summary>
        internal string GetMatchingDevice(ISymbol source, IEditMethod editMethod)
        {
            ISymbol sourceMainDevice = MethodTranslationHelper.GetMainDevice(source);

            if (source != null && sourceMainDevice != null)
            {
                // Reference comparison: only the main device object itself maps to the bare target
                // name.
                if (source == sourceMainDevice)
                {
                    return m_targetMainDevice;
                }

                // Example: with source main "S" and target "T", source "S_FlowCell" becomes
                // "T.T_FlowCell"; Wellness and Service follow the same pattern.
                if (source.Name == sourceMainDevice.Name + FlowCellDevice)
                {
                    return m_targetMainDevice + Dot + m_targetMainDevice + FlowCellDevice;
                }

                if (source.Name == sourceMainDevice.Name + WellnessDevice)
                {
                    return m_targetMainDevice + Dot + m_targetMainDevice + WellnessDevice;
                }

                if (source.Name == sourceMainDevice.Name + ServiceDevice)
                {
                    return m_targetMainDevice + Dot + m_targetMainDevice + ServiceDevice;
                }

                // The source side is rebuilt with the same filter the constructor used for the
                // target, so the first scan-mode device on each side correspond.
                List<ISymbol> flDevices = new List<ISymbol>(sourceMainDevice.Children.Where(
                    s => s is IDevice && s.Child(Scanmode) != null));
                if (flDevices.Count > 0 && source.Name == flDevices[0].Name)
                {
                    // A matching source scan device yields an empty path when the target has no
                    // scan-mode device.
                    return m_targetFLFieldDevice != null ? m_targetFLFieldDevice.Path : string.Empty;
                }

                // The source list may already be reduced to acquired channels when the source has
                // more channels than the target, so index i refers to that reduced list.
                List<Channel> emissionChannels = GetSourceEmissionChannels(sourceMainDevice, editMethod, false);
                for (int i = 0; i < emissionChannels.Count; i++)
                {
                    if (emissionChannels[i].Name == source.Name && i < m_targetEmissionChannels.Count)
                    {
                        return m_targetEmissionChannels.Keys.ElementAt(i);
                    }
                }

                // Passes true to collect ReferenceKey channels; the trimming inside still compares
                // against the target's emission channel count.
                List<Channel> referenceChannel = GetSourceEmissionChannels(sourceMainDevice, editMethod, true);
                for (int i = 0; i < referenceChannel.Count; i++)
                {
                    if (referenceChannel[i].Name == source.Name && i < m_targetReferenceChannels.Count)
                    {
                        return m_targetReferenceChannels.Keys.ElementAt(i);
                    }
                }

                List<ISymbol> inputs = new List<ISymbol>(sourceMainDevice.Children.Where(s => s is IDevice && s.Child(State) != null && s.Child(On) == null && s.Child(Off) == null));
                for (int i = 0; i < inputs.Count; i++)
                {
                    if (inputs[i].Name == source.Name && i < m_targetInputs.Count)
                    {
                        return m_targetInputs[i];
                    }
                }

                List<ISymbol> relays = new List<ISymbol>(sourceMainDevice.Children.Where(s => s is IDevice && s.Child(State) != null && s.Child(On) != null && s.Child(Off) != null));
                for (int i = 0; i < relays.Count; i++)
                {
                    if (relays[i].Name == source.Name && i < m_targetRelays.Count)
                    {
                        return m_targetRelays[i];
                    }
                }

                // Debug devices keep whatever follows the prefix; source "S_DebugPump" maps to
                // "T.T_DebugPump".
                if (source.Name.StartsWith(sourceMainDevice.Name + DebugDevice))
                {
                    string sourceSubDeviceName = source.Name.Replace(sourceMainDevice.Name + DebugDevice, string.Empty);
                    return m_targetMainDevice + Dot + m_targetMainDevice + DebugDevice + sourceSubDeviceName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets args.TargetSymbolPath for one source symbol when the mapped target device exists,
        /// and leaves it untouched otherwise. Some properties are redirected to a renamed target
        /// property, some are cleared, and the rest keep the path already in args unless the target
        /// lacks the property or holds it at SystemKey audit level.
        /// </summary>
        internal void TranslateSymbolUltimate(TranslateSymbolEventArgs args)
        {
            ISymbol targetSubDevice = MethodTranslationHelper.GetSubDevice(m_target, args.MappedTargetDevicePath);

            if (targetSubDevice != null)
            {
                // A property on a channel belongs to the channel's parent device, so for channel
                // properties the prefix is taken from the grandparent.
                ISymbol sourceMainDevice = args.SourceSymbol.Parent.Type == SymbolType.Channel ? args.SourceSymbol.Parent.Parent : args.SourceSymbol.Parent;
                Regex re = new Regex("^" + sourceMainDevice.Path + Dot);
                // Strips the owning device's path and the following separator once. For
                // "S.AlarmOff" this leaves "AlarmOff". A channel property such as "S.Ch1.AcqOn"
                // leaves "Ch1.AcqOn", which only reaches the default branch.
                string targetPropertyName = re.Replace(args.SourceSymbol.Path, "", 1);
                switch (targetPropertyName)
                {
                    // Both alarm-related commands collapse onto the single MuteAlarm property of
                    // the mapped target device.
                    case AlarmOff:
                    case ClearDisplayError:
                        args.TargetSymbolPath = args.MappedTargetDevicePath + Dot + MuteAlarm;
                        break;
                    // These properties always get an empty target path, whether or not the target
                    // has a child with that name.
                    case Standby:
                    case PmtSwitchoverWavelength:
                    case Brightness:
                        args.TargetSymbolPath = string.Empty;
                        break;
                    // Calibrate is renamed to Initialize on the mapped target device.
                    case Calibrate:
                        args.TargetSymbolPath = args.MappedTargetDevicePath + Dot + Initialize;
                        break;
                    default:
                        ISymbol childSymbol = targetSubDevice.Child(targetPropertyName);
                        if (childSymbol == null)
                        {
                            args.TargetSymbolPath = string.Empty;
                            return;
                        }
                        // A target child at SystemKey audit level is treated like a missing one
                        // and also gets an empty path.
                        if (childSymbol.AuditLevel == AuditLevel.SystemKey)
                        {
                            args.TargetSymbolPath = string.Empty;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Plainer variant of TranslateSymbolUltimate: it renames nothing and only clears the
        /// target path when the mapped target device has no child with the stripped property name.
        /// </summary>
        internal void TranslateSymbolVanquish(TranslateSymbolEventArgs args)
        {
            ISymbol targetSubDevice = MethodTranslationHelper.GetSubDevice(m_target, args.MappedTargetDevicePath);

            if (targetSubDevice != null)
            {
                ISymbol sourceMainDevice = args.SourceSymbol.Parent.Type == SymbolType.Channel ? args.SourceSymbol.Parent.Parent : args.SourceSymbol.Parent;
                Regex re = new Regex("^" + sourceMainDevice.Path + Dot);
                string targetPropertyName = re.Replace(args.SourceSymbol.Path, "", 1);
                if (targetSubDevice.Child(targetPropertyName) == null)
                {
                    args.TargetSymbolPath = string.Empty;
                }
            }
        }


        /// <summary>
        /// Makes a single pass over all stages, time steps and symbol steps in method order and
        /// considers only steps whose owning main device is e.SourceDevice. It records facts in
        /// local flags, queues corrections immediately, and emits the collected messages only after
        /// the loop. Order matters for the rate and response-time pair, because a response time is
        /// checked against the last data collection rate seen before it.
        /// </summary>
        internal void CollectActionsAndMessages(CollectActionsAndMessagesEventArgs e)
        {
            //check if one of the devices is a Vanquish and no F, if yes there are special scan properties which needs to be ignored in
            // warning/error messages
            bool sourceIsVanquishF = ((ISymbol)e.SourceDevice).Child(ScanFilterWheel) != null;
            // True when the source itself has a ScanPMT property; combined with m_targetScanPmt
            // being null, this identifies a transfer to a target with one PMT.
            bool sourceIsSecondPmt = ((ISymbol)e.SourceDevice).Child(ScanPmt) != null;
            bool hasScanSettings = false;
            bool hasSecondPmt = false;
            bool outOfRange = false;
            string commercialNameSource = GetCommercialName(e.SourceDevice);
            // Counts AcqOn steps, not distinct channels, so two AcqOn steps on one channel add
            // two.
            int nrOfSourceAcqOn = 0;
            int nrOfTargetMatchingAcqOn = 0;
            var multiChannelPerformanceStep = default(ISymbolStep);
            var targetResponseTimeProperty = m_target.Child(ResponseTime) as INumericProperty;
            var targetDataCollectionRateProperty = m_target.Child(DataCollectionRate) as INumericProperty;
            var responseTimeAssignmentStep = default(ISymbolStep);
            bool rtChangeNeededViaLimitedDcr = false;
            bool dcrScalingNeeded = false;
            // Stays null until the first DataCollectionRate step; until then, response-time checks
            // do nothing because they need a rate.
            double? dcr = null;
            foreach (IStage stage in e.EditMethod.Stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                    {
                        if (symbolStep != null && symbolStep.Symbol != null)
                        {
                            var sourceDevice = symbolStep.Symbol.Parent.Type == SymbolType.Channel ? symbolStep.Symbol.Parent.Parent : symbolStep.Symbol.Parent;
                            // The separator is escaped here, so only a literal dot after the
                            // device path is removed.
                            Regex re = new Regex("^" + sourceDevice.Path + "\\.");
                            string targetProperty = re.Replace(symbolStep.Symbol.Path, "", 1);

                            if (MethodTranslationHelper.GetMainDevice(sourceDevice) == e.SourceDevice)
                            {
                                switch (targetProperty)
                                {
                                    case ScanEmission:
                                    case ScanExcitation:
                                    case ScanSynchronous:
                                        hasScanSettings = true;
                                        break;
                                    case ResponseTime:
                                        // Uses the rate seen so far, which is null if the rate
                                        // step comes later in the method; that case is covered by
                                        // the DataCollectionRate branch.
                                        CheckAndResolveDcrRtConstraints(
                                            e, symbolStep, targetResponseTimeProperty, targetDataCollectionRateProperty, dcr, ref rtChangeNeededViaLimitedDcr);
                                        responseTimeAssignmentStep = symbolStep;
                                        break;
                                    case DataCollectionRate:
                                        var lastDcr = dcr;
                                        // Returns the clamped value when the source rate exceeds
                                        // the target maximum, so later response-time checks use
                                        // the rate the target will actually get.
                                        dcr = CalculateLimitedDataCollectionRate(e, symbolStep, targetDataCollectionRateProperty, ref dcrScalingNeeded);

                                        // A response time that came before any rate was not
                                        // checked; it is re-checked only once, when the first rate
                                        // arrives. Example: RT step, DCR step, DCR step triggers
                                        // one re-check at the first DCR only.
                                        if (responseTimeAssignmentStep != null && !lastDcr.HasValue)
                                        {
                                            CheckAndResolveDcrRtConstraints(e, responseTimeAssignmentStep, targetResponseTimeProperty,
                                                targetDataCollectionRateProperty, dcr, ref rtChangeNeededViaLimitedDcr);
                                        }
                                        break;
                                    case Temperature:
                                        // Reads the flow-cell temperature and TempCtrl properties
                                        // of the target, not of the mapped device.
                                        var tempProperty = m_target.Child(m_target.Name + FlowCellDevice).Child(Temperature) as INumericProperty;
                                        var tempCtrlProperty = m_target.Child(m_target.Name + FlowCellDevice).Child(TempCtrl) as INumericProperty;
                                        LimitTemperatureValue(e, symbolStep, tempProperty, tempCtrlProperty);
                                        break;
                                    case AcqOn:
                                        var channelSymbol = symbolStep.Symbol.Parent;
                                        // The channel's default mapping decides whether this
                                        // acquisition goes to the scan device or to an emission
                                        // channel.
                                        var targetPath = e.DeviceNameMapping.DefaultTargetDevicePath(channelSymbol.Path);
                                        if (m_targetFLFieldDevice != null && targetPath == m_targetFLFieldDevice.Path)
                                        {
                                            hasScanSettings = true;
                                        }
                                        else if (targetPath != null && channelSymbol != null &&
                                            channelSymbol.Child(ExWavelength) != null && channelSymbol.AuditLevel == AuditLevel.ValueKey)
                                        {
                                            nrOfSourceAcqOn++;
                                            // A source acquisition counts as matched only when its
                                            // mapped path is one of the cached target emission
                                            // channel paths.
                                            if (m_targetEmissionChannels.ContainsKey(targetPath))
                                            {
                                                InsertDefaultChannelSettingsIfApplicable(e, m_targetEmissionChannels[targetPath],
                                                    sourceIsVanquishF, sourceIsSecondPmt);
                                                nrOfTargetMatchingAcqOn++;
                                            }
                                        }
                                        break;
                                    case ExWavelength:
                                    case EmWavelength:
                                        targetPath = (e.DeviceNameMapping.DefaultTargetDevicePath(symbolStep.Symbol.Parent.Path));
                                        // The wavelength is compared with the same-named property
                                        // on the mapped target channel; with no such channel
                                        // nothing is checked.
                                        if (targetPath != null && m_targetEmissionChannels.ContainsKey(targetPath))
                                        {
                                            outOfRange |= IsAssignmentOutOfRange(symbolStep, m_targetEmissionChannels[targetPath].Child(symbolStep.Symbol.Name) as INumericProperty);
                                        }
                                        break;

                                    case Pmt:
                                        targetPath = (e.DeviceNameMapping.DefaultTargetDevicePath(symbolStep.Symbol.Parent.Path));
                                        // The value is read before the checks; a non-numeric step
                                        // gives null, and null == 2 is false.
                                        double? pmtValue = ExtractDoubleValue(symbolStep);
                                        if (targetPath != null && m_targetEmissionChannels.ContainsKey(targetPath)
                                            && m_targetScanPmt == null)
                                        {
                                            if (pmtValue == 2)
                                            {
                                                //pmt not supported, but no error or warning for e.g. Vanquish F (because we support methods without acquisition settings or partially)
                                                hasSecondPmt = true;
                                            }
                                        }
                                        break;
                                    case ScanStartEmWavelength:
                                    case ScanEndEmWavelength:
                                    case ScanStartExWavelength:
                                    case ScanEndExWavelength:
                                        // Scan wavelength ranges are compared with properties on
                                        // the target root, since these properties are not per
                                        // channel.
                                        outOfRange |= IsAssignmentOutOfRange(symbolStep, m_target.Child(symbolStep.Symbol.Name) as INumericProperty);
                                        break;

                                    case ScanPmt:
                                        if (m_targetScanPmt == null)
                                        {
                                            double? scanPmtValue = ExtractDoubleValue(symbolStep);
                                            // A lifted comparison: a null value is never greater
                                            // than 1, so only numeric values above 1 set the flag.
                                            if (scanPmtValue > 1)
                                            {
                                                //pmt not supported, but no error or warning for e.g. Vanquish F (because we support methods without acquisition settings or partially)
                                                hasSecondPmt = true;
                                            }
                                        }
                                        break;

                                    case MultiChannelPerformance:
                                        // Only the last MultiChannelPerformance step seen is kept
                                        // for later removal.
                                        multiChannelPerformanceStep = symbolStep;
                                        break;

                                }
                            }
                        }
                    }
                }
            }
            // Defaults for the scan filter wheel and scan PMT are queued once after the walk,
            // however many scan steps were found.
            if (hasScanSettings)
            {
                InsertDefaultScanSettingsIfApplicable(e, sourceIsVanquishF, sourceIsSecondPmt);
            }

            // Example: the source acquires on three channels but only one maps to a target
            // emission channel, so 3 > 1 and 1 == 1 trigger the reduction. With two matches, or
            // with none, nothing is reduced.
            if (nrOfSourceAcqOn > 1 && nrOfTargetMatchingAcqOn == 1)
            {
                TransferMultiChannelToSingleChannelMethod(e, multiChannelPerformanceStep);
            }

            // An out-of-range wavelength produces the error only on a transfer from a source with
            // ScanPMT to a target without one; otherwise it adds no message here.
            if (outOfRange)
            {
                if (m_targetScanPmt == null && sourceIsSecondPmt)
                {
                    var errorMsg = string.Format(Properties.Resources.ErrorDowngradeMethodSecondPMT,
                        commercialNameSource, m_commercialNameTarget);
                    e.Messages.AddMessage(AuditLevel.Error, errorMsg);
                }
            }
            else if (hasSecondPmt && m_targetScanPmt == null && sourceIsSecondPmt)
            {
                var warningMsg = string.Format(Properties.Resources.WarningDowngradeMethodSecondPMT, m_commercialNameTarget);
                e.Messages.AddMessage(AuditLevel.Warning, warningMsg);
            }

            if (dcrScalingNeeded)
            {
                e.Messages.AddMessage(AuditLevel.Warning, Properties.Resources.Warn_DataCollectionRate_WillBeAdapted);
            }

            if (rtChangeNeededViaLimitedDcr)
            {
                e.Messages.AddMessage(AuditLevel.Warning, Properties.Resources.Warn_ResponseTime_WillBeAdapted);
            }
        }

        /// <summary>
        /// Lists the source's channels of the requested audit level in child order. When there are
        /// more than the target has emission channels, it marks the channels that have an AcqOn
        /// step, or all of them if a System.AcqOn step exists, and removes unmarked ones from the
        /// end until the counts match. Example: source A,B,C,D with target count 2 and A,C
        /// acquired. D is removed, C is kept, B is removed, leaving A,C.
        /// </summary>
        private List<Channel> GetSourceEmissionChannels(ISymbol sourceMainDevice, IEditMethod editMethod, bool isReference)
        {
            var auditLevelToCompare = isReference ? AuditLevel.ReferenceKey : AuditLevel.ValueKey;

            List<Channel> emissionChannels = new List<Channel>();
            foreach (ISymbol channelSymbol in new List<ISymbol>(sourceMainDevice.Children.Where(s => s is IChannel && s.Child(ExWavelength) != null && s.Child(EmWavelength) != null && s.AuditLevel == auditLevelToCompare)))
            {
                emissionChannels.Add(new Channel(channelSymbol.Name, false));
            }

            // When the source has no more channels than the target, the full list is returned
            // without looking at the method.
            if (emissionChannels.Count > m_targetEmissionChannels.Count)
            {
                foreach (var stage in editMethod.Stages)
                {
                    foreach (var timeStep in stage.TimeSteps)
                    {
                        foreach (var symbolStep in timeStep.SymbolSteps)
                        {
                            if (symbolStep != null && symbolStep.Symbol != null)
                            {
                                foreach (var ch in emissionChannels)
                                {
                                    // Channels are matched by the AcqOn step's parent name only,
                                    // not by full path.
                                    if (
                                        (symbolStep.Symbol.Name == AcqOn &&
                                         symbolStep.Symbol.Parent.Name == ch.Name) ||
                                        symbolStep.Symbol.Path == SystemAcqOn)
                                    {
                                        ch.IsAcquired = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // The loop also stops once the count reaches the target's; if too many channels
                // are acquired it ends at i < 0 with a longer list, and the extra entries find no
                // target index.
                for (int i = emissionChannels.Count - 1;
                    emissionChannels.Count > m_targetEmissionChannels.Count && i >= 0;
                    i--)
                {
                    if (!emissionChannels[i].IsAcquired)
                    {
                        emissionChannels.RemoveAt(i);
                    }

                }

            }
            return emissionChannels;
        }

        /// <summary>
        /// Resolution order: the CommercialName Value on "&lt;root&gt;_Service", then its
        /// OnlineValue, then the root's ModelNo value, which may itself be null, and otherwise an
        /// empty string.
        /// </summary>
        private string GetCommercialName(ISymbol root)
        {
            ISymbol serviceDevice = root.Child(root.Name + ServiceDevice);
            if (serviceDevice != null)
            {
                IStringProperty commercialName = serviceDevice.Child(CommercialName) as IStringProperty;
                if (commercialName != null && commercialName.Value != null)
                {
                    return commercialName.Value;
                }
                if (commercialName != null && commercialName.OnlineValue != null)
                {
                    return commercialName.OnlineValue;
                }
            }
            var modelNo = root.Child(ModelNo) as IStringProperty;
            if (modelNo != null)
            {
                return modelNo.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Temperature assignments can be below/ above the limits of the target device.
        /// This will automatically adapt the targetted value so that it is equal either to the nearest edge of the valid
        /// temperature range or rounds the value to one decimal place.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="step"></param>
        /// <param name="tempProperty"></param>
        /// <param name="tempCtrlProperty"></param>
        private void LimitTemperatureValue(CollectActionsAndMessagesEventArgs e, ISymbolStep step, INumericProperty tempProperty, INumericProperty tempCtrlProperty)
        {
            // A non-numeric step or a missing target temperature property leaves the step
            // unchanged.
            var value = ExtractDoubleValue(step);
            if (value != null && tempProperty != null)
            {
                var valDouble = value.Value;
                // The cast truncates toward zero, so any value between -0.01 and 0.01 (exclusive)
                // gives 0 and is handled as the control-off case.
                var valTimes100 = (int)(valDouble * 100);   // ensures that we can work with a integer value from now on
                // Only the first matching branch acts. A value inside the range with at most one
                // decimal queues nothing.
                if (valDouble > tempProperty.DataType.Range.Maximum)
                {
                    // value is out of range, it will be corrected to the maximum value
                    e.StoredActions.AddPropertyStepAction(step.TimeStep.Stage.Name, step.TimeStep.Time, tempProperty, tempProperty.DataType.Range.Maximum);
                }
                else if (valTimes100 == 0 && tempCtrlProperty != null)
                {
                    //Temperature value 0 °C means Temperature Control off, so we set TempCtrl to Off
                    e.StoredActions.AddPropertyStepAction(step.TimeStep.Stage.Name, step.TimeStep.Time, tempCtrlProperty, (double)0);
                    // Besides setting TempCtrl to 0, the original temperature step is queued for
                    // removal, so the method keeps no 0 °C setpoint.
                    RemoveStepTransaction removeStepAction = new RemoveStepTransaction(step, tempProperty);
                    e.StoredActions.AddAction(removeStepAction);
                }
                else if (valDouble < tempProperty.DataType.Range.Minimum)
                {
                    // out of range check after special case (value == 0), because 0 is out of range but a valid special case
                    e.StoredActions.AddPropertyStepAction(step.TimeStep.Stage.Name, step.TimeStep.Time, tempProperty, tempProperty.DataType.Range.Minimum);
                }
                else if ((valTimes100 % 10) > 0)
                {
                    // round targetted values with a second decimal place to one decimal place, i.e. 53.77 °C -> 53.8 °C
                    e.StoredActions.AddPropertyStepAction(step.TimeStep.Stage.Name, step.TimeStep.Time, tempProperty, Math.Round(valDouble,1));
                }
            }
        }

        /// <summary>
        /// Returns the source rate, clamped to the target maximum when it is above it. In that case
        /// it also queues the corrected assignment and sets the caller's flag. Values below the
        /// minimum are returned unchanged, and a null value or null target returns as is.
        /// </summary>
        private double? CalculateLimitedDataCollectionRate(CollectActionsAndMessagesEventArgs e, ISymbolStep dcrAssignmentStep, INumericProperty dcrTarget, ref bool valueNeedsAdaption)
        {
            var maybeDcr = ExtractDoubleValue(dcrAssignmentStep);

            if (maybeDcr != null && dcrTarget != null && maybeDcr.Value > dcrTarget.DataType.Range.Maximum)
            {
                maybeDcr = dcrTarget.DataType.Range.Maximum;
                e.StoredActions.AddPropertyStepAction(dcrAssignmentStep.TimeStep.Stage.Name, 
                    dcrAssignmentStep.TimeStep.Time, dcrTarget, maybeDcr);
                valueNeedsAdaption = true;
            }
            return maybeDcr;
        }

        /// <summary>
        /// Checks the response time against the given rate and needs all four values to be
        /// non-null. Example: rate 100 and time 0.5 give 50, which is above 20, so a replacement
        /// time is queued. Rate 5 and time 1 give 5, which is within 2..20, so nothing changes.
        /// </summary>
        private void CheckAndResolveDcrRtConstraints(CollectActionsAndMessagesEventArgs e, ISymbolStep step,
            INumericProperty responseTimeTarget, INumericProperty dcrTarget, double? dcr, ref bool valueNeedsAdaption)
        {
            var maybeRt = ExtractDoubleValue(step);
            if (maybeRt != null && dcr != null && responseTimeTarget != null && dcrTarget != null)
            {
                var dcrTimesRt = dcr.Value * maybeRt.Value;
                if (dcrTimesRt < MinLimitDcrRT || dcrTimesRt > MaxLimitDcrRT)
                {
                    // The replacement response time is taken from DcrCalculatorVFLD after
                    // selecting its record by the current rate; the original response time does
                    // not enter that calculation.
                    DcrCalculatorVFLD recordFinder = new DcrCalculatorVFLD(dcrTarget, responseTimeTarget, null, null);
                    recordFinder.SelectRecordByDcr(dcr.Value);
                    var useForAssignment = recordFinder.CalcResponseTime();
                    e.StoredActions.AddPropertyStepAction(step.TimeStep.Stage.Name, step.TimeStep.Time,
                        responseTimeTarget, useForAssignment);
                    valueNeedsAdaption = true;
                }
            }
        }

        /// <summary>
        /// Insert default channel settings in case target supports those and source method doesn't,
        /// e.g. target supports FilterWheels/PMT-Mode and source doesn't, so we assume it was transferred
        /// from another FLD device
        /// </summary>
        /// <param name="e"></param>
        /// <param name="channel"></param>
        /// <param name="isVanquishFSource"></param>
        /// <param name="isSecondPmtSource"></param>
        private void InsertDefaultChannelSettingsIfApplicable(CollectActionsAndMessagesEventArgs e, ISymbol channel, bool isVanquishFSource, bool isSecondPmtSource)
        {
            // use 2nd filter wheel always as default if source isn't  a vanquish F devices
            // (which maybe transferred to the devices with 2 filter wheels)
            INumericProperty filterWheel = channel.Child(FilterWheel) as INumericProperty;
            // The filter wheel default of 2 is skipped when the source has a ScanFilterWheel, so
            // the source's own settings are left alone.
            if (filterWheel != null && !isVanquishFSource)
            {
                e.StoredActions.AddPropertyStepAction(filterWheel, 2);
            }
            // Switching PMT mode in Vanquish is only supported for normal display channel. It is default for ref.
            // channels
            INumericProperty pmt = channel.Child(Pmt) as INumericProperty;
            // The PMT default of 1 is skipped when the source has a ScanPMT.
            if (pmt != null && !isSecondPmtSource)
            {
                e.StoredActions.AddPropertyStepAction(pmt, 1);
            }
        }

        /// <summary>
        /// Scan-level counterpart of the channel defaults, applied to the cached scan filter wheel
        /// and scan PMT on the target root when they exist.
        /// </summary>
        private void InsertDefaultScanSettingsIfApplicable(CollectActionsAndMessagesEventArgs e, bool isSourceVanquishF, bool isSourceSecondPmt)
        {
            if (m_targetScanFilterWheel != null && !isSourceVanquishF)
            {
                e.StoredActions.AddPropertyStepAction(m_targetScanFilterWheel, 2);
            }
            // Switching PMT mode in Vanquish is only supported for normal display channel. It is default for ref.
            // channels
            if (m_targetScanPmt != null && !isSourceSecondPmt)
            {
                e.StoredActions.AddPropertyStepAction(m_targetScanPmt, 1);
            }
        }

        /// <summary>
        /// Always adds the reduction warning, then removes the recorded MultiChannelPerformance
        /// step if both it and the target property exist. It then queues fixed data collection rate
        /// and response time values on the target root.
        /// </summary>
        private void TransferMultiChannelToSingleChannelMethod(CollectActionsAndMessagesEventArgs e, ISymbolStep multiChannelPerformanceStep)
        {
            e.Messages.AddMessage(AuditLevel.Warning, Properties.Resources.InfoReduceMultiChannelToSingleChannel);
            // remove MultiChannelPerformance
            INumericProperty multiChannelPerformanceNominal = m_target.Child(MultiChannelPerformance) as INumericProperty;
            if (multiChannelPerformanceStep != null && multiChannelPerformanceNominal != null)
            {
                RemoveStepTransaction removeStepAction = new RemoveStepTransaction(multiChannelPerformanceStep, multiChannelPerformanceNominal);
                e.StoredActions.AddAction(removeStepAction);
            }
            // switch DCR to Normal-Sinlge channel mode
            INumericProperty dataCollectionRateNominal = m_target.Child(DataCollectionRate) as INumericProperty;
            e.StoredActions.AddPropertyStepAction(dataCollectionRateNominal, 5);
            // switch Response time to Normal-Sinlge channel mode
            INumericProperty responseTimeNominal = m_target.Child(ResponseTime) as INumericProperty;
            e.StoredActions.AddPropertyStepAction(responseTimeNominal, 1);
        }

        /// <summary>
        /// Bounds are inclusive: a value equal to Minimum or Maximum is in range. A non-numeric
        /// step or a missing property counts as in range.
        /// </summary>
        private bool IsAssignmentOutOfRange(ISymbolStep step, INumericProperty property)
        {
            var value = ExtractDoubleValue(step);
            var outOfRange = false;
            if (value != null && property != null)
            {
                if (value.Value > property.DataType.Range.Maximum)
                {
                    // out of range
                    outOfRange = true;
                }
                else if (value.Value < property.DataType.Range.Minimum)
                {
                    // out of range
                    outOfRange = true;
                }
            }
            return outOfRange;
        }


        /// <summary>
        /// Gives the numeric value of a property step and null for any other step kind or
        /// non-numeric value, so callers treat null as nothing to check.
        /// </summary>
        internal static double? ExtractDoubleValue(IStep step)
        {
            var propStep = step as IPropertyStep;
            if (propStep != null)
            {
                var numValue = propStep.SymbolValue as INumericSymbolValue;
                if (numValue != null)
                {
                    return numValue.Value;
                }
            }
            return null;
        }
        #endregion internal methods
    }
}
