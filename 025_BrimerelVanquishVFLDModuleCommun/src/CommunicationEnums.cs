namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Kind of a <see cref="CommunicationEvent"/>.
	/// </summary>
	public enum Communication
	{
		AuditMessage,
		TransactionExecuting,
		TransactionSucceeded,
		TransactionFailed,
		TansactionDisconnected,
		ModuleStatusReceived,
		MissingData,
		Error,
		ErrorLog,
		DataPackageReceived
	}

	/// <summary>
	/// Level of an audit message. Module errors send the level as a number, so the values are fixed.
	/// </summary>
	public enum AuditMessageLevel
	{
		Normal = 0,
		Warning = 1,
		Error = 2,
		Abort = 3,
		Expert = 4,
		Service = 5
	}

	/// <summary>
	/// State of a transaction on its way from the caller to the module and back.
	/// </summary>
	public enum TransactionStatus
	{
		Initialized,
		BeforeExecution,
		Executing,
		Forwarded,
		ExecutionSuccess,
		ExecutionFailed,
		Timeout,
		Aborted,
		Disconnected,
		NotExecuted
	}

	/// <summary>
	/// Why the transport layer lost or closed its connection.
	/// </summary>
	public enum DisconnectReasonType
	{
		Request,
		ConnectFailure,
		DisconnectFailure,
		ReadFailure,
		WriteFailure
	}

	/// <summary>
	/// Binary type of a data set field; None when the content type has no binary form.
	/// </summary>
	public enum ElementType
	{
		None,
		Byte,
		Int16,
		UInt16,
		Int32,
		UInt32,
		Int64,
		UInt64
	}

	/// <summary>
	/// What a <see cref="DataPackageOperator"/> does with the packages it receives.
	/// </summary>
	public enum DataPackageOperatorRunMode
	{
		Inactive,
		Validating,
		WritingSimulationData
	}

	/// <summary>
	/// Kind of message a <see cref="CommunicationTransaction"/> sends to the module.
	/// </summary>
	public enum CommunicationTransactionType
	{
		Command,
		GetModuleStatus,
		SetModuleStatus
	}

	/// <summary>
	/// How long the sender of a transaction waits.
	/// </summary>
	public enum BlockingTransactionType
	{
		UntilExecuting,
		UntilExecuted
	}
}
