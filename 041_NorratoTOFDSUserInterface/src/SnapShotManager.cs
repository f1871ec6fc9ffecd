namespace Norrato.TOFDS.UserInterface
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// Manages snapshots on disk and in memory. Defines a snapshot as a collection
    /// of other .MRF files that are part of the snapshot.
    /// </summary>
    public class SnapShotManager
    {
        #region Static routines

        #region Static data

        #region SnapShotExtension

        /// <summary>
        /// Gets the snap shot extension.
        /// </summary>
        /// <value>The snap shot extension.</value>
        private static string SnapShotExtension
        {
            get { return ".snp"; }
        }

        #endregion SnapShotExtension

        #region SnapShotPath

        /// <summary>
        /// Gets the snap shot path.
        /// </summary>
        /// <value>The snap shot path.</value>
        public static string SnapShotPath
        {
            get { return Preferences.AppDataPath("Snapshots"); }
        }

        #endregion SnapShotPath

        #endregion Static data

        #region FilePath routines

        /// <summary>
        /// Returns the file path to a specified snapshot.
        /// </summary>
        /// <param name="_name">The name of the snapshot to find.</param>
        /// <returns>The path to the snapshot</returns>
        public static string FilePath(string _name)
        {
            // The name is the file name, so saving under an existing name replaces that snapshot.
            return Path.Combine(SnapShotPath, _name + SnapShotExtension);
        }

        #endregion FilePath routines

        #region Save / Load routines

        /// <summary>
        /// Saves the snapshot of the specified data objects.
        /// For any existing snapshot that this replaces, first get rid of existing result files.
        /// </summary>
        /// <param name="_dataSources">The data sources.</param>
        /// <param name="_data">The SnapshotData that describes the its contents.</param>
        public static void SaveSnapshot(List<IChartDataSource> _dataSources, SnapShotData _data)
        {
            string fileName = FilePath(_data.Name);
            SnapShotData snpExist = null;

            // Remove any old result files belonging to this snapshot if exists
            if (File.Exists(fileName))
            {
                // The old file is read only to find its result files. A file that fails to
                // deserialize throws here, before anything is written.
                snpExist = LoadSnapshot(fileName);
                foreach (SnapShotResultFile srf in snpExist.Files)
                {
                    // File.Delete ignores a missing file but throws if the Results folder does not
                    // exist.
                    File.Delete(Path.Combine(Preferences.AppDataPath("Snapshots"), Path.Combine("Results", srf.Id.ToString() + ".mrf")));
                }
            }

            // Loop thru all data sources
            foreach (var dataSource in _dataSources)
            {
                // Generate a new Id for this file
                SnapShotResultFile ssrf = new SnapShotResultFile() { Name = dataSource != null ? dataSource.FileName : null, Id = Guid.NewGuid() };

                // The data source receives the new Id, which later locates its result file for
                // deletion.
                if (dataSource != null)
                    dataSource.RemoteInvoke("UpdateMRU", ssrf.Id);

                // Entries are appended to whatever _data.Files already holds.
                _data.AddFile(ssrf);
            }

            // Local time, set on every save.
            _data.ModifiedDate = System.DateTime.Now;

            // Serialize
            XmlSerializer mySerializer = new XmlSerializer(typeof(SnapShotData));
            // StreamWriter replaces any existing file and writes UTF-8.
            using (TextWriter writer = new StreamWriter(fileName))
            {
                mySerializer.Serialize(writer, _data);
            }
        }

        /// <summary>
        /// Loads a snap shot session.
        /// </summary>
        /// <param name="_fileName">Name of the _file.</param>
        /// <returns>The loaded snapshot data.</returns>
        public static SnapShotData LoadSnapshot(string _fileName)
        {
            SnapShotData data = null;

            // Deserialize
            XmlSerializer mySerializer = new XmlSerializer(typeof(SnapShotData));
            // A snapshot containing a DTD is rejected with an XmlException instead of being read.
            XmlReaderSettings settings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (StreamReader reader = new StreamReader(_fileName))
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                // Malformed content throws InvalidOperationException, which is not caught here.
                data = (SnapShotData)mySerializer.Deserialize(xmlReader);
            }
            return data;
        }

        #endregion Save / Load routines

        #region DeleteSnapshot

        /// <summary>
        /// Deletes the snapshot.
        /// </summary>
        /// <param name="_data">The Snapshot data to delete.</param>
        public static void DeleteSnapshot(SnapShotData _data)
        {
            if (_data != null)
            {
                string fileName = SnapShotManager.FilePath(_data.Name);
                // Only the result files listed in _data are removed. When the .snp file is already
                // gone, nothing is deleted.
                if (File.Exists(fileName))
                {
                    // Remove all associated files.
                    foreach (SnapShotResultFile ssrf in _data.Files)
                    {
                        string resultFile = Path.Combine(Preferences.AppDataPath("Snapshots"), Path.Combine("Results", ssrf.Id.ToString() + ".mrf"));
                        if (File.Exists(resultFile))
                        {
                            File.Delete(resultFile);
                        }
                    }
                    // Delete the snapshot archive file.
                    File.Delete(fileName);
                }
            }
        }



        #endregion

        #region AllSnapShots

        /// <summary>
        /// Returns all snapshots currently on disk.
        /// </summary>
        /// <returns>All snapshots found in the snapshot directory.</returns>
        public static SnapShotData[] AllSnapShots()
        {
            List<SnapShotData> mySnapShots = new List<SnapShotData>();

            // Throws if the snapshot folder is missing. A three-letter extension pattern also
            // matches longer extensions that start with .snp.
            string[] files = Directory.GetFiles(SnapShotManager.SnapShotPath, "*" + SnapShotManager.SnapShotExtension, SearchOption.TopDirectoryOnly);
            foreach (string fileName in files)
            {
                // One unreadable file throws and ends the whole listing.
                SnapShotData data = SnapShotManager.LoadSnapshot(fileName);

                if (data != null)
                    mySnapShots.Add(data);
            }

            SnapShotData[] returnData = mySnapShots.ToArray();
            return returnData;
        }
        #endregion AllSnapShots




        #endregion Static routines
    }
}
