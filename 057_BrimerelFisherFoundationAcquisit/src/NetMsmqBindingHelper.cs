namespace BrimerelFisher.Foundation.Acquisition
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceProcess;

    using BrimerelFisher.Foundation.ClientMessage;

    /// <summary>
    /// This class encapsulates knowledge of setting up Foundation Platform
    /// Enterprise endpoints for WCF's NetMsmqBinding (i.e. creation, purging, etc.).
    /// </summary>
    public class NetMsmqBindingHelper
    {
        /// <summary>
        /// The device user control server private queue.
        /// </summary>
        private const string DeviceUserControlServerPrivateQueue = "DeviceUserControlQueue";

        /// <summary>
        /// The data acquisition server private queue.
        /// </summary>
        private const string DataAcquisitionServerPrivateQueue = "DataAcquisitionQueue";

        /// <summary>
        /// The net.msmq protocol url format.
        /// </summary>
        private const string NetMsmqUriFormat = "net.msmq://{0}/private/{1}";

        /// <summary>
        /// The local host name
        /// </summary>
        private const string LocalHost = "localhost";

        /// <summary>
        /// The local host IP
        /// </summary>
        private const string LocalHostInIP = "127.0.0.1";

        /// <summary>
        /// Gets the default binding used. This is available for those having trouble using attributes.
        /// </summary>
        /// <value>The default.</value>
        public static NetMsmqBinding DefaultBinding
        {
            get
            {
                var binding = new NetMsmqBinding
                              {
                                  ExactlyOnce = false, 
                                  Durable = false, 
                                  Security =
                                  {
                                      Mode = NetMsmqSecurityMode.None, 
                                      Transport =
                                      {
                                          MsmqAuthenticationMode = 
                                              MsmqAuthenticationMode.None, 
                                          MsmqProtectionLevel = System.Net.Security.ProtectionLevel.None 
                                      }
                                  }, 
                                  MaxReceivedMessageSize = int.MaxValue, 
                                  MaxBufferPoolSize = 0, 
                                  ReaderQuotas =
                                  {
                                      MaxStringContentLength = int.MaxValue - 1, 
                                      MaxDepth = int.MaxValue, 
                                      MaxBytesPerRead = int.MaxValue, 
                                      MaxNameTableCharCount = int.MaxValue, 
                                      MaxArrayLength = int.MaxValue 
                                  }, 
                                  QueueTransferProtocol = QueueTransferProtocol.Native
                              };
                binding.OpenTimeout = new TimeSpan(0, 30, 0);
                binding.SendTimeout = new TimeSpan(0, 30, 0);
                binding.ReceiveTimeout = new TimeSpan(0, 30, 0);
                binding.CloseTimeout = new TimeSpan(0, 30, 0);
                return binding;
            }
        }

        /// <summary>
        /// Creates the default directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>return a created directory</returns>
        private static string CreateDirectory(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return string.Empty;
            }

            if (!Directory.Exists(directory))
            {
                try
                {
                    // Try to create the directory.
                    Directory.CreateDirectory(directory);

                    // Get access control of this directory
                    DirectorySecurity directorySecurity = Directory.GetAccessControl(directory);
                    var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    
                    // Create an access rule for everyone
                    var accessRule = new FileSystemAccessRule(
                            sid,
                            FileSystemRights.ReadData | 
                            FileSystemRights.WriteData | 
                            FileSystemRights.AppendData |
                            FileSystemRights.ReadExtendedAttributes |
                            FileSystemRights.WriteExtendedAttributes |
                            FileSystemRights.ExecuteFile | 
                            FileSystemRights.ReadAttributes |
                            FileSystemRights.WriteAttributes | 
                            FileSystemRights.Delete |
                            FileSystemRights.ReadPermissions |
                            FileSystemRights.Synchronize,
                            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                            PropagationFlags.None, 
                            AccessControlType.Allow);

                    // Add the access rule to the security settings
                    directorySecurity.AddAccessRule(accessRule);

                    // Add the directory security to the directory 
                    Directory.SetAccessControl(directory, directorySecurity);
                }
                catch (Exception ex)
                {
                    // Trace the failure and go on.
                    Tracing.WriteLine(Tracing.Severity.Error, "NetMsmqBindingHelper.CreateDirectory", ex.Message);
                }
            }      

            return directory;            
        }

        /// <summary>
        /// Gets the device user control client storage default location
        /// </summary>
        public static string DefaultDeviceUserControlClientStorage
        {
            get {  return CreateDirectory(
                        @"C:\Program Files\Brimerel\Foundation\DeviceControls\Client\");  }
        }

        /// <summary>
        /// Gets the device user control server storage default location
        /// </summary>
        public static string DefaultDeviceUserControlServerStorage
        {
            get { return CreateDirectory(
                        @"C:\Program Files\Brimerel\Foundation\DeviceControls\Server\"); }
        }

        /// <summary>
        /// Builds the remote server URI string.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="privateQueue">The private queue.</param>
        /// <returns>remote server uri string</returns>
        private static string GetRemoteServerUriString(string ipAddress, string privateQueue)
        {
            IPAddress ipAddrObj;
            if (IPAddress.TryParse(ipAddress, out ipAddrObj))
            {
                AddressFamily addrFamily = ipAddrObj.AddressFamily;
                if (addrFamily == AddressFamily.InterNetwork)
                {
                    return string.Format(
                            NetMsmqUriFormat,
                            (ipAddress.CompareTo(LocalHostInIP) == 0) ? NetMsmqBindingHelper.LocalHost : ipAddress,
                            privateQueue);
                }

                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets a remote server URI string.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <returns>a remote server Uri</returns>
        public static string GetDeviceUserControlRemoteServerUriString(string ipAddress)
        {
            return NetMsmqBindingHelper.GetRemoteServerUriString(ipAddress, DeviceUserControlServerPrivateQueue);
        }

        /// <summary>
        /// Gets a remote server URI string.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <returns>a remote server Uri</returns>
        public static string GetDataAcquisitionRemoteServerUriString(string ipAddress)
        {
            return NetMsmqBindingHelper.GetRemoteServerUriString(ipAddress, DataAcquisitionServerPrivateQueue);
        }

        /// <summary>
        /// Get the data acquisition system identifier.
        /// </summary>
        /// <value>Return the data acquisition system identifier.</value>
        public static string DataAcquisitionSystemIdentifier
        {
            get
            {
                return SystemIdentityUtility.GetMd5Hash(SystemIdentityUtility.LocalPcProcessorId);
            }
        }

        /// <summary>
        /// Gets the device user control server private queue name.
        /// </summary>
        public static string DeviceUserControlServerPrivateQueueNameStringName
        {
            get
            {
                return NetMsmqBindingHelper.DeviceUserControlServerPrivateQueue;
            }
        }
        
        /// <summary>
        /// Gets the device user control server local URI.
        /// </summary>
        public static Uri DeviceUserControlServerLocalUri
        {
            get { return new Uri(NetMsmqBindingHelper.DeviceUserControlServerLocalUriString); }
        }

        /// <summary>
        /// Gets the device user control server local URI string.
        /// </summary>
        public static string DeviceUserControlServerLocalUriString
        {
            get { return string.Format(NetMsmqBindingHelper.NetMsmqUriFormat, NetMsmqBindingHelper.LocalHost, NetMsmqBindingHelper.DeviceUserControlServerPrivateQueue); }
        }

        /// <summary>
        /// Gets the data acquisition server private queue name.
        /// </summary>
        public static string DataAcquisitionServerPrivateQueueNameStringName
        {
            get
            {
                return NetMsmqBindingHelper.DataAcquisitionServerPrivateQueue;
            }
        }

        /// <summary>
        /// Gets the data acquisition server local URI.
        /// </summary>
        public static Uri DataAcquisitionServerLocalUri
        {
            get { return new Uri(NetMsmqBindingHelper.DataAcquisitionServerLocalUriString); }
        }

        /// <summary>
        /// Gets the data acquisition server local URI string.
        /// </summary>
        public static string DataAcquisitionServerLocalUriString
        {
            get { return string.Format(NetMsmqBindingHelper.NetMsmqUriFormat, NetMsmqBindingHelper.LocalHost, NetMsmqBindingHelper.DataAcquisitionServerPrivateQueue); }
        }
    }
}
