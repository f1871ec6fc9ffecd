/*
 * Turns an Atlas workbook into a sequence by building injections from the workbook's sample and
 * injection records, then channels, processing methods and components, then attaching files.
 * Convert drives the fixed order: CreateInjections fills the per-injection dictionaries that the
 * channel, method and component steps then read. SanitiseInjectionStates corrects statuses
 * afterwards, and workbook-folder files, history files and instrument-method CFSML files are added
 * to the sequence's associated files. Most attach and commit failures are raised as import events
 * rather than thrown, so one bad item doesn't stop the rest of the import.
 */
namespace Brimerel.DataImport.AtlasImportPlugin
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using Mivotor.Torrerix.Data;

	using Brimerel.DataImport.AtlasImportPlugin.Properties;
	using Brimerel.DataImport.Utilities;
	using Brimerel.Informatics.CDS.Processing;
	using Brimerel.Informatics.CDS.Processing.AtlasDataId;
	using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
	using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
	using Brimerel.Informatics.CDS.Processing.DataSetMgr;
	using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;
	using Brimerel.ImportFramework.ImportedResultsFramework;

	internal sealed partial class AtlasWorkbookConverter
	{
		private const string ProcessingMethodNameFormat = "{0}:{1}";
		private const string MethodNameSeparator = "|||";
		private const string AliasPrefix = "Alias::";
		/// <summary>
		/// Matches names holding eight digits, a dot, one letter and two digits, such as
		/// "12345678.A01". The pattern isn't anchored, so a match anywhere in the file name counts.
		/// </summary>
		private const string DataFilePattern = @"([0-9]{8})\.[A-Za-z]([0-9]{2})";
		private const string UnidentifiedString = "_?Unident";
		private const string UnidentifiedStringInCM = "Unidentified";
		private const double detectionSettingEqualityTolerance = 0.0001;

		/// <summary>
		/// Filled in CreateInjections with one entry per injection, holding the calibration method
		/// id, or mth_id when the injection has no calib_mth_id.
		/// </summary>
		private readonly IDictionary<IInjection, string> m_CalibrationMethodNames;
		private readonly IDictionary<int, string> m_ChannelNumberNames;
		private readonly DataId m_DataId;
		/// <summary>
		/// Each key is a freshly created injection, so Add never meets a duplicate; Convert walks
		/// this map to build channels for each injection.
		/// </summary>
		private readonly IDictionary<IInjection, InjectionData> m_InjectionDataItems;
		private readonly IDictionary<IInjection, string> m_IntegrationMethodNames;
		private readonly IDictionary<IProcessingMethod, MethodData> m_MethodDataItems;
		private readonly ISequence m_Sequence;
		/// <summary>
		/// Keyed by std_id; only the first volume seen for each id is stored, and later standards
		/// with the same id don't overwrite it.
		/// </summary>
		private readonly IDictionary<string, double> m_StandardVolumes;
		private readonly ICollection<string> m_VcalCustomFields;
		private readonly ICollection<string> m_VsamCustomFields;
		private readonly ICollection<string> m_ISTDCustomFields;
		private readonly WorkbookData m_Workbook;
		private string m_ChangeHistoryTempFilename;
		private string m_AuditHistoryTempFilename;
		private ImportEventType m_HistoryMessageEventType;
		private string m_AuthorizationHistoryTempFilename;
		private long m_firstRunTime;
		// DEVTEP-14366 Accepted the custom column injection volume values.
		private const string InjVolMappingName = "InjVolAtlas";
		private const string InjVolDisplayName = "Injection Volume (Atlas)";

		// These constants are consistent with the cfs file mappings.
		private const double MaxConc = 9.999999E+06;
		private const string AmountAbsHeightId = "amount_abs_height";
		private const string AmountNormAreaId = "amount_norm_area";
		private const string AmountNormHeightId = "amount_norm_height";
		private const string AmountPctHeightId = "amount_pct_height";
		private const string AsymmRatioId = "asymm_ratio";
		private const string ColCapId = "colCapacity";
		private const string PurityId = "purity";
		private const string SpectralMaxId = "spectral_maximum";
		private const string FeaturesId = "features";
		private const string ResRatioId = "resolution_ratio";
		private const string UncorrAreaId = "uncorrected_area";
		private const string LibraryPathId = "library_path";
		private const string LibEntryNo = "library_entry_no";
		private const string CalFitEqn = "fit_equation";
		private const string PgfId = "pgf";
		private const string UserEqnWarnId = "user_eqn_warn";
		private const string CorrectionsId = "corrections";
		private const string RetValueId = "ret_value";
		private const string RelRetTimeId = "rel_ret_time";
		private const string QuantWarnAreaId = "quant_warn_area";
		private const string QuantWarnHeightId = "quant_warn_height";
		private const string ScaledPkXId = "scaled_pk_x";
		private const string IdMthPkXId = "id_mth_pk_x";
		private const string StatsWarnId = "stats_warn";
		private const string StatsAvailId = "stats_avail";
		private const string ColEffBase = "col_eff_base";
		private const string RetTime = "ret_time";
		private const string TailFactor = "tail_factor";
		private const string AreaPc = "area_pc";
		private const string RawMaxYId = "raw_max_y";
		private const string RawHeightId = "raw_height";
		private const string GroupNoId = "group_no";
		private const string CalDilFactorId = "calPoint_dilfactor";
		private const string CalChannelNoId = "calPoint_channelno";
		private const string CalInjStatId = "calPoint_injstat";
		private const string CalInjNoId = "calPoint_injno";
		private const string CalIstdRatAreaId = "calPoint_istd_ratio_area";
		private const string CalIstdRatHeightId = "calPoint_istd_ratio_height";
		private const string CalPeakNameId = "calPoint_peakname";
		private const string CalRfAreaId = "calPoint_rf_area";
		private const string CalRfHeightId = "calPoint_rf_height";
		private const string CalRrfAreaId = "calPoint_rrf_area";
		private const string CalRrfHeightId = "calPoint_rrf_height";
		private const string CalSamNoId = "calPoint_sam_no";
		private const string CalStdAmountId = "calPoint_std_amt";
		private const string CalStdAreaId = "calPoint_std_area";
		private const string CalStdConcId = "calPoint_cal_conc";
		private const string CalStdHeightId = "calPoint_std_height";
		private const string CalStdIdId = "calPoint_std_id";
		private const string CalStdPurityId = "calPoint_std_purity";
		private const string CalStdVolId = "calPoint_std_volume";
		private const string CorrelationCoeff = "correlation_coeff";

		public AtlasWorkbookConverter(WorkbookData workbook, DataId dataId)
		{
			this.m_DataId = dataId;
			this.m_Workbook = workbook;
			this.m_CalibrationMethodNames = new Dictionary<IInjection, string>();
			this.m_IntegrationMethodNames = new Dictionary<IInjection, string>();
			this.m_StandardVolumes = new Dictionary<string, double>();
			this.m_ChannelNumberNames = new Dictionary<int, string>();
			// The custom field lists are copied from the static column-id arrays, so ids added to
			// one converter's lists leave the arrays and other converters unchanged.
			this.m_VsamCustomFields = new List<string>(s_VsamCustomFieldColumnIDs);
			this.m_VcalCustomFields = new List<string>(s_VcalCustomFieldColumnIDs);
			this.m_ISTDCustomFields = new List<string>(s_ISTDCustomFieldColumnIDs);
			this.VsamUserFields = new Collection<string>();
			this.m_InjectionDataItems = new Dictionary<IInjection, InjectionData>();
			this.m_MethodDataItems = new Dictionary<IProcessingMethod, MethodData>();
			this.m_Sequence = new Sequence();
		}

		public ICollection<string> VsamCustomFields
		{
			get
			{
				return this.m_VsamCustomFields;
			}
		}

		public ICollection<string> VcalCustomFields
		{
			get
			{
				return this.m_VcalCustomFields;
			}
		}

		public ICollection<string> ISTDCustomFields
		{
			get
			{
				return this.m_ISTDCustomFields;
			}
		}

		/// <summary>
		/// Gains InjVolMappingName when CreateInjectionVolumeCustomFieldIfRequired creates the
		/// injection volume custom column.
		/// </summary>
		public ICollection<string> VsamUserFields { get; private set; }

		public string ChangeHistoryTempFilename
		{
			get { return this.m_ChangeHistoryTempFilename; }
		}

		public string AuditHistoryTempFilename
		{
			get { return this.m_AuditHistoryTempFilename; }
		}

		public string AuthorizationHistoryTempFilename
		{
			get { return this.m_AuthorizationHistoryTempFilename; }
		}

		public ISequence Convert()
		{
			// Must run first: it fills m_InjectionDataItems and the method-name maps that the
			// later steps read.
			this.CreateInjections();
			foreach (var idPair in m_InjectionDataItems)
			{
				IInjection injection = idPair.Key;
				InjectionData injectionData = idPair.Value;
				// Each injection gets its own import interface, disposed after its channels are
				// committed.
				using (IInjectionImport importer = injection.CreateImportInterface())
				{
					this.CreateChannels(injection, injectionData, importer);

					try
					{
						importer.Commit();
					}
					catch (Exception exception)
					{
						// A failed commit is reported and the loop moves on to the next injection,
						// so the sequence may hold injections whose channels weren't committed.
						ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exception, false));
					}
				}
			}

			this.CreateProcessingMethods();

			foreach (var methodPair in m_MethodDataItems)
			{
				IProcessingMethod method = methodPair.Key;
				MethodData methodData = methodPair.Value;
				this.CreateComponents(method, methodData);
			}

			// Runs after all injections exist because it compares each injection with the ones
			// after it in the sequence.
			this.SanitiseInjectionStates();

			//Attach all files in the workbook folder that don't match acquired data file pattern.
			this.LoadAttachments();
			this.AttachFiles(m_Sequence.AssociatedFiles);

			// DEVTEP-14979 Attach instrument methods
			this.AttachInstrumentMethods();

			return m_Sequence;
		}

		private void AttachInstrumentMethods()
		{
			try
			{
				if (this.m_Workbook != null && this.m_Workbook.InstrMethods != null)
				{
					// Two passes over the same list put every method with SnapshotType 0 ahead of
					// every snapshot, whatever order the workbook lists them in.
					for (int phase = 0; phase < 2; ++phase)
					{
						foreach (WorkbookData.InstrMethodInfo methodInfo in this.m_Workbook.InstrMethods)
						{
							if ((phase == 0 && methodInfo.SnapshotType == 0u)
								|| (phase == 1 && methodInfo.SnapshotType != 0u))
							{
								// Placeholder entries carry only a message, which is raised as a
								// warning or an info event according to MessageIsWarning, with no
								// file attached.
								if (!methodInfo.IsMessagePlaceHolder)
								{
									string filename;
									string comment;
									this.MakeInstrumentMethodDescription(methodInfo, out filename, out comment);
									string tempFilePath;
									if (this.TryWriteTempCfsmlFile(filename, methodInfo.MethodCfsml, out tempFilePath))
									{
										if (this.TryAttachTempCfsmlFile(tempFilePath, comment))
										{
											string message = this.MakeInstrumentMethodImportedMessage(methodInfo);
											ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralInfo(message));
										}
										else
										{
											string warning = this.MakeInstrumentMethodImportWarning(methodInfo, Properties.Resources.InstrMethod_AttachTempCfsmlFileFailed);
											ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralWarning(warning));
										}
									}
									else
									{
										string warning = this.MakeInstrumentMethodImportWarning(methodInfo, Properties.Resources.InstrMethod_CreateTempCfsmlFileFailed);
										ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralWarning(warning));
									}
								}
								else
								{
									if (methodInfo.MessageIsWarning)
									{
										ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralWarning(methodInfo.Message));
									}
									else
									{
										ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralInfo(methodInfo.Message));
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// An exception here ends both passes, so entries after the failing one are not
				// processed.
				ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc, false));
			}
		}

		/// <summary>
		/// Adds the temp file as a writable associated file carrying the given comment; any
		/// exception leaves the result false, and the caller turns that into a warning.
		/// </summary>
		private bool TryAttachTempCfsmlFile(string tempFilePath, string comment)
		{
			bool success;
			const bool readOnly = false;
			AssociatedFile file;

			success = false;
			try
			{
				file = new AssociatedFile(tempFilePath, readOnly, string.Empty);
				file.Comment = comment;
				this.m_Sequence.AssociatedFiles.Add(file);
				success = true;
			}
			catch (Exception)
			{
				// ignore - failed CFSML file will be lost in the annals of time.
			}
			return success;
		}

		private string MakeInstrumentMethodImportedMessage(WorkbookData.InstrMethodInfo methodInfo)
		{
			string importedMessage;

			if (methodInfo.SnapshotType == 0u)
			{
				importedMessage = string.Format(Properties.Resources.InstrMethod_MethodImportSucceededFormat, methodInfo.MethodId);
			}
			else
			{
				importedMessage = string.Format(Properties.Resources.InstrMethod_SnapshotImportSucceededFormat, methodInfo.SampleNumber, methodInfo.InjectionNumber);
			}

			return importedMessage;
		}

		private string MakeInstrumentMethodImportWarning(WorkbookData.InstrMethodInfo methodInfo, string error)
		{
			StringBuilder builder;
			bool snapshot;
			bool methodNameNullOrEmpty;
			string warningBase;
			string warning;

			snapshot = methodInfo.SnapshotType != 0u;
			// True when MethodId has non-whitespace text, which selects the named-method warning
			// format below; snapshots use the snapshot format whatever the MethodId.
			methodNameNullOrEmpty = !string.IsNullOrWhiteSpace(methodInfo.MethodId);

			if (snapshot)
			{
				warningBase = string.Format(Properties.Resources.InstrMethod_ImportSnapshotFailedFormat, methodInfo.SampleNumber, methodInfo.InjectionNumber);
			}
			else if (methodNameNullOrEmpty)
			{
				warningBase = string.Format(Properties.Resources.InstrMethod_ImportNamedMethodFailedFormat, methodInfo.MethodId, methodInfo.SampleNumber, methodInfo.InjectionNumber);
			}
			else
			{
				warningBase = string.Format(Properties.Resources.InstrMethod_ImportMethodFailedFormat, methodInfo.SampleNumber, methodInfo.InjectionNumber);
			}

			builder = new StringBuilder(warningBase);

			// The error text is appended after a colon and two spaces; a blank error leaves just
			// the base warning.
			if (!string.IsNullOrWhiteSpace(error))
			{
				builder.Append(":  ");
				builder.Append(error);
			}

			warning = builder.ToString();

			return warning;
		}

		/// <summary>
		/// Snapshots get a file name built from method id, sample number and injection number,
		/// other methods one built from the method id alone; the comment names the workbook folder
		/// in both cases.
		/// </summary>
		private void MakeInstrumentMethodDescription(WorkbookData.InstrMethodInfo methodInfo, out string fileName, out string comment)
		{
			if (methodInfo == null)
			{
				throw new ArgumentNullException("methodInfo");
			}

			{
				bool snapshot;
				string workbookFolder;

				snapshot = methodInfo.SnapshotType != 0u;
				workbookFolder = this.m_DataId.WorkbookFolder;

				if (snapshot)
				{
					fileName = string.Format(Properties.Resources.InstrMethod_SnapshotFileNameFormat, methodInfo.MethodId, methodInfo.SampleNumber, methodInfo.InjectionNumber);
				}
				else
				{
					fileName = string.Format(Properties.Resources.InstrMethod_FileNameFormat, methodInfo.MethodId);
				}
				
				comment = string.Format(Properties.Resources.InstrMethod_CommentFormat, workbookFolder);
			}
		}

		/// <summary>
		/// On any exception, or when the resolved path lies outside the temp folder, this returns
		/// false, and callers should only use tempFilePath when it returns true.
		/// </summary>
		private bool TryWriteTempCfsmlFile(string filename, string cfsml, out string tempFilePath)
		{
			bool success;

			success = false;
			tempFilePath = string.Empty;
			try
			{
				string tempFolder = Path.GetFullPath(Path.GetTempPath());
				// GetFullPath resolves any relative segments in the file name, so the check below
				// tests where the file would really be written.
				string candidatePath = Path.GetFullPath(Path.Combine(tempFolder, filename));
				if (IsPathInsideFolder(candidatePath, tempFolder))
				{
					tempFilePath = candidatePath;
					File.WriteAllText(tempFilePath, cfsml);
					success = true;
				}
			}
			catch (Exception)
			{
				// Ignore - instrument method was not imported.
			}

			return success;
		}

		/// <summary>
		/// The folder is given a trailing separator before the prefix test so that "C:\TempOther\x"
		/// fails for folder "C:\Temp"; the length check rejects the folder itself. The comparison
		/// ignores case.
		/// </summary>
		private static bool IsPathInsideFolder(string fullPath, string folder)
		{
			string folderWithSeparator = folder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
				? folder
				: folder + Path.DirectorySeparatorChar;
			return fullPath.StartsWith(folderWithSeparator, StringComparison.OrdinalIgnoreCase)
				&& fullPath.Length > folderWithSeparator.Length;
		}

		/// <summary>
		/// Each history file is attached in its own try block so that one failure is reported
		/// without skipping the other two.
		/// </summary>
		private void AttachFiles(IAssociatedFileList associatedFiles)
		{
			try
			{
				this.AttachChangeHistoryFile(associatedFiles);
			}
			catch (Exception exc)
			{
				ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc, false));
			}

			try
			{
				this.AttachAuditHistoryFile(associatedFiles);
			}
			catch (Exception exc)
			{
				ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc, false));
			}

			try
			{
				this.AttachAuthorizationHistoryFile(associatedFiles);
			}
			catch (Exception exc)
			{
				ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc, false));
			}
		}

		private void LoadAttachments()
		{
			string[] workbookFiles = Directory.GetFiles(this.m_DataId.WorkbookFolder);
			var regex = new Regex(DataFilePattern);
			// The query is lazy; the AssociatedFile objects are only created when the foreach
			// below enumerates it. Files whose names match DataFilePattern or whose extension is
			// in s_ExcludeExtensions (compared ignoring case) are left out.
			var _ = from workbookFile in workbookFiles
					let fileName = Path.GetFileName(workbookFile)
					where !regex.IsMatch(fileName)
					let ext = Path.GetExtension(workbookFile)
					where ext != null && !s_ExcludeExtensions.Contains(ext, StringComparer.InvariantCultureIgnoreCase)
					select new AssociatedFile(new FileInfo(workbookFile), false)
					{
						Comment = string.Format(Properties.Resources.AtlasWorkbookConverter_AttachedFileComment, this.m_DataId.WorkbookFolder)
					};
			foreach (AssociatedFile associatedFile in _)
			{
				this.m_Sequence.AssociatedFiles.Add(associatedFile);
			}
		}

		private void CreateInjections()
		{
			// Custom field columns are created on the injections table before any injection
			// exists, so the per-injection populate calls below find them.
			CustomFieldGenerator.CreateCustomFields<cfs_vsam_data>(
				this.m_Sequence.Injections.CustomFields, this.m_Workbook, 184614918u, this.m_VsamCustomFields);

			CustomFieldGenerator.CreateCustomFields<cfs_vsam_data>(
				this.m_Sequence.Injections.CustomFields, this.m_Workbook, 184614918u, this.m_ISTDCustomFields);

			// Create Sequence UserFields
			this.CreateSequenceUserFields();

			// Create InjectionVolume custom field on Injections table only if required.
			bool isInjectionVolumeCustomFieldRequired = this.CreateInjectionVolumeCustomFieldIfRequired();

			SampleData[] samples = this.m_Workbook.SampleDataEntries;
			// Counts samples that have at least one injection; all injections of such a sample
			// share its value, so the third such sample gives ReplicateId "03". Samples with no
			// injections don't advance it.
			int replicate = 0;
			foreach (SampleData sample in samples)
			{
				InjectionData[] injections = sample.InjectionDataEntries;
				if (injections.Length != 0)
				{
					replicate++;
				}

				foreach (InjectionData injectionData in injections)
				{
					cfs_inj_data injectionInfo = injectionData.InjEntries;
					// The sample's vsam entries are set to the current injection's number before
					// custom and user field values are copied from them.
					sample.VsamEntries.SetSamInjNo(injectionInfo.sam_inj_no);
					IInjection injection = new Injection(AtlasWorkbookConverter.GetSampleName(injectionInfo), m_Sequence);

					CustomFieldGenerator.PopulateCustomFields<cfs_vsam_data>(injection.CustomFieldValues, sample.VsamEntries);

					this.PopulateUserFields(injection.CustomFieldValues, sample.VsamEntries);

					// Populate properties of injection from the cfs of the same name, translated into Torrerix terms.
					injection.Type.Value = GetSampleType(injectionInfo.sam_type);
					// ConcentrationLevel only applies to standards; other sample types leave it
					// unset.
					if ((InjectionType)injection.Type.Value.Value == InjectionType.Standard)
					{
						injection.ConcentrationLevel.Value = injectionInfo.std_id;
					}

					injection.Position.Value = injectionInfo.bot_id;

					// The choice between custom field and InjectVolume is made once for the whole
					// sequence, so a single large volume moves every injection's volume into the
					// custom column.
					double injectVolume = injectionInfo.inj_vol.FromMilliLiterToMicroLiters();
					if (isInjectionVolumeCustomFieldRequired)
					{
						ICustomFieldValue injectionVolume = injection.CustomFieldValues.GetByMappingName(InjVolMappingName);
						CustomFieldManager.SetCustomFieldValue(injectVolume, injectionVolume);
					}
					else
					{
						injection.InjectVolume.Value = injectVolume;
					}

					injection.Status.Value = GetInjectionStatus(injectionInfo.acq_status);

					// Since Atlas doesn't log the programed injection state so we try to look up that information
					if (injectionInfo.acq_status == AcquisitionState.Completed)
					{
						// The first injection-state record with the same sam_no and sam_inj_no
						// decides: if its chan_acq_status contains "1" the injection is marked
						// Cancelled, otherwise that record's acq_status is used. With no matching
						// record the Completed status stays.
						cfs_injst_data[] relevantInjStates = this.m_Workbook.InjstEntries.Where(injstEntry => injstEntry.sam_no == injectionInfo.sam_no && injstEntry.sam_inj_no == injectionInfo.sam_inj_no).ToArray();

						if (relevantInjStates.Any())
						{
							injection.Status.Value = GetInjectionStatus(relevantInjStates[0].chan_acq_status.Contains("1") ?
								AcquisitionState.Cancelled : relevantInjStates[0].acq_status);
						}
					}

					// A stored dilution factor of exactly zero is treated as 1.0, so 0.0 becomes
					// 1.0 while 2.5 is kept.
					double dilutionFactor = injectionInfo.dilution_factor.Equals(0.0) ? 1.0 : injectionInfo.dilution_factor;
					injection.DilutionFactor.Value = dilutionFactor;

					if (injections.Length != 0)
					{
						injection.ReplicateId.Value = replicate.ToString("d2");
					}

					if ((InjectionType)injection.Type.Value.Value == InjectionType.Standard)
					{
						injection.ConcentrationLevel.Value = injectionInfo.std_id;

						// Preserve last known standard volume - used later when the calibration data table is imported.
						if (!this.m_StandardVolumes.ContainsKey(injectionInfo.std_id))
						{
							this.m_StandardVolumes[injectionInfo.std_id] = injectVolume;
						}
					}

					// An empty calib_mth_id or integ_mth_id falls back to the injection's general
					// mth_id.
					string processingMethodForCalibration = string.IsNullOrEmpty(injectionInfo.calib_mth_id)
						? injectionInfo.mth_id
						: injectionInfo.calib_mth_id;

					string processingMethodForIntegration = string.IsNullOrEmpty(injectionInfo.integ_mth_id)
						? injectionInfo.mth_id
						: injectionInfo.integ_mth_id;
					this.m_CalibrationMethodNames.Add(injection, processingMethodForCalibration);
					this.m_IntegrationMethodNames.Add(injection, processingMethodForIntegration);

					this.m_InjectionDataItems.Add(injection, injectionData);
				}
			}
		}

		/// <summary>
		/// Create injection volume custom field if required
		/// </summary>
		/// <returns> True if required and False if not required</returns>
		private bool CreateInjectionVolumeCustomFieldIfRequired()
		{
			bool isInjectionVolumeCustomFieldRequired = false;
			foreach (SampleData sample in m_Workbook.SampleDataEntries)
			{
				if (isInjectionVolumeCustomFieldRequired == true)
				{
					break;
				}
				foreach (InjectionData injectionData in sample.InjectionDataEntries)
				{
					double injectVolume = injectionData.InjEntries.inj_vol.FromMilliLiterToMicroLiters();
					// The scan stops at the first injection whose converted volume exceeds 100000;
					// for example a converted 150000 creates the custom field once, adds it to
					// VsamUserFields and raises one info event.
					if (injectVolume > 100000.0)
					{
						CustomFieldGenerator.CreateCustomField(this.m_Sequence.Injections.CustomFields, this.m_Workbook, InjVolMappingName, InjVolDisplayName, InjVolDisplayName, typeof(float));
						VsamUserFields.Add(InjVolMappingName);
						ImportEventArgs iea = ImportEventArgs.GeneralInfo(string.Format(Properties.Resources.CreatedInjVolCustomColumn, InjVolDisplayName));
						ImportHelper.RaiseImportEvent(this, iea);
						isInjectionVolumeCustomFieldRequired = true;
						break;
					}
				}
			}
			return isInjectionVolumeCustomFieldRequired;
		}

		/// <summary>
		/// Walks from the last injection to the first, keeping in inferredInjectionState the status
		/// of the nearest later injection that has one. A Ready injection becomes Cancelled when
		/// that later status is Cancelled or when it has an InjectTime other than MinValue.
		/// </summary>
		private void SanitiseInjectionStates()
		{
			int injectionCount = m_Sequence.Injections.Count;
			InjectionStatus inferredInjectionState = InjectionStatus.Ready;
			// For statuses Completed, Ready, Cancelled, index 2 sets the inferred state to
			// Cancelled, index 1 turns Ready into Cancelled, and index 0 stays Completed.
			for (int injectionIndex = injectionCount - 1; injectionIndex >= 0; injectionIndex--)
			{
				double? injectionStatus = m_Sequence.Injections[injectionIndex].Status.Value;

				// We skip un-run injections.
				if (injectionStatus.HasValue)
				{
					// If injections are being marked cancelled, there's no need for this step - all injections will be cancelled.
					if ((InjectionStatus)injectionStatus.Value == InjectionStatus.Ready)
					{
						if (inferredInjectionState == InjectionStatus.Cancelled
							|| (m_Sequence.Injections[injectionIndex].InjectTime.Value != null
							&& m_Sequence.Injections[injectionIndex].InjectTime.Value != DateTimeOffset.MinValue))
						{
							m_Sequence.Injections[injectionIndex].Status.Value = (double)InjectionStatus.Cancelled;
						}
					}

					// ReSharper disable once PossibleInvalidOperationException
					inferredInjectionState = (InjectionStatus)m_Sequence.Injections[injectionIndex].Status.Value;
				}
			}
		}

		/// <summary>
		/// Uses sam_name, else sam_id, else the sample number through SampleFormatString, then
		/// joins it with the injection name built from sam_inj_no, giving "QC1 - " plus that
		/// injection name when sam_name is empty and sam_id is "QC1".
		/// </summary>
		private static string GetSampleName(cfs_inj_data injectionInfo)
		{
			string samName = injectionInfo.sam_name;
			int samNo = injectionInfo.sam_no;
			int samInjNo = injectionInfo.sam_inj_no;
			string sampleName = string.IsNullOrEmpty(samName) ? injectionInfo.sam_id : samName;
			if (string.IsNullOrEmpty(sampleName))
			{
				sampleName = string.Format(Resources.SampleFormatString, samNo);
			}

			string injectionName = string.Format(Resources.InjectionFormatString, samInjNo);
			string sampleAndInjectionName = string.Format("{0} - {1}", sampleName, injectionName);
			return sampleAndInjectionName;
		}
	}
}
