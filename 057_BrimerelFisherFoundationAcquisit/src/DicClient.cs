using System;
using System.Collections.Generic;
using System.Globalization;
using System.Messaging;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using BrimerelFisher.Foundation.QueueManager;

namespace BrimerelFisher.Foundation.Acquisition
{
    public sealed class DicClient : IDisposable
    {
        private const string ServiceNameOfMSMQ = "MSMQ";
        private const string ServiceNameOfTmoDevMsgDispatcher = "TMODevMsgDispatcher";
        private const string DeviceQueueNameFormat = "BRIMEREL.LSMS.DEVVI.{0}.Q";
        public const string DispatchQueueName = "BRIMEREL.LSMS.DEVVI.DISP.Q";

        private MessageQueue _messageQueue;
        private bool _isSubscribed;
        private static readonly Dictionary<Guid, DicClient> RegisteredConnections = new Dictionary<Guid, DicClient>();
        private static readonly Dictionary<Guid, AutoResetEvent> RegistrationAcknowledgement = new Dictionary<Guid, AutoResetEvent>();

        public delegate void DicEventHandler(object source, DicEventArgs dicEventArgs);
        public event DicEventHandler OnDicEventHandler;

        ~DicClient()
        {
            Dispose(false);
        }

        private DicClient()
        {
        }

        public string QueueName { get; set; }

        private Guid ConnectionId { get; set; }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (_messageQueue != null)
            {
                if (disposing)
                {
                    _messageQueue.Dispose();
                    _messageQueue = null;
                    GC.SuppressFinalize(this);
                }
            }
        }

        public static string GetDeviceQueueName(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentNullException(deviceName, string.Format(null, "DicClient.GetDeviceQueueName: null or empty deviceName"));
            }

