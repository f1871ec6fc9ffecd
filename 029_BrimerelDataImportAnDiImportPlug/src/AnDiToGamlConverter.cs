/*
 * Converts source files to temporary GAML files through the GRAMS conversion library, trying the
 * "AIA_CGM" converter first and "AIA_ANDI" only when the first yields no output. Files that
 * neither converter handles are skipped, and callers own the returned temporary files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GCONVERT2Lib;
using Properties = Brimerel.DataImport.AnDiImportPlugin.Properties;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImport.AnDiImportPlugin;

internal class AnDiToGamlConverter
{
	private const gcnvOutFormats GamlFormat = gcnvOutFormats.gcnvOutChroFmt;

	private const string Converter = "AIA_CGM";

	private const string Converter_ANDI = "AIA_ANDI";

	public static IEnumerable<FileInfo> Convert(IEnumerable<FileInfo> files)
	{
		IGRAMSFileConvert iGRAMSFileConvert = new GRAMSFileConvertClass();
		IList<FileInfo> list = new List<FileInfo>();
		iGRAMSFileConvert.IDList = "23E8C3CA-49DB-4730-B6AD-4793CBEC8CF9";
		foreach (FileInfo item in files)
		{
			Exception ex = null;
			bool flag = false;
			string fullName = item.FullName;
			try
			{
				FileInfo fileInfo = ConvertAnDiFile(iGRAMSFileConvert, fullName, Converter);
				if (fileInfo != null)
				{
					list.Add(fileInfo);
					flag = true;
				}
			}
			catch (Exception ex2)
			{
				ex = new Exception(string.Format(Properties.Resources.AnDiToGamlConverter_ConvertExceptionFormat, fullName, ex2.Message.TrimEnd()));
			}
			if (!flag)
			{
				try
				{
					FileInfo fileInfo2 = ConvertAnDiFile(iGRAMSFileConvert, fullName, Converter_ANDI);
					if (fileInfo2 != null)
					{
						list.Add(fileInfo2);
						flag = true;
					}
				}
				catch (Exception ex3)
				{
					ex = new Exception(string.Format(Properties.Resources.AnDiToGamlConverter_ConvertExceptionFormat, fullName, ex3.Message.TrimEnd()));
				}
			}
			// An error is raised only when both attempts produced nothing and at least one threw;
			// ex holds the latest failure.
			if (!flag && ex != null)
			{
				ImportHelper.RaiseImportEvent(null, ImportEventArgs.ErrorOccurred(ex, false));
			}
		}
		return list;
	}

	private static FileInfo ConvertAnDiFile(IGRAMSFileConvert fileConvert, string sourcePath, string converterType)
	{
		// GetTempFileName already creates an empty file, so a zero-length result is deleted and
		// Exists then means the converter wrote output.
		string tempFileName = Path.GetTempFileName();
		FileInfo fileInfo = new FileInfo(tempFileName);
		try
		{
			fileConvert.ConvertFile(converterType, sourcePath, tempFileName, GamlFormat);
		}
		catch (Exception)
		{
			// A failed first conversion is retried once with the same arguments; a second failure
			// propagates to Convert after the finally block runs.
			fileConvert.ConvertFile(converterType, sourcePath, tempFileName, GamlFormat);
		}
		finally
		{
			if (fileInfo.Exists && fileInfo.Length == 0L)
			{
				fileInfo.Delete();
			}
		}
		// Refresh updates the cached state after the possible delete, so null is returned when no
		// output exists.
		fileInfo.Refresh();
		return fileInfo.Exists ? fileInfo : null;
	}
}
