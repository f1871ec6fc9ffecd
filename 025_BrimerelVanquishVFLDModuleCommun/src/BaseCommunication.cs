using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Basisklasse für eine CommunicationInstance (USB/TCP/..) enthält alle modulspezifischen Methoden
	/// </summary>
	public abstract class BaseCommunication
	{
		/// <summary>
		/// Shared between callers and the worker thread; every access goes through
		/// TransactionSyncObject.
		/// </summary>
		protected Queue<BaseTransaction> m_TransactionQueue = new Queue<BaseTransaction>();
		protected object TransactionSyncObject
		{
			get { return m_TransactionSyncObject; }
		}
		private object m_TransactionSyncObject = new object();
		/// <summary>
		/// Prepare threads for communication.
		/// </summary>
		public void Initialize()
		{
			// Start worker thread
			m_bThreadBreak = false;
			m_WorkerThread = new Thread(CyclicWork);
			m_WorkerThread.Name = "Communication";
			m_WorkerThread.Start();
		}
		protected virtual void DisposeConnectRessources()
		{
		}
		/// <summary>
		/// Counts nested BeginBatchTransaction calls on the thread that holds the monitor. Monitor
		/// is reentrant, so each Begin needs exactly one matching End.
		/// </summary>
		private int m_BatchReentrancyCounter = 0;
		/// <summary>
		/// Holds the transaction lock until EndBatchTransaction, so PostTransaction from other
		/// threads and the worker's dequeue both wait. This keeps the batch contiguous in the
		/// queue.
		/// </summary>
		public void BeginBatchTransaction()
		{
			Monitor.Enter(TransactionSyncObject);
			m_BatchReentrancyCounter++;
			if (m_BatchReentrancyCounter > 1)
			{
				Trace.WriteLine("BeginBatchTransaction reentrantly called! Is this intended?");
			}
			else
			{
				Trace.WriteLine("BeginBatchTransaction called.");
			}
		}
		/// <summary>
		/// Must run on the thread that called BeginBatchTransaction, because Monitor.Exit throws
		/// SynchronizationLockException on any other thread.
		/// </summary>
		public void EndBatchTransaction()
		{
			m_BatchReentrancyCounter--;
			if (m_BatchReentrancyCounter > 0)
			{
				Trace.WriteLine("EndBatchTransaction reentrantly left! Was the previous reentrant enter intended?");
			}
			else
			{
				Trace.WriteLine("EndBatchTransaction called.");
			}
			Monitor.Exit(TransactionSyncObject);
		}
		/// <summary>
		/// Asynchromously process the given transaction. Exception handling: Normal exceptions will only be showed 
		/// in the Debugger. Critical exceptions leading to failure will be audited.
		/// </summary>
		/// <param name="TransactionObject">The transaction to process.</param>
		/// <returns>True if transaction was enqued successfully.</returns>
		public bool PostTransaction(BaseTransaction TransactionObject)
		{
			lock (TransactionSyncObject)
			{
				m_TransactionQueue.Enqueue(TransactionObject);
			}
			return true;
		}

		/// <summary>
		/// Process the given transaction. Blocks until the command really has been sent. Exception handling: Normal
		/// exceptions will only be showed in the Debugger. Critical exceptions leading to failure will be audited.
		/// </summary>
		/// <param name="TransactionObject">The transaction to process.</param>
		/// <returns>True if success.</returns>
		internal bool SendTransaction(BaseTransaction TransactionObject)
		{
			bool returnValue = PostTransaction(TransactionObject);
			// Inside a batch this thread holds the lock the worker needs to dequeue, so waiting
			// would never return. The transaction is already queued when this throws.
			bool insideBatch;
			lock (TransactionSyncObject)
			{
				insideBatch = m_BatchReentrancyCounter != 0;
			}
			if (insideBatch)
			{
				throw new Exception("Deadlock implemented!");
			}
			// Returns once the worker sets the executed signal, either after execution or when a
			// disconnect drains the queue.
			TransactionObject.WaitUntilExecuted();
			return returnValue;
		}

		/// <summary>
		/// Handle the disconnect if an transaction has failed due to some reason
		/// </summary>
		protected virtual void HandleDisconnect()
		{
			lock (TransactionSyncObject)
			{
				m_BatchReentrancyCounter = 0;
				// Every waiting sender is released: each queued transaction is marked NotExecuted
				// and signalled.
				while (m_TransactionQueue.Count > 0)
				{
					BaseTransaction baseTransaction = m_TransactionQueue.Dequeue();
					baseTransaction.TransactionStateChanged(TransactionStatus.NotExecuted);
					baseTransaction.SetExecutedSignal();

					if (baseTransaction != null)
					{
						EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.TansactionDisconnected,
							baseTransaction.Name, baseTransaction));
					}
				}
			}
		}

		/// <summary>
		/// Work off next transaction in queue
		/// </summary>
		/// <returns>True if the transaction queue is not empty</returns>
		protected bool ProcessTransactionQueue()
		{
			BaseTransaction transactionObject = null;
			// Dequeues under the lock but executes outside it, so callers can keep posting while a
			// transaction runs.
			lock (TransactionSyncObject)
			{
				if (m_TransactionQueue.Count == 0)
				{
					return false;
				}

				transactionObject = m_TransactionQueue.Dequeue();
			}

			try
			{
				transactionObject.ExecuteTransaction();
				if (transactionObject.TransactionStatus != TransactionStatus.ExecutionSuccess)
				{
					Trace.WriteLine("TransactionStatus = " + transactionObject.TransactionStatus.ToString());
					if (transactionObject.TransactionStatus == TransactionStatus.Disconnected)
					{
						HandleDisconnect();
					}
				}
			}
			catch (Exception e)
			{
				// The exception is only traced and true is still returned, so the worker keeps
				// draining the queue.
				Trace.WriteLine("Exception in ProcessTransactionQueue caught!\n" + e.Message);
			}
			return true;
		}

		public virtual bool IsConnected()
		{
			return false;
		}

		internal bool Connect()
		{
			return ExecuteConnect();
		}

		internal bool Disconnect()
		{
			return ExecuteDisconnect();
		}

		//***************************************************************************
		// Implementation
		//***************************************************************************
		private void CyclicWork()
		{
			// An exception from WorkLoop is audited and the loop continues, so a single failure
			// does not end the worker thread.
			while (!m_bThreadBreak)
			{
				try
				{
					WorkLoop();
				}
				catch (System.Exception e)
				{
					string message = CommunicationHelper.FormatString(Resources.Exception_occurred, new object[] { e.Message, e.StackTrace });
					EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Error, message}));
				}
			}
		}
		protected virtual void WorkLoop()
		{
			// The default only idles for 10 ms per cycle; derived classes override this.
			Thread.Sleep(10);
		}

		protected bool m_bThreadBreak;
		protected Thread m_WorkerThread;

		abstract internal bool ExecuteConnect();
		abstract internal bool ExecuteDisconnect();
	}
}
