/*
 * Registers the peak-table and calibration-table column definitions for the import and fills one
 * peak's additional values from a workbook peak record. The peak path builds a ColumnNameRetriever
 * over the workbook's extended dictionary and hands it, with the same metadata collection, to
 * three adders. Each entry ties an id to a header resource, a display name, a unit expression, a
 * number format and a data type. AddAdditionalPeakProperties later writes values under those same
 * ids, so an id must match in both places for a value to line up with its definition. The
 * calibration path follows the same pattern over a separate method dictionary.
 */
using System;
using System.Linq;
using Mivotor.DataInterfaces;
using Mivotor.ProcessingMethod;
using Brimerel.DataImport.AtlasImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.BaseImportTypes;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.ImportFramework.ImportedResultsFramework;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    internal sealed partial class AtlasWorkbookConverter
    {
        #region Peak Table Metadata

        /// <summary>
        ///     Adds metadata that is specific to a peak table.
        /// </summary>
        /// <param name="metaData">
        ///     The metaData entry to which the metadata is to be added.
        /// </param>
        private void AddPeakTableMetadata(IAdditionalValueMetaDataCollection metaData)
        {
            // Display names for peak columns come from the workbook's extended dictionary,
            // selected by the numeric argument. This single retriever is shared by all three
            // adders below, so they all resolve names against the same source.
            var peakColumnNames = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, 184614921u);

            // Each of the three calls receives the same collection and retriever. The first
            // registers the non-standard additional values, the second registers columns that map
            // directly, and the third registers parameter-based entries.
            AddAdditionalValuesPeakMetadata(metaData, peakColumnNames);
            AddPeakTableMetadataThatMapsToTorrerix(metaData, peakColumnNames);
            AddParameterBasedPeakMetaData(metaData, peakColumnNames);
        }

        /// <summary>
        ///     Adds metadata that is not directly available in Torrerix, but is available as a non-
        ///     standard name value pair.
        /// </summary>
        /// <param name="metaData">
        ///     The metaData entry to which the metadata is to be added.
        /// </param>
        private void AddAdditionalValuesPeakMetadata(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
        {
            // Every Add passes, in order, the category, the id, the header resource, the column
            // name, the unit, the number format and the data type. The column name comes from
            // GetName and falls back to the fixed English label only when GetName returns null.
            // The unit is passed as an expression string, so a literal unit is wrapped in double
            // quotes. For example, string.Format here yields "mg" with its quotes included.
            metaData.Add(
                ImportCategory.Additional_values,
                AmountAbsHeightId,
                Resources.Header_AmtAbsHeight,
                colNameFinder.GetName("AMT_ABS_HGHT") ?? "Amount Abs (Height)",
                string.Format("\"{0}\"", "mg"),
                "0.000",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                AmountNormAreaId,
                Resources.Header_AmtNormArea,
                colNameFinder.GetName("AMT_NORM_AREA") ?? "Amount Norm (Area)",
                string.Format("\"{0}\"", "mg"),
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                AmountNormHeightId,
                Resources.Header_AmtNormHeight,
                colNameFinder.GetName("AMT_NORM_HGHT") ?? "Amount Norm (Height)",
                string.Format("\"{0}\"", "mg"),
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                AmountPctHeightId,
                Resources.Header_AmtPctHeight,
                colNameFinder.GetName("AMT_PC_HGHT") ?? "Amount % (Height)",
                string.Format("\"{0}\"", "mg"),
                "0.00",
                DataType.CustomNumericType);

            // An empty quoted string ("") is the unit argument for values that carry no unit, such
            // as this ratio.
            metaData.Add(
                ImportCategory.Additional_values,
                AsymmRatioId,
                Resources.Header_AsymRatio,
                colNameFinder.GetName("ASYMM_RATIO") ?? "Asymm. Ratio",
                "\"\"",
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                ColCapId,
                Resources.Header_ColCap,
                colNameFinder.GetName("COL_CAP") ?? "Column Cap.",
                "\"\"",
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                PurityId,
                Resources.Header_PkPur,
                colNameFinder.GetName("PURITY") ?? "Purity",
                "\"\"",
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                SpectralMaxId,
                Resources.Header_SpecMax,
                colNameFinder.GetName("SPECTRAL_MAX") ?? "Spectral Max",
                "\"\"",
                "0.00",
                DataType.CustomNumericType);

            // Text-valued columns use DataType.String with the general format. Their values are
            // produced later by PeakTranslationHelper or from enum display names rather than taken
            // as plain numbers.
            metaData.Add(
                ImportCategory.Additional_values,
                FeaturesId,
                Resources.Header_Features,
                colNameFinder.GetName("FEATURES_STR") ?? "Features Str.",
                "\"\"",
                NumericConstants.GeneralFormat,
                DataType.String);

            metaData.Add(
                ImportCategory.Additional_values,
                ResRatioId,
                Resources.Header_ResRatio,
                colNameFinder.GetName("RES_RATIO") ?? "Res. Ratio",
                "\"\"",
                "0.000",
                DataType.CustomNumericType);

            // Unlike the literal units, this unit is built from chm.signalUnit followed by a
            // quoted "*min". The area's unit is therefore the signal unit multiplied by minutes.
            metaData.Add(
                ImportCategory.Additional_values,
                UncorrAreaId,
                Resources.Header_UncorrArea,
                colNameFinder.GetName("UNCORR_AREA") ?? "Uncorrected Area",
                "chm.signalUnit+\"*min\"",
                "0.000",
                DataType.CustomNumericType);

            // This column is declared in minutes. The peak's pgf value is passed through
            // FromSecondsToMinutes before it is stored under PgfId.
            metaData.Add(
                ImportCategory.Additional_values,
                PgfId,
                Resources.Header_PGF,
                colNameFinder.GetName("PGF") ?? "Peak Gaussian Factor",
                "\"min\"",
                "0.0000",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                UserEqnWarnId,
                Resources.Header_Quant_Err_User,
                colNameFinder.GetName("USER_EQ_WARN") ?? "Quant.Error User Eq.",
                "\"\"",
                NumericConstants.GeneralFormat,
                DataType.String);

            metaData.Add(
                ImportCategory.Additional_values,
                CorrectionsId,
                Resources.Header_Corrections,
                colNameFinder.GetName("CORRECTIONS") ?? "Corrections",
                "\"\"",
                NumericConstants.GeneralFormat,
                DataType.String);

            metaData.Add(
                ImportCategory.Additional_values,
                RetValueId,
                Resources.Header_RetValue,
                colNameFinder.GetName("RET_VALUE") ?? "Retention Value",
                "\"\"",
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                RelRetTimeId,
                Resources.Header_RelRT,
                colNameFinder.GetName("REL_RET_TIME") ?? "Relative RT",
                "\"\"",
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                QuantWarnAreaId,
                Resources.Header_Quant_Err_Area,
                colNameFinder.GetName("QUANT_WARN_AREA") ?? "Quant.Error-Area",
                "\"\"",
                NumericConstants.GeneralFormat,
                DataType.String);

            metaData.Add(
                ImportCategory.Additional_values,
                QuantWarnHeightId,
                Resources.Header_Quant_Err_Height,
                colNameFinder.GetName("QUANT_WARN_HGHT") ?? "Quant.Error-Height",
                "\"\"",
                NumericConstants.GeneralFormat,
                DataType.String);

            // Corrected and expected retention times are declared in minutes. Their values,
            // scaled_pk_x and id_mth_pk_x, are converted with FromSecondsToMinutes in
            // AddAdditionalPeakProperties.
            metaData.Add(
                ImportCategory.Additional_values,
                ScaledPkXId,
                Resources.Header_CorrectedRT,
                colNameFinder.GetName("SCALED_PK_X") ?? "Corrected RT",
                "\"min\"",
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                IdMthPkXId,
                Resources.Header_ExpectedRT,
                colNameFinder.GetName("ID_MTH_PK_X") ?? "Expected RT",
                "\"min\"",
                "0.00",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                StatsWarnId,
                Resources.Header_StatsWarn,
                colNameFinder.GetName("STATS_WARN") ?? "Stats. Warning",
                "\"\"",
                NumericConstants.GeneralFormat,
                DataType.String);

            metaData.Add(
                ImportCategory.Additional_values,
                StatsAvailId,
                Resources.Header_StatsAvail,
                colNameFinder.GetName("STATS_AVAIL") ?? "Stats.",
                "\"\"",
                NumericConstants.GeneralFormat,
                DataType.String);

            // Both raw height columns carry a literal "mV" unit with three decimals. Their values
            // are written unconverted from raw_max_y and raw_hght.
            metaData.Add(
                ImportCategory.Additional_values,
                RawMaxYId,
                Resources.Header_RawMaxY,
                colNameFinder.GetName("RAW_MAX_Y") ?? "Uncorrected Ht.",
                string.Format("\"{0}\"", "mV"),
                "0.000",
                DataType.CustomNumericType);

            metaData.Add(
                ImportCategory.Additional_values,
                RawHeightId,
                Resources.Header_RawHeight,
                colNameFinder.GetName("RAW_HGHT") ?? "Raw Height",
                string.Format("\"{0}\"", "mV"),
                "0.000",
                DataType.CustomNumericType);

            // The format "0" shows the group number with no decimals, although it is still
            // registered as a custom numeric type.
            metaData.Add(
                ImportCategory.Additional_values,
                GroupNoId,
                Resources.Header_GroupNo,
                colNameFinder.GetName("GP_NO") ?? "Group No",
                "\"\"",
                "0",
                DataType.CustomNumericType);
        }

        /// <summary>
        ///     Adds additional properties to a peak.
        /// </summary>
        /// <param name="peak">
        ///     The specific peak that needs the additional properties added to.
        /// </param>
        /// <param name="pkdes">
        ///     The peak's additional properties (store) to which the particular additional
        ///     property is to be added.
        /// </param>
        private static void AddAdditionalPeakProperties(
            cfs_pk_data peak, PeakResultsData peakResultsDataEntry, IAdditionalValueCollection pkdes)
        {
            // These values go through AddNumericAdditionalValue as stored on the peak, with no
            // unit conversion. Their ids match the entries registered in
            // AddAdditionalValuesPeakMetadata.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, AmountAbsHeightId, peak.amt_abs_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, AmountNormAreaId, peak.amt_norm_area);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, AmountNormHeightId, peak.amt_norm_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, AmountPctHeightId, peak.amt_pc_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, AsymmRatioId, peak.asymm_ratio);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, ColCapId, peak.col_cap);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, PurityId, peak.purity);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, SpectralMaxId, peak.spectral_max);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, ResRatioId, peak.res_ratio);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, UncorrAreaId, peak.uncorr_area);

            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, RetValueId, peak.ret_value);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, RelRetTimeId, peak.rel_ret_time);
            // These two positions are converted with FromSecondsToMinutes, which matches the "min"
            // unit their metadata declares. RetValue and RelRetTime above are passed without
            // conversion.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, ScaledPkXId, peak.scaled_pk_x.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, IdMthPkXId, peak.id_mth_pk_x.FromSecondsToMinutes());

            // Features and user-equation warnings are turned into text by PeakTranslationHelper,
            // which fits the String type registered for these ids.
            pkdes.Add(ImportCategory.Additional_values, FeaturesId, PeakTranslationHelper.TranslateFeatures(peak.features));
            pkdes.Add(ImportCategory.Additional_values, UserEqnWarnId, PeakTranslationHelper.TranslateUserEquationWarnings(peak.user_eq_warn));

            // Each flag value is rendered through EnumDisplayNameAttribute.GetDisplayName with ','
            // as the separator. Corrections is first cast to PeakCorrectionsValues, while the two
            // quant warnings are passed as they are.
            pkdes.Add(ImportCategory.Additional_values, CorrectionsId, EnumDisplayNameAttribute.GetDisplayName((PeakCorrectionsValues)peak.corrections, ','));
            pkdes.Add(ImportCategory.Additional_values, QuantWarnAreaId, EnumDisplayNameAttribute.GetDisplayName(peak.quant_warn_area, ','));
            pkdes.Add(ImportCategory.Additional_values, QuantWarnHeightId, EnumDisplayNameAttribute.GetDisplayName(peak.quant_warn_hght, ','));
            // stats_warn is cast to StatsWarningFlags before its display name is looked up.
            var statsWarn = EnumDisplayNameAttribute.GetDisplayName((StatsWarningFlags)peak.stats_warn, ',');
            // If the full value yields no display name, the lookup is retried on the value minus
            // 2048. The second result is stored even if it is also empty.
            if (string.IsNullOrEmpty(statsWarn))
            {
                statsWarn = EnumDisplayNameAttribute.GetDisplayName((StatsWarningFlags)(peak.stats_warn - 2048u), ',');
            }
            pkdes.Add(ImportCategory.Additional_values, StatsWarnId, statsWarn);
            // stats_avail is read as StatsToCalculateFlags and joined with commas, the same way as
            // the warnings.
            pkdes.Add(ImportCategory.Additional_values, StatsAvailId, EnumDisplayNameAttribute.GetDisplayName((StatsToCalculateFlags)peak.stats_avail, ','));

            // PGF is stored in minutes to agree with its "min" unit. The raw heights and group
            // number that follow are written as stored.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, PgfId, peak.pgf.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, RawMaxYId, peak.raw_max_y);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, RawHeightId, peak.raw_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, GroupNoId, peak.gp_no);

            // Moment names are built with BaseImportSupport.BuildName, and the pairing is offset
            // by one. M0 takes m1, M1 takes m2, M2 takes m3 and M3 takes m4. Keep this pairing
            // when editing.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("moment", "M0"), peak.m1);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("moment", "M1"), peak.m2);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("moment", "M2"), peak.m3);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("moment", "M3"), peak.m4);

            // The modified amounts are keyed by names built at call time rather than by the id
            // fields used above. There is one entry each for area, height and the three user
            // slots.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("amount_modified", "Area"), peak.amt_mod_area);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("amount_modified", "Height"), peak.amt_mod_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("amount_modified", "User3"), peak.amt_mod_user3);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("amount_modified", "User4"), peak.amt_mod_user4);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("amount_modified", "User5"), peak.amt_mod_user5);

            // Widths at 10 %, 50 % (half height) and base are labelled "10", "50" and "0". All
            // three are converted with FromSecondsToMinutes.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("width", "10"), peak.width_10pc.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("width", "50"), peak.width_half.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("width", "0"), peak.width_base.FromSecondsToMinutes());

            // Plate counts are written only when the entry has at least one SIPpa record. When the
            // list is empty, none of the four theoretical-plate values are added for this peak.
            if (peakResultsDataEntry.SIPpaEntries.Any())
            {
                // The naming comes from the first SIPpa record's body_id. It is turned into a
                // string and lower-cased, so the comparisons below test against "usp" in lower
                // case.
                var bodyName = peakResultsDataEntry.SIPpaEntries[0].body_id.ToString().ToLowerInvariant();
                // When the body is not "usp", the built name and plain "theoretical_plates" both
                // receive col_eff_half. For "usp", both receive the constant 1e+25 instead.
                AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("theoretical_plates", bodyName),
                    !bodyName.Equals("usp") ? peak.col_eff_half : 1e+25);
                AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, "theoretical_plates",
                    !bodyName.Equals("usp") ? peak.col_eff_half : 1e+25);
                // The same built name is passed again here with the opposite choice. For "usp" it
                // receives col_eff_base, and otherwise 1e+25. ColEffBase follows the same rule, so
                // "usp" gets col_eff_base and any other body gets 1e+25.
                AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("theoretical_plates", bodyName),
                    bodyName.Equals("usp") ? peak.col_eff_base : 1e+25);
                AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, ColEffBase,
                    bodyName.Equals("usp") ? peak.col_eff_base : 1e+25);
            }

            // The generic "amount" and "rel_amount" names take the area-based absolute and percent
            // amounts. The height-based amounts are stored only under their own ids above.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, "amount", peak.amt_abs_area);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, "rel_amount", peak.amt_pc_area);

            // The tail factor is written twice, once under the built "asymmetry"/"ep" name and
            // once under TailFactor, with the same value.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("asymmetry", "ep"), peak.tail_factor);
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, TailFactor, peak.tail_factor);

            // The expected retention time repeats id_mth_pk_x in minutes under a built name. The
            // reference relative retention time passes rel_ret_time through FromSecondsToMinutes,
            // whereas RelRetTimeId above stores it unconverted.
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("retention_time", "expected"), peak.id_mth_pk_x.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.Additional_values, BaseImportSupport.BuildName("rel_retention_time", "reference"), peak.rel_ret_time.FromSecondsToMinutes());
        }
        #endregion Peak Table Metadata

        #region Calibration Table Metadata

        /// <summary>
        ///     Adds metadata that is specific to a calibration table.
        /// </summary>
        /// <param name="metaData">
        ///     The metaData entry to which the metadata is to be added.
        /// </param>
        private void AddCalibrationTableMetadata(IAdditionalValueMetaDataCollection metaData)
        {
            // Calibration column names are read from the method's extended dictionary with a
            // different numeric argument than the peak table uses. Only two adders are called
            // here, and both share this retriever.
            var calibrationColumnNames = new ColumnNameRetriever(m_Workbook.ExtendedDictionaryMth, 16777221u);

            AddAdditionalValuesCalibrationMetadata(metaData, calibrationColumnNames);
            AddCalibrationTableMetadataThatMapsToTorrerix(metaData, calibrationColumnNames);
        }
        #endregion Calibration Table Metadata
    }
}
