// Stands in for the TOFDS application's data-object base class (Norrato.TOFDS.SpectralData):
// the object the application creates for each instrument or data file. It holds the method
// (VolatileData), the status, the report and query-user events, and the virtual Instrument*
// calls the application makes while it runs a sequence; instrument plug-ins override them.
using System;
using System.Collections.Generic;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Sequencing;

namespace Norrato.TOFDS.SpectralData
{
    /// <summary>A line the data object reports to the application's log.</summary>
    public class ReportEventArgs : EventArgs
    {
        public string Name;
        public string Value;
        /// <summary>Non-zero when the sequence is to end after this sample.</summary>
        public int EndSequence;
        public Guid SequenceID;
        public int ItemID;
    }

    public delegate void ReportEventHandler(object sender, ReportEventArgs e);
    public delegate void InstrumentStatusChangedEventHandler(object sender, InstrumentStatusChangedEventArgs e);

    /// <summary>The method of a sample, found by the application from the method's id.</summary>
    public delegate VolatileData ExtractVolatileDataFromMethodHandler(Guid idMethod, string sClass);
    /// <summary>The most recent method of an instrument class, by its id.</summary>
    public delegate VolatileData ExtractVolatileDataFromMostRecentMethodHandler(Guid idMethod, string sClass);

    public class SpectralData : IDisposable
    {

        /// <summary>How a data object's method values are read and written (the context of Get/SetConfigValue).</summary>
        public enum DynamicAccess : byte { MethodAccess = 1 }

        /// <summary>The status the instrument last reported, before it is published as Status.</summary>
        protected DPAStatus m_currentStatus = DPAStatus.Offline;
        private DPAStatus m_status = DPAStatus.Offline;
        private readonly string m_uniqueId = Guid.NewGuid().ToString();
        protected VolatileData m_vData;
        protected readonly SpectralDataProperties m_properties;
        protected string m_name;
        protected string m_fileName = string.Empty;

        public event ReportEventHandler ReportEvent;
        public event QueryUserEventHandler QueryUserEvent;
        public event InstrumentStatusChangedEventHandler InstrumentStatusChanged;
        /// <summary>The instrument asks the application to end the acquisition now (overlapped runs).</summary>
        public event EventHandler OverlapAS;
        /// <summary>The data object's chart or data were cleared.</summary>
        public event EventHandler ChartReset;

        /// <summary>True once data were loaded into the object.</summary>
        protected bool m_bDataLoaded;

        /// <summary>Set by the application: finds the method of a sample.</summary>
        public ExtractVolatileDataFromMethodHandler ExtractMethodVolatileData;
        /// <summary>Set by the application: finds the most recent method of a class.</summary>
        public ExtractVolatileDataFromMostRecentMethodHandler ExtractVolatileDataFromMostRecentMethod;

        public SpectralData(string sName, SpectralDataProperties sdp)
        {
            m_name = sName;
            m_properties = sdp;
            InitVariables(sName, sdp);
        }

        /// <summary>Called from the constructor, before the subclass's constructor body.</summary>
        protected virtual void InitVariables(string sFileName, SpectralDataProperties sdp)
        {
            m_vData = new VolatileData();
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string UniqueId { get { return m_uniqueId; } }

        public SpectralDataProperties Properties { get { return m_properties; } }

        public virtual string FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        public virtual VolatileData VData
        {
            get { return m_vData; }
            set { m_vData = value; }
        }

        public virtual VolatileData Method
        {
            get { return VData; }
            set { VData = value; }
        }

        /// <summary>The status; a change raises InstrumentStatusChanged.</summary>
        public virtual DPAStatus Status
        {
            get { return m_status; }
            set
            {
                if (m_status == value)
                    return;
                m_status = value;
                InstrumentStatusChangedEventHandler handler = InstrumentStatusChanged;
                if (handler != null)
                    handler(this, InstrumentStatusArgs);
            }
        }

        public virtual string StatusMessage { get { return string.Empty; } }

        public virtual InstrumentStatusChangedEventArgs InstrumentStatusArgs
        {
            get
            {
                InstrumentStatusChangedEventArgs args = new InstrumentStatusChangedEventArgs(GetType().FullName, Status);
                args.Message = StatusMessage;
                args.Simulation = InstrumentSimulated;
                return args;
            }
        }

        /// <summary>A report field's value (or "$$…$$" control message) for the sequence.</summary>
        public void FireReportEvent(string sName, string sValue, int endSequence, Guid sequenceId, int itemId)
        {
            ReportEventHandler handler = ReportEvent;
            if (handler != null)
                handler(this, new ReportEventArgs { Name = sName, Value = sValue, EndSequence = endSequence, SequenceID = sequenceId, ItemID = itemId });
        }

        public void FireReportEvent(string sName, string sValue)
        {
            FireReportEvent(sName, sValue, 0, Guid.Empty, 0);
        }

        public void FireQueryUser(QueryUserEventArgs e)
        {
            QueryUserEventHandler handler = QueryUserEvent;
            if (handler != null)
                handler(this, e);
        }


        public void FireOverlapAS()
        {
            EventHandler handler = OverlapAS;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Clears the chart drawn from the object's data.</summary>
        public void ResetChart()
        {
            EventHandler handler = ChartReset;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Forgets the loaded data; with bMethod the method's pages are told to load it again.</summary>
        public virtual void Reset(bool bMethod)
        {
            m_bDataLoaded = false;
            if (bMethod && VData != null)
                VData.FireReloadEvent(this);
        }

        // The calls the application makes on an instrument. The base answers as an instrument
        // that is always ready and does nothing.
        public virtual void InstrumentInitialize() { }
        public virtual void InstrumentClose() { }
        public virtual bool InstrumentLock() { return true; }
        public virtual void InstrumentUnlock() { }
        public virtual bool InstrumentOwnLock { get { return true; } }
        public virtual bool InstrumentNotOwnLock { get { return false; } }
        public virtual bool InstrumentSimulated { get { return false; } }
        public virtual bool InstrumentOverlappedMode { get { return false; } }
        public virtual bool InstrumentKeepAlive(string sKey) { return true; }
        public virtual bool InstrumentNextSampleAfterContinue(string sKey) { return true; }
        public virtual bool InstrumentSamplePrep(VolatileData vdMethod, ref DateTime expectedStart, Guid samInstId,
            bool bSingle, Guid _sequenceID, int _itemID, ref PrepRunStatus _prepRunStatus, ref object _prepMethod)
        {
            return true;
        }
        public virtual void InstrumentStopSamplePrep(Guid id) { }
        public virtual void InstrumentUploadMethod(VolatileData _data) { }
        public virtual void InstrumentStateChange(int iInstrumentType, int newState) { }
        public virtual void InstrumentSequenceQueueComplete() { }
        public virtual void ChangeDPAState(DPAStatus newState) { Status = newState; }
        public virtual void PrepareForAcquire(Guid samId) { }
        public virtual void UpdateStatus() { }
        public virtual void QueryUserResult(string sResult) { }

        /// <summary>The method as the instrument's parameter ("PD") string; the base has none.</summary>
        public virtual string BuildPDString(ref string SMString) { return string.Empty; }
        public virtual string ReadMDString() { return string.Empty; }

        /// <summary>The application asks the data object to close.</summary>
        public virtual void OnClose(object sender, EventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
