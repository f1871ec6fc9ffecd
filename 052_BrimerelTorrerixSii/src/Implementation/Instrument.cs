/*
 * Wraps one SDK instrument and manages its lifetime: it connects the instrument, subscribes to its
 * events over a control channel, keeps the link alive and disconnects it. The constructor picks
 * the instrument whose host and URI match the configuration, builds the injection control and
 * starts a background thread. That thread polls the online audit trail and raises
 * AuditTrailMessagesReceived with new messages. The first Connect also starts a keep-alive thread,
 * which probes both channels and reconnects through Disconnect and Connect(true) when a probe
 * fails. Dispose stops both threads, disconnects and releases the scope manager reference, and a
 * static lock serialises Disconnect across all instances.
 */
using Mivotor.Torrerix.Discovery.Interfaces.Addressing;
using Mivotor.Torrerix.ErrorReporting.Client;
using Mivotor.Torrerix.Instruments.Server;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.InstrumentServerInterfaces.Addressing;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.InstrumentTypes;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;
using Brimerel.Torrerix.Sii.Utilities;
using InstrumentFeature = Mivotor.Torrerix.Instruments.Client.InstrumentFeature;

namespace Brimerel.Torrerix.Sii.Implementation
{
	internal class Instrument : ISiiInstrument, IDisposable
	{
		#region Constructor

		/// <summary>
		/// Config and dependencies are assigned before the try block, so Dispose in the catch can
		/// read m_Config and the scope manager even when a later step fails; the failure is then
		/// rethrown to the caller.
		/// </summary>
		internal Instrument(IDependencies dependencies, SiiConfiguration config)
		{
			m_Dependencies = dependencies;
			m_SdkScopeManager = dependencies.GetSdkScopeManager();
			m_CmSdk = dependencies.GetCmSdkProxy();
			m_Config = config;
			try
			{
				Util.PushLog4NetContext(m_Config);
				// Paired with RemoveReference in the finally block of Dispose, which also runs
				// from the catch below, so a failed construction still releases this registration.
				m_SdkScopeManager.AddReference(this);

				// GetCurrentInstrument throws SiiControlException when no instrument matches the
				// configured URI, which aborts construction through the catch block.
				IList<IInstrument> instrumentList = GetInstrumentList().ToList();
				m_SdkInstrument = GetCurrentInstrument(instrumentList);

				m_SampleControl = new InjectionControl(m_Dependencies, m_SdkInstrument, m_Config);
				// Before any message id is known, the audit poller asks for messages from this
				// moment onward.
				m_InstantiationTime = DateTime.Now;
				m_LastAuditMessageId = String.Empty;
				m_CloseKeepAliveThread = new ManualResetEvent(false);

				//setup event polling thread
				m_AuditMessageRequestRunning = true;
				m_AuditMessageRequestThread = new Thread(AuditMessageWorker);
				m_AuditMessageRequestThread.IsBackground = true;
				m_AuditMessageRequestThread.Name = String.Format("PollAuditMessageQueue for {0}", config.InstrumentName);
				m_AuditMessageRequestThread.Start();
			}
			catch (Exception e)
			{
				s_Logger.Fatal(e);
				try
				{
					// Dispose checks the thread, injection control and reset event for null,
					// because construction may stop before they are assigned.
					Dispose();
				}
				catch (Exception e2)
				{
					s_Logger.Fatal("Failed to dispose after initialization error");
					s_Logger.Fatal(e2);
				}
				throw;
			}
			finally
			{
				Util.PopLog4NetContext();
			}
		}

		#endregion Constructor

		#region IDisposable Implementation

