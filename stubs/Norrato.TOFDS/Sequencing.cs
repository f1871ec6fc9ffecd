// Stands in for the TOFDS host's sequencer: the method lists and the projects' sequences and
// results, held in memory.
using System;
using System.Collections.Generic;

namespace Norrato.TOFDS.Sequencing
{
    /// <summary>A result moved, added or deleted in a project.</summary>
    public class ResultsData : EventArgs
    {
        public string sResultName;
        public string sResultPath;
        public string sResultProjectName;
        public Guid sResultGuid;
        public DateTime dtResultDateTime;
        public bool bDeleteData;
    }

    /// <summary>What the sequencer asks the user: text, caption and the buttons to offer.</summary>
    public class QueryUserEventArgs : EventArgs
    {
        public string Text = string.Empty;
        public string Caption = string.Empty;
        public Guid ProcessId;
        public string Queue = string.Empty;
        public List<string> Buttons = new List<string>();

        public QueryUserEventArgs()
        {
        }

        /// <summary>A question from an instrument; an empty text withdraws the current one.</summary>
        public QueryUserEventArgs(string text)
        {
            Text = text ?? string.Empty;
        }
    }

    public delegate void QueryUserEventHandler(object sender, QueryUserEventArgs e);

    /// <summary>
    /// The sequencer: methods (default, user, most recently used) and the projects' sequences
    /// and results.
    /// </summary>
    public class TOFDSSequencer
    {
        private readonly List<KeyValuePair<Guid, string>> m_defaultMethods = new List<KeyValuePair<Guid, string>>();
        private readonly List<KeyValuePair<Guid, string>> m_userMethods = new List<KeyValuePair<Guid, string>>();
        private readonly List<Guid> m_mru = new List<Guid>();
        private readonly Dictionary<string, List<KeyValuePair<Guid, KeyValuePair<string, DateTime>>>> m_sequences = new Dictionary<string, List<KeyValuePair<Guid, KeyValuePair<string, DateTime>>>>();
        private readonly List<ResultsData> m_results = new List<ResultsData>();

        /// <summary>Raised when a project's result list changed (sender is the ResultsData).</summary>
        public event EventHandler ResultListChanged;

        public Guid AddMethod(string name, bool bDefault)
        {
            Guid id = Guid.NewGuid();
            (bDefault ? m_defaultMethods : m_userMethods).Add(new KeyValuePair<Guid, string>(id, name));
            return id;
        }

        /// <summary>Marks a method as used now.</summary>
        public void UseMethod(Guid id)
        {
            m_mru.Remove(id);
            m_mru.Insert(0, id);
        }

        public KeyValuePair<Guid, string>[] DefaultMethodIds() { return m_defaultMethods.ToArray(); }
        public KeyValuePair<Guid, string>[] UserMethods() { return m_userMethods.ToArray(); }

        public KeyValuePair<Guid, string>[] AllMethodIds()
        {
            List<KeyValuePair<Guid, string>> all = new List<KeyValuePair<Guid, string>>(m_defaultMethods);
            all.AddRange(m_userMethods);
            return all.ToArray();
        }

        /// <summary>Methods in order of last use, most recent first.</summary>
        public KeyValuePair<Guid, string>[] MRUMethodIds()
        {
            List<KeyValuePair<Guid, string>> mru = new List<KeyValuePair<Guid, string>>();
            KeyValuePair<Guid, string>[] all = AllMethodIds();
            foreach (Guid id in m_mru)
                foreach (KeyValuePair<Guid, string> kvp in all)
                    if (kvp.Key == id)
                        mru.Add(kvp);
            return mru.ToArray();
        }

        public Guid AddSequence(string project, string name, DateTime created)
        {
            List<KeyValuePair<Guid, KeyValuePair<string, DateTime>>> list;
            if (!m_sequences.TryGetValue(project, out list))
                m_sequences[project] = list = new List<KeyValuePair<Guid, KeyValuePair<string, DateTime>>>();
            Guid id = Guid.NewGuid();
            list.Add(new KeyValuePair<Guid, KeyValuePair<string, DateTime>>(id, new KeyValuePair<string, DateTime>(name, created)));
            return id;
        }

        public KeyValuePair<Guid, KeyValuePair<string, DateTime>>[] ProjectSequences(string project)
        {
            List<KeyValuePair<Guid, KeyValuePair<string, DateTime>>> list;
            return m_sequences.TryGetValue(project ?? string.Empty, out list) ? list.ToArray() : new KeyValuePair<Guid, KeyValuePair<string, DateTime>>[0];
        }

        public void AddResult(ResultsData result)
        {
            m_results.Add(result);
        }

        /// <summary>All results of a project.</summary>
        public List<ResultsData> ProjectResults(string project)
        {
            return m_results.FindAll(r => r.sResultProjectName == project);
        }

        /// <summary>
        /// Moves a result to another project; false when the result is not in the old project.
        /// </summary>
        public bool MoveResult(string oldProject, string oldPath, Guid id, string resultName, string newProject, DateTime dt)
        {
            ResultsData result = m_results.Find(r => r.sResultGuid == id && r.sResultProjectName == oldProject);
            if (result == null)
                return false;
            result.sResultProjectName = newProject;
            return true;
        }

        public void FireResultListChanged(object sender, EventArgs e)
        {
            if (ResultListChanged != null)
                ResultListChanged(sender, e);
        }
    }
}
