/*
 * Turns one injection's workbook channel data into signals, spectral fields and imported peak
 * results, and builds processing methods from workbook method entries. CreateChannels reads each
 * channel, opens its raw data, wraps 2D data as a signal handed to CreatePeaks, and appends 3D
 * spectra to a spectral field attached to the injection. CreatePeaks fills one chromatogram result
 * set with baselines, peaks, groups and calibration references, then commits it.
 * CreateProcessingMethods pairs each injection's integration and calibration method names and
 * shares one processing method per combined name. Shared state includes m_firstRunTime,
 * m_ChannelNumberNames and m_MethodDataItems.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Schema;
using System.Xml.XPath;

using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;
using Mivotor.Torrerix.DataPointTransformations;
using Mivotor.Torrerix.RawData;
using Mivotor.Torrerix.RawData.Fluorescence;
using Mivotor.Torrerix.RawData.LightScatteringMultiAngle;
using Mivotor.Torrerix.RawData.PDA;
using Mivotor.Torrerix.RawData.Vwd;
using Mivotor.DataInterfaces;
using Mivotor.PhysicalUnits;
using Mivotor.PhysicalUnits.Unit;

using Brimerel.DataImport.AtlasImportPlugin.RawData;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.ImportFramework.ImportedResultsFramework;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReader;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetMgr;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;

using Brimerel.DataImport.AtlasImportPlugin.Properties;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    internal sealed partial class AtlasWorkbookConverter
    {
        /// <summary>
        /// A failure in one channel is reported as a non-fatal import event and the loop moves on
        /// to the next channel; the finally block clears that channel's peak result and raw data
        /// entries whether it succeeded, was skipped or threw.
        /// </summary>
        private void CreateChannels(IInjection injection, InjectionData injectionData, IInjectionImport injectionResults)
        {

            // The injection time is taken only once per call, from the first iif entry with a
            // non-zero acquisition time across all channels; later entries never overwrite it.
            bool injectionTimeSet = false;

            // Runs before any channel is read, so virtual channels already carry their base
            // channel's provider number when cfsChannelData is passed on below.
            SanityCheckVirtualChannels(injectionData);

            foreach (ChannelData channelData in injectionData.ChannelDataEntries)
            {

                try
                {

                    cfs_channel_data cfsChannelData = channelData.ChannelEntries;

                    // Records a name for this channel number in m_ChannelNumberNames; if the
                    // number is already known, the earlier name is kept.
                    CheckAddChannelNumberName(cfsChannelData);

                    // A channel whose reader helper is not a ReadChannelData is skipped without an
                    // event, but its entries are still cleared in the finally block.
                    ReadChannelData reader = channelData.ReaderHelper as ReadChannelData;

                    if (reader == null)
                    {
                        continue;
                    }

                    try
                    {
                        // A FormatException is reported as non-fatal and only this channel is
                        // skipped; any other exception escapes to the outer catch.
                        reader.ReadAllData();
                    }
                    catch (FormatException x)
                    {
                        ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(x, false));
                        continue;
                    }

                    foreach (WorkbookRawData rawData in reader.CD.RawDataEntries)
                    {

                        // A null raw data entry is reported as an unsupported format, and the
                        // remaining entries of the channel are still processed.
                        if (rawData == null)
                        {
                            ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(new FormatException(Resources.RawDataFormatNotSupported), false));
                            continue;
                        }

                        foreach (cfs_iif_data iifMeta in rawData.IifEntries)
                        {

                            // An acquisition time of zero is treated as unset and skipped.
                            if (!injectionTimeSet && iifMeta.AcquisitionTime != 0)
                            {
                                UnixDateTime acqDateTime = (UnixDateTime)iifMeta.AcquisitionTime;
                                injection.InjectTime.Value = acqDateTime.DateTime;
                                injectionTimeSet = true;
                            }

                            // Because m_firstRunTime is a field that is set only while it is still
                            // zero, the first non-zero run time seen is kept for all later
                            // channels and later calls.
                            if (m_firstRunTime == 0 && iifMeta.RunTime != 0)
                                m_firstRunTime = iifMeta.RunTime;

                            cfs_inj_data injDataEntries = injectionData.InjEntries;

                            // The raw file is located from the workbook folder, sample number,
                            // sample injection number, channel and iif entry; when this returns
                            // false, the iif entry adds nothing, and either output may be null on
                            // success.
                            if (RawHelper.TryOpenRawDataFile(m_DataId.WorkbookFolder, injDataEntries.sam_no, injDataEntries.sam_inj_no, cfsChannelData, iifMeta, out var raw2DData, out var raw3D))
                            {
                                if (raw2DData != null)
                                {
                                
                                    // The as cast yields null if the metadata is of another type;
                                    // that null is passed on to the reader as is.
                                    SignalMetadata signalMetadata = raw2DData.GetMetadata(channelData, iifMeta) as SignalMetadata;

                                    DataPointList dataPointList = new DataPointList(raw2DData);
                                    
                                    // The same dataPointList is passed to CreatePeaks so that peak
                                    // and baseline boundaries snap to the samples of this signal.
                                    ISignal signal = new Signal(new NativeSignalReader(dataPointList, signalMetadata), injection);

                                    // CreatePeaks returns at once unless the reader holds exactly
                                    // one peak results entry, so a signal can exist without any
                                    // result set.
                                    CreatePeaks(reader, signal, dataPointList, cfsChannelData.channel_no, injectionResults);

                                }

                                if (raw3D != null)
                                {

                                    SpectralFieldMetadata spectralMetadata = raw3D.GetMetadata(channelData);

                                    // The spectral field is written with the common minimum type
                                    // version.
                                    var version = DataItem.CommonMinimumTypeVersion;

                                    SpectralFieldWriter spectralFieldWriter = new SpectralFieldWriter(spectralMetadata, version, null);

                                    // Spectra are appended in the order the 3D data enumerates
                                    // them, each with its own spectrum metadata.
                                    foreach (Raw2DBase spectrum in raw3D)
                                    {
                                        DataPointList dataPoints = new DataPointList(spectrum);

                                        SpectrumMetadata smdSpectrum = spectrum.GetMetadata() as SpectrumMetadata;

                                        spectralFieldWriter.AppendSpectrum(dataPoints, smdSpectrum);

                                    }

                                    new SpectralField(spectralFieldWriter, injection);

                                }

                            }

                        }
                    }

                    reader.Cleanup();

                }
                catch (Exception x)
                {
                    ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(x, false));
                }
                finally
                {
                    // Runs after success and after failure alike, so channel data from this
                    // injection is not held after the loop.
                    channelData.PeakResultsDataEntries = null;
                    channelData.RawDataEntries = null;
                }
            }
        }

        /// <summary>
        /// A channel whose base_channel differs from its channel_no counts as virtual and takes the
        /// provider_no of the first entry whose channel_no equals that base. For example, channel 5
        /// with base 2, where channel 2 has provider 7, ends with provider 7. If no entry matches,
        /// FirstOrDefault gives the provider type's default value.
        /// </summary>
        private void SanityCheckVirtualChannels(InjectionData injectionData)
        {
            // In some cases, e.g. MSD detector, the virtual channels might not have a correct provider set. Take the provider from the base channel in such cases
            foreach (ChannelData channelData in injectionData.ChannelDataEntries)
            {
                if ((channelData.ChannelEntries.base_channel != channelData.ChannelEntries.channel_no)) 
                {
                    var providerNumber = injectionData.ChannelDataEntries
                        .Where(entry => entry.ChannelEntries.channel_no == channelData.ChannelEntries.base_channel)
                        .Select(entry => entry.ChannelEntries.provider_no)
                        .FirstOrDefault();

                    channelData.ChannelEntries.provider_no = providerNumber;
                }
            }
        }

        /// <summary>
        /// Converts a time into the sample with the nearest X in the list; callers then replace
        /// that point's Y with a baseline value from the workbook.
        /// </summary>
        private Mivotor.Torrerix.RawData.DataPoint GetNearestDataPoint(DataPointList dataPointList, double xTime)
        {
            int index = DataPointListUtilities.IndexOfNearestPointAlongX(dataPointList, xTime);
            return dataPointList[index];
        }

        private void CreatePeaks(ReadChannelData reader, ISignal signal, DataPointList dataPointList, int channelNo, IInjectionImport injectionResults)
        {

            // Zero peak result entries or more than one produce no chromatogram result set at all.
            if (reader.CD.PeakResultsDataEntries == null || reader.CD.PeakResultsDataEntries.Length != 1)
            {
                return;
            }

            PeakResultsData peakData = reader.CD.PeakResultsDataEntries[0];

            // The result set is tagged "ATLAS" and bound to the signal's chromatogram; the using
            // block disposes it even when Commit throws.
            using (IChromatogramImport chromatogramImport = injectionResults.CreateChromatogramResultSet(signal.Chromatogram, "ATLAS"))
            {

                // Maps peak and group names to calibration references; names missing from it get a
                // null reference below.
                Dictionary<string,string> calibrationReferenceChanged = AddChromCalibrationCurveResults(reader, chromatogramImport, signal, channelNo);

                IAdditionalValueMetaDataCollection additionalValueMetaData = chromatogramImport.AdditionalValueMetaData;

                // Metadata definitions are registered before any peak is created so that peaks can
                // attach additional values under them.
                AddPeakTableMetadata(additionalValueMetaData);

                AddCalibrationTableMetadata(additionalValueMetaData);

                AddLibrarySearchResultMetadata(additionalValueMetaData);

                foreach (cfs_pkg_data cfsPeakGroup in peakData.PkgEntries)
                {
                    // Adds one baseline entry per peak group, built on this signal's data points.
                    AddBaselineEntry(dataPointList, chromatogramImport, peakData, cfsPeakGroup);
                }

                // Sum over all peaks of this result set, used as the denominator of the relative
                // area percentages below.
                var totalArea = peakData.PkEntries.Sum(peak => peak.area);
                foreach (cfs_pk_data peakEntry in peakData.PkEntries)
                {

                    // Workbook boundaries are in seconds and the list is in minutes, so 90 s
                    // becomes 1.5 min before snapping to the nearest sample; Y is then replaced by
                    // the workbook's baseline value at that edge.
                    DataPoint leftParam = GetNearestDataPoint(dataPointList, DoubleExtensions.FromSecondsToMinutes(peakEntry.pk_left_x));
                    leftParam.Y = (peakEntry.base_left_y);
                    DataPoint rightParam = GetNearestDataPoint(dataPointList, DoubleExtensions.FromSecondsToMinutes(peakEntry.pk_right_x));
                    rightParam.Y = (peakEntry.base_right_y);

                    IImportedPeakDescription importedPeakDescription = chromatogramImport.CreatePeakDescription(leftParam, rightParam);

                    SetBasicPeakProperties(dataPointList, chromatogramImport, peakEntry, importedPeakDescription, peakData);

                    AddAdditionalPeakProperties(peakEntry, peakData, (IAdditionalValueCollection)importedPeakDescription);

                    // The same percentage is stored under two names; for example, an area of 25
                    // out of a total of 200 gives 12.5 for both.
                    AddNumericAdditionalValue((IAdditionalValueCollection)importedPeakDescription, ImportCategory.Peak, BaseImportSupport.BuildName("rel_area", "total"), peakEntry.area / totalArea * 100);
                    AddNumericAdditionalValue((IAdditionalValueCollection)importedPeakDescription, ImportCategory.Peak, AreaPc, peakEntry.area / totalArea * 100);

                    AddAdditionalLibrarySearchResults(importedPeakDescription, peakData, peakEntry);

                    // A miss leaves calibrationReference null, which clears the reference for this
                    // peak.
                    calibrationReferenceChanged.TryGetValue(peakEntry.pk_name, out var calibrationReference);
                    importedPeakDescription.CalibrationReference = calibrationReference;

                    chromatogramImport.AddPeak(importedPeakDescription);
                }

                // Groups are added after all peaks; the unidentified group is always added, even
                // when no peak falls into it.
                foreach (cfs_gidg_data group in peakData.GidgEntries)
                {
                    calibrationReferenceChanged.TryGetValue(group.GpName, out var calibrationGroupName);
                    chromatogramImport.AddGroup(group.GpName, calibrationGroupName);
                }

                calibrationReferenceChanged.TryGetValue(UnidentifiedString, out var calibrationGroupNameUnidentified);
                chromatogramImport.AddGroup(UnidentifiedString, calibrationGroupNameUnidentified);

                try
                {
                    // A commit failure is reported as non-fatal rather than rethrown, so the
                    // remaining iif entries and channels still import.
                    chromatogramImport.Commit();
                }
                catch (Exception x)
                {
                    ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(x, false));
                }
            }
        }

        /// <summary>
        /// Both points are placed at the sample nearest to the group's left and right times,
        /// converted from seconds to minutes, with Y taken from the group. Manual edit actions
        /// count as matching when their start or end lies within 0.000001 s of the group's edges,
        /// the action is start or end, and snap is offData.
        /// </summary>
        private void FindBaselineStartEndValues(DataPointList dataPointList, cfs_pkg_data peakGroup, IEnumerable<cfs_ppa3_data> ppaActions, out Mivotor.Torrerix.RawData.DataPoint endPoint, out Mivotor.Torrerix.RawData.DataPoint startPoint)
        {
            startPoint = GetNearestDataPoint(dataPointList, DoubleExtensions.FromSecondsToMinutes(peakGroup.gp_left_x));
            startPoint.Y = (peakGroup.gp_left_y);

            endPoint = GetNearestDataPoint(dataPointList, DoubleExtensions.FromSecondsToMinutes(peakGroup.gp_right_x));
            endPoint.Y = (peakGroup.gp_right_y);
            // consider manual edited integration actions to set the y values
            if (ppaActions.Where(suppa3Entry =>
                (Math.Abs(suppa3Entry.start_x - peakGroup.gp_left_x) < 0.000001 || Math.Abs(suppa3Entry.end_x - peakGroup.gp_right_x) < 0.000001)
                    &&
                    (suppa3Entry.act == ManualEditAction.start || suppa3Entry.act == ManualEditAction.end)
                    &&
                    suppa3Entry.snap_to_data == SnapToData.offData)
                .ToArray().Any())
            {
                startPoint.Y = (peakGroup.gp_left_y);
                endPoint.Y = peakGroup.gp_right_y;
            }
        }

        /// <summary>
        /// Injections that lack an integration or a calibration method name are left without a
        /// processing method. The dictionary is local to this call, so injections with the same
        /// combined name share one processing method object.
        /// </summary>
        private void CreateProcessingMethods()
        {
            IInjectionList injections = m_Sequence.Injections;
            IDictionary<string, IProcessingMethod> processingMethods = new Dictionary<string, IProcessingMethod>();
            foreach (IInjection injection in injections)
            {
                string calibrationMethodName;
                string integrationMethodName;
                if (m_CalibrationMethodNames.TryGetValue(injection, out calibrationMethodName) &&
                    m_IntegrationMethodNames.TryGetValue(injection, out integrationMethodName))
                {
                    string processingMethodName = string.Format(CultureInfo.InvariantCulture, ProcessingMethodNameFormat, integrationMethodName, calibrationMethodName);

                    IProcessingMethod processingMethod;
                    // CreateProcessingMethod can return null when no method data matches; that
                    // null is cached and assigned to every injection with this name.
                    if (!processingMethods.TryGetValue(processingMethodName, out processingMethod))
                    {
                        processingMethod = CreateProcessingMethod(processingMethodName, integrationMethodName, calibrationMethodName);
                        processingMethods.Add(processingMethodName, processingMethod);
                    }
                    injection.ProcessingMethod = processingMethod;
                }
            }
        }

        /// <summary>
        /// A method name qualifies only when the separator splits it into exactly two non-empty
        /// parts and the first part starts with AliasPrefix. Every occurrence of the prefix is
        /// removed from that part, and the rest must equal the processing method name exactly
        /// (case-sensitive). The first qualifying entry wins.
        /// </summary>
        private IProcessingMethod CreateProcessingMethod(string processingMethodName, string integrationMethodName, string calibrationMethodName)
        {

            MethodData methodData = m_Workbook.MethodDataEntries
                .Select(method => new { method, methodName = method.MethodName })
                .Select(c => new { c, methodNameParts = c.methodName.Split(new[] { MethodNameSeparator }, StringSplitOptions.RemoveEmptyEntries) })
                .Where(c => c.methodNameParts.Length == 2)
                .Where(c => c.methodNameParts[0].StartsWith(AliasPrefix, StringComparison.InvariantCulture))
                .Select(c => new { c, alias = c.methodNameParts[0].Replace(AliasPrefix, string.Empty) })
                .Where(c => c.alias.Equals(processingMethodName))
                .Select(c => c.c.c.method)
                .FirstOrDefault();

            // Stays null when no method data matches, and is returned as null.
            IProcessingMethod processingMethod = null;

            if (methodData != null)
            {

                // The name is sanitised for a processing method item before use, so the stored
                // name can differ from processingMethodName.
                processingMethod = new ProcessingMethod(DataItemArgumentTester.SanitiseItemName(processingMethodName, ItemTypeId.ProcessingMethod, Resources.AtlasImportPlugin_NameSeparator), m_Sequence);

                processingMethod.Title.Value = string.Format(CultureInfo.InvariantCulture, Resources.ProcessingMethodComment, integrationMethodName, calibrationMethodName);

                // Method channels are registered by number so that names exist for channels that
                // no injection data has mentioned.
                CheckAddChannelNumberNames(methodData);

                foreach (cfs_std_data std in methodData.StdEntries)
                {
                    string normalisationReference = std.std_id;
                    // Each standard id serves as both the key and the name of a concentration
                    // level.
                    processingMethod.Components.ConcentrationLevelCollection.Add(normalisationReference, normalisationReference); 
                }

                // The indexer keeps the method data for this processing method and overwrites any
                // earlier entry for it.
                m_MethodDataItems[processingMethod] = methodData;

                foreach (cfs_gidm_data gidm in methodData.GidmEntries)
                {

                    // Only baseline-type group entries produce settings: a start and an end
                    // group-area setting, each with value 1.0, at the entry's times converted from
                    // seconds to minutes.
                    if (gidm.gp_type == GroupIdentType.baseline)
                    {
                        // Note: For baseline grouping in Atlas, default integration setting will be set

                        ISmartDetectionSetting startDetectionSetting = new SmartDetectionSetting();
                        startDetectionSetting.ParameterName = SmartDetectionParameterName.GroupEventAreaStart;
                        startDetectionSetting.RetentionTime.Value = DoubleExtensions.FromSecondsToMinutes(gidm.start);
                        startDetectionSetting.ParameterValue.Value = 1.0;
                        
                        ISmartDetectionSetting endDetectionSetting = new SmartDetectionSetting();
                        endDetectionSetting.ParameterName = SmartDetectionParameterName.GroupEventAreaEnd;
                        endDetectionSetting.RetentionTime.Value = DoubleExtensions.FromSecondsToMinutes(gidm.end);
                        endDetectionSetting.ParameterValue.Value = 1.0;

                        processingMethod.SmartDetection.SmartDetectionSettings.Add(startDetectionSetting);
                        processingMethod.SmartDetection.SmartDetectionSettings.Add(endDetectionSetting);

                    }

                }

                // Every processing method built from matched method data uses the Agile1 detection
                // algorithm.
                processingMethod.DetectionAlgorithm = DetectionAlgorithmMode.Agile1;

                foreach (cfs_vtic_data vtic in methodData.VticEntries)
                {

                    // Initial detection settings are added first; the time-zero events below are
                    // added only for suppression, negative peaks and positive reject limits.
                    CheckAddInitialDetectionSettings(processingMethod, vtic);

                    int channelNumber = vtic.channel_no;
                    if (vtic.suppress != IntegrationSuppress.none)
                    {
                        AddEvent(processingMethod, channelNumber, 0.0, IntegrationEventType.Suppress, IntegrationEventState.on, 0);
                    }
                    if (vtic.negative)
                    {
                        AddEvent(processingMethod, channelNumber, 0.0, IntegrationEventType.Negative, IntegrationEventState.on, 0);
                    }
                    if (vtic.reject_area > 0.0)
                    {
                        AddEvent(processingMethod, channelNumber, 0.0, IntegrationEventType.RejectArea, IntegrationEventState.on, vtic.reject_area);
                    }
                    if (vtic.reject_hght > 0.0)
                    {
                        AddEvent(processingMethod, channelNumber, 0.0, IntegrationEventType.RejectHeight, IntegrationEventState.on, vtic.reject_hght);
                    }
                    if (vtic.reject_width > 0.0)
                    {
                        AddEvent(processingMethod, channelNumber, 0.0, IntegrationEventType.RejectWidth, IntegrationEventState.on, vtic.reject_width);
                    }
                }

                foreach (cfs_vtie_data vtie in methodData.VtieEntries)
                {
                    // Each timed entry is both checked as a timed detection setting and added as
                    // an event at its own time.
                    CheckAddTimedDetectionSetting(processingMethod, vtie.channel_no, vtie.tie_time, vtie.tie_event, vtie.tie_state, vtie.tie_value);
                    AddEvent(processingMethod, vtie.channel_no, vtie.tie_time, vtie.tie_event, vtie.tie_state, vtie.tie_value);
                }  
            }

            return processingMethod;
        }

        private void CheckAddChannelNumberNames(MethodData methodData)
        {
            foreach (cfs_channel_data channelData in methodData.ChannelEntries)
            {
                CheckAddChannelNumberName(channelData);
            }
        }

        /// <summary>
        /// The first name recorded for a channel number is kept; later channels with the same
        /// number add nothing.
        /// </summary>
        private void CheckAddChannelNumberName(cfs_channel_data cfsChannelData)
        {
            if (!m_ChannelNumberNames.ContainsKey(cfsChannelData.channel_no))
            {
                string channelName = RawHelper.GetChannelName(cfsChannelData);
                m_ChannelNumberNames.Add(cfsChannelData.channel_no, channelName);
            }
        }

        /// <summary>
        /// This function will check all settings to make sure valid detection settings will not be overridden by the default
        /// </summary>
        /// <param name="processingMethod"></param>
        /// <param name="vticData"></param>
        private void CheckAddInitialDetectionSettings(IProcessingMethod processingMethod, cfs_vtic_data vticData)
        {
            int channelNumber = vticData.channel_no;
            // Example: a start threshold of 10 gives a half of 5, so an end threshold of 5 takes
            // the first branch and only the start is added, and only if it is not the default; an
            // end threshold of 4 takes the else branch, which checks both thresholds separately.
            double threshHalf = vticData.start_thresh / 2.0f;
            // Threshold End is set according to the formula: Threshold (Start) / 2 so we just set the start threshold
            if (Math.Abs(vticData.end_thresh - threshHalf) < detectionSettingEqualityTolerance)
            {
                double tValue = vticData.start_thresh;
                if (!IsDefaultDetectionSettingValue(IntegrationEventType.Threshholdstart, tValue))
                {
                    AddDetectionSetting(processingMethod, channelNumber, 0, AtlasDetectionParameterName.Threshholdstart, tValue);
                }
            }
            // But if different then we need to set both
            else
            {
                CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.Threshholdstart, vticData.start_thresh);
                CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.Threshholdend, vticData.end_thresh);
            }

            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.StartTrend, vticData.start_trend);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.EndTrend, vticData.end_trend);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.BunchSize, vticData.bunch_size);
            // Enum values are passed as their integer values and booleans as 1 or 0, so they can
            // be compared against the defaults like numbers.
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.Suppress, (int)vticData.suppress);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.Negative, vticData.negative ? 1 : 0);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.ForceBaseline, vticData.force_base ? 1 : 0);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.SkimTimeslope, vticData.skim_sens);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.ShoulderTimeslope, vticData.shld_sens);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.RejectArea, vticData.reject_area);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.RejectHeight, vticData.reject_hght);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.RejectWidth, vticData.reject_width);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.FitMaxima, (int)vticData.fit_maxima);
            CheckAddInitialDetectionSetting(processingMethod, channelNumber, IntegrationEventType.FitValleys, (int)vticData.fit_valleys);
        }

        /// <summary>
        /// A value is added as a detection setting at time 0 only when it differs from the default
        /// for its parameter type; default values add nothing.
        /// </summary>
        private void CheckAddInitialDetectionSetting(IProcessingMethod processingMethod, int channelNumber, IntegrationEventType paramType, double paramValue)
        {
            if (!IsDefaultDetectionSettingValue(paramType, paramValue))
            {
                AddDetectionSetting(processingMethod, channelNumber, 0, paramType, paramValue);
            }
        }
    }
}
