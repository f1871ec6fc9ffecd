/*
 * Applies named calibration references from calc entries to a processing method's peak groups and
 * components. Each method keeps only entries with a non-empty cal_pal_name. It matches pal_name to
 * a target (a peak group or a component) and cal_pal_name to a reference (a component or a peak
 * group). For every match it sets the target's calibration mode to Number, points the target at
 * the reference, then copies relat_factor into the target's Factor. A failure in either of the
 * first two steps raises an import warning and skips the rest for that match.
 */
using System;
using System.Linq;
using Brimerel.DataImport.AtlasImportPlugin.Properties;
using Mivotor.Torrerix.Data;
using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS;
using Brimerel.Informatics.CDS.Processing;
using CDSDataDefinitions = Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.ImportFramework.BaseImportFramework;
namespace Brimerel.DataImport.AtlasImportPlugin
{
    internal sealed partial class AtlasWorkbookConverter
    {
        private void SetNamedCalibrationComponentsForGroups(IProcessingMethod processingMethod, CDSDataDefinitions.cfs_calc_data[] calcEntries)
        {
            // The query matches on names, so duplicate names yield one match per pair, and later
            // matches overwrite earlier ones on the same target. An entry whose names find nothing
            // yields no iteration and no warning. Example: pal_name "A", cal_pal_name "B" and
            // relat_factor 1.5, with group A and component B, make group A reference B with factor
            // 1.5.
            foreach (var calInfo in (from calibrationPeak in calcEntries
                where !string.IsNullOrEmpty(calibrationPeak.cal_pal_name)
                from peakGroup in processingMethod.PeakGroups
                where peakGroup.Name == calibrationPeak.pal_name
                let calibrationName = calibrationPeak.cal_pal_name
                from component in processingMethod.Components
                where component.Name == calibrationName
                select new { component1 = peakGroup, component2 = component, calibrationPeak }))
            {
                try
                {
                    // The mode is set before the reference because the assignment that follows
                    // depends on it. If that later assignment fails, the mode is not rolled back,
                    // so the target keeps Number mode.
                    calInfo.component1.CalibrationType.Mode = CalibrationComputeMode.Number;
                }
                catch (ArgumentException)
                {
                    var details = ImportEventArgs.GeneralWarning(
                        string.Format(Resources.UnableToSetCalibComponent,
                            calInfo.component2.Name,
                            calInfo.component1.Name));
                    ImportHelper.RaiseImportEvent(this, details);
                    continue;
                }

                try
                {
                    calInfo.component1.CalibrationType.PeakIdentificationUsedForCalibration =
                        calInfo.component2;
                }
                catch
                {
                    // Any exception type lands here, not only a recursive reference, and all of
                    // them produce the same warning.
                    RaiseRecursiveNamedPeakRefNotSupportedWarning(calInfo.component1.Name, calInfo.component2.Name);
                    continue;
                }

                // This line is reached only after both the mode and the reference succeeded, so a
                // skipped match leaves the target's factor unchanged.
                calInfo.component1.Factor.Value = calInfo.calibrationPeak.relat_factor;
            }
        }

        /// <summary>
        /// Same steps as the component variant, but the reference is another peak group. When
        /// pal_name equals cal_pal_name, the same group is both target and reference.
        /// </summary>
        private void SetNamedGroupCalibrationComponentsForGroups(IProcessingMethod processingMethod,
            CDSDataDefinitions.cfs_calc_data[] calcEntries)
        {
            foreach (var calInfo in (from calibrationPeak in calcEntries
                where !string.IsNullOrEmpty(calibrationPeak.cal_pal_name)
                from peakGroup in processingMethod.PeakGroups
                where peakGroup.Name == calibrationPeak.pal_name
                let calibrationName = calibrationPeak.cal_pal_name
                from calGroup in processingMethod.PeakGroups
                where calGroup.Name == calibrationName
                select new { component1 = peakGroup, component2 = calGroup, calibrationPeak }))
            {
                try
                {
                    calInfo.component1.CalibrationType.Mode = CalibrationComputeMode.Number;
                }
                catch (ArgumentException)
                {
                    var details = ImportEventArgs.GeneralWarning(
                        string.Format(Resources.UnableToSetCalibComponent,
                            calInfo.component2.Name,
                            calInfo.component1.Name));
                    // The warning names the reference first and the target second, matching the
                    // argument order of the resource format string.
                    ImportHelper.RaiseImportEvent(this, details);
                    continue;
                }

                try
                {
                    calInfo.component1.CalibrationType.PeakIdentificationUsedForCalibration =
                        calInfo.component2;
                }
                catch
                {
                    RaiseRecursiveNamedPeakRefNotSupportedWarning(calInfo.component1.Name, calInfo.component2.Name);
                    continue;
                }

                calInfo.component1.Factor.Value = calInfo.calibrationPeak.relat_factor;
            }
        }

        /// <summary>
        /// Handles components that reference other components. Both sides of the match are looked
        /// up in Components, so peak groups are untouched here.
        /// </summary>
        private void SetNamedCalibrationComponentsForPeaks(IProcessingMethod processingMethod, CDSDataDefinitions.cfs_calc_data[] calcEntries)
        {
            foreach (var calInfo in (from calibrationPeak in calcEntries
                where !string.IsNullOrEmpty(calibrationPeak.cal_pal_name)
                from pal in processingMethod.Components
                where pal.Name == calibrationPeak.pal_name
                let calibrationName = calibrationPeak.cal_pal_name
                from calPal in processingMethod.Components
                where calPal.Name == calibrationName
                select new { component1 = pal, component2 = calPal, calibrationPeak }))
            {
                try
                {
                    calInfo.component1.CalibrationType.Mode = CalibrationComputeMode.Number;
                }
                catch (ArgumentException)
                {
                    var details = ImportEventArgs.GeneralWarning(
                        string.Format(Resources.UnableToSetCalibComponent,
                            calInfo.component2.Name,
                            calInfo.component1.Name));
                    ImportHelper.RaiseImportEvent(this, details);
                    continue;
                }

                try
                {
                    calInfo.component1.CalibrationType.PeakIdentificationUsedForCalibration =
                        calInfo.component2;
                }
                catch
                {
                    RaiseRecursiveNamedPeakRefNotSupportedWarning(calInfo.component1.Name, calInfo.component2.Name);
                    continue;
                }

                // The factor is copied as is, with no check of its range.
                calInfo.component1.Factor.Value = calInfo.calibrationPeak.relat_factor;
            }
        }
    }
}
