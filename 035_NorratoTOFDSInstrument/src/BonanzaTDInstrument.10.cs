/*
 * Turns the thermal desorber's status values into display data: summary text, a GC-ready flag,
 * per-category entries and a flat key/value table. TDStatusDigest keeps every status value in
 * m_storeStatus, a dictionary keyed by dotted names such as "Oven.Trap.CurrentTemp". Initialize
 * builds m_mapFields, which files each component key (the name minus its last segment) under
 * Pressure, MFC or Temperature according to the local configuration. The properties that read
 * stored values take a Monitor lock on m_storeStatus while they walk m_mapFields and look up each
 * key plus a suffix. One constructor is fed a serialized status block; the other subscribes to a
 * live MethodEngineWrapper and asks it for equipment status, polling on a background thread until
 * the engine is open, and Close or Dispose later detaches it. The other nested types are enums
 * with fixed values, default field properties and a dependency record.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Norrato.TOFDS.Instrument
{
	/// <summary>
	/// BonanzaTDInstrument reflects the Bonanza Thermal Desorber
    /// </summary>
    public partial class BonanzaTDInstrument : SpectralData.SpectralData
    {
        public partial class BonanzaVolatileData
            : VolatileData, IFormulaValueProvider
        {
            /// <summary>
            /// Members carry explicit values, so their integer form (TrapA 0, TrapB 1) stays the
            /// same when cast or stored, whatever the declaration order.
            /// </summary>
            public enum ActiveTrap
            {
                /// <summary>
                /// Active Trap is B
                /// </summary>
                TrapB = 1,

                /// <summary>
                /// Active Trap is A
                /// </summary>
                TrapA = 0
            }

            /// <summary>
            /// None 0, SameTube 1 and Tube 2 are explicit, so casts between these members and
            /// integers do not depend on the order in which they are declared.
            /// </summary>
            public enum RecollectionType
            {
                /// <summary>
                /// Recollection type tube
                /// </summary>
                Tube = 2,

                /// <summary>
                /// Recollection type same tube
                /// </summary>
                SameTube = 1,

                /// <summary>
                /// No recollection
                /// </summary>
                None = 0
            }

            #region IFormulaValueProvider Member

            /// <summary>
            /// The field properties.
            /// </summary>
            public partial class FieldProperties
            {
                /// <summary>
                /// Initialises a new instance of the <see cref="FieldProperties"/> class.
                /// </summary>
                public FieldProperties()
                {
                    // Lists and strings start empty rather than null, so a fresh instance can be
                    // enumerated or compared without null checks.
                    Validations = new List<KeyValuePair<string, string>>();
                    Caption = string.Empty;
                    Dependency = string.Empty;
                    enabled = string.Empty;
                    unit = string.Empty;
                    // The bounds start at the extremes of double, so until they are set they
                    // impose no limit narrower than the type itself; Range stays false and
                    // DecimalPlaces 0 until assigned.
                    MinimumValue = double.MinValue;
                    MaximumValue = double.MaxValue;
                    vals = new List<string>();
                    ValidationMessage = string.Empty;
                    FieldDefinition = string.Empty;
                    Range = false;
                    DecimalPlaces = 0;
                    SequenceVariable = false;
                }
            }

            /// <summary>
            /// The Bonanza.VariableDependency.
            /// </summary>
            public class VariableDependency
            {
                /// <summary>
                /// The dependency expression.
                /// </summary>
                public string DependencyExpr;

                /// <summary>
                /// The allow expression.
                /// </summary>
                public string EnabledExpr;

                /// <summary>
                /// Indicates whether the field is enabled.
                /// </summary>
                public bool Default;

                /// <summary>
                /// Indicates whether editing the field is allowed.
                /// </summary>
                public bool Allow;


                /// <summary>
                /// Initialises a new instance of the VariableDependency class.
                /// </summary>
                /// <param name="_default">Indicates whether the field is enabled.</param>
                public VariableDependency(bool _default)
                {
                    // Allow starts equal to Default, so a dependency created as disabled also
                    // starts as not editable, and one created as enabled starts editable;
                    // DependencyExpr and EnabledExpr stay null until assigned.
                    Default = _default;
                    Allow = _default;
                }
            }
            #endregion

        }

        /// <summary>
        /// The status digest.
        /// </summary>
        public partial class TDStatusDigest : IStatusDigest, IDisposable
        {
            #region instance members

            /// <summary>
            /// The method engine.
            /// </summary>
            private MethodEngineWrapper m_methodEngine;

            /// <summary>
            /// The options.
            /// </summary>
            private Options m_options;

            /// <summary>
            /// The method configuration.
            /// </summary>
            private BonanzaConfiguration m_methodConfig;

            /// <summary>
            /// The status fields mapping.
            /// </summary>
            private Dictionary<string, CatType> m_mapFields;

            /// <summary>
            /// The current value of each status field.
            /// </summary>
            private Dictionary<string, object> m_storeStatus;

            /// <summary>
            /// The current state of the device.
            /// </summary>
            private DPAStatus m_dpaStatus;

            /// <summary>
            /// The queue status.
            /// </summary>
            private string m_queueStatus;

            /// <summary>
            /// Elapsed or remaining time for the current method.
            /// </summary>
            private float m_fElapsed;

            /// <summary>
            /// A handle for stopping execution of the background thread.
            /// </summary>
            private System.Threading.ManualResetEvent m_mreStopThread;

            /// <summary>
            /// Indicates whether the Peltier cooler status should be included, or suppressed.
            /// </summary>
            private bool m_includePeltier;

            /// <summary>
            /// The last error message received with a status block.
            /// </summary>
            public string m_sLastError;

            #endregion

            #region IStatusDigest Member

            /// <summary>
            /// Indicates whether the resources have been released.
            /// </summary>
            protected bool disposed;

            /// <summary>
            /// Waits until the method engine is open, then requests the equipment status.
            /// </summary>
            /// <param name="objParam">
            /// The object param.
            /// </param>
            private void AttachUpdateStatusThread(object objParam)
            {
                // Runs on the "Status Update" thread that the engine-attached constructor starts
                // when the engine is not open yet; the argument passed to Start is not used.
                Exception e = null;
                Tracer.FunctionPrologue();
                // WaitOne(50) returns false after each 50 ms timeout and true once Close sets
                // m_mreStopThread, so IsOpen is checked about twenty times a second until Close is
                // called or the first status request has been sent.
                try
                {
                    // try and connect
                    while (m_mreStopThread.WaitOne(50) == false) 
                    {
                        if (this.m_methodEngine.IsOpen == true) 
                        {
                            // The request is sent once and the loop is then left; the StatusUpdate
                            // subscription made in the constructor is already in place at this
                            // point.
                            this.m_methodEngine.TransmitEquipmentStatus();
                            break;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // An exception is traced and ends the thread without being rethrown; the
                    // digest is then left without the initial status request.
                    e = exc;
                    Tracer.Exception(e);
                }
                Tracer.FunctionEpilogue();
            }

            /// <summary>
            /// Releases the resources held by the status digest.
            /// </summary>
            void IDisposable.Dispose()
            {
                // Explicit implementation, so it is reached only through an IDisposable reference.
                // It goes through Release to ReleaseResources, which, unlike Close, does not
                // signal m_mreStopThread.
                this.Release();
            }

            /// <summary>
            /// The status update handlers.
            /// </summary>
            private System.EventHandler statusUpdateHandler;

            /// <summary>
            /// Raised when the status has been updated.
            /// </summary>
            public virtual event System.EventHandler StatusUpdate
            {
                // Synchronized locks the instance for each add and remove, so two concurrent
                // subscribers cannot overwrite each other's result when Combine or Remove rebuilds
                // the delegate.
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add
                {
                    statusUpdateHandler = ((System.EventHandler)(System.Delegate.Combine(statusUpdateHandler, value)));
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove
                {
                    statusUpdateHandler = ((System.EventHandler)(System.Delegate.Remove(statusUpdateHandler, value)));
                }
            }

            /// <summary>
            /// Raises the StatusUpdate event.
            /// </summary>
            protected virtual void raise_StatusUpdate(System.Object value0, System.EventArgs value1)
            {
                // The handler list is copied to a local first, so a remove on another thread
                // between the null check and the call cannot leave a null delegate to invoke.
                System.EventHandler prev = statusUpdateHandler;
                if ((prev != null))
                {
                    prev(value0, value1);
                }
            }

            /// <summary>
            /// Stops the status thread and detaches from the method engine.
            /// </summary>
            public virtual void Close() 
            {
                // Signalling the event ends AttachUpdateStatusThread at its next wait, if it is
                // still running. Close does not set disposed, so a later Dispose still runs
                // ReleaseResources and finds m_methodConfig already null.
                m_mreStopThread.Set();
                if (this.m_methodEngine != null)
                    this.m_methodEngine.StatusUpdate -= new Norrato.TOFDS.Instrument.BonanzaTD.StatusUpdateEventHandler(this.OnStatusUpdateEvent);
                if (this.m_methodConfig != null)
                    ((System.IDisposable)(this.m_methodConfig)).Dispose();
                // Clearing the field keeps a repeated Close, or a following Dispose, from
                // disposing the configuration twice. Members that read m_methodConfig, such as
                // LocalizeString, CategoryItems and StatusValues, need it non-null and so must not
                // be called after Close.
                this.m_methodConfig = null;
            }

            private void Release() 
            {
                this.ReleaseResources();
            }

            private void ReleaseResources() 
            {
                // The disposed flag lets this body run at most once per instance, however often
                // Dispose is called.
                if (!(this.disposed))
                {
                    if (this.m_methodEngine != null)
                        this.m_methodEngine.StatusUpdate -= new Norrato.TOFDS.Instrument.BonanzaTD.StatusUpdateEventHandler(this.OnStatusUpdateEvent);
                    if (this.m_methodConfig != null)
                        ((System.IDisposable)(this.m_methodConfig)).Dispose();
                    this.m_methodConfig = null;
                    this.disposed = true;
                }
            }

            /// <summary>
            /// The localized status categories.
            /// </summary>
            public virtual List<string> Categories 
            {
                get 
                {
                    // A new list is built on each call, so callers may change it freely. The
                    // strings are the localized names of CatType, which AllCategoryItems and
                    // CategoryItems turn back into CatType values with LocalizeEnum.
                    List<string> temp = new List<string>(
                        Norrato.TOFDS.GlobalObject.Localization.AllEnumStrings(typeof(CatType)));
                    return temp;
                }
            }

            /// <summary>
            /// The status summary text.
            /// </summary>
            public virtual List<string> SummaryString 
            {
                get 
                {
                    List<string> result = null;
                    System.Text.StringBuilder txt = null;
                    string strKey = "";
                    string result1 = "";

                    string tmpStatus = null;

                    result = new List<string>();
                    // When offline, the summary lists each device's state instead of queue
                    // progress. A key such as "Oven..DeviceState" yields the device name "Oven",
                    // translated and followed by its stored state, for example "Oven: Offline"
                    // plus CRLF. Keys starting with "GC.." are left out here; the GC state appears
                    // in BooleanItems.
                    if (m_dpaStatus == DPAStatus.dpaStatusOffline)
                    {
                        txt = new System.Text.StringBuilder("");

                        try
                        {
                            // The lock is taken on the dictionary itself, the object every other
                            // reader locks. The finally block releases it even if translate
                            // throws.
                            System.Threading.Monitor.Enter(m_storeStatus);
                            Dictionary<string, object>.KeyCollection.Enumerator keysEnum = m_storeStatus.Keys.GetEnumerator();
                            while (keysEnum.MoveNext())
                            {
                                strKey = keysEnum.Current;
                                if (!strKey.StartsWith("GC..") && // skip GC, only for db-a
                                    strKey.EndsWith("..DeviceState"))
                                {
                                    txt.Append(
                                        m_methodConfig.localize.translate("device",
                                                                          strKey.Substring(0,strKey.IndexOf("..")),
                                                                          strKey.Substring(0,strKey.IndexOf(".."))) + ": " +
                                        m_storeStatus[strKey] +
                                        "\r\n");
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(m_storeStatus);
                        }

                        // All devices go into a single string, so the list holds exactly one
                        // element on both paths; with no stored device state it is an empty
                        // string.
                        result.Add(txt.ToString());
                    }
                    else
                    {
                        // When online, the text starts as "Idle" and stays so unless m_queueStatus
                        // has text. Both constructors set m_queueStatus to "Idle", which is
                        // non-empty.
                        tmpStatus = "Idle";
                        if (!string.IsNullOrEmpty(m_queueStatus))
                        {
                            // A non-empty engine status message takes precedence over the queue
                            // status. Without an engine, as with the status-block constructor, the
                            // queue status is used.
                            tmpStatus = (m_methodEngine == null || string.IsNullOrEmpty(m_methodEngine.StatusMessage)) ? m_queueStatus : m_methodEngine.StatusMessage;

                            // The comparison ignores case, so "direct control" also gets the
                            // localized text. If localization yields nothing, the English words
                            // are kept.
                            if (string.Compare("Direct Control", tmpStatus, true) == 0)
                            {
                                tmpStatus = Localization.LocalizeString(MsgIds.DirectControlStatus);
                                if (string.IsNullOrEmpty(tmpStatus))
                                {
                                    tmpStatus = "Direct Control";
                                }
                            }

                            // This case-sensitive test looks at m_queueStatus, not at the text
                            // chosen above. Any queue state other than exactly "Idle" adds a time
                            // line. "Idle" replaces the whole text, engine message included, with
                            // the localized idle status.
                            if (string.Compare(m_queueStatus,"Idle")!=0)
                            {
                                // A negative m_fElapsed is read as time remaining and shown by its
                                // magnitude: −2.5 gives a remaining-time line with "2.5", while
                                // 2.5 gives an elapsed-time line with the same number. The format
                                // uses the current culture's decimal separator, unlike
                                // StatusValues.
                                if (m_fElapsed < 0)
                                {
                                    tmpStatus += "\r\n" + 
                                        Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.RemainingTimeStatus, Math.Abs(m_fElapsed).ToString("0.0"));
                                }
                                else
                                {
                                    tmpStatus += "\r\n" +
                                        Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.ElapsedTimeStatus, m_fElapsed.ToString("0.0"));
                                }
                            }
                            else
                            {
                                tmpStatus = Localization.LocalizeString(MsgIds.IdleStatus);
                                if (string.IsNullOrEmpty(tmpStatus))
                                {
                                    tmpStatus = "Idle";
                                }
                            }
                        }

                        // An instrument error message is appended in preference to the engine's
                        // general last error. At most one of the two is added, and neither when
                        // there is no engine.
                        result1 = this.m_methodEngine != null ? this.m_methodEngine.LastInstrumentErrorMessage : null;
                        if (!string.IsNullOrEmpty(result1))
                        {
                            tmpStatus+="\r\n"+result1;
                        }
                        else
                        {
                            result1 = this.m_methodEngine != null ? this.m_methodEngine.LastErrorMessage : null;
                            if (!string.IsNullOrEmpty(result1))
                            {
                                tmpStatus+="\r\n"+result1;
                            }
                        }
                        
                        result.Add(tmpStatus);
                    }

                    return result;
                }
            }

            /// <summary>
            /// The current state of the device.
            /// </summary>
            public virtual DPAStatus StatusCode 
            {
                get 
                {
                    // Both constructors start this value as dpaStatusOffline.
                    DPAStatus result = this.m_dpaStatus;

                    return result;
                }
            }

            /// <summary>
            /// The boolean status items.
            /// </summary>
            public virtual List<KeyValuePair<string, bool>> BooleanItems 
            {
                get 
                {
                    List<KeyValuePair<string, bool>> result = null;
                    string item = null;

                    result = new List<KeyValuePair<string, bool>>();

                    // The list always holds exactly one pair: the localized GC-ready label, true
                    // only when "GC..DeviceState" is present, not null and equal to "Ready" in a
                    // case-sensitive comparison. A missing or null state counts as not ready.
                    item = Localization.LocalizeString(MsgIds.GCReady);
                    try
                    {
                        System.Threading.Monitor.Enter(m_storeStatus);

                        if (m_storeStatus.ContainsKey("GC..DeviceState") && m_storeStatus["GC..DeviceState"] != null)
                        {
                            bool state = string.Compare(m_storeStatus["GC..DeviceState"].ToString(), "Ready") == 0;

                            result.Add(new KeyValuePair<string, bool>(item, state));
                        }
                        else
                        {
                            result.Add(new KeyValuePair<string, bool>(item, false));
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(m_storeStatus);
                    }

                    return result;
                }
            }

            /// <summary>
            /// Translates a device or component name.
            /// </summary>
            /// <param name="_item">The device or component name.</param>
            /// <returns>The translated name.</returns>
            public virtual string LocalizeString(string _item) 
            {
                // A dotted name is translated as a component and an undotted one as a device, for
                // example "Oven.Trap" versus "Oven". In both cases the name itself is passed as
                // the third argument of translate.
                string status = _item.IndexOf('.')>=0 ?
                    m_methodConfig.localize.translate("component", _item, _item) :
                    m_methodConfig.localize.translate("device", _item, _item);
                return status;
            }

            /// <summary>
            /// All items of the given category.
            /// </summary>
            public virtual List<string> AllCategoryItems(string sCat) 
            {
                string strKey = null;
                List<string> result = null;

                result = new List<string>();

                // sCat must be one of the localized names from Categories. It is converted back to
                // CatType, so the lookup works in any UI language.
                CatType catType = (CatType)Localization.LocalizeEnum(typeof(CatType), sCat);

                // Only m_mapFields is read here, so no lock on m_storeStatus is taken. Keys come
                // out in the dictionary's enumeration order.
                foreach (string key in m_mapFields.Keys)
                {
                    strKey = key;

                    if (m_mapFields[strKey] == catType && !result.Contains(strKey))
                    {
                        result.Add(strKey);
                    }
                }

                return result;
            }

            /// <summary>
            /// The status entries of the given category.
            /// </summary>
            public virtual List<StatusDigestEntry> CategoryItems(string sCat, bool bShowAll) 
            {
                string strKey = null;
                CatType catType;
                string queryKey, t, s, analyticalValue, cap, stateKey, key = null;
                StatusDigestEntry StatusDigestEntry = null;
                string Unit;
                List<StatusDigestEntry> result = null;

                stateKey = cap = queryKey = key = t = s = analyticalValue = null;
                // compose status digest for the requested category
                result = new List<StatusDigestEntry>();

                // sCat is mapped back to CatType as in AllCategoryItems. Each category picks the
                // suffixes added to a component key: the measured value (analyticalValue), the
                // setpoint (queryKey) and, for Temperature only, the heater flag (t). Other
                // categories leave analyticalValue empty, and the method returns an empty list.
                catType = (CatType)Localization.LocalizeEnum(typeof(CatType), sCat);
                analyticalValue = string.Empty;
                queryKey = string.Empty;
                t = string.Empty;
                Unit = string.Empty;

                if (catType == CatType.Pressure)
                {
                    // Pressure has no setpoint suffix, so queryKey stays empty and the target is
                    // looked up under the bare component key.
                    analyticalValue = ".PressureReading";
                    Unit = "psi";
                }
                else if (catType == CatType.MFC)
                {
                    analyticalValue = ".FlowRate";
                    queryKey = ".FlowRateSetpoint";
                    Unit = "mL/min";
                }
                else if (catType == CatType.Temperature)
                {
                    analyticalValue = ".CurrentTemp";
                    queryKey = ".TargetTemp";
                    t = ".HeaterOn";
                    Unit = "°C";
                }

                if (!string.IsNullOrEmpty(analyticalValue))
                {
                    try
                    {
                        System.Threading.Monitor.Enter(m_storeStatus);

                        Dictionary<string, CatType>.KeyCollection.Enumerator keysEnum = m_mapFields.Keys.GetEnumerator();
                        while (keysEnum.MoveNext())
                        {
                            strKey = keysEnum.Current;

                            // s is the device part before the first dot, for example "Oven" from
                            // "Oven.Trap". cap is its translated caption, and key is the
                            // translated component caption.
                            s = strKey.Substring(0, strKey.IndexOf('.'));
                            cap = m_methodConfig.localize.translate("device", s, s);
                            key = m_methodConfig.localize.translate("component", strKey, strKey);

                            // An entry is kept when it belongs to the requested category and
                            // either bShowAll is set or the "StatusDigest" option for this key is
                            // true. ActivateItem writes that option, and a key with no saved
                            // option is shown.
                            if (m_mapFields[strKey] == catType
                                && (bShowAll || m_options.MyGetSetting("StatusDigest",strKey,true))
                                )
                            {
                                // Keys ending in a dot, such as "Oven." built by Initialize from
                                // "Oven..PurgeGas", stand for the device as a whole. They are
                                // filed under Pressure and yield an On/Off purge gas entry instead
                                // of a numeric one; it reads "On" only when the stored value's
                                // text is "1".
                                if(strKey.EndsWith("."))
                                {
                                    string storedValue = "Off";

                                    if (m_storeStatus != null && m_storeStatus.ContainsKey(strKey + ".PurgeGas") && m_storeStatus[strKey + ".PurgeGas"] != null && (m_storeStatus[strKey + ".PurgeGas"]).ToString() == "1")
                                        storedValue = "On";

                                    // While the instrument is offline and this device's own
                                    // "..DeviceState" is "Offline", the value is shown as "---"
                                    // instead of On or Off.
                                    if (m_dpaStatus == DPAStatus.dpaStatusOffline && m_storeStatus.ContainsKey(strKey.Substring(0,strKey.IndexOf('.'))+"..DeviceState") && m_storeStatus[strKey.Substring(0,strKey.IndexOf('.'))+"..DeviceState"].ToString() == "Offline")
                                        storedValue = "---";

                                    StatusDigestEntry = new StatusDigestEntry(cap, s, string.Empty,
                                                                              m_methodConfig.localize.translate(
                                                                                  "constant", s + "." + "PurgeGas",
                                                                                  "Purge gas"), string.Empty, double.MinValue, double.MinValue);

                                    StatusDigestEntry.DisplayValue = storedValue;

                                    result.Add(StatusDigestEntry);

                                    // The Peltier entry is added only when the digest was created
                                    // with _includePeltier. It follows the same On, Off and "---"
                                    // rules, read under the ".Peltier" suffix.
                                    if(m_includePeltier)
                                    {
                                        storedValue = "Off";

                                        if (m_storeStatus != null && m_storeStatus.ContainsKey(strKey + ".Peltier") && m_storeStatus[strKey + ".Peltier"] != null && (m_storeStatus[strKey + ".Peltier"]).ToString() == "1")
                                            storedValue = "On";

                                        if (m_dpaStatus == DPAStatus.dpaStatusOffline && m_storeStatus.ContainsKey(strKey.Substring(0,strKey.IndexOf('.'))+"..DeviceState") && m_storeStatus[strKey.Substring(0,strKey.IndexOf('.'))+"..DeviceState"].ToString() == "Offline")
                                            storedValue = "---";

                                        StatusDigestEntry = new StatusDigestEntry(cap, s, "Peltier",
                                                                              m_methodConfig.localize.translate(
                                                                                  "constant", s + "." + "Peltier" ,
                                                                                  "Peltier coolers"), string.Empty, double.MinValue, double.MinValue);

                                        StatusDigestEntry.DisplayValue = storedValue;

                                        result.Add(StatusDigestEntry);

                                    }
                                    // Device-level keys never fall through to the numeric entry
                                    // below.
                                    continue;
                                }

                                // double.MinValue marks a target or actual value as absent.
                                // bHeaterOn starts true, so when no heater flag is stored the
                                // target is still read.
                                bool bHeaterOn = true;
                                double dTarget = double.MinValue;
                                double dActual = double.MinValue;

                                // if t or queryKey not specified always return actual measured value
                                if (m_storeStatus != null
                                    && m_storeStatus.ContainsKey(strKey + t))
                                {
                                    // For Temperature this reads the boxed bool under ".HeaterOn".
                                    // When the heater is off, the target stays double.MinValue and
                                    // only the measured value is shown.
                                    bHeaterOn = (bool)m_storeStatus[strKey + t];
                                }
                                if (bHeaterOn 
                                    && m_storeStatus != null
                                    && m_storeStatus.ContainsKey(strKey + queryKey)
                                    && double.TryParse(m_storeStatus[strKey + queryKey].ToString(), out dTarget))
                                {
                                    // Stored pressures are in psi. With kPa selected they are
                                    // multiplied by 6.89476, so 10 psi becomes 68.9476 kPa, and
                                    // the unit text changes to match.
                                    if (catType == CatType.Pressure && m_options.UsedPressureUnits == Norrato.TOFDS.Instrument.BonanzaTD.Options.PressureUnits.kPa)
                                    {
                                        dTarget *= 6.89476;
                                        Unit = "kPa";
                                    }
                                }

                                if (m_storeStatus != null
                                    && m_storeStatus.ContainsKey(strKey + analyticalValue)
                                    && double.TryParse(m_storeStatus[strKey + analyticalValue].ToString(), out dActual))
                                {
                                    if (catType == CatType.Pressure && m_options.UsedPressureUnits == Norrato.TOFDS.Instrument.BonanzaTD.Options.PressureUnits.kPa)
                                    {
                                        dActual *= 6.89476;
                                        Unit = "kPa";
                                    }
                                }

                                // When the instrument is offline and this device reports
                                // "Offline", the actual value is cleared to double.MinValue, while
                                // any target read above is kept.
                                if (m_dpaStatus == DPAStatus.dpaStatusOffline)
                                {
                                    stateKey = strKey.Substring(0, strKey.IndexOf('.')) + "..DeviceState";
                                    if (m_storeStatus.ContainsKey(stateKey) && m_storeStatus[stateKey].ToString()=="Offline")
                                    {
                                        dActual = double.MinValue;
                                    }
                                }

                                // The third argument is the component part after the first dot,
                                // for example "Trap" from "Oven.Trap".
                                result.Add(new StatusDigestEntry(cap, s,
                                                                 strKey.Substring(
                                                                     strKey.IndexOf('.') + 1),
                                                                 key, Unit,
                                                                 dTarget, dActual));
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(m_storeStatus);
                    }
                }

                return result;
            }

            /// <summary>
            /// Stores whether an item is shown in the status digest.
            /// </summary>
            public virtual void ActivateItem(string i, string n, bool b) 
            {
                // The setting key i + "." + n matches the component keys that CategoryItems passes
                // to MyGetSetting. For example, device "Oven" and component "Trap" give
                // "Oven.Trap".
                m_options.MySaveSetting("StatusDigest",i+"."+n,b);
            }


            /// <summary>
            /// Creates an Bonanza TDStatusDigest object
            /// </summary>
            /// <param name="xmlConfig">Master XML Config block</param>
            /// <param name="statusBlock">Either null or the binary block returned by the background process if status update has been called</param>
            public TDStatusDigest(string xmlConfig, byte[] statusBlock)
            {
                // No method engine is attached on this path, so m_methodEngine stays null.
                // m_includePeltier keeps its default of false, which leaves "..Peltier" keys
                // unmapped.
                this.m_storeStatus = new Dictionary<string, object>();
                this.m_dpaStatus = DPAStatus.dpaStatusOffline;
                this.m_queueStatus = "Idle";
                this.m_fElapsed = 0f;

                this.m_mreStopThread = new System.Threading.ManualResetEvent(false);
                
                // Initialize needs m_options. It runs before UpdateStatusBlock so that
                // m_methodConfig and m_mapFields exist when the deserialized update is passed to
                // OnStatusUpdateEvent.
                m_options = new XmlOptions(xmlConfig);

                Initialize();

                UpdateStatusBlock(statusBlock);
            }

            /// <summary>
            /// Creates a TDStatusDigest object attached to a method engine.
            /// </summary>
            /// <param name="sBase">The options base.</param>
            /// <param name="meng">The method engine.</param>
            /// <param name="_includePeltier">Indicates whether the Peltier cooler status is included.</param>
            public TDStatusDigest(string sBase, MethodEngineWrapper meng, bool _includePeltier)
            {
                this.m_includePeltier = false;
                this.m_storeStatus = new Dictionary<string, object>();
                this.m_dpaStatus = DPAStatus.dpaStatusOffline;
                this.m_queueStatus = "Idle";
                this.m_fElapsed = 0f;

                this.m_mreStopThread = new System.Threading.ManualResetEvent(false);
                

                // m_includePeltier is set before Initialize runs at the end of this constructor,
                // because Initialize reads it to decide whether "..Peltier" keys are mapped.
                this.m_includePeltier = _includePeltier;
                this.disposed = false;

                m_options = Options.GetOptions(sBase);

                this.m_methodEngine = meng;
                if (this.m_methodEngine != null)
                {
                    // The handler is attached before any status is requested, so an update raised
                    // in reply to TransmitEquipmentStatus already has a subscriber.
                    this.m_methodEngine.StatusUpdate += new Norrato.TOFDS.Instrument.BonanzaTD.StatusUpdateEventHandler(this.OnStatusUpdateEvent);
                    if (this.m_methodEngine.IsOpen == true)
                    {
                        this.m_methodEngine.TransmitEquipmentStatus();
                    }
                    else
                    {
                        // If the engine is not open yet, a background thread polls until it is and
                        // then requests status. Close stops that thread through m_mreStopThread.
                        Preferences.AllocateThread(new System.Threading.ParameterizedThreadStart(this.AttachUpdateStatusThread), "Status Update").Start(true);
                    }
                }

                Initialize();
            }

            public void UpdateStatusBlock(byte[] statusBlock)
            {
                MemoryStream dplyMemStr;
                object swapO;

                BinaryFormatter cBF = null;
                dplyMemStr = null;
                swapO = null;

                // A null or empty block leaves the state unchanged. The block must hold two
                // objects serialized one after the other: first the status update, then the last
                // error, whose ToString becomes m_sLastError. Reading them in another order would
                // swap their meanings.
                if (statusBlock != null && statusBlock.Length > 0)
                {
                    cBF = new BinaryFormatter();
                    dplyMemStr = new MemoryStream(statusBlock);

                    swapO = cBF.Deserialize(dplyMemStr);

                    this.m_sLastError = cBF.Deserialize(dplyMemStr).ToString();

                    if (null != dplyMemStr) ((System.IDisposable)dplyMemStr).Dispose();

                    // The update is applied only when the first object is a StatusUpdateEventArgs;
                    // otherwise only m_sLastError changes. The handler is called with a null
                    // sender, in the same way as when the engine raises it.
                    if (typeof(StatusUpdateEventArgs).IsInstanceOfType(swapO))
                    {
                        this.OnStatusUpdateEvent(null, (StatusUpdateEventArgs)swapO);
                    }
                }
            }

            /// <summary>
            /// The current status values by key.
            /// </summary>
            public Dictionary<string, string> StatusValues 
            {
                get 
                {
                    string key = null;
                    object oValue = null;
                    string tmpPurge;

                    Dictionary<string, string> Settings = null;
                    key = null;
                    double dValue;
                    string strValue,strActualKey;
                    Dictionary<string, string> result;
                    string _strValue, tmp;
                    tmp = null;
                    _strValue = null;
                    tmpPurge = null;
                    Settings = new Dictionary<string, string>();

                    try
                    {
                        System.Threading.Monitor.Enter(m_storeStatus);

                        // The fixed entries come first. "DriverStatus" is the raw queue status.
                        // "Elapsed" is "---" when exactly zero, otherwise the value with two
                        // decimals and an invariant point, so −1.5 gives "-1.50". "Message" is the
                        // last error or an empty string.
                        Settings.Add("DriverStatus", m_queueStatus);

                        if (m_fElapsed == 0)
                        {
                            strValue = "---";
                        }
                        else
                        {
                            strValue = m_fElapsed.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        Settings.Add("Elapsed", strValue);

                        if (string.IsNullOrEmpty(this.m_sLastError))
                        {
                            strValue = "";
                        }
                        else
                        {
                            strValue = this.m_sLastError;
                        }
                        Settings.Add("Message", strValue);

                        tmpPurge = "";
                        Dictionary<string, CatType>.KeyCollection.Enumerator keysEnum = m_mapFields.Keys.GetEnumerator();
                        while (keysEnum.MoveNext())
                        {
                            key = keysEnum.Current;
                            tmp = m_methodConfig.localize.translate("device", key.Substring(0, key.IndexOf('.')), key.Substring(0, key.IndexOf('.')));
                            _strValue = m_methodConfig.localize.translate("component", key, key);

                            // Device-level keys produce key + ".PurgeGas", for example
                            // "Oven..PurgeGas", set to "On", "Off" or "---". Unlike CategoryItems,
                            // a null device state also counts as offline here.
                            if (key.EndsWith("."))
                            {
                                tmpPurge = "Off";
                                if (m_storeStatus != null && m_storeStatus.ContainsKey(key + ".PurgeGas") && m_storeStatus[key + ".PurgeGas"] != null && (m_storeStatus[key + ".PurgeGas"]).ToString() == "1")
                                    tmpPurge = "On";

                                if (m_dpaStatus == DPAStatus.dpaStatusOffline && m_storeStatus.ContainsKey(key.Substring(0,key.IndexOf('.')) + "..DeviceState"))
                                {
                                    oValue = m_storeStatus[key.Substring(0,key.IndexOf('.')) + "..DeviceState"];
                                    if(null==oValue ||  oValue.ToString()=="Offline")
                                    {
                                        tmpPurge = "---";
                                    }
                                }

                                Settings.Add(key+".PurgeGas",tmpPurge);

                                // With Peltier enabled, a second entry key + ".Peltier" follows
                                // the same On, Off and "---" rules.
                                if(m_includePeltier)
                                {
                                    tmpPurge = "Off";
                                    if (m_storeStatus != null && m_storeStatus.ContainsKey(key + ".Peltier") && m_storeStatus[key + ".Peltier"] != null && (m_storeStatus[key + ".Peltier"]).ToString() == "1")
                                        tmpPurge = "On";

                                    if (m_dpaStatus == DPAStatus.dpaStatusOffline && m_storeStatus.ContainsKey(key.Substring(0,key.IndexOf('.')) + "..DeviceState"))
                                    {
                                        oValue = m_storeStatus[key.Substring(0,key.IndexOf('.')) + "..DeviceState"];
                                        if(null==oValue ||  oValue.ToString()=="Offline")
                                        {
                                            tmpPurge = "---";
                                        }
                                    }

                                    Settings.Add(key+".Peltier",tmpPurge);
                                }
                                continue;
                            }
                            else
                            {
                                // Component keys produce one numeric value. The first stored
                                // suffix wins, in the order PressureReading, FlowRate,
                                // CurrentTemp. Only pressure is converted, and only when kPa is
                                // selected.
                                dValue = double.MinValue;
                                if (m_storeStatus != null)
                                {
                                    if(m_storeStatus.ContainsKey(key + ".PressureReading"))
                                    {
                                        if (double.TryParse(m_storeStatus[key + ".PressureReading"].ToString(), out dValue) && m_options.UsedPressureUnits == BonanzaTD.Options.PressureUnits.kPa)
                                        {
                                            dValue *= 6.89476;
                                        }
                                    }
                                    else if(m_storeStatus.ContainsKey(key + ".FlowRate"))
                                    {
                                        double.TryParse(m_storeStatus[key + ".FlowRate"].ToString(), out dValue);
                                    }
                                    else  if(m_storeStatus.ContainsKey(key + ".CurrentTemp"))
                                    {
                                        double.TryParse(m_storeStatus[key + ".CurrentTemp"].ToString(), out dValue);
                                    }
                                }

                                if (m_dpaStatus == DPAStatus.dpaStatusOffline)
                                {
                                    strActualKey = key.Substring(0, key.IndexOf('.')) + "..DeviceState";
                                    if(m_storeStatus.ContainsKey(strActualKey))
                                    {
                                        oValue = m_storeStatus[strActualKey];
                                        if(null==oValue || oValue.ToString()=="Offline")
                                        {
                                            dValue = double.MinValue;
                                        }
                                    }
                                }

                                // double.MinValue, used for a missing reading or an offline
                                // device, is shown as "---". Other values get up to two decimals
                                // with an invariant point: 12.3456 gives "12.35", and 20 gives
                                // "20".
                                if (dValue == double.MinValue)
                                {
                                    strValue = "---";
                                }
                                else
                                {
                                    strValue = dValue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                                }

                                Settings.Add(key, strValue);
                            }
                        }

                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(m_storeStatus);
                    }

                    result = Settings;

                    return result;
                }
            }

            /// <summary>
            /// Describes a status value.
            /// </summary>
            /// <param name="s">The status value key.</param>
            /// <param name="cap">The caption.</param>
            /// <param name="unit">The unit.</param>
            /// <param name="type">The value type.</param>
            /// <param name="lo">The lower limit.</param>
            /// <param name="hi">The upper limit.</param>
            /// <param name="vals">The available values.</param>
            public void StatusValueDescription(string s, ref string cap, ref string unit, ref Type type,ref double lo, ref double hi, ref List<string> vals) 
            {
                string[] temp = null;
                
                // cap, unit and type are always reset to defaults (the key itself, empty, string).
                // lo, hi and vals keep the caller's values unless a branch below sets them.
                cap = s;
                unit = string.Empty;
                type = typeof(string);

                // Splitting on dots shows the key's form. "Oven..PurgeGas" splits into three parts
                // ending in "PurgeGas" and is boolean, while "Oven.Trap" splits into two parts and
                // gets its component caption. "DriverStatus" and "Elapsed" are the fixed entries
                // of StatusValues.
                temp = s.Split(new char[] { '.' });
                if (temp.Length == 3 && temp[2]=="PurgeGas")
                {
                    cap = m_methodConfig.localize.translate("constant", "PurgeGas", "Purge gas");
                    type = typeof(bool);
                }
                else if (m_includePeltier && temp.Length == 3 && temp[2] == "Peltier")
                {
                    cap = m_methodConfig.localize.translate("constant", "Peltier", "Peltier coolers");
                    type = typeof(bool);
                }
                else if (temp.Length == 2)
                {
                    cap = m_methodConfig.localize.translate("component", s, s);
                }
                else if (s == "DriverStatus")
                {
                    cap = m_methodConfig.localize.translate("constant", "DriverStatus", "Driver state");
                }
                else if (s == "Elapsed")
                {
                    cap = m_methodConfig.localize.translate("constant", "Elapsed", "Elapsed");
                    unit = "min";
                    type = typeof(double);
                    lo = 0;
                    hi = 999;
                }

                // Numeric ranges and units come from the key's category. These checks run after
                // the caption branches, so a mapped key gets both a caption and a range.
                if (m_mapFields.ContainsKey(s))
                {
                    if (m_mapFields[s] == CatType.Pressure)
                    {
                        // Pressure spans −14.6959 to 100 psi. With kPa selected, both bounds are
                        // scaled by 6.89476, giving about −101.32 to 689.476 kPa.
                        lo = -14.6959;
                        hi = 100;

                        if (m_options.UsedPressureUnits == Norrato.TOFDS.Instrument.BonanzaTD.Options.PressureUnits.kPa)
                        {
                            unit = "kPa";
                            lo = lo * 6.89476;
                            hi = hi * 6.89476;
                        }
                        else
                        {
                            unit = "psi";
                        }

                        type = typeof(double);
                    }
                    else if (m_mapFields[s] == CatType.MFC)
                    {
                        // Flow ranges from 0 to 2000 mL/min, with no unit conversion.
                        unit = "mL/min";
                        lo = 0;
                        hi = 2000;
                        type = typeof(double);
                    }
                    else if (m_mapFields[s] == CatType.Temperature)
                    {
                        unit = "°C";
                        lo = 0;
                        // Temperature runs from 0 to 440 °C, except that a key containing "trap"
                        // in any letter case starts at −50 °C, for example "Oven.Trap".
                        if (s.IndexOf("trap", System.StringComparison.InvariantCultureIgnoreCase) >= 0) // trap
                        {
                            lo = -50;
                        }
                        hi = 440;
                        type = typeof(double);
                    }
                }
            }

            /// <summary>
            /// Describes a status value.
            /// </summary>
            /// <param name="s">The status value key.</param>
            /// <param name="cap">The caption.</param>
            /// <param name="unit">The unit.</param>
            public void StatusValueDescription(string s, ref string cap, ref string unit)
            {
                // In this overload lo, hi, vals and type are locals, so the range and type worked
                // out by the full overload are discarded and only cap and unit reach the caller.
                double lo = 0;
                double hi = 0;
                List<string> vals = null;
                Type type = null;

                vals = null;
                type = null;

                this.StatusValueDescription(s, ref cap, ref unit, ref type, ref lo, ref hi, ref vals);
            }

            /// <summary>
            /// Loads the configuration and maps the status fields to their categories.
            /// </summary>
            private void Initialize()
            {
                string index, strKey;
                Dictionary<string, object> localconfig;

                strKey = index = null;
                localconfig = null;

                // localconfig starts null and is filled through the ref argument of
                // CreateLocalConfig. The same call seeds m_methodConfig, which every translate
                // call in this class goes through.
                m_methodConfig = new BonanzaConfiguration(m_options.Base,m_options.CreateLocalConfig("", ref localconfig));

                // m_mapFields is rebuilt from scratch, so it holds only keys from the current
                // configuration.
                m_mapFields = new Dictionary<string, CatType>();

                Dictionary<string, object>.KeyCollection.Enumerator keysEnum = localconfig.Keys.GetEnumerator();
                while (keysEnum.MoveNext())
                {
                    strKey = keysEnum.Current;
                    if (strKey.Contains("."))
                    {
                        // The component key is the name minus its last segment:
                        // "Oven.Trap.CurrentTemp" gives "Oven.Trap" (Temperature), and
                        // "Oven..PurgeGas" gives "Oven." (Pressure). A key that is already mapped
                        // keeps its first category.
                        index = strKey.Substring(0, strKey.LastIndexOf('.'));

                        if (strKey.EndsWith(".PressureReading"))
                        {
                            if (!m_mapFields.ContainsKey(index))
                                m_mapFields.Add(index, CatType.Pressure);
                        }
                        else if (strKey.EndsWith(".FlowRate"))
                        {
                            if (!m_mapFields.ContainsKey(index))
                                m_mapFields.Add(index, CatType.MFC);
                        }
                        else if (strKey.EndsWith(".CurrentTemp"))
                        {
                            if (!m_mapFields.ContainsKey(index))
                                m_mapFields.Add(index, CatType.Temperature);
                        }
                        else if (strKey.EndsWith("..PurgeGas"))
                        {
                            // Purge gas keys are filed under Pressure, which is why CategoryItems
                            // handles dot-ending keys when asked for Pressure.
                            if (!m_mapFields.ContainsKey(index))
                                m_mapFields.Add(index, CatType.Pressure);
                        }
                        else if (m_includePeltier && strKey.EndsWith("..Peltier"))
                        {
                            // "..Peltier" keys are mapped only when m_includePeltier was set
                            // before Initialize ran. They are also filed under Pressure.
                            if (!m_mapFields.ContainsKey(index))
                                m_mapFields.Add(index, CatType.Pressure);
                        }
                    }
                }
            }

            #endregion
        }
    }
}
