/*
 * Turns workbook data into import results in three ways: calibration results built per peak from
 * peak results data, history entry lists written to temporary UTF-8 CSV files and attached to the
 * import, and user fields created for the sequence and then filled per sample. The Attach methods
 * share m_HistoryMessageEventType, and each sets it before calling WriteArrayEntriesToCsvFile,
 * which reads it to decide whether an empty list raises an import event. CreateSequenceUserFields
 * fills VsamUserFields, which PopulateUserFields then reads, so the create step must run before
 * any populate call. CSV column headers come from ColumnNameRetriever, which looks names up in the
 * workbook's extended dictionary and falls back to fixed English text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.RawData;
using Mivotor.Data;
using Mivotor.DataAccess;
using Mivotor.PhysicalUnits;
using Brimerel.DataImport.AtlasImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.Informatics.CDS.Processing;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.CDSDataProcessing;
using Brimerel.Informatics.CDS.Processing.CDSTypes;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;
using CurveFitType = Mivotor.Torrerix.Data.CurveFitType;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    internal sealed partial class AtlasWorkbookConverter
    {
        private static readonly string[] s_VsamCustomFieldColumnIDs = new string[]
        {
            "sup1",
            "sup2",
            "sup3",
            "sup4",
            "sup5",
            "sut1",
            "sut2",
            "sut3",
            "bad_inj_mask",
            "sam_conc",
            "blank_di",
            "rt_update_mode",
            "rf_update_mode",
            "sam_id",
            "instr_mth_id"
        };

        private static readonly string[] s_VcalCustomFieldColumnIDs = new string[]
        {
            "cup1",
            "cup2",
            "cup3",
            "cup4",
            "cup5",
            "cut1",
            "cut2",
            "cut3",
            "purity",
            "extrap_hi_type",
            "extrap_lo_type",
            "extrap_hi_pc",
            "extrap_lo_pc",
            "y_trans"
        };

        private static readonly string[] s_ISTDCustomFieldColumnIDs = new string[]
        {
            "istd_conc1",
            "istd_conc2",
            "istd_conc3",
            "istd_conc4",
            "istd_conc5",
            "istd_conc6",
            "istd_conc7",
            "istd_conc8",
            "istd_conc9",
            "istd_conc10"
        };

        private static readonly string[] s_ExcludeExtensions = new string[]
        {
            ".ana",
            ".mth",
            ".lck",
            ".usr",
            ".req"
        };

        /// <summary>
        /// Builds one calibration result per calc entry and returns a map from peak name to the id
        /// that chromImport.AddCalibrationResult returns. Only the first PeakResultsDataEntries
        /// element is read, and SQCalmEntries[0] supplies the method-wide defaults. A peak is left
        /// out of the map when it is skipped below. Two calc entries with the same pk_name make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, string> AddChromCalibrationCurveResults(ReadChannelData reader, IChromatogramImport chromImport, ISignal signal, int channelNo)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            PeakResultsData peakResultsData = reader.CD.PeakResultsDataEntries[0];
            cfs_calc_data[] sQCalcEntries = peakResultsData.SQCalcEntries;
            foreach (cfs_calc_data calcEntry in sQCalcEntries)
            {
                IImportedCalibrationResult importedCalibrationResult = chromImport.CreateCalibrationResult();
                importedCalibrationResult.PeakName = calcEntry.pk_name;
                bool usingArea;
                IEnumerable<cfs_sqcst_data> sqcstResults;
                // Peaks are skipped when the sqcst or calv tables are null or empty, or when no
                // filtered sqcst results exist for this peak. usingArea, set by the filter, picks
                // area or height responses for every later step.
                if (peakResultsData.SqcstEntries == null || !peakResultsData.SqcstEntries.Any() || peakResultsData.SQCalvEntries == null || !peakResultsData.SQCalvEntries.Any() || !GetChromFilteredSqcstResults(calcEntry.pk_name, peakResultsData.SqcstEntries, out usingArea, out sqcstResults))
                {
                    continue;
                }
                // The calibration points can be taken from another peak's entries, so the lookup
                // below matches on peakValuesSource rather than on calcEntry.pk_name.
                string peakValuesSource = GetCalibrationValuesSource(peakResultsData, calcEntry);
                // Channel 0 entries are counted as channel 1. For example, channelNo 1 accepts
                // entries with channel_number 0 or 1, while channelNo 2 accepts only 2.
                cfs_calv_data[] calibrationValues = (from entry in peakResultsData.SQCalvEntries
                                                     where entry.pk_name == peakValuesSource && (entry.channel_number == channelNo || (entry.channel_number == 0 && channelNo == 1))
                                                     select entry).ToArray();
                if (calibrationValues.Any())
                {
                    cfs_calm_data[] sQCalmEntries = peakResultsData.SQCalmEntries;
                    // With a known calibration type, Y is the raw standard area or height. With
                    // cfs_calt_unknown, a non-ISTD peak's Y is scaled by its ISTD ratio. For
                    // example, std_area 200 with istd_ratio_area 0.5 gives Y = 100. An ISTD peak
                    // keeps its raw value.
                    IEnumerable<DataPoint> source = (sQCalmEntries[0].cal_type != CalibrationTypeEnum.cfs_calt_unknown)
                        ? (from entry in calibrationValues
                           select new DataPoint(entry.std_amt, usingArea ? entry.std_area : entry.std_hght))
                        : (from entry in calibrationValues
                           select new DataPoint(entry.std_amt, (!calcEntry.is_istd) ? (usingArea ? (entry.std_area * entry.istd_ratio_area) : (entry.std_hght * entry.istd_ratio_hght)) : (usingArea ? entry.std_area : entry.std_hght)));
                    importedCalibrationResult.PointSetUsed = CalibrationPointsUsed.PointSetUnknown;
                    // Each point gets a weight from the method's default weighting formula,
                    // applied to that point's X and Y.
                    foreach (DataPoint item in source)
                    {
                        importedCalibrationResult.AddDirectCalibrationPoint(item, CalculateCalibrationPointWeight(peakResultsData.SQCalmEntries[0].weighting, item.X, item.Y));
                    }
                }
                // Only the first filtered sqcst entry supplies the fitted curve. First throws if
                // that sequence is empty.
                cfs_sqcst_data sqcstEntry = sqcstResults.First();
                SetChromCalibrationAxes(importedCalibrationResult, peakResultsData, calcEntry.is_istd, usingArea, sqcstEntry);
                importedCalibrationResult.Coeff0 = sqcstEntry.coeff0;
                importedCalibrationResult.Coeff1 = sqcstEntry.coeff1;
                importedCalibrationResult.Coeff2 = sqcstEntry.coeff2;
                importedCalibrationResult.Coeff3 = sqcstEntry.coeff3;
                importedCalibrationResult.Coeff4 = sqcstEntry.coeff4;
                importedCalibrationResult.Coeff5 = sqcstEntry.coeff5;
                importedCalibrationResult.Coeff6 = sqcstEntry.coeff6;
                importedCalibrationResult.FitType = GetCurveFitType(sqcstEntry.curve_type);
                importedCalibrationResult.ForceZero = sqcstEntry.force_thro_origin;
                importedCalibrationResult.LogLinear = false;
                importedCalibrationResult.StandardError = sqcstEntry.std_error;
                // The order is one less than the coefficient count. For example, num_coeffs 2
                // (offset and slope) gives order 1.
                importedCalibrationResult.Order = sqcstEntry.num_coeffs - 1;
                // calibrationValues is an empty array here when no calv entry matched the source
                // peak and channel.
                AddAdditionalChromCalibrationData(importedCalibrationResult.AdditionalData, calibrationValues);
                // use_def picks between the method defaults in SQCalmEntries[0] and the peak's own
                // settings, for weighting and both transformations alike.
                WeightFormula calculationWeight = (calcEntry.use_def ? peakResultsData.SQCalmEntries[0].weighting : calcEntry.weighting);
                TransformationType xTransformation = (calcEntry.use_def ? peakResultsData.SQCalmEntries[0].x_trans : calcEntry.x_trans);
                TransformationType yTransformation = (calcEntry.use_def ? peakResultsData.SQCalmEntries[0].y_trans : calcEntry.y_trans);
                // The correlation coefficient is added only for an unweighted, untransformed
                // linear fit that is not forced through zero. It is taken as the square root of
                // the coefficient of determination, so coeff_of_det 0.81 gives 0.9. Abs keeps a
                // slightly negative value from producing NaN.
                if (importedCalibrationResult.FitType == CurveFitType.CurveFitLinear && !importedCalibrationResult.ForceZero && calculationWeight == WeightFormula.CalcWght_NO && xTransformation == TransformationType.TransformNone && yTransformation == TransformationType.TransformNone)
                {
                    importedCalibrationResult.AdditionalData.Add(ImportCategory.Response, CorrelationCoeff, Math.Sqrt(Math.Abs(sqcstEntry.coeff_of_det)));
                }
                importedCalibrationResult.AdditionalData.Add(ImportCategory.Response, "coeffOfDet", sqcstEntry.coeff_of_det);
                importedCalibrationResult.AdditionalData.Add(ImportCategory.Response, "standard_deviation", sqcstEntry.std_error);
                importedCalibrationResult.AdditionalData.Add(ImportCategory.Response, "calibration_weight", GetCalibrationWeighting(calculationWeight).ToString());
                // calibration_type is added only when the signal leads to a processing method with
                // at least one component. It is built from the first component, with the fit,
                // weight and zero handling replaced by this curve's values.
                if (signal != null && signal.Chromatogram != null && signal.Chromatogram.Injection != null && signal.Chromatogram.Injection.ProcessingMethod != null && signal.Chromatogram.Injection.ProcessingMethod.Components.Count > 0)
                {
                    CalibrationType calibrationType = new CalibrationType(signal.Chromatogram.Injection.ProcessingMethod.Components.First());
                    calibrationType.CurveFitType = GetCurveFitType(sqcstEntry.curve_type);
                    calibrationType.Weight = GetCalibrationWeighting(calculationWeight);
                    calibrationType.ZeroType = (sqcstEntry.force_thro_origin ? CalibrationZeroType.ForceZero : CalibrationZeroType.Offset);
                    importedCalibrationResult.AdditionalData.Add(ImportCategory.Response, "calibration_type", calibrationType.ToString());
                }
                importedCalibrationResult.AdditionalData.Add(ImportCategory.Response, CalFitEqn, sqcstEntry.coeff_eq);
                string calibrationId = chromImport.AddCalibrationResult(importedCalibrationResult);
                dictionary.Add(calcEntry.pk_name, calibrationId);
            }
            return dictionary;
        }

        /// <summary>
        /// Stores value as a number, unless it equals 1e+25 within Compare.EpsilonEquals. In that
        /// case the text "N/C" is stored instead.
        /// </summary>
        private static void AddNumericAdditionalValue(IAdditionalValueCollection pkdes, ImportCategory category, string variableName, double value)
        {
            if (Compare.EpsilonEquals(value, 1e+25))
            {
                pkdes.Add(category, variableName, "N/C");
            }
            else
            {
                pkdes.Add(category, variableName, value);
            }
        }

        private void AttachChangeHistoryFile(IAssociatedFileList associatedFiles)
        {
            // Warning makes an empty change history raise a warning event. The file is attached
            // only when the CSV was written, so nothing is attached for an empty history.
            m_HistoryMessageEventType = ImportEventType.Warning;
            if (WriteArrayEntriesToCsvFile(m_Workbook.VhistEntries, out m_ChangeHistoryTempFilename, GetChangeHistoryColumnNames(), Resources.AtlasWorkbookConverter_ChangeHistory, CheckForAnyEntries))
            {
                AttachFile(associatedFiles, m_ChangeHistoryTempFilename, "AtlasChangeHistory.csv", Resources.AtlasWorkbookConverter_ChangeHistory);
            }
        }

        private List<string> GetChangeHistoryColumnNames()
        {
            List<string> list = new List<string>();
            // The list order is the column order passed to each entry's WriteHistory. A column
            // whose id has no dictionary name gets the English default after ??.
            ColumnNameRetriever columnNameRetriever = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, 184614926u);
            list.Add(columnNameRetriever.GetName("DATE") ?? "Date");
            list.Add(columnNameRetriever.GetName("WHO") ?? "User Name");
            list.Add(columnNameRetriever.GetName("FROM") ?? "Computer");
            list.Add(columnNameRetriever.GetName("CHANGE") ?? "Change");
            list.Add(columnNameRetriever.GetName("TABLEID") ?? "Table");
            list.Add(columnNameRetriever.GetName("ROW") ?? "Row");
            list.Add(columnNameRetriever.GetName("TOROW") ?? "To Row");
            list.Add(columnNameRetriever.GetName("FIELD") ?? "Field");
            list.Add(columnNameRetriever.GetName("NEWVALUE") ?? "New Value");
            list.Add(columnNameRetriever.GetName("OLDVALUE") ?? "Old Value");
            list.Add(columnNameRetriever.GetName("TRANSDATAID") ?? "Data Id");
            list.Add(columnNameRetriever.GetName("TRANSUSERNAME") ?? "Full Name");
            list.Add(columnNameRetriever.GetName("DESCRIPTION") ?? "Change Description");
            list.Add(columnNameRetriever.GetName("METHODID") ?? "Method Id");
            return list;
        }

        private void AttachAuditHistoryFile(IAssociatedFileList associatedFiles)
        {
            // FatalError here means an empty audit list raises no event, because
            // WriteArrayEntriesToCsvFile skips the message for that event type. It still returns
            // false, so no file is attached.
            m_HistoryMessageEventType = ImportEventType.FatalError;
            if (WriteArrayEntriesToCsvFile(m_Workbook.AudevtEntries, out m_AuditHistoryTempFilename, GetAudevtColumnNames(), Resources.AtlasWorkbookConverter_AuditHistory, CheckForAnyEntries))
            {
                AttachFile(associatedFiles, m_AuditHistoryTempFilename, "AtlasAuditHistory.csv", Resources.AtlasWorkbookConverter_AuditHistory);
            }
        }

        private List<string> GetAudevtColumnNames()
        {
            List<string> list = new List<string>();
            ColumnNameRetriever columnNameRetriever = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, 218103934u);
            list.Add(columnNameRetriever.GetName("EVTDATE") ?? "Date");
            list.Add(columnNameRetriever.GetName("USERID") ?? "User Name");
            list.Add(columnNameRetriever.GetName("USERNAME") ?? "Full Name");
            list.Add(columnNameRetriever.GetName("COMPUTER") ?? "Computer");
            list.Add(columnNameRetriever.GetName("EVENTID") ?? "Event");
            list.Add(columnNameRetriever.GetName("APPID") ?? "Application");
            list.Add(columnNameRetriever.GetName("RESPONSE") ?? "User Response");
            list.Add(columnNameRetriever.GetName("ERROR") ?? "Message");
            list.Add(columnNameRetriever.GetName("CONTEXT") ?? "Context");
            return list;
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file and returns its name. Only an IOException is
        /// caught. It is rethrown wrapped with the data name and the temp folder, and the folder is
        /// left blank if it cannot be read either.
        /// </summary>
        private static void GetTemporaryFile(out string tempFilename, string dataName)
        {
            try
            {
                tempFilename = Path.GetTempFileName();
            }
            catch (IOException ex)
            {
                Console.WriteLine(ex.Message);
                string tempPath;
                try
                {
                    tempPath = Path.GetTempPath();
                }
                catch
                {
                    tempPath = string.Empty;
                }
                throw new Exception(string.Format(Resources.AtlasWorkbookConverter_TempFileCreationError, dataName, tempPath), ex);
            }
        }

        /// <summary>
        /// Gives WriteArrayEntriesToCsvFile the plain rule that a CSV is written whenever the list
        /// has any entries.
        /// </summary>
        private static bool CheckForAnyEntries(ArrayList entries)
        {
            return entries.Count > 0;
        }

        /// <summary>
        /// Only the first entry's AuthStatus decides whether the authorization history is written.
        /// The first entry must be a cfs_anast_data, or the cast throws.
        /// </summary>
        private static bool CheckForAnyAuthorizationEntries(ArrayList entries)
        {
            return entries.Count > 0 && ((cfs_anast_data)entries[0]).AuthStatus;
        }

        /// <summary>
        /// Returns true only after every entry has been written to a new temporary file.
        /// tempFileName stays empty when checkEntries rejects the list. Every entry must implement
        /// IHistory, or the foreach cast throws. Any write failure is rethrown wrapped in the same
        /// temp-file error. In that case the file already created stays on disk, and its name is
        /// still in tempFileName.
        /// </summary>
        private bool WriteArrayEntriesToCsvFile(ArrayList entries, out string tempFileName, List<string> columns, string dataName, Func<ArrayList, bool> checkEntries)
        {
            tempFileName = string.Empty;
            if (checkEntries(entries))
            {
                GetTemporaryFile(out tempFileName, dataName);
            }
            else
            {
                if (m_HistoryMessageEventType != ImportEventType.FatalError)
                {
                    string text = string.Format(Resources.AtlasWorkbookConverter_NoHistoryMessage, dataName);
                    ImportEventArgs importEventArgs = ImportEventArgs.General(m_HistoryMessageEventType, text);
                    ImportHelper.RaiseImportEvent(this, importEventArgs);
                }
                return false;
            }
            if (string.IsNullOrEmpty(tempFileName))
            {
                return false;
            }
            try
            {
                using (StreamWriter writer = new StreamWriter(tempFileName, append: false, Encoding.UTF8))
                {
                    // The header row is requested only for the first entry, so the file has one
                    // header followed by one block per entry.
                    bool writeHeaderOnce = true;
                    foreach (IHistory item in entries)
                    {
                        item.WriteHistory(writer, writeHeaderOnce, columns);
                        writer.Flush();
                        writeHeaderOnce = false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The temp path only adds detail to the message. A failure to read it is ignored
                // so that the original write exception is the one reported.
                Console.WriteLine(ex.Message);
                string tempPath = string.Empty;
                try
                {
                    tempPath = Path.GetTempPath();
                }
                catch
                {
                }
                throw new Exception(string.Format(Resources.AtlasWorkbookConverter_TempFileCreationError, dataName, tempPath), ex);
            }
        }

        /// <summary>
        /// The generated temp file becomes an associated file under a fixed display name. Its
        /// comment records the data kind and the workbook folder it came from.
        /// </summary>
        private void AttachFile(IAssociatedFileList associatedFiles, string tempFileName, string associatedFileName, string attachedFileType)
        {
            IAssociatedFile associatedFile = new AssociatedFile(tempFileName, false, "");
            associatedFile.Name = associatedFileName;
            associatedFile.Comment = string.Format(Resources.AtlasWorkbookConverter_AttachedGeneratedFileComment, attachedFileType, m_DataId.WorkbookFolder);
            associatedFiles.Add(associatedFile);
        }

        private void AttachAuthorizationHistoryFile(IAssociatedFileList associatedFiles)
        {
            m_HistoryMessageEventType = ImportEventType.FatalError;
            // As for audit history, FatalError suppresses the no-entries message.
            // CheckForAnyAuthorizationEntries also treats a first entry without AuthStatus as
            // empty.
            if (WriteArrayEntriesToCsvFile(m_Workbook.AnastEntries, out m_AuthorizationHistoryTempFilename, GetAuthorizationHistoryColumnNames(), Resources.AtlasWorkbookConverter_AuthorizationHistory, CheckForAnyAuthorizationEntries))
            {
                AttachFile(associatedFiles, m_AuthorizationHistoryTempFilename, "AtlasAuthorizationHistory.csv", Resources.AtlasWorkbookConverter_AuthorizationHistory);
            }
        }

        private List<string> GetAuthorizationHistoryColumnNames()
        {
            List<string> list = new List<string>();
            ColumnNameRetriever columnNameRetriever = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, 7u);
            list.Add(columnNameRetriever.GetName("AUTHREASON") ?? "Authorization Reason");
            list.Add(columnNameRetriever.GetName("AUTH_DATE") ?? "Authorization Date");
            list.Add(columnNameRetriever.GetName("USER_NAME") ?? "User Name");
            list.Add(columnNameRetriever.GetName("USER_ID") ?? "User Id");
            return list;
        }

        /// <summary>
        /// Registers one sequence custom field per workbook field entry. The field's display name
        /// comes from the matching extended dictionary column, compared without regard to case.
        /// </summary>
        private void CreateSequenceUserFields()
        {
            if (m_Sequence.Injections.CustomFields == null || m_Workbook == null)
            {
                return;
            }
            // Only extended dictionary rows for this table id are searched for column names.
            ReadOnlyCollection<cfs_exdd_data> readOnlyCollection = m_Workbook.ExtendedDictionary.FilterByTableId(184614918u);
            foreach (cfs_field_data fieldEntry in m_Workbook.FieldEntries)
            {
                string columnId = fieldEntry.column_id;
                cfs_exdd_data exddEntry = readOnlyCollection.Where((cfs_exdd_data col) => string.Equals(col.ColumnId, columnId, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                Type fieldType = typeof(string);
                // Field types other than "Float" and "Integer", compared case-sensitively, become
                // string fields.
                if (fieldEntry.field_type == "Float")
                {
                    fieldType = typeof(float);
                }
                else if (fieldEntry.field_type == "Integer")
                {
                    fieldType = typeof(int);
                }
                string text = columnId;
                // A custom field is created only when the dictionary has a matching column. The
                // column id is still added to VsamUserFields, and PopulateUserFields skips it
                // later because no field has that mapping name.
                if (exddEntry != null)
                {
                    string columnName = exddEntry.ColumnName;
                    string displayName = columnName;
                    CustomFieldGenerator.CreateCustomField(m_Sequence.Injections.CustomFields, m_Workbook, text, columnName, displayName, fieldType);
                }
                VsamUserFields.Add(text);
            }
        }

        /// <summary>
        /// Copies each sample's user field values into the matching custom field values, using the
        /// names that CreateSequenceUserFields gathered.
        /// </summary>
        private void PopulateUserFields(ICustomFieldValueCollection customFieldValueCollection, cfs_vsam_data cfs_vsam_data)
        {
            foreach (string vsamUserField in VsamUserFields)
            {
                if (customFieldValueCollection.ContainsMappingName(vsamUserField))
                {
                    ICustomFieldValue customFieldValue = customFieldValueCollection.GetByMappingName(vsamUserField);
                    object value;
                    // TryGetValue leaves value null for a missing key, so missing and null user
                    // fields both leave the custom field unchanged.
                    cfs_vsam_data.UserFields.TryGetValue(vsamUserField, out value);
                    if (value != null)
                    {
                        CustomFieldManager.SetCustomFieldValue(value, customFieldValue);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up display names of columns in one extended dictionary table. The rows are
        /// filtered once when the object is built, and each GetName call reuses them.
        /// </summary>
        internal class ColumnNameRetriever
        {
            private readonly ReadOnlyCollection<cfs_exdd_data> m_Collection;

            public ColumnNameRetriever(IEnumerable<cfs_exdd_data> collection, uint tableFilterId)
            {
                m_Collection = collection.FilterByTableId(tableFilterId);
            }

            /// <summary>
            /// Matches the column id exactly and case-sensitively, and returns the first match. It
            /// returns null when there is none, which is what lets callers supply a default with
            /// ??.
            /// </summary>
            public string GetName(string columnId)
            {
                string[] names = m_Collection.Where((cfs_exdd_data column) => column.ColumnId.Equals(columnId)).Select((cfs_exdd_data column) => column.ColumnName).ToArray();
                if (names.Any())
                {
                    return names.First();
                }
                return null;
            }
        }
    }
}
