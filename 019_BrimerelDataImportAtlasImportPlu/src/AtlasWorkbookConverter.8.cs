/*
 * Registers and fills the calibration fields of the ATLAS import, and supplies the calculations
 * that shape an imported calibration graph. The two metadata methods declare the per-point and the
 * table-level additional values. AddAdditionalChromCalibrationData later writes per-point values
 * under names built from the same Cal...Id constants plus a 1-based point index.
 * GetChromFilteredSqcstResults chooses the sqcst rows for a peak, preferring area over height. Its
 * usingArea flag then drives the label and unit choice in SetChromCalibrationAxes.
 * CalculateCalibrationPointWeight and GetCalibrationValuesSource are standalone helpers that turn
 * a weighting mode or a response-factor mode into a value.
 */
#define TRACE

namespace Brimerel.DataImport.AtlasImportPlugin {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	using Mivotor.Torrerix.Data;
	using Mivotor.Torrerix.Evaluation.ProcessingMethod;
	using Mivotor.Torrerix.Evaluation.ReportCategories.Imported;
	using Mivotor.Torrerix.Quantities;

	using Brimerel.DataImport.AtlasImportPlugin.Properties;

	using Brimerel.ImportFramework.BaseImportFramework;
	using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
	using Brimerel.ImportFramework.ImportedResultsFramework;
	using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
	using Brimerel.Informatics.CDS.Processing.CDSAtlasChromImportInterfaces;
	using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
	using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
	using Brimerel.Informatics.CDS.Processing.CDSSignalAndChannelDataAccess;
	using Brimerel.ImportFramework;
	using ImportedResultsFramework = Brimerel.ImportFramework.ImportedResultsFramework;

