namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// How a transaction is executed for its sender.
	/// </summary>
	public class ExecutionBehaviour
	{
		private BlockingTransactionType m_blocking = BlockingTransactionType.UntilExecuting;

		public BlockingTransactionType Blocking
		{
			get { return m_blocking; }
			set { m_blocking = value; }
		}
	}
}
