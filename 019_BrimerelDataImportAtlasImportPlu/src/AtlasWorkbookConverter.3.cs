using System;
using System.Linq;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Common.DataTypes;
using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;
using Mivotor.ProcessingMethod;
using Brimerel.Informatics.CDS.Processing.AtlasDataReader;
using Brimerel.DataImport.AtlasImportPlugin.Properties;
namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// Converts a Workbook into a processing method.
    /// </summary>
    internal sealed partial class AtlasWorkbookConverter
    {
        /// <summary>
        /// Adds a timed detection setting based on the supplied information.
        /// </summary>
        /// <param name="processingMethod">Method to add the setting to.</param>
        /// <param name="channelNumber">Channel number the detection setting applies to.</param>
        /// <param name="time">Time for the adjusted setting.</param>
        /// <param name="paramType">The setting parameter to adjust.</param>
        /// <param name="paramState">The on/off state the setting.</param>
        /// <param name="paramValue">The value the setting.</param>
        private void CheckAddTimedDetectionSetting(IProcessingMethod processingMethod, int channelNumber, double time, IntegrationEventType paramType, IntegrationEventState paramState, double paramValue)
        {
            // The state-to-number mapping below applies only to integration, manual zero and spike
            // removal events. Every other event type passes its value through unchanged.
            double paramValue1 = paramValue;
            // Integration events become 0 (off), 1 (drop line) or 2 (baseline). Any other state,
            // including on, also becomes 0.
            if (paramType == IntegrationEventType.EVENT_INTEGRATION)
            {
                if (paramState == IntegrationEventState.EVENT_OFF)
                {
                    paramValue1 = 0;
                }
                else if (paramState == IntegrationEventState.EVENT_BASELINE)
                {
                    paramValue1 = 2;
                }
                else if (paramState == IntegrationEventState.EVENT_DROP_LINE)
                {
                    paramValue1 = 1;
                }
                else
                {
                    paramValue1 = 0;
                }
            }
            else if ((paramType == IntegrationEventType.EVENT_MANUAL_ZERO) ||
                     (paramType == IntegrationEventType.EVENT_SPIKE_REMOVAL))
            {
                // Only EVENT_ON gives 1. Every other state, baseline and drop line included, gives
                // 0.
                paramValue1 = paramState == IntegrationEventState.EVENT_ON ? 1 : 0;
            }

            // Types with no detection parameter name are dropped inside AddDetectionSetting
            // without a warning.
            AddDetectionSetting(processingMethod, channelNumber, time, paramType, paramValue1);
        }

        /// <summary>
        /// Determines whether the param value supplied is set to the default value for the suppliedt param type.
        /// </summary>
        /// <param name="paramType">The CDS param type.</param>
        /// <param name="paramValue">The supplied param value.</param>
        /// <returns>True if the supplied param value matches the default value for the supplied param type.</returns>
        private bool IsDefaultDetectionSettingValue(IntegrationEventType paramType, double paramValue)
        {
            double defaultValue = GetDetectionSettingDefaultValue(paramType);
            // The comparison uses a tolerance rather than == so that values read back as doubles
            // still match. For example, 0.2000000001 counts as the 0.2 peak-width default.
            return Math.Abs(paramValue - defaultValue) < detectionSettingEqualityTolerance;
        }

        /// <summary>
        /// Gets the default value of the supplied param type.
        /// </summary>
        /// <param name="paramType">The CDS param type.</param>
        /// <returns>The default value.</returns>
        private double GetDetectionSettingDefaultValue(IntegrationEventType paramType)
        {
            // Types not listed in the switch have a default of 0.
            double defaultValue = 0;

            switch (paramType)
            {
                case IntegrationEventType.EVENT_PEAK_WIDTH:
                    defaultValue = 0.2;
                    break;
                case IntegrationEventType.EVENT_THRSH:
                    defaultValue = 0.1;
                    break;
                case IntegrationEventType.EVENT_MIN_AREA:
                    defaultValue = 2.0;
                    break;
                case IntegrationEventType.EVENT_MIN_HT:
                    defaultValue = 11.0;
                    break;
                case IntegrationEventType.EVENT_MIN_WIDTH:
                    defaultValue = 1.0;
                    break;
            }

            return defaultValue;
        }

        /// <summary>
        /// Adds a detection setting based on the supplied information.
        /// </summary>
        /// <param name="processingMethod">Method to add the setting to.</param>
        /// <param name="channelNumber">Channel number the detection setting applies to.</param>
        /// <param name="retentionTime">Retention time for the detection setting.</param>
        /// <param name="paramType">The setting parameter to adjust.</param>
        /// <param name="paramValue">The value the setting.</param>
        private void AddDetectionSetting(IProcessingMethod processingMethod, int channelNumber, double retentionTime, IntegrationEventType paramType, double paramValue)
        {
            AtlasDetectionParameterName paramName = GetAtlasDetectionParameterName(paramType);
            
            // Event types that map to None are skipped without any warning, so unsupported
            // workbook events never reach the method.
            if (paramName != AtlasDetectionParameterName.None)
            {
                AddDetectionSetting(processingMethod, channelNumber, retentionTime, paramName, paramValue);
            }
        }

        /// <summary>
        /// Adds a detection setting based on the supplied information.
        /// </summary>
        /// <param name="processingMethod">Method to add the setting to.</param>
        /// <param name="channelNumber">Channel number the detection setting applies to.</param>
        /// <param name="retentionTime">Retention time for the detection setting.</param>
        /// <param name="paramName">The setting parameter to adjust.</param>
        /// <param name="paramValue">The value the setting.</param>
        private void AddDetectionSetting(IProcessingMethod processingMethod, int channelNumber, double retentionTime, AtlasDetectionParameterName paramName, double paramValue)
        {
            IAtlasDetectionSetting detectionSetting = processingMethod.AtlasDetection.AtlasDetectionSettings.CreateNew();
            // If CreateNew returns null, nothing is added and no warning is raised.
            if (detectionSetting != null)
            {
                detectionSetting.ParameterName = paramName;
                // Workbook times are in seconds, while the method stores minutes. For example, 90
                // s becomes 1.5.
                detectionSetting.RetentionTime.Value = retentionTime.FromSecondsToMinutes();
                // Only these two parameters carry a time as their value, so only they are
                // converted. Thresholds, areas and heights are kept as they are.
                if ((paramName == AtlasDetectionParameterName.MaxWidth) ||
                    (paramName == AtlasDetectionParameterName.InhibitIntegrationTime))
                {
                    paramValue = paramValue.FromSecondsToMinutes();
                }
                detectionSetting.ParameterValue.Value = paramValue;
                string channelName;
                // An unknown channel number leaves Channel unset instead of failing.
                if (m_ChannelNumberNames.TryGetValue(channelNumber, out channelName))
                {
                    detectionSetting.Channel.Value = channelName;
                }

                // The created setting is added to the collection explicitly once it is filled in.
                processingMethod.AtlasDetection.AtlasDetectionSettings.Add(detectionSetting);
            }
        }

        /// <summary>
        /// Gets the atlas detection parameter name that should be used for the supplied cds integration param type.
        /// </summary>
        /// <param name="paramType">The CDS integration param type.</param>
        /// <returns>An atlas detection parameter.</returns>
        private AtlasDetectionParameterName GetAtlasDetectionParameterName(IntegrationEventType paramType)
        {
            AtlasDetectionParameterName detectionParam = AtlasDetectionParameterName.None;

            // Types not listed here return None, which the callers treat as "do not add".
            // EVENT_INT_BL maps to MaxWidth, so its value is converted from seconds as well.
            switch (paramType)
            {
                case IntegrationEventType.EVENT_PEAK_WIDTH:
                    detectionParam = AtlasDetectionParameterName.Width;
                    break;
                case IntegrationEventType.EVENT_THRSH:
                    detectionParam = AtlasDetectionParameterName.Threshold;
                    break;
                case IntegrationEventType.EVENT_MIN_AREA:
                    detectionParam = AtlasDetectionParameterName.MinArea;
                    break;
                case IntegrationEventType.EVENT_MIN_HT:
                    detectionParam = AtlasDetectionParameterName.MinHeight;
                    break;
                case IntegrationEventType.EVENT_MIN_WIDTH:
                    detectionParam = AtlasDetectionParameterName.MinWidth;
                    break;
                case IntegrationEventType.EVENT_SETT_RA:
                    detectionParam = AtlasDetectionParameterName.MinMinRatio;
                    break;
                case IntegrationEventType.EVENT_SPIKE_REMOVAL:
                    detectionParam = AtlasDetectionParameterName.SpikeRemoval;
                    break;
                case IntegrationEventType.EVENT_NEW_BL_ADJ:
                    detectionParam = AtlasDetectionParameterName.BaseLine;
                    break;
                case IntegrationEventType.EVENT_SET_BL_PERIOD:
                    detectionParam = AtlasDetectionParameterName.BaseLineTime;
                    break;
                case IntegrationEventType.EVENT_INT_BL:
                    detectionParam = AtlasDetectionParameterName.MaxWidth;
                    break;
                case IntegrationEventType.EVENT_INHIBIT_INTEGRATION:
                    detectionParam = AtlasDetectionParameterName.InhibitIntegrationTime;
                    break;
                case IntegrationEventType.EVENT_INTEGRATION:
                    detectionParam = AtlasDetectionParameterName.Integration;
                    break;
                case IntegrationEventType.EVENT_MANUAL_ZERO:
                    detectionParam = AtlasDetectionParameterName.Zero;
                    break;
            }

            return detectionParam;
        }

        /// <summary>
        /// Adds the supplied cds integration event to the smart detection settings.
        /// </summary>
        /// <param name="processingMethod">Method to add the setting to.</param>
        /// <param name="channelNumber">Channel number the event applies to.</param>
        /// <param name="retentionTime">Retention time of the event.</param>
        /// <param name="eventType">The type of the event.</param>
        /// <param name="state">The on/off state of the event, if the relevant parameters are off.</param>
        /// <param name="value">The value of the param.  If the event type allows.</param>
        private void AddEvent(IProcessingMethod processingMethod, int channelNumber, double retentionTime, IntegrationEventType eventType, IntegrationEventState state, double value = 0)
        {
            ISmartDetectionSetting detectionSetting = CreateEvent(retentionTime, eventType, state, value);
            // CreateEvent returns null for unsupported event types, and in that case nothing is
            // added.
            if (detectionSetting != null)
            {
                string channelName;
                if (m_ChannelNumberNames.TryGetValue(channelNumber, out channelName))
                {
                    detectionSetting.Channel.Value = channelName;
                }

                processingMethod.SmartDetection.SmartDetectionSettings.Add(detectionSetting);
            }
        }

        /// <summary>
        /// Creates an ISmartDetectionSetting from the parameters supplied.
        /// </summary>
        /// <param name="retentionTime">The retention time for the event.</param>
        /// <param name="eventType">The type of the event.</param>
        /// <param name="state">The on/off state of the event, if the relevant parameters are off.</param>
        /// <param name="value">The value for the event where relevant.</param>
        /// <returns>An ISmartDetectionSetting with the supplied attributes.</returns>
        private ISmartDetectionSetting CreateEvent(double retentionTime, IntegrationEventType eventType, IntegrationEventState state, double value)
        {
            ISmartDetectionSetting smartDetection = new SmartDetectionSetting();
            smartDetection.RetentionTime.Value = retentionTime.FromSecondsToMinutes();
            // Every state except EVENT_OFF counts as On, including baseline and drop line states.
            DetectionParameterOnOff stateValue = (state == IntegrationEventState.EVENT_OFF) ? DetectionParameterOnOff.Off : DetectionParameterOnOff.On;

            switch (eventType)
            {
                case IntegrationEventType.EVENT_INTEGRATION:
                    smartDetection.ParameterName = SmartDetectionParameterName.Integration;
                    smartDetection.ParameterValue.Value = (double) stateValue;
                    break;
                case IntegrationEventType.EVENT_SPIKE_REMOVAL:
                    smartDetection.ParameterName = SmartDetectionParameterName.SpikeRemoval;
                    smartDetection.ParameterValue.Value = (double)stateValue;
                    break;
                case IntegrationEventType.EVENT_INHIBIT_INTEGRATION:
                    smartDetection.ParameterName = SmartDetectionParameterName.InhibitIntegrationTime;
                    smartDetection.ParameterValue.Value = value.FromSecondsToMinutes();
                    break;
                // MinArea is stored as given, with no unit conversion.
                case IntegrationEventType.EVENT_MIN_AREA:
                    smartDetection.ParameterName = SmartDetectionParameterName.MinArea;
                    smartDetection.ParameterValue.Value = value;
                    break;
                case IntegrationEventType.EVENT_MIN_HT:
                    smartDetection.ParameterName = SmartDetectionParameterName.MinHeight;
                    smartDetection.ParameterValue.Value = value;
                    break;
                // Event types without a smart detection equivalent return null, which AddEvent
                // skips.
                default:
                    return null;
            }

            return smartDetection;
        }

        /// <summary>
        /// Creates all method components from the calc table.
        /// </summary>
        /// <param name="processingMethod">Method to add the components to.</param>
        /// <param name="methodData">Method data from which the components should be populated.</param>
        private void CreateComponents(IProcessingMethod processingMethod, MethodData methodData)
        {
            cfs_calc_data[] calcEntries = methodData.CalcEntries;
            cfs_cals_data[] calsEntries = methodData.CalsEntries;
            cfs_pidp_data[] pidpEntries = methodData.PidpEntries;
            cfs_calm_data calmEntry = methodData.CalmEntries;

            // Create custom fields that aren't explicitly converted by the converter, so that we can store them raw.
            CustomFieldGenerator.CreateCustomFields<cfs_calc_data>(processingMethod.Components.CustomFieldCollection, m_Workbook,
                                                    184614922u, m_VcalCustomFields);

            // This counts injections whose type value is 3 and is passed to every calibration
            // setting below.
            int injectionCount =
                processingMethod.Sequence.Injections.Count(i => i.Type.Value == 3);

            // Create component for identified peaks
            foreach (cfs_calc_data calcEntry in calcEntries)
            {
                // Internal standard components are created first. ISTD matrix peaks are excluded
                // here and are handled by the peak-group loop below instead.
                if (calcEntry.is_istd && calcEntry.comp_type != ComponentType.CM_MATRIX_PEAK)
                {
                    var component = processingMethod.Components.AddNew() as IComponent;
                    if (component != null)
                    {
                        CustomFieldGenerator.PopulateCustomFields(component.CustomFieldValues, calcEntry);

                        SetCommonCalibrationPeakSettings(component, calcEntry, injectionCount, methodData);
                        component.StandardMethod.IsISTDComponent = true;
                        component.StandardMethod.InternalStandardType = InternalStandardType.ManualCalibrationISTD;
                    }
                }
            }

            foreach (cfs_calc_data calcEntry in calcEntries)
            {
                // Every entry that is not a calibration peak and not flagged as a calibration
                // group becomes a peak group. One group is made per name, because
                // FindOrCreatePeakGroup reuses existing groups.
                if ((calcEntry.comp_type != ComponentType.CM_CALIBRATION_PEAK) && !calcEntry.is_calibration_group)
                {
                    bool newlyAdded = false;
                    IPeakGroup peakGroup = FindOrCreatePeakGroup(processingMethod, calcEntry.pk_name, ref newlyAdded);
                    // Identified peaks are included by default. The unidentified group overrides
                    // this further down.
                    peakGroup.IncludeIdentifiedPeaks.Value = 1;

                    // A group cannot be made an internal standard, so an ISTD entry ending up here
                    // only produces a warning. The group is still created.
                    if (calcEntry.is_istd)
                    {
                        ImportEventArgs istdGroupSettingsFound = ImportEventArgs.GeneralWarning(String.Format(Resources.UnableToSetGroupAsIntStd, peakGroup.Name));
                        ImportHelper.RaiseImportEvent(this, istdGroupSettingsFound);
                    }
                    SetCommonCalibrationPeakGroupSettings(peakGroup, calcEntry, injectionCount, methodData);

                    // The name is compared before the rename further down, which is why the
                    // workbook's unidentified name is checked here.
                    if (peakGroup.Name == UnidentifiedString)
                    {
                        // Adjust the _?Unident settings
                        peakGroup.IncludeIdentifiedPeaks.Value = 0;
                        // m_firstRunTime is divided by 60 to give minutes, so 900 becomes 15. A
                        // zero run time falls back to an end time of 10.
                        peakGroup.EndTime.Value = m_firstRunTime != 0 ? m_firstRunTime/60.0 : 10;
                    }

                    // Set CalM entries (not identified peaks)
                    cfs_gidm_data[] groupEntries = methodData.GidmEntries.Where(g => g.gp_name == peakGroup.Name).ToArray();
                    if (groupEntries.Any())
                    {
                        // it's unlikely that we will encounter a gidm_signature with more than one cfs_gidm_data for a normal workbook
                        // Only looking at the 1st value that maches pre-condition. 
                        cfs_gidm_data groupEntry = groupEntries.First();
                        PopulateGroupEntry(ref peakGroup, methodData.CalmEntries, groupEntry);
                    }

                    // Only new groups are added. Existing groups were changed in place, and adding
                    // them again would duplicate them.
                    if (newlyAdded)
                    {
                        processingMethod.PeakGroups.Add(peakGroup);
                    }
                }
            }

            // Create peak groups for CMP groups that still hasn't been created from calc table
            cfs_gidm_data[] cmpGroupData = methodData.GidmEntries.Where(g => g.quant_type == GroupQuantType.QG_COMP_PK).ToArray();
            // A CMP group already created from the calc table is found again here and its group
            // entry is reapplied.
            if (cmpGroupData.Any())
            {
                foreach (cfs_gidm_data groupEntry in cmpGroupData)
                {
                    bool newlyAdded = false;
                    IPeakGroup peakGroup = FindOrCreatePeakGroup(processingMethod, groupEntry.gp_name, ref newlyAdded);
                    peakGroup.IncludeIdentifiedPeaks.Value = 1;

                    PopulateGroupEntry(ref peakGroup, methodData.CalmEntries, groupEntry);

                    if (newlyAdded)
                    {
                        processingMethod.PeakGroups.Add(peakGroup);
                    }
                }
            }

            // Create calibration peaks
            foreach (cfs_calc_data calcEntry in calcEntries)
            {
                // Non-ISTD calibration peaks are created only after all groups exist. ISTD
                // calibration peaks were already created in the first loop.
                if (!calcEntry.is_istd && (calcEntry.comp_type == ComponentType.CM_CALIBRATION_PEAK))
                {
                    CreateNewNonIstdComponent(processingMethod, calmEntry, injectionCount, calcEntry, methodData);
                }
            }

            // The four linking passes run after every component and group exists. This lets each
            // named calibration reference resolve to any of them.
            SetNamedCalibrationComponentsForPeaks(processingMethod, calcEntries);
            SetNamedGroupCalibrationComponentsForPeaks(processingMethod, calcEntries);
            SetNamedCalibrationComponentsForGroups(processingMethod, calcEntries);
            SetNamedGroupCalibrationComponentsForGroups(processingMethod, calcEntries);

            // Unidentified string is not allowed as a name (in CM), so it needs changing.
            foreach (IPeakGroup peakGroup in processingMethod.PeakGroups)
            {
                // The rename comes last, after every name-based match in the steps above.
                if (peakGroup.Name == UnidentifiedString)
                {
                    peakGroup.Name.Value = UnidentifiedStringInCM;
                }
            }

            // Update components with PIDP info
            for (int i = 0; i < processingMethod.Components.Count; i++)
            {
                IComponent component = processingMethod.Components[i];
                // The integration type from the single calm entry is applied to every component,
                // including components with no PIDP match.
                component.Integration.Type = GetIntegrationType(calmEntry.cal_base);

                // Populate component name, start/end/maxtime, maxheight and wavelength from extraction data table
                foreach (cfs_pidp_data pidpEntry in pidpEntries)
                {
                    // pk_name == "" for global, Name == "All" for global, ignore global
                    if (String.Equals(component.Name, pidpEntry.pk_name, StringComparison.InvariantCulture))
                    {
                        int channel = pidpEntry.channel_no;
                        string channelName;
                        if (m_ChannelNumberNames.TryGetValue(channel, out channelName))
                        {
                            component.Channel.Value = channelName;
                        }

                        component.Retention.Time.Value = pidpEntry.pk_max_x.FromSecondsToMinutes();
                        component.Retention.Interpretation = RetentionInterpretation.Period;

                        var widthMinus = pidpEntry.loc_win_minus.FromSecondsToMinutes();
                        var widthPlus = pidpEntry.loc_win_plus.FromSecondsToMinutes();
                        // The window has a single width, so the wider side is kept. For example, 6
                        // s minus and 12 s plus gives 0.2 min.
                        var width = Math.Max(widthMinus, widthPlus);
                        component.Window.Width.Value = width;
                        component.Window.Interpretation = WindowInterpretation.Retention;
                        component.Window.ComponentMatch = GetComponentMatch(pidpEntry.pk_id_mode);
                        component.Retention.IsReferenceComponent = pidpEntry.ref_pk;

                        // Component group
                        SetComponentGroups(component, methodData.GidmEntries, processingMethod);
                    }
                }

                // Populate calibration levels from calibration level data
                foreach (cfs_cals_data calsEntry in calsEntries)
                {
                    // Each matching calibration-level row sets one level, keyed by its standard
                    // ID.
                    if (String.Equals(component.Name, calsEntry.pk_name, StringComparison.InvariantCulture))
                    {
                        string stdId = calsEntry.std_id;
                        double level = calsEntry.conc;
                        double vol;
                        if (!m_StandardVolumes.TryGetValue(stdId, out vol))
                        {
                            vol = 1;
                        }

                        // The unit is fixed for every component that has a matching level row,
                        // whatever the workbook holds.
                        component.ConcentrationUnit.Value = "mg/ml";

                        ICustomFieldValue customFieldValue;

                        // A level is written only if the component already has a concentration
                        // value with this standard ID as its short name. Other IDs are skipped
                        // without a warning.
                        if (component.ConcentrationValues.TryGetByShortName(stdId, out customFieldValue))
                        {
                            var customFieldLevel = customFieldValue as ConcentrationLevelValue;
                            if (customFieldLevel != null)
                            {
                                var numericValue = customFieldLevel.Value as INumericValue;
                                if (numericValue != null)
                                {
                                    // Concentrations above MaxConc are clamped to MaxConc and a
                                    // warning is raised, rather than the import being rejected.
                                    if (level > MaxConc)
                                    {
                                        string warningMessage =
                                            string.Format(Resources.UnableToSetStdID, component.Name, stdId,
                                                          MaxConc);
                                        ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralWarning(warningMessage));
                                        level = MaxConc;
                                    }
                                    numericValue.Value = level;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
