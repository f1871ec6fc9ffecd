// Stands in for the host's common libraries the SII names: URI helpers, host names, the SII tunnelling messages,
// the SII access list, the discovery client and error reporting.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Mivotor.InstrumentServerInterfaces.Addressing;

namespace Mivotor.InstrumentServerInterfaces.Addressing
{
    /// <summary>Host names as the instrument server compares them: "localhost", "." and loopback addresses mean this machine.</summary>
    public static class HostNames
    {
        public static string Normalize(string host)
        {
            if (string.IsNullOrEmpty(host) || host == "." || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return Dns.GetHostName();
            }
            IPAddress address;
            if (IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address))
            {
                return Dns.GetHostName();
            }
            return host;
        }

        /// <summary>Hosts match when their first labels match, ignoring case: "pc12.lab.local" is "PC12".</summary>
        public static bool Match(string host1, string host2)
        {
            if (host1 == null || host2 == null)
            {
                return false;
            }
            string a = Normalize(host1).Split('.')[0];
            string b = Normalize(host2).Split('.')[0];
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Mivotor.InstrumentServerInterfaces
{
    /// <summary>An instrument server as the clients see it.</summary>
    public interface IInstrumentServer
    {
        string HostName { get; }
        bool IsRunning { get; }
        IEnumerable<string> InstrumentNames { get; }
    }
}

namespace Mivotor.Common.Utilities
{
    public static class UriHelper
    {
        public static bool IsHostMatch(string host1, string host2)
        {
            return HostNames.Match(host1, host2);
        }

        /// <summary>Two instrument URIs match when hosts and path segments match, ignoring scheme and case.</summary>
        public static bool IsUriMatch(Uri uri1, Uri uri2)
        {
            if (uri1 == null || uri2 == null || !uri1.IsAbsoluteUri || !uri2.IsAbsoluteUri)
            {
                return false;
            }
            return IsHostMatch(uri1.Host, uri2.Host)
                && string.Equals(Uri.UnescapeDataString(uri1.AbsolutePath).Trim('/'), Uri.UnescapeDataString(uri2.AbsolutePath).Trim('/'), StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Mivotor.Common.Exceptions
{
    /// <summary>Thrown when a data item is given a name the data vault does not accept.</summary>
    [Serializable]
    public class InvalidItemNameException : ArgumentException
    {
        public InvalidItemNameException(string name)
            : base($"'{name}' is not a valid item name.", nameof(name))
        {
        }

        protected InvalidItemNameException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

namespace Mivotor.Torrerix.ErrorReporting.Client
{
    /// <summary>Keeps the errors the SDK reports, newest last.</summary>
    public static class ErrorReporter
    {
        private static readonly List<string> s_Errors = new List<string>();

        public static void Report(string source, string message)
        {
            lock (s_Errors)
            {
                s_Errors.Add($"{DateTime.Now:HH:mm:ss} {source}: {message}");
            }
            Trace.WriteLine($"{source}: {message}");
        }

        public static IList<string> Errors
        {
            get
            {
                lock (s_Errors)
                {
                    return s_Errors.ToList();
                }
            }
        }
    }
}

namespace Mivotor.Torrerix.Discovery.Client.Interfaces
{
    public interface ISiiServiceInfoProvider
    {
        void UpdateDiscoveryServiceInfo(string instrumentUri);
    }
}

namespace Mivotor.Torrerix.Discovery.Interfaces.Addressing
{
    /// <summary>The service entries published for instruments reached through the SII, by instrument URI.</summary>
    public static class DiscoveryServiceInfo
    {
        private static readonly Dictionary<string, string> s_Entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void Publish(string instrumentUri, string publisher)
        {
            lock (s_Entries)
            {
                s_Entries[instrumentUri] = publisher;
            }
        }

        public static bool TryGetPublisher(string instrumentUri, out string publisher)
        {
            lock (s_Entries)
            {
                return s_Entries.TryGetValue(instrumentUri, out publisher);
            }
        }
    }

    /// <summary>Publishes an instrument's service info, either to the discovery service or as the SII's own entry.</summary>
    public class SiiServiceInfoProvider : Mivotor.Torrerix.Discovery.Client.Interfaces.ISiiServiceInfoProvider
    {
        private readonly bool m_UseSiiDiscovery;

        public SiiServiceInfoProvider(bool useSiiDiscovery)
        {
            m_UseSiiDiscovery = useSiiDiscovery;
        }

        public void UpdateDiscoveryServiceInfo(string instrumentUri)
        {
            DiscoveryServiceInfo.Publish(instrumentUri, m_UseSiiDiscovery ? "SII" : "DiscoveryService");
        }
    }
}

namespace Mivotor.Torrerix.Common.Sii.Tunneling
{
    public enum MessageType
    {
        /// <summary>A request for an instrument server operation.</summary>
        Request = 0,
        /// <summary>A call on the SDK instrument itself (connection, control).</summary>
        Call = 1,
    }

    public enum SiiTunnelError
    {
        None,
        TunnelOpenException,
        TunnelCloseException,
        TunnelSendReceiveException,
        InstrumentConnectionFailed,
        UnexpectedResponse,
        UnexpectedException,
        TunnelTimeout,
    }

    [Serializable]
    public class SiiTunnelException : Exception
    {
        public SiiTunnelException(string message) : base(message)
        {
        }

        public SiiTunnelException(string message, Exception inner) : base(message, inner)
        {
        }

        protected SiiTunnelException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A request or its response as it travels through an SII tunnel.</summary>
    [Serializable]
    public class SiiMessage
    {
        public SiiMessage()
        {
            Id = Guid.NewGuid();
            Parameters = new List<object>();
        }

        public SiiMessage(Uri instrumentUri, string name, MessageType type, params object[] parameters)
            : this()
        {
            InstrumentUri = instrumentUri;
            Name = name;
            Type = type;
            Parameters = new List<object>(parameters ?? new object[0]);
        }

        /// <summary>The response to request (which may be null) carrying returnValue, an exception for a failure.</summary>
        public SiiMessage(SiiMessage request, object returnValue)
            : this()
        {
            if (request != null)
            {
                Id = request.Id;
                Name = request.Name;
                InstrumentUri = request.InstrumentUri;
                Type = request.Type;
                Initiator = request.Initiator;
                Parameters = request.Parameters;
            }
            ReturnValue = returnValue;
            IsResponse = true;
        }

        public Guid Id { get; set; }
        public Guid Initiator { get; set; }
        public string Name { get; set; }
        public Uri InstrumentUri { get; set; }
        public MessageType Type { get; set; }
        public IList<object> Parameters { get; set; }
        public object ReturnValue { get; set; }
        public bool IsResponse { get; set; }

        public override string ToString() => $"SiiMessage {Name} ({Type}) for {InstrumentUri}, Id {Id}" + (IsResponse ? $", returns {ReturnValue}" : string.Empty);
    }

    /// <summary>Writes an SiiMessage with all its parameters and return value as a base-64 string, and reads it back.</summary>
    public class SiiMessageConverter
    {
        public string Serialize(SiiMessage message)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, message);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public SiiMessage Deserialize(string text)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(text)))
            {
                return (SiiMessage)new BinaryFormatter().Deserialize(stream);
            }
        }
    }

    /// <summary>The host side of a tunnel: the adapter the instrument server sends tunnelled messages through.</summary>
    public interface ISiiTunnel : IDisposable
    {
        void Open(Uri instrumentUri);
        void Close();
        bool IsOpen { get; }
        void Send(SiiMessage message);
        SiiMessage SendReceive(SiiMessage message);
        void ReportError(SiiTunnelError error, string message);
    }
}

namespace Mivotor.Torrerix.Common.Sii.AccessList
{
    /// <summary>The SII applications allowed to drive instruments: application token to driver id to additional info.</summary>
    public class AccessList
    {
        public AccessList()
        {
            Entries = new Dictionary<string, IDictionary<string, string>>();
        }

        public IDictionary<string, IDictionary<string, string>> Entries { get; }
    }

    public class AccessListContext<T>
    {
        public AccessListContext(T value, T defaultValue)
        {
            Value = value;
            DefaultValue = defaultValue;
        }

        public T Value { get; }
        public T DefaultValue { get; }
    }

    public static class AccessListSerialization
    {
        public const string AccessListFileName = "SiiAccessList.xml";

        /// <summary>
        /// Reads the access list only from a list signed by a trusted publisher. This installation trusts no
        /// publisher, so a list found in the bin path is not taken and the list returned is empty.
        /// </summary>
        public static AccessList SecuredReadFrom()
        {
            string path = Path.Combine(Brimerel.Torrerix.Sdk.Common.CmSdkScope.GetTorrerixBinPath(), AccessListFileName);
            if (File.Exists(path))
            {
                Trace.WriteLine($"The access list {path} is not signed by a trusted publisher and is ignored.");
            }
            return new AccessList();
        }
    }

    public class AccessListChecks
    {
        private readonly AccessList m_AccessList;
        private readonly string m_ApplicationToken;

        public AccessListChecks(AccessList accessList, string applicationToken)
        {
            m_AccessList = accessList;
            m_ApplicationToken = applicationToken;
        }

        /// <summary>The additional info the list holds for the driver; a token that is not on the list is refused.</summary>
        public string GetAdditionalInfo(AccessListContext<string> driver)
        {
            IDictionary<string, string> drivers;
            if (string.IsNullOrEmpty(m_ApplicationToken) || !m_AccessList.Entries.TryGetValue(m_ApplicationToken, out drivers))
            {
                throw new UnauthorizedAccessException("The SII application token is not on the access list.");
            }
            string info;
            return drivers.TryGetValue(driver.Value ?? string.Empty, out info) ? info : driver.DefaultValue;
        }
    }
}
