// Stand-in for the data import framework's plug-in base class. The framework groups the chosen
// files with PreImport and hands each group to Import; ImportFiles is the framework's own entry.
// A plug-in that imports several data items (SupportsMultiDataItemImport) instead gets a task from
// CreateImportTask, fills it through its page (GetCustomControl) and is run by ImportDataItems,
// which calls its MultipleImport.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.DataImporter;
using Brimerel.DataImporter.ImportUI;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;

namespace Brimerel.DataImport.Utilities
{
    public abstract class ImportPluginBase
    {
        /// <summary>The task of the running import (set by ImportDataItems).</summary>
        protected ImportTask m_ImportTask;

        /// <summary>True when the plug-in imports several data items from a task rather than files.</summary>
        public virtual bool SupportsMultiDataItemImport => false;

        public virtual ImportTask CreateImportTask(IImportPluginInfo plugin, Uri destination)
        {
            return new DefaultImportTask(plugin, destination);
        }

        /// <summary>The plug-in's options page for the task, or null when it has none.</summary>
        public virtual IImportControl GetCustomControl(ImportTask task)
        {
            return null;
        }

        /// <summary>The task types the framework must know to store and read tasks.</summary>
        public virtual IEnumerable<Type> GetKnownTypes()
        {
            return new[] { typeof(DefaultImportTask) };
        }

        /// <summary>True when the plug-in groups the files itself (PreImport).</summary>
        public virtual bool SupportsGrouping => false;

        /// <summary>True when one import takes several files.</summary>
        public virtual bool SupportsMultiFileImport => false;

        /// <summary>Groups the files for import: by default one group per file.</summary>
        public virtual IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles)
        {
            foreach (FileInfo file in allFiles)
            {
                yield return new KeyValuePair<string, IEnumerable<FileInfo>>(file.FullName, new[] { file });
            }
        }

        /// <summary>The acquisition time of a file: by default its last write time.</summary>
        public virtual DateTime GetDateTime(FileInfo file)
        {
            return file.LastWriteTimeUtc;
        }

        /// <summary>The sample details of a file: by default none.</summary>
        public virtual void GetAdditionalInfo(FileInfo file, out string sampleName, out string samplePosition, out string sampleType)
        {
            sampleName = null;
            samplePosition = null;
            sampleType = null;
        }

        protected virtual IDataItem Import(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
        {
            throw new NotSupportedException(GetType().Name + " does not import files.");
        }

        protected virtual List<ImportPluginResult> MultipleImport(IParentItem parent)
        {
            throw new NotSupportedException(GetType().Name + " does not import several data items.");
        }

        /// <summary>Runs the task's import of several data items below the parent.</summary>
        public List<ImportPluginResult> ImportDataItems(ImportTask task, IParentItem parent)
        {
            m_ImportTask = task;
            return MultipleImport(parent);
        }

        /// <summary>
        /// Gives the item a name no other item of its type below the parent has: the default name when
        /// the name is empty, and " (2)", " (3)"... added while the name is taken.
        /// </summary>
        protected void CheckName(IDataItem item, string name, string defaultName, ItemTypeId type, IParentItem parent)
        {
            string baseName = string.IsNullOrWhiteSpace(name) ? defaultName : name.Trim();
            List<string> taken = (parent as DataFolder)?.Items.Where(i => i != item && TypeOf(i) == type).Select(i => i.Name).ToList() ?? new List<string>();
            string unique = baseName;
            for (int n = 2; taken.Contains(unique, StringComparer.OrdinalIgnoreCase); n++)
            {
                unique = baseName + " (" + n + ")";
            }
            item.Name = unique;
        }

        private static ItemTypeId TypeOf(IDataItem item)
        {
            return item is ISequence ? ItemTypeId.Sequence : item is IInjection ? ItemTypeId.Injection : item is IProcessingMethod ? ItemTypeId.ProcessingMethod : ItemTypeId.Folder;
        }

        /// <summary>Called by the host once the imported item has been stored (shown) at its address.</summary>
        public virtual void PostImport(Uri uri)
        {
        }

        /// <summary>Imports one group of files below the parent; a sequence returned is put there.</summary>
        public IDataItem ImportFiles(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
        {
            IDataItem item = Import(sources, parent, out requiresLock);
            if (item is ISequence sequence && sequence.Parent == null)
            {
                // A sequence the plug-in left unnamed is named after the first file.
                if (string.IsNullOrEmpty(sequence.Name))
                {
                    CheckName(sequence, Path.GetFileNameWithoutExtension(sources.FirstOrDefault() ?? string.Empty), Properties.Resources.ImportPluginBase_DefaultSequenceName, ItemTypeId.Sequence, parent);
                }
                sequence.Parent = parent;
            }
            return item;
        }
    }
}
