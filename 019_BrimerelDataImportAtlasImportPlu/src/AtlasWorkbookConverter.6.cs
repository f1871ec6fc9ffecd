/*
 * Turns workbook result records into the import model for peaks and calibration. CDS curve-fit
 * types are mapped onto the Torrerix enum, with the polynomial order stored as a separate value.
 * Each peak gets its half-height points, apex, rider type and rider baseline from the peak group
 * that starts nearest before it. Up to three library search hits are attached to the peak. Column
 * metadata is registered with headers looked up in the workbook's extended dictionary, falling
 * back to fixed English text when a lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;
using Mivotor.Torrerix.Evaluation;
using Mivotor.Torrerix.Evaluation.ReportCategories.Imported;
using Mivotor.Torrerix.Properties;
using Mivotor.Torrerix.RawData;
using Mivotor.Torrerix.RawDataInterfaces.AtlasDataReader;
using Mivotor.Torrerix.RawDataProviders.AtlasDataReader;
using Mivotor.Torrerix.RawDataProviders.AtlasDataReader.AtlasResultsData;
using Mivotor.Torrerix.Reporting.ReportCategories;
using Mivotor.Torrerix.Symbols;
using Mivotor.Shared.Imports.AtlasImport.Importer;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.ImportFramework.ImportedResultsFramework;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

using NumericConstants = Brimerel.ImportFramework.ImportedResultsFramework.NumericConstants;
using Utility = Brimerel.ImportFramework.ImportedResultsFramework.Utility;
using CdsCurveFitType = Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities.CurveFitType;
using CurveFitType = Mivotor.Torrerix.Data.CurveFitType;


namespace Brimerel.DataImport.AtlasImportPlugin
{
	internal sealed partial class AtlasWorkbookConverter
	{
		/// <summary>
		/// Stores the mapped type first, then fills in the polynomial order only when the mapping
		/// produced Polynomial. GetCurveFitType returns Polynomial only for Polynomial4, 5 and 6,
		/// and each of those returns from the switch after setting its order (4, 5 or 6). The reset
		/// to Linear after the switch runs only for a Polynomial result outside those three cases.
		/// </summary>
		private static void SetCurveFitType(CdsCurveFitType curveType, IComponent component)
		{
			((IPeakIdentification)component).CalibrationType.CurveFitType = GetCurveFitType(curveType);
			if (((IPeakIdentification)component).CalibrationType.CurveFitType == CurveFitType.Polynomial)
			{
				switch (curveType)
				{
					case CdsCurveFitType.Polynomial4:
						((IPeakIdentification)component).CalibrationType.PolynomOrder.Value = 4d;
						return;
					case CdsCurveFitType.Polynomial5:
						((IPeakIdentification)component).CalibrationType.PolynomOrder.Value = 5d;
						return;
					case CdsCurveFitType.Polynomial6:
						((IPeakIdentification)component).CalibrationType.PolynomOrder.Value = 6d;
						return;
				}
				((IPeakIdentification)component).CalibrationType.CurveFitType = CurveFitType.Linear;
			}
		}

		/// <summary>
		/// Unlike SetCurveFitType, this switch runs for every curve type, and only the three
		/// polynomial orders return before the default. Any other type keeps whatever
		/// GetCurveFitType stored.
		/// </summary>
		private static void SetGroupCurveFitType(CdsCurveFitType curveType, IPeakGroup component)
		{
			((IPeakIdentification)component).CalibrationType.CurveFitType = GetCurveFitType(curveType);
			switch (curveType)
			{
				case CdsCurveFitType.Polynomial4:
					((IPeakIdentification)component).CalibrationType.PolynomOrder.Value = 4d;
					return;
				case CdsCurveFitType.Polynomial5:
					((IPeakIdentification)component).CalibrationType.PolynomOrder.Value = 5d;
					return;
				case CdsCurveFitType.Polynomial6:
					((IPeakIdentification)component).CalibrationType.PolynomOrder.Value = 6d;
					return;
				default:
					if (((IPeakIdentification)component).CalibrationType.CurveFitType == CurveFitType.Polynomial)
					{
						((IPeakIdentification)component).CalibrationType.CurveFitType = CurveFitType.Linear;
					}
					return;
			}
		}

		/// <summary>
		/// The three CDS polynomial types all map to the single Polynomial value, so callers must
		/// set PolynomOrder separately to keep the degree. Any value not listed, including future
		/// enum members, maps to Linear rather than throwing.
		/// </summary>
		private static CurveFitType GetCurveFitType(CdsCurveFitType curveType)
		{
			switch (curveType)
			{
				case CdsCurveFitType.Linear:
					return CurveFitType.Linear;
				case CdsCurveFitType.Quadratic:
					return CurveFitType.Quadratic;
				case CdsCurveFitType.Cubic:
					return CurveFitType.Cubic;
				case CdsCurveFitType.Polynomial4:
				case CdsCurveFitType.Polynomial5:
				case CdsCurveFitType.Polynomial6:
					return CurveFitType.Polynomial;
				case CdsCurveFitType.PointToPoint:
					return CurveFitType.PointToPoint;
				case CdsCurveFitType.Exponential:
					return CurveFitType.Exponential;
				case CdsCurveFitType.LogLog:
					return CurveFitType.LogLog;
				default:
					return CurveFitType.Linear;
			}
		}

		/// <summary>
		/// Adds a baseline to the chromatogram only for a top-level peak group. Groups nested
		/// inside a wider group are skipped.
		/// </summary>
		private void AddBaselineEntry(DataPointList dataPointList, IChromatogramImport chromImport, PeakResultsData peakResultsDataEntry, cfs_pkg_data peakGroup)
		{
			// The bounds checks are inclusive, so the group itself counts as enclosing when it is
			// in PkgEntries. For example, a group spanning 10–20 inside another spanning 5–30
			// matches twice and gets no baseline here; the outer group matches only itself and
			// does.
			cfs_pkg_data[] enclosingGroups = peakResultsDataEntry.PkgEntries
				.Where(pkgEntry => pkgEntry.gp_left_x <= peakGroup.gp_left_x && pkgEntry.gp_right_x >= peakGroup.gp_right_x)
				.ToArray();
			if (enclosingGroups.Count() == 1)
			{
				DataPoint baselineStart, baselineEnd;
				// The end point is passed to AddBaseline before the start point, the same order
				// CreateRiderBaseline receives in SetBasicPeakProperties.
				FindBaselineStartEndValues(dataPointList, peakGroup, peakResultsDataEntry.SUPpa3Entries, out baselineStart, out baselineEnd);
				((IChromatogramImportData)chromImport).AddBaseline(baselineEnd, baselineStart);
			}
		}

		/// <summary>
		/// Keeps only hits whose peak_no equals this peak's pk_no and orders them by descending hit
		/// quality. Only the best three are added, labelled "1" to "3", and any further hits are
		/// dropped. No hits means nothing is added.
		/// </summary>
		private static void AddAdditionalLibrarySearchResults(IImportedPeakDescription pkdes, PeakResultsData peakResultsDataEntry, cfs_pk_data peak)
		{
			List<cfs_libsrchres_data> hits = peakResultsDataEntry.LibSrchResEntries
				.Where(p => p.peak_no == peak.pk_no)
				.OrderByDescending(p => p.hit_quality_index)
				.ToList();
			if (hits.Any())
			{
				// Any() has already guaranteed at least one hit, so the first branch always runs
				// here. The later checks stop after two hits when only two exist.
				int hitCount = hits.Count();
				if (hitCount >= 1)
				{
					AddLibrarySearchResultsData(pkdes, hits.ElementAt(0), "1");
				}
				if (hitCount >= 2)
				{
					AddLibrarySearchResultsData(pkdes, hits.ElementAt(1), "2");
				}
				if (hitCount >= 3)
				{
					AddLibrarySearchResultsData(pkdes, hits.ElementAt(2), "3");
				}
			}
		}

		/// <summary>
		/// Spectrum title and comment both receive the same sanitised hit text. Library path and
		/// entry number go into additional values whose names join the base id with the hit index.
		/// This keeps up to three hits from overwriting each other's keys.
		/// </summary>
		private static void AddLibrarySearchResultsData(IImportedPeakDescription pkdes, cfs_libsrchres_data data, string hitIndex)
		{
			IImportedLibrarySearchResult result = pkdes.CreateLibrarySearchHitResult();
			result.MatchId = data.hit_quality_index;
			result.LibNameId = data.library_name;
			result.SpectrumTitle = result.SpectrumCommentId = DataItemArgumentTester.SanitiseItemName(data.hit_text_info, ItemTypeId.LibrarySpectrum, Properties.Resources.AtlasImportPlugin_NameSeparator);
			pkdes.AddLibrarySearchResult(result);

			IAdditionalValueCollection additionalValues = (IAdditionalValueCollection)pkdes;
			additionalValues.Add(ImportCategory.LibrarySearchHit, Utility.BuildName(LibraryPathId, new[] { hitIndex }), data.library_path);
			additionalValues.Add(ImportCategory.LibrarySearchHit, Utility.BuildName(LibEntryNo, new[] { hitIndex }), data.library_entry_no);
		}

		private void AddLibrarySearchResultMetadata(IAdditionalValueMetaDataCollection metaData)
		{
			// Each header below uses the workbook's own column name when the retriever finds one,
			// otherwise the English literal after the null-coalescing operator.
			ColumnNameRetriever colNameFinder = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, 33554449u);

			metaData.Add(ImportCategory.PeakLibrarySearch, "nSlsHits", Properties.Resources.Header_Lib_Search_Hits, "# Library Search Hits", "\"\"", NumericConstants.GeneralFormat, DataType.Numeric, "nSlsHits", null);
			metaData.Add(ImportCategory.PeakLibrarySearch, "hitSpec", Properties.Resources.Header_Lib_Search_Hit, "Library Search Hit", "\"\"", NumericConstants.GeneralFormat, DataType.Numeric, "hitSpec", null, typeof(AtlasSlsHitParameters), null, 1, 1);
			metaData.Add(ImportCategory.LibrarySearchHit, "match", Properties.Resources.Base_Header_Hit_Quality, colNameFinder.GetName("HITQUALINDEX") ?? "Hit Quality", "\"\"", "0.00", DataType.Numeric, "match", null);
			metaData.Add(ImportCategory.LibrarySearchHit, "libName", Properties.Resources.Base_Header_Library_Name, colNameFinder.GetName("LIBNAME") ?? "Library Name", "\"\"", NumericConstants.GeneralFormat, DataType.String, "libName", null);
			metaData.Add(ImportCategory.LibrarySearchHit, "name", Properties.Resources.Base_Header_Component_Name, colNameFinder.GetName("COMPNAME") ?? "Component Name", "\"\"", NumericConstants.GeneralFormat, DataType.String, "name", null);
			metaData.Add(ImportCategory.LibrarySearchHit, "comment", Properties.Resources.Base_Header_Commment, colNameFinder.GetName("HIT_TEXTINFO") ?? "Comment", "\"\"", NumericConstants.GeneralFormat, DataType.String, "comment", null);
			metaData.Add(ImportCategory.LibrarySearchHit, LibraryPathId, Properties.Resources.Header_LibraryPath, colNameFinder.GetName("LIBPATH") ?? "Library Path", "\"\"", NumericConstants.GeneralFormat, DataType.String);
			metaData.Add(ImportCategory.LibrarySearchHit, LibEntryNo, Properties.Resources.Header_LibEntryNo, colNameFinder.GetName("LIBENTRYNUM") ?? "Lib Entry No", "\"\"", "0", DataType.Numeric);
		}

		/// <summary>
		/// Source positions are in seconds and are converted to minutes to match the data point X
		/// axis. Points are located with GetNearestDataPoint, so they snap to the nearest sample
		/// rather than being interpolated.
		/// </summary>
		private void SetBasicPeakProperties(DataPointList dataPointList, IChromatogramImport chromImport, cfs_pk_data peak, IImportedPeakDescription pkdes, PeakResultsData peakResultsDataEntry)
		{
			pkdes.TotalArea = peak.area;
			pkdes.TotalHeight = peak.fit_hght;

			double leftHalfMax = DoubleExtensions.FromSecondsToMinutes(peak.LeftXHalfMax);
			// A zero half-maximum position is treated as missing and estimated from the fitted
			// apex minus half the half-height width. For example, fit_max_x 120 s and width_half 6
			// s give 117 s, which is 1.95 min.
			if (Compare.EpsilonEquals(leftHalfMax, 0d))
			{
				leftHalfMax = DoubleExtensions.FromSecondsToMinutes(peak.fit_max_x - peak.width_half / 2d);
			}
			// The left 50% point and left tangent are set only when the time lies within the first
			// and last sample. Otherwise they keep their previous values, so out-of-range peaks
			// get no half-height point on that side.
			if (Compare.GreaterOrEqual(leftHalfMax, dataPointList.First().X) && Compare.GreaterOrEqual(dataPointList.Last.X, leftHalfMax))
			{
				DataPoint? leftPoint = GetNearestDataPoint(dataPointList, leftHalfMax);
				pkdes.Left50PercentPoint = leftPoint;
				pkdes.LeftTangent = leftPoint;
			}

			double rightHalfMax = DoubleExtensions.FromSecondsToMinutes(peak.RightXHalfMax);
			if (Compare.EpsilonEquals(rightHalfMax, 0d))
			{
				// Mirrors the left side: with fit_max_x 120 s and width_half 6 s, the estimate is
				// 123 s, which is 2.05 min.
				rightHalfMax = DoubleExtensions.FromSecondsToMinutes(peak.fit_max_x + peak.width_half / 2d);
			}
			if (Compare.GreaterOrEqual(rightHalfMax, dataPointList.First().X) && Compare.GreaterOrEqual(dataPointList.Last.X, rightHalfMax))
			{
				DataPoint? rightPoint = GetNearestDataPoint(dataPointList, rightHalfMax);
				pkdes.Right50PercentPoint = rightPoint;
				pkdes.RightTangent = rightPoint;
			}

			pkdes.LeftTangentSlope = peak.LeftFitGradient;
			pkdes.RightTangentSlope = peak.RightFitGradient;

			if (!string.IsNullOrEmpty(peak.pk_name))
			{
				pkdes.PeakName = peak.pk_name;
			}

			// The apex time comes from the fitted maximum, but its Y value is replaced with the
			// raw maximum height instead of the sampled signal value.
			DataPoint apex = GetNearestDataPoint(dataPointList, DoubleExtensions.FromSecondsToMinutes(peak.fit_max_x));
			apex.Y = peak.raw_max_y;
			pkdes.ApexPoint = apex;
			((IAdditionalValueCollection)pkdes).Add(ImportCategory.Peak, RetTime, DoubleExtensions.FromSecondsToMinutes(peak.fit_max_x));

			// Front-rider is checked first, so a peak with both feature bits set is typed
			// FrontRider. Peaks with neither bit keep whatever Type they already had.
			if (((int)peak.features & 128) != 0)
			{
				pkdes.Type = PeakTypes.FrontRider;
			}
			else if (((int)peak.features & 512) != 0)
			{
				pkdes.Type = PeakTypes.TailRider;
			}

			if (pkdes.Type == PeakTypes.FrontRider || pkdes.Type == PeakTypes.TailRider)
			{
				// Riders are additionally flagged Skimmed, and the flag is ORed into the existing
				// type value.
				pkdes.Type = pkdes.Type | PeakTypes.Skimmed;

				// Finds the group whose left edge is at or before the peak's left edge and closest
				// to it. For groups starting at 50, 100 and 140 with a peak starting at 120, the
				// distances are 70 and 20, 140 is excluded, and the group at 100 is chosen. 99999
				// is only the starting minimum, so a group farther away than that is never picked.
				double smallestDistance = 99999d;
				int nearestGroupIndex = -1;
				for (int index = 0; index < peakResultsDataEntry.PkgEntries.Count(); index++)
				{
					cfs_pkg_data group = peakResultsDataEntry.PkgEntries[index];
					// Ties keep the earlier index because the comparison below is strict.
					if (group.gp_left_x <= peak.pk_left_x)
					{
						double distance = Math.Abs(group.gp_left_x - peak.pk_left_x);
						if (distance < smallestDistance)
						{
							smallestDistance = distance;
							nearestGroupIndex = index;
						}
					}
				}

				// When no group starts at or before the peak, the rider keeps its Skimmed type but
				// gets no rider baseline.
				if (nearestGroupIndex != -1)
				{
					cfs_pkg_data nearestGroup = peakResultsDataEntry.PkgEntries[nearestGroupIndex];
					DataPoint baselineStart, baselineEnd;
					FindBaselineStartEndValues(dataPointList, nearestGroup, peakResultsDataEntry.SUPpa3Entries, out baselineStart, out baselineEnd);
					// The rider baseline spans the chosen group's baseline from start to end,
					// passed end first as in AddBaselineEntry.
					IRiderBaseline riderBaseline = chromImport.CreateRiderBaseline(baselineEnd, baselineStart);
					pkdes.RiderBaseline = riderBaseline;
				}
			}
		}

		/// <summary>
		/// Each entry pairs an import column id with the Torrerix result name passed near the end
		/// of the call, so imported values land in existing report columns. The unit argument is a
		/// quoted string literal or a chm.signalUnit term; the format argument fixes the displayed
		/// decimals.
		/// </summary>
		private static void AddPeakTableMetadataThatMapsToTorrerix(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
		{
			List<string> noArguments = new List<string>();
			string minutesUnit = string.Format("\"{0}\"", "min");

			metaData.Add(ImportCategory.Peak, "name", Properties.Resources.Base_Header_Peak_Name, colNameFinder.GetName("PK_NAME") ?? "Peak Name", "\"\"", NumericConstants.GeneralFormat, DataType.String, "name", null);
			metaData.Add(ImportCategory.Peak, "area", Properties.Resources.Base_Header_Peak_Area, colNameFinder.GetName("AREA") ?? "Area", "chm.signalUnit+\"*min\"", "0.00", DataType.Numeric, "area", null);
			// Area % and column efficiency pass extra arguments ("total", "usp") to their target
			// result; most other entries pass null, and the last two pass an empty list.
			metaData.Add(ImportCategory.Peak, AreaPc, Properties.Resources.Base_Header_Peak_AreaPC, colNameFinder.GetName("AREA_PC") ?? "Area %", "\"%\"", "0.00", DataType.Numeric, "rel_area", metaData.CreateArgs(new[] { "total" }));
			metaData.Add(ImportCategory.Peak, "height", Properties.Resources.Base_Header_Peak_Max, colNameFinder.GetName("FIT_HGHT") ?? "Corrected Height", "chm.signalUnit", "0.00", DataType.Numeric, "height", null);
			metaData.Add(ImportCategory.Peak, "start_time", Properties.Resources.Base_Header_Peak_Start, colNameFinder.GetName("PK_LEFT_X") ?? "Peak Start", minutesUnit, "0.000", DataType.Numeric, "start_time", null);
			metaData.Add(ImportCategory.Peak, "start_value", Properties.Resources.Base_Header_Peak_Start_Height, colNameFinder.GetName("PK_LEFT_Y") ?? "Peak Start Height", "chm.signalUnit", "0.000", DataType.Numeric, "start_value", null);
			metaData.Add(ImportCategory.Peak, "start_value_baseline", Properties.Resources.Base_Header_Base_Start_Height, colNameFinder.GetName("BASE_LEFT_Y") ?? "Base Start Height", "chm.signalUnit", "0.000", DataType.Numeric, "start_value_baseline", null);
			metaData.Add(ImportCategory.Peak, "stop_time", Properties.Resources.Base_Header_Peak_End, colNameFinder.GetName("PK_RIGHT_X") ?? "Peak End", minutesUnit, "0.000", DataType.Numeric, "stop_time", null);
			metaData.Add(ImportCategory.Peak, "stop_value", Properties.Resources.Base_Header_Peak_End_Height, colNameFinder.GetName("PK_RIGHT_Y") ?? "Peak End Height", "chm.signalUnit", "0.000", DataType.Numeric, "stop_value", null);
			metaData.Add(ImportCategory.Peak, "stop_value_baseline", Properties.Resources.Base_Header_Base_End_Height, colNameFinder.GetName("BASE_RIGHT_Y") ?? "Base End Height", "chm.signalUnit", "0.000", DataType.Numeric, "stop_value_baseline", null);
			metaData.Add(ImportCategory.Peak, "sig_value_baseline", Properties.Resources.Base_Header_FitRT, colNameFinder.GetName("FIT_MAX_X") ?? "Fit Retention Time", minutesUnit, "0.000", DataType.Numeric, "sig_value_baseline", null);
			metaData.Add(ImportCategory.Peak, ColEffBase, Properties.Resources.Base_Header_Efficiency_Base, colNameFinder.GetName("COL_EFF_BASE") ?? "Col Eff. Base", "\"\"", "0.00", DataType.Numeric, "theoretical_plates", metaData.CreateArgs(new[] { "usp" }));
			metaData.Add(ImportCategory.Peak, "amount", Properties.Resources.Base_Header_AmtAbsArea, colNameFinder.GetName("AMT_ABS_AREA") ?? "Amount Abs (Area)", "mg", "0.00", DataType.Numeric, "amount", null);
			metaData.Add(ImportCategory.Peak, "rel_amount", Properties.Resources.Base_Header_AmtPctArea, colNameFinder.GetName("AMT_PC_AREA") ?? "Amount % (Area)", "\"%\"", "0.00", DataType.Numeric, "rel_amount", null);
			metaData.Add(ImportCategory.Peak, RetTime, Properties.Resources.Base_Header_Fit_RT, colNameFinder.GetName("SCALED_PK_X") ?? "Fit RT", "\"min\"", "0.00", DataType.Numeric, "retention_time", noArguments);
			metaData.Add(ImportCategory.Peak, TailFactor, Properties.Resources.Base_Header_TailFactor, colNameFinder.GetName("TAIL_FACTOR") ?? "Tail Factor", "\"min\"", "0.00", DataType.Numeric, "asymmetry", noArguments);
		}

		/// <summary>
		/// These columns are tied to parameter types rather than direct result names. Of the four,
		/// only the column-efficiency-half header is looked up in the workbook; the rest use fixed
		/// English headers.
		/// </summary>
		private static void AddParameterBasedPeakMetaData(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
		{
			metaData.Add(ImportCategory.Peak, "moment", Properties.Resources.Parameters_Moments, "Moment", "\"\"", "0.00", DataType.Numeric, typeof(AtlasMomentsParameters), null, 1, 1);
			metaData.Add(ImportCategory.Peak, "width", Properties.Resources.Parameters_Widths, "Width", "\"min\"", "0.000", DataType.Numeric, typeof(AtlasWidthParameters), null, 1, 1);
			metaData.Add(ImportCategory.Peak, "amount_modified", Properties.Resources.Parameters_AmtMod, "Amount Modified", "\"\"", "0.000", DataType.Numeric, typeof(AtlasAmountModifiedParameters), null, 1, 1);
			metaData.Add(ImportCategory.Peak, "theoretical_plates", Properties.Resources.Base_Header_Efficiency_Half, colNameFinder.GetName("COL_EFF_HALF") ?? "Col Eff. Half", "\"\"", "0.00", DataType.Numeric, typeof(AtlasEfficiencyHalfParameters), null, 1, 1);
		}
	}
}
