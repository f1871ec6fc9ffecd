namespace BrimerelFisher.Foundation.Acquisition
{
    using System;
    using System.Messaging;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceModel.Description;

    using BrimerelFisher.Foundation.ClientMessage;

    /// <summary>
    /// This class encapsulates knowledge of setting up Foundation Platform
    /// Enterprise endpoints for WCF's NetMsmqBinding (i.e. creation, purging, etc.).
    /// </summary>
    public static class NetMsmqServiceHelper
    {
        /// <summary>
        /// Verifies the queue.
        /// </summary>
        /// <typeparam name="T">Serivce Contract</typeparam>
        /// <param name="endpointName">Name of the endpoint.</param>
        public static void VerifyQueue<T>(string endpointName) where T : class
        {
            var factory = new ChannelFactory<T>(endpointName);
            VerifyQueue(factory.Endpoint);
        }

        /// <summary>
        /// Verifies the queue.
        /// </summary>
        /// <typeparam name="T">Serivce Contract</typeparam>
        public static void VerifyQueue<T>() where T : class
        {
            VerifyQueue<T>(string.Empty);
        }

        /// <summary>
        /// Verifies the queue.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        public static void VerifyQueue(ServiceEndpoint endpoint)
        {
            if (!(endpoint.Binding is NetMsmqBinding))
            {
                return;
            }

            // Ensure queue created
            string queueName = GetQueueFromUri(endpoint.Address.Uri);
            if (MessageQueue.Exists(queueName))
            {
                // If the queue already exists make sure it is empty
                NetMsmqServiceHelper.PurgeQueue(endpoint);
                return;
            }

            MessageQueue.Create(queueName, false);

            // Give everyone rights
            var eventQueue = new MessageQueue(queueName);

            try
            {
                // Give everyone rights
                var identifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                var identity = identifier.Translate(typeof(NTAccount)) as NTAccount;
                if (null != identity)
                {
                    eventQueue.SetPermissions(
                        identity.ToString(),
                        MessageQueueAccessRights.GenericWrite,
                        AccessControlEntryType.Allow);
                }

                identifier = new SecurityIdentifier(WellKnownSidType.AnonymousSid, null);
                identity = identifier.Translate(typeof(NTAccount)) as NTAccount;
                if (identity != null)
                {
                    eventQueue.SetPermissions(identity.ToString(), MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow);
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "NetMsmqServiceHelper.VerifyQueue", ex.Message);
            }

            eventQueue.MaximumQueueSize = 262144;
            eventQueue.Authenticate = false;
            eventQueue.EncryptionRequired = EncryptionRequired.None;
        }

        /// <summary>
        /// Purges the queue.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        public static void PurgeQueue(ServiceEndpoint endpoint)
        {
            if (!(endpoint.Binding is NetMsmqBinding))
            {
                return;
            }

            NetMsmqServiceHelper.PurgeQueue(endpoint.Address.Uri);
        }

        /// <summary>
        /// Purges the queue.
        /// </summary>
        /// <param name="uri">Queue named using Uri.</param>
        /// <remarks>Uri = "DeviceUserControlQueue", "DataAcquisitionQueue", etc.</remarks>
        public static void PurgeQueue(Uri uri)
        {
            var queueName = GetQueueFromUri(uri);

            if (!MessageQueue.Exists(queueName))
            {
                return;
            }

            var queue = new MessageQueue(queueName);
            queue.Purge();
        }

        /// <summary>
        /// Deletes the queue.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <remarks>For Dynamic queues and testing</remarks>
        public static void DeleteQueue(Uri uri)
        {
            var queueName = GetQueueFromUri(uri);

            if (!MessageQueue.Exists(queueName))
            {
                return;
            }

            MessageQueue.Delete(queueName);
        }

        /// <summary>
        /// Gets the queue from URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>return a queue from URI</returns>
        private static string GetQueueFromUri(Uri uri)
        {
            // Compute queue path from source endpoint address
            string queue;
            if (uri.Segments[1] == "private/")
            {
                // Private queue
                queue = @".\private$\" + uri.Segments[2];
            }
            else
            {
                // Flattened out public queue
                queue = uri.Host;
                foreach (string segment in uri.Segments)
                {
                    if (segment != "/")
                    {
                        var segmentString = segment;

                        // Remove trailing '/'
                        if (segment[segment.Length - 1] == '/')
                        {
                            segmentString = segment.Remove(segment.Length - 1);
                        }

                        queue += @"\";
                        queue += segmentString;
                    }
                }
            }

            return queue;
        }
    }
}