		public void Dispose()
		{
			try
			{
				// A repeated call skips the shutdown, but GC.SuppressFinalize and RemoveReference
				// in the finally block still run every time.
				if (!m_Disposed)
				{
					m_Disposed = true;
					m_AuditMessageRequestRunning = false;
					if (null != m_AuditMessageRequestThread)
					{
						// The poller reads its flag only between sleeps of MessageReadCycleTime,
						// so the join can wait up to a full cycle; after a timeout the thread is
						// aborted and joined once more, and either outcome is logged.
						if (!m_AuditMessageRequestThread.Join(m_Config.WaitThreadJoinTimeout))
						{
							m_AuditMessageRequestThread.Abort();
							if (!m_AuditMessageRequestThread.Join(m_Config.WaitThreadJoinTimeout))
								s_Logger.Error(String.Format("Thread {0} didn't stop", m_AuditMessageRequestThread.Name));
							else
								s_Logger.Error(String.Format("Thread {0} stopped after killing", m_AuditMessageRequestThread.Name));
						}
						else
						{
							s_Logger.Info(String.Format("Thread {0} stopped", m_AuditMessageRequestThread.Name));
						}
						m_AuditMessageRequestThread = null;
					}

					// The field is typed as the interface, so the cast is needed to reach Dispose
					// on the concrete InjectionControl.
					var sampleControl = m_SampleControl as InjectionControl;
					sampleControl?.Dispose();

					// Setting the event makes the keep-alive thread's WaitOne return true, which
					// ends its loop.
					if (null != m_CloseKeepAliveThread)
						m_CloseKeepAliveThread.Set();

					Disconnect();
				}
				GC.SuppressFinalize(this);
			}
			catch (Exception e)
			{
				s_Logger.Fatal(e);
				throw;
			}
			finally
			{
				m_SdkScopeManager.RemoveReference(this);
			}
		}

		#endregion IDisposable Implementation

		#region Methods

		public override String ToString()
		{
			return String.Format("{0}: Instrument = {1}, Server = {2}", typeof(Instrument), m_Config.InstrumentName, m_Config.InstrumentServer);
		}

		public void Connect(Boolean isReconnect)
		{
			try
			{
				Util.PushLog4NetContext(m_Config);
				s_Logger.DebugFormat("Connect: Trying to connect {0}\\{1} using data vault {2}\\{3}.", m_Config.InstrumentServer, m_Config.InstrumentName, m_Config.DataVaultServer, m_Config.DataVault);
				if (null != m_SdkInstrument)
				{
					// The wait is bounded by ConnectTimeout and its result is ignored; success is
					// judged only by the Connection state checked next.
					m_SdkInstrument.BeginConnect(null, null).AsyncWaitHandle.WaitOne(m_Config.ConnectTimeout);
					if (m_SdkInstrument.Connection == Sdk.Interfaces.Instruments.Progress.Connected)
					{
						s_Logger.InfoFormat("Successfully connected to {0}", m_Config.InstrumentName);
					}
					else
					{
						s_Logger.ErrorFormat("Cannot connect to {0}", m_Config.InstrumentName);
						throw new SiiControlException(String.Format(Resource.ERR_ConnectToInstrumentFailed, m_Config.InstrumentName, m_Config.InstrumentServer, m_SdkInstrument.Error));
					}

					SubscribeToInstrumentCallback();

					// Reconnects from KeepAliveWorker pass true so that they don't start a second
					// keep-alive thread.
					if (!isReconnect)
					{
						Thread keepAliveThread = new Thread(KeepAliveWorker);
						keepAliveThread.IsBackground = true;
						keepAliveThread.Name = "SIIControlKeepAliveThread - " + m_Config.InstrumentName;
						keepAliveThread.Start();
					}

					try
					{
						// A failure to register with the controller connection is only logged;
						// Connect still completes.
						InstrumentControllerConnection.Add(m_SdkInstrument);
					}
					catch (Exception e)
					{
						s_Logger.Error(e);
					}
				}
				else
				{
					string errorMsg = String.Format(Resource.ERR_InstrumentNotFound, m_Config.InstrumentName, m_Config.InstrumentServer);
					throw new SiiControlException(errorMsg);
				}
			}
			catch (Exception e)
			{
				s_Logger.Fatal(e);
				throw;
			}
			finally
			{
				Util.PopLog4NetContext();
			}
		}

		public void Disconnect()
		{
			// The lock is static, so Disconnect calls from Dispose and from keep-alive reconnects
			// of any instance never overlap.
			lock (s_LockObject)
			{
				try
				{
					Util.PushLog4NetContext(m_Config);
					// Unsubscribing is attempted only while the controller connection reports the
					// instrument connected; a faulted channel is logged and the disconnect goes
					// on.
					if (InstrumentControllerConnection.IsConnected(m_SdkInstrument))
					{
						try
						{
							UnSubscribeFromInstrumentCallback();
						}
						catch (CommunicationObjectFaultedException)
						{
							s_Logger.Warn("UnSubscribeFromInstrumentCallback failed. But disconnecting anyhow.");
						}
					}
					if (null != m_SdkInstrument)
					{
						InstrumentControllerConnection.Remove(m_SdkInstrument);
						m_SdkInstrument.Disconnect();
					}
				}
				catch (CommunicationObjectFaultedException)
				{
					s_Logger.Warn("UnSubscribeFromInstrumentCallback failed. But disconnecting anyhow.");
				}
				finally
				{
					Util.PopLog4NetContext();
				}
			}
		}

