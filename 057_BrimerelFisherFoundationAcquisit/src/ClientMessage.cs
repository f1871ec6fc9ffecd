using System;
using System.Globalization;
using BrimerelFisher.Foundation.QueueManager;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Hands the acquisition service's trace messages to the trace listeners of the process.
	/// </summary>
	public static class ClientMessage
	{
		public static void Trace(MsgPriority priority, Tracing.Severity severity, int messageId, Guid messageGroupIdentifier,
			string productName, string methodName, string message, bool flush)
		{
			System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}: {5}",
				severity, priority, messageId, messageGroupIdentifier, methodName, message), productName);
			if (flush)
			{
				System.Diagnostics.Trace.Flush();
			}
		}
	}
}

// The platform's client message namespace, which the NetMsmq helpers import.
namespace BrimerelFisher.Foundation.ClientMessage
{
}
