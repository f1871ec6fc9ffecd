// Stand-in for the data import framework's import jobs: the plug-in description the host hands to a
// plug-in, the task (job settings) a plug-in creates and fills through its page, the page contract,
// and what an import of several data items returns for each item.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Brimerel.DataImporter;

namespace Brimerel.DataImport.Utilities
{
    /// <summary>What the host knows of an installed import plug-in.</summary>
    public interface IImportPluginInfo
    {
        string Name { get; }
    }

    /// <summary>The options page a plug-in gives the import wizard; UpdateTask stores the choice in the task.</summary>
    public interface IImportControl
    {
        Control ImportControl { get; }

        void UpdateTask();
    }
}

namespace Brimerel.DataImporter
{
    using Brimerel.DataImport.Utilities;

    /// <summary>One import job: the plug-in that runs it, where the data goes, and what it reads.</summary>
    [DataContract]
    public abstract class ImportTask
    {
        protected ImportTask(IImportPluginInfo plugin, Uri destination)
        {
            Plugin = plugin;
            Destination = destination;
        }

        public IImportPluginInfo Plugin { get; }

        [DataMember]
        public Uri Destination { get; set; }

        /// <summary>The job's name, shown in the job list.</summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>What the job reads, as shown to the user.</summary>
        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public List<string> Sources { get; set; }
    }

    /// <summary>One data item an import made: where it is, and whether it must be locked.</summary>
    public class ImportPluginResult
    {
        public ImportPluginResult(Uri url, bool requiresLock)
        {
            Url = url;
            RequiresLock = requiresLock;
        }

        public Uri Url { get; }

        public bool RequiresLock { get; }
    }
}

namespace Brimerel.DataImporter.ImportUI
{
    using Brimerel.DataImport.Utilities;

    /// <summary>The task the framework uses for a plug-in that has no task of its own.</summary>
    [DataContract]
    public class DefaultImportTask : ImportTask
    {
        public DefaultImportTask(IImportPluginInfo plugin, Uri destination, IEnumerable<string> sources, string name) : base(plugin, destination)
        {
            Sources = sources?.ToList();
            Source = Sources == null ? null : string.Join("; ", Sources);
            Name = name;
        }

        public DefaultImportTask(IImportPluginInfo plugin, Uri destination, string source = null, string name = null)
            : this(plugin, destination, source == null ? null : new[] { source }, name)
        {
        }
    }
}