		#endregion Methods

		#region Properties

		public ISiiInjectionControl InjectionControl => m_SampleControl;

		/// <summary>
		/// Requires a connected instrument with a root symbol and throws SiiControlException
		/// otherwise; returns a new list of the non-3D channels, which is empty if there are none.
		/// </summary>
		public List<ISiiChannel2DProperties> GetChannel2DProperties()
		{
			var listOfChannel2DProperties = new List<ISiiChannel2DProperties>();
			try
			{
				if (null != m_SdkInstrument && InstrumentControllerConnection.IsConnected(m_SdkInstrument) && null != m_SdkInstrument.RootSymbol)
				{
					foreach (IChannel channelDesc in m_SdkInstrument.RootSymbol.GetChannels())
					{
						if (channelDesc.Is3DChannel == false)
						{
							listOfChannel2DProperties.Add(new Channel2DProperties(channelDesc));
						}
					}
				}
				else
				{
					s_Logger.Error("Get ChannelDescription failed: No instrument connected");
					throw new SiiControlException(Resource.ERR_NoInstrumentConnected);
				}
			}
			catch (Exception e)
			{
				s_Logger.Fatal(e);
				throw;
			}
			return listOfChannel2DProperties;
		}

		/// <summary>
		/// Same checks as GetChannel2DProperties, but keeps only the channels flagged as 3D.
		/// </summary>
		public List<ISiiChannel3DProperties> GetChannel3DProperties()
		{
			var listOfChannel3DProperties = new List<ISiiChannel3DProperties>();
			try
			{
				if (null != m_SdkInstrument && InstrumentControllerConnection.IsConnected(m_SdkInstrument) && null != m_SdkInstrument.RootSymbol)
				{
					foreach (IChannel channelDesc in m_SdkInstrument.RootSymbol.GetChannels())
					{
						if (channelDesc.Is3DChannel == true)
						{
							listOfChannel3DProperties.Add(new Channel3DProperties(channelDesc));
						}
					}
				}
				else
				{
					s_Logger.Error("Get ChannelDescription failed: No instrument connected");
					throw new SiiControlException(Resource.ERR_NoInstrumentConnected);
				}
			}
			catch (Exception e)
			{
				s_Logger.Fatal(e);
				throw;
			}
			return listOfChannel3DProperties;
		}

		public IInstrument SdkInstrument => m_SdkInstrument;

		/// <summary>
		/// False whenever the SDK instrument isn't the concrete Sdk.Instruments.Instrument type,
		/// including when it is null.
		/// </summary>
		public bool SupportsSmartX => m_SdkInstrument is Sdk.Instruments.Instrument sdkInstrument && sdkInstrument.Adaptee.SupportsFeature(InstrumentFeature.SmartXSupport);

		public bool SupportsCompression => m_SdkInstrument is Sdk.Instruments.Instrument sdkInstrument && sdkInstrument.Adaptee.SupportsFeature(InstrumentFeature.CompressorSupport);

		public CertificateVersions CertificateVersions
			{
			get
			{
				// A concrete instrument reports Oct2010 if it supports the 2010 certificate
				// feature and Jul2008 otherwise; any other instrument type falls back to Oct2010.
				if (m_SdkInstrument is Sdk.Instruments.Instrument sdkInstrument)
				{
					return sdkInstrument.Adaptee.SupportsFeature(InstrumentFeature.Certificates2010Support)
						? CertificateVersions.Oct2010Certificates
						: CertificateVersions.Jul2008Certificates;
				}
				return CertificateVersions.Oct2010Certificates;
			}
	}

		#endregion Properties

		#region Implementation