            return string.Format(CultureInfo.InvariantCulture, DeviceQueueNameFormat, deviceName);
        }

        public static Guid/*connectionId*/ Subscribe(string queueName, DicEventHandler callback)
        {
            if (string.IsNullOrEmpty(queueName))
            {
                throw new ArgumentNullException(queueName, string.Format(null, "DicClient.Subscribe: null or empty queueName"));
            }
            if (!string.IsNullOrEmpty(queueName))
            {
                return Subscribe(queueName, (object)callback);
            }

            return Guid.Empty;
        }

        public static void Unsubscribe(Guid connectionId, bool alsoRemoveQueue)
        {
            if (Guid.Empty == connectionId)
            {
                throw new ArgumentOutOfRangeException(string.Format(null, "DICClient.Unsubscribe(Guid connectionId): invalid connectionId id"));
            }

            if (RegisteredConnections.ContainsKey(connectionId))
            {
                if (alsoRemoveQueue)
                {
                    MsmqWrapper.DeleteLocalPrivateQueue(RegisteredConnections[connectionId].QueueName);

                }
                else
                {
                    MsmqWrapper.Purge(RegisteredConnections[connectionId].QueueName);
                }

                RegisteredConnections[connectionId]._isSubscribed = false;
                RegisteredConnections[connectionId].Dispose();
                RegisteredConnections.Remove(connectionId);
            }
        }

        private static Guid/*connectionId*/ Subscribe(string queueName, object callback)
        {
            Guid connectionId = Guid.Empty;

            // check MSMQ and Device Dispatcher services first
            if (!IsServiceInstalledAndRunning(ServiceNameOfMSMQ) ||
                !IsServiceInstalledAndRunning(ServiceNameOfTmoDevMsgDispatcher))
            {
                return connectionId;
            }

            DicClient dicClient = new DicClient { QueueName = queueName };
            connectionId = dicClient.Register(queueName, callback);

            // if subscription succeeded, record the client and return connection ID
            if (Guid.Empty != connectionId)
            {
                lock (RegisteredConnections) RegisteredConnections.Add(connectionId, dicClient);
            }

            return connectionId;
        }

        // Register with dispatcher service for method calls
        // This requires both MSMQ and TmoDevMsgDispatcher service be running!
        private /*connectionId*/ Guid Register(string queueName, object callback)
        {
            if (_messageQueue == null)
            {
                MsmqWrapper.CreateLocalPrivateQueue(queueName);
                MsmqWrapper.Purge(queueName);
                _messageQueue = new MessageQueue(MsmqWrapper.GetDirectPrivateName(queueName));
                SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				NTAccount account = (securityIdentifier.Translate(typeof(NTAccount)) as NTAccount);
                if (account != null) _messageQueue.SetPermissions(account.ToString(), MessageQueueAccessRights.FullControl, AccessControlEntryType.Allow);

                _messageQueue.Authenticate = false;
                _messageQueue.EncryptionRequired = EncryptionRequired.None;
                _messageQueue.Formatter = new XmlMessageFormatter(new[] { typeof(DicRoot) });
                _messageQueue.ReceiveCompleted += OnMsgArrived;
                OnDicEventHandler += (DicEventHandler)callback;
                _isSubscribed = true;
                _messageQueue.BeginReceive();
                
                ConnectionId = Guid.NewGuid();

                DicRoot dicRoot = DicRoot.CreateRegistrationXml(queueName, true);
                dicRoot.Body.ID = ConnectionId.ToString();
                var message = new Message(dicRoot)
                {
                    Recoverable = false,
                    AttachSenderId = false,
                    Priority = MessagePriority.Normal
                };
                (new MessageQueue(MsmqWrapper.GetDirectPrivateName(DispatchQueueName))).Send(message);

                var autoResetEvent = new AutoResetEvent(false);
                lock (RegistrationAcknowledgement) RegistrationAcknowledgement.Add(ConnectionId, autoResetEvent);

                var received = autoResetEvent.WaitOne(new TimeSpan(0,0,1));
                if (!received)
                {
                    ConnectionId = Guid.Empty;
                }
            }
            return ConnectionId;
        }

        public static Guid/*messageId*/ Send(Guid connectionId, Guid messageId, string targetQueueName, string topic,
                                             string type, string status, string timeout, string reason)
        {
            return SendMessage(connectionId, messageId, targetQueueName, topic, type, status, timeout, reason);
        }

        public static Guid/*messageId*/ Request(Guid connectionId, string targetQueueName, string messageBody)
        {
            return SendMessage(connectionId, Guid.Empty, targetQueueName, messageBody, string.Empty,
                               string.Empty, string.Empty, string.Empty);
        }

        public static void Respond(Guid connectionId, Guid requestMessageId, string targetQueueName, string messageBody)
        {
            SendMessage(connectionId, requestMessageId, targetQueueName, messageBody, string.Empty,
                        string.Empty, string.Empty, string.Empty);
        }

        private static Guid/*messageId*/ SendMessage(Guid connectionId, Guid callerAssignedMessageId, string targetQueueName, string topic,
                                                     string type, string status, string timeout, string reason)
        {
            Guid messageId = Guid.Empty;
            MessageQueue messageQueue = null;
            Message message = null;
            try
            {
                if (Guid.Empty == (connectionId))
                {
                    throw new ArgumentNullException(connectionId.ToString(), string.Format(null, "DicClient.Send: null or empty connectionId"));
                }
                if (string.IsNullOrEmpty(targetQueueName))
                {
                    throw new ArgumentNullException(targetQueueName, string.Format(null, "DicClient.Send: null or empty targetQueueName"));
                }

                // check MSMQ and Device Dispatcher services first
                if (!IsServiceInstalledAndRunning(ServiceNameOfMSMQ) ||
                    !IsServiceInstalledAndRunning(ServiceNameOfTmoDevMsgDispatcher))
                {
                    return messageId;
                }

                // send message if currently registered with dispatcher service
                if (RegisteredConnections.ContainsKey(connectionId))
                {
                    messageId = callerAssignedMessageId == Guid.Empty ? Guid.NewGuid() : callerAssignedMessageId;

                    var dicRoot = new DicRoot(RegisteredConnections[connectionId].QueueName, targetQueueName, messageId.ToString(), topic)
                                      {
                                          Body =
                                              {
                                                  Reason = reason ?? string.Empty,
                                                  Status = status ?? string.Empty,
                                                  Timeout = timeout ?? string.Empty,
                                                  Type = type ?? string.Empty
                                              }
                                      };
                    message = new Message(dicRoot)
                                      {
                                          Recoverable = false,
                                          AttachSenderId = false,
                                          Priority = MessagePriority.Normal
                                      };
                    messageQueue = new MessageQueue(MsmqWrapper.GetPrivatePath(DispatchQueueName))
                                       {
                                           Formatter = new XmlMessageFormatter(new[] { typeof(DicRoot) })
                                       };
                    messageQueue.Send(message);
                }
            }
            catch (MessageQueueException mqe)
            {
                switch (mqe.MessageQueueErrorCode)
                {
                    // ideally need to handle MachineNotFound and QueueNotFound
                    case MessageQueueErrorCode.QueueNotFound:
                    case MessageQueueErrorCode.MachineNotFound:
                        {
                            break;
                        }
                }
            }
            finally
            {
                messageQueue?.Dispose();
                message?.Dispose();
            }

            return messageId;
        }

        private static bool IsServiceInstalledAndRunning(string serviceName)
        {
            bool isRunning = false;
            ServiceController[] controllers = ServiceController.GetServices();
            if (0 < controllers.Length)
            {
                foreach(var controller in controllers)
                {
                    if (controller.ServiceName.CompareTo(serviceName) == 0 && ServiceControllerStatus.Running == controller.Status)
                    {
                        isRunning = true;
                        break;
                    }
                }
            }

            return isRunning;
        }

        private void OnMsgArrived(Object source, ReceiveCompletedEventArgs receiveCompletedEventArgs)
        {
            var messageQueue = (MessageQueue)source;
            messageQueue.Formatter = new XmlMessageFormatter(new[] { typeof(DicRoot) });
            try
            {
                Message message = messageQueue.EndReceive(receiveCompletedEventArgs.AsyncResult);
                var dicRoot = message.Body as DicRoot;
                if (dicRoot != null)
                {
                    // check if the message is a registration acknowledgement
                    // all acknowledgements are using the same topic.
                    if (dicRoot.Header.From.Equals(DispatchQueueName) &&
                        dicRoot.Header.Topic.Text.Equals("REGISTER") &&
                        dicRoot.Body.Type.Equals("ACK"))
                    {
                        // the Status field indicates if the registration is successful or not
                        OnRegisterAcknowledged(ConnectionId, dicRoot.Body.Status.Equals("SUCCESS"));
                    }
                    else
                    {
                        Post(new Guid(dicRoot.Body.ID), dicRoot);
                    }
                }
            }
            catch (MessageQueueException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (FormatException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            finally
            {
                if (_isSubscribed)
                {
                    messageQueue.BeginReceive();
                }
            }
        }

        private static void OnRegisterAcknowledged(Guid connectionId, bool isSuccess)
        {
            if (RegistrationAcknowledgement.ContainsKey(connectionId))
            {
                if (!isSuccess && RegisteredConnections.ContainsKey(connectionId))
                {
                    RegisteredConnections.Remove(connectionId);
                }
                if (isSuccess)
                {
                    RegistrationAcknowledgement[connectionId].Set();
                }
            }
        }

        private void Post(Guid messageId, DicRoot messageBody)
        {
            var dicEventArgs = new DicEventArgs(messageBody.Header.From, messageId, messageBody.Header.Topic.Text,
                                                messageBody.Body.Type, messageBody.Body.Status, messageBody.Body.Timeout, messageBody.Body.Reason);
            OnDicEventHandler?.Invoke(this, dicEventArgs);
        }
    }

    public class DicEventArgs : EventArgs
    {
        public DicEventArgs(string sourceQueueName, Guid messageId, string messageBody, string type, string status, string timeOut, string reason)
        {
            Source = sourceQueueName;
            MessageId = messageId;
            MessageBody = messageBody;
            Reason = reason;
            TimeOut = timeOut;
            MessageType = type;
            Status = status;
        }

        public DicEventArgs(string sourceQueueName, Guid messageId, string messageBody)
            : this(sourceQueueName, messageId, messageBody, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        public string MessageBody { get; private set; }
        public Guid MessageId { get; private set; }
        public string Source { get; private set; }
        public string MessageType { get; private set; }
        public string Status { get; private set; }
        public string TimeOut { get; private set; }
        public string Reason { get; private set; }
    }
}
