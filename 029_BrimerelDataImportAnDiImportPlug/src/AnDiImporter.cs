/*
 * Imports files by way of a GAML conversion. Import checks a privilege, converts all sources with
 * AnDiToGamlConverter and loads each resulting GAML file. The first loaded sequence becomes the
 * result, and every later injection is appended to it, with consecutive injections that share a
 * time, name, position and type merged into one. It then names unnamed injections and makes every
 * injection share the first injection's processing method. PreImport groups files by folder and
 * orders each group with SortByDateExtended, whose keys come from GetDateTime and
 * GetAdditionalInfo; both convert the file again and delete the temporary output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Data;
using Brimerel.DataImporter;
using Brimerel.DataImport.GamlShared;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.ResultsObjectModel;
using ImportHelper = Brimerel.DataImport.Utilities.ImportHelper;
using Properties = Brimerel.DataImport.AnDiImportPlugin.Properties;
namespace Brimerel.DataImport.AnDiImportPlugin;

internal class AnDiImporter : ImportPluginBase
{
	protected override IDataItem Import(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
	{
		requiresLock = false;
		// Without the privilege an error event is raised and null is returned, so nothing is
		// converted; requiresLock is false on every path.
		if (!LogonData.HasPrivilege("ImportNonTorrerixData"))
		{
			ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX));
			return null;
		}
		FileInfo[] array = sources.Select((string s) => new FileInfo(s)).ToArray();
		IEnumerable<FileInfo> enumerable = AnDiToGamlConverter.Convert(array);
		// sequence is the first loaded GAML sequence and is what gets returned; injection is the
		// most recently appended injection, the only candidate a following injection can be merged
		// into.
		ISequence sequence = null;
		IInjection injection = null;
		// Counts loaded GAML files and is used as an index into the source array to find a
		// fallback time.
		int num = 0;
		foreach (FileInfo item in enumerable)
		{
			GamlFile gamlFile = GamlFile.Load(item.FullName);
			if (gamlFile != null)
			{
				ISequence sequence2 = gamlFile.Sequence;
				if (sequence == null)
				{
					sequence = sequence2;
				}
				// Iterates a copy of the list, so the loop is unaffected if the list changes while
				// injections are re-parented.
				foreach (Injection item2 in new List<IInjection>(sequence2.Injections))
				{
					// A merge needs a real time: a missing time or DateTimeOffset.MaxValue never
					// matches, so such injections are always appended separately.
					if (injection != null && item2.InjectTime.Value.HasValue && item2.InjectTime.Value.Value != DateTimeOffset.MaxValue && injection.InjectTime.Value == item2.InjectTime.Value && injection.Name.Equals(item2.Name) && injection.Position.Equals(item2.Position) && injection.Type.Equals(item2.Type))
					{
						try
						{
							for (int i = 0; i < item2.Signals.Count; i++)
							{
								injection.Signals.Add(item2.Signals[i]);
							}
							ImportedResultsHelper.MergeInjectionResults(ref injection, item2);
							continue;
						}
						catch (InvalidOperationException)
						{
							// If merging results throws, the injection is appended on its own
							// instead; signals copied before the throw stay on the previous
							// injection.
							injection = SetInjectionParentAndProcMethod(item2, sequence);
							continue;
						}
					}
					injection = SetInjectionParentAndProcMethod(item2, sequence);
					// A missing injection time falls back to the last write time of source
					// array[num], and the warning gives the injection's 1-based position in the
					// sequence.
					if (!injection.InjectTime.Value.HasValue && array.Count() > num)
					{
						FileInfo fileInfo = array[num];
						injection.InjectTime.Value = fileInfo.LastWriteTimeUtc.ToUniversalTime();
						ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralWarning(string.Format(Properties.Resources.AnDiImporter_InvalidInjectionDateTimeValue, sequence.Injections.IndexOf(injection) + 1)));
					}
				}
				num++;
			}
			try
			{
				// Converted GAML files are temporary; a failed delete is reported as an error
				// event and the loop continues.
				item.Delete();
			}
			catch (Exception ex)
			{
				ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(ex, false));
			}
		}
		if (sequence != null)
		{
			IInjectionList injections = sequence.Injections;
			for (int j = 0; j < injections.Count; j++)
			{
				IInjection injection2 = injections[j];
				if (string.IsNullOrWhiteSpace(injection2.Name))
				{
					// Unnamed injections get a 1-based index, so the third injection is formatted
					// with 3.
					injection2.Name = string.Format(Properties.Resources.AnDiImporter_InjectionNameFormat, j + 1);
				}
			}
			if (injections.Count > 0)
			{
				// The first injection's processing method becomes the shared one; components from
				// the others are added only when no component with the same peak identification
				// name is already there.
				IProcessingMethod processingMethod = injections[0].ProcessingMethod;
				for (int k = 1; k < injections.Count; k++)
				{
					IInjection injection3 = injections[k];
					if (injection3.ProcessingMethod != null)
					{
						foreach (IComponent comp1 in injection3.ProcessingMethod.Components)
						{
							if (!processingMethod.Components.Where((IComponent p) => ((IPeakIdentification)p).Name.Value.Equals(((IPeakIdentification)comp1).Name.Value)).Any())
							{
								processingMethod.Components.Add(comp1);
							}
						}
						// Each replaced method is detached from its parent before the injection is
						// pointed at the shared method.
						injection3.ProcessingMethod.Parent = null;
					}
					injection3.ProcessingMethod = processingMethod;
				}
			}
			sequence.DisplayingImportedResults = true;
			sequence.Imported = true;
		}
		return sequence;
	}

	/// <summary>
	/// Re-parents the injection to the result sequence and moves its processing method there too,
	/// unless that method already belongs to it.
	/// </summary>
	private static IInjection SetInjectionParentAndProcMethod(Injection injection, ISequence result)
	{
		IProcessingMethod processingMethod = injection.ProcessingMethod;
		injection.Parent = result;
		if (processingMethod != null && processingMethod.Sequence != result)
		{
			processingMethod.Parent = result;
		}
		return injection;
	}

	public override IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles)
	{
		Dictionary<string, IEnumerable<FileInfo>> groups = ImportHelper.GroupByFolder(allFiles).ToDictionary((KeyValuePair<string, IEnumerable<FileInfo>> o) => o.Key, (KeyValuePair<string, IEnumerable<FileInfo>> o) => o.Value);
		Dictionary<string, IEnumerable<FileInfo>>.KeyCollection keys = groups.Keys;
		foreach (string path in keys)
		{
			IEnumerable<FileInfo> files = groups[path].ToArray();
			files = SortByDateExtended(files);
			yield return new KeyValuePair<string, IEnumerable<FileInfo>>(path, files);
		}
	}

	public IEnumerable<FileInfo> SortByDateExtended(IEnumerable<FileInfo> files)
	{
		// Keys are upper-cased full paths, so the comparer can find each file's info using the
		// same normalisation.
		IDictionary<string, ExtendedInfo> fileInfos = new Dictionary<string, ExtendedInfo>();
		List<FileInfo> sortedFiles = files.ToList();
		foreach (FileInfo file in sortedFiles)
		{
			string text = file.FullName.ToUpperInvariant();
			try
			{
				ExtendedInfo value = default(ExtendedInfo);
				value.ExtInfoDateTime = GetDateTime(file);
				GetAdditionalInfo(file, out value.ExtInfoSampleName, out value.ExtInfoSamplePosition, out value.ExtInfoSampleType);
				fileInfos.Add(text, value);
			}
			catch
			{
				// A file whose time or sample info cannot be read gets DateTime.MaxValue and empty
				// strings, so it sorts after every dated file.
				fileInfos.Add(text, new ExtendedInfo
				{
					ExtInfoDateTime = DateTime.MaxValue,
					ExtInfoSampleName = string.Empty,
					ExtInfoSamplePosition = string.Empty,
					ExtInfoSampleType = string.Empty
				});
			}
		}
		sortedFiles.Sort(delegate(FileInfo a, FileInfo b)
		{
			int num = 0;
			string key = a.FullName.ToUpperInvariant();
			string key2 = b.FullName.ToUpperInvariant();
			// If either lookup fails, num stays 0 and the two files compare as equal.
			bool flag = fileInfos.TryGetValue(key, out var value2);
			flag &= fileInfos.TryGetValue(key2, out var value3);
			if (flag)
			{
				num = value2.ExtInfoDateTime.CompareTo(value3.ExtInfoDateTime);
			}
			if (num == 0 && flag)
			{
				num = string.CompareOrdinal(value2.ExtInfoSampleName, value3.ExtInfoSampleName);
				if (num == 0)
				{
					num = string.CompareOrdinal(value2.ExtInfoSamplePosition, value3.ExtInfoSamplePosition);
					if (num == 0)
					{
						num = string.CompareOrdinal(value2.ExtInfoSampleType, value3.ExtInfoSampleType);
						if (num == 0)
						{
							// Time, then sample name, position and type break ties; the path comes
							// last so files with identical info still get a fixed order.
							num = string.CompareOrdinal(key, key2);
						}
					}
				}
			}
			return num;
		});
		return sortedFiles;
	}

	public override DateTime GetDateTime(FileInfo file)
	{
		// default(DateTime) stands for no time found and is what the fallbacks test for.
		DateTime value = default(DateTime);
		FileInfo[] array = AnDiToGamlConverter.Convert(new FileInfo[1] { file }).ToArray();
		foreach (FileInfo fileInfo in array)
		{
			// Each converted file is deleted right after it is read, and the loop stops at the
			// first one that yields a time.
			GamlHelper.GetDateTime(fileInfo, ref value);
			fileInfo.Delete();
			if (value != default(DateTime))
			{
				break;
			}
		}
		if (value == default(DateTime))
		{
			try
			{
				DateTime lastWriteTimeUtc = file.LastWriteTimeUtc;
				value = lastWriteTimeUtc.ToUniversalTime();
			}
			catch
			{
				// If even the last write time cannot be read, MaxValue is returned so the file
				// sorts last.
				value = DateTime.MaxValue;
			}
		}
		return value;
	}

	public override void GetAdditionalInfo(FileInfo file, out string sampleName, out string samplePosition, out string sampleType)
	{
		sampleName = null;
		samplePosition = null;
		sampleType = null;
		FileInfo[] array = AnDiToGamlConverter.Convert(new FileInfo[1] { file }).ToArray();
		foreach (FileInfo gamlFile in array)
		{
			GamlHelper.GetAdditionalInfo(gamlFile, ref sampleName, ref samplePosition, ref sampleType);
			gamlFile.Delete();
			// Stops at the first converted file that gives a non-empty sample name; position and
			// type come from that same file.
			if (!string.IsNullOrEmpty(sampleName))
			{
				break;
			}
		}
	}

	public override bool SupportsGrouping => true;

	public override bool SupportsMultiFileImport => true;

	private struct ExtendedInfo
	{
		public DateTime ExtInfoDateTime;

		public string ExtInfoSampleName;

		public string ExtInfoSamplePosition;

		public string ExtInfoSampleType;
	}
}
