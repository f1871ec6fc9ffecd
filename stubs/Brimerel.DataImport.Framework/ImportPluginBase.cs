// Stand-in for the data import framework's plug-in base class. The framework groups the chosen
// files with PreImport and hands each group to Import; ImportFiles is the framework's own entry.
using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Torrerix.Data;

namespace Brimerel.DataImport.Utilities
{
    public abstract class ImportPluginBase
    {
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

        protected abstract IDataItem Import(IEnumerable<string> sources, IParentItem parent, out bool requiresLock);

        /// <summary>Imports one group of files below the parent; a sequence returned is put there.</summary>
        public IDataItem ImportFiles(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
        {
            IDataItem item = Import(sources, parent, out requiresLock);
            if (item is ISequence sequence && sequence.Parent == null)
            {
                sequence.Parent = parent;
            }
            return item;
        }
    }
}
