// Stands in for the Foundation platform's queue manager: local private MSMQ queues by name. It
// works through System.Messaging, so it needs the Windows message queuing service.
using System;
using System.Messaging;

namespace BrimerelFisher.Foundation.QueueManager
{
    public enum MsgPriority
    {
        Normal,
        Low,
        High
    }

    public static class MsmqWrapper
    {
        /// <summary>
        /// Path of a private queue on this machine, e.g. ".\private$\NAME".
        /// </summary>
        public static string GetPrivatePath(string queueName)
        {
            return @".\private$\" + queueName;
        }

        /// <summary>
        /// Direct format name of a private queue on this machine.
        /// </summary>
        public static string GetDirectPrivateName(string queueName)
        {
            return @"FormatName:DIRECT=OS:" + Environment.MachineName + @"\private$\" + queueName;
        }

        public static void CreateLocalPrivateQueue(string queueName)
        {
            string path = GetPrivatePath(queueName);
            if (!MessageQueue.Exists(path))
            {
                MessageQueue.Create(path, false);
            }
        }

        public static void DeleteLocalPrivateQueue(string queueName)
        {
            string path = GetPrivatePath(queueName);
            if (MessageQueue.Exists(path))
            {
                MessageQueue.Delete(path);
            }
        }

        public static void Purge(string queueName)
        {
            string path = GetPrivatePath(queueName);
            if (MessageQueue.Exists(path))
            {
                using (var queue = new MessageQueue(path))
                {
                    queue.Purge();
                }
            }
        }
    }
}
