/*
 * Holds one event raised through EventManager: a Communication type, a name, free-form additional
 * data and an optional message id. Only the message id can change after construction.
 */
namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	public class CommunicationEvent
	{
		private Communication m_type;
		public Communication Type
		{
			get { return m_type; }
		}
		private string m_name;
		public string Name
		{
			get { return m_name; }
		}

		private string m_messageId;
		public string MessageId
		{
			get { return m_messageId; }
			set { m_messageId = value; }
		}

		protected object m_additionalData;
		public object AdditionalData
		{
			get { return m_additionalData; }
		}

		/// <summary>
		/// MessageId stays null until it is set through the property.
		/// </summary>
		public CommunicationEvent(Communication type, string name, object data)
		{
			m_type = type;
			m_name = name;
			m_additionalData = data;
		}

		public CommunicationEvent(Communication type, string name, object data, string messageId)
		{
			m_type = type;
			m_name = name;
			m_additionalData = data;
			m_messageId = messageId;
		}

		/// <summary>
		/// Audit message form: level and text are stored as object[] { level, message }.
		/// </summary>
		public CommunicationEvent(Communication type, string name, AuditMessageLevel level, string message)
			: this(type, name, new object[] { level, message })
		{
		}

		public override string ToString()
		{
			// String concatenation prints a null message id as nothing, so an event without one
			// ends with "ID".
			return "CommunicationEvent: " + m_type + " name: " + m_name + " ID" + m_messageId;
		}
	}
}
