using System;
using System.Collections.Generic;

using System.Runtime.Serialization;

using Mivotor.Torrerix.Data;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter.ImportUI;

namespace Brimerel.DataImport.EmpowerImportPlugin
{
    /// <summary>
    /// This class provides the neccesary methods to get the configuration
    /// obtained by the user and to store thir input into an xml structure.
    /// </summary>
    [DataContract]
    public class EmpowerImportTask : DefaultImportTask
    {
        [DataMember]
        internal string Database { get; set; }

        [DataMember]
        internal string UserName { get; set; }

        [DataMember]
        internal string UserPassword { get; set; }

        /// <summary>
        /// Maps each project name to the sample set names chosen from it. MultipleImport goes
        /// through them in enumeration order.
        /// </summary>
        [DataMember]
        internal Dictionary<string, List<string>> Projects { get; set; }

        [DataMember]
        internal bool ImportAll { get; set; }

        internal EmpowerImportTask(IImportPluginInfo plugin, Uri destination, IEnumerable<string> sources, string name) :
            base(plugin, destination, sources, name)
        {
        }

        /// <summary>
        /// Used by CreateImportTask, which passes only plugin and destination, so source and name
        /// stay null.
        /// </summary>
        internal EmpowerImportTask(IImportPluginInfo plugin, Uri destination, string source = null, string name = null) :
            base(plugin, destination, source, name)
        {
        }
    }
}
