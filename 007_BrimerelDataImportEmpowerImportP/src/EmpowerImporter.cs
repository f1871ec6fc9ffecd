using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;

using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;

using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Brimerel.Converters;
using Brimerel.DataImport.EmpowerImportPlugin.Properties;

namespace Brimerel.DataImport.EmpowerImportPlugin
{
    /// <summary>
    /// Imports every chosen sample set of every project as one sequence, each through its own
    /// temporary GAML file.
    /// </summary>
    class EmpowerImporter : ImportPluginBase
    {
        private EmpowerImportTask EmpTask => m_ImportTask as EmpowerImportTask;

        private readonly Brimerel.Converters.Empower3Convert m_Empower3 = new Converters.Empower3Convert();

        public EmpowerImporter() : base()
        {
            this.m_Empower3.IdList = "72792419-DE13-4CE8-BDDF-B219D603EE58";
        }

        protected override List<ImportPluginResult> MultipleImport(IParentItem parent)
        {
            List<ImportPluginResult> res = new List<ImportPluginResult>();

            // The privilege check runs before the database login; every early exit reports an
            // error and returns null rather than an empty list.
            if (!LogonData.HasPrivilege("ImportNonTorrerixData"))
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX));
                return null;
            }

            try
            {
                m_Empower3.Login(EmpTask.Database, EmpTask.UserName, EmpTask.UserPassword);
            }
            catch (Exception ex)
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(ex, false));
                return null;
            }

            // A null map, or projects whose lists are all empty, is reported as an error and
            // nothing is imported.
            if (EmpTask.Projects == null || EmpTask.Projects.Sum(project => project.Value.Count) <= 0)
            { 
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Properties.Resources.EmpowerImporter_NoSampleSets));
                return null;
            }

            // The check above makes total positive here, so the progress division below cannot
            // divide by zero.
            int total = EmpTask.Projects.Sum(project => project.Value.Count);
            int i = 0;
            foreach (var project in EmpTask.Projects)
            {
                foreach (var sampleSet in project.Value)
                {
                    // A null result has already been reported, and the loop goes on with the next
                    // sample set.
                    ISequence seq = ImportSequenceFromSampleSet(parent, project.Key, sampleSet);
                    if (seq != null)
                    {
                        seq.DisplayingImportedResults = true;
                        seq.Imported = true;
                        res.Add(new ImportPluginResult(seq.Url, false));
                    }

                    // Failed sample sets also advance the count, so progress still reaches 100.
                    // With 3 sets the steps are 33, 66 and 100 under integer division.
                    ++i;
                    ImportHelper.RaiseProgressUpdateEvent(this, new ProgressChangedEventArgs(100 * i / total, null));
                }
            }

            return res;
        }

        /// <summary>
        /// Returns null after raising an error event on any failure. The temporary file is removed
        /// on both success and failure.
        /// </summary>
        ISequence ImportSequenceFromSampleSet(IParentItem parent, string project, string sampleSet)
        {
            // Declared before the try so the finally block can read it even if building the path
            // throws.
            string tmpFile = string.Empty;

            try
            {
                // create GAML file from sample set from database.
                tmpFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".gaml");
                // A new GUID name for each call keeps the exchange files of separate sample sets
                // from colliding.
                m_Empower3.CreateGaml(EmpTask.Database, project, sampleSet, tmpFile);

                // load the created gaml file into a sequence.
                ISequence seq = GamlShared.GamlFile.Load(tmpFile).Sequence;

                // Check sequence name, and create unique name
                CheckName(seq, seq.Name, Brimerel.DataImport.Utilities.Properties.Resources.ImportPluginBase_DefaultSequenceName, ItemTypeId.Sequence, parent);

                // if we managed to load the sequence correctly and it is still not in a folder
                // then put it in its place in the folder passed to us
                if (seq.Parent == null)
                {
                    seq.Parent = parent;
                }

                return seq;
            }
            catch (Exception ex)
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(ex, false));
                return null;
            }
            finally
            {
                // The file may not exist if CreateGaml failed before writing it.
                if (File.Exists(tmpFile))
                {
                    File.Delete(tmpFile);
                }
            }
        }

        /// <summary>
        /// Gets wheter the plugin supports import of multiple data items
        /// In such case only the IParentItem version of the Import method
        /// will be called
        /// </summary>
        public override bool SupportsMultiDataItemImport
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Create a task with the specified destination
        /// </summary>
        /// <param name="plugin">The IImportPluginInfo equivalent of the ImportPlugin</param>
        /// <param name="destination">the destination of the import job</param>
        public override ImportTask CreateImportTask(IImportPluginInfo plugin, Uri destination)
        {
            // create a new config object for this plugin.
            return new EmpowerImportTask(plugin, destination);
        }

        //allow painting/dataBinding onto control
        public override IImportControl GetCustomControl(ImportTask task)
        {
            // Any other task type gets no custom control.
            EmpowerImportTask EmpTask = task as EmpowerImportTask;
            if (EmpTask == null)
            {
                return null;
            }
            return new EmpowerImportControl(EmpTask);
        }

        public override IEnumerable<Type> GetKnownTypes()
        {
            List<Type> types = new List<Type>();
            types.AddRange(base.GetKnownTypes());
            // Listed so the data contract serializer can read and write tasks of this type.
            types.Add(typeof(EmpowerImportTask));
            return types;
        }
    }
}
