using System;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.QueueManager;
using BrimerelFisher.Foundation.Utilities;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Writes trace messages to the message queue when acquisition service tracing is enabled.
	/// </summary>
	public static class Tracing
	{
		private const string PlatformProductName = "Foundation Platform";

		/// <summary>
		/// Group used when the caller gives none, derived from the product name.
		/// </summary>
		private static Guid DefaultPlatformMessageGroupIdentifier = SystemIdentityUtility.ToDeterministicGuid(PlatformProductName);

		/// <summary>
		/// Severity of a trace message.
		/// </summary>
		public enum Severity
		{
			/// <summary>
			/// Lower values are more severe.
			/// </summary>
			Fatal = 1,
			Error = 2,
			Warning = 3,
			Info = 4,
		}

		public static void WriteLine(Severity severity, string methodName, string message)
		{
			WriteLine(severity, PlatformProductName, DefaultPlatformMessageGroupIdentifier, methodName, message);
		}

		public static void WriteLine(Severity severity, Guid messageGroupIdentifier, string methodName, string message)
		{
			WriteLine(severity, PlatformProductName, messageGroupIdentifier, methodName, message);
		}

		public static void WriteLine(Severity severity, string productName, Guid messageGroupIdentifier, string methodName, string message)
		{
			// Does nothing while acquisition service tracing is disabled in configuration.
			if (ConfigInfo.EnableAcqSvcTracing)
			{
				try
				{
					ClientMessage.Trace(default(MsgPriority), severity, 0, messageGroupIdentifier, productName, methodName, message, true);
				}
				catch (Exception)
				{
					// Tracing must never disturb the caller.
				}
			}
		}
	}
}
