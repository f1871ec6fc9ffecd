/*
 * Runs injections one at a time on an instrument's sequence queue, with the caller deciding when
 * each injection starts. InitializeInjectionCollection installs a transient controlled sequence
 * and resets the caches. StartInjection then force-starts the queue on its first call, pausing
 * after each injection, and continues the held queue on later calls; FinalizeInjectionCollection
 * or Abort stops and empties the queue. Instrument callbacks move injection statuses and the
 * collection state forward, and each change is posted to an event queue instead of being raised
 * inline. Two background threads poll 2D signal data and 3D spectra for the current injection,
 * reading per-channel progress from dictionaries shared under a lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Transactions;
using System.Xml;
using Mivotor.Torrerix.Instruments.Server;
using Mivotor.Common.Serialization;
using log4net;
using Brimerel.Torrerix.Sdk.Interfaces.Data;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.Types;
using Brimerel.Torrerix.Sdk.Utilities;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Interfaces.Factories;
using Brimerel.Torrerix.Sii.Properties;
using Brimerel.Torrerix.Sii.Utilities;

namespace Brimerel.Torrerix.Sii.Implementation
{
	internal class InjectionControl : ISiiInjectionControl, IDisposable
	{
		/// <summary>
		/// Same text as the literal passed when InitializeInjectionCollection creates the
		/// controlled sequence.
		/// </summary>
		private const string SequenceName = "SiiControlledSequence";

		/// <summary>
		/// Name stamped on the emergency method before it is serialized and kept in
		/// m_EmergencyMethodBytes.
		/// </summary>
		private const string EmergencyMethodName = "SiiEmergencyMethod";

		/// <summary>
		/// Name of the one-step control-only method that UnholdInstrument sends to release an
		/// instrument hold.
		/// </summary>
		private const string SiiContinueMethodName = "SiiContinueMethod";

		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(InjectionControl));

		/// <summary>
		/// Logger keyed to the 2D data package type; it receives the per-cycle signal and spectra
		/// polling messages, apart from s_Logger.
		/// </summary>
		private static readonly ILog s_SignalLogger = LogManager.GetLogger(typeof(Signal2DDataPackage));

		/// <summary>
		/// Injections the caller works with; read-only while an injection runs, and made writable
		/// again when a Finished callback arrives.
		/// </summary>
		private readonly InjectionCollection m_InjectionList;

		private readonly ICmSdkProxy m_CmSdk;

		private readonly Sdk.Interfaces.Instruments.IInstrument m_SdkInstrument;

		/// <summary>
		/// Guards m_CurrentInjection, writes to the collection state and every injection status
		/// change made through UpdateInjectionStatus.
		/// </summary>
		private readonly object m_InjectionLock = new object();

		/// <summary>
		/// Guards m_LastSignalTime and m_Last3DSpectrum between the recording-started callbacks and
		/// the polling threads.
		/// </summary>
		private readonly object m_SignalLockObject = new object();

		/// <summary>
		/// Per 2D channel, the time up to which data has already been delivered; a null value is
		/// sent as the request start time, and a key is removed once its signal reports Finished.
		/// </summary>
		private readonly Dictionary<string, double?> m_LastSignalTime = new Dictionary<string, double?>();

		/// <summary>
		/// Per 3D channel, the next spectrum index to request and the last retention time seen; an
		/// entry is removed when the channel has delivered all its spectra.
		/// </summary>
		private readonly Dictionary<string, LastPackageInfo> m_Last3DSpectrum = new Dictionary<string, LastPackageInfo>();

		private readonly MethodCache m_MethodCache;

		/// <summary>
		/// Handlers for status and state changes are posted here instead of being invoked on the
		/// calling or callback thread.
		/// </summary>
		private readonly EventSignalingQueue m_EventSignalingQueue;

		private readonly SiiConfiguration m_Config;

		/// <summary>
		/// Taken in StartInjection alongside the signal lock when polling progress is reset.
		/// </summary>
		private readonly object m_SpectraLockObject = new object();

		private Thread m_SignalRequestThread;

		/// <summary>
		/// Loop flag of Signal2DWorker; Dispose clears it and then joins the thread.
		/// </summary>
		private bool m_SignalRequestRunning;

		private Thread m_SpectraRequestThread;

		/// <summary>
		/// Loop flag of Signal3DWorker; Dispose clears it and then joins the thread.
		/// </summary>
		private bool m_SpectraRequestRunning;

		/// <summary>
		/// Serialized emergency method from InitializeInjectionCollection; null means none, and
		/// StartInjection then sends an empty emergency method instead.
		/// </summary>
		private byte[] m_EmergencyMethodBytes;

		/// <summary>
		/// Set just before this object starts SmartStartup; OnSmartXStatusChanged accepts a
		/// SmartStartupRunning notice only while it is set, and clears it.
		/// </summary>
		private bool m_SmartStartupRequestRunning;

		/// <summary>
		/// Same role as m_SmartStartupRequestRunning, for SmartStandby.
		/// </summary>
		private bool m_SmartStandbyRequestRunning;

		/// <summary>
		/// Same role as m_SmartStartupRequestRunning, for SmartShutdown.
		/// </summary>
		private bool m_SmartShutdownRequestRunning;

		/// <summary>
		/// Written only through the InjectionsState setter, which posts a change event; most checks
		/// read it without taking a lock.
		/// </summary>
		private InjectionCollectionState m_InjectionCollectionState;

		/// <summary>
		/// Injection chosen by StartInjection; callbacks compare incoming ids and URIs with it, and
		/// it is cleared on initialize, finalize and interruption.
		/// </summary>
		private Injection m_CurrentInjection;

		/// <summary>
		/// Url of the controlled sequence; queue items with any other url are removed by
		/// EnsureSequenceQueueContent.
		/// </summary>
		private Uri m_SdkSequenceUri;

		/// <summary>
		/// Substituted in CreateInjection when the caller passes a null or empty position.
		/// </summary>
		private string m_DefaultPosition;

		/// <summary>
		/// Substituted in CreateInjection when the caller passes a null volume.
		/// </summary>
		private ValueUnitPair m_DefaultVolume;

		private bool m_Disposed;

		/// <summary>
		/// When false, an InjectStagePaused callback is reported as Injecting, because the
		/// instrument was told not to hold at that stage.
		/// </summary>
		private bool m_HoldInjectStage;

		private Diagnostic m_Diagnostic = new Diagnostic();

		public event InjectionStatusChangedHandler InjectionStatusChanged;

		public event InjectionCollectionStateHandler InjectionsStatusChanged;

		public event Signal2DReceivedHandler Signal2DReceived;

		public event Signal3DReceivedHandler Signal3DReceived;

		/// <summary>
		/// Subscribes to the instrument callbacks and starts both polling threads at once; the
		/// threads idle until a current injection has an instrument URI and a handler is attached.
		/// They are background threads, so they do not keep the process alive.
		/// </summary>
		internal InjectionControl(IDependencies dependencies, Sdk.Interfaces.Instruments.IInstrument sdkInstrument, SiiConfiguration config)
		{
			m_SdkInstrument = sdkInstrument;
			m_CmSdk = dependencies.GetCmSdkProxy();
			ISiiInstrumentCallback instrumentCallback = dependencies.GetInstrumentCallback();
			instrumentCallback.InjectionStateChanged += OnInjectionStateChanged;
			instrumentCallback.SignalRecordingStarted += OnSignalRecordingStarted;
			instrumentCallback.Signal3DRecordingStarted += OnSignal3DRecordingStarted;
			instrumentCallback.SmartXStatusChanged += OnSmartXStatusChanged;
			instrumentCallback.DiagnosticStateChanged += OnDiagnosticStateChanged;
			m_MethodCache = new MethodCache(m_CmSdk, m_SdkInstrument);
			m_Config = config;
			m_InjectionList = new InjectionCollection(m_CmSdk, m_Config, m_MethodCache);
			m_EventSignalingQueue = new EventSignalingQueue(m_Config);
			m_SignalRequestRunning = true;
			m_SignalRequestThread = new Thread(Signal2DWorker);
			m_SignalRequestThread.IsBackground = true;
			m_SignalRequestThread.Name = $"PollSignalQueue for {config.InstrumentName}";
			m_SignalRequestThread.Start();
			m_SpectraRequestRunning = true;
			m_SpectraRequestThread = new Thread(Signal3DWorker);
			m_SpectraRequestThread.IsBackground = true;
			m_SpectraRequestThread.Name = $"PollSpectraQueue for {config.InstrumentName}";
			m_SpectraRequestThread.Start();
		}

		/// <summary>
		/// Allowed only from Idle. The queue is first brought to a known state, the controlled
		/// sequence is installed as the transient sequence, and the injection list and method cache
		/// are reset, ending in state Created.
		/// </summary>
		public void InitializeInjectionCollection(XmlReader emergencyInstrumentMethodReader)
		{
			GuardedFunc(delegate
			{
				s_Logger.InfoFormat("InitializeInjectionCollection: {0}", emergencyInstrumentMethodReader);
				if (InjectionsState != InjectionCollectionState.Idle)
				{
					throw new SiiControlNotAllowedException(string.Format(CultureInfo.InvariantCulture, Resource.ERR_MissingSampleFinalize, new object[0]));
				}
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				SequenceQueue sequenceQueue = wcfInstrument.GetSequenceQueue();
				// An alarmed idle queue or a held head item would block a new run, so the queue is
				// stopped and awaited first.
				if (sequenceQueue.State == QueueState.IdleWithAlarm || (sequenceQueue.Items.Count >= 1 && sequenceQueue.Items[0].State == SequenceQueueItemState.Held))
				{
					Util.InstrumentActionWithTakeControlRetries(delegate
					{
						wcfInstrument.StopSequenceQueueImmediately();
						return 0;
					}, wcfInstrument, m_Config.MaxRetryTakeControl);
					WaitForIdleQueueControl(wcfInstrument);
				}
				// An instrument left in hold mode is released before anything else is sent.
				UnholdInstrument(wcfInstrument);
				IItemFactory itemFactory = m_CmSdk.GetItemFactory();
				ISequence sequence = itemFactory.CreateSequence("SiiControlledSequence");
				sequence.InstrumentUri = m_SdkInstrument.ApplicationUri;
				// The url is captured before the local sequence item is deleted below; only the
				// serialized copy is sent to the instrument.
				m_SdkSequenceUri = ((IDataItem)sequence).Url;
				// True when the queue head already belongs to this sequence url, meaning an
				// earlier collection was not finalized; it is reported only after the state has
				// been reset.
				bool flag = sequenceQueue.Items.Count >= 1 && sequenceQueue.Items[0].SequenceUrl.Equals((object)m_SdkSequenceUri);
				byte[] serializedSeq = CmDataWriter.SerializeObjectToCompressedData(sequence.GetAdaptee());
				Util.InstrumentActionWithTakeControlRetries(delegate
				{
					return wcfInstrument.SetTransientSequence(new SerializedSequence(serializedSeq));
				}, wcfInstrument, m_Config.MaxRetryTakeControl);
				((IDataItem)sequence).Delete();
				((IDisposable)sequence).Dispose();
				// The list is cleared with the instrument detached and the read-only check off,
				// then the instrument is reattached.
				m_InjectionList.SdkInstrument = null;
				m_InjectionList.Clear(checkReadonly: false);
				m_InjectionList.SdkInstrument = m_SdkInstrument;
				m_MethodCache.Clear();
				// Without an emergency reader the stored bytes are cleared, so StartInjection
				// sends an empty emergency method.
				if (emergencyInstrumentMethodReader != null)
				{
					IInstrumentMethod instrumentMethod = itemFactory.ReadInstrumentMethodFrom(emergencyInstrumentMethodReader);
					((IDataItem)instrumentMethod).Name = "SiiEmergencyMethod";
					m_EmergencyMethodBytes = CmDataWriter.SerializeObjectToCompressedData(instrumentMethod.GetAdaptee());
					((IDataItem)instrumentMethod).Delete();
					((IDisposable)instrumentMethod).Dispose();
				}
				else
				{
					m_EmergencyMethodBytes = null;
				}
				lock (m_InjectionLock)
				{
					m_CurrentInjection = null;
				}
				m_DefaultPosition = string.Empty;
				// Defaults when the instrument has no inject device: empty position and a
				// dimensionless volume of 0.0.
				m_DefaultVolume = new ValueUnitPair(0.0, Unit.dimensionless);
				if (m_SdkInstrument.GetInjectDeviceNames().Any())
				{
					// With an inject device, the defaults are the first sampler position and the
					// minimum of the inject volume range in its converted unit.
					m_DefaultPosition = ((object)m_SdkInstrument.GetSamplerPositions().Positions.FirstOrDefault()).ToString();
					m_DefaultVolume = new ValueUnitPair(m_SdkInstrument.GetInjectVolumeType().Range.Minimum, m_CmSdk.GetUnitConverter().GetUnit(m_SdkInstrument.GetInjectVolumeType().Unit));
				}
				m_InjectionList.IsReadOnly = false;
				InjectionsState = InjectionCollectionState.Created;
				// Failures inside are only logged, so initialization still succeeds if old audit
				// trails cannot be removed.
				DeleteOldInstrumentAuditTrails();
				// The error is thrown only for debug-assembly callers, after the reset, so the
				// collection is usable even then.
				if (Util.IsCalledByDebugAssembly() && flag)
				{
					s_Logger.Error("FinalizeInjectionsCollections call missing. Tried to restore initial state.");
					throw new SiiControlNotAllowedException(string.Format(CultureInfo.InvariantCulture, Resource.ERR_MissingSampleFinalize, new object[0]));
				}
				return 0;
			});
		}

		/// <summary>
		/// Allowed from Created, Interrupted or Running; in Running the last injection must be
		/// Interrupted or Finished. A held controlled queue is released to run to its end, then the
		/// queue is emptied and the state returns to Idle with the list read-only.
		/// </summary>
		public void FinalizeInjectionCollection()
		{
			GuardedFunc(delegate
			{
				s_Logger.Info("FinalizeInjectionCollection");
				if (m_InjectionCollectionState != InjectionCollectionState.Created && m_InjectionCollectionState != InjectionCollectionState.Interrupted && m_InjectionCollectionState != InjectionCollectionState.Running)
				{
					throw new SiiControlNotAllowedException(Resource.ERR_FinalizeWrongState);
				}
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				switch (m_InjectionCollectionState)
				{
				case InjectionCollectionState.Running:
					if (m_InjectionList.Count > 0)
					{
						ISiiInjection siiInjection = m_InjectionList.Last();
						if (siiInjection != null && siiInjection.Status != SiiInjectionStatus.Interrupted && siiInjection.Status != SiiInjectionStatus.Finished)
						{
							throw new SiiControlNotAllowedException(Resource.ERR_NotAllInjectionsDone);
						}
					}
					break;
				case InjectionCollectionState.Interrupted:
					// For an interrupted collection the queue is stopped before the head item is
					// inspected.
					if (wcfInstrument.GetSequenceQueue().Items.Count >= 0)
					{
						s_Logger.Debug("Queue still running. Trying to stop it.");
						Util.InstrumentActionWithTakeControlRetries(delegate
						{
							wcfInstrument.StopSequenceQueueImmediately();
							return 0;
						}, wcfInstrument, m_Config.MaxRetryTakeControl);
					}
					break;
				}
				SequenceQueue sequenceQueue = wcfInstrument.GetSequenceQueue();
				IList<SequenceQueueItem> items = sequenceQueue.Items;
				// A held head item belonging to the controlled sequence has hold mode and
				// pause-after-injection switched off and is continued, so the queue can reach
				// idle; a held item of another sequence is an error.
				if (items.Count > 0 && items[0].State == SequenceQueueItemState.Held)
				{
					if (m_SdkSequenceUri.Equals((object)items[0].SequenceUrl))
					{
						Util.InstrumentActionWithTakeControlRetries(delegate
						{
							wcfInstrument.SetDxControlOperationMode(releaseHold: false);
							return 0;
						}, wcfInstrument, m_Config.MaxRetryTakeControl);
						Util.InstrumentActionWithTakeControlRetries(delegate
						{
							wcfInstrument.PauseQueueRunAfterEachInjection(doPause: false);
							return 0;
						}, wcfInstrument, m_Config.MaxRetryTakeControl);
						Util.InstrumentActionWithTakeControlRetries(delegate
						{
							wcfInstrument.ContinueToNextInjection();
							return 0;
						}, wcfInstrument, m_Config.MaxRetryTakeControl);
					}
					else
					{
						string text = "Current sequence is not a SII controlled.";
						throw new SiiControlRuntimeException(text);
					}
				}
				// Waiting for idle must come before removing items, since
				// RemoveAllQueueControlItems works on the queue as it stands.
				WaitForIdleQueueControl(wcfInstrument);
				RemoveAllQueueControlItems();
				lock (m_InjectionLock)
				{
					m_CurrentInjection = null;
				}
				m_InjectionList.SdkInstrument = null;
				m_InjectionList.Clear(checkReadonly: false);
				m_MethodCache.Clear();
				m_InjectionList.IsReadOnly = true;
				InjectionsState = InjectionCollectionState.Idle;
				return 0;
			});
		}

		public ISiiInjectionCollection Injections => m_InjectionList;

		/// <summary>
		/// Changes through the setter are ignored when the value is unchanged, so each event marks
		/// a real change; the post happens inside the lock, so events are queued in the order the
		/// changes were made.
		/// </summary>
		public InjectionCollectionState InjectionsState
		{
			get
			{
				return m_InjectionCollectionState;
			}
			private set
			{
				lock (m_InjectionLock)
				{
					if (value == m_InjectionCollectionState)
					{
						return;
					}
					m_InjectionCollectionState = value;
					m_EventSignalingQueue.Post(delegate
					{
						DoInjectionsStatusChanged(value);
					});
				}
			}
		}

		/// <summary>
		/// Allowed in Created or Running. The method name must resolve in the cache, and missing
		/// volume or position are filled from the defaults; the new injection is returned, not
		/// added to Injections here.
		/// </summary>
		public ISiiInjection CreateInjection(ValueUnitPair volume, string position, SiiInjectionType type, string methodName, object tag)
		{
			return GuardedFunc(delegate
			{
				CheckHasBeenInitialized(Resource.ERR_CreateInjectionWrongState);
				MethodCacheItem methodCacheItem = m_MethodCache.GetMethodCacheItem(methodName);
				bool returnedAsDefaults = GetDefaultInjectionParametersAsNeeded(ref volume, ref position);
				return new Injection(volume, position, type, methodCacheItem, m_SdkInstrument, tag, returnedAsDefaults);
			});
		}

		/// <summary>
		/// Allowed in Created or Running; the method is cached, sent to the instrument as a
		/// transient standard method if not yet synced, and the cache item's MethodName is returned
		/// rather than the proposed name.
		/// </summary>
		public string AddAndCacheMethod(XmlReader methodReader, string proposedMethodName)
		{
			return GuardedFunc(delegate
			{
				s_Logger.InfoFormat("AddAndCacheMethod called with {0}, {1}", methodReader, proposedMethodName);
				CheckHasBeenInitialized(Resource.ERR_AddMethodWrongState);
				MethodCacheItem methodCacheItem = m_MethodCache.Add(methodReader, proposedMethodName);
				SynchronizeInstrumentMethod(methodCacheItem);
				return methodCacheItem.MethodName;
			});
		}

		/// <summary>
		/// Allowed in Created, or in Running once the current injection is Finished and the queue
		/// head is held.
		/// </summary>
		public void ReplaceAndCacheMethod(XmlReader methodReader, string methodName)
		{
			GuardedFunc(delegate
			{
				s_Logger.InfoFormat("ReplaceAndCacheMethod called with {0}, {1}", methodReader, methodName);
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				CheckReplaceAndCacheMethod(methodName, wcfInstrument);
				MethodCacheItem methodCacheItem = m_MethodCache.Replace(methodReader, methodName);
				SynchronizeInstrumentMethod(methodCacheItem);
				return 0;
			});
		}

		/// <summary>
		/// Picks the first Idle or Preparing injection and locks the list. The first call, in
		/// Created, force-starts the whole queue; later calls, in Running, validate the held queue
		/// and continue it to the next injection. An invalid result marks the injection and the
		/// collection as Interrupted.
		/// </summary>
		public ISiiValidationResult StartInjection(bool holdInject)
		{
			SiiValidationResult result;
			result = GuardedFunc(delegate
			{
				s_Logger.InfoFormat("StartInjection holdInject = {0}", holdInject);
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				CheckInitializedOrInjectionIsfinished(Resource.ERR_StartInjectionWrongState, wcfInstrument);
				lock (m_InjectionLock)
				{
					m_CurrentInjection = m_InjectionList.FirstOrDefault((ISiiInjection item) => item.Status == SiiInjectionStatus.Idle || item.Status == SiiInjectionStatus.Preparing) as Injection;
					if (m_CurrentInjection == null)
					{
						throw new SiiControlNotAllowedException(Resource.ERR_NoInjectionLeft);
					}
				}
				m_InjectionList.IsReadOnly = true;
				// Both instrument modes are set on every call, so each injection can choose
				// whether to hold at its inject stage.
				m_HoldInjectStage = holdInject;
				Util.InstrumentActionWithTakeControlRetries(delegate
				{
					wcfInstrument.SetDxControlOperationMode(holdInject);
					return 0;
				}, wcfInstrument, m_Config.MaxRetryTakeControl);
				Util.InstrumentActionWithTakeControlRetries(delegate
				{
					wcfInstrument.PauseQueueRunAfterEachInjection(doPause: true);
					return 0;
				}, wcfInstrument, m_Config.MaxRetryTakeControl);
				// First start: the queue must be idle, and the injection is marked Started before
				// the queue is prepared and started.
				if (m_InjectionCollectionState == InjectionCollectionState.Created)
				{
					if (wcfInstrument.GetSequenceQueue().State != QueueState.Idle)
					{
						throw new SiiControlNotAllowedException(Resource.ERR_AnotherSequenceIsRunning);
					}
					InjectionsState = InjectionCollectionState.Running;
					UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Started);
					UnholdInstrument(wcfInstrument);
					// Foreign queue items are removed so only the controlled sequence runs.
					EnsureSequenceQueueContent(wcfInstrument);
					if (m_EmergencyMethodBytes != null)
					{
						// An invalid emergency method stops the start before the queue is forced
						// to run.
						result = Util.InstrumentActionWithTakeControlRetries(() => SetTransientMethod(InstrumentMethodKind.Emergency, m_EmergencyMethodBytes, "SiiEmergencyMethod"), wcfInstrument, m_Config.MaxRetryTakeControl);
						if (!result.IsValid)
						{
							UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Interrupted);
							InjectionsState = InjectionCollectionState.Interrupted;
							return result;
						}
					}
					else
					{
						Util.InstrumentActionWithTakeControlRetries(() => SetTransientMethod(InstrumentMethodKind.Emergency, null, string.Empty), wcfInstrument, m_Config.MaxRetryTakeControl);
					}
					Util.InstrumentActionWithTakeControlRetries(delegate
					{
						wcfInstrument.SetQueueCompletionOperation(QueueCompletionOperation.UnloadColumns);
						return 0;
					}, wcfInstrument, m_Config.MaxRetryTakeControl);
					// Per-channel polling progress is reset so the new run starts from empty
					// dictionaries; recording-started callbacks then register the channels again.
					lock (m_SignalLockObject)
					{
						s_Logger.Debug("m_LastSignalTime.Clear()");
						m_LastSignalTime.Clear();
						m_Last3DSpectrum.Clear();
					}
					lock (m_SpectraLockObject)
					{
						s_Logger.Debug("m_LastSpectraIndex.Clear()");
						m_Last3DSpectrum.Clear();
					}
					result = new SiiValidationResult(Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.ForceSequenceQueueStart(), wcfInstrument, m_Config.MaxRetryTakeControl).Items);
					if (!result.IsValid)
					{
						UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Interrupted);
						InjectionsState = InjectionCollectionState.Interrupted;
					}
				}
				else
				{
					// Later start: only the 2D progress is cleared here, and
					// ContinueToNextInjection is sent only if the queue check passes.
					UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Started);
					result = new SiiValidationResult(Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.CheckSequenceQueue(), wcfInstrument, m_Config.MaxRetryTakeControl).Items);
					if (!result.IsValid)
					{
						UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Interrupted);
						InjectionsState = InjectionCollectionState.Interrupted;
					}
					else
					{
						lock (m_SignalLockObject)
						{
							s_Logger.Debug("m_LastSignalTime.Clear()");
							m_LastSignalTime.Clear();
						}
						lock (m_SpectraLockObject)
						{
							s_Logger.Debug("m_LastSpectraIndex.Clear()");
						}
						Util.InstrumentActionWithTakeControlRetries(delegate
						{
							wcfInstrument.ContinueToNextInjection();
							return 0;
						}, wcfInstrument, m_Config.MaxRetryTakeControl);
					}
				}
				return result;
			});
			// Logs the outcome and each ready-check item after the guarded call has returned.
			if (result == null)
			{
				s_Logger.Info("StartInjection returns null");
			}
			else
			{
				s_Logger.InfoFormat("StartInjection isValid = {0}", result.IsValid);
				foreach (IReadyCheckResultItem item in result.Items)
				{
					s_Logger.InfoFormat("item : {0}: {1}  {2}", item.Level, item.DeviceName, item.Message);
				}
			}
			return result;
		}

		/// <summary>
		/// Same pending-injection check as StartInjection, but it only removes foreign queue items,
		/// takes control and checks the queue, without starting anything.
		/// </summary>
		public ISiiValidationResult Validate()
		{
			return GuardedFunc(delegate
			{
				s_Logger.InfoFormat("Validate");
				lock (m_InjectionLock)
				{
					if (!(m_InjectionList.FirstOrDefault((ISiiInjection item) => item.Status == SiiInjectionStatus.Idle || item.Status == SiiInjectionStatus.Preparing) is Injection))
					{
						throw new SiiControlNotAllowedException(Resource.ERR_NoInjectionLeft);
					}
				}
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				EnsureSequenceQueueContent(wcfInstrument);
				wcfInstrument.TakeOverControl();
				return new SiiValidationResult(Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.CheckSequenceQueue(), wcfInstrument, m_Config.MaxRetryTakeControl).Items);
			});
		}

		/// <summary>
		/// Valid only while the current injection is InjectStagePaused, which occurs only when
		/// StartInjection ran with holdInject true; the status moves to Injecting before the
		/// instrument is told to continue.
		/// </summary>
		public void ContinueWithInjectStage()
		{
			GuardedFunc(delegate
			{
				s_Logger.Info("ContinueWithInjectStage");
				if (m_CurrentInjection == null || m_CurrentInjection.Status != SiiInjectionStatus.InjectStagePaused)
				{
					throw new SiiControlNotAllowedException(Resource.ERR_WrongStateContineWithInjectStage);
				}
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Injecting);
				Util.InstrumentActionWithTakeControlRetries(delegate
				{
					wcfInstrument.ContinueToNextStage();
					return 0;
				}, wcfInstrument, m_Config.MaxRetryTakeControl);
				return 0;
			});
		}

		/// <summary>
		/// Acts only when the queue is running or has a held item; otherwise it does nothing. Hold
		/// mode and pause-after-injection are switched off before the stop, then the queue is
		/// awaited and emptied.
		/// </summary>
		public void Abort()
		{
			GuardedFunc(delegate
			{
				s_Logger.Info("Abort");
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				SequenceQueue sequenceQueue = wcfInstrument.GetSequenceQueue();
				if (sequenceQueue.State != QueueState.Idle || sequenceQueue.Items.Any((SequenceQueueItem item) => item.State == SequenceQueueItemState.Held))
				{
					s_Logger.Info("Performing abort operation");
					m_InjectionList.IsReadOnly = true;
					Util.InstrumentActionWithTakeControlRetries(delegate
					{
						wcfInstrument.SetDxControlOperationMode(releaseHold: false);
						return 0;
					}, wcfInstrument, m_Config.MaxRetryTakeControl);
					Util.InstrumentActionWithTakeControlRetries(delegate
					{
						wcfInstrument.PauseQueueRunAfterEachInjection(doPause: false);
						return 0;
					}, wcfInstrument, m_Config.MaxRetryTakeControl);
					Util.InstrumentActionWithTakeControlRetries(delegate
					{
						wcfInstrument.StopSequenceQueueImmediately();
						return 0;
					}, wcfInstrument, m_Config.MaxRetryTakeControl);
					WaitForIdleQueueControl(wcfInstrument);
					RemoveAllQueueControlItems();
					// Only Created or Running become Interrupted, so SmartX or diagnostic states
					// are left unchanged.
					if (m_InjectionCollectionState == InjectionCollectionState.Created || m_InjectionCollectionState == InjectionCollectionState.Running)
					{
						InjectionsState = InjectionCollectionState.Interrupted;
					}
				}
				return 0;
			});
		}

		/// <summary>
		/// Allowed only in Created. The cached method is sent as the startup-diagnostics method,
		/// and SmartStartup is forced only if that method is valid.
		/// </summary>
		public ISiiValidationResult ExecuteSmartStartup(string methodNamne)
		{
			return GuardedFunc(delegate
			{
				s_Logger.InfoFormat("ExecuteSmartStartup with {0}", methodNamne);
				CheckCreated(Resource.ERR_StartSmartStartup);
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				MethodCacheItem methodCacheItem = m_MethodCache.GetMethodCacheItem(methodNamne);
				SiiValidationResult siiValidationResult = Util.InstrumentActionWithTakeControlRetries(() => SetTransientMethod(InstrumentMethodKind.StartupDiagnostics, methodCacheItem.MethodBytes, methodCacheItem.SdkMethodName), wcfInstrument, m_Config.MaxRetryTakeControl);
				if (siiValidationResult.IsValid)
				{
					// The request flag is raised before the start call, so a SmartStartupRunning
					// callback arriving during the call is accepted; it is lowered again if the
					// start result is invalid.
					m_SmartStartupRequestRunning = true;
					ReadyCheckResults readyCheckResults = Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.ForceSmartXMethodStart(new StartSmartXParameters(SmartXOperation.StartUp)), wcfInstrument, m_Config.MaxRetryTakeControl);
					if (readyCheckResults != null && readyCheckResults.Items != null)
					{
						SiiValidationResult startResult = new SiiValidationResult(readyCheckResults.Items);
						// The returned result combines the method validation and the start
						// validation.
						siiValidationResult = siiValidationResult.Join(siiValidationResult, startResult);
						if (!startResult.IsValid)
						{
							m_SmartStartupRequestRunning = false;
						}
					}
				}
				return siiValidationResult;
			});
		}

		/// <summary>
		/// Allowed only in Idle; the request flag is raised before the start and lowered if the
		/// start result is invalid.
		/// </summary>
		public ISiiValidationResult ExecuteSmartStandby()
		{
			return GuardedFunc(delegate
			{
				s_Logger.Info("ExecuteSmartStandby");
				CheckIdle(Resource.ERR_StartSmartStandby);
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				m_SmartStandbyRequestRunning = true;
				SiiValidationResult siiValidationResult = new SiiValidationResult(Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.ForceSmartXMethodStart(new StartSmartXParameters(SmartXOperation.StandBy)), wcfInstrument, m_Config.MaxRetryTakeControl).Items);
				if (!siiValidationResult.IsValid)
				{
					m_SmartStandbyRequestRunning = false;
				}
				return siiValidationResult;
			});
		}

		/// <summary>
		/// Allowed only in Idle; same flag handling as ExecuteSmartStandby.
		/// </summary>
		public ISiiValidationResult ExecuteSmartShutdown()
		{
			return GuardedFunc(delegate
			{
				s_Logger.Info("ExecuteSmartShutdown");
				CheckIdle(Resource.ERR_StartSmartShutdown);
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				m_SmartShutdownRequestRunning = true;
				SiiValidationResult siiValidationResult = new SiiValidationResult(Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.ForceSmartXMethodStart(new StartSmartXParameters(SmartXOperation.ShutDown)), wcfInstrument, m_Config.MaxRetryTakeControl).Items);
				if (!siiValidationResult.IsValid)
				{
					m_SmartShutdownRequestRunning = false;
				}
				return siiValidationResult;
			});
		}

		public ISiiDiagnostic Diagnostic => m_Diagnostic;

		internal Dictionary<string, double?> LastSignalTime => m_LastSignalTime;

		internal Dictionary<string, LastPackageInfo> Last3DSpectrum => m_Last3DSpectrum;

		/// <summary>
		/// Returns true if either value was replaced. Example: volume null and position "A1" gives
		/// the default volume, keeps "A1" and returns true.
		/// </summary>
		private bool GetDefaultInjectionParametersAsNeeded(ref ValueUnitPair volume, ref string position)
		{
			bool result = false;
			if (volume == null)
			{
				volume = m_DefaultVolume;
				result = true;
			}
			if (string.IsNullOrEmpty(position))
			{
				position = m_DefaultPosition;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Passes in Created. In Running it passes only when the current injection is null or
		/// Finished and the queue head item is Held. Any other state throws with the given message.
		/// </summary>
		private void CheckInitializedOrInjectionIsfinished(string message, IWcfInstrument wcfInstrument)
		{
			if (m_InjectionCollectionState != InjectionCollectionState.Created)
			{
				if (m_InjectionCollectionState == InjectionCollectionState.Running)
				{
					lock (m_InjectionLock)
					{
						if (m_CurrentInjection != null && m_CurrentInjection.Status != SiiInjectionStatus.Finished)
						{
							throw new SiiControlNotAllowedException(message);
						}
					}
					// A head item still Running after the current injection finished is treated as
					// a controller failure: the collection becomes Interrupted before the
					// exception.
					SequenceQueueItemState state = wcfInstrument.GetSequenceQueue().Items[0].State;
					if (state == SequenceQueueItemState.Running)
					{
						InjectionsState = InjectionCollectionState.Interrupted;
						throw new SiiControlException(Resource.ERR_InstrumentControllerDown);
					}
					if (state != SequenceQueueItemState.Held)
					{
						throw new SiiControlNotAllowedException(message);
					}
				}
				else
				{
					throw new SiiControlNotAllowedException(message);
				}
			}
		}

		private void CheckCreated(string message)
		{
			if (m_InjectionCollectionState != InjectionCollectionState.Created)
			{
				throw new SiiControlNotAllowedException(message);
			}
		}

		private void CheckIdle(string message)
		{
			if (InjectionsState != InjectionCollectionState.Idle)
			{
				throw new SiiControlNotAllowedException(message);
			}
		}

		/// <summary>
		/// Reads System.HoldMode; a value of 1.0 means held, and a control-only method with one
		/// System.Continue step at the initial time of the ImmediateCommands stage is
		/// force-started. A missing value is only logged.
		/// </summary>
		private void UnholdInstrument(IWcfInstrument wcfInstrument)
		{
			double? numericPropertyValue = wcfInstrument.GetNumericPropertyValue("System.HoldMode");
			if (numericPropertyValue.HasValue)
			{
				if (numericPropertyValue.Value == 1.0)
				{
					s_Logger.Info("Instrument is on hold. Will send continue to get going ...");
					using (IInstrumentMethod instrumentMethod = m_CmSdk.GetItemFactory().CreateInstrumentMethod("SiiContinueMethod", m_SdkInstrument, InstrumentMethodScript.ScriptType.ControlOnly))
					{
						InstrumentMethodScript.IStep item = instrumentMethod.Script.ElementFactory.CreateStep("System.Continue");
						InstrumentMethodScript.ITimeStep item2 = instrumentMethod.Script.ElementFactory.CreateTimeStep(InstrumentMethodScript.MethodTime.Initial);
						item2.Steps.Add(item);
						instrumentMethod.Script.Stages.GetOrInsertStage("ImmediateCommands").TimeSteps.Add(item2);
						// The method is written to XML before its data item is deleted, and only
						// the XML text is sent.
						CmDataWriter cmDataWriter = new CmDataWriter();
						cmDataWriter.Target.WriteObject("Method", instrumentMethod.GetAdaptee().Method);
						((IDataItem)instrumentMethod).Delete();
						Util.InstrumentActionWithTakeControlRetries(delegate
						{
							wcfInstrument.ForceStartMethod(cmDataWriter.XmlDocument.InnerXml);
							return 0;
						}, wcfInstrument, m_Config.MaxRetryTakeControl);
						return;
					}
				}
			}
			else
			{
				s_Logger.Warn("Unable to check for instrument hold mode.");
			}
		}

		/// <summary>
		/// Polls until the queue is idle or WaitForAbortTimeout passes; a timeout is only logged,
		/// and the SleepAfterInstrumentQueueIdle pause follows in both cases.
		/// </summary>
		private void WaitForIdleQueueControl(IWcfInstrument wcfInstrument)
		{
			if (WaitWithTimeout(m_Config.WaitForAbortTimeout, () => wcfInstrument.GetSequenceQueue().State == QueueState.Idle))
			{
				s_Logger.WarnFormat("WaitForIdleQueueControl: Timout = {0} [s] reached.", m_Config.WaitForAbortTimeout);
			}
			Thread.Sleep(m_Config.SleepAfterInstrumentQueueIdle);
		}

		private void RemoveAllQueueControlItems()
		{
			RemoveAllQueueControlItems(m_Config.MaxRetryCleanInstrumentQueue);
		}

		/// <summary>
		/// Clears the transient sequence, then removes the head item once for each item counted.
		/// Any failure sleeps and restarts the whole attempt with one retry fewer; at zero it
		/// throws. Example: a retry count of 2 allows three attempts.
		/// </summary>
		private void RemoveAllQueueControlItems(int retry)
		{
			try
			{
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.SetTransientSequence(new SerializedSequence((byte[])null)), wcfInstrument, m_Config.MaxRetryTakeControl);
				SequenceQueue sequenceQueue = wcfInstrument.GetSequenceQueue();
				string eTag = sequenceQueue.ETag;
				int count = sequenceQueue.Items.Count;
				for (int i = 0; i < count; i++)
				{
					// Each removal passes the last known ETag and then reads the new one, because
					// removing an item changes the queue's ETag.
					Util.InstrumentActionWithTakeControlRetries(delegate
					{
						wcfInstrument.RemoveSequenceQueueItemAt(0, eTag);
						eTag = wcfInstrument.GetSequenceQueue().ETag;
						return 0;
					}, wcfInstrument, m_Config.MaxRetryTakeControl);
				}
			}
			catch (Exception ex)
			{
				s_Logger.Fatal(ex);
				if (retry > 0)
				{
					s_Logger.FatalFormat("Retyring to remove all queue items ({0})", retry);
					Thread.Sleep(m_Config.SleepCleanInstrumentQueue);
					RemoveAllQueueControlItems(--retry);
					return;
				}
				throw new SiiControlRuntimeException("Failed to clean the instrument queue.", ex);
			}
		}

		/// <summary>
		/// Removes every queue item whose url differs from the controlled sequence, walking from
		/// the last index down so that removals do not shift indexes still to be visited.
		/// </summary>
		private void EnsureSequenceQueueContent(IWcfInstrument wcfInstrument)
		{
			SequenceQueue sequenceQueue = wcfInstrument.GetSequenceQueue();
			int count = sequenceQueue.Items.Count;
			string eTag = sequenceQueue.ETag;
			for (int num = count - 1; num >= 0; num--)
			{
				if (sequenceQueue.Items[num].SequenceUrl != m_SdkSequenceUri)
				{
					// The index is copied so the delegate captures this iteration's value.
					int index = num;
					Util.InstrumentActionWithTakeControlRetries(delegate
					{
						wcfInstrument.RemoveSequenceQueueItemAt(index, eTag);
						eTag = wcfInstrument.GetSequenceQueue().ETag;
						return 0;
					}, wcfInstrument, m_Config.MaxRetryTakeControl);
				}
			}
		}

		/// <summary>
		/// Changes the status under m_InjectionLock and posts the event after releasing it. Leaving
		/// Started for anything but Interrupted or Ready first passes through Ready by a nested
		/// call, so listeners see Started, Ready, then the new status.
		/// </summary>
		private void UpdateInjectionStatus(Injection injection, SiiInjectionStatus newStatus, Uri instrumentUri = null)
		{
			bool changed = false;
			bool delayEvent = false;
			lock (m_InjectionLock)
			{
				if (instrumentUri != null)
				{
					injection.InstrumentInjectionUri = instrumentUri;
				}
				if (injection.Status != newStatus)
				{
					if (injection.Status == SiiInjectionStatus.Started && newStatus != SiiInjectionStatus.Interrupted && newStatus != SiiInjectionStatus.Ready)
					{
						UpdateInjectionStatus(injection, SiiInjectionStatus.Ready);
					}
					injection.Status = newStatus;
					s_Logger.DebugFormat("UpdateInjectionStatus: new status = {0}", newStatus);
					changed = true;
					// Finished goes through the delayed handler, which waits for the queue to
					// pause before listeners are told.
					delayEvent = injection.Status == SiiInjectionStatus.Finished;
				}
			}
			if (!changed)
			{
				return;
			}
			if (delayEvent)
			{
				m_EventSignalingQueue.Post(delegate
				{
					DoInjectionStatusChangedDelayed(injection, newStatus);
				});
			}
			else
			{
				m_EventSignalingQueue.Post(delegate
				{
					DoInjectionStatusChanged(injection, newStatus);
				});
			}
		}

		/// <summary>
		/// Returns true when the timeout elapsed and false when the check succeeded. A one-shot
		/// timer (period -1 ms) flips the flag; the check runs every 250 ms. Example: a 1 s timeout
		/// with a check that never succeeds returns true after about four sleeps.
		/// </summary>
		private static bool WaitWithTimeout(TimeSpan dueTime, Func<bool> check)
		{
			bool keepTyring = true;
			using (new Timer(delegate
			{
				keepTyring = false;
			}, null, dueTime, new TimeSpan(0, 0, 0, 0, -1)))
			{
				while (!check.Invoke())
				{
					Thread.Sleep(250);
					if (!keepTyring)
					{
						break;
					}
				}
			}
			return !keepTyring;
		}

		/// <summary>
		/// The state check runs before the name check, so a wrong state is reported even for an
		/// empty name.
		/// </summary>
		private void CheckReplaceAndCacheMethod(string methodName, IWcfInstrument wcfInstrument)
		{
			CheckInitializedOrInjectionIsfinished(Resource.ERR_ReplaceMethodWrongState, wcfInstrument);
			if (string.IsNullOrEmpty(methodName))
			{
				throw new ArgumentNullException("methodName");
			}
		}

		/// <summary>
		/// Deletes audit trails in the instrument home directory's "Audit Trails" folder whose last
		/// update started longer ago than AuditTrailLifeTime, inside one new transaction with no
		/// time limit. A Milliseconds component of -1 turns deletion off, and all errors are
		/// logged, not thrown.
		/// </summary>
		private void DeleteOldInstrumentAuditTrails()
		{
			try
			{
				if (m_SdkInstrument.TryGetPropertyValue("System.HomeDirectory", PropertyValueFormatOption.RawValue, out var value))
				{
					if (string.IsNullOrEmpty(value))
					{
						return;
					}
					value += "/Audit Trails";
					if (m_CmSdk.GetItemFactory().TryGetItem<IFolder>(new Uri(value), out var folder))
					{
						if (m_Config.AuditTrailLifeTime.Milliseconds == -1)
						{
							return;
						}
						using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
						{
							((IDataItem)folder).Reload();
							List<IAuditTrail> list = folder.Children.OfType<IAuditTrail>().ToList();
							foreach (IAuditTrail item in list)
							{
								if (DateTimeOffset.UtcNow - ((IDataItem)item).LastUpdate.StartTime > m_Config.AuditTrailLifeTime)
								{
									s_Logger.InfoFormat("Deleting instrument audit trail {0}", ((IDataItem)item).Name);
									((IDataItem)item).Delete();
									((IDisposable)item).Dispose();
								}
							}
							transactionScope.Complete();
						}
					}
					else
					{
						s_Logger.WarnFormat("Failed to get audit tails directory {0}", value);
					}
				}
				else
				{
					s_Logger.WarnFormat("Failed to get audittrail base path {0}.", value);
				}
			}
			catch (Exception ex)
			{
				s_Logger.Error("Failed to delete old instrument audit trails.");
				s_Logger.Error(ex);
			}
		}

		private void SetTransientInstrumentMethod(byte[] methodBytes, string methodName)
		{
			SetTransientMethod(InstrumentMethodKind.Standard, methodBytes, methodName);
		}

		/// <summary>
		/// A null result or null check results count as valid; invalid results have each item
		/// logged. Null bytes are sent to clear the emergency method.
		/// </summary>
		private SiiValidationResult SetTransientMethod(InstrumentMethodKind type, byte[] methodBytes, string methodName)
		{
			s_Logger.Info($"Sending instrment method {methodName} ({type}).");
			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
			SetTransientInstrumentMethodResult siiResult = Util.InstrumentActionWithTakeControlRetries(() => wcfInstrument.SetTransientInstrumentMethod(new SerializedInstrumentMethod(type, methodBytes)), wcfInstrument, m_Config.MaxRetryTakeControl);
			SiiValidationResult siiValidationResult;
			if (siiResult != null && siiResult.CheckResults != null)
			{
				siiValidationResult = new SiiValidationResult(new Sdk.Instruments.ReadyCheckResults(siiResult.CheckResults));
			}
			else
			{
				siiValidationResult = new SiiValidationResult();
				siiValidationResult.IsValid = true;
			}
			if (!siiValidationResult.IsValid)
			{
				s_Logger.Info("The instrument method is not valid");
				foreach (IReadyCheckResultItem item in siiValidationResult.Items)
				{
					s_Logger.Info($"{item.Level}: {item.DeviceName}; {item.Message}");
				}
			}
			return siiValidationResult;
		}

		/// <summary>
		/// Sends the method only when the cache item is not yet synced, then marks it synced.
		/// </summary>
		private void SynchronizeInstrumentMethod(MethodCacheItem methodCacheItem)
		{
			if (methodCacheItem.State != CacheItemState.SyncedWithCm)
			{
				SetTransientInstrumentMethod(methodCacheItem.MethodBytes, methodCacheItem.SdkMethodName);
				methodCacheItem.SetSynchronized();
			}
		}

		/// <summary>
		/// Runs an entry point with the log context pushed. Controller faults and communication
		/// errors are logged and rethrown as SiiControlRuntimeException; other exceptions are
		/// logged and rethrown unchanged. The catch order matters because FaultException derives
		/// from CommunicationException.
		/// </summary>
		private T GuardedFunc<T>(Func<T> func)
		{
			try
			{
				Util.PushLog4NetContext(m_Config);
				return func();
			}
			catch (FaultException<InstrumentServerFault> ex)
			{
				s_Logger.Fatal("Call from instrument controller returned with an exception.");
				s_Logger.Fatal(ex);
				s_Logger.Fatal(ex.StackTrace);
				SiiControlRuntimeException siiException = new SiiControlRuntimeException(ex.Message);
				s_Logger.Fatal(siiException);
				throw siiException;
			}
			catch (FaultException<ControlMissingFault> ex)
			{
				s_Logger.Fatal("Control over the instrument controller has been stolen.");
				s_Logger.Fatal(ex);
				s_Logger.Fatal(ex.StackTrace);
				SiiControlRuntimeException siiException = new SiiControlRuntimeException(ex.Message);
				s_Logger.Fatal(siiException);
				throw siiException;
			}
			catch (FaultException ex)
			{
				s_Logger.Fatal("Unhandled exception from instrument controller?");
				s_Logger.Fatal(ex);
				s_Logger.Fatal(ex.StackTrace);
				SiiControlRuntimeException siiException = new SiiControlRuntimeException(ex.Message);
				s_Logger.Fatal(siiException);
				throw siiException;
			}
			catch (CommunicationException ex)
			{
				s_Logger.Fatal(ex);
				s_Logger.Fatal(ex.StackTrace);
				SiiControlRuntimeException siiException = new SiiControlRuntimeException("The connection to the instrument controller has been lost", ex);
				s_Logger.Fatal(siiException);
				throw siiException;
			}
			catch (Exception ex)
			{
				s_Logger.Fatal(ex);
				throw;
			}
			finally
			{
				Util.PopLog4NetContext();
			}
		}

		/// <summary>
		/// Ignored unless the collection is Running. Preparing is matched against idle injections
		/// in the list; other statuses are matched against the current injection. Any exception
		/// aborts the run.
		/// </summary>
		private void OnInjectionStateChanged(CallbackArguments injectionArg, SiiInjectionStatus newStatus)
		{
			Util.SetLog4NetThreadContext(m_Config);
			try
			{
				if (m_InjectionCollectionState != InjectionCollectionState.Running)
				{
					return;
				}
				s_Logger.DebugFormat("OnInjectionStateChanged: {0}, {1}", injectionArg, newStatus);
				switch (newStatus)
				{
				case SiiInjectionStatus.Preparing:
					CheckAndUpdateToPreparingState(injectionArg);
					break;
				case SiiInjectionStatus.Started:
					CheckAndUpdateInjectionState(injectionArg, newStatus);
					break;
				case SiiInjectionStatus.InjectStagePaused:
					CheckAndUpdateInjectionState(injectionArg, (!m_HoldInjectStage) ? SiiInjectionStatus.Injecting : newStatus);
					break;
				case SiiInjectionStatus.Running:
					CheckAndUpdateInjectionState(injectionArg, newStatus);
					break;
				case SiiInjectionStatus.Finished:
					// The list becomes writable on Finished, so the caller can add injections
					// before the next StartInjection.
					m_InjectionList.IsReadOnly = false;
					CheckAndUpdateInjectionState(injectionArg, newStatus);
					break;
				case SiiInjectionStatus.Interrupted:
					// An interruption ends the run, so the current injection is cleared and the
					// polling threads stop requesting data.
					InjectionsState = InjectionCollectionState.Interrupted;
					CheckAndUpdateInjectionState(injectionArg, newStatus);
					lock (m_InjectionLock)
					{
						m_CurrentInjection = null;
					}
					break;
				default:
					s_Logger.InfoFormat("OnInjectionStateChanged: Status change to {0} not decoded. Injection {1}", newStatus, injectionArg);
					break;
				}
			}
			catch (Exception ex)
			{
				s_Logger.Fatal(ex);
				Abort();
			}
		}

		/// <summary>
		/// Passes only in Created or Running.
		/// </summary>
		private void CheckHasBeenInitialized(string exceptionMessage)
		{
			if (m_InjectionCollectionState != InjectionCollectionState.Created && m_InjectionCollectionState != InjectionCollectionState.Running)
			{
				throw new SiiControlNotAllowedException(exceptionMessage);
			}
		}

		/// <summary>
		/// A replicate id that differs from the current injection aborts the run. Only Started
		/// carries the instrument injection URI, which the polling threads and signal callbacks use
		/// afterwards.
		/// </summary>
		private void CheckAndUpdateInjectionState(CallbackArguments injectionArg, SiiInjectionStatus newStatus)
		{
			if (!m_CurrentInjection.Id.Equals(injectionArg.ReplicateId, StringComparison.InvariantCulture))
			{
				string text = $"Mismatching injection detected for state change to {newStatus}. Expected = {m_CurrentInjection.Id}; Found = {injectionArg}";
				s_Logger.Fatal(text);
				Abort();
				return;
			}
			if (newStatus == SiiInjectionStatus.Started)
			{
				UpdateInjectionStatus(m_CurrentInjection, newStatus, injectionArg.InjectionUri);
			}
			else
			{
				UpdateInjectionStatus(m_CurrentInjection, newStatus);
			}
		}

		/// <summary>
		/// Looks for an Idle injection with the callback's replicate id; none found aborts the run.
		/// </summary>
		private void CheckAndUpdateToPreparingState(CallbackArguments injectionArg)
		{
			if (!(m_InjectionList.FirstOrDefault((ISiiInjection item) => item.Id.Equals(injectionArg.ReplicateId, StringComparison.InvariantCulture) && item.Status == SiiInjectionStatus.Idle) is Injection injection))
			{
				string text = $"Injection {injectionArg} not found in SII injection collection";
				s_Logger.Fatal(text);
				Abort();
				return;
			}
			UpdateInjectionStatus(injection, SiiInjectionStatus.Preparing);
		}

		/// <summary>
		/// Registers a 2D channel with a null start time once its recording starts for the current
		/// injection, so the next poll requests it from the beginning.
		/// </summary>
		private void OnSignalRecordingStarted(CallbackArguments injectionArg, string signal)
		{
			Util.SetLog4NetThreadContext(m_Config);
			try
			{
				if (m_InjectionCollectionState != InjectionCollectionState.Running)
				{
					string text = $"Signal recording {signal} not started - status {m_InjectionCollectionState}.";
					s_Logger.Info(text);
					return;
				}
				if (!m_CurrentInjection.InstrumentInjectionUri.Equals(injectionArg.InjectionUri))
				{
					string text2 = $"Mismatching injection detected for started signal {signal} recording. Expected = {m_CurrentInjection.Id}; Found = {injectionArg}";
					s_Logger.Error(text2);
					return;
				}
				string text3 = $"Signal {signal} recording started.";
				s_Logger.Debug(text3);
				lock (m_SignalLockObject)
				{
					m_LastSignalTime[signal] = null;
				}
				text3 = $"m_LastSignalTime count {m_LastSignalTime.Count}";
				s_SignalLogger.Debug(text3);
			}
			catch (Exception ex)
			{
				s_Logger.Fatal(ex);
				Abort();
			}
		}

		/// <summary>
		/// Registers a 3D channel with fresh progress only when it is a 3D channel in the
		/// instrument's symbol tree; other names are only logged.
		/// </summary>
		private void OnSignal3DRecordingStarted(CallbackArguments injectionArg, string signal)
		{
			Util.SetLog4NetThreadContext(m_Config);
			try
			{
				if (m_InjectionCollectionState != InjectionCollectionState.Running)
				{
					string text = $"3D Signal recording {signal} not started - status {m_InjectionCollectionState}.";
					s_Logger.Info(text);
					return;
				}
				if (!m_CurrentInjection.InstrumentInjectionUri.Equals(injectionArg.InjectionUri))
				{
					string text2 = $"Mismatching injection detected for started 3D signal {signal} recording. Expected = {m_CurrentInjection.Id}; Found = {injectionArg}";
					s_Logger.Error(text2);
					return;
				}
				bool flag = false;
				if (m_SdkInstrument != null && m_SdkInstrument.RootSymbol != null)
				{
					foreach (IChannel channel in Parser.GetChannels(m_SdkInstrument.RootSymbol))
					{
						if (signal == ((ISymbol)channel).Name && channel.Is3DChannel)
						{
							flag = true;
						}
					}
				}
				if (flag)
				{
					string text3 = $"3D Signal {signal} recording started.";
					s_Logger.Debug(text3);
					lock (m_SignalLockObject)
					{
						m_Last3DSpectrum[signal] = new LastPackageInfo();
					}
					text3 = $"m_Last3DSpectrum count {m_Last3DSpectrum.Count}";
					s_SignalLogger.Debug(text3);
				}
				else
				{
					string message = $"3D Signal {signal} is no regular 3D Channel.";
					s_Logger.Debug(message);
				}
			}
			catch (Exception ex)
			{
				s_Logger.Fatal(ex);
				Abort();
			}
		}

		/// <summary>
		/// Running notices are accepted only for an operation this object started. Finished notices
		/// are accepted only in the matching Running state, and then two state changes follow, so
		/// listeners receive the Finished state and then the resting state: Idle after standby or
		/// shutdown, Created after startup.
		/// </summary>
		private void OnSmartXStatusChanged(InjectionCollectionState state)
		{
			switch (state)
			{
			case InjectionCollectionState.SmartStartupRunning:
				if (m_SmartStartupRequestRunning)
				{
					m_SmartStartupRequestRunning = false;
					InjectionsState = state;
				}
				break;
			case InjectionCollectionState.SmartStandbyRunning:
				if (m_SmartStandbyRequestRunning)
				{
					m_SmartStandbyRequestRunning = false;
					InjectionsState = state;
				}
				break;
			case InjectionCollectionState.SmartShutdownRunning:
				if (m_SmartShutdownRequestRunning)
				{
					m_SmartShutdownRequestRunning = false;
					InjectionsState = state;
				}
				break;
			case InjectionCollectionState.SmartShutdownFinished:
				if (InjectionsState == InjectionCollectionState.SmartShutdownRunning)
				{
					InjectionsState = state;
					InjectionsState = InjectionCollectionState.Idle;
				}
				break;
			case InjectionCollectionState.SmartStandbyFinished:
				if (InjectionsState == InjectionCollectionState.SmartStandbyRunning)
				{
					InjectionsState = state;
					InjectionsState = InjectionCollectionState.Idle;
				}
				break;
			case InjectionCollectionState.SmartStartupFinished:
				if (InjectionsState == InjectionCollectionState.SmartStartupRunning)
				{
					InjectionsState = state;
					InjectionsState = InjectionCollectionState.Created;
				}
				break;
			}
		}

		/// <summary>
		/// The state before the first DiagnosticRunning notice is saved, and repeated Running
		/// notices do not overwrite it. DiagnosticFinished restores that saved state, but only when
		/// the diagnostic is ready to finish and the collection is still DiagnosticRunning.
		/// </summary>
		private void OnDiagnosticStateChanged(DiagnosticProperties properties, InjectionCollectionState state)
		{
			m_Diagnostic.Update(properties);
			switch (state)
			{
			case InjectionCollectionState.DiagnosticRunning:
				if (InjectionsState != InjectionCollectionState.DiagnosticRunning)
				{
					m_Diagnostic.StateBeforeStarting = InjectionsState;
				}
				InjectionsState = state;
				m_EventSignalingQueue.Post(delegate
				{
					m_Diagnostic.RaiseDiagnosticStarted();
				});
				break;
			case InjectionCollectionState.DiagnosticFinished:
				if (m_Diagnostic.ReadyToFinish() && InjectionsState == InjectionCollectionState.DiagnosticRunning)
				{
					m_EventSignalingQueue.Post(delegate
					{
						m_Diagnostic.RaiseDiagnosticFinished();
					});
					InjectionsState = state;
					InjectionsState = m_Diagnostic.StateBeforeStarting;
				}
				break;
			}
		}

		/// <summary>
		/// Copies the current injection URI under the lock, polls with it outside the lock, then
		/// sleeps Signal2DReadCycleTime; the loop ends after Dispose clears the flag.
		/// </summary>
		private void Signal2DWorker()
		{
			Util.SetLog4NetThreadContext(m_Config);
			while (m_SignalRequestRunning)
			{
				Uri currentInjection = null;
				lock (m_InjectionLock)
				{
					if (m_CurrentInjection != null && m_CurrentInjection.InstrumentInjectionUri != null)
					{
						currentInjection = m_CurrentInjection.InstrumentInjectionUri;
					}
				}
				GetAndProcess2DData(currentInjection);
				Thread.Sleep((int)m_Config.Signal2DReadCycleTime.TotalMilliseconds);
			}
		}

		/// <summary>
		/// Returns at once without a connection, an injection URI or a handler. Builds one request
		/// per registered channel under the lock, makes a single remote call outside it, then
		/// updates each channel's progress. A faulted channel disconnects the instrument; other
		/// errors are logged and rethrown only in unit-test mode.
		/// </summary>
		internal void GetAndProcess2DData(Uri currentInjection, bool runInUnitTest = false)
		{
			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
			if (wcfInstrument == null || currentInjection == null || this.Signal2DReceived == null)
			{
				return;
			}
			try
			{
				List<SingleSignalRequest> list = new List<SingleSignalRequest>();
				lock (m_SignalLockObject)
				{
					string text = $"create SingleSignalRequest count {m_LastSignalTime.Count}";
					s_SignalLogger.Debug(text);
					foreach (KeyValuePair<string, double?> lastSignalTime in m_LastSignalTime)
					{
						text = $"SingleSignalRequest signal: {lastSignalTime.Key}, injection id: {currentInjection}, startTime:{(lastSignalTime.Value.HasValue ? lastSignalTime.Value.ToString() : "null")}";
						s_SignalLogger.Debug(text);
						list.Add(new SingleSignalRequest(lastSignalTime.Key, currentInjection, lastSignalTime.Value, null));
					}
				}
				SignalsData signalData = wcfInstrument.GetSignalData(new SignalRequests(list));
				Dictionary<string, ISiiSignal2DDataPackage> dictionary = new Dictionary<string, ISiiSignal2DDataPackage>();
				foreach (SingleSignalData signal in signalData.Signals)
				{
					if (signal == null)
					{
						continue;
					}
					Signal2DDataPackage signal2DDataPackage = new Signal2DDataPackage();
					double? lastUpdateTime = null;
					lock (m_SignalLockObject)
					{
						if (m_LastSignalTime.ContainsKey(signal.ChannelName))
						{
							lastUpdateTime = m_LastSignalTime[signal.ChannelName];
						}
						// Initialize updates lastUpdateTime by ref, and the new value is stored so
						// the next request starts after it; a finished signal drops its channel
						// instead.
						signal2DDataPackage.Initialize(signal, ref lastUpdateTime);
						if (signal.State == SignalState.Finished)
						{
							string text2 = $"signal.State finished, it will be removed {signal.ChannelName}";
							s_SignalLogger.Debug(text2);
							m_LastSignalTime.Remove(signal.ChannelName);
						}
						else if (lastUpdateTime.HasValue)
						{
							m_LastSignalTime[signal.ChannelName] = lastUpdateTime;
						}
					}
					// A package is delivered when it has points, or when the signal finished with
					// none, so listeners still learn of the end.
					if (signal2DDataPackage.DataPointCount > 0 || signal.State == SignalState.Finished)
					{
						dictionary[signal.ChannelName] = signal2DDataPackage;
					}
				}
				if (dictionary.Count > 0)
				{
					this.Signal2DReceived(dictionary);
				}
			}
			catch (CommunicationObjectFaultedException ex)
			{
				s_Logger.Error(ex);
				s_Logger.Error("Lost connection to instrument");
				InstrumentControllerConnection.Disconnect(m_SdkInstrument);
			}
			catch (Exception ex2)
			{
				s_Logger.Fatal(ex2);
				if (runInUnitTest)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Same loop as Signal2DWorker, using Signal3DReadCycleTime.
		/// </summary>
		private void Signal3DWorker()
		{
			Util.SetLog4NetThreadContext(m_Config);
			LogManager.GetLogger("Brimerel.Torrerix.SiiSignal3DDataPackage");
			while (m_SpectraRequestRunning)
			{
				Uri currentInjection = null;
				lock (m_InjectionLock)
				{
					if (m_CurrentInjection != null && m_CurrentInjection.InstrumentInjectionUri != null)
					{
						currentInjection = m_CurrentInjection.InstrumentInjectionUri;
					}
				}
				GetAndProcess3DData(currentInjection);
				Thread.Sleep((int)m_Config.Signal3DReadCycleTime.TotalMilliseconds);
			}
		}

		/// <summary>
		/// Builds one request per registered 3D channel, starting at its stored index (0 when
		/// unset) and capped at MaxSpectraCount, then makes one remote call per channel. Packages
		/// are grouped by channel, and the event is raised only if at least one package was
		/// produced.
		/// </summary>
		internal void GetAndProcess3DData(Uri currentInjection, bool runInUnitTest = false)
		{
			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
			if (wcfInstrument == null || currentInjection == null || this.Signal3DReceived == null)
			{
				return;
			}
			try
			{
				List<NativeSpectraRequest> list = new List<NativeSpectraRequest>();
				lock (m_SignalLockObject)
				{
					string text = $"create NativeSpectralRequest count {m_Last3DSpectrum.Count}";
					s_SignalLogger.Debug(text);
					foreach (KeyValuePair<string, LastPackageInfo> item in m_Last3DSpectrum)
					{
						text = $"NativeSpectralRequest signal: {item.Key}, injection id: {currentInjection}, startTime:{item.Value.Index}";
						s_SignalLogger.Debug(text);
						int value = 0;
						if (item.Value.Index.HasValue)
						{
							value = item.Value.Index.Value;
						}
						list.Add(new NativeSpectraRequest(item.Key, currentInjection, value, m_Config.MaxSpectraCount));
					}
				}
				Dictionary<string, List<ISiiSignal3DDataPackage>> dictionary = new Dictionary<string, List<ISiiSignal3DDataPackage>>();
				bool flag = false;
				foreach (NativeSpectraRequest item2 in list)
				{
					NativeSpectralFieldData spectralFieldData = wcfInstrument.GetSpectralFieldData(item2);
					if (spectralFieldData == null || spectralFieldData.SpectralFieldData == null)
					{
						continue;
					}
					foreach (SingleSpectralFieldData item3 in spectralFieldData.SpectralFieldData)
					{
						if (item3.RawSpectra.Count > 0)
						{
							if (!dictionary.ContainsKey(item2.ChannelName))
							{
								dictionary[item2.ChannelName] = new List<ISiiSignal3DDataPackage>();
							}
							SiiSignalState siiSignalState = (SiiSignalState)item3.State;
							if (siiSignalState == SiiSignalState.Finished)
							{
								// A Finished batch that does not reach the total is reported as
								// InAcquisition so polling continues. Example: first 0, count 50,
								// total 120 gives 50 < 120, so the state is InAcquisition and the
								// next index is 50.
								if (item3.FirstSpectrumIndex + item3.RawSpectra.Count < item3.TotalSpectraCount)
								{
									s_SignalLogger.Debug($" first {item3.FirstSpectrumIndex} count{item3.RawSpectra.Count}  amount{item3.TotalSpectraCount}");
									siiSignalState = SiiSignalState.InAcquisition;
								}
								else
								{
									m_Last3DSpectrum.Remove(item2.ChannelName);
								}
							}
							for (int i = 0; i < item3.RawSpectra.Count; i++)
							{
								Signal3DDataPackage item4 = new Signal3DDataPackage(item3, i, siiSignalState);
								dictionary[item2.ChannelName].Add(item4);
								// The retention time of each spectrum is stored while acquisition
								// continues, so the last value is available for a later empty
								// Finished batch.
								if (siiSignalState != SiiSignalState.Finished)
								{
									m_Last3DSpectrum[item2.ChannelName].RetentionTime = item3.RawSpectra[i].RetentionTime;
								}
								flag = true;
							}
							if (item2.StartIndex != item3.FirstSpectrumIndex)
							{
								s_SignalLogger.Error($"{item2.ChannelName}: Requested index:{item2} Received index:{item3.FirstSpectrumIndex}");
							}
							// The index is advanced only while the channel is still registered; a
							// fully finished channel has already been removed.
							if (m_Last3DSpectrum.ContainsKey(item2.ChannelName))
							{
								m_Last3DSpectrum[item2.ChannelName].Index = item3.FirstSpectrumIndex + item3.RawSpectra.Count;
							}
						}
						// An empty Finished batch yields one closing package with the last
						// retention time, replaces any packages for the channel, and removes the
						// channel.
						if (item3.RawSpectra.Count == 0 && item3.State == SignalState.Finished)
						{
							Signal3DDataPackage item5 = new Signal3DDataPackage(item3, m_Last3DSpectrum[item2.ChannelName].RetentionTime);
							dictionary[item2.ChannelName] = new List<ISiiSignal3DDataPackage>();
							dictionary[item2.ChannelName].Add(item5);
							m_Last3DSpectrum.Remove(item2.ChannelName);
							flag = true;
						}
					}
				}
				if (flag)
				{
					this.Signal3DReceived(dictionary);
				}
			}
			catch (CommunicationObjectFaultedException ex)
			{
				s_Logger.Error(ex);
				s_Logger.Error("Lost connection to instrument");
				InstrumentControllerConnection.Disconnect(m_SdkInstrument);
			}
			catch (Exception ex2)
			{
				s_Logger.Fatal(ex2);
				if (runInUnitTest)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Waits up to WaitForQueuePausedTimeout for the queue head to be held or null before
		/// listeners hear of the Finished status, which is the queue state
		/// CheckInitializedOrInjectionIsfinished needs for the next StartInjection. A timeout is
		/// only logged.
		/// </summary>
		private void DoInjectionStatusChangedDelayed(ISiiInjection injection, SiiInjectionStatus newStatus)
		{
			IWcfInstrument wcfIntrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
			if (WaitWithTimeout(m_Config.WaitForQueuePausedTimeout, delegate
			{
				SequenceQueueItem sequenceQueueItem = wcfIntrument.GetSequenceQueue().Items[0];
				return sequenceQueueItem == null || sequenceQueueItem.State == SequenceQueueItemState.Held;
			}))
			{
				s_Logger.WarnFormat("InjectionStatusChangedDelayed: Timout = {0} [s] reached.", m_Config.WaitForQueuePausedTimeout);
			}
			InjectionStatusChangedHandler injectionStatusChanged = this.InjectionStatusChanged;
			if (injectionStatusChanged != null)
			{
				s_Logger.InfoFormat("DoInjectionStatusChangedDelayed: {0}, {1}", injection.Id, newStatus);
				injectionStatusChanged(injection, newStatus);
			}
		}

		private void DoInjectionStatusChanged(ISiiInjection injection, SiiInjectionStatus newStatus)
		{
			// The handler is copied to a local, so an unsubscribe between the null check and the
			// call cannot leave it null.
			InjectionStatusChangedHandler injectionStatusChanged = this.InjectionStatusChanged;
			if (injectionStatusChanged != null)
			{
				s_Logger.InfoFormat("DoInjectionStatusChanged: {0}, {1}", injection.Id, newStatus);
				injectionStatusChanged(injection, newStatus);
			}
		}

		private void DoInjectionsStatusChanged(InjectionCollectionState newState)
		{
			InjectionCollectionStateHandler injectionsStatusChanged = this.InjectionsStatusChanged;
			if (injectionsStatusChanged != null)
			{
				s_Logger.InfoFormat("DoInjectionsStatusChanged: {0}", newState);
				injectionsStatusChanged(newState);
			}
		}

		/// <summary>
		/// Stops each polling thread by clearing its flag and joining with WaitThreadJoinTimeout;
		/// if the join fails, Thread.Abort is tried and the result is logged. The event queue is
		/// disposed last, and later calls skip all of this.
		/// </summary>
		public void Dispose()
		{
			if (!m_Disposed)
			{
				m_SignalRequestRunning = false;
				if (m_SignalRequestThread != null)
				{
					if (!m_SignalRequestThread.Join(m_Config.WaitThreadJoinTimeout))
					{
						m_SignalRequestThread.Abort();
						if (!m_SignalRequestThread.Join(m_Config.WaitThreadJoinTimeout))
						{
							s_Logger.Error($"Thread {m_SignalRequestThread.Name} didn't stop");
						}
						else
						{
							s_Logger.Error($"Thread {m_SignalRequestThread.Name} stopped after killing");
						}
					}
					else
					{
						s_Logger.Info($"Thread {m_SignalRequestThread.Name} stopped");
					}
					m_SignalRequestThread = null;
				}
				m_SpectraRequestRunning = false;
				if (m_SpectraRequestThread != null)
				{
					if (!m_SpectraRequestThread.Join(m_Config.WaitThreadJoinTimeout))
					{
						m_SpectraRequestThread.Abort();
						if (!m_SpectraRequestThread.Join(m_Config.WaitThreadJoinTimeout))
						{
							s_Logger.Error($"Thread {m_SpectraRequestThread.Name} didn't stop");
						}
						else
						{
							s_Logger.Error($"Thread {m_SpectraRequestThread.Name} stopped after killing");
						}
					}
					else
					{
						s_Logger.Info($"Thread {m_SpectraRequestThread.Name} stopped");
					}
					m_SpectraRequestThread = null;
				}
				m_Disposed = true;
				m_EventSignalingQueue.Dispose();
			}
			GC.SuppressFinalize(this);
		}
	}
}
