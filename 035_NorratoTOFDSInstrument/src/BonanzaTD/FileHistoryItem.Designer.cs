using System;
using System.ComponentModel;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Encapsulate File History Item
    /// </summary>
    public class FileHistoryItem
    {
        #region Private member variables

        private string m_Version;
        private string m_Editor;
        private string m_Description;
        private ValueType m_ModifiedDate;

        #endregion

        #region Constructors

        public FileHistoryItem()
        {
            m_Version = "";
            m_Description = "";
            m_ModifiedDate = DateTime.Now;
            m_Editor = "";
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Revision Number
        /// </summary>
        [DisplayName("Version Number")]
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        /// <summary>
        /// Editor
        /// </summary>
        [DisplayName("Changed By")]
        public string Editor
        {
            get { return m_Editor; }
            set 
            { 
                if (!string.IsNullOrEmpty(value))
                    m_Editor = value;
                else
                    // unknown editor
                    m_Editor = "Unknown";
            }
        }

        /// <summary>
        /// Description of Changes made
        /// </summary>
        [DisplayName("Changes")]
        public string Description
        {
            get { return m_Description; }
            set 
            { 
                if (!string.IsNullOrEmpty(value))
                    m_Description = value;
                else
                    // no description given
                    m_Description = "Unspecified";
            }
        }

        /// <summary>
        /// Date Method Changed
        /// </summary>
        [DisplayName("Date Changed")]
        public ValueType ModifiedDate
        {
            get { return m_ModifiedDate; }
            set { m_ModifiedDate = value; }
        }

        #endregion

        #region Public methods

        public void SetDateFromString(String _dateString)
        {
            DateTime dt = DateTime.Now;
            DateTime.TryParse(_dateString, out dt);
            m_ModifiedDate = dt;
        }

        #endregion
    }
}