	/// <summary>
	/// Class for supporting the conversion of a standard ATLAS Excel Chromatogram Report to a Torrerix 6.8 Data Set containing an Imported Fit Calibration Graph.
	/// </summary>
	internal sealed partial class AtlasWorkbookConverter {
		/// <summary>
		/// Declares one additional value per calibration-point column. The display header comes
		/// from the workbook's own column name via colNameFinder, and the literal English text is
		/// used only when GetName returns null. Except for the fit equation, every entry is tagged
		/// with typeof(AtlasCalibPointParameters), and each of those ids has a matching indexed
		/// value written in AddAdditionalChromCalibrationData.
		/// </summary>
		private static void AddAdditionalValuesCalibrationMetadata(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder) {
			// The fit equation is the only entry here with no parameter type and no workbook
			// column lookup, so its header is always the fixed "Fit Equation".
			metaData.Add(ImportCategory.IdentificationSet, CalFitEqn, "FitEquation", "Fit Equation", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.String);
			metaData.Add(ImportCategory.IdentificationSet, CalDilFactorId, Resources.Header_DilutionFactor, colNameFinder.GetName("STD_DIL_FACTOR") ?? "Standard Dil. Factor", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalChannelNoId, Resources.Header_ChannelNumber, colNameFinder.GetName("CHANNEL_NO") ?? "Channel No.", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalInjStatId, Resources.Header_InjStatus, colNameFinder.GetName("INJ_STAT") ?? "Inj. Status", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalInjNoId, Resources.Header_InjNo, colNameFinder.GetName("SAM_INJ_NO") ?? "Injection No.", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalIstdRatAreaId, Resources.Header_ISTDRatioArea, colNameFinder.GetName("ISTD_RATIO_AREA_DISP") ?? "ISTD Ratio Area", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalIstdRatHeightId, Resources.Header_ISTDRatioHeight, colNameFinder.GetName("ISTD_RATIO_HGHT_DISP") ?? "ISTD Ratio Height", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalPeakNameId, Resources.Header_PeakName, colNameFinder.GetName("PK_NAME") ?? "Peak Name", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.String, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalRfAreaId, Resources.Header_RFArea, colNameFinder.GetName("RF_AREA") ?? "RF(Area)", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalRfHeightId, Resources.Header_RFHeight, colNameFinder.GetName("RF_HGHT") ?? "RF(Height)", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalRrfAreaId, Resources.Header_RRFArea, colNameFinder.GetName("RRF_AREA") ?? "RRF(Area)", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalRrfHeightId, Resources.Header_RRFHeight, colNameFinder.GetName("RRF_HGHT") ?? "RRF(Height)", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalSamNoId, Resources.Header_SampleNo, colNameFinder.GetName("SAM_NO") ?? "Sample No.", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.Double, typeof(AtlasCalibPointParameters));
			// The standard amount is the one point field with a fixed unit, the quoted literal
			// "mg". This matches the X axis unit set in SetChromCalibrationAxes.
			metaData.Add(ImportCategory.IdentificationSet, CalStdAmountId, Resources.Header_StdAmount, colNameFinder.GetName("STD_AMT") ?? "Std. Amount", String.Format("\"{0}\"", "mg"), "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			// Area and height units are expressions rather than literals. Area concatenates the
			// chromatogram signal unit with "*min", while height on the next entries uses the
			// signal unit alone.
			metaData.Add(ImportCategory.IdentificationSet, CalStdAreaId, Resources.Header_StdArea, colNameFinder.GetName("STD_AREA") ?? "Std. Area", "chm.signalUnit+\"*min\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalStdConcId, Resources.Header_StdConc, colNameFinder.GetName("STD_CONC") ?? "Std. Concentration", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalStdHeightId, Resources.Header_StdHeight, colNameFinder.GetName("STD_HGHT") ?? "Std. Height", "chm.signalUnit", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalStdIdId, Resources.Header_StdID, colNameFinder.GetName("STD_ID") ?? "Std. Id", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.String, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalStdPurityId, Resources.Header_StdPurity, colNameFinder.GetName("STD_PURITY") ?? "Std. Purity", "\"\"", "0", DataType.Double, typeof(AtlasCalibPointParameters));
			metaData.Add(ImportCategory.IdentificationSet, CalStdVolId, Resources.Header_StdVolume, colNameFinder.GetName("STD_VOLUME") ?? "Std. Volume", "\"\"", "0.00", DataType.Double, typeof(AtlasCalibPointParameters));
		}

		/// <summary>
		/// Declares the table-level calibration fields, which describe the fit as a whole rather
		/// than single points. Most use the overload that repeats the id as an extra argument with
		/// a null after it. The coefficient entry alone is tagged with AtlasCalibCoeffParameters.
		/// </summary>
		private static void AddCalibrationTableMetadataThatMapsToTorrerix(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder) {
			metaData.Add(ImportCategory.IdentificationSet, "calCoefficient", "Calibration Coefficient", "Coefficient", "\"\"", "0.00", DataType.Double, "calCoefficient", null, typeof(AtlasCalibCoeffParameters));
			metaData.Add(ImportCategory.IdentificationSet, "calibration_type", "Calibration Type", " Cal. Type", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.String, "calibration_type", null);
			metaData.Add(ImportCategory.IdentificationSet, "coeffOfDet", "Coefficient of Determination", "Coeff. of Det", "\"\"", "0.000", DataType.Double, "coeffOfDet", null);
			// The correlation coefficient is keyed by the CorrelationCoeff constant and uses the
			// shorter overload, without the repeated id and null arguments.
			metaData.Add(ImportCategory.IdentificationSet, CorrelationCoeff, "Correlation Coefficient", "Correlation Coeff.", "\"\"", "0.000", DataType.Double);
			metaData.Add(ImportCategory.IdentificationSet, "nCalpoints", "No. of Calibration Points", "No. of Points", "\"\"", "0", DataType.Double, "nCalpoints", null);
			// Here the workbook's WEIGHTING column name fills the second, name slot, not the
			// header slot used by the point entries. The header stays the fixed "Weighting".
			metaData.Add(ImportCategory.IdentificationSet, "calibration_weight", colNameFinder.GetName("WEIGHTING") ?? "Weighting", "Weighting", "\"\"", ImportedResultsFramework.NumericConstants.GeneralFormat, DataType.String, "calibration_weight", null);
		}

		/// <summary>
		/// Returns the least-squares weight of one calibration point for the given weighting mode.
		/// Concentration gives 1/x, Response gives 1/y, and the squared modes give 1/x² or 1/y².
		/// For example, Concentration2 with x = 4 gives 1/16 = 0.0625. A zero value in the relevant
		/// coordinate, or any other weighting mode, leaves the weight at 1.0, so the result is
		/// never infinite.
		/// </summary>
		private static double CalculateCalibrationPointWeight(WeightFormula weighting, double xValue, double yValue) {
			double weight = 1.0;
			switch (weighting) {
				case WeightFormula.Concentration:
					if (!Compare.EpsilonEquals(xValue, 0)) {
						weight = 1.0 / xValue;
					}
					break;
				case WeightFormula.Response:
					if (!Compare.EpsilonEquals(yValue, 0)) {
						weight = 1.0 / yValue;
					}
					break;
				case WeightFormula.Concentration2:
					if (!Compare.EpsilonEquals(xValue, 0)) {
						weight = 1.0 / Math.Pow(xValue, 2);
					}
					break;
				case WeightFormula.Response2:
					if (!Compare.EpsilonEquals(yValue, 0)) {
						weight = 1.0 / Math.Pow(yValue, 2);
					}
					break;
			}

			return weight;
		}

		/// <summary>
		/// Chooses the Y axis label from the calibration type. External types plot raw area or
		/// height. For Internal, the ISTD peak itself plots its raw response while other peaks plot
		/// the ratio to the ISTD. Any other type yields an empty label, which
		/// SetChromCalibrationAxes also uses as the Y quantity.
		/// </summary>
		private static String GetCalibrationYAxisLabel(CalibrationTypeEnum calType, Boolean isIstd, Boolean showArea) {
			String yAxisLabel;
			switch (calType) {
				case CalibrationTypeEnum.External:
				case CalibrationTypeEnum.External_n:
					yAxisLabel =  showArea ? "Area" : "Height";
					break;
				case CalibrationTypeEnum.Internal:
					if (isIstd) {
						yAxisLabel = showArea ? "Area" : "Height";
					}
					else {
						yAxisLabel = showArea ? "Area Ratio" : "Height Ratio";
					}
					break;
				default:
					yAxisLabel = String.Empty;
					break;
			}

			return yAxisLabel;
		}

		/// <summary>
		/// Collects the sqcst rows of one peak and reports whether any exist. Area-calibrated rows
		/// win. Height rows are looked at only when no area row matches, and usingArea is cleared
		/// only in that case. When neither matches, the method returns false, with usingArea still
		/// true and filteredSqcst an empty array.
		/// </summary>
		private static Boolean GetChromFilteredSqcstResults(String peakName, cfs_sqcst_data[] sqcstData, out Boolean usingArea, out IEnumerable<cfs_sqcst_data> filteredSqcst) {
			// Unidentified peaks appear in the sqcst data with an empty pk_name, so the display
			// string must be mapped before matching.
			if (peakName == UnidentifiedString) {
				peakName = String.Empty; // no peak
			}

			usingArea = true;
			// ToArray materialises the filter once, so the Any check and later enumeration by the
			// caller do not re-run the query.
			filteredSqcst = sqcstData.Where(entry => entry.pk_name == peakName && entry.UseAreaCalibration()).ToArray();
			if (!filteredSqcst.Any()) {
				filteredSqcst = sqcstData.Where(entry => entry.pk_name == peakName && entry.UseHeightCalibration()).ToArray();
				if (!filteredSqcst.Any()) {
					return false;
				}
				usingArea = false;
			}

			return true;
		}

		/// <summary>
		/// Fits both axes to the plotted points, so DirectPoints must already be filled. If it is
		/// empty, the fallback maxima of 1.0 and 1000.0 are used.
		/// </summary>
		private static void SetChromCalibrationAxes(IImportedCalibrationResult calibResult, PeakResultsData peakResultsDataEntry, Boolean isIstd, Boolean usingArea, cfs_sqcst_data sqcstRow) {
			calibResult.XAxis.Min = 0;
			// Leaves 10% headroom past the largest amount. For example, a largest X of 20 gives a
			// maximum of 22.
			calibResult.XAxis.Max = calibResult.DirectPoints.Any() ? calibResult.DirectPoints.Max(p => p.Point.X) * 1.1 : 1.0;
			calibResult.XAxis.Label = "Amount";
			calibResult.XAxis.Unit = "mg";
			calibResult.XAxis.Quantity = "Amount";

			// Reads the calibration type from the first SQCalmEntries element, so that list must
			// hold at least one entry.
			String yAxisLabel = GetCalibrationYAxisLabel(peakResultsDataEntry.SQCalmEntries[0].cal_type, isIstd, usingArea);
			// A negative intercept (coeff0) lowers the Y minimum so the fitted line's start stays
			// visible. For example, coeff0 = -5 gives a minimum of -5, while any positive
			// intercept keeps it at 0.
			calibResult.YAxis.Min = Math.Min(sqcstRow.coeff0, 0);
			calibResult.YAxis.Max = calibResult.DirectPoints.Any() ? calibResult.DirectPoints.Max(p => p.Point.Y) * 1.1 : 1000.0;
			calibResult.YAxis.Label = yAxisLabel;
			calibResult.YAxis.Unit = usingArea ? "mVs" :
				"mV";
			calibResult.YAxis.Quantity = yAxisLabel;
		}

		/// <summary>
		/// Writes the values of each calibration point under indexed names. The first row of
		/// filteredCalv gets index "1", the next "2", and so on, so the enumeration order fixes the
		/// numbering. The index is formatted with the invariant culture so the names do not depend
		/// on the machine's locale. The fields mirror the point metadata, without the fit equation.
		/// </summary>
		private static void AddAdditionalChromCalibrationData(IAdditionalValueCollection coll, IEnumerable<cfs_calv_data> filteredCalv) {
			Int32 i = 1;
			foreach (var details in filteredCalv) {
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalDilFactorId, i.ToString(CultureInfo.InvariantCulture)), details.DilutionFactor);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalChannelNoId, i.ToString(CultureInfo.InvariantCulture)), details.channel_number);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalInjStatId, i.ToString(CultureInfo.InvariantCulture)), details.inj_stat);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalInjNoId, i.ToString(CultureInfo.InvariantCulture)), details.injection_number);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalIstdRatAreaId, i.ToString(CultureInfo.InvariantCulture)), details.istd_ratio_area);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalIstdRatHeightId, i.ToString(CultureInfo.InvariantCulture)), details.istd_ratio_hght);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalPeakNameId, i.ToString(CultureInfo.InvariantCulture)), details.pk_name);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalRfAreaId, i.ToString(CultureInfo.InvariantCulture)), details.rf_area);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalRfHeightId, i.ToString(CultureInfo.InvariantCulture)), details.rf_hght);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalRrfAreaId, i.ToString(CultureInfo.InvariantCulture)), details.rrf_area);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalRrfHeightId, i.ToString(CultureInfo.InvariantCulture)), details.rrf_hght);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalSamNoId, i.ToString(CultureInfo.InvariantCulture)), details.sample_number);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalStdAmountId, i.ToString(CultureInfo.InvariantCulture)), details.std_amt);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalStdAreaId, i.ToString(CultureInfo.InvariantCulture)), details.std_area);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalStdConcId, i.ToString(CultureInfo.InvariantCulture)), details.std_conc);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalStdHeightId, i.ToString(CultureInfo.InvariantCulture)), details.std_hght);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalStdIdId, i.ToString(CultureInfo.InvariantCulture)), details.std_id);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalStdPurityId, i.ToString(CultureInfo.InvariantCulture)), details.std_purity);
				coll.Add(ImportCategory.IdentificationSet, (String)BaseImportSupport.BuildName(CalStdVolId, i.ToString(CultureInfo.InvariantCulture)), details.std_volume);
				i++;
			}
		}

		/// <summary>
		/// Gives the peak name whose calibration values apply to calcEntry. For the Named and Last
		/// response-factor modes, it looks in SQCalcEntries for an entry named after named_pk_id.
		/// If one is found, that name is returned, which by the filter equals named_pk_id.
		/// Otherwise, and for every other mode, the entry's own pk_name is returned. For example, a
		/// Named entry for peak B with named_pk_id "A" yields "A" only when an entry called "A"
		/// exists.
		/// </summary>
		private String GetCalibrationValuesSource(PeakResultsData peakResultsDataEntry, cfs_calc_data calcEntry) {
			String peakName = calcEntry.pk_name;
			if (calcEntry.rf_mode == ResponseFactorMode.Named || calcEntry.rf_mode == ResponseFactorMode.Last) {
				var calcNameEntries = peakResultsDataEntry.SQCalcEntries.Where(p => p.pk_name == calcEntry.named_pk_id).ToArray();
				if(calcNameEntries.Any()) {
					peakName = calcNameEntries.First().pk_name;
				}
			}

			return peakName;
		}
	}
}
