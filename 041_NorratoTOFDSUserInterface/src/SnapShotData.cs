namespace Norrato.TOFDS.UserInterface
{
    using System;
    using System.Collections.Generic;
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// Actual snapshot data. Defines the name of the snapshot and the results files
    /// which are part of the snapshot.
    /// </summary>
    public class SnapShotData
    {
        #region Private data

        /// <summary>
        /// List of result files assoc with this snapshot.
        /// </summary>
        private List<SnapShotResultFile> m_Files = new List<SnapShotResultFile>();

        #endregion

        /// <summary>
        /// Name of the snapshot.
        /// </summary>
        public string Name = "Snapshot";

        /// <summary>
        /// The primary author of the snapshot.
        /// </summary>
        public string Author = UserManager.CurrentUser;

        /// <summary>
        /// The organization that created this snapshot.
        /// </summary>
        public string Company = string.Empty;

        /// <summary>
        /// Description of this snapshot.
        /// </summary>
        public string Comments = "";

        /// <summary>
        /// Timestamp of snapshot.
        /// </summary>
        public DateTime ModifiedDate = DateTime.MinValue;


        /// <summary>
        /// List of result files assoc with this snapshot.
        /// </summary>
        /// <value>The files.</value>
        public List<SnapShotResultFile> Files
        {
            // Get-only is enough for XmlSerializer, which adds loaded entries into this list.
            get { return m_Files; }
        }

        
        /// <summary>
        /// Add another file assoc with this snapshot.
        /// </summary>
        /// <param name="_resultFile">The result file.</param>
        public void AddFile(SnapShotResultFile _resultFile)
        {
            // Duplicates are not checked.
            m_Files.Add(_resultFile);
        }

        /// <summary>
        /// Add another file assoc with this snapshot.
        /// </summary>
        /// <param name="_name">The name assoc with the file.</param>
        /// <param name="_id">The id of the file on disk.</param>
        public void AddFile(string _name, Guid _id)
        {
            // The Id names the result file Results\<Id>.mrf under the snapshot folder.
            m_Files.Add(new SnapShotResultFile() { Name = _name, Id = _id });
        }

        /// <summary>
        /// Returns all data sources associated with this snapshot
        /// </summary>
        /// <returns>The snapshot path and file id of each result file.</returns>
        public KeyValuePair<string, Guid>[] GetDataSources()
        {
            List<KeyValuePair<string, Guid>> retVal = new List<KeyValuePair<string, Guid>>();
            foreach (SnapShotResultFile rf in this.Files)
            {
                // Every entry points at the same snapshot folder and differs only by Id. The
                // document Name is not carried.
                retVal.Add(new KeyValuePair<string, Guid>(SnapShotManager.SnapShotPath, rf.Id));
            }
            return retVal.ToArray();
        }
    }
}
