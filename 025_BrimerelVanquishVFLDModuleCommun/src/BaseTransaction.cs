/*
 * Base class for queued transactions. A caller puts the object on a BaseCommunication queue,
 * either without waiting through PostTransaction or blocking through SendTransaction, and the
 * communication worker later calls ExecuteTransaction. Execution moves the status through
 * BeforeExecution and Executing to a finished status, and raises OnTransactionChanged at each
 * step. Any finished status sets a manual-reset wait handle, which the sending thread blocks on.
 * Subclasses supply their work by overriding ExecuteTransactionWorkerCode and returning success or
 * failure.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;
namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Base class for all Transaction Objects. Thus basis for every communication with instrument parts.
	/// </summary>
	public abstract class BaseTransaction
	{
		public delegate void TransactionStatusChangedDelegate(TransactionStatus status);
		public event TransactionStatusChangedDelegate OnTransactionChanged;

		public BaseTransaction()
		{
			// ManualReset: once set, the signal stays set until the transaction is sent or posted
			// again.
			m_ExecutedSignal = new EventWaitHandle(false, EventResetMode.ManualReset);
		}

		/// <summary>
		/// Unlike the parameterless constructor, this stores a name. Name returns it, Description
		/// falls back to it, and disconnect events carry it.
		/// </summary>
		public BaseTransaction(string name)
		{
			m_name = name;
			m_ExecutedSignal = new EventWaitHandle(false, EventResetMode.ManualReset);
		}

		#region Public Properties

		/// <summary>
		/// get name of transaction
		/// </summary>
		public string Name
		{
			get { return m_name; }
		}

		/// <summary>
		/// Get or set description of the transaction
		/// </summary>
		public string Description
		{
			// An empty or null description falls back to the name, so a transaction built without
			// a name and without a description yields "".
			get 
			{
				if (!string.IsNullOrEmpty(m_description))
				{
					return m_description;
				}
				return m_name;
			}
			set { m_description = value; }
		}

		/// <summary>
		/// Get or set value.
		/// </summary>
		public ModuleStatus Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// Get or set the communication instance for a single transaction
		/// </summary>
		public BaseCommunication CommunicationInstance
		{
			get { return m_Communication; }
			set { m_Communication = value; }
		}

		public TransactionStatus TransactionStatus
		{
			get { return m_TransactionStatus; }
		}

		public ExecutionBehaviour ExecutionBehaviour
		{
			get { return m_executionBehaviour; }
		}

		#endregion

		#region Protected Members
		protected string m_name = "";
		private string m_description = "";
		protected ModuleStatus m_value;
		private BaseCommunication m_Communication;
		protected TransactionStatus m_TransactionStatus = TransactionStatus.Initialized;
		private ExecutionBehaviour m_executionBehaviour = new ExecutionBehaviour();

		#endregion
		#region Signal Methods

		private EventWaitHandle m_ExecutedSignal; // Signal to user thread

		#endregion
		#region Public API Methods

		/// <summary>
		/// Without an assigned instance, this binds to CommunicationManager.GetInstance and keeps
		/// it. The call enters the communication's lock, so EndBatchTransaction must follow on the
		/// same thread against the same instance.
		/// </summary>
		public void BeginBatchTransaction()
		{
			if (m_Communication == null)
			{
				m_Communication = CommunicationManager.GetInstance();
			}
			m_Communication.BeginBatchTransaction();
		}

		public void EndBatchTransaction()
		{
			if (m_Communication == null)
			{
				m_Communication = CommunicationManager.GetInstance();
			}
			m_Communication.EndBatchTransaction();
		}


		/// <summary>
		/// Resetting the signal and status before queuing keeps a signal left set by an earlier run
		/// from releasing the wait at once. Inside an open batch, BaseCommunication throws instead
		/// of waiting, with the transaction already queued.
		/// </summary>
		public virtual bool SendTransaction()
		{
			m_executionBehaviour.Blocking = BlockingTransactionType.UntilExecuted;
			m_ExecutedSignal.Reset();
			m_TransactionStatus = TransactionStatus.Initialized;
			if (m_Communication == null)
			{
				m_Communication = CommunicationManager.GetInstance();
			}
			return m_Communication.SendTransaction(this);
		}

		public virtual bool PostTransaction()
		{
			if (m_Communication == null)
			{
				m_Communication = CommunicationManager.GetInstance();
			}
			// The status is not reset here, so TransactionStatus and IsExecuted still reflect the
			// previous run until the worker reaches this transaction.
			m_ExecutedSignal.Reset();
			return m_Communication.PostTransaction(this);
		}

		internal virtual bool ExecuteTransactionWorkerCode()
		{
			TransactionStateChanged(TransactionStatus.Executing);
			return true;
		}

		/// <summary>
		/// Runs on the communication worker thread. If the worker code throws, the error goes out
		/// as an audit event and the status stays at its last value. The finally block still sets
		/// the signal, so a blocked sender wakes.
		/// </summary>
		internal virtual void ExecuteTransaction()
		{
			try
			{
				TransactionStateChanged(TransactionStatus.BeforeExecution);
				if (ExecuteTransactionWorkerCode())
				{
					TransactionStateChanged(TransactionStatus.ExecutionSuccess);
				}
				else
				{
					TransactionStateChanged(TransactionStatus.ExecutionFailed);
				}				
			}
			catch (System.Exception e)
			{
				string message = CommunicationHelper.FormatString(Resources.Exception_occurred, new object[] { e.Message, e.StackTrace });
				EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
					"NoCommunicationEstablished", new object[] { AuditMessageLevel.Error, message }));
			}
			finally
			{
				SetExecutedSignal();
			}			
		}

		internal virtual void TransactionStateChanged(TransactionStatus status, object value)
		{
			// Handlers run before the field is updated, so reading TransactionStatus inside a
			// handler still gives the previous status.
			if (OnTransactionChanged != null)
				OnTransactionChanged(status);
			m_TransactionStatus = status;

			// The is test is false for null, so a null value leaves m_value unchanged.
			if (value != null && value is ModuleStatus)
			{
				m_value = (ModuleStatus)value;
			}

			if (IsExecuted(status))
			{
				SetExecutedSignal();
			}
		}

		internal virtual void TransactionStateChanged(TransactionStatus status)
		{
			if (OnTransactionChanged != null)
				OnTransactionChanged(status);
			m_TransactionStatus = status;

			if (IsExecuted(status))
			{
				SetExecutedSignal();
			}
		}

		public bool IsExecuted()
		{
			return IsExecuted(TransactionStatus);
		}

		/// <summary>
		/// These five statuses count as finished, while Initialized, BeforeExecution and Executing
		/// do not.
		/// </summary>
		internal bool IsExecuted(TransactionStatus status)
		{
			return
				status == TransactionStatus.Disconnected ||
				status == TransactionStatus.ExecutionFailed ||
				status == TransactionStatus.ExecutionSuccess ||
				status == TransactionStatus.Timeout ||
				status == TransactionStatus.NotExecuted;
		}

		public bool IsBlocking()
		{
			return IsBlocking(TransactionStatus);
		}
		
		internal bool IsBlocking(TransactionStatus status)
		{
			bool isBlocking = true;

			switch (m_executionBehaviour.Blocking)
			{
				// With UntilExecuting, a status of Executing already releases the caller.
				// UntilExecuted keeps blocking until a finished status, and any other mode stays
				// true.
				case BlockingTransactionType.UntilExecuting:
					if (status == TransactionStatus.Executing || IsExecuted(status))
					{
						isBlocking = false;
					}
					break;
				case BlockingTransactionType.UntilExecuted:
					if (IsExecuted(status))
					{
						isBlocking = false;
					}
					break;
			}

			return isBlocking;
		}

		#endregion


		//***************************************************************************
		// Internal signal methods used between user thread and communication thread by task worker
		internal void WaitUntilExecuted()
		{
			// Waits with no timeout, so the caller blocks until a finished status or the finally
			// block of ExecuteTransaction sets the signal.
			m_ExecutedSignal.WaitOne();
		}

		internal void SetExecutedSignal()
		{
			m_ExecutedSignal.Set();
		}
	}
}
