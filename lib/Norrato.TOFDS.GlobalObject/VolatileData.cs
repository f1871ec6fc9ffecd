using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>Kinds of sample in a sequence.</summary>
    public enum SampleType { Sample = 0, Blank, Standard, Calibration, QC }

    /// <summary>Where a sample stands in its sequence.</summary>
    [Flags]
    public enum SeqFlags { None = 0, SeqStartFlag = 1, FirstSeqFlag = 2, LastSeqFlag = 4, RunFirstFlag = 8 }
}

namespace Norrato.TOFDS
{
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// The method container's serialization, locking, report items and field migration, which
    /// instrument methods (e.g. the TD method) extend.
    /// </summary>
    [Serializable]
    public partial class VolatileData : ISerializable, IDisposable
    {
        [NonSerialized]
        private ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public VolatileData()
        {
        }

        public VolatileData(string name)
        {
            Name = name;
        }

        /// <summary>Restores a method the application stored with the binary formatter.</summary>
        protected VolatileData(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            byte[] data = (byte[])info.GetValue("Data", typeof(byte[]));
            using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
                ReadBase(br);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            MemoryStream ms = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(ms))
                WriteBase(bw, true);
            info.AddValue("Data", ms.ToArray());
        }

        /// <summary>A held lock on the method; Unlock releases it.</summary>
        public class LockObject
        {
            private readonly ReaderWriterLockSlim m_rw;
            private readonly bool m_write;
            private bool m_held;

            internal LockObject(ReaderWriterLockSlim rw, bool write)
            {
                m_rw = rw;
                m_write = write;
                if (write)
                    rw.EnterWriteLock();
                else
                    rw.EnterReadLock();
                m_held = true;
            }

            public void Unlock()
            {
                if (!m_held)
                    return;
                m_held = false;
                if (m_write)
                    m_rw.ExitWriteLock();
                else
                    m_rw.ExitReadLock();
            }
        }

        /// <summary>Locks the method for writing (true) or reading (false).</summary>
        public LockObject Lock(bool bWrite)
        {
            if (m_lock == null)
                m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            return new LockObject(m_lock, bWrite);
        }

        /// <summary>
        /// Writes the name, the sample type, the values (as text; with bAll also the minimum and
        /// maximum contexts) and the variables.
        /// </summary>
        public virtual void Serialize(BinaryWriter bw, bool bAll)
        {
            WriteBase(bw, bAll);
        }

        public virtual void Deserialize(BinaryReader br)
        {
            ReadBase(br);
        }

        private void WriteBase(BinaryWriter bw, bool bAll)
        {
            bw.Write(Name ?? string.Empty);
            bw.Write(SampleType ?? string.Empty);
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, object> kv in m_values)
            {
                if (bAll || kv.Key.StartsWith("1:"))
                    values.Add(kv);
            }
            bw.Write(values.Count);
            foreach (KeyValuePair<string, object> kv in values)
            {
                bw.Write(kv.Key);
                bw.Write(kv.Value == null ? string.Empty : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
            bw.Write(m_Variables.Count);
            foreach (string v in m_Variables)
                bw.Write(v);
        }

        private void ReadBase(BinaryReader br)
        {
            Name = br.ReadString();
            SampleType = br.ReadString();
            m_values.Clear();
            int n = br.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                string key = br.ReadString();
                m_values[key] = br.ReadString();
            }
            m_Variables = new List<string>();
            n = br.ReadInt32();
            for (int i = 0; i < n; i++)
                m_Variables.Add(br.ReadString());
        }

        /// <summary>Where the sample stands in its sequence (first, last, start…).</summary>
        public SeqFlags InstanceFlags;

        /// <summary>True once the method was changed since it was loaded or saved.</summary>
        public bool Modified;

        /// <summary>Tells the method's pages that it changed.</summary>
        public void FireChangedEvent(object sender)
        {
            FireMethodChanged(sender ?? this);
        }

        /// <summary>Marks the method modified and tells its pages; with bReload they load it again.</summary>
        public void FireUpdateEvent(bool bReload)
        {
            Modified = true;
            FireMethodChanged(this);
            if (bReload)
                FireReloadEvent(this);
        }

        /// <summary>The fields a report of the method lists; the base has none.</summary>
        public virtual List<ListItemHolder> ReportItems(SampleType type, Dictionary<string, string> samVars)
        {
            return new List<ListItemHolder>();
        }

        /// <summary>The variables the user must enter for a sample of the type.</summary>
        public virtual List<string> Variables(SampleType type, Dictionary<string, string> vars)
        {
            return Variables(type.ToString(), vars);
        }

        /// <summary>The current name of a field stored under an older name.</summary>
        public virtual string MigrateFieldName(string _oldField) { return _oldField; }

        /// <summary>The current form of a value stored by an older version.</summary>
        public virtual string MigrateFieldNameValue(string _fieldName, string _fieldValue) { return _fieldValue; }

        /// <summary>A field's value in the user's language.</summary>
        public virtual string TranslateFieldValue(string _fieldName, string _untranslatedValue) { return _untranslatedValue; }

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