		/// <summary>
		/// Every KeepAliveCycleTime, the worker probes the control channel (step 1) and then the
		/// controller connection's channel (step 2). Only a step-1 failure first disconnects the
		/// controller connection explicitly; then Disconnect, Connect(true) and a controller
		/// reconnect run. If reconnecting fails, the error is logged and the next cycle tries
		/// again.
		/// </summary>
		private void KeepAliveWorker()
		{
			Util.SetLog4NetThreadContext(m_Config);
			s_Logger.DebugFormat("Initialialize KeepAliveWorker for {0}", m_Config.InstrumentName);
			int step = 0;
			// WaitOne returns false on timeout, which triggers a probe, and true once Dispose sets
			// the event.
			while (!m_CloseKeepAliveThread.WaitOne(m_Config.KeepAliveCycleTime))
			{
				try
				{
					step = 1;
					m_WcfInstrumentDxControl.InterfaceVersion();
					step = 2;
					InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument).InterfaceVersion();
				}
				catch (Exception e)
				{
					s_Logger.Fatal(e);
					s_Logger.Error("Lost connection to instrument. Trying to reconnect ...");
					try
					{
						if (step == 1)
							InstrumentControllerConnection.Disconnect(m_SdkInstrument);
						Disconnect();
						Connect(true);
						try
						{
							InstrumentControllerConnection.Connect(m_SdkInstrument);
						}
						catch (Exception e2)
						{
							s_Logger.Error(e2);
						}
					}
					catch (Exception e2)
					{
						s_Logger.Fatal(e2);
						s_Logger.Error("Failed to reconnect.");
					}
				}
			}
			s_Logger.Debug("KeepAliveWorker ended.");
		}

		/// <summary>
		/// Polling is skipped while no handler is attached or no WCF channel exists, but the sleep
		/// still runs each cycle. Any message with the previous last id is dropped. Example: the
		/// last stored id is "B" and the reply is [B, C, D]; handlers get C and D, and "D" is
		/// stored.
		/// </summary>
		private void AuditMessageWorker()
		{
			while (m_AuditMessageRequestRunning)
			{
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
				if (null != AuditTrailMessagesReceived && null != wcfInstrument)
				{
					try
					{
						// create OnlineAuditTrailRequest object
						OnlineAuditTrailRequest auditTrailRequest;
						string lastMessageId;
						lock (m_AuditMessageLockObject)
						{
							lastMessageId = m_LastAuditMessageId;
						}
						if (String.IsNullOrEmpty(lastMessageId))
						{
							auditTrailRequest = new OnlineAuditTrailRequest(m_InstantiationTime);
						}
						else
						{
							auditTrailRequest = new OnlineAuditTrailRequest(lastMessageId);
						}

						OnlineAuditTrailData auditTrailData = wcfInstrument.GetOnlineAuditTrail(auditTrailRequest);
						if (null != auditTrailData && null != auditTrailData.Messages && auditTrailData.Messages.Count > 0)
						{
							var auditTrailMessages = new List<IAuditTrailMessage>();
							auditTrailMessages.AddRange(auditTrailData.Messages
								.Where(message => message != null && message.Id != lastMessageId)
								.Select(message => new Sdk.Data.AuditTrailMessage(message)));
							// The stored id comes from the last entry of the raw reply, not from
							// the filtered list.
							var lastMessageOfList = auditTrailData.Messages.Last();
							lock (m_AuditMessageLockObject)
							{
								m_LastAuditMessageId = lastMessageOfList.Id;
							}

							if (auditTrailMessages.Count > 0)
								AuditTrailMessagesReceived(auditTrailMessages);
						}
					}
					catch (Exception e)
					{
						s_Logger.Error(e);
						s_Logger.Error("Lost connection to instrument");
						// After a failed poll, the controller connection is dropped and polling
						// carries on with the next cycle.
						InstrumentControllerConnection.Disconnect(m_SdkInstrument);
					}
				}
				Thread.Sleep((int)m_Config.MessageReadCycleTime.TotalMilliseconds);
			}
			s_Logger.Debug("PollAuditMessageQueue ended.");
		}

