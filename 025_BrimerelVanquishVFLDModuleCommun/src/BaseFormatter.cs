using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    /// <summary>
    /// Defines a base formatter.
    /// A formatter is a combination of a transport layer and a protocol.
    /// It understands a specific high level language of one or mode modules.
    /// </summary>
    public abstract class BaseFormatter
    {
        /// <summary>
        /// Configuration read by Connect and by derived formatters. The constructor and Initialize
        /// both leave it non-null.
        /// </summary>
        protected Dictionary<string, Object> m_options;
        private CommunicationManager m_previous;
        private BaseTransportLayer m_next;

        protected string m_moduleName;
        protected string m_moduleType;

        /// <summary>
        /// returns the next unused message id.
        /// </summary>
        public abstract string GetNextMessageId();

        /// <summary>
        /// Called by CommunicationManager.
        /// Writes the transaction into a format understandable by the external device.
        /// Starts to send the telegram.
        /// </summary>
        /// <returns>
        /// <see cref="TransactionStatus.Forwarded"/> if the message could be sent,
        /// <see cref="TransactionStatus.Disconnected"/> if the transport layer is disconnected,
        /// <see cref="TransactionStatus.Aborted"/> if an error occurred.
        /// </returns>
        public abstract TransactionStatus ForwardMessage(CommunicationTransaction transaction, string messageId);

        /// <summary>
        /// Called by the transport layer.
        /// when the answer to a previously sent message is transferred or an event or alarm is raised.
        /// </summary>
        /// <param name="messageText">The message in plain text</param>
        /// <param name="header">Optional</param>
        public abstract void MessageReceived(string messageText,
            Dictionary<string, string> header);

        /// <summary>
        /// Links to the previous communication object.
        /// </summary>
        public CommunicationManager Previous
        {
            get { return m_previous; }
            set { m_previous = value; }
        }

        /// <summary>
        /// Links to the next communication object.
        /// </summary>
        public BaseTransportLayer Next
        {
            get { return m_next; }
            set { m_next = value; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public BaseFormatter()
        {
            m_options = new Dictionary<string, Object>();
        }

        /// <summary>
        /// Stores the configuration data.
        /// </summary>
        /// <param name="options">configuration data</param>
        public virtual void Initialize(Dictionary<string, Object> options)
        {
            // The caller's dictionary is kept by reference, not copied, so later changes to it are
            // seen here. A null argument becomes an empty dictionary, so lookups need no null
            // check.
            m_options = options;
            if (m_options == null)
            {
                m_options = new Dictionary<string, Object>();
            }
        }

        /// <summary>
        /// Connect to external device
        /// </summary>
        /// <returns>true on success</returns>
        public virtual bool Connect()
        {
            bool status = false;
            // ModuleType is read after Product, so when both keys exist ModuleType wins. A value
            // that is not a string yields null through the 'as' cast.
            if (m_options.ContainsKey("Product"))
            {
                m_moduleType = m_options["Product"] as string;
            }
            if (m_options.ContainsKey("ModuleType"))
            {
                m_moduleType = m_options["ModuleType"] as string;
            }

            // Without a linked transport layer there is nothing to open, and the result is false.
            if (Next != null)
            {
                status = Next.Connect();
            }
            return status;
        }

        /// <summary>
        /// Disconnect from external device
        /// </summary>
        /// <returns>true on success</returns>
        public virtual bool Disconnect()
        {
            bool status = false;
            // Disconnect and IsConnected both report false when no transport layer is linked.
            if (m_next != null)
            {
                status = m_next.Disconnect();
            }
            return status;
        }

        /// <summary>
        /// Checks the connection to the external device
        /// </summary>
        /// <returns>true if connected</returns>
        public virtual bool IsConnected()
        {
            bool status = false;
            if (m_next != null)
            {
                status = m_next.IsConnected();
            }
            return status;
        }

        /// <summary>
        /// Disconnect
        /// This method is called by the transport layer
        /// after losing the connection unexpectedly.
        /// </summary>
        /// <param name="reason">The reason for the disconnection</param>
        public virtual void OnDisconnect(DisconnectReasonType reason)
        {
            // Relays an unexpected loss of connection from the transport layer up to the manager.
            // Without a linked manager the notice is dropped.
            if (m_previous != null)
            {
                m_previous.OnDisconnect(reason);
            }
        }

        /// <summary>
        /// Used for data based on name-value pair structure
        /// </summary>
        /// <param name="modulePropertyType">property type</param>
        /// <param name="content">Name-value pairs</param>
        /// <param name="context">type of data</param>
        /// <returns>ModuleProperty instance</returns>
        protected ModuleStatus CreateModuleStatus(Type modulePropertyType,
            Dictionary<string, object> content, string context)
        {
            // modulePropertyType must derive from ModuleStatus and have a public parameterless
            // constructor. Errors are never thrown; they become an Error audit event. If creation
            // fails the result is null. If SetObjectData fails, the new, partly filled instance is
            // still returned.
            ModuleStatus moduleProperty = null;
            try
            {
                moduleProperty = (ModuleStatus)Activator.CreateInstance(modulePropertyType);

                moduleProperty.SetObjectData(content, context);
            }
            catch (Exception e)
            {
                string message = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message, modulePropertyType);
                EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "CreateModuleStatus", AuditMessageLevel.Error, message));
            }

            return moduleProperty;
        }

        /// <summary>
        /// Overlays the bytes of an integer, so a value can be built from single bytes or split
        /// into them. byte0 is the lowest address. On a little-endian machine it is the least
        /// significant byte, so byte0 = 0x34 and byte1 = 0x12 give result 0x1234 (4660).
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        protected struct UnionInt16
        {
            [FieldOffset(0)]
            public byte byte0;
            [FieldOffset(1)]
            public byte byte1;
            /// <summary>
            /// result and uresult share the same bits: 0xFFFF reads as -1 through result and as
            /// 65535 through uresult.
            /// </summary>
            [FieldOffset(0)]
            public Int16 result;
            [FieldOffset(0)]
            public UInt16 uresult;
        }

        /// <summary>
        /// Same overlay for 32 bits. On a little-endian machine, byte0 to byte3 = 0x78, 0x56, 0x34,
        /// 0x12 give 0x12345678.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        protected struct UnionInt32
        {
            [FieldOffset(0)]
            public byte byte0;
            [FieldOffset(1)]
            public byte byte1;
            [FieldOffset(2)]
            public byte byte2;
            [FieldOffset(3)]
            public byte byte3;
            [FieldOffset(0)]
            public Int32 result;
            [FieldOffset(0)]
            public UInt32 uresult;
        }

        /// <summary>
        /// Same overlay for 64 bits, with byte0 least significant on a little-endian machine.
        /// result and uresult differ only when the top bit of byte7 is set.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        protected struct UnionInt64
        {
            [FieldOffset(0)]
            public byte byte0;
            [FieldOffset(1)]
            public byte byte1;
            [FieldOffset(2)]
            public byte byte2;
            [FieldOffset(3)]
            public byte byte3;
            [FieldOffset(4)]
            public byte byte4;
            [FieldOffset(5)]
            public byte byte5;
            [FieldOffset(6)]
            public byte byte6;
            [FieldOffset(7)]
            public byte byte7;
            [FieldOffset(0)]
            public Int64 result;
            [FieldOffset(0)]
            public UInt64 uresult;
        }
    }
}
