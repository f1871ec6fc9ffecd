using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// The communication with the module: the transaction queue worked off on the worker thread,
	/// the chain formatter - USB transport layer, the replies matched to their transactions and
	/// the data package operators of running acquisitions.
	/// </summary>
	public class CommunicationManager : BaseCommunication
	{
		private static CommunicationManager s_instance;
		private static readonly object s_instanceSync = new object();

		/// <summary>
		/// How long a transaction waits for its final reply.
		/// </summary>
		private static readonly TimeSpan s_replyTimeout = new TimeSpan(0, 0, 10);

		private Dictionary<string, Object> m_options = new Dictionary<string, Object>();
		private BaseFormatter m_formatter;
		private readonly Dictionary<string, CommunicationTransaction> m_pendingTransactions = new Dictionary<string, CommunicationTransaction>();
		private readonly Dictionary<string, DataPackageOperator> m_dataPackageOperators = new Dictionary<string, DataPackageOperator>();

		private CommunicationManager()
		{
		}

		public static CommunicationManager GetInstance()
		{
			lock (s_instanceSync)
			{
				if (s_instance == null)
				{
					s_instance = new CommunicationManager();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Configuration of the formatter and transport layer, read at connect: Product,
		/// ModuleAddress, ModuleType, Dump, DumpDirectory.
		/// </summary>
		public Dictionary<string, Object> Options
		{
			get { return m_options; }
			set { m_options = value ?? new Dictionary<string, Object>(); }
		}

		public override bool IsConnected()
		{
			BaseFormatter formatter = m_formatter;
			return formatter != null && formatter.IsConnected();
		}

		/// <summary>
		/// Stops the worker thread, closes the simulation files of running acquisitions and
		/// disconnects. Initialize starts the worker again.
		/// </summary>
		public void Shutdown()
		{
			m_bThreadBreak = true;
			if (m_WorkerThread != null && m_WorkerThread != Thread.CurrentThread)
			{
				m_WorkerThread.Join();
			}
			lock (m_dataPackageOperators)
			{
				foreach (DataPackageOperator dataPackageOperator in m_dataPackageOperators.Values)
				{
					dataPackageOperator.DestroyObject();
				}
				m_dataPackageOperators.Clear();
			}
			try
			{
				Disconnect();
			}
			catch (Exception e)
			{
				EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "Shutdown",
					AuditMessageLevel.Error, CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message, e.StackTrace)));
			}
		}

		internal override bool ExecuteConnect()
		{
			if (IsConnected())
			{
				return true;
			}
			MivotorFirmwarePlatformFormatter formatter = new MivotorFirmwarePlatformFormatter();
			UsbTransportLayer transportLayer = new UsbTransportLayer();
			formatter.Previous = this;
			formatter.Next = transportLayer;
			transportLayer.Previous = formatter;
			formatter.Initialize(m_options);
			transportLayer.Initialize(m_options);
			m_formatter = formatter;
			return formatter.Connect();
		}

		internal override bool ExecuteDisconnect()
		{
			if (!IsConnected())
			{
				return false;
			}
			return m_formatter.Disconnect();
		}

		/// <summary>
		/// Called by the formatter when the transport layer closed. Transactions waiting for a
		/// reply fail, queued ones are not executed.
		/// </summary>
		public void OnDisconnect(DisconnectReasonType reason)
		{
			EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "Disconnect",
				reason == DisconnectReasonType.Request ? AuditMessageLevel.Normal : AuditMessageLevel.Error, "Disconnected: " + reason));
			lock (m_pendingTransactions)
			{
				foreach (CommunicationTransaction transaction in m_pendingTransactions.Values)
				{
					transaction.ReplyReceived(false, null);
				}
			}
			HandleDisconnect();
		}

		/// <summary>
		/// Called by the formatter for every reply, status, error and data package. A final reply
		/// to a waiting transaction completes it; data packages go to the operator of their
		/// acquisition. Every event is raised through the EventManager.
		/// </summary>
		public void MessageReceived(CommunicationEvent communicationEvent)
		{
			CommunicationTransaction transaction = null;
			if (communicationEvent.MessageId != null)
			{
				lock (m_pendingTransactions)
				{
					m_pendingTransactions.TryGetValue(communicationEvent.MessageId, out transaction);
				}
			}
			if (transaction != null)
			{
				switch (communicationEvent.Type)
				{
					case Communication.TransactionExecuting:
						transaction.TransactionStateChanged(TransactionStatus.Executing);
						break;
					case Communication.TransactionSucceeded:
						transaction.ReplyReceived(true, null);
						break;
					case Communication.ModuleStatusReceived:
						transaction.ReplyReceived(true, communicationEvent.AdditionalData as ModuleStatus);
						break;
					case Communication.TransactionFailed:
						transaction.ReplyReceived(false, null);
						break;
				}
			}
			if (communicationEvent.Type == Communication.DataPackageReceived)
			{
				DataPackageOperator dataPackageOperator;
				lock (m_dataPackageOperators)
				{
					m_dataPackageOperators.TryGetValue(communicationEvent.Name, out dataPackageOperator);
				}
				DataPackage package = communicationEvent.AdditionalData as DataPackage;
				if (dataPackageOperator != null && package != null)
				{
					dataPackageOperator.Update(package);
				}
			}
			EventManager.GetInstance().RaiseEvent(communicationEvent);
		}

		/// <summary>
		/// Runs on the worker thread: sends the transaction under a new message id and waits for
		/// its final reply.
		/// </summary>
		internal bool ExecuteCommunicationTransaction(CommunicationTransaction transaction)
		{
			BaseFormatter formatter = m_formatter;
			if (formatter == null || !formatter.IsConnected())
			{
				string message = CommunicationHelper.FormatString(Resources.Failure_Communication_not_initialized, transaction.Name);
				EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
					"NoCommunicationEstablished", new object[] { AuditMessageLevel.Error, message }));
				return false;
			}

			transaction.PrepareReply();
			string messageId = formatter.GetNextMessageId();
			transaction.MessageId = messageId;
			lock (m_pendingTransactions)
			{
				m_pendingTransactions[messageId] = transaction;
			}
			try
			{
				if (formatter.ForwardMessage(transaction, messageId) != TransactionStatus.Forwarded)
				{
					return false;
				}
				bool answered;
				bool succeeded = transaction.WaitForReply(s_replyTimeout, out answered);
				if (!answered)
				{
					EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, transaction.Name,
						AuditMessageLevel.Error, "No reply to " + transaction.Name + " (" + messageId + ")"));
				}
				StartAcqTransaction startAcq = transaction as StartAcqTransaction;
				if (succeeded && startAcq != null)
				{
					lock (m_dataPackageOperators)
					{
						DataPackageOperator previous;
						if (m_dataPackageOperators.TryGetValue(startAcq.PackageIdentifier, out previous))
						{
							previous.DestroyObject();
						}
						m_dataPackageOperators[startAcq.PackageIdentifier] = new DataPackageOperator(startAcq.RunMode,
							startAcq.SimulationFileName, startAcq, startAcq.PackageIdentifier);
					}
				}
				return succeeded;
			}
			finally
			{
				lock (m_pendingTransactions)
				{
					m_pendingTransactions.Remove(messageId);
				}
			}
		}

		/// <summary>
		/// Works off one queued transaction, then lets the data package operators check their
		/// receive timeout. An operator that reported missing data is removed.
		/// </summary>
		protected override void WorkLoop()
		{
			bool worked = ProcessTransactionQueue();

			List<KeyValuePair<string, DataPackageOperator>> operators;
			lock (m_dataPackageOperators)
			{
				operators = m_dataPackageOperators.ToList();
			}
			foreach (KeyValuePair<string, DataPackageOperator> entry in operators)
			{
				List<CommunicationEvent> events = entry.Value.CyclicWork();
				if (events.Any(e => e.Type == Communication.MissingData))
				{
					lock (m_dataPackageOperators)
					{
						DataPackageOperator current;
						if (m_dataPackageOperators.TryGetValue(entry.Key, out current) && current == entry.Value)
						{
							m_dataPackageOperators.Remove(entry.Key);
						}
					}
				}
				foreach (CommunicationEvent communicationEvent in events)
				{
					EventManager.GetInstance().RaiseEvent(communicationEvent);
				}
			}

			if (!worked)
			{
				Thread.Sleep(10);
			}
		}
	}
}
