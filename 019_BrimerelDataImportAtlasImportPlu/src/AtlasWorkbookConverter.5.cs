namespace Brimerel.DataImport.AtlasImportPlugin
{
    using Mivotor.Torrerix.Data;
    using Mivotor.Torrerix.Data.Utilities;
    using DS2KRio;
    using NeoRio;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Brimerel.DataImport.AtlasImportPlugin.Properties;
    using Brimerel.DataImport.Utilities;
    using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
    using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
    using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
    using Brimerel.Informatics.CDS.Processing.ReadAtlasData;
    using IComponent = Mivotor.Torrerix.Data.IComponent;
    using CurveFitType = Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities.CurveFitType;

    /// <summary>
    /// Converts Atlas workbook data into Torrerix processing method settings
    /// </summary>
    internal sealed partial class AtlasWorkbookConverter
    {
        private void SetNamedGroupCalibrationComponentsForPeaks(IProcessingMethod processingMethod, cfs_calc_data[] calcEntries)
        {
            // Joins calculation entries that name an ISTD peak to the component with the same peak
            // name and the peak group named by gp_name. Entries with no matching component or
            // group yield nothing, and a name matching several groups yields one pair per group.
            var namedGroupPeaks =
                from calibrationPeak in calcEntries
                where !string.IsNullOrEmpty(calibrationPeak.istd_pk_name)
                from component in processingMethod.Components
                where component.Name.Value == calibrationPeak.pk_name
                let calibrationGroupName = calibrationPeak.gp_name
                from peakGroup in processingMethod.PeakGroups
                where peakGroup.Name.Value == calibrationGroupName
                select new { component1 = component, component2 = peakGroup, calibrationPeak };

            foreach (var calPk in namedGroupPeaks)
            {
                try
                {
                    // Setting NamedGroup can throw ArgumentException. The component then gets a
                    // warning and keeps its other settings, and the group link and factor below
                    // are skipped.
                    calPk.component1.CalibrationType.Mode = CalibrationComputeMode.NamedGroup;
                }
                catch (ArgumentException)
                {
                    var warning = ImportEventArgs.GeneralWarning(string.Format(
                          Resources.UnableToSetCalibComponent,
                            calPk.component2.Name,
                            calPk.component1.Name));
                    ImportHelper.RaiseImportEvent(this, warning);
                    continue;
                }

                try
                {
                    // Any failure to assign the group as the calibration peak is reported and ends
                    // work on this pair. So the relative factor is written only when both the mode
                    // and the group link succeeded.
                    calPk.component1.CalibrationType.PeakIdentificationUsedForCalibration =
                        calPk.component2;
                }
                catch
                {
                    // Arguments go component first, group second. The helper swaps them into the
                    // message so it reads the same as the warning above.
                    RaiseRecursiveNamedPeakRefNotSupportedWarning(
                        (string)calPk.component1.Name,
                        (string)calPk.component2.Name);
                    continue;
                }
                calPk.component1.Factor.Value = calPk.calibrationPeak.relat_factor;
            }
        }

        private void RaiseRecursiveNamedPeakRefNotSupportedWarning(string Component1Name, string Component2Name)
        {
            // The unidentified placeholder name is replaced by its processing-method spelling so
            // the warning shows the name the user sees.
            var component1Name =
                    Component1Name == UnidentifiedString ? UnidentifiedStringInCM : Component1Name;

            var warning = ImportEventArgs.GeneralWarning(string.Format(
                Resources.UnableToSetCalibComponent,
                Component2Name,
                component1Name));
            ImportHelper.RaiseImportEvent(this, warning);
        }

        /// <summary>
        /// Set the referenced peak groups of a component for the processing method
        /// </summary>
        /// <param name="component">component to change the groups name of</param>
        /// <param name="GidmEntries"><see cref="cfs_gidm_data"/> entries to read groups from</param>
        /// <param name="processingMethod">processing method to change</param>
        private void SetComponentGroups(
            IComponent component,
            cfs_gidm_data[] GidmEntries,
            IProcessingMethod processingMethod)
        {
            // Only group-identification entries for this component's peak name count. With none,
            // the existing referenced groups are left untouched.
            var gidmEntries = GidmEntries.Where(g => g.pk_name == component.Name.Value).ToArray();

            if (gidmEntries.Any())
            {
                var groups = new List<IPeakGroup>();

                foreach (var gidmEntry in gidmEntries)
                {
                    // Groups are collected in entry order, and every group whose name matches an
                    // entry is added.
                    groups.AddRange(processingMethod.PeakGroups.Where(group => group.Name.Value == gidmEntry.gp_name));
                }

                // This replaces the whole referenced-group list rather than adding to it.
                component.ReferencedPeakGroups.Value = groups;  
            }
        }

        /// <summary>
        /// Find or create a peak group with the specified name, if a peak group already exists then it will be reused
        /// </summary>
        /// <param name="processingMethod">processing method</param>
        /// <param name="groupName">name of group to search for or create</param>
        /// <param name="bCreatedGroup">returns whether the group was created or not</param>
        /// <returns>The IPeakGroup found or created</returns>
        private IPeakGroup FindOrCreatePeakGroup(IProcessingMethod processingMethod, string groupName, ref bool bCreatedGroup)
        {
            // Matching is by exact name, and the first match is reused, so no second group with
            // the same name is created.
            var existingGroups = processingMethod.PeakGroups.Where(pkGroup => (string)pkGroup.Name == groupName).ToList();

            if (existingGroups.Any())
            {
                return existingGroups.First();
            }
            else
            {
                var pkGroup = processingMethod.PeakGroups.CreatePeakGroup(groupName);
                // The flag is only ever set to true here and never reset, so callers must
                // initialise it to false.
                bCreatedGroup = true;

                return pkGroup;
            }
        }

        /// <summary>
        /// Fill the Peak group cm6 entry
        /// </summary>
        /// <param name="peakGroup">peak group to populate</param>
        /// <param name="calmEntry">the calm data from the atlas data</param>
        /// <param name="gidmEntry">the group identification data from the atlas data</param>
        private void PopulateGroupEntry(ref IPeakGroup peakGroup, cfs_calm_data calmEntry, cfs_gidm_data gidmEntry)
        {
            // Only Total maps to summing. Every other quantitation type averages the group.
            peakGroup.GroupEvaluation = gidmEntry.quant_type == GroupQuantType.Total
                   ? PeakGroupEvaluation.SumGroup
                   : PeakGroupEvaluation.AverageGroup;

            if (gidmEntry.gp_type == GroupIdentType.MultiTime)
            {
                peakGroup.GroupType = PeakGroupType.MultiTime;
            }
            else if (gidmEntry.gp_type == GroupIdentType.Time)
            {
                peakGroup.GroupType = PeakGroupType.Time;
            
                // Start and end are divided by 60, so 120 becomes 2. Multi-time groups get no
                // window here, and other group types leave GroupType unchanged.
                peakGroup.StartTime.Value = gidmEntry.start / 60;
                peakGroup.EndTime.Value = gidmEntry.end / 60;
            }
            // An unmapped channel number leaves the group's channel as it was.
            if (m_ChannelNumberNames.TryGetValue(gidmEntry.channel_no, out string channelName))
            {
                ((IPeakIdentification)peakGroup).Channel.Value = channelName;
            }
            ((IPeakIdentification)peakGroup).Integration.Type = GetIntegrationType(calmEntry.cal_base);
        }

        /// <summary>
        /// create a new Atlas Normal Component from an atlas calibration peak definition
        /// </summary>
        /// <param name="processingMethod">the TorrerixProcessing method to use</param>
        /// <param name="calmEntry">the relevant calibration table entry</param>
        /// <param name="numStandards">the number of standards in the calibration table</param>
        /// <param name="calibrationPeak">the atlas standard data calibration table entry</param>
        /// <param name="methodData">the method data, in case referenced peak groups are needed</param>
        private static void CreateNewNonIstdComponent(
            IProcessingMethod processingMethod,
            cfs_calm_data calmEntry,
            int numStandards,
            cfs_calc_data calibrationPeak,
            MethodData methodData)
        {
            var component = processingMethod.Components.AddNew() as IComponent;
            if (component != null)
            {
                CustomFieldGenerator.PopulateCustomFields(component.CustomFieldValues, calibrationPeak);

                SetCommonCalibrationPeakSettings(component, calibrationPeak, numStandards, methodData);

                // The ISTD is found by name among components already in the method. If it has not
                // been created yet, this is null and the component is left without an ISTD.
                component.StandardMethod.AssociatedISTDComponent = processingMethod.Components
                    .Where(comp => (string)((IPeakIdentification)comp).Name == calibrationPeak.istd_pk_name)
                    .FirstOrDefault();

                component.StandardMethod.MethodType = GetStandardMethodType(calmEntry.cal_type);
            }
        }

        private static void SetCommonCalibrationPeakSettings(
          IComponent component,
          cfs_calc_data calcData,
          int calibrationCount,
          MethodData methodData)
        {
            // An empty peak name keeps the component's default name. The group check below uses
            // whatever name results.
            if (!string.IsNullOrEmpty(calcData.pk_name))
            {
                component.Name.Value = calcData.pk_name;
            }

            component.ComponentType = ComponentType.Peak;

            // A single group reference is set only when a group-identification entry pairs this
            // group name with this component name.
            if (ReferencedPeakGroupExists(methodData, calcData.gp_name, component.Name.Value))
            {
                component.SetSinglePeakGroupReference(calcData.gp_name);
            }

            // One standard counts as a single-point calibration and forces the curve through the
            // origin below. With 1 standard the result is ThroughOrigin. With 3 standards and no
            // force flag it is OriginAsPoint.
            var calibrationMultipleStandards = calibrationCount > 1;

            if (calcData.curve_type == CurveFitType.None)
            {
                //Unidentified peaks have CurveFitType.None, attempting to
                //modify their CalibrationType will fail with WindowsHRESULT 0x80070057
                //so we just set the CalbrationMethod mode to Ignore for none identified
                component.CalibrationType.Mode = CalibrationComputeMode.Ignored;
                // Ignored components return before any other calibration property is touched.
                return;
            }

            // Own_Family leaves the mode at whatever the component already has.
            if (calcData.rf_mode != ResponseFactorMode.Own_Family)
            {
                component.CalibrationType.Mode = CalibrationComputeMode.Simple;
            }

            if (calcData.rf_mode == ResponseFactorMode.Fixed)
            {
                // Fixed runs after the Simple assignment, so it overrides Simple.
                component.CalibrationType.Mode = CalibrationComputeMode.FixedResponseFactor;

                // Height or area response factor is chosen from the method-wide calibration base,
                // not from this peak.
                var dataType = GetIntegrationType(methodData.CalmEntries.cal_base);

                component.CalibrationType.ManualC0.Value = dataType == IntegrationType.PeakHeight
                    ? calcData.rf_hght : calcData.rf;
            }

            SetCurveFitType(calcData.curve_type, component);
            component.CalibrationType.BaseFunction = GetBaseFunction(calcData.x_trans);
            component.CalibrationType.Weight = GetCalibrationWeighting(calcData.weighting);
            component.CalibrationType.ZeroType = GetZeroType(
                calcData.force_thro_origin || !calibrationMultipleStandards);
        }

        private static void SetCommonCalibrationPeakGroupSettings(
          IPeakGroup component,
          cfs_calc_data calcData,
          int calibrationCount,
          MethodData methodData)
        {
            if (!string.IsNullOrEmpty(calcData.pk_name))
            {
                component.Name.Value = calcData.pk_name;
            }

            var calibrationMultipleStandards = calibrationCount > 1;

            if (calcData.curve_type == CurveFitType.None)
            {
                //Unidentified peaks have CurveFitType.None, attempting to
                //modify their CalibrationType will fail with WindowsHRESULT 0x80070057
                //so we just set the CalbrationMethod mode to Ignore for none identified
                component.CalibrationType.Mode = CalibrationComputeMode.Ignored;
                return;
            }

            // The integration type must be set before the Fixed branch, which reads it to choose
            // between height and area factors. Ignored groups return earlier and keep their
            // previous integration type.
            component.Integration.Type = GetIntegrationType(methodData.CalmEntries.cal_base);

            if (calcData.rf_mode != ResponseFactorMode.Own_Family)
            {
                component.CalibrationType.Mode = CalibrationComputeMode.Simple;
            }

            // Relative-to-next and relative-to-previous peak modes cannot be carried over. A
            // warning is raised with no sender, and the mode stays Simple.
            if (calcData.rf_mode == ResponseFactorMode.Rt_Related_to_Next_Pr
                || calcData.rf_mode == ResponseFactorMode.Rt_Related_to_Previ_Pr)
            {
                var warning = ImportEventArgs.GeneralWarning(string.Format(
                  Resources.UnableToSetNextPrevPeak,
                    calcData.rf_mode.ToString(),
                    UnidentifiedStringInCM));
                ImportHelper.RaiseImportEvent(null, warning);
            }

            if (calcData.rf_mode == ResponseFactorMode.Fixed)
            {
                component.CalibrationType.Mode = CalibrationComputeMode.FixedResponseFactor;
                component.CalibrationType.ManualC0.Value = component.Integration.Type ==
                    IntegrationType.PeakHeight ? calcData.rf_hght : calcData.rf;
            }

            SetGroupCurveFitType(calcData.curve_type, component);

            component.CalibrationType.BaseFunction = GetBaseFunction(calcData.x_trans);
            component.CalibrationType.Weight = GetCalibrationWeighting(calcData.weighting);
            component.CalibrationType.ZeroType = GetZeroType(
                calcData.force_thro_origin || !calibrationMultipleStandards);
        }

        #region Helper Functions

        private static bool ReferencedPeakGroupExists(MethodData methodData, string groupName, string componentName)
        {
            // Both the group name and the peak name must match the same entry.
            return methodData.GidmEntries.Where(g => g.gp_name == groupName && g.pk_name == componentName).ToArray().Any();
        }

        /// <summary>
        /// Convert an Atlas calibration type enum to a Torrerix enum 
        /// - an Atlas type is defined in a cfs_calm_data entry and is part of the 
        /// calibration peak definition; they include Internal Standard, External Standard and Add 
        /// Standard
        /// </summary>
        /// <param name="calibrationTypeEnum">the Atlas enum to convert</param>
        /// <returns>the <see cref="StandardMethodType"/> from the specified calibration type enum</returns>
        private static StandardMethodType GetStandardMethodType(CalibrationTypeEnum calibrationTypeEnum)
        {
            // Standard addition is treated as an internal standard method. Unlisted types fall
            // back to External.
            switch (calibrationTypeEnum)
            {
                case CalibrationTypeEnum.External_Std: return StandardMethodType.External;
                case CalibrationTypeEnum.Internal_Std_Area: return StandardMethodType.Internal;
                case CalibrationTypeEnum.Internal_Std_Height: return StandardMethodType.Internal;
                case CalibrationTypeEnum.Std_Addition: return StandardMethodType.Internal;
                default: return StandardMethodType.External;
            }
        }

        /// <summary>
        /// Convert an Atlas Transformation enum to a Torrerix enum - an Atlas type is
        /// defined in a cfs_cel_x_trasformation data point and is part of the calibration peak
        /// definition; they include Log10 and Log10 Offset
        /// </summary>
        /// <param name="xTrans">the Atlas enum to convert</param>
        /// <returns>the <see cref="CalibrationBaseFunction"/> from the specified Transformation</returns>
        private static CalibrationBaseFunction GetBaseFunction(TransformationType xTrans)
        {
            switch (xTrans)
            {
                // Any transformation other than the two log forms becomes linear.
                case TransformationType.Log10Offset: return CalibrationBaseFunction.ConcentrationLogInt;
                case TransformationType.LogLog10: return CalibrationBaseFunction.LogConcentrationLogInt;
                default: return CalibrationBaseFunction.ConcentrationLinear;
            }
        }

        /// <summary>
        /// Convert an Atlas CalibrationBase enum to a Torrerix enum - an Atlas type is
        /// defined in a cfs_cel_measurement_base data point and is part of the calibration peak
        /// definition; they include Height and Area
        /// </summary>
        /// <param name="calibrationBaseEnum">the Atlas enum to convert</param>
        /// <returns>the <see cref="IntegrationType"/> from the specified calibration type enum</returns>
        private static IntegrationType GetIntegrationType(CalibrationBaseEnum calibrationBaseEnum)
        {
            switch (calibrationBaseEnum)
            {
                // Everything except peak height maps to area, including unlisted values.
                case CalibrationBaseEnum.Peak_Value: return IntegrationType.PeakArea;
                case CalibrationBaseEnum.Peak_Area: return IntegrationType.PeakArea;
                case CalibrationBaseEnum.Peak_Height: return IntegrationType.PeakHeight;
                case CalibrationBaseEnum.Absolute_Area: return IntegrationType.PeakArea;
                default: return IntegrationType.PeakArea;
            }
        }

        /// <summary>
        /// Convert an Atlas weighting enum to a Torrerix enum - an Atlas type is defined in
        /// a cfs_cel_weighting_mode data point and is part of the calibration peak definition;
        /// they include 1/C, 1/C^2, 1/Area and 1/std.dev
        /// </summary>
        /// <param name="weightFormula">the Atlas enum to convert</param>
        /// <returns>the <see cref="CalibrationWeight"/> from the specified weight formula</returns>
        private static CalibrationWeight GetCalibrationWeighting(WeightFormula weightFormula)
        {
            switch (weightFormula)
            {
                // Unlisted weighting formulas become Constant weighting.
                case WeightFormula.C_Square: return CalibrationWeight.ConcentrationSquare;
                case WeightFormula.C_Square_Divided_By_Area: return CalibrationWeight.ConecentrationSquarePerArea;
                case WeightFormula.One_Divided_By_Area_Squared: return CalibrationWeight.OnePerArea_Squared;
                case WeightFormula.One_Divided_By_Std_Dev_Squared: return CalibrationWeight.OnePerStdDev_Squared;
                default: return CalibrationWeight.Constant;
            }
        }

        /// <summary>
        /// Convert from an Atlas definition of force through origin to a <see cref="CalibrationZeroType"/>
        /// </summary>
        /// <param name="forceThroughOrigin">whether or not the calibration is forced through the origin</param>
        /// <returns>the <see cref="CalibrationZeroType"/> that corresponds to the value of forceThroughOrigin</returns>
        private static CalibrationZeroType GetZeroType(bool forceThroughOrigin)
        {
            return forceThroughOrigin ? CalibrationZeroType.ThroughOrigin : CalibrationZeroType.OriginAsPoint;
        }

        /// <summary>
        /// convert an atlas EIdentificationPeakIdMode enum into a TorrerixProcessing ComponentMatch enum
        /// </summary>
        /// <param name="identificationPeakIdMode">the enum to convert</param>
        /// <returns>the <see cref="ComponentMatch"/> that corresponds to the specified EIdentificationPeakIdMode enum</returns>
        private static ComponentMatch GetComponentMatch(IdentificationPeakIdMode identificationPeakIdMode)
        {
            switch (identificationPeakIdMode)
            {
                // By-name matching takes the first candidate. Closest and nearest both map to
                // Nearest, and unlisted modes map to Best.
                case IdentificationPeakIdMode.Auto: return ComponentMatch.Best;
                case IdentificationPeakIdMode.By_Name: return ComponentMatch.First;
                case IdentificationPeakIdMode.Closest:
                case IdentificationPeakIdMode.Nearest:
                    return ComponentMatch.Nearest;
                default: return ComponentMatch.Best;
            }
        }

        /// <summary>
        /// Convert from an Atlas sample type archive integer into a <see cref="SampleType"/>
        /// </summary>
        /// <param name="sampleType">the sample type to convert</param>
        /// <returns>the <see cref="SampleType"/> that corresponds to the specified sampleArchiveType value</returns>
        private static double GetSampleType(GlobalSampleType sampleType)
        {
            // ISTD samples and any unlisted type are imported as ordinary samples. The enum value
            // is returned as a double.
            var type = SampleType.Sample;
            switch (sampleType)
            {
                case GlobalSampleType.Qc_Samp: type = SampleType.QualityControl; break;
                case GlobalSampleType.Blank: type = SampleType.Blank; break;
                case GlobalSampleType.Istd_Samp: type = SampleType.Sample; break;
            }

            return (double)type;
        }

        /// <summary>
        /// Convert from an Atlas acquisition state archive to a <see cref="InjectionStatus"/>
        /// </summary>
        /// <param name="acqStatus">the acquisition state to convert</param>
        /// <returns>the <see cref="InjectionStatus"/> that corresponds to the specified acq_status value</returns>
        private static double GetInjectionStatus(AcquisitionState acqStatus)
        {
            switch (acqStatus)
            {
                // Wrong presence and error states count as complete injections. Any state not
                // listed throws, so new acquisition states must be added here.
                case AcquisitionState.Not_Acqu: return (double)InjectionStatus.Pending;
                case AcquisitionState.Wrong_Presence:
                case AcquisitionState.Error:
                case AcquisitionState.End:
                    return (double)InjectionStatus.Complete;

                default:
                    throw new ArgumentOutOfRangeException(Resources.AtlasWorkbookConverter_GetInjectionStatusException);
            }
        }

        #endregion
    }
}
