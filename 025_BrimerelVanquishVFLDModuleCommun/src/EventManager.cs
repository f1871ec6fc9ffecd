using System;
using System.Diagnostics;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Hands every communication event (audit messages, replies, module status, data packages) to
	/// the listeners of the application.
	/// </summary>
	public class EventManager
	{
		public delegate void CommunicationEventDelegate(CommunicationEvent communicationEvent);
		public event CommunicationEventDelegate OnCommunicationEvent;

		private static EventManager s_instance;
		private static readonly object s_instanceSync = new object();

		private EventManager()
		{
		}

		public static EventManager GetInstance()
		{
			lock (s_instanceSync)
			{
				if (s_instance == null)
				{
					s_instance = new EventManager();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Calls the listeners on the raising thread. A failing listener is traced and does not
		/// keep the event from the others.
		/// </summary>
		public void RaiseEvent(CommunicationEvent communicationEvent)
		{
			CommunicationEventDelegate handlers = OnCommunicationEvent;
			if (handlers == null)
			{
				return;
			}
			foreach (CommunicationEventDelegate handler in handlers.GetInvocationList())
			{
				try
				{
					handler(communicationEvent);
				}
				catch (Exception e)
				{
					Trace.WriteLine("Exception in communication event listener: " + e.Message);
				}
			}
		}
	}
}
