/*
 * Describes one published service and derives display values lazily from its raw fields. Host and
 * UriHost are computed from Address on first read and then cached. LastUpdated is parsed from the
 * XML in ServiceData and cached until ServiceData is set again. Host and UriHost are kept out of
 * serialization through the ShouldSerialize convention, so only Address carries the location.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class ServiceInfo
    {
        /// <summary>
        /// _host and _uriHost are caches, and null means not yet computed. Setting Address after
        /// the first read does not clear them, so Host and UriHost keep their old values.
        /// </summary>
        private string _host;
        /// <summary>
        /// Cache for LastUpdated; the ServiceData setter clears it.
        /// </summary>
        private DateTimeOffset? _lastUpdate;
        private string _serviceData;
        private string _uriHost;

        public string Address { get; set; }
        public bool HasPoorlySpecifiedHost { get; set; }

        public string Host
        {
            get
            {
                if (this._host == null)
                {
                    this._host = this.UriHost;
                    if (!string.IsNullOrWhiteSpace(this._host))
                    {
                        this._host = GetFriendlyHostName(this._host);
                    }
                }
                return this._host;
            }
        }

        public string InternalComputerId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsHostCanonical { get; set; }

        public DateTimeOffset? LastUpdated
        {
            get
            {
                // A null result is not cached, so missing or unparsable data is parsed again on
                // every read.
                if (!_lastUpdate.HasValue)
                {
                    _lastUpdate = GetLastUpdateFromServiceData(ServiceData);
                }

                return _lastUpdate;
            }
        }

        public string MachineId { get; set; }
        public string Name { get; set; }

        public string ServiceData
        {
            get
            {
                return _serviceData;
            }
            set
            {
                // Clearing the cache first makes the next LastUpdated read parse the new data
                // instead of returning the old value.
                _lastUpdate = null;
                _serviceData = value;
            }
        }

        public string UriHost
        {
            get
            {
                // A failed parse caches the empty string, so the attempt is not repeated; only a
                // null cache triggers computation.
                if (this._uriHost == null)
                {
                    this._uriHost = this.CreateUriHost(this.Address);
                }
                return this._uriHost;
            }
        }

        public string Version { get; set; }

        /// <summary>
        /// Finds the first element at any depth below the root whose local name is LastUpdated,
        /// ignoring namespaces, and parses its text as a DateTimeOffset.
        /// </summary>
        public static DateTimeOffset? GetLastUpdateFromServiceData(string serviceData)
        {
            DateTimeOffset? lastUpdated = null;
            try
            {
                // A null or malformed string makes Parse throw, and the catch below turns that
                // into a null result.
                var xmlDocument = XElement.Parse(serviceData);
                // Descendants excludes the root itself, so a document whose root element is
                // LastUpdated yields null.
                XElement lastUpdatedElement = xmlDocument?.Descendants().FirstOrDefault(d => d.Name.LocalName.Equals("LastUpdated"));
                if (lastUpdatedElement != null)
                {
                    // An unparsable value keeps the null result rather than throwing.
                    lastUpdated = DateTimeOffset.TryParse(lastUpdatedElement.Value, out DateTimeOffset dateTimeOffset)
                        ? dateTimeOffset
                        : lastUpdated;
                }
            }
            catch
            {
                // Leave LastUpdate as null if service data is not formed properly
            }

            return lastUpdated;
        }

        /// <summary>
        /// Serializer hook: Host is derived from Address, so it is never written out.
        /// </summary>
        public bool ShouldSerializeHost()
        {
            // Never serialize
            return false;
        }

        public bool ShouldSerializeUriHost()
        {
            // Never serialize
            return false;
        }

        private static string GetFriendlyHostName(string hostName)
        {
            try
            {
                // Example: "srv01.corp.local" becomes "SRV01"; a name with no dots is only
                // upper-cased.
                hostName = hostName.ToUpper(CultureInfo.InvariantCulture).Split('.')[0];
            }
            catch (ArgumentException)
            {
                // Cannot parse the host name
            }
            catch (IndexOutOfRangeException)
            {
                // Cannot parse the host name
            }
            return hostName;
        }

        private string CreateUriHost(string address)
        {
            // The empty string is returned when the address is null, cannot be parsed or has no
            // host.
            string uriHost = string.Empty;
            try
            {
                if (Uri.TryCreate(address, UriKind.RelativeOrAbsolute, out Uri uri))
                {
                    // A relative address such as "srv01/x" parses successfully, but reading Host
                    // then throws InvalidOperationException, which is caught below and gives an
                    // empty result.
                    return uri.Host;
                }
            }
            catch (UriFormatException)
            {
                // Cannot parse the host name
            }
            catch (InvalidOperationException)
            {
                // Cannot parse the host name
            }
            return uriHost;
        }
    }
}
