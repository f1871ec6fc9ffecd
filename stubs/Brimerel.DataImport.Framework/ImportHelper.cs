// Stand-in for the data import framework's helpers: the import event that plug-ins raise and the
// host listens to, and the grouping of files by folder.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Brimerel.DataImport.Utilities
{
    public static class ImportHelper
    {
        /// <summary>Raised for every message a plug-in reports during an import.</summary>
        public static event EventHandler<ImportEventArgs> ImportEvent;

        public static void RaiseImportEvent(object sender, ImportEventArgs e)
        {
            ImportEvent?.Invoke(sender, e);
        }

        /// <summary>Raised when a plug-in reports how far its import has got (percent).</summary>
        public static event EventHandler<ProgressChangedEventArgs> ProgressUpdate;

        public static void RaiseProgressUpdateEvent(object sender, ProgressChangedEventArgs e)
        {
            ProgressUpdate?.Invoke(sender, e);
        }

        /// <summary>One group per folder (keyed by the folder's full path), files in their given order.</summary>
        public static IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> GroupByFolder(IEnumerable<FileInfo> files)
        {
            return files.GroupBy(f => f.DirectoryName, StringComparer.OrdinalIgnoreCase)
                .Select(g => new KeyValuePair<string, IEnumerable<FileInfo>>(g.Key, g.ToList()));
        }
    }
}
