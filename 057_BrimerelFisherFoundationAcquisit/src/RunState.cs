using System;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// State of the acquisition run.
	/// </summary>
	public enum RunState
	{
		Idle,
		PreRun,
		Ready,
		Running,
		Paused,
		Stopped
	}

	/// <summary>
	/// Events the acquisition service raises during a run.
	/// </summary>
	public enum RunEvent
	{
		SequenceStarted,
		SampleStarted,
		InjectionDone,
		SampleCompleted,
		SequenceCompleted,
		UserActionRequired,
		Aborted
	}

	/// <summary>
	/// Wire form of a RunStateInfo.
	/// </summary>
	[DataContract]
	internal class DataContractRunStateInfo
	{
		[DataMember]
		public RunState RunState { get; set; }

		[DataMember]
		public string RunStateAlias { get; set; }

		[DataMember]
		public Guid SequenceId { get; set; }

		[DataMember]
		public Guid SampleId { get; set; }
	}
}
