/*
 * Transaction that connects its assigned communication instance on the communication thread and
 * keeps any exception for later inspection.
 */
using System;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;
namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	public class TransactionConnect : BaseTransaction
	{
		public TransactionConnect() : base()
		{

		}

		private Exception m_lastException = null;

		internal override bool ExecuteTransactionWorkerCode()
		{
			bool returnValue = false;
			base.ExecuteTransactionWorkerCode();
			// Without an instance, the failure is only audited, and returning false makes
			// ExecuteTransaction record ExecutionFailed.
			if (CommunicationInstance == null)
			{
				string message = CommunicationHelper.FormatString(Resources.Failure_Communication_not_initialized, "SendTransaction");
				EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
					"NoCommunicationEstablished", new object[] { AuditMessageLevel.Error, message }));
			}
			else
			{
				try
				{
					// Cleared first so GetLastException reports only the latest attempt. A thrown
					// exception is stored and also ends as ExecutionFailed instead of propagating.
					m_lastException = null;
					returnValue = CommunicationInstance.Connect();
				}
				catch (Exception e)
				{
					m_lastException = e;
				}
			}

			return returnValue;
		}

		public Exception GetLastException()
		{
			return m_lastException;
		}
	}
}
