using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.RawDataPlugin;
using Mivotor.Torrerix.RawDataPlugin.Actions;
using DataImport = Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.TypeExtensions;
using Brimerel.DataImporter;
using Brimerel.Informatics.CDS.Processing;
using AtlasDataId = Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;
using LogonData = Mivotor.Torrerix.Common.UserManagement.Logon.LogonData;
using ProgressUpdater = Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData.ProgressUpdater;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// Atlas data importer
    /// </summary>
    internal sealed class AtlasImporter : ImportPluginBase
    {
        /// <summary>
        /// The options come from this environment variable as an unsigned decimal number. If it is
        /// missing, blank or unparsable, the default of 0 is used.
        /// </summary>
        private const string OptionsEnvironmentVariableName = "CM_AT_IMPORT";
        private const uint OptionsDefault = 0U;
        private const uint OptionsProgressUpdateFlagsMask = 255U;

        /// <summary>
        /// Private field to store option flags
        /// </summary>
        private uint m_optionsFlags;

        // Keep track of the temp files that the plugin has created so that they can be deleted in PostImport
        private String m_ChangeHistoryTempFilename;
        private String m_AuditEventTempFilename;
        private String m_AuthorisationHistoryTempFilename;

        /// <summary>
        /// Imports the specified sources.
        /// </summary>
        /// <param name="sources">The sources to import.</param>
        /// <param name="parent">The root item to insert the new sequence into.</param>
        /// <param name="requiresLock">Whether the data lock should be checked out while saving the result</param>
        /// <returns>An imported data item.</returns>
        protected override IDataItem Import(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
        {
            requiresLock = false; // Default value

            // This subscribes this instance to the static ProgressUpdater event.
            // TerminateProgressUpdates at the end of Import removes the subscription.
            InitializeProgressUpdates();

            // Check whether the user has the required privileges, and cancel the operation, if he doesn't.
            if (!LogonData.HasPrivilege("ImportNonTorrerixData"))
            {
                ImportHelper.RaiseImportEvent(this,
                                              ImportEventArgs.GeneralError(
                                                  Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX));
                return null;
            }

            // Only the first source locates the workbook. Its folder and its name without
            // extension form the data id.
            FileInfo[] files = sources.Select(f => new FileInfo(f)).ToArray();
            string folder = files[0].DirectoryName;
            string fileName = Path.GetFileNameWithoutExtension(files[0].FullName);
            // For example, "C:\data\run1.atl" gives the folder "C:\data" and the file name "run1".
            AtlasDataId.DataId dataId = new AtlasDataId.DataId { FileName = fileName, WorkbookFolder = folder };
            WorkbookData wbData = null;
            ISequence sequence = null;
            using (ReadWorkbookData reader = new ReadWorkbookData(dataId))
            {
                try
                {
                    // If ReadData returns false, wbData stays null, no error is raised here, and
                    // Import returns a null sequence.
                    if (reader.ReadData())
                    {
                        wbData = reader.WbData;
                        // A workbook without method entries counts as corrupt. The throw is caught
                        // below and raised as an import error.
                        if (wbData.MethodDataEntries == null)
                        {
                            throw new InvalidDataException(Properties.Resources.AtlasImporter_CorruptWorkbookError);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the file read failed, report the error so that the framework picks it up.
                    wbData = null;
                    ImportEventArgs args = ImportEventArgs.ErrorOccurred(ex, false);
                    ImportHelper.RaiseImportEvent(this, args);
                }

                if (null != wbData)
                {
                    AtlasWorkbookConverter converter = new AtlasWorkbookConverter(wbData, dataId);

                    // Convert the Atlas data structure to a Torrerix sequence
                    sequence = converter.Convert();

                    // The data lock is requested only when the first AnastEntries entry has
                    // AuthStatus set. An empty list never requests it.
                    requiresLock = wbData.AnastEntries.Count > 0 && wbData.AnastEntries[0].AuthStatus;

                    // These are read after Convert so that PostImport can delete the converter's
                    // temp files once the sequence has been saved.
                    m_ChangeHistoryTempFilename = converter.ChangeHistoryTempFilename;
                    m_AuditEventTempFilename = converter.AuditHistoryTempFilename;
                    m_AuthorisationHistoryTempFilename = converter.AuthorizationHistoryTempFilename;
                }
            }

            TerminateProgressUpdates();
            return sequence;
        }

        /// <summary>
        /// Post the import process and delete any unrequired temp files
        /// </summary>
        /// <param name="uri">A <see cref="System.Uri"/> to the converted object.</param>
        public override void PostImport(Uri uri)
        {
            // A failure on one file skips the deletions after it in this block, but
            // base.PostImport still runs.
            try
            {
                if (!String.IsNullOrEmpty(m_ChangeHistoryTempFilename) && File.Exists(m_ChangeHistoryTempFilename))
                {
                    File.Delete(m_ChangeHistoryTempFilename);
                }

                if (!String.IsNullOrEmpty(m_AuditEventTempFilename) && File.Exists(m_AuditEventTempFilename))
                {
                    File.Delete(m_AuditEventTempFilename);
                }

                if (!String.IsNullOrEmpty(m_AuthorisationHistoryTempFilename) && File.Exists(m_AuthorisationHistoryTempFilename))
                {
                    File.Delete(m_AuthorisationHistoryTempFilename);
                }
            }
            catch (Exception ex)
            {
                // Ignore exceptions that occur during file deletion since the temp files have already been saved to Torrerix by this point
                // and the file will eventually be deleted by the operating system
                Console.WriteLine(ex.Message);
            }

            base.PostImport(uri);
        }

        /// <summary>
        /// Handles progress updates while reading the workbook.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args"><see cref="ProgressUpdater.ProgressUpdatedEventArgs"/> instance containing the event data.</param>
        private void ReadWorkbookProgressUpdatedHandler(object sender, ProgressUpdater.ProgressUpdatedEventArgs args)
        {
            // Events that UpdateNeeded rejects are dropped without being reported.
            if (ProgressUpdater.UpdateNeeded(args))
            {
                ImportEventArgs eventArgs = null;

                switch (args.UpdateType)
                {
                    case ProgressUpdater.UpdateType.Progress:
                        eventArgs = ImportEventArgs.GeneralInfo(args.Message);
                        break;
                    case ProgressUpdater.UpdateType.Warning:
                        eventArgs = ImportEventArgs.GeneralWarning(args.Message);
                        break;
                    case ProgressUpdater.UpdateType.Error:
                        eventArgs = ImportEventArgs.GeneralError(args.Message);
                        break;
                }

                // Any other UpdateType leaves eventArgs null, and nothing is raised.
                if (eventArgs != null)
                {
                    ImportHelper.RaiseImportEvent(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Reads the options.
        /// </summary>
        private void ReadOptions()
        {
            // The flags are reset first so that a failed parse leaves 0 rather than the value from
            // an earlier import.
            m_optionsFlags = OptionsDefault;

            try
            {
                var environmentVariable = Environment.GetEnvironmentVariable(OptionsEnvironmentVariableName);
                if (!string.IsNullOrWhiteSpace(environmentVariable))
                {
                    // Only plain decimal text parses. "3" gives flags 3, while "0x3" or "-1"
                    // throws, is swallowed, and leaves 0.
                    m_optionsFlags = uint.Parse(environmentVariable);
                }
            }
            catch (Exception)
            {
                // No action needed
            }
        }

        /// <summary>
        /// Initializes progress updates.
        /// </summary>
        private void InitializeProgressUpdates()
        {
            ReadOptions();
            // Options is static and shared, so it is set on every import before the handler is
            // attached.
            ProgressUpdater.Options = m_optionsFlags;
            ProgressUpdater.ProgressUpdated += ReadWorkbookProgressUpdatedHandler;
            ProgressUpdater.Trace("AtlasImporter.InitializeProgressUpdates");
            ProgressUpdater.ShowMessage(Properties.Resources.AtlasImporter_StartingAtlasImport, ProgressUpdater.UpdateFlags.Progress);
        }

        /// <summary>
        /// Terminates progress updates.
        /// </summary>
        private void TerminateProgressUpdates()
        {
            ProgressUpdater.Trace("AtlasImporter.TerminateProgressUpdates");
            // Detaching stops the static event from holding this instance and raising events to it
            // after the import.
            ProgressUpdater.ProgressUpdated -= ReadWorkbookProgressUpdatedHandler;
        }
    }
}