		/// <summary>
		/// Subscribe to instrument events
		/// </summary>
		private void SubscribeToInstrumentCallback()
		{
			// try to unsubscribe first
			try
			{
				// Clearing any earlier subscription first keeps a reconnect from leaving the old
				// one open; errors here are ignored.
				UnSubscribeFromInstrumentCallback();
			}
			catch
			{
				s_Logger.Debug("Could not unsubscribe during connect. Ignore and continue.");
			}
			s_Logger.Info(String.Format("Subscribing to instrument events for {0} at {1}", m_Config.InstrumentName, m_Config.InstrumentServer));

			m_InstrumentCallback = m_Dependencies.GetInstrumentCallback();

			var bindingVersion = InstrumentBindingVersions.Current;
			var certificateVersion = CertificateVersions;
			// The legacy binding is used only when both conditions hold. Example: Jul2008
			// certificates with compression support still use the current binding.
			if (certificateVersion == CertificateVersions.Jul2008Certificates && !SupportsCompression)
			{
				// use legacy binding
				bindingVersion = InstrumentBindingVersions.InitialRelease;
			}

#pragma warning disable 618
			// The channel carries the callback so that instrument events come back to
			// m_InstrumentCallback; the keep-alive probe and the unsubscribe both use this field.
			m_WcfInstrumentDxControl = InstrumentServerChannelExtensions.PreferredInstrumentDxControlChannel(m_Config.InstrumentServer, m_InstrumentCallback, bindingVersion, certificateVersion);
#pragma warning restore 618
			var parameters = new SubscriptionParameters(m_Config.InstrumentName);
			m_WcfInstrumentDxControl.Subscribe(parameters);
		}

		/// <summary>
		/// Unsubscribe from instrument events
		/// </summary>
		private void UnSubscribeFromInstrumentCallback()
		{
			if (null != m_WcfInstrumentDxControl)
			{
				s_Logger.Info(String.Format("Unsubscribing from instrument events for {0} at {1}", m_Config.InstrumentName, m_Config.InstrumentServer));
				UnsubscriptionParameters parameters = new UnsubscriptionParameters();
				m_WcfInstrumentDxControl.Unsubscribe(parameters);
			}
		}

		private IEnumerable<IInstrument> GetInstrumentList()
		{
			// Filters by the host part of the configured server and materialises the result, so
			// later matching works on a fixed list.
			return m_CmSdk.GetInstrumentAccess().Instruments.Where(item => UriHelper.IsHostMatch(item.ServerName, Util.GetHostName(m_Config.InstrumentServer))).ToList();
		}

		private IInstrument GetCurrentInstrument(IEnumerable<IInstrument> instrumentList)
		{
			// Takes the first instrument whose application URI matches; any later duplicates are
			// ignored.
			var instrument = instrumentList.FirstOrDefault(item => UriHelper.IsUriMatch(item.ApplicationUri, m_Config.InstrumentUri));
			if (null == instrument)
			{
				throw new SiiControlException(String.Format(Resource.ERR_InstrumentNotFound, m_Config.InstrumentName, m_Config.InstrumentServer));
			}
			return instrument;
		}

		#endregion Implementation

		#region Fields

		private readonly ISdkScopeManager m_SdkScopeManager;
		private readonly SiiConfiguration m_Config;
		private readonly IDependencies m_Dependencies;
		private readonly ISiiInjectionControl m_SampleControl;
		private readonly ICmSdkProxy m_CmSdk;
		private readonly DateTime m_InstantiationTime;
		private readonly IInstrument m_SdkInstrument;

		/// <summary>
		/// Signalled by Dispose to stop KeepAliveWorker.
		/// </summary>
		private readonly ManualResetEvent m_CloseKeepAliveThread;
		private bool m_Disposed;

		private IWcfInstrumentDxControl m_WcfInstrumentDxControl;
		private ISiiInstrumentCallback m_InstrumentCallback;
		/// <summary>
		/// Guards m_LastAuditMessageId between the polling thread and other threads.
		/// </summary>
		private readonly object m_AuditMessageLockObject = new object();
		private string m_LastAuditMessageId;
		private Thread m_AuditMessageRequestThread;
		private bool m_AuditMessageRequestRunning;

		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Instrument));

		private static readonly object s_LockObject = new object();
		#endregion Fields

		#region MessageEvents

		/// <summary>
		/// Raised on the audit polling thread with only messages not seen before, and never with an
		/// empty list.
		/// </summary>
		public event AuditTrailMessagesReceivedHandler AuditTrailMessagesReceived;

		#endregion MessageEvents
	}
}
