using System;
using System.Runtime.Serialization;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Holds the full configuration for a Torrerix Instrument and its type Configuration
    /// </summary>
    [DataContract]
    public class InstrumentConfiguration
    {
        /// <summary>
        /// The serialized Version is never kept: the deserialization hook and both constructors
        /// reset it to this value.
        /// </summary>
        private const int CurrentVersion = 1;        // Version starts at 1.

        [DataMember]
        public int Version { get; private set; }

        /// <summary>
        /// Returns the hard configured name of the instrument
        /// </summary>
        public string InstrumentName
        {
            get
            {
                if (InstrumentUri != null && InstrumentUri.Segments.Length >= 2)
                {
                    return InstrumentUri.Segments[1];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the hard configured name of the instrument server
        /// </summary>
        public string InstrumentServer
        {
            get
            {
                if (InstrumentUri != null)
                {
                    return InstrumentUri.Host;
                }
                return string.Empty;
            }
        }

        [DataMember]
        public Uri InstrumentUri { get; private set; }

        [DataMember]
        public string DataVault { get; set; }

        [DataMember]
        public string DataVaultServer { get; set; }

        [DataMember]
        public TimeSpan AuditTrailLifeTime { get; set; }

        public InstrumentConfiguration(Uri instrumentUri)
        {
            Version = CurrentVersion;
            InstrumentUri = instrumentUri;
            // Only this constructor sets the 30-day default. The copy constructor given null
            // leaves a zero lifetime and a null URI.
            AuditTrailLifeTime = TimeSpan.FromDays(30.0); // Default is 30 Days
        }

        // Copy ctor
        internal InstrumentConfiguration(InstrumentConfiguration config)
        {
            Version = CurrentVersion;
            if (config != null)
            {
                InstrumentUri = config.InstrumentUri;
                DataVault = config.DataVault;
                DataVaultServer = config.DataVaultServer;
                AuditTrailLifeTime = config.AuditTrailLifeTime;
            }
        }

        // Needed for proper initialization after a deserialization process.

        [OnDeserialized]
        internal void OnDeSerializedMethod(StreamingContext context)
        {
            // Deserialization runs no constructor, so other members keep the streamed values. Only
            // Version is forced to the current value.
            Version = CurrentVersion;
        }
    }
}
