using System;
using System.Threading;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// A message to the module: a command, a status query or a status setting. The worker thread
	/// sends it through the formatter and waits for the module's final reply to its message id.
	/// </summary>
	public class CommunicationTransaction : BaseTransaction
	{
		private CommunicationTransactionType m_transactionType;
		private string m_messageId;
		private readonly EventWaitHandle m_replySignal = new EventWaitHandle(false, EventResetMode.ManualReset);
		private bool m_replySucceeded;

		public CommunicationTransaction(string name, CommunicationTransactionType transactionType)
			: base(name)
		{
			m_transactionType = transactionType;
		}

		/// <summary>
		/// For Command and SetModuleStatus, value holds the arguments; for GetModuleStatus the
		/// reply replaces it.
		/// </summary>
		public CommunicationTransaction(string name, CommunicationTransactionType transactionType, ModuleStatus value)
			: this(name, transactionType)
		{
			m_value = value;
		}

		public CommunicationTransactionType TransactionType
		{
			get { return m_transactionType; }
		}

		/// <summary>
		/// Id of the last sending; replies carry it.
		/// </summary>
		public string MessageId
		{
			get { return m_messageId; }
			internal set { m_messageId = value; }
		}

		internal override bool ExecuteTransactionWorkerCode()
		{
			base.ExecuteTransactionWorkerCode();
			CommunicationManager manager = CommunicationInstance as CommunicationManager ?? CommunicationManager.GetInstance();
			return manager.ExecuteCommunicationTransaction(this);
		}

		internal void PrepareReply()
		{
			m_replySucceeded = false;
			m_replySignal.Reset();
		}

		/// <summary>
		/// Called on the reader thread with the final reply. A received status becomes the value.
		/// </summary>
		internal void ReplyReceived(bool succeeded, ModuleStatus status)
		{
			if (status != null)
			{
				m_value = status;
			}
			m_replySucceeded = succeeded;
			m_replySignal.Set();
		}

		/// <summary>
		/// False when the module failed the transaction or did not answer in time.
		/// </summary>
		internal bool WaitForReply(TimeSpan timeout, out bool answered)
		{
			answered = m_replySignal.WaitOne(timeout);
			return answered && m_replySucceeded;
		}
	}
}
