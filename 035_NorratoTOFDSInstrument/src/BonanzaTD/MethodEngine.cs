/*
 * Defines the event-argument types and the managed side of MethodEngine, plus a record of
 * component-configuration mismatches. Each *Notify method reads unmanaged string pointers with
 * PtrToStringAuto and raises the matching .NET event. GetAltVariableValue works the other way: it
 * asks subscribers for a value and returns it as newly allocated unmanaged memory. KeepAlive and
 * NextSampleAfterContinue share lockObj, lockStack and mreClosed. They give up once mreClosed is
 * set, wait for the lock in one-second tries, and call the native engine only when pMethodEngine
 * is non-null. ConfigurationErrorData parses, copies and formats lists of missing and extra
 * components.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using System.Text;

using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Norrato.TOFDS.Instrument.BonanzaTD {
    [Serializable]
    public class StatusUpdateEventArgs : EventArgs {
        public Dictionary<string, object> StatusMap;
        public Norrato.TOFDS.GlobalObject.DPAStatus Status;

        /// <summary>
        /// Copies the entries into a new dictionary, so later adds or removes on the caller's map
        /// do not change StatusMap, though the value objects themselves are shared. A null
        /// mapStatus throws at mapStatus.Count.
        /// </summary>
        public StatusUpdateEventArgs(Dictionary<string, object> mapStatus, Norrato.TOFDS.GlobalObject.DPAStatus status) {
            StatusMap = new Dictionary<string, object>(mapStatus.Count);
            foreach (string s in mapStatus.Keys) {
                StatusMap.Add(s, mapStatus[s]);
            }

            Status = status;
        }
    };

    [Serializable]
    public class AuditMessageEventArgs : EventArgs {
        public Guid SequenceID;
        public int ItemID;

        public string sSample;
        public string sName;
        public string sValue;
        public int EndSequence;

        public AuditMessageEventArgs(string _sample, string _name, string _value, int _endSequence, Guid _sequenceID, int _itemID) {
            SequenceID = _sequenceID;
            ItemID = _itemID;
            sSample = _sample;
            sName = _name;
            sValue = _value;
            EndSequence = _endSequence;
        }

        /// <summary>
        /// Variant for messages with no sequence context: SequenceID becomes Guid.Empty and ItemID
        /// becomes 0.
        /// </summary>
        public AuditMessageEventArgs(string _sample, string _name, string _value, int _endSequence) {
            SequenceID = Guid.Empty;
            ItemID = 0;
            sSample = _sample;
            sName = _name;
            sValue = _value;
            EndSequence = _endSequence;
        }
    }

    [Serializable]
    public class OverlapASEventArgs : EventArgs {
        public bool OverlapOn;

        /// <summary>
        /// MarshalAs U1 makes the flag cross into unmanaged code as a single byte rather than a
        /// four-byte BOOL.
        /// </summary>
        public OverlapASEventArgs([MarshalAs(UnmanagedType.U1)] bool on) {
            OverlapOn = on;
        }

    };

    [Serializable]
    public class TagCommandsEventArgs : EventArgs {
        public string sSample;
        public string sName;
        public string sValue;

        public TagCommandsEventArgs(string sample, string name, string value) {
            sSample = sample;
            sName = name;
            sValue = value;
        }
    }

    [Serializable]
    public class SamplePrepCompleteEventArgs : EventArgs {
        private Guid m_MethodID;

        public Guid MethodID {
            get {
                return m_MethodID;
            }
            set {
                m_MethodID = value;
            }
        }

        public SamplePrepCompleteEventArgs(Guid _methodID) {
            m_MethodID = _methodID;
        }
    }

    public partial class MethodEngine {
        /// <summary>
        /// Static, so one counter starting at 1 is shared by every MethodEngine instance.
        /// </summary>
        static int g_lNextSampleKey = 1;

        public event MethodEngineEventHandler QueueEvent;
        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed on another thread
        /// between the null check and the call cannot cause a null invocation; with no subscribers
        /// the call is silently dropped.
        /// </summary>
        protected void raise_QueueEvent(object sender, string sCmd, string sData) {
            MethodEngineEventHandler handler = QueueEvent;
            if (handler != null) {
                handler(sender, sCmd, sData);
            }
        }
        /// <summary>
        /// Both pointers are read as null-terminated strings, and a zero pointer gives a null
        /// string. The event's sender is this engine, not the native caller. The other Notify
        /// methods below follow the same pattern for their own events.
        /// </summary>
        public void QueueEventNotify(nint _cmd, nint _data) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_QueueEvent(this, sCmd, sData);
        }

        public event MethodEngineEventHandler MethodEvent;
        protected void raise_MethodEvent(object sender, string sCmd, string sData) {
            MethodEngineEventHandler handler = MethodEvent;
            if (handler != null) {
                handler(sender, sCmd, sData);
            }
        }
        public void MethodEventNotify(nint _cmd, nint _data) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_MethodEvent(this, sCmd, sData);
        }

        public event MethodEngineEventHandler EquipmentEvent;
        protected void raise_EquipmentEvent(object sender, string sCmd, string sData) {
            MethodEngineEventHandler handler = EquipmentEvent;
            if (handler != null) {
                handler(sender, sCmd, sData);
            }
        }
        public void EquipmentEventNotify(nint _cmd, nint _data) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_EquipmentEvent(this, sCmd, sData);
        }

        public event MethodEngineEventHandlerExtra AuditEvent;
        protected void raise_AuditEvent(object sender, string sCmd, string sData, int endSequence) {
            MethodEngineEventHandlerExtra handler = AuditEvent;
            if (handler != null) {
                handler(sender, sCmd, sData, endSequence);
            }
        }
        /// <summary>
        /// Same conversion as the other Notify methods, but _endSequence is passed through
        /// unchanged as the handler's fourth argument.
        /// </summary>
        public void AuditEventNotify(nint _cmd, nint _data, int _endSequence) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_AuditEvent(this, sCmd, sData, _endSequence);
        }

        public event MethodEngineEventHandler TagCommandsEvent;
        protected void raise_TagCommandsEvent(object sender, string sCmd, string sData) {
            MethodEngineEventHandler handler = TagCommandsEvent;
            if (handler != null) {
                handler(sender, sCmd, sData);
            }
        }
        public void TagCommandEventNotify(nint _cmd, nint _data) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_TagCommandsEvent(this, sCmd, sData);
        }

        public event MethodEngineEventHandler SignalSoftEvent;
        protected void raise_SignalSoftEvent(object sender, string sCmd, string sData) {
            MethodEngineEventHandler handler = SignalSoftEvent;
            if (handler != null) {
                handler(sender, sCmd, sData);
            }
        }
        public void SignalEventNotify(nint _cmd, nint _data) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_SignalSoftEvent(this, sCmd, sData);
        }

        public event MethodEngineEventHandler TraceEvent;
        protected void raise_TraceEvent(object sender, string sCmd, string sData) {
            MethodEngineEventHandler handler = TraceEvent;
            if (handler != null) {
                handler(sender, sCmd, sData);
            }
        }
        public void TraceEventNotify(nint _cmd, nint _data) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_TraceEvent(this, sCmd, sData);
        }

        public event MethodEngineEventHandler DebugEvent;
        protected void raise_DebugEvent(object sender, string sCmd, string sData) {
            MethodEngineEventHandler handler = DebugEvent;
            if (handler != null) {
                handler(sender, sCmd, sData);
            }
        }
        public void DebugEventNotify(nint _cmd, nint _data) {
            string sCmd = null,
                sData = null;
            sCmd = null;
            sData = null;

            sCmd = Marshal.PtrToStringAuto(_cmd);
            sData = Marshal.PtrToStringAuto(_data);
            raise_DebugEvent(this, sCmd, sData);
        }

        public event MethodEngineEventHandler FirmwareEvent;
        protected void raise_FirmwareEvent(object sender, string sDevice, string sResult) {
            MethodEngineEventHandler handler = FirmwareEvent;
            if (handler != null) {
                handler(sender, sDevice, sResult);
            }
        }
        /// <summary>
        /// _sender is not used. The device string goes out as the first event argument, and the
        /// integer result goes out as its decimal text, so a result of -3 becomes "-3".
        /// </summary>
        public void FirmwareEventNotify(uint _sender, nint _device, int _result) {
            string _sResult = null;
            _sResult = Marshal.PtrToStringAuto(_device);
            int _iresult;
            _iresult = _result;
            raise_FirmwareEvent(this, _sResult, _iresult.ToString());
        }

        public event MethodEngineAltVariableValueEventHandler AltVariableValueEvent;
        /// <summary>
        /// With several subscribers, a multicast delegate returns only the last handler's value.
        /// With no subscribers the result is null.
        /// </summary>
        protected string raise_AltVariableValueEvent(object sender, string sCmd) {
            MethodEngineAltVariableValueEventHandler handler = AltVariableValueEvent;
            string sValue;
            if (handler != null) {
                sValue = handler(sender, sCmd);
            }
            else {
                sValue = null;
            }
            return sValue;
        }
        /// <summary>
        /// The value comes back in memory allocated by StringToHGlobalAuto, which this method does
        /// not free. A null value yields a zero pointer.
        /// </summary>
        public nint GetAltVariableValue(nint _cmd) {
            nint _result;
            string _value = null,
                _cmdargs = null;
            _value = null;
            _cmdargs = null;

            _cmdargs = Marshal.PtrToStringAuto(_cmd);
            _value = raise_AltVariableValueEvent(this, _cmdargs);
            _result = Marshal.StringToHGlobalAuto(_value);
            return _result;
        }
        // component instances
        unsafe CUDPCommsProxy* pProxy;
        /// <summary>
        /// Set to null by the constructor. While it stays null, the locked methods skip the native
        /// call and return false.
        /// </summary>
        unsafe CMethodEngine* pMethodEngine;
        string sBase;

        public Guid RunningMethodID;

        // event handler default callbacks/delegates
        delegate void NotifyCallbackDelegate(nint _cmd, nint _data);

        delegate void AuditCallbackDelegate(nint _cmd, nint _data, int _endSequence);

        delegate void FirmwareFlashedCallbackDelegate(uint _sender, nint _device, int _result);

        delegate nint AltVariableValueCallbackDelegate(nint _cmd);

        /// <summary>
        /// Each field's delegate type matches the signature of a Notify method or of
        /// GetAltVariableValue above; all start as null.
        /// </summary>
        NotifyCallbackDelegate ncQueueListeners = null;
        NotifyCallbackDelegate ncMethodListeners = null;
        NotifyCallbackDelegate ncEquipmentListeners = null;
        AuditCallbackDelegate ncAuditListeners = null;
        NotifyCallbackDelegate ncTagCommandsListeners = null;
        NotifyCallbackDelegate ncEventListeners = null;
        NotifyCallbackDelegate ncTraceListeners = null;
        NotifyCallbackDelegate ncDebugListeners = null;
        FirmwareFlashedCallbackDelegate ffcFirmwareFlashed = null;
        AltVariableValueCallbackDelegate avvcAltVariable = null;

        /// <summary>
        /// Serialises KeepAlive and NextSampleAfterContinue with each other. mreClosed, once set,
        /// makes both return false at once and ends their lock-waiting loop.
        /// </summary>
        object lockObj;
        ManualResetEvent mreClosed;
        /// <summary>
        /// Length in milliseconds of each lock attempt; a contended caller retries in steps of this
        /// size.
        /// </summary>
        static int ENTER_WAIT_TIME_MS = 1000;
        /// <summary>
        /// Holds the names of the methods currently inside the lock, so a waiting caller can log
        /// who is blocking it.
        /// </summary>
        Stack<string> lockStack = new Stack<string>();
        /// <summary>
        /// Created unsignalled; nothing in this class sets it.
        /// </summary>
        public ManualResetEvent ConnectionComplete = new ManualResetEvent(false);
        public MethodEngine(string @base) {
            lockObj = new object();
            mreClosed = new ManualResetEvent(false);
            sBase = @base;
            unsafe {
                pProxy = null;
                pMethodEngine = null;
            }
        }
        /// <summary>
        /// A Stack enumerates from the most recent push to the oldest, so a stack that received "A"
        /// and then "B" gives "B, A". Trim removes the trailing ", ". An empty stack gives
        /// "*Unknown*". A null _stack throws at Count.
        /// </summary>
        public string GetStack(Stack<string> _stack) {
            string sStack = null, s = null;
            sStack = string.Empty;

            if (_stack.Count > 0) {
                foreach (string x in _stack) {
                    s = x;
                    sStack = sStack + s + ", ";
                }
            }

            sStack = sStack.Trim(new char[] { ',', ' ' });
            string sReturn;
            if (string.IsNullOrEmpty(sStack))
                sReturn = "*Unknown*";
            else
                sReturn = sStack;

            return sReturn;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool KeepAlive(string sKey) {
            bool sResult = false;
            IntPtr pKey;
            bool bLocked = false;

            // WaitOne(0) tests the closed flag without blocking.
            if (mreClosed.WaitOne(0)) {
                return sResult;
            }

            // The fast path takes the lock within one second. Otherwise the current holders are
            // logged, and the loop keeps retrying in one-second steps until the lock is taken or
            // the engine is closed.
            if (!System.Threading.Monitor.TryEnter(lockObj, ENTER_WAIT_TIME_MS)) {
                Tracer.InfoFormat("lockObj::Entering [{0}]", GetStack(lockStack));
                while (!System.Threading.Monitor.TryEnter(lockObj, ENTER_WAIT_TIME_MS) && !mreClosed.WaitOne(0)) {
                }
                // The loop can take the lock in the same pass in which mreClosed becomes set, so
                // IsEntered decides whether there is a lock to release before returning false.
                if (mreClosed.WaitOne(0)) {
                    if (System.Threading.Monitor.IsEntered(lockObj)) {
                        System.Threading.Monitor.Exit(lockObj);
                    }
                    Tracer.Info("Enter failed");
                    return sResult;
                }
                else {
                    Tracer.Info("Lock obtained");
                }
                // Marks only the slow, contended path, so "Lock released" is logged only after a
                // logged wait. The fast path also holds the lock and releases it in finally.
                bLocked = true;
            }
            // Pushed only after the lock is held and popped in finally, so the stack names exactly
            // the current holder.
            lockStack.Push("KeepAlive");

            try {
                unsafe {
                    if (pMethodEngine != null) {
                        // The key is copied to unmanaged memory, passed as a char pointer to the
                        // native call, and freed right after that call returns.
                        pKey = Marshal.StringToHGlobalAuto(sKey);
                        sResult = Module1.nkr(pMethodEngine, (char*)pKey.ToPointer());
                        Marshal.FreeHGlobal(pKey);
                    }
                }
            }
            finally {
                // The Count check keeps Pop from throwing InvalidOperationException on an empty
                // stack.
                if (lockStack.Count > 0) {
                    lockStack.Pop();
                }
                System.Threading.Monitor.Exit(lockObj);
                if (bLocked) {
                    Tracer.Info("Lock released");
                }
            }
            return sResult;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool NextSampleAfterContinue(string sKey) {
            bool sResult = false;
            IntPtr pKey;
            bool bLocked = false;

            // A closed engine returns false without touching the lock.
            if (mreClosed.WaitOne(0)) {
                return sResult;
            }

            // As in KeepAlive, the fast path waits one second, and the slow path logs the holders
            // and then retries until the lock is taken or the engine closes.
            if (!System.Threading.Monitor.TryEnter(lockObj, ENTER_WAIT_TIME_MS)) {
                Tracer.InfoFormat("lockObj::Entering [{0}]", GetStack(lockStack));
                while (!System.Threading.Monitor.TryEnter(lockObj, ENTER_WAIT_TIME_MS) && !mreClosed.WaitOne(0)) {
                }
                // Releases the lock if the final retry won it just as the engine closed.
                if (mreClosed.WaitOne(0)) {
                    if (System.Threading.Monitor.IsEntered(lockObj)) {
                        System.Threading.Monitor.Exit(lockObj);
                    }
                    Tracer.Info("Enter failed");
                    return sResult;
                }
                else {
                    Tracer.Info("Lock obtained");
                }
                bLocked = true;
            }
            lockStack.Push("NextSampleAfterContinue");

            try {
                unsafe {
                    if (pMethodEngine != null) {
                        // The unmanaged key copy lives only for the duration of the native call.
                        pKey = Marshal.StringToHGlobalAuto(sKey);
                        sResult = Module1.nks(pMethodEngine, (char*)pKey.ToPointer());
                        Marshal.FreeHGlobal(pKey);
                    }
                }
            }
            finally {
                // Runs even if the native call throws, so the lock and the stack label are always
                // released.
                if (lockStack.Count > 0) {
                    lockStack.Pop();
                }
                System.Threading.Monitor.Exit(lockObj);
                if (bLocked) {
                    Tracer.Info("Lock released");
                }
            }
            return sResult;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool addSample(string sBasePath, string sXML) {
            bool sResult;
            sResult = addSample(sBasePath, sXML, Guid.Empty);
            return sResult;
        }

        /// <summary>
        /// Forwards with false as the fourth argument.
        /// </summary>
        public void diagnosticState(string sState, DiagnosticCommand dcType, [MarshalAs(UnmanagedType.U1)] bool _update) {
            diagnosticStatePeltier(sState, dcType, _update, false);
        }

        /// <summary>
        /// Inserts false before sRes. Because sRes is passed by ref, whatever the callee writes
        /// reaches this method's caller.
        /// </summary>
        public int directExecute(string sDevice, string sCommand, [MarshalAs(UnmanagedType.U1)] bool bSet, ref string sRes) {
            int sResult;
            sResult = directExecute(sDevice, sCommand, bSet, false, ref sRes);
            return sResult;
        }
    };

    [Serializable]
    public class ConfigurationErrorData {
        [Serializable]
        public struct MissingItem {

            public string Device,
                ComponentType,
                ComponentName;

            /// <summary>
            /// Splits the item on "::", so "Pump::Left" gives type "Pump" and name "Left", and
            /// "::X" gives an empty type and name "X". With more separators only the first two
            /// parts are kept: "A::B::C" gives type "A" and name "B". An item without "::" becomes
            /// the type with an empty name. A null _item throws.
            /// </summary>
            public MissingItem(string _device, string _item) {
                string[] names = null;
                names = null;

                Device = _device;
                if (_item.IndexOf("::") >= 0) {
                    names = _item.Split(new string[] { "::" }, StringSplitOptions.None);
                    ComponentType = names[0];
                    ComponentName = names[1];
                }
                else {
                    ComponentType = _item;
                    ComponentName = string.Empty;
                }
            }
        }

        public List<MissingItem> Missing,
            Extra;

        public bool CheckedAll;

        /// <summary>
        /// Builds new lists, so adding to or removing from the copy leaves the template unchanged.
        /// MissingItem is a struct, so its elements are copied by value. A null template throws.
        /// </summary>
        public ConfigurationErrorData(ConfigurationErrorData _template) {
            Missing = new List<MissingItem>(_template.Missing.ToArray());
            Extra = new List<MissingItem>(_template.Extra.ToArray());
            CheckedAll = _template.CheckedAll;
        }

        public ConfigurationErrorData() {
            Missing = new List<MissingItem>();
            Extra = new List<MissingItem>();
            CheckedAll = false;
        }

        /// <summary>
        /// True when either list has any entry. List counts are never negative, so the &lt;= 0
        /// tests act as == 0.
        /// </summary>
        public bool HasErrors {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                int iHasErrors = 0;
                if (Missing.Count <= 0 && Extra.Count <= 0)
                    iHasErrors = 0;
                else
                    iHasErrors = 1;
                bool bHasErrors = iHasErrors != 0;
                return bHasErrors;
            }
        }

        /// <summary>
        /// One line per non-empty list, each ending in "\r\n"; with both lists empty the result is
        /// "". For example, a missing {Device "D1", ComponentType "Pump", ComponentName ""} formats
        /// as "Missing: D1.Pump:\r\n".
        /// </summary>
        public override string ToString() {
            StringBuilder sb = null;
            MissingItem mi;
            MissingItem mi2;

            sb = new StringBuilder();

            string sSeparator;
            string sDelim;
            bool bFirst;
            if (Missing.Count > 0) {
                sb.Append("Missing: ");
                // bFirst becomes true after the first item, so ", " is written before every later
                // item and never before the first.
                bFirst = false;
                foreach (MissingItem x in Missing) {
                    mi2 = x;
                    if (bFirst) 
                        sSeparator = ", ";
                    else
                        sSeparator = "";
                    sb.Append(sSeparator + mi2.Device + "." + mi2.ComponentType + ":" + mi2.ComponentName);
                    bFirst = true;
                }
                sb.Append("\r\n");
            }
            if (Extra.Count > 0) {
                sb.Append("Extra: ");
                // The Extra list is formatted the same way as the Missing list, with the separator
                // reset for its own first item.
                bFirst = false;
                foreach (MissingItem x in Extra) {
                    mi = x;
                    if (bFirst) 
                        sDelim = ", ";
                    else
                        sDelim = "";
                    sb.Append(sDelim + mi.Device + "." + mi.ComponentType + ":" + mi.ComponentName);
                    bFirst = true;
                }
                sb.Append("\r\n");
            }
            return sb.ToString();
        }
    };
}
